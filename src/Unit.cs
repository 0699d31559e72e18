/*
 * A combat unit entity. Initialize registers its parameters, armor, skills, a child Weapon and its
 * visibility zone from a unit config, and level updates rescale health, attack speed and armor.
 * Fire sets a cooldown from attack speed, Update counts it down and CanAttack checks it. On the
 * server, damage becomes a direction that is sent to all clients, which spawn hit or death
 * effects. Item use takes two RPCs: a command goes to the master client, which checks the slot and
 * the unit and then tells all clients to use the item.
 */
using System;
using UnityEngine;

public class Unit : Entity, IPunObservable 
{
	/// <summary>
	/// These are the bounds of the random reaction delay that CalcNextReaction stores in
	/// _NextReaction.
	/// </summary>
	public const float ReactionMinTime = 0.04f;
	public const float ReactionMaxTime = 0.15f;

	/// <summary>
	/// Time left until the next shot. Update lowers it every frame, Fire resets it, and it can go
	/// negative.
	/// </summary>
	float _CooldownTimer;

	protected float _NextReaction;
    protected Weapon _Weapon;
    private UnitConfig _UnitConfig;
    private Inventory _Inventory;

    public Action<Unit, InventorySlot> GiveItemEvent;

	/// <summary>
	/// Order matters here. _UnitConfig must be set before AddWeaponParameters and
	/// AddArmorParameters read the weapon ID and armors from it.
	/// </summary>
	protected void Initialize( UnitConfig cfg )
	{
		AddParameter( ParameterType.GrenadePocketCapacity );
		AddParameter( ParameterType.AidKitPocketCapacity );

        this._Inventory = new Inventory(this);

        Initialize();
		this._UnitConfig = cfg;

        AddWeaponParameters();
        AddArmorParameters();


		AddParameter( ParameterType.AidKitUseMultiplier );
		AddParameter( ParameterType.GrenadeExplosionRadius );
		AddParameter( ParameterType.Stun, 1 );
		AddParameter( ParameterType.Invisibility, 1 );

		AddParameter( ParameterType.AttackSpeed );
		ParameterModifier regenerationParam = AddParameter( ParameterType.Regeneration );
		// Each of these four parameters gets a stackable absolute modifier equal to minus the
		// maximum health as read at this point.
		regenerationParam.Add( this, ParameterModifierType.AbsoluteStackable, -GetParameterValue( ParameterType.HealthMax ) );
		ParameterModifier burnParam = AddParameter( ParameterType.Burn );
		burnParam.Add( this, ParameterModifierType.AbsoluteStackable, -GetParameterValue( ParameterType.HealthMax ) );
		ParameterModifier poisonParam = AddParameter( ParameterType.Poison );
		poisonParam.Add( this, ParameterModifierType.AbsoluteStackable, -GetParameterValue( ParameterType.HealthMax ) );
		ParameterModifier bleedParam = AddParameter( ParameterType.Bleed );
		bleedParam.Add( this, ParameterModifierType.AbsoluteStackable, -GetParameterValue( ParameterType.HealthMax ) );

		// The starting visibility distance is the config zone radius. Later changes resize the
		// zone through VisibilityDistanceChangedHandler.
		ParameterModifier visParam = AddParameter( ParameterType.VisibilityDistance, _UnitConfig.VisibililtyZone.Radius );
		visParam.ValueChangedEvent += VisibilityDistanceChangedHandler;

		if( cfg.BattleSkills != null )
		{
			for( int i = 0; i < cfg.BattleSkills.Length; i++ )
			{
				Skills.Add( cfg.BattleSkills[i], _Level );
			}
		}

		// The weapon sits on a child object at zero local offset and rotation, so it moves and
		// turns with the unit.
		GameObject go = new GameObject( "Weapon_" + cfg.WeaponID );
		go.transform.parent = this.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		_Weapon = go.AddComponent<Weapon>();
		_Weapon.Initialize( cfg.WeaponID, this );
		_Weapon.OnProjectileSpawned += OnProjectileSpawned;

		this.VisibilityZone.ZoneParams = _UnitConfig.VisibililtyZone.Clone();
		
		InitFogOfWar();
    }

	private void VisibilityDistanceChangedHandler( Entity owner, ParameterType parameterType, float current, float newValue )
	{
		this.VisibilityZone.ZoneParams.Radius = newValue;
		// Fog-of-war setup runs again after the radius changes.
		InitFogOfWar();
	}

	private void AddWeaponParameters()
	{
		AddParameter( ParameterType.WeaponCritical );
		AddParameter( ParameterType.WeaponCriticalMultiplier );
		AddParameter( ParameterType.WeaponAccuracy );

		WeaponConfig weapCfg = DataBase.WeaponConfigs.Get( _UnitConfig.WeaponID );
		// The base weapon range comes from the weapon config named by the unit config's WeaponID.
		AddParameter( ParameterType.WeaponRange, weapCfg.Range );

		AddParameter( ParameterType.DecreaseCritical );
		AddParameter( ParameterType.DecreaseCriticalMultiplier );
		AddParameter( ParameterType.DecreaseAccuracy );

		AddParameter( ParameterType.DamagePure );
		AddParameter( ParameterType.DamagePhysical );
		AddParameter( ParameterType.DamageHeavy );
		AddParameter( ParameterType.DamageExplosion );
	}

