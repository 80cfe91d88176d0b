/*
 * Caches the facility master table as a two-level map from facility type to level to that level's
 * costs, limits and output. Load reads the rows once and reuses the cache afterward, and ReLoad
 * empties and rebuilds it. GetFacilityTable and GetFacilityData read through Load, so any lookup
 * triggers the first load.
 */
using System.Collections.Generic;

// 施設マスタ管理クラス
public class MasterFacilityData
{
	public enum TYPE
	{
		HOME = 1,
		SAFE = 2,
		FOOD_STORAGE = 3,
		LOAD_MASTER = 4,
		SAWMILL = 5,
		FARM = 6,
		HOT_SPRING = 7,
		TRAINING = 8,
		SMITHY = 9,
		GUILD = 10,
	}

	public enum MasterParam
	{
		id,
		type,
		level,
		req_money,
		req_stuff,
		req_time,
		req_home_level,
		food_max_plus,
		money_max_plus,
		ownunit_max_plus,
		production_volume,
		production_limit,
		shortcut_cost,
	}

	/// <summary>
	/// The outer key is TYPE and the inner key is level; the map stays null until the first Load.
	/// </summary>
	private static Dictionary<TYPE, Dictionary<int, MasterFacilityData>> master_;

	public TYPE type_;
	public int level_;
	public int reqMoney_;
	public int reqStuff_;
	public int reqTime_;
	public int reqHomeLevel_;
	public int maxFood_;
	public int maxGold_;
	public int maxUnit_;
	public int productionVolume_;
	public int productionLimit_;
	public int shortcutCost_;

	// constructor
	public MasterFacilityData(ContentValues values)
	{
		// A null row or a null column set leaves every field at its default.
		if(values==null || values.Values == null){
			return;
		}
		// Each column must hold a boxed int, because unboxing any other numeric type throws.
		type_ = (TYPE)(int)values.Values[MasterParam.type.ToString()];
		level_ = (int)values.Values[MasterParam.level.ToString()];
		reqMoney_ = (int)values.Values[MasterParam.req_money.ToString()];
		reqStuff_ = (int)values.Values[MasterParam.req_stuff.ToString()];
		reqTime_ = (int)values.Values[MasterParam.req_time.ToString()];
		reqHomeLevel_ = (int)values.Values[MasterParam.req_home_level.ToString()];
		maxFood_ = (int)values.Values[MasterParam.food_max_plus.ToString()];
		maxGold_ = (int)values.Values[MasterParam.money_max_plus.ToString()];
		maxUnit_ = (int)values.Values[MasterParam.ownunit_max_plus.ToString()];
		productionVolume_ = (int)values.Values[MasterParam.production_volume.ToString()];
		productionLimit_ = (int)values.Values[MasterParam.production_limit.ToString()];
		shortcutCost_ = (int)values.Values[MasterParam.shortcut_cost.ToString()];
	}

	// 施設マスタデータロード
	public static Dictionary<TYPE, Dictionary<int, MasterFacilityData>> Load()
	{
		if (master_ == null) {
			master_ = new Dictionary<TYPE, Dictionary<int, MasterFacilityData>>();
			// Every TYPE gets an empty level map up front. This lets SetTableItem index master_ by
			// type without a check, and types with no rows still return an empty map.
			foreach( TYPE _type in System.Enum.GetValues(typeof(TYPE))){
				master_[_type] = new Dictionary<int, MasterFacilityData>();
			}
			List<ContentValues> valuesList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_facility);
			for(int i=0; i<valuesList.Count;i++){
				if(valuesList[i] == null){
					continue;
				}
				MasterFacilityData masterData = new MasterFacilityData(valuesList[i]);
				SetTableItem(masterData);
			}
		}
		return master_;
	}

	// 再読み込み
	public static Dictionary<TYPE, Dictionary<int, MasterFacilityData>> ReLoad()
	{
		if(master_ != null)
		{
			// Clears the existing inner and outer maps in place, so dictionaries handed out
			// earlier become empty rather than keeping old rows.
			foreach(KeyValuePair<TYPE, Dictionary<int, MasterFacilityData> > pair in master_){
				if(pair.Value == null){
					continue;
				}
				pair.Value.Clear ();
			}
			master_.Clear ();
		}
		master_ = null;
		return Load ();
	}

	private static void SetTableItem(MasterFacilityData _data)
	{
		TYPE _type = _data.type_;
		Dictionary<int, MasterFacilityData> typeDictionary = master_[_type];
		// A later row with the same type and level replaces the earlier one.
		typeDictionary[_data.level_] = _data;
	}

	public static Dictionary<int, MasterFacilityData> GetFacilityTable( TYPE _type )
	{
		Dictionary<TYPE, Dictionary<int, MasterFacilityData>> table = Load ();
		// Since Load pre-fills every defined type, this check fails only for a value outside TYPE,
		// which is logged and returns null.
		if(table.ContainsKey(_type)){
			return table[_type];
		}
		else {	TraceLogUtility.Log (_type + " " + table.Count);
		}
		return null;
	}

	// 施設マスタデータ取得
	public static MasterFacilityData GetFacilityData( TYPE _type, int _level )
	{
		Dictionary<int, MasterFacilityData> typeDictionary = GetFacilityTable(_type);
		if(typeDictionary != null && typeDictionary.ContainsKey(_level)){
			return typeDictionary[_level];
		}
		return null;
	}
}
