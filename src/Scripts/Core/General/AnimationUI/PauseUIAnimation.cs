/*
 * Runs the pause menu's intro and outro with LeanTween and EasingAnimator. Show first resets every
 * element to its anchor transform, scaled to zero or offset by 2 units, and then tweens them back.
 * Hide slides the side elements away and shrinks the central group through a temporary parent. The
 * process flag and blockPanel are held for each whole run, and a second call made meanwhile is
 * ignored. The first child is the visible root: Show turns it on, and Hide turns it off only at
 * the very end.
 */
using System.Collections;
using UnityEngine;

public class PauseUIAnimation : UIAnimationBase
{
    [SerializeField]
    Transform centralImage, dressingRoom, coinsPlate, heartsPlate, starPlate, restartButton, resumeButton, mapButton, soundButton, musicButton,
        titleContainer;

    [Space]
    [Header("Default positions")]

    [SerializeField]
    Transform centralImageInitPos;
    /// <summary>
    /// These empty transforms mark each element's resting world position. Both coroutines read from
    /// them, so moving an anchor moves both the start and the target of the tweens.
    /// </summary>
    [SerializeField]
    Transform dressingRoomInitPos, coinsPlateInitPos, heartsPlateInitPos, starPlateInitPos, restartButtonInitPos, resumeButtonInitPos, 
        mapButtonInitPos, soundButtonInitPos, musicButtonInitPos, titleContainerInitPos;

    [SerializeField]
    GameObject blockPanel;

    [Space]
    public bool process;

    /// <summary>
    /// If a run is already going, the call returns and onComplete is never invoked. Callers must
    /// not wait on it in that case.
    /// </summary>
    public void ShowPauseUI(System.Action onComplete)
    {
        if(process)
            return;
        StartCoroutine(ShowingPauseUI(onComplete));
    }

    public void HidePauseUI(System.Action onComplete)
    {
        if(process)
            return;
        StartCoroutine(HidingPausePanel(onComplete));
    }

