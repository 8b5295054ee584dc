/*
 * Parry flash attached to a character's sprite. Setup parents it there, mirrors it for the left
 * side, plays its sound and copies the character's palette texture. Each LateUpdate then copies
 * the owner's current sprite so the mask follows the animation.
 */
using UnityEngine;
using DG.Tweening;

public class PF_ParryHighlight : MonoBehaviour
{
    public SpriteRenderer maskSprite;
    private PF_Character owner;
    AudioSource myAudio;

    public void Setup(PF_Character c)
    {
        owner = c;

        if (c.MySide == PF_Character.Side.LEFT)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }

        myAudio = GetComponent<AudioSource>();
        myAudio.volume = AudioManager.SfxVolume;
        myAudio.Play();

        maskSprite.material.SetTexture("_PaletteTex", c.palettes[c.SelectedPalette].material.GetTexture("_PaletteTex"));

        transform.SetParent(c.Sprite.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// owner is set only in Setup, which has to be called before the first LateUpdate.
    /// </summary>
    private void LateUpdate()
    {
        maskSprite.sprite = owner.Sprite.sprite;
    }
}
