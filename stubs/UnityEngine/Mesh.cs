// Stand-in for the Unity engine's Mesh and MeshFilter (the engine is not on this machine): the arrays that the
// code fills are kept; nothing is drawn.
namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			colors = new Color[0];
		}

		public void MarkDynamic() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}
}
