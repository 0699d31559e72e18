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

		static readonly List<Component> _Added = new List<Component>();

		public static void Register()
		{
			Scene("Start", () =>
			{
				Add<StartSceneComponent>(new GameObject("Start")).SceneName = "Loader";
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
