/*
 * Runs a repeating grow cycle for each apple spot. Each spot has its own start and finish time,
 * and the share of that span that has passed drives the apple's life. Past 30 percent an apple
 * item is spawned and grown from small to full size while it sinks onto the spot. It is then
 * dropped to the ground with a sound and a wobble, and only then made usable. When that apple is
 * gone or moved off its ground point, a new cycle starts. Only the times are saved; apples are
 * recreated from them after a load.
 */
using UnityEngine;

public class AppleTree : Serializable
{
	public GameObject[] AppleSpots;
	public bool GrowApples = true;

	/// <summary>
	/// Per-spot cycle bounds in GameState.Time units, indexed like AppleSpots; GetProgress maps the
	/// current time between them onto 0..1.
	/// </summary>
	private float[] GrowStartTimes;
	private float[] GrowFinishTimes;
	/// <summary>
	/// The apple tied to each spot, or null. A destroyed Unity object also compares equal to null,
	/// which is how an eaten apple is noticed.
	/// </summary>
	private GameObject[] GrowingApples;
	
	private void Awake()
	{
		// All three arrays are sized from AppleSpots, so its length must be set before Awake and
		// stay fixed; the load code writes into them by index.
		GrowStartTimes = new float[AppleSpots.Length];
		GrowFinishTimes = new float[AppleSpots.Length];
		GrowingApples = new GameObject[AppleSpots.Length];
		
		for(int i=0; i<AppleSpots.Length; i++)
		{
			Helper.SetVisibilityRecursively(AppleSpots[i], false);
			GrowingApples[i] = null;
			GrowStartTimes[i] = GameState.Time;
			GrowFinishTimes[i] = GetNewFinishTime();
		}
	}
	
	private void Update ()
	{
		UpdateAppleGrowth();
	}

	private void UpdateAppleGrowth()
	{
		for(int i=0; i<AppleSpots.Length; i++)
		{
			// PAUSE if necessary
			if(!GrowApples)
			{
				// Moving both ends forward by the frame delta keeps the ratio in GetProgress
				// unchanged, freezing growth, as long as GameState.Time advances by that same
				// delta.
				GrowStartTimes[i] += GameState.deltaTime;
				GrowFinishTimes[i] += GameState.deltaTime;
			}
			
			float fallPercentage = .3f;
			float progress = GetProgress(i);
		
			if(progress > fallPercentage)
			{
				// create new apple
				if(GrowingApples[i] == null && progress != 1)
				{
					GrowNewApple(i);
				}
				
				// on complete
				if(progress == 1)
				{
					OnAppleGrowComplete(i);
				}
				// not complete -> update
				else
				{
					// Example: progress 0.65 gives scaleProgress (0.65-0.3)/0.7 = 0.5, so the
					// scale is 0.3+0.7*0.5 = 0.65 and the apple sits 0.25 above its spot.
					float scaleProgress = (progress-fallPercentage) / (1-fallPercentage);
					float minScale = 0.3f;
					GrowingApples[i].transform.localScale = Vector3.one*minScale + Vector3.one*(1-minScale)*scaleProgress;
					GrowingApples[i].transform.position = AppleSpots[i].transform.position + new Vector3(0, .5f, 0) * (1-scaleProgress);
				}		
			}
			// destruct apple
			else if(GrowingApples[i] != null)
			{
				// At or below 30 percent an existing apple is kept but shrunk to nothing; this
				// hides the apple created when a cycle restarts at progress 0.
				GrowingApples[i].transform.localScale = Vector3.zero;
			}
		}
	}

	public float GetGrowStartTime(int index)
	{
		return GrowStartTimes[index];
	}
	
	public float GetGrowFinishTime(int index)
	{
		return GrowFinishTimes[index];
	}
	
	public float GetProgress(int index)
	{
		// Clamp01 makes this exactly 1 at and after the finish time, which the == 1 checks in
		// UpdateAppleGrowth rely on.
		return Mathf.Clamp01((GameState.Time-GrowStartTimes[index]) / (GrowFinishTimes[index]-GrowStartTimes[index])); 
	}
	
	public void SetAppleGrowth(int index, float finishTime, float startTime=-1)
	{
		if(GrowingApples.Length <= index)
		{
			return;
		}

		// -1 means "start now", so it cannot be passed as a real start time.
		if(startTime == -1)
		{
			startTime = GameState.Time;
		}
	
		GrowStartTimes[index] = startTime;
		GrowFinishTimes[index] = finishTime;
	}

