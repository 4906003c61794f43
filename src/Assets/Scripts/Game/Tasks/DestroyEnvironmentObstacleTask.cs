using UnityEngine;

public class DestroyEnvironmentObstacleTask : BaseTask
{
    private EnvironmentObstacle Obstacle;
    private string AnimationName;
    private string TaskIconName;

    private float HitpointsOnStart;
    private int LastHitpoints = -1;
    private float LastHitpointsTime = 0.0f;
    
    private int DeserializeObstacleId = -1;
    private bool DeserializeCreateMarker = false;

	public DestroyEnvironmentObstacleTask(int obstacleId, string taskIconName, string animationName, BaseCharacter owner, bool createMarker = false)
        : base("Destroy Environment Obstacle", taskIconName, owner, null)
    {
        DeserializeObstacleId = obstacleId;
        AnimationName = animationName;
        TaskIconName = taskIconName;
        DeserializeCreateMarker = createMarker;
    }
    
    public DestroyEnvironmentObstacleTask(EnvironmentObstacle obstacle, string taskIconName, string animationName, BaseCharacter owner, bool createMarker = false)
        : base("Destroy Environment Obstacle", taskIconName, owner, null)
	{
		Obstacle = obstacle;
		AnimationName = animationName;
        TaskIconName = taskIconName;

        if (createMarker)
	    {
	        CreateMarker(Obstacle.transform.position + UnityEngine.Vector3.up * 0.5f);
	    }
	}

    public override void OnTaskConsidered()
    {
        if(Obstacle == null || Obstacle.Hitpoints <= 0)
        {
            MarkAborted(false);
            return; // obstacle was destroyed
        }

        UnityEngine.Vector3 gotoPosition = Helper.GetNearestNeighbour(Helper.GetGridPosition( Obstacle.transform.position ), Owner.transform.position, Owner.GetCharacterWeight(), true);

        AddChild(new GotoTask(gotoPosition, Owner));
        AddChild(new CheckPositionTask(gotoPosition, this, Owner));
    }

	public override void OnTaskStarted()
	{
        if (Obstacle == null)
	    {
	        MarkAborted(false);
	        return;
	    }

	    HitpointsOnStart = Obstacle.Hitpoints;

	    Owner.LookAt(Obstacle.gameObject);

        SetMarkerVisibility(false);

        if (Owner.ObjectInHand == null || !Obstacle.IsRequiredItemType(Owner.ObjectInHand.ItemType))
	    {
	        Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, Obstacle.GetRequiredItemType(), Owner.gameObject);
	        MarkAborted(false);
	        return;
	    }

#if !DISABLE_OBSTACLE_TO_HUNDRED
	   if(HitpointsOnStart == 0)
        {
            // obstacle was destroyed already
            MarkAborted(false);
            return;
        }
#endif

        Owner.GetAnimatedObject()[AnimationName].speed = 2.0f;
        Owner.PlayAnimation(AnimationName, 0.1f);
        Owner.StopCarryAnimation(0.2f);
    }

	public override void Perform(float timePassed)
	{
        if (Obstacle == null)
        {
            MarkAborted(false);
            return;
        }

        if (Owner.GetLastAnimationPlayed() != AnimationName)
        {
            Owner.PlayAnimation(AnimationName, 0.1f);
            Owner.StopCarryAnimation(0.2f);
        }

        if (LastHitpoints == Obstacle.Hitpoints)
        {
            if (GameState.Time > LastHitpointsTime + 2.0f)
            {
                Obstacle.OnHit(1); // make sure that the task is finished, if the obstacle does not react to attacks!
                LastHitpoints = Obstacle.Hitpoints;
                LastHitpointsTime = GameState.Time;
            }
        }
        else
        {
            LastHitpoints = Obstacle.Hitpoints;
            LastHitpointsTime = GameState.Time;
        }
        
	    if (Obstacle.Hitpoints > 0)
	    {
            SetTaskProgress( (HitpointsOnStart - Obstacle.Hitpoints) / HitpointsOnStart );
	        return;
	    }
    }

    public override void OnEvent(string name)
    {
        if (name == "hit")
        {
            Obstacle.OnHit(1);
        }
        else if (name == "animationEnd")
        {
            if (Obstacle.Hitpoints == 0)
            {
                Owner.PlayAnimation("idle", 0.3f);
                Owner.StartCarryAnimation();
                MarkFinished();
            }
        }
    }

    public EnvironmentObstacle GetObstacle()
    {
        return Obstacle;
    }

	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
	    if (Obstacle == null)
	    {
	        return;
	    }

        estimatedPosition = Helper.GetGridPosition(Obstacle.transform.position);
	}

    public override void OnTaskAborted()
    {
        Owner.PlayAnimation("idle", 0.3f);
        Owner.StartCarryAnimation(0.2f);
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(DestroyEnvironmentObstacleTask) && (other as DestroyEnvironmentObstacleTask).GetObstacle() == GetObstacle();
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("Obstacle", Obstacle);
        writer.Write("AnimationName", AnimationName);
        writer.Write("TaskIconName", TaskIconName);
    }

    protected override void OnDeserializeComplete()
    {
        if (DeserializeObstacleId != -1)
        {
            SerializableBase serializable = StandardControl.GetSerializeManager().GetRegisteredObject(DeserializeObstacleId);

            if (serializable == null)
            {
                Debug.LogError("Could not find object with id " + DeserializeObstacleId);
                MarkAborted(false);
                return;
            }

            Obstacle = serializable.GetComponent<EnvironmentObstacle>();

            if (DeserializeCreateMarker)
            {
                CreateMarker(Helper.GetGridPosition(Obstacle.transform.position));
            }
        }
    }
    
    public static new BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        int obstacleId = reader.ReadSerializable("Obstacle");
        var animationName = reader.ReadString("AnimationName");
        var taskIconName = reader.ReadString("TaskIconName");

        return new DestroyEnvironmentObstacleTask(obstacleId, taskIconName, animationName, owner, createMarker);
    }}
