/*
 * An attack marker that slides horizontally at a fixed height, showing the counter-attack icon
 * when the player is the target.
 */
using UnityEngine;

public class LinearAttack : BaseAttack
{
    private float Height;
    private Texture2D NormalTexture;

    public LinearAttack(float duration, float height, Fight fight, BaseCharacter target) : base(duration, fight, target)
    {
        Height = height;
        Radius = 110;
        if (target == Control.GetPlayer())
            NormalTexture = (Texture2D)Resources.Load("UI/Fight/CounterAttack");
        else
            NormalTexture = (Texture2D)Resources.Load("UI/Fight/Attack");
    }
    public override Texture2D GetTexture()
    {
        return NormalTexture;
    }

    public override Texture2D GetHoverTexture()
    {
        return NormalTexture;
    }

    public override Vector3 GetOffsetFromCenter()
    {
        // With GetProgress at 0, x is -Radius; at 0.5, x is 0; at 1, x is +Radius (for Radius 110:
        // -110, 0, 110). For the player target the path is mirrored.
        float radiusLength = 2 * Radius * (1 - GetProgress());
        float xCoordinate = Radius - radiusLength;
        if (Target == Control.GetPlayer())
            xCoordinate *= -1;
        return new Vector3(xCoordinate, Height, 0);
    }
}
