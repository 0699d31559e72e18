using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using Rpg.Behavior;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	/// <summary>Battle rules through the game's classes: units made from the player's prefabs as
	/// PhotonNetwork.Instantiate makes them, in offline mode (this process is the master), around a World.</summary>
	public class BattleRulesTests : EngineTest
	{
		readonly ITestOutputHelper _Out;
		protected World World;
		protected List<string> Errors;
		protected List<string> Stacks = new List<string>();

		public BattleRulesTests(ITestOutputHelper output)
		{
			_Out = output;
			foreach (var t in new[] { typeof(CacheManager), typeof(CaptionEffectManager), typeof(SoundManager) })
				t.GetField("_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			Errors = TestData.LoadDatabase();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception || (type == LogType.Warning && Stacks.Count < 3)) Stacks.Add(text + "\n" + stack); });
			Localization.Init();
			Config.Setup(Parse.ParseConfig.GetAsync().Result);
			PhotonNetwork.offlineMode = true;
			Config.PVP = false;
			World = Scenes.BuildWorld();
			Engine.Step(1f / 30f);
		}

		protected Hero AIHero(HeroType type, TeamType team, Vector3 pos, int skillPoints = 0, int slot = 0)
		{
			var go = PhotonNetwork.Instantiate("World/Prefabs/Hero", pos, Quaternion.identity, 0,
				new object[] { -1, (int)type, skillPoints, (int)team, slot });
			return go.GetComponent<Hero>();
		}

		protected void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += 1f / 30f) Engine.Step(1f / 30f);
		}

		[Fact]
		public void Smoke()
		{
			var a = AIHero(HeroType.Lara, TeamType.Blue, new Vector3(-1, 0, 0));
			var b = AIHero(HeroType.VDV, TeamType.Red, new Vector3(1, 0, 0));
			Run(0.5f);
			_Out.WriteLine(a.Health + " " + b.Health);
			var zt = a.VisibilityZone.ZoneTrigger;
			_Out.WriteLine("trigger " + (zt != null) + " " + (zt != null ? zt.GetComponent<SphereCollider>().radius + " layer " + zt.gameObject.layer + " active " + zt.gameObject.activeInHierarchy + " pos " + zt.transform.position + " scale " + zt.transform.localScale : ""));
			var eir = (System.Array)typeof(Entity).GetField("_EntitiesInRange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(a);
			foreach (var l in eir) _Out.WriteLine("in range " + ((System.Collections.ICollection)l).Count);
			_Out.WriteLine("vis dist " + a.GetParameterValue(ParameterType.VisibilityDistance) + " range " );
			for (int i = 0; i < 10; i++) { Run(2f); _Out.WriteLine(a.Position + " " + b.Position + " " + a.Health + " " + b.Health + " " + a.Action + " " + b.Action); }
			_Out.WriteLine(a.Health + " " + b.Health + " dead " + a.IsDead + b.IsDead);
			foreach (var e in Errors) _Out.WriteLine("ERR " + e);
			foreach (var e in Stacks.Take(5)) _Out.WriteLine("STACK " + e);
		}
	}
}
