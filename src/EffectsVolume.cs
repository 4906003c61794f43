using UnityEngine;
using System.Collections.Generic;

// Scales every sound effect (all AudioSources but the music) by the effects volume, and their pitch by the game speed.
public static class EffectsVolume
{
	private static Dictionary<AudioSource, float> BaseVolumes = new Dictionary<AudioSource, float>();
	// the effects volume of the last update: a source seen for the first time was made at it
	private static float LastEffectsVolume = 1f;

	private static IEnumerable<AudioSource> GetEffects()
	{
		AudioSource music = MusicManager.Instance != null ? MusicManager.Instance.GetAudioSource() : null;
		foreach(AudioSource source in Object.FindObjectsOfType<AudioSource>())
		{
			if(source != music)
				yield return source;
		}
	}

	public static void UpdateAllEffectsVolumes()
	{
		float effectsVolume = MusicManager.Instance != null ? MusicManager.Instance.EffectsVolume : 1f;
		foreach(AudioSource source in GetEffects())
		{
			float baseVolume;
			if(!BaseVolumes.TryGetValue(source, out baseVolume))
			{
				// A source not seen before already plays at the last effects volume, so dividing
				// recovers its base: 0.4 at 0.5 gives 0.8. At 0 nothing can be recovered, so its
				// volume is taken as it is.
				baseVolume = LastEffectsVolume > 0f ? source.volume / LastEffectsVolume : source.volume;
				BaseVolumes[source] = baseVolume;
			}
			source.volume = baseVolume * effectsVolume;
		}
		LastEffectsVolume = effectsVolume;
	}

	public static void UpdateAllEffectsPitches()
	{
		foreach(AudioSource source in GetEffects())
			source.pitch = Time.timeScale;
	}
}
