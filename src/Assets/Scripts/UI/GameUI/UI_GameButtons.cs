/*
 * Runs the in-game HUD buttons. It waits for StageManager's OnInit, replays the coin animation for
 * coins already found, subscribes to level and stage events, and sets the time panel, help button
 * and coin counter by game mode. Level complete, level fail, time complete and times-up all hide
 * the level UI through LevelUIAnimation, and resuming after times-up shows it again. Coin and
 * chest pickups set the skeleton time scale to 1 and start the matching animation. OnDestroy
 * removes these subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;
using DG.Tweening;

public class UI_GameButtons : MonoBehaviour {
    public GameObject btnAction;
    public GameObject btnReverse;
    public GameObject btnPause;
    public GameObject btnHelp;
    public SkeletonGraphic coins;
    public SkeletonGraphic chest;
    public GameObject timePanel;

    private int coinsCount = 0;
	private PlayerDataProxy pd;

	public SlotAttachment slotAttachment;

	void Awake() {
		// Init waits for the stage to initialise, and it unsubscribes itself so it runs only once.
		StageManager.GetInstance().OnInit += Init;
	}

	private void Init() {
		StageManager.GetInstance().OnInit -= Init;
		if (StageManager.GetInstance().alreadyFoundCoins.Count > 0)
		{
			// Counting starts at 1, so the first found coin plays money_animation_1, the second
			// money_animation_2, and the last call leaves the counter showing the total.
			int i = 1;
			foreach (ItemCoin.CoinColor coin in StageManager.GetInstance().alreadyFoundCoins)
			{
				ShowCoinAnimation(i, coin);
				i += 1;
			}
		}

		pd = GameModel.GetInstance().playerData;
		Level.Instance.OnLevelCompleteEvent += Instance_OnLevelCompleteEvent;
		Level.Instance.OnLevelFailEvent += Instance_OnLevelFailEvent;
		Level.Instance.OnTimesUpEvent += Instance_OnLevelTimesUpEvent;
		Level.Instance.OnTimeCompleteEvent += Instance_OnLevelTimeCompleteEvent;
		Level.Instance.OnResumeAfterTimesUpEvent += Instance_OnResumeAfterTimesUpEvent;
		Level.Instance.OnLevelPauseEvent += Instance_OnLevelPauseEvent;
		StageManager.GetInstance().OnCoinCollect += ShowCoinAnimation;
		StageManager.GetInstance().OnChestCollect += ShowChestAnimation;
		SetupUIByGameMode();
	}

	private void SetupUIByGameMode()
	{
		StageManager.GameMode mode = StageManager.GetInstance().GetCurrentMode();
		if (mode == StageManager.GameMode.TIME)
		{
			timePanel.SetActive(true);
			btnHelp.SetActive(false);
		}

		if (mode == StageManager.GameMode.DEFAULT)
		{
			MapInfo mapInfo = StageManager.GetInstance().GetCurrentMapInfo();
			// The first map (trueIndex 0, rootIndex 0) always shows help and coins, while other
			// maps show both only when hasCoins is set. Modes other than TIME and DEFAULT leave
			// these objects as they are.
			if (mapInfo.trueIndex == 0 && mapInfo.rootIndex == 0)
			{
				btnHelp.SetActive(true);
				coins.gameObject.SetActive(true);
			} else
			{
				btnHelp.SetActive(mapInfo.hasCoins);
				coins.gameObject.SetActive(mapInfo.hasCoins);
			}
		}
	}

	void ShowChestAnimation() {
		// A time scale of 1 plays the chest skeleton at normal speed.
		chest.timeScale = 1;
	}

	void ShowCoinAnimation(int coinsNum, ItemCoin.CoinColor color) {
		// coinsNum chooses the animation, so 3 plays "money_animation_3".
		coinsCount = coinsNum;
		coins.timeScale = 1;
		coins.AnimationState.SetAnimation(0, "money_animation_"+coinsCount, false);
	}

	private void Instance_OnResumeAfterTimesUpEvent(object sender, LevelTimeEventArgs e)
	{
		GetComponent<LevelUIAnimation>().ShowLevelUI();
	}

	private void Instance_OnLevelPauseEvent(object sender, LevelPauseEventArgs e)
	{
		
	}

	void Instance_OnLevelCompleteEvent(object sender, LevelCompleteEventArgs e)
    {
        HideButtons();
    }
    void Instance_OnLevelTimeCompleteEvent(object sender, LevelTimeEventArgs e)
    {
        HideButtons();
    }
    void Instance_OnLevelTimesUpEvent(object sender, LevelTimeEventArgs e)
    {
        HideButtons();
    }
    void HideButtons()
    {
        GetComponent<LevelUIAnimation>().HideLevelUI();
    }
    void UnhideButtons()
    {
    }
    void Instance_OnLevelFailEvent(object sender, LevelFailEventArgs e)
    {
        HideButtons();
    }
    void OnDestroy()
    {
		// Level may already be gone during teardown. StageManager is not checked the same way.
		if (Level.Instance != null) {
			Level.Instance.OnLevelCompleteEvent -= Instance_OnLevelCompleteEvent;
			Level.Instance.OnLevelFailEvent -= Instance_OnLevelFailEvent;
			Level.Instance.OnTimesUpEvent -= Instance_OnLevelTimesUpEvent;
			Level.Instance.OnTimeCompleteEvent -= Instance_OnLevelTimeCompleteEvent;
			Level.Instance.OnResumeAfterTimesUpEvent -= Instance_OnResumeAfterTimesUpEvent;
			Level.Instance.OnLevelPauseEvent -= Instance_OnLevelPauseEvent;
		}
		StageManager.GetInstance().OnCoinCollect -= ShowCoinAnimation;
		StageManager.GetInstance().OnChestCollect -= ShowChestAnimation;
	}

	
}
