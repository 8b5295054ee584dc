using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using I2.Loc;
using Muffin.DevTools;

/// <summary>
/// Base of every fighter: walks a cursor cell to cell on its own half, swaps blocks, attacks with
/// the group under it, fills and spends the hype meter, and takes hits. Input comes from its
/// Rewired player or from a computer player calling the same command methods.
/// </summary>
public class PF_Character : MonoBehaviour
{
    /// <summary>
    /// The integer of each value is the fighter's index in GameManager.characters, so the order
    /// must match that array.
    /// </summary>
    public enum CharacterType
    {
        CHAMELEON,
        ENVIRONMENT,
        GHOST,
        GUNSLINGER,
        LUCHADOR,
        MAMA,
        MASCOT,
        MONK,
        NINJA,
        POSSESSED,
        PSYCHIC,
        ROBOT,
        SCHOOLGIRL,
        SCIENTIST,
        SENSEI,
        SLIME,
        TEST,
        TIME_TRAVELER,
        VILLAIN
    }

    /// <summary>
    /// The numbers are used as directions: a hit shifts the line by (int)side, and LEFT is the even
    /// player slots and Teams[0].
    /// </summary>
    public enum Side
    {
        LEFT = -1,
        RIGHT = 1
    }

    public enum State
    {
        STANDING,
        ATTACKING,
        SPECIAL_ATTACK,
        SUPER,
        HIT,
        VICTORY,
        DEFEAT
    }

    public delegate void CharacterDelegate();
    public delegate void BlockGroupDelegate(PF_Block[] blocks);
    public delegate void WaveGroupDelegate(PF_Wave[] waves);
    public delegate void CellDelegate(PF_Cell c);
    public delegate void DirectionDelegate(Direction d);

    #region Delegates
    //Fire when a command is issued, before it runs. A listener may clear the matching queue flag
    //  (AttackQ, SwapQ) to cancel it.
    public CharacterDelegate AttackCommandDelegate = delegate { };
    public CharacterDelegate SwapCommandDelegate = delegate { };
    public CharacterDelegate HypeCommandDelegate = delegate { };

    //Fire when the command actually takes effect
    public CharacterDelegate AttackFrameDelegate = delegate { };
    public CharacterDelegate SwapFrameDelegate = delegate { };
    public CharacterDelegate HypeFrameDelegate = delegate { };

    public CharacterDelegate MovementCompleteDelegate = delegate { };
    public CharacterDelegate ScoreHitDelegate = delegate { };
    public CharacterDelegate TakeHitDelegate = delegate { };

    public BlockGroupDelegate AttackWithBlocksDelegate = delegate { };
    public BlockGroupDelegate SpecialAttackDelegate = delegate { };
    public WaveGroupDelegate WavesDelegate = delegate { };
    public CellDelegate SetCellCallback = delegate { };
    //Replaced by Ghost to wrap around the board; the default is MovementBlockedCallback
    public DirectionDelegate MovementBlockedDelegate = delegate { };
    #endregion

    #region Inspector
    [Header("Movement")]
    //Cells per second
    public float movementSpeed = 8f;
    public float superMovementSpeed = 12f;

    [Header("Attacking")]
    public int minAttackSize = 3;
    public float meterPerBlock = 0.03f;
    public float meterPerAttack = 0.05f;
    public float meterPerParry = 0.1f;
    //How long after the attack frame a touching wave is parried instead of landing
    public float parryWindow = 0.25f;
    public GameObject wavePrefab;
    public int spacesPerHit = 1;

    [Header("Hype")]
    public float superDuration = 10f;

    [Header("Setup")]
    public PF_CharacterPalette[] palettes;
    public PF_AISettings aiSettings;
    //The marker for the picked swap cell. It is instantiated on its own, outside the character,
    //  so it stays on its cell while the character walks away.
    public GameObject swapCursorPrefab;
    //Seconds the hit reaction lasts when there is no animator to end it
    public float hitDuration = 0.5f;
    #endregion

    #region State
    public State curState = State.STANDING;

    protected Animator animator;
    protected SpriteRenderer sprite;
    protected Collider myCollider;
    protected PF_Special[] specials;
    protected PF_SwapCursor swapCursor;
    protected Player rewiredPlayer;

    protected PF_Cell curCell;
    protected PF_Cell swapCell;
    protected int posX, posY;

    protected float speedMod = 1f;
    protected float currentSpeedDamping = 1f;
    protected float baseWildChance = 0f;
    private float wildChance;

    protected bool attackQ;
    protected bool swapQ;
    protected bool hypeQ;
    protected bool parryFrame;
    private float parryTimer;
    private bool specialQueued;

    private Side mySide = Side.LEFT;
    private PF_Team team;
    private int playerSlot;
    private int teamMemberIndex;
    private bool isHuman = true;
    private int controllerNumber = 0;
    private int selectedPalette;

