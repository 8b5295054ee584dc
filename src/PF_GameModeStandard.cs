/*
 * Runs a two-team match in which scoring hits push a shared line across the playfield. A round is
 * won when the line moves hitsToWin cells past startingLinePos, and the match is won after
 * roundsToWin rounds. Match options come from GameManager.TransferData. CreateGame (or
 * CreateGameNetworked) builds the players, and PrepareRound (or PrepareRoundNetworkedInitial
 * followed by PrepareRoundNetworkedFinal) resets timers, the playfield, the shields and spawn
 * points. Update then runs the pregame countdown and, during play, the round clock and the
 * speed-level timer. CharacterHit and TimesUp decide rounds through TeamWinsRound, which records
 * the result in gameResult for EndGame and DidPlayerWin to read.
 */
using UnityEngine;
using I2.Loc;
using ExitGames.Client.Photon;

public class PF_GameModeStandard : PF_GameMode {
	/// <summary>
	/// Copied into gameTimer by both round-preparation methods, so every round starts with this
	/// many seconds of countdown before Update calls PF_GameplayManager.StartGame.
	/// </summary>
	public float startDelay = 4.0f;
	/// <summary>
	/// The net line displacement from startingLinePos that wins a round. TransferData "HitsToWin"
	/// replaces it in CreateGame, and a value of 1 makes PrepareRound show the sudden death banner.
	/// </summary>
	protected int hitsToWin = 3;
	/// <summary>
	/// Round wins a team needs before TeamWinsRound reports a match win instead of a round win.
	/// CreateGameNetworked fixes it at 2, ignoring "PointsToWin".
	/// </summary>
	protected int roundsToWin = 2;
	int startingLinePos;
	/// <summary>
	/// Shown by UpdateRoundLabel during round preparation and incremented at the end of every
	/// EndGame.
	/// </summary>
	int roundNumber = 1;
	/// <summary>
	/// True once the round clock has run out. It keeps TimesUp from acting twice, is passed to the
	/// loser's Defeat, and sends the next scoring hit in CharacterHit into the sudden death branch.
	/// </summary>
	bool timeUp = false;
	/// <summary>
	/// One win count per team slot, sized to two in Start and never reset afterwards, so counts
	/// carry from round to round across the match.
	/// </summary>
	int[] roundsWon;

	/// <summary>
	/// Each speed level adds this much to the game speed multiplier: 1 + 0.05 * level, so level 10
	/// runs at 1.5.
	/// </summary>
	public float speedModPerLevel = 0.05f;
	public int maxLevel = 10;
	/// <summary>
	/// Seconds of play per speed level. levelTimer counts down from this value, and the level fill
	/// shown is 1 - levelTimer / timePerSpeedLevel.
	/// </summary>
	public float timePerSpeedLevel = 20;
	/// <summary>
	/// Seconds taken off levelTimer by each hit that does not end the round, so hits bring the next
	/// speed level closer.
	/// </summary>
	public float timePerHit = 10;
	/// <summary>
	/// TeamExitDangerZone divides danger time by this value and clamps the result to 0..1 before
	/// lerping between the two second wind lengths below.
	/// </summary>
	public float maxDangerTime = 10;
	public float minSecondWindTime = 4;
	/// <summary>
	/// Also used by Update to turn a team's remaining second wind into a 0..1 UI fill.
	/// </summary>
	public float maxSecondWindTime = 10;
	/// <summary>
	/// Player stats passed to PF_UI.ShowEndGame on every end screen.
	/// </summary>
	public PF_StatsManager.StatKey[] displayedPlayerStats = new PF_StatsManager.StatKey[] { 
		PF_StatsManager.StatKey.HITS_SCORED,
		PF_StatsManager.StatKey.ATTACK,
		PF_StatsManager.StatKey.SUPER_ATTACK,
		PF_StatsManager.StatKey.HYPE_ACTIVATED,
		PF_StatsManager.StatKey.SWAPS,
		PF_StatsManager.StatKey.WAVE_BLOCKS_SENT,
		PF_StatsManager.StatKey.GROUND_COVERED,
		PF_StatsManager.StatKey.BARRIER_LAYERS_FORMED,
		PF_StatsManager.StatKey.WAVES_PARRIED,
		PF_StatsManager.StatKey.ATTACK_INTERRUPTED,
		PF_StatsManager.StatKey.BIGGEST_WAVE,
		PF_StatsManager.StatKey.TIME_IN_DANGERZONE 
	};
	public PF_StatsManager.StatKey[] displayedGameStats = new PF_StatsManager.StatKey[] { 
		PF_StatsManager.StatKey.GAME_DURATION, 
		PF_StatsManager.StatKey.ROUNDS_PLAYED, 
		PF_StatsManager.StatKey.WAVES_CRASHED 
	};

