/*
 * Runs a timed single-player score attack. The human on the left has 90 seconds, and every
 * targetSpawnDelay seconds the environment character on the right fires a set of timed target
 * waves at open cells on its own side. When one of those waves crashes during play, its type
 * raises the targets per set, adds to the score multiplier, adds points or adds time. PREGAME
 * counts down startDelay, StartGame starts the clock and the first set, and timing out leads to
 * WrapupGame, which records stats and clears waves before EndGame shows results.
 */
using UnityEngine;
using System.Collections.Generic;

public class PF_GameModeTargets : PF_GameMode
{
    public PF_Character environmentCharacter;
    public float targetSpawnDelay = 5.0f;      // Time in seconds between sets of target waves.
    /// <summary>
    /// Lifetime handed to each target wave when it is fired.
    /// </summary>
    public float targetLifetime = 4f;
    /// <summary>
    /// Pool that supplies each target's prefab.
    /// </summary>
    public PooledRandomObject randomTarget;

    // Stats
    private float statTimer;
    #region PRIVATE MEMBERS
    /// <summary>
    /// Holds the pregame countdown first, then the remaining play time set in StartGame.
    /// </summary>
    private float gameTimer;                            // Keep track of the game time
    private float targetTimer;
    private const float STARTING_TIME = 90f;
    /// <summary>
    /// Fraction of the way to the next curLevel, shown as the level fill.
    /// </summary>
    private float levelProgress;
    private PF_ScoreDisplay scoreDisplay;
    private PF_MultiDisplay multiDisplay;
    #endregion
    #region PRIVATE_FIELDS
    /// <summary>
    /// Target waves still alive; a wave is removed when it crashes, and those remaining are faded
    /// at wrapup.
    /// </summary>
    private List<PF_TargetWave> activeWaves = new List<PF_TargetWave>();
    private int score;
    /// <summary>
    /// Starts at 1 and is raised by MULTI targets; AddPoints applies it.
    /// </summary>
    private float multiplier = 1f;
    /// <summary>
    /// Waves per spawned set; starts at 1 and is raised by LEVEL targets.
    /// </summary>
    private int targetLevel = 1;
    public float startDelay = 3f;
    #endregion

    private PF_StatsManager.StatKey[] displayedPlayerStats = new PF_StatsManager.StatKey[]
    {
        PF_StatsManager.StatKey.ATTACK,
        PF_StatsManager.StatKey.SUPER_ATTACK,
        PF_StatsManager.StatKey.HYPE_ACTIVATED,
        PF_StatsManager.StatKey.SWAPS,
        PF_StatsManager.StatKey.WAVE_BLOCKS_SENT,
        PF_StatsManager.StatKey.GROUND_COVERED,
        PF_StatsManager.StatKey.BIGGEST_WAVE
    };

    private PF_StatsManager.StatKey[] displayedGameStats = new PF_StatsManager.StatKey[]
    {
        PF_StatsManager.StatKey.GAME_DURATION, 
        PF_StatsManager.StatKey.HITS_SCORED, 
        PF_StatsManager.StatKey.SCORE,
    };

    #region UNITY_METHODS
    // Called on frame 1
    void Start()
    {
        environmentCharacter.SetSide(PF_Character.Side.RIGHT);
    }

    void Update()
    {
        switch (PF_GameplayManager.State)
        {
            case PF_GameplayManager.GameState.PREGAME:
                gameTimer -= Time.deltaTime;
                PF_UI.UpdateCountdown(gameTimer);
                if (gameTimer <= 0f)
                    PF_GameplayManager.StartGame();
                break;
            case PF_GameplayManager.GameState.PLAYING:
                // Score stats
                statTimer += Time.deltaTime;
                // Check for timeout
                gameTimer -= Time.deltaTime;
                // On timeout, break skips the time display and spawning for this frame.
                if (gameTimer <= 0f)
                {
                    GameOver();
                    break;
                }
                PF_UI.UpdateTime(gameTimer, true, false);

                // Spawn blocks
                targetTimer -= Time.deltaTime;
                // SpawnSetOfWaves overwrites targetTimer, so frame overshoot is dropped.
                if (targetTimer <= 0f)
                    SpawnSetOfWaves();
                break;
        }
    }
    #endregion

