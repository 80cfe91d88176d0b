using UnityEngine;

namespace API
{
	/// <summary>
	/// A P I . hunt area bonus のレスポンスデータです
	/// </summary>
	public class HuntAreaBonus {
		
		public int areaId_;
		public int bonusType_;
		public int startTime_;
		public int endTime_;
		
		/// <summary>
		/// The json must not be null. Start and end times are read as int, unlike the long dates
		/// elsewhere.
		/// </summary>
		public HuntAreaBonus(JsonData _json) {
			areaId_ = _json.GetInt("area_id");
			bonusType_ = _json.GetInt("bonus_type");
			startTime_ = _json.GetInt("start_time");
			endTime_ = _json.GetInt("end_time");
		}
	}
}
