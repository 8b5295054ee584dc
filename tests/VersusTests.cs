/*
 * Provides the board, player and waiting helpers the other test classes import, and runs Versus,
 * Practice and Doubles matches reached through the menus or set up directly. Board turns bottom-up
 * row strings into the top-down colour grid the playfield takes, Until polls in 0.05 s game steps,
 * and Match fills the hand-over data and loads the gameplay scene without menus. StartVersus walks
 * the menus instead, and HitPlayer2 brings player 2 down to row 1 and lands one attack.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class VersusTests
{
	/// <summary>Colours the board, rows from the bottom (y 0) up, "RGBYP" or '.' for the filler; the filler is a green and yellow check.</summary>
	internal static void Board(params string[] rows)
	{
		PF_Playfield field = PF_Playfield.instance;
		// The grid is indexed [row, column] with row 0 at the top.
		int[,] colors = new int[field.Height, field.Width];
		for (int y = 0; y < field.Height; y++)
		{
			for (int x = 0; x < field.Width; x++)
			{
				// Filler checkers by parity: (0,0) is green and (1,0) yellow, so no two
				// neighbouring filler cells share a colour.
				int c = (x + y) % 2 == 0 ? (int)PF_Block.BlockColor.GREEN : (int)PF_Block.BlockColor.YELLOW;
				// Rows and characters past the given strings keep the filler.
				if (y < rows.Length && x < rows[y].Length && rows[y][x] != '.') c = "RGBYP".IndexOf(rows[y][x]);
				// Flips y so rows[0] lands in the grid's last row, the bottom of the board.
				colors[field.Height - 1 - y, x] = c;
			}
		}
		field.AssignAllBlockColors(colors);
	}

	internal static PF_Character P(int slot)
	{
		return PF_GameplayManager.Players[slot];
	}

	internal static PF_Block.BlockColor ColorAt(int x, int y)
	{
		return PF_Playfield.instance.GetCell(x, y).block.blockColor;
	}

	/// <summary>Runs frames until the condition holds, at most the given game seconds.</summary>
	internal static void Until(Func<bool> done, float seconds)
	{
		// Stops as soon as the condition holds; 4 seconds allow up to 80 waits.
		for (float t = 0; t < seconds && !done(); t += 0.05f) Play.Run("wait 0.05");
		// The condition is read once more, so one that turns true on the final step still passes.
		Assert.True(done(), "still waiting after " + seconds + " s");
	}

	/// <summary>
	/// Fills the hand-over data as GameManager.StartDemo does (Hawk Justice in each slot, the Training
	/// Room), gives slot i controller i so that no computer plays, sets the rules, loads the match and waits out the countdown.
	/// </summary>
	internal static void Match(string mode, int players, Action rules = null)
	{
		Play.Start();
		// Clearing first keeps data from an earlier match out of this one.
		GameManager.ClearTransferData();
		GameManager.TransferData["AttractModeTime"] = DateTime.Now;
		Play.HandOver(mode, Enumerable.Repeat(PF_Character.CharacterType.LUCHADOR, players).ToArray());
		GameManager.TransferData["SelectedStage"] = 0;
		// Rules run after the defaults are set, so they can override them.
		if (rules != null) rules();
		GameManager.LoadLevel(GameManager.GAMEPLAY_SCENE);
		// Waits for the new gameplay manager to exist and reach PLAYING, which covers the
		// countdown.
		Until(() => PF_GameplayManager.instance != null && PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING, 6);
	}

	/// <summary>Main menu to a Versus match: keyboard and pad join, both pick, game rules set one hit to win.</summary>
	static void StartVersus(bool oneRound)
	{
		Play.Start();
		// Player 1 joins by keyboard and player 2 by pad; each moves a cursor to a fighter.
		Play.Run("press Return", "press Return", "press Return", "press pad.Submit", "press RightArrow 4", "press pad.Down", "press pad.Right 3");
		Assert.Contains("P1Cursor on HAWK JUSTICE", Play.Show());
		Assert.Contains("P2Cursor on Ninja", Play.Show());
		Play.Run("press Return", "press pad.Submit");
		Assert.Contains("SetupPlayer2: READY", Play.Show());
		// Opens the rules, cuts the round count when asked, sets one hit to win, leaves the rules
		// and moves to stage select.
		Play.Run("press O", oneRound ? "press LeftArrow" : "wait 0", "press DownArrow 6", "press LeftArrow 2", "press Escape", "press Return");
		Assert.Contains("[PF_StageSelectUI]", Play.Show());
		Play.Run("press Return");
		Until(() => PF_GameplayManager.instance != null && PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING, 6);
	}

	/// <summary>Player 2 walks from the spawn in row 4 down to row 1, player 1's row.</summary>
	internal static void Player2ToRow1()
	{
		Play.Run("press pad.Down", "wait 0.2", "press pad.Down", "wait 0.2", "press pad.Down", "wait 0.2");
		// Fails at once if player 2 did not reach row 1.
		Assert.Equal(1, P(1).CurCell.yCoord);
	}

	/// <summary>Player 2 walks down to row 1, player 1 attacks with the blue row under them; waits for the hit.</summary>
	static void HitPlayer2()
	{
		// Six blues on row 1 reach the line at 6.
		Board("", "BBBBBB");
		Player2ToRow1();
		Play.Run("press Z");
		Until(() => PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING, 3);
	}

	[Fact]
	public void VersusFromTheMenusHitMovesTheLineAndWinsEndTheRoundAndTheMatch()
	{
		StartVersus(false);
		Assert.Equal("Versus", GameManager.SelectedMode);
		Assert.Equal(PF_Character.CharacterType.NINJA, P(1).GetCharacterType());

		// Row 1 has red at x 2 and row 2 blue at x 2; swapping them completes six blues on row 1.
		Board("", "BBRBBB", "..B");
		// Player 1 steps to x 2 and swaps the block below with the one above, using X before and
		// after the upward move.
		Play.Run("press RightArrow", "wait 0.2", "press X", "press UpArrow", "wait 0.2", "press X", "press DownArrow", "wait 0.2");
		Assert.Equal(PF_Block.BlockColor.BLUE, ColorAt(2, 1));
		Assert.Equal(PF_Block.BlockColor.RED, ColorAt(2, 2));
		Player2ToRow1();
		Play.Run("press Z", "wait 0.4");
		Assert.Contains(">1", Play.Show());
		Until(() => PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING, 3);
		// The hit moves the line to 7.
		Assert.Equal(7, PF_Playfield.instance.LinePosition);
		Assert.Contains("P1 HAWK JUSTICE (LEFT, human) at 2,1 VICTORY, hype 14%, rounds 1/2", Play.Show());

		Until(() => Play.Show().Contains("[PF_EndGameMenu] [CONTINUE]"), 4);
		Assert.Contains("K.O.!!", Play.Show());
		Play.Run("press Return");
		Until(() => PF_GameplayManager.instance != null && PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING, 6);
		// The next round starts with the line back at 6.
		Assert.Equal(6, PF_Playfield.instance.LinePosition);
		HitPlayer2();
		Until(() => Play.Show().Contains("Player 1 Wins!!"), 3);
		Until(() => Play.Show().Contains("[Ninja] / Hits Scored: 0"), 6);
		string stats = Play.Show();
		Assert.Contains("Rounds Played: 2", stats);
		Assert.Contains("[HAWK JUSTICE] / Hits Scored: 2 / Attacks: 2", stats);
		Assert.Contains("Swaps: 1", stats);

		Play.Run("press Z", "wait 0.2");
		// Player 1's press marks play again; player 2's cancel then leaves to the main menu.
		Assert.Equal(PF_EndGameStatsUI.PlayerStatus.PLAY_AGAIN, PF_EndGameStatsUI.instance.playerStats[0].Status);
		Assert.Contains("PF_Gameplay", Play.Show());
		Play.Run("press pad.CancelSwap", "wait 0.2");
		Assert.Contains("[PF_MainMenu] selected: PLAY", Play.Show());
		Play.NoExceptions();
	}

	[Fact]
	public void PracticeComputerPlaysOnItsOwnAtTheChosenDifficulty()
	{
		Play.Start();
		Play.Run("press Return", "press DownArrow 3", "press Return", "press Return", "press RightArrow 4", "press Return");
		Play.Run("press DownArrow", "press RightArrow 3", "press Return");
		Assert.Contains("NORMAL", Play.Show());
		Play.Run("press RightArrow", "press Return");
		Assert.Contains("HARD", Play.Show());
		Play.Run("press Return", "press Return");
		Until(() => PF_GameplayManager.instance != null && PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING, 6);

		Assert.Equal("Practice", GameManager.SelectedMode);
		Assert.False(P(1).IsHuman);
		Assert.Equal(PF_Character.CharacterType.NINJA, P(1).GetCharacterType());
		// The third AI entry, index 2, is the hard setting picked in the menu.
		PF_AISettings hard = ((PF_GameModeStandard)PF_GameplayManager.Mode).aiSettings[2];
		Assert.Same(hard, P(1).GetComponent<PF_AIRevamp>().Settings[0]);
		// The computer attacks and moves on its own within 8 s.
		Until(() => PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.ATTACK, 1) > 0 && PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.GROUND_COVERED, 1) > 0, 8);
		Assert.Null(P(0).GetComponent<PF_AIRevamp>());
		Play.NoExceptions();
	}

	[Fact]
	public void DoublesFromBehindTheLockSwitchesRolesOnAHit()
	{
		Play.Start();
		Play.Run("press Return", "press DownArrow 5", "press Return");
		Assert.Contains("[PF_PlayMenu]", Play.Show());
		// Doubles is locked in the menu, so the rest of the test sets the match up directly.
		Assert.Contains("Not available in the demo!", Play.Show());
		Play.NoExceptions();

		// Slot 2 is given Mama instead of the default fighter.
		Match("Doubles", 4, () => GameManager.TransferData[PF_GameplayManager.CHARACTER_SELECTION + 2] = GameManager.instance.characters[(int)PF_Character.CharacterType.MAMA].gameObject);
		Assert.IsType<PF_GameModeTagTeam>(PF_GameplayManager.Mode);
		Assert.Equal(4, PF_GameplayManager.Players.Length);
		Assert.Same(P(0), PF_GameplayManager.Teams[0].GetActiveCharacter());
		// On each team one fighter attacks and the other swaps.
		Assert.True(P(0).AttackEnabled && !P(0).SwapEnabled);
		Assert.True(P(2).SwapEnabled && !P(2).AttackEnabled);
		Assert.Equal(1, P(3).CurCell.yCoord);

		Board("", "BBBB");
		Play.Run("press Z");
		// A hit on player 2's team swaps roles on the hitter's team.
		Until(() => PF_Playfield.instance.LinePosition == 7, 3);
		Assert.Same(P(2), PF_GameplayManager.Teams[0].GetActiveCharacter());
		Assert.True(P(2).AttackEnabled && !P(2).SwapEnabled);
		Assert.True(P(0).SwapEnabled && !P(0).AttackEnabled);
		Assert.Same(P(1), PF_GameplayManager.Teams[1].GetActiveCharacter());

		Play.Run("wait 1");
		Board("", "BBBB");
		Play.Run("press Z", "wait 0.5");
		// Slot 0 now only swaps, so its Z press adds no attack.
		Assert.Equal(1, PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.ATTACK, 0));
		Play.Run("press X", "press UpArrow", "wait 0.2", "press X", "wait 0.1");
		Assert.Equal(PF_Block.BlockColor.BLUE, ColorAt(1, 2));
		// Slot 0's swap moves blue up to (1,2) and yellow down to (1,1).
		Assert.Equal(PF_Block.BlockColor.YELLOW, ColorAt(1, 1));

		// Slot 2 has no controller in the start: Mama's special and hype are commanded directly.
		foreach (PF_Cell c in PF_Playfield.LeftSideCells) if (c.block != null) c.block.SetColor(P(2).Specials[0].color, false);
		Play.Run("wait 0.1");
		P(2).AttackCommand();
		Play.Run("wait 0.3");
		// Mama's special stops player 2's active fighter from acting while player 1's team can.
		Assert.True(!P(1).CanAct() && P(0).CanAct());
		// The meter is filled directly so hype can be commanded.
		P(2).SetSuper(1f);
		Play.Run("wait 1");
		P(2).HypeCommand();
		Until(() => P(2).IsHype, 2);
		Assert.Equal(PF_UI.instance.superActiveColor, PF_UI.instance.playerHuds[0].superMeterFill.color);
		Play.NoExceptions();
	}

	[Fact]
	public void XPAfterAMatchIsSavedAndALevelReachedUnlocksAPalette()
	{
		StartVersus(true);
		// XP is set just before the hit so the gain can be measured from 240.
		PlayerPrefs.SetInt("XP", 240);
		HitPlayer2();
		Until(() => Play.Show().Contains("XP EARNED"), 3);
		int gained = PF_UnlockManager.GetXP() - 240;
		Assert.True(gained > 20, "gained " + gained);
		Assert.Contains("+" + gained + " XP EARNED", Play.Show());
		// The new total reaches level 1, which unlocks the palette named in the message.
		Assert.Equal(1, PF_UnlockManager.GetLevel());
		PF_CharacterPalette unlocked = PF_UnlockManager.GetLastUnlockedPalette();
		Until(() => Play.Show().Contains("NEW SKIN UNLOCKED!"), 3);
		Assert.Contains("NEW SKIN UNLOCKED! / " + unlocked.displayName, Play.Show());
		Play.NoExceptions();
	}
}
