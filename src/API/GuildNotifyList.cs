/*
 * Parses the guild-side response into join requests received and invites sent. It uses the same
 * null-on-missing array readers as the per-user list and reuses GuildNotifySendInvite for the
 * invites.
 */
using UnityEngine;

namespace API
{
	/// <summary>
	/// A P I . guild notify list のレスポンスデータです
	/// </summary>
	public class GuildNotifyList {
		
		public GuildNotifyReceiveJoin[] receiveJoinList_;	// 受信した参加依頼
		public GuildNotifySendInvite[] sendInviteList_;		// 送信した招待依頼
		
		// constructor
		public GuildNotifyList(JsonData _json) {
			
			receiveJoinList_ = ReadGuildNotifyReceiveJoins(_json);
			sendInviteList_ = ReadGuildNotifySendInvites(_json);
		}
		
		/// <summary>
		/// Reads receive_join_list; null input or a missing array gives null, and an empty array
		/// gives a zero-length result.
		/// </summary>
		public GuildNotifyReceiveJoin[] ReadGuildNotifyReceiveJoins(JsonData _json) {
			
			if (_json != null) {
				JsonData[] jsonData = _json.GetJsonArray("receive_join_list");
				if (jsonData != null) {
					GuildNotifyReceiveJoin[] gnrjs = new GuildNotifyReceiveJoin[jsonData.Length];
					for(int i = 0; i < jsonData.Length; i++)
					{
						gnrjs[i] = new GuildNotifyReceiveJoin(jsonData[i]);
					}
					return gnrjs;
				}
			}
			return null;
		}
		
		public GuildNotifySendInvite[] ReadGuildNotifySendInvites(JsonData _json) {
			
			if (_json != null) {
				JsonData[] jsonData = _json.GetJsonArray("send_invite_list");
				if (jsonData != null) {
					GuildNotifySendInvite[] gnsjs = new GuildNotifySendInvite[jsonData.Length];
					for(int i = 0; i < jsonData.Length; i++)
					{
						gnsjs[i] = new GuildNotifySendInvite(jsonData[i]);
					}
					return gnsjs;
				}
			}
			return null;
		}
	}
	
	public class GuildNotifyReceiveJoin {
		
		public int id_;							// 参加依頼id
		public System.DateTime created_;		// 作成日
		public GuildMember fromUser_;			// 発行元情報
		
		public GuildNotifyReceiveJoin(JsonData _json) {
			
			id_ = _json.GetInt("id");
			created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
			// fromUser_ is always created here. If from_user is absent, GuildMember receives null
			// and keeps its default fields, so fromUser_ is non-null but empty.
			fromUser_ = new GuildMember(_json.GetJson("from_user"));
		}
	}
}
