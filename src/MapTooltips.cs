/*
 * Fades a Spine hand pointer in at a given position and out again, running one coroutine at a time
 * and pausing the Spine animation while hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class MapTooltips : MonoBehaviour
{
    protected enum State
    {
        Showed,
        Hided,
        Showing,
        Hiding
    }

    private const float deltaPositionToMove = 10f;

    public SkeletonGraphic hand;
    Transform handRoot;
    CanvasGroup handAlpha;
    private State state = State.Hided;

    private void Start()
    {
        // The hand's parent is what gets moved and toggled, so Start must run before
        // ShowHandAtPos.
        handRoot = hand.transform.parent;
        handAlpha = hand.GetComponent<CanvasGroup>();
        handRoot.gameObject.SetActive(false);
    }

    public void ShowHandAtPos(Vector3 pos)
    {
        handRoot.position = pos;
        // Stopping running coroutines keeps a show and a hide from both driving the alpha. The new
        // fade always starts from 0 or from 1.
        StopAllCoroutines();
        StartCoroutine(ShowHand());
    }

    public void Hide()
    {
        StopAllCoroutines();
        StartCoroutine(HideHand());
    }
    private IEnumerator ShowHand()
    {
        state = State.Showing;
       
        handRoot.gameObject.SetActive(true);

        float time = 0.5f;
        // t grows by deltaTime/0.5 each frame, so the fade lasts about half a second. The loop can
        // end short of 1, which is why the exact alpha is set afterwards.
        for (float t = 0f; t <= 1f; t += Time.deltaTime / time)
        {
            handAlpha.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }
        handAlpha.alpha = 1f;
        hand.timeScale = 1f;
        state = State.Showed;
    }

    private IEnumerator HideHand()
    {
        state = State.Hiding;

        float time = 0.5f;
        for (float t = 0f; t <= 1f; t += Time.deltaTime / time)
        {
            handAlpha.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }
        handAlpha.alpha = 0f;
        hand.timeScale = 0f;
        handRoot.gameObject.SetActive(false);
        state = State.Hided;
    }
}
