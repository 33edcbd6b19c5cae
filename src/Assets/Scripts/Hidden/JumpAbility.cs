/*
 * Jump for Bob: UseAbility sets an upward speed and clears CanUseAbility, and a coroutine watches
 * his vertical speed until he lands, then ResetJump lets him jump again.
 */
using System.Collections;
using UnityEngine;

// Bob jumps up with his rolling speed kept; he can jump again once he has landed
public class JumpAbility : Ability
{
	public float jumpSpeed = 7f;

	void Awake()
	{
		abilityType = AbilityType.jump;
	}

	public override void UseAbility()
	{
		BobController bob = GetComponent<BobController>();
		if (!CanUseAbility || bob.isDead || bob.isDisableBob || (Level.Instance != null && Level.Instance.IsPauseLevel))
			return;

		CanUseAbility = false;
		bob.changeAnimState(bob.isStopped ? BobController.AnimStates.jump_in_sink : BobController.AnimStates.jump);
		bob.rigid_circle.velocity = new Vector2(bob.rigid_circle.velocity.x, jumpSpeed);
		StartCoroutine(WaitForLanding(bob));
	}

	IEnumerator WaitForLanding(BobController bob)
	{
		// Rising first, then falling: the second loop ends once vertical speed is back near zero
		// and the level is not paused.
		while (bob.rigid_circle.velocity.y >= 0f)
			yield return null;
		while (bob.rigid_circle.velocity.y < -0.01f || (Level.Instance != null && Level.Instance.IsPauseLevel))
			yield return null;
		ResetJump();
		bob.changeAnimState(bob.isStopped ? BobController.AnimStates.in_sink_statics : BobController.AnimStates.go);
	}

	public void ResetJump()
	{
		StopAllCoroutines();
		CanUseAbility = true;
	}
}
