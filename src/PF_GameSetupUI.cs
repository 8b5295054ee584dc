using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired;

/// <summary>
/// The character select screen. Each slot has a PF_GameSetupPlayer that reads its player's input,
/// a panel showing the fighter under its cursor, and a cursor on the character grid. Rewired
/// player n joins slot n by pressing Submit. In Practice the player picks the computer's fighter
/// and difficulty after their own. Once every slot is ready, Submit writes the picks to
/// GameManager.TransferData and opens stage select.
/// </summary>
public class PF_GameSetupUI : MenuBase
{
    public static PF_GameSetupUI instance;

    public delegate void ControllerResponse();

    /// <summary>
    /// These four are indexed by slot and need an entry for every slot the modes use (4 for
    /// Doubles).
    /// </summary>
    public PF_CharacterSelectPanel[] characterPanels;
    public PF_GameSetupPlayer[] setupPlayers;
    public PF_CharacterSelectCursor[] cursors;

    /// <summary>
    /// Nodes carry a PF_CharacterSelectButton; a node without one is a fighter still to come, and a
    /// button without a character picks at random. Cursors start on the first node.
    /// </summary>
    public SquareGraph characterGrid;

    public PF_AIDifficultyUI aiDifficulty;

    /// <summary>
    /// Held Back leaves the screen; its message should be "ReturnToMenu".
    /// </summary>
    public HoldButton backButton;

    public TextMeshProUGUI startGameLabel;
    public string startGameText = "Press Submit to start!";

    /// <summary>
    /// Slots played by people; Rewired players 0 to numHumanPlayers - 1 drive stage select.
    /// </summary>
    public int numHumanPlayers;

    private const string PROFILE_NAMES = "profiles?tag=Names";

    private static List<string> profileNames = new List<string>();
    private static List<bool> nameTaken = new List<bool>();

    /// <summary>
    /// The saved profile names and, index for index, whether a player here has picked one.
    /// </summary>
    public static List<string> ProfileNames { get { return profileNames; } }
    public static List<bool> NameTaken { get { return nameTaken; } }

    private int slotCount;
    // The slot the computer plays in Practice, otherwise -1.
    private int computerSlot = -1;
    private bool online;
    // Online, the one slot this machine plays.
    private int localSlot = -1;

    private PF_Character[] selections = new PF_Character[0];
    private int[] palettes = new int[0];
    private int[] playerControlAssignments = new int[0];
    private PF_GameSetupPlayer.State[] lastStates;

    // Set when leaving for game rules or stage select, so coming back keeps every pick.
    private bool resuming;
    private bool canStart;
    private bool pendingComputerPick;
    private bool pendingDifficulty;
    // Leaving the screen waits for the end of the frame, so the next screen does not read the
    // same press.
    private System.Action pendingLeave;

    /// <summary>
    /// The Rewired player id of each slot, -1 for the computer and the online opponent.
    /// </summary>
    public int[] PlayerControlAssignments { get { return playerControlAssignments; } }

    public HoldButton BackButton { get { return backButton; } }

    void Awake()
    {
        instance = this;

        // Falls back to children when not assigned.
        if (characterGrid == null)
        {
            characterGrid = GetComponentInChildren<SquareGraph>(true);
        }
        if (backButton == null)
        {
            backButton = GetComponentInChildren<HoldButton>(true);
        }
        lastStates = new PF_GameSetupPlayer.State[setupPlayers.Length];

        base.Awake();
    }

    public override void Enter()
    {
        base.Enter();

        if (moveCursorSound == null)
            moveCursorSound = PF_SoundBank.MenuCycle;

        if (!resuming)
        {
            Setup();
        }
        resuming = false;

        // Handicaps come from the game rules: even slots play on the left.
        for (int i = 0; i < slotCount; i++)
        {
            characterPanels[i].SetHandicap(i % 2 == 0 ? GameManager.PlayerHandicapLeft : GameManager.PlayerHandicapRight);
        }
    }

