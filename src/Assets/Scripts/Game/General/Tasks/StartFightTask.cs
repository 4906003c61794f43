/*
 * Starts a fight between two characters with a preset winner and fight time. If they are more than
 * 2 units apart, the owner is first sent toward the second fighter.
 */
using UnityEngine;

public class StartFightTask : BaseTask
{
	
	private float FightTime;
	private BaseCharacter Fighter1;
	private BaseCharacter Fighter2;
	private Fight.Winner Winner;

    public StartFightTask(BaseCharacter fighter1, BaseCharacter fighter2, float fightTime, Fight.Winner winner, BaseCharacter owner)
		: base("StartFight", "Empty", owner)
	{
		FightTime = fightTime;
		Fighter1 = fighter1;
		Fighter2 = fighter2;
		Winner = winner;
	}

	public override void OnTaskConsidered()
	{
		// The Goto child added here runs before Perform, because Update calls OnTaskConsidered
		// before it checks for children.
		if(Vector3.Distance(Fighter1.transform.position, Fighter2.transform.position) > 2.0f)
		{
            AddChild(new GotoTask(Fighter2.transform.position, Owner, false, false));
		}
	}
	
	public override void Perform (float timePassed)
	{
		Fight.Start(Fighter1, Fighter2, Winner, FightTime);
		MarkFinished();
	}

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }
}
