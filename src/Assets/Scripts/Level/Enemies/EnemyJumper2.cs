/*
 * Enemy that hops straight up and back down on a timer, moving its Rigidbody2D along a computed
 * parabola, and kills Bob on contact. Init, called at setup unless startByTrigger is set, enables
 * jumping; Update adds frame time to timer and starts the Jumping coroutine when timer reaches
 * jumpRepeatTime, and Sleep stops further jumps. A bullet hit plays a destroy animation and then
 * deactivates the object. Checkpoint save and restore keep its active flag, state and jump
 * permission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

[SelectionBase]
public class EnemyJumper2 : BaseEnemy, ICheckpoint
{
	private SkeletonAnimation graphics;
	[SerializeField] State currentState;

	public enum State
	{
		sleep,
		jump,
		hitBob,
		destroy,
		waiting
	}

	private bool jumping = false;
	public bool startByTrigger;
	public float height = 1;
	public float time = 1;
	public float jumpRepeatTime = 1;
	public float pauseBeforeFirstJump = 3;
	private float timer;
	private bool allowJump;
	Rigidbody2D rb;

	public UnityEngine.Events.UnityEvent onJumperDie;

	/// <summary>
	/// Mirrors the level pause state; Jumping holds its position while it is set.
	/// </summary>
	private bool isPause;

	/// <summary>
	/// Position at setup, put back on checkpoint restore.
	/// </summary>
	Vector3 initPos;
	private State state_s;
	private bool activeGO_s;
	private bool allowJump_s;

	public override void configurateItem()
	{
		base.configurateItem();

		rb = GetComponent<Rigidbody2D>();

		graphics = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		if (!startByTrigger)
		{
			Init();
		}

		initPos = transform.position;

		LevelCheckpointService.Instance.onRestore += CheckpointRestore;
		LevelCheckpointService.Instance.onSave += CheckpointSave;
	}

	public void Init()
	{
		allowJump = true;
		timer = jumpRepeatTime;
		// Starts the timer below jumpRepeatTime so the first jump waits pauseBeforeFirstJump: with
		// a repeat time of 1 and a pause of 3, the timer starts at -2 and reaches 1 after 3 s.
		// With no pause, the first Update jumps.
		if (pauseBeforeFirstJump > 0)
		{
			timer = jumpRepeatTime - pauseBeforeFirstJump;
		}
	}

	public void Sleep()
	{
		allowJump = false;

		// During a jump, Jumping sets the sleep animation when it lands.
		if (!jumping)
		{
			SetAnimation(State.sleep);
		}
	}

	void Update()
	{
		if (!allowJump)
		{
			return;
		}

		timer += Time.deltaTime;

		if (timer >= jumpRepeatTime)
		{
			if (Jump())
			{
				timer = 0;
			}
		}
	}

	public bool Jump()
	{
		if (jumping)
			return false;

		StartCoroutine(Jumping());

		return true;
	}

	protected override void OnEnterTrigger(Collider2D _collider)
	{
		base.OnEnterTrigger(_collider);
		if (CheckCollisionBob(_collider))
		{
			if (LevelCheckpointService.Instance.restoreType == LevelCheckpointService.RestoreType.OnlyBob)
			{
				CheckpointSave();
				LevelCheckpointService.Instance.AddItemToRestoredList(this);
			}

			SetAnimation(State.hitBob);
		}
	}

	protected override void OnFail()
	{
		base.OnFail();
	}

	public override void BulletHit()
	{
		rb.simulated = false;
		StopAllCoroutines();
		SetAnimation(State.destroy);

		onJumperDie?.Invoke();
	}

	void SetAnimation(State state)
	{
		string animName = "";
		bool animLoop = false;
		currentState = state;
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
				animLoop = true;
				allowJump = false;
				break;
			case State.destroy:
				animName = "jump_to_destroy";
				animLoop = false;
				allowJump = false;
				// Destroy clears the tracks, plays its animation and deactivates the object on
				// completion, so it returns before the shared SetAnimation call.
				graphics.AnimationState.ClearTracks();
				graphics.AnimationState.SetAnimation(0, animName, animLoop);
				graphics.AnimationState.Complete += OnCompleteDestroy;
				return;
			case State.waiting:
				animName = "static";
				animLoop = true;
				break;
		}
		graphics.AnimationState.SetAnimation(0, animName, animLoop);
	}

	void OnCompleteDestroy(Spine.TrackEntry trackEntry)
    {
		graphics.AnimationState.Complete -= OnCompleteDestroy;
		gameObject.SetActive(false);
	}

	IEnumerator Jumping()
	{
		jumping = true;

		var start = transform.position;
		Vector3 end = start;

		SetAnimation(State.jump);

		// Parabola for a jump of the given height: with time 1 and height 1, g is -10, Vy is about
		// 4.47 and tEnd is about 0.894 s, with the peak at half of that.
		float g = -10 / time * height;

		// y from start to max-height point
		float a = height;
		float Vy = Mathf.Sqrt(-2 * g * a);

		// y from down to another platform
		float b = end.x - start.x;
		// end equals start, so b and c are 0: the jumper lands where it took off and Vx is 0.
		float c = start.y - end.y;

		// время на путь от max до земли
		float tEnd = (-Vy - Mathf.Sqrt(-2 * g * (a + c))) / g;

		float Vx = b / tEnd;

		for (var t = 0f; t <= tEnd; t += Time.deltaTime)
		{
			var pos = new Vector3(start.x + Vx * t, start.y + Vy * t + (g * t * t) / 2);
			rb.MovePosition(pos);

			while (isPause)
				yield return null;

			yield return null;

		}

		// Snaps to the exact end point, since the loop can stop just short of tEnd.
		rb.MovePosition(end);

		if (allowJump)
		{
			if (currentState != State.hitBob)
			{
				SetAnimation(State.waiting);
			}
		}
		else if (currentState != State.hitBob)
		{
			SetAnimation(State.sleep);
		}

		// Resetting the timer on landing makes the next jump wait a full jumpRepeatTime after this
		// one ends.
		timer = 0;
		jumping = false;
	}

    protected override void BobDie()
    {
        BobController.instance.CrawlerHitsBob(transform.position);
    }

    protected override void OnPause(bool IsPause)
    {
		base.OnPause(IsPause);
        isPause = IsPause;
    }

	public void CheckpointSave()
    {
		activeGO_s = this.gameObject.activeSelf;
		state_s = currentState;
		allowJump_s = allowJump;

		GetComponent<SpineAnimationCheckpointRestore>().Store();
	}

	public void CheckpointRestore()
	{
		// A jumper that was inactive when saved is left as it is.
		if (!activeGO_s)
			return;

		transform.position = initPos;
		gameObject.SetActive(activeGO_s);

		GetComponent<SpineAnimationCheckpointRestore>().Restore();

		currentState = state_s;
		SetAnimation(currentState);
		rb.simulated = true;
		rb.isKinematic = true;
		// Aborts any jump in progress, so jumping is cleared by hand.
		StopAllCoroutines();
		jumping = false;
		// Jumping stays enabled if it was enabled either now or at save time.
		allowJump = allowJump || allowJump_s;
	 }

	private void OnDestroy()
	{
		LevelCheckpointService.Instance.onRestore -= CheckpointRestore;
		LevelCheckpointService.Instance.onSave -= CheckpointSave;
	}
}
