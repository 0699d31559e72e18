/*
 * Wraps a grenade held by a unit. It exposes the explosion radius, adjusted by the unit's
 * parameters, and on use asks the master client over Photon to spawn the grenade at a target
 * position.
 */
using UnityEngine;

public class GrenadeItem : UsableItem
{
    private GrenadeItemConfig _GrenadeItemConfig;

    public GrenadeItem(string name, Unit unit)
        : base(name, unit)
    {
        _GrenadeItemConfig = _Config as GrenadeItemConfig;
    }

    public float GetRadius()
    {
        // The config's Radius is the base value, which the unit's GrenadeExplosionRadius parameter
        // can change.
        return Unit.GetParameterValue(ParameterType.GrenadeExplosionRadius, _GrenadeItemConfig.Radius);
    }

    public override void Use(Vector3 targetPos)
    {
        // Spawning happens on the master client. The RPC carries the thrower's view id, the
        // grenade config name and the target point, so the master can find the thrower and its
        // config.
        World.Instance.NetView.RPC("RPC_SpawnGrenade", PhotonTargets.MasterClient, Unit.NetView.viewID, _GrenadeItemConfig.Name, targetPos);

        base.Use(targetPos);
    }

    public GrenadeItemConfig GrenadeItemConfig
    {
        get
        {
            return _GrenadeItemConfig;
        }
    }

    /// <summary>
    /// A grenade adds no unit modifiers, so removal has nothing to undo.
    /// </summary>
    public override void Remove()
    {
    }
}
