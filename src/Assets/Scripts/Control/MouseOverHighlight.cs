using UnityEngine;

// How an object is outlined when the mouse is over it.
public enum MouseOverHighlightType
{
	Yellow,
	Blue,
	ClickOn,
	Selectable,
	Silhouette,
	Rectangle
}

// Outlines the renderers of its object while the mouse is over one of its colliders.
public class MouseOverHighlight : MonoBehaviour
{
	public MouseOverHighlightType Type = MouseOverHighlightType.Yellow;
	// true: no outline at all while the mouse is out; false: a dimmed silhouette stays visible
	public bool HideSilhouetteOnMouseOut = true;
	// true: the owner calls Highlight/UnHighlight itself, mouse enter/exit do nothing
	public bool DisableAutomaticHighlight = false;
	public float OutlineWidth = 0.05f;

	private bool MouseOver;
	private bool Highlighted;

	// The outline color for a type; dimmed for the silhouette shown while the mouse is out,
	// half transparent where the object also shows a silhouette of its own.
	public static Color GetColorFromType(MouseOverHighlightType type, bool dimmed, bool opaque)
	{
		Color color;
		switch (type)
		{
			case MouseOverHighlightType.Blue:
				color = new Color(0.3f, 0.6f, 1f);
				break;
			case MouseOverHighlightType.ClickOn:
				color = new Color(0.3f, 1f, 0.3f);
				break;
			case MouseOverHighlightType.Selectable:
				color = Color.white;
				break;
			case MouseOverHighlightType.Silhouette:
				color = new Color(0.75f, 0.75f, 0.75f);
				break;
			case MouseOverHighlightType.Rectangle:
				color = new Color(1f, 0.3f, 0.2f);
				break;
			default:
				color = new Color(1f, 0.85f, 0.2f);
				break;
		}
		if (dimmed)
		{
			// Dimming keeps 60% of each channel, so the default yellow (1, 0.85, 0.2) becomes
			// (0.6, 0.51, 0.12).
			color = new Color(color.r * 0.6f, color.g * 0.6f, color.b * 0.6f);
		}
		// Alpha is set after dimming because the new Color above resets it to 1.
		color.a = opaque ? 1f : 0.5f;
		return color;
	}

	void Start()
	{
		// The dimmed silhouette is drawn from the first frame, not only after the first mouse
		// exit.
		if (!HideSilhouetteOnMouseOut)
		{
			UnHighlight();
		}
	}

	void OnMouseEnter()
	{
		// Recorded even when highlighting is skipped, so IsMouseOver stays accurate.
		MouseOver = true;
		if (enabled && !DisableAutomaticHighlight)
		{
			Highlight();
		}
	}

	void OnMouseExit()
	{
		MouseOver = false;
		if (!DisableAutomaticHighlight)
		{
			UnHighlight();
		}
	}

	void OnDisable()
	{
		MouseOver = false;
		Highlighted = false;
		// This clears the outline fully, even where a silhouette should stay. Start runs only
		// once, so re-enabling does not bring it back until the next mouse exit or UnHighlight.
		Helper.SetShaderOutlinesRecursively(gameObject, false, GetColorFromType(Type, false, true));
	}

	public void Highlight()
	{
		Highlighted = true;
		Helper.SetShaderOutlinesRecursively(gameObject, true, GetColorFromType(Type, false, true), 0, false, OutlineWidth);
	}

	public void UnHighlight()
	{
		Highlighted = false;
		// A disabled component shows no silhouette, only no outline at all.
		if (HideSilhouetteOnMouseOut || !enabled)
		{
			Helper.SetShaderOutlinesRecursively(gameObject, false, GetColorFromType(Type, false, true));
		}
		else
		{
			Helper.SetShaderOutlinesRecursively(gameObject, true, GetColorFromType(Type, true, false), 0, false, OutlineWidth);
		}
	}

	public bool IsHighlighted()
	{
		return Highlighted;
	}

	public bool IsMouseOver()
	{
		return MouseOver;
	}
}
