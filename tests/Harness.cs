using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The game keeps its state in statics (the engine stand-in, singletons), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts and drives the game the way the start program does.</summary>
public static class Play
{
	/// <summary>
	/// A fresh start at PF_MainMenu, as a new run of the game would make it, with PlayerPrefs and
	/// saved profiles in a folder of their own unless prefs names a file to start from again.
	/// </summary>
	public static string Start(string prefs = null)
	{
		Screen.SetResolution(1920, 1080, true);
		AudioManager.SetSFXVolume(1f);
		AudioManager.SetMusicVolume(0.5f);
		PF_GameSetupUI.ProfileNames.Clear();
		prefs = prefs ?? Path.Combine(Path.GetTempPath(), "pf-tests-" + Guid.NewGuid().ToString("N"), "prefs.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(prefs));
		Program.Reset();
		// The same random deal every run, so that a test's outcome doesn't hang on chance.
		UnityEngine.Random.InitState(1);
		Program.Setup(prefs);
		return prefs;
	}

	/// <summary>
	/// Hands gameplay the mode and the fighters as GameManager.StartDemo does (adding to what is
	/// already set): slot i plays fighters[i] on Rewired player i (1 is the pad), odd slots in the
	/// second palette. The caller loads PF_Gameplay.
	/// </summary>
	public static void HandOver(string mode, params PF_Character.CharacterType[] fighters)
	{
		GameManager.SelectedMode = mode;
		for (int i = 0; i < fighters.Length; i++)
		{
			GameManager.TransferData[PF_GameplayManager.CHARACTER_SELECTION + i] = GameManager.instance.characters[(int)fighters[i]].gameObject;
			GameManager.TransferData[PF_GameplayManager.PALETTE + i] = i % 2;
			GameManager.TransferData["ControllerAssignment" + i] = i;
		}
		PhotonNetwork.offlineMode = true;
	}

	/// <summary>Runs typed commands as the start reads them; returns what they printed.</summary>
	public static string Run(params string[] commands)
	{
		StringBuilder output = new StringBuilder();
		foreach (string command in commands) output.AppendLine(Program.Command(command));
		return output.ToString();
	}

	/// <summary>The text view a player would see.</summary>
	public static string Show()
	{
		return TextView.Render();
	}

	/// <summary>Fails with the first exception the game threw inside the frame loop.</summary>
	public static void NoExceptions()
	{
		Assert.True(HostLoop.Exceptions.Count == 0, HostLoop.Exceptions.Count == 0 ? "" : HostLoop.Exceptions[0].ToString());
	}
}
