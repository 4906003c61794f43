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
		GameObject gameObject = this.CreatePlant(type);
		gameObject.GetComponent<NormalPlant>().SetSoil(targetSoil);
		gameObject.GetComponent<NormalPlant>().SetInitialGrowProgress(initialGrowProgress);
		gameObject.GetComponent<NormalPlant>().SetGrowProgress(initialProgress);
	}

	public GameObject CreatePlant(PlantType type)
	{
		GameObject gameObject = null;
		switch (type)
		{
			case PlantType.SugarBeet:
			{
				gameObject = this.SugarBeetPrefab;
				break;
			}
			case PlantType.Pumpkin:
			{
				gameObject = this.PumpkinPrefab;
				break;
			}
			case PlantType.Carrot:
			{
				gameObject = this.CarrotPrefab;
				break;
			}
			case PlantType.Tomato:
			{
				gameObject = this.TomatoPrefab;
				break;
			}
			case PlantType.Wheat:
			{
				gameObject = this.WheatPrefab;
				break;
			}
			case PlantType.Corn:
			{
				gameObject = this.CornPrefab;
				break;
			}
			case PlantType.Potato:
			{
				gameObject = this.PotatoPrefab;
				break;
			}
			case PlantType.Salad:
			{
				gameObject = this.SaladPrefab;
				break;
			}
			case PlantType.Grape:
			{
				gameObject = this.GrapePrefab;
				break;
			}
			case PlantType.Gras:
			{
				gameObject = this.GrasPrefab;
				break;
			}
		}
		if (gameObject == null)
		{
			return null;
		}
		DebugUtil.Log(DebugType.Instantiate);
		GameObject gameObject1 = (GameObject)UnityEngine.Object.Instantiate(gameObject);
		return gameObject1;
	}

	public ItemType GetItemTypeFromPlantType(PlantType plantType)
	{
		switch (plantType)
		{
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
		Debug.LogWarning(string.Concat("Plant Type '", plantType, "' could not be converted to an ItemType"));
		return ItemType.None;
	}

	public void LoadSoil(SerializerXmlReader reader, int id, int version)
	{
		if (version >= 1)
		{
			if (!reader.ReadToFollowing("Position"))
			{
				return;
			}
			Vector3 vector3 = reader.ReadVector();
			GameObject gameObject = Control.GetTerrain().CreateSoil(vector3);
			gameObject.GetComponent<SerializableAgent>().SetId(id);
			float single = reader.ReadFloat("Fertility");
			float single1 = reader.ReadFloat("Humidity");
			gameObject.GetComponent<Soil>().SetFertility(single);
			gameObject.GetComponent<Soil>().SetHumidity(single1);
		}
	}

	public SerializableAgent LoadPlant(XmlReader reader)
	{
		PlantType num = (PlantType)Convert.ToInt32(reader.GetAttribute("PlantType"));
		GameObject gameObject = this.CreatePlant(num);
		return gameObject.GetComponent<SerializableAgent>();
	}
}
