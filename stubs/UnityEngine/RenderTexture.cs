// Stand-in for the Unity engine's RenderTexture and Graphics (the engine is not on this machine): a texture of
// a size that nothing draws into.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public bool useMipMap { get; set; }
	}

	public enum RenderTextureFormat { Default = 7 }

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
