/*
 * Catapult turret that parents a visible pumpkin model to the shoot point when an attack starts.
 * When it fires, it spawns a PumpkinProjectile aimed at the target, removes the loaded model,
 * spends one ammo and plays the slingshot sound. Serialization uses a fixed name and version 1 and
 * writes no extra data.
 */
using UnityEngine;

public class PumpkinCatapult : BaseTurret
{
	public GameObject Pumpkin;

	private GameObject LoadedPumpkin;

    public override void OnShoot()
    {

		if (CurrentTarget != null)
		{
			DebugUtil.Log(DebugType.Normal);
			GameObject projectile = (GameObject)Instantiate(ProjectilePrefab);
			projectile.transform.position = ShootPosition.transform.position;
			// Faces the projectile along the line from the turret base to the target, including
			// any height difference.
			projectile.transform.rotation = Quaternion.LookRotation(CurrentTarget.transform.position - transform.position);
			projectile.GetComponent<PumpkinProjectile>().Shoot(CurrentTarget);

			CurrentAmmo--;
            OnAttackFire();

            Control.GetAudio().GetOneShotManager().PlaySlingshot(transform.position);
		}
    }

    protected override void OnAttackStart()
    {
        DebugUtil.Log(DebugType.Normal);

        LoadedPumpkin = (GameObject)Instantiate(Pumpkin);
        LoadedPumpkin.transform.parent = ShootPosition;
        LoadedPumpkin.transform.localPosition = Vector3.zero;
        LoadedPumpkin.transform.localRotation = Quaternion.identity;

    }

    protected override void OnAttackFire()
    {
        if (LoadedPumpkin != null)
        {
            Destroy(LoadedPumpkin);
        }
    }

    public override string GetSerializationName()
    {
        return "PumpkinCatapult";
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
