/*
 * A pooled bullet started by Go, which records the item that fired it. Its trigger handler decides
 * each outcome in order: hurt Bob, collide with another bullet, pass to IBulletHit, ignore the
 * owner, enter a cannon, hit an enemy, bounce off a mirror, or crash on solid items and Debug
 * colliders. A crash disables the collider and plays the destroy clip. When that clip completes,
 * the bullet returns to the pool with its collider and fly clip restored. Pausing the level
 * freezes its velocity and resuming restores it.
 */
using System;
using Spine.Unity;
using UnityEngine;
using Spine;

public class ItemBullet : BaseItem
{
	public static int ON_BOB_ENTER_EVENT;
	private TriggerExtension triggerExt;
	private Vector2 old_velocity;
	private Rigidbody2D rigid;
	private CircleCollider2D bulletCollider;
	[HideInInspector]
	public bool IsBobBullet;
	[HideInInspector]
	public bool BobBullet;
	/// <summary>
	/// Lets the bullet pass through its shooter's colliders; HideBullet clears it before pooling.
	/// </summary>
	public BaseItem ownerBaseItem;

	public void Go(BaseItem owner)
	{
		this.ownerBaseItem = owner;
		this.StartItem();
	}

	public override void configurateItem()
	{
		base.configurateItem();
		this.rigid = base.GetComponent<Rigidbody2D>();
		// The pause subscription made here is removed in OnDisableItem.
		Level.Instance.OnLevelPauseEvent += this.Instance_OnLevelPauseEvent;
		this.triggerExt = base.transform.Find("physics").GetComponent<TriggerExtension>();
		if (this.triggerExt != null)
		{
			this.triggerExt.OnTriggerEnter2D_Event += this.TriggerExt_OnTriggerEnter2D_Event;
		}
		this.bulletCollider = base.transform.Find("physics").GetComponent<CircleCollider2D>();
	}

	public CircleCollider2D GetCollider()
	{
		return this.bulletCollider;
	}

	public override void OnDisableItem()
	{
		base.OnDisableItem();
		if (Level.Instance != null)
		{
			Level.Instance.OnLevelPauseEvent -= this.Instance_OnLevelPauseEvent;
		}
		this.triggerExt.OnTriggerEnter2D_Event -= this.TriggerExt_OnTriggerEnter2D_Event;
	}

	private void TriggerExt_OnTriggerEnter2D_Event(Collider2D coll)
	{
		// Bob's own bullets (IsBobBullet) never hurt him, and neither do bullets once he is dead.
		if (!this.IsBobBullet && coll.transform.name.Contains("sensor") && coll.transform.parent != null && coll.transform.parent.transform.tag.Contains("Player") && !BobController.instance.isDead)
		{
			BobController.instance.CrawlerHitsBob(base.transform.position);
			this.Crash();
		}
		else if (coll.transform.parent != null && coll.transform.parent.GetComponent<ItemBullet>())
		{
			this.Crash();
			coll.transform.parent.GetComponent<ItemBullet>().Crash();
		}
		else if (coll.transform.GetComponent<IBulletHit>() != null)
		{
			coll.transform.GetComponent<IBulletHit>().OnHit(this);
		}
		else
		{
			// The owner is ignored only here, after the Bob, bullet and IBulletHit cases have
			// failed.
			BaseItem baseItem = (coll.transform.parent != null) ? coll.transform.parent.GetComponent<BaseItem>() : null;
			if (baseItem != null && baseItem.Equals(this.ownerBaseItem))
			{
				return;
			}
			if (baseItem != null && baseItem.GetComponent<ItemCannon>() != null)
			{
				baseItem.GetComponent<ItemCannon>().BulletIn(this);
				return;
			}
			// An enemy is hit only through a non-trigger collider on an object whose parent is
			// tagged Items.
			if (coll.transform.parent != null && coll.transform.parent.transform.tag.Contains("Items") && coll.transform.parent.GetComponent<BaseEnemy>() != null && coll.transform.GetComponent<Collider2D>() != null && !coll.GetComponent<Collider2D>().isTrigger)
			{
				this.Crash();
				coll.transform.parent.GetComponent<BaseEnemy>().BulletHit();
			}
			else if (coll.transform.parent != null && coll.transform.parent.transform.tag.Contains("Items") && coll.transform.GetComponent<Collider2D>() != null && !coll.GetComponent<Collider2D>().isTrigger)
			{
				// A mirror's physics collider redirects velocity through GetVector instead of
				// crashing the bullet, and a reflected Bob bullet can then hurt Bob.
				if (coll.transform.parent.GetComponent<ItemMirror>() != null && coll.transform.name.Contains("physics"))
				{
					if (this.IsBobBullet)
					{
						this.IsBobBullet = false;
					}
					this.rigid.velocity = coll.transform.parent.GetComponent<ItemMirror>().GetVector(this.rigid.velocity);
				}
				else
				{
					this.Crash();
				}
			}
			else if (coll.transform.tag.Contains("Debug") && (coll.name.Contains("collider") || coll.GetComponent<Collider2D>() != null) && !coll.GetComponent<Collider2D>().isTrigger)
			{
				this.Crash();
			}
		}
	}

	public Vector2 GetVelocity()
	{
		return this.rigid.velocity;
	}

	public void SetVelocity(Vector2 velocity)
	{
		this.rigid.velocity = velocity;
	}

	public void Crash()
	{
		// The collider's enabled flag doubles as the not-yet-crashed marker.
		if (!this.bulletCollider.enabled)
		{
			return;
		}
		this.PlaySound("Bullet_Explosion");
		this.rigid.velocity = Vector2.zero;
		this.bulletCollider.enabled = false;
		SkeletonAnimation skeletonAnimation = base.GetComponent<SkeletonAnimation>();
		if (skeletonAnimation != null)
		{
			this.SetNewSpineAnimation(skeletonAnimation, "destroy");
			skeletonAnimation.state.Complete += this.State_Complete;
		}
	}

	public void HideBullet()
	{
		this.ownerBaseItem = null;
		this.IsBobBullet = false;
		this.BobBullet = false;
		base.GetComponent<PoolObject>().GoToPool();
	}

	private void State_Complete(TrackEntry trackEntry)
	{
		SkeletonAnimation skeletonAnimation = base.GetComponent<SkeletonAnimation>();
		skeletonAnimation.state.Complete -= this.State_Complete;
		this.HideBullet();
		// Re-arms the pooled bullet so its next use starts with the fly clip and a live collider.
		this.bulletCollider.enabled = true;
		this.SetNewSpineAnimation(skeletonAnimation, "fly");
	}

	/// <summary>
	/// For example, a velocity of (3, 0) is stored and zeroed on pause, then restored on resume.
	/// </summary>
	private void Instance_OnLevelPauseEvent(object sender, LevelPauseEventArgs e)
	{
		if (e.IsPause)
		{
			this.old_velocity = this.rigid.velocity;
			this.rigid.velocity = Vector2.zero;
		}
		else
		{
			this.rigid.velocity = this.old_velocity;
			this.old_velocity = Vector2.zero;
		}
	}
}
