/*
 * Animates the XP bar after a match. Display sets the texts and two fills: the background shows
 * the target at once, and the foreground starts at the XP held before the gain. Update waits DELAY
 * seconds, then grows the foreground at FILLRATE per second. If it reaches full, it plays the
 * level-up effect and, when the level rose, calls Display again for the new level without a delay.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class PF_XPUI : MonoBehaviour {

	public TextMeshProUGUI levelText;
	public TextMeshProUGUI totalXPText;
	public TextMeshProUGUI xpGainedText;
    public UnityEngine.UI.Image xpFill;
	public UnityEngine.UI.Image bgFill;
	public GameObject levelDisplayRoot;
	private float targetFill;
	private int totalXP;
    private int xpForNextLevel;
    private int xpGained;

	private const float FILLRATE = 0.5f;	//Percentage per second
	private const float DELAY = 1f;
	private float delayTimer;

	public static PF_XPUI instance;

	void Awake () {
		instance = this;
	}

	public static void Display (int level, int xp, int total, int next, bool delay = true) {
        instance.gameObject.SetActive(true);
        instance.xpForNextLevel = next;
        instance.totalXP = total;
        instance.xpGained = xp;
        // The level label is shown one higher than the value passed in.
        instance.levelText.text = (level + 1).ToString();
        instance.totalXPText.text = instance.totalXP + "/" + instance.xpForNextLevel;
        int xpForLevel = PF_UnlockManager.GetXPForLevel(level);
        if (delay) {
            instance.xpGainedText.text = "+" + instance.xpGained + " XP EARNED";
        }
        // For example, with level start 100, next 200, total 180 and 30 gained, the bar starts at
        // 0.5 and the target is 0.8. After the 1 s delay it takes 0.6 s to fill. Only the target
        // is clamped to 0–1.
        instance.xpFill.fillAmount = ((float)total - (float)xp - xpForLevel) / ((float)next - (float)xpForLevel);
        instance.targetFill = Mathf.Clamp01(((float)instance.totalXP - (float)xpForLevel) / ((float)instance.xpForNextLevel - (float)xpForLevel));
        instance.bgFill.fillAmount = instance.targetFill;
        if (delay) {
            instance.delayTimer = DELAY;
        }
	}
				
	void Update () {
		if (delayTimer > 0) {
			delayTimer -= Time.deltaTime;
		} else if (xpFill.fillAmount < targetFill) {
			xpFill.fillAmount += FILLRATE * Time.deltaTime;
			if (xpFill.fillAmount >= 1) {
                AnimateLevelUp();
                if (xpForNextLevel != totalXP) {        //level has increased
                    xpFill.fillAmount = 0;
                    int xpIntoLevel = totalXP - PF_UnlockManager.GetXPForLevel(PF_UnlockManager.GetLevel());
                    // Delay is false here, so the gained text is left alone and filling resumes
                    // immediately.
                    Display(PF_UnlockManager.GetLevel(), xpIntoLevel, totalXP, PF_UnlockManager.GetXPForNextLevel(), false);
                }
			}
		}
	}

	void AnimateLevelUp () {
        levelText.text = (PF_UnlockManager.GetLevel() + 1).ToString();
        levelDisplayRoot.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.3f, 2, 0);
		PF_SkinUnlockedUI.instance.ShowPalette(PF_UnlockManager.GetLastUnlockedPalette());
        AudioManager.PlayOneShot2D(PF_SoundBank.instance.playerLevelUp);
    }
}
