/*
 * Plays AudioClips as throwaway sounds: each call makes a temporary GameObject with an AudioSource
 * and destroys it once the clip's length has passed. The clip fields are set on the component. The
 * nested OneShotManager, made on first request and bound to this component, maps each named sound
 * to a positional play at full volume, unless its method takes a volume. Volume is scaled by the
 * music manager's effects volume when one exists, and pitch follows Time.timeScale.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays sound effects at a position; the one-shot manager plays the game's common effect sounds.
public class AudioManager : MonoBehaviour
{
	public AudioClip StoneImpact;
	public AudioClip Thud;
	public AudioClip ShortWoosh;
	public AudioClip Slingshot;
	public AudioClip FruitImpact;
	public AudioClip WoodImpact;
	public AudioClip WeedImpact;
	public AudioClip Chicken;
	public AudioClip Fall;
	public AudioClip FightHit;
	public AudioClip Harvest;
	public AudioClip Pickup;
	public AudioClip ToolSwoosh;
	public AudioClip WaterPump;

	private OneShotManager OneShots;

	public OneShotManager GetOneShotManager()
	{
		// Made once on the first call and reused afterwards, so callers share one manager per
		// AudioManager.
		if(OneShots == null)
			OneShots = new OneShotManager(this);
		return OneShots;
	}

	// is2D: heard everywhere, not from the position
	public AudioSource PlayOneShot(AudioClip clip, Vector3 position, float volume, bool is2D)
	{
		GameObject go = new GameObject("One shot audio");
		// A 2D source has panLevel 0, so its position does not matter and it is put at the origin.
		go.transform.position = is2D ? Vector3.zero : position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.panLevel = is2D ? 0f : 1f;
		// Example: volume 0.5 with EffectsVolume 0.8 gives 0.4. Without a MusicManager the volume
		// is used as passed.
		source.volume = volume * (MusicManager.Instance != null ? MusicManager.Instance.EffectsVolume : 1f);
		source.pitch = Time.timeScale;
		source.Play();
		// A null clip gives a delay of 0, so the object is destroyed at once.
		Destroy(go, clip != null ? clip.length : 0f);
		return source;
	}

	public class OneShotManager
	{
		private AudioManager Manager;

		public OneShotManager(AudioManager manager)
		{
			Manager = manager;
		}

		private void Play(AudioClip clip, Vector3 position, float volume)
		{
			// Always passes false for is2D, so every sound from this manager is heard from its
			// position.
			Manager.PlayOneShot(clip, position, volume, false);
		}

		public void PlayStoneImpact(Vector3 position) { Play(Manager.StoneImpact, position, 1f); }
		public void PlayThud(Vector3 position) { Play(Manager.Thud, position, 1f); }
		public void PlayShortWoosh(Vector3 position, float volume) { Play(Manager.ShortWoosh, position, volume); }
		public void PlaySlingshot(Vector3 position) { Play(Manager.Slingshot, position, 1f); }
		public void PlayFruitImpact(Vector3 position) { Play(Manager.FruitImpact, position, 1f); }
		public void PlayWoodImpact(Vector3 position) { Play(Manager.WoodImpact, position, 1f); }
		public void PlayWeedImpact(Vector3 position) { Play(Manager.WeedImpact, position, 1f); }
		public void PlayChicken(Vector3 position) { Play(Manager.Chicken, position, 1f); }
		public void PlayFall(Vector3 position, float volume) { Play(Manager.Fall, position, volume); }
		public void PlayFightHit(Vector3 position) { Play(Manager.FightHit, position, 1f); }
		public void PlayHarvest(Vector3 position) { Play(Manager.Harvest, position, 1f); }
		public void PlayPickup(Vector3 position) { Play(Manager.Pickup, position, 1f); }
		public void PlayToolSwoosh(Vector3 position) { Play(Manager.ToolSwoosh, position, 1f); }
		public void PlayWaterPump(Vector3 position) { Play(Manager.WaterPump, position, 1f); }
		public void PlayWaterPump(Vector3 position, float volume) { Play(Manager.WaterPump, position, volume); }
	}
}