	/// <summary>
	/// Seconds left in the round. Update counts it down and clamps it at zero, and from then on
	/// calls TimesUp every frame.
	/// </summary>
	protected float roundTimer;
	/// <summary>
	/// Play time accumulated only in the PLAYING state and reset each round. WrapupGame adds it to
	/// GAME_DURATION.
	/// </summary>
	float statTimer;
	/// <summary>
	/// Pregame countdown, only decremented while the state is PREGAME.
	/// </summary>
	float gameTimer;
	/// <summary>
	/// Seconds until the next speed level. Real time and hits both reduce it through
	/// UpdateSpeedLevel.
	/// </summary>
	float levelTimer;

	bool suddenDeath = false;

	/// <summary>
	/// Indexed [team slot, shield index]. SetupHandicap activates index 0 on each side and
	/// deactivates the rest.
	/// </summary>
	public PF_HandicapShield[,] handicapShields;

	/// <summary>
	/// Indexed by the "AILevel" transfer value, which defaults to 1, so at least two entries are
	/// needed when no level is given.
	/// </summary>
	public PF_AISettings[] aiSettings;

	public int HitsToWin {
		get { return hitsToWin; }
	}

	void Start() {
		// Integer division: an odd width such as 15 gives 7.
		startingLinePos = PF_GameplayManager.Playfield.grid.width / 2;
		roundsWon = new int[2];
		for (int i = 0; i < roundsWon.Length; i++) {
			roundsWon[i] = 0;
		}
		roundNumber = 1;
	}
	
	void Update() {
		if (PF_GameplayManager.State == PF_GameplayManager.GameState.PREGAME) {
			gameTimer -= Time.deltaTime;
			PF_UI.UpdateCountdown(gameTimer);
			if (gameTimer <= 0.0f) {
				PF_GameplayManager.StartGame();
			}
		}
		else if(PF_GameplayManager.State == PF_GameplayManager.GameState.PLAYING) {
			// Passing negative elapsed time drains levelTimer, which is how time alone raises the
			// speed level.
			UpdateSpeedLevel(-Time.deltaTime);

			statTimer += Time.deltaTime;

			if (roundTimer > 0.0f) {
				roundTimer -= Time.deltaTime;
				if (roundTimer < 0) {
					roundTimer = 0.0f;
				}
			}

			// TimesUp is called every frame once the clock reaches zero. Its own timeUp check
			// makes only the first call act.
			if (roundTimer <= 0.0f) {
				TimesUp();
			}
			else {
				for (int i = 0; i < PF_GameplayManager.Teams.Length; i++) {
					if (PF_GameplayManager.Teams[i].SecondWindTimer > 0.0f) {
						// Example: 6 seconds left of a 10 second maximum fills the bar to 0.6.
						PF_UI.UpdateSecondWindFill(i, PF_GameplayManager.Teams[i].SecondWindTimer / maxSecondWindTime);
					}
				}
			}

			PF_UI.UpdateTime(roundTimer, true);
		}
	}

	public override void CreateGame() {
		PF_EnvironmentManager.instance.SetupEnvironment();

		// Reset before the loop so it counts only the players below that have a controller
		// assignment.
		PF_GameplayManager.instance.NumHumanPlayers = 0;
		PF_GameplayManager.SetTeamSize(teamSize);
		PF_GameplayManager.Players = new PF_Character[teamSize * 2];

		if (GameManager.TransferData.ContainsKey("HitsToWin")) {
			hitsToWin = (int)GameManager.TransferData["HitsToWin"];
		}
		
		//Spawn the players and intialize our inputs for them
		for (int i = 0; i < PF_GameplayManager.Players.Length; i++) {
			// Even indices take side -1 and odd indices side +1, so teammates alternate sides in
			// the Players array.
			PF_GameplayManager.InitializePlayer(((GameObject)GameManager.TransferData["CharacterSelection" + i]), i, (PF_Character.Side)(i % 2 == 0 ? -1 : 1));
			PF_GameplayManager.Players[i].SelectedPalette = (int)GameManager.TransferData["Palette" + i];

            // A "ControllerAssignment" entry marks the player as human. Every other player gets an
            // AI component.
            if (GameManager.TransferData.ContainsKey("ControllerAssignment" + i)) {
				PF_GameplayManager.Players[i].ControllerNumber = (int)GameManager.TransferData["ControllerAssignment" + i];
                PF_GameplayManager.instance.NumHumanPlayers++;
            } else {
				PF_AIRevamp ai = PF_GameplayManager.Players[i].gameObject.AddComponent<PF_AIRevamp>();

				//Create an array concating the AI of the selected AI Level, followed by the custom AI if there is one
				int aiSetting = 1;
				if (GameManager.TransferData.ContainsKey("AILevel")) {
					aiSetting = (int)GameManager.TransferData["AILevel"];
				}

				// The level's base settings come first, then the character's own settings when it
				// has any.
				if (PF_GameplayManager.Players[i].aiSettings == null) {
					ai.Settings = new PF_AISettings[] { aiSettings[aiSetting] };
				}
				else {
					ai.Settings = new PF_AISettings[] { aiSettings[aiSetting], PF_GameplayManager.Players[i].aiSettings };
				}
				PF_GameplayManager.Players[i].IsHuman = false;

				// The count only includes humans at lower indices, so an AI at index 0 gets a
				// controls display even if a later player is human.
				if (PF_GameplayManager.instance.NumHumanPlayers == 0) {
					GameObject demoControls = Instantiate(PF_GameplayManager.instance.controlsPrefab);
					demoControls.GetComponent<PF_ControlsDisplay>().SetCharacter(PF_GameplayManager.Players[i]);
				}
			}
		}

		// Unboxed as int, so the stored value must be an int. The same holds for every other
		// TransferData cast in this class.
		if (GameManager.TransferData.ContainsKey("PointsToWin")) {
			roundsToWin = (int)GameManager.TransferData["PointsToWin"];
		}

		PF_UI.ShowRoundMarkers(roundsToWin);

		// Runs after every player is created, so the stats manager receives the complete Players
		// array.
		PF_StatsManager.instance.Setup(PF_GameplayManager.Players);
	}

