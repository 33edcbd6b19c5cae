/*
 * Runs a flying enemy that wakes from sleep, eases along the waypoints of its ItemMovablePlatform
 * base and bobs up and down while it waits. It turns its Spine skeleton to face its next point or
 * Bob, and it dies on a bullet hit. When Bob dies it moves onto him and plays an attack. Animation
 * stages are chained through AnimationState.Complete handlers, and each handler unsubscribes
 * itself before it runs. configurateItem must run first, because it looks up the collider,
 * skeleton, rigidbody and trigger that the other methods use and subscribes to the checkpoint
 * service. A checkpoint save records the look flag, position, state and active flag, and a restore
 * plays the state back through SetAnimation.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;

public class EnemyBee : ItemMovablePlatform, ICheckpoint {
	public EasingFunction.Ease			flyingFunc = EasingFunction.Ease.EaseInOutSine;
	public bool							alwaysLookAtBob;
	/// <summary>
	/// configurateItem passes this to SetAnimation, which only has a transition for sleep and
	/// flying.
	/// </summary>
	public State						currentState = State.sleep;
	public enum State {
		sleep,
		flying,
		attack,
		destroy,
		waiting
	}

	public float						pauseBeforeFirstMove = 3;
	/// <summary>
	/// The bob offset is sin(timer * freq) * amplitude, so it swings ±0.05 units with a period of
	/// about 2π/10 ≈ 0.63 s.
	/// </summary>
	private float 						amplitude = 0.05f;
	private float 						freq = 10f;

	public bool							startByTrigger;

	public enum TypeMoving {
		Single,
		LoopForwardBack,
		CirclePath
	}
	[HideInInspector]
	public TypeMoving					currentType;

	private SkeletonAnimation 			graphics;
	/// <summary>
	/// false means the model faces left and true means it faces right; HalfTurn copies this value
	/// into Skeleton.FlipX.
	/// </summary>
	private bool 						IsReversed = false;

	[HideInInspector]
	public float						waitOnEndpoints;
	[HideInInspector]
	public float						waitOnMiddlePoints;

	private TriggerExtension			trigger;
	private Collider2D					phys_collider;

	private Rigidbody2D					rb;

	/// <summary>
	/// Holds the bobbing coroutine so it can be stopped before a new one starts, which keeps two
	/// loops from both calling MovePosition.
	/// </summary>
	private Coroutine					amplituded;

	/// <summary>
	/// Set by BobDie and cleared only by CheckpointRestore; while it is set, trigger contacts are
	/// ignored.
	/// </summary>
	private bool						attack;
	private bool						inited;

	private bool 						turning;

	private float						velX;
	private float						velY;

	private Vector3 					vel;

	[SerializeField]
	private bool						isPause;


	/* ------------------------------ Checkpoint ------------------------------ */	
	private bool						alwaysLookAtBob_s;
	/// <summary>
	/// Snapshot written by CheckpointSave and read back by CheckpointRestore.
	/// </summary>
	private Vector3						pos_s;
	private State						state_s;
	private bool						goActive_s;
	/* ------------------------------------------------------------------------ */


	private IEnumerator Amplitude() {
		// The centre is captured once, so the bee bobs around wherever it was when the loop began;
		// the loop never ends by itself.
		var timer = 0f;
		var pos = rb.position;
		while (true)
		{
			timer += Time.deltaTime;
			// Example: at timer ≈ 0.157, sin(1.57) ≈ 1, so the body sits 0.05 below its centre.
			rb.MovePosition(pos - new Vector2 (0f, Mathf.Sin (timer * freq) * amplitude));
			yield return null;
		}
	}

	public override void configurateItem()
	{
		base.configurateItem();
		phys_collider = transform.Find("physics").GetComponent<Collider2D>();
		graphics = transform.Find ("graphics/animation").GetComponent<SkeletonAnimation>();
		rb = GetComponent<Rigidbody2D>();
		trigger = transform.Find ("trigger").GetComponent<TriggerExtension> ();
		// Seeds IsReversed from the skeleton's current flip, so the first CheckPoint compares
		// against the real facing.
		IsReversed = graphics.Skeleton.FlipX;
		if (currentType == TypeMoving.Single)
		{
			// This loop is not stored in amplituded, so only StopAllCoroutines ends it.
			StartCoroutine (Amplitude ());
		}
		if (!startByTrigger)
		{
			// StartFly delays LetsFly by the same pause on its first call, so with the default of
			// 3 the wake-up starts after about 6 s.
			Invoke ("StartFly", pauseBeforeFirstMove);
		}
		SetAnimation (currentState);
		LevelCheckpointService.Instance.onRestore += CheckpointRestore;
		LevelCheckpointService.Instance.onSave += CheckpointSave;
	}

	/// <summary>
	/// Ignored during an attack; the first call is delayed by pauseBeforeFirstMove, and later calls
	/// wake the bee at once.
	/// </summary>
	public void StartFly () {
		if (currentState == State.attack)
		{
			return;
		}
		if (!inited)
		{
			Invoke ("LetsFly", pauseBeforeFirstMove);
			inited = true;
		}
		else
		{
			LetsFly();
		}
	}

	public void Sleep () {
		if (currentState != State.sleep)
		{
			FallAsleep();
		}
	}


	/// <summary>
	/// Facing Bob only applies when alwaysLookAtBob is set, and it is skipped while a turn plays or
	/// the bee sleeps, attacks or is destroyed.
	/// </summary>
	void Update () {

		if (!alwaysLookAtBob)
		{
			return;
		}

		if (turning)
		{
			return;
		}

		if (currentState == State.sleep)
		{
			return;
		}

		if (currentState == State.attack)
		{
			return;
		}

		if (currentState == State.destroy)
		{
			return;
		}

		bool turnLeft = BobController.instance.transform.position.x < transform.position.x;
		// FlipX false faces left, so when FlipX equals turnLeft the bee faces away from Bob.
		// Example: Bob is to the left and FlipX is true, so it turns.
		if (graphics.Skeleton.FlipX == turnLeft)
		{
			IsReversed = ! IsReversed;
			UpdateReverse();
		}
	}

	void StartMove () {
		ToMove();
	}

	protected override void CheckPoint()
	{
		// переворачиваем модельку моба в цикличном поведении,
		// когда перемещение вправо И модель смотрит влево
		// переворачиваем, и все правильно
		
		// переворачиваем модельку моба в цикличном поведении,
		// когда перемещение влево И модель смотрит вправо
		// переворачиваем, и все правильно
		if(alwaysLookAtBob)
			return;

		// Example: the next point is at x=5, the bee is at x=2 and IsReversed is false (facing
		// left), so it turns to face right.
		if( (NextPoint.point.x > transform.position.x && IsReversed == false) ||
			(NextPoint.point.x < transform.position.x && IsReversed == true) ) {
			
			IsReversed = ! IsReversed;
			UpdateReverse();
		}
	}

	/// <summary>
	/// For CirclePath the waypoint list is replaced by Reverse's result and progress is reset to
	/// point 0. Every type then waits waitOnEndpoints before ToMove.
	/// </summary>
	protected override void CheckTheEndMoving()
	{
		switch (currentType)
		{
			case TypeMoving.CirclePath:
				WayPoints = Reverse(WayPoints);
				direction = MovableType.back;
				NextPoint = null;
				CurrentPoint = 0;
				break;
			case TypeMoving.Single:
				break;
			case TypeMoving.LoopForwardBack:
				break;
			default:
				break;
		}
		StartCoroutine(WaitMove(waitOnEndpoints));
	}

	/// <summary>
	/// The bob only runs for a positive wait, and it is stopped before moving resumes.
	/// </summary>
	IEnumerator WaitMove (float second) {
		if (second > 0)
		{
			if (amplituded != null)
			{
				StopCoroutine (amplituded);
			}	
			amplituded = StartCoroutine (Amplitude ());
		}
		yield return new WaitForSeconds(second);
		if (amplituded != null)
		{
			StopCoroutine (amplituded);
		}			
		ToMove();
		yield return null;
	}


	/// <summary>
	/// turning blocks Update until FullTurn. The chain runs turn, then HalfTurn (flip applied
	/// mid-turn, then rightabout), then FullTurn, then the fly loop.
	/// </summary>
	protected void UpdateReverse () {
		turning = true;
		graphics.AnimationState.ClearTrack(0);
		graphics.AnimationState.SetAnimation(0, "turn", false);
		graphics.AnimationState.Complete += HalfTurn;
	}

	void HalfTurn (TrackEntry trackEntry) {
		graphics.AnimationState.Complete -= HalfTurn;
		graphics.AnimationState.ClearTrack(0);
		graphics.AnimationState.SetAnimation(0, "rightabout", false);
		graphics.AnimationState.Complete += FullTurn;
		graphics.Skeleton.FlipX = IsReversed;
	}

	void FullTurn (TrackEntry trackEntry) {
		turning = false;
		graphics.AnimationState.Complete -= FullTurn;
		graphics.AnimationState.SetAnimation(0, "fly", true);
	}

	// Subscribe to event
	protected override void AddLevelItemEvents()
	{
		base.AddLevelItemEvents ();
		if (trigger != null)
		{
			trigger.OnTriggerEnter2D_Event+=TriggerExt_OnTriggerEnter2D_Event;
		}
	}

	public override void OnDisableItem()
	{
		base.OnDisableItem();
		// Also ends MovePlatform, WaitMove and any bob loop that is still running.
		StopAllCoroutines();
		// Unsubscribe event
		if (trigger != null)
		{
			trigger.OnTriggerEnter2D_Event-=TriggerExt_OnTriggerEnter2D_Event;
		}
	}

	/// <summary>
	/// After destruction or during an attack, further contacts cannot trigger a second collision
	/// check.
	/// </summary>
	public void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider) {
		if (currentState == State.destroy)	return;
		if (attack) return;
		CheckCollisionBob(_collider);
	}

	protected override IEnumerator MovePlatform()
	{
		if (OnStart != null)
			OnStart.Invoke();
		
		// Needs a non-empty CurrentWayPoints, because it reads index 0.
		NextPoint = CurrentWayPoints[0];
		CheckPoint ();

		while (true)
		{
			Vector3 nextPointPos = NextPoint.point;
			Vector3 startPos = rb.position;
			// Each segment takes distance / speed seconds. Example: 6 units at speed 2 gives 3 s,
			// so at 60 fps t grows by about 0.0056 each frame.
			float time = Vector3.Distance (startPos, nextPointPos) / speed;
			for (float t = 0; t <= 1f; t += Time.deltaTime / time)
			{
				// While paused, t does not advance, so the segment resumes where it stopped.
				while (isPause)
				{
					yield return null;
				}

				rb.MovePosition(EasingTools.EaseVector (startPos, nextPointPos, t, flyingFunc));

				yield return null;
			}
			// The loop stops at the last t ≤ 1, so the bee is snapped onto the exact point.
			transform.position = NextPoint.point;
			CurrentPoint = NextPoint.id;
			transform.position = NextPoint.point;
			CurrentPoint = NextPoint.id;

			// The path ends once every queued waypoint has been consumed.
			if (CurrentWayPoints.Count <= 0)
				break;

			NextPoint = CurrentWayPoints[0];

			CheckPoint();

			CurrentWayPoints.RemoveAt(0);

			if (waitOnMiddlePoints > 0)
			{
				if (amplituded != null)
				{
					StopCoroutine (amplituded);
				}	
				// Bobs during the middle-point wait, then the stored loop is stopped before the
				// next segment.
				amplituded = StartCoroutine (Amplitude ());
				yield return new WaitForSeconds (waitOnMiddlePoints);
				StopCoroutine (amplituded);
			}
		}
		
		// закончили перемещение по точкам вперед
		if (OnFinish != null)
			OnFinish.Invoke();

		rb.velocity = Vector2.zero;

		NextPoint = null;
		CurrentWayPoints.Clear();
		
		CheckTheEndMoving();

		direction = MovableType.idle;
		// Marks the platform idle and reports the end of the movement through EVENT_END_MOVING.
		isBeginStart = false;
		SendEventType(EVENT_END_MOVING, "EndMoving");

		yield return null;
	}

	public override void BulletHit(ItemBullet bullet) {

		// The physics collider is switched off first so later hits cannot reach this bee while it
		// dies.
		phys_collider.enabled = false;
		bullet.Crash();
		StopAllCoroutines();
		currentState = State.destroy;
		graphics.GetComponent<MeshRenderer>().sortingOrder = 2;

		graphics.AnimationState.ClearTrack(0);
		graphics.AnimationState.SetAnimation(0, "destroy", false);
		// After the one-shot destroy animation, OnDestroyComplete deactivates the object.
		graphics.AnimationState.Complete += OnDestroyComplete;
	}

	void OnDestroyComplete (TrackEntry trackEntry) {
		graphics.AnimationState.Complete -= OnDestroyComplete;
		gameObject.SetActive (false);
	}

	protected override void BobDie()
	{

		// In OnlyBob restore mode the bee saves itself and registers for restoring, so a
		// checkpoint puts it back where it was before the attack.
		if (LevelCheckpointService.Instance.restoreType == LevelCheckpointService.RestoreType.OnlyBob)
		{
			CheckpointSave();
			LevelCheckpointService.Instance.AddItemToRestoredList(this);
		}

		phys_collider.enabled = false;
		currentState = State.attack;
		attack = true;
		alwaysLookAtBob = false;
		Stop();
		StopAllCoroutines();
		// A higher sortingOrder draws the bee over Bob during the attack; CheckpointRestore sets
		// it back to 1.
		graphics.GetComponent<MeshRenderer>().sortingOrder = 81;
		int SwipeSignBob = (BobController.instance.transform.position.x - transform.position.x) > 0 ? 1 : -1;
		// Both offset terms are multiplied by zero, so the bee lands exactly on Bob's position.
		transform.position = BobController.instance.transform.position + Vector3.up * 0f - Vector3.right * 0f * SwipeSignBob;

		BobController.instance.StopMoving();
		BobController.instance.isBlocked = true;
		BobController.instance.TurnPhysics(false);

		graphics.AnimationState.ClearTracks();
		graphics.AnimationState.SetAnimation(0, "attack", false);
		// This subscription is only removed in CheckpointRestore.
		graphics.AnimationState.Event += OnEvent;
	}

	/// <summary>
	/// Reacts to named events in the attack animation: the first switches Bob to the fight
	/// animation with a sound, the second makes Bob bitten.
	/// </summary>
	void OnEvent (TrackEntry trackEntry, Spine.Event e)
	{
		if (e.Data.Name == "change_bob_fight")
		{
			PlaySound("Bob_DieBeeAttack");
			BobController.instance.bob_animation.AnimationState.SetAnimation (0, "bob_fight_with_bee", false);
		}
		else if (e.Data.Name == "change_bob_bitten")
		{
			BobController.instance.BittenByWasp ();
		}
	}

	void OnEndAttack (TrackEntry trackEntry)
	{
	}

	/// <summary>
	/// States other than sleep and flying start no animation here.
	/// </summary>
	void SetAnimation (State state) {
		switch (state)
		{
			case State.sleep:
					FallAsleep();
					break;
			case State.flying:
					LetsFly();
					break;
		}
	}

	/// <summary>
	/// Only stops coroutines; the rigidbody's velocity is left as it is.
	/// </summary>
	public override void Stop () {
		StopAllCoroutines();
	}

	void FallAsleep () {
		Stop();
		// When the bee is already asleep it skips the falls asleep clip and goes straight to the
		// looping sleep.
		if (currentState == State.sleep)
		{
			OnFallenAsleep(null);
		}
		else
		{
			var anim = "falls asleep";
			graphics.AnimationState.ClearTracks();
			graphics.AnimationState.SetAnimation (0, anim, false);
			graphics.AnimationState.Complete += OnFallenAsleep;
		}
	}

	void OnFallenAsleep (TrackEntry trackEntry) {
		graphics.AnimationState.Complete -= OnFallenAsleep;
		graphics.AnimationState.SetAnimation(0, "sleep", true);
		currentState = State.sleep;
	}

	void OnCompleteDestroy (TrackEntry trackEntry) {
		graphics.AnimationState.Complete -= OnCompleteDestroy;
	}


	void LetsFly () {
		if (currentState == State.attack)
		{
			return;
		}
		if (currentState != State.sleep)
		{
			OnAwaken(null);
		}
		else
		{
			// The state becomes flying before the wake up clip finishes; movement only starts in
			// OnAwaken.
			currentState = State.flying;
			graphics.AnimationState.ClearTracks();
			graphics.AnimationState.SetAnimation(0, "wake up", false);
			graphics.AnimationState.Complete += OnAwaken;	
		}
	}

	void OnAwaken (TrackEntry trackEntry) {
		graphics.AnimationState.Complete -= OnAwaken;
		graphics.AnimationState.SetAnimation(0, "fly", true);
		StartMove();
	}

	protected override void OnPause (bool IsPause)
	{
		base.OnPause (IsPause);
		// MovePlatform reads this flag to hold the bee mid-segment.
		isPause = IsPause;
	}


	/* ------------------------------ Checkpoint ------------------------------ */
	public void CheckpointSave () {
		// Also stores the Spine animation through the SpineAnimationCheckpointRestore component,
		// which must exist on the object.
		alwaysLookAtBob_s = alwaysLookAtBob;
		pos_s = transform.position;
		state_s = currentState;
		goActive_s = gameObject.activeSelf;
		GetComponent<SpineAnimationCheckpointRestore>().Store();
	}


	public void CheckpointRestore () {
		// If the bee was inactive at save time, it stays as it is now.
		if (goActive_s == false)	return;

		// The bee is reactivated before the state is replayed, because SetAnimation may start
		// movement.
		gameObject.SetActive (goActive_s);
		graphics.Skeleton.SetToSetupPose();

		graphics.AnimationState.ClearTracks();

		graphics.GetComponent<MeshRenderer>().sortingOrder = 1;

		attack = false;
		turning = false;
		// Detaches the attack event handler so a later attack does not add a second subscription.
		graphics.AnimationState.Event -= OnEvent;

		transform.position = pos_s;
		currentState = state_s;
		alwaysLookAtBob = alwaysLookAtBob_s;
		GetComponent<SpineAnimationCheckpointRestore>().Restore();
		phys_collider.enabled = true;
		// Clears leftover coroutines before SetAnimation restarts the saved behaviour.
		StopAllCoroutines();
		SetAnimation (currentState);
	}

	private void OnDestroy () {
		LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
		LevelCheckpointService.Instance.onSave -= CheckpointSave;
	}
	/* ------------------------------------------------------------------------ */
}
