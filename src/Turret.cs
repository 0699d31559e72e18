/*
 * Turret unit whose targeting and turning run on the server, while clients only ease their sprite
 * toward the angle the server streams. On the server Update drives two states: Idle searches for
 * the nearest enemy when the reaction timer runs out and, after a delay, turns back to the initial
 * angle; AttackTarget turns toward the target, fires once roughly aligned and periodically
 * retargets non-hero targets. TurnToAngle moves _Angle with a signed angular speed that
 * accelerates and brakes. Health and shield changes drive smoke, fire, sprite frames and the
 * shield overlay, and Start picks the config and level.
 */
using System;
using UnityEngine;

public class Turret : Unit
{
    private enum State
    {
        Idle,
        AttackTarget
    }

    /// <summary>
    /// Rates for currentAngularSpeed; positive speed raises the angle, which the code calls
    /// anticlockwise.
    /// </summary>
    private const float acceleration = 80f;
    private const float deceletation = 300f;
    private const float maxAngularSpeed = 80f;

    private const float changeTargetTime = 2.0f;
    private const float changeHeroTargetTime = 10.0f;
    /// <summary>
    /// Seconds an idle turret waits before turning back to _InitialAngle.
    /// </summary>
    private const float initAngleReturnTime = 3.0f;

    private const bool CLOCKWISE = true;
    private const bool ANTICLOCKWISE = false;

    public TurretType TurretType;
    public PackedSprite SpritePicture;
    public FireEffect SpriteFire;
    public GameObject ShieldEffectPrefab;

    /// <summary>
    /// Latest angle received from the server; clients lerp toward it in Update.
    /// </summary>
    private Quaternion _ServerRot = Quaternion.identity;

    private float initAngleReturnTimer;
    private float changeTargetTimer;
    private float currentAngularSpeed;

    private SpriteEffect _ShieldEffect;
    private TurretConfig _TurretConfig;
    private VisibilityEntityEntry _Target;
    private float _TargetAngularSpeed;
    private float _TargetAngle;
    private State _State;
    private float _AngularSpeed;
    private Effect _SmokeEffect;
    private float _InitialAngle;

	protected override void Awake()
    {
        _Cached = true;
		base.Awake();

        changeTargetTimer = changeTargetTime;
        initAngleReturnTimer = initAngleReturnTime;

        _BushSight = true;

        // Clients keep no active collider; collision work stays on the server.
        if(!World.IsServer)
        {
            collider.enabled = false;
        }

        _Angle = SpritePicture.transform.localEulerAngles.y;
        _InitialAngle = _Angle;

        Type = EntityType.Turret;

        // Only red turrets outside PVP show a danger zone when a hero enters sight;
        // RPC_CasheObject removes this handler under the same condition.
        if (!Config.PVP)
        {
            if (Team == TeamType.Red)
                OnEntryAddedEvent += OnEntryAddedHanlder;
        }

        name = InternalName = name + "_" + Team;

        KilledEvent += OnTurretWasKilled;

        if(World.IsServer)
            World.Instance.OnEndGame += OnEndGame;
	}

    private void OnEndGame()
    {
        enabled = false;
    }

    [RPC]
    public override void RPC_CasheObject()
    {
        // Undoes the Awake subscription, then switches off updates, UI, visibility and the shield
        // overlay; on the server the collider and zone trigger go as well.
        if (!Config.PVP)
        {
            if (Team == TeamType.Red)
                OnEntryAddedEvent -= OnEntryAddedHanlder;
        }

        enabled = false;

        GUICollider.gameObject.SetActive(false);
        VisibilityZone.gameObject.SetActive(false);
        _ShieldEffect.gameObject.SetActive(false);

        if (World.IsServer)
        {
            collider.enabled = false;
            VisibilityZone.ZoneTrigger.gameObject.SetActive(false);
        }
        _UIMapEntityBar.Hide(true);
    }

