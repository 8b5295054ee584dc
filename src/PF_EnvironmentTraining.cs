/*
 * With the gimmick on, the training stage sets the standard mode's time per hit to zero. A score
 * hit then drops the speed level by one and resets its timer, and each attack frame feeds
 * timePerAttack to the level timer.
 */
using UnityEngine;
using DG.Tweening;

public class PF_EnvironmentTraining : PF_Environment
{
    PF_GameModeStandard mode;

    public float timePerAttack = -5.0f; //should be negative

    // Use this for initialization
    void Start () {

        if (GimmickEnabled)
        {
            mode = (PF_GameModeStandard)PF_GameplayManager.Mode;
            mode.timePerHit = 0;

            for (int i = 0; i < PF_GameplayManager.Players.Length; i++)
            {
                PF_GameplayManager.Players[i].ScoreHitDelegate += LowerSpeedOnPlayerHit;
                PF_GameplayManager.Players[i].AttackFrameDelegate += GainTimeOnAttack;
            }
        }
    }

    void LowerSpeedOnPlayerHit()
    {
        mode.SetLevel(mode.CurLevel - 1, true);
        mode.ResetTimer();
    }

    void GainTimeOnAttack()
    {
        mode.UpdateSpeedLevel(timePerAttack);
    }
}
