/*
 * Drives the Lobby scene through typed command lines, as a player's input would. LobbyTest boots
 * the engine, answers the first-start nickname prompt with Player_1 and waits for the main menu,
 * so every case starts on the menu. Its helpers read labels and button states by scene path. Press
 * sends a press command, fails if the reply contains "no ", and then advances one 1/30-second
 * frame so the control's effects are visible to the next assertion. Each LobbyTests case walks one
 * menu feature and checks the profile, PlayerPrefs and shown texts against the configuration
 * tables.
 */
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Lobby scene as the player builds it, reached by a first start and driven by typed lines.</summary>
	public abstract class LobbyTest : PlayerTest
	{
		/// <summary>
		/// Path prefix of the main menu dialog; tests append child paths such as "HeroName" or
		/// "LeftPanel/UpBtn" to it.
		/// </summary>
		protected const string Menu = "GameAPI/MainMenuDlg/";

		protected LobbyTest()
		{
			// After Boot the constructor waits for the nickname prompt, types the name, confirms
			// and waits for the main menu. Each RunUntil result is asserted, so a screen that
			// never appears fails here rather than in the test body.
			Boot();
			// The Localization.Instance check comes first so that the && stops before
			// Localization.Get is called while localization is still unloaded.
			Assert.True(RunUntil(() => Localization.Instance != null && At<SpriteText>("MessageBoxGUI/Caption").Text == Localization.Get(StringName.ChooseNickname)));
			// Player_1 is the name the ratings and chat tests later expect to see for the local
			// player.
			Run("type MessageBoxGUI/TextInput Player_1");
			Run("press MessageBoxGUI/OkButton");
			Assert.True(RunUntil(() => Shown(DialogName.MainMenu)));
		}

		/// <summary>
		/// True only if all of these hold: the Lobby level is loaded, GameAPI exists, an object is
		/// found at "GameAPI/" + the enum name + "Dlg" (DialogName.Bank gives GameAPI/BankDlg), and
		/// GameAPI's private _Dialogs field has been set, read by reflection. The &amp;&amp; chain
		/// stops at the first false check, so the lookup and the reflection only run once
		/// GameAPI.Instance is non-null.
		/// </summary>
		protected static bool Shown(DialogName dialog)
		{
			// The dialogs are known once GameAPI has started.
			return Engine.LoadedLevel == "Lobby" && GameAPI.Instance != null && At<Dialog>("GameAPI/" + dialog + "Dlg") != null
				&& typeof(GameAPI).GetField("_Dialogs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameAPI.Instance) != null;
		}

		protected static string Text(string path)
		{
			// At can return null, as the checks in Shown show, so a missing label ends the test
			// with an exception here instead of a failed assertion.
			return At<SpriteText>(path).Text;
		}

		protected static bool Enabled(string path)
		{
			// Reads the UIButton's enabled flag, which is how the menu marks locked actions such
			// as Play for a locked hero.
			return At<UIButton>(path).controlIsEnabled;
		}

		/// <summary>Closes the three tooltips of a first visit.</summary>
		protected static void SkipTutorial()
		{
			// Each Space press is followed by one frame so the next tooltip can replace the closed
			// one before the next key.
			for (int i = 0; i < 3; i++)
			{
				Run("key Space");
				Engine.Step(1f / 30f);
			}
		}

		protected static void Press(string path)
		{
			// A reply containing "no " counts as a failed press, so a wrong path is reported at
			// the press and not at a later assertion.
			Assert.DoesNotContain("no ", Run("press " + path));
			// The frame after the press lets dialogs open or close before the caller inspects
			// them.
			Engine.Step(1f / 30f);
		}
	}

	public class LobbyTests : LobbyTest
	{
		[Fact]
		public void TheHeroBrowserShowsEachHeroAndKeepsTheChoice()
		{
			// Every case except the tutorial test starts by closing the first-visit tooltips,
			// which would otherwise cover the menu.
			SkipTutorial();
			Assert.Equal(HeroType.Lara, Profile.Instance.SelectedHero);
			Assert.Equal(Localization.GetHero(HeroType.Lara).Name, Text(Menu + "HeroName"));
			// The health value is kept to prove that the parameter panel is redrawn for the next
			// hero.
			string health = Text(Menu + "Parameters/HealthMax/Value");
			// Lara starts locked: she cannot play.
			Assert.False(Enabled(Menu + "PlayPveBtn"));
			// Lara is the hero selected on a new profile and PrevHero is disabled for her, so the
			// browser only moves forward from here.
			Assert.False(Enabled(Menu + "PrevHero"));

			Press(Menu + "NextHero");
			Assert.Equal(HeroType.VDV, Profile.Instance.SelectedHero);
			Assert.Equal(Localization.GetHero(HeroType.VDV).Name, Text(Menu + "HeroName"));
			Assert.Equal(Localization.GetHero(HeroType.VDV).Description, Text(Menu + "HeroDescription"));
			// VDV, the hero after Lara, is playable, so Play becomes enabled as soon as it is
			// selected.
			Assert.True(Enabled(Menu + "PlayPveBtn"));
			Assert.NotEqual(health, Text(Menu + "Parameters/HealthMax/Value"));
			HeroSkillsConfig tree = DataBase.HeroSkillsConfigs.Get(HeroType.VDV);
			string first = tree.GetSkills()[0];
			// The first skill button shows the default level over the maximum; a default of 1 and
			// a MaxLevel of 5 would read "1/5".
			Assert.Equal(tree.GetDefaultSkillValue(first) + "/" + tree.GetHeroSkillConfig(first).MaxLevel, Text(Menu + "LeftPanel/SkillsPanel/SkillBtn1/LevelText"));
			// The choice is stored in PlayerPrefs as the enum's integer under SelectedHero, so it
			// survives the menu.
			Assert.Equal(HeroType.VDV, (HeroType)PlayerPrefs.GetInt("SelectedHero"));
		}

		[Fact]
		public void SkillsAreLearnedWithStarsCoinsCoverTheShortfallAndAResetRefunds()
		{
			SkipTutorial();
			Press(Menu + "NextHero");
			// Selects the second skill of VDV's tree; the data looked up below uses index 1 of the
			// same list.
			Press(Menu + "LeftPanel/SkillsPanel/SkillBtn2/Button");
			HeroData hero = Profile.Instance.SelectedHeroData;
			SkillData skill = hero.Skills.Get(DataBase.HeroSkillsConfigs.Get(HeroType.VDV).GetSkills()[1]);
			// cost.GetValue(n) is used as the star price of reaching level n, so the next upgrade
			// from level L costs GetValue(L + 1).
			FormulaConfig cost = DataBase.HeroSkillsConfigs.Get(HeroType.VDV).GetHeroSkillConfig(skill.Skill).UpgradeCost;
			int stars = Profile.Instance.Stars;
			int level = skill.Level;

			Press(Menu + "LeftPanel/UpBtn");
			Assert.Equal(level + 1, skill.Level);
			// Stars drop by the price of the one level gained.
			Assert.Equal(stars - (int)cost.GetValue(level + 1), Profile.Instance.Stars);
			// This skill is expected to show a maximum of 5 levels.
			Assert.Equal((level + 1) + "/" + 5, Text(Menu + "LeftPanel/SkillsPanel/SkillBtn2/LevelText"));

			// Short of stars: the exchange offers coins for the missing ones, a coin for each StarsForMCoin stars.
			Profile.Instance.Stars = 0;
			int price = (int)cost.GetValue(skill.Level + 1);
			// With Stars at 0 the whole price is missing. For a price of 25 and 10 stars per coin,
			// 25 / 10f = 2.5 rounds up to 3 coins, so a partial coin is charged in full.
			int coins = Mathf.CeilToInt(price / (float)DataBase.CommonConfig.StarsForMCoin);
			int mcoins = Profile.Instance.MCoins;
			Press(Menu + "LeftPanel/UpBtn");
			Assert.True(Shown(DialogName.Exchange));
			Assert.Equal(price.ToString(), Text("GameAPI/ExchangeDlg/StarCost"));
			Assert.Equal(coins.ToString(), Text("GameAPI/ExchangeDlg/MCoinCost"));
			Press("GameAPI/ExchangeDlg/OkButton");
			Assert.Equal(level + 2, skill.Level);
			Assert.Equal(mcoins - coins, Profile.Instance.MCoins);
			// The exchange pays the whole upgrade in coins, so no stars are left over or added.
			Assert.Equal(0, Profile.Instance.Stars);

			// Short of coins too: the bank opens instead.
			Profile.Instance.MCoins = 0;
			Press(Menu + "LeftPanel/UpBtn");
			// With no coins, OK on the exchange opens the bank, and the skill stays at level + 2.
			Press("GameAPI/ExchangeDlg/OkButton");
			Assert.True(Shown(DialogName.Bank));
			Assert.Equal(level + 2, skill.Level);
			Press("GameAPI/BankDlg/CloseBtn");

			// A reset gives back every star spent above the default levels.
			Press(Menu + "LeftPanel/ResetBtn");
			Assert.Equal(level, skill.Level);
			// Stars were 0 before the reset, so they now equal the refund: GetSumm(level + 2) -
			// GetSumm(level), the cost of both upgrades, including the one paid in coins, returned
			// as stars.
			Assert.Equal((int)(cost.GetSumm(level + 2) - cost.GetSumm(level)), Profile.Instance.Stars);
		}

		[Fact]
		public void AHeroIsUnlockedForCoinsOrByRating()
		{
			SkipTutorial();
			HeroPriceConfig price = DataBase.HeroCommonConfig.HeroUnlockPrice.First(p => p.HeroType == HeroType.Lara);
			// The hero's row in the scroll list shows its coin price from HeroUnlockPrice.
			Assert.Equal(price.McoinPrice.ToString(), Text(Menu + "HeroScrollList/Lara/unlockPrice"));

			// One coin short: the unlock opens the bank instead and the hero stays locked.
			Profile.Instance.MCoins = price.McoinPrice - 1;
			Press(Menu + "HeroScrollList/Lara/unlockButton");
			Assert.True(Shown(DialogName.Bank));
			Assert.True(Profile.Instance.GetHero(HeroType.Lara).Locked);
			Press("GameAPI/BankDlg/CloseBtn");

			Profile.Instance.MCoins = price.McoinPrice;
			Press(Menu + "HeroScrollList/Lara/unlockButton");
			Assert.False(Profile.Instance.GetHero(HeroType.Lara).Locked);
			// The exact price unlocks Lara and leaves no coins.
			Assert.Equal(0, Profile.Instance.MCoins);
			// Lara is still the selected hero, so her unlock enables Play at once.
			Assert.True(Enabled(Menu + "PlayPveBtn"));

			// A rating of the hero's price unlocks it the next time the menu shows.
			HeroPriceConfig sniper = DataBase.HeroCommonConfig.HeroUnlockPrice.First(p => p.HeroType == HeroType.Sniper);
			PlayerPrefs.SetInt("PlayerRating", sniper.RatingPrice);
			// Opening and closing the bank only serves to show the main menu again, where the
			// rating is checked.
			Press(Menu + "CoinsBtn");
			Press("GameAPI/BankDlg/CloseBtn");
			Assert.False(Profile.Instance.GetHero(HeroType.Sniper).Locked);
		}

		[Fact]
		public void TheMissionMapOpensAMissionOnceThePreviousOneHasAMedal()
		{
			// Holds the level name seen by the scene callback registered below, which shows which
			// map the mission button asked to load.
			string asked = null;
			SkipTutorial();
			Press(Menu + "NextHero");
			MissionPackConfig pack = DataBase.MissionPacks.Get(HeroType.VDV);
			// Each mission MapID is registered as a scene whose callback records
			// Engine.LoadedLevel, so the test sees which map was requested.
			foreach (MissionConfig m in pack.Configs) Engine.RegisterScene(m.MapID, () => asked = Engine.LoadedLevel);

			Press(Menu + "PlayPveBtn");
			Assert.True(Shown(DialogName.Map));
			// Sorting by Index makes buttons[i] mission i, whatever order FindObjectsOfType
			// returns.
			UIMissionButton[] buttons = Object.FindObjectsOfType<UIMissionButton>().OrderBy(b => b.Index).ToArray();
			Assert.Equal(pack.Configs.Length, buttons.Length);
			Assert.True(buttons[0].Button.controlIsEnabled);
			Assert.False(buttons[1].Button.controlIsEnabled);

			// Data = 1 sets only the first task bit of mission 0, which is enough for one medal.
			Profile.Instance.SelectedHeroData.GetMission(0).CompletedTasks = new BitArray8 { Data = 1 };
			// Closing and reopening the map redraws the buttons with the new mission data.
			Press("GameAPI/MapDlg/CloseBtn");
			Press(Menu + "PlayPveBtn");
			Assert.True(buttons[1].Button.controlIsEnabled);

			// The [1] suffix selects the second of the same-named mission buttons, which is
			// mission 1.
			Press("GameAPI/MapDlg/Page0/MissionButton(Clone)[1]/Button");
			Assert.False(Config.PVP);
			Assert.Equal(1, Profile.Instance.CurrentMission);
			Assert.True(PhotonNetwork.offlineMode);
			// PvE starts in Photon offline mode, with the local player's Slot property set to 0.
			Assert.Equal((byte)0, PhotonNetwork.player.customProperties[PlayerProperties.Slot]);
			Assert.Equal(pack.Configs[1].MapID, asked);
		}

		[Fact]
		public void ABankPurchaseBlocksInputUntilThePaymentClosesAndAddsNothingUnpaid()
		{
			SkipTutorial();
			int coins = Profile.Instance.MCoins;
			Press(Menu + "CoinsBtn");
			Assert.True(Shown(DialogName.Bank));
			string output = Run("show");
			// The show dump lists one "path: text" line per element. Counting MCoinButton rows
			// that have a Price child must give one row per in-app config.
			Assert.Equal(DataBase.InAppConfigs.Configs.Length, output.Split('\n').Count(l => l.StartsWith("GameAPI/BankDlg/MCoinsPage/MCoinButton(Clone)") && l.Contains("/Price: ")));

			bool blocked = false;
			// The handler records blockInput at the moment the payment closes, so the two asserts
			// below show input was blocked during the payment and released afterwards.
			Billing.BillingManager.Instance.OnPaymentClosed += id => blocked = UIManager.instance.blockInput;
			Press("GameAPI/BankDlg/MCoinsPage/MCoinButton(Clone)/Button");
			Assert.True(blocked);
			Assert.False(UIManager.instance.blockInput);
			// The payment never completes here, so the coin count is unchanged.
			Assert.Equal(coins, Profile.Instance.MCoins);
		}

		[Fact]
		public void OptionsAreKeptAndTheChosenRegionIsSavedOnClose()
		{
			SkipTutorial();
			Press(Menu + "OptionsBtn");
			Assert.True(Shown(DialogName.Options));
			// The button label is kept to check that it changes along with the setting.
			string music = At<UIButton>("GameAPI/OptionsDlg/MusicBtn").Text;
			Press("GameAPI/OptionsDlg/MusicBtn");
			Assert.False(Config.MusicOn);
			Assert.NotEqual(music, At<UIButton>("GameAPI/OptionsDlg/MusicBtn").Text);
			Press("GameAPI/OptionsDlg/SoundBtn");
			Assert.False(Config.SoundsOn);
			Press("GameAPI/OptionsDlg/CamBtn");
			// One press of CamBtn switches the camera mode from 0 to 1.
			Assert.Equal(1, Config.CameraMode);

			// One radio line per server in the config.
			string[] regions = Run("show").Split('\n').Where(l => l.StartsWith("GameAPI/OptionsDlg/RadioButtonsPanel/")).ToArray();
			Assert.Equal(Config.Data.Servers.Length, regions.Length);
			// IndexOf(':') + 2 skips the colon and the space after the path, so the check reads
			// the radio's own text, which starts with "(o)" for the first region.
			Assert.StartsWith("(o)", regions[0].Substring(regions[0].IndexOf(':') + 2));
			UIRadioBtn second = At<Transform>("GameAPI/OptionsDlg/RadioButtonsPanel").GetComponentsInChildren<UIRadioBtn>()[1];
			// The second radio button is selected by setting its Value directly, without a press.
			second.Value = true;
			Press("GameAPI/OptionsDlg/ContinueBtn");
			// The chosen region is saved as its index when the dialog closes with Continue.
			Assert.Equal(1, Config.ServerIndex);
			Assert.True(Shown(DialogName.MainMenu));

			Press(Menu + "OptionsBtn");
			Press("GameAPI/OptionsDlg/SupportBtn");
			// The support button composes exactly one mail, recorded in EtceteraAndroid.Mails.
			Assert.Single(EtceteraAndroid.Mails);
		}

		[Fact]
		public void TheAuthorsShowTheCreditsAndTheHiddenPairResetsTheProfile()
		{
			SkipTutorial();
			// A count that differs from the default, so the reset below can be seen.
			Profile.Instance.MCoins = 999;
			Press(Menu + "OptionsBtn");
			Press("GameAPI/OptionsDlg/AutorsBtn");
			Assert.True(Shown(DialogName.Authors));
			Assert.Equal(Localization.Get(StringName.AuthorsText), Text("GameAPI/AuthorsDlg/Text"));

			Press("GameAPI/AuthorsDlg/Cheat2");
			// Cheat2 alone does nothing; only Cheat1 followed by Cheat2 resets the profile,
			// bringing the coins back to DefaultMCoins.
			Assert.Equal(999, Profile.Instance.MCoins);
			Press("GameAPI/AuthorsDlg/Cheat1");
			Press("GameAPI/AuthorsDlg/Cheat2");
			Assert.Equal(DataBase.CommonConfig.DefaultMCoins, Profile.Instance.MCoins);
			Press("GameAPI/AuthorsDlg/CloseBtn");
			Assert.True(Shown(DialogName.MainMenu));
		}

		[Fact]
		public void TheRatingsListTheLeaderboardOrTheError()
		{
			SkipTutorial();
			Press(Menu + "RatingsBtn");
			// The ratings request blocks input until it finishes, so waiting for the flag to clear
			// waits for the reply.
			Assert.True(RunUntil(() => !UIManager.instance.blockInput));
			Assert.Equal("Player_1", Text("GameAPI/RaitingDlg/CurrentPlayer/Name"));
			Assert.Contains("GameAPI/RaitingDlg/ScrollList/RatingPanel(Clone)/Name: Player_1", Run("show"));
			Press("GameAPI/RaitingDlg/CloseBtn");

			// Disposing the test server makes the next ratings request fail, so the dialog must
			// show the no-connection caption and an empty player name.
			_Server.Dispose();
			Press(Menu + "RatingsBtn");
			Assert.True(RunUntil(() => !UIManager.instance.blockInput));
			Assert.Equal(Localization.Get(StringName.NoServerConnection), Text("GameAPI/RaitingDlg/ErrorCaption"));
			Assert.Equal(string.Empty, Text("GameAPI/RaitingDlg/CurrentPlayer/Name"));
		}

		[Fact]
		public void TheNewsShowOnePanelPerItemAndAPanelOpensItsLink()
		{
			SkipTutorial();
			Press(Menu + "PageBtns/NewsBtn");
			// One title line per news item, counted from the show dump.
			string[] titles = Run("show").Split('\n').Where(l => l.StartsWith(Menu + "NewsPage/NewsScrollList/NewsPanel(Clone)") && l.Contains("/Title: ")).ToArray();
			Assert.Equal(Config.News.Get().Count, titles.Length);

			string opened = null;
			// The log callback keeps the text after the 9-character "OpenURL: " prefix, which is
			// the link the button opened.
			Application.RegisterLogCallback((text, stack, type) => { if (text.StartsWith("OpenURL: ")) opened = text.Substring(9); });
			Press(Menu + "NewsPage/NewsScrollList/NewsPanel(Clone)[1]/Button");
			// The second panel is expected to be the first news item that has a button.
			Assert.Equal(Config.News.Get().First(n => n.HasButton).ButtonLink, opened);
		}

		[Fact]
		public void AChatMessageIsSentAndShownInTheChatList()
		{
			SkipTutorial();
			Press(Menu + "PageBtns/ChatBtn");
			// Messages are only typed after the chat no longer asks to connect.
			Assert.True(RunUntil(() => !PhotonChat.Instance.RequireConnect));
			// The spaces around the typed message are kept in the command; the list is then
			// searched for the message with a single space after its label.
			Run("type " + Menu + "ChatPage/ChatInput  Hello all ");
			Assert.True(RunUntil(() => Run("show").Contains(Menu + "ChatPage/ChatScrollList/ChatPanel(Clone)/Message: Hello all")));
			// The input field is emptied once the message is sent.
			Assert.Equal(string.Empty, At<UITextField>(Menu + "ChatPage/ChatInput").Text);
			Assert.Contains(Menu + "ChatPage/ChatScrollList/ChatPanel(Clone)/UserName: Player_1", Run("show"));
		}

		[Fact]
		public void TheLobbyTutorialShowsItsTipsOnTheFirstVisitOnly()
		{
			// There is no SkipTutorial here, so the first tip is still showing.
			var tutorial = Object.FindObjectOfType<TutorialGUI>();
			Assert.Equal(Localization.Get(StringName.LobbyTutorial1), tutorial.Message.Text);
			Run("key Space");
			Engine.Step(1f / 30f);
			Assert.Equal(Localization.Get(StringName.LobbyTutorial2), tutorial.Message.Text);
			// SkipTutorial's three Space presses close the remaining tips; the last one stores
			// LobbyTutorial3 = 1 in PlayerPrefs.
			SkipTutorial();
			Assert.False(tutorial.gameObject.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("LobbyTutorial3"));

			Press(Menu + "OptionsBtn");
			Press("GameAPI/OptionsDlg/ContinueBtn");
			// Returning from Options to the menu does not show the tutorial again.
			Assert.False(tutorial.gameObject.activeSelf);
		}

		[Fact]
		public void EscapeClosesADialogAndOnTheMenuAsksToQuit()
		{
			SkipTutorial();
			Press(Menu + "CoinsBtn");
			Run("key Escape");
			Engine.Step(1f / 30f);
			Assert.True(Shown(DialogName.MainMenu));
			Assert.False(Shown(DialogName.Bank));

			// Saves made so far are counted, so the wait below can detect the one made on quit.
			int saves = _Server.Commands.Count(c => c == Net.Core.RequestType.SAVE_PROFILE);
			Run("key Escape");
			Engine.Step(1f / 30f);
			Assert.True(Shown(DialogName.Confirmation));
			Assert.Equal(Localization.Get(StringName.ExitFromGame), Text("GameAPI/ConfirmationDlg/Caption"));
			Press("GameAPI/ConfirmationDlg/OkButton");
			// OK on the confirmation asks the engine to quit.
			Assert.True(Engine.QuitRequested);
			// The profile is saved on quit.
			Assert.True(RunUntil(() => { lock (_Server.Commands) return _Server.Commands.Count(c => c == Net.Core.RequestType.SAVE_PROFILE) > saves; }));
		}
	}
}
