// The scenes and prefabs of the game, built in code (the engine's scene files are not here): each builder
// creates the objects a scene holds and sets only what the game's code cannot run without.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GamePlayer
{
	public static class Scenes
	{
		public const string First = "Start";

		/// <summary>Where the game's account server is: the player and the tests point it at the stand-in on this
		/// machine (the host name in the game's code is never called).</summary>
		public static string AccountServerHost = "127.0.0.1";
		public static int AccountServerPort;

		static readonly List<Component> _Added = new List<Component>();

		public static void Register()
		{
			Scene("Start", () =>
			{
				Add<StartSceneComponent>(new GameObject("Start")).SceneName = "Loader";
			});

			Scene("Loader", () =>
			{
				Add<UIManager>(new GameObject("UIManager"));
				var server = new GameObject("BelnotiaServer");
				Add<DontDestroyOnLoadBehaviour>(server);
				var belnotia = Add<Net.Core.BelnotiaServer>(server);
				belnotia.ServerName = AccountServerHost;
				belnotia.ServerPort = AccountServerPort;

				var loader = Add<Loader>(new GameObject("Loader"));
				loader.Materials = new List<Material>();
				loader.DefaultMaterials = new Material[0];
				loader.LoadingGUI = Add<LoadingGUI>(new GameObject("LoadingGUI"));
				loader.ParseNotification = Add<ParseNotifications>(new GameObject("ParseNotifications"));
				var box = Add<MessageBoxGUI>(new GameObject("MessageBoxGUI"));
				box.OkButton = Button(box, "OkButton", "OnOK");
				box.CloseButton = Button(box, "CloseButton", "OnClose");
				loader.MessageBoxGUI = box;
			});
		}

		static void Scene(string name, Action build)
		{
			Engine.RegisterScene(name, () =>
			{
				_Added.Clear();
				build();
				FillBlanks();
			});
		}

		/// <summary>Adds a component the way a scene file holds it: once the builder is done, each public field of
		/// a Component or GameObject type that is still null gets a blank child object of the field's name.</summary>
		public static T Add<T>(GameObject go) where T : Component
		{
			T c = go.AddComponent<T>();
			_Added.Add(c);
			return c;
		}

		/// <summary>A button child of the component that calls its method of that name when pressed.</summary>
		static UIButton Button(MonoBehaviour owner, string name, string method)
		{
			var go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			var button = Add<UIButton>(go);
			button.scriptWithMethodToInvoke = owner;
			button.methodToInvoke = method;
			return button;
		}

		static void FillBlanks()
		{
			for (int i = 0; i < _Added.Count && i < 1000; i++)
			{
				Component c = _Added[i];
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					if (f.IsInitOnly || f.GetValue(c) as UnityEngine.Object != null) continue;
					bool isObject = f.FieldType == typeof(GameObject);
					if (!isObject && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) continue;
					var child = new GameObject(f.Name);
					child.transform.SetParent(c.transform, false);
					if (isObject) { f.SetValue(c, child); continue; }
					Component blank = f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType);
					if (!(blank is Transform)) _Added.Add(blank);
					f.SetValue(c, blank);
				}
			}
		}
	}
}
