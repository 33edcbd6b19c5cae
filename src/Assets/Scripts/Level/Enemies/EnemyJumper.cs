/*
 * Enemy that hops up and down with physics forces, stepping through a list of JumperValues. Update
 * checks for ground with a short downward raycast; on the ground it counts down a start delay,
 * then loads the current step's timings, waits TimeToJump and applies an upward force. In the air
 * after a jump, it can freeze its body as Static once falling, for WaitOnTop seconds, before
 * falling on. Jumping starts after TimeToStart, or only after StartJumper when StartOnTimer is
 * off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

[SelectionBase]
public class EnemyJumper : BaseEnemy
{
	public static int ON_BOB_ENTER_EVENT = 0;
	public List<JumperValues> characteristics;
	private int currentStep = 0;
	private int currentJump = 0;
	private float currentWaitOnTop = 0;
	private float currentTimeToJump = 0;
	private float currentStartTime = 0;
	private int currentRepeat = 0;
	private bool IsNeedWaitOnTop = false;
	private bool IsNeedTimeToJump = false;
	private bool IsJump = false;
	private bool IsSetup = false;
	private bool CanJump = true;
	/// <summary>
	/// Minimum 0.1 s between jumps, so the frames right after take-off, while the ray may still hit
	/// ground, cannot trigger another jump.
	/// </summary>
	private float jumpt = 0.1f;

	private SkeletonAnimation graphics;
	private SkeletonAnimation shadow;
	private float rayDistance = .4f;

	[Tooltip("Флаг, враг начинает сразу прыгать по отсчету таймера, или из события вне")]
	public bool StartOnTimer = true;
	public float TimeToStart = 1;

	[SerializeField] State currentState;

	[Serializable]
	public class JumperValues
	{
		public int RepeatCount;
		public float WaitOnTop;
		public float JumpForce = 20;
		public float TimeToJump = 1;
	}

	public override void configurateItem()
	{
		base.configurateItem();

		graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		shadow = transform.Find("shadow").GetComponent<SkeletonAnimation>();
		// Reparents the shadow to this object's parent so it stays in place instead of following
		// the jump.
		shadow.transform.SetParent(transform.parent);

		if (StartOnTimer)
		{
			if (TimeToStart > 0)
			{
				currentStartTime = TimeToStart;
			}
		}
		else
		{
			CanJump = false;
		}
	}

	public void StartJumper()
	{
		CanJump = true;
		currentStartTime = TimeToStart;
	}

	void Update()
	{
		if (!CanUpdate)
			return;

		if (!CanJump)
			return;

		if (characteristics.Count <= 0)
			return;

		if (CheckCollisionOnGround())
		{
			if (currentStartTime > 0.0f)
			{
				currentStartTime -= Time.deltaTime;
				return;
			}
			else
			{
				// Loaded once per landing; IsSetup is cleared after each jump, so the next
				// grounded frame reloads the step.
				if (!IsSetup)
				{
					SetupJump();
					IsSetup = true;
					SetAnimation(State.sleep);
				}
				if (currentTimeToJump > 0)
				{
					currentTimeToJump -= Time.deltaTime;
				}
				jumpt -= Time.deltaTime;
				if (currentTimeToJump <= 0 && !IsJump && jumpt < 0)
				{
					var jumpForce = characteristics[currentStep].JumpForce;
					rigid.velocity = Vector2.zero;
					rigid.AddForce(Vector2.up * characteristics[currentStep].JumpForce);
					SetAnimation(State.jump);
					jumpt = 0.1f;
					IsJump = true;
					currentJump += 1;
					// Each step jumps RepeatCount plus one times: with RepeatCount 2, currentJump
					// goes 1, 2, 3, and only at 3 does the step advance, wrapping to the first
					// step after the last.
					if (currentJump > currentRepeat)
					{
						currentJump = 0;

						currentStep += 1;

						if (currentStep > characteristics.Count - 1)
						{
							currentStep = 0;
						}
					}
					IsSetup = false;
					return;
				}
			}
		}
		else
		{
			if (IsJump)
			{
				// Freezes only while falling faster than 0.2 with wait time left; once the wait
				// runs out, the body is set back to Dynamic.
				if (rigid.velocity.y < -0.2 && currentWaitOnTop > 0.0f)
				{
					rigid.bodyType = RigidbodyType2D.Static;
				}
				if (currentWaitOnTop > 0.0f && rigid.bodyType == RigidbodyType2D.Static)
				{
					currentWaitOnTop -= Time.deltaTime;
					return;
				}
				else
				{
					rigid.bodyType = RigidbodyType2D.Dynamic;
				}
			}
		}
	}

	private void SetupJump()
	{
		if (characteristics.Count <= 0)
			return;

		currentTimeToJump = characteristics[currentStep].TimeToJump;
		currentWaitOnTop = characteristics[currentStep].WaitOnTop;
		currentRepeat = characteristics[currentStep].RepeatCount;
		IsJump = false;
	}

	bool CheckCollisionOnGround()
	{
		Debug.DrawRay(transform.position, -Vector2.up * rayDistance, Color.red);

		RaycastHit2D[] raycastHit2D = Physics2D.RaycastAll(transform.position, -Vector2.up, rayDistance);
		if (raycastHit2D != null)
		{
			foreach (var hit in raycastHit2D)
			{
				// Any hit whose name does not contain this object's name counts as ground, which
				// skips this enemy's own colliders.
				if (!hit.transform.name.Contains(transform.name))
				{
					return true; // is ground
				}
			}
		}
		return false;
	}

	protected override void OnFail()
	{
		base.OnFail();
	}

	protected override void OnEnterTrigger(Collider2D _collider)
	{
		base.OnEnterTrigger(_collider);
		CheckCollisionBob(_collider);
	}


	public enum State
	{
		sleep,
		jump,
		hitBob
	}

	void SetAnimation(State state)
	{
		string animName = "";
		bool animLoop = false;
		switch (state)
		{
			case State.sleep:
				animName = "sleep";
				animLoop = true;
				break;
			case State.jump:
				animName = "jump";
				animLoop = false;
				break;
			case State.hitBob:
				animName = "killed_bob";
				// Disables this component, so Update stops jumping.
				this.enabled = false;
				break;
		}
		graphics.AnimationState.SetAnimation(0, animName, animLoop);
	}
}
