/*
 * On Awake, spawns every configured prefab as a child of this object and applies each entry's
 * local position, Euler rotation and scale.
 */
using System;
using UnityEngine;

public class ObjectCreatorComponent:MonoBehaviour
{
    public ObjectTransform[] Prefabs;

    void Awake()
    {
        for (var i = 0; i < Prefabs.Length; ++i)
        {
            var tm = Prefabs[i];
            var go = Instantiate(tm.Prefab) as GameObject;
            go.transform.parent = transform;
            go.transform.localPosition = tm.Position;
            go.transform.localRotation = Quaternion.Euler(tm.Rotation);
            go.transform.localScale = tm.Scale;
        }
    }
}

[Serializable]
public class ObjectTransform
{
    public GameObject Prefab;
    public Vector3 Position;
    public Vector3 Rotation;
    /// <summary>
    /// Defaults to unit scale so a new entry does not spawn at zero size.
    /// </summary>
    public Vector3 Scale = Vector3.one;
}
