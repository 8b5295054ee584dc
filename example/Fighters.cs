using System;
using UnityEngine;

/// <summary>
/// The 19 fighter prefabs in PF_Character.CharacterType order (what GameManager.characters holds
/// in the editor). Built once, on first use, after the layer names are registered; they are
/// prefabs, so they survive scene loads and Instantiate makes live copies.
/// </summary>
public static class Fighters
{
	static GameObject[] all;

	/// <summary>Every fighter prefab; index = (int)PF_Character.CharacterType.</summary>
	public static GameObject[] All
	{
		get
		{
			// Rebuilt when the host has destroyed every object (HostLoop.Reset in tests).
			if (all == null || all[0] == null) Build();
			return all;
		}
	}

	/// <summary>The prefab of one fighter.</summary>
	public static GameObject Get(PF_Character.CharacterType type) { return All[(int)type]; }

	static void Build()
	{
		int n = Enum.GetValues(typeof(PF_Character.CharacterType)).Length;
		all = new GameObject[n];

		// Waves shared by most fighters: the regular wave and the stronger special wave.
		GameObject wave = FighterParts.Wave<PF_Wave>("Wave", 6f, 2f);
		GameObject superWave = FighterParts.Wave<PF_Wave>("SuperWave", 7f, 3f, 2f);

		Put(PF_Character.CharacterType.CHAMELEON, Fighter<PF_Character_Chameleon>("Chameleon", wave, (go, c) =>
		{
			// The special is an attack that refills the paint can.
			FighterParts.Special(go, PF_Block.BlockColor.GREEN, 6, wave, 6f);
		}, "Classic", new Color(0.3f, 0.8f, 0.3f), "Desert", new Color(0.8f, 0.7f, 0.4f), "Night", new Color(0.2f, 0.2f, 0.5f)));

		Put(PF_Character.CharacterType.ENVIRONMENT, Fighter<PF_Character_Environment>("Environment", wave, (go, c) =>
		{
			// The stage's own character never pays for a special.
			FighterParts.Special(go, PF_Block.BlockColor.NONE, 99, wave, 6f);
		}, "Stage", new Color(0.5f, 0.5f, 0.5f), "Stage2", new Color(0.6f, 0.6f, 0.6f)));

		Put(PF_Character.CharacterType.GHOST, Fighter<PF_Character_Ghost>("Ghost", wave, (go, c) =>
		{
			c.afterImagePrefab = FighterParts.GhostAfterImage();
			FighterParts.Special(go, PF_Block.BlockColor.BLUE, 6, FighterParts.Wave<PF_Wave>("GhostEchoWave", 6f, 6f), 6f);
		}, "Classic", new Color(0.8f, 0.9f, 1f), "Ember", new Color(1f, 0.5f, 0.3f), "Shade", new Color(0.3f, 0.3f, 0.4f)),
			FighterParts.CharacterController("Ghost", 0, 0.25f, true));

		Put(PF_Character.CharacterType.GUNSLINGER, Fighter<PF_Character_Gunslinger>("Gunslinger", wave, (go, c) =>
		{
			c.minAttackSize = 4;
			c.aiSettings = new PF_AISettings { aggression = 0.7f, extraGroupSize = 2 };
			// Lucky 7 comes from the attack count, never from a paid group.
			FighterParts.Special(go, PF_Block.BlockColor.RED, 999, FighterParts.Wave<PF_Wave>("GunslingerLucky7Wave", 10f, 10f, 3f), 10f);
		}, "Classic", new Color(0.7f, 0.5f, 0.3f), "Outlaw", new Color(0.2f, 0.2f, 0.2f), "Sheriff", new Color(0.9f, 0.8f, 0.3f)));

		Put(PF_Character.CharacterType.LUCHADOR, Fighter<PF_Character_Luchador>("Luchador", wave, (go, c) =>
		{
			// Flying Justice: a wave with negative power, which passes over the enemy waves.
			c.strongWavePrefab = FighterParts.Wave<PF_Wave>("LuchadorStrongWave", 8f, 3f, -1f);
			FighterParts.Special(go, PF_Block.BlockColor.RED, 6, c.strongWavePrefab, 9f);
		}, "Classic", new Color(0.9f, 0.2f, 0.2f), "Azul", new Color(0.2f, 0.3f, 0.9f), "Oro", new Color(0.9f, 0.8f, 0.2f)));

		Put(PF_Character.CharacterType.MAMA, Fighter<PF_Character_Mama>("Mama", wave, (go, c) =>
		{
			c.weakWavePrefab = FighterParts.Wave<PF_Wave>("MamaWeakWave", 5f, 2f, 0.5f);
			c.strongWavePrefab = FighterParts.Wave<PF_Wave>("MamaStrongWave", 8f, 3f, 2f);
			// Meteor Impact: a field-wide blast put on the opponent's explosion layer.
			c.specialShockwavePrefab = FighterParts.Shockwave("MamaShockwave", new Vector3(40f, 4f, 40f), 0.25f);
			FighterParts.Special(go, PF_Block.BlockColor.YELLOW, 7, c.specialShockwavePrefab, 0f);
		}, "Classic", new Color(0.9f, 0.6f, 0.7f), "Curlers", new Color(0.6f, 0.9f, 0.7f), "Sunday", new Color(0.6f, 0.4f, 0.8f)),
			FighterParts.CharacterController("Mama", charge: true));

		Put(PF_Character.CharacterType.MASCOT, Fighter<PF_Character_Mascot>("Mascot", wave, (go, c) =>
		{
			FighterParts.Special(go, PF_Block.BlockColor.YELLOW, 6, superWave, 7f);
		}, "Home", new Color(0.9f, 0.5f, 0.1f), "Away", new Color(0.9f, 0.9f, 0.9f)));

		Put(PF_Character.CharacterType.MONK, Fighter<PF_Character_Monk>("Monk", wave, (go, c) =>
		{
			c.levelPrefab = FighterParts.MonkLevelPopup();
			// One special per level, 0..maxLevel; the seal break grows with the level.
			for (int level = 0; level <= c.maxLevel; level++)
			{
				GameObject blast = FighterParts.Shockwave("MonkSealBreak" + level, new Vector3(1.5f + level, 2f, 1.5f + level), 0.3f);
				FighterParts.Special(go, PF_Block.BlockColor.GREEN, 6, blast, 0f);
			}
		}, "Classic", new Color(0.9f, 0.6f, 0.2f), "Mountain", new Color(0.5f, 0.5f, 0.6f), "Lotus", new Color(0.9f, 0.7f, 0.8f)));

		Put(PF_Character.CharacterType.NINJA, Fighter<PF_Character_Ninja>("Ninja", wave, (go, c) =>
		{
			c.smokeEffectPrefab = FighterParts.Effect("NinjaSmoke", 0.5f);
			FighterParts.Special(go, PF_Block.BlockColor.PURPLE, 6, FighterParts.ShadowClone(superWave, 7f), 7f);
		}, "Classic", new Color(0.2f, 0.2f, 0.3f), "Crimson", new Color(0.6f, 0.1f, 0.1f), "Snow", new Color(0.9f, 0.9f, 0.95f)));

		Put(PF_Character.CharacterType.POSSESSED, Fighter<PF_Character_Possessed>("Possessed", wave, (go, c) =>
		{
			// Unleashed Wrath: a wave with negative power, which no crash shrinks.
			FighterParts.Special(go, PF_Block.BlockColor.PURPLE, 10, FighterParts.Wave<PF_Wave>("PossessedWrathWave", 5f, 5f, -1f), 5f);
		}, "Classic", new Color(0.5f, 0.2f, 0.6f), "Pale", new Color(0.8f, 0.8f, 0.7f)));

		Put(PF_Character.CharacterType.PSYCHIC, Fighter<PF_Character_Psychic>("Psychic", wave, (go, c) =>
		{
			FighterParts.Special(go, PF_Block.BlockColor.BLUE, 6, superWave, 7f);
		}, "Classic", new Color(0.7f, 0.3f, 0.9f), "Astral", new Color(0.3f, 0.8f, 0.9f)));

		Put(PF_Character.CharacterType.ROBOT, Fighter<PF_Character_Robot>("Robot", wave, (go, c) =>
		{
			Transform spriteT = go.transform.GetChild(0);
			c.shield = Make.With<SpriteRenderer>("Shield", spriteT);
			c.shield.sprite = Make.Blank("RobotShield");
			c.shield.enabled = false;
			c.shield.gameObject.AddComponent<Animator>().runtimeAnimatorController = ShieldController();
			c.introAnimationShield = Make.With<SpriteRenderer>("IntroShield", spriteT);
			c.introAnimationShield.sprite = Make.Blank("RobotIntroShield");
			// Overclock: the special buys shield time, so it fires nothing.
			FighterParts.Special(go, PF_Block.BlockColor.BLUE, 10, wave, 6f);
		}, "Classic", new Color(0.6f, 0.6f, 0.7f), "Rust", new Color(0.7f, 0.4f, 0.2f), "Neon", new Color(0.2f, 0.9f, 0.6f), "Gold", new Color(0.9f, 0.8f, 0.3f)),
			FighterParts.CharacterController("Robot", charge: true));

		int schoolgirlWaves = 4;
		Put(PF_Character.CharacterType.SCHOOLGIRL, Fighter<PF_Character_Schoolgirl>("Schoolgirl", wave, (go, c) =>
		{
			c.minAttackSize = 2;
			c.numSpecialAttackWaves = schoolgirlWaves;
			c.aiSettings = new PF_AISettings { aggression = 0.9f, extraGroupSize = 2 };
			FighterParts.Special(go, PF_Block.BlockColor.RED, 5, superWave, 7f);
		}, "Classic", new Color(0.2f, 0.3f, 0.6f), "Summer", new Color(0.9f, 0.9f, 0.9f), "Sakura", new Color(0.9f, 0.6f, 0.7f)),
			FighterParts.CharacterController("Schoolgirl", schoolgirlWaves - 1, 0.25f));

		Put(PF_Character.CharacterType.SCIENTIST, Fighter<PF_Character_Scientist>("Scientist", wave, (go, c) =>
		{
			FighterParts.Special(go, PF_Block.BlockColor.GREEN, 6, superWave, 7f);
		}, "Classic", new Color(0.95f, 0.95f, 0.95f), "Hazmat", new Color(0.9f, 0.9f, 0.2f)));

		Put(PF_Character.CharacterType.SENSEI, Fighter<PF_Character_Sensei>("Sensei", wave, (go, c) =>
		{
			FighterParts.Special(go, PF_Block.BlockColor.YELLOW, 6, superWave, 7f);
		}, "Classic", new Color(0.9f, 0.9f, 0.8f), "Black Belt", new Color(0.15f, 0.15f, 0.15f)));

		Put(PF_Character.CharacterType.SLIME, Fighter<PF_Character_Slime>("Slime", wave, (go, c) =>
		{
			FighterParts.Special(go, PF_Block.BlockColor.GREEN, 6, superWave, 7f);
		}, "Classic", new Color(0.4f, 0.9f, 0.3f), "Berry", new Color(0.8f, 0.2f, 0.5f)));

		Put(PF_Character.CharacterType.TEST, Fighter<PF_Character_Test>("Test", wave, (go, c) =>
		{
			c.minAttackSize = 4;
			c.aiSettings = new PF_AISettings { aggression = 0.6f, extraGroupSize = 2 };
			FighterParts.Special(go, PF_Block.BlockColor.RED, 6, superWave, 7f);
		}, "Test", new Color(1f, 0f, 1f), "Test2", new Color(0f, 1f, 1f)));

		Put(PF_Character.CharacterType.TIME_TRAVELER, Fighter<PF_Character_TimeTraveller>("TimeTraveller", wave, (go, c) =>
		{
			FighterParts.Special(go, PF_Block.BlockColor.BLUE, 6, superWave, 7f);
		}, "Classic", new Color(0.3f, 0.6f, 0.9f), "Sepia", new Color(0.6f, 0.5f, 0.3f)));

		Put(PF_Character.CharacterType.VILLAIN, Fighter<PF_Character_Villain>("Villain", wave, (go, c) =>
		{
			// Every blackened block on the opponent's side becomes one of these.
			FighterParts.Special(go, PF_Block.BlockColor.PURPLE, 6, FighterParts.Wave<PF_Wave>("VillainBlightWave", 6f, 6f), 6f);
		}, "Classic", new Color(0.3f, 0.1f, 0.3f), "Emerald", new Color(0.1f, 0.5f, 0.3f), "Royal", new Color(0.3f, 0.2f, 0.7f)));
	}

