using System.Collections.Generic;
using UnityEngine;
using Rewired;

/// <summary>
/// What the project settings and the Rewired editor hold: the layer names the game's colliders use,
/// which layers never touch, and the default control maps. Player 0 plays on the keyboard; the second
/// human (player 1) gets a joystick ("the pad") whose buttons the typed commands press.
/// </summary>
public static class Controls
{
	/// <summary>The layers the game names (user layers start at 8, as in Unity).</summary>
	public static readonly string[] Layers = {
		"Character", "WaveLeft", "WaveRight", "Barrier", "WallLeft", "WallRight",
		"ExplosionTriggerLeft", "ExplosionTriggerRight"
	};

	/// <summary>The pad's buttons: an action's button, or the four directions of the stick.</summary>
	public static readonly Dictionary<string, int> PadButtons = new Dictionary<string, int> {
		{ "Submit", 0 }, { "Back", 1 }, { "Options", 2 }, { "Info", 3 }, { "SwapPalette", 4 },
		{ "Pause", 5 }, { "Attack", 6 }, { "Swap", 7 }, { "Hype", 8 }, { "CancelSwap", 9 },
		{ "Up", 10 }, { "Down", 11 }, { "Left", 12 }, { "Right", 13 }
	};

	/// <summary>The second human's joystick (player 1's), once Register has connected it.</summary>
	public static Joystick Pad { get; private set; }

	// Menus and play read the same action names; PF_InputManager turns the "Menu" and "Default"
	// categories on and off, so both carry every action.
	static readonly string[] Categories = { "Menu", "Default" };

	public static void RegisterLayers()
	{
		for (int i = 0; i < Layers.Length; i++) {
			HostLoop.RegisterLayer(8 + i, Layers[i]);
		}
		// An explosion trigger only meets the waves of its own side: a hit's explosion (on the
		// attacker's layer) clears the attacker's other waves at the target, and Mama's shockwave
		// goes on the opponent's layer to clear only theirs.
		HostLoop.IgnoreLayerCollision(LayerMask.NameToLayer("ExplosionTriggerLeft"), LayerMask.NameToLayer("WaveRight"));
		HostLoop.IgnoreLayerCollision(LayerMask.NameToLayer("ExplosionTriggerRight"), LayerMask.NameToLayer("WaveLeft"));
	}

	/// <summary>
	/// The default maps: player 0's keyboard, and a joystick map that every player's joystick
	/// gets. Connects the pads.
	/// </summary>
	public static void Register()
	{
		foreach (string c in Categories) {
			Key(c, "Horizontal", KeyCode.RightArrow, KeyCode.LeftArrow);
			Key(c, "Horizontal", KeyCode.D, KeyCode.A);
			Key(c, "Vertical", KeyCode.UpArrow, KeyCode.DownArrow);
			Key(c, "Vertical", KeyCode.W, KeyCode.S);
			Key(c, "Submit", KeyCode.Return);
			Key(c, "Submit", KeyCode.KeypadEnter);
			Key(c, "Back", KeyCode.Escape);
			Key(c, "Back", KeyCode.Backspace);
			Key(c, "Options", KeyCode.O);
			Key(c, "Info", KeyCode.I);
			Key(c, "SwapPalette", KeyCode.Tab);
			Key(c, "Pause", KeyCode.P);
			Key(c, "Attack", KeyCode.Z);
			Key(c, "Swap", KeyCode.X);
			Key(c, "CancelSwap", KeyCode.C);
			Key(c, "Hype", KeyCode.V);

			foreach (KeyValuePair<string, int> b in PadButtons) {
				if (b.Value < PadButtons["Up"]) InputConfiguration.SetDefaultJoystickMap(c, b.Key, b.Value);
			}
			InputConfiguration.SetDefaultJoystickMap(c, "Horizontal", PadButtons["Right"], PadButtons["Left"]);
			InputConfiguration.SetDefaultJoystickMap(c, "Vertical", PadButtons["Up"], PadButtons["Down"]);
		}

		// Rewired hands each new joystick to the first player without one, and the game hands
		// them out again that way whenever the main menu opens (after the tutorial has taken every
		// controller away, too). So player 0 gets a first pad, which nobody presses, and the
		// second human's pad always lands with player 1.
		InputConfiguration.ConnectJoystick("Pad 1");
		Pad = InputConfiguration.ConnectJoystick("Pad 2");
	}

	static void Key(string category, string action, KeyCode positive, KeyCode negative = KeyCode.None)
	{
		InputConfiguration.SetDefaultMap(0, category, action, positive, negative);
	}

	/// <summary>The pad's button for a PadButtons name (any case) or a number 0..19; -1 if none.</summary>
	public static int PadButton(string name)
	{
		foreach (KeyValuePair<string, int> kv in PadButtons) {
			if (string.Equals(kv.Key, name, System.StringComparison.OrdinalIgnoreCase)) return kv.Value;
		}
		int b;
		return int.TryParse(name, out b) && b >= 0 && b < 20 ? b : -1;
	}

	/// <summary>Holds or releases one of the pad's buttons from the next frame on.</summary>
	public static void SetPad(int button, bool down)
	{
		InputConfiguration.SetJoystickButton(Pad.id, button, down);
	}
}
