/*
 * Starts a fresh Versus match for one fighter on the left against Psychic on the pad, then checks
 * that fighter's special, charged attack or trait by painting the board and typing commands.
 * Match, Group and Waves are shared by all three tests. Match resets the game, hands over the
 * fighters, loads gameplay and waits out the countdown. Group builds an attack group of a known
 * size under a fighter, and Waves counts the waves that fighter owns. Each test ends with
 * Play.NoExceptions, so an exception raised inside the frame loop fails it even when every assert
 * passes.
 */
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
		Play.HandOver("Versus", fighter, PF_Character.CharacterType.PSYCHIC);
		HostLoop.LoadScene("PF_Gameplay");
		// The wait is capped at 30 steps of 0.25 s, 7.5 s of game time. If the state never reaches
		// PLAYING, the loop stops anyway and the later asserts fail instead of hanging.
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
	[InlineData(PF_Character.CharacterType.MONK, "level up", 0)]
	[InlineData(PF_Character.CharacterType.NINJA, "shadow clone", 0)]
	[InlineData(PF_Character.CharacterType.POSSESSED, "PossessedWrathWave", 1)]
	[InlineData(PF_Character.CharacterType.PSYCHIC, "SuperWave", 1)]
	[InlineData(PF_Character.CharacterType.ROBOT, "shield", 0)]
	[InlineData(PF_Character.CharacterType.SCHOOLGIRL, "SuperWave", 4)]
	[InlineData(PF_Character.CharacterType.VILLAIN, "VillainBlightWave", 1)]
	public void EachFightersSpecialDoesItsOwnThing(PF_Character.CharacterType type, string effect, int waves)
	{
		PF_Character fighter = Match(type);
		Assert.Equal(type, fighter.GetCharacterType());
		// Only the first special is exercised, and its colour sets how the left half is painted
		// below.
		PF_Special special = fighter.Specials[0];
		// Lucky 7 comes with the seventh attack: here the first one counts as the seventh.
		if (fighter is PF_Character_Gunslinger) ((PF_Character_Gunslinger)fighter).attacksForSpecial = 1;
		// The whole left half in the special's colour pays for any special (the stage's own
		// character, which never pays, makes a plain attack).
		foreach (PF_Cell c in PF_Playfield.GetCellsForSide(PF_Character.Side.LEFT))
		{
			// A special whose colour is NONE still needs blocks to spend, so RED is used in its
			// place.
			if (c.block != null) c.block.SetColor(special.color == PF_Block.BlockColor.NONE ? PF_Block.BlockColor.RED : special.color, false);
		}
		// A blackened block on the opponent's side, as Villain's regular attacks leave them.
		PF_Playfield.instance.GetCell(7, 3).block.SetColor(PF_Block.BlockColor.BLACK, false);
		// Two steps first: Ghost's echo covers the path walked.
		Play.Run("press RightArrow", "wait 0.3", "press RightArrow", "wait 0.3", "press Z");
		// A set, so a wave seen on several of the 15 polls counts once; the test's waves value is
		// a minimum, not an exact count.
		HashSet<PF_Wave> seen = new HashSet<PF_Wave>();
		for (int i = 0; i < 15; i++)
		{
			Play.Run("wait 0.1");
			// Polls every 0.1 s for 1.5 s, because waves can be added and destroyed between polls.
			// Only waves owned by this fighter whose name starts with the effect string are kept.
			seen.UnionWith(PF_GameplayManager.WaveList.Where(w => w != null && w.Owner == fighter && w.name.StartsWith(effect)));
		}
		PF_Character opponent = PF_GameplayManager.Players[1];
		// Effects that leave no wave behind are checked by their own state; every other effect
		// string falls to the wave count in default.
		switch (effect)
		{
			case "paint can full":
				// A full meter reads exactly 1f.
				Assert.Equal(1f, fighter.SuperMeter);
				// Each paint (pick, then swap) uses a charge: four empty the can.
				Play.Run("wait 1", "press X 8");
				Assert.Equal(0f, fighter.SuperMeter);
				break;
			case "opponent stunned": Assert.False(opponent.CanAct()); break;
			// Compared to 3 decimal places, so small float error in the 1.1 speed factor does not
			// fail it.
			case "level up": Assert.Equal(1.1f, fighter.SpeedMod, 3); break;
			case "shadow clone": Assert.NotNull(Object.FindObjectOfType<PF_ShadowClone>()); break;
			case "shield": Assert.True(((PF_Character_Robot)fighter).shield.enabled && fighter.SuperMeter > 0f); break;
			// On failure the message carries the wave count and the text view of the board.
			default: Assert.True(seen.Count >= waves, effect + " x" + seen.Count + "\n" + Play.Show()); break;
		}
		Play.NoExceptions();
	}

	/// <summary>
	/// Paints the side in four colours that never touch their own, then n purple blocks in a row
	/// from the fighter's cell toward the line (or its wall, toWall): a group of exactly n under the fighter.
	/// </summary>
	static void Group(PF_Character c, int n, bool toWall = false)
	{
		PF_Block.BlockColor[] colors = { PF_Block.BlockColor.RED, PF_Block.BlockColor.GREEN, PF_Block.BlockColor.BLUE, PF_Block.BlockColor.YELLOW };
		foreach (PF_Cell cell in PF_Playfield.GetCellsForSide(c.MySide))
		{
			// Right neighbours differ by 1 and upper ones by 2 modulo 4, so no two touching cells
			// share a colour. For example, cell (3,1) gives (3+2)%4 = 1, GREEN; (4,1) gives 2,
			// BLUE; (3,2) gives 3, YELLOW.
			if (cell.block != null) cell.block.SetColor(colors[(cell.xCoord + 2 * cell.yCoord) % 4], false);
		}
		// Block i sits i times the side's numeric value away from the fighter's column, negated
		// unless toWall, all on the fighter's row.
		for (int i = 0; i < n; i++) PF_Playfield.instance.GetCell(c.PosX + i * (int)c.MySide * (toWall ? 1 : -1), c.PosY).block.SetColor(PF_Block.BlockColor.PURPLE, false);
	}

	/// <summary>
	/// Counts only live waves owned by c; null entries in WaveList are skipped.
	/// </summary>
	static int Waves(PF_Character c) { return PF_GameplayManager.WaveList.Count(w => w != null && w.Owner == c); }

	/// <summary>
	/// Holding Attack charges the wave: Mama's tap, half and full charges fire her weak, normal and
	/// strong waves; Robot's full charge moves twice as fast as its tap.
	/// </summary>
	[Theory]
	[InlineData(PF_Character.CharacterType.MAMA)]
	[InlineData(PF_Character.CharacterType.ROBOT)]
	public void HoldingAttackChargesTheWave(PF_Character.CharacterType type)
	{
		PF_Character f = Match(type);
		List<string> names = new List<string>();
		List<float> speeds = new List<float>();
		foreach (string attack in new[] { "press Z", "hold Z 0.7", "hold Z 1.5" })
		{
			// The group is rebuilt before each attack, so every charge level starts from the same
			// three purple blocks.
			Group(f, 3);
			Play.Run(attack, "wait 0.2");
			// The last owned wave in WaveList is taken as the one this attack fired.
			PF_Wave w = PF_GameplayManager.WaveList.Last(x => x != null && x.Owner == f);
			// Cuts the name at the first '(', so an instance named "Wave(Clone)" is recorded as
			// "Wave".
			names.Add(w.name.Split('(')[0]);
			speeds.Add(w.curMovementSpeed);
			// Gives the wave time to play out before the next attack, so the next Last() picks the
			// new one.
			Play.Run("wait 1.5");
		}
		if (type == PF_Character.CharacterType.MAMA) Assert.Equal(new[] { "MamaWeakWave", "Wave", "MamaStrongWave" }, names);
		else Assert.Equal(2f * speeds[0], speeds[2], 2);
		Play.NoExceptions();
	}

	[Theory]
	[InlineData(PF_Character.CharacterType.CHAMELEON)]
	[InlineData(PF_Character.CharacterType.GHOST)]
	[InlineData(PF_Character.CharacterType.GUNSLINGER)]
	[InlineData(PF_Character.CharacterType.LUCHADOR)]
	[InlineData(PF_Character.CharacterType.MASCOT)]
	[InlineData(PF_Character.CharacterType.MONK)]
	[InlineData(PF_Character.CharacterType.POSSESSED)]
	[InlineData(PF_Character.CharacterType.SCHOOLGIRL)]
	[InlineData(PF_Character.CharacterType.SENSEI)]
	[InlineData(PF_Character.CharacterType.VILLAIN)]
	public void EachFightersTraitDoesItsOwnThing(PF_Character.CharacterType type)
	{
		PF_Character f = Match(type);
		PF_Character foe = PF_GameplayManager.Players[1];
		PF_Playfield field = PF_Playfield.instance;
		switch (type)
		{
			case PF_Character.CharacterType.CHAMELEON:
				int[] wild = new int[2];
				for (int round = 0; round < 8; round++)
				{
					// Each round clears every block on both sides except the two under the
					// fighters, so the blocks counted after the wait are ones that arrived during
					// it.
					foreach (PF_Cell c in PF_Playfield.GetCellsForSide(PF_Character.Side.LEFT).Concat(PF_Playfield.GetCellsForSide(PF_Character.Side.RIGHT)))
					{
						if (c.block != null && c != f.CurCell && c != foe.CurCell) c.block.DestroyBlock();
					}
					Play.Run("wait 2");
					// Counts accumulate over all 8 rounds. A wild block on the right side in any
					// round makes wild[1] non-zero and fails the test.
					foreach (PF_Block b in Object.FindObjectsOfType<PF_Block>().Where(b => b.Wild && b.cell != null)) wild[b.GetSide() == PF_Character.Side.LEFT ? 0 : 1]++;
				}
				Assert.True(wild[0] > 0 && wild[1] == 0, wild[0] + "/" + wild[1]);
				break;
			case PF_Character.CharacterType.GHOST:
				// Walks left at most 12 steps until column 0; the extra press after the loop
				// pushes past the edge.
				for (int i = 0; i < 12 && f.PosX > 0; i++) Play.Run("press LeftArrow", "wait 0.3");
				Play.Run("press LeftArrow", "wait 1");
				Assert.Equal(field.LinePosition - 1, f.PosX);
				break;
			case PF_Character.CharacterType.GUNSLINGER:
			case PF_Character.CharacterType.SCHOOLGIRL:
				// One block short of MinAttackSize must fire nothing; a group of exactly that size
				// must fire one wave per block.
				Group(f, f.MinAttackSize - 1);
				Play.Run("press Z", "wait 0.5");
				Assert.Equal(0, Waves(f));
				Group(f, f.MinAttackSize);
				Play.Run("press Z", "wait 0.5");
				Assert.Equal(f.MinAttackSize, Waves(f));
				break;
			case PF_Character.CharacterType.LUCHADOR:
				// Walks right until the column next to the line, then builds the group toward the
				// wall behind the fighter.
				for (int i = 0; i < 12 && f.PosX < field.LinePosition - 1; i++) Play.Run("press RightArrow", "wait 0.3");
				Group(f, 3, true);
				Play.Run("press Z");
				// Polls in 0.02 s steps, up to 0.6 s, so the waves are read as soon as they first
				// exist.
				for (int i = 0; i < 30 && Waves(f) == 0; i++) Play.Run("wait 0.02");
				PF_Wave[] ws = PF_GameplayManager.WaveList.Where(x => x != null && x.Owner == f).ToArray();
				// The farthest wave already stands at the line's column, and every wave moves at
				// 9.
				Assert.Equal(field.LinePosition, ws.Max(x => x.xCoord));
				Assert.All(ws, x => Assert.Equal(9f, x.curMovementSpeed, 2));
				break;
			case PF_Character.CharacterType.MASCOT:
				Group(f, 3);
				Play.Run("press Z", "wait 0.5");
				// Compared to 3 places: one attack gives this fighter a quarter more meter than
				// meterPerAttack.
				Assert.Equal(1.25f * f.meterPerAttack, f.SuperMeter, 3);
				break;
			case PF_Character.CharacterType.MONK:
				PF_GameModeStandard mode = (PF_GameModeStandard)PF_GameplayManager.Mode;
				// The call is passed the negated time of one speed level; then the opponent's
				// SpeedMod must exceed 1 while this fighter's stays at exactly 1.
				mode.UpdateSpeedLevel(-mode.timePerSpeedLevel);
				Assert.True(f.SpeedMod == 1f && foe.SpeedMod > 1f, f.SpeedMod + " " + foe.SpeedMod);
				break;
			case PF_Character.CharacterType.POSSESSED:
				// Moves row by row toward the opponent's row, at most 8 steps. The pad then
				// attacks with a group built under the opponent.
				for (int i = 0; i < 8 && f.PosY != foe.PosY; i++) Play.Run(f.PosY < foe.PosY ? "press UpArrow" : "press DownArrow", "wait 0.3");
				Group(foe, 3);
				Play.Run("press pad.Attack", "wait 3");
				Assert.Equal(9, f.Specials[0].cost);
				break;
			case PF_Character.CharacterType.SENSEI:
				// Steps off the opponent's row when sharing it, otherwise only waits.
				Play.Run(f.PosY == foe.PosY ? "press UpArrow" : "wait 0.1");
				Group(f, 3);
				Play.Run("press Z", "wait 3");
				PF_Barrier bar = Object.FindObjectsOfType<PF_Barrier>().First();
				// Reads the first barrier found in the scene.
				Assert.Equal(4, bar.Height);
				break;
			case PF_Character.CharacterType.VILLAIN:
				Group(f, 5);
				Play.Run("press Z", "wait 0.5");
				// Exactly one black block on the right side after a group of five.
				Assert.Single(PF_Playfield.GetCellsForSide(PF_Character.Side.RIGHT), c => c.block != null && c.block.blockColor == PF_Block.BlockColor.BLACK);
				break;
		}
		Play.NoExceptions();
	}
}
