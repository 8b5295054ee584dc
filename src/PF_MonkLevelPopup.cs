/*
 * Shows an integer level as text on a TextMeshPro label.
 */
using UnityEngine;
using TMPro;


public class PF_MonkLevelPopup : MonoBehaviour {
    public TextMeshProUGUI levelText;

    public void SetLevel(int l) {
        levelText.text = l.ToString();
    }

}
