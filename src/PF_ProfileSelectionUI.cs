/*
 * Runs a scrolling menu of saved profile names for one controller, where option 0 is a new-name
 * entry and option i is names[i - 1]. Show rebuilds the entries through SetupNames, then selects
 * option 0. Choices and Back presses reach the target object through SendMessage with the
 * configured message names, and an empty message name sends nothing. takenStatus must stay
 * index-aligned with names.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PF_ProfileSelectionUI : MenuBase {
    public RectTransform nameParent;
    public GameObject namePrefab;

    public int playerSlot;

    public GameObject target;
    public string newNameMessage;
    public string nameSelectedMessage;
    public string exitMessage;

    public GameObject newNameOption;
    public Color baseColor;

    public int maxNamesDisplayed = 6;
    public float nameHeight = 81.5f;
    private int curScrollIndex = 0;

    private List<GameObject> nameInstances = new List<GameObject>();

    private string confirmedName;
    private HoldButton deleteButton;

    public string ConfirmedName {
        get {
            return confirmedName;
        }
        set {
            confirmedName = value;
        }
    }

    private bool[] takenStatus;
    private string[] names;

    /// <summary>
    /// Every later input check reads players[0], the Rewired player for playerSlot, and the
    /// hold-to-delete button listens to that same player.
    /// </summary>
    void Awake() {
        players = new List<Rewired.Player>();
        players.Add(Rewired.ReInput.players.GetPlayer(playerSlot));

        deleteButton = GetComponentInChildren<HoldButton>();

        if (deleteButton != null) {
            deleteButton.AddPlayer(players[0]);
        }
    }

    public void Show(string[] n, bool[] t) {
        gameObject.SetActive(true);
        cursor.SetActive(true);
        confirmedName = string.Empty;
        takenStatus = t;
        names = n;
        SetupNames(n, t);
        ChangeSelected(0);
    }

    public override void ReceiveInput() {
        base.ReceiveInput();
        if (target != null) {
            if (players[0].GetButtonDown("Back")) {
                if (!string.IsNullOrEmpty(exitMessage)) {
                    target.SendMessage(exitMessage);
                }
            }
        }
    }

    /// <summary>
    /// Scrolls only as far as needed to keep s in view; if the upward pass moved, the downward one
    /// is skipped. With 6 rows and 10 options, selecting 7 from the top advances curScrollIndex to
    /// 3, since 7 &lt; 3 + 5, capped at 10 - 6 = 4, and the list shifts by -81.5 * 3 = -244.5.
    /// </summary>
    public override void ChangeSelected(int s)
    {
        bool scrolled = false;
        while (s <= curScrollIndex && curScrollIndex > 0) {
            curScrollIndex--;
            scrolled = true;
        }

        if (!scrolled) {
            while (s >= (curScrollIndex + maxNamesDisplayed - 1) && curScrollIndex < optionObjects.Length - maxNamesDisplayed) {
                curScrollIndex += 1;
            }
        }

        nameParent.anchoredPosition = new Vector2(nameParent.localPosition.x, -nameHeight * curScrollIndex);
        base.ChangeSelected(s);

        // Each selection change restarts the hold button's Timer at its delayTime.
        if (deleteButton != null) {
            deleteButton.Timer = deleteButton.delayTime;
        }
        UpdateDeleteButtonActive();
    }

    public override void OptionSelected()
    {
        OptionSelected(curSelection);
    }

    public override void OptionSelected(int option)
    {
        // Other options are offset by one into names and takenStatus; a taken name plays the
        // invalid sound and shakes its indicator instead.
        if (option == 0) {
            if (target != null) {
                if (!string.IsNullOrEmpty(newNameMessage)) {
                    target.SendMessage(newNameMessage);
                }
            }
        } else if (!takenStatus[option - 1]) {
            if (target != null) {
                if (!string.IsNullOrEmpty(nameSelectedMessage)) {
                    target.SendMessage(nameSelectedMessage, option - 1);
                }
            }
            // Show clears ConfirmedName, so it is set only by a confirmed pick.
            confirmedName = names[option - 1];
            NameSelectConfirm(option - 1);
        } else {
            NameSelectDeny(option - 1);
        }
    }

    public void NameSelectConfirm(int index) {
        AudioManager.PlayOneShot2D(PF_SoundBank.instance.optionConfirmed, true);
    }

    public void NameSelectDeny(int index) {
        AudioManager.PlayOneShot2D(PF_SoundBank.instance.invalidSelection, true);
        nameInstances[index].GetComponent<PF_ProfileName>().SelectDeny();        
    }

    public void SetupNames(string[] names, bool[] t) {
        // Moving the cursor under this object first keeps it from being destroyed along with an
        // old entry it may sit under.
        cursor.transform.SetParent(transform);

        takenStatus = t;
        for (int i = 0; i < nameInstances.Count; i++) {
            Destroy(nameInstances[i]);
        }

        nameInstances.Clear();

        if (names != null) {
            for (int i = 0; i < names.Length; i++) {
                GameObject nInstance = Instantiate(namePrefab, nameParent);
                nameInstances.Add(nInstance);

                PF_ProfileName pName = nInstance.GetComponent<PF_ProfileName>();
                pName.Setup(names[i], baseColor, takenStatus[i]);
            }
        }

        List<GameObject> tempOptions = new List<GameObject>();
        tempOptions.Add(newNameOption);
        tempOptions.AddRange(nameInstances);

        optionObjects = tempOptions.ToArray();

        // A selection past the end of a shorter list falls back to the last option.
        if (curSelection >= optionObjects.Length) {
            ChangeSelected(optionObjects.Length - 1);
        }
    }

    void OnDisable() {
        cursor.SetActive(false);
    }

    public void UpdateTaken(bool[] t) {
        takenStatus = t;
        for (int i = 0; i < nameInstances.Count; i++) {
            nameInstances[i].GetComponent<PF_ProfileName>().Taken = takenStatus[i];
        }
        UpdateDeleteButtonActive();
    }

    private void UpdateDeleteButtonActive() {
        if (deleteButton != null) {
            // The delete button is hidden on the new-name option and on taken names.
            if (curSelection > 0) {
                deleteButton.gameObject.SetActive(!takenStatus[curSelection - 1]);
            }
            else {
                deleteButton.gameObject.SetActive(false);
            }
        }
    }    
}
