/*
 * Drives one shadow clone. Activate copies the owner's grid cell and facing. Animation events
 * relayed by PF_ShadowCallbackReceiver fire the special from that stored cell and then destroy the
 * clone. On destruction the clone tells its owner, as a ninja, to drop it from its list.
 */
using UnityEngine;

public class PF_ShadowClone : MonoBehaviour {
    public PF_Special specialAttack;
    PF_Character owner;
    int posX;
    int posY;
    SpriteRenderer sprite;
    Animator anim;

    public Animator Anim { get { return anim; } }

    void Awake() {
        sprite = GetComponentInChildren<SpriteRenderer>();
        anim = GetComponentInChildren<Animator>();
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // The clone is checked every frame, so a barrier placed on its stored cell starts its
        // destroy animation.
        if (PF_GameplayManager.Playfield.GetCell(posX, posY).barrierState == PF_Cell.BarrierState.BLOCKED) {
            Debug.Log("Shadow clone is standing in barrier! Destroy it!");
            TriggerDestroy();
        }
    }

    public void AttackFrame() {
        specialAttack.Fire(owner, posX, posY, true);
    }

    public void AttackExit() {
        Destroy(this.gameObject);
    }

    public void Activate(PF_Character o) {
        owner = o;
        posX = owner.PosX;
        posY = owner.PosY;
        // The position is captured once, so the clone stays and fires from this cell even if the
        // owner moves.
        sprite.flipX = owner.MySide == PF_Character.Side.LEFT;
    }

    public void TriggerDestroy() {
        anim.SetTrigger("Destroy");
    }

    void OnDestroy() {
        ((PF_Character_Ninja)owner).CloneDestroyed(this);
    }

}
