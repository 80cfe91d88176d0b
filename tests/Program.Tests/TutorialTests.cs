using System;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>The new player's tutorial, from the sign-up on, by the taps it asks for (CmpBaseScene.TutorialNextScene).</summary>
	[Collection("player")]
	public class TutorialTests
	{
		const string StoryPanel = "UI Root/AdventurePanel/screenPanel_";
		const string NameWindow = "UI Root/NickNameSettingWindow/";

		static PlayerState Server
		{
			get { return Game.Server.State.Player; }
		}

		/// <summary>A new player signs up through the title (terms, consent) and taps its start button.</summary>
		static PlayerSession NewPlayer()
		{
			PlayerSession session = new PlayerSession();
			session.RunUntilScene("TitleScene", 1200);
			session.Run("frames 60");
			session.Run("tap CmpTitleScene.OnTouchScreen");
			session.Run("frames 30");
			session.Run("tap CmpUITermsOfServiceWindow.OnClickConsentButton");
			Assert.True(session.RunUntilTitleStarts(6000), session.Run("show"));
			session.Run("tap CmpTitleScene.OnTapButtonHome");
			Assert.True(session.RunUntil(() => Application.loadedLevelName != "TitleScene", 600), session.Run("show"));
			return session;
		}

		/// <summary>The program started again on the same device: the title's login, then its start button.</summary>
		static void Restart(PlayerSession _session)
		{
			_session.Restart();
			_session.RunUntilScene("TitleScene", 1200);
			_session.Run("frames 60");
			_session.Run("tap CmpTitleScene.OnTouchScreen");
			Assert.True(_session.RunUntilTitleStarts(6000), _session.Run("show"));
			_session.Run("tap CmpTitleScene.OnTapButtonHome");
			Assert.True(_session.RunUntil(() => Application.loadedLevelName != "TitleScene", 600), _session.Run("show"));
		}

		/// <summary>Waits for the tutorial story _scenario in the story player (its placeholder text) and reads it to its end with a tap.</summary>
		static void ReadStory(PlayerSession _session, string _scenario)
		{
			Assert.True(_session.RunUntil(() => StoryText() == "（シナリオ" + _scenario + "）", 900), _session.Run("show"));
			_session.Run("frames 30");
			_session.Run("tap " + StoryPanel);
		}

		/// <summary>Taps the object at _path once it shows and the scene's fade has ended.</summary>
		static void TapWhenShown(PlayerSession _session, string _path)
		{
			Assert.True(_session.RunUntil(() => Shown(_path) && !Singleton<FadeManager>.instance.IsFade(), 900), _session.Run("show"));
			_session.Run("tap " + _path);
		}

		static bool Shown(string _path)
		{
			GameObject obj = Commands.FindByPath(_path);
			return obj != null && obj.activeInHierarchy;
		}

		static string StoryText()
		{
			GameObject text = Commands.FindByPath("UI Root/AdventurePanel/cmpWindow_/mainText_");
			return text == null ? string.Empty : text.GetComponent<UnityEngine.UI.Text>().text.Replace("<size=30px><color=#00000000>.</color></size>", "").Replace("\n", "");
		}

		/// <summary>From the first story to the name registration: the story, the logo show (a tap), the second story.</summary>
		static void ToNameRegistration(PlayerSession _session)
		{
			Assert.Equal("HuntingStoryScene", Application.loadedLevelName);
			ReadStory(_session, "9001");
			Assert.True(_session.RunUntilScene("LogoProductionScene", 600), _session.Run("show"));
			TapWhenShown(_session, "UI Root/LogoProductionScene/TouchScreen");
			Assert.True(_session.RunUntilScene("HuntingStoryScene", 600), _session.Run("show"));
			ReadStory(_session, "9002");
			Assert.True(_session.RunUntilScene("NameRegistrationScene", 600), _session.Run("show"));
			_session.Run("frames 60");
		}

		/// <summary>Registers _name in the name window (its OK, then the confirmation's はい).</summary>
		static void RegisterName(PlayerSession _session, string _name)
		{
			_session.Run("input CmpNickNameSettingWindow.inputText_ " + _name);
			_session.Run("tap " + NameWindow + "frameInputName_/OKButton");
			_session.Run("frames 30");
			Assert.Contains("dialog: #", _session.Run("show"));
			Assert.Contains("入力確認 / 「" + _name + "」\\n\\nでよろしいですか？", _session.Run("show"));
			_session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
		}

		/// <summary>
		/// A new player, by the taps the tutorial asks for: the first story, the logo show, the second story, the name
		/// registration (an empty name gets the window's own error; the name given is saved on the server and the
		/// tutorial's state 2 with it), the third story, and the first hunt (area 101, started by the story's end, the
		/// server's tutorial state 3).
		/// </summary>
		[Fact]
		public void NewPlayerRunsTheTutorialFromTheFirstStoryToTheFirstHunt()
		{
			using (PlayerSession session = NewPlayer())
			{
				Assert.Equal(0, Server.TutorialStatus);
				ToNameRegistration(session);

				// an empty name: the window's own answer, nothing sent
				session.Run("tap " + NameWindow + "frameInputName_/OKButton");
				session.Run("frames 30");
				Assert.Contains("入力エラー / その名前で登録することはできません。", session.Run("show"));
				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				session.Run("frames 30");
				Assert.Equal("", Server.Name);

				RegisterName(session, "ハンター");
				Assert.True(session.RunUntilScene("HuntingStoryScene", 600), session.Run("show"));
				Assert.Equal("ハンター", Server.Name);
				Assert.Equal((int)TutorialState.State_2, Server.TutorialStatus);

				ReadStory(session, "9003");
				Assert.True(session.RunUntilScene("HuntingScene", 1200), session.Run("show"));
				Assert.Equal((int)TutorialState.State_3, Server.TutorialStatus);
				Assert.Equal(101, (int)Server.Hunt["hunting_map"]["area_id"]);
				// the hunt's first tutorial story
				Assert.True(session.RunUntil(() => StoryText() == "（シナリオ9004）", 1200), session.Run("show"));
			}
		}

		/// <summary>
		/// Stopped half-way, the tutorial starts again at the step the server keeps: stopped in the name registration, the
		/// first story again (state 1, step 0); stopped after the name, at the third story (state 2), not the first.
		/// </summary>
		[Fact]
		public void TutorialStoppedHalfWayResumesAtItsStep()
		{
			using (PlayerSession session = NewPlayer())
			{
				ToNameRegistration(session);
				Restart(session);
				Assert.Equal("HuntingStoryScene", Application.loadedLevelName);
				ToNameRegistration(session);
				RegisterName(session, "ハンター");
				Assert.True(session.RunUntilScene("HuntingStoryScene", 600), session.Run("show"));
				Assert.True(session.RunUntil(() => StoryText() == "（シナリオ9003）", 900), session.Run("show"));

				Restart(session);
				Assert.Equal("HuntingStoryScene", Application.loadedLevelName);
				Assert.True(session.RunUntil(() => StoryText() == "（シナリオ9003）", 900), session.Run("show"));
				Assert.Equal("ハンター", Server.Name);
			}
		}
	}
}
