// Stand-in for the RageSpline vector-shape plug-in (it is not on this machine): a shape keeps its colours;
// nothing is drawn.
using UnityEngine;

public class RageSpline : MonoBehaviour
{
	Color _FillColor2;

	public Color FillColor2 { get { return _FillColor2; } }

	public void SetFillColor2(Color color) { _FillColor2 = color; }

	public void RefreshMesh(bool refreshFillTriangulation, bool refreshEdgeTriangulation, bool refreshPhysics) { }
}
