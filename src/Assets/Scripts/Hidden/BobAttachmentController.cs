/*
 * Keeps the hat on the skeleton's head slot facing the same way as the skeleton while the standard
 * suit is worn. Start resolves the sibling controllers and subscribes to the animation-state and
 * suit-update events, and OnDestroy unsubscribes. The hat is set again whenever the state becomes
 * go or none, or the suit changes.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class BobAttachmentController : MonoBehaviour
{
    [SpineAttachment(slotField = "", skinField = "")]
	public string attachHatLeft;
    [SpineAttachment(slotField = "", skinField = "")]
	public string attachHatRight;

	[SerializeField] BobController bobController;

	BobSuitsController suitsController;

	Skeleton bobSkeleton;

	bool isFlippedX;

	void Start()
	{
		if (bobController == null)
		{
			bobController = GetComponent<BobController>();
		}

		if (suitsController == null)
		{
			suitsController = GetComponent<BobSuitsController>();
		}

        bobSkeleton = bobController.bob_animation.skeleton;
		bobController.OnAnimationStateChanged += OnAnimStateChanged;
		suitsController.OnUpdateSuit += CorrectHat;
	}

	void OnAnimStateChanged(BobController.AnimStates newState)
	{
		if (newState == BobController.AnimStates.go || newState == BobController.AnimStates.none)
		{
            CorrectHat();
		}
	}

	void OnDestroy()
	{
		bobController.OnAnimationStateChanged -= OnAnimStateChanged;
		suitsController.OnUpdateSuit -= CorrectHat;
	}

	void CorrectHat()
	{
		if (suitsController.currentSuit != BobSuits.standard)
		{
			return;
		}

		// An unflipped skeleton gets the left hat and a flipped one gets the right hat.
		if (!bobSkeleton.FlipX)
		{
			bobSkeleton.SetAttachment("head", attachHatLeft);
		} else
		{
			bobSkeleton.SetAttachment("head", attachHatRight);
		}
		// Calls the animation's LateUpdate right away instead of waiting for its own call this
		// frame.
		bobController.bob_animation.LateUpdate();
	}
}
