/*
 * Each hit lowers the first special's cost by one, clamped between 3 and 10, and credits
 * meterPerHit of meter before the base hit handling. Using the special restores the cost recorded
 * at first spawn.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Possessed : PF_Character
{
	public float meterPerHit = 0.2f;
	private int baseCost;

	public override CharacterType GetCharacterType()
	{
		return CharacterType.POSSESSED;
	}

	public override void Spawn(Vector2 vect)
	{
		base.Spawn(vect);
		// Recorded only while still 0, so a cost already lowered by hits is never stored as the
		// base.
		if (baseCost == 0)
			baseCost = specials[0].cost;
	}

	public override string GetTraitName()
	{
		return "Spiteful";
	}

	public override string GetTraitDescription()
	{
		return "Getting hit reduces the cost of Super + fills hype meter";
	}

	public override string GetSpecialName()
	{
		return "Unleashed Wrath";
	}

	public override string GetSpecialDescription()
	{
		return "Unavoidable wave\n[Needs 10 Purple]";
	}

	protected override void DoSpecialAttack()
	{
		base.DoSpecialAttack();
		specials[0].cost = baseCost;
	}

	#region Overrides
	public override bool TakeHit()
    {
        specials[0].cost = Mathf.Clamp(specials[0].cost - 1, 3, 10);
        UpdateSuper(meterPerHit);
        return base.TakeHit();
    }
    #endregion
}
