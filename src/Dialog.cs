/*
 * Base class for the game's dialogs: Awake moves the object to x and y zero while keeping z, and
 * Show, Hide and IsClosed all work through the object's active flag.
 */
using UnityEngine;

public class Dialog : MonoBehaviour
{
    protected DialogName _DialogName;
    protected virtual void Awake()
    {
        Vector3 vec = gameObject.transform.localPosition;
        vec.x = vec.y = 0;
        gameObject.transform.localPosition = vec;
    }

    public virtual void Init()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsClosed()
    {
        return !gameObject.activeSelf;
    }
}
