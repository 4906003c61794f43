/*
 * Hides the RoofObjects renderers while the mouse ray hits this building's collider or a
 * Player-tagged collider is inside its trigger, and shows them otherwise. Update and both trigger
 * callbacks set the two flags, then rerun UpdateRoofVisibility, where mouse-over wins. Subclasses
 * call AddWall to block grid cells in AStar.Instance.
 */
using UnityEngine;

using System.Collections.Generic;

public class BaseBuilding : MonoBehaviour
{
	public GameObject[] RoofObjects;
	
	private bool IsPlayerInside = false;
	private bool IsMouseOver = false;
	
	private List<IntVector2> BlockingPositions;
	
	// Use this for initialization
	void Awake()
	{
		UpdateRoofVisibility();
	}

	// Update is called once per frame
	void Update()
	{
		// Outside Normal mode IsMouseOver keeps its last value, so the roof stays as it was.
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}
		if (collider == null)
		{
			return;
		}
		
		RaycastHit rayCastHit;
		IsMouseOver = collider.Raycast(Control.GetMainCamera().ScreenPointToRay(Input.mousePosition), out rayCastHit, Mathf.Infinity);
		
		UpdateRoofVisibility();
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			IsPlayerInside = true;
		}
		
		UpdateRoofVisibility();
	}
	
	private void OnTriggerExit(Collider other)
	{	
		if (other.tag == "Player")
		{
			IsPlayerInside = false;
		}
		
		UpdateRoofVisibility();
	}
	
	public void UpdateRoofVisibility()
	{
		if (IsMouseOver)
		{
			SetRoofVisibility(false);
		}
		else
		{
			SetRoofVisibility(!IsPlayerInside);
		}
	}
	
	private void SetRoofVisibility(bool visible)
	{
		foreach (GameObject roofObject in RoofObjects)
		{
			roofObject.renderer.enabled = visible;
		}
	}
	
	protected void AddWall(int x, int y)
	{
		if (BlockingPositions == null)
		{
			BlockingPositions = new List<IntVector2>();
		}
		
		// Offsets are added to the floored position and cast to byte, keeping the low eight bits:
		// x = -6 at position.x 10.4 gives 4.
		byte blockingX = (byte)(x + Mathf.FloorToInt(transform.position.x));
		byte blockingY = (byte)(y + Mathf.FloorToInt(transform.position.z));
		
		BlockingPositions.Add(new IntVector2(blockingX, blockingY));
		
		AStar.Instance.AddToBlockingList(blockingX, blockingY);
	}
}
