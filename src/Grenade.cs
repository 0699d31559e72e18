/*
 * Networked grenade that flies on a timed arc to a target point and explodes there after Timer
 * seconds. Photon instantiation data supplies the owner, item and target, and OnPhotonInstantiate
 * starts the throw on every peer, while only the server computes damage. FixedUpdate counts down
 * and grows the sprite with height. At zero the server plays the effects, tells the other peers
 * through RPC_Explode, damages and buffs entities in the radius, and destroys the object over the
 * network.
 */
using System;
using UnityEngine;

public class Grenade : Projectile
{
    public const float Timer = 0.6f;
    private const float ScaleCoef = 0.3f;

    public PackedSprite Visual;
    public PhotonView NetView;

    private GrenadeItemConfig _Config;
    private Vector3 _Direction;
    private Vector3 _Speed;
    private Vector3 _TargetPos;
    private Damage _Damage;
    private float _Radius;
    private float _StartHeight = 1.5f;
    private float _Timer;

    public Grenade()
    {
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // The instantiation data is read as owner view ID, item ID, target position, so the
        // spawning side has to pack it in that order.
        int ownerID = (int)NetView.instantiationData[0];
        string itemId = (string)NetView.instantiationData[1];
        Vector3 target = (Vector3)NetView.instantiationData[2];
        
        var owner = PhotonNetwork.networkingPeer.GetPhotonView(ownerID).GetComponent<Unit>();

        _Config = (GrenadeItemConfig)DataBase.ItemConfigs[itemId];
        Init(owner);

        if (World.IsServer)
        {
            // _Damage is set only on the server; Server_Explode reads its Owner for every victim.
            _Damage = owner.CalculateDamage(_Config.GetDamages());
        }

        var radius = owner.GetParameterValue(ParameterType.GrenadeExplosionRadius, _Config.Radius);
        Throw(target, radius, itemId);
    }

    private void Throw(Vector3 target, float radius, string itemID)
    {
        Visual.Start();
        Visual.PlayAnim(itemID);

        _TargetPos = target;
        _Radius = radius;

        _TM.localPosition += _StartHeight * Vector3.up;

        // Calculate direction 
        _Direction = target - _TM.localPosition;
        _Direction.y = 0;

        float distance = _Direction.magnitude;
        if (distance > 0)
        {
            _Direction /= distance;
        }
        else
        {
            distance = 0.0001f;
            // A zero horizontal distance would break the angle formula, so a tiny distance along
            // +x keeps it finite.
            _Direction = new Vector3(distance,0,0);
        }

        // calculate rotation angle from direction
        float direction = Mathf.Rad2Deg * Mathf.Atan2(_Direction.x, _Direction.z);

        // calculate initial speed and rotation angle for throwing the item
        float gravity = Mathf.Abs(Physics.gravity.magnitude);
        // Solved so the grenade covers the horizontal distance in Timer seconds and returns to
        // launch height: horizontal speed becomes distance/Timer and vertical speed
        // Timer*gravity/2. For 3 units with gravity 9.81 that is 5 and about 2.94.
        float angle = Mathf.Atan(2 * distance / (Timer * Timer * gravity));

        float speed = Timer * gravity / (2 * Mathf.Cos(angle));
        
        // A negative pitch tilts forward upward, so the launch elevation is 90 degrees minus
        // angle.
        float rotation = Mathf.Rad2Deg * angle - 90;
        _Speed = speed * (Quaternion.Euler(rotation, direction, 0) * Vector3.forward);
        rigidbody.velocity = _Speed;
        rigidbody.angularVelocity = new Vector3(0, UnityEngine.Random.Range(-90, 90), 0);
    }

    protected override void Awake()
    {
        base.Awake();
        _TM.localScale = new Vector3(ScaleCoef, 1, ScaleCoef);
        _Timer = Timer;
        // The grenade keeps no collider of its own; damage comes only from the radius check at the
        // end.
        Destroy(collider);
    }

    private void FixedUpdate()
    {
        _Timer -= Time.fixedDeltaTime;
        if (_Timer >= 0)
        {
            // A kinematic body ignores physics, so the same ballistic motion is stepped by hand.
            if (rigidbody.isKinematic)
            {
                _Speed += Physics.gravity * Time.fixedDeltaTime;
                _TM.localPosition += Time.fixedDeltaTime * _Speed;
            }
            // Scale grows by one base size per 3 units above launch height and never drops below
            // the base: at height 4.5 the factor is 2, giving 0.6.
            var yscale = ScaleCoef * Mathf.Clamp(1 + (_TM.localPosition.y - _StartHeight) / 3, 1, 50);
            _TM.localScale = new Vector3(yscale, 1, yscale);
        }

        if (World.IsServer && _Timer <= 0)
        {
            // The server plays its own effects locally, since the RPC goes only to others. Disabled,
            // the grenade gets no more fixed steps before its destroy takes effect: it explodes once.
            enabled = false;
            Client_Explode();
            Server_Explode();
        }
    }

    [RPC]
    void RPC_Explode()
    {
        Client_Explode();
    }

    private void Client_Explode()
    {
        CacheManager.Instance.Get(_Config.VisualEffectID, _TargetPos, Quaternion.identity, true);
        SoundManager.Play(_Config.SoundEffectID, _TargetPos);
    }

    private void Server_Explode()
    {
        NetView.RPC("RPC_Explode", PhotonTargets.Others);

        var entities = World.Instance.GetEntities(_TargetPos, _Radius);

        for (int i = 0; i < entities.Count; ++i)
        {
            var entity = entities[i];
            Vector3 dist = entity.Position - _TargetPos;
            dist.y = 0;

            // Horizontal distance only; coef is 1 at the centre and 0 at the edge, so the
            // multiplier runs from 1 down to 0.5, and at half the radius it is 0.75.
            var coef = Mathf.Clamp01(1 - dist.magnitude / _Radius);

            // Each victim gets a fresh Damage: a shield scales the one it is given.
            _Damage = _Damage.Owner.CalculateDamage(_Config.GetDamages());
            _Damage.Multiplier = Mathf.Lerp(0.5f, 1f, coef);
            entity.ChangeHealth(_Damage);
            if(!entity.IsDead && _Config.BuffIDs != null)
            {
                for (int j = 0; j < _Config.BuffIDs.Length; ++j)
                {
                    entity.Buffs.Server_AddBuff(_Config.BuffIDs[j], _Damage.Owner);
                }
            }
        }

        // Removes the grenade on all peers once every victim has been handled.
        PhotonNetwork.Destroy(gameObject);
    }
}
