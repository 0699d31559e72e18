// Stand-in for the Unity 4 navigation (the engine is not on this machine): the whole map is walkable, so an
// agent walks straight toward its destination on the XZ plane at its speed, paths are found at once and
// NavMesh.SamplePosition answers the point it is given.
using System.Linq;

namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		bool _HasDestination;
		Vector3 _Destination;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public int avoidancePriority { get; set; } = 50;
		public Vector3 velocity { get; private set; }
		public float remainingDistance { get; private set; }
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

		/// <summary>Starts (or resumes) the walk toward target; false, as in Unity, on a disabled or inactive agent.</summary>
		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			_Destination = target;
			_HasDestination = true;
			remainingDistance = FlatDistance(transform.position, target);
			return true;
		}

		/// <summary>Stands still: forgets the destination until the next SetDestination.</summary>
		public void Stop()
		{
			_HasDestination = false;
			velocity = Vector3.zero;
		}

		static float FlatDistance(Vector3 a, Vector3 b)
		{
			float dx = b.x - a.x, dz = b.z - a.z;
			return Mathf.Sqrt(dx * dx + dz * dz);
		}

		void Move(float dt)
		{
			if (!isActiveAndEnabled)
			{
				Stop();
				return;
			}
			if (!_HasDestination) return;
			Vector3 pos = transform.position;
			float dx = _Destination.x - pos.x, dz = _Destination.z - pos.z;
			float distance = Mathf.Sqrt(dx * dx + dz * dz);
			float step = speed * dt;
			if (distance > 1e-6f)
			{
				Vector3 dir = new Vector3(dx / distance, 0f, dz / distance);
				transform.forward = dir;
				if (step >= distance) pos = new Vector3(_Destination.x, pos.y, _Destination.z);
				else pos += dir * step;
				transform.position = pos;
				velocity = dir * speed;
			}
			remainingDistance = Mathf.Max(0f, distance - step);
			if (remainingDistance <= 0f) Stop();
		}

		/// <summary>Run by the engine each frame after the Update calls.</summary>
		internal static void StepAll(float dt)
		{
			foreach (GameObject go in Engine.SceneObjects().ToList())
				foreach (NavMeshAgent agent in go.Components.OfType<NavMeshAgent>().ToList())
					if (agent.IsAlive) agent.Move(dt);
		}
	}

	/// <summary>Only switched on and off: nothing avoids obstacles.</summary>
	public class NavMeshObstacle : Behaviour { }

	public static class NavMesh
	{
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
}