	private void OnAppleGrowComplete(int i)
	{
		// app was eaten
		if(GrowingApples[i] == null)
		{
			// The restarted cycle is at progress 0, so the next update shrinks this new apple to
			// zero until it passes 30 percent.
			GrowNewApple(i);
			
			GrowStartTimes[i] = GameState.Time;
			GrowFinishTimes[i] = GetNewFinishTime();
			
			return;
		}
	
		// ready -> reset scale
		if(GrowingApples[i].transform.localScale != Vector3.one)
		{
			// Snapping to full size on the spot makes the equality test below succeed, which
			// starts the fall.
			GrowingApples[i].transform.localScale = Vector3.one;
			GrowingApples[i].transform.position = AppleSpots[i].transform.position;
		}
	
		// move towards ground
		Vector3 groundPos = new Vector3(AppleSpots[i].transform.position.x, 0, AppleSpots[i].transform.position.z);
		if(GrowingApples[i].transform.position == AppleSpots[i].transform.position)
		{
			// play sound
			Control.GetAudio().GetOneShotManager().PlayFall(groundPos, 0.4f);
			
			// use child to wobble
			{
				// The root jumps to the ground point while the child is lifted by the old height,
				// so the apple does not visibly move. iTween then moves the child by -y along z
				// and calls OnAppleFallComplete with the spot index.
				float y = GrowingApples[i].transform.position.y;
				GrowingApples[i].transform.position = groundPos;
				GrowingApples[i].transform.GetChild(0).localPosition = new Vector3(0, y, 0);
				iTween.MoveBy(GrowingApples[i].transform.GetChild(0).gameObject, iTween.Hash("z", -y, 
					"easeType", iTween.EaseType.linear, "loopType", iTween.LoopType.none, "oncomplete", "OnAppleFallComplete", "oncompletetarget", gameObject, "oncompleteparams", i));				
			}
		}
		else if(GrowingApples[i].transform.position != groundPos)
		{
			// The apple is on neither the spot nor its ground point, so it counts as taken. The
			// tree drops its reference without destroying it and starts a new cycle. An apple
			// lying on its ground point matches neither branch and waits there.
			GrowNewApple(i);
			
			GrowStartTimes[i] = GameState.Time;
			GrowFinishTimes[i] = GetNewFinishTime();
		}
	} 

	private void GrowNewApple(int index)
	{
		GrowingApples[index] = Control.GetItemManager().CreateItem(ItemType.Apple, AppleSpots[index].transform.position);
		// While growing, the apple cannot be highlighted, carried or saved; OnAppleFallComplete
		// re-enables these components after it lands.
		GrowingApples[index].GetComponent<MouseOverHighlight>().enabled = false;
		GrowingApples[index].GetComponent<HandHeldObject>().enabled = false;
		GrowingApples[index].GetComponent<SerializableAgent>().enabled = false;
		iTween.Init(GrowingApples[index]);
	}

	private float GetNewFinishTime()
	{
		// Cycle length in seconds: with 10 minutes per cycle this is 600, so the finish falls 420
		// to 660 seconds from now.
		float timeForCycle = 60f * Control.GetDaycycle().MinutesPerCycle;
		return GameState.Time + Random.Range(timeForCycle*0.7f, timeForCycle*1.1f);
	}

	private void OnAppleFallComplete(int i)
	{
		GrowingApples[i].GetComponent<MouseOverHighlight>().enabled = true;
		GrowingApples[i].GetComponent<HandHeldObject>().enabled = true;
		GrowingApples[i].GetComponent<SerializableAgent>().enabled = true;
	}
	
	public override string GetSerializationName ()
	{
		return "AppleTree";
	}

	public override int GetSerializationVersion ()
	{
		return 1;
	}

	protected override void OnSerialize (SerializerBaseWriter writer)
	{
		writer.Write("GrowApples", GrowApples);
	
		// All start times come first, then all finish times, under one GrowTimes element;
		// OnDeserialize counts the two kinds separately.
		writer.WriteStartElement("GrowTimes");
		for(int i=0; i<AppleSpots.Length; i++)
		{
			writer.Write("GrowStartTime", GrowStartTimes[i]);
		}
		for(int i=0; i<AppleSpots.Length; i++)
		{
			writer.Write("GrowFinishTime", GrowFinishTimes[i]);
		}
		writer.WriteEndElement();
	}

	protected override void OnPreDeserialize ()
	{
		for(int i=0; i<AppleSpots.Length; i++)
		{
			// Removing the current apples before a load lets UpdateAppleGrowth recreate them from
			// the loaded times.
			if(GrowingApples[i] != null)
			{
				Destroy(GrowingApples[i]);
				GrowingApples[i] = null;
			}
		}
	}

	protected override void OnDeserialize (SerializerBaseReader reader, int id, int version)
	{
		if(version >= 1)
		{
			GrowApples = reader.ReadBool("GrowApples");
	
			int startIndex = 0;
			int finishIndex = 0;
			
			// Reads the underlying XML node by node instead of using typed calls, stopping at the
			// closing GrowTimes tag; reader must be a SerializerXmlReader.
			while((reader as SerializerXmlReader).GetReader().Read())
			{
				if((reader as SerializerXmlReader).GetReader().Name == "GrowTimes" && (reader as SerializerXmlReader).GetReader().NodeType == System.Xml.XmlNodeType.EndElement)
				{
					break;
				}
				
				// On an opening GrowStartTime tag, one more Read moves to its text node, which is
				// parsed into the next start slot in saved order.
				if((reader as SerializerXmlReader).GetReader().Name == "GrowStartTime" && (reader as SerializerXmlReader).GetReader().NodeType == System.Xml.XmlNodeType.Element)
				{
					(reader as SerializerXmlReader).GetReader().Read();
					
					GrowStartTimes[startIndex] = System.Convert.ToSingle((reader as SerializerXmlReader).GetReader().Value);
					startIndex++;
				}
				if((reader as SerializerXmlReader).GetReader().Name == "GrowFinishTime" && (reader as SerializerXmlReader).GetReader().NodeType == System.Xml.XmlNodeType.Element)
				{
					(reader as SerializerXmlReader).GetReader().Read();
					
					GrowFinishTimes[finishIndex] = System.Convert.ToSingle((reader as SerializerXmlReader).GetReader().Value);
					finishIndex++;
				}
			}
		}
	}
	
	public override bool IsMainSerializable ()
	{
		return true;
	}
}
