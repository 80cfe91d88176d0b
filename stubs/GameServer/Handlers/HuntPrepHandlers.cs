// Stands in for the game's server: preparing a hunt. The stages and areas opened (hunt/status/list), area bonuses,
// friends and mercenaries to take along (others/randomlist, others/userdetail), unit and ability decks (party/set,
// ability/deck/list|set), starting a hunt (hunt/play/start), the delegated clear of a completed area (hunt/play/auto),
// the endless dungeon's gate (hunt2/status, hunt2/play/start) and the scenarios read (hunt/scenario/history|content).
// The battle data a start answers, and the maps, enemies and rewards it comes from, are the battle's (HuntHandlers, the
// masters' hunting_map_list); seed.json's "hunt" holds the friend points, area bonuses and scenarios.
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

		/// <summary>The stage the tutorial's hunts start with (CmpHuntingStoryScene.TutorialHuntingStart).</summary>
		private const int TutorialStageId = 100;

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
			if (AreaRow(_stage, _areaId) == null)
			{
				// the area's own stage (area ids are unique; the endless gate may send a stage id of its own)
				_stage = HuntHandlers.StageOfArea(_req.State, _areaId);
			}
			JsonObject area = AreaRow(_stage, _areaId);
			if (area == null || (int?)_stage["open"] != 1
				|| ((int?)_stage["unlock_type"] ?? 0) != 0 && Status(player.HuntStages, _stageId) == 0
				|| ((int?)area["unlock_type"] ?? 0) != 0 && Status(player.HuntAreas, _areaId) == 0)
			{
				throw new ServerError(ErrorCode.HuntAreaNotPlayable, "そのエリアのプレイ期限は終了しました。");
			}
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			long start = (long?)_stage["start_date"] ?? 0;
			long end = (long?)_stage["end_date"] ?? 0;
			if ((start > 0 && now < start) || (end > 0 && now > end))
			{
				throw new ServerError(ErrorCode.HuntAreaNotPlayable, "そのエリアのプレイ期限は終了しました。");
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
				throw new ServerError(ErrorCode.StaminaShortage, "スタミナが不足しています。");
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
			// the tutorial's party (CmpHuntingPartyFormationSceneMain) takes the tutorial on
			TutorialHandlers.Step(player, 20);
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
			// the tutorial's first ability deck (CmpAbilityFormationScene._SaveFormation) takes the tutorial on
			TutorialHandlers.Step(player, 8);
			return null;
		}

		#endregion

		#region start

		/// <summary>
		/// {stage_id, area_id, friend_id, deck_unit, deck_ability}: spends the area's stamina and starts the hunt. The reply
		/// (CmpHuntingScene.StartConnectResult) is the battle's (HuntHandlers.HuntReply: the area's hunting_map_list map, its
		/// enemies and the masters, the deck's units, the ability deck), with the friend standing in the deck's friend cell,
		/// the area's running bonuses, and the area's story when the player has not read it.
		/// </summary>
		private static JsonObject PlayStart(Request _req)
		{
			ServerState state = _req.State;
			PlayerState player = _req.Player;
			int stageId = _req.Int("stage_id");
			int areaId = _req.Int("area_id");
			JsonObject stage;
			if (stageId == TutorialStageId && player.TutorialStatus != TutorialHandlers.End && HuntHandlers.StageOfArea(state, areaId) != null)
			{
				// the tutorial's hunts (CmpHuntingStoryScene.TutorialHuntingStart) name the tutorial's stage and an area of the first stage
				stageId = (int)HuntHandlers.StageOfArea(state, areaId)["id"];
			}
			JsonObject area = PlayableArea(_req, stageId, areaId, out stage);
			JsonObject map = HuntHandlers.HuntingMap(state, areaId);
			if (map == null)
			{
				throw new ServerError(ErrorCode.HuntAreaNotPlayable, "そのエリアは現在プレイできません。");
			}
			int friendId = _req.Int("friend_id");
			if (friendId != 0 && HuntHandlers.Other(state, friendId) == null)
			{
				throw new ServerError(ErrorCode.HuntInvalidFriendUnitId, "選択した傭兵は見つかりません。");
			}
			List<int> bonuses = ActiveBonuses(state, areaId);
			Spend(player, StaminaCost(area, bonuses));

			int deck = _req.Int("deck_unit");
			JsonArray units = HuntHandlers.PartyUnits(player, deck, null, state);
			JsonObject reply = HuntHandlers.HuntReply(state, player, map, units, HuntHandlers.AbilityDeck(player, _req.Int("deck_ability")));
			JsonObject friend = friendId == 0 ? null : HuntHandlers.Friend(state, friendId);
			if (friend != null)
			{
				int friendCell = DeckCellsOf(state, player, deck).FindIndex(c => c.Type == CellFriend);
				if (friendCell >= 0)
				{
					friend["current"]["position"] = friendCell;
				}
				reply["friend"] = friend;
				HuntHandlers.AddMaster(state, (JsonArray)reply["unit_list"], (int)friend["unit_id"]);
			}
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
			hunt["current_status"] = HuntHandlers.StatusHunting;
			player.Hunt = hunt;
			return reply;
		}

		#endregion

		#region delegation

		/// <summary>
		/// {stage_id, area_id, deck_unit}: the delegated ("委任") clear of a completed area. Spends its stamina and grants at once
		/// what the area's clear earns (its hunting_map_list exp, gold and mercenary exp, as hunt/play/areaclear; gold ×1.5
		/// under a gold bonus): the EXP to each unit of the deck, and one of each of the area's drops. Answers drop, gamble,
		/// exp, gold, m_exp, area_bonus (read by CmpHuntingStageSelectScene).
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
			JsonObject map = HuntHandlers.HuntingMap(state, areaId);
			if (map == null)
			{
				throw new ServerError(ErrorCode.HuntAreaNotPlayable, "そのエリアは現在プレイできません。");
			}
			List<int> bonuses = ActiveBonuses(state, areaId);
			Spend(player, StaminaCost(area, bonuses));

			int gold = (int?)map["gold"] ?? 0;
			if (bonuses.Contains(BonusGold))
			{
				gold = gold * 3 / 2;
			}
			int exp = (int?)map["exp"] ?? 0;
			int mercenaryExp = (int?)map["m_exp"] ?? 0;
			player.Money = Math.Min(player.MoneyMax, player.Money + gold);
			foreach (PartyCell cell in DeckCellsOf(state, player, _req.Int("deck_unit")).Where(c => c.Type == CellPlayer || c.Type == CellUnit))
			{
				OwnUnit unit = player.Units.FirstOrDefault(u => u.Id == cell.Id);
				if (unit != null)
				{
					HuntHandlers.GainExp(state, unit, exp);
				}
			}
			HuntHandlers.GainMercenaryExp(state, player, mercenaryExp);

			JsonArray drops = new JsonArray(area["drop_list"].AsArray().OfType<JsonObject>()
				.Select(d => (JsonNode)new JsonObject { ["type"] = (int)d["type"], ["id"] = (int)d["id"], ["volume"] = 1 }).ToArray());
			HuntHandlers.Grant(state, player, drops);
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

		#endregion

		#region endless dungeon

		/// <summary>hunt2/status: play_count, enemy_score, max_floor (CmpEndlessDungeonWindow.SetEndlessData).</summary>
		private static JsonObject EndlessStatus(Request _req)
		{
			EndlessRecord record = _req.Player.Endless;
			return new JsonObject { ["play_count"] = record.PlayCount, ["enemy_score"] = record.EnemyScore, ["max_floor"] = record.MaxFloor };
		}

		/// <summary>
		/// {stage_id, area_id, deck_unit, deck_ability[, start_floor_index]}: enters the endless dungeon (a stage of type 11,
		/// open as the gate offers it) for its stamina; the floors are the battle's (HuntHandlers.EndlessReply).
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
				throw new ServerError(ErrorCode.HuntAreaNotPlayable, "そのエリアのプレイ期限は終了しました。");
			}
			Spend(player, StaminaCost(area, ActiveBonuses(state, areaId)));

			int floor = Math.Max(1, _req.Body["start_floor_index"] == null ? 1 : _req.Int("start_floor_index"));
			JsonObject reply = HuntHandlers.EndlessReply(state, player, areaId, floor, _req.Int("deck_unit"), _req.Int("deck_ability"));
			player.Endless.PlayCount++;
			player.PlayStatus = PlayStatus.EndlessDungeon;
			player.EndlessHunt = (JsonObject)reply.DeepClone();
			player.EndlessHunt["current_status"] = HuntHandlers.StatusHunting;
			player.EndlessHunt["floor_score"] = 0;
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
