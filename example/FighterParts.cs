using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The pieces the fighter prefabs are made of, as the Unity editor would hold them: animator
/// controllers with their clips and events, palettes, waves and their effects, the swap cursor,
/// the barrier a wave builds, and each fighter's own extra objects. Art is blank.
/// </summary>
public static class FighterParts
{
	// ---------------------------------------------------------------- clips and controllers

	/// <summary>A clip of that length carrying (time, function, int) events.</summary>
	public static AnimationClip Clip(string name, float length, bool loop, params object[] events)
	{
		AnimationClip clip = new AnimationClip(name, length, loop);
		for (int i = 0; i + 1 < events.Length; i += 3)
		{
			clip.AddEvent(new AnimationEvent
			{
				time = (float)events[i],
				functionName = (string)events[i + 1],
				intParameter = (int)events[i + 2]
			});
		}
		return clip;
	}

	/// <summary>
	/// The fighter's animator: Idle (default, looping), Attack, Special, Super and Hit go back to
	/// Idle when they end; Victory, Defeat and TimeUp hold their last frame. The clips carry the
	/// events PF_CallbackReceiver forwards. extraSpecialActions adds CharacterAction(0) events after
	/// the special's attack frame, actionGap apart (Schoolgirl's extra waves); teleport adds the
	/// Ghost's "Teleport" trigger and state; charge makes the attack wait in Charge while the
	/// "AttackHeld" bool is true (Mama and Robot), its PF_ChargeState filling the charge in a second.
	/// </summary>
	public static RuntimeAnimatorController CharacterController(string name, int extraSpecialActions = 0, float actionGap = 0.25f, bool teleport = false, bool charge = false)
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController(name + "Controller");
		c.AddState("Idle", Clip(name + "_Idle", 1f, true));
		if (charge)
		{
			c.AddState("Attack", Clip(name + "_Attack", 0.1f, false,
				0f, "AttackEnter", 0), "Charge");
			c.AddState("Charge", Clip(name + "_Charge", 1f, false)).behaviours.Add(new PF_ChargeState());
			c.AddTransition("Charge", "Release").WhenNot("AttackHeld");
			c.AddState("Release", Clip(name + "_Release", 0.2f, false,
				0f, "AttackFrame", 0,
				0.2f, "AttackExit", 0), "Idle");
		}
		else
		{
			c.AddState("Attack", Clip(name + "_Attack", 0.3f, false,
				0f, "AttackEnter", 0,
				0.1f, "AttackFrame", 0,
				0.3f, "AttackExit", 0), "Idle");
		}

		float frame = 0.25f;
		float end = frame + extraSpecialActions * actionGap + 0.25f;
		AnimationClip special = Clip(name + "_Special", end, false,
			0f, "AttackEnter", 0,
			frame, "AttackFrame", 0,
			end, "SpecialExit", 0);
		for (int i = 1; i <= extraSpecialActions; i++)
		{
			special.AddEvent(new AnimationEvent { time = frame + i * actionGap, functionName = "CharacterAction", intParameter = 0 });
		}
		c.AddState("Special", special, "Idle");

		c.AddState("Super", Clip(name + "_Super", 0.6f, false,
			0f, "SuperEnter", 0,
			0.3f, "SuperFrame", 0,
			0.6f, "SuperExit", 0), "Idle");
		c.AddState("Hit", Clip(name + "_Hit", 0.5f, false,
			0f, "HitEnter", 0,
			0.5f, "HitExit", 0), "Idle");
		c.AddState("Victory", Clip(name + "_Victory", 1f, false));
		c.AddState("Defeat", Clip(name + "_Defeat", 1f, false));
		c.AddState("TimeUp", Clip(name + "_TimeUp", 1f, false));

