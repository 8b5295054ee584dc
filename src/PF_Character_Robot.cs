/*
 * Replaces the super meter with an overclock shield. The special starts a countdown that falls
 * each frame. The meter shows the remaining fraction of maxOverclockDuration, and the character
 * moves at super speed meanwhile. A hit during overclock pops the shield, ends overclock and
 * grants one second of invulnerability instead of damage. Shield time is summed while active and
 * logged as a stat when overclock ends.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using Muffin.DevTools;
using I2.Loc;
using Sirenix.OdinInspector;

public class PF_Character_Robot : PF_Character
{
    public float overclockDuration = 15f;
    public float maxOverclockDuration = 30f;

    public SpriteRenderer shield;
    private Animator shieldAnimator;

	bool overclock;
	float overclockTimer;
    float chargeAmount = 0f;
    const float MAX_CHARGE_SPEED = 2f;
	public SpriteRenderer introAnimationShield;
    private bool mercyInvuln = false;
    private float shieldStatTimer;

    /// <summary>
    /// AttackEnter and StartAttack reset this to 0, and AttackSpeed reads it.
    /// </summary>
    public float ChargeAmount { get => chargeAmount; set => chargeAmount = value; }

	public override CharacterType GetCharacterType()
	{
		return CharacterType.ROBOT;
	}

	public override PF_StatsManager.StatKey GetStatKeyOverride(PF_StatsManager.StatKey key)
	{
		// Hype activation is recorded under the shield-time stat key for this character.
		if (key == PF_StatsManager.StatKey.HYPE_ACTIVATED)
			return PF_StatsManager.StatKey.SHIELD_TIME;
		return base.GetStatKeyOverride(key);
	}

	public override string GetHypeText()
	{
		return LocalizationManager.GetTranslation("GENERAL_SHIELD");
	}

	#region OVERRIDES
	public override float SuperMeter
    {
        get
        {
            return overclockTimer / maxOverclockDuration;
        }
    }

	public override void Spawn(Vector2 vect)
	{
		base.Spawn(vect);
		SetOverclock(0);
		introAnimationShield.enabled = false;
		shield.enabled = false;
	}

	protected override void Update()
	{
		base.Update();
		if (overclock)
		{
			shieldStatTimer += Time.deltaTime;
		}

		if (overclockTimer > 0)
		{
			overclockTimer -= Time.deltaTime;

			// Crossing zero calls SetOverclock(0), which zeroes the timer, logs shield time and
			// pops the shield.
			if (overclockTimer < 0)
				SetOverclock(0);

			PF_UI.UpdateSuperMeter(this);
		}
	}

    protected override void UpdateInput()
    {
        base.UpdateInput();
        animator.SetBool("AttackHeld", rewiredPlayer.GetButton("Attack"));
    }

    public override float AttackSpeed(int groupHeight)
    {
        float speed = base.AttackSpeed(groupHeight);
        // Mathf.Lerp clamps chargeAmount to 0..1. A value of 0 keeps base speed, 0.5 gives 1.5x
        // and 1 gives 2x.
        return speed * Mathf.Lerp(1,MAX_CHARGE_SPEED,chargeAmount);
    }

    public override float MovementSpeed
    {
        get
        {
			return overclock ? superMovementSpeed * SpeedMod * currentSpeedDamping : movementSpeed * SpeedMod * currentSpeedDamping;
        }
    }

	public override bool TakeHit()
	{
		if (overclock)
		{
			// The shield absorbs this hit, so base.TakeHit is skipped. The hits that follow within
			// one second are also skipped by mercyInvuln.
			SetOverclock(0f);
		    ActivateMercyInvuln();
			return false;
        }
        
        if(mercyInvuln)
            return false;

        return base.TakeHit();
	}

	/// <summary>
	/// Empty, so attack meter gains are discarded. The meter shows overclock time only.
	/// </summary>
	public override void UpdateSuper(float amount)
	{
	}

	private void SetOverclock(float amount)
	{
		var hasOverclocked = overclock;
		overclock = amount > 0;

		if (overclock)
		{
			// New time is added to what remains and capped. With 10 s left, 15 more gives 25. With
			// 20 s left it caps at 30.
			overclockTimer = Mathf.Clamp(overclockTimer + amount, 0, maxOverclockDuration);
			shieldAnimator.ResetTrigger("Pop");
			shieldAnimator.SetTrigger("Activate");
			shield.enabled = true;
		}
		else
		{
			overclockTimer = 0;
			PF_UI.UpdateSuperMeter(this);

            // Only a running overclock logs the stat and pops the shield, so resets at spawn or
            // with an empty timer log nothing.
            if (hasOverclocked)
            {
                shieldAnimator.SetTrigger("Pop");
                PF_StatsManager.LogStatAdditive(PF_StatsManager.StatKey.SHIELD_TIME, shieldStatTimer, TeamSlot);
                shieldStatTimer = 0f;
            }
        }
	}

    private void ActivateMercyInvuln()
    {
        mercyInvuln = true;
        // Invoke looks the method up by name, so renaming DeactivateMercyInvuln stops the reset.
        Invoke("DeactivateMercyInvuln", 1f);
    }

    private void DeactivateMercyInvuln()
    {
        mercyInvuln = false;
    }

	void Awake()
	{
        base.Awake();
		// SetOverclock uses this animator for the shield triggers.
		shieldAnimator = shield.GetComponent<Animator>();
    }

	void Start()
	{
		base.Start();
	}

	public override void AttackEnter()
	{
        chargeAmount = 0f;
        base.AttackEnter();
		// Only the special attack sends Deactivate to the shield animator.
		if (curState == State.SPECIAL_ATTACK)
			shieldAnimator.SetTrigger("Deactivate");
	}

    protected override void StartAttack()
    {
        chargeAmount = 0f;
        base.StartAttack();
    }

	protected override void DoSpecialAttack()
	{
		List<PF_Block> blocks = CurCell.block.GetBlockGroup();
		// Duration shifts by the group size beyond the special's cost. With cost 8 and 11 blocks,
		// 15 + 3 = 18 s. A smaller group shortens it.
		SetOverclock(overclockDuration + (blocks.Count - specials[0].cost));
	}
    #endregion

	#region Collection
    public override void Defeat(bool timeup = true)
	{
		base.Defeat(timeup);
		SetOverclock(0);
	}

	public override void Victory()
	{
		base.Victory();
		SetOverclock(0);
	}
	#endregion
}
