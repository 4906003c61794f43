/*
 * Character appearance textures listed in a ScriptableObject asset, each tagged with a layer, a
 * draw order and the kinds of character allowed to use it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterTextureData
{
    public string Filename;
    public Texture2D Texture;
    public int Order;
    public LayerType Layer;

    public bool UsableByPlayer;
    public bool UsableByNpc;
    public bool UsableByZombie;
    public bool UsableByMale;
    public bool UsableByFemale;

    public enum LayerType
    {
        None = 0,

        /// <summary>
        /// Face features are numbered from 1000 and clothing from 2000.
        /// </summary>
        Eyes = 1000,
        Mouth = 1001,
        Nose = 1002,
        Eyebrows = 1003,

        DefaultShoes = 1999,
        Shoes = 2000,
        Pants = 2001,
        Shirt = 2002,
        Jacket = 2003,
    }
}

public class TextureDatabase : ScriptableObject
{
	public List<CharacterTextureData> Data;
}
