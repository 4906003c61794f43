/*
 * Maps plant types to prefabs and seed item types, and rebuilds soil tiles and plants while a save
 * loads. The four-argument CreatePlant instantiates a prefab, attaches it to soil and sets both
 * growth phases. LoadPlant reads the PlantType attribute that NormalPlant writes and returns the
 * new plant's serializable agent. LoadSoil creates a tile through the terrain and gives it the
 * saved id.
 */
using System;
using System.Xml;
using UnityEngine;

public class PlantManager : MonoBehaviour
{
	public GameObject GrasPrefab;

	public GameObject CarrotPrefab;

	public GameObject CornPrefab;

	public GameObject GrapePrefab;

	public GameObject PotatoPrefab;

	public GameObject PumpkinPrefab;

	public GameObject SaladPrefab;

	public GameObject SugarBeetPrefab;

	public GameObject TomatoPrefab;

	public GameObject WheatPrefab;

	public PlantManager()
	{
	}

	public void CreatePlant(PlantType type, Soil targetSoil, float initialGrowProgress = 0f, float initialProgress = 0f)
	{
		// Expects the prefab to carry NormalPlant. SetSoil places the plant on the tile, and the
		// two setters only assign the progress values.
		GameObject plant = this.CreatePlant(type);
		plant.GetComponent<NormalPlant>().SetSoil(targetSoil);
		plant.GetComponent<NormalPlant>().SetInitialGrowProgress(initialGrowProgress);
		plant.GetComponent<NormalPlant>().SetGrowProgress(initialProgress);
	}

	public GameObject CreatePlant(PlantType type)
	{
		GameObject prefab = null;
		switch (type)
		{
			case PlantType.SugarBeet:
			{
				prefab = this.SugarBeetPrefab;
				break;
			}
			case PlantType.Pumpkin:
			{
				prefab = this.PumpkinPrefab;
				break;
			}
			case PlantType.Carrot:
			{
				prefab = this.CarrotPrefab;
				break;
			}
			case PlantType.Tomato:
			{
				prefab = this.TomatoPrefab;
				break;
			}
			case PlantType.Wheat:
			{
				prefab = this.WheatPrefab;
				break;
			}
			case PlantType.Corn:
			{
				prefab = this.CornPrefab;
				break;
			}
			case PlantType.Potato:
			{
				prefab = this.PotatoPrefab;
				break;
			}
			case PlantType.Salad:
			{
				prefab = this.SaladPrefab;
				break;
			}
			case PlantType.Grape:
			{
				prefab = this.GrapePrefab;
				break;
			}
			case PlantType.Gras:
			{
				prefab = this.GrasPrefab;
				break;
			}
		}
		// Returns null when the type matches no case or the matching prefab field is unassigned.
		if (prefab == null)
		{
			return null;
		}
		DebugUtil.Log(DebugType.Instantiate);
		return (GameObject)UnityEngine.Object.Instantiate(prefab);
	}

	public ItemType GetItemTypeFromPlantType(PlantType plantType)
	{
		switch (plantType)
		{
			// Gras maps to the Gras item itself; every other type maps to its seed item.
			case PlantType.Gras:
			{
				return ItemType.Gras;
			}
			case PlantType.Corn:
			{
				return ItemType.CornSeed;
			}
			case PlantType.Tomato:
			{
				return ItemType.TomatoSeed;
			}
			case PlantType.Wheat:
			{
				return ItemType.WheatSeed;
			}
			case PlantType.Carrot:
			{
				return ItemType.CarrotSeed;
			}
			case PlantType.Salad:
			{
				return ItemType.SaladSeed;
			}
			case PlantType.SugarBeet:
			{
				return ItemType.SugarBeetSeed;
			}
			case PlantType.Potato:
			{
				return ItemType.PotatoSeed;
			}
			case PlantType.Grape:
			{
				return ItemType.GrapeSeed;
			}
			case PlantType.Pumpkin:
			{
				return ItemType.PumpkinSeed;
			}
		}
		// Any other value logs a warning and yields ItemType.None.
		Debug.LogWarning(string.Concat("Plant Type '", plantType, "' could not be converted to an ItemType"));
		return ItemType.None;
	}

	public void LoadSoil(SerializerXmlReader reader, int id, int version)
	{
		if (version >= 1)
		{
			// If no Position element follows, no soil is created for this entry.
			if (!reader.ReadToFollowing("Position"))
			{
				return;
			}
			Vector3 position = reader.ReadVector();
			GameObject soil = Control.GetTerrain().CreateSoil(position);
			// Setting the saved id lets a plant's SoilId resolve to this tile in
			// OnDeserializationComplete.
			soil.GetComponent<SerializableAgent>().SetId(id);
			float fertility = reader.ReadFloat("Fertility");
			float humidity = reader.ReadFloat("Humidity");
			soil.GetComponent<Soil>().SetFertility(fertility);
			soil.GetComponent<Soil>().SetHumidity(humidity);
		}
	}

	public SerializableAgent LoadPlant(XmlReader reader)
	{
		// Convert.ToInt32 returns 0 for a missing attribute, so that case yields whichever
		// PlantType has value 0.
		PlantType plantType = (PlantType)Convert.ToInt32(reader.GetAttribute("PlantType"));
		GameObject plant = this.CreatePlant(plantType);
		return plant.GetComponent<SerializableAgent>();
	}
}
