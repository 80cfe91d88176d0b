// Stands in for the game's server: preparing a hunt. The stages and areas opened (hunt/status/list), area bonuses,
// friends and mercenaries to take along (others/randomlist, others/userdetail), unit and ability decks (party/set,
// ability/list, ability/deck/list|set; unit/list and party/list are UnitHandlers'), starting a hunt (hunt/play/start: the stage's map, waves and
// enemies from seed.json's "hunt"), the delegated clear of a completed area (hunt/play/auto), the endless dungeon's
// gate (hunt2/status, hunt2/play/start) and the scenarios read (hunt/scenario/history|content).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HuntPrepHandlers
	{
		/// <summary>HuntingStage.STATUS: opened, played, cleared, completed.</summary>
		public const int StatusOpen = 1;
		public const int StatusPlay = 2;
		public const int StatusClear = 3;
		public const int StatusComplete = 4;

		/// <summary>MasterHuntingStageData.StageType: 3..9 are the weekday stages (Monday..Sunday), 11 the endless dungeon.</summary>
		private const int StageTypeMonday = 3;
		private const int StageTypeSunday = 9;
		private const int StageTypeEndless = 11;

		/// <summary>HuntingStage.BONUS_TYPE: gold ×1.5, stamina ×1/2.</summary>
		private const int BonusGold = 2;
		private const int BonusStamina = 3;

		/// <summary>A deck's nine cells; party cell types: 0 empty, 1 player, 2 unit, 3 friend.</summary>
		private const int DeckCells = 9;
		private const int CellPlayer = 1;
		private const int CellUnit = 2;
		private const int CellFriend = 3;

		/// <summary>The slots of an ability deck (CmpAbilityMyFormation makes ten).</summary>
		private const int AbilitySlots = 10;

		public static void Register(GameServer _server)
		{
			_server.Add("hunt/status/list", StatusList);
			_server.Add("hunt/areabonus/list", AreaBonusList);
			_server.Add("others/randomlist", RandomList);
			_server.Add("others/userdetail", UserDetail);
			_server.Add("party/set", PartySet);
			_server.Add("ability/deck/list", AbilityDeckList);
			_server.Add("ability/deck/set", AbilityDeckSet);
			_server.Add("hunt/play/start", PlayStart);
			_server.Add("hunt/play/auto", PlayAuto);
			_server.Add("hunt2/status", EndlessStatus);
			_server.Add("hunt2/play/start", EndlessStart);
			_server.Add("hunt/scenario/history", ScenarioHistory);
			_server.Add("hunt/scenario/content", ScenarioContent);
		}

		#region stages and areas

		/// <summary>HuntStageData.Parse: stage_status_list and area_status_list, {id, status} each.</summary>
		private static JsonObject StatusList(Request _req)
		{
			PlayerState player = _req.Player;
			return new JsonObject
			{
				["stage_status_list"] = new JsonArray(player.HuntStages.Select(s => (JsonNode)new JsonObject { ["id"] = s.Id, ["status"] = s.Status }).ToArray()),
				["area_status_list"] = new JsonArray(player.HuntAreas.Select(a => (JsonNode)new JsonObject { ["id"] = a.Id, ["status"] = a.Status }).ToArray()),
			};
		}

		/// <summary>Response.ReadHuntAreaBonus: area_bonus_list of {area_id, bonus_type, start_time, end_time} (seconds of the day).</summary>
		private static JsonObject AreaBonusList(Request _req)
		{
			return new JsonObject { ["area_bonus_list"] = Hunt(_req.State)["area_bonus_list"].DeepClone() };
		}

		private static JsonObject Hunt(ServerState _state)
		{
			return _state.Seed.Hunt;
		}

		private static JsonObject StageRow(ServerState _state, int _stageId)
		{
			return _state.MasterRow("hunt_stage_list", _stageId);
		}

		/// <summary>The area with this id inside the stage's "areas", or null.</summary>
		private static JsonObject AreaRow(JsonObject _stage, int _areaId)
		{
			JsonArray areas = _stage == null ? null : _stage["areas"] as JsonArray;
			return areas == null ? null : areas.OfType<JsonObject>().FirstOrDefault(a => (int?)a["id"] == _areaId);
		}

		/// <summary>What seed.json's hunt.areas holds for the area: gold, exp, mercenary_exp and its map.</summary>
		private static JsonObject AreaPlay(ServerState _state, int _areaId)
		{
			JsonObject areas = Hunt(_state)["areas"] as JsonObject;
			JsonObject area = areas == null ? null : areas[_areaId.ToString()] as JsonObject;
			if (area == null)
			{
				throw new ServerError(ErrorCode.HuntStageOutOfDatetime, "そのエリアは現在プレイできません。");
			}
			return area;
		}

		private static int Status(List<HuntStatus> _list, int _id)
		{
			HuntStatus status = _list.FirstOrDefault(s => s.Id == _id);
			return status == null ? 0 : status.Status;
		}

		/// <summary>Raises a stage's or area's status to at least _status (adding it when first opened).</summary>
		public static void RaiseStatus(List<HuntStatus> _list, int _id, int _status)
		{
			HuntStatus status = _list.FirstOrDefault(s => s.Id == _id);
			if (status == null)
			{
				_list.Add(new HuntStatus { Id = _id, Status = _status });
			}
			else if (status.Status < _status)
			{
				status.Status = _status;
			}
		}

		/// <summary>
		/// The stage's area as the stage select offers it (HuntStageData.CheckOpenStage and the unlock rules): open, inside its
		/// dates and weekday, and opened for the player unless it needs no unlocking. Refused otherwise.
		/// </summary>
		private static JsonObject PlayableArea(Request _req, int _stageId, int _areaId, out JsonObject _stage)
		{
			PlayerState player = _req.Player;
			_stage = StageRow(_req.State, _stageId);
			JsonObject area = AreaRow(_stage, _areaId);
			if (area == null || (int?)_stage["open"] != 1
				|| ((int?)_stage["unlock_type"] ?? 0) != 0 && Status(player.HuntStages, _stageId) == 0
				|| ((int?)area["unlock_type"] ?? 0) != 0 && Status(player.HuntAreas, _areaId) == 0)
			{
				throw new ServerError(ErrorCode.HuntStageOutOfDatetime, "そのエリアのプレイ期限は終了しました。");
			}
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			long start = (long?)_stage["start_date"] ?? 0;
			long end = (long?)_stage["end_date"] ?? 0;
			if ((start > 0 && now < start) || (end > 0 && now > end))
			{
				throw new ServerError(ErrorCode.HuntStageOutOfDatetime, "そのエリアのプレイ期限は終了しました。");
			}
			int type = (int?)_stage["stage_type"] ?? 0;
			if (type >= StageTypeMonday && type <= StageTypeSunday && ((int)DateTime.Now.DayOfWeek + 6) % 7 != type - StageTypeMonday)
			{
				throw new ServerError(ErrorCode.HuntStageOutOfDayOfWeek, "そのエリアは本日プレイできません。");
			}
			return area;
		}

		/// <summary>The bonus types of the area's bonuses running now (the client compares the seconds of the local day too).</summary>
		private static List<int> ActiveBonuses(ServerState _state, int _areaId)
		{
			DateTime now = DateTime.Now;
			int seconds = now.Hour * 3600 + now.Minute * 60 + now.Second;
			return Hunt(_state)["area_bonus_list"].AsArray().OfType<JsonObject>()
				.Where(b => (int)b["area_id"] == _areaId && (int)b["start_time"] <= seconds && seconds <= (int)b["end_time"])
				.Select(b => (int)b["bonus_type"]).ToList();
		}

		/// <summary>The stamina an area costs: halved (rounded up, as the stage select shows it) under a stamina bonus.</summary>
		private static int StaminaCost(JsonObject _area, List<int> _bonuses)
		{
			int cost = (int)_area["stamina"];
			return _bonuses.Contains(BonusStamina) ? (cost + 1) / 2 : cost;
		}

		private static void Spend(PlayerState _player, int _cost)
		{
			if (_player.Stamina < _cost)
			{
				throw new ServerError(ErrorCode.HuntNotEnoughStamina, "スタミナが不足しています。");
			}
			_player.Stamina -= _cost;
		}

		#endregion

		#region friends and mercenaries

		/// <summary>The friend points that taking this user along earns.</summary>
		private static int FriendPoint(ServerState _state, bool _friend)
		{
			return (int)Hunt(_state)[_friend ? "friend_point_friend" : "friend_point_other"];
		}

		private static JsonObject Other(ServerState _state, int _userId)
		{
			return _state.Seed.Others.OfType<JsonObject>().FirstOrDefault(o => (int)o["user_id"] == _userId);
		}

		/// <summary>An entry of friend_list / user_list, as FriendData(json, true) reads it.</summary>
		private static JsonObject Mercenary(ServerState _state, JsonObject _other, bool _friend)
		{
			JsonObject leader = (JsonObject)_other["leader"];
			return new JsonObject
			{
				["id"] = (int)_other["user_id"],
				["user_name"] = (string)_other["name"],
				["mercenary_level"] = (int)_other["mercenary_level"],
				["guild_id"] = (int)_other["guild_id"],
				["guildName"] = (string)_other["guild_name"],
				["unit_id"] = (int)leader["unit_id"],
				["unit_level"] = (int)leader["lv"],
				["fitment_id"] = (int)leader["fitment_id"],
				["position"] = 0,
				["last_access"] = (long)_other["last_access"],
				["search_key"] = (string)_other["search_key"],
				["friend_point"] = FriendPoint(_state, _friend),
				["hp"] = -1,
			};
		}

		/// <summary>MercenaryData.Parse: the player's friends (friend_list) and other players (user_list) to take along.</summary>
		private static JsonObject RandomList(Request _req)
		{
			PlayerState player = _req.Player;
			JsonArray friends = new JsonArray();
			JsonArray users = new JsonArray();
			foreach (JsonObject other in _req.State.Seed.Others.OfType<JsonObject>())
			{
				bool friend = player.Friends.Contains((int)other["user_id"]);
				(friend ? friends : users).Add(Mercenary(_req.State, other, friend));
			}
			return new JsonObject { ["friend_list"] = friends, ["user_list"] = users };
		}

		/// <summary>{user_id} → user_detail, as FriendData(json, FriendData) reads it.</summary>
		private static JsonObject UserDetail(Request _req)
		{
			JsonObject other = Other(_req.State, _req.Int("user_id"));
			if (other == null)
			{
				throw new ServerError(ErrorCode.OthersUserNotFound, "ユーザーが見つかりません。");
			}
			JsonObject leader = (JsonObject)other["leader"];
			return new JsonObject
			{
				["user_detail"] = new JsonObject
				{
					["id"] = (int)other["user_id"],
					["user_name"] = (string)other["name"],
					["mercenary_level"] = (int)other["mercenary_level"],
					["guild_id"] = (int)other["guild_id"],
					["guild_name"] = (string)other["guild_name"],
					["unit_id"] = (int)leader["unit_id"],
					["unit_level"] = (int)leader["lv"],
					["unit_level_cap"] = (int)leader["lv_cap"],
					["color"] = (int)leader["color"],
					["fitment_id"] = (int)leader["fitment_id"],
					["last_access"] = (long)other["last_access"],
					["search_key"] = (string)other["search_key"],
					["friendFlag"] = _req.Player.Friends.Contains((int)other["user_id"]),
				},
			};
		}

		#endregion

		#region units and decks

		/// <summary>
		/// {deck_id, cells[9]}: saves a deck. Its units must be the player's own, once each, with the player's leader
		/// (the unit whose master has chara_id 0) in the one player cell and at most one friend cell.
		/// </summary>
		private static JsonObject PartySet(Request _req)
		{
			PlayerState player = _req.Player;
			int deckId = _req.Int("deck_id");
			JsonArray cells = _req.Body["cells"] as JsonArray;
			if (deckId < 0 || deckId > 4 || cells == null || cells.Count != DeckCells)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "パーティの設定が正しくありません。");
			}
			List<PartyCell> saved = new List<PartyCell>();
			foreach (JsonObject cell in cells.OfType<JsonObject>())
			{
				saved.Add(new PartyCell { Type = (int)cell["type"], Id = (int)cell["id"] });
			}
			List<PartyCell> units = saved.Where(c => c.Type == CellPlayer || c.Type == CellUnit).ToList();
			bool valid = saved.Count == DeckCells
				&& saved.All(c => c.Type >= 0 && c.Type <= CellFriend)
				&& saved.Count(c => c.Type == CellFriend) <= 1
				&& units.Select(c => c.Id).Distinct().Count() == units.Count
				&& units.All(c => player.Units.Any(u => u.Id == c.Id && IsLeader(_req.State, u) == (c.Type == CellPlayer)))
				&& saved.Count(c => c.Type == CellPlayer) == 1;
			if (!valid)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "パーティの設定が正しくありません。");
			}
			player.Parties.RemoveAll(p => p.DeckId == deckId);
			player.Parties.Add(new Party { DeckId = deckId, Cells = saved });
			return null;
		}

		/// <summary>MasterUnitData.IsPlayer: the player's own character has chara_id 0.</summary>
		private static bool IsLeader(ServerState _state, OwnUnit _unit)
		{
			JsonObject master = _state.MasterRow("unit_list", _unit.UnitId);
			return master != null && (int)master["chara_id"] == 0;
		}

		/// <summary>The deck at this index, or the one a new deck starts as (CmpHomeScene.GetFirstDeck: the leader in the middle cell).</summary>
		private static List<PartyCell> DeckCellsOf(ServerState _state, PlayerState _player, int _deckIndex)
		{
			Party party = _player.Parties.FirstOrDefault(p => p.DeckId == _deckIndex);
			if (party != null)
			{
				return party.Cells;
			}
			List<PartyCell> cells = Enumerable.Range(0, DeckCells).Select(i => new PartyCell()).ToList();
			OwnUnit leader = _player.Units.FirstOrDefault(u => IsLeader(_state, u));
			if (leader != null)
			{
				cells[4] = new PartyCell { Type = CellPlayer, Id = leader.Id };
			}
			return cells;
		}

		/// <summary>Response.ReadDeck(): deck of {no, abilities}; no is the client's deck index (0..4).</summary>
		private static JsonObject AbilityDeckList(Request _req)
		{
			JsonArray decks = new JsonArray();
			foreach (AbilityDeck deck in _req.Player.AbilityDecks.OrderBy(d => d.DeckId))
			{
				decks.Add(new JsonObject { ["no"] = deck.DeckId, ["abilities"] = new JsonArray(deck.Abilities.Select(a => (JsonNode)a).ToArray()) });
			}
			return new JsonObject { ["deck"] = decks };
		}

		/// <summary>{deck_id, abilities}: saves an ability deck of the player's own, unlost abilities (0 is an empty slot), at most ten.</summary>
		private static JsonObject AbilityDeckSet(Request _req)
		{
			PlayerState player = _req.Player;
			int deckId = _req.Int("deck_id");
			JsonArray ids = _req.Body["abilities"] as JsonArray;
			List<int> abilities = ids == null ? null : ids.Select(n => (int)n).ToList();
			if (deckId < 0 || deckId > 4 || abilities == null || abilities.Count > AbilitySlots
				|| abilities.Any(id => id != 0 && !player.Abilities.Any(a => a.Id == id && a.Lost == 0)))
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "アビリティの設定が正しくありません。");
			}
			player.AbilityDecks.RemoveAll(d => d.DeckId == deckId);
			player.AbilityDecks.Add(new AbilityDeck { DeckId = deckId, Abilities = abilities });
			return null;
		}

		#endregion

		#region start

		/// <summary>
		/// {stage_id, area_id, friend_id, deck_unit, deck_ability}: spends the area's stamina and starts the hunt. The reply
		/// (CmpHuntingScene.StartConnectResult) carries the stage (hunting_map: ParserHuntingStage's shape), the enemies and
		/// the masters the battle needs, the deck's units, the friend, the ability deck, and the area's story when unread.
		/// </summary>
		private static JsonObject PlayStart(Request _req)
		{
			ServerState state = _req.State;
			PlayerState player = _req.Player;
			int stageId = _req.Int("stage_id");
			int areaId = _req.Int("area_id");
			JsonObject stage;
			JsonObject area = PlayableArea(_req, stageId, areaId, out stage);
			JsonObject play = AreaPlay(state, areaId);
			List<int> bonuses = ActiveBonuses(state, areaId);

			int friendId = _req.Int("friend_id");
			JsonObject friend = friendId == 0 ? null : Other(state, friendId);
			if (friendId != 0 && friend == null)
			{
				throw new ServerError(ErrorCode.HuntInvalidFriendUnitId, "選択した傭兵は見つかりません。");
			}
			Spend(player, StaminaCost(area, bonuses));

			List<PartyCell> cells = DeckCellsOf(state, player, _req.Int("deck_unit"));
			JsonObject reply = BattleData(state, player, cells, _req.Int("deck_ability"), friend);
			reply["hunting_map"] = HuntingMap(stageId, areaId, (JsonObject)play["map"]);
			reply["hunt_enemy_list"] = EnemyMasters(state, (JsonObject)play["map"]);
			reply["wave_index"] = 0;
			reply["area_bonus"] = new JsonArray(bonuses.Select(b => (JsonNode)b).ToArray());

			JsonObject scenario = UnreadScenario(state, player, areaId);
			if (scenario != null)
			{
				reply["scenario"] = scenario;
				player.ScenarioHistory.Add((int)scenario["id"]);
			}
			RaiseStatus(player.HuntStages, stageId, StatusPlay);
			RaiseStatus(player.HuntAreas, areaId, StatusPlay);
			player.PlayStatus = PlayStatus.NowHunting;
			JsonObject hunt = (JsonObject)reply.DeepClone();
			hunt.Remove("scenario");
			hunt["current_status"] = (int)HuntCurrentStatusHunting;
			player.Hunt = hunt;
			return reply;
		}

		/// <summary>HuntCurrentStatus.Hunting.</summary>
		private const int HuntCurrentStatusHunting = 1;

		/// <summary>ParserHuntingStage's "hunting_map": the area's map with each enemy's temp_id (counted in the stage) and its HP (-1: the master's).</summary>
		internal static JsonObject HuntingMap(int _stageId, int _areaId, JsonObject _map)
		{
			JsonObject mainInfo = new JsonObject();
			foreach (string key in new[] { "background", "bgm_normal", "bgm_boss", "time", "squares" })
			{
				if (_map[key] != null)
				{
					mainInfo[key] = _map[key].DeepClone();
				}
			}
			JsonArray waves = (JsonArray)_map["waves"].DeepClone();
			int tempId = 0;
			foreach (JsonObject wave in waves.OfType<JsonObject>())
			{
				foreach (JsonObject enemy in ((JsonArray)wave["enemies"]).OfType<JsonObject>())
				{
					enemy["temp_id"] = ++tempId;
					if (enemy["hp"] == null)
					{
						enemy["hp"] = -1;
					}
				}
			}
			return new JsonObject
			{
				["stage_id"] = _stageId,
				["area_id"] = _areaId,
				["main_info"] = mainInfo,
				["wave_info"] = new JsonObject { ["waves"] = waves },
			};
		}

		/// <summary>The masters (MasterEnemyData) of the enemies the map places.</summary>
		private static JsonArray EnemyMasters(ServerState _state, JsonObject _map)
		{
			HashSet<int> ids = new HashSet<int>(_map["waves"].AsArray().OfType<JsonObject>()
				.SelectMany(w => w["enemies"].AsArray().OfType<JsonObject>()).Select(e => (int)e["id"]));
			return new JsonArray(Hunt(_state)["enemies"].AsArray().OfType<JsonObject>()
				.Where(e => ids.Contains((int)e["id"])).Select(e => e.DeepClone()).ToArray());
		}

		/// <summary>
		/// What a start reply (hunt/play/start, hunt2/play/start) carries besides the stage: the deck's units (with their
		/// cell as starting position and full HP) and their masters and actions, their equipment, the enemies' actions,
		/// the friend, and the ability deck with its masters.
		/// </summary>
		private static JsonObject BattleData(ServerState _state, PlayerState _player, List<PartyCell> _cells, int _abilityDeck, JsonObject _friend)
		{
			JsonArray units = new JsonArray();
			List<int> unitIds = new List<int>();
			List<int> fitmentIds = new List<int>();
			int friendCell = -1;
			for (int i = 0; i < _cells.Count; i++)
			{
				if (_cells[i].Type == CellFriend)
				{
					friendCell = i;
					continue;
				}
				OwnUnit unit = _cells[i].Type == 0 ? null : _player.Units.FirstOrDefault(u => u.Id == _cells[i].Id);
				if (unit == null)
				{
					continue;
				}
				JsonObject json = UnitHandlers.UnitJson(unit);
				json["current"] = new JsonObject { ["hp"] = -1, ["mp"] = 0, ["position"] = i };
				units.Add(json);
				unitIds.Add(unit.UnitId);
				fitmentIds.Add(unit.FitmentId);
			}

			JsonObject reply = new JsonObject();
			if (_friend != null)
			{
				JsonObject leader = (JsonObject)_friend["leader"];
				unitIds.Add((int)leader["unit_id"]);
				fitmentIds.Add((int)leader["fitment_id"]);
				reply["friend"] = new JsonObject
				{
					["user_id"] = (int)_friend["user_id"],
					["user_name"] = (string)_friend["name"],
					["unit_id"] = (int)leader["unit_id"],
					["lv"] = (int)leader["lv"],
					["fitment_id"] = (int)leader["fitment_id"],
					["friend_flag"] = _player.Friends.Contains((int)_friend["user_id"]) ? 1 : 0,
					["current"] = new JsonObject { ["hp"] = -1, ["position"] = friendCell },
				};
			}
			List<JsonObject> unitMasters = unitIds.Distinct().Select(id => _state.MasterRow("unit_list", id)).Where(r => r != null).ToList();
			HashSet<int> actionIds = new HashSet<int>(unitMasters.SelectMany(m => new[] { (int)m["forward_action_id"], (int)m["middle_action_id"], (int)m["rear_action_id"] }));

			AbilityDeck deck = _player.AbilityDecks.FirstOrDefault(d => d.DeckId == _abilityDeck);
			List<int> abilities = deck == null ? new List<int>() : deck.Abilities;

			reply["units"] = units;
			reply["unit_list"] = new JsonArray(unitMasters.Select(m => m.DeepClone()).ToArray());
			reply["party_ability_list"] = new JsonArray(_state.MasterRows("party_ability_list").Where(r => actionIds.Contains((int)r["id"])).Select(r => r.DeepClone()).ToArray());
			reply["equip_list"] = new JsonArray(_state.MasterRows("equip_list").Where(r => fitmentIds.Contains((int)r["id"])).Select(r => r.DeepClone()).ToArray());
			reply["enemy_ability_list"] = Hunt(_state)["enemy_ability_list"].DeepClone();
			reply["abilities"] = new JsonArray(abilities.Select(a => (JsonNode)a).ToArray());
			reply["ability_list"] = new JsonArray(_state.MasterRows("ability_list").Where(r => abilities.Contains((int)r["id"])).Select(r => r.DeepClone()).ToArray());
			return reply;
		}

		#endregion

		#region delegation

		/// <summary>
		/// {stage_id, area_id, deck_unit}: the delegated ("委任") clear of a completed area. Spends its stamina and grants at once
		/// what a clear earns: gold (×1.5 under a gold bonus), EXP to each unit of the deck, mercenary EXP, and one of each of
		/// the area's drops. Answers drop, gamble, exp, gold, m_exp, area_bonus (read by CmpHuntingStageSelectScene).
		/// </summary>
		private static JsonObject PlayAuto(Request _req)
		{
			ServerState state = _req.State;
			PlayerState player = _req.Player;
			int stageId = _req.Int("stage_id");
			int areaId = _req.Int("area_id");
			JsonObject stage;
			JsonObject area = PlayableArea(_req, stageId, areaId, out stage);
			if (Status(player.HuntAreas, areaId) != StatusComplete)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "完全制覇していないエリアのため委任を実行できません。");
			}
			JsonObject play = AreaPlay(state, areaId);
			List<int> bonuses = ActiveBonuses(state, areaId);
			Spend(player, StaminaCost(area, bonuses));

			int gold = (int)play["gold"];
			if (bonuses.Contains(BonusGold))
			{
				gold = gold * 3 / 2;
			}
			int exp = (int)play["exp"];
			int mercenaryExp = (int)play["mercenary_exp"];
			player.Money = Math.Min(player.MoneyMax, player.Money + gold);
			foreach (PartyCell cell in DeckCellsOf(state, player, _req.Int("deck_unit")).Where(c => c.Type == CellPlayer || c.Type == CellUnit))
			{
				OwnUnit unit = player.Units.FirstOrDefault(u => u.Id == cell.Id);
				if (unit != null)
				{
					GainExp(state, unit, exp);
				}
			}
			player.MercenaryExp += mercenaryExp;
			foreach (JsonObject level in state.MasterRows("mercenary_exp_list"))
			{
				if ((int)level["exp"] <= player.MercenaryExp && (int)level["level"] > player.MercenaryLevel)
				{
					player.MercenaryLevel = (int)level["level"];
					player.StaminaMax = (int)level["stamina"];
				}
			}

			JsonArray drops = new JsonArray();
			foreach (JsonObject drop in area["drop_list"].AsArray().OfType<JsonObject>())
			{
				Grant(player, (int)drop["type"], (int)drop["id"], 1);
				drops.Add(new JsonObject { ["type"] = (int)drop["type"], ["id"] = (int)drop["id"], ["volume"] = 1 });
			}
			return new JsonObject
			{
				["drop"] = drops,
				["gamble"] = false,
				["exp"] = exp,
				["gold"] = gold,
				["m_exp"] = mercenaryExp,
				["area_bonus"] = new JsonArray(bonuses.Select(b => (JsonNode)b).ToArray()),
				["user_status"] = UserHandlers.UserStatus(player),
			};
		}

		/// <summary>A unit's EXP and level: the level is the number of unit_exp_list steps its EXP reaches, up to its cap.</summary>
		private static void GainExp(ServerState _state, OwnUnit _unit, int _exp)
		{
			_unit.Exp += _exp;
			JsonObject master = _state.MasterRow("unit_list", _unit.UnitId);
			JsonArray steps = master == null ? null : _state.Seed.Masters["unit_exp_list"]?[((int)master["exp_group_id"]).ToString()] as JsonArray;
			if (steps != null)
			{
				int level = steps.Count(s => (int)s <= _unit.Exp);
				_unit.Lv = Math.Max(_unit.Lv, Math.Min(_unit.LvCap, level));
			}
		}

		/// <summary>A reward into the player's belongings (RewardData.TYPE: 2 material, 3 equipment, 4 gold, 5 food).</summary>
		private static void Grant(PlayerState _player, int _type, int _id, int _volume)
		{
			switch (_type)
			{
				case 2:
					OwnMaterial material = _player.Materials.FirstOrDefault(m => m.Id == _id);
					if (material == null)
					{
						_player.Materials.Add(material = new OwnMaterial { Id = _id });
					}
					material.Num += _volume;
					break;
				case 3:
					OwnFitment fitment = _player.Fitments.FirstOrDefault(f => f.Id == _id);
					if (fitment == null)
					{
						_player.Fitments.Add(fitment = new OwnFitment { Id = _id });
					}
					fitment.Num += _volume;
					break;
				case 4:
					_player.Money = Math.Min(_player.MoneyMax, _player.Money + _volume);
					break;
				case 5:
					_player.Food = Math.Min(_player.FoodMax, _player.Food + _volume);
					break;
			}
		}

		#endregion

		#region endless dungeon

		/// <summary>hunt2/status: play_count, enemy_score, max_floor (CmpEndlessDungeonWindow.SetEndlessData).</summary>
		private static JsonObject EndlessStatus(Request _req)
		{
			EndlessRecord record = _req.Player.Endless;
			return new JsonObject { ["play_count"] = record.PlayCount, ["enemy_score"] = record.EnemyScore, ["max_floor"] = record.MaxFloor };
		}

		/// <summary>Floors in one stage_data (EndlessDungeonStage: a wave is a floor, five floors from firstFloorIndex + 1).</summary>
		private const int EndlessFloors = 5;

		/// <summary>
		/// {stage_id, area_id, deck_unit, deck_ability[, start_floor_index]}: enters the endless dungeon (a stage of type 11).
		/// Its floors are the area's map waves repeated: stage_data has the five floors from next_floor_index on.
		/// </summary>
		private static JsonObject EndlessStart(Request _req)
		{
			ServerState state = _req.State;
			PlayerState player = _req.Player;
			int stageId = _req.Int("stage_id");
			int areaId = _req.Int("area_id");
			JsonObject stage;
			JsonObject area = PlayableArea(_req, stageId, areaId, out stage);
			if ((int)stage["stage_type"] != StageTypeEndless)
			{
				throw new ServerError(ErrorCode.HuntStageOutOfDatetime, "そのエリアのプレイ期限は終了しました。");
			}
			JsonObject play = AreaPlay(state, areaId);
			Spend(player, StaminaCost(area, ActiveBonuses(state, areaId)));

			int floor = Math.Max(1, _req.Int("start_floor_index"));
			int first = (floor - 1) / EndlessFloors * EndlessFloors;
			JsonArray source = play["map"]["waves"].AsArray();
			JsonObject map = (JsonObject)play["map"].DeepClone();
			map["waves"] = new JsonArray(Enumerable.Range(0, EndlessFloors).Select(i => source[(first + i) % source.Count].DeepClone()).ToArray());

			int deckUnit = _req.Int("deck_unit");
			JsonObject reply = BattleData(state, player, DeckCellsOf(state, player, deckUnit), _req.Int("deck_ability"), null);
			JsonArray units = (JsonArray)reply["units"];
			reply.Remove("units");
			reply["units"] = new JsonObject { [deckUnit.ToString()] = units };
			reply["stage_data"] = HuntingMap(stageId, areaId, map);
			reply["hunt_enemy_list"] = HuntHandlers.EndlessEnemyMasters(state, (JsonObject)reply["stage_data"], floor);
			reply["next_floor_index"] = floor;
			reply["deck_unit"] = deckUnit;
			reply["endless_dungeon_code"] = Guid.NewGuid().ToString("N");

			player.Endless.PlayCount++;
			player.PlayStatus = PlayStatus.EndlessDungeon;
			JsonObject hunt = (JsonObject)reply.DeepClone();
			hunt["current_status"] = HuntCurrentStatusHunting;
			player.EndlessHunt = hunt;
			return reply;
		}

		#endregion

		#region scenarios

		private static IEnumerable<JsonObject> Scenarios(ServerState _state)
		{
			return Hunt(_state)["scenarios"].AsArray().OfType<JsonObject>();
		}

		/// <summary>StoryData's shape: id, name, content_list of {sub_id, content (a page's JSON members)}.</summary>
		private static JsonObject ScenarioJson(JsonObject _scenario)
		{
			return new JsonObject
			{
				["id"] = (int)_scenario["id"],
				["name"] = (string)_scenario["name"],
				["content_list"] = _scenario["content_list"].DeepClone(),
			};
		}

		/// <summary>The area's story when the player has not read it yet.</summary>
		private static JsonObject UnreadScenario(ServerState _state, PlayerState _player, int _areaId)
		{
			JsonObject scenario = Scenarios(_state).FirstOrDefault(s => (int)s["area_id"] == _areaId && !_player.ScenarioHistory.Contains((int)s["id"]));
			return scenario == null ? null : ScenarioJson(scenario);
		}

		/// <summary>history_list of the scenarios read: {id, group_id, name, image (the image of the area's stage)}.</summary>
		private static JsonObject ScenarioHistory(Request _req)
		{
			JsonArray list = new JsonArray();
			foreach (int id in _req.Player.ScenarioHistory)
			{
				JsonObject scenario = Scenarios(_req.State).FirstOrDefault(s => (int)s["id"] == id);
				if (scenario == null)
				{
					continue;
				}
				JsonObject stage = _req.State.MasterRows("hunt_stage_list").FirstOrDefault(s => AreaRow(s, (int)scenario["area_id"]) != null);
				list.Add(new JsonObject
				{
					["id"] = id,
					["group_id"] = (int)scenario["group_id"],
					["name"] = (string)scenario["name"],
					["image"] = stage == null ? string.Empty : (string)stage["image"],
				});
			}
			return new JsonObject { ["history_list"] = list };
		}

		/// <summary>{scenario_id} → scenario, for one the player has read.</summary>
		private static JsonObject ScenarioContent(Request _req)
		{
			int id = _req.Int("scenario_id");
			JsonObject scenario = Scenarios(_req.State).FirstOrDefault(s => (int)s["id"] == id);
			if (scenario == null || !_req.Player.ScenarioHistory.Contains(id))
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "シナリオが見つかりません。");
			}
			return new JsonObject { ["scenario"] = ScenarioJson(scenario) };
		}

		#endregion
	}
}
