/*
 * An attack marker that spirals inward from a random start angle at the given speed, showing
 * counter-attack icons when the player is the target and attack icons otherwise.
 */
using System;
using UnityEngine;

public class SpiralAttack : BaseAttack
{
    private float StartAngle;
    private float Speed;
    private Texture2D NormalTexture;
    private Texture2D HoverTexture;

    public SpiralAttack(float speed, float duration, Fight fight, BaseCharacter target) : base(duration, fight, target)
    {
        // The start angle is random within 0 to 180 degrees, and attacks not aimed at the player
        // are shifted by 180, so each side starts in its own half of the circle.
        StartAngle = UnityEngine.Random.Range(0f, 180f);
        if (target != Control.GetPlayer())
            StartAngle += 180;
        Speed = speed;
        if (target == Control.GetPlayer())
        {
            NormalTexture = (Texture2D)Resources.Load("UI/Fight/CounterAttack");
            HoverTexture = (Texture2D)Resources.Load("UI/Fight/CounterAttackHover");
        }
        else
        {
            NormalTexture = (Texture2D)Resources.Load("UI/Fight/Attack");
            HoverTexture = (Texture2D)Resources.Load("UI/Fight/AttackHover");
        }
    }
    public override Texture2D GetTexture()
    {
        return NormalTexture;
    }

    public override Texture2D GetHoverTexture()
    {
        return HoverTexture;
    }

    public override Vector3 GetOffsetFromCenter()
    {
        // The angle in degrees grows with Progress times Duration times Speed; sine drives x and
        // cosine drives y, so angle 0 points straight up. The radius shrinks linearly to zero as
        // GetProgress reaches 1.
        float angle = (StartAngle + Progress* Duration * Speed) * Mathf.Deg2Rad;
        float radiusLength = Radius * (1- GetProgress());
        return new Vector3(Mathf.Sin(angle)*radiusLength, Mathf.Cos(angle) * radiusLength, 0);
    }
}
