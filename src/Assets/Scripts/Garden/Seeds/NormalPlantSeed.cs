/*
 * Shows a seed-amount meter above the seed while the player holds it or the mouse highlights it;
 * Start caches components and loads a texture named after PlantType, which DrawMeter crops.
 */
using UnityEngine;

public class NormalPlantSeed:BaseSeed
{
    public PlantType PlantType;

    private MouseOverHighlight MouseOverHighlight;

	private Collectable Collectable;

	private Texture2D Texture;

	// Use this for initialization
	void Start()
	{
		this.MouseOverHighlight = GetComponent<MouseOverHighlight>();

		Collectable = GetComponent<Collectable>();

		Texture = (Texture2D)Resources.Load("UI/SeedProgressBar/" + PlantType.ToString());
	}

	void OnGUI()
	{
		if (Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.gameObject == gameObject)
		{
			DrawMeter(Control.GetPlayer().transform.position + new Vector3(0, 4.5f, 0));

			return;
		}

		if (this.MouseOverHighlight.IsHighlighted())
		{
			DrawMeter(transform.position + new Vector3(0, 2, 0));
		}
	}

	private void DrawMeter(Vector3 position)
	{
		Vector3 screenPosition = Control.GetMainCamera().WorldToScreenPoint(position);

		int width = 64;
		// Amount 3 gives 15 + 3 * 5 = 30 pixels; amounts of 9 or more use the full 64.
		if (Collectable.Amount < 9)
		{
			width = 15 + (Collectable.Amount * 5);
		}

		// Screen y is flipped into GUI space, and the group's width clips the texture to show only
		// its left part.
		GUI.BeginGroup(new Rect(screenPosition.x - Texture.width / 2, Screen.height - screenPosition.y, width, Texture.height));
		GUI.DrawTexture(new Rect(0, 0, Texture.width, Texture.height), Texture);

		GUI.EndGroup();
	}
}
