/*
 * Drives one hero unit over Photon networking, either owned by a player or run by an AI when it
 * has no owner. OnPhotonInstantiate reads the spawn data and sends a player ID to Init or the `-1`
 * marker to InitAI. Both call InitializeHero and SetupAnim, and both must finish before LateUpdate
 * reads `_AnimConfig`. On the server, Update runs targeting and firing for player heroes and
 * UpdateAI for ownerless ones. Clients only advance movement and animation. Taps on the owning
 * client reach the master as RPC_SetTarget, which answers with RPC_ConfirmTarget. Money,
 * experience and kill counts change on the server and are copied to other peers by RPCs.
 */
using UnityEngine;
using System;
using Rpg.Behavior;

public class Hero : MovableUnit {
	/// <summary>
	/// Handlers get the item type and may overwrite `price` through `ref`, so several subscribers
	/// apply their changes in turn to one running value.
	/// </summary>
	public delegate void PriceModificationDelegate(ItemType itemType, ref int price);

	private const float TargetPositionIgnoreDistance = 0.25f;
	/// <summary>
	/// Multiplies the animation config's StepSize in LateUpdate's walk framerate formula.
	/// </summary>
	private const float scale = 0.01f;
	/// <summary>
	/// Seconds between AI decisions while UpdateAI holds a target or searches for one.
	/// </summary>
	private const float NextAIReaction = 0.2f;
	/// <summary>
	/// Seconds between automatic nearest-enemy searches in Update when the hero has no target.
	/// </summary>
	private const float AutoattackReaction = 0.2f;
	/// <summary>
	/// With MaxScaleLevel, sets the visual growth in UpdateLevelParameters. Level 1 draws at scale
	/// 1, and level 16 or above draws at 1.3.
	/// </summary>
	private const float MaxScale = 1.3f;
	private const int MaxScaleLevel = 15;

	public PackedSprite LegsSprite;
	public PackedSprite TorsoSprite;
	public PackedSprite ShadowSprite;
	public GameObject DeathSpritePrefab;
	public FireEffect SpriteFire;
	public PackedSprite AimPicture;
	public GameObject VisualGameObject;
	public GameObject WeaponZonePrefab;

	private MoveEffect _MoveEffect;
	private TargetEffect _TargetEffect;

	public HeroType HeroType;
	private HeroAnimationConfig _AnimConfig;
	private HeroConfig _HeroConfig;
	private PhotonPlayer _Owner;
	private float _LastShootTime;
	private int _SlotIndex;
	/// <summary>
	/// Half extents used by OnMove to clamp a move point on x and z. For example, a tap mapped to x
	/// = 15 becomes x = 12.8.
	/// </summary>
	private Vector3 HalfMapSize = new Vector3(12.8f, 0f, 9.6f);
	private HeroAI _AI;

	public PriceModificationDelegate PriceModificationEvent;

	private RaycastHit _RaycastHit;

	public Action<Hero> RespawnedEvent;

	/// <summary>
	/// Index 0 holds the legs walk animation and index 1 the torso one. The legs' current frame is
	/// the reference that keeps the torso in step.
	/// </summary>
	private UVAnimation[] _WalkAnim;
	private int prevAnim;
	private float _NextCheckFire;
	/// <summary>
	/// True while the current target came from the player through RPC_SetTarget rather than from an
	/// automatic search. It changes how Update chases, moves and drops the target.
	/// </summary>
	private bool _PlayerTarget;
	public Action<Entity> SetTargetEvent;
	public Action<Hero> OnLevelUpEvent;

	public HeroConfig HeroConfig {
		get { return _HeroConfig; }
	}

	/// <summary>
	/// Any hero without a PhotonPlayer owner counts as AI, including heroes turned ownerless by
	/// MakeAI.
	/// </summary>
	public bool AI {
		get { return _Owner == null; }
	}

	static string ANIM_WALK_TRANSITION = "WalkTransition";
	public PhotonPlayer Owner {
		get { return _Owner; }
	}

	/// <summary>
	/// Turns an existing hero into an AI hero. Only the server builds a HeroAI, and only in the
	/// None or Game state. Inside that branch `state != GameState.Waiting` always evaluates to
	/// true.
	/// </summary>
	public void MakeAI(GameState state) {
		_Owner = null;
		name = "[AI] " + name;
		InternalName = name + "_" + Team;

		if (World.IsServer) {
			if (state == GameState.None || state == GameState.Game) {
				if (Config.PVP) {
					EnableNavigation(true);
				}
				_AI = new HeroAI(this, state != GameState.Waiting);
			}
		}
	}

	void OnPhotonInstantiate(PhotonMessageInfo info) {
		// Slot 0 of the spawn data is the owner's player ID. `-1` selects the PVE branch, which
		// reads hero type, skill points, team and slot from slots 1 to 4.
		int heroId = (int)NetView.instantiationData[0];

		if (World.IsServer) {
			// Only the server subscribes to the per-second tick and to its own kill event, so
			// passive income and kill rewards are counted once.
			World.Instance.OnSecond += OnSecond;
			OnMadeKill += MadeKillHandler;
		} 
		if (heroId != -1) {
			//PVP
			PhotonPlayer owner = PhotonPlayer.Find(heroId);
			// The slot is stored as a byte in the player's custom properties, so it is unboxed as
			// byte before being widened to int.
			_SlotIndex = (byte)owner.customProperties[PlayerProperties.Slot];
			Init(owner);
			if (owner.isLocal) {
				World.Instance.HeroGUI.SetHero(this);
				if (Config.PVP) {
					EnableNavigation(true);
					// The local PVP hero drives its own navigation and serialization, and
					// RPC_ConfirmTarget and RPC_ResetTarget later switch this off and on.
					NetView.ClientSerialization = true;
				}
			} else {
				if (Config.PVP) {
					EnableNavigation(false);
				}
			}
					
		} else {
			//PVE
			HeroType heroType = (HeroType)(int)NetView.instantiationData[1];
			int skillpoints = (int)NetView.instantiationData[2];
			TeamType team = (TeamType)(int)NetView.instantiationData[3];
			_SlotIndex = (int)NetView.instantiationData[4];

			InitAI(heroType, team, skillpoints);
		}

		// Saves the spawn pose, which respawn restores through ResetToStart.
		_StartPosition = TM.localPosition;
		_StartRotation = TM.localRotation;
	}

	public int SlotIndex {
		get { return _SlotIndex; }
	}

	/// <summary>
	/// Sets up a player-owned hero. A local owner gets an audio listener that follows this
	/// transform. In PVP, team and hero type come from the owner's properties. Otherwise the team
	/// is always Blue and the hero type is the profile's selection. The name uses `owner.name`, so
	/// `owner` must be non-null here.
	/// </summary>
	public void Init(PhotonPlayer owner) {
		_Owner = owner;
		if (_Owner != null && _Owner.isLocal) {
			GameObject sl = new GameObject("SoundListener");
			sl.AddComponent<AudioListener>();
			SoundListener listener = sl.AddComponent<SoundListener>();
			listener.ParentTM = TM;
		}

		if (Config.PVP) {
			Team = (TeamType)(int)_Owner.customProperties[PlayerProperties.Team];
			this.HeroType = (HeroType)(int)_Owner.customProperties[PlayerProperties.Hero];
		} else {
			Team = TeamType.Blue;
			this.HeroType = Profile.Instance.SelectedHero;
		}
		name = this.HeroType + "_" + owner.name;
		InternalName = name;

		Init(Team, EntityType.Hero);
		InitializeHero();
		UpdateLevelParameters();
		SetupAnim();
	}