    #region OVERRIDE_METHODS
    public override void PrepareRound()
    {
        PF_Playfield.Setup(playfieldWidth, playfieldHeight);
        PF_EnvironmentManager.instance.SetLinePosition(PF_GameplayManager.Playfield.Width / 2, false);
        gameTimer = startDelay;
        PF_UI.UpdateLevelFill(0f);
        PF_UI.UpdateLevelLabel(0);
        PF_UI.instance.playerHuds[0].hypeLabel.text =
            PF_GameplayManager.Players[0].GetHypeText();
        PF_UI.instance.attractModeUI.SetActive(PF_GameplayManager.instance.NumHumanPlayers == 0);
        PF_UI.instance.playerHuds[0].ShowRoundMarkers(0);
        PF_UI.instance.playerHuds[1].gameObject.SetActive(false);
        PF_UI.IntroCameraMotion();
        PF_StatsManager.instance.PrepareRound();
        // Shows the full 90 seconds during the countdown, before StartGame sets the clock.
        PF_UI.UpdateTime(STARTING_TIME, true, false);
    }

    public override void StartGame()
    {
        PF_GameplayManager.Players[0].enabled = true;
        // gameTimer switches from countdown to remaining time here, and the first set spawns at
        // once.
        gameTimer = STARTING_TIME;
        SpawnSetOfWaves();
    }

    public override void CreateGame()
    {
        // Prepare the Global Environment
        PF_EnvironmentManager.instance.SetupEnvironment();

        PF_GameplayManager.instance.NumHumanPlayers = 0;
        PF_GameplayManager.SetTeamSize(1);
        PF_GameplayManager.Players = new PF_Character[2];

        // Initialize the environmentCharacter
        PF_GameplayManager.Players[1] = environmentCharacter;
        PF_GameplayManager.Teams[1].AddCharacter(environmentCharacter);

        PF_GameplayManager.InitializePlayer(
            (GameObject)GameManager.TransferData["CharacterSelection" + 0],
            0,
            PF_Character.Side.LEFT);

        // Set the palette assignment
        PF_GameplayManager.Players[0].SelectedPalette =
            (int)GameManager.TransferData["Palette" + 0];

        // Set the controller assignment
        if (GameManager.TransferData.ContainsKey(
            "ControllerAssignment" + 0))
        {
            PF_GameplayManager.Players[0].ControllerNumber =
                (int)GameManager.TransferData["ControllerAssignment" + 0];
            PF_GameplayManager.instance.NumHumanPlayers++;
        }

        PF_GameplayManager.Players[0].InitializeInput(false);
        PF_GameplayManager.Players[0].BarriersEnabled = false;
        BuildUI();

        scoreDisplay.SetScore(0);
        scoreDisplay.multiDisplayGroup.SetActive(false);
        multiDisplay.SetMulti(1f, false);

        PF_UI.ShowRoundMarkers(0);

        environmentCharacter.IsHuman = false;
        environmentCharacter.PlayerSlot = 1;
        environmentCharacter.ControllerNumber = -1;
        environmentCharacter.MovementEnabled = false;

        PF_StatsManager.instance.Setup(PF_GameplayManager.Players);
        PF_GameplayManager.Players[0].MovementCompleteDelegate += () => CharacterMovementCallback();
    }

    private void GameOver()
    {
        WrapupGame();
    }

    public override void WrapupGame()
    {
        PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.GAME_DURATION, statTimer);
        PF_StatsManager.LogStatAdditive(
            PF_StatsManager.StatKey.TIME_IN_DANGERZONE,
            PF_GameplayManager.Teams[0].DangerTime, 0);

        PF_StatsManager.LogStat(
            PF_StatsManager.StatKey.SCORE,
            score,
            -1);

        bool isHighscore = false;
        if (PF_StatsManager.UpdateHighScore(
            PF_GameplayManager.Players[0],
            GameManager.SelectedMode.ToUpper(),
            score))
        {
            Debug.Log("New High Score: " + score);
            isHighscore = true;
        }

        // The high-score result is displayed here at wrapup, not in EndGame.
        scoreDisplay.ShowHighScore(score, isHighscore);
        scoreDisplay.HideScore();
        PF_GameplayManager.WrapupGame();

