/*
 * Caches scenario face rows keyed by image name, each holding an id and face x and y values. Load
 * builds the cache from the face table on first use, ReLoad rebuilds it, and GetFaceData looks up
 * one image name.
 */
using System.Collections.Generic;

// シナリオの顔データを扱うクラス
public class MasterScenarioFace {
	public enum MasterParam {
		id,
		image_name,
		face_x,
		face_y,
	}
	
	public static Dictionary<string, MasterScenarioFace> master_ = null;
	public int id_;
	public string image_name_;
	public int faceX_;
	public int faceY_;

	public MasterScenarioFace(JsonData _json)	{
		if(_json != null) {	
			id_ = _json.GetInt(MasterParam.id.ToString());
			image_name_ = _json.GetString(MasterParam.image_name.ToString());
			faceX_ = _json.GetInt(MasterParam.face_x.ToString());
			faceY_ = _json.GetInt(MasterParam.face_y.ToString());
		}
	}

	/// <summary>
	/// Used by Load. A null argument or Values map leaves every field at its default; otherwise id
	/// and the face coordinates are unboxed straight to int.
	/// </summary>
	public MasterScenarioFace(ContentValues _values)	{
		if(_values != null && _values.Values != null)	{
			id_ = (int)_values.Values[MasterParam.id.ToString()];
			image_name_ = (string)_values.Values[MasterParam.image_name.ToString()];
			faceX_ = (int)_values.Values[MasterParam.face_x.ToString()];
			faceY_ = (int)_values.Values[MasterParam.face_y.ToString()];
		}
	}
	
	/* マスタロード */
	public static Dictionary<string, MasterScenarioFace> Load() {
		if( master_ == null ) 
		{
			master_ = new Dictionary<string, MasterScenarioFace>();
			List<ContentValues> values = MasterAccess.SelectTableAll( MasterAccess.TABLE_NAME_scenario_face );
			foreach(var item in values)
			{
				MasterScenarioFace data = new MasterScenarioFace(item);
				string imgName = data.image_name_;
				// Rows with an empty image name are skipped because the name is the key; a
				// repeated name keeps the last row.
				if(string.IsNullOrEmpty(imgName) == false) {
					master_[imgName] = data;
				}
			}
		}	
		return master_;
	}
	
	/* リロード */
	public static Dictionary<string, MasterScenarioFace> ReLoad() {
		if( master_ != null ) {
			master_.Clear();
		}
		
		master_ = null;

		return Load ();
	}

	/*
 	 * 顔データを取得
 	 */
	public static MasterScenarioFace GetFaceData(string _imageName) {
		
		MasterScenarioFace ret = null;
		
		// A null or empty name returns null without loading the table. Otherwise the table loads
		// on demand, and an unknown name also returns null.
		if(string.IsNullOrEmpty(_imageName) == false){
			
			Dictionary<string, MasterScenarioFace> table = Load();
			if(table != null && table.ContainsKey(_imageName)){
				ret = table[_imageName];
			}
		}
		return ret;
	}
}
