/*
 * Keeps this character's wild-block chance at zero, both before the base spawn runs and whenever
 * the chance is recalculated.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;
using Muffin.DevTools;
using I2.Loc;
using Sirenix.OdinInspector;

public class PF_Character_Environment : PF_Character
{
    public override CharacterType GetCharacterType() {
		return CharacterType.ENVIRONMENT;
    }

	public override void Spawn(Vector2 vect)
	{
		WildChance = 0f;
		base.Spawn(vect);
	}

	public override void UpdateWildChance()
	{
		WildChance = 0f;
	}
}