		if (teleport)
		{
			// Intangible while it jumps: 0 drops the collider, 1 moves, 2 brings the collider back.
			c.AddState("Teleport", Clip(name + "_Teleport", 0.2f, false,
				0f, "CharacterAction", 0,
				0.1f, "CharacterAction", 1,
				0.2f, "CharacterAction", 2), "Idle");
			c.AddTransition(null, "Teleport").When("Teleport");
		}
		return c;
	}

	// ---------------------------------------------------------------- palettes

	/// <summary>A palette material: plain colour and a palette texture.</summary>
	public static Material PaletteMaterial(string name, Color color)
	{
		Material m = new Material(Shader.Find("Sprites/Palette"));
		m.name = name;
		m.color = color;
		Texture2D tex = new Texture2D(8, 1);
		tex.name = name + "_PaletteTex";
		m.SetTexture("_PaletteTex", tex);
		return m;
	}

	/// <summary>One palette per (display name, colour) pair.</summary>
	public static PF_CharacterPalette[] Palettes(string fighter, params object[] nameColor)
	{
		PF_CharacterPalette[] p = new PF_CharacterPalette[nameColor.Length / 2];
		for (int i = 0; i < p.Length; i++)
		{
			string display = (string)nameColor[i * 2];
			p[i] = new PF_CharacterPalette
			{
				material = PaletteMaterial(fighter + "_" + display, (Color)nameColor[i * 2 + 1]),
				displayName = display,
				displaySprite = Make.Blank(fighter + "_" + display)
			};
		}
		return p;
	}

	// ---------------------------------------------------------------- effects

	/// <summary>A one-shot effect: a blank sprite (and particles) that switches itself off after seconds.</summary>
	public static GameObject Effect(string name, float seconds, bool particles = false)
	{
		return Make.Prefab(name, go =>
		{
			SpriteRenderer sr = Make.With<SpriteRenderer>("Sprite", go.transform);
			sr.sprite = Make.Blank(name);
			if (particles)
			{
				Make.With<ParticleSystem>("Particles", go.transform);
			}
			go.AddComponent<TimedActivation>().activeTime = seconds;
		});
	}

	static GameObject waveExplosion, waveCrash, waveParry, barrier;

	// Each shared prefab is made again once the host has destroyed every object (tests).
	public static GameObject WaveExplosion
	{
		get
		{
			if (waveExplosion == null) waveExplosion = Effect("WaveExplosion", 0.5f, true);
			return waveExplosion;
		}
	}

	public static GameObject WaveCrash
	{
		get
		{
			if (waveCrash == null) waveCrash = Effect("WaveCrash", 0.5f, true);
			return waveCrash;
		}
	}

	public static GameObject WaveParry
	{
		get
		{
			if (waveParry == null) waveParry = Effect("WaveParry", 0.5f, true);
			return waveParry;
		}
	}

	// ---------------------------------------------------------------- waves

	/// <summary>
	/// A wave prefab: the wave script, a trigger box a little narrower than a cell (so waves in
	/// neighbouring rows and columns do not touch) and an AudioSource on the root; child 0 is the
	/// mesh the crash shrinks. The layer is set when it is fired.
	/// </summary>
	public static GameObject Wave<T>(string name, float maxSpeed, float minSpeed, float power = 1f) where T : PF_Wave
	{
		return Make.Prefab(name, go =>
		{
			GameObject mesh = Make.Go("Mesh", go.transform);
			mesh.AddComponent<SpriteRenderer>().sprite = Make.Blank(name);

			// The script comes first, so its OnDestroy still finds the collider it resizes.
			T wave = go.AddComponent<T>();
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(0.9f, 1f, 0.8f);
			go.AddComponent<AudioSource>();

			wave.maxMovementSpeed = maxSpeed;
			wave.minMovementSpeed = minSpeed;
			wave.power = power;
			wave.meshRoot = mesh.transform;
			wave.meshes = new Transform[] { mesh.transform };
			wave.barrierPrefab = Barrier;
			wave.destructionPrefab = WaveExplosion;
			wave.crashPrefab = WaveCrash;
			wave.parryPrefab = WaveParry;
		});
	}

	/// <summary>
	/// The barrier a wave raises at the far wall or behind another barrier: on the "Barrier" layer,
	/// with its mesh, countdown label, tick fill, shine layer and grow/crush clips (the crush clip
	/// ends with CrushComplete).
	/// </summary>
	public static GameObject Barrier
	{
		get
		{
			if (barrier != null) return barrier;
			barrier = Make.Prefab("Barrier", go =>
			{
				go.layer = LayerMask.NameToLayer("Barrier");
				BoxCollider box = go.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(0.9f, 1f, 0.9f);

				GameObject mesh = Make.Go("Mesh", go.transform);
				mesh.AddComponent<SpriteRenderer>().sprite = Make.Blank("Barrier");

				GameObject shine = Make.Go("Shine", go.transform);
				MeshRenderer shineRenderer = Make.With<MeshRenderer>("ShineQuad", shine.transform);
				shineRenderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "BarrierShine" };

				GameObject canvas = Make.Ui("Canvas", go.transform);
				TextMeshProUGUI countdown = Make.Label("Countdown", canvas.transform, "");
				Image fill = Make.Image("Fill", canvas.transform);

				Animation anim = go.AddComponent<Animation>();
				anim.playAutomatically = false;
				anim.AddClip(Clip("BarrierGrow", 0.2f, false), "BarrierGrow");
				anim.AddClip(Clip("BarrierCrush", 0.3f, false, 0.3f, "CrushComplete", 0), "BarrierCrush");

				PF_Barrier b = go.AddComponent<PF_Barrier>();
				b.mesh = mesh.transform;
				b.countdown = countdown;
				b.fillSprite = fill;
				b.shineLayer = shine;
			});
			return barrier;
		}
	}

	// ---------------------------------------------------------------- fighter pieces

	/// <summary>The swap marker: a blank sprite with a looping legacy clip that SetCell plays.</summary>
	public static GameObject SwapCursor(string name)
	{
		return Make.Prefab(name + "SwapCursor", go =>
		{
			Make.With<SpriteRenderer>("Sprite", go.transform).sprite = Make.Blank(name + "SwapCursor");
			Animation anim = go.AddComponent<Animation>();
			anim.clip = Clip(name + "SwapCursor_Pulse", 0.5f, true);
			go.AddComponent<PF_SwapCursor>();
		});
	}

	/// <summary>A special: colour and cost that pay for it, what it fires and how fast.</summary>
	public static PF_Special Special(GameObject fighter, PF_Block.BlockColor color, int cost, GameObject prefab, float speed)
	{
		PF_Special s = fighter.AddComponent<PF_Special>();
		s.color = color;
		s.cost = cost;
		s.prefab = prefab;
		s.speed = speed;
		return s;
	}

	/// <summary>Ghost: a sprite that copies the ghost's frame on a trail cell.</summary>
	public static GameObject GhostAfterImage()
	{
		return Make.Prefab("GhostAfterImage", go =>
		{
			SpriteRenderer sr = Make.With<SpriteRenderer>("Sprite", go.transform);
			sr.color = new Color(1f, 1f, 1f, 0.5f);
			go.AddComponent<PF_GhostAfterImage>().sprite = sr;
		});
	}

	/// <summary>Monk: the level number that pops up on the sprite.</summary>
	public static PF_MonkLevelPopup MonkLevelPopup()
	{
		GameObject prefab = Make.Prefab("MonkLevelPopup", go =>
		{
			GameObject canvas = Make.Ui("Canvas", go.transform);
			go.AddComponent<PF_MonkLevelPopup>().levelText = Make.Label("Level", canvas.transform, "0");
			go.AddComponent<TimedActivation>().activeTime = 1f;
		});
		return prefab.GetComponent<PF_MonkLevelPopup>();
	}

	/// <summary>
	/// A trigger that destroys the waves it meets (PF_Character_MamaShockwave), size wide and deep,
	/// gone after seconds.
	/// </summary>
	public static GameObject Shockwave(string name, Vector3 size, float seconds)
	{
		return Make.Prefab(name, go =>
		{
			Make.With<SpriteRenderer>("Sprite", go.transform).sprite = Make.Blank(name);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			go.AddComponent<PF_Character_MamaShockwave>();
			go.AddComponent<TimedActivation>().activeTime = seconds;
		});
	}

	/// <summary>
	/// Ninja: the clone stands on the ninja's cell, fires specialAttack from there at its attack
	/// frame and vanishes; the Destroy trigger dismisses it early.
	/// </summary>
	public static GameObject ShadowClone(GameObject wave, float speed)
	{
		return Make.Prefab("ShadowClone", go =>
		{
			GameObject spriteGo = Make.Go("Sprite", go.transform);
			spriteGo.AddComponent<SpriteRenderer>().sprite = Make.Blank("ShadowClone");
			Animator anim = spriteGo.AddComponent<Animator>();
			RuntimeAnimatorController c = new RuntimeAnimatorController("ShadowCloneController");
			c.AddState("Attack", Clip("ShadowClone_Attack", 1.3f, false,
				1.0f, "AttackFrame", 0,
				1.3f, "AttackExit", 0));
			c.AddState("Destroy", Clip("ShadowClone_Destroy", 0.2f, false,
				0.2f, "AttackExit", 0));
			c.AddTransition(null, "Destroy").When("Destroy");
			anim.runtimeAnimatorController = c;

			PF_ShadowClone clone = go.AddComponent<PF_ShadowClone>();
			PF_Special special = go.AddComponent<PF_Special>();
			special.prefab = wave;
			special.speed = speed;
			clone.specialAttack = special;

			PF_ShadowCallbackReceiver receiver = spriteGo.AddComponent<PF_ShadowCallbackReceiver>();
			receiver.clone = clone;
			receiver.soundEffects = new AudioClip[0];
		});
	}
}
