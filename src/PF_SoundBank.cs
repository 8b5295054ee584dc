using UnityEngine;

/// <summary>
/// The shared sound effects and music, reached through instance. Put it on the GameManager's object
/// so it lasts between scenes; a second bank that comes with a reloaded scene is ignored.
/// </summary>
public class PF_SoundBank : MonoBehaviour {

	public static PF_SoundBank instance;

	public static AudioClip MenuCycle { get { return instance.menuCycle; } }
	public static AudioClip OptionConfirmed { get { return instance.optionConfirmed; } }

	[Header("Music")]
	public AudioClip titleMusic;

	[Header("Menus")]
	public AudioClip menuCycle;
	public AudioClip optionConfirmed;
	public AudioClip invalidSelection;
	public AudioClip playerJoined;
	public AudioClip playerLevelUp;
	public AudioClip uiSlide;

	[Header("Round")]
	public AudioClip roundStart;
	public AudioClip timerCountDown;
	public AudioClip suddenDeath;
	public AudioClip ko;
	public AudioClip soundLevelUp;
	public AudioClip superMeterFull;
	public AudioClip secondWind;

	[Header("Blocks")]
	public AudioClip blockSelect;
	public AudioClip blockSwap;
	public AudioClip cancelSwap;
	public AudioClip blockLanding;
	public AudioClip blockInstantDrop;

	[Header("Waves")]
	public AudioClip waveMovementSound;
	public AudioClip waveCrash;
	public AudioClip waveExplosion;
	public AudioClip attackInterrupt;
	//One per barrier height, the last one for every taller barrier
	public AudioClip[] barrierBuildup;

	void Awake () {
		if (instance == null) {
			instance = this;
		}
	}
}
