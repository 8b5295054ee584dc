using UnityEngine;

/// <summary>
/// The How to play choice the main menu opens: the pages or the tutorial. Back returns to the
/// main menu.
/// </summary>
public class PF_HowToPlayOptions : MenuBase
{
    public enum Options
    {
        HOW_TO_PLAY,
        TUTORIAL
    }

    /// <summary>
    /// The pages. Backing out of them comes back here.
    /// </summary>
    public PF_HowToPlayMenu howToMenu;

    public override void Enter()
    {
        base.Enter();

        if (moveCursorSound == null)
            moveCursorSound = PF_SoundBank.MenuCycle;

        if (chooseSelectionSound == null)
            chooseSelectionSound = PF_SoundBank.OptionConfirmed;
    }

    public override void ReceiveInput()
    {
        base.ReceiveInput();

        // Back from any player returns to the main menu, unless Submit already left this menu.
        if (!gameObject.activeSelf)
            return;
        foreach (Rewired.Player player in players)
        {
            if (player.GetButtonDown("Back"))
            {
                ExitPressed();
                return;
            }
        }
    }

    public override void OptionSelected(int option)
    {
        switch (option)
        {
            case (int)Options.HOW_TO_PLAY:
                Exit();
                howToMenu.returnMenu = this;
                howToMenu.Enter();
                break;
            case (int)Options.TUTORIAL:
                StartTutorial();
                break;
        }
    }

    /// <summary>
    /// The tutorial is played with the controller that chose it, which PF_Tutorial hands to player
    /// one. It must run in the frame of the press, while that controller's button is down; without
    /// one, player one's first controller is used.
    /// </summary>
    void StartTutorial()
    {
        Rewired.Controller pressed = null;
        foreach (Rewired.Player player in Rewired.ReInput.players.GetPlayers(false))
        {
            foreach (Rewired.Controller controller in player.controllers.Controllers)
            {
                if (pressed == null && controller.GetAnyButtonDown())
                {
                    pressed = controller;
                }
            }
        }
        if (pressed == null)
        {
            foreach (Rewired.Controller controller in Rewired.ReInput.players.GetPlayer(0).controllers.Controllers)
            {
                pressed = controller;
                break;
            }
        }

        GameManager.TransferData["RewiredController"] = pressed;
        PhotonNetwork.offlineMode = true;
        GameManager.SelectedMode = "Tutorial";

        Exit();
        GameManager.LoadLevel(GameManager.GAMEPLAY_SCENE);
    }

    public void ExitPressed()
    {
        Exit();
        PF_MainMenu.instance.Enter();
    }
}
