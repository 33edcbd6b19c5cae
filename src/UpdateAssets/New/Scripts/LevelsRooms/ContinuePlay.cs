/*
 * Runs the continue-after-failure sequence as a chain of animation callbacks. StartPlay fades out
 * the hearts plate, coins plate and message panel, then plays Bob's one-shot animation. When that
 * completes, OnBobFlyAway restores the checkpoint, hides the overlay and starts
 * MoveBobToCheckpoint, which lowers the player onto its initial position over two seconds. The
 * landing animation's completion calls OnBobLanded, which closes the level-failed room. The close
 * callback restores the plates, restarts from the checkpoint and turns blockPanel off; blockPanel
 * stays on from StartPlay until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class ContinuePlay : MonoBehaviour
{
    [SerializeField] private RectTransform messagePanel;
    [SerializeField] private SkeletonGraphic bob;
    [SerializeField] private CanvasGroup heartsPlate;
    [SerializeField] private CanvasGroup coinsPlate;
    [SerializeField] private RectTransform bobInitPos;
    [SerializeField] GameObject blockPanel;

    bool playReady;
    public void StartPlay()
    {
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        blockPanel.SetActive(true);
        playReady = false;
        LeanTween.alphaCanvas(heartsPlate, 0, 0.3f);
        LeanTween.alphaCanvas(coinsPlate, 0, 0.3f);

        bob.transform.position = bobInitPos.position;
        bob.gameObject.SetActive(true);
        bob.AnimationState.SetAnimation(0, "Bob_happy_for_game_over", false);
        // Added here and removed in OnBobFlyAway, so the handler fires for this animation only.
        bob.AnimationState.Complete += OnBobFlyAway;

        // Removing before adding keeps a single Event subscription across repeated plays.
        bob.AnimationState.Event -= OnEvent;
        bob.AnimationState.Event += OnEvent;
        
        LeanTween.alphaCanvas(messagePanel.GetComponent<CanvasGroup>(), 0, 0.3f);

        yield return null;
    }

    private void OnBobFlyAway(TrackEntry trackEntry)
    {
        BobController.instance.RestoreGraphics();
        LevelCheckpointService.Instance.RestoreToCheckpoint();
        UI_Overlay.Instance.HideOverlay(0.5f, 0);

        // Unsubscribing stops later animations on this skeleton from re-running the restore.
        bob.AnimationState.Complete -= OnBobFlyAway;
        BobController.instance.bob_animation.AnimationState.SetAnimation(0, "Bob_on_cloud", true);
        StartCoroutine(MoveBobToCheckpoint());
    }

    IEnumerator MoveBobToCheckpoint()
    {
        float time = 2f;
        BobController.instance.TurnAllColliders(false);
        var bobT = BobController.instance.transform;
        var end = BobController.instance.GetInitPos();
        // Starts straight above the end point at world y 5, keeping end.x.
        var start = new Vector3(end.x, 5);
        bobT.transform.position = start;
        // t grows by deltaTime / 2 per frame, so the descent takes about 2 seconds; at 60 fps each
        // step adds about 0.0083. The loop can stop with t just under 1, so the position is
        // snapped to end afterwards.
        for (float t = 0; t <= 1; t += Time.deltaTime / time)
        {
            bobT.transform.position = Vector3.Lerp(start, end, t);
            yield return null;
        }
        bobT.transform.position = end;
        BobController.instance.bob_animation.timeScale = 1;
        BobController.instance.bob_animation.AnimationState.SetAnimation(0, "Bob_jump_from_cloud_to_land", false);
        BobController.instance.bob_animation.AnimationState.Complete += OnBobLanded;
    }

    private void OnBobLanded(TrackEntry trackEntry)
    {
        // Unsubscribed first so the landing handler runs once per landing.
        BobController.instance.bob_animation.AnimationState.Complete -= OnBobLanded;
        Debug.Log("Here0");
        RoomManager.Instance.CloseRoom(RoomManager.RoomUI.levelFailed, () =>
        {
            Debug.Log("Here1");
            // Zero-duration tweens put the plates back to full alpha at once.
            LeanTween.alphaCanvas(heartsPlate, 1, 0);
            LeanTween.alphaCanvas(coinsPlate, 1, 0);
            Level.Instance.RestatCheckpointLevel();
            BobController.instance.Restore();
            transform.GetChild(0).gameObject.SetActive(false);
            blockPanel.SetActive(false);
            LeanTween.alphaCanvas(messagePanel.GetComponent<CanvasGroup>(), 1, 0);
        }, null);
    }

    private void OnEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name != "curtains_closed_loading")
            return;
    }

}