    IEnumerator ShowingPauseUI(System.Action onComplete)
    {
        process = true;
        blockPanel.SetActive(true);

        transform.GetChild(0).gameObject.SetActive(true);

        // Reestablecer
        EasingAnimator.Instance.AlphaAnimUI(titleContainer.GetComponent<CanvasGroup>(), 1, 1, 0);
        EasingAnimator.Instance.AlphaAnimUI(centralImage.GetComponent<CanvasGroup>(), 1, 1, 0);
        EasingAnimator.Instance.AlphaAnimUI(mapButton.GetComponent<CanvasGroup>(), 1, 1, 0);
        EasingAnimator.Instance.AlphaAnimUI(resumeButton.GetComponent<CanvasGroup>(), 1, 1, 0);
        EasingAnimator.Instance.AlphaAnimUI(restartButton.GetComponent<CanvasGroup>(), 1, 1, 0);

        titleContainer.localScale = Vector3.zero;
        centralImage.localScale = Vector3.zero;
        resumeButton.localScale = Vector3.zero;
        mapButton.localScale = Vector3.zero;
        restartButton.localScale = Vector3.zero;

        // Hide leaves these five wherever the temporary parent put them, so their positions are
        // set again from the anchors here.
        titleContainer.position = titleContainerInitPos.position;
        centralImage.position = centralImageInitPos.position;
        resumeButton.position = resumeButtonInitPos.position;
        mapButton.position = mapButtonInitPos.position;
        restartButton.position = restartButtonInitPos.position;

        float amount =2;

        // Setting the whole position also undoes the X offsets left by the last Hide. Each plate
        // then drops 2 units in Y back to its anchor.
        dressingRoom.position = dressingRoomInitPos.position + Vector3.up * amount;
        starPlate.position = starPlateInitPos.position + Vector3.up * amount;

        // When the last room was the shop, the coin and heart plates are neither reset nor
        // animated, so they stay where they are.
        if (RoomManager.Instance.LastRoom != RoomManager.RoomUI.shop)
        {
            coinsPlate.position = coinsPlateInitPos.position + Vector3.up * amount;
            heartsPlate.position = heartsPlateInitPos.position + Vector3.up * amount;
        }

        amount = 2;
        soundButton.position = soundButtonInitPos.position - Vector3.up * amount;
        musicButton.position = musicButtonInitPos.position - Vector3.up * amount;


        float time = 0.5f;
        LeanTween.scale(titleContainer.gameObject, Vector3.one, time).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(centralImage.gameObject, Vector3.one, time).setEase(LeanTweenType.easeOutBack);

        time = 0.5f;
        // The map button takes 0.35 s and resume 0.75 s, around the 0.5 s of the others, so the
        // buttons land one after another.
        LeanTween.scale(mapButton.gameObject, Vector3.one, time * 0.7f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(resumeButton.gameObject, Vector3.one, time * 1.5f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(restartButton.gameObject, Vector3.one, time).setEase(LeanTweenType.easeOutBack);

        time = 0.5f;
        LeanTween.moveY(dressingRoom.gameObject, dressingRoomInitPos.position.y, time).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveY(starPlate.gameObject, starPlateInitPos.position.y, time).setEase(LeanTweenType.easeOutBack);
        if (RoomManager.Instance.LastRoom != RoomManager.RoomUI.shop)
        {
            LeanTween.moveY(coinsPlate.gameObject, coinsPlateInitPos.position.y, time).setEase(LeanTweenType.easeOutBack);
            LeanTween.moveY(heartsPlate.gameObject, heartsPlateInitPos.position.y, time).setEase(LeanTweenType.easeOutBack);
        }

        LeanTween.moveY(soundButton.gameObject, soundButtonInitPos.position.y, time).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveY(musicButton.gameObject, musicButtonInitPos.position.y, time).setEase(LeanTweenType.easeOutBack);

        // The wait covers only 0.5 s. Resume's scale is still running when the callback fires and
        // input is unblocked.
        yield return new WaitForSeconds(time);

        // on complete
        if (onComplete != null)
            onComplete();

        blockPanel.SetActive(false);
        process = false;
    }

    IEnumerator HidingPausePanel(System.Action onComplete){
        process = true;
        blockPanel.SetActive(true);

        float time = 1;

        // These tweens last 1 s, longer than the coroutine, so they keep moving after process is
        // cleared and the root is hidden.
        LeanTween.moveX(dressingRoom.gameObject, dressingRoomInitPos.position.x + 2, time).setEase(LeanTweenType.easeOutQuart);

        // This check uses OppeningRoom, while Show checks LastRoom.
        if (RoomManager.Instance.OppeningRoom != RoomManager.RoomUI.shop)
        {
            LeanTween.moveX(coinsPlate.gameObject, coinsPlateInitPos.position.x - 5, time).setEase(LeanTweenType.easeOutQuart);
            LeanTween.moveX(heartsPlate.gameObject, heartsPlateInitPos.position.x - 5, time).setEase(LeanTweenType.easeOutQuart);
        }

        LeanTween.moveX(starPlate.gameObject, starPlateInitPos.position.x - 7, time).setEase(LeanTweenType.easeOutQuart);

        LeanTween.moveX(soundButton.gameObject, soundButtonInitPos.position.x + 3, time).setEase(LeanTweenType.easeOutQuart);
        LeanTween.moveX(musicButton.gameObject, musicButtonInitPos.position.x + 3, time).setEase(LeanTweenType.easeOutQuart);


        time = 0.5f;
        // A temporary pivot is placed at the central image's local position under the same parent.
        // The five central elements are reparented to it with world positions kept, so one scale
        // tween shrinks them as a group toward that point.
        GameObject center = new GameObject();

        center.transform.SetParent(centralImage.transform.parent,false);
        center.transform.localPosition = centralImage.localPosition;

        titleContainer.SetParent(center.transform,true);
        centralImage.SetParent(center.transform,true);
        mapButton.SetParent(center.transform,true);
        resumeButton.SetParent(center.transform,true);
        restartButton.SetParent(center.transform,true);
        LeanTween.scale(center.gameObject, Vector3.one * 0, 0.3f).setEase(LeanTweenType.easeInBack);

        // The group fades out only after 0.15 s, midway through the 0.3 s shrink.
        yield return new WaitForSeconds(0.15f);

        // Hide layout elements
        float t = 0.15f;
        EasingAnimator.Instance.AlphaAnimUI(titleContainer.GetComponent<CanvasGroup>(), 1, 0, t);
        EasingAnimator.Instance.AlphaAnimUI(centralImage.GetComponent<CanvasGroup>(), 1, 0, t);
        EasingAnimator.Instance.AlphaAnimUI(mapButton.GetComponent<CanvasGroup>(), 1, 0, t);
        EasingAnimator.Instance.AlphaAnimUI(resumeButton.GetComponent<CanvasGroup>(), 1, 0, t);
        EasingAnimator.Instance.AlphaAnimUI(restartButton.GetComponent<CanvasGroup>(), 1, 0, t);

        // The callback fires 0.2 s in, while the shrink is still finishing. The extra 0.25 s wait
        // lets the tween reach zero before the pivot is removed.
        yield return new WaitForSeconds(0.05f);

        // on complete
        if (onComplete != null)
            onComplete();

        yield return new WaitForSeconds(0.25f);

        // With worldPositionStays false, the children keep their local values from the pivot.
        // Their scale stays at 1 because only the pivot was scaled. Show resets both anyway.
        titleContainer.SetParent(center.transform.parent,false);
        centralImage.SetParent(center.transform.parent,false);
        mapButton.SetParent(center.transform.parent,false);
        resumeButton.SetParent(center.transform.parent,false);
        restartButton.SetParent(center.transform.parent,false);

        // Destruyendo centro del pause panel
        Destroy(center);

        blockPanel.SetActive(false);
        process = false;

        // Show turns this root back on before it resets anything.
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public override void Show(System.Action onComplete)
    {
        ShowPauseUI(onComplete);
    }

    public override void Hide(System.Action onComplete)
    {
        HidePauseUI(onComplete);
    }

    /// <summary>
    /// The same cleanup as the other animations, except that blockPanel is required here because it
    /// is used without a null check.
    /// </summary>
    void OnDisable()
    {
        process = false;
        blockPanel.SetActive(false);
    }

    public override void Log()
    {
        // Logs this component's name together with the "Working " prefix.
        Debug.Log("Working " + this);
    }
}
