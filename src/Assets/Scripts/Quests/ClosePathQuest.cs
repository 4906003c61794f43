/*
 * Completes when the path search from start to target ends somewhere other than the target grid
 * cell. If no Fence-tagged object has appeared 35 seconds after the quest was added, it asks for a
 * hint about dropping to be shown.
 */
using UnityEngine;

public class ClosePathQuest: BaseQuest
{
	string Description;

    bool FenceFound;

	Vector3 StartPosition;

	Vector3 TargetPosition;

	float StartTime;

    public ClosePathQuest(string description, Vector3 startPosition, Vector3 targetPosition, bool cacheResults = true)
		: base(cacheResults)
    {
        Description = description;
        StartPosition = Helper.GetGridPosition(startPosition);
        TargetPosition = Helper.GetGridPosition(targetPosition);
    }

    protected override bool GetIsConditionMet()
    {
		IntVector2[] path = AStar.GetPath(StartPosition, TargetPosition, null, false);

		// The target's x and z are compared with the last path cell's x and y, rounded to whole
		// cells.
		return (path[path.Length-1].x != Mathf.RoundToInt(TargetPosition.x) || path[path.Length-1].y != Mathf.RoundToInt(TargetPosition.z));
    }

    public override string GetDescription()
    {
        return Language.Get(Description);
    }

	public override void OnQuestAdded()
	{
		StartTime = GameState.Time;
	}

	public override bool DrawHelperText()
	{
        // Once any Fence-tagged object is seen, FenceFound stays set and the hint is never shown
        // again.
        if (!FenceFound)
        {
            GameObject[] fences = GameObject.FindGameObjectsWithTag("Fence");

            if (fences.Length > 0)
            {
                FenceFound = true;
                return false;
            }
        }
        else
        {
            return false;
        }
		     
		return StartTime + 35 < GameState.Time;
	}

	public override string GetHelperText()
	{
		return Language.Get("QUEST_HELP_RIGHT_CLICK_TO_DROP");
	}
}
