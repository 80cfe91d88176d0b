// Stands in for the game's server: the hunt's course and results (hunt/play/waveclear|areaclear|defeat|continue|withdraw|end),
// the endless dungeon's floors and end (hunt2/play/waveclear|defeat|continue|end) and the friend request offered after a
// hunt (friend/request/create), and the battle's world that the starts (HuntPrepHandlers' hunt/play/start and
// hunt2/play/start) answer: each area's map (hunting_map_list), the enemies and their actions, the party. The hunt being
// played is kept in Player.Hunt (Player.EndlessHunt): the start reply with its current_status, answered again by
// hunt/play/recovery and hunt/play/continue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HuntHandlers
	{
		/// <summary>HuntCurrentStatus / UserDataManager.HuntingState: 1 hunting, 2 defeated (waiting for continue), 3 waiting for the result.</summary>
		public const int StatusHunting = 1;
		public const int StatusDefeat = 2;
		public const int StatusResult = 3;

		/// <summary>Floors of one endless-dungeon stage (EndlessDungeonStage: five floors from firstFloorIndex + 1).</summary>
		public const int EndlessFloorsPerStage = 5;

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

		/// <summary>The gamble's chance in a hundred of doubling the drops (else they are lost).</summary>
		public const int GambleWinPercent = 50;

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
		/// {wave_index, units, friend}: the area is cleared. Each unit of the party gets the area's exp and a hunt in its log, the player its
		/// gold and mercenary exp, and each defeated enemy's drop box one of the area's drops. Answers drop, gamble, exp, gold, m_exp.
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
			int areaId = (int)hunt["hunting_map"]["area_id"];
			JsonObject map = HuntingMap(state, areaId);
			int exp = (int?)map["exp"] ?? 0;
			int gold = (int?)map["gold"] ?? 0;
			int mercenaryExp = (int?)map["m_exp"] ?? 0;

			foreach (JsonObject unit in ((JsonArray)hunt["units"]).OfType<JsonObject>())
			{
				OwnUnit own = player.Units.FirstOrDefault(u => u.Id == (int)unit["id"]);
				if (own != null)
				{
					GainExp(state, own, exp);
					own.CountHunting++;
				}
			}
			player.Money = Math.Min(player.MoneyMax, player.Money + gold);
			GainMercenaryExp(state, player, mercenaryExp);

			JsonArray drops = Drops(state, map, DropBoxes(map));
			Grant(state, player, drops);

			hunt["current_status"] = StatusResult;
			hunt["area_drop"] = drops.DeepClone();
			return new JsonObject
			{
				["drop"] = drops,
				["gamble"] = ((int?)map["gamble"] ?? 0) == 1,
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

		/// <summary>{sstone_count}: spirit stones are spent (free ones first) and the party stands again. Answers the hunt again with sstone_count.</summary>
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
			SpendStones(player, cost);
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
		/// {gamble_exec_flag}: the hunt is over. The gamble is rolled: won (GambleWinPercent in a hundred), the area's drops are
		/// doubled (drop); lost, they are taken back and no drop is answered (the result says 失敗しました). The first clear of an area
		/// (its complete_description, all waves passed, met) completes it: its first_reward and complete_reward are given
		/// and the stage's next area opens. The help of another player's unit earns friend points.
		/// </summary>
		private static JsonObject End(Request _req)
		{
			PlayerState player = _req.Player;
			ServerState state = _req.State;
			JsonObject hunt = Playing(player.Hunt);
			JsonObject reply = new JsonObject();
			int areaId = (int?)hunt["hunting_map"]?["area_id"] ?? 0;
			JsonObject map = HuntingMap(state, areaId);
			if ((int?)hunt["current_status"] == StatusResult && map != null)
			{
				if (_req.Int("gamble_exec_flag") == 1 && ((int?)map["gamble"] ?? 0) == 1)
				{
					JsonArray gamble = (JsonArray)(hunt["area_drop"] ?? new JsonArray()).DeepClone();
					if (state.Random.Next(100) < GambleWinPercent)
					{
						Grant(state, player, gamble);
						reply["drop"] = gamble;
					}
					else
					{
						TakeBack(player, gamble);
					}
				}
				HuntStatus status = player.HuntAreas.FirstOrDefault(a => a.Id == areaId);
				if (status == null || status.Status < HuntPrepHandlers.StatusClear)
				{
					if (map["first_reward"] is JsonObject first)
					{
						Grant(state, player, new JsonArray(first.DeepClone()));
						reply["first_reward"] = first.DeepClone();
					}
					if (map["complete_reward"] is JsonObject whole)
					{
						Grant(state, player, new JsonArray(whole.DeepClone()));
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

		/// <summary>The stage's area that follows (order_num + 1), or null.</summary>
		private static JsonObject NextArea(ServerState _state, int _areaId)
		{
			JsonObject stage = StageOfArea(_state, _areaId);
			if (stage == null)
			{
				return null;
			}
			List<JsonObject> areas = stage["areas"].AsArray().OfType<JsonObject>().ToList();
			int order = (int?)areas.First(a => (int?)a["id"] == _areaId)["order_num"] ?? 0;
			return areas.FirstOrDefault(a => (int?)a["order_num"] == order + 1);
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
			PlayerState player = _req.Player;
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
			JsonObject reply = EndlessReply(_req.State, player, (int)hunt["stage_data"]["area_id"], floor + 1, (int)hunt["deck_unit"], (int)hunt["deck_ability"]);
			foreach (string key in new[] { "endless_dungeon_code", "deck_unit", "deck_flag", "start_floor_index", "enemy_score", "max_floor" })
			{
				reply[key] = hunt[key] == null ? null : hunt[key].DeepClone();
			}
			foreach (KeyValuePair<string, JsonNode> pair in reply)
			{
				hunt[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
			}
			hunt.Remove("floor_data");
			return reply;
		}

		/// <summary>{save_data, endless_dungeon_code, hash_key}: the deck fell; deck_flag marks the decks used up.</summary>
		private static JsonObject EndlessDefeat(Request _req)
		{
			JsonObject hunt = EndlessPlaying(_req);
			int deck = (int?)hunt["deck_unit"] ?? 0;
			int flag = ((int?)hunt["deck_flag"] ?? 0) | (1 << deck);
			hunt["deck_flag"] = flag;
			hunt["save_data"] = _req.Str("save_data");
			hunt["current_status"] = HuntCurrentStatusEndlessResult;
			return new JsonObject { ["deck_flag"] = flag };
		}

		/// <summary>HuntCurrentStatus.EndlessResult: a deck fell, waiting for the next.</summary>
		public const int HuntCurrentStatusEndlessResult = 2;

		/// <summary>{endless_dungeon_code}: the next deck goes out; answers the hunt again as the start does.</summary>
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

		public const int EndlessGoldPerFloor = 100;
		public const int EndlessExpPerFloor = 10;

		private static JsonObject EndlessPlaying(Request _req)
		{
			JsonObject hunt = _req.Player.EndlessHunt;
			if (hunt == null)
			{
				throw new ServerError(ErrorCode.HuntNotPlaying, "狩り中ではありません。");
			}
			return hunt;
		}

		/// <summary>The endless dungeon's start data from floor _floor: five floors, their enemies ("floor", "boss") and the decks' units.</summary>
		internal static JsonObject EndlessReply(ServerState _state, PlayerState _player, int _areaId, int _floor, int _deckUnit, int _deckAbility)
		{
			int firstFloor = (_floor - 1) / EndlessFloorsPerStage * EndlessFloorsPerStage;
			JsonArray enemyRows = new JsonArray();
			JsonArray waves = new JsonArray();
			// the dungeon's enemies (endless_enemy_list): two of its normal ones on each floor in turn, its boss alone on every fifth
			JsonObject endlessList = (JsonObject)_state.Seed.Masters["endless_enemy_list"];
			List<int> normal = endlessList["normal"].AsArray().Select(n => (int)n).ToList();
			List<int> bosses = endlessList["boss"].AsArray().Select(n => (int)n).ToList();
			int tempId = 1;
			for (int f = firstFloor + 1; f <= firstFloor + EndlessFloorsPerStage; f++)
			{
				bool bossFloor = f % EndlessFloorsPerStage == 0;
				JsonArray enemies = new JsonArray();
				int count = bossFloor ? 1 : 2;
				for (int i = 0; i < count; i++)
				{
					JsonObject row = _state.MasterRow("hunt_enemy_list", bossFloor ? bosses[f / EndlessFloorsPerStage % bosses.Count] : normal[(f + i) % normal.Count]);
					JsonObject endless = (JsonObject)row.DeepClone();
					endless["floor"] = f;
					endless["boss"] = bossFloor ? 1 : 0;
					if (!enemyRows.OfType<JsonObject>().Any(e => (int)e["id"] == (int)endless["id"] && (int)e["floor"] == f && (int)e["boss"] == (int)endless["boss"]))
					{
						enemyRows.Add(endless);
					}
					enemies.Add(new JsonObject { ["temp_id"] = tempId++, ["id"] = (int)row["id"], ["rank"] = bossFloor ? 1 : 9 });
				}
				waves.Add(new JsonObject { ["enemies"] = enemies });
			}

			JsonObject units = new JsonObject();
			JsonArray unitList = new JsonArray();
			for (int d = 0; d < _player.Parties.Count; d++)
			{
				JsonArray deckUnits = PartyUnits(_player, _player.Parties[d].DeckId, unitList, _state);
				units[d.ToString()] = deckUnits;
			}
			JsonObject reply = new JsonObject
			{
				["stage_data"] = new JsonObject
				{
					["stage_id"] = 0,
					["area_id"] = _areaId,
					["main_info"] = new JsonObject
					{
						["background"] = "stage_endless",
						["bgm_normal"] = "bgm005",
						["bgm_boss"] = "bgm006",
						["time"] = 180,
						["squares"] = new JsonObject { ["width"] = 16, ["height"] = 10 },
					},
					["wave_info"] = new JsonObject { ["waves"] = waves },
				},
				["next_floor_index"] = _floor,
				["start_floor_index"] = _floor,
				["area_id"] = _areaId,
				["hunt_enemy_list"] = enemyRows,
				["enemy_ability_list"] = Referenced(_state, "enemy_ability_list", enemyRows, "ability_attack", "ability_cure", "ability_obstruct", "ability_support", "ability_special"),
				["party_ability_list"] = PartyAbilities(_state),
				["unit_list"] = unitList,
				["units"] = units,
				["deck_unit"] = 0,
				["deck_ability"] = _deckAbility,
				["deck_flag"] = 0,
				["endless_dungeon_code"] = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8)),
				["abilities"] = AbilityDeck(_player, _deckAbility),
				["ability_list"] = AbilityMasters(_state, AbilityDeck(_player, _deckAbility)),
				["equip_list"] = EquipMasters(_state, units.SelectMany(p => ((JsonArray)p.Value).OfType<JsonObject>())),
				["wave_index"] = 0,
			};
			return reply;
		}

		#endregion

		#region friend

		/// <summary>{user_id}: a friend request to the player whose unit helped (12004: already friends, 12001: already asked).</summary>
		private static JsonObject RequestFriend(Request _req)
		{
			PlayerState player = _req.Player;
			int userId = _req.Int("user_id");
			if (userId == player.UserId || Other(_req.State, userId) == null)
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

		/// <summary>The map of an area (hunting_map_list): stage_id, area_id, main_info, wave_info and what a clear earns.</summary>
		public static JsonObject HuntingMap(ServerState _state, int _areaId)
		{
			return _state.MasterRows("hunting_map_list").FirstOrDefault(m => (int?)m["area_id"] == _areaId);
		}

		/// <summary>An area of hunt_stage_list.</summary>
		public static JsonObject Area(ServerState _state, int _areaId)
		{
			JsonObject stage = StageOfArea(_state, _areaId);
			return stage == null ? null : ((JsonArray)stage["areas"]).OfType<JsonObject>().First(a => (int)a["id"] == _areaId);
		}

		public static JsonObject StageOfArea(ServerState _state, int _areaId)
		{
			return _state.MasterRows("hunt_stage_list").FirstOrDefault(s => s["areas"] is JsonArray areas && areas.OfType<JsonObject>().Any(a => (int)a["id"] == _areaId));
		}

		/// <summary>The reply a hunt starts (and continues) from: the map, its enemies, the party, the abilities and equipment.</summary>
		internal static JsonObject HuntReply(ServerState _state, PlayerState _player, JsonObject _map, JsonArray _units, JsonArray _abilities)
		{
			JsonObject hunting = new JsonObject
			{
				["stage_id"] = _map["stage_id"].DeepClone(),
				["area_id"] = _map["area_id"].DeepClone(),
				["main_info"] = _map["main_info"].DeepClone(),
				["wave_info"] = _map["wave_info"].DeepClone(),
			};
			HashSet<int> enemyIds = new HashSet<int>();
			foreach (JsonObject wave in ((JsonArray)_map["wave_info"]["waves"]).OfType<JsonObject>())
			{
				foreach (JsonObject enemy in ((JsonArray)wave["enemies"]).OfType<JsonObject>())
				{
					enemyIds.Add((int)enemy["id"]);
				}
			}
			JsonArray enemyRows = new JsonArray(_state.MasterRows("hunt_enemy_list").Where(r => enemyIds.Contains((int)r["id"])).Select(r => (JsonNode)r.DeepClone()).ToArray());
			JsonArray unitList = new JsonArray();
			foreach (JsonObject unit in _units.OfType<JsonObject>())
			{
				AddMaster(_state, unitList, (int)unit["unit_id"]);
			}
			return new JsonObject
			{
				["hunting_map"] = hunting,
				["hunt_enemy_list"] = enemyRows,
				["enemy_ability_list"] = Referenced(_state, "enemy_ability_list", enemyRows, "ability_attack", "ability_cure", "ability_obstruct", "ability_support", "ability_special"),
				["party_ability_list"] = PartyAbilities(_state),
				["unit_list"] = unitList,
				["units"] = _units,
				["abilities"] = _abilities,
				["ability_list"] = AbilityMasters(_state, _abilities),
				["equip_list"] = EquipMasters(_state, _units.OfType<JsonObject>()),
				["area_bonus"] = new JsonArray(),
			};
		}

		/// <summary>The rows of a master table whose ids the given rows name in these keys.</summary>
		private static JsonArray Referenced(ServerState _state, string _table, JsonArray _rows, params string[] _keys)
		{
			HashSet<int> ids = new HashSet<int>();
			foreach (JsonObject row in _rows.OfType<JsonObject>())
			{
				foreach (string key in _keys)
				{
					int id = (int?)row[key] ?? 0;
					if (id != 0)
					{
						ids.Add(id);
					}
				}
			}
			return new JsonArray(_state.MasterRows(_table).Where(r => ids.Contains((int)r["id"])).Select(r => (JsonNode)r.DeepClone()).ToArray());
		}

		/// <summary>The party units' actions (MasterUnitActionData reads the area of effect as "range").</summary>
		private static JsonArray PartyAbilities(ServerState _state)
		{
			JsonArray list = new JsonArray();
			foreach (JsonObject row in _state.MasterRows("party_ability_list"))
			{
				JsonObject copy = (JsonObject)row.DeepClone();
				copy["range"] = (int?)row["attack_range"] ?? 0;
				list.Add(copy);
			}
			return list;
		}

		internal static void AddMaster(ServerState _state, JsonArray _unitList, int _unitId)
		{
			if (_unitList.OfType<JsonObject>().Any(u => (int)u["id"] == _unitId))
			{
				return;
			}
			JsonObject row = _state.MasterRow("unit_list", _unitId);
			if (row != null)
			{
				_unitList.Add(row.DeepClone());
			}
		}

		private static JsonArray AbilityMasters(ServerState _state, JsonArray _abilities)
		{
			HashSet<int> ids = new HashSet<int>(_abilities.Select(a => (int)a));
			return new JsonArray(_state.MasterRows("ability_list").Where(r => ids.Contains((int)r["id"])).Select(r => (JsonNode)r.DeepClone()).ToArray());
		}

		private static JsonArray EquipMasters(ServerState _state, IEnumerable<JsonObject> _units)
		{
			HashSet<int> ids = new HashSet<int>(_units.Select(u => (int?)u["fitment_id"] ?? 0).Where(id => id != 0));
			return new JsonArray(_state.MasterRows("equip_list").Where(r => ids.Contains((int)r["id"])).Select(r => (JsonNode)r.DeepClone()).ToArray());
		}

		/// <summary>The party of a deck (by deck_id, else by index) as API.UnitData with current {hp (full), mp, position (cell 0–8)}.</summary>
		internal static JsonArray PartyUnits(PlayerState _player, int _deck, JsonArray _unitList, ServerState _state)
		{
			Party party = _player.Parties.FirstOrDefault(p => p.DeckId == _deck)
				?? (0 <= _deck && _deck < _player.Parties.Count ? _player.Parties[_deck] : _player.Parties.FirstOrDefault());
			JsonArray units = new JsonArray();
			if (party == null)
			{
				return units;
			}
			for (int cell = 0; cell < party.Cells.Count; cell++)
			{
				PartyCell c = party.Cells[cell];
				OwnUnit own = (c.Type == 1 || c.Type == 2) ? _player.Units.FirstOrDefault(u => u.Id == c.Id) : null;
				if (own == null)
				{
					continue;
				}
				units.Add(new JsonObject
				{
					["id"] = own.Id,
					["unit_id"] = own.UnitId,
					["lv"] = own.Lv,
					["lv_cap"] = own.LvCap,
					["exp"] = own.Exp,
					["color"] = own.Color,
					["fitment_id"] = own.FitmentId,
					["lock"] = own.Lock,
					["current"] = new JsonObject { ["hp"] = FullHp(_state, own), ["mp"] = 100, ["position"] = cell },
				});
				if (_unitList != null)
				{
					AddMaster(_state, _unitList, own.UnitId);
				}
			}
			return units;
		}

		/// <summary>AllInOneUnitData's HP at a level: (max_hp − hp) × (lv − 1) ÷ 99 + hp, and the equipment's hp.</summary>
		public static int FullHp(ServerState _state, OwnUnit _unit)
		{
			JsonObject master = _state.MasterRow("unit_list", _unit.UnitId);
			if (master == null)
			{
				return 1;
			}
			int hp = (int)master["hp"];
			int maxHp = (int)master["max_hp"];
			int value = (maxHp - hp) * (_unit.Lv - 1) / 99 + hp;
			JsonObject equip = _unit.FitmentId == 0 ? null : _state.MasterRow("equip_list", _unit.FitmentId);
			return value + ((int?)equip?["hp"] ?? 0);
		}

		internal static JsonArray AbilityDeck(PlayerState _player, int _deck)
		{
			// a deck never saved holds no ability
			AbilityDeck deck = _player.AbilityDecks.FirstOrDefault(d => d.DeckId == _deck);
			return deck == null ? new JsonArray() : new JsonArray(deck.Abilities.Select(a => (JsonNode)a).ToArray());
		}

		/// <summary>The helper of another player (API.FriendlyTroops): its leader unit at full HP in the party's middle back cell.</summary>
		internal static JsonObject Friend(ServerState _state, int _userId)
		{
			JsonObject other = Other(_state, _userId);
			if (other == null || !(other["leader"] is JsonObject unit))
			{
				return null;
			}
			OwnUnit own = new OwnUnit { UnitId = (int)unit["unit_id"], Lv = (int?)unit["lv"] ?? 1, FitmentId = (int?)unit["fitment_id"] ?? 0 };
			return new JsonObject
			{
				["user_id"] = _userId,
				["user_name"] = (string)other["name"],
				["unit_id"] = own.UnitId,
				["lv"] = own.Lv,
				["fitment_id"] = own.FitmentId,
				["friend_flag"] = _state.Player.Friends.Contains(_userId) ? 1 : 0,
				["current"] = new JsonObject { ["hp"] = FullHp(_state, own), ["position"] = FriendCell },
			};
		}

		/// <summary>The cell a helper stands in (the back row's middle).</summary>
		public const int FriendCell = 3;

		/// <summary>Another player of the seed ("others": user_id, name, mercenary_level, leader {unit_id, lv, fitment_id}).</summary>
		public static JsonObject Other(ServerState _state, int _userId)
		{
			return _state.Seed.Others == null ? null : _state.Seed.Others.OfType<JsonObject>().FirstOrDefault(o => (int?)o["user_id"] == _userId);
		}

		#endregion

		#region rewards

		/// <summary>Each enemy of the map leaves a drop box: rank 3 for a boss (rank 1 or role BOSS), 2 for rank 2, else 1 (CmpBattleUnitManager.GetDropRank).</summary>
		private static List<int> DropBoxes(JsonObject _map)
		{
			List<int> boxes = new List<int>();
			foreach (JsonObject wave in ((JsonArray)_map["wave_info"]["waves"]).OfType<JsonObject>())
			{
				foreach (JsonObject enemy in ((JsonArray)wave["enemies"]).OfType<JsonObject>())
				{
					int rank = (int?)enemy["rank"] ?? 0;
					boxes.Add(rank == 1 ? 3 : rank == 2 ? 2 : 1);
				}
			}
			return boxes;
		}

		/// <summary>One of the area's drops (hunt_stage_list drop_list, in turn) for each box, volume 1, with the box's rank.</summary>
		private static JsonArray Drops(ServerState _state, JsonObject _map, List<int> _boxes)
		{
			JsonObject area = Area(_state, (int)_map["area_id"]);
			List<JsonObject> table = area?["drop_list"] is JsonArray list ? list.OfType<JsonObject>().ToList() : new List<JsonObject>();
			JsonArray drops = new JsonArray();
			if (table.Count == 0)
			{
				return drops;
			}
			for (int i = 0; i < _boxes.Count; i++)
			{
				JsonObject item = table[i % table.Count];
				drops.Add(new JsonObject { ["rank"] = _boxes[i], ["type"] = (int)item["type"], ["id"] = (int)item["id"], ["volume"] = 1 });
			}
			return drops;
		}

		/// <summary>Rewards (RewardData.TYPE: 1 unit, 2 material, 3 equipment, 4 gold, 5 food, 6 spirit stone, 7 friend point, 8 facility stuff) into the player's belongings.</summary>
		internal static void Grant(ServerState _state, PlayerState _player, JsonArray _rewards)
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

		/// <summary>Drops (units, materials, equipment) taken back out of the player's belongings, as a lost gamble loses them.</summary>
		private static void TakeBack(PlayerState _player, JsonArray _drops)
		{
			foreach (JsonObject drop in _drops.OfType<JsonObject>())
			{
				int id = (int?)drop["id"] ?? 0;
				int volume = Math.Max(1, (int?)drop["volume"] ?? 0);
				switch ((int?)drop["type"] ?? 0)
				{
					case 1:
						for (int i = 0; i < volume; i++)
						{
							_player.Units.Remove(_player.Units.LastOrDefault(u => u.UnitId == id));
						}
						break;
					case 2:
						OwnMaterial material = _player.Materials.FirstOrDefault(m => m.Id == id);
						if (material != null)
						{
							material.Num = Math.Max(0, material.Num - volume);
						}
						break;
					case 3:
						OwnFitment fitment = _player.Fitments.FirstOrDefault(f => f.Id == id);
						if (fitment != null)
						{
							fitment.Num = Math.Max(0, fitment.Num - volume);
						}
						break;
				}
			}
		}

		/// <summary>Exp into a unit; its level follows unit_exp_list (the unit's exp_group_id), up to its lv_cap.</summary>
		public static void GainExp(ServerState _state, OwnUnit _unit, int _exp)
		{
			JsonObject master = _state.MasterRow("unit_list", _unit.UnitId);
			string group = ((int?)master?["exp_group_id"] ?? 1).ToString();
			JsonArray table = _state.Seed.Masters["unit_exp_list"]?[group] as JsonArray;
			_unit.Exp += _exp;
			if (table == null)
			{
				return;
			}
			int lv = 1;
			for (int i = 0; i < table.Count; i++)
			{
				if ((int)table[i] <= _unit.Exp)
				{
					lv = i + 1;
				}
			}
			_unit.Lv = Math.Min(Math.Max(_unit.Lv, lv), _unit.LvCap);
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
					_player.Stamina = Math.Max(_player.Stamina, _player.StaminaMax);
				}
			}
		}

		/// <summary>Free stones go first.</summary>
		private static void SpendStones(PlayerState _player, int _count)
		{
			int free = Math.Min(_player.SstoneFree, _count);
			_player.SstoneFree -= free;
			_player.SstonePaid -= _count - free;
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
