/*
 * Manages the visual effects attached to one entity and keeps them shown or hidden together with
 * that entity. Looped effects are shared per EffectName in fixed slots and kept while at least one
 * subscriber holds them. One-shot effects are spawned only while the entity is visible and are
 * tracked until they complete. Visibility-change, death and hero-respawn events recompute a cached
 * visibility flag and push it to every tracked effect. Destroy unsubscribes from those events and
 * returns looped effects to the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityEffectController
{
    /// <summary>
    /// One slot per EffectName, indexed by the enum's integer value; each slot holds the shared
    /// looped effect instance and its subscribers.
    /// </summary>
    private EffectControllerData[] _EffectsData;
    private Entity _Entity;
    /// <summary>
    /// Cached result of IsLocalVisible and activeSelf; UpdateVisibility pushes this flag to every
    /// tracked effect.
    /// </summary>
    private bool _Visible;
    /// <summary>
    /// One-shot effects spawned while visible, kept only until their OnComplete fires so that later
    /// visibility changes can reach them.
    /// </summary>
    private List<Effect> _NoLoopEffects;

    // ====================================================================================== //

    public EntityEffectController(Entity entity)
    {
        _Entity = entity;

        // Fixed slot count; AddEffect, RemoveEffect and HasEffect index directly by (int)name, so
        // every EffectName value passed to them must be below it.
        var count = 38;
        _EffectsData = new EffectControllerData[count];
        _NoLoopEffects = new List<Effect>();
        for (int i = 0; i < count; i++)
        {
            _EffectsData[i] = new EffectControllerData();
        }

        // These subscriptions are undone in Destroy; until then the entity's events keep a
        // reference to this controller.
        _Entity.VisibilityChangedEvent += OnVisibilityChanged;
        _Entity.OnKilled += OnKilled;

        var hero = _Entity as Hero;
        if (hero != null)
        {
            // RespawnedEvent exists only on Hero, so other entity types skip this subscription.
            hero.RespawnedEvent += RespawnedHandler;
        }

        _Visible = _Entity.IsLocalVisible && _Entity.gameObject.activeSelf;
    }

    // ====================================================================================== //

    private void RespawnedHandler(Hero hero)
    {
        // Recomputes the flag without comparing it to the old one, then pushes it to all effects.
        _Visible = _Entity.IsLocalVisible && _Entity.gameObject.activeSelf;
        UpdateVisibility();
    }

    // ====================================================================================== //

    private void OnKilled(Entity victim, Entity killer)
    {
        // If already hidden it returns early, so in that case the one-shot list is left untouched.
        if (!_Visible)
        {
            return;
        }

        _Visible = false;
        UpdateVisibility();
        // Hidden one-shots are dropped from tracking, so later visibility changes no longer reach
        // them.
        _NoLoopEffects.Clear();
    }

    // ====================================================================================== //

    private void OnVisibilityChanged()
    {
        if (_Visible == _Entity.IsLocalVisible && _Entity.gameObject.activeSelf)
        {
            return;
        }

        _Visible = _Entity.IsLocalVisible && _Entity.gameObject.activeSelf;

        UpdateVisibility();
    }

    // ====================================================================================== //

    private void UpdateVisibility()
    {
        // Only occupied looped slots are touched; slots whose effect was released stay null.
        for (int i = 0; i < _EffectsData.Length; i++)
        {
            if (_EffectsData[i].Effect != null)
            {
                _EffectsData[i].Effect.SetVisible(_Visible);
            }
        }

        for (int i = 0; i < _NoLoopEffects.Count; i++)
        {
            _NoLoopEffects[i].SetVisible(_Visible);
        }
    }

    // ====================================================================================== //

    public void AddEffect(EffectName name, IObject subscriber, Transform tm, bool disposeOnEnd)
    {
        if (name == EffectName.None)
        {
            return;
        }

        var id = (int)name;

        Effect effect;
        // Looped effects are shared per name: the first AddEffect fetches one from the cache, and
        // later calls reuse it and only add a subscriber, so two callers asking for the same
        // looped effect share one instance.
        if (CacheManager.Instance.EffectDescs[id].Looped)
        {
            effect = _EffectsData[id].Effect;
            if (effect == null)
            {
                effect = CacheManager.Instance.Get(name, tm, disposeOnEnd);
                _EffectsData[id].Effect = effect;
            }
            effect.SetVisible(_Visible && _Entity.gameObject.activeSelf);
            _EffectsData[id].Subcribers.Add(subscriber);
        }
        else if (_Visible)
        {
            effect = CacheManager.Instance.Get(name, tm, disposeOnEnd);
            _NoLoopEffects.Add(effect);
            // Unsubscribed again in OnNoLoopEffectCompleted, which also removes the effect from
            // the list.
            effect.OnComplete += OnNoLoopEffectCompleted;
        }
    }

    // ====================================================================================== //

    private void OnNoLoopEffectCompleted(Effect effect)
    {
        // Detaches itself, so this handler runs once for each spawn of the effect.
        effect.OnComplete -= OnNoLoopEffectCompleted;
        // Effects still playing at Destroy keep this handler after the list is gone.
        if (_NoLoopEffects != null)
        {
            _NoLoopEffects.Remove(effect);
        }
    }

    // ====================================================================================== //

    public void RemoveEffect(EffectName name, IObject subscriber)
    {
        // Non-looped effects are not tracked per subscriber, so removing one does nothing.
        if (name == EffectName.None || CacheManager.Instance.EffectDescs[(int)name].Looped == false)
        {
            return;
        }

        var data = _EffectsData[(int)name];

        var effect = data.Effect;
        if (effect == null)
        {
            Debug.LogError("Effect " + name + " not found!");
            return;
        }

        var subscribers = data.Subcribers;
        if (subscribers.Contains(subscriber) == false)
        {
            Debug.LogError("Subscriber " + subscriber + " to effect " + name + " not found!");
            return;
        }

        subscribers.Remove(subscriber);

        // The reference count has reached zero: the loop is ended and the slot freed, so the next
        // AddEffect for this name fetches a new instance.
        if (subscribers.Count == 0)
        {
            effect.EndLoopedEffect();
            data.Effect = null;
        }
    }

    // ====================================================================================== //

    public bool HasEffect(EffectName name)
    {
        // True only for a looped effect that still has subscribers; one-shots never occupy slots.
        return _EffectsData[(int)name].Effect != null;
    }

    // ====================================================================================== //

    public void Destroy()
    {
        _Entity.VisibilityChangedEvent -= OnVisibilityChanged;
        _Entity.OnKilled -= OnKilled;

        var hero = _Entity as Hero;
        if (hero != null)
        {
            hero.RespawnedEvent -= RespawnedHandler;
        }

        // Hides looped and one-shot effects alike before the references are released.
        _Visible = false;
        UpdateVisibility();
        _NoLoopEffects.Clear();

        for (int i = 0; i < _EffectsData.Length; i++)
        {
            var effect = _EffectsData[i].Effect;
            if (effect != null)
            {
                // Forced to dispose regardless of the disposeOnEnd given to AddEffect, then
                // returned to the cache.
                effect.DisposeOnEnd = true;
                effect.PutToCache();
            }
        }

        // After these fields are nulled the controller must not be used again.
        _Entity = null;
        _NoLoopEffects = null;
        _EffectsData = null;
    }
}
