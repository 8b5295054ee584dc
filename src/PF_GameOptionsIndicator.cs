/*
 * Shows one game option's value between two arrows; callers toggle each arrow's visibility and set
 * the text, optionally with a short DOTween punch-scale.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
public class PF_GameOptionsIndicator : MonoBehaviour {
    public GameObject leftArrow;
    public GameObject rightArrow;
    public TextMeshProUGUI valueText;
    void Start () {
    }
    void Update () {
	}
    public void UpdateArrows(bool left, bool right)
    {
        leftArrow.SetActive(left);
        rightArrow.SetActive(right);
    }
    public void UpdateValue(string value, bool anim = true)
    {
        valueText.text = value;
        if (anim)
        {
            // Killing running tweens and resetting the scale first stops rapid changes from
            // stacking punches.
            valueText.rectTransform.DOKill();
            valueText.rectTransform.localScale = Vector3.one;
            valueText.rectTransform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 4, 0f);
        }
    }
}
