/*
 * Reports CharacterType.PSYCHIC and otherwise uses the base behaviour.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Psychic : PF_Character
{
	public override CharacterType GetCharacterType()
	{
		return CharacterType.PSYCHIC;
	}
}
