/*
 * Supplies the type and the trait and special texts. No gameplay behaviour is overridden here.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Slime : PF_Character
{
	public override CharacterType GetCharacterType()
	{
		return CharacterType.SLIME;
	}

	public override string GetTraitName()
	{
		return "Slime Split";
	}

	public override string GetTraitDescription()
	{
		return "Activate hype to create protective slime block";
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
