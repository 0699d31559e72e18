using System;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh engine with the player's scenes and a temporary data folder for each test.</summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			Directory.CreateDirectory(DataDir);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
			Engine.Reset();
			Scenes.DedicatedServer = false;
			Scenes.Register();
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
