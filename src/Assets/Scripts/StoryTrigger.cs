/*
 * Forwards Unity collider enter and exit events, tagged with TriggerId, to whichever story chapter
 * is current when they fire.
 */
using UnityEngine;

public class StoryTrigger : MonoBehaviour
{
    public string TriggerId;

    private void OnTriggerEnter(Collider other)
    {
        Control.GetStoryteller().CurrentChapter.OnSceneTriggerEnter(this.TriggerId, other);
    }

    private void OnTriggerExit(Collider other)
    {
        Control.GetStoryteller().CurrentChapter.OnSceneTriggerExit(this.TriggerId, other);
    }
}
