using UnityEngine;

// Plays the background music on its AudioSource; one instance lives through all scenes.
public class MusicManager : MonoBehaviour
{
	public static MusicManager Instance;

	public float MusicVolume = 1f;
	public float EffectsVolume = 1f;
	// chapters lower this for cutscenes; the music fades towards MusicVolume * MaximumVolume
	public float MaximumVolume = 1f;
	public float FadeSpeed = 0.5f;

	private AudioSource Source;

	void Awake()
	{
		if(Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		Source = GetComponent<AudioSource>();
		if(Source == null)
			Source = gameObject.AddComponent<AudioSource>();
		Source.loop = true;
		UpdateMusicVolume(true);
	}

	void OnLevelWasLoaded(int level)
	{
		MaximumVolume = 1f;
	}

	void Update()
	{
		UpdateMusicVolume(false);
	}

	public AudioSource GetAudioSource()
	{
		return Source;
	}

	public void UpdateMusicVolume(bool immediately)
	{
		if(Source == null)
			return;
		float target = MusicVolume * MaximumVolume;
		Source.volume = immediately ? target : Mathf.MoveTowards(Source.volume, target, FadeSpeed * Time.deltaTime);
	}
}
