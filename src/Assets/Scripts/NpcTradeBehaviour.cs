/*
 * Holds an NPC's trade settings as public serialized fields, with no logic of its own.
 */
using UnityEngine;

public class NpcTradeBehaviour : MonoBehaviour
{
	public ItemProperties[] FavoriteProperties = null;
	
	public float PatienceEnqueued = 0.0f;
	public float PatienceSitting = 0.0f;
	
	public float MaxTargetValueRatio = 1.0f;
	public float MinTargetValueRatio = 1.0f;
}
