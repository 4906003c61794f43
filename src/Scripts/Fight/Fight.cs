/*
 * Runs a short timed brawl between two characters. The static Start checks and prepares both
 * characters, instantiates the fight prefab and passes them to StartFight, which pauses their task
 * queues, faces and spaces them, and spawns particles. Update ends the fight once FightTime
 * seconds of GameState.Time have passed, and ForceWin or ForceStop can end it sooner. Every ending
 * goes through OnFightFinished, which runs once, settles the winner, restores both characters,
 * asks the current chapter whether to apply stun outcomes, and destroys the fight object. While
 * the fight runs, each fighter's IsFighting refers to this component, which stops a second fight
 * from starting.
 */
using UnityEngine;

public class Fight : MonoBehaviour
{
    private BaseCharacter Fighter;
    private BaseCharacter Fighter2;
    private GameObject FightParticles;
    /// <summary>
    /// Set by the first OnFightFinished call, so later calls do nothing. One such later call is
    /// Update firing again before the deferred Destroy takes effect.
    /// </summary>
    private bool IsFinished;

    public Texture2D BackgroundTexture;
    public Texture2D PunchBarTexture;
    public Texture2D PunchBarAttackTexture;

    private Vector3 FightPosition; // world space
    private Vector3 FightGroundScreenPosition;
	private Vector3 FightHoverScreenPosition;

    private float StartTime;
    private float NextAttackTime;

	private GUIStyle NameLabel;
	private GUIStyle NameShadowLabel;

    public enum Winner
    {
        Random,
        Fighter1,
        Fighter2
    }

    private Winner FightWinner;

    private float FightTime;

    public Fight()
    {
    }

    public static void Start(BaseCharacter fighter, BaseCharacter fighter2, Winner winner = Winner.Random, float fightTime = 2f)
    {
        // A character whose IsFighting is already set is in another fight, so the request is
        // ignored.
        if (fighter.IsFighting != null || fighter2.IsFighting != null)
            return;

        // Swaps the pair so that the player, when involved, always sits in the Fighter slot.
        // IsPlayerFight and the outcome code rely on that slot.
        if (fighter2 == Control.GetPlayer())
        {
            BaseCharacter temp = fighter;
            fighter = fighter2;
            fighter2 = temp;
        }
        if (fighter == Control.GetPlayer())
            Control.GetPlayer().GetTaskQueue().AbortAllTasks();

        // Each fighter first drops anything in hand onto the nearest patch without soil, and only
        // then are its tasks aborted.
        if (fighter.ObjectInHand != null)
            fighter.DropObject(FarmTerrain.FindNearestPatchWithoutSoil(fighter.transform.position), true);
        if (fighter2.ObjectInHand != null)
            fighter2.DropObject(FarmTerrain.FindNearestPatchWithoutSoil(fighter2.transform.position), true);

        fighter.GetTaskQueue().AbortAllTasks();
        fighter2.GetTaskQueue().AbortAllTasks();

        float minAttackTime = 3.5f;
        float maxAttackTime = 6f;

        Control.GetStoryteller().CurrentChapter.GetFightAttackTimes(fighter, fighter2, ref minAttackTime, ref maxAttackTime);

        DebugUtil.Log();

        GameObject go = (GameObject)GameObject.Instantiate(Control.GetPrefabManager().Fight);
        Fight fight = go.GetComponent<Fight>();
        // StartFight has to fill in both fighters on the new component, because Update and
        // OnFightFinished dereference them.
        fight.StartFight(fighter, fighter2, winner, fightTime);
    }

    public void StartFight(BaseCharacter fighter, BaseCharacter fighter2, Winner winner, float fightTime)
    {
        StartTime = GameState.Time;

        Fighter = fighter;
        Fighter2 = fighter2;
        FightWinner = winner;
        FightTime = fightTime;

        // A paused queue runs no tasks during the fight, and OnFightFinished sets it back to
        // performing.
        Fighter.GetComponent<TaskQueue>().SetIsPerforming(false);
        Fighter.IsFighting = this;
        Fighter.transform.LookAt(Fighter2.transform);
        Fighter.PlayAnimation("fight", 0.1f);
        Fighter.StopCarryAnimation(0.2f);
        
        Fighter2.GetComponent<TaskQueue>().SetIsPerforming(false);
        Fighter2.IsFighting = this;
        Fighter2.transform.LookAt(Fighter.transform);
        Fighter2.PlayAnimation("fight", 0.1f);
        Fighter2.StopCarryAnimation(0.2f);

        // Both fighters are placed 0.55 units either side of their midpoint, along the line
        // between them. For example, fighters at x 0 and x 4 have a midpoint at 2, so they end up
        // at 1.45 and 2.55. The LookAt calls stay valid because the fighters only move along that
        // line.
        FightPosition = (Fighter2.transform.position + Fighter.transform.position) * 0.5f;
        transform.position = FightPosition;
        
        Vector3 dist = Fighter2.transform.position - Fighter.transform.position;
        dist.Normalize();
        dist *= 0.55f;
        Fighter.transform.position = FightPosition - dist;
        Fighter2.transform.position = FightPosition + dist;
        
        DebugUtil.Log();

        FightParticles = (GameObject)GameObject.Instantiate(Control.GetPrefabManager().FightParticles, FightPosition, Quaternion.identity);
    }

