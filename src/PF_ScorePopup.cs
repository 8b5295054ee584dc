/*
 * Holds the text and point value of one rising score popup; the score display reads ScoreValue
 * when it arrives.
 */
using TMPro;
using UnityEngine;

public class PF_ScorePopup : MonoBehaviour {
    public TextMeshProUGUI scoreLabel;

    int scoreValue;
    public int ScoreValue {
        get {
            return scoreValue;
        }
    }

    public void Setup(string message, int value) {
        scoreLabel.text = message;
        scoreValue = value;
    }
}
