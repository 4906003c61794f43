/*
 * Stores an integer Amount on a game object, zero by default.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
	public int Amount = 0;
}
