using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Rewired;
using DG.Tweening;

/// <summary>
/// Runs the match state machine and owns the block and wave lists; most other scripts reach it
/// through the static properties.
/// </summary>
public class PF_GameplayManager : Photon.PunBehaviour {

	public enum GameMode {
		STANDARD,
		TUTORIAL,
		SURVIVAL,
		TARGETS,
		TAG_TEAM
	}

	public enum GameState{
		LOADING,
		PREGAME,		//Game has been loaded but not started yet (the 3..2..1..GO part)
		PLAYING,		//Game is running
		PAUSED,			//Game is running but is currently paused
		WRAPUP,			//Order is cleaning up the current round
		POSTGAME,		//The game has finished and is awaiting input to restart/exit
		EXIT			//The Game has ended.
	}

	public const string CHARACTER_SELECTION = "CharacterSelection";
	public const string PALETTE = "Palette";

	public string sceneName = "PF_Gameplay";

	//Define the two players of the game
	private PF_Character[] players;
	
	//Keep track of the teams that the players are on. Readily replacable with future implementations
	//of multiple characters per team
	public PF_Team[] teams;

	private int numHumanPlayers;

	//The playfield object in the scene
	public PF_Playfield playfield;

	//Control variables for the smaller, gimmiky game modes
	private PF_GameMode mode;
	public PF_GameMode presetMode;
	public GameObject[] modePrefabs;

	//Sound effect that plays on wave/block collision
	public GameObject waveCrashEffect;

	//The explosion that happens between waves and appears when a character gets hit
	public GameObject explosionTriggerPrefab;

	//The effect that happens when a character successfully interrupts an attack
	public GameObject attackInterruptPrefab;

	//Effect that plays when a character gets stunned
	public GameObject stunEffectPrefab;

	//Effect that plays when a character's hype meter becomes full
	public GameObject hypeReadyPrefab;

	//The effect that appears when a Super parries a regular move
	public GameObject parryEffect;

	//The effect that highlights what attack was parried
	public GameObject parryHighlight;

	//The trail left behind by dash attacks
	public GameObject afterImageTrailPrefab;

	//Keep track of the blocks in play, and what state the game is currently in
	private List<PF_Block> blockList;

	//Keep track of the waves in play
	private List<PF_Wave> waveList;

	//Keep track of what waves are in each playfield cell
	private List<PF_Wave>[,] sortedWaveList;

	//How long a block needs to fall before trapping a character.
	//This value is 0 if no blocks are falling this frame, and increments for every block that is.
	//If the block has been falling for the character at least this long, the character is squished by it.
	private int blockFallStop;

	//Timers for how long it takes to go from one state to another
	private float loadTimer;
	private float wrapupTimer;

	//Game control booleans
	private bool paused;

	//Colors of the effect that plays when a character barrier is broken
	public Color[] hypeEffectColors;

	public GameObject controlsPrefab;

	//Keep track of new effects coming up
	public Factory factory;

	//Keep track of where the game is currently at (loading, round start, game play, pause, game over, etc).
	private GameState state, backupState;

	//The time manipulation object added to the effects manager at Start
	private TimeScaleTween timeDilation;

	public static PF_GameplayManager instance;

	public float startingMusicVolume = 0.2f;
	public float lerpDuration = 1.0f;

	public float wrapupDelay = 1f;

	private int connectedPlayers;
	private int clientPlayersSpawned;

	//Properties
	public static PF_Character[] Players{
		// These static accessors read the instance, so they throw if called before Awake has
		// assigned it.
		get{ return instance.players;}
		set{ instance.players = value;}
	}

	public static PF_Team[] Teams{
		get{ return instance.teams;}
		set{ instance.teams = value;}
	}

	public int NumHumanPlayers{
		get{ return numHumanPlayers;}
		set{ numHumanPlayers = value;}
	}

	public static PF_Playfield Playfield{
		get{return instance.playfield;}
		set{instance.playfield = value;}
	}

