/*
 * Restores a wave snapshot from JSON. It reads the cached party units from "units", an optional
 * friend unit from "friend", MP, time, and the passive and drop strings. Clear only drops the unit
 * references; the other fields keep their values.
 */
namespace Battle{
	public class WaveDataLog{
		public API.CashUnit friendCash_;
		public API.CashUnit[] partyCashList_;
		public int mp_;
		public int time_;
		public string passiveData_;
		public string dropData_;
		
		public WaveDataLog(){
		}
		
		public void Parse(string _str){
			JsonData jd = new JsonData();
			jd.Parse(_str);

			JsonData[] unitList = jd.GetJsonArray("units");
			if(unitList != null){
				// The array is sized to match "units", and each element is parsed by
				// API.CashUnit.Parse.
				partyCashList_ = new API.CashUnit[unitList.Length];
				for(int i = 0; i < unitList.Length; ++i){
					JsonData json = unitList[i];
					API.CashUnit temp = API.CashUnit.Parse(json);
					partyCashList_[i] = temp;
				}
			}
			JsonData friend = jd.GetJson("friend");
			// When "friend" is missing, friendCash_ keeps its current value.
			if(friend != null){
				friendCash_ = API.CashUnit.Parse(friend);
			}
			mp_ = jd.GetInt("mp");
			// Time is read as an int here, unlike the float time in SaveDataLog.
			time_ = jd.GetInt("time");
			passiveData_ = jd.GetString("passive_data");
			dropData_ = jd.GetString("drop_count");
		}
		
		public void Clear(){
			friendCash_ = null;
			if(partyCashList_ != null){
				for(int i = 0; i < partyCashList_.Length; ++i){
					partyCashList_[i] = null;
				}
				partyCashList_ = null;
			}
		}
	}
}
