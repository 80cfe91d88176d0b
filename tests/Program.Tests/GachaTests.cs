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
		const string RareGacha = "UI Root/MainWindow/0";
		const string Confirmation = "UI Root/GatshaConfirmationWindow(Clone)";
		const string Shop = "UI Root/ShopWindow(Clone)";

		/// <summary>The returning player in GatshaScene, its gachas listed (the Rare tab opens first).</summary>
		static PlayerSession GatshaScene()
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			OpenGatshaScene(session);
			return session;
		}

		static void OpenGatshaScene(PlayerSession session)
		{
			session.Run("scene GatshaScene");
			bool listed = session.RunUntil(() => session.Run("show").Contains(RareGacha + "/label_gathaName_: レアガチャ"), 600);
			Assert.True(listed, session.Run("show"));
		}

		static PlayerState Server
		{
			get { return Game.Server.State.Player; }
		}

		/// <summary>
		/// Draws the Rare gacha once with 5 of the 10 stones (its pool narrowed to 剣豪, a unit the player never had):
		/// the unit waits in the present box, and the result scene reveals it as a new unit.
		/// </summary>
		[Fact]
		public void DrawOnceWithStones()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				JsonObject rare = Game.Server.State.Seed.Gachas.OfType<JsonObject>().First(g => (int)g["gashapon_id"] == 2);
				rare["pool"] = new JsonArray(new JsonObject { ["unit_id"] = 5, ["rate"] = 1 });
				Server.Units.RemoveAll(u => u.UnitId == 5);
				Server.UnitHistory.Remove(5);
				OpenGatshaScene(session);

				int presents = Server.Presents.Count;
				session.Run("tap " + RareGacha + "/PlayButton/Stone/One");
				session.Run("frames 30");
				string shown = session.Run("show");
				Assert.Contains(Confirmation + "/label_confirmation_: レアガチャを\\n1回引きます。よろしいですか？", shown);
				Assert.Contains(Confirmation + "/label_useNum_: 使用する精霊石:5個", shown);

				session.Run("tap " + Confirmation + "/Window/YesButton");
				Assert.True(session.RunUntilScene("GatshaResultScene", 600));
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

				// the result: one unit, marked new; OK leads back to the gacha
				GameObject item = Commands.FindByPath("UI Root/GetUnitResultWindow/Window/Grid/Item0");
				Assert.Equal(5, item.GetComponent<CmpGetUnitResultItem>().unit.reward_.id_);
				Assert.True(item.GetComponent<CmpGetUnitResultItem>().objNew_.activeSelf);
				Assert.False(Commands.FindByPath("UI Root/GetUnitResultWindow/Window/Grid/Item1").activeSelf);
				session.Run("tap UI Root/GetUnitResultWindow/Window/EndButton");
				Assert.True(session.RunUntilScene("GatshaScene", 300));
				session.Run("frames 60");
				Assert.Contains(RareGacha + "/PointFrame/Stone/Value: 5", session.Run("show"));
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
				Game.Server.State.Seed.Gachas.OfType<JsonObject>().First(g => (int)g["gashapon_id"] == 2)["end_date"] = 1700000001L;
				session.Run("tap " + RareGacha + "/PlayButton/Stone/One");
				session.Run("frames 30");
				session.Run("tap " + Confirmation + "/Window/YesButton");
				session.Run("frames 60");
				Assert.Contains("dialog: #", session.Run("show"));
				Assert.Contains("UI Root/Dialog(Clone)/textLabel_: 現在このガチャの期間外です。", session.Run("show"));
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
				InAppPurchaseBinding.TestMakeNextPurchasePaid();
				session.Run("tap UI Root/AgeConfirmWindow(Clone)/Window/YesButton");
				session.Run("frames 60");
				Assert.Contains(Shop + "/Window/HeaderBg/HeaderTitle: 所持15個", session.Run("show"));
				Assert.Equal(5, Server.SstonePaid);
				Assert.Single(Server.PurchaseOrders);
				Assert.StartsWith("onTransactionFinish {\"response_code\":40,", InAppPurchaseBinding.Answers.Last());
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
