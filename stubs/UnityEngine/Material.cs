// Stand-in for the Unity engine's Material and textures (the engine is not on this machine): named assets
// that hold a texture; nothing is drawn.
namespace UnityEngine
{
	public class Material : Object
	{
		public Material() { }
		public Material(string name) { this.name = name; }

		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;

		/// <summary>"_MainTex" is the main texture; other texture and number properties only feed shaders, which
		/// do not run here.</summary>
		public void SetTexture(string propertyName, Texture texture)
		{
			if (propertyName == "_MainTex") mainTexture = texture;
		}
		public void SetFloat(string propertyName, float value) { }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}
