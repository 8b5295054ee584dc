/*
 * Displays one profile name as a colored entry with a taken indicator, and shakes that indicator
 * when a taken name is chosen. Awake records the indicator's resting position, which SelectDeny
 * restores before every shake.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class PF_ProfileName : MonoBehaviour {
    public TextMeshProUGUI nameText;
    public GameObject takenIndicator;

    private bool taken;

    private Vector2 takenStartPosition;
    private RectTransform takenRect;

    public bool Taken {
        get {
            return taken;
        }
        set {
            // Setting Taken also shows or hides the indicator, so it is visible exactly when the
            // value is true.
            taken = value;
            takenIndicator.SetActive(taken);
        }
    }

    public void Setup(string s, Color c, bool t = false) {
        GetComponent<Image>().color = c;
        nameText.text = s;
        Taken = t;
    }

    void Awake() {
        takenRect = takenIndicator.GetComponent<RectTransform>();
        takenStartPosition = takenRect.anchoredPosition;
    }

    public void SelectDeny() {
        // Killing the running tween and snapping back first keeps repeated denials from leaving
        // the indicator offset.
        takenRect.DOKill();
        takenRect.anchoredPosition = takenStartPosition;
        takenRect.DOShakeAnchorPos(0.5f, 10.0f, 10, 90, false, true);
    }
}
