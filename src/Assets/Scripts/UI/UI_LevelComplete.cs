/*
 * Runs the level-complete panel. Show picks a panel type from the stage state, jumps coins, chest
 * and star that were earned on earlier plays straight to their final frames, and slides the panel
 * in. It then plays each newly found coin in turn, then the chest or the star, and counts the
 * reward number up as each one plays. Spine animation events link the steps, and the coin slots
 * are walked through by the shared currentCoin index. At the end, reward buttons offer a plain
 * value and an ad-multiplied value. Pressing one flies the label and coin picture to the panel
 * centre, sends flying coins to the receiver and invokes OnClosePanel. rewardCoins is the running
 * total that every step adds to and that the reward value helpers read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using Random = UnityEngine.Random;

public class UI_LevelComplete : MonoBehaviour {



	/// <summary>
	/// The order of these values matters, because Show casts the type to int to index skins, so
	/// skins must hold one sprite per value in this order.
	/// </summary>
	public enum PanelType {
		Coin,
		CoinChest,
		Star,
        Tutorial
    }

    /// <summary>
    /// One Spine graphic per coin slot. Animation names use the 1-based slot number, so slot 0
    /// plays "animation_money1_...".
    /// </summary>
    public SkeletonGraphic[] coins;
    public GameObject star;
    public GameObject chest;

    public GameObject lightAnim;
    public GameObject panel;
    public GameObject rewardPanel;

    public GameObject btnRestart;
    public GameObject btnMenu;
    public GameObject btnVideox2;
    public GameObject bob;

    public Text rewardLabel;
    public Text rewardCountText;
    public Text levelCompleteText;

    public SkeletonGraphic rewardAnimation;

    public Transform coinPic;

    public StarsPlate starsPlate;

    [SerializeField]
    private GameObject buttonsPanel;

    [SerializeField]
    private GameObject buttonRewardVideo;
    [SerializeField]
    private GameObject buttonRewardSimple;



    /// <summary>
    /// Builds each skeleton up front so that their AnimationState exists before SetCoinsAndChest
    /// and ShowCoins set animations and hook events on them.
    /// </summary>
    private void Awake()
    {
        foreach (var c in coins) {
            c.Initialize(false);
        }
        chest.GetComponent<SkeletonGraphic>().Initialize(false);
        star.GetComponent<SkeletonGraphic>().Initialize(false);
    }

    void Start() {
        RoomManager.Instance.SetCurrentRoomUI(RoomManager.RoomUI.levelComplete, GetComponent<AlphaOffUIAnimation>(), true);
    }






    /// <summary>
    /// All in seconds. CountCoins splits coinsCountTime into 5 steps, so each coin count ticks
    /// every 0.06 s.
    /// </summary>
    private float coinsCountTime = 0.3f; // Время подсчёта всех монет
    private float prePauseCoins = 1.3f; // Пауза перед подсчётом монет
    private float prePauseChest = 1f; // Пауза перед подсчётом монет из сундука


    public PanelType type;
    
    public Sprite[] skins;

    public FlyingCoins2 flyingCoins;
    public FlyingCoinsReceiver coinsReceiver;

    private bool chestCollected;
    
    private int coinsCollected;
    private int newCoinsCollected;
    private int currentCoin;
    

    
    /// <summary>
    /// The checks run in priority order. Time mode always gives Star, whatever the map flags. A map
    /// with neither coins nor a star is Tutorial even if it has a chest. Otherwise the chest flag
    /// decides between CoinChest and Coin.
    /// </summary>
    private void SetType() {

        if (StageManager.GetInstance().GetCurrentMode() == StageManager.GameMode.TIME) {
            type = PanelType.Star;
            return;
        }

        var mapInfo = StageManager.GetInstance().GetCurrentMapInfo();

        if (mapInfo.hasCoins == false && mapInfo.hasStar == false) {
            type = PanelType.Tutorial;
            return;
        }

        if (mapInfo.hasChest) {
            type = PanelType.CoinChest;
            return;
        }
        if (!mapInfo.hasChest) {
            type = PanelType.Coin;
            return;
        }
		
		

	}

    /// <summary>
    /// Tutorial swaps the reward panel for bob and the plain level-complete text. The stars plate,
    /// if assigned, is visible only for Star.
    /// </summary>
    private void PrepareByType() {
        if (type == PanelType.Tutorial) {
            bob.SetActive(true);
            rewardPanel.gameObject.SetActive(false);
            levelCompleteText.gameObject.SetActive(true);
        }
        if (starsPlate) {
            starsPlate.gameObject.SetActive(type == PanelType.Star);
        }
    }

    /// <summary>
    /// Derives what is new on this play from StageManager. For example, 3 coins found with 1
    /// already found before gives newCoinsCollected = 2, and a negative result is clamped to 0. The
    /// chest counts only if it was found now and not on an earlier play.
    /// </summary>
    private void SetCoinsAndChest() {

        chestCollected = StageManager.GetInstance().foundChest && !StageManager.GetInstance().alreadyFoundChest;
        coinsCollected = StageManager.GetInstance().GetFoundCoinsCount();
        newCoinsCollected = coinsCollected - StageManager.GetInstance().alreadyFoundCoins2.Count;

        if (newCoinsCollected < 0) {
            newCoinsCollected = 0;
        }
        
        Debug.Log("All coins collected: " + coinsCollected);
        
        

        // With nothing new to count, the label shows the simple reward value right away, computed
        // from rewardCoins as it stands before any counting.
        if (type != PanelType.Star && newCoinsCollected == 0) {
            rewardCoins = GetSimpleRewardValue();
            rewardCountText.text = rewardCoins.ToString();
        }

        //запорядочивание монет по цветам из StageManager
        var arrayColors = ConstsSO.SortCoinsByOrder(StageManager.GetInstance().alreadyFoundCoins2.ToArray());
        
        //включение найденных монет и установка анимации
        var coinIndex = 0;
        
        // Shows one slot for each previously found coin. Setting timeScale to 1000 and calling
        // Update by hand runs each slot's animation almost instantly, so these coins appear
        // already finished. Only the length of the sorted array matters here.
        foreach (var coin in arrayColors) {
            coins[coinIndex].gameObject.SetActive(true);
            coins[coinIndex].timeScale = 1000f;
            coins[coinIndex].Update();
            coinIndex++;
        }

        if (StageManager.GetInstance().alreadyFoundChest) {
            var chestAnimation = chest.GetComponent<SkeletonGraphic>();
            chestAnimation.gameObject.SetActive(true);
            chestAnimation.timeScale = 1000f;
            chestAnimation.Update();
        }


        // currentCoin now marks the first slot for a newly found coin. ShowCoins and StartCoin
        // advance it from here.
        currentCoin = coinIndex;

        //отображение анимации монет для сундука
        if (type == PanelType.CoinChest) {
            // Every slot gets the chest variant of its animation, picked by 1-based index.
            for (int i = 0; i < coins.Length; i++) {
                coins[i].AnimationState.SetAnimation(0, "animation_money" + (i + 1) + "_for_chest", false);
            }
        }

        //отображение анимации монет без сундука
        if (type == PanelType.Coin) {
            for (int i = 0; i < coins.Length; i++) {
                coins[i].AnimationState.SetAnimation(0, "animation_money" + (i + 1) + "_no_chest", false);
            }
        }

        // If the star was earned before, it is shown already finished and the label shows the
        // simple reward value, because no star count will run.
        if (type == PanelType.Star && StageManager.GetInstance().GetStarAlreadyEarned()) {
            star.GetComponent<SkeletonGraphic>().timeScale = 1000f;
            star.gameObject.SetActive(true);
            rewardCoins = GetSimpleRewardValue();
            rewardCountText.text = rewardCoins.ToString();
        }

    }

    private bool showed = false;


    private int rewardCoins;

    public bool debug;


    /// <summary>
    /// The showed flag makes this run at most once per component. With debug set, the type set in
    /// the inspector is kept. SetType must come before PrepareByType and SetCoinsAndChest, because
    /// both read type.
    /// </summary>
    internal void Show()
    {
        if (showed) return;
        showed = true;
        Debug.Log("Show panel PLC");
        UI_Overlay.Instance.ShowOverlay(1, 0, false);
		gameObject.SetActive(true);
        

		if (!debug) {
            SetType();
        }

		PrepareByType();

        SetCoinsAndChest();



        if (type == PanelType.Tutorial) {
            bob.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "bob_PLC_training", true);
        }
		



		// The resting y is saved before the panel is shifted using Screen.height. The 0.5 s
		// easeInOutBack tween then brings it back to that y, and ShowCoins starts only when it
		// lands.
		float start = panel.transform.localPosition.y;
        panel.GetComponent<Image>().sprite = skins[(int)type];



        TransformUtil.MoveY(panel.transform, Screen.height);

        LeanTween.moveLocalY(panel, start, 0.5f).setEase(LeanTweenType.easeInOutBack).setOnComplete(ShowCoins);

    }

    /// <summary>
    /// Waits one frame with yield return null before setting bob's looping training animation.
    /// </summary>
    IEnumerator HackForBobGraphics() {
        yield return null;
        bob.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "bob_PLC_training", true);
    }

    /// <summary>
    /// Invoked last on each closing path (after the flying coins, after the reward panel shrinks,
    /// or on tutorial close). It is null-checked, so no listener is needed.
    /// </summary>
    public Action OnClosePanel;

    /// <summary>
    /// Показ наград
    /// </summary>
	void ShowCoins() {


		// The light plays its intro once, then ShowStaticLight swaps it to a static loop.
		lightAnim.SetActive(true);
        lightAnim.GetComponent<SkeletonGraphic>().AnimationState.Complete+= ShowStaticLight;



        if (type == PanelType.CoinChest || type == PanelType.Coin) {


			// Starts the first new coin. The count tweens the label from rewardCoins to
			// rewardCoins + levelCoinCost after prePauseCoins, while rewardCoins is raised at once
			// so the next count starts from the new total. For example, with 0 and a cost of 10,
			// the label counts 0→10 while rewardCoins is already 10. With no new coins, the flow
			// goes straight to ShowChest.
			if (currentCoin < coinsCollected) {
				coins[currentCoin].gameObject.SetActive(true);
				coins[currentCoin].AnimationState.Event += StartCoin;
                StartCoroutine(CountCoins(rewardCoins, rewardCoins + Consts.Instance.consts.levelCoinCost, prePauseCoins, coinsCountTime));
                rewardCoins += Consts.Instance.consts.levelCoinCost;

				ItemCoin.CoinColor[] arrayColors = ConstsSO.SortCoinsByOrder(StageManager.GetInstance().foundCoins.ToArray());
				var coinIndex = currentCoin - StageManager.GetInstance().alreadyFoundCoins.Count;
				var color = arrayColors[coinIndex];
			}
			else {
				ShowChest();
			}

		}

        // An already earned star skips its animation. OnStarComplete then adds nothing and moves
        // on to the buttons. Otherwise StartCoin waits for the star's own events.
        if (type == PanelType.Star) {
            if (StageManager.GetInstance().GetStarAlreadyEarned()) {
                OnStarComplete(null);
                return;
            }
            star.SetActive(true);
            star.GetComponent<SkeletonGraphic>().AnimationState.Event += StartCoin;
        }

        // The training animation plays once, and OnBobTrainingFirstPhaseEnd then loops the static
        // pose. The buttons appear at once without waiting.
        if (type == PanelType.Tutorial) {
            bob.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "bob_PLC_training", false);
            bob.GetComponent<SkeletonGraphic>().AnimationState.Complete += OnBobTrainingFirstPhaseEnd;
            bob.GetComponent<SkeletonGraphic>().timeScale = 1f;
            ShowButtons();
        }

    }

    /// <summary>
    /// Unsubscribes itself first, so later Complete events on bob's track don't reset the loop
    /// again.
    /// </summary>
    private void OnBobTrainingFirstPhaseEnd(TrackEntry trackEntry) {
        bob.GetComponent<SkeletonGraphic>().AnimationState.Complete -= OnBobTrainingFirstPhaseEnd;

        bob.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "bob_PLC_training_static", true);
    }

    /// <summary>
    /// The star cost is added only when the star was not earned before. Either way, the flow moves
    /// on to the reward buttons.
    /// </summary>
    private void OnStarComplete(TrackEntry trackEntry) {
        if (!StageManager.GetInstance().GetStarAlreadyEarned()) {
            StartCoroutine(CountCoins(rewardCoins, rewardCoins + Consts.Instance.consts.levelStarCost, 0f, coinsCountTime));
            rewardCoins += Consts.Instance.consts.levelStarCost;
        }
        ShowVideoButton(null);
    }

    /// <summary>
    /// Same one-shot pattern: it unhooks itself, then loops the static light.
    /// </summary>
    private void ShowStaticLight(TrackEntry trackEntry) {
        lightAnim.GetComponent<SkeletonGraphic>().AnimationState.Complete -= ShowStaticLight;
        lightAnim.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "fon_animation_plc_static", true);
    }

	/// <summary>
	/// The chest plays only when it is newly collected on a CoinChest map. Its count runs over
	/// chestCountTime after prePauseChest, and its events go to OnChestEvent. In every other case,
	/// the buttons come next.
	/// </summary>
	void ShowChest() {

        if (chestCollected && type == PanelType.CoinChest) {
            chest.SetActive(true);
            chest.GetComponent<SkeletonGraphic>().AnimationState.Event += OnChestEvent;
            StartCoroutine(CountCoins(rewardCoins, rewardCoins + Consts.Instance.consts.levelChestCost, prePauseChest, chestCountTime));
            rewardCoins += Consts.Instance.consts.levelChestCost;
        }
        else {
            ShowVideoButton(null);
        }
    
    }

	/// <summary>
	/// "move_all" only bounces the panel and keeps the handler attached. "+money" detaches it and
	/// moves on, so a later move_all from the same animation no longer reaches this handler.
	/// </summary>
	private void OnChestEvent(TrackEntry trackEntry, Spine.Event e) {
		if (e.Data.Name == "move_all") {
			MovePanel(null);
		}


		if (e.Data.Name == "+money")
		{
			chest.GetComponent<SkeletonGraphic>().AnimationState.Event -= OnChestEvent;
			AfterChest(null);
        }
	}

    private void AfterChest(TrackEntry trackEntry) {
        ShowVideoButton(null);
    }

    /// <summary>
    /// Removing a delegate that was never added is a no-op for C# events, so these lines are
    /// harmless whichever path called this method.
    /// </summary>
    private void ShowVideoButton(TrackEntry trackEntry) {
        chest.GetComponent<SkeletonGraphic>().AnimationState.Complete -= ShowVideoButton;
        star.GetComponent<SkeletonGraphic>().AnimationState.Complete -= ShowVideoButton;

        

        // The button labels are filled before the panel swap, so they already show their values
        // when the buttons scale in.
        SetupRewardButtons();

        //анимация перехода от начальной кнопки к окну с кнопками
        LeanTween.value(0f, 1f, 1f)
            .setOnComplete(() =>
            {

                // Runs after a 1 s tween used only as a timer. The reward panel shrinks to half
                // size in 0.25 s and is hidden. The buttons panel then grows from half to full
                // size with an ease-out-back.
                LeanTween.scale(rewardPanel, Vector3.one * 0.5f, 0.25f).setOnComplete(() =>
                {
                    rewardPanel.gameObject.SetActive(false);
                    buttonsPanel.SetActive(true);
                    buttonsPanel.transform.localScale = Vector3.one * 0.5f;
                    LeanTween.scale(buttonsPanel, Vector3.one, 0.25f).setEaseOutBack();
                });
            })
            ;
    }

    /// <summary>
    /// Writes the values into each button's "container/reward" text. The multiplier label is set
    /// only if the video button, its "multiplier" child and that child's Text all exist. It reads,
    /// for example, "x2".
    /// </summary>
    private void SetupRewardButtons()
    {
        buttonRewardSimple.transform.Find("container/reward").GetComponent<Text>().text = GetSimpleRewardValue().ToString();
        buttonRewardVideo.transform.Find("container/reward").GetComponent<Text>().text = GetAdsRewardValue().ToString();
        if (buttonRewardVideo && buttonRewardVideo.transform.Find("multiplier") && buttonRewardVideo.transform.Find("multiplier").GetComponent<Text>())
        {
            buttonRewardVideo.transform.Find("multiplier").GetComponent<Text>().text = "x" + GetAdsRewardMultiplier().ToString();
        }
    }

    /// <summary>
    /// Notifies the ad simulator, then runs the fly-to-wallet animation from the simple button with
    /// the current rewardCoins.
    /// </summary>
    public void SimpleRewardButton()
    {
        VideoAdSimulator.Instance.SimpleRewardPressed();
        RewardButton(buttonRewardSimple.transform);
    }

    /// <summary>
    /// The waiting panel covers the wait for the connection check. AfterAd is subscribed before
    /// ShowAd so the end event can't be missed, and the analytics place depends on whether this is
    /// a time-mode panel. Without a connection, a message is shown and the waiting panel is turned
    /// off.
    /// </summary>
    public void VideoRewardButton()
    {
        WaitingPanel.instance.Turn(true);
        InternetTools.Instance.CheckConnection((bool result) =>
        {
            if (result)
            {
                VideoAdSimulator.Instance.OnVideoEnd += AfterAd;
                VideoAdSimulator.Instance.ShowAd();

                if (type == PanelType.Star)
                {
                    GameModel.GetInstance().analytic.LogCustomEvent("rewardedVideo", new Dictionary<string, object>()
                        {
                            { "place", "PLC_TimeMode" }
                        });
                }
                else
                {
                    GameModel.GetInstance().analytic.LogCustomEvent("rewardedVideo", new Dictionary<string, object>()
                        {
                            { "place", "PLC" }
                        });
                }

            }
            else
            {
                ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                WaitingPanel.instance.Turn(false);
            }
        });
    }

    /// <summary>
    /// All three helpers pass the running total, and the chest and new-coin flags where needed, to
    /// ConstsSO, which does the actual formula.
    /// </summary>
    protected int GetSimpleRewardValue()
    {
        return ConstsSO.GetSimpleRewardValue(rewardCoins, chestCollected, newCoinsCollected);
    }

    protected int GetAdsRewardValue()
    {
        return ConstsSO.GetSimpleAdsRewardValue(rewardCoins, chestCollected, newCoinsCollected);
    }

    protected int GetAdsRewardMultiplier()
    {
        return ConstsSO.GetAdsMultiplier(rewardCoins);
    }

    /// <summary>
    /// Unhooks first so a later ad doesn't call this again. Only a completed ad pays out.
    /// rewardCoins is replaced by the ads value, not added to, before the fly animation uses it.
    /// </summary>
    private void AfterAd(VideoAdSimulator.State state)
    {
        VideoAdSimulator.Instance.OnVideoEnd -= AfterAd;

        if (state == VideoAdSimulator.State.completed)
        {
            rewardCoins = GetAdsRewardValue();
            RewardButton(buttonRewardVideo.transform);
        }
    }

    /// <summary>
    /// The label and the coin picture are reparented to this object with world positions kept, so
    /// they stay visible while the panel scales to 0 and fades out over 0.25 s.
    /// </summary>
    private void RewardButton(Transform button)
    {
        var rewardText = button.Find("container/reward");
        var coinImage = button.Find("container/coinPic");

        rewardText.SetParent(transform, true);
        coinImage.SetParent(transform, true);

        LeanTween.scale(panel, Vector3.one * 0f, 0.25f);
        LeanTween.alphaCanvas(panel.GetComponent<CanvasGroup>(), 0, 0.25f);
        // A preferred-size fitter lets the label's rect widen as ScaleFont grows the font to 110.
        rewardText.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        var durationScale = 0.5f;
        StartCoroutine(ScaleFont(rewardText.GetComponent<Text>(), 110, durationScale));
        StartCoroutine(FadeColor(rewardText.GetComponent<Text>(), 0.25f));


        LeanTween.move(rewardText.gameObject, panel.transform.position - Vector3.up * 0.5f, durationScale);
        
        // Tweens the pivot x to 0.5 while the label moves just below the panel centre, so it grows
        // around its middle. The Transform is passed as the update parameter to onPivotUpdate.
        LeanTween.value(rewardText.gameObject, rewardText.GetComponent<RectTransform>().pivot.x, 0.5f, durationScale).setOnUpdate(onPivotUpdate).setOnUpdateParam(rewardText);

        // The coinsSender child is doubled in size while the coin picture moves just above the
        // panel centre.
        var coinsSender = coinImage.Find("coinsSender").GetComponent<FlyingCoins2>();
        LeanTween.scale(coinsSender.gameObject, Vector3.one * 2f, durationScale).setEaseOutBack();

        LeanTween.move(coinImage.gameObject, panel.transform.position + Vector3.up * 0.5f, durationScale)
            .setOnComplete(() =>
            {

                LeanTween.value(0f, 1f, 0.25f)
                .setOnComplete(() =>
                {

                    // After a 0.25 s pause, the sender launches rewardCoins toward the receiver.
                    // OnCoinsInWallet fires when they arrive. A further 0.25 s later the label
                    // shrinks to zero.
                    coinsSender.Init(rewardCoins, coinsReceiver, 0.5f);
                    coinsSender.onComplete += OnCoinsInWallet;

                    LeanTween.value(0f, 1f, 0.25f)
                   .setOnComplete(() =>
                   {

                       LeanTween.scale(rewardText.gameObject, Vector3.zero, 0.5f).setEaseInBack();
                   });
                });
            });
    }

    /// <summary>
    /// Only the pivot x changes and y is kept. Targets that are not a RectTransform are ignored.
    /// </summary>
    protected void onPivotUpdate(float pivotX, object target)
    {
        if (target is RectTransform)
        {
            ((RectTransform)target).pivot = new Vector2(pivotX, ((RectTransform)target).pivot.y);
        }
    }

    /// <summary>
    /// Overflow and turning off best fit make the set fontSize actually show. The timer runs 0..1
    /// over time seconds. For example, from 60 to 110 at timer 0.5 the size is 85. The final line
    /// sets the exact target, because the loop can end with a size short of it.
    /// </summary>
    private IEnumerator ScaleFont(Text text, int value, float time)
    {
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.resizeTextForBestFit = false;

        var startSize = text.fontSize;
        var timer = 0f;

        while (timer <= 1f)
        {
            text.fontSize = Mathf.RoundToInt(Mathf.Lerp(startSize, value, timer));
            yield return null;

            timer += Time.deltaTime / time;
        }

        text.fontSize = value;
    }

    /// <summary>
    /// Waits 1 s after the coins land, shows an interstitial, then notifies the listener.
    /// </summary>
    private void OnCoinsInWallet()
    {
        LeanTween.value(0f, 1f, 1f).setOnComplete(() =>
        {
            VideoAdSimulator.Instance.ShowInterstitial();
            if (OnClosePanel != null)
            {
                OnClosePanel();
            }
        });
    }

    /// <summary>
    /// Writes "+value" on the video button, pops it in from half size, and slides it 100 right.
    /// ChangeVideoButtonZ then slides it back, and ShowButtons follows.
    /// </summary>
    void ShowVideoButtonOld(TrackEntry trackEntry) {
        btnVideox2.transform.GetComponentInChildren<Text>().text = "+" + GetAdsRewardValue().ToString();
        
        chest.GetComponent<SkeletonGraphic>().AnimationState.Complete -= ShowVideoButton;
        star.GetComponent<SkeletonGraphic>().AnimationState.Complete -= ShowVideoButton;

		btnVideox2.SetActive(true);

        TransformUtil.setScaleXY(btnVideox2.transform, 0.5f, 0.5f);
		LeanTween.scale(btnVideox2, Vector3.one, 0.3f).setOnComplete(btnVideox2.GetComponent<VideoButton>().StartAnimation);
		LeanTween.moveLocalX(btnVideox2, btnVideox2.transform.localPosition.x + 100, 0.2f).setOnComplete(ChangeVideoButtonZ).setEaseOutCubic();
    }

    /// <summary>
    /// Sibling index panel+1 draws the button just above the panel, so it passes in front of it on
    /// the way back.
    /// </summary>
    void ChangeVideoButtonZ() {
        btnVideox2.transform.SetSiblingIndex(panel.transform.GetSiblingIndex() + 1);
        LeanTween.moveLocalX(btnVideox2, btnVideox2.transform.localPosition.x - 100, 0.2f).setOnComplete(ShowButtons).setEaseOutCubic();
    }

    /// <summary>
    /// The menu button always appears and restart does not appear in Tutorial. Both pop from half
    /// size and drop 100 units. ChangeButtonsZ then raises them back above the panel.
    /// </summary>
    void ShowButtons() {
		btnMenu.SetActive(true);
        TransformUtil.setScaleXY(btnMenu.transform, 0.5f, 0.5f);

        if (type != PanelType.Tutorial) {
            btnRestart.SetActive(true);
        }
        TransformUtil.setScaleXY(btnRestart.transform, 0.5f, 0.5f);
        LeanTween.scale(btnRestart, Vector3.one, 0.3f);
        LeanTween.moveLocalY(btnRestart, btnRestart.transform.localPosition.y - 100, 0.2f).setOnComplete(ChangeButtonsZ).setEaseOutCubic();
		
		LeanTween.scale(btnMenu, Vector3.one, 0.3f);
        LeanTween.moveLocalY(btnMenu, btnMenu.transform.localPosition.y - 100, 0.2f).setEaseOutCubic();
	}

	/// <summary>
	/// Both buttons are re-inserted right after the panel in the hierarchy so they draw over it,
	/// then they move back up by the 100 units they dropped.
	/// </summary>
	void ChangeButtonsZ() {
		btnRestart.transform.SetSiblingIndex(panel.transform.GetSiblingIndex() + 1);
		btnMenu.transform.SetSiblingIndex(panel.transform.GetSiblingIndex() + 1);
		LeanTween.moveLocalY(btnMenu, btnMenu.transform.localPosition.y + 100, 0.2f).setEaseOutCubic();
        LeanTween.moveLocalY(btnRestart, btnRestart.transform.localPosition.y + 100, 0.2f).setEaseOutCubic();
	}

	/// <summary>
	/// Moves to y 0 in 0.1 s and back once through the ping-pong loop, giving a short bounce.
	/// </summary>
	void MovePanel(TrackEntry trackEntry) {
		LeanTween.moveLocalY(panel, 0, 0.1f).setLoopPingPong(1);
	}

	/// <summary>
	/// Shared event handler for the coin slots and the star. A coin's "start_animation_chest"
	/// unhooks that slot and advances currentCoin. If all found coins have now shown, the chest
	/// follows. Otherwise the next slot starts with its own count. For example, with 1 old coin and
	/// 3 found, slot 1 is started by ShowCoins, its event starts slot 2, and slot 2's event reaches
	/// 3 and calls ShowChest.
	/// </summary>
	void StartCoin(TrackEntry trackEntry, Spine.Event e) {
        if (type != PanelType.Star && e.Data.Name == "start_animation_chest") {

            coins[currentCoin].AnimationState.Event -= StartCoin;
            currentCoin++;

            if (currentCoin == coinsCollected) {
                ShowChest();
            }
            else {


                var coinIndex = currentCoin - StageManager.GetInstance().alreadyFoundCoins.Count;

                Debug.Log("currentCoin = " + currentCoin);
                Debug.Log("foundCoins.Count = " + StageManager.GetInstance().foundCoins.Count);
                Debug.Log("onlyFound = " + coinIndex);

                coins[currentCoin].gameObject.SetActive(true);
                if (StageManager.GetInstance().foundCoins.Count >= currentCoin) {
                    coins[currentCoin].AnimationState.Event += StartCoin;
                }
                StartCoroutine(CountCoins(rewardCoins, rewardCoins + Consts.Instance.consts.levelCoinCost, prePauseCoins, coinsCountTime));
                rewardCoins += Consts.Instance.consts.levelCoinCost;
            }
        }

		// On "move_all" in Star mode, one star is added to the wallet if it was not already
		// earned. The method then returns, so the same event never reaches the "+money" check.
		if (e.Data.Name == "move_all")
		{
			MovePanel(null);
            if (type == PanelType.Star) {
                if (!StageManager.GetInstance().GetStarAlreadyEarned()) {
                    PlayerWallet.AddStars(1);
                }
				return;
            }
		}

        // "+money" ends the star step: it unhooks the star and adds the star reward.
        if (e.Data.Name == "+money") {
            star.GetComponent<SkeletonGraphic>().AnimationState.Event -= StartCoin;
            OnStarComplete(null);
        }

    }

    private float chestCountTime;

    /// <summary>
    /// Splits the count into 5 equal integer steps. For example, from 0 to 23 gives part 4, so the
    /// label shows 4, 8, 12, 16, 20 and then 23, because integer division drops the remainder.
    /// Realtime waits make the pacing independent of Time.timeScale, and a countTime of 0 makes the
    /// steps run with no real pause.
    /// </summary>
    IEnumerator CountCoins(int from, int to, float preStartPause, float countTime) {

        int delta = to - from;
        int parts = 5;
        float perCoinPause = countTime / parts;
        int part = delta / parts;

        yield return new WaitForSecondsRealtime(preStartPause);
        
        for (int i = 1; i <= parts; i++) {
            yield return new WaitForSecondsRealtime(perCoinPause);
            rewardCountText.text = (from + i * part).ToString();
        }

        rewardCountText.text = to.ToString();
    }
    
    /// <summary>
    /// Video reward through btnVideox2: it runs the same connection check as VideoRewardButton but
    /// ends in AfterReward.
    /// </summary>
    public void RewardButton() {
        WaitingPanel.instance.Turn(true);
        InternetTools.Instance.CheckConnection((bool result) =>
        {
            if (result)
            {
                VideoAdSimulator.Instance.OnVideoEnd += AfterReward;
                VideoAdSimulator.Instance.ShowAd();
            }
            else
            {
                ModalWindows.instance.ShowCommonWindow("Check Internet Connection!");
                WaitingPanel.instance.Turn(false);
            }
        });
    }

    /// <summary>
    /// Only a completed ad pays out. The count starts before rewardCoins is overwritten, because
    /// GetAdsRewardValue reads rewardCoins. Assigning first would change the count's target.
    /// </summary>
    private void AfterReward(VideoAdSimulator.State state) {
        VideoAdSimulator.Instance.OnVideoEnd -= AfterReward;
        if (state != VideoAdSimulator.State.completed) {
            return;
        }

        btnVideox2.transform.Find("rewardContainer").gameObject.SetActive(false);
        btnVideox2.GetComponent<Image>().enabled = false;
        rewardAnimation.gameObject.SetActive(true);
        rewardAnimation.AnimationState.SetAnimation(0, "animation", false);
        rewardAnimation.AnimationState.Complete += OnCoinsFromButtonComplete;
        StartCoroutine(CountCoins(rewardCoins, GetAdsRewardValue(), 1f, coinsCountTime));
        rewardCoins = GetAdsRewardValue();
    }

    /// <summary>
    /// Only detaches itself once the coin animation finishes.
    /// </summary>
    private void OnCoinsFromButtonComplete(TrackEntry trackEntry) {
        rewardAnimation.AnimationState.Complete -= OnCoinsFromButtonComplete;
    }

    /// <summary>
    /// The reward panel is moved out to the panel's parent so it stays visible, while the buttons
    /// move into the panel so they shrink away with it. Tutorial has no reward, so it closes as
    /// soon as the 0.5 s shrink ends.
    /// </summary>
    public void CloseAndLoad() {
        rewardPanel.transform.SetParent(panel.transform.parent, true);

        btnMenu.transform.SetParent(panel.transform, true);
        btnRestart.transform.SetParent(panel.transform, true);
        btnVideox2.transform.SetParent(panel.transform, true);
        if (type == PanelType.Tutorial) {
            LeanTween.scale(panel, Vector3.zero, 0.5f).setOnComplete(OnRewardPanelOff);
            return;
        }
        LeanTween.scale(panel, Vector3.zero, 0.5f).setOnComplete(MoveCoinsToWallet);
    }
    
    /// <summary>
    /// With a zero reward, the fly is skipped and the reward panel closes straight away. Otherwise
    /// the receiver root becomes the last sibling so it draws on top.
    /// </summary>
    void MoveCoinsToWallet()
    {
        if (rewardCoins == 0)
        {
            OnCoinsFlyComplete();
            return;
            
        }

        coinsReceiver.receiveRoot.SetAsLastSibling();
    }

    void OnCoinsFlyComplete()
    {
        RewardPanelOff();
    }

    /// <summary>
    /// Shrinks and fades the reward panel together over 0.3 s, then notifies the listener.
    /// </summary>
    void RewardPanelOff()
    {
        LeanTween.scale(rewardPanel, Vector3.zero, 0.3f).setOnComplete(OnRewardPanelOff);
        LeanTween.alphaCanvas(rewardPanel.GetComponent<CanvasGroup>(), 0, 0.3f);
    }

    void OnRewardPanelOff()
    {
        if (OnClosePanel != null)
        {
            OnClosePanel();
        }
    }

    /// <summary>
    /// Needs an Outline and a Shadow on the text. The timer runs 0..1 over time seconds, and the
    /// final assignments snap all three colours to their golden targets.
    /// </summary>
    private IEnumerator FadeColor (Text text, float time) {
        Color textStart = text.color;
        Outline outline = text.GetComponent<Outline>();
        Color outlineStart = outline.effectColor;
        Shadow shadow = text.GetComponent<Shadow>();
        Color shadowStart = shadow.effectColor;

        var timer = 0f;

        while (timer <= 1) {
            text.color = Color.Lerp(textStart, goldenBaseTextColor, timer);
            shadow.effectColor = Color.Lerp(shadowStart, goldenShadowTextColor, timer);
            outline.effectColor = Color.Lerp(outlineStart, goldenShadowTextColor, timer);
            yield return null;
            timer += Time.deltaTime / time;
        }

        text.color = goldenBaseTextColor;
        shadow.effectColor = goldenShadowTextColor;
        outline.effectColor = goldenShadowTextColor;
    }

    /// <summary>
    /// Target colours for FadeColor, set in the inspector.
    /// </summary>
    public Color goldenBaseTextColor;
    public Color goldenShadowTextColor;
}
