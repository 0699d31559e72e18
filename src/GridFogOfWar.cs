/*
 * Sizes a grid over the map and walks the cell centres when Bake is called; ExecuteInEditMode
 * makes it run in the editor as well.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class GridFogOfWar : MonoBehaviour
{
	public Vector2 MapSize = new Vector2(25.6f, 19.2f);
	public int GridSizeX = 128;

	private int _GridSizeY;		
	private List<GridCell> _Cells;
	
	public float MaxDistance;
	public LayerMask Ground;
	public LayerMask Obstacles;

	public void Bake()
	{
		// The row count follows the map's aspect ratio and is truncated: 128 × 19.2 / 25.6 gives
		// 96.
		_GridSizeY = (int)(GridSizeX * MapSize.y / MapSize.x);
		_Cells = new List<GridCell>(GridSizeX * _GridSizeY);
	
		float gridStep = MapSize.x / GridSizeX;

		// The walk starts at the top-left cell centre: a step of 0.2 gives x −12.7 and z 9.5, then
		// moves +x per column and −z per row.
		Vector3 cur = new Vector3(-gridStep * GridSizeX*0.5f + 0.5f*gridStep, 0f, gridStep * _GridSizeY*0.5f - 0.5f*gridStep);
		for (int i = 0; i < GridSizeX; i++)
		{
			Vector3 pos = cur + new Vector3(i * gridStep, 0, 0);
		
			for (int j = 0; j < _GridSizeY; j++)
			{

				pos.z -= gridStep;
			}
		}
	}

	public List<GridCell> Cells
	{
		get { return _Cells; }
	}
}
