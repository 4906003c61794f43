/*
 * Makes the owner walk beside a chicken statue and smash it with a hammer. OnTaskConsidered adds
 * child tasks that walk to the nearest neighbouring grid cell and then check the position.
 * OnTaskStarted aborts with a speech popup if the hand holds no hammer; otherwise it starts the
 * hammer animation at double speed. Animation events drive the rest: "hit" destroys the chicken
 * and plays a stone impact sound, and "animationEnd" returns the owner to idle and finishes the
 * task.
 */
using UnityEngine;

public class DestroyChickenStatueTask : BaseTask
{
    /// <summary>
    /// The constructor and every hook read this statue's transform, so it must not be null.
    /// </summary>
    private ChickenStatue Statue;
    
	public DestroyChickenStatueTask(ChickenStatue statue, BaseCharacter owner, bool createMarker = false)
        : base("Destroy Chicken Statue", "Hammer", owner, null)
	{
	    Statue = statue;
	    if (createMarker)
	    {
	        // The marker floats 1.5 units above the statue.
	        CreateMarker(Statue.transform.position + UnityEngine.Vector3.up * 1.5f);
	    }
	}
    
    public override void OnTaskConsidered()
    {
        UnityEngine.Vector3 gotoPosition = Helper.GetNearestNeighbour(Helper.GetGridPosition(Statue.transform.position), Owner.transform.position, Owner.GetCharacterWeight(), true);

        AddChild(new GotoTask(gotoPosition, Owner));
        AddChild(new CheckPositionTask(gotoPosition, this, Owner));
    }

    public override void OnTaskStarted()
    {
        if (Owner.GetObjectInHandType() != ItemType.Hammer)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, ItemType.Hammer, Owner.gameObject);
            MarkAborted(false);
            return;
        }
        
        // The animation state's speed is set before it plays, so the swing runs at twice its
        // normal rate.
        Owner.GetAnimatedObject()["hammer"].speed = 2.0f;
        Owner.PlayAnimation("hammer", 0.1f);
        Owner.StopCarryAnimation(0.2f);
    }

    public override void Perform(float timePassed)
    {
        // The swing is restarted if another animation took over, so that the "animationEnd" event
        // can still arrive.
        if (Owner.GetLastAnimationPlayed() != "hammer")
        {
            Owner.PlayAnimation("hammer", 0.1f);
            Owner.StopCarryAnimation(0.2f);
        }
    }

    public override void OnEvent(string name)
    {
        if (name == "hit")
        {
            Statue.DestroyChicken();
            Control.GetAudio().GetOneShotManager().PlayStoneImpact(Owner.transform.position);
        }
        else if (name == "animationEnd")
        {
            Owner.PlayAnimation("idle", 0.3f);
            Owner.StartCarryAnimation();
            MarkFinished();
        }
    }

    public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        // The estimate is the statue's own grid cell, not the neighbouring cell the owner actually
        // stands on.
        estimatedPosition = Helper.GetGridPosition(Statue.transform.position);
    }

    public override void OnTaskAborted()
    {
        Owner.PlayAnimation("idle", 0.3f);
        Owner.StartCarryAnimation(0.2f);
    }
    
    public override bool IsEqual(BaseTask other)
    {
        // Any two statue-smashing tasks count as equal, whichever statue they target.
        return other.GetType() == typeof(DestroyChickenStatueTask);
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        //nothing to do here
    }

    protected override void OnDeserializeComplete()
    {
        
    }
}