	public override void CreateGameNetworked() {
		PF_EnvironmentManager.instance.SetupEnvironment();

		PF_GameplayManager.instance.NumHumanPlayers = 0;
		
		// Only the master client spawns players, through SpawnPlayerEverywhere. The other clients
		// leave this loop out.
		if (PhotonNetwork.isMasterClient) {
			//Spawn the networked players and intialize our inputs for them
			for (int i = 0; i < PF_GameplayManager.Players.Length; i++) {
                // Unlike CreateGame, only index 0 takes side -1 and every other index takes +1.
                PF_GameplayManager.SpawnPlayerEverywhere((GameObject)GameManager.TransferData["CharacterSelection" + i], i, (PF_Character.Side)(i == 0 ? -1 : 1));
            }
		}

		PF_GameplayManager.instance.NumHumanPlayers = 2;
        roundsToWin = 2;
		PF_UI.ShowRoundMarkers(roundsToWin);
	}

	public override void PrepareRound() {
		// The round clock and the pregame countdown are both reset here, so they restart at full
		// length every round.
		roundTimer = GetRoundTimeLimit();

		//Set our timers to their inital states
		gameTimer = startDelay;
		statTimer = 0;

		timeUp = false;
		suddenDeath = false;
		// Clearing gameResult lets RoundOver and DidPlayerWin report false until a team wins this
		// round.
		gameResult = Result.NONE;

		Factory.DestroyAll();
		PF_Playfield.Setup(this.playfieldWidth, this.playfieldHeight);
		// Destroys last round's shields before building new ones, so shield hits never carry over
		// between rounds.
		SetupHandicap();

		if (hitsToWin == 1) {
			PF_Playfield.EnableSuddenDeathBanner(true);
		}

		//Initialize the environment
		PF_EnvironmentManager.instance.SetLinePosition((PF_GameplayManager.Playfield.Width / 2));

		//Initialize our character data
		for (int i = 0; i < PF_GameplayManager.Players.Length; i++) {
			bool debug = GameManager.TransferData.ContainsKey("DEBUG");

            if (GameManager.TransferData.ContainsKey("ControllerAssignment" + i)) {
                PF_GameplayManager.Players[i].InitializeInput(debug);
            }
            // Players stay disabled through the countdown. StartGame re-enables all of them.
            PF_GameplayManager.Players[i].enabled = false;

            // Even indices spawn at x = 1 and odd at Width - 2. Indices 1 and 2 spawn at Height -
            // 2 and the others at y = 1. With four players: 0 at (1,1), 1 at (W-2,H-2), 2 at
            // (1,H-2), 3 at (W-2,1).
            float xPos = i % 2 == 0 ? 1.0f : (PF_GameplayManager.Playfield.Width - 2.0f);
            float yPos = (i > 0 && i < 3) ? (PF_GameplayManager.Playfield.Height - 2.0f) : 1.0f;
            PF_GameplayManager.Players[i].Spawn(new Vector2(xPos, yPos));
        }

		PF_UI.UpdateRoundLabel(roundNumber);

		// The starting level and level cap are read again every round, so a cap changed by
		// SetLevel does not persist.
		if (GameManager.TransferData.ContainsKey("StartingSpeed")) {
			curLevel = (int)GameManager.TransferData["StartingSpeed"];
		} else {
			curLevel = 0;
		}

		if (GameManager.TransferData.ContainsKey("MaxSpeed")) {
			maxLevel = (int)GameManager.TransferData["MaxSpeed"];
		} else {
			maxLevel = 10;
		}
		// levelTimer is set once this round's curLevel and maxLevel are read.
		levelTimer = (maxLevel == curLevel) ? 0.0f : timePerSpeedLevel;

        // A round that starts at the cap shows a full bar, and UpdateSpeedLevel stops updating the
        // fill from then on.
        PF_UI.UpdateLevelFill((maxLevel == curLevel) ? 1.0f : 0.0f);
        PF_UI.UpdateLevelLabel(curLevel);
		PF_UI.UpdateTime(roundTimer, true);

		PF_UI.instance.playerHuds[0].Setup(PF_GameplayManager.Teams[0].Characters);
		PF_UI.instance.playerHuds[1].Setup(PF_GameplayManager.Teams[1].Characters);

		// Attract-mode UI appears only when CreateGame found no human players.
		PF_UI.instance.attractModeUI.SetActive(PF_GameplayManager.instance.NumHumanPlayers == 0);

		PF_UI.IntroCameraMotion();

		// Sets the same multiplier GetSpeedMultiplier returns, for the starting level.
		PF_GameplayManager.SetAllSpeedLevels(1.0f + speedModPerLevel * curLevel);

		PF_StatsManager.instance.PrepareRound();

		this.initialized = true;
    }

