/*
 * Parses the response that lists a user's pending guild requests into five arrays: join, invite
 * and master-transfer requests the user sent, and invite and master-transfer requests the user
 * received. The constructor calls one reader per array. Every reader fetches its named JSON array,
 * builds one item per element in order, and returns null when the response or the array is
 * missing. Each item reads an id, a guild id and a created date, and wraps the other user in a
 * GuildMember when that entry is present.
 */
using UnityEngine;

namespace API
{
	/// <summary>
	/// A P I . guild my notify list のレスポンスデータです
	/// </summary>
	public class GuildMyNotifyList {
		
		public GuildNotifySendJoin[] sendJoinList_;					// 送信した参加依頼
		public GuildNotifySendInvite[] sendInviteList_;				// 送信した招待依頼
		public GuildNotifySendChangeMaster[] sendChangeMasterList_; // 送信したマスター移譲依頼
		public GuildNotifyReceiveInvite[] receiveInviteList_;		// 受信した招待依頼
		public GuildNotifyReceiveChangeMaster[] receiveChangeMasterList_;		// 受信したマスター移譲依頼
		
		// constructor
		public GuildMyNotifyList(JsonData _json) {
			
			// Each list is read on its own, so a missing key makes only that list null. Callers
			// must null-check every field, because an absent list is null while an empty JSON
			// array gives a zero-length array.
			sendJoinList_ = ReadGuildNotifySendJoins(_json);
			sendInviteList_ = ReadGuildNotifySendInvites(_json);
			sendChangeMasterList_ = ReadGuildNotifySendChangeMasters(_json);
			receiveInviteList_ = ReadGuildNotifyReceiveInvites(_json);
			receiveChangeMasterList_ = ReadGuildNotifyReceiveChangeMasters(_json);
		}
		
