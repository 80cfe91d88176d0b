// Stands in for the game's server: abilities and how they are learned — material power raised with materials and
// equipment (ability/mpower/list, ability/mpower/convert), owned abilities (ability/list, ability/protect) and
// fusion (ability/mix). The materials and equipment themselves are listed by material/list and equip/list
// (SmithyHandlers), the gold-lack window's buy/gold by GachaHandlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class AbilityHandlers
	{
		/// <summary>ability/mpower/convert's type (the client's MaterialPowerItemType): equipment or material.</summary>
		public const int ConvertFitment = 1;
		public const int ConvertMaterial = 2;

		/// <summary>game_param_list id of GameParameter.CA_ability_acquisition_cost (gold per unit price of a converted item).</summary>
		public const int AcquisitionCostParam = 501;

		public static void Register(GameServer _server)
		{
			_server.Add("ability/list", AbilityList);
			_server.Add("ability/protect", Protect);
			_server.Add("ability/mpower/list", MaterialPowerList);
			_server.Add("ability/mpower/convert", Convert);
			_server.Add("ability/mix", Mix);
		}

		/// <summary>{abilities: [{id, lost, protect}]} (API.AbilityData, web form).</summary>
		private static JsonObject AbilityList(Request _req)
		{
			JsonArray list = new JsonArray();
			foreach (OwnAbility a in _req.Player.Abilities)
			{
				list.Add(new JsonObject { ["id"] = a.Id, ["lost"] = a.Lost, ["protect"] = a.Protect });
			}
			return new JsonObject { ["abilities"] = list };
		}

		/// <summary>Connector.UpdateAbility: {id, flag}: the ability's lock.</summary>
		private static JsonObject Protect(Request _req)
		{
			OwnAbility ability = _req.Player.Abilities.FirstOrDefault(a => a.Id == _req.Int("id"));
			if (ability == null)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "アビリティを所持していません。");
			}
			ability.Protect = _req.Int("flag") == 1 ? 1 : 0;
			return null;
		}

		/// <summary>{material_power_list: [{id, num}]}, one entry a power type.</summary>
		private static JsonObject MaterialPowerList(Request _req)
		{
			return new JsonObject { ["material_power_list"] = Powers(_req) };
		}

		/// <summary>
		/// Connector.ConvertMaterial: {type, id, num}. The items leave, their price times num (by the acquisition cost rate)
		/// is paid in gold, their power (the master row's p1, p2, …) times num is added, and each ability of a power type
		/// whose threshold (mpower_volume) the new power crosses is learned.
		/// {cost_gold, material_power_list, learn_ability_id_list}.
		/// </summary>
		private static JsonObject Convert(Request _req)
		{
			PlayerState player = _req.Player;
			int type = _req.Int("type");
			int id = _req.Int("id");
			int num = _req.Int("num");
			JsonObject master;
			Func<int> owned;
			Action<int> take;
			if (type == ConvertMaterial)
			{
				master = _req.State.MasterRow("material_list", id);
				OwnMaterial material = player.Materials.FirstOrDefault(m => m.Id == id);
				owned = () => material == null ? 0 : material.Num;
				take = n => { material.Num -= n; if (material.Num == 0) player.Materials.Remove(material); };
			}
			else if (type == ConvertFitment)
			{
				master = _req.State.MasterRow("equip_list", id);
				OwnFitment fitment = player.Fitments.FirstOrDefault(f => f.Id == id);
				owned = () => fitment == null ? 0 : fitment.Num;
				take = n => fitment.Num -= n;
			}
			else
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "変換できないアイテムです。");
			}
			if (master == null || num <= 0 || owned() < num)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "アイテムが足りません。");
			}

			int cost = num * ((int?)master["price"] ?? 0) * (int)Rate(_req.State, AcquisitionCostParam);
			if (player.Money < cost)
			{
				throw new ServerError(ErrorCode.NotEnoughMoney, "ゴルドが足りません。");
			}
			player.Money -= cost;
			take(num);

			JsonArray learned = new JsonArray();
			foreach (JsonObject powerType in _req.State.MasterRows("material_power_type_list"))
			{
				int powerId = (int)powerType["id"];
				int add = num * ((int?)master["p" + powerId] ?? 0);
				if (add == 0)
				{
					continue;
				}
				MaterialPower power = player.MaterialPowers.FirstOrDefault(p => p.Id == powerId);
				if (power == null)
				{
					power = new MaterialPower { Id = powerId };
					player.MaterialPowers.Add(power);
				}
				int before = power.Num;
				power.Num += add;
				foreach (JsonObject ability in _req.State.MasterRows("ability_list"))
				{
					int abilityId = (int)ability["id"];
					int volume = (int?)ability["mpower_volume"] ?? 0;
					if ((int?)ability["mpower_type"] == powerId && before < volume && volume <= power.Num
						&& !player.Abilities.Any(a => a.Id == abilityId))
					{
						player.Abilities.Add(new OwnAbility { Id = abilityId });
						learned.Add(abilityId);
					}
				}
			}
			if (learned.Count > 0)
			{
				// the tutorial's ability learning (CmpAbilityLearningWindow.Result) ends with an ability learned
				TutorialHandlers.Step(player, 7);
			}
			return new JsonObject
			{
				["cost_gold"] = cost,
				["material_power_list"] = Powers(_req),
				["learn_ability_id_list"] = learned,
			};
		}

		/// <summary>
		/// Connector.FusionAbility: {ability_id}. The ingredient abilities (the master's mix) must be owned and not used;
		/// they are used up (lost), mix_cost gold and mix_cost_food food are paid, and the ability is the player's.
		/// {cost_money, cost_food}.
		/// </summary>
		private static JsonObject Mix(Request _req)
		{
			PlayerState player = _req.Player;
			int id = _req.Int("ability_id");
			JsonObject master = _req.State.MasterRow("ability_list", id);
			if (master == null || player.Abilities.Any(a => a.Id == id && a.Lost == 0))
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "合成できないアビリティです。");
			}
			List<OwnAbility> ingredients = new List<OwnAbility>();
			foreach (JsonNode mix in (master["mix"] as JsonArray) ?? new JsonArray())
			{
				OwnAbility ingredient = player.Abilities.FirstOrDefault(a => a.Id == (int)mix && a.Lost == 0);
				if (ingredient == null)
				{
					throw new ServerError(ErrorCode.ServiceInvalidParameter, "未獲得のアビリティがあるため、合成できません。");
				}
				ingredients.Add(ingredient);
			}
			if (ingredients.Count == 0)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "合成できないアビリティです。");
			}
			int costMoney = (int?)master["mix_cost"] ?? 0;
			int costFood = (int?)master["mix_cost_food"] ?? costMoney;
			if (player.Money < costMoney)
			{
				throw new ServerError(ErrorCode.NotEnoughMoney, "ゴルドが足りません。");
			}
			if (player.Food < costFood)
			{
				throw new ServerError(ErrorCode.WarCostShortage, "食料が足りません。");
			}
			player.Money -= costMoney;
			player.Food -= costFood;
			foreach (OwnAbility ingredient in ingredients)
			{
				ingredient.Lost = 1;
			}
			OwnAbility made = player.Abilities.FirstOrDefault(a => a.Id == id);
			if (made == null)
			{
				player.Abilities.Add(new OwnAbility { Id = id });
			}
			else
			{
				made.Lost = 0;
			}
			return new JsonObject { ["cost_money"] = costMoney, ["cost_food"] = costFood };
		}

		/// <summary>The player's power of every power type of the master (0 where none yet).</summary>
		private static JsonArray Powers(Request _req)
		{
			JsonArray list = new JsonArray();
			foreach (JsonObject powerType in _req.State.MasterRows("material_power_type_list"))
			{
				int powerId = (int)powerType["id"];
				MaterialPower power = _req.Player.MaterialPowers.FirstOrDefault(p => p.Id == powerId);
				list.Add(new JsonObject { ["id"] = powerId, ["num"] = power == null ? 0 : power.Num });
			}
			return list;
		}

		/// <summary>A game parameter as MasterGameParameter reads it: val1 / val2 (0 when val2 is 0), 1 where the master has none.</summary>
		private static float Rate(ServerState _state, int _paramId)
		{
			JsonObject row = _state.MasterRows("game_param_list").FirstOrDefault(r => (int?)r["id"] == _paramId);
			if (row == null)
			{
				return 1f;
			}
			int val2 = (int?)row["val2"] ?? 0;
			return val2 > 0 ? (float)((int?)row["val1"] ?? 0) / val2 : 0f;
		}
	}
}
