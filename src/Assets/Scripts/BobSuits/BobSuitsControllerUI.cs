/*
 * Applies suits to a UI SkeletonGraphic. When autoUpdateCurrentSuit is set, it subscribes to
 * BobSuitsManager's current-suit event and applies the manager's current suit on Start and on
 * every later enable; OnDisable unsubscribes. SetupSuit records the suit, switches the skin when
 * asked or when the skin is "standard", then sets the slot attachments.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class BobSuitsControllerUI : MonoBehaviour {
	[SerializeField]
	public SkeletonGraphic _animation;
	public BobSuit currentSuit;
	public bool autoUpdateCurrentSuit = false;
	/// <summary>
	/// Unity calls OnEnable before Start, so inited keeps the first OnEnable from subscribing.
	/// Without it, Start would subscribe a second time.
	/// </summary>
	private bool inited = false;

	void Start () {
		if (_animation == null) {
			_animation = this.GetComponent<SkeletonGraphic> ();
		}
		if (autoUpdateCurrentSuit) {
			// Reading Instance creates the manager from Resources when none exists yet.
			if (BobSuitsManager.Instance != null) {
				BobSuitsManager.Instance.OnUpdateCurrentSuit += AutoUpdateCurrent;
			}
			UpdateByCurrent ();
		}
		inited = true;
	}

	void OnEnable(){
		if (!inited) {
			return;
		}
		if (_animation == null) {
			_animation = this.GetComponent<SkeletonGraphic> ();
		}
		if (autoUpdateCurrentSuit) {
			if (BobSuitsManager.Instance != null) {
				BobSuitsManager.Instance.OnUpdateCurrentSuit += AutoUpdateCurrent;
			}
			UpdateByCurrent ();
		}
	}

	void OnDisable(){
		// Removing a handler that was never added does nothing, so this runs whatever
		// autoUpdateCurrentSuit is.
		if (BobSuitsManager.Instance != null) {
			BobSuitsManager.Instance.OnUpdateCurrentSuit -= AutoUpdateCurrent;
		}
	}

	void AutoUpdateCurrent(BobSuit suit){
		Debug.Log ("AutoUpdate");
		UpdateByCurrent ();
	}

	public void UpdateByCurrent(){
		if (BobSuitsManager.Instance != null) {
			BobSuit suit = BobSuitsManager.Instance.GetCurrentSuit ();
			if (suit != null) {
				SetupSuit (suit);
			}
		}
	}

	public void UpdateSuit(BobSuit suit, bool updateSkin = true){
		SetupSuit (suit, updateSkin);
	}

    public void SetupSuit(BobSuit suit, bool updateSkin = true){
        currentSuit = suit;
		Spine.Skeleton skl = _animation.Skeleton;
		// Even with updateSkin false, the skin is still switched while it is "standard".
		if (updateSkin || skl.Skin.Name == "standard") {
			UpdateSkin (suit.suitName.ToString ());
		}
        SetAttachment(suit, suit.head);
        SetAttachment(suit, suit.head);
        SetAttachment(suit, suit.glasses);
        SetAttachment(suit, suit.beard);
        SetAttachment(suit, suit.mustaches);
        SetAttachment(suit, suit.tie);
        SetAttachment(suit, suit.ears1);
        SetAttachment(suit, suit.ears2);
    }

    public void SetAttachment(BobSuit suit, SlotAttachment slotAttachment){
        _animation.Skeleton.SetAttachment(slotAttachment.slot, slotAttachment.attachment == "" ? null : slotAttachment.attachment);
    }

    private void UpdateSkin(string skinName){
        Spine.Unity.SkeletonGraphic skl = _animation;

        skl.initialSkinName = skinName;
        skl.Skeleton.SetSkin (skinName);
        skl.Skeleton.Update (0);
        skl.Skeleton.UpdateWorldTransform ();
        skl.Skeleton.SetSlotsToSetupPose ();
        skl.AnimationState.Apply (skl.Skeleton);
    }
}
