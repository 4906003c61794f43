/*
 * Tracks a served plate at a restaurant chair, linked to its chair and possibly to a paired plate.
 * Pickup is blocked while an NPC holds the chair. While IsDecaying is set and more than 240
 * seconds of game time have passed since cooking, the plate decays once. It then turns DecayColor,
 * spawns particles, becomes pickable and is retagged EmptyDish. Picking up a used dish or glass
 * returns the chair to the RestaurantQueue only when no paired plate remains. The chair and paired
 * plate are saved as references and resolved by id after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Plate : Serializable
{
	public bool IsDecaying;

	public Color DecayColor;

	private Chair Chair;

	private Plate OtherPlate;

	private int DeserializationChairId;

	private int DeserializationOtherPlateId;

	private bool IsEatingFinished;

	private bool isDecayed;

	private float TimePlateWasCooked;

	public Plate() : base()
	{
	}

	private void Update()
	{
		// Decay is not checked while a save is loading.
		if (GameState.IsDeserializing)
		{
			return;
		}
		// isDecayed makes OnDecayed run only once.
		if (this.IsDecaying && !this.isDecayed && GameState.Time - this.TimePlateWasCooked > 240f)
		{
			this.isDecayed = true;
			this.OnDecayed();
		}
	}

	public bool IsDecayed()
	{
		return this.isDecayed;
	}

	/// <summary>
	/// A null chair is ignored. Otherwise pickup is disabled until CheckChairRoutine finds no NPC
	/// on the chair.
	/// </summary>
	public void SetChair(Chair chair)
	{
		if (chair == null)
		{
			return;
		}
		this.Chair = chair;
		base.GetComponent<HandHeldObject>().SetCanBePickedUp(false);
		base.StartCoroutine(this.CheckChairRoutine());
	}

	private IEnumerator CheckChairRoutine()
	{
		// The routine waits at least one frame and until loading ends, so every NPC present
		// afterwards is included in the search.
		yield return null;
		while (GameState.IsDeserializing)
		{
			yield return null;
		}
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");
		bool hasFoundNpcOnChair = false;
		foreach (GameObject npcObject in npcs)
		{
			BaseNpc npc = npcObject.GetComponent<BaseNpc>();
			if (npc != null && npc.GetRestaurantChair() == this.Chair)
			{
				hasFoundNpcOnChair = true;
				break;
			}
		}
		// If an NPC uses the chair, pickup stays off until OnFinishedEating or OnDecayed turns it
		// on.
		if (!hasFoundNpcOnChair)
		{
			base.GetComponent<HandHeldObject>().SetCanBePickedUp(true);
		}
	}

	public void SetOtherPlate(Plate plate)
	{
		this.OtherPlate = plate;
	}

	public Chair GetChair()
	{
		return this.Chair;
	}

	private void SetDishToDecayColor()
	{
		foreach (Transform child in base.transform)
		{
			// The child named PlateWithCorn keeps its own colors.
			if (child.name == "PlateWithCorn")
			{
				continue;
			}
			Helper.SetMaterialColorRecursively(child, this.DecayColor);
		}
	}

	private void AddDecayParticles()
	{
		DebugUtil.Log(DebugType.Instantiate);
		GameObject particles = (GameObject)UnityEngine.Object.Instantiate(Control.GetEffectsManager().DecayFx);
		particles.transform.parent = base.transform;
		particles.transform.localPosition = Vector3.zero;
	}

	private void EnableCanBePickedUp()
	{
		base.GetComponent<HandHeldObject>().SetCanBePickedUp(true);
	}

	private void OnDecayed()
	{
		this.SetDishToDecayColor();
		this.AddDecayParticles();
		this.EnableCanBePickedUp();
		base.tag = "EmptyDish";
	}

	public void OnOtherPlatePickedUp()
	{
		this.OtherPlate = null;
	}

	public void OnWasCooked()
	{
		this.TimePlateWasCooked = GameState.Time;
	}

	private void OnPickedUp(BaseCharacter owner)
	{
		// A decayed plate lets go of its chair without returning it to the queue.
		if (this.isDecayed)
		{
			this.Chair = null;
			return;
		}
		// With a pair, the first plate picked up only clears the link on the other plate. The
		// second plate then finds no partner and releases the chair.
		if (this.OtherPlate == null)
		{
			ItemType itemType = base.GetComponent<HandHeldObject>().ItemType;
			if (itemType == ItemType.UsedDish || itemType == ItemType.UsedGlass)
			{
				if (this.Chair != null)
				{
					GameObject.Find("Restaurant").GetComponent<RestaurantQueue>().AddAvailableChair(this.Chair);
					this.Chair = null;
				}
			}
		}
		else
		{
			this.OtherPlate.OnOtherPlatePickedUp();
		}
	}

	public void OnStartedEating()
	{
		// Eating stops further decay unless the plate has already decayed.
		if (!this.isDecayed)
		{
			this.IsDecaying = false;
		}
	}

	public void OnFinishedEating()
	{
		base.GetComponent<HandHeldObject>().SetCanBePickedUp(true);
		this.IsEatingFinished = true;
	}

	private void OnDrawGizmos()
	{
		if (this.Chair != null)
		{
			Gizmos.color = new Color(1f, 0.6f, 0f, 0.8f);
			Gizmos.DrawCube(this.Chair.transform.position + Vector3.up * 2f, new Vector3(0.5f, 4f, 0.5f));
		}
	}

	public override string GetSerializationName()
	{
		return "Plate";
	}

	public override int GetSerializationVersion()
	{
		return 2;
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		writer.Write("TimePlateWasCooked", this.TimePlateWasCooked);
		writer.Write("Chair", this.Chair);
		writer.Write("OtherPlate", this.OtherPlate);
		writer.Write("IsEatingFinished", this.IsEatingFinished);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		// Version 2 added the cook time. Older saves restart the decay clock at load time.
		if (version >= 2)
		{
			this.TimePlateWasCooked = reader.ReadFloat("TimePlateWasCooked");
		}
		else
		{
			this.TimePlateWasCooked = GameState.Time;
		}
		if (version >= 1)
		{
			this.DeserializationChairId = reader.ReadSerializable("Chair");
			this.DeserializationOtherPlateId = reader.ReadSerializable("OtherPlate");
			this.IsEatingFinished = reader.ReadBool("IsEatingFinished");
		}
	}

	public override void OnDeserializationComplete()
	{
		// References are resolved only once every object is registered. Ids that resolve to
		// nothing leave the fields unchanged.
		SerializableBase registeredObject = StandardControl.GetSerializeManager().GetRegisteredObject(this.DeserializationChairId);
		if (registeredObject != null)
		{
			this.SetChair(registeredObject.GetComponent<Chair>());
		}
		SerializableBase otherPlateObject = StandardControl.GetSerializeManager().GetRegisteredObject(this.DeserializationOtherPlateId);
		if (otherPlateObject != null)
		{
			this.SetOtherPlate(otherPlateObject.GetComponent<Plate>());
		}
		// Replays OnFinishedEating so a loaded finished plate can be picked up again.
		if (this.IsEatingFinished)
		{
			this.OnFinishedEating();
		}
	}
}
