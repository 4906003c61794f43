/*
 * Links a tent to at most one BaseCharacter and saves that link. Writing stores the inhabitant as
 * a serializable reference; reading keeps only its id, and OnDeserializationComplete resolves it
 * through the serialize manager once loading finishes, then calls SetTent on a Minion or Professor
 * component so the link points both ways.
 */
using UnityEngine;


public class Tent : Serializable
{
	private BaseCharacter Inhabitant;
	/// <summary>
	/// -1 means no inhabitant id was read.
	/// </summary>
	private int DeserializeInhabitantId = -1;
	
	public BaseCharacter GetInhabitant()
	{
		return Inhabitant;
	}
	
	public void SetInhabitant(BaseCharacter character)
	{
		// An occupied tent keeps its inhabitant; the new one is ignored with a warning.
		if (Inhabitant != null)
		{
			Debug.LogWarning("Trying to inhabit Tent with existing Inhabitant!");
			return;
		}
		
		Inhabitant = character;
	}

	public override string GetSerializationName()
	{
		return "Tent";
	}
	
	public override int GetSerializationVersion()
	{
		return 1;
	}
	
	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		writer.Write("Inhabitant", Inhabitant);
	}
	
	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		if (version >= 1)
		{
			DeserializeInhabitantId = reader.ReadSerializable("Inhabitant");
		}
	}
	
	public override void OnDeserializationComplete()
	{
		if (DeserializeInhabitantId != -1)
		{
			SerializableAgent target = (SerializableAgent)StandardControl.GetSerializeManager().GetRegisteredObject(DeserializeInhabitantId);
			
			if (target != null)
			{
				Inhabitant = target.GetComponent<BaseCharacter>();
				
				if (Inhabitant.GetComponent<Minion>() != null)
				{
					Inhabitant.GetComponent<Minion>().SetTent(this);
				}
				
				if (Inhabitant.GetComponent<Professor>() != null)
				{
					Inhabitant.GetComponent<Professor>().SetTent(this);
				}
			}
			else
			{
				Debug.LogError("'" + name + "' was supposed to have inhabitant with id " + DeserializeInhabitantId + " but it does not exist");
			}
		}
	}
}