	public override void PrepareRoundNetworkedInitial() {
		Debug.Log("PrepareRoundNetworkedInitial() called");
        // First half of the networked round setup. It resets timers, speed level and UI, but
        // leaves spawning and initialized to PrepareRoundNetworkedFinal.
        roundTimer = GetRoundTimeLimit();

		//Set our timers to their inital states
		gameTimer = startDelay;
		statTimer = 0;
		
		timeUp = false;
		gameResult = Result.NONE;
		Factory.DestroyAll();
		SetupHandicap();

		PF_UI.UpdateRoundLabel(roundNumber);

		if (GameManager.TransferData.ContainsKey("StartingSpeed")) {
			curLevel = (int)GameManager.TransferData["StartingSpeed"];
		}
		else {
			curLevel = 0;
		}

		if (GameManager.TransferData.ContainsKey("MaxSpeed")) {
			maxLevel = (int)GameManager.TransferData["MaxSpeed"];
		}
		else {
			maxLevel = 10;
		}
		// Same as PrepareRound: set once this round's curLevel and maxLevel are read.
		levelTimer = (maxLevel == curLevel) ? 0.0f : timePerSpeedLevel;

		PF_UI.UpdateLevelFill((maxLevel == curLevel) ? 1.0f : 0.0f);
		PF_UI.UpdateLevelLabel(curLevel);
		PF_UI.UpdateTime(roundTimer, true);

		PF_UI.instance.attractModeUI.SetActive(false);

		PF_UI.IntroCameraMotion();
		PF_UI.Reset();

		PF_GameplayManager.SetAllSpeedLevels(1.0f + speedModPerLevel * curLevel);
	}

	/// <summary>
	/// Second half of the networked round setup. It rebuilds the playfield, spawns the players and
	/// marks the mode initialized.
	/// </summary>
	public override void PrepareRoundNetworkedFinal() {
		Debug.Log("PrepareRoundNetworkedFinal() called");
		//Initialize the environment
		PF_EnvironmentManager.instance.SetLinePosition((PF_GameplayManager.Playfield.Width / 2));
		PF_Playfield.Setup(this.playfieldWidth, this.playfieldHeight);

		//Initialize our character data
		for (int i = 0; i < PF_GameplayManager.Players.Length; i++) {
			bool debug = GameManager.TransferData.ContainsKey("DEBUG");

            if (GameManager.TransferData.ContainsKey("ControllerAssignment" + i)) {
                PF_GameplayManager.Players[i].InitializeInputNetworked();
            }
            PF_GameplayManager.Players[i].enabled = false;
			
			float xPos = i % 2 == 0 ? 1.0f : (PF_GameplayManager.Playfield.Width - 2.0f);
			float yPos = (i > 0 && i < 3) ? (PF_GameplayManager.Playfield.Height - 2.0f) : 1.0f;
            PF_GameplayManager.Players[i].Spawn(new Vector2(xPos, yPos));
        }

        // Reads each team's active character, so it runs after the players have been spawned
        // above.
        PF_UI.instance.playerHuds[0].hypeLabel.text = PF_GameplayManager.Teams[0].GetActiveCharacter().GetHypeText();
        PF_UI.instance.playerHuds[1].hypeLabel.text = PF_GameplayManager.Teams[1].GetActiveCharacter().GetHypeText();

        PF_StatsManager.instance.PrepareRound();

        this.initialized = true;
	}

