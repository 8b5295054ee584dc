/*
 * Gives a character whose wave strength follows a charge value. Holding the attack button is
 * passed to the animator, and the charge is read through ChargeAmount. The charge is reset to zero
 * when an attack begins. GetWavePrefab turns the charge at fire time into one of three wave
 * prefabs. The special spawns a shockwave on the opponent's explosion-trigger layer and stuns that
 * opponent.
 */
using System.Collections.Generic;
using UnityEngine;

public class PF_Character_Mama : PF_Character {
    public GameObject specialShockwavePrefab;
    public GameObject weakWavePrefab;
    public GameObject strongWavePrefab;
    /// <summary>
    /// This class only ever resets the charge, so any rise has to come through the ChargeAmount
    /// setter.
    /// </summary>
    private float chargeAmount = 0;
    public float ChargeAmount { get { return chargeAmount; } set { chargeAmount = value; } }

    public int blocksForTrait = 3;
    public float stunDuration = 5;

    private List<PF_Block.BlockColor> colorList = new List<PF_Block.BlockColor>();
    public override string GetDisplayName() {
        return "DARLENE";
    }
    public override PF_Character.CharacterType GetCharacterType() {
        return PF_Character.CharacterType.MAMA;
    }

    public override string GetTraitName() { return "Hard Knocks"; }
    public override string GetTraitDescription() { return "Waves are weak, but can be charged into super waves by holding the attack button"; }

    protected override void UpdateInput() {
        base.UpdateInput();
        // This is sent on every input update, so animator transitions can depend on whether Attack
        // is still held.
        animator.SetBool("AttackHeld", rewiredPlayer.GetButton("Attack"));
    }

    public override GameObject GetWavePrefab() {
        // Thresholds are checked from the top down. A charge of 0.7 fails 1 but passes 0.5, so it
        // gets the base wavePrefab. A charge of 0.3 falls through to weakWavePrefab.
        if (chargeAmount >= 1) {
            return strongWavePrefab;
        } else if (chargeAmount >= 0.5f) {
            return wavePrefab;
        } else {
            return weakWavePrefab;
        }
    }

    public override string GetSpecialName() {
        return "Meteor Impact";
    }
    public override string GetSpecialDescription() {
        return "Destroy opponent's waves and daze them.";
    }

    void Start() {
        // The five colours are filled in before base.Start runs.
        colorList = new List<PF_Block.BlockColor>();
        colorList.Add(PF_Block.BlockColor.BLUE);
        colorList.Add(PF_Block.BlockColor.GREEN);
        colorList.Add(PF_Block.BlockColor.PURPLE);
        colorList.Add(PF_Block.BlockColor.YELLOW);
        colorList.Add(PF_Block.BlockColor.RED);
        base.Start();
    }

    public override void AttackEnter() {
        // Both attack entry points clear the charge, so a new attack never starts from the
        // previous attack's level.
        chargeAmount = 0;
        base.AttackEnter();
    }

    protected override void StartAttack() {
        chargeAmount = 0;
        base.StartAttack();
    }

    protected override void DoSpecialAttack() {
        GameObject shockWave = Instantiate(specialShockwavePrefab, this.transform.position, Quaternion.identity);
        // The opposite index comes from TeamSlot, and that same player is stunned for stunDuration
        // seconds.
        PhysicsUtility.SetLayerRecursively(shockWave, PF_GameplayManager.Players[PF_GameplayManager.GetOppositePlayerIndex(TeamSlot)].ExplosionTriggerLayer);
        PF_GameplayManager.Players[PF_GameplayManager.GetOppositePlayerIndex(TeamSlot)].Stun(stunDuration);
    }
    void GiveAWildBlock() {
        //color list is blue, green, purple, yellow, red
        PF_Block block = PF_Playfield.GetRandomBlockOfColor(OppositeSide(), colorList, true);
        if (block != null) {
            block.SetColor(block.blockColor, true, false);
            block.Anim.Play("BlockSwap");
        }
    }

    void CantBeParried(PF_Wave[] waves) {
        for (int i = 0; i < waves.Length; i++) {
            waves[i].CanBeParried = false;
        }
    }
}
