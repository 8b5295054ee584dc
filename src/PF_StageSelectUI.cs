using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;

public class PF_StageSelectUI : MenuBase
{
    public TextMeshProUGUI levelNameLabel;
    public Image stagePreviewImage;
    [SerializeField]
    public TextMeshProUGUI gimmickTitle;
    public TextMeshProUGUI descriptionLabel;

    public PF_CharacterSelectCursor stageSelectCursor;

    public TextMeshProUGUI startGameLabel;

    public TextMeshProUGUI modeTitle;
    public GameObject modeObject;

    SquareGraph stageGraph;
    SquareNode selectedNode;
    SquareNode.Adjacency[] inputDirection;
    protected float[] playerInputTimer;
    const float CHANGE_DELAY = 0.25f;

    public AudioClip invalidSelectionSound;

    public float currentSplit = 0.0f;
    public float splitSpeed = 0.5f;
    public float splitBounds = 0.8f;
    private float splitSpeedMod = 1f;
    public float currentOffset = 0f;
    public float offsetSpeed = 0.1f;
    public float offsetBounds = 0.2f;
    private float offsetSpeedMod = 1f;

    bool gimmickMode = false;

    public static PF_StageSelectUI instance;

    void Awake()
    {
        instance = this;
        rules = GetComponentInChildren<PF_GameRulesUI>();
        stageGraph = GetComponentInChildren<SquareGraph>();
        base.Awake();
    }

    private int[] playerControlAssignments;
    bool stageSelected = false;
    PF_GameRulesUI rules;
    bool gimmickEnabled;

    void Update()
    {
        for (int i = 0; i < PF_GameSetupUI.instance.numHumanPlayers; i++)
        {
            ReceiveInput(i);
        }

        currentSplit = currentSplit + (splitSpeedMod * splitSpeed * Time.deltaTime);
        currentOffset = currentOffset + (offsetSpeedMod * offsetSpeed * Time.deltaTime);

#if !NO_WORLD_OVERRIDE
        if (currentSplit > splitBounds && splitSpeedMod > 0)
        {
            splitSpeedMod = -1f;
        }
        else if (currentSplit < (1f - splitBounds) && splitSpeedMod < 0)
        {
            splitSpeedMod = 1f;
        }

        if (currentOffset >= offsetBounds && offsetSpeedMod > 0)
        {
            offsetSpeedMod = -1f;
        }
        else if (currentOffset <= -offsetBounds && offsetSpeedMod < 0)
        {
            offsetSpeedMod = 1f;
        }
#endif

        stagePreviewImage.materialForRendering.SetFloat("_Split", currentSplit);
        stagePreviewImage.materialForRendering.SetTextureOffset("_Tex1", new Vector2(currentOffset, 0));

        stageSelectCursor.SelectNode(selectedNode);
    }

    public override void Enter()
    {
        gameObject.SetActive(true);

        if (moveCursorSound == null)
            moveCursorSound = PF_SoundBank.MenuCycle;

        if (chooseSelectionSound == null)
            chooseSelectionSound = PF_SoundBank.OptionConfirmed;

        if (invalidSelectionSound == null)
            invalidSelectionSound = PF_SoundBank.instance.invalidSelection;

        startGameLabel.gameObject.SetActive(false);

        stageSelected = false;

        playerControlAssignments = PF_GameSetupUI.instance.PlayerControlAssignments;

        selectedNode = stageGraph.nodes[0];
        stageSelectCursor.SelectNode(selectedNode);

        inputDirection = new SquareNode.Adjacency[PF_GameSetupUI.instance.numHumanPlayers];
        playerInputTimer = new float[PF_GameSetupUI.instance.numHumanPlayers];

#if !NO_WORLD_OVERRIDE
        var showRules = false;
        if (showRules)
        {
            rules.UpdateValues();
        }
        else
#endif
        {
            rules.gameObject.SetActive(false);
        }

        gimmickEnabled = GameManager.CanUseGimmick();
        modeObject.SetActive(gimmickEnabled);
        if (!gimmickEnabled)
        {
            gimmickMode = false;
        }
        // The first stage's info and mode selector follow this entry's gimmick flags.
        UpdateStageInfo(selectedNode.GetComponent<PF_StageSelectButton>());
        UpdateGimmickModeUI();
    }

    public override void Exit()
    {
        gameObject.SetActive(false);
    }

    void OpenGameRules()
    {
        if (rules.gameObject.activeSelf)
        {
            PF_GameModeOptionsUI.instance.ReturnMenu = this;
            PF_GameModeOptionsUI.instance.Enter();
            this.Exit();
        }
    }

    void MoveCursor(SquareNode.Adjacency direction)
    {
        selectedNode = selectedNode.neighbors[(int)direction];
        stageSelectCursor.SelectNode(selectedNode);
        UpdateStageInfo(selectedNode.GetComponent<PF_StageSelectButton>());
    }

