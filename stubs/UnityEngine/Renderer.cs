// Stand-in for the Unity engine's Renderer and MeshRenderer (the engine is not on this machine): switched on
// and off and holding a material; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _Material;

		public bool enabled { get; set; } = true;

		/// <summary>A blank material until one is set.</summary>
		public Material sharedMaterial
		{
			get { return _Material ?? (_Material = new Material("Default-Material")); }
			set { _Material = value; }
		}
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer { }
}
