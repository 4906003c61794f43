/*
 * Sets up story chapters: it keeps the shared characters, shows or hides scenery, spawns more
 * minions and the professor as dishes pile up, and provides two coroutines that wait for the
 * player to dismiss speech text. Saving writes each character under a fixed key. Loading then runs
 * in two steps: OnDeserialize only stores the numeric ids, and OnDeserializationComplete later
 * turns them back into components and re-dresses the Mentor. A chapter that takes over from
 * another calls TransferOldChapter to adopt that chapter's character references.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BaseStoryChapter : BaseStoryCharacters
{
	public abstract int GetChapterNumber();

	

	/// <summary>
	/// Ids read during loading, kept until OnDeserializationComplete resolves them; -1 means
	/// nothing was read, so the matching field is left as it is.
	/// </summary>
	private int DeserializedMerchantId = -1;
	private int DeserializedMentorId = -1;
	private int DeserializedCraftsmanId = -1;
	private int DeserializedMinionBikerId = -1;
	private int DeserializedMinionMotherId = -1;
	private int DeserializedMinionChildId = -1;
	private int DeserializedMinionStarId = -1;
	private int DeserializedResearcherId = -1;



	protected BaseStoryChapter()
	{
	}

	protected void Update()
	{
		// Every chapter component gets Update, but only the storyteller's current chapter handles
		// dev keys.
		if ( Control.GetStoryteller().CurrentChapter != this )
		{
			return;
		}
		
		UpdateDevKeys();
	}


	protected void TransferOldChapter( BaseStoryChapter oldChapter )
	{
		Merchant				= oldChapter.GetMerchant();
		Mentor					= oldChapter.GetMentor();
		Craftsman				= oldChapter.GetCraftsman();
		MinionBiker				= oldChapter.GetMinionBiker();
		MinionMother			= oldChapter.GetMinionMother();
		MinionChild				= oldChapter.GetMinionChild();
		MinionStar				= oldChapter.GetMinionStar();
		Researcher				= oldChapter.GetResearcher();
	}



	protected void SetIntroTreesVisibility( bool visible )
	{
		Helper.SetVisibilityRecursively( GameObject.Find( "IntroTrees" ), visible );
	}

	protected void SetObstacleVisibility( string tag, bool visible )
	{
		GameObject[] trees = GameObject.FindGameObjectsWithTag( tag );
		// Each object with the tag must have an EnvironmentObstacle component; visible restores it
		// with argument 1, otherwise it is destroyed.
		foreach ( GameObject tree in trees )
		{
			if ( visible )
				tree.GetComponent<EnvironmentObstacle>().Restore( 1 );
			else
				tree.GetComponent<EnvironmentObstacle>().Destroy();
		}
	}

	public override void OnDishCooked( ItemType type )
	{
		// Spawns form a chain: each step needs enough accepted dishes and the previous minion to
		// have a home tent, and the null check keeps each one from spawning twice. Example: at 75
		// dishes with a housed biker and no mother, only the mother spawns, because the star check
		// needs the mother's home tent.
		if ( GameState.DishesAccepted >= 30 && MinionMother == null && MinionBiker != null && MinionBiker.GetComponent<Minion>().GetHomeTent() != null )
		{
			MinionMother = Control.GetStoryteller().SpawnMinion( "WoodNorthEast" );
		}
		if ( GameState.DishesAccepted >= 70 && MinionStar == null && MinionMother != null && MinionMother.GetComponent<Minion>().GetHomeTent() != null )
		{
			MinionStar = Control.GetStoryteller().SpawnMinion( "WoodNorthEast" );
		}
		if ( GameState.DishesAccepted >= 87 && Researcher == null && MinionStar != null && MinionStar.GetComponent<Minion>().GetHomeTent() != null )
		{
			Researcher = Control.GetStoryteller().SpawnProfessor( "WoodNorthEast" );
		}
	}

	public override void OnDig( Vector3 position )
	{
		HandleGoldenShovelDig( position );

	}

	public override int GetSerializationVersion()
	{
		// Must stay in step with the version >= 1 check in OnDeserialize.
		return 1;
	}

	public override void OnSerialize( SerializerBaseWriter writer )
	{
		base.OnSerialize(writer);

		writer.Write("Merchant", Merchant);
		writer.Write("Mentor", Mentor);
		writer.Write("Craftsman", Craftsman);
		writer.Write("MinionBiker", MinionBiker);
		writer.Write("MinionMother", MinionMother);
		writer.Write("MinionChild", MinionChild);
		writer.Write("MinionStar", MinionStar);
		writer.Write("Researcher", Researcher);
	}

	protected override void OnDeserialize( SerializerBaseReader reader, int version )
	{
		base.OnDeserialize(reader, version);

		// Saves older than version 1 leave every id at -1, so OnDeserializationComplete changes no
		// character.
		if ( version >= 1 )
		{
			DeserializedMerchantId			= reader.ReadSerializable("Merchant");
			DeserializedMentorId			= reader.ReadSerializable("Mentor");
			DeserializedCraftsmanId			= reader.ReadSerializable("Craftsman");
			DeserializedMinionBikerId		= reader.ReadSerializable("MinionBiker");
			DeserializedMinionMotherId		= reader.ReadSerializable("MinionMother");
			DeserializedMinionChildId		= reader.ReadSerializable("MinionChild");
			DeserializedMinionStarId		= reader.ReadSerializable("MinionStar");
			DeserializedResearcherId		= reader.ReadSerializable("Researcher");
		}
	}

	public override void OnDeserializationComplete()
	{
		// Runs after loading finishes, when the serialize manager can look up every registered id.
		DeserializeNpc( DeserializedMerchantId,		ref Merchant );
		DeserializeNpc( DeserializedMentorId,		ref Mentor );
		DeserializeNpc( DeserializedCraftsmanId,	ref Craftsman );
		DeserializeNpc( DeserializedMinionBikerId,	ref MinionBiker );
		DeserializeNpc( DeserializedMinionMotherId, ref MinionMother );
		DeserializeNpc( DeserializedMinionChildId,	ref MinionChild );
		DeserializeNpc( DeserializedMinionStarId,	ref MinionStar );
		DeserializeNpc( DeserializedResearcherId,	ref Researcher );
		// Mentor does not have his hair and facial hair serialized but should always receive those attachments! So we simply remove the current and add back the predefined attachments :P
		if( Mentor != null )
		{		
			Mentor.RemoveAttachment(AttachmentPosition.Hair);
			Mentor.RemoveAttachment(AttachmentPosition.FacialHair);
			Mentor.AddAttachment("Hair\\Male\\Haare_Male_05.prefab", 1, true);
			Mentor.AddAttachment("FacialHair\\Male\\Haare_Bart_02.prefab", 1, true);
			Mentor.GetComponent<MouseOverHighlight>().UnHighlight();
		}

		LoadWoodGameData();
	}

	protected void DeserializeNpc<T>( int deserializedId, ref T target ) where T : Component
	{
		// If the id is -1 or the lookup returns null, target keeps its current value.
		if ( deserializedId != -1 )
		{
			SerializableBase serializable = StandardControl.GetSerializeManager().GetRegisteredObject( deserializedId );
			if ( serializable != null )
			{
				target = serializable.GetComponent<T>();
			}
		}
	}

	/// <summary>
	/// The float parameter is not read; it gives this method the same signature as
	/// WaitForSecondsSkippable.
	/// </summary>
	public static IEnumerator WaitForKeypress( float unusedFloatToMakeSwitchEasier, GameObject hideTextBy ){
		while(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space)) yield return null;
		while(!Input.GetMouseButtonDown(0) && !Input.GetKeyDown(KeyCode.Space)) yield return null;
		yield return null;
		Control.GetSpeechPopup().HideAllText(hideTextBy);
		yield return new CM.WaitForSeconds(0.1f);
    }

	public static IEnumerator WaitForSecondsSkippable( float duration, GameObject hideTextBy ){
		float startTime = GameState.Time;
		int skipCounter = 0;
		while(startTime + duration > GameState.Time){
			if(Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)){
				// During the first second a skip needs two presses, and after that one press is
				// enough. Example with duration 5: presses at 0.4 s and 0.7 s end the wait at 0.7
				// s, and a single press at 1.5 s ends it at once.
				if(GameState.Time - startTime < 1f) // let's facilitate some record text skipping speed
				{
					skipCounter++;
					if(skipCounter >= 2) break;
				}
				else break;
			}
			yield return null;
		}
		yield return null;
		Control.GetSpeechPopup().HideAllText(hideTextBy);
		yield return new CM.WaitForSeconds(0.1f);
	}
}
