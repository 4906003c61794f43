/*
 * Shows a speech popup above the owner in a single step and finishes on the first Perform call.
 * The task reports itself invisible, never compares equal to another task, and leaves the planning
 * estimates unchanged.
 */
using UnityEngine;

public class SpeechPopupTask : BaseTask {

    private SpeechPopupType Type;
    private SpeechPopupImages Image;
    private ItemType ItemType;

    public SpeechPopupTask(SpeechPopupType type, SpeechPopupImages image, BaseCharacter owner, ItemType itemType = ItemType.Invalid) : base("Show Popup", "Empty", owner, null)
    {
        Type = type;
        Image = image;
        ItemType = itemType;
    }

    public override void Perform(float timePassed)
    {
        Control.GetSpeechPopup().Show(Type, Image, ItemType, Owner.gameObject);
        MarkFinished();
    }

    public override bool IsEqual(BaseTask other)
    {
        return false;
    }

    public override bool IsInvisible() {
        return true;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }

}
