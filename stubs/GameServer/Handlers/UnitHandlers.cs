// Stands in for the game's server: the player's units and what is done with them (unit/list, protect, sell, blend,
// powerup, evolution, the player character's classChange), equipment put on a unit (equip/attach) and the parties that mark deck members (party/list).
// (unit/history and buy/gold are the gacha area's, equip/list and material/list the smithy's.)
// Every change is applied to the player state with the master data's values (seed.json "masters").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class UnitHandlers
	{
		/// <summary>GameParameter ids (src/GameDefine.cs): cost and price multipliers, val1 / val2 of game_param_list.</summary>
		private const int ParamUnitStrengtheningCostLevel = 101;
		private const int ParamUnitStrengtheningCost = 102;
		private const int ParamMaterialStrengtheningCost = 201;
		private const int ParamUnitSale = 401;
		private const int ParamUnitSaleOnly = 402;
		private const int ParamUnitCombination = 1201;

		/// <summary>The most units unit/sell and unit/powerup take at once (CmpUnitSellSceneMain, the unit-select scene).</summary>
		private const int MaxUnitsAtOnce = 10;
		/// <summary>The level no unit passes (CmpUnitStrengthenExeSceneMain.SetAfterLevel).</summary>
		private const int MaxLevel = 100;
		/// <summary>A unit of the same picture fed to a unit raises its level cap by this much (SetAfterLevel).</summary>
		private const int LvCapPerSameUnit = 25;
		/// <summary>The level cap a unit comes with (the seed's units).</summary>
		private const int FirstLvCap = 30;
		/// <summary>Spirit stones a detached equipment costs when it is kept (CmpEquippedWindow takes 5).</summary>
		private const int DetachStones = 5;

		private static readonly Random random_ = new Random();

		public static void Register(GameServer _server)
		{
			_server.Add("unit/list", List);
			_server.Add("party/list", Parties);
			_server.Add("unit/protect", Protect);
			_server.Add("unit/sell", Sell);
			_server.Add("unit/blend", Blend);
			_server.Add("unit/powerup", PowerUp);
			_server.Add("unit/evolution", Evolution);
			_server.Add("unit/classChange", ClassChange);
			_server.Add("equip/attach", Attach);
		}

		#region replies

		/// <summary>API.UnitData as unit/list sends it.</summary>
		public static JsonObject UnitJson(OwnUnit _unit)
		{
			JsonObject power = new JsonObject();
			foreach (KeyValuePair<int, int> pair in _unit.MaterialPowerMap)
			{
				power[pair.Key.ToString()] = pair.Value;
			}
			return new JsonObject
			{
				["id"] = _unit.Id,
				["unit_id"] = _unit.UnitId,
				["lv"] = _unit.Lv,
				["lv_cap"] = _unit.LvCap,
				["exp"] = _unit.Exp,
				["color"] = _unit.Color,
				["fitment_id"] = _unit.FitmentId,
				["lock"] = _unit.Lock,
				["log"] = new JsonObject { ["count_hunting"] = _unit.CountHunting, ["material_power_map"] = power },
			};
		}

		/// <summary>{units, class_log}: every owned unit; class_log [{id, exp}] the player character's classes left.</summary>
		private static JsonObject List(Request _req)
		{
			return new JsonObject
			{
				["units"] = new JsonArray(_req.Player.Units.Select(u => (JsonNode)UnitJson(u)).ToArray()),
				["class_log"] = new JsonArray(_req.Player.ClassLog.Select(c => (JsonNode)new JsonObject { ["id"] = c.Key, ["exp"] = c.Value }).ToArray()),
			};
		}

		/// <summary>{deck: [{deck_id, cells: 9 × {type, id}, abilities}]} (API.DeckData read with the owned units).</summary>
		private static JsonObject Parties(Request _req)
		{
			PlayerState player = _req.Player;
			JsonArray decks = new JsonArray();
			foreach (Party party in player.Parties)
			{
				AbilityDeck abilities = player.AbilityDecks.FirstOrDefault(a => a.DeckId == party.DeckId);
				decks.Add(new JsonObject
				{
					["deck_id"] = party.DeckId,
					["cells"] = new JsonArray(party.Cells.Select(c => (JsonNode)new JsonObject { ["type"] = c.Type, ["id"] = c.Id }).ToArray()),
					["abilities"] = new JsonArray((abilities == null ? new List<int>() : abilities.Abilities).Select(a => (JsonNode)a).ToArray()),
				});
			}
			return new JsonObject { ["deck"] = decks };
		}

		#endregion

		#region units

		/// <summary>{ownunit_id, flag}: locks (1) or unlocks (0) a unit.</summary>
		private static JsonObject Protect(Request _req)
		{
			Own(_req.Player, _req.Int("ownunit_id")).Lock = _req.Int("flag") == 0 ? 0 : 1;
			return null;
		}

		/// <summary>{ids}: the units leave and their price (master price × the sale parameter) is paid → {gold}.</summary>
		private static JsonObject Sell(Request _req)
		{
			PlayerState player = _req.Player;
			List<OwnUnit> units = Ids(_req, "ids").Select(id => Own(player, id)).Distinct().ToList();
			if (units.Count == 0 || units.Count > MaxUnitsAtOnce)
			{
				throw Invalid("売却するユニットが正しくありません。");
			}
			int gold = 0;
			foreach (OwnUnit unit in units)
			{
				CheckSpare(player, unit);
				JsonObject master = Master(_req.State, unit.UnitId);
				if ((int?)master["sale_flag"] == 0)
				{
					throw Invalid("売却できないユニットです。");
				}
				float rate = Param(_req.State, (int?)master["chara_id"] == 3 ? ParamUnitSaleOnly : ParamUnitSale);
				gold += (int)(rate * ((int?)master["price"] ?? 0));
			}
			foreach (OwnUnit unit in units)
			{
				player.Units.Remove(unit);
			}
			player.Money = Math.Min(player.Money + gold, player.MoneyMax);
			return new JsonObject { ["gold"] = gold };
		}

		/// <summary>
		/// {id_1, id_2}: two units of one rarity (R to SR) that are spare (not in a party, not locked, not the leader) are
		/// blended for their price × the combination parameter in gold, and give one new unit of the next rarity
		/// (of the same rarity when the master has none) → {present}.
		/// </summary>
		private static JsonObject Blend(Request _req)
		{
			PlayerState player = _req.Player;
			OwnUnit first = Own(player, _req.Int("id_1"));
			OwnUnit second = Own(player, _req.Int("id_2"));
			if (first == second)
			{
				throw Invalid("同じユニットは配合できません。");
			}
			JsonObject master1 = Master(_req.State, first.UnitId);
			JsonObject master2 = Master(_req.State, second.UnitId);
			int rank = (int?)master1["rank"] ?? 0;
			// UnitParam.UNIT_RARITY: R (2) to SR (4) blend, N, N+, SSR and LE do not
			if (rank != ((int?)master2["rank"] ?? 0) || rank < 2 || rank > 4)
			{
				throw Invalid("配合できないユニットです。");
			}
			CheckSpare(player, first);
			CheckSpare(player, second);
			float rate = Param(_req.State, ParamUnitCombination);
			int cost = (int)(rate * ((int?)master1["price"] ?? 0)) + (int)(rate * ((int?)master2["price"] ?? 0));
			PayMoney(player, cost);

			List<JsonObject> candidates = Drawable(_req.State, rank + 1);
			if (candidates.Count == 0)
			{
				candidates = Drawable(_req.State, rank);
			}
			JsonObject drawn = candidates[random_.Next(candidates.Count)];
			player.Units.Remove(first);
			player.Units.Remove(second);
			OwnUnit unit = AddUnit(player, (int)drawn["id"]);
			return new JsonObject
			{
				["present"] = new JsonObject
				{
					["present_id"] = 0,
					["from_type"] = 0,
					["type"] = 1,
					["id"] = unit.UnitId,
					["volume"] = 1,
					["color"] = unit.Color,
					["rank"] = (int?)drawn["rank"] ?? 0,
				},
			};
		}

		/// <summary>
		/// {base_ownunit_id, type (PowerUpType), use_ownunit_ids | use_material_id + volume | use_fitment_id + volume}:
		/// the fed units (or materials, or equipment) and the gold are taken and the base unit gains their experience
		/// (as CmpUnitStrengthenExeSceneMain counts it); a unit of the same picture raises the level cap and passes on
		/// its colour; a material adds its powers to the unit's log → {unit, success_type}. A material or equipment fed to the
		/// player character is left for ability/mpower/convert, which the client sends next for it and which takes it.
		/// </summary>
		private static JsonObject PowerUp(Request _req)
		{
			PlayerState player = _req.Player;
			OwnUnit baseUnit = Own(player, _req.Int("base_ownunit_id"));
			JsonObject baseMaster = Master(_req.State, baseUnit.UnitId);
			int exp = 0;
			int cost = 0;
			int capPlus = 0;
			int color = baseUnit.Color;
			Action take;
			Dictionary<int, int> powers = new Dictionary<int, int>();
			switch (_req.Int("type"))
			{
				case 1:
				{
					List<OwnUnit> units = Ids(_req, "use_ownunit_ids").Select(id => Own(player, id)).Distinct().ToList();
					if (units.Count == 0 || units.Count > MaxUnitsAtOnce || units.Contains(baseUnit))
					{
						throw Invalid("素材のユニットが正しくありません。");
					}
					float basePrice = Param(_req.State, ParamUnitStrengtheningCost);
					float upPrice = Param(_req.State, ParamUnitStrengtheningCostLevel);
					foreach (OwnUnit unit in units)
					{
						CheckSpare(player, unit);
						JsonObject master = Master(_req.State, unit.UnitId);
						int price = (int?)master["price"] ?? 0;
						cost += (int)((price + price * (float)(unit.Lv - 1) * upPrice) * basePrice);
						exp += (int)(((int?)master["exp"] ?? 0) + unit.Exp * 0.02f);
						if ((string)master["image_id"] == (string)baseMaster["image_id"])
						{
							capPlus += LvCapPerSameUnit;
							if (unit.Color != 0 && Bits(color | unit.Color) <= 2)
							{
								color |= unit.Color;
							}
						}
					}
					take = () => player.Units.RemoveAll(units.Contains);
					break;
				}
				case 2:
				{
					int volume = _req.Int("volume");
					OwnMaterial owned = player.Materials.FirstOrDefault(m => m.Id == _req.Int("use_material_id"));
					JsonObject master = _req.State.MasterRow("material_list", _req.Int("use_material_id"));
					if (owned == null || master == null || volume <= 0 || owned.Num < volume)
					{
						throw Invalid("素材が足りません。");
					}
					cost = ((int?)master["price"] ?? 0) * (int)Param(_req.State, ParamMaterialStrengtheningCost) * volume;
					exp = ((int?)master["exp"] ?? 0) * volume;
					foreach (KeyValuePair<string, JsonNode> pair in master)
					{
						int id;
						if (pair.Key.Length > 1 && pair.Key[0] == 'p' && int.TryParse(pair.Key.Substring(1), out id) && pair.Value != null)
						{
							powers[id] = pair.Value.GetValue<int>() * volume;
						}
					}
					take = () => owned.Num -= volume;
					break;
				}
				case 3:
				{
					int volume = _req.Int("volume");
					OwnFitment owned = player.Fitments.FirstOrDefault(f => f.Id == _req.Int("use_fitment_id"));
					JsonObject master = _req.State.MasterRow("equip_list", _req.Int("use_fitment_id"));
					if (owned == null || master == null || volume <= 0 || owned.Num < volume)
					{
						throw Invalid("装備が足りません。");
					}
					// CmpUnitStrengthenExeSceneMain.GetFitmentCost / GetFitmentExp: its price, 10 experience each
					cost = ((int?)master["price"] ?? 0) * volume;
					exp = 10 * volume;
					take = () => owned.Num -= volume;
					break;
				}
				default:
					throw Invalid("強化の種類が正しくありません。");
			}
			PayMoney(player, cost);
			// the player character's material or equipment is taken by the conversion the client asks for next (ability/mpower/convert)
			if (_req.Int("type") == 1 || (int?)baseMaster["chara_id"] != 0)
			{
				take();
			}
			baseUnit.LvCap = Math.Min(baseUnit.LvCap + capPlus, MaxLevel);
			baseUnit.Exp += exp;
			baseUnit.Lv = Math.Max(baseUnit.Lv, Level(_req.State, baseMaster, baseUnit.Exp, baseUnit.LvCap));
			baseUnit.Color = color;
			foreach (KeyValuePair<int, int> pair in powers)
			{
				int now;
				baseUnit.MaterialPowerMap.TryGetValue(pair.Key, out now);
				baseUnit.MaterialPowerMap[pair.Key] = now + pair.Value;
			}
			// CmpUnitStrengthenResultWindow shows "upb_up" + success_type; 1 is a plain success
			// the tutorial's unit strengthening (CmpUnitStrengthenExeUnitSceneMain) takes the tutorial on
			TutorialHandlers.Step(player, 18);
			return new JsonObject { ["unit"] = UnitJson(baseUnit), ["success_type"] = 1 };
		}

		/// <summary>
		/// {ownunit_id, to_unit_id}: a unit at level 100 whose evolution route (unit_evolution_list) leads to to_unit_id
		/// and meets that form's conditions becomes it, for that form's gold and food → {cost_money, cost_food}.
		/// </summary>
		private static JsonObject Evolution(Request _req)
		{
			PlayerState player = _req.Player;
			OwnUnit unit = Own(player, _req.Int("ownunit_id"));
			int toId = _req.Int("to_unit_id");
			JsonObject master = Master(_req.State, unit.UnitId);
			JsonObject from = RouteStep(_req.State, master, unit.UnitId);
			JsonObject to = RouteStep(_req.State, master, toId);
			if (from == null || to == null || !(from["next"] as JsonArray ?? new JsonArray()).Any(n => (int?)n == toId) || Master(_req.State, toId) == null)
			{
				throw Invalid("進化先が正しくありません。");
			}
			if (unit.Lv < MaxLevel)
			{
				throw Invalid("レベルが足りません。");
			}
			foreach (JsonObject condition in (to["condition"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
			{
				int have;
				if ((int?)condition["type"] == 1)
				{
					have = unit.CountHunting;
				}
				else
				{
					unit.MaterialPowerMap.TryGetValue((int?)condition["id"] ?? 0, out have);
				}
				if (have < ((int?)condition["volume"] ?? 0))
				{
					throw Invalid("進化の条件を満たしていません。");
				}
			}
			JsonObject paid = PayRouteCost(player, to, 1);
			// the player character's class left is kept in its class log (a change back is offered from it)
			if ((int?)master["chara_id"] == 0)
			{
				player.ClassLog[unit.UnitId] = unit.Exp;
			}
			// the new form starts from its first level
			unit.UnitId = toId;
			unit.Lv = 1;
			unit.Exp = 0;
			AddHistory(player, toId);
			return paid;
		}

		/// <summary>
		/// {ownunit_id, to_unit_id}: the player character changes to a class of its route that its class log holds, for half that
		/// class's gold and food (as CmpUIEvolutionCheckWindow shows it); the class left is logged with its experience, the one taken on comes back with its own.
		/// </summary>
		private static JsonObject ClassChange(Request _req)
		{
			PlayerState player = _req.Player;
			OwnUnit unit = Own(player, _req.Int("ownunit_id"));
			int toId = _req.Int("to_unit_id");
			JsonObject master = Master(_req.State, unit.UnitId);
			JsonObject to = RouteStep(_req.State, master, toId);
			int exp;
			if ((int?)master["chara_id"] != 0 || to == null || !player.ClassLog.TryGetValue(toId, out exp))
			{
				throw Invalid("クラスチェンジできません。");
			}
			JsonObject paid = PayRouteCost(player, to, 2);
			player.ClassLog[unit.UnitId] = unit.Exp;
			player.ClassLog.Remove(toId);
			unit.UnitId = toId;
			unit.Exp = exp;
			unit.Lv = Level(_req.State, Master(_req.State, toId), exp, unit.LvCap);
			return paid;
		}

		/// <summary>The step of the unit master's evolution route (unit_evolution_list) that is the unit _id, or null.</summary>
		private static JsonObject RouteStep(ServerState _state, JsonObject _master, int _id)
		{
			JsonArray route = _state.Seed.Masters["unit_evolution_list"]?[((int?)_master["evolution"] ?? 0).ToString()] as JsonArray;
			return route?.OfType<JsonObject>().FirstOrDefault(e => (int?)e["id"] == _id);
		}

		/// <summary>A route's step (evolution or class change) paid for in gold and food, divided by _part; answers what was taken.</summary>
		private static JsonObject PayRouteCost(PlayerState _player, JsonObject _to, int _part)
		{
			int gold = ((int?)_to["cost_gold"] ?? 0) / _part;
			int food = ((int?)_to["cost_food"] ?? 0) / _part;
			if (_player.Food < food)
			{
				throw Invalid("食料が足りません。");
			}
			PayMoney(_player, gold);
			_player.Food -= food;
			return new JsonObject { ["cost_money"] = gold, ["cost_food"] = food };
		}

		#endregion

		#region equipment, materials, gold

		/// <summary>
		/// {ownunit_id, equip_id, use_sstone}: one of the owned equipment goes on the unit; the one it wore is lost,
		/// or kept back in stock for spirit stones (use_sstone 1; the player character keeps it free).
		/// </summary>
		private static JsonObject Attach(Request _req)
		{
			PlayerState player = _req.Player;
			OwnUnit unit = Own(player, _req.Int("ownunit_id"));
			OwnFitment fitment = player.Fitments.FirstOrDefault(f => f.Id == _req.Int("equip_id"));
			if (fitment == null || fitment.Num <= 0)
			{
				throw Invalid("装備を持っていません。");
			}
			bool isPlayer = (int?)Master(_req.State, unit.UnitId)["chara_id"] == 0;
			bool keep = isPlayer || _req.Int("use_sstone") == 1;
			if (keep && !isPlayer && unit.FitmentId != 0)
			{
				PayStones(player, DetachStones);
			}
			if (keep && unit.FitmentId != 0)
			{
				OwnFitment old = player.Fitments.FirstOrDefault(f => f.Id == unit.FitmentId);
				if (old == null)
				{
					old = new OwnFitment { Id = unit.FitmentId, Open = 1 };
					player.Fitments.Add(old);
				}
				old.Num++;
			}
			fitment.Num--;
			unit.FitmentId = fitment.Id;
			return null;
		}

		#endregion

		#region rules

		/// <summary>A unit owned now, joined to the history the first time it is seen.</summary>
		public static OwnUnit AddUnit(PlayerState _player, int _unitId)
		{
			OwnUnit unit = new OwnUnit
			{
				Id = _player.Units.Select(u => u.Id).DefaultIfEmpty().Max() + 1,
				UnitId = _unitId,
				Lv = 1,
				LvCap = FirstLvCap,
			};
			_player.Units.Add(unit);
			AddHistory(_player, _unitId);
			return unit;
		}

		private static void AddHistory(PlayerState _player, int _unitId)
		{
			foreach (int id in Owned(_player).Concat(new[] { _unitId }).Distinct().Where(i => !_player.UnitHistory.Contains(i)).ToList())
			{
				_player.UnitHistory.Add(id);
			}
		}

		/// <summary>The history and the units owned now.</summary>
		private static IEnumerable<int> Owned(PlayerState _player)
		{
			return _player.UnitHistory.Concat(_player.Units.Select(u => u.UnitId)).Distinct().OrderBy(i => i);
		}

		private static OwnUnit Own(PlayerState _player, int _id)
		{
			OwnUnit unit = _player.Units.FirstOrDefault(u => u.Id == _id);
			if (unit == null)
			{
				throw Invalid("ユニットを持っていません。");
			}
			return unit;
		}

		/// <summary>A unit given away (sold, blended, fed) is in no party, not locked, not the leader and not the player character.</summary>
		private static void CheckSpare(PlayerState _player, OwnUnit _unit)
		{
			if (_unit.Lock != 0 || _unit.Id == _player.FriendlyOwnunitId
				|| _player.Parties.Any(p => p.Cells.Any(c => (c.Type == 1 || c.Type == 2) && c.Id == _unit.Id)))
			{
				throw Invalid("編成中・ロック中・リーダーのユニットは使えません。");
			}
		}

		private static void PayMoney(PlayerState _player, int _cost)
		{
			if (_player.Money < _cost)
			{
				throw new ServerError(ErrorCode.UnitNotEnoughMoney, "ゴルドが足りません。");
			}
			_player.Money -= _cost;
		}

		private static void PayStones(PlayerState _player, int _count)
		{
			if (_player.Sstone < _count)
			{
				throw new ServerError(ErrorCode.UserNotEnoughSstone, "精霊石が足りません。");
			}
			int free = Math.Min(_player.SstoneFree, _count);
			_player.SstoneFree -= free;
			_player.SstonePaid -= _count - free;
		}

		private static JsonObject Master(ServerState _state, int _unitId)
		{
			JsonObject master = _state.MasterRow("unit_list", _unitId);
			if (master == null)
			{
				throw Invalid("ユニットのマスターがありません。");
			}
			return master;
		}

		/// <summary>The units a blend can give: those of the rarity, not the player character.</summary>
		private static List<JsonObject> Drawable(ServerState _state, int _rank)
		{
			return _state.MasterRows("unit_list").Where(r => (int?)r["rank"] == _rank && (int?)r["chara_id"] != 0).ToList();
		}

		/// <summary>game_param_list val1 / val2 (MasterGameParameter.GetParameter: 1 where there is none).</summary>
		private static float Param(ServerState _state, int _id)
		{
			JsonObject row = _state.MasterRow("game_param_list", _id);
			int val2 = row == null ? 0 : (int?)row["val2"] ?? 0;
			return val2 > 0 ? (float)((int?)row["val1"] ?? 0) / val2 : 1f;
		}

		/// <summary>The level of an experience on the unit's table (AllInOneUnitData.CheckLevel), within its cap.</summary>
		private static int Level(ServerState _state, JsonObject _master, int _exp, int _cap)
		{
			JsonArray table = _state.Seed.Masters["unit_exp_list"]?[((int?)_master["exp_group_id"] ?? 0).ToString()] as JsonArray;
			int level = MaxLevel;
			if (table != null)
			{
				for (int i = 0; i < table.Count; i++)
				{
					if ((int)table[i] > _exp)
					{
						level = i;
						break;
					}
				}
			}
			return Math.Min(level, _cap);
		}

		private static int Bits(int _color)
		{
			int n = 0;
			for (; _color != 0; _color &= _color - 1)
			{
				n++;
			}
			return n;
		}

		private static IEnumerable<int> Ids(Request _req, string _key)
		{
			JsonArray ids = _req.Body[_key] as JsonArray;
			return ids == null ? Enumerable.Empty<int>() : ids.Select(n => (int)n);
		}

		private static ServerError Invalid(string _message)
		{
			return new ServerError(ErrorCode.ServiceInvalidParameter, _message);
		}

		#endregion
	}
}
