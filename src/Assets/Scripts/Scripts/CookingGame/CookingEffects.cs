/*
 * Plays the sound and particle feedback for a sliced fruit. OnSlice is the entry point: it plays
 * one random hit clip and one random splat clip, turns the cut velocity into a z-rotation angle,
 * and spawns drops, a few delayed flat splatters and, for fast cuts, a directional splatter. Every
 * effect is tinted by a per-fruit color whose alpha each spawner scales differently.
 */
using UnityEngine;
using System.Collections;

public class CookingEffects : MonoBehaviour {

	public GameObject FlatSplatter;
	public GameObject DirectionalSplatter;
	public GameObject CutFx;
	
	public AudioClip[] HitSounds;
	public AudioClip[] SplatSounds;

	// Use this for initialization
	void Start () {
	
	}
	
	private void TestFx()
	{
		OnSlice(new Vector3(0.0f, 1.717848f,0), Vector3.up, CookingGame.FruitType.Corn);
	}
	
	private void PlaySounds()
	{
		// Random.Range with int arguments excludes the upper bound, so any clip in each array can
		// be picked; an empty array throws here.
		AudioSource.PlayClipAtPoint(HitSounds[Random.Range(0, HitSounds.Length)], Vector3.zero, 0.7f);
		AudioSource.PlayClipAtPoint(SplatSounds[Random.Range(0, SplatSounds.Length)], Vector3.zero, 1.0f);
	}
	
	public void OnSlice(Vector3 position, Vector3 velocity, CookingGame.FruitType fruitType)
	{
		PlaySounds();
		// Vector3.Angle only returns 0 to 180, so downward velocities are mirrored to give a full
		// 0 to 360 angle: velocity (0, -1, 0) gives 90, then 360 - 90 = 270.
		float angle = Vector3.Angle(Vector3.right, velocity);
		if( velocity.y < 0)
		{
			angle = 360 - angle;
		}
		
		// Every spawn below uses this scaled x, so a slice at x = 2 places its effects at x = 3.
		position.x *= 1.5f;
		
		SpawnDrops(position + velocity * 0.07f, angle, fruitType);
		SpawnSplatter(position, velocity.magnitude, fruitType);
		// The directional splatter is added only when the cut velocity's magnitude exceeds 3.
		if(velocity.magnitude > 3.0f)
		{
			SpawnDirectionalSplatter(position + velocity* 0.03f, angle, fruitType);
		}
	}
	
	private void SpawnDrops(Vector3 position, float rotation, CookingGame.FruitType fruitType)
	{
		DebugUtil.Log(DebugType.CookingGame);
		GameObject dropsObj = (GameObject) Instantiate(CutFx);
		dropsObj.transform.position = position;
		dropsObj.transform.rotation = Quaternion.Euler(0, 0, rotation);
		// Adds a random spin about the object's own up axis on top of the z angle set above.
		dropsObj.transform.RotateAround(dropsObj.transform.up, Random.Range(0.0f, 360.0f));
		dropsObj.GetComponent<ParticleSystem>().startColor = GetColorFromFruitType(fruitType, 5.0f);
		dropsObj.transform.GetChild(0).GetComponent<ParticleSystem>().startColor = GetColorFromFruitType(fruitType, 5.0f);
	}
	
	private void SpawnSplatter(Vector3 position, float force, CookingGame.FruitType fruitType)
	{
		Color color = GetColorFromFruitType(fruitType, 0.3f);
		
		// The splat count follows the cut speed: magnitude 2 gives round(1.8) = 2, anything from
		// about 3.9 up is capped at 4, and even a stationary cut gives 1.
		int splatCount = Mathf.RoundToInt(force * 0.9f);
		splatCount = Mathf.Clamp(splatCount, 1, 4);
		float distance = 0.7f;
		for(int i=0; i<splatCount; i++)
		{
			float duration = Random.Range(0.4f, 0.8f);
			Vector3 randomOffset = new Vector3(Random.Range(-distance, distance), Random.Range(-distance, distance), 0);
			randomOffset.Normalize();
			// The random direction is normalized and scaled by the splat's duration, so each splat
			// lands 0.4 to 0.8 units away and appears after 0.15 times that distance: 0.6 units
			// away means a 0.09-second delay.
			randomOffset *= duration;
			StartCoroutine(SpawnSplatter(position + randomOffset + Vector3.up * 0.3f, color, duration * 0.15f));
		}
		
		
	}
	
	private IEnumerator SpawnSplatter(Vector3 position, Color color, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Every flat splatter ends up at z = 1.1, whatever depth the slice happened at.
		position.z = 1.1f;
		DebugUtil.Log(DebugType.CookingGame);
		GameObject newSplatter = (GameObject) Instantiate(FlatSplatter);
		newSplatter.transform.position = position;
		newSplatter.transform.rotation = Quaternion.Euler(0,-180, Random.Range(0.0f, 360.0f));
		// The tint is set on the first child's material, not the root, so the prefab needs that
		// child.
		newSplatter.transform.GetChild(0).renderer.material.SetColor("_TintColor", color);
	}
	
	private void SpawnDirectionalSplatter(Vector3 position, float rotation, CookingGame.FruitType fruitType)
	{
		position.z = 1.1f;
		DebugUtil.Log(DebugType.CookingGame);
		GameObject newSplatter = (GameObject) Instantiate(DirectionalSplatter);
		newSplatter.transform.position = position + Vector3.up * 0.3f;
		newSplatter.transform.rotation = Quaternion.Euler(0,-180, 90 - rotation);
		newSplatter.transform.GetChild(0).renderer.material.SetColor("_TintColor", GetColorFromFruitType(fruitType, 0.4f));
	}
	
	private Color GetColorFromFruitType(CookingGame.FruitType fruitType, float alpha = 0.8f)
	{
		// Fruit types mostly share colors in pairs; each branch scales the caller's alpha by its
		// own factor, and any unlisted type gets white with the alpha unchanged.
		switch	(fruitType)
		{
			case CookingGame.FruitType.Corn: 
			case CookingGame.FruitType.Wheat: 
				return new Color(190.0f/255.0f, 147.0f/255.0f, 20.0f/255.0f, alpha * 0.8f);
			case CookingGame.FruitType.Tomato: 
			case CookingGame.FruitType.Apple: 
				return new Color(156.0f/255.0f, 45.0f/255.0f, 45.0f/255.0f, alpha * 1.2f);
			case CookingGame.FruitType.Carrot: 
			case CookingGame.FruitType.Pumpkin: 
				return new Color(167.0f/255.0f, 83.0f/255.0f, 27.0f/255.0f, alpha * 0.9f);
			case CookingGame.FruitType.Potato: 
				return new Color(105.0f/255.0f, 98.0f/255.0f, 69.0f/255.0f, alpha * 1.4f);
			case CookingGame.FruitType.Salad: 
				return new Color(65.0f/255.0f, 116.0f/255.0f, 50.0f/255.0f, alpha * 1.2f);
			case CookingGame.FruitType.SugarBeet:
			case CookingGame.FruitType.Egg:
					return new Color(0.8f, 0.8f, 0.8f, alpha * 0.7f);
			default:
				return new Color(1.0f, 1.0f, 1.0f, alpha);
		}
	}
}
