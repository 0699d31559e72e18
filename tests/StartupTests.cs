/*
 * Tests the Loader scene's startup against the account server run by PlayerTest: the nickname
 * prompt, registration and later logins, retries while the server is down, profile saves and
 * expired sessions, payments, unsupported versions and request signing. NewProcess registers a
 * Lobby scene whose builder only sets _LobbyAsked, so a test sees the lobby requested without
 * building it. Tests boot, answer the message box with typed lines and poll with RunUntil. Calling
 * NewProcess in the middle of a test simulates a restart, while the server and its accounts file
 * carry on.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GamePlayer;
using Net.Core;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Loader scene as the player builds it, against the account server stand-in.</summary>
	public class StartupTests : PlayerTest
	{
		bool _LobbyAsked;

		protected override void NewProcess()
		{
			base.NewProcess();
			Engine.RegisterScene("Lobby", () => _LobbyAsked = true);
			_LobbyAsked = false;
		}

		static bool BoxShows(StringName caption)
		{
			// In early frames the box or Localization may not exist yet, so either one missing
			// counts as not shown.
			var text = At<SpriteText>("MessageBoxGUI/Caption");
			return text != null && Localization.Instance != null && text.Text == Localization.Get(caption);
		}

		void Register(string nickname)
		{
			Boot();
			Assert.True(RunUntil(() => BoxShows(StringName.ChooseNickname)));
			Run("type MessageBoxGUI/TextInput " + nickname);
			Run("press MessageBoxGUI/OkButton");
			Assert.True(RunUntil(() => _LobbyAsked));
		}

		bool ServerGot(params string[] commands)
		{
			// The recorded commands and the expected ones are each joined with commas and compared
			// as a substring, so the expected commands must appear consecutively and in that
			// order. For example, a log of REGISTER_SIMPLE,LOGIN_SIMPLE matches that pair but not
			// LOGIN_SIMPLE,REGISTER_SIMPLE.
			lock (_Server.Commands) return string.Join(",", _Server.Commands).Contains(string.Join(",", commands));
		}

		[Fact]
		public void FirstStartAsksForANicknameRegistersAndAsksForTheLobby()
		{
			Boot();
			Assert.True(RunUntil(() => BoxShows(StringName.ChooseNickname)));
			Assert.False(string.IsNullOrEmpty(At<SpriteText>("LoadingGUI/LoadingText").Text));

			Run("type MessageBoxGUI/TextInput Player_1");
			Run("press MessageBoxGUI/OkButton");

			Assert.True(RunUntil(() => _LobbyAsked));
			Assert.True(ServerGot(RequestType.REGISTER_SIMPLE));
			Assert.NotEqual(0, Config.BelnotiaUserID);
			Assert.Equal("Player_1", Profile.Instance.Name);
			Assert.Equal(DataBase.CommonConfig.DefaultMCoins, Profile.Instance.MCoins);
			Assert.All(Config.AvailableHeroes, h => Assert.Equal(DataBase.CommonConfig.DefaultStars, Profile.Instance.GetHero(h).Stars));
			Assert.NotNull(Config.Data);
			Assert.Equal(2, Config.News.Get().Count);
			Assert.Equal(ParseLoggerState.Success, ParseLogger.State);
		}

		[Theory]
		[InlineData("")]
		[InlineData("ab!?")]
		[InlineData("Player_12345")]
		public void NicknameMustBeOneToTwelveWordCharacters(string nickname)
		{
			Boot();
			Assert.True(RunUntil(() => BoxShows(StringName.ChooseNickname)));
			var input = At<UITextField>("MessageBoxGUI/TextInput");
			// "Player_12345" has 12 characters, so appending "6" makes 13, one over the limit; ""
			// is too short and "ab!?" contains non-word characters.
			input.Text = nickname == "Player_12345" ? nickname + "6" : nickname;
			Engine.Step(1f / 30f);

			Assert.Contains("(disabled)", Run("show").Split('\n').First(l => l.StartsWith("MessageBoxGUI/OkButton")));
			Assert.False(At<SpriteText>("MessageBoxGUI/WarningMessage").IsHidden());
			Assert.Contains("is disabled", Run("press MessageBoxGUI/OkButton"));

			// The retyped values are all valid: "" becomes "a", "ab!?" becomes "ab", and
			// "Player_12345" is kept at its 12 characters.
			Run("type MessageBoxGUI/TextInput " + (nickname == "" ? "a" : nickname.Replace("!?", "")));
			Assert.True(At<UIButton>("MessageBoxGUI/OkButton").controlIsEnabled);
			Assert.True(At<SpriteText>("MessageBoxGUI/WarningMessage").IsHidden());
		}

		[Fact]
		public void SecondStartLogsInWithTheSavedUser()
		{
			Register("Returning");
			int user = Config.BelnotiaUserID;
			// The restart keeps the account server and its stored account, so the second boot must
			// send LOGIN_SIMPLE right after REGISTER_SIMPLE and come back as the same user.
			NewProcess();

			Boot();

			Assert.True(RunUntil(() => _LobbyAsked));
			Assert.True(ServerGot(RequestType.REGISTER_SIMPLE, RequestType.LOGIN_SIMPLE));
			Assert.Equal(user, Config.BelnotiaUserID);
			Assert.Equal("Returning", Profile.Instance.Name);
		}

		[Fact]
		public void ServerDownShowsTryAgainUntilItIsBack()
		{
			_Server.Stop();
			Boot();
			Assert.True(RunUntil(() => BoxShows(StringName.ChooseNickname)));
			Run("type MessageBoxGUI/TextInput Player_2");
			Run("press MessageBoxGUI/OkButton");
			Assert.True(RunUntil(() => BoxShows(StringName.Error)));
			Assert.False(_LobbyAsked);

			// The server must come back on the same port that the Loader keeps using; OK on the
			// error box then retries the registration.
			Assert.Equal(Scenes.AccountServerPort, _Server.Start());
			Run("press MessageBoxGUI/OkButton");
			Assert.True(RunUntil(() => _LobbyAsked));
			Assert.Equal("Player_2", Profile.Instance.Name);
		}

		[Fact]
		public void SavedProfileComesBackOnTheNextLogin()
		{
			Register("Saver");
			Profile.Instance.MCoins = 77;
			Profile.Instance.Save();
			// The test waits until the save reaches the server before restarting, so that the new
			// login returns 77.
			Assert.True(RunUntil(() => ServerGot(RequestType.SAVE_PROFILE)));
			NewProcess();

			Boot();

			Assert.True(RunUntil(() => _LobbyAsked));
			Assert.Equal(77, Profile.Instance.MCoins);
		}

		[Fact]
		public void OfflineProfileGoesToItsFileAndBack()
		{
			string previous = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(DataDir);
			try
			{
				Assert.Empty(TestData.LoadDatabase());
				BelnotiaCommunication.Enabled = false;
				Profile.Init(Profile.CreateProfileData());
				Profile.Instance.MCoins = 55;
				// Starting from LogicError means a callback that never fires fails the test. Each
				// handler is cleared right after its call so it cannot stay attached for later
				// tests.
				BelnotiaErrorType result = BelnotiaErrorType.LogicError;
				BelnotiaCommunication.RegistrationEvent += r => result = r;
				BelnotiaCommunication.RegisterSimple();
				BelnotiaCommunication.RegistrationEvent = null;
				Assert.Equal(BelnotiaErrorType.Success, result);
				// A fresh profile replaces the saved one, so the 55 can only come back from the
				// login reading the offline file.
				Profile.Init(Profile.CreateProfileData());

				BelnotiaCommunication.LoginEvent += r => result = r;
				BelnotiaCommunication.LoginSimple();
				BelnotiaCommunication.LoginEvent = null;

				Assert.Equal(BelnotiaErrorType.Success, result);
				Assert.Equal(55, Profile.Instance.MCoins);
			}
			finally
			{
				Directory.SetCurrentDirectory(previous);
			}
		}

		[Fact]
		public void ExpiredSessionLogsInAgainAndResendsTheRequest()
		{
			Register("Expiring");
			_Server.ExpireSessions();
			Profile.Instance.MCoins = 33;
			Profile.Instance.Save();

			// After expiry, the first save is expected to fail, to trigger a LOGIN_SIMPLE and to
			// be sent again, giving SAVE_PROFILE, LOGIN_SIMPLE, SAVE_PROFILE in a row.
			Assert.True(RunUntil(() => ServerGot(RequestType.SAVE_PROFILE, RequestType.LOGIN_SIMPLE, RequestType.SAVE_PROFILE)));
			NewProcess();
			Boot();
			Assert.True(RunUntil(() => _LobbyAsked));
			Assert.Equal(33, Profile.Instance.MCoins);
		}

		[Fact]
		public void CompletedPaymentCreditsThePacksCoins()
		{
			Register("Buyer");
			int coins = Profile.Instance.MCoins;
			InAppConfig pack = DataBase.InAppConfigs.Configs.Last();

			Billing.BillingManager.Instance.CompletePaymentForTest(pack.GetProductID());

			// The coins are credited within the call, before any step, and the save reaches the
			// server later.
			Assert.Equal(coins + pack.TotalMCoins, Profile.Instance.MCoins);
			Assert.True(RunUntil(() => ServerGot(RequestType.SAVE_PROFILE)));
		}

		[Fact]
		public void UnknownUserIsAskedForANicknameAgain()
		{
			// Unknown to the server, user 999 fails to log in; its ID is cleared to 0 and the
			// nickname is asked for again.
			Config.BelnotiaUserID = 999;

			Boot();

			Assert.True(RunUntil(() => BoxShows(StringName.ChooseNickname)));
			Assert.True(ServerGot(RequestType.LOGIN_SIMPLE));
			Assert.Equal(0, Config.BelnotiaUserID);
		}

		[Fact]
		public void CorruptedStoredProfileStartsAFreshOne()
		{
			Register("Corrupt");
			_Server.Dispose();
			string file = Path.Combine(DataDir, "accounts.json");
			// The stored name is edited while the server is down, and a new server reads the
			// edited file; the next login gets a new profile named after the first six characters
			// of the device ID.
			File.WriteAllText(file, File.ReadAllText(file).Replace("<Name>Corrupt</Name>", "<Name>Changed</Name>"));
			_Server = new AccountServer(file);
			Scenes.AccountServerPort = _Server.Start();
			NewProcess();

			Boot();

			Assert.True(RunUntil(() => _LobbyAsked));
			Assert.True(ServerGot(RequestType.LOGIN_SIMPLE));
			Assert.Equal(SystemInfo.deviceUniqueIdentifier.Substring(0, 6), Profile.Instance.Name);
		}

		[Fact]
		public void UnsupportedVersionLeavesTheRemoteConfigOut()
		{
			string folder = Path.Combine(DataDir, "remote");
			Directory.CreateDirectory(folder);
			// The folder holds only the version list, so the remote config stays unloaded: the
			// lobby is still requested, but Config.Data stays null and the logger fails.
			File.WriteAllText(Path.Combine(folder, "SupportedVersions.txt"), "0.7.0");
			string previous = Parse.ParseConfig.Folder;
			Parse.ParseConfig.Folder = folder;
			try
			{
				Register("Old");

				Assert.Null(Config.Data);
				Assert.Equal(ParseLoggerState.Failed, ParseLogger.State);
			}
			finally
			{
				Parse.ParseConfig.Folder = previous;
			}
		}

		[Fact]
		public void ResentRequestIsSignedLikeTheFirstTime()
		{
			var server = new GameObject("server").AddComponent<BelnotiaServer>();
			// AddHash is private, so reflection calls it on the component directly.
			MethodInfo addHash = typeof(BelnotiaServer).GetMethod("AddHash", BindingFlags.NonPublic | BindingFlags.Instance);
			var request = new NetRequest(RequestType.SAVE_PROFILE);
			request.AddParam("nickname", "Signed");

			addHash.Invoke(server, new object[] { request });
			string first = request["sig"];
			// A second signing of the same request must give the same sig, so the sig already
			// present does not affect the new one. Changing a parameter must change it.
			addHash.Invoke(server, new object[] { request });

			Assert.Equal(first, request["sig"]);
			request.AddParam("nickname", "Other");
			addHash.Invoke(server, new object[] { request });
			Assert.NotEqual(first, request["sig"]);
		}
	}
}
