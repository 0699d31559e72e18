// Stand-in for the EZ GUI asset's Rect3D, a rectangle in space given by three corners, used to clip sprites
// (the asset is not on this machine): nothing is clipped here, so the corners are not kept.
using UnityEngine;

public struct Rect3D
{
	public Rect3D(Vector3 bottomLeft, Vector3 bottomRight, Vector3 topLeft) { }
}