	public static PF_GameMode Mode{
		get{return instance.mode;}
		set{instance.mode = value;}
	}

	public static GameObject WaveCrashEffect{
		get { return instance.waveCrashEffect;}
		set { instance.waveCrashEffect = value;}
	}

	public static List<PF_Block> BlockList{
		get{return instance.blockList;}
	}

	public static List<PF_Wave> WaveList{
		get{return instance.waveList;}
	}

	public static List<PF_Wave>[,] SortedWaveList{
		get{return instance.sortedWaveList;}
	}

	public static string SceneName{
		get{return instance.sceneName;}
	}

	public static PF_GameMode.GameType Type{
		get{ return Mode.gameType; }
	}

	public static GameState State{
		get{return instance.state; }
		set{ instance.state = value; }
	}

	private void Awake(){
		// Only the first manager becomes the instance; a later one keeps its own lists but is not
		// what the static accessors reach.
		if (instance == null) {
			instance = this;
		}
		if(playfield == null)
			playfield = (PF_Playfield)FindObjectOfType (typeof(PF_Playfield));
		blockList = new List<PF_Block> ();
		waveList = new List<PF_Wave> ();
		// Index is [side, row]: side 0 holds left-moving waves, side 1 right-moving ones, with one
		// row per playfield row. The playfield must already exist in the scene, because its height
		// is read here.
		sortedWaveList = new List<PF_Wave>[2, playfield.Height];
		for(int i = 0; i < sortedWaveList.GetLength(0); i++){
			for(int j = 0; j < sortedWaveList.GetLength(1); j++){
				sortedWaveList[i,j] = new List<PF_Wave>();
			}
		}
		factory.Initialize ();
		timeDilation = GetComponentInChildren<TimeScaleTween> ();
	}
		

	// Use this for initialization
	private void Start () {

		if (presetMode != null) {
			Mode = presetMode;
		} else {
			// GetGameMode returns null for an unknown SelectedMode, and Instantiate then fails.
			GameObject temp = Instantiate (GetGameMode(), transform);
			Mode = temp.GetComponent<PF_GameMode> ();
		}
		SetPause(false);

		//Start up the game...
		if (PhotonNetwork.offlineMode) {
			int width = Mode.playfieldWidth;
			int height = Mode.playfieldHeight;
			// Defaults to 3 hits to win unless TransferData overrides it. Width and Height in
			// TransferData likewise replace the mode's own size.
			int gameScore = 3;
			if(GameManager.TransferData.ContainsKey("Width")) {
				width = (int)GameManager.TransferData["Width"];
			}
			if(GameManager.TransferData.ContainsKey("Height")) {
				height = (int)GameManager.TransferData["Height"];
			}
			if(GameManager.TransferData.ContainsKey("HitsToWin")) {
				gameScore = (int)GameManager.TransferData["HitsToWin"];
			}
			PF_Playfield.Create (width, height, gameScore, GameManager.Inverted);
			Mode.CreateGame();
			Mode.PrepareRound();
			// One second of loading before Update moves the state to PREGAME.
			loadTimer = 1f;
			LoadingScreen tempScreen = (LoadingScreen)FindObjectOfType (typeof(LoadingScreen));
			if (tempScreen != null) {
				tempScreen.GetComponentInChildren<AudioListener> ().enabled = false;
			}
			PF_UI.Reset ();
			iTween.AudioTo (GameManager.instance.gameObject, iTween.Hash ("volume", AudioManager.MusicVolume, "easetype", iTween.EaseType.linear, "time", 1f));
			Time.timeScale = 1f;

		} else if (PhotonNetwork.isMasterClient) {
			// Only the master picks the seed; every client seeds Random with it so their random
			// calls produce the same sequence.
			int randomSeed = Random.Range (int.MinValue, int.MaxValue);
			photonView.RPC ("SetupGameNetworked", PhotonTargets.All, randomSeed);
		}
	}

