using UnityEngine;

// Base of Bob's abilities: BobAbilitiesController picks the one matching his shell, the HUD button uses it
public class Ability : MonoBehaviour
{
	public enum AbilityType
	{
		none,
		jump,
		cannon
	}

	public AbilityType abilityType;

	[HideInInspector]
	public bool CanUseAbility;

	/// <summary>
	/// The base does nothing. Subclasses check CanUseAbility themselves.
	/// </summary>
	public virtual void UseAbility()
	{
	}
}
