/*
 * Opens and closes a box with a Spine animation on its graphics child. It keeps the touchMask
 * child active only while the box is closed, and locks or unlocks, hides or shows, the object
 * behind it. configurateItem applies the inspector state forced, jumping straight to the final
 * open or close pose. Open, Close and Switch play opening or closing, then chain into the matching
 * resting clip when it completes. EditorFix goes through UpdateByState, which also applies the
 * mark skin.
 */
using UnityEngine;
using Spine;
using Spine.Unity.Examples;
using Spine.Unity;

/// <summary>
/// The item box.
/// </summary>
[SelectionBase]
public class ItemBox : BaseItem, IFixEditor
{
	public ItemBox.State state;
	public ItemBox.MarkColor markColor;
	public enum MarkColor { blue, green, purple, red, yellow }
	public enum State { close, open}
	public GameObject objBehind;

	public override void configurateItem ()
	{
		base.configurateItem ();
		this.ChangeStateTo(this.state, true);
	}

	public void Open ()
	{
		this.ChangeStateTo(State.open);
	}

	public void Close ()
	{
		this.ChangeStateTo(State.close);
	}

	public void Switch ()
	{
		switch(this.state)
		{
			case State.close:
				this.Open();
				break;

			case State.open:
				this.Close();
				break;
		}
	}

	public void UpdateByState ()
	{
		SkeletonAnimation mainAni = this.transform.Find("graphics").GetComponent<SkeletonAnimation>();
		SkeletonAnimation markAni = this.transform.Find("mark").GetComponent<SkeletonAnimation>();
		this.transform.Find("touchMask").gameObject.SetActive(this.state == State.close);

		// The skin name is the enum name, so MarkColor.blue selects skin "blue".
		markAni.Skeleton.SetSkin(this.markColor.ToString());

		string animationName = this.state == State.open ? "open" : "close";

		if (mainAni != null)
		{
			if (mainAni.AnimationState != null)
			{
				mainAni.AnimationState.SetAnimation(0, animationName, false);
			}
		}
	}

	/// <summary>
	/// State, the touch mask and the object behind are updated even when no skeleton exists, so
	/// Switch still toggles.
	/// </summary>
	protected void ChangeStateTo (State targetState, bool forced=false)
	{
		SkeletonAnimation ani = this.GetSkeletonAnimation();

		if (ani && ani.AnimationState != null) {
			if (forced) {
				switch (targetState) {
				case State.close:
					this.ChangeSkeletonAnimationTo ("close", forced);
					break;
				case State.open:
					this.ChangeSkeletonAnimationTo ("open", forced);
					break;
				}
			} else {
				switch (targetState) {
				case State.close:
					// Complete is attached to this track entry, so only the end of this closing
					// clip starts the resting close clip.
					this.ChangeSkeletonAnimationTo ("closing", forced).Complete += new AnimationState.TrackEntryDelegate (this.OnCloseEnd);
					break;
				case State.open:
					this.ChangeSkeletonAnimationTo ("opening", forced).Complete += new AnimationState.TrackEntryDelegate (this.OnOpenEnd);
					break;
				}
			}
		}

		if (this.transform.Find ("touchMask")) {
			this.transform.Find ("touchMask").gameObject.SetActive (targetState == State.close);
		}
		this.SetObjectBehindState (targetState);

		this.state = targetState;
	}

	protected void OnOpenEnd (TrackEntry trackEntry)
	{
		this.ChangeSkeletonAnimationTo("open", false);
	}

	protected void OnCloseEnd (TrackEntry trackEntry)
	{
		this.ChangeSkeletonAnimationTo("close", false);
	}

	/// <summary>
	/// Returns null without a skeleton; callers that use the entry check the skeleton first.
	/// </summary>
	protected TrackEntry ChangeSkeletonAnimationTo (string animationName, bool forced)
	{
		SkeletonAnimation ani = this.GetSkeletonAnimation();

		if (ani && ani.AnimationState != null) {
			if (forced) {
				// A forced change clears track 0 and then resets to the setup pose, so the new
				// clip starts cleanly with no mixing from the old one.
				ani.AnimationState.ClearTrack (0);
			}

			TrackEntry result = ani.AnimationState.SetAnimation (0, animationName, false);

			if (forced) {
				ani.Skeleton.SetToSetupPose();
			}

			return result;
		}
		return null;
	}

	public SkeletonAnimation GetSkeletonAnimation ()
	{
		if (this.transform.Find ("graphics") && this.transform.Find ("graphics").GetComponent<SkeletonAnimation> ()) {
			return this.transform.Find ("graphics").GetComponent<SkeletonAnimation> ();
		}
		return null;
	}

	public void EditorFix ()
	{
		this.UpdateByState();
	}

	/// <summary>
	/// The object behind may hold an ItemCoin, a BaseUIItem, both or neither, and each one is
	/// handled on its own.
	/// </summary>
	protected void SetObjectBehindState (State targetState)
	{
		if (this.objBehind && this.objBehind.GetComponent<ItemCoin>() != null)
		{
			ItemCoin coin = this.objBehind.GetComponent<ItemCoin>();

			switch (targetState) {
			case State.close:
				coin.Lock ();
				break;
			case State.open:
				coin.Unlock ();
				break;
			}
		}
		if (this.objBehind && this.objBehind.GetComponent<BaseUIItem>() != null)
		{
			BaseUIItem baseUI = this.objBehind.GetComponent<BaseUIItem>();

			switch (targetState) {
			case State.close:
				baseUI.SetActive (false);
				break;
			case State.open:
				baseUI.SetActive (true);
				break;
			}
		}
	}
}
