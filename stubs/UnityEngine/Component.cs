// Stand-in for the Unity engine's Component and Behaviour (the engine is not on this machine).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _GameObject;

		public GameObject gameObject { get { return _GameObject; } }
		public Transform transform { get { return _GameObject.transform; } }
		public override string name { get { return _GameObject.name; } set { _GameObject.name = value; } }
		public string tag { get { return _GameObject.tag; } set { _GameObject.tag = value; } }

		// The Unity 4 shortcuts: the first component of that kind on the same object, or null.
		public Collider collider { get { return _GameObject.GetComponent<Collider>(); } }
		public Renderer renderer { get { return _GameObject.GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return _GameObject.GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return _GameObject.GetComponent<AudioSource>(); } }

		public bool CompareTag(string t) { return _GameObject.CompareTag(t); }
		public Component GetComponent(Type type) { return _GameObject.GetComponent(type); }
		public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { _GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _GameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { _GameObject.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options reach GameObject.BroadcastMessage, which ignores them, so no error is
			// logged when nothing receives the message, unlike Unity under RequireReceiver.
			_GameObject.BroadcastMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool _Enabled = true;

		public bool enabled
		{
			get { return _Enabled; }
			set
			{
				if (_Enabled == value) return;
				_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && _GameObject != null && _GameObject.activeInHierarchy && mb._Awoken)
				{
					if (value) Engine.Call(mb, "OnEnable");
					else Engine.Call(mb, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled { get { return _Enabled && _GameObject != null && _GameObject.activeInHierarchy; } }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
