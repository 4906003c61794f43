/*
 * Builds and dresses character GameObjects. CreateCharacter makes an empty object and adds
 * components chosen by CharacterType: behaviour, task queue, highlight, inventory, serialization,
 * collider and rigidbody. It then parents a gender prefab for the visuals and a shadow plane, and
 * loads the matching animation clips. Texture layers and attachments are filtered from the
 * databases by layer, role and gender flags, then either picked at random or stepped through by an
 * index shift. Zombify and dezombify copy a character's textures and attachments onto a newly
 * created character of the other kind, and LoadCharacter picks what to create from an XML element
 * name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Apart from the two cached clip lists below, all state is the prefabs, clips and databases set on
/// the component; every method reads them on this instance.
/// </summary>
public class CharacterManager : MonoBehaviour
{
	/// <summary>
	/// Chooses the base components, tag and animation set in CreateCharacter. When filtering
	/// appearance data, Merchant and Craftsman are treated the same as Npc, and all three are
	/// tagged "NPC".
	/// </summary>
	public enum CharacterType
	{
		Player,
		Npc,
		Zombie,
		Merchant,
		Craftsman
	}

	/// <summary>
	/// Visual prefabs picked by GetGenderPrefab; any gender other than Female gets the male prefab.
	/// </summary>
	public GameObject MalePrefab;
	public GameObject FemalePrefab;
	public GameObject ChickenPrefab;
	public GameObject CowPrefab;
	public GameObject ShadowPlanePrefab;

	/// <summary>
	/// Gender-specific clips; MaleFemaleAnimations is appended to both sets by GetClipsFromType.
	/// </summary>
	public AnimationClip[] MaleAnimations;
	public AnimationClip[] FemaleAnimations;

	public AnimationClip[] MaleFemaleAnimations;
	/// <summary>
	/// Zombies get these clips regardless of gender.
	/// </summary>
	public AnimationClip[] ZombieAnimations;

	/// <summary>
	/// Texture layers below DefaultShoes are looked up in the face database, and the rest in the
	/// cloth database.
	/// </summary>
	public TextureDatabase ClothTextureDatabase;
	public TextureDatabase FaceTextureDatabase;
	public AttachmentDatabase AttachmentDatabase;
	public AttachmentOffsetDatabase AttachmentOffsetDatabase;

	// slow method. should be avoided: 
	public CharacterTextureData GetRandomTexture(CharacterTextureData.LayerType layer, CharacterType type, BaseCharacter.GenderType gender)
	{
		// None has no texture, so neither database is searched.
		if (layer == CharacterTextureData.LayerType.None)
		{
			return null;
		}
		// Merchant and Craftsman set the NPC flag, so they draw from the same pool as plain NPCs.
		List<CharacterTextureData> possibleTextureData = GetPossibleTextureData(layer,
		                                                                        type == CharacterType.Player,
		                                                                        type == CharacterType.Npc || type == CharacterType.Merchant || type == CharacterType.Craftsman,
		                                                                        type == CharacterType.Zombie,
		                                                                        gender == BaseCharacter.GenderType.Male,
		                                                                        gender == BaseCharacter.GenderType.Female);
		if (possibleTextureData.Count == 0)
		{
			return null;
		}
		// The integer Random.Range excludes its upper bound, so every index from 0 to Count-1 can
		// be drawn.
		int random = UnityEngine.Random.Range(0, possibleTextureData.Count);
		return possibleTextureData[random];
	}

	/// <summary>
	/// Returns entries whose layer matches, that are usable by at least one requested role, and
	/// that are usable by at least one requested gender. The result is a new list in database
	/// order, and the shift methods depend on that order.
	/// </summary>
	private List<CharacterTextureData> GetPossibleTextureData(CharacterTextureData.LayerType layer, 
	                                                          bool shouldBeUsableByPlayer, 
	                                                          bool shouldBeUsableByNpc, 
	                                                          bool shouldBeUsableByZombie,
	                                                          bool shouldBeUsableByMale,
	                                                          bool shouldBeUsableByFemale)
	{
		List<CharacterTextureData> data = FaceTextureDatabase.Data;
		// This relies on the enum order: every layer numbered at or above DefaultShoes is a cloth
		// layer.
		if ((int)layer >= (int)CharacterTextureData.LayerType.DefaultShoes)
		{
			data = ClothTextureDatabase.Data;
		}
		return data.FindAll(delegate(CharacterTextureData item){
			return item.Layer == layer &&
				((shouldBeUsableByPlayer && item.UsableByPlayer) ||
				(shouldBeUsableByNpc && item.UsableByNpc) ||
				(shouldBeUsableByZombie && item.UsableByZombie)) &&
					((shouldBeUsableByMale && item.UsableByMale) ||
					(shouldBeUsableByFemale && item.UsableByFemale) == true);
		});
	}

	/// <summary>
	/// Steps from the character's current texture on this layer to the one indexShift places away
	/// in the filtered list, wrapping at both ends.
	/// </summary>
	public CharacterTextureData GetShiftedTexture(CharacterTextureData.LayerType layer, BaseCharacter character, int indexShift)
	{
		if (layer == CharacterTextureData.LayerType.None)
		{
			return null;
		}

		CharacterTextureData currentTexture = null;
		if ((int)layer >= (int)CharacterTextureData.LayerType.DefaultShoes)
		{
			// The character's current texture is found by layer alone, in the list that matches
			// the database chosen below.
			currentTexture = character.GetClothTextures().Find(
				delegate(CharacterTextureData item){
					return item.Layer == layer;
				});
		}
		else
		{
			currentTexture = character.GetFaceTextures().Find(
				delegate(CharacterTextureData item){
					return item.Layer == layer;
				});
		}
		// Roles come from the object's tag here, not from a CharacterType. Merchants and craftsmen
		// are tagged "NPC", so they match NPC entries.
		List<CharacterTextureData> possibleTextureData = GetPossibleTextureData(layer, 
		                                                                        character.tag == "Player",
		                                                                        character.tag == "NPC",
		                                                                        character.tag == "Zombie",
		                                                                        character.Gender == BaseCharacter.GenderType.Male,
		                                                                        character.Gender == BaseCharacter.GenderType.Female);

		if (possibleTextureData.Count == 0)
		{
			// With nothing to choose from, the current texture (possibly null) is kept.
			return currentTexture;
		}

		if (currentTexture == null)
		{
			// With no current texture, a backward step starts at the last entry and a forward step
			// starts at the first.
			if (indexShift < 0) return possibleTextureData[possibleTextureData.Count - 1];
			return possibleTextureData[0];
		}

		for (int i = 0; i < possibleTextureData.Count; i++)
		{
			// Entries are matched by Filename, so a current texture not in the filtered list falls
			// through to the fallback at the end.
			if (possibleTextureData[i].Filename == currentTexture.Filename)
			{
				if (currentTexture != null  && layer == CharacterTextureData.LayerType.Jacket)
				{
					// A jacket does not wrap. Stepping past either end gives a texture with an
					// empty filename, which stands for no jacket.
					if (i + indexShift < 0 || i + indexShift >= possibleTextureData.Count)
					{
						return new CharacterTextureData(){Layer=layer,Filename=string.Empty};
					}
				}
				// In C# the remainder keeps the sign of the dividend. With 4 entries, i=3 and
				// shift +1 give 4 % 4 = 0; i=0 and shift -1 give -1, corrected below to 4 + (-1) =
				// 3.
				int wantedIndex = (i + indexShift) % possibleTextureData.Count;
				if (wantedIndex < 0)
				{
					wantedIndex = possibleTextureData.Count + wantedIndex;
				}
				return possibleTextureData[wantedIndex];
			}
		}
		return currentTexture; // Default fallback...
	}

	public CharacterAttachmentData GetRandomAttachment(AttachmentPosition layer,
	                                                 CharacterType type, 
	                                                 BaseCharacter.GenderType gender)
	{
		List<CharacterAttachmentData> possibleAttachmentData = GetPossibleAttachmentData(layer,
		                                                                             type == CharacterType.Player,
		                                                                               type == CharacterType.Npc || type == CharacterType.Merchant || type == CharacterType.Craftsman,
		                                                                               type == CharacterType.Zombie,
		                                                                               gender == BaseCharacter.GenderType.Male,
		                                                                               gender == BaseCharacter.GenderType.Female);
		if (possibleAttachmentData.Count == 0)
		{
			return null;
		}
		int random = UnityEngine.Random.Range(0, possibleAttachmentData.Count);

		// Cloned so that setting the variation and zombie flag does not change the shared database
		// entry.
		CharacterAttachmentData cad = (CharacterAttachmentData)possibleAttachmentData[random].Clone();

		if (type == CharacterType.Zombie)
		{
			cad.UseZombieTexture = true;
			// Zombies index into ZombieTextures and everyone else into Textures, so the index is
			// only valid for the list the flag selects.
			cad.TextureVariationIndex = UnityEngine.Random.Range(0, cad.ZombieTextures.Count);
		}
		else
		{
			cad.UseZombieTexture = false;
			cad.TextureVariationIndex = UnityEngine.Random.Range(0, cad.Textures.Count);
		}

		return cad;
	}

	public CharacterAttachmentData GetShiftedAttachment(AttachmentPosition layer, BaseCharacter character, int indexShift)
	{
		// The current attachment is read from the Attachments component on the character's visuals
		// object.
		CharacterAttachmentData currentAttachment = character.GetVisuals().GetComponent<Attachments>().GetCurrentData(layer);

		List<CharacterAttachmentData> possibleAttachmentData = GetPossibleAttachmentData(layer, 
		                                                                        character.tag == "Player",
		                                                                        character.tag == "NPC",
		                                                                        character.tag == "Zombie",
		                                                                        character.Gender == BaseCharacter.GenderType.Male,
		                                                                        character.Gender == BaseCharacter.GenderType.Female);

		if (possibleAttachmentData.Count == 0)
		{
			return currentAttachment;
		}

		if (currentAttachment == null)
		{
			// Clones are returned so callers can change them without touching the database entry.
			if (indexShift < 0) return (CharacterAttachmentData)possibleAttachmentData[possibleAttachmentData.Count - 1].Clone();
			return (CharacterAttachmentData)possibleAttachmentData[0].Clone();
		}

		for (int i = 0; i < possibleAttachmentData.Count; i++)
		{
			if (possibleAttachmentData[i].Filename == currentAttachment.Filename)
			{
				if (currentAttachment != null)
				{
					// Attachments never wrap. Stepping past either end of the list returns data
					// that has only the layer set, and that entry stands for an empty slot.
					// Because of this check, wantedIndex below is always within range.
					if (i + indexShift < 0 || i + indexShift >= possibleAttachmentData.Count)
					{
						return new CharacterAttachmentData(){Layer=layer};
					}
				}
				int wantedIndex = (i + indexShift) % possibleAttachmentData.Count;
				CharacterAttachmentData cad = (CharacterAttachmentData)possibleAttachmentData[wantedIndex].Clone();
				// The new attachment keeps the current colour variation and zombie flag, so only
				// its shape changes.
				cad.TextureVariationIndex = currentAttachment.TextureVariationIndex;
				cad.UseZombieTexture = currentAttachment.UseZombieTexture;

				return cad;
			}
		}
		return currentAttachment; // Default fallback...
	}

	/// <summary>
	/// Applies the same layer, role and gender filter as GetPossibleTextureData, but to the single
	/// attachment database.
	/// </summary>
	private List<CharacterAttachmentData> GetPossibleAttachmentData(AttachmentPosition layer, 
	                                                              bool shouldBeUsableByPlayer, 
	                                                              bool shouldBeUsableByNpc, 
	                                                              bool shouldBeUsableByZombie,
	                                                              bool shouldBeUsableByMale,
	                                                              bool shouldBeUsableByFemale)
	{
		return AttachmentDatabase.Data.FindAll(delegate(CharacterAttachmentData item){
			return item.Layer == layer && 
				((shouldBeUsableByPlayer && item.UsableByPlayer) ||
				(shouldBeUsableByNpc && item.UsableByNpc) ||
				(shouldBeUsableByZombie && item.UsableByZombie)) &&
					((shouldBeUsableByMale && item.UsableByMale) ||
					(shouldBeUsableByFemale && item.UsableByFemale) == true);
		});
	}
	
	/// <summary>
	/// A path that begins with the cloth folder prefix has it removed, so "...\Cloths\shirt.png"
	/// becomes "shirt.png". The first entry whose Filename ends with the remaining text is
	/// returned, or null if none does.
	/// </summary>
	public CharacterTextureData GetClothTexture(string path)
	{
		string prefix = "Assets\\Characters\\Humans\\Textures\\Cloths\\";
		if (path.Length > prefix.Length && path.Substring(0, prefix.Length) == prefix)
		{
			path = path.Substring(prefix.Length);
		}
		return ClothTextureDatabase.Data.Find(delegate(CharacterTextureData item){
			return item.Filename.Substring(item.Filename.Length - path.Length) == path;
		});
	}
	
	/// <summary>
	/// Works like GetClothTexture, but strips the face folder prefix and searches the face
	/// database.
	/// </summary>
	public CharacterTextureData GetFaceTexture(string path)
	{
		string prefix = "Assets\\Characters\\Humans\\Textures\\Face\\";
		if (path.Length > prefix.Length && path.Substring(0, prefix.Length) == prefix)
		{
			path = path.Substring(prefix.Length);
		}
		return FaceTextureDatabase.Data.Find(delegate(CharacterTextureData item){
			return item.Filename.Substring(item.Filename.Length - path.Length) == path;
		});
	}

	/// <summary>
	/// A relative path gets the attachments folder prepended, and the match on Filename must then
	/// be exact. A textureVariation of -1 means a random variation from the list that
	/// useZombieTexture selects.
	/// </summary>
	public CharacterAttachmentData GetAttachment(string path, int textureVariation = -1, bool useZombieTexture = false)
	{
		if (path.Substring(0, 6) != "Assets")
		{
			path = "Assets\\Characters\\Humans\\Attachments\\" + path;
		}
		CharacterAttachmentData attachment = (CharacterAttachmentData)AttachmentDatabase.Data.Find(delegate(CharacterAttachmentData item){
			return item.Filename == path;
		}).Clone();
		attachment.UseZombieTexture = useZombieTexture;
		if (textureVariation == -1)
		{
			if (attachment.UseZombieTexture)
			{
				attachment.TextureVariationIndex = UnityEngine.Random.Range(0, attachment.ZombieTextures.Count);
			}
			else
			{
				attachment.TextureVariationIndex = UnityEngine.Random.Range(0, attachment.Textures.Count);
			}
		}
		else
		{
			attachment.TextureVariationIndex = textureVariation;
		}
		return attachment;
	}

	/// <summary>
	/// Randomizes the appearance of the specified character.
	/// </summary>
	/// <param name="character">Character.</param>
	/// <param name="randomizeClothAttachments">If set to <c>true</c> randomize cloth attachments.</param>
	public void RandomizeAppearance(BaseCharacter character, CharacterType type, bool randomizeClothAttachments = false)
	{
		// Each call may add null when no texture fits the layer, role and gender.
		character.AddClothTexture(GetRandomTexture(CharacterTextureData.LayerType.Shoes, type, character.Gender));
		character.AddClothTexture(GetRandomTexture(CharacterTextureData.LayerType.Pants, type, character.Gender));
		character.AddClothTexture(GetRandomTexture(CharacterTextureData.LayerType.Shirt, type, character.Gender));
		// About 30% of characters get a jacket.
		if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.3f)
		{
			character.AddClothTexture(GetRandomTexture(CharacterTextureData.LayerType.Jacket, type, character.Gender));
		}

		character.AddFaceTexture(GetRandomTexture(CharacterTextureData.LayerType.Eyes, type, character.Gender));
		character.AddFaceTexture(GetRandomTexture(CharacterTextureData.LayerType.Eyebrows, type, character.Gender));
		character.AddFaceTexture(GetRandomTexture(CharacterTextureData.LayerType.Mouth, type, character.Gender));
		character.AddFaceTexture(GetRandomTexture(CharacterTextureData.LayerType.Nose, type, character.Gender));
		// Because && binds tighter than ||, the 80% roll applies only to zombies, and every other
		// type always gets hair.
		if (type == CharacterType.Npc || type == CharacterType.Player || type == CharacterType.Merchant || type == CharacterType.Craftsman ||
			type == CharacterType.Zombie && UnityEngine.Random.Range(0.0f, 1.0f) < 0.8f) //80% of the zombies has hair
		{
			CharacterAttachmentData hair = GetRandomAttachment(AttachmentPosition.Hair, type, character.Gender);
			character.AddAttachment(hair);
			if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f)
			{
				CharacterAttachmentData facialHair = GetRandomAttachment(AttachmentPosition.FacialHair, type, character.Gender);
				if (facialHair != null && hair != null)
				{
					// Facial hair takes the hair's variation index so both use the same variation.
					// It is added only when both attachments were found.
					facialHair.TextureVariationIndex = hair.TextureVariationIndex;
					character.AddAttachment(facialHair);
				}
			}
			else
			{
				// Facial hair is removed only when the 40% roll fails. If the roll passes but no
				// attachment is found, any existing facial hair stays.
				character.RemoveAttachment(AttachmentPosition.FacialHair);
			}
		}
		if (randomizeClothAttachments)
		{
			// Each of head, face and neck gets an attachment with 40% chance; otherwise that slot
			// is emptied.
			AddRandomClothAttachment(AttachmentPosition.Head, 0.4f, character, type);
			AddRandomClothAttachment(AttachmentPosition.Face, 0.4f, character, type);
			AddRandomClothAttachment(AttachmentPosition.Neck, 0.4f, character, type);
		}
	}

	/// <summary>
	/// Adds the random cloth attachment.
	/// </summary>
	/// <param name="layer">Layer.</param>
	/// <param name="percentage">Percentage.</param>
	/// <param name="character">Character.</param>
	/// <param name="type">Type.</param>
	private void AddRandomClothAttachment(AttachmentPosition layer, float percentage, BaseCharacter character, CharacterType type)
	{
		if (UnityEngine.Random.Range(0.0f, 1.0f) < percentage)
		{
			CharacterAttachmentData cad = GetRandomAttachment(layer, type, character.Gender);
			if (cad != null)
				character.AddAttachment(cad);
		}
		else
		{
			// A failed roll clears the slot, so re-randomizing never leaves an old attachment
			// there.
			character.RemoveAttachment(layer);
		}
	}

	/// <summary>
	/// Creates a copy of the specified zombie but removes zombie features and turn him into a npc/player.
	/// </summary>
	/// <returns>The dezombified character.</returns>
	/// <param name="character">Original character.</param>
	public GameObject CreateDezombifiedCharacter(BaseCharacter character)
	{
		// A new NPC of the same gender receives the zombie's texture and attachment data.
		GameObject npc = CreateCharacter(CharacterType.Npc, character.Gender);
		BaseNpc baseNpc = npc.GetComponent<BaseNpc>();
		foreach (CharacterTextureData cad in character.GetClothTextures())
		{
			baseNpc.AddClothTexture(cad);
		}
		foreach (CharacterTextureData cad in character.GetFaceTextures())
		{
			baseNpc.AddFaceTexture(cad);
		}
		foreach (CharacterAttachmentData cad in character.GetAttachments().GetCurrentData())
		{
			if (cad != null)
			{
				int textureIndex = cad.TextureVariationIndex;
				// Variation 0 becomes 0 or 1 and variation 1 becomes 2 or 3, because the integer
				// range excludes its maximum. Any other index is passed on unchanged.
				if (textureIndex == 0) textureIndex = UnityEngine.Random.Range(0,2);
				else if (textureIndex == 1) textureIndex = UnityEngine.Random.Range(2,4);
				// The attachment is rebuilt from its filename with the zombie texture flag off.
				baseNpc.AddAttachment(cad.Filename, textureIndex, false);
			}
		}
		return npc;
	}

	/// <summary>
	/// Creates a copy of the specified npc/player character but adds zombie features and turn him into a zombie.
	/// </summary>
	/// <returns>The zombified character.</returns>
	/// <param name="character">Original character.</param>
	public GameObject CreateZombifiedCharacter(BaseCharacter character)
	{
		// The zombie is created at level 1 by CreateCharacter before the appearance data is
		// copied.
		GameObject zombie = CreateCharacter(CharacterType.Zombie, character.Gender);
		Zombie zombieScript = zombie.GetComponent<Zombie>();
		foreach (CharacterTextureData cad in character.GetClothTextures())
		{
			zombieScript.AddClothTexture(cad);
		}
		foreach (CharacterTextureData cad in character.GetFaceTextures())
		{
			zombieScript.AddFaceTexture(cad);
		}
		foreach (CharacterAttachmentData cad in character.GetAttachments().GetCurrentData())
		{
			if (cad != null)
			{
				// The index is reduced into the zombie texture range. For example, variation 3
				// with two zombie textures becomes 3 % 2 = 1.
				zombieScript.AddAttachment(cad.Filename, cad.TextureVariationIndex % cad.ZombieTextures.Count, true);
			}
		}
		return zombie;
	}

	/// <summary>
	/// Creates the character.
	/// </summary>
	/// <returns>The character.</returns>
	/// <param name="type">Type.</param>
	public GameObject CreateCharacter(CharacterType type, BaseCharacter.GenderType gender)
	{
		// Behaviour, tag and the shared components are set up first, so
		// GetComponent<BaseCharacter> below depends on the type-specific component having been
		// added.
		GameObject newCharacter = CreateBaseObjectFromType(type);

		//Create the mesh object used for rendering the character.
		BaseCharacter baseCharacter = newCharacter.GetComponent<BaseCharacter>();

		baseCharacter.Gender = gender;

		DebugUtil.Log(DebugType.Full);

		// Visuals sit at the root's origin and rotation so they move with the root.
		GameObject visuals = (GameObject)Instantiate(GetGenderPrefab(gender));
		visuals.transform.parent = newCharacter.transform;
		visuals.transform.localPosition = Vector3.zero;
		visuals.transform.localRotation = Quaternion.identity;

		DebugUtil.Log(DebugType.Full);

		GameObject shadowPlane = (GameObject)Instantiate(ShadowPlanePrefab);
		shadowPlane.transform.parent = newCharacter.transform;
		shadowPlane.transform.localPosition = Vector3.zero;
		// The shadow plane is rotated 270 degrees about X relative to the root.
		shadowPlane.transform.localRotation = Quaternion.Euler(270, 0, 0);

		//animation => When done adding objects the proper scripts can be added to load the animations.
		AddAnimations(visuals.transform.GetChild(0).gameObject, type, gender);

		if (type == CharacterType.Zombie)
		{
			// Only zombies have a Zombie component, so a level is set only for them.
			newCharacter.GetComponent<Zombie>().SetLevel(1);
		}

		return newCharacter;
	}

	public void AddAnimations(GameObject target, CharacterType type, BaseCharacter.GenderType gender)
	{
		AnimationClip[] animations = GetClipsFromType(type, gender);
		foreach (AnimationClip animation in animations)
		{
			// Each clip is registered under its own name, so callers play it by clip name.
			target.animation.AddClip(animation, animation.name);
		}
	}

	/// <summary>
	/// Built once on the first call to GetClipsFromType and reused afterwards.
	/// </summary>
	List<AnimationClip> CombinedMaleAnimations = new List<AnimationClip>();
	List<AnimationClip> CombinedFemaleAnimations = new List<AnimationClip>();

	private AnimationClip[] GetClipsFromType(CharacterType type, BaseCharacter.GenderType gender)
	{
		// Both lists are filled together, so checking the male list is enough. An empty
		// MaleAnimations and MaleFemaleAnimations would leave it empty and trigger the fill again
		// on later calls.
		if (CombinedMaleAnimations.Count == 0)
		{
			CombinedMaleAnimations.AddRange(MaleAnimations);
			CombinedMaleAnimations.AddRange(MaleFemaleAnimations);
			CombinedFemaleAnimations.AddRange(FemaleAnimations);
			CombinedFemaleAnimations.AddRange(MaleFemaleAnimations);
		}

		if (type == CharacterType.Npc || type == CharacterType.Player || type == CharacterType.Merchant || type == CharacterType.Craftsman)
		{
			if (gender == BaseCharacter.GenderType.Male)
			{
				// ToArray returns a new array each call, so the cached list cannot be changed
				// through the result.
				return CombinedMaleAnimations.ToArray() ;
			}
			else
			{
				return CombinedFemaleAnimations.ToArray() ;
			}
		}
		else
		{
			return ZombieAnimations;
		}
	}
	
	private GameObject CreateBaseObjectFromType(CharacterType type)
	{
		// The object is named after the enum value, for example "Merchant".
		GameObject newCharacter = new GameObject(type.ToString());
		
		switch(type)
		{
		case CharacterType.Player:
			AddPlayerBehaviour(ref newCharacter);
			newCharacter.tag = "Player";
			// The player is put on Unity's built-in Ignore Raycast layer.
			newCharacter.layer = LayerMask.NameToLayer("Ignore Raycast");
			break;
		case CharacterType.Npc:
			AddBaseNpc(ref newCharacter);
			newCharacter.tag = "NPC";
			break;
		case CharacterType.Zombie:
			AddZombie(ref newCharacter);
			newCharacter.tag = "Zombie";
			break;
		case CharacterType.Merchant:
			AddMerchant(ref newCharacter);
			newCharacter.tag = "NPC";
			break;
		case CharacterType.Craftsman:
			AddCraftsman(ref newCharacter);
			newCharacter.tag = "NPC";
			break;
		}

		// These components are added to every type after the type-specific behaviour.
		AddTaskQueue(ref newCharacter, type);
		AddMouseOverHightlight(ref newCharacter, type);
		AddInventory(ref newCharacter);
		AddSerializableAgent(ref newCharacter);
		AddCapsuleCollider(ref newCharacter);
		AddRigidbody(ref newCharacter);

		return newCharacter;
	}

	private void AddPlayerBehaviour(ref GameObject newCharacter)
	{
		newCharacter.AddComponent<PlayerBehavior>();
	}

	private void AddBaseNpc(ref GameObject newCharacter)
	{
		BaseNpc baseNpc = newCharacter.AddComponent<BaseNpc>();
		// NPCs get a target value ratio range of 0.8 to 1.2.
		baseNpc.MinTargetValueRatio = 0.8f;
		baseNpc.MaxTargetValueRatio = 1.2f;
	}
	
	private void AddZombie(ref GameObject newCharacter)
	{
		Zombie zombie = newCharacter.AddComponent<Zombie>();
		// Zombies get a walking speed of 0.5.
		zombie.WalkingSpeed = 0.5f;
	}

	private void AddMerchant(ref GameObject newCharacter)
	{
		newCharacter.AddComponent<Merchant>();
	}

	private void AddCraftsman(ref GameObject newCharacter)
	{
		newCharacter.AddComponent<Craftsman>();
	}
	
	private void AddCapsuleCollider(ref GameObject newCharacter)
	{
		CapsuleCollider cc = newCharacter.AddComponent<CapsuleCollider>();
		// The capsule stands 3.1 units tall along Y, and its centre is at half that height, 1.55.
		cc.center = new Vector3(0, 1.55f, -0.24f);
		cc.radius = 0.727111f;
		cc.height = 3.1f;
		cc.direction = 1; // Y-axis
		// The collider is a trigger, so it reports overlaps but does not block movement.
		cc.isTrigger = true;
	}

	private void AddMouseOverHightlight(ref GameObject newCharacter, CharacterType type)
	{
		MouseOverHighlight mouseOverHighlightComponent = newCharacter.AddComponent<MouseOverHighlight>();
		// Silhouette is the default that hides on mouse out. The player overrides it with a
		// selectable style that stays visible, and zombies override it with a rectangle.
		mouseOverHighlightComponent.Type = MouseOverHighlightType.Silhouette;
		mouseOverHighlightComponent.HideSilhouetteOnMouseOut = true;
		mouseOverHighlightComponent.DisableAutomaticHighlight = false;
		if (type == CharacterType.Player)
		{
			mouseOverHighlightComponent.Type = MouseOverHighlightType.Selectable;
			mouseOverHighlightComponent.HideSilhouetteOnMouseOut = false;
		}
		else if (type == CharacterType.Zombie)
		{
			mouseOverHighlightComponent.Type = MouseOverHighlightType.Rectangle;
		}

	}

	private void AddTaskQueue(ref GameObject newCharacter, CharacterType type)
	{
		// The player gets its own task queue type; every other type gets the plain TaskQueue.
		if (type == CharacterType.Player)
		{
			newCharacter.AddComponent<TaskQueuePlayer>();
		}
		else
		{
			newCharacter.AddComponent<TaskQueue>();
		}
	}



	private void AddInventory(ref GameObject newCharacter)
	{
		newCharacter.AddComponent<Inventory>();
	}
	
	private void AddSerializableAgent(ref GameObject newCharacter)
	{
		newCharacter.AddComponent<SerializableAgent>();
	}

	private void AddRigidbody(ref GameObject newCharacter)
	{
		Rigidbody rb = newCharacter.AddComponent<Rigidbody>();
		// A kinematic body with no gravity is moved only by code, not by physics forces.
		rb.useGravity = false;
		rb.isKinematic = true;
	}

	/// <summary>
	/// Creates a chicken on the specified position.
	/// </summary>
	/// <param name="position">The xyz-position to create the chicken on.</param>
	/// <returns>The newly create chicken.</returns>
	public GameObject CreateChicken(Vector3 position)
	{
		DebugUtil.Log(DebugType.Full);
		// Animals are instantiated whole from their prefabs at identity rotation and get none of
		// the components built for humans.
		return (GameObject)Instantiate(ChickenPrefab, position, Quaternion.identity);
	}
	
	/// <summary>
	/// Creates a cow on the specified position.
	/// </summary>
	/// <param name="position">The xyz-position to create the cow on.</param>
	/// <returns>The newly create cow.</returns>
	public GameObject CreateCow(Vector3 position)
	{
		DebugUtil.Log(DebugType.Full);
		return (GameObject)Instantiate(CowPrefab, position, Quaternion.identity);
	}
	
	public SerializableAgent LoadCharacter(XmlReader reader)
	{
		// The element name of the current XML node decides what is created; the caller reads the
		// rest of the data into the returned agent.
		switch(reader.Name)
		{
			case "Chicken":
				// Animals are created at the origin. GetComponent returns null if the prefab has
				// no SerializableAgent.
				GameObject chicken = CreateChicken(Vector3.zero);
				return chicken.GetComponent<SerializableAgent>();
			case "Cow":
				GameObject cow = CreateCow(Vector3.zero);
				return cow.GetComponent<SerializableAgent>();
			default:
				// A missing Gender attribute reads as null, which Convert.ToInt32 turns into 0.
				// The number is then cast to GenderType.
				BaseCharacter.GenderType gender = (BaseCharacter.GenderType)Convert.ToInt32(reader.GetAttribute("Gender"));
				CharacterType type = CharacterType.Npc;
				// Any element name not matched here creates a plain NPC.
				if (reader.Name == "Player") type = CharacterType.Player;
				else if (reader.Name == "Zombie") type = CharacterType.Zombie;
				else if (reader.Name == "Merchant") type = CharacterType.Merchant;
				else if (reader.Name == "Craftsman") type = CharacterType.Craftsman;

				GameObject character = CreateCharacter(type, gender);
				return character.GetComponent<SerializableAgent>();
		}
	}

	private GameObject GetGenderPrefab(BaseCharacter.GenderType gender)
	{
		// Any gender value other than Female gets the male prefab.
		if (gender == BaseCharacter.GenderType.Female ) return FemalePrefab;
		else return MalePrefab;
	}
}
