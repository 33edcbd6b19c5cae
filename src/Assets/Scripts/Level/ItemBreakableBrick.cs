/*
 * A breakable brick whose first bullet hit plays its destroy animation and invokes OnDestroyEvent
 * at once. The base enemy hit runs only when that animation completes.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

public class ItemBreakableBrick : BaseEnemy
{
	private SkeletonAnimation graphics;
	public UnityEvent OnDestroyEvent;

	public override void configurateItem()
	{
		this.graphics = base.transform.Find("graphics").GetComponent<SkeletonAnimation>();
	}

	public override void BulletHit()
	{
		// Later hits are ignored while the destroy clip is current.
		if (this.graphics.AnimationName == "destroy")
		{
			return;
		}
		this.graphics.AnimationState.SetAnimation(0, "destroy", false);
		this.graphics.AnimationState.Complete += this.OnDestroyComplete;
		if (this.OnDestroyEvent != null)
		{
			this.OnDestroyEvent.Invoke();
		}
	}

	private void OnDestroyComplete(Spine.TrackEntry trackEntry)
	{
		this.graphics.AnimationState.Complete -= this.OnDestroyComplete;
		base.BulletHit();
	}
}
