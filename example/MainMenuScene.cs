/*
 * Builds the main menu scene in code. On the first load it also creates the objects kept across
 * scenes: the game manager with its sound bank, plus the stats, input, network and Rewired
 * managers. It then builds a canvas and every menu panel under it, creating each UI object, adding
 * the panel's script and filling its fields. Shared helpers make the option rows and cursors and
 * set menu sounds, which come through Bank. Build creates the main menu first and stores several
 * later panels and the logo on it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using Rewired.Data;

/// <summary>
/// The PF_MainMenu scene as the editor would hold it: the objects that live for the session (built
/// on the first load only), and every menu panel with the fields its scripts read. Every panel is
/// active at load so that its Awake sets its instance; PF_MainMenu's Start and Enter hide the rest.
/// The panels of character select and control mapping are in MainMenuPanels.cs.
/// </summary>
public static partial class MainMenuScene
{
	/// <summary>The fighters that the demo leaves open on the character grid; the rest stay locked.</summary>
	public static readonly PF_Character.CharacterType[] DemoFighters = {
		PF_Character.CharacterType.LUCHADOR,
		PF_Character.CharacterType.NINJA,
		PF_Character.CharacterType.ROBOT,
		PF_Character.CharacterType.SCHOOLGIRL
	};

	// The bank built on the first load; later loads find it through PF_SoundBank.instance.
	static PF_SoundBank builtBank;

	/// <summary>
	/// Reads PF_SoundBank.instance first, so later loads use the surviving bank. builtBank is used
	/// only when no instance is registered yet.
	/// </summary>
	static PF_SoundBank Bank
	{
		get { return PF_SoundBank.instance != null ? PF_SoundBank.instance : builtBank; }
	}

	/// <summary>The scene builder for "PF_MainMenu".</summary>
	public static void Build()
	{
		// A null GameManager.instance marks the first load. Once the persistent objects exist and
		// survive the load, later builds skip them.
		if (GameManager.instance == null)
		{
			BuildPersistent();
		}

		Transform canvas = Make.Ui("Canvas").transform;

		// PF_MainMenu comes first, so its Start (which hides the other panels) runs before theirs.
		PF_MainMenu mainMenu = BuildMainMenu(canvas);
		// The logo is one object shared by the main and play menus, so both scripts refer to the
		// same instance.
		GameObject logo = Make.Ui("Logo", canvas);
		Make.Image("LogoImage", logo.transform);
		mainMenu.logo = logo;

		PF_PlayMenu playMenu = BuildPlayMenu(canvas);
		playMenu.logo = logo;
		PF_OptionsMenu optionsMenu = BuildOptionsMenu(canvas);
		// The control mapping and game rules panels are built here but not stored on the main
		// menu.
		BuildControlMappingMenu(canvas);
		BuildGameModeOptions(canvas);
		mainMenu.stageSelectUI = BuildStageSelect(canvas);

		// All three paged menus come from BuildHowToPlayMenu with Horizontal as the axis. Only the
		// fighter bios also get a PF_CharacterBioMenu.
		mainMenu.howToMenu = BuildHowToPlayMenu(canvas, "HowToPlayMenu", "How to play", HowToPlayPages(), "Horizontal");
		mainMenu.wantMoreMenu = BuildHowToPlayMenu(canvas, "WantMoreMenu", "Want more?", WantMorePages(), "Horizontal");
		mainMenu.characterBioMenu = BuildHowToPlayMenu(canvas, "CharacterBioMenu", "Fighters", BioPages(), "Horizontal");
		mainMenu.characterBioMenu.gameObject.AddComponent<PF_CharacterBioMenu>();
		// The how-to-play options panel is built after howToMenu because it takes that menu as a
		// reference.
		mainMenu.howToOptions = BuildHowToPlayOptions(canvas, mainMenu.howToMenu);

		mainMenu.gameSetupUI = BuildGameSetup(canvas);
	}

	// ------------------------------------------------------------------ persistent objects

	static void BuildPersistent()
	{
		// The AudioSource, VideoPlayer, GameManager and sound bank all share this one object, so a
		// single DontDestroyOnLoad keeps them all across scene changes.
		GameObject gm = Make.Go("GameManager");
		gm.AddComponent<AudioSource>();
		gm.AddComponent<VideoPlayer>();
		GameManager manager = gm.AddComponent<GameManager>();
		GameObject[] fighters = Fighters.All;
		// characters mirrors Fighters.All index for index, taking each prefab's PF_Character.
		manager.characters = new PF_Character[fighters.Length];
		for (int i = 0; i < fighters.Length; i++)
		{
			manager.characters[i] = fighters[i].GetComponent<PF_Character>();
		}
		// The loading screen prefab carries its own AudioListener child, a LoadingScreen script
		// and a Loading... label.
		manager.loadingScreenPrefab = Make.Prefab("LoadingScreen", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<LoadingScreen>();
			Make.With<AudioListener>("Listener", go.transform);
			Make.Label("LoadingLabel", go.transform, "Loading...");
		});
		// builtBank is set only here, on the first load. Bank returns it until
		// PF_SoundBank.instance is set.
		builtBank = BuildSoundBank(gm);
		Object.DontDestroyOnLoad(gm);

		// The stats and input managers are bare objects with one script each, both kept across
		// loads.
		Object.DontDestroyOnLoad(Make.With<PF_StatsManager>("PF_StatsManager").gameObject);
		Object.DontDestroyOnLoad(Make.With<PF_InputManager>("PF_InputManager").gameObject);

		GameObject network = Make.Go("PF_NetworkManager");
		PhotonView view = network.AddComponent<PhotonView>();
		// A fixed viewID of 900 keeps the network manager's PhotonView apart from the setup
		// players' 101 to 104.
		view.viewID = 900;
		network.AddComponent<PF_NetworkManager>();
		Object.DontDestroyOnLoad(network);

		// Rewired's input manager object: its UserDataStore is ReInput.userDataStore.
		Object.DontDestroyOnLoad(Make.With<UserDataStore_Profile>("Rewired Input Manager").gameObject);
	}

	/// <summary>A silent clip of the given length.</summary>
	static AudioClip Clip(string name, float seconds)
	{
		// The length in samples is seconds times the rate, truncated; 90 seconds gives 3,969,000
		// two-channel samples, and streaming is off.
		const int frequency = 44100;
		return AudioClip.Create(name, (int)(seconds * frequency), 2, frequency, false);
	}

	static PF_SoundBank BuildSoundBank(GameObject gm)
	{
		// The bank sits on the GameManager object, so it is kept across loads along with it.
		PF_SoundBank bank = gm.AddComponent<PF_SoundBank>();
		bank.titleMusic = Clip("TitleMusic", 90f);
		bank.menuCycle = Clip("MenuCycle", 0.15f);
		bank.optionConfirmed = Clip("OptionConfirmed", 0.4f);
		bank.invalidSelection = Clip("InvalidSelection", 0.3f);
		bank.playerJoined = Clip("PlayerJoined", 0.6f);
		bank.playerLevelUp = Clip("PlayerLevelUp", 1.2f);
		bank.uiSlide = Clip("UISlide", 0.4f);
		bank.roundStart = Clip("RoundStart", 1.5f);
		bank.timerCountDown = Clip("TimerCountDown", 0.5f);
		bank.suddenDeath = Clip("SuddenDeath", 1.5f);
		bank.ko = Clip("KO", 1.5f);
		bank.soundLevelUp = Clip("SoundLevelUp", 0.8f);
		bank.superMeterFull = Clip("SuperMeterFull", 0.8f);
		bank.secondWind = Clip("SecondWind", 1f);
		bank.blockSelect = Clip("BlockSelect", 0.1f);
		bank.blockSwap = Clip("BlockSwap", 0.15f);
		bank.cancelSwap = Clip("CancelSwap", 0.15f);
		bank.blockLanding = Clip("BlockLanding", 0.1f);
		bank.blockInstantDrop = Clip("BlockInstantDrop", 0.2f);
		bank.waveMovementSound = Clip("WaveMovement", 1f);
		bank.waveCrash = Clip("WaveCrash", 0.6f);
		bank.waveExplosion = Clip("WaveExplosion", 0.8f);
		bank.attackInterrupt = Clip("AttackInterrupt", 0.5f);
		// Four buildup clips, named BarrierBuildup1 to BarrierBuildup4, each half a second long.
		bank.barrierBuildup = new AudioClip[4];
		for (int i = 0; i < bank.barrierBuildup.Length; i++)
		{
			bank.barrierBuildup[i] = Clip("BarrierBuildup" + (i + 1), 0.5f);
		}
		return bank;
	}

	// ------------------------------------------------------------------ shared pieces

	/// <summary>A menu option: an object named for the option with a label saying what it is.</summary>
	static GameObject Option(string name, Transform parent, string text, int row)
	{
		// Rows stack 60 units apart going down from the parent's origin, each 400 by 50: row 0
		// sits at 0 and row 3 at -180. Most menus start at row 1, below the title; the main menu
		// starts at row 0.
		GameObject option = Make.Ui(name, parent);
		((RectTransform)option.transform).anchoredPosition = new Vector2(0f, -60f * row);
		((RectTransform)option.transform).sizeDelta = new Vector2(400f, 50f);
		Make.Label("Label", option.transform, text);
		return option;
	}

	static GameObject Cursor(Transform parent)
	{
		// The cursor is a bare object with an image. Each script moves it itself.
		GameObject cursor = Make.Ui("Cursor", parent);
		Make.Image("CursorImage", cursor.transform);
		return cursor;
	}

	static void Sounds(MenuBase menu)
	{
		// Only the move and choose sounds are set here. The stage select sets its invalid sound
		// itself, and the main menu sets only its move sound, without calling Sounds.
		menu.moveCursorSound = Bank.menuCycle;
		menu.chooseSelectionSound = Bank.optionConfirmed;
	}

	// ------------------------------------------------------------------ main menu

	static PF_MainMenu BuildMainMenu(Transform canvas)
	{
		GameObject root = Make.Ui("MainMenu", canvas);
		PF_MainMenu menu = root.AddComponent<PF_MainMenu>();
		menu.moveCursorSound = Bank.menuCycle;
		// The main menu sets its own changeDelay of 0.25, the same as the on-screen keyboard.
		menu.changeDelay = 0.25f;
		Make.Label("Title", root.transform, "MAIN MENU");

		// A column of buttons in MenuOptions order, wrapping top to bottom.
		string[] names = { "Play", "How to play", "Options", "Want more", "Exit" };
		string[] texts = { "PLAY", "HOW TO PLAY", "OPTIONS", "WANT MORE?", "EXIT" };
		SquareNode[] nodes = new SquareNode[names.Length];
		menu.optionObjects = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// Each button gets an Image, a Button and a PF_MainMenuButton whose buttonValue is its
			// index. It also gets a SquareNode in one column at x 0, with yCoord set to the
			// negated index.
			GameObject button = Option(names[i], root.transform, texts[i], i);
			button.AddComponent<Image>().sprite = Make.Blank(names[i]);
			button.AddComponent<Button>();
			button.AddComponent<PF_MainMenuButton>().buttonValue = i;
			nodes[i] = button.AddComponent<SquareNode>();
			nodes[i].content = button;
			nodes[i].xCoord = 0;
			nodes[i].yCoord = -i;
			menu.optionObjects[i] = button;
		}
		for (int i = 0; i < nodes.Length; i++)
		{
			nodes[i].neighbors = new SquareNode[4];
			// Vertical links wrap. With five options, NORTH of Play (0) is (0 + 4) % 5 = 4, Exit,
			// and SOUTH of Exit is (4 + 1) % 5 = 0. EAST and WEST stay null in the new array.
			nodes[i].neighbors[(int)SquareNode.Adjacency.NORTH] = nodes[(i + nodes.Length - 1) % nodes.Length];
			nodes[i].neighbors[(int)SquareNode.Adjacency.SOUTH] = nodes[(i + 1) % nodes.Length];
		}
		// The selection starts on Play, the first node.
		menu.selectedNode = nodes[0];
		menu.cursor = Cursor(root.transform);
		return menu;
	}

	// ------------------------------------------------------------------ play menu

	static PF_PlayMenu BuildPlayMenu(Transform canvas)
	{
		GameObject root = Make.Ui("PlayMenu", canvas);
		PF_PlayMenu menu = root.AddComponent<PF_PlayMenu>();
		Sounds(menu);
		Make.Label("Title", root.transform, "CHOOSE A MODE");

		// PF_PlayMenu.MenuOptions order.
		string[] names = { "Versus", "Endless", "Targets", "Practice", "Online", "Doubles" };
		string[] texts = { "VERSUS", "ENDLESS", "TARGETS", "PRACTICE", "ONLINE", "DOUBLES" };
		menu.optionObjects = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			menu.optionObjects[i] = Option(names[i], root.transform, texts[i], i + 1);
		}
		// Six descriptions, one per mode, in the same order as the option rows.
		menu.modeDescriptions = new string[] {
			"Battle a friend head to head. Crash waves into each other and push the line into their half.",
			"Survive as long as you can while the blocks keep coming. How high can you score?",
			"Break the targets with your waves before time runs out.",
			"Sharpen your skills against the computer.",
			"Battle someone over the network.",
			"Two teams of two: tag in your partner and take turns on the board."
		};
		menu.cursor = Cursor(root.transform);
		menu.descriptionLabel = Make.Label("Description", root.transform);
		menu.numberOfPlayersLabel = Make.Label("NumberOfPlayers", root.transform);

		GameObject players = Make.Ui("PlayerImages", root.transform);
		players.AddComponent<HorizontalLayoutGroup>();
		// Four player images placed side by side by the horizontal layout group.
		menu.playerImages = new GameObject[4];
		for (int i = 0; i < menu.playerImages.Length; i++)
		{
			menu.playerImages[i] = Make.Image("Player" + (i + 1), players.transform).gameObject;
		}

		GameObject demo = Make.Ui("DemoIndicator", root.transform);
		Make.Label("Label", demo.transform, "Not available in the demo!");
		menu.demoIndicator = demo;
		return menu;
	}

	// ------------------------------------------------------------------ options

	static PF_OptionsMenu BuildOptionsMenu(Transform canvas)
	{
		GameObject root = Make.Ui("OptionsMenu", canvas);
		PF_OptionsMenu menu = root.AddComponent<PF_OptionsMenu>();
		Sounds(menu);
		Make.Label("Title", root.transform, "OPTIONS");

		// PF_OptionsMenu.MenuOptions order.
		GameObject controls = Option("Controls", root.transform, "CONTROLS", 1);
		GameObject resolution = Option("Resolution", root.transform, "RESOLUTION", 2);
		// The resolution and fullscreen rows each get a Value label that the script fills in.
		menu.resolution = Make.Label("Value", resolution.transform);
		GameObject fullscreen = Option("Fullscreen", root.transform, "FULLSCREEN", 3);
		menu.fullScreenStatus = Make.Label("Value", fullscreen.transform);
		GameObject sfx = Option("SFX volume", root.transform, "SFX VOLUME", 4);
		menu.sfxSlider = Make.UiWith<Slider>("Slider", sfx.transform);
		// The listeners ignore the slider value, so every change calls the menu handler with no
		// arguments.
		menu.sfxSlider.onValueChanged.AddListener(v => menu.SFXSliderChange());
		GameObject music = Option("Music volume", root.transform, "MUSIC VOLUME", 5);
		menu.musicSlider = Make.UiWith<Slider>("Slider", music.transform);
		menu.musicSlider.onValueChanged.AddListener(v => menu.MusicSliderChange());
		menu.optionObjects = new GameObject[] { controls, resolution, fullscreen, sfx, music };

		menu.cursor = Cursor(root.transform);
		return menu;
	}

	// ------------------------------------------------------------------ game rules

	static PF_GameModeOptionsUI BuildGameModeOptions(Transform canvas)
	{
		GameObject root = Make.Ui("GameModeOptions", canvas);
		PF_GameModeOptionsUI menu = root.AddComponent<PF_GameModeOptionsUI>();
		Sounds(menu);
		Make.Label("Title", root.transform, "GAME RULES");

		// PF_GameModeOptionsUI.MenuOptions order; every row but RESET shows a value between arrows.
		string[] names = { "Points to win", "Time", "Starting speed", "Max speed", "Player 1 handicap", "Player 2 handicap",
			"Hits to win", "Board width", "Board height", "Invert", "Reset" };
		string[] texts = { "POINTS TO WIN", "TIME", "STARTING SPEED", "MAX SPEED", "PLAYER 1 HANDICAP", "PLAYER 2 HANDICAP",
			"HITS TO WIN", "BOARD WIDTH", "BOARD HEIGHT", "INVERT SIDES", "RESET TO DEFAULTS" };
		menu.optionObjects = new GameObject[names.Length];
		// There is one value indicator fewer than there are rows. The loop gives rows 0 to 9 an
		// indicator and leaves Reset, the eleventh row, without one.
		menu.optionValueDisplay = new PF_GameOptionsIndicator[names.Length - 1];
		menu.handicapLabels = new TextMeshProUGUI[2];
		for (int i = 0; i < names.Length; i++)
		{
			GameObject row = Option(names[i], root.transform, texts[i], i + 1);
			menu.optionObjects[i] = row;
			if (i < menu.optionValueDisplay.Length)
			{
				PF_GameOptionsIndicator indicator = Make.UiWith<PF_GameOptionsIndicator>("Value", row.transform);
				indicator.leftArrow = Make.Label("LeftArrow", indicator.transform, "<").gameObject;
				indicator.valueText = Make.Label("ValueText", indicator.transform);
				indicator.rightArrow = Make.Label("RightArrow", indicator.transform, ">").gameObject;
				menu.optionValueDisplay[i] = indicator;
			}
		}
		// GetComponentInChildren finds the first TextMeshProUGUI under the row. Option adds its
		// caption label before the indicator's labels, so the handicap labels are the row captions
		// rather than the values.
		menu.handicapLabels[0] = menu.optionObjects[(int)PF_GameModeOptionsUI.MenuOptions.PLAYER_1_HANDICAP].GetComponentInChildren<TextMeshProUGUI>();
		menu.handicapLabels[1] = menu.optionObjects[(int)PF_GameModeOptionsUI.MenuOptions.PLAYER_2_HANDICAP].GetComponentInChildren<TextMeshProUGUI>();
		// One description per row in the same order, Reset included.
		menu.optionDescriptions = new string[] {
			"How many rounds a player must win to take the match.",
			"How long each round lasts, in seconds.",
			"How fast the blocks rise at the start of a round.",
			"The fastest the blocks can rise as the round goes on.",
			"Shields that protect the left player from the first hits.",
			"Shields that protect the right player from the first hits.",
			"How many hits push the line all the way and win the round.",
			"How many columns the board has.",
			"How many rows the board has.",
			"Swap the sides the two players play on.",
			"Put every rule back to its default."
		};
		menu.cursor = Cursor(root.transform);
		menu.modeNameText = Make.Label("ModeName", root.transform);
		menu.descriptionText = Make.Label("Description", root.transform);
		return menu;
	}

	// ------------------------------------------------------------------ stage select

	static PF_StageSelectUI BuildStageSelect(Transform canvas)
	{
		GameObject root = Make.Ui("StageSelect", canvas);
		PF_StageSelectUI menu = root.AddComponent<PF_StageSelectUI>();
		Sounds(menu);
		menu.invalidSelectionSound = Bank.invalidSelection;
		Make.Label("Title", root.transform, "STAGE SELECT");

		// A two by two grid of the four stages that wraps every way, so every direction leads
		// somewhere.
		SquareGraph graph = Make.UiWith<SquareGraph>("StageGrid", root.transform);
		graph.width = 2;
		graph.height = 2;
		PF_Environment.EnvironmentType[] types = {
			PF_Environment.EnvironmentType.TRAINING, PF_Environment.EnvironmentType.FOREST,
			PF_Environment.EnvironmentType.CITY, PF_Environment.EnvironmentType.PARK
		};
		SquareNode[,] grid = new SquareNode[2, 2];
		for (int i = 0; i < types.Length; i++)
		{
			int x = i % 2, y = i / 2;
			// The display name from PF_EnvironmentManager serves as both the object name and the
			// label text.
			GameObject node = Make.Ui(PF_EnvironmentManager.GetEnvironmentDisplayName(types[i]), graph.transform);
			((RectTransform)node.transform).anchoredPosition = new Vector2(200f * x, -200f * y);
			Make.Image("Thumbnail", node.transform);
			Make.Label("Label", node.transform, PF_EnvironmentManager.GetEnvironmentDisplayName(types[i]));
			SquareNode square = node.AddComponent<SquareNode>();
			square.xCoord = x;
			square.yCoord = -y;
			square.content = node;
			PF_StageSelectButton button = node.AddComponent<PF_StageSelectButton>();
			button.type = types[i];
			button.previewSprite = Make.Blank("Preview" + types[i]);
			// Each button gets its own preview material from the UI/StagePreview shader, named
			// after its stage type.
			button.previewMaterial = new Material(Shader.Find("UI/StagePreview"));
			button.previewMaterial.name = "Preview" + types[i];
			// Every stage is marked as having its gimmick available.
			button.gimmickAvailable = true;
			grid[x, y] = square;
			graph.nodes.Add(square);
		}
		// With two columns and two rows, (y + 1) % 2 and (x + 1) % 2 map 0 to 1 and 1 to 0. So
		// NORTH and SOUTH both lead to the other row, and EAST and WEST both to the other column.
		for (int x = 0; x < 2; x++)
		{
			for (int y = 0; y < 2; y++)
			{
				SquareNode n = grid[x, y];
				n.neighbors = new SquareNode[4];
				n.neighbors[(int)SquareNode.Adjacency.NORTH] = grid[x, (y + 1) % 2];
				n.neighbors[(int)SquareNode.Adjacency.SOUTH] = grid[x, (y + 1) % 2];
				n.neighbors[(int)SquareNode.Adjacency.EAST] = grid[(x + 1) % 2, y];
				n.neighbors[(int)SquareNode.Adjacency.WEST] = grid[(x + 1) % 2, y];
			}
		}

		// The stage cursor reuses the character select cursor with empty deactivation arrays,
		// since it has no player tag to hide.
		PF_CharacterSelectCursor cursor = Make.UiWith<PF_CharacterSelectCursor>("StageCursor", root.transform);
		Make.Image("Frame", cursor.transform);
		cursor.deactivateForOtherPlayer = new GameObject[0];
		cursor.deactivationPriorities = new int[0];
		menu.stageSelectCursor = cursor;

		menu.stagePreviewImage = Make.Image("StagePreview", root.transform);
		menu.levelNameLabel = Make.Label("LevelName", root.transform);
		menu.gimmickTitle = Make.Label("GimmickTitle", root.transform);
		menu.descriptionLabel = Make.Label("Description", root.transform);

		GameObject mode = Make.Ui("Mode", root.transform);
		menu.modeTitle = Make.Label("ModeTitle", mode.transform);
		Make.Label("Hint", mode.transform, "SwapPalette: standard / gimmick");
		menu.modeObject = mode;

		menu.startGameLabel = Make.Label("StartGameLabel", root.transform);

		// The rules readout starts with fixed texts of 120, 2, 0 and 10 for time, points, starting
		// speed and max speed.
		PF_GameRulesUI rules = Make.UiWith<PF_GameRulesUI>("GameRules", root.transform);
		Make.Label("TimeCaption", rules.transform, "Time");
		rules.timeLabel = Make.Label("Time", rules.transform, "120");
		Make.Label("PointsCaption", rules.transform, "Points to win");
		rules.pointsLabel = Make.Label("Points", rules.transform, "2");
		Make.Label("SpeedCaption", rules.transform, "Starting speed");
		rules.speedLabel = Make.Label("Speed", rules.transform, "0");
		Make.Label("MaxCaption", rules.transform, "Max speed");
		rules.maxLabel = Make.Label("Max", rules.transform, "10");
		return menu;
	}

	// ------------------------------------------------------------------ how to play

	static PF_HowToPlayMenu BuildHowToPlayMenu(Transform canvas, string name, string title, string[] pages, string axis)
	{
		GameObject root = Make.Ui(name, canvas);
		Make.Label("Title", root.transform, title);

		GameObject pageRoot = Make.Ui("Pages", root.transform);
		ObjectConveyor conveyor = pageRoot.AddComponent<ObjectConveyor>();
		conveyor.objects = new GameObject[pages.Length];
		// One page object per string, each with its text and a counter such as Page 2 of 5. The
		// conveyor holds the pages in order.
		for (int i = 0; i < pages.Length; i++)
		{
			GameObject page = Make.Ui("Page" + (i + 1), pageRoot.transform);
			Make.Label("Text", page.transform, pages[i]);
			Make.Label("PageNumber", page.transform, "Page " + (i + 1) + " of " + pages.Length);
			conveyor.objects[i] = page;
		}

		ActivationSelector selector = root.AddComponent<ActivationSelector>();
		// The activation selector gets the page root as its only object.
		selector.objects = new GameObject[] { pageRoot };

		PF_HowToPlayMenu menu = root.AddComponent<PF_HowToPlayMenu>();
		Sounds(menu);
		menu.conveyor = conveyor;
		menu.selector = selector;
		// axis is passed through unchanged to menuAxis; every caller in Build passes Horizontal.
		menu.menuAxis = axis;
		menu.changeDelay = 0.3f;

		GameObject scroll = Make.Ui("ScrollOptions", root.transform);
		Make.Label("Previous", scroll.transform, "<");
		Make.Label("Next", scroll.transform, ">");
		menu.scrollOptions = scroll;

		// PF_HowToPlayMenu.Options: EXIT only.
		menu.optionObjects = new GameObject[] { Option("Exit", root.transform, "SUBMIT: MAIN MENU   BACK: RETURN", 8) };
		// The single exit option sits at row 8, below the pages, as the one entry the menu's
		// options hold.
		menu.cursor = Cursor(root.transform);
		return menu;
	}

	static PF_HowToPlayOptions BuildHowToPlayOptions(Transform canvas, PF_HowToPlayMenu howToMenu)
	{
		GameObject root = Make.Ui("HowToPlayOptions", canvas);
		PF_HowToPlayOptions menu = root.AddComponent<PF_HowToPlayOptions>();
		Sounds(menu);
		Make.Label("Title", root.transform, "HOW TO PLAY");
		// PF_HowToPlayOptions.Options order.
		menu.optionObjects = new GameObject[] {
			Option("How to play", root.transform, "HOW TO PLAY", 1),
			Option("Tutorial", root.transform, "TUTORIAL", 2)
		};
		menu.cursor = Cursor(root.transform);
		// This is the same menu object that Build also stores on the main menu.
		menu.howToMenu = howToMenu;
		return menu;
	}

	static string[] HowToPlayPages()
	{
		// The pages mix fixed English text with strings looked up by key through I2 Localization's
		// LocalizationManager. Only the looked-up parts follow the current language.
		return new string[] {
			"Each player has a cursor on their half of the board. " + I2.Loc.LocalizationManager.GetTranslation("UI_MOVE_INSTRUCTIONS"),
			I2.Loc.LocalizationManager.GetTranslation("UI_SWAP_INSTRUCTIONS") + " " + I2.Loc.LocalizationManager.GetTranslation("UI_CANCEL_INSTRUCTIONS"),
			I2.Loc.LocalizationManager.GetTranslation("UI_ATTACK_INSTRUCTIONS") + " Groups of one colour make the waves.",
			"Waves crash into the other player's waves; what is left builds barriers. A wave that gets through hits, and pushes the line into the loser's half.",
			I2.Loc.LocalizationManager.GetTranslation("UI_HYPE_INSTRUCTIONS")
		};
	}

	static string[] WantMorePages()
	{
		return new string[] {
			"This demo has a few fighters and the Versus and Practice modes.",
			"The full game has all 19 fighters, Endless, Targets, Doubles and Online play.",
			"Support us to get it!"
		};
	}

	/// <summary>A page for each fighter, with its name, trait and special.</summary>
	static string[] BioPages()
	{
		// One page per fighter in Fighters.All order, in three lines: the display name, then the
		// trait name and description, then the special name and description.
		GameObject[] fighters = Fighters.All;
		List<string> pages = new List<string>();
		foreach (GameObject f in fighters)
		{
			PF_Character c = f.GetComponent<PF_Character>();
			pages.Add(c.GetDisplayName() + "\n" + c.GetTraitName() + ": " + c.GetTraitDescription() + "\n" + c.GetSpecialName() + ": " + c.GetSpecialDescription());
		}
		return pages.ToArray();
	}
}
