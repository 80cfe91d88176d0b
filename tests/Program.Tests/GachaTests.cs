using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>The gacha and the shop, from the start: drawing units, a draw the stones don't cover, buying stones, buying gold.</summary>
	[Collection("player")]
	public class GachaTests
	{
		/// <summary>
		/// This is the first item of whichever tab is open. The tab tests read the Normal and Limit
		/// gachas under this same path.
		/// </summary>
		const string RareGacha = "UI Root/MainWindow/0";
		const string Confirmation = "UI Root/GatshaConfirmationWindow(Clone)";
		const string Shop = "UI Root/ShopWindow(Clone)";
		const string PresentGrid = "UI Root/MainWindow/PresentBox/Scroll View/Grid/";

		/// <summary>
		/// The returning player (arranged on the server before logging in) goes from the home to GatshaScene with the
		/// footer's gacha button; its gachas are listed (the Rare tab opens first).
		/// </summary>
		static PlayerSession GatshaScene(System.Action<PlayerState> _player = null)
		{
			PlayerSession session = PlayerSession.ReturningPlayer(_player);
			Assert.Equal("HomeScene", Application.loadedLevelName);
			session.Run("tap UI Root/Footer/child_gacha_");
			Assert.True(session.RunUntilScene("GatshaScene", 300));
			// The Rare tab's name label is the sign that the list has loaded. Tapping before it
			// shows would hit no gacha item.
			bool listed = session.RunUntil(() => session.Run("show").Contains(RareGacha + "/label_gathaName_: レアガチャ"), 600);
			Assert.True(listed, session.Run("show"));
			return session;
		}

		/// <summary>Runs frames until a label shows at the path (at most 600); returns what `show` prints then.</summary>
		static string ShowWhen(PlayerSession _session, string _path)
		{
			// The leading newline and trailing ": " match a whole path at the start of a line, not
			// the tail of a longer path. The wait's result is not checked, so a timeout shows up
			// only in the caller's assertions.
			_session.RunUntil(() => Commands.Show().Contains("\n" + _path + ": "), 600);
			return _session.Run("show");
		}

		/// <summary>
		/// This is the fake server's live player state. Reads taken after frames have run give the
		/// server's view, not the client's.
		/// </summary>
		static PlayerState Server
		{
			get { return Game.Server.State.Player; }
		}

		/// <summary>
		/// Draws the Rare gacha once with 5 of the 10 stones (its pool narrowed to 剣豪, a unit the player never had):
		/// the result reveals it as a new unit, it waits in the present box, and taken out of the box it joins the units.
		/// </summary>
		[Fact]
		public void DrawOnceWithStones()
		{
			using (PlayerSession session = GatshaScene(p =>
			{
				// Unit 5 is removed from both the units and the history, so the draw counts as new
				// and the result marks it with objNew_.
				p.Units.RemoveAll(u => u.UnitId == 5);
				p.UnitHistory.Remove(5);
				// Setting the ItemBox tutorial bit keeps the present box's first-visit tutorial
				// from running when the test goes there later.
				p.TutorialFlag |= 1 << (int)TutorialManager.InGameType.ItemBox;
			}))
			{
				// The pool is changed on the server's seed after the scene has listed the gachas,
				// so only the draw sees the change. With a single entry, the draw can only give
				// unit 5.
				JsonObject rare = Game.Server.State.Seed.Gachas.OfType<JsonObject>().First(g => (int)g["gashapon_id"] == 2);
				rare["pool"] = new JsonArray(new JsonObject { ["unit_id"] = 5, ["rate"] = 1 });
				// The count is taken before the draw, so Skip(presents) leaves only what the draw
				// added to the end of the list.
				int presents = Server.Presents.Count;
				session.Run("tap " + RareGacha + "/PlayButton/Stone/One");
				session.Run("frames 30");
				string shown = session.Run("show");
				Assert.Contains(Confirmation + "/label_confirmation_: レアガチャを\\n1回引きます。よろしいですか？", shown);
				Assert.Contains(Confirmation + "/label_useNum_: 使用する精霊石:5個", shown);

				session.Run("tap " + Confirmation + "/Window/YesButton");
				Assert.True(session.RunUntilScene("GatshaResultScene", 600));
				// 10 stones minus the 5 for one draw.
				Assert.Equal(5, Server.Sstone);
				Present drawn = Assert.Single(Server.Presents.Skip(presents));
				Assert.Equal(1, drawn.Type);
				Assert.Equal(5, drawn.Id);

				// the new unit's window (its name comes in after the slide, timed by the clock); a touch opens its info
				Assert.True(session.RunUntil(() => session.Run("show").Contains("UI Root/GetNewUnit(Clone)/label_unitName_: 剣豪"), 5000), session.Run("show"));
				session.Run("tap CmpGetNewUnit.CreateUnitInfo");
				Assert.Contains("UI Root/UnitInfoWindow(Clone)/box_name/name: 剣豪", session.Run("show"));
				session.Run("tap CmpUnitInfoWindow.OnTap_Close");
				session.Run("frames 60");

				// the result: one unit, marked new
				CmpGetUnitResultItem result = Commands.FindByPath("UI Root/GetUnitResultWindow/Window/Grid/Item0").GetComponent<CmpGetUnitResultItem>();
				Assert.Equal(5, result.unit.reward_.id_);
				Assert.True(result.objNew_.activeSelf);
				// A single draw fills only the first result slot.
				Assert.False(Commands.FindByPath("UI Root/GetUnitResultWindow/Window/Grid/Item1").activeSelf);

				// to the present box: the unit drawn is there; taken out, it is one of the player's units
				session.Run("tap UI Root/GetUnitResultWindow/Window/PresentButton");
				Assert.True(session.RunUntilScene("PresentBoxScene", 300));
				Assert.True(session.RunUntil(() => Commands.Show().Contains("/TopFrame/Name: 剣豪"), 600), session.Run("show"));
				// The drawn unit's slot is not fixed, because the box also holds the seeded
				// presents. The wait above ensures this regex matches.
				string item = System.Text.RegularExpressions.Regex.Match(session.Run("show"), @"(PresentItem\d+)/TopFrame/Name: 剣豪").Groups[1].Value;
				session.Run("tap " + PresentGrid + item + "/MainFrame/Common/GetButton");
				session.Run("frames 30");
				session.Run("tap UI Root/GetConfirmationWindow(Clone)/Window/Yes");
				// The accept request resolves over frames, so the test polls the server.
				Assert.True(session.RunUntil(() => Server.Units.Any(u => u.UnitId == 5), 300), session.Run("show"));
				Assert.DoesNotContain(Server.Presents, p => p.PresentId == drawn.PresentId);
			}
		}

		/// <summary>
		/// Ten draws cost 50 stones: the confirmation's own check says the stones are short and offers the shop;
		/// where the client still counts stones the server has spent, the server's refusal (8007) reopens the same window.
		/// </summary>
		[Fact]
		public void DrawWithTooFewStones()
		{
			using (PlayerSession session = GatshaScene())
			{
				int presents = Server.Presents.Count;
				session.Run("tap " + RareGacha + "/PlayButton/Stone/Multiple");
				session.Run("frames 30");
				string shown = session.Run("show");
				// 50 stones for ten draws is more than the 10 held. The confirmation turns into
				// the lack message, and its yes button turns into buying stones.
				Assert.Contains(Confirmation + "/label_confirmation_: 精霊石が不足しています。", shown);
				Assert.Contains(Confirmation + "/label_useNum_: 使用する精霊石:50個", shown);
				Assert.Contains(Confirmation + "/Window/YesButton/Label: 精霊石購入", shown);

				session.Run("tap " + Confirmation + "/Window/YesButton");
				session.Run("frames 60");
				Assert.Contains(Shop + "/Window/HeaderBg/HeaderTitle: 所持10個", session.Run("show"));
				session.Run("tap " + Shop + "/Window/CloseButton");
				session.Run("frames 30");

				// the stones were spent elsewhere: the client still shows 10
				Server.SstoneFree = 2;
				session.Run("tap " + RareGacha + "/PlayButton/Stone/One");
				session.Run("frames 30");
				Assert.Contains(Confirmation + "/label_confirmation_: レアガチャを\\n1回引きます。よろしいですか？", session.Run("show"));
				session.Run("tap " + Confirmation + "/Window/YesButton");
				session.Run("frames 60");
				shown = session.Run("show");
				Assert.StartsWith("scene: GatshaScene", shown);
				Assert.Contains(Confirmation + "/label_confirmation_: 精霊石が不足しています。", shown);
				// The refused draw spent nothing, took nothing from the 2 stones and added no
				// present.
				Assert.Equal(2, Server.Sstone);
				Assert.Equal(presents, Server.Presents.Count);
			}
		}

		/// <summary>The top tabs show each kind of gacha: Normal the friend-point gacha, Limit the limited one with its end.</summary>
		[Fact]
		public void TopTabsShowEachKind()
		{
			using (PlayerSession session = GatshaScene())
			{
				session.Run("tap UI Root/TopTab/Normal");
				string shown = session.Run("show");
				Assert.Contains(RareGacha + "/label_gathaName_: 友軍ガチャ", shown);
				Assert.Contains(RareGacha + "/PlayButton/Friend/Multiple/NoneFirst/Cost: (友軍P [ffff00]200P[-])", shown);
				Assert.DoesNotContain("PlayButton/Stone", shown);

				session.Run("tap UI Root/TopTab/Limit");
				shown = session.Run("show");
				Assert.Contains(RareGacha + "/label_gathaName_: 期間限定ガチャ", shown);
				Assert.Contains(RareGacha + "/label_timeLimit_: 2100/01/01 00:00まで", shown);
				Assert.Contains(RareGacha + "/PlayButton/Stone/One/Value: (精霊石[ffff00]10個[-])", shown);

				// its legal notice opens in the web view
				session.Run("tap " + RareGacha + "/AllDatailButton/Other/Settlement");
				session.Run("frames 30");
				// This is the web view most recently opened, which is the one the Settlement tap
				// created.
				CustomWebView.WebViewDialogManager web = CustomWebView.WebViewDialogManager.Dialogs.Last();
				Assert.Equal(WEBVIEW.HtmlUrl.FUND_SETTLEMENT, web.Url);
				Assert.True(web.Visible);
			}
		}

		/// <summary>A gacha whose period ended after the list was read: the server refuses (8003), the scene says so and goes home.</summary>
		[Fact]
		public void DrawOutOfPeriodGoesHome()
		{
			using (PlayerSession session = GatshaScene())
			{
				// The end date is changed on the seed after the list was read, so the client still
				// shows the gacha as open.
				Game.Server.State.Seed.Gachas.OfType<JsonObject>().First(g => (int)g["gashapon_id"] == 2)["end_date"] = 1700000001L;
				session.Run("tap " + RareGacha + "/PlayButton/Stone/One");
				session.Run("frames 30");
				session.Run("tap " + Confirmation + "/Window/YesButton");
				session.Run("frames 60");
				Assert.Contains("dialog: #", session.Run("show"));
				Assert.Contains("UI Root/Dialog(Clone)/textLabel_: 現在このガチャの期間外です。", session.Run("show"));
				// A refused draw spends no stones.
				Assert.Equal(10, Server.Sstone);

				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				Assert.True(session.RunUntilScene("HomeScene", 300));
			}
		}

		/// <summary>
		/// The shop lists the products; a product asks the age first (no purchase before the answer), then the store
		/// answers unpaid: no stones, the shop stays as it was.
		/// </summary>
		[Fact]
		public void BuyStonesEndsUnpaid()
		{
			using (PlayerSession session = GatshaScene())
			{
				OpenShopAndAgeConfirmation(session);
				// Before the age is answered, no product data has been asked of the store.
				Assert.DoesNotContain(InAppPurchaseBinding.Requests, r => r.StartsWith("Connect_RequestProductData"));

				session.Run("tap UI Root/AgeConfirmWindow(Clone)/Window/YesButton");
				session.Run("frames 60");
				Assert.Contains("Connect_RequestProductData jp.program.sstone5 user=1", InAppPurchaseBinding.Requests);
				Assert.Contains(InAppPurchaseBinding.Answers, a => a.StartsWith("onPurchaseCallback {\"response_code\":0,"));
				string shown = session.Run("show");
				Assert.Contains(Shop + "/Window/HeaderBg/HeaderTitle: 所持10個", shown);
				Assert.DoesNotContain("dialog:", shown);
				Assert.Equal(10, Server.Sstone);
				Assert.Empty(Server.PurchaseOrders);
			}
		}

		/// <summary>A purchase the store answers paid (the test's own switch): the server checks its receipt, grants the product's stones once, and the store consumes it.</summary>
		[Fact]
		public void PaidPurchaseGrantsStones()
		{
			using (PlayerSession session = GatshaScene())
			{
				OpenShopAndAgeConfirmation(session);
				// This must be set before the yes tap, because that tap is what starts the
				// request.
				InAppPurchaseBinding.TestMakeNextPurchasePaid();
				session.Run("tap UI Root/AgeConfirmWindow(Clone)/Window/YesButton");
				session.Run("frames 60");
				// The 10 held plus the product's 5 go to the paid count; the free stones stay as
				// they were.
				Assert.Contains(Shop + "/Window/HeaderBg/HeaderTitle: 所持15個", session.Run("show"));
				Assert.Equal(5, Server.SstonePaid);
				Assert.Single(Server.PurchaseOrders);
				// The consume answer is the last one the store gives.
				Assert.StartsWith("onTransactionFinish {\"response_code\":40,", InAppPurchaseBinding.Answers.Last());
			}
		}

		/// <summary>
		/// Levelling up the safe costs 2000 gold of the 500 held: the gold-lack window offers 2 stones for 2000 gold
		/// (service_setting's 1000 a stone); buying turns them into gold.
		/// </summary>
		[Fact]
		public void BuyGoldWithStones()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer(p => p.Money = 500))
			{
				session.Run("tap UI Root/Footer/child_base_");
				Assert.True(session.RunUntilScene("FacilityScene", 300));
				ShowWhen(session, "UI Root/Facility/Base/NameFrame/LevelFrame/Value");
				session.Run("tap UI Root/Facility/Safe/Touch");
				ShowWhen(session, "UI Root/ConstructionWindow(Clone)/Window/YesButton/Label");
				session.Run("tap UI Root/ConstructionWindow(Clone)/Window/YesButton");
				ShowWhen(session, "UI Root/GoldLackWindow(Clone)/labelExplain_");
				string shown = session.Run("show");
				Assert.Contains("UI Root/GoldLackWindow(Clone)/labelExplain_: ゴルドが不足していますが\\n精霊石を2000ゴルドに変換しますか？", shown);
				Assert.Contains("UI Root/GoldLackWindow(Clone)/labelCostStoneNum_: ×2", shown);
				Assert.Contains("UI Root/GoldLackWindow(Clone)/labelExplain2_: ※精霊石1つを1000ゴルドに変換。", shown);

				session.Run("tap UI Root/GoldLackWindow(Clone)/Window/BuyButton");
				shown = ShowWhen(session, "UI Root/Dialog(Clone)/Window/HeaderBg/HeaderTitle");
				Assert.Contains("UI Root/Dialog(Clone)/Window/HeaderBg/HeaderTitle: ゴルドへの変換完了", shown);
				// Gold: 500 + 2 × 1000 = 2500. Free stones: 10 − 2 = 8.
				Assert.Contains("UI Root/State/Gold/label_now: 2500", shown);
				Assert.Contains("UI Root/State/Stone/label_now: 8", shown);
				Assert.Equal(2500, Server.Money);
				Assert.Equal(8, Server.SstoneFree);
			}
		}

		/// <summary>
		/// Fusing ブレイズヒール takes 200 food of the 50 held: the food-lack window offers a stone for 1000 food
		/// (service_setting's buy_food_per_sstone); buying turns it into food.
		/// </summary>
		[Fact]
		public void BuyFoodWithStones()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer(p => p.Food = 50))
			{
				session.Run("tap UI Root/Footer/child_ability_");
				Assert.True(session.RunUntilScene("AbilityTopScene", 300));
				session.Run("tap CmpFooterMenu.OnClick_Ability_Fusion");
				Assert.True(session.RunUntilScene("AbilityFusionScene", 600));
				Assert.True(session.RunUntil(() => Commands.Show().Contains("label_name_: ブレイズヒール"), 600));
				session.Run("frames 10");
				// a touch on the fusion list's item (pressed and released in place)
				GameObject item = EnginePlayer.AllObjects().Select(o => o.GetComponent<CmpAbilityFusionItem>())
					.First(i => i != null && i.transform.parent.name == "Grid" && i.label_name_.text == "ブレイズヒール").gameObject;
				item.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				item.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				item.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				ShowWhen(session, "UI Root/FusionUseWindow(Clone)/Window/Cost/FoodValue");
				session.Run("tap UI Root/FusionUseWindow(Clone)/Window/FusionButton");
				string shown = ShowWhen(session, "UI Root/FoodLackWindow(Clone)/labelExplain_");
				Assert.Contains("UI Root/FoodLackWindow(Clone)/labelExplain_: 食糧が不足していますが\\n精霊石を1000食糧に変換しますか？", shown);
				Assert.Contains("UI Root/FoodLackWindow(Clone)/labelCostStoneNum_: ×1", shown);

				session.Run("tap UI Root/FoodLackWindow(Clone)/Window/BuyButton");
				shown = ShowWhen(session, "UI Root/Dialog(Clone)/Window/HeaderBg/HeaderTitle");
				Assert.Contains("UI Root/Dialog(Clone)/Window/HeaderBg/HeaderTitle: 食糧への変換完了", shown);
				// Food: 50 + 1000 = 1050. Free stones: 10 − 1 = 9.
				Assert.Contains("UI Root/Food/label_now: 1050", shown);
				Assert.Equal(1050, Server.Food);
				Assert.Equal(9, Server.SstoneFree);
			}
		}

		/// <summary>Opens the shop from the gacha item and taps its first product (5 stones): the age confirmation opens.</summary>
		static void OpenShopAndAgeConfirmation(PlayerSession _session)
		{
			_session.Run("tap " + RareGacha + "/ShopButton");
			_session.Run("frames 60");
			string shown = _session.Run("show");
			Assert.Contains(Shop + "/Window/HeaderBg/HeaderTitle: 所持10個", shown);
			Assert.Contains(Shop + "/Window/Scroll View/Grid/ShopItem_0000/labelStone_: 精霊石5個", shown);
			Assert.Contains(Shop + "/Window/Scroll View/Grid/ShopItem_0000/labelPrice_: ￥120", shown);

			// The lists are cleared so later checks see only what the product tap and what follows
			// produced. The purchase tests depend on this.
			InAppPurchaseBinding.Requests.Clear();
			InAppPurchaseBinding.Answers.Clear();
			_session.Run("tap " + Shop + "/Window/Scroll View/Grid/ShopItem_0000");
			_session.Run("frames 30");
			CmpUIAgeConfirmWindow age = (CmpUIAgeConfirmWindow)Commands.FindComponent("CmpUIAgeConfirmWindow");
			Assert.NotNull(age);
			Assert.True(age.gameObject.activeInHierarchy);
		}
	}
}
