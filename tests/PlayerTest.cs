using System;
using System.IO;
using System.Reflection;
using System.Threading;
using GamePlayer;
using Net.Core;
using Server;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>The player's scenes against the account server stand-in, driven by typed lines, as a new start of
	/// the program has them.</summary>
	public abstract class PlayerTest : EngineTest
	{
		protected AccountServer _Server;
		readonly string _ParseFolder = Parse.ParseConfig.Folder;

		protected PlayerTest()
		{
			_Server = new AccountServer(Path.Combine(DataDir, "accounts.json"));
			Scenes.AccountServerPort = _Server.Start();
			NewProcess();
		}

		public override void Dispose()
		{
			Parse.ParseConfig.Folder = _ParseFolder;
			_Server.Dispose();
			base.Dispose();
		}

		/// <summary>What a new start of the program has: no engine objects and none of the game's statics.</summary>
		protected virtual void NewProcess()
		{
			Engine.Reset();
			Scenes.Register();
			SetStatic(typeof(BelnotiaServer), "_instance", null);
			SetStatic(typeof(Profile), "_Instance", null);
			SetStatic(typeof(Billing.BillingManager), "_Instance", null);
			foreach (var t in new[] { typeof(CacheManager), typeof(CaptionEffectManager), typeof(SoundManager), typeof(PhotonChat) })
				SetStatic(t, "_Instance", null);
			GameAPI.Instance = null;
			World.Instance = null;
			Config.SelectedDialog = DialogName.MainMenu;
			Config.Data = null;
			BelnotiaCommunication.Enabled = true;
		}

		/// <summary>The remote config from now on: the shipped one with that text of Config_063 replaced.</summary>
		protected void EditRemoteConfig(string text, string replacement)
		{
			string folder = Path.Combine(DataDir, "remote");
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(_ParseFolder))
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
			string config = Path.Combine(folder, "Config_063.xml");
			File.WriteAllText(config, File.ReadAllText(config).Replace(text, replacement));
			Parse.ParseConfig.Folder = folder;
		}

		protected static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		}

		protected static bool RunUntil(Func<bool> done, float seconds = 15f)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < seconds)
			{
				Engine.Step(1f / 30f);
				Thread.Sleep(2);
			}
			return done();
		}

		protected static string Run(string line)
		{
			var output = new StringWriter();
			TypedLines.Run(line, output);
			return output.ToString();
		}

		protected static T At<T>(string path) where T : Component
		{
			GameObject go = GameObject.Find(path);
			return go == null ? null : go.GetComponent<T>();
		}

		protected void Boot()
		{
			Engine.LoadLevel(Scenes.First);
			Engine.Step(1f / 30f);
		}
	}
}
