/*
 * Fills a guild record from a JSON object and converts the created Unix value to a DateTime; a
 * null object leaves all fields at their defaults.
 */
using UnityEngine;

namespace API
{
	/// <summary>
	/// guild 情報
	/// </summary>
	public class Guild {
	
		public int id_;							// ギルドid
		public string name_;					// ギルド名
		public int joinCondition_;				// 参加条件
		public int policy_;						// 方針
		public int masterUserId_;				// ギルドマスターuid
		public System.DateTime created_;		// 作成日
		public int status_;						// ギルド状態
		public int unitId_;						// ギルドユニットID
		
		public Guild(JsonData _json) {
			if (_json != null) {
				id_ = _json.GetInt("id");
				name_ = _json.GetString("name");
				joinCondition_ = _json.GetInt("join_condition");
				policy_ = _json.GetInt("policy");
				masterUserId_ = _json.GetInt("master_user_id");
				created_ = CommonUtility.UnixToDate(_json.GetLong("created"));
				status_ = _json.GetInt("status");

				// unit_id is read on its own, so a failure there is logged and becomes 0 instead
				// of ending the whole parse.
				try {
					unitId_ = _json.GetInt ("unit_id");
				
				} catch (System.Exception ex) {
					TraceLogUtility.Log ("parse error unit_id:" + ex.ToString ());
					unitId_ = 0;
				}
			}
		}
	}
}
