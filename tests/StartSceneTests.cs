/*
 * Loads the first scene and registers a builder that records its call for the scene named by
 * StartSceneComponent. One engine step must then load that scene and destroy the start scene's
 * objects.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartSceneTests : EngineTest
	{
		[Fact]
		public void StartSceneLoadsTheSceneItNames()
		{
			Engine.LoadLevel(GamePlayer.Scenes.First);
			var start = Object.FindObjectOfType<StartSceneComponent>();
			string asked = start.SceneName;
			bool built = false;
			Engine.RegisterScene(asked, () => built = true);

			Engine.Step(1f / 30f);

			Assert.True(built);
			Assert.Equal(asked, Application.loadedLevelName);
			Assert.True(start == null, "the Start scene's objects are gone");
		}
	}
}