	[PunRPC]
	private void SetupGameNetworked(int randomSeed){
		Random.InitState (randomSeed);
		Mode.PrepareRoundNetworkedInitial ();
		if (PhotonNetwork.isMasterClient) {
			// The master counts itself as one connected player and waits for the client to report
			// two spawned characters.
			connectedPlayers = 1;
			clientPlayersSpawned = 0;
		} 
		Mode.CreateGameNetworked ();
	}

	[PunRPC]
	private void BeginGameNetworked(){
		Debug.Log ("BeginGameNetworked() called");
		PF_StatsManager.instance.Setup (Players);
		Mode.PrepareRoundNetworkedFinal ();
	}

	private void EndLoading(){
		State = GameState.PREGAME;
		LoadingScreen tempScreen = (LoadingScreen)FindObjectOfType (typeof(LoadingScreen));
		if (tempScreen != null) {
			Destroy (tempScreen.gameObject);
		}
	}
	
	// Update is called once per frame
	private void Update () {

		// With no human players, any key press returns to the main menu, except while the main
		// menu is already the level being loaded.
		if (NumHumanPlayers == 0 && Input.anyKeyDown && GameManager.instance.levelToLoad != "PF_MainMenu") {
			Time.timeScale = 1f;
			GameManager.LoadLevel ("PF_MainMenu");
			return;
		}

		if (State == GameState.LOADING) {
			loadTimer -= Time.deltaTime;
			if (loadTimer <= 0) {
				EndLoading ();
			}
		} else if (State == GameState.PAUSED) {
			AudioListener.pause = true;
			if (Input.GetKeyDown (KeyCode.Escape)) {
				SetPause (false);
			}
		} else if (State == GameState.PREGAME) {
		} else if (State == GameState.PLAYING) {
			// Reset every frame; BlockFallStop calls raise it again for each falling block.
			blockFallStop = 0;
			for(int i = waveList.Count - 1; i >= 0; i--){
				// A wave shrunk below about half scale that is not crashing gets removed.
				// DestroyWave takes it out of waveList, so this pass runs backwards, on its own
				// before the update pass.
				if(waveList[i].meshRoot.localScale.x < .49f && waveList[i].CrashingWave == null){
					waveList[i].DestroyWave(false, true);
				}
			}
			for(int i = 0; i < waveList.Count; i++){
				waveList[i].UpdateWave();
			}
			//Check if waves are approaching each other
			for(int i = 0; i < waveList.Count; i++){
				if(waveList[i].NeedsToUpdateCrash()){
					waveList[i].UpdateCrashing();
				}
			}
			if (Input.GetKeyDown (KeyCode.Escape)) {
				SetPause(true);
			}
		} else if (State == GameState.WRAPUP) {
			wrapupTimer -= Time.deltaTime;
			if(wrapupTimer <= 0){
				// Mode.EndGame runs every frame until the mode changes the state away from WRAPUP.
				Mode.EndGame();
			}
		}
	}

	public static void PrepareGameplay(){
		State = GameState.LOADING;
		instance.blockList.Clear ();
		Mode.PrepareRound ();
	}

	public static void StartGame(){
		State = GameState.PLAYING;
		Mode.StartGame ();
		PF_EnvironmentManager.instance.StartGame ();
	}

	public static void WrapupGame(){
		State = GameState.WRAPUP;
		instance.wrapupTimer = instance.wrapupDelay;
		Playfield.ClearBarriers ();
		instance.DestroyAllWaves (true);
		PF_EnvironmentManager.instance.RoundEnd ();
	}

	public static void EndGame(){
		State = GameState.POSTGAME;
	}

	public static void ExitGame(string levelToLoad){
		GameManager.LoadLevel (levelToLoad);
		PF_EnvironmentManager.instance.CleanupEnvironment ();
	}

