using UnityEngine;

// An object whose use the current story chapter may forbid (BaseChapter.IsFeatureAllowed)
public class AllowableFeature : MonoBehaviour
{
	public BaseChapter.AllowableFeatures Feature;

	public virtual bool IsAllowed()
	{
		if(Control.GetStoryteller() == null || Control.GetStoryteller().CurrentChapter == null)
		{
			return true;
		}
		return Control.GetStoryteller().CurrentChapter.IsFeatureAllowed(Feature);
	}
}
