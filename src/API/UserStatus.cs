/*
 * Reads the user's resource counters, progress and tutorial state from the nested user_status
 * object of a response, plus two optional top-level values.
 */
using UnityEngine;

namespace API
{
	public class UserStatusData {
		public int play_status_;
		public int stamina_;
		public int stamina_max_;
		public int friend_point_;
		public int food_;
		public int food_max_;
		public int money_;
		public int money_max_;
		public int sstone_;
		public int sstone_free_;
		public int sstone_paid_;
		public int ownunit_max_;
		public int facilitySutff_;
		public int mercenary_exp_;
		public int mercenary_level_;
		/// <summary>
		/// Holds the full_recovery_datetime value, stored as an int.
		/// </summary>
		public int stamina_time_;
		public int tutorial_status_;
		public int tutorial_flag_;
		public int war_phase_status_;
		public static readonly int IS_GET_WAR_INFO = 1;
	
		public UserStatusData(JsonData _json) {
			// _json must be non-null. When it has no user_status key, every field stays 0,
			// including the two top-level values below.
			if (_json.IsKey("user_status")) {
				JsonData userStatusJsonData = _json.GetJson("user_status");
				play_status_ = userStatusJsonData.GetInt("play_status");
				stamina_ = userStatusJsonData.GetInt("stamina");
				stamina_max_ = userStatusJsonData.GetInt("stamina_max");
				friend_point_ = userStatusJsonData.GetInt("friend_point");
				food_ = userStatusJsonData.GetInt("food");
				food_max_ = userStatusJsonData.GetInt("food_max");
				money_ = userStatusJsonData.GetInt("money");
				money_max_ = userStatusJsonData.GetInt("money_max");
				sstone_ = userStatusJsonData.GetInt("sstone");
				sstone_free_ = userStatusJsonData.GetInt("sstone_free");
				sstone_paid_ = userStatusJsonData.GetInt("sstone_paid");
				ownunit_max_ = userStatusJsonData.GetInt("ownunit_max");
				facilitySutff_ = userStatusJsonData.GetInt("facility_stuff");
				mercenary_exp_ = userStatusJsonData.GetInt("mercenary_exp");
				mercenary_level_ = userStatusJsonData.GetInt("mercenary_level");
				tutorial_status_ = userStatusJsonData.GetInt("tutorial_status");
				tutorial_flag_ = userStatusJsonData.GetInt("tutorial_flag");
				// full_recovery_datetime and war_phase_status are read from the outer object, not
				// from user_status, and only when their keys exist; otherwise they stay 0.
				if(_json.IsKey("full_recovery_datetime"))
					stamina_time_ = _json.GetInt("full_recovery_datetime");
				if(_json.IsKey("war_phase_status"))
					war_phase_status_ = _json.GetInt("war_phase_status");
			}
		}
	}
}
