// Stands in for the game's server: sign-up, login (and their debug forms) and the account hand-over (service/takeover/…).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class AccountHandlers
	{
		// The key API.Connector hashes signup/exec's key with (the same placeholder as the client's).
		private const string SignupKey = "SIGNUP_SECRET_KEY_PLACEHOLDER";

		public static void Register(GameServer _server)
		{
			_server.Add("signup/pre", PreSignup, false);
			_server.Add("signup/exec", Signup, false);
			_server.Add("login/exec", Login, false);
			_server.Add("debug/signup", DebugSignup, false);
			_server.Add("debug/login", DebugLogin, false);
			_server.Add("service/takeover/register", TakeoverRegister);
			_server.Add("service/takeover/confirm", TakeoverConfirm, false);
			_server.Add("service/takeover/exec", TakeoverExec, false);
			_server.Add("service/takeover/complete", TakeoverComplete);
		}

		/// <summary>The client's CommonUtility.SHA256: lowercase hex of the UTF-8 bytes' hash.</summary>
		public static string Sha256(string _text)
		{
			return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(_text)));
		}

		private static string RandomHex(int _bytes)
		{
			return Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(_bytes));
		}

		private static void Require(bool _ok)
		{
			if (!_ok)
			{
				throw new ServerError(ErrorCode.SignupLoginInvalidRequest, "不正なリクエストです。");
			}
		}

		/// <summary>{hash_key, now} → info {id, check_id, key} for signup/exec.</summary>
		private static JsonObject PreSignup(Request _req)
		{
			int id = _req.State.PendingSignups.Keys.DefaultIfEmpty().Max() + 1;
			int checkId = RandomNumberGenerator.GetInt32(1, int.MaxValue);
			string key = RandomHex(16);
			_req.State.PendingSignups[id] = (checkId, key);
			return new JsonObject { ["info"] = new JsonObject { ["id"] = id, ["check_id"] = checkId, ["key"] = key } };
		}

		/// <summary>{id, check_id, hash_key, device_type} → signup {user_id, password}: the server's player becomes a new one.</summary>
		private static JsonObject Signup(Request _req)
		{
			(int CheckId, string Key) pending;
			Require(_req.State.PendingSignups.TryGetValue(_req.Int("id"), out pending) && pending.CheckId == _req.Int("check_id")
				&& _req.Str("hash_key") == Sha256(pending.Key + SignupKey + pending.Key));
			_req.State.PendingSignups.Remove(_req.Int("id"));
			return NewPlayer(_req.State);
		}

		private static JsonObject NewPlayer(ServerState _state)
		{
			PlayerState player = ServerState.Copy(_state.Seed.NewPlayer);
			player.UserId = _state.NextUserId++;
			player.Password = RandomHex(8);
			player.SearchKey = (100000000 + player.UserId).ToString();
			_state.Player = player;
			return new JsonObject { ["signup"] = new JsonObject { ["user_id"] = player.UserId, ["password"] = player.Password } };
		}

		/// <summary>{user_id, hash_password = SHA256(now + SHA256(password)), hash_key, now} → login {session_key}, user_basic, user_status.</summary>
		private static JsonObject Login(Request _req)
		{
			int now = _req.Int("now");
			PlayerState player = FindPlayer(_req, _req.Int("user_id"));
			string hash = _req.Str("hash_password");
			if (player.HandedOverPassword != null && hash == Sha256(now + Sha256(player.HandedOverPassword)))
			{
				throw new ServerError(ErrorCode.TakeoverLoginAlreadyFinished, "既にデータ引継ぎが完了しています。");
			}
			Require(hash == Sha256(now + Sha256(player.Password)));
			return StartSession(_req, player);
		}

		private static PlayerState FindPlayer(Request _req, int _userId)
		{
			if (_userId == 0 || _userId != _req.Player.UserId)
			{
				throw new ServerError(ErrorCode.UserDataNotFound, "ユーザーデータが見つかりません。");
			}
			return _req.Player;
		}

		/// <summary>What login/exec and debug/login answer (CmpTitleScene reads login_bonus and friend_point only when present).</summary>
		private static JsonObject StartSession(Request _req, PlayerState _player)
		{
			_player.SessionKey = RandomHex(16);
			JsonObject reply = new JsonObject
			{
				["login"] = new JsonObject { ["session_key"] = _player.SessionKey },
				["user_basic"] = UserHandlers.UserBasic(_player),
				["user_status"] = UserHandlers.UserStatus(_player),
			};
			HomeHandlers.LoginBonus(_req, _player, reply);
			return reply;
		}

		/// <summary>{device_type} → signup {user_id, password}, without the pre-signup handshake.</summary>
		private static JsonObject DebugSignup(Request _req)
		{
			return NewPlayer(_req.State);
		}

		/// <summary>{login_user_id} → as login/exec, without the password.</summary>
		private static JsonObject DebugLogin(Request _req)
		{
			return StartSession(_req, FindPlayer(_req, _req.Int("login_user_id")));
		}

		/// <summary>{ps_code}: the password the hand-over will ask; answers the hand-over code (user_code) to enter on the other device.</summary>
		private static JsonObject TakeoverRegister(Request _req)
		{
			string password = _req.Str("ps_code");
			if (string.IsNullOrEmpty(password))
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "パスワードを入力してください。");
			}
			PlayerState player = _req.Player;
			if (string.IsNullOrEmpty(player.TakeoverCode))
			{
				const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
				player.TakeoverCode = new string(Enumerable.Range(0, 8).Select(i => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray());
			}
			player.TakeoverPassword = password;
			return new JsonObject { ["user_code"] = player.TakeoverCode };
		}

		/// <summary>The player whose hand-over code and password these are.</summary>
		private static PlayerState TakeoverPlayer(Request _req)
		{
			PlayerState player = _req.Player;
			if (string.IsNullOrEmpty(player.TakeoverCode) || _req.Str("user_code") != player.TakeoverCode || _req.Str("ps_code") != player.TakeoverPassword)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "引き継ぎIDまたはパスワードが正しくありません。");
			}
			return player;
		}

		/// <summary>{user_code, ps_code, device_type} → API.TakeOverCheckData: whose data would come over.</summary>
		private static JsonObject TakeoverConfirm(Request _req)
		{
			PlayerState player = TakeoverPlayer(_req);
			OwnUnit leader = player.Units.FirstOrDefault(u => u.Id == player.FriendlyOwnunitId) ?? player.Units.FirstOrDefault();
			JsonObject master = leader == null ? null : _req.State.MasterRow("unit_list", leader.UnitId);
			return new JsonObject
			{
				["user_name"] = player.Name,
				["leader_unit_id"] = leader?.UnitId ?? 0,
				["leader_level"] = leader?.Lv ?? 0,
				["leader_image_id"] = master == null ? string.Empty : (string)master["image_id"],
				["mercenary_level"] = player.MercenaryLevel,
			};
		}

		/// <summary>{user_code, ps_code, device_type} → {user_id, new_password}; the code is used up and the next login finishes the hand-over.</summary>
		private static JsonObject TakeoverExec(Request _req)
		{
			PlayerState player = TakeoverPlayer(_req);
			player.HandedOverPassword = player.Password;
			player.Password = RandomHex(8);
			player.SessionKey = null;
			player.TakeoverCode = null;
			player.TakeoverPassword = null;
			player.PlayStatus = PlayStatus.TakeoverComplete;
			return new JsonObject { ["user_id"] = player.UserId, ["new_password"] = player.Password };
		}

		/// <summary>Called after the login that saw play_status TakeoverComplete.</summary>
		private static JsonObject TakeoverComplete(Request _req)
		{
			if (_req.Player.PlayStatus == PlayStatus.TakeoverComplete)
			{
				_req.Player.PlayStatus = PlayStatus.None;
			}
			return null;
		}
	}
}
