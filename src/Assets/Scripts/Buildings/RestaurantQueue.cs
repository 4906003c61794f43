/*
 * Manages a restaurant's customers in two lists, one for the waiting line and one for customers
 * sent to a chair, plus a pool of free chairs. Customers join through Enqueue. OnAccepted moves
 * one to a random reachable chair, and OnDeclined sends one away. Every frame, Update walks
 * waiting customers toward their slots and checks patience in both lists: an exclamation appears
 * at half patience, and the customer is sent home when patience runs out. Saving stores each
 * entrant's id, start time and anger flag, plus the free chair ids. OnPreDeserialize,
 * OnDeserialize and OnDeserializationComplete rebuild the lists in that order and then resolve the
 * ids to live objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using System.Xml;

public class RestaurantQueueEntrant
{
	/// <summary>
	/// Saved object id of the customer, kept only until OnDeserializationComplete resolves it.
	/// Enqueue and DeserializeNpcsInQueue set it to -1, which lets Update drop the entry once its
	/// Npc is gone.
	/// </summary>
	public int DeserializedId;
	public BaseNpc Npc;
	/// <summary>
	/// GameState.Time when the entrant joined its list; patience is measured from here.
	/// </summary>
	public float StartTime;
	/// <summary>
	/// Set once the half-patience exclamation has been shown, so it pops up only once per entrant.
	/// </summary>
	public bool WasAngry;
}

public class RestaurantQueue : Serializable
{
	/// <summary>
	/// Waiting line in order; index 0 is the front and maps to a fixed spot through
	/// GetQueuePosition.
	/// </summary>
	private List<RestaurantQueueEntrant> Queue = new List<RestaurantQueueEntrant>();
	private List<RestaurantQueueEntrant> SittingQueue = new List<RestaurantQueueEntrant>();
	
	public List<Chair> Chairs = new List<Chair>();
	/// <summary>
	/// Chairs not currently taken; SendToTable removes one, and AddAvailableChair or a load puts
	/// them back.
	/// </summary>
	private List<Chair> AvailableChairs = new List<Chair>();
	
	/// <summary>
	/// Chair ids read from the save, held until OnDeserializationComplete matches them against
	/// Chairs.
	/// </summary>
	private List<int> DeserializedAvailableChairsIds = new List<int>();
	
	void Start()
	{
		foreach (Chair chair in Chairs)
		{
			AvailableChairs.Add(chair);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Entrants may still carry unresolved ids while loading, so nothing is touched until
		// deserialization ends.
		if (GameState.IsDeserializing)
		{
			return;
		}
		
		// if nobody is in the Queue,
		// no update required
		if (Queue.Count == 0 && SittingQueue.Count == 0)
		{
			return;
		}
	
		for (int i = 0; i < Queue.Count; i++)
		{
			if (Queue[i].Npc == null)
			{
				// Only entries no longer waiting on the deserializer are removed; i-- keeps the
				// loop from skipping the entry that shifts into this slot.
				if (Queue[i].DeserializedId == -1)
				{
					Queue.RemoveAt(i);
					i--;
				}
				continue;
			}
			
			// handle movement
			// only if the character is at the wrong position
			if (Queue[i].Npc.transform.position != GetQueuePosition(i) && Queue[i].Npc.GetTaskQueue().IsEmpty())
			{
				// and if this is the first in the line
				// or the character in front of him is not too close
				if (i == 0 || Vector3.Distance(Queue[i].Npc.transform.position, Queue[i - 1].Npc.transform.position) > 1)
				{
					// A customer moves only when idle and off their slot. The one in front must
					// also be more than 1 unit away, so the line closes up without bunching.
					CM.Start(AdvanceCharacterInQueue(Queue[i].Npc));
				}
			}
			
			// handle behavior
			HandleQueueBehaviour(Queue[i], Queue[i].Npc.PatienceEnqueued, false);
		}
		
		for (int i = 0; i < SittingQueue.Count; i++)
		{	
			if (SittingQueue[i].Npc == null)
			{
				if (SittingQueue[i].DeserializedId == -1)
				{
					SittingQueue.RemoveAt(i);
					i--;
				}
				continue;
			}
			
			// handle behavior
			HandleQueueBehaviour(SittingQueue[i], SittingQueue[i].Npc.PatienceSitting, true);
		}
	}
	
	private void HandleQueueBehaviour(RestaurantQueueEntrant entrant, float patience, bool inSittingQueue)
	{
		// Customers already accepted, leaving or in any other state are left alone here.
		if (entrant.Npc.State != BaseNpc.CustomerState.Enqueued && entrant.Npc.State != BaseNpc.CustomerState.Sitting)
		{
			return;
		}
		
		// Example: StartTime 100 and patience 20 give an exclamation after time 110 and a
		// departure after 120.
		if (GameState.Time > entrant.StartTime + patience / 2 && !entrant.WasAngry)
		{
			// he will look at this pop up and should get angry
			Control.GetSpeechPopup().Show(SpeechPopupType.SpeechSmall, SpeechPopupImages.ExclamationSmall, entrant.Npc.gameObject);
			
			entrant.WasAngry = true;
		}
		
		// he ran out of patience
		if (GameState.Time > entrant.StartTime + patience)
		{
			BaseNpc character = Dequeue(entrant.Npc, inSittingQueue);
			
			if (character != null)
			{
				// A seated customer has already left the line, so the sideways step out of it is
				// added only for waiting customers.
				SendHome(character, !inSittingQueue);
				
				// this method will remove it aswell
				if (inSittingQueue)
				{
					// Finds the chair whose x and z exactly match the customer's position, so that
					// chair can be freed.
					Chair chair = Chairs.Find(delegate(Chair candidate) {
						return candidate.transform.position.x == character.transform.position.x && candidate.transform.position.z == character.transform.position.z;
					});
					
					AddAvailableChair(chair);
				}
			}
		}
	}
	
	public void AddAvailableChair(Chair chair)
	{
		// Ignores null, and ignores duplicates so a chair is never listed twice.
		if (chair == null || AvailableChairs.Contains(chair))
		{
			return;
		}
		
		AvailableChairs.Add(chair);
	}
	
	// removes it from the internal list,
	// removes the item from all task queues
	// sets the state to not enqueued / sitting in queue anymore
	// and returns his object so you can do what you want with him
	private BaseNpc Dequeue(BaseNpc npc, bool inSittingQueue = false)
	{
		int index = -1;
		
		if (inSittingQueue)
		{
			index = SittingQueue.FindIndex(delegate(RestaurantQueueEntrant entrant) {
				return entrant.Npc == npc;
			});
		}
		else
		{
			index = Queue.FindIndex(delegate(RestaurantQueueEntrant entrant) {
				return entrant.Npc == npc;
			});
		}
		
		// A customer not found gives index -1, which the overload turns into null.
		return Dequeue(index, inSittingQueue);
	}
	
	// same as above, but with index in queue id
	// returns null if the index is not in the queue or smaller than 0
	private BaseNpc Dequeue(int index, bool inSittingQueue = false)
	{
		if (index < 0)
		{
			return null;
		}
		
		if (!inSittingQueue && index >= Queue.Count)
		{
			return null;
		}
		
		if (inSittingQueue && index >= SittingQueue.Count)
		{
			return null;
		}
		
		BaseNpc result = null;
		
		if (inSittingQueue)
		{
			result = SittingQueue[index].Npc;
			SittingQueue.RemoveAt(index);
		}
		else
		{
			result = Queue[index].Npc;
			Queue.RemoveAt(index);
		}
		
		return result;
	}

	public void SendHome(BaseNpc character, bool addQueueOffsetGoto, float waitDelay = 0)
	{
		// Eating or seated customers are removed from the seated list first. Removal looks up the
		// customer by reference, so it does nothing if they are absent.
		if (character.State == BaseNpc.CustomerState.Eating || character.State == BaseNpc.CustomerState.Sitting)
		{
			Dequeue(character, true);
		}
		
		
		character.OnLeaving();
		character.State = BaseNpc.CustomerState.Leaving;
		
		// add the "left the queue" task if he wasn't sitting down already
		if (addQueueOffsetGoto)
		{
			character.AddTask(new GotoTask(character.transform.position + new Vector3(-1, 0, -1), character), false, false);
		}
		
		if (waitDelay > 0)
		{
			character.AddTask(new WaitTask(waitDelay, character), false, false);
		}
		
		// Fixed series of waypoints walked in order after any step aside or wait, ending with the
		// character destroying itself.
		character.AddTask(new GotoTask(new Vector3(53, 0, 41), character), false, false);
		character.AddTask(new GotoTask(new Vector3(61, 0, 42), character), false, false);
		character.AddTask(new GotoTask(new Vector3(70, 0, 52), character), false, false);
		character.AddTask(new GotoTask(new Vector3(76, 0, 64), character), false, false);
		
		character.AddTask(new DestroySelfTask(character), false, false);
	}
	
	public Chair GetRandomChair(BaseCharacter character)
	{
		List<Chair> availableAndReachableChairs = new List<Chair>();
		
		foreach (Chair chair in AvailableChairs)
		{
			if (chair.enabled && DoesPathToChairExist(character, chair))
			{
				availableAndReachableChairs.Add(chair);
			}
		}
		
		// Picks uniformly among chairs that are enabled, free, and reachable by A* from the
		// character's current position.
		return availableAndReachableChairs[UnityEngine.Random.Range(0, availableAndReachableChairs.Count)];
	}
	
	public void SendToTable(BaseNpc character)
	{
		RestaurantQueueEntrant entrant = new RestaurantQueueEntrant();
		entrant.Npc = character;
		entrant.StartTime = GameState.Time;
		
		SittingQueue.Add(entrant);
		
		// The chair is taken out of the free pool before the customer walks, so no one else is
		// given the same chair.
		Chair chair = GetRandomChair(character);
		
		AvailableChairs.Remove(chair);
		
		character.OnSittingDown(chair);
		
		// Earlier tasks are cleared so the customer goes straight to the chair.
		character.ClearTaskQueue();
		character.AddTask(new SitTask(chair, character), false, false);
	}
	
	private IEnumerable AdvanceCharacterInQueue(BaseNpc character)
	{
		if (character == null)
		{
			yield break;
		}
		
		// A short random delay keeps customers from all stepping forward on the same frame.
		yield return new CM.WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.4f));
		
		// just run him to his queue position

		int index = Queue.FindIndex(delegate(RestaurantQueueEntrant queueCharacter) {
			return queueCharacter.Npc == character;
		});
		
		if (character.State == BaseNpc.CustomerState.Enqueued)
		{
			character.AddTask(new GotoTask(GetQueuePosition(index), character), false, false);
		}
	}
	
	private Vector3 GetQueuePosition(int queueIndex)
	{
		// x, y fest
		// z = 48 - x
		
		return new Vector3(54, 0, 48 - queueIndex);
	}
	
	public Vector3 Enqueue(BaseNpc character)
	{
		character.State = BaseNpc.CustomerState.Enqueued;
		
		RestaurantQueueEntrant entrant = new RestaurantQueueEntrant();
		entrant.Npc = character;
		entrant.StartTime = GameState.Time;
		
		// no deserializer
		entrant.DeserializedId = -1;
		
		Queue.Add(entrant);
		
		// first customer
		if (Queue.Count == 1)
		{
			return GetQueuePosition(0);
		}
		else
		{
			// otherwhise place after last customer
			
			// actually we want to run to the next full block in z axis
			// this will produce a much better looking "fall into line" behavior
			Vector3 newPosition = Queue[Queue.Count - 2].Npc.transform.position;
			newPosition.z = Mathf.Ceil(newPosition.z - 1);
			
			return newPosition;
		}
	}
	
	public bool HasAvailableChairs()
	{
		if (AvailableChairs.Count == 0)
		{
			return false;
		}
		
		foreach (Chair chair in AvailableChairs)
		{
			if (chair.enabled)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool DoesPathToAvailableChairExist(BaseCharacter character)
	{
        foreach (Chair chair in AvailableChairs)
        {
            if (DoesPathToChairExist(character, chair))
            {
                return true;
            }
        }

        return false;
	}

    public bool DoesPathToChairExist(BaseCharacter character, Chair chair)
    {
        return AStar.PathExists(character.transform.position, chair.transform.position);
    }
	
	public bool IsFull()
	{
		// The line counts as full at 6 waiting customers; seated ones are not counted.
		return Queue.Count >= 6;
	}
	
	public int GetLength()
	{
		return Queue.Count;
	}
	
	public List<RestaurantQueueEntrant> GetQueue()
	{
		return Queue;
	}
	
	public List<RestaurantQueueEntrant> GetSittingQueue()
	{
		return SittingQueue;
	}

	public void OnAccepted(BaseNpc npc)
	{
		int index = Queue.FindIndex(delegate(RestaurantQueueEntrant entrant) {
			return entrant.Npc == npc;
		});
		
		if (index != -1)
		{
			BaseNpc dequeuedCharacter = Dequeue(index);
			
			SendToTable(dequeuedCharacter);
		}
	}
	
	public void OnDeclined(BaseNpc npc)
	{
		int index = Queue.FindIndex(delegate(RestaurantQueueEntrant entrant) {
			return entrant.Npc == npc;
		});
		
		if (index != -1)
		{
			BaseNpc dequeuedCharacter = Dequeue(index);
			// The 0.3 s wait is queued before SendHome adds its walk, so the customer pauses
			// before stepping out of line.
			dequeuedCharacter.AddTask(new WaitTask(0.3f, dequeuedCharacter), false, false);
			
			SendHome(dequeuedCharacter, true);
		}
	}
	
	private void ClearQueues()
	{
		Queue.Clear();
		SittingQueue.Clear();
	}
	
	public override bool IsMainSerializable()
	{
		return true;
	}
	
	protected override void OnPreDeserialize()
	{
		// Lists are emptied before loading so saved entrants are not added to the current ones.
		ClearQueues();
		DeserializedAvailableChairsIds.Clear();
	}
	
	public override string GetSerializationName()
	{
		return "Restaurant";
	}
	
	public override int GetSerializationVersion()
	{
		return 1;
	}
	
	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		WriteQueue(writer, "Queue", ref Queue);
		WriteQueue(writer, "SittingQueue", ref SittingQueue);
		
		WriteAvailableChairs(writer);
	}
	
	private void WriteQueue(SerializerBaseWriter writer, string name, ref List<RestaurantQueueEntrant> queue)
	{
		writer.WriteStartElement(name);
		
		foreach (RestaurantQueueEntrant entrant in queue)
		{
			// Entrants whose customer is gone are skipped, so only live customers are saved.
			if (entrant.Npc != null)
			{
				writer.WriteStartElement("Entrant");
				
				writer.Write("Id", entrant.Npc.GetId());
				writer.Write("StartTime", entrant.StartTime);
				writer.Write("WasAngry", entrant.WasAngry);
				
				writer.WriteEndElement();
			}
		}
		
		writer.WriteEndElement();
	}
	
	private void WriteAvailableChairs(SerializerBaseWriter writer)
	{
		writer.WriteStartElement("AvailableChairs");
		
		foreach (Chair chair in AvailableChairs)
		{
			writer.Write("Chair", chair);
		}
		
		writer.WriteEndElement();
	}
	
	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		ReadQueue(reader, "Queue", ref Queue);
		ReadQueue(reader, "SittingQueue", ref SittingQueue);
		
		ReadAvailableChairs(reader);
	}
	
	private void ReadQueue(SerializerBaseReader reader, string name, ref List<RestaurantQueueEntrant> queue)
	{
		// Without this element the list stays empty, as cleared by OnPreDeserialize.
		if (!reader.ReadToFollowing(name)) { return; }
		
		if (((SerializerXmlReader)reader).GetReader().IsEmptyElement)
		{
			// <queue x="" />
			((SerializerXmlReader)reader).GetReader().Read();
		}
		else
		{
			// Reads node by node until this list's closing tag, adding an entrant for each Entrant
			// element. Fields are read as Id, StartTime and WasAngry, the same order WriteQueue
			// uses.
			do
			{	
				if (((SerializerXmlReader)reader).GetReader().Name == name && ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.EndElement)
				{
					break;
				}
				
				if (((SerializerXmlReader)reader).GetReader().Name == "Entrant" && ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.Element)
				{
					int id = reader.ReadInt("Id");
					
					RestaurantQueueEntrant entrant = new RestaurantQueueEntrant();
					
					entrant.DeserializedId = id;
					entrant.StartTime = reader.ReadFloat("StartTime");
					entrant.WasAngry = reader.ReadBool("WasAngry");
					
					queue.Add(entrant);
				}
			} while (((SerializerXmlReader)reader).GetReader().Read());
		}
	}
	
	private void ReadAvailableChairs(SerializerBaseReader reader)
	{
		if (!reader.ReadToFollowing("AvailableChairs")) { return; }
		
		if (((SerializerXmlReader)reader).GetReader().IsEmptyElement)
		{
			// <queue x="" />
			((SerializerXmlReader)reader).GetReader().Read();
			return;
		}
		
		// Each Chair element is followed by a text node; the extra Read moves onto it so its value
		// can be parsed as the chair id.
		while (((SerializerXmlReader)reader).GetReader().Read())
		{	
			if (((SerializerXmlReader)reader).GetReader().Name == "AvailableChairs" && ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.EndElement)
			{
				break;
			}
			
			if (((SerializerXmlReader)reader).GetReader().Name == "Chair" && ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.Element)
			{	
				((SerializerXmlReader)reader).GetReader().Read();
				
				DeserializedAvailableChairsIds.Add(Convert.ToInt32(((SerializerXmlReader)reader).GetReader().Value));
			}
		}
	}
	
	public override void OnDeserializationComplete()
	{
		DeserializeNpcsInQueue(ref Queue);
		DeserializeNpcsInQueue(ref SittingQueue);
		
		// same for chairs
		AvailableChairs.Clear();
		
		foreach (Chair chair in Chairs)
		{
			if (DeserializedAvailableChairsIds.Contains(chair.GetComponent<SerializableBase>().GetId()))
			{
				AvailableChairs.Add(chair);
			}
		}
	}
	
	private void DeserializeNpcsInQueue(ref List<RestaurantQueueEntrant> queue)
	{
		foreach (RestaurantQueueEntrant entrant in queue)
		{
			// Looks up the live object registered under the saved id and takes its BaseNpc
			// component.
			SerializableBase serializable = StandardControl.GetSerializeManager().GetRegisteredObject(entrant.DeserializedId);
			
			if (serializable != null)
			{
				entrant.Npc = serializable.GetComponent<BaseNpc>();
			}
			
			// found or not, it waits for the deserializer no more: Update drops it once its customer is gone
			entrant.DeserializedId = -1;
		}
	}
	
	void OnDrawGizmos()
	{
		// draw available queue chairs
		
		foreach (Chair chair in AvailableChairs)
		{
			if (chair.enabled)
			{
				// In the editor, each enabled free chair gets a half-transparent blue cube drawn 1
				// unit above it.
				Gizmos.color = new Color(0, 0, 1, 0.5f);
				Gizmos.DrawCube(chair.transform.position + Vector3.up, Vector3.one * 0.5f);
			}
		}
	}
}
