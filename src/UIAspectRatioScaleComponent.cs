/*
 * Stretches the x scale by 0.75 × the main camera's aspect: unchanged at 4:3, about 1.33× at 16:9,
 * and skipped when there is no main camera.
 */
using UnityEngine;
public class UIAspectRatioScaleComponent : MonoBehaviour
{
    private void Awake()
    {
        if (Camera.main == null)
            return;
        float aspect = Camera.main.aspect;
        Vector3 scale = transform.localScale;
        scale.x *= 0.75f * aspect;
        transform.localScale = scale;
    }
}
