/*
 * Forwards Unity trigger enter and exit events to callbacks, but only for colliders whose own
 * GameObject carries an Entity component.
 */
using System;
using UnityEngine;

public class EntityTrigger : MonoBehaviour
{
    public Action<Entity> OnEnter;
    public Action<Entity> OnExit;

    // ====================================================================================== //

    private void OnTriggerEnter(Collider collider)
    {
        // Looks only on the collider's GameObject, not its parents; colliders without an Entity,
        // or events with no listener, are ignored.
        var entity = collider.gameObject.GetComponent<Entity>();
        if (entity != null && OnEnter != null)
        {
            OnEnter(entity);
        }
    }

    // ====================================================================================== //

    private void OnTriggerExit(Collider collider)
    {
        var entity = collider.gameObject.GetComponent<Entity>();
        if (entity != null && OnExit != null)
        {
            OnExit(entity);
        }
    }
}
