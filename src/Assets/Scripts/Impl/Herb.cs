/*
 * When dropped, the herb spawns particles, destroys itself and restores the scene object named
 * HerbPlanted, with a second burst there.
 */
using System.Xml.Serialization;
using UnityEngine;

public class Herb : MonoBehaviour {

	public GameObject Particles;

	void OnDropped()
	{
		DebugUtil.Log(DebugType.Default);
		
		Instantiate(Particles, transform.position, Quaternion.identity);
		

		// Unity destroys the object at the end of the frame, so the lines below still run.
		Destroy(this.gameObject);


		
		GameObject herbPlanted = GameObject.Find("HerbPlanted");
		
		if(herbPlanted != null)
		{
			herbPlanted.GetComponent<EnvironmentObstacle>().Restore(1);


			DebugUtil.Log(DebugType.Default);
			
			Instantiate(Particles, herbPlanted.transform.position, Quaternion.identity);
		}
	}
}
