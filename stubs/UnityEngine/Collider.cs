// Stand-in for the Unity engine's colliders (the engine is not on this machine): each one is a circle on the
// XZ plane around its world centre, which is all that the trigger pass and Physics.Raycast look at.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool _Enabled = true;

		public bool enabled { get { return _Enabled; } set { _Enabled = value; } }
		public bool isTrigger { get; set; }

		/// <summary>Takes part in the trigger pass and in raycasts: alive, enabled and on an active object.</summary>
		internal bool Live { get { return IsAlive && _Enabled && _GameObject != null && _GameObject.activeInHierarchy; } }

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual float LocalRadius { get { return 0f; } }

		internal Vector3 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }

		/// <summary>The radius on the XZ plane, scaled by the largest absolute world scale of the object.</summary>
		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return LocalRadius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }

		internal override Vector3 LocalCenter { get { return center; } }
		internal override float LocalRadius { get { return radius; } }
	}

	public class CapsuleCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		internal override float LocalRadius { get { return radius; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>Half the larger of the x and z sizes.</summary>
		internal override float LocalRadius { get { return 0.5f * Math.Max(Math.Abs(size.x), Math.Abs(size.z)); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		/// <summary>The farthest vertex of the mesh from the centre on the XZ plane.</summary>
		internal override float LocalRadius
		{
			get
			{
				float r = 0f;
				if (sharedMesh != null)
					foreach (Vector3 v in sharedMesh.vertices) r = Math.Max(r, (float)Math.Sqrt(v.x * v.x + v.z * v.z));
				return r;
			}
		}
	}
}
