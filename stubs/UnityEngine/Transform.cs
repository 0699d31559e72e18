// Stand-in for the Unity engine's Transform: the hierarchy and local/world position, rotation and scale
// (the engine is not on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform _Parent;
		internal readonly List<Transform> Children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void CopyLocal(Transform t)
		{
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
		}

		public Transform parent
		{
			get { return _Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			SetParentRaw(p);
			// Only position and rotation are kept here; localScale stays as it was, unlike Unity,
			// which also changes localScale to keep the world scale.
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (!gameObject._IsAsset && wasActive != gameObject.activeInHierarchy)
			{
				foreach (Transform t in SelfAndDescendants().ToList())
					if (t.gameObject._ActiveSelf)
					{
						if (gameObject.activeInHierarchy) Engine.Activate(t.gameObject);
						else Engine.Deactivate(t.gameObject);
					}
			}
		}

		internal void SetParentRaw(Transform p)
		{
			// Nothing here stops p from being this transform or one of its descendants, unlike
			// Unity, which refuses such a parent with an error.
			if (_Parent != null) _Parent.Children.Remove(this);
			_Parent = p;
			if (p != null) p.Children.Add(this);
		}

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in Children.ToList())
				foreach (Transform d in c.SelfAndDescendants())
					yield return d;
		}

		public Transform root { get { return _Parent == null ? this : _Parent.root; } }
		public int childCount { get { return Children.Count; } }
		public Transform GetChild(int index) { return Children[index]; }
		public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._Parent) if (t == p) return true; return false; }
		public void DetachChildren() { foreach (Transform c in Children.ToList()) c.SetParent(null); }
		/// <summary>
		/// A root gives 0 here, unlike Unity, which gives its place among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return _Parent == null ? 0 : _Parent.Children.IndexOf(this); }

		/// <summary>A descendant by name or by a path "a/b/c" of names.</summary>
		public Transform Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return this;
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.Children.FirstOrDefault(c => c.IsAlive && c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 lossyScale
		{
			get { return _Parent == null ? localScale : Vector3.Scale(_Parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return _Parent == null ? localPosition : _Parent.TransformPoint(localPosition); }
			set { localPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _Parent == null ? localRotation : _Parent.rotation * localRotation; }
			set { localRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x != 0 ? l.x / s.x : 0, s.y != 0 ? l.y / s.y : 0, s.z != 0 ? l.z / s.z : 0);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 d) { position += rotation * d; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 point)
		{
			Vector3 d = point - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
		}
	}
}
