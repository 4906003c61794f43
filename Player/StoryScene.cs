// The story's places on the farm (the trigger volumes the chapters listen to) and the tutorial's highlight prefabs.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// the volumes StoryTrigger reports to the current chapter: the bikers' huddle and the place the mentor runs to when the zombies come (chapter 020).
	// The mentor stands at (44,39) then; on his way to the traveler (53,31) he passes south-west of it, on the diagonal x + z = 82,
	// so the volume lies at the north-east edge of where he stands, which his body on that way does not reach
	static partial void MakeStoryPlaces()
	{
		MakeStoryTrigger("BikerHuddle", new Vector3(66, 0, 20), new Vector3(8, 3, 8));
		MakeStoryTrigger("MentorEnter", new Vector3(44.4f, 0, 39.7f), new Vector3(0.4f, 3, 0.4f));
		MakeStormObstacles();
		if(Settings.GetString(StoryTeller.LOAD_CHAPTER, string.Empty) != "CHAPTER_ENDLESS")
			MakeWestEdge();
	}

	// the story's farm is closed to the west but for the path there (z 46..56), whose width chapter 015 fences off at x = 23
	// but for a gap at z 50..51: the edges of the path (z 45 and 57) are blocked from the grid's edge to the fence
	private static void MakeWestEdge()
	{
		for(int x = 0; x <= 25; x++)
		{
			foreach(int z in new[] { 45, 57 })
			{
				if(z == 45 && x > 23)
					continue;
				GameObject edge = Make("West Edge", typeof(BlockingObject));
				edge.transform.position = new Vector3(x, 0, z);
			}
		}
	}

	// what the storm left on the farm for the intro (chapter 020), by the savegame ids its mentor clears them by: more weeds
	// beside the prologue's, stones and stumps west of the fields
	private static readonly int[] StormWeedIds = { -96, -89, -95 };
	private static readonly int[] StormStoneIds = { -60, -82, -83, -57, -72, -59, -152, -58 };
	private static readonly int[] StormStumpIds = { -31, -104, -29, -30, -68, -75, -74, -66, -61 };

	private static void MakeStormObstacles()
	{
		for(int i = 0; i < StormWeedIds.Length; i++)
		{
			GameObject weed = MakeObstacle<Weed>("Weed", "Untagged", new Vector3(27 + i, 0, 60), 1);
			weed.GetComponent<BlockingObject>().Type = AStar.BlockingType.BlockViaNormalCharacters;
			weed.GetComponent<Weed>().SetId(StormWeedIds[i]);
		}
		for(int i = 0; i < StormStoneIds.Length; i++)
			MakeObstacle<Stone>("Storm Stone", "ObstacleStone", new Vector3(12 + i, 0, 36), 3).GetComponent<Stone>().SetId(StormStoneIds[i]);
		for(int i = 0; i < StormStumpIds.Length; i++)
			MakeObstacle<Stump>("Storm Stump", "ObstacleWood", new Vector3(12 + i, 0, 33), 3).GetComponent<Stump>().SetId(StormStumpIds[i]);
		// and the stumps the player chops for the traveler's 20 wood: the prologue's end leaves every wood obstacle with one
		// hitpoint (one wood); the mentor clears nine himself
		for(int x = 12; x < 23; x++)
			MakeObstacle<Stump>("Storm Stump", "ObstacleWood", new Vector3(x, 0, 29), 3);
	}

	private static void MakeStoryTrigger(string id, Vector3 position, Vector3 size)
	{
		GameObject trigger = Make("Story Trigger " + id, typeof(BoxCollider), typeof(StoryTrigger));
		trigger.layer = 2;
		trigger.transform.position = position;
		BoxCollider volume = trigger.GetComponent<BoxCollider>();
		volume.isTrigger = true;
		volume.center = new Vector3(0, size.y / 2, 0);
		volume.size = size;
		trigger.GetComponent<StoryTrigger>().TriggerId = id;
	}

	// the tutorial's marked patches of ground (Tutorial.ClickOnArea / RightClickOnArea): a flat box a click reaches; as the
	// tutorial's other hints (ClickOnObjectEvent's default) it stops the game while in view until it is clicked
	static partial void RegisterStoryPrefabs()
	{
		Host.RegisterResource("HighlightArea", () => MakeHighlightArea("HighlightArea", typeof(TutorialEventDoubleclickArea)));
		Host.RegisterResource("HighlightAreaRightClick", () => MakeHighlightArea("HighlightAreaRightClick", typeof(TutorialEventRightclickArea)));
	}

	private static GameObject MakeHighlightArea(string name, Type tutorialEvent)
	{
		GameObject area = Make(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(MouseOverHighlight));
		area.GetComponent<BoxCollider>().size = new Vector3(1, 0.05f, 1);
		((TutorialEventBase)area.AddComponent(tutorialEvent)).FreezeTime = true;
		return area;
	}
}