    /// <summary>
    /// A fresh start for the selected mode: every slot empty, waiting for its player.
    /// </summary>
    void Setup()
    {
        string mode = GameManager.SelectedMode;
        online = mode == "Online";
        if (mode == "Endless" || mode == "Targets")
            slotCount = 1;
        else if (mode == "Doubles")
            slotCount = 4;
        else
            slotCount = 2;
        computerSlot = (mode == "Practice") ? 1 : -1;
        numHumanPlayers = (computerSlot >= 0) ? slotCount - 1 : slotCount;
        localSlot = online ? (PhotonNetwork.isMasterClient ? 0 : 1) : -1;

        selections = new PF_Character[slotCount];
        palettes = new int[slotCount];
        playerControlAssignments = new int[slotCount];
        for (int i = 0; i < slotCount; i++)
        {
            playerControlAssignments[i] = -1;
        }

        LoadNames();

        for (int i = 0; i < setupPlayers.Length; i++)
        {
            bool used = i < slotCount;
            PF_GameSetupPlayer setupPlayer = setupPlayers[i];
            setupPlayer.panel = characterPanels[i];
            setupPlayer.playerSlot = i;
            setupPlayer.characterSlot = i;
            setupPlayer.AI = i == computerSlot;
            setupPlayer.CurrentState = PF_GameSetupPlayer.State.WAITING_TO_JOIN;
            lastStates[i] = PF_GameSetupPlayer.State.WAITING_TO_JOIN;
            // Photon player ids start at 1: slot 0 belongs to the master, slot 1 to the one who
            // joins.
            if (online)
            {
                setupPlayer.photonView.ownerId = i + 1;
            }

            cursors[i].gameObject.SetActive(false);

            characterPanels[i].gameObject.SetActive(used);
            if (used)
            {
                characterPanels[i].Reset();
                characterPanels[i].SetToggleInstructions(-1);
                characterPanels[i].PlayerJoined(false);
                // Four panels only fit in the compact layout.
                if (slotCount > 2)
                {
                    characterPanels[i].SetCompact();
                }
            }
        }

        aiDifficulty.gameObject.SetActive(false);
        ShowStartGameLabel(false);
        canStart = false;
        pendingComputerPick = false;
        pendingDifficulty = false;
        pendingLeave = null;

        // Anyone may hold Back to leave until they pick a fighter.
        backButton.EnableAllPlayers();
    }

    public override void ReceiveInput()
    {
        // Each slot's PF_GameSetupPlayer reads its own player.
    }

    public override void ChangeSelected(int s)
    {
    }

    public override void OptionSelected(int option)
    {
    }

    /// <summary>
    /// Runs after every slot has read its input this frame: players join and leave here, the
    /// steps that a press must not carry into start, and the start becomes possible one frame
    /// after the start label shows.
    /// </summary>
    void LateUpdate()
    {
        if (pendingLeave != null)
        {
            System.Action leave = pendingLeave;
            pendingLeave = null;
            leave();
            if (!gameObject.activeSelf)
                return;
        }

        CheckLeaving();
        CheckJoining();

        if (pendingComputerPick)
        {
            pendingComputerPick = false;
            StartComputerPick();
        }
        if (pendingDifficulty)
        {
            pendingDifficulty = false;
            aiDifficulty.Activate();
        }

        canStart = startGameLabel.gameObject.activeSelf && AllReady();

        for (int i = 0; i < setupPlayers.Length; i++)
        {
            lastStates[i] = setupPlayers[i].CurrentState;
        }
    }

    /// <summary>
    /// Rewired player n joins slot n with Submit; online, this machine's player 0 joins its own
    /// slot.
    /// </summary>
    void CheckJoining()
    {
        for (int i = 0; i < slotCount; i++)
        {
            if (!IsLocalHumanSlot(i) || setupPlayers[i].CurrentState != PF_GameSetupPlayer.State.WAITING_TO_JOIN)
                continue;

            Player player = ReInput.players.GetPlayer(online ? 0 : i);
            if (player.GetButtonDown("Submit"))
            {
                JoinSlot(i, player);
            }
        }
    }

