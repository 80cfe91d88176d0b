// Stands in for the game's server: the territory war (war/status, war/ranking, war/myTitle, war/battle/start|end|withdraw).
// (The food and gold the lack windows buy with spirit stones, buy/food and buy/gold, are GachaHandlers'.)
// The war of the world is seed.json "war" (Seed.War); the player's part in it (rivals matched on the fields, fields taken,
// points, records, the battle being played) is PlayerState.War. Costs and rewards are the client's own formulas
// (WarData.GetAttackCost / GetRewardValue) with the master's game parameters (game_param_list).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class WarHandlers
	{
		/// <summary>WarData.WAR_STATU: 1 a phase is being held, 2 between phases, 3 over, 4 no war.</summary>
		public const int StatusPlayPhase = 1;
		public const int StatusNotPlayPhase = 2;
		public const int StatusFinished = 3;
		public const int StatusNoData = 4;

		/// <summary>WarRankingData.RANK_TYPE and RANK_CATEGORY (category 2 is the simple ranking's: the group's phase ranking too).</summary>
		private const int RankTypePoint = 0;
		private const int RankTypeThrow = 1;
		private const int RankTypeCombo = 2;
		private const int RankCategoryTotal = 0;

		/// <summary>API.PresentData.FromType of a boss's reward (SINRYAKU) and of a points reward (GUERRILLA_TOTAL); presents keep 30 days.</summary>
		private const int PresentFromBoss = 4;
		private const int PresentFromPoints = 11;
		private const int PresentDays = 30;

		/// <summary>GameParameter ids (src/GameDefine.cs).</summary>
		private const int ParamCostGoldBase = 10001;
		private const int ParamCostFoodBase = 10002;
		private const int ParamCostGoldLv1 = 10101;
		private const int ParamCostFoodLv1 = 10106;
		private const int ParamCostGoldRankS = 10201;
		private const int ParamCostFoodRankS = 10206;
		private const int ParamCostGoldTotal = 10301;
		private const int ParamCostFoodTotal = 10302;
		private const int ParamRewardBase = 11001;
		private const int ParamRewardLv1 = 11101;
		private const int ParamRewardRankS = 11201;
		private const int ParamRewardTotal = 11301;
		private const int ParamRewardVictoryGreat = 11401;

		/// <summary>Reward kinds in the order of the game parameters (gold, food, material, exp).</summary>
		private const int Gold = 0;
		private const int Food = 1;
		private const int Material = 2;
		private const int Exp = 3;

		public static void Register(GameServer _server)
		{
			_server.Add("war/status", Status);
			_server.Add("war/ranking", Ranking);
			_server.Add("war/myTitle", MyTitle);
			_server.Add("war/battle/start", BattleStart);
			_server.Add("war/battle/end", BattleEnd);
			_server.Add("war/battle/withdraw", BattleWithdraw);
		}

		#region war/status

		/// <summary>
		/// {status, last_update_time, info_data {…, my_result}, play_data {phase, extension_level, phase_finish_second, rival_list, territory_list},
		/// reward {ranking_reward, phase_reward, point_reward, enemy_reward}, simple_rank} (WarData.CreateWarData).
		/// The player is matched with rivals the first time it asks during a phase.
		/// </summary>
		private static JsonObject Status(Request _req)
		{
			WarWorld world = _req.State.Seed.War;
			int phase;
			int finishSecond;
			int status = StatusOf(world, DateTime.Now, out phase, out finishSecond);
			JsonObject reply = new JsonObject { ["status"] = status, ["last_update_time"] = Now() };
			if (world == null || status == StatusNoData)
			{
				return reply;
			}
			PlayerWar war = Joined(_req.State, status == StatusPlayPhase, phase);
			reply["info_data"] = InfoData(_req.State, world, war);
			reply["play_data"] = PlayData(_req.State, world, war, phase, finishSecond);
			reply["reward"] = new JsonObject
			{
				["ranking_reward"] = world.RankingReward?.DeepClone() ?? new JsonArray(),
				["phase_reward"] = world.PhaseReward?.DeepClone() ?? new JsonArray(),
				["point_reward"] = world.PointReward?.DeepClone() ?? new JsonArray(),
				["enemy_reward"] = new JsonArray(world.Bosses.Select(b => (JsonNode)BossJson(_req.State, world, b)).ToArray()),
			};
			reply["simple_rank"] = new JsonArray(Ranked(_req.State, 2, RankTypePoint).Select(e => (JsonNode)new JsonObject
			{
				["user_id"] = e.UserId,
				["user_name"] = e.Name,
				["rank"] = e.Rank,
				["point"] = e.Value,
			}).ToArray());
			return reply;
		}

		/// <summary>The war's status now, the phase held (or the next) and the seconds left in it.</summary>
		public static int StatusOf(WarWorld _world, DateTime _now, out int _phase, out int _finishSecond)
		{
			_phase = 0;
			_finishSecond = 0;
			if (_world == null)
			{
				return StatusNoData;
			}
			long now = new DateTimeOffset(_now).ToUnixTimeSeconds();
			if (now < _world.StartDate)
			{
				return StatusNoData;
			}
			if (now > _world.EndDate)
			{
				return StatusFinished;
			}
			int hhmm = _now.Hour * 100 + _now.Minute;
			for (int i = 0; i < _world.Phases.Count; i++)
			{
				WarPhase phase = _world.Phases[i];
				if (phase.Start <= hhmm && hhmm <= phase.End)
				{
					_phase = i + 1;
					DateTime end = _now.Date.AddHours(phase.End / 100).AddMinutes(phase.End % 100 + 1);
					_finishSecond = (int)(end - _now).TotalSeconds;
					return StatusPlayPhase;
				}
			}
			int next = _world.Phases.FindIndex(p => p.Start > hhmm);
			_phase = next < 0 ? 1 : next + 1;
			return StatusNotPlayPhase;
		}

		/// <summary>The player's war: matched with the first level's rivals when first asked during a phase; phase points start again each phase.</summary>
		private static PlayerWar Joined(ServerState _state, bool _match, int _phase)
		{
			PlayerState player = _state.Player;
			WarWorld world = _state.Seed.War;
			if ((player.War == null || player.War.WarId != world.Id) && _match)
			{
				player.War = new PlayerWar { WarId = world.Id, ExtensionLevel = 1, Phase = _phase, TitleId = world.TitleId };
				Match(world, player.War);
			}
			PlayerWar war = player.War != null && player.War.WarId == world.Id ? player.War : null;
			if (war != null && _match && war.Phase != _phase)
			{
				war.Phase = _phase;
				war.PhasePoint = 0;
			}
			return war;
		}

		/// <summary>Puts rivals on the level's fields (but the boss's), taking the pool in turn from where the earlier levels stopped.</summary>
		private static void Match(WarWorld _world, PlayerWar _war)
		{
			_war.Matches.Clear();
			_war.BossCleared = false;
			int used = _world.Fields.Count(f => f.Level < _war.ExtensionLevel && f.Boss == 0);
			List<WarField> fields = LevelFields(_world, _war.ExtensionLevel).Where(f => f.Boss == 0).ToList();
			for (int i = 0; i < fields.Count && _world.Rivals.Count > 0; i++)
			{
				_war.Matches.Add(new WarMatch { KeyNum = i + 1, RivalId = _world.Rivals[(used + i) % _world.Rivals.Count].Id });
			}
		}

		private static List<WarField> LevelFields(WarWorld _world, int _level)
		{
			return _world.Fields.Where(f => f.Level == _level).OrderBy(f => f.Id).ToList();
		}

		private static JsonObject InfoData(ServerState _state, WarWorld _world, PlayerWar _war)
		{
			JsonObject info = new JsonObject
			{
				["id"] = _world.Id,
				["name"] = _world.Name,
				["field_image_name"] = _world.FieldImageName,
				["header_image_name"] = _world.HeaderImageName,
				["description"] = _world.Description,
				["start_date"] = _world.StartDate,
				["end_date"] = _world.EndDate,
			};
			for (int i = 0; i < _world.Phases.Count; i++)
			{
				info["phase_schedule" + (i + 1)] = _world.Phases[i].Start;
				info["phase_schedule_end" + (i + 1)] = _world.Phases[i].End;
			}
			Entry me = Ranked(_state, RankCategoryTotal, RankTypePoint).FirstOrDefault(e => e.UserId == _state.Player.UserId);
			Entry mePhase = Ranked(_state, 1, RankTypePoint).FirstOrDefault(e => e.UserId == _state.Player.UserId);
			info["my_result"] = new JsonObject
			{
				["user_id"] = _state.Player.UserId,
				["ranking_group"] = _war == null ? 0 : _world.RankingGroup,
				["group_class"] = _world.GroupClass,
				["total_rank"] = me == null ? 0 : me.Rank,
				["total_point"] = _war == null ? 0 : _war.TotalPoint,
				["title_id"] = _war == null ? _world.TitleId : _war.TitleId,
				["phase_rank"] = mePhase == null ? 0 : mePhase.Rank,
				["current_phase_point"] = _war == null ? 0 : _war.PhasePoint,
			};
			return info;
		}

		private static JsonObject PlayData(ServerState _state, WarWorld _world, PlayerWar _war, int _phase, int _finishSecond)
		{
			int level = _war == null ? 1 : _war.ExtensionLevel;
			JsonArray rivals = new JsonArray();
			if (_war != null)
			{
				List<Entry> phaseRanking = Ranked(_state, 1, RankTypePoint);
				foreach (WarMatch match in _war.Matches)
				{
					WarRival rival = _world.Rivals.First(r => r.Id == match.RivalId);
					Entry entry = phaseRanking.FirstOrDefault(e => e.UserId == rival.Id);
					rivals.Add(new JsonObject
					{
						["key_num"] = match.KeyNum,
						["id"] = rival.Id,
						["user_name"] = rival.UserName,
						["unit_id"] = rival.UnitId,
						["phase_rank"] = entry == null ? 0 : entry.Rank,
						["mercenary_level"] = rival.MercenaryLevel,
						["total_hp"] = rival.TotalHp,
						["total_def"] = rival.TotalDef,
						["status"] = match.Status,
					});
				}
			}
			JsonArray territories = new JsonArray();
			foreach (WarField field in _world.Fields.OrderBy(f => f.Level).ThenBy(f => f.Id))
			{
				territories.Add(new JsonObject
				{
					["id"] = field.Id,
					["level"] = field.Level,
					["data"] = new JsonObject
					{
						["clear_status"] = Cleared(_world, _war, field) ? 1 : 0,
						["boss"] = field.Boss,
						["pos"] = field.Pos,
					},
				});
			}
			return new JsonObject
			{
				["phase"] = _phase,
				["extension_level"] = level,
				["phase_finish_second"] = _finishSecond,
				["rival_list"] = rivals,
				["territory_list"] = territories,
			};
		}

		/// <summary>A field is taken when its level is behind the player, or (on the player's level) its rival or boss is beaten.</summary>
		private static bool Cleared(WarWorld _world, PlayerWar _war, WarField _field)
		{
			if (_war == null || _field.Level > _war.ExtensionLevel)
			{
				return false;
			}
			if (_field.Level < _war.ExtensionLevel)
			{
				return true;
			}
			if (_field.Boss != 0)
			{
				return _war.BossCleared;
			}
			int keyNum = LevelFields(_world, _field.Level).Where(f => f.Boss == 0).ToList().IndexOf(_field) + 1;
			WarMatch match = _war.Matches.FirstOrDefault(m => m.KeyNum == keyNum);
			return match != null && match.Status != 0;
		}

		/// <summary>reward.enemy_reward: the boss of a level with its costs and rewards at the player's class.</summary>
		private static JsonObject BossJson(ServerState _state, WarWorld _world, WarBoss _boss)
		{
			int total = _boss.TotalHp + _boss.TotalDef;
			int level = _boss.ExtensionLevel;
			return new JsonObject
			{
				["extension_level"] = level,
				["name"] = _boss.Name,
				["image"] = _boss.Image,
				["total_hp"] = _boss.TotalHp,
				["total_def"] = _boss.TotalDef,
				["cost_gold"] = Cost(_state, Gold, level, _world.GroupClass, total),
				["cost_food"] = Cost(_state, Food, level, _world.GroupClass, total),
				["gold_volume"] = Reward(_state, Gold, level, _world.GroupClass, total),
				["food_volume"] = Reward(_state, Food, level, _world.GroupClass, total),
				["material_volume"] = Reward(_state, Material, level, _world.GroupClass, total),
				["exp_volume"] = Reward(_state, Exp, level, _world.GroupClass, total),
				["reward"] = _boss.Reward?.DeepClone() ?? new JsonArray(),
			};
		}

		#endregion

		#region war/ranking, war/myTitle

		/// <summary>
		/// {page, rank_type, rank_category, per_page} → {update_time, last_update_time, max_page, current_page, ranking [{rank, user_id, user_name, unit_level, unit_id, value}]}.
		/// Page -1 is the page the player is on (refused with 22005 when the player has no record there).
		/// </summary>
		private static JsonObject Ranking(Request _req)
		{
			if (_req.State.Seed.War == null)
			{
				throw new ServerError(ErrorCode.WarNoPhase, "大戦は開催されていません。");
			}
			int perPage = Math.Max(1, _req.Int("per_page"));
			List<Entry> ranking = Ranked(_req.State, _req.Int("rank_category"), _req.Int("rank_type"));
			int page = _req.Int("page");
			if (page < 0)
			{
				int mine = ranking.FindIndex(e => e.UserId == _req.Player.UserId);
				if (mine < 0)
				{
					throw new ServerError(ErrorCode.WarNotRanked, "ランキングに入っていません。");
				}
				page = mine / perPage;
			}
			long now = Now();
			return new JsonObject
			{
				["update_time"] = now,
				["last_update_time"] = now,
				["max_page"] = (ranking.Count + perPage - 1) / perPage,
				["current_page"] = page,
				["ranking"] = new JsonArray(ranking.Skip(page * perPage).Take(perPage).Select(e => (JsonNode)new JsonObject
				{
					["rank"] = e.Rank,
					["user_id"] = e.UserId,
					["user_name"] = e.Name,
					["unit_level"] = e.UnitLevel.ToString(),
					["unit_id"] = e.UnitId.ToString(),
					["value"] = e.Value.ToString(),
				}).ToArray()),
			};
		}

		/// <summary>{title_id}: the title the player holds in the war (CmpPlayerInfoScene).</summary>
		private static JsonObject MyTitle(Request _req)
		{
			WarWorld world = _req.State.Seed.War;
			PlayerWar war = _req.Player.War;
			int title = war != null ? war.TitleId : (world != null ? world.TitleId : 0);
			return new JsonObject { ["title_id"] = title };
		}

		/// <summary>One line of a ranking.</summary>
		private sealed class Entry
		{
			public int Rank;
			public int UserId;
			public string Name;
			public int UnitId;
			public int UnitLevel;
			public int Value;
		}

		/// <summary>
		/// The ranking of a category and type: the player and the rivals with a record there, highest first.
		/// The phase categories (1, 2) rank the phase's points of the player's group; the total one points, units sent or combos.
		/// </summary>
		private static List<Entry> Ranked(ServerState _state, int _category, int _type)
		{
			WarWorld world = _state.Seed.War;
			PlayerState player = _state.Player;
			List<Entry> list = new List<Entry>();
			if (world == null)
			{
				return list;
			}
			bool phase = _category != RankCategoryTotal;
			foreach (WarRival rival in world.Rivals)
			{
				int value = phase ? rival.PhasePoint : _type == RankTypeThrow ? rival.ThrowCount : _type == RankTypeCombo ? rival.ComboCount : rival.TotalPoint;
				list.Add(new Entry { UserId = rival.Id, Name = rival.UserName, UnitId = rival.UnitId, UnitLevel = rival.UnitLevel, Value = value });
			}
			PlayerWar war = player.War != null && player.War.WarId == world.Id ? player.War : null;
			if (war != null)
			{
				OwnUnit leader = player.Units.FirstOrDefault(u => u.Id == player.FriendlyOwnunitId) ?? player.Units.FirstOrDefault();
				int value = phase ? war.PhasePoint : _type == RankTypeThrow ? war.ThrowCount : _type == RankTypeCombo ? war.ComboCount : war.TotalPoint;
				list.Add(new Entry { UserId = player.UserId, Name = player.Name, UnitId = leader == null ? 0 : leader.UnitId, UnitLevel = leader == null ? 0 : leader.Lv, Value = value });
			}
			list = list.Where(e => e.Value > 0).OrderByDescending(e => e.Value).ThenBy(e => e.UserId).ToList();
			for (int i = 0; i < list.Count; i++)
			{
				list[i].Rank = i > 0 && list[i].Value == list[i - 1].Value ? list[i - 1].Rank : i + 1;
			}
			return list;
		}

		#endregion

		#region war/battle

		/// <summary>
		/// {rival_user_id} (0 the boss) → {cost_food, cost_gold}: the rival must stand on one of the player's fields, not beaten
		/// (the boss only once every rival is); the battle's food and gold are paid.
		/// </summary>
		private static JsonObject BattleStart(Request _req)
		{
			WarWorld world = _req.State.Seed.War;
			PlayerState player = _req.Player;
			int phase;
			int finishSecond;
			if (StatusOf(world, DateTime.Now, out phase, out finishSecond) != StatusPlayPhase)
			{
				throw new ServerError(ErrorCode.WarNoPhase, "このフェーズのプレイ期間は終了しました。");
			}
			PlayerWar war = Joined(_req.State, true, phase);
			int rivalId = _req.Int("rival_user_id");
			int total;
			if (rivalId == 0)
			{
				WarBoss boss = world.Bosses.FirstOrDefault(b => b.ExtensionLevel == war.ExtensionLevel);
				if (boss == null || war.BossCleared || war.Matches.Any(m => m.Status == 0))
				{
					throw new ServerError(ErrorCode.ServiceInvalidParameter, "攻撃できない相手です。");
				}
				total = boss.TotalHp + boss.TotalDef;
			}
			else
			{
				WarMatch match = war.Matches.FirstOrDefault(m => m.RivalId == rivalId);
				if (match == null || match.Status != 0)
				{
					throw new ServerError(ErrorCode.ServiceInvalidParameter, "攻撃できない相手です。");
				}
				WarRival rival = world.Rivals.First(r => r.Id == rivalId);
				total = rival.TotalHp + rival.TotalDef;
			}
			int food = Cost(_req.State, Food, war.ExtensionLevel, world.GroupClass, total);
			int gold = Cost(_req.State, Gold, war.ExtensionLevel, world.GroupClass, total);
			if (player.Food < food)
			{
				throw new ServerError(ErrorCode.WarCostShortage, "食糧が足りません。");
			}
			if (player.Money < gold)
			{
				throw new ServerError(ErrorCode.UnitNotEnoughMoney, "ゴルドが足りません。");
			}
			player.Food -= food;
			player.Money -= gold;
			player.PlayStatus = PlayStatus.NowWar;
			war.BattleRivalId = rivalId;
			return new JsonObject { ["cost_food"] = food, ["cost_gold"] = gold };
		}

		/// <summary>
		/// {result_type, throw_count, combo_count, hash_key, param1-3} → {exp, food, gold, material, reward}: the result, checked against
		/// the hash and params Connector.SaveWar makes, is applied: units sent and combos are counted, a win takes the field, gives
		/// points and the rewards (a boss's reward list once, into the present box), and a level whose fields are all taken
		/// extends the territory to the next level.
		/// </summary>
		private static JsonObject BattleEnd(Request _req)
		{
			WarWorld world = _req.State.Seed.War;
			PlayerState player = _req.Player;
			PlayerWar war = player.War;
			if (player.PlayStatus != PlayStatus.NowWar || war == null || war.BattleRivalId == null)
			{
				throw new ServerError(ErrorCode.NoWarIsPlaying, "バトル中ではありません。");
			}
			int result = _req.Int("result_type");
			int throwCount = _req.Int("throw_count");
			int comboCount = _req.Int("combo_count");
			int rivalId = war.BattleRivalId.Value;
			string hash = AccountHandlers.Sha256(string.Format("{0}&{1}&{2}&{3}&{4}&{5}", result, throwCount, comboCount, player.UserId, player.SessionKey, rivalId));
			if (result < 0 || result >= world.ResultPoints.Count || _req.Str("hash_key") != hash
				|| _req.Int("param1") != (throwCount + 80) * player.UserId + 241515719 + comboCount
				|| _req.Int("param2") != (comboCount + 115) * player.UserId + 18774312 + throwCount)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "不正なリクエストです。");
			}
			player.PlayStatus = PlayStatus.None;
			war.BattleRivalId = null;
			war.ThrowCount += throwCount;
			war.ComboCount += comboCount;

			JsonObject reply = new JsonObject { ["exp"] = 0, ["food"] = 0, ["gold"] = 0, ["material"] = 0, ["reward"] = new JsonArray() };
			if (result == 0)
			{
				return reply;
			}
			int before = war.TotalPoint;
			war.TotalPoint += world.ResultPoints[result];
			war.PhasePoint += world.ResultPoints[result];
			foreach (JsonObject pointReward in (world.PointReward ?? new JsonArray()).OfType<JsonObject>())
			{
				int point = (int?)pointReward["point"] ?? 0;
				if (before < point && point <= war.TotalPoint)
				{
					AddPresents(player, pointReward["reward_list"] as JsonArray, PresentFromPoints);
				}
			}

			int total;
			WarBoss boss = null;
			if (rivalId == 0)
			{
				boss = world.Bosses.First(b => b.ExtensionLevel == war.ExtensionLevel);
				war.BossCleared = true;
				total = boss.TotalHp + boss.TotalDef;
			}
			else
			{
				WarRival rival = world.Rivals.First(r => r.Id == rivalId);
				war.Matches.First(m => m.RivalId == rivalId).Status = 1;
				total = rival.TotalHp + rival.TotalDef;
			}
			int[] gained = new int[4];
			for (int kind = Gold; kind <= Exp; kind++)
			{
				gained[kind] = (int)(Reward(_req.State, kind, war.ExtensionLevel, world.GroupClass, total) * Param(_req.State, ParamRewardVictoryGreat + kind * 3 + (3 - result)));
			}
			player.Money = Math.Min(player.Money + gained[Gold], player.MoneyMax);
			player.Food = Math.Min(player.Food + gained[Food], player.FoodMax);
			player.FacilityStuff += gained[Material];
			AddMercenaryExp(_req.State, gained[Exp]);
			reply["exp"] = gained[Exp];
			reply["food"] = gained[Food];
			reply["gold"] = gained[Gold];
			reply["material"] = gained[Material];

			if (boss != null && !war.BossesBeaten.Contains(boss.ExtensionLevel))
			{
				war.BossesBeaten.Add(boss.ExtensionLevel);
				JsonArray rewards = boss.Reward ?? new JsonArray();
				AddPresents(player, rewards, PresentFromBoss);
				reply["reward"] = rewards.DeepClone();
			}
			if (war.BossCleared && war.Matches.All(m => m.Status != 0) && world.Fields.Any(f => f.Level == war.ExtensionLevel + 1))
			{
				war.ExtensionLevel++;
				Match(world, war);
			}
			return reply;
		}

		/// <summary>The war battle is given up (the title recovers one left unfinished; the war scene leaves one the phase ended under).</summary>
		private static JsonObject BattleWithdraw(Request _req)
		{
			PlayerState player = _req.Player;
			if (player.PlayStatus != PlayStatus.NowWar)
			{
				throw new ServerError(ErrorCode.NoWarIsPlaying, "バトル中ではありません。");
			}
			player.PlayStatus = PlayStatus.None;
			if (player.War != null)
			{
				player.War.BattleRivalId = null;
			}
			return null;
		}

		#endregion

		#region buy/food

		#endregion

		#region rules

		private static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>A game parameter as MasterGameParameter.GetParameter reads it: val1 / val2 (0 without val2), 1 when the master has none.</summary>
		public static float Param(ServerState _state, int _id)
		{
			JsonObject row = _state.MasterRows("game_param_list").FirstOrDefault(r => (int?)r["id"] == _id);
			if (row == null)
			{
				return 1f;
			}
			int val1 = (int?)row["val1"] ?? 0;
			int val2 = (int?)row["val2"] ?? 0;
			return val2 > 0 ? (float)val1 / val2 : 0f;
		}

		/// <summary>WarData.GetAttackCost: base × level coefficient × class coefficient + (hp + def) × total coefficient.</summary>
		public static int Cost(ServerState _state, int _kind, int _level, int _groupClass, int _total)
		{
			bool gold = _kind == Gold;
			int baseValue = (int)Param(_state, gold ? ParamCostGoldBase : ParamCostFoodBase);
			float level = Param(_state, (gold ? ParamCostGoldLv1 : ParamCostFoodLv1) + Math.Min(Math.Max(_level, 1), 5) - 1);
			float rank = Param(_state, (gold ? ParamCostGoldRankS : ParamCostFoodRankS) + ClassIndex(_groupClass));
			float coefficient = Param(_state, gold ? ParamCostGoldTotal : ParamCostFoodTotal);
			return (int)(baseValue * level * rank + _total * coefficient);
		}

		/// <summary>WarData.GetRewardValue, for gold, food, material or exp.</summary>
		public static int Reward(ServerState _state, int _kind, int _level, int _groupClass, int _total)
		{
			int baseValue = (int)Param(_state, ParamRewardBase + _kind);
			float level = Param(_state, ParamRewardLv1 + _kind * 5 + Math.Min(Math.Max(_level, 1), 5) - 1);
			float rank = Param(_state, ParamRewardRankS + _kind * 5 + ClassIndex(_groupClass));
			float coefficient = Param(_state, ParamRewardTotal + _kind);
			return (int)(baseValue * level * rank + _total * coefficient);
		}

		/// <summary>The offset of a class's parameter from the S one: class 1 (D) is the last, 5 (S) the first (WarData's lists run D to S).</summary>
		private static int ClassIndex(int _groupClass)
		{
			return 5 - Math.Min(Math.Max(_groupClass, 1), 5);
		}

		/// <summary>Mercenary exp; the level follows mercenary_exp_list, and a new level brings its stamina, full.</summary>
		private static void AddMercenaryExp(ServerState _state, int _exp)
		{
			PlayerState player = _state.Player;
			player.MercenaryExp += _exp;
			JsonObject reached = _state.MasterRows("mercenary_exp_list")
				.Where(r => ((int?)r["exp"] ?? 0) <= player.MercenaryExp)
				.OrderByDescending(r => (int?)r["level"] ?? 0).FirstOrDefault();
			int level = reached == null ? player.MercenaryLevel : (int?)reached["level"] ?? player.MercenaryLevel;
			if (level > player.MercenaryLevel)
			{
				player.MercenaryLevel = level;
				player.StaminaMax = (int?)reached["stamina"] ?? player.StaminaMax;
				player.Stamina = Math.Max(player.Stamina, player.StaminaMax);
			}
		}

		/// <summary>Rewards ({type, id, volume}) into the present box.</summary>
		private static void AddPresents(PlayerState _player, JsonArray _rewards, int _fromType)
		{
			long now = Now();
			foreach (JsonObject reward in (_rewards ?? new JsonArray()).OfType<JsonObject>())
			{
				_player.Presents.Add(new Present
				{
					PresentId = _player.Presents.Concat(_player.PresentHistory).Select(p => p.PresentId).DefaultIfEmpty().Max() + 1,
					FromType = _fromType,
					Type = (int?)reward["type"] ?? 0,
					Id = (int?)reward["id"] ?? 0,
					Volume = (int?)reward["volume"] ?? 0,
					Message = string.Empty,
					TimeGet = now,
					TimeLimit = now + PresentDays * 24 * 60 * 60,
				});
			}
		}

		#endregion
	}
}
