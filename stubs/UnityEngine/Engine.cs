// Stand-in for the Unity engine's player loop (the engine is not on this machine): the objects of the
// loaded scene, the MonoBehaviour life cycle, coroutines, Invoke, deferred Destroy and scenes loaded by name
// through builders that the program registers. Not a Unity type: the player and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> _Objects = new List<GameObject>();
		static readonly Dictionary<string, Action> _Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> _PrefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> _Prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, MethodInfo> _Methods = new Dictionary<string, MethodInfo>();
		static readonly List<Component> _PendingAwake = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> _DestroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
		internal static bool BuildingAsset;
		static bool _Loading;
		static string _PendingLevel;
		static float _FixedAccumulator;

		/// <summary>The name of the scene loaded last.</summary>
		public static string LoadedLevel { get; private set; }
		/// <summary>Set by Application.Quit; the player's loop ends.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Forgets every object, scene, prefab, coroutine and clock: a fresh engine (for tests).</summary>
		public static void Reset()
		{
			_Objects.Clear(); _Scenes.Clear(); _PrefabBuilders.Clear(); _Prefabs.Clear();
			_PendingAwake.Clear(); _DestroyQueue.Clear(); Coroutines.Clear(); Invokes.Clear();
			_Loading = false; BuildingAsset = false; _PendingLevel = null; _FixedAccumulator = 0f;
			LoadedLevel = null; QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Physics.Reset();
			PlayerPrefs.Forget();
			PhotonNetwork.Reset();
		}

		public static void RegisterScene(string name, Action builder) { _Scenes[name] = builder; }
		public static void RegisterPrefab(string path, Func<GameObject> builder) { _PrefabBuilders[path] = builder; }

		/// <summary>The prefab registered under path, built once as an asset that is not in any scene.</summary>
		internal static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (_Prefabs.TryGetValue(path, out prefab)) return prefab;
			Func<GameObject> builder;
			if (!_PrefabBuilders.TryGetValue(path, out builder)) return null;
			bool was = BuildingAsset;
			BuildingAsset = true;
			try { prefab = builder(); }
			finally { BuildingAsset = was; }
			_Prefabs[path] = prefab;
			return prefab;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return _Objects.Where(g => g.IsAlive).ToList(); }

		internal static void Register(GameObject go)
		{
			if (!go._IsAsset) _Objects.Add(go);
		}

		internal static void RequestLevel(string name) { _PendingLevel = name; }

		/// <summary>Destroys every object not kept by DontDestroyOnLoad and builds the scene registered under name.
		/// An unknown name prints one line and keeps the current scene.</summary>
		public static void LoadLevel(string name)
		{
			Action builder;
			if (name == null || !_Scenes.TryGetValue(name, out builder))
			{
				Console.WriteLine("Scene '" + name + "' has no builder yet; the scene '" + LoadedLevel + "' stays.");
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go._KeepOnLoad) DestroyNow(go);
			_DestroyQueue.Clear();
			LoadedLevel = name;
			Time.LevelLoaded();
			_Loading = true;
			try { builder(); }
			finally { _Loading = false; }
			List<Component> pending = _PendingAwake.ToList();
			_PendingAwake.Clear();
			foreach (Component c in pending) AwakeAndEnable(c);
		}

		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour) || c.gameObject._IsAsset) return;
			if (_Loading) _PendingAwake.Add(c);
			else AwakeAndEnable(c);
		}

		internal static void Wake(GameObject root)
		{
			foreach (Transform t in root.transform.SelfAndDescendants())
				foreach (Component c in t.gameObject.Components.ToList()) Added(c);
		}

		static void AwakeAndEnable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !mb.IsAlive || !mb.gameObject.activeInHierarchy) return;
			if (!mb._Awoken)
			{
				mb._Awoken = true;
				Call(mb, "Awake");
			}
			if (mb._Enabled && mb.IsAlive) Call(mb, "OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			if (_Loading) { _PendingAwake.AddRange(go.Components); return; }
			foreach (Component c in go.Components.ToList()) AwakeAndEnable(c);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.Components.ToList())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb._Awoken) continue;
				if (mb._Enabled) Call(mb, "OnDisable");
				StopCoroutines(mb, co => true);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				bool active = go.activeInHierarchy;
				foreach (Transform child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
				if (active && !go._IsAsset) Deactivate(go);
				foreach (Component c in go.Components.ToList()) DestroyComponent(c, false);
				go._Destroyed = true;
				go.transform.SetParentRaw(null);
				_Objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp != null) DestroyComponent(comp, true);
			else obj._Destroyed = true;
		}

		static void DestroyComponent(Component c, bool disable)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb._Awoken)
			{
				if (disable && mb._Enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c._Destroyed = true;
			if (mb != null)
			{
				StopCoroutines(mb, co => true);
				Invokes.RemoveAll(i => i.Owner == mb);
			}
			if (!(c is Transform)) c.gameObject.Components.Remove(c);
		}

		/// <summary>The instance method of that name on the type or its bases, any visibility, the most derived first.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo m;
			if (_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			_Methods[key] = m;
			return m;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m != null && m.GetParameters().Length == 0) Invoke(mb, m, null);
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(mb, args);
				IEnumerator routine = r as IEnumerator;
				if (routine != null && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, routine, m.Name);
				return r;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
			co.Stack.Push(routine);
			Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in Coroutines.Where(c => c.Owner == owner && which(c)).ToList())
			{
				co.Done = true;
				Coroutines.Remove(co);
			}
		}

		static void Advance(Coroutine co)
		{
			while (!co.Done)
			{
				if (co.Stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!moved) { co.Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.Stack.Push((IEnumerator)y); continue; }
				co.Waiting = y;
				co.WaitUntil = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).Seconds : 0f;
				co.ResumeFrame = Time.frameCount + 1;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.Done = true;
			Coroutines.Remove(co);
		}

		static bool Ready(Coroutine co)
		{
			if (Time.frameCount < co.ResumeFrame) return false;
			object w = co.Waiting;
			if (w is WaitForSeconds) return Time.time >= co.WaitUntil;
			if (w is Coroutine) return ((Coroutine)w).Done;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			return true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + delay, Repeat = repeat });
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return SceneObjects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.Components.OfType<MonoBehaviour>().ToList())
				.Where(mb => mb.IsAlive && mb._Enabled && mb._Awoken).ToList();
		}

		static void Each(string name, Func<MonoBehaviour, bool> filter)
		{
			foreach (MonoBehaviour mb in Running())
				if (mb.IsAlive && mb._Enabled && mb.gameObject.activeInHierarchy && filter(mb)) Call(mb, name);
		}

		/// <summary>Runs one frame of dt seconds: Start, FixedUpdate (each fixed step followed by the rigidbodies),
		/// Update, coroutines, Invoke, the navigation agents, the trigger pass, LateUpdate, then the destroys and the
		/// scene load asked for during the frame.</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			foreach (MonoBehaviour mb in Running())
				if (!mb._Started && mb.IsAlive && mb._Enabled && mb.gameObject.activeInHierarchy)
				{
					mb._Started = true;
					Call(mb, "Start");
				}
			_FixedAccumulator += Time.deltaTime;
			while (_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				_FixedAccumulator -= Time.fixedDeltaTime;
				Each("FixedUpdate", mb => mb._Started);
				Rigidbody.FixedStep(Time.fixedDeltaTime);
			}
			Each("Update", mb => mb._Started);
			foreach (Coroutine co in Coroutines.ToList())
			{
				if (co.Done) continue;
				if (!co.Owner.IsAlive) { Finish(co); continue; }
				if (Ready(co)) Advance(co);
			}
			foreach (InvokeEntry i in Invokes.ToList())
			{
				if (i.Time > Time.time || !Invokes.Contains(i)) continue;
				if (i.Repeat > 0f) i.Time += i.Repeat;
				else Invokes.Remove(i);
				if (!i.Owner.IsAlive) continue;
				MethodInfo m = FindMethod(i.Owner.GetType(), i.Method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
				else Invoke(i.Owner, m, null);
			}
			NavMeshAgent.StepAll(Time.deltaTime);
			Physics.TriggerPass();
			Each("LateUpdate", mb => mb._Started);
			foreach (var d in _DestroyQueue.ToList())
				if (d.Value <= Time.time)
				{
					_DestroyQueue.Remove(d);
					DestroyNow(d.Key);
				}
			Input.EndFrame();
			if (_PendingLevel != null)
			{
				string level = _PendingLevel;
				_PendingLevel = null;
				LoadLevel(level);
			}
		}

		static int _Requests;
		static readonly System.Diagnostics.Stopwatch _SinceRequest = new System.Diagnostics.Stopwatch();

		/// <summary>A request to a server outside the frame loop starts or ends (WWW, the remote config).</summary>
		internal static void RequestStarted() { System.Threading.Interlocked.Increment(ref _Requests); }
		internal static void RequestEnded()
		{
			lock (_SinceRequest) _SinceRequest.Restart();
			System.Threading.Interlocked.Decrement(ref _Requests);
		}

		/// <summary>Whether frames keep to real time: while a request is pending, and for a second after one ended
		/// (what answers it may start the next one).</summary>
		static bool Paced()
		{
			lock (_SinceRequest) return _Requests > 0 || (_SinceRequest.IsRunning && _SinceRequest.ElapsedMilliseconds < 1000);
		}

		/// <summary>Runs frames of 1/30 s for the given seconds (at least one frame), paced to real time while requests
		/// to the servers go on, and as fast as they run otherwise.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds * 30f));
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				Step(1f / 30f);
				int ahead = (int)(1000L / 30 - clock.ElapsedMilliseconds);
				if (ahead > 0 && Paced()) System.Threading.Thread.Sleep(ahead);
				clock.Restart();
			}
		}

		/// <summary>The path of an object from its root, names joined by '/'; a child that has earlier siblings of
		/// its name carries its number among them, as "Name[1]".</summary>
		public static string PathOf(GameObject go)
		{
			Transform parent = go.transform.parent;
			if (parent == null) return go.name;
			int same = parent.Children.TakeWhile(t => t != go.transform).Count(t => t.gameObject.name == go.name);
			return PathOf(parent.gameObject) + "/" + go.name + (same > 0 ? "[" + same + "]" : "");
		}

		/// <summary>Every live object of the scene, roots and children, in creation order.</summary>
		public static IList<GameObject> Objects { get { return SceneObjects().ToList(); } }
	}

	internal sealed class InvokeEntry
	{
		public MonoBehaviour Owner;
		public string Method;
		public float Time;
		public float Repeat;
	}
}
