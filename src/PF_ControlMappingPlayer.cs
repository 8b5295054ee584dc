/*
 * Runs one player's panel in the control-mapping menu through four stages: waiting for Submit,
 * choosing or creating a profile name, typing a new name on the on-screen keyboard, and remapping
 * inputs. SetDisplayState is the single switch: it shows the panel whose array index equals the
 * new state, then tells the matching child UI or the parent menu. The parent menu holds the shared
 * profile names and taken flags, and this component reports picks, additions, releases and
 * deletions back to it. Setup must run before Show, because the PRESS_ANY_KEY and SELECT_PROFILE
 * stages both use parentMenu.
 */
using UnityEngine;

public class PF_ControlMappingPlayer : MonoBehaviour {

	/// <summary>
	/// Enum values double as indexes into displayPanels, so the panel order in that array must
	/// follow this order.
	/// </summary>
	public enum DisplayState
	{
		PRESS_ANY_KEY,
		SELECT_PROFILE,
		MAP_INPUT,
		KEYBOARD
	}

	private PF_ControlMappingUI mapper;
	private PF_ProfileSelectionUI profileSelecter;
	private PF_OnScreenKeyboard keyboard;

	public int playerSlot = 0;
	private Rewired.Player player;
	private Rewired.Controller controller;

	public PF_ControlMappingMenu parentMenu;

	private int profileIndex = 0;
	private string profileName;


	private DisplayState displayState;
	public GameObject[] displayPanels;

	void Awake()
	{
		// Start fetches the player again, so a playerSlot changed between Awake and Start is the
		// one used.
		player = Rewired.ReInput.players.GetPlayer(playerSlot);
		mapper = GetComponentInChildren<PF_ControlMappingUI>();
		profileSelecter = GetComponentInChildren<PF_ProfileSelectionUI>();
		keyboard = GetComponentInChildren<PF_OnScreenKeyboard>();
	}

	void Start()
	{
		player = Rewired.ReInput.players.GetPlayer(playerSlot);
	}

	void Update()
	{
		// Only the first stage polls input here; every later stage moves on only through the
		// public methods below.
		if(displayState == DisplayState.PRESS_ANY_KEY && player != null)
		{
			if (player.GetButtonDown ("Submit"))
			{
				SetDisplayState (DisplayState.SELECT_PROFILE);
			}

		}
	}

	public void Show()
	{
		gameObject.SetActive (true);
		SetDisplayState (DisplayState.PRESS_ANY_KEY);
	}

	public void Setup(PF_ControlMappingMenu m)
	{
		parentMenu = m;
	}

	public void SetDisplayState(DisplayState s)
	{
		displayState = s;
		for (int i = 0; i < displayPanels.Length; i++)
		{
			// For example, MAP_INPUT is 2, so only displayPanels[2] stays active; a panel at index
			// 4 or above is never shown.
			displayPanels [i].SetActive (s == (DisplayState)i);
		}

		if (s == DisplayState.KEYBOARD)
		{
			keyboard.Show ("What's Your Name?", 12);
		}

		else if (s == DisplayState.SELECT_PROFILE)
		{
			// The current name is released before NameTaken is copied, so any change the parent
			// makes to the flags is passed to the selector.
			DeselectCurrentName ();
			profileSelecter.Show(parentMenu.ProfileNames.ToArray(), parentMenu.NameTaken.ToArray());
		}
		else if (s == DisplayState.MAP_INPUT)
		{
			mapper.Show (profileName);
		}
		else if(s == DisplayState.PRESS_ANY_KEY)
		{
			DeselectCurrentName ();
			parentMenu.PlayerStoppedMapping (player);
		}
		if (s == DisplayState.MAP_INPUT)
		{
			// Mapping takes this player off the hold-back button until they are back at the start.
			parentMenu.PlayerStartedMapping (player);
		}
	}

	/// <summary>
	/// Back moves one stage toward the start: KEYBOARD and MAP_INPUT return to SELECT_PROFILE,
	/// SELECT_PROFILE returns to PRESS_ANY_KEY, and PRESS_ANY_KEY does nothing.
	/// </summary>
	public void BackPressed()
	{
		switch (displayState)
		{
		
		case DisplayState.KEYBOARD:
			SetDisplayState (DisplayState.SELECT_PROFILE);
			break;
		
		case DisplayState.MAP_INPUT:
			SetDisplayState (DisplayState.SELECT_PROFILE);
			break;

		case DisplayState.SELECT_PROFILE:
			SetDisplayState (DisplayState.PRESS_ANY_KEY);
			break;

		default:
			break;
		}

	}

	public void UpdateTaken(bool[] taken)
	{
		profileSelecter.UpdateTaken (taken);
	}

	public void OpenKeyboardForName()
	{
		SetDisplayState (DisplayState.KEYBOARD);
	}

	public void NameSelected(int index)
	{
		profileIndex = index;
		// The chosen name reaches the mapper before MAP_INPUT is entered, because SetDisplayState
		// passes profileName to mapper.Show.
		mapper.PlayerName = profileName = parentMenu.ProfileNames[profileIndex];
		SetDisplayState (DisplayState.MAP_INPUT);
		parentMenu.NameSelected (index, true);
	}

	public void DeselectCurrentName()
	{
		// Looks up the selector's confirmed name in the parent's list; if it is not there (-1),
		// nothing is released.
		int index = parentMenu.ProfileNames.FindIndex (x => x == profileSelecter.ConfirmedName);
		if (index >= 0)
		{
			parentMenu.NameSelected (index, false);
		}
	}

	public void DeleteName()
	{
		// The selector's cursor is one ahead of ProfileNames, so selection 1 deletes name 0.
		Debug.Log ("Delete Name: " + parentMenu.ProfileNames[profileSelecter.curSelection-1]);
		string nameToDelete = parentMenu.ProfileNames [profileSelecter.curSelection-1];
		parentMenu.DeleteName (nameToDelete);
		
		((Rewired.Data.UserDataStore_Profile)Rewired.ReInput.userDataStore).DeletePlayer (playerSlot, nameToDelete);
		
		AudioManager.PlayOneShot2D (PF_SoundBank.instance.invalidSelection, true);
	}

	public void UpdateNames(string[] s, bool[] b)
	{
		profileSelecter.SetupNames (s, b);
	}

	public void MappingComplete()
	{
		SetDisplayState (DisplayState.PRESS_ANY_KEY);
	}

	public void SubmitName(string s)
	{
		// The check is an exact, case-sensitive match; a duplicate keeps the keyboard open and
		// only shows a message.
		if (parentMenu.ProfileNames.Contains (s))
		{
			keyboard.ShowMessage ("Names already taken! Try again!");
		}
		else
		{
			profileName = s;
			// Setting ConfirmedName lets DeselectCurrentName find and release this name later.
			profileSelecter.ConfirmedName = mapper.PlayerName = s;
			SetDisplayState (DisplayState.MAP_INPUT);
			parentMenu.AddName(s);
		}
	}

	public void CancelName()
	{
		SetDisplayState (DisplayState.SELECT_PROFILE);
	}
}
