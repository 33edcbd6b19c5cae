/*
 * Animates the shop panel between its money and hearts pages and in and out of view, with
 * LeanTween and EasingAnimator tweens aimed at marker transforms. The public entry points each
 * start one coroutine and return at once while process is set. Switch and ShowingUIShop turn
 * blockPanel on until they finish. Inner coroutines (SwitchButtons, ScaleCards) report progress
 * through innerProcess, which the parent waits on before its final delay. Show and Hide fulfil
 * UIAnimationBase by forwarding to ShowUIShop with currentState and to HideUIShop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ShopUIAnimation : UIAnimationBase
{
    /// <summary>
    /// currentState keeps the last page requested, and Show, HidingUIShop and HidingUIShop2 animate
    /// that page.
    /// </summary>
    public enum State
    {
        money,
        hearts
    }

    [SerializeField] private Transform moneyCardsRoot;
    [SerializeField] private Transform heartsCardsRoot;
    [SerializeField] private Transform moneyTitle;
    [SerializeField] private Transform heartsTitle;
    [SerializeField] private Transform moneyButton;
    [SerializeField] private Transform heartsButton;
    [SerializeField] private Transform heartsTimer;
    [SerializeField] private Transform buttonClose;

    [SerializeField] private Transform heartsPlate;
    [SerializeField] private Transform coinsPlate;
    [SerializeField] private Transform coinsRemoveAdTitle;
    [SerializeField] private Transform noAdsButton;

    /// <summary>
    /// Hide animations send the titles, the other-page button and the timer to the End markers, and
    /// show animations bring them to the Start markers. For the no-ads button, its Start marker is
    /// used on the hearts page and its End marker on the money page.
    /// </summary>
    [SerializeField] private Transform titleEndPos;
    [SerializeField] private Transform buttonEndPos;
    [SerializeField] private Transform timerEndPos;

    [SerializeField] private Transform titleStartPos;
    [SerializeField] private Transform buttonStartPos;
    [SerializeField] private Transform timerStartPos;
    [SerializeField] private Transform buttonCloseStartPos;
    [SerializeField] private Transform heartsPlateStartPos;
    [SerializeField] private Transform coinsPlateStartPos;
    [SerializeField] private Transform noAdsButtonStartPos;
    [SerializeField] private Transform noAdsButtonEndPos;
    [SerializeField] private GameObject blockPanel;

    /// <summary>
    /// Duration multipliers: k_time scales show and hide, k_timeSwitch the page switch; with
    /// k_timeSwitch = 2 a title move takes 0.75 × 2 = 1.5 s.
    /// </summary>
    public float k_time = 1f;
    public float k_timeSwitch = 1f;

    public State currentState;
    public bool process;
    /// <summary>
    /// Set by SwitchButtons and ScaleCards while their staggered work runs, so parent coroutines
    /// can wait on it.
    /// </summary>
    bool innerProcess;

    public void SwitchToMoney()
    {
        if (process)
            return;

        StartCoroutine(Switch(State.money));
    }

    public void SwitchToHearts()
    {
        if (process)
            return;

        StartCoroutine(Switch(State.hearts));
    }

    IEnumerator Switch(State state)
    {
        process = true;
        currentState = state;
        blockPanel.gameObject.SetActive(true);

        // The button for the page being left starts at the end marker, and SwitchButtons slides it
        // to the start marker while the other button slides out.
        Transform moreButton = state == State.hearts ? moneyButton : heartsButton;
        moreButton.position = buttonEndPos.position;
        // The timer jumps to the opposite side of its move first, so SwitchTimer shows it for
        // hearts and hides it for money.
        heartsTimer.position = state == State.hearts ? timerEndPos.position : timerStartPos.position;

        Transform cardsRootFrom = state == State.hearts ? moneyCardsRoot : heartsCardsRoot;
        Transform cardsRootTo = state == State.hearts ? heartsCardsRoot : moneyCardsRoot; ;

        Color shade = new Color(0.5f, 0.3f, 0.2f);
        // Incoming cards are made opaque, collapsed to zero width and tinted, ready to unfold like
        // the back half of a flip.
        for (int i = 0; i < cardsRootTo.childCount; i++)
        {
            EasingAnimator.Instance.AlphaAnimUI(cardsRootTo.GetChild(i).GetComponent<CanvasGroup>(), 1, 1, 0, EasingFunction.Ease.Linear, 0);
            cardsRootTo.GetChild(i).localScale = new Vector3(0, 1f, 1f);
            LeanTween.color(cardsRootTo.GetChild(i).GetComponent<RectTransform>(), shade, 0.1f);
        }

        ShowNoAdsButton(state);
        StartCoroutine(SwitchButtons(state));
        StartCoroutine(SwitchTimer(state));

        var titleFrom = state == State.hearts ? moneyTitle : heartsTitle;
        var titleTo = state == State.hearts ? heartsTitle : moneyTitle;
        titleTo.position = titleEndPos.position;
        // Moves the incoming page's container last among its siblings, so its cards draw over the
        // outgoing ones.
        cardsRootTo.parent.SetAsLastSibling();
        LeanTween.moveY(titleFrom.gameObject, titleEndPos.position.y, 0.75f * k_timeSwitch).setEaseInOutBack();
        // The incoming title starts 0.35 × k_timeSwitch in, overlapping the outgoing title's 0.75
        // × k_timeSwitch move.
        yield return new WaitForSeconds(0.35f * k_timeSwitch);

        LeanTween.moveY(titleTo.gameObject, titleStartPos.position.y, 0.75f * k_timeSwitch).setEaseInOutBack();
        ShowRemoveAdTitle(state);
        float cardRotateHalfTime = 0.25f * k_timeSwitch;
        float nextCardRotatePause = 0.05f * k_timeSwitch;
        // Flips cards from last to first. Each outgoing card darkens and narrows to zero in
        // cardRotateHalfTime, then the incoming card at the same index turns white and widens
        // back. With k_timeSwitch = 1 and 6 cards, starts are 0.05 s apart; the last starts at
        // 0.25 s and ends 0.5 s later.
        for (int i = cardsRootFrom.childCount - 1; i >= 0; i--)
        {
            // A per-iteration copy, because the lambda would otherwise see the shared loop
            // variable after the loop has moved on.
            int cardIndex = i;
            LeanTween.color(cardsRootFrom.GetChild(i).GetComponent<RectTransform>(), shade, cardRotateHalfTime);
            LeanTween.scaleX(cardsRootFrom.GetChild(i).gameObject, 0, cardRotateHalfTime).setOnComplete(() =>
            {
                LeanTween.color(cardsRootTo.GetChild(cardIndex).GetComponent<RectTransform>(), Color.white, cardRotateHalfTime);
                LeanTween.scaleX(cardsRootTo.GetChild(cardIndex).gameObject, 1, cardRotateHalfTime);
            });
            yield return new WaitForSeconds(nextCardRotatePause);
        }
        // Waits for SwitchButtons, then one more half-flip time before turning off blockPanel and
        // clearing process.
        while (innerProcess)
            yield return null;

        yield return new WaitForSeconds(cardRotateHalfTime);
        blockPanel.gameObject.SetActive(false);
        process = false;
    }

    /// <summary>
    /// Fades from the current alpha, not a fixed one, to 0 for hearts or 1 for money over 0.5 s, so
    /// back-to-back switches do not jump.
    /// </summary>
    void ShowRemoveAdTitle(State state)
    {
        var alpha = coinsRemoveAdTitle.GetComponent<CanvasGroup>().alpha;
        var to = state == State.hearts ? 0 : 1;
        Debug.Log($"state: {state} {alpha} -> {to}");
        EasingAnimator.Instance.AlphaAnimUI(coinsRemoveAdTitle.GetComponent<CanvasGroup>(), alpha, to, 0.5f, EasingFunction.Ease.Linear, 0);
    }

    void ShowNoAdsButton(State state)
    {
        var from = state == State.hearts ? noAdsButtonStartPos.position : noAdsButtonEndPos.position;

        // Only Y changes, over 0.75 × k_timeSwitch with an overshooting ease.
        LeanTween.moveY(noAdsButton.gameObject, from.y, 0.75f * k_timeSwitch).setEaseInOutBack();
    }

    IEnumerator SwitchButtons(State state)
    {
        innerProcess = true;
        var nextButton = state == State.hearts ? heartsButton : moneyButton;
        var prevButton = state == State.hearts ? moneyButton : heartsButton;
        prevButton.position = buttonEndPos.position;
        LeanTween.moveX(prevButton.gameObject, buttonStartPos.position.x, 0.75f * k_timeSwitch).setEaseInOutBack();
        LeanTween.moveX(nextButton.gameObject, buttonEndPos.position.x, 0.75f * k_timeSwitch).setEaseInOutBack();
        yield return new WaitForSeconds(0.35f * k_timeSwitch);
        // Cleared after 0.35 × k_timeSwitch, before the 0.75 × k_timeSwitch button moves
        // themselves end.
        innerProcess = false;
    }

    IEnumerator SwitchTimer(State state)
    {
        // Moves the timer's X to its start marker for hearts and its end marker for money.
        var goToPos = state == State.hearts ? timerStartPos.position : timerEndPos.position;
        var goToTime = state == State.hearts ? 0.25f * k_timeSwitch : 0.5f * k_timeSwitch;
        LeanTween.moveX(heartsTimer.gameObject, goToPos.x, 0.75f * k_timeSwitch).setEaseInOutBack();
        yield return new WaitForSeconds(goToTime);
    }

    /// <summary>
    /// Puts both pages active, all cards at full scale and white, and every element at its shown
    /// marker, then clears process; running coroutines and tweens are left as they are. Unity's
    /// editor also calls a method with this name when the component is reset.
    /// </summary>
    public void Reset()
    {
        heartsCardsRoot.parent.gameObject.SetActive(true);
        moneyCardsRoot.parent.gameObject.SetActive(true);

        for (int i = 0; i < heartsCardsRoot.childCount; i++)
        {
            heartsCardsRoot.GetChild(i).localScale = Vector3.one;
            moneyCardsRoot.GetChild(i).localScale = Vector3.one;
            LeanTween.color(heartsCardsRoot.GetChild(i).GetComponent<RectTransform>(), Color.white, 0);
            LeanTween.color(moneyCardsRoot.GetChild(i).GetComponent<RectTransform>(), Color.white, 0);
        }

        heartsTitle.position = titleStartPos.position;
        moneyTitle.position = titleStartPos.position;

        heartsButton.position = buttonStartPos.position;
        moneyButton.position = buttonStartPos.position;

        heartsTimer.position = timerStartPos.position;

        heartsPlate.GetComponent<CanvasGroup>().alpha = 1;
        coinsPlate.GetComponent<CanvasGroup>().alpha = 1;

        buttonClose.position = buttonCloseStartPos.position;

        process = false;
    }

    public void ShowUIShop(State state, System.Action onComplete = null)
    {
        // Ignored during another animation; otherwise records state, so Hide later reverses the
        // same page.
        if (process)
            return;

        currentState = state;
        StartCoroutine(ShowingUIShop(state, onComplete));
    }

    IEnumerator ShowingUIShop(State state, System.Action onComplete)
    {
        process = true;
        blockPanel.gameObject.SetActive(true);

        // Only the requested page's container stays active.
        heartsCardsRoot.parent.gameObject.SetActive(state == State.hearts);
        moneyCardsRoot.parent.gameObject.SetActive(state == State.money);

        Transform cardsRoot = state == State.hearts ? heartsCardsRoot : moneyCardsRoot;

        for (int i = 0; i < cardsRoot.childCount; i++)
        {
            // Cards start at zero scale and zero local position; ScaleCards later grows them back
            // to full scale.
            cardsRoot.GetChild(i).localScale = Vector3.zero;
            cardsRoot.GetChild(i).localPosition = Vector3.zero;
        }

        // The no-ads button waits one frame at its end marker before ShowNoAdsButton moves it for
        // this state.
        noAdsButton.position = noAdsButtonEndPos.position;
        yield return null;
        ShowNoAdsButton(state);
        var offset = Vector3.up;
        // The close button starts one world unit above its marker and drops onto it.
        buttonClose.position = buttonCloseStartPos.position + offset;

        Transform moreButton = state == State.hearts ? moneyButton : heartsButton;
        moreButton.position = buttonEndPos.position;

        Transform title = state == State.hearts ? heartsTitle : moneyTitle;
        title.position = titleEndPos.position;

        heartsTimer.position = timerEndPos.position;

        yield return null;

        LeanTween.moveY(title.gameObject, titleStartPos.position.y, 1f * k_time).setEase(LeanTweenType.easeOutBack);
        // StartCoroutine runs ScaleCards up to its first yield at once, so innerProcess is already
        // true before the wait below checks it.
        StartCoroutine(ScaleCards(cardsRoot, Vector3.one, LeanTweenType.easeOutBack, 0.25f * k_time));
        yield return new WaitForSeconds(0.1f);
        ShowRemoveAdTitle(state);

        LeanTween.moveX(moreButton.gameObject, buttonStartPos.position.x, 1f * k_time).setEase(LeanTweenType.easeOutBack);

        LeanTween.moveX(heartsTimer.gameObject, timerStartPos.position.x, 1f * k_time).setEase(LeanTweenType.easeOutBack);
        float dropTime = 1;

        LeanTween.moveY(buttonClose.gameObject, buttonCloseStartPos.position.y, dropTime * k_time).setEase(LeanTweenType.easeOutBack);

        // Waits until ScaleCards has started every card, then dropTime (1 s, not scaled by k_time)
        // before clearing process and calling onComplete.
        while (innerProcess)
            yield return null;

        yield return new WaitForSeconds(dropTime);

        process = false;
        blockPanel.gameObject.SetActive(false);
        if (onComplete != null)
            onComplete();

    }

    /// <summary>
    /// After delay, tweens cards from last to first to scale over 0.75 × k_time, starting 0.05 ×
    /// k_time apart. With alpha, each card also fades from 1 to 0 over 0.35 s after 0.2 s;
    /// otherwise it is made opaque. innerProcess covers only the staggered starts, not the last
    /// tween's end.
    /// </summary>
    IEnumerator ScaleCards(Transform cardsRoot, Vector3 scale, LeanTweenType func, float delay, bool alpha = false)
    {
        innerProcess = true;
        yield return new WaitForSeconds(delay);
        float pauseTime = 0.05f * k_time;

        for (int i = cardsRoot.childCount - 1; i >= 0; i--)
        {
            if (alpha)
                EasingAnimator.Instance.AlphaAnimUI(cardsRoot.GetChild(i).GetComponent<CanvasGroup>(), 1, 0f, 0.35f, EasingFunction.Ease.Linear, 0.2f);
            else
                cardsRoot.GetChild(i).GetComponent<CanvasGroup>().alpha = 1;

            LeanTween.scale(cardsRoot.GetChild(i).gameObject, scale, 0.75f * k_time).setEase(func);
            yield return new WaitForSeconds(pauseTime);
        }
        innerProcess = false;
    }

    public void HideUIShop(System.Action onComplete)
    {
        if (process)
            return;

        StartCoroutine(HidingUIShop(onComplete));
    }

    IEnumerator HidingUIShop(System.Action onComplete)
    {
        process = true;

        heartsCardsRoot.parent.gameObject.SetActive(currentState == State.hearts);
        moneyCardsRoot.parent.gameObject.SetActive(currentState == State.money);

        // Each call passes the state in which that element is hidden: money sends the no-ads
        // button to its end marker, and hearts fades the remove-ads title to 0.
        ShowNoAdsButton(State.money);
        ShowRemoveAdTitle(State.hearts);

        Transform cardsRoot = currentState == State.hearts ? heartsCardsRoot : moneyCardsRoot;
        Transform title = currentState == State.hearts ? heartsTitle : moneyTitle;
        Transform moreButton = currentState == State.hearts ? moneyButton : heartsButton;

        LeanTween.moveY(title.gameObject, titleEndPos.position.y, 1f * k_time).setEase(LeanTweenType.easeInBack);
        StartCoroutine(ScaleCards(cardsRoot, Vector3.zero, LeanTweenType.easeInBack, 0, true));

        LeanTween.moveX(moreButton.gameObject, buttonEndPos.position.x, 1f * k_time).setEase(LeanTweenType.easeOutBack);

        LeanTween.moveX(heartsTimer.gameObject, timerEndPos.position.x, 1f * k_time).setEase(LeanTweenType.easeOutBack);
        float dropTime = 1;

        // The close button rises one unit above its marker, the reverse of its drop in
        // ShowingUIShop.
        LeanTween.moveY(buttonClose.gameObject, buttonCloseStartPos.position.y + 1, dropTime * k_time).setEase(LeanTweenType.easeOutBack);

        while (innerProcess)
            yield return null;

        // Once every card has started shrinking, the overlay fades over 0.5 s, and onComplete runs
        // after the same 0.5 s.
        UI_Overlay.Instance.HideOverlay(0.5f, 0);
        yield return new WaitForSeconds(0.5f);

        blockPanel.gameObject.SetActive(false);
        process = false;
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Another exit. Card 0–2 drop 1000 local units and later cards rise by the same amount, with a
    /// 0.05 × k_time pause after each even index. The timer, other-page button and title reach
    /// their end markers in 0.375 s, and the close button slides 5 units right. The overlay begins
    /// hiding after 0.5 s.
    /// </summary>
    IEnumerator HidingUIShop2(System.Action onComplete)
    {
        process = true;
        UI_Overlay.Instance.HideOverlay(0.35f, 0.5f);
        float fullTime = 0.75f;
        blockPanel.gameObject.SetActive(true);

        Transform cardsRoot = currentState == State.hearts ? heartsCardsRoot : moneyCardsRoot;
        Transform moreButton = currentState == State.hearts ? moneyButton : heartsButton;
        Transform title = currentState == State.hearts ? heartsTitle : moneyTitle;

        float cardsTime = fullTime;
        float cardsOffset = 1000f;
        float cardPauseTime = 0.05f * k_time;

        for (int i = 0; i < cardsRoot.childCount; i++)
        {
            if (i > 2)
                LeanTween.moveLocalY(cardsRoot.GetChild(i).gameObject, cardsRoot.GetChild(i).localPosition.y + cardsOffset, cardsTime);
            else
                LeanTween.moveLocalY(cardsRoot.GetChild(i).gameObject, cardsRoot.GetChild(i).localPosition.y - cardsOffset, cardsTime);
            if (i % 2 == 0)
                yield return new WaitForSeconds(cardPauseTime);
        }

        LeanTween.moveX(heartsTimer.gameObject, timerEndPos.position.x, fullTime / 2);
        LeanTween.moveX(moreButton.gameObject, buttonEndPos.position.x, fullTime / 2);
        LeanTween.moveY(title.gameObject, titleEndPos.position.y, fullTime / 2);

        LeanTween.moveX(buttonClose.gameObject, buttonClose.position.x + 5f, fullTime / 2);

        yield return new WaitForSeconds(fullTime * 0.3f);

        yield return new WaitForSeconds(0.5f);
        blockPanel.gameObject.SetActive(false);
        process = false;
        if (onComplete != null)
            onComplete();
    }

    private void OnDisable()
    {
        // Deactivation stops this object's coroutines, so process and blockPanel are cleared here
        // to let the next Show start.
        blockPanel.SetActive(false);

        process = false;
    }

    public override void Show(System.Action onComplete)
    {
        // Reuses the page last recorded in currentState.
        ShowUIShop(currentState, onComplete);
    }

    public override void Hide(System.Action onCompelte)
    {
        HideUIShop(onCompelte);
    }

    public override void Log()
    {
        Debug.Log("Working " + this);
    }
}