	private void AddArmorParameters()
	{
		AddParameter( ParameterType.ArmorPure );
		AddParameter( ParameterType.ArmorPhysical );
		AddParameter( ParameterType.ArmorHeavy );
		AddParameter( ParameterType.ArmorExplosion );
		if( _UnitConfig.Armors != null )
		{
			for( int i = 0; i < _UnitConfig.Armors.Length; i++ )
			{
				ArmorConfig ac = _UnitConfig.Armors[i];
				var ptype = ConfigHelper.GetArmorParameter( ac.ArmorType );
				// Each armor entry adds its level-dependent value to the parameter matching its
				// armor type.
				GetParameter( ptype ).Add( this, ac.Parameter.Modifier, ac.Parameter.GetValue( _Level ) );
			}
		}
	}

	protected override void UpdateLevelParameters()
	{
		base.UpdateLevelParameters();

		if( !IsDead ) 
			Health = GetParameter( ParameterType.HealthMax ).Update( _UnitConfig.Health + (_Level - 1) * _UnitConfig.HealthPerLevel );

		float speed = _UnitConfig.AttackSpeed + (_Level - 1) * _UnitConfig.AttackSpeedPerLevel;
		GetParameter( ParameterType.AttackSpeed ).Update( speed );

		if( _UnitConfig.Armors != null )
		{
			for( int i = 0; i < _UnitConfig.Armors.Length; i++ )
			{
				ArmorConfig ac = _UnitConfig.Armors[i];
				var ptype = ConfigHelper.GetArmorParameter( ac.ArmorType );
				GetParameter( ptype ).Modify( this, ac.Parameter.Modifier, ac.Parameter.GetValue( _Level ) );
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		_Angle = this.transform.localEulerAngles.z;

		// Damage handling is subscribed only on the server, which then broadcasts effects.
		if( World.IsServer )
		{
			TakenDamageEvent += OnTakenDamageHandler;
		}
	}

	void OnTakenDamageHandler( Entity killer, float healthDamage, float shieldDamage, bool critical )
	{
		float damageAngle = 0;
		Vector3 dirToTarget;

		if( killer != null && killer.gameObject != null )
		{
			dirToTarget = killer.Position - this.Position;
			// Atan2 of x over z gives the yaw toward the attacker in degrees; an attacker straight
			// along +X gives 90. Without a live attacker the angle stays 0.
			damageAngle = Mathf.Atan2( dirToTarget.x, dirToTarget.z ) * Mathf.Rad2Deg;
		}

		NetView.RPC( "RPC_UpdateEffects", PhotonTargets.All, damageAngle, healthDamage, shieldDamage );
	}

    [RPC]
	public virtual void RPC_UpdateEffects( float angle, float healthDamage, float shieldDamage )
	{
		// Adding 180 turns the effect to point away from the attacker.
		Quaternion rot = Quaternion.Euler( 0, angle + 180, 0 );

		// Only a health of exactly zero picks one of two death effects at equal odds. Any other
		// value spawns a blood stroke.
		if( Health == 0 ) 
		{
			EffectName deathEffs = (EffectName)(UnityEngine.Random.Range( 0.0f, 1.0f ) > 0.5f ? 17 : 29);
			CacheManager.Instance.Get( deathEffs, TM.position, rot, true );
		}
		else
		{
			CacheManager.Instance.Get( EffectName.BloodStroke, TM.position, rot, true );
		}
	}

	protected override void Update()
	{
		base.Update();

		_CooldownTimer -= Time.deltaTime;
	}

	protected virtual void Fire()
	{
		float speed = _UnitConfig.AttackSpeed + (_Level - 1) * _UnitConfig.AttackSpeedPerLevel;
		// The cooldown is the inverse of attack speed, so a speed of 2 gives a cooldown of 0.5.
		_CooldownTimer = 1 / GetParameterValue( ParameterType.AttackSpeed, speed );
	}

	protected virtual void OnProjectileSpawned()
	{
	}

	protected bool CanAttack
	{
		// True once the cooldown has run out, including when it is exactly zero.
		get { return _CooldownTimer <= 0; }
	}

	protected bool CheckCanFire( Weapon weapon, Entity target )
	{
		// A target out of range always fails. If the range does not exceed the visibility
		// distance, personal visibility decides. Otherwise the shot needs no collider on layer 10
		// between the units.
		float range = weapon.Range;
		float sqrDistance = this.GetSqrDistance( target );
		if( sqrDistance <= range * range )
		{
			if( range <= GetParameterValue( ParameterType.VisibilityDistance ) )
			{
				return IsVisiblePersonally( target );
			}
			else
			{
				int layerMask = 1 << 10;

				Vector3 dir = target.Position - this.Position;

				// The ray length is the actual distance, so colliders beyond the target do not
				// block the shot.
				if( !Physics.Raycast( this.Position, dir, Mathf.Sqrt( sqrDistance ), layerMask ) )
				{
					return true;
				}
			}
		}

		return false;
	}

	protected void CalcNextReaction()
	{
		_NextReaction = UnityEngine.Random.Range( ReactionMinTime, ReactionMaxTime );
	}

	protected virtual void UpdateClient()
	{
	}

	public virtual void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
	{
	}

    public Weapon Weapon { get { return _Weapon; } }

    public UnitConfig UnitConfig { get { return _UnitConfig; } }

    public Inventory Inventory { get { return _Inventory; } }

    [RPC]
    public void RPC_Command_UseItem( byte slot, int targetViewID )
    {
        SlotType slotType = (SlotType)slot;

        // The receiver checks the command: empty or non-usable slots are logged and dropped before
        // anything is broadcast.
        if( this._Inventory[slotType].IsEmpty )
        {
            UnityEngine.Debug.LogWarning( this.name + "::RPC_Command_UseItem empty " + slotType );
            return;
        }

        if( !(_Inventory[slotType] is UsableSlot) )
        {
            UnityEngine.Debug.LogWarning( this.name + "::RPC_Command_UseItem wrong slotType = " + slotType );
            return;
        }

        if( !IsDead && !Stunned )
        {
            Entity target = Entity.GetEntity( targetViewID );

            // A dead target is ignored without a log. The event fires before the broadcast.
            if( !target.IsDead )
            {
	            if( UseItemOnTargetEvent != null )
	            {
	                InventorySlot invSlot = _Inventory[slotType];
		            UseItemOnTargetEvent( this, invSlot.Item.Name, target );
	            }
                // Every client then applies the item through RPC_UseItem.
                NetView.RPC( "RPC_UseItem", PhotonTargets.All, slot, targetViewID );
            }
        }
    }

    [RPC]
    public void RPC_Command_UseItem( byte slot, Vector3 targetPos )
    {
        SlotType slotType = (SlotType)slot;
        if( this._Inventory[slotType].IsEmpty )
        {
            UnityEngine.Debug.LogWarning( this.name + "::RPC_Command_UseItem empty " + slotType );
            return;
        }

        if( !(_Inventory[slotType] is UsableSlot) )
        {
            UnityEngine.Debug.LogWarning( this.name + "::RPC_Command_UseItem wrong slotType = " + slotType );
            return;
        }

        // Area use skips the target check and only needs the user to be alive and not stunned.
        if( !IsDead && !Stunned )
        {
	        if( UseItemOnAreaEvent != null )
	        {
	            InventorySlot invSlot = _Inventory[slotType];
		        UseItemOnAreaEvent( this, invSlot.Item.Name, targetPos );
	        }
            NetView.RPC( "RPC_UseItem", PhotonTargets.All, slot, targetPos );
        }
    }

    [RPC]
    public void RPC_UseItem( byte slot, int viewID )
    {
        SlotType slotType = (SlotType)slot;
        Entity targetEntity = Entity.GetEntity( viewID );

        (_Inventory[slotType] as UsableSlot).Use( targetEntity );
    }

    [RPC]
    public void RPC_UseItem( byte slot, Vector3 targetPos )
    {
        SlotType slotType = (SlotType)slot;

        (_Inventory[slotType] as UsableSlot).Use( targetPos );
    }

    public void UseItemOnSelf( SlotType slotType )
    {
        if( Inventory[slotType].IsEmpty )
            return;

        var cfg = _Inventory[slotType].Item.Config as UsableItemConfig;
        // Only target-aimed items that may apply to self are sent, with this unit's own view ID as
        // the target.
        if( cfg.Restriction.AimType == AimType.Target && cfg.Restriction.ApplyToSelf )
        {
            NetView.RPC( "RPC_Command_UseItem", PhotonTargets.MasterClient, (byte)slotType, NetView.viewID );
        }
    }

    /// <summary>
    /// Use item from world position
    /// </summary>
    public bool UseItem( Vector3 worldPos, SlotType slotType )
    {
        Item item = Inventory[slotType].Item;
        var cfg = item.Config as UsableItemConfig;
        // A target item needs an entity at the position, else the method returns false. An area
        // item always sends the position and returns true. Any other aim type returns false.
        switch( cfg.Restriction.AimType )
        {
            case AimType.Target:
                {
                    var entity = World.Instance.GetEntity( worldPos );
                    if( entity != null )
                    {
                        NetView.RPC( "RPC_Command_UseItem", PhotonTargets.MasterClient, (byte)slotType, entity.NetView.viewID );
                        return true;
                    }
                }
                break;

            case AimType.Area:
                NetView.RPC( "RPC_Command_UseItem", PhotonTargets.MasterClient, (byte)slotType, worldPos );
                return true;
        }
        return false;
    }

    [RPC]
    void RPC_AddGarmentItem( string itemName )
    {
        // Adds the item by name without raising GiveItemEvent, unlike GiveItem.
        _Inventory.AddItem( itemName );
    }

    public void GiveItem( string itemID )
    {
        // GiveItemEvent receives the slot that AddItem returns.
        var s = this.Inventory.AddItem( itemID );
        if( GiveItemEvent != null )
		{
			GiveItemEvent( this, s );
		}
    }
}
