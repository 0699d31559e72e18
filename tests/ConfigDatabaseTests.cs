/*
 * Checks the config database: that every shipped config loads, that each validation rule reports
 * its own message for a broken value, and how formulas, shop rolls and mob difficulty compute
 * values. The broken-config tests load the full database first, then reload one config through
 * DataBase.Load and change a value. They then call Initialize, and ResolveReferences where the
 * rule concerns links to other configs; both calls fill a message passed by ref.
 */
using System;
using System.Linq;
using System.Reflection;
using Rpg.Behavior;
using Xunit;

namespace Game.Tests
{
	public class ConfigDatabaseTests : EngineTest
	{
		[Fact]
		public void InitLoadsEveryShippedConfig()
		{
			var errors = TestData.LoadDatabase();

			Assert.Empty(errors);
			// _Initialized is private and static, so it is read by reflection.
			Assert.True((bool)typeof(DataBase).GetField("_Initialized", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
			// Every public field holding an IDatabaseConfig must be set after loading.
			foreach (FieldInfo f in typeof(DataBase).GetFields().Where(f => typeof(IDatabaseConfig).IsAssignableFrom(f.FieldType)))
				Assert.NotNull(f.GetValue(null));
			foreach (HeroType hero in Config.AvailableHeroes)
				Assert.Equal(12, DataBase.HeroSkillsConfigs.Get(hero).GetSkills().Length);
		}

		[Theory]
		[InlineData("skill container", "BehaviorContainer = Nope not found")]
		[InlineData("container behavior", "behavior Nope not found")]
		[InlineData("bonus buff", "Buff Nope not found")]
		[InlineData("duplicate hero", "duplicated hero")]
		[InlineData("numeric behavior name", "cannot be a number")]
		[InlineData("weapon damage type", "duplicate damageType")]
		[InlineData("shop item", "Item [Nope] not found in DataBase.ItemConfigs")]
		[InlineData("stars per coin", "StarsForMCoin must be positive")]
		public void BrokenConfigIsReported(string broken, string expected)
		{
			// Loading the full database first lets ResolveReferences look up the other configs.
			Assert.Empty(TestData.LoadDatabase());
			string message = string.Empty;
			bool ok;
			switch (broken)
			{
				case "skill container":
					var skills = DataBase.Load<SkillConfigs>();
					// Initialize runs before the value is broken, so it is ResolveReferences that
					// meets the unknown name.
					skills.Initialize(ref message);
					skills.Skills[0].BehaviorContainer = "Nope";
					ok = skills.ResolveReferences(ref message);
					break;
				case "container behavior":
					var containers = DataBase.Load<BehaviorContainerConfigs>();
					containers.Initialize(ref message);
					containers.BehaviorContainers[0].Behaviors[0].ID = "Nope";
					ok = containers.ResolveReferences(ref message);
					break;
				case "bonus buff":
					var bonuses = DataBase.Load<BonusConfigs>();
					bonuses.Bonuses[0].BuffID = "Nope";
					// The && skips ResolveReferences when Initialize already fails, so message
					// holds the first failure.
					ok = bonuses.Initialize(ref message) && bonuses.ResolveReferences(ref message);
					break;
				case "duplicate hero":
					var heroes = DataBase.Load<HeroConfigs>();
					// Gives the second hero the first hero's type, so Initialize finds a
					// duplicate.
					heroes.Configs[1].HeroType = heroes.Configs[0].HeroType;
					ok = heroes.Initialize(ref message);
					break;
				case "numeric behavior name":
					var behaviors = DataBase.Load<BehaviorConfigs>();
					behaviors.Persistent[0].Name = "12";
					ok = behaviors.Initialize(ref message);
					break;
				case "weapon damage type":
					var weapons = DataBase.Load<WeaponConfigs>();
					// A weapon with two damage entries is needed, so the second entry can be given
					// the first entry's type.
					var weapon = weapons.Configs.First(w => w.Damage.Length > 1);
					weapon.Damage[1].DamageType = weapon.Damage[0].DamageType;
					ok = weapons.Initialize(ref message) && weapons.ResolveReferences(ref message);
					break;
				case "shop item":
					var shops = DataBase.Load<ShopBattleConfigs>();
					shops.PVP.Configs[0].Name = "Nope";
					ok = shops.Initialize(ref message) && shops.ResolveReferences(ref message);
					break;
				// The default branch covers "stars per coin", with StarsForMCoin set to zero.
				default:
					var common = DataBase.Load<CommonConfig>();
					common.StarsForMCoin = 0;
					ok = common.Initialize(ref message);
					break;
			}
			Assert.False(ok);
			Assert.Contains(expected, message);
		}

		[Fact]
		public void BehaviorWithoutContainersListLoads()
		{
			var behaviors = DataBase.Load<BehaviorConfigs>();
			// A null ContainersList is allowed: Initialize succeeds and adds nothing to message.
			behaviors.Persistent[0].ContainersList = null;
			string message = string.Empty;

			Assert.True(behaviors.Initialize(ref message));
			Assert.Equal(string.Empty, message);
		}

		[Theory]
		[InlineData("self", "Child = Parent")]
		[InlineData("no root", "have not roots")]
		[InlineData("unreachable", "unreachable skills")]
		[InlineData("unknown parent", "not found")]
		public void SkillTreeRules(string broken, string expected)
		{
			Assert.Empty(TestData.LoadDatabase());
			var trees = DataBase.Load<HeroSkillsConfigs>();
			HeroSkillsConfig tree = trees.Configs[0];
			// Takes the first three skills of the first tree; root is used only in the
			// unknown-parent case.
			string root = tree.Skills[0].SkillID, other = tree.Skills[1].SkillID, third = tree.Skills[2].SkillID;
			var deps = tree.SkillDependencies.ToList();
			switch (broken)
			{
				case "self":
					deps.Add(new SkillDependencyConfig { Parent = other, Child = other });
					break;
				case "no root":
					deps.Clear();
					// Links each skill to the next and the last back to the first, forming a ring
					// in which every skill has a parent, so none is a root.
					for (int i = 0; i < tree.Skills.Length; i++)
						deps.Add(new SkillDependencyConfig { Parent = tree.Skills[i].SkillID, Child = tree.Skills[(i + 1) % tree.Skills.Length].SkillID });
					break;
				case "unreachable":
					// other and third lose their incoming links and then point at each other,
					// forming a two-skill loop that no root reaches.
					deps.RemoveAll(d => d.Child == other || d.Child == third);
					deps.Add(new SkillDependencyConfig { Parent = other, Child = third });
					deps.Add(new SkillDependencyConfig { Parent = third, Child = other });
					break;
				default:
					deps.Add(new SkillDependencyConfig { Parent = "Nope", Child = root });
					break;
			}
			tree.SkillDependencies = deps.ToArray();
			string message = string.Empty;

			Assert.False(tree.Initialize(ref message));
			Assert.Contains(expected, message);
		}

		[Fact]
		public void FormulasGiveValuesByLevel()
		{
			// Linear {2, 5} at level 3: 2 · 3 + 5 = 11.
			Assert.Equal(11f, new FormulaConfig(FormulaType.Linear, new[] { 2f, 5f }).GetValue(3));
			// Quadratic {1, 2, 2} at level 3: 1 · 9 + 2 · 3 + 2 = 17.
			Assert.Equal(17f, new FormulaConfig(FormulaType.Quadratic, new[] { 1f, 2f, 2f }).GetValue(3));
			var table = new FormulaConfig { UseTable = true, Table = new[] { 1f, 4f, 9f } };
			// Tables count levels from 1, so level 2 reads 4, while level 7, past the end, reads
			// the last entry, 9.
			Assert.Equal(4f, table.GetValue(2));
			Assert.Equal(9f, table.GetValue(7));
			// CheckLevel holds for level 3, the table's last entry, and fails for level 4, one
			// past it.
			Assert.True(table.CheckLevel(3));
			Assert.False(table.CheckLevel(4));
			// A linear formula given a single coefficient fails Initialize.
			Assert.False(new FormulaConfig(FormulaType.Linear, new[] { 1f }).Initialize());

			Assert.Empty(TestData.LoadDatabase());
			HeroCommonConfig common = DataBase.HeroCommonConfig;
			// Level 1 needs no experience; level 3 needs the sum of the formula's values for
			// levels 1 and 2.
			Assert.Equal(0, common.GetExperienceForLevel(1));
			Assert.Equal((int)(common.ExperienceForLevel.GetValue(1) + common.ExperienceForLevel.GetValue(2)), common.GetExperienceForLevel(3));
		}

		[Fact]
		public void ShopRollsUpToTheMaximumAmount()
		{
			Assert.Empty(TestData.LoadDatabase());
			ShopBattleConfig shop = DataBase.ShopBattleConfigs.PVE;
			ShopItemConfig grenade = shop.Configs.First(c => c.Name == "FragGrenade");
			// Generates 200 shops and collects every distinct amount rolled for the grenade.
			var amounts = Enumerable.Range(0, 200)
				.SelectMany(i => shop.GenerateShop(20, 10))
				.Where(item => item.ItemName == grenade.Name)
				.Select(item => item.Amount).Distinct().ToList();

			// Both ends of the configured range must occur, and nothing above the maximum.
			Assert.Contains(grenade.AmountMax, amounts);
			Assert.Contains(grenade.AmountMin, amounts);
			Assert.DoesNotContain(grenade.AmountMax + 1, amounts);
			// A total used up just as a restriction's quota ends gives no more items than asked.
			Assert.Single(shop.GenerateShop(1, 10));
		}

		[Fact]
		public void MobWithDifficultyKeepsItsIdentity()
		{
			var mob = new MobConfig { ID = "Soldier", SoundDeath = SoundEffectName.None, Health = 100 };

			MobConfig hard = mob.CreateWithDifficulty(1.5f);

			Assert.Equal("Soldier", hard.ID);
			Assert.Equal(SoundEffectName.None, hard.SoundDeath);
			// The health scales, 100 · 1.5 = 150, while the ID and death sound come through
			// unchanged.
			Assert.Equal(150f, hard.Health);
		}
	}
}
