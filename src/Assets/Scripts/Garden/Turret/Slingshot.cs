/*
 * Turret that runs the base shooting behaviour on each shot, then plays either a woosh at volume
 * 0.5 or a slingshot sound, chosen by PlayWoosh; with no fields of its own, its serialize hooks
 * stay empty.
 */
using UnityEngine;

public class Slingshot : BaseTurret
{
    public bool PlayWoosh;

    public override void OnShoot()
    {
        base.OnShoot();

        if (PlayWoosh)
        {
            Control.GetAudio().GetOneShotManager().PlayShortWoosh(transform.position, 0.5f);
        }
        else
        {
            Control.GetAudio().GetOneShotManager().PlaySlingshot(transform.position);
        }

    }

    public override string GetSerializationName()
    {
        return "Slingshot";
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
    }
}
