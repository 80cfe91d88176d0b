using System;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>The debug menu (DebugScene) and the scenes it opens.</summary>
	[Collection("player")]
	public class DebugTests
	{
		/// <summary>
		/// Prefix of the log label as "show" prints it; the log's line breaks appear as \n.
		/// </summary>
		const string OperationLog = "UI Root/DebugOperationScene/logText_: ";

		static PlayerState Server
		{
			get { return Game.Server.State.Player; }
		}

		/// <summary>The returning player logged in on the title (its start button shown), then the title's debug button.</summary>
		static PlayerSession DebugMenuFromTitle(Action<PlayerState> _player = null)
		{
			// Saved user 1 logs in on the title. The callback edits the server before the title is
			// passed.
			PlayerSession session = PlayerSession.WithSavedUser("1", "seedpassword1");
			if (_player != null)
			{
				_player(Server);
			}
			session.RunUntilScene("TitleScene", 1200);
			session.Run("frames 60");
			session.Run("tap CmpTitleScene.OnTouchScreen");
			Assert.True(session.RunUntilTitleStarts(6000), session.Run("show"));
			session.Run("tap CmpTitleScene.OnTapButtonDebug");
			Assert.True(session.RunUntilScene("DebugScene", 600), session.Run("show"));
			session.Run("frames 5");
			return session;
		}

		/// <summary>The returning player at home, then the home's debug button.</summary>
		static PlayerSession DebugMenuFromHome(Action<PlayerState> _player = null)
		{
			PlayerSession session = PlayerSession.ReturningPlayer(_player);
			// ReturningPlayer lands at the home.
			Assert.Equal("HomeScene", Application.loadedLevelName);
			session.Run("frames 120");
			session.Run("tap CmpHomeScene.OnClick_Debug");
			Assert.True(session.RunUntilScene("DebugScene", 600), session.Run("show"));
			session.Run("frames 5");
			return session;
		}

		/// <summary>From the debug menu, the operation scene: chooses the operation (its index in the list), types the value and sends it; returns the log once answered.</summary>
		static string Operate(PlayerSession _session, int _operation, string _value)
		{
			_session.Run("tap CmpDebugScene.OnTapButtonDebugOperation");
			Assert.True(_session.RunUntilScene("DebugOperationScene", 300));
			_session.Run("frames 5");
			// Index 0 is the list's default and is not chosen. In the empty-value test it sends
			// stamina, type 1.
			if (_operation != 0)
			{
				_session.Run("input CmpDebugOperationScene.typeListMenu_ " + _operation);
			}
			// null leaves the field untouched, to test the empty value.
			if (_value != null)
			{
				_session.Run("input CmpDebugOperationScene.numInputField_ " + _value);
			}
			_session.Run("tap CmpDebugOperationScene.OnTapButtonSend");
			// The wait is not asserted. On timeout the log is returned as it stands and the
			// caller's checks fail.
			_session.RunUntil(() => Commands.Show().Contains("通信成功") || Commands.Show().Contains("通信失敗"), 600);
			return _session.Run("show");
		}

		/// <summary>
		/// The title's debug button opens the menu (showing the server); the operation scene adds gold on the server; back in
		/// the menu (which, come back to, returns to its default, HomeScene) and back again, the home shows the new gold.
		/// </summary>
		[Fact]
		public void DebugMenuFromTitleAddsGoldSeenAtHome()
		{
			using (PlayerSession session = DebugMenuFromTitle(p => p.Money = 1000))
			{
				Assert.Contains("UI Root/DebugScene/serverText_: 接続先:本番", session.Run("show"));
				// 1000 + 5000 = 6000.
				string shown = Operate(session, (int)CmpDebugOperationScene.RequestType.Gold, "5000");
				Assert.Contains(OperationLog + "送信 type:4(ゴルド) value:5000\\n通信開始\\n通信成功\\n", shown);
				Assert.Equal(6000, Server.Money);

				session.Run("tap CmpDebugOperationScene.OnTapButtonBack");
				Assert.True(session.RunUntilScene("DebugScene", 300));
				session.Run("frames 5");
				session.Run("tap CmpDebugScene.OnTapButtonBack");
				Assert.True(session.RunUntilScene("HomeScene", 600), session.Run("show"));
				// The home reads the gold again once it is back, so the label shows 6000.
				Assert.True(session.RunUntil(() => Commands.Show().Contains("UI Root/status/Gold/label_now: 6000"), 1200), session.Run("show"));
			}
		}

		/// <summary>From the home: an operation sent with no value goes as 0 (the scene's own check); the server adds nothing.</summary>
		[Fact]
		public void OperationWithEmptyValueSendsZero()
		{
			using (PlayerSession session = DebugMenuFromHome(p => p.Stamina = 7))
			{
				string shown = Operate(session, 0, null);
				Assert.Contains(OperationLog + "送信 type:1(スタミナ) value:0\\n通信開始\\n通信成功\\n", shown);
				// A value of 0 leaves the stamina at 7.
				Assert.Equal(7, Server.Stamina);
			}
		}

		/// <summary>"ユニット付与" gives the unit of the master id sent; an id the master lacks is refused (the log says the call failed).</summary>
		[Fact]
		public void AddUnitGivesTheMasterUnitAndRefusesAnUnknownId()
		{
			using (PlayerSession session = DebugMenuFromHome())
			{
				int units = Server.Units.Count;
				Assert.Contains("通信成功", Operate(session, (int)CmpDebugOperationScene.RequestType.AddUnit, "5"));
				Assert.Equal(units + 1, Server.Units.Count);
				// The new unit is added last, with master id 5.
				Assert.Equal(5, Server.Units.Last().UnitId);

				session.Run("tap CmpDebugOperationScene.OnTapButtonBack");
				Assert.True(session.RunUntilScene("DebugScene", 300));
				// 999 is not in the master, so the server refuses it and the count stays.
				Assert.Contains("通信失敗", Operate(session, (int)CmpDebugOperationScene.RequestType.AddUnit, "999"));
				Assert.Equal(units + 1, Server.Units.Count);
			}
		}

		/// <summary>Each of the list's rows (every unit of the master listed, _rows of them) shows its unit's name in its label.</summary>
		static void EveryRowNamed(string _row, string _label, int _rows)
		{
			// Rows share one path, so both counts must equal _rows: the active objects, and the
			// labels in the shown text.
			Assert.Equal(_rows, EnginePlayer.AllObjects().Count(o => o.activeInHierarchy && EnginePlayer.PathOf(o) == _row));
			Assert.Equal(_rows, Regex.Matches(Commands.Show(), Regex.Escape(_row + "/" + _label + ": ")).Count);
		}

		/// <summary>
		/// The debug war party lists every unit but the player's, each named, at 0 (the shipped default); counts raised and
		/// lowered add up in the total; submit saves them and the party opens again with them; the enemy party is kept apart.
		/// </summary>
		[Fact]
		public void DebugWarPartyEditedAndSaved()
		{
			using (PlayerSession session = DebugMenuFromHome())
			{
				const string Scroll = "UI Root/DebugWarPartyScene/scrollView_/DebugWarUnitLabel(Clone)";
				session.Run("tap CmpDebugScene.OnTapButtonWarParty");
				Assert.True(session.RunUntilScene("DebugWarPartyScene", 300));
				session.Run("frames 5");
				string shown = session.Run("show");
				Assert.Contains(Scroll + "/name: 剣士", shown);
				Assert.DoesNotContain("/name: 主人公", shown);
				// 51 rows.
				EveryRowNamed(Scroll, "name", 51);
				Assert.Contains("UI Root/DebugWarPartyScene/partyNum_: 合計　0 体", shown);

				// 剣士 (the first) up twice, 弓兵 (the second) up, down, up
				session.Run("tap " + Scroll + "/up#0");
				session.Run("tap " + Scroll + "/up#0");
				session.Run("tap " + Scroll + "/up#1");
				session.Run("tap " + Scroll + "/down#1");
				// The second "down" at 0 must do nothing. Had it gone to −1, the final "up" would
				// leave 0 and a total of 2, not 2 + 1 = 3.
				session.Run("tap " + Scroll + "/down#1");
				session.Run("tap " + Scroll + "/up#1");
				shown = session.Run("show");
				Assert.Contains("UI Root/DebugWarPartyScene/partyNum_: 合計　3 体", shown);
				session.Run("tap CmpDebugWarPartyScene.OnTapBtnSubmit");
				Assert.True(session.RunUntilScene("DebugScene", 300));
				// every other unit (the tutorial's war deck, the debug defaults) at 0
				Assert.Matches("^\\{\"2\":2,\"3\":1(,\"\\d+\":0){49}\\}$", SaveDataManager.GetInstance().Get(SaveData.SD_STR.debug_war_party));
				Assert.Null(SaveDataManager.GetInstance().Get(SaveData.SD_STR.debug_war_party_enemy));

				session.Run("frames 5");
				session.Run("tap CmpDebugScene.OnTapButtonWarParty");
				Assert.True(session.RunUntilScene("DebugWarPartyScene", 300));
				session.Run("frames 5");
				shown = session.Run("show");
				// The first row reopens at its saved 2.
				Assert.Contains(Scroll + "/num: 2", shown);
				Assert.Contains("UI Root/DebugWarPartyScene/partyNum_: 合計　3 体", shown);
			}
		}

		/// <summary>
		/// The debug hunting party (a saved one naming the player at the centre): a cell's unit chosen from the list (every
		/// unit, each named); without the player the party is not saved and the scene stays; with the player again it is
		/// saved and the menu returns.
		/// </summary>
		[Fact]
		public void DebugHuntingPartySavedOnlyWithThePlayer()
		{
			using (PlayerSession session = DebugMenuFromHome())
			{
				const string Editor = "UI Root/panel_base/edit/DebugHuntingPartyEditor(Clone)/";
				const string Label = "UI Root/panel_list/Scroll View/pos_label/DebugHuntingUnitLabel(Clone)#";
				// Saved before the scene opens: unit 1 at cell 4, level 5.
				SaveDataManager.GetInstance().Set(SaveData.SD_STR.debug_hunting_party, "{\"4\":{\"id\":\"1\",\"lv\":5}}");
				session.Run("tap CmpDebugScene.OnTapButtonHuntingParty");
				Assert.True(session.RunUntilScene("DebugHuntingPartyScene", 300));
				session.Run("frames 5");
				Assert.Equal("主人公", Commands.FindByPath(Editor + "unit/text_unit_#4").GetComponent<UILabel>().text);
				Assert.Equal("5", Commands.FindByPath(Editor + "text_lv_/label#4").GetComponent<UILabel>().text);

				session.Run("tap " + Editor + "unit#0");
				Assert.Contains("pos_label/DebugHuntingUnitLabel(Clone)/text_name_: 剣士", session.Run("show"));
				// 53 rows here, against 51 in the war party.
				EveryRowNamed(Label.TrimEnd('#'), "text_name_", 53);
				// Row 1 is 剣士 (id 2), and row 0 is the player (id 1).
				session.Run("tap " + Label + "1");
				Assert.Equal("剣士", Commands.FindByPath(Editor + "unit/text_unit_#0").GetComponent<UILabel>().text);
				session.Run("tap " + Editor + "remove#4");
				session.Run("tap CmpDebugHuntingPartyScene.OnTapButtonSubmit");
				session.Run("frames 30");
				// With the player removed, submitting saves nothing and the scene does not change.
				Assert.Equal("DebugHuntingPartyScene", Application.loadedLevelName);

				session.Run("tap " + Editor + "unit#4");
				session.Run("tap " + Label + "0");
				session.Run("tap CmpDebugHuntingPartyScene.OnTapButtonSubmit");
				Assert.True(session.RunUntilScene("DebugScene", 300));
				// Units chosen from the list take level 1, so the player's saved level 5 is not
				// kept.
				Assert.Equal("{\"0\":{\"id\":\"2\",\"lv\":1},\"4\":{\"id\":\"1\",\"lv\":1}}", SaveDataManager.GetInstance().Get(SaveData.SD_STR.debug_hunting_party));
			}
		}

		/// <summary>
		/// On a device with nothing saved, the debug hunting party opens on its default party (units 2, 7, 0, 10 and 3) and
		/// the debug hunting abilities on its default list (1–6, 25, 11, 23, 24), each editor holding its master.
		/// </summary>
		[Fact]
		public void DebugHuntingScenesOpenOnTheirDefaults()
		{
			using (PlayerSession session = DebugMenuFromHome())
			{
				session.Run("tap CmpDebugScene.OnTapButtonHuntingParty");
				Assert.True(session.RunUntilScene("DebugHuntingPartyScene", 300));
				session.Run("frames 5");
				// Nine cells, read in order. An empty cell is read as −1.
				int[] units = Enumerable.Range(0, 9).Select(i => Commands.FindByPath("UI Root/panel_base/edit/DebugHuntingPartyEditor(Clone)#" + i).GetComponent<CmpDebugHuntingPartyEditor>().GetUnit())
					.Select(u => u == null ? -1 : u.id_).ToArray();
				Assert.Equal(new[] { -1, 2, -1, 7, 0, 10, -1, 3, -1 }, units);

				session.Run("tap CmpDebugHuntingPartyScene.OnTapButtonCancel");
				Assert.True(session.RunUntilScene("DebugScene", 300));
				session.Run("tap CmpDebugScene.OnTapButtonHuntingAbility");
				Assert.True(session.RunUntilScene("DebugHuntingAbilityScene", 300));
				session.Run("frames 5");
				int[] abilities = Enumerable.Range(0, 10).Select(i => Commands.FindByPath("UI Root/panel_base/edit/DebugHuntingAbilityEditor(Clone)#" + i).GetComponent<CmpDebugHuntingAbilityEditor>().GetAbility().id_).ToArray();
				Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 25, 11, 23, 24 }, abilities);
			}
		}

		/// <summary>
		/// The automatic hunt loop (DebugHuntingLevelupScene) on the debug area: each round takes a mercenary, starts, clears
		/// the waves and the area and ends the hunt. With stamina for two rounds, two are played (their gold earned) and
		/// the third start is refused for stamina, which ends the loop.
		/// </summary>
		[Fact]
		public void HuntLoopRunsTwoRoundsUntilStaminaRunsOut()
		{
			using (PlayerSession session = DebugMenuFromHome(p => { p.Stamina = 2; p.Money = 1000; }))
			{
				// The debug area's gold, read from its map, so the check holds whatever the map
				// sets.
				int gold = (int)HuntHandlers.HuntingMap(Game.Server.State, 10000)["gold"];
				session.Run("tap CmpDebugScene.OnTapButtonDebugHuntingLevelup");
				Assert.True(session.RunUntilScene("DebugHuntingLevelupScene", 300));
				session.Run("frames 5");
				session.Run("tap CmpDebugHuntingLevelupScene.OnStart");
				// Stamina 2 pays for two rounds. The wait also needs the hunt closed and no
				// loading dialog left.
				Assert.True(session.RunUntil(() => Server.Stamina == 0 && Server.Hunt == null && !Commands.Show().Contains("LoadingDialog"), 3000), session.Run("show"));
				session.Run("frames 60");
				// 1000 + 2 × gold, as the third start was refused.
				Assert.Equal(1000 + 2 * gold, Server.Money);
				Assert.Contains(Server.HuntAreas, a => a.Id == 10000 && a.Status == HuntPrepHandlers.StatusComplete);
				Assert.Null(Server.Hunt);
				Assert.DoesNotContain("LoadingDialog", session.Run("show"));
			}
		}

		/// <summary>
		/// The menu's toggles set the hunt's damage display (V2 when on) and the endless-dungeon skip; back, the skip count
		/// typed is kept (only while the skip is on), and the menu opened again shows what was set.
		/// </summary>
		[Fact]
		public void TogglesSetDamageTypeAndEndlessSkipWithItsCount()
		{
			using (PlayerSession session = DebugMenuFromHome())
			{
				UserDataManager user = Singleton<UserDataManager>.instance;
				// The damage type changes the moment the toggle does.
				session.Run("input CmpDebugScene.toggle_ true");
				Assert.Equal(UserDataManager.HuntDamageType.V2, user.HDT);
				// Typed while the skip is off, so the count must not be kept.
				session.Run("input CmpDebugScene.numInputField_ 4");
				session.Run("tap CmpDebugScene.OnTapButtonSoundTest");
				Assert.True(session.RunUntilScene("DebugSoundScene", 300));
				session.Run("tap DebugSoundScene.OnTapBackButton");
				Assert.True(session.RunUntilScene("DebugScene", 300));
				session.Run("frames 5");
				session.Run("tap CmpDebugScene.OnTapButtonBack");
				Assert.True(session.RunUntilScene("HomeScene", 600));
				// The count stayed at 0 because the skip was off, even after the trip to the sound
				// scene.
				Assert.Equal(0, user.EDS_Index);

				session.Run("frames 120");
				session.Run("tap CmpHomeScene.OnClick_Debug");
				Assert.True(session.RunUntilScene("DebugScene", 600));
				session.Run("frames 5");
				CmpDebugScene menu = (CmpDebugScene)Commands.FindComponent("CmpDebugScene");
				// The toggle's state outlives leaving the menu.
				Assert.True(menu.toggle_.isOn);
				session.Run("input CmpDebugScene.EDStoggle_ true");
				Assert.True(user.EDS);
				session.Run("input CmpDebugScene.numInputField_ 4");
				session.Run("tap CmpDebugScene.OnTapButtonBack");
				// With the skip on, going back keeps the typed 4.
				Assert.Equal(4, user.EDS_Index);
			}
		}

		/// <summary>
		/// The sound test, opened from the title before it has loaded the game's sounds: an item loads its BGM, its play
		/// button plays it (an audio source of the sound manager), stop fades it out.
		/// </summary>
		[Fact]
		public void SoundTestPlaysAndStopsABgm()
		{
			using (PlayerSession session = new PlayerSession())
			{
				// Only 30 frames on the title, so the sound test opens before the title has loaded
				// the game's sounds.
				session.RunUntilScene("TitleScene", 1200);
				session.Run("frames 30");
				session.Run("tap CmpTitleScene.OnTapButtonDebug");
				Assert.True(session.RunUntilScene("DebugScene", 600));
				session.Run("frames 5");
				const string Item = "UI Root/DebugSoundScene/items_/BGM_bgm003/";
				session.Run("tap CmpDebugScene.OnTapButtonSoundTest");
				Assert.True(session.RunUntilScene("DebugSoundScene", 300));
				// the buttons hide until the item's sound is loaded
				session.Run("frames 2");
				// Two frames in, the sound is not loaded yet.
				Assert.False(Commands.FindByPath(Item + "PlayButton").activeSelf);
				Assert.True(session.RunUntil(() => Commands.FindByPath(Item + "PlayButton").activeSelf, 600), session.Run("show"));
				Assert.Contains(Item + "NameLabel: BGM : bgm003", session.Run("show"));
				session.Run("tap " + Item + "PlayButton");
				session.Run("frames 60");
				Assert.True(Playing("bgm003"));
				session.Run("tap " + Item + "StopButton");
				// The fade-out needs the 90 frames before the source stops.
				session.Run("frames 90");
				Assert.False(Playing("bgm003"));
			}
		}

		/// <summary>Whether an audio source plays the clip of this name.</summary>
		static bool Playing(string _clip)
		{
			// EndsWith, so a clip name with anything before the given name still matches.
			return EnginePlayer.AllObjects().SelectMany(o => o.GetComponents<AudioSource>()).Any(a => a.isPlaying && a.clip != null && a.clip.name.EndsWith(_clip));
		}

		/// <summary>"Clear all": the device's saved data (the user too) and local databases are deleted and the game starts again at BootScene.</summary>
		[Fact]
		public void ClearAllReturnsToBootWithNoSavedUser()
		{
			using (PlayerSession session = DebugMenuFromHome())
			{
				// A user is saved before "Clear all".
				Assert.NotNull(SaveDataManager.GetInstance().Get(SaveData.SD_STR.user_id));
				session.Run("tap CmpDebugScene.OnTapButtonClearCash");
				Assert.True(session.RunUntilScene("BootScene", 300), session.Run("show"));
				Assert.Null(SaveDataManager.GetInstance().Get(SaveData.SD_STR.user_id));
				Assert.Null(SaveDataManager.GetInstance().Get(SaveData.SD_STR.user_password));
			}
		}
	}
}
