/*
 * Drives the game's battle systems through short simulated runs and checks each outcome against
 * the loaded configs. The constructor resets four singletons, loads the database and profile,
 * switches Photon to offline mode, seeds Unity's random generator and builds a disabled World, so
 * every test starts from the same state. Hero, Mob and Route spawn units the way networked play
 * does. Route appends to the World's route list so that a mob's lane number still finds its route.
 * Run and RunUntil advance the engine in fixed 1/30 s frames. Key gives each parameter modifier
 * its own owner, so that one modifier can later be removed alone.
 */
using System;
using System.Collections.Generic;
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
		/// <summary>
		/// The World built for this test instance; Route grows its Routes array, and the shop test
		/// sets its Heroes and starts its shops.
		/// </summary>
		readonly World _World;

		public BattleRulesTests()
		{
			// xUnit makes a new instance for each test, so clearing the private static _Instance
			// of these singletons lets each test create them afresh instead of reusing one left by
			// an earlier test.
			foreach (var t in new[] { typeof(CacheManager), typeof(CaptionEffectManager), typeof(SoundManager), typeof(Profile) })
				t.GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// LoadDatabase returns its errors, and an empty list is required before anything reads
			// DataBase.
			Assert.Empty(TestData.LoadDatabase());
			Localization.Init();
			// Blocks on the config fetch with Result, so setup finishes before the first test line
			// runs.
			Config.Setup(Parse.ParseConfig.GetAsync().Result);
			Profile.Init(Profile.CreateProfileData());
			PhotonNetwork.offlineMode = true;
			Config.PVP = false;
			// A fixed seed makes UnityEngine.Random give the same rolls on every run.
			UnityEngine.Random.seed = 7;
			_World = Scenes.BuildWorld();
			// The units alone, without a mission: the World does not start one.
			_World.enabled = false;
			Engine.Step(1f / 30f);
		}

		/// <summary>
		/// Spawns a hero from the Hero prefab through PhotonNetwork.Instantiate; the prefab
		/// receives its values as an object array in this order, so type goes at index 1, skill
		/// points at index 2 and team at index 3.
		/// </summary>
		static Hero Hero(HeroType type, TeamType team, float x, float z = 0f, int skillPoints = 0)
		{
			var go = PhotonNetwork.Instantiate("World/Prefabs/Hero", new Vector3(x, 0f, z), Quaternion.identity, 0,
				new object[] { -1, (int)type, skillPoints, (int)team, 0 });
			return go.GetComponent<Hero>();
		}

		/// <summary>A mob on a lane of its own whose route ends where it stands, unless a route is given.</summary>
		Mob Mob(string id, TeamType team, float x, float z = 0f, Route route = null)
		{
			// Without a given route, the mob gets a one-waypoint route at its own position, so its
			// route ends where it starts.
			route = route ?? Route(team, new Vector3(x, 0f, z));
			var go = PhotonNetwork.Instantiate("World/Prefabs/Mob", new Vector3(x, 0f, z), Quaternion.identity, 0,
				new object[] { id, (byte)team, route.Lane, (byte)team, (byte)1, 1f });
			return go.GetComponent<Mob>();
		}

		Route Route(TeamType team, params Vector3[] points)
		{
			var route = new GameObject("Route").AddComponent<Route>();
			route.Team = team;
			// The lane is read before the route is appended, so it equals the route's index: with
			// two routes present, the new one gets lane 2 and lands at index 2.
			route.Lane = (byte)_World.Routes.Length;
			foreach (Vector3 p in points)
			{
				var point = new GameObject("Waypoint").AddComponent<Waypoint>();
				point.transform.position = p;
				route.Waypoints.Add(point);
			}
			// Arrays have a fixed size, so the route list is rebuilt with the new route at the
			// end.
			_World.Routes = _World.Routes.Concat(new[] { route }).ToArray();
			return route;
		}

		/// <summary>
		/// Steps the engine in 1/30 s frames until at least `seconds` of simulated time has passed;
		/// t is summed in floats, so Run(0.1f) may give three or four frames depending on rounding.
		/// </summary>
		static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += 1f / 30f) Engine.Step(1f / 30f);
		}

		/// <summary>
		/// Checks done before each frame, so a condition that is already true costs no frames; the
		/// final call reports whether it held when time ran out, including after the last frame.
		/// </summary>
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
			// A new hero starts at full health: Health equals its HealthMax.
			Assert.Equal(hero.GetParameterValue(ParameterType.HealthMax), hero.Health, 3);
			Assert.Equal(heroConfig.VisibililtyZone.Radius, hero.GetParameterValue(ParameterType.VisibilityDistance), 3);
			Assert.Equal(DataBase.CommonConfig.DefaultMoney, hero.Money, 3);

			MobConfig mobConfig = DataBase.MobConfigs.Get("Heavy");
			Assert.Equal(mobConfig.Health, mob.GetParameterValue(ParameterType.HealthMax), 3);
			Assert.Equal(1, mob.Level);

			// A turret's level comes from the mission; its health grows by HealthPerLevel each level.
			MissionConfig mission = DataBase.MissionPacks.Get(Profile.Instance.SelectedHero).Get(Profile.Instance.CurrentMission);
			TurretConfig turretConfig = DataBase.TurretConfigs.Get(TeamType.Red, TurretMountType.Field);
			// The mission's red turret level is raised to at least 1, so a mission that sets 0
			// still gives level 1.
			Assert.Equal(Math.Max(1, mission.RedTurretLevel), turret.Level);
			// Health grows linearly with level: at level 3 a turret has Health + 2 ·
			// HealthPerLevel from its config.
			Assert.Equal(turretConfig.Health + (turret.Level - 1) * turretConfig.HealthPerLevel, turret.Health, 3);

			// A parameter stays within the bounds of CommonConfig: armour never turns a hit into healing.
			Assert.Equal(0f, hero.GetParameterValue(ParameterType.ArmorPhysical, 100f));
		}

		[Fact]
		public void EnemiesSeeEachOtherOnlyWithinTheirSight()
		{
			// The heroes stand 40 apart and start out of each other's sight on both sides.
			var blue = Hero(HeroType.Lara, TeamType.Blue, -20f);
			var red = Hero(HeroType.VDV, TeamType.Red, 20f);
			Run(0.5f);
			Assert.False(red.IsVisible(TeamType.Blue));
			Assert.False(blue.IsVisible(TeamType.Red));

			// Red is placed 1 unit inside blue's visibility distance from blue at x = −20, so red
			// must become visible to blue's team.
			red.TM.position = new Vector3(-20f + blue.GetParameterValue(ParameterType.VisibilityDistance) - 1f, 0f, 0f);
			Run(0.5f);
			Assert.True(red.IsVisible(TeamType.Blue));

			red.TM.position = new Vector3(20f, 0f, 0f);
			Run(0.5f);
			Assert.False(red.IsVisible(TeamType.Blue));

			// A sight zone rebuilt with a coefficient reaches that much farther, once.
			blue.VisibilityZone.Coef = 1.5f;
			blue.VisibilityZone.BuildTrigger();
			// The reach is the zone's radius times the coefficient. The ±2.5 margin keeps both
			// checks clear of the exact edge: for example, radius 10 gives reach 15, and red is
			// placed at 17.5 and then at 12.5.
			float reach = 1.5f * blue.VisibilityZone.ZoneParams.Radius;
			red.TM.position = blue.TM.position + new Vector3(reach + 2.5f, 0f, 0f);
			Run(0.2f);
			Assert.False(red.IsVisible(TeamType.Blue));
			red.TM.position = blue.TM.position + new Vector3(reach - 2.5f, 0f, 0f);
			Run(0.2f);
			Assert.True(red.IsVisible(TeamType.Blue));
		}

		[Fact]
		public void EnemiesInRangeShootUntilOneDiesAndTheKillerIsCredited()
		{
			// The heroes stand two units apart, within each other's range; the fight runs for up
			// to 60 s, until either one dies.
			var lara = Hero(HeroType.Lara, TeamType.Blue, -1f);
			var vdv = Hero(HeroType.VDV, TeamType.Red, 1f);
			Run(0.1f);
			float money = vdv.Money;

			Assert.True(RunUntil(() => lara.IsDead || vdv.IsDead, 60f));
			// Either hero may win, so killer and victim are read from which one died.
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
			// The three waypoints form an L: (0,0,3), across to (4,0,3), then down to (4,0,−2);
			// the mob starts at the origin.
			Route route = Route(TeamType.Blue, new Vector3(0f, 0f, 3f), new Vector3(4f, 0f, 3f), new Vector3(4f, 0f, -2f));
			var mob = Mob("Soldier", TeamType.Blue, 0f, 0f, route);
			// A corner counts as reached within 0.7 units. The second wait starts only after the
			// first corner is reached, so the order of the corners is checked.
			Assert.True(RunUntil(() => (mob.Position - new Vector3(4f, 0f, 3f)).magnitude < 0.7f, 20f));
			Assert.True(RunUntil(() => (mob.Position - new Vector3(4f, 0f, -2f)).magnitude < 0.7f, 20f));
		}

		[Fact]
		public void ATurretTurnsToAnEnemyInRangeAndFires()
		{
			// The blue hero stands 3 units straight down −z from the red turret at the origin.
			var turret = Scenes.BuildTurret(TeamType.Red, TurretType.Top, new Vector3(0f, 0f, 0f));
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f, -3f);
			Run(0.1f);
			float health = hero.Health;

			// The first drop in the hero's health shows that the turret has fired.
			Assert.True(RunUntil(() => hero.Health < health, 20f));
			// _Angle is private to Entity, so it is read by reflection.
			float angle = (float)typeof(Entity).GetField("_Angle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(turret);
			// The angle, wrapped into [0, 360), must lie within 30° of 180: strictly between 150
			// and 210.
			Assert.True(Mathf.Abs(Mathf.Repeat(angle - 180f + 180f, 360f) - 180f) < 30f, "turret angle " + angle);
		}

		[Fact]
		public void AnActivatedSkillWorksCoolsDownAndIsReadyAgain()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			// The skill is learned at level 1 before the first frames, so it is ready when read
			// below.
			hero.Skills.Add("Adrenaline", 1);
			Run(0.1f);
			Skill skill = hero.Skills.GetSkill("Adrenaline");
			var behavior = skill.ActivatableBehavior;
			Assert.Equal(BehaviorState.Standby, behavior.State);
			float attackSpeed = hero.GetParameterValue(ParameterType.AttackSpeed);

			// The skill is named by its index in ActiveSkills, sent as a byte. The state is
			// checked on the next line with no frame in between, so the RPC is expected to take
			// effect at once on this offline master.
			hero.NetView.RPC("RPC_Server_ActivateSkill", PhotonTargets.MasterClient, (byte)hero.Skills.ActiveSkills.IndexOf(skill));
			Assert.Equal(BehaviorState.Work, behavior.State);
			Assert.NotEqual(attackSpeed, hero.GetParameterValue(ParameterType.AttackSpeed));

			// Pressing again while it works changes nothing.
			hero.NetView.RPC("RPC_Server_ActivateSkill", PhotonTargets.MasterClient, (byte)hero.Skills.ActiveSkills.IndexOf(skill));
			// This waits out the working time. It then requires Cooldown rather than Standby, and
			// the attack speed must be back to its value from before activation.
			Assert.True(RunUntil(() => behavior.State != BehaviorState.Work, 30f));
			Assert.Equal(BehaviorState.Cooldown, behavior.State);
			Assert.Equal(attackSpeed, hero.GetParameterValue(ParameterType.AttackSpeed), 3);
			// The cooldown must end on its own within 60 s.
			Assert.True(RunUntil(() => behavior.State == BehaviorState.Standby, 60f));
		}

		[Fact]
		public void ABuffChangesItsParametersUntilItEnds()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			Run(0.1f);
			float speed = hero.GetParameterValue(ParameterType.Speed);

			// The hero buffs itself, and the speed rises at once, with no frame stepped.
			hero.Buffs.Server_AddBuff("Haste", hero);
			Assert.True(hero.GetParameterValue(ParameterType.Speed) > speed);
			// The check uses exact float equality: the speed must return to precisely its value
			// from before the buff.
			Assert.True(RunUntil(() => hero.GetParameterValue(ParameterType.Speed) == speed, 30f));
		}

		[Fact]
		public void AnAidKitHealsItsUserAndAGrenadeHurtsWhatIsInItsRadius()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			// near stands 9 units from the hero and far stands 20; the grenade thrown at near must
			// leave far's health unchanged.
			var near = Mob("Soldier", TeamType.Red, 9f, 0f);
			var far = Mob("Soldier", TeamType.Red, 20f, 0f);
			Run(0.1f);

			hero.GiveItem("AidKitSmall");
			// Halving the hero's health first leaves room for the aid kit to heal.
			hero.ChangeHealth(near, -hero.Health / 2f);
			float health = hero.Health;
			hero.UseItemOnSelf(SlotType.AidKit);
			Run(0.1f);
			Assert.True(hero.Health > health);
			// The only kit given is consumed, so the slot is empty afterwards.
			Assert.True(hero.Inventory[SlotType.AidKit].IsEmpty);

			hero.GiveItem("FragGrenade");
			float nearHealth = near.Health, farHealth = far.Health;
			hero.UseItem(near.Position, SlotType.Grenade);
			// Grenade.Timer is the fuse, and the extra half second lets the blast land.
			Run(Grenade.Timer + 0.5f);
			Assert.True(near.Health < nearHealth || near.IsDead);
			Assert.Equal(farHealth, far.Health, 3);

			// On a slow server frame several fixed steps run before the grenade is destroyed: it explodes once.
			int blasts = 0;
			far.TakenDamageEvent += (killer, damage, shield, critical) => { if (killer == hero) blasts++; };
			// The hero's gun is off, so any damage credited to the hero can come from the grenade
			// alone.
			hero.Weapon.enabled = false;
			hero.GiveItem("FragGrenade");
			hero.UseItem(far.Position, SlotType.Grenade);
			// Frames of 0.1 s, three times the usual 1/30 s, reproduce the slow server frames
			// described above; a second blast would make the count 2.
			for (float t = 0; t < Grenade.Timer + 0.5f; t += 0.1f) Engine.Step(0.1f);
			Assert.Equal(1, blasts);
		}

		[Fact]
		public void AHeroBuysFromTheGeneratedShopWhatItCanAffordAndUse()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			Run(0.1f);
			// The hero is set as the World's only hero before the shops start, and its shop is
			// then looked up by its view ID.
			_World.Heroes = new[] { hero };
			_World.StartShops(BattleShopType.OneForAll);
			BattleShop shop = _World.Shops.GetBattleShop(hero.NetView.viewID);
			Assert.NotEmpty(shop.ShopItems);

			// Takes the first stocked item that CanByItem allows this hero to buy.
			ShopItem item = shop.ShopItems.First(i => !i.IsEmpty && BattleShop.CanByItem(i.ItemName, hero));
			int price = hero.GetItemPrice(item.ItemName);
			// Adds the difference, so the hero holds exactly the price: with 300 held, a price of
			// 450 adds 150, and a price of 200 adds −100.
			hero.AddMoney(price - hero.Money);
			int amount = item.Amount;
			_World.NetView.RPC("RPC_BuyItem", PhotonTargets.MasterClient, hero.NetView.viewID, item.ItemName);
			// Exactly the price was spent, which leaves 0.
			Assert.Equal(0f, hero.Money, 3);
			Assert.Equal(item.ItemName, hero.Inventory[DataBase.HeroItemConfigs[item.ItemName].SlotType].Item.Name);
			// The stock falls by one unless the item's config is unlimited.
			Assert.True(item.Config.Unlimited || item.Amount == amount - 1);

			// Without the money nothing is sold.
			ShopItem other = shop.ShopItems.First(i => !i.IsEmpty && i.ItemName != item.ItemName && BattleShop.CanByItem(i.ItemName, hero));
			_World.NetView.RPC("RPC_BuyItem", PhotonTargets.MasterClient, hero.NetView.viewID, other.ItemName);
			Assert.True(hero.Inventory[DataBase.HeroItemConfigs[other.ItemName].SlotType].IsEmpty);
		}

		[Fact]
		public void ABonusAppearsOnItsIntervalAndGivesItsBuffToTheHeroThatTouchesIt()
		{
			// Sets up a BonusManager with one spawn spot at x = 5 and a 1 s spawn delay; the hero
			// starts 5 units away from the spot.
			var manager = new GameObject("BonusManager");
			var spot = new GameObject("Spot");
			spot.transform.position = new Vector3(5f, 0f, 0f);
			var bonuses = manager.AddComponent<BonusManager>();
			bonuses.Positions = new[] { spot.transform };
			bonuses.SpawnDelay = 1f;
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);

			// Waits up to 3 s for the first bonus to exist.
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<Bonus>() != null, 3f));
			Bonus bonus = UnityEngine.Object.FindObjectOfType<Bonus>();
			string buff = bonus.Config.BuffID;
			hero.TM.position = spot.transform.position;
			// A destroyed Unity object compares equal to null, so bonus == null means the bonus
			// was picked up and removed.
			Assert.True(RunUntil(() => bonus == null, 2f));
			Assert.Contains(hero.Buffs.ActiveBuffs, b => b.BuffConfig.ID == buff);

			// The health bonus heals a hurt hero over its buff's time, beyond the hero's own regeneration.
			var hurt = Hero(HeroType.VDV, TeamType.Blue, -20f);
			Run(0.1f);
			// The hero halves its own health, so the healing has room.
			hurt.ChangeHealth(hurt, -hurt.Health / 2f);
			float regeneration = hurt.GetParameterValue(ParameterType.Regeneration);
			// SpawnBonus takes an index into DataBase.BonusConfigs.Bonuses, which is looked up
			// here by the HealthBonus ID.
			_World.SpawnBonus(hurt.Position, Array.FindIndex(DataBase.BonusConfigs.Bonuses, b => b.ID == "HealthBonus"));
			Assert.True(RunUntil(() => hurt.Buffs.ActiveBuffs.Any(b => b.BuffConfig.ID == "Healing"), 2f));
			float health = hurt.Health, taken = Time.time;
			Assert.True(RunUntil(() => hurt.Buffs.ActiveBuffs.Count == 0, 30f));
			// The gain must beat what regeneration alone gives over the same span, plus 1: with
			// regeneration 2 over 5 s, that allows up to 10, so more than 11 is required.
			Assert.True(hurt.Health - health > regeneration * (Time.time - taken) + 1f, "healed " + (hurt.Health - health));
		}

		[Fact]
		public void AnAuraGivesItsParametersToAlliesInItsRadiusUntilTheyLeave()
		{
			var medic = Hero(HeroType.VDV, TeamType.Blue, 0f);
			var ally = Hero(HeroType.Lara, TeamType.Blue, 10f);
			Run(0.1f);
			// The skill is added after the first frames, while the ally stands 10 units away,
			// outside the aura.
			medic.Skills.Add("Medic", 1);
			Run(0.1f);
			float regeneration = ally.GetParameterValue(ParameterType.Regeneration);
			// shown counts aura add events minus remove events, so 1 means the ally entered once
			// and 0 means it left once.
			int shown = 0;
			ally.AuraAddedEvent += aura => shown++;
			ally.AuraRemovedEvent += aura => shown--;

			// Moving to 2 units from the medic brings the ally into the aura.
			ally.TM.position = new Vector3(2f, 0f, 0f);
			Run(0.1f);
			Assert.True(ally.GetParameterValue(ParameterType.Regeneration) > regeneration);
			Assert.Equal(1, shown);

			ally.TM.position = new Vector3(10f, 0f, 0f);
			Run(0.1f);
			// Leaving the aura restores the ally's regeneration to its earlier value.
			Assert.Equal(regeneration, ally.GetParameterValue(ParameterType.Regeneration), 3);
			Assert.Equal(0, shown);
		}

		[Fact]
		public void AccuracyDecidesHitsAndCriticalsMultiplyTheDamage()
		{
			var shooter = Hero(HeroType.VDV, TeamType.Blue, -1f);
			var target = Hero(HeroType.VDV, TeamType.Red, 1f);
			Run(0.1f);
			// The target's gun is off, so it cannot kill the shooter during the test.
			target.Weapon.enabled = false;
			// One Key owns both modifiers below, and each is removed by that same key and its
			// type.
			var key = new Key();
			var hits = new List<KeyValuePair<float, bool>>();
			target.TakenDamageEvent += (killer, damage, shield, critical) => hits.Add(new KeyValuePair<float, bool>(damage, critical));

			// With −5 accuracy, the shooter must miss every shot for 3 s.
			shooter.GetParameter(ParameterType.WeaponAccuracy).Add(key, ParameterModifierType.AbsoluteStackable, -5f);
			Run(3f);
			Assert.Empty(hits);

			shooter.GetParameter(ParameterType.WeaponAccuracy).Remove(key, ParameterModifierType.AbsoluteStackable);
			// With +5 critical, the first hit must be critical and must exceed DamageMax of the
			// weapon's first damage entry.
			shooter.GetParameter(ParameterType.WeaponCritical).Add(key, ParameterModifierType.AbsoluteStackable, 5f);
			Assert.True(RunUntil(() => hits.Count > 0, 5f));
			WeaponConfig weapon = DataBase.WeaponConfigs.Get(DataBase.HeroConfigs.Get(HeroType.VDV).WeaponID);
			Assert.True(hits[0].Value);
			// Damage arrives negative, so it is negated before being compared with DamageMax.
			Assert.True(-hits[0].Key > weapon.Damage[0].DamageMax, "hit " + hits[0].Key);
		}

		[Fact]
		public void ABurstSpacesItsProjectilesAndEndsOnceWhenItsTargetDies()
		{
			// The heroes stand 40 apart, and +5 accuracy makes each projectile hit.
			var shooter = Hero(HeroType.VDV, TeamType.Blue, -20f);
			var target = Hero(HeroType.VDV, TeamType.Red, 20f);
			Run(0.1f);
			shooter.GetParameter(ParameterType.WeaponAccuracy).Add(new Key(), ParameterModifierType.AbsoluteStackable, 5f);
			// Each burst fires three projectiles, 0.5 s apart.
			shooter.Weapon.Config.ProjectileCount = 3;
			shooter.Weapon.Config.ProjectileTime = 0.5f;
			int hits = 0, ends = 0;
			target.TakenDamageEvent += (killer, damage, shield, critical) => hits++;
			shooter.Weapon.OnFireEnd += () => ends++;

			shooter.Weapon.Fire(target);
			Run(0.1f);
			// After 0.1 s only the first projectile has hit; the second must follow within 1 s.
			Assert.Equal(1, hits);
			Assert.True(RunUntil(() => hits == 2, 1f));

			// Killing the target mid-burst must raise OnFireEnd exactly once within the next
			// second.
			target.ChangeHealth(shooter, -target.Health - 1f);
			Run(1f);
			Assert.Equal(1, ends);
		}

		[Fact]
		public void ArmourReducesItsOwnDamageTypeAndShieldsAbsorbFirst()
		{
			var shooter = Hero(HeroType.VDV, TeamType.Blue, -20f);
			var target = Hero(HeroType.VDV, TeamType.Red, 20f);
			Run(0.1f);

			// No armour against Heavy: the whole hit. Physical armour takes a little off, yet never more
			// than 1 - MinDamageCoefAfterArmor of it.
			Assert.Equal(-10f, Hit(shooter, DamageArmorType.Heavy, 10f).CalculateDamage(target), 3);
			float physical = Hit(shooter, DamageArmorType.Physical, 10f).CalculateDamage(target);
			// The default physical armour takes between 0.01 and 1 off a hit of 10.
			Assert.InRange(physical, -9.99f, -9f);
			target.GetParameter(ParameterType.ArmorPhysical).Add(new Key(), ParameterModifierType.AbsoluteStackable, 100f);
			// With 100 extra physical armour, the reduction stops at MinDamageCoefAfterArmor: a
			// coefficient of 0.2 would give −2.
			Assert.Equal(-10f * DataBase.CommonConfig.MinDamageCoefAfterArmor, Hit(shooter, DamageArmorType.Physical, 10f).CalculateDamage(target), 3);

			// Raising ShieldMax to 20 fills the shield to 20 at once.
			target.GetParameter(ParameterType.ShieldMax).Update(20f);
			Assert.Equal(20f, target.Shield, 3);
			float health = target.Health;
			// A heavy hit of 15 is absorbed entirely by the shield, which falls from 20 to 5 while
			// health stays unchanged.
			target.ChangeHealth(Hit(shooter, DamageArmorType.Heavy, 15f));
			Assert.Equal(5f, target.Shield, 3);
			Assert.Equal(health, target.Health, 3);
			// A heavy hit of 25 uses up the shield's last 5, and the other 20 reaches health.
			target.ChangeHealth(Hit(shooter, DamageArmorType.Heavy, 25f));
			Assert.Equal(0f, target.Shield, 3);
			Assert.Equal(health - 20f, target.Health, 3);
		}

		/// <summary>
		/// Builds a damage of one armour type only: the amount goes, negated, into that type's
		/// entry, with multiplier 1.
		/// </summary>
		static Damage Hit(Entity owner, DamageArmorType type, float amount)
		{
			var damage = new Damage(owner) { Multiplier = 1f };
			damage.Damages[(int)type].Amount = -amount;
			return damage;
		}

		[Fact]
		public void ModifiersStackByTheirKindAndAClearDropsThemAll()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			Key a = new Key(), b = new Key(), c = new Key();
			// A Speed parameter with base 10, kept within [0, 100], is built directly, so only the
			// modifiers below act on it.
			var p = new ParameterModifier(hero, ParameterType.Speed, 10f, 0f, 100f);

			p.Add(a, ParameterModifierType.AbsoluteStackable, 2f);
			p.Add(b, ParameterModifierType.AbsoluteStackable, 3f);
			// Absolute stackable bonuses add up: 10 + 2 + 3 = 15.
			Assert.Equal(15f, p.Value, 3);
			p.Remove(a, ParameterModifierType.AbsoluteStackable);
			p.Remove(b, ParameterModifierType.AbsoluteStackable);

			// Of the nonstackable ones the biggest gain and the biggest loss count.
			p.Add(a, ParameterModifierType.AbsoluteNonstackable, 5f);
			p.Add(b, ParameterModifierType.AbsoluteNonstackable, 3f);
			p.Add(c, ParameterModifierType.AbsoluteNonstackable, -2f);
			// 10 + 5 (biggest gain) − 2 (biggest loss) = 13; the 3 does not count.
			Assert.Equal(13f, p.Value, 3);
			p.Remove(a, ParameterModifierType.AbsoluteNonstackable);
			p.Remove(b, ParameterModifierType.AbsoluteNonstackable);
			p.Remove(c, ParameterModifierType.AbsoluteNonstackable);
			Assert.Equal(10f, p.Value, 3);

			p.Add(a, ParameterModifierType.RelativeStackable, 1.2f);
			p.Add(b, ParameterModifierType.RelativeStackable, 1.3f);
			// Relative stackables add their parts above 1: 10 · (1 + 0.2 + 0.3) = 15, not 10 · 1.2
			// · 1.3 = 15.6.
			Assert.Equal(15f, p.Value, 3);
			p.Add(c, ParameterModifierType.AbsoluteStackable, 1000f);
			// 15 + 1000 is clamped to the maximum of 100.
			Assert.Equal(100f, p.Value, 3);

			// RequestClear drops every modifier at once, returning to the base 10 with none
			// counted; a modifier added afterwards applies as usual.
			p.RequestClear();
			Assert.Equal(10f, p.Value, 3);
			Assert.Equal(0, p.ModificatorCount);
			p.Add(a, ParameterModifierType.RelativeStackable, 1.5f);
			Assert.Equal(15f, p.Value, 3);
		}

		[Fact]
		public void APocketHoldsOnlyItsCapacity()
		{
			var hero = Hero(HeroType.VDV, TeamType.Blue, 0f);
			Run(0.1f);
			int capacity = (int)DataBase.HeroConfigs.Get(HeroType.VDV).AidKitPocketCount;
			for (int i = 0; i < capacity; i++) Assert.True(hero.Inventory.HasSpace("AidKitSmall"));
			for (int i = 0; i < capacity; i++) hero.GiveItem("AidKitSmall");
			Assert.Equal(capacity, hero.Inventory[SlotType.AidKit].Amount);
			// A full pocket refuses both kit sizes, and AddItem returns null without changing the
			// amount.
			Assert.False(hero.Inventory.HasSpace("AidKitSmall"));
			Assert.False(hero.Inventory.HasSpace("AidKitBig"));
			Assert.Null(hero.Inventory.AddItem("AidKitSmall"));
			Assert.Equal(capacity, hero.Inventory[SlotType.AidKit].Amount);

			// A wider pocket takes one more.
			hero.GetParameter(ParameterType.AidKitPocketCapacity).Add(new Key(), ParameterModifierType.AbsoluteStackable, 1f);
			Assert.NotNull(hero.Inventory.AddItem("AidKitSmall"));
		}

		[Fact]
		public void TheMapOverviewZoomsBackInWithNoHeroToFollow()
		{
			// No hero is followed here, so only ChangeZoom moves the zoom.
			var camera = Camera.main.GetComponent<GameCamera2DNew>();
			// The first call zooms out to ZoomMax and the second back to DefaultZoom, each
			// settling within half a second.
			camera.ChangeZoom();
			Run(0.5f);
			Assert.Equal(camera.ZoomMax, Camera.main.orthographicSize, 3);

			camera.ChangeZoom();
			Run(0.5f);
			Assert.Equal(camera.DefaultZoom, Camera.main.orthographicSize, 3);
		}

		[Fact]
		public void AUnitKilledWhileAnEffectPlaysOnItLeavesTheEffectToEndQuietly()
		{
			var mob = Mob("Soldier", TeamType.Blue, 0f);
			var enemy = Mob("Soldier", TeamType.Red, 20f);
			Run(0.1f);
			var exceptions = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); });

			// The effect starts on the mob, and the mob is killed at once while the effect plays;
			// 3 s of frames follow, and no exception may be logged during them.
			mob.AddEffect(EffectName.LevelUp, mob.transform, true);
			mob.ChangeHealth(enemy, -mob.Health - 1f);
			Assert.True(mob.IsDead);
			Run(3f);
			Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		}

		[Fact]
		public void AnEffectQueuePlaysEachEffectInTurnEvenAfterALongIdle()
		{
			var unit = new GameObject("Unit").transform;
			// EffectQueue's constructor is not public, so the queue is made by reflection, with
			// the unit's transform as its argument.
			var queue = (EffectQueue)Activator.CreateInstance(typeof(EffectQueue), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { unit }, null);
			// Counts the live Effect objects whose ParentTM is the unit.
			Func<int> playing = () => UnityEngine.Object.FindObjectsOfType<Effect>().Count(e => e.ParentTM == unit);
			// A 100 s update before anything is queued is the long idle, and the next effect must
			// still start at once.
			queue.Update(100f);

			queue.Add(EffectName.LevelUp);
			Assert.Equal(1, playing());
			// Explosion is queued with 0.5 and MetalHit with nothing; neither starts yet, while
			// LevelUp stays the only one playing.
			queue.Add(EffectName.Explosion, 0.5f);
			queue.Add(EffectName.MetalHit);
			Assert.Equal(1, playing());
			// Explosion starts at the 0.4 s update. MetalHit is still waiting at 0.8 s and has
			// started by 1.0 s, which fits a 0.5 s wait after Explosion.
			queue.Update(0.4f);
			Assert.Equal(2, playing());
			queue.Update(0.4f);
			Assert.Equal(2, playing());
			queue.Update(0.2f);
			Assert.Equal(3, playing());
		}

		[Fact]
		public void TheDayTimeFollowsTheGameTime()
		{
			// Update is given 15 directly, with no engine frames stepped.
			DayTimeSettings.Create();
			DayTimeSettings.Instance.Update(15f);
			Assert.Equal("18:00, Day", DayTimeSettings.Instance.GetTimeDescription());
			// The colour expected at this time is index 1 of a default DayTimeDesc's colours, and
			// both coefficients stay at 1.
			Assert.Equal(new DayTimeDesc().Colors[1], DayTimeSettings.Instance.Color);
			Assert.Equal(1f, DayTimeSettings.Instance.VisibilityCoef);
			Assert.Equal(1f, DayTimeSettings.Instance.AudiobilityCoef);
		}

		[Fact]
		public void AWallBehindTheNearOneIsSeenOnlyPastItsEnd()
		{
			// Clear empties any segments left from earlier use of the singleton.
			VisibilityAlgorithm.Create();
			VisibilityAlgorithm.Instance.Clear();
			VisibilityAlgorithm.Instance.AddSegment(new Vector3(1f, 0f, -1f), new Vector3(1f, 0f, 1f));
			VisibilityAlgorithm.Instance.AddSegment(new Vector3(5f, 0f, -2f), new Vector3(5f, 0f, 8f));
			// From the origin, the near wall at x = 1, z −1..1, shades the far wall at x = 5 for z
			// −5..5, where the rays through its ends arrive. Of the far wall, which runs z −2..8,
			// only z 5..8 is seen. The fan lists the viewer, then the near wall's ends, then that
			// piece.
			Vector3[] fan = VisibilityAlgorithm.Instance.Run(0f, 0f);
			Assert.Equal("(0.0, 0.0, 0.0) (1.0, 0.0, -1.0) (1.0, 0.0, 1.0) (5.0, 0.0, 5.0) (5.0, 0.0, 8.0)", string.Join(" ", fan.Select(v => v.ToString())));
		}

		[Fact]
		public void AWallAcrossTheSightBorderHidesWhatIsBehindIt()
		{
			VisibilityAlgorithm.Create();
			var viewer = new GameObject("Viewer");
			viewer.transform.position = new Vector3(-10f, 0f, 0f);
			var go = new GameObject("VisibilityZone");
			// The zone object is kept inactive until its components and parameters are set, so
			// they are in place when it becomes active.
			go.SetActive(false);
			go.transform.SetParent(viewer.transform, false);
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			var zone = go.AddComponent<VisibilityZone>();
			zone.Raycast = true;
			zone.ZoneParams = new ZoneParams { ZoneType = ZoneType.Circle, Radius = 3f };
			go.SetActive(true);
			var wall = new GameObject("Wall");
			// A 1 × 10 box centred at x = −7.7, z = 5 spans z 0..10. Its near face is at x = −8.2,
			// 1.8 from the viewer at x = −10 and inside the radius of 3.
			wall.transform.position = new Vector3(-7.7f, 0f, 5f);
			var box = wall.AddComponent<BoxCollider>();
			box.size = new Vector3(1f, 1f, 10f);
			wall.AddComponent<FogOfWarObject>();

			// The viewer sees 3 around; the wall's near face, x = -8.2, runs from z = 0 out across the border.
			zone.EnterZoneHandler(box);
			zone.Build();
			// Every vertex must either lie on the z < 0 side or stay short of the face at x <
			// −8.19, so the mesh reaches nothing beyond the wall.
			Assert.True(go.GetComponent<MeshFilter>().mesh.vertices.All(v => v.z < 0.01f || v.x < -8.19f), string.Join(" ", go.GetComponent<MeshFilter>().mesh.vertices));
		}

		/// <summary>
		/// The GUID comes from a static counter, so each Key differs from every other Key made in
		/// the process.
		/// </summary>
		class Key : IObject
		{
			static int _Next;
			readonly int _Guid = ++_Next;
			public int GUID { get { return _Guid; } }
		}
	}
}
