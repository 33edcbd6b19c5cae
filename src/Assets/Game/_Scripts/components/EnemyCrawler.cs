/*
 * Runs a ground enemy that walks left or right as a per-frame state machine: Idle, then Move, then
 * Wait, then Rotate, then back to Idle. Attack and AfterAttack are only reached when Bob's sensor
 * enters its trigger. While it moves, a ray cast ahead finds walls, other items' physics colliders
 * or solid box colliders, which make it wait and then play a two-stage turn that flips side.
 * canNotChangeState locks the state during turn and attack animations, and Spine Complete handlers
 * chain the stages. A checkpoint save records the position, active flag and state.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

[SelectionBase]
public class EnemyCrawler : BaseEnemy, ICheckpoint {

	public enum Turn { Right, Left }
	/// <summary>
	/// configurateItem maps Left to side = -1 and Right to side = 1.
	/// </summary>
	public Turn currentTurn;

	public enum CrawlState { Idle, Move, Wait, Rotate, Attack, AfterAttack }
	public CrawlState currentState;

	public float speed = 4f;
	public int speedModificator = 100;
	/// <summary>
	/// Sign of travel: the velocity is left * speed * side, so side 1 moves toward -x. The ray and
	/// the scale mirroring use the same sign.
	/// </summary>
	public int side = 1;
	public float rayDistance = 1.2f;

	public float SideWaitTime = 1f;
	public float RotateWaitTime = 1f;

	/// <summary>
	/// Countdown in seconds for the Wait state.
	/// </summary>
	float deltaWait;

	public List<GameObject> Sides = new List<GameObject>();

	[SerializeField]
	private SkeletonAnimation 			spineAnimation;

	/// <summary>
	/// Set by the Rotate and Attack states so that unforced SetState calls are ignored until
	/// FullRotate clears it.
	/// </summary>
	private bool 						canNotChangeState;

	/* ------------------------------ Checkpoint ------------------------------ */
	private CrawlState						state_s;
	private bool 							activeGO_s;
	private Vector3 						pos_s;
	/* ------------------------------------------------------------------------ */



	public override void configurateItem () {
		base.configurateItem();

		// Makes CheckBobCollision accept Bob even when his IgnoreTrigger is set.
		ForceUpdateTrigger = true;

		if (spineAnimation == null)
		{
			spineAnimation = GetComponentInChildren<SkeletonAnimation> ();
		}

		if (currentTurn == Turn.Left)	side = -1;
		else if (currentTurn == Turn.Right)	side = 1;

		LevelCheckpointService.Instance.onRestore += CheckpointRestore;
		LevelCheckpointService.Instance.onSave += CheckpointSave;
	}

	// Subscribe to event
	protected override void AddLevelItemEvents()
	{
		base.AddLevelItemEvents();
	}

	public override void OnDisableItem()
	{
		base.OnDisableItem();
		StopAllCoroutines();
	}

	void Update(){
		if (!CanUpdate) return;

		// Attack and AfterAttack have no per-frame step, so the crawler stays in them until a
		// forced SetState.
		switch(currentState){
			case CrawlState.Idle:
				UpdateIdle();
				break;
			case CrawlState.Move:
				UpdateMoving();
				break;
			case CrawlState.Wait:
				UpdateWait();
				break;
			case CrawlState.Rotate:
				UpdateRotate();
				break;
		}
	}

	RaycastHit2D[] CheckForwardCollision () {
		Debug.DrawRay(transform.position, -Vector2.right * side * rayDistance, Color.red);
		// Returns every hit along rayDistance, including the crawler's own colliders, which the
		// caller filters out.
		return Physics2D.RaycastAll(transform.position, -Vector2.right * side, rayDistance);
	}

	void UpdateIdle(){
		SetState(CrawlState.Move);
	}

	void UpdateMoving(){
		var raycast = CheckForwardCollision ();

		if(raycast != null){
			for (int i = 0; i < raycast.Length; i++)
			{
				var collider = raycast[i].collider;
				
				if (collider.transform.parent != null)
				{
					// Skips colliders that are direct children of this crawler.
					if (collider.transform.parent.transform == transform)
					{
						continue;
					}
				}

				foreach(GameObject obj in Sides){
					//если нашли стену
					if(collider.transform.gameObject == obj){
						// deltaWait is assigned before SetState, so when a collider matches
						// several checks the last one sets the wait. Example: a Sides wall with a
						// solid BoxCollider2D waits RotateWaitTime.
						deltaWait = SideWaitTime;
						SetState(CrawlState.Wait);
					}
				}

				if (collider.transform.parent != null && collider.transform.parent.parent != null && collider.transform.parent.parent.GetComponent<BaseItem>() != null && !collider.isTrigger && collider.transform.name == "physics")
				{
					deltaWait = RotateWaitTime;
					SetState(CrawlState.Wait);
				}
				else if (collider.transform.GetComponent<BoxCollider2D>() != null)
				{
					if (!collider.transform.GetComponent<BoxCollider2D>().isTrigger)
					{
						deltaWait = RotateWaitTime;
						SetState(CrawlState.Wait);
					}
				}
			}
		}

		// Velocity is still set on the frame the state becomes Wait; UpdateWait's Stop zeroes it
		// on the next frame.
		rigid.velocity = Vector3.left * speed * side;
	}

	void UpdateWait(){
		Stop();
		deltaWait -= Time.deltaTime;
		
		// The wait ends only once deltaWait drops strictly below zero.
		if(deltaWait < 0){
			SetState(CrawlState.Rotate);
			deltaWait = 0;
		}
	}

	void UpdateRotate(){
		// Blocked by canNotChangeState until FullRotate finishes the turn; Idle then moves to Move
		// on the next frame.
		SetState(CrawlState.Idle);
	}

	public void Stop () {
		rigid.angularVelocity = 0;
		rigid.velocity = Vector2.zero;
		GetComponent<Rigidbody2D>().angularVelocity = 0;
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	/// <summary>
	/// A forced call bypasses the same-state check and the lock. Orientation is refreshed before
	/// currentState is assigned.
	/// </summary>
	void SetState(CrawlState newState, bool forced = false){
		if (!forced)
		{
			if(newState == currentState)	return;
			if (canNotChangeState) return;
		}
		switch (newState){
			case CrawlState.Idle:
				changeAnimState(spineAnimation, "static", true);
				break;
			case CrawlState.Move:
				changeAnimState(spineAnimation, "go", true);
				break;
			case CrawlState.Wait:
				changeAnimState(spineAnimation, "static", true);
				break;
			case CrawlState.Rotate:
				changeAnimState(spineAnimation, "turn", false);
				spineAnimation.state.Complete += HalfRotate;
				canNotChangeState = true;
				break;
			case CrawlState.Attack:
				Stop();
				changeAnimState(spineAnimation, "attack", false);
				canNotChangeState = true;
				// An attack drops any turn that is in progress, and the lock stays set through
				// AfterAttack until CheckpointRestore clears it.
				spineAnimation.state.Complete -= HalfRotate;
				spineAnimation.state.Complete -= FullRotate;
				spineAnimation.state.Complete += AfterAttack;
				break;
			case CrawlState.AfterAttack:
				changeAnimState(spineAnimation, "after_attack", true);
				break;
		}
		CheckOrient();
		currentState = newState;
	}

	void AfterAttack (TrackEntry trackEntry) {
		spineAnimation.state.Complete -= AfterAttack;
		SetState (CrawlState.AfterAttack, true);
	}

	void HalfRotate (TrackEntry trackEntry) {
		spineAnimation.state.Complete -= HalfRotate;
		spineAnimation.state.Complete += FullRotate;
		changeAnimState(spineAnimation, "rightabout", false);
		// The travel direction flips halfway through the turn, and the sprite is mirrored at the
		// same moment.
		side *= -1;
		CheckOrient();
	}

	void FullRotate (TrackEntry trackEntry) {
		spineAnimation.state.Complete -= FullRotate;
		changeAnimState(spineAnimation, "static", true);
		canNotChangeState = false;
	}

	void CheckOrient()
	{
		// Mirrors the skeleton horizontally by side.
		spineAnimation.transform.localScale = new Vector3(side, 1, 1);
	}

	protected override void OnEnterTrigger (Collider2D _collider) {
		base.OnEnterTrigger(_collider);
		if (CheckBobCollision(_collider))
		{
			SetState(CrawlState.Attack, true);
		}
		CheckCollisionBob(_collider);
	}

	bool CheckBobCollision (Collider2D _collider) {
		// Ignores Bob while he rises faster than 1 unit/s, for example when jumping over.
		if (BobController.instance.rigid_circle.velocity.y > 1f)	return false;
		if (_collider.transform.name == "sensor" && _collider.transform.parent.name == "Bob")
		{
			if(!_collider.transform.parent.GetComponent<BobController>().IgnoreTrigger || ForceUpdateTrigger)
			{
				return true;
			}
		}
		return false;
	}

	protected override void BobDie()
	{
		if (BobController.instance.rigid_circle.velocity.y > 1f)	return;
		BobController.instance.Stop();
		BobController.instance.CrawlerHitsBob (transform.position);
	}


	/* ------------------------------ Checkpoint ------------------------------ */
	public void CheckpointSave () {
		pos_s = transform.position;
		// Only the state is stored, not the turn lock or side.
		activeGO_s = gameObject.activeSelf;
		state_s = currentState;
		GetComponent<SpineAnimationCheckpointRestore>().Store();
	}


	public void CheckpointRestore () {
		// If the crawler was inactive at save time, it stays as it is now.
		if (activeGO_s == false)	return;

		transform.position = pos_s;

		gameObject.SetActive (activeGO_s);
		GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
		CanUpdate = true;
		canNotChangeState = false;
		currentState = state_s;
		// Forcing the saved state reapplies its animation even when currentState already matches,
		// since the lock was cleared just before.
		SetState(currentState, true);
		GetComponent<SpineAnimationCheckpointRestore>().Restore();
	}

	private void OnDestroy () {
		LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
		LevelCheckpointService.Instance.onSave -= CheckpointSave;
	}
	/* ------------------------------------------------------------------------ */
}
