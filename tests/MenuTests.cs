/*
 * Drives the menus with typed key commands, from the main menu through mode, fighter and stage
 * select into a match, and checks both what is shown and what is handed to gameplay. Each test
 * begins with Play.Start, so no state carries over between tests. The local Run wraps Play.Run and
 * then asserts that no exceptions were raised, so a failure points at the batch of commands that
 * caused it. ChooseMode, PickFighters and StartMatch are built on Run and are run in that order to
 * reach a match. Rule and RoundTime read shown text rather than game state.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Checked after every batch, so an exception raised inside the frame loop fails the step that
	/// caused it, not a later assert.
	/// </summary>
	internal static void Run(params string[] commands)
	{
		Play.Run(commands);
		Play.NoExceptions();
	}

	/// <summary>Main menu, Play, then the mode that many rows down the list.</summary>
	internal static void ChooseMode(int row)
	{
		Run("press Return", "wait 0.2");
		// The count is appended to the command, so row 3 sends "press DownArrow 3". Row 0 sends
		// nothing rather than a zero count.
		if (row > 0) Run("press DownArrow " + row);
		Run("press Return", "wait 0.3");
	}

	/// <summary>Both players join; player 1 takes the fighter four to the right, player 2 the Ninja.</summary>
	internal static void PickFighters()
	{
		// The keyboard joins with Return and the pad with pad.Submit; each moves its cursor and
		// confirms. The later asserts show this lands on Luchador and Ninja.
		Run("press Return", "press pad.Submit", "press RightArrow 4", "press pad.Down", "press pad.Right 3",
			"press Return", "press pad.Submit", "wait 0.2");
	}

	/// <summary>From everyone ready: start, the stage keys, pick the stage, then the countdown.</summary>
	internal static void StartMatch(params string[] stageKeys)
	{
		Run("press Return", "wait 0.5");
		Run(stageKeys);
		// The 6 s wait covers stage loading and the countdown before the state must read PLAYING.
		Run("press Return", "wait 6");
		Assert.Equal(PF_GameplayManager.GameState.PLAYING, PF_GameplayManager.State);
	}

	static string Rule(PF_GameModeOptionsUI.MenuOptions row)
	{
		// Indexes the display list by the enum's numeric value, so the enum order must match the
		// list order.
		return PF_GameModeOptionsUI.instance.optionValueDisplay[(int)row].valueText.text;
	}

	static int RoundTime()
	{
		// int.Parse throws if the label holds anything but a whole number.
		return int.Parse(PF_UI.instance.roundTimeLabel.text);
	}

	[Fact]
	public void MainMenuMovesWrapsAndExitQuits()
	{
		Play.Start();
		Run("press DownArrow");
		Assert.Contains("selected: HOW TO PLAY", Play.Show());
		// From HOW TO PLAY, two steps up reach EXIT, so moving up past the first row wraps to the
		// last.
		Run("press UpArrow 2");
		Assert.Contains("selected: EXIT", Play.Show());
		Run("press Return");
		Assert.True(Application.quitRequested);
		// Choosing EXIT both asks the application to quit and ends the program loop.
		Assert.True(Program.Finished);
	}

	[Fact]
	public void DemoLockRefusesLockedModeAndFighter()
	{
		Play.Start();
		Run("press Return", "wait 0.2", "press DownArrow");
		Assert.Contains("Not available in the demo!", Play.Show());
		// Confirming the locked mode changes nothing: the play menu stays open, setup does not
		// open and no mode is stored.
		Run("press Return", "wait 0.2");
		Assert.True(PF_PlayMenu.instance.gameObject.activeSelf);
		Assert.False(PF_GameSetupUI.instance.gameObject.activeSelf);
		Assert.Null(GameManager.SelectedMode);

		Run("press UpArrow", "press Return", "wait 0.3", "press Return", "wait 0.2");
		Assert.Equal("Versus", GameManager.SelectedMode);
		Assert.Contains("P1Cursor on Chameleon (locked)", Play.Show());
		// Confirming a locked fighter leaves the slot still selecting.
		Run("press Return", "wait 0.2");
		Assert.Equal(PF_GameSetupPlayer.State.SELECTING_CHARACTER, PF_GameSetupUI.instance.setupPlayers[0].CurrentState);
		Assert.Contains("This character isn't available in this demo!", Play.Show());
	}

	[Fact]
	public void CharacterSelectHandsFightersPalettesAndControllersToStageSelect()
	{
		Play.Start();
		ChooseMode(0);
		PF_GameSetupPlayer[] slots = PF_GameSetupUI.instance.setupPlayers;
		// Escape right after joining returns the slot to waiting.
		Run("press Return", "press Escape", "wait 0.2");
		Assert.Equal(PF_GameSetupPlayer.State.WAITING_TO_JOIN, slots[0].CurrentState);

		Run("press Return", "press pad.Submit", "press RightArrow 4", "press Tab", "press pad.Down", "press pad.Right 3");
		// After one Tab the cursor text names the palette, HAWK JUSTICE here; Palette0 is later 1.
		Assert.Contains("P1Cursor on HAWK JUSTICE", Play.Show());
		Assert.Contains("P2Cursor on Ninja", Play.Show());
		Run("press Return", "wait 0.2");
		Assert.Equal(PF_GameSetupPlayer.State.READY, slots[0].CurrentState);
		// Escape from READY steps back one state only, to selecting, not out of the slot.
		Run("press Escape", "wait 0.2");
		Assert.Equal(PF_GameSetupPlayer.State.SELECTING_CHARACTER, slots[0].CurrentState);
		Run("press Return", "press pad.Submit", "wait 0.2", "press Return", "wait 0.3");

		Assert.True(PF_StageSelectUI.instance.gameObject.activeSelf);
		Assert.False(PF_GameSetupUI.instance.gameObject.activeSelf);
		var data = GameManager.TransferData;
		// Assert.Same checks that the stored object is the same fighter object, not an equal copy.
		Assert.Same(Fighters.Get(PF_Character.CharacterType.LUCHADOR), data["CharacterSelection0"]);
		Assert.Same(Fighters.Get(PF_Character.CharacterType.NINJA), data["CharacterSelection1"]);
		// The menu stores the palette each player chose, so P1's single Tab gives 1 and the pad,
		// which never swapped, keeps 0.
		Assert.Equal(1, data["Palette0"]);
		Assert.Equal(0, data["Palette1"]);
		Assert.Equal(0, data["ControllerAssignment0"]);
		Assert.Equal(1, data["ControllerAssignment1"]);
	}

	[Fact]
	public void SwapPaletteStepsOnlyThroughThePalettesTheLevelHasUnlocked()
	{
		Play.Start();
		ChooseMode(0);
		Run("press Return", "press RightArrow 4", "press Tab 2");
		Assert.Contains("Player1Panel palette: Classic", Play.Show());
		// The same two Tabs land on a different palette once XP is raised to level 4. The unlocked
		// palettes are therefore read when cycling, not when the panel opened.
		PlayerPrefs.SetInt("XP", PF_UnlockManager.GetXPForLevel(4));
		Run("press Tab 2");
		Assert.Contains("Player1Panel palette: Oro", Play.Show());
	}

	[Fact]
	public void InfoSwitchesACompactPanelBetweenPortraitAndDetails()
	{
		Play.Start();
		Run("press Return", "wait 0.2");
		// Doubles is behind the demo lock: entered as its menu option does.
		PhotonNetwork.offlineMode = true;
		GameManager.SelectedMode = "Doubles";
		PF_PlayMenu.instance.Exit();
		PF_GameSetupUI.instance.Enter();
		// The short wait lets the entered setup screen take input before the keyboard joins.
		Run("wait 0.1", "press Return", "press RightArrow 4");
		PF_CharacterSelectPanel panel = PF_GameSetupUI.instance.characterPanels[0];
		Assert.True(panel.portraitGroup.activeSelf);
		Run("press I");
		Assert.True(panel.infoGroup.activeSelf);
		Assert.False(panel.portraitGroup.activeSelf);
		Run("press I");
		Assert.True(panel.portraitGroup.activeSelf);
		Assert.False(panel.infoGroup.activeSelf);
	}

	[Fact]
	public void PracticeGivesTheComputerNoControllerAndStoresItsDifficulty()
	{
		Play.Start();
		ChooseMode(3);
		Assert.Equal("Practice", GameManager.SelectedMode);
		// P1 confirms a fighter, then picks the computer's fighter, Ninja per the last assert, and
		// opens its difficulty, which starts at NORMAL.
		Run("press Return", "press RightArrow 4", "press Return", "wait 0.2", "press DownArrow", "press RightArrow 3", "press Return", "wait 0.2");
		Assert.Contains("NORMAL", Play.Show());
		Run("press RightArrow", "press RightArrow", "press Return", "wait 0.2");
		Assert.Contains("EASY", Play.Show());
		Run("press Return", "wait 0.3");

		Assert.True(PF_StageSelectUI.instance.gameObject.activeSelf);
		var data = GameManager.TransferData;
		// EASY is stored as level 0.
		Assert.Equal(0, data["AILevel"]);
		Assert.Equal(0, data["ControllerAssignment0"]);
		// The computer slot gets no controller entry at all, not an empty one.
		Assert.False(data.ContainsKey("ControllerAssignment1"));
		Assert.Same(Fighters.Get(PF_Character.CharacterType.NINJA), data["CharacterSelection1"]);
	}

	[Fact]
	public void ATypedProfileNameIsSavedGoesToTheTyperAndIsTakenFromTheOtherPlayer()
	{
		Play.Start();
		ChooseMode(0);
		PickFighters();
		// This key sequence types and confirms the name "a" for P1.
		Run("press Tab", "press Return", "press Return", "press DownArrow 4", "press Return", "wait 0.2");
		Assert.Equal(PF_GameSetupPlayer.State.READY, PF_GameSetupUI.instance.setupPlayers[0].CurrentState);
		Assert.Contains("a", PF_GameSetupUI.ProfileNames);
		Assert.Equal("a", GameManager.TransferData["PlayerName0"]);
		// Choosing the saved name again keeps P1 ready.
		Run("press Tab", "press DownArrow", "press Return", "wait 0.2");
		Assert.Equal(PF_GameSetupPlayer.State.READY, PF_GameSetupUI.instance.setupPlayers[0].CurrentState);

		Run("press pad.SwapPalette", "press pad.Down", "press pad.Submit", "wait 0.2");
		Assert.Contains("TAKEN", Play.Show());
		// The pad's attempt at P1's name is refused and no name is stored for slot 1.
		Assert.False(GameManager.TransferData.ContainsKey("PlayerName1"));
		Run("press pad.Back", "wait 0.2");
		Assert.Equal(PF_GameSetupPlayer.State.READY, PF_GameSetupUI.instance.setupPlayers[1].CurrentState);
	}

	[Fact]
	public void RoundTimeSetOnTheGameRulesScreenIsUsedInTheMatch()
	{
		Play.Start();
		ChooseMode(0);
		// The rules open with P1 already joined, so only the pad joins afterwards.
		Run("press Return", "press O", "wait 0.2", "press DownArrow", "press LeftArrow 2");
		Assert.Equal("60", Rule(PF_GameModeOptionsUI.MenuOptions.TIME));
		Run("press Escape", "wait 0.2");
		Assert.True(PF_GameSetupUI.instance.gameObject.activeSelf);
		Run("press pad.Submit", "press RightArrow 4", "press pad.Down", "press pad.Right 3", "press Return", "press pad.Submit", "wait 0.2");
		StartMatch();
		// A range rather than 60 exactly, because the clock may have run for part of the start-up
		// wait.
		Assert.InRange(RoundTime(), 50, 60);
	}

	[Fact]
	public void ChosenStageAndGimmickAreLoadedForTheMatch()
	{
		Play.Start();
		ChooseMode(0);
		PickFighters();
		// One step right and Tab pick the Forest stage with its gimmick on.
		StartMatch("press RightArrow", "press Tab");
		PF_Environment stage = PF_EnvironmentManager.instance.CurrentEnvironment;
		Assert.Equal(PF_Environment.EnvironmentType.FOREST, stage.environmentType);
		Assert.True(stage.GimmickEnabled);
	}

	[Fact]
	public void PauseStopsTimeResumeGoesOnAndExitReturnsToTheMainMenu()
	{
		Play.Start();
		ChooseMode(0);
		PickFighters();
		StartMatch();
		Run("press Escape");
		// Pausing sets the time scale to 0, and the clock label stays frozen through a 2 s wait.
		Assert.Equal(0f, Time.timeScale);
		int time = RoundTime();
		Run("wait 2");
		Assert.Equal(time, RoundTime());
		Run("press P", "wait 2");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(RoundTime() < time);
		// Leaving from pause must put the time scale back to 1 as well as load the main menu.
		Run("press Escape", "press DownArrow", "press Return", "wait 1");
		Assert.Equal("PF_MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("[PF_MainMenu] selected: PLAY", Play.Show());
	}

	[Fact]
	public void HowToPlayAndWantMorePagesTurnAndLeave()
	{
		Play.Start();
		Run("press DownArrow", "press Return", "wait 0.2", "press Return", "wait 0.2");
		Assert.Contains("Page 1 of 5", Play.Show());
		Run("press RightArrow");
		Assert.Contains("Page 2 of 5", Play.Show());
		// From page 2, two steps left reach page 5, so paging left wraps from the first page to
		// the last.
		Run("press LeftArrow 2");
		Assert.Contains("Page 5 of 5", Play.Show());
		Run("press Escape", "wait 0.2");
		Assert.Contains("[PF_HowToPlayOptions] [HOW TO PLAY]", Play.Show());
		Run("press Escape", "wait 0.2", "press DownArrow 2", "press Return", "wait 0.2");
		Assert.Contains("Page 1 of 3", Play.Show());
		Run("press RightArrow");
		Assert.Contains("Page 2 of 3", Play.Show());
		// Confirming on the second page leaves to the main menu with no page text left in the
		// view.
		Run("press Return", "wait 0.5");
		Assert.Contains("[PF_MainMenu] selected: PLAY", Play.Show());
		Assert.DoesNotContain("Page", Play.Show());
	}

	[Fact]
	public void GameRulesStopAtTheirLimitsAndFollowEachOther()
	{
		Play.Start();
		ChooseMode(0);
		Run("press Return", "press O", "wait 0.2");
		// Points to win stop at 1 going down and at 5 going up; time stops at 300 and 60.
		Run("press LeftArrow 3");
		Assert.Equal("1", Rule(PF_GameModeOptionsUI.MenuOptions.POINTS_TO_WIN));
		Run("press RightArrow 6");
		Assert.Equal("5", Rule(PF_GameModeOptionsUI.MenuOptions.POINTS_TO_WIN));
		Run("press DownArrow", "press RightArrow 5");
		Assert.Equal("300", Rule(PF_GameModeOptionsUI.MenuOptions.TIME));
		Run("press LeftArrow 7");
		Assert.Equal("60", Rule(PF_GameModeOptionsUI.MenuOptions.TIME));

		// Max speed goes no lower than the starting speed, and the starting speed no higher than the max.
		Run("press DownArrow 2", "press LeftArrow 12", "press UpArrow", "press RightArrow");
		Assert.Equal("0", Rule(PF_GameModeOptionsUI.MenuOptions.MAX_SPEED));
		Assert.Equal("0", Rule(PF_GameModeOptionsUI.MenuOptions.STARTING_SPEED));

		// Hits to win fit the board width; handicaps fit the hits to win.
		Run("press DownArrow 4", "press RightArrow 3");
		Assert.Equal("5", Rule(PF_GameModeOptionsUI.MenuOptions.HITS_TO_WIN));
		Run("press UpArrow 2", "press RightArrow 6");
		Assert.Equal("5", Rule(PF_GameModeOptionsUI.MenuOptions.PLAYER_1_HANDICAP));
		Run("press DownArrow 3", "press LeftArrow 2");
		Assert.Equal("10", Rule(PF_GameModeOptionsUI.MenuOptions.BOARD_WIDTH));
		Assert.Equal("4", Rule(PF_GameModeOptionsUI.MenuOptions.HITS_TO_WIN));
		Assert.Equal("4", Rule(PF_GameModeOptionsUI.MenuOptions.PLAYER_1_HANDICAP));
		Run("press UpArrow 3", "press RightArrow 6");
		Assert.Equal("4", Rule(PF_GameModeOptionsUI.MenuOptions.PLAYER_1_HANDICAP));
		// Lowering hits to win by two drags the handicap down with it to 2; the stored values
		// below confirm HitsToWin and the handicap are 2.
		Run("press DownArrow 2", "press LeftArrow 2");
		Assert.Equal("2", Rule(PF_GameModeOptionsUI.MenuOptions.PLAYER_1_HANDICAP));
		Run("press DownArrow 3", "press RightArrow");
		Assert.Equal("YES", Rule(PF_GameModeOptionsUI.MenuOptions.INVERT));

		Run("press Escape", "wait 0.2");
		// Leaving the rules writes them into TransferData and GameManager, and these asserts sum
		// up the whole trace above.
		var data = GameManager.TransferData;
		Assert.Equal(5, data["PointsToWin"]);
		Assert.Equal(60, data["RoundTimeLimit"]);
		Assert.Equal(0, data["MaxSpeed"]);
		Assert.Equal(10, data["Width"]);
		Assert.Equal(2, data["HitsToWin"]);
		Assert.Equal(2, GameManager.PlayerHandicapLeft);
		Assert.True(GameManager.Inverted);
	}
}
