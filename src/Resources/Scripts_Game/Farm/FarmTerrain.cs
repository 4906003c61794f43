using UnityEngine;
using System.Collections.Generic;

// The ground of the farm ("Terrain"). Its collider is the ground surface; heights are measured from the
// terrain's own position (like a Unity terrain). It keeps the soil patches dug into it, one per grid cell.
public class FarmTerrain : MonoBehaviour
{
	public GameObject SoilPrefab;
	// the paths, yards and floors (x/z in world units): no soil is dug there
	public Rect[] PathAreas = new Rect[0];

	private Dictionary<IntVector2, Soil> Soils = new Dictionary<IntVector2, Soil>();

	// a new soil patch on the grid cell of position (the one there when there is one already)
	public GameObject CreateSoil(Vector3 position)
	{
		Soil existing = GetSoil(position);
		if(existing != null)
			return existing.gameObject;

		Vector3 gridPosition = Helper.GetGridPosition(position);
		GameObject soilObject = (GameObject)Instantiate(SoilPrefab, gridPosition, Quaternion.identity);
		Soil soil = soilObject.GetComponent<Soil>();
		IntVector2 cell = GetCell(gridPosition);
		Soils[cell] = soil;

		// soil can be walked on, but nothing is built there
		if(AStar.Instance.GetBlockingType(gridPosition) == AStar.BlockingType.NotBlocked)
			AStar.Instance.AddToBlockingList(cell.x, cell.y, AStar.BlockingType.IsHole);

		// sprinklers close by water the new patch too
		foreach(GameObject sprinklerObject in GameObject.FindGameObjectsWithTag("Sprinkler")) {
			Sprinkler sprinkler = sprinklerObject.GetComponent<Sprinkler>();
			HandHeldObject handHeld = sprinklerObject.GetComponent<HandHeldObject>();
			if(sprinkler != null && (handHeld == null || !handHeld.IsPickedUp()))
				sprinkler.AddSoil(soil);
		}
		return soilObject;
	}

	// a soil patch with a plant of that type growing in it (initialGrowProgress: how far the plant has grown up, growProgress: how ripe it is)
	public GameObject CreateSoil(Vector3 position, PlantType plantType, float initialGrowProgress, float growProgress)
	{
		GameObject soilObject = CreateSoil(position);
		Soil soil = soilObject.GetComponent<Soil>();
		if(soil.GetPlant() == null)
			Control.GetPlantManager().CreatePlant(plantType, soil, initialGrowProgress, growProgress);
		return soilObject;
	}

	public Soil GetSoil(Vector3 position)
	{
		Soil soil;
		if(Soils.TryGetValue(GetCell(position), out soil) && soil != null)
			return soil;
		return null;
	}

	public bool HasSoil(Vector3 position)
	{
		return GetSoil(position) != null;
	}

	// called by a soil patch that goes away
	public void RemoveSoilPosition(Vector3 position)
	{
		IntVector2 cell = GetCell(position);
		if(!Soils.Remove(cell))
			return;
		if(AStar.Instance.GetBlockingType(Helper.GetGridPosition(position)) == AStar.BlockingType.IsHole)
			AStar.Instance.RemoveFromBlockingList(cell.x, cell.y);
	}

	// the height of the ground above the terrain's position (0 where there is no ground)
	public float GetHeight(Vector3 position)
	{
		if(collider == null)
			return 0f;
		Ray ray = new Ray(new Vector3(position.x, transform.position.y + 10000f, position.z), new Vector3(0f, -1f, 0f));
		RaycastHit hit;
		if(collider.Raycast(ray, out hit, Mathf.Infinity))
			return hit.point.y - transform.position.y;
		return 0f;
	}

	public TerrainType GetTerrainType(Vector3 position)
	{
		foreach(Rect area in PathAreas) {
			if(position.x >= area.xMin && position.x < area.xMax && position.z >= area.yMin && position.z < area.yMax)
				return TerrainType.Path;
		}
		return TerrainType.Dirt;
	}

	// the cell nearest to position that has no soil and can be walked on (to put things down)
	public static Vector3 FindNearestPatchWithoutSoil(Vector3 position)
	{
		Vector3 center = Helper.GetGridPosition(position);
		FarmTerrain terrain = Control.GetTerrain();
		for(int radius = 0; radius < 32; radius++) {
			for(int x = -radius; x <= radius; x++) {
				for(int z = -radius; z <= radius; z++) {
					if(Mathf.Abs(x) != radius && Mathf.Abs(z) != radius)
						continue;
					Vector3 cell = center + new Vector3(x, 0f, z);
					if((terrain == null || !terrain.HasSoil(cell)) && !AStar.Instance.IsPositionBlocked(cell))
						return cell;
				}
			}
		}
		return center;
	}

	private IntVector2 GetCell(Vector3 position)
	{
		return new IntVector2(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
	}
}
