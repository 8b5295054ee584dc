/*
 * Runs the control mapping menu: while it updates, any unassigned non-mouse controller whose
 * button is pressed is given to the first player with neither a joystick nor a keyboard. Enter
 * loads saved profile names, clears their taken flags and sets up each PF_ControlMappingPlayer,
 * which then reads input itself. profileNames and nameTaken are parallel lists, index i of each
 * describing the same name; AddName and DeleteName save the names with ES2, and DeleteName and
 * NameSelected push the updated lists to every mapper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class PF_ControlMappingMenu : MenuBase {
    public PF_ControlMappingPlayer[] mappers;

    private Player activePlayer;

    private HoldButton backButton;

    public static PF_ControlMappingMenu instance;

    private ControllerOptions selectedController;
    private enum ControllerOptions { CONTROLLER, KEYBOARD }

    private int selectedNameIndex;

    private Mode mode;
    private enum Mode { PROFILE_SELECTION, CONTROLLER_SELECTION, INPUT_MAPPING }

    private List<string> profileNames = new List<string>();
    private List<bool> nameTaken = new List<bool>();

    public List<string> ProfileNames {
        get {
            return profileNames;
        }
    }

    public List<bool> NameTaken {
        get {
            return nameTaken;
        }
    }

    private void Awake() {
        // The static instance points at whichever menu woke last.
        instance = this;
        backButton = GetComponentInChildren<HoldButton>();

        base.Awake();
    }

    // Update is called once per frame
    void Update () {
        // Check for any new controllers joining the fray
        foreach(Rewired.Controller c in ReInput.controllers.Controllers) {
            if(ReInput.controllers.IsControllerAssigned(c.type, c.id)) {
                continue;
            }

            // It's open! Was this a button press?
            if(c.type != ControllerType.Mouse && c.GetAnyButtonDown()) {
                Player target = FindPlayerWithoutJoystick();
                if(target == null) {
                    // With no free player left, the remaining controllers are not checked this
                    // frame.
                    return;
                }

                target.controllers.AddController(c, false);

                AudioManager.PlayOneShot2D(PF_SoundBank.instance.playerJoined);
            }
        }
    }

    public override void Enter() {
        base.Enter();
        mode = Mode.PROFILE_SELECTION;

        // Load the player control profiles
        if (ES2.Exists("profiles?tag=Names"))
        {
            // If no saved names exist, the list from before is kept, which is empty on first
            // entry.
            profileNames = new List<string>(ES2.LoadArray<string>("profiles?tag=Names", GameManager.Settings));
        }

        // Don't show any of the names as taken at the start
        if(ProfileNames != null) {
            nameTaken.Clear();
            foreach(string s in profileNames) {
                nameTaken.Add(false);
            }
        }

        foreach(PF_ControlMappingPlayer p in mappers) {
            p.SetDisplayState(PF_ControlMappingPlayer.DisplayState.PRESS_ANY_KEY);

            p.Setup(this);
        }

        backButton.EnableAllPlayers();
    }

    public override void ReceiveInput() {
        // This is not called. Player input directly
    }

    public override void ChangeSelected(int s)
    {
        // Selection moves reach the base menu only in CONTROLLER_SELECTION; Enter sets
        // PROFILE_SELECTION, so they are ignored until the mode changes.
        if (mode == Mode.PROFILE_SELECTION)
            return;
        else if (mode == Mode.CONTROLLER_SELECTION) 
            base.ChangeSelected(s);
        else
            return;
    }

    public override void OptionSelected(int option)
    {
        switch(option)
        {
            case (int)ControllerOptions.CONTROLLER:
                selectedController = ControllerOptions.CONTROLLER;
                break;
            case (int)ControllerOptions.KEYBOARD:
                selectedController = ControllerOptions.KEYBOARD;
                break;
            default:
                break;
        }
    }

    public void ReturnToMenu()
    {
        Exit();
        PF_OptionsMenu.instance.Enter();
    }

    private Player FindPlayerWithoutJoystick() {
        IList<Player> players = ReInput.players.Players;
        for(int i = 0; i < players.Count; i++) {
            // Players are checked in list order, so the lowest-index free player gets the new
            // controller.
            if(players[i].controllers.joystickCount <= 0 && !players[i].controllers.hasKeyboard) {
                return players[i];
            }
        }

        return null;
    }

    public void PlayerStartedMapping(Player p) {
        // A player who starts mapping is taken off the back button's players and added back in
        // PlayerStoppedMapping, so their input while mapping does not count toward leaving.
        backButton.RemovePlayer(p);
    }

    public void PlayerStoppedMapping(Player p) {
        backButton.AddPlayer(p);
    }

    public void AddName(string s) {
        profileNames.Add(s);
        // A newly added name starts out taken, and the add keeps nameTaken the same length as
        // profileNames.
        NameTaken.Add(true);

        ES2.Save(profileNames.ToArray(), "profiles?tag=Names", GameManager.Settings);
    }

    public void DeleteName(string s) {
        // The index is read before removal so the matching taken flag can be removed from the
        // parallel list.
        int index = ProfileNames.IndexOf(s);

        ProfileNames.Remove(s);
        NameTaken.RemoveAt(index);

        ES2.Save(profileNames.ToArray(), "profiles?tag=Names", GameManager.Settings);

        for (int i = 0; i < mappers.Length; i++) {
            mappers[i].UpdateNames(ProfileNames.ToArray(), NameTaken.ToArray());
        }
    }

    public void NameSelected(int index, bool s) {
        nameTaken[index] = s;

        foreach(PF_ControlMappingPlayer mapper in mappers) {
            mapper.UpdateTaken(nameTaken.ToArray());
        }
    }
}
