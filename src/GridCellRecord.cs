/// <summary>
/// One record of a fog-of-war grid cell.
/// </summary>
public class GridCellRecord
{
}
