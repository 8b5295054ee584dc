/*
 * Copies the target character's sprite and flip state every frame, so the after-image mirrors the
 * character's current animation frame. SetTarget must be called before the first Update.
 */
using UnityEngine;

public class PF_GhostAfterImage : MonoBehaviour {
    public SpriteRenderer sprite;

    PF_Character target;
	public void SetTarget(PF_Character c)
    {
        target = c;
    }

    void Update()
    {
        sprite.sprite = target.Sprite.sprite;
        sprite.flipX = target.Sprite.flipX;
    }
}
