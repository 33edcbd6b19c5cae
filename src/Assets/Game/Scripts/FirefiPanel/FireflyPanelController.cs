/*
 * Shows a pop-up that offers a rewarded video in exchange for sending a firefly, and animates its
 * panel and dimmed background in and out. Show counts the coins not yet revealed, picks the Spine
 * animation and which container to show, then runs the ShowHide coroutine. ShowHide and
 * BackgroundAppear share the showHideCoroutine flag, which makes further Show and Close calls do
 * nothing while a slide is running. A finished video fades the background and raises
 * OnSendFirefly. A cancel slides the panel out and raises OnCancel. The linked button's OnEndFly
 * event finally deactivates the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class FireflyPanelController : MonoBehaviour {
    [SerializeField] SkeletonGraphic _animation;
    [SerializeField] RectTransform panel;
    [SerializeField] CanvasGroup background;
    [SerializeField] GameObject watchAdsContainer;
    [SerializeField] GameObject collectedAllContainer;
    public Action OnSendFirefly;
    public Action OnCancel;

    /// <summary>
    /// True while ShowHide runs. Show and CloseButton check it so that a second slide cannot start
    /// on top of a running one.
    /// </summary>
    bool showHideCoroutine = false;

    [SerializeField] Material noramlMat;
    [SerializeField] Material alphaMat;
    UI_FireflyButton myButton;

    /// <summary>
    /// Call this before the panel is destroyed, since OnDestroy unsubscribes through myButton.
    /// </summary>
    public void SetMyButton(UI_FireflyButton button)
    {
        myButton = button;
        myButton.OnEndFly += OnEndFly;
    }

    void OnEndFly()
    {
        gameObject.SetActive(false);
        Level.Instance.PauseLevel();
    }

    void OnDestroy()
    {
        myButton.OnEndFly -= OnEndFly;
    }

    public void CloseButton()
    {
        if(!showHideCoroutine)
            StartCoroutine(ShowHide(false));
    }

    /// <summary>
    /// Turns the waiting overlay on, then checks the connection. With a connection it plays the ad
    /// and listens for its end. Without one it shows a modal and turns the overlay off again.
    /// </summary>
    public void WatchVideoButton()
    {
        WaitingPanel.instance.Turn(true);
        InternetTools.Instance.CheckConnection((result) => {
            if (result)
            {
                VideoAdSimulator.Instance.ShowAd();
                GameModel.GetInstance().analytic.LogFireFlyRewardedVideo();
                VideoAdSimulator.Instance.OnVideoEnd += OnVideoEnd;
            }
            else
            {
                ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                WaitingPanel.instance.Turn(false);
            }
        });
    }
    void OnVideoEnd(VideoAdSimulator.State state)
    {
        // Unsubscribes first, so a later ad shown elsewhere does not call back into this panel.
        VideoAdSimulator.Instance.OnVideoEnd -= OnVideoEnd;
        if (state == VideoAdSimulator.State.completed)
        {
            // On a completed video only the background fades out. The panel is not slid away here;
            // OnEndFly deactivates it later.
            StartCoroutine(BackgroundAppear(false));
            SendFirefly();
        }
        else
        {
            CloseButton();
        }
    }

    void SendFirefly()
    {
        if(OnSendFirefly != null)
            OnSendFirefly();
    }

    /// <summary>
    /// Counts ItemCoin objects whose isShowed is false. The frame is 4 minus that count, clamped to
    /// 1..3. One hidden coin gives show_money3_on_panel, and three or more give
    /// show_money1_on_panel. With none left, the collected-all container and animation are shown
    /// instead.
    /// </summary>
    void UpdateAnimation()
    {
        ItemCoin[] coins = FindObjectsOfType<ItemCoin>();
        int closeCoins = 0;
        for (int i = 0; i < coins.Length; i++)
        {
            if (!coins[i].isShowed)
                closeCoins++;
        }

        int frame = 3 - closeCoins + 1;
        frame = Mathf.Clamp(frame, 1, 3);

        Debug.Log("CoinsCount = " + closeCoins);
        watchAdsContainer.gameObject.SetActive(closeCoins > 0);
        collectedAllContainer.gameObject.SetActive(closeCoins <= 0);
        if (closeCoins > 0)
        {
            string animName = "show_money" + frame + "_on_panel";
            _animation.AnimationState.ClearTracks();
            _animation.AnimationState.AddAnimation(0, animName, true, 0);
        }
        else
        {
            // Resets the bones to the setup pose before switching, so no pose from the money
            // animation carries over into the collected-all loop.
            _animation.Skeleton.SetBonesToSetupPose();
            _animation.AnimationState.ClearTracks();
            _animation.AnimationState.AddAnimation(0, "all_the_coins_is_taken", true, 0);
        }
    }
    public void Show()
    {
        if (!showHideCoroutine)
        {
            UpdateAnimation();
            StartCoroutine(ShowHide(true));
        }
    }

    /// <summary>
    /// Showing fades the background in, calls PauseLevel, waits 0.25 s and then eases the panel
    /// from Screen.height down to zero over 0.5 s with EaseOutBack. Hiding eases it back up over
    /// 0.3 s with EaseInBack.
    /// </summary>
    IEnumerator ShowHide(bool turn, bool showFirefly = false)
    {
        showHideCoroutine = true;
        if(turn)
            StartCoroutine(BackgroundAppear(turn));
        if(turn)
            Level.Instance.PauseLevel();
        Vector3 start = turn ? new Vector3(0,Screen.height,0) : Vector3.zero;
        Vector3 end = turn ? Vector3.zero : new Vector3(0,Screen.height,0);
        panel.localPosition = start;
        if(turn)
            yield return new WaitForSeconds(.25f);
        float time = turn ? .5f : .3f;
        float t = 0;
        // t advances after the yield, so the last pass can draw a value slightly past 1. The
        // position is then snapped to end.
        while (t <= 1f)
        {
            panel.localPosition = EasingTools.EaseVector(start, end, t, turn ? EasingFunction.Ease.EaseOutBack : EasingFunction.Ease.EaseInBack);
            yield return null;
            t += Time.deltaTime / time;
        }
        panel.localPosition = end;
        if (!turn)
        {
            if (showFirefly)
            {
                SendFirefly();
            }
            else
            {
                // On cancel, waits for the background fade-out to finish before raising OnCancel
                // and deactivating. The flag is cleared before SetActive(false), because
                // deactivating stops this coroutine and the final line would not run.
                yield return StartCoroutine(BackgroundAppear(turn));
                if(OnCancel != null)
                    OnCancel();
                Level.Instance.PauseLevel();
                showHideCoroutine = false;
                gameObject.SetActive(false);
            }
        }
        showHideCoroutine = false;
    }

    /// <summary>
    /// Fades the CanvasGroup alpha over 0.5 s with a sine ease. The raycaster is switched at the
    /// start, so clicks are blocked on the panel as soon as a fade-out begins. The Spine material
    /// is swapped to alphaMat for fading out and back to noramlMat for fading in.
    /// </summary>
    IEnumerator BackgroundAppear(bool turn)
    {
        float start = turn ? 0 : 1;
        float end = turn ? 1 : 0;
        float time = .5f;
        if (!turn)
            _animation.material = alphaMat;
        else
            _animation.material = noramlMat;
        if(GetComponent<UnityEngine.UI.GraphicRaycaster>())
            GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = turn;
        float t = 0;
        while (t <= 1f)
        {
            background.alpha = EasingFunction.EaseInOutSine(start, end, t);
            yield return null;
            t += Time.deltaTime / time;
        }
        background.alpha = end;
    }
}
