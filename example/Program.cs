using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Rewired;

// The start: builds the scenes in code and runs the game from typed commands.
public static class Program
{
	/// <summary>One frame: 1/60 s.</summary>
	public const float FrameTime = 1f / 60f;

	static int exceptionsShown;

	/// <summary>Set by the quit command or once the game calls Application.Quit.</summary>
	public static bool Finished { get; private set; }

	public static void Main(string[] args)
	{
		bool echo = Console.IsInputRedirected;
		Setup();
		Console.WriteLine("PF_MainMenu loaded. Type help for the commands.");
		string line;
		while (!Finished && (line = Console.ReadLine()) != null)
		{
			if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line);
			string output = Command(line);
			if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
		}
	}

	/// <summary>
	/// Does what the Unity editor's project holds and the player's start: layers, control maps,
	/// the stage prefabs, the two scenes and where PlayerPrefs are kept; then loads PF_MainMenu and
	/// runs one frame.
	/// </summary>
	public static void Setup(string playerPrefsPath = null)
	{
		Controls.RegisterLayers();
		Controls.Register();
		Stages.Register();
		HostLoop.RegisterScene("PF_MainMenu", MainMenuScene.Build);
		HostLoop.RegisterScene("PF_Gameplay", GameplayScene.Build);
		HostLoop.PlayerPrefsPath = playerPrefsPath ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		HostLoop.LoadScene("PF_MainMenu");
		ShowExceptions();
		Frame();
	}

	/// <summary>
	/// For tests: drops every object, the control maps and the pad, the game's hand-over data and
	/// a quit request, so that Setup can start over.
	/// </summary>
	public static void Reset()
	{
		HostLoop.Reset();
		InputConfiguration.ResetToDefaults();
		GameManager.TransferData.Clear();
		Application.quitRequested = false;
		Finished = false;
		exceptionsShown = 0;
	}

	/// <summary>Runs one typed command and returns the text to print (empty if none).</summary>
	public static string Command(string line)
	{
		int comment = line.IndexOf('#');
		if (comment >= 0) line = line.Substring(0, comment);
		string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		string verb = words[0].ToLowerInvariant();
		try
		{
			switch (verb)
			{
				case "press":
				{
					if (words.Length < 2 || words.Length > 3) return "usage: press KEY [TIMES]";
					List<Press> keys;
					string error = ParseKeys(words[1], out keys);
					if (error != null) return error;
					int times = 1;
					if (words.Length == 3 && (!int.TryParse(words[2], out times) || times < 1)) return "usage: press KEY [TIMES]";
					for (int i = 0; i < times && !Finished; i++)
					{
						Set(keys, true);
						Frame();
						Set(keys, false);
						Frame();
					}
					return "";
				}
				case "hold":
				{
					float seconds;
					if (words.Length != 3 || !TrySeconds(words[2], out seconds)) return "usage: hold KEY SECONDS";
					List<Press> keys;
					string error = ParseKeys(words[1], out keys);
					if (error != null) return error;
					Set(keys, true);
					Frames(Math.Max(1, FramesFor(seconds)));
					Set(keys, false);
					Frame();
					return "";
				}
				case "wait":
				{
					float seconds;
					if (words.Length != 2 || !TrySeconds(words[1], out seconds)) return "usage: wait SECONDS";
					Frames(FramesFor(seconds));
					return "";
				}
				case "show":
					return TextView.Render();
				case "quit":
				case "exit":
					Finished = true;
					return "";
				case "help":
					return Help;
				default:
					return "unknown command: " + words[0] + " (type help)";
			}
		}
		finally
		{
			ShowExceptions();
		}
	}

	public const string Help =
		"Commands (one a line; a frame is 1/60 s):\n" +
		"  press KEY [TIMES]   hold KEY for one frame, then let go for one frame (TIMES over)\n" +
		"  hold KEY SECONDS    hold KEY that long, then let go\n" +
		"  wait SECONDS        run frames with nothing pressed\n" +
		"  show                print what the screen shows\n" +
		"  quit                end (so does the end of input, or the game's own Exit)\n" +
		"KEY is a UnityEngine.KeyCode name (Return, Escape, LeftArrow, Z, ...) for player 1's keyboard,\n" +
		"or pad.BUTTON for player 2's pad: pad.Up/Down/Left/Right, pad.Submit, pad.Back, pad.Options,\n" +
		"pad.Info, pad.SwapPalette, pad.Pause, pad.Attack, pad.Swap, pad.Hype, pad.CancelSwap.\n" +
		"Join several with +, e.g. hold RightArrow+pad.Left 0.5. A # starts a comment.";

	/// <summary>A key of the keyboard or a button of the pad.</summary>
	struct Press
	{
		public KeyCode key;
		public int padButton;
	}

	static string ParseKeys(string text, out List<Press> keys)
	{
		keys = new List<Press>();
		foreach (string part in text.Split('+'))
		{
			if (part.StartsWith("pad.", StringComparison.OrdinalIgnoreCase))
			{
				int b = Controls.PadButton(part.Substring(4));
				if (b < 0) return "unknown pad button: " + part.Substring(4);
				keys.Add(new Press { key = KeyCode.None, padButton = b });
				continue;
			}
			KeyCode k;
			int number;
			if (int.TryParse(part, out number) || !Enum.TryParse(part, true, out k) || k == KeyCode.None)
				return "unknown key: " + part + " (a UnityEngine.KeyCode name, or pad.BUTTON)";
			keys.Add(new Press { key = k, padButton = -1 });
		}
		return null;
	}

	static void Set(List<Press> keys, bool down)
	{
		foreach (Press press in keys)
		{
			if (press.padButton >= 0) Controls.SetPad(press.padButton, down);
			else HostLoop.SetKey(press.key, down);
		}
	}

	static bool TrySeconds(string text, out float seconds)
	{
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f;
	}

	static int FramesFor(float seconds)
	{
		return (int)Math.Round(seconds / FrameTime);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !Finished; i++) Frame();
	}

	/// <summary>Runs one frame and prints the exceptions the loop caught in it.</summary>
	static void Frame()
	{
		HostLoop.RunFrame(FrameTime);
		ShowExceptions();
		if (Application.quitRequested && !Finished)
		{
			Finished = true;
			Console.WriteLine("(the game quit)");
		}
	}

	static void ShowExceptions()
	{
		IReadOnlyList<Exception> list = HostLoop.Exceptions;
		if (list.Count < exceptionsShown) exceptionsShown = 0;
		for (; exceptionsShown < list.Count; exceptionsShown++)
		{
			Console.WriteLine("! " + Describe(list[exceptionsShown]));
		}
	}

	/// <summary>The exception's type and message and the first frame of its stack.</summary>
	public static string Describe(Exception e)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(e.GetType().Name).Append(": ").Append(e.Message);
		if (e.StackTrace != null)
		{
			string first = e.StackTrace.Split('\n')[0].Trim();
			sb.Append(" (").Append(first).Append(")");
		}
		return sb.ToString();
	}
}
