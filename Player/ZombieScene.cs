// The zombies' part of the farm ("Game"): what is thrown at them (fruit, the potion), what draws them (fruit), and the
// turrets that shoot them, put down as hand-held items, with their projectiles. The spawners stand in MakeFarm; the
// apples that draw them grow on the farm's apple tree (MakeFarming).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterZombiePrefabs()
	{
		// the turrets' shots: a corn or a stone thrown at the zombie, a pumpkin flying in an arc (its first child turns)
		Host.RegisterResource("Prefabs/CornProjectile", () => Make("Corn Projectile", typeof(MeshFilter), typeof(MeshRenderer), typeof(Throwable)));
		Host.RegisterResource("Prefabs/StoneProjectile", () =>
		{
			GameObject stone = Make("Stone Projectile", typeof(MeshFilter), typeof(MeshRenderer), typeof(Throwable));
			stone.GetComponent<Throwable>().PlayThud = true;
			return stone;
		});
		Host.RegisterResource("Prefabs/PumpkinProjectile", () =>
		{
			GameObject pumpkin = Make("Pumpkin Projectile", typeof(PumpkinProjectile));
			Make("Pumpkin Mesh", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = pumpkin.transform;
			return pumpkin;
		});
		Host.RegisterResource("Prefabs/LoadedPumpkin", () => Make("Loaded Pumpkin", typeof(MeshFilter), typeof(MeshRenderer)));
		RegisterWoodsPrefabs();
	}

	// fruit draws zombies (ZombieAttraction on its own layer, kept while carried) and is thrown; the potion is thrown;
	// a turret turns its "Slingshot" (or the catapult's "catapult_arm") to the zombie that enters its range and shoots
	static partial void MakeZombieItem(string kind, GameObject item)
	{
		ItemType type = item.GetComponent<HandHeldObject>().ItemType;
		if(type == ItemType.Apple || (type >= ItemType.Corn && type <= ItemType.Salad && type != ItemType.Gras))
		{
			item.tag = "Fruit";
			item.AddComponent<Throwable>();
			GameObject attraction = Make("Zombie Attraction", typeof(ZombieAttraction));
			attraction.layer = LayerMask.NameToLayer("ZombieAttraction");
			attraction.transform.parent = item.transform;
		}
		switch(kind)
		{
		case "Potion":
			item.AddComponent<Potion>();
			break;
		case "CornCannon":
			MakeTurret(item, typeof(CornCannon), ItemType.Corn, 3, 1.5f, "Prefabs/CornProjectile", false);
			break;
		case "Slingshot":
			MakeTurret(item, typeof(Slingshot), ItemType.Stone, 1, 2f, "Prefabs/StoneProjectile", false);
			break;
		case "PumpkinCatapult":
			MakeTurret(item, typeof(PumpkinCatapult), ItemType.Pumpkin, 1, 4f, "Prefabs/PumpkinProjectile", true);
			item.GetComponent<PumpkinCatapult>().Pumpkin = Prefab("Prefabs/LoadedPumpkin");
			break;
		}
	}

	private static void MakeTurret(GameObject item, Type type, ItemType ammo, int ammoPerItem, float refireRate, string projectile, bool arm)
	{
		BaseTurret turret = (BaseTurret)item.AddComponent(type);
		turret.Ammo = BaseTurret.AmmoType.FromInventory;
		turret.AmmoItem = ammo;
		turret.AmmoPerItem = ammoPerItem;
		turret.RefireRate = refireRate;
		turret.ProjectilePrefab = Prefab(projectile);
		item.GetComponent<HandHeldObject>().HandPosition = HandHeldObject.HandPositionType.BothNoAttach;
		GameObject slingshot = Make("Slingshot", typeof(MeshFilter), typeof(MeshRenderer));
		slingshot.transform.parent = item.transform;
		slingshot.transform.localPosition = new Vector3(0, 0.5f, 0);
		GameObject moving = slingshot;
		if(arm)
		{
			moving = Make("catapult_arm", typeof(MeshFilter), typeof(MeshRenderer));
			moving.transform.parent = slingshot.transform;
			moving.transform.localPosition = Vector3.zero;
		}
		moving.AddComponent<Animation>();
		GameObject shoot = Make("ShootPosition");
		shoot.transform.parent = moving.transform;
		shoot.transform.localPosition = new Vector3(0, 0.5f, 0);
		// the range: a trigger that hands on the zombies entering and leaving it
		GameObject range = Make("Range", typeof(SphereCollider), typeof(TurretTrigger));
		range.layer = LayerMask.NameToLayer("Ignore Raycast");
		range.transform.parent = item.transform;
		range.transform.localPosition = Vector3.zero;
		range.GetComponent<SphereCollider>().isTrigger = true;
		range.GetComponent<SphereCollider>().radius = 8;
	}
}
