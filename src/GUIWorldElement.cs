/*
 * Keeps a GUI object pinned over a world-space target. Each LateUpdate projects the target
 * position plus Offset through the world camera to the screen, maps that back through the GUI
 * camera, and overrides y with Depth. The component disables itself while no target is set.
 */
using UnityEngine;

public class GUIWorldElement : MonoBehaviour
{
    public Vector3 Offset;
    public float Depth;
    public Camera CameraWorld;
    public Camera CameraGUI;

    private Transform _TargetTM;
    private Transform _TM;

    public Transform TargetTM
    {
        get { return _TargetTM; }
        set
        {
            _TargetTM = value;
            // Enabling only when a target is present keeps LateUpdate from reading a null
            // transform.
            enabled = _TargetTM != null;
        }
    }

    private void Awake()
    {
        _TM = transform;
        if (_TargetTM == null)
            enabled = false;
    }

    private void LateUpdate()
    {
        Vector3 sceenPos = CameraWorld.WorldToScreenPoint(_TargetTM.position + Offset);
        Vector3 worldPos = CameraGUI.ScreenToWorldPoint(sceenPos);
        worldPos.y = Depth;
        _TM.position = worldPos;
    }
}
