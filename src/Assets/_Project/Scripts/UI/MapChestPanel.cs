/*
 * Plays the map-chest reward popup. Setup copies the chest from the map, flies it into the panel
 * and plays its opening animation while the background and panel animate in, and then shows two
 * reward buttons. Either the plain button or a completed video ad converts rewardCoins to the
 * chosen amount. RewardButton then flies coins to coinsReceiver through FlyingCoins2, and
 * OnCoinsInWallet fades out, destroys the panel and raises OnClosePanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using Spine.Unity;
using Spine;

public class MapChestPanel : MonoBehaviour
{
    [SerializeField]
    private FlyingCoinsReceiver coinsReceiver;
    [SerializeField]
    private GameObject buttonRewardSimple;
    [SerializeField]
    private GameObject buttonRewardVideo;
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Transform background;
    [SerializeField]
    private Transform chestPanel;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private SkeletonGraphic chest;
    [SerializeField]
    private Transform chestPos;

    /// <summary>
    /// Holds the base amount from Setup until a reward button overwrites it with the converted
    /// amount.
    /// </summary>
    public int rewardCoins;
    public Action<MapChestPanel> OnClosePanel;
    public Color goldenBaseTextColor;
    public Color goldenShadowTextColor;

    /// <summary>
    /// Sent as chestId with the rewarded-video analytics event.
    /// </summary>
    private int currentChestID;

    private void OnEnable()
    {
        canvas.worldCamera = Camera.main;
    }

    public void Setup(int coins, SkeletonGraphic chestFromMap)
    {
        // The chest's parent must carry a MapChest; the id comes from its MainRoot.mainRoadID.
        currentChestID = chestFromMap.transform.parent.GetComponent<MapChest>().MainRoot.mainRoadID;
        StartCoroutine(SetupProcess(coins, chestFromMap)); 
    }

    private IEnumerator SetupProcess(int coins, SkeletonGraphic chestFromMap)
    {
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.mapChestPanel);
        // The copy keeps its world position under the panel's parent and stays at zero scale until
        // the next frame.
        chest = Instantiate(chestFromMap.gameObject).GetComponent<SkeletonGraphic>();
        chest.transform.SetParent(panel.transform.parent, true);
        chest.transform.localScale = Vector3.zero;

        // Position is copied one frame later, and the map chest is hidden at that moment so the
        // copy appears to replace it.
        yield return null;

        chestFromMap.transform.localScale = Vector3.zero;
        chest.transform.position = chestFromMap.transform.position;
        chest.transform.localScale = Vector3.one;

        LeanTween.move(chest.gameObject, chestPos.position, 0.5f);
        // The move takes 0.5 s but the scale to 2 takes 1 s. Only after the scale does the opening
        // animation play once, with OnChestOpened hooked to its completion.
        LeanTween.scale(chest.gameObject, Vector3.one * 2, 1.0f).setEase(LeanTweenType.easeInOutBack).setOnComplete(() =>
        {
            chest.AnimationState.SetAnimation(0, "chest_for_panel_with_chest_opening", false);
            chest.AnimationState.Complete += OnChestOpened;
        });

        // The panel starts at zero scale. The buttons appear 1.5 s after the chestPanel scale-in
        // finishes.
        panel.transform.localScale = Vector3.zero;
        rewardCoins = coins;
        background.GetComponent<AlphaOffUIAnimation>().Show(() =>
        {
            chestPanel.GetComponent<ScaleUIAnimation>().Show(() =>
            {
                SetupRewardButtons(1.5f);
            });
        });
    }

    /// <summary>
    /// Unsubscribes first because Spine raises Complete on every loop of the looping "open"
    /// animation set next. Reparenting moves the chest under the buttons' container.
    /// </summary>
    private void OnChestOpened(TrackEntry trackEntry)
    {
        chest.rectTransform.SetParent(buttonRewardSimple.transform.parent.transform, true);
        chest.AnimationState.Complete -= OnChestOpened; 
        chest.AnimationState.SetAnimation(0, "chest_for_panel_with_chest_open", true);
    }

    private void SetupRewardButtons(float delay)
    {
        LeanTween.value(0, 1, delay).setOnComplete(() =>
        {
            // Labels show the converted values of the base rewardCoins, so they match what each
            // button later grants.
            LeanTween.scale(buttonRewardSimple.transform.parent.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
            buttonRewardSimple.transform.Find("reward").GetComponent<Text>().text = GetSimpleRewardValue().ToString();
            buttonRewardVideo.transform.Find("reward").GetComponent<Text>().text = GetAdsRewardValue().ToString();
        });
    }

    public void SimpleRewardButton()
    {
        rewardCoins = GetSimpleRewardValue();
        RewardButton(buttonRewardSimple.transform);
    }

    public void VideoRewardButton()
    {
        // The waiting panel is turned off here only on the no-connection path.
        WaitingPanel.instance.Turn(true);
        InternetTools.Instance.CheckConnection((bool result) =>
        {
            if (result)
            {
                // Subscribes before ShowAd so the end event is not missed; AfterAd unsubscribes
                // itself whatever the state.
                VideoAdSimulator.Instance.OnVideoEnd += AfterAd;
                VideoAdSimulator.Instance.ShowAd();
                GameModel.GetInstance().analytic.LogCustomEvent("rewardedVideo", new Dictionary<string, object> 
                {
                    { "place", "LevelMap_Chest" },
                    { "chestId", currentChestID }
                });
            }
            else
            {
                ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                WaitingPanel.instance.Turn(false);
            }
        });
    }

    private void AfterAd(VideoAdSimulator.State state)
    {
        VideoAdSimulator.Instance.OnVideoEnd -= AfterAd; 
        // Any state other than completed grants nothing.
        if (state == VideoAdSimulator.State.completed)
        {
            rewardCoins = GetAdsRewardValue();
            RewardButton(buttonRewardVideo.transform);
        }
    }

    /// <summary>
    /// Both getters convert the current rewardCoins, which is the Setup base until a button assigns
    /// the result.
    /// </summary>
    protected int GetSimpleRewardValue()
    {
        return ConstsSO.GetMapChestRewardValue(rewardCoins);
    }

    protected int GetAdsRewardValue()
    {
        return ConstsSO.GetMapChestAdsRewardValue(rewardCoins);
    }

    /// <summary>
    /// Moves the label and coin picture to chestPanel, so they stay visible while panel shrinks and
    /// fades over 0.25 s.
    /// </summary>
    private void RewardButton(Transform button)
    {
        Transform rewardText = button.Find("reward");
        Transform coinPic = button.Find("coinPic");

        rewardText.SetParent(chestPanel, true);
        coinPic.SetParent(chestPanel, true);

        LeanTween.scale(panel, Vector3.one * 0, 0.25f);
        LeanTween.alphaCanvas(panel.GetComponent<CanvasGroup>(), 0, 0.25f);

        // Makes the label width follow its text while it scales to 2.
        rewardText.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

        float delay = 0.5f;
        StartCoroutine(FadeColor(rewardText.GetComponent<Text>(), 0.25f));
        // The label ends 0.5 world units below the panel centre and the coin picture 0.5 above it,
        // both over 0.5 s.
        LeanTween.move(rewardText.gameObject, panel.transform.position - Vector3.up * 0.5f, delay);
        LeanTween.scale(rewardText.gameObject, Vector3.one * 2, delay).setEase(LeanTweenType.easeOutBack);

        FlyingCoins2 fc = coinPic.Find("coinsSender").GetComponent<FlyingCoins2>();
        LeanTween.scale(fc.gameObject, Vector3.one * 2, delay).setEase(LeanTweenType.easeOutBack);

        LeanTween.move(coinPic.gameObject, panel.transform.position + Vector3.up * 0.5f, delay).setOnComplete(() =>
        { 
            LeanTween.value(0, 1, 0.25f).setOnComplete(() =>
            {
                // Coins start flying 0.25 s after the coin picture arrives, and their completion
                // triggers the teardown.
                fc.Init(rewardCoins, coinsReceiver, 0.5f);
                fc.onComplete += OnCoinsInWallet;
                LeanTween.scale(rewardText.gameObject, Vector3.zero, 0.25f).setEaseInBack().setOnComplete(() =>
                {
                });
            });
        });
    }

    private void OnCoinsInWallet()
    {
        background.GetComponent<AlphaOffUIAnimation>().Hide(() =>
        {
            LeanTween.value(0, 1, 0.75f).setOnComplete(() =>
            {
                // Destroy takes effect at frame end, so the history removal and callback still
                // run.
                Destroy(gameObject);
                RoomManager.Instance.RemoveRoomUIFromHistory(RoomManager.RoomUI.mapChestPanel);
                OnClosePanel?.Invoke(this);
            });
        });
    }

    /// <summary>
    /// Blends the label, shadow and outline colors toward the golden colors. t grows by
    /// deltaTime/time, so with time 0.25 at 60 fps it takes about 15 frames. The text needs both an
    /// Outline and a Shadow component.
    /// </summary>
    private IEnumerator FadeColor(Text text, float time)
    {
        Color textStart = text.color;
        Outline outline = text.GetComponent<Outline>();
        Color outlineStart = outline.effectColor;
        Shadow shadow = text.GetComponent<Shadow>();
        Color shadowStart = shadow.effectColor;
        float t = 0;
        while (t <= 1f)
        {
            text.color = Color.Lerp(textStart, goldenBaseTextColor, t);
            shadow.effectColor = Color.Lerp(shadowStart, goldenShadowTextColor, t);
            outline.effectColor = Color.Lerp(outlineStart, goldenShadowTextColor, t);
            yield return null;
            t += Time.deltaTime / time;
        }
        // The last blend in the loop has t at most 1, so the final colors are set exactly after
        // the loop.
        text.color = goldenBaseTextColor;
        shadow.effectColor = goldenShadowTextColor;
        outline.effectColor = goldenShadowTextColor;
    }

}
