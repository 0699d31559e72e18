/*
 * Places this object once, at Awake, at a fractional screen anchor. Ancors (fractions of screen
 * width and height) is converted to world space through the UI camera, which is the assigned
 * camera, else the first camera tagged CameraTag, else the main camera.
 */
using UnityEngine;

public class UIAncorLayoutComponent : MonoBehaviour
{
    public Camera UICamera;
    public string CameraTag;
    public Vector2 Ancors;

    private void Awake()
    {
        if (UICamera == null)
        {
            if (string.IsNullOrEmpty(CameraTag))
            {
                UICamera = Camera.main;
            }
            else
            {
                for (int i = 0; i != Camera.allCameras.Length; ++i)
                {
                    if (Camera.allCameras[i].tag == CameraTag)
                    {
                        UICamera = Camera.allCameras[i];
                        break;
                    }
                }
            }
        }

        // For example, Ancors (1, 0) on a 1024×768 screen maps to screen point (1024, 0), the
        // bottom-right corner.
        Vector3 screenPosition = new Vector3(Ancors.x * Screen.width, Ancors.y * Screen.height, 0f);
        Vector3 worldPosition = UICamera.ScreenToWorldPoint(screenPosition);
        Vector3 position = transform.localPosition;
        // Truncated to whole units, with z kept.
        position.x = (int)worldPosition.x;
        position.y = (int)worldPosition.y;
        transform.localPosition = position;
    }
}
