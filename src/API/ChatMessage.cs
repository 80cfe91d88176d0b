/*
 * Builds one chat message from a JSON object and turns the send_datetime Unix value into a
 * DateTime; a null object leaves every field at its default.
 */
using UnityEngine;

namespace API
{
	public class ChatMessage {
			
		public int id_;							// Id
		public string fromUserName_;			// 送信元ユーザー名
		public int messageNumber_;				// messageMaster直結の有効なmessage_id
		public System.DateTime sendDate_;		// 送信日
		
		public ChatMessage(JsonData _json) {
			if (_json != null) {
				id_ = _json.GetInt("id");
				fromUserName_ = _json.GetString("from_user_name");
				messageNumber_ = _json.GetInt("msg_num");
				sendDate_ = CommonUtility.UnixToDate(_json.GetLong("send_datetime"));
			}
		}
	}
}