	/// <summary>
	/// Sets up an ownerless hero from spawn data. SetupAnim runs before UpdateLevelParameters here,
	/// the reverse of Init. Clients keep `_AI` null and so never run AI logic.
	/// </summary>
	void InitAI(HeroType heroType, TeamType team, int skillPoints) {
		_Owner = null;

		this.HeroType = heroType;
		name = "[AI] " + Localization.GetHero(this.HeroType).Name;

		Init(team, EntityType.Hero);
		InternalName = name + "_" + Team;

		InitializeHero();
		SetupAnim();

		if (World.IsServer) {
			_AI = new HeroAI(this, skillPoints);
		}
		UpdateLevelParameters();
	}

	/// <summary>
	/// Loads the config for HeroType and registers the hero's extra parameters, some with base
	/// values from the config. A player-owned hero also gets a weapon zone and its skills. Both
	/// current and total money start at the configured default.
	/// </summary>
	protected void InitializeHero() {
		_HeroConfig = DataBase.HeroConfigs.Get(this.HeroType);

		Initialize(_HeroConfig);
		// A weapon with its own shoot effect hides the sprite muzzle fire and takes over its local
		// position.
		if (_Weapon.Config.ShootEffect != EffectName.None) {
			SpriteFire.SetVisible(false);
			_Weapon.transform.localPosition = SpriteFire.transform.localPosition;
		}

		AddParameter(ParameterType.SkillCooldown);
		AddParameter(ParameterType.SkillDuration);
		AddParameter(ParameterType.ThrowDistance, _HeroConfig.ThrowDistance);
		AddParameter(ParameterType.UseItemDistance, _HeroConfig.UseDistance);
		AddParameter(ParameterType.AidKitRadius);
		AddParameter(ParameterType.AidKitAdditionalEfficiency);
		AddParameter(ParameterType.BonusEfficiency);
		AddParameter(ParameterType.MoneyKillingBonus);
		AddParameter(ParameterType.WeaponRangeTime, _HeroConfig.WeaponRangeTime);

		// The weapon zone is created only for player-owned heroes, parented 5 units above the hero
		// with no rotation.
		if (_Owner != null) {
			GameObject weaponZone = (GameObject)Instantiate(WeaponZonePrefab);
			weaponZone.transform.parent = this.transform;
			weaponZone.transform.localPosition = new Vector3(0f, 5f, 0f);
			weaponZone.transform.localRotation = Quaternion.identity;
		}

		if (_Owner != null) {
			// Skills arrive as an XML string in the owner's properties. Entries at level 0 are
			// skipped, and higher levels are clamped to 5, so a stored 7 becomes 5.
			string serializedSkills = (string)_Owner.customProperties[PlayerProperties.Skills];
			SkillDataList skillDataList = XML.DeserializeFromString<SkillDataList>(serializedSkills);
			for (int i = 0; i < skillDataList.Count; i++) {
				SkillData skillData = skillDataList[i];
				if (skillData.Level > 0) {
					Skills.Add(skillData.Skill, Mathf.Clamp(skillData.Level, 0, 5));
				}
			}
		}

		Stats.TotalMoney = _Money = DataBase.CommonConfig.DefaultMoney;

		GetParameter(ParameterType.Invisibility).ValueChangedEvent += InvisibilityHandler;
	}

	/// <summary>
	/// Runs on every Invisibility change. The server drops the current target while the hero is
	/// invisible, and all peers refresh the sprite alpha.
	/// </summary>
	void InvisibilityHandler(Entity owner, ParameterType parameterType, float oldValue, float currentValue) {
		if (World.IsServer && Invisible) {
			ResetTarget();
		}
		UpdateSpriteColor();
	}

	void WeaponRangeChanged(float oldValue, float value) {
	}

	/// <summary>
	/// `_Cached` is set before base.Awake runs. The server applies the default navigation priority
	/// of 49, while clients disable the collider.
	/// </summary>
	protected override void Awake() {
		_Cached = true;
		base.Awake();

		_RaycastTime = 0.07f;
		_RaycastHit = new RaycastHit();
		_Pose = PoseName.Walk;

		_MoveEffect = World.Instance.MoveEffect;
		_TargetEffect = World.Instance.TargetEffect;

		if (World.IsServer) {
			SetNavigationPriority(_NavigationPriority);
		} else {
			collider.enabled = false;
		}
	}

	/// <summary>
	/// Falls back to a clone of the config's visibility zone when none was assigned, logging a
	/// warning, before base setup uses it.
	/// </summary>
	protected override void InitFogOfWar() {
		if (VisibilityZone.ZoneParams == null) {
			Debug.LogWarning("Null visibility zone " + name);
			VisibilityZone.ZoneParams = _HeroConfig.VisibililtyZone.Clone();
		}
		base.InitFogOfWar();
	}

	public void OnAutoAttack() {
		ChangeAutoattack(!_Autoattack);
	}

	/// <summary>
	/// Starts from the shop price and passes it through every PriceModificationEvent subscriber.
	/// For example, a price of 100 and a handler that takes 10% off returns 90.
	/// </summary>
	public int GetItemPrice(string itemID) {
		ShopItemConfig config = DataBase.ShopBattleConfig.Get(itemID);
		HeroItemConfig heroItemConfig = config.HeroItemConfig;
		int result = config.Price;
		if (PriceModificationEvent != null) {
			PriceModificationEvent.Invoke(heroItemConfig.ItemType, ref result);
		}
		return result;
	}

	[RPC]
	public void RPC_RemoveItem(string itemID) {
		// Decrements the amount in the inventory slot that matches the item's slot type.
		HeroItemConfig config = DataBase.HeroItemConfigs[itemID];
		InventorySlot slot = Inventory[config.SlotType];
		slot.Amount--;
	}

	[RPC]
	public void RPC_Server_ActivateSkill(byte id) {
		if (!IsDead) {
			ActivatableBehavior behaviour = Skills.ActiveSkills[id].ActivatableBehavior;
			if (behaviour.State == BehaviorState.Standby) {
				if (Invisible) {
					GetParameter(ParameterType.Invisibility).RequestClear();
				}
				NetView.RPC("RPC_Client_ActivateSkill", PhotonTargets.Others, id);
				behaviour.Server_Use();
			}		
		}
	}

	[RPC]
	public void RPC_Client_ActivateSkill(byte id) {
		Rpg.Behavior.Skill skill = Skills.ActiveSkills[id];
		ActivatableBehavior behaviour = skill.ActivatableBehavior;
		behaviour.Client_Use();
	}

	public void OnPose() {
		ChangePose();
	}

	/// <summary>
	/// Sets the flag locally. A non-master owner then sends an RPC that carries no value, and the
	/// master flips its own copy on receipt. `_Owner` must be non-null.
	/// </summary>
	void ChangeAutoattack(bool value) {
		_Autoattack = value;
		if (!_Owner.isMasterClient) {
			NetView.RPC("RPC_ChangeAutoattack", PhotonTargets.MasterClient);
		}
	}

