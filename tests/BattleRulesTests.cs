using System;
using System.Linq;
using System.Reflection;
using GamePlayer;
using Rpg.Behavior;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The battle's rules through the game's classes: units made from the player's prefabs as
	/// PhotonNetwork.Instantiate makes them, offline (this process is the master), around the player's World.</summary>
	public class BattleRulesTests : EngineTest
	{
		readonly World _World;

		public BattleRulesTests()
		{
			foreach (var t in new[] { typeof(CacheManager), typeof(CaptionEffectManager), typeof(SoundManager), typeof(Profile) })
				t.GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Assert.Empty(TestData.LoadDatabase());
			Localization.Init();
			Config.Setup(Parse.ParseConfig.GetAsync().Result);
			Profile.Init(Profile.CreateProfileData());
			PhotonNetwork.offlineMode = true;
			Config.PVP = false;
			UnityEngine.Random.seed = 7;
			_World = Scenes.BuildWorld();
			Engine.Step(1f / 30f);
		}

		static Hero Hero(HeroType type, TeamType team, float x, float z = 0f, int skillPoints = 0)
		{
			var go = PhotonNetwork.Instantiate("World/Prefabs/Hero", new Vector3(x, 0f, z), Quaternion.identity, 0,
				new object[] { -1, (int)type, skillPoints, (int)team, 0 });
			return go.GetComponent<Hero>();
		}

		/// <summary>A mob on a lane of its own whose route ends where it stands, unless a route is given.</summary>
		Mob Mob(string id, TeamType team, float x, float z = 0f, Route route = null)
		{
			route = route ?? Route(team, new Vector3(x, 0f, z));
			var go = PhotonNetwork.Instantiate("World/Prefabs/Mob", new Vector3(x, 0f, z), Quaternion.identity, 0,
				new object[] { id, (byte)team, route.Lane, (byte)team, (byte)1, 1f });
			return go.GetComponent<Mob>();
		}

		Route Route(TeamType team, params Vector3[] points)
		{
			var route = new GameObject("Route").AddComponent<Route>();
			route.Team = team;
			route.Lane = (byte)_World.Routes.Length;
			foreach (Vector3 p in points)
			{
				var point = new GameObject("Waypoint").AddComponent<Waypoint>();
				point.transform.position = p;
				route.Waypoints.Add(point);
			}
			_World.Routes = _World.Routes.Concat(new[] { route }).ToArray();
			return route;
		}

		static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += 1f / 30f) Engine.Step(1f / 30f);
		}

		static bool RunUntil(Func<bool> done, float seconds)
		{
			for (float t = 0; t < seconds && !done(); t += 1f / 30f) Engine.Step(1f / 30f);
			return done();
		}

		[Fact]
		public void UnitsGetTheirParametersFromTheirConfigs()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, -5f);
			var mob = Mob("Heavy", TeamType.Red, 5f);
			var turret = Scenes.BuildTurret(TeamType.Red, TurretType.Top, new Vector3(0f, 0f, 8f));
			Run(0.1f);

			HeroConfig heroConfig = DataBase.HeroConfigs.Get(HeroType.VDV);
			Assert.Equal(heroConfig.Health, hero.GetParameterValue(ParameterType.HealthMax), 3);
			Assert.Equal(hero.GetParameterValue(ParameterType.HealthMax), hero.Health, 3);
			Assert.Equal(heroConfig.VisibililtyZone.Radius, hero.GetParameterValue(ParameterType.VisibilityDistance), 3);
			Assert.Equal(DataBase.CommonConfig.DefaultMoney, hero.Money, 3);

			MobConfig mobConfig = DataBase.MobConfigs.Get("Heavy");
			Assert.Equal(mobConfig.Health, mob.GetParameterValue(ParameterType.HealthMax), 3);
			Assert.Equal(1, mob.Level);

			// A turret's level comes from the mission; its health grows by HealthPerLevel each level.
			MissionConfig mission = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero).Get(Profile.Instance.CurrentMission);
			TurretConfig turretConfig = DataBase.TurretConfigs.Get(TeamType.Red, TurretMountType.Field);
			Assert.Equal(Math.Max(1, mission.RedTurretLevel), turret.Level);
			Assert.Equal(turretConfig.Health + (turret.Level - 1) * turretConfig.HealthPerLevel, turret.Health, 3);

			// A parameter stays within the bounds of CommonConfig: armour never turns a hit into healing.
			Assert.Equal(0f, hero.GetParameterValue(ParameterType.ArmorPhysical, 100f));
		}

		[Fact]
		public void EnemiesSeeEachOtherOnlyWithinTheirSight()
		{
			var blue = Hero(HeroType.Lara, TeamType.Blue, -20f);
			var red = Hero(HeroType.VDV, TeamType.Red, 20f);
			Run(0.5f);
			Assert.False(red.IsVisible(TeamType.Blue));
			Assert.False(blue.IsVisible(TeamType.Red));

			red.TM.position = new Vector3(-20f + blue.GetParameterValue(ParameterType.VisibilityDistance) - 1f, 0f, 0f);
			Run(0.5f);
			Assert.True(red.IsVisible(TeamType.Blue));

			red.TM.position = new Vector3(20f, 0f, 0f);
			Run(0.5f);
			Assert.False(red.IsVisible(TeamType.Blue));
		}

		[Fact]
		public void EnemiesInRangeShootUntilOneDiesAndTheKillerIsCredited()
		{
			var lara = Hero(HeroType.Lara, TeamType.Blue, -1f);
			var vdv = Hero(HeroType.VDV, TeamType.Red, 1f);
			Run(0.1f);
			float money = vdv.Money;

			Assert.True(RunUntil(() => lara.IsDead || vdv.IsDead, 60f));
			Hero killer = lara.IsDead ? vdv : lara;
			Hero victim = lara.IsDead ? lara : vdv;
			Assert.True(1 == killer.Stats.KilledHeroes, "killed " + killer.Stats.KilledHeroes + " " + victim.Stats.KilledHeroes + " " + killer.Team);
			Assert.Equal(0, victim.Stats.KilledHeroes);
			Assert.True(killer.Experience > 0);
			Assert.True(killer.Money >= money + DataBase.HeroCommonConfig.GetMoney(EntityType.Hero, victim.Level));
			// A dead hero is kept for its respawn, hidden.
			Assert.False(victim.gameObject.activeSelf);
		}

		[Fact]
		public void AMobWalksItsRouteWaypointByWaypoint()
		{
			Route route = Route(TeamType.Blue, new Vector3(0f, 0f, 3f), new Vector3(4f, 0f, 3f), new Vector3(4f, 0f, -2f));
			var mob = Mob("Soldier", TeamType.Blue, 0f, 0f, route);
			Assert.True(RunUntil(() => (mob.Position - new Vector3(4f, 0f, 3f)).magnitude < 0.7f, 20f));
			Assert.True(RunUntil(() => (mob.Position - new Vector3(4f, 0f, -2f)).magnitude < 0.7f, 20f));
		}

		[Fact]
		public void ATurretTurnsToAnEnemyInRangeAndFires()
		{
			var turret = Scenes.BuildTurret(TeamType.Red, TurretType.Top, new Vector3(0f, 0f, 0f));
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f, -3f);
			Run(0.1f);
			float health = hero.Health;

			Assert.True(RunUntil(() => hero.Health < health, 20f));
			float angle = (float)typeof(Entity).GetField("_Angle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(turret);
			Assert.True(Mathf.Abs(Mathf.Repeat(angle - 180f + 180f, 360f) - 180f) < 30f, "turret angle " + angle);
		}

		[Fact]
		public void AnActivatedSkillWorksCoolsDownAndIsReadyAgain()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			hero.Skills.Add("Adrenaline", 1);
			Run(0.1f);
			Skill skill = hero.Skills.GetSkill("Adrenaline");
			var behavior = skill.ActivatableBehavior;
			Assert.Equal(BehaviorState.Standby, behavior.State);
			float attackSpeed = hero.GetParameterValue(ParameterType.AttackSpeed);

			hero.NetView.RPC("RPC_Server_ActivateSkill", PhotonTargets.MasterClient, (byte)hero.Skills.ActiveSkills.IndexOf(skill));
			Assert.Equal(BehaviorState.Work, behavior.State);
			Assert.NotEqual(attackSpeed, hero.GetParameterValue(ParameterType.AttackSpeed));

			// Pressing again while it works changes nothing.
			hero.NetView.RPC("RPC_Server_ActivateSkill", PhotonTargets.MasterClient, (byte)hero.Skills.ActiveSkills.IndexOf(skill));
			Assert.True(RunUntil(() => behavior.State != BehaviorState.Work, 30f));
			Assert.Equal(BehaviorState.Cooldown, behavior.State);
			Assert.Equal(attackSpeed, hero.GetParameterValue(ParameterType.AttackSpeed), 3);
			Assert.True(RunUntil(() => behavior.State == BehaviorState.Standby, 60f));
		}

		[Fact]
		public void ABuffChangesItsParametersUntilItEnds()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			Run(0.1f);
			float speed = hero.GetParameterValue(ParameterType.Speed);

			hero.Buffs.Server_AddBuff("Haste", hero);
			Assert.True(hero.GetParameterValue(ParameterType.Speed) > speed);
			Assert.True(RunUntil(() => hero.GetParameterValue(ParameterType.Speed) == speed, 30f));
		}

		[Fact]
		public void AnAidKitHealsItsUserAndAGrenadeHurtsWhatIsInItsRadius()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			var near = Mob("Soldier", TeamType.Red, 9f, 0f);
			var far = Mob("Soldier", TeamType.Red, 20f, 0f);
			Run(0.1f);

			hero.GiveItem("AidKitSmall");
			hero.ChangeHealth(near, -hero.Health / 2f);
			float health = hero.Health;
			hero.UseItemOnSelf(SlotType.AidKit);
			Run(0.1f);
			Assert.True(hero.Health > health);
			Assert.True(hero.Inventory[SlotType.AidKit].IsEmpty);

			hero.GiveItem("FragGrenade");
			float nearHealth = near.Health, farHealth = far.Health;
			hero.UseItem(near.Position, SlotType.Grenade);
			Run(Grenade.Timer + 0.5f);
			Assert.True(near.Health < nearHealth || near.IsDead);
			Assert.Equal(farHealth, far.Health, 3);
		}

		[Fact]
		public void AHeroBuysFromTheGeneratedShopWhatItCanAffordAndUse()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			Run(0.1f);
			_World.Heroes = new[] { hero };
			_World.StartShops(BattleShopType.OneForAll);
			BattleShop shop = _World.Shops.GetBattleShop(hero.NetView.viewID);
			Assert.NotEmpty(shop.ShopItems);

			ShopItem item = shop.ShopItems.First(i => !i.IsEmpty && BattleShop.CanByItem(i.ItemName, hero));
			int price = hero.GetItemPrice(item.ItemName);
			hero.AddMoney(price - hero.Money);
			int amount = item.Amount;
			_World.NetView.RPC("RPC_BuyItem", PhotonTargets.MasterClient, hero.NetView.viewID, item.ItemName);
			Assert.Equal(0f, hero.Money, 3);
			Assert.Equal(item.ItemName, hero.Inventory[DataBase.HeroItemConfigs[item.ItemName].SlotType].Item.Name);
			Assert.True(item.Config.Unlimited || item.Amount == amount - 1);

			// Without the money nothing is sold.
			ShopItem other = shop.ShopItems.First(i => !i.IsEmpty && i.ItemName != item.ItemName && BattleShop.CanByItem(i.ItemName, hero));
			_World.NetView.RPC("RPC_BuyItem", PhotonTargets.MasterClient, hero.NetView.viewID, other.ItemName);
			Assert.True(hero.Inventory[DataBase.HeroItemConfigs[other.ItemName].SlotType].IsEmpty);
		}

		[Fact]
		public void ABonusAppearsOnItsIntervalAndGivesItsBuffToTheHeroThatTouchesIt()
		{
			var manager = new GameObject("BonusManager");
			var spot = new GameObject("Spot");
			spot.transform.position = new Vector3(5f, 0f, 0f);
			var bonuses = manager.AddComponent<BonusManager>();
			bonuses.Positions = new[] { spot.transform };
			bonuses.SpawnDelay = 1f;
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);

			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<Bonus>() != null, 3f));
			Bonus bonus = UnityEngine.Object.FindObjectOfType<Bonus>();
			string buff = bonus.Config.BuffID;
			hero.TM.position = spot.transform.position;
			Assert.True(RunUntil(() => bonus == null, 2f));
			Assert.Contains(hero.Buffs.ActiveBuffs, b => b.BuffConfig.ID == buff);
		}
	}
}
