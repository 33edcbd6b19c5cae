/*
 * When Bob's sensor enters the physics trigger, sends the OnBobEnter event, turns the bonus key
 * icon in the level UI white, marks the level's key as found and deactivates every child object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[SelectionBase]
public class ItemBonusKey : BaseItem
{
	public static int ON_BOB_ENTER_EVENT;
	private TriggerExtension triggerExt;
	private Image UIBonusKeyImage;

	public override void configurateItem()
	{
		base.configurateItem();
		this.triggerExt = base.transform.Find("physics").GetComponent<TriggerExtension>();
	}

	protected override void AddLevelItemEvents()
	{
		base.AddLevelItemEvents();
		if (this.triggerExt != null)
		{
			this.triggerExt.OnTriggerEnter2D_Event += this.TriggerExt_OnTriggerEnter2D_Event;
		}
	}

	public override void OnDisableItem()
	{
		base.OnDisableItem();
		this.triggerExt.OnTriggerEnter2D_Event -= this.TriggerExt_OnTriggerEnter2D_Event;
	}

	private void TriggerExt_OnTriggerEnter2D_Event(Collider2D _collider)
	{
		if (_collider.transform.name == "sensor" && _collider.transform.parent.name == "Bob")
		{
			base.SendEventType(ItemBonusKey.ON_BOB_ENTER_EVENT, "OnBobEnter");
			// If any node on the UILevel path is missing, the lookup throws. The exception is
			// logged, and the key is still recorded below.
			try
			{
				this.UIBonusKeyImage = GameObject.Find("UILevel").transform.Find("top_left").Find("bonuskey").GetComponent<Image>();
				if (this.UIBonusKeyImage != null)
				{
					this.UIBonusKeyImage.color = Color.white;
				}
			}
			catch (Exception ex)
			{
				Debug.LogFormat("UI BONUS KEY NOT FOUND {0}", ex.Message);
			}
			Level.Instance.Bonuses.FoundKey = true;
			// Only the children are hidden, including the physics child, so the item itself stays
			// active.
			foreach (Transform child in base.transform) child.gameObject.SetActive(false);
		}
	}
}
