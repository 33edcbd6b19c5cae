/*
 * Shows a map prize that pays coins after a rewarded video, then locks for a cooldown. On enable,
 * UpdateByState reads the saved timer and chooses available or closed, starting a countdown
 * coroutine when closed. ShowAd checks the connection, plays the ad and listens for its end. A
 * completed video opens a reward panel, and closing that panel saves the current time as the new
 * cooldown start. UpdateGraphics picks sprites and the animation name per skin, and
 * SetAnimationEnable switches between the static image and the animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class VideoPrize : MonoBehaviour
{
    public enum State
    {
        closed,
        available
    }

    public enum Skin
    {
        JAR,
        BAG,
        MINECART
    }


    [SerializeField]
    private Image image;

    [SerializeField] private GameObject videoSign;

    [SerializeField]
    private Text timerText;
    [SerializeField] private UISimpleAnimations _animation;
    [SerializeField] private SkeletonGraphic _spineAnimation;


    /// <summary>
    /// The state is recomputed from the saved timer on every enable, so the inspector value only
    /// matters until then.
    /// </summary>
    public State state = State.available;
    public Skin mySkin = Skin.BAG;
    [Space(10)]
    public string id;
    public int coins;
    public int timeToRestore;
    public MapSprites mapSprites;

    /// <summary>
    /// This default is overwritten by UpdateGraphics, which runs before the animation is started.
    /// </summary>
    protected string animationName = "jugful";

    private void OnEnable()
    {
        UpdateByState();
    }

    private void UpdateByState()
    {
        double restTime = TimeManager.GetRestTime(TimeManager.LoadTimer(id),
            timeToRestore); // Время в секундах до момента время наград

        // Only an exact zero counts as ready; any positive remaining time closes the prize and
        // starts the countdown.
        if (restTime == 0)
        {
            state = State.available;
        }
        else
        {
            state = State.closed;
            StartCoroutine(Timer((float) restTime));
        }

        // The timer's parent object is visible only while closed.
        timerText.transform.parent.gameObject.SetActive(state == State.closed);

        // UpdateGraphics must run first, because it sets animationName, which SetAnimationEnable
        // then plays.
        UpdateGraphics();
        SetAnimationEnable(state == State.available);
    }

    #region Video

    public void ShowAd()
    {
        // Taps on a closed prize are ignored.
        if (state == State.closed)
            return;

        WaitingPanel.instance.Turn(true);
        // The connection check reports its result through the callback; the waiting panel stays on
        // until the ad ends or the check fails.
        InternetTools.Instance.CheckConnection(result =>
        {
            if (result)
            {
                VideoAdSimulator.Instance.ShowAd();
                // The end handler is attached right after ShowAd is called, and OnVideoEnd
                // detaches it again.
                VideoAdSimulator.Instance.OnVideoEnd += OnVideoEnd;


                GameModel.GetInstance().analytic.LogCustomEvent("rewardedVideo", new Dictionary<string, object>
                {
                    { "place", "LevelMap_GoldForAds" },
                    { "prizeId", this.id }
                });
            }
            else
            {
                ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                WaitingPanel.instance.Turn(false);
            }
        });
    }

    private void OnVideoEnd(VideoAdSimulator.State state)
    {
        SetAnimationEnable(false);
        image.rectTransform.localScale = Vector3.one;
        VideoAdSimulator.Instance.OnVideoEnd -= OnVideoEnd;
        Debug.Log("VideoPrize OnVideoEnd state:" + state);
        // Any end state other than completed gives no reward and just refreshes state and
        // graphics.
        if (state != VideoAdSimulator.State.completed) { UpdateByState(); return; }
        MapVideoPrizePanel prizePanel = (Instantiate(Resources.Load("UI/MapVideoPrizePanel/MapVideoPrizePanel")) as GameObject).GetComponent<MapVideoPrizePanel>();
        // The panel receives the coin amount and this prize's image, along with a duration of 0.5.
        prizePanel.Setup(coins, image, 0.5f);
        prizePanel.OnClosePanel += OnClosePanel;
    }

    private void OnClosePanel(MapVideoPrizePanel panel)
    {
        panel.OnClosePanel -= OnClosePanel;
        state = State.closed;
        // Saving the current time starts the cooldown that UpdateByState reads back.
        TimeManager.SaveTimer(TimeManager.Now(), id);
        // The timer box is collapsed to zero scale, and after the image tween (0.5 s) it grows
        // back over another 0.5 s.
        timerText.transform.parent.localScale = Vector3.zero;
        UpdateByState();
        LeanTween.scale(image.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
            LeanTween.scale(timerText.transform.parent.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
		});
    }

    #endregion
    
    /// <summary>
    /// The timer starts one second above the real time, so on the first frame oldTimer - timer is 1
    /// plus the frame delta and the text is drawn at once; after that it redraws each time a full
    /// second has passed. The countdown uses unscaledDeltaTime, so it still runs while
    /// Time.timeScale is 0.
    /// </summary>
    private IEnumerator Timer(float timer)
    {
        float oldTimer = timer + 1;
        while (true)
        {
            timer -= Time.unscaledDeltaTime;
            if (oldTimer - timer >= 1f)  // Обновляем раз в секунду
            {
                oldTimer = timer;
                    timerText.text = GetFormatTime(timer);
            }

            if (timer <= 0)
            {
                state = State.available;
                UpdateByState();
                yield break;
            }

            yield return null;
        }
    }
    
    private string GetFormatTime(float time)
    {
        // Hours are dropped. For example, 3725.4 s gives sec = 5 and min = 62 % 60 = 2, which is
        // shown as "2:05".
        int sec = (int)(time % 60);
        int min = (int)(time / 60) % 60;
        return string.Format("{0:0}:{1:00}", min, sec);
    }

    public void UpdateGraphics()
    {
        // Each skin sets its on/off sprite by state, a fixed image size and the spine animation
        // name.
        switch (mySkin)
        {
            case Skin.JAR:
                image.sprite = state == State.available
                    ? mapSprites.videoPrizeJag_on
                    : mapSprites.videoPrizeJag_off;
                image.rectTransform.sizeDelta = new Vector2(128, 131);
                animationName = "jugful";
                break;
            case Skin.BAG:
                image.sprite = state == State.available
                    ? mapSprites.videoPrizeBag_on
                    : mapSprites.videoPrizeBag_off;
                image.rectTransform.sizeDelta = new Vector2(125, 128);
                animationName = "bag";
                break;
            case Skin.MINECART:
                image.sprite = state == State.available
                    ? mapSprites.videoPrizeMinecart_on
                    : mapSprites.videoPrizeMinecart_off;
                image.rectTransform.sizeDelta = new Vector2(150, 154);
                animationName = "carriage";
                break;
        }

        // The video badge is shown only when the prize can be claimed.
        videoSign.SetActive(state == State.available);
    }
	

	/// <summary>
	/// When a spine animation is assigned, the static image and the animation are shown
	/// alternately. Without one, the image always stays visible and only the simple animation
	/// component is toggled.
	/// </summary>
	protected void SetAnimationEnable(bool enabled)
	{
		if (_animation)
		{
			_animation.enabled = enabled;
		}

		if (_spineAnimation)
		{
			if (image)
			{
				image.gameObject.SetActive(! enabled);
			}


			_spineAnimation.gameObject.SetActive(enabled);
			if (enabled)
			{
				_spineAnimation.AnimationState.SetAnimation(0, animationName, true);
			}
		}
		else
		{
			image.gameObject.SetActive(true);
		}
	}
}
