/*
 * Turns off this trigger and hides the Mais_Fruit_UV child of its parent once the treadmill has a
 * treading zombie or the professor has thrown the potion.
 */
using UnityEngine;

public class TreadmillAttractionTrigger : MonoBehaviour {
	
	private Treadmill Treadmill;
	
	private Professor Professor; // must exist!
	
	// Use this for initialization
	void Start () {
		// The Treadmill must sit on this object's grandparent.
		Treadmill = transform.parent.parent.GetComponent<Treadmill>();
		Professor = FindProfessor();
	}
	
	// Update is called once per frame
	void Update () {
		// Once the collider is off it stays off, so later frames skip all checks.
		if(!collider.enabled) return; // performance optimization
		
		if(Treadmill.GetTreadingZombie() != null) {
			collider.enabled = false;
			transform.parent.Find("Mais_Fruit_UV").renderer.enabled =false;
			
		}
		if(Professor != null && Professor.GetHasThrownPotion()) {
			collider.enabled = false;
			transform.parent.Find("Mais_Fruit_UV").renderer.enabled =false;
		}
	}
	
	
	private Professor FindProfessor() {
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");
		foreach(GameObject mynpc in npcs) {
			if(mynpc.GetComponent<Professor>()!= null) {
				return mynpc.GetComponent<Professor>();
			}
		}
			
		return null;
	}
}