    protected override void OnShieldChanged(float oldValue, float curValue)
    {
        base.OnShieldChanged(oldValue, curValue);
        // RelativeShield drives the overlay alpha, so the overlay follows the shield value.
        _ShieldEffect.SetAlpha(RelativeShield);
    }
    
    private void OnTurretWasKilled(Entity killer)
    {
        SoundManager.Play(SoundEffectName.Destroy, Position);
        // Unsubscribing makes the sound and loss count run once even if KilledEvent fires again.
        KilledEvent -= OnTurretWasKilled;

        // A loss is counted only for a local hero on this turret's team.
        if (World.Instance.LocalHero != null && World.Instance.LocalHero.Team == this.Team)
        {
            World.Instance.LocalHero.Stats.TurretLooses++;
        }
    }

    protected override void Start()
    {
        base.Start();
        
		SpawnShieldEffect();

        _UIMapEntityBar.EnableShield(true);

        // TurretType maps onto three mount types; any unlisted value keeps Basement.
        var mountType = TurretMountType.Basement;

        switch (TurretType)
        {
            case TurretType.Basement:
                mountType = TurretMountType.Basement;
                break;
            case TurretType.BarrackBottom:
            case TurretType.BarrackTop:
                mountType = TurretMountType.Barrack;
                break;
            case TurretType.Bottom:
            case TurretType.Top:
                mountType = TurretMountType.Field;
                break;
        }

        Initialize(DataBase.TurretConfigs.Get(Team, mountType));
        // The team value picks the animation; frame 0 is the undamaged picture, as OnHealthChanged
        // shows.
        SpritePicture.PlayAnim((int)Team);
        SpritePicture.SetCurFrame(0);
        Hide(true);
        SetupLevel();
    }

	private void SpawnShieldEffect()
	{
		GameObject effect = (GameObject)Instantiate(ShieldEffectPrefab, Vector3.zero, Quaternion.identity);
		effect.transform.parent = transform;

        // The overlay sits 4 units up and slightly back from the turret.
        Vector3 vec = new Vector3(0, 4, -0.2f);
        effect.transform.localPosition = vec;
			
		_ShieldEffect = effect.GetComponent<SpriteEffect>();
        _ShieldEffect.Sprite.Start();
        _ShieldEffect.Sprite.PlayAnim(Team.ToString());
		
        // _ShieldEffect is assigned only here, from Start; OnShieldChanged and RPC_CasheObject use
        // it afterwards.
        _ShieldEffect.SetAlpha(RelativeShield);
    }
	    
	[RPC]
	public override void RPC_UpdateEffects(float angle, float healthDamage, float shieldDamage)
    {
        // The angle is a yaw in degrees with 0 along +z, as in AttackTarget; hit effects land at
        // 70 to 100 percent of the collider radius in that direction.
        float rad = angle * Mathf.Deg2Rad;
        Vector3 dir = new Vector3(Mathf.Sin(rad), 0, Mathf.Cos(rad));
        Vector3 position = TM.position + UnityEngine.Random.Range(0.7f, 1f) * ColliderRadius * dir;

		if (healthDamage != 0)
		{
                        CacheManager.Instance.Get(EffectName.MetalHit, position, Quaternion.Euler(0, angle, 0), true);            
		}

        if (shieldDamage != 0)
        {
                        CacheManager.Instance.Get(EffectName.HitShield, position, Quaternion.Euler(0, angle, 0), true);
        }

        // Death sound and explosion play on every call made while health is at or below zero.
        if (Health <= 0)
        {
            SoundManager.Play(_TurretConfig.SoundDeath, Position);
            CacheManager.Instance.Get(EffectName.Explosion, Position, Quaternion.identity, true);
        }
    }

