// Stands in for the game's server: the hunt's course and results (hunt/play/waveclear|areaclear|defeat|continue|withdraw|end),
// the endless dungeon's floors and end (hunt2/play/waveclear|defeat|continue|end) and the friend request offered after a
// hunt (friend/request/create). The hunt being played is kept in Player.Hunt (Player.EndlessHunt): the start reply
// (HuntPrepHandlers' hunt/play/start, hunt2/play/start) with its current_status, answered again by hunt/play/recovery
// and hunt/play/continue. What an area earns is seed.json's "hunt" areas' (gold, exp, mercenary_exp, gamble,
// first_reward, complete_reward), its drops hunt_stage_list's drop_list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HuntHandlers
	{
		/// <summary>HuntCurrentStatus / UserDataManager.HuntingState: 1 hunting, 2 defeated (waiting for continue), 3 waiting for the result.</summary>
		public const int StatusHunting = 1;
		public const int StatusDefeat = 2;
		public const int StatusResult = 3;
		/// <summary>HuntCurrentStatus.EndlessResult: a deck fell, waiting for the next.</summary>
		public const int StatusEndlessDeckLost = 2;

		/// <summary>Floors of one endless-dungeon stage (EndlessDungeonStage: five floors from firstFloorIndex + 1).</summary>
		public const int EndlessFloorsPerStage = 5;
		/// <summary>What each endless floor cleared earns: gold, and mercenary exp.</summary>
		public const int EndlessGoldPerFloor = 100;
		public const int EndlessExpPerFloor = 10;

		/// <summary>HuntingStage.BONUS_TYPE gold: the area's gold × 1.5.</summary>
		const int BonusGold = 2;

		public static void Register(GameServer _server)
		{
			_server.Add("hunt/play/waveclear", WaveClear);
			_server.Add("hunt/play/areaclear", AreaClear);
			_server.Add("hunt/play/defeat", Defeat);
			_server.Add("hunt/play/continue", Continue);
			_server.Add("hunt/play/withdraw", Withdraw);
			_server.Add("hunt/play/end", End);
			_server.Add("hunt2/play/waveclear", EndlessFloorClear);
			_server.Add("hunt2/play/defeat", EndlessDefeat);
			_server.Add("hunt2/play/continue", EndlessContinue);
			_server.Add("hunt2/play/end", EndlessEnd);
			_server.Add("friend/request/create", RequestFriend);
		}

		#region hunt

		/// <summary>{wave_index (the wave cleared), wave_data}: the hunt goes on from the next wave (the wave_index a recovery starts from).</summary>
		private static JsonObject WaveClear(Request _req)
		{
			JsonObject hunt = Playing(_req.Player.Hunt);
			hunt["wave_index"] = _req.Int("wave_index") + 1;
			hunt["wave_data"] = _req.Str("wave_data");
			hunt.Remove("save_data");
			hunt["current_status"] = StatusHunting;
			return null;
		}

		/// <summary>
		/// {wave_index, units, friend}: the area is cleared. Each unit of the party gets the area's exp, the player its gold
		/// (× 1.5 under a gold bonus) and mercenary exp, and each defeated enemy's drop box one of the area's drops.
		/// Answers drop, gamble, exp, gold, m_exp.
		/// </summary>
		private static JsonObject AreaClear(Request _req)
		{
			PlayerState player = _req.Player;
			ServerState state = _req.State;
			JsonObject hunt = Playing(player.Hunt);
			if ((int?)hunt["current_status"] != StatusHunting)
			{
				throw new ServerError(ErrorCode.HuntNotPlaying, "狩り中ではありません。");
			}
			JsonObject play = AreaPlay(state, AreaOf(hunt));
			int exp = (int?)play?["exp"] ?? 0;
			int gold = (int?)play?["gold"] ?? 0;
			if (hunt["area_bonus"] is JsonArray bonuses && bonuses.Any(b => (int)b == BonusGold))
			{
				gold = gold * 3 / 2;
			}
			int mercenaryExp = (int?)play?["mercenary_exp"] ?? 0;

			foreach (JsonObject unit in ((JsonArray)hunt["units"]).OfType<JsonObject>())
			{
				OwnUnit own = player.Units.FirstOrDefault(u => u.Id == (int)unit["id"]);
				if (own != null)
				{
					GainExp(state, own, exp);
				}
			}
			player.Money = Math.Min(player.MoneyMax, player.Money + gold);
			GainMercenaryExp(state, player, mercenaryExp);

			JsonArray drops = Drops(state, AreaOf(hunt), DropBoxes(hunt));
			Grant(player, drops);

			hunt["current_status"] = StatusResult;
			hunt["area_drop"] = drops.DeepClone();
			return new JsonObject
			{
				["drop"] = drops,
				["gamble"] = ((int?)play?["gamble"] ?? 0) == 1,
				["exp"] = exp,
				["gold"] = gold,
				["m_exp"] = mercenaryExp,
			};
		}

		/// <summary>{save_data}: the party fell; the hunt waits for continue or withdraw.</summary>
		private static JsonObject Defeat(Request _req)
		{
			JsonObject hunt = Playing(_req.Player.Hunt);
			hunt["save_data"] = _req.Str("save_data");
			hunt["current_status"] = StatusDefeat;
			return null;
		}

		/// <summary>
		/// {sstone_count}: the continue's spirit stones (service_setting's sstone_hunt_continue) are spent, free ones first,
		/// and the party stands again. Answers the hunt again with sstone_count.
		/// </summary>
		private static JsonObject Continue(Request _req)
		{
			PlayerState player = _req.Player;
			JsonObject hunt = Playing(player.Hunt);
			if ((int?)hunt["current_status"] != StatusDefeat)
			{
				throw new ServerError(ErrorCode.HuntNotPlaying, "コンティニューできません。");
			}
			int cost = (int?)_req.State.Seed.Masters["service_setting"]?["sstone_hunt_continue"] ?? _req.Int("sstone_count");
			if (player.Sstone < cost)
			{
				throw new ServerError(ErrorCode.UserNotEnoughSstone, "精霊石が足りません。");
			}
			int free = Math.Min(player.SstoneFree, cost);
			player.SstoneFree -= free;
			player.SstonePaid -= cost - free;
			hunt["current_status"] = StatusHunting;
			JsonObject reply = (JsonObject)hunt.DeepClone();
			reply["sstone_count"] = player.Sstone;
			return reply;
		}

		/// <summary>The hunt is given up: nothing is earned.</summary>
		private static JsonObject Withdraw(Request _req)
		{
			Playing(_req.Player.Hunt);
			EndPlay(_req.Player, PlayStatus.NowHunting);
			_req.Player.Hunt = null;
			return null;
		}

		/// <summary>
		/// {gamble_exec_flag}: the hunt is over. A gamble won doubles the area's drops (drop). The first clear of an area
		/// (its complete_description, all waves passed, met) completes it: its first_reward and complete_reward are given
		/// and the stage's next area opens. The help of another player's unit earns friend points.
		/// </summary>
		private static JsonObject End(Request _req)
		{
			PlayerState player = _req.Player;
			ServerState state = _req.State;
			JsonObject hunt = Playing(player.Hunt);
			JsonObject reply = new JsonObject();
			int areaId = AreaOf(hunt);
			JsonObject play = AreaPlay(state, areaId);
			if ((int?)hunt["current_status"] == StatusResult && play != null)
			{
				if (_req.Int("gamble_exec_flag") == 1 && ((int?)play["gamble"] ?? 0) == 1)
				{
					JsonArray gamble = (JsonArray)(hunt["area_drop"] ?? new JsonArray()).DeepClone();
					Grant(player, gamble);
					reply["drop"] = gamble;
				}
				HuntStatus status = player.HuntAreas.FirstOrDefault(a => a.Id == areaId);
				if (status == null || status.Status < HuntPrepHandlers.StatusClear)
				{
					if (play["first_reward"] is JsonObject first)
					{
						Grant(player, new JsonArray(first.DeepClone()));
						reply["first_reward"] = first.DeepClone();
					}
					if (play["complete_reward"] is JsonObject whole)
					{
						Grant(player, new JsonArray(whole.DeepClone()));
						reply["complete_reward"] = whole.DeepClone();
					}
					HuntPrepHandlers.RaiseStatus(player.HuntAreas, areaId, HuntPrepHandlers.StatusComplete);
					JsonObject next = NextArea(state, areaId);
					if (next != null)
					{
						HuntPrepHandlers.RaiseStatus(player.HuntAreas, (int)next["id"], HuntPrepHandlers.StatusOpen);
					}
				}
				if (hunt["friend"] is JsonObject friend)
				{
					int point = (int?)state.Seed.Hunt[player.Friends.Contains((int)friend["user_id"]) ? "friend_point_friend" : "friend_point_other"] ?? 0;
					reply["friend_point"] = point;
					player.FriendPoint += point;
				}
			}
			EndPlay(player, PlayStatus.NowHunting);
			player.Hunt = null;
			return reply;
		}

		#endregion

		#region endless dungeon

		/// <summary>
		/// {floor_index, add_enemy_score, floor_data, endless_dungeon_code, param1…5, hash_key}: the floor is cleared.
		/// Answers next_floor_index, and after the last floor of a stage (every fifth) the start data again with the next
		/// five floors' stage data.
		/// </summary>
		private static JsonObject EndlessFloorClear(Request _req)
		{
			JsonObject hunt = EndlessPlaying(_req);
			int floor = _req.Int("floor_index");
			if (hunt["start_floor_index"] == null)
			{
				hunt["start_floor_index"] = floor;
			}
			hunt["enemy_score"] = ((int?)hunt["enemy_score"] ?? 0) + _req.Int("add_enemy_score");
			hunt["max_floor"] = Math.Max((int?)hunt["max_floor"] ?? 0, floor);
			hunt["floor_data"] = _req.Str("floor_data");
			hunt["next_floor_index"] = floor + 1;
			hunt["current_status"] = StatusHunting;
			if (floor % EndlessFloorsPerStage != 0)
			{
				return new JsonObject { ["next_floor_index"] = floor + 1 };
			}
			JsonObject stageData = EndlessStageData(_req.State, (int)hunt["stage_data"]["stage_id"], (int)hunt["stage_data"]["area_id"], floor + 1);
			hunt["stage_data"] = stageData;
			hunt["hunt_enemy_list"] = EndlessEnemyMasters(_req.State, stageData, floor + 1);
			hunt.Remove("floor_data");
			return (JsonObject)hunt.DeepClone();
		}

		/// <summary>{save_data, endless_dungeon_code, hash_key}: the deck fell; deck_flag marks the decks used up.</summary>
		private static JsonObject EndlessDefeat(Request _req)
		{
			JsonObject hunt = EndlessPlaying(_req);
			int deck = (int?)hunt["deck_unit"] ?? 0;
			int flag = ((int?)hunt["deck_flag"] ?? 0) | (1 << deck);
			hunt["deck_flag"] = flag;
			hunt["save_data"] = _req.Str("save_data");
			hunt["current_status"] = StatusEndlessDeckLost;
			return new JsonObject { ["deck_flag"] = flag };
		}

		/// <summary>{endless_dungeon_code}: the next deck goes out; answers the hunt again as the start does (5020 when none is left).</summary>
		private static JsonObject EndlessContinue(Request _req)
		{
			JsonObject hunt = EndlessPlaying(_req);
			int flag = (int?)hunt["deck_flag"] ?? 0;
			JsonObject units = (JsonObject)hunt["units"];
			int next = units.Select(p => int.Parse(p.Key)).Where(d => (flag & (1 << d)) == 0).DefaultIfEmpty(-1).Min();
			if (next < 0)
			{
				throw new ServerError(ErrorCode.EndlessNoDeckLeft, "出撃できるユニットがいません。");
			}
			hunt["deck_unit"] = next;
			hunt["current_status"] = StatusHunting;
			return (JsonObject)hunt.DeepClone();
		}

		/// <summary>
		/// {floor_index, add_enemy_score, end_type, …}: the run is over. Each floor cleared earns EndlessGoldPerFloor gold
		/// and EndlessExpPerFloor mercenary exp; answers what EndlessResultNeedData reads (the floor reached, the enemies
		/// defeated, how many other players reached it, the earnings and the records before this run), and keeps the records.
		/// </summary>
		private static JsonObject EndlessEnd(Request _req)
		{
			PlayerState player = _req.Player;
			JsonObject hunt = EndlessPlaying(_req);
			int startFloor = (int?)hunt["start_floor_index"] ?? 1;
			int cleared = Math.Max(0, ((int?)hunt["max_floor"] ?? startFloor - 1) - startFloor + 1);
			int reached = Math.Max(1, _req.Int("floor_index"));
			int enemies = ((int?)hunt["enemy_score"] ?? 0) + _req.Int("add_enemy_score");
			int gold = cleared * EndlessGoldPerFloor;
			int exp = cleared * EndlessExpPerFloor;
			player.Money = Math.Min(player.MoneyMax, player.Money + gold);
			GainMercenaryExp(_req.State, player, exp);
			JsonObject reply = new JsonObject
			{
				["exp"] = exp,
				["gold"] = gold,
				["current_floor"] = reached,
				["enemy_score"] = enemies,
				["floor_user_count"] = 0,
				["max_floor_old"] = player.Endless.MaxFloor,
				["max_enemy_score_old"] = player.Endless.EnemyScore,
			};
			player.Endless.MaxFloor = Math.Max(player.Endless.MaxFloor, reached);
			player.Endless.EnemyScore = Math.Max(player.Endless.EnemyScore, enemies);
			EndPlay(player, PlayStatus.EndlessDungeon);
			player.EndlessHunt = null;
			return reply;
		}

		private static JsonObject EndlessPlaying(Request _req)
		{
			JsonObject hunt = _req.Player.EndlessHunt;
			if (hunt == null)
			{
				throw new ServerError(ErrorCode.HuntNotPlaying, "狩り中ではありません。");
			}
			return hunt;
		}

		/// <summary>
		/// The endless dungeon's stage_data from floor _floor: its stage's five floors, each one of the area's map waves in
		/// turn (EndlessDungeonStage places the enemies on each floor's terrain).
		/// </summary>
		public static JsonObject EndlessStageData(ServerState _state, int _stageId, int _areaId, int _floor)
		{
			JsonObject play = AreaPlay(_state, _areaId);
			int first = (_floor - 1) / EndlessFloorsPerStage * EndlessFloorsPerStage;
			JsonArray source = play["map"]["waves"].AsArray();
			JsonObject map = (JsonObject)play["map"].DeepClone();
			map["waves"] = new JsonArray(Enumerable.Range(0, EndlessFloorsPerStage).Select(i => source[(first + i) % source.Count].DeepClone()).ToArray());
			return HuntPrepHandlers.HuntingMap(_stageId, _areaId, map);
		}

		/// <summary>
		/// The masters of an endless stage's enemies, one for each floor it stands on: with the floor and whether it is the
		/// floor's boss (rank 1), as MasterEnemyData.CreateEndlessDataId and EndlessDungeonStage name them.
		/// </summary>
		public static JsonArray EndlessEnemyMasters(ServerState _state, JsonObject _stageData, int _floor)
		{
			int first = (_floor - 1) / EndlessFloorsPerStage * EndlessFloorsPerStage;
			JsonArray rows = new JsonArray();
			JsonArray waves = _stageData["wave_info"]["waves"].AsArray();
			for (int i = 0; i < waves.Count; i++)
			{
				foreach (JsonObject enemy in waves[i]["enemies"].AsArray().OfType<JsonObject>())
				{
					int boss = (int?)enemy["rank"] == 1 ? 1 : 0;
					int floor = first + i + 1;
					if (rows.OfType<JsonObject>().Any(r => (int)r["id"] == (int)enemy["id"] && (int)r["floor"] == floor && (int)r["boss"] == boss))
					{
						continue;
					}
					JsonObject master = _state.Seed.Hunt["enemies"].AsArray().OfType<JsonObject>().FirstOrDefault(e => (int)e["id"] == (int)enemy["id"]);
					if (master == null)
					{
						continue;
					}
					JsonObject row = (JsonObject)master.DeepClone();
					row["floor"] = floor;
					row["boss"] = boss;
					rows.Add(row);
				}
			}
			return rows;
		}

		#endregion

		#region friend

		/// <summary>{user_id}: a friend request to the player whose unit helped (12004: already friends, 12001: already asked).</summary>
		private static JsonObject RequestFriend(Request _req)
		{
			PlayerState player = _req.Player;
			int userId = _req.Int("user_id");
			if (userId == player.UserId || _req.State.Seed.Others.OfType<JsonObject>().All(o => (int?)o["user_id"] != userId))
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "ユーザーが見つかりません。");
			}
			if (player.Friends.Contains(userId))
			{
				throw new ServerError(ErrorCode.FriendAlready, "すでにフレンドです。");
			}
			if (player.FriendRequests.Contains(userId))
			{
				throw new ServerError(ErrorCode.FriendRequestAlready, "すでに申請しています。");
			}
			player.FriendRequests.Add(userId);
			return null;
		}

		#endregion

		#region the world

		/// <summary>What seed.json's hunt.areas holds for an area (gold, exp, mercenary_exp, map, …), or null.</summary>
		public static JsonObject AreaPlay(ServerState _state, int _areaId)
		{
			return _state.Seed.Hunt["areas"]?[_areaId.ToString()] as JsonObject;
		}

		/// <summary>The area a hunt is played in (its hunting_map's area_id), 0 when unknown.</summary>
		private static int AreaOf(JsonObject _hunt)
		{
			return (int?)_hunt["hunting_map"]?["area_id"] ?? 0;
		}

		/// <summary>An area of hunt_stage_list, or null.</summary>
		private static JsonObject AreaRow(ServerState _state, int _areaId)
		{
			return _state.MasterRows("hunt_stage_list").Where(s => s["areas"] is JsonArray).SelectMany(s => s["areas"].AsArray().OfType<JsonObject>())
				.FirstOrDefault(a => (int?)a["id"] == _areaId);
		}

		/// <summary>The stage's area that follows (order_num + 1), or null.</summary>
		private static JsonObject NextArea(ServerState _state, int _areaId)
		{
			JsonObject stage = _state.MasterRows("hunt_stage_list").FirstOrDefault(s => s["areas"] is JsonArray areas && areas.OfType<JsonObject>().Any(a => (int?)a["id"] == _areaId));
			if (stage == null)
			{
				return null;
			}
			List<JsonObject> areas = stage["areas"].AsArray().OfType<JsonObject>().ToList();
			int order = (int?)areas.First(a => (int?)a["id"] == _areaId)["order_num"] ?? 0;
			return areas.FirstOrDefault(a => (int?)a["order_num"] == order + 1);
		}

		#endregion

		#region rewards

		/// <summary>
		/// Each enemy of the hunt's map leaves a drop box (CmpBattleUnitManager.GetDropRank): rank 3 for a boss (rank 1, or
		/// role BOSS in its master), 2 for rank 2, else 1.
		/// </summary>
		private static List<int> DropBoxes(JsonObject _hunt)
		{
			HashSet<int> bosses = new HashSet<int>((_hunt["hunt_enemy_list"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
				.Where(e => (int?)e["role"] == 1).Select(e => (int)e["id"]));
			List<int> boxes = new List<int>();
			foreach (JsonObject wave in _hunt["hunting_map"]["wave_info"]["waves"].AsArray().OfType<JsonObject>())
			{
				foreach (JsonObject enemy in wave["enemies"].AsArray().OfType<JsonObject>())
				{
					int rank = (int?)enemy["rank"] ?? 0;
					boxes.Add(rank == 1 || bosses.Contains((int)enemy["id"]) ? 3 : rank == 2 ? 2 : 1);
				}
			}
			return boxes;
		}

		/// <summary>One of the area's drops (hunt_stage_list drop_list, in turn) for each box, volume 1, with the box's rank.</summary>
		private static JsonArray Drops(ServerState _state, int _areaId, List<int> _boxes)
		{
			List<JsonObject> table = AreaRow(_state, _areaId)?["drop_list"] is JsonArray list ? list.OfType<JsonObject>().ToList() : new List<JsonObject>();
			JsonArray drops = new JsonArray();
			for (int i = 0; table.Count > 0 && i < _boxes.Count; i++)
			{
				JsonObject item = table[i % table.Count];
				drops.Add(new JsonObject { ["rank"] = _boxes[i], ["type"] = (int)item["type"], ["id"] = (int)item["id"], ["volume"] = 1 });
			}
			return drops;
		}

		/// <summary>Rewards (RewardData.TYPE: 1 unit, 2 material, 3 equipment, 4 gold, 5 food, 6 spirit stone, 7 friend point, 8 facility stuff) into the player's belongings.</summary>
		private static void Grant(PlayerState _player, JsonArray _rewards)
		{
			foreach (JsonObject reward in _rewards.OfType<JsonObject>())
			{
				int id = (int?)reward["id"] ?? 0;
				int volume = (int?)reward["volume"] ?? 0;
				switch ((int?)reward["type"] ?? 0)
				{
					case 1:
						for (int i = 0; i < Math.Max(1, volume); i++)
						{
							_player.Units.Add(new OwnUnit { Id = _player.Units.Select(u => u.Id).DefaultIfEmpty().Max() + 1, UnitId = id, Lv = 1, LvCap = 30 });
						}
						break;
					case 2:
						OwnMaterial material = _player.Materials.FirstOrDefault(m => m.Id == id);
						if (material == null)
						{
							_player.Materials.Add(material = new OwnMaterial { Id = id });
						}
						material.Num += volume;
						break;
					case 3:
						OwnFitment fitment = _player.Fitments.FirstOrDefault(f => f.Id == id);
						if (fitment == null)
						{
							_player.Fitments.Add(fitment = new OwnFitment { Id = id, Open = 1 });
						}
						fitment.Num += volume;
						break;
					case 4: _player.Money = Math.Min(_player.MoneyMax, _player.Money + volume); break;
					case 5: _player.Food = Math.Min(_player.FoodMax, _player.Food + volume); break;
					case 6: _player.SstoneFree += volume; break;
					case 7: _player.FriendPoint += volume; break;
					case 8: _player.FacilityStuff += volume; break;
				}
			}
		}

		/// <summary>Exp into a unit; its level follows unit_exp_list (the unit's exp_group_id), up to its lv_cap.</summary>
		public static void GainExp(ServerState _state, OwnUnit _unit, int _exp)
		{
			JsonObject master = _state.MasterRow("unit_list", _unit.UnitId);
			JsonArray table = _state.Seed.Masters["unit_exp_list"]?[((int?)master?["exp_group_id"] ?? 1).ToString()] as JsonArray;
			_unit.Exp += _exp;
			if (table != null)
			{
				int level = table.Count(step => (int)step <= _unit.Exp);
				_unit.Lv = Math.Max(_unit.Lv, Math.Min(_unit.LvCap, level));
			}
		}

		/// <summary>Mercenary exp; the level and the stamina maximum follow mercenary_exp_list.</summary>
		public static void GainMercenaryExp(ServerState _state, PlayerState _player, int _exp)
		{
			_player.MercenaryExp += _exp;
			foreach (JsonObject row in _state.MasterRows("mercenary_exp_list"))
			{
				if ((int)row["exp"] <= _player.MercenaryExp && _player.MercenaryLevel < (int)row["level"])
				{
					_player.MercenaryLevel = (int)row["level"];
					_player.StaminaMax = (int)row["stamina"];
				}
			}
		}

		#endregion

		private static JsonObject Playing(JsonObject _play)
		{
			if (_play == null)
			{
				throw new ServerError(ErrorCode.HuntNotPlaying, "狩り中ではありません。");
			}
			return _play;
		}

		private static void EndPlay(PlayerState _player, int _status)
		{
			if (_player.PlayStatus == _status)
			{
				_player.PlayStatus = PlayStatus.None;
			}
		}
	}
}