        // Fades the remaining targets and then destroys every wave. WaveCrashed also ignores
        // crashes outside PLAYING.
        for (int i = 0; i < activeWaves.Count; i++)
            activeWaves[i].FadeWave();
        PF_GameplayManager.instance.DestroyAllWaves(true);
    }

    public override void EndGame()
    {
        PF_GameplayManager.EndGame();
        PF_GameplayManager.Teams[0].ExitDangerZone();
        PF_UI.ShowEndGame(
            "GAME OVER",
            Color.white,
            displayedGameStats,
            displayedPlayerStats,
            true);
    }

    public override void SetPause(bool pause)
    {
        PF_UI.ShowPause(pause);
    }

    #endregion OVERRIDE_METHODS

    #region WAVE_SPAWNING

    private void SpawnSetOfWaves()
    {
        // Spawns one wave per targetLevel, so at level 3 each set fires three targets.
        for (int i = 0; i < targetLevel; i++)
            activeWaves.Add(SpawnTargetWave());
        targetTimer = targetSpawnDelay;
    }

    private PF_TargetWave SpawnTargetWave()
    {
        // Find an open cell
        List<PF_Cell> potentials = PF_Playfield.GetCellsForSide(PF_Character.Side.RIGHT);
        // Walks backwards so RemoveAt does not shift unvisited entries; cells with a barrier are
        // excluded.
        for (int i = potentials.Count - 1; i >= 0; i--)
            if (potentials[i].curBarrier != null)
                potentials.RemoveAt(i);
        
        // Integer Random.Range excludes its upper bound, so any remaining cell can be picked;
        // waves in one set may share a cell.
        PF_Cell target = potentials[UnityEngine.Random.Range(0, potentials.Count)];

        var prefab = randomTarget.GetRandomObject();
        GameObject waveObject = Factory.Instantiate(prefab);

        PF_TargetWave wave = waveObject.GetComponent<PF_TargetWave>();
        // Fired as the environment character, which is how WaveCrashed tells targets from the
        // player's own waves.
        wave.FireWave(environmentCharacter, target, targetLifetime);

        return wave; 
    }

    private void CharacterMovementCallback()
    {
        
    }
    #endregion

    
    #region TARGET_MECHANICS
    /// <summary>
    /// Gives at most one level per call, and only when progress passes strictly above 1. 0.8 + 0.5
    /// = 1.3 gives a level and leaves 0.3, while reaching exactly 1.0 does not.
    /// </summary>
    private void GainLevelProgress(float progress)
    {
        levelProgress += progress;
        if (levelProgress > 1f)
        {
            levelProgress -= 1f;
            curLevel++;
            PF_UI.UpdateLevelLabel(CurLevel);
        }
        PF_UI.UpdateLevelFill(levelProgress);
    }

    private void GainTime(float amount)
    {
        gameTimer += amount;
        PF_UI.UpdateTime(gameTimer, false, true);
    }

    private void TargetLevelUp()
    {
        targetLevel++;
    }

    private void GainMulti(float multi)
    {
        multiplier += multi;
        multiDisplay.SetMulti(multiplier, true);
    }

    private void AddPoints(float value, string message = "")
    {
        // Applies the multiplier, then truncates: 25 points at 1.5 gives 37.
        int pointsToAdd = (int)(value * multiplier);
        score += pointsToAdd;
        scoreDisplay.AddScorePopup(message, pointsToAdd);
    }
    #endregion

    #region CALLBACK_METHODS

    public override void WaveCrashed(PF_Wave w)
    {
        if (PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING)
            return;

        // Environment-owned waves are cast to PF_TargetWave, so every wave that character fires is
        // expected to be one.
        if (w.Owner == environmentCharacter)
        {
            PF_TargetWave wave = (PF_TargetWave)w;
            switch (wave.type)
            {
                case PF_TargetWave.TargetType.LEVEL:
                    TargetLevelUp();
                    break;
                case PF_TargetWave.TargetType.MULTI:
                    GainMulti(wave.value);
                    break;
                case PF_TargetWave.TargetType.POINTS:
                    AddPoints(wave.value);
                    break;
                case PF_TargetWave.TargetType.TIME:
                    GainTime(wave.value);
                    break;
            }

            // Removed so wrapup does not fade it again; each scored target adds one to
            // HITS_SCORED.
            activeWaves.Remove(wave);
            PF_StatsManager.LogStatAdditive(
                PF_StatsManager.StatKey.HITS_SCORED,
                1,
                -1);
        }
    }
    #endregion CALLBACK_METHODS

    protected override void BuildUI()
    {
        base.BuildUI();
        // CreateGame uses both displays right after BuildUI, so these lookups must come first.
        scoreDisplay = GameObject.FindObjectOfType<PF_ScoreDisplay>();
        multiDisplay = GameObject.FindObjectOfType<PF_MultiDisplay>();
    }
}
