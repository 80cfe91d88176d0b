using System.Linq;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	[Collection("player")]
	public class HomeTests
	{
		const string Grid = "UI Root/MainWindow/PresentBox/Scroll View/Grid/";

		/// <summary>Runs frames until `show` prints the text with no loading dialog open, at most _maxFrames; returns what it printed last.</summary>
		static string ShowWhen(PlayerSession _session, string _text, int _maxFrames = 1200)
		{
			_session.RunUntil(() =>
			{
				string shown = Commands.Show();
				// Both conditions are needed. The text can show while the loading dialog is still
				// up, and taps made then may not reach the screen. Waits default to 1200 frames,
				// and the last output is returned even on timeout.
				return shown.Contains(_text) && !shown.Contains("LoadingDialog");
			}, _maxFrames);
			return _session.Run("show");
		}

		/// <summary>The returning player at home, once the home screen has loaded its status.</summary>
		static PlayerSession AtHome(System.Action<PlayerState> _player = null)
		{
			PlayerSession session = PlayerSession.ReturningPlayer(_player);
			Assert.Equal("HomeScene", Application.loadedLevelName);
			// loaded: the party view is filled last, once the loading dialog is gone
			ShowWhen(session, "UI Root/Party/Detail/Window/Name:");
			return session;
		}

		/// <summary>The home screen's bars show the gold, spirit stones and mercenary level the server holds for the player.</summary>
		[Fact]
		public void HomeShowsGoldStonesAndLevelFromTheServer()
		{
			using (PlayerSession session = AtHome(p => { p.Money = 4321; p.SstoneFree = 6; p.SstonePaid = 1; p.MercenaryLevel = 4; p.MercenaryExp = 700; }))
			{
				string shown = session.Run("show");
				Assert.Contains("UI Root/status/Gold/label_now: 4321", shown);
				// 6 free plus 1 paid stones show as 7.
				Assert.Contains("UI Root/status/Stone/label_now: 7", shown);
				Assert.Contains("UI Root/status/Level/label_lv: 4", shown);
			}
		}

		/// <summary>
		/// The first login of the day (the day after the seeded player's last bonus): the home shows the login bonus (the next of
		/// the server's list, put in the present box); a tap on the window opens the news (the latest notice's text in the web
		/// view) and the home goes on.
		/// </summary>
		[Fact]
		public void LoginBonusWindowThenNews()
		{
			// The clock starts a day later than usual, so this login is the day's first and the
			// bonus runs.
			using (PlayerSession session = PlayerSession.ReturningPlayer(null, PlayerSession.ClockStart.AddDays(1)))
			{
				string shown = ShowWhen(session, "readBonus_: 報酬として、精霊石を5個手に入れた!");
				Assert.Contains("UI Root/LoginBonus/Window/readDay_: 【4日目】", shown);
				Assert.Contains(Game.Server.State.Player.Presents, p => p.FromType == 5 && p.Type == HomeHandlers.RewardType.Stone && p.Volume == 5);
				// Web views are counted before the tap, so the check below sees exactly one new
				// one.
				int webViews = CustomWebView.WebViewDialogManager.Dialogs.Count;
				session.Run("tap UI Root/LoginBonus");
				session.Run("frames 60");
				Assert.DoesNotContain("UI Root/LoginBonus/", session.Run("show"));
				Assert.Equal(webViews + 1, CustomWebView.WebViewDialogManager.Dialogs.Count);
				Assert.Equal("ゲームへようこそ。", CustomWebView.WebViewDialogManager.Dialogs.Last().Text);
			}
		}

		/// <summary>The stamina gauge's "+" asks to spend stones; yes fills the stamina on the server and the gauge, and spends the stones.</summary>
		[Fact]
		public void BuyingStaminaWithStonesFillsItAndSpendsStones()
		{
			using (PlayerSession session = AtHome(p => p.Stamina = 10))
			{
				session.Run("tap UI Root/Stamina/plus");
				Assert.Contains("精霊石を5個使用して、\\nスタミナを全回復できます。\\n(精霊石所持数 10個) [negative:いいえ] [positive:はい]", ShowWhen(session, "dialog: "));
				session.Run("frames 30");
				session.Run("tap UI Root/Window/Dialog(Clone)/positiveButton_");
				// 22 is the full stamina here, reached from 10. The stones go from 10 to 5.
				string shown = ShowWhen(session, "UI Root/Stamina/staminaNowLabel_: 22");
				Assert.Contains("UI Root/Stamina/staminaNowLabel_: 22", shown);
				Assert.Contains("UI Root/status/Stone/label_now: 5", shown);
				Assert.Equal(22, Game.Server.State.Player.Stamina);
				Assert.Equal(5, Game.Server.State.Player.Sstone);
				// The client's own count must match the server's too, or later client checks would
				// use the old 10.
				Assert.Equal(5, Singleton<UserDataManager>.instance.FreeSpiritStone);
			}
		}

		/// <summary>
		/// Stamina over time: after a hunt on the training ground (3 stamina), the home shows what the server holds; five
		/// minutes later (the frames played) one point has come back on the server, and the home shows it.
		/// </summary>
		[Fact]
		public void StaminaShownAfterHuntAndRecoveredWithTime()
		{
			using (PlayerSession session = AtHome())
			{
				session.HuntFromHome(9, 9001, 1);
				session.LeaveHuntResult();
				session.Run("tap UI Root/Footer/child_home_");
				Assert.Contains("UI Root/Stamina/staminaNowLabel_: 19", ShowWhen(session, "UI Root/Party/Detail/Window/Name:"));
				// 22 full minus 3 for the hunt.
				Assert.Equal(22 - 3, Game.Server.State.Player.Stamina);

				// 60 frames for each of StaminaSeconds plays one recovery period, so exactly one
				// point returns: 19 becomes 20.
				session.Run("frames " + 60 * UserHandlers.StaminaSeconds);
				// The home is left and entered again so it reads the stamina anew from the server.
				session.Run("tap UI Root/Footer/child_hunting_");
				Assert.True(session.RunUntilScene("HuntingStageSelectScene", 600));
				session.Run("tap UI Root/Footer/child_home_");
				Assert.Contains("UI Root/Stamina/staminaNowLabel_: 20", ShowWhen(session, "UI Root/Party/Detail/Window/Name:"));
				Assert.Equal(22 - 3 + 1, Game.Server.State.Player.Stamina);
			}
		}

		/// <summary>With the stamina full, the client's own check answers and nothing is bought.</summary>
		[Fact]
		public void StaminaAlreadyFullIsNotBought()
		{
			using (PlayerSession session = AtHome())
			{
				session.Run("tap UI Root/Stamina/plus");
				ShowWhen(session, "dialog: ");
				session.Run("frames 30");
				session.Run("tap UI Root/Window/Dialog(Clone)/positiveButton_");
				Assert.Contains("スタミナは既に全回復しています。", ShowWhen(session, "全回復しています"));
				// The full-stamina check answers after yes, and no stones are spent.
				Assert.Equal(10, Game.Server.State.Player.Sstone);
			}
		}

		/// <summary>A tap on the banner shown first (the gacha notice, highest order) opens the gacha.</summary>
		[Fact]
		public void BannerTapOpensItsScene()
		{
			using (PlayerSession session = AtHome())
			{
				// The banner reacts to a down followed by an up; both are needed for a tap.
				session.Run("tap CmpHomeBannar.TapDownBannar");
				session.Run("tap CmpHomeBannar.TapUpBannar");
				Assert.True(session.RunUntilScene("GatshaScene", 300));
			}
		}

		/// <summary>
		/// Missions: a cleared mission's reward (the list's second) is claimed by its own tap (the reward dialog shows it, the server sends it to the present
		/// box), then the rest of the cleared ones at once; the mission under way stays.
		/// </summary>
		[Fact]
		public void MissionsClaimOneThenAll()
		{
			using (PlayerSession session = AtHome())
			{
				session.Run("tap UI Root/right_menu/mission");
				ShowWhen(session, "MissionItem_0002/LabelTitle_");
				// One claim adds 1 present and the claim-all adds 2 more, giving presents + 3
				// below.
				int presents = Game.Server.State.Player.Presents.Count;

				// the second of the list, by its own tap
				session.Run("tap UI Root/MainPanel/ListNormal/Scroll View/Grid/MissionItem_0001");
				string shown = ShowWhen(session, "RewardDialog/itemNameLabel_");
				Assert.Contains("UI Root/RewardDialog/itemNameLabel_: ", shown);
				Assert.Contains("クリア報酬をアイテムボックスに送りました！", shown);
				Assert.DoesNotContain("狩りを5回クリアしよう", shown);
				Assert.Contains("狩りを1回クリアしよう", shown);
				Assert.Equal(presents + 1, Game.Server.State.Player.Presents.Count);
				Assert.Equal(HomeHandlers.MissionState.Rewarded, Game.Server.State.Player.Missions.Single(m => m.MissionId == 2).Status);

				session.Run("tap UI Root/RewardDialog/closeButton_");
				session.Run("frames 30");
				session.Run("tap UI Root/MainPanel/AllGet");
				shown = ShowWhen(session, "報酬を受け取りました。");
				Assert.Contains("一括受取 / 報酬を受け取りました。", shown);
				Assert.Contains("MissionItem_0000/LabelTitle_: 狩りを10回クリアしよう", shown);
				Assert.DoesNotContain("MissionItem_0001", shown);
				Assert.Equal(presents + 3, Game.Server.State.Player.Presents.Count);
				// Only mission 3, still under way, is left unrewarded.
				Assert.Equal(new[] { 3 }, Game.Server.State.Player.Missions.Where(m => m.Status != HomeHandlers.MissionState.Rewarded).Select(m => m.MissionId));
			}
		}

		/// <summary>The present box's item tab (the box's first visit tutorial seen): the last item unchecked, the page's accept takes the two others.</summary>
		static PlayerSession AtPresentBoxItems()
		{
			// The tutorial bit skips the box's first-visit tutorial, which would otherwise cover
			// the page.
			PlayerSession session = AtHome(p => p.TutorialFlag |= 1 << (int)TutorialManager.InGameType.ItemBox);
			session.Run("tap UI Root/right_menu/present");
			ShowWhen(session, "UI Root/MainWindow/PageNumber/NowPage: 1");
			session.Run("tap UI Root/MainWindow/TopTab/Other");
			ShowWhen(session, "PresentItem2/TopFrame/Name");
			return session;
		}

		/// <summary>
		/// Presents: two of the three items are accepted with the page's button (the gold and the material land in the player's
		/// belongings and leave the box); with nothing checked, the page's button is off and takes no click.
		/// </summary>
		[Fact]
		public void PresentsAcceptTwoThenNothingChecked()
		{
			using (PlayerSession session = AtPresentBoxItems())
			{
				Assert.Contains(Grid + "PresentItem0/TopFrame/Name: 食糧", session.Run("show"));
				// Items start checked. Unchecking the food leaves the gold and the material for
				// the page's button.
				session.Run("tap " + Grid + "PresentItem0/MainFrame/Common/CheckBox");
				session.Run("tap UI Root/MainWindow/PageGetButton");
				string shown = ShowWhen(session, "MainText: アイテムを受け取りました");
				// 5000 held plus the 500 gold present.
				Assert.Contains("UI Root/MainWindow/PlayerStock/Gold/Value: 5500/100000", shown);
				Assert.DoesNotContain(Grid + "PresentItem1", shown);
				PlayerState player = Game.Server.State.Player;
				Assert.Equal(5500, player.Money);
				Assert.Equal(4, player.Materials.Single(m => m.Id == 3).Num);
				Assert.Equal(new[] { 3, 4 }, player.Presents.Select(p => p.PresentId).OrderBy(i => i));

				session.Run("tap CmpPresentBoxResultWindow.TapCloseButton");
				session.Run("frames 30");
				session.Run("tap " + Grid + "PresentItem0/MainFrame/Common/CheckBox");
				// nothing checked: the page's button is off (its collider too) and takes no click; nothing is sent
				Assert.StartsWith("not shown", session.Run("tap CmpPresentBoxSceneMain.TapPageAllGetItem"));
				Assert.Equal("button1_off", Commands.FindByPath("UI Root/MainWindow/PageGetButton").GetComponent<UISprite>().spriteName);
				// The food present was never accepted, so the food stays at 800.
				Assert.Equal(800, player.Food);
				Assert.Equal(2, player.Presents.Count);
			}
		}

		/// <summary>The history lists a present accepted from the box with its own button, marked as received.</summary>
		[Fact]
		public void PresentHistoryListsWhatWasAccepted()
		{
			using (PlayerSession session = AtPresentBoxItems())
			{
				Assert.Contains(Grid + "PresentItem2/TopFrame/Name: ゴルド", session.Run("show"));
				session.Run("tap " + Grid + "PresentItem2/MainFrame/Common/GetButton");
				ShowWhen(session, "MainText: アイテムを受け取りました");
				session.Run("tap UI Root/MainWindow/History");
				Assert.True(session.RunUntilScene("PresentBoxHistoryScene", 300));
				string shown = ShowWhen(session, "HistoryText");
				// The gold taken out is now the history's first entry.
				Assert.Contains(Grid + "PresentItem0/TopFrame/Name: ゴルド", shown);
				Assert.Contains(Grid + "PresentItem0/MainFrame/Common/HistoryText: (受取)", shown);
				Assert.DoesNotContain(Grid + "PresentItem1", shown);
			}
		}

		/// <summary>A unit present taken apart (its sub-tab, its own button, yes) costs its price and gives its material; it leaves the box.</summary>
		[Fact]
		public void PresentUnitTakenApartGivesItsMaterialForGold()
		{
			using (PlayerSession session = AtHome(p => p.TutorialFlag |= 1 << (int)TutorialManager.InGameType.ItemBox))
			{
				session.Run("tap UI Root/right_menu/present");
				Assert.Contains(Grid + "PresentItem0/TopFrame/Name: 剣士", ShowWhen(session, "PresentItem0/TopFrame/Name"));
				session.Run("tap UI Root/MainWindow/SubTab/Disassembly");
				session.Run("tap " + Grid + "PresentItem0/MainFrame/Common/GetButton");
				Assert.Contains("UI Root/EatConfirmationWindow(Clone)/Window/Cost/Value: 100", ShowWhen(session, "Cost/Value"));
				session.Run("frames 30");
				session.Run("tap UI Root/EatConfirmationWindow(Clone)/Window/Yes");
				Assert.Contains("UI Root/GetMaterialResultWindow(Clone)/Window/Scroll View/Grid/PresentIcon(Clone)/Num: ×1", ShowWhen(session, "GetMaterialResultWindow"));
				PlayerState player = Game.Server.State.Player;
				// 5000 minus the 100 shown as the cost.
				Assert.Equal(4900, player.Money);
				Assert.Equal(13, player.Materials.Single(m => m.Id == 1).Num);
				Assert.DoesNotContain(player.Presents, p => p.PresentId == 4);
				Assert.Equal(HomeHandlers.PresentOutput.Scrapped, player.PresentHistory.Single(p => p.PresentId == 4).OutputType);
			}
		}

		/// <summary>A unit present eaten (its sub-tab, its own button, yes) raises the material power by its materials' power; the result lists it.</summary>
		[Fact]
		public void PresentUnitEatenRaisesMaterialPower()
		{
			using (PlayerSession session = AtHome(p => p.TutorialFlag |= 1 << (int)TutorialManager.InGameType.ItemBox))
			{
				session.Run("tap UI Root/right_menu/present");
				ShowWhen(session, "PresentItem0/TopFrame/Name");
				session.Run("tap UI Root/MainWindow/SubTab/Eat");
				session.Run("tap " + Grid + "PresentItem0/MainFrame/Common/GetButton");
				Assert.Contains("UI Root/EatConfirmationWindow(Clone)/Window/ItemScrollView/PowerGrid/PresentPower(Clone): 力", ShowWhen(session, "Cost/Value"));
				session.Run("frames 30");
				session.Run("tap UI Root/EatConfirmationWindow(Clone)/Window/Yes");
				string shown = ShowWhen(session, "label_numMaterial_");
				Assert.Contains("MaterialPowerItemSmall(Clone)/Name: 力", shown);
				Assert.Contains("MaterialPowerItemSmall(Clone)/label_numMaterial_: 5", shown);
				PlayerState player = Game.Server.State.Player;
				Assert.Equal(5, player.MaterialPowers.Single(p => p.Id == 1).Num);
				// Eating costs the same 100 gold as taking the unit apart.
				Assert.Equal(4900, player.Money);
				Assert.Equal(HomeHandlers.PresentOutput.Eaten, player.PresentHistory.Single(p => p.PresentId == 4).OutputType);
			}
		}

		/// <summary>Player information (from the footer) shows the leader the player chose, with its level, on the leader tab.</summary>
		[Fact]
		public void PlayerInformationShowsTheLeaderUnit()
		{
			using (PlayerSession session = AtHome(p => p.FriendlyOwnunitId = 3))
			{
				session.Run("tap UI Root/Footer/child_Formation_/player");
				Assert.True(session.RunUntilScene("PlayerInformationScene", 300));
				Assert.Contains("UI Root/UnitInfoWindow/box_name/name: テストユーザー", ShowWhen(session, "player_war_area/total_atk/Value"));
				session.Run("tap UI Root/UnitInfoWindow/tab/player_leader");
				string shown = session.Run("show");
				Assert.Contains("UI Root/UnitInfoWindow/tab/player_leader_area/name/Value: 弓兵", shown);
				Assert.Contains("UI Root/UnitInfoWindow/tab/player_leader_area/name/frame/Value: 2", shown);
			}
		}

		/// <summary>
		/// The home's party carousel, turned by dragging the player's own unit (the second) to the middle: the detail window
		/// shows the player's name, and a tap on the unit opens PlayerInformationScene.
		/// </summary>
		[Fact]
		public void PartyCarouselTurnedToThePlayerOpensPlayerInformation()
		{
			const string Wrap = "UI Root/Party/Scroll View/Wrap/";
			using (PlayerSession session = AtHome())
			{
				Assert.Contains("UI Root/Party/Detail/Window/Name: 【剣士】", session.Run("show"));
				// An empty answer means the drag went through.
				Assert.Equal("", session.Run("drag " + Wrap + "HomePartyUnit1 to " + Wrap + "HomePartyUnit0"));
				Assert.Contains("UI Root/Party/Detail/Window/Name: 【テストユーザー】", session.Run("show"));
				session.Run("tap " + Wrap + "HomePartyUnit1");
				Assert.True(session.RunUntilScene("PlayerInformationScene", 300), session.Run("show"));
			}
		}

		/// <summary>The home's menu and the footer's buttons lead to their scenes (OtherMenuScene carries the footer on).</summary>
		[Fact]
		public void MenuAndFooterLeadToTheirScenes()
		{
			using (PlayerSession session = AtHome())
			{
				session.Run("tap UI Root/right_menu/menu/etc");
				Assert.True(session.RunUntilScene("OtherMenuScene", 300));
				session.Run("frames 30");
				session.Run("tap UI Root/Footer/child_home_");
				Assert.True(session.RunUntilScene("HomeScene", 300));
				// 5000 is the seeded gold.
				Assert.Contains("UI Root/status/Gold/label_now: 5000", ShowWhen(session, "UI Root/status/Gold/label_now"));
				session.Run("tap UI Root/Footer/child_unit_");
				Assert.True(session.RunUntilScene("UnitTopScene", 300));
			}
		}

		/// <summary>
		/// その他's entries: the blend, the dictionary and the scenario re-read open their scenes and their back buttons return
		/// to the menu; the help window shows its questions and opens the web help; the notification settings turn the news off
		/// (user/basic/set) on OK.
		/// </summary>
		[Fact]
		public void OtherMenuEntriesOpenAndReturn()
		{
			using (PlayerSession session = AtHome())
			{
				// entries and backs are parallel arrays: backs[i] is the back button of
				// entries[i]'s scene. Only ScenarioReread's button sits under UI Root.
				string[] entries = { "UnitMix", "UnitDictionary", "ScenarioReread" };
				string[] backs = { "RootObject/Script/BackButton", "RootObject/Script/BackButton", "UI Root/RootObject/Script/Main/BackButton" };
				for (int i = 0; i < entries.Length; i++)
				{
					Assert.True(session.OpenFromOtherMenu(entries[i], entries[i] + "Scene"), Commands.Show());
					session.Run("frames 120");
					session.Run("tap " + backs[i]);
					Assert.True(session.RunUntilScene("OtherMenuScene", 600), Commands.Show());
					// Each pass ends at HomeScene, so every entry is opened from the same starting
					// point.
					session.Run("tap UI Root/Footer/child_home_");
					Assert.True(session.RunUntilScene("HomeScene", 600));
				}
				session.Run("tap UI Root/right_menu/menu/etc");
				Assert.True(session.RunUntilScene("OtherMenuScene", 600));
				session.Run("frames 30");
				session.Run("tap UI Root/Menu/Help");
				// The window object exists once the tap is made, but it is usable only when its
				// state reaches View.
				CmpUIHelpWindow help = (CmpUIHelpWindow)Object.FindObjectOfType(typeof(CmpUIHelpWindow));
				Assert.True(session.RunUntil(() => help.state_ == CmpUIWindow.State.View, 300));
				Assert.Contains("UI Root/HelpWindow/Top/QandA: Q. スタミナはどうすれば回復しますか？", session.Run("show"));
				session.Run("tap UI Root/HelpWindow/Top/ToHelp");
				Assert.True(session.RunUntil(() => CustomWebView.WebViewDialogManager.Dialogs.Any(d => d.Url == CmpUIHelpWindow.HelpUrl && !d.Destroyed), 300));
				session.Run("tap UI Root/HelpWindow/Back");
				Assert.True(session.RunUntil(() => help.state_ == CmpUIWindow.State.View && help.fieldTop_.activeSelf, 300));

				session.Run("tap UI Root/Menu/NotificationSetting");
				CmpNotificationSettingWindow notification = (CmpNotificationSettingWindow)Object.FindObjectOfType(typeof(CmpNotificationSettingWindow));
				Assert.True(session.RunUntil(() => notification.state_ == CmpUIWindow.State.View, 300));
				// The news toggle starts on; the tap below turns it off.
				Assert.True(notification.infoToggle_.value);
				session.Run("tap UI Root/NotificationSettingWindow/Info");
				session.Run("tap UI Root/NotificationSettingWindow/OK");
				// The server flag and the window's close state are waited for together. The flag
				// is set only by the OK tap's request.
				Assert.True(session.RunUntil(() => Game.Server.State.Player.PushNoticeFlag == 0 && notification.state_ == CmpUIWindow.State.Close, 600), Commands.Show());
			}
		}
	}
}
