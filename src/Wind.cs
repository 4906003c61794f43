/*
 * Spawns wind-trail objects at random intervals and moves each along a randomly chosen enabled
 * iTweenPath, while publishing wind strength and oscillation frequency as global shader values.
 * Higher frequency shortens the spawn interval and higher strength shortens each trail's travel
 * time.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wind : MonoBehaviour
{
	public GameObject WindTrailPrefab;
	public float MinimumSpawnTime = 3.0f;
	public float MaximumSpawnTime = 15.0f;
	
	/// <summary>
	/// Starts negative so the first trail spawns on the first Update.
	/// </summary>
	private float NextWindTrailTime = -1.0f;
	private iTweenPath LastPath;
	
	private List<iTweenPath> Paths = new List<iTweenPath>();
	
	private float Strength;
	private float Frequency;
	
	// Use this for initialization
	void Start ()
	{
		SetWindStrength(1.0f);
		SetOscillationFrequency(25.0f);
		
		Paths.AddRange(GetComponents<iTweenPath>());
	}
	
	// Update is called once per frame
	void Update ()
	{
		NextWindTrailTime -= Time.deltaTime;
		
		if(NextWindTrailTime < 0.0f && WindTrailPrefab != null) {
			// At the default frequency 25 the factor is 1, giving 3 to 15 seconds; at 50 it is
			// 0.5, giving 0.75 to 3.75 seconds.
			float factor = 25.0f / Frequency;
			NextWindTrailTime = Random.Range(MinimumSpawnTime * factor * factor, MaximumSpawnTime * factor * factor);
			
			Vector3[] Path = GetRandomPath();
			
			DebugUtil.Log(DebugType.Special);
			GameObject trail = (GameObject) Instantiate(WindTrailPrefab, Path[0], Quaternion.identity);
			
			// Strength 1 gives a 20-second trail; strength 2 gives 20 × 0.25 = 5 seconds.
			float timeFactor = 1.0f / Strength;
			timeFactor *= timeFactor;
			
			iTween.MoveTo(trail, iTween.Hash("path", Path, "time", 20.0f * timeFactor, "easetype", iTween.EaseType.linear));
		}
	}
	
	private Vector3[] GetRandomPath() {
		iTweenPath path = PickRandomPath();
		
		// Keeps picking until the path is enabled and, when more than one path is enabled, differs
		// from the previous pick.
		while(!path.enabled || (path == LastPath && Paths.FindAll(p => p.enabled).Count > 1)) {
			path = PickRandomPath();
		}
		
		LastPath = path;
		
		return path.nodes.ToArray();
	}
	
	private iTweenPath PickRandomPath() {
		return Paths[Random.Range(0, Paths.Count)];
	}
	
	public void SetWindStrength(float strength) {
		Strength = strength;
		
		Shader.SetGlobalFloat("_WindStrength", strength);
	}
	
	public void SetOscillationFrequency(float oscillationFrequency) {
		Frequency = oscillationFrequency;
		
		Shader.SetGlobalFloat("_OscillationFrequency", oscillationFrequency);
	}
}
