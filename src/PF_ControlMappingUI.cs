/*
 * Rebinds one player's Attack, Swap, Hype and CancelSwap actions with Rewired's InputMapper and
 * saves the result under a named profile. Show(name) loads that profile, takes the player's last
 * active controller and fills the labels from its "Default" map. Picking one of the first four
 * options starts a listening session in GetInput. While mapperListening is true, menu navigation
 * and Back are ignored; the mapped and timed-out events restore the label, hide the prompt, and
 * clear the flag at the end of the frame through MapperExit. Reset and Confirm save the player's
 * maps to the profile, while Back goes through Exit, which hides the screen and invokes
 * mappingComplete.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Rewired;
using System.Collections.Generic;
using UnityEngine.UI;

public class PF_ControlMappingUI : MenuBase {

	
	/// <summary>
	/// Order matches actionNames; MAX equals the action count (4) and marks the end in the
	/// step-through flow.
	/// </summary>
	public enum InputState
	{
		ATTACK,
		SWAP,
		HYPE,
		CANCEL_SWAP,
		MAX
	}

	public delegate void MappingCallback();

	public TextMeshProUGUI[] buttonLabels;
	public TextMeshProUGUI controllerType;
	public TextMeshProUGUI inputInstructions;

	public Image timeoutFill;
	public GameObject controlGroup;

	public int playerSlot = 0;
	private Rewired.Controller controller;
	

	/// <summary>
	/// Both arrays line up by index with buttonLabels and with the first four values of InputState
	/// and Options; actionNames must match the Rewired action names.
	/// </summary>
	private string[] actionNames = new string[] {"Attack", "Swap", "Hype", "CancelSwap"};
	private string[] actionDisplayNames = new string[] {"Attack", "Swap Blocks", "Hype Mode", "Cancel Swap"};

	private InputMapper mapper;
	private InputMapper.Context context;

	private const float DELAY_FOR_NEXT_INPUT = 2f;

	/// <summary>
	/// After a binding is captured, OptionSelected ignores calls for 0.1 s.
	/// </summary>
	private float inputBuffer = 0.1f;
	private float bufferTimer = 0;

	private PF_ControlMappingMenu parentMenu;

	private string playerName;

	private bool mapperListening = false;

	public MappingCallback mappingComplete;


	public GameObject[] displayPanels;
	
	public InputAction[] actions;
	private ControllerMap backupMap;

	public enum Options
	{
		ATTACK,
		SWAP,
		HYPE,
		CANCEL_SWAP,
		RESET,
		CONFIRM
	}

	public GameObject exitTarget;
	public string exitMessage;
	public string confirmMessage;

	/// <summary>
	/// Write-only; the name is used only when saving to the profile.
	/// </summary>
	public string PlayerName { set{ playerName = value; } }

	void Awake()
	{
		// The menu's player list holds just this slot's player, so players[0] is the one being
		// remapped.
		players = new List<Player>();
		players.Add (ReInput.players.GetPlayer (playerSlot));

		context = new InputMapper.Context (); 
		
		mapper = new InputMapper ();

		// The mapper gives up after 5 seconds, and conflict checking is turned off.
		mapper.options.timeout = 5;
		mapper.options.checkForConflicts = false;
		mapper.TimedOutEvent += Mapper_TimedOutEvent;
		mapper.InputMappedEvent += Mapper_InputMappedEvent;

	}

	void Update()
	{
		if (controlGroup.activeSelf)
		{
			// The fill grows as time runs out: with 2 s left of 5 it is 1 - 0.4 = 0.6.
			timeoutFill.fillAmount = 1 -(mapper.timeRemaining / mapper.options.timeout);
		}
		if (bufferTimer > 0)
		{
			bufferTimer -= Time.deltaTime;
		}

		// The cursor is snapped to the selected option every frame, matching its size when it has
		// a RectTransform.
		cursor.transform.position = optionObjects [curSelection].transform.position;

		RectTransform rt = cursor.GetComponent<RectTransform> ();
		if (rt != null)
		{
			rt.sizeDelta = optionObjects [curSelection].GetComponent<RectTransform> ().sizeDelta;
		}
		ReceiveInput ();
	}

	public override void ReceiveInput()
	{
		// While the mapper is listening, the menu reads no input, so the press being captured is
		// not also taken as navigation or Back.
		if (!mapperListening)
		{
			base.ReceiveInput();
		
			if (players [0].GetButtonDown ("Back"))
			{
				BackPressed();
			}
		}
	}

	public override void OptionSelected(int option)
	{
		if (bufferTimer > 0)
		{
			return;
		}
		
		// Values below RESET (4) are the four actions, and these double as indexes into
		// actionNames.
		if(option < (int)Options.RESET)
		{
			controlGroup.SetActive (true);
			controlGroup.transform.position = optionObjects [option].transform.position;
			buttonLabels [curSelection].gameObject.SetActive (false);
			GetInput (option);
		}
		else if(option == (int)Options.RESET)
		{
			ResetToDefault ();
			// Defaults are saved to the profile at once, not only on Confirm.
			SaveToProfile (playerName);
		}
		else if(option == (int)Options.CONFIRM)
		{
			if (exitTarget != null && !string.IsNullOrEmpty (confirmMessage))
			{
				exitTarget.SendMessage (confirmMessage);
			}
			SaveToProfile (playerName);
		}

	}

	public override void ChangeSelected (int s)
	{
		if (s != curSelection)
		{
			AudioManager.PlayOneShot2D (moveCursorSound, true);
		}
		curSelection = s;
		
		if(cursor == null)
		{
			return;
		}
		
		if(cursor !=null && optionObjects.Length > 0 && curSelection < optionObjects.Length && curSelection >= 0)
		{
			cursor.transform.position = optionObjects[curSelection].transform.position;

		}

		RectTransform rt = cursor.GetComponent<RectTransform> ();

		if (rt != null)
		{
			rt.sizeDelta = optionObjects [s].GetComponent<RectTransform> ().sizeDelta;
		}
		
	}
	private void Mapper_InputMappedEvent (InputMapper.InputMappedEventData data)
	{
		buttonLabels[curSelection].gameObject.SetActive(true);
		// The label shows the element name for joysticks and the key code for keyboards; other
		// controller types keep their old text.
		if(controller.type == ControllerType.Joystick)
		{
			buttonLabels [curSelection].text = data.actionElementMap.elementIdentifierName;
		}
		else if (controller.type == ControllerType.Keyboard)
		{
			buttonLabels[curSelection].text = data.actionElementMap.keyboardKeyCode.ToString();
		}
		
		controlGroup.SetActive(false);
		bufferTimer = inputBuffer;
		
		// Listening ends only at the end of the frame, so ReceiveInput in that frame still skips
		// the press that was just mapped.
		StartCoroutine (MapperExit ());
	}

	/// <summary>
	/// Steps through every action: it advances curSelection and, after a 2 s pause, maps the next
	/// action, or exits once it passes MAX.
	/// </summary>
	private void Mapper_InputMappedEvent_AllInputs (InputMapper.InputMappedEventData data)
	{
		curSelection++;
		if (curSelection >= (int)InputState.MAX)
		{
			StartCoroutine (DelayForExit ());
		}
		else
		{
			StartCoroutine (DelayForNextInput ());
		}
	}

	IEnumerator DelayForNextInput()
	{
		yield return new WaitForSeconds (DELAY_FOR_NEXT_INPUT);
		GetInput (curSelection);
	}

	IEnumerator DelayForExit()
	{
		yield return new WaitForSeconds (DELAY_FOR_NEXT_INPUT);
		Exit ();
	}

	private void Mapper_TimedOutEvent (InputMapper.TimedOutEventData data)
	{
		buttonLabels [curSelection].gameObject.SetActive (true);
		controlGroup.SetActive (false);

		StartCoroutine (MapperExit ());
	}

	IEnumerator MapperExit()
	{
		yield return new WaitForEndOfFrame ();
		mapperListening = false;
	}

	/// <summary>
	/// The profile is loaded before Show, so the labels and mappings read the profile's maps.
	/// </summary>
	public void Show(string name)
	{
		((Rewired.Data.UserDataStore_Profile)ReInput.userDataStore).LoadPlayer (playerSlot, name);
		Show ();
	}

	public void Show()
	{
		gameObject.SetActive (true);
		cursor.SetActive (true);
		ChangeSelected (0);
		// All labels and bindings target whichever controller was used last.
		controller = players [0].controllers.GetLastActiveController ();
		SetupController (controller);
		
	}

	public override void Exit ()
	{
		gameObject.SetActive (false);
		if (mappingComplete != null)
		{
			mappingComplete ();
		}
		
	}

	public void StartMapping()
	{
		GetInput (0);
	}
	/// <summary>
	/// The binding goes into the player's "Default"/"Default" map for this controller and replaces
	/// the action's first button map, so the new element takes over the old binding instead of
	/// adding another.
	/// </summary>
	void GetInput(int index)
	{
		curSelection = index;
		context.actionName = actionNames [curSelection];
		context.controllerMap = players[0].controllers.maps.GetMap (controller, "Default", "Default");
		context.actionElementMapToReplace = context.controllerMap.GetFirstButtonMapWithAction (actionNames [curSelection]);
		inputInstructions.text = "Press " + actionDisplayNames [curSelection];
		timeoutFill.fillAmount = 0;
		mapperListening = true;
		mapper.Start (context);
	}
	/// <summary>
	/// A controller that is neither a joystick nor a keyboard leaves the type text and labels
	/// unchanged.
	/// </summary>
	void SetupController(Controller c)
	{
		if (c.type == ControllerType.Joystick)
		{
			SetupJoystick ();
		}
		else if (c.type == ControllerType.Keyboard)
		{
			SetupKeyboard ();
		}
	}
	void SetupJoystick()
	{
		controllerType.text = "JOYSTICK";
		ControllerMap map = players[0].controllers.maps.GetMap (controller, "Default", "Default");
		for (int i = 0; i < actionNames.Length; i++)
		{
			buttonLabels [i].text = map.GetFirstButtonMapWithAction (actionNames [i]).elementIdentifierName;
		}
	}

	void SetupKeyboard()
	{
		controllerType.text = "KEYBOARD";
		ControllerMap map = players[0].controllers.maps.GetMap (controller, "Default", "Default");
		for (int i = 0; i < actionNames.Length; i++)
		{
			buttonLabels [i].text = map.GetFirstButtonMapWithAction (actionNames [i]).keyboardKeyCode.ToString();
		}
	}

	public void Setup(PF_ControlMappingMenu parent)
	{
		parentMenu = parent;
	}

	void ResetToDefault()
	{
		// Restores the default maps for this controller type, then refreshes the labels from them.
		players[0].controllers.maps.LoadDefaultMaps (controller.type);
		inputInstructions.text = "Controls Set to Default";
		controlGroup.SetActive (false);
		SetupController (controller);
	}

	/// <summary>
	/// Saves the player slot's current maps under the given profile name in Rewired's user data
	/// store.
	/// </summary>
	void SaveToProfile(string profile)
	{
		
		((Rewired.Data.UserDataStore_Profile)ReInput.userDataStore).SavePlayer (playerSlot, profile);
	}
	

	public void BackPressed()
	{
		
		// Exit runs first, so mappingComplete fires before exitTarget gets its message.
		Exit ();
		
		if (exitTarget != null && !string.IsNullOrEmpty (exitMessage))
		{
			exitTarget.SendMessage (exitMessage);
		}
	}
	/// <summary>
	/// Exit deactivates the object, which lands here and hides the cursor.
	/// </summary>
	void OnDisable()
	{
		cursor.SetActive (false);
	}

}
