/*
 * Formats a multiplier to one decimal with an X suffix, so 2 shows as "2.0X". It can also
 * punch-scale the root for 0.3 seconds.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class PF_MultiDisplay : MonoBehaviour
{
    public TextMeshProUGUI multiLabel;
    public Transform multiRoot;

    public void SetMulti(float f, bool animate = false)
    {
        multiLabel.text = f.ToString("0.0") + "X";

        if (animate)
            multiRoot.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 1, 0f);
    }
}
