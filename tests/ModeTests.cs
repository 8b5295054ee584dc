/*
 * Drives whole game modes through the simulated host. Helpers hand the mode and fighters over,
 * load the gameplay scene, poll the game state in quarter-second steps and recolour the board so
 * that only a chosen row holds an attackable group. Each test presses keys through Play.Run, reads
 * the scene dump from Play.Show and checks scores, saved high scores, menu text or network state.
 * The stage theories run each gimmick on and off through the same Versus helper and compare the
 * result with the flag, so the effect must appear only in the on case. Each test ends with
 * Play.NoExceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ModeTests
{
	/// <summary>Hands the mode and fighters over (Play.HandOver) and loads gameplay.</summary>
	static void HandOver(string mode, params PF_Character.CharacterType[] fighters)
	{
		// The hand-over comes before the scene load, so the mode and fighters are in place when
		// the gameplay scene starts.
		Play.HandOver(mode, fighters);
		HostLoop.LoadScene("PF_Gameplay");
	}

	/// <summary>A Versus match between two idle humans (keyboard and pad) at speed level 2 on a stage, past the countdown.</summary>
	static void Versus(PF_Environment.EnvironmentType stage, bool gimmick, System.Action beforePlay = null)
	{
		// Play.Start comes first and the transfer data is filled before HandOver loads the scene;
		// the stage, gimmick flag and starting speed reach the match only this way.
		Play.Start();
		GameManager.TransferData["SelectedStage"] = (int)stage;
		GameManager.TransferData["Gimmick"] = gimmick;
		GameManager.TransferData["StartingSpeed"] = 2;
		HandOver("Versus", PF_Character.CharacterType.PSYCHIC, PF_Character.CharacterType.PSYCHIC);
		// The short wait lets the scene come up, so beforePlay can find scene objects and change
		// them before the countdown ends.
		Play.Run("wait 0.1");
		if (beforePlay != null) beforePlay();
		UntilState(PF_GameplayManager.GameState.PLAYING, 6f);
	}

	static void UntilState(PF_GameplayManager.GameState state, float seconds)
	{
		// Polls in 0.25 s game steps and stops early once the state matches; for 6 seconds that is
		// at most 24 waits.
		for (float t = 0; t < seconds && PF_GameplayManager.State != state; t += 0.25f) Play.Run("wait 0.25");
		// The scene dump becomes the failure message, so a timeout shows where the game stopped.
		Assert.True(PF_GameplayManager.State == state, Play.Show());
	}

	/// <summary>
	/// Colours the board so that no two neighbours match, except row on the left of the line, which
	/// is all red (none for -1).
	/// </summary>
	static void PaintRedRow(int row)
	{
		// Four colours indexed by (x + y) % 4: cells side by side or one above the other differ by
		// one in x + y, so they never share a colour and no group forms outside the red row.
		PF_Block.BlockColor[] others = { PF_Block.BlockColor.GREEN, PF_Block.BlockColor.BLUE, PF_Block.BlockColor.YELLOW, PF_Block.BlockColor.PURPLE };
		PF_Playfield field = PF_Playfield.instance;
		foreach (PF_Cell c in field.Cells)
		{
			if (c.block == null) continue;
			// Only cells left of the line turn red, so the red group lies on player 1's side; with
			// -1 no cell qualifies and the board has no group at all.
			bool red = c.yCoord == row && c.xCoord < field.LinePosition;
			// Example: cell (3,2) gives (3 + 2) % 4 = 1, so it is painted BLUE.
			c.block.SetColor(red ? PF_Block.BlockColor.RED : others[(c.xCoord + c.yCoord) % 4], false);
		}
	}

	static string FarRightColors()
	{
		// Builds a fingerprint of columns 8 and up, one letter per cell in Cells order and "." for
		// an empty cell; GREEN gives "G". Comparing two fingerprints shows whether that part of
		// the board changed.
		return string.Concat(PF_Playfield.instance.Cells.Where(c => c.xCoord >= 8).Select(c => c.block == null ? "." : c.block.blockColor.ToString()[0].ToString()));
	}

	internal static void MoveTo(string key, int times)
	{
		// Each step presses once and waits 0.3 s so the fighter finishes a move before the next
		// press.
		for (int i = 0; i < times; i++) Play.Run("press " + key, "wait 0.3");
	}

	static int Score()
	{
		// Reads the score from the on-screen label; int.Parse throws if the label does not hold a
		// whole number.
		return int.Parse(Object.FindObjectOfType<PF_ScoreDisplay>().scoreLabel.text);
	}

	[Fact]
	public void EndlessScoresEndsAndSavesANewHighScore()
	{
		Play.Start();
		HandOver("Endless", PF_Character.CharacterType.PSYCHIC);
		UntilState(PF_GameplayManager.GameState.PLAYING, 6f);
		((PF_GameModeSurvival)PF_GameplayManager.Mode).hitsToWin = 2;
		Assert.Equal(0, Score());
		// No attack is pressed, so a score above zero after 4.5 s has to come from the mode
		// itself.
		Play.Run("wait 4.5");
		Assert.True(Score() > 0, Play.Show());
		UntilState(PF_GameplayManager.GameState.POSTGAME, 40f);
		// The new best is read from PlayerPrefs under the mode key and must also appear in the
		// results text.
		int best = PlayerPrefs.GetInt("HighScoreENDLESS");
		Assert.True(best >= 100, Play.Show());
		Assert.Contains("NEW HIGH SCORE!! / " + best, Play.Show());
		Play.NoExceptions();
	}

	[Fact]
	public void TargetsScoresAHitTargetSavesANewHighScoreAndShowsTheGameTimeWhenTimeRunsOut()
	{
		Play.Start();
		HandOver("Targets", PF_Character.CharacterType.PSYCHIC);
		UntilState(PF_GameplayManager.GameState.PLAYING, 6f);
		// Each target hit shows its popup for 0.75 s, so looking every 0.25 s counts them all.
		System.Collections.Generic.HashSet<GameObject> hits = new System.Collections.Generic.HashSet<GameObject>();
		// Targets come in a random order: points within the first five sets.
		for (int i = 0; i < 60 && Score() == 0; i++)
		{
			// Only an active POINTS target counts; when none is up, the loop waits half a second
			// and looks again, up to 60 tries.
			PF_TargetWave target = Object.FindObjectsOfType<PF_TargetWave>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.type == PF_TargetWave.TargetType.POINTS);
			if (target == null)
			{
				Play.Run("wait 0.5");
				continue;
			}
			// Making the target's row the only group means the attack fires along that row; player
			// 1 is then walked vertically to it before Z is pressed.
			PaintRedRow(target.yCoord);
			int y = PF_GameplayManager.Players[0].CurCell.yCoord;
			MoveTo(target.yCoord > y ? "UpArrow" : "DownArrow", Mathf.Abs(target.yCoord - y));
			Play.Run("press Z");
			// 14 waits of 0.25 s cover 3.5 s after the attack; the HashSet keeps each popup object
			// once however many looks see it.
			for (int t = 0; t < 14; t++)
			{
				Play.Run("wait 0.25");
				hits.UnionWith(Object.FindObjectsOfType<TimedActivation>().Where(a => a.name.StartsWith("TargetHitPopup")).Select(a => a.gameObject));
			}
		}
		Assert.True(Score() >= 100, Play.Show());
		// 475 frames of 0.2 s are 95 s of game time, more than the 1:30 game time checked below,
		// so the clock runs out.
		for (int i = 0; i < 475; i++) HostLoop.RunFrame(0.2f);
		UntilState(PF_GameplayManager.GameState.POSTGAME, 5f);
		// Targets keeps its own high-score key; a fresh best must equal the final score.
		Assert.Equal(Score(), PlayerPrefs.GetInt("HighScoreTARGETS"));
		Assert.Contains("NEW HIGH SCORE!! / " + Score(), Play.Show());
		// The game-time line can appear after the postgame state starts, so it is awaited for up
		// to 8 s.
		VersusTests.Until(() => Play.Show().Contains("Game Time: 1:30"), 8);
		// The hits reported on the results screen must match the number of distinct hit popups
		// seen during play.
		Assert.NotEmpty(hits);
		Assert.Contains("Hits Scored: " + hits.Count, Play.Show());
		Play.NoExceptions();
	}

	[Fact]
	public void HowToPlayTutorialAdvancesItsLessonsAsThePlayerDoesWhatTheyAsk()
	{
		Play.Start();
		// Menu route to How to Play; the dump must then name the Tutorial mode and its
		// introduction.
		Play.Run("press DownArrow", "press Return", "wait 0.5", "press DownArrow", "press Return", "wait 2");
		Assert.Contains("mode Tutorial", Play.Show());
		Assert.Contains("Introduction", Play.Show());
		Play.Run("press Return", "wait 1", "press Return", "wait 1");
		Assert.Contains("Lesson 1: Movement", Play.Show());
		Play.Run("press Return", "wait 1");
		Assert.Contains("0/3", Play.Show());
		// Three steps up count as one of the three movement tasks, so "1/3" shows.
		MoveTo("UpArrow", 3);
		Assert.Contains("1/3", Play.Show());
		MoveTo("DownArrow", 3);
		MoveTo("RightArrow", 3);
		MoveTo("UpArrow", 3);
		// After all four directions the movement tip appears; the dump is the failure message.
		Assert.True(Play.Show().Contains(PF_Language.TUTORIAL_MOVEMENT_TIP), Play.Show());
		Play.Run("wait 3", "press Return", "wait 1");
		Assert.Contains("Lesson 2: Attacking", Play.Show());
		Play.NoExceptions();
	}

	[Fact]
	public void IdleMainMenuStartsAComputerOnlyDemoThatAPadButtonEnds()
	{
		Play.Start();
		// Presses pad.Info after 9 idle seconds; after 9 more the main menu is still up, and the
		// demo starts only in the two seconds that follow.
		Play.Run("wait 9", "press pad.Info", "wait 9");
		Assert.StartsWith("== PF_MainMenu", Play.Show());
		Play.Run("wait 2");
		string demo = Play.Show();
		Assert.StartsWith("== PF_Gameplay", demo);
		Assert.Contains("mode Versus", demo);
		// Both fighters in the demo are listed as computer players, one line each in the dump.
		Assert.Equal(2, demo.Split('\n').Count(l => l.Contains(", computer)")));
		Assert.Contains("DEMO - PRESS ANY KEY", demo);
		// Any pad button in the demo returns to the main menu.
		Play.Run("press pad.Submit", "wait 0.5");
		Assert.StartsWith("== PF_MainMenu", Play.Show());
		Play.NoExceptions();
	}

	[Fact]
	public void OnlineIsLockedAndBehindTheLockConnectsToARoomAndWaitsForASecondPlayer()
	{
		Play.Start();
		// Four steps down reach the ONLINE entry; choosing it keeps the play menu open and leaves
		// the selected mode unchanged.
		Play.Run("press Return", "wait 0.5", "press DownArrow 4");
		Assert.Contains("[ONLINE]", Play.Show());
		Play.Run("press Return", "wait 1");
		Assert.Contains("[PF_PlayMenu]", Play.Show());
		Assert.NotEqual("Online", GameManager.SelectedMode);

		// What the play menu's Online choice does once the lock lets it.
		PhotonNetwork.offlineMode = false;
		GameManager.SelectedMode = "Online";
		Object.FindObjectOfType<PF_PlayMenu>().Exit();
		PF_NetworkManager.Connect();
		Play.Run("wait 0.5");
		Assert.NotNull(PhotonNetwork.room);
		Assert.True(PhotonNetwork.isMasterClient);
		// This client made the room and is alone in it, so it is master client with a player count
		// of 1.
		Assert.Equal(1, PhotonNetwork.room.PlayerCount);
		Play.Run("press Return", "wait 0.5");
		string setup = Play.Show();
		Assert.Contains("[PF_GameSetupUI]", setup);
		// Player 1 picks a fighter while the second slot waits for someone to join.
		Assert.Contains("SetupPlayer1: SELECTING_CHARACTER", setup);
		Assert.Contains("SetupPlayer2: WAITING_TO_JOIN", setup);
		Play.NoExceptions();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CityGimmickShufflesTheBoardOnAHit(bool gimmick)
	{
		Versus(PF_Environment.EnvironmentType.CITY, gimmick);
		// Row 1 left of the line turns red, so player 1 attacks along row 1, where player 2
		// arrives after three steps down.
		PaintRedRow(1);
		// Records columns 8 and up on player 2's side before the hit.
		string before = FarRightColors();
		MoveTo("pad.Down", 3);
		Play.Run("press Z", "wait 2.5");
		// A line past 6 shows the attack hit player 2.
		Assert.True(PF_Playfield.instance.LinePosition > 6, Play.Show());
		// The right-side colours change only when the gimmick is on.
		Assert.Equal(gimmick, before != FarRightColors());
		Play.NoExceptions();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TrainingGimmickSlowsTheGameOnAHit(bool gimmick)
	{
		Versus(PF_Environment.EnvironmentType.TRAINING, gimmick);
		PaintRedRow(1);
		MoveTo("pad.Down", 3);
		Play.Run("press Z", "wait 2.5");
		Assert.True(PF_Playfield.instance.LinePosition > 6, Play.Show());
		// The match starts at speed level 2 (set by Versus); a hit with the gimmick on leaves it
		// at 1, without it at 2.
		Assert.Equal(gimmick ? 1 : 2, PF_GameplayManager.Mode.CurLevel);
		Play.NoExceptions();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ForestGimmickWindChangesWaveSpeed(bool gimmick)
	{
		Versus(PF_Environment.EnvironmentType.FOREST, gimmick, () =>
		{
			PF_EnvironmentForest forest = Object.FindObjectOfType<PF_EnvironmentForest>();
			// Setting both wind delays to 0.1 s before the countdown ends makes wind blow almost
			// at once.
			forest.windDelayMin = forest.windDelayMax = 0.1f;
		});
		PaintRedRow(1);
		Play.Run("wait 0.5", "press Z", "wait 0.2");
		PF_Character p1 = PF_GameplayManager.Players[0];
		float speed = PF_GameplayManager.WaveList.First(w => w.Owner == p1).curMovementSpeed;
		// Compares player 1's first wave with its normal attack speed for a one-high group; a gap
		// above 0.01 means wind changed it.
		Assert.Equal(gimmick, Mathf.Abs(speed - p1.AttackSpeed(1)) > 0.01f);
		Play.NoExceptions();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ParkGimmickBlockFiresAnAnimalWhenSteppedOn(bool gimmick)
	{
		Versus(PF_Environment.EnvironmentType.PARK, gimmick);
		// No row is red, so nothing can be attacked and any wave must come from the gimmick block.
		PaintRedRow(-1);
		// One step right puts player 1 on (2,1), the cell recoloured GIMMICK.
		PF_Playfield.instance.GetCell(2, 1).block.SetColor(PF_Block.BlockColor.GIMMICK, false);
		MoveTo("RightArrow", 1);
		// A wave whose name starts with DogWave exists only when the gimmick is on.
		Assert.Equal(gimmick, PF_GameplayManager.WaveList.Any(w => w.name.StartsWith("DogWave")));
		Play.NoExceptions();
	}
}