    /// <summary>
    /// Back from a player still choosing (and not just put back to choosing this frame) frees
    /// their slot.
    /// </summary>
    void CheckLeaving()
    {
        for (int i = 0; i < slotCount; i++)
        {
            if (!IsLocalHumanSlot(i))
                continue;

            PF_GameSetupPlayer setupPlayer = setupPlayers[i];
            if (setupPlayer.CurrentState == PF_GameSetupPlayer.State.SELECTING_CHARACTER && lastStates[i] == PF_GameSetupPlayer.State.SELECTING_CHARACTER
                && setupPlayer.RewiredPlayer.GetButtonDown("Back"))
            {
                LeaveSlot(i);
            }
        }
    }

    bool IsLocalHumanSlot(int slot)
    {
        return slot != computerSlot && (!online || slot == localSlot);
    }

    void JoinSlot(int slot, Player player)
    {
        setupPlayers[slot].RewiredPlayer = player;
        playerControlAssignments[slot] = player.id;
        setupPlayers[slot].PlayerJoined();
        ShowSlot(slot);

        AudioManager.PlayOneShot2D(PF_SoundBank.instance.playerJoined, true);
    }

    void LeaveSlot(int slot)
    {
        setupPlayers[slot].CurrentState = PF_GameSetupPlayer.State.WAITING_TO_JOIN;
        playerControlAssignments[slot] = -1;
        selections[slot] = null;

        characterPanels[slot].Reset();
        characterPanels[slot].SetToggleInstructions(-1);
        characterPanels[slot].PlayerJoined(false);
        cursors[slot].gameObject.SetActive(false);
        UpdateCursorOverlap();
        ShowStartGameLabel(false);

        AudioManager.PlayOneShot2D(PF_SoundBank.MenuCycle, true);
    }

    /// <summary>
    /// Shows a slot that has just been taken: its panel, and its cursor on the first node.
    /// </summary>
    void ShowSlot(int slot)
    {
        characterPanels[slot].PlayerJoined(true);

        cursors[slot].gameObject.SetActive(true);
        cursors[slot].SelectNode(characterGrid.nodes[0]);
        palettes[slot] = 0;
        ShowHovered(slot);
        UpdateCursorOverlap();
    }

    /// <summary>
    /// Online: the opponent has arrived and takes the other slot. Their input comes over the
    /// network.
    /// </summary>
    public void PlayerJoined()
    {
        int remote = (localSlot == 0) ? 1 : 0;
        if (setupPlayers[remote].CurrentState != PF_GameSetupPlayer.State.WAITING_TO_JOIN)
            return;

        setupPlayers[remote].RewiredPlayer = ReInput.players.GetPlayer(remote);
        setupPlayers[remote].PlayerJoined();
        ShowSlot(remote);

        AudioManager.PlayOneShot2D(PF_SoundBank.instance.playerJoined, true);
    }

    /// <summary>
    /// Practice: once the player has picked, they pick the computer's fighter with the computer's
    /// cursor. Their own slot waits meanwhile.
    /// </summary>
    void StartComputerPick()
    {
        PF_GameSetupPlayer human = setupPlayers[0];
        human.CurrentState = PF_GameSetupPlayer.State.CHANGING_DIFFICULTY;

        PF_GameSetupPlayer computer = setupPlayers[computerSlot];
        computer.RewiredPlayer = human.RewiredPlayer;
        computer.PlayerJoined();
        ShowSlot(computerSlot);
    }

    /// <summary>
    /// Shows the fighter under the slot's cursor, or why there is none.
    /// </summary>
    void ShowHovered(int slot)
    {
        PF_CharacterSelectPanel panel = characterPanels[slot];
        PF_CharacterSelectButton button = cursors[slot].MyNode.GetComponent<PF_CharacterSelectButton>();

        if (button == null)
        {
            panel.SetComingSoon();
        }
        else if (!button.Available)
        {
            panel.SetDemo();
        }
        else if (button.character == null)
        {
            panel.SetRandom();
        }
        else
        {
            panel.SetCharacter(button);
            ShowPalette(slot, button.character);
        }
    }

    void ShowPalette(int slot, PF_Character character)
    {
        characterPanels[slot].characterPortrait.material = character.palettes[palettes[slot]].material;
    }

