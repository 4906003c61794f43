/*
 * Credits text line on a TextMesh: each frame it reloads its localized string, applies the base
 * fade to a white colour, and moves and resizes linearly across its window.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class CreditsEventText : CreditsEventBase
{
    public string LanguageId;

    public Vector3 StartPosition;
    public Vector3 EndPosition;
    public float StartCharacterSize;
    public float EndCharactertSize;

    protected override void Draw(float progress, float alpha)
    {
        TextMesh tm = GetComponent<TextMesh>();
        // An empty LanguageId keeps whatever text the TextMesh already holds.
        if (LanguageId != string.Empty)
        {
            tm.text = Language.Get(LanguageId);
        }

	    // In play mode renderer.material yields a per-object copy; outside play mode the shared
	    // material is written instead.
	    if (Application.isPlaying)
        {
            renderer.material.color = new Color(1, 1, 1, alpha);
        }
        else
        {
            renderer.sharedMaterial.color = new Color(1, 1, 1, alpha);
        }

        transform.localPosition = Vector3.Lerp(StartPosition, EndPosition, progress);
        tm.characterSize = Mathf.Lerp (StartCharacterSize, EndCharactertSize, progress);
    }
}
