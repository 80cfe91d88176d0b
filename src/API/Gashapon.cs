/*
 * Reads one gashapon entry from a JSON object: its display text, an optional availability window,
 * the cost type, the costs for single, ten, first and day-first draws, and the bonus and
 * first-draw flags. The type and bonus-type integers go through lookup helpers that fall back to a
 * default for unknown values, while the cost type is cast directly.
 */
using UnityEngine;
using System;

namespace API
{
	public class GashaponData {

		public enum BONUSTYPE{
			NONE,
			SR,
			SSR,
			LE
		}

		public enum COSTTYPE{
			FriendPoint = 1,
			Stone
		}

		public enum TYPE{
			Normal = 1,
			Limited,
			Event
		}

		public int id_;
		public TYPE type_;
		public int sort_;
		public string name_;
		public string description_;
		public string bannerName_;
		public DateTime? available_start_;
		public DateTime? available_end_;
		public COSTTYPE cost_type_;
		public int cost_one_;
		public int cost_ten_;
		public int cost_first_one_;
		public int cost_first_ten_;
		public int cost_dayFirst_one_;
		public int noticeId_;
		public bool bonus_;
		public BONUSTYPE bonus_type_;
		public bool first_one_;
		public bool first_ten_;
		public bool dayFirst_one_;

		public GashaponData(JsonData _json) {
			if (_json != null) {
				id_ = _json.GetInt("gashapon_id");
				type_ = IntToType(_json.GetInt("type"));
				sort_ = _json.GetInt("sort_id");
				name_ = _json.GetString("name");
				description_ = _json.GetString("description");
				bannerName_ = _json.GetString("banner_name");
				// A start or end value of 0 leaves the nullable date unset, so null stands for no
				// bound on that side of the window.
				long start = _json.GetLong("start_date");
				if (start != 0) available_start_ = CommonUtility.UnixToDate(start);
				long end = _json.GetLong("end_date");
				if (end != 0) available_end_ = CommonUtility.UnixToDate(end);
				// This cast has no range check, so an unlisted number such as 5 is kept as an
				// unnamed COSTTYPE value.
				cost_type_ = (COSTTYPE)_json.GetInt("cost_type");
				cost_one_ = _json.GetInt("cost_one");
				cost_ten_ = _json.GetInt("cost_ten");
				cost_first_one_ = _json.GetInt("cost_first_one");
				cost_first_ten_ = _json.GetInt("cost_first_ten");
				cost_dayFirst_one_ = _json.GetInt("cost_dayfirst_one");
				noticeId_ = _json.GetInt("notice");
				bonus_ = _json.GetBool("bonus");
				bonus_type_ = IntToBonusType(_json.GetInt("bonus_type"));
				first_one_ = _json.GetBool("first_one");
				first_ten_ = _json.GetBool("first_ten");
				dayFirst_one_ = _json.GetBool("dayfirst_one");
			}
		}
		/// <summary>
		/// Compares the integer with each declared value: 2 gives SSR, and an unlisted value such
		/// as 7 falls back to NONE.
		/// </summary>
		private static BONUSTYPE IntToBonusType(int _type){
			foreach (BONUSTYPE e in Enum.GetValues(typeof(BONUSTYPE))) {
				if (_type == (int) e ) return e;
			}
			return BONUSTYPE.NONE;
		}
		/// <summary>
		/// Does the same lookup for TYPE: 3 gives Event, and 0 or any other unlisted value falls
		/// back to Normal.
		/// </summary>
		private static TYPE IntToType(int _type){
			foreach (TYPE e in Enum.GetValues(typeof(TYPE))) {
				if (_type == (int) e ) return e;
			}
			return TYPE.Normal;
		}
	}
}
