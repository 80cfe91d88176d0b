// Stands in for the game's server: user/basic/… and user/status/get, and the user_basic / user_status objects other replies carry.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class UserHandlers
	{
		/// <summary>Seconds one stamina point takes to come back (CmpUIStamina.SetStamina is given 300).</summary>
		public const int StaminaSeconds = 300;

		/// <summary>
		/// Gives back the stamina that came back by _now: a point each StaminaSeconds from StaminaTime, up to the max. Stamina
		/// below the max with no time kept (spent since the last request, or set so) starts coming back from _now.
		/// </summary>
		public static void RecoverStamina(PlayerState _player, long _now)
		{
			if (_player.Stamina < _player.StaminaMax && _player.StaminaTime != 0)
			{
				long points = Math.Max(0, Math.Min((_now - _player.StaminaTime) / StaminaSeconds, _player.StaminaMax - _player.Stamina));
				_player.Stamina += (int)points;
				_player.StaminaTime += points * StaminaSeconds;
			}
			_player.StaminaTime = _player.Stamina >= _player.StaminaMax ? 0 : _player.StaminaTime == 0 ? _now : _player.StaminaTime;
		}

		public static void Register(GameServer _server)
		{
			_server.Add("user/basic/get", GetBasic);
			_server.Add("user/basic/set", SetBasic);
			_server.Add("user/status/get", GetStatus);
		}

		/// <summary>API.UserBasicData.</summary>
		public static JsonObject UserBasic(PlayerState _player)
		{
			return new JsonObject
			{
				["name"] = _player.Name,
				["search_key"] = _player.SearchKey,
				["coupon_key"] = _player.CouponKey,
				["contact_key"] = _player.ContactKey,
				["progress_status"] = _player.ProgressStatus,
				["push_notice_flag"] = _player.PushNoticeFlag,
				["client_setting"] = _player.ClientSetting,
				["friendly_ownunit_id"] = _player.FriendlyOwnunitId,
			};
		}

		/// <summary>API.UserStatusData's user_status.</summary>
		public static JsonObject UserStatus(PlayerState _player)
		{
			return new JsonObject
			{
				["play_status"] = _player.PlayStatus,
				["stamina"] = _player.Stamina,
				["stamina_max"] = _player.StaminaMax,
				["friend_point"] = _player.FriendPoint,
				["food"] = _player.Food,
				["food_max"] = _player.FoodMax,
				["money"] = _player.Money,
				["money_max"] = _player.MoneyMax,
				["sstone"] = _player.Sstone,
				["sstone_free"] = _player.SstoneFree,
				["sstone_paid"] = _player.SstonePaid,
				["ownunit_max"] = _player.OwnunitMax,
				["facility_stuff"] = _player.FacilityStuff,
				["mercenary_exp"] = _player.MercenaryExp,
				["mercenary_level"] = _player.MercenaryLevel,
				["tutorial_status"] = _player.TutorialStatus,
				["tutorial_flag"] = _player.TutorialFlag,
			};
		}

		private static JsonObject GetBasic(Request _req)
		{
			return new JsonObject { ["user_basic"] = UserBasic(_req.Player) };
		}

		/// <summary>Connector.SetUserBasic: {type (UserBasicType_int / UserBasicType_string), value}; type 4 is the sound settings' client_setting.</summary>
		private static JsonObject SetBasic(Request _req)
		{
			PlayerState player = _req.Player;
			switch (_req.Int("type"))
			{
				case 1: player.Name = _req.Str("value"); break;
				case 3: player.PushNoticeFlag = _req.Int("value"); break;
				case 4: player.ClientSetting = _req.Str("value"); break;
				case 5: player.FriendlyOwnunitId = _req.Int("value"); break;
				case 6: player.TutorialStatus = _req.Int("value"); break;
				case 7: player.TutorialFlag = _req.Int("value"); break;
				default: throw new ServerError(ErrorCode.ServiceInvalidParameter, "設定項目が正しくありません。");
			}
			return null;
		}

		/// <summary>API.UserStatusData: user_status, full_recovery_datetime (seconds until stamina is full, counted from when its next point started coming back), war_phase_status (the war's status, WarHandlers.StatusOf) when war_info is 1.</summary>
		private static JsonObject GetStatus(Request _req)
		{
			PlayerState player = _req.Player;
			JsonObject reply = new JsonObject
			{
				["user_status"] = UserStatus(player),
				["full_recovery_datetime"] = player.Stamina >= player.StaminaMax ? 0 : (player.StaminaMax - player.Stamina) * StaminaSeconds - (_req.State.Now - player.StaminaTime),
			};
			if (_req.Int("war_info") == 1)
			{
				int phase;
				int finishSecond;
				reply["war_phase_status"] = _req.State.Seed.War == null ? player.WarPhaseStatus : WarHandlers.StatusOf(_req.State.Seed.War, DateTime.Now, out phase, out finishSecond);
			}
			return reply;
		}
	}
}
