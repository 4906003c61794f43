// The animals' part of the farm: the feeding places of the trough and the treadmill ("Laufband") the zombie is lured onto.
// The cow and chicken prefabs are registered with the farm's (GameScenes.cs); the trough itself is made in MakeFarm.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void MakeAnimals()
	{
		// the trough: animals eat its gras (the player's store, shown by its "Storage") standing on its north side
		GameObject trough = GameObject.Find("Feeding Trough Preface");
		trough.AddComponent<FeedingTrough>().FoodType = ItemType.Gras;
		foreach(float x in new[] { 29f, 30f })
		{
			GameObject position = Make("Feeding Position", typeof(FeedingPosition));
			position.transform.parent = trough.transform;
			position.transform.position = new Vector3(x, 0, 44);
			position.transform.rotation = Quaternion.Euler(0, 180, 0);
		}

		// the treadmill beside the professor's bench: built by the craftsman (Upgrade), its corn lures a zombie onto it,
		// the zombie on it (Treadmill, the trigger) runs where the professor looks for it (63, 13)
		GameObject treadmill = Solid("Laufband", new Vector3(63, 0, 13), new Vector3(3, 2, 2), typeof(Treadmill));
		treadmill.tag = "Laufband";
		treadmill.GetComponent<BoxCollider>().isTrigger = true;
		GameObject corn = Make("Corn");
		corn.transform.parent = treadmill.transform;
		corn.transform.localPosition = Vector3.zero;
		GameObject lure = Make("Mais_Fruit_UV", typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider), typeof(TreadmillAttractionTrigger));
		lure.transform.parent = corn.transform;
		lure.transform.position = new Vector3(62, 1, 13);
		lure.GetComponent<SphereCollider>().isTrigger = true;
		MakeShownOnUpgrade(treadmill);

		// the professor's bench (the Trading part builds it; Professor looks it up by its tag): the least it needs here
		GameObject bench = Solid("Labortisch", new Vector3(65, 0, 17), new Vector3(2, 1, 1));
		bench.tag = "Labortisch";
		MakeShownOnUpgrade(bench);
		// the professor's hair (the Trading part's professor): its model, which he colours himself, is named after its file
		List<CharacterAttachmentData> attachments = Control.GetCharacterManager().AttachmentDatabase.Data;
		attachments.Find(data => data.Filename.EndsWith("\\Haare_Male_06.prefab")).Prefab = Prefab("Characters/Attachments/Haare_Male_06");
	}

	// an Upgrade that shows the object (its art and colliders) once it is built
	private static void MakeShownOnUpgrade(GameObject go)
	{
		Upgrade upgrade = go.AddComponent<Upgrade>();
		upgrade.ShowObjectsOnUpgrade = new[] { go };
		upgrade.HideObjectsOnUpgrade = new GameObject[0];
		upgrade.DontShowObjectsOnOtherUpgrade = new UpgradeException[0];
		upgrade.EnableScriptsOnUpgrade = new MonoBehaviour[0];
		upgrade.DisableScriptsOnUpgrade = new MonoBehaviour[0];
	}

	static partial void RegisterAnimalPrefabs()
	{
		Host.RegisterResource("Characters/Attachments/Haare_Male_06", () =>
		{
			GameObject hair = Make("Hair");
			Make("Haare_Male_06", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = hair.transform;
			return hair;
		});
	}
}
