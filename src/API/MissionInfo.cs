/*
 * Reads one mission definition from JSON: display text, ordering, open period, completion rule and
 * reward. The start and end dates are kept both as DateTime and as raw Unix values, and the
 * comma-separated week string becomes an int array.
 */
using UnityEngine;

namespace API
{
	public class MissionInfo {
	
		public string name_;					// 名前
		public string description_;				// 説明
		public int type_;						// 種類
		public int category_;					// カテゴリ
		public int sortNum_;					// 表示順、小さい方から上に表示
		public System.DateTime startDate_;		// 公開開始日
		public System.DateTime endDate_;		// 公開終了日
		public int ruleDetail1_;				// on→条件１
		public int ruleDetail2_;				// on→条件２
		public int ruleNum_;					// 条件数量
		public int rewardType_;					// 報酬種別
		public int rewardId_;					// 報酬ID
		public int rewardOption1_;				// 報酬種別option
		public int rewardOption2_;				// 報酬ID option
		public int rewardVolume_;				// 報酬数量
		public long startDateValue_; 
		public long endDateValue_; 
		public int[] week_;                     // 週に設定した配列 
		
		public MissionInfo(JsonData _json) {
			if (_json != null) {
				name_ = _json.GetString("name");
				description_ = _json.GetString("description");
				type_ = _json.GetInt("type");
				category_ = _json.GetInt("category");
				sortNum_ = _json.GetInt("sort_num");
				startDate_ = CommonUtility.UnixToDate(_json.GetLong("start_date"));
				endDate_ = CommonUtility.UnixToDate(_json.GetLong("end_date"));
				ruleDetail1_ = _json.GetInt("rule_detail1");
				ruleDetail2_ = _json.GetInt("rule_detail2");
				ruleNum_ = _json.GetInt("rule_num");
				rewardType_ = _json.GetInt("reward_type");
				rewardId_ = _json.GetInt("reward_id");
				rewardOption1_ = _json.GetInt("reward_option1");
				rewardOption2_ = _json.GetInt("reward_option2");
				rewardVolume_ = _json.GetInt("reward_volume");
				// These are read again from the same keys as the dates above, so startDateValue_
				// and startDate_ hold the same instant in two forms.
				startDateValue_ = _json.GetLong("start_date");
				endDateValue_ = _json.GetLong("end_date");
				// A week string such as "1,3,5" becomes [1, 3, 5]. Null or empty leaves week_
				// null, and an empty or non-numeric piece, as in "1,,3", makes int.Parse throw out
				// of the constructor.
				string weekData = _json.GetString("week");
                    if ( !string.IsNullOrEmpty(weekData) ) {   
                        string[] weekArr = weekData.Split( ',' );
                        if( null != weekArr && weekArr.Length > 0 ) {
                            week_ = new int[ weekArr.Length ];
                            for( int i= 0; i<weekArr.Length; i++ ) {
                                week_[i] = int.Parse( weekArr[i] );
                            }
                        } else {
                            week_ = null;
                        }
                    } else {
                        week_ = null;
                    }
			}
		}
	}
}