	public static PF_Block SpawnBlock (PF_Cell c){
		PF_Block p = Mode.SpawnBlock (c);
		AddBlock (p);
		// Over a block in the cell below, the new block starts one unit on top of that block. It
		// starts at zero scale and grows in through the spawn animation.
		if(c.GetNeighbor(SquareNode.Adjacency.SOUTH) != null && c.GetNeighbor(SquareNode.Adjacency.SOUTH).block != null){
			Vector3 pos = c.GetNeighbor(SquareNode.Adjacency.SOUTH).block.transform.localPosition;
			pos.y += 1;
			p.transform.localPosition = pos;
		}
		c.SetSpawnTimer ();
		p.mesh.localScale = Vector3.zero;
		p.Anim.Play ("BlockSpawn");
		return p;
	}

	public static GameObject SpawnWave(GameObject wavePrefab){
		return Factory.Instantiate (wavePrefab);
	}

	public static void TogglePause(){
		SetPause(!instance.paused);
	}

	public static void SetPause(bool p){
		// Pausing is ignored while loading or during wrap-up and postgame, so backupState never
		// holds those states.
		if (State == GameState.LOADING || State == GameState.POSTGAME || State == GameState.WRAPUP) {
			return;
		}
		instance.paused = p;
		if (instance.paused) {
			iTween.Pause ();
			// Time only freezes offline; online play keeps running while the menu is shown.
			if(PhotonNetwork.offlineMode)
				Time.timeScale = 0f;
			// The pre-pause state is saved so that resuming returns to it.
			instance.backupState = State;
			State = GameState.PAUSED;
			PF_InputManager.EnableMenuInputAll();
			AudioListener.pause = true;
		} else {
			Debug.Log ("Pause Resume");
			iTween.Resume ();
			Time.timeScale = 1f;
			State = instance.backupState;
			PF_InputManager.EnableGameplayInputAll();
			AudioListener.pause = false;
		}
		Mode.SetPause (p);
	}

	public static void AddBlock(PF_Block p){
		instance.blockList.Add (p);
		instance.playfield.AddBlock (p);
	}

	public static void RemoveBlock(PF_Block p){
		if (instance.blockList.Contains (p)) {
			instance.blockList.Remove (p);
			instance.playfield.RemoveBlock (p);
		}
	}

	public static void BlockFallStop(){
		instance.blockFallStop++;
	}

	public static void CharacterHit(PF_Character target, PF_Character attacker){
		if (State == GameState.PLAYING) {
			bool actuallyHit = Mode.CharacterHit (target, attacker);
			// The explosion, mercy invulnerability and camera pulse happen only for a hit the mode
			// counted, while the target's team SecondWindTimer is zero or below.
			if(actuallyHit && target.Team.SecondWindTimer <= 0){
				GameObject explosionTrigger = Instantiate (instance.explosionTriggerPrefab, target.transform.position, Quaternion.identity);
				// The layer marks which side the explosion belongs to; the trigger uses it to pick
				// which barriers to crush.
				explosionTrigger.SetLayerRecursively (attacker.ExplosionTriggerLayer);
				target.Team.EnterMercyInvuln ();
				PF_CameraController.instance.PulseFieldOfView (0f, 0.3f, 0f, 0f);
			}
		}
	}

	public static void CharacterAttackInterrupt(PF_Character c){
		PF_StatsManager.LogStatAdditive (PF_StatsManager.StatKey.ATTACK_INTERRUPTED, 1, c.TeamSlot);
		PF_UI.AddPopup (c.TeamSlot, PF_PopupGroup.PopupEvents.ATTACK_INTERRUPTED);
		AudioManager.PlayOneShot (PF_SoundBank.instance.attackInterrupt, true, c.transform.position, true);
		c.AddEffect (instance.attackInterruptPrefab);
		c.AttackInterrupt ();
	}

	public static void CharacterHypeReady(PF_Character c){
		GameObject fx = Instantiate (instance.hypeReadyPrefab);
		fx.GetComponent<AfterImage> ().ParentSprite = c.Sprite;
		PF_InputManager.VibeTween (c.RewiredPlayer, 0f, .3f, .5f);
	}

