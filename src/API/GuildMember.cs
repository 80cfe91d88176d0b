/*
 * Fills one guild member's profile, guild link and access times from a JSON object; the notify
 * classes reuse it for their to_user and from_user entries.
 */
using UnityEngine;

namespace API
{
	public class GuildMember {
	
		public int id_;							// user_id
		public string userName_;				// ユーザ名
		public int mercenaryLevel_;				// 司令官ランク
		public int unitId_;						// ユニットID
		public int unitLevel_;					// ユニットレベル
		public System.DateTime lastAccess_;		// 最終アクセス日時
		public int color_;						// 色
		public int fitmentId_;					// 装飾ID
		public int guildId_;					// ギルドID
		public string guildName_;				// ギルド名
		public string searchKey_;				// 検索キー
		public System.DateTime created_;		// 作成日
		
		public GuildMember(JsonData _json) {
			if (_json != null) {
				id_ = _json.GetInt("id");
				userName_ = _json.GetString("user_name");
				mercenaryLevel_ = _json.GetInt("mercenary_level");
				unitId_ = _json.GetInt("unit_id");
				unitLevel_ = _json.GetInt("unit_level");
				lastAccess_ = CommonUtility.UnixToDate(_json.GetLong("last_access"));
				color_ = _json.GetInt("color");
				fitmentId_ = _json.GetInt("fitment_id");
				guildId_ = _json.GetInt("guild_id");
				guildName_ = _json.GetString("guild_name");
				searchKey_ = _json.GetString("search_key");

				// The created timestamp is parsed inside its own try, so a bad or missing value is
				// only logged. In that case created_ keeps default(DateTime), and the fields read
				// above stay filled.
				try {
					created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
				
				} catch (System.Exception ex) {
					TraceLogUtility.Log ("parse error created_:" + ex.ToString ());
				}
			}
		}
	}
}
