/*
 * Holds one popup's text, its height and its remaining life in seconds, which PF_PopupGroup counts
 * down and uses for fading, stacking and removal.
 */
using UnityEngine;
using TMPro;

public class PF_Popup : MonoBehaviour
{
    public TextMeshProUGUI popupText;

    private float lifeTime;
    private float height;

    #region Accessors

    public float Height
    {
        get
        {
            return height;
        }
    }

    public float LifeTime
    {
        get
        {
            return lifeTime;
        }
        set
        {
            lifeTime = value;
        }
    }
    #endregion

    public void Setup(string text, float h, float life)
    {
        popupText.text = text;
        height = h;
        lifeTime = life;
    }
}