	[RPC]
	public void RPC_ChangeAutoattack() {
		_Autoattack = !_Autoattack;
	}

	/// <summary>
	/// A non-master client switches pose at once for feedback and asks the master to do the same.
	/// The master applies RPC_ChangePose directly, which also stops movement when sitting down.
	/// </summary>
	void ChangePose() {
		if (_Owner.isMasterClient) {
			RPC_ChangePose();
		} else {
			if (_Pose == PoseName.Walk) {
				SetPose(PoseName.Sit);
			} else if (_Pose == PoseName.Sit) {
				SetPose(PoseName.Walk);
			}
			NetView.RPC("RPC_ChangePose", PhotonTargets.MasterClient);
		}
	}

	[RPC]
	public void RPC_ChangePose() {
		if (_Pose == PoseName.Walk) {
			SetPose(PoseName.Sit);
			StopCommand();
		} else if (_Pose == PoseName.Sit) {
			SetPose(PoseName.Walk);
		}
	}

	void HandleInput() {
	}

	/// <summary>
	/// Loads the animation config and prepares the looping walk animations. Both sprites are parked
	/// on the first stop frame, paused, so the hero stands on a walk frame. The torso frame is
	/// scaled by the framerate ratio. For example, stop frame 4 with torso 12 fps and legs 8 fps
	/// gives torso frame 6.
	/// </summary>
	void SetupAnim() {
		_AnimConfig = DataBase.HeroAnimationConfigs[this.HeroType];

		_WalkAnim = new UVAnimation[2];
		_WalkAnim[0] = LegsSprite.GetAnim(UnitAnimType.Walk);
		_WalkAnim[0].loopCycles = -1;
		_WalkAnim[0].framerate = _AnimConfig.WalkLersFrameRate;

		_WalkAnim[1] = TorsoSprite.GetAnim(UnitAnimType.Walk);
		_WalkAnim[1].loopCycles = -1;
		_WalkAnim[1].framerate = _AnimConfig.WalkTorsoFrameRate;

		LegsSprite.Start();
		LegsSprite.PlayAnim(UnitAnimType.Walk, _AnimConfig.WalkLegsStopFrame1);
		LegsSprite.PauseAnim();

		TorsoSprite.Start();
		TorsoSprite.PlayAnim(UnitAnimType.Walk, (int)(_AnimConfig.WalkLegsStopFrame1 * _AnimConfig.WalkTorsoFrameRate / _AnimConfig.WalkLersFrameRate));
		TorsoSprite.PauseAnim();
	}

	/// <summary>
	/// Heroes of other teams start hidden. The aim picture shows only for the local owner's hero
	/// and never for AI heroes.
	/// </summary>
	protected override void Start() {
		base.Start();

		if (Team != World.LocalTeam) {
			Hide(true);
		}
		_TargetEffect.Stop();

		if (_Owner != null) {
			AimPicture.Hide(!_Owner.isLocal);
		} else {
			AimPicture.Hide(true);
		}
	}

	//Event
	public void OnMove(Vector3 mousePos) {

		if (IsDead) {
			return;
		}
		if (_PlayerTarget && _Target != null) {
			return;
		}

		Vector3 newPosition = Camera.main.ScreenToWorldPoint(mousePos);
		newPosition.x = Mathf.Clamp(newPosition.x, -HalfMapSize.x, HalfMapSize.x);
		newPosition.y = 0.1f;
		newPosition.z = Mathf.Clamp(newPosition.z, -HalfMapSize.z, HalfMapSize.z);

		_MoveEffect.Play(newPosition);
		if (Config.PVP) {
			// In PVP the owning client moves itself and serializes its own position.
			EnableNavigation(true);
			NetView.ClientSerialization = true;
		}
		MoveCommand(newPosition);
	}

	private bool _ChaseTarget = true;

	//Event
	public void OnTap(Vector3 mousePos) {
		// Casts up to 100 units against a layer mask. The hit entity, if any, comes from the
		// collider's parent.
		Ray ray = Camera.main.ScreenPointToRay(mousePos);

		int mask = 32;
		bool hit = Physics.Raycast(ray, out _RaycastHit, 100f, mask);

		Entity entity = null;
		if (hit && _RaycastHit.collider.transform.parent != null) {
			entity = _RaycastHit.collider.transform.parent.GetComponent<Entity>();
		}

		// Dead or stunned heroes ignore taps. This check runs after the raycast, whose hit stays
		// stored in `_RaycastHit`.
		if (IsDead) {
			return;
		}
		if (Stunned) {
			return;
		}

		// A tap on nothing clears any target on the master and turns into a move. `_Owner.ID`
		// means only player heroes reach this call.
		if (!hit) {
			if (_Target != null && _Owner != null) {
				NetView.RPC("RPC_SetTarget", PhotonTargets.MasterClient, _Owner.ID, -1);
			}
			OnMove(mousePos);
			return;
		}

		// An enemy tap asks the master to target it, unless it is already the target. An invisible
		// hero moves toward the tap point instead.
		if (entity != null && entity.Team != this.Team) {
			//На врага

			if (entity.gameObject != null) {
				if (Invisible == false) {
					if (_Target != entity) {
						// A client moving itself, or a hero with a weapon that can't fire while
						// walking, stops and writes its current state before the request goes out.
						if (NetView.ClientSerialization || !_Weapon.CanWalk) {
							StopCommand();
							WriteCurrent();
						}
						NetView.RPC("RPC_SetTarget", PhotonTargets.MasterClient, _Owner.ID, entity.NetView.viewID);
					}
				} else {
					//no target if invisible - move
					OnMove(mousePos);
				}
			}
			return;
		} else {
			// A tap on an ally or the ground clears the target. A walking hero moves there, and a
			// sitting hero only asks the master to face the hit point.
			if (_Target != null) {
				NetView.RPC("RPC_SetTarget", PhotonTargets.MasterClient, _Owner.ID, -1);
			}
			if (_Pose == PoseName.Walk) {
				OnMove(mousePos);
			} else if (_Pose == PoseName.Sit) {
				//пассивный взгляд
				NetView.RPC("LookAt", PhotonTargets.MasterClient, _RaycastHit.point);
			}
		}
	}

	/// <summary>
	/// Rewards experience and money for a kill by a projectile after the base class handles the
	/// kill.
	/// </summary>
	public override void Killed(Projectile projectile, Entity victim) {
		base.Killed(projectile, victim);
		AddExperience(victim);
		AddMoney(victim);
	}

