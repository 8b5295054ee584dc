/*
 * Supplies the type and the trait and special texts. No gameplay behaviour is overridden here.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Test : PF_Character
{
	public override CharacterType GetCharacterType()
	{
		return CharacterType.TEST;
	}


	public override string GetTraitName()
	{
		return "Long Reach";
	}

	public override string GetTraitDescription()
	{
		return "Can use blocks on opponent's side, but needs 4 blocks to attack.";
	}

	public override string GetSpecialName()
	{
		return "Replicate";
	}

	public override string GetSpecialDescription()
	{
		return "Create super waves to counter enemy waves";
	}
}
