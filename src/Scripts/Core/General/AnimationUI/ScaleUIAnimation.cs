/*
 * Grows or shrinks a panel uniformly between scale 0 and 1, using an EasingFunction ease. Show and
 * Hide run one shared coroutine, which snaps to the final scale and then calls the callback. While
 * it runs, process is true and blockPanel, if set, blocks input.
 */
using System.Collections;
using UnityEngine;

public class ScaleUIAnimation : UIAnimationBase
{
    public EasingFunction.Ease showFunc = EasingFunction.Ease.Linear;
    public EasingFunction.Ease hideFunc = EasingFunction.Ease.Linear;
    public float showTime = 1f;

    // time needed to hide
    public float hideTime = 1f;

    public RectTransform panel;

    // panel to block input during animation execution
    public GameObject blockPanel;

    // current executing process
    public bool process;

    public override void Show(System.Action onComplete)
    {
        StartCoroutine(Turning(true, showTime, onComplete, showFunc));
    }

    /// <summary>
    /// Show scales from 0 to 1 and Hide from 1 to 0. The ease passed in is looked up again on every
    /// frame.
    /// </summary>
    IEnumerator Turning(bool show, float time, System.Action onComplete, EasingFunction.Ease ease)
    {
        process = true;

        // active block panel
        if (blockPanel != null)
        {
            blockPanel.SetActive(true);
        }

        // determinate start and end
        float start = (show) ? 0 : 1;
        float end = (show) ? 1 : 0;

        if (time > 0)
        {
            float t = 0;
            // t advances by deltaTime/time, so hideTime 1 at 60 fps takes about 60 frames. A time
            // of 0 or less jumps straight to the end in the same frame.
            while (t <= 1.0f)
            {
                panel.localScale = Vector3.one * EasingFunction.GetEasingFunction(ease)(start, end, t);
                yield return null;
                t += Time.deltaTime / time;
            }
        }

        // The loop never draws t at or past 1, so this line is what makes a hidden panel exactly 0
        // and a shown one exactly 1.
        panel.localScale = Vector3.one * end;

        // deactive block panel
        if (blockPanel != null)
        {
            blockPanel.SetActive(false);
        }

        process = false;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public override void Hide(System.Action onComplete)
    {
        StartCoroutine(Turning(false, hideTime, onComplete, hideFunc));
    }

    public override void Log()
    {
        base.Log();
    }

    /// <summary>
    /// Clears state that a deactivation in the middle of a run would leave set, because Unity stops
    /// the coroutine before its cleanup runs.
    /// </summary>
    void OnDisable()
    {
        process = false;
        if (blockPanel != null)
        {
            blockPanel.SetActive(false);
        }
    }
}
