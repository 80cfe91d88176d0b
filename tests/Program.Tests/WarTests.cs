using System;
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
		/// <summary>The map of a returning player who has played the war's tutorial, once its fields are up.</summary>
		static PlayerSession AtTheMap()
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			Game.Server.State.Player.TutorialFlag = TutorialManager.BitFlag(Game.Server.State.Player.TutorialFlag, TutorialManager.InGameType.War, true);
			session.Run("scene TerritoryScene");
			Assert.True(session.RunUntil(() => session.Run("show").Contains("WarInfo/labelTitle_:"), 1200), session.Run("show"));
			return session;
		}

		/// <summary>The number a label shows ("PATH: 123").</summary>
		static int Number(string _shown, string _label)
		{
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
				Assert.True(costFood > 0 && costFood <= food);

				session.Run("tap CmpTerritoryAttackWindow.OnClickAttackBtn");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "WarScene", 600), session.Run("show"));
				PlayerState player = Game.Server.State.Player;
				Assert.Equal(food - costFood, player.Food);
				Assert.Equal(gold - costGold, player.Money);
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
				Assert.True(costFood > food);

				session.Run("tap CmpTerritoryAttackWindow.OnClickAttackBtn");
				session.Run("frames 60");
				string lack = session.Run("show");
				Assert.Contains("FoodLackWindow(Clone)/labelExplain_: 食糧が不足していますが", lack);
				Assert.Equal(food, Game.Server.State.Player.Food);
				Assert.Equal(GameServer.PlayStatus.None, Game.Server.State.Player.PlayStatus);

				int stones = Game.Server.State.Player.Sstone;
				int stonesToPay = Number(lack, "FoodLackWindow(Clone)/labelCostStoneNum_");
				int bought = stonesToPay * int.Parse(Regex.Match(lack, @"精霊石1つを(\d+)食糧に変換").Groups[1].Value);
				session.Run("tap CmpUIFoodLackWindow.OnClickBuyButton");
				session.Run("frames 60");
				string done = session.Run("show");
				Assert.Contains("食糧への変換完了", done);
				Assert.Equal(food + bought, Number(done, "DefaultUI/Food/label_now"));
				Assert.Equal(stones - stonesToPay, Game.Server.State.Player.Sstone);

				session.Run("tap CmpUIDialog.OnPositiveButton");
				session.Run("touch TerritoryFields/TerritoryField(Clone)#2");
				session.Run("frames 30");
				session.Run("tap CmpTerritoryAttackWindow.OnClickAttackBtn");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "WarScene", 600), session.Run("show"));
				Assert.Equal(food + bought - costFood, Game.Server.State.Player.Food);
			}
		}

		/// <summary>
		/// The map's war information board opens WarInfoScene: the war's details, schedule and the player's records; its ranking
		/// (points, highest first) and its rewards (by rank); back returns to the map.
		/// </summary>
		[Fact]
		public void WarInformationShowsTheRankingAndTheRewards()
		{
			using (PlayerSession session = AtTheMap())
			{
				session.Run("tap CmpTerritorySignbordWarInfo.OnTapInfo");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("InfoView/textDescriptionText_:"), 600), session.Run("show"));
				string info = session.Run("show");
				Assert.Contains("scene: WarInfoScene", info);
				Assert.Contains("InfoView/textEventDate_: 期限：2023/11/14～2100/1/1 まで", info);
				Assert.Contains("ScrollViewAll/scheduleView_/schedule1TimeLabel_: 0時00分～7時59分", info);
				Assert.Contains("ScrollViewAll/recordView_/nameLabel_: 見習い", info);

				session.Run("tap CmpTerritoryInfoScene.OnClickButtonInfoRanking");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ScrollItemRanking_5/userNameLabel_"), 600), session.Run("show"));
				string ranking = session.Run("show");
				Assert.Contains("RankingView/infoTitleLabel_: 勝ち点ランキング", ranking);
				Assert.Contains("ScrollItemRanking_0/userNameLabel_: 豪傑クロウ", ranking);
				Assert.Contains("ScrollItemRanking_0/infoValueLabel_: 120", ranking);
				Assert.Contains("ScrollItemRanking_5/infoValueLabel_: 10", ranking);

				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonInfoReward");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ScrollItemReward_2/rankLabel_"), 600), session.Run("show"));
				string rewards = session.Run("show");
				Assert.Contains("RewardView/infoTitleLabel_: ランキング報酬", rewards);
				Assert.Contains("ScrollItemReward_0/rankLabel_: 1位", rewards);
				Assert.Contains("ScrollItemReward_0/IconFrame1/Value: x50", rewards);
				Assert.Contains("ScrollItemReward_2/rankLabel_: 4位～\\n10位", rewards);

				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				session.Run("tap CmpTerritoryInfoScene.OnClickButtonReturn");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("WarInfo/labelTitle_:"), 1200), session.Run("show"));
				Assert.Contains("scene: TerritoryScene", session.Run("show"));
			}
		}
	}
}
