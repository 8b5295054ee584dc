/*
 * Scales every super meter gain by superGainMultiplier before the base handler applies it. With
 * 1.25, a gain of 0.2 becomes 0.25.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;
using Muffin.DevTools;
using I2.Loc;

public class PF_Character_Mascot : PF_Character
{
    public float superGainMultiplier = 1.25f;

    public override CharacterType GetCharacterType()
    {
        return CharacterType.MASCOT;
    }

    #region OVERRIDES
    public override void UpdateSuper(float amount)
    {
        base.UpdateSuper(amount * superGainMultiplier);
    }
    #endregion
}
