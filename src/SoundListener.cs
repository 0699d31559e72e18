/*
 * Rotates 90 degrees about X on wake, and in LateUpdate copies ParentTM's local position after the
 * other Update calls.
 */
using UnityEngine;

public class SoundListener : MonoBehaviour
{
    public Transform ParentTM;

    private Transform _TM;

    void Awake()
    {
        _TM = transform;
        _TM.localEulerAngles = new Vector3(90, 0, 0);
    }

    void LateUpdate()
    {
        if (ParentTM != null)
        {
            _TM.localPosition = ParentTM.localPosition;
        }
    }
}
