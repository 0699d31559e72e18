// Stand-in for the Unity engine's Physics (the engine is not on this machine): gravity, raycasts against the
// colliders of the masked layers (each a circle on the XZ plane, so a ray hits the upright cylinder over it;
// nothing else blocks a ray: an open map) and the trigger pass that the engine runs each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Cast(origin, direction, maxDistance, layerMask, out hit);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
		}

		/// <summary>The nearest collider on the masked layers that the ray enters within maxDistance. A ray that
		/// starts inside a collider does not hit it; a straight up or down ray hits the colliders it passes over.</summary>
		static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			float best = float.PositiveInfinity;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 centre = c.WorldCenter;
				float r = c.WorldRadius;
				float ox = origin.x - centre.x, oz = origin.z - centre.z;
				float a = d.x * d.x + d.z * d.z;
				float t;
				if (a < 1e-8f)
				{
					if (ox * ox + oz * oz > r * r) continue;
					t = (centre.y - origin.y) / d.y;
				}
				else
				{
					float b = 2f * (ox * d.x + oz * d.z);
					float cc = ox * ox + oz * oz - r * r;
					float disc = b * b - 4f * a * cc;
					if (cc <= 0f || disc < 0f) continue;
					t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
				}
				if (t < 0f || t > maxDistance || t >= best) continue;
				best = t;
				hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t };
			}
			return hitInfo.collider != null;
		}

		static List<Collider> LiveColliders()
		{
			return Engine.SceneObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.Components.OfType<Collider>()).Where(c => c.Live).ToList();
		}

		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> _Touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		internal static void Reset()
		{
			_Touching.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		/// <summary>Run by the engine each frame after movement: every pair of live colliders on two objects of which
		/// neither holds the other, at least one a trigger, overlaps when the XZ distance of the centres is at most
		/// the sum of the radii. A pair that starts to overlap sends OnTriggerEnter, one that stops (or whose
		/// collider was disabled, destroyed or deactivated) sends OnTriggerExit, to both objects.</summary>
		internal static void TriggerPass()
		{
			List<Collider> live = LiveColliders();
			var now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform)) continue;
					Vector3 ca = a.WorldCenter, cb = b.WorldCenter;
					float dx = ca.x - cb.x, dz = ca.z - cb.z, r = a.WorldRadius + b.WorldRadius;
					if (dx * dx + dz * dz > r * r) continue;
					if (a.GetInstanceID() > b.GetInstanceID()) { Collider t = a; a = b; b = t; }
					now[((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID()] = new KeyValuePair<Collider, Collider>(a, b);
				}
			var exits = _Touching.Where(p => !now.ContainsKey(p.Key)).Select(p => p.Value).ToList();
			var enters = now.Where(p => !_Touching.ContainsKey(p.Key)).Select(p => p.Value).ToList();
			_Touching.Clear();
			foreach (var p in now) _Touching[p.Key] = p.Value;
			foreach (var p in exits) SendBoth("OnTriggerExit", p.Key, p.Value);
			foreach (var p in enters)
				if (p.Key.Live && p.Value.Live) SendBoth("OnTriggerEnter", p.Key, p.Value);
		}

		static void SendBoth(string message, Collider a, Collider b)
		{
			Send(a.gameObject, message, b);
			Send(b.gameObject, message, a);
		}

		/// <summary>Calls the method on each active, enabled MonoBehaviour of the object, with the other collider.</summary>
		static void Send(GameObject go, string message, Collider other)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.Components.OfType<MonoBehaviour>().ToList())
			{
				if (!mb.IsAlive || !mb._Enabled || !mb._Awoken || !go.activeInHierarchy) continue;
				MethodInfo m = Engine.FindMethod(mb.GetType(), message);
				if (m == null) continue;
				Engine.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new object[] { other });
			}
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}
}
