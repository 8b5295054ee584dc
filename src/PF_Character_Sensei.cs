/*
 * Fixes the barrier at a starting height of 2 and a maximum of 4, replacing the base values.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Sensei : PF_Character
{
	public override CharacterType GetCharacterType()
	{
		return CharacterType.SENSEI;
	}

	#region OVERRIDES
	public override int MaxBarrierHeight
	{
		get
		{
			return 4;
		}
	}

	public override int StartingBarrierHeight
	{
		get
		{
			return 2;
		}
	}
	#endregion
}
