/*
 * Render turns the running game into plain text: a header with the active scene and a paused mark
 * when timeScale is zero, then the enabled menus with their options and selection, then (only in
 * play) a grid of the field with status lines, then the visible texts. Screens and Texts share one
 * depth-first list of live objects built by HierarchyOrder, so both print in the same order. An
 * option's label comes from its fighter or stage button, else its first visible text, else its
 * object name. Texts on the field's own objects are left out of the texts line because the grid
 * already shows that state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// What a player would see, as plain text: the scene, the open screens with their options and the
/// selected one, the texts on screen, and in play the field with the fighters, waves, barriers and
/// the line, the timer and the scores.
/// </summary>
public static class TextView
{
	public static string Render()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("== ").Append(SceneManager.GetActiveScene().name);
		if (Time.timeScale == 0f) sb.Append(" (paused)");
		sb.Append(" ==\n");

		// Built once and shared so the menu lines and the texts line follow the same object order.
		List<GameObject> order = HierarchyOrder();
		Screens(sb, order);
		// In menus there is no gameplay manager or field, and Cells is still null before the field
		// is built, so the grid is skipped then.
		if (PF_GameplayManager.instance != null && PF_Playfield.instance != null && PF_Playfield.instance.Cells != null)
		{
			Play(sb);
		}
		Texts(sb, order);
		// Each section ends its own lines with a newline; only the final one is trimmed so the
		// caller's WriteLine adds no blank line.
		return sb.ToString().TrimEnd('\n');
	}

	// ------------------------------------------------------------------ screens

	static void Screens(StringBuilder sb, List<GameObject> order)
	{
		foreach (GameObject go in order)
		{
			foreach (MenuBase menu in go.GetComponents<MenuBase>())
			{
				// One object may carry several menus; each enabled one gets its own line.
				if (!menu.isActiveAndEnabled) continue;
				sb.Append("[").Append(menu.GetType().Name).Append("]");
				// A grid menu prints only its selected node and never its optionObjects.
				SquareNode node = SelectedNode(menu);
				if (node != null)
				{
					sb.Append(" selected: ").Append(Label(node)).Append('\n');
					continue;
				}
				GameObject[] options = menu.optionObjects;
				if (options == null || options.Length == 0)
				{
					sb.Append('\n');
					continue;
				}
				List<string> labels = new List<string>();
				for (int i = 0; i < options.Length; i++)
				{
					// The selected option is always listed, even when null ("-") or inactive; the
					// others only when present and active. With options A, B (inactive), C and
					// curSelection 2 this prints "A | [C]".
					if (i != menu.curSelection && (options[i] == null || !options[i].activeInHierarchy)) continue;
					string label = options[i] == null ? "-" : Label(options[i]);
					labels.Add(i == menu.curSelection ? "[" + label + "]" : label);
				}
				sb.Append(' ').Append(string.Join(" | ", labels)).Append('\n');
			}
			foreach (PF_GameSetupPlayer player in go.GetComponents<PF_GameSetupPlayer>())
			{
				if (player.isActiveAndEnabled) sb.Append("  ").Append(go.name).Append(": ").Append(player.CurrentState).Append('\n');
			}
			foreach (PF_CharacterSelectPanel panel in go.GetComponents<PF_CharacterSelectPanel>())
			{
				// A palette line is written only while the portrait is visible.
				if (panel.characterPortrait.gameObject.activeInHierarchy)
					sb.Append("  ").Append(go.name).Append(" palette: ").Append(PaletteName(panel.characterPortrait.material)).Append('\n');
			}
			foreach (PF_CharacterSelectCursor cursor in go.GetComponents<PF_CharacterSelectCursor>())
			{
				if (cursor.isActiveAndEnabled && cursor.MyNode != null)
					sb.Append("  ").Append(go.name).Append(" on ").Append(Label(cursor.MyNode)).Append('\n');
			}
		}
	}

	/// <summary>The name of the fighter palette whose material a character-select portrait shows.</summary>
	static string PaletteName(Material material)
	{
		// Matched by material reference; the first palette that matches wins, and "?" is returned
		// when none does.
		foreach (PF_Character fighter in GameManager.instance.characters)
		{
			foreach (PF_CharacterPalette palette in fighter.palettes)
			{
				if (palette.material == material) return palette.displayName;
			}
		}
		return "?";
	}

	/// <summary>Grid menus keep their choice in a SquareNode field (selectedNode) rather than in curSelection.</summary>
	static SquareNode SelectedNode(MenuBase menu)
	{
		// Looked up on the menu's runtime type; a missing field or one not of SquareNode type
		// gives null, so ordinary menus fall back to curSelection.
		FieldInfo f = menu.GetType().GetField("selectedNode", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (f == null || !typeof(SquareNode).IsAssignableFrom(f.FieldType)) return null;
		return (SquareNode)f.GetValue(menu);
	}

	static string Label(SquareNode node)
	{
		// A node with content is named after that content, else after its own object.
		if (node.content != null) return Label(node.content);
		return Label(node.gameObject);
	}

	/// <summary>What an option shows: the fighter or stage it stands for, else its first text, else its name.</summary>
	static string Label(GameObject go)
	{
		// Inactive children are searched too, so a hidden button still names its option;
		// unavailable ones get " (locked)".
		PF_CharacterSelectButton fighter = go.GetComponentInChildren<PF_CharacterSelectButton>(true);
		if (fighter != null)
		{
			string name = fighter.character != null ? fighter.character.GetDisplayName() : "?";
			return fighter.Available ? name : name + " (locked)";
		}
		PF_StageSelectButton stage = go.GetComponentInChildren<PF_StageSelectButton>(true);
		if (stage != null) return stage.type + (stage.available ? "" : " (locked)");
		// Only the first text is used; TextsUnder is lazy, so TextOf runs only until one is found.
		foreach (string text in TextsUnder(go))
		{
			return text;
		}
		return go.name;
	}

	static IEnumerable<string> TextsUnder(GameObject root)
	{
		// The root comes first, then its children depth-first; inactive objects are skipped below.
		List<GameObject> list = new List<GameObject>();
		Walk(root, list);
		foreach (GameObject go in list)
		{
			if (!go.activeInHierarchy) continue;
			string text = TextOf(go);
			if (text != null) yield return text;
		}
	}

	// ------------------------------------------------------------------ texts

	static void Texts(StringBuilder sb, List<GameObject> order)
	{
		HashSet<string> seen = new HashSet<string>();
		List<string> texts = new List<string>();
		foreach (GameObject go in order)
		{
			// Only roots start the walk because TextsOf recurses into children itself; starting at
			// every object would visit each subtree more than once.
			if (go.transform.parent == null) TextsOf(go, texts, seen);
		}
		if (texts.Count == 0) return;
		sb.Append("texts: ").Append(string.Join(" / ", texts)).Append('\n');
	}

	/// <summary>
	/// The texts under go, each once. A stat line (title and value) is one text; each player's
	/// character-select panel and end-of-game stats panel (headed by the player) keep their own lines.
	/// </summary>
	static void TextsOf(GameObject go, List<string> texts, HashSet<string> seen)
	{
		// Returning here drops the whole subtree, not just this object.
		if (!go.activeInHierarchy || UnderPlayfield(go)) return;
		PF_EndGamePlayerStatsUI panel = go.GetComponent<PF_EndGamePlayerStatsUI>();
		if (panel != null)
		{
			// A fresh set for this panel and its children keeps one player's lines even when they
			// match another's; siblings after it go on using the caller's set.
			seen = new HashSet<string>();
			texts.Add("[" + (panel.MyPlayer != null ? panel.MyPlayer.GetDisplayName() : go.name) + "]");
		}
		if (go.GetComponent<PF_CharacterSelectPanel>() != null) seen = new HashSet<string>();
		PF_StatElement stat = go.GetComponent<PF_StatElement>();
		if (stat != null)
		{
			// A stat's texts become one line, e.g. "Blocks" and "12" give "Blocks: 12"; its
			// children are not visited again.
			string line = string.Join(": ", TextsUnder(go));
			if (line.Length > 0 && seen.Add(line)) texts.Add(line);
			return;
		}
		string text = TextOf(go);
		// Duplicate texts within the same set appear once, e.g. one label repeated on two buttons.
		if (text != null && seen.Add(text)) texts.Add(text);
		Slider slider = go.GetComponent<Slider>();
		// Slider values are not deduplicated; 0.5 prints as "Volume 0.5" for an object named
		// Volume, with at most two decimals and a point as separator.
		if (slider != null && slider.enabled)
			texts.Add(go.name + " " + slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		for (int i = 0; i < go.transform.childCount; i++)
		{
			TextsOf(go.transform.GetChild(i).gameObject, texts, seen);
		}
	}

	/// <summary>The non-empty text of an enabled text component on the object, on one line.</summary>
	static string TextOf(GameObject go)
	{
		string text = null;
		TMP_Text tmp = go.GetComponent<TMP_Text>();
		// TextMeshPro is read first; the legacy Text is read only when that is missing, disabled
		// or blank.
		if (tmp != null && tmp.enabled) text = tmp.text;
		if (string.IsNullOrWhiteSpace(text))
		{
			Text t = go.GetComponent<Text>();
			if (t != null && t.enabled) text = t.text;
		}
		if (string.IsNullOrWhiteSpace(text)) return null;
		// Rich-text tags are styling, not text; an inline sprite shows as its name.
		text = Regex.Replace(text, "<sprite[^>]*name=\"([^\"]*)\"[^>]*>", "[$1]");
		// Any other tag is removed, then runs of whitespace and line breaks collapse to single
		// spaces.
		text = Regex.Replace(text, "<[^>]*>", "");
		text = string.Join(" ", text.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Trim();
		return text.Length == 0 ? null : text;
	}

	/// <summary>Texts on the field itself (barrier countdowns and the like) are drawn in the grid instead.</summary>
	static bool UnderPlayfield(GameObject go)
	{
		// The object itself is checked as well as each ancestor up to the root.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			if (t.GetComponent<PF_Playfield>() != null || t.GetComponent<PF_Barrier>() != null
				|| t.GetComponent<PF_Wave>() != null || t.GetComponent<PF_Block>() != null || t.GetComponent<PF_Character>() != null)
				return true;
		}
		return false;
	}

	/// <summary>Every live object, roots in creation order and each one's children after it.</summary>
	static List<GameObject> HierarchyOrder()
	{
		// Roots are taken in the order HostLoop.GameObjects lists them, each followed by its
		// children depth-first.
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject go in HostLoop.GameObjects)
		{
			if (go.transform.parent == null) Walk(go, list);
		}
		return list;
	}

	static void Walk(GameObject go, List<GameObject> list)
	{
		list.Add(go);
		for (int i = 0; i < go.transform.childCount; i++)
		{
			Walk(go.transform.GetChild(i).gameObject, list);
		}
	}

	// ------------------------------------------------------------------ play

	static void Play(StringBuilder sb)
	{
		PF_Playfield field = PF_Playfield.instance;
		int width = field.Width;
		int height = field.Height;
		// Each cell is three characters: the block letter and two spaces that Mark can overwrite,
		// e.g. "R  " marked "#3" becomes "R#3".
		string[,] cells = new string[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				PF_Cell cell = field.GetCell(x, y);
				cells[x, y] = (cell == null ? " " : BlockLetter(cell.block)) + "  ";
			}
		}

		// Barriers, then waves, then fighters are marked, so in a shared cell a fighter overwrites
		// a wave, which overwrites a barrier.
		foreach (PF_Barrier barrier in field.AllBarriers)
		{
			if (barrier == null || barrier.MyCell == null) continue;
			Mark(cells, barrier.MyCell.xCoord, barrier.MyCell.yCoord, "#" + Digit(barrier.Height));
		}
		List<PF_Wave> waves = PF_GameplayManager.WaveList;
		if (waves != null)
		{
			foreach (PF_Wave wave in waves)
			{
				if (wave == null || !wave.gameObject.activeInHierarchy) continue;
				int x, y;
				// Waves are placed from their world position rather than a cell and are skipped
				// when that falls outside the field.
				if (!CellAt(wave.transform.position, out x, out y)) continue;
				string arrow = wave.GetDirection == PF_Wave.Direction.RIGHT ? ">" : "<";
				Mark(cells, x, y, arrow + Digit(wave.WaveSize));
			}
		}
		PF_Character[] fighters = PF_GameplayManager.Players;
		if (fighters != null)
		{
			foreach (PF_Character c in fighters)
			{
				if (c == null || !c.gameObject.activeInHierarchy || c.CurCell == null) continue;
				// The slot is zero-based, so slot 0 is shown as "1 ".
				Mark(cells, c.CurCell.xCoord, c.CurCell.yCoord, (c.PlayerSlot + 1) + " ");
			}
		}

		// The line is drawn as "| " before column LinePosition, or after the last column when it
		// is at or past the width; rows run from top to bottom.
		int line = field.LinePosition;
		for (int y = height - 1; y >= 0; y--)
		{
			sb.Append(y).Append(y < 10 ? "  " : " ");
			for (int x = 0; x < width; x++)
			{
				if (x == line) sb.Append("| ");
				sb.Append(cells[x, y]);
			}
			if (line >= width) sb.Append('|');
			sb.Append('\n');
		}
		sb.Append("   ");
		for (int x = 0; x < width; x++)
		{
			// The footer adds two spaces at the line's column so each number stays under its
			// three-character cell.
			if (x == line) sb.Append("  ");
			sb.Append(x.ToString().PadRight(3));
		}
		sb.Append('\n');
		sb.Append("(R red G green B blue Y yellow P purple K black X gimmick W wild, lower case falling;")
			.Append(" 1-4 fighters, >n <n waves of size n, #n barriers of height n, | the line)\n");

		sb.Append("state ").Append(PF_GameplayManager.State);
		if (GameManager.SelectedMode != null) sb.Append(", mode ").Append(GameManager.SelectedMode);
		PF_UI ui = PF_UI.instance;
		if (ui != null && ui.roundTimeLabel != null && !string.IsNullOrEmpty(ui.roundTimeLabel.text))
			sb.Append(", time ").Append(ui.roundTimeLabel.text);
		if (PF_GameplayManager.Mode != null) sb.Append(", speed level ").Append(PF_GameplayManager.Mode.CurLevel);
		sb.Append('\n');

		if (fighters != null)
		{
			foreach (PF_Character c in fighters)
			{
				if (c == null) continue;
				sb.Append("P").Append(c.PlayerSlot + 1).Append(' ').Append(c.GetDisplayName())
					.Append(" (").Append(c.MySide).Append(c.IsHuman ? ", human" : ", computer").Append(")");
				if (c.CurCell != null) sb.Append(" at ").Append(c.CurCell.xCoord).Append(',').Append(c.CurCell.yCoord);
				sb.Append(' ').Append(c.curState);
				// The meter is scaled to a whole percent, e.g. 0.456 prints as 46%.
				sb.Append(", hype ").Append(Mathf.RoundToInt(c.SuperMeter * 100f)).Append('%');
				if (c.SuperReady) sb.Append(" READY");
				if (c.IsHype) sb.Append(" HYPE");
				// Round markers are found by team slot, not player slot.
				string rounds = Rounds(c.TeamSlot);
				if (rounds != null) sb.Append(", rounds ").Append(rounds);
				sb.Append('\n');
			}
		}
	}

	static string Rounds(int teamSlot)
	{
		PF_UI ui = PF_UI.instance;
		if (ui == null || ui.playerHuds == null || teamSlot < 0 || teamSlot >= ui.playerHuds.Length) return null;
		PF_PlayerHUD hud = ui.playerHuds[teamSlot];
		if (hud == null || hud.roundMarkers == null) return null;
		// Only markers whose own object is active count; three shown and one filled give "1/3",
		// and none shown gives null so the part is left out.
		int shown = 0, filled = 0;
		foreach (PF_RoundMarker m in hud.roundMarkers)
		{
			if (m == null || !m.gameObject.activeSelf) continue;
			shown++;
			if (m.Filled) filled++;
		}
		return shown == 0 ? null : filled + "/" + shown;
	}

	static void Mark(string[,] cells, int x, int y, string mark)
	{
		// Coordinates outside the grid are ignored.
		if (x < 0 || y < 0 || x >= cells.GetLength(0) || y >= cells.GetLength(1)) return;
		cells[x, y] = cells[x, y].Substring(0, 1) + mark;
	}

	static string Digit(int n)
	{
		// One character keeps the cell width fixed; values above 9 or below 0 show as "+".
		return n >= 0 && n <= 9 ? n.ToString() : "+";
	}

	static bool CellAt(Vector3 position, out int x, out int y)
	{
		// Positions are taken relative to the grid object, with x from world x and row from world
		// z, rounded to whole units.
		Vector3 local = position - PF_Playfield.instance.grid.transform.position;
		x = Mathf.RoundToInt(local.x);
		y = Mathf.RoundToInt(local.z);
		return x >= 0 && y >= 0 && x < PF_Playfield.instance.Width && y < PF_Playfield.instance.Height;
	}

	static string BlockLetter(PF_Block block)
	{
		if (block == null) return ".";
		string letter;
		// Wild is checked before the colour, so a wild block shows W whatever its colour; falling
		// blocks are printed in lower case.
		if (block.Wild) letter = "W";
		else
		{
			switch (block.blockColor)
			{
				case PF_Block.BlockColor.RED: letter = "R"; break;
				case PF_Block.BlockColor.GREEN: letter = "G"; break;
				case PF_Block.BlockColor.BLUE: letter = "B"; break;
				case PF_Block.BlockColor.YELLOW: letter = "Y"; break;
				case PF_Block.BlockColor.PURPLE: letter = "P"; break;
				case PF_Block.BlockColor.BLACK: letter = "K"; break;
				case PF_Block.BlockColor.GIMMICK: letter = "X"; break;
				case PF_Block.BlockColor.WILD: letter = "W"; break;
				default: letter = "?"; break;
			}
		}
		return block.CurrentlyFalling() ? letter.ToLowerInvariant() : letter;
	}
}
