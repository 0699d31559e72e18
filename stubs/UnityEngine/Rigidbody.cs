// Stand-in for the Unity engine's Rigidbody (the engine is not on this machine): a body that is not kinematic
// falls with Physics.gravity and moves by its velocity each fixed step; nothing collides.
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }

		/// <summary>Run by the engine after the FixedUpdate calls of each fixed step.</summary>
		internal static void FixedStep(float dt)
		{
			foreach (GameObject go in Engine.SceneObjects().Where(g => g.activeInHierarchy).ToList())
				foreach (Rigidbody body in go.Components.OfType<Rigidbody>().ToList())
				{
					if (!body.IsAlive || body.isKinematic) continue;
					body.velocity += Physics.gravity * dt;
					body.transform.position += body.velocity * dt;
				}
		}
	}
}
