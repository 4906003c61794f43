using UnityEngine;

// The ground at a position of the farm terrain (FarmTerrain.GetTerrainType); only dirt can be dug.
public enum TerrainType
{
	Dirt,
	Grass,
	Path,
	Water
}
