/*
 * Moves the single map avatar between level positions. MoveBobTo starts a jump coroutine that
 * first turns the Spine skeleton to face the target, then waits for the jump animation's
 * "move_bob" event, flies Bob along a gravity arc and reports arrival through OnBobReachedTarget.
 * A turn is a chain of Spine Complete callbacks that clears the shared turnProcess flag, and the
 * coroutine polls that flag.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
public class MapBobController : MonoBehaviour
{
    private static MapBobController _instance;

    public static MapBobController instance 
    { get { return _instance; } }

    public Transform bobT;
    public SkeletonGraphic _animation;
    public float speed = 1f;
    public float verticalOffset = .3f;

    private Coroutine bobCoroutine;

    public System.Action OnBobReachedTarget;
    private bool turnProcess;

    public enum Direction
    {
        left,right
    }

	public enum BobAnimations
	{
		idle,
		go,
        turn,
        Bob_jump_on_the_map2,
        Bob_jump_on_the_map_part2_not_move
    }
    private void Awake()
    {
        // Singleton guard: the first instance claims the static slot, and any later one disables
        // itself.
        if (instance == null)
        {
            _instance = this;
        }
        else
            enabled = false;
    }

    private void OnEnable() {
        bobT.GetComponent<BobSuitsControllerUI>().UpdateByCurrent();
    }

    private void OnDisable() {
        
    }

    public void SetBobToPos(Vector3 pos) {
        pos += Vector3.up * verticalOffset;
        bobT.position = pos;
    }
	public void MoveBobTo(Vector3 target)
	{
		target += Vector3.up*verticalOffset;


		// Stopping the running jump first keeps two coroutines from writing bobT.position at once.
		if (bobCoroutine != null) {
			StopCoroutine (bobCoroutine);
		}
        float time = Vector3.Distance(bobT.position,target)/speed;
		bobCoroutine = StartCoroutine(JumpBob2(bobT.position,target,time));

	}

    IEnumerator TurnProcess(Vector3 start, Vector3 end) {
        // Travel toward larger x gives 0, any other travel gives 1; Sign of 0 is 1, so a purely
        // vertical move counts as 1. Example: start.x 0 and end.x 5 give from 0, and FlipX true
        // gives to = right (1), so a turn plays.
        int from = Mathf.Sign((start - end).x) < 0 ? 0 : 1;
        Direction to = _animation.Skeleton.FlipX ? Direction.right : Direction.left;
        if (from != (int)to) {
            SetBobAnimation(BobAnimations.turn);
            turnProcess = true;
        }

        // Waits for the turn chain to finish; if no turn was needed, the flag is already false and
        // this ends at once.
        while (turnProcess) {
            yield return null;
        }
    }

    IEnumerator MoveBob(Vector3 start, Vector3 end, float time) {
		if (Vector3.Distance(start, end) > 0.1f) {

            yield return StartCoroutine(TurnProcess(start, end));

            SetBobAnimation(BobAnimations.go);

			GameObject startPos = new GameObject ();
			startPos.transform.SetParent (bobT.parent);
			startPos.transform.position = start;

			GameObject endPos = new GameObject ();
			endPos.transform.SetParent (bobT.parent);
			endPos.transform.position = end;

			for(float t=0;t<=1f;t+=Time.deltaTime/time){
				bobT.position = EasingTools.EaseVector (startPos.transform.position, endPos.transform.position, t, EasingFunction.Ease.Linear);
				yield return null;
			}
			bobT.position = endPos.transform.position;
            SetBobAnimation(BobAnimations.idle);

            Destroy(startPos);
            Destroy(endPos);
        }

        if (OnBobReachedTarget != null)
            OnBobReachedTarget();

    }

    IEnumerator JumpBob(Vector3 start, Vector3 end, float time) {
        GameObject startPos = new GameObject();
        startPos.transform.SetParent(bobT.parent);
        startPos.transform.position = start;

        GameObject endPos = new GameObject();
        endPos.transform.SetParent(bobT.parent);
        endPos.transform.position = end;

        if (Vector3.Distance(start, end) > 0.1f)
		{

		    SetBobAnimation(BobAnimations.go);

			float g = -10f;
			float jumpHeigth = 0.5f;

			float Vy = -2*g*(Mathf.Max(end.y,start.y)-start.y+jumpHeigth);

			float Vx = end.x-start.x;
			float tEnd = (-Mathf.Sqrt(Vy)/g)-Mathf.Sqrt(-2*g*(Mathf.Max(end.y,start.y)-end.y+jumpHeigth))/g;

            Vy = Mathf.Sqrt(Vy);

            Vx /=tEnd;

			for(float t=0;t<=tEnd;t+=Time.deltaTime){
                start = startPos.transform.position;
                end = endPos.transform.position;
                bobT.position = new Vector3 (start.x+ Vx*t,start.y+ Vy*t+g*t*t/2,0);
				yield return null;
			}
			bobT.position = end;
			SetBobAnimation(BobAnimations.idle);
		}

        if (OnBobReachedTarget != null)
            OnBobReachedTarget();

    }

    IEnumerator JumpBob2(Vector3 start, Vector3 end, float time) {

        // Targets closer than 0.01 units report arrival at once, with no animation.
        if (Vector3.Distance(start,end)<0.01f) {
            if (OnBobReachedTarget != null) {
                OnBobReachedTarget();
            }
            yield break;
        }

        time = jumpTime;

        // Helper objects under Bob's parent hold the start and end points. The arc reads them
        // every frame, so if the parent moves during the jump, the arc moves with it.
        GameObject startPos = new GameObject();
        startPos.transform.SetParent(bobT.parent);
        startPos.transform.position = start;

        GameObject endPos = new GameObject();
        endPos.transform.SetParent(bobT.parent);
        endPos.transform.position = end;

        yield return StartCoroutine(TurnProcess(start, end));

            // Removing the handler before adding it keeps it attached exactly once across repeated
            // jumps.
            _animation.AnimationState.Event -= OnBobEvent;
            _animation.AnimationState.Event += OnBobEvent;

            SetBobAnimation(BobAnimations.Bob_jump_on_the_map2);

            waitForEvent = true;
            float timer = 0f;

            // Bob stays in place until the jump animation raises the Spine event "move_bob", which
            // makes OnBobEvent clear the flag.
            while (waitForEvent) {
                time += Time.deltaTime;
                yield return null;
            }
            time -= timer;

            float g = -10f;

            float jumpHeigth = 0.5f;

            // Ballistic arc with g = -10 that peaks 0.5 above the higher endpoint. Vy is the
            // launch speed needed to reach the peak, and tEnd is the rise time plus the fall time.
            // Example: start.y = end.y = 0 gives Vy² = 10, Vy ≈ 3.16 and tEnd ≈ 0.63 s, so a
            // 2-unit gap gives Vx ≈ 3.16 per second.
            float Vy = -2 * g * (Mathf.Max(end.y, start.y) - start.y + jumpHeigth);
            float Vx = end.x - start.x;
            float tEnd = (-Mathf.Sqrt(Vy) / g) - Mathf.Sqrt(-2 * g * (Mathf.Max(end.y, start.y) - end.y + jumpHeigth)) / g;

            Vy = Mathf.Sqrt(Vy);
            Vx /= tEnd;

            for (float t = 0; t <= tEnd; t += Time.deltaTime) {
                start = startPos.transform.position;
                end = endPos.transform.position;
                bobT.position = new Vector3(start.x + Vx * t, start.y + Vy * t + g * t * t / 2, 0);
                yield return null;
            }

            bobT.position = endPos.transform.position;
            // The landing animation subscribes OnJumpComplete, which returns Bob to idle when the
            // animation finishes.
            SetBobAnimation(BobAnimations.Bob_jump_on_the_map_part2_not_move);

            Destroy(startPos);
            Destroy(endPos);

        yield return new WaitForSeconds(0.35f);

        if (OnBobReachedTarget != null)
            OnBobReachedTarget();

        yield return new WaitForSeconds(0.1f);

        // Vector3.zero to Vector3.one counts as travel toward larger x, so Bob turns back only
        // when FlipX is true.
        StartCoroutine(TurnProcess(Vector3.zero,Vector3.one));

    }

    bool waitForEvent;
    private void OnBobEvent(Spine.TrackEntry trackEntry, Spine.Event e) {
        if (e.Data.name == "move_bob") {
            waitForEvent = false;
        }
    }

    public float jumpTime;
    public void SetBobAnimation(BobAnimations anim, bool loop = false)
    {

        string animation;
        animation = anim.ToString();
        // idle and go both loop the same stay animation. turn starts a callback chain and returns
        // early. Any other value plays the animation named after the enum, using the caller's loop
        // flag.
        switch (anim) {
            case BobAnimations.idle:
                animation = "bob_stay_on_the_map";
                loop = true;
                break;
            case BobAnimations.go:
                animation = "bob_stay_on_the_map";
                loop = true;
                break;
            case BobAnimations.turn:

                animation = "turn";
                loop = false;
                _animation.AnimationState.SetAnimation(0, animation, loop);
                // Complete fires for every track entry, so each handler in the chain removes
                // itself on its first call before it starts the next step.
                _animation.AnimationState.Complete += ReverseInComplete;
                return;

            case BobAnimations.Bob_jump_on_the_map_part2_not_move:
                _animation.AnimationState.Complete += OnJumpComplete;
                break;
        }

            _animation.AnimationState.SetAnimation(0, animation, loop);
        
    }

    private void OnJumpComplete(Spine.TrackEntry trackEntry) {
        _animation.AnimationState.Complete -= OnJumpComplete;
        SetBobAnimation(BobAnimations.idle);
    }

    private void ReverseInComplete(Spine.TrackEntry trackEntry)
    {
        _animation.AnimationState.Complete -= ReverseInComplete;

        _animation.Skeleton.FlipX = !_animation.Skeleton.FlipX;

        _animation.AnimationState.SetAnimation(0, "rightabout", false);
        _animation.AnimationState.Complete += ReveceOutComplete;
    }

    private void ReveceOutComplete(Spine.TrackEntry trackEntry)
    {
        _animation.AnimationState.Complete -= ReveceOutComplete;
        SetBobAnimation(BobAnimations.idle);
        turnProcess = false;
    }
}
