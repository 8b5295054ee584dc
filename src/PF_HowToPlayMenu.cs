/*
 * Runs a how-to-play screen where the menu axis steps an object conveyor through pages with a
 * cycle sound, Submit goes to the option handler and Back returns to a previous menu. Awake falls
 * back to components on the same object, and Start shows the conveyor and makes it the active one,
 * which the stepping methods rely on.
 */
using UnityEngine;

public class PF_HowToPlayMenu : MenuBase
{
	public enum Options
	{
		EXIT
	}

	public ActivationSelector selector;

	public ObjectConveyor conveyor;

	private ObjectConveyor activeConveyor;

	public GameObject scrollOptions;

	public MenuBase returnMenu;

	private void Awake()
	{
		if (this.selector == null)
		{
			this.selector = base.GetComponent<ActivationSelector>();
		}
		if (this.conveyor == null)
		{
			this.conveyor = base.GetComponent<ObjectConveyor>();
		}
		base.Awake();
	}

	private void Start()
	{
		base.Start();
		this.conveyor.gameObject.SetActive(true);
		if (this.scrollOptions != null)
		{
			this.scrollOptions.SetActive(true);
		}
		this.activeConveyor = this.conveyor;
	}

	private void Update()
	{
		base.Update();
	}

	public override void Enter()
	{
		GameManager.PlaySoundTrack(PF_SoundBank.instance.titleMusic, false);
		base.Enter();
	}

	public override void OptionSelected(int option)
	{
		AudioManager.PlayOneShot2D(PF_SoundBank.OptionConfirmed, true);
		// Only EXIT loads the main menu; other options just play the sound.
		if (option != (int)Options.EXIT)
		{
			return;
		}
		this.Exit();
		GameManager.LoadLevel("PF_MainMenu", false);
	}

	/// <summary>
	/// Unlike the EXIT option, this re-enters a menu in the current scene instead of loading one.
	/// </summary>
	public void ExitPressed()
	{
		this.Exit();
		if (this.returnMenu == null)
		{
			PF_MainMenu.instance.Enter();
		}
		else
		{
			this.returnMenu.Enter();
		}
	}

	public override void ReceiveInput()
	{
		float axis = 0f;
		// Uses the first player whose axis is non-zero; if every player is idle, axis stays 0.
		foreach (Rewired.Player player in this.players)
		{
			axis = player.GetAxis(this.menuAxis);
			if (axis != 0f)
			{
				break;
			}
		}
		// A positive vertical reading steps back and a negative one steps forward.
		if (this.menuAxis == "Vertical")
		{
			axis *= -1f;
		}
		if (axis < -0.01f)
		{
			this.changeTimer -= this.realTimeDelta;
			if (this.changeTimer <= 0f)
			{
				this.changeTimer = this.changeDelay;
				this.BackPressed();
			}
		}
		else if (axis > 0.01f)
		{
			this.changeTimer -= this.realTimeDelta;
			if (this.changeTimer <= 0f)
			{
				this.changeTimer = this.changeDelay;
				this.NextPressed();
			}
		}
		else
		{
			// Releasing resets the timer, so a new press steps at once and a held input repeats
			// every changeDelay.
			this.changeTimer = 0f;
		}
		foreach (Rewired.Player player in this.players)
		{
			if (player.GetButtonDown("Submit"))
			{
				this.OptionSelected();
			}
			if (player.GetButtonDown("Back"))
			{
				this.ExitPressed();
			}
		}
	}

	public void NextPressed()
	{
		AudioManager.PlayOneShot2D(PF_SoundBank.MenuCycle, true);
		this.activeConveyor.ShiftSelection(1);
	}

	public void BackPressed()
	{
		AudioManager.PlayOneShot2D(PF_SoundBank.MenuCycle, true);
		this.activeConveyor.ShiftSelection(-1);
	}

	/// <summary>
	/// These open external pages in the system browser.
	/// </summary>
	public void GoToPatreon()
	{
		Application.OpenURL("www.patreon.com/examplestudio");
	}

	public void GoToFacebook()
	{
		Application.OpenURL("https://www.facebook.com/examplestudio");
	}

	public void GoToTwitter()
	{
		Application.OpenURL("https://twitter.com/example_studio");
	}
}
