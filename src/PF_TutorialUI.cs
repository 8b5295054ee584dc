/*
 * Drives the tutorial overlay panels, sliding most of them in and out with iTween. Awake publishes
 * the single instance and caches each sliding panel's resting position. The plain Hide methods
 * snap a panel back there and deactivate it. The bool overloads slide the panel out first and then
 * hand off to the plain version. Show methods raise the Transition flag, which the slide-in tweens
 * lower through TransitionComplete.
 */
using Rewired;
using System.Collections;
using TMPro;
using UnityEngine;

public class PF_TutorialUI : MonoBehaviour {

    public GameObject textPanel;
    public TextMeshProUGUI textPanelLabel;
    public ControllerInputDisplay[] continueArrows;
    public TextMeshProUGUI textTitle;
    private Vector3 textStartingPos;

    public GameObject tipPopup;
    public TextMeshProUGUI tipLabel;
    private Vector3 tipStartingPos;

    public GameObject challengePopup;
    public TextMeshProUGUI challengeLabel;
    private Vector3 challengeStartingPos;

    public GameObject greatPopup;
    private TextMeshProUGUI greatPopupText;

    public GameObject progressCounter;
    public TextMeshProUGUI progressCounterLabel;

    public PF_InputDisplay inputDisplay;

    /// <summary>
    /// Set by the Show methods and cleared only by TransitionComplete.
    /// </summary>
    private bool transition = false;

    public static PF_TutorialUI instance;

    void Awake() {
        instance = this;
        greatPopupText = greatPopup.GetComponentInChildren<TextMeshProUGUI>();

        // Captured before any tween runs, so hiding can undo a half-finished slide by snapping
        // back here.
        textStartingPos = textPanel.transform.localPosition;
        tipStartingPos = tipPopup.transform.localPosition;
        challengeStartingPos = challengePopup.transform.localPosition;
    }

    // Use this for initialization
    void Start() {
        textPanel.SetActive(false);
        tipPopup.SetActive(false);
        challengePopup.SetActive(false);
    }

    public bool Transition {
        get { return transition; }
    }

    /// <summary>
    /// Passes the controller type and name on to every continue arrow, then passes the type to the
    /// input display.
    /// </summary>
    public void SetControllerType(ControllerType type, string controllerName = "") {
        Debug.Log("Set UI Controller type to: " + type.ToString());
        for (int i = 0; i < continueArrows.Length; i++) {
            continueArrows[i].SetCurrentController(type, controllerName);
        }
        inputDisplay.Setup(type);
    }

    public void ShowTextBox(string content, string title = null) {
        textPanel.SetActive(true);
        textPanelLabel.text = content;
        // A null title keeps the previous heading; an empty string clears it.
        if (title != null) {
            textTitle.text = title;
        }

        transition = true;
        // MoveFrom starts the panel 1500 units left of its local origin and slides it back to
        // where it sits now over 0.7s; completion clears the Transition flag.
        iTween.MoveFrom(textPanel, iTween.Hash(
                        "time", 0.7f,
                        "position", new Vector3(-1500, 0, 0),
                        "islocal", true,
                        "oncomplete", "TransitionComplete",
                        "oncompletetarget", gameObject));
    }

    public void UpdateTextBox(string content, string title = null) {
        textPanelLabel.text = content;
        if (title != null) {
            textTitle.text = title;
        }
    }

    public void HideTextBox() {
        // Snapping back first undoes any offset left by an interrupted or finished slide-out.
        textPanel.transform.localPosition = textStartingPos;
        HideTextBox(false);
    }

    public void HideTextBox(bool anim) {
        if (anim) {
            // Slides out to 1500 units left, then names HideTextBox as the completion callback,
            // which resets the position and deactivates the panel.
            iTween.MoveTo(textPanel, iTween.Hash(
                          "time", 0.7f,
                          "position", new Vector3(-1500, 0, 0),
                          "islocal", true,
                          "oncomplete", "HideTextBox",
                          "oncompletetarget", gameObject));
        } else {
            textPanel.SetActive(false);
        }
    }

