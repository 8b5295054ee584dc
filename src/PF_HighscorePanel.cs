/*
 * Shows a mode title and an integer high score on two assigned text labels.
 */
using UnityEngine;
using TMPro;

public class PF_HighscorePanel : MonoBehaviour {

	public TextMeshProUGUI titleLabel;

	public TextMeshProUGUI highScoreLabel;

    public void SetTitle(string mode)
    {
        titleLabel.text = mode;
    }

    public void SetScore(int score)
    {
        highScoreLabel.text = score.ToString();
    }
}
