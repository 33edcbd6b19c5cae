/*
 * Picks one of several inspector events by an integer: DoTrigger invokes the event at index
 * conditionValue, and the set, increase and decrease methods wrap that value into the range 0 to
 * conditionCount-1. OnValidate keeps the event list the same length as conditionCount.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

[SelectionBase]
public class ItemTriggerCondition : BaseItem {
	public List<UnityEvent> onCondition = new List<UnityEvent>();
	public int conditionValue = 0;
	public int conditionCount = 0;

	void OnValidate() {
		if(conditionCount != onCondition.Count) {
			while(onCondition.Count < conditionCount)
				onCondition.Add(new UnityEvent());

			while(onCondition.Count > conditionCount)
				onCondition.RemoveAt(onCondition.Count-1);
		}
	}

	public void DoTrigger() {
		if(conditionValue < onCondition.Count && conditionValue >= 0) {
			onCondition[conditionValue].Invoke();
		}
	}

	public void SetConditionValue(int value) {
		conditionValue = value;

		CheckValue();
	}

	public void IncConditionValue(int value) {
		conditionValue += value; 

		CheckValue();
	}

	public void DecConditionValue(int value) {
		conditionValue -= value;

		CheckValue();
	}

	protected void CheckValue() {
		if(conditionCount <= 0)
			return;

		// Wraps by repeated steps: with conditionCount 3, a value of 7 becomes 1 and -2 becomes 1.
		// With a count of 0 or less the value is left as is, and DoTrigger ignores out-of-range
		// values.
		while(conditionValue >= conditionCount)
			conditionValue -= conditionCount;

		while(conditionValue < 0)
			conditionValue += conditionCount;
	}
}
