/*
 * Supplies the type and the trait and special texts. No gameplay behaviour is overridden here.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Scientist : PF_Character
{
	public override CharacterType GetCharacterType()
	{
		return CharacterType.SCIENTIST;
	}

	public override string GetTraitName()
	{
		return "Reactive Scrambler";
	}

	public override string GetTraitDescription()
	{
		return "Scrambles opponent's board after being hit";
	}

	public override string GetSpecialName()
	{
		return "Reverse Polarity";
	}

	public override string GetSpecialDescription()
	{
		return "Reverses opponent's waves";
	}
}
