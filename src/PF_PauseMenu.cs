/*
 * Pause screen that shows localized control instructions and offers to resume or to quit to the
 * main menu. Enter and Exit toggle the menu's own GameObject rather than calling the base
 * versions, and resuming goes back through PF_GameplayManager.TogglePause.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PF_PauseMenu : MenuBase {
	
    public Text controlsText;

    public enum Options
    {
        RESUME,
        EXIT
    }

    public static PF_PauseMenu instance;

	private void Awake()
	{
		instance = this;
		base.Awake ();
	}

    public void Update()
    {
		base.Update ();
        // Any player pressing Pause resumes, since Update only runs while this object is active.
        foreach (Rewired.Player player in players)
        {
            if (player.GetButtonDown("Pause"))
            {
                OptionSelected((int)Options.RESUME);
            }
        }
    }

    public override void Enter()
    {
        base.gameObject.SetActive(true);
        SetControlsText();
    }
    public override void Exit()
    {
        // Repeated Exit calls do nothing; clearing input axes keeps held buttons from carrying
        // into gameplay.
        if (!base.gameObject.activeSelf) return;
        Input.ResetInputAxes();
        base.gameObject.SetActive(false);
    }

    public override void OptionSelected(int option)
    {
        // Selecting first keeps curSelection equal to option, which the switch reads.
        ChangeSelected(option);
        AudioManager.PlayOneShot2D(PF_SoundBank.instance.optionConfirmed, true);
        switch (curSelection)
        {
            case ((int)Options.RESUME):
                Exit();
                PF_GameplayManager.TogglePause();
                break;
            case ((int)Options.EXIT):
                // Normal time and audio are restored before the main menu loads.
                Time.timeScale = 1f;
                PF_GameplayManager.State = PF_GameplayManager.GameState.EXIT;
                AudioListener.pause = false;
                GameManager.LoadLevel("PF_MainMenu", false);

                break;
            default:
                break;
        }
    }

    public void SetControlsText()
    {
        // Joins five translated instruction lines, with a blank line between each pair.
        controlsText.text = I2.Loc.LocalizationManager.GetTranslation("UI_MOVE_INSTRUCTIONS") +
            "\n\n" + I2.Loc.LocalizationManager.GetTranslation("UI_ATTACK_INSTRUCTIONS") +
            "\n\n" + I2.Loc.LocalizationManager.GetTranslation("UI_SWAP_INSTRUCTIONS") +
            "\n\n" + I2.Loc.LocalizationManager.GetTranslation("UI_CANCEL_INSTRUCTIONS") +
            "\n\n" + I2.Loc.LocalizationManager.GetTranslation("UI_HYPE_INSTRUCTIONS");
    }
}
