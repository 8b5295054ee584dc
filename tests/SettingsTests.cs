/*
 * Exercises the options and control-mapping menus by key presses forwarded to MenuTests.Run, then
 * restarts the host with the preferences string the first Play.Start returned to check that
 * settings and profiles persist. OpenProfiles gives the shared route into the profile list, and
 * Keyboard finds the first mapper's on-screen keyboard. The keyboard checks depend on each key
 * sequence walking its grid exactly.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
	static void Run(params string[] commands)
	{
		MenuTests.Run(commands);
	}

	/// <summary>Main menu, Options, Controls, and player 1 joins the profile list.</summary>
	static void OpenProfiles()
	{
		// Down twice picks Options, then Return opens Options, Controls and player 1's profile
		// list, with short waits for each menu.
		Run("press DownArrow 2", "press Return", "wait 0.3", "press Return", "wait 0.3", "press Return", "wait 0.2");
	}

	static PF_OnScreenKeyboard Keyboard()
	{
		// The true flag searches inactive children too, so the keyboard is found while hidden.
		return PF_ControlMappingMenu.instance.mappers[0].GetComponentInChildren<PF_OnScreenKeyboard>(true);
	}

	[Fact]
	public void OptionsAreSavedAndAppliedAfterARestart()
	{
		string prefs = Play.Start();
		// Opens Options; the next commands change resolution, full screen, sound volume and music
		// volume in turn.
		Run("press DownArrow 2", "press Return", "wait 0.3");
		Run("press DownArrow", "press LeftArrow", "press Return");
		string size = PF_OptionsMenu.instance.resolution.text;
		// The chosen resolution differs from 1920 x 1080 and is applied to the screen at once.
		Assert.NotEqual("1920 x 1080", size);
		Assert.Equal(size, Screen.width + " x " + Screen.height);
		Run("press DownArrow", "press RightArrow", "press Return");
		Run("press DownArrow", "press LeftArrow 3", "press DownArrow", "press RightArrow");
		Run("press Escape", "wait 0.2");
		Assert.Contains("[PF_MainMenu] selected: OPTIONS", Play.Show());

		// Restarting with the saved preferences must bring back the size, windowed mode and both
		// volumes.
		Play.Start(prefs);
		Assert.Equal(size, Screen.width + " x " + Screen.height);
		Assert.False(Screen.fullScreen);
		Assert.Equal(0.7f, AudioManager.SfxVolume, 3);
		Assert.Equal(0.6f, AudioManager.MusicVolume, 3);
		Run("press DownArrow 2", "press Return", "wait 0.3");
		// The options menu also shows the restored values.
		Assert.Contains(size + " / FULLSCREEN / No", Play.Show());
	}

	[Fact]
	public void RemappedSwapKeyDrivesSwapsInPlayAndTheProfileIsKept()
	{
		string prefs = Play.Start();
		OpenProfiles();
		// Creates a profile and opens its mappings; the next line rebinds swap to K.
		Run("press Return", "press Return", "press DownArrow 4", "press Return", "wait 0.2");
		Run("press DownArrow", "press Return", "wait 0.2", "press K", "wait 0.3");
		Assert.Contains("SWAP BLOCKS / K", Play.Show());
		// Leaves the mapping menu and returns to the main menu to start a match.
		Run("press DownArrow 4", "press Return", "wait 0.3", "hold Escape 1.2", "wait 0.2", "press Escape", "wait 0.2", "press UpArrow 2");

		MenuTests.ChooseMode(0);
		MenuTests.PickFighters();
		MenuTests.StartMatch();
		PF_Cell cell = PF_GameplayManager.Players[0].CurCell;
		// Player 1's cell and the one to its right are recoloured, red and blue, so a swap shows.
		PF_Block left = cell.block, right = PF_Playfield.instance.GetCell(cell.xCoord + 1, cell.yCoord).block;
		left.SetColor(PF_Block.BlockColor.RED);
		right.SetColor(PF_Block.BlockColor.BLUE);
		// X no longer swaps, so the left block stays red.
		Run("press X", "press RightArrow", "press X", "press LeftArrow", "wait 1");
		Assert.Equal(PF_Block.BlockColor.RED, left.blockColor);
		// K swaps the pair.
		Run("press K", "press RightArrow", "press K", "wait 1");
		Assert.Equal(PF_Block.BlockColor.BLUE, left.blockColor);
		Assert.Equal(PF_Block.BlockColor.RED, right.blockColor);

		// After a restart the profile still maps swap to K.
		Play.Start(prefs);
		OpenProfiles();
		Run("press DownArrow", "press Return", "wait 0.2");
		Assert.Contains("SWAP BLOCKS / K", Play.Show());

		// A new name starts from the default maps, not those of the profile chosen before it.
		Run("press DownArrow 5", "press Return", "wait 0.3", "press Return", "wait 0.3");
		// Enters the name directly instead of typing it on the keyboard.
		PF_ControlMappingMenu.instance.mappers[0].SubmitName("b");
		Run("wait 0.2");
		Assert.Contains("SWAP BLOCKS / X", Play.Show());

		// Holding Back while remapping steps back to the profile list and doesn't leave the menu.
		Run("hold Escape 1.2", "wait 0.2");
		Assert.Contains("[PF_ProfileSelectionUI]", Play.Show());
	}

	[Fact]
	public void OnScreenKeyboardTypesShiftsDeletesStopsAtItsLimitAndRefusesATakenName()
	{
		Play.Start();
		OpenProfiles();
		Run("press Return", "press Return", "press DownArrow 4", "press Return", "wait 0.2");
		// Profile "a" exists before the keyboard test types a new name.
		Assert.Contains("a", PF_ControlMappingMenu.instance.ProfileNames);
		Run("press Escape", "wait 0.2", "press Return");
		Assert.Equal("0/12", Keyboard().characterLimitText.text);
		Run("press UpArrow", "press LeftArrow", "press UpArrow 3", "press Return", "press DownArrow 4", "press Return");
		// Typing the taken name keeps the keyboard open with the refusal shown.
		Assert.Equal("Names already taken! Try again!", Keyboard().statusText.text);
		Assert.True(Keyboard().gameObject.activeSelf);

		Run("press UpArrow", "press LeftArrow", "press Return", "press UpArrow 3", "press Return", "press Return");
		Assert.Equal("aB", Keyboard().displayText.text);
		Run("press RightArrow", "press Return");
		Assert.Equal("aBd", Keyboard().displayText.text);
		Run("press DownArrow 3", "press RightArrow", "press Return");
		Assert.Equal("aB", Keyboard().displayText.text);
		Run("press LeftArrow", "press Return 10", "press UpArrow 3", "press Return");
		// Ten more presses add ten spaces to "aB", filling the 12-character limit; the press after
		// that adds nothing.
		Assert.Equal("aB          ", Keyboard().displayText.text);
		Assert.Equal("12/12", Keyboard().characterLimitText.text);
	}
}
