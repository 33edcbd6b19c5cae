/*
 * Shows Bob's current ability on a Spine UI button, animates the swap to a new one and forwards
 * presses to that ability. Awake waits for the StageManager OnInit event, and then Init connects
 * to the BobAbilitiesController on Bob. A change request plays the disappear animation and
 * reappears the icon beside Bob. The icon then flies back to the button, and only then is
 * ChangeAbility called with the stored name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

[System.Serializable]
public class UI_AbilityButton : MonoBehaviour
{
	BobAbilitiesController abilities_controller;

	[SerializeField]
	SkeletonGraphic _animation;

	public Sprite[] abilitySprites;


	string nextAbility;

	private void Awake()
	{
		var mngr = StageManager.GetInstance();
		mngr.OnInit += Init;

		_animation = GetComponentInChildren<SkeletonGraphic>();
	}

	void Init()
	{
		var mngr = StageManager.GetInstance();
		// Unsubscribes first so Init runs once per subscription.
		mngr.OnInit -= Init;

		abilities_controller = BobController.instance.gameObject.GetComponent<BobAbilitiesController>();

		if (abilities_controller != null)
		{
			abilities_controller.OnAbilityChange += OnAbilityChange;
			abilities_controller.onStartChangeAbility += OnStartAbilityChange;
		}

		// Hides the button when there is no controller or no ability. Otherwise the current
		// ability appears at once without animation.
		if (abilities_controller == null || abilities_controller.CurrentAbility == null)
		{
			gameObject.SetActive(false);
			return;
		}

		OnAbilityChange(abilities_controller.CurrentAbility, false, true);
	}

	void OnStartAbilityChange(string ability)
	{
		nextAbility = ability;

		gameObject.SetActive(true);

		// With no current ability, the disappear animation jumps 1 second ahead and a 1.9 second
		// LeanTween timer calls the next step instead of a Complete event.
		if (abilities_controller.CurrentAbility != null)
		{
			_animation.AnimationState.SetAnimation(0, "disappears", false);
			_animation.AnimationState.Complete += OnButtonDisappeared;
		}
		else
		{
			_animation.AnimationState.SetAnimation(0, "disappears", false);
			_animation.AnimationState.Update(1);
			LeanTween.value(0, 1, 1.9f).setOnComplete(()=> { OnButtonDisappeared(null); });
		}
	}

	void OnButtonDisappeared(TrackEntry trackEntry)
	{
		gameObject.SetActive(true);

		// Each Complete handler removes itself first, since Complete fires for every finished
		// entry on this state.
		_animation.AnimationState.Complete -= OnButtonDisappeared;

		// The icon starts 0.45 units below Bob in world space before flying back.
		_animation.transform.position = BobController.instance.transform.position - Vector3.up * 0.45f;
		_animation.AnimationState.SetAnimation(0, "appears_near_the_shell", false);
		_animation.AnimationState.Complete += onButtonAppeared;
	}

	void onButtonAppeared(TrackEntry trackEntry)
	{
		_animation.AnimationState.Complete -= onButtonAppeared;

		_animation.AnimationState.SetAnimation(0, "fly", true);
		StartCoroutine(FlyToInitPos(0.5f));
	}

	IEnumerator FlyToInitPos(float time)
	{
		Vector3 start = _animation.transform.localPosition;

		float t = 0;
		while (t <= 1)
		{
			// Adds an arc: fx01 goes 0, -1, 0, so at t 0.5 the icon sits 50 units left and down of
			// the straight path.
			float fx01 = -Mathf.Sin(t * Mathf.PI);
			Vector3 dV = (Vector3.up + Vector3.right) * 50 * fx01;
			_animation.transform.localPosition = EasingTools.EaseVector(start, Vector3.zero, t, EasingFunction.Ease.Linear) + dV;

			yield return null;
			// Unscaled time keeps the flight moving when Time.timeScale is 0.
			t += Time.unscaledDeltaTime / time;
		}
		_animation.transform.localPosition = Vector3.zero;

		// The stored name is applied only after the icon lands, then cleared.
		abilities_controller.ChangeAbility(nextAbility, true, true);
		nextAbility = "";
	}

	void OnAbilityChange(Ability ability, bool animate, bool applyToButton)
	{
		// Changes not meant for the button leave it untouched.
		if (applyToButton == false)
		{
			return;
		}

		gameObject.SetActive(ability != null);
		SetAbilitySprite(ability, animate);
	}

	void OnDestroy()
	{
		if (abilities_controller == null)
			return;

		abilities_controller.OnAbilityChange -= OnAbilityChange;
		abilities_controller.onStartChangeAbility -= OnStartAbilityChange;
	}

	public void UseAbility()
	{
		if (abilities_controller == null)
			return;

		// Presses are ignored while Bob is blocked.
		if (BobController.instance.isBlocked)
			return;

		if (abilities_controller.CurrentAbility != null)
		{
			abilities_controller.CurrentAbility.UseAbility();

		}
	}


	void SetAbilitySprite(Ability ability, bool animate)
	{
		if (ability == null)
			return;

		Image _img = GetComponent<Image>();
		Sprite sp = abilitySprites[0];

		// The skin name is the enum name, except cannon, which uses the "power" skin.
		string abStr = ability.abilityType.ToString();
		if (ability.abilityType == Ability.AbilityType.cannon)
			abStr = "power";
		_animation.Skeleton.SetSkin(abStr);

		if (animate == true)
		{
			_animation.AnimationState.SetAnimation(0, "appears_on_place", false);
		}
		else
		{
			_animation.AnimationState.SetAnimation(0, "appears_on_place", false);
			// Advances 1 second so the appear animation shows as already played.
			_animation.AnimationState.Update(1);
		}
		// jump uses abilitySprites[1], so the array needs at least two entries. none, cannon and
		// any other type use abilitySprites[0].
		switch (ability.abilityType)
		{
			case Ability.AbilityType.none:
				sp = abilitySprites[0];
				break;
			case Ability.AbilityType.jump:
				sp = abilitySprites[1];
				break;
			case Ability.AbilityType.cannon:
				sp = abilitySprites[0];
				break;
		}

		_img.sprite = sp;
	}
}
