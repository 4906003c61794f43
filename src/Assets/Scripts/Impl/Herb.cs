using System.Xml.Serialization;
using UnityEngine;

public class Herb : MonoBehaviour {

	public GameObject Particles;

	void OnDropped()
	{
		DebugUtil.Log(DebugType.Default);
		
		Instantiate(Particles, transform.position, Quaternion.identity);
		

		Destroy(this.gameObject);


		
		GameObject obj = GameObject.Find("HerbPlanted");
		
		if(obj != null)
		{
			obj.GetComponent<EnvironmentObstacle>().Restore(1);


			DebugUtil.Log(DebugType.Default);
			
			Instantiate(Particles, obj.transform.position, Quaternion.identity);
		}
	}
}
