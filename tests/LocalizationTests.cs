/*
 * Checks that localization gives a text for everything the game looks up. For each tested UI
 * culture, Init picks Russian for ru-RU and be-BY and English for en-US and de-DE. Every string, a
 * random tip, every hero, skill, item, task goal and item type must then have a text. Two cases
 * run against a private copy of the shipped text tables. One checks that a trailing newline in the
 * tips gives no empty tip; the other checks that SaveAsText writes the tables back unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// EngineTest gives each case a reset engine and its own temporary data folder, which is
	/// deleted on dispose.
	/// </summary>
	public class LocalizationTests : EngineTest
	{
		[Theory]
		[InlineData("ru-RU", LanguageType.Ru)]
		[InlineData("be-BY", LanguageType.Ru)]
		[InlineData("en-US", LanguageType.En)]
		[InlineData("de-DE", LanguageType.En)]
		public void InitGivesEveryTextInTheSystemLanguage(string culture, LanguageType expected)
		{
			CultureInfo previous = CultureInfo.CurrentUICulture;
			// The UI culture is process-wide, so it is restored in finally to keep other cases
			// unaffected.
			CultureInfo.CurrentUICulture = new CultureInfo(culture);
			try
			{
				// The database must load with an empty result before localization, since the skill
				// and item loops below read its dictionaries.
				Assert.Empty(TestData.LoadDatabase());
				// Forgetting the loaded localization makes Init read the tables again for the
				// culture just set.
				TestData.ForgetLocalization();
				Localization.Init();

				Assert.Equal(expected, Localization.Instance.Language);
				foreach (StringName name in Enum.GetValues(typeof(StringName)))
					if (name != StringName.Count)
						Assert.False(string.IsNullOrEmpty(Localization.Get(name)) || Localization.Get(name) == "---", name.ToString());
				Assert.False(string.IsNullOrEmpty(Localization.GetRandomTip()));
				foreach (HeroType hero in Config.AvailableHeroes)
					Assert.Equal(hero, Localization.GetHero(hero).Hero);
				foreach (string skill in DataBase.SkillConfigs.Dictionary.Keys)
					Assert.False(string.IsNullOrEmpty(Localization.GetSkill(skill).Description), skill);
				foreach (string item in DataBase.ItemConfigs.Dictionary.Keys)
					Assert.NotNull(Localization.GetItem(item));
				foreach (MissionTaskGoal goal in Enum.GetValues(typeof(MissionTaskGoal)))
					Assert.Equal(goal, Localization.GetTaskGoal(goal).TaskGoal);
				for (ItemType type = 0; type < ItemType.Count; type++)
					Assert.False(string.IsNullOrEmpty(Localization.GetItem(type)), type.ToString());
				// The NameLength text must include its argument, here 12.
				Assert.Contains("12", Localization.Get(StringName.NameLength, 12));
			}
			finally
			{
				CultureInfo.CurrentUICulture = previous;
				TestData.ForgetLocalization();
			}
		}

		/// <summary>Runs the case with the working folder in the data folder, which holds a copy of the shipped
		/// tables (Assets/Resources/TXT), so that they are the ones the game reads and writes.</summary>
		void WithTablesCopy(Action<string> run)
		{
			string tables = Path.Combine(DataDir, "Assets", "Resources", "TXT");
			Directory.CreateDirectory(tables);
			// Every file of the shipped TXT folder is copied, so the game finds a complete set of
			// tables in the copy.
			foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Resources", "TXT")))
				File.Copy(file, Path.Combine(tables, Path.GetFileName(file)));
			string previous = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(DataDir);
			try
			{
				// Localization is forgotten before and after the case so that neither the shipped
				// tables nor the copy leak into another case.
				TestData.ForgetLocalization();
				run(tables);
			}
			finally
			{
				Directory.SetCurrentDirectory(previous);
				TestData.ForgetLocalization();
			}
		}

		[Fact]
		public void TipsEndingWithANewlineGiveOnlyTheirTips()
		{
			WithTablesCopy(tables =>
			{
				// The extra newline adds an empty last line to the tips table.
				File.AppendAllText(Path.Combine(tables, "Tips.txt"), "\n");
				Localization.Init();

				// Tips are drawn at random, so 50 draws make it likely that an empty tip would be
				// returned if one had been loaded.
				for (int i = 0; i < 50; i++)
					Assert.False(string.IsNullOrEmpty(Localization.GetRandomTip()));
			});
		}

		[Fact]
		public void SavingTheTextsAsTextKeepsTheTablesOfEveryLanguage()
		{
			WithTablesCopy(tables =>
			{
				string[] names = Directory.GetFiles(tables);
				// The file contents are read before Init, so the comparison below covers every
				// language's table, not only the current one.
				string[] texts = Array.ConvertAll(names, File.ReadAllText);
				Localization.Init();
				string authors = Localization.Get(StringName.Authors);

				Localization.Instance.SaveAsText();

				// Each table must be rewritten with exactly its previous text.
				Assert.Equal(texts, Array.ConvertAll(names, File.ReadAllText));
				// The current language's table is named after the language plus "_Strings.txt" and
				// holds the Authors text after the tab-separated key.
				Assert.Contains("Authors\t" + authors, File.ReadAllText(Path.Combine(tables, Localization.Instance.Language + "_Strings.txt")));
			});
		}
	}
}
