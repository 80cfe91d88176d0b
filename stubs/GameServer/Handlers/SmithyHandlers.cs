// Stands in for the game's server: the player's materials and equipment and the smithy's trade
// (material/list|protect|sell|scrap, equip/list|protect|make|sell).
// Prices are material_list's and equip_list's, with game_param_list's rates as the client reads them
// (MasterGameParameter: val1 / val2): 701 equipment sale, 801 material sale, 803 sale-only materials,
// 802 food from scrapping, 901 gold scrapping costs. Sold materials stay with the smith as stock,
// which crafting spends, and open the recipes whose open_material they reach.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class SmithyHandlers
	{
		private const int EquipmentSale = 701;
		private const int MaterialSale = 801;
		private const int MaterialScrapFood = 802;
		private const int MaterialSaleOnly = 803;
		private const int MaterialScrapCost = 901;

		/// <summary>equip make_flag 2: a recipe not opened yet (CmpSmithyScene.IsOpenRecipe).</summary>
		private const int RecipeClosed = 2;
		private const int RecipeOpen = 1;

		public static void Register(GameServer _server)
		{
			_server.Add("material/list", MaterialList);
			_server.Add("material/protect", MaterialProtect);
			_server.Add("material/sell", MaterialSell);
			_server.Add("material/scrap", MaterialScrap);
			_server.Add("equip/list", EquipList);
			_server.Add("equip/protect", EquipProtect);
			_server.Add("equip/make", EquipMake);
			_server.Add("equip/sell", EquipSell);
		}

		private static ServerError Invalid(string _message)
		{
			return new ServerError(ErrorCode.ServiceInvalidParameter, _message);
		}

		private static int Int(JsonObject _row, string _key)
		{
			JsonNode node = _row[_key];
			return node == null ? 0 : (int)node;
		}

		/// <summary>A game_param_list rate as MasterGameParameter.paramter_ holds it (0 without val2).</summary>
		private static float Rate(ServerState _state, int _id)
		{
			JsonObject row = _state.MasterRow("game_param_list", _id);
			if (row == null || Int(row, "val2") <= 0)
			{
				return 0f;
			}
			return (float)Int(row, "val1") / (float)Int(row, "val2");
		}

		/// <summary>material_type_list's for_player bits (MasterMaterialData.MaterialType): 2 not for sale, 4 sale only.</summary>
		private static int TypeBits(ServerState _state, JsonObject _material)
		{
			JsonObject type = _state.MasterRow("material_type_list", Int(_material, "type"));
			return type == null ? 0 : Int(type, "for_player");
		}

		private static JsonObject MaterialJson(OwnMaterial _m)
		{
			return new JsonObject
			{
				["id"] = _m.Id,
				["num"] = _m.Num,
				["flag"] = _m.Flag,
				["sell_volume"] = _m.SellVolume,
				["stock_volume"] = _m.StockVolume,
				// the form ReadMaterials() reads (the present box, ability learning)
				["materialId"] = _m.Id,
				["volume"] = _m.Num,
				["lock"] = _m.Flag == 1,
			};
		}

		private static JsonObject FitmentJson(OwnFitment _f)
		{
			return new JsonObject
			{
				["id"] = _f.Id,
				["num"] = _f.Num,
				["flag"] = _f.Flag,
				["open"] = _f.Open,
				["eat_flg"] = _f.EatFlg,
				["make_flag"] = _f.MakeFlag,
				// the form ReadFitments() reads (the present box)
				["fitmentId"] = _f.Id,
				["volume"] = _f.Num,
				["lock"] = _f.Flag == 1,
			};
		}

		/// <summary>API.MaterialData (web form): materials [{id, num, flag, sell_volume, stock_volume}].</summary>
		private static JsonObject MaterialList(Request _req)
		{
			return new JsonObject { ["materials"] = new JsonArray(_req.Player.Materials.Select(m => (JsonNode)MaterialJson(m)).ToArray()) };
		}

		/// <summary>API.FitmentData (web form): fitments [{id, num, flag, open, eat_flg, make_flag}].</summary>
		private static JsonObject EquipList(Request _req)
		{
			return new JsonObject { ["fitments"] = new JsonArray(_req.Player.Fitments.Select(f => (JsonNode)FitmentJson(f)).ToArray()) };
		}

		/// <summary>{id, flag}: locks (1) or unlocks (0) a material.</summary>
		private static JsonObject MaterialProtect(Request _req)
		{
			OwnMaterial material = _req.Player.Materials.FirstOrDefault(m => m.Id == _req.Int("id"));
			if (material == null)
			{
				throw Invalid("素材が見つかりません。");
			}
			material.Flag = _req.Int("flag") == 1 ? 1 : 0;
			return null;
		}

		/// <summary>{id, flag}: locks (1) or unlocks (0) an equipment.</summary>
		private static JsonObject EquipProtect(Request _req)
		{
			OwnFitment fitment = _req.Player.Fitments.FirstOrDefault(f => f.Id == _req.Int("id"));
			if (fitment == null)
			{
				throw Invalid("装備が見つかりません。");
			}
			fitment.Flag = _req.Int("flag") == 1 ? 1 : 0;
			return null;
		}

		/// <summary>target_list [{id, num}]: each owned, unlocked and with enough; with its master row.</summary>
		private static List<(OwnMaterial Own, JsonObject Master, int Num)> Targets(Request _req)
		{
			JsonArray list = _req.Body["target_list"] as JsonArray;
			if (list == null || list.Count == 0)
			{
				throw Invalid("素材が選ばれていません。");
			}
			List<(OwnMaterial, JsonObject, int)> targets = new List<(OwnMaterial, JsonObject, int)>();
			foreach (JsonObject item in list.OfType<JsonObject>())
			{
				int id = Int(item, "id");
				int num = Int(item, "num");
				OwnMaterial own = _req.Player.Materials.FirstOrDefault(m => m.Id == id);
				JsonObject master = _req.State.MasterRow("material_list", id);
				if (own == null || master == null || num <= 0 || own.Num < num || own.Flag == 1)
				{
					throw Invalid("素材の数が正しくありません。");
				}
				targets.Add((own, master, num));
			}
			return targets;
		}

		/// <summary>
		/// target_list [{id, num}]: pays (int)(price * rate) a piece (801, or 803 for sale-only types), up to money_max;
		/// the pieces go to the smith's stock; answers open_fitment_ids, the recipes this sale opened.
		/// </summary>
		private static JsonObject MaterialSell(Request _req)
		{
			ServerState state = _req.State;
			PlayerState player = _req.Player;
			List<(OwnMaterial Own, JsonObject Master, int Num)> targets = Targets(_req);
			int gold = 0;
			foreach ((OwnMaterial own, JsonObject master, int num) in targets)
			{
				int bits = TypeBits(state, master);
				if ((bits & 2) != 0)
				{
					throw Invalid("売却できない素材です。");
				}
				float rate = Rate(state, (bits & 4) != 0 ? MaterialSaleOnly : MaterialSale);
				gold += (int)(Int(master, "price") * rate) * num;
			}
			foreach ((OwnMaterial own, JsonObject master, int num) in targets)
			{
				own.Num -= num;
				own.SellVolume += num;
				own.StockVolume += num;
			}
			player.Money = Math.Min(player.MoneyMax, player.Money + gold);

			JsonArray opened = new JsonArray();
			foreach (JsonObject equip in state.MasterRows("equip_list"))
			{
				JsonArray need = equip["open_material"] as JsonArray;
				int id = Int(equip, "id");
				OwnFitment own = player.Fitments.FirstOrDefault(f => f.Id == id);
				if (need == null || need.Count == 0 || (own != null && own.MakeFlag != RecipeClosed))
				{
					continue;
				}
				if (need.OfType<JsonObject>().All(n => SellVolume(player, Int(n, "id")) >= Int(n, "num")))
				{
					if (own == null)
					{
						player.Fitments.Add(new OwnFitment { Id = id, MakeFlag = RecipeOpen });
					}
					else
					{
						own.MakeFlag = RecipeOpen;
					}
					opened.Add(id);
				}
			}
			return new JsonObject { ["open_fitment_ids"] = opened, ["user_status"] = UserHandlers.UserStatus(player) };
		}

		private static int SellVolume(PlayerState _player, int _materialId)
		{
			OwnMaterial material = _player.Materials.FirstOrDefault(m => m.Id == _materialId);
			return material == null ? 0 : material.SellVolume;
		}

		/// <summary>target_list [{id, num}]: scrapping costs (int)(price * 901) gold a piece and gives (int)(price * 802) food a piece, up to food_max.</summary>
		private static JsonObject MaterialScrap(Request _req)
		{
			ServerState state = _req.State;
			PlayerState player = _req.Player;
			List<(OwnMaterial Own, JsonObject Master, int Num)> targets = Targets(_req);
			int cost = 0;
			int food = 0;
			foreach ((OwnMaterial own, JsonObject master, int num) in targets)
			{
				cost += (int)(Int(master, "price") * Rate(state, MaterialScrapCost)) * num;
				food += (int)(Int(master, "price") * Rate(state, MaterialScrapFood)) * num;
			}
			if (player.Money < cost)
			{
				throw new ServerError(ErrorCode.NotEnoughMoney, "ゴルドが不足しています。");
			}
			foreach ((OwnMaterial own, JsonObject master, int num) in targets)
			{
				own.Num -= num;
			}
			player.Money -= cost;
			player.Food = Math.Min(player.FoodMax, player.Food + food);
			return new JsonObject { ["user_status"] = UserHandlers.UserStatus(player) };
		}

		/// <summary>A recipe is open when the player's entry says so, else when its open_material was sold (or it asks none).</summary>
		private static bool RecipeOpened(PlayerState _player, JsonObject _equip)
		{
			OwnFitment own = _player.Fitments.FirstOrDefault(f => f.Id == Int(_equip, "id"));
			if (own != null)
			{
				return own.MakeFlag != RecipeClosed;
			}
			JsonArray need = _equip["open_material"] as JsonArray;
			return need == null || need.OfType<JsonObject>().All(n => SellVolume(_player, Int(n, "id")) >= Int(n, "num"));
		}

		/// <summary>{id, num}: crafts num of an equipment whose recipe is open: price gold each and make_material from the smith's stock.</summary>
		private static JsonObject EquipMake(Request _req)
		{
			PlayerState player = _req.Player;
			int id = _req.Int("id");
			int num = _req.Int("num");
			JsonObject equip = _req.State.MasterRow("equip_list", id);
			JsonArray make = equip == null ? null : equip["make_material"] as JsonArray;
			if (equip == null || num <= 0 || make == null || make.Count == 0 || !RecipeOpened(player, equip))
			{
				throw Invalid("作成できない装備です。");
			}
			foreach (JsonObject need in make.OfType<JsonObject>())
			{
				OwnMaterial stock = player.Materials.FirstOrDefault(m => m.Id == Int(need, "id"));
				if (stock == null || stock.StockVolume < Int(need, "num") * num)
				{
					throw Invalid("素材が不足しています。");
				}
			}
			int cost = Int(equip, "price") * num;
			if (player.Money < cost)
			{
				throw new ServerError(ErrorCode.NotEnoughMoney, "ゴルドが不足しています。");
			}
			foreach (JsonObject need in make.OfType<JsonObject>())
			{
				player.Materials.First(m => m.Id == Int(need, "id")).StockVolume -= Int(need, "num") * num;
			}
			player.Money -= cost;
			OwnFitment own = player.Fitments.FirstOrDefault(f => f.Id == id);
			if (own == null)
			{
				own = new OwnFitment { Id = id, MakeFlag = RecipeOpen };
				player.Fitments.Add(own);
			}
			own.Num += num;
			return new JsonObject { ["user_status"] = UserHandlers.UserStatus(player) };
		}

		/// <summary>{id, num}: sells unlocked equipment for (int)(price * num * 701), up to money_max.</summary>
		private static JsonObject EquipSell(Request _req)
		{
			PlayerState player = _req.Player;
			int id = _req.Int("id");
			int num = _req.Int("num");
			OwnFitment own = player.Fitments.FirstOrDefault(f => f.Id == id);
			JsonObject equip = _req.State.MasterRow("equip_list", id);
			if (own == null || equip == null || num <= 0 || own.Num < num || own.Flag == 1)
			{
				throw Invalid("装備の数が正しくありません。");
			}
			own.Num -= num;
			int gold = (int)(Int(equip, "price") * num * Rate(_req.State, EquipmentSale));
			player.Money = Math.Min(player.MoneyMax, player.Money + gold);
			return new JsonObject { ["user_status"] = UserHandlers.UserStatus(player) };
		}
	}
}
