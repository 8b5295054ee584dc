using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's saved XP and level, and the palettes the levels unlock. Levels are zero-based. Each
/// fighter's first FREE_PALETTES palettes are open from the start; every level after 0 unlocks one
/// more, going through the fighters in turn before moving on to the next palette.
/// </summary>
public static class PF_UnlockManager {

	private const string XP_KEY = "XP";

	//XP between level n and n + 1 is XP_PER_LEVEL * (n + 1)
	private const int XP_PER_LEVEL = 250;

	public const int FREE_PALETTES = 2;

	public static int GetXP () {
		return PlayerPrefs.GetInt(XP_KEY, 0);
	}

	/// <summary>
	/// Total XP needed to reach level: 0, 250, 750, 1500, ...
	/// </summary>
	public static int GetXPForLevel (int level) {
		return XP_PER_LEVEL * level * (level + 1) / 2;
	}

	public static int GetLevel () {
		int xp = GetXP();
		int level = 0;
		while (GetXPForLevel(level + 1) <= xp) {
			level++;
		}
		return level;
	}

	public static int GetXPForNextLevel () {
		return GetXPForLevel(GetLevel() + 1);
	}

	/// <summary>
	/// Saves the XP a match earned and shows the XP screen from the level it started at.
	/// </summary>
	public static void AwardXP (int xp) {
		int level = GetLevel();
		int total = GetXP() + xp;
		PlayerPrefs.SetInt(XP_KEY, total);
		PF_UI.ShowXPDisplay(level, xp, total, GetXPForLevel(level + 1));
	}

	/// <summary>
	/// The palette the current level unlocked, or null at level 0 or once every palette is open.
	/// </summary>
	public static PF_CharacterPalette GetLastUnlockedPalette () {
		int level = GetLevel();
		List<KeyValuePair<PF_Character, int>> unlocks = GetUnlockOrder();
		if (level == 0 || level > unlocks.Count) {
			return null;
		}
		return unlocks[level - 1].Key.palettes[unlocks[level - 1].Value];
	}

	/// <summary>
	/// Whether a fighter's palette is open at the current level: a free one, or one that the unlock
	/// order has reached.
	/// </summary>
	public static bool IsPaletteUnlocked (PF_Character character, int palette) {
		int order = GetUnlockOrder().IndexOf(new KeyValuePair<PF_Character, int>(character, palette));
		return palette < FREE_PALETTES || (order >= 0 && order < GetLevel());
	}

	/// <summary>
	/// The locked palettes (fighter prefab and palette index) in the order levels unlock them, taken
	/// from GameManager.characters. The stage's own character and the test character have none to
	/// unlock.
	/// </summary>
	static List<KeyValuePair<PF_Character, int>> GetUnlockOrder () {
		List<KeyValuePair<PF_Character, int>> unlocks = new List<KeyValuePair<PF_Character, int>>();
		List<PF_Character> fighters = new List<PF_Character>();
		int mostPalettes = 0;
		foreach (PF_Character c in GameManager.instance.characters) {
			if (c != null && c.GetCharacterType() != PF_Character.CharacterType.ENVIRONMENT && c.GetCharacterType() != PF_Character.CharacterType.TEST) {
				fighters.Add(c);
				mostPalettes = Mathf.Max(mostPalettes, c.palettes.Length);
			}
		}
		for (int p = FREE_PALETTES; p < mostPalettes; p++) {
			foreach (PF_Character c in fighters) {
				if (p < c.palettes.Length) {
					unlocks.Add(new KeyValuePair<PF_Character, int>(c, p));
				}
			}
		}
		return unlocks;
	}
}
