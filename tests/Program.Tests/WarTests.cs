using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>The territory war: the map and its attack window, the food-lack window, the war battle, war information.</summary>
	[Collection("player")]
	public class WarTests
	{
		/// <summary>
		/// The map of a returning player, reached from HomeScene's war button (tapped once the home has loaded and enabled
		/// it) after the war's tutorial is played through (PlayTutorial), once its fields are up.
		/// </summary>
		static PlayerSession AtTheMap()
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			PlayTutorial(session);
			// The war title label appears only once the map's fields are up.
			Assert.True(session.RunUntil(() => session.Run("show").Contains("WarInfo/labelTitle_:"), 1200), session.Run("show"));
			return session;
		}

		/// <summary>
		/// The war's tutorial (模擬戦), as a player plays it: the war button, the map's story, ミノ吉's field touched and
		/// attacked; in its battle each story read, each lesson's piece thrown from the stand its cursor starts at onto the
		/// field it points at, which must take it there, the first round's free play left to run out, the second round's
		/// played until ミノ吉 is down; back to the map.
		/// Returns the stories read.
		/// </summary>
		static string PlayTutorial(PlayerSession _session)
		{
			// The war button is tapped again every thirty frames, up to 40 tries, because it takes
			// taps only once the home has loaded and enabled it.
			Assert.True(_session.RunUntil(() =>
			{
				_session.Run("tap CmpHomeScene.TapWarButton");
				_session.Run("frames 30");
				return Application.loadedLevelName == "TerritoryScene";
			}, 40), _session.Run("show"));
			string read = ReadStory(_session);
			// Field #0 is ミノ吉's, the tutorial's rival.
			_session.Run("touch TerritoryFields/TerritoryField(Clone)#0");
			read += ReadStory(_session);
			Assert.Contains("labelRivalName_: ミノ吉", _session.Run("show"));
			_session.Run("tap UI Root/AttackWindow/btn_window_attack");
			Assert.True(_session.RunUntil(() => Battle() != null, 600), _session.Run("show"));
			// The loop is capped at 3000 steps. It ends normally when the battle leaves WarScene.
			for (int step = 0; step < 3000 && Application.loadedLevelName == "WarScene"; step++)
			{
				// An open story is read first, since no lesson goes on while it shows.
				if (PlayerSession.StoryText() != "")
				{
					read += ReadStory(_session);
				}
				else if (Battle().state_ == CmpWarScene.STATE.TUTORIAL_FREE_PLAY1)
				{
					// The first round's free play runs out on its own.
					_session.Run("frames 60");
				}
				else if (Array.IndexOf(Pointed, Battle().state_) >= 0)
				{
					CmpWarScene.STATE lesson = Battle().state_;
					CmpMoveCursorEffect cursor = Battle().cmpMoveCursorEffect_;
					// The piece must leave its stand for the lesson's target field. Otherwise the
					// lesson would never advance.
					Assert.True(Drop(_session, cursor.objStart_.name, cursor.objTarget_.name), lesson + ": refused on " + cursor.objTarget_.name);
					// Wait for the lesson to change before acting on the next state.
					Assert.True(_session.RunUntil(() => Battle().state_ != lesson, 600), _session.Run("show"));
				}
				else
				{
					// In any other state, such as the second round, each stand's piece is thrown
					// until one field takes it.
					for (int stand = 0; stand < 3; stand++)
					{
						Throw(_session, "pos_unit" + stand);
					}
					_session.Run("frames 10");
				}
			}
			Assert.True(_session.RunUntilScene("TerritoryScene", 600), _session.Run("show"));
			return read;
		}

		/// <summary>Reads the story shown (its text in full, then the screen tapped); returns its text.</summary>
		static string ReadStory(PlayerSession _session)
		{
			// Story text comes in gradually. It is complete once it ends with "）".
			Assert.True(_session.RunUntil(() => PlayerSession.StoryText().EndsWith("）"), 900), _session.Run("show"));
			string text = PlayerSession.StoryText();
			_session.Run("frames 30");
			_session.Run("tap UI Root/AdventurePanel/screenPanel_");
			_session.Run("frames 10");
			return text;
		}

		/// <summary>The lessons whose cursor points from a stand to the field that takes its piece.</summary>
		static readonly CmpWarScene.STATE[] Pointed =
		{
			CmpWarScene.STATE.TUTORIAL_FIRST_TRHOW, CmpWarScene.STATE.TUTORIAL_SECOND_TRHOW, CmpWarScene.STATE.TUTORIAL_THIRD_TRHOW,
			CmpWarScene.STATE.TUTORIAL_FIRST_COMBO, CmpWarScene.STATE.TUTORIAL_SECOND_COMBO, CmpWarScene.STATE.TUTORIAL_ABILITY_TRHOW,
			CmpWarScene.STATE.TUTORIAL_FEVER_TRHOW
		};

		/// <summary>The unit (or ability) waiting on the stand dragged onto the battle fields, one after another until one takes it.</summary>
		static void Throw(PlayerSession _session, string _stand)
		{
			for (int field = 0; field < 6; field++)
			{
				// A missing field ends the search, the same as a field that took the piece.
				if (Commands.FindByPath("BattleFields/pos_bf" + field + "/WarBattleField(Clone)/attribute") == null || Drop(_session, _stand, "pos_bf" + field))
				{
					return;
				}
			}
		}

		/// <summary>The unit (or ability) waiting on the stand dragged onto a battle field; whether it was taken (it left the stand, or none waited).</summary>
		static bool Drop(PlayerSession _session, string _stand, string _field)
		{
			// A stand holds either a unit or an ability icon.
			GameObject piece = Commands.FindByPath(_stand + "/WarUnit(Clone)") ?? Commands.FindByPath(_stand + "/WarAbilityIcon2(Clone)");
			if (piece == null)
			{
				// An empty stand counts as taken, so Throw moves on.
				return true;
			}
			_session.Run("drag " + _stand + "/" + piece.name + " to BattleFields/" + _field + "/WarBattleField(Clone)/attribute");
			_session.Run("frames 5");
			// The piece is taken once it has no parent or has moved under another object.
			return piece.transform.parent == null || piece.transform.parent.name != _stand;
		}

		/// <summary>
		/// A returning player without the war's tutorial plays it from the war button: the map's two stories, the battle's
		/// eight lessons (throws, rounds, combos, the ability, the fever, free play; each pointed throw taken on the field the
		/// cursor shows) to ミノ吉's fall; the server takes the tutorial on and the map of the real war opens (its battles:
		/// the tests below).
		/// </summary>
		[Fact]
		public void TheWarsTutorialLeadsToTheRealWar()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				// The war's tutorial bit must be clear at the start.
				Assert.False(TutorialManager.GetBitFlag(Game.Server.State.Player.TutorialFlag, TutorialManager.InGameType.War) != 0);
				// The ten stories 9101 to 9110 must be read in order, each wrapped as "（シナリオN）".
				Assert.Equal(string.Concat(Enumerable.Range(9101, 10).Select(n => "（シナリオ" + n + "）")), PlayTutorial(session));
				// Finishing the tutorial sets the bit on the server.
				Assert.True(TutorialManager.GetBitFlag(Game.Server.State.Player.TutorialFlag, TutorialManager.InGameType.War) != 0);
				Assert.True(session.RunUntil(() => session.Run("show").Contains("WarInfo/labelTitle_: 第一次エストグラン戦役"), 1200), session.Run("show"));
			}
		}

		/// <summary>The number a label shows ("PATH: 123").</summary>
		static int Number(string _shown, string _label)
		{
			// An optional "×" may come before the digits, as in stone counts.
			Match m = Regex.Match(_shown, Regex.Escape(_label) + @": ×?(\d+)");
			Assert.True(m.Success, _label + " not shown in:\n" + _shown);
			return int.Parse(m.Groups[1].Value);
		}

		/// <summary>A field of the map touched opens the attack window on its rival; attacking pays the food and gold it shows and starts the battle.</summary>
		[Fact]
		public void AttackingAFieldPaysItsFoodAndStartsTheBattle()
		{
			using (PlayerSession session = AtTheMap())
			{
				string map = session.Run("show");
				Assert.Contains("WarInfo/labelTitle_: 第一次エストグラン戦役", map);
				int food = Number(map, "DefaultUI/Food/label_now");
				int gold = Number(map, "DefaultUI/Gold/label_now");

				session.Run("touch TerritoryFields/TerritoryField(Clone)#0");
				session.Run("frames 30");
				string window = session.Run("show");
				Assert.Contains("labelRivalName_: アルド", window);
				int costFood = Number(window, "cmpWindowCostInfo_/labelFoodValue_");
				int costGold = Number(window, "cmpWindowCostInfo_/labelGoldValue_");
				// The food covers the cost, so the attack goes ahead without the food-lack window.
				Assert.True(costFood > 0 && costFood <= food);

				session.Run("tap UI Root/AttackWindow/btn_window_attack");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "WarScene", 600), session.Run("show"));
				PlayerState player = Game.Server.State.Player;
				Assert.Equal(food - costFood, player.Food);
				Assert.Equal(gold - costGold, player.Money);
				// While the battle runs, the server holds the player as at war.
				Assert.Equal(GameServer.PlayStatus.NowWar, player.PlayStatus);
			}
		}

		/// <summary>
		/// Attacking a rival whose food the player lacks opens the food-lack window instead; changing a spirit stone into food
		/// fills it and the attack goes on.
		/// </summary>
		[Fact]
		public void TooLittleFoodOpensTheFoodLackWindow()
		{
			using (PlayerSession session = AtTheMap())
			{
				int food = Number(session.Run("show"), "DefaultUI/Food/label_now");
				session.Run("touch TerritoryFields/TerritoryField(Clone)#2");
				session.Run("frames 30");
				string window = session.Run("show");
				Assert.Contains("labelRivalName_: 豪傑クロウ", window);
				int costFood = Number(window, "cmpWindowCostInfo_/labelFoodValue_");
				// Field #2's rival costs more food than the player holds.
				Assert.True(costFood > food);

				session.Run("tap UI Root/AttackWindow/btn_window_attack");
				session.Run("frames 60");
				string lack = session.Run("show");
				Assert.Contains("FoodLackWindow(Clone)/labelExplain_: 食糧が不足していますが", lack);
				// Nothing has been paid and no battle has begun.
				Assert.Equal(food, Game.Server.State.Player.Food);
				Assert.Equal(GameServer.PlayStatus.None, Game.Server.State.Player.PlayStatus);

				int stones = Game.Server.State.Player.Sstone;
				int stonesToPay = Number(lack, "FoodLackWindow(Clone)/labelCostStoneNum_");
				// The food bought is the stones paid times the food per stone that the window's
				// text states.
				int bought = stonesToPay * int.Parse(Regex.Match(lack, @"精霊石1つを(\d+)食糧に変換").Groups[1].Value);
				session.Run("tap UI Root/FoodLackWindow(Clone)/Window/BuyButton");
				session.Run("frames 60");
				string done = session.Run("show");
				Assert.Contains("食糧への変換完了", done);
				Assert.Equal(food + bought, Number(done, "DefaultUI/Food/label_now"));
				Assert.Equal(stones - stonesToPay, Game.Server.State.Player.Sstone);

				// This closes the dialog announcing the change.
				session.Run("tap CmpUIDialog.OnPositiveButton");
				// The attack window has closed, so the field is touched again.
				session.Run("touch TerritoryFields/TerritoryField(Clone)#2");
				session.Run("frames 30");
				session.Run("tap UI Root/AttackWindow/btn_window_attack");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "WarScene", 600), session.Run("show"));
				// The food after the attack is food + bought - costFood.
				Assert.Equal(food + bought - costFood, Game.Server.State.Player.Food);
			}
		}

		/// <summary>The war battle being played, or null.</summary>
		static CmpWarScene Battle()
		{
			return Commands.FindComponent("CmpWarScene") as CmpWarScene;
		}

		/// <summary>
		/// One round of the battle, played as the player does: a waiting unit (pos_unit0, else pos_unit1, pos_unit2) dragged onto
		/// the battle fields, one after another until one of its kind takes it; unit after unit until the enemy's gauge is down
		/// to _down, or no unit is left. Returns the units sent.
		/// </summary>
		static int PlayRound(PlayerSession _session, float _down)
		{
			// A round is played only once the battle waits for the player.
			Assert.True(_session.RunUntil(() => Battle() != null && Battle().state_ == CmpWarScene.STATE.WAIT, 6000), _session.Run("show"));
			CmpWarScene battle = Battle();
			int sent = 0;
			// Units are sent until the gauge is down to _down, or the round leaves WAIT.
			while (battle.state_ == CmpWarScene.STATE.WAIT && battle.waveBar_.GetScore() > _down)
			{
				string stand = null;
				// The first stand from pos_unit0 upward that holds a unit.
				for (int i = 0; i < 3 && stand == null; i++)
				{
					if (Commands.FindByPath("pos_unit" + i + "/WarUnit(Clone)") != null)
					{
						stand = "pos_unit" + i + "/WarUnit(Clone)";
					}
				}
				if (stand == null)
				{
					break;
				}
				GameObject unit = Commands.FindByPath(stand);
				// The unit is tried on each field in turn until it leaves its stand or is
				// destroyed.
				for (int field = 0; field < 6 && unit != null && unit.transform.parent != null; field++)
				{
					_session.Run("drag " + stand + " to BattleFields/pos_bf" + field + "/WarBattleField(Clone)/attribute");
					_session.Run("frames 20");
				}
				// A unit is counted even if no field took it.
				sent++;
				// Sixty frames between units let the gauge move.
				_session.Run("frames 60");
			}
			return sent;
		}

		/// <summary>
		/// A war battle against a field's rival, played through its three twenty-second rounds (the enemy's gauge brought down
		/// in each, part of it coming back between rounds) to its result: the result window shows the win's rewards and,
		/// back on the map, the field is taken and the points earned show on its sign-board; the server has the field taken,
		/// the points, and the rewards given.
		/// </summary>
		[Fact]
		public void AWarBattleOfThreeRoundsTakesTheField()
		{
			using (PlayerSession session = AtTheMap())
			{
				session.Run("touch TerritoryFields/TerritoryField(Clone)#0");
				session.Run("frames 30");
				session.Run("tap UI Root/AttackWindow/btn_window_attack");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "WarScene", 600), session.Run("show"));
				int food = Game.Server.State.Player.Food;

				Assert.True(session.RunUntil(() => Battle() != null && Battle().state_ == CmpWarScene.STATE.WAIT, 6000), session.Run("show"));
				// Every round's target is 40% of this starting gauge. For a start of 100, each
				// round plays down to 40.
				float gauge = Battle().waveBar_.GetScore();
				int sent = 0;
				for (int round = 1; round <= 3; round++)
				{
					// down to 40% in each round: 50% of what is left comes back before the next
					sent += PlayRound(session, gauge * 0.4f);
					if (round < 3)
					{
						// Wait for the round to end. The next PlayRound then waits for WAIT again.
						Assert.True(session.RunUntil(() => Battle().state_ != CmpWarScene.STATE.WAIT, 30000), session.Run("show"));
					}
				}
				// At least one unit sent in each of the three rounds.
				Assert.True(sent >= 3);
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ResultWindow/textExp_:"), 40000), session.Run("show"));
				string result = session.Run("show");
				Assert.Matches("ResultWindow/labelBouns_: (辛勝|勝利|大勝)ボーナス", result);
				int foodWon = Number(result, "ResultWindow/textFood_");
				Assert.True(foodWon > 0);

				PlayerState player = Game.Server.State.Player;
				Assert.Equal(GameServer.PlayStatus.None, player.PlayStatus);
				// The food paid on attacking was already gone, so only the win's food is added.
				Assert.Equal(food + foodWon, player.Food);
				// The first match now holds status 1.
				Assert.Equal(1, player.War.Matches[0].Status);
				Assert.True(player.War.TotalPoint > 0);

				session.Run("tap UI Root/ResultWindow/OKButton");
				// Back on the map, the phase points label must match the server's.
				Assert.True(session.RunUntil(() => session.Run("show").Contains("PhasePoints/labelPhasePoints_: " + player.War.PhasePoint), 6000), session.Run("show"));
				session.Run("frames 300");
				session.Run("touch TerritoryFields/TerritoryField(Clone)#0");
				session.Run("frames 30");
				// A taken field opens no attack window.
				Assert.DoesNotContain("labelRivalName_", session.Run("show"));
				session.Run("touch TerritoryFields/TerritoryField(Clone)#1");
				session.Run("frames 30");
				Assert.Contains("labelRivalName_: ベルタ", session.Run("show"));
			}
		}

		/// <summary>
		/// The withdraw button of a war battle opens its screen: no plays on, yes withdraws; the battle is saved as lost (no
		/// points, the field not taken) and the map is shown again.
		/// </summary>
		[Fact]
		public void AWarBattleWithdrawnThroughItsButton()
		{
			using (PlayerSession session = AtTheMap())
			{
				session.Run("touch TerritoryFields/TerritoryField(Clone)#0");
				session.Run("frames 30");
				session.Run("tap UI Root/AttackWindow/btn_window_attack");
				Assert.True(session.RunUntil(() => Battle() != null && Battle().state_ == CmpWarScene.STATE.WAIT, 6000), session.Run("show"));
				// The touch switches to SKIP at once, without waiting frames.
				session.Run("touch btn_skip");
				Assert.Equal(CmpWarScene.STATE.SKIP, Battle().state_);
				Assert.Contains("UI Root/SkipScreen/NoButton/Label: いいえ", session.Run("show"));
				session.Run("tap UI Root/SkipScreen/NoButton");
				Assert.Equal(CmpWarScene.STATE.WAIT, Battle().state_);
				Assert.DoesNotContain("UI Root/SkipScreen/", session.Run("show"));

				session.Run("touch btn_skip");
				session.Run("tap UI Root/SkipScreen/YesButton");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "TerritoryScene", 6000), session.Run("show"));
				Assert.True(session.RunUntil(() => session.Run("show").Contains("WarInfo/labelTitle_:"), 1200), session.Run("show"));
				PlayerState player = Game.Server.State.Player;
				Assert.Equal(GameServer.PlayStatus.None, player.PlayStatus);
				// A withdrawal leaves no rival in battle, no points and the field untaken.
				Assert.Null(player.War.BattleRivalId);
				Assert.Equal(0, player.War.TotalPoint);
				Assert.Equal(0, player.War.Matches[0].Status);
			}
		}

		/// <summary>
		/// Once the rivals' fields are taken the boss shows on the map; beating it gives its reward once (the first-result
		/// window, the present box) and, back on the map, the completion notice leads on to the territory's extension: the
		/// next level's fields with new rivals.
		/// </summary>
		[Fact]
		public void BeatingTheBossExtendsTheTerritory()
		{
			using (PlayerSession session = AtTheMap())
			{
				// Every match is marked taken on the server directly.
				foreach (WarMatch match in Game.Server.State.Player.War.Matches)
				{
					match.Status = 1;
				}
				// The trip to the war information and back brings the map up again from the
				// server's state.
				session.Run("tap CmpTerritorySignbordWarInfo.OnTapInfo");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("InfoView/textDescriptionText_:"), 600), session.Run("show"));
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("WarInfo/labelTitle_:"), 1200), session.Run("show"));
				session.Run("frames 300");
				session.Run("touch TerritoryFields/TerritoryField(Clone)#3");
				session.Run("frames 30");
				Assert.Contains("labelBossName_: 砦の守将ガルム", session.Run("show"));
				session.Run("tap UI Root/AttackWindow/btn_window_attack");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "WarScene", 600), session.Run("show"));

				// One round played with the gauge brought to 0.
				PlayRound(session, 0f);
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ResultWindow/textExp_:"), 20000), session.Run("show"));
				session.Run("tap UI Root/ResultWindow/OKButton");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("FirstResultWindow/gridReword_/WarRewardItem(Clone)/labelName_: 精霊石"), 600), session.Run("show"));
				PlayerState player = Game.Server.State.Player;
				// The boss beaten, the territory moves to extension level 2.
				Assert.Equal(2, player.War.ExtensionLevel);
				Assert.Contains(player.Presents, p => p.FromType == 4 && p.Type == 6 && p.Volume == 5);

				session.Run("tap UI Root/FirstResultWindow/OKButton");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "TerritoryScene", 600), session.Run("show"));
				CmpTerritoryScene map = null;
				// The map's state_ is private, so it is read through reflection.
				FieldInfo state = typeof(CmpTerritoryScene).GetField("state_", BindingFlags.Instance | BindingFlags.NonPublic);
				// The map found here is kept for the wait after the next tap.
				Assert.True(session.RunUntil(() => (map = Commands.FindComponent("CmpTerritoryScene") as CmpTerritoryScene) != null
					&& (CmpTerritoryScene.STATE)state.GetValue(map) == CmpTerritoryScene.STATE.SUPPRESSION_COMPLETION, 6000), session.Run("show"));
				session.Run("tap CmpTerritoryScene.OnTapNextBtn");
				Assert.True(session.RunUntil(() => (CmpTerritoryScene.STATE)state.GetValue(map) == CmpTerritoryScene.STATE.WAIT, 12000), session.Run("show"));
				session.Run("touch TerritoryFields/TerritoryField(Clone)#0");
				session.Run("frames 30");
				Assert.Contains("labelRivalName_: ドミナ", session.Run("show"));
			}
		}

		/// <summary>
		/// The map's ranking button slides out the group's phase ranking; its war information board opens WarInfoScene: the war's
		/// details, schedule and the player's records; its ranking (points, highest first) and its rewards (by rank); back
		/// returns to the map.
		/// </summary>
		[Fact]
		public void WarInformationShowsTheRankingAndTheRewards()
		{
			using (PlayerSession session = AtTheMap())
			{
				session.Run("frames 30");
				session.Run("tap CmpSimpleRanking.OnButton");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("SimpleRankingItem(Clone)/NameTextLabel_"), 600), session.Run("show"));
				string simple = session.Run("show");
				Assert.Contains("SimpleRanking/TitleTextLabel_: フェーズランキング(グループ1)", simple);
				Assert.Contains("SimpleRankingItem(Clone)/NameTextLabel_: 豪傑クロウ", simple);
				// The point label carries an NGUI color tag before "pt".
				Assert.Contains("SimpleRankingItem(Clone)/PointTextLabel_: 60[00ff00]pt", simple);

				session.Run("tap CmpTerritorySignbordWarInfo.OnTapInfo");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("InfoView/textDescriptionText_:"), 600), session.Run("show"));
				string info = session.Run("show");
				Assert.Contains("scene: WarInfoScene", info);
				Assert.Contains("InfoView/textEventDate_: 期限：2023/11/14～2100/1/1 まで", info);
				Assert.Contains("ScrollViewAll/scheduleView_/schedule1TimeLabel_: 0時00分～7時59分", info);
				Assert.Contains("ScrollViewAll/recordView_/nameLabel_: 見習い", info);

				session.Run("tap CmpTerritoryInfoScene.OnClickButtonInfoRanking");
				// Rows are read only once the sixth has come and loading is over.
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ScrollItemRanking_5/userNameLabel_") && !session.Run("show").Contains("LoadingDialog"), 600), session.Run("show"));
				string ranking = session.Run("show");
				Assert.Contains("RankingView/infoTitleLabel_: 勝ち点ランキング", ranking);
				Assert.Contains("ScrollItemRanking_0/userNameLabel_: 豪傑クロウ", ranking);
				Assert.Contains("ScrollItemRanking_0/infoValueLabel_: 120", ranking);
				Assert.Contains("ScrollItemRanking_5/infoValueLabel_: 10", ranking);
				Assert.Contains("RankingView/pageSelectView_/pageNowLabel_: 1", ranking);

				// Return leaves the ranking before the rewards are opened.
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonInfoReward");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ScrollItemReward_2/rankLabel_") && !session.Run("show").Contains("LoadingDialog"), 600), session.Run("show"));
				string rewards = session.Run("show");
				Assert.Contains("RewardView/infoTitleLabel_: ランキング報酬", rewards);
				Assert.Contains("ScrollItemReward_0/rankLabel_: 1位", rewards);
				Assert.Contains("ScrollItemReward_0/IconFrame1/Value: x50", rewards);
				Assert.Contains("ScrollItemReward_2/rankLabel_: 4位～\\n10位", rewards);

				// Two returns: one from the rewards, one from the war information.
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("WarInfo/labelTitle_:"), 1200), session.Run("show"));
				Assert.Contains("scene: TerritoryScene", session.Run("show"));
			}
		}

		/// <summary>
		/// Taps a tab of the war information (UI Root/_tab), then runs frames until what `show` prints holds each of _lines and
		/// no loading dialog (the tabs take taps again once it is gone); returns it.
		/// </summary>
		static string Tab(PlayerSession _session, string _tab, params string[] _lines)
		{
			string shown = "";
			_session.Run("tap UI Root/" + _tab);
			// The text is kept as each frame prints it, so a failure reports the last screen seen.
			Assert.True(_session.RunUntil(() => _lines.All((shown = _session.Run("show")).Contains) && !shown.Contains("LoadingDialog"), 300), shown);
			return shown;
		}

		/// <summary>
		/// Each ranking tab of the war information (units sent, combos, the group's) and each reward tab (group, points, bosses)
		/// shows its own list, its title above it.
		/// </summary>
		[Fact]
		public void WarInformationTabsShowTheirLists()
		{
			using (PlayerSession session = AtTheMap())
			{
				session.Run("tap CmpTerritorySignbordWarInfo.OnTapInfo");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("InfoView/textDescriptionText_:"), 600), session.Run("show"));
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonInfoRanking");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ScrollItemRanking_5/userNameLabel_") && !session.Run("show").Contains("LoadingDialog"), 600), session.Run("show"));
				const string Ranked = "RankingView/RankingScroll/uiGrid_/ScrollItemRanking_0/";
				string shown = Tab(session, "RankingView/RankingScroll/ToggleRight/Button_Throw", "RankingView/infoTitleLabel_: 投入数ランキング", Ranked + "infoValueLabel_: 200");
				Assert.Contains(Ranked + "infoTitleLabel_: 投入数", shown);
				shown = Tab(session, "RankingView/RankingScroll/ToggleRight/Button_Combo", "RankingView/infoTitleLabel_: コンボランキング", Ranked + "infoTitleLabel_: コンボ");
				Assert.Contains(Ranked + "userNameLabel_: ", shown);
				shown = Tab(session, "RankingView/Button_Phase", "RankingView/infoTitleLabel_: グループランキング", Ranked + "infoValueLabel_: 60");
				Assert.Contains(Ranked + "userNameLabel_: 豪傑クロウ", shown);

				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonInfoReward");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ScrollItemReward_2/rankLabel_") && !session.Run("show").Contains("LoadingDialog"), 600), session.Run("show"));
				shown = Tab(session, "RewardView/Button_Phase", "RewardView/infoTitleLabel_: グループ報酬", "RewardScrollPhase/uiGrid_/ScrollItemReward_1/IconFrame1/Value: x3000");
				Assert.Contains("RewardScrollPhase/uiGrid_/ScrollItemReward_0/IconFrame1/Value: x5000", shown);
				shown = Tab(session, "RewardView/Button_Win", "RewardView/infoTitleLabel_: 勝ち点報酬", "RewardScrollWin/uiGrid_/ScrollItemReward_1/rankLabel_: 50pt");
				Assert.Contains("RewardScrollWin/uiGrid_/ScrollItemReward_0/rankLabel_: 100pt", shown);
				shown = Tab(session, "RewardView/Button_Expedition", "RewardView/infoTitleLabel_: 討伐報酬", "RewardScrollExpedition/uiGrid_/ScrollItemRewardExpedition_1/titleValue_: 1段階");
				Assert.Contains("RewardScrollExpedition/uiGrid_/ScrollItemRewardExpedition_0/titleValue_: 2段階", shown);
			}
		}
	}
}
