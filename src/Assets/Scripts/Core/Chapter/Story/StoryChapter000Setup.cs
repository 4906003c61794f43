/// <summary>
/// Chapter 0 sets up a new story game. Unless a save is loading, it starts a new game, creates the
/// merchant, mentor, craftsman and biker minion, places a wrench, and then asks the storyteller to
/// load CHAPTER_010_PREFACE. It also contains helpers that add or remove A* blocking cells along
/// the left, top and right forest edges and around free-standing trees. Each helper takes one flag,
/// so the same cell list serves to both block and free a region.
/// </summary>
public class StoryChapter000Setup : BaseStoryChapter
{
	public override int GetChapterNumber()
	{
		return 0;
	}
	
	public override string GetName()
	{
		return "CHAPTER_000_SETUP";
	}
	
	protected override void OnRegister()
	{
	}
	
	/// <summary>
	/// During a load the characters and items come from the save, so creating them here too would
	/// duplicate them. The preface is loaded only after setup has finished.
	/// </summary>
	protected override void OnOpenChapter(BaseChapter oldChapter)
	{
		if (!GameState.IsDeserializing)
		{
			GameState.OnStartNewGame();
			CreateMerchant();
			CreateMentor();
			CreateCraftsman();
			CreateMinionBiker();
			CreateInitialItems();
			
			Control.GetStoryteller().LoadChapter("CHAPTER_010_PREFACE");
		}
	}
	
	/// <summary>
	/// 17 cells tracing the left forest edge, from (22, 57) down to (17, 44).
	/// </summary>
	private void SetLeftForestBlocking(bool blocking)
	{
		SetBlocking(22, 57, blocking);
		SetBlocking(22, 56, blocking);
		SetBlocking(22, 55, blocking);
		SetBlocking(22, 54, blocking);
		
		SetBlocking(21, 53, blocking);
		SetBlocking(20, 53, blocking);
		SetBlocking(19, 53, blocking);
		SetBlocking(18, 53, blocking);
		
		SetBlocking(17, 52, blocking);
		SetBlocking(17, 51, blocking);
		
		SetBlocking(16, 50, blocking);
		SetBlocking(16, 49, blocking);
		SetBlocking(16, 48, blocking);
		
		SetBlocking(15, 47, blocking);
		
		SetBlocking(16, 46, blocking);
		
		SetBlocking(17, 45, blocking);
		SetBlocking(17, 44, blocking);
	}
	
	/// <summary>
	/// 12 cells along the top forest edge, from (63, 48) to (72, 41).
	/// </summary>
	private void SetTopForestBlocking(bool blocking)
	{
		SetBlocking(63, 48, blocking);
		SetBlocking(64, 48, blocking);
		
		SetBlocking(65, 48, blocking);
		
		SetBlocking(66, 47, blocking);
		SetBlocking(66, 46, blocking);
		
		SetBlocking(67, 45, blocking);
		
		SetBlocking(67, 44, blocking);
		
		SetBlocking(68, 43, blocking);
		
		SetBlocking(69, 43, blocking);
		
		SetBlocking(70, 42, blocking);
		
		SetBlocking(71, 41, blocking);
		SetBlocking(72, 41, blocking);
	}
	
	/// <summary>
	/// Starts with the same 12 cells as the top forest edge, then follows the right edge from (77,
	/// 32) down to (54, 18), with a few extra cells added at the end. Unblocking the right forest
	/// therefore also frees the top edge.
	/// </summary>
	private void SetRightForestBlocking(bool blocking)
	{
		SetBlocking(63, 48, blocking);
		SetBlocking(64, 48, blocking);
		
		SetBlocking(65, 48, blocking);
		
		SetBlocking(66, 47, blocking);
		SetBlocking(66, 46, blocking);
		
		SetBlocking(67, 45, blocking);
		
		SetBlocking(67, 44, blocking);
		
		SetBlocking(68, 43, blocking);
		
		SetBlocking(69, 43, blocking);
		
		SetBlocking(70, 42, blocking);

		SetBlocking(71, 41, blocking);
		SetBlocking(72, 41, blocking);
		
		SetBlocking(77, 32, blocking);
		SetBlocking(76, 31, blocking);
		SetBlocking(75, 30, blocking);
		SetBlocking(75, 29, blocking);
		
		SetBlocking(74, 28, blocking);
		
		SetBlocking(73, 27, blocking);
		SetBlocking(72, 27, blocking);
		
		SetBlocking(71, 26, blocking);
		SetBlocking(70, 26, blocking);
		SetBlocking(69, 26, blocking);
		
		SetBlocking(68, 25, blocking);
		SetBlocking(67, 25, blocking);
		SetBlocking(66, 25, blocking);
		
		SetBlocking(66, 24, blocking);
		
		SetBlocking(65, 23, blocking);
		SetBlocking(64, 23, blocking);
		SetBlocking(63, 23, blocking);
		SetBlocking(62, 23, blocking);
		
		SetBlocking(61, 22, blocking);
		SetBlocking(60, 22, blocking);
		SetBlocking(59, 22, blocking);
		SetBlocking(58, 22, blocking);
		
		SetBlocking(57, 21, blocking);
		
		SetBlocking(56, 20, blocking);
		SetBlocking(56, 19, blocking);
		
		SetBlocking(55, 18, blocking);
		
		SetBlocking(61, 47, blocking);
		
		SetBlocking(54, 18, blocking);
		
		SetBlocking(68, 24, blocking);
		SetBlocking(67, 23, blocking);
		SetBlocking(66, 24, blocking);
	}
	
