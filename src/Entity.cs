/*
 * Represents a networked unit whose authoritative state lives on the server (World.IsServer) and
 * is mirrored to other peers through Photon RPCs. The Health and Shield setters write only on the
 * server and then broadcast RPC_ChangeHealth and RPC_ChangeShield, which every peer uses to
 * refresh its stored and relative values. Damage enters through ChangeHealth, which drains the
 * shield first, scales what is left, and reaches HandleDeath and Killed when health lands on zero.
 * Behaviors sit in a list whose slot index doubles as their byte network ID. On the server,
 * per-team lists of entities inside the visibility trigger are raycast periodically, and counters
 * on each seen entity become a team bitmask sent through RPC_SyncVisibility.
 */
using System;
using System.Collections.Generic;
using Rpg.Behavior;
using UnityEngine;
using Random = UnityEngine.Random;
using Trigger = UnityEngine.Collider;

public class Entity : MonoBehaviour, IObject
{
	/// <summary>
	/// Update adds up frame time and runs regeneration in fixed 0.2 s steps; each step adds 0.2 ×
	/// the per-second rate, so a ShieldRegeneration of 10 adds 2 shield per step.
	/// </summary>
	private const float RegenDeltaTime = 0.2f;

	[HideInInspector] public String InternalName;
	/// <summary>
	/// Cast to int and used as an index into the three-slot per-team arrays, so its numeric value
	/// must stay below 3.
	/// </summary>
	public TeamType Team;
	public EntityType Type;
	public float ColliderRadius;
	/// <summary>
	/// When set, ChangeHealth(Damage) returns false at once, Awake hides the map bar, and
	/// LateUpdate skips caching the angle; RPC_SyncInvulnerable changes it on every peer.
	/// </summary>
	public bool Invulnerable;
	/// <summary>
	/// When true, UpdateVisibility ignores the bush distance rules and always decides by raycast.
	/// </summary>
	protected bool _BushSight;
	public bool Stationary;

	protected ActionName _Action;

	public System.Action<ActionName> ActionChangedEvent;

	public ActionName Action
	{
		get { return _Action; }
	}

	public System.Action<AuraBehavior> AuraAddedEvent;

	/// <summary>
	/// Stores nothing and only forwards the aura to AuraAddedEvent, so with no subscribers the call
	/// has no effect.
	/// </summary>
	public void AddAura(AuraBehavior auraBehavior)
	{
		if (AuraAddedEvent != null)
		{
			AuraAddedEvent(auraBehavior);
		}
	}

	public System.Action<AuraBehavior> AuraRemovedEvent;

	/// <summary>
	/// Like AddAura, it only notifies AuraRemovedEvent subscribers.
	/// </summary>
	public void RemoveAura(AuraBehavior auraBehavior)
	{
		if (AuraRemovedEvent != null)
		{
			AuraRemovedEvent(auraBehavior);
		}
	}

	private int _Guid;

	public int GUID
	{
		get { return _Guid; }
	}

	/// <summary>
	/// MakeLayerMask adds layer 11 to visibility raycasts only when neither the observer nor the
	/// target has this flag set.
	/// </summary>
	public bool FOW_Attached;
	public VisibilityZone VisibilityZone;
	public Collider GUICollider;

	/// <summary>
	/// Starts at 1; nothing in this class changes it, and UpdateLevelParameters passes it on to the
	/// skills.
	/// </summary>
	protected int _Level = 1;

	#region IObject implementation

	/// <summary>
	/// Every health, shield, visibility and removal broadcast goes through this view, so it must be
	/// assigned before the server first changes Health or Shield.
	/// </summary>
	public PhotonView NetView;
	/// <summary>
	/// Raised by Killed with (victim, killer); each observer that adds this entity to its range
	/// lists subscribes OnKilledByEntity here, and unsubscribes when the entry is removed.
	/// </summary>
	public System.Action<Entity, Entity> OnKilled;

	#endregion

	#region members

	/// <summary>
	/// Cached in Awake; Position, Forward, Rotation and every distance check read it, so they need
	/// Awake to have run first.
	/// </summary>
	[HideInInspector] public Transform TM;

	public Rpg.Behavior.Skills Skills
	{
		get { return _Skills; }
	}

	#region controllers

	private EntityEffectController _EffectController;
	private List<Rpg.Behavior.Behavior> _Behaviors;
	private Rpg.Behavior.Buffs _Buffs;
	private Rpg.Behavior.Skills _Skills;

	#endregion

	#endregion

	#region events

	public System.Action<Entity, float, float> OnMadeDamage;
	/// <summary>
	/// Arguments are the attacker, the health change (0 when the shield absorbed everything,
	/// negative otherwise), the absolute pre-shield damage when a shield existed (else 0), and the
	/// critical flag.
	/// </summary>
	public System.Action<Entity, float, float, bool> TakenDamageEvent;
	public System.Action<Entity> OnMadeKill;
	public System.Action<Entity> KilledEvent;
	public System.Action<Entity, string, Entity> UseItemOnTargetEvent;
	public System.Action<Entity, string, Vector3> UseItemOnAreaEvent;

	#endregion

	private static bool ShowHealthBars = true;

	#region public properties

	/// <summary>
	/// Local rather than world position; every distance and angle check in this class compares
	/// localPosition values.
	/// </summary>
	public Vector3 Position
	{
		get { return TM.localPosition; }
	}

	public Vector3 Forward
	{
		get { return TM.forward; }
	}

	public Quaternion Rotation
	{
		get { return TM.localRotation; }
	}

	#endregion

	#region initializing

	protected UIMapEntityBar _UIMapEntityBar;

	/// <summary>
	/// Hides the visibility zone visual for entities not on the local player's team; it does not
	/// call Initialize.
	/// </summary>
	public void Init(TeamType team, EntityType type)
	{
		Team = team;
		Type = type;
		if (Team != World.LocalTeam)
		{
			VisibilityZone.EnableVisual(false);
		}
	}

	private float _RegenTimer;

	/// <summary>
	/// Only the server re-levels inherited skills; clients receive skill changes through
	/// RPC_AddSkill and RPC_UpdateSkillLevel.
	/// </summary>
	protected virtual void UpdateLevelParameters()
	{
		if (World.IsServer)
		{
			_Skills.UpdateInheritLevelSkills(Level);
		}
	}

	/// <summary>
	/// Needs the map bar created in Awake. It registers Experience, HealthMax, ShieldMax and
	/// ShieldRegeneration with base value 0 and hooks the max handlers, so later changes to either
	/// maximum rescale current health or shield.
	/// </summary>
	protected void Initialize()
	{
		// Starts at 1 rather than 0 so IsDead, which tests for exactly 0, is false before real
		// health arrives; written to the field, so no RPC is sent.
		_Health = 1f;
		AddParameter(ParameterType.Experience);
		ParameterModifier mod = AddParameter(ParameterType.HealthMax);
		mod.ValueChangedEvent += HealthMaxChangedHandler;
		mod = AddParameter(ParameterType.ShieldMax);
		mod.ValueChangedEvent += ShieldMaxChangedHandler;
		mod = AddParameter(ParameterType.ShieldRegeneration);
		// Adds an absolute stackable entry with this entity as source; ShieldMaxChangedHandler
		// later rewrites that same entry to minus the new maximum and re-evaluates the rate
		// against it.
		mod.Add(this, ParameterModifierType.AbsoluteStackable, -GetParameterValue(ParameterType.ShieldMax));
		_EffectController = new EntityEffectController(this);
		_Behaviors = new List<Rpg.Behavior.Behavior>();
		_Buffs = new Rpg.Behavior.Buffs(this);
		_Skills = new Rpg.Behavior.Skills(this);
		_UIMapEntityBar.Setup(this, Type == EntityType.Turret, Type == EntityType.Turret || Type == EntityType.Hero);
	}

