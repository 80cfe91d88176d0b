using System;
using GameServer;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another. These tests share the scene, the
	/// singletons and the game server's state, so they must not run side by side.
	/// </summary>
	[Collection("player")]
	public class TitleTests
	{
		/// <summary>
		/// A new player agrees to the terms, signs up, logs in, downloads the master data into the local database,
		/// and the title's start button (hidden until then) hands over to the first tutorial scene (State_1, step 0:
		/// HuntingStoryScene).
		/// </summary>
		[Fact]
		public void NewPlayerReachesFirstTutorialScene()
		{
			using (PlayerSession session = new PlayerSession())
			{
				session.RunUntilScene("TitleScene", 1200);
				session.Run("frames 60");
				session.Run("tap CmpTitleScene.OnTouchScreen");
				session.Run("frames 30");
				session.Run("tap CmpUITermsOfServiceWindow.OnClickConsentButton");
				// the start button shows only once everything has loaded: before that a tap reaches nothing
				Assert.StartsWith("not shown", session.Run("tap CmpTitleScene.OnTapButtonHome"));
				Assert.Equal("TitleScene", Application.loadedLevelName);
				// The message is the screen dump. It is taken after the wait, whether or not the
				// title started.
				Assert.True(session.RunUntilTitleStarts(6000), session.Run("show"));

				// signed up: the server's player is a new one, and the device keeps its id and password
				PlayerState player = Player.Game.Server.State.Player;
				// Id 1 is the seeded player's, so a fresh sign-up must get another.
				Assert.NotEqual(1, player.UserId);
				Assert.Equal(player.UserId.ToString(), SavedUserId());
				Assert.Equal(player.Password, SavedPassword());
				// the master data is in the local database
				Assert.Equal(Player.Game.Server.State.Seed.Masters["unit_list"].AsArray().Count, MasterUnitData.ReLoad().Count);

				session.Run("tap CmpTitleScene.OnTapButtonHome");
				// This waits for any scene change, so a wrong next scene fails on its name rather
				// than on a timeout.
				session.RunUntil(() => Application.loadedLevelName != "TitleScene", 600);
				Assert.Equal("HuntingStoryScene", Application.loadedLevelName);
			}
		}

		/// <summary>The seeded returning player (saved id and password, tutorial finished) logs in, loads the master data and is handed over to HomeScene.</summary>
		[Fact]
		public void ReturningPlayerReachesHome()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				Assert.Equal("HomeScene", Application.loadedLevelName);
			}
		}

		/// <summary>A wrong hand-over password is refused by the server; its message shows and the player stays on the title with no user.</summary>
		[Fact]
		public void HandOverWithWrongPasswordShowsServerErrorAndStays()
		{
			using (PlayerSession session = new PlayerSession())
			{
				OpenHandOverWindow(session);
				session.Run("input CmpTakeOverWindow.userCodeInput_ A2B3C4D5");
				session.Run("input CmpTakeOverWindow.passwordInput_ wrongpass");
				session.Run("tap CmpTakeOverWindow.OnClickTakeOverButton");
				session.RunUntil(() => session.Run("show").Contains("引継ぎエラー"), 600);

				string shown = session.Run("show");
				Assert.Contains("dialog: #", shown);
				Assert.Contains("引継ぎエラー / 引き継ぎIDまたはパスワードが正しくありません。", shown);
				session.Run("frames 30");
				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				session.Run("frames 60");
				Assert.Equal("TitleScene", Application.loadedLevelName);
				// A refused hand-over leaves the device with no user and the seeded player's
				// password as it was.
				Assert.Equal(0, Singleton<UserDataManager>.instance.UserId);
				Assert.Null(SavedUserId());
				Assert.Equal("seedpassword1", Player.Game.Server.State.Player.Password);
			}
		}

		/// <summary>
		/// The right hand-over code and password bring the seeded player's data to this device: the saved user becomes
		/// that player with the server's new password, the hand-over is completed at login and the title goes on to HomeScene.
		/// The device it was handed over from is refused after that (TAKEOVER_LOGIN_ALREADY_FINISHED) and stays on the title.
		/// </summary>
		[Fact]
		public void HandOverSwitchesSavedUserAndLocksTheOldDevice()
		{
			using (PlayerSession session = new PlayerSession())
			{
				OpenHandOverWindow(session);
				session.Run("input CmpTakeOverWindow.userCodeInput_ A2B3C4D5");
				session.Run("input CmpTakeOverWindow.passwordInput_ takeover1");
				session.Run("tap CmpTakeOverWindow.OnClickTakeOverButton");
				session.RunUntil(() => session.Run("show").Contains("cmpCheckDialog_/unitNameLabel_: テストユーザー"), 600);
				session.Run("frames 30");
				session.Run("tap CmpTakeOverCheckDialog.OnPositiveButton");
				session.RunUntil(() => session.Run("show").Contains("データの引継ぎが完了しました。"), 600);
				session.Run("frames 30");
				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				Assert.True(session.RunUntilTitleStarts(6000), session.Run("show"));

				PlayerState player = Player.Game.Server.State.Player;
				// The device now holds the seeded player, whose id is 1.
				Assert.Equal("1", SavedUserId());
				// The hand-over issues a new password, and the device saved that one.
				Assert.NotEqual("seedpassword1", player.Password);
				Assert.Equal(player.Password, SavedPassword());
				Assert.Equal(GameServer.PlayStatus.None, player.PlayStatus);

				session.Run("tap CmpTitleScene.OnTapButtonHome");
				session.RunUntil(() => Application.loadedLevelName != "TitleScene", 600);
				Assert.Equal("HomeScene", Application.loadedLevelName);

				// the old device, with the password it had, comes back to the title
				session.Restart(() => SaveDataManager.GetInstance().Set(SaveData.SD_STR.user_password, Encryptions.EncodeAES("seedpassword1")));
				session.RunUntilScene("TitleScene", 1200);
				session.Run("frames 60");
				session.Run("tap CmpTitleScene.OnTouchScreen");
				session.RunUntil(() => session.Run("show").Contains("ログインできません"), 600);
				Assert.Contains("既にデータ引継ぎが完了しています。", session.Run("show"));
				Assert.Equal("TitleScene", Application.loadedLevelName);
			}
		}

		/// <summary>
		/// The server refuses a login with a wrong password (ERR_SIGNUPLOGIN_INVALID_REQUEST, which Connector.LaunchError
		/// shows with its code); the player stays on the title and the saved user is kept.
		/// </summary>
		[Fact]
		public void LoginWithWrongPasswordIsRefused()
		{
			// Id 1 is the seeded player, so only the password is wrong.
			using (PlayerSession session = PlayerSession.WithSavedUser("1", "wrongpassword"))
			{
				session.RunUntilScene("TitleScene", 1200);
				session.Run("frames 60");
				session.Run("tap CmpTitleScene.OnTouchScreen");
				session.RunUntil(() => session.Run("show").Contains("エラーコード"), 600);

				Assert.Contains("エラーコード：" + ErrorCode.SignupLoginInvalidRequest, session.Run("show"));
				Assert.Equal("TitleScene", Application.loadedLevelName);
				// With no session key, the login never got through.
				Assert.Null(Player.Game.Server.State.Player.SessionKey);
				Assert.Equal("1", SavedUserId());
			}
		}

		/// <summary>
		/// A play left unfinished on the server is closed by the title before it goes on: a war battle is withdrawn
		/// (war/battle/withdraw), a hunt waiting for its result is ended (hunt/play/end); then the player reaches HomeScene.
		/// </summary>
		[Theory]
		[InlineData(GameServer.PlayStatus.NowWar)]
		[InlineData(GameServer.PlayStatus.NowHunting)]
		public void UnfinishedPlayIsClosedBeforeHome(int _playStatus)
		{
			using (PlayerSession session = PlayerSession.WithSavedUser("1", "seedpassword1"))
			{
				PlayerState player = Player.Game.Server.State.Player;
				// This is set before the title logs in, so the login finds the play unfinished.
				player.PlayStatus = _playStatus;
				if (_playStatus == GameServer.PlayStatus.NowHunting)
				{
					// This is a hunt in area 101 waiting for its result, the case the title closes
					// with hunt/play/end.
					player.Hunt = new System.Text.Json.Nodes.JsonObject { ["current_status"] = (int)HuntCurrentStatus.Result, ["hunting_map"] = new System.Text.Json.Nodes.JsonObject { ["area_id"] = 101 } };
				}
				session.RunUntilScene("TitleScene", 1200);
				session.Run("frames 60");
				session.Run("tap CmpTitleScene.OnTouchScreen");
				Assert.True(session.RunUntilTitleStarts(6000), session.Run("show"));

				Assert.Equal(GameServer.PlayStatus.None, player.PlayStatus);
				Assert.Null(player.Hunt);
				session.Run("tap CmpTitleScene.OnTapButtonHome");
				session.RunUntil(() => Application.loadedLevelName != "TitleScene", 600);
				Assert.Equal("HomeScene", Application.loadedLevelName);
			}
		}

		static void OpenHandOverWindow(PlayerSession _session)
		{
			_session.RunUntilScene("TitleScene", 1200);
			_session.Run("frames 60");
			_session.Run("tap CmpTitleScene.OnTakeOverButton");
			CmpTakeOverWindow window = Player.Commands.FindComponent("CmpTakeOverWindow") as CmpTakeOverWindow;
			// The window is in place once it sits at the origin, and no dialog may be open over it
			// when the inputs and taps come.
			Assert.True(_session.RunUntil(() => window.transform.localPosition == Vector3.zero && Dialog.DialogManager.OpenDialogs().Count == 0, 600));
		}

		static string SavedUserId()
		{
			string saved = SaveDataManager.GetInstance().Get(SaveData.SD_STR.user_id);
			// The id and password are kept AES-encoded; when nothing is saved the result is null,
			// with no decode.
			return saved == null ? null : Encryptions.DecodeAES(saved);
		}

		static string SavedPassword()
		{
			string saved = SaveDataManager.GetInstance().Get(SaveData.SD_STR.user_password);
			return saved == null ? null : Encryptions.DecodeAES(saved);
		}
	}
}
