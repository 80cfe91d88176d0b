using System.Collections.Generic;
using System.Text.Json.Nodes;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>Hunting preparation: stage select, parties, ability decks, the story player and the scenario re-read.</summary>
	[Collection("player")]
	public class HuntPrepTests
	{
		/// <summary>
		/// Every path below starts under the scene's script root. The stage item is always the
		/// first story stage, and area and friend items take their id or index appended.
		/// </summary>
		const string Scene = "UI Root/RootObject/Script/";
		const string StageItem = Scene + "StageWindow0/uiGrid_/StageItem_1";
		const string AreaItem = Scene + "AreaWindow/uiGrid_/AreaItem_";
		const string FriendItem = Scene + "FriendWindow/uiGrid_/FriendItem_";

		/// <summary>
		/// Read afresh on each access, so an assertion sees the server's state at that moment and
		/// not a copy taken earlier.
		/// </summary>
		static PlayerState Server
		{
			get { return Game.Server.State.Player; }
		}

		/// <summary>The returning player, logged in, opens the stage select with the footer's hunt button and waits until its stages are listed.</summary>
		static PlayerSession StageSelect()
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			// The stage select is opened from the home footer, so the login must have reached
			// HomeScene first.
			Assert.Equal("HomeScene", Application.loadedLevelName);
			// Gives the home time to settle before the footer is tapped.
			session.Run("frames 300");
			session.OpenStageSelect(1);
			return session;
		}

		/// <summary>Chooses the first story stage and one of its areas.</summary>
		static void ChooseArea(PlayerSession _session, int _areaId)
		{
			_session.Run("tap " + StageItem);
			// Each tap is followed by frames so the next window is open before it is tapped.
			_session.Run("frames 30");
			_session.Run("tap " + AreaItem + _areaId);
			_session.Run("frames 30");
		}

		/// <summary>Chooses the first story stage's area, the _friend-th helper and the first unit deck: the ability decks are shown.</summary>
		static void ToAbilityDecks(PlayerSession _session, int _areaId, int _friend)
		{
			ChooseArea(_session, _areaId);
			_session.Run("tap " + FriendItem + _friend);
			_session.Run("frames 120");
			_session.Run("tap CmpHuntingPartySceneMain.TapGoButton");
			_session.Run("frames 120");
		}

		/// <summary>
		/// A stage, an area and a friend chosen, the first unit deck and the first ability deck confirmed: the server spends
		/// the area's stamina, the hunt is on with that friend, and the game asks for the hunting scene.
		/// </summary>
		[Fact]
		public void StartHuntWithFriend()
		{
			using (PlayerSession session = StageSelect())
			{
				ChooseArea(session, 101);
				session.Run("tap " + FriendItem + "0");
				session.Run("frames 120");
				// Friend 0's unit shows in the deck's UnitSmallState5 cell, before the unit deck
				// is confirmed.
				Assert.Contains("PartyWindow/AllPartyUnit(Clone)/Scroll View/Grid/PartyUnit0/objRight_/UnitSmallState5/label_name_: リオ", session.Run("show"));
				session.Run("tap CmpHuntingPartySceneMain.TapGoButton");
				session.Run("frames 120");
				session.Run("tap CmpAbilityFormationSceneMain.TapGoButton");
				// This waits for any scene change rather than for HuntingScene, so a wrong scene
				// fails on the equality below with its name.
				Assert.True(session.RunUntil(() => Application.loadedLevelName != "HuntingStageSelectScene", 1200), session.Run("show"));

				Assert.Equal("HuntingScene", Application.loadedLevelName);
				// The seeded player has 22 stamina and area 101 costs 5, which leaves 17.
				Assert.Equal(22 - 5, Server.Stamina);
				Assert.Equal(GameServer.PlayStatus.NowHunting, Server.PlayStatus);
				// The first helper listed, friend 0, is user 2 on the server.
				Assert.Equal(2, (int)Server.Hunt["friend"]["user_id"]);
				Assert.Equal(101, (int)Server.Hunt["hunting_map"]["area_id"]);
			}
		}

		/// <summary>The second ability deck, never saved, shows "---" in its slots; the hunt started with it holds no ability.</summary>
		[Fact]
		public void StartHuntWithNeverSavedAbilityDeck()
		{
			using (PlayerSession session = StageSelect())
			{
				ToAbilityDecks(session, 101, 0);
				// The right arrow moves the ability deck from the first to the second.
				session.Run("tap " + Scene + "AbilityPanel/AbilityWindow/AbilityFormationAll(Clone)/cmpArrow_/rightArrow_");
				session.Run("frames 30");
				Assert.Contains("Grid/AbilityFormation1/AbilityData0/label_Name_: ---", session.Run("show"));
				session.Run("tap CmpAbilityFormationSceneMain.TapGoButton");
				Assert.True(session.RunUntilScene("HuntingScene", 1200), session.Run("show"));

				// A deck never saved yields an empty ability array, not a missing one.
				Assert.Empty((JsonArray)Server.Hunt["abilities"]);
			}
		}

		/// <summary>An area costing more stamina than the player has: the stage select's own check answers, nothing is spent.</summary>
		[Fact]
		public void AreaCostingMoreStaminaThanLeftIsRefused()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				// Set before the stage select loads, so the client already sees 3 against the
				// area's cost of 5 and refuses it itself.
				Server.Stamina = 3;
				session.Run("scene HuntingStageSelectScene");
				Assert.True(session.RunUntil(() => Commands.FindByPath(StageItem) != null, 2000));
				session.Run("frames 60");
				ChooseArea(session, 101);

				string shown = session.Run("show");
				Assert.Contains("スタミナが不足しています。 [negative:戻る] [positive:回復へ]", shown);
				// The friend window never opened, so the flow stopped at the area.
				Assert.DoesNotContain("FriendWindow/topicLabel_", shown);
				Assert.Equal(3, Server.Stamina);
				Assert.Null(Server.Hunt);
			}
		}

		/// <summary>
		/// Stamina spent elsewhere after the stage select loaded: the server refuses the start (5004), the game says so and
		/// goes back to the ability decks; nothing is spent and no hunt starts.
		/// </summary>
		[Fact]
		public void StartRefusedByServerForStamina()
		{
			using (PlayerSession session = StageSelect())
			{
				ToAbilityDecks(session, 101, 1);
				// Set after the client read the stamina: its own check passes and only the server
				// sees 2, which is below the cost of 5.
				Server.Stamina = 2;
				session.Run("tap CmpAbilityFormationSceneMain.TapGoButton");
				// A fixed wait, since the scene is expected to stay where it is.
				session.Run("frames 300");

				Assert.Equal("HuntingStageSelectScene", Application.loadedLevelName);
				Assert.Contains("スタミナが不足しています。", session.Run("show"));
				Assert.Equal(2, Server.Stamina);
				Assert.Null(Server.Hunt);
				// The status stays None, so the refusal left no half-started hunt.
				Assert.Equal(GameServer.PlayStatus.None, Server.PlayStatus);
			}
		}

		/// <summary>
		/// The delegated clear of a completed area: confirmed in its dialog, the deck chosen; the server spends the stamina and
		/// grants gold, EXP and the drops at once, and the game asks for the result scene.
		/// </summary>
		[Fact]
		public void DelegateCompletedArea()
		{
			using (PlayerSession session = StageSelect())
			{
				// The iron count is read first because only the one dropped unit is asserted, not
				// the seeded amount.
				int iron = Server.Materials.Find(m => m.Id == 1).Num;
				session.Run("tap " + StageItem);
				session.Run("frames 30");
				session.Run("tap " + AreaItem + "101/autoBtn_");
				session.Run("frames 30");
				Assert.Contains("委任 森の入口", session.Run("show"));
				session.Run("tap " + Scene + "cmpDelegationDialog_/positiveButton_");
				session.Run("frames 60");
				session.Run("tap CmpHuntingPartySceneMain.TapGoButton");
				Assert.True(session.RunUntil(() => Application.loadedLevelName != "HuntingStageSelectScene", 1200), session.Run("show"));

				Assert.Equal("HuntingResultScene", Application.loadedLevelName);
				Assert.Equal(22 - 5, Server.Stamina);
				// The seeded money is 5000 and the area grants 150 gold. Unit 1's EXP is 1000 plus
				// 60.
				Assert.Equal(5000 + 150, Server.Money);
				Assert.Equal(1000 + 60, Server.Units.Find(u => u.Id == 1).Exp);
				Assert.Equal(iron + 1, Server.Materials.Find(m => m.Id == 1).Num);
				// A delegated clear settles at once and leaves no hunt open.
				Assert.Null(Server.Hunt);
			}
		}

		/// <summary>
		/// Only a completed area offers delegation; one the server no longer counts as completed is refused there, the
		/// game's error dialog shows the code, and nothing is spent.
		/// </summary>
		[Fact]
		public void DelegationOfAreaNotCompletedIsRefused()
		{
			using (PlayerSession session = StageSelect())
			{
				session.Run("tap " + StageItem);
				session.Run("frames 30");
				// the delegation button shows only on completed areas; area 102 is open but not completed
				Assert.False(Commands.FindByPath(AreaItem + "102/autoBtn_").activeInHierarchy);
				// The status changes on the server after the client listed 101 with its button, so
				// only the server's check can refuse it.
				Server.HuntAreas.Find(a => a.Id == 101).Status = HuntPrepHandlers.StatusClear;
				session.Run("tap " + AreaItem + "101/autoBtn_");
				session.Run("frames 30");
				session.Run("tap " + Scene + "cmpDelegationDialog_/positiveButton_");
				session.Run("frames 60");
				session.Run("tap CmpHuntingPartySceneMain.TapGoButton");
				session.Run("frames 120");
				Assert.Equal("HuntingStageSelectScene", Application.loadedLevelName);
				Assert.Contains("エラーコード：18011", session.Run("show"));
				// Stamina and money are still the seeded 22 and 5000.
				Assert.Equal(22, Server.Stamina);
				Assert.Equal(5000, Server.Money);
			}
		}
	
		/// <summary>An area's info button opens its window: the area's clear condition and its drops (森の入口: two materials), a drop held named; its close button closes it.</summary>
		[Fact]
		public void AreaInfoWindowListsItsDrops()
		{
			using (PlayerSession session = StageSelect())
			{
				session.Run("tap " + StageItem);
				session.Run("frames 30");
				session.Run("tap " + AreaItem + "101/infoBtn_");
				session.Run("frames 120");
				Assert.Contains(Scene + "infoWindow_/completeConditionText1_: 全ウェーブを突破する", session.Run("show"));
				Assert.NotNull(Commands.FindByPath(Scene + "infoWindow_/gridContent_/DropItem_0"));
				Assert.NotNull(Commands.FindByPath(Scene + "infoWindow_/gridContent_/DropItem_1"));
				// A missing third item proves the area has exactly two drops.
				Assert.Null(Commands.FindByPath(Scene + "infoWindow_/gridContent_/DropItem_2"));
				// A hold of 30 frames, not a tap, is what names the drop.
				session.Run("hold " + Scene + "infoWindow_/gridContent_/DropItem_0 30");
				Assert.Contains(Scene + "infoWindow_/dropItemLabel_: 鉄鉱石", session.Run("show"));
				session.Run("tap " + Scene + "infoWindow_/closeButton_");
				session.Run("frames 60");
				Assert.DoesNotContain(Scene + "infoWindow_/completeConditionText1_", session.Run("show"));
			}
		}

		/// <summary>The endless dungeon's gate, tapped, opens the dungeon's window (its floors played, play/status); its back button closes it.</summary>
		[Fact]
		public void EndlessDungeonGateTappedOpensItsWindow()
		{
			using (PlayerSession session = StageSelect())
			{
				CmpEndlessDungeonWindow window = Commands.FindByPath(Scene + "cmpEndlessDungeonWindow_").GetComponent<CmpEndlessDungeonWindow>();
				// The history is not loaded before the tap, so waiting for it proves the window
				// fetched its data.
				Assert.False(window.isSetHistory_);
				session.Run("tap " + Scene + "EndlessDungeonGate");
				Assert.True(session.RunUntil(() => window.isSetHistory_, 600), session.Run("show"));
				// The seeded player has no floor reached, shown as "---".
				Assert.Contains(Scene + "cmpEndlessDungeonWindow_/ReachingFloorCountLabel_: 地下---階", session.Run("show"));
				Assert.True(window.isVisible_);
				session.Run("frames 120");
				session.Run("tap " + Scene + "cmpEndlessDungeonWindow_/BackButton");
				Assert.True(session.RunUntil(() => !window.isVisible_, 600), session.Run("show"));
			}
		}

		#region decks

		/// <summary>The deck scene opened and its formation button tapped: the first deck in HuntingPartyFormationScene.</summary>
		static void OpenFirstDeckFormation(PlayerSession _session)
		{
			// The deck scene is loaded directly; the frames let it finish loading before its
			// button is tapped.
			_session.Run("scene HuntingPartyScene");
			_session.Run("frames 300");
			_session.Run("tap CmpHuntingPartySceneMain.TapFomationButton");
			Assert.True(_session.RunUntilScene("HuntingPartyFormationScene", 600));
			_session.Run("frames 300");
		}

		/// <summary>
		/// The first unit deck edited in HuntingPartyFormationScene: all members but the leader and the friend reset, saved
		/// with the footer's OK; the server keeps the deck, and the deck scene shows the leader alone with the friend.
		/// </summary>
		[Fact]
		public void EditUnitDeckAndSave()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenFirstDeckFormation(session);
				session.Run("tap CmpHuntingPartyFormationSceneMain.TapAllResetButton");
				session.Run("frames 30");
				session.Run("tap " + Scene + "Window/ResetWindow/YesButton");
				session.Run("frames 30");
				session.Run("tap CmpFooterMenu.OnClick_Ok");
				Assert.True(session.RunUntilScene("HuntingPartyScene", 600), session.Run("show"));
				session.Run("frames 300");

				Party deck = Server.Parties.Find(p => p.DeckId == 0);
				// Reset keeps only the type 3 cell at 0 and the type 1 cell at 4 (id 1). A deck
				// with no type 1 cell is refused in the leaderless test below.
				Assert.Equal(new[] { 3, 0, 0, 0, 1, 0, 0, 0, 0 }, deck.Cells.ConvertAll(c => c.Type));
				Assert.Equal(1, deck.Cells[4].Id);
				string shown = session.Run("show");
				Assert.Contains("PartyUnit0/objRight_/UnitSmallState0/label_name_: テストユーザー", shown);
				// No second unit state is shown, so the leader stands alone.
				Assert.DoesNotContain("PartyUnit0/objRight_/UnitSmallState1/label_name_", shown);
			}
		}

		/// <summary>
		/// The first deck edited by drags: two units dragged from the list onto empty cells, one of them moved to another
		/// cell, the other dragged back onto the list; saved with the footer's OK, the server holds the deck.
		/// </summary>
		[Fact]
		public void EditUnitDeckByDragsAndSave()
		{
			const string Cell = Scene + "Left/UnitFormation";
			const string List = Scene + "UnitScrollView/Scroll View";
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenFirstDeckFormation(session);
				// The starting ids fix which cells are empty: 2, 5 and 6 are free.
				Assert.Equal(new[] { 0, 2, 0, 0, 1, 0, 0, 3, 0 }, Server.Parties.Find(p => p.DeckId == 0).Cells.ConvertAll(c => c.Id));
				// the list's third and fourth units (剣士 and 弓兵, party ids 4 and 5)
				Assert.Equal("", session.Run("drag " + List + "/Grid/8 to " + Cell + "2/Ground"));
				Assert.Equal("", session.Run("drag " + List + "/Grid/4 to " + Cell + "5/Ground"));
				// Unit 4 moves from cell 2 to cell 6, and unit 5 goes back to the list. That
				// leaves {0,2,0,0,1,0,4,3,0}.
				Assert.Equal("", session.Run("drag " + Cell + "2/Ground to " + Cell + "6/Ground"));
				Assert.Equal("", session.Run("drag " + Cell + "5/Ground to " + List));
				session.Run("tap CmpFooterMenu.OnClick_Ok");
				Assert.True(session.RunUntilScene("HuntingPartyScene", 600), session.Run("show"));
				session.Run("frames 300");

				Assert.Equal(new[] { 0, 2, 0, 0, 1, 0, 4, 3, 0 }, Server.Parties.Find(p => p.DeckId == 0).Cells.ConvertAll(c => c.Id));
				Assert.Contains("PartyUnit0/objRight_/UnitSmallState2/label_name_: 剣士", session.Run("show"));
			}
		}

		/// <summary>
		/// A deck the server holds without the leader (the second deck here) opened and saved: the formation scene's own
		/// check refuses it in its window, and nothing is sent.
		/// </summary>
		[Fact]
		public void SaveUnitDeckWithoutLeaderIsRefused()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				// The deck is built with a type 3 cell at 0 and type 2 cells at 3 and 5 (ids 2 and
				// 3), with no type 1 cell. It is added before the deck scene loads so the client
				// receives it.
				List<PartyCell> cells = new List<PartyCell>();
				for (int i = 0; i < 9; i++)
				{
					cells.Add(new PartyCell { Type = i == 0 ? 3 : (i == 3 || i == 5 ? 2 : 0), Id = i == 3 ? 2 : (i == 5 ? 3 : 0) });
				}
				Server.Parties.Add(new Party { DeckId = 1, Cells = cells });
				session.Run("scene HuntingPartyScene");
				session.Run("frames 300");
				session.Run("tap " + Scene + "cmpArrow_/rightArrow_");
				session.Run("frames 30");
				Assert.Contains("label_partyNumber_: 第2陣", session.Run("show"));
				session.Run("tap CmpHuntingPartySceneMain.TapFomationButton");
				Assert.True(session.RunUntilScene("HuntingPartyFormationScene", 600));
				session.Run("frames 300");
				session.Run("tap CmpFooterMenu.OnClick_Ok");
				session.Run("frames 60");

				Assert.Equal("HuntingPartyFormationScene", Application.loadedLevelName);
				Assert.Contains("Window/ErrorWindow/Text: リーダーとなるプレイヤー名がいません\\nパーティにプレイヤー名を入れてください", session.Run("show"));
				// Cell 3 still holds id 2, so no save reached the server.
				Assert.Equal(2, Server.Parties.Find(p => p.DeckId == 1).Cells[3].Id);
			}
		}

		/// <summary>
		/// The second ability deck edited in AbilityFormationScene by drags: "ファイア" and "ヒール" dragged from the list onto
		/// the first two slots, the second dragged back onto the list; saved with the footer's OK, the server keeps the deck
		/// and the deck scene shows it.
		/// </summary>
		[Fact]
		public void SetAbilityDeck()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				session.Run("scene HuntingAbilityFormationScene");
				session.Run("frames 300");
				// The right arrow selects the second ability deck, deck id 1.
				session.Run("tap " + Scene + "cmpArrow_/rightArrow_");
				session.Run("frames 30");
				session.Run("tap CmpAbilityFormationSceneMain.TapFomationButton");
				Assert.True(session.RunUntilScene("AbilityFormationScene", 600));
				session.Run("frames 300");

				const string Item = Scene + "scrollView_/Scroll View/AbilityListItem(Clone)#";
				Assert.Contains("AbilityListItem(Clone)/label_: ファイア", session.Run("show"));
				Assert.Equal("", session.Run("drag " + Item + "0 to " + Scene + "cmpMyFormation_/Ability1"));
				Assert.Equal("", session.Run("drag " + Item + "1 to " + Scene + "cmpMyFormation_/Ability2"));
				// Dragging onto the list's background empties the slot, which leaves only ability
				// 1.
				Assert.Equal("", session.Run("drag " + Scene + "cmpMyFormation_/Ability2 to " + Scene + "scrollView_/bg"));
				session.Run("tap CmpFooterMenu.OnClick_Ok");
				Assert.True(session.RunUntilScene("HuntingAbilityFormationScene", 600), session.Run("show"));
				session.Run("frames 300");

				Assert.Equal(new List<int> { 1 }, Server.AbilityDecks.Find(d => d.DeckId == 1).Abilities);
				// The first deck keeps its seeded {1, 2}, so only the edited deck was saved.
				Assert.Equal(new List<int> { 1, 2 }, Server.AbilityDecks.Find(d => d.DeckId == 0).Abilities);
				Assert.Contains("Grid/AbilityFormation1/AbilityData0/label_Name_: ファイア", session.Run("show"));
			}
		}

		#endregion

		#region stories

		/// <summary>
		/// An area whose story is unread: starting it spends its stamina and plays the story in HuntingStoryScene page by
		/// page on taps; at its end the game asks for the hunting scene, and the server counts the story as read.
		/// </summary>
		[Fact]
		public void PlayStoryBeforeHuntToItsEnd()
		{
			using (PlayerSession session = StageSelect())
			{
				ToAbilityDecks(session, 102, 2);
				session.Run("tap CmpAbilityFormationSceneMain.TapGoButton");
				Assert.True(session.RunUntilScene("HuntingStoryScene", 1200), session.Run("show"));
				// Area 102 costs 6, which leaves 16.
				Assert.Equal(22 - 6, Server.Stamina);
				// The story is already counted as read when the story scene opens, before any page
				// is shown.
				Assert.Contains(2, Server.ScenarioHistory);

				string[] pages = { "森の奥で大きな影を見たという者がいる。", "森の主かもしれない。", "用心して進むんだ。" };
				foreach (string page in pages)
				{
					// StoryText strips the spacing marks and line breaks, so each page compares to
					// plain text.
					Assert.True(session.RunUntil(() => PlayerSession.StoryText() == page, 600), session.Run("show"));
					Assert.Contains("cmpNameWindow_/nameLabel_: 案内人", session.Run("show"));
					session.Run("frames 30");
					session.Run("tap UI Root/AdventurePanel/screenPanel_");
				}
				Assert.True(session.RunUntilScene("HuntingScene", 600), session.Run("show"));
			}
		}

		/// <summary>
		/// The re-read of past scenarios: the chapter of the story read lists it; chosen, the server sends it and the story
		/// player plays it from its title page; skipped, the player closes and the list shows again.
		/// </summary>
		[Fact]
		public void RereadPastChapterAndSkip()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				Assert.True(session.OpenFromOtherMenu("ScenarioReread", "ScenarioRereadScene"), session.Run("show"));
				session.Run("frames 300");
				string chapter = Scene + "Main/ChapterScrollView/Grid/ChapterItem(Clone)";
				Assert.Contains(chapter + "/label_chapterName_: はじまり", session.Run("show"));
				session.Run("tap " + chapter);
				session.Run("frames 30");
				string story = Scene + "Main/StoryScrollView/Grid/storyItem1";
				Assert.Contains(story + "/Label: はじまりの森へ", session.Run("show"));
				// No second story item exists, so the chapter lists exactly one story.
				Assert.Null(Commands.FindByPath(Scene + "Main/StoryScrollView/Grid/storyItem2"));

				session.Run("tap " + story);
				Assert.True(session.RunUntil(() => PlayerSession.StoryText() == "はじまりの森へ", 600), session.Run("show"));
				// Main is moved out to y 1000 while the story plays, and back to 0 once the player
				// closes.
				Assert.Equal(1000f, Commands.FindByPath(Scene + "Main").transform.localPosition.y);
				session.Run("tap UI Root/AdventurePanel/cmpSkip_");
				// The story player is closed once its panel is gone.
				Assert.True(session.RunUntil(() => Commands.FindByPath("UI Root/AdventurePanel") == null, 600), session.Run("show"));
				Assert.Equal(0f, Commands.FindByPath(Scene + "Main").transform.localPosition.y);
				Assert.Equal("ScenarioRereadScene", Application.loadedLevelName);
			}
		}

		#endregion
	}
}