	#endregion

	public List<Rpg.Behavior.Behavior> Behaviors
	{
		get { return _Behaviors; }
	}

	public Rpg.Behavior.Buffs Buffs
	{
		get { return _Buffs; }
	}

	#region RPC methods

	/// <summary>
	/// GetEntity maps a viewID of -1 to a null target, so a buff can be added without a target
	/// entity.
	/// </summary>
	[RPC]
	public void RPC_Client_AddBuff(int viewID, String id, byte level)
	{
		Entity target = GetEntity(viewID);
		Buffs.Client_AddBuff(id, target, level);
	}

	/// <summary>
	/// Returns null for the -1 sentinel, for an unknown view ID, and for a view whose object has no
	/// Entity component.
	/// </summary>
	public static Entity GetEntity(int viewID)
	{
		if (viewID == -1)
			return null;

		PhotonView pv = PhotonNetwork.networkingPeer.GetPhotonView(viewID);
		var entity = pv != null ? pv.GetComponent<Entity>() : null;
		return entity;
	}

	/// <summary>
	/// Reuses the first null slot, otherwise appends, and passes the slot to Init; the slot is the
	/// byte ID used in behavior RPCs. Example: [A, null, C] puts the new behavior at 1, and [A, B]
	/// appends it at 2. Past index 255 an error is logged, but the behavior is still added.
	/// </summary>
	public void AddBehavior(Rpg.Behavior.Behavior behavior)
	{
		int index = -1;
		for (int i = 0; i < _Behaviors.Count; i++)
		{
			if (_Behaviors[i] == null)
			{
				_Behaviors[i] = behavior;

				index = i;
				break;
			}
		}
		if (index == -1)
		{
			_Behaviors.Add(behavior);
			index = _Behaviors.Count - 1;
		}

		if (index > 255)
		{
			Debug.LogError("Too many behaviours on " + name);
		}

		behavior.Init(this, index);
	}

	[RPC]
	public void RPC_AddChildBehavoirContainers(byte behaviourID, int viewID)
	{
		Entity entity = GetEntity(viewID);
		_Behaviors[behaviourID].AddChildBehavoirContainers(entity);
	}

	/// <summary>
	/// The byte ID must match the server's slot order on every peer; an out-of-range index only
	/// logs an error.
	/// </summary>
	[RPC]
	public void RPC_ApplyBehaviourToEntity(byte behaviourID, int viewID)
	{
		if (behaviourID < _Behaviors.Count)
		{
			_Behaviors[behaviourID].ApplyToEntity(viewID);
		}
		else
		{
			Debug.LogError(InternalName + "::RPC_ApplyBehaviourToEntity index " + behaviourID + " of " + _Behaviors.Count);
		}
	}

	[RPC]
	public void RPC_RemoveBehaviourFromEntity(byte behaviourID, int viewID)
	{
		if (behaviourID < _Behaviors.Count)
		{
			_Behaviors[behaviourID].RemoveFromEntity(viewID);
		}
		else
		{
			Debug.LogError(InternalName + "::RPC_RemoveBehaviourFromEntity index " + behaviourID + " of " + _Behaviors.Count);
		}
	}

	/// <summary>
	/// ActivatableBehavior takes the state by plain assignment and StateBehavior through
	/// Client_ChangeState; ActivatableBehavior is tested first, and any other behavior type is
	/// ignored with no log.
	/// </summary>
	[RPC]
	public void RPC_BehaviourState(byte index, byte state)
	{
		if (index >= _Behaviors.Count)
		{
			Debug.LogError(InternalName + "::RPC_BehaviourState " + index + " of " + _Behaviors.Count);
			return;
		}
		if (_Behaviors[index] == null)
		{
			Debug.LogError(InternalName + "::RPC_BehaviourState is null " + index + " of " + _Behaviors.Count);
			return;
		}
		var behavior = _Behaviors[index];
		if (behavior is ActivatableBehavior)
		{
			(behavior as ActivatableBehavior).State = (BehaviorState) state;
		}
		else if (behavior is StateBehavior)
		{
			(behavior as StateBehavior).Client_ChangeState((BehaviorState) state);
		}
	}

	/// <summary>
	/// Only ActivatableBehavior has a cooldown timer; any other type at the slot logs an error and
	/// is left unchanged.
	/// </summary>
	[RPC]
	public void RPC_BehaviourCooldown(byte index, float timer)
	{
		if (index >= _Behaviors.Count)
		{
			Debug.LogError(InternalName + "::RPC_BehaviourState " + index + " of " + _Behaviors.Count);
			return;
		}
		if (_Behaviors[index] == null)
		{
			Debug.LogError(InternalName + "::RPC_BehaviourState is null " + index + " of " + _Behaviors.Count);
			return;
		}
		var behavior = _Behaviors[index];
		if (behavior is ActivatableBehavior)
		{
			(behavior as ActivatableBehavior).SetCooldownTimer(timer);
		}
		else
		{
			Debug.LogError(InternalName + "::RPC_BehaviourCooldown is not ActivatableBehavior");
		}
	}

	/// <summary>
	/// Mirrors a StateBehavior count change on this peer; any other type logs an error.
	/// </summary>
	[RPC]
	public void RPC_BehaviourState_ChageCount(byte index, byte count)
	{
		if (index >= _Behaviors.Count)
		{
			Debug.LogError(InternalName + "::RPC_BehaviourState_ChageCount " + index + " of " + _Behaviors.Count);
			return;
		}
		if (_Behaviors[index] == null)
		{
			Debug.LogError(InternalName + "::RPC_BehaviourState_ChageCount is null " + index + " of " + _Behaviors.Count);
			return;
		}
		var behavior = _Behaviors[index];
		if (behavior is StateBehavior)
		{
			(behavior as StateBehavior).Client_ChangeCount(count);
		}
		else
		{
			Debug.LogError(InternalName + "::RPC_BehaviourState_ChageCount is not StateBehavior");
		}
	}

	[RPC]
	public void RPC_AddSkill(string id, byte level)
	{
		_Skills.Add_Client(id, level);
	}

	[RPC]
	public void RPC_UpdateSkillLevel(string id, byte level)
	{
		_Skills.GetSkill(id).Level = level;
	}

	[RPC]
	public void RPC_RemoveSkill(string id)
	{
		_Skills.Remove_Client(id);
	}

	#endregion

	public int Level
	{
		get { return _Level; }
	}

