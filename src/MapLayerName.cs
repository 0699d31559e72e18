/// <summary>
/// Depth layers of the map; the value sets the height. None means not read yet.
/// </summary>
public enum MapLayerName
{
    None,
    UIMapEntity,
    UIMapCursor
}