    public void MoveCursor(int cursorSlot, SquareNode.Adjacency direction)
    {
        PF_CharacterSelectCursor slotCursor = cursors[cursorSlot];
        SquareNode next = slotCursor.MyNode.neighbors[(int)direction];
        // A missing neighbour is the edge of the grid.
        if (next == null)
            return;

        slotCursor.SelectNode(next);
        // Each fighter starts on its first palette.
        palettes[cursorSlot] = 0;
        ShowHovered(cursorSlot);
        UpdateCursorOverlap();

        AudioManager.PlayOneShot2D(moveCursorSound, true);
    }

    /// <summary>
    /// Where cursors share a node, only the first one's highlights show.
    /// </summary>
    void UpdateCursorOverlap()
    {
        for (int i = 0; i < cursors.Length; i++)
        {
            if (!cursors[i].gameObject.activeSelf)
                continue;

            bool covered = false;
            for (int j = 0; j < i; j++)
            {
                if (cursors[j].gameObject.activeSelf && cursors[j].MyNode == cursors[i].MyNode)
                    covered = true;
            }
            cursors[i].EnableOverlap(!covered);
        }
    }

    /// <summary>
    /// Steps to the next palette of the fighter under the cursor that the level has unlocked,
    /// wrapping round.
    /// </summary>
    public void SwapPalette(int cursorSlot)
    {
        PF_CharacterSelectButton button = cursors[cursorSlot].MyNode.GetComponent<PF_CharacterSelectButton>();
        if (button == null || !button.Available || button.character == null)
            return;

        do palettes[cursorSlot] = (palettes[cursorSlot] + 1) % button.character.palettes.Length;
        while (!PF_UnlockManager.IsPaletteUnlocked(button.character, palettes[cursorSlot]));
        ShowPalette(cursorSlot, button.character);

        AudioManager.PlayOneShot2D(moveCursorSound, true);
    }

    /// <summary>
    /// Picks the fighter under the cursor for the player slot. Locked fighters (not available in
    /// the demo) and fighters still to come are refused. Random picks among the available ones.
    /// </summary>
    public bool SelectCharacter(int playerSlot, int characterSlot)
    {
        PF_CharacterSelectButton button = cursors[characterSlot].MyNode.GetComponent<PF_CharacterSelectButton>();
        if (button == null || !button.Available)
        {
            AudioManager.PlayOneShot2D(PF_SoundBank.instance.invalidSelection, true);
            return false;
        }

        PF_Character character = button.character;
        if (character == null)
        {
            character = GetRandomCharacter();
            palettes[characterSlot] = 0;
        }

        selections[playerSlot] = character;
        palettes[playerSlot] = palettes[characterSlot];
        characterPanels[playerSlot].Ready(true);

        AudioManager.PlayOneShot2D(PF_SoundBank.OptionConfirmed, true);

        // The next step waits for the end of the frame, so this press is not read by it.
        if (playerSlot == computerSlot)
        {
            pendingDifficulty = true;
        }
        else if (computerSlot >= 0 && setupPlayers[computerSlot].CurrentState == PF_GameSetupPlayer.State.WAITING_TO_JOIN)
        {
            pendingComputerPick = true;
        }
        else if (AllReady())
        {
            ShowStartGameLabel(true);
        }
        return true;
    }

    PF_Character GetRandomCharacter()
    {
        List<PF_Character> available = new List<PF_Character>();
        foreach (SquareNode node in characterGrid.nodes)
        {
            PF_CharacterSelectButton button = node.GetComponent<PF_CharacterSelectButton>();
            if (button != null && button.Available && button.character != null)
            {
                available.Add(button.character);
            }
        }
        return available[Random.Range(0, available.Count)];
    }

    public void DeselectCharacter(int playerSlot)
    {
        selections[playerSlot] = null;
        characterPanels[playerSlot].Ready(false);
        ShowStartGameLabel(false);

        if (playerSlot == computerSlot)
        {
            pendingDifficulty = false;
            aiDifficulty.gameObject.SetActive(false);
        }

        AudioManager.PlayOneShot2D(PF_SoundBank.MenuCycle, true);
    }