	/// <summary>
	/// Kills of teammates pay nothing. Mob money passes through the MoneyKillingBonus parameter,
	/// while turret and hero money use the config value unchanged. Each kill counter is broadcast
	/// as a short or byte. Any other victim type leaves value at 0, which is still added and
	/// broadcast.
	/// </summary>
	void AddMoney(Entity victim) {
		if (victim.Team == Team) return;

		float value = 0f;
		if (victim.Type == EntityType.Mob) {
			value = GetParameterValue(ParameterType.MoneyKillingBonus, DataBase.HeroCommonConfig.GetMoney(EntityType.Mob, victim.Level));
			_HeroStats.KilledMobs++;
			NetView.RPC("RPC_KilledMobs", PhotonTargets.Others, (short)_HeroStats.KilledMobs);
		} else if (victim.Type == EntityType.Turret) {
			value = DataBase.HeroCommonConfig.GetMoney(EntityType.Turret, victim.Level);
			_HeroStats.KilledTurrets++;
			NetView.RPC("RPC_KilledTurrets", PhotonTargets.Others, (byte)_HeroStats.KilledTurrets);
		} else if (victim.Type == EntityType.Hero) {
			value = DataBase.HeroCommonConfig.GetMoney(EntityType.Hero, victim.Level);
			_HeroStats.KilledHeroes++;
			World.Instance.UpdateScore();
			NetView.RPC("RPC_KilledHeroes", PhotonTargets.Others, (byte)_HeroStats.KilledHeroes);
		}

		Stats.TotalMoney += value;
		AddMoney(value);
		// The floating money effect appears only for non-zero rewards to player-owned heroes.
		if (value != 0 && _Owner != null) {
			World.Instance.SpawnMoneyEffect(this, victim, value);
		}
	}

	[RPC]
	public void RPC_KilledMobs(short killedMobs) {
		_HeroStats.KilledMobs = killedMobs;
	}

	[RPC]
	public void RPC_KilledTurrets(byte killedTurrets) {
		_HeroStats.KilledTurrets = killedTurrets;
	}

	[RPC]
	public void RPC_KilledHeroes(byte killedHeroes) {
		_HeroStats.KilledHeroes = killedHeroes;
	}

	[RPC]
	public void RPC_CheatAddMoney(float amount) {
		if (!Config.CheatsOn) return;
		AddMoney(amount);
	}

	/// <summary>
	/// Each change sends both current money and lifetime total, so receivers overwrite both values
	/// rather than adding to them.
	/// </summary>
	public void AddMoney(float amount) {
		_Money += amount;
		NetView.RPC("RPC_Money", PhotonTargets.Others, _Money, Stats.TotalMoney);
	}

	public void SpendMoney(float amount) {
		// Money floors at zero, so spending 50 with 30 held leaves 0. The lifetime total is not
		// reduced.
		_Money = Mathf.Max(_Money - amount, 0f);
		NetView.RPC("RPC_Money", PhotonTargets.Others, _Money, Stats.TotalMoney);
	}

	[RPC]
	void RPC_Respawn() {
		killed = false;
		Server_ChangeAction(ActionName.Stand);
		RPC_ChangeHealth(GetParameterValue(ParameterType.HealthMax));
		ResetToStart();
		InitNetwork(false);
		RPC_SetBushID(0);

		gameObject.SetActive(true);
		if (RespawnedEvent != null) {
			RespawnedEvent.Invoke(this);
		}

		_UIMapEntityBar.Hide(!IsLocalVisible);
	}

	[RPC]
	void RPC_Move(Vector3 pos) {
		MoveCommand(pos);
	}

	/// <summary>
	/// Ignored on inactive objects, such as a dead cached hero. The destination is flattened to
	/// height 0.1 before navigation starts.
	/// </summary>
	public void MoveCommand(Vector3 pos) {
		if (!gameObject.activeSelf) {
			return;
		}
		pos.y = 0.1f;
		Server_ChangeAction(ActionName.Move);
		SetNavigationDestination(pos);
	}

	/// <summary>
	/// Walks toward the target but stops 0.28 units short. A target 3 units away gives a 2.72-unit
	/// move. Closer than 0.28 clamps to 0, so the hero stays put. Returns without moving when
	/// chasing is off.
	/// </summary>
	void MoveToTarget() {
		if (!_ChaseTarget) {
			return;
		}

		Vector3 targetDirection = _Target.TM.localPosition - TM.localPosition;
		float len = targetDirection.magnitude;
		targetDirection /= len;

		len = Mathf.Max(len - 0.28f, 0f);
		MoveCommand(TM.localPosition + len * targetDirection);
	}

	[RPC]
	public void RPC_Stop() {
		ResetTarget();
		StopCommand();
	}

	public void StopCommand() {
		Server_ChangeAction(ActionName.Stand);
		StopNavigation();
	}

	/// <summary>
	/// Scales the walk framerate with speed and keeps the aim marker at weapon range.
	/// </summary>
	protected override void LateUpdate() {
		base.LateUpdate();
		if (Speed > 0f) {
			// Legs fps equals base fps times speed over twice the scaled step size, never below
			// half the base. For example, base 10, speed 1 and StepSize 50 give 10. The torso
			// keeps the same ratio to its own base rate.
			float fps = Mathf.Max(_AnimConfig.WalkLersFrameRate * Speed / (_AnimConfig.StepSize * scale * 2f), _AnimConfig.WalkLersFrameRate / 2f);
			LegsSprite.SetFramerate(fps);
			TorsoSprite.SetFramerate(fps / _AnimConfig.WalkLersFrameRate * _AnimConfig.WalkTorsoFrameRate);
		}

		if (AimPicture.IsVisible) {
			// Marker scale is Range / 192, so a range of 4.8 gives 0.025 on x and z.
			float scale = 1f / 80f * _Weapon.Range / 2.4f;
			AimPicture.transform.localPosition = new Vector3(0f, 40f, _Weapon.Range);
			AimPicture.transform.localScale = new Vector3(scale, 1f, scale);
		}
	}

	//UPDATE---------------------------------------------

