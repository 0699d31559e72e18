// The Unity editor's part for the config holders (the editor is not here): `-editor NAME` creates the
// holder NAME, then loads, validates and saves its config as the inspector would.
using System;
using System.IO;
using UnityEngine;

namespace GamePlayer
{
	public static class Editor
	{
		/// <summary>Runs the holder; prints the validation message and the saved path. 1 if there is no such holder.</summary>
		public static int Run(string holderName, TextWriter output)
		{
			Type type = typeof(IConfigsEditable).Assembly.GetType(holderName);
			if (type == null || !typeof(IConfigsEditable).IsAssignableFrom(type) || !typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				output.WriteLine("No config holder named " + holderName);
				return 1;
			}
			Application.isEditor = true;
			var holder = (IConfigsEditable)new GameObject(holderName).AddComponent(type);
			holder.Load();
			string message = string.Empty;
			bool valid = holder.Validate(ref message);
			output.WriteLine("Validate: " + (valid ? "ok" : "failed") + "; message: " + message);
			output.WriteLine("Saved: " + holder.Save());
			return 0;
		}
	}
}
