// The storages of the farm: the produce storages the prologue fills (ItemStorage), the tool cupboard, a crate, a bundle
// that is collected into its storage, the cart "Karren"; and the prefab of the goods that are collected, not carried.
using UnityEngine;

public static partial class Scenes
{
	// the produce the prologue asks two of each of (StoryChapter010Preface), each in a storage of its own
	private static readonly ItemType[] StoredProduce = { ItemType.Corn, ItemType.Potato, ItemType.Tomato, ItemType.Salad, ItemType.Wheat };
	private static readonly string[] StoredProduceNames = { "Corn", "Potato", "Tomato", "Salad", "Wheat" };

	static partial void MakeStorages()
	{
		// the player's inventory lists its goods grouped by kind, each kind by value
		Control.GetPlayer().GetInventory().SortItems = Inventory.SortItemsType.ByType;

		// a storage for each kind of produce: one piece shows for each one stored
		for(int i = 0; i < StoredProduce.Length; i++)
		{
			GameObject storage = Solid(StoredProduceNames[i] + " Storage", new Vector3(29 + i, 0, 56), new Vector3(1, 0.5f, 1), typeof(ItemStorage));
			storage.tag = "Storage";
			ItemStorage component = storage.GetComponent<ItemStorage>();
			component.ItemType = StoredProduce[i];
			component.AdditionalAllowedTypes = new ItemType[0];
			for(int piece = 1; piece <= 4; piece++)
			{
				GameObject shown = Make(StoredProduceNames[i] + " " + piece, typeof(MeshFilter), typeof(MeshRenderer));
				shown.transform.parent = storage.transform;
				shown.transform.localPosition = new Vector3(-0.3f + 0.2f * piece, 0.5f, 0);
				shown.renderer.enabled = false;
			}
		}

		// the cupboard the scythe is taken from once the neighbour has given it (it goes into the player's inventory)
		Solid("Tool Cupboard", new Vector3(26, 0, 50), new Vector3(1, 2, 1), typeof(Cupboard), typeof(MouseOverHighlight)).GetComponent<Cupboard>().ItemType = ItemType.Scythe;

		// a crate standing on the farm, and a bundle of corn that flies into the corn storage when the player gets there
		Control.GetItemManager().CreateItem(ItemType.Crate, new Vector3(33, 0, 49));
		GameObject corn = MakeCollectable(ItemType.Corn);
		corn.name = "Corn";
		corn.transform.position = new Vector3(27, 0, 47);
		corn.GetComponent<CollectableObject>().Amount = 3;

		// the cart: the player pulls it behind and puts it down again; chapter 1 switches its upgrade
		GameObject karren = Solid("Karren", new Vector3(34, 0, 46), new Vector3(1, 1, 1), typeof(Cart), typeof(Upgrade));
		Cart cart = karren.GetComponent<Cart>();
		cart.ItemType = ItemType.Cart;
		cart.HandPosition = HandHeldObject.HandPositionType.BothNoAttach;
		cart.UpdatePositionOnDrop = false;
		cart.CarryAnimationOverride = string.Empty;
		cart.Karren = Make("Karren Wagon", typeof(MeshFilter), typeof(MeshRenderer)).transform;
		cart.Karren.parent = karren.transform;
		foreach(string wheel in new[] { "Wheel Left", "Wheel Right" })
		{
			GameObject go = Make("Karren " + wheel, typeof(MeshFilter), typeof(MeshRenderer));
			go.transform.parent = cart.Karren;
			go.transform.localPosition = new Vector3(wheel == "Wheel Left" ? -0.5f : 0.5f, 0.3f, 0);
		}
		cart.WheelLeft = cart.Karren.Find("Karren Wheel Left");
		cart.WheelRight = cart.Karren.Find("Karren Wheel Right");
		cart.IdleXRotation = new AnimationCurve(new Keyframe(0, -2), new Keyframe(0.5f, 2), new Keyframe(1, -2));
		cart.RunXRotation = new AnimationCurve(new Keyframe(0, -6), new Keyframe(0.5f, 6), new Keyframe(1, -6));
		Upgrade upgrade = karren.GetComponent<Upgrade>();
		upgrade.HideObjectsOnUpgrade = new GameObject[0];
		upgrade.ShowObjectsOnUpgrade = new GameObject[0];
		upgrade.DontShowObjectsOnOtherUpgrade = new UpgradeException[0];
		upgrade.DisableScriptsOnUpgrade = new MonoBehaviour[0];
		upgrade.EnableScriptsOnUpgrade = new MonoBehaviour[0];
	}

	static partial void RegisterStoragePrefabs()
	{
	}

	// goods that are not carried but fly into the nearest storage that takes them when the player walks over them
	// (loot that a LootDropper scatters): the icon is the first child
	private static GameObject MakeCollectable(ItemType type)
	{
		GameObject item = Make(type.ToString(), typeof(BoxCollider), typeof(MouseOverHighlight), typeof(CollectableObject), typeof(SerializableAgent));
		item.GetComponent<BoxCollider>().isTrigger = true;
		item.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
		item.GetComponent<BoxCollider>().center = new Vector3(0, 0.4f, 0);
		CollectableObject collectable = item.GetComponent<CollectableObject>();
		collectable.ItemType = type;
		collectable.ResourceType = type;
		collectable.Amount = 1;
		// no storage of the farm is kept for loot: it flies into the player's storage
		collectable.FlyToMainStorage = true;
		Make(type + " Icon", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = item.transform;
		return item;
	}
}
