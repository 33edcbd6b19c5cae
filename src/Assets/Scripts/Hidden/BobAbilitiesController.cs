/*
 * Keeps the Ability components found on this object and switches the active one by a type name.
 * Configurate must run before ChangeAbility, or the list stays empty and no ability can be found.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class BobAbilitiesController : MonoBehaviour
{
	[HideInInspector]
	public BobController controller;

	[HideInInspector]
	public List<Ability> abilities = new List<Ability>();

	public Ability CurrentAbility;

	public Action<string> onStartChangeAbility;
	public Action<Ability, bool, bool> OnAbilityChange;

	public void Configurate()
	{
		abilities = GetComponents<Ability>().ToList();
	}

	public void ChangeAbility(string type, bool animate, bool applyToButton = true)
	{
		BobController.instance.ChangeBobSkin(type.ToLower());
		// The match ignores case and accepts a substring. The first hit wins, and the result is
		// null if nothing matches.
		CurrentAbility = abilities.Find(i => i.abilityType.ToString().ToLower().Contains(type.ToLower()));
		if (CurrentAbility != null)
		{
			CurrentAbility.CanUseAbility = true;
		}
		OnAbilityChange?.Invoke(CurrentAbility, animate, applyToButton);
	}
}
