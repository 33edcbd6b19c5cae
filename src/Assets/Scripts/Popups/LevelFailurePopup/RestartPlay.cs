/*
 * Plays the restart sequence after a level failure. It blocks input, slides the character across,
 * flies a heart to a target where it breaks, and shows a rising, fading minus-one text while one
 * heart is deducted. Play starts FlyingHeart as its own coroutine, so the heart flight and the
 * character's crying animation run side by side. When that animation fires its loading event,
 * OnEvent reloads the active scene if hearts remain. Otherwise it flags the no-heart panel and
 * loads the levels map.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RestartPlay : MonoBehaviour
{
	[SerializeField] private SkeletonGraphic heart;
	[SerializeField] private RectTransform plateHeartText;
	[SerializeField] private RectTransform minusOneHeartText;
	[SerializeField] private RectTransform heartFlyingTarget;
	[SerializeField] private RectTransform messagePanel;
	[SerializeField] private SkeletonGraphic bob;
	[SerializeField] private GameObject blockPanel;

	public void StartPlay(bool immediately)
	{
		StartCoroutine(Play(immediately));
	}

	private IEnumerator Play(bool immediately)
	{
		blockPanel.SetActive(true);
		if (!PlayerWallet.isInfinityHearts())
		{
			bob.gameObject.SetActive(true);
		}
		
		// Passing immediately gives a zero duration, so the character reaches the target x without
		// the half-second slide.
		float timeToHeartFlying = immediately ? 0f : 0.5f;
		LeanTween.moveX(bob.gameObject, heartFlyingTarget.position.x, timeToHeartFlying)
			.setOnComplete(() =>
			{
				// This tween changes nothing visible and only acts as a 0.5 s delay before the
				// crying animation starts.
				LeanTween.value(0, 1f, 0.5f)
					.setOnComplete(() =>
					{
						bob.AnimationState.SetAnimation(0, "bob_cry_for_game_over", false);
						bob.AnimationState.Event += OnEvent;
					});;
			});
		
		StartCoroutine(FlyingHeart());
		LeanTween.alphaCanvas(messagePanel.GetComponent<CanvasGroup>(), 0f, 0.3f);
		yield return null;
	}

	private IEnumerator FlyingHeart()
	{
		heart.gameObject.SetActive(true);
		heart.AnimationState.SetAnimation(0, "fly", false);

		Vector3 start = heart.rectTransform.position;
		Vector3 end = heartFlyingTarget.position;

		float time = 0.9f;
		// t grows by deltaTime/0.9 each frame, so the flight lasts about 0.9 s. Sin(πt) is 0 at
		// both ends and 1 at t = 0.5, so the path bows down and left: at the midpoint the lerp
		// target is shifted by (-1,-1,0) and the heart sits half of that off the straight line.
		for (float t = 0; t <= 1; t += Time.deltaTime / time)
		{
			float offset = Mathf.Sin(Mathf.PI * t);
			heart.rectTransform.position = Vector3.Lerp(start, end + 
			                                                    (-Vector3.up - Vector3.right) * offset
				, t);
			yield return null;
		}

		// The loop can end with t just under 1, so the heart is snapped exactly onto the target.
		heart.rectTransform.position = end;
		heart.AnimationState.SetAnimation(0, "broken", false);
		heart.AnimationState.Complete += OnHeartBroken;
		
		// Alpha is reset at once so the text starts visible, then rises 150 units and fades out
		// over one second.
		LeanTween.alphaText(minusOneHeartText, 1, 0);
		minusOneHeartText.gameObject.SetActive(true);
		LeanTween.moveLocalY(minusOneHeartText.gameObject, minusOneHeartText.localPosition.y + 150, 1);
		LeanTween.alphaText(minusOneHeartText, 0, 1);
		PlayerWallet.AddHearts(-1);
	}

	private void OnEvent(TrackEntry trackEntry, Spine.Event e)
	{
		if (e.Data.Name == "curtains_closed_loading")
		{
			if (PlayerWallet.HeartsEnough())
			{
				LoadingManager.Instance.LoadLevel(SceneManager.GetActiveScene().name);
			}
			else
			{
				StageManager.GetInstance().showNoHeartPanel = true;
				LoadingManager.Instance.LoadLevel("levelsMap");
			}
		}
	}

	private void OnHeartBroken(TrackEntry trackEntry)
	{
		// The handler removes itself, so it runs only for the first completion after the broken
		// animation is set.
		heart.AnimationState.Complete -= OnHeartBroken;
	}
}
