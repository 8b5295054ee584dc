/*
 * Checks the core Versus and Endless rules one at a time. Each test builds a match with
 * VersusTests.Match, paints a known board with VersusTests.Board, drives the fighters with key
 * presses and then reads the line position, stats, waves, teams and mode fields. Mode and Line
 * read the current gameplay singletons. Attack paints a blue group under player 1 and waits until
 * no wave is left, and Mercy waits until neither team is in its mercy state, so a following attack
 * is not cut short by it. Many tests call Player2ToRow1 first so that player 1's waves meet player
 * 2 on row 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static VersusTests;

public class RuleTests
{
	/// <summary>
	/// Casts the running mode; tests that use this property play a mode built on
	/// PF_GameModeStandard.
	/// </summary>
	static PF_GameModeStandard Mode { get { return (PF_GameModeStandard)PF_GameplayManager.Mode; } }
	static int Line { get { return PF_Playfield.instance.LinePosition; } }

	/// <summary>
	/// Reads an integer stat for one team, 0 for player 1's side and 1 for player 2's.
	/// </summary>
	static int Stat(PF_StatsManager.StatKey key, int team)
	{
		return PF_StatsManager.GetStat<int>(key, team);
	}

	static bool NoWaves()
	{
		return P(0).CurWaves.Count == 0 && P(1).CurWaves.Count == 0;
	}

	/// <summary>Player 1 attacks the blue group under them (row 1 unless given) and waits until every wave is gone.</summary>
	static void Attack(params string[] rows)
	{
		// With no rows given, row 0 keeps the filler and row 1 gets blue at x 0 to 2, under player
		// 1's start.
		Board(rows.Length == 0 ? new[] { "", "BBB" } : rows);
		Play.Run("press Z", "wait 0.2");
		// Waiting for both wave lists to empty makes sure hits, crashes and barriers have happened
		// before the caller checks them.
		Until(NoWaves, 4);
	}

	/// <summary>Waits out the second of mercy after a hit.</summary>
	static void Mercy()
	{
		// Both teams are checked, so it does not matter which one was hit last.
		Until(() => !PF_GameplayManager.Teams[0].InMercyState() && !PF_GameplayManager.Teams[1].InMercyState(), 2);
	}

	[Fact]
	public void BlocksFallIntoEmptyCellsAndAnAttackTakesTheSameColourGroupOfMinimumSize()
	{
		Match("Versus", 2);
		// A blue pair is smaller than the minimum group, so Z sends nothing, the attack stat stays
		// 0 and (0,1) stays blue.
		Board("", "BB");
		Play.Run("press Z", "wait 0.5");
		Assert.Equal(0, Stat(PF_StatsManager.StatKey.ATTACK, 0));
		Assert.Equal(PF_Block.BlockColor.BLUE, ColorAt(0, 1));

		// Row 1 reads blue x 0 to 2, green x 3, blue x 4 to 6. With the line at 6, (4,1) and (5,1)
		// make a group of 2 and (6,1), across the line, a group of 1.
		Board("", "BBBGBBB");
		Play.Run("wait 0.05");
		Assert.Equal(3, PF_Playfield.instance.GetCell(1, 1).block.GroupSize);
		Assert.Equal(2, PF_Playfield.instance.GetCell(5, 1).block.GroupSize);
		Assert.Equal(1, PF_Playfield.instance.GetCell(6, 1).block.GroupSize);
		// The colours above (1,1) are kept to check the blocks fall one cell after the attack
		// empties it.
		PF_Block.BlockColor above = ColorAt(1, 2), twoAbove = ColorAt(1, 3);
		Play.Run("press Z", "wait 0.2");
		// Only the group of three is sent; the pair at x 4 and 5 stays blue.
		Assert.Equal(3, Stat(PF_StatsManager.StatKey.WAVE_BLOCKS_SENT, 0));
		Assert.Null(PF_Playfield.instance.GetCell(1, 1).block);
		Play.Run("wait 1");
		Assert.Equal(above, ColorAt(1, 1));
		Assert.Equal(twoAbove, ColorAt(1, 2));
		Assert.All(new[] { 4, 5, 6 }, x => Assert.Equal(PF_Block.BlockColor.BLUE, ColorAt(x, 1)));
		// After a second every open cell is filled again and nothing is still falling.
		Assert.All(PF_Playfield.instance.AvailableCells, c => Assert.True(c.block != null && !c.block.CurrentlyFalling()));
		Assert.Equal(3, WildAfterAnAttackWithWildChanceOne());
		Play.NoExceptions();
	}

	/// <summary>Player 1's side spawns every block wild; attacks the blue three and counts the wild blocks on the left.</summary>
	static int WildAfterAnAttackWithWildChanceOne()
	{
		// With a wild chance of 1 every block spawned on player 1's side is wild, so the count
		// equals the blocks replaced after taking the blue three: 3.
		P(0).WildChance = 1f;
		Board("", "BBB");
		Play.Run("press Z", "wait 1");
		// Counts wild blocks on the left side only.
		return PF_Playfield.LeftSideCells.Count(c => c.block != null && c.block.Wild);
	}

	[Fact]
	public void EndlessSpawnsWildBlocksAtTheWildChance()
	{
		Match("Endless", 1);
		// Endless uses the same wild-chance rule as Versus.
		Assert.Equal(3, WildAfterAnAttackWithWildChanceOne());
		Play.NoExceptions();
	}

	[Fact]
	public void WavesMoveAtTheSpeedsTheWaveFieldsGiveForTheGroupHeight()
	{
		Match("Versus", 2);
		// The speeds come from player 1's wave prefab.
		PF_Wave prefab = P(0).GetWavePrefab().GetComponent<PF_Wave>();
		Board("", "BBB");
		Play.Run("press Z", "wait 0.2");
		PF_Wave wave = P(0).CurWaves[0];
		// A group one row high sends waves at the prefab's top speed, checked to 3 decimal places.
		Assert.All(P(0).CurWaves, w => Assert.Equal(prefab.maxMovementSpeed, w.curMovementSpeed, 3));
		float x = wave.transform.position.x;
		Play.Run("wait 0.5");
		// After 0.5 s the wave has moved top speed × 0.5 along x, checked to one decimal place.
		Assert.Equal(prefab.maxMovementSpeed * 0.5f, wave.transform.position.x - x, 1);
		Until(NoWaves, 4);

		// The test depends on the slowest speed being reached at a group height of 6.
		Assert.Equal(6, prefab.minSpeedSize);
		// One blue column at x 1, rows 0 to 5, gives a group six high: six waves, each at the
		// slowest speed.
		Board(".B", ".B", ".B", ".B", ".B", ".B");
		Play.Run("press Z", "wait 0.2");
		Assert.Equal(6, P(0).CurWaves.Count);
		Assert.All(P(0).CurWaves, w => Assert.Equal(prefab.minMovementSpeed, w.curMovementSpeed, 3));
		Play.NoExceptions();
	}

	[Fact]
	public void OpposingWavesCrashAndAParryInTheWindowTakesNoHit()
	{
		Match("Versus", 2);
		Player2ToRow1();
		// Blue at x 0 to 2 for player 1 and x 9 to 11 for player 2, both on row 1, so the waves
		// meet head on.
		Board("", "BBB......BBB");
		// Both attacks fire on the same press step.
		Play.Run("press Z+pad.Attack", "wait 0.2");
		Until(NoWaves, 3);
		Assert.True(PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.WAVES_CRASHED) >= 2);
		Assert.Equal(6, Line);
		// Neither side scores, so the line stays at 6.
		Assert.Equal(0, Stat(PF_StatsManager.StatKey.HITS_SCORED, 0) + Stat(PF_StatsManager.StatKey.HITS_SCORED, 1));

		float meter = P(1).SuperMeter;
		// A three-high column at x 1 starts three waves; the one on row 1 is the wave player 2
		// parries.
		Board(".B", ".B", ".B");
		Play.Run("press Z");
		// Parry is pressed only when that wave is within 2.2 units of player 2 along x.
		Until(() => P(0).CurWaves.Any(w => w.yCoord == 1 && w.transform.position.x > P(1).transform.position.x - 2.2f), 3);
		Play.Run("press pad.Attack");
		Until(NoWaves, 3);
		Assert.Equal(6, Line);
		// A parry leaves the line alone and adds exactly meterPerParry to player 2's meter.
		Assert.Equal(meter + P(1).meterPerParry, P(1).SuperMeter, 3);

		// Luchador's special, a wave of negative power, passes the waves it meets and hits.
		Board("", "RRRRRR...BBB");
		Play.Run("wait 0.1", "press Z+pad.Attack", "wait 0.2");
		Until(NoWaves, 3);
		// The special passes the waves it meets and hits player 2, moving the line to 7.
		Assert.Equal(7, Line);
		Play.NoExceptions();
	}

	[Fact]
	public void WavesThatMissBuildBarriersThatGrowUpToTheirMaximumAndShrink()
	{
		Match("Versus", 2);
		// Four blues reach the right edge as a barrier: the edge cell grows to the maximum height
		// and the next cell in gets one layer, four layers in all.
		Attack("", "BBBB");
		PF_Barrier wall = PF_Playfield.instance.GetCell(11, 1).CurBarrier;
		Assert.Equal(P(0).MaxBarrierHeight, wall.Height);
		Assert.Equal(1, PF_Playfield.instance.GetCell(10, 1).CurBarrier.Height);
		Assert.Equal(4, Stat(PF_StatsManager.StatKey.BARRIER_LAYERS_FORMED, 0));
		// A barrier cell cannot be walked on by player 2.
		Assert.False(P(1).CanWalkOnCell(PF_Playfield.instance.GetCell(10, 1)));
		Assert.Contains("#3", Play.Show());
		// Over time the barriers shrink until one of height 2 is left.
		Until(() => PF_Playfield.instance.AllBarriers.Count == 1 && PF_Playfield.instance.AllBarriers[0].Height == 2, 3);
		Play.NoExceptions();
	}

	[Fact]
	public void InvertedHitsShiftTheLineTheOtherWayAndStillWinForTheHitter()
	{
		// The rules callback runs after the hand-over, so these values replace the defaults the
		// match would load.
		Match("Versus", 2, () => { GameManager.Inverted = true; GameManager.TransferData["HitsToWin"] = 2; });
		Player2ToRow1();
		// Four steps right take player 1 from x 1 to x 5, onto the blue group painted next.
		Play.Run("press RightArrow", "wait 0.2", "press RightArrow", "wait 0.2", "press RightArrow", "wait 0.2", "press RightArrow", "wait 0.2");
		Assert.Equal(5, P(0).CurCell.xCoord);
		// In inverted play a hit moves the line toward the hitter, from 6 to 5, and pushes player
		// 1 back left of it.
		Attack("", "..BBBB");
		Assert.Equal(5, Line);
		Assert.True(P(0).CurCell.xCoord < 5);
		Assert.True(PF_GameplayManager.Teams[1].InDanger);
		Mercy();
		// The second hit moves the line to 4 and, with two hits to win, gives player 1 the round.
		Attack("", "BBBBB");
		Assert.Equal(4, Line);
		Assert.Contains("VICTORY, hype", Play.Show().Split('\n').First(l => l.StartsWith("P1 ")));
		Assert.Equal(PF_Character.State.DEFEAT, P(1).curState);
		Play.NoExceptions();
	}

	[Fact]
	public void TimeUpGivesTheRoundToTheBiggerSideOrSuddenDeathToTheHitter()
	{
		// A 3 s round and a handicap shield on the left side.
		Match("Versus", 2, () => { GameManager.TransferData["RoundTimeLimit"] = 3; GameManager.PlayerHandicapLeft = 1; });
		Player2ToRow1();
		Attack();
		// Player 1's hit moves the line to 7, so player 1 has the bigger side when time runs out
		// and player 2 loses.
		Assert.Equal(7, Line);
		Until(() => PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING, 2);
		Assert.Equal(PF_Character.State.DEFEAT, P(1).curState);
		Until(() => Play.Show().Contains("[PF_EndGameMenu] [CONTINUE]"), 4);
		Assert.Contains("Time!!", Play.Show());

		// Continuing starts sudden death; the state must be back to PLAYING once its banner shows.
		Play.Run("press Return");
		Until(() => PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING, 6);
		Until(() => Play.Show().Contains("SUDDEN DEATH"), 4);
		Assert.Equal(PF_GameplayManager.GameState.PLAYING, PF_GameplayManager.State);
		// Player 1's shield holds the line at the start; player 2 scored, so takes the round.
		Player2ToRow1();
		// Blue at x 9 to 11 on row 1 is player 2's group; player 2 is on that row.
		Board("", ".........BBB");
		Play.Run("press pad.Attack", "wait 0.2");
		Until(NoWaves, 3);
		// The line stays at 6.
		Assert.Equal(6, Line);
		Assert.Equal(PF_Character.State.VICTORY, P(1).curState);
		Assert.Equal(PF_Character.State.DEFEAT, P(0).curState);
		Play.NoExceptions();
	}

	[Fact]
	public void InvertedTimeUpGivesTheRoundToTheHitter()
	{
		Match("Versus", 2, () => { GameManager.Inverted = true; GameManager.TransferData["RoundTimeLimit"] = 3; });
		Player2ToRow1();
		Attack();
		// In inverted play player 1's hit moves the line to 5, yet time up gives player 1 the
		// round.
		Assert.Equal(5, Line);
		Until(() => PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING, 2);
		Assert.Equal(PF_Character.State.VICTORY, P(0).curState);
		Assert.Equal(PF_Character.State.DEFEAT, P(1).curState);
		Play.NoExceptions();
	}

	[Fact]
	public void LeavingTheDangerZoneGivesASecondWindThatShieldsFromHits()
	{
		Match("Versus", 2);
		Player2ToRow1();
		Attack();
		Mercy();
		Attack();
		// Two hits put the line at 8 and player 2's team in the danger zone.
		Assert.Equal(8, Line);
		Assert.True(PF_GameplayManager.Teams[1].InDanger);
		Mercy();

		// Player 2 hits back from x 9 to 11 on row 1, moving the line from 8 to 7 and out of
		// danger.
		Board("", ".........BBB");
		Play.Run("press pad.Attack", "wait 0.2");
		Until(NoWaves, 3);
		Assert.Equal(7, Line);
		PF_Team team = PF_GameplayManager.Teams[1];
		Assert.False(team.InDanger);
		// The second-wind timer lies within the mode's bounds, the lower one less one.
		Assert.InRange(team.SecondWindTimer, Mode.minSecondWindTime - 1, Mode.maxSecondWindTime);
		Assert.True(PF_StatsManager.GetStat<float>(PF_StatsManager.StatKey.TIME_IN_DANGERZONE, 1) > 0);
		Mercy();
		// While second wind lasts, player 1's hit leaves the line at 7.
		Attack();
		Assert.Equal(7, Line);
		Play.NoExceptions();
	}

	[Fact]
	public void EndlessLeavesTheDangerZoneWhenThePlayerHitsTheLineBack()
	{
		Match("Endless", 1);
		PF_Team team = PF_GameplayManager.Teams[0];
		// Endless reaches the danger zone for team 0 within 30 s without any input.
		Until(() => team.InDanger, 30);
		Assert.Contains("DANGER", Play.Show());
		Until(() => P(0).curState == PF_Character.State.STANDING && P(1).curState == PF_Character.State.STANDING, 5);
		// Player 1 moves to player 2's row so the attack runs along it.
		int row = P(1).CurCell.yCoord;
		int y = P(0).CurCell.yCoord;
		ModeTests.MoveTo(row > y ? "UpArrow" : "DownArrow", Mathf.Abs(row - y));
		// Empty strings keep the filler on the rows below, so the blue three sits on that row.
		Board(Enumerable.Repeat("", row).Concat(new[] { "BBB" }).ToArray());
		Play.Run("press Z");
		Until(() => Line == 5, 3);
		Assert.False(team.InDanger);
		// Leaving danger resets the team's danger time to 0 while the stat keeps the time spent.
		Assert.Equal(0f, team.DangerTime);
		Assert.True(PF_StatsManager.GetStat<float>(PF_StatsManager.StatKey.TIME_IN_DANGERZONE, 0) > 0);
		Assert.DoesNotContain("DANGER", Play.Show());
		Play.NoExceptions();
	}

	[Fact]
	public void AHandicapShieldTakesTheFirstHitInsteadOfTheLine()
	{
		Match("Versus", 2, () => GameManager.PlayerHandicapRight = 1);
		// Only the right side has a shield; its first entry sits at line position 7.
		Assert.Null(Mode.handicapShields[0, 0]);
		PF_HandicapShield shield = Mode.handicapShields[1, 0];
		Assert.Equal(7, shield.Position);
		Player2ToRow1();
		Attack();
		// The first hit takes the shield's HP to 0 and still counts as a hit, but the line stays
		// at 6.
		Assert.Equal(6, Line);
		Assert.Equal(0, shield.HP);
		Assert.Equal(1, Stat(PF_StatsManager.StatKey.HITS_SCORED, 0));
		Mercy();
		Attack();
		// With the shield gone the next hit moves the line to 7.
		Assert.Equal(7, Line);
		Play.NoExceptions();
	}

	[Fact]
	public void SpeedLevelsStartAtTheRuleAndRiseWithHitsUpToTheMaximum()
	{
		// Two matches in a row: the speed level starts at the rule's value, 10 here and 1 in the
		// next.
		Match("Versus", 2, () => { GameManager.TransferData["StartingSpeed"] = 10; GameManager.TransferData["MaxSpeed"] = 12; });
		Assert.Equal(10, Mode.CurLevel);
		Match("Versus", 2, () => { GameManager.TransferData["StartingSpeed"] = 1; GameManager.TransferData["MaxSpeed"] = 2; });
		Assert.Equal(1, Mode.CurLevel);
		// The speed factor is 1 plus one step per level: 1 + s at level 1.
		Assert.Equal(1f + Mode.speedModPerLevel, P(0).SpeedMod, 4);
		// Matching time per hit to time per level makes one hit raise the level by exactly one.
		Mode.timePerHit = Mode.timePerSpeedLevel;
		Player2ToRow1();
		Attack();
		Assert.Equal(2, Mode.CurLevel);
		// Level 2 gives 1 + 2s, and it applies to player 2 as well.
		Assert.Equal(1f + 2 * Mode.speedModPerLevel, P(1).SpeedMod, 4);
		Assert.Contains("speed level 2", Play.Show());
		Mercy();
		Attack();
		// MaxSpeed is 2, so a second hit leaves the level at 2.
		Assert.Equal(2, Mode.CurLevel);
		Play.NoExceptions();
	}

	[Fact]
	public void AFullMeterStartsHypeWhichDropsBlocksAtOnceAndRunsOut()
	{
		Match("Versus", 2);
		// A six-by-six blue block sends one big attack, enough to fill player 1's meter.
		Board("BBBBBB", "BBBBBB", "BBBBBB", "BBBBBB", "BBBBBB", "BBBBBB");
		Play.Run("press Z", "wait 0.2");
		Assert.True(P(0).SuperReady);
		Assert.Contains("READY", Play.Show());
		// Shortening hype to 3 s lets the test see it end within its waits.
		P(0).superDuration = 3f;
		Until(() => P(0).curState == PF_Character.State.STANDING, 1);
		float wide = Camera.main.fieldOfView;
		Play.Run("press V");
		// The camera zoom is checked on the frame of the press, before hype becomes active.
		Assert.True(Camera.main.fieldOfView < wide, "the hype zoom starts at once");
		Until(() => P(0).IsHype, 1);
		Assert.Equal(1, Stat(PF_StatsManager.StatKey.HYPE_ACTIVATED, 0));
		Until(() => P(0).curState == PF_Character.State.STANDING, 1);
		Board("", "BBB");
		Play.Run("press Z");
		// Waits until the taken blocks start to go, then 0.3 s more.
		Until(() => PF_Playfield.instance.GetCell(1, 1).block == null || PF_Playfield.instance.GetCell(1, 1).block.isFalling, 1);
		Play.Run("wait 0.3");
		Assert.True(P(0).IsHype);
		// During hype the left side is refilled and nothing is still falling after that short
		// wait.
		Assert.All(PF_Playfield.LeftSideCells, c => Assert.True(c.block != null && !c.block.CurrentlyFalling()));
		// Using hype empties the meter.
		Assert.Equal(0f, P(0).SuperMeter);
		Until(() => !P(0).IsHype, 3);
		Play.NoExceptions();
	}

	[Fact]
	public void EachPlayersStatsShowOnTheirEndOfGamePanelAndTheBestScoreIsKept()
	{
		Match("Versus", 2, () => { GameManager.TransferData["PointsToWin"] = 1; GameManager.TransferData["HitsToWin"] = 1; });
		// Player 1 gets blue at x 0 to 2 on row 1; player 2, still at spawn, gets blue at x 8 to
		// 11 on row 4.
		Board("", "BBB", "", "", "........BBBB");
		// Player 2's four-block attack runs first, then player 2 walks to row 1 and player 1's hit
		// ends the match.
		Play.Run("press pad.Attack", "wait 0.3");
		Player2ToRow1();
		Play.Run("press Z");
		Until(() => Play.Show().Contains("REMATCH"), 9);
		string stats = Play.Show();
		Assert.Contains("Rounds Played: 1", stats);
		Assert.Contains("[HAWK JUSTICE] / Hits Scored: 1 / Attacks: 1 / Special Attacks: 0 / Hype Activated: 0 / Swaps: 0 / Blocks Sent: 3", stats);
		Assert.Contains("[HAWK JUSTICE] / Hits Scored: 0 / Attacks: 1 / Special Attacks: 0 / Hype Activated: 0 / Swaps: 0 / Blocks Sent: 4", stats);
		Assert.Contains("Biggest Wave: 4", stats);

		// UpdateHighScore returns true only for a higher score: 100 is kept, 50 is refused and 150
		// replaces it.
		Assert.True(PF_StatsManager.UpdateHighScore(P(0), "ENDLESS", 100));
		Assert.False(PF_StatsManager.UpdateHighScore(P(0), "ENDLESS", 50));
		Assert.Equal(100, PlayerPrefs.GetInt("HighScoreENDLESS"));
		Assert.True(PF_StatsManager.UpdateHighScore(P(0), "ENDLESS", 150));
		Play.NoExceptions();
	}

	[Fact]
	public void ThePoolHandsAReturnedObjectOutAgain()
	{
		Play.Start();
		// Starts the demo only to get a gameplay manager and its effect prefabs.
		GameManager.StartDemo(true);
		Play.Run("wait 0.1");
		GameObject prefab = PF_GameplayManager.instance.parryEffect;
		GameObject first = Factory.Instantiate(prefab);
		// Destroy through the factory deactivates the object instead of removing it.
		Factory.Destroy(first);
		Assert.False(first.activeSelf);
		// The next request hands back the same object, active again.
		Assert.Same(first, Factory.Instantiate(prefab));
		Assert.True(first.activeSelf);
		// While the first is in use, another request needs a new object.
		Assert.NotSame(first, Factory.Instantiate(prefab));
		Play.NoExceptions();
	}
}