	protected override void Update() {
		// Ownerless heroes run AI on the server and interpolation on clients. Player heroes on
		// clients only finish their own moves and animate. The full targeting logic below runs
		// only on the server.
		if (World.Instance.Pause) {
			return;
		}

		if (_Owner == null) {
			if (World.IsServer) {
				UpdateAI();
			} else {
				UpdateClient();
			}
			UpdateAnimation();
			return;
		}

		if (_Owner.isLocal) {
			HandleInput();
		}

		// A client that serializes itself ends its own move when navigation is nearly done,
		// because the server isn't driving it.
		if (!World.IsServer) {
			if (NetView.ClientSerialization) {
				if (Action == ActionName.Move) {
					if (IsNagivationAlmostCompleted()) {
						Server_ChangeAction(ActionName.Stand);
					}
				}
			}
			UpdateClient();
			UpdateAnimation();
			return;
		}

		base.Update();

		// A stunned hero stops moving, drops its target and stops firing, then skips everything
		// else this frame.
		if (Stunned) {
			if (Action == ActionName.Move) {
				StopCommand();
			}
			if (_Target != null) {
				ResetTarget();
				if (Action == ActionName.Move) {
					StopCommand();
				}
				_Weapon.StopFire();
			}
			return;
		}

		if (Action == ActionName.Move) {
			if (IsNagivationAlmostCompleted()) {
				Server_ChangeAction(ActionName.Stand);
			}
		}
		UpdateAnimation();

		// A target that becomes invisible to this team is dropped. If the player chose it and the
		// config allows Automove, the hero first walks to its last seen position.
		if (_Target != null) {
			if (_Target.IsVisible(this.Team) == false) {
				//Lost target
				Vector3 pos = _Target.TM.localPosition;
				if (_PlayerTarget && _HeroConfig.Automove) {
					MoveCommand(pos);
				}
				ResetTarget();
			} else {
				//Look at
				if (_Pose == PoseName.Sit) {
					LookAt(_Target.Position);
					if (_Weapon != null && CanAttack) {
						if (CheckCanFire(_Weapon, _Target)) {
							Fire(_Weapon);
						}
					}
				} else if (_Pose == PoseName.Walk && _Weapon != null) {
					// Standing with a target: fire if possible. Otherwise a player-chosen target
					// is chased or faced every 0.1 s, and an automatic target out of reach is
					// dropped.
					if (Action == ActionName.Stand) {
						LookAt(_Target.Position);
						if (CheckCanFire(_Weapon, _Target)) {
							if (CanAttack) {
								StopNavigation();
								Fire(_Weapon);
							}
						} else if (_PlayerTarget) {
							_NextReaction -= Time.deltaTime;
							if (_NextReaction <= 0f) {
								_NextReaction = 0.1f;
								if (_HeroConfig.Automove) {
									MoveToTarget();
								} else {
									LookAt(_Target.Position);
								}
							}
						} else {
							_NextReaction = 0.1f;
							ResetTarget();
						}

					} else if (Action == ActionName.Move) {
						if (_Weapon.CanWalk) {
							if (_PlayerTarget) {
								if (CheckCanFire(_Weapon, _Target)) {
									StopCommand();
									if (CanAttack) {
										Fire(_Weapon);
									}
								} else {
									_NextReaction = 0.1f;
									if (_HeroConfig.Automove) {
										MoveToTarget();
									}
								}
							} else {
								//не стреляем, если вышли из сектора
								if (CanAttack && CheckCanFire(_Weapon, _Target)) {
									if (TargetInSector(_Target, _HeroConfig.ViewTargetAngle)) {
										Fire(_Weapon);
									} else {
										ResetTarget();
									}
								}
							}
						} else {
							if (CheckCanFire(_Weapon, _Target)) {
								StopCommand();
								if (CanAttack) {
									Fire(_Weapon);
								}
							}
						}
					}
				}
			}
		} else {
			//Search target
			if (_HeroConfig.Autoattack && PathPending == false && _Autoattack == false && !_PlayerTarget) {
				if (Action == ActionName.Stand || _Weapon.CanWalk) {
					if (Invisible == false) {
						_NextReaction -= Time.deltaTime;
						if (_NextReaction <= 0f) {
							_NextReaction = AutoattackReaction;
							VisibilityEntityEntry entry = null;
							if (Action == ActionName.Stand) {
								entry = FindNearestEnemy(true, _Weapon.Range, true, float.MaxValue, EntityType.Count);
							} else if (_Weapon.CanWalk) {
								entry = FindNearestEnemy(true, _Weapon.Range, true, _HeroConfig.ViewTargetAngle, EntityType.Count);
							}
							if (entry != null && CanAttack && CheckCanFire(_Weapon, entry.Entity)) {
								if (Action == ActionName.Stand) {
									LookAt(entry.Entity.Position);
								}
								SetTarget(entry.Entity);
								Fire(_Weapon);
							}
						}
					}
				}
			}
		}

		// Returns the torso to walk or idle once it stopped animating and one attack interval plus
		// 0.02 s has passed since the last shot. For example, AttackSpeed 2 gives 0.52 s.
		if (!TorsoSprite.IsAnimating() && Time.time > (_LastShootTime + 1f / GetParameterValue(ParameterType.AttackSpeed)) + 0.02f) {
			if (TorsoSprite.GetCurAnim() != null) {
				if (TorsoSprite.GetCurAnim().name == UnitAnimType.Walk || TorsoSprite.GetCurAnim().name == UnitAnimType.Shoot) {
					if (TorsoSprite.GetAnim(ANIM_WALK_TRANSITION) != null) {
						// The transition clip plays once and returns, so walk or idle resumes on a
						// later frame once it ends.
						TorsoSprite.PlayAnim(ANIM_WALK_TRANSITION);
						TorsoSprite.SetFramerate(_AnimConfig.WalkTransitionFrameRate);
						TorsoSprite.GetAnim(ANIM_WALK_TRANSITION).loopCycles = 0;
						return;
					}
				}
			}

			if (Action == ActionName.Move) {
				PlayWalkAnimation();
			} else if (TorsoSprite.GetAnim(UnitAnimType.Idle) != null) {
				TorsoSprite.PlayAnim(UnitAnimType.Idle);
				TorsoSprite.SetFramerate(_AnimConfig.IdleFrameRate);
				TorsoSprite.GetAnim(UnitAnimType.Idle).loopCycles = -1;
			}
		}
	}

	/// <summary>
	/// When the hero has stopped, the legs keep walking until they reach one of the two stop
	/// frames, then both sprites pause there.
	/// </summary>
	void UpdateAnimation() {
		if (Action == ActionName.Stand && LegsSprite.IsAnimating() && LegsSprite.GetCurAnim().name == UnitAnimType.Walk) {
			if (_WalkAnim[0].GetCurPosition() == _AnimConfig.WalkLegsStopFrame1 || _WalkAnim[0].GetCurPosition() == _AnimConfig.WalkLegsStopFrame2) {
				LegsSprite.PauseAnim();
				if (TorsoSprite.GetCurAnim() != null && TorsoSprite.GetCurAnim().name == UnitAnimType.Walk) {
					TorsoSprite.PauseAnim();
				}
			}
		}
	}

	/// <summary>
	/// Server-only per-second tick that adds passive gold and broadcasts money. While the hero is
	/// dead, it also re-sends the remaining respawn time.
	/// </summary>
	void OnSecond() {
		float gold = _HeroConfig.GoldPerSecond;
		_Money += gold;
		Stats.TotalMoney += gold;

		NetView.RPC("RPC_Money", PhotonTargets.Others, _Money, Stats.TotalMoney);

		if (IsDead) {
			NetView.RPC("RPC_RespawnTime", PhotonTargets.Others, _RespawnTime);
		}
	}

	[RPC]
	void RPC_Money(float money, float totalMoney) {
		_Money = money;
		Stats.TotalMoney = totalMoney;
	}

	/// <summary>
	/// Countdown shared by Update and UpdateAI to throttle decisions. SetTarget and ResetTarget set
	/// it to 0 so the next frame reacts at once.
	/// </summary>
	float _NextReaction;
	/// <summary>
	/// Default navigation priority. UpdateLevelParameters may replace it with 50 minus the level.
	/// </summary>
	int _NavigationPriority = 49;

