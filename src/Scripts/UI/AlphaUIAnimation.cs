/*
 * Fades a CanvasGroup in or out over a quarter second for UIAnimationBase's Show and Hide. Both
 * start the Turning coroutine, which sets process and activates blockPanel while it runs, then
 * sets the exact end alpha, clears both and calls the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlphaOffUIAnimation : UIAnimationBase
{
    public CanvasGroup canvasGroup;

    public GameObject blockPanel;

    public bool process = false;

    public override void Show(System.Action onComplete)
    {
        StartCoroutine(Turning(true, 0.25f, onComplete));
    }

    IEnumerator Turning(bool show, float time, System.Action onComplete)
    {
        process = true;
        blockPanel.SetActive(true);

        float start = show ? 0 : 1;
        float end = show ? 1 : 0;
        if(time > 0)
        {
            float t = 0;
            while(t <= 1)
            {
                canvasGroup.alpha = Mathf.Lerp(start, end, t);
                yield return null;
                // t grows by the frame's share of the duration, so with time 0.25 at 60 fps each
                // step adds about 0.067 and the loop ends after roughly 15 frames.
                t += Time.deltaTime / time;
            }
        }
        // This snaps to the end value, which the last lerp may not reach.
        canvasGroup.alpha = end;
        blockPanel.SetActive(false);
        process = false;
        if (onComplete != null)
        {
            onComplete();
        }

    }

    public override void Hide(System.Action onComplete)
    {
        StartCoroutine(Turning(false, 0.25f, onComplete));
    }

    public override void Log()
    {
        base.Log();
    }

}
