/*
 * At startup, fills the pathfinding lists from the terrain for grid cells 0 to 98 on both x and z.
 */
using UnityEngine;

public class TerrainPositionReserver : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		for(int x = 0; x < 99; x++) {
			for(int z = 0; z < 99; z++) {
				float height = Control.GetTerrain().GetHeight(new Vector3(x, 0.0f, z));
				// A cell more than 0.05 from height 20 is blocked, so 20.03 stays open and 19.9 is
				// blocked; open cells that are not dirt are marked as no-digging.
				if(Mathf.Abs(height - 20.0f) > 0.05f)
				{
					AStar.Instance.AddToBlockingList(x, z);
				}
				else
				{
					TerrainType type = Control.GetTerrain().GetTerrainType(new Vector3(x, 0.0f, z));
					
					if(type != TerrainType.Dirt) {
						AStar.Instance.AddToNoDiggingList(x, z);
					}
				}
			}
		}
	}
}
