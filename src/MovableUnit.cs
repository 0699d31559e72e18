/*
 * A unit that moves with a NavMeshAgent on the server and mirrors its position on clients through
 * MovableUnitInfo. Awake builds the info object and navigation before Initialize registers the
 * speed parameters, whose change handlers push new values into the agent. UpdateLevelParameters
 * derives speed and turn rate from the config plus the unit's level. Action changes made on the
 * server are applied locally and then sent by RPC to the other clients.
 */
using System;

using UnityEngine;

public class MovableUnit : Unit
{
    private MovableUnitConfig _MovableUnitConfig;

    private MovableUnitInfo _Info;

    private float _Speed;

    private NavMeshAgent _NavMeshAgent;
    private NavMeshHit _NavMeshHit;
    private NavMeshObstacle _NavMeshObstacle;

    protected override void Awake()
    {
        base.Awake();

        // Created before InitNavigation; MovableUnitInfo reads its starting position and rotation
        // from the transform here.
        _Info = new MovableUnitInfo(this);

        InitNavigation();

        InitNetwork(true);

        _Action = ActionName.Stand;
    }

    /// <summary>
    /// Must run after Awake, since the change handlers registered here write into _NavMeshAgent.
    /// </summary>
    protected void Initialize(MovableUnitConfig cfg)
    {
        base.Initialize(cfg);

        _MovableUnitConfig = cfg;

        // The returned modifier is overwritten below, so Noise gets no change handler.
        var parameterModifier = AddParameter(ParameterType.Noise, _MovableUnitConfig.Noise);

        parameterModifier = AddParameter(ParameterType.AngularSpeed);
        parameterModifier.ValueChangedEvent += AngularSpeedChangedHandler;

        parameterModifier = AddParameter(ParameterType.Speed);
        parameterModifier.ValueChangedEvent += SpeedChangedHandler;
    }

    protected override void UpdateLevelParameters()
    {
        base.UpdateLevelParameters();

        // Level 1 uses the config values unchanged and each further level adds the per-level
        // increment. Example: Speed 3, SpeedPerLevel 0.5 and level 3 give 3 + 2 × 0.5 = 4 before
        // GetParameterValue is applied.
        var deltaLevel = _Level - 1;

        _Speed = _MovableUnitConfig.Speed + deltaLevel * _MovableUnitConfig.SpeedPerLevel;
        _Speed = GetParameterValue(ParameterType.Speed, _Speed);
        _NavMeshAgent.speed = _Speed;

        var angularSpeed = _MovableUnitConfig.AngularSpeed + deltaLevel * _MovableUnitConfig.AngularSpeedPerLevel;
        this.AngularSpeed = GetParameterValue(ParameterType.AngularSpeed, angularSpeed);
    }

    //========= Action

    protected virtual void PlayWalkAnimation()
    {
    }

    protected void Server_ChangeAction(ActionName action)
    {
        // An unchanged action sends nothing, so repeated calls cost no RPC.
        if (action != _Action)
        {
            Client_ChangeAction(action);
            // Sent as a byte, so ActionName values must fit in 0 to 255.
            NetView.RPC("RPC_ChangeAction", PhotonTargets.Others, (byte)action);
        }
    }

    protected void Client_ChangeAction(ActionName action)
    {
        _Action = action;

        switch (_Action)
        {
            case ActionName.Move:

                PlayWalkAnimation();

                break;
        }

        if (ActionChangedEvent != null)
        {
            ActionChangedEvent(_Action);
        }
    }

    [RPC]
    public void RPC_ChangeAction(byte action)
    {
        // Skipped when ClientSerialization is true; otherwise the received byte is cast back to
        // ActionName and applied locally.
        if (!NetView.ClientSerialization)
        {
            Client_ChangeAction((ActionName)action);
        }
    }

    //========= Network

    protected void InitNetwork(bool resetTime)
    {
        if (resetTime)
        {
            _Info.Reset();
        }
    }

    protected override void UpdateClient()
    {
        base.UpdateClient();

        _Info.UpdateClient();
    }

    protected void WriteCurrent()
    {
        _Info.WriteCurrent();
    }

    public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Outside GameState.Game nothing is written or read for this unit.
        if (World.Instance.GameState != GameState.Game)
        {
            return;
        }

        _Info.OnPhotonSerializeView(stream, info);
    }

    //========= Navigation

    private void InitNavigation()
    {
        _NavMeshAgent = this.GetComponent<NavMeshAgent>();
        _NavMeshObstacle = this.GetComponent<NavMeshObstacle>();
        // Starts disabled; movement here goes through the agent alone.
        _NavMeshObstacle.enabled = false;

        // Clients do not pathfind: their agent stays off and the transform is set by
        // MovableUnitInfo interpolation.
        if (!World.IsServer)
        {
            _NavMeshAgent.enabled = false;
        }
    }

    protected void EnableNavigation(bool value)
    {
        if (_NavMeshAgent.enabled != value)
        {
            _NavMeshAgent.enabled = value;
        }
    }

    protected void SetNavigationPriority(int priority)
    {
        _NavMeshAgent.avoidancePriority = priority;
    }

    protected void SetNavigationDestination(Vector3 pos)
    {
        _NavMeshAgent.SetDestination(pos);
    }

    protected void StopNavigation()
    {
        // Stop is called only on an enabled agent.
        if (_NavMeshAgent.enabled)
        {
            _NavMeshAgent.Stop();
        }
    }

    protected bool IsNagivationAlmostCompleted()
    {
        // Counts as done when no path is being computed, the path reaches its target, and less
        // than 0.1 units remain.
        return !_NavMeshAgent.pathPending && (_NavMeshAgent.pathStatus == NavMeshPathStatus.PathComplete) && _NavMeshAgent.remainingDistance < 0.1f;
    }

    protected Vector3 NavigationSamplePosition(Vector3 point)
    {
        // Searches with no distance limit across every area mask; if nothing is found the input
        // point is returned unchanged.
        if (NavMesh.SamplePosition(point, out _NavMeshHit, float.MaxValue, int.MaxValue))
        {
            return _NavMeshHit.position;
        }
        return point;
    }

    public Vector3 Velocity
    {
        get
        {
            return _NavMeshAgent.velocity;
        }
    }

    public float Speed
    {
        get
        {
            return _Speed;
        }
        // The setter stores only the field; the agent's speed changes only through
        // SpeedChangedHandler and UpdateLevelParameters. On clients MovableUnitInfo writes the
        // interpolated speed here.
        set
        {
            _Speed = value;
        }
    }

    /// <summary>
    /// Keeps the stored speed and the agent's speed in step whenever the Speed parameter changes.
    /// </summary>
    private void SpeedChangedHandler(Entity entity, ParameterType parameterType, float curValue, float newValue)
    {
        _Speed = newValue;
        _NavMeshAgent.speed = _Speed;
    }

    private void AngularSpeedChangedHandler(Entity entity, ParameterType parameterType, float curValue, float newValue)
    {
        this.AngularSpeed = newValue;
    }

    public float AngularSpeed
    {
        get
        {
            return _NavMeshAgent.angularSpeed;
        }
        private set
        {
            _NavMeshAgent.angularSpeed = value;
        }
    }

    public bool PathPending
    {
        get
        {
            return _NavMeshAgent.pathPending;
        }
    }
}