	/// <summary>
	/// Server-side AI loop: stun handling, then the HeroAI step, then moving to base, keeping or
	/// replacing the target, or searching within visibility distance.
	/// </summary>
	void UpdateAI() {
		base.Update();

		if (Stunned) {
			if (Action == ActionName.Move) {
				StopCommand();
			}
			if (_Target != null) {
				ResetTarget();
				_Weapon.StopFire();
			}
			return;
		}

		if (_AI == null) {
			return;
		}

		_AI.Update(Time.deltaTime);

		if (Action == ActionName.Move) {
			if (IsNagivationAlmostCompleted()) {
				Server_ChangeAction(ActionName.Stand);
			}
		}

		if (_AI.State == HeroAI.AIState.MoveToBase) {
			_AI.Walk();
			ResetTarget();
		} else {
			if (_Target != null) {
				// A lost target is replaced by the nearest enemy in weapon range. Only if none
				// exists does the AI walk to the lost target's last position.
				if (_Target.IsVisible(this.Team) == false) {
					Vector3 pos = _Target.TM.localPosition;
					ResetTarget();
					if (!SetTargetInWeaponRange()) {
						MoveCommand(pos);
					}
				} else {
					// Standing or moving, the AI decides once per NextAIReaction. It fires when
					// able, otherwise switches to an enemy already in range, otherwise runs at the
					// current target.
					if (Action == ActionName.Stand) {
						_NextReaction -= Time.deltaTime;
						if (_NextReaction <= 0f) {
							LookAt(_Target.TM.localPosition);
							_NextReaction = NextAIReaction;

							if (CheckCanFire(_Weapon, _Target)) {
								if (CanAttack) {
									Fire(_Weapon);
								}
							} else if (!SetTargetInWeaponRange()) {
								//Нельзя стрелять, ищем ближайшего на дистории
								MoveCommand(_Target.TM.localPosition);
							}
						}
					} else if (Action == ActionName.Move) {
						_NextReaction -= Time.deltaTime;
						if (_NextReaction <= 0f) {
							_NextReaction = NextAIReaction;

							if (CheckCanFire(_Weapon, _Target)) {
								if (CanAttack) {
									LookAt(_Target.TM.localPosition);
									Fire(_Weapon);
								} else {
									StopCommand();
								}
							} else if (!SetTargetInWeaponRange()) {
								//не можем стрелять - бежим
								MoveCommand(_Target.TM.localPosition);
							}
						}
					}
				}
			} else {
				_NextReaction -= Time.deltaTime;
				if (_NextReaction <= 0f) {
					// After a target is found, `_NextReaction` stays at 0, which SetTarget set, so
					// the AI reacts again on the next frame. A failed search waits a full
					// NextAIReaction.
					VisibilityEntityEntry entry = FindNearestEnemy(true, GetParameterValue(ParameterType.VisibilityDistance), false, float.MaxValue, EntityType.Count);
					if (entry != null) {
						SetTarget(entry.Entity);
						AI_HandleSetTarget();
					} else {
						_NextReaction = NextAIReaction;
					}
				}
				
				// With no target, HeroAI keeps walking.
				if (_Target == null) {
					_AI.Walk();
				}
			}
		}
	}

	/// <summary>
	/// First reaction to a new AI target: fire if in reach, stop if it can't attack yet, otherwise
	/// move toward the target and wait one interval.
	/// </summary>
	void AI_HandleSetTarget() {
		if (CheckCanFire(_Weapon, _Target)) {
			if (CanAttack) {
				LookAt(_Target.TM.localPosition);
				Fire(_Weapon);
			} else {
				StopCommand();
			}
		} else {
			MoveCommand(_Target.TM.localPosition);
			_NextReaction = NextAIReaction;
		}
	}

	/// <summary>
	/// Targets the nearest visible enemy within weapon range. Returns false and leaves the target
	/// unchanged when there is none.
	/// </summary>
	bool SetTargetInWeaponRange() {
		VisibilityEntityEntry entry = FindNearestEnemy(true, _Weapon.Range, false, float.MaxValue, EntityType.Count);
		if (entry != null) {
			SetTarget(entry.Entity);
			return true;
		}
		return false;
	}
	public void UpdateDead() {
		if (!IsDead) {
			return;
		}
	}

	/// <summary>
	/// AI heroes, player targets and weapons that can't fire while walking all stop before
	/// shooting. Standing heroes send their facing as one byte so other peers turn too.
	/// </summary>
	void Fire(Weapon weapon) {
		base.Fire();
		if(_Owner == null || _PlayerTarget || !weapon.CanWalk) {
			StopCommand();
		}
		if (Action == ActionName.Stand) {
			byte angle = MovableUnitInfo.FromAngle(TM.localEulerAngles.y);
			NetView.RPC("RPC_LookAt", PhotonTargets.Others, angle);
		}
		weapon.Fire(_Target);
	}

	[RPC]
	void RPC_LookAt(byte angle) {
		Quaternion rotation = Quaternion.Euler(0f, MovableUnitInfo.ToAngle(angle), 0f);
		TM.localRotation = rotation;
	}

	[RPC]
	void RPC_FireClientEffect() {
		if (!TorsoSprite.IsAnimating() || (TorsoSprite.GetCurAnim().name != UnitAnimType.Shoot.ToString())) {
			TorsoSprite.PlayAnim(UnitAnimType.Shoot.ToString());
		}
		
		TorsoSprite.SetFramerate(_AnimConfig.ShootTorsoFrameRate);

		_LastShootTime = Time.time;

		_Weapon.PlayShootEffect();
	}

	protected override void OnProjectileSpawned() {
		NetView.RPC("RPC_FireClientEffect", PhotonTargets.All);
	}

	[RPC]
	void RPC_RequestRespawn(int money, bool isMcoins) {
		if (!isMcoins) {
			if (money != (int)DataBase.HeroCommonConfig.MCoinsRespawnCost.GetValue(Level) || _Money < money) {
				Debug.LogError("Hero | RPC_RequestRespawn wrong respawn cost " + money + "!");
				return;
			}
			_HeroStats.RespawnSpentMoney += money;
			SpendMoney(money);
		} else {
			if (money != (int)DataBase.HeroCommonConfig.MCoinsRespawnCost.GetValue(Level)) {
				Debug.LogError("Hero | RPC_RequestRespawn wrong respawn cost " + money + "M!");
				return;
			}
		}
		Statistics.RespawnBought();
		_HeroStats.RespawnRequests++;
		RespawnTime = 0f;
	}

	[RPC]
	void RPC_ThrowGrenade(Vector3 point) {
		StopCommand();
		LookAt(point);
	}

	[RPC]
	void RPC_SetTarget(int playerID, int id) {
		if (id == -1) {
			ResetTarget();
			return;
		}

		PhotonView pv = PhotonNetwork.networkingPeer.GetPhotonView(id);
		if (pv == null || pv.gameObject == null) {
			return;
		}

		Entity entity = pv.gameObject.GetComponent<Entity>();
		PhotonPlayer player = PhotonPlayer.Find(playerID);

		_PlayerTarget = true;

		if (World.IsServer) {
			SetTarget(entity);
		}

		// SetTarget clears `_PlayerTarget`, so it is set again here to mark the target as
		// player-chosen.
		_PlayerTarget = true;
		_NextReaction = 0f;

		NetView.RPC("RPC_ConfirmTarget", player, id);
		// An in-range target stops movement so firing can start at once.
		if (GetDistance(_Target) <= _Weapon.Range) {
			StopCommand();
		}

		// Re-enables chasing, which SetTarget turned off.
		_ChaseTarget = true;
	}

	[RPC]
	void RPC_ConfirmTarget(int id) {
		PhotonView pv = PhotonNetwork.networkingPeer.GetPhotonView(id);
		Entity entity = pv.gameObject.GetComponent<Entity>();

		_Target = entity;
		_TargetEffect.Play(_Target);

		if (Config.PVP) {
			StopCommand();
			EnableNavigation(false);
			NetView.ClientSerialization = false;
		}
	}

