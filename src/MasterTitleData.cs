/*
 * Caches title rows from the war title table, keyed by id; Load builds the cache once, and Reload
 * empties it and rebuilds it.
 */
using System.Collections.Generic;

/************************************************
 称号データ
************************************************/
public class MasterTitleData {
	public enum MasterParam {
		id,
		name,
		desc,
	}
	
	public static Dictionary<int, MasterTitleData> master_;
	public int id_;
	public string name_;
	public string desc_;

	public MasterTitleData(JsonData _json) {
		id_ = _json.GetInt(MasterParam.id.ToString());
		name_ = _json.GetString(MasterParam.name.ToString());
		desc_ = _json.GetString(MasterParam.desc.ToString());
	}
	
	public MasterTitleData(ContentValues _values) {
		// Each column is read only if it is present, so a missing column leaves that field at its
		// default, including an id of 0.
		if(_values.Values.ContainsKey(MasterParam.id.ToString())) {
			id_ = (int)_values.Values[MasterParam.id.ToString()];
		}

		if(_values.Values.ContainsKey(MasterParam.name.ToString())) {
			name_ = (string)_values.Values[MasterParam.name.ToString()];
		}
		
		if(_values.Values.ContainsKey(MasterParam.desc.ToString())) {
			desc_ = (string)_values.Values[MasterParam.desc.ToString()];
		}
	}
	
	public static Dictionary<int, MasterTitleData> Load()
	{
		if(master_ == null) {
			master_ = new Dictionary<int, MasterTitleData>();
			List<ContentValues> values = MasterAccess.SelectTableAll (MasterAccess.TABLE_NAME_war_title);
			
			foreach(var val in values) {
				MasterTitleData data = new MasterTitleData(val);
				// Add throws on a repeated id, and the exception leaves the cache partly filled.
				master_.Add (data.id_, data);
			}
		}
		return master_;
	}
	
	public static Dictionary<int, MasterTitleData> Reload() {
		if(master_ != null) {
			master_.Clear();
		}
		
		master_ = null;
		
		return Load();
	}
}
