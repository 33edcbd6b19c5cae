/*
 * A butterfly that a tap on its touch collider sends flying away once, unless the level is paused.
 * It plays a random fly clip and sends event 0 "Pressed", then deactivates its object when the
 * clip completes.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;
using Lean.Touch;

public class ItemButterfly : BaseItem
{
	public enum Skin
	{
		yellow = 1,
		rose,
		blue,
		orange,
		purple
	}

	public ItemButterfly.Skin skin = ItemButterfly.Skin.yellow;
	[SerializeField]
	private SkeletonAnimation _animation;
	private Collider2D TouchCollider;
	private bool activated;

	public override void configurateItem()
	{
		base.configurateItem();
		this.TouchCollider = base.transform.Find("touch").GetComponent<Collider2D>();
		// Advances the animation by a random 0 to 1 seconds so butterflies do not flap in step.
		this._animation.AnimationState.Update(UnityEngine.Random.Range(0f, 1f));
	}

	protected override void AddLevelItemEvents()
	{
		base.AddLevelItemEvents();
		LeanTouch.OnFingerDown += this.OnFingerDown;
	}

	protected override void RemoveLevelItemEvents()
	{
		base.RemoveLevelItemEvents();
		LeanTouch.OnFingerDown -= this.OnFingerDown;
	}

	private void OnFingerDown(LeanFinger finger)
	{
		if (this.IsLevelOnPause)
		{
			return;
		}
		if (this.activated)
		{
			return;
		}
		if (base.GetOverlap(finger, this.TouchCollider, this.LayerMask))
		{
			this.activated = true;
			this.StartFlyProcess();
			base.SendEventType(0, "Pressed");
		}
	}

	private void StartFlyProcess()
	{
		// Range excludes 6, so variant is 0 to 5: 0 plays "fly" and 3 plays "fly3".
		int variant = UnityEngine.Random.Range(0, 6);
		string animationName = "fly" + ((variant != 0) ? variant.ToString() : "");
		Debug.Log("Animation: " + animationName);
		this._animation.AnimationState.SetAnimation(0, animationName, false);
		this._animation.AnimationState.Complete += this.OnFlyAway;
	}

	private void OnFlyAway(TrackEntry trackEntry)
	{
		this._animation.AnimationState.Complete -= this.OnFlyAway;
		base.gameObject.SetActive(false);
	}

	public void UpdateSkin()
	{
		// The skin is named by the enum's number: yellow selects "1" and purple selects "5".
		this._animation.Skeleton.SetSkin(((int)this.skin).ToString());
	}
}
