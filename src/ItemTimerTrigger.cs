/*
 * Runs a repeatable countdown. StartTimer restarts a coroutine that adds frame time while the
 * timer is enabled and the level is not paused; on reaching duration it invokes onComplete, then
 * stops if once is set or starts over. PauseTimer, StopTimer and ContinueTimer only change the
 * flag and the count while the coroutine keeps running, so ContinueTimer after StopTimer counts
 * again from zero.
 */
using System.Collections;
using UnityEngine.Events;

using UnityEngine;

[SelectionBase]
public class ItemTimerTrigger : BaseItem {
	public float duration;
	public bool once = true;
	public bool timerEnabled;

	public UnityEvent onComplete;

	protected float timerTime;
	protected bool gamePaused;

    protected Coroutine currentCoroutine = null;
	
	public void StartTimer() {
		ResetTimeValue();

		timerEnabled = true;

		StopCurrentCoroutine();
		currentCoroutine = StartCoroutine( UpdateTimerThread() );
	}

	public void PauseTimer() {
		timerEnabled = false;
	}

	public void StopTimer() {
		timerEnabled = false;
		timerTime = 0f;
	}

	public void ContinueTimer() {
		timerEnabled = true;
	}

	public void ResetTimeValue() {
		timerTime = 0f;
	}
	
	protected void TriggerTimer() {
		if ( onComplete != null ) {
			onComplete.Invoke();
		}

		if ( once ) {
			timerEnabled = false;
			return;
		}

		StartTimer();
	}

	protected IEnumerator UpdateTimerThread() {
		while ( timerTime < duration ) {
			if ( timerEnabled && !gamePaused ) {
				timerTime += Time.deltaTime;
			}

			yield return null;
		}
		
		StopCurrentCoroutine();
		TriggerTimer();
	}

	protected bool StopCurrentCoroutine() {
		if ( currentCoroutine != null ) {
			StopCoroutine( currentCoroutine );
			currentCoroutine = null;
			return true;
		}
		return false;
	}

	protected override void OnPause( bool IsPause ) {
		base.OnPause( IsPause );
		// Mirrors the level pause, so the count freezes without touching timerEnabled.
		gamePaused = IsPause;
	}
}
