/*
 * Counts successful attacks and turns every attacksForSpecial-th one into a special. The current
 * block group is destroyed, meter is credited as for a normal attack, and the special fires
 * instead of the regular attack.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class PF_Character_Gunslinger : PF_Character
{
	private int attackCount;
	public int attacksForSpecial = 7;

	public override CharacterType GetCharacterType()
	{
		return CharacterType.GUNSLINGER;
	}

	public override void Spawn(Vector2 vect)
	{
		base.Spawn(vect);
		attackCount = 0;
	}

	public override string GetTraitName()
	{
		return "Heavy Slug";
	}

	public override string GetTraitDescription()
	{
		return "Needs at least 4 blocks to attack";
	}

	public override string GetSpecialName()
	{
		return "Lucky 7";
	}

	public override string GetSpecialDescription()
	{
		return "Large fast group [Happens every 7th attack]";
	}

	public override void Attack()
	{
		attackQ = false;
		parryFrame = true;
		// Groups smaller than minAttackSize end the attack before it is counted.
		if (!CurCell.IsBlockValid() || CurCell.block.GroupSize < minAttackSize)
		{
			curState = State.STANDING;
			return;
		}

		if (PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING)
		{
			return;
		}
		attackCount++;
		// With attacksForSpecial 7, attacks 1 to 6 go to base.Attack. The 7th fires the special,
		// then the count restarts at 0.
		if (attackCount == attacksForSpecial)
		{
			List<PF_Block> blocks = CurCell.block.GetBlockGroup();
			for (int i = 0; i < blocks.Count; i++)
			{
				blocks[i].DestroyBlock();
			}
			// Meter for the special attack: with minAttackSize 4 and a 6-block group, 2 *
			// meterPerBlock + meterPerAttack.
			UpdateSuper((blocks.Count - minAttackSize) * meterPerBlock + meterPerAttack);

			DoSpecialAttack();
			attackCount = 0;
		}
		else
		{

			base.Attack();
		}
	}

    protected override void DoSpecialAttack()
    {
        base.DoSpecialAttack();
    }
}
