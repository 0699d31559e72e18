using UnityEngine;

/// <summary>
/// Plane geometry helpers.
/// </summary>
public static class MathUtils
{
    /// <summary>
    /// The points where the tangents from point p touch the circle c, r. Returns their count: 0 when p is inside
    /// the circle, 1 when it is on it (both outputs are p), 2 when it is outside.
    /// </summary>
    public static int PointCircleTangentPoints(float cx, float cz, float r, float px, float pz,
        out float t1x, out float t1z, out float t2x, out float t2z)
    {
        float dx = px - cx;
        float dz = pz - cz;
        float d2 = dx * dx + dz * dz;
        float r2 = r * r;
        t1x = t2x = px;
        t1z = t2z = pz;
        if (d2 < r2)
        {
            return 0;
        }
        if (d2 == r2)
        {
            return 1;
        }
        // The touching points seen from the centre: along the centre-to-p direction at r*r/d, and across it at
        // r*sqrt(d*d - r*r)/d.
        float a = r2 / d2;
        float b = r * Mathf.Sqrt(d2 - r2) / d2;
        t1x = cx + a * dx - b * dz;
        t1z = cz + a * dz + b * dx;
        t2x = cx + a * dx + b * dz;
        t2z = cz + a * dz - b * dx;
        return 2;
    }
}
