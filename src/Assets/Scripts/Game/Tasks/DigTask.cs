/*
 * A character task that turns one grid cell into soil using a held shovel. The constructor snaps
 * the position to the grid and queues a walk there plus a position check as children.
 * OnTaskStarted ends the task early when no shovel is held, the cell already has soil, or the cell
 * is occupied. Perform creates the soil once and reports the dig to the current story chapter, and
 * the new soil may drop a random item. HasCreatedSoil prevents a second soil creation and, once
 * set, excludes the task from saving.
 */
using UnityEngine;

public class DigTask : BaseTask
{
	private UnityEngine.Vector3 TargetPosition;
	private Shovel Shovel;
    private bool HasCreatedSoil;

    public DigTask(UnityEngine.Vector3 position, BaseCharacter owner, bool createMarker = false) : base("Dig", "Dig", owner, null)
	{
		TargetPosition = Helper.GetGridPosition(position);
	    if (createMarker)
	    {
	        CreateMarker(TargetPosition);
	    }
        AddChild(new GotoTask(TargetPosition, Owner));
	    AddChild(new CheckPositionTask(TargetPosition, this, Owner));
	}
    
	public UnityEngine.Vector3 GetTargetPosition()
	{
		return TargetPosition;
	}

	public override void OnTaskStarted()
	{
	    // These early exits use MarkFinished rather than MarkAborted, so the task ends as done
	    // without any digging.
	    if (Owner.ObjectInHand == null || Owner.ObjectInHand.GetComponent<Shovel>() == null)
	    {
	        MarkFinished();
	        return;
	    }

	    if (Control.GetTerrain().HasSoil(TargetPosition))
	    {
	        MarkFinished();
	        return;
	    }

	    if (!AStar.Instance.IsPositionFree(TargetPosition))
	    {
	        // The refusal popup appears over the player object, not over Owner.
	        Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, Control.GetPlayer().gameObject);
            MarkFinished();
            return;
	    }

	    Shovel = Owner.ObjectInHand.GetComponent<Shovel>(); // should not be null because of the previous checks

        Owner.PlayAnimation("dig", 0.1f);
	    Owner.StopCarryAnimation(0.2f);

        SetMarkerVisibility(false);
		HasCreatedSoil = false;
    }

	public override void Perform(float timePassed)
	{
		// timePassed is measured against the shovel's dig time. For example, with TimeNeededToDig
		// 2, soil appears on the first call after 0.8, and progress reads 0.5 at timePassed 1.
		if (Shovel != null && timePassed < Shovel.TimeNeededToDig)
		{
			if (timePassed > 0.8f && !HasCreatedSoil)
			{
				CreateNewSoil();

				Control.GetStoryteller().CurrentChapter.OnDig( TargetPosition );
			}

			SetTaskProgress(timePassed / Shovel.TimeNeededToDig);
			return;
		}

		// This is reached once timePassed hits the dig time. It also covers shovels whose dig time
		// is 0.8 or less, where the branch above can never create soil.
		if (Shovel != null && !HasCreatedSoil)
		{
			CreateNewSoil();
			Control.GetStoryteller().CurrentChapter.OnDig( TargetPosition );
		}

		MarkFinished();
		Owner.StartCarryAnimation(0.2f);
	}

    private void CreateNewSoil()
    {
        GameObject newSoil = Control.GetTerrain().CreateSoil(TargetPosition);

        SpawnObjectRandomly(newSoil);
		HasCreatedSoil = true;
	}

    private void SpawnObjectRandomly(GameObject newSoil)
    {
        // The chance is 5% by default and 15% with a silver shovel. Random.Range with floats draws
        // from 0 to 1, so a draw below the chance drops an item at the soil.
        float probability = 0.05f;
        if (Owner.ObjectInHand.ItemType == ItemType.SilverShovel)
        {
            probability = 0.15f;
        }

        if (UnityEngine.Random.Range(0.0f, 1.0f) < probability)
        {
            LootDropper.Drop(GetRandomObjectSpawn(), newSoil.transform.position);
        }
    }

	private ItemType GetRandomObjectSpawn()
	{
		ItemType[] possibleObjects = { ItemType.Egg, ItemType.Stone };

		// The int overload of Random.Range excludes its upper bound, so the index is 0 or 1.
		return possibleObjects[UnityEngine.Random.Range(0, possibleObjects.Length)];
	}

    public override void OnTaskFinished()
    {
        Owner.PlayAnimation("idle", 0.1f);
    }
	
    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(DigTask) && (other as DigTask).GetTargetPosition() == GetTargetPosition();
    }
    
	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
		estimatedPosition = GetTargetPosition();
	}

    public override void OnTaskAborted()
    {
        if (Shovel != null)
        {
            Shovel.StopAllCoroutines();
        }
    }
    
	/// <summary>
	/// Once soil exists the dig has already taken effect, so saving skips the task and a loaded
	/// game does not dig again.
	/// </summary>
	protected override bool ShouldBeSerialized()
	{
	    return !HasCreatedSoil;
	}

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("TargetPosition", TargetPosition);
    }

    public static new BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        // Returns null when the saved data has no TargetPosition entry, so no task is rebuilt.
        if (!reader.ReadToFollowing("TargetPosition"))
        {
            return null;
        }
        UnityEngine.Vector3 targetPosition = reader.ReadVector();

        return new DigTask(targetPosition, owner, createMarker);
    }
}