    private void SetupLevel()
    {
        int level;
        if (Config.PVP)
        {
            var arenaConfig = DataBase.MissionPacks.ArenaConfig;
            // The level comes from the arena config in PVP, otherwise from the selected hero's
            // current mission, and is never below 1.
            level = Math.Max(1, Team == TeamType.Blue ? arenaConfig.BlueTurretLevel : arenaConfig.RedTurretLevel);
        }
        else
        {
            var missionPack = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero);
            var mission = missionPack.Get(Profile.Instance.CurrentMission);

            level = Math.Max(1, Team == TeamType.Blue ? mission.BlueTurretLevel : mission.RedTurretLevel);
        }
        
        _Level = level;
        UpdateLevelParameters();

        // Each armor parameter gets the config modifier with its value at this level.
        if (UnitConfig.Armors != null)
        {
            for (int i = 0; i < UnitConfig.Armors.Length; ++i)
            {
                var armor = UnitConfig.Armors[i];
                ParameterType parameter = ConfigHelper.GetArmorParameter(armor.ArmorType);
                GetParameter(parameter).Modify(this, armor.Parameter.Modifier, armor.Parameter.GetValue(level));
            }
        }
    }
    
    protected void Initialize(TurretConfig config)
    {
        base.Initialize(config);
        _TurretConfig = config;

        // Weapons with a shoot effect move under the rotating sprite at the fire sprite's spot, so
        // their effects spawn there and turn with the turret; the fire sprite is hidden.
        if(_Weapon.Config.ShootEffect != EffectName.None)
        {
            SpriteFire.SetVisible(false);
            _Weapon.transform.parent = SpritePicture.transform;
            _Weapon.transform.localPosition = SpriteFire.transform.localPosition;
            _Weapon.transform.localRotation = Quaternion.identity;
            _Weapon.transform.localScale = Vector3.one;
        }
    }

    protected override void Hide(bool value)
    {
        base.Hide(value);
    }

    protected override void OnHealthChanged(float oldValue, float curValue)
    {
        base.OnHealthChanged(oldValue, curValue);

        float max = GetParameterValue(ParameterType.HealthMax);

        // Smoke starts at 75 percent of max health and ends above it; fire burns from 50 percent
        // down to just above zero.
        if (_SmokeEffect == null && Health <= 0.75f * max)
        {
            _SmokeEffect = CacheManager.Instance.Get(EffectName.TowerSmoke, TM, false);
        }
        else if(_SmokeEffect != null && Health > 0.75f * max)
        {
            _SmokeEffect.EndLoopedEffect();
            _SmokeEffect = null;
        }
        if (!HasEffect(EffectName.TowerFire) && Health <= 0.5f * max && Health > 0)
        {
			AddEffect(EffectName.TowerFire, TM, true, this);
        }
        else if(HasEffect(EffectName.TowerFire))
        {
            if(Health > 0.5f * max || Health <= 0)
                RemoveEffect(EffectName.TowerFire, this);
        }

        // Frame 2 when health is exactly zero, frame 0 above half health, frame 1 otherwise;
        // SetCurFrame runs only when the frame differs.
        if(Health == 0f)
        {
            if(SpritePicture.GetCurAnim().GetCurPosition() != 2)
            {
                SpritePicture.SetCurFrame(2);
            }
        }
        else if(Health > 0.5f * max)
        {
            if(SpritePicture.GetCurAnim().GetCurPosition() != 0)
            {
                SpritePicture.SetCurFrame(0);
            }
        }
        else if(SpritePicture.GetCurAnim().GetCurPosition() != 1)
        {
            SpritePicture.SetCurFrame(1);
        }
    }

    protected override void Update()
    {
        if (!World.IsServer)
        {
            // Clients only ease the sprite toward the server angle, with changeHeroTargetTime as
            // the lerp rate of 10 per second.
            SpritePicture.transform.localRotation = Quaternion.Lerp(SpritePicture.transform.localRotation, _ServerRot, Time.deltaTime * changeHeroTargetTime);
            return;
        }

        base.Update();

        // The reaction countdown runs even while stunned; a stunned turret neither searches nor
        // turns.
        _NextReaction -= Time.deltaTime;

        if (Stunned)
            return;

        switch (_State)
        {
            case State.Idle:
                if (_NextReaction < 0)
                {
                    CalcNextReaction();

                    FindTarget();
                }
                // initAngleReturnTimer is reset only in AttackTarget when the target can no longer
                // be fired at, so after that the turret waits 3 seconds before turning back.
                if (_Angle != _InitialAngle)
                {
                    if (initAngleReturnTimer > 0)
                    {
                        initAngleReturnTimer -= Time.deltaTime;
                    }
                    else
                    {
                        TurnToAngle(_InitialAngle);
                    }
                }
                break;
            case State.AttackTarget:
                AttackTarget();
                break;
        }
    }

    public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Base data goes first and the angle last; the reading side follows the same order.
        base.OnPhotonSerializeView(stream, info);

        if (stream.isWriting)
        {
            stream.SendNext(_Angle);
        }
        else
        {
            _ServerRot = Quaternion.Euler(0, (float)stream.ReceiveNext(), 0);
        }
    }

    protected override void OnKilledByEntity(Entity victim, Entity killer)
    {
        base.OnKilledByEntity(victim, killer);

        if (_Target != null && _Target.Entity == victim)
            _Target = null;
    }

    private void FindTarget()
    {
        // Passes the visibility radius; a found target makes AttackTarget run from the next
        // Update.
        _Target = FindNearestEnemy(true, VisibilityZone.ZoneParams.Radius, false);

        if (_Target == null)
            return;

        _State = State.AttackTarget;
    }

    private void AttackTarget()
    {
        if (_Target == null || _Target.Entity == null || _Target.Entity.IsDead )
        {
            _State = State.Idle;
            _Target = null;
            return;
        }

        // Yaw toward the target in 0 to 360 degrees, 0 along +z, the same range as _Angle read
        // from the transform.
        Vector3 pos = _Target.Entity.TM.position - TM.position;
        float angle = Mathf.Rad2Deg * Mathf.Atan2(pos.x, pos.z);
        if (angle < 0)
            angle += 360;

        TurnToAngle(angle);

        if (CheckCanFire(_Weapon, _Target.Entity))
        {
            // The gap is wrapped across 0/360, so 359 versus 1 counts as 2.
            float difference = Math.Abs(_Angle - angle);
            if (difference > 180)
                difference = 360 - difference;

            // Fires when the gap is under 5 degrees plus speed times deltaTime; at speed 80 and
            // deltaTime 0.02 the allowance is 6.6 degrees.
            bool turnToAngle = (Math.Abs(currentAngularSpeed) * Time.deltaTime + 5f) > difference;

            if (CanAttack && turnToAngle)
            {
                // The Fire RPC reaches every peer, this one included, and plays the shot effect;
                // damage comes from _Weapon.Fire.
                NetView.RPC("Fire", PhotonTargets.All);
                _Weapon.Fire(_Target.Entity);
            }

            TryToChangeTarget();
        }
        else
        {
            // Losing the ability to fire drops the target and restarts the 3-second wait before
            // returning to the initial angle.
            _Target = null;
            _State = State.Idle;
            initAngleReturnTimer = initAngleReturnTime;
        }
    }

    private void TryToChangeTarget()
    {
        changeTargetTimer -= Time.deltaTime;
        if(changeTargetTimer <= 0)
        {
            changeTargetTimer = changeTargetTime;
            // Every 2 seconds a non-hero target is swapped for the nearest enemy within weapon
            // range, while heroes are kept. A null result sends the turret to Idle on the next
            // attack step.
            if (_Target != null && _Target.Entity.Type != EntityType.Hero)
            {
                _Target = FindNearestEnemy(true, _Weapon.Range, true);
            }
        }
    }

    [RPC]
    protected override void Fire()
    {
        base.Fire();
        _Weapon.PlayShootEffect();
    }

    private void OnEntryAddedHanlder(VisibilityEntityEntry entry)
    {
        if (entry.Entity.Type == EntityType.Hero && (entry.Entity as Hero).Owner != null)
        {
            // Sized from the visibility radius and placed at the turret's local position.
            Effect effect = CacheManager.Instance.Get(EffectName.DangerZone, TM.localPosition, Quaternion.identity, true) as Effect;
            effect.SetStartSize(2.7f * VisibilityZone.ZoneParams.Radius);
        }
    }

    private void TurnToAngle(float targetAngle)
    {
        // The current angle is moved into 0 to 360 and the gap wrapped into -180 to 180, so the
        // turret turns the short way: from 350 to 10 the gap is +20, not -340.
        float angle = _Angle;
        if (angle < 0)
            angle += 360;

        float delta = targetAngle - angle;
        if (delta < -180)
            delta += 360;
        else if (delta > 180)
            delta -= 360;

        if (delta > 0)
        {
            if (currentAngularSpeed >= 0)
            {
                // Stopping distance is speed squared over deceletation; at speed 80 that is about
                // 21.3 degrees, and inside it the turret brakes.
                var minimalTurnBreakingDistance = currentAngularSpeed * currentAngularSpeed / deceletation;
                if (Math.Abs(delta) > minimalTurnBreakingDistance)
                {
                    AccelerateAngularSpeed(ANTICLOCKWISE);
                }
                else
                {
                    DecelerateAngularSpeed(ANTICLOCKWISE);
                }
            }
            else
            {
                // Turning the wrong way first brakes toward zero; the flag names the direction
                // being braked.
                DecelerateAngularSpeed(CLOCKWISE);
            }

        }
        else if (delta < 0)
        {
            if (currentAngularSpeed <= 0)
            {
                var minimalTurnBreakingDistance = currentAngularSpeed * currentAngularSpeed / deceletation;
                if (Math.Abs(delta) > minimalTurnBreakingDistance)
                {
                    AccelerateAngularSpeed(CLOCKWISE);
                }
                else
                {
                    DecelerateAngularSpeed(CLOCKWISE);
                }
            }
            else
            {
                DecelerateAngularSpeed(ANTICLOCKWISE);
            }
        }

        // Speed is added once per call, not scaled by deltaTime; the sprite then lerps toward the
        // result by deltaTime and _Angle is read back from the transform.
        angle += currentAngularSpeed;

        SpritePicture.transform.localEulerAngles = Vector3.Lerp(SpritePicture.transform.localEulerAngles,new Vector3(0,angle,0),Time.deltaTime);

        _Angle = SpritePicture.transform.localEulerAngles.y;

    }
    
    private void AccelerateAngularSpeed(bool direction)
    {
        // At full speed nothing changes. Otherwise each step adds 80 times deltaTime, so one
        // second of acceleration from rest reaches full speed, and the result is clamped to plus
        // or minus 80.
        if (Math.Abs(currentAngularSpeed) == maxAngularSpeed)
        {
            return;
        }

        if (direction)
        {
            currentAngularSpeed -= acceleration * Time.deltaTime;
            if (Math.Abs(currentAngularSpeed) >= maxAngularSpeed)
            {
                currentAngularSpeed = -maxAngularSpeed;
            }
        }
        else
        {
            currentAngularSpeed += acceleration * Time.deltaTime;
            if (Math.Abs(currentAngularSpeed) >= maxAngularSpeed)
            {
                currentAngularSpeed = maxAngularSpeed;
            }
        }
    }
    
    private void DecelerateAngularSpeed(bool direction)
    {
        if (currentAngularSpeed == 0)
        {
            return;
        }

        // A step larger than the remaining speed snaps to zero instead of overshooting; at
        // deltaTime 0.02 a step is 6.
        if (Math.Abs(currentAngularSpeed) < deceletation * Time.deltaTime)
        {
            currentAngularSpeed = 0;
        }
        else
        {
            if (direction)
            {
                currentAngularSpeed += deceletation * Time.deltaTime;
            }
            else
            {
                currentAngularSpeed -= deceletation * Time.deltaTime;
            }
        }

    }
}
