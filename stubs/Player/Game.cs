// Stand-in for the Unity player: starts the game's server stand-in, points the game at it,
// hands the engine stand-in its scene and prefab tables and loads the game's first scene.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;

namespace Player
{
	public static class Game
	{
		public static GameServer.GameServer Server { get; private set; }

		private static int port_;

		/// <summary>The repository's root (the folder holding src/ and stubs/).</summary>
		public static string RepoRoot
		{
			get
			{
				string dir = AppContext.BaseDirectory;
				while (dir != null && !File.Exists(Path.Combine(dir, "src", "Program.csproj")))
				{
					dir = Path.GetDirectoryName(dir);
				}
				return dir ?? Directory.GetCurrentDirectory();
			}
		}

		/// <summary>
		/// Starts the server stand-in and the engine, then loads BootScene.
		/// _dataDir is the device's storage (PlayerPrefs, local databases); it is kept between runs.
		/// </summary>
		public static void Boot(string _dataDir, bool _paced)
		{
			// the server of a run still up in this process (one that a test left without its shutdown) stops first
			if (Server != null)
			{
				Server.Stop();
			}
			Server = new GameServer.GameServer(Path.Combine(_dataDir, "server-state.json"));
			// API.Connector reads GAME_SERVER_URL once (its static baseUrl_): a program started again in the
			// same process (the tests) keeps the first server's address
			Server.Start(port_);
			port_ = Server.Port;
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
			// the server stand-in is on this machine: no proxy that the environment names (http_proxy) stands between
			// it and the game's requests (API.Connector's HttpWebRequest, WWW's HttpClient)
			WebRequest.DefaultWebProxy = null;
			HttpClient.DefaultProxy = new WebProxy();

			EnginePlayer.Reset();
			EnginePlayer.Paced = _paced;
			Application.persistentDataPath = _dataDir;
			StreamingAssets.Prepare(Path.Combine(_dataDir, "StreamingAssets"), RepoRoot);
			EnginePlayer.ResourceFolders.Clear();
			foreach (string dir in Directory.GetDirectories(Path.Combine(RepoRoot, "src"), "Resources", SearchOption.AllDirectories))
			{
				EnginePlayer.ResourceFolders.Add(dir);
			}
			EnginePlayer.SceneBuilder = SceneTable.Build;
			EnginePlayer.PrefabTable = PrefabTable.Get;
			EnginePlayer.SpriteSheets = SpriteSheetTable.Get;
			EnginePlayer.Wiring = SceneTable.Parts;
			EnginePlayer.Unwired = SceneTable.LeftEmpty;
			Application.LoadLevel("BootScene");
			EnginePlayer.Frame();
		}

		public static void Shutdown()
		{
			EnginePlayer.Reset();
			if (Server != null)
			{
				Server.Stop();
				Server = null;
			}
		}
	}
}
