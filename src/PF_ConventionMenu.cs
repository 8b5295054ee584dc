/*
 * Runs the mode-select menu. Picking an option first looks through every Rewired player's
 * controllers for one with a button pressed this frame and stores it in GameManager.TransferData
 * under "RewiredController". Both options then put Photon into offline mode, set
 * GameManager.SelectedMode, close this menu and open the game setup UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class PF_ConventionMenu : MenuBase
{
    public enum MenuOptions
    {
        SINGLES = 0,
        DOUBLES = 1
    }

    /// <summary>
    /// Set in Awake, so the static PlayerOneController getter only works after this menu has woken.
    /// </summary>
    public static PF_ConventionMenu instance;
    private int playerOneController;

    public static int PlayerOneController { get { return instance.playerOneController; } }

    private void Awake()
    {
        instance = this;
        base.Awake();
    }

    private void Update()
    {
        UpdateRealTimeDelta();
        ReceiveInput();
    }

    public override void OptionSelected(int option)
    {
        // The break leaves only the inner loop, so a pressing controller found under a later
        // player replaces one stored for an earlier player.
        foreach(Rewired.Player p in Rewired.ReInput.players.GetPlayers())
        {
            foreach(Rewired.Controller c in p.controllers.Controllers)
            {
                if(c.GetAnyButtonDown())
                {
                    Debug.Log("Player 1 Controller Found: " + c);
                    GameManager.TransferData["RewiredController"] = c;
                    break;
                }
            }
        }

        // The two options differ only in the mode string, "Versus" or "Doubles".
        switch (option)
        {
            case (int)MenuOptions.SINGLES:
                PhotonNetwork.offlineMode = true;
                GameManager.SelectedMode = "Versus";
                Exit();
                PF_GameSetupUI.instance.Enter();
                break;

            case (int)MenuOptions.DOUBLES:
                PhotonNetwork.offlineMode = true;
                GameManager.SelectedMode = "Doubles";
                Exit();
                PF_GameSetupUI.instance.Enter();
                break;
        }
    }
}
