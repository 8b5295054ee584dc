/*
 * Updates one player's HUD: the super meter fill, the names, the hype label and animator flag, and
 * the round-win markers. Reset empties the meter and every marker. ShowRoundMarkers hides the
 * markers past the round count. FillNextRoundMarker fills the first unfilled marker and does
 * nothing once all are filled. With several characters, the names come from all of them but the
 * meter comes from the first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PF_PlayerHUD : MonoBehaviour
{
    public Image superMeterFill;
    public PF_HUDNames playerNames;
    public Color playerColor;
    public TextMeshProUGUI hypeLabel;
    public PF_RoundMarker[] roundMarkers;
    public PF_PopupGroup popupGroup;

    private Animator anim;


    void Awake()
    {
        anim = GetComponentInChildren<Animator>();
    }

    public void Reset()
    {
        superMeterFill.fillAmount = 0;
        for (int i = 0; i < roundMarkers.Length; i++)
        {
            roundMarkers[i].Fill(false);
        }
        SetHypeReady(false);
    }

    public void ShowRoundMarkers(int number)
    {
        for (int i = number; i < roundMarkers.Length; i++)
        {
            roundMarkers[i].gameObject.SetActive(false);
        }
    }

    public void FillNextRoundMarker()
    {
        for (int i = 0; i < roundMarkers.Length; i++)
        {
            if (!roundMarkers[i].Filled)
            {
                roundMarkers[i].Fill(true);
                break;
            }
        }
    }

    public void SetHypeReady(bool h)
    {
        // The animator is set only while the HUD object is active. Otherwise the call is dropped.
        if (!this.gameObject.activeSelf)
            return;

        anim.SetBool("HypeReady", h);
    }

    public void Setup(PF_Character c)
    {
        playerNames.SetNames(c.GetDisplayName());
        SetHypeMeter(c);
    }

    public void Setup(PF_Character[] c)
    {
        string[] names = new string[c.Length];
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = c[i].GetDisplayName();
        }
        playerNames.SetNames(names);
        SetHypeMeter(c[0]);
    }

    public void SetHypeMeter(PF_Character c)
    {
        hypeLabel.text = c.GetHypeText();
        // SuperMeter is used directly as the fill amount, which Image clamps to the range 0 to 1.
        superMeterFill.fillAmount = c.SuperMeter;
    }

    public void ToggleNames()
    {
        playerNames.ToggleNames();
    }
}
