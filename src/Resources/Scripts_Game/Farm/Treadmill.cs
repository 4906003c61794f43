using UnityEngine;

public class Treadmill : MonoBehaviour {
	
	private Zombie TreadingZombie;
	
	private Professor Professor; // must exist!
	
	// Use this for initialization
	void Start () {
		Professor = FindProfessor();
	}
	
	// Update is called once per frame
	void Update () {
		if(TreadingZombie != null) {
			TreadingZombie.GetTaskQueue().SetIsPerforming(false);
			TreadingZombie.transform.position = new Vector3(63f, 0.6f, 13); // zombie sollte nur auf dem entsprechenen tile laufen
			TreadingZombie.transform.rotation = Quaternion.Euler(0, 270, 0);
			TreadingZombie.PlayAnimation("run", 0.1f);
			TreadingZombie.DrawAlert = false;
			TreadingZombie.LookForTargets = false;
			TreadingZombie.Health = TreadingZombie.GetMaxHealth(); // zombie is still alive
			TreadingZombie.IsFightable = false; 
			if(Control.GetPlayer().GetInventory().GetAmount(ItemType.Electricity) == 0) Control.GetPlayer().GetInventory().PutItem(ItemType.Electricity); // the treading zombie makes electricity for the juicers
		}
		
		
		
	}
	
	void OnTriggerEnter(Collider other) {
		if(Professor == null) {
			Professor = FindProfessor();
		}
		
		if(other.tag=="Zombie" && ! TreadingZombie && Professor != null && ! Professor.GetHasThrownPotion())  
		{
			TreadingZombie = other.gameObject.GetComponent<Zombie>();
		}
	}
	
	public Zombie GetTreadingZombie() {
		return TreadingZombie;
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
