/*
 * Drives one player's seat on the networked character-select screen as a small state machine.
 * Update reads Rewired input only on the owning client. Submit, back and cursor moves go out as
 * Photon RPCs to all clients, so every copy runs the same state change, while info, options,
 * palette and profile actions stay local. The handlers call the PF_GameSetupUI singleton using
 * playerSlot or characterSlot. The CurrentState setter keeps the panel's instruction hints in step
 * as profile naming, keyboard entry and control mapping move the seat away from READY and back.
 */
using UnityEngine;
using Rewired;
using Rewired.Data;
using UnityEngine.EventSystems;

public class PF_GameSetupPlayer : Photon.PunBehaviour{
    public PF_GameSetupUI.ControllerResponse SubmitResponse;
    public PF_GameSetupUI.ControllerResponse BackResponse;
    private Player player;
    public int playerSlot;
    public int characterSlot;
    bool isAI;
    public Player RewiredPlayer
    {
        get { return player; }
        set { player = value; }
    }
    public bool AI { get { return isAI; } set { isAI = value; } }
    public bool SelectingCharacter
    {
        get { return state == State.SELECTING_CHARACTER; }
    }
    State state;
    public enum State
    {
        WAITING_TO_JOIN,
        SELECTING_CHARACTER,
        READY,
        CHANGING_DIFFICULTY,
        MAPPING_CONTROLS,
        PROFILE_SELECTION
    }
    public State CurrentState
    {
        get { return state; }
        // Only SELECTING_CHARACTER and READY change the hints: 0 while choosing, 1 for a ready
        // human and -1 for a ready AI. Other states leave the panel's hints as they were.
        set {
            state = value;
            if(value == State.SELECTING_CHARACTER)
            {
                panel.SetToggleInstructions(0);
            }
            if (value == State.READY)
            {
                if (!isAI)
                {
                    panel.SetToggleInstructions(1);
                }
                else panel.SetToggleInstructions(-1);
            }

        }
    }
    public PF_CharacterSelectPanel panel;
    void Awake()
    {

    }
    void Start()
    {
        SubmitResponse = SubmitDelegate;
        BackResponse = BackDelegate;
        // Hooks the mapper's completion to MappingCallback so that finishing control mapping
        // brings this seat back to READY.
        if(panel != null && panel.controlMapper != null)
        {
            panel.controlMapper.mappingComplete = this.MappingCallback;
        }
    }
    void Update()
    {
        // Only the owner reads input; other clients learn of its actions through the RPCs sent
        // from ReceiveInput.
        if (photonView.isMine)
        {
            ReceiveInput();
        }
    }
    [PunRPC]
    void SubmitDelegate()
    {
        // SelectCharacter can refuse by returning false, which leaves the seat selecting. On
        // success the field is written directly, so the CurrentState setter's hint update does not
        // run here, and the player is removed from the back button's list.
        if(state == State.SELECTING_CHARACTER)
        {
            bool selected = PF_GameSetupUI.instance.SelectCharacter(playerSlot, characterSlot);
            if (selected)
            {
                state = State.READY;
                PF_GameSetupUI.instance.BackButton.RemovePlayer(player);
            }
        }else if(state == State.READY)
        {
            // A second submit while READY asks the setup UI to start the match.
            PF_GameSetupUI.instance.StartGame();
        }
    }
    [PunRPC]
    void BackDelegate()
    {
        // Undoes a ready selection and puts the player back on the back button's list. An AI seat
        // that is still selecting leaves to the menu instead.
        if(state == State.READY)
        {
            PF_GameSetupUI.instance.DeselectCharacter(playerSlot);
            state = State.SELECTING_CHARACTER;
            PF_GameSetupUI.instance.BackButton.AddPlayer(player);
        }else if(state == State.SELECTING_CHARACTER && AI)
        {
            PF_GameSetupUI.instance.ReturnToMenu();
            PF_GameSetupUI.instance.BackButton.AddPlayer(player);
        }
    }
    [PunRPC]
    void MoveCursor(SquareNode.Adjacency direction)
    {
        // Runs on every client through the RPC and moves the cursor for characterSlot, not
        // playerSlot.
        PF_GameSetupUI.instance.MoveCursor(characterSlot, direction);
    }
    void InfoDelegate()
    {
        PF_GameSetupUI.instance.ToggleInfo(playerSlot);
        
    }