    /// <summary>
    /// Backing out of the difficulty puts the computer's fighter back up for choosing.
    /// </summary>
    public void PracticeAIDeselectCharacter()
    {
        DeselectCharacter(computerSlot);
        PF_GameSetupPlayer computer = setupPlayers[computerSlot];
        computer.CurrentState = PF_GameSetupPlayer.State.SELECTING_CHARACTER;
        backButton.AddPlayer(computer.RewiredPlayer);
    }

    bool AllReady()
    {
        if (slotCount == 0)
            return false;
        for (int i = 0; i < slotCount; i++)
        {
            if (selections[i] == null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// An empty text shows the usual wording.
    /// </summary>
    public void ShowStartGameLabel(bool show, string text = "")
    {
        startGameLabel.gameObject.SetActive(show);
        if (show)
        {
            startGameLabel.text = string.IsNullOrEmpty(text) ? startGameText : text;
        }
        else
        {
            canStart = false;
        }
    }

    public void ToggleInfo(int playerSlot)
    {
        characterPanels[playerSlot].ToggleInfo();
    }

    /// <summary>
    /// Game rules come back to this screen with every pick kept.
    /// </summary>
    public void OpenGameRules()
    {
        pendingLeave = LeaveForGameRules;
    }

    void LeaveForGameRules()
    {
        resuming = true;
        PF_GameModeOptionsUI.instance.ReturnMenu = this;
        PF_GameModeOptionsUI.instance.Enter();
        Exit();
    }

    /// <summary>
    /// Only once the start label has shown with every slot ready.
    /// </summary>
    public void StartGame()
    {
        if (!canStart)
            return;

        canStart = false;
        pendingLeave = LeaveForStageSelect;
    }

    /// <summary>
    /// Hands every slot's fighter, palette and (for people) Rewired player to gameplay, then opens
    /// stage select. A slot put back to choosing in the same frame holds the start back.
    /// </summary>
    void LeaveForStageSelect()
    {
        if (!AllReady())
            return;

        for (int i = 0; i < slotCount; i++)
        {
            GameManager.TransferData[PF_GameplayManager.CHARACTER_SELECTION + i] = selections[i].gameObject;
            GameManager.TransferData[PF_GameplayManager.PALETTE + i] = palettes[i];
            // No controller makes the slot the computer's.
            if (playerControlAssignments[i] >= 0)
            {
                GameManager.TransferData["ControllerAssignment" + i] = playerControlAssignments[i];
            }
            else
            {
                GameManager.TransferData.Remove("ControllerAssignment" + i);
            }
        }

        AudioManager.PlayOneShot2D(PF_SoundBank.OptionConfirmed, true);

        resuming = true;
        Exit();
        PF_StageSelectUI.instance.Enter();
    }

    public void ReturnToMenu()
    {
        pendingLeave = LeaveForMenu;
    }

    void LeaveForMenu()
    {
        resuming = false;
        Exit();
        PF_PlayMenu.instance.Enter();
    }

    void LoadNames()
    {
        if (ES2.Exists(PROFILE_NAMES))
        {
            profileNames = new List<string>(ES2.LoadArray<string>(PROFILE_NAMES, GameManager.Settings));
        }

        // No name is taken at the start.
        nameTaken.Clear();
        foreach (string s in profileNames)
        {
            nameTaken.Add(false);
        }
    }

    /// <summary>
    /// A new name is taken by the player who typed it, and saved straight away.
    /// </summary>
    public void AddName(string s)
    {
        profileNames.Add(s);
        nameTaken.Add(true);

        ES2.Save(profileNames.ToArray(), PROFILE_NAMES, GameManager.Settings);

        UpdateTaken();
    }

    public void NameSelected(int index, bool taken)
    {
        nameTaken[index] = taken;

        UpdateTaken();
    }

    public void NameSelected(string name, bool taken)
    {
        int index = profileNames.IndexOf(name);
        if (index >= 0)
        {
            NameSelected(index, taken);
        }
    }

    /// <summary>
    /// Open name lists show the new taken flags, so no two players pick the same name.
    /// </summary>
    void UpdateTaken()
    {
        foreach (PF_CharacterSelectPanel panel in characterPanels)
        {
            if (panel.profileSelector != null && panel.profileSelector.gameObject.activeSelf)
            {
                panel.profileSelector.UpdateTaken(nameTaken.ToArray());
            }
        }
    }
}
