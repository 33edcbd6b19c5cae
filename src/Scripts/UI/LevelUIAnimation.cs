/*
 * Slides the level HUD buttons and coin panel between two sets of anchor transforms with
 * LeanTween, as UIAnimationBase's Show and Hide. Each call starts a coroutine that sets process,
 * activates blockPanel and starts all five tweens together. It waits the show or hide time, clears
 * the flag, waits one more frame, then releases the block panel and calls the callback. OnDisable
 * resets the flag and panel, since coroutines on a disabled object stop before that cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUIAnimation : UIAnimationBase
{
    [SerializeField]
    private Transform specialButton;
    [SerializeField]
    private Transform reverseButton;
    [SerializeField]
    private Transform pauseButton;

    [SerializeField]
    private Transform coinsPanel;

    [SerializeField]
    private Transform fireflyButton;

    [SerializeField]
    private Transform specialButtonStartPos;
    [SerializeField]
    private Transform reverseButtonStartPos;
    [SerializeField]
    private Transform pauseButtonStartPos;
    [SerializeField]
    private Transform coinsPanelStartPos;
    [SerializeField]
    private Transform fireflyButtonStartPos;

    [SerializeField]
    private Transform reverseButtonEndPos;
    [SerializeField]
    private Transform specialButtonEndPos;
    [SerializeField]
    private Transform pauseButtonEndPos;
    [SerializeField]
    private Transform fireflyButtonEndPos;
    [SerializeField]
    private Transform coinsPanelEndPos;

    /// <summary>
    /// Times in seconds, used both for the tweens and for the coroutine wait.
    /// </summary>
    public float hideTime = 0.5f;
    public float showTime = 0.5f;

    [SerializeField]
    private GameObject blockPanel;

    /// <summary>
    /// Public flag, true from the start of a transition until its wait ends.
    /// </summary>
    public bool process = false;

    IEnumerator ShowHideLevelUI(bool show, System.Action onComplete)
    {
        process = true;
        blockPanel.SetActive(true);

        float animTime = show ? showTime : hideTime;
        Animate(specialButton, specialButtonStartPos, specialButtonEndPos, animTime, show, LeanTweenType.easeInOutBack);
        Animate(reverseButton, reverseButtonStartPos, reverseButtonEndPos, animTime, show, LeanTweenType.easeInOutBack);
        Animate(pauseButton, pauseButtonStartPos, pauseButtonEndPos, animTime, show, LeanTweenType.easeInOutBack);
        // The coin panel uses quint easing; the buttons use back easing, which overshoots.
        Animate(coinsPanel, coinsPanelStartPos, coinsPanelEndPos, animTime, show, LeanTweenType.easeInOutQuint);
        Animate(fireflyButton, fireflyButtonStartPos, fireflyButtonEndPos, animTime, show, LeanTweenType.easeInOutBack);

        // The end is timed by WaitForSeconds with the tweens' own duration, not by tween
        // callbacks.
        yield return new WaitForSeconds(animTime);
        process = false;
        yield return null;
        blockPanel.SetActive(false);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    void Animate(Transform element, Transform startT, Transform endT, float time, bool show, LeanTweenType easeType)
    {
        // Showing moves toward the StartPos transforms and hiding toward the EndPos ones, so the
        // start positions are the visible layout.
        Transform target = show ? startT : endT;

        LeanTween.move(element.gameObject, target, time).setEase(easeType);
    }

	public void HideLevelUI(System.Action onComplete = null)
    {
        StartCoroutine(ShowHideLevelUI(false, onComplete));
    }

    public void ShowLevelUI(System.Action onComplete = null)
    {
        StartCoroutine(ShowHideLevelUI(true, onComplete));
    }

    public override void Show(System.Action onComplete)
    {
        ShowLevelUI(onComplete);
    }

    public override void Hide(System.Action onComplete)
    {
        HideLevelUI(onComplete);
    }

    void OnDisable()
    {
        process = false;
        blockPanel.SetActive(false);
    }

    public override void Log()
    {
        Debug.Log("Working " + this);
    }
}