    SquareNode.Adjacency direction = SquareNode.Adjacency.NONE;
    float playerInputTimer;
    const float CHANGE_DELAY = 0.3f;
    bool submitPressed;
    bool cancelPressed;
    public void ReceiveInput()
    {
        // No input is read while waiting to join, mapping controls or choosing a profile.
        if (state != State.WAITING_TO_JOIN && state != State.MAPPING_CONTROLS && state != State.PROFILE_SELECTION)
        {
            submitPressed = false;
            cancelPressed = false;
            if (player.GetButtonDown("Submit"))
            {
                // PhotonTargets.All includes this client, so every copy of the seat advances the
                // same way.
                this.photonView.RPC("SubmitDelegate", PhotonTargets.All);
            }
            if (player.GetButtonDown("Back"))
            {
                this.photonView.RPC("BackDelegate", PhotonTargets.All);
            }
            if (player.GetButtonDown("Info"))
            {
                // Info and Options run only on this client and are not sent over the network.
                InfoDelegate();
            }
            if (player.GetButtonDown("Options"))
            {
                PF_GameSetupUI.instance.OpenGameRules();
            }
            if (SelectingCharacter)
            {
                if (player.GetButtonDown("SwapPalette") && state == State.SELECTING_CHARACTER)
                {
                    PF_GameSetupUI.instance.SwapPalette(characterSlot);
                }
               
                float horizontal = player.GetAxis("Horizontal");
                float vertical = player.GetAxis("Vertical");
                // Both axes under 0.01 count as released. Otherwise the larger magnitude picks the
                // axis, and a tie goes to vertical. For example, horizontal 0.5 and vertical -0.7
                // give SOUTH.
                if (Mathf.Abs(horizontal) < 0.01f && Mathf.Abs(vertical) < 0.01f)
                {
                    direction = SquareNode.Adjacency.NONE;
                }
                else if (Mathf.Abs(horizontal) > Mathf.Abs(vertical))
                {
                    if (horizontal < 0)
                    {
                        direction = SquareNode.Adjacency.WEST;
                    }
                    else if (horizontal > 0)
                    {
                        direction = SquareNode.Adjacency.EAST;
                    }
                    
                }
                else
                {
                    if (vertical < 0)
                    {
                        direction = SquareNode.Adjacency.SOUTH;
                    }
                    else if (vertical > 0)
                    {
                        direction = SquareNode.Adjacency.NORTH;
                    }
                }
                if (direction != SquareNode.Adjacency.NONE)
                {
                    // The timer is 0 after a release, so the first tilt moves the cursor at once.
                    // Holding then repeats every CHANGE_DELAY: 0.3 s, giving about three moves in
                    // 0.6 s.
                    playerInputTimer -= Time.deltaTime;
                    if (playerInputTimer <= 0)
                    {
                        playerInputTimer = CHANGE_DELAY;
                        this.photonView.RPC("MoveCursor", PhotonTargets.All, direction);
                    }
                }
                else
                {
                    playerInputTimer = 0;
                }
            }
            else
            {
                // Once a human is ready, SwapPalette opens profile selection instead of swapping
                // palettes.
                if(!isAI)
                {
                    if (player.GetButtonDown("SwapPalette") && state == State.READY)
                    {
                        OpenProfileNameSelector();
                    }
                }

            }


        }
    }
    void ProcessInputs()
    {
        if (submitPressed)
        {
            if (SubmitResponse != null) SubmitResponse();
            submitPressed = false;
        }
        if (cancelPressed)
        {
            if (BackResponse != null) BackResponse();
            cancelPressed = false;
        }
        if (direction != SquareNode.Adjacency.NONE)
        {
            playerInputTimer -= Time.deltaTime;
            if (playerInputTimer <= 0)
            {
                playerInputTimer = CHANGE_DELAY;

                MoveCursor(direction);
            }
        }
        else { playerInputTimer = 0; }
    }