    public void ForceStop()
    {
        // Hides the particles at once instead of letting them fade. It then finishes with false,
        // so the chapter is still told about the fight but no stun outcome is applied. The null
        // reference makes OnFightFinished skip its own particle fade.
        FightParticles.renderer.enabled = false;
        Destroy(FightParticles);
        FightParticles = null;
        OnFightFinished(false);
    }

    private void Update()
    {
		if (GameState.Time - StartTime > FightTime)
			OnFightFinished();
    }

    public BaseCharacter GetFighter()
    { return Fighter; }

    public BaseCharacter GetFighter2()
    { return Fighter2; }

    private bool IsPlayerFight()
    { return Fighter == Control.GetPlayer(); }

    private BaseCharacter GetRandomFighter()
    {
        if (Random.Range(0f, 1f) < 0.5f)
            return Fighter;
        else
            return Fighter2;
    }

    /// <summary>
    /// In a player fight the result is still Fighter2 winning, because OnFightFinished overrides
    /// the winner whenever the player is Fighter.
    /// </summary>
    public void ForceWin(BaseCharacter winner)
    {
        if (winner == Fighter)
        {
            FightWinner = Winner.Fighter1;
            OnFightFinished();
        }
        else if (winner == Fighter2)
        {
            FightWinner = Winner.Fighter2;
            OnFightFinished();
        }
        else
            Debug.LogWarning("Forcing a win for " + winner.name + " in a fight he isn't in");
    }

	public BaseCharacter GetOpponent(BaseCharacter character)
	{
		if (character == Fighter)
			return Fighter2;
		else if (character == Fighter2)
			return Fighter;
		else
		{
			Debug.LogWarning("Trying to get the opponent of " + character.name + " in a fight he isn't in");
			return null;
		}
	}

    private void OnFightFinished(bool doInvokeOnFightFinished = true)
    {
        if (IsFinished)
            return;

        // Because the player always holds the Fighter slot, a player fight is always recorded as
        // won by Fighter2. In other fights a Random winner becomes a coin flip.
        if (IsPlayerFight())
            FightWinner = Winner.Fighter2;
        else if (FightWinner == Winner.Random)
        {
            if (Random.Range(0f, 1f) > 0.5f)
                FightWinner = Winner.Fighter1;
            else
                FightWinner = Winner.Fighter2;
        }

        IsFinished = true;

        Fighter.GetComponent<TaskQueue>().SetIsPerforming(true);
        Fighter.IsFighting = null;
        Fighter.StartCarryAnimation(0.2f);
        // Idle is played only when no tasks are queued, so a fighter with pending work is not
        // forced into an idle pose.
        if (Fighter.GetTaskQueue().GetNumberOfChildren() == 0)
            Fighter.PlayAnimation("idle", 0.1f);
        
        Fighter2.GetComponent<TaskQueue>().SetIsPerforming(true);
        Fighter2.IsFighting = null;
        Fighter2.StartCarryAnimation(0.2f);
        if (Fighter2.GetTaskQueue().GetNumberOfChildren() == 0)
            Fighter2.PlayAnimation("idle", 0.1f);

        // The chapter callback runs on every finish, including ForceStop. Its result decides
        // whether the stun outcomes below are applied.
        bool doContinue = Control.GetStoryteller().CurrentChapter.OnFightFinished(Fighter, Fighter2);

        if (doContinue && doInvokeOnFightFinished)
        {
            if (Fighter.tag == "Player")
                OnPlayerFightFinished();
            else
                OnNpcFightFinished();
        }

        if (FightParticles != null)
        {
            FightParticles.GetComponent<ParticleDestroyer>().StopEmittingAndDestroy(3f);
            FightParticles = null;
        }

        Destroy(gameObject);
    }

    private void OnPlayerFightFinished()
    {
        // The player is stunned, recovers after 6 seconds and is invincible for 12 seconds. The
        // opponent gets StunRecover without a delay argument.
        Fighter.Stun();
        Fighter.StunRecover(6f);
        Control.GetPlayer().MakeInvincible(12f);
        Fighter2.StunRecover();
    }

    private void OnNpcFightFinished()
    {
        // The loser is stunned and recovers after 6 seconds, and the winner gets StunRecover
        // without a delay argument. Any winner other than Fighter1 is treated as Fighter2 here.
        if (FightWinner == Winner.Fighter1)
        {
            Fighter2.Stun();
            Fighter2.StunRecover(6f);
            Fighter.StunRecover();
            return;
        }
        Fighter.Stun();
        Fighter.StunRecover(6f);
        Fighter2.StunRecover();
    }
}
