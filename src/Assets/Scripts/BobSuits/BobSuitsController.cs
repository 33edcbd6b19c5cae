/*
 * Applies a suit to an in-world Spine SkeletonAnimation. UpdateSuit looks the suit up by enum in
 * the BobSuitsManager singleton. SetupSuit then switches the skin only while the current skin is
 * "standard", sets each slot attachment and raises OnUpdateSuit.
 */
using UnityEngine;
using Spine;

public class BobSuitsController : MonoBehaviour {
    [SerializeField]
    public Spine.Unity.SkeletonAnimation _animation;    
    public BobSuits currentSuit = BobSuits.standard;
	public System.Action OnUpdateSuit;

    public void UpdateSuit(BobSuits suit, bool forced = false)
    {
        // The same suit is skipped unless forced is set. currentSuit changes only after a
        // successful lookup.
        if (!forced && suit == currentSuit) {
			return;
		}

        SuitMarket suitMarket = BobSuitsManager.Instance.GetSuitByEnum(suit);

        if (suitMarket == null)
        {
            Debug.LogError(suit.ToString() + " doesn't exist!");
            return;
        }

        SetupSuit (suitMarket.suit);
		currentSuit = suit;
    }

    public void SetupSuit(BobSuit suit){
        if (_animation.skeleton.Skin.name == "standard")
        {
            UpdateSkin(suit.suitName.ToString());
        }
        SetAttachment(suit, suit.head);
        SetAttachment(suit, suit.head);
        SetAttachment(suit, suit.glasses);
        SetAttachment(suit, suit.beard);
        SetAttachment(suit, suit.mustaches);
        SetAttachment(suit, suit.tie);
        SetAttachment(suit, suit.ears1);
        SetAttachment(suit, suit.ears2);

		if (OnUpdateSuit != null) {
			OnUpdateSuit.Invoke ();
		}
    }

    public void SetAttachment(BobSuit suit, SlotAttachment slotAttachment){
        // An empty attachment string is passed as null, which clears that slot.
        _animation.skeleton.SetAttachment(slotAttachment.slot, slotAttachment.attachment == "" ? null : slotAttachment.attachment);
    }

    private void UpdateSkin(string skinName){
        Spine.Unity.SkeletonAnimation skl = _animation;
        skl.initialSkinName = skinName;
        skl.Skeleton.SetSkin (skinName);
        // After SetSkin, the skeleton is updated and its world transform recomputed. Slots are
        // then reset to the setup pose and the current animation is reapplied, so the new skin
        // shows at once.
        skl.Skeleton.Update (0);
        skl.Skeleton.UpdateWorldTransform ();
        skl.LateUpdate ();
        skl.Skeleton.SetSlotsToSetupPose ();
        skl.AnimationState.Apply (skl.Skeleton);
    }
}
