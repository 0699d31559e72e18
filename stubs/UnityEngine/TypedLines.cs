// Stand-in for the device and screen of the Unity player (the engine is not on this machine): the typed
// lines the console player reads, and what `show` prints of the screen. While the GUI's UIManager blocks
// input, `press`, `type` and `key` do nothing. Not a Unity type.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A component that puts text on the screen; `show` prints it under the object's path.</summary>
	internal interface IShown
	{
		string Shown { get; }
	}

	/// <summary>A control that `press PATH` clicks; false if it takes no input now.</summary>
	internal interface IPressable
	{
		bool Press();
	}

	/// <summary>A control that `type PATH TEXT` enters text into; false if it takes no input now.</summary>
	internal interface ITypable
	{
		bool Type(string text);
	}

	public static class TypedLines
	{
		public const string Help = "typed lines: show | press PATH | type PATH TEXT | wait SECONDS | key NAME | tap X Z | quit";

		/// <summary>Runs one typed line; false once the player should end.</summary>
		public static bool Run(string line, TextWriter output)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			string rest = words.Length > 1 ? words[1].Trim() : "";
			if ((words[0] == "press" || words[0] == "type" || words[0] == "key") && InputBlocked)
			{
				output.WriteLine("input is blocked");
				return true;
			}
			switch (words[0])
			{
				case "quit":
					return false;
				case "show":
					Show(output);
					return true;
				case "wait":
					float seconds;
					if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
					{
						output.WriteLine("wait takes a number of seconds");
						return true;
					}
					Engine.Run(seconds);
					break;
				case "press":
					if (!Control<IPressable>(rest, output, c => c.Press())) return true;
					Engine.Step(1f / 30f);
					break;
				case "type":
					string[] pathText = rest.Split(new[] { ' ' }, 2);
					string text = pathText.Length > 1 ? pathText[1] : string.Empty;
					if (!Control<ITypable>(pathText[0], output, c => c.Type(text))) return true;
					Engine.Step(1f / 30f);
					break;
				case "tap":
					string[] xz = rest.Split(' ');
					float x, z;
					if (xz.Length != 2 || !float.TryParse(xz[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
						|| !float.TryParse(xz[1], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
					{
						output.WriteLine("tap takes a point of the map: X Z");
						return true;
					}
					if (Camera.main == null || UIManager.instance == null)
					{
						output.WriteLine("nothing to tap here");
						return true;
					}
					UIManager.instance.Tap(Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z)));
					Engine.Step(1f / 30f);
					break;
				case "key":
					KeyCode key;
					if (!Enum.TryParse(rest, out key))
					{
						output.WriteLine("no such key: " + rest);
						return true;
					}
					Input.PressKey(key);
					Engine.Step(1f / 30f);
					break;
				default:
					output.WriteLine("unknown line: " + line.Trim() + " (" + Help + ")");
					return true;
			}
			return !Engine.QuitRequested;
		}

		/// <summary>True while the GUI's input manager blocks input (UIManager.blockInput).</summary>
		static bool InputBlocked
		{
			get { return global::UIManager.instance != null && global::UIManager.instance.blockInput; }
		}

		/// <summary>Acts on the control of that kind at the path; prints why not if it cannot.</summary>
		static bool Control<T>(string path, TextWriter output, Func<T, bool> act) where T : class
		{
			GameObject go = Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && Engine.PathOf(g) == path);
			T control = go == null ? null : go.Components.OfType<T>().FirstOrDefault(c => ((Behaviour)(object)c).enabled);
			if (control == null)
			{
				output.WriteLine("nothing to use at " + path);
				return false;
			}
			if (!act(control))
			{
				output.WriteLine(path + " is disabled or hidden");
				return false;
			}
			return true;
		}

		/// <summary>Prints the scene's name, then each active object's visible texts by path.</summary>
		public static void Show(TextWriter output)
		{
			output.WriteLine("[scene " + Engine.LoadedLevel + "]");
			int shown = 0;
			var tree = Engine.Objects.Where(g => g.transform.parent == null).SelectMany(g => g.transform.SelfAndDescendants()).Select(t => t.gameObject);
			foreach (GameObject go in tree.Where(g => g.activeInHierarchy))
				foreach (IShown c in go.Components.OfType<IShown>())
				{
					if (!((Behaviour)c).enabled || c.Shown == null) continue;
					output.WriteLine(Engine.PathOf(go) + ": " + c.Shown);
					shown++;
				}
			if (shown == 0) output.WriteLine("(nothing shown)");
		}
	}
}
