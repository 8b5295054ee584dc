/*
 * Tracks a level from 0 to maxLevel. It resets on spawn, victory and defeat, and rises after each
 * special attack or super frame. The level chooses which special prefab spawns and sets the speed
 * modifier to 1 + speedPerLevel * level.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Monk : PF_Character
{
	public int maxLevel = 7;
	private int level;
	public float speedPerLevel = 0.1f;
	/// <summary>
	/// The setter ignores the assigned value and recomputes from level, so LevelUp assigns 0 only
	/// to refresh it. For example, level 3 with 0.1 per level gives 1.3.
	/// </summary>
	public override float SpeedMod { get => base.SpeedMod; set =>	speedMod = 1+speedPerLevel*level; }
	public PF_MonkLevelPopup levelPrefab;

	public override CharacterType GetCharacterType()
	{
		return CharacterType.MONK;
	}

	public override string GetTraitName()
	{
		return "Restrained Power";
	}

	public override string GetTraitDescription()
	{
		return "Ignores game speed level, levels up when using hype or special.";
	}

	public override string GetSpecialName()
	{
		return "Seal Break";
	}

	public override string GetSpecialDescription()
	{
		return "Attack based on current level and then level up.";
	}

	public override void Spawn(Vector2 vect)
	{
		level = 0;
		base.Spawn(vect);
	}

	public override void Victory()
	{
		level = 0;
		base.Victory();
	}

	public override void Defeat(bool timeup = false)
	{
		level = 0;
		base.Defeat(timeup);
	}

	private void LevelUp()
	{
		level = Mathf.Clamp(level + 1, 0, maxLevel);
		SpeedMod = 0;

		GameObject levelEffect = AddEffect(levelPrefab.gameObject);
		PF_MonkLevelPopup pop = levelEffect.GetComponent<PF_MonkLevelPopup>();
		pop.SetLevel(level);

	}

	protected override void DoSpecialAttack()
	{
		// Indexed by the level before LevelUp, so specials must hold at least maxLevel + 1
		// entries.
		Instantiate(specials[level].prefab, transform.position, Quaternion.identity);
		LevelUp();
	}

	public override void SuperFrame()
	{
		base.SuperFrame();
		LevelUp();
	}
}
