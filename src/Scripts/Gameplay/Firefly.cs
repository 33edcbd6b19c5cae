/*
 * When the UI firefly button is pressed, picks a coin not yet shown, flies from off-screen to a
 * spot beside it and reveals it. The press handler starts the FlyToCoin coroutine. That coroutine
 * places the firefly through GetCorrectPosByBorders, eases it over flyTime seconds, waits for the
 * Spine "show_star" event, plays the beam and unlocks the coin. The fireflyProcces flag blocks new
 * presses during a flight. Once the flight is done, the button is told on the firefly's next
 * animation Complete event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;


[SelectionBase]
public class Firefly : BaseItem
{
	[SerializeField]
	float flyTime = 3;

	UI_FireflyButton myButton;
	SkeletonAnimation _fireflyAnimation;
	SkeletonAnimation _beamAnimation;
	bool fireflyProcces;

	bool showCoin;
	/// <summary>
	/// Beam tilt set by GetCorrectPosByBorders to 0, 45 or -45. It selects the show_money animation
	/// variant.
	/// </summary>
	float bearmAngle;
	public override void configurateItem()
	{
		base.configurateItem();
		_fireflyAnimation = transform.Find("graphics").GetComponent<SkeletonAnimation>();
		_beamAnimation = transform.Find("beamRoot/graphics").GetComponent<SkeletonAnimation>();

		_fireflyAnimation.gameObject.SetActive(false);
		_beamAnimation.gameObject.SetActive(false);
	}

	public void Start()
	{
		myButton = FindObjectOfType<UI_FireflyButton>();

		if (myButton != null)
			myButton.OnPressFireflyButton += OnPressFireflyButtton;
		else
			Debug.Log("No button");
	}

	void OnDestroy()
	{
		if(myButton!=null)
			myButton.OnPressFireflyButton -= OnPressFireflyButtton;
	}

	void OnPressFireflyButtton()
	{
		if (fireflyProcces == true)
			return;
		
		gameObject.SetActive(true);

		var coin = FindHiddenCoin();

		if (coin == null)
			return;
				
		// StartCoroutine runs FlyToCoin up to its first yield at once, so fireflyProcces is set
		// before this returns and repeated presses are ignored.
		StartCoroutine(FlyToCoin(coin));
	}

	ItemCoin FindHiddenCoin()
	{
		// Returns the first unshown coin in FindObjectsOfType order, or null when there are no
		// coins or all are shown.
		var coins = FindObjectsOfType<ItemCoin>();
		if (coins.Length == 0)
			return null;

		List<ItemCoin> notShowedCoins = new List<ItemCoin>();

		foreach (var c in coins)
		{
			if (c.isShowed == false)
				notShowedCoins.Add(c);
		}
		if (notShowedCoins.Count == 0)
			return null;

		return notShowedCoins[0];
	}

	IEnumerator FlyToCoin(ItemCoin coin)
	{
		fireflyProcces = true;
		_fireflyAnimation.gameObject.SetActive(true);
		_beamAnimation.gameObject.SetActive(false);
		_fireflyAnimation.state.AddAnimation(0, "fly", true, 0);


		var mt = transform;
		Vector3 end = GetCorrectPosByBorders(coin.transform.position);
		Vector3 start = mt.position;

		float t = 0;
		while (t <= 1)
		{
			mt.position = TweenVector(EasingFunction.Ease.EaseInOutQuad, start, end, t);

			yield return null;
			// With flyTime 3 each frame adds deltaTime/3, so the ease takes about 3 seconds. The
			// assignment after the loop snaps to the exact end.
			t += Time.deltaTime / flyTime;
		}

		mt.position = end;

		string _anim = "show_money";
		// e.g. bearmAngle -45 gives "show_money-45".
		if(bearmAngle != 0 )
		{
			_anim += (bearmAngle == 45 ? "+45" : "-45");
		}

		_fireflyAnimation.state.AddAnimation(0, _anim , false, 0);

		_fireflyAnimation.state.Event += OnAnimationEvent;

		showCoin = false;
		// Polls each frame until OnAnimationEvent sees the "show_star" event.
		while(showCoin==false)
		{
			yield return null;
		}
		_fireflyAnimation.state.Event -= OnAnimationEvent;
		
		_beamAnimation.gameObject.SetActive(true);
		_beamAnimation.state.SetAnimation(0, "light", false);
		_beamAnimation.Update(0);


		yield return new WaitForSeconds(0.25f);

		coin.SetOrderLayer("First-Line", 1001);
		coin.Unlock();
		fireflyProcces = false;

		// OnFlyingEnd removes itself on the next Complete, so the button is notified once per
		// flight.
		_fireflyAnimation.state.Complete += OnFlyingEnd;

	}

	void OnFlyingEnd(TrackEntry trackEntry)
	{
		print("EndOfFly");
		_fireflyAnimation.state.Complete -= OnFlyingEnd;

		myButton.SetEndOfFly();
	}

	void OnAnimationEvent(TrackEntry trackEntry, Spine.Event e)
	{
		print(e.Data.name);
		if (e.Data.name == "show_star")
			showCoin = true;

	}

	Vector3 TweenVector(EasingFunction.Ease easingFunc, Vector3 start, Vector3 end, float t)
	{
		return EasingTools.EaseVector(start, end, t, easingFunc);
	}
	
	Vector3 GetCorrectPosByBorders(Vector3 pos)
	{
		pos -= Vector3.up * 0.05f;
		_beamAnimation.transform.parent.localRotation = Quaternion.Euler(0, 0, 0);

		var myPos = transform.position;

		// sSize is the world position of the screen's top-right corner, so sSize.y is the top edge
		// and -sSize.y the bottom.
		Vector3 sSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

		// Starts 2 units beyond the screen edge opposite the coin, so a coin above the centre
		// makes the firefly enter from below.
		myPos.y = (pos.y > 0 ? -(sSize.y +2) : (sSize.y + 2));
		transform.position = myPos;

		// Faces right when the coin lies to the right and stops dist units short of it
		// horizontally.
		var direction = pos.x > transform.position.x ? 1 : -1;
		transform.localScale = new Vector3(direction, 1, 1);

		Vector3 _pos;

		bearmAngle = 0;
		float dist = 1.3f;
		_pos = new Vector3(pos.x - dist * direction, pos.y);

		// Near the bottom edge the firefly moves diagonally above the coin at π/4 radians. e.g.
		// sSize.y 5 and coin y -4.5 give _pos.y -4.5 < -3.7, so it ends about 0.92 up and 0.92
		// back from the coin.
		if (_pos.y < 0 && _pos.y < -sSize.y + dist)
		{
			bearmAngle = -45;
			_beamAnimation.transform.parent.localRotation = Quaternion.Euler(0, 0, bearmAngle);

			float dx = Mathf.Cos(0.7853981634f) * dist * -direction;
			float dy = Mathf.Sin(0.7853981634f) * dist;
			_pos = pos + new Vector3(dx, dy);
		}


		// The top case mirrors this below the coin and tests _pos as possibly changed by the
		// bottom case.
		if (_pos.y > 0 && _pos.y > sSize.y - dist)
		{
			bearmAngle = 45f;
			_beamAnimation.transform.parent.localRotation = Quaternion.Euler(0, 0, bearmAngle);

			float dx = Mathf.Cos(0.7853981634f) * dist * direction;
			float dy = Mathf.Sin(0.7853981634f) * dist;
			_pos = pos - new Vector3(dx, dy);
		}



		return _pos;
	}

}
