/*
 * Catches Bob when his sensor enters the barrel's physics trigger, holds him frozen at the
 * barrel's centre while the barrel swings between LeftAngle and RightAngle, and launches him
 * toward aimTransform when the player taps the touch collider. A catch sets bobCatch and
 * CanRotate, and FixedUpdate then turns the barrel and reverses it at each limit. A tap restores
 * Bob's physics, pushes him and starts a RecoveryTimer countdown in Update that raises
 * CompleteTimer. Its handler gives touch control back to Bob and clears bobCatch so the barrel can
 * catch again. configurateItem must run first, since it finds the colliders and builds LeftQ and
 * RightQ.
 */
using System;
using Spine.Unity;
using UnityEngine;

[SelectionBase]
public class ItemBarrelGun : BaseItem
{
	public enum RotateToType
	{
		Left,
		Right
	}

	public ItemBarrelGun.RotateToType RotateTo;
	public float Speed = 5f;
	public float Force = 5f;
	/// <summary>
	/// Scales Force: with Force 5 the launch force is 5 * 100 = 500 along the unit aim direction.
	/// </summary>
	private float force_multiply = 100f;
	/// <summary>
	/// Scales Speed into degrees per second: with Speed 5 the barrel turns 5 * 10 = 50 degrees per
	/// second.
	/// </summary>
	private float speed_multiply = 10f;
	private float RecoveryTimer = 0.5f;
	/// <summary>
	/// +1 turns the barrel counterclockwise (Left), -1 clockwise (Right), as set by SetSideTo.
	/// </summary>
	private int RotationSide = 1;
	public float LeftAngle;
	public float RightAngle;
	public float WaitAngle;
	[Space(20f)]
	public Transform aimTransform;
	private Collider2D touchCollider;
	private TriggerExtension triggerExt;
	private bool bobCatch;
	private float DeltaRecoveryTime;
	private bool shooting;
	private Quaternion startQ;
	private float DeltaWaitTime;
	private bool CanRotate;
	private bool CanTimer;
	/// <summary>
	/// Limit rotations built once from the inspector angles; ToLeft and ToRight snap the barrel
	/// onto them.
	/// </summary>
	private Quaternion LeftQ;
	private Quaternion RightQ;

	/// <summary>
	/// Each shot subscribes the handler once, and the handler unsubscribes itself when the timer
	/// ends.
	/// </summary>
	private event EventHandler CompleteTimer;

	public override void configurateItem()
	{
		base.configurateItem();
		this.touchCollider = base.transform.Find("touch").GetComponent<BoxCollider2D>();
		this.triggerExt = base.transform.Find("physics").GetComponent<TriggerExtension>();
		this.LeftQ = Quaternion.Euler(new Vector3(0f, 0f, this.LeftAngle));
		this.RightQ = Quaternion.Euler(new Vector3(0f, 0f, this.RightAngle));
		// Makes RotationSide match the inspector's RotateTo before the first swing.
		this.SetSideTo();
	}

	protected override void AddLevelItemEvents()
	{
		base.AddLevelItemEvents();
		Lean.Touch.LeanTouch.OnFingerDown += this.LeanTouch_OnFingerDown;
		if (this.triggerExt != null)
		{
			this.triggerExt.OnTriggerEnter2D_Event += this.TriggerExt_OnTriggerEnter2D_Event;
		}
	}

	protected override void RemoveLevelItemEvents()
	{
		base.RemoveLevelItemEvents();
		Lean.Touch.LeanTouch.OnFingerDown -= this.LeanTouch_OnFingerDown;
		this.triggerExt.OnTriggerEnter2D_Event -= this.TriggerExt_OnTriggerEnter2D_Event;
	}

