/*
 * End-of-match panel for one character: it lists the character's stats in a scroll view, then
 * takes a single choice to rematch or leave. Setup picks the Rewired player (the character's own
 * slot if human, slot 0 otherwise) and adds one stat row per key in the given order. Every frame
 * Update scrolls with the vertical axis and turns Attack or CancelSwap into a Status of PLAY_AGAIN
 * or BACK_OUT, then invokes OptionCallback. rewiredPlayer is set only in Setup, and OptionCallback
 * is invoked without a null check, so both must be in place before input arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Rewired;

public class PF_EndGamePlayerStatsUI : MonoBehaviour {

	public delegate void OptionSelectedDelegate();

	public GameObject statPrefab;

	private PF_Character myPlayer;
	public PF_Character MyPlayer{get{return myPlayer;}}

	private Rewired.Player rewiredPlayer;


	public GameObject inputPanel;
	public GameObject responsePanel;
	public Transform statsParent;
	public ScrollRect scroll;
	public TextMeshProUGUI responseText;

	public ControllerInputDisplay[] inputDisplays;
	private PF_EndGameStatsUI.PlayerStatus status;
	public PF_EndGameStatsUI.PlayerStatus Status {get{return status;}}

	public OptionSelectedDelegate OptionCallback;

	private const float SCROLL_SPEED = 300;

	private int controllerNumber = -1;

	private const string HORIZONTAL_AXIS = "Horizontal";
	private const string HORIZONTAL_DPAD = "HorizontalDPad";
	private const string VERTICAL_AXIS = "Vertical";
	private const string VERTICAL_DPAD = "VerticalDPad";
	public string menuAxis = VERTICAL_AXIS;

	void Update()
	{
		ReceiveInput ();
	}

	public void Show()
	{
		responsePanel.SetActive (false);
	}

	public void Setup(PF_Character player, PF_PlayerStats stats, PF_StatsManager.StatKey[] order)
	{
		myPlayer = player;
		if (player.IsHuman)
		{
			controllerNumber = player.ControllerNumber;
			rewiredPlayer = Rewired.ReInput.players.GetPlayer (myPlayer.PlayerSlot);
		}
		else
		{
			// Panels for non-human characters are driven by the first gameplay player and Rewired
			// player 0.
			controllerNumber = PF_GameplayManager.Players [0].ControllerNumber;
			rewiredPlayer = Rewired.ReInput.players.GetPlayer (0);
		}
		for (int i = 0; i < order.Length; i++)
		{
			// The character can swap a stat key for its own version before the row is built.
			PF_StatsManager.StatKey statKey = myPlayer.GetStatKeyOverride (order [i]);
			GameObject o = Instantiate (statPrefab);

			PF_StatElement element = o.GetComponent<PF_StatElement>();
			System.Type t = PF_StatsManager.instance.GetStatType (statKey);
			string name = PF_StatsManager.instance.DisplayNames [statKey];

			// A "STAT_" localization term, when present, replaces the default display name.
			if (I2.Loc.LocalizationManager.GetTermData ("STAT_" + statKey) != null)
			{
				name = I2.Loc.LocalizationManager.GetTranslation ("STAT_" + statKey);
			}

			// Int stats and float stats are set up differently, and float rows also say whether
			// the value is a time; a row of any other type is added without setup.
			if(t == typeof(int))
			{
				
				element.Setup (name, PF_StatsManager.GetStat<int> (statKey, myPlayer.TeamSlot));
			}
			else if (t == typeof(float))
			{
				element.Setup (name, PF_StatsManager.GetStat<float> (statKey, myPlayer.TeamSlot), PF_StatsManager.instance.IsTimeValue (statKey));
			}
			o.transform.SetParent (statsParent);
			// SetParent keeps world scale by default, so the local scale is reset to match the
			// parent.
			o.transform.localScale = Vector3.one;
		}
		inputPanel.SetActive (true);
		// Every input display gets the same controller: the human's first controller, or a
		// joystick with no name for a non-human.
		for(int i = 0; i < inputDisplays.Length; i++)
		{
			if (player.IsHuman)
			{
				// The loop only reads the first controller; if the player has none, the display is
				// left unchanged.
				foreach (Controller c in Rewired.ReInput.players.GetPlayer (player.PlayerSlot).controllers.Controllers)
				{
					inputDisplays [i].SetCurrentController (c.type, c.name);
					break;
				}
			}
			else 
			{
				inputDisplays [i].SetCurrentController (ControllerType.Joystick, string.Empty);
			}
				
		}
	}

	void ReceiveInput()
	{
		
		float inputV = rewiredPlayer.GetAxis (VERTICAL_AXIS);
		// Inputs within ±0.2 are ignored; pushing down (negative) moves the content up at 300
		// units per second, scrolling the list down.
		if (inputV < -0.2f)
		{
			scroll.content.localPosition += (Vector3.up * SCROLL_SPEED * Time.deltaTime);
		}
		else if (inputV > 0.2f)
		{
			scroll.content.localPosition += (Vector3.down * SCROLL_SPEED * Time.deltaTime);
		}

		// Both buttons stay live after a choice, so a later press overwrites Status; if both are
		// pressed in the same frame, BACK_OUT wins because it is handled second.
		if (rewiredPlayer.GetButtonDown ("Attack"))
		{
			PlayAgainPressed ();
		}

		if (rewiredPlayer.GetButtonDown ("CancelSwap"))
		{
			BackOutPressed ();
		}
		
	}

	public void PlayAgainPressed()
	{
		statsParent.gameObject.SetActive (false);
		responsePanel.SetActive (true);
		responseText.text = I2.Loc.LocalizationManager.GetTranslation ("REMATCH") + "!";
		iTween.PunchScale (responseText.gameObject, iTween.Hash ("x", 0.2f, "y", 0.2f, "time", 0.5f));
		status = PF_EndGameStatsUI.PlayerStatus.PLAY_AGAIN;
		OptionCallback ();
		AudioManager.PlayOneShot2D (PF_SoundBank.instance.optionConfirmed, true);
	}

	public void BackOutPressed()
	{
		statsParent.gameObject.SetActive (false);
		responsePanel.SetActive (true);
		responseText.text = I2.Loc.LocalizationManager.GetTranslation ("IM_OUT") + "!";
		iTween.PunchScale (responseText.gameObject, iTween.Hash ("x", 0.2f, "y", 0.2f, "time", 0.5f));
		status = PF_EndGameStatsUI.PlayerStatus.BACK_OUT;
		OptionCallback ();
		AudioManager.PlayOneShot2D (PF_SoundBank.instance.invalidSelection, true);
		
	}

}