	/// <summary>
	/// Cells grouped by tree. Most groups form a ring around a 3×3 block, for example x 69–71 and y
	/// 38–40 without (70, 39). The group around x 38–42 and y 29–34 has a larger, irregular shape.
	/// </summary>
	private void SetFreeStandingTreesBlocking(bool blocking)
	{
		SetBlocking(62, 38, blocking);
		SetBlocking(62, 37, blocking);
		SetBlocking(63, 37, blocking);
		SetBlocking(63, 38, blocking);
		SetBlocking(63, 39, blocking);
		SetBlocking(62, 39, blocking);
		SetBlocking(61, 39, blocking);
		SetBlocking(61, 38, blocking);
		SetBlocking(61, 37, blocking);
		
		SetBlocking(69, 38, blocking);
		SetBlocking(70, 38, blocking);
		SetBlocking(71, 38, blocking);
		SetBlocking(71, 39, blocking);
		SetBlocking(71, 40, blocking);
		SetBlocking(70, 40, blocking);
		SetBlocking(69, 40, blocking);
		SetBlocking(69, 39, blocking);
		
		SetBlocking(46, 32, blocking);
		SetBlocking(47, 32, blocking);
		SetBlocking(47, 31, blocking);
		SetBlocking(47, 30, blocking);
		SetBlocking(46, 30, blocking);
		SetBlocking(45, 31, blocking);
		SetBlocking(45, 30, blocking);
		SetBlocking(45, 32, blocking);
		
		SetBlocking(41, 32, blocking);
		SetBlocking(42, 32, blocking);
		SetBlocking(42, 33, blocking);
		SetBlocking(42, 34, blocking);
		SetBlocking(41, 34, blocking);
		SetBlocking(40, 34, blocking);
		SetBlocking(40, 33, blocking);
		SetBlocking(40, 32, blocking);
		SetBlocking(40, 31, blocking);
		SetBlocking(39, 31, blocking);
		SetBlocking(38, 31, blocking);
		SetBlocking(40, 30, blocking);
		SetBlocking(40, 29, blocking);
		SetBlocking(39, 29, blocking);
		SetBlocking(38, 29, blocking);
		SetBlocking(38, 30, blocking);
		
		SetBlocking(36, 33, blocking);
		SetBlocking(37, 34, blocking);
		SetBlocking(37, 35, blocking);
		SetBlocking(36, 35, blocking);
		SetBlocking(37, 33, blocking);
		SetBlocking(35, 35, blocking);
		SetBlocking(35, 34, blocking);
		SetBlocking(35, 33, blocking);
		
		SetBlocking(34, 31, blocking);
		SetBlocking(34, 30, blocking);
		SetBlocking(34, 29, blocking);
		SetBlocking(33, 29, blocking);
		SetBlocking(33, 31, blocking);
		SetBlocking(32, 31, blocking);
		SetBlocking(32, 30, blocking);
		SetBlocking(32, 29, blocking);
	}
	
	/// <summary>
	/// A true flag adds cell (x, y) to the A* singleton's blocking list, and false removes it.
	/// </summary>
	private void SetBlocking(int x, int y, bool blocking)
	{
		if (blocking)
		{
    	    AStar.Instance.AddToBlockingList(x, y);
		}
		else
		{
			AStar.Instance.RemoveFromBlockingList(x, y);
		}
	}
	
	protected override void OnCloseChapter()
	{
	}
	
	protected override void OnSkipChapter()
	{
	}
	
	public override DialogObject RequestDialog(BaseCharacter npc)
	{
		return null;
	}

	protected override void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime)
	{
	}
	
	protected override void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime)
	{
	}
	
	protected override void OnQuestCompleted(BaseQuest quest)
	{
	}
	
	/// <summary>
	/// Only the wrench is placed, at (47, 15), which is the same item and spot the endless chapter
	/// uses.
	/// </summary>
	private void CreateInitialItems()
	{
		Control.GetItemManager().CreateItem(ItemType.Scrap_Wrench, 47, 15);
	}

	#region Serialization
	
	/// <summary>
	/// Nothing beyond the base data is saved, so version 1 reads no fields of its own.
	/// </summary>
	public override int GetSerializationVersion()
	{
		return 1;
	}
	
	public override void OnSerialize(SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
	}
	
	protected override void OnDeserialize(SerializerBaseReader reader, int version)
	{
		base.OnDeserialize(reader, version);
		
		if (version >= 1)
		{
			
		}
	}
	
	public override void OnDeserializationComplete()
	{
		base.OnDeserializationComplete();
	}
	
	#endregion
}