	/// <summary>
	/// EffectName.None is a no-op. Looped effects are skipped when no subscriber is given, because
	/// RemoveEffect finds effects by name and subscriber.
	/// </summary>
	public void AddEffect(EffectName effectName, Transform tm, bool disposeOnEnd, IObject subscriber = null)
	{
		if (effectName == EffectName.None)
			return;

		EffectDesc desc = CacheManager.Instance.EffectDescs[(int) effectName];
		if (desc.Looped && subscriber == null)
			return;

		_EffectController.AddEffect(effectName, subscriber, tm, disposeOnEnd);
	}

	/// <summary>
	/// The controller is set to null once Killed tears the entity down, so later removals only log
	/// a warning.
	/// </summary>
	public void RemoveEffect(EffectName effectName, IObject subscriber)
	{
		if (_EffectController == null)
		{
			Debug.LogWarning("Entity | RemoveEffect " + name + " hasn't _EffectController!");
			return;
		}
		_EffectController.RemoveEffect(effectName, subscriber);
	}

	public bool HasEffect(EffectName name)
	{
		return _EffectController.HasEffect(name);
	}

	#region parameter callbacks

	/// <summary>
	/// On the server, keeps the health ratio when the maximum changes. Example: 50 of 100 with a
	/// new max of 150 gives 50 × 150 / 100 = 75. From an old max of 0, health becomes the new
	/// maximum. Every peer then re-bases Regeneration on the new maximum, if that parameter exists.
	/// </summary>
	private void HealthMaxChangedHandler(Entity owner, ParameterType type, float oldValue, float newValue)
	{
		if (World.IsServer)
		{
			if (oldValue > 0)
			{
				Health *= newValue/oldValue;
			}
			else
			{
				Health = newValue;
			}
		}

		if (HasParameter(ParameterType.Regeneration))
		{
			var mod = GetParameter(ParameterType.Regeneration);
			mod.Modify(this, ParameterModifierType.AbsoluteStackable, -newValue);
			mod.Update(newValue);
		}
	}

	/// <summary>
	/// Same ratio rule for the shield: 20 of 40 with a new max of 60 gives 30. The
	/// ShieldRegeneration entry is then rewritten to minus the new maximum and re-evaluated.
	/// </summary>
	private void ShieldMaxChangedHandler(Entity entity, ParameterType type, float oldValue, float newValue)
	{
		if (World.IsServer)
		{
			Shield = oldValue > 0 ? Shield*newValue/oldValue : newValue;
		}

		if (HasParameter(ParameterType.ShieldRegeneration))
		{
			var shieldRegenMod = GetParameter(ParameterType.ShieldRegeneration);
			shieldRegenMod.Modify(this, ParameterModifierType.AbsoluteStackable, -newValue);
			shieldRegenMod.Update(newValue);
		}
	}

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Visibility arrays and the shield delay timer are created only on the server, so on clients
	/// _EntitiesInRange and _VisibilityCounter stay null.
	/// </summary>
	protected virtual void Awake()
	{
		_Guid = IDObject.GetID();
		TM = transform;
		if (World.IsServer)
		{
			// One slot per team index.
			_VisibilityCounter = new int[3];
			_EntitiesInRange = new VisibilityEntityEntries[3];
			for (int i = 0; i < _EntitiesInRange.Length; i++)
			{
				_EntitiesInRange[i] = new VisibilityEntityEntries();
			}
			// Starting at the full delay lets shield regeneration begin without waiting for a
			// first hit.
			_DamageTakeTimer = DataBase.CommonConfig.ShieldStartRegenTime;
		}
		_UIMapEntityBar = CommonUtils.CreateGameObject<UIMapEntityBar>(CacheManager.Instance.UIMapUnitPanelPrefab);
		_UIMapEntityBar.Setup(this, false, Type == EntityType.Hero || Type == EntityType.Turret);

		if (Invulnerable)
		{
			_UIMapEntityBar.Hide(true);
		}
	}

