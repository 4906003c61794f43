/*
 * Quest completed only by an explicit MarkCompleted call; its condition just reports that flag,
 * and the description is localized.
 */
using UnityEngine;

public class AlwaysFalseQuest : BaseQuest
{
	string Description;

	Vector3 TargetPosition;

	public AlwaysFalseQuest(string description)
		: base(true)
	{
		Description = description;
	}

	public void MarkCompleted()
	{
		IsDone = true;
	}

	protected override bool GetIsConditionMet()
	{
		return IsDone;
	}

	public override string GetDescription()
	{
		return Language.Get(Description);
	}
}
