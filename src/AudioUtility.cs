using UnityEngine;
using DG.Tweening;

/// <summary>
/// Keeps track of which source carries the music and crossfades between sources.
/// </summary>
public static class AudioUtility {

	public static AudioSource CurMusicSource { get; set; }

	/// <summary>
	/// Fades from out to silence and to up to targetVolume over seconds, starting to if it is not
	/// playing. to becomes the current music source at once.
	/// </summary>
	public static void FadeSwitchMusic (AudioSource from, AudioSource to, float seconds, float targetVolume) {
		DOTween.Kill(from);
		DOTween.Kill(to);
		DOTween.To(() => from.volume, v => from.volume = v, 0f, seconds).SetId(from);
		DOTween.To(() => to.volume, v => to.volume = v, targetVolume, seconds).SetId(to);
		if (!to.isPlaying) {
			to.Play();
		}
		CurMusicSource = to;
	}
}
