using UnityEngine;

/// <summary>
/// Plays sound effects at the saved effects volume and keeps the music volume that the music source
/// follows. ignorePause lets a sound play while the listener is paused (menus over the pause screen).
/// </summary>
public static class AudioManager {

	private static float sfxVolume = 1f;
	private static float musicVolume = 0.5f;

	public static float SfxVolume { get { return sfxVolume; } }
	public static float MusicVolume { get { return musicVolume; } }

	//Two sources on one hidden object that lives for the session: one stops with the listener pause, one doesn't
	private static AudioSource source;
	private static AudioSource pauseFreeSource;

	public static void SetSFXVolume (float volume) {
		sfxVolume = volume;
	}

	public static void SetMusicVolume (float volume) {
		musicVolume = volume;
		if (GameManager.instance != null) {
			GameManager.Audio.volume = volume;
		}
	}

	/// <summary>
	/// A sound with no position, for menus and the HUD.
	/// </summary>
	public static void PlayOneShot2D (AudioClip clip, bool ignorePause = false) {
		GetSource(ignorePause).PlayOneShot(clip, sfxVolume);
	}

	public static void PlayOneShot (AudioClip clip, bool ignorePause, bool spatial) {
		PlayOneShot(clip, ignorePause, Vector3.zero, spatial);
	}

	/// <summary>
	/// A spatial sound plays at position in the world; otherwise it plays like PlayOneShot2D.
	/// </summary>
	public static void PlayOneShot (AudioClip clip, bool ignorePause, Vector3 position, bool spatial) {
		if (spatial) {
			AudioSource.PlayClipAtPoint(clip, position, sfxVolume);
		} else {
			PlayOneShot2D(clip, ignorePause);
		}
	}

	static AudioSource GetSource (bool ignorePause) {
		if (source == null) {
			GameObject audioObject = new GameObject("AudioManager");
			Object.DontDestroyOnLoad(audioObject);
			source = audioObject.AddComponent<AudioSource>();
			pauseFreeSource = audioObject.AddComponent<AudioSource>();
			pauseFreeSource.ignoreListenerPause = true;
		}
		return ignorePause ? pauseFreeSource : source;
	}
}
