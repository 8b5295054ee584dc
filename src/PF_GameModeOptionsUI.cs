/*
 * Drives an options screen where players step game-mode settings left and right with a horizontal
 * axis, then hands them to GameManager on exit. Each setting lives in optionValues at its
 * MenuOptions position, either as its value or, for time and board width, as an index into a
 * lookup table; the invert toggle sits in its own bool. Start wires one change handler per row in
 * enum order, and ReceiveInput calls the handler for the selected row. Each handler clamps through
 * OptionChanged, then refreshes the rows whose limits depend on it, such as hits to win, board
 * width and handicaps. Every change also rebuilds a mode name from speed, hit, board and invert
 * words.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;
using System;
using TMPro;

public class PF_GameModeOptionsUI : MenuBase
{
    /// <summary>
    /// Set in Awake to the most recently woken instance, giving other code static access.
    /// </summary>
    public static PF_GameModeOptionsUI instance;
    [TextArea]
    public string[] optionDescriptions;

    /// <summary>
    /// Values up to BOARD_HEIGHT index optionValues, and values up to INVERT index
    /// optionValueDisplay and OptionChange, so this order must match the handler order in Start;
    /// RESET has no handler and acts only on submit.
    /// </summary>
    public enum MenuOptions
    {
        POINTS_TO_WIN,
        TIME,
        STARTING_SPEED,
        MAX_SPEED,
        PLAYER_1_HANDICAP,
        PLAYER_2_HANDICAP,
        HITS_TO_WIN,
        BOARD_WIDTH,
        BOARD_HEIGHT,
        INVERT,
        RESET
    }

    private int[] gameSettings = { 2, 120, 0, 10, 0, 0, 3, 12, 6 };
    /// <summary>
    /// Copied into optionValues by Reset. Time and board width are indices, so the defaults of 2
    /// and 1 mean 120 seconds and a width of 12; the height entry is overwritten in Enter.
    /// </summary>
    private int[] defaultSettings = { 2, 2, 0, 10, 0, 0, 3, 1, 6 };

    private int maxPointsToWin = 5;

    private int[] timeOptions = { 60, 90, 120, 180, 240, 300 };

    /// <summary>
    /// Upper limit for MaxSpeed in the options.
    /// </summary>
    public int absoluteMaxSpeed = 20;

    private int[] boardWidthValues = { 10, 12, 14 };
    /// <summary>
    /// Stepping through widths is bounded by the boardWidthValues indices; BOARD_WIDTH_MIN serves
    /// as the floor in UpdateBoardWidthLimit.
    /// </summary>
    private const int BOARD_WIDTH_MAX = 14;
    private const int BOARD_WIDTH_MIN = 10;
    /// <summary>
    /// Height is stored as the real value and stepped between these bounds; GetBoardDescription
    /// buckets it as 5, 6, 7 or 8.
    /// </summary>
    private const int BOARD_HEIGHT_MAX = 8;
    private const int BOARD_HEIGHT_MIN = 5;
    /// <summary>
    /// Smallest real width the current HitsToWin allows, computed in UpdateBoardWidthLimit; it
    /// decides whether the board width left arrow shows.
    /// </summary>
    private int currentBoardWidthMin;

    /// <summary>
    /// Working copy that every property below reads and writes; it starts equal to the defaults, so
    /// Enter's first UpdateHitsToWinLimit has valid indices.
    /// </summary>
    private int[] optionValues = { 2, 2, 0, 10, 0, 0, 3, 1, 6 };

    /// <summary>
    /// Counts down each frame in Update; a change is applied only once it reaches zero and then
    /// resets it to optionChangeDelay, so holding the stick repeats a step every half second.
    /// </summary>
    private float optionChangeTimer;
    private float optionChangeDelay = 0.5f;

    public delegate void OptionChangeDelegate(float axisValue);
    /// <summary>
    /// One handler per row, in MenuOptions order, filled in Start.
    /// </summary>
    private OptionChangeDelegate[] OptionChange;

    [Header("Scene References")]
    public PF_GameOptionsIndicator[] optionValueDisplay;
    public TextMeshProUGUI modeNameText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI[] handicapLabels;

    /// <summary>
    /// Makes Enter run Reset only on the first visit, so later visits keep the previous choices.
    /// </summary>
    private bool initialSetup;
    private MenuBase returnMenu;

    public int PointsToWin
    {
        get { return optionValues[(int)MenuOptions.POINTS_TO_WIN]; }
        set { optionValues[(int)MenuOptions.POINTS_TO_WIN] = value; }
    }

    /// <summary>
    /// Holds an index into timeOptions, not seconds; ApplySettings converts it.
    /// </summary>
    public int TimeLimit
    {
        get { return optionValues[(int)MenuOptions.TIME]; }
        set { optionValues[(int)MenuOptions.TIME] = value; }
    }

    public int StartingSpeed
    {
        get { return optionValues[(int)MenuOptions.STARTING_SPEED]; }
        set { optionValues[(int)MenuOptions.STARTING_SPEED] = value; }
    }

    public int MaxSpeed
    {
        get { return optionValues[(int)MenuOptions.MAX_SPEED]; }
        set { optionValues[(int)MenuOptions.MAX_SPEED] = value; }
    }

    public int Player1Handicap
    {
        get { return optionValues[(int)MenuOptions.PLAYER_1_HANDICAP]; }
        set { optionValues[(int)MenuOptions.PLAYER_1_HANDICAP] = value; }
    }

    public int Player2Handicap
    {
        get { return optionValues[(int)MenuOptions.PLAYER_2_HANDICAP]; }
        set { optionValues[(int)MenuOptions.PLAYER_2_HANDICAP] = value; }
    }

    public int HitsToWin
    {
        get { return optionValues[(int)MenuOptions.HITS_TO_WIN]; }
        set { optionValues[(int)MenuOptions.HITS_TO_WIN] = value; }
    }

    /// <summary>
    /// Holds an index into boardWidthValues, so 1 means a width of 12.
    /// </summary>
    public int BoardWidth
    {
        get { return optionValues[(int)MenuOptions.BOARD_WIDTH]; }
        set { optionValues[(int)MenuOptions.BOARD_WIDTH] = value; }
    }

    public int BoardHeight
    {
        get { return optionValues[(int)MenuOptions.BOARD_HEIGHT]; }
        set { optionValues[(int)MenuOptions.BOARD_HEIGHT] = value; }
    }

    /// <summary>
    /// Largest HitsToWin the current width allows, set by UpdateHitsToWinLimit.
    /// </summary>
    private int currentMaxHits;
    private bool inverted;
    /// <summary>
    /// Return back to the game mode menu when exited.
    /// </summary>
    public MenuBase ReturnMenu
    {
        get { return returnMenu; }
        set { returnMenu = value; }
    }

    void Awake()
    {
        instance = this;

        base.Awake();
    }

    void Start()
    {
        // Order must match MenuOptions, since ReceiveInput calls OptionChange[curSelection]; with
        // ten entries, the RESET row falls outside the array and is skipped there.
        OptionChange = new OptionChangeDelegate[]{ PointsChange,
                                                   TimeLimitChange,
                                                   StartSpeedChange,
                                                   MaxSpeedChange,
                                                   Player1HandicapChange,
                                                   Player2HandicapChange,
                                                   HitsToWinChange,
                                                   BoardWidthChange,
                                                   BoardHeightChange,
                                                   InvertChange};
    }

    // Update is called once per frame
    public new void Update()
    {
        base.Update();

        // Goes negative while idle; ReceiveInput only tests for zero or below.
        optionChangeTimer -= Time.deltaTime;
    }

    public override void Enter()
    {
        base.Enter();

        // Versus uses a board height of 6, doubles uses 7;
        defaultSettings[(int)MenuOptions.BOARD_HEIGHT] = ((GameManager.SelectedMode == "Doubles") ? 7 : 6);

        // Falls back to the shared sound bank clips when none are assigned.
        if (moveCursorSound == null)
        {
            moveCursorSound = PF_SoundBank.MenuCycle;
        }
        if (chooseSelectionSound == null)
        {
            chooseSelectionSound = PF_SoundBank.OptionConfirmed;
        }

        for (int i = 0; i < handicapLabels.Length; i++)
        {
            // Fills each label from the localized format string with the player number, 1 then 2.
            handicapLabels[i].text = string.Format(I2.Loc.LocalizationManager.GetTranslation("UI_PLAYER_HANDICAP"), (i + 1));
        }

        // Recomputed before the values are shown so the hits-to-win limit reflects the current
        // width.
        UpdateHitsToWinLimit();

        if (descriptionText != null)
            descriptionText.text = optionDescriptions[curSelection];

        if (!initialSetup)
        {
            // Runs after the height default is set above, so the first visit starts at the mode's
            // height.
            Reset();

            initialSetup = true;
        }

        UpdateModeName();
    }

    public override void ReceiveInput()
    {
        base.ReceiveInput();

        float axis = 0.0f;
        // Reads players in order and stops at the first with a nonzero axis, so either player can
        // steer. Submit and Back are checked for each player read before the break.
        foreach (Player player in players)
        {
            axis = player.GetAxis("Horizontal");
            if (player.GetButtonDown("Submit"))
            {
                OptionSelected();
            }

            if (player.GetButtonDown("Back"))
            {
                ExitPressed();
            }

            // This adds the ability to change options with either player
            // If it we were to switch to single player only, remove this
            if (axis != 0.0f)
            {
                break;
            }
        }


        // Below the dead zone the timer is cleared, so the next real push acts at once instead of
        // waiting out the delay.
        if (Mathf.Abs(axis) > DEAD_ZONE)
        {
            if (optionChangeTimer <= 0.0f && curSelection < OptionChange.Length)
            {
                OptionChange[curSelection](axis);
                optionChangeTimer = optionChangeDelay;
            }
        }
        else
        {
            optionChangeTimer = 0;
        }
    }

    public override void ChangeSelected(int s)
    {
        curSelection = s;

        // Moves the cursor only when the index falls within optionObjects; the description and
        // sound still update.
        if (cursor && optionObjects.Length > 0 && curSelection < optionObjects.Length && curSelection >= 0)
        {
            cursor.transform.localPosition = optionObjects[curSelection].transform.localPosition;
        }

        if (descriptionText != null)
            descriptionText.text = optionDescriptions[curSelection];

        AudioManager.PlayOneShot2D(moveCursorSound, true);
    }

    public override void OptionSelected(int option)
    {
        // Submit acts only on the RESET row; other rows change through the axis.
        if (curSelection == (int)MenuOptions.RESET)
        {
            Reset();
        }
    }

    /// <summary>
    /// Steps one option by one unit in the direction of axis, within min and max. When values is
    /// given, min and max are replaced by that table's index range and the shown text is the table
    /// entry; otherwise the raw number is shown. At a limit it plays the invalid sound and leaves
    /// the value alone. Example: TIME at index 5 with a positive axis stays at 5, shows 300 and
    /// hides the right arrow.
    /// </summary>
    void OptionChanged(MenuOptions option, float axis, int min = 0, int max = 1, int[] values = null)
    {
        if (values != null)
        {
            min = 0;
            max = values.Length - 1;
        }

        if (axis > 0.0f && optionValues[(int)option] < max)
        {
            optionValues[(int)option]++;
            AudioManager.PlayOneShot2D(chooseSelectionSound, true);
        }
        else if (axis < 0.0f && optionValues[(int)option] > min)
        {
            optionValues[(int)option]--;
            AudioManager.PlayOneShot2D(chooseSelectionSound, true);
        }
        else
        {
            AudioManager.PlayOneShot2D(PF_SoundBank.instance.invalidSelection, true);
        }

        if (values != null)
        {
            optionValueDisplay[(int)option].UpdateValue(values[optionValues[(int)option]].ToString());
        }
        else
        {
            optionValueDisplay[(int)option].UpdateValue(optionValues[(int)option].ToString());
        }

        // Arrows show whether another step is possible in each direction.
        optionValueDisplay[(int)option].UpdateArrows(optionValues[(int)option] > min, optionValues[(int)option] < max);

        UpdateModeName();
    }

    void PointsChange(float axis)
    {
        OptionChanged(MenuOptions.POINTS_TO_WIN, axis, 1, maxPointsToWin, null);
    }

    void TimeLimitChange(float axis)
    {
        OptionChanged(MenuOptions.TIME, axis, 0, 0, timeOptions);
    }

    void StartSpeedChange(float axis)
    {
        // The start speed may rise up to MaxSpeed; the max speed row's left arrow depends on the
        // start speed, so it is refreshed here.
        OptionChanged(MenuOptions.STARTING_SPEED, axis, 0, MaxSpeed, null);

        optionValueDisplay[(int)MenuOptions.MAX_SPEED].UpdateArrows(MaxSpeed > StartingSpeed, MaxSpeed < absoluteMaxSpeed);
    }

    void MaxSpeedChange(float axis)
    {
        // Max speed cannot go below the start speed, mirroring StartSpeedChange.
        OptionChanged(MenuOptions.MAX_SPEED, axis, StartingSpeed, absoluteMaxSpeed, null);

        optionValueDisplay[(int)MenuOptions.STARTING_SPEED].UpdateArrows(StartingSpeed > 0, StartingSpeed < MaxSpeed);
    }

    void Player1HandicapChange(float axis)
    {
        // A handicap ranges from 0 to HitsToWin.
        OptionChanged(MenuOptions.PLAYER_1_HANDICAP, axis, 0, HitsToWin, null);
    }

    void Player2HandicapChange(float axis)
    {
        OptionChanged(MenuOptions.PLAYER_2_HANDICAP, axis, 0, HitsToWin, null);
    }

    void HitsToWinChange(float axis)
    {
        // After a hits change, the smallest width worth showing and the handicap ceilings move
        // with it.
        OptionChanged(MenuOptions.HITS_TO_WIN, axis, 1, currentMaxHits, null);

        UpdateBoardWidthLimit();

        UpdateHandicapLimits();
    }

    void BoardWidthChange(float axis)
    {
        // The width steps over boardWidthValues indices; shrinking it can lower HitsToWin through
        // UpdateHitsToWinLimit.
        OptionChanged(MenuOptions.BOARD_WIDTH, axis, currentBoardWidthMin, BOARD_WIDTH_MAX, boardWidthValues);

        UpdateHitsToWinLimit();
    }

    void BoardHeightChange(float axis)
    {
        // Height does not enter currentMaxHits; the call after it refreshes the hits arrows.
        OptionChanged(MenuOptions.BOARD_HEIGHT, axis, BOARD_HEIGHT_MIN, BOARD_HEIGHT_MAX);

        UpdateHitsToWinLimit();
    }

    void InvertChange(float axis)
    {
        // Any push left or right flips the flag; the input delay keeps a held stick from flipping
        // it every frame.
        InvertedTogglePressed();
        AudioManager.PlayOneShot2D(chooseSelectionSound, true);
    }

    public void InvertedTogglePressed()
    {
        SetInverted(!inverted);
    }

    void SetInverted(bool i)
    {
        inverted = i;

        optionValueDisplay[(int)MenuOptions.INVERT].UpdateValue(i ? "YES" : "NO");

        UpdateModeName();
    }

    void Reset()
    {
        // Copies the nine stored settings; invert is reset separately below.
        Array.Copy(defaultSettings, optionValues, defaultSettings.Length);

        optionValueDisplay[(int)MenuOptions.POINTS_TO_WIN].UpdateValue(PointsToWin.ToString());
        optionValueDisplay[(int)MenuOptions.POINTS_TO_WIN].UpdateArrows(PointsToWin > 1, PointsToWin < maxPointsToWin);

        optionValueDisplay[(int)MenuOptions.TIME].UpdateValue(timeOptions[TimeLimit].ToString());
        optionValueDisplay[(int)MenuOptions.TIME].UpdateArrows(TimeLimit > 0, TimeLimit < timeOptions.Length - 1);

        optionValueDisplay[(int)MenuOptions.STARTING_SPEED].UpdateValue(StartingSpeed.ToString());
        optionValueDisplay[(int)MenuOptions.STARTING_SPEED].UpdateArrows(StartingSpeed > 0, StartingSpeed < MaxSpeed);

        optionValueDisplay[(int)MenuOptions.MAX_SPEED].UpdateValue(MaxSpeed.ToString());
        optionValueDisplay[(int)MenuOptions.MAX_SPEED].UpdateArrows(MaxSpeed > StartingSpeed + 1, MaxSpeed < absoluteMaxSpeed);

        optionValueDisplay[(int)MenuOptions.HITS_TO_WIN].UpdateValue(HitsToWin.ToString());

        optionValueDisplay[(int)MenuOptions.BOARD_WIDTH].UpdateValue(boardWidthValues[BoardWidth].ToString());
        optionValueDisplay[(int)MenuOptions.BOARD_HEIGHT].UpdateValue(BoardHeight.ToString());
        optionValueDisplay[(int)MenuOptions.BOARD_HEIGHT].UpdateArrows(BoardHeight > BOARD_HEIGHT_MIN, BoardHeight < BOARD_HEIGHT_MAX);

        optionValueDisplay[(int)MenuOptions.PLAYER_1_HANDICAP].UpdateValue(Player1Handicap.ToString());
        optionValueDisplay[(int)MenuOptions.PLAYER_2_HANDICAP].UpdateValue(Player2Handicap.ToString());

        // The limit helpers run last so the width, hits and handicap arrows reflect the restored
        // values together.
        UpdateBoardWidthLimit();
        UpdateHitsToWinLimit();
        UpdateHandicapLimits();

        SetInverted(false);

        AudioManager.PlayOneShot2D(chooseSelectionSound, true);
    }

    public void ExitPressed()
    {
        // Exit applies the settings first, then control passes to returnMenu, which must have been
        // set through ReturnMenu.
        Exit();

        returnMenu.Enter();
    }

    public override void Exit()
    {
        // Every exit path writes the chosen settings to GameManager before the base menu closes.
        ApplySettings();

        base.Exit();
    }

    private void UpdateHitsToWinLimit()
    {
        // Derived from the real width: 10 gives 4, 12 gives 5, 14 gives 6. HitsToWin is lowered to
        // fit when the board shrinks, and the handicaps are cut down with it.
        currentMaxHits = ((boardWidthValues[BoardWidth] / 2) - 1);

        if (HitsToWin > currentMaxHits)
        {
            HitsToWin = currentMaxHits;
            optionValueDisplay[(int)MenuOptions.HITS_TO_WIN].UpdateValue(currentMaxHits.ToString());
            UpdateHandicapLimits();
        }

        optionValueDisplay[(int)MenuOptions.HITS_TO_WIN].UpdateArrows(HitsToWin > 1, HitsToWin < currentMaxHits);
    }

    private void UpdateBoardWidthLimit()
    {
        // Needs two cells per hit plus one, never less than 10. Example: HitsToWin 5 gives 11, so
        // at width 12 the left arrow shows because 12 is greater than 11.
        currentBoardWidthMin = Mathf.Max((HitsToWin * 2) + 1, BOARD_WIDTH_MIN);
        optionValueDisplay[(int)MenuOptions.BOARD_WIDTH].UpdateArrows((boardWidthValues[BoardWidth] > currentBoardWidthMin) && BoardWidth > 0, BoardWidth < boardWidthValues.Length - 1);
    }

    private void UpdateHandicapLimits()
    {
        UpdateHandicapLimit((int)MenuOptions.PLAYER_1_HANDICAP);
        UpdateHandicapLimit((int)MenuOptions.PLAYER_2_HANDICAP);
    }

    private void UpdateHandicapLimit(int index)
    {
        // Clamps a handicap to HitsToWin and updates its text only when it changed; the arrows are
        // refreshed either way.
        if (optionValues[index] > HitsToWin)
        {
            optionValues[index] = HitsToWin;
            optionValueDisplay[index].UpdateValue(HitsToWin.ToString());
        }

        optionValueDisplay[index].UpdateArrows(optionValues[index] > 0, optionValues[index] < HitsToWin);
    }

    //- game mode options
    void ApplySettings()
    {
        // Values go out in game units: the time index becomes seconds and the width index becomes
        // the real width.
        GameManager.TransferData["StartingSpeed"] = StartingSpeed;
        GameManager.TransferData["MaxSpeed"] = MaxSpeed;
        GameManager.TransferData["PointsToWin"] = PointsToWin;
        GameManager.TransferData["RoundTimeLimit"] = timeOptions[TimeLimit];

        GameManager.PlayerHandicapLeft = optionValues[(int)MenuOptions.PLAYER_1_HANDICAP];
        GameManager.PlayerHandicapRight = optionValues[(int)MenuOptions.PLAYER_2_HANDICAP];

        GameManager.TransferData["Width"] = boardWidthValues[BoardWidth];
        GameManager.TransferData["Height"] = BoardHeight;
        GameManager.TransferData["HitsToWin"] = HitsToWin;
        GameManager.Inverted = inverted;
    }

    public void SaveSettings()
    {
    }

    void UpdateModeName()
    {
        if (modeNameText != null)
            modeNameText.text = GetDescription();
    }

    public string GetDescription()
    {
        // Builds the name from the inverted, speed, hit and board words joined by spaces, falls
        // back to Standard when none apply, then adds the mode word. Example: Versus with default
        // settings gives Standard Crash.
        string modeText = string.Empty;

        if (!string.IsNullOrEmpty(GetInvertedDescription()))
        {
            modeText += GetInvertedDescription();
        }

        if (!string.IsNullOrEmpty(GetSpeedDescription()))
        {
            modeText += " " + GetSpeedDescription();
        }

        if (!string.IsNullOrEmpty(GetHitDescription()))
        {
            modeText += " " + GetHitDescription();
        }

        if (!string.IsNullOrEmpty(GetBoardDescription()))
        {
            modeText += " " + GetBoardDescription();
        }

        if (string.IsNullOrEmpty(modeText))
        {
            modeText = "Standard";
        }

        return modeText + " " + GetModeDescription();
    }

    public string GetSpeedDescription()
    {
        // Thresholds are fixed numbers, so the defaults of 0 and 10 give no speed word.
        if (MaxSpeed >= 20)
        {
            return "Hyperspeed";
        }

        // Checked before Slow, so a nonzero start speed gives High Speed even when MaxSpeed is
        // under 10, for example start 2 and max 8.
        if (StartingSpeed > 0 || MaxSpeed > 10)
        {
            return "High Speed";
        }

        if (MaxSpeed < 10)
        {
            return "Slow";
        }

        return string.Empty;
    }

    public string GetHitDescription()
    {
        // Hits of 1 give Sudden Death, 2 gives Quick, 4 and up give Endurance; 3 adds no word.
        if (HitsToWin > 3)
            return "Endurance";

        if (HitsToWin == 1)
        {
            return "Sudden Death";
        }

        if (HitsToWin < 3)
        {
            return "Quick";
        }

        return string.Empty;
    }

    public string GetBoardDescription()
    {
        // BoardWidth is an index: 0 is the narrowest width, 2 the widest, and the final branch
        // covers the middle one. Heights 5 to 8 map to four words per width.
        if (BoardWidth < 1)
        {
            if (BoardHeight < BOARD_HEIGHT_MIN + 1)
            {
                return "Tiny";
            }

            if (BoardHeight == BOARD_HEIGHT_MIN + 1)
            {
                return "Narrow";
            }

            if (BoardHeight == BOARD_HEIGHT_MIN + 2)
            {
                return "Tower";
            }

            if (BoardHeight > BOARD_HEIGHT_MIN + 2)
            {
                return "Skyscraper";
            }
        }
        else if (BoardWidth > 1)
        {
            if (BoardHeight < BOARD_HEIGHT_MIN + 1)
            {
                return "Alley";
            }

            if (BoardHeight == BOARD_HEIGHT_MIN + 1)
            {
                return "Wide";
            }

            if (BoardHeight == BOARD_HEIGHT_MIN + 2)
            {
                return "Big";
            }

            if (BoardHeight > BOARD_HEIGHT_MIN + 2)
            {
                return "Massive";
            }
        }
        else
        {
            // The middle width at height 6 matches no case and adds no word, which is the default
            // Versus board.
            if (BoardHeight < BOARD_HEIGHT_MIN + 1)
            {
                return "Short";
            }

            if (BoardHeight == BOARD_HEIGHT_MIN + 2)
            {
                return "Tall";
            }

            if (BoardHeight > BOARD_HEIGHT_MIN + 2)
            {
                return "Giant";
            }
        }

        return string.Empty;
    }

    public string GetModeDescription()
    {
        // The mode word comes from GameManager.SelectedMode; any other mode adds nothing.
        if (GameManager.SelectedMode == "Versus")
        {
            return "Crash";
        }

        if (GameManager.SelectedMode == "Doubles")
        {
            return "Doubles";
        }

        return string.Empty;
    }

    public string GetInvertedDescription()
    {
        if (inverted)
            return "Inverted";

        return string.Empty;
    }
}
