// Stands in for the game's server: the base's facilities (facility/status|build|cancel|shortcut|harvest) and
// buy/gold (spirit stones into gold, asked by the gold-lack window the base and the smithy open).
// Costs, times, yields and limits are facility_list's (the master the title writes into master.db).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class FacilityHandlers
	{
		/// <summary>facility_status keys by facility_list type (CmpFacilitySceneMain.GetFacilityJsonKey; type = FacilityType + 1).</summary>
		private static readonly string[] Keys = { null, "home", "safe", "foodstorage", "loadmaster", "sawmill", "farm", "hotspring", "training", "smithy", "guild" };

		private const int Home = 1;
		private const int Sawmill = 5;
		private const int Farm = 6;
		private const int HotSpring = 7;
		private const int Training = 8;

		/// <summary>facility_status's {key}_status: 1 built, 2 being built, 3 levelling up, 4 closed, 5 open to build (CmpFacilitySceneMain.SetFacilityStatus).</summary>
		private const int StatusNormal = 1;
		private const int StatusBuilding = 2;
		private const int StatusUpgrading = 3;
		private const int StatusClose = 4;
		private const int StatusOpen = 5;

		public static void Register(GameServer _server)
		{
			_server.Add("facility/status", GetStatus);
			_server.Add("facility/build", Build);
			_server.Add("facility/cancel", Cancel);
			_server.Add("facility/shortcut", Shortcut);
			_server.Add("facility/harvest", Harvest);
		}

		private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		/// <summary>The facility_list row of a type at a level, or null.</summary>
		private static JsonObject Row(ServerState _state, int _type, int _level)
		{
			return _state.MasterRows("facility_list").FirstOrDefault(r => (int)r["type"] == _type && (int)r["level"] == _level);
		}

		private static int Int(JsonObject _row, string _key)
		{
			JsonNode node = _row[_key];
			return node == null ? 0 : (int)node;
		}

		private static OwnFacility Facility(PlayerState _player, int _type)
		{
			OwnFacility facility = _player.Facilities.FirstOrDefault(f => f.Type == _type);
			if (facility == null)
			{
				facility = new OwnFacility { Type = _type };
				_player.Facilities.Add(facility);
			}
			return facility;
		}

		private static bool Produces(int _type)
		{
			return _type == Farm || _type == HotSpring || _type == Training;
		}

		private static ServerError Invalid()
		{
			return new ServerError(ErrorCode.FacilityInvalidStatus, "施設の状態が正しくありません。");
		}

		/// <summary>The requested facility_list type (1 home … 10 guild).</summary>
		private static int Type(Request _req)
		{
			int type = _req.Int("type");
			if (type < 1 || type >= Keys.Length)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "施設が正しくありません。");
			}
			return type;
		}

		/// <summary>Ends every building whose time has come: the next level, its limits added (as CmpFacilityItem.UpDateValue adds them), production restarted.</summary>
		private static void Settle(Request _req)
		{
			long now = Now;
			foreach (OwnFacility facility in _req.Player.Facilities.Where(f => f.BuildEnd != 0 && f.BuildEnd <= now).ToList())
			{
				Finish(_req, facility, facility.BuildEnd);
			}
		}

		private static void Finish(Request _req, OwnFacility _facility, long _at)
		{
			PlayerState player = _req.Player;
			JsonObject row = Row(_req.State, _facility.Type, _facility.Level + 1);
			_facility.Level++;
			_facility.BuildEnd = 0;
			if (row != null)
			{
				player.FoodMax += Int(row, "food_max_plus");
				player.MoneyMax += Int(row, "money_max_plus");
				player.OwnunitMax += Int(row, "ownunit_max_plus");
			}
			if (Produces(_facility.Type))
			{
				_facility.ProductionStart = _at;
			}
		}

		private static int Level(PlayerState _player, int _type)
		{
			OwnFacility facility = _player.Facilities.FirstOrDefault(f => f.Type == _type);
			return facility == null ? 0 : facility.Level;
		}

		/// <summary>A facility not built yet can be built once the base has the level its first row asks.</summary>
		private static bool Opened(Request _req, int _type)
		{
			JsonObject first = Row(_req.State, _type, 1);
			return first != null && Level(_req.Player, Home) >= Int(first, "req_home_level");
		}

		/// <summary>facility_status: {key}_level, {key}_status, {key}_btime (building's end), {key}_ptime (production's start).</summary>
		public static JsonObject FacilityStatus(Request _req)
		{
			JsonObject status = new JsonObject();
			for (int type = 1; type < Keys.Length; type++)
			{
				OwnFacility facility = _req.Player.Facilities.FirstOrDefault(f => f.Type == type) ?? new OwnFacility { Type = type };
				int state;
				if (facility.BuildEnd != 0)
				{
					state = facility.Level == 0 ? StatusBuilding : StatusUpgrading;
				}
				else if (facility.Level > 0)
				{
					state = StatusNormal;
				}
				else
				{
					state = Opened(_req, type) ? StatusOpen : StatusClose;
				}
				status[Keys[type] + "_level"] = facility.Level;
				status[Keys[type] + "_status"] = state;
				status[Keys[type] + "_btime"] = facility.BuildEnd;
				status[Keys[type] + "_ptime"] = facility.ProductionStart;
			}
			return status;
		}

		/// <summary>What each facility request answers: user_status and facility_status.</summary>
		private static JsonObject Reply(Request _req)
		{
			return new JsonObject
			{
				["user_status"] = UserHandlers.UserStatus(_req.Player),
				["facility_status"] = FacilityStatus(_req),
			};
		}

		private static JsonObject GetStatus(Request _req)
		{
			Settle(_req);
			return Reply(_req);
		}

		/// <summary>{type}: builds or levels up a facility: takes req_money gold and req_stuff, ends after req_time minutes (the sawmill's production_volume is the percentage of that time).</summary>
		private static JsonObject Build(Request _req)
		{
			int type = Type(_req);
			Settle(_req);
			PlayerState player = _req.Player;
			if (player.Facilities.Any(f => f.BuildEnd != 0))
			{
				throw new ServerError(ErrorCode.FacilityAlreadyBuilding, "他の施設を建設中です。");
			}
			OwnFacility facility = Facility(player, type);
			JsonObject row = Row(_req.State, type, facility.Level + 1);
			if (row == null || (facility.Level == 0 && !Opened(_req, type)) || (type != Home && Level(player, Home) < Int(row, "req_home_level")))
			{
				throw Invalid();
			}
			if (player.Money < Int(row, "req_money"))
			{
				throw new ServerError(ErrorCode.NotEnoughMoney, "ゴルドが不足しています。");
			}
			if (player.FacilityStuff < Int(row, "req_stuff"))
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "資材が不足しています。");
			}
			player.Money -= Int(row, "req_money");
			player.FacilityStuff -= Int(row, "req_stuff");
			long seconds = Int(row, "req_time") * 60L;
			int sawmill = Level(player, Sawmill);
			JsonObject sawmillRow = sawmill == 0 ? null : Row(_req.State, Sawmill, sawmill);
			if (sawmillRow != null && Int(sawmillRow, "production_volume") > 0)
			{
				seconds = seconds * Int(sawmillRow, "production_volume") / 100;
			}
			facility.BuildEnd = Now + seconds;
			return Reply(_req);
		}

		/// <summary>The facility being built or levelled up; refused with FacilityInvalidStatus when its building has ended.</summary>
		private static OwnFacility Building(Request _req, int _type)
		{
			OwnFacility facility = _req.Player.Facilities.FirstOrDefault(f => f.Type == _type);
			if (facility == null || facility.BuildEnd == 0)
			{
				throw Invalid();
			}
			return facility;
		}

		/// <summary>{type}: stops the building; half of the gold and stuff it took come back.</summary>
		private static JsonObject Cancel(Request _req)
		{
			int type = Type(_req);
			Settle(_req);
			OwnFacility facility = Building(_req, type);
			JsonObject row = Row(_req.State, type, facility.Level + 1);
			PlayerState player = _req.Player;
			player.Money = Math.Min(player.MoneyMax, player.Money + Int(row, "req_money") / 2);
			player.FacilityStuff += Int(row, "req_stuff") / 2;
			facility.BuildEnd = 0;
			return Reply(_req);
		}

		/// <summary>{type}: ends the building at once for one spirit stone per shortcut_cost minutes left (CmpFacilityFinalConfimationWindow.GetShortCutCost).</summary>
		private static JsonObject Shortcut(Request _req)
		{
			int type = Type(_req);
			Settle(_req);
			OwnFacility facility = Building(_req, type);
			JsonObject row = Row(_req.State, type, facility.Level + 1);
			long now = Now;
			double minutes = (facility.BuildEnd - now) / 60.0;
			int cost = 0;
			if (minutes > 0 && Int(row, "shortcut_cost") > 0)
			{
				cost = (int)Math.Ceiling(minutes / Int(row, "shortcut_cost"));
			}
			cost = Math.Max(cost, 1);
			PlayerState player = _req.Player;
			SpendStones(player, cost);
			Finish(_req, facility, now);
			return Reply(_req);
		}

		/// <summary>Takes spirit stones, the free ones first; refused with NotEnoughSstone.</summary>
		public static void SpendStones(PlayerState _player, int _count)
		{
			if (_player.Sstone < _count)
			{
				throw new ServerError(ErrorCode.NotEnoughSstone, "精霊石が不足しています。");
			}
			int free = Math.Min(_player.SstoneFree, _count);
			_player.SstoneFree -= free;
			_player.SstonePaid -= _count - free;
		}

		/// <summary>
		/// {type}: takes what a farm (food), hot spring (gold) or training ground (exp to the party's units) produced since its
		/// production started: production_volume a minute up to production_limit. Answers gold, food, exp and levelup_units.
		/// </summary>
		private static JsonObject Harvest(Request _req)
		{
			int type = Type(_req);
			Settle(_req);
			PlayerState player = _req.Player;
			OwnFacility facility = player.Facilities.FirstOrDefault(f => f.Type == type);
			if (!Produces(type) || facility == null || facility.Level == 0 || facility.BuildEnd != 0)
			{
				throw Invalid();
			}
			JsonObject row = Row(_req.State, type, facility.Level);
			long now = Now;
			long minutes = Math.Max(0, (now - facility.ProductionStart) / 60);
			int produced = (int)Math.Min(Int(row, "production_limit"), minutes * Int(row, "production_volume"));
			facility.ProductionStart = now;

			int gold = 0;
			int food = 0;
			int exp = 0;
			JsonArray levelUp = new JsonArray();
			switch (type)
			{
				case Farm:
					food = produced;
					player.Food = Math.Min(player.FoodMax, player.Food + food);
					break;
				case HotSpring:
					gold = produced;
					player.Money = Math.Min(player.MoneyMax, player.Money + gold);
					break;
				case Training:
					exp = produced;
					GiveExp(_req, exp, levelUp);
					break;
			}
			JsonObject reply = Reply(_req);
			reply["gold"] = gold;
			reply["food"] = food;
			reply["exp"] = exp;
			reply["levelup_units"] = levelUp;
			return reply;
		}

		/// <summary>The training ground's exp goes to each unit of the first party; a unit whose level rises is listed {unit_id (master), lv, lv_cap}.</summary>
		private static void GiveExp(Request _req, int _exp, JsonArray _levelUp)
		{
			PlayerState player = _req.Player;
			Party party = player.Parties.FirstOrDefault();
			if (party == null || _exp <= 0)
			{
				return;
			}
			foreach (PartyCell cell in party.Cells.Where(c => c.Type == 1 || c.Type == 2))
			{
				OwnUnit unit = player.Units.FirstOrDefault(u => u.Id == cell.Id);
				if (unit == null)
				{
					continue;
				}
				JsonObject master = _req.State.MasterRow("unit_list", unit.UnitId);
				JsonArray table = master == null ? null : _req.State.Seed.Masters["unit_exp_list"]?[Int(master, "exp_group_id").ToString()] as JsonArray;
				unit.Exp += _exp;
				if (table == null)
				{
					continue;
				}
				int level = Math.Min(unit.LvCap, Math.Max(1, table.Count(e => (int)e <= unit.Exp)));
				if (level > unit.Lv)
				{
					unit.Lv = level;
					_levelUp.Add(new JsonObject { ["unit_id"] = unit.UnitId, ["lv"] = unit.Lv, ["lv_cap"] = unit.LvCap });
				}
			}
		}

	}
}
