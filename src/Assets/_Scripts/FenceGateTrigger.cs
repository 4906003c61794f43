/*
 * Opens and closes one orientation of a fence gate. Friendly characters entering the trigger are
 * recorded and open the gate toward one side, chosen by which side of the gate plane they come
 * from. The gate closes when the last of them leaves. Each frame the leaf turns toward 0 or ±90
 * degrees, and the connection piece shows only if a fence stands at ConnectionOffset. Nothing
 * happens while the parent is carried or this orientation is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class FenceGateTrigger : MonoBehaviour
{
	public Vector3 ConnectionOffset;
	private bool isOpen = false;
	private bool openForward = true;
	
	private Transform Gate;
	private Renderer Connection;
	private FenceGate FenceGate;
	private HandHeldObject HandHeld;
	
	private List<BaseCharacter> CharactersInTrigger = new List<BaseCharacter>();
	private bool isVisible = true;
	
	private void Awake()
	{
		FenceGate = transform.parent.GetComponent<FenceGate>();
		Gate = transform.Find("Gate");
		Connection = transform.Find("Connection").renderer;
		HandHeld = transform.parent.GetComponent<HandHeldObject>();
	}
	
	private void Update()
	{
		if(HandHeld.IsPickedUp() || !isVisible)
		{
			return;
		}
	
		// connection visible?
		{
			Vector3 conGridPos = Helper.GetGridPosition(transform.position + ConnectionOffset);
			Connection.enabled = (GameState.Fences[(int)conGridPos.x, (int)conGridPos.z] != null);
		}
	
		// open / close animation
			float angle = 0;
			if(isOpen)
			{
				angle = 90;
				if(!openForward)
				{
					angle *= -1;
				}
			}
			
			// Turns at up to 1000 degrees per unit of GameState.deltaTime, so a 90 degree swing
			// takes 0.09 of it; a NaN result is not applied.
			Quaternion rot = Quaternion.RotateTowards(Gate.localRotation, Quaternion.Euler(0, angle, 0), GameState.deltaTime * 1000);
			if(!float.IsNaN(rot.x))
			{
				Gate.localRotation = rot;
			}
	}
	
	public void SetVisibility(bool visible)
	{
		isVisible = visible;
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers)
		{
			rend.enabled = visible;
		}
	}
	
	public void OnPickedUp()
	{
		Close();
		Gate.localRotation = Quaternion.identity;
		// Characters still inside are forgotten, so after a drop the gate opens only on new
		// trigger entries.
		CharactersInTrigger.Clear();
		Connection.enabled = false;
	}
	
	public void Open(bool side)
	{
		if(isOpen)
		{
			return;
		}
		
		isOpen = true;
		openForward = side;
		// Open and Close act only on a change of state, so the parent plays each sound once per
		// swing.
		FenceGate.OnOpen();
	}
	
	public void Close()
	{
		if(!isOpen)
		{
			return;
		}
	
		isOpen = false;
		FenceGate.OnClose();
	}
	
	private void OnTriggerEnter(Collider collider)
	{
		if(HandHeld.IsPickedUp() || !isVisible)
		{
			return;
		}
		
		if(collider.tag == "Player" || collider.tag == "NPC" || collider.tag == "Zombie")
		{
			BaseCharacter character = collider.GetComponent<BaseCharacter>();
			if(character.FightTeam == FightTeamType.Friend)
			{
				CharactersInTrigger.Add(character);
				
				// The plane's normal is transform.right: a character on the positive side opens
				// the gate to +90 degrees, one on the other side to -90.
				Plane p = new Plane(transform.right, transform.position);
				Open(p.GetSide(collider.transform.position));
			}
		}
	}
	
	private void OnTriggerExit(Collider collider)
	{
		if(HandHeld.IsPickedUp() || !isVisible)
		{
			return;
		}
		
		if(collider.tag == "Player" || collider.tag == "NPC" || collider.tag == "Zombie")
		{
			BaseCharacter character = collider.GetComponent<BaseCharacter>();
			if(character.FightTeam == FightTeamType.Friend)
			{
				// RemoveAll drops every entry for this character, including repeats from entering
				// twice.
				CharactersInTrigger.RemoveAll(item => (item == character));
				
				if(CharactersInTrigger.Count == 0)
				{
					Close();
				}
			}
		}
	}
}
