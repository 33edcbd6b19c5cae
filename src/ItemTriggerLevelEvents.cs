/*
 * Invokes the onLevelStart event from the base item's AfterStartItem step, so actions set in the
 * inspector run once the item has started.
 */
using UnityEngine;
using UnityEngine.Events;

[SelectionBase]
public class ItemTriggerLevelEvents : BaseItem {
	public UnityEvent onLevelStart = new UnityEvent();

	protected override void AfterStartItem() {
		base.AfterStartItem();

		onLevelStart.Invoke();
	}
}
