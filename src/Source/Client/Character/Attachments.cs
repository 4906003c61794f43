using UnityEngine;

// The attachments (hair, beard, hats, glasses, scarfs) of a character. Sits on the character's visuals
// object; each attachment is instantiated onto the bone of its position and moved by the offsets that
// the other attachments ask for (CharacterManager.AttachmentOffsetDatabase: a hat lifts the hair).
public class Attachments : MonoBehaviour
{
	public string HeadBoneName = "Head";
	public string NeckBoneName = "Neck";

	// The current attachment of every AttachmentPosition (null: none).
	public CharacterAttachmentData[] CurrentData = new CharacterAttachmentData[(int)AttachmentPosition.Count];

	public CharacterAttachmentData GetCurrentData(AttachmentPosition position)
	{
		return GetData()[(int)position];
	}

	public CharacterAttachmentData[] GetCurrentData()
	{
		return GetData();
	}

	public void SetAttachment(CharacterAttachmentData data)
	{
		if (data == null)
		{
			return;
		}
		RemoveInstance(data.Layer);
		// an entry without a file stands for "nothing at this position"
		if (data.Prefab == null && string.IsNullOrEmpty(data.Filename))
		{
			SetData(data.Layer, null);
		}
		else
		{
			SetData(data.Layer, data);
			CreateInstance(data);
		}
		UpdateOffsets();
	}

	public void RemoveAttachment(AttachmentPosition position)
	{
		RemoveInstance(position);
		SetData(position, null);
		UpdateOffsets();
	}

	private CharacterAttachmentData[] GetData()
	{
		if (CurrentData == null || CurrentData.Length != (int)AttachmentPosition.Count)
		{
			CharacterAttachmentData[] data = new CharacterAttachmentData[(int)AttachmentPosition.Count];
			if (CurrentData != null)
			{
				for (int i = 0; i < data.Length && i < CurrentData.Length; i++)
					data[i] = CurrentData[i];
			}
			CurrentData = data;
		}
		return CurrentData;
	}

	private void SetData(AttachmentPosition position, CharacterAttachmentData data)
	{
		// a copy, so that a character copied by Instantiate does not share its attachments with the original
		CharacterAttachmentData[] copy = (CharacterAttachmentData[])GetData().Clone();
		copy[(int)position] = data;
		CurrentData = copy;
	}

	private static string GetInstanceName(AttachmentPosition position)
	{
		return "Attachment " + position;
	}

	private Transform GetInstance(AttachmentPosition position)
	{
		return Helper.GetChildRecursively(transform, GetInstanceName(position));
	}

	private Transform GetBone(AttachmentPosition position)
	{
		string boneName = position == AttachmentPosition.Neck ? NeckBoneName : HeadBoneName;
		Transform bone = Helper.GetChildRecursively(transform, boneName);
		if (bone == null)
		{
			return transform;
		}
		return bone;
	}

	private void RemoveInstance(AttachmentPosition position)
	{
		Transform instance = GetInstance(position);
		if (instance != null)
		{
			instance.parent = null;
			Destroy(instance.gameObject);
		}
	}

	private void CreateInstance(CharacterAttachmentData data)
	{
		GameObject instance;
		if (data.Prefab != null)
		{
			instance = (GameObject)Instantiate(data.Prefab);
		}
		else
		{
			instance = new GameObject();
		}
		instance.name = GetInstanceName(data.Layer);
		instance.transform.parent = GetBone(data.Layer);
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localRotation = Quaternion.identity;
		instance.transform.localScale = Vector3.one;

		Texture2D texture = GetTexture(data);
		if (texture != null)
		{
			foreach (Renderer r in instance.GetComponentsInChildren<Renderer>())
			{
				r.material.mainTexture = texture;
			}
		}
	}

	private static Texture2D GetTexture(CharacterAttachmentData data)
	{
		System.Collections.Generic.List<Texture2D> textures = data.UseZombieTexture ? data.ZombieTextures : data.Textures;
		if (textures == null || textures.Count == 0)
		{
			return null;
		}
		int index = data.TextureVariationIndex;
		if (index < 0 || index >= textures.Count)
		{
			index = 0;
		}
		return textures[index];
	}

	// Puts every attachment back to its bone and applies the offsets the other attachments define for it.
	private void UpdateOffsets()
	{
		AttachmentOffsetDatabase offsets = null;
		if (Control.GetCharacterManager() != null)
		{
			offsets = Control.GetCharacterManager().AttachmentOffsetDatabase;
		}
		CharacterAttachmentData[] data = GetData();
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i] == null)
				continue;
			Transform instance = GetInstance((AttachmentPosition)i);
			if (instance == null)
				continue;

			Vector3 position = Vector3.zero;
			Vector3 rotation = Vector3.zero;
			Vector3 scale = Vector3.one;
			if (offsets != null && offsets.Data != null)
			{
				for (int j = 0; j < data.Length; j++)
				{
					Vector3 p, r, s;
					if (j != i && offsets.GetOffset(data[j], data[i], out p, out r, out s))
					{
						position += p;
						rotation += r;
						scale = Vector3.Scale(scale, s);
					}
				}
			}
			instance.localPosition = position;
			instance.localRotation = Quaternion.Euler(rotation);
			instance.localScale = scale;
		}
	}
}
