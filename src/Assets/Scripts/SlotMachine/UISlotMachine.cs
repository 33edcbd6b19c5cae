/*
 * Drives the slot machine screen that awards a random Bob suit. StartMachineButton raises
 * OnStartButton unless a run is in progress; Start hooks AdImitator onto it, which leads to
 * RunMachine with a random color. RunMachine slides the machine, Bob, the next button and the
 * header to the center and plays the first part. Its Complete handler plays the second part on the
 * under and over skeletons, reveals Bob in a random suit granted through BobSuitsManager, and
 * chains to OnEndOfFinish. That handler loops the final animation, hides the over layer, clears
 * the busy flag and raises Done. ReturnGraphicsToInit resets the visuals for the next run.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class UISlotMachine : MonoBehaviour
{
	public SkeletonGraphic _machineAnimation;
	[SerializeField] SkeletonGraphic _machineAnimationOver;
	[SerializeField] SkeletonGraphic _bobAnimation;

	[SerializeField] private Transform nextButton;
	[SerializeField] private Transform startButton;
	[SerializeField] private Transform backButton;
	[SerializeField] private Transform center;
	[SerializeField] private Transform typeHeader;

	private int currentColorID;
	/// <summary>
	/// True from RunMachine until OnEndOfFinish, and blocks new starts in between.
	/// </summary>
	private bool machineProcess;

	public System.Action OnStartButton;
	public System.Action Done;

	/// <summary>
	/// Zero until the first run, so resetting before any run moves the machine to x 0.
	/// </summary>
	Vector3 machineInitPos;

	void Awake()
	{
		// TurnObj hides by scaling to zero, so the objects stay active.
		TurnObj(_machineAnimationOver.gameObject, false);
		TurnObj(_bobAnimation.gameObject, false);
	}

	void Start()
	{
		// Hooked in Start, so a start press before Start has run invokes nothing.
		OnStartButton += AdImitator;
	}

	void AdImitator()
	{
		Debug.Log("Some ad");
		AllowToWork();
	}

	public void OpenSlotMachine()
	{
		gameObject.SetActive(true);
	}

	public void StartMachineButton()//button
	{
		if (!machineProcess)
		{
			Debug.Log("Start Button");
			OnStartButton?.Invoke();
		}
		else
		{
			Debug.Log("The machine is busy");
		}

	}

	public void AllowToWork()
	{
		// The integer Range excludes its maximum, so the color ID is 1 to 6 and the skin is color1
		// to color6.
		RunMachine(Random.Range(1, 7));
	}

	public void BackButton()//button
	{
		Debug.Log("Back Button");
		gameObject.SetActive(false);
	}

	void RunMachine(int fieldID)
	{
		machineProcess = true;
		currentColorID = fieldID;
		Debug.Log("Start for " + currentColorID);

		// Captured before the slide so ReturnGraphicsToInit can put the machine back.
		machineInitPos = _machineAnimation.transform.position;

		LeanTween.moveX(_machineAnimation.gameObject, center.position.x, 0.5f);
		LeanTween.moveX(_machineAnimationOver.gameObject, center.position.x, 0.5f);
		LeanTween.moveX(_bobAnimation.gameObject, center.position.x, 0.5f);

		LeanTween.moveX(nextButton.gameObject, center.position.x, 0.5f);
		LeanTween.moveX(typeHeader.gameObject, center.position.x, 0.5f);

		_machineAnimation.timeScale = 1;
		_machineAnimationOver.timeScale = 1;

		_machineAnimation.AnimationState.ClearTrack(0);
		_machineAnimation.Skeleton.SetSkin("color" + currentColorID);

		_machineAnimation.initialSkinName = "color" + currentColorID;
		// Resetting the pose after SetSkin makes the new skin's attachments show; initialSkinName
		// keeps the skin if the graphic is rebuilt.
		_machineAnimation.Skeleton.SetToSetupPose();

		_machineAnimation.AnimationState.AddAnimation(0, "move_part1", false, 0f);
		// Update(0) applies the queued animation at once, without advancing time.
		_machineAnimation.Update(0);

		// Complete fires on every finished entry, so each handler removes itself on its first
		// call, giving one call per phase.
		_machineAnimation.AnimationState.Complete += OnEndOfRun;
	}

	void OnEndOfRun(Spine.TrackEntry trackEntry)
	{
		Debug.Log("OnEndOfRun");
		_machineAnimation.AnimationState.Complete -= OnEndOfRun;

		_machineAnimation.AnimationState.AddAnimation(0, "move_part2_under_bob", false, 0f);
		_machineAnimation.Update(0);

		TurnObj(_machineAnimationOver.gameObject, true);
		_machineAnimationOver.AnimationState.ClearTrack(0);
		// Unfrozen so the over layer animates together with the under layer.
		_machineAnimationOver.freeze = false;

		_machineAnimationOver.Skeleton.SetSkin("color" + currentColorID);
		_machineAnimationOver.initialSkinName = "color" + currentColorID;
		_machineAnimationOver.Skeleton.SetSlotsToSetupPose();

		_machineAnimationOver.AnimationState.AddAnimation(0, "move_part2_over_bob", false, 0f);
		_machineAnimationOver.Update(0);

		LeanTween.moveX(_bobAnimation.gameObject, center.position.x + 0.1f, 0.15f);

		// Nudges the machine 0.2 right and 0.15 down from center over 0.15 seconds.
		LeanTween.move(_machineAnimation.gameObject, center.position + Vector3.right * 0.2f - Vector3.up * 0.15f, 0.15f);
		ShowBobSkin();
		// Added inside a Complete callback, it doesn't run for the current event, since the
		// handler list is fixed when the event is invoked.
		_machineAnimation.AnimationState.Complete += OnEndOfFinish;

		// Scales the header up to full size with an overshoot ease.
		LeanTween.scale(typeHeader.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
	}


	void OnEndOfFinish(Spine.TrackEntry trackEntry)
	{
		Debug.Log("Finish for " + currentColorID);
		_machineAnimation.AnimationState.Complete -= OnEndOfFinish;
		// The looping flag keeps the new skin on screen after the run ends.
		_machineAnimation.AnimationState.AddAnimation(0, "static_new_skin", true, 0f);
		_machineAnimation.Update(0);
		TurnObj(_machineAnimationOver.gameObject, false);
		// Cleared before Done, so a Done handler can start another run.
		machineProcess = false;
		Done?.Invoke();
	}

	void TurnObj(GameObject go, bool turn)
	{
		go.transform.localScale = turn ? Vector3.one : Vector3.zero;
	}

	void ShowBobSkin()
	{
		_bobAnimation.gameObject.SetActive(true);
		SetRandomSkin();
		// Pops Bob from zero to double size over one second.
		EasingAnimator.Instance.ScaleElementUI(_bobAnimation.GetComponent<RectTransform>(), Vector3.zero, Vector3.one * 2, 1, EasingFunction.Ease.EaseOutBack);
	}

	void SetRandomSkin()
	{
		SuitMarket randomSuit = GetRandomSuit();
		UpdateHeader(randomSuit.suit.suitName);

		Debug.Log(randomSuit.suit.suitName);
		// Order matters here: Bob previews the suit, then the dressing room jumps to its page and
		// the suit is granted and equipped. The unlock step advances before the random-unlock
		// button is refreshed.
		_bobAnimation.GetComponent<BobSuitsControllerUI>().SetupSuit(randomSuit.suit, true);
		GetComponent<UIDressingRoom>().GoToSuitPage(randomSuit.suit.suitName);
		BobSuitsManager.Instance.AddPlayerSuit(randomSuit.suit);
		BobSuitsManager.Instance.SetCurrentSuit(randomSuit.suit);
		PlayerWallet.IncUnlockSuitsStep();
		GetComponent<UIDressingRoom>().UpdateUnlockRandomButton();
	}

	public void ChangeBobSkin(string skinName)
	{
		_bobAnimation.Skeleton.SetSkin(skinName);
		_bobAnimation.Skeleton.SetSlotsToSetupPose();
		// Re-poses the skeleton with its current animation after the slots were reset.
		_bobAnimation.AnimationState.Apply(_bobAnimation.Skeleton);
	}

	public void ReturnGraphicsToInit()
	{
		_machineAnimation.gameObject.SetActive(true);

		_machineAnimation.AnimationState.ClearTrack(0);
		_machineAnimation.AnimationState.AddAnimation(0, "slot_machine_for_outfits", false, 0);
		_machineAnimation.Update(0);

		_bobAnimation.gameObject.SetActive(false);

		// Freezes the over layer; RunMachine sets it back to 1.
		_machineAnimationOver.timeScale = 0;

		// Duration 0 jumps straight to the saved x.
		LeanTween.moveX(_machineAnimation.gameObject, machineInitPos.x, 0f);
		LeanTween.moveX(_machineAnimationOver.gameObject, machineInitPos.x, 0f);

		TurnObj(typeHeader.gameObject, false);
	}

	protected SuitMarket GetRandomSuit()
	{
		return BobSuitsManager.Instance.GetRandomSuit();
	}

	private void UpdateHeader(BobSuits suit)
	{
		Text header = typeHeader.GetChild(0).GetComponent<Text>();
		int currentPage = GetComponent<UIDressingRoom>().GetPageOfSuit(suit);
		// Without rarity data the header keeps its old text and only a log line is written.
		if (BobSuitsManager.Instance.GetRarityData() != null)
		{
			var currentData = BobSuitsManager.Instance.GetRarityData().GetPageByIndex(currentPage);

			// Localized headers get a term to translate; a plain Text gets the category's enum
			// name.
			if (header.GetComponent<I2.Loc.Localize>())
				header.GetComponent<I2.Loc.Localize>().Term = SuitsRarityData.GetCategoryTermSlotMachine(currentData.category);
			else
				header.text = currentData.category.ToString();
		}
		else
		{
			Debug.Log("  -- Error DressingRoomCategory.OnChangePage");
		}
	}
}
