/*
 * Holds prefab references assigned in the inspector and has no logic of its own.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
	public GameObject Fight;
	
	public GameObject FightParticles;
	
	public GameObject StunnedStarsParticles;
	
	public GameObject Fence;
}
