// The storages of the farm: the produce storages the prologue fills (ItemStorage), the tool cupboard, a crate, stones
// that are collected into the player's storage, the cart and its upgrade "Karren"; and the prefabs of the goods that are
// collected, not carried, and of the cart.
using UnityEngine;

public static partial class Scenes
{
	// the produce the prologue asks two of each of (StoryChapter010Preface), the eggs and the wood (a click takes a plank in hand:
	// chapter 020's fence), each in a storage of its own
	private static readonly ItemType[] StoredProduce = { ItemType.Corn, ItemType.Potato, ItemType.Tomato, ItemType.Salad, ItemType.Wheat, ItemType.Egg, ItemType.WoodPlank };
	private static readonly string[] StoredProduceNames = { "Corn", "Potato", "Tomato", "Salad", "Wheat", "Egg", "Wood" };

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
		Solid("Tool Cupboard", new Vector3(27, 0, 53), new Vector3(1, 2, 1), typeof(Cupboard), typeof(MouseOverHighlight)).GetComponent<Cupboard>().ItemType = ItemType.Scythe;

		// a crate standing on the farm, stones that fly into the player's storage when the player gets there, the cart (beside
		// the patches the prologue plants)
		Control.GetItemManager().CreateItem(ItemType.Crate, new Vector3(31, 0, 53));
		Control.GetItemManager().CreateItem(ItemType.Stone, new Vector3(29, 0, 46)).GetComponent<CollectableObject>().Amount = 3;
		Control.GetItemManager().CreateItem(ItemType.Cart, new Vector3(34, 0, 46));
		// the peppermint lying in the kitchen, which the cooking menu's Cook button asks for (it flies into the player's storage)
		Control.GetItemManager().CreateItem(ItemType.Peppermint, new Vector3(44, 0, 46)).name = "Peppermint";

		// what chapter 1 switches when the traveller brings the wood for the cart
		Upgrade upgrade = Make("Karren", typeof(Upgrade)).GetComponent<Upgrade>();
		upgrade.transform.position = new Vector3(34, 0, 46);
		upgrade.HideObjectsOnUpgrade = new GameObject[0];
		upgrade.ShowObjectsOnUpgrade = new GameObject[0];
		upgrade.DontShowObjectsOnOtherUpgrade = new UpgradeException[0];
		upgrade.DisableScriptsOnUpgrade = new MonoBehaviour[0];
		upgrade.EnableScriptsOnUpgrade = new MonoBehaviour[0];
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

	// the cart: the player pulls it by its shaft (it is not carried in a hand) and leaves it where it stands; the wagon
	// rocks as the puller walks, its wheels turn
	private static GameObject MakeCart(ItemType type)
	{
		GameObject item = Make(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Cart), typeof(SerializableAgent));
		item.GetComponent<BoxCollider>().size = new Vector3(1, 1, 1);
		item.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
		Cart cart = item.GetComponent<Cart>();
		cart.ItemType = type;
		cart.HandPosition = HandHeldObject.HandPositionType.BothNoAttach;
		cart.UpdatePositionOnDrop = false;
		cart.CarryAnimationOverride = string.Empty;
		cart.Karren = Make("Wagon", typeof(MeshFilter), typeof(MeshRenderer)).transform;
		cart.Karren.parent = item.transform;
		cart.WheelLeft = Make("Wheel Left", typeof(MeshFilter), typeof(MeshRenderer)).transform;
		cart.WheelRight = Make("Wheel Right", typeof(MeshFilter), typeof(MeshRenderer)).transform;
		cart.WheelLeft.parent = cart.Karren;
		cart.WheelRight.parent = cart.Karren;
		cart.WheelLeft.localPosition = new Vector3(-0.5f, 0.3f, 0);
		cart.WheelRight.localPosition = new Vector3(0.5f, 0.3f, 0);
		cart.IdleXRotation = new AnimationCurve(new Keyframe(0, -2), new Keyframe(0.5f, 2), new Keyframe(1, -2));
		cart.RunXRotation = new AnimationCurve(new Keyframe(0, -6), new Keyframe(0.5f, 6), new Keyframe(1, -6));
		return item;
	}
}