    private bool movementEnabled = true;
    private bool attackEnabled = true;
    private bool swapEnabled = true;
    private bool cancelSwapEnabled = true;
    private bool hypeEnabled = true;
    private bool barriersEnabled = true;

    //Movement between two cells
    private bool moving;
    private Vector3 moveFrom;
    private float moveProgress;
    private bool moveQueued;
    private Direction queuedMove;
    private bool moveCommandThisFrame;
    private bool blockedLatched;
    private Direction blockedDirection;

    private float superMeter;
    private bool isHype;
    private float superTimer;

    private float stunTimer;
    private GameObject stunEffect;

    private List<PF_Wave> curWaves;
    #endregion

    #region Properties
    public PF_Cell CurCell { get { return curCell; } }
    public PF_Cell SwapCell { get { return swapCell; } }
    public int PosX { get { return posX; } }
    public int PosY { get { return posY; } }
    public Side MySide { get { return mySide; } }
    public PF_Team Team { get { return team; } set { team = value; } }
    //The team's index when it is on one, otherwise the index of its side
    public int TeamSlot { get { return team != null ? team.TeamSlot : GetIndexFromSide(); } }
    public int PlayerSlot { get { return playerSlot; } set { playerSlot = value; } }
    public int TeamMemberIndex { get { return teamMemberIndex; } set { teamMemberIndex = value; } }
    public bool IsHuman { get { return isHuman; } set { isHuman = value; } }
    public int ControllerNumber { get { return controllerNumber; } set { controllerNumber = value; } }
    public Player RewiredPlayer { get { return rewiredPlayer; } set { rewiredPlayer = value; } }
    public SpriteRenderer Sprite { get { return sprite; } }
    public PF_Special[] Specials { get { return specials; } }
    public List<PF_Wave> CurWaves { get { return curWaves; } }

    public int SelectedPalette {
        get { return selectedPalette; }
        set {
            selectedPalette = value;
            if (palettes != null && value >= 0 && value < palettes.Length && sprite != null) {
                sprite.material = palettes[value].material;
            }
        }
    }

    public bool MovementEnabled { get { return movementEnabled; } set { movementEnabled = value; } }
    public bool AttackEnabled { get { return attackEnabled; } set { attackEnabled = value; } }
    public bool SwapEnabled { get { return swapEnabled; } set { swapEnabled = value; } }
    public bool CancelSwapEnabled { get { return cancelSwapEnabled; } set { cancelSwapEnabled = value; } }
    public bool HypeEnabled { get { return hypeEnabled; } set { hypeEnabled = value; } }
    public bool BarriersEnabled { get { return barriersEnabled; } set { barriersEnabled = value; } }

    public bool AttackQ { get { return attackQ; } set { attackQ = value; } }
    public bool SwapQ { get { return swapQ; } set { swapQ = value; } }
    public bool InParryState { get { return parryFrame; } }
    public bool IsMoving { get { return moving; } }
    public int MinAttackSize { get { return minAttackSize; } }

    public virtual float SpeedMod { get { return speedMod; } set { speedMod = value; } }

    public virtual float MovementSpeed {
        get { return (IsHype ? superMovementSpeed : movementSpeed) * SpeedMod * currentSpeedDamping; }
    }

    public float WildChance { get { return wildChance; } set { wildChance = value; } }

    public virtual float SuperMeter { get { return superMeter; } }
    //Read from the meter itself, so fighters whose displayed meter means something else
    //  (paint charges, shield time) never become ready through it
    public bool SuperReady { get { return superMeter >= 1f && !isHype; } }
    public bool IsHype { get { return isHype; } }

    public virtual float BlockFallSpeedMod { get { return 1f; } }
    public virtual int MaxBarrierHeight { get { return 3; } }
    public virtual int StartingBarrierHeight { get { return 1; } }
    public int SpacesPerHit { get { return spacesPerHit; } }

    public int WaveLayer {
        get { return LayerMask.NameToLayer(mySide == Side.LEFT ? "WaveLeft" : "WaveRight"); }
    }

    public int ExplosionTriggerLayer {
        get { return LayerMask.NameToLayer(mySide == Side.LEFT ? "ExplosionTriggerLeft" : "ExplosionTriggerRight"); }
    }
    #endregion

