/*
 * Copies four round settings from GameManager.TransferData into their labels as text, so
 * UpdateValues must be called again whenever that data changes.
 */
using UnityEngine;
using TMPro;
public class PF_GameRulesUI : MonoBehaviour {
    public TextMeshProUGUI timeLabel;
    public TextMeshProUGUI pointsLabel;
    public TextMeshProUGUI speedLabel;
    public TextMeshProUGUI maxLabel;

    public void UpdateValues()
    {
        // Each key is checked before it is read, so a missing setting leaves that label's current
        // text in place instead of throwing.
        if (GameManager.TransferData.ContainsKey("RoundTimeLimit"))
        {
            timeLabel.text = GameManager.TransferData["RoundTimeLimit"].ToString();
        }
        if(GameManager.TransferData.ContainsKey("PointsToWin"))
        {
            pointsLabel.text = GameManager.TransferData["PointsToWin"].ToString();
        }
        if (GameManager.TransferData.ContainsKey("StartingSpeed"))
        {
            speedLabel.text = GameManager.TransferData["StartingSpeed"].ToString();
        }
        if (GameManager.TransferData.ContainsKey("MaxSpeed"))
        {
            maxLabel.text = GameManager.TransferData["MaxSpeed"].ToString();
        }
    }
}
