// Stands in for the game's server: what the home screen and the screens it opens call (the present box and its history,
// missions, stamina bought with stones, the login bonus), each answered from and applied to the player's state.
// unit/list, party/list, material/list, equip/list, buy/gold, war/myTitle and ability/mpower/list, which other areas call too,
// are answered by UnitHandlers, SmithyHandlers, GachaHandlers, WarHandlers and AbilityHandlers; friend/notification/list by SocialHandlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HomeHandlers
	{
		/// <summary>Presents a present/list or present/history page holds (the client shows them 20 to a page, two pages an answer).</summary>
		public const int PresentsPerPage = 40;

		/// <summary>RewardData.TYPE: what a present or a mission reward is.</summary>
		public static class RewardType
		{
			public const int Unit = 1;
			public const int Material = 2;
			public const int Fitment = 3;
			public const int Gold = 4;
			public const int Food = 5;
			public const int Stone = 6;
			public const int FriendPoint = 7;
			public const int ConstructionMaterial = 8;
		}

		/// <summary>API.PresentData.FromType values the server itself gives presents with.</summary>
		public static class PresentFrom
		{
			public const int Mission = 2;
			public const int Hunt = 3;
		}

		/// <summary>API.PresentData.OutputType: how a present left the box.</summary>
		public static class PresentOutput
		{
			public const int Accepted = 1;
			public const int Scrapped = 2;
			public const int Eaten = 3;
		}

		/// <summary>MissionStatusList.status_: 1 under way, 2 cleared (reward waiting), 3 reward taken (no longer listed).</summary>
		public static class MissionState
		{
			public const int Cleared = 2;
			public const int Rewarded = 3;
		}

		/// <summary>The err_codes the client compares for these calls (CmpUIStamina, CmpPresentBoxSceneMain).</summary>
		public static class HomeError
		{
			/// <summary>user/status/stamina/recovery: stamina is already full.</summary>
			public const int StaminaFull = 6001;
			/// <summary>user/status/stamina/recovery: not enough spirit stones.</summary>
			public const int NotEnoughStones = 6002;
			/// <summary>present/eat, present/scrap: not enough gold to pay for it (the client then shows nothing done).</summary>
			public const int NotEnoughGold = 7013;
		}

		/// <summary>Most of one material or equipment a player holds, and of friend points (the client's own limits).</summary>
		const int ItemMax = 999;
		const int FriendPointMax = 10000;

		public static void Register(GameServer _server)
		{
			_server.Add("user/status/stamina/recovery", StaminaRecovery);
			_server.Add("mission/list", MissionList);
			_server.Add("mission/accept", MissionAccept);
			_server.Add("present/list", PresentList);
			_server.Add("present/history", PresentHistory);
			_server.Add("present/accept", PresentAccept);
			_server.Add("present/eat", PresentEat);
			_server.Add("present/scrap", PresentScrap);
		}

		#region material power and friends

		/// <summary>material_power_list: the player's material power of every power type of the master (as ability/mpower/list answers it).</summary>
		private static JsonArray MaterialPowers(Request _req)
		{
			JsonArray list = new JsonArray();
			foreach (JsonObject type in _req.State.MasterRows("material_power_type_list"))
			{
				int id = (int)type["id"];
				MaterialPower power = _req.Player.MaterialPowers.FirstOrDefault(p => p.Id == id);
				list.Add(new JsonObject { ["id"] = id, ["num"] = power == null ? 0 : power.Num });
			}
			return list;
		}

		#endregion

		#region login bonus

		/// <summary>API.PresentData.FromType.LOGIN: a login bonus.</summary>
		const int LoginBonusFrom = 5;

		/// <summary>
		/// The first login of a day (Japan time) gives the next login bonus of the seed's list into the present box and answers it
		/// as login_bonus {item_type, item_id, item_count, total_login_count, bonus_login_count} (CmpTitleScene keeps it for the home).
		/// </summary>
		public static void LoginBonus(Request _req, PlayerState _player, JsonObject _reply)
		{
			JsonArray bonuses = _req.State.Seed.LoginBonuses;
			string today = _req.State.Clock().ToOffset(TimeSpan.FromHours(9)).ToString("yyyy-MM-dd");
			if (bonuses == null || bonuses.Count == 0 || (_player.LoginBonusDate != null && string.CompareOrdinal(_player.LoginBonusDate, today) >= 0))
			{
				return;
			}
			JsonObject bonus = (JsonObject)bonuses[_player.LoginBonusCount % bonuses.Count];
			_player.LoginBonusDate = today;
			_player.LoginBonusCount++;
			_player.TotalLoginCount++;
			AddPresent(_player, LoginBonusFrom, (int)bonus["item_type"], (int)bonus["item_id"], (int)bonus["item_count"], string.Empty);
			_reply["login_bonus"] = new JsonObject
			{
				["item_type"] = (int)bonus["item_type"],
				["item_id"] = (int)bonus["item_id"],
				["item_count"] = (int)bonus["item_count"],
				["total_login_count"] = _player.TotalLoginCount,
				["bonus_login_count"] = _player.LoginBonusCount,
			};
		}

		#endregion

		#region stones

		/// <summary>A value of service_setting in the masters (what the title stores too).</summary>
		private static int Setting(Request _req, string _key)
		{
			return (int)_req.State.Seed.Masters["service_setting"][_key];
		}

		/// <summary>Spends spirit stones, the free ones first.</summary>
		private static void SpendStones(PlayerState _player, int _count)
		{
			int free = Math.Min(_player.SstoneFree, _count);
			_player.SstoneFree -= free;
			_player.SstonePaid -= _count - free;
		}

		/// <summary>
		/// Fills the stamina for service_setting's sstone_count_stamina_recovery stones:
		/// {recovery_result: {result, stamina, stamina_max, sstone, sstone_free, sstone_paid}}
		/// </summary>
		private static JsonObject StaminaRecovery(Request _req)
		{
			PlayerState player = _req.Player;
			int cost = Setting(_req, "sstone_count_stamina_recovery");
			if (player.Stamina >= player.StaminaMax)
			{
				throw new ServerError(HomeError.StaminaFull, "スタミナは既に全回復しています。");
			}
			if (player.Sstone < cost)
			{
				throw new ServerError(HomeError.NotEnoughStones, "精霊石が不足しています。");
			}
			SpendStones(player, cost);
			player.Stamina = player.StaminaMax;
			return new JsonObject
			{
				["recovery_result"] = new JsonObject
				{
					["result"] = 1,
					["stamina"] = player.Stamina,
					["stamina_max"] = player.StaminaMax,
					["sstone"] = player.Sstone,
					["sstone_free"] = player.SstoneFree,
					["sstone_paid"] = player.SstonePaid,
				},
			};
		}

		#endregion

		#region missions

		/// <summary>{mission_status_list}: the player's missions not yet rewarded, each with its mission_info.</summary>
		private static JsonObject MissionList(Request _req)
		{
			JsonArray list = new JsonArray();
			foreach (MissionStatus mission in _req.Player.Missions.Where(m => m.Status != MissionState.Rewarded))
			{
				JsonObject info = MissionInfo(_req, mission.MissionId);
				if (info == null)
				{
					continue;
				}
				list.Add(new JsonObject
				{
					["mission_id"] = mission.MissionId,
					["status"] = mission.Status,
					["current_num"] = mission.CurrentNum,
					["limit_date"] = mission.LimitDate,
					["mission_info"] = info.DeepClone(),
				});
			}
			return new JsonObject { ["mission_status_list"] = list };
		}

		private static JsonObject MissionInfo(Request _req, int _missionId)
		{
			JsonArray infos = _req.State.Seed.MissionInfos;
			return infos == null ? null : infos.OfType<JsonObject>().FirstOrDefault(m => (int?)m["id"] == _missionId);
		}

		/// <summary>{mission_ids}: each cleared mission's reward is sent to the present box and the mission is done.</summary>
		private static JsonObject MissionAccept(Request _req)
		{
			PlayerState player = _req.Player;
			List<MissionStatus> missions = new List<MissionStatus>();
			foreach (int id in Ids(_req, "mission_ids"))
			{
				MissionStatus mission = player.Missions.FirstOrDefault(m => m.MissionId == id && m.Status == MissionState.Cleared);
				if (mission == null)
				{
					throw new ServerError(ErrorCode.ServiceInvalidParameter, "受け取れるミッション報酬がありません。");
				}
				missions.Add(mission);
			}
			foreach (MissionStatus mission in missions)
			{
				JsonObject info = MissionInfo(_req, mission.MissionId);
				mission.Status = MissionState.Rewarded;
				AddPresent(player, PresentFrom.Mission, (int)info["reward_type"], (int)info["reward_id"], (int)info["reward_volume"], string.Empty);
			}
			return null;
		}

		/// <summary>A present put into the player's box now (kept 30 days).</summary>
		public static Present AddPresent(PlayerState _player, int _fromType, int _type, int _id, int _volume, string _message)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Present present = new Present
			{
				PresentId = _player.Presents.Concat(_player.PresentHistory).Select(p => p.PresentId).DefaultIfEmpty(0).Max() + 1,
				FromType = _fromType,
				Type = _type,
				Id = _id,
				Volume = _volume,
				Message = _message,
				TimeGet = now,
				TimeLimit = now + 30L * 24 * 60 * 60,
			};
			_player.Presents.Add(present);
			return present;
		}

		#endregion

		#region presents

		/// <summary>API.PresentData (time_output and outputType once it left the box).</summary>
		private static JsonObject PresentJson(Present _present)
		{
			JsonObject json = new JsonObject
			{
				["present_id"] = _present.PresentId,
				["from_type"] = _present.FromType,
				["type"] = _present.Type,
				["id"] = _present.Id,
				["volume"] = _present.Volume,
				["color"] = _present.Color,
				["message"] = _present.Message ?? string.Empty,
				["time_get"] = _present.TimeGet,
				["time_limit"] = _present.TimeLimit,
			};
			if (_present.OutputType != 0)
			{
				json["time_output"] = _present.TimeOutput;
				json["outputType"] = _present.OutputType;
			}
			return json;
		}

		/// <summary>
		/// The box's tabs (present/list's type, PresentBoxData.TopTab + 1): 1 units dropped in hunts, 2 other units, 3 everything else;
		/// 0 (the home screen's "anything new?") all.
		/// </summary>
		private static bool InTab(Present _present, int _tab)
		{
			switch (_tab)
			{
				case 1: return _present.Type == RewardType.Unit && _present.FromType == PresentFrom.Hunt;
				case 2: return _present.Type == RewardType.Unit && _present.FromType != PresentFrom.Hunt;
				case 3: return _present.Type != RewardType.Unit;
				default: return true;
			}
		}

		/// <summary>{presents, total_count, per_page}: one page of a list, newest first.</summary>
		private static JsonObject PresentPage(IEnumerable<Present> _presents, int _page)
		{
			List<Present> all = _presents.ToList();
			JsonArray page = new JsonArray(all.Skip(Math.Max(0, _page) * PresentsPerPage).Take(PresentsPerPage).Select(p => (JsonNode)PresentJson(p)).ToArray());
			return new JsonObject { ["presents"] = page, ["total_count"] = all.Count, ["per_page"] = PresentsPerPage };
		}

		/// <summary>{type, total_flag, page}: the presents in the box of one tab.</summary>
		private static JsonObject PresentList(Request _req)
		{
			int tab = _req.Int("type");
			return PresentPage(_req.Player.Presents.Where(p => InTab(p, tab)).OrderByDescending(p => p.TimeGet).ThenByDescending(p => p.PresentId), _req.Int("page"));
		}

		/// <summary>{total_flag, page}: the presents taken out of the box, the latest first.</summary>
		private static JsonObject PresentHistory(Request _req)
		{
			return PresentPage(_req.Player.PresentHistory.OrderByDescending(p => p.TimeOutput).ThenByDescending(p => p.PresentId), _req.Int("page"));
		}

		private static IEnumerable<int> Ids(Request _req, string _key)
		{
			JsonArray ids = _req.Body[_key] as JsonArray;
			return ids == null ? Enumerable.Empty<int>() : ids.Select(i => (int)i).ToList();
		}

		/// <summary>The presents of the box with these ids (those not in it are left out).</summary>
		private static List<Present> InBox(Request _req, string _key)
		{
			HashSet<int> ids = new HashSet<int>(Ids(_req, _key));
			return _req.Player.Presents.Where(p => ids.Contains(p.PresentId)).ToList();
		}

		/// <summary>Takes a present out of the box into the history.</summary>
		private static void Output(PlayerState _player, Present _present, int _outputType)
		{
			_player.Presents.Remove(_present);
			_present.OutputType = _outputType;
			_present.TimeOutput = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			_player.PresentHistory.Add(_present);
		}

		private static bool Expired(Present _present)
		{
			return _present.TimeLimit != 0 && _present.TimeLimit < DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>Puts a present's contents into the player's belongings; false where it is full (then nothing changes).</summary>
		private static bool Receive(Request _req, Present _present)
		{
			PlayerState player = _req.Player;
			switch (_present.Type)
			{
				case RewardType.Unit:
					// the player's own unit does not count against the limit
					if (player.Units.Count - 1 + _present.Volume > player.OwnunitMax)
					{
						return false;
					}
					if (!player.UnitHistory.Contains(_present.Id))
					{
						player.UnitHistory.Add(_present.Id);
					}
					for (int i = 0; i < _present.Volume; i++)
					{
						player.Units.Add(new OwnUnit
						{
							Id = player.Units.Select(u => u.Id).DefaultIfEmpty(0).Max() + 1,
							UnitId = _present.Id,
							Lv = 1,
							LvCap = 30,
							Color = _present.Color,
						});
					}
					return true;
				case RewardType.Material:
				{
					OwnMaterial material = player.Materials.FirstOrDefault(m => m.Id == _present.Id);
					if (material == null)
					{
						material = new OwnMaterial { Id = _present.Id };
						player.Materials.Add(material);
					}
					if (material.Num >= ItemMax)
					{
						return false;
					}
					material.Num = Math.Min(ItemMax, material.Num + _present.Volume);
					return true;
				}
				case RewardType.Fitment:
				{
					OwnFitment fitment = player.Fitments.FirstOrDefault(f => f.Id == _present.Id);
					if (fitment == null)
					{
						fitment = new OwnFitment { Id = _present.Id };
						player.Fitments.Add(fitment);
					}
					if (fitment.Num >= ItemMax)
					{
						return false;
					}
					fitment.Num = Math.Min(ItemMax, fitment.Num + _present.Volume);
					fitment.Open = 1;
					return true;
				}
				case RewardType.Gold:
					if (player.Money >= player.MoneyMax)
					{
						return false;
					}
					player.Money = Math.Min(player.MoneyMax, player.Money + _present.Volume);
					return true;
				case RewardType.Food:
					if (player.Food >= player.FoodMax)
					{
						return false;
					}
					player.Food = Math.Min(player.FoodMax, player.Food + _present.Volume);
					return true;
				case RewardType.Stone:
					player.SstoneFree += _present.Volume;
					return true;
				case RewardType.FriendPoint:
					if (player.FriendPoint >= FriendPointMax)
					{
						return false;
					}
					player.FriendPoint = Math.Min(FriendPointMax, player.FriendPoint + _present.Volume);
					return true;
				case RewardType.ConstructionMaterial:
					player.FacilityStuff += _present.Volume;
					return true;
				default:
					return false;
			}
		}

		/// <summary>{present_ids} → {success_ids, failure_ids}: each present (not expired, with room for it) goes to the player's belongings.</summary>
		private static JsonObject PresentAccept(Request _req)
		{
			JsonArray success = new JsonArray();
			JsonArray failure = new JsonArray();
			List<Present> presents = InBox(_req, "present_ids");
			foreach (int id in Ids(_req, "present_ids").Where(i => presents.All(p => p.PresentId != i)))
			{
				failure.Add(id);
			}
			foreach (Present present in presents)
			{
				if (!Expired(present) && Receive(_req, present))
				{
					Output(_req.Player, present, PresentOutput.Accepted);
					success.Add(present.PresentId);
				}
				else
				{
					failure.Add(present.PresentId);
				}
			}
			return new JsonObject { ["success_ids"] = success, ["failure_ids"] = failure };
		}

		/// <summary>The materials a unit gives when taken apart (unit_dismantle_list of its unit id: each row's minVolume of its material).</summary>
		private static List<(int Material, int Count)> Dismantle(Request _req, int _unitId)
		{
			List<(int, int)> list = new List<(int, int)>();
			JsonArray rows = _req.State.Seed.Masters["unit_dismantle_list"]?[_unitId.ToString()] as JsonArray;
			if (rows != null)
			{
				foreach (JsonObject row in rows.OfType<JsonObject>())
				{
					list.Add(((int)row["id"], (int)row["minVolume"]));
				}
			}
			return list;
		}

		/// <summary>game_param_list ids of the gold rates (GameParameter): taking a unit apart, eating one.</summary>
		const int DismantlingCostParam = 1001;
		const int EatingCostParam = 1101;

		/// <summary>A game_param_list rate as MasterGameParameter.GetParameter gives it (val1 / val2; 1 where the master has none).</summary>
		private static float GameParam(Request _req, int _id)
		{
			JsonObject row = _req.State.MasterRow("game_param_list", _id);
			if (row == null)
			{
				return 1f;
			}
			int val2 = (int?)row["val2"] ?? 0;
			return val2 <= 0 ? 0f : (float)((int?)row["val1"] ?? 0) / val2;
		}

		/// <summary>The gold a unit present costs to eat or take apart: its master price times the rate (as the client counts it).</summary>
		private static int UnitCost(Request _req, Present _present, int _rateParam)
		{
			return ((int?)_req.State.MasterRow("unit_list", _present.Id)["price"] ?? 0) * (int)GameParam(_req, _rateParam) * _present.Volume;
		}

		/// <summary>The unit presents among these that can be eaten or scrapped (the unit master's scrap_flag), and the gold they cost.</summary>
		private static List<Present> Scrappable(Request _req, List<Present> _presents, JsonArray _failure, int _rateParam, out int _cost)
		{
			List<Present> ok = new List<Present>();
			_cost = 0;
			foreach (Present present in _presents)
			{
				JsonObject unit = present.Type == RewardType.Unit ? _req.State.MasterRow("unit_list", present.Id) : null;
				if (unit == null || (int?)unit["scrap_flag"] != 1 || Expired(present))
				{
					_failure.Add(present.PresentId);
					continue;
				}
				ok.Add(present);
				_cost += UnitCost(_req, present, _rateParam);
			}
			if (_cost > _req.Player.Money)
			{
				throw new ServerError(HomeError.NotEnoughGold, "ゴルドが不足しています。");
			}
			return ok;
		}

		/// <summary>
		/// {present_ids} → {success_ids, failure_ids, cost_gold, material_power_list, learn_ability_id_list}: the player eats units,
		/// gaining the power (p1, p2, … of material_list) of the materials they would be taken apart into, and learning the
		/// abilities whose power threshold that reaches.
		/// </summary>
		private static JsonObject PresentEat(Request _req)
		{
			PlayerState player = _req.Player;
			JsonArray success = new JsonArray();
			JsonArray failure = new JsonArray();
			JsonArray learned = new JsonArray();
			int cost;
			List<Present> presents = Scrappable(_req, InBox(_req, "present_ids"), failure, EatingCostParam, out cost);
			foreach (Present present in presents)
			{
				foreach ((int materialId, int count) in Dismantle(_req, present.Id))
				{
					JsonObject material = _req.State.MasterRow("material_list", materialId);
					foreach (JsonObject type in _req.State.MasterRows("material_power_type_list"))
					{
						int typeId = (int)type["id"];
						int gain = ((int?)material?["p" + typeId] ?? 0) * count * present.Volume;
						if (gain == 0)
						{
							continue;
						}
						MaterialPower power = player.MaterialPowers.FirstOrDefault(p => p.Id == typeId);
						if (power == null)
						{
							power = new MaterialPower { Id = typeId };
							player.MaterialPowers.Add(power);
						}
						int before = power.Num;
						power.Num += gain;
						// the abilities of this power type whose threshold (mpower_volume) the power now reaches are learned
						foreach (JsonObject ability in _req.State.MasterRows("ability_list"))
						{
							int abilityId = (int)ability["id"];
							int volume = (int?)ability["mpower_volume"] ?? 0;
							if ((int?)ability["mpower_type"] == typeId && before < volume && volume <= power.Num && !player.Abilities.Any(a => a.Id == abilityId))
							{
								player.Abilities.Add(new OwnAbility { Id = abilityId });
								learned.Add(abilityId);
							}
						}
					}
				}
				Output(player, present, PresentOutput.Eaten);
				success.Add(present.PresentId);
			}
			player.Money -= cost;
			return new JsonObject
			{
				["success_ids"] = success,
				["failure_ids"] = failure,
				["cost_gold"] = cost,
				["material_power_list"] = MaterialPowers(_req),
				["learn_ability_id_list"] = learned,
			};
		}

		/// <summary>
		/// {present_ids} → {result: [{present_id, material_id, count, cost}], failure_ids}: units taken apart for gold, each into
		/// the material of its most likely unit_dismantle_list row.
		/// </summary>
		private static JsonObject PresentScrap(Request _req)
		{
			PlayerState player = _req.Player;
			JsonArray result = new JsonArray();
			JsonArray failure = new JsonArray();
			int cost;
			List<Present> presents = Scrappable(_req, InBox(_req, "present_ids"), failure, DismantlingCostParam, out cost);
			foreach (Present present in presents)
			{
				int unitCost = UnitCost(_req, present, DismantlingCostParam);
				JsonArray rows = _req.State.Seed.Masters["unit_dismantle_list"]?[present.Id.ToString()] as JsonArray;
				JsonObject row = rows == null ? null : rows.OfType<JsonObject>().OrderByDescending(r => (int)r["rate"]).FirstOrDefault();
				int materialId = row == null ? 0 : (int)row["id"];
				int count = row == null ? 0 : (int)row["minVolume"] * present.Volume;
				if (materialId != 0)
				{
					OwnMaterial material = player.Materials.FirstOrDefault(m => m.Id == materialId);
					if (material == null)
					{
						material = new OwnMaterial { Id = materialId };
						player.Materials.Add(material);
					}
					material.Num = Math.Min(ItemMax, material.Num + count);
				}
				result.Add(new JsonObject { ["present_id"] = present.PresentId, ["material_id"] = materialId, ["count"] = count, ["cost"] = unitCost });
				Output(player, present, PresentOutput.Scrapped);
			}
			player.Money -= cost;
			return new JsonObject { ["result"] = result, ["failure_ids"] = failure };
		}

		#endregion
	}
}