	/// <summary>
	/// Returns seconds. The transfer value is stored as an int, and the default is 120.
	/// </summary>
	float GetRoundTimeLimit() {
		if(GameManager.TransferData.ContainsKey("RoundTimeLimit")) {
			return (int)GameManager.TransferData["RoundTimeLimit"];
		}
			
		return 120;
	}

	/// <summary>
	/// Example: 2 rounds with a 120 second limit cap XP at 480. A 150.2 second game gives 151 time
	/// XP, 5 hits give 100, and 251 is returned.
	/// </summary>
	public override int GetXPReward() {
		//Reward XP for time survived (1 per sec)
		float gameDuration = PF_StatsManager.GetStat<float>(PF_StatsManager.StatKey.GAME_DURATION);
		int timeXP = Mathf.CeilToInt(gameDuration);
		//Reward XP for hits (20 per hit)
		int hitXP = (PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.HITS_SCORED, 0) + PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.HITS_SCORED, 1)) * 20;
		//Max possible XP is 2 per second to prevent grind
		int maxXP = PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.ROUNDS_PLAYED) * (int)GetRoundTimeLimit() * 2;

		Debug.Log("XP Earned: Time: " + timeXP + " Hit: " + hitXP + " Max: " + maxXP);
		return Mathf.Min(timeXP + hitXP, maxXP);
	}

	public override void WaveCrashed(PF_Wave w) {
		PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.WAVES_CRASHED);
	}

	public override void WaveParried(PF_Wave w) {
		base.WaveParried(w);
	
		// The stat is credited to the team slot of the wave's owner.
		PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.WAVES_PARRIED, 1, w.Owner.TeamSlot);
	}

	public override void StartGame() {
        for (int i = 0; i < PF_GameplayManager.Players.Length; i++) {
            PF_GameplayManager.Players[i].enabled = true;
        }
    }

	public override void WrapupGame() {
		// statTimer holds only this round's play time, so adding it each round builds the match
		// duration.
		PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.GAME_DURATION, statTimer);
		PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.ROUNDS_PLAYED);

		PF_GameplayManager.WrapupGame();
	}

	/// <summary>
	/// Called from EndGame only for match wins. Final stats are generated before GetXPReward reads
	/// the duration, hit and round stats.
	/// </summary>
	void MatchComplete() {
		//Finalize our stats, we are done with them this game
		PF_StatsManager.GenerateFinalStats();

		// The XP earned is saved and shown on the XP screen.
		int xpEarned = GetXPReward();
		PF_UnlockManager.AwardXP(xpEarned);
	}
	
	public override void EndGame() {
        PF_GameplayManager.EndGame();

        for (int i = 0; i < PF_GameplayManager.Players.Length; i++) {
            PF_GameplayManager.Players[i].Deactivate();
        }

        Color textColor = Color.white;
        // Round and match wins both tint the banner with the winner's color. Any other result
        // stays white.
        if (this.gameResult == Result.P1_WINS_MATCH || this.gameResult == Result.P1_WINS_ROUND) {
            textColor = PF_UI.PlayerColors[0];
        }
        else if (this.gameResult == Result.P2_WINS_MATCH || this.gameResult == Result.P2_WINS_ROUND) {
            textColor = PF_UI.PlayerColors[1];
        }

        for (int i = 0; i < PF_GameplayManager.Teams.Length; i++) {
            // Both teams leave the danger zone whatever the result, so no warning state carries
            // into the end screen.
            PF_GameplayManager.Teams[i].ExitDangerZone();
        }

        switch (this.gameResult) {
			case Result.P1_WINS_MATCH:
				PF_UI.ShowEndGame((string.Format(LocalizationManager.GetTranslation("PLAYER_WINS"), 1)) + "!!", textColor, displayedGameStats, displayedPlayerStats, true);
				// The winning team's active character gives a quote aimed at the loser's character
				// type. It is anchored to Players[0] for team 0 and Players[1] for team 1.
				PF_UI.ShowWinQuote(PF_GameplayManager.GetActiveCharacterFromTeam(0).GetWinQuote(PF_GameplayManager.GetActiveCharacterFromTeam(1).GetCharacterType()), PF_GameplayManager.Players[0].gameObject);
				MatchComplete();
				AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
				AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
				break;
			case Result.P2_WINS_MATCH:
				PF_UI.ShowEndGame((string.Format(LocalizationManager.GetTranslation("PLAYER_WINS"), 2)) + "!!", textColor, displayedGameStats, displayedPlayerStats, true);
				PF_UI.ShowWinQuote(PF_GameplayManager.GetActiveCharacterFromTeam(1).GetWinQuote(PF_GameplayManager.GetActiveCharacterFromTeam(0).GetCharacterType()), PF_GameplayManager.Players[1].gameObject);
				MatchComplete();
				AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
				AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
				break;
			// Round wins and any other result land here. The banner reads time or KO depending on
			// timeUp, and the final false argument separates these screens from match end screens.
			default:
				if (timeUp) {
					PF_UI.ShowEndGame(LocalizationManager.GetTranslation("GENERAL_TIME") + "!!", textColor, displayedGameStats, displayedPlayerStats, false);
					AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
					AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
				} else {
					PF_UI.ShowEndGame(LocalizationManager.GetTranslation("KO") + "!!", textColor, displayedGameStats, displayedPlayerStats, false);
					AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
					AudioManager.PlayOneShot2D(PF_SoundBank.instance.ko);
				}
				break;
		}

		// Incremented after every EndGame, so the next PrepareRound shows the following round
		// number.
		roundNumber++;
	}


	public override void SetPause(bool pause) {
		PF_UI.ShowPause(pause);
	}

	public override float GetSpeedMultiplier() {
		// Example: level 4 with the default 0.05 step gives 1.2.
		return 1.0f + speedModPerLevel * curLevel;
	}

	//Spawns a new random-type block at a given cell in the grid.
	public override PF_Block SpawnBlock(PF_Cell c) {
		GameObject newBlock = Factory.Instantiate(blockPrefab);
		PF_Block block = newBlock.GetComponent<PF_Block>();
		// Uses the wild chance of the active character on the cell's side. A roll at or below it
		// makes the block wild. The color comes from a random pooled prefab either way.
		if (Random.Range(0f, 1.0f) <= PF_GameplayManager.GetActiveCharacterFromSide(c.GetSide()).WildChance) {
			block.SetColor(pooledRandomBlock.GetRandomObject().GetComponent<PF_Block>().blockColor, true, false);
		}
		else {
			block.SetColor(pooledRandomBlock.GetRandomObject().GetComponent<PF_Block>().blockColor, false, false);
		}
		block.SetCellImmediate(c);
		return block;
	}
	
	//Take additional actions when a character gets hit
	public override bool CharacterHit(PF_Character target, PF_Character attacker) {
        // Only a hit that the target's team reports as damage moves the line, scores or checks for
        // a winner.
        bool didDamage = target.Team.TakeHit(target);

		//If we actually apply damage to the character, take additional combat actions
		if (didDamage) {
			// The shift is the target's side (-1 or +1) times the attacker's SpacesPerHit, negated
			// when inverted. Example: a target on side +1 hit for 1 space moves the line from 8 to
			// 9.
			int newLinePosition = PF_GameplayManager.Playfield.LinePosition + (int)target.MySide * attacker.SpacesPerHit * (GameManager.Inverted ? -1 : 1);
            // A shield of the target's team standing at the new position can absorb the hit. The
            // hit is still scored, but the line stays put.
            if (!HitShield(target.Team.TeamSlot, newLinePosition)) {
				//Move the line
				PF_GameplayManager.Playfield.ShiftLine((int)target.MySide * attacker.SpacesPerHit * (GameManager.Inverted ? -1 : 1));
			}
			//Reward the attacker
			attacker.ScoreHit();

			PF_UI.TakeHitEffect(target.PlayerSlot);
			PF_UI.AddPopup(attacker.TeamSlot, PF_PopupGroup.PopupEvents.HIT_SCORED);
			PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.HITS_SCORED, 1, attacker.TeamSlot);

			//Check for winners
			if (!this.timeUp) {
				// Example: start 8 and hitsToWin 3. A line at 11 or beyond wins for team 0, and at
				// 5 or below for team 1. Inverted play swaps the two teams.
				if (PF_GameplayManager.Playfield.LinePosition >= startingLinePos + hitsToWin) {
					if (GameManager.Inverted) {
						TeamWinsRound(1);
					}
					else {
						TeamWinsRound(0);
					}
					PF_GameplayManager.ActivateTimeDilation();
                }
                else if (PF_GameplayManager.Playfield.LinePosition <= startingLinePos - hitsToWin) {
					if (GameManager.Inverted) {
						TeamWinsRound(0);
					}
					else {
						TeamWinsRound(1);
					}
					PF_GameplayManager.ActivateTimeDilation();
				}
				//If noone has won, up the level of the game
				else {
					// Hits that end no round advance the speed level by taking timePerHit off
					// levelTimer.
					if (curLevel < maxLevel) {
						UpdateSpeedLevel(-timePerHit);
                    }
                }
				//The blue player is in the danger zone
				if (PF_GameplayManager.Playfield.LinePosition == startingLinePos + hitsToWin - 1) {
					int danger = GameManager.Inverted ? 0 : 1;
					PF_GameplayManager.Teams[danger].EnterDangerZone();
					PF_UI.EnableWarning(danger, true);
                }
                else {
					int notDanger = GameManager.Inverted ? 0 : 1;
					// The team not at risk on this end leaves the danger zone. It gets a second
					// wind only while no round result is set yet, which TeamWinsRound above may
					// already have set in this same call.
					TeamExitDangerZone(notDanger, !RoundOver());
                    
                    if (RoundOver()) {
						PF_UI.EnableWarning(notDanger, false);
					}
				}

				//The red player is in the danger zone
				if (PF_GameplayManager.Playfield.LinePosition == startingLinePos - hitsToWin + 1) {
					int danger = GameManager.Inverted ? 1 : 0;
					PF_GameplayManager.Teams[danger].EnterDangerZone();
					PF_UI.EnableWarning(danger, true);
				}
				else {
					int notDanger = GameManager.Inverted ? 1 : 0;
                    TeamExitDangerZone(notDanger, !RoundOver());
                    
					if (RoundOver()) {
						PF_UI.EnableWarning(notDanger, false);
					}
				}
			}
			else {
				// This branch handles a hit after time ran out with a tied line (sudden death), so
				// any scoring hit decides the round for the team that scored it.
				timeUp = false;
				TeamWinsRound(PF_GameplayManager.GetOppositePlayerIndex(target.Team.TeamSlot));
			}

			//Animation stuff
			if (DidPlayerWin(0)) {
				PF_EnvironmentManager.instance.SetLinePosition(GameManager.Inverted ? 0 : PF_GameplayManager.Playfield.Width, true);
			}
			else if (DidPlayerWin(1)) {
				PF_EnvironmentManager.instance.SetLinePosition(GameManager.Inverted ? PF_GameplayManager.Playfield.Width : 0, true);
			}
			else {
				PF_EnvironmentManager.instance.SetLinePosition(PF_GameplayManager.instance.playfield.LinePosition, true);
			}
		}
		return didDamage;
	}

	void SetupHandicap() {
		//Cleanup previous handicaps
		if (handicapShields != null) {
			// Null entries are skipped, so a side with fewer shields can leave gaps in the array.
			foreach (PF_HandicapShield shield in handicapShields) {
				if (shield != null) {
					Destroy(shield.gameObject);
				}
			}
		}

		// A side with no handicap key keeps 0.
		int[] playerHandicaps = new int[2];
		if (GameManager.TransferData.ContainsKey("HandicapLEFT")) {
			playerHandicaps[0] = GameManager.PlayerHandicapLeft;
		}
		if (GameManager.TransferData.ContainsKey("HandicapRIGHT")) {
			playerHandicaps[1] = GameManager.PlayerHandicapRight;
		}
		
		handicapShields = PF_GameplayManager.Playfield.SetupShields(playerHandicaps);
		// Only the first shield on each side starts active. Later ones are deactivated by the loop
		// below.
		if (handicapShields[0, 0] != null) {
			handicapShields[0, 0].Activate();
		}
		if (handicapShields[1, 0] != null) {
			handicapShields[1, 0].Activate();
		}

		for (int i = 1; i < handicapShields.GetLength(1); i++) {
			if (handicapShields[0,i] != null) {
				handicapShields[0, i].Deactivate();
			}

			if (handicapShields[1, i] != null) {
				handicapShields[1, i].Deactivate();
			}
		}
	}

	//Returns true if the shield is hit
	bool HitShield(int playerSlot, int newLinePosition) {
		// Checks only the first of the team's shields whose Position matches. Its TakeHit result
		// decides whether the line is held.
		for (int i = 0; i < handicapShields.GetLength(1); i++) {
			if (handicapShields[playerSlot, i] != null && handicapShields[playerSlot, i].Position == newLinePosition) {
				return handicapShields[playerSlot, i].TakeHit();
			}
		}
		return false;
	}

	void TeamWinsRound(int teamIndex) {
		// Counted before the match check, so a team's winning round itself can reach roundsToWin.
		roundsWon[teamIndex]++;
		PF_UI.RoundWon(teamIndex);
		PF_GameplayManager.Teams[teamIndex].Victory();
		// timeUp tells the loser whether the round ended on the clock.
		PF_GameplayManager.Teams[PF_GameplayManager.GetOppositePlayerIndex(teamIndex)].Defeat(timeUp);

		if (roundsWon[teamIndex] >= roundsToWin) {
			//This is match winning win
			if (teamIndex == 0) {
				gameResult = Result.P1_WINS_MATCH;
			}
			else {
				gameResult = Result.P2_WINS_MATCH;
			}
		}
		else {
			//This is only a round win, start the next round after a delay
			if (teamIndex == 0) {
				gameResult = Result.P1_WINS_ROUND;
			}
			else {
				gameResult = Result.P2_WINS_ROUND;
			}
		}

		// Every round win wraps up the round at once, logging duration and rounds played.
		WrapupGame();
	}

	void TeamExitDangerZone(int player, bool secondWind = false) {
		PF_Team teamToExit = PF_GameplayManager.Teams[player];

		// DangerTime is read before ExitDangerZone is called, for both the stat and the second
		// wind length.
		PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.TIME_IN_DANGERZONE, teamToExit.DangerTime, player);

        if (secondWind && (teamToExit.DangerTime > 0.0f)) {
            //Grant a second wind
            float secondWindTime = Mathf.Lerp(minSecondWindTime, maxSecondWindTime, Mathf.Clamp01(teamToExit.DangerTime / this.maxDangerTime));
            teamToExit.EnterSecondWind(secondWindTime);

            PF_UI.AddPopup(player, PF_PopupGroup.PopupEvents.SECOND_WIND);
            PF_UI.EnableSecondWindBanner(player);
        }
        teamToExit.ExitDangerZone();
	}

	/// <summary>
	/// Counts round wins as well as match wins. Any index other than 0 or 1 returns false.
	/// </summary>
	bool DidPlayerWin(int playerIndex) {
		if (playerIndex == 0) {
			return this.gameResult == Result.P1_WINS_MATCH || this.gameResult == Result.P1_WINS_ROUND;
		} else if (playerIndex == 1) {
			return this.gameResult == Result.P2_WINS_MATCH || this.gameResult == Result.P2_WINS_ROUND;
		}

		return false;
	}

	bool RoundOver() {
		// True once TeamWinsRound has stored any round or match result since the last round
		// preparation.
		return this.gameResult != Result.NONE;
	}

	/// <summary>
	/// A negative change drains the timer. Example: timePerSpeedLevel 20, levelTimer 3, and a hit
	/// of -10 gives -7. The level rises, and 20 is added back to give 13, so the excess carries
	/// over and the fill becomes 1 - 13/20 = 0.35. Only one level can be gained per call.
	/// </summary>
	public void UpdateSpeedLevel(float change) {
		if (curLevel < (maxLevel + 1)) {
			levelTimer += change;
			
			//This is muy important, reset the level timer here so the UI is updated properly
			if (levelTimer <= 0.0f && curLevel < maxLevel) {
				SetLevel(curLevel + 1);
				if (curLevel < maxLevel) {
					levelTimer += timePerSpeedLevel;
				}
				else {
					// Reaching the cap leaves the timer full and the fill at 1. The fill update
					// below is skipped from then on.
					ResetTimer();
				}
			}
		}

		if (curLevel < maxLevel) {
			PF_UI.UpdateLevelFill(1.0f - levelTimer / timePerSpeedLevel);
		}
	}

	public void ResetTimer() {
		this.levelTimer = timePerSpeedLevel;
		PF_UI.UpdateLevelFill(1f);
	}

	public void SetLevel(int l, bool playSound = true) {
		// Negative levels clamp to 0. This method sets no upper limit.
		if (l < 0) {
			l = 0;
		}

		curLevel = l;
		
		PF_UI.UpdateLevelLabel(curLevel);
		PF_GameplayManager.SetAllSpeedLevels(1.0f + speedModPerLevel * curLevel);

		// The level-up animation plays on every call. Only the sound can be turned off.
		PF_UI.instance.levelObject.GetComponent<Animation>().Play("TimerLevelUp");

		if (playSound) {
			AudioManager.PlayOneShot2D(PF_SoundBank.instance.soundLevelUp);
		}
	}

	void TimesUp() {
		if (!timeUp) {
			timeUp = true;

			//The time is up! If the playfield is over the starting line, grant player 1 a win. If its under, grant player 2 a win (the other way round when inverted, as for a hit)
			if (PF_GameplayManager.Playfield.LinePosition > startingLinePos) {
				// A line exactly at startingLinePos gives neither team the round. timeUp stays
				// true, so the next scoring hit decides it in CharacterHit.
				TeamWinsRound(GameManager.Inverted ? 1 : 0);
			}
			else if (PF_GameplayManager.Playfield.LinePosition < startingLinePos) {
				TeamWinsRound(GameManager.Inverted ? 0 : 1);
			}
			else {
				EnterSuddenDeath();
			}
		}
	}

	void EnterSuddenDeath() {
		suddenDeath = true;
		
		foreach (PF_Team team in PF_GameplayManager.Teams) {
			// Every team's second wind ends, so neither side keeps its bonus going into sudden
			// death.
			team.ExitSecondWind();
		}

		PF_UI.SuddenDeath();
	}
}
