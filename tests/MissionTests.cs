/*
 * Plays the first VDV mission from the player's side. The constructor answers the nickname prompt,
 * moves from the default hero to VDV, presses PlayPve and the first mission button, and waits up
 * to five seconds for the World and its Quest. Tests then press OK on the briefing and advance
 * time in 1/30-second frames. They check the battle through World.Instance, the HUD paths in the
 * show dump and the profile. Private fields of Hero such as _AI, _Pose and _Autoattack are read by
 * reflection.
 */
using System.Linq;
using GamePlayer;
using Rpg.Behavior;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A PvE mission as the player reaches it: a first start, the main menu, Fight and the first mission,
	/// on the map scene the player builds.</summary>
	public class MissionTests : PlayerTest
	{
		/// <summary>
		/// The VDV pack's mission 0, the one whose button the constructor presses.
		/// </summary>
		MissionConfig _Mission;

		public MissionTests()
		{
			Boot();
			Assert.True(RunUntil(() => Localization.Instance != null && At<SpriteText>("MessageBoxGUI/Caption").Text == Localization.Get(StringName.ChooseNickname)));
			Run("type MessageBoxGUI/TextInput Player_1");
			Run("press MessageBoxGUI/OkButton");
			// The menu's Play button is waited for and given one more frame before the presses.
			Assert.True(RunUntil(() => At<UIButton>("GameAPI/MainMenuDlg/PlayPveBtn") != null));
			Engine.Step(1f / 30f);
			// NextHero moves from the default hero to VDV, whose mission pack is used below.
			Run("press GameAPI/MainMenuDlg/NextHero");
			Run("press GameAPI/MainMenuDlg/PlayPveBtn");
			Engine.Step(1f / 30f);
			// The button path has no index, which selects the first mission button.
			Run("press GameAPI/MapDlg/Page0/MissionButton(Clone)/Button");
			Assert.True(RunUntil(() => World.Instance != null && World.Instance.Quest != null, 5f));
			_Mission = DataBase.MissionPacks.Get(HeroType.VDV).Get(0);
		}

		/// <summary>
		/// World.Instance is read on every use because Replay creates a new World.
		/// </summary>
		static World W { get { return World.Instance; } }

		/// <summary>OK on the briefing: the battle runs.</summary>
		static void Fight()
		{
			Run("press BriefingGUI/GetRewardBtn");
			Engine.Step(1f / 30f);
			// On a first battle the tutorial may cover the screen; one Space closes it before the
			// test checks that the game runs.
			if (W.TutorialGUI.gameObject.activeSelf)
			{
				Run("key Space");
				Engine.Step(1f / 30f);
			}
			Assert.False(W.Pause);
		}

		static void Run(float seconds)
		{
			// Advances about seconds × 30 frames, for example 30 frames for one second. The float
			// sum can add a frame, so timed checks leave half-second margins.
			for (float t = 0; t < seconds; t += 1f / 30f) Engine.Step(1f / 30f);
		}

		static Turret BaseTurret(TeamType team)
		{
			// The first Basement of the team gives its turret, which the tests use as a damage
			// source or target.
			return Object.FindObjectsOfType<Basement>().First(b => b.Team == team).Turret;
		}

		[Fact]
		public void AMissionStartsWithItsHeroesTurretLevelsAndMobWaves()
		{
			Assert.Equal(Engine.LoadedLevel, _Mission.MapID);
			// One local hero plus the mission's allied and enemy heroes.
			Assert.Equal(1 + _Mission.Heroes.AllyHeroCount + _Mission.Heroes.EnemyHeroCount, W.Heroes.Length);
			Assert.Equal(HeroType.VDV, W.LocalHero.HeroType);
			Assert.Equal(TeamType.Blue, W.LocalHero.Team);
			Hero enemy = W.Heroes.Single(h => h.Team == TeamType.Red);
			Assert.Equal(_Mission.Heroes.EnemyHeroes[0], enemy.HeroType);
			Assert.Equal(Localization.Get(StringName.MissionName, 1), At<SpriteText>("BriefingGUI/Title").Text);
			Assert.True(W.Pause);

			foreach (Turret turret in Object.FindObjectsOfType<Turret>())
				Assert.Equal(System.Math.Max(1, turret.Team == TeamType.Blue ? _Mission.BlueTurretLevel : _Mission.RedTurretLevel), turret.Level);

			Fight();
			// Blue's first wave time is used for both teams: half a second before it there are no
			// mobs, and three seconds later both teams have some.
			float first = _Mission.Config.Get(TeamType.Blue).FirstWaveTime;
			Run(first - 0.5f);
			Assert.Empty(Object.FindObjectsOfType<Mob>());
			Run(3f);
			Mob[] mobs = Object.FindObjectsOfType<Mob>();
			Assert.Contains(mobs, m => m.Team == TeamType.Blue);
			Assert.Contains(mobs, m => m.Team == TeamType.Red);
			Assert.True(W.GameTime > first);
		}

		[Fact]
		public void ADeadHeroComesBackAtItsBaseAfterItsRespawnTime()
		{
			Fight();
			Hero hero = W.LocalHero;
			Vector3 start = hero.Position;
			// The hero is moved to the map centre before dying, so coming back near its start
			// proves it respawns at its base.
			hero.TM.position = new Vector3(0f, 0f, 0f);
			// A 10000-point hit from the red base turret kills the hero whatever its health.
			hero.ChangeHealth(BaseTurret(TeamType.Red), -10000f);
			Engine.Step(1f / 30f);
			Assert.True(hero.IsDead);
			Assert.False(hero.gameObject.activeSelf);
			Assert.Equal(1, hero.Stats.Deathes);

			// The respawn delay grows with the hero's level through the Respawn formula.
			float respawn = DataBase.HeroCommonConfig.Respawn.GetValue(hero.Level);
			Run(respawn - 0.5f);
			Assert.True(hero.IsDead);
			Run(1f);
			Assert.False(hero.IsDead);
			Assert.True(hero.gameObject.activeSelf);
			// Health is back to HealthMax, compared to 3 decimal places.
			Assert.Equal(hero.GetParameterValue(ParameterType.HealthMax), hero.Health, 3);
			Assert.True((hero.Position - start).magnitude < 0.5f);
		}

		[Fact]
		public void DestroyingTheEnemyBaseTurretWinsAddsTheStarsAndGoesBackToTheMap()
		{
			Fight();
			int stars = Profile.Instance.Stars;
			int saves;
			// Commands is read under a lock, as in the wait below.
			lock (_Server.Commands) saves = _Server.Commands.Count(c => c == Net.Core.RequestType.SAVE_PROFILE);
			bool ended = false;
			W.OnEndGame += () => ended = true;

			// Destroying the red base turret ends the battle within the next frame.
			BaseTurret(TeamType.Red).ChangeHealth(W.LocalHero, -10000f);
			Engine.Step(1f / 30f);
			Assert.True(ended);
			Assert.Equal(GameState.End, W.GameState);
			Assert.Equal(TeamType.Blue, W.WinTeam);
			Assert.Equal(1, W.LocalHero.Stats.KilledBases);
			Assert.True(W.Quest.Stars > 0);
			// The quest's stars are added to the profile as soon as the battle ends.
			Assert.Equal(stars + W.Quest.Stars, Profile.Instance.Stars);
			Assert.True(Profile.Instance.SelectedHeroData.GetMission(0).GetMedalsCount() > 0);
			Assert.True(RunUntil(() => { lock (_Server.Commands) return _Server.Commands.Count(c => c == Net.Core.RequestType.SAVE_PROFILE) > saves; }));
			Assert.Equal(BriefingState.Victory, W.BriefingGUI.BriefingState);
			Assert.Equal(Localization.Get(StringName.Victory), At<SpriteText>("BriefingGUI/Caption").Text);

			// Mobs and turrets stop with the battle.
			float time = W.GameTime;
			Run(1f);
			Assert.Equal(time, W.GameTime);

			Run("press BriefingGUI/GetRewardBtn");
			// GetReward leaves for the Lobby with the mission map open instead of the main menu.
			Assert.True(RunUntil(() => Engine.LoadedLevel == "Lobby" && GameAPI.Instance != null && At<MapDlg>("GameAPI/MapDlg") != null && At<MainMenuDlg>("GameAPI/MainMenuDlg") == null, 5f));
		}

		[Fact]
		public void ReplayRestartsTheMissionAndCapitulationEndsItAsADefeat()
		{
			Fight();
			Run(2f);
			// TasksBtn pauses the battle and shows the briefing with the task marks in place of
			// the HUD.
			Run("press HeroGUI/TasksBtn");
			Assert.True(W.Pause);
			Assert.False(W.HeroGUI.gameObject.activeSelf);
			Assert.Contains("BriefingGUI/Task0/MarkIcon: <frame 1>", Run("show"));
			float paused = W.GameTime;
			Run(1f);
			// Time does not advance while the briefing is paused.
			Assert.Equal(paused, W.GameTime);

			Run("press BriefingGUI/ReplayBtn");
			Engine.Step(1f / 30f);
			Assert.True(W.ConfirmGUI.gameObject.activeSelf);
			// The current World is kept so the wait below can tell when a new one replaces it.
			World old = W;
			Run("press ConfirmGUI/YesBtn");
			Assert.True(RunUntil(() => W != null && W != old && W.Quest != null, 5f));
			Assert.Equal(_Mission.MapID, Engine.LoadedLevel);
			// The replayed mission starts over, so its game time is below the time of the pause.
			Assert.True(W.GameTime < paused);

			Fight();
			int stars = Profile.Instance.Stars;
			Run("press HeroGUI/TasksBtn");
			Run("press BriefingGUI/CapitulateBtn");
			Engine.Step(1f / 30f);
			// This World is kept because W may change once the defeat leads back to the lobby.
			World world = W;
			Run("press ConfirmGUI/YesBtn");
			Assert.Equal(GameState.End, world.GameState);
			Assert.Equal(stars + world.Quest.Stars, Profile.Instance.Stars);
			// A capitulation gives the defeat's stars but no medal for mission 0.
			Assert.Equal(0, Profile.Instance.SelectedHeroData.GetMission(0).GetMedalsCount());
			Assert.True(RunUntil(() => Engine.LoadedLevel == "Lobby", 5f));
		}

		[Fact]
		public void AnAIHeroPushesRetreatsWhenHurtAndHealsAtItsBase()
		{
			Fight();
			Hero enemy = W.Heroes.Single(h => h.Team == TeamType.Red);
			// The AI is private to Hero and is read by reflection.
			var ai = (HeroAI)typeof(Hero).GetField("_AI", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(enemy);
			// Its skill points went into its tree, in tree order.
			Assert.True(enemy.Skills.AllSkills.Count > 0);

			Run(3f);
			Assert.Equal(HeroAI.AIState.Push, ai.State);
			// Pushing, the enemy has moved at least one unit along x, to the smaller-x side of its
			// base turret.
			Assert.True(enemy.Position.x < BaseTurret(TeamType.Red).Position.x - 1f);

			// Hurt away from its base: it goes back, buys an aid kit there and uses it, and pushes again.
			enemy.TM.position = new Vector3(0f, 0f, 8f);
			Run(0.5f);
			Assert.False(enemy.NearBase);
			// The money expected after the 1000 added below, to show that some was spent at the
			// base.
			float money = enemy.Money + 1000f;
			enemy.AddMoney(1000f);
			// An 80% health loss is enough to send the AI back to its base.
			enemy.ChangeHealth(W.LocalHero, -enemy.Health * 0.8f);
			float hurt = enemy.Health;
			Run(0.1f);
			Assert.Equal(HeroAI.AIState.MoveToBase, ai.State);
			// Within 30 seconds it must buy, heal and return to pushing.
			Assert.True(RunUntil(() => ai.State == HeroAI.AIState.Push, 30f));
			Assert.True(enemy.Money < money);
			Assert.True(enemy.Health > hurt);
		}

		[Fact]
		public void QuestTasksFollowTheHeroCountsAndTheResult()
		{
			Hero hero = W.LocalHero;
			MissionTaskConfig[] tasks = _Mission.Quest.Tasks;
			Assert.Equal(new[] { MissionTaskGoal.Win, MissionTaskGoal.KillMobs, MissionTaskGoal.DieLimit }, tasks.Select(t => t.Goal).ToArray());
			// A Quest is built directly on the hero, so its tasks are driven by setting Stats and
			// calling Update with a game time.
			var quest = new Quest(hero);

			// KillMobs completes only once the kill count reaches its Parameter; one less stays in
			// progress.
			hero.Stats.KilledMobs = tasks[1].Parameter - 1;
			quest.Update(10f);
			Assert.Equal(QuestTaskState.InProgress, quest.GetState(1));
			hero.Stats.KilledMobs = tasks[1].Parameter;
			quest.Update(11f);
			Assert.Equal(QuestTaskState.Completed, quest.GetState(1));

			// A limit fails once it is exceeded, and stays failed.
			hero.Stats.Deathes = tasks[2].Parameter + 1;
			// The death limit is exceeded by one.
			quest.Update(12f);
			Assert.Equal(QuestTaskState.Failed, quest.GetState(2));
			hero.Stats.Deathes = 0;
			quest.Update(13f);
			Assert.Equal(QuestTaskState.Failed, quest.GetState(2));

			// Victory completes Win; the stars are those of the completed tasks, and the tasks are kept.
			int stars = Profile.Instance.Stars;
			quest.EndGame(14f, true);
			Assert.Equal(QuestTaskState.Completed, quest.GetState(0));
			// Win and KillMobs are completed and DieLimit has failed, so only the first two tasks'
			// stars count.
			Assert.Equal(tasks[0].RewardStars + tasks[1].RewardStars, quest.Stars);
			Assert.Equal(stars + quest.Stars, Profile.Instance.Stars);
			MissionData data = Profile.Instance.SelectedHeroData.GetMission(0);
			// The mission data's indexer tells which tasks are stored as done: the first two, not
			// the third.
			Assert.True(data[0] && data[1] && !data[2]);

			// A task done before is not assigned again; a defeat fails the open ones and gives the loss stars.
			var again = new Quest(hero);
			// Win was done in the earlier quest, so a new quest does not assign it.
			Assert.Equal(QuestTaskState.NotAssigned, again.GetState(0));
			again.EndGame(20f, false);
			Assert.Equal(QuestTaskState.Failed, again.GetState(2));
			// A defeat gives the mission's DefaultLooseStars.
			Assert.Equal(_Mission.Quest.DefaultLooseStars, again.Stars);
		}

		[Fact]
		public void TappingTheMapMovesTheHeroAndTappingAnEnemyAttacksIt()
		{
			Fight();
			Hero hero = W.LocalHero;
			// "tap x z" taps the ground point (x, 0, z); here (0, 0, 3).
			Run("tap 0 3");
			Assert.Equal(ActionName.Move, hero.Action);
			Assert.True(RunUntil(() => (hero.Position - new Vector3(0f, 0f, 3f)).magnitude < 0.3f, 20f));

			Hero enemy = W.Heroes.Single(h => h.Team == TeamType.Red);
			enemy.TM.position = new Vector3(4f, 0f, 3f);
			// Half a second lets the moved enemy settle before it is tapped at the same point.
			Run(0.5f);
			Run("tap 4 3");
			Assert.Same(enemy, hero.Target);
			Assert.Contains("World/TargetEffect: ", Run("show"));
			float health = enemy.Health;
			Assert.True(RunUntil(() => enemy.Health < health || enemy.IsDead, 10f));
		}

		[Fact]
		public void TheHudButtonsSitTheHeroToggleAutoattackAndRunItsSkills()
		{
			Fight();
			Hero hero = W.LocalHero;
			Run("press HeroGUI/PoseBtn");
			// The pose is private, so each PoseBtn press is checked by reflection: Sit, then back
			// to Walk.
			Assert.Equal(PoseName.Sit, typeof(Hero).GetField("_Pose", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(hero));
			Run("press HeroGUI/PoseBtn");
			Assert.Equal(PoseName.Walk, typeof(Hero).GetField("_Pose", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(hero));
			bool autoattack = (bool)typeof(Hero).GetField("_Autoattack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(hero);
			Run("press HeroGUI/AutoattackBtn");
			Assert.NotEqual(autoattack, typeof(Hero).GetField("_Autoattack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(hero));

			// Before any skill is learned there is no skill button.
			Assert.DoesNotContain("HeroGUI/SkillBtn0", Run("show"));
			hero.Skills.Add("Adrenaline", 1);
			// One frame lets the HUD build SkillBtn0 for the new skill.
			Engine.Step(1f / 30f);
			var behavior = hero.Skills.GetSkill("Adrenaline").ActivatableBehavior;
			Run("press HeroGUI/SkillBtn0/Button");
			Assert.Equal(BehaviorState.Work, behavior.State);
			Run(0.5f);
			Assert.Contains("HeroGUI/SkillBtn0/Timer: ", Run("show"));
			// After working, the skill goes on cooldown within 30 seconds.
			Assert.True(RunUntil(() => behavior.State == BehaviorState.Cooldown, 30f));
		}

		[Fact]
		public void ADeadHeroBuysAnEarlyRespawnWithCoinsItHas()
		{
			Fight();
			Hero hero = W.LocalHero;
			Assert.DoesNotContain("HeroGUI/RespawnBtn", Run("show"));
			hero.ChangeHealth(BaseTurret(TeamType.Red), -10000f);
			Engine.Step(1f / 30f);
			// The coin price of an early respawn depends on the hero's level and is shown in
			// brackets on the button.
			int cost = (int)DataBase.HeroCommonConfig.MCoinsRespawnCost.GetValue(hero.Level);
			Assert.Contains("HeroGUI/RespawnBtn: [" + cost + "]", Run("show"));

			// One coin short, the press leaves the hero dead.
			Profile.Instance.MCoins = cost - 1;
			Run("press HeroGUI/RespawnBtn");
			Run(0.2f);
			Assert.True(hero.IsDead);

			Profile.Instance.MCoins = cost;
			Run("press HeroGUI/RespawnBtn");
			Run(0.2f);
			Assert.False(hero.IsDead);
			// The exact price is spent and the button goes away once the hero is back.
			Assert.Equal(0, Profile.Instance.MCoins);
			Assert.DoesNotContain("HeroGUI/RespawnBtn", Run("show"));
		}

		[Fact]
		public void TheItemButtonsUseAnAidKitAndThrowAGrenadeAtATappedPoint()
		{
			Fight();
			Hero hero = W.LocalHero;
			hero.GiveItem("AidKitSmall");
			hero.GiveItem("FragGrenade");
			Engine.Step(1f / 30f);
			Assert.Contains("HeroGUI/AidKit/Amount: 1", Run("show"));

			// Half the hero's health is removed so the aid kit has something to heal.
			hero.ChangeHealth(BaseTurret(TeamType.Red), -hero.Health / 2f);
			float health = hero.Health;
			Run("press HeroGUI/AidKit/Button");
			Run(0.1f);
			Assert.True(hero.Health > health);
			Assert.True(hero.Inventory[SlotType.AidKit].IsEmpty);
			Assert.DoesNotContain("HeroGUI/AidKit/Amount", Run("show"));

			Hero enemy = W.Heroes.Single(h => h.Team == TeamType.Red);
			// The enemy is put at (-6, 0, 0), the point tapped after the grenade button.
			enemy.TM.position = new Vector3(-6f, 0f, 0f);
			Run(0.2f);
			float enemyHealth = enemy.Health;
			Run("press HeroGUI/Grenade/Button");
			Run("tap -6 0");
			// Waiting Grenade.Timer plus half a second covers the fuse before the enemy's health
			// is checked.
			Run(Grenade.Timer + 0.5f);
			Assert.True(enemy.Health < enemyHealth || enemy.IsDead);
			Assert.True(hero.Inventory[SlotType.Grenade].IsEmpty);
		}

		[Fact]
		public void NearTheBaseTheShopSellsWhatTheHeroAffordsAndMayUse()
		{
			Fight();
			Hero hero = W.LocalHero;
			Assert.True(hero.NearBase);
			Run("press HeroGUI/ShopBtn");
			Assert.True(W.HeroGUI.ShopPanel.activeSelf);
			ShopItem[] items = W.Shops.GetBattleShop(hero.NetView.viewID).ShopItems;
			// The first shop row that is not empty, may be used by the hero and is affordable.
			int i = System.Array.FindIndex(items, it => !it.IsEmpty && BattleShop.CanByItem(it.ItemName, hero) && hero.GetItemPrice(it.ItemName) <= hero.Money);
			ShopItem item = items[i];
			Assert.Contains("HeroGUI/ShopPanel/Item" + i + "/PriceText: " + hero.GetItemPrice(item.ItemName), Run("show"));

			float money = hero.Money;
			Run("press HeroGUI/ShopPanel/Item" + i + "/Button");
			// Gold falls by the item's price, compared to 3 decimal places.
			Assert.Equal(money - hero.GetItemPrice(item.ItemName), hero.Money, 3);
			// The bought item is placed in the slot its config names.
			Assert.Equal(item.ItemName, hero.Inventory[DataBase.HeroItemConfigs[item.ItemName].SlotType].Item.Name);

			// Short of gold, nothing is sold.
			hero.SpendMoney(hero.Money);
			// Another usable item, which the hero now cannot afford.
			int j = System.Array.FindIndex(items, it => !it.IsEmpty && it.ItemName != item.ItemName && BattleShop.CanByItem(it.ItemName, hero));
			Run("press HeroGUI/ShopPanel/Item" + j + "/Button");
			Assert.True(hero.Inventory[DataBase.HeroItemConfigs[items[j].ItemName].SlotType].IsEmpty);

			// Away from the base the shop closes.
			hero.TM.position = new Vector3(0f, 0f, 0f);
			Run(0.5f);
			Assert.False(W.HeroGUI.ShopPanel.activeSelf);
			Assert.Contains("HeroGUI/ShopBtn: [] (disabled)", Run("show"));
		}

		[Fact]
		public void TheHudSellsNoLockedItemNorIntoAFullSlotAndSkipsASkillOnCooldown()
		{
			Fight();
			Hero hero = W.LocalHero;
			ShopItem[] items = W.Shops.GetBattleShop(hero.NetView.viewID).ShopItems;
			// A row whose item needs a higher level than the hero has.
			int locked = System.Array.FindIndex(items, it => !it.IsEmpty && DataBase.HeroItemConfigs[it.ItemName].RequiredLevel > hero.Level);
			int aidKit = System.Array.FindIndex(items, it => !it.IsEmpty && it.ItemName == "AidKitSmall");
			Run("press HeroGUI/ShopBtn");
			Assert.Contains("HeroGUI/ShopPanel/Item" + locked + "/RequiredLevelText: " + DataBase.HeroItemConfigs[items[locked].ItemName].RequiredLevel, Run("show"));
			float money = hero.Money;
			Run("press HeroGUI/ShopPanel/Item" + locked + "/Button");
			// The locked item is not sold, so gold is unchanged.
			Assert.Equal(money, hero.Money);

			// The row was drawn while the slot had room: the server refuses what no longer fits.
			while (hero.Inventory.HasSpace("AidKitSmall")) hero.GiveItem("AidKitSmall");
			// The slot is full, so the aid kit row's press must neither take gold nor change the
			// amount.
			int amount = hero.Inventory[SlotType.AidKit].Amount;
			Run("press HeroGUI/ShopPanel/Item" + aidKit + "/Button");
			Assert.Equal(money, hero.Money);
			Assert.Equal(amount, hero.Inventory[SlotType.AidKit].Amount);

			hero.Skills.Add("Adrenaline", 1);
			Engine.Step(1f / 30f);
			var behavior = hero.Skills.GetSkill("Adrenaline").ActivatableBehavior;
			Run("press HeroGUI/SkillBtn0/Button");
			Assert.True(RunUntil(() => behavior.State == BehaviorState.Cooldown, 30f));
			// A press during cooldown leaves the skill on cooldown.
			Run("press HeroGUI/SkillBtn0/Button");
			Run(0.1f);
			Assert.Equal(BehaviorState.Cooldown, behavior.State);
		}

		[Fact]
		public void HudWidgetsBearAnEmptiedRowARowWithoutAHeroAStaleCheckAndTheirOwnDestruction()
		{
			Fight();
			Hero hero = W.LocalHero;
			ShopItem[] items = W.Shops.GetBattleShop(hero.NetView.viewID).ShopItems;
			int locked = System.Array.FindIndex(items, it => !it.IsEmpty && DataBase.HeroItemConfigs[it.ItemName].RequiredLevel > hero.Level);

			// A row priced while it has no hero, where coins may not be spent; then a locked row emptied.
			Run("press HeroGUI/ShopBtn");
			UIBattleShopButton row = W.HeroGUI.ShopButtons[locked];
			row.Hero = null;
			Config.PVP = true;
			// PVP is set only while the row is priced without a hero, and reset at once so the
			// rest of the mission stays PvE.
			row.UpdatePrice((int)hero.Money);
			Config.PVP = false;
			row.Hero = hero;
			// Clearing ShopItem on a locked row must hide the lock and the required-level text.
			row.ShopItem = null;
			Assert.True(row.Lock.IsHidden());
			Assert.True(row.RequiredLevelText.IsHidden());

			// A box ticked on an earlier showing is no answer of a showing that hides it.
			bool? dontAsk = null;
			W.ConfirmGUI.Show(string.Empty, string.Empty, "Don't ask", false);
			Run("press ConfirmGUI/CheckBox");
			Run("press ConfirmGUI/NoBtn");
			// The handler is attached only after the first showing is dismissed with No, so it
			// sees only the second answer.
			W.ConfirmGUI.YesEvent += d => dontAsk = d;
			W.ConfirmGUI.Show(string.Empty, string.Empty, string.Empty, true);
			Run("press ConfirmGUI/YesBtn");
			Assert.False(dontAsk);

			// A destroyed item button no longer follows its slot.
			UIItemButton aidKit = W.HeroGUI.AidKit;
			Assert.True(aidKit.Amount.IsHidden());
			// One frame lets the destroy take effect before the slot changes.
			Object.Destroy(aidKit.gameObject);
			Engine.Step(1f / 30f);
			hero.GiveItem("AidKitSmall");
			// Giving an aid kit after the destroy leaves the destroyed button's amount hidden.
			Assert.True(aidKit.Amount.IsHidden());
		}

		[Fact]
		public void TheHudShowsGoldLevelExperienceAndTheBuffsOfTheHero()
		{
			Fight();
			Hero hero = W.LocalHero;
			Assert.Contains("HeroGUI/Gold: " + (int)hero.Money, Run("show"));
			// A new hero is at level 1.
			Assert.Contains("HeroGUI/Level: 1", Run("show"));
			hero.AddMoney(50f);
			Engine.Step(1f / 30f);
			Assert.Contains("HeroGUI/Gold: " + (int)hero.Money, Run("show"));

			int needed = DataBase.HeroCommonConfig.GetExperienceForLevel(2);
			hero.Experience = needed / 2;
			Engine.Step(1f / 30f);
			// The text shows experience above level 1's threshold: if level 2 needs 100 and level
			// 1 needs 0, a hero at 50 shows "50 / ".
			Assert.Contains("HeroGUI/ExperienceText: " + (needed / 2 - DataBase.HeroCommonConfig.GetExperienceForLevel(1)) + " / ", Run("show"));

			hero.Buffs.Server_AddBuff("Haste", hero);
			Engine.Step(1f / 30f);
			// The Haste buff gives one icon, which goes when the buff ends within 30 seconds.
			Assert.Single(W.HeroGUI.Buffs.GetComponentsInChildren<UIBuffItem>());
			Assert.True(RunUntil(() => W.HeroGUI.Buffs.GetComponentsInChildren<UIBuffItem>().Length == 0, 30f));
		}

		[Fact]
		public void TheCameraFollowsTheLocalHeroOrStaysWhereItIsInFreeMode()
		{
			Fight();
			Hero hero = W.LocalHero;
			Transform camera = Camera.main.transform;
			Run("tap 0 3");
			Assert.True(RunUntil(() => (hero.Position - new Vector3(0f, 0f, 3f)).magnitude < 0.3f, 20f));
			Run(1f);
			// In the default mode the camera follows the hero to within one unit on x.
			Assert.True(Mathf.Abs(camera.position.x - hero.Position.x) < 1f, "camera at " + camera.position);

			// Mode 1 leaves the camera in place: its x and z must not change while the hero walks.
			Config.CameraMode = 1;
			Vector3 at = camera.position;
			Run("tap -6 -3");
			Assert.True(RunUntil(() => (hero.Position - new Vector3(-6f, 0f, -3f)).magnitude < 0.3f, 20f));
			Assert.Equal(at.x, camera.position.x, 1);
			Assert.Equal(at.z, camera.position.z, 1);
			// The default mode is restored before the zoom check.
			Config.CameraMode = 0;

			// The zoom button toggles the overview of the whole map.
			float size = Camera.main.orthographicSize;
			Run("press HeroGUI/ZoomBtn");
			Run(2f);
			Assert.True(Camera.main.orthographicSize > size);
			Run("press HeroGUI/ZoomBtn");
			Run(2f);
			// A second press returns to the earlier size, compared to 2 decimal places.
			Assert.Equal(size, Camera.main.orthographicSize, 2);
		}
	}
}
