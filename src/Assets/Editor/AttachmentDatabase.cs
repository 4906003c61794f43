/*
 * Editor-side data for character attachments. CharacterAttachmentData describes one attachable
 * prefab: its layer, its textures and which kinds of character may wear it. AttachmentDatabase
 * keeps a list of these as a ScriptableObject asset. AttachmentOffsetDatabase stores transform
 * adjustments for an attachment worn together with another one, and resolves them through
 * GetOffset by matching its short stored filenames against the full paths in Filename.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterAttachmentData : ICloneable
{
	public AttachmentPosition Layer;
	/// <summary>
	/// GetOffset compares this with the attachments-folder prefix followed by a stored short name,
	/// so it must hold that full backslash-separated path for any offset to match.
	/// </summary>
	public string Filename;
	public GameObject Prefab;
	public List<Texture2D> Textures;
    public List<Texture2D> ZombieTextures;

    public int TextureVariationIndex;
    public bool UseZombieTexture;
	
	public bool UsableByPlayer;
	public bool UsableByNpc;
    public bool UsableByZombie;
    public bool UsableByMale;
    public bool UsableByFemale;
	
	public CharacterAttachmentData()
	{
	}
	
	/// <summary>
	/// The two texture lists are new lists that hold the same Texture2D references. Adding or
	/// removing textures on the clone leaves the original's lists unchanged, but the textures
	/// themselves stay shared.
	/// </summary>
	public object Clone()
	{
		CharacterAttachmentData data = new CharacterAttachmentData();
		
		data.Layer = Layer;
		data.Filename = Filename;
		data.Prefab = Prefab;
	    data.Textures = new List<Texture2D>();
        data.ZombieTextures = new List<Texture2D>();

        data.TextureVariationIndex = TextureVariationIndex;
        data.UseZombieTexture = UseZombieTexture;

        data.UsableByPlayer = UsableByPlayer;
        data.UsableByNpc = UsableByNpc;
        data.UsableByZombie = UsableByZombie;
        data.UsableByMale = UsableByMale;
        data.UsableByFemale = UsableByFemale;
		
		for(int i=0;i<Textures.Count;i++)
			data.Textures.Add(Textures[i]);

        for(int i = 0; i < ZombieTextures.Count; i++)
            data.ZombieTextures.Add(ZombieTextures[i]);
		
		return data;
    }
}

[System.Serializable]
public class AttachmentOffsetData
{
    public string OffsettingFilename;
    public string OffsettedFilename;
    public AttachmentPosition OffsettingLayer;
    public AttachmentPosition OffsettedLayer;

    public Vector3 Position;
    public Vector3 Rotation;
    public Vector3 Scale;
}
	
public class AttachmentDatabase : ScriptableObject
{
    public List<CharacterAttachmentData> Data;

    public AttachmentDatabase()
    {
    }
}
	
public class AttachmentOffsetDatabase : ScriptableObject
{
    public List<AttachmentOffsetData> Data;

    public AttachmentOffsetDatabase()
    {
    }

    /// <summary>
    /// Looks for an exact filename pair first. If none matches, it takes any entry whose offsetting
    /// file matches and whose offsetted layer equals the other attachment's layer. In each pass
    /// List.Find returns the first match in list order. With a null argument or no match, it
    /// returns false with zero position and rotation and unit scale.
    /// </summary>
    public bool GetOffset(CharacterAttachmentData offsettingData, CharacterAttachmentData offsettedData, out Vector3 position, out Vector3 rotation, out Vector3 scale)
    {
        position = Vector3.zero;
        rotation = Vector3.zero;
        scale = Vector3.one;

        if(offsettingData == null || offsettedData == null)
            return false;
		
        // Find for the exact name
        AttachmentOffsetData Offset = Data.Find(delegate(AttachmentOffsetData item)
		{
            return "Assets\\Characters\\Humans\\Attachments\\" + item.OffsettingFilename == offsettingData.Filename && "Assets\\Characters\\Humans\\Attachments\\" + item.OffsettedFilename == offsettedData.Filename;
		});
		
        if(Offset != null)
        {
            position = Offset.Position;
            rotation = Offset.Rotation;
            scale = Offset.Scale;
            return true;
        }
		
        // Find for only layers
        Offset = Data.Find(delegate(AttachmentOffsetData item)
		{
            return "Assets\\Characters\\Humans\\Attachments\\" + item.OffsettingFilename == offsettingData.Filename && item.OffsettedLayer == offsettedData.Layer;
		});
		
        if(Offset != null)
        {
            position = Offset.Position;
            rotation = Offset.Rotation;
            scale = Offset.Scale;
            return true;
        }

        return false;
    }
}
