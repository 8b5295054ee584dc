/*
 * Drives a game-mode menu. Moving the selection updates a description, a player-count label, a row
 * of player icons and a demo marker, each looked up by the selected index in arrays that run
 * parallel to MenuOptions. Choosing a mode that availableInDemo marks false only punches the demo
 * marker. Otherwise the first controller with a button down is recorded in
 * GameManager.TransferData, the Photon offline flag and GameManager.SelectedMode are set, and this
 * menu exits before the setup UI opens or a network connection starts. A Back press returns to the
 * main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class PF_PlayMenu : MenuBase
{
    public static PF_PlayMenu instance;

    /// <summary>
    /// Parallel to MenuOptions, so VERSUS shows 2 players and TAG_TEAM shows 4. ChangeSelected
    /// indexes this array, modeDescriptions and availableInDemo with the selection, so each needs
    /// one entry per option.
    /// </summary>
    public int[] numberOfPlayers = new int[] { 2, 1, 1, 1, 1, 4 };
    /// <summary>
    /// Only VERSUS and PRACTICE are true here; OptionSelected turns the other modes away.
    /// </summary>
    public bool[] availableInDemo = new bool[] { true, false, false, true, false, false };
    [Multiline]public string[] modeDescriptions;
    public TextMeshProUGUI descriptionLabel;
    public TextMeshProUGUI numberOfPlayersLabel;
    public GameObject[] playerImages;
    public GameObject demoIndicator;
    public GameObject logo;
    public float sfxSoundDelay = 0.5f;
    /// <summary>
    /// Set from sfxSoundDelay in Start and counted down each frame in Update.
    /// </summary>
    private float sfxTimer;
    public float volumeChangeDelay = 0.5f;
    protected float volumeChangeTimer;
    public string gameSetupScene = "PF_PreGameSetup";
    public enum MenuOptions
    {
        VERSUS,
        SURVIVAL,
        TARGET,
        PRACTICE,
        ONLINE,
        TAG_TEAM
    }
    private void Awake()
    {
        // Stores this object as the static instance; another copy running Awake later would
        // replace it.
        instance = this;
        base.Awake();
    }

    private void Start()
    {
        base.Start();
        sfxTimer = sfxSoundDelay;
        // Starts hidden; ChangeSelected shows it whenever the selected mode is not available in
        // the demo.
        demoIndicator.SetActive(false);

    }

    public override void Enter()
    {
        gameObject.SetActive(true);
        // Input focus goes to the controller PF_MainMenu reports for player one.
        controllerWithFocus = PF_MainMenu.PlayerOneController;
    }

    /// <summary>
    /// This overload takes player options but does nothing.
    /// </summary>
    public void Enter(PF_PlayerNumberMenu.MenuOptions playerOptions)
    {
    }

    public override void Exit()
    {
        base.Exit();
    }

    public override void OptionSelected(int option)
    {
        // The option must be a valid index into availableInDemo, or this lookup throws.
        if(!availableInDemo[option])
        {
            // DOKill(true) completes any running punch first, so repeated presses restart the
            // effect instead of stacking scale changes.
            demoIndicator.transform.DOKill(true);
            demoIndicator.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.3f, 10, 1);
            return;
        }

       

        // The first controller with a button down this frame is stored under "RewiredController".
        // If there is none, the entry is left as it was.
        bool controllerFound = false;
        foreach (Rewired.Player player in Rewired.ReInput.players.GetPlayers(false))
        {
            foreach(Rewired.Controller controller in player.controllers.Controllers)
            {
                if (controller.GetAnyButtonDown())
                {
                    Debug.Log("Player 1 Controller Found: " + controller);
                    GameManager.TransferData["RewiredController"] = controller;
                    controllerFound = true;
                    break;
                }
            }           
            if (controllerFound)
                break;
        }
        // Every mode except ONLINE turns Photon offline mode on and opens the setup UI, while
        // ONLINE turns it off and connects. Values outside the enum do nothing beyond the
        // controller search.
        switch (option)
        {
            case (int)MenuOptions.VERSUS:
                PhotonNetwork.offlineMode = true;
                GameManager.SelectedMode = "Versus";
                // This menu exits before the next screen is entered.
                Exit();
                PF_GameSetupUI.instance.Enter();
                break;
            case (int)MenuOptions.SURVIVAL:
                PhotonNetwork.offlineMode = true;
                GameManager.SelectedMode = "Endless";
                Exit();
                PF_GameSetupUI.instance.Enter();
                break;
            case (int)MenuOptions.TARGET:
                PhotonNetwork.offlineMode = true;
                GameManager.SelectedMode = "Targets";
                Exit();
                PF_GameSetupUI.instance.Enter();
                break;
            case (int)MenuOptions.PRACTICE:
                PhotonNetwork.offlineMode = true;
                GameManager.SelectedMode = "Practice";
                Exit();
                PF_GameSetupUI.instance.Enter();
                break;
            case (int)MenuOptions.ONLINE:
                PhotonNetwork.offlineMode = false;
                GameManager.SelectedMode = "Online";
                Exit();
                PF_NetworkManager.Connect();
                break;
            case (int)MenuOptions.TAG_TEAM:
                PhotonNetwork.offlineMode = true;
                GameManager.SelectedMode = "Doubles";
                Exit();
                PF_GameSetupUI.instance.Enter();
                break;
        }
    }

    public void Update()
    {
        base.Update();

        // Any player's Back press leaves the menu; if two players press Back in the same frame,
        // ExitPressed runs twice.
        foreach (Rewired.Player player in players)
        {
            if (player.GetButtonDown("Back"))
                ExitPressed();
        }

        sfxTimer -= Time.deltaTime;
    }

    public override void ChangeSelected(int s)
    {
        // The move sound plays only when the selection actually changes.
        if (s != curSelection)
            AudioManager.PlayOneShot2D(moveCursorSound, true);
        curSelection = s;
        // The cursor moves only for an index in range, but the lines after it index the arrays
        // with s unchecked.
        if (cursor && optionObjects.Length > 0 && curSelection < optionObjects.Length && curSelection >= 0)
        {
            // The cursor is reparented under the chosen option with a zero size delta, so its size
            // follows its anchors in the new parent.
            cursor.GetComponent<RectTransform>().SetParent(optionObjects[s].transform);
            cursor.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }

        descriptionLabel.text = modeDescriptions[s];
        // A count of 1 gives "1 PLAYER" and a count of 4 gives "4 PLAYERS".
        numberOfPlayersLabel.text = numberOfPlayers[s] + ((numberOfPlayers[s] > 1) ? " PLAYERS" : " PLAYER");

        // The layout group on the icons' parent is switched off while the icons are toggled and
        // switched back on afterwards.
        playerImages[0].transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
        for (int i = 0; i < playerImages.Length; i++)
            playerImages[i].SetActive(i <= numberOfPlayers[s] - 1);
        playerImages[0].transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;

        demoIndicator.SetActive(!availableInDemo[curSelection]);
    }

    public void ExitPressed()
    {
        Exit();
        // Hands control back to the main menu after this one exits.
        PF_MainMenu.instance.Enter();
    }
}
