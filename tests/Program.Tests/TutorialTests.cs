using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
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
		/// <summary>
		/// These are paths for the tap and drag commands; the ones ending in "/" get a child's name
		/// appended.
		/// </summary>
		const string StoryPanel = "UI Root/AdventurePanel/screenPanel_";
		const string NameWindow = "UI Root/NickNameSettingWindow/";
		const string InfoOk = "RootObject/Script/huntingTutorialUI_/infoWindow_/OkButton";
		const string FirstAbility = "UI Root/Hunting/PlayerManager/abilityScrollControl_/AbilityScroll/Scroll View/WrapContent/AbilityItem(Clone)/DragItem";
		const string UnitGrid = "RootObject/Script/unitScrollView_/Scroll View/Grid/";

		/// <summary>
		/// This is read through on each use, so every assert sees the server's state at that
		/// moment.
		/// </summary>
		static PlayerState Server
		{
			get { return Game.Server.State.Player; }
		}

		#region jobs

		/// <summary>
		/// A new player, by the taps the tutorial asks for: the first story, the logo show, the second story, the name
		/// registration (an empty name gets the window's own answer; the name is saved with the tutorial's state 2), the
		/// first hunt (ウーダー moved left, the notes read, リアーネ moved right, won) and its result; the ability learning
		/// (鉄鉱石 consumed, パワースラッシュ learned: the server takes the tutorial to 8), the first ability deck (the
		/// server takes it to 9); the second hunt's lessons (the ability dropped on an enemy, then held until charged and
		/// dropped), lost to the forest's lord; the third hunt, won (見習い兵 and 剣士 dropped); ウーダー strengthened with
		/// 見習い兵, the only unit the lesson lets a tap reach (one on 剣士 selects nothing; the server takes the tutorial
		/// to 19), the first gacha (to 20), the party (to End), and home.
		/// </summary>
		[Fact]
		public void NewPlayerRunsTheTutorialFromSignUpToHome()
		{
			using (PlayerSession session = NewPlayer())
			{
				// 0 means no tutorial step has reached the server yet.
				Assert.Equal(0, Server.TutorialStatus);
				ToNameRegistration(session);

				// an empty name: the window's own answer, nothing sent
				session.Run("tap " + NameWindow + "frameInputName_/OKButton");
				session.Run("frames 30");
				Assert.Contains("入力エラー / その名前で登録することはできません。", session.Run("show"));
				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				session.Run("frames 30");
				// The server's name is still empty, which shows the refused name was never sent.
				Assert.Equal("", Server.Name);

				RegisterName(session, "ハンター");
				Assert.True(session.RunUntilScene("HuntingStoryScene", 600), session.Run("show"));
				Assert.Equal("ハンター", Server.Name);
				// The name registration moves the server's tutorial to state 2 along with the
				// name.
				Assert.Equal((int)TutorialState.State_2, Server.TutorialStatus);

				FirstHunt(session);
				Assert.Equal((int)TutorialState.State_7, Server.TutorialStatus);
				Assert.Equal(HuntPrepHandlers.StatusComplete, Server.HuntAreas.Find(a => a.Id == 101).Status);

				AbilityLearning(session);
				Assert.Contains(Server.Abilities, a => a.Id == 11);
				Assert.Equal((int)TutorialState.State_8, Server.TutorialStatus);

				// the ability deck: the panel the tutorial points at, the learned ability onto the first slot, OK
				Assert.True(session.RunUntilScene("HuntingAbilityFormationScene", 1200), session.Run("show"));
				ReadStory(session, "9016");
				TapWhenShown(session, "UI Root/RootObject/Script/Formation/TutorialPanel/FormationButton");
				Assert.True(session.RunUntilScene("AbilityFormationScene", 600), session.Run("show"));
				session.Run("frames 300");
				SetFirstAbility(session, "パワースラッシュ");
				session.Run("tap CmpFooterMenu.OnClick_Ok");
				Assert.True(session.RunUntilScene("HuntingAbilityFormationScene", 600), session.Run("show"));
				Assert.Equal(11, Server.AbilityDecks.Find(d => d.DeckId == 0).Abilities[0]);
				Assert.Equal((int)TutorialState.State_9, Server.TutorialStatus);
				ReadStory(session, "9017");

				// the second hunt (area 102): the ability dropped on an enemy, then the lesson's story
				Assert.True(session.RunUntilScene("HuntingStoryScene", 600), session.Run("show"));
				ReadStory(session, "9018");
				Assert.True(session.RunUntilScene("HuntingScene", 1200), session.Run("show"));
				Assert.Equal(102, (int)Server.Hunt["hunting_map"]["area_id"]);
				ReadStory(session, "9019");
				// The drops below are tried only once the lesson is at state 10, step 1.
				Assert.True(session.RunUntil(() => Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_10, 1), 600), session.Run("show"));
				// dropped once it is ready (its cool time run out): the lesson goes on
				for (int i = 0; i < 30 && Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_10, 1); i++)
				{
					// There are at most 30 drops, 60 frames apart; a drop that leaves the step at
					// 1 is simply tried again.
					UseAbilityOnEnemy(session);
					session.Run("frames 60");
				}
				ReadStory(session, "9020");
				Assert.True(session.RunUntil(() => Server.TutorialStatus == (int)TutorialState.State_11, 3000), session.Run("show"));
				ReadStory(session, "9021");
				TapWhenShown(session, InfoOk);
				ReadStory(session, "9022");
				// the charge lesson: the ability held until its gauge is full, then dropped on an enemy
				ChargeAbilityOntoEnemy(session);
				ReadStory(session, "9023");
				Assert.True(session.RunUntil(() => Server.TutorialStatus == (int)TutorialState.State_12, 3000), session.Run("show"));
				ReadStory(session, "9024");
				TapWhenShown(session, InfoOk);
				ReadStory(session, "9025");
				// the forest's lord beats the party: the hunt ends, the tutorial goes on with the next story
				Assert.True(session.RunUntilScene("HuntingStoryScene", 6000), session.Run("show"));
				Assert.Equal((int)TutorialState.State_13, Server.TutorialStatus);
				ReadStory(session, "9026");
				Assert.True(session.RunUntilScene("HuntingScene", 1200), session.Run("show"));
				Assert.Equal(103, (int)Server.Hunt["hunting_map"]["area_id"]);

				// the third hunt: the notes between the waves read, won
				ReadStory(session, "9027");
				// State 15 reads 9028 and 9029 around its note; state 16 reads 9030 and 9031.
				foreach (TutorialState state in new[] { TutorialState.State_15, TutorialState.State_16 })
				{
					Assert.True(session.RunUntil(() => Server.TutorialStatus == (int)state, 3000), session.Run("show"));
					ReadStory(session, state == TutorialState.State_15 ? "9028" : "9030");
					TapWhenShown(session, InfoOk);
					ReadStory(session, state == TutorialState.State_15 ? "9029" : "9031");
				}
				Assert.True(session.RunUntil(() => Server.TutorialStatus == (int)TutorialState.State_17, 3000), session.Run("show"));
				ReadStory(session, "9032");
				TapWhenShown(session, InfoOk);
				HuntResult(session);
				Assert.Equal((int)TutorialState.State_18, Server.TutorialStatus);
				Assert.Equal(HuntPrepHandlers.StatusComplete, Server.HuntAreas.Find(a => a.Id == 103).Status);
				ReadStory(session, "9033");

				// the rare gacha's pool narrowed to 魔術師, a unit the player never had (its result shows it as new)
				JsonObject rare = Game.Server.State.Seed.Gachas.OfType<JsonObject>().First(g => (int)g["gashapon_id"] == 2);
				// With one entry at rate 1, the single draw can only give unit 4. It is set before
				// the gacha scene is reached, so the draw uses it.
				rare["pool"] = new JsonArray(new JsonObject { ["unit_id"] = 4, ["rate"] = 1 });

				// unit strengthening: ウーダー, then 見習い兵 fed to it
				Assert.True(session.RunUntilScene("UnitStrengthenScene", 1200), session.Run("show"));
				ReadStory(session, "9034");
				TapWhenShown(session, UnitGrid + "0");
				ReadStory(session, "9035");
				TapWhenShown(session, "RootObject/Script/SelectWindow/Window/Button/UnitButton");
				Assert.True(session.RunUntilScene("UnitStrengthenUnitSelectScene", 600), session.Run("show"));
				ReadStory(session, "9036");
				// only 見習い兵 takes a tap: the lesson took the other units' colliders, so a tap on 剣士 selects nothing
				CmpUnitItem swordsman = EnginePlayer.AllObjects().Select(o => o.GetComponent<CmpUnitItem>()).First(u => u != null && u.data_ != null && u.data_.master_.name_ == "剣士" && u.gameObject.activeInHierarchy);
				Assert.Contains("no collider", session.Run("tap " + EnginePlayer.PathOf(swordsman.gameObject)));
				Assert.False(swordsman.sprite_select_.gameObject.activeSelf);
				TapWhenShown(session, UnitGrid + "2");
				TapWhenShown(session, "RootObject/Script/Panel/GoUnitStrengthenButton");
				Assert.True(session.RunUntilScene("UnitStrengthenExeScene", 600), session.Run("show"));
				TapWhenShown(session, "RootObject/Script/StrengthenButton");
				ReadStory(session, "9037");
				// Unit 3 is strengthened to level 3 and unit 4 is consumed, while 剣士 is still
				// owned.
				Assert.Equal(3, Server.Units.Find(u => u.Id == 3).Lv);
				Assert.DoesNotContain(Server.Units, u => u.Id == 4);
				Assert.Contains(Server.Units, u => u.Id == swordsman.data_.partyId_);
				Assert.Equal((int)TutorialState.State_19, Server.TutorialStatus);

				// the first gacha: one draw of the rare gacha with the five stones
				Assert.True(session.RunUntilScene("GatshaScene", 1200), session.Run("show"));
				// The count is read before the draw, which must cost exactly 5 stones.
				int stones = Server.Sstone;
				ReadStory(session, "9038");
				TapWhenShown(session, "UI Root/MainWindow/0/PlayButton/Stone/One");
				TapWhenShown(session, "UI Root/GatshaConfirmationWindow(Clone)/Window/YesButton");
				Assert.True(session.RunUntilScene("GatshaResultScene", 600), session.Run("show"));
				Assert.Equal(stones - 5, Server.Sstone);
				Assert.Equal((int)TutorialState.State_20, Server.TutorialStatus);
				Assert.True(session.RunUntil(() => session.Run("show").Contains("UI Root/GetNewUnit(Clone)/label_unitName_: 魔術師"), 5000), session.Run("show"));
				session.Run("tap CmpGetNewUnit.CreateUnitInfo");
				session.Run("tap CmpUnitInfoWindow.OnTap_Close");
				ReadStory(session, "9039");

				// the party: the unit outside it placed on the cell the tutorial points at, OK
				Assert.True(session.RunUntilScene("HuntingPartyScene", 1200), session.Run("show"));
				ReadStory(session, "9040");
				TapWhenShown(session, "UI Root/RootObject/Script/Party/TutorialPanel/FormationButton");
				Assert.True(session.RunUntilScene("HuntingPartyFormationScene", 600), session.Run("show"));
				ReadStory(session, "9041");
				session.Run("frames 60");
				PlaceUnit(session, 5);
				session.Run("tap CmpFooterMenu.OnClick_Ok");
				Assert.True(session.RunUntilScene("HuntingPartyScene", 600), session.Run("show"));
				// The cell checked is the one PlaceUnit dropped on, since both use
				// tutorial_setItemIndex.
				Assert.Equal(5, Server.Parties.Find(p => p.DeckId == 0).Cells[CmpHuntingPartyFormationSceneMain.tutorial_setItemIndex].Id);
				Assert.Equal((int)TutorialState.End, Server.TutorialStatus);
				ReadStory(session, "9042");

				Assert.True(session.RunUntilScene("HomeScene", 1200), session.Run("show"));
				Assert.Equal(TutorialState.End, Singleton<UserDataManager>.instance.tutorial.State);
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
				// This restart is stopped before the name was sent, so it lands in the first story
				// and the way to the name is walked again.
				Restart(session);
				Assert.Equal("HuntingStoryScene", Application.loadedLevelName);
				ToNameRegistration(session);
				RegisterName(session, "ハンター");
				Assert.True(session.RunUntilScene("HuntingStoryScene", 600), session.Run("show"));
				Assert.True(session.RunUntil(() => PlayerSession.StoryText() == "（シナリオ9003）", 900), session.Run("show"));

				Restart(session);
				Assert.Equal("HuntingStoryScene", Application.loadedLevelName);
				// After the name the server keeps state 2, so the restart skips straight to 9003
				// instead of 9001.
				Assert.True(session.RunUntil(() => PlayerSession.StoryText() == "（シナリオ9003）", 900), session.Run("show"));
				Assert.Equal("ハンター", Server.Name);
			}
		}

		#endregion

		#region steps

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
			Assert.True(_session.StartFromTitle(), _session.Run("show"));
			Assert.NotEqual("TitleScene", Application.loadedLevelName);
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
			Assert.Contains("入力確認 / 「" + _name + "」\\n\\nでよろしいですか？", _session.Run("show"));
			_session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
		}

		/// <summary>
		/// The first hunt (area 101, three waves) from its story to its result: ウーダー moved one square left, リアーネ one
		/// square right, the notes between the waves read, the result's windows closed.
		/// </summary>
		static void FirstHunt(PlayerSession _session)
		{
			ReadStory(_session, "9003");
			Assert.True(_session.RunUntilScene("HuntingScene", 1200), _session.Run("show"));
			Assert.Equal((int)TutorialState.State_3, Server.TutorialStatus);
			Assert.Equal(101, (int)Server.Hunt["hunting_map"]["area_id"]);
			ReadStory(_session, "9004");
			MoveUnit(_session, "ウーダー", -1);
			ReadStory(_session, "9005");
			Assert.True(_session.RunUntil(() => Server.TutorialStatus == (int)TutorialState.State_4, 3000), _session.Run("show"));
			ReadStory(_session, "9006");
			Assert.Contains("infoWindow_/Window/HeaderBg/HeaderTitle: 移動について", ShowWhen(_session, "移動について"));
			TapWhenShown(_session, InfoOk);
			ReadStory(_session, "9007");
			MoveUnit(_session, "リアーネ", 1);
			ReadStory(_session, "9008");
			Assert.True(_session.RunUntil(() => Server.TutorialStatus == (int)TutorialState.State_5, 3000), _session.Run("show"));
			ReadStory(_session, "9009");
			TapWhenShown(_session, InfoOk);
			ReadStory(_session, "9010");
			Assert.True(_session.RunUntil(() => Server.TutorialStatus == (int)TutorialState.State_6, 3000), _session.Run("show"));
			ReadStory(_session, "9011");
			TapWhenShown(_session, InfoOk);

			HuntResult(_session);
		}

		/// <summary>A won hunt's result, its windows closed, to the tutorial's next story.</summary>
		static void HuntResult(PlayerSession _session)
		{
			Assert.True(_session.RunUntilScene("HuntingResultScene", 1200), _session.Run("show"));
			// the windows in turn: EXP, items (a new unit's window and its info among them), rewards, area complete
			// each window's component and what closes it (its button's path where it has one)
			(string window, string tap)[] closers = { ("CmpUnitInfoWindow", "CmpUnitInfoWindow.OnTap_Close"), ("CmpGetNewUnit", "CmpGetNewUnit.CreateUnitInfo_Hunt"),
				("CmpHuntResultExpWindow", "UI Root/Result/ExpWindow/nextButton_"), ("CmpHuntResultItemWindow", "UI Root/Result/ItemWindow/completionButton_"),
				("CmpRewardDialog", "CmpRewardDialog.OnCloseButton"), ("CmpCmpleteWindow", "CmpCmpleteWindow.OnTapScreen") };
			// This allows up to 30 rounds of 200 frames and ends as soon as the scene leaves
			// HuntingResultScene.
			for (int i = 0; i < 30 && Application.loadedLevelName == "HuntingResultScene"; i++)
			{
				_session.Run("frames 200");
				// The first shown window in list order is closed. The unit info comes before the
				// new-unit window, so when both show, the info is closed first.
				var closer = closers.FirstOrDefault(c => Shown(Commands.FindComponent(c.window)));
				// The default tuple, used when nothing is shown, has a null tap, so the round just
				// waits.
				if (closer.tap != null)
				{
					_session.Run("tap " + closer.tap);
				}
			}
			Assert.True(_session.RunUntilScene("HuntingStoryScene", 1200), _session.Run("show"));
		}

		/// <summary>
		/// AbilityLearningScene's tutorial: the first material chosen, decided, counted up to all the player has with the
		/// plus button, consumed; the result closed by touches.
		/// </summary>
		static void AbilityLearning(PlayerSession _session)
		{
			ReadStory(_session, "9012");
			Assert.True(_session.RunUntilScene("AbilityLearningScene", 1200), _session.Run("show"));
			ReadStory(_session, "9013");
			TapWhenShown(_session, "UI Root/MaterialScrollView/Grid/MaterialItem(Clone)");
			TapWhenShown(_session, "UI Root/AbilityLearningPanel/Button/GoUnitStrengthenButton");
			ReadStory(_session, "9014");
			// Shown is true only once the learning button is enabled, so the plus is tapped until
			// that happens, at most 20 times.
			for (int i = 0; i < 20 && !Shown("UI Root/AbilityLearningWindow/Window/LearningButton"); i++)
			{
				TapWhenShown(_session, "UI Root/AbilityLearningWindow/Window/Plus");
				_session.Run("frames 5");
			}
			TapWhenShown(_session, "UI Root/AbilityLearningWindow/Window/LearningButton");
			Assert.True(_session.RunUntil(() => Shown("UI Root/ResultWindow"), 900), _session.Run("show"));
			// touches show the result's text at once, then close it (the window keeps the clock's time)
			for (int i = 0; i < 500 && Shown("UI Root/ResultWindow"); i++)
			{
				_session.Run("frames 20");
				_session.Run("touch UI Root/ResultWindow");
			}
			ReadStory(_session, "9015");
		}

		/// <summary>Waits for the tutorial story _scenario in the story player (its placeholder text) and reads it to its end with a tap.</summary>
		static void ReadStory(PlayerSession _session, string _scenario)
		{
			Assert.True(_session.RunUntil(() => PlayerSession.StoryText() == "（シナリオ" + _scenario + "）", 900), _session.Run("show"));
			_session.Run("frames 30");
			_session.Run("tap " + StoryPanel);
		}

		/// <summary>Drags the party's unit _name one square along x (the hunt's move lesson), from where it stands.</summary>
		static void MoveUnit(PlayerSession _session, string _name, int _dx)
		{
			const string Units = "Field/UnitManager/PartyUnits/PartyUnit_";
			Battle.CmpBattleUnitBase unit = Commands.FindByPath(Units + _name).GetComponent<Battle.CmpBattleUnitBase>();
			// The target is one square along x; the row stays the unit's own y.
			int x = unit.currentPos_.x + _dx;
			// Drag returns an empty string when it went through; any other text fails the assert.
			Assert.Equal("", _session.Run("drag " + Units + _name + " to Field/Squares/New Game Object/square_" + unit.currentPos_.y + "_" + x));
			// The move is done only when the unit's own position reaches x.
			Assert.True(_session.RunUntil(() => unit.currentPos_.x == x, 300), _session.Run("show"));
		}

		/// <summary>Drags the ability list's first ability onto the first enemy standing (the hunt's ability lesson).</summary>
		static void UseAbilityOnEnemy(PlayerSession _session)
		{
			Assert.Equal("", _session.Run("drag " + FirstAbility + " -> " + EnemySquare(_session)));
		}

		/// <summary>
		/// Holds the ability list's first ability until its charge is full (the tutorial's next step), then drags it onto
		/// the first enemy standing, in one touch.
		/// </summary>
		static void ChargeAbilityOntoEnemy(PlayerSession _session)
		{
			// The hold starts only at state 11, step 3.
			Assert.True(_session.RunUntil(() => Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 3), 600), _session.Run("show"));
			_session.Run("frames 30");
			// dropped where the enemy stands once the charge is full (it may have moved meanwhile)
			Assert.Equal("", _session.Run("hold " + FirstAbility + " 120 -> " + EnginePlayer.PathOf(Enemy(_session).gameObject)));
			// The tutorial must be at step 5 right after the hold; this is checked at once, with
			// no wait.
			Assert.True(Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 5), _session.Run("show"));
		}

		/// <summary>The square the first enemy standing stands on.</summary>
		static string EnemySquare(PlayerSession _session)
		{
			Battle.CmpBattleUnitBase enemy = Enemy(_session);
			return "Field/Squares/New Game Object/square_" + enemy.currentPos_.y + "_" + enemy.currentPos_.x;
		}

		/// <summary>The first enemy standing.</summary>
		static Battle.CmpBattleUnitBase Enemy(PlayerSession _session)
		{
			Battle.CmpBattleUnitBase enemy = null;
			foreach (GameObject obj in EnginePlayer.AllObjects())
			{
				Battle.CmpBattleUnitBase unit = obj.GetComponent<Battle.CmpBattleUnitBase>();
				// The enemy == null check keeps the first match; later units are still visited but
				// ignored.
				if (enemy == null && unit != null && unit.unitType_ == Battle.UnitType.Enemy && !unit.CheckIsDeath())
				{
					enemy = unit;
				}
			}
			Assert.True(enemy != null, _session.Run("show"));
			return enemy;
		}

		/// <summary>Drags the ability _name from the ability list onto the deck's first slot (AbilityFormationScene).</summary>
		static void SetFirstAbility(PlayerSession _session, string _name)
		{
			const string Item = "UI Root/RootObject/Script/scrollView_/Scroll View/AbilityListItem(Clone)";
			// The list items share one path, so the ability is found by its index among the active
			// ones and addressed as path#index.
			int index = EnginePlayer.AllObjects().Where(o => o.activeInHierarchy && EnginePlayer.PathOf(o) == Item).ToList()
				.FindIndex(o => o.GetComponent<CmpAbilityListItem>().data_.master_.name_ == _name);
			Assert.True(index >= 0, _session.Run("show"));
			Assert.Equal("", _session.Run("drag " + Item + "#" + index + " to UI Root/RootObject/Script/cmpMyFormation_/Ability1"));
		}

		/// <summary>Drags the player's unit (its party id) from the unit list onto the party's cell the tutorial points at.</summary>
		static void PlaceUnit(PlayerSession _session, int _partyId)
		{
			CmpUnitItem item = EnginePlayer.AllObjects().Select(o => o.GetComponent<CmpUnitItem>())
				.FirstOrDefault(u => u != null && u.data_ != null && u.data_.partyId_ == _partyId && u.gameObject.activeInHierarchy);
			Assert.True(item != null, _session.Run("show"));
			string cell = "UI Root/RootObject/Script/Left/UnitFormation" + CmpHuntingPartyFormationSceneMain.tutorial_setItemIndex + "/Ground";
			Assert.Equal("", _session.Run("drag " + EnginePlayer.PathOf(item.gameObject) + " to " + cell));
		}

		/// <summary>Taps the object at _path once it shows (a button, once it takes clicks) and the scene's fade has ended.</summary>
		static void TapWhenShown(PlayerSession _session, string _path)
		{
			// This waits for the fade to end as well, not only for the object.
			Assert.True(_session.RunUntil(() => Shown(_path) && !Singleton<FadeManager>.instance.IsFade(), 900), _session.Run("show"));
			_session.Run("tap " + _path);
		}

		/// <summary>A window is shown: active, and not moved off the screen (CmpNewUnitControl.SetVisible).</summary>
		static bool Shown(Component _window)
		{
			// A window is hidden by moving its parent off the screen, so being active alone is not
			// enough.
			return _window != null && _window.gameObject.activeInHierarchy && _window.transform.parent.localPosition.x == 0f;
		}

		static bool Shown(string _path)
		{
			GameObject obj = Commands.FindByPath(_path);
			UIButton button = obj == null ? null : obj.GetComponent<UIButton>();
			// An object without a UIButton counts as shown once active; a button also needs
			// isEnabled.
			return obj != null && obj.activeInHierarchy && (button == null || button.isEnabled);
		}

		/// <summary>What show prints once it contains _text.</summary>
		static string ShowWhen(PlayerSession _session, string _text)
		{
			// Show is run again after the wait, so the text returned is the screen after the
			// match.
			Assert.True(_session.RunUntil(() => Commands.Show().Contains(_text), 900), _session.Run("show"));
			return _session.Run("show");
		}

		#endregion
	}
}