	static void Put(PF_Character.CharacterType type, GameObject prefab, RuntimeAnimatorController controller = null)
	{
		if (controller != null)
		{
			prefab.GetComponentInChildren<Animator>().runtimeAnimatorController = controller;
		}
		all[(int)type] = prefab;
	}

	/// <summary>
	/// One fighter: on the root the fighter script, a trigger box on the "Character" layer (what
	/// waves hit) and a PhotonView; child 0 the sprite with its animator and the callback receiver
	/// that forwards the clip events to the root. extra adds the specials and the fighter's own
	/// parts; the palettes come as (display name, colour) pairs.
	/// </summary>
	static GameObject Fighter<T>(string name, GameObject wave, Action<GameObject, T> extra, params object[] palettes) where T : PF_Character
	{
		return Make.Prefab(name, go =>
		{
			go.layer = LayerMask.NameToLayer("Character");
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(0.8f, 1f, 0.8f);
			go.AddComponent<PhotonView>();

			T c = go.AddComponent<T>();
			c.wavePrefab = wave;
			c.swapCursorPrefab = FighterParts.SwapCursor(name);
			c.palettes = FighterParts.Palettes(name, palettes);

			GameObject spriteGo = Make.Go("Sprite", go.transform);
			SpriteRenderer sprite = spriteGo.AddComponent<SpriteRenderer>();
			sprite.sprite = Make.Blank(name);
			sprite.sharedMaterial = c.palettes[0].material;
			spriteGo.AddComponent<Animator>().runtimeAnimatorController = FighterParts.CharacterController(name);
			PF_CallbackReceiver receiver = spriteGo.AddComponent<PF_CallbackReceiver>();
			receiver.character = c;
			receiver.characterSounds = new AudioClip[0];

			extra(go, c);
		});
	}

	/// <summary>Robot's shield: Activate raises it, Pop breaks it, Deactivate drops it.</summary>
	static RuntimeAnimatorController ShieldController()
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController("RobotShieldController");
		c.AddState("Off", FighterParts.Clip("RobotShield_Off", 1f, true));
		c.AddState("Activate", FighterParts.Clip("RobotShield_Activate", 0.2f, false), "On");
		c.AddState("On", FighterParts.Clip("RobotShield_On", 1f, true));
		c.AddState("Pop", FighterParts.Clip("RobotShield_Pop", 0.2f, false), "Off");
		c.AddState("Deactivate", FighterParts.Clip("RobotShield_Deactivate", 0.2f, false), "Off");
		c.AddTransition(null, "Activate").When("Activate");
		c.AddTransition(null, "Pop").When("Pop");
		c.AddTransition(null, "Deactivate").When("Deactivate");
		return c;
	}
}