	[RPC]
	void RPC_ResetTarget() {
		_NextReaction = 0f;
		_Target = null;
		_TargetEffect.Stop();

		if (Config.PVP) {
			EnableNavigation(true);
			NetView.ClientSerialization = true;
		}
	}

	/// <summary>
	/// Replaces any current target. Movement stops only when picking a first target while moving
	/// with a player target. Flags and timers reset, the kill subscription is added, listeners are
	/// notified, and the local owner sees the target marker.
	/// </summary>
	public void SetTarget(Entity target) {
		bool attack = false;

		if (_Target != null) {
			attack = true;
			ResetTarget();
		}

		if (Config.PVP && _Weapon.Config.CanWalk) {
			EnableNavigation(true);
		}

		if (!attack && Action == ActionName.Move && _PlayerTarget) {
			StopCommand();
		}

		_PlayerTarget = false;
		_ChaseTarget = false;
		_NextCheckFire = 0f;
		_NextReaction = 0f;
		_Target = target;
		// ResetTarget removes this subscription, so every target change keeps exactly one handler
		// on the current target.
		_Target.OnKilled += TargetOnKillHandler;

		if (SetTargetEvent != null) {
			SetTargetEvent.Invoke(_Target);
		}

		if (_Owner != null && _Owner.isLocal) {
			_TargetEffect.Play(_Target);
		}
	}

	/// <summary>
	/// No-op without a target. Otherwise clears the flags, unsubscribes from the kill event, hides
	/// the marker, notifies listeners, disables PVP navigation for player heroes and tells a
	/// non-master owner to reset too.
	/// </summary>
	private void ResetTarget() {
		if (_Target == null) {
			return;
		}

		_NextReaction = 0f;
		_PlayerTarget = false;
		_ChaseTarget = false;
		_Target.OnKilled -= TargetOnKillHandler;

		_Target = null;

		_TargetEffect.Stop();

		if (SetTargetEvent != null) {
			SetTargetEvent.Invoke(null);
		}

		if (Config.PVP) {
			if (_Owner != null) {
				EnableNavigation(false);
			}
		}

		if (_Owner != null && !_Owner.isMasterClient) {
			NetView.RPC("RPC_ResetTarget", _Owner);
		}
	}

	/// <summary>
	/// Drops the target when someone else killed it. Kills by this hero go through OnKilledByEntity
	/// instead.
	/// </summary>
	void TargetOnKillHandler(Entity victim, Entity killer) {
		if (killer != this && victim == this._Target) {
			ResetTarget();
		}
	}

	void MadeKillHandler(Entity victim) {
		OnKilledByEntity(victim, this);
	}

	/// <summary>
	/// Handles a kill this hero saw or made. Money is paid only for its own kills, while experience
	/// is granted for any kill. The base class runs only for victims in this hero's range list.
	/// </summary>
	protected override void OnKilledByEntity(Entity victim, Entity killer) {
		if (victim == _Target) {
			ResetTarget();
		}

		if (killer == this) {
			AddMoney(victim);
		}

		AddExperience(victim);

		VisibilityEntityEntry entry = GetEntryFromRangeList(victim);
		if (entry != null) {
			base.OnKilledByEntity(victim, killer);
		}
	}

	/// <summary>
	/// No gain at max level, for teammates or for zero config values. The value passes through the
	/// Experience parameter. The loop can raise several levels at once and, at LevelMax, pins
	/// experience to that level's threshold. For example, with thresholds 100 and 200, gaining 250
	/// from 0 raises two levels.
	/// </summary>
	void AddExperience(Entity entity) {
		if (_Level == DataBase.HeroCommonConfig.LevelMax) {
			return;
		}

		if (entity.Team == Team) {
			return;
		}

		int value = DataBase.HeroCommonConfig.GetExperience(entity.Type, entity.Level);
		if (value == 0) {
			return;
		}

		value = (int)GetParameterValue(ParameterType.Experience, value);
		World.Instance.SpawnExperienceEffect(this, entity, value);

		bool levelUp = false;
		Stats.ExperienceLast = value;
		Experience += value;
		while (_Experience >= DataBase.HeroCommonConfig.GetExperienceForLevel(_Level + 1)) {
			_Level++;
			levelUp = true;

			if (_Level == DataBase.HeroCommonConfig.LevelMax) {
				_Experience = DataBase.HeroCommonConfig.GetExperienceForLevel(_Level);
				break;
			}
		}

		if (levelUp) {

			AddEffect(EffectName.LevelUp, TM, true);
			// Only the local player's own hero plays the level-up sound.
			if (System.Object.ReferenceEquals(_Owner, PhotonNetwork.player)) {
				SoundManager.Play(SoundName.LevelUp);
			}
			UpdateLevelParameters();
			if (OnLevelUpEvent != null) {
				OnLevelUpEvent.Invoke(this);
			}
		}

		NetView.RPC("RPC_ExperienceLevel", PhotonTargets.Others, _Experience, _Level);
	}

	[RPC]
	void RPC_ExperienceLevel(int exp, int level) {
		if (_Level < level) {
			AddEffect(EffectName.LevelUp, TM, true);
			_Level = level;
			UpdateLevelParameters();
		} else {
			_Level = level;
		}

		_Experience = exp;
	}

	[RPC]
	public void RPC_CheatAddExperience(int value) {
		if (!Config.CheatsOn || _Level == DataBase.HeroCommonConfig.LevelMax) {
			return;
		}

		bool levelUp = false;
		Experience += value;

		while (_Experience >= DataBase.HeroCommonConfig.GetExperienceForLevel(_Level + 1)) {
			_Level++;
			levelUp = true;

			if (_Level == DataBase.HeroCommonConfig.LevelMax) {
				_Experience = DataBase.HeroCommonConfig.GetExperienceForLevel(_Level);
				break;
			}
		}

		if (levelUp) {
			AddEffect(EffectName.LevelUp, TM, true);
			UpdateLevelParameters();
			if (OnLevelUpEvent != null) {
				OnLevelUpEvent.Invoke(this);
			}
		}

		NetView.RPC("RPC_ExperienceLevel", PhotonTargets.Others, _Experience, _Level);
	}

	/// <summary>
	/// Moves the aim marker to weapon range and grows the visual with level. For example, level 8
	/// gives k ≈ 0.467 and scale ≈ 1.14. When enabled, the server sets navigation priority to 50
	/// minus the level, so level 5 gets 45.
	/// </summary>
	protected override void UpdateLevelParameters() {
		base.UpdateLevelParameters();

		Vector3 localPosition = AimPicture.transform.localPosition;
		localPosition.z = _Weapon.Range;
		AimPicture.transform.localPosition = localPosition;

		float k = Mathf.Clamp01((_Level - 1f) / MaxScaleLevel);
		float scale = Mathf.Lerp(1f, MaxScale, k);
		VisualGameObject.transform.localScale = new Vector3(scale, 1f, scale);

		if (World.IsServer && Config.Data.ChangeHeroNavigationPriority) {
			_NavigationPriority = 50 - _Level;
			SetNavigationPriority(_NavigationPriority);
		}
	}

