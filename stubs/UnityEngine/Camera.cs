// Stand-in for the Unity engine's Camera (the engine is not on this machine): every camera is an orthographic
// one looking straight down. The screen (0,0)..(Screen.width,Screen.height) shows the world rectangle centred
// on the camera's x/z, orthographicSize high on each side of the centre, world x to the right and world z up
// the screen; a screen point's z is the depth below the camera. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }
		public Color backgroundColor { get; set; }

		/// <summary>Width over height of the screen.</summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first enabled camera of an active object tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
			}
		}

		/// <summary>The enabled cameras of active objects, in creation order.</summary>
		public static Camera[] allCameras
		{
			get
			{
				return Engine.SceneObjects().Where(g => g.activeInHierarchy)
					.SelectMany(g => g.Components.OfType<Camera>()).Where(c => c.IsAlive && c.enabled).ToArray();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float halfHeight = orthographicSize;
			return new Vector3(
				eye.x + (position.x / Screen.width - 0.5f) * 2f * halfHeight * aspect,
				eye.y - position.z,
				eye.z + (position.y / Screen.height - 0.5f) * 2f * halfHeight);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			float halfHeight = orthographicSize;
			return new Vector3(
				((position.x - eye.x) / (2f * halfHeight * aspect) + 0.5f) * Screen.width,
				((position.z - eye.z) / (2f * halfHeight) + 0.5f) * Screen.height,
				eye.y - position.y);
		}

		/// <summary>A ray straight down from the camera's height through the world point under the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(start, Vector3.down);
		}
	}
}
