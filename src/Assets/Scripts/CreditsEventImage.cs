/*
 * Credits image that scales, moves and tints linearly from its start values to its end values
 * across its window, with the base fade multiplied into the colour's alpha.
 */
using UnityEngine;

public class CreditsEventImage : CreditsEventBase
{
    public Texture2D Image;
    public float StartWidth;
    public float EndWidth;
    public Vector3 StartPosition;
    public Vector3 EndPosition;
    public Color StartColor;
    public Color EndColor;

    protected override void Draw(float progress, float alpha)
    {
        transform.localScale = Vector3.one * Mathf.Lerp(StartWidth, EndWidth, progress);

        transform.localPosition = Vector3.Lerp(StartPosition, EndPosition, progress);

        Color c = Color.Lerp(StartColor, EndColor, progress);
        // Writing sharedMaterial changes the material asset itself, so every renderer using it
        // shows the same colour.
        renderer.sharedMaterial.color = new Color(c.r, c.g, c.b, c.a*alpha);
    }
}
