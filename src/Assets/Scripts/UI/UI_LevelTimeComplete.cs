/*
 * Plays the level-complete panel as a chain of tween and Spine callbacks. Show slides the panel in
 * once, and the star animation then runs. The end of the star animation reveals the video button,
 * which in turn reveals the menu and restart buttons. Each step starts the next one from its
 * completion handler, and the Spine handlers are detached after they fire so later completions do
 * not run the chain again. CountCoins is a coroutine that counts the reward text up in real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_LevelTimeComplete : MonoBehaviour
{
	public enum PanelType { Coin, CoinChest, Star, Tutorial }
	public GameObject star;
	public GameObject lightAnim;
	public GameObject panel;
	public GameObject btnRestart;
	public GameObject btnMenu;
	public GameObject btnVideox2;

	public Text rewardCountText;

	public PanelType type;

	private bool chestCollected;
	private int coinsCollected = 0;
	private int currentCoin = 0;
	private float prePauseCoins = 0.5f;
	private float prePauseChest = 1f;

	private bool showed;
	private int rewardCoins;
	private float coinsCountTime;
	private float chestCountTime;

	void Awake()
	{
		// Initializes both skeletons up front, before the show sequence activates their objects.
		star.GetComponent<Spine.Unity.SkeletonGraphic>().Initialize(false);
		btnVideox2.GetComponentInChildren<Spine.Unity.SkeletonGraphic>().Initialize(false);
	}

	// Use this for initialization
	void Start()
	{
	}

    private void Show()
    {
		// Guard so the sequence runs at most once for this component.
		if (showed)
			return;
        showed = true;

        Debug.Log("Show panel PLC");
		gameObject.SetActive(true);

		float y = panel.transform.localPosition.y;
        // Moves the panel up to Screen.height, then tweens it back to its stored local y, so the
        // panel drops into place.
        TransformUtil.MoveY(panel.transform, Screen.height);
		LeanTween.moveLocalY(panel, y, 0.5f).setOnComplete(ShowStar).setEase(LeanTweenType.easeInOutBack);
	}

    private void ShowStaticLight(Spine.TrackEntry trackEntry)
    {
        // Removed first so the completions of the looping static animation do not call this
        // handler again.
        lightAnim.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Complete -= ShowStaticLight;
		lightAnim.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "fon_animation_plc_static", true);
    }

	private void ShowStar()
	{
		star.SetActive(true);
        star.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Complete += AfterStar;
        star.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Event += OnStarEvent;


	}

    private void AfterStar(Spine.TrackEntry trackEntry)
	{
		ShowVideoButton(null);
	}

	private void OnStarEvent(Spine.TrackEntry trackEntry, Spine.Event e)
	{
		// Unsubscribed on the first event of any name, so only that first event can trigger
		// MovePanel.
		star.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Event -= OnStarEvent;

		if (e.Data.name == "move_all")
		{
			MovePanel(null);
		}
	}

	private void ShowVideoButton(Spine.TrackEntry trackEntry)
	{
		// Unsubscribing stops the star's later completions from showing the button again.
		star.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Complete -= AfterStar;
		btnVideox2.SetActive(true);
		TransformUtil.setScaleXY(btnVideox2.transform, 0.5f, 0.5f);
		LeanTween.scale(btnVideox2, Vector3.one, 0.3f);
		// Slides 100 units right, is redrawn above the panel, then slides back, so it appears to
		// come out from behind the panel.
		LeanTween.moveLocalX(btnVideox2, btnVideox2.transform.localPosition.x + 100, 0.2f).setOnComplete(ChangeVideoButtonZ).setEaseOutCubic();
	}

	private void ChangeVideoButtonZ()
	{
		// Placing it just after the panel in sibling order makes it render over the panel.
		btnVideox2.transform.SetSiblingIndex(panel.transform.GetSiblingIndex() + 1);
		LeanTween.moveLocalX(btnVideox2, btnVideox2.transform.localPosition.x - 100, 0.2f).setOnComplete(ShowButtons).setEaseOutCubic();
	}

	private void ShowButtons()
	{
		btnMenu.SetActive(true);
		TransformUtil.setScaleXY(btnMenu.transform, 0.5f, 0.5f) ;
		btnRestart.SetActive(true);
		TransformUtil.setScaleXY(btnRestart.transform, 0.5f, 0.5f);
		LeanTween.scale(btnRestart, Vector3.one, 0.3f);
		LeanTween.scale(btnMenu, Vector3.one, 0.3f);
		// Only the restart tween calls ChangeButtonsZ, which then reorders and moves back both
		// buttons together.
		LeanTween.moveLocalY(btnRestart, btnRestart.transform.localPosition.y - 100, 0.2f).setOnComplete(ChangeButtonsZ).setEaseOutCubic();
		LeanTween.moveLocalY(btnMenu, btnMenu.transform.localPosition.y - 100, 0.2f).setEaseOutCubic();
	}

	private void ChangeButtonsZ()
	{
		btnRestart.transform.SetSiblingIndex(panel.transform.GetSiblingIndex() + 1);
		btnMenu.transform.SetSiblingIndex(panel.transform.GetSiblingIndex() + 1);
		LeanTween.moveLocalY(btnMenu, btnMenu.transform.localPosition.y + 100, 0.2f).setEaseOutCubic();
		LeanTween.moveLocalY(btnRestart, btnRestart.transform.localPosition.y + 100, 0.2f).setEaseOutCubic();
	}

	private void MovePanel(Spine.TrackEntry trackEntry)
	{
		// setLoopPingPong(1) runs the move to local y 0 and back once, giving a short bounce.
		LeanTween.moveLocalY(panel, 0f, 0.1f).setLoopPingPong(1);
	}
    private System.Collections.IEnumerator CountCoins(int from, int to, float preStartPause, float perCoinPause)
    {
		// Real-time waits keep counting when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(preStartPause);

		// Both ends are included: counting from 0 to 3 shows 0, 1, 2 and 3, each after
		// perCoinPause.
		for (int i = from; i <= to; i++)
		{
			yield return new WaitForSecondsRealtime(perCoinPause);
			rewardCountText.text = i.ToString();
		}
	}
}