	public static int GetOppositeWavelayer(int layer){
		if (layer == LayerMask.NameToLayer("WaveLeft")) {
			return LayerMask.NameToLayer("WaveRight");
		} else {
			return LayerMask.NameToLayer("WaveLeft");
		}
	}

	public static int GetOppositePlayerIndex(int index){
		if (index == 0) {
			return 1;
		} else {
			return 0;
		}
	}

	public static GameObject InitializePlayer(GameObject characterPrefab, int index, PF_Character.Side side){
		GameObject newPlayer = Instantiate (characterPrefab);
		newPlayer.name = characterPrefab.name + "_Player" + (index + 1);
		Players[index] = (newPlayer).GetComponent<PF_Character> ();
		GetTeamFromSide (side).AddCharacter (Players[index]);
		Players[index].PlayerSlot = index;
		Players [index].enabled = true;
		Players [index].SetSide (side);
		// Even indices spawn at column 1 and odd ones at Width-2; indices 1 and 2 go to row
		// Height-2, the rest to row 1. For example, index 3 on a 10x8 field spawns at (8,1).
		float xPos = index % 2 == 0 ? 1 : (Playfield.Width - 2);
		float yPos = index > 0 && index < 3 ? (Playfield.Height - 2) : 1;
		Players [index].Spawn (new Vector2 (xPos, yPos));
		// The lambdas capture index, so effects always report the slot the character was spawned
		// in.
		Players [index].SpecialAttackDelegate += delegate(PF_Block[] b){
			instance.SpecialAttackEffectsDelegate (b, index);
		};
		Players [index].HypeCommandDelegate += delegate {
			instance.HypeEffectsDelegate (index);
		};
		return newPlayer;
	}

	public static void SetTeamSize(int size){
		foreach (PF_Team t in Teams) {
			t.SetTeamSize(size);
		}
	}

	public static void SpawnPlayerEverywhere(GameObject characterPrefab, int index, PF_Character.Side side){
		int viewID = PhotonNetwork.AllocateViewID ();
		PhotonView view = instance.GetComponent<PhotonView>();
		// Sent buffered, so players who join later also spawn this character, using the same
		// allocated view ID on every client.
		view.RPC ("SpawnOnNetwork", PhotonTargets.AllBuffered, new object[]{characterPrefab.GetComponent<PF_Character>().GetCharacterType(), index, side, instance.transform.position, instance.transform.rotation, viewID });
	}

	[PunRPC]
	private void SpawnOnNetwork(PF_Character.CharacterType character, int index, PF_Character.Side side, Vector3 pos, Quaternion rot, int viewID){
		GameObject newPlayer;
		newPlayer = InitializePlayer (GameManager.instance.characters[(int)character].gameObject, index, side);
		// Every networked player reads the palette and controller from entry 0 of TransferData.
		newPlayer.GetComponent<PF_Character> ().SelectedPalette = (int)GameManager.TransferData[PALETTE+0];
		PhotonView[] views = newPlayer.GetComponentsInChildren<PhotonView>();
		views[0].viewID = viewID;
		// Photon player IDs start at 1, so slot 0 belongs to player 1 and slot 1 to player 2.
		views [0].ownerId = index + 1;
		if (views [0].ownerId == PhotonNetwork.player.ID) {
			newPlayer.GetComponent<PF_Character> ().ControllerNumber = (int)GameManager.TransferData ["ControllerAssignment" + 0];
		}
		if (!PhotonNetwork.isMasterClient) {
			photonView.RPC ("PlayerInstantiatedCallback", PhotonTargets.MasterClient, new object[]{index});
		}
	}

	[PunRPC]
	private void PlayerInstantiatedCallback(int index){
		Debug.Log ("Character remotely spawned for index: " + index);
		clientPlayersSpawned++;
		// Each non-master spawn reports here; the game starts once two characters have been
		// reported.
		if (clientPlayersSpawned == 2) {
			Debug.Log ("2 players spawned on the client, begin game");
			photonView.RPC ("BeginGameNetworked", PhotonTargets.All);
		}
	}

