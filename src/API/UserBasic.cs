/*
 * Reads the user's basic profile and settings from JSON and also passes the same JSON to
 * UserDataManager, so building this object updates that shared user state.
 */
using UnityEngine;

namespace API
{
	public class UserBasicData {
		public string name_;
		public string search_key_;
		public string coupon_key_;
		public string contact_key_;
		public int progress_status_;
		public int push_notice_flag_;
		public string client_setting_;
		public int friendly_ownunit_id_;
	
		public UserBasicData(JsonData _json) {
			if (_json != null) {
				name_ = _json.GetString("name");
				search_key_ = _json.GetString("search_key");
				coupon_key_ = _json.GetString("coupon_key");
				contact_key_ = _json.GetString("contact_key");
				progress_status_ = _json.GetInt("progress_status");
				push_notice_flag_ = _json.GetInt("push_notice_flag");
				client_setting_ = _json.GetString("client_setting");
				friendly_ownunit_id_ = _json.GetInt("friendly_ownunit_id");

				// Runs only for a non-null object, after the fields above are filled.
				UserDataManager.instance.SetUserBasic(_json);
			}
		}
	}
}
