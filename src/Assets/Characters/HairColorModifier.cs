/*
 * Sets the inherited hue, saturation and brightness offsets from the chosen hair colour once at
 * start, then asks the base class to rebuild its texture.
 */
using UnityEngine;

public class HairColorModifier : HSBModifier
{
    public enum HairColor
    {
        Brown,
        Blond,
        Black,
        Red
    }

    public HairColor Color;

    // Use this for initialization
    void Start()
    {
        UpdateHairColor();
    }

    private void UpdateHairColor()
    {
        switch (Color)
        {
            case HairColor.Black:
                {
                    Hue = -146;
                    Saturation = -6;
                    Brightness = -44;
                }
                break;
            case HairColor.Blond:
                {
                    Hue = 19;
                    Saturation = 17;
                    Brightness = 20;
                }
                break;
            case HairColor.Brown:
                {
                    Hue = 0;
                    Saturation = 0;
                    Brightness = 0;
                }
                break;
                case HairColor.Red:
                {
                    Hue = -10;
                    Saturation = 10;
                    Brightness = 20;
                }
                break;
        }
        // The rebuild runs after the switch so it uses the offsets just set; a Color outside the
        // four cases leaves the previous offsets unchanged.
        UpdateTexture();
    }
}