	public static PF_Character GetCharacterFromSide(PF_Character.Side side){
		if (side == PF_Character.Side.LEFT && Players [0] != null) {
			return Players [0];
		} else if (side == PF_Character.Side.RIGHT && Players.Length > 1 && Players [1] != null)
			return Players [1];
		// Falls back to slot 0 when the requested side has no character.
		return Players [0];
	}

	public static PF_Character GetActiveCharacterFromSide(PF_Character.Side side){
		return GetTeamFromSide (side).GetActiveCharacter ();
	}

	public static PF_Character GetActiveCharacterFromTeam(int index){
		return Teams [index].GetActiveCharacter ();
	}

	public static PF_Team GetTeamFromSide(PF_Character.Side side){
		if (side == PF_Character.Side.LEFT) {
			return Teams[0];
		} else {
			return Teams[1];
		}
	}

	public static void SetAllSpeedLevels(float speed){
		foreach (PF_Character c in Players) {
			c.SpeedMod = speed;
		}
	}

	public static void ActivateTimeDilation(){
		if (instance.timeDilation != null)
			instance.timeDilation.Activate ();
	}

	public void DestroyAllWaves(bool explode){
		// DestroyWave is expected to remove the wave from waveList; otherwise this loop never
		// ends.
		while (waveList.Count > 0) {
			waveList [0].DestroyWave (explode);
		}
	}

	public static void RemoveWave(PF_Wave w){
		if (WaveList.Contains (w)) {
			WaveList.Remove (w);
		}
		int side = w.GetDirection == PF_Wave.Direction.LEFT ? 0 : 1;
		int yCoord = w.yCoord;
		// side is compared against Width, but the row index must still fit Height, which the other
		// condition checks.
		if (side >= 0 && side < Playfield.Width && yCoord >= 0 && yCoord < Playfield.Height) {
			if(instance.sortedWaveList[side, yCoord].Contains(w)){
				instance.sortedWaveList[side, yCoord].Remove(w);
			}
		}
	}

	public static void AddWave(PF_Wave w){
		WaveList.Add (w);
		int side = w.GetDirection == PF_Wave.Direction.LEFT ? 0 : 1;
		int yCoord = w.yCoord;
		if (side >= 0 && side < Playfield.Width && yCoord >= 0 && yCoord < Playfield.Height) {
			instance.sortedWaveList [side, yCoord].Add(w);
		}
	}

	public void SpecialAttackEffectsDelegate(PF_Block[] b, int playerSlot){
		PF_CameraController.instance.PulseFieldOfView (-1.5f, .15f, 0f, .15f);
	}

	public void HypeEffectsDelegate(int playerSlot){
		float speed = mode.GetSpeedMultiplier();
		// A higher speed multiplier shortens the zoom-in and hold; for example, at speed 2 they
		// last 0.5s and 0.125s.
		PF_CameraController.instance.PulseFieldOfView (-1.5f, 1f/speed, .25f/speed, .3f);
	}

	public GameObject GetGameMode(){
		switch (GameManager.TransferData["SelectedMode"].ToString()) {
			case "Versus":
				return modePrefabs [(int)GameMode.STANDARD];
			case "Practice":
				return modePrefabs [(int)GameMode.STANDARD];
			case "Endless":
				return modePrefabs [(int)GameMode.SURVIVAL];
			case "Tutorial":
				return modePrefabs [(int)GameMode.TUTORIAL];
			case "Targets":
				return modePrefabs [(int)GameMode.TARGETS];
			case "Online":
				return modePrefabs [(int)GameMode.STANDARD];
			case "Doubles":
				return modePrefabs [(int)GameMode.TAG_TEAM];
			default:
				return null;
		}
	}

	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info){
	}
}
