/*
 * Holds material master rows plus two shared lookup tables: TABLE_TYPE maps type ids to
 * MaterialType, and TABLE_POWER maps power type ids to names. LoadTable fills both tables once.
 * The constructor calls it first because it indexes TABLE_TYPE, and ability records call it to
 * reach TABLE_POWER. Power values travel as text of the form "id:value,id:value", which
 * GetStrPower builds from a JSON row's p-prefixed fields and GetListPower parses back into a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using MaterialParam;

/************************************************

	マスターデータ  アイテム関連

************************************************/

/*　List　*/
public class MasterMaterialData {

/*=============================
 * enum
=============================*/
	public enum MasterParam {
		id,
		icon_img,
		name,
		type,
		rank,
		price,
		exp,
		power,
	}


/*=============================
 * メンバ変数
=============================*/
	private static Dictionary<int, MasterMaterialData> master_; //全体
	
	public int id_;

	/// <summary>
	/// Set in the constructor from icon_img_, or to a fixed fallback name when the row has none.
	/// </summary>
	public string iconName_ { get; private set; }
	public string iconPartsName_ { get; private set; }
    ///< パーツアイコン
	public string name_;
	public MaterialParam.MaterialType type_;
	public int rank_;
	public int exp_;
	public int price_;
	/// <summary>
	/// Maps each power type id to its value, parsed from the power column by GetListPower; empty
	/// when the column is empty.
	/// </summary>
	public Dictionary<int, int> power_;
	
	
	public static  Dictionary<int, MaterialType> TABLE_TYPE;/**<  アイテム種別*/
	public static Dictionary<int, string> TABLE_POWER;  //パワータイプ
	
/*=============================
 * 定義
=============================*/
	private string icon_img_;

/*=============================
 * メソッド
=============================*/
	public static string GetStrPower(JsonData _json)
	{
		// Walks the TABLE_POWER keys and emits only those that have a matching p-prefixed field.
		// For example, with keys 1 and 3 and fields p1=5 and p3=2 the result is "1:5,3:2". Returns
		// an empty string when no field matches or when TABLE_POWER is not loaded yet.
		string ret = string.Empty;
		
		if (TABLE_POWER != null) {
			foreach(int key in TABLE_POWER.Keys)
			{
				if (_json.IsKey ("p" + key) == false){
					continue;
				}
				if(string.IsNullOrEmpty(ret) == false)
				{
					ret += ",";
				}
				ret+= string.Format( "{0}:{1}", key, _json.GetInt( "p" + key ).ToString() );
			}
		} else {
			TraceLogUtility.WarningLog ("MasterMaterialData#GetStrPower TABLE_POWER=null");
		}
		
		return ret;
	}
	
	public static Dictionary<int, int>	GetListPower( string _powerStr )
	{
		Dictionary<int, int> ret = new Dictionary<int, int>();
		
		if( string.IsNullOrEmpty( _powerStr ) == false)
		{
			if (TABLE_POWER != null) {
				// Parses "1:5,3:2" into {1:5, 3:2}. A pair without a colon or with non-numeric
				// text throws, and a repeated id makes Add throw. The parse only runs once
				// TABLE_POWER is loaded, although it never reads the table.
				string[] powerAry = _powerStr.Split (new char[]{',' });
				foreach (string item in powerAry) {
					string[] pair = item.Split (new char[]{':' });
					ret.Add (int.Parse (pair [0]), int.Parse (pair [1]));
				}
			} else {
				TraceLogUtility.WarningLog ("MasterMaterialData#GetListPower TABLE_POWER=null");
			}
		}

		return ret;
	}

	public MasterMaterialData( JsonData _json )
	{
		LoadTable();
		if( _json != null )
		{
			id_ = _json.GetInt( MasterParam.id.ToString() );
			icon_img_ = _json.GetString( MasterParam.icon_img.ToString() );
			name_ = _json.GetString( MasterParam.name.ToString() );
			// TABLE_TYPE must already hold the row's type id, or the indexer throws.
			type_ = TABLE_TYPE[_json.GetInt(MasterParam.type.ToString())];
			rank_ = _json.GetInt( MasterParam.rank.ToString() );
			exp_ = _json.GetInt( MasterParam.exp.ToString() );
			price_ = _json.GetInt( MasterParam.price.ToString() );
			power_ = GetListPower( _json.GetString( MasterParam.power.ToString() ) );
			if(string.IsNullOrEmpty(icon_img_) == false)
			{
				iconName_ = icon_img_;
			}
			else
			{
				TraceLogUtility.WarningLog("MasterMaterialData icon_image Not Found. id=" + id_);
				iconName_ = "icon_1a";
			}
			if(string.IsNullOrEmpty(iconName_) == false)
			{
				// The parts icon name is the icon name with "parts" appended, so "abc" becomes
				// "abcparts".
				iconPartsName_ = string.Format ("{0}parts", iconName_);
			}
		}
	}
	
