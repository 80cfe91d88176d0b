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

		/// <summary>
		/// When the server's clock starts in a test: the day (Japan time) the seeded player last got the login bonus. From there
		/// it runs with the frames played (a frame 1/60 s), across restarts.
		/// </summary>
		public static readonly DateTimeOffset ClockStart = new DateTimeOffset(2026, 12, 1, 12, 0, 0, TimeSpan.FromHours(9));

		/// <summary>The seconds of the runs before the last restart.</summary>
		double elapsed_;

		public PlayerSession(bool _paced = false) : this(null, _paced, null)
		{
		}

		/// <summary>_before runs on the fresh device before the program starts (e.g. to save a user); the server's clock starts at _clockStart (else ClockStart).</summary>
		PlayerSession(Action _before, bool _paced, DateTimeOffset? _clockStart)
		{
			DateTimeOffset start = _clockStart ?? ClockStart;
			// The lambda reads elapsed_ on each call, so time played before a restart carries
			// over.
			GameServer.GameServer.Clock = () => start + TimeSpan.FromSeconds(elapsed_ + Time.unscaledTime);
			// A fresh directory per session keeps each test's device storage separate.
			DataDir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			if (_before != null)
			{
				EnginePlayer.Reset();
				// The data path points at this device before _before runs, so anything it saves
				// lands there.
				Application.persistentDataPath = DataDir;
				_before();
			}
			Game.Boot(DataDir, _paced);
		}

		/// <summary>
		/// The seeded returning player (id and password saved on the device, tutorial finished on the server),
		/// started and logged in through the title until the title hands over to HomeScene.
		/// _player, when given, changes the player's state on the server before the login; _clockStart, when given, is when the server's clock starts.
		/// </summary>
		public static PlayerSession ReturningPlayer(Action<GameServer.PlayerState> _player = null, DateTimeOffset? _clockStart = null)
		{
			PlayerSession session = WithSavedUser("1", "seedpassword1", _clockStart);
			if (_player != null)
			{
				// The change is applied after boot but before the title's login, so the login
				// already sees it.
				_player(Game.Server.State.Player);
			}
			if (!session.StartFromTitle())
			{
				// Disposing before throwing resets the shared clock and game for the next test.
				session.Dispose();
				throw new InvalidOperationException("the title did not finish loading:\n" + Commands.Show());
			}
			return session;
		}

		/// <summary>
		/// The title started by a logged-in device: its screen touched, its loading waited for, its start button tapped, and
		/// frames run until the title hands over; false where the title did not finish loading.
		/// </summary>
		public bool StartFromTitle()
		{
			// The result is ignored because the title-start wait below reports the failure.
			RunUntilScene("TitleScene", 1200);
			Run("frames 60");
			Run("tap CmpTitleScene.OnTouchScreen");
			if (!RunUntilTitleStarts(6000))
			{
				return false;
			}
			Run("tap CmpTitleScene.OnTapButtonHome");
			// This waits for any scene after the title, not only HomeScene.
			RunUntil(() => Application.loadedLevelName != "TitleScene", 600);
			return true;
		}

		/// <summary>From the home, a hunt started by <see cref="StartHuntFromHome"/> with the first ability deck; frames run until the hunt's result.</summary>
		public void HuntFromHome(int _stage, int _area, int _friend)
		{
			StartHuntFromHome(_stage, _area, _friend, 0);
			if (!RunUntilScene("HuntingResultScene", 30000))
			{
				throw new InvalidOperationException("the hunt did not reach its result:\n" + Commands.Show());
			}
		}

		/// <summary>
		/// From the home, a hunt started as the player starts it: the footer's hunt button, the stage, its area and the helper
		/// (the _friend-th of the list) chosen, then the decks confirmed (<see cref="ConfirmDecks"/>).
		/// </summary>
		public void StartHuntFromHome(int _stage, int _area, int _friend, int _abilityDeck)
		{
			const string Stage = "UI Root/RootObject/Script/";
			OpenStageSelect(_stage);
			Run("tap " + Stage + "StageWindow0/uiGrid_/StageItem_" + _stage);
			Run("frames 30");
			Run("tap " + Stage + "AreaWindow/uiGrid_/AreaItem_" + _area);
			Run("frames 30");
			Run("tap " + Stage + "FriendWindow/uiGrid_/FriendItem_" + _friend);
			Run("frames 120");
			ConfirmDecks(_abilityDeck);
		}

		/// <summary>From the home, the footer's hunt button, until the stage select lists the stage.</summary>
		public void OpenStageSelect(int _stage)
		{
			Run("tap UI Root/Footer/child_hunting_");
			if (!RunUntil(() => Commands.FindByPath("UI Root/RootObject/Script/StageWindow0/uiGrid_/StageItem_" + _stage) != null, 2000))
			{
				throw new InvalidOperationException("the stage select did not list the stage:\n" + Commands.Show());
			}
			Run("frames 60");
		}

		/// <summary>
		/// The stage select's decks: the first unit deck confirmed, the ability deck's right arrow tapped _abilityDeck times and
		/// that deck confirmed; frames run until the hunting scene.
		/// </summary>
		public void ConfirmDecks(int _abilityDeck)
		{
			Run("tap CmpHuntingPartySceneMain.TapGoButton");
			Run("frames 120");
			for (int i = 0; i < _abilityDeck; i++)
			{
				Run("tap UI Root/RootObject/Script/AbilityPanel/AbilityWindow/AbilityFormationAll(Clone)/cmpArrow_/rightArrow_");
				Run("frames 30");
			}
			Run("tap CmpAbilityFormationSceneMain.TapGoButton");
			if (!RunUntilScene("HuntingScene", 1200))
			{
				throw new InvalidOperationException("the hunt did not start:\n" + Commands.Show());
			}
		}

		/// <summary>Closes the hunt result's windows in turn (EXP, items, rewards, area complete, the friend request declined) until the stage select is back.</summary>
		public void LeaveHuntResult()
		{
			string[] closers = { "UI Root/Result/ExpWindow/nextButton_", "UI Root/Result/ItemWindow/completionButton_", "CmpRewardDialog.OnCloseButton", "CmpCmpleteWindow.OnTapScreen", "CmpFriendDialog.OnNegativeButton" };
			// Every closer is tapped on each round because which windows appear differs between
			// hunts. The loop is capped at 30 rounds and ends once the scene changes.
			for (int i = 0; i < 30 && Application.loadedLevelName == "HuntingResultScene"; i++)
			{
				Run("frames 200");
				foreach (string closer in closers)
				{
					Run("tap " + closer);
				}
			}
			if (!RunUntilScene("HuntingStageSelectScene", 600))
			{
				throw new InvalidOperationException("the hunt result did not lead back to the stage select:\n" + Commands.Show());
			}
		}

		/// <summary>The text the story player shows (its uGUI text, without the spacing marks).</summary>
		public static string StoryText()
		{
			GameObject text = Commands.FindByPath("UI Root/AdventurePanel/cmpWindow_/mainText_");
			// The spacing marks are invisible padding in the text and are removed so pages match
			// their plain wording.
			return text == null ? string.Empty : text.GetComponent<UnityEngine.UI.Text>().text.Replace("<size=30px><color=#00000000>.</color></size>", "").Replace("\n", "");
		}

		/// <summary>The program started on a device that has this user id and password saved (as Connector saves them).</summary>
		public static PlayerSession WithSavedUser(string _userId, string _password, DateTimeOffset? _clockStart = null)
		{
			return new PlayerSession(() =>
			{
				// Stored AES-encoded, as the game reads them.
				SaveDataManager.GetInstance().Set(SaveData.SD_STR.user_id, Encryptions.EncodeAES(_userId));
				SaveDataManager.GetInstance().Set(SaveData.SD_STR.user_password, Encryptions.EncodeAES(_password));
			}, false, _clockStart);
		}

		/// <summary>Ends the program and starts it again on the same device (its storage and server state kept); _between runs in between.</summary>
		public void Restart(Action _between = null)
		{
			// Added before Shutdown so this run's time still counts toward the clock after the
			// restart.
			elapsed_ += Time.unscaledTime;
			Game.Shutdown();
			// The same directory is used, so the device's storage survives the restart.
			Application.persistentDataPath = DataDir;
			if (_between != null)
			{
				_between();
			}
			Game.Boot(DataDir, false);
		}

		/// <summary>Runs frames until the title has loaded everything and shows its start button, at most _maxFrames.</summary>
		public bool RunUntilTitleStarts(int _maxFrames)
		{
			return RunUntil(() =>
			{
				CmpTitleScene title = Commands.FindComponent("CmpTitleScene") as CmpTitleScene;
				// The start button is active only once the title has finished loading.
				return title != null && title.buttonObj_ != null && title.buttonObj_.activeInHierarchy;
			}, _maxFrames);
		}

		/// <summary>Runs frames until the condition holds, at most _maxFrames.</summary>
		public bool RunUntil(Func<bool> _done, int _maxFrames)
		{
			// The condition is checked before each frame, and once more after the last. A limit of
			// 0 only checks it.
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
			// A scene already loaded returns true without running a frame.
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

		/// <summary>
		/// From the home: its menu's その他 (OtherMenuScene) and the menu's entry, until the entry's scene is loaded; false where
		/// it was not.
		/// </summary>
		public bool OpenFromOtherMenu(string _entry, string _scene)
		{
			Run("frames 60");
			Run("tap UI Root/right_menu/menu/etc");
			if (!RunUntilScene("OtherMenuScene", 600))
			{
				return false;
			}
			Run("frames 30");
			Run("tap UI Root/Menu/" + _entry);
			return RunUntilScene(_scene, 600);
		}

		public void Dispose()
		{
			Game.Shutdown();
			// These are static and would leak into the next test if not reset.
			GameServer.GameServer.Clock = null;
			GameServer.GameServer.RandomSeed = null;
		}
	}
}
