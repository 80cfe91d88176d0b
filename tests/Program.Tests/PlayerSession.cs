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

		public PlayerSession(bool _paced = false) : this(null, _paced)
		{
		}

		/// <summary>_before runs on the fresh device before the program starts (e.g. to save a user).</summary>
		PlayerSession(Action _before, bool _paced)
		{
			DataDir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			if (_before != null)
			{
				EnginePlayer.Reset();
				Application.persistentDataPath = DataDir;
				_before();
			}
			Game.Boot(DataDir, _paced);
		}

		/// <summary>
		/// The seeded returning player (id and password saved on the device, tutorial finished on the server),
		/// started and logged in through the title until the title hands over to HomeScene.
		/// </summary>
		public static PlayerSession ReturningPlayer()
		{
			PlayerSession session = new PlayerSession(() =>
			{
				SaveDataManager.GetInstance().Set(SaveData.SD_STR.user_id, Encryptions.EncodeAES("1"));
				SaveDataManager.GetInstance().Set(SaveData.SD_STR.user_password, Encryptions.EncodeAES("seedpassword1"));
			}, false);
			session.RunUntilScene("TitleScene", 1200);
			session.Run("frames 60");
			session.Run("tap CmpTitleScene.OnTouchScreen");
			session.RunUntil(() => Application.loadedLevelName != "TitleScene", 6000);
			return session;
		}

		/// <summary>Runs frames until the condition holds, at most _maxFrames.</summary>
		public bool RunUntil(Func<bool> _done, int _maxFrames)
		{
			for (int i = 0; i < _maxFrames && !_done(); i++)
			{
				EnginePlayer.Frame();
			}
			return _done();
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
