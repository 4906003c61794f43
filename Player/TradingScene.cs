// Trading, crafting and dialogs on the farm ("Game"): the dialogs as data (the chapters' DialogObject fields and
// Resources "Dialoges/Professor*"), the upgrades the craftsman builds and the professor's laboratory.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterTradingPrefabs()
	{
		foreach(string name in new[] { "ProfessorIntro", "ProfessorNeedZombie", "ProfessorExplainItemDialog", "ProfessorNeedPlant" })
		{
			string dialog = name;
			Host.RegisterResource("Dialoges/" + dialog, () => Dialog(dialog));
		}
	}

	static partial void MakeTrading()
	{
	}

	// a dialog of Data/Dialogs: the owner and the player move in, the owner says the text, both move out
	private static DialogObject Dialog(string name)
	{
		DialogObject dialog = ScriptableObject.CreateInstance<DialogObject>();
		dialog.name = name;
		// name | language key | duration type | seconds
		foreach(string[] entry in DataLines("Data/Dialogs"))
		{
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
