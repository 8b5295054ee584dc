using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using System.Collections.Generic;

/// <summary>
/// Lives for the whole session (DontDestroyOnLoad). Holds the music source, the trailer player,
/// the fighter prefabs and the hand-over data that the menus fill and gameplay reads.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager instance;

	/// <summary>
	/// The fighter prefabs, indexed by PF_Character.CharacterType.
	/// </summary>
	public PF_Character[] characters;

	/// <summary>
	/// The scene last asked for by LoadLevel or LoadLevelNetworked.
	/// </summary>
	public string levelToLoad;

	/// <summary>
	/// Shown while a level loads when LoadLevel is asked for it; gameplay removes it once loading is
	/// over. May be left empty.
	/// </summary>
	public GameObject loadingScreenPrefab;

	public const string GAMEPLAY_SCENE = "PF_Gameplay";

	//Hand-over keys that the properties below read and write
	private const string SELECTED_MODE = "SelectedMode";
	private const string HANDICAP_LEFT = "HandicapLEFT";
	private const string HANDICAP_RIGHT = "HandicapRIGHT";
	private const string INVERTED = "Inverted";
	private const string ATTRACT_MODE_TIME = "AttractModeTime";

	/// <summary>
	/// Values handed from one scene to the next (mode, fighters, palettes, controllers, rules, stage).
	/// Cleared whenever the main menu starts.
	/// </summary>
	public static Dictionary<string, object> TransferData = new Dictionary<string, object>();

	/// <summary>
	/// Screen shapes the options menu offers resolutions for.
	/// </summary>
	public static readonly Vector2[] SupportedAspectRatios = new Vector2[] { new Vector2(16, 9) };

	private static ES2Settings settings = new ES2Settings();
	public static ES2Settings Settings { get { return settings; } }

	private AudioSource musicSource;
	private VideoPlayer videoPlayer;

	public static AudioSource Audio { get { return instance.musicSource; } }
	public static VideoPlayer VideoPlayer { get { return instance.videoPlayer; } }

	/// <summary>
	/// "Versus", "Practice", "Online", "Doubles", "Endless", "Targets" or "Tutorial"; gameplay picks
	/// its mode from it.
	/// </summary>
	public static string SelectedMode {
		get { return TransferData.ContainsKey(SELECTED_MODE) ? (string)TransferData[SELECTED_MODE] : null; }
		set { TransferData[SELECTED_MODE] = value; }
	}

	/// <summary>
	/// Shields the left player starts with. Gameplay only applies it once it has been set.
	/// </summary>
	public static int PlayerHandicapLeft {
		get { return TransferData.ContainsKey(HANDICAP_LEFT) ? (int)TransferData[HANDICAP_LEFT] : 0; }
		set { TransferData[HANDICAP_LEFT] = value; }
	}

	public static int PlayerHandicapRight {
		get { return TransferData.ContainsKey(HANDICAP_RIGHT) ? (int)TransferData[HANDICAP_RIGHT] : 0; }
		set { TransferData[HANDICAP_RIGHT] = value; }
	}

	/// <summary>
	/// Swaps the sides the two teams play on. Off unless the game rules turned it on.
	/// </summary>
	public static bool Inverted {
		get { return TransferData.ContainsKey(INVERTED) && (bool)TransferData[INVERTED]; }
		set { TransferData[INVERTED] = value; }
	}

	/// <summary>
	/// The first GameManager stays for the session; one that comes with a reloaded scene removes
	/// itself.
	/// </summary>
	void Awake () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		musicSource = GetComponent<AudioSource>();
		videoPlayer = GetComponent<VideoPlayer>();
		ApplySavedOptions();
	}

	/// <summary>
	/// Applies what the options menu saved: screen size, fullscreen and both volumes.
	/// </summary>
	void ApplySavedOptions () {
		if (PlayerPrefs.HasKey("ScreenWidth")) {
			Screen.SetResolution(PlayerPrefs.GetInt("ScreenWidth"), PlayerPrefs.GetInt("ScreenHeight"), PlayerPrefs.GetInt("Fullscreen") == 1);
		}
		AudioManager.SetSFXVolume(PlayerPrefs.GetFloat("SFXVolume", AudioManager.SfxVolume));
		AudioManager.SetMusicVolume(PlayerPrefs.GetFloat("MusicVolume", AudioManager.MusicVolume));
	}

	public static void ClearTransferData () {
		TransferData.Clear();
	}

	/// <summary>
	/// Loads a scene, over the loading screen unless showLoadingScreen is false.
	/// </summary>
	public static void LoadLevel (string level, bool showLoadingScreen = true) {
		instance.levelToLoad = level;
		if (showLoadingScreen && instance.loadingScreenPrefab != null) {
			DontDestroyOnLoad(Instantiate(instance.loadingScreenPrefab));
		}
		SceneManager.LoadScene(level);
	}

	/// <summary>
	/// Loads a scene through the network, so that in an online match the other player follows.
	/// Offline it simply loads the scene.
	/// </summary>
	public static void LoadLevelNetworked (string level) {
		instance.levelToLoad = level;
		PhotonNetwork.LoadLevel(level);
	}

	/// <summary>
	/// Plays a looping track on the music source. A track that is already playing carries on unless
	/// restart is true. The volume is left to the caller's fade.
	/// </summary>
	public static void PlaySoundTrack (AudioClip clip, bool restart) {
		if (Audio.clip == clip && Audio.isPlaying && !restart) {
			return;
		}
		Audio.clip = clip;
		Audio.loop = true;
		Audio.Play();
	}

	/// <summary>
	/// Gimmicks change the rules of a head-to-head match, so Endless and Targets play without them.
	/// </summary>
	public static bool CanUseGimmick () {
		return SelectedMode != "Endless" && SelectedMode != "Targets";
	}

	/// <summary>
	/// The attract mode: an AI-only Versus match with two random fighters on a random stage. No
	/// controller is assigned, so gameplay puts the AI in both slots. fresh starts the demo clock that
	/// sends the demo back to the main menu after a minute; a follow-up match keeps it.
	/// </summary>
	public static void StartDemo (bool fresh) {
		System.DateTime startTime = fresh ? System.DateTime.Now : (System.DateTime)TransferData[ATTRACT_MODE_TIME];
		ClearTransferData();
		TransferData[ATTRACT_MODE_TIME] = startTime;
		SelectedMode = "Versus";

		List<PF_Character> fighters = instance.GetDemoFighters();
		PF_Character left = fighters[Random.Range(0, fighters.Count)];
		PF_Character right = fighters[Random.Range(0, fighters.Count)];
		TransferData[PF_GameplayManager.CHARACTER_SELECTION + 0] = left.gameObject;
		TransferData[PF_GameplayManager.CHARACTER_SELECTION + 1] = right.gameObject;
		TransferData[PF_GameplayManager.PALETTE + 0] = 0;
		// A mirror match shows the second palette on the right so the two can be told apart.
		TransferData[PF_GameplayManager.PALETTE + 1] = (left == right && right.palettes.Length > 1) ? 1 : 0;

		TransferData["SelectedStage"] = Random.Range(0, (int)PF_Environment.EnvironmentType.TODO);

		PhotonNetwork.offlineMode = true;
		LoadLevel(GAMEPLAY_SCENE);
	}

	/// <summary>
	/// Every fighter prefab except the stage's own character and the test character.
	/// </summary>
	List<PF_Character> GetDemoFighters () {
		List<PF_Character> fighters = new List<PF_Character>();
		foreach (PF_Character c in characters) {
			if (c != null && c.GetCharacterType() != PF_Character.CharacterType.ENVIRONMENT && c.GetCharacterType() != PF_Character.CharacterType.TEST) {
				fighters.Add(c);
			}
		}
		return fighters;
	}
}
