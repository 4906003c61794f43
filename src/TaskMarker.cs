/*
 * Shows a numbered marker for a queued player task and can follow a parent transform at a fixed
 * offset. Right-clicking a highlighted, visible marker removes its task, using Number minus one as
 * the queue index. When a new number is set, the marker counts the markers stacked on the same
 * spot and shrinks and shifts its own label so that stacked markers stay readable.
 */
using UnityEngine;

public class TaskMarker : MonoBehaviour
{
	/// <summary>
	/// -1 means no number has been set yet, so the first real SetMarkerNumber call always updates
	/// the label.
	/// </summary>
	private int Number = -1;
	
	private Transform Parent;
	private Vector3 Offset;
	
	private MouseOverHighlight Highlight;
	private Transform Text;
	
	private bool isVisible = true;
	
	private void Start() {
		transform.Find("TaskMarker").renderer.materials[0].renderQueue = 3000;
		transform.Find("TaskMarker").renderer.materials[1].renderQueue = 3000;
	
		Text = transform.Find("TextParent").Find("Text");
		Highlight = GetComponent<MouseOverHighlight>();
	}
	
	private void Update() {
		if(Parent != null) {
			transform.position = Parent.transform.position + Offset;
		}
		
		if(Highlight.IsHighlighted()) {
			if(Input.GetMouseButtonDown(1)) {
				// The first child's renderer must be enabled, so hidden markers ignore
				// right-clicks.
				if(transform.GetChild(0).renderer != null && transform.GetChild(0).renderer.enabled) {
					Control.GetPlayer().RemoveTask(Number - 1);
					GameState.MouseDownUsed();
				}
			}
		}
	}
	
	public void HandleMarkerOverlap() {
		GameObject[] markers = GameObject.FindGameObjectsWithTag("TaskMarker");
		
		// Counts only visible markers within 0.1 units that have a lower number; only this
		// marker's label is adjusted.
		int closeMarkerCount = 0;
		foreach(GameObject go in markers) {
			if(go != gameObject
			&& Vector3.Distance(transform.position, go.transform.position) < 0.1f
			&& go.GetComponent<TaskMarker>().IsVisible()
			&& go.GetComponent<TaskMarker>().GetMarkerNumber() < Number) {
				closeMarkerCount++;
			}
		}
		
		// Each closer, lower-numbered marker reduces the scale by 0.05: none gives 0.2, one gives
		// 0.15, two give 0.1 and the label shows "+", and three or more give a scale of zero.
		float scale = 0.2f - 0.05f * closeMarkerCount;
		
		if(scale == 0.1f) {
			Text.GetComponent<TextMesh>().text = "+";
		}
		
		if(scale < 0.1f) {
			scale = 0.0f;
		}
		
		Text.localScale = Vector3.one * scale;
		// Moves the label 0.17 to the right for each overlapping marker, so two give an x offset
		// of 0.34.
		Text.localPosition = new Vector3(0.17f * closeMarkerCount, 0.0f, 0.0f);
	}
	
	private void OnMouseEnter() {
		Highlight.Highlight();
	}
	
	private void OnMouseExit() {
		Highlight.UnHighlight();
	}
	
	public void SetParent(Transform parent, Vector3 offset) {
		Parent = parent;
		Offset = offset;
	}
	
	public void SetMarkerNumber(int number) {
		// This can run before Start has looked up Text, so Text is found here when needed.
		if(Text == null) {
			Text = transform.Find("TextParent").Find("Text");
		}

		if(number != Number) {
			Number = number;
			
			Text.GetComponent<TextMesh>().text = number.ToString();
			
			// Handle close markers (e.g. same task 'number' multiple times, hide the number)
			HandleMarkerOverlap();
		}
	}
	
	public void SetVisibility(bool visible) {
		isVisible = visible;
		
		transform.Find("TaskMarker").renderer.enabled = visible;
		transform.Find("TaskMarker").collider.enabled = visible;
		
		if(Text != null) {
			Text.renderer.enabled = visible;
		}
		
		// Tells the task queue after every call, even when the visibility did not change.
		Control.GetPlayer().GetTaskQueue().OnTasksChanged();
	}
	
	public bool IsVisible() {
		return isVisible;
	}
	
	public int GetMarkerNumber() {
		return Number;
	}
}
