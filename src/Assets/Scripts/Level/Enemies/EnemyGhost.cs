/*
 * Ghost enemy that, once StartMoving is called, waits DelayMoving and then flies straight at Bob's
 * current position, re-aiming every frame. Tapping it locks it, tints it green, disables its
 * trigger and destroys it after TimeHide seconds; if it touches Bob first, it calls FireBob and
 * stops its coroutines.
 */
using System.Collections;
using UnityEngine;
using NaughtyAttributes;
using Spine.Unity;
using Lean.Touch;

public class EnemyGhost : BaseEnemy
{
	public static int EVENT_ON_BOB_ENTER_TRIGGER = 0;
	public static int EVENT_START_MOVING = 1;

	public float GhostSpeed = 1f;
	[Tooltip("is a delay hide ghost, when we tap on him!")]
	public float TimeHide = 0.3f;
	/// <summary>
	/// Set by a tap; blocks later taps and trigger hits until the object is destroyed.
	/// </summary>
	bool isLocked;

	public float DelayMoving;

	SpriteRenderer graphics;
	Collider2D touch;
	Vector3 targetPoint;
	bool isReversed;

	public override void configurateItem()
	{
		base.configurateItem();

		graphics = transform.Find("graphics").GetComponent<SpriteRenderer>();
		touch = transform.Find("touch").GetComponent<BoxCollider2D>();

	}

	protected override void AddLevelItemEvents()
	{
		base.AddLevelItemEvents();
		LeanTouch.OnFingerDown += OnFingerDown;
	}

	protected override void RemoveLevelItemEvents()
	{
		base.RemoveLevelItemEvents();
		LeanTouch.OnFingerDown -= OnFingerDown;
	}

	void OnFingerDown(LeanFinger finger)
	{
		if (IsLevelOnPause || isLocked)
			return;

		if (GetOverlap(finger, touch, LayerMask))
		{
			HideGhost();
		}
	}

	void HideGhost()
	{
		isLocked = true;
		graphics.color = Color.green;
		IsDisableTrigger = true;

		StartCoroutine(DestroyAfterHide());
	}

	public void StartMoving()
	{
		SendEventType(EVENT_START_MOVING, "StartMoving");
		StartCoroutine(MovingToBob());
	}

	IEnumerator DestroyAfterHide()
	{
		yield return new WaitForSeconds(TimeHide);

		Destroy(gameObject);
	}

	IEnumerator MovingToBob()
	{
		yield return new WaitForSeconds(DelayMoving);

		targetPoint = BobController.instance.GetPosition();
		// Runs until x and y both equal Bob's; MoveTowards lands exactly on the target once it is
		// within one step.
		while (transform.position.x != targetPoint.x || transform.position.y != targetPoint.y)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, Time.deltaTime * GhostSpeed);

			// Flips the sprite when Bob changes sides: with isReversed false and Bob to the right,
			// it flips and sets isReversed, and Bob moving to the left flips it back.
			if (transform.position.x > targetPoint.x && isReversed)
			{
				toReverse();
			}
			else if (transform.position.x < targetPoint.x && !isReversed)
			{
				toReverse();
			}

			targetPoint = BobController.instance.GetPosition();
			// Any yielded value other than Unity's wait objects resumes on the next frame.
			yield return Time.deltaTime;
		}
	}

	void toReverse()
	{
		isReversed = !isReversed;
		graphics.transform.localScale = new Vector3(graphics.transform.localScale.x * -1f, graphics.transform.localScale.y, graphics.transform.localScale.z);
	}

	protected override void OnEnterTrigger(Collider2D _collider)
	{
		if (isLocked || BobController.instance.isDead)
			return;

		base.OnEnterTrigger(_collider);

		if (CollisionBob(_collider))
		{
			BobController.instance.FireBob();
			// Stops the chase after the hit.
			StopAllCoroutines();
		}
	}
}
