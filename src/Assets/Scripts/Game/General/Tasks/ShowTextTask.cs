/*
 * Shows a speech text over the owner when the task starts, then waits WaitTime seconds before
 * finishing. The popup's own Duration is separate, so the text may stay visible after the task has
 * ended.
 */
using UnityEngine;

public class ShowTextTask : BaseTask
{
    private float Duration;
    private string Text;
    private float WaitTime;

    public ShowTextTask(string text, float duration,BaseCharacter owner) : base("Show Text", "Empty", owner)
    {

        Duration = duration;
        Text = text;
        WaitTime = 0.0f;
    }

    public ShowTextTask(string text, float duration, float waitTime, BaseCharacter owner)
        : base("Show Text", "Empty", owner)
    {
        Duration = duration;
        Text = text;
        WaitTime = waitTime;
    }

    public override void OnTaskStarted()
    {
        Control.GetSpeechPopup().ShowText(Text, Owner.gameObject, Duration);
    }

    public override void Perform(float timePassed)
    {
        //Wait certain time before ending 
        if (timePassed > WaitTime)
        {
            MarkFinished();
        }

    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }
}
