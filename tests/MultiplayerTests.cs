using System;
using System.Diagnostics;
using System.IO;
using ExitGames.Client.Photon;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The multiplayer: the dedicated console server.</summary>
	public class MultiplayerTests : PlayerTest
	{
		protected override void NewProcess()
		{
			base.NewProcess();
			SetStatic(typeof(ConsoleServerLobby), "_ID", -1);
		}

		/// <summary>The dedicated server's start in this process, with the editor's arguments (-ID:1) and its log in
		/// the data folder.</summary>
		void StartConsoleServer()
		{
			Application.isEditor = true;
			Directory.SetCurrentDirectory(DataDir);
			Scenes.DedicatedServer = true;
			Boot();
		}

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
				Assert.True(RunUntil(() => PhotonMasterServer.FindRoom("ConsoleServer1") != null));
				Room room = PhotonMasterServer.FindRoom("ConsoleServer1");
				Assert.Equal(Config.Data.Match, (MatchType)room.customProperties[RoomProperties.MatchType]);
				Assert.Equal("ConsoleServer1", room.customProperties[RoomProperties.Host]);
				Assert.Equal(Config.MaxPlayers + 1, room.maxPlayers);
				Assert.Equal(Config.Data.ServerTargetFrameRate, Application.targetFrameRate);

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
		public void TheConsoleServerQuitsWithoutAnIdOrWhenTheConfigStopsIt()
		{
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" -batchmode -nographics")
			{
				WorkingDirectory = DataDir,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};
			start.Environment["GAME_DATA_DIR"] = DataDir;
			using (Process player = Process.Start(start))
			{
				player.StandardInput.WriteLine("wait 5");
				string output = player.StandardOutput.ReadToEnd();
				Assert.True(player.WaitForExit(30000));
				Assert.Contains(TypedLines.Help, output);
				Assert.DoesNotContain("OnJoinedLobby", output);
			}

			string folder = Path.Combine(DataDir, "remote");
			Directory.CreateDirectory(folder);
			foreach (string file in Directory.GetFiles(Parse.ParseConfig.Folder))
				File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
			string config = Path.Combine(folder, "Config_063.xml");
			File.WriteAllText(config, File.ReadAllText(config).Replace("<RequestStopDedicatedServer>-1<", "<RequestStopDedicatedServer>1<"));
			string previous = Parse.ParseConfig.Folder;
			string directory = Directory.GetCurrentDirectory();
			Parse.ParseConfig.Folder = folder;
			try
			{
				StartConsoleServer();
				Assert.True(RunUntil(() => Engine.QuitRequested));
				Assert.Empty(PhotonMasterServer.Rooms);
			}
			finally
			{
				Parse.ParseConfig.Folder = previous;
				Directory.SetCurrentDirectory(directory);
			}
		}
	}
}
