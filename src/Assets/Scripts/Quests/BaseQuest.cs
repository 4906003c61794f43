/*
 * Base for quests: IsConditionMet runs the subclass check and, the first time it passes, sets
 * IsDone and reports completion to the storyteller exactly once.
 */
using UnityEngine;

public abstract class BaseQuest
{
	protected bool IsDone;

    protected bool CacheDoneResult;

	public BaseQuest(bool cacheResult)
	{
        CacheDoneResult = cacheResult;
	}

	public bool IsConditionMet()
	{
        // With caching on, a finished quest returns true without running the subclass check again.
        if (CacheDoneResult && IsDone)
        {
            return true;
        }
			
		if (GetIsConditionMet())
		{
			if (!IsDone)
			{
				IsDone = true;
				Control.GetStoryteller().OnQuestCompleted(this);
			}
            return true;
		}
        return false;
	}

	protected abstract bool GetIsConditionMet();

	public abstract string GetDescription();

	public virtual void OnQuestAdded()
	{
	}

	public virtual bool DrawHelperText()
	{
		return false;
	}

	public virtual string GetHelperText()
	{
		return "No Helper Text specified";
	}
}
