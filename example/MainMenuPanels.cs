/*
 * Builds the main menu panels that are made of smaller pieces: the two-column control mapping menu
 * and the four-slot character select screen. Each builder creates a UI object under the given
 * parent, adds that panel's script and fills its fields. Profile lists, remapping lists and
 * on-screen keyboards come from shared helpers, which both screens call with different message
 * targets and message names. Navigation grids are built in two passes: every SquareNode is created
 * first, and the neighbour arrays are wired once all nodes exist. Menu sounds, option rows and
 * cursors come from MainMenuScene's Sounds, Option and Cursor helpers, and the profile name row
 * prefab is built once and cached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The PF_MainMenu panels that are made of smaller parts: control mapping (a column per player with
/// its profile list, on-screen keyboard and remapping list) and character select (a panel per slot,
/// the fighter grid, the cursors and the computer's difficulty).
/// </summary>
public static partial class MainMenuScene
{
	/// <summary>Players with a column in the control mapping menu.</summary>
	const int MappingPlayers = 2;

	/// <summary>Character select slots: four, for Doubles.</summary>
	const int SetupSlots = 4;

	/// <summary>Columns of the fighter grid.</summary>
	const int GridColumns = 5;

	/// <summary>
	/// The profile name row that NamePrefab builds on first use. Because the field is static, every
	/// later profile list reuses it, including lists built by later scene loads.
	/// </summary>
	static GameObject namePrefab;

	// ------------------------------------------------------------------ control mapping

	static PF_ControlMappingMenu BuildControlMappingMenu(Transform canvas)
	{
		GameObject root = Make.Ui("ControlMappingMenu", canvas);
		PF_ControlMappingMenu menu = root.AddComponent<PF_ControlMappingMenu>();
		Sounds(menu);

		// The menu takes the first HoldButton below it as its back button, so it comes before the
		// profile lists' delete buttons.
		HoldButton back = HoldButtonUnder(root.transform, "BackButton", "Back", root, "ReturnToMenu", "Hold Back to return");

		// The back button is built before the title and the columns, so it is the first HoldButton
		// in the hierarchy under root.
		Make.Label("Title", root.transform, "CONTROLS");

		// One mapper per column, indexed by player slot, so mappers[i] is the column whose
		// playerSlot is i.
		menu.mappers = new PF_ControlMappingPlayer[MappingPlayers];
		for (int i = 0; i < MappingPlayers; i++)
		{
			GameObject column = Make.Ui("Player" + (i + 1) + "Mapping", root.transform);
			// The column object carries the PF_ControlMappingPlayer. The column's profile list,
			// remapping list and keyboard all name this object as their target, so their messages
			// reach the mapper. The mapper also links back to the menu through parentMenu.
			PF_ControlMappingPlayer mapper = column.AddComponent<PF_ControlMappingPlayer>();
			mapper.playerSlot = i;
			mapper.parentMenu = menu;
			Make.Label("PlayerTitle", column.transform, "PLAYER " + (i + 1));

			// PF_ControlMappingPlayer.DisplayState order.
			GameObject press = Make.Ui("PressAnyKey", column.transform);
			Make.Label("Label", press.transform, "Press Submit to set up your controls");
			// Passing Info as the delete action gives every control mapping profile list a
			// hold-to-delete button. The character select panels pass null and get none.
			PF_ProfileSelectionUI profiles = ProfileSelector(column.transform, i, column, "OpenKeyboardForName", "NameSelected", "BackPressed", "Info");
			PF_ControlMappingUI mapping = MappingUI(column.transform, i, column, "BackPressed", "MappingComplete");
			// The keyboard reports a finished name with SubmitName and a cancel with CancelName,
			// both sent to the column.
			PF_OnScreenKeyboard keyboard = Keyboard(column.transform, i, column, "SubmitName", "CancelName");
			mapper.displayPanels = new GameObject[] { press, profiles.gameObject, mapping.gameObject, keyboard.gameObject };
			menu.mappers[i] = mapper;
		}
		return menu;
	}

	static HoldButton HoldButtonUnder(Transform parent, string name, string action, GameObject target, string message, string text)
	{
		// The button watches the named input action with a delayTime of 1. Its target and message
		// say what it notifies.
		HoldButton button = Make.UiWith<HoldButton>(name, parent);
		button.actionName = action;
		button.delayTime = 1f;
		button.target = target;
		button.message = message;
		// The fill image starts at zero so it shows no progress until the button is held. The text
		// label sits beside the fill under the button.
		button.fillImage = Make.Image("Fill", button.transform);
		button.fillImage.fillAmount = 0f;
		Make.Label("Label", button.transform, text);
		return button;
	}

	/// <summary>The row a saved profile name gets in a profile list.</summary>
	static GameObject NamePrefab()
	{
		// Unity's overloaded null check also treats a destroyed cached object as missing, so in
		// that case the prefab is built again.
		if (namePrefab == null)
		{
			// The row holds a background image and a PF_ProfileName with its name label. It also
			// has a Taken child carrying a TAKEN label, which PF_ProfileName reaches through
			// takenIndicator.
			namePrefab = Make.Prefab("ProfileName", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>().sprite = Make.Blank("ProfileName");
				PF_ProfileName profileName = go.AddComponent<PF_ProfileName>();
				profileName.nameText = Make.Label("Name", go.transform);
				GameObject taken = Make.Ui("Taken", go.transform);
				Make.Label("Label", taken.transform, "TAKEN");
				profileName.takenIndicator = taken;
			});
		}
		return namePrefab;
	}

	/// <summary>A profile list: "new name" first, then the saved names. deleteAction null means no
	/// delete button.</summary>
	static PF_ProfileSelectionUI ProfileSelector(Transform parent, int slot, GameObject target, string newName, string selected, string exit, string deleteAction)
	{
		GameObject go = Make.Ui("ProfileSelect", parent);
		PF_ProfileSelectionUI ui = go.AddComponent<PF_ProfileSelectionUI>();
		Sounds(ui);
		ui.playerSlot = slot;
		ui.target = target;
		ui.newNameMessage = newName;
		ui.nameSelectedMessage = selected;
		ui.exitMessage = exit;
		ui.baseColor = Color.white;
		Make.Label("Title", go.transform, "CHOOSE A PROFILE");
		// The new name option takes row 1, just below the title. nameParent and namePrefab give
		// the script the container and the row template for saved names.
		ui.newNameOption = Option("New name", go.transform, "+ NEW NAME", 1);
		ui.nameParent = (RectTransform)Make.Ui("Names", go.transform).transform;
		ui.namePrefab = NamePrefab();
		// Each list has its own cursor object, created after the options so it comes later in the
		// hierarchy.
		ui.cursor = Cursor(go.transform);
		if (deleteAction != null)
		{
			// The delete button shares the list's target and sends DeleteName. Its label spells
			// out the action, so passing Info gives the text Hold Info to delete.
			HoldButtonUnder(go.transform, "DeleteButton", deleteAction, target, "DeleteName", "Hold " + deleteAction + " to delete");
		}
		return ui;
	}

	/// <summary>A remapping list: the four actions, reset and confirm.</summary>
	static PF_ControlMappingUI MappingUI(Transform parent, int slot, GameObject exitTarget, string exit, string confirm)
	{
		GameObject go = Make.Ui("MapInput", parent);
		PF_ControlMappingUI ui = go.AddComponent<PF_ControlMappingUI>();
		Sounds(ui);
		ui.playerSlot = slot;
		ui.exitTarget = exitTarget;
		ui.exitMessage = exit;
		ui.confirmMessage = confirm;
		// No display panels or Rewired actions are set here; both arrays are left empty rather
		// than null.
		ui.displayPanels = new GameObject[0];
		ui.actions = new Rewired.InputAction[0];
		Make.Label("Title", go.transform, "REMAP CONTROLS");
		ui.controllerType = Make.Label("ControllerType", go.transform);

		// PF_ControlMappingUI.Options order.
		string[] names = { "Attack", "Swap", "Hype", "Cancel swap", "Reset", "Confirm" };
		string[] texts = { "ATTACK", "SWAP BLOCKS", "HYPE MODE", "CANCEL SWAP", "RESET TO DEFAULT", "CONFIRM" };
		// There are six option rows at rows 1 to 6 (i + 1) but only four button labels. Only
		// Attack, Swap, Hype and Cancel swap get a Button label child; for Reset, i = 4 fails i <
		// 4.
		ui.optionObjects = new GameObject[names.Length];
		ui.buttonLabels = new TextMeshProUGUI[4];
		for (int i = 0; i < names.Length; i++)
		{
			ui.optionObjects[i] = Option(names[i], go.transform, texts[i], i + 1);
			if (i < ui.buttonLabels.Length)
			{
				ui.buttonLabels[i] = Make.Label("Button", ui.optionObjects[i].transform);
			}
		}
		ui.cursor = Cursor(go.transform);
		ui.inputInstructions = Make.Label("Instructions", go.transform);

		// Shown over the row being remapped while the mapper listens.
		GameObject group = Make.Ui("ControlGroup", go.transform);
		Make.Label("Label", group.transform, "Press a button...");
		ui.timeoutFill = Make.Image("TimeoutFill", group.transform);
		ui.controlGroup = group;
		// The overlay starts inactive, so it stays hidden until something switches it on.
		group.SetActive(false);
		return ui;
	}

	/// <summary>
	/// An on-screen keyboard laid out like a phone's: nine letter keys in three rows, then shift,
	/// space and backspace, and done below them.
	/// </summary>
	static PF_OnScreenKeyboard Keyboard(Transform parent, int slot, GameObject target, string complete, string cancel)
	{
		GameObject go = Make.Ui("Keyboard", parent);
		PF_OnScreenKeyboard kb = go.AddComponent<PF_OnScreenKeyboard>();
		Sounds(kb);
		kb.playerSlot = slot;
		kb.target = target;
		kb.completeMessage = complete;
		kb.cancelMessage = cancel;
		kb.changeDelay = 0.25f;
		kb.statusText = Make.Label("Status", go.transform);
		kb.displayText = Make.Label("Text", go.transform);
		kb.characterLimitText = Make.Label("Limit", go.transform);

		// Phone-style key groups: eight letter groups plus one group of digits, nine in all, which
		// fill the three by three block of letter keys.
		string[] groups = { "abc", "def", "ghi", "jkl", "mno", "pqrs", "tuv", "wxyz", "0123456789" };
		kb.letterGroups = new LetterGroup[groups.Length];
		kb.letterKeys = new OnscreenKey[groups.Length];
		// The navigation grid is indexed [column, row], with three columns and four rows. Rows 0
		// to 2 hold the nine group keys and row 3 holds shift, space and backspace; done sits
		// outside the grid at row 4.
		SquareNode[,] grid = new SquareNode[3, 4];
		List<GameObject> keys = new List<GameObject>();
		for (int i = 0; i < groups.Length; i++)
		{
			kb.letterGroups[i] = new LetterGroup { letters = groups[i].ToCharArray() };
			// Key i goes to column i % 3 and row i / 3. So pqrs (i = 5) lands at column 2, row 1,
			// and the digits (i = 8) at column 2, row 2.
			OnscreenKey key = Key(go.transform, groups[i], OnscreenKey.KeyType.LETTER, i % 3, i / 3);
			kb.letterKeys[i] = key;
			grid[i % 3, i / 3] = key.GetComponent<SquareNode>();
			keys.Add(key.gameObject);
		}
		kb.shiftKey = Key(go.transform, "shift", OnscreenKey.KeyType.CAPITALIZE, 0, 3);
		OnscreenKey space = Key(go.transform, "space", OnscreenKey.KeyType.SPACE, 1, 3);
		OnscreenKey backspace = Key(go.transform, "backspace", OnscreenKey.KeyType.BACKSPACE, 2, 3);
		OnscreenKey done = Key(go.transform, "done", OnscreenKey.KeyType.CONFIRM, 1, 4);
		grid[0, 3] = kb.shiftKey.GetComponent<SquareNode>();
		grid[1, 3] = space.GetComponent<SquareNode>();
		grid[2, 3] = backspace.GetComponent<SquareNode>();
		keys.Add(kb.shiftKey.gameObject);
		keys.Add(space.gameObject);
		keys.Add(backspace.gameObject);
		keys.Add(done.gameObject);
		// Letter keys first, in letterGroups order, as OnScreenKeyboard.Setup expects.
		kb.optionObjects = keys.ToArray();

		// In this second pass every grid key already exists and gets links to its neighbours.
		// Edges get null, except southward from row 3, where all three bottom keys lead to done.
		SquareNode doneNode = done.GetComponent<SquareNode>();
		for (int x = 0; x < 3; x++)
		{
			for (int y = 0; y < 4; y++)
			{
				SquareNode n = grid[x, y];
				n.neighbors = new SquareNode[4];
				n.neighbors[(int)SquareNode.Adjacency.NORTH] = y > 0 ? grid[x, y - 1] : null;
				n.neighbors[(int)SquareNode.Adjacency.SOUTH] = y < 3 ? grid[x, y + 1] : doneNode;
				n.neighbors[(int)SquareNode.Adjacency.WEST] = x > 0 ? grid[x - 1, y] : null;
				n.neighbors[(int)SquareNode.Adjacency.EAST] = x < 2 ? grid[x + 1, y] : null;
			}
		}
		// Done gets a new four-entry array with only NORTH set, pointing to space in the middle
		// column; its other directions stay null.
		doneNode.neighbors = new SquareNode[4];
		doneNode.neighbors[(int)SquareNode.Adjacency.NORTH] = grid[1, 3];

		kb.cursor = Cursor(go.transform);
		return kb;
	}

	static OnscreenKey Key(Transform parent, string text, OnscreenKey.KeyType type, int x, int y)
	{
		// Keys sit 100 units apart per column and 60 per row going down, each 90 by 50. The
		// SquareNode's yCoord is the negated row, so rows grow downward in both the layout and the
		// node coordinates. For example, done at (1, 4) sits at (100, -240) with node coordinates
		// (1, -4).
		GameObject go = Make.Ui("Key " + text, parent);
		((RectTransform)go.transform).anchoredPosition = new Vector2(100f * x, -60f * y);
		((RectTransform)go.transform).sizeDelta = new Vector2(90f, 50f);
		OnscreenKey key = go.AddComponent<OnscreenKey>();
		key.keyType = type;
		key.text = Make.Label("Label", go.transform, text);
		SquareNode node = go.AddComponent<SquareNode>();
		node.xCoord = x;
		node.yCoord = -y;
		node.content = go;
		return key;
	}

	// ------------------------------------------------------------------ character select

	static PF_GameSetupUI BuildGameSetup(Transform canvas)
	{
		GameObject root = Make.Ui("GameSetupUI", canvas);
		PF_GameSetupUI ui = root.AddComponent<PF_GameSetupUI>();
		Sounds(ui);
		Make.Label("Title", root.transform, "CHARACTER SELECT");

		// Unlike the control mapping menu, this screen hands its back button to PF_GameSetupUI
		// directly through backButton.
		ui.backButton = HoldButtonUnder(root.transform, "BackButton", "Back", root, "ReturnToMenu", "Hold Back to leave");
		ui.characterGrid = BuildCharacterGrid(root.transform);

		// The slots' players come before the panels, so a slot reads its input before the profile
		// list or keyboard in its panel hands it back in the same frame.
		ui.setupPlayers = new PF_GameSetupPlayer[SetupSlots];
		ui.characterPanels = new PF_CharacterSelectPanel[SetupSlots];
		ui.cursors = new PF_CharacterSelectCursor[SetupSlots];
		for (int i = 0; i < SetupSlots; i++)
		{
			// Setup players are plain objects, each with a PhotonView whose viewID is fixed at 101
			// plus the slot. Slots 0 to 3 get 101 to 104, apart from the network manager's 900.
			// playerSlot and characterSlot both start as the slot index.
			GameObject player = Make.Go("SetupPlayer" + (i + 1), root.transform);
			PhotonView view = player.AddComponent<PhotonView>();
			view.viewID = 101 + i;
			PF_GameSetupPlayer setupPlayer = player.AddComponent<PF_GameSetupPlayer>();
			setupPlayer.playerSlot = i;
			setupPlayer.characterSlot = i;
			ui.setupPlayers[i] = setupPlayer;
		}
		for (int i = 0; i < SetupSlots; i++)
		{
			// The panel's profile list and keyboard name this slot's setup player object as their
			// message target, so their messages go to PF_GameSetupPlayer rather than to the panel.
			PF_CharacterSelectPanel panel = BuildPanel(root.transform, i, ui.setupPlayers[i].gameObject);
			// The mapper sits outside the panel, which hides itself while the mapper shows.
			panel.controlMapper = MappingUI(root.transform, i, null, "", "");
			// MappingUI names every copy MapInput, so renaming keeps the four copies under one
			// root apart, as Player1MapInput to Player4MapInput. These copies are built with no
			// exit target.
			panel.controlMapper.gameObject.name = "Player" + (i + 1) + "MapInput";
			// Hidden until the panel shows it; it wakes then.
			panel.controlMapper.gameObject.SetActive(false);
			ui.characterPanels[i] = panel;
			// The player and its panel are linked both ways: the array holds the panel by slot,
			// and the player holds the same panel.
			ui.setupPlayers[i].panel = panel;
		}
		for (int i = 0; i < SetupSlots; i++)
		{
			// Each cursor shows a P1 to P4 tag and lists that tag in deactivateForOtherPlayer. Its
			// own slot index is its single priority.
			PF_CharacterSelectCursor cursor = Make.UiWith<PF_CharacterSelectCursor>("P" + (i + 1) + "Cursor", root.transform);
			Make.Image("Frame", cursor.transform);
			GameObject tag = Make.Label("Tag", cursor.transform, "P" + (i + 1)).gameObject;
			cursor.deactivateForOtherPlayer = new GameObject[] { tag };
			cursor.deactivationPriorities = new int[] { i };
			ui.cursors[i] = cursor;
		}

		PF_AIDifficultyUI ai = Make.UiWith<PF_AIDifficultyUI>("AIDifficulty", root.transform);
		Make.Label("Title", ai.transform, "COMPUTER DIFFICULTY");
		// The difficulty text starts as NORMAL. Both arrows sit under one Arrows object, which the
		// script holds as arrows alongside each arrow separately.
		ai.aiLevelText = Make.Label("Level", ai.transform, "NORMAL");
		ai.arrows = Make.Ui("Arrows", ai.transform);
		ai.leftArrow = Make.Label("LeftArrow", ai.arrows.transform, "<").gameObject;
		ai.rightArrow = Make.Label("RightArrow", ai.arrows.transform, ">").gameObject;
		ui.aiDifficulty = ai;

		ui.startGameLabel = Make.Label("StartGameLabel", root.transform);
		return ui;
	}

	/// <summary>
	/// Every fighter in CharacterType order, then Random, five to a row. Only the demo fighters
	/// (and Random, which picks among them) are available.
	/// </summary>
	static SquareGraph BuildCharacterGrid(Transform parent)
	{
		// The grid holds every fighter plus one Random cell, and its height is count over five
		// rounded up. With 8 fighters, count is 9 and the height is (9 + 4) / 5 = 2.
		SquareGraph graph = Make.UiWith<SquareGraph>("CharacterGrid", parent);
		GameObject[] fighters = Fighters.All;
		int count = fighters.Length + 1;
		graph.width = GridColumns;
		graph.height = (count + GridColumns - 1) / GridColumns;

		SquareNode[] nodes = new SquareNode[count];
		for (int i = 0; i < count; i++)
		{
			// The index fighters.Length has no PF_Character. That cell is Random: it is named
			// RANDOM, shows a ? label and is set as available.
			PF_Character character = i < fighters.Length ? fighters[i].GetComponent<PF_Character>() : null;
			string name = character != null ? character.GetCharacterType().ToString() : "RANDOM";
			GameObject go = Make.Ui(name, graph.transform);
			// Cells sit 120 units apart, five per row. As with the keyboard, node coordinates use
			// the negated row.
			int x = i % GridColumns, y = i / GridColumns;
			((RectTransform)go.transform).anchoredPosition = new Vector2(120f * x, -120f * y);

			SquareNode node = go.AddComponent<SquareNode>();
			node.xCoord = x;
			node.yCoord = -y;
			node.content = go;

			PF_CharacterSelectButton button = go.AddComponent<PF_CharacterSelectButton>();
			button.character = character;
			button.buttonPortrait = Make.Image("Portrait", go.transform);
			button.characterSprite = Make.Blank("Portrait" + name);
			button.offset = Vector2.zero;
			if (character != null)
			{
				button.characterAnimator = PortraitController(name);
				// A fighter is available in the demo only if its CharacterType appears in
				// DemoFighters.
				button.availableInDemo = System.Array.IndexOf(DemoFighters, character.GetCharacterType()) >= 0;
			}
			else
			{
				Make.Label("Label", go.transform, "?");
				button.availableInDemo = true;
			}
			nodes[i] = node;
			graph.nodes.Add(node);
		}
		for (int i = 0; i < count; i++)
		{
			// Neighbours are linked without wrapping, and SOUTH and EAST also check count, so a
			// short last row leaves gaps. With 9 cells, cell 3 (x 3, row 0) links south to cell 8.
			// Cell 4 gets null because 9 is not below 9, and cell 8 has no east neighbour.
			int x = i % GridColumns, y = i / GridColumns;
			SquareNode n = nodes[i];
			n.neighbors = new SquareNode[4];
			n.neighbors[(int)SquareNode.Adjacency.NORTH] = y > 0 ? nodes[i - GridColumns] : null;
			n.neighbors[(int)SquareNode.Adjacency.SOUTH] = i + GridColumns < count ? nodes[i + GridColumns] : null;
			n.neighbors[(int)SquareNode.Adjacency.WEST] = x > 0 ? nodes[i - 1] : null;
			n.neighbors[(int)SquareNode.Adjacency.EAST] = x < GridColumns - 1 && i + 1 < count ? nodes[i + 1] : null;
		}
		return graph;
	}

	/// <summary>The portrait's looping idle animation.</summary>
	static RuntimeAnimatorController PortraitController(string name)
	{
		// Each fighter gets its own controller, named after it, with a single Idle state built
		// from a clip flagged to loop. Idle is also the default state.
		RuntimeAnimatorController controller = new RuntimeAnimatorController("Portrait" + name);
		controller.AddState("Idle", new AnimationClip("Portrait" + name + "Idle", 1f, true));
		controller.defaultState = "Idle";
		return controller;
	}

	static PF_CharacterSelectPanel BuildPanel(Transform parent, int slot, GameObject setupPlayer)
	{
		GameObject go = Make.Ui("Player" + (slot + 1) + "Panel", parent);
		PF_CharacterSelectPanel panel = go.AddComponent<PF_CharacterSelectPanel>();
		// index ties the panel to its slot. The portrait group holds the portrait image and a ?
		// display that the script reaches through randomDisplay.
		panel.index = slot;
		Make.Label("PlayerTitle", go.transform, "PLAYER " + (slot + 1));

		panel.portraitGroup = Make.Ui("PortraitGroup", go.transform);
		panel.characterPortrait = Make.Image("Portrait", panel.portraitGroup.transform);
		// The Animator is added on the portrait image's own object, so whatever controller it runs
		// animates that image.
		panel.portraitAnimator = panel.characterPortrait.gameObject.AddComponent<Animator>();
		panel.randomDisplay = Make.Ui("RandomDisplay", panel.portraitGroup.transform);
		Make.Label("Label", panel.randomDisplay.transform, "?");

		panel.infoGroup = Make.Ui("InfoGroup", go.transform);
		// Name, trait, special and cost labels start empty and are grouped under InfoGroup, which
		// the script holds as infoGroup.
		panel.characterNameLabel = Make.Label("Name", panel.infoGroup.transform);
		panel.characterTraitLabel = Make.Label("Trait", panel.infoGroup.transform);
		panel.characterSpecialLabel = Make.Label("Special", panel.infoGroup.transform);
		panel.costLabel = Make.Label("Cost", panel.infoGroup.transform);
		panel.compactPosition = (RectTransform)Make.Ui("CompactPosition", go.transform).transform;
		panel.handicapLabel = Make.Label("Handicap", go.transform);

		panel.joinText = Make.Ui("JoinText", go.transform);
		Make.Label("Label", panel.joinText.transform, "Press Submit to join!");
		panel.readyLabel = Make.Ui("ReadyLabel", go.transform);
		Make.Label("Label", panel.readyLabel.transform, "READY!");

		// Indexed by what the slot is doing: choosing a fighter, then ready.
		GameObject choosing = Make.Ui("ChoosingInstructions", go.transform);
		Make.Label("Label", choosing.transform, "Submit: choose   SwapPalette: colour   Info: details   Options: game rules");
		InputDisplay(choosing.transform);
		GameObject ready = Make.Ui("ReadyInstructions", go.transform);
		Make.Label("Label", ready.transform, "Submit: start   SwapPalette: profile name   Back: change fighter");
		InputDisplay(ready.transform);
		// Entry 0 is shown while choosing and entry 1 once ready. Each has its own
		// ControllerInputDisplay, so the key names shown can differ by controller.
		panel.toggleInstructions = new GameObject[] { choosing, ready };

		GameObject infoToggle = Make.Ui("InfoToggle", go.transform);
		Make.Label("Label", infoToggle.transform, "Info: portrait / details");
		// A single object showing the Info toggle hint, held in an array of one.
		panel.infoTogglesInstructions = new GameObject[] { infoToggle };

		// With no delete action, character select profile lists get no hold-to-delete button.
		// Cancelling sends ProfileSelectCancel, whereas the control mapping columns send
		// BackPressed.
		panel.profileSelector = ProfileSelector(go.transform, slot, setupPlayer, "OpenKeyboardForName", "NameSelected", "ProfileSelectCancel", null);
		// Cancelling the keyboard sends KeyboardCancel to the setup player, where the control
		// mapping column uses CancelName.
		panel.keyboard = Keyboard(go.transform, slot, setupPlayer, "SubmitName", "KeyboardCancel");
		return panel;
	}

	/// <summary>Which controls the instructions name: the keyboard's keys or the pad's buttons.</summary>
	static ControllerInputDisplay InputDisplay(Transform parent)
	{
		// One label per controller type. The keyboard text names fixed keys, while the pad text
		// names none.
		ControllerInputDisplay display = Make.UiWith<ControllerInputDisplay>("Controller", parent);
		display.keyboardDisplay = Make.Label("Keyboard", display.transform, "(keyboard: Enter, Tab, I, O, Esc)").gameObject;
		display.joystickDisplay = Make.Label("Pad", display.transform, "(pad)").gameObject;
		return display;
	}
}
