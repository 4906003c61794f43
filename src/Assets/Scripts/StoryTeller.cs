/*
 * Keeps the active story chapter among the BaseChapter components on this object's direct
 * children, and forwards dialog, quest, upgrade and generic events to it, dropping them while no
 * chapter is current. Awake registers the child chapters. Start then either opens a chapter named
 * in Settings or reopens the assigned one, unless a save is being loaded, and collects the tagged
 * zombie spawners. The class also builds minions, the professor and zombies through the character
 * manager and places them at spawners. On save it writes the current chapter's name and then each
 * child chapter's data; on load it clears quests, re-registers the chapters, restores them and
 * reopens the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class StoryTeller : Serializable
{
	/// <summary>
	/// Settings key whose value is a chapter name to jump to on Start; Start deletes the key after
	/// use, so the jump happens only once.
	/// </summary>
	public const string LOAD_CHAPTER = "LoadChapter";

	/// <summary>
	/// The forwarding methods below return early while this is null.
	/// </summary>
	public BaseChapter CurrentChapter; 
	/// <summary>
	/// Filled once in Start. FindGameObjectsWithTag returns only active objects, so spawners that
	/// are inactive at that moment are never listed and cannot be toggled later by
	/// SetSpawnerActive.
	/// </summary>
	private List<GameObject> ZombieSpawners = new List<GameObject>();

	/// <summary>
	/// Assumes the storyteller from Control has a current chapter.
	/// </summary>
	public static string GetChapterName()
	{
		return Control.GetStoryteller().CurrentChapter.GetName();
	}

	void Awake()
	{
		RegisterChapters();
	}

	// Use this for initialization
	void Start () 
	{
		GameState.Mode = GameMode.ModeGame;
		GameState.SetTimeScale(1);

		// While a save is loading, OnDeserialize opens the restored chapter itself, so Start skips
		// opening one.
		if (!GameState.IsDeserializing)
		{
			// The jump works only in the scene named "Game"; in other scenes the assigned chapter
			// opens instead and the key stays set.
			if (Settings.HasKey(LOAD_CHAPTER) && Application.loadedLevelName == "Game")
			{
				// chapter debug (if not loaded from save game)
				CurrentChapter = null;
				LoadChapter(Settings.GetString(LOAD_CHAPTER, string.Empty));
				Settings.DeleteKey(LOAD_CHAPTER);
			}
			else if (CurrentChapter != null)
			{
				CurrentChapter.OpenChapter(null);
			}
		}

		ZombieSpawners.AddRange(GameObject.FindGameObjectsWithTag("ZombieSpawner"));
	}

	public void LoadChapter(string chapterName)
	{
		Debug.Log("LoadChapter: " + chapterName);
		BaseChapter newChapter = GetChapter(chapterName);
		if (newChapter != null)
		{
			GotoChapter(newChapter);
		}
		else
		{
			Debug.LogError("Trying to load chapter '" + chapterName + "' but none of the children have that chapter attached");
		}
	}

	/// <summary>
	/// Searches only direct children, comparing GetName(); when two chapters share a name, the
	/// first child wins.
	/// </summary>
	private BaseChapter GetChapter(string chapterName)
	{
		foreach (Transform child in transform)
		{
			if (child.GetComponent<BaseChapter>() != null &&
			    child.GetComponent<BaseChapter>().GetName() == chapterName)
			{
				return child.GetComponent<BaseChapter>();
			}
		}
		return null;
	}
	
	/// <summary>
	/// Compares the GameObject's name, not GetName() as GetChapter does.
	/// </summary>
	public bool IsCurrentChapter(string chapterName)
	{
		if (CurrentChapter == null)
		{
			return false;
		}
		return CurrentChapter.name == chapterName;
	}

	/// <summary>
	/// Going to the chapter that is already current does nothing. Otherwise the old chapter is
	/// closed before the switch, and the new one receives the old one (null the first time) in
	/// OpenChapter.
	/// </summary>
	public void GotoChapter(BaseChapter newChapter)
	{
		if (CurrentChapter != null)
		{
			if (CurrentChapter == newChapter) { return; }
			CurrentChapter.CloseChapter();
		}
		BaseChapter previousChapter = CurrentChapter;
		CurrentChapter = newChapter;
		CurrentChapter.OpenChapter(previousChapter);
	}

	public DialogObject RequestDialog(BaseCharacter npc)
	{
		if (CurrentChapter == null)
		{
			return null;
		}

		return CurrentChapter.RequestDialog(npc);
	}

	public void OnDialogStarted(DialogObject dialog)
	{
		if (CurrentChapter == null) { return; }
		CurrentChapter.DialogStarted(dialog);
	}

	public void OnDialogFinished(DialogObject dialog)
	{
		if (CurrentChapter == null) { return; }
		CurrentChapter.DialogFinished(dialog);
	}

	public void OnQuestCompleted(BaseQuest quest)
	{
		if (CurrentChapter == null) { return; }
		CurrentChapter.QuestCompleted(quest);
		// The done effect shows only if quest control still counts the quest as active after the
		// chapter has handled it.
		if (Control.GetQuestControl().IsActiveQuest(quest))
		{
			Control.GetQuestControl().CreateDoneEffect(quest);
		}
	}

	public void OnUpgradeBuilt(string upgrade)
	{
		if (CurrentChapter == null) { return; }
		CurrentChapter.OnUpgradeBuilt(upgrade);
	}

	/// <summary>
	/// Picks from the spawners that are active right now and returns null if there are none. In
	/// peaceful mode an active "WoodEast2" spawner always wins. Otherwise Random.Range with int
	/// bounds excludes the upper bound, so three valid spawners give index 0, 1 or 2.
	/// </summary>
	private GameObject GetRandomSpawner()
	{
		List<GameObject> validSpawners = new List<GameObject>();

		foreach (GameObject spawner in ZombieSpawners)
		{
			if (spawner.activeSelf)
			{
				validSpawners.Add(spawner);
			}
		}

		if (validSpawners.Count == 0)
		{
			Debug.LogError("No Zombie Spawners active!");
			return null;
		}

		if (GameState.PeacefulMode)
		{
			// spawn near starting position
			foreach (GameObject spawner in validSpawners)
			{
				if (spawner.name == "WoodEast2")
				{
					return spawner;
				}
			}
		}

		return validSpawners[Random.Range(0, validSpawners.Count)];
	}

	/// <summary>
	/// Matches the spawner name exactly and uses the first match; an unknown name logs an error and
	/// returns null.
	/// </summary>
	public BaseCharacter SpawnMinion(string spawner)
	{
		foreach (GameObject spawnpoint in ZombieSpawners)
		{
			if (spawnpoint.name == spawner)
			{
				BaseCharacter newMinion = CreateNewMinion(spawnpoint.transform.position);
				Control.GetCharacterManager().RandomizeAppearance(newMinion, CharacterManager.CharacterType.Npc);
				return newMinion;
			}
		}
		
		Debug.LogError("Couldn't find Spawner '" + spawner + "'");
		return null;
	}

	public BaseCharacter SpawnProfessor(string spawner)
	{
		foreach (GameObject spawnpoint in ZombieSpawners)
		{
			if (spawnpoint.name == spawner)
			{
				return CreateNewProfessor(spawnpoint.transform.position);
			}
		}

		Debug.LogError("Couldn't find Spawner '" + spawner + "'");
		return null;
	}


	/// <summary>
	/// Defaults to the name "Minion" and a random gender.
	/// </summary>
	public BaseCharacter CreateNewMinion(Vector3 position)
	{
		return CreateNewMinion("Minion", position);
	}

	public BaseCharacter CreateNewMinion(string name, Vector3 position)
	{
		return CreateNewMinion(name, position, GetRandomGender());
	}

	/// <summary>
	/// Minions are friendly, fightable NPCs with a randomized appearance.
	/// </summary>
	public BaseCharacter CreateNewMinion(string name, Vector3 position, BaseCharacter.GenderType gender)
	{
		GameObject objMinion = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, gender);
		objMinion.name = name;
		objMinion.transform.position = position;
		objMinion.AddComponent<Minion>();
		objMinion.GetComponent<BaseCharacter>().IsFightable = true;
		objMinion.GetComponent<BaseCharacter>().FightTeam = FightTeamType.Friend;

		Control.GetCharacterManager().RandomizeAppearance(objMinion.GetComponent<BaseCharacter>(), CharacterManager.CharacterType.Npc);
		return objMinion.GetComponent<BaseCharacter>();
	}

	/// <summary>
	/// The professor is always male, takes a localized name and keeps the character manager's
	/// default appearance.
	/// </summary>
	public BaseCharacter CreateNewProfessor(Vector3 position)
	{
		GameObject objProfessor = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Male);
		objProfessor.name = Language.Get("NAME_PROFESSOR");
		objProfessor.transform.position = position;
		objProfessor.AddComponent<Professor>();
		objProfessor.GetComponent<BaseCharacter>().IsFightable = true;
		objProfessor.GetComponent<BaseCharacter>().FightTeam = FightTeamType.Friend;
		return objProfessor.GetComponent<BaseCharacter>();
	}


	public GameObject SpawnZombie(int amount, int level)
	{
		return SpawnZombie(GetRandomSpawner(), amount, level);
	}

	public GameObject SpawnZombie(string spawner, int amount, int level)
	{
		foreach (GameObject spawnpoint in ZombieSpawners)
		{
			if (spawnpoint.name == spawner)
			{
				return SpawnZombie(spawnpoint, amount, level);
			}
		}

		Debug.LogError("Couldn't find Zombie Spawner '" + spawner + "'");
		return null;
	}

	/// <summary>
	/// Unknown names are ignored without a log. A spawner deactivated here stays in the list and
	/// can be reactivated.
	/// </summary>
	public void SetSpawnerActive(string spawner, bool active)
	{
		foreach (GameObject spawnpoint in ZombieSpawners)
		{
			if (spawnpoint.name == spawner)
			{
				spawnpoint.SetActive(active);
				return;
			}
		}
	}

	private BaseCharacter.GenderType GetRandomGender()
	{
		// The int overload excludes the upper bound, so the result is 0 or 1 cast to the gender
		// enum.
		return (BaseCharacter.GenderType)Random.Range(0, 2);
	}

	public GameObject CreateNewZombie()
	{
		GameObject zombie = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Zombie, GetRandomGender());
		zombie.name = "Zombie";
		Control.GetCharacterManager().RandomizeAppearance(zombie.GetComponent<BaseCharacter>(), CharacterManager.CharacterType.Zombie);
		zombie.GetComponent<BaseCharacter>().IsFightable = true;
		zombie.GetComponent<BaseCharacter>().FightTeam = FightTeamType.Enemy;
		return zombie;
	}


	/// <summary>
	/// A null spawner, which GetRandomSpawner returns when none is active, yields null. An inactive
	/// spawner still spawns a zombie but logs a warning.
	/// </summary>
	public GameObject SpawnZombie(GameObject spawner, int amount, int level)
	{
		if (spawner == null)
		{
			return null;
		}
		if (!spawner.activeSelf)
		{
			Debug.LogWarning("Spawning Zombie from inactive spawner '" + spawner.name + "'");
		}

		GameObject zombie = CreateNewZombie();
		zombie.transform.position = spawner.transform.position;
		// Relies on the character made for the Zombie type carrying a Zombie component.
		zombie.GetComponent<Zombie>().SetLevel(level);
		
		return zombie;
	}

	/// <summary>
	/// Runs in Awake and again at the start of OnDeserialize.
	/// </summary>
	private void RegisterChapters()
	{
		foreach (Transform child in transform)
		{
			BaseChapter newChapter = child.GetComponent<BaseChapter>();
			if (newChapter != null)
			{
				newChapter.Register();
			}
		}
	}

	public override bool IsMainSerializable()
	{
		return true;
	}

	public override string GetSerializationName()
	{
		return "Story";
	}

	public override int GetSerializationVersion()
	{
		// OnDeserialize reads chapter data only for saved versions 1 and above.
		return 2;
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		WriteCurrentChapter(writer);
		WriteChapters(writer);
	}

	protected void WriteCurrentChapter(SerializerBaseWriter writer)
	{
		// Only the name is stored; on load, ReadCurrentChapter resolves it with GetChapter.
		writer.Write("CurrentChapter", CurrentChapter.GetName());
	}

	protected void WriteChapters(SerializerBaseWriter writer)
	{
		writer.WriteStartElement("Chapters");
		{
			foreach (Transform child in transform)
			{
				BaseChapter newChapter = child.GetComponent<BaseChapter>();
				if (newChapter != null)
				{
					// Name and Version attributes let ReadChapters match this element to a child
					// chapter and pass on the version the data was written with.
					writer.WriteStartElement("Chapter", new string[]{"Name", newChapter.GetName(), "Version", newChapter.GetSerializationVersion().ToString()});
					{
						newChapter.OnSerialize(writer);
					}
					writer.WriteEndElement();
				}
			}
		}
		writer.WriteEndElement();
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		// For version 0 saves, nothing is read, and CurrentChapter keeps whatever value it already
		// had before being opened with no previous chapter.
		Control.GetQuestControl().ClearQuests();
		RegisterChapters();

		if (version >= 1)
		{
			ReadCurrentChapter(reader);
			ReadChapters(reader);
		}

		if (CurrentChapter != null)
		{
			CurrentChapter.OpenChapter(null);
		}
	}

	protected void ReadCurrentChapter(SerializerBaseReader reader)
	{
		string chapterName = reader.ReadString("CurrentChapter");
		CurrentChapter = GetChapter(chapterName);
		if (CurrentChapter == null)
		{
			Debug.LogError("Could not load current chapter '" + chapterName + "'");
		}
	}

	/// <summary>
	/// Walks the raw XML nodes up to the closing Chapters tag. Each Chapter start element picks a
	/// child chapter by its Name attribute and passes its Version to Deserialize. Convert.ToInt32
	/// returns 0 for a missing Version attribute. Elements with unknown names are logged, and their
	/// inner nodes are passed over by the same loop.
	/// </summary>
	protected void ReadChapters(SerializerBaseReader reader)
	{
		// Saves without a Chapters element leave the chapters in their registered state.
		if (!reader.ReadToFollowing("Chapters"))
		{
			// optional
			return;
		}

		// read ahead
		while((reader as SerializerXmlReader).GetReader().Read())
		{
			// exit loop
			if ((reader as SerializerXmlReader).GetReader().Name == "Chapters" && (reader as SerializerXmlReader).GetReader().NodeType == XmlNodeType.EndElement)
			{
				break;
			}
			else if ((reader as SerializerXmlReader).GetReader().Name == "Chapter" && (reader as SerializerXmlReader).GetReader().NodeType == XmlNodeType.Element)
			{
				string chapterName = reader.GetAttribute("Name");
				BaseChapter newChapter = GetChapter(chapterName);
				int chapterVersion = System.Convert.ToInt32(reader.GetAttribute("Version"));
				if (newChapter == null)
				{
					Debug.LogWarning("Couldn't find chapter '" + chapterName + "'");
				}
				else
				{
					newChapter.Deserialize(reader, chapterVersion);
				}
			}
		}
	}

	/// <summary>
	/// Notifies every child chapter, not only the current one.
	/// </summary>
	public override void OnDeserializationComplete()
	{
		foreach (Transform child in transform)
		{
			BaseChapter chapter = child.GetComponent<BaseChapter>();
			if (chapter != null)
			{
				chapter.OnDeserializationComplete();
			}
		}
	}

	public void OnEvent(string eventName, GameObject target = null)
	{
		if (CurrentChapter != null)
		{
			CurrentChapter.OnEvent(eventName, target);
		}
	}
}
