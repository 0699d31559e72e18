/*
 * Tests the dedicated console server and the lobby's multiplayer against PhotonMasterServer, an
 * in-process master, by stepping the engine and sending typed lines. ConsoleServerTests starts the
 * server inside this process with the data folder as the current directory, and restores that
 * directory in a finally block because the directory belongs to the whole process. It also starts
 * the player as a separate dotnet process for the case where it has no ID. MultiplayerTests
 * creates rooms and players directly on the master with ServerRoom, HostRoom and Join, then
 * presses dialog buttons and waits with RunUntil. Seats are read through RoomDlg.GetRoomPlayers
 * and the room list through the output of "show".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The dedicated console server, started as the player starts it.</summary>
	public class ConsoleServerTests : PlayerTest
	{
		/// <summary>
		/// The PlayerTest constructor calls this, and so does any simulated restart; after the base
		/// reset, ConsoleServerLobby's private static _ID goes back to -1 so no value from an
		/// earlier start carries over.
		/// </summary>
		protected override void NewProcess()
		{
			base.NewProcess();
			SetStatic(typeof(ConsoleServerLobby), "_ID", -1);
		}

		/// <summary>The dedicated server's start in this process, with the editor's arguments (-ID:1) and its log in
		/// the data folder.</summary>
		void StartConsoleServer()
		{
			// With the editor flag set, the server takes the editor's arguments, which is why the
			// room and the log file are both named ConsoleServer1.
			Application.isEditor = true;
			// The log is read by its relative name, so the working directory must be the data
			// folder; callers save and restore the previous directory.
			Directory.SetCurrentDirectory(DataDir);
			Scenes.DedicatedServer = true;
			Boot();
		}

		/// <summary>
		/// FileShare.ReadWrite allows the read while the log is still open for writing elsewhere.
		/// </summary>
		static string Log(string name)
		{
			using (var stream = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				return new StreamReader(stream).ReadToEnd();
		}

		[Fact]
		public void TheConsoleServerCreatesItsRoomAndLogsThePlayersComingAndGoing()
		{
			string previous = Directory.GetCurrentDirectory();
			try
			{
				StartConsoleServer();
				// RunUntil keeps stepping frames until the room exists or 15 seconds pass.
				Assert.True(RunUntil(() => PhotonMasterServer.FindRoom("ConsoleServer1") != null));
				Room room = PhotonMasterServer.FindRoom("ConsoleServer1");
				Assert.Equal(Config.Data.Match, (MatchType)room.customProperties[RoomProperties.MatchType]);
				Assert.Equal("ConsoleServer1", room.customProperties[RoomProperties.Host]);
				// The extra place beyond Config.MaxPlayers is the server's own seat as the room's
				// master client.
				Assert.Equal(Config.MaxPlayers + 1, room.maxPlayers);
				Assert.Equal(Config.Data.ServerTargetFrameRate, Application.targetFrameRate);

				// Bob joins with no properties and leaves straight away; the log must then record
				// the room's creation, his arrival and his departure.
				PhotonPlayer bob = PhotonMasterServer.AddPlayer("ConsoleServer1", "Bob", new Hashtable());
				PhotonMasterServer.RemovePlayer(bob);
				string log = Log("ConsoleServer1.txt");
				Assert.Contains("OnCreatedRoom", log);
				Assert.Contains("OnPhotonPlayerConnected Bob", log);
				Assert.Contains("OnPhotonPlayerDisconnected Bob", log);
			}
			finally
			{
				Directory.SetCurrentDirectory(previous);
			}
		}

		[Fact]
		public void TheConsoleServerTakesTheLoadedConfigOnItsMainThread()
		{
			string previous = Directory.GetCurrentDirectory();
			try
			{
				Application.isEditor = true;
				Directory.SetCurrentDirectory(DataDir);
				// The level is loaded by name here instead of booting from the first scene.
				Engine.LoadLevel("ConsoleServer");
				var threads = new System.Collections.Concurrent.ConcurrentQueue<int>();
				// Records the thread ID for every "ChangeState" log message; the concurrent queue
				// keeps the recording correct even if a message comes from another thread.
				Application.RegisterLogCallback((text, stack, type) =>
				{
					if (text.StartsWith("ChangeState")) threads.Enqueue(Environment.CurrentManagedThreadId);
				});
				Assert.True(RunUntil(() => PhotonMasterServer.FindRoom("ConsoleServer1") != null));
				// Exactly three ChangeState messages are expected before the room exists, and each
				// must come from the test's own thread, the one that steps the engine.
				Assert.Equal(Enumerable.Repeat(Environment.CurrentManagedThreadId, 3), threads);
			}
			finally
			{
				Directory.SetCurrentDirectory(previous);
			}
		}

		[Fact]
		public void TheConsoleServerQuitsWithoutAnIdOrWhenTheConfigStopsIt()
		{
			// The arguments carry no -ID, so this player has no server ID; its input and output
			// are redirected so the test can type to it and read what it prints.
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" -batchmode -nographics")
			{
				WorkingDirectory = DataDir,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};
			// The environment variable points the child process at the same data folder that this
			// test process uses.
			start.Environment["GAME_DATA_DIR"] = DataDir;
			using (Process player = Process.Start(start))
			{
				// ReadToEnd returns only when the child closes its output; the test then requires
				// an exit within 30 seconds, the help text, and no lobby join.
				player.StandardInput.WriteLine("wait 5");
				string output = player.StandardOutput.ReadToEnd();
				Assert.True(player.WaitForExit(30000));
				Assert.Contains(TypedLines.Help, output);
				Assert.DoesNotContain("OnJoinedLobby", output);
			}

			// The remote config's RequestStopDedicatedServer changes from -1 to 1, and with that
			// setting the server started in-process is expected to ask to quit before it creates
			// any room.
			EditRemoteConfig("<RequestStopDedicatedServer>-1<", "<RequestStopDedicatedServer>1<");
			string directory = Directory.GetCurrentDirectory();
			try
			{
				StartConsoleServer();
				Assert.True(RunUntil(() => Engine.QuitRequested));
				Assert.Empty(PhotonMasterServer.Rooms);
			}
			finally
			{
				Directory.SetCurrentDirectory(directory);
			}
		}
	}

	/// <summary>The multiplayer of the lobby: connecting, the room list and the rooms, on the in-process master.</summary>
	public class MultiplayerTests : LobbyTest
	{
		/// <summary>
		/// Every test starts in the lobby with the tutorial skipped and the next hero selected; the
		/// connection test expects that hero to be HeroType.VDV.
		/// </summary>
		public MultiplayerTests()
		{
			SkipTutorial();
			Press(Menu + "NextHero");
		}

		/// <summary>
		/// Confirmation and Message dialogs serve several purposes, so a dialog counts only when it
		/// is shown and its caption equals the localized text of that name.
		/// </summary>
		static bool Showing(DialogName dialog, StringName caption)
		{
			return Shown(dialog) && At<SpriteText>("GameAPI/" + dialog + "Dlg/Caption").Text == Localization.Get(caption);
		}

		/// <summary>The path of the room list's row for that room.</summary>
		static string RoomItem(string room)
		{
			// Single throws when no row, or more than one row, shows that name. Cutting at "/Name:
			// " leaves the row's path, such as
			// "GameAPI/SelectRoomDlg/ScrollList/RoomItem(Clone)[1]" for Room B, and callers append
			// "/Button" to it.
			string line = Run("show").Split('\n').Single(l => l.StartsWith("GameAPI/SelectRoomDlg/ScrollList/") && l.EndsWith("/Name: " + room));
			return line.Substring(0, line.LastIndexOf("/Name: "));
		}

		/// <summary>A room of a console server on the master: its server is the room's master client.</summary>
		static Room ServerRoom(string name, MatchType match)
		{
			var properties = new Hashtable();
			properties[RoomProperties.MatchType] = match;
			properties[RoomProperties.Players] = string.Empty;
			properties[RoomProperties.Host] = name;
			// The room list shows such a room as having 1 of Config.MaxPlayers + 1 players.
			return PhotonMasterServer.AddRoom(name, properties, 1, Config.MaxPlayers + 1);
		}

		[Fact]
		public void MultiplayerAsksForARegionConnectsAndJoinsARandomRoomOrTellsThereIsNone()
		{
			// The first press, before any region is chosen, shows the waiting dialog and then
			// Options, and it stays disconnected.
			Run("press " + Menu + "PlayPvpBtn");
			Assert.True(Shown(DialogName.WaitingResponse));
			Assert.True(RunUntil(() => Shown(DialogName.Options)));
			Assert.False(PhotonNetwork.connected);
			Press("GameAPI/OptionsDlg/ContinueBtn");

			// The master cannot be reached: try again once it is back.
			PhotonMasterServer.Up = false;
			Press(Menu + "PlayPvpBtn");
			Assert.True(RunUntil(() => Showing(DialogName.Confirmation, StringName.ConnectionError)));
			PhotonMasterServer.Up = true;
			Press("GameAPI/ConfirmationDlg/OkButton");
			Assert.True(RunUntil(() => Showing(DialogName.Message, StringName.NoServers)));
			Assert.True(PhotonNetwork.connected);
			Hashtable props = PhotonNetwork.player.customProperties;
			Assert.Equal(PlayerType.Player, props[PlayerProperties.PlayerType]);
			Assert.Equal(TeamType.Neutral, props[PlayerProperties.Team]);
			// Slot 255 with the Neutral team is how an unseated player looks; a player added by
			// Join looks the same.
			Assert.Equal((byte)255, props[PlayerProperties.Slot]);
			Assert.Equal(HeroType.VDV, props[PlayerProperties.Hero]);
			Press("GameAPI/MessageDlg/OkButton");

			// Once a server room with the configured match type exists, the press makes a random
			// join into it and turns PvP on.
			ServerRoom("ConsoleServer3", Config.Data.Match);
			Press(Menu + "PlayPvpBtn");
			Assert.True(RunUntil(() => Shown(DialogName.RandomRoom)));
			Assert.Equal("ConsoleServer3", PhotonNetwork.room.name);
			Assert.True(Config.PVP);
		}

		[Fact]
		public void AVersionTheConfigNoLongerSupportsAsksForTheUpdate()
		{
			Config.ServerIndex = 0;
			// The text is replaced with itself, so the config stays the same; the point is to make
			// the editable copy the config folder, so the version list written next can go into
			// it.
			EditRemoteConfig("<Match>", "<Match>");
			File.WriteAllText(Path.Combine(Parse.ParseConfig.Folder, "SupportedVersions.txt"), "0.7.0");
			Press(Menu + "PlayPvpBtn");
			Assert.True(RunUntil(() => Showing(DialogName.Confirmation, StringName.VersionExpired)));
			Assert.False(PhotonNetwork.connected);
		}

		[Fact]
		public void TheRoomListJoinsAListedRoomCreatesOneAndTellsWhyAJoinOrACreateFails()
		{
			// With Match set to None, pressing PvP opens the room list; with UnlimitedPick, as
			// HostRoom sets it, the press makes a random join.
			EditRemoteConfig("<Match>UnlimitedPick<", "<Match>None<");
			Config.ServerIndex = 0;
			ServerRoom("Room A", MatchType.UnlimitedPick);
			ServerRoom("Room B", MatchType.UnlimitedPick);
			Press(Menu + "PlayPvpBtn");
			Assert.True(RunUntil(() => Shown(DialogName.SelectRoom)));
			string list = Run("show");
			Assert.Contains("GameAPI/SelectRoomDlg/ScrollList/RoomItem(Clone)/Name: Room A", list);
			Assert.Contains("GameAPI/SelectRoomDlg/ScrollList/RoomItem(Clone)[1]/Name: Room B", list);
			Assert.Contains("GameAPI/SelectRoomDlg/ScrollList/RoomItem(Clone)[1]/Players: 1/" + (Config.MaxPlayers + 1), list);
			// 31 steps of 1/30 s move game time just past one second before the info text is read.
			for (int i = 0; i < 31; i++) Engine.Step(1f / 30f);
			Assert.Equal(string.Format(Localization.Get(StringName.ServerRoomsInfo), 3, 0, 2), Text("GameAPI/SelectRoomDlg/InfoText"));

			Press(RoomItem("Room B") + "/Button");
			Assert.True(RunUntil(() => Shown(DialogName.Room)));
			Assert.Equal("Room B", PhotonNetwork.room.name);
			// Leaving a joined room goes back to the main menu and disconnects as well.
			Press("GameAPI/RoomDlg/BackBtn");
			Assert.True(RunUntil(() => Shown(DialogName.MainMenu)));
			Assert.False(PhotonNetwork.connected);

			// A room that fills up before the join, and a name already taken.
			Press(Menu + "PlayPvpBtn");
			Assert.True(RunUntil(() => Shown(DialogName.SelectRoom)));
			Room full = PhotonMasterServer.FindRoom("Room A");
			// Room A is filled on the master while the list stays open. For example, with 1 of 5
			// places taken, Player1 to Player4 are added; the list still offers the room, and the
			// join fails with JoinToRoom.
			for (int i = full.playerCount; i < full.maxPlayers; i++) PhotonMasterServer.AddPlayer("Room A", "Player" + i, new Hashtable());
			Engine.Step(1f / 30f);
			Press(RoomItem("Room A") + "/Button");
			Assert.True(RunUntil(() => Showing(DialogName.Message, StringName.JoinToRoom)));
			Press("GameAPI/MessageDlg/OkButton");
			// Room B already exists, so creating a room with that name fails with the CreationRoom
			// message.
			Run("type GameAPI/SelectRoomDlg/RoomNameInput Room B");
			Press("GameAPI/SelectRoomDlg/CreateRoom");
			Assert.True(RunUntil(() => Showing(DialogName.Message, StringName.CreationRoom)));
			Press("GameAPI/MessageDlg/OkButton");
			Press("GameAPI/SelectRoomDlg/CloseBtn");
			Assert.True(RunUntil(() => Shown(DialogName.MainMenu)));
			Assert.False(PhotonNetwork.connected);

			Press(Menu + "PlayPvpBtn");
			Assert.True(RunUntil(() => Shown(DialogName.SelectRoom)));
			Run("type GameAPI/SelectRoomDlg/RoomNameInput My room");
			Press("GameAPI/SelectRoomDlg/CreateRoom");
			Assert.True(RunUntil(() => Shown(DialogName.Room)));
			Assert.Equal("My room", PhotonNetwork.room.name);
			Assert.True(PhotonNetwork.isMasterClient);
			Assert.Equal("My room", Config.CustomRoomName);
		}
	
		/// <summary>Joins an empty room of that match type on the master as its master client.</summary>
		void HostRoom(MatchType match)
		{
			// The remote config's match type is set to the one asked for, so the random join finds
			// the Arena room.
			EditRemoteConfig("<Match>UnlimitedPick<", "<Match>" + match + "<");
			Config.ServerIndex = 0;
			var properties = new Hashtable();
			properties[RoomProperties.MatchType] = match;
			properties[RoomProperties.Players] = string.Empty;
			// Arena starts with 0 players and only Config.MaxPlayers places, with no server seat,
			// so the local player who joins becomes its master client.
			PhotonMasterServer.AddRoom("Arena", properties, 0, Config.MaxPlayers);
			Press(Menu + "PlayPvpBtn");
			Assert.True(RunUntil(() => Shown(DialogName.RandomRoom)));
			Assert.True(PhotonNetwork.isMasterClient);
		}

		[Fact]
		public void TheMasterFillsARandomRoomWithBotsAndStartsTheArena()
		{
			HostRoom(MatchType.UnlimitedPick);
			RoomPlayerInfo me = RoomDlg.GetRoomPlayers().Single();
			Assert.Equal(PhotonNetwork.player.ID, me.ID);
			Assert.Equal(TeamType.Blue, me.Team);
			Assert.Equal(0, me.Slot);
			Assert.Contains("GameAPI/RandomRoomDlg/BlueSlot0/PlayerName: Player_1", Run("show"));
			// Both values are truncated to int before they are added, and the result is the moment
			// bots are due to join.
			Assert.Equal((int)PhotonNetwork.time + (int)Config.WaitingTime, RoomDlg.BotJoinTime);

			// A player who leaves is played by a bot.
			PhotonPlayer bob = Join("Bob");
			Engine.Step(1f / 30f);
			Assert.Equal(TeamType.Red, Seat(bob).Team);
			PhotonMasterServer.RemovePlayer(bob);
			Assert.Contains(RoomDlg.GetRoomPlayers(), p => p.IsBot && p.Team == TeamType.Red && p.Slot == 0);

			// Bots fill every empty seat, and the start loads World; by then the room is closed.
			Assert.True(RunUntil(() => Engine.LoadedLevel == "World", 30f));
			RoomPlayerInfo[] players = RoomDlg.GetRoomPlayers();
			Assert.Equal(Config.MaxPlayers, players.Length);
			Assert.Equal(Config.MaxPlayers - 1, players.Count(p => p.IsBot));
			Assert.Equal(Config.MaxPlayers / 2, players.Count(p => p.Team == TeamType.Red));
			Assert.False(PhotonNetwork.room.open);
		}
	
		/// <summary>
		/// The properties match those of an unseated client, so the master decides the player's
		/// team, slot and hero.
		/// </summary>
		static PhotonPlayer Join(string name)
		{
			var properties = new Hashtable();
			properties[PlayerProperties.PlayerType] = PlayerType.Player;
			properties[PlayerProperties.Slot] = (byte)255;
			properties[PlayerProperties.Team] = TeamType.Neutral;
			properties[PlayerProperties.Hero] = HeroType.Lara;
			properties[PlayerProperties.Skills] = string.Empty;
			return PhotonMasterServer.AddPlayer("Arena", name, properties);
		}

		static RoomPlayerInfo Seat(PhotonPlayer player)
		{
			// Single throws if the player has no seat or more than one.
			return RoomDlg.GetRoomPlayers().Single(p => p.ID == player.ID);
		}

		[Fact]
		public void TheMasterSeatsPlayersOnAlternateTeamsAndRulesHeroesTeamsKicksChatAndTheStart()
		{
			const string Room = "GameAPI/RandomRoomDlg/";
			HostRoom(MatchType.MirrorPick);
			PhotonPlayer bob = Join("Bob");
			PhotonPlayer ann = Join("Ann");
			Engine.Step(1f / 30f);
			// Seats alternate between the teams: Bob goes to Red, and Ann goes to Blue slot 1 next
			// to mine in slot 0.
			Assert.Equal(TeamType.Red, Seat(bob).Team);
			Assert.Equal(TeamType.Blue, Seat(ann).Team);
			Assert.Equal(1, Seat(ann).Slot);
			Assert.Equal(HeroType.None, Seat(ann).Hero);
			Assert.Contains(Room + "RedSlot0/PlayerName: Bob", Run("show"));
			// The start button is absent while seated players still lack a hero.
			Assert.DoesNotContain(Room + "StartServerButton", Run("show"));

			// A hero is taken once in a team: Ann cannot have the hero I picked, Bob of the other team can.
			Press(Room + "HeroBtn2/Button");
			HeroType mine = Seat(PhotonNetwork.player).Hero;
			Assert.Equal(GUIHelper.GetHeroType(2), mine);
			RoomDlg room = At<RoomDlg>("GameAPI/RandomRoomDlg");
			// These RPCs ask the master, which is me, for hero changes on behalf of Ann and Bob.
			// Each assertion follows with no step in between, so the master is expected to apply
			// or refuse the request inside the call.
			room.NetView.RPC("RPC_RequestChangeHero", PhotonTargets.MasterClient, ann.ID, (int)mine, string.Empty);
			Assert.Equal(HeroType.None, Seat(ann).Hero);
			room.NetView.RPC("RPC_RequestChangeHero", PhotonTargets.MasterClient, bob.ID, (int)mine, string.Empty);
			Assert.Equal(mine, Seat(bob).Hero);

			// Bob moves to the blue team, which has room, and loses the hero taken there.
			Press(Room + "RedSlot0/ChangeTeamButton");
			Assert.Equal(TeamType.Blue, Seat(bob).Team);
			Assert.Equal(2, Seat(bob).Slot);
			Assert.Equal(HeroType.None, Seat(bob).Hero);

			Press(Room + "BlueSlot1/KickButton");
			Assert.DoesNotContain(RoomDlg.GetRoomPlayers(), p => p.ID == ann.ID);
			Assert.Null(PhotonPlayer.Find(ann.ID));

			Run("type " + Room + "ChatInput Hello");
			Press(Room + "ChatSendBtn");
			Assert.Contains("Player_1*: ", Run("show"));

			// Once Bob picks hero 0, every seated player has a hero; one step later the start
			// button appears.
			room.NetView.RPC("RPC_RequestChangeHero", PhotonTargets.MasterClient, bob.ID, (int)GUIHelper.GetHeroType(0), string.Empty);
			Engine.Step(1f / 30f);
			Press(Room + "StartServerButton");
			Assert.False(PhotonNetwork.room.open);
			Assert.True(RunUntil(() => Engine.LoadedLevel == "World", 10f));
		}
	
		/// <summary>A random room of mine filled with bots, started, and its arena begun.</summary>
		World EnterArena()
		{
			HostRoom(MatchType.UnlimitedPick);
			// Waits up to 30 seconds for the bot-filled room to start and for the arena to reach
			// GameState.Game.
			Assert.True(RunUntil(() => World.Instance != null && World.Instance.GameState == GameState.Game, 30f));
			return World.Instance;
		}

		[Fact]
		public void TheArenaPutsTheRoomOnItsSlotsAndItsEndShowsResultsSendsTheRatingAndGoesBack()
		{
			World world = EnterArena();
			Assert.True(Config.PVP);
			Assert.Equal(Config.MaxPlayers, world.Heroes.Length);
			foreach (RoomPlayerInfo player in RoomDlg.GetRoomPlayers())
				Assert.Single(world.Heroes, h => h.Team == player.Team && h.SlotIndex == player.Slot && h.HeroType == player.Hero);
			Hero mine = world.LocalHero;
			Assert.Same(PhotonNetwork.player, mine.Owner);
			Assert.False(world.WaitingGUI.gameObject.activeSelf);

			int stars = Profile.Instance.Stars;
			// A single hit far beyond the turret's health, dealt by my hero, destroys Red's base
			// turret; the game ends at once with Blue as the winner.
			Turret red = System.Array.Find(UnityEngine.Object.FindObjectsOfType<Basement>(), b => b.Team == TeamType.Red).Turret;
			red.ChangeHealth(mine, -100000f);
			Assert.Equal(GameState.End, world.GameState);
			Assert.Equal(TeamType.Blue, world.WinTeam);
			Assert.Equal(1, mine.Stats.KilledBases);
			string results = Run("show");
			// The expected rating and reward come from the same HeroStats calculations that the
			// results screen and the profile use.
			int rating = mine.Stats.CalcRating(TeamType.Blue, true);
			Assert.Contains("ResultsGUI/Player0/RatingText: " + rating, results);
			Assert.Contains("ResultsGUI/Player0/StarsCount: " + HeroStats.CalcReward(mine, true), results);
			Assert.Contains("ResultsGUI/Player" + (Config.MaxPlayers - 1) + "/KillCount: 0", results);
			Assert.Equal(stars + HeroStats.CalcReward(mine, true), Profile.Instance.Stars);
			Assert.Equal(1, Config.WinCount);
			Assert.Contains(Parse.ParseAnalytics.Events, e => e.Key == StatisticsEventType.EndPvpBattle && e.Value["blue"] == "1");
			// The rating reaches PlayerPrefs only after a round trip to the account server, so the
			// test waits for it. The lock matches the one the server's command list is read under
			// elsewhere.
			Assert.True(RunUntil(() => PlayerPrefs.GetInt("PlayerRating", 0) == rating));
			lock (_Server.Commands) Assert.Contains("update_rating_score", _Server.Commands);

			Press("ResultsGUI/OkBtn");
			Assert.True(RunUntil(() => Shown(DialogName.MainMenu)));
			Assert.False(PhotonNetwork.connected);
		}

		[Fact]
		public void AtTheArenasTimeLimitWithBothBasesStandingNoTeamWins()
		{
			World world = EnterArena();
			// The clock is set 0.01 s short of the limit, so a single 1/30 s step crosses it and
			// ends the game with no winner.
			world.GameTime = DataBase.MissionPacks.ArenaConfig.MaxGameTime - 0.01f;
			Engine.Step(1f / 30f);
			Assert.Equal(GameState.End, world.GameState);
			Assert.Equal(TeamType.Neutral, world.WinTeam);
			Assert.Equal(1, Config.LooseCount);
			Assert.True(world.ResultsGUI.activeSelf);
		}
	}
}
