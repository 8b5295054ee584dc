/*
 * Runs a single-player endurance match in which the human on the left holds out against an
 * environment character on the right, whose moves come from a timed loop. CreateGame sets up both
 * characters and hooks the player's attack callbacks and the playfield-updated callback.
 * PrepareRound lays out the board and starts the pregame countdown. Update then drives speed
 * levels, timed points, the swap/attack cycle, crash-score windows and speed bursts each frame.
 * Group data rebuilt by PlayfieldUpdatedCallback feeds DoSwap and GetAttackGroup, and DoAttack
 * strikes from the group GetAttackGroup chose; losing enough line ends the match through
 * WrapupGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PF_GameModeSurvival : PF_GameMode
{
    /// <summary>
    /// Chooses the move the environment character makes when actionTimer runs out. SWAP is the enum
    /// default, so nextAction starts as SWAP and the first action is a swap, which sets attackGroup
    /// before any attack reads it.
    /// </summary>
    public enum ActionType { SWAP, ATTACK, }

    /// <summary>
    /// The computer-driven opponent, placed in player slot 1 on the right; its side decides which
    /// cells are valued and grouped.
    /// </summary>
    public PF_Character environmentCharacter;
    public float startingActionDelay = 3.0f;
    public float attackDelay = 1.5f;
    public float maxSwapDelay = 1.75f;
    public float minSwapDelay = 1.25f;
    /// <summary>
    /// Connected same-colour cell groups on the environment side, one inner list per group; rebuilt
    /// wholesale by PlayfieldUpdatedCallback and read by DoSwap and GetLargestGroup.
    /// </summary>
    private List<List<PF_Cell>> currentCellGroups = new List<List<PF_Cell>>();
    /// <summary>
    /// Seconds of play per speed level; also the divisor for the level fill bar.
    /// </summary>
    public float timePerSpeedLevel = 20f;
    public float startDelay = 3f;
    /// <summary>
    /// Adds to the speed multiplier per level, giving 1 + speedModPerLevel * curLevel; with 0.05 at
    /// level 10 that is 1.5.
    /// </summary>
    public float speedModPerLevel = 0.05f;

    public float actionDelayPerLevel = 0.05f;    // Interpolation is curLevel * actionDelayPerLevel + 1
    public int maxLevel = 10;

    /// <summary>
    /// How many spaces the line may lose from startingLinePos before the match ends; see
    /// CharacterHit.
    /// </summary>
    public int hitsToWin = 3;

    [Header("Scoring Values")]
    public int pointsPerBlock = 10;
    public int pointsPerSecond = 100;
    public int pointsPerWaveCrashed = 100;
    public int pointsPerSpecial = 500;
    /// <summary>
    /// AddPoints applies this to every award while team 0 is in the danger zone.
    /// </summary>
    public float dangerZoneMulti = 1.5f;
    /// <summary>
    /// Seconds between pointsPerSecond awards, so pointsPerSecond is paid once per interval rather
    /// than once per second.
    /// </summary>
    public float timePointInterval = 2f;

    [Header("Burst Values")]
    public float minBurstDelay = 20f;
    public float maxBurstDelay = 30f;
    public float minBurstDuration = 5f;
    public float maxBurstDuration = 8f;
    /// <summary>
    /// Multiplies the action timer drain during a burst. Update tells a burst from a rest only by
    /// this multiplier being above 1, so it must exceed 1 for the two phases to alternate.
    /// </summary>
    public float burstSpeedMultiplier = 2f;
    private float currentBurstMultiplier = 1f;


    public float crashDelay = 0.4f;     // Time to wait after the last wave hits for the message to post

    #region PRIVATE MEMBERS
    /// <summary>
    /// Seconds until the next environment action. It is drained faster by the level and burst
    /// multipliers and topped up by DELAY_AFTER_HIT after each hit taken.
    /// </summary>
    private float actionTimer;
    private float currentBoardValue;
    private float maxBoardValue;
    /// <summary>
    /// Per-colour block tallies indexed by blockColor, sized in Awake for eight colours; scratch
    /// space for CalculateMaximumValue.
    /// </summary>
    private int[] blockCounts;
    /// <summary>
    /// Per-colour count of groups, rebuilt in PlayfieldUpdatedCallback.
    /// </summary>
    private int[] blockGroupCounts;
    /// <summary>
    /// Elapsed play time logged as GAME_DURATION; unlike gameTimer it starts from zero.
    /// </summary>
    private float statTimer;
    /// <summary>
    /// Counts the pregame countdown down, then during play counts elapsed time up from wherever the
    /// countdown stopped (zero or just below).
    /// </summary>
    private float gameTimer;
    private float levelTimer;
    private float pointTimer;
    private float burstTimer;
    private float crashTimer;
    private PF_ScoreDisplay scoreDisplay;
    private List<PF_Cell> attackGroup;
    /// <summary>
    /// Crashes gathered since the last payout; Update pays them out together once crashTimer
    /// expires.
    /// </summary>
    private int wavesCrashedInWindow;
    private int score;
    /// <summary>
    /// Half the grid width, taken in Start; game over and danger are both measured from it.
    /// </summary>
    private int startingLinePos;
    private bool isHighscore;
    /// <summary>
    /// Seconds added to actionTimer whenever the human's team accepts a hit.
    /// </summary>
    private const float DELAY_AFTER_HIT = 2f;
    private ActionType nextAction;
    #endregion PRIVATE MEMBERS

    private PF_StatsManager.StatKey[] displayedPlayerStats = new PF_StatsManager.StatKey[]
    {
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
        PF_StatsManager.StatKey.TIME_IN_DANGERZONE,
    };

    private PF_StatsManager.StatKey[] displayedGameStats = new PF_StatsManager.StatKey[]
    {
        PF_StatsManager.StatKey.GAME_DURATION,
        PF_StatsManager.StatKey.WAVES_CRASHED,
        PF_StatsManager.StatKey.SCORE,
    };

    #region UNITY_METHODS
    private void Awake()
    {
        blockCounts = new int[8];
        blockGroupCounts = new int[8];
        // Set here so the first swap waits startingActionDelay seconds of scaled time once play
        // starts, since Update drains this timer only while PLAYING.
        actionTimer = startingActionDelay;
    }

    void Start()
    {
        startingLinePos = PF_GameplayManager.Playfield.grid.width / 2;
        environmentCharacter.SetSide(PF_Character.Side.RIGHT);
        PF_UI.UpdateTime(0f, false, false);
    }

    void Update()
    {
        switch (PF_GameplayManager.State)
        {
            case PF_GameplayManager.GameState.PREGAME:
                // Drains the startDelay set in PrepareRound; the UI shows the count, and play is
                // requested once it reaches zero.
                gameTimer -= Time.deltaTime;
                PF_UI.UpdateCountdown(gameTimer);
                if (gameTimer <= 0f)
                    PF_GameplayManager.StartGame();
                break;
            case PF_GameplayManager.GameState.PLAYING:
                // Passed as a negative change because UpdateSpeedLevel adds its argument to
                // levelTimer.
                UpdateSpeedLevel(-Time.deltaTime);
                statTimer += Time.deltaTime;
                gameTimer += Time.deltaTime;
                pointTimer -= Time.deltaTime;

                if (pointTimer <= 0f)
                {
                    // Adding the interval instead of resetting keeps the frame overshoot, so
                    // awards stay on a fixed rhythm over a long match.
                    pointTimer += timePointInterval;
                    AddPoints(pointsPerSecond, "TIME");
                }
                // Both multipliers scale the drain: before a swap at level 4 with
                // actionDelayPerLevel 0.05 and a burst active, each real second removes 1.2 * 2 =
                // 2.4 seconds.
                actionTimer -= (Time.deltaTime *
                    GetCurrentActionDelayMultiplier() *
                    currentBurstMultiplier);

                if (actionTimer <= 0f)
                {
                    switch (nextAction)
                    {
                        case ActionType.ATTACK:
                            DoAttack();
                            break;
                        case ActionType.SWAP:
                            DoSwap();
                            break;
                    }
                }

                crashTimer -= Time.deltaTime;
                // Pays out only once crashDelay passes with no new crash. Three crashes each
                // within 0.4 s of the last give one "CRASH X3" popup worth 300 points.
                if (crashTimer <= 0f && wavesCrashedInWindow > 0)
                {
                    AddPoints(
                        wavesCrashedInWindow * pointsPerWaveCrashed,
                        "CRASH X" + wavesCrashedInWindow);
                    wavesCrashedInWindow = 0;
                }
               
                // Manage the burst
                if (currentBurstMultiplier > 1f)
                    burstTimer -= Time.deltaTime;
                else
                    burstTimer -= Time.deltaTime * (1f + curLevel * speedModPerLevel);

                // The countdown above runs in real time during a burst, but faster between bursts
                // at higher levels (1.5x at level 10 with 0.05). On expiry, a rest turns into a 5
                // to 8 s burst at burstSpeedMultiplier, and a burst turns back into a 20 to 30 s
                // rest. The timer is overwritten, so overshoot is dropped.
                if (burstTimer <= 0)
                {
                    if (currentBurstMultiplier <= 1f)
                    {
                        burstTimer = Random.Range(minBurstDuration, maxBurstDuration);
                        currentBurstMultiplier = burstSpeedMultiplier;
                    }
                    else
                    {
                        ResetBurstTimer();
                        currentBurstMultiplier = 1f;
                    }
                }
                PF_UI.UpdateTime(gameTimer, false, false);

                break;
        }

    }
    #endregion UNITY_METHODS

    private float GetCurrentActionDelayMultiplier()
    {
        // Only the wait before a swap scales with level, while the attack wind-up stays fixed;
        // level 4 at 0.05 gives 1.2.
        return(nextAction == ActionType.ATTACK) ? 1f : 1f + (curLevel * actionDelayPerLevel);
    }

    private void AddPoints(int value, string message = "")
    {
        float multi = 1f;
        if (PF_GameplayManager.Teams[0].InDanger)
            multi = dangerZoneMulti;

        // The award is truncated to an int after the multiplier, so 25 points in danger at 1.5
        // becomes 37.
        int pointsToAdd = (int)(value * multi);
        score += (int)(value * multi);
        scoreDisplay.AddScorePopup(message, pointsToAdd);
    }

    public override void WaveCrashed(PF_Wave w)
    {
        // Only waves not owned by the player feed the crash-score window. The WAVES_CRASHED stat
        // counts every wave, logged under slot -1, the slot also used for SCORE and GAME_DURATION.
        if (w.Owner != PF_GameplayManager.Players[0])
            WaveWasCrashed();
        PF_StatsManager.LogStatAdditive(
            PF_StatsManager.StatKey.WAVES_CRASHED,
            1, 
            -1);
    }

    public override void WaveParried(PF_Wave w)
    {
        base.WaveParried(w);
        // Parries of environment waves score like crashes; the stat goes to the wave owner's team
        // slot.
        if (w.Owner != PF_GameplayManager.Players[0])
            WaveWasCrashed();
        PF_StatsManager.LogStatAdditive(
            PF_StatsManager.StatKey.WAVES_PARRIED, 
            1,
            w.Owner.TeamSlot);
    }

    private void ResetBurstTimer()
    {
        burstTimer = Random.Range(minBurstDelay, maxBurstDelay);
    }

    private void WaveWasCrashed()
    {
        // Counts crashes in the current grouping window, which each crash restarts.
        wavesCrashedInWindow++;
        crashTimer = crashDelay;
    }

    public override void CreateGame()
    {
        // Register for callbacks
        PF_GameplayManager.Playfield.PlayfieldUpdatedDelegate += PlayfieldUpdatedCallback;

        // Prepare the Global Environment
        PF_EnvironmentManager.instance.SetupEnvironment();

        // Starts at zero and is raised only when a controller assignment exists. With no
        // assignment, PrepareRound shows the attract-mode UI.
        PF_GameplayManager.instance.NumHumanPlayers = 0;
        PF_GameplayManager.SetTeamSize(1);
        // Two slots: 0 for the selected character and 1 for environmentCharacter.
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
        // BuildUI must run before the scoreDisplay calls below, because that is where scoreDisplay
        // is found.
        BuildUI();

        scoreDisplay.SetScore(0);
        scoreDisplay.multiDisplayGroup.SetActive(false);

        PF_UI.ShowRoundMarkers(0);

        environmentCharacter.IsHuman = false;
        environmentCharacter.PlayerSlot = 1;
        environmentCharacter.ControllerNumber = -1;
        environmentCharacter.MovementEnabled = false;

        // These lambdas route each player attack and each special attack into the score.
        PF_GameplayManager.Players[0].AttackWithBlocksDelegate +=
            (PF_Block[] blocks) => PlayerAttackCallback(blocks);
        PF_GameplayManager.Players[0].SpecialAttackDelegate +=
            (PF_Block[] blocks) => SpecialAttackCallback(blocks);

        PF_StatsManager.instance.Setup(PF_GameplayManager.Players);
    }

    public override void PrepareRound()
    {
        PF_Playfield.Setup(playfieldWidth, playfieldHeight);
        PF_EnvironmentManager.instance.SetLinePosition(PF_GameplayManager.Playfield.Width / 2, false);
        // Reuses gameTimer as the pregame countdown that Update drains in PREGAME.
        gameTimer = startDelay;
        PF_UI.UpdateLevelFill(0f);
        PF_UI.UpdateLevelLabel(0);
        PF_UI.instance.playerHuds[0].hypeLabel.text =
            PF_GameplayManager.Players[0].GetHypeText();
        PF_UI.instance.attractModeUI.SetActive(PF_GameplayManager.instance.NumHumanPlayers == 0);
        PF_UI.instance.playerHuds[0].ShowRoundMarkers(0);
        PF_UI.instance.playerHuds[1].gameObject.SetActive(false);
        PF_UI.IntroCameraMotion();
        levelTimer = timePerSpeedLevel;
        // Applies the current level's speed, using the same formula as GetSpeedMultiplier.
        PF_GameplayManager.SetAllSpeedLevels(1f + (speedModPerLevel * curLevel));

        PF_StatsManager.instance.PrepareRound();
    }

    public override void StartGame()
    {
        PF_GameplayManager.Players[0].enabled = true;
        // Timed points start one full interval after play begins, and the first burst waits 20 to
        // 30 s.
        pointTimer = timePointInterval;
        ResetBurstTimer();
    }

    public override void WrapupGame()
    {
        PF_StatsManager.LogStatAdditive(
            PF_StatsManager.StatKey.GAME_DURATION,
            statTimer,
            -1);
        PF_StatsManager.LogStatAdditive(
            PF_StatsManager.StatKey.TIME_IN_DANGERZONE,
            PF_GameplayManager.Teams[0].DangerTime, 
            0);
        PF_StatsManager.LogStat(
            PF_StatsManager.StatKey.SCORE,
            score,
            -1);
        isHighscore = false;
        // UpdateHighScore is keyed by the player and the upper-cased mode name. The result is kept
        // in a field because EndGame displays it later.
        if (PF_StatsManager.UpdateHighScore(
            PF_GameplayManager.Players[0],
            GameManager.SelectedMode.ToUpper(),
            score))
        {
            Debug.Log("New High Score: " + score);
            isHighscore = true;
        }

        scoreDisplay.HideScore();
        PF_GameplayManager.WrapupGame();
    }

    public override void EndGame()
    {
        PF_GameplayManager.EndGame();
        PF_GameplayManager.Teams[0].ExitDangerZone();
        // Reads isHighscore as set by WrapupGame, so WrapupGame has to run before this.
        scoreDisplay.ShowHighScore(score, isHighscore);
        PF_UI.ShowEndGame(
            "GAME OVER",
            Color.white,
            displayedGameStats,
            displayedPlayerStats, 
            true);

        // Hide the scoredisplay
        StartCoroutine(HideScore());

        // GetXPReward reads the score stat logged in WrapupGame; the XP is saved and shown on the XP screen.
        int xp = GetXPReward();
        PF_UnlockManager.AwardXP(xp);
    }

    private IEnumerator HideScore()
    {
        // Keeps the final score on screen for five seconds before hiding it.
        yield return new WaitForSeconds(5.0f);
        scoreDisplay.gameObject.SetActive(false);
    }

    public override void SetPause(bool pause)
    {
        Debug.Log("Show Pause Menu: " + pause);
        PF_UI.ShowPause(pause);
    }

    #region PRIVATE_METHODS
    private void PlayerAttackCallback(PF_Block[] blocks)
    {
        int size = blocks.Length;
        // Points grow with the square of the blocks sent: 4 blocks at 10 each gives 16 * 10 = 160,
        // or 240 in danger.
        int value = (size * size) * pointsPerBlock;
        AddPoints(value, "ATTACK X" + size);
    }

    protected override void BuildUI()
    {
        base.BuildUI();
        scoreDisplay = GameObject.FindObjectOfType<PF_ScoreDisplay>();
    }

    public override float GetSpeedMultiplier()
    {
        return 1f + (speedModPerLevel * curLevel);
    }

    private void UpdateSpeedLevel(float change)
    {
        // At maxLevel this branch still runs, but the inner check blocks further level-ups.
        if (curLevel < (maxLevel + 1))
        {
            levelTimer += change;

            if (levelTimer <= 0f)
            {
                // Increment the SpeedLevel, but only if it's not maxed out
                if (curLevel < maxLevel)
                {
                    curLevel++;
                    if (curLevel < maxLevel)
                    {
                        // Below max, the next period is added so leftover time carries over. At
                        // max, the timer is reset and the bar is pinned full.
                        levelTimer += timePerSpeedLevel;
                        PF_UI.instance.levelObject.GetComponent<Animation>().Play(
                            "TimerLevelUp");
                    }
                    else
                    {
                        levelTimer = timePerSpeedLevel;
                        PF_UI.UpdateLevelFill(1f);
                        PF_UI.instance.levelObject.GetComponent<Animation>().Play(
                            "TimerLevelUp");
                    }

                    PF_UI.UpdateLevelLabel(curLevel);
                    PF_GameplayManager.SetAllSpeedLevels(1f + (speedModPerLevel * curLevel));
                    AudioManager.PlayOneShot2D(PF_SoundBank.instance.soundLevelUp, true);
                }
            }
        }

        // The fill is the used fraction of the current period: 5 s left of 20 gives 0.75. At max
        // level the bar keeps the value set above.
        if (curLevel < maxLevel)
            PF_UI.UpdateLevelFill(1f - (levelTimer / timePerSpeedLevel));
    }

    /// <summary>
    /// Scores each connected group once, skipping cells without a valid block or with a barrier. A
    /// group of size n adds n * valueExponent^(n-1), so three cells give 3 * 1.25^2 = 4.6875. The
    /// list is copied, so removing a scored group's cells leaves the caller's list intact.
    /// </summary>
    private float CalculateTotalBoardValue(List<PF_Cell> cellsList, float valueExponent = 1.25f)
    {
        float total = 0f;
        List<PF_Cell> cells = new List<PF_Cell>(cellsList);
        while (cells.Count > 0)
        {
            if (cells[0].IsBlockValid() && cells[0].CurBarrier == null)
            {
                List<PF_Block> blocks = cells[0].block.GetBlockGroup();
                total += (cells[0].block.GroupSize * Mathf.Pow(valueExponent, cells[0].block.GroupSize - 1));
                for (int i = 0; i < blocks.Count; i++)
                    cells.Remove(blocks[i].cell);
            }
            else
            {
                cells.RemoveAt(0);
            }
        }

        return total;
    }

    /// <summary>
    /// Computes the value the environment side would have if each colour formed one group. Each
    /// colour's barrier-free block count n adds n * valueExponent^(n-1): four red blocks give 4 *
    /// 1.25^3 = 7.8125, and absent colours add 0.
    /// </summary>
    private float CalculateMaximumValue(float valueExponent = 1.25f)
    {
        float total = 0f;

        for (int i = 0; i < blockCounts.Length; i++)
            blockCounts[i] = 0;

        List<PF_Cell> cells = PF_Playfield.GetCellsForSide(environmentCharacter.MySide);
        for (int i = 0; i < cells.Count; i++)
            if (cells[i].IsBlockValid() && cells[i].CurBarrier == null)
                blockCounts[(int)(cells[i].block.blockColor)]++;

        for (int i = 0; i < blockCounts.Length; i++)
            total += (blockCounts[i] * Mathf.Pow(valueExponent, blockCounts[i] - 1));

        return total;
    }

    /// <summary>
    /// Runs on playfield updates and directly after each swap. Unlike the value calculations, it
    /// groups barrier cells too. Each group's cells are removed from the working list as they are
    /// collected, so each group is recorded once.
    /// </summary>
    private void PlayfieldUpdatedCallback()
    {
        List<PF_Cell> cells = new List<PF_Cell>(
            PF_Playfield.GetCellsForSide(environmentCharacter.MySide));
        currentBoardValue = CalculateTotalBoardValue(cells);
        maxBoardValue = CalculateMaximumValue();

        currentCellGroups.Clear();

        // Reset the block counts and block groups
        for (int i = 0; i < blockGroupCounts.Length; i++)
            blockGroupCounts[i] = 0;

        
        while (cells.Count > 0)
        {
            if (cells[0].IsBlockValid())
            {
                List<PF_Block> blocks = cells[0].block.GetBlockGroup();

                List<PF_Cell> blocksList = new List<PF_Cell>();
                for (int i = 0; i < blocks.Count; i++)
                {
                    blocksList.Add(blocks[i].cell);
                    cells.Remove(blocks[i].cell);
                }

                // Counts the group under the colour of its first block.
                blockGroupCounts[(int)blocks[0].blockColor]++;

                currentCellGroups.Add(blocksList);
            }
            else
            {
                cells.Remove(cells[0]);
            }
        }
    }

    public void DoSwap()
    {
        environmentCharacter.curState = PF_Character.State.STANDING;

        // Find our biggest group
        List<PF_Cell> groupA = GetLargestGroup();
        PF_Cell[] swap = new PF_Cell[2];

        // Find the other group of the same color
        List<PF_Cell> groupB = groupA;
        // Replaces groupB with any strictly smaller same-colour group other than the current one,
        // so it ends at the smallest. With red groups of 5, 3 and 1 and groupA the 5, groupB
        // becomes the 1; with no other red group it stays groupA.
        for (int i = 0; i < currentCellGroups.Count; i++)
            if (currentCellGroups[i][0].block.ColorEquals(groupA[0].block.blockColor) &&
                currentCellGroups[i].Count < groupB.Count &&
                currentCellGroups[i][0] != groupB[0])
                groupB = currentCellGroups[i];

        // Choose a random cell from the smaller group
        swap[0] = groupB[Random.Range(0, groupB.Count)];

        // Choose a random cell adjacent to the other group, that is NOT
        // connected to and of the same color as the smaller group
        List<PF_Cell> potentials = PF_Playfield.GetCellsAdjacentToGroup(groupA);
        swap[1] = potentials[Random.Range(0, potentials.Count)];
        
        // Swap these blocks
        PF_Playfield.SwapBlocks(swap[0], swap[1]);
        AudioManager.PlayOneShot(
            PF_SoundBank.instance.blockSwap,
            true,
            transform.position,
            true);

        // Rebuilds the groups before GetAttackGroup, so the attack group reflects the board after
        // the swap.
        PlayfieldUpdatedCallback();
        nextAction = ActionType.ATTACK;
        // The attack follows after a fixed attackDelay, which GetCurrentActionDelayMultiplier does
        // not scale by level.
        actionTimer = attackDelay;
        GetAttackGroup();
    }

    private List<PF_Cell> GetLargestGroup()
    {
        List<PF_Cell> largest = new List<PF_Cell>();
        // The strict comparison keeps the first of equal-sized groups; the method returns an empty
        // list when there are no groups.
        for (int i = 0; i < currentCellGroups.Count; i++)
            if (currentCellGroups[i].Count > largest.Count)
                largest = currentCellGroups[i];
        return largest;
    }

    public void GetAttackGroup()
    {
        attackGroup = GetLargestGroup();
        // Outlines the chosen group's valid blocks, then signals a playfield update.
        for (int i = 0; i < attackGroup.Count; i++)
            if (attackGroup[i].IsBlockValid())
                attackGroup[i].block.OutlineOverride = true;
        PF_Playfield.PlayfieldUpdated();
    }

    public void DoAttack()
    {
        environmentCharacter.curState = PF_Character.State.ATTACKING;
        // Strikes from the first cell of the group picked after the previous swap.
        environmentCharacter.SetCell(attackGroup[0]);
        environmentCharacter.Attack();
        nextAction = ActionType.SWAP;
        actionTimer = GetSwapDelay();
    }

    public override bool CharacterHit(
        PF_Character target, PF_Character attacker)
    {

        // The line moves, danger changes and the delay applies only when the team accepts the hit.
        bool takeHit = target.Team.TakeHit(target);
        if (takeHit)
        {
            // Moves the line by the target's side index times the attacker's spaces per hit.
            PF_GameplayManager.Playfield.ShiftLine((int)target.MySide * attacker.SpacesPerHit);
            PF_UI.TakeHitEffect(target.PlayerSlot);

            // Handle Game Over
            if (PF_GameplayManager.Playfield.LinePosition <= (startingLinePos - hitsToWin))
            {
                GameOver();
            }
            else
            {
                // Danger begins exactly one space short of the loss position and is only entered
                // when the line lands there; a hit that moves the line back away leaves it.
                if (PF_GameplayManager.Playfield.LinePosition == (startingLinePos - hitsToWin + 1))
                {
                    PF_GameplayManager.Teams[0].EnterDangerZone();
                    PF_UI.EnableWarning(0, true);
                    scoreDisplay.ShowMulti(2, "DANGER");
                }
                else if (PF_GameplayManager.Teams[0].InDanger)
                {
                    // The time spent in danger is logged before ExitDangerZone clears it.
                    PF_StatsManager.LogStatAdditive(
                        PF_StatsManager.StatKey.TIME_IN_DANGERZONE,
                        PF_GameplayManager.Teams[0].DangerTime,
                        0);
                    PF_GameplayManager.Teams[0].ExitDangerZone();
                    PF_UI.EnableWarning(0, false);
                    scoreDisplay.multiDisplayGroup.SetActive(false);
                }

                PF_EnvironmentManager.instance.SetLinePosition(
                    PF_GameplayManager.instance.playfield.LinePosition,
                    true);
            }

            // Give the player a moment to breathe
            actionTimer += DELAY_AFTER_HIT;

        }
        return takeHit;
    }

    private void GameOver()
    {
        // Moves the environment line to 0 before wrapping up the match.
        PF_EnvironmentManager.instance.SetLinePosition(0, true);
        WrapupGame();
    }

    private float GetSwapDelay()
    {
        // Picks a float delay between the two bounds, either bound included.
        return Random.Range(minSwapDelay, maxSwapDelay);
    }

    private void SpecialAttackCallback(PF_Block[] blocks)
    {
        AddPoints(pointsPerSpecial, "SPECIAL ATTACK");
    }

    public override int GetXPReward()
    {
        // Divides the logged score by 50 with integer division, so 1234 gives 24 XP.
        return PF_StatsManager.GetStat<int>(PF_StatsManager.StatKey.SCORE, -1) / 50;
    }

    #endregion PRIVATE_METHODS
}
