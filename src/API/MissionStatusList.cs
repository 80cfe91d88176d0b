/*
 * Pairs one mission's progress, status and deadline with its nested mission definition.
 */
using UnityEngine;

namespace API
{
	public class MissionStatusList {
	
		public int missionId_;					// missionid
		public int status_;						// ミッションステータス
		public int currentNum_;					// 現在数量
		public System.DateTime limitDate_;		// クエスト達成期限
		public MissionInfo missionInfo_;		// ミッション基本データ
		
		public MissionStatusList(JsonData _json) {
			if (_json != null) {
				missionId_ = _json.GetInt("mission_id");
				status_ = _json.GetInt("status");
				currentNum_ = _json.GetInt("current_num");
				limitDate_ = CommonUtility.UnixToDate(_json.GetLong("limit_date"));
				// MissionInfo accepts null and keeps its defaults, so missionInfo_ is set whenever
				// _json is non-null, even when there is no mission_info entry.
				missionInfo_ = new MissionInfo(_json.GetJson("mission_info"));
			}
		}
	}
}
