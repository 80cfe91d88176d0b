// Stands in for the game's server: friends (friend/list, friend/notification/list|respond, friend/request/list|cancel,
// friend/eliminate, others/search), greetings (chat/send, chat/list) and guilds (guild/joinstatus, search, joinrequest,
// create, info/get|set, member/list, notification/list|respond, invite, changemaster, member/eliminate, breakup,
// mynotification/list|respond, withdraw). The other players are the seed's "others"; friendships, requests and greetings
// are the player's (PlayerState); the guilds, their members and notices are the world's (ServerState.Guilds).
// friend/request/create is HuntHandlers'; others/userdetail is HuntPrepHandlers'.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class SocialHandlers
	{
		/// <summary>API.Connector.RespondType: the answers to a request or notice.</summary>
		public const int RespondAccept = 1;
		public const int RespondDeny = 2;
		public const int RespondCancel = 3;

		public static void Register(GameServer _server)
		{
			_server.Add("friend/list", FriendList);
			_server.Add("friend/notification/list", FriendNotificationList);
			_server.Add("friend/notification/respond", FriendNotificationRespond);
			_server.Add("friend/request/list", FriendRequestList);
			_server.Add("friend/request/cancel", FriendRequestCancel);
			_server.Add("friend/eliminate", FriendEliminate);
			_server.Add("others/search", OthersSearch);
			_server.Add("chat/send", ChatSend);
			_server.Add("chat/list", ChatList);
			_server.Add("guild/joinstatus", GuildJoinStatus);
			_server.Add("guild/search", GuildSearch);
			_server.Add("guild/joinrequest", GuildJoinRequest);
			_server.Add("guild/create", GuildCreate);
			_server.Add("guild/info/get", GuildInfoGet);
			_server.Add("guild/info/set", GuildInfoSet);
			_server.Add("guild/member/list", GuildMemberList);
			_server.Add("guild/notification/list", GuildNotificationList);
			_server.Add("guild/notification/respond", GuildNotificationRespond);
			_server.Add("guild/invite", GuildInvite);
			_server.Add("guild/changemaster", GuildChangeMaster);
			_server.Add("guild/member/eliminate", GuildMemberEliminate);
			_server.Add("guild/breakup", GuildBreakup);
			_server.Add("guild/mynotification/list", GuildMyNotificationList);
			_server.Add("guild/mynotification/respond", GuildMyNotificationRespond);
			_server.Add("guild/withdraw", GuildWithdraw);
		}

		#region players

		/// <summary>Another player of the seed, or null.</summary>
		static JsonObject Other(ServerState _state, int _userId)
		{
			return _state.Seed.Others == null ? null : _state.Seed.Others.OfType<JsonObject>().FirstOrDefault(o => (int?)o["user_id"] == _userId);
		}

		/// <summary>
		/// What the lists say of a player (the one the server keeps, or another of the seed): id, name, mercenary level, guild,
		/// search key, last access and leader unit {unit_id, lv, lv_cap, color, fitment_id}; null for an unknown id.
		/// </summary>
		static JsonObject Profile(ServerState _state, int _userId)
		{
			PlayerState player = _state.Player;
			JsonObject profile;
			if (_userId == player.UserId)
			{
				OwnUnit leader = player.Units.FirstOrDefault(u => u.Id == player.FriendlyOwnunitId) ?? player.Units.FirstOrDefault();
				profile = new JsonObject
				{
					["user_id"] = player.UserId,
					["name"] = player.Name,
					["mercenary_level"] = player.MercenaryLevel,
					["search_key"] = player.SearchKey,
					["last_access"] = _state.Now,
					["leader"] = new JsonObject
					{
						["unit_id"] = leader?.UnitId ?? 0,
						["lv"] = leader?.Lv ?? 0,
						["lv_cap"] = leader?.LvCap ?? 0,
						["color"] = leader?.Color ?? 0,
						["fitment_id"] = leader?.FitmentId ?? 0,
					},
				};
			}
			else
			{
				JsonObject other = Other(_state, _userId);
				if (other == null)
				{
					return null;
				}
				profile = (JsonObject)other.DeepClone();
			}
			GuildState guild = GuildOf(_state, _userId);
			profile["guild_id"] = guild == null ? 0 : guild.Id;
			profile["guild_name"] = guild == null ? string.Empty : guild.Name;
			return profile;
		}

		/// <summary>A player as API.FriendData(json, true) reads it (friend/list, the requests, others/search).</summary>
		static JsonObject FriendEntry(ServerState _state, int _userId)
		{
			JsonObject profile = Profile(_state, _userId);
			if (profile == null)
			{
				return null;
			}
			JsonObject leader = (JsonObject)profile["leader"];
			bool friend = _state.Player.Friends.Contains(_userId);
			JsonObject hunt = _state.Seed.Hunt;
			return new JsonObject
			{
				["id"] = _userId,
				["user_name"] = (string)profile["name"],
				["mercenary_level"] = (int)profile["mercenary_level"],
				["guild_id"] = (int)profile["guild_id"],
				["guildName"] = (string)profile["guild_name"],
				["unit_id"] = (int)leader["unit_id"],
				["unit_level"] = (int)leader["lv"],
				["fitment_id"] = (int)leader["fitment_id"],
				["position"] = 0,
				["last_access"] = (long)profile["last_access"],
				["search_key"] = (string)profile["search_key"],
				["friend_point"] = hunt == null ? 0 : (int?)hunt[friend ? "friend_point_friend" : "friend_point_other"] ?? 0,
				["hp"] = -1,
			};
		}

		static JsonArray FriendEntries(ServerState _state, IEnumerable<int> _userIds)
		{
			return new JsonArray(_userIds.Select(id => (JsonNode)FriendEntry(_state, id)).Where(e => e != null).ToArray());
		}

		/// <summary>A player as API.GuildMember reads it; _joined is when it joined the guild (0 outside one).</summary>
		static JsonObject MemberEntry(ServerState _state, int _userId, long _joined)
		{
			JsonObject profile = Profile(_state, _userId);
			if (profile == null)
			{
				return null;
			}
			JsonObject leader = (JsonObject)profile["leader"];
			return new JsonObject
			{
				["id"] = _userId,
				["user_name"] = (string)profile["name"],
				["mercenary_level"] = (int)profile["mercenary_level"],
				["unit_id"] = (int)leader["unit_id"],
				["unit_level"] = (int)leader["lv"],
				["last_access"] = (long)profile["last_access"],
				["color"] = (int)leader["color"],
				["fitment_id"] = (int)leader["fitment_id"],
				["guild_id"] = (int)profile["guild_id"],
				["guild_name"] = (string)profile["guild_name"],
				["search_key"] = (string)profile["search_key"],
				["created"] = _joined,
			};
		}

		#endregion

		#region friends

		/// <summary>{friends}: the player's friends.</summary>
		static JsonObject FriendList(Request _req)
		{
			return new JsonObject { ["friends"] = FriendEntries(_req.State, _req.Player.Friends) };
		}

		/// <summary>{requests}: the friend requests waiting for the player's answer.</summary>
		static JsonObject FriendNotificationList(Request _req)
		{
			return new JsonObject { ["requests"] = FriendEntries(_req.State, _req.Player.FriendNotifications) };
		}

		/// <summary>{user_id, type}: accepts (the two become friends) or refuses a request to the player (12005: no such request).</summary>
		static JsonObject FriendNotificationRespond(Request _req)
		{
			PlayerState player = _req.Player;
			int userId = _req.Int("user_id");
			if (!player.FriendNotifications.Contains(userId))
			{
				throw new ServerError(ErrorCode.FriendRequestNotFound, "フレンド申請が見つかりません。");
			}
			int type = _req.Int("type");
			if (type == RespondAccept)
			{
				if (!player.Friends.Contains(userId))
				{
					player.Friends.Add(userId);
				}
				player.FriendRequests.Remove(userId);
			}
			else if (type != RespondDeny)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "不正なパラメータです。");
			}
			player.FriendNotifications.Remove(userId);
			return null;
		}

		/// <summary>{requests}: the friend requests the player sent, not yet answered.</summary>
		static JsonObject FriendRequestList(Request _req)
		{
			return new JsonObject { ["requests"] = FriendEntries(_req.State, _req.Player.FriendRequests) };
		}

		/// <summary>{user_id}: takes back a request the player sent (12003: none sent).</summary>
		static JsonObject FriendRequestCancel(Request _req)
		{
			if (!_req.Player.FriendRequests.Remove(_req.Int("user_id")))
			{
				throw new ServerError(ErrorCode.FriendNoRequest, "フレンド申請がありません。");
			}
			return null;
		}

		/// <summary>{user_id}: ends a friendship (12002: not a friend).</summary>
		static JsonObject FriendEliminate(Request _req)
		{
			if (!_req.Player.Friends.Remove(_req.Int("user_id")))
			{
				throw new ServerError(ErrorCode.FriendInvalidTarget, "フレンドではありません。");
			}
			return null;
		}

		/// <summary>{key} → {search_result}: the other player whose search key (the ID the friend scene shows) it is (13001: none).</summary>
		static JsonObject OthersSearch(Request _req)
		{
			string key = _req.Str("key");
			JsonObject other = _req.State.Seed.Others == null ? null
				: _req.State.Seed.Others.OfType<JsonObject>().FirstOrDefault(o => key.Length > 0 && (string)o["search_key"] == key);
			if (other == null)
			{
				throw new ServerError(ErrorCode.OthersUserNotFound, "ユーザーが見つかりません。");
			}
			return new JsonObject { ["search_result"] = FriendEntry(_req.State, (int)other["user_id"]) };
		}

		#endregion

		#region greetings

		/// <summary>{user_id, msg_num}: a greeting of the master's chat_message_list to another player (13001: no such player).</summary>
		static JsonObject ChatSend(Request _req)
		{
			PlayerState player = _req.Player;
			int userId = _req.Int("user_id");
			int msgNum = _req.Int("msg_num");
			if (Other(_req.State, userId) == null)
			{
				throw new ServerError(ErrorCode.OthersUserNotFound, "ユーザーが見つかりません。");
			}
			if (!_req.State.MasterRows("chat_message_list").Any(m => (int?)m["num"] == msgNum))
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "不正なパラメータです。");
			}
			player.SentChatMessages.Add(new ChatMessageState
			{
				Id = player.SentChatMessages.Count == 0 ? 1 : player.SentChatMessages.Max(m => m.Id) + 1,
				FromUserId = player.UserId,
				ToUserId = userId,
				MsgNum = msgNum,
				SendDatetime = _req.State.Now,
			});
			return null;
		}

		/// <summary>{user_chat_message_list}: the greetings sent to the player {id, from_user_name, msg_num, send_datetime}.</summary>
		static JsonObject ChatList(Request _req)
		{
			JsonArray list = new JsonArray();
			foreach (ChatMessageState message in _req.Player.ChatMessages)
			{
				JsonObject from = Profile(_req.State, message.FromUserId);
				list.Add(new JsonObject
				{
					["id"] = message.Id,
					["from_user_name"] = from == null ? string.Empty : (string)from["name"],
					["msg_num"] = message.MsgNum,
					["send_datetime"] = message.SendDatetime,
				});
			}
			return new JsonObject { ["user_chat_message_list"] = list };
		}

		#endregion

		#region guilds: the world

		/// <summary>The active guild the user belongs to, or null.</summary>
		public static GuildState GuildOf(ServerState _state, int _userId)
		{
			return _state.Guilds.FirstOrDefault(g => g.Status == GuildState.Active && g.Members.Any(m => m.UserId == _userId));
		}

		/// <summary>An active guild by id (14007: broken up or unknown).</summary>
		static GuildState ActiveGuild(ServerState _state, int _guildId)
		{
			GuildState guild = _state.Guilds.FirstOrDefault(g => g.Id == _guildId);
			if (guild == null || guild.Status != GuildState.Active)
			{
				throw new ServerError(ErrorCode.GuildAlreadyBreakup, "すでに解散しているギルドです。");
			}
			return guild;
		}

		/// <summary>The player's guild (14005: in none).</summary>
		static GuildState MyGuild(Request _req)
		{
			GuildState guild = GuildOf(_req.State, _req.Player.UserId);
			if (guild == null)
			{
				throw new ServerError(ErrorCode.GuildNotMember, "ギルドに所属していません。");
			}
			return guild;
		}

		/// <summary>The player's guild, which the player must be the master of.</summary>
		static GuildState MyGuildAsMaster(Request _req)
		{
			GuildState guild = MyGuild(_req);
			if (guild.MasterUserId != _req.Player.UserId)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "ギルドマスターではありません。");
			}
			return guild;
		}

		/// <summary>A guild as API.Guild reads it; its unit is the master's leader.</summary>
		static JsonObject GuildEntry(ServerState _state, GuildState _guild)
		{
			JsonObject master = Profile(_state, _guild.MasterUserId);
			return new JsonObject
			{
				["id"] = _guild.Id,
				["name"] = _guild.Name,
				["join_condition"] = _guild.JoinCondition,
				["policy"] = _guild.Policy,
				["master_user_id"] = _guild.MasterUserId,
				["created"] = _guild.Created,
				["status"] = _guild.Status,
				["unit_id"] = master == null ? 0 : (int)master["leader"]["unit_id"],
			};
		}

		/// <summary>A notice of the guild, as the notice lists read it: from_user or to_user (the other side) as a member entry.</summary>
		static JsonObject NoticeEntry(ServerState _state, GuildState _guild, GuildNotice _notice, bool _from)
		{
			int userId = _from ? _notice.FromUserId : _notice.ToUserId;
			return new JsonObject
			{
				["id"] = _notice.Id,
				["guild_id"] = _guild.Id,
				["created"] = _notice.Created,
				[_from ? "from_user" : "to_user"] = MemberEntry(_state, userId, 0),
			};
		}

		static IEnumerable<(GuildState Guild, GuildNotice Notice)> WaitingNotices(ServerState _state)
		{
			return _state.Guilds.Where(g => g.Status == GuildState.Active)
				.SelectMany(g => g.Notices.Where(n => n.Status == GuildNotice.Waiting).Select(n => (g, n)));
		}

		static JsonArray NoticeEntries(ServerState _state, IEnumerable<(GuildState Guild, GuildNotice Notice)> _notices, bool _from)
		{
			return new JsonArray(_notices.Select(n => (JsonNode)NoticeEntry(_state, n.Guild, n.Notice, _from)).ToArray());
		}

		/// <summary>A new notice of the guild (ids run over all guilds).</summary>
		static GuildNotice AddNotice(ServerState _state, GuildState _guild, int _type, int _from, int _to)
		{
			int last = _state.Guilds.SelectMany(g => g.Notices).Select(n => n.Id).DefaultIfEmpty(0).Max();
			GuildNotice notice = new GuildNotice { Id = last + 1, Type = _type, FromUserId = _from, ToUserId = _to, Created = _state.Now, Status = GuildNotice.Waiting };
			_guild.Notices.Add(notice);
			return notice;
		}

		/// <summary>The user joins the guild (14001: already in one); its join requests still waiting are withdrawn.</summary>
		static void Join(ServerState _state, GuildState _guild, int _userId)
		{
			if (GuildOf(_state, _userId) != null)
			{
				throw new ServerError(ErrorCode.GuildAlreadyMember, "すでにギルドに所属しています。");
			}
			_guild.Members.Add(new GuildMemberState { UserId = _userId, Created = _state.Now });
			foreach (var waiting in WaitingNotices(_state).Where(n => n.Notice.Type == GuildNotice.JoinRequest && n.Notice.FromUserId == _userId).ToList())
			{
				waiting.Notice.Status = GuildNotice.Cancelled;
			}
		}

		/// <summary>
		/// The guild's master answers a join request, as guild/notification/respond does for the player's own guild: accepted,
		/// the applicant becomes a member. (Also how a seeded guild's master answers, OthersAnswer.)
		/// </summary>
		public static void AnswerJoinRequest(ServerState _state, GuildState _guild, GuildNotice _notice, int _type)
		{
			if (_type == RespondAccept)
			{
				Join(_state, _guild, _notice.FromUserId);
				_notice.Status = GuildNotice.Accepted;
			}
			else
			{
				_notice.Status = GuildNotice.Denied;
			}
		}

		#endregion

		#region guilds: the other players

		/// <summary>Seconds a seeded player takes to answer what was sent to it, or to ask to join the player's guild.</summary>
		public const int AnswerSeconds = 60;

		/// <summary>Most members a guild holds.</summary>
		public const int GuildMembersMax = 30;

		/// <summary>
		/// The seeded players play their part by the guilds' rules once a notice to them has waited AnswerSeconds: a seeded
		/// guild's master accepts a join request when the applicant meets the join condition and the guild has room, else denies
		/// it; a seeded player in no guild accepts an invitation (else denies it); a member asked to take over as master does so.
		/// And, AnswerSeconds after the player made its guild, a seeded player in no guild who meets its join condition asks once
		/// to join it, one request waiting at a time.
		/// </summary>
		public static void OthersAnswer(ServerState _state, long _now)
		{
			foreach (var waiting in WaitingNotices(_state).Where(n => n.Notice.Created + AnswerSeconds <= _now && Other(_state, n.Notice.ToUserId) != null).ToList())
			{
				GuildState guild = waiting.Guild;
				GuildNotice notice = waiting.Notice;
				if (notice.Type == GuildNotice.JoinRequest)
				{
					JsonObject applicant = Profile(_state, notice.FromUserId);
					bool welcome = applicant != null && (int)applicant["mercenary_level"] >= guild.JoinCondition
						&& guild.Members.Count < GuildMembersMax && GuildOf(_state, notice.FromUserId) == null;
					AnswerJoinRequest(_state, guild, notice, welcome ? RespondAccept : RespondDeny);
				}
				else if (notice.Type == GuildNotice.Invite)
				{
					bool free = GuildOf(_state, notice.ToUserId) == null && guild.Members.Count < GuildMembersMax;
					if (free)
					{
						Join(_state, guild, notice.ToUserId);
					}
					notice.Status = free ? GuildNotice.Accepted : GuildNotice.Denied;
				}
				else if (notice.Type == GuildNotice.ChangeMaster)
				{
					bool member = guild.MasterUserId == notice.FromUserId && guild.Members.Any(m => m.UserId == notice.ToUserId);
					if (member)
					{
						guild.MasterUserId = notice.ToUserId;
					}
					notice.Status = member ? GuildNotice.Accepted : GuildNotice.Cancelled;
				}
			}

			GuildState own = GuildOf(_state, _state.Player.UserId);
			if (own == null || own.MasterUserId != _state.Player.UserId || own.Created + AnswerSeconds > _now || _state.Seed.Others == null
				|| own.Notices.Any(n => n.Type == GuildNotice.JoinRequest && n.Status == GuildNotice.Waiting))
			{
				return;
			}
			JsonObject asking = _state.Seed.Others.OfType<JsonObject>().FirstOrDefault(o => GuildOf(_state, (int)o["user_id"]) == null
				&& (int)o["mercenary_level"] >= own.JoinCondition && !own.Notices.Any(n => n.FromUserId == (int)o["user_id"] || n.ToUserId == (int)o["user_id"]));
			if (asking != null)
			{
				AddNotice(_state, own, GuildNotice.JoinRequest, (int)asking["user_id"], own.MasterUserId);
			}
		}

		#endregion

		#region guilds: the player

		/// <summary>{guild}: the player's guild, null when in none.</summary>
		static JsonObject GuildJoinStatus(Request _req)
		{
			GuildState guild = GuildOf(_req.State, _req.Player.UserId);
			return new JsonObject { ["guild"] = guild == null ? null : GuildEntry(_req.State, guild) };
		}

		/// <summary>{join_condition, policy, name} → {guild_list}: the active guilds of that join condition and policy whose name holds the text.</summary>
		static JsonObject GuildSearch(Request _req)
		{
			int joinCondition = _req.Int("join_condition");
			int policy = _req.Int("policy");
			string name = _req.Str("name");
			IEnumerable<GuildState> found = _req.State.Guilds.Where(g => g.Status == GuildState.Active
				&& g.JoinCondition == joinCondition && g.Policy == policy && (name.Length == 0 || g.Name.Contains(name)));
			return new JsonObject { ["guild_list"] = new JsonArray(found.Select(g => (JsonNode)GuildEntry(_req.State, g)).ToArray()) };
		}

		/// <summary>
		/// {guild_id}: asks the guild's master to let the player in (14007: broken up, 14001: already in a guild, 14008: already
		/// asked, 18011: below the guild's join condition).
		/// </summary>
		static JsonObject GuildJoinRequest(Request _req)
		{
			PlayerState player = _req.Player;
			GuildState guild = ActiveGuild(_req.State, _req.Int("guild_id"));
			if (GuildOf(_req.State, player.UserId) != null)
			{
				throw new ServerError(ErrorCode.GuildAlreadyMember, "すでにギルドに所属しています。");
			}
			if (guild.Notices.Any(n => n.Type == GuildNotice.JoinRequest && n.Status == GuildNotice.Waiting && n.FromUserId == player.UserId))
			{
				throw new ServerError(ErrorCode.GuildAlreadyRequest, "すでに加入申請を送信済みです。");
			}
			if (player.MercenaryLevel < guild.JoinCondition)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "参加条件を満たしていません。");
			}
			AddNotice(_req.State, guild, GuildNotice.JoinRequest, player.UserId, guild.MasterUserId);
			return null;
		}

		/// <summary>{join_condition, policy, name} → {guild}: a new guild with the player as its master and only member (14001: already in one).</summary>
		static JsonObject GuildCreate(Request _req)
		{
			PlayerState player = _req.Player;
			if (GuildOf(_req.State, player.UserId) != null)
			{
				throw new ServerError(ErrorCode.GuildAlreadyMember, "すでにギルドに所属しています。");
			}
			string name = _req.Str("name");
			if (name.Length == 0)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "ギルド名を入力してください。");
			}
			GuildState guild = new GuildState
			{
				Id = _req.State.Guilds.Select(g => g.Id).DefaultIfEmpty(0).Max() + 1,
				Name = name,
				JoinCondition = _req.Int("join_condition"),
				Policy = _req.Int("policy"),
				MasterUserId = player.UserId,
				Created = _req.State.Now,
				Status = GuildState.Active,
			};
			_req.State.Guilds.Add(guild);
			Join(_req.State, guild, player.UserId);
			return new JsonObject { ["guild"] = GuildEntry(_req.State, guild) };
		}

		/// <summary>{guild_id} → {guild} (14007: broken up).</summary>
		static JsonObject GuildInfoGet(Request _req)
		{
			return new JsonObject { ["guild"] = GuildEntry(_req.State, ActiveGuild(_req.State, _req.Int("guild_id"))) };
		}

		/// <summary>{join_condition, policy, name}: the master changes the player's guild's settings.</summary>
		static JsonObject GuildInfoSet(Request _req)
		{
			GuildState guild = MyGuildAsMaster(_req);
			string name = _req.Str("name");
			if (name.Length == 0)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "ギルド名を入力してください。");
			}
			guild.Name = name;
			guild.JoinCondition = _req.Int("join_condition");
			guild.Policy = _req.Int("policy");
			return null;
		}

		/// <summary>{guild_id} → {member_list}: the guild's members, in the order they joined (14007: broken up).</summary>
		static JsonObject GuildMemberList(Request _req)
		{
			GuildState guild = ActiveGuild(_req.State, _req.Int("guild_id"));
			return new JsonObject
			{
				["member_list"] = new JsonArray(guild.Members.Select(m => (JsonNode)MemberEntry(_req.State, m.UserId, m.Created)).Where(m => m != null).ToArray()),
			};
		}

		/// <summary>{receive_join_list, send_invite_list}: the join requests and invitations of the player's guild still waiting.</summary>
		static JsonObject GuildNotificationList(Request _req)
		{
			GuildState guild = MyGuild(_req);
			var waiting = WaitingNotices(_req.State).Where(n => n.Guild == guild).ToList();
			return new JsonObject
			{
				["receive_join_list"] = NoticeEntries(_req.State, waiting.Where(n => n.Notice.Type == GuildNotice.JoinRequest), true),
				["send_invite_list"] = NoticeEntries(_req.State, waiting.Where(n => n.Notice.Type == GuildNotice.Invite), false),
			};
		}

		/// <summary>
		/// {notification_ids, type}: the master accepts or denies join requests to the player's guild, or cancels its invitations.
		/// </summary>
		static JsonObject GuildNotificationRespond(Request _req)
		{
			GuildState guild = MyGuildAsMaster(_req);
			int type = _req.Int("type");
			JsonArray ids = _req.Body["notification_ids"] as JsonArray ?? new JsonArray();
			foreach (int id in ids.Select(i => (int)i))
			{
				GuildNotice notice = guild.Notices.FirstOrDefault(n => n.Id == id && n.Status == GuildNotice.Waiting);
				if (notice == null)
				{
					throw new ServerError(ErrorCode.ServiceInvalidParameter, "通知が見つかりません。");
				}
				if (notice.Type == GuildNotice.JoinRequest && (type == RespondAccept || type == RespondDeny))
				{
					AnswerJoinRequest(_req.State, guild, notice, type);
				}
				else if (notice.Type == GuildNotice.Invite && type == RespondCancel)
				{
					notice.Status = GuildNotice.Cancelled;
				}
				else
				{
					throw new ServerError(ErrorCode.ServiceInvalidParameter, "不正なパラメータです。");
				}
			}
			return null;
		}

		/// <summary>{user_id}: the master invites another player (13001: unknown, 14001: in a guild, 14014: already invited).</summary>
		static JsonObject GuildInvite(Request _req)
		{
			GuildState guild = MyGuildAsMaster(_req);
			int userId = _req.Int("user_id");
			if (Other(_req.State, userId) == null)
			{
				throw new ServerError(ErrorCode.OthersUserNotFound, "ユーザーが見つかりません。");
			}
			if (GuildOf(_req.State, userId) != null)
			{
				throw new ServerError(ErrorCode.GuildAlreadyMember, "すでにギルドに所属しています。");
			}
			if (guild.Notices.Any(n => n.Type == GuildNotice.Invite && n.Status == GuildNotice.Waiting && n.ToUserId == userId))
			{
				throw new ServerError(ErrorCode.GuildAlreadyInvite, "すでに招待しています。");
			}
			AddNotice(_req.State, guild, GuildNotice.Invite, _req.Player.UserId, userId);
			return null;
		}

		/// <summary>{user_id}: the master asks a member to take over (14005: not a member, 14008: already asked); the member answers it.</summary>
		static JsonObject GuildChangeMaster(Request _req)
		{
			GuildState guild = MyGuildAsMaster(_req);
			int userId = _req.Int("user_id");
			if (userId == guild.MasterUserId || !guild.Members.Any(m => m.UserId == userId))
			{
				throw new ServerError(ErrorCode.GuildNotMember, "ギルドのメンバーではありません。");
			}
			if (guild.Notices.Any(n => n.Type == GuildNotice.ChangeMaster && n.Status == GuildNotice.Waiting))
			{
				throw new ServerError(ErrorCode.GuildAlreadyRequest, "すでに交代依頼を送信済みです。");
			}
			AddNotice(_req.State, guild, GuildNotice.ChangeMaster, _req.Player.UserId, userId);
			return null;
		}

		/// <summary>{user_id}: the master removes a member (14012: the master, 14005: not a member).</summary>
		static JsonObject GuildMemberEliminate(Request _req)
		{
			GuildState guild = MyGuildAsMaster(_req);
			int userId = _req.Int("user_id");
			if (userId == guild.MasterUserId)
			{
				throw new ServerError(ErrorCode.GuildBecauseMaster, "ギルドマスターは除名できません。");
			}
			if (guild.Members.RemoveAll(m => m.UserId == userId) == 0)
			{
				throw new ServerError(ErrorCode.GuildNotMember, "このメンバーは既に脱退しています。");
			}
			return null;
		}

		/// <summary>The master breaks the player's guild up: no members are left and its notices are cancelled.</summary>
		static JsonObject GuildBreakup(Request _req)
		{
			GuildState guild = MyGuildAsMaster(_req);
			guild.Status = GuildState.BrokenUp;
			guild.Members.Clear();
			foreach (GuildNotice notice in guild.Notices.Where(n => n.Status == GuildNotice.Waiting))
			{
				notice.Status = GuildNotice.Cancelled;
			}
			return null;
		}

		/// <summary>
		/// The player's own notices still waiting: the join requests, invitations and changes of master it sent, and the
		/// invitations and changes of master sent to it.
		/// </summary>
		static JsonObject GuildMyNotificationList(Request _req)
		{
			int me = _req.Player.UserId;
			var waiting = WaitingNotices(_req.State).ToList();
			return new JsonObject
			{
				["send_join_list"] = NoticeEntries(_req.State, waiting.Where(n => n.Notice.Type == GuildNotice.JoinRequest && n.Notice.FromUserId == me), false),
				["send_invite_list"] = NoticeEntries(_req.State, waiting.Where(n => n.Notice.Type == GuildNotice.Invite && n.Notice.FromUserId == me), false),
				["send_changemaster_list"] = NoticeEntries(_req.State, waiting.Where(n => n.Notice.Type == GuildNotice.ChangeMaster && n.Notice.FromUserId == me), false),
				["receive_invite_list"] = NoticeEntries(_req.State, waiting.Where(n => n.Notice.Type == GuildNotice.Invite && n.Notice.ToUserId == me), true),
				["receive_changemaster_list"] = NoticeEntries(_req.State, waiting.Where(n => n.Notice.Type == GuildNotice.ChangeMaster && n.Notice.ToUserId == me), true),
			};
		}

		/// <summary>
		/// {notification_id, type}: the player cancels a notice it sent, or accepts or denies one sent to it (an invitation
		/// accepted joins the guild; a change of master accepted makes the player the master, 14016 when the master changed since).
		/// </summary>
		static JsonObject GuildMyNotificationRespond(Request _req)
		{
			int me = _req.Player.UserId;
			int id = _req.Int("notification_id");
			int type = _req.Int("type");
			var found = WaitingNotices(_req.State).FirstOrDefault(n => n.Notice.Id == id && (n.Notice.FromUserId == me || n.Notice.ToUserId == me));
			if (found.Notice == null)
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "通知が見つかりません。");
			}
			GuildState guild = found.Guild;
			GuildNotice notice = found.Notice;
			if (notice.FromUserId == me && type == RespondCancel)
			{
				notice.Status = GuildNotice.Cancelled;
			}
			else if (notice.ToUserId == me && notice.Type != GuildNotice.JoinRequest && type == RespondDeny)
			{
				notice.Status = GuildNotice.Denied;
			}
			else if (notice.ToUserId == me && notice.Type == GuildNotice.Invite && type == RespondAccept)
			{
				Join(_req.State, guild, me);
				notice.Status = GuildNotice.Accepted;
			}
			else if (notice.ToUserId == me && notice.Type == GuildNotice.ChangeMaster && type == RespondAccept)
			{
				if (guild.MasterUserId != notice.FromUserId || !guild.Members.Any(m => m.UserId == me))
				{
					notice.Status = GuildNotice.Cancelled;
					throw new ServerError(ErrorCode.GuildMasterAlreadyChanged, "ギルドマスターはすでに交代しています。");
				}
				guild.MasterUserId = me;
				notice.Status = GuildNotice.Accepted;
			}
			else
			{
				throw new ServerError(ErrorCode.ServiceInvalidParameter, "不正なパラメータです。");
			}
			return null;
		}

		/// <summary>The player leaves its guild (14005: in none, 14012: the master, who must hand over or break up).</summary>
		static JsonObject GuildWithdraw(Request _req)
		{
			GuildState guild = MyGuild(_req);
			if (guild.MasterUserId == _req.Player.UserId)
			{
				throw new ServerError(ErrorCode.GuildBecauseMaster, "ギルドマスターは脱退できません。");
			}
			guild.Members.RemoveAll(m => m.UserId == _req.Player.UserId);
			return null;
		}

		#endregion
	}
}
