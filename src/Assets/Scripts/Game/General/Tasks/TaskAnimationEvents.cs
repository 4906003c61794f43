using UnityEngine;

// On a character's animated model: the events of its clips ("hit" when a tool strikes, "animationEnd") go to the
// task the character is performing (BaseTask.OnEvent).
public class TaskAnimationEvents : MonoBehaviour
{
	public void OnEvent(string name)
	{
		// The model can sit deep under the character, so this walks up to the nearest
		// BaseCharacter. Events with no character or no current task are dropped.
		Transform owner = transform;
		while(owner != null && owner.GetComponent<BaseCharacter>() == null)
			owner = owner.parent;
		if(owner != null && owner.GetComponent<BaseCharacter>().GetTaskQueue().GetCurrentTask() != null)
			owner.GetComponent<BaseCharacter>().GetTaskQueue().GetCurrentTask().OnEvent(name);
	}
}