	/// <summary>
	/// Progress within the current level. For example, thresholds 100 and 200 with 150 experience
	/// return 0.5 and the caption "50 / 100". Max level returns 1 and "MAX".
	/// </summary>
	public float GetLevelProgress(out string caption) {
		if (_Level == DataBase.HeroCommonConfig.LevelMax) {
			caption = "MAX";
			return 1f;
		}
		int min = DataBase.HeroCommonConfig.GetExperienceForLevel(_Level);
		int max = DataBase.HeroCommonConfig.GetExperienceForLevel(_Level + 1);
		float value = (float)(_Experience - min) / (float)(max - min);

		caption = (_Experience - min) + " / " + (max - min);

		return value;
	}

	/// <summary>
	/// Не округляет
	/// </summary>
	public float GetLevelProgress() {
		if (_Level == DataBase.HeroCommonConfig.LevelMax) {
			return 1f;
		}
		int min = DataBase.HeroCommonConfig.GetExperienceForLevel(_Level);
		int max = DataBase.HeroCommonConfig.GetExperienceForLevel(_Level + 1);
		float value = (float)(_Experience - min) / (float)(max - min);
		return value;
	}

	public float GetArmor() {
		return 0;
	}

	[RPC]
	public void RPC_RespawnTime(float time) {
		_RespawnTime = time;
	}

	float _RespawnTime;
	public float RespawnTime {
		get {
			return _RespawnTime;
		}
		set {
			_RespawnTime = value;
		}
	}

	/// <summary>
	/// On the server, stops the hero and removes level-based money from player heroes. The
	/// money-loss effect still spawns for AI heroes. All peers spawn the death effect and mark the
	/// hero near base before the base class runs.
	/// </summary>
	protected override void Killed(Entity killer) {
		if (_Target != null) {
			ResetTarget();
		}
		if (_Owner != null) {
			_TargetEffect.Stop();
		}
		if (World.IsServer) {
			StopCommand();
			
			float value = DataBase.HeroCommonConfig.HeroKilledMoneyLoose.GetValue(_Level);
			if (_Owner != null) {
				SpendMoney(value);
			}
			World.Instance.SpawnMoneyEffect(this, -value);
		}

		NetView.RPC("RPC_SpawnDeathEffect", PhotonTargets.All);
		NetView.RPC("RPC_NearBase", PhotonTargets.All, true);
		base.Killed(killer);
	}

	[RPC]
	public override void RPC_CasheObject() {
		_HeroStats.Deathes++;
		if (_Owner != null && _Owner.isLocal) {
			_TargetEffect.Stop();
		}
		if (World.IsServer) {
			StopCommand();
			if (_Target != null) {
				ResetTarget();
			}
		}
		_RespawnTime = DataBase.HeroCommonConfig.Respawn.GetValue(_Level);
		base.RPC_CasheObject();
	}

	/// <summary>
	/// Only heroes of other teams hide their sprites, map bar and shadow. Their aim picture stays
	/// hidden even when the hero is shown.
	/// </summary>
	protected override void Hide(bool value) {
		base.Hide(value);
		if (Team != World.LocalTeam) {			
			AimPicture.Hide(true);
			LegsSprite.Hide(value);
			TorsoSprite.Hide(value);
			_UIMapEntityBar.Hide(value);
			ShadowSprite.Hide(value);
		}
	}

	float _Money;
	int _Experience;
	bool _Autoattack;
	Entity _Target;
	PoseName _Pose;

	public float Money {
		get { return _Money; }
	}

	/// <summary>
	/// The setter ignores unchanged values. The level loops write `_Experience` directly when
	/// clamping.
	/// </summary>
	public int Experience {
		get {
			return _Experience;
		}
		set {
			if (_Experience == value) {
				return;
			}
			_Experience = value;
		}
	}

	public bool Autoattack {
		get {
			return _Autoattack;
		}
	}

	public Entity Target {
		get { return _Target; }
	}

	/// <summary>
	/// `_Low` mirrors the sitting pose.
	/// </summary>
	void SetPose(PoseName pose) {
		_Pose = pose;
		_Low = _Pose == PoseName.Sit;
	}

	public PoseName Pose {
		get {
			return _Pose;
		}
	}

	protected override void OnVisibilityChanged() {
		base.OnVisibilityChanged();

		if (Action == ActionName.Move) {
			PlayWalkAnimation();
		}
	}

	/// <summary>
	/// Resumes walking from the legs' current frame, with the torso frame scaled by the framerate
	/// ratio so both stay in step.
	/// </summary>
	protected override void PlayWalkAnimation() {
		LegsSprite.PlayAnim(UnitAnimType.Walk, _WalkAnim[0].GetCurPosition());
		TorsoSprite.PlayAnim(UnitAnimType.Walk, (int)(_WalkAnim[0].GetCurPosition() * _AnimConfig.WalkTorsoFrameRate / _AnimConfig.WalkLersFrameRate));
	}

	[RPC]
	public override void RPC_SetBushID(byte id) {
		base.RPC_SetBushID(id);
		UpdateSpriteColor();
	}

	/// <summary>
	/// A hero in a bush (`_BushID` not 0) or invisible is drawn at 70% alpha. Otherwise it is drawn
	/// opaque.
	/// </summary>
	void UpdateSpriteColor() {
		if (_BushID == 0 && !Invisible) {
			LegsSprite.SetColor(Color.white);
			TorsoSprite.SetColor(Color.white);
		} else {
			Color color = new Color(1f, 1f, 1f, 0.7f);
			LegsSprite.SetColor(color);
			TorsoSprite.SetColor(color);
		}
	}

	[RPC]
	void RPC_SpawnDeathEffect() {
		SoundManager.Play(_HeroConfig.SoundDeath, Position);
		GameObject deathObject = (GameObject)Instantiate(DeathSpritePrefab, LegsSprite.transform.position, LegsSprite.transform.rotation);
		deathObject.transform.localScale = LegsSprite.transform.localScale;
		DeathEffect deathEffect = deathObject.GetComponent<DeathEffect>();
		deathEffect.Play(this);
	}

	HeroStats _HeroStats = new HeroStats();
	public HeroStats Stats {
		get { return _HeroStats; }
	}

	bool _NearBase = true;
	public bool NearBase {
		get { return _NearBase; }
	}

	public Action<bool> NearBaseEvent;

	[RPC]
	public void RPC_NearBase(bool near) {
		_NearBase = near;
		if (NearBaseEvent != null) {
			NearBaseEvent.Invoke(_NearBase);
		}

		if (!Config.PVP) {
			if (_NearBase && Owner != null && Owner.isLocal) {
				Vector3 zone = World.Instance.GetBasement(Team).Position;
				Effect effect = CacheManager.Instance.Get(EffectName.GreenZone, zone, Quaternion.identity, true);
				effect.SetStartSize(10.8f);
			}
		}
	}

	float _PrevTime;
	/// <summary>
	/// When stats display is on, the local owner's hero records the longest gap in real time
	/// between received updates in LastMaxTime.
	/// </summary>
	public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		base.OnPhotonSerializeView(stream, info);
		if (Config.Data.ShowStats) {
			if (stream.isReading && _Owner != null && _Owner.isLocal) {
				float time = Time.realtimeSinceStartup;
				float diff = time - _PrevTime;
				if (diff > LastMaxTime) {
					LastMaxTime = diff;
				}
				_PrevTime = time;
			}
		}
	}

	public float LastMaxTime;
}
