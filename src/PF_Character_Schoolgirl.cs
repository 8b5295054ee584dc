/*
 * Block fall speed follows movement. Each completed move adds 0.1, up to 1. After a pause derived
 * from movement speed, it drops back to 0.1. Hype doubles it, and outside play it is 1. The
 * special fires waves in a shuffled row order: the first wave immediately, each later one from an
 * animation event.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PF_Character_Schoolgirl : PF_Character
{
	public override CharacterType GetCharacterType()
	{
		return CharacterType.SCHOOLGIRL;
	}

	public int numSpecialAttackWaves = 4;
	public float delayBetweenWaves = 0.25f;
	private int[] wavePositions;
	private int waveNumber;

	private const float BLOCK_SPEED_PER_MOVEMENT = 0.1f;
	private const float MAX_BLOCK_SPEED = 1f;
	private const float MIN_BLOCK_SPEED = 0.1f;
	private const float SPEED_DECAY_DELAY = 0.5f;

	public float currentBlocksSpeed = 0.1f;
	private float speedDecayTimer = 0;

	#region Overrides
	public override float BlockFallSpeedMod
	{
		get
		{
			if (PF_GameplayManager.State != PF_GameplayManager.GameState.PLAYING)
				return 1f;
			return currentBlocksSpeed * (IsHype ? 2f : 1f);
		}
	}

	public override bool ShouldBlocksFallInstant()
    {
        return false;
    }

    void Start()
    {
        // Row indices 0 to Height - 1, reshuffled at every special.
        wavePositions = new int[PF_GameplayManager.Playfield.Height];
        for (int i = 0; i < wavePositions.Length; i++)
            wavePositions[i] = i;

        base.Start();

        MovementCompleteDelegate += MovementAccelerateBlocks;
    }

	protected override void Update()
	{
		base.Update();
		if (speedDecayTimer > 0)
		{
			speedDecayTimer -= Time.deltaTime;
			if (speedDecayTimer <= 0)
			{
				currentBlocksSpeed = MIN_BLOCK_SPEED;
			}
		}
	}

	public override string GetTraitDescription()
	{
		return "Only needs 2 blocks to attack but blocks fall slowly when standing still";
	}

	protected override void DoSpecialAttack()
	{
		waveNumber = 0;
		ShuffleWavePositions();
		IndividualSuperWave();
	}

	public override void CharacterAnimationAction(int index = 0)
	{
		IndividualSuperWave();
	}

	private void IndividualSuperWave()
	{
		// waveNumber is reset only by DoSpecialAttack, so calls between two specials must not
		// exceed the row count.
		int waveLine = wavePositions[waveNumber];
		specials[0].Fire(this, posX, waveLine, true);
		waveNumber++;
	}

	private void ShuffleWavePositions()
	{
		// Fisher–Yates: each position swaps with a random index at or after it. Random.Range's
		// upper bound is exclusive, so every order is equally likely.
		for (int i = 0; i < wavePositions.Length; i++)
		{
			int temp = wavePositions[i];
			int randomIndex = Random.Range(i, wavePositions.Length);
			wavePositions[i] = wavePositions[randomIndex];
			wavePositions[randomIndex] = temp;
		}
	}

	public void MovementAccelerateBlocks()
	{
		currentBlocksSpeed = Mathf.Min(currentBlocksSpeed + BLOCK_SPEED_PER_MOVEMENT, MAX_BLOCK_SPEED);
		// The decay delay is inverse to movement speed. At MovementSpeed 4, the boost lasts 0.5 s
		// after the last move.
		speedDecayTimer = 2f / MovementSpeed;
	}
	#endregion
}
