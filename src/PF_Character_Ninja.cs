/*
 * Gives a character whose special spawns a shadow clone at its position, drops a smoke effect that
 * matches its sprite, then activates the clone with itself as owner. Clones are tracked so that
 * defeat or victory can start each one's destroy animation. Each clone removes itself through
 * CloneDestroyed when its object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PF_Character_Ninja : PF_Character {
    public GameObject smokeEffectPrefab;
    List<PF_ShadowClone> clones = new List<PF_ShadowClone>();

    public override PF_Character.CharacterType GetCharacterType() {
        return PF_Character.CharacterType.NINJA;
    }

    protected override void DoSpecialAttack() {
        GameObject shadowClone = Instantiate(specials[0].prefab, this.transform.position, Quaternion.identity);
        PF_ShadowClone cloneChar = shadowClone.GetComponent<PF_ShadowClone>();
        clones.Add(cloneChar);

        DropSmoke();
        cloneChar.Activate(this);
    }

    void DropSmoke() {
        GameObject smokeEffect = Instantiate(smokeEffectPrefab, this.transform.position, Quaternion.identity);
        var sprite = smokeEffect.GetComponentInChildren<SpriteRenderer>();
        sprite.flipX = Sprite.flipX;
        sprite.material = Sprite.material;
    }

    public override void Defeat(bool timeup = true) {
        base.Defeat(timeup);
        DestroyAllClones();
    }
    public override void Victory() {
        base.Victory();
        DestroyAllClones();
    }

    void DestroyAllClones() {
        // TriggerDestroy only sets an animator trigger, so entries leave the list later through
        // CloneDestroyed.
        for (int i = 0; i < clones.Count; i++) {
            clones[i].TriggerDestroy();
        }
    }

    public void CloneDestroyed(PF_ShadowClone c) {
        clones.Remove(c);
    }
}
