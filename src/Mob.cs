/*
 * A network-spawned lane mob whose AI runs only on the server. It walks its route's waypoints in
 * order, and every 0.2 seconds it looks for the nearest visible enemy, chases it into weapon range
 * and fires when it can. It throws grenades on a timer with a chance that depends on the target
 * type, and uses an aid kit when its health drops below a configured fraction. Clients only run
 * the client update and the leg, torso and helmet sprite animations, and hide mobs of the other
 * team. Spawn parameters arrive through Photon instantiation data and are applied before Init,
 * because Init builds the difficulty-scaled config.
 */
using UnityEngine;

public class Mob : MovableUnit
{    
	public PackedSprite LegsSprite;
    public PackedSprite TorsoSprite;
    public PackedSprite ShadowSprite;

    public PackedSprite[] HelmetSprites;

    public GameObject DeathSpritePrefab;
    public FireEffect SpriteFire;

    private float _Difficulty;

    private const float scale = 0.014f;

    private PackedSprite _HelmetSprite;
    private MobConfig _Config;

    private UVAnimation[] _WalkAnim;
    private const float AutoattackReaction = 0.2f;
    private float _NextCheckFire;
    private float _GrenadeTimer;

    private Route _Route;
    private Vector3 _RoutePos;
    private int _PointIndex;
    private float _MinWaypointDistance;
    
    private Vector3 _TargetPos;
    private Entity _Target;


    /// <summary>
    /// The instantiation data layout is: 0 config id, 1 team, 2 route lane, 3 route team, 4 level,
    /// 5 difficulty. The route is resolved only on the server, and clients pass null because they
    /// never walk it.
    /// </summary>
    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        string id = (string)NetView.instantiationData[0];
        TeamType team = (TeamType)(byte)NetView.instantiationData[1];
        byte routeLane = (byte)NetView.instantiationData[2];
        byte routeTeam = (byte)NetView.instantiationData[3];
        _Level = (byte)NetView.instantiationData[4];
        // The difficulty must be stored before Init, since Init reads _Difficulty to build the
        // config.
        _Difficulty = (float)NetView.instantiationData[5];

        Route route = null;
        if (World.IsServer)
        {
            route = World.Instance.GetRoute(team, routeLane, routeTeam);
        }

