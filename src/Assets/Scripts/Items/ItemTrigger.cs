/*
 * Turns contacts on a child 2D trigger collider into level events. When Bob's sensor enters or
 * leaves the collider on child "physics", the item sends an enter or exit event through the base
 * item; on enter it also runs a special action chosen by SpecialTriggerType. configurateItem must
 * run first, because it finds the child that AddLevelItemEvents subscribes to; OnDisableItem
 * unsubscribes. triggerEnable gates every sent event, is cleared after the first one when once is
 * set, and is copied to and from a snapshot on checkpoint save and restore.
 */
using UnityEngine;

[SelectionBase]
public class ItemTrigger : BaseItem, ICheckpoint {
	public static int ON_BOB_ENTER_EVENT = 0;
	public static int ON_BOB_EXIT_EVENT = 1;

    /// <summary>
    /// Gate checked by DoTriggerEvent; TurnOn and TurnOff set it directly, and CheckpointRestore
    /// puts back the value that CheckpointSave stored in activated_s.
    /// </summary>
    [SerializeField] private bool triggerEnable = true;

    public enum SpecialType{None, Fall, Fire, Sand, Water, Exit, Chest, Finish}
	public SpecialType SpecialTriggerType = SpecialType.None;

	private TriggerExtension triggerExt;
	public bool once = false;

    bool activated_s = false;

    public override void configurateItem() {
		base.configurateItem();
		
		// Without a child named "physics", triggerExt stays null, so AddLevelItemEvents and
		// OnDisableItem skip the subscriptions and the item never reacts to contact.
		if(transform.Find("physics") != null)
			triggerExt = transform.Find("physics").GetComponent<TriggerExtension>();

        LevelCheckpointService.Instance.onRestore += CheckpointRestore;
        LevelCheckpointService.Instance.onSave += CheckpointSave;
	}

	protected override void AddLevelItemEvents() {
		base.AddLevelItemEvents();

		if(triggerExt != null) {
			triggerExt.OnTriggerEnter2D_Event += TriggerExt_OnTriggerEnter2D_Event;
			triggerExt.OnTriggerExit2D_Event += TriggerExt_OnTriggerExit2D_Event;
		}
	}

	public override void OnDisableItem() {
		base.OnDisableItem();

		if(triggerExt) {
			triggerExt.OnTriggerEnter2D_Event -= TriggerExt_OnTriggerEnter2D_Event;
			triggerExt.OnTriggerExit2D_Event -= TriggerExt_OnTriggerExit2D_Event;
		}
	}

	void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider) {
		if(CheckTriggerCondition(_collider.transform)) {
			DoTriggerEvent(ON_BOB_ENTER_EVENT, "OnBobEnter");
            // The special action runs whether or not DoTriggerEvent sent the event, so a
            // turned-off or used-up trigger still fires it.
            if(SpecialTriggerType != SpecialType.None) {
                SetSpecialEvent(BobController.instance, SpecialTriggerType);
            }
		}
	}

	void TriggerExt_OnTriggerExit2D_Event(Collider2D _collider) {
		if(CheckTriggerCondition(_collider.transform))
			DoTriggerEvent(ON_BOB_EXIT_EVENT, "OnBobExit");
	}

	protected bool CheckTriggerCondition(Transform colliderTransform) {
		// Matches only an object named "sensor" whose direct parent is named "Bob"; any other
		// collider entering or leaving is ignored.
		return colliderTransform.name == "sensor" && colliderTransform.parent.name == "Bob";
	}

	protected bool DoTriggerEvent(int triggerType, string triggerName) {
		if(triggerEnable) {
			// Cleared before sending, so with once set the first enter consumes the trigger and
			// the matching exit returns false.
			if(once) triggerEnable = false;

			SendEventType(triggerType, triggerName);

			return true;
		}

		return false;
	}

	public void TurnOn() {
		triggerEnable = true;
	}

	public void TurnOff() {
		triggerEnable = false;
	}

	public void TriggerAllForced() {
		// Sends enter and then exit with no collider involved; with once set, only the enter goes
		// out.
		DoTriggerEvent(ON_BOB_ENTER_EVENT, "OnBobEnter");
		DoTriggerEvent(ON_BOB_EXIT_EVENT, "OnBobExit");
	}

	public void DisablePhysics() {
		SetPhysicsEnable(false);
	}

	public void EnablePhysics() {
		SetPhysicsEnable(true);
	}
	
	protected bool SetPhysicsEnable(bool value) {
		if(transform.Find("physics") && transform.Find("physics").GetComponent<Collider2D>()) {
			transform.Find("physics").GetComponent<Collider2D>().enabled = value;
			return true;
		}

		return false;	
	}

    void SetSpecialEvent(BobController controller, SpecialType type) {
        Debug.Log("!3333 " + SpecialTriggerType + " " + gameObject.name);
        // None, Fire, Sand and Water have no case and do nothing here; Exit, Chest and Finish need
        // the matching component on this same object.
        switch (type) {
            case SpecialType.Exit:
                GetComponent<ItemExitDoor>().BobEnter();
                break;
            case SpecialType.Fall:
                controller.FallBob();
                break;
            case SpecialType.Chest:
                GetComponent<ItemChest>().BobEnter();
                break;
            case SpecialType.Finish:
                GetComponent<ItemFinishFlag>().BobEnter();
                break;
		}
    }
    public void CheckpointSave() {
        activated_s = triggerEnable;
    }
    public void CheckpointRestore() {
        triggerEnable = activated_s;
    }
}
