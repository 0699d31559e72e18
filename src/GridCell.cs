/*
 * Holds one grid cell's explored flags in a BitArray8 and its record list.
 */
using System.Collections.Generic;

public class GridCell
{
    public BitArray8 Explored;
    public List<GridCellRecord> Records;
}
