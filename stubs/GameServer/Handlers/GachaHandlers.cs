// Stands in for the game's server: the gacha (gacha/list, gacha/exec), the unit library (unit/history),
// the spirit-stone shop (purchase/list, purchase/exec with its receipt check) and spirit stones turned
// into gold or food (buy/gold, buy/food).
// A gacha draws from its pool in seed.json ("gachas") and puts what it draws in the present box, as
// the client reads it (the reply's presents wait in the box for 30 days, outputType 0; the box says
// "ガチャで獲得したユニットです"; the result window leads to the box; a drawn unit counts as new until the
// library has it). Stones are taken free ones first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class GachaHandlers
	{
		// result_info.err_code numbers, as the client names them (src/API/ErrorCode.cs).
		/// <summary>ERR_USER_NOT_ENOUGH_SSTONE: buy/gold or buy/food with fewer stones than asked.</summary>
		public const int UserNotEnoughSstone = 6002;
		/// <summary>ERR_GACHA_OUT_OF_DATETIME: the gacha is not in its period (the gacha scene goes home).</summary>
		public const int GachaOutOfDatetime = 8003;
		/// <summary>ERR_GACHA_NOT_ENOUGH_FPOINT.</summary>
		public const int GachaNotEnoughFpoint = 8006;
		/// <summary>ERR_GACHA_NOT_ENOUGH_SSTONE.</summary>
		public const int GachaNotEnoughSstone = 8007;
		/// <summary>ERR_GACHA_NOT_MATCH_FIRST_FLAG: a first-draw price asked where the gacha offers none.</summary>
		public const int GachaNotMatchFirstFlag = 8008;
		/// <summary>ERR_PURCHASE_EXEC_GRANT_ALREADY: the receipt's order was granted before (the shop then finishes it).</summary>
		public const int PurchaseExecGrantAlready = 11005;

		/// <summary>GashaponData.COSTTYPE.</summary>
		private const int CostFriendPoint = 1;
		private const int CostStone = 2;

		/// <summary>PresentData.FromType.GACHA; RewardData.TYPE.Unit.</summary>
		private const int FromGacha = 1;
		private const int RewardUnit = 1;

		/// <summary>Days a present waits in the box (the client's canned gacha reply gives 30).</summary>
		private const int PresentDays = 30;

		public static void Register(GameServer _server)
		{
			_server.Add("gacha/list", List);
			_server.Add("gacha/exec", Exec);
			_server.Add("unit/history", History);
			_server.Add("purchase/list", PurchaseList);
			_server.Add("purchase/exec", PurchaseExec);
			_server.Add("buy/gold", BuyGold);
			_server.Add("buy/food", BuyFood);
		}

		#region gacha

		/// <summary>Response.ReadGashapons: gashapons, the ones in their period, without their pools.</summary>
		private static JsonObject List(Request _req)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			JsonArray list = new JsonArray();
			foreach (JsonObject gacha in Gachas(_req.State).Where(g => InPeriod(g, now)))
			{
				JsonObject item = (JsonObject)gacha.DeepClone();
				item.Remove("pool");
				list.Add(item);
			}
			return new JsonObject { ["gashapons"] = list };
		}

		/// <summary>
		/// {gashapon_id, times, first} → presents (the units drawn, put in the present box) and user_status:
		/// the price (cost_one a draw, cost_ten for ten stones) is taken from the stones or friend points.
		/// </summary>
		private static JsonObject Exec(Request _req)
		{
			PlayerState player = _req.Player;
			JsonObject gacha = Gachas(_req.State).FirstOrDefault(g => (int?)g["gashapon_id"] == _req.Int("gashapon_id"));
			int times = _req.Int("times");
			if (gacha == null || times < 1 || times > 10)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "ガチャの指定が正しくありません。");
			}
			if (!InPeriod(gacha, DateTimeOffset.UtcNow.ToUnixTimeSeconds()))
			{
				throw new ServerError(GachaOutOfDatetime, "現在このガチャの期間外です。");
			}
			if (_req.Int("first") != 0)
			{
				// no gacha of this world offers a first-draw price
				throw new ServerError(GachaNotMatchFirstFlag, "初回状態が不正です。");
			}

			int costOne = (int)gacha["cost_one"];
			if ((int)gacha["cost_type"] == CostStone)
			{
				int cost = times == 10 ? (int)gacha["cost_ten"] : costOne * times;
				if (player.Sstone < cost)
				{
					throw new ServerError(GachaNotEnoughSstone, "精霊石が不足しています。");
				}
				TakeStones(player, cost);
			}
			else
			{
				int cost = costOne * times;
				if (player.FriendPoint < cost)
				{
					throw new ServerError(GachaNotEnoughFpoint, "友軍ポイントが不足しています。");
				}
				player.FriendPoint -= cost;
			}

			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			JsonArray presents = new JsonArray();
			for (int i = 0; i < times; i++)
			{
				Present present = new Present
				{
					PresentId = player.Presents.Concat(player.PresentHistory).Select(p => p.PresentId).DefaultIfEmpty().Max() + 1,
					FromType = FromGacha,
					Type = RewardUnit,
					Id = Draw((JsonArray)gacha["pool"]),
					Volume = 1,
					Color = 0,
					Message = string.Empty,
					TimeGet = now,
					TimeLimit = now + PresentDays * 24 * 60 * 60,
				};
				player.Presents.Add(present);
				JsonObject item = JsonSerializer.SerializeToNode(present, ServerState.JsonOptions).AsObject();
				item["outputType"] = 0;
				presents.Add(item);
			}
			// the tutorial's first gacha (CmpGatshaSceneMain) takes the tutorial on
			TutorialHandlers.Step(player, 19);
			return new JsonObject { ["presents"] = presents, ["user_status"] = UserHandlers.UserStatus(player) };
		}

		/// <summary>
		/// {history}: the unit ids the library has, i.e. every unit the player has owned. A drawn unit waits in the
		/// present box, so it is new (not in the history) until it is taken out of the box.
		/// </summary>
		private static JsonObject History(Request _req)
		{
			PlayerState player = _req.Player;
			foreach (int unitId in player.Units.Select(u => u.UnitId))
			{
				if (!player.UnitHistory.Contains(unitId))
				{
					player.UnitHistory.Add(unitId);
				}
			}
			player.UnitHistory.Sort();
			return new JsonObject { ["history"] = new JsonArray(player.UnitHistory.Select(id => (JsonNode)id).ToArray()) };
		}

		private static IEnumerable<JsonObject> Gachas(ServerState _state)
		{
			return _state.Seed.Gachas == null ? Enumerable.Empty<JsonObject>() : _state.Seed.Gachas.OfType<JsonObject>();
		}

		/// <summary>start_date / end_date in unix seconds; 0 is no limit.</summary>
		private static bool InPeriod(JsonObject _row, long _now)
		{
			long start = (long?)_row["start_date"] ?? 0;
			long end = (long?)_row["end_date"] ?? 0;
			return (start == 0 || start <= _now) && (end == 0 || _now < end);
		}

		/// <summary>A unit id from the pool, each {unit_id, rate} as likely as its rate.</summary>
		private static int Draw(JsonArray _pool)
		{
			List<JsonObject> entries = _pool.OfType<JsonObject>().ToList();
			int pick = Random.Shared.Next(entries.Sum(e => (int)e["rate"]));
			foreach (JsonObject entry in entries)
			{
				pick -= (int)entry["rate"];
				if (pick < 0)
				{
					return (int)entry["unit_id"];
				}
			}
			return (int)entries[entries.Count - 1]["unit_id"];
		}

		#endregion

		#region shop

		/// <summary>Response.ReadPurchaseDatas: products on sale, in their order.</summary>
		private static JsonObject PurchaseList(Request _req)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			JsonArray list = new JsonArray();
			foreach (JsonObject product in Products(_req.State).Where(p => InPeriod(p, now)).OrderBy(p => (int)p["order_num"]))
			{
				list.Add(product.DeepClone());
			}
			return new JsonObject { ["products"] = list };
		}

		/// <summary>
		/// {product_id, receipt_android_1 (Base64 of the store's purchase data), receipt_android_2 (its signature), …} → {plus}:
		/// only a receipt the store signed, for this product and this player, grants the product's stones, once.
		/// The stand-in store signs with Base64(SHA-256(purchase data)) (stubs/Plugins/InAppBilling.cs).
		/// </summary>
		private static JsonObject PurchaseExec(Request _req)
		{
			PlayerState player = _req.Player;
			JsonObject product = Products(_req.State).FirstOrDefault(p => (int?)p["id"] == _req.Int("product_id"));
			if (product == null)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "商品が見つかりません。");
			}

			JsonObject purchase = null;
			try
			{
				string data = Encoding.UTF8.GetString(Convert.FromBase64String(_req.Str("receipt_android_1")));
				string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(data)));
				if (signature == _req.Str("receipt_android_2"))
				{
					purchase = JsonNode.Parse(data) as JsonObject;
				}
			}
			catch (Exception e) when (e is FormatException || e is JsonException)
			{
				purchase = null;
			}
			if (purchase == null || (string)purchase["productId"] != (string)product["key_purchase"]
				|| (string)purchase["developerPayload"] != player.UserId.ToString() || (int?)purchase["purchaseState"] != 0)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "レシートが正しくありません。");
			}

			string orderId = (string)purchase["orderId"];
			if (player.PurchaseOrders.Contains(orderId))
			{
				throw new ServerError(PurchaseExecGrantAlready, "この購入は付与済みです。");
			}
			int plus = (int)product["num"];
			player.PurchaseOrders.Add(orderId);
			player.SstonePaid += plus;
			return new JsonObject { ["plus"] = plus, ["user_status"] = UserHandlers.UserStatus(player) };
		}

		private static IEnumerable<JsonObject> Products(ServerState _state)
		{
			return _state.Seed.Products == null ? Enumerable.Empty<JsonObject>() : _state.Seed.Products.OfType<JsonObject>();
		}

		#endregion

		#region stones → gold, food

		/// <summary>{sstone_count} → {money, sstone_free, sstone_paid}: each stone buys service_setting's buy_gold_per_sstone, up to money_max.</summary>
		private static JsonObject BuyGold(Request _req)
		{
			PlayerState player = _req.Player;
			int gold = Spend(_req, "buy_gold_per_sstone");
			player.Money = Math.Min(player.Money + gold, Math.Max(player.Money, player.MoneyMax));
			return new JsonObject { ["money"] = player.Money, ["sstone_free"] = player.SstoneFree, ["sstone_paid"] = player.SstonePaid };
		}

		/// <summary>{sstone_count} → {food, sstone_free, sstone_paid}: each stone buys service_setting's buy_food_per_sstone, up to food_max.</summary>
		private static JsonObject BuyFood(Request _req)
		{
			PlayerState player = _req.Player;
			int food = Spend(_req, "buy_food_per_sstone");
			player.Food = Math.Min(player.Food + food, Math.Max(player.Food, player.FoodMax));
			return new JsonObject { ["food"] = player.Food, ["sstone_free"] = player.SstoneFree, ["sstone_paid"] = player.SstonePaid };
		}

		/// <summary>Takes sstone_count stones; returns what they buy at the service_setting rate.</summary>
		private static int Spend(Request _req, string _rate)
		{
			int count = _req.Int("sstone_count");
			if (count < 1)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "精霊石の数が正しくありません。");
			}
			if (_req.Player.Sstone < count)
			{
				throw new ServerError(UserNotEnoughSstone, "精霊石が不足しています。");
			}
			TakeStones(_req.Player, count);
			return count * (int)_req.State.Seed.Masters["service_setting"][_rate];
		}

		#endregion

		/// <summary>Takes stones, the free ones first.</summary>
		private static void TakeStones(PlayerState _player, int _count)
		{
			int free = Math.Min(_player.SstoneFree, _count);
			_player.SstoneFree -= free;
			_player.SstonePaid -= _count - free;
		}
	}
}
