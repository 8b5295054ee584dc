using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FighterTests
{
	/// <summary>
	/// Each fighter on the left (keyboard) against an idle Psychic (pad), handed over as
	/// GameManager.StartDemo does, past the countdown.
	/// </summary>
	static PF_Character Match(PF_Character.CharacterType fighter)
	{
		Play.Start();
		GameManager.ClearTransferData();
		GameManager.SelectedMode = "Versus";
		PF_Character.CharacterType[] pair = { fighter, PF_Character.CharacterType.PSYCHIC };
		for (int i = 0; i < 2; i++)
		{
			GameManager.TransferData[PF_GameplayManager.CHARACTER_SELECTION + i] = GameManager.instance.characters[(int)pair[i]].gameObject;
			GameManager.TransferData[PF_GameplayManager.PALETTE + i] = 0;
			GameManager.TransferData["ControllerAssignment" + i] = i;
		}
		PhotonNetwork.offlineMode = true;
		HostLoop.LoadScene("PF_Gameplay");
		for (int i = 0; i < 30 && PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING; i++) Play.Run("wait 0.25");
		return PF_GameplayManager.Players[0];
	}

	[Theory]
	[InlineData(PF_Character.CharacterType.CHAMELEON, "paint can full", 0)]
	[InlineData(PF_Character.CharacterType.ENVIRONMENT, "Wave", 1)]
	[InlineData(PF_Character.CharacterType.GHOST, "GhostEchoWave", 2)]
	[InlineData(PF_Character.CharacterType.GUNSLINGER, "GunslingerLucky7Wave", 1)]
	[InlineData(PF_Character.CharacterType.LUCHADOR, "LuchadorStrongWave", 1)]
	[InlineData(PF_Character.CharacterType.MAMA, "opponent stunned", 0)]
	[InlineData(PF_Character.CharacterType.MASCOT, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.MONK, "level up", 0)]
	[InlineData(PF_Character.CharacterType.NINJA, "shadow clone", 0)]
	[InlineData(PF_Character.CharacterType.POSSESSED, "PossessedWrathWave", 1)]
	[InlineData(PF_Character.CharacterType.PSYCHIC, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.ROBOT, "shield", 0)]
	[InlineData(PF_Character.CharacterType.SCHOOLGIRL, "SuperWave", 4)]
	[InlineData(PF_Character.CharacterType.SCIENTIST, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.SENSEI, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.SLIME, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.TEST, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.TIME_TRAVELER, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.VILLAIN, "VillainBlightWave", 1)]
	public void EachFightersSpecialDoesItsOwnThing(PF_Character.CharacterType type, string effect, int waves)
	{
		PF_Character fighter = Match(type);
		Assert.Equal(type, fighter.GetCharacterType());
		PF_Special special = fighter.Specials[0];
		// Lucky 7 comes with the seventh attack: here the first one counts as the seventh.
		if (fighter is PF_Character_Gunslinger) ((PF_Character_Gunslinger)fighter).attacksForSpecial = 1;
		// The whole left half in the special's colour pays for any special (the stage's own
		// character, which never pays, makes a plain attack).
		foreach (PF_Cell c in PF_Playfield.GetCellsForSide(PF_Character.Side.LEFT))
		{
			if (c.block != null) c.block.SetColor(special.color == PF_Block.BlockColor.NONE ? PF_Block.BlockColor.RED : special.color, false);
		}
		// A blackened block on the opponent's side, as Villain's regular attacks leave them.
		PF_Playfield.instance.GetCell(7, 3).block.SetColor(PF_Block.BlockColor.BLACK, false);
		// Two steps first: Ghost's echo covers the path walked.
		Play.Run("press RightArrow", "wait 0.3", "press RightArrow", "wait 0.3", "press Z");
		HashSet<PF_Wave> seen = new HashSet<PF_Wave>();
		for (int i = 0; i < 15; i++)
		{
			Play.Run("wait 0.1");
			seen.UnionWith(PF_GameplayManager.WaveList.Where(w => w != null && w.Owner == fighter && w.name.StartsWith(effect)));
		}
		PF_Character opponent = PF_GameplayManager.Players[1];
		switch (effect)
		{
			case "paint can full": Assert.Equal(1f, fighter.SuperMeter); break;
			case "opponent stunned": Assert.True(opponent.IsStunned); break;
			case "level up": Assert.Equal(1.1f, fighter.SpeedMod, 3); break;
			case "shadow clone": Assert.NotNull(Object.FindObjectOfType<PF_ShadowClone>()); break;
			case "shield": Assert.True(((PF_Character_Robot)fighter).shield.enabled && fighter.SuperMeter > 0f); break;
			default: Assert.True(seen.Count >= waves, effect + " x" + seen.Count + "\n" + Play.Show()); break;
		}
		Play.NoExceptions();
	}
}
