/*
 * Draws a fertilizer meter whose visible width follows the collectable amount. The meter sits
 * above the player while the player holds this object, or above the object while the mouse
 * highlights it. DrawMeter projects the anchor to the screen and clips the texture to that width.
 */
using UnityEngine;

public class Fertilizer : MonoBehaviour
{
	private MouseOverHighlight MouseOverHighlight;

	private Collectable Collectable;

	private Texture2D Texture;

	public Fertilizer()
	{
	}

	private void Start()
	{
		this.MouseOverHighlight = base.GetComponent<MouseOverHighlight>();
		this.Collectable = base.GetComponent<Collectable>();
		this.Texture = (Texture2D)Resources.Load("UI/SeedProgressBar/Fertilizer");
	}

	private void OnGUI()
	{
		if (Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.gameObject == base.gameObject)
		{
			this.DrawMeter(Control.GetPlayer().transform.position + new Vector3(0f, 4.5f, 0f));
		}
		else if (this.MouseOverHighlight.IsHighlighted())
		{
			this.DrawMeter(base.transform.position + new Vector3(0f, 2f, 0f));
		}
	}

	private void DrawMeter(Vector3 position)
	{
		Vector3 screenPosition = Control.GetMainCamera().WorldToScreenPoint(position);
		int width = 64;
		// Below 9 the width grows by 5 pixels per unit, so amount 3 gives 15 + 15 = 30. From 9
		// upward the full 64 is used.
		if (this.Collectable.Amount < 9)
		{
			width = 15 + this.Collectable.Amount * 5;
		}
		// The y value is flipped because screen points count from the bottom and GUI rects count
		// from the top.
		GUI.BeginGroup(new Rect(screenPosition.x - (float)(this.Texture.width / 2), (float)Screen.height - screenPosition.y, (float)width, (float)this.Texture.height));
		GUI.DrawTexture(new Rect(0f, 0f, (float)this.Texture.width, (float)this.Texture.height), this.Texture);
		GUI.EndGroup();
	}
}