	/* マスタロード */
	public static Dictionary<int, MasterMaterialData>	Load()
	{
		if (master_ == null) {
			master_ = new Dictionary<int, MasterMaterialData> ();
			List<ContentValues> values = MasterAccess.SelectTableAll (MasterAccess.TABLE_NAME_material);
			JsonData[] jsons = new JsonData[values.Count];
			for (int i = 0; i < values.Count; i++) {
				jsons [i] = new JsonData (values [i].Values);
			}
			for (int i = 0; i < jsons.Length; i++) {
				MasterMaterialData data = new MasterMaterialData (jsons [i]);
				master_ [data.id_] = data;
			}
		}
		
		return master_;
	}
	
	/* リロード */
	public static Dictionary<int, MasterMaterialData>	ReLoad()
	{
		if (master_ != null) {
			master_.Clear ();
		}
		master_ = null;
		
		return Load ();
	}


	/**
	 * アイテム種別テーブルをロード.
	 * すでにロード済みなら終了
	 */
	public static void LoadTable()
	{
		if (TABLE_TYPE == null) 
		{
			TABLE_TYPE = new Dictionary<int, MaterialType>();
			
			bool _flag = false;
			
			List<ContentValues> _data = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_material_type);
			JsonData[] _jsonAry = new JsonData[_data.Count];
			for(int i = 0; i < _data.Count; i++) {
				_jsonAry[i] = new JsonData(_data[i].Values);
			}
			// Rows from the local table use the for_player column, so _flag is set true before any
			// MaterialType is built.
			_flag = true;
			
			for(int i=0; i<_jsonAry.Length; i++)
			{
				MaterialType _item = new MaterialType(_jsonAry[i], _flag);
				TABLE_TYPE[_item.id_] = _item;
			}
		}
		
		if (TABLE_POWER == null) 
		{
			TABLE_POWER = new Dictionary<int, string>();
			
			List<ContentValues> _data = MasterAccess.SelectTableAll (MasterAccess.TABLE_NAME_material_power_type);
			JsonData[] _jsonAry = new JsonData[_data.Count];
			for(int i = 0; i < _data.Count; i++) {
				_jsonAry [i] = new JsonData (_data [i].Values);
			}
			for(int i = 0; i < _jsonAry.Length; i++) {
				// Power type names are keyed by their id column; a repeated id keeps the last
				// name.
				TABLE_POWER[_jsonAry[i].GetInt ("id")] = _jsonAry[i].GetString ("name");
			}
		}
	}
}

/* パラメータデータクラス */
namespace MaterialParam {
	public class MaterialType
	{
		public enum MasterParam {
			id,
			name,
			for_player,
			icon,
		}

		public int id_;          //!< ID
		public string name_;     //!< 名前
		public string imgName_;     //!< イメージタグ名
		public bool forPlayer_;   //!< プレイヤー用かどうか
		public bool notForSale_;    //!< 売却対象
		public bool sellOnly_;    //!< 売却のみ対象
	
		/// <summary>
		/// _flag picks the column name: false reads forPlayer and true reads for_player. The value
		/// is a bit set where 1 sets forPlayer_, 2 sets notForSale_ and 4 sets sellOnly_, so a
		/// value of 5 makes forPlayer_ and sellOnly_ true.
		/// </summary>
		public MaterialType(JsonData _json, bool _flag = false)
		{
			if( _json == null ) {
				return;
			}
			id_ = _json.GetInt (MasterParam.id.ToString ());
			name_ = _json.GetString (MasterParam.name.ToString ());
			imgName_ = _json.GetString (MasterParam.icon.ToString ());
			int param=0;
			if( !_flag ){
				param = _json.GetInt ("forPlayer");
			}
			else {
				param = _json.GetInt ("for_player");
			}
			forPlayer_ = (param & 1) != 0 ? true : false;
			notForSale_ = (param & 2) != 0 ? true : false;
			sellOnly_ = (param & 4) != 0 ? true : false;
		}
	};
}