        Init(id, team, route);
    }

    public void Init(string id, TeamType team, Route route)
    {
        MobConfig cfg = DataBase.MobConfigs.Get(id).CreateWithDifficulty(_Difficulty);

        Init(team, EntityType.Mob);

        // Appending the view id makes each spawned mob's name unique within a match.
        name = id + "_" + Team + "_" + NetView.viewID;
        InternalName = name;

        Initialize(cfg);
        UpdateLevelParameters();

        SetupAnim();

        // The server subscribes to health changes for aid-kit use, starts walking at waypoint 0
        // and fills the inventory with the item names listed in the AI config for this mob type.
        if (World.IsServer)
        {
            HealthChangedEvent += HealthChangedHanlder;

            _Route = route;
            _PointIndex = 0;
            WalkRouteNextWaypoint();
            CalcNextReaction();
            // This radius is compared as a squared distance in Update, against 0.36.
            _MinWaypointDistance = 0.6f;
            AIMobConfig mobAIConfig = DataBase.AIConfig.Mobs[_Config.MobType];

            for (int i = 0; i < mobAIConfig.Items.Length; ++i)
            {
                Inventory.AddItem(mobAIConfig.Items[i]);
            }
        }
        else
        {
            InitNetwork(true);
            SetupAnim();
            if (Team != World.LocalTeam)
            {
                Hide(true);
            }
        }
    }

    /// <summary>
    /// Uses an aid kit whenever health drops below HealthMinRelativeValue times HealthMax, for
    /// example below 60 when the fraction is 0.3 and the maximum is 200. This check runs on every
    /// health change while the aid-kit slot is not empty.
    /// </summary>
    void HealthChangedHanlder(Entity entity, float prevValue, float curValue)
    {
        float max = GetParameterValue(ParameterType.HealthMax);

        AIMobConfig mobAIConfig = DataBase.AIConfig.Mobs[_Config.MobType];
        float minvalue = mobAIConfig.HealthMinRelativeValue * max;

        if (curValue < minvalue)
        {
            InventorySlot slot = Inventory[SlotType.AidKit];
            if (!slot.IsEmpty)
            {
                UseItemOnSelf(SlotType.AidKit);
            }
        }
    }

    protected void Initialize(MobConfig cfg)
    {
        base.Initialize(cfg);
        _Config = cfg;
        AddParameter(ParameterType.ThrowDistance, _Config.ThrowDistance);

        SpriteFire.SetVisible(false);
        // The weapon is placed at the muzzle-fire sprite's position.
        _Weapon.transform.localPosition = SpriteFire.transform.localPosition;
    }

    public MobConfig Config
    {
        get
        {
            return _Config;
        }
    }


    /// <summary>
    /// Only mobs of a team other than the local one toggle their sprites and map bar. On being
    /// revealed, the animation is set up again so the sprites resume walking.
    /// </summary>
    protected override void Hide(bool value)
    {
        base.Hide(value);
        if (Team != World.LocalTeam)
        {
            LegsSprite.Hide(value);
            TorsoSprite.Hide(value);
            _UIMapEntityBar.Hide(value);

            ShadowSprite.Hide(value);
            _HelmetSprite.Hide(value);

            if (!value)// need to reset animation after hide
            {
                SetupAnim();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (World.IsServer)
        {

            SetNavigationPriority(99);
        }
        else
        {
            collider.enabled = false;
        }
    }

    protected override void Start()
    {
        base.Start();
        if (World.IsServer)
        {
            SetupAnim();
            if (Team != World.LocalTeam)
            {
                Hide(true);
            }
        }
    }

    /// <summary>
    /// Picks the helmet sprite whose index equals the team's enum value and deactivates the others.
    /// It configures the leg, torso and helmet walk animations to loop endlessly at 24 frames per
    /// second and starts them at frame 7. If no helmet matches, the helmet entry stays null and the
    /// helmet animation is not started.
    /// </summary>
    private void SetupAnim()
    {
        LegsSprite.Start();
        TorsoSprite.Start();
        ShadowSprite.Start();
        for (int i = 0; i < HelmetSprites.Length; ++i)
        {
            if (i == (int)Team)
            {
                _HelmetSprite = HelmetSprites[i];
                _HelmetSprite.gameObject.SetActive(true);
                _HelmetSprite.Start();
            }
            else
            {
                HelmetSprites[i].gameObject.SetActive(false);
            }
        }

        _WalkAnim = new UVAnimation[3] 
        {
            LegsSprite.GetAnim(UnitAnimType.Walk), TorsoSprite.GetAnim(UnitAnimType.Walk), null
        };

        _WalkAnim[0].loopCycles = -1;
        _WalkAnim[0].framerate = 24;

        _WalkAnim[1].loopCycles = -1;
        _WalkAnim[1].framerate = 24;

        if (_HelmetSprite == null)
        {
            Debug.LogError("Helmet " + Team + " not found!");
            return;
        }

        _WalkAnim[2] = _HelmetSprite.GetAnim(_Config.MobType + UnitAnimType.Walk);
        _WalkAnim[2].loopCycles = -1;
        _WalkAnim[2].framerate = 24;

        LegsSprite.PlayAnim(UnitAnimType.Walk, 7);
        TorsoSprite.PlayAnim(UnitAnimType.Walk, 7);
        _HelmetSprite.PlayAnim(_Config.MobType + UnitAnimType.Walk, 7);

    }

    /// <summary>
    /// A standing mob keeps animating until the legs reach frame 7 or 19, and only then are all
    /// three sprites paused.
    /// </summary>
    void UpdateAnimation()
    {
        if (Action == ActionName.Stand && LegsSprite.IsAnimating())
        {
            if (_WalkAnim[0].GetCurPosition() == 7 || _WalkAnim[0].GetCurPosition() == 19)
            {
                LegsSprite.PauseAnim();
                TorsoSprite.PauseAnim();
                _HelmetSprite.PauseAnim();
            }
        }
    }

    /// <summary>
    /// Mobs inside a bush, meaning a non-zero bush id, are tinted to 70% opacity, and leaving the
    /// bush restores full white.
    /// </summary>
    private static Color _GrassColor = new Color(1.0f, 1.0f, 1.0f, 0.7f);
    [RPC]
    public override void RPC_SetBushID(byte id)
    {
        base.RPC_SetBushID(id);
        if (_BushID != 0)
        {
            _HelmetSprite.SetColor(_GrassColor);
            LegsSprite.SetColor(_GrassColor);
            TorsoSprite.SetColor(_GrassColor);
        }
        else
        {
            _HelmetSprite.SetColor(Color.white);
            LegsSprite.SetColor(Color.white);
            TorsoSprite.SetColor(Color.white);
        }
    }

    /// <summary>
    /// The update order on the server is as follows. Count down the grenade timer. If stunned, stop
    /// and drop the target. Switch to standing when navigation is nearly done. Then either handle
    /// the current target or search for one and follow the route.
    /// </summary>
    protected override void Update()
    {
        if (IsDead)
            return;

        if (!World.IsServer)
        {
            UpdateClient();
            UpdateAnimation();
            return;
        }
        base.Update();
        
        _GrenadeTimer -= Time.deltaTime;

        if (Stunned)
        {
            if (Action == ActionName.Move)
            {
                Stop();
            }

            if (_Target != null)
            {
                ResetTarget();
                _Weapon.StopFire();
            }
            return;
        }

        if (Action == ActionName.Move && IsNagivationAlmostCompleted())
        {
            Server_ChangeAction(ActionName.Stand);
        }

        UpdateAnimation();

        if (_GrenadeTimer <= 0 && _Target != null)
        {
            ThrowGrenade(_Target);
        }

        if (_Target != null)
        {
            // When the target is lost from sight, the mob first tries another enemy in weapon
            // range, and otherwise moves to where the lost target was last seen.
            if (!_Target.IsVisible(Team))
            {
                Vector3 lastPointPos = _Target.TM.localPosition;
                ResetTarget();

                if (!SetTargetInWeaponRange())
                {
                    Move(lastPointPos);
                }
            }
            else
            {
                // While standing, the mob faces the target and fires if it can. Otherwise it
                // resets the reaction timer and either switches to another enemy in weapon range
                // or walks toward the target.
                if (Action == ActionName.Stand)
                {
                    LookAt(_Target.TM.localPosition);
                    if (CanAttack)
                    {
                        if (CheckCanFire(_Weapon, _Target))
                        {
                            Fire();
                        }
                        else
                        {
                            _NextReaction = AutoattackReaction;

                            if (!SetTargetInWeaponRange())
                            {
                                Move(_Target.TM.localPosition);
                            }
                        }
                    }
                }
                else if (Action == ActionName.Move)
                {
                    _NextCheckFire -= Time.deltaTime;
                    if (_NextCheckFire <= 0)
                    {
                        // While moving, the fire check runs every 0.1 seconds. Once firing becomes
                        // possible, the mob stops so the standing branch fires on a later frame.
                        // Otherwise it re-picks or chases the target every AutoattackReaction
                        // seconds.
                        _NextCheckFire = 0.1f;
                        if (CanAttack && CheckCanFire(_Weapon, _Target))
                        {
                            Stop();
                            _NextCheckFire = 0;

                        }
                        else
                        {
                            _NextReaction -= Time.deltaTime;
                            if (_NextReaction <= 0)
                            {
                                _NextReaction = AutoattackReaction;
                                if (!SetTargetInWeaponRange())
                                {
                                    Move(_Target.TM.localPosition);
                                }
                            }
                        }
                    }
                }
            }

        }
        else
        {
            // With no target, the mob searches for the nearest enemy within visibility distance
            // every 0.2 seconds.
            _NextReaction -= Time.deltaTime;
            if (_NextReaction <= 0)
            {
                _NextReaction = AutoattackReaction;
                VisibilityEntityEntry visibilityEntityEntry = FindNearestEnemy(
                    true,GetParameterValue(ParameterType.VisibilityDistance),
                    true, float.MaxValue, EntityType.Count);
                if (visibilityEntityEntry != null)
                {
                    SetTarget(visibilityEntityEntry.Entity);
                }
            }

            if (_Target == null)
            {
                float distance = (_RoutePos - TM.localPosition).sqrMagnitude;
                // Reaching within 0.6 of the current waypoint advances to the next one. A mob that
                // has stopped short of the waypoint resumes moving toward it.
                if (distance <= _MinWaypointDistance * _MinWaypointDistance)
                {
                    WalkRouteNextWaypoint();
                }
                else
                {
                    if (Action == ActionName.Stand)
                    {
                        ContinueFollowRoute();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the nearest enemy within the weapon's range and reports whether one was found.
    /// </summary>
    private bool SetTargetInWeaponRange()
    {
        VisibilityEntityEntry visibilityEntityEntry = FindNearestEnemy(
        true, _Weapon.Range, true, float.MaxValue, EntityType.Count);
        if (visibilityEntityEntry != null)
        {
            SetTarget(visibilityEntityEntry.Entity);
            return true;
        }

        return false;
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // The sprite framerate scales with speed, and a speed of 1.484 gives the base 24 frames
        // per second. A speed of 0.5 would give about 8.1, which is raised to the 12 frames per
        // second floor.
        float framerate = Mathf.Max(24 * Speed / 1.484f, 12f);

        LegsSprite.SetFramerate(framerate);
        TorsoSprite.SetFramerate(framerate);
        _HelmetSprite.SetFramerate(framerate);
    }

    protected override void Fire()
    {
        base.Fire();
        // A weapon that cannot be fired while walking makes the mob stop first. The visual shot
        // effect is then sent to every client by RPC.
        if (!_Weapon.CanWalk)
        {
            Stop();
        }
        _Weapon.Fire(_Target);
        NetView.RPC("FireClientEffect", PhotonTargets.All);
    }

    [RPC]
    private void FireClientEffect()
    {
        TorsoSprite.PlayAnim(UnitAnimType.Shoot);
        TorsoSprite.SetFramerate(24);

        _HelmetSprite.PlayAnim(_Config.MobType + UnitAnimType.Shoot);
        _HelmetSprite.SetFramerate(24);

        _Weapon.PlayShootEffect();
    }

    /// <summary>
    /// The old target is released first so its OnKilled subscription is removed. Zeroing both
    /// timers makes the next Update react at once, and the OnKilled handler drops this target when
    /// it dies.
    /// </summary>
    private void SetTarget(Entity target)
    {
        if (_Target != null)
        {
            ResetTarget();
        }

        _NextCheckFire = 0;
        _NextReaction = 0;
        _Target = target;
        _Target.OnKilled += HandleTargetOnKill;

        SetTargetHandler(_Target);
    }
    
    private void SetTargetHandler(Entity target)
    {
        if (target == null)
        {
            return;
        }

        if (_GrenadeTimer > 0)
            return;
        
        ThrowGrenade(target);
    }

    /// <summary>
    /// The throw is limited by the grenade config's entity-type restriction and by ThrowDistance,
    /// compared squared. An out-of-range target is retried after 0.25 seconds. An in-range target
    /// is hit with the per-type probability, for example 0.3 gives roughly three throws in ten
    /// attempts, and the timer is set to ThrowTime whether or not a grenade was thrown.
    /// </summary>
    private void ThrowGrenade(Entity target)
    {
        InventorySlot slot = Inventory[SlotType.Grenade];
        if (!slot.IsEmpty)
        {
            GrenadeItemConfig cfg = slot.Item.Config as GrenadeItemConfig;
            if (EntityHelper.CheckEntityType(target, cfg.Restriction.EntityTypes))
            {
                float distance = (Position - target.Position).sqrMagnitude;
                float throwDistance = GetParameterValue(ParameterType.ThrowDistance);
                throwDistance *= throwDistance;
                if (distance > throwDistance)
                {
                    _GrenadeTimer = 0.25f;
                    return;
                }

                AIMobConfig mobAIConfig = DataBase.AIConfig.Mobs[_Config.MobType];
                AIGrenadeConfigs grenades = mobAIConfig.Grenades;
                float probability = grenades[target.Type];
                if (probability >= UnityEngine.Random.Range(0.0f, 1.0f))
                {
                    UseItem(target.Position, SlotType.Grenade);
                }
                _GrenadeTimer = grenades.ThrowTime;
            }
        }
    }

    /// <summary>
    /// The target must not be null here, because its OnKilled event is unsubscribed. Every caller
    /// checks for null first.
    /// </summary>
    private void ResetTarget()
    {
        _NextReaction = 0;
        if (Action == ActionName.Move)
        {
            Stop();
        }

        _Target.OnKilled -= HandleTargetOnKill;
        _Target = null;
    }

    protected override void Killed(Entity killer)
    {
        // The target is released before death so it no longer holds this mob's kill handler.
        if (_Target != null)
        {
            ResetTarget();
        }

        NetView.RPC("RPC_SpawnDeathEffect", PhotonTargets.All);
        base.Killed(killer);
    }

    private void HandleTargetOnKill(Entity victim, Entity killer)
    {
        if (_Target == null)
        {
            return;
        }
        // A mismatch between victim and target is only logged, and the current target is dropped
        // anyway.
        if (victim != _Target)
        {
            Debug.LogWarning(this.name + "::HandleTargetOnKill victim " + victim.name + " is not target " + _Target.name);
        }
        ResetTarget();
    }

    void Move(Vector3 pos)
    {
        Server_ChangeAction(ActionName.Move);

        SetNavigationDestination(pos);
    }

    /// <summary>
    /// The walk resumes from the legs' current frame, so all three sprites restart in step.
    /// </summary>
    protected override void PlayWalkAnimation()
    {
        int pos = _WalkAnim[0].GetCurPosition();
        LegsSprite.PlayAnim(UnitAnimType.Walk, pos);
        TorsoSprite.PlayAnim(UnitAnimType.Walk, pos);
        _HelmetSprite.PlayAnim(_Config.MobType + UnitAnimType.Walk, pos);
    }

    void Stop()
    {
        // Unity's overloaded equality makes this true for a destroyed mob, whose navigation must
        // not be touched.
        if (this == null)
        {
            Debug.LogError("Mob is NULL");
            return;
        }

        Server_ChangeAction(ActionName.Stand);
        StopNavigation();
    }

    /// <summary>
    /// _PointIndex always points to the next waypoint to take. After the last waypoint the mob
    /// stops, and it stays stopped unless a target moves it.
    /// </summary>
    void WalkRouteNextWaypoint()// Simple Waypoint
    {
        if (_PointIndex < _Route.Waypoints.Count)
        {
            _RoutePos = _Route.Waypoints[_PointIndex].transform.position;
            _PointIndex++;
            Move(_RoutePos);
        }
        else
        {
            Stop();
        }
    }

    void ContinueFollowRoute()// Simple Waypoint
    {
        if (_Route == null)
        {
            return;
        }

        Move(_RoutePos);
    }

    /// <summary>
    /// Sets _RoutePos to the first mandatory waypoint at or after _PointIndex without advancing the
    /// index. If there is none, it only logs a warning.
    /// </summary>
    void FindNextMandatoryWaypoint()
    {
        if (_PointIndex >= _Route.Waypoints.Count)
        {
            return;
        }

        int mandatoryPointIndex = -1;
        for (int i = _PointIndex; i < _Route.Waypoints.Count; ++i)
        {
            if (_Route.Waypoints[i].Mandatory)
            {
                _RoutePos = _Route.Waypoints[i].transform.localPosition;
                mandatoryPointIndex = i;
                break;
            }
        }
        if (mandatoryPointIndex == -1)
        {
            Debug.LogWarning("Mob::FindNextMandatoryWaypoint absent");
        }
    }

    [RPC]
    void RPC_SpawnDeathEffect()
    {
        // The death sprite spawns at the legs' position, rotation and scale, and plays for this
        // mob.
        SoundManager.Play(_Config.SoundDeath, Position);
        GameObject go = (GameObject)Instantiate(DeathSpritePrefab, LegsSprite.transform.position, LegsSprite.transform.rotation);
        go.name = InternalName + "_death";
        go.transform.localScale = LegsSprite.transform.localScale;
        DeathEffect de = go.GetComponent<DeathEffect>();
        de.Play(this);
    }
}
