/*
 * Runs the options screen. Start builds a list of display sizes that fit the supported aspect
 * ratios, Enter loads the current size, volumes and fullscreen flag into the widgets, and
 * ReceiveInput lets left/right change the highlighted entry. Resolution and fullscreen changes are
 * only staged until the entry is confirmed through OptionSelected, while volume changes reach
 * AudioManager through SFXSliderChange and MusicSliderChange. Exit writes the staged values to
 * PlayerPrefs, and the Back button or the CONTROLS option hands control to another menu.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class PF_OptionsMenu : MenuBase {

    /// <summary>
    /// Set in Awake so other menus can reach this one; the last instance to wake overwrites it.
    /// </summary>
    public static PF_OptionsMenu instance;

    /// <summary>
    /// sfxTimer counts down from this value in Update, and a preview sound only plays once it
    /// reaches zero.
    /// </summary>
    public float sfxSoundDelay = 0.5f;
    private float sfxTimer = 0f;
    /// <summary>
    /// Seconds between repeated steps while the stick is held left or right, for volume, resolution
    /// and fullscreen alike; volumeChangeTimer counts down from it.
    /// </summary>
    public float volumeChangeDelay = 0.5f;
    protected float volumeChangeTimer = 0f;

    public Slider sfxSlider;
    public Slider musicSlider;

    public TextMeshProUGUI resolution;
    public TextMeshProUGUI fullScreenStatus;

    /// <summary>
    /// Size staged by left/right input; only the RESOLUTION option applies it, and Exit saves it.
    /// </summary>
    private Resolution selectedResolution;
    private int selectedResolutionIndex;

    private bool setFullscreen;

    private List<Resolution> resolutionsList = new List<Resolution>();

    /// <summary>
    /// Values are compared as ints with curSelection and the option index, so their order has to
    /// match the order of optionObjects.
    /// </summary>
    public enum MenuOptions
    {
        CONTROLS,
        RESOLUTION,
        FULLSCREEN,
        SFX,
        MUSIC
    }

	private void Awake()
	{
		instance = this;
		base.Awake();
	}

    // Use this for initialization
    void Start ()
    {
		base.Start ();
        // Starting the timer full means no preview sound can play until sfxSoundDelay seconds have
        // passed.
        sfxTimer = sfxSoundDelay;
        for(int i = 0; i < Screen.resolutions.Length; i++)
        {
            for(int j = 0; j < GameManager.SupportedAspectRatios.Length; j++)
            {
                // Keeps only resolutions whose width/height matches a supported aspect ratio, e.g.
                // 1920x1080 gives 1.777…, which matches 16/9. Mathf.Approximately is used because
                // exact float equality can fail. The break stops one resolution from being added
                // twice when several ratios match, and a size the display offers at several
                // refresh rates is listed once.
                if(Mathf.Approximately(((float)Screen.resolutions[i].width / Screen.resolutions[i].height), GameManager.SupportedAspectRatios[j].x / GameManager.SupportedAspectRatios[j].y))
                {
                    Resolution r = Screen.resolutions[i];
                    if (!resolutionsList.Exists(x => x.width == r.width && x.height == r.height))
                    {
                        resolutionsList.Add(r);
                    }
                    break;
                }
            }
        }
    }

    public override void Enter()
    {
        base.Enter();
        resolution.text = Screen.width + " x " + Screen.height;
        selectedResolution.height = Screen.height;
        selectedResolution.width = Screen.width;
        // Finds the current screen size in the filtered list so left/right stepping starts from
        // it; if it isn't listed, the index keeps its earlier value while the label still shows
        // the live size.
        for (int i = 0; i < resolutionsList.Count; i++)
        {
            if (selectedResolution.height == resolutionsList[i].height)
            {
                if (selectedResolution.width == resolutionsList[i].width)
                {
                    selectedResolutionIndex = i;
                    break;
                }
            }
        }
        sfxSlider.value = AudioManager.SfxVolume;
		musicSlider.value = AudioManager.MusicVolume;
        setFullscreen = Screen.fullScreen;
        UpdateFullscreenLabel();
    }

    public override void Exit()
    {
        base.Exit();

        // The saved size is the one last staged with left/right, which can differ from the live
        // screen if RESOLUTION was never confirmed.
        PlayerPrefs.SetInt("ScreenWidth", selectedResolution.width);
        PlayerPrefs.SetInt("ScreenHeight", selectedResolution.height);
        PlayerPrefs.SetInt("Fullscreen", setFullscreen?1:0);
        PlayerPrefs.SetFloat("MusicVolume", musicSlider.value);
        PlayerPrefs.SetFloat("SFXVolume", sfxSlider.value);
    }

    public override void OptionSelected(int option)
    {
        if (option == (int)MenuOptions.SFX)
        {
        }
        else if (option == (int)MenuOptions.MUSIC)
        {
        }
        else if (option == (int)MenuOptions.RESOLUTION)
        {
            Screen.SetResolution(selectedResolution.width, selectedResolution.height, setFullscreen);
        }
        else if (option == (int)MenuOptions.FULLSCREEN)
        {
            Screen.fullScreen = setFullscreen;
        }
        else if (option == (int)MenuOptions.CONTROLS)
        {
			// Exit runs first so this menu's settings are saved before the control-mapping menu
			// takes over.
			Exit ();
			PF_ControlMappingMenu.instance.Enter ();
        }
    }

    public void Update()
    {
		base.Update ();
        // Counts down in scaled time and may go negative; only SFXSliderChange resets it.
        sfxTimer -= Time.deltaTime;
    }

    public override void ReceiveInput()
    {
		base.ReceiveInput ();

        // The first player with a nonzero horizontal axis decides the direction; Back from any
        // player leaves the menu and skips the rest.
        float horizontalAxis = 0f;
        foreach(Rewired.Player player in players)
        {
            if (player.GetButtonDown("Back"))
            {
            	ExitPressed ();
                return;
            }

            horizontalAxis = player.GetAxis("Horizontal");
            if (horizontalAxis != 0f)
            {
                break;
            }
        }

        // Holding past DEAD_ZONE steps once right away, because the timer was zeroed on release,
        // then about every volumeChangeDelay seconds; with 0.5 s, a 1.2 s hold steps three times,
        // near 0, 0.5 and 1.0 s.
        if (horizontalAxis < -DEAD_ZONE)
        {
            volumeChangeTimer -= realTimeDelta;
            if (volumeChangeTimer <= 0f)
            {
                volumeChangeTimer = volumeChangeDelay;

                switch (curSelection)
                {
                    case (int)MenuOptions.SFX:
                        // Volume moves in steps of 0.1, clamped to 0..1, so 0.05 goes to 0.
                        sfxSlider.value = Mathf.Clamp01(sfxSlider.value - 0.1f);
                        break;
                    case (int)MenuOptions.MUSIC:
                        musicSlider.value = Mathf.Clamp01(musicSlider.value - 0.1f);
                        break;
                    case (int)MenuOptions.RESOLUTION:
                        UpdateResolutionSetting(false);
                        break;
                    case (int)MenuOptions.FULLSCREEN:
                        // Left and right both just flip the staged fullscreen flag.
                        setFullscreen = !setFullscreen;
                        UpdateFullscreenLabel();
                        break;
                }
            }
        }
        else if (horizontalAxis > DEAD_ZONE)
        {
            volumeChangeTimer -= realTimeDelta;
            if (volumeChangeTimer <= 0f)
            {
                volumeChangeTimer = volumeChangeDelay;

                switch (curSelection)
                {
                    case (int)MenuOptions.SFX:
                        sfxSlider.value = Mathf.Clamp01(sfxSlider.value + 0.1f);
                        break;
                    case (int)MenuOptions.MUSIC:
                        musicSlider.value = Mathf.Clamp01(musicSlider.value + 0.1f);
                        break;
                    case (int)MenuOptions.RESOLUTION:
                        UpdateResolutionSetting(true);
                        break;
                    case (int)MenuOptions.FULLSCREEN:
                        setFullscreen = !setFullscreen;
                        UpdateFullscreenLabel();
                        break;
                }
            }
        }
        else volumeChangeTimer = 0f;
    }

    public void UpdateFullscreenLabel()
    {
        fullScreenStatus.text = setFullscreen ? "Yes" : "No";
    }

    /// <summary>
    /// Steps through the filtered list with wrap-around: with three sizes, right from index 2 goes
    /// to 0 and left from 0 goes to 2. An empty list leaves the selection and label untouched.
    /// </summary>
    public void UpdateResolutionSetting(bool right)
    {
        if (resolutionsList.Count < 1) return;
        if (right) selectedResolutionIndex++;
        else selectedResolutionIndex--;
        if (selectedResolutionIndex < 0)
        {
            selectedResolutionIndex = resolutionsList.Count - 1;
        }
        else if (selectedResolutionIndex >= resolutionsList.Count)
        {
            selectedResolutionIndex = 0;
        }
        selectedResolution = resolutionsList[selectedResolutionIndex];
        resolution.text = selectedResolution.width + " x " + selectedResolution.height;
    }

    /// <summary>
    /// This function is bound to the options sfx slider event
    /// </summary>
    public void SFXSliderChange()
    {
        AudioManager.SetSFXVolume(sfxSlider.value);
        // The value-change callback can fire many times during one drag, so the volume updates
        // every time but the confirm sound plays at most once per sfxSoundDelay seconds.
        if (sfxTimer <= 0f)
        {
            AudioManager.PlayOneShot2D(PF_SoundBank.OptionConfirmed, true);
            sfxTimer = sfxSoundDelay;
        }
    }


    public void MusicSliderChange()
    {
        AudioManager.SetMusicVolume(musicSlider.value);
    }

    /// <summary>
    /// Plays the move sound only for a real change, and parents the cursor to the chosen option
    /// with zero sizeDelta so it takes the size its anchors give inside that option; an
    /// out-of-range index still updates curSelection but leaves the cursor where it is.
    /// </summary>
    public override void ChangeSelected(int s)
    {
        if (s != curSelection)
        {
            AudioManager.PlayOneShot2D(moveCursorSound, true);
        }
        curSelection = s;
        if (cursor && optionObjects.Length > 0 && curSelection < optionObjects.Length && curSelection >= 0)
        {
            cursor.GetComponent<RectTransform>().SetParent(optionObjects[s].transform);
            cursor.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }
    }

	/// <summary>
	/// Saves settings through Exit, then returns to the main menu.
	/// </summary>
	public void ExitPressed()
	{
		Exit ();
		PF_MainMenu.instance.Enter ();
	}
}
