/*
 * Base class for a timed effect on a hero. The constructor stores the duration as both the
 * remaining time and the total time. Update subtracts each frame delta and calls Terminate once
 * the timer reaches zero or below. Terminate marks the effect finished and invokes OnCompleted; a
 * second call only logs an error and returns, so OnCompleted fires at most once.
 */
using System;

public class EntityEffect : IDObject
{
    public Action OnCompleted;

    protected EntityEffectType _Type;
    protected Hero _Hero;
    private bool _Finished;
    protected float _TotalTime;
    protected float _Timer;
    protected ParameterModifierType _Modifier;

    protected EntityEffect(EntityEffectType type, Hero hero, float timer, ParameterModifierType modifier)
    {
        _Type = type;
        _Hero = hero;
        _Timer = timer;
        // TotalTime keeps the starting duration after _Timer counts down, so callers can compare
        // the two.
        _TotalTime = timer;
        _Modifier = modifier;
    }

    public virtual void Update(float deltaTime)
    {
        _Timer -= deltaTime;
        if (_Timer <= 0.0f)
        {
            Terminate();
        }
    }

    public virtual void Terminate()
    {
        if (_Finished)
        {
            UnityEngine.Debug.LogError("EntityEffect::Terminate");
            return;
        }
        _Finished = true;
        if (OnCompleted != null)
        {
            OnCompleted();
        }
    }

    public EntityEffectType Type { get { return _Type; } }
    public float Timer { get { return _Timer; } }
    public float TotalTime { get { return _TotalTime; } }
    public bool Finished { get { return _Finished; } }

    public override string ToString()
    {
        return Type + " " + _Timer.ToString("f1");
    }
}
