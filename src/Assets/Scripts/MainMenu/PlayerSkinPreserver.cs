using System.Collections.Generic;
using UnityEngine;

// Carries the player's name and look (gender, cloth and face textures, attachments with their texture
// variations) from one scene into the next: the character designer into the game, the game into the
// woods or back into the designer. It survives the level load and puts the look onto the player (or
// onto the designer's doll) of the next scene, then removes itself.
public class PlayerSkinPreserver : MonoBehaviour
{
	public string PlayerName = string.Empty;
	public BaseCharacter.GenderType Gender;
	public List<CharacterTextureData> ClothTextures = new List<CharacterTextureData>();
	public List<CharacterTextureData> FaceTextures = new List<CharacterTextureData>();
	public List<CharacterAttachmentData> Attachments = new List<CharacterAttachmentData>();
	public string CreatedInLevel = string.Empty;

	public static void Create(string name, BaseCharacter character)
	{
		PlayerSkinPreserver old = (PlayerSkinPreserver)Object.FindObjectOfType(typeof(PlayerSkinPreserver));
		if (old != null)
		{
			Destroy(old.gameObject);
		}
		if (character == null)
		{
			return;
		}

		GameObject go = new GameObject("Player Skin Preserver");
		DontDestroyOnLoad(go);
		PlayerSkinPreserver preserver = go.AddComponent<PlayerSkinPreserver>();
		preserver.PlayerName = name;
		preserver.Gender = character.Gender;
		preserver.ClothTextures.AddRange(character.GetClothTextures());
		preserver.FaceTextures.AddRange(character.GetFaceTextures());
		if (character.GetAttachments() != null)
		{
			foreach (CharacterAttachmentData data in character.GetAttachments().GetCurrentData())
			{
				if (data != null)
				{
					preserver.Attachments.Add(data);
				}
			}
		}
		preserver.CreatedInLevel = Application.loadedLevelName;
	}

	void Update()
	{
		if (Application.loadedLevelName == CreatedInLevel || GameState.IsLoadingLevel || GameState.IsDeserializing || GameState.IsFinishingDeserialization)
		{
			return;
		}

		BaseCharacter target = FindTarget();
		if (target == null)
		{
			return;
		}

		GameState.PlayerName = PlayerName;
		ApplyTo(target);

		CharacterDesignerGui designer = (CharacterDesignerGui)Object.FindObjectOfType(typeof(CharacterDesignerGui));
		if (designer != null)
		{
			// show the doll with the player's look and name
			if (Gender == BaseCharacter.GenderType.Female)
			{
				designer.FemaleName = PlayerName;
				designer.OnFemaleClicked();
			}
			else
			{
				designer.MaleName = PlayerName;
				designer.OnMaleClicked();
			}
		}
		Destroy(gameObject);
	}

	// The player of the new scene, or in the character designer the doll of the preserved gender.
	private BaseCharacter FindTarget()
	{
		CharacterDesignerGui designer = (CharacterDesignerGui)Object.FindObjectOfType(typeof(CharacterDesignerGui));
		if (designer != null)
		{
			GameObject doll = GameObject.Find(Gender == BaseCharacter.GenderType.Female ? "Doll Female" : "Doll Male");
			if (doll == null)
			{
				return null;
			}
			return doll.GetComponent<BaseCharacter>();
		}

		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null)
		{
			return null;
		}
		return player.GetComponent<BaseCharacter>();
	}

	private void ApplyTo(BaseCharacter character)
	{
		character.Gender = Gender;

		character.GetClothTextures().Clear();
		foreach (CharacterTextureData texture in ClothTextures)
		{
			character.AddClothTexture(texture);
		}
		character.GetFaceTextures().Clear();
		foreach (CharacterTextureData texture in FaceTextures)
		{
			character.AddFaceTexture(texture);
		}

		if (character.GetAttachments() == null)
		{
			return;
		}
		for (int i = 0; i < (int)AttachmentPosition.Count; i++)
		{
			character.RemoveAttachment((AttachmentPosition)i);
		}
		foreach (CharacterAttachmentData data in Attachments)
		{
			character.AddAttachment(data);
		}
	}
}
