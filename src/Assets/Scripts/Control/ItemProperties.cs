using UnityEngine;

// A property of items that a trader likes (NpcTradeBehaviour/BaseNpc.FavoriteProperties); the game lists none yet.
[System.Serializable]
public class ItemProperties
{
}