    public void ShowTipPopup(string t) {
        // Null or empty text hides the tip at once instead of showing an empty popup.
        if (string.IsNullOrEmpty(t)) {
            HideTipPopup();
            return;
        }
        tipPopup.SetActive(true);
        tipLabel.text = t;

        transition = true;
        // Slides up over 0.5s after a 2s delay, coming from 270 units below its current spot: at
        // local (0,-400) it starts from (0,-670).
        iTween.MoveFrom(tipPopup, iTween.Hash(
                        "delay", 2.0f,
                        "time", 0.5f,
                        "position", tipPopup.transform.localPosition + new Vector3(0, -270, 0),
                        "islocal", true,
                        "oncomplete", "TransitionComplete",
                        "oncompletetarget", gameObject));
    }

    public void HideTipPopup() {
        tipPopup.transform.localPosition = tipStartingPos;
        HideTipPopup(false);
    }

    public void HideTipPopup(bool anim) {
        if (anim) {
            // Waits 0.5s and slides 270 units down; the no-argument HideTipPopup then restores the
            // cached position and deactivates the popup.
            iTween.MoveTo(tipPopup, iTween.Hash(
                          "delay", 0.5f,
                          "time", 0.5f,
                          "position", tipPopup.transform.localPosition + new Vector3(0, -270, 0),
                          "islocal", true,
                          "oncomplete", "HideTipPopup",
                          "oncompletetarget", gameObject));
        } else {
            tipPopup.SetActive(false);
        }
    }

    public void ShowChallengePopup(string content) {
        challengePopup.SetActive(true);
        challengeLabel.text = content;

        transition = true;
        // Drops in from 360 units above its current position after a 0.25s delay.
        iTween.MoveFrom(challengePopup, iTween.Hash(
                        "delay", 0.25f,
                        "time", 0.5f,
                        "position", challengePopup.transform.localPosition + new Vector3(0, 360, 0),
                        "islocal", true,
                        "oncomplete", "TransitionComplete",
                        "oncompletetarget", gameObject));
    }

    public void HideChallengePopup() {
        challengePopup.transform.localPosition = challengeStartingPos;
        HideChallengePopup(false);
    }

    public void HideChallengePopup(bool anim) {
        //Make sure input widgets are removed
        inputDisplay.HideInputs();
        if (anim) {
            // Slides 360 units up and leaves the final reset and deactivation to the no-argument
            // HideChallengePopup.
            iTween.MoveTo(challengePopup, iTween.Hash(
                          "time", 0.5f,
                          "position", challengePopup.transform.localPosition + new Vector3(0, 360, 0),
                          "islocal", true,
                          "oncomplete", "HideChallengePopup",
                          "oncompletetarget", gameObject));
        } else {
            challengePopup.SetActive(false);
        }
    }

    public void ShowProgressCounter(int amount, int goal) {
        progressCounter.SetActive(true);
        // Shown as amount/goal, for example 3/5; nothing clamps it, so 6/5 can appear.
        progressCounterLabel.text = amount + "/" + goal;
    }

    public void UpdateProgressCounter(int amount, int goal) {
        progressCounterLabel.text = amount + "/" + goal;
        // Punches the scale by 0.2 on x and y for 0.5s, after which it settles back.
        iTween.PunchScale(progressCounter, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 0.5f));
    }

    public void HideProgressCounter() {
        progressCounter.SetActive(false);
    }

    public void ShowChallengeCompletePopup() {
        transition = true;
        // Raises Transition at once, though the popup appears only after the coroutine's 0.25s
        // wait.
        StartCoroutine(ShowChallengeCompletePopupDelay());
    }

    IEnumerator ShowChallengeCompletePopupDelay() {
        yield return new WaitForSeconds(0.25f);
        greatPopup.SetActive(true);
        iTween.PunchScale(greatPopup, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 0.5f));
    }

    public void HideChallengeCompletePopup() {
        greatPopup.SetActive(false);
    }

    /// <summary>
    /// Uses the immediate hides, so every element disappears this frame with no tween; the
    /// challenge hide also clears the input widgets.
    /// </summary>
    public void HideAllTextBoxes() {
        HideTextBox();
        HideTipPopup();
        HideChallengePopup();
        HideProgressCounter();
        HideChallengeCompletePopup();
    }

    public void TransitionComplete() {
        transition = false;
    }
}
