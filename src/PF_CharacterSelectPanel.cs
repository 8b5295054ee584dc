/*
 * Drives one player's character select panel: SetCharacter, SetRandom, SetComingSoon and SetDemo
 * fill the labels and choose between the portrait and the random display, while Ready,
 * PlayerJoined and Reset switch the status objects. In compact layout, set by SetCompact, the info
 * group and portrait group share one slot and ShowInfo or ToggleInfo swaps which one is visible;
 * outside compact layout those calls do nothing. The profile name selector and on-screen keyboard
 * open over the portrait, which is hidden while they show and restored when they close.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PF_CharacterSelectPanel : MonoBehaviour
{
    public TextMeshProUGUI characterNameLabel, characterTraitLabel, characterSpecialLabel, costLabel, handicapLabel;
    public Image characterPortrait;
    public Animator portraitAnimator;
    public GameObject randomDisplay;

    public GameObject joinText;
    public GameObject readyLabel;

    /// <summary>
    /// Panel slot; index 1 mirrors the portrait offset horizontally in SetCharacter.
    /// </summary>
    public int index;

    public PF_ControlMappingUI controlMapper;

    public GameObject[] toggleInstructions;     // The options for what button to press to switch to control mappings
    /// <summary>
    /// Filled in Awake with every ControllerInputDisplay under this panel, which SetupInputDisplays
    /// updates together.
    /// </summary>
    private ControllerInputDisplay[] controlDisplays;

    public GameObject[] infoTogglesInstructions;
    public GameObject portraitGroup;
    public GameObject infoGroup;
    private RectTransform infoRect;
    public RectTransform compactPosition;

    [Header("Profile Selection")]
    public PF_ProfileSelectionUI profileSelector;
    public PF_OnScreenKeyboard keyboard;

    private bool isCompact = false;

    private void Awake() {
        controlDisplays = GetComponentsInChildren<ControllerInputDisplay>();

        // Passing -1 matches no array slot, so every toggle instruction starts hidden.
        SetToggleInstructions(-1);

        // GetComponentInChildren checks the object itself first, so this is the info group's own
        // RectTransform.
        infoRect = infoGroup.GetComponentInChildren<RectTransform>();
    }

    public void Start() {
        controlMapper.gameObject.SetActive(false);

        if(profileSelector != null) {
            profileSelector.gameObject.SetActive(false);
        }

        if(keyboard != null) {
            keyboard.gameObject.SetActive(false);
        }

        ActivateInfoToggles(false);
    }

    public void SetCharacter(PF_CharacterSelectButton currentButton)
    {
        PF_Character character = currentButton.character;

        characterNameLabel.text = character.GetDisplayName();

        // TextMeshPro rich text: the trait name is drawn at size 42 on its own line above its
        // description.
        characterTraitLabel.text = "<size=42>" + character.GetTraitName() + "</size>" + '\n' + character.GetTraitDescription();
        characterSpecialLabel.text = "<size=42>" + character.GetSpecialName() + "</size>" + '\n' + character.GetSpecialDescription();

        // The cost text needs a PF_Special on the character's object; its cost and color are shown
        // as a number followed by a block icon.
        PF_Special special = character.GetComponent<PF_Special>();

        // Write out some info with images
        costLabel.text = I2.Loc.LocalizationManager.GetTranslation("GENERAL_COST") + ": " + special.cost + " " + ConvertColorToSprite(special.color);

        // Enable image, disable the random image
        characterPortrait.gameObject.SetActive(true);
        randomDisplay.SetActive(false);

        // Get the portrait image and material
        Sprite portrait = currentButton.characterSprite;
        characterPortrait.sprite = portrait;

        // Start the portrait animation
        portraitAnimator.runtimeAnimatorController = currentButton.characterAnimator;

        // The first palette's material is used for the portrait.
        characterPortrait.material = currentButton.character.palettes[0].material;

        Vector2 offset = currentButton.offset;
        // Example: an offset of (30, 10) becomes (-30, 10) for the panel at index 1.
        if (index == 1)
            offset.x *= -1f;
        characterPortrait.rectTransform.anchoredPosition = offset;
    }

    private string ConvertColorToSprite(PF_Block.BlockColor color)
    {
        // Builds a TextMeshPro sprite tag naming the lowercased enum value plus "block" in the
        // "Icons" sprite asset, so a member named Blue would give name "blueblock".
        return "<sprite=\"Icons\" name=\"" + color.ToString().ToLower() + "block\">";
    }

    public void SetHandicap(int handicap)
    {
        // A zero or negative handicap hides the label entirely instead of showing 0.
        if (handicap < 1)
        {
            handicapLabel.gameObject.SetActive(false);
            return;
        }

        handicapLabel.gameObject.SetActive(true);
        handicapLabel.text = I2.Loc.LocalizationManager.GetTranslation("HANDICAP") + ": " + handicap;
    }

    public void SetRandom()
    {
        characterNameLabel.text = I2.Loc.LocalizationManager.GetTranslation("RANDOM");
        characterTraitLabel.text = I2.Loc.LocalizationManager.GetTranslation("WHO_KNOWS");
        characterSpecialLabel.text = I2.Loc.LocalizationManager.GetTranslation("ITS_MYSTERY");

        costLabel.text = "";

        characterPortrait.gameObject.SetActive(false);
        randomDisplay.SetActive(true);
    }

    public void SetComingSoon()
    {
        characterNameLabel.text = "???";
        characterTraitLabel.text = "Coming Soon!";
        characterSpecialLabel.text = "Coming Soon!";

        costLabel.text = "";

        characterPortrait.gameObject.SetActive(false);
        randomDisplay.SetActive(true);
    }

    public void SetDemo()
    {
        characterNameLabel.text = "???";
        characterTraitLabel.text = "This character isn't available in this demo!";
        characterSpecialLabel.text = "Support us at <color=yellow>studio.example/\ngame</color> to get it!";

        costLabel.text = "";

        characterPortrait.gameObject.SetActive(false);
        randomDisplay.SetActive(false);
    }

    public void Reset()
    {
        characterNameLabel.text = "";
        characterTraitLabel.text = "";
        characterSpecialLabel.text = "";
        costLabel.text = "";

        characterPortrait.gameObject.SetActive(false);

        readyLabel.SetActive(false);

        randomDisplay.SetActive(false);

        ActivateInfoToggles(false);

        controlMapper.gameObject.SetActive(false);
    }

    public void Ready(bool r)
    {
        // Switches a compact panel back to the portrait before showing or hiding the ready label.
        ShowInfo(false);

        readyLabel.SetActive(r);

        if (r)
            iTween.PunchScale(readyLabel, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 0.5f));
    }

    public void PlayerJoined(bool b)
    {
        // The join prompt shows only while no player has joined; a joined compact panel also shows
        // the info toggle hints.
        joinText.SetActive(!b);

        if (isCompact)
            ActivateInfoToggles(true);
    }

    public void SetAnimationTrigger(string trigger)
    {
        portraitAnimator.SetTrigger(trigger);
    }

    public void StartControlMapping()
    {
        this.gameObject.SetActive(false);
        controlMapper.Show();
    }

    public void SetToggleInstructions(int index)
    {
        for (int i = 0; i < toggleInstructions.Length; i++)
        {
            toggleInstructions[i].SetActive(i == index);
        }
    }

    public void SetupInputDisplays(Rewired.ControllerType c, string controllerName = "")
    {
        for (int i = 0; i < controlDisplays.Length; i++)
        {
            controlDisplays[i].SetCurrentController(c, controllerName);
        }
    }

    public void SetCompact()
    {
        infoGroup.transform.SetParent(compactPosition);
        // A zero sizeDelta makes the info rect exactly the size its anchors span inside
        // compactPosition.
        infoRect.sizeDelta = Vector2.zero;
        
        // Turn off the info get toggling
        if (portraitGroup.activeSelf)
            infoGroup.SetActive(false);

        // Enable the info changing toggles
        ActivateInfoToggles(true);

        isCompact = true;
    }

    public void ToggleInfo()
    {
        if (isCompact)
            ShowInfo(!infoGroup.activeSelf);
    }

    public void ShowInfo(bool s)
    {
        if (!isCompact)
            return;

        portraitGroup.SetActive(!s);
        infoGroup.SetActive(s);

        if (s)
        {
            // Zero offsets stretch the info rect to fill its anchor area each time it is shown.
            infoRect.offsetMax = Vector2.zero;
            infoRect.offsetMin = Vector2.zero;
        }
    }

    private void ActivateInfoToggles(bool b)
    {
        foreach (GameObject g in infoTogglesInstructions)
            g.SetActive(b);
    }

    // For profile name selection
    public void OpenProfileNameSelection()
    {
        // The selector gets array copies of the shared profile names and their taken flags,
        // matched index for index.
        profileSelector.Show(PF_GameSetupUI.ProfileNames.ToArray(), PF_GameSetupUI.NameTaken.ToArray());

        portraitGroup.SetActive(false);
    }

    public void CloseProfileNameSelection()
    {
        profileSelector.gameObject.SetActive(false);

        portraitGroup.SetActive(true);
    }

    public void NameSelectConfirm(int index)
    {
        // Both overlays close first so the portrait group is visible again before the selector
        // handles the chosen index.
        CloseProfileNameSelection();
        CloseKeyboard();

        profileSelector.NameSelectConfirm(index);
    }

    public void NameSelectDeny(int index)
    {
        profileSelector.NameSelectDeny(index);
    }

    public void OpenKeyboardForProfile()
    {
        keyboard.Show("What's Your Name", 12);

        portraitGroup.SetActive(false);
    }

    public void CloseKeyboard()
    {
        keyboard.gameObject.SetActive(false);

        portraitGroup.SetActive(true);
    }
}
