// Stand-in for the Unity engine's Object: names, Instantiate, Destroy with the engine's "fake null",
// DontDestroyOnLoad and FindObject(s)OfType (the engine is not on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string _Name;
		internal bool _Destroyed;
		static int _NextID;
		readonly int _ID = ++_NextID;

		public virtual string name { get { return _Name; } set { _Name = value; } }
		public HideFlags hideFlags { get; set; }

		/// <summary>
		/// IDs here count up from one in the order objects are created, so a later object has the
		/// larger ID; in Unity, objects made at run time get negative IDs instead.
		/// </summary>
		public int GetInstanceID() { return _ID; }

		internal bool IsAlive { get { return !_Destroyed; } }

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = (object)a == null || a._Destroyed;
			bool bNull = (object)b == null || b._Destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) { return CompareBaseObjects(a, b); }
		public static bool operator !=(Object a, Object b) { return !CompareBaseObjects(a, b); }
		public static implicit operator bool(Object o) { return !CompareBaseObjects(o, null); }
		public override bool Equals(object o) { return CompareBaseObjects(this, o as Object) && (o == null || o is Object); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { if (obj != null) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject._KeepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.Components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject or a Component can be copied here: any other Object, such as a
			// Material, fails this cast with an InvalidCastException, whereas Unity's Instantiate
			// copies it.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			Engine.Wake(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = GameObject.CreateRaw(source.name, source._ActiveSelf);
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.CopyLocal(source.transform);
			if (parent != null) copy.transform.SetParentRaw(parent);
			foreach (Component c in source.Components)
			{
				if (c is Transform) continue;
				map[c] = copy.AddComponentRaw(c.GetType());
			}
			foreach (Transform child in source.transform.Children.ToList())
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			if (from is Behaviour) ((Behaviour)to)._Enabled = ((Behaviour)from)._Enabled;
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// The stand-ins' own components keep all their state but their handlers; a game's class keeps
					// what the engine saves.
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (t.Assembly != typeof(Object).Assembly && !Serialized(f))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		/// <summary>As the engine saves an object: public or [SerializeField] fields that are not readonly,
		/// [NonSerialized] or delegates. The others keep the values the new object's initializers gave them.</summary>
		static bool Serialized(FieldInfo f)
		{
			// The field's type is not checked here. Unity does not save a field of type Dictionary
			// or of an interface type, but this stub copies such a public field, and Remap hands
			// the clone the very same instance.
			return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array a = value as Array;
			if (a != null)
			{
				Array c = (Array)a.Clone();
				for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
				return c;
			}
			IList l = value as IList;
			if (l != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in l) c.Add(Remap(e, map));
				return c;
			}
			// A serializable class is saved by value: the clone gets its own copy.
			if (value != null && value.GetType().IsClass && value.GetType().IsSerializable && !(value is string))
			{
				object c = Activator.CreateInstance(value.GetType(), true);
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Serialized(f)) f.SetValue(c, Remap(f.GetValue(value), map));
				return c;
			}
			return value;
		}
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
}