    public void PlayerJoined()
    {
        CurrentState = State.SELECTING_CHARACTER;
        
        if(RewiredPlayer != null)
        {
            // Only the first controller sets up the input display because the loop breaks after
            // one pass. A player with no controllers leaves the display unset.
            foreach (Controller c in RewiredPlayer.controllers.Controllers)
            {
                panel.SetupInputDisplays(c.type, c.name);
                break;
            }
        }else
        {
            // Without a Rewired player, the display falls back to a joystick with an empty name.
            panel.SetupInputDisplays(ControllerType.Joystick, string.Empty);
        }
        
    }

    public void OpenProfileNameSelector()
    {
        CurrentState = State.PROFILE_SELECTION;
        // A name confirmed earlier is sent again with false before the selector opens.
        if(!string.IsNullOrEmpty(panel.profileSelector.ConfirmedName))
        {
            PF_GameSetupUI.instance.NameSelected(panel.profileSelector.ConfirmedName, false);
        }
        PF_GameSetupUI.instance.characterPanels[playerSlot].OpenProfileNameSelection();
    }

    public void ProfileSelectCancel()
    {
        CurrentState = State.READY;
        panel.CloseProfileNameSelection();
    }

    public void SubmitName(string s)
    {
       // A duplicate name plays the invalid-selection sound and leaves the state unchanged.
       if(PF_GameSetupUI.ProfileNames.Contains(s))
        {
            AudioManager.PlayOneShot2D(PF_SoundBank.instance.invalidSelection, true);
        }else
        {
            PF_GameSetupUI.instance.AddName(s);
            panel.profileSelector.ConfirmedName = s;
            // The new name is taken to be the last entry of ProfileNames after AddName, hence
            // Count - 1.
            NameSelected(PF_GameSetupUI.ProfileNames.Count - 1);
        }
    }

    public void NameSelected(int index)
    {
        PF_GameSetupUI.instance.NameSelected(index, true);
        string profileName = PF_GameSetupUI.ProfileNames[index];
        // The name is stored per seat: slot 2 writes the key "PlayerName2" and replaces any
        // earlier name. The cast on the next line needs ReInput.userDataStore to be a
        // UserDataStore_Profile, or it throws InvalidCastException.
        GameManager.TransferData["PlayerName" + playerSlot] = profileName;
        ((UserDataStore_Profile)ReInput.userDataStore).LoadPlayer(player.id, profileName);
        PF_GameSetupUI.instance.characterPanels[playerSlot].NameSelectConfirm(index);
        // Returning to READY ends profile selection and restores the ready hints.
        CurrentState = State.READY;
    }



    public void OpenKeyboardForName()
    {
        // Swaps the name list for the keyboard; KeyboardCancel reverses this swap.
        panel.CloseProfileNameSelection();
        PF_GameSetupUI.instance.characterPanels[playerSlot].OpenKeyboardForProfile();
    }

    public void KeyboardCancel()
    {
        panel.CloseKeyboard();
        panel.OpenProfileNameSelection();
    }


    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
        }
        else
        {
        }
    }
    public void StartControlMapping()
    {
        CurrentState = State.MAPPING_CONTROLS;
        // Sets MAPPING_CONTROLS first so that ReceiveInput ignores input while the mapper runs.
        PF_GameSetupUI.instance.characterPanels[playerSlot].StartControlMapping();
    }

    void MappingCallback()
    {
        // Mapping ends by returning the seat to READY and showing the character panel again.
        CurrentState = State.READY;
        panel.gameObject.SetActive(true);
    }
}
