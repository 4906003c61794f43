/// <summary>
/// Pairs a quest and its text with fields for how its entry is displayed.
/// </summary>
public class QuestInfo
{
	public BaseQuest Quest;
	public string QuestText;
	
	public float Alpha;
	public bool IsShowing;
	public bool IsCompleted;
	public float StrikeProgress;
}
