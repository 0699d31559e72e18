// Stand-in for the Unity engine's Resources and TextAsset (the engine is not on this machine): text files
// under Assets/Resources load as TextAssets, GameObjects come from the prefab builders the player registers.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Engine.LoadPrefab(path);
				if (prefab != null) return type.IsInstanceOfType(prefab) ? (Object)prefab : prefab.GetComponent(type);
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string baseName = Path.Combine(Application.dataPath, "Resources", path);
				string file = TextExtensions.Select(e => baseName + e).FirstOrDefault(File.Exists);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		/// <summary>
		/// Returns an operation that is already done and unloads nothing, unlike Unity, where the
		/// unload runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] _Bytes;

		public TextAsset(byte[] bytes) { _Bytes = bytes; }

		public byte[] bytes { get { return _Bytes; } }
		public string text
		{
			get
			{
				bool bom = _Bytes.Length >= 3 && _Bytes[0] == 0xEF && _Bytes[1] == 0xBB && _Bytes[2] == 0xBF;
				return bom ? Encoding.UTF8.GetString(_Bytes, 3, _Bytes.Length - 3) : Encoding.UTF8.GetString(_Bytes);
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}
}
