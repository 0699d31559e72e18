/// <summary>
/// Heights of the map's depth layers: a higher layer is drawn above a lower one.
/// </summary>
public static class MapLayer
{
    public static float GetDepth(MapLayerName layer)
    {
        return (int)layer * 0.1f;
    }
}