		/// <summary>
		/// Returns an array the same length as send_join_list, with element i built from JSON
		/// element i; null input or a missing list returns null.
		/// </summary>
		public GuildNotifySendJoin[] ReadGuildNotifySendJoins(JsonData _json) {
			
			if (_json != null) {
				JsonData[] jsonData = _json.GetJsonArray("send_join_list");
				if (jsonData != null) {
					GuildNotifySendJoin[] gnsjs = new GuildNotifySendJoin[jsonData.Length];
					for(int i = 0; i < jsonData.Length; i++)
					{
						gnsjs[i] = new GuildNotifySendJoin(jsonData[i]);
					}
					return gnsjs;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Follows the same pattern over send_invite_list and keeps the response's element order.
		/// </summary>
		public GuildNotifySendInvite[] ReadGuildNotifySendInvites(JsonData _json) {
			
			if (_json != null) {
				JsonData[] jsonData = _json.GetJsonArray("send_invite_list");
				if (jsonData != null) {
					GuildNotifySendInvite[] gnsis = new GuildNotifySendInvite[jsonData.Length];
					for(int i = 0; i < jsonData.Length; i++)
					{
						gnsis[i] = new GuildNotifySendInvite(jsonData[i]);
					}
					return gnsis;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Follows the same pattern over send_changemaster_list and produces
		/// GuildNotifySendChangeMaster items.
		/// </summary>
		public GuildNotifySendChangeMaster[] ReadGuildNotifySendChangeMasters(JsonData _json) {
			
			if (_json != null) {
				JsonData[] jsonData = _json.GetJsonArray("send_changemaster_list");
				if (jsonData != null) {
					GuildNotifySendChangeMaster[] gnscms = new GuildNotifySendChangeMaster[jsonData.Length];
					for(int i = 0; i < jsonData.Length; i++)
					{
						gnscms[i] = new GuildNotifySendChangeMaster(jsonData[i]);
					}
					return gnscms;
				}
			}
			return null;
		}

		/// <summary>
		/// Follows the same pattern over receive_invite_list; received items hold the sender in
		/// fromUser_ instead of a recipient.
		/// </summary>
		public GuildNotifyReceiveInvite[] ReadGuildNotifyReceiveInvites(JsonData _json) {
			
			if (_json != null) {
				JsonData[] jsonData = _json.GetJsonArray("receive_invite_list");
				if (jsonData != null) {
					GuildNotifyReceiveInvite[] gnscms = new GuildNotifyReceiveInvite[jsonData.Length];
					for(int i = 0; i < jsonData.Length; i++)
					{
						gnscms[i] = new GuildNotifyReceiveInvite(jsonData[i]);
					}
					return gnscms;
				}
			}
			return null;
		}

		/// <summary>
		/// Follows the same pattern over receive_changemaster_list.
		/// </summary>
		public GuildNotifyReceiveChangeMaster[] ReadGuildNotifyReceiveChangeMasters(JsonData _json) {
			
			if (_json != null) {
				JsonData[] jsonData = _json.GetJsonArray("receive_changemaster_list");
				if (jsonData != null) {
					GuildNotifyReceiveChangeMaster[] gnscms = new GuildNotifyReceiveChangeMaster[jsonData.Length];
					for(int i = 0; i < jsonData.Length; i++)
					{
						gnscms[i] = new GuildNotifyReceiveChangeMaster(jsonData[i]);
					}
					return gnscms;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// Holds one join request the user sent. The constructor reads from its JSON element without a
	/// check, so the element must be non-null.
	/// </summary>
	public class GuildNotifySendJoin {
		
		public int id_;							// 参加依頼id
		public int guildId_;					// ギルドid
		public System.DateTime created_;		// 作成日
		public GuildMember toUser_;				// 宛先情報
		
		public GuildNotifySendJoin(JsonData _json) {
			
			id_ = _json.GetInt("id");
			guildId_ = _json.GetInt("guild_id");
			created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
			// to_user is optional: when it is absent, toUser_ stays null, so readers must check it
			// before use.
			JsonData toUser = _json.GetJson("to_user");
			if (toUser != null) {
				toUser_ = new GuildMember(toUser);
			}
		}
	}
	
	/// <summary>
	/// Holds one invite the user sent, parsed the same way as a sent join request.
	/// </summary>
	public class GuildNotifySendInvite {
		
		public int id_;							// 招待依頼id
		public int guildId_;					// ギルドid
		public System.DateTime created_;		// 作成日
		public GuildMember toUser_;				// 宛先情報
		
		public GuildNotifySendInvite(JsonData _json) {
			
			id_ = _json.GetInt("id");
			guildId_ = _json.GetInt("guild_id");
			created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
			JsonData toUser = _json.GetJson("to_user");
			if (toUser != null) {
				toUser_ = new GuildMember(toUser);
			}
		}
	}
	
	/// <summary>
	/// Holds one master-transfer request the user sent, with the recipient in toUser_.
	/// </summary>
	public class GuildNotifySendChangeMaster {
		
		public int id_;							// 招待依頼id
		public int guildId_;					// ギルドid
		public System.DateTime created_;		// 作成日
		public GuildMember toUser_;				// 宛先情報
		
		public GuildNotifySendChangeMaster(JsonData _json) {
			
			id_ = _json.GetInt("id");
			guildId_ = _json.GetInt("guild_id");
			created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
			JsonData toUser = _json.GetJson("to_user");
			if (toUser != null) {
				toUser_ = new GuildMember(toUser);
			}
		}
	}

	/// <summary>
	/// Holds one invite the user received; when from_user is missing, fromUser_ stays null.
	/// </summary>
	public class GuildNotifyReceiveInvite {
		
		public int id_;							// 招待依頼id
		public int guildId_;					// ギルドid
		public System.DateTime created_;		// 作成日
		public GuildMember fromUser_;			// 発行元情報
		
		public GuildNotifyReceiveInvite(JsonData _json) {
			
			id_ = _json.GetInt("id");
			guildId_ = _json.GetInt("guild_id");
			created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
			JsonData fromUser = _json.GetJson("from_user");
			if (fromUser != null) {
				fromUser_ = new GuildMember(fromUser);
			}
		}
	}
	
	/// <summary>
	/// Holds one master-transfer request the user received, parsed the same way as a received
	/// invite.
	/// </summary>
	public class GuildNotifyReceiveChangeMaster {
		
		public int id_;							// 招待依頼id
		public int guildId_;					// ギルドid
		public System.DateTime created_;		// 作成日
		public GuildMember fromUser_;			// 発行元情報
		
		public GuildNotifyReceiveChangeMaster(JsonData _json) {
			
			id_ = _json.GetInt("id");
			guildId_ = _json.GetInt("guild_id");
			created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
			JsonData fromUser = _json.GetJson("from_user");
			if (fromUser != null) {
				fromUser_ = new GuildMember(fromUser);
			}
		}
	}
}
