/*
 * Base component for fired or thrown objects: Awake caches the transform into _TM, which
 * subclasses use after calling base.Awake, and Init records the owning entity.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    protected Entity _Owner;
    protected Transform _TM;

    public Projectile()
    {
    }

    protected virtual void Awake()
    {
        _TM = transform;
    }

    protected virtual void Update()
    {


    }

    public void Init(Entity owner)
    {
        _Owner = owner;
    }

    public Entity Owner
    {
        get { return _Owner; }
    }

    public Transform TM
    {
        get { return _TM; }
    }
}
