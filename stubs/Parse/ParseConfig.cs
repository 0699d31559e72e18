// Stand-in for the Parse SDK's remote config (the Parse service is not reachable here): each key is a
// file under Parse/Config/ beside the program, named as the key (any extension).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseConfig
	{
		readonly string _Folder;

		ParseConfig(string folder) { _Folder = folder; }

		/// <summary>The folder the keys are read from; the player and tests may point it elsewhere.</summary>
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Parse", "Config");

		/// <summary>Fetches the config; fails when the folder is missing.</summary>
		public static Task<ParseConfig> GetAsync()
		{
			string folder = Folder;
			UnityEngine.Engine.RequestStarted();
			return Task.Run(() =>
			{
				try
				{
					if (!Directory.Exists(folder)) throw new ParseException("The remote config could not be fetched: " + folder);
					return new ParseConfig(folder);
				}
				finally
				{
					UnityEngine.Engine.RequestEnded();
				}
			});
		}

		public T Get<T>(string key)
		{
			T value;
			if (!TryGetValue(key, out value)) throw new System.Collections.Generic.KeyNotFoundException("Parse config key " + key);
			return value;
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			string file = Directory.GetFiles(_Folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == key);
			value = default(T);
			if (file == null) return false;
			value = (T)Convert.ChangeType(File.ReadAllText(file).Trim(), typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			return true;
		}
	}

	public class ParseException : Exception
	{
		public ParseException(string message) : base(message) { }
	}
}
