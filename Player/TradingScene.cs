// Trading, crafting and dialogs on the farm ("Game"): the dialogs as data (the chapters' DialogObject fields and
// Resources "Dialoges/Professor*") and the upgrades the craftsman builds (on the objects the other parts make).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterTradingPrefabs()
	{
		foreach(string name in new[] { "ProfessorIntro", "ProfessorNeedZombie", "ProfessorExplainItemDialog", "ProfessorNeedPlant" })
		{
			// A copy per pass for the lambda, so each resource builds its own dialog.
			string dialog = name;
			Host.RegisterResource("Dialoges/" + dialog, () => Dialog(dialog));
		}
	}

	static partial void MakeTrading()
	{
		// id | required upgrade | cost | menu position | object with the Upgrade | objects it shows
		//   or: id | required upgrade | cost | menu position | - | the item the craftsman makes (as often as it is paid for)
		UpgradeDatabase database = Control.GetUpgradeDatabase();
		foreach(string[] entry in DataLines("Data/Upgrades"))
		{
			// "-" in the second column means no upgrade is required.
			UpgradeData data = new UpgradeData { UniqueId = entry[0], RequiresUpgrade = entry[1] == "-" ? string.Empty : entry[1],
				BuyableItem = ItemType.Nothing, Cost = new List<ItemAmountPair>() };
			// Costs are "Item:count" pairs joined by commas. An unknown ItemType name, a bad count
			// or a missing colon throws and stops the import.
			foreach(string cost in entry[2].Split(','))
				data.Cost.Add(new ItemAmountPair { ItemType = (ItemType)Enum.Parse(typeof(ItemType), cost.Split(':')[0]), Count = int.Parse(cost.Split(':')[1]) });
			string[] position = entry[3].Split(',');
			// The invariant culture makes "2.5" read the same on any locale. The two values are
			// split at the comma, so decimals must use a point.
			data.MenuPosition = new Vector2(float.Parse(position[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(position[1], System.Globalization.CultureInfo.InvariantCulture));
			// Added before the branch, so the entries that make an item are in the database as
			// well.
			database.Data.Add(data);
			if(entry[4] == "-")
			{
				data.BuyableItem = (ItemType)Enum.Parse(typeof(ItemType), entry[5]);
				continue;
			}

			// An object already in the scene is reused; otherwise a bare one with mesh components
			// is made.
			GameObject carrier = GameObject.Find(entry[4]) ?? Make(entry[4], typeof(MeshFilter), typeof(MeshRenderer));
			Upgrade upgrade = carrier.GetComponent<Upgrade>() != null ? carrier.GetComponent<Upgrade>() : carrier.AddComponent<Upgrade>();
			List<GameObject> shows = new List<GameObject> { carrier };
			if(entry[5] != "-")
				foreach(string name in entry[5].Split(','))
					if(GameObject.Find(name) != null)
						shows.Add(GameObject.Find(name));
			// Only fields still null are filled, so arrays set earlier are kept. The carrier is
			// always first among the shown objects, and names that are not found are skipped.
			upgrade.ShowObjectsOnUpgrade = upgrade.ShowObjectsOnUpgrade ?? shows.ToArray();
			upgrade.HideObjectsOnUpgrade = upgrade.HideObjectsOnUpgrade ?? new GameObject[0];
			upgrade.DontShowObjectsOnOtherUpgrade = upgrade.DontShowObjectsOnOtherUpgrade ?? new UpgradeException[0];
			upgrade.DisableScriptsOnUpgrade = upgrade.DisableScriptsOnUpgrade ?? new MonoBehaviour[0];
			upgrade.EnableScriptsOnUpgrade = upgrade.EnableScriptsOnUpgrade ?? new MonoBehaviour[0];
			data.Upgrade = upgrade;
			data.UpgradeTexture = Blank(entry[0], 40, 40);
		}
	}

	// a dialog of Data/Dialogs: the owner and the player move in, the owner says the text, both move out
	private static DialogObject Dialog(string name)
	{
		DialogObject dialog = ScriptableObject.CreateInstance<DialogObject>();
		dialog.name = name;
		// name | language key | duration type | seconds
		foreach(string[] entry in DataLines("Data/Dialogs"))
		{
			// Every matching line appends its events, so several lines of one name play in order.
			// With no match, the dialog gets no events here.
			if(entry[0] != name)
				continue;
			dialog.ShowDialogMenu = true;
			dialog.CreateDefaultEntryEvents();
			dialog.Events.Add(new DialogEvent { Type = DialogEventType.Text, CharacterType = DialogCharacterType.Owner, Direction = DialogEventTextDirection.Right,
				BackgroundColor = Color.white, LanguageId = entry[1], DurationType = (DialogDurationType)Enum.Parse(typeof(DialogDurationType), entry[2]),
				Duration = float.Parse(entry[3], System.Globalization.CultureInfo.InvariantCulture) });
			dialog.Events.Add(new DialogEvent { Type = DialogEventType.MoveOut, Direction = DialogEventTextDirection.Right, DurationType = DialogDurationType.DoNotWait });
			dialog.Events.Add(new DialogEvent { Type = DialogEventType.MoveOut, Direction = DialogEventTextDirection.Left, DurationType = DialogDurationType.WaitForSecondsOrButton, Duration = 0.2f });
		}
		return dialog;
	}
}
