/// <summary>
/// Skeleton story chapter with number -1. It registers the dialogs and quests of
/// StoryChapter010Preface. When it opens outside a load, it hands the previous chapter to
/// TransferOldChapter; the as cast passes null if that chapter is not a BaseStoryChapter. Every
/// other hook is empty or calls only the base, and serialization is version 1 with no fields of its
/// own.
/// </summary>
public class StoryChapter000ATemplate : BaseStoryChapter
{
	public override int GetChapterNumber()
	{
		return -1;
	}
	
	public override string GetName()
	{
		return "Template";
	}
	
	protected override void OnRegister()
	{
		RegisterDialogsAndQuests<StoryChapter010Preface>();
	}
	
	protected override void OnOpenChapter(BaseChapter oldChapter)
	{
		if (!GameState.IsDeserializing)
		{
			TransferOldChapter(oldChapter as BaseStoryChapter);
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

	#region Serialization
	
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