	private void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider)
	{
		// The bobCatch check ignores further entries while Bob is already held.
		if (_collider.transform.name == "sensor" && _collider.transform.parent.name == "Bob" && !this.bobCatch)
		{
			// Freezes Bob: touch off, static body, graphics hidden, moved to the barrel's centre.
			this.SetDisableTarget();
			this.bobCatch = true;
			this.CanRotate = true;
			// Clearing shooting marks the held state, which the tap handler and the timer handler
			// both check.
			this.shooting = false;
		}
	}

	private float GetAngle(Quaternion a, Quaternion b)
	{
		float angle = Quaternion.Angle(a, b);
		print(angle);
		return angle;
	}

	private void SetDisableTarget()
	{
		BobController.instance.DisableTouch();
		BobController.instance.BlockUpdate = true;
		BobController.instance.isBlocked = true;
		BobController.instance.HideGraphics();
		BobController.instance.rigid_circle.bodyType = RigidbodyType2D.Static;
		BobController.instance.transform.position = base.transform.position;
	}

	private void SetEnableTarget()
	{
		BobController.instance.BlockUpdate = false;
		BobController.instance.isBlocked = false;
		// Bob is placed at the centre before his body turns Dynamic, so the launch force starts
		// from the barrel.
		BobController.instance.transform.position = base.transform.position;
		BobController.instance.rigid_circle.bodyType = RigidbodyType2D.Dynamic;
		BobController.instance.ShowGraphics();
	}

	private void LeanTouch_OnFingerDown(Lean.Touch.LeanFinger finger)
	{
		if (this.IsLevelOnPause)
		{
			return;
		}
		if (!this.bobCatch)
		{
			return;
		}
		if (this.shooting)
		{
			return;
		}
		// Only fires while Bob is held, no shot is in flight, and GetOverlap reports the tap on
		// the touch collider.
		if (this.GetOverlap(finger, this.touchCollider, this.LayerMask))
		{
			// The launch direction is the current offset from the barrel's centre to aimTransform,
			// normalised.
			Vector3 direction = (this.aimTransform.position - base.transform.position).normalized;
			this.SetEnableTarget();
			BobController.instance.rigid_circle.AddForce(direction * this.Force * this.force_multiply);
			this.CompleteTimer += this.ItemBarrelGun_CompleteTimer;
			this.CanTimer = true;
			this.CanRotate = false;
			// Starts the recovery countdown at 0.5 seconds; swinging stays off until it ends.
			this.DeltaWaitTime = this.RecoveryTimer;
			this.shooting = true;
		}
	}

	public void Update()
	{
		// Counts DeltaWaitTime down each frame; on the first frame it is at or below zero it
		// clears CanTimer and raises CompleteTimer once.
		if (this.CanTimer)
		{
			if (this.DeltaWaitTime > 0f)
			{
				this.DeltaWaitTime -= Time.deltaTime;
			}
			else
			{
				this.CanTimer = false;
				if (this.CompleteTimer != null)
				{
					this.CompleteTimer(this, new EventArgs());
				}
			}
		}
	}

	public void FixedUpdate()
	{
		if (!this.CanRotate)
		{
			return;
		}
		base.transform.Rotate(new Vector3(0f, 0f, Time.deltaTime * this.Speed * this.RotationSide * this.speed_multiply));
		// The angle from identity is unsigned (0 to 180), so the first branch reads the side from
		// the sign of rotation.z.
		float angle = Quaternion.Angle(Quaternion.Euler(Vector3.zero), base.transform.rotation);
		// Limits on opposite sides of zero, for example LeftAngle 45 and RightAngle -45, where
		// (180 - 45) + (180 - 45) = 270 > 90.
		if (this.LeftAngle > 0f && this.LeftAngle < 91f && this.RightAngle < 0f && (180f - Mathf.Abs(this.LeftAngle) + (180f - Mathf.Abs(this.RightAngle)) > 90f))
		{
			// With RightAngle -45, turning clockwise to -46 degrees gives angle 46 > 45 and a
			// negative z, so the barrel snaps back and reverses.
			if (this.RotateTo == ItemBarrelGun.RotateToType.Right && angle > Mathf.Abs(this.RightAngle) && (this.RightAngle < 0f && base.transform.rotation.z < 0f))
			{
				print("CHANGE TO LEFT [><]");
				this.ToLeft();
			}
			else if (this.RotateTo == ItemBarrelGun.RotateToType.Left && angle > Mathf.Abs(this.LeftAngle) && (this.LeftAngle > 0f && base.transform.rotation.z > 0f))
			{
				print("CHANGE TO RIGHT [><]");
				this.ToRight();
			}
		}
		else if (this.LeftAngle > 0f && this.RightAngle > 0f)
		{
			if (this.RotateTo == ItemBarrelGun.RotateToType.Left && angle >= this.LeftAngle)
			{
				print("CHANGE TO RIGHT [>]");
				this.ToRight();
			}
			else if (this.RotateTo == ItemBarrelGun.RotateToType.Right && angle <= this.RightAngle)
			{
				print("CHANGE TO LEFT [>]");
				this.ToLeft();
			}
		}
		else if (this.LeftAngle < 0f && this.RightAngle < 0f)
		{
			if (this.RotateTo == ItemBarrelGun.RotateToType.Left && -angle >= this.LeftAngle)
			{
				print("CHANGE TO RIGHT [>]");
				this.ToRight();
			}
			else if (this.RotateTo == ItemBarrelGun.RotateToType.Right && -angle <= this.RightAngle)
			{
				print("CHANGE TO LEFT [>]");
				this.ToLeft();
			}
		}
		else if (this.LeftAngle >= 91f && this.RightAngle <= -91f)
		{
			print(base.transform.eulerAngles.z);
		}
	}

	/// <summary>
	/// Snaps onto the limit just reached to remove any overshoot, then turns counterclockwise;
	/// ToRight does the mirror of this.
	/// </summary>
	private void ToLeft()
	{
		base.transform.rotation = this.RightQ;
		this.RotateTo = ItemBarrelGun.RotateToType.Left;
		this.SetSideTo();
	}

	private void ToRight()
	{
		base.transform.rotation = this.LeftQ;
		this.RotateTo = ItemBarrelGun.RotateToType.Right;
		this.SetSideTo();
	}

	/// <summary>
	/// After a shot, returns touch control to Bob and frees the barrel for the next catch;
	/// otherwise it only restarts swinging.
	/// </summary>
	private void ItemBarrelGun_CompleteTimer(object sender, EventArgs e)
	{
		this.CompleteTimer -= this.ItemBarrelGun_CompleteTimer;
		this.DeltaWaitTime = 0f;
		if (this.shooting)
		{
			BobController.instance.EnableTouch();
			this.bobCatch = false;
		}
		else
		{
			this.CanRotate = true;
		}
	}

	private Vector2 rotate(Vector2 point, float angle)
	{
		Vector2 result;
		result.x = point.x * Mathf.Cos(angle) - point.y * Mathf.Sin(angle);
		result.y = point.x * Mathf.Sin(angle) + point.y * Mathf.Cos(angle);
		return result;
	}

	/// <summary>
	/// Maps RotateTo to the sign used by FixedUpdate's Rotate call.
	/// </summary>
	private void SetSideTo()
	{
		if (this.RotateTo == ItemBarrelGun.RotateToType.Left)
		{
			this.RotationSide = 1;
		}
		else if (this.RotateTo == ItemBarrelGun.RotateToType.Right)
		{
			this.RotationSide = -1;
		}
	}
}