	/// <summary>
	/// The map bar is a separate object, so it is destroyed here along with the entity.
	/// </summary>
	private void OnDestroy()
	{
		if (_UIMapEntityBar != null)
			Destroy(_UIMapEntityBar.gameObject);
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// Server subscriptions are added only when BuildTrigger creates a new trigger, so calling this
	/// again does not subscribe the handlers twice.
	/// </summary>
	protected virtual void InitFogOfWar()
	{
		if (VisibilityZone == null)
			return;

		if (VisibilityZone.ZoneParams == null)
		{
			Debug.LogError(name + " no visibility");
		}

		if (World.IsServer)
		{
			bool createEventSubscribers = VisibilityZone.ZoneTrigger == null;
			VisibilityZone.BuildTrigger();

			if (createEventSubscribers)
			{
				VisibilityZone.ZoneTrigger.EnterEvent += EnterVisibilityZoneHandler;
				VisibilityZone.ZoneTrigger.ExitEvent += ExitVisibilityZoneHandler;
			}
		}

		VisibilityZone.ParentTM = transform;
		VisibilityZone.Build();

		if (Team != World.LocalTeam)
		{
			VisibilityZone.EnableVisual(false);
		}
	}

	/// <summary>
	/// A value of 1 counts as not stunned. An entity without the Stun parameter reads 0 and so
	/// counts as stunned.
	/// </summary>
	public bool Stunned
	{
		get { return GetParameterValue(ParameterType.Stun) != 1; }
	}

	public bool Invisible
	{
		get { return GetParameterValue(ParameterType.Invisibility) != 1; }
	}

	/// <summary>
	/// Runs only on the server. Visibility raycasts are throttled inside UpdateRaycast;
	/// regeneration runs at most one 0.2 s step per frame and keeps the remainder. Example: a 0.5 s
	/// frame runs one step and leaves 0.3, so the next frame runs another.
	/// </summary>
	protected virtual void Update()
	{
		if (!World.IsServer)
			return;

		UpdateRaycast();
		_RegenTimer += Time.deltaTime;
		if (_RegenTimer >= RegenDeltaTime)
		{
			_RegenTimer -= RegenDeltaTime;
		}
		else
			return;
		// ChangeHealth(Damage) resets this timer on every hit, including fully absorbed ones;
		// shield regeneration waits until it reaches ShieldStartRegenTime.
		_DamageTakeTimer += RegenDeltaTime;
		if (_DamageTakeTimer >= DataBase.CommonConfig.ShieldStartRegenTime && HasParameter(ParameterType.ShieldMax) && HasParameter(ParameterType.ShieldRegeneration))
		{
			float shieldRegeneration = RegenDeltaTime*GetParameterValue(ParameterType.ShieldRegeneration);
			Shield += shieldRegeneration;
		}
		if (HasParameter(ParameterType.HealthMax))
		{
			float regen = 0;
			if (HasParameter(ParameterType.Regeneration))
			{
				regen += RegenDeltaTime*GetParameterValue(ParameterType.Regeneration);
			}

			// Called even when regen is 0, because the Health setter ignores unchanged values; a
			// negative rate can bring health to 0 and call HandleDeath with the entity as its own
			// killer.
			ChangeHealth(this, regen);
		}
	}

	private void UpdateParameter(ParameterType parameter, int index)
	{
	}

	/// <summary>
	/// Behaviors tick at the physics rate, separately from the regeneration steps in Update.
	/// </summary>
	void FixedUpdate()
	{
		UpdateBehaviours();
	}

	protected void UpdateBehaviours()
	{
		if (World.IsServer)
		{
			Server_UpdateBehaviors(Time.fixedDeltaTime);
		}
		else
		{
			Client_UpdateBehaviors(Time.fixedDeltaTime);
		}
	}

	/// <summary>
	/// Invalid behaviors are logged and kept. Destroyed ones are torn down here, then
	/// RPC_RemoveBehaviour goes to all peers, including the server itself, where it nulls the slot
	/// so AddBehavior can reuse it.
	/// </summary>
	protected void Server_UpdateBehaviors(float deltaTime)
	{
		if (_Behaviors != null)
		{
			for (int index = 0; index < _Behaviors.Count; index++)
			{
				Rpg.Behavior.Behavior behaviour = _Behaviors[index];
				if (behaviour != null)
				{
					behaviour.Server_Update(deltaTime);

					if (!behaviour.Valid)
					{
						Debug.LogWarning("Not valid behaviour on" + InternalName);
					}
					else if (behaviour.Destroyed)
					{
						string behaviourName = behaviour.Name;
						behaviour.Destroy();
						NetView.RPC("RPC_RemoveBehaviour", PhotonTargets.All, behaviourName, (byte) index);
					}
				}
			}
		}
	}

	/// <summary>
	/// The server has already called Destroy before sending this, so it only clears the slot;
	/// clients destroy their own copy first.
	/// </summary>
	[RPC]
	public void RPC_RemoveBehaviour(string behaviourName, byte behaviourID)
	{
		if (World.IsServer)
		{
			_Behaviors[behaviourID] = null;
		}
		else
		{
			if (behaviourID < _Behaviors.Count)
			{
				if (_Behaviors[behaviourID] != null)
				{
					_Behaviors[behaviourID].Destroy();
					_Behaviors[behaviourID] = null;
				}
				else
				{
					Debug.LogError(InternalName + "::RPC_RemoveBehaviour already removed! " + behaviourName + " index " + behaviourID + " of " + _Behaviors.Count);
				}
			}
			else
			{
				Debug.LogError(InternalName + "::RPC_RemoveBehaviour " + behaviourName + " index " + behaviourID + " of " + _Behaviors.Count);
			}
		}
	}

	/// <summary>
	/// The count is read once, so behaviors appended during this pass are not updated until the
	/// next tick.
	/// </summary>
	protected void Client_UpdateBehaviors(float deltaTime)
	{
		if (_Behaviors != null)
		{
			int count = _Behaviors.Count;
			for (int index = 0; index < count; index++)
			{
				Rpg.Behavior.Behavior behaviour = _Behaviors[index];
				if (behaviour != null)
				{
					behaviour.Client_Update(deltaTime);
				}
			}
		}
	}

	protected virtual void LateUpdate()
	{
		if (!Invulnerable && !Stationary && ShowHealthBars)
		{
			_Angle = TM.localEulerAngles.y;
		}
	}

	#endregion

	#region public methods

	/// <summary>
	/// Exact comparison works because the Health setter clamps lethal changes to exactly 0.
	/// </summary>
	public bool IsDead
	{
		get { return _Health == 0; }
	}

	/// <summary>
	/// Builds one damage entry per DamageArmorType. Each amount is the negative of that type's
	/// damage parameter, evaluated with the config's DamageMax as base; null configs leave their
	/// entry as the Damage constructor made it. Example: DamageMax 20 with no modifiers gives
	/// Amount -20. configs must hold at least DamageArmorType.Count elements.
	/// </summary>
	public Damage CalculateDamage(WeaponDamageConfig[] configs)
	{
		var damage = new Damage(this);
		damage.Multiplier = 1;
		damage.Critical = false;

		for (int i = 0; i < (int)DamageArmorType.Count; i++)
		{
			var type = (DamageArmorType) i;
			WeaponDamageConfig conf = configs[i];
			if (conf == null)
			{
				continue;
			}
			float value = GetParameterValue(ConfigHelper.GetParameterDamage(type), conf.DamageMax);
			damage.Damages[i].Amount = -value;
		}

		return damage;
	}

	/// <summary>
	/// Returns true only when this hit kills or the entity was already dead. A shield at least as
	/// large as the absolute total absorbs the whole hit, and health is untouched. Otherwise the
	/// damage is scaled to the part left over: a shield of 30 against 100 gives Modify(70 / 100 =
	/// 0.7), the shield drops to 0, and CalculateDamage(this) then yields the health change.
	/// </summary>
	public bool ChangeHealth(Damage damage)
	{
		if (Invulnerable)
			return false;

		if (IsDead)
			return true;

		Entity killer = damage.Owner;

		_DamageTakeTimer = 0;
		float totalDamage = 0;
		float shieldCalculatedDamage = 0;
		if (_Shield > 0)
		{
			shieldCalculatedDamage = Mathf.Abs(damage.GetTotalDamage());

			if (_Shield >= shieldCalculatedDamage)
			{
				Shield -= shieldCalculatedDamage;

				World.Instance.SpawnShieldEffect(killer, this, shieldCalculatedDamage);
				if (TakenDamageEvent != null)
				{
					TakenDamageEvent(killer, totalDamage, shieldCalculatedDamage, damage.Critical);
				}

				return false;
			}
			else
			{
				float restdamage = shieldCalculatedDamage - _Shield;
				damage.Modify(restdamage/shieldCalculatedDamage);
				World.Instance.SpawnShieldEffect(killer, this, _Shield);
				Shield = 0;
			}
		}


		totalDamage = damage.CalculateDamage(this);
		World.Instance.SpawnDamageEffect(killer, this, totalDamage, damage.Critical);
		// Only a negative result harms; zero or positive results change nothing and raise no
		// events.
		if (totalDamage < 0)
		{
			Health += totalDamage;

			// damage.Owner is used without a null check here and in HandleDeath, so every Damage
			// needs an owner.
			if (killer.OnMadeDamage != null)
			{
				killer.OnMadeDamage(this, totalDamage, shieldCalculatedDamage);
			}

			if (TakenDamageEvent != null)
			{
				TakenDamageEvent(killer, totalDamage, shieldCalculatedDamage, damage.Critical);
			}
			if (_Health == 0)
			{
				HandleDeath(killer);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Applies either sign with no invulnerability check and no damage events, but still runs
	/// HandleDeath when health reaches 0.
	/// </summary>
	public void ChangeHealth(Entity killer, float amount)
	{
		Health += amount;

		if (_Health == 0)
		{
			HandleDeath(killer);
		}
	}


	/// <summary>
	/// On the server, notifies the killer and local KilledEvent subscribers and sends
	/// RPC_OnWasKilled to the others only when the killer has a NetView; Killed then runs on
	/// whichever peer called this.
	/// </summary>
	private void HandleDeath(Entity killer)
	{
		if (World.IsServer)
		{
			if (killer.OnMadeKill != null)
			{
				killer.OnMadeKill(this);
			}

			if (KilledEvent != null)
			{
				KilledEvent(killer);
			}

			if (killer.NetView != null)
				NetView.RPC("RPC_OnWasKilled", PhotonTargets.Others, killer.NetView.viewID);
		}

		Killed(killer);
	}

	/// <summary>
	/// Lets clients raise KilledEvent with the resolved killer; an unknown view ID raises nothing.
	/// </summary>
	[RPC]
	public void RPC_OnWasKilled(int viewID)
	{
		if (KilledEvent != null)
		{
			PhotonView pv = PhotonNetwork.networkingPeer.GetPhotonView(viewID);
			if (pv != null)
			{
				Entity other = pv.GetComponent<Entity>();
				KilledEvent(other);
			}
		}
	}

	/// <summary>
	/// Zero and negative amounts are rejected with an error; healing goes through the clamping
	/// Health setter.
	/// </summary>
	public void AddHealth(Entity healer, float amount)
	{
		if (amount <= 0)
		{
			Debug.LogError("Healer is evil " + healer.name);
			return;
		}
		Health += amount;
	}


	#region Health

	/// <summary>
	/// Sent to all peers, so the server runs it too; there the setter has already stored the value,
	/// so old and new arrive equal.
	/// </summary>
	[RPC]
	public void RPC_ChangeHealth(float health)
	{
		var oldHelath = _Health;
		_Health = health;
		_RelativeHealth = _Health/GetParameterValue(ParameterType.HealthMax);

		OnHealthChanged(oldHelath, _Health);

		if (HealthChangedEvent != null)
		{
			HealthChangedEvent(this, oldHelath, _Health);
		}
	}

	public System.Action<Entity, float, float> HealthChangedEvent;

	protected virtual void OnHealthChanged(float oldValue, float curValue)
	{
	}

	private float _RelativeHealth;

	public float RelativeHealth
	{
		get { return _RelativeHealth; }
	}

	#endregion

	#region Shield

	/// <summary>
	/// Like RPC_ChangeHealth but raises no event; it refreshes the shield on the map bar instead.
	/// </summary>
	[RPC]
	public void RPC_ChangeShield(float value)
	{
		var oldValue = _Shield;
		_Shield = value;
		_RelativeShield = _Shield/GetParameterValue(ParameterType.ShieldMax);

		OnShieldChanged(oldValue, _Shield);

		_UIMapEntityBar.UpdateShield();
	}

	protected virtual void OnShieldChanged(float oldValue, float curValue)
	{
	}

	private float _RelativeShield;

	public float RelativeShield
	{
		get { return _RelativeShield; }
	}

	#endregion

	[RPC]
	public void RPC_SyncInvulnerable(bool value)
	{
		Invulnerable = value;
	}

	/// <summary>
	/// Set by the first Killed call; a repeat call only logs and then runs the teardown again.
	/// </summary>
	protected bool killed;

	/// <summary>
	/// Order matters: the entity is marked dead, OnKilled subscribers run, and every range entry is
	/// released so the entities it saw lose its visibility contribution. Then the entity is cached
	/// (the master client deactivates it on all peers), destroyed by RPC when instantiationId is
	/// below 1, or has its skills, buffs and effects torn down before PhotonNetwork.Destroy.
	/// </summary>
	protected virtual void Killed(Entity killer)
	{
		if (killed)
		{
			Debug.Log(InternalName + " | Killed  by " + killer.name);
		}
		killed = true;
		_Health = 0;
		if (gameObject == null)
		{
			Debug.LogWarning("HACK gameObject == null" + InternalName);
			return;
		}

		if (OnKilled != null)
		{
			OnKilled(this, killer);
		}

		for (int i = 0; i < _EntitiesInRange.Length; i++)
		{
			var entities = _EntitiesInRange[i];
			int index = entities.Count - 1;
			// Walks backwards, and RemoveEntry decrements each seen entity's counter before Clear
			// empties the list.
			for (int j = index; j >= 0; j--)
			{
				var entry = entities[j];
				if (entry.Entity == null)
				{
					DebLog("seen killed entity: " + entry.Entity.InternalName);
				}
				RemoveEntry(entry);
			}
			entities.Clear();
		}
		VisibilityZone.Clear();

		if (_Cached)
		{
			if (PhotonNetwork.player.isMasterClient)
				NetView.RPC("RPC_CasheObject", PhotonTargets.All);
		}
		else
		{
			if (NetView.instantiationId < 1)
			{
				NetView.RPC("DestroyGameObject", PhotonTargets.All);
			}
			else
			{
				_Skills.Destroy();
				_Buffs.Destroy();
				UpdateBehaviours();
				_EffectController.Destroy();
				_EffectController = null;
				_Skills = null;
				_Buffs = null;
				PhotonNetwork.Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Deactivates instead of destroying, so a cached entity can be reused; ResetToStart restores
	/// its saved transform.
	/// </summary>
	[RPC]
	public virtual void RPC_CasheObject()
	{
		gameObject.SetActive(false);
		_UIMapEntityBar.Hide(true);
	}

	#endregion

	public void ResetToStart()
	{
		TM.localPosition = _StartPosition;
		TM.localRotation = _StartRotation;
	}

	/// <summary>
	/// Destroys the object and releases its view ID on each peer that receives the RPC.
	/// </summary>
	[RPC]
	public void DestroyGameObject()
	{
		Destroy(gameObject);
		PhotonNetwork.UnAllocateViewID(NetView.viewID);
	}

	#region health and shield members

	protected float _Health;

	/// <summary>
	/// Clamped to [0, HealthMax]: 80 + 30 with a max of 100 gives 100, and 80 - 120 gives 0. Only
	/// the server stores and broadcasts; on clients the setter does nothing and RPC_ChangeHealth is
	/// the only writer.
	/// </summary>
	public float Health
	{
		get { return _Health; }
		protected set
		{
			float health = Mathf.Clamp(value, 0, GetParameterValue(ParameterType.HealthMax));
			if (_Health != health && World.IsServer)
			{
				_Health = health;
				NetView.RPC("RPC_ChangeHealth", PhotonTargets.All, _Health);
			}
		}
	}

	private float _Shield;

	/// <summary>
	/// Same rule as Health, clamped to [0, ShieldMax].
	/// </summary>
	public float Shield
	{
		get { return _Shield; }
		protected set
		{
			float shield = Mathf.Clamp(value, 0, GetParameterValue(ParameterType.ShieldMax));
			if (_Shield != shield && World.IsServer)
			{
				_Shield = shield;
				NetView.RPC("RPC_ChangeShield", PhotonTargets.All, _Shield);
			}
		}
	}

	/// <summary>
	/// Time since the last hit, advanced in 0.2 s steps by Update.
	/// </summary>
	private float _DamageTakeTimer;

	#endregion

	#region members

	public Vector3 StartPosition
	{
		get { return _StartPosition; }
	}

	/// <summary>
	/// Nothing in this class assigns these; ResetToStart restores them.
	/// </summary>
	protected Vector3 _StartPosition;
	protected float _Angle;
	protected Quaternion _StartRotation;
	protected bool _Cached;

	#endregion



	/// <summary>
	/// Shared by all entities; it counts every visibility check on a target that is not invisible.
	/// </summary>
	public static int RaycastCount;
	private float _NextCheckRaycast;

	/// <summary>
	/// Compares squared distances over the visible entries of other teams and takes the square root
	/// once at the end; with no target the distance comes out as sqrt(float.MaxValue), about
	/// 1.8e19. Uses the server-only range lists.
	/// </summary>
	protected VisibilityEntityEntry FindNearestVisibleEnemy(out float distance)
	{
		VisibilityEntityEntry target = null;
		distance = float.MaxValue;
		for (int teamIndex = 0; teamIndex < _EntitiesInRange.Length; teamIndex++)
		{
			if (teamIndex == (int) Team)
			{
				continue;
			}

			var entities = _EntitiesInRange[teamIndex];

			for (int i = 0; i < entities.Count; i++)
			{
				var entry = entities[i];
				if (!entry.Visible)
				{
					continue;
				}

				if (entry.Entity == null || entry.Entity.gameObject == null)
				{
					Debug.LogWarning("HACK " + InternalName + " entity: " + entry.Entity.InternalName);
					entry.Entity.OnKilled -= OnKilledByEntity;
					entities.RemoveAt(i);
					// Stepping i back after RemoveAt keeps the entry that slid into this slot from
					// being skipped.
					i--;
				}
				else
				{
					Vector3 trueTarget = entry.Entity.TM.localPosition;
					var distanceVector = trueTarget - TM.localPosition;
					var curDistance = distanceVector.sqrMagnitude;
					if (curDistance < distance)
					{
						distance = curDistance;
						target = entry;
					}
				}
			}
		}

		distance = Mathf.Sqrt(distance);
		return target;
	}

	/// <summary>
	/// Appends to result without clearing it. The angle is the unsigned angle between forward and
	/// the target direction, so angleSector is a half-width: 45 gives a 90° cone. The vertical
	/// offset counts toward both distance and angle.
	/// </summary>
	public void FindEnemiesInSector(float angleSector, float maxDistance, ref List<Entity> result, bool visible = true)
	{
		Vector3 forwardVector = TM.forward;
		float sqrMaxDistance = maxDistance*maxDistance;
		for (int teamIndex = 0; teamIndex < _EntitiesInRange.Length; teamIndex++)
		{
			if (teamIndex == (int) Team)
			{
				continue;
			}

			var entities = _EntitiesInRange[teamIndex];

			for (int i = 0; i < entities.Count; i++)
			{
				var entry = entities[i];
				if (visible && !entry.Visible || entry.Entity == null || entry.Entity.IsDead)
				{
					continue;
				}

				Vector3 trueTarget = entry.Entity.TM.localPosition;
				var distanceVector = trueTarget - TM.localPosition;
				var curDistance = distanceVector.sqrMagnitude;
				if (curDistance > sqrMaxDistance)
				{
					continue;
				}

				float sectorAngle = Vector3.Angle(forwardVector, distanceVector);
				if (Mathf.Abs(sectorAngle) <= angleSector)
				{
					result.Add(entry.Entity);
				}
			}
		}
	}

	/// <summary>
	/// EntityType.Count means any type. With minAngle set, a candidate needs a smaller angle and a
	/// smaller distance than the current pick, because the pick's distance becomes the new limit: A
	/// at 5 units and 30° blocks B at 8 units and 10°. angleRange is checked only against the final
	/// pick, and failing it returns null.
	/// </summary>
	protected VisibilityEntityEntry FindNearestEnemy(bool visible, float maxDistance, bool minAngle, float angleRange = float.MaxValue, EntityType entityType = EntityType.Count)
	{
		VisibilityEntityEntry target = null;
		float sqrDistance = maxDistance*maxDistance;
		float curMinAngle = float.MaxValue;
		for (int teamIndex = 0; teamIndex < _EntitiesInRange.Length; teamIndex++)
		{
			if (teamIndex == (int) Team)
			{
				continue;
			}

			var entities = _EntitiesInRange[teamIndex];

			for (int i = 0; i < entities.Count; i++)
			{
				var entry = entities[i];
				if (visible && !entry.Visible)
				{
					continue;
				}

				if (entityType != EntityType.Count && entry.Entity.Type != entityType)
				{
					continue;
				}

				if (entry.Entity == null || entry.Entity.gameObject == null)
				{
					Debug.LogWarning("HACK dead: " + entry.Entity.InternalName);
					entry.Entity.OnKilled -= OnKilledByEntity;
					entities.RemoveAt(i);
					i--;
				}
				else
				{
					Vector3 trueTarget = entry.Entity.TM.localPosition;
					var distanceVector = trueTarget - TM.localPosition;
					var curDistance = distanceVector.sqrMagnitude;
					if (minAngle)
					{
						var curAngle = Vector3.Angle(TM.forward, distanceVector);
						if (curAngle < curMinAngle && curDistance < sqrDistance)
						{
							curMinAngle = curAngle;
							sqrDistance = curDistance;
							target = entry;
						}
					}
					else
					{
						if (curDistance < sqrDistance)
						{
							sqrDistance = curDistance;
							target = entry;
						}
					}
				}
			}
		}

		if (target != null && angleRange != float.MaxValue)
		{
			if (angleRange != float.MaxValue)
			{
				if (!TargetInSector(target.Entity, angleRange))
				{
					target = null;
				}
			}
		}

		return target;
	}

	/// <summary>
	/// Vector3.Angle is unsigned, so angle is the half-width of the cone around forward.
	/// </summary>
	protected bool TargetInSector(Entity target, float angle)
	{
		float sectorAngle = Vector3.Angle(TM.forward, target.TM.localPosition - TM.localPosition);
		return Mathf.Abs(sectorAngle) <= angle;
	}

	public virtual void Killed(Projectile projectile, Entity victim)
	{
	}

	protected float GetDistance(Entity other)
	{
		return (other.TM.localPosition - TM.localPosition).magnitude;
	}

	protected float GetSqrDistance(Entity other)
	{
		return (other.Position - Position).sqrMagnitude;
	}

	/// <summary>
	/// Layer 10 is always tested, layer 11 only when neither entity has FOW_Attached, and layer 13
	/// when the target is Low; any hit blocks the line of sight.
	/// </summary>
	private int MakeLayerMask(Entity targetEntity)
	{
		int mask = (1 << 10);

		if (!targetEntity.FOW_Attached && !FOW_Attached)
		{
			mask |= (1 << 11);
		}

		if (targetEntity.Low)
		{
			mask |= (1 << 13);
		}

		return mask;
	}

	/// <summary>
	/// Counts down by frame time and re-checks every _RaycastTime seconds. Entries that are gone or
	/// dead are unsubscribed and removed, and the others have their visibility updated.
	/// </summary>
	private void UpdateRaycast()
	{
		_NextCheckRaycast -= Time.deltaTime;
		if (_NextCheckRaycast > 0)
		{
			return;
		}
		_NextCheckRaycast = _RaycastTime;
		for (int teamIndex = 0; teamIndex < _EntitiesInRange.Length; teamIndex++)
		{
			if (teamIndex == (int) Team)
			{
				continue;
			}

			var entities = _EntitiesInRange[teamIndex];

			for (int i = 0; i < entities.Count; i++)
			{
				var entry = entities[i];

				if (entry.Entity == null || entry.Entity.gameObject == null || entry.Entity.IsDead)
				{
					entry.Entity.OnKilled -= OnKilledByEntity;
					entities.RemoveAt(i);
					i--;
				}
				else
				{
					UpdateVisibility(entry);
				}
			}
		}
	}

	#region visibility members

	private int GetVisibleCounter(TeamType team)
	{
		return _VisibilityCounter[(int) team];
	}

	/// <summary>
	/// Invisible targets are lost outright. For a target in a bush (BushID not 0) seen by an
	/// observer without bush sight, beyond MinBushDistance it is lost, under BushDistance it is
	/// seen without a raycast, and between them a raycast decides. Counters change only on a
	/// visibility change, so each observer adds at most 1 to its team's counter on a target.
	/// </summary>
	private void UpdateVisibility(VisibilityEntityEntry entry)
	{
		var targetEntity = entry.Entity;
		if (targetEntity.Team == Team)
		{
			return;
		}
		bool lost = false;
		if (targetEntity.Invisible)
		{
			lost = true;
		}
		else
		{
			Vector3 src = TM.localPosition;
			Vector3 dest = targetEntity.TM.localPosition;
			Vector3 destDir = dest - src;
			float distance = destDir.magnitude;
			destDir /= distance;

			if (!_BushSight && targetEntity.BushID != 0)
			{
				if (distance > DataBase.CommonConfig.MinBushDistance)
				{
					lost = true;
				}
				else if (distance < DataBase.CommonConfig.BushDistance)
				{
					lost = false;
				}
				else
				{
					int layerMask = MakeLayerMask(targetEntity);
					lost = Physics.Raycast(src, destDir, distance, layerMask);
				}
			}
			else
			{
				int layerMask = MakeLayerMask(targetEntity);

				lost = Physics.Raycast(src, destDir, distance, layerMask);
			}
			RaycastCount++;
		}
		if (lost)
		{
			if (entry.Visible)
			{
				entry.Visible = false;
				targetEntity.DecrementVisibleCounter(this);
			}
		}
		else
		{
			if (!entry.Visible)
			{
				entry.Visible = true;
				targetEntity.IncrementVisibleCounter(this);
			}
		}
	}

	/// <summary>
	/// Subscribed when the victim entered this entity's zone; drops its entry and releases any
	/// counter it held.
	/// </summary>
	protected virtual void OnKilledByEntity(Entity victim, Entity killer)
	{
		var entitiesInRange = GetEntitiesInRangeList(victim);
		var entry = entitiesInRange.Remove(victim);
		if (entry != null)
		{
			RemoveEntry(entry);
		}
		else
		{
			Debug.LogWarning(name + "::OnKilledByEntity does not contain " + victim.name);
		}
	}

	/// <summary>
	/// Colliders on layer 14 set bush ID 1 on every peer, and leaving them sets 0; only these two
	/// values are sent here.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == 14)
		{
			NetView.RPC("RPC_SetBushID", PhotonTargets.All, (byte) 1);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == 14)
		{
			NetView.RPC("RPC_SetBushID", PhotonTargets.All, (byte) 0);
		}
	}

	/// <summary>
	/// Subscribed only on the server. It ignores non-entities, dead entities and entries already
	/// present; a new entry gets its visibility worked out at once before it is stored and
	/// announced. Same-team entries are stored too, but UpdateVisibility leaves them not visible.
	/// </summary>
	private void EnterVisibilityZoneHandler(Collider other)
	{
		Entity otherEntity = other.gameObject.GetComponent<Entity>();
		if (otherEntity == null || IsDead || otherEntity.IsDead)
		{
			return;
		}

		var entitiesInRange = GetEntitiesInRangeList(otherEntity);
		if (!entitiesInRange.Contains(otherEntity))
		{
			var entry = new VisibilityEntityEntry(otherEntity);
			UpdateVisibility(entry);
			otherEntity.OnKilled += OnKilledByEntity;
			entitiesInRange.Add(entry);
			if (OnEntryAddedEvent != null)
			{
				OnEntryAddedEvent(entry);
			}
		}
	}

	/// <summary>
	/// Prefixes the frame number and InternalName, and reports a missing InternalName as an error.
	/// </summary>
	protected void DebLog(string str, bool err = false)
	{
		if (string.IsNullOrEmpty(InternalName))
		{
			Debug.LogError("Name empty " + name);
		}
		string toLog = Time.frameCount + " " + InternalName + " " + str;
		if (err)
			Debug.LogError(toLog);
		else
			Debug.Log(toLog);
	}
	

	public System.Action<VisibilityEntityEntry> OnEntryAddedEvent;
	public System.Action VisibilityChangedEvent;

	/// <summary>
	/// Remove returns the removed entry, or null when the entity was not tracked.
	/// </summary>
	private void ExitVisibilityZoneHandler(Collider other)
	{
		Entity otherEntity = other.GetComponent<Entity>();
		if (otherEntity == null)
		{
			return;
		}

		var entitiesInRange = GetEntitiesInRangeList(otherEntity);
		var entry = entitiesInRange.Remove(otherEntity);
		if (entry != null)
		{
			RemoveEntry(entry);
		}
	}

	/// <summary>
	/// Unsubscribes from the entity's death and gives back its visibility count if this observer
	/// was counting it.
	/// </summary>
	private void RemoveEntry(VisibilityEntityEntry entry)
	{
		if (entry.Entity == null)
			return;

		entry.Entity.OnKilled -= OnKilledByEntity;
		if (entry.Visible)
		{
			entry.Visible = false;
			entry.Entity.DecrementVisibleCounter(this);
		}
	}

	/// <summary>
	/// One bit per team; its Data byte is what RPC_SyncVisibility carries.
	/// </summary>
	private BitArray8 _Visibility;
	protected int[] _VisibilityCounter;
	protected bool _Low;
	protected float _RaycastTime = 0.2f;
	protected byte _BushID;
	public Action<byte> BushEnterLeaveEvent;

	/// <summary>
	/// Toggles the GUI collider only for other-team non-turret entities; derived classes can do
	/// more.
	/// </summary>
	protected virtual void Hide(bool value)
	{
		if (Team != World.LocalTeam && Type != EntityType.Turret)
		{
			GUICollider.enabled = !value;
		}
	}

	/// <summary>
	/// Tracks how many observers of each team currently see this entity and syncs only on the 0 to
	/// 1 change. Example: a second observer from the same team raises the count from 1 to 2 with no
	/// RPC.
	/// </summary>
	private void IncrementVisibleCounter(Entity otherEntity)
	{
		if (gameObject == null)
		{
			DebLog("Increment " + otherEntity.InternalName + " already dead!");
			return;
		}
		int teamID = (int) otherEntity.Team;
		int prevValue = _VisibilityCounter[teamID];
		_VisibilityCounter[teamID]++;
		if (prevValue == 0)
		{
			SyncVisibility();
		}
	}

	/// <summary>
	/// A count already at 0 only logs a warning; sync happens only on the 1 to 0 change.
	/// </summary>
	private void DecrementVisibleCounter(Entity otherEntity)
	{
		if (gameObject == null)
		{
			DebLog("Decrement " + otherEntity.InternalName + " already dead!");
			return;
		}


		int teamID = (int) otherEntity.Team;
		int prevValue = _VisibilityCounter[teamID];
		if (prevValue == 0)
		{
			Debug.LogWarning(name + "::DecrementVisibleCounter less zero " + otherEntity.name);
			return;
		}
		_VisibilityCounter[teamID]--;
		if (prevValue == 1)
		{
			SyncVisibility();
		}
	}

	/// <summary>
	/// The master client applies the bitmask itself and sends it only to the others, so it is not
	/// applied twice there.
	/// </summary>
	private void SyncVisibility()
	{
		for (int i = 0; i < _VisibilityCounter.Length; i++)
		{
			_Visibility[i] = _VisibilityCounter[i] > 0;
		}

		if (PhotonNetwork.player.isMasterClient)
		{
			RPC_SyncVisibility(_Visibility.Data);
			NetView.RPC("RPC_SyncVisibility", PhotonTargets.Others, _Visibility.Data);
		}
	}

	/// <summary>
	/// Every peer stores the bits, but only entities outside the local team are hidden, shown or
	/// announced.
	/// </summary>
	[RPC]
	public void RPC_SyncVisibility(byte teamVisibility)
	{
		_Visibility.Data = teamVisibility;
		if (Team != World.LocalTeam)
		{
			Hide(!_Visibility[(int) World.LocalTeam]);
			OnVisibilityChanged();

			if (VisibilityChangedEvent != null)
			{
				VisibilityChangedEvent();
			}
		}
	}

	protected virtual void OnVisibilityChanged()
	{
	}

	/// <summary>
	/// Turrets and the local team's own entities always count as visible.
	/// </summary>
	public bool IsLocalVisible
	{
		get
		{
			if (Type == EntityType.Turret || Team == World.LocalTeam)
			{
				return true;
			}
			return _Visibility[(int) World.LocalTeam];
		}
	}

	/// <summary>
	/// Reads the server-side counters; the Invisible check comes before them, while turrets are
	/// visible regardless.
	/// </summary>
	public bool IsVisible(TeamType team)
	{
		if (Type == EntityType.Turret)
		{
			return true;
		}

		if (Invisible)
		{
			return false;
		}
		return _VisibilityCounter[(int) team] > 0;
	}

	/// <summary>
	/// Returns newline-separated names, or an empty string where the range lists were never
	/// created.
	/// </summary>
	public string PrintEntitiesInRange(TeamType team)
	{
		if (_EntitiesInRange == null)
		{
			return string.Empty;
		}
		var entities = _EntitiesInRange[(int) team];
		string result = string.Empty;
		for (int i = 0; i < entities.Count; i++)
		{
			result += entities[i].Entity.name + "\n";
		}

		return result;
	}

	#endregion

	#region entities in range

	protected VisibilityEntityEntries[] _EntitiesInRange;

	protected VisibilityEntityEntries GetEntitiesInRangeList(Entity entity)
	{
		return _EntitiesInRange[(int) entity.Team];
	}

	protected VisibilityEntityEntry GetEntryFromRangeList(Entity entity)
	{
		var entitiesInRange = _EntitiesInRange[(int) entity.Team];
		var entry = entitiesInRange.GetEntry(entity);
		return entry;
	}

	/// <summary>
	/// Reflects only this entity's own line of sight, not its team's combined counters.
	/// </summary>
	protected bool IsVisiblePersonally(Entity entity)
	{
		var entitiesInRange = _EntitiesInRange[(int) entity.Team];
		var entry = entitiesInRange.GetEntry(entity);
		if (entry != null && entry.Entity != null)
		{
			if (entry.Visible)
				return true;
		}
		return false;
	}

	#endregion

	/// <summary>
	/// Flattens the direction to the horizontal plane. A point straight above or at the same spot
	/// gives a zero vector, which is left alone so the facing does not change.
	/// </summary>
	[RPC]
	protected void LookAt(Vector3 pos)
	{
		Vector3 newForward = pos - TM.localPosition;
		newForward.y = 0;
		if (newForward != Vector3.zero)
		{
			TM.forward = newForward;
		}
	}

	public bool Low
	{
		get { return _Low; }
	}

	public byte BushID
	{
		get { return _BushID; }
	}

	/// <summary>
	/// Every peer stores the ID; BushEnterLeaveEvent is raised only on the server.
	/// </summary>
	[RPC]
	public virtual void RPC_SetBushID(byte id)
	{
		_BushID = id;
		if (World.IsServer && BushEnterLeaveEvent != null)
		{
			BushEnterLeaveEvent(_BushID);
		}
	}

	#region Parameters

	public ParameterModifier AddParameter(ParameterType parameterType)
	{
		return AddParameter(parameterType, 0);
	}

	public ParameterModifier AddParameter(ParameterType parameterType, float baseValue)
	{
		var modifier = _Parameters.Add(this, parameterType, baseValue);
		return modifier;
	}

	public bool HasParameter(ParameterType type)
	{
		return (_Parameters[type] != null);
	}

	public ParameterModifier GetParameter(ParameterType type)
	{
		return _Parameters[type];
	}

	/// <summary>
	/// When the parameter is missing, it logs a warning and returns baseValue unchanged; otherwise
	/// it runs the modifiers on baseValue through Update.
	/// </summary>
	public float GetParameterValue(ParameterType parameterType, float baseValue)
	{
		float value = baseValue;
		var mod = _Parameters[parameterType];
		if (mod == null)
		{
			Debug.LogWarning(name + " does not have parameter " + parameterType);
		}
		else
		{
			value = mod.Update(baseValue);
		}
		return value;
	}

	/// <summary>
	/// A missing parameter reads 0, so checks such as Stunned and Invisible come out true for it.
	/// </summary>
	public float GetParameterValue(ParameterType parameterType)
	{
		var mod = _Parameters[parameterType];
		if (mod == null)
		{
			Debug.LogWarning(name + " does not have parameter " + parameterType);
			return 0;
		}
		return mod.Value;
	}

	/// <summary>
	/// Created by the field initializer, so it is ready before Awake and Initialize.
	/// </summary>
	private Parameters _Parameters = new Parameters();

	#endregion

	/// <summary>
	/// Creates a child object on layer 1 at the entity's origin with a sphere trigger of the given
	/// radius. The callbacks are attached before the collider is added, and the returned trigger
	/// lets the caller unsubscribe or destroy it later.
	/// </summary>
	public EntityTrigger AddEntityTrigger(float radius, Action<Entity> onEnter, Action<Entity> onExit)
	{
		var obj = new GameObject("EntityTtigger");
		obj.transform.parent = transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.layer = 1;
		var trigger = obj.AddComponent<EntityTrigger>();
		trigger.OnEnter += onEnter;
		trigger.OnExit += onExit;
		var collider = obj.AddComponent<SphereCollider>();
		collider.radius = radius;
		collider.isTrigger = true;
		return trigger;
	}
}