    #region Unity
    protected void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        // The sprite sits on the animated object, so effects parented to it follow the animation.
        sprite = animator != null ? animator.GetComponent<SpriteRenderer>() : null;
        if (sprite == null) {
            sprite = GetComponentInChildren<SpriteRenderer>();
        }
        myCollider = GetComponent<Collider>();
        specials = GetComponents<PF_Special>();
        curWaves = new List<PF_Wave>();
        MovementBlockedDelegate = MovementBlockedCallback;
        WildChance = baseWildChance;
    }

    protected void Start()
    {
        if (swapCursor == null && swapCursorPrefab != null) {
            swapCursor = Instantiate(swapCursorPrefab).GetComponent<PF_SwapCursor>();
            swapCursor.SetCell(null);
        }
        UpdateWildChance();
        UpdateFacing();
    }

    protected virtual void Update()
    {
        // The window is timed from whenever parryFrame was raised, by this class or a subclass.
        if (parryFrame) {
            parryTimer += Time.deltaTime;
            if (parryTimer >= parryWindow) {
                parryFrame = false;
                parryTimer = 0;
            }
        }

        if (stunTimer > 0) {
            stunTimer -= Time.deltaTime;
            if (stunTimer <= 0) {
                EndStun();
            }
        }

        if (isHype) {
            superTimer -= Time.deltaTime;
            if (superTimer <= 0) {
                EndHype();
            }
            PF_UI.UpdateSuperMeter(this);
        }

        if (rewiredPlayer != null && stunTimer <= 0) {
            UpdateInput();
        }

        if (curCell != null && curState == State.STANDING && curCell.barrierState == PF_Cell.BarrierState.BLOCKED && !moving) {
            // A barrier grew under the character: step off it.
            ReturnToOwnSide();
        }

        UpdateMovement();

        if (attackQ && curState == State.STANDING && CanAct()) {
            StartAttack();
        }

        // A direction that is no longer being asked for may bump the wall again next time.
        if (!moveCommandThisFrame) {
            blockedLatched = false;
        }
        moveCommandThisFrame = false;
    }

    void OnDestroy()
    {
        if (swapCursor != null) {
            Destroy(swapCursor.gameObject);
        }
    }
    #endregion

    #region Identity
    public virtual CharacterType GetCharacterType()
    {
        return CharacterType.TEST;
    }

    public virtual string GetDisplayName()
    {
        return LocalizationManager.GetTranslation("CHARACTER_" + GetCharacterType() + "_NAME");
    }

    public virtual string GetTraitName()
    {
        return LocalizationManager.GetTranslation("CHARACTER_" + GetCharacterType() + "_TRAIT");
    }

    public virtual string GetTraitDescription()
    {
        return LocalizationManager.GetTranslation("CHARACTER_" + GetCharacterType() + "_TRAIT_DESC");
    }

    public virtual string GetSpecialName()
    {
        return LocalizationManager.GetTranslation("CHARACTER_" + GetCharacterType() + "_SPECIAL");
    }

    public virtual string GetSpecialDescription()
    {
        return LocalizationManager.GetTranslation("CHARACTER_" + GetCharacterType() + "_SPECIAL_DESC");
    }

    public virtual string GetHypeText()
    {
        return LocalizationManager.GetTranslation("GENERAL_HYPE");
    }

    /// <summary>
    /// A line aimed at this opponent when the table has one, otherwise the fighter's general line.
    /// </summary>
    public virtual string GetWinQuote(CharacterType opponent)
    {
        string term = "WINQUOTE_" + GetCharacterType() + "_" + opponent;
        if (LocalizationManager.GetTermData(term) != null) {
            return LocalizationManager.GetTranslation(term);
        }
        return LocalizationManager.GetTranslation("WINQUOTE_" + GetCharacterType());
    }

    public virtual PF_StatsManager.StatKey GetStatKeyOverride(PF_StatsManager.StatKey key)
    {
        return key;
    }

    public bool IsActivePlayer()
    {
        return team != null && team.GetActiveCharacter() == this;
    }
    #endregion

    #region Side
    public void SetSide(Side s)
    {
        mySide = s;
        UpdateFacing();
    }

    public Side OppositeSide()
    {
        return mySide == Side.LEFT ? Side.RIGHT : Side.LEFT;
    }

    public int GetIndexFromSide()
    {
        return mySide == Side.LEFT ? 0 : 1;
    }

    /// <summary>
    /// Faces the opponent: the art faces left, so the left side flips it.
    /// </summary>
    public void UpdateFacing()
    {
        if (sprite != null) {
            sprite.flipX = mySide == Side.LEFT;
        }
    }

    public void SetFacingLeft()
    {
        if (sprite != null) {
            sprite.flipX = false;
        }
    }

    public void SetFacingRight()
    {
        if (sprite != null) {
            sprite.flipX = true;
        }
    }
    #endregion

    #region Spawn
    /// <summary>
    /// Places the character on cell (x, y) and resets everything a round carries: state, meter,
    /// hype, swap, stun and queued commands.
    /// </summary>
    public virtual void Spawn(Vector2 cellXY)
    {
        ResetActions();
        curState = State.STANDING;
        superMeter = 0;
        if (isHype) {
            isHype = false;
            superTimer = 0;
            if (team != null) {
                team.PlayerHypeEnded(playerSlot);
            }
        }
        EndStun();
        curWaves.Clear();
        UpdateWildChance();

        SetCell(PF_GameplayManager.Playfield.GetCell((int)cellXY.x, (int)cellXY.y));
        UpdateFacing();
        PlayState("Idle");
        SetAnimatorBool("Danger", false);
        SetAnimatorBool("SecondWind", false);
        PF_UI.UpdateSuperMeter(this);
    }

    public virtual void UpdateWildChance()
    {
        WildChance = baseWildChance;
    }

    private void ResetActions()
    {
        attackQ = false;
        swapQ = false;
        hypeQ = false;
        parryFrame = false;
        parryTimer = 0;
        specialQueued = false;
        moveQueued = false;
        moving = false;
        blockedLatched = false;
        ClearSwapCell();
    }
    #endregion

    #region Movement
    /// <summary>
    /// Moves straight to c, with no walk, and reports the new cell.
    /// </summary>
    public void SetCell(PF_Cell c)
    {
        moving = false;
        curCell = c;
        posX = c.xCoord;
        posY = c.yCoord;
        transform.position = c.transform.position;
        SetCellCallback(c);
    }

    /// <summary>
    /// Asks for one step. The step is taken when the character is free, and a held direction asks
    /// again every frame, so holding walks at MovementSpeed cells per second.
    /// </summary>
    public void MoveCommand(Direction d)
    {
        if (!movementEnabled || !CanAct()) {
            return;
        }
        moveCommandThisFrame = true;
        if (blockedLatched && d != blockedDirection) {
            blockedLatched = false;
        }
        queuedMove = d;
        moveQueued = true;
    }

    private void UpdateMovement()
    {
        if (moving) {
            moveProgress += Time.deltaTime * MovementSpeed;
            if (moveProgress >= 1f) {
                CompleteMove();
            } else {
                transform.position = Vector3.Lerp(moveFrom, curCell.transform.position, moveProgress);
            }
        }

        if (!moving && moveQueued) {
            moveQueued = false;
            if (curState == State.STANDING && movementEnabled && CanAct()) {
                TryMove(queuedMove);
            }
        }
    }

    private void TryMove(Direction d)
    {
        PF_Cell target = curCell.GetNeighbor(ToAdjacency(d));
        if (CanWalkOnCell(target)) {
            blockedLatched = false;
            moveFrom = transform.position;
            moveProgress = 0;
            curCell = target;
            posX = target.xCoord;
            posY = target.yCoord;
            moving = true;
            SetCellCallback(target);
        } else if (!blockedLatched || blockedDirection != d) {
            // A held direction bumps once, not every frame.
            blockedLatched = true;
            blockedDirection = d;
            MovementBlockedDelegate(d);
        }
    }

    /// <summary>
    /// Ends the walk in progress on the cell it was heading for.
    /// </summary>
    private void CompleteMove()
    {
        if (!moving) {
            return;
        }
        moving = false;
        transform.position = curCell.transform.position;
        PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.GROUND_COVERED, 1, TeamSlot);
        MovementCompleteDelegate();
    }

    public void StopMovement()
    {
        moveQueued = false;
        if (moving) {
            moving = false;
            transform.position = curCell.transform.position;
        }
    }

    /// <summary>
    /// The plain response to a refused step: a small bump toward the blocked side.
    /// </summary>
    public void MovementBlockedCallback(Direction d)
    {
        if (sprite == null) {
            return;
        }
        sprite.transform.DOKill(true);
        // Scale rather than position, so the punch never leaves the sprite off its cell.
        sprite.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.15f, 1, 0f);
    }

    /// <summary>
    /// Walkable cells are playable (not spawner) cells on this character's half with no barrier
    /// on them.
    /// </summary>
    public bool CanWalkOnCell(PF_Cell c)
    {
        if (c == null || c.spawner || !c.gameObject.activeSelf) {
            return false;
        }
        if (c.GetSide() != mySide) {
            return false;
        }
        return c.barrierState != PF_Cell.BarrierState.BLOCKED;
    }

    /// <summary>
    /// True when the character stands in its own column that touches the dividing line.
    /// </summary>
    public bool NextToLine()
    {
        if (curCell == null) {
            return false;
        }
        int line = PF_GameplayManager.Playfield.LinePosition;
        return mySide == Side.LEFT ? curCell.xCoord == line - 1 : curCell.xCoord == line;
    }

    /// <summary>
    /// Called after the dividing line moves: a character left on the other side, or on a barrier,
    /// walks back to the nearest cell of its own half, and a picked swap cell that changed sides is
    /// dropped.
    /// </summary>
    public void LinePositionUpdated()
    {
        if (curCell == null) {
            return;
        }
        if (swapCell != null && swapCell.GetSide() != mySide) {
            ClearSwapCell();
        }
        if (!CanWalkOnCell(curCell)) {
            ReturnToOwnSide();
        }
    }

    private void ReturnToOwnSide()
    {
        PF_Cell best = null;
        int bestDist = int.MaxValue;
        foreach (PF_Cell c in PF_Playfield.GetCellsForSide(mySide)) {
            if (!CanWalkOnCell(c)) {
                continue;
            }
            int dist = Mathf.Abs(c.xCoord - curCell.xCoord) * 2 + Mathf.Abs(c.yCoord - curCell.yCoord);
            if (dist < bestDist) {
                best = c;
                bestDist = dist;
            }
        }
        if (best != null) {
            SetCell(best);
        }
    }

    private static SquareNode.Adjacency ToAdjacency(Direction d)
    {
        switch (d) {
            case Direction.UP:
                return SquareNode.Adjacency.NORTH;
            case Direction.DOWN:
                return SquareNode.Adjacency.SOUTH;
            case Direction.LEFT:
                return SquareNode.Adjacency.WEST;
            default:
                return SquareNode.Adjacency.EAST;
        }
    }
    #endregion

    #region Input
    public void InitializeInput(bool debug)
    {
        rewiredPlayer = ReInput.players.GetPlayer(controllerNumber);
        if (debug) {
            // Debug games let the keyboard drive every player.
            rewiredPlayer.controllers.hasKeyboard = true;
        }
        PF_InputManager.EnableGameplayInput(rewiredPlayer);
    }

    /// <summary>
    /// Online, only the character this machine owns reads its input; the other is driven by the
    /// network.
    /// </summary>
    public void InitializeInputNetworked()
    {
        PhotonView view = GetComponentInChildren<PhotonView>();
        if (view == null || view.isMine) {
            InitializeInput(false);
        } else {
            rewiredPlayer = null;
        }
    }

    protected virtual void UpdateInput()
    {
        float h = rewiredPlayer.GetAxis("Horizontal");
        float v = rewiredPlayer.GetAxis("Vertical");
        if (Mathf.Abs(h) > 0.5f) {
            MoveCommand(h > 0 ? Direction.RIGHT : Direction.LEFT);
        } else if (Mathf.Abs(v) > 0.5f) {
            MoveCommand(v > 0 ? Direction.UP : Direction.DOWN);
        }

        if (rewiredPlayer.GetButtonDown("Attack")) {
            AttackCommand();
        }
        if (rewiredPlayer.GetButtonDown("Swap")) {
            SwapCommand();
        }
        if (rewiredPlayer.GetButtonDown("CancelSwap")) {
            CancelSwapCommand();
        }
        if (rewiredPlayer.GetButtonDown("Hype")) {
            HypeCommand();
        }
    }

    /// <summary>
    /// Free to take a new command: playing, not stunned, and not busy with an attack, hit or hype.
    /// </summary>
    public bool CanAct()
    {
        if (PF_GameplayManager.instance != null && PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING) {
            return false;
        }
        return stunTimer <= 0 && curState == State.STANDING && curCell != null;
    }

    /// <summary>
    /// Queues an attack on the group under the character. The command delegate runs first and may
    /// clear AttackQ to cancel it.
    /// </summary>
    public void AttackCommand()
    {
        if (!attackEnabled || !CanAct() || !curCell.IsBlockValid()) {
            return;
        }
        attackQ = true;
        AttackCommandDelegate();
    }

    /// <summary>
    /// The first press picks the cell under the character; the second swaps it with the cell the
    /// character then stands on.
    /// </summary>
    public void SwapCommand()
    {
        if (!swapEnabled || !CanAct()) {
            return;
        }
        if (swapCell == null) {
            if (!curCell.IsBlockValid()) {
                return;
            }
            swapQ = true;
            SwapCommandDelegate();
            if (!swapQ) {
                return;
            }
            swapQ = false;
            swapCell = curCell;
            if (swapCursor != null) {
                swapCursor.SetCell(swapCell);
            }
            AudioManager.PlayOneShot(PF_SoundBank.instance.blockSelect, true, transform.position, true);
        } else {
            swapQ = true;
            Swap();
        }
    }

    /// <summary>
    /// Drops the picked swap cell and puts the character back on it.
    /// </summary>
    public void CancelSwapCommand()
    {
        if (!cancelSwapEnabled || !CanAct() || swapCell == null) {
            return;
        }
        PF_Cell back = swapCell;
        ClearSwapCell();
        AudioManager.PlayOneShot(PF_SoundBank.instance.cancelSwap, true, transform.position, true);
        if (CanWalkOnCell(back)) {
            SetCell(back);
        }
    }

    /// <summary>
    /// Starts hype when the meter is full. The command delegate runs first only for a command that
    /// can be carried out.
    /// </summary>
    public void HypeCommand()
    {
        if (!hypeEnabled || !CanAct() || !SuperReady) {
            return;
        }
        hypeQ = true;
        HypeCommandDelegate();
        if (!hypeQ) {
            return;
        }
        hypeQ = false;
        CompleteMove();
        curState = State.SUPER;
        if (HasAnimations()) {
            PlayState("Super");
        } else {
            SuperEnter();
            SuperFrame();
            SuperCallback();
        }
    }
    #endregion

    #region Swap
    /// <summary>
    /// Swaps the picked cell's block with the one under the character. SwapCommandDelegate runs
    /// first and may clear swapQ to cancel it.
    /// </summary>
    public virtual void Swap()
    {
        SwapCommandDelegate();
        if (!swapQ) {
            return;
        }
        swapQ = false;

        if (swapCell == curCell) {
            // Picking the same cell again puts the block back down.
            ClearSwapCell();
            return;
        }

        if (swapCell.IsBlockValid() && curCell.IsBlockValid()) {
            PF_Playfield.SwapBlocks(curCell, swapCell);
            SwapFrameDelegate();
            AudioManager.PlayOneShot(PF_SoundBank.instance.blockSwap, true, transform.position, true);
            PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.SWAPS, 1, TeamSlot);
            ClearSwapCell();
        }
        PF_UI.UpdateSuperMeter(this);
    }

    /// <summary>
    /// Cancel whatever we're doing and return from any barriers.
    /// </summary>
    public void ForceCancelSwap()
    {
        ClearSwapCell();
        attackQ = false;
        swapQ = false;
        hypeQ = false;
        StopMovement();
        if (curCell != null && !CanWalkOnCell(curCell)) {
            ReturnToOwnSide();
        }
    }

    private void ClearSwapCell()
    {
        swapCell = null;
        if (swapCursor != null) {
            swapCursor.SetCell(null);
        }
    }
    #endregion

    #region Attack
    /// <summary>
    /// Starts the attack animation for the queued attack; a group that meets the special's colour
    /// and cost plays the special instead. Without an animator the attack runs at once.
    /// </summary>
    protected virtual void StartAttack()
    {
        CompleteMove();
        specialQueued = curCell.IsBlockValid() && IsSpecialCostMet(curCell.block);
        curState = specialQueued ? State.SPECIAL_ATTACK : State.ATTACKING;
        if (HasAnimations()) {
            PlayState(specialQueued ? "Special" : "Attack");
        } else {
            AttackEnter();
            Attack();
            if (specialQueued) {
                SpecialCallback();
            } else {
                AttackCallback();
            }
        }
    }

    /// <summary>
    /// First event of the attack clip: settles whether this is a regular or a special attack.
    /// </summary>
    public virtual void AttackEnter()
    {
        curState = specialQueued ? State.SPECIAL_ATTACK : State.ATTACKING;
        UpdateFacing();
    }

    /// <summary>
    /// The attack frame: the group under the character becomes waves (or the special fires), the
    /// blocks are removed, the meter fills and the parry window opens.
    /// </summary>
    public virtual void Attack()
    {
        attackQ = false;
        OpenParryWindow();
        if (!CurCell.IsBlockValid() || CurCell.block.GroupSize < minAttackSize) {
            curState = State.STANDING;
            return;
        }

        List<PF_Block> blocks = CurCell.block.GetBlockGroup();
        if (curState == State.SPECIAL_ATTACK) {
            DoSpecialAttack();
            SpecialAttackDelegate(blocks.ToArray());
            PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.SUPER_ATTACK, 1, TeamSlot);
            PF_UI.AddPopup(TeamSlot, PF_PopupGroup.PopupEvents.SPECIAL_ATTACK);
        } else {
            DoRegularAttack();
        }

        for (int i = 0; i < blocks.Count; i++) {
            blocks[i].DestroyBlock();
        }

        UpdateSuper((blocks.Count - minAttackSize) * meterPerBlock + meterPerAttack);
        AttackFrameDelegate();
    }

    /// <summary>
    /// Turns the group under the character into one wave per block and sends them off. The group's
    /// height in rows sets the speed.
    /// </summary>
    protected virtual void DoRegularAttack()
    {
        List<PF_Wave> waves;
        List<PF_Block> blocks = CurCell.block.GetBlockGroupGenerateWaves(out waves, GetWavePrefab());

        int minY = int.MaxValue;
        int maxY = int.MinValue;
        for (int i = 0; i < blocks.Count; i++) {
            minY = Mathf.Min(minY, blocks[i].cell.yCoord);
            maxY = Mathf.Max(maxY, blocks[i].cell.yCoord);
        }
        float speed = AttackSpeed(maxY - minY + 1);

        for (int i = 0; i < waves.Count; i++) {
            waves[i].FireWave(this, speed, blocks.Count);
        }

        WavesDelegate(waves.ToArray());
        AttackWithBlocksDelegate(blocks.ToArray());

        PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.ATTACK, 1, TeamSlot);
        PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.WAVE_BLOCKS_SENT, blocks.Count, TeamSlot);
        PF_StatsManager.LogStat(PF_StatsManager.StatKey.BIGGEST_WAVE, blocks.Count, TeamSlot);
    }

    /// <summary>
    /// Fires the first special from the character's own cell.
    /// </summary>
    protected virtual void DoSpecialAttack()
    {
        specials[0].Fire(this, posX, posY, true);
    }

    /// <summary>
    /// Wave speed read from the wave prefab: a one-row group moves at its maximum speed and a group
    /// minSpeedSize rows tall at its minimum, scaled by the game speed.
    /// </summary>
    public virtual float AttackSpeed(int groupHeight)
    {
        PF_Wave w = GetWavePrefab().GetComponent<PF_Wave>();
        float t = Mathf.InverseLerp(w.maxSpeedSize, w.minSpeedSize, groupHeight);
        return Mathf.Lerp(w.maxMovementSpeed, w.minMovementSpeed, t) * SpeedMod;
    }

    public virtual GameObject GetWavePrefab()
    {
        return wavePrefab;
    }

    public bool IsSpecialCostMet(PF_Block b)
    {
        if (b == null || specials == null || specials.Length == 0) {
            return false;
        }
        return b.ColorEquals(specials[0].color) && b.GroupSize >= specials[0].cost;
    }

    public void AttackCallback()
    {
        // STANDING too: an attack whose group fell apart has already stood down at its frame.
        if (curState == State.ATTACKING || curState == State.SPECIAL_ATTACK || curState == State.STANDING) {
            curState = State.STANDING;
            PlayState("Idle");
        }
    }

    public void SpecialCallback()
    {
        AttackCallback();
    }

    /// <summary>
    /// Cancels the attack in progress before its frame.
    /// </summary>
    public void AttackInterrupt()
    {
        attackQ = false;
        specialQueued = false;
        if (curState == State.ATTACKING || curState == State.SPECIAL_ATTACK) {
            curState = State.STANDING;
            PlayState("Idle");
        }
    }

    private void OpenParryWindow()
    {
        parryFrame = true;
        parryTimer = 0;
    }

    /// <summary>
    /// A wave touched this character, or one of its waves, during a parry window.
    /// </summary>
    public void WaveParried()
    {
        PF_UI.AddPopup(TeamSlot, PF_PopupGroup.PopupEvents.PARRY);
        if (PF_GameplayManager.instance.parryEffect != null) {
            Instantiate(PF_GameplayManager.instance.parryEffect, transform.position, Quaternion.identity);
        }
        if (PF_GameplayManager.instance.parryHighlight != null && palettes != null && selectedPalette < palettes.Length) {
            GameObject highlight = Instantiate(PF_GameplayManager.instance.parryHighlight);
            highlight.GetComponent<PF_ParryHighlight>().Setup(this);
        }
        UpdateSuper(meterPerParry);
    }

    public void ScoreHit()
    {
        ScoreHitDelegate();
    }

    /// <summary>
    /// Generic animation event hook; fighters give the indices their own meaning.
    /// </summary>
    public virtual void CharacterAnimationAction(int index)
    {
    }
    #endregion

    #region Hype
    /// <summary>
    /// Adds to the meter, clamped to 0..1, and reports the moment it becomes full. Gains are
    /// ignored while hype runs.
    /// </summary>
    public virtual void UpdateSuper(float amount)
    {
        if (isHype) {
            return;
        }
        SetSuper(superMeter + amount);
    }

    public void SetSuper(float v)
    {
        bool wasReady = SuperReady;
        superMeter = Mathf.Clamp01(v);
        PF_UI.UpdateSuperMeter(this);
        if (!wasReady && SuperReady) {
            PF_GameplayManager.CharacterHypeReady(this);
        }
    }

    /// <summary>
    /// Fraction of hype time left.
    /// </summary>
    public float SuperTimerNorm()
    {
        return superDuration > 0 ? Mathf.Clamp01(superTimer / superDuration) : 0;
    }

    public virtual bool ShouldBlocksFallInstant()
    {
        // Hype refills the board at once.
        return isHype;
    }

    public void SuperEnter()
    {
        curState = State.SUPER;
    }

    /// <summary>
    /// Hype switches on: the meter turns into the hype timer and the side's hype lines show.
    /// </summary>
    public virtual void SuperFrame()
    {
        isHype = true;
        superTimer = superDuration;
        superMeter = 0;
        HypeFrameDelegate();
        PF_Playfield.EnableHypeLines(TeamSlot, true);
        PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.HYPE_ACTIVATED, 1, TeamSlot);
        PF_UI.AddPopup(TeamSlot, PF_PopupGroup.PopupEvents.HYPE);
        PF_UI.UpdateSuperMeter(this);
    }

    public void SuperCallback()
    {
        if (curState == State.SUPER) {
            curState = State.STANDING;
            PlayState("Idle");
        }
    }

    private void EndHype()
    {
        if (!isHype) {
            return;
        }
        isHype = false;
        superTimer = 0;
        superMeter = 0;
        PF_UI.UpdateSuperMeter(this);
        if (team != null) {
            team.PlayerHypeEnded(playerSlot);
        }
    }
    #endregion

    #region Hits
    /// <summary>
    /// Returns true when the hit lands. Second wind, mercy and a hit already playing make the
    /// character immune; a hit during an attack interrupts it.
    /// </summary>
    public virtual bool TakeHit()
    {
        if (curState == State.HIT || curState == State.VICTORY || curState == State.DEFEAT) {
            return false;
        }
        if (team != null && (team.IsImmune() || team.InMercyState())) {
            return false;
        }

        if (curState == State.ATTACKING || curState == State.SPECIAL_ATTACK) {
            PF_GameplayManager.CharacterAttackInterrupt(this);
        }

        attackQ = false;
        hypeQ = false;
        StopMovement();
        curState = State.HIT;
        if (HasAnimations()) {
            PlayState("Hit");
        } else {
            Invoke("HitCallback", hitDuration);
        }
        PF_InputManager.VibeTween(rewiredPlayer, 1f, 0f, 0.5f);
        TakeHitDelegate();
        return true;
    }

    public void HitEnter()
    {
        curState = State.HIT;
    }

    public void HitCallback()
    {
        if (curState == State.HIT) {
            curState = State.STANDING;
            PlayState("Idle");
        }
    }

    /// <summary>
    /// Shown on every member of a team when one of them is hit.
    /// </summary>
    public void HitEffect()
    {
        if (sprite == null) {
            return;
        }
        sprite.transform.DOKill(true);
        sprite.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.4f, 6, 0.5f);
    }

    /// <summary>
    /// Dazes the character: no commands for the given time.
    /// </summary>
    public void Stun(float seconds)
    {
        if (curState == State.ATTACKING || curState == State.SPECIAL_ATTACK) {
            AttackInterrupt();
        }
        attackQ = false;
        StopMovement();
        stunTimer = Mathf.Max(stunTimer, seconds);
        if (stunEffect == null && PF_GameplayManager.instance.stunEffectPrefab != null) {
            stunEffect = AddEffect(PF_GameplayManager.instance.stunEffectPrefab);
        }
        SetAnimatorBool("Stunned", true);
    }

    private void EndStun()
    {
        stunTimer = 0;
        if (stunEffect != null) {
            Destroy(stunEffect);
            stunEffect = null;
        }
        SetAnimatorBool("Stunned", false);
    }
    #endregion

    #region Round flow
    public virtual void Victory()
    {
        EndRound();
        curState = State.VICTORY;
        PlayState("Victory");
    }

    public virtual void Defeat(bool timeup = false)
    {
        EndRound();
        curState = State.DEFEAT;
        PlayState(timeup ? "TimeUp" : "Defeat");
    }

    /// <summary>
    /// End of match: nothing more happens until the next Spawn.
    /// </summary>
    public void Deactivate()
    {
        EndRound();
        enabled = false;
    }

    private void EndRound()
    {
        CancelInvoke("HitCallback");
        ResetActions();
        EndStun();
        EndHype();
        if (curCell != null) {
            transform.position = curCell.transform.position;
        }
    }

    public void EnterDangerZone()
    {
        SetAnimatorBool("Danger", true);
    }

    public void ExitDangerZone()
    {
        SetAnimatorBool("Danger", false);
    }

    public void EnterSecondWind()
    {
        SetAnimatorBool("SecondWind", true);
    }

    public void ExitSecondWind()
    {
        SetAnimatorBool("SecondWind", false);
    }
    #endregion

    #region Effects
    /// <summary>
    /// Instantiates the prefab on the character's sprite, so it follows and flips with it.
    /// </summary>
    public GameObject AddEffect(GameObject prefab)
    {
        GameObject effect = Instantiate(prefab, sprite != null ? sprite.transform : transform);
        effect.transform.localPosition = Vector3.zero;
        return effect;
    }

    /// <summary>
    /// True when the animator has states to play, so the clip events drive the attack, hit and
    /// hype flow; otherwise those run straight through.
    /// </summary>
    private bool HasAnimations()
    {
        return animator != null && animator.runtimeAnimatorController != null;
    }

    private void PlayState(string stateName)
    {
        if (animator != null) {
            animator.Play(stateName, 0, 0f);
        }
    }

    private void SetAnimatorBool(string name, bool value)
    {
        if (animator != null) {
            animator.SetBool(name, value);
        }
    }
    #endregion
}
