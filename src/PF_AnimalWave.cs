/*
 * A wave launched by a character: on start it plays one spawn clip picked at random. Setup binds
 * the wave to its owner, aims it away from the owner's side and registers it with the owner and
 * the gameplay manager. It then opens a parry window and starts the movement clip on its audio
 * source.
 */
using UnityEngine;

public class PF_AnimalWave : PF_Wave {

	public AudioClip[] spawnSounds;

	private void Start()
	{
		if(spawnSounds != null && spawnSounds.Length > 0)
		{
			// Integer Random.Range excludes the upper bound, so the index always falls in
			// 0..Length-1.
			AudioManager.PlayOneShot(spawnSounds[Random.Range(0, spawnSounds.Length)], true, this.transform.position, true);
		}

		base.Start();
	}

	public override void Setup(PF_Character c)
	{
		owner = c;

		if(Owner.MySide == PF_Character.Side.LEFT)
			direction = Direction.RIGHT;
		if(Owner.MySide == PF_Character.Side.RIGHT)
			direction = Direction.LEFT;

		meshRoot.localRotation = Quaternion.Euler(0, 180, 0);
		PhysicsUtility.SetLayerRecursively(this.gameObject, Owner.WaveLayer);
		Owner.CurWaves.Add(this);
		PF_GameplayManager.AddWave(this);
		this.ParryFrame = true;
		StartCoroutine(ExitParryFrame());
		distanceTravelled = 0.0f;
		
		if(waveMovementSound == null)
			waveMovementSound = PF_SoundBank.instance.waveMovementSound;
		
		GetComponent<AudioSource>().volume = AudioManager.SfxVolume;
		if(this.waveGroupSize > 0) {
			// Volume is divided by half the group size: a group of 4 plays at SfxVolume / 2, while
			// a group of 1 plays at double SfxVolume.
			GetComponent<AudioSource>().volume /= this.waveGroupSize / 2.0f;
		}
		GetComponent<AudioSource>().clip = waveMovementSound;
		GetComponent<AudioSource>().Play();
	}
}
