/*
 * Shows an unlocked palette's name and sprite behind a fill mask that wipes in from the left, and
 * wipes it out to the right on any key press. The static instance is set in Awake; Start then
 * hides the object until ShowPalette activates it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PF_SkinUnlockedUI : MonoBehaviour {
    public TextMeshProUGUI paletteName;
    public Image sprite;

    private Image maskImage;

    public static PF_SkinUnlockedUI instance;

    void Awake() {
        instance = this;
    }

    void Start() {
        maskImage = GetComponent<Image>();
        gameObject.SetActive(false);
    }

    public void Update() {
        if (Input.anyKeyDown) {
            Hide();
        }
    }

    public void ShowPalette(PF_CharacterPalette palette) {
        if (palette == null) {
            return;
        }
        enabled = true;
        gameObject.SetActive(true);
        paletteName.text = palette.displayName;
        sprite.sprite = palette.displaySprite;
        sprite.SetNativeSize();
        sprite.material = palette.material;
        maskImage.fillAmount = 0.0f;
        maskImage.DOFillAmount(1.0f, 0.5f);
        maskImage.fillOrigin = (int)Image.OriginHorizontal.Left;
    }

    public void Hide() {
        maskImage.fillAmount = 1.0f;
        maskImage.fillOrigin = (int)Image.OriginHorizontal.Right;
        maskImage.DOFillAmount(0.0f, 0.5f);
        // Disabling the component stops Update from polling keys while the object stays active for
        // the wipe-out.
        enabled = false;
    }
}
