/*
 * Fills a title label and a value label, from given strings or numbers or, through the key
 * overload, from the name, type and value PF_StatsManager holds for a stat.
 */
using TMPro;
using UnityEngine;

public class PF_StatElement : MonoBehaviour {
    public TextMeshProUGUI title;
    public TextMeshProUGUI value;

    public void Setup(string t, string v) {
        title.text = t;
        value.text = v;
    }

    public void Setup(string t, int v) {
        title.text = t;
        value.text = v.ToString();
    }

    public void Setup(string t, float v, bool isTime) {
        title.text = t;
        if (isTime) {
            // Splits whole seconds into minutes and zero-padded seconds, so 125.7 gives 2:05.
            value.text = string.Format("{0}:{1:00}", (int)v / 60, (int)v % 60);
        }
        else {
            value.text = v.ToString();
        }
    }

    public void Setup(PF_StatsManager.StatKey key, int playerSlot = -1) {
        System.Type type = PF_StatsManager.instance.GetStatType(key);
        string text = PF_StatsManager.instance.DisplayNames[key];
        // A localized STAT_ term, when one exists, replaces the manager's display name.
        if(I2.Loc.LocalizationManager.GetTermData("STAT_" + key) != null) {
            text = I2.Loc.LocalizationManager.GetTranslation("STAT_" + key);
        }

        // Stats whose type is neither int nor float leave both labels unchanged.
        if (type == typeof(int)) {
            Setup(text, PF_StatsManager.GetStat<int>(key, playerSlot));
        }
        else if (type == typeof(float)) {
            Setup(text, PF_StatsManager.GetStat<float>(key, playerSlot), PF_StatsManager.instance.IsTimeValue(key));
        }
    }
}
