/*
 * Server-side weapon logic for a unit: Fire picks targets by the config's mode and spreads the
 * config's projectiles over them, and each projectile rolls hit and critical chances and applies
 * damage to its targets at once. Timed bursts continue in Update, which acts only on the server,
 * until the projectiles run out or every target is gone. OnProjectileSpawned and OnFireEnd report
 * progress to the owner, and one optional callback can change the target list. Initialize has to
 * run first, since it creates the target list and the shared Damage object that every hit refills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    /// <summary>
    /// Receives the target list by ref, so it can add, remove or replace targets before a
    /// non-pierce shot.
    /// </summary>
    public delegate void ModifyTargetDelegate(ref List<Entity> entities);

    public Action OnFireEnd;
    public Action<Entity> BeforBulletHitEvent;
    public Action<Entity> AfterBulletHitEvent;

    private ModifyTargetDelegate _ModifyTargetCallback;

    private Unit _Owner;
    private WeaponConfig _Config;
    private Damage _Damage;

    private bool _Firing;
    private float _NextFire;
    /// <summary>
    /// Reused between shots; Fire clears it, and pierce shots replace it with the list World
    /// returns.
    /// </summary>
    private List<Entity> _Targets;

    private float _NextTimer;
    private int _RemainingProjectiles;

    private float _Range;

    public Action FireEvent;
    public Action OnProjectileSpawned;
    
    public Weapon()
    {


    }

    public void Update()
    {
        if (World.IsServer)
        {
            UpdateServer();
        }
    }

    private void UpdateServer()
    {
        if (!_Firing)
            return;

        // The backwards loop keeps RemoveAt from skipping the next entry; dead or destroyed
        // targets are dropped mid-burst.
        for (int i = _Targets.Count - 1; i >= 0; --i)
        {
            var t = _Targets[i];
            if (t == null || t.IsDead)
            {
                _Targets.RemoveAt(i);
            }
        }

        if (_Targets.Count == 0)
        {
            _Firing = false;
            if (OnFireEnd != null)
                OnFireEnd();
            return;
        }

        _NextFire -= Time.deltaTime;
        if (_NextFire <= 0)
        {
            // Adding the interval keeps leftover time, so a late frame does not stretch the burst.
            _NextFire += _NextTimer;
            SpawnProjectile(false);
        }
    }

    private void OnDisable()
    {
        // Disabling ends any burst without calling OnFireEnd.
        _Targets.Clear();
        _Firing = false;
        _NextFire = 0;
    }

    public void Initialize(string weaponID, Unit owner)
    {
        _Config = DataBase.WeaponConfigs.Get(weaponID);
        _Owner = owner;
        _Targets = new List<Entity>(8);

        _Damage = new Damage(_Owner);

        // Range follows the owner's WeaponRange parameter through its change event.
        var range = _Owner.GetParameter(ParameterType.WeaponRange);
        _Range = range.Value;
        range.ValueChangedEvent += RangeChangedHandler;
    }

    public WeaponConfig Config
    {
        get { return _Config; }
    }

    public float Range
    {
        get { return _Range; }
    }

    public bool CanWalk
    {
        get { return _Config.CanWalk; }
    }

    public void StopFire()
    {
        _Firing = false;
        _Targets.Clear();
        if (OnFireEnd != null)
            OnFireEnd();
    }

    public void SetModifyTargetDelegate(ModifyTargetDelegate callback)
    {
        // Pierce shots build their own target list and never call the callback; only one callback
        // may be set at a time.
        if (_Config.Pierce)
        {
            Debug.LogError(_Owner.InternalName + " can not modify target for pierce weapon");
            return;
        }

        if (callback == null)
        {
            Debug.LogError(_Owner.InternalName + " no delegate");
            return;
        }

        if (_ModifyTargetCallback != null)
        {
            Debug.LogError(_Owner.InternalName + " can not handle more than one modification");
            return;
        }
        _ModifyTargetCallback = callback;
    }

    public void RemoveModifyTargetDelegate()
    {
        if (_ModifyTargetCallback == null)
        {
            Debug.LogError(_Owner.InternalName + " no delegate to remove");
            return;
        }
        _ModifyTargetCallback = null;
    }

    public void Fire(Entity target)
    {
        if(FireEvent != null)
        {
            FireEvent();
        }
        _Targets.Clear();

        if (_Config.MultipleTargets)
        {
            FireAtTarget(target);

            // With exactly two projectiles and a sector, the second shot goes to a random other
            // enemy in the sector, or to the same target again when there is none.
            if (_Config.ProjectileCount == 2 && _Config.SectorAngle > 0)
            {
                _Owner.FindEnemiesInSector(_Config.SectorAngle, _Range, ref _Targets);
                _Targets.Remove(target);
                if(_Targets.Count == 0)
                {
                    FireAtTarget(target);
                }
                else
                {
                    int index = UnityEngine.Random.Range(0, _Targets.Count);
                    FireAtTarget(_Targets[index]);
                }
            }

            EndFire(true);
            return;
        }

        // Sector weapons hit each enemy found in the sector once.
        if (_Config.SectorAngle > 0)
        {
            _Owner.FindEnemiesInSector(_Config.SectorAngle, _Range, ref _Targets);

            for (int i = 0; i < _Targets.Count; ++i)
            {
                FireAtTarget(_Targets[i]);
            }
            EndFire(true);
            return;
        }

        if (_Config.Pierce)
        {
            var dir = target.Position - _Owner.Position;
            // Pierce takes the entities World returns for the owner's position, the direction to
            // the target, the range and the owner's team.
            _Targets = World.Instance.GetEntities(_Owner.Position, dir, _Range, _Owner.Team, false);
        }
        else
        {
            _Targets.Add(target);

            if (_ModifyTargetCallback != null)
                _ModifyTargetCallback(ref _Targets);
        }

        // The first projectile fires now; with ProjectileTime zero the rest follow in this call,
        // otherwise Update spawns one every ProjectileTime divided by AttackSpeed seconds, so 0.2
        // at attack speed 2 gives 0.1.
        _RemainingProjectiles = _Config.ProjectileCount;
        SpawnProjectile(_Config.ProjectileTime == 0);

        if (_RemainingProjectiles > 0)
        {
            if (_Config.ProjectileTime > 0)
            {
                var speed = 1 / _Owner.GetParameterValue(ParameterType.AttackSpeed);
                _NextTimer = _Config.ProjectileTime * speed;
                _NextFire = _NextTimer;
                _Firing = true;
            }
            else
            {
                while (_RemainingProjectiles > 0)
                {
                    SpawnProjectile(true);
                }
            }
        }
    }

    public void PlayShootEffect()
    {
        if (_Config.ShootEffect != EffectName.None)
        {
                        CacheManager.Instance.Get(_Config.ShootEffect, transform.position, transform.rotation, true);
        }

        if (_Config.TracerEffect != EffectName.None)
        {
                        CacheManager.Instance.Get(_Config.TracerEffect, transform.position, transform.rotation, true);
        }

        SoundManager.Play(_Config.Sound, transform.position);
    }

    private void SpawnProjectile(bool callbackOnLastProjectile)
    {
        --_RemainingProjectiles;

        for (int i = 0; i < _Targets.Count; ++i)
        {
            FireAtTarget(_Targets[i]);
        }

        // In timed bursts OnProjectileSpawned fires once per projectile; in instant bursts it
        // fires once, from EndFire after the last.
        if (!callbackOnLastProjectile && OnProjectileSpawned != null)
            OnProjectileSpawned();

        if (_RemainingProjectiles == 0)
        {
            EndFire(callbackOnLastProjectile);
        }
    }

    private void FireAtTarget(Entity target)
    {
        if (GetHit(target))
        {
            if (BeforBulletHitEvent != null)
                BeforBulletHitEvent(target);

            // The one shared Damage is refilled for every hit, so a handler that keeps it sees it
            // overwritten by the next hit.
            MakeDamage(target);
            target.ChangeHealth(_Damage);

            if (AfterBulletHitEvent != null)
                AfterBulletHitEvent(target);
        }
    }

    private void EndFire(bool callback = true)
    {
        if (callback && OnProjectileSpawned != null)
            OnProjectileSpawned();

        _Firing = false;
        if (OnFireEnd != null)
            OnFireEnd();
    }

    private void RangeChangedHandler(Entity entity, ParameterType parameterType, float oldValue, float newValue)
    {
        _Range = newValue;
    }

    private bool GetHit(Entity target)
    {
        bool hit = true;

        float accuracy = _Owner.GetParameterValue(ParameterType.WeaponAccuracy, _Config.Accuracy);
        accuracy = target.GetParameterValue(ParameterType.DecreaseAccuracy, accuracy);

        // Accuracy of 1 or more hits without a roll; 0.8 hits about 80 percent of the time, and a
        // miss calls SpawnDamageEffect with 0.
        if (accuracy < 1)
        {
            hit = UnityEngine.Random.Range(0f, 1f) <= accuracy;
            if (!hit)
            {
                World.Instance.SpawnDamageEffect(_Owner, target, 0, false);
            }
        }
        return hit;
    }

    private void MakeDamage(Entity target)
    {
        var criticalProbability = _Owner.GetParameterValue(ParameterType.WeaponCritical, _Config.CriticalProbability);
        criticalProbability = target.GetParameterValue(ParameterType.DecreaseCritical, criticalProbability);

        // Reset for each hit because _Damage is shared; a critical replaces the multiplier of 1
        // with the owner's critical multiplier after the target's DecreaseCriticalMultiplier
        // parameter.
        _Damage.Multiplier = 1;
        _Damage.Critical = false;

        if (criticalProbability > 0)
        {
            _Damage.Critical = UnityEngine.Random.Range(0f, 1f) <= criticalProbability;
            if (_Damage.Critical)
            {
                var criticalMultiplier = _Owner.GetParameterValue(ParameterType.WeaponCriticalMultiplier, _Config.CriticalMultiplier);
                criticalMultiplier = target.GetParameterValue(ParameterType.DecreaseCriticalMultiplier, criticalMultiplier);

                _Damage.Multiplier = criticalMultiplier;
            }
        }

        for (int i = 0; i < (int)DamageArmorType.Count; ++i)
        {
            DamageArmorType damageArmorType = (DamageArmorType)i;
            WeaponDamageConfig damageConfig = _Config.GetDamage(damageArmorType);
            if (damageConfig == null)
            {
                // Zeroed so this type's amount from an earlier hit does not carry over.
                _Damage.Damages[i].Amount = 0;
                continue;
            }

            ParameterType paramType = ConfigHelper.GetParameterDamage(damageArmorType);
            float damage = _Owner.GetParameterValue(paramType, damageConfig.DamageMax);
            
            if (_Config.ProjectileCount > 0)
            {
                // Damage is split over the projectiles and stored negative: 30 after owner
                // modifiers over 3 projectiles gives -10 per hit.
                damage /= _Config.ProjectileCount;
            }
            _Damage.Damages[i].Amount = -damage;
        }
    }
}
