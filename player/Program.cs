// The start: plays the Unity player's part on the console. It registers the scenes and prefabs, loads the
// first scene, then runs the typed lines of standard input until `quit` or the end of input. The game's
// account server runs in this process, on this machine (stubs/Server). With
// `-editor NAME` it plays the editor's part for the config holder NAME instead; with `-batchmode` it is the
// dedicated console server.
using System;
using System.IO;
using Server;
using UnityEngine;

namespace GamePlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int editor = Array.IndexOf(args, "-editor");
			if (editor >= 0 && editor + 1 < args.Length)
				return Editor.Run(args[editor + 1], Console.Out);
			using (var accounts = new AccountServer(Path.Combine(Application.persistentDataPath, "accounts.json")))
			{
				Scenes.AccountServerPort = accounts.Start();
				Scenes.DedicatedServer = Array.IndexOf(args, "-batchmode") >= 0;
				return Play();
			}
		}

		static int Play()
		{
			Scenes.Register();
			Engine.LoadLevel(Scenes.First);
			Engine.Step(1f / 30f);
			Console.WriteLine(TypedLines.Help);
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
				if (!TypedLines.Run(line, Console.Out)) break;
			PlayerPrefs.Save();
			return 0;
		}
	}
}