    void SelectStage()
    {
        if (stageSelected) return;
        var stageButton = selectedNode.GetComponent<PF_StageSelectButton>();
        if (stageButton.type != PF_Environment.EnvironmentType.TODO)
        {
            GameManager.TransferData["SelectedStage"] = (int)selectedNode.GetComponent<PF_StageSelectButton>().type;
            GameManager.TransferData["Gimmick"] = gimmickMode && stageButton.gimmickAvailable;
            startGameLabel.gameObject.SetActive(true);
            startGameLabel.text = "Starting Game!!";
            AudioManager.PlayOneShot2D(chooseSelectionSound, true);
            GameManager.instance.GetComponent<AudioSource>().volume = 0;
            GameManager.LoadLevelNetworked("PF_Gameplay");
            stageSelected = true;
        }
        else
        {
            AudioManager.PlayOneShot2D(invalidSelectionSound, true);
        }
    }
    void BackOutOfMenu()
    {
        Exit();
        PF_GameSetupUI.instance.Enter();
        PF_GameSetupUI.instance.ShowStartGameLabel(true, string.Empty);
    }

    #region General

    void UpdateStageInfo(PF_StageSelectButton button)
    {
        if (button.type == PF_Environment.EnvironmentType.TODO)
        {
            levelNameLabel.text = PF_EnvironmentManager.GetEnvironmentDisplayName(button.type);
            descriptionLabel.text = PF_EnvironmentManager.GetEnvironmentDescription(button.type);
            gimmickTitle.text = string.Empty;
        }
        else
        {
            levelNameLabel.text = PF_EnvironmentManager.GetEnvironmentDisplayName(button.type);
            if (gimmickMode && button.gimmickAvailable)
            {
                descriptionLabel.text = PF_EnvironmentManager.GetEnvironmentGimmickDescription(button.type);
                gimmickTitle.text = PF_EnvironmentManager.GetEnvironmentGimmickTitle(button.type);
            } else
            {
                descriptionLabel.text = PF_EnvironmentManager.GetEnvironmentDescription(button.type);
                gimmickTitle.text = string.Empty;
            }
        }
        #if !NO_WORLD_OVERRIDE
        stagePreviewImage.sprite = button.previewSprite;
        stagePreviewImage.material = button.previewMaterial;
        #endif

        modeObject.SetActive(gimmickEnabled && button.gimmickAvailable);
    }

    void ReceiveInput(int playerSlot)
    {
        var player = players[playerSlot];

        float x = player.GetAxis("Horizontal");
        float y = player.GetAxis("Vertical");

        if (Mathf.Abs(x) < 0.01f && Mathf.Abs(y) < 0.01f)
        {
            inputDirection[playerSlot] = SquareNode.Adjacency.NONE;
        }
        else if (Mathf.Abs(x) > Mathf.Abs(y))
        {
            if (x < 0)
            {
                inputDirection[playerSlot] = SquareNode.Adjacency.WEST;
            }
            else if (x > 0)
            {
                inputDirection[playerSlot] = SquareNode.Adjacency.EAST;
            }
        }
        else
        {
            if (y < 0)
            {
                inputDirection[playerSlot] = SquareNode.Adjacency.SOUTH;
            }
            else if (y > 0)
            {
                inputDirection[playerSlot] = SquareNode.Adjacency.NORTH;
            }
        }

        if (inputDirection[playerSlot] != SquareNode.Adjacency.NONE)
        {
            playerInputTimer[playerSlot] -= Time.deltaTime;
            if (playerInputTimer[playerSlot] <= 0)
            {
                playerInputTimer[playerSlot] = CHANGE_DELAY;
                MoveCursor(inputDirection[playerSlot]);
                AudioManager.PlayOneShot2D(moveCursorSound, true);
            }
        }
        else
        {
            playerInputTimer[playerSlot] = 0;
        }

        if (player.GetButtonDown("Submit"))
        {
            SelectStage();
        }

        if (gimmickEnabled && selectedNode.GetComponent<PF_StageSelectButton>().gimmickAvailable && player.GetButtonDown("SwapPalette"))
        {
            ChangeGimmickMode();
        }

        if (player.GetButtonDown("Back"))
        {
            BackOutOfMenu();
        }

        if (player.GetButtonDown("Options"))
        {
            OpenGameRules();
        }
    }

    public override void OptionSelected(int option)
    {

    }

    void ChangeGimmickMode()
    {
        gimmickMode = !gimmickMode;
        AudioManager.PlayOneShot(moveCursorSound, true, false);
        UpdateGimmickModeUI();
        UpdateStageInfo(selectedNode.GetComponent<PF_StageSelectButton>());
        AudioManager.PlayOneShot2D(PF_SoundBank.instance.blockSwap, true);
    }

    void UpdateGimmickModeUI()
    {
        modeTitle.text = gimmickMode ? I2.Loc.LocalizationManager.GetTranslation("UI_GIMMICK") : I2.Loc.LocalizationManager.GetTranslation("UI_STANDARD");
    }
    #endregion
}
