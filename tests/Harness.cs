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
	/// <summary>A fresh start at PF_MainMenu, with PlayerPrefs in a new temporary file.</summary>
	public static void Start()
	{
		Program.Reset();
		Program.Setup(Path.Combine(Path.GetTempPath(), "pf-tests-" + Guid.NewGuid().ToString("N") + ".txt"));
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
