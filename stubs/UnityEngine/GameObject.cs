// Stand-in for the Unity engine's GameObject: components, activity, Find by name or path, SendMessage
// (the engine is not on this machine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		internal bool _ActiveSelf = true;
		internal bool _KeepOnLoad;
		internal bool _IsAsset;
		readonly Transform _Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_IsAsset = Engine.BuildingAsset;
			_Transform = new Transform();
			_Transform._GameObject = this;
			Components.Add(_Transform);
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>A scene object (never an asset, even while a prefab is being built) with its own active flag.</summary>
		internal static GameObject CreateRaw(string name, bool active)
		{
			bool building = Engine.BuildingAsset;
			Engine.BuildingAsset = false;
			try { var go = new GameObject(name); go._ActiveSelf = active; return go; }
			finally { Engine.BuildingAsset = building; }
		}

		public Transform transform { get { return _Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept, unlike Unity, which accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept, unlike Unity, which throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return _ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return _ActiveSelf && !_Destroyed && (_Transform.parent == null || _Transform.parent.gameObject.activeInHierarchy); }
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>The object's Renderer, or null (the Unity 4 shortcut).</summary>
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (_ActiveSelf == value) return;
			List<GameObject> tree = _Transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
			var before = tree.ToDictionary(g => g, g => g.activeInHierarchy);
			_ActiveSelf = value;
			if (_IsAsset) return;
			foreach (GameObject g in tree)
			{
				bool now = g.activeInHierarchy;
				if (now == before[g]) continue;
				if (now) Engine.Activate(g);
				else Engine.Deactivate(g);
			}
		}

		public Component AddComponent(Type type)
		{
			Component c = AddComponentRaw(type);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponentRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c._GameObject = this;
			Components.Add(c);
			return c;
		}

		public Component GetComponent(Type type) { return Components.FirstOrDefault(c => c.IsAlive && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return Components.FirstOrDefault(c => c.IsAlive && c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return Components.Where(c => c.IsAlive && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return Components.Where(c => c.IsAlive && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>()
		{
			return _Transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
				.Select(t => t.gameObject.GetComponent<T>()).FirstOrDefault(c => c != null && (c as Object) != null);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _Transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		}
		/// <summary>
		/// Inactive parents are searched too, unlike Unity, which by default returns only
		/// components on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = _Transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && (c as Object) != null) return c;
			}
			return default(T);
		}

		/// <summary>An active object by name, or by a path "a/b/c" from a root ("/a/b" names the root itself).</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				bool fromRoot = name.StartsWith("/");
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (!go.activeInHierarchy) continue;
					if (fromRoot && go._Transform.parent != null) continue;
					if (go.name != parts[0]) continue;
					Transform t = go._Transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		/// <summary>
		/// A tag that is not defined gives null here, or an empty array from
		/// FindGameObjectsWithTag, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in Components.ToList())
			{
				if (!(c is MonoBehaviour) || !c.IsAlive) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
				Engine.Invoke((MonoBehaviour)c, m, args);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options argument is ignored because each object is sent DontRequireReceiver, so no
		/// error is logged when nothing in the tree receives the message, unlike Unity under
		/// RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Transform t in _Transform.SelfAndDescendants().ToList())
				if (t.gameObject.activeInHierarchy) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
