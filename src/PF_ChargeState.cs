using UnityEngine;

/// <summary>
/// Sits on the charging state of a fighter whose attack charges while Attack is held (Mama,
/// Robot): the charge rises from 0 to 1 over the state's clip and stays full after it.
/// </summary>
public class PF_ChargeState : StateMachineBehaviour {
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        float charge = Mathf.Clamp01(stateInfo.normalizedTime);
        PF_Character character = animator.GetComponent<PF_CallbackReceiver>().character;
        if (character is PF_Character_Mama) {
            ((PF_Character_Mama)character).ChargeAmount = charge;
        } else if (character is PF_Character_Robot) {
            ((PF_Character_Robot)character).ChargeAmount = charge;
        }
    }
}
