/*
 * Builds the PF_Gameplay scene objects and the prefab assets they point at. Build first runs
 * BuildPrefabs, which runs BuildShared to fill the static prefab fields (cells, blocks, shields,
 * effects, popups), then makes the five mode prefabs. After that it makes the camera, environment
 * manager, playfield, HUD canvas, factory and gameplay manager, wiring the prefabs into their
 * fields. The static fields outlive scene loads. BuildShared rebuilds them only when cellPrefab
 * reads as null, and then it also drops modePrefabs so the modes are rebuilt against the new
 * shared prefabs. Modes that hold a character instantiate from Fighters.All, which builds the
 * fighters on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// The PF_Gameplay scene as the editor would hold it: the gameplay manager with its five mode
/// prefabs and effect prefabs, the factory, the playfield with its cell, block, barrier, shield
/// and marker prefabs, the stage manager, the camera and the HUD canvas (PF_UI, both player HUDs,
/// pause, end of round, end of game stats and the XP screen). Art is blank.
/// </summary>
public static class GameplayScene
{
	// Prefabs are assets: made once and kept through scene loads (made again after a host reset).
	static GameObject cellPrefab;
	/// <summary>
	/// The mode's fallback block. BuildShared makes it red, separate from the five coloured pool
	/// prefabs below.
	/// </summary>
	static GameObject blockPrefab;
	/// <summary>
	/// One block prefab per PlayColors entry, in the same order, so an index into PlayColors is
	/// also an index here.
	/// </summary>
	static GameObject[] colorBlockPrefabs;
	static GameObject gimmickBlockPrefab;
	static GameObject shieldPrefab;
	static GameObject[] modePrefabs;
	/// <summary>
	/// Effect prefabs handed to PF_GameplayManager by Build. Each is created once in BuildShared.
	/// </summary>
	static GameObject explosionTriggerPrefab, attackInterruptPrefab, stunEffectPrefab, hypeReadyPrefab;
	static GameObject parryEffect, parryHighlight, afterImageTrailPrefab, waveCrashEffect, controlsPrefab;
	/// <summary>
	/// UI prefabs that are read by the HUD, the stats screen, the score display and the targets.
	/// BuildShared makes them before any mode is built.
	/// </summary>
	static GameObject popupPrefab, statPrefab, scorePopupPrefab, crashedPopupPrefab;

	/// <summary>The five block colours that come out of the random pools.</summary>
	public static readonly PF_Block.BlockColor[] PlayColors = {
		PF_Block.BlockColor.RED, PF_Block.BlockColor.GREEN, PF_Block.BlockColor.BLUE,
		PF_Block.BlockColor.YELLOW, PF_Block.BlockColor.PURPLE
	};

	/// <summary>The playfield's block prefab of one colour (also what the stage pools hold).</summary>
	public static GameObject BlockOfColor(PF_Block.BlockColor color)
	{
		// BlockOfColor can be called from outside before Build has run, so it makes sure the block
		// prefabs exist first.
		BuildShared();
		// GIMMICK is not in PlayColors, so it is answered before the index lookup.
		if (color == PF_Block.BlockColor.GIMMICK) return gimmickBlockPrefab;
		// For example, BLUE sits at index 2 of PlayColors and so gets colorBlockPrefabs[2]. A
		// colour that is neither GIMMICK nor in PlayColors gives index -1, and the array access
		// throws.
		return colorBlockPrefabs[System.Array.IndexOf(PlayColors, color)];
	}

	/// <summary>Builds every object of PF_Gameplay. Run it inside the scene's builder.</summary>
	public static void Build()
	{
		// Comes before every scene object, because the manager's fields below take the mode and
		// effect prefabs this creates.
		BuildPrefabs();

		// Camera first: the playfield and the camera controller read Camera.main.
		PF_CameraController cameraController = Make.With<PF_CameraController>("CameraRig");
		// The camera is a child of the rig, so the controller moves it by moving its own
		// transform.
		Camera camera = Make.With<Camera>("Main Camera", cameraController.transform);
		// The MainCamera tag is what Camera.main looks for.
		camera.gameObject.tag = "MainCamera";
		camera.fieldOfView = 30f;
		// The camera sits 9 up and 13 back from the origin and is pitched down 35 degrees.
		camera.transform.position = new Vector3(0f, 9f, -13f);
		camera.transform.rotation = Quaternion.Euler(35f, 0f, 0f);
		camera.gameObject.AddComponent<AudioListener>();
		// The controller is handed its camera directly rather than searching for one.
		cameraController.myCamera = camera;

		PF_EnvironmentManager environment = Make.With<PF_EnvironmentManager>("EnvironmentManager");
		// Every stage path from Stages.Paths goes to the environment manager.
		environment.environmentPaths = Stages.Paths;

		// The playfield is made after the tagged camera exists, as the comment above requires.
		PF_Playfield playfield = BuildPlayfield();
		BuildUI();

		// The factory's up axis runs along the playfield's rows (world z): a block spawned "one
		// above" the block below it in the factory's space (PF_GameplayManager.SpawnBlock) starts
		// one row higher.
		Factory factory = Make.With<Factory>("Factory");
		// The factory sits at the world origin. Its space therefore differs from world space only
		// by the rotation below.
		factory.transform.position = Vector3.zero;
		factory.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

		GameObject managerObject = Make.Go("GameplayManager");
		// The manager's object carries a PhotonView, just as every fighter prefab's root does.
		managerObject.AddComponent<PhotonView>();
		PF_GameplayManager manager = managerObject.AddComponent<PF_GameplayManager>();
		manager.sceneName = "PF_Gameplay";
		manager.playfield = playfield;
		manager.factory = factory;
		// The array is in this order: standard, tutorial, survival, targets, tag team (see
		// BuildPrefabs).
		manager.modePrefabs = modePrefabs;
		// Exactly two teams. Slot 0 is the left side and slot 1 the right, and both are children
		// of the manager object.
		manager.teams = new PF_Team[2];
		for (int i = 0; i < 2; i++)
		{
			// Slot 0 is named "Team Left" and slot 1 "Team Right".
			PF_Team team = Make.With<PF_Team>(i == 0 ? "Team Left" : "Team Right", managerObject.transform);
			team.teamSlot = i;
			// Tag-team partners stand a little apart so both show.
			team.offsets = new Vector3[] { Vector3.zero, new Vector3(i == 0 ? -0.3f : 0.3f, 0f, 0.3f) };
			manager.teams[i] = team;
		}
		// The time-scale tween lives under the manager object under the name "TimeDilation".
		Make.With<TimeScaleTween>("TimeDilation", managerObject.transform);
		manager.waveCrashEffect = waveCrashEffect;
		manager.explosionTriggerPrefab = explosionTriggerPrefab;
		manager.attackInterruptPrefab = attackInterruptPrefab;
		manager.stunEffectPrefab = stunEffectPrefab;
		manager.hypeReadyPrefab = hypeReadyPrefab;
		manager.parryEffect = parryEffect;
		manager.parryHighlight = parryHighlight;
		manager.afterImageTrailPrefab = afterImageTrailPrefab;
		manager.controlsPrefab = controlsPrefab;
		// A reddish colour for index 0 and a bluish one for index 1. This matches the
		// left-then-right order of PF_UI.playerColors in BuildUI.
		manager.hypeEffectColors = new Color[] { new Color(1f, 0.3f, 0.3f), new Color(0.3f, 0.5f, 1f) };
	}

	// ------------------------------------------------------------------ prefabs

	static void BuildPrefabs()
	{
		// BuildShared may have just cleared modePrefabs after a reset, which forces the rebuild
		// below.
		BuildShared();
		// modePrefabs[0] is checked as well as the array, because the array can survive while its
		// objects are destroyed. In that case modePrefabs[0] compares equal to null.
		if (modePrefabs != null && modePrefabs[0] != null) return;
		// The modes read the shared block prefabs and instantiate fighters, so they can only be
		// built after BuildShared.
		modePrefabs = new GameObject[] {
			MakeStandardMode("PF_GameModeStandard", false),
			MakeTutorialMode(),
			MakeSurvivalMode(),
			MakeTargetsMode(),
			MakeStandardMode("PF_GameModeTagTeam", true)
		};
	}

	/// <summary>The prefabs that need no fighter: cells, blocks, shields, effects and UI parts.</summary>
	static void BuildShared()
	{
		// cellPrefab stands for all of the shared prefabs. Once it has been destroyed, every one
		// of them is rebuilt together.
		if (cellPrefab != null) return;
		// The old mode prefabs point at the old block prefabs. Clearing the array makes
		// BuildPrefabs build them again.
		modePrefabs = null;

		// The cell prefab is also SquareGraph's node prefab (see BuildPlayfield).
		cellPrefab = Make.Prefab("Cell", go => go.AddComponent<PF_Cell>());

		// The plain "Block" prefab is red. Each coloured prefab after it takes the enum name, for
		// example "BlockRED".
		blockPrefab = MakeBlock("Block", PF_Block.BlockColor.RED);
		colorBlockPrefabs = new GameObject[PlayColors.Length];
		for (int i = 0; i < PlayColors.Length; i++)
			colorBlockPrefabs[i] = MakeBlock("Block" + PlayColors[i], PlayColors[i]);
		gimmickBlockPrefab = MakeBlock("BlockGIMMICK", PF_Block.BlockColor.GIMMICK);
		shieldPrefab = MakeShield();

		// A trigger box 2.5 wide, 2 high and 1.5 deep, with a blast renderer. It switches itself
		// off after 0.4.
		explosionTriggerPrefab = Make.Prefab("ExplosionTrigger", go =>
		{
			go.AddComponent<PF_ExplosionTrigger>();
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2.5f, 2f, 1.5f);
			Renderer(Make.Go("Blast", go.transform), "Explosion");
			go.AddComponent<TimedActivation>().activeTime = 0.4f;
		});
		// This uses the particle Effect defined in this class, not FighterParts.Effect.
		attackInterruptPrefab = Effect("AttackInterrupt", 0.5f);
		// The stun stars get no TimedActivation, so nothing on the prefab switches them off.
		stunEffectPrefab = Make.Prefab("StunEffect", go => Sprite(Make.Go("Stars", go.transform), "Stun"));
		hypeReadyPrefab = Make.Prefab("HypeReady", go =>
		{
			// AfterImage is given a lifeTime of 0.5 here, and 0.3 for the trail below.
			go.AddComponent<AfterImage>().lifeTime = 0.5f;
			Sprite(Make.Go("Image", go.transform), "HypeReady");
		});
		afterImageTrailPrefab = Make.Prefab("AfterImageTrail", go =>
		{
			go.AddComponent<AfterImage>().lifeTime = 0.3f;
			Sprite(Make.Go("Image", go.transform), "AfterImage");
		});
		parryEffect = Effect("ParryEffect", 0.5f);
		parryHighlight = Make.Prefab("ParryHighlight", go =>
		{
			// The highlight has an AudioSource on its root and a mask sprite on a child. It
			// switches itself off after 0.5.
			PF_ParryHighlight h = go.AddComponent<PF_ParryHighlight>();
			go.AddComponent<AudioSource>();
			h.maskSprite = Sprite(Make.Go("Mask", go.transform), "ParryMask");
			go.AddComponent<TimedActivation>().activeTime = 0.5f;
		});
		waveCrashEffect = Effect("WaveCrashEffect", 0.5f);
		// crashedPopupPrefab has to exist before MakeTarget reads it. Building it here, ahead of
		// any mode, guarantees that.
		crashedPopupPrefab = Effect("TargetHitPopup", 0.75f);
		controlsPrefab = Make.Prefab("ControlsDisplay", go =>
		{
			PF_ControlsDisplay d = go.AddComponent<PF_ControlsDisplay>();
			d.buttonImage = Make.Image("Button", go.transform);
			d.commandLabel = UText("Command", go.transform, "");
			// Three button sprites in the order attack, swap, hype.
			d.buttonSprites = new Sprite[] { Make.Blank("AttackButton"), Make.Blank("SwapButton"), Make.Blank("HypeButton") };
		});
		// The popups are made through UiPrefab, so their roots have a RectTransform as UI elements
		// need.
		popupPrefab = UiPrefab("Popup", go =>
		{
			go.AddComponent<PF_Popup>().popupText = Make.Label("Text", go.transform);
		});
		statPrefab = UiPrefab("StatElement", go =>
		{
			PF_StatElement s = go.AddComponent<PF_StatElement>();
			s.title = Make.Label("Title", go.transform);
			s.value = Make.Label("Value", go.transform);
		});
		scorePopupPrefab = UiPrefab("ScorePopup", go =>
		{
			go.AddComponent<PF_ScorePopup>().scoreLabel = Make.Label("Label", go.transform);
		});
	}

	/// <summary>
	/// Makes a block prefab of one colour. It carries spawn and swap clips, a material set for
	/// every enum colour, a scaled mesh and four outline edges.
	/// </summary>
	static GameObject MakeBlock(string name, PF_Block.BlockColor color)
	{
		return Make.Prefab(name, go =>
		{
			Animation anim = go.AddComponent<Animation>();
			// The clips are only played on request, because playAutomatically is off.
			anim.playAutomatically = false;
			anim.AddClip(new AnimationClip("BlockSpawn", 0.25f), "BlockSpawn");
			anim.AddClip(new AnimationClip("BlockSwap", 0.15f), "BlockSwap");

			PF_Block block = go.AddComponent<PF_Block>();
			block.blockColor = color;
			// fallSpeed is negative, which makes the blocks fall. Each fall waits a delay of 0.25.
			block.fallSpeed = -8f;
			block.fallDelay = 0.25f;
			// There is one material per BlockColor value, including GIMMICK and NONE. This lets
			// (int)color index all three arrays directly.
			int count = System.Enum.GetValues(typeof(PF_Block.BlockColor)).Length;
			block.colorMats = new Material[count];
			block.outlineMats = new Material[count];
			block.wildMats = new Material[count];
			for (int i = 0; i < count; i++)
			{
				// Names come from the enum, so RED gives "BlockRED", "OutlineRED" and "WildRED".
				string c = ((PF_Block.BlockColor)i).ToString();
				block.colorMats[i] = Mat("Block" + c);
				block.outlineMats[i] = Mat("Outline" + c);
				block.wildMats[i] = Mat("Wild" + c);
			}
			GameObject mesh = Make.Go("Mesh", go.transform);
			// The mesh starts with the material of the block's own colour.
			mesh.AddComponent<MeshRenderer>().sharedMaterial = block.colorMats[(int)color];
			// The mesh is scaled to 0.9 on every axis.
			mesh.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			block.mesh = mesh.transform;
			// One outline edge per neighbour, in SquareNode.Adjacency order.
			string[] sides = { "North", "East", "South", "West" };
			// Every edge starts with the outline material of the block's own colour.
			block.outlines = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				block.outlines[i] = Make.Go("Outline" + sides[i], go.transform);
				block.outlines[i].AddComponent<MeshRenderer>().sharedMaterial = block.outlineMats[(int)color];
			}
			// A TextMesh child is exposed as the block's debugText.
			block.debugText = Make.With<TextMesh>("DebugText", go.transform);
		});
	}

	static GameObject MakeShield()
	{
		return Make.Prefab("HandicapShield", go =>
		{
			Animation anim = go.AddComponent<Animation>();
			anim.playAutomatically = false;
			// ShieldActive loops. ShieldBreak is a 0.5 one-shot. Neither plays on its own.
			anim.AddClip(new AnimationClip("ShieldActive", 1f, true), "ShieldActive");
			anim.AddClip(new AnimationClip("ShieldBreak", 0.5f), "ShieldBreak");
			PF_HandicapShield shield = go.AddComponent<PF_HandicapShield>();
			shield.sprite = Sprite(Make.Go("Sprite", go.transform), "Shield");
		});
	}

	/// <summary>An effect that switches itself off after its time.</summary>
	static GameObject Effect(string name, float seconds)
	{
		return Make.Prefab(name, go =>
		{
			// Renderer returns the MeshRenderer it added, so the ParticleSystem goes onto the same
			// "Particles" child.
			Renderer(Make.Go("Particles", go.transform), name).gameObject.AddComponent<ParticleSystem>();
			go.AddComponent<TimedActivation>().activeTime = seconds;
		});
	}

	/// <summary>A Park gimmick wave (an animal running across) for the given side.</summary>
	public static GameObject MakeAnimalWave(string name)
	{
		// This is FighterParts.Wave with the PF_AnimalWave script: max speed 6, min speed 2,
		// default power 1.
		return FighterParts.Wave<PF_AnimalWave>(name, 6f, 2f);
	}

	// ------------------------------------------------------------------ modes

	/// <summary>The block pools every mode draws from: each colour equally often.</summary>
	static void AddBlockPools(PF_GameMode mode)
	{
		// blockPrefab is the red fallback block from BuildShared.
		mode.blockPrefab = blockPrefab;
		RandomObject random = mode.gameObject.AddComponent<RandomObject>();
		// Each pool gets its own copy of the array, so a change to one list does not reach the
		// other or colorBlockPrefabs. The block prefabs inside the arrays are still shared.
		random.objects = (GameObject[])colorBlockPrefabs.Clone();
		// The pooled picker is a child named "BlockPool". The plain picker sits on the mode object
		// itself.
		PooledRandomObject pooled = Make.With<PooledRandomObject>("BlockPool", mode.transform);
		pooled.objects = (GameObject[])colorBlockPrefabs.Clone();
		pooled.copies = 2;
		mode.randomBlock = random;
		mode.pooledRandomBlock = pooled;
		// Each mode starts at 12 by 6, inside the 14 by 8 grid that BuildPlayfield makes.
		mode.playfieldWidth = 12;
		mode.playfieldHeight = 6;
	}

	/// <summary>Computer players: easy reacts slowly and errs often, hard is quick and sharp.</summary>
	static PF_AISettings[] AiLevels()
	{
		// Index 0 is easy, 1 is medium and 2 is hard. Every field moves one way across the three:
		// reaction time falls 1.2, 0.6, 0.25, mistake chance falls 0.45, 0.2, 0.05, and dodge
		// chance rises 0.15, 0.5, 0.85.
		return new PF_AISettings[] {
			new PF_AISettings { reactionTime = 1.2f, moveInterval = 0.3f, mistakeChance = 0.45f, dodgeChance = 0.15f,
				aggression = 0.3f, extraGroupSize = 1, hypeChance = 0.2f, specialChance = 0.2f, swapChance = 0.3f },
			new PF_AISettings { reactionTime = 0.6f, moveInterval = 0.15f, mistakeChance = 0.2f, dodgeChance = 0.5f,
				aggression = 0.5f, extraGroupSize = 3, hypeChance = 0.5f, specialChance = 0.5f, swapChance = 0.5f },
			new PF_AISettings { reactionTime = 0.25f, moveInterval = 0.08f, mistakeChance = 0.05f, dodgeChance = 0.85f,
				aggression = 0.8f, extraGroupSize = 5, hypeChance = 0.8f, specialChance = 0.8f, swapChance = 0.7f }
		};
	}

	/// <summary>
	/// Builds the one-on-one mode or the tag-team mode. The tag-team component is a
	/// PF_GameModeStandard too, so both share the setup below.
	/// </summary>
	static GameObject MakeStandardMode(string name, bool tagTeam)
	{
		return Make.Prefab(name, go =>
		{
			PF_GameModeStandard mode;
			if (tagTeam)
			{
				PF_GameModeTagTeam tag = go.AddComponent<PF_GameModeTagTeam>();
				tag.gameType = PF_GameMode.GameType.TAG_TEAM;
				// Tag team puts two fighters on each side and carries the role indicator prefab.
				tag.teamSize = 2;
				tag.teamRoleIndicator = MakeTagTeamIndicator();
				mode = tag;
			}
			else
			{
				mode = go.AddComponent<PF_GameModeStandard>();
				mode.gameType = PF_GameMode.GameType.STANDARD;
				mode.teamSize = 1;
			}
			// Only the two standard modes are given AI levels here. Each gets a fresh array.
			mode.aiSettings = AiLevels();
			AddBlockPools(mode);
		});
	}

	static GameObject MakeTagTeamIndicator()
	{
		return Make.Prefab("TagTeamIndicator", go =>
		{
			// roleDisplays index 0 is the attacker's display and index 1 the swapper's.
			PF_TagTeamIndicator indicator = go.AddComponent<PF_TagTeamIndicator>();
			// Role 0 attacks, role 1 swaps.
			GameObject attack = Make.Go("AttackerRole", go.transform);
			Sprite(attack, "AttackerRole");
			// The label sits under a Ui child, so the text has a RectTransform parent.
			Make.Label("Label", Make.Ui("Text", attack.transform).transform, "ATTACK");
			GameObject swap = Make.Go("SwapperRole", go.transform);
			Sprite(swap, "SwapperRole");
			Make.Label("Label", Make.Ui("Text", swap.transform).transform, "SWAP");
			indicator.roleDisplays = new GameObject[] { attack, swap };
		});
	}

	/// <summary>The stage's own computer character, held inside a mode prefab.</summary>
	static PF_Character EnvironmentCharacter(GameObject mode)
	{
		// Touching Fighters.All builds the fighters if needed. The copy becomes a child of the
		// mode prefab and so is part of it.
		GameObject env = Object.Instantiate(Fighters.All[(int)PF_Character.CharacterType.ENVIRONMENT], mode.transform);
		// Renaming drops the "(Clone)" suffix that Instantiate adds to the name.
		env.name = "EnvironmentCharacter";
		return env.GetComponent<PF_Character>();
	}

	static GameObject MakeSurvivalMode()
	{
		// The UI is its own prefab, outside the mode. The mode only lists it in modeUIPrefabs.
		GameObject ui = UiPrefab("EndlessUI", go => BuildScoreDisplay(go, false));
		return Make.Prefab("PF_GameModeSurvival", go =>
		{
			PF_GameModeSurvival mode = go.AddComponent<PF_GameModeSurvival>();
			mode.gameType = PF_GameMode.GameType.SURVIVAL;
			mode.teamSize = 1;
			AddBlockPools(mode);
			mode.modeUIPrefabs = new GameObject[] { ui };
			// Survival and targets both bring their own environment character. Neither gets AI
			// levels.
			mode.environmentCharacter = EnvironmentCharacter(go);
		});
	}

	static GameObject MakeTargetsMode()
	{
		// Targets pass true, so their overlay also gets the extra multiplier display.
		GameObject ui = UiPrefab("TargetsUI", go => BuildScoreDisplay(go, true));
		// Each kind of target, its value and how often it turns up.
		GameObject points = MakeTarget("TargetPoints", PF_TargetWave.TargetType.POINTS, 100f);
		// Values by kind: 100 for points, 5 for time, 1 for level and 0.5 for multi.
		GameObject time = MakeTarget("TargetTime", PF_TargetWave.TargetType.TIME, 5f);
		GameObject level = MakeTarget("TargetLevel", PF_TargetWave.TargetType.LEVEL, 1f);
		GameObject multi = MakeTarget("TargetMulti", PF_TargetWave.TargetType.MULTI, 0.5f);
		return Make.Prefab("PF_GameModeTargets", go =>
		{
			PF_GameModeTargets mode = go.AddComponent<PF_GameModeTargets>();
			mode.gameType = PF_GameMode.GameType.TARGETS;
			mode.teamSize = 1;
			AddBlockPools(mode);
			mode.modeUIPrefabs = new GameObject[] { ui };
			mode.environmentCharacter = EnvironmentCharacter(go);
			PooledRandomObject targets = Make.With<PooledRandomObject>("TargetPool", go.transform);
			// Duplicate entries weight the draw. Out of 7 entries, points take 3, time 2, level 1
			// and multi 1.
			targets.objects = new GameObject[] { points, points, points, time, time, level, multi };
			targets.copies = 1;
			mode.randomTarget = targets;
			// A new target comes after a delay of 5, and each one lasts 4.
			mode.targetSpawnDelay = 5f;
			mode.targetLifetime = 4f;
		});
	}

	static GameObject MakeTarget(string name, PF_TargetWave.TargetType type, float value)
	{
		// A target stands still: it never moves, only waits to be crashed into.
		GameObject prefab = FighterParts.Wave<PF_TargetWave>(name, 0f, 0f);
		// Wave adds the T component, so the PF_TargetWave is already on the prefab root.
		PF_TargetWave target = prefab.GetComponent<PF_TargetWave>();
		target.type = type;
		target.value = value;
		// This needs BuildShared to have run. BuildPrefabs only reaches MakeTargetsMode after it
		// has.
		target.crashedPopup = crashedPopupPrefab;
		return prefab;
	}

	/// <summary>
	/// The Endless / Targets overlay: score with its rising popups, the multiplier, the final
	/// and high score panel.
	/// </summary>
	static void BuildScoreDisplay(GameObject root, bool targets)
	{
		// All score parts are children of one ScoreDisplay under the overlay root.
		PF_ScoreDisplay score = Make.UiWith<PF_ScoreDisplay>("ScoreDisplay", root.transform);
		score.scoreLabelGroup = Make.Ui("ScoreGroup", score.transform);
		Make.Label("ScoreTitle", score.scoreLabelGroup.transform, "SCORE");
		score.scoreLabel = Make.Label("Score", score.scoreLabelGroup.transform, "0");
		score.scorePopupPrefab = scorePopupPrefab;
		score.popupParent = Make.Ui("Popups", score.transform).transform;
		score.popupSpawn = Make.Ui("PopupSpawn", score.transform).transform;
		// A popup starts 100 below PopupEnd, which sits at 0, so it travels upward.
		score.popupSpawn.localPosition = new Vector3(0f, -100f, 0f);
		score.popupEnd = Make.Ui("PopupEnd", score.transform).transform;
		score.popupEnd.localPosition = new Vector3(0f, 0f, 0f);
		score.multiDisplayGroup = Make.Ui("Multi", score.transform);
		score.multiTitle = Make.Label("MultiTitle", score.multiDisplayGroup.transform, "MULTI");
		score.multiValueLabel = Make.Label("MultiValue", score.multiDisplayGroup.transform, "1X");
		// The final-score panel starts with the title "FINAL SCORE" and a score of "0".
		score.newHighscoreObject = Make.Ui("FinalScore", score.transform);
		score.highscoreTitle = Make.Label("Title", score.newHighscoreObject.transform, "FINAL SCORE");
		score.newHighscoreLabel = Make.Label("Score", score.newHighscoreObject.transform, "0");

		if (targets)
		{
			// Only the targets overlay gets this second multiplier, shown as "1.0X" next to the
			// "1X" group.
			PF_MultiDisplay multi = Make.UiWith<PF_MultiDisplay>("MultiDisplay", root.transform);
			multi.multiRoot = Make.Ui("Root", multi.transform).transform;
			multi.multiLabel = Make.Label("Multi", multi.multiRoot, "1.0X");
		}
	}

	static GameObject MakeTutorialMode()
	{
		// The Luchador prefab is fetched before the mode prefab is made, and the tutorial holds it
		// as its fighter.
		GameObject tutorialCharacter = Fighters.All[(int)PF_Character.CharacterType.LUCHADOR];
		return Make.Prefab("PF_Tutorial", go =>
		{
			PF_Tutorial mode = go.AddComponent<PF_Tutorial>();
			mode.gameType = PF_GameMode.GameType.TUTORIAL;
			mode.teamSize = 1;
			AddBlockPools(mode);
			mode.tutorialCharacter = tutorialCharacter;
			mode.environmentCharacter = EnvironmentCharacter(go);

			// The lessons in PF_Tutorial.Lesson order.
			GameObject lessons = Make.Go("Lessons", go.transform);
			// All lesson components share one "Lessons" object. Only the movement and swapping
			// lessons are configured.
			PF_LessonMovement movement = lessons.AddComponent<PF_LessonMovement>();
			GameObject highlight = Make.Go("PositionHighlight", go.transform);
			Sprite(highlight, "PositionHighlight");
			Animation pulse = highlight.AddComponent<Animation>();
			pulse.clip = new AnimationClip("HighlightPulse", 1f, true);
			// The position highlight reuses PF_SwapCursor on a sprite with a looping 1-long pulse
			// clip.
			movement.positionHighlight = highlight.AddComponent<PF_SwapCursor>();
			PF_LessonSwapping swapping = lessons.AddComponent<PF_LessonSwapping>();
			// Three swaps on the left half, each making a group of three in the lesson's colours.
			swapping.swapPositions = new IntVector2[] {
				new IntVector2(1, 1), new IntVector2(2, 1),
				new IntVector2(3, 1), new IntVector2(3, 2),
				new IntVector2(2, 3), new IntVector2(2, 4)
			};
			PF_LessonWaveCrashing crashing = lessons.AddComponent<PF_LessonWaveCrashing>();
			// The mode runs the lessons in this array's order.
			mode.lessons = new PF_TutorialLesson[] {
				lessons.AddComponent<PF_LessonIntro>(),
				movement,
				lessons.AddComponent<PF_LessonAttack>(),
				swapping,
				crashing,
				lessons.AddComponent<PF_LessonSpecialAttack>(),
				lessons.AddComponent<PF_LessonBarriers>(),
				lessons.AddComponent<PF_LessonHypeMode>(),
				lessons.AddComponent<PF_LessonGraduation>()
			};

			BuildTutorialUI(go);
		});
	}

	static void BuildTutorialUI(GameObject mode)
	{
		PF_TutorialUI ui = Make.UiWith<PF_TutorialUI>("TutorialUI", mode.transform);
		ui.textPanel = Make.Ui("TextPanel", ui.transform);
		ui.textTitle = Make.Label("Title", ui.textPanel.transform);
		ui.textPanelLabel = Make.Label("Text", ui.textPanel.transform);
		// The continue arrow prompt reads "Submit".
		ui.continueArrows = new ControllerInputDisplay[] { InputPrompt("Continue", ui.textPanel.transform, "Submit") };
		ui.tipPopup = Make.Ui("TipPopup", ui.transform);
		Make.Label("TipTitle", ui.tipPopup.transform, "TIP");
		ui.tipLabel = Make.Label("Tip", ui.tipPopup.transform);
		ui.challengePopup = Make.Ui("ChallengePopup", ui.transform);
		Make.Label("ChallengeTitle", ui.challengePopup.transform, "CHALLENGE");
		ui.challengeLabel = Make.Label("Challenge", ui.challengePopup.transform);
		ui.greatPopup = Make.Ui("GreatPopup", ui.transform);
		Make.Label("Great", ui.greatPopup.transform, "GREAT!");
		// The great popup and the progress counter start hidden. The tip and challenge popups
		// start shown.
		ui.greatPopup.SetActive(false);
		ui.progressCounter = Make.Ui("ProgressCounter", ui.transform);
		ui.progressCounterLabel = Make.Label("Progress", ui.progressCounter.transform);
		ui.progressCounter.SetActive(false);

		PF_InputDisplay inputs = Make.UiWith<PF_InputDisplay>("InputDisplay", ui.transform);
		// In PF_InputDisplay.Inputs order.
		inputs.inputDisplayElements = new ControllerInputDisplay[] {
			InputPrompt("Attack", inputs.transform, "ATTACK"),
			InputPrompt("Swap", inputs.transform, "SWAP"),
			InputPrompt("Hype", inputs.transform, "HYPE"),
			InputPrompt("CancelSwap", inputs.transform, "CANCEL"),
			InputPrompt("Move", inputs.transform, "MOVE")
		};
		ui.inputDisplay = inputs;
		// The whole input display starts hidden.
		inputs.gameObject.SetActive(false);
	}

	/// <summary>A button prompt with a keyboard and a joystick glyph.</summary>
	static ControllerInputDisplay InputPrompt(string name, Transform parent, string text)
	{
		// Both glyph groups carry the same text. The keyboard one starts shown and the joystick
		// one hidden.
		ControllerInputDisplay d = Make.UiWith<ControllerInputDisplay>(name, parent);
		d.keyboardDisplay = Make.Ui("Keyboard", d.transform);
		Make.Label("Label", d.keyboardDisplay.transform, text);
		d.joystickDisplay = Make.Ui("Joystick", d.transform);
		Make.Label("Label", d.joystickDisplay.transform, text);
		d.joystickDisplay.SetActive(false);
		return d;
	}

	// ------------------------------------------------------------------ playfield

	static PF_Playfield BuildPlayfield()
	{
		// The playfield root owns the grid, the lines, the walls, the shields, the tapes and the
		// hype backgrounds.
		GameObject root = Make.Go("Playfield");
		PF_Playfield playfield = root.AddComponent<PF_Playfield>();

		SquareGraph grid = Make.With<SquareGraph>("Grid", root.transform);
		// PF_Playfield.Create sizes the grid for the match; until then it holds the largest board
		// the rules screen offers, since the manager sizes its per-row wave lists from it on Awake.
		grid.width = 14;
		grid.height = 8;
		// Every grid node is a copy of the shared cell prefab.
		grid.nodePrefab = cellPrefab;
		playfield.grid = grid;

		playfield.dividingLine = Make.Go("DividingLine", root.transform);
		playfield.dividingLineMesh = Make.Go("LineMesh", playfield.dividingLine.transform);
		Renderer(playfield.dividingLineMesh, "DividingLine");
		playfield.borders = Make.Go("Borders", root.transform);
		Renderer(playfield.borders, "Borders");
		// The background is a sprite with a material of the same name.
		playfield.backgroundSprite = Sprite(Make.Go("Background", root.transform), "PlayfieldBackground");

		playfield.goalMarkers = new GameObject[2];
		playfield.boundaryWalls = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			string side = i == 0 ? "Left" : "Right";
			// One goal marker per side, indexed 0 for left and 1 for right.
			playfield.goalMarkers[i] = Make.Go("GoalMarker" + side, root.transform);
			Sprite(playfield.goalMarkers[i], "GoalMarker");

			// Wall 0 stops the right player's waves at the left edge, wall 1 the left player's.
			GameObject wall = Make.Go("Wall" + side, root.transform);
			// The wall is on layer "WallLeft" or "WallRight", both of which Controls.Layers
			// registers.
			wall.layer = LayerMask.NameToLayer("Wall" + side);
			BoxCollider box = wall.AddComponent<BoxCollider>();
			box.isTrigger = true;
			// The box is 40 deep, far more than the grid's 8 rows, so it spans every row.
			box.size = new Vector3(1f, 4f, 40f);
			// The playfield is 12 wide and centred at 0, so its columns span x from -6 to 6. A
			// wall at ±6.5 that is 1 wide covers 6 to 7, just beyond the outer column.
			wall.transform.localPosition = new Vector3(6.5f * (i == 0 ? -1 : 1), 0f, 0f);
			playfield.boundaryWalls[i] = wall;
		}

		playfield.handicapShieldRoot = Make.Go("HandicapShields", root.transform);
		// Six shield spots per side, one for each column on that half of a 12-wide field.
		playfield.leftShieldPositions = new Transform[6];
		playfield.rightShieldPositions = new Transform[6];
		for (int i = 0; i < 6; i++)
		{
			// Shield i guards the column i + 1 out from the centre on its side.
			playfield.leftShieldPositions[i] = Make.Go("LeftShield" + i, playfield.handicapShieldRoot.transform).transform;
			// Shield 0 sits at x -0.5, the column beside the centre. Shield 5 sits at -5.5, the
			// outermost column. Both are at z -1.
			playfield.leftShieldPositions[i].localPosition = new Vector3(-(i + 0.5f), 0f, -1f);
			playfield.rightShieldPositions[i] = Make.Go("RightShield" + i, playfield.handicapShieldRoot.transform).transform;
			playfield.rightShieldPositions[i].localPosition = new Vector3(i + 0.5f, 0f, -1f);
		}
		// The shield spots are plain transforms. Shields themselves come from shieldPrefab.
		playfield.shieldPrefab = shieldPrefab;

		playfield.warningTape = new GameObject[2];
		playfield.warningTapeScroll = new GameObject[2];
		playfield.suddenDeathTape = new GameObject[2];
		playfield.secondWindBanner = new GameObject[2];
		playfield.winnerTape = new GameObject[2];
		playfield.loserTape = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			string side = i == 0 ? "Left" : "Right";
			GameObject warning = Make.Go("WarningTape" + side, root.transform);
			Renderer(Make.Go("Tape", warning.transform), "WarningTape");
			playfield.warningTapeScroll[i] = Make.Go("WarningScroll", warning.transform);
			Sprite(playfield.warningTapeScroll[i], "WarningScroll");
			// The sudden-death tape and the scroll are children of the warning tape, so they hide
			// with it.
			playfield.suddenDeathTape[i] = Make.Go("SuddenDeathTape", warning.transform);
			Sprite(playfield.suddenDeathTape[i], "SuddenDeathTape");
			playfield.warningTape[i] = warning;

			GameObject banner = Make.Go("SecondWindBanner" + side, root.transform);
			Sprite(banner, "SecondWindBanner");
			Image fill = Make.Image("SecondWindFill", Make.Ui("Canvas", banner.transform).transform);
			// The second-wind fill starts full.
			fill.fillAmount = 1f;
			playfield.secondWindBanner[i] = banner;

			// Winner and loser tapes are made for both sides, each with a tape renderer and a
			// banner sprite.
			playfield.winnerTape[i] = Tape("WinnerTape" + side, root.transform);
			playfield.loserTape[i] = Tape("LoserTape" + side, root.transform);
		}

		// The left and right hype backgrounds are built the same way.
		playfield.leftSideBG = HypeLines("LeftSideBG", root.transform);
		playfield.rightSideBG = HypeLines("RightSideBG", root.transform);
		return playfield;
	}

	static GameObject Tape(string name, Transform parent)
	{
		GameObject tape = Make.Go(name, parent);
		Renderer(Make.Go("Tape", tape.transform), name);
		Sprite(Make.Go("Banner", tape.transform), name);
		return tape;
	}

	/// <summary>The scrolling lines shown beside a side of the field while its player is hyped.</summary>
	static GameObject HypeLines(string name, Transform parent)
	{
		GameObject bg = Make.Go(name, parent);
		for (int i = 0; i < 2; i++)
		{
			GameObject lines = Make.Go("HypeLines" + i, bg.transform);
			Renderer(lines, "HypeLines");
			// The two line layers scroll in opposite directions, at (0, 1) and (0, -1).
			lines.AddComponent<TextureScroll>().scrollSpeed = new Vector2(0f, i == 0 ? 1f : -1f);
		}
		return bg;
	}

	// ------------------------------------------------------------------ UI

	static void BuildUI()
	{
		GameObject canvas = Make.Ui("Canvas");
		// The win-quote clip sits on the canvas itself and plays only when asked.
		Animation canvasAnim = canvas.AddComponent<Animation>();
		canvasAnim.playAutomatically = false;
		canvasAnim.AddClip(new AnimationClip("UIShowWinQuote", 1f), "UIShowWinQuote");
		PF_UI ui = canvas.AddComponent<PF_UI>();
		// Index 0 is red and index 1 blue. HUD i takes colour i below.
		ui.playerColors = new Color[] { new Color(1f, 0.25f, 0.25f), new Color(0.25f, 0.5f, 1f) };
		ui.superFullColor = new Color(1f, 0.85f, 0.1f);
		ui.superActiveColor = new Color(1f, 0.4f, 1f);

		// Both HUDs, the round timer and the level display are children of the top bar.
		ui.topBar = Make.Ui("TopBar", canvas.transform).GetComponent<RectTransform>();
		ui.playerHuds = new PF_PlayerHUD[2];
		for (int i = 0; i < 2; i++)
			ui.playerHuds[i] = BuildHud(i, ui.topBar.transform, ui.playerColors[i]);

		ui.roundTimeLabel = Make.Label("RoundTime", ui.topBar.transform, "0");
		ui.levelObject = Make.Ui("Level", ui.topBar.transform);
		Animation levelAnim = ui.levelObject.AddComponent<Animation>();
		levelAnim.playAutomatically = false;
		levelAnim.AddClip(new AnimationClip("TimerLevelUp", 0.5f), "TimerLevelUp");
		ui.levelTitle = Make.Label("LevelTitle", ui.levelObject.transform, "LEVEL");
		ui.levelLabel = Make.Label("LevelValue", ui.levelObject.transform, "0");
		// The level display has a title, a value and a fill image, plus a 0.5 level-up clip.
		ui.levelFillSprite = Make.Image("LevelFill", ui.levelObject.transform);

		// The countdown and message use legacy UI Text, made by UText, rather than TextMeshPro.
		ui.countdownTimerLabel = UText("Countdown", canvas.transform, "");
		ui.countDownAnimation = ui.countdownTimerLabel.gameObject.AddComponent<Animation>();
		ui.countDownAnimation.playAutomatically = false;
		ui.countDownAnimation.clip = new AnimationClip("CountdownPulse", 0.5f);
		ui.messageLabel = UText("Message", canvas.transform, "");
		ui.superReady = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			ui.superReady[i] = Make.Ui("HypeReady" + (i + 1), canvas.transform);
			Make.Label("Label", ui.superReady[i].transform, "HYPE READY!");
			// One "HYPE READY!" banner per player, each hidden at start.
			ui.superReady[i].SetActive(false);
		}

		GameObject hitSweep = Make.Ui("HitSweep", canvas.transform);
		Make.Image("Sweep", hitSweep.transform);
		Animation sweepAnim = hitSweep.AddComponent<Animation>();
		sweepAnim.playAutomatically = false;
		sweepAnim.AddClip(new AnimationClip("HitSweepLeft", 0.5f), "HitSweepLeft");
		sweepAnim.AddClip(new AnimationClip("HitSweepRight", 0.5f), "HitSweepRight");
		// The sweep holds a left and a right clip, and PF_UI gets its RectTransform.
		ui.hitSweep = hitSweep.GetComponent<RectTransform>();

		ui.endGameResultLabel = Make.Label("EndGameResult", canvas.transform, "");
		ui.endGameLabelAnimation = ui.endGameResultLabel.gameObject.AddComponent<Animation>();
		ui.endGameLabelAnimation.playAutomatically = false;
		// The end-game label's default clip is a 0.5 intro that does not play on its own.
		ui.endGameLabelAnimation.clip = new AnimationClip("EndGameLabelIn", 0.5f);

		ui.suddenDeathMessage = Make.Ui("SuddenDeath", canvas.transform);
		GameObject suddenText = Make.Label("Text", ui.suddenDeathMessage.transform, "SUDDEN DEATH").gameObject;
		DOTweenAnimation grow = suddenText.AddComponent<DOTweenAnimation>();
		grow.animationType = DOTweenAnimationType.Scale;
		grow.endValueV3 = Vector3.zero;
		// isFrom with an end value of zero makes the text grow from zero to its own scale over
		// 0.5. Turning off autoPlay and autoKill keeps the tween around so it can be played again.
		grow.isFrom = true;
		grow.duration = 0.5f;
		grow.autoPlay = false;
		grow.autoKill = false;

		ui.endGameQuotes = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			// One quote bubble per player, each with an empty Text.
			ui.endGameQuotes[i] = Make.Ui("WinQuote" + (i + 1), canvas.transform);
			Make.Image("Bubble", ui.endGameQuotes[i].transform);
			UText("Quote", ui.endGameQuotes[i].transform, "");
		}

		ui.attractModeUI = Make.Ui("AttractMode", canvas.transform);
		Make.Label("Label", ui.attractModeUI.transform, "DEMO - PRESS ANY KEY");
		// The demo banner starts hidden.
		ui.attractModeUI.SetActive(false);

		// This is a plain scene object, not part of the canvas. At (0, 14, -22) it sits higher and
		// further back than the camera's (0, 9, -13).
		GameObject transition = Make.Go("CameraTransitionStart");
		transition.transform.position = new Vector3(0f, 14f, -22f);
		ui.cameraTransitionStart = transition.transform;

		// End of round: CONTINUE, EXIT.
		PF_EndGameMenu endMenu = Make.UiWith<PF_EndGameMenu>("EndGameMenu", canvas.transform);
		ui.playAgainLabel = UText("NextRound", endMenu.transform, "NEXT ROUND");
		// CONTINUE is option 0 and EXIT option 1.
		endMenu.optionObjects = new GameObject[] { Option("Continue", endMenu.transform, "CONTINUE"), Option("Exit", endMenu.transform, "EXIT") };
		// The exit option is the same object as optionObjects[1].
		endMenu.exitGameOption = endMenu.optionObjects[1];
		endMenu.cursor = Make.Ui("Cursor", endMenu.transform);
		ui.endGameMenu = endMenu;

		// Pause: RESUME, EXIT.
		PF_PauseMenu pause = Make.UiWith<PF_PauseMenu>("PauseMenu", canvas.transform);
		Make.Label("Title", pause.transform, "PAUSED");
		pause.controlsText = UText("Controls", pause.transform, "");
		// RESUME is option 0 and EXIT option 1. The pause menu also carries an empty controls
		// Text.
		pause.optionObjects = new GameObject[] { Option("Resume", pause.transform, "RESUME"), Option("Exit", pause.transform, "EXIT") };
		pause.cursor = Make.Ui("Cursor", pause.transform);
		ui.pauseMenu = pause;

		BuildEndGameStats(canvas.transform);
		// The stats and XP screens are built last, as direct children of the canvas.
		BuildXP(canvas.transform);
	}

	static PF_PlayerHUD BuildHud(int index, Transform parent, Color color)
	{
		GameObject go = Make.Ui("PlayerHUD" + (index + 1), parent);
		// The HUD's own animator (found first) shows the hype-ready glow.
		Animator glow = go.AddComponent<Animator>();
		RuntimeAnimatorController glowStates = new RuntimeAnimatorController("PlayerHUD");
		// Both glow states loop. The HUD moves to HypeReady when "HypeReady" is set and back to
		// Normal when it is not.
		glowStates.AddState("Normal", new AnimationClip("HUDNormal", 1f, true));
		glowStates.AddState("HypeReady", new AnimationClip("HUDHypeReady", 1f, true));
		glowStates.AddTransition("Normal", "HypeReady").When("HypeReady");
		glowStates.AddTransition("HypeReady", "Normal").WhenNot("HypeReady");
		glow.runtimeAnimatorController = glowStates;

		PF_PlayerHUD hud = go.AddComponent<PF_PlayerHUD>();
		hud.playerColor = color;
		hud.superMeterFill = Make.Image("HypeMeterFill", go.transform);
		// The meter starts empty, with a grey fill.
		hud.superMeterFill.color = new Color(0.6f, 0.6f, 0.6f);
		hud.superMeterFill.fillAmount = 0f;
		hud.hypeLabel = Make.Label("HypeLabel", go.transform, "HYPE");

		PF_HUDNames names = Make.UiWith<PF_HUDNames>("Names", go.transform);
		Animator nameAnim = names.gameObject.AddComponent<Animator>();
		RuntimeAnimatorController nameStates = new RuntimeAnimatorController("HUDNames");
		nameStates.AddState("Name0", new AnimationClip("Name0", 1f, true));
		nameStates.AddState("Name1", new AnimationClip("Name1", 1f, true));
		// These transitions have no source state and lead to Name0 or Name1 on the SwitchTo0 or
		// SwitchTo1 condition. Name i matches names[i].
		nameStates.AddTransition(null, "Name0").When("SwitchTo0");
		nameStates.AddTransition(null, "Name1").When("SwitchTo1");
		nameAnim.runtimeAnimatorController = nameStates;
		names.names = new Text[] { UText("Name0", names.transform, ""), UText("Name1", names.transform, "") };
		hud.playerNames = names;

		// Five round markers per HUD, each with its check image hidden at start.
		hud.roundMarkers = new PF_RoundMarker[5];
		GameObject markers = Make.Ui("RoundMarkers", go.transform);
		for (int i = 0; i < 5; i++)
		{
			PF_RoundMarker marker = Make.UiWith<PF_RoundMarker>("RoundMarker" + i, markers.transform);
			Make.Image("Empty", marker.transform);
			marker.check = Make.Image("Check", marker.transform).gameObject;
			marker.check.SetActive(false);
			hud.roundMarkers[i] = marker;
		}

		PF_PopupGroup popups = Make.UiWith<PF_PopupGroup>("Popups", go.transform);
		popups.popupSpawnPoint = Make.Ui("Spawn", popups.transform).transform;
		popups.popupEndPoint = Make.Ui("End", popups.transform).transform;
		// For HUD 0, outward is 1 and popups start at x -200. For HUD 1 they start at +200. Both
		// end at x 0 and y -80.
		float outward = index == 0 ? 1f : -1f;
		popups.popupSpawnPoint.localPosition = new Vector3(-200f * outward, -80f, 0f);
		popups.popupEndPoint.localPosition = new Vector3(0f, -80f, 0f);
		popups.popupPrefab = popupPrefab;
		// The left HUD pivots and aligns its popups on the left, the right HUD on the right.
		popups.popupPivot = new Vector2(index == 0 ? 0f : 1f, 0.5f);
		popups.popupTextAlignment = index == 0 ? TextAlignmentOptions.Left : TextAlignmentOptions.Right;
		hud.popupGroup = popups;
		return hud;
	}

	static void BuildEndGameStats(Transform canvas)
	{
		PF_EndGameStatsUI stats = Make.UiWith<PF_EndGameStatsUI>("EndGameStats", canvas);
		// Three header stats, each with a title label and a value label.
		stats.headerStats = new PF_StatElement[3];
		GameObject header = Make.Ui("Header", stats.transform);
		for (int i = 0; i < 3; i++)
		{
			PF_StatElement e = Make.UiWith<PF_StatElement>("HeaderStat" + i, header.transform);
			e.title = Make.Label("Title", e.transform);
			e.value = Make.Label("Value", e.transform);
			stats.headerStats[i] = e;
		}
		stats.playerStats = new PF_EndGamePlayerStatsUI[2];
		for (int i = 0; i < 2; i++)
		{
			PF_EndGamePlayerStatsUI p = Make.UiWith<PF_EndGamePlayerStatsUI>("PlayerStats" + (i + 1), stats.transform);
			p.statPrefab = statPrefab;
			ScrollRect scroll = Make.UiWith<ScrollRect>("Scroll", p.transform);
			scroll.content = Make.Ui("Content", scroll.transform).GetComponent<RectTransform>();
			p.scroll = scroll;
			// Stat rows go into the scroll view's content.
			p.statsParent = scroll.content;
			p.inputPanel = Make.Ui("InputPanel", p.transform);
			// Two prompts per player: REMATCH first, then I'M OUT.
			p.inputDisplays = new ControllerInputDisplay[] {
				InputPrompt("Rematch", p.inputPanel.transform, "REMATCH"),
				InputPrompt("Out", p.inputPanel.transform, "I'M OUT")
			};
			p.responsePanel = Make.Ui("ResponsePanel", p.transform);
			p.responseText = Make.Label("Response", p.responsePanel.transform);
			// The response panel starts hidden.
			p.responsePanel.SetActive(false);
			stats.playerStats[i] = p;
		}
	}

	static void BuildXP(Transform canvas)
	{
		PF_XPUI xp = Make.UiWith<PF_XPUI>("XPDisplay", canvas);
		// The level display starts at "1". Total XP and XP gained start as empty labels.
		xp.levelDisplayRoot = Make.Ui("LevelDisplay", xp.transform);
		Make.Label("LevelTitle", xp.levelDisplayRoot.transform, "LEVEL");
		xp.levelText = Make.Label("Level", xp.levelDisplayRoot.transform, "1");
		xp.totalXPText = Make.Label("TotalXP", xp.transform);
		xp.xpGainedText = Make.Label("XPGained", xp.transform);
		xp.bgFill = Make.Image("TargetFill", xp.transform);
		// The XP screen has two fills: the target fill and the XP fill.
		xp.xpFill = Make.Image("XPFill", xp.transform);

		// A sibling of the XP display, so hiding that does not keep this from starting.
		Image mask = Make.Image("SkinUnlocked", canvas);
		// The skin-unlocked component sits on the Image's own object.
		PF_SkinUnlockedUI skin = mask.gameObject.AddComponent<PF_SkinUnlockedUI>();
		Make.Label("Title", skin.transform, "NEW SKIN UNLOCKED!");
		skin.paletteName = Make.Label("PaletteName", skin.transform);
		skin.sprite = Make.Image("Palette", skin.transform);
	}

	// ------------------------------------------------------------------ small parts

	/// <summary>A UI prefab (with a RectTransform), built by build.</summary>
	static GameObject UiPrefab(string name, System.Action<GameObject> build)
	{
		// HostLoop.MakePrefab receives a GameObject made with a RectTransform, and build then
		// fills in the returned object.
		GameObject go = HostLoop.MakePrefab(new GameObject(name, typeof(RectTransform)));
		build(go);
		return go;
	}

	static GameObject Option(string name, Transform parent, string text)
	{
		// A menu option is just a Ui object with a TextMeshPro label.
		GameObject option = Make.Ui(name, parent);
		Make.Label("Label", option.transform, text);
		return option;
	}

	static Text UText(string name, Transform parent, string text)
	{
		// Unlike Make.Label, this returns a legacy UI Text.
		Text t = Make.UiWith<Text>(name, parent);
		t.text = text;
		return t;
	}

	static Material Mat(string name)
	{
		// A material with no shader that only carries its name.
		Material m = new Material((Shader)null);
		m.name = name;
		return m;
	}

	static MeshRenderer Renderer(GameObject go, string material)
	{
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		// Every call creates a new material named after the part.
		r.sharedMaterial = Mat(material);
		return r;
	}

	static SpriteRenderer Sprite(GameObject go, string name)
	{
		SpriteRenderer r = go.AddComponent<SpriteRenderer>();
		// Sets both a blank sprite and a new material of the same name.
		r.sprite = Make.Blank(name);
		r.sharedMaterial = Mat(name);
		return r;
	}

}
