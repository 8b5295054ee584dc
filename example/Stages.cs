using UnityEngine;

/// <summary>
/// The four stage prefabs PF_EnvironmentManager loads from Resources ("Environments/" + path),
/// each with its gimmick's fields: Training (speed), Forest (wind), City (shuffle), Park (music
/// and gimmick blocks). Art is blank.
/// </summary>
public static class Stages
{
	/// <summary>Resource names in PF_Environment.EnvironmentType order (the manager's environmentPaths).</summary>
	public static readonly string[] Paths = {
		"TrainingRoomEnvironment",
		"Forest_Environment",
		"City_Environment",
		"Park_Environment"
	};

	/// <summary>Builds the stage prefabs and registers them as resources.</summary>
	public static void Register()
	{
		Register(PF_Environment.EnvironmentType.TRAINING, go =>
		{
			PF_EnvironmentTraining training = go.AddComponent<PF_EnvironmentTraining>();
			training.timePerAttack = -5f;
			return training;
		});
		Register(PF_Environment.EnvironmentType.FOREST, go =>
		{
			PF_EnvironmentForest forest = go.AddComponent<PF_EnvironmentForest>();
			// One leaf storm per side, blowing toward the side it helps.
			forest.leafParticles = new ParticleSystem[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject leaves = Make.Go(i == 0 ? "LeavesLeft" : "LeavesRight", go.transform);
				leaves.AddComponent<ParticleSystemRenderer>().sharedMaterial = Mat("Leaves");
				ParticleSystem ps = leaves.AddComponent<ParticleSystem>();
				ps.playOnAwake = false;
				forest.leafParticles[i] = ps;
			}
			go.GetComponent<AudioSource>().clip = Clip("Wind", 8f);
			go.GetComponent<AudioSource>().loop = true;
			return forest;
		});
		Register(PF_Environment.EnvironmentType.CITY, go => go.AddComponent<PF_EnvironmentCity>());
		Register(PF_Environment.EnvironmentType.PARK, go =>
		{
			PF_EnvironmentPark park = go.AddComponent<PF_EnvironmentPark>();
			park.cat = PF_Environment.EnvironmentType.PARK;
			park.dog = PF_Environment.EnvironmentType.PARK;
			park.secondaryMusic = Clip("ParkCatTheme", 90f);
			park.animatedProps = new SpriteRenderer[] {
				Sprite(Make.Go("Cat", go.transform), "Cat"),
				Sprite(Make.Go("Dog", go.transform), "Dog")
			};
			park.leftGimmickWavePrefab = GameplayScene.MakeAnimalWave("DogWave");
			park.rightGimmickWavePrefab = GameplayScene.MakeAnimalWave("CatWave");
			park.gimmickWaveSpeed = 5f;
			// The usual colours plus the gimmick block, which fires an animal when stood on.
			PooledRandomObject pool = Make.With<PooledRandomObject>("GimmickBlockPool", go.transform);
			GameObject[] blocks = new GameObject[GameplayScene.PlayColors.Length + 1];
			for (int i = 0; i < GameplayScene.PlayColors.Length; i++)
				blocks[i] = GameplayScene.BlockOfColor(GameplayScene.PlayColors[i]);
			blocks[blocks.Length - 1] = GameplayScene.BlockOfColor(PF_Block.BlockColor.GIMMICK);
			pool.objects = blocks;
			pool.copies = 2;
			park.gimmickRandomBlock = pool;
			return park;
		});
	}

	static void Register(PF_Environment.EnvironmentType type, System.Func<GameObject, PF_Environment> addGimmick)
	{
		string name = Paths[(int)type];
		GameObject prefab = Make.Prefab(name, go =>
		{
			AudioSource audio = go.AddComponent<AudioSource>();
			PF_Environment env = addGimmick(go);
			env.environmentType = type;
			env.backgroundSprite = Sprite(Make.Go("Background", go.transform), name + "Background");
			env.floorSprite = Sprite(Make.Go("Floor", go.transform), name + "Floor");
			env.music = Clip(type + "Theme", 90f);
			if (audio.clip == null) audio.clip = env.music;
		});
		HostLoop.RegisterResource("Environments/" + name, prefab);
	}

	static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
	}

	static Material Mat(string name)
	{
		Material m = new Material((Shader)null);
		m.name = name;
		return m;
	}

	static SpriteRenderer Sprite(GameObject go, string name)
	{
		SpriteRenderer r = go.AddComponent<SpriteRenderer>();
		r.sprite = Make.Blank(name);
		r.sharedMaterial = Mat(name);
		return r;
	}
}
