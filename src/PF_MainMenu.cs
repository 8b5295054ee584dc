/*
 * Runs the title menu. It reads navigation from every Rewired player, moves a cursor across a grid
 * of SquareNodes, and on Submit either hands control to a submenu or quits. Start hides the other
 * menus, calls Enter and then the base Start, places the cursor on the node assigned in the
 * inspector, and fades the music in from silence. Each Update reads input and counts down an idle
 * timer. Any key or stick push resets that timer, and when it runs out a demo starts. Awake sets
 * the static instance, which exposes the player-one controller.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using Photon.Pun;
using Rewired;

public class PF_MainMenu : MenuBase
{
    /// <summary>
    /// Set in Awake. PlayerOneController reads through it, so it fails if accessed before any menu
    /// has awoken.
    /// </summary>
    public static PF_MainMenu instance;

    /// <summary>
    /// Worked out from the sticks each frame. It is NONE when both axes are inside the dead zone.
    /// </summary>
    private SquareNode.Adjacency inputDirection;
    public SquareNode selectedNode;
    public Button selectedButton;
    public GameObject logo;

    public GameObject mainMenuObjects;
    public GameObject conventionOptions;

    public PF_GameSetupUI gameSetupUI;
    public PF_HowToPlayMenu howToMenu;
    public PF_HowToPlayMenu wantMoreMenu;
    public PF_HowToPlayMenu characterBioMenu;

    public PF_StageSelectUI stageSelectUI;

    public PF_HowToPlayOptions howToOptions;

    public enum MenuOptions
    {
        PLAY,
        HOW_TO_PLAY,
        OPTIONS,
        WANT_MORE,
        EXIT
    }

    public string gameSetupScene = "PF_PreGameSetup";

    /// <summary>
    /// Seconds without input before the demo starts. Enter, any key, and a stick push past the dead
    /// zone all reset attractTimer to this value.
    /// </summary>
    public float delayForAttract = 10f;
    private float attractTimer;
    private bool attractTrailer;
    private int playerOneController;
    public static int PlayerOneController { get { return instance.playerOneController; } }

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The other menus are hidden before Enter so that only the title screen shows at startup.
        PF_OptionsMenu.instance.gameObject.SetActive(false);
        PF_PlayMenu.instance.gameObject.SetActive(false);
        PF_GameModeOptionsUI.instance.gameObject.SetActive(false);

        Enter();

        base.Start();

        // selectedButton comes from the first option object, but the cursor goes to selectedNode
        // as assigned in the inspector.
        selectedButton = optionObjects[0].GetComponent<Button>();
        UpdateCursor(selectedNode);

        // The music volume is set to zero, then tweened linearly to the stored music volume over
        // one second.
        GameManager.Audio.volume = 0f;
        iTween.AudioTo(GameManager.instance.gameObject, iTween.Hash("volume", AudioManager.MusicVolume, "easetype", iTween.EaseType.linear, "time", 1f));

        // Clear
        GameManager.ClearTransferData();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateRealTimeDelta();

        ReceiveInput();

        // Input.anyKey catches keys and buttons through Unity's legacy input. Stick motion resets
        // the timer in ReceiveInput instead.
        if (Input.anyKey)
        {
            attractTimer = delayForAttract;
        }
        // With a delay of 10, about ten idle seconds bring the timer to zero or below and
        // StartDemo runs once. After that the timer stops counting until something resets it.
        if (attractTimer > 0f)
        {
            attractTimer -= Time.deltaTime;
            if (attractTimer <= 0f)
            {
                GameManager.StartDemo(true);
            }
        }
    }

    /// <summary>
    /// Removes itself from the video player's loop event, so it runs only the first time the end is
    /// reached.
    /// </summary>
    private void TrailerCallback(VideoPlayer vp)
    {
        GameManager.VideoPlayer.loopPointReached -= TrailerCallback;
    }

    public override void ReceiveInput()
    {
        float horizontalR = 0f;
        float verticalR = 0f;
        // A later player's non-zero axis overrides an earlier player's. A Submit press from any
        // player calls OptionSelected.
        foreach (Player player in ReInput.players.GetPlayers(false))
        {
            if (player.GetAxis("Horizontal") != 0f)
            {
                horizontalR = player.GetAxis("Horizontal");
            }

            if (player.GetAxis("Vertical") != 0f)
            {
                verticalR = player.GetAxis("Vertical");
            }
            if (player.GetButtonDown("Submit"))
            {
                OptionSelected();
            }
        }

        // The larger axis decides the direction. Horizontal 0.8 with vertical -0.5 gives EAST.
        // Ties go to the vertical branch, and any push in either branch resets the idle timer.
        if (Mathf.Abs(horizontalR) <= DEAD_ZONE && Mathf.Abs(verticalR) <= DEAD_ZONE)
        {
            inputDirection = SquareNode.Adjacency.NONE;
        }
        else if (Mathf.Abs(horizontalR) > Mathf.Abs(verticalR))
        {
            if (horizontalR < -DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.WEST;

            }
            else if (horizontalR > DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.EAST;

            }

            attractTimer = delayForAttract;
        }
        else
        {
            if (verticalR < -DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.SOUTH;

            }
            else if (verticalR > DEAD_ZONE)
            {
                inputDirection = SquareNode.Adjacency.NORTH;
            }

            attractTimer = delayForAttract;
        }

        // While a direction is held, changeTimer counts down and the cursor steps once every
        // changeDelay seconds. Letting go sets it to zero, so the next push moves at once.
        if (inputDirection != SquareNode.Adjacency.NONE)
        {
            changeTimer -= Time.deltaTime;
            if (changeTimer <= 0f)
            {
                changeTimer = changeDelay;
                MoveCursor(inputDirection);
            }
        }
        
        if (inputDirection == SquareNode.Adjacency.NONE)
        {
            changeTimer = 0f;
        }
    }

    /// <summary>
    /// The cursor moves only if a neighbour exists in that direction. A neighbour that is the node
    /// itself plays no sound but still refreshes the selection. The new button's buttonValue
    /// becomes curSelection, which OptionSelected switches on.
    /// </summary>
    private void MoveCursor(SquareNode.Adjacency direction)
    {
        if (selectedNode.neighbors[(int)direction] != null)
        {
            if(selectedNode != selectedNode.neighbors[(int)direction])
            {
                AudioManager.PlayOneShot2D(moveCursorSound, true);
            }

            selectedNode = selectedNode.neighbors[(int)direction];
            selectedButton = selectedNode.content.GetComponent<Button>();
            curSelection = selectedButton.GetComponent<PF_MainMenuButton>().buttonValue;
            UpdateCursor(selectedNode);
        }
    }

    private void UpdateCursor(SquareNode node)
    {
        // The cursor is reparented under the selected content with its local values kept. A zero
        // sizeDelta matches it to the parent's size when its anchors stretch.
        cursor.GetComponent<RectTransform>().SetParent(node.content.transform, false);
        cursor.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
    }

    /// <summary>
    /// Shows the logo and menu, hides every submenu, resets controller assignments, and restarts
    /// the idle timer.
    /// </summary>
    public override void Enter()
    {
        GameManager.PlaySoundTrack(PF_SoundBank.instance.titleMusic, false);

        logo.SetActive(true);
        this.gameObject.SetActive(true);

        gameSetupUI.gameObject.SetActive(false);

        howToMenu.gameObject.SetActive(false);
        wantMoreMenu.gameObject.SetActive(false);
        howToOptions.gameObject.SetActive(false);
        stageSelectUI.gameObject.SetActive(false);
        characterBioMenu.gameObject.SetActive(false);

        PF_ControlMappingMenu.instance.gameObject.SetActive(false);

        PF_InputManager.ResetControllers();

        attractTimer = delayForAttract;
    }

    public override void Exit()
    {
        logo.SetActive(false);
        base.Exit();
    }

    public override void ChangeSelected(int s)
    {
    }

    /// <summary>
    /// Ignores the component passed in and acts on curSelection, but only when a button is
    /// selected.
    /// </summary>
    public override void OptionSelected(MonoBehaviour comp)
    {
        if(selectedButton != null)
        {
            OptionSelected(curSelection);
        }
    }

    /// <summary>
    /// Values follow the MenuOptions order and are taken from each button's buttonValue. Values not
    /// listed do nothing. Every branch except EXIT calls Exit first, so the logo is hidden before
    /// the next menu enters.
    /// </summary>
    public override void OptionSelected(int option)
    {
        switch (option)
        {
            case (int)MenuOptions.PLAY:
                Exit();
                PF_PlayMenu.instance.Enter();
                break;

            case (int)MenuOptions.HOW_TO_PLAY:
                Exit();
                howToOptions.Enter();
                break;

            case (int)MenuOptions.OPTIONS:
                Exit();
                PF_OptionsMenu.instance.Enter();
                break;

            case (int)MenuOptions.WANT_MORE:
                Exit();
                wantMoreMenu.Enter();
                break;

            case (int)MenuOptions.EXIT:
                Application.Quit();
                break;
        }
    }
}
