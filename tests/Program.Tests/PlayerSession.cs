using System;
using System.IO;
using Player;
using UnityEngine;

namespace Program.Tests
{
	/// <summary>A run of the program from its start, as the player starts it, on a fresh device.</summary>
	public sealed class PlayerSession : IDisposable
	{
		public string DataDir { get; private set; }

		public PlayerSession(bool _paced = false)
		{
			DataDir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			Game.Boot(DataDir, _paced);
		}

		public string Run(string _command)
		{
			return Commands.Run(_command);
		}

		/// <summary>Runs frames until the scene is loaded, at most _maxFrames.</summary>
		public bool RunUntilScene(string _scene, int _maxFrames)
		{
			for (int i = 0; i < _maxFrames; i++)
			{
				if (Application.loadedLevelName == _scene)
				{
					return true;
				}
				EnginePlayer.Frame();
			}
			return Application.loadedLevelName == _scene;
		}

		public void Dispose()
		{
			Game.Shutdown();
		}
	}
}
