// The character designer scene built by the start (see Scenes.cs), and the "Character Manager" that it
// shares with the play scenes: the gender prefabs the characters are made of, their animation clips and
// the texture and attachment databases (src/Resources/Data/CharacterTextures.txt, CharacterAttachments.txt).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// the clips the code plays on characters (BaseCharacter.PlayAnimation, carry animations, tasks)
	private static readonly string[] CharacterClips = { "idle", "walk", "run", "carry", "carryCrate", "dig", "sow", "wateringPlant", "fertilize", "scythe",
		"hammer", "pump", "milk", "eat", "sit", "sit2", "washDishes", "newItem", "throw", "fight", "stunned" };
	private static readonly string[] ZombieClips = { "idle", "walk", "run", "attack", "eat", "fight", "stunned" };

	private static void BuildCharacterDesigner()
	{
		MakeCamera("Main Camera", new Vector3(0, 1.5f, -6), new Vector3(0, 1, 0));
		MakeCharacterManager();
		// the dolls' inventories take their slot texture from it
		Make("Item Manager", typeof(ItemManager)).GetComponent<ItemManager>().SlotTexture = Blank("Slot", 64, 64);

		// where the doll stands (CharacterDesignerGui puts the dolls there and destroys it)
		GameObject standin = Make("Doll Standin");
		standin.transform.position = new Vector3(1.2f, 0, 0);
		standin.transform.rotation = Quaternion.Euler(0, 180, 0);

		GameObject designer = Make("Character Designer", typeof(CharacterDesignerGui), typeof(DifficultyMenu));
		designer.GetComponent<CharacterDesignerGui>().DollStandin = standin;
	}

	public static GameObject MakeCharacterManager()
	{
		RegisterCharacterPrefabs();
		CharacterManager manager = Make("Character Manager", typeof(CharacterManager)).GetComponent<CharacterManager>();
		manager.MalePrefab = (GameObject)Resources.Load("Characters/Male");
		manager.FemalePrefab = (GameObject)Resources.Load("Characters/Female");
		manager.ShadowPlanePrefab = (GameObject)Resources.Load("Characters/ShadowPlane");
		manager.MaleAnimations = new AnimationClip[0];
		manager.FemaleAnimations = new AnimationClip[0];
		manager.MaleFemaleAnimations = Clips(CharacterClips);
		manager.ZombieAnimations = Clips(ZombieClips);

		manager.ClothTextureDatabase = ScriptableObject.CreateInstance<TextureDatabase>();
		manager.ClothTextureDatabase.Data = new List<CharacterTextureData>();
		manager.FaceTextureDatabase = ScriptableObject.CreateInstance<TextureDatabase>();
		manager.FaceTextureDatabase.Data = new List<CharacterTextureData>();
		// database | layer | file | order | usable by (Player, Npc, Zombie, Male, Female)
		foreach(string[] entry in DataLines("Data/CharacterTextures"))
		{
			CharacterTextureData data = new CharacterTextureData();
			data.Filename = "Assets\\Characters\\Humans\\Textures\\" + entry[0] + "\\" + entry[2];
			data.Texture = Blank(System.IO.Path.GetFileNameWithoutExtension(entry[2].Replace('\\', '/')), 4, 4);
			data.Layer = (CharacterTextureData.LayerType)System.Enum.Parse(typeof(CharacterTextureData.LayerType), entry[1]);
			data.Order = int.Parse(entry[3]);
			data.UsableByPlayer = entry[4].Contains("P");
			data.UsableByNpc = entry[4].Contains("N");
			data.UsableByZombie = entry[4].Contains("Z");
			data.UsableByMale = entry[4].Contains("M");
			data.UsableByFemale = entry[4].Contains("F");
			(entry[0] == "Face" ? manager.FaceTextureDatabase : manager.ClothTextureDatabase).Data.Add(data);
		}

		manager.AttachmentDatabase = ScriptableObject.CreateInstance<AttachmentDatabase>();
		manager.AttachmentDatabase.Data = new List<CharacterAttachmentData>();
		// position | file | texture variations | zombie texture variations | usable by
		foreach(string[] entry in DataLines("Data/CharacterAttachments"))
		{
			CharacterAttachmentData data = new CharacterAttachmentData();
			data.Layer = (AttachmentPosition)System.Enum.Parse(typeof(AttachmentPosition), entry[0]);
			data.Filename = "Assets\\Characters\\Humans\\Attachments\\" + entry[1];
			string name = System.IO.Path.GetFileNameWithoutExtension(entry[1].Replace('\\', '/'));
			data.Prefab = (GameObject)Resources.Load("Characters/Attachments/" + name);
			data.Textures = new List<Texture2D>();
			for(int i = 0; i < int.Parse(entry[2]); i++)
				data.Textures.Add(Blank(name + "_" + i, 4, 4));
			data.ZombieTextures = new List<Texture2D>();
			for(int i = 0; i < int.Parse(entry[3]); i++)
				data.ZombieTextures.Add(Blank(name + "_Zombie_" + i, 4, 4));
			data.UsableByPlayer = entry[4].Contains("P");
			data.UsableByNpc = entry[4].Contains("N");
			data.UsableByZombie = entry[4].Contains("Z");
			data.UsableByMale = entry[4].Contains("M");
			data.UsableByFemale = entry[4].Contains("F");
			manager.AttachmentDatabase.Data.Add(data);
		}
		manager.AttachmentOffsetDatabase = ScriptableObject.CreateInstance<AttachmentOffsetDatabase>();
		manager.AttachmentOffsetDatabase.Data = new List<AttachmentOffsetData>();
		return manager.gameObject;
	}

	private static AnimationClip[] Clips(string[] names)
	{
		AnimationClip[] clips = new AnimationClip[names.Length];
		for(int i = 0; i < names.Length; i++)
			clips[i] = new AnimationClip { name = names[i] };
		// the work that strikes again and again: a strike halfway through each turn, then the turn's end (TaskAnimationEvents)
		foreach(AnimationClip clip in clips)
		{
			if(clip.name != "hammer" && clip.name != "scythe")
				continue;
			clip.wrapMode = WrapMode.Loop;
			clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "OnEvent", stringParameter = "hit" });
			clip.AddEvent(new AnimationEvent { time = 1f, functionName = "OnEvent", stringParameter = "animationEnd" });
		}
		return clips;
	}

	// the lines of a data table, split at '|', without blank lines and '#' comments
	private static IEnumerable<string[]> DataLines(string path)
	{
		foreach(string line in ((TextAsset)Resources.Load(path)).text.Split('\n'))
		{
			string trimmed = line.Trim();
			if(trimmed.Length > 0 && !trimmed.StartsWith("#"))
				yield return trimmed.Split('|');
		}
	}

	private static void RegisterCharacterPrefabs()
	{
		Host.RegisterResource("Characters/Male", () => MakeCharacterVisuals("Male"));
		Host.RegisterResource("Characters/Female", () => MakeCharacterVisuals("Female"));
		Host.RegisterResource("Characters/ShadowPlane", () =>
		{
			GameObject plane = Make("Shadow Plane", typeof(MeshFilter), typeof(MeshRenderer));
			plane.layer = LayerMask.NameToLayer("ShadowPlane");
			return plane;
		});
		// an attachment's mesh is named as its file (the professor gives his hair its texture by that name)
		foreach(string[] entry in DataLines("Data/CharacterAttachments"))
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(entry[1].Replace('\\', '/'));
			Host.RegisterResource("Characters/Attachments/" + name, () =>
			{
				GameObject attachment = Make(entry[0], typeof(MeshFilter), typeof(MeshRenderer));
				Make(name, typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = attachment.transform;
				return attachment;
			});
		}
	}

	// The visuals of a character: the object holding the Attachments, its first child the animated model, whose first
	// child is the skinned mesh with the "Body" and "Head" materials, then the bones the code looks up.
	private static GameObject MakeCharacterVisuals(string gender)
	{
		GameObject visuals = Make(gender, typeof(Attachments));
		GameObject model = Make(gender + " Model", typeof(Animation), typeof(TaskAnimationEvents));
		model.transform.parent = visuals.transform;
		GameObject mesh = Make("UV Character", typeof(SkinnedMeshRenderer));
		mesh.transform.parent = model.transform;
		Material body = new Material(Shader.Find("FFYL/Character 1 Layer"));
		body.name = "Body";
		Material head = new Material(Shader.Find("FFYL/Character 1 Layer"));
		head.name = "Head";
		mesh.renderer.materials = new[] { body, head };

		Transform spine = Bone("CATRigSpine4", Bone("CATRigPelvis", model.transform));
		Bone("CATRigHub003", Bone("Head", Bone("Neck", spine)));
		Bone("CATRigRPalmBone001", Bone("CATRigRArmCollarbone", spine));
		Bone("CATRigLPalmBone001", Bone("CATRigLArmCollarbone", spine));
		return visuals;
	}

	private static Transform Bone(string name, Transform parent)
	{
		Transform bone = new GameObject(name).transform;
		bone.parent = parent;
		return bone;
	}
}
