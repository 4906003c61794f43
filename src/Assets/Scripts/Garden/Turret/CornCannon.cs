/*
 * Turret whose shot adds a short woosh at volume 0.2 to the base shooting behaviour; it stores no
 * fields of its own, so both serialize hooks stay empty.
 */
using UnityEngine;

public class CornCannon : BaseTurret
{
    public override void OnShoot()
    {
        base.OnShoot();

        Control.GetAudio().GetOneShotManager().PlayShortWoosh(transform.position, 0.2f);
    }

    public override string GetSerializationName()
    {
        return "CornCannon";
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
