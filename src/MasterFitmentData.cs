/**
 * 装備品のマスターデータを元に管理するクラス
 * データ構成
 * 
 * 【装備品テーブル】
 */
using System.Collections.Generic;
using UnityEngine;

public class MasterFitmentData
{
	//-- Table Param Data --
	public enum MasterParam
	{
		id,
		name,
		kana,
		description,
		rank,
		icon_img,
		type,
		eat_flag,
		price,
		hp,
		attack,
		defense,
		intelligence,
		evasion,
		hitrate,
		critical_rate,
		attdef1,
		attdef2,
		attdef3,
		attdef4,
		attdef5,
		attdef6,
		attdef7,
		baddef1,
		baddef2,
		baddef3,
		baddef4,
		baddef5,
		baddef6,
		baddef7,
		baddef8,
		baddef9,
		power,
		open_material,
		open_area,
		make_material,
	}

	//-- Table Data --
	private static Dictionary<int, MasterFitmentData> master_;		// マスターデータのテーブル
	private static Dictionary<int, FitmentParam.FitmentType> table_type_;	// 装備品外部タイプ テーブルデータ

	//-- ProtData --
	public int id_;					// 装備品ID
	public string name_;			// 装備名
	public string name_kana_;		// 装備名（読み）
	public FitmentParam.FitmentType type_;		// 装備品外部タイプ
	public int eatType_;			// 消費区分
	public int rank_;				// レアリティ
	public string imgName_;			// アイコンイメージファイル名
	public string description_;		// 備考欄
	// 属性耐性
	public Dictionary<UnitParam.ATTRIBUTE, int> attribute_def_;
	// 状態異常耐性
	public Dictionary<AddEffectData.TYPE, int> badStatus_def_;
	public int hp_;				// hp loading				.装備品を装備した際の上昇ステータス [hp]
	public int atk_;			// atk loading				.装備品を装備した際の上昇ステータス [atk]
	public int def_;			// def loading				.装備品を装備した際の上昇ステータス [def]
	public int int_;			// int loading				.装備品を装備した際の上昇ステータス [int]
	public int eva_;			// eva loading				.装備品を装備した際の上昇ステータス [eva]
	public int hit_;			// hit loading				.装備品を装備した際の上昇ステータス [hit]
	public int criticalRate_;	// critical loading			.装備品を装備した際の上昇ステータス [critical]
	public int price_;			// 基本価格
	/// <summary>
	/// Power symbol amounts keyed by number, parsed from the power column by GetListPower; for
	/// example, "3:10,5:2" maps 3 to 10 and 5 to 2.
	/// </summary>
	public Dictionary<int,int> power_;
	
	// 開放に必要なアイテム
	public API.OpenMaterial[]			openMaterial_;
	public API.OpenArea[]				openArea_;
	public API.MakeMaterial[]			makeMaterial_;
	// 装備品に付帯する状態異常
	public int addEffectId_;
	/// <summary>
	/// The effects stored under addEffectId_ in the AddEffectData table; null when that id has no
	/// entry.
	/// </summary>
	public AddEffectData[] addEffect_;

	// constructor
	public MasterFitmentData( JsonData _json )
	{
		if(_json != null){
			id_ = _json.GetInt( MasterParam.id.ToString() );
			name_ = _json.GetString( MasterParam.name.ToString() );
			name_kana_ = _json.GetString( MasterParam.kana.ToString() );
			// type_ stays null when the row has no type column. When the column is present, its id
			// must exist in the fitment type table, whose indexer throws otherwise. The first such
			// lookup also loads that table.
			if(_json.IsKey(MasterParam.type.ToString())){
				type_ = GetFitmentTypeTable()[_json.GetInt(MasterParam.type.ToString())];
			}
			eatType_ = _json.GetInt( MasterParam.eat_flag.ToString() );
			rank_ = _json.GetInt( MasterParam.rank.ToString() );
			imgName_ = _json.GetString( MasterParam.icon_img.ToString() );
			description_ = _json.GetString( MasterParam.description.ToString() );
			
			attribute_def_ = new Dictionary<UnitParam.ATTRIBUTE, int>();
			for(int i=1;i<=7;i++){
				attribute_def_[MasterUnitData.IntToAttribute(i)] = _json.GetInt("attdef" + i);
			}
			// 状態異常耐性
			badStatus_def_ = new Dictionary<AddEffectData.TYPE, int>();
			for(int i=1;i<=9;i++){
				badStatus_def_[AddEffectData.IntToType(i)] = _json.GetInt("baddef" + i);
			}
			hp_ = _json.GetInt ( MasterParam.hp.ToString() );
			atk_ = _json.GetInt ( MasterParam.attack.ToString() );
			def_ = _json.GetInt ( MasterParam.defense.ToString() );
			int_ = _json.GetInt ( MasterParam.intelligence.ToString() );
			eva_ = _json.GetInt ( MasterParam.evasion.ToString() );
			hit_ = _json.GetInt ( MasterParam.hitrate.ToString() );
			criticalRate_ = _json.GetInt ( MasterParam.critical_rate.ToString() );
			price_ = _json.GetInt ( MasterParam.price.ToString() );
			Dictionary<int,AddEffectData[]> table = AddEffectData.Load(false);
			addEffectId_ = _json.GetInt( "add_effect" ) ;
			if(table.ContainsKey(addEffectId_)){
				addEffect_ = table[addEffectId_];
			}
			
			// Each list column is comma-separated, and every piece goes to the matching API type's
			// constructor; for example, "101:2,102:1" gives two entries, the form
			// GetStrOpenMaterial writes. Any exception, including one from those constructors,
			// leaves the field null rather than half-filled. An empty column also leaves it null.
			try{
				string openMaterialStr = _json.GetString (MasterParam.open_material.ToString());
				TraceLogUtility.Log ("openMaterialStr:" + openMaterialStr);
				if (!string.IsNullOrEmpty (openMaterialStr)) {
					string[] openMaterialStrArray = openMaterialStr.Split (',');
					TraceLogUtility.Log ("openMaterialStrArray Length:" + openMaterialStrArray.Length);
					this.openMaterial_ = new API.OpenMaterial[ openMaterialStrArray.Length ];
					for (int i = 0; i < openMaterialStrArray.Length; i++) {
						this.openMaterial_ [i] = new API.OpenMaterial (openMaterialStrArray [i]);
					}
				}
			}catch{
				this.openMaterial_ = null;
			}

			try{
				string openAreaStr = _json.GetString (MasterParam.open_area.ToString());
				TraceLogUtility.Log ("openAreaStr:" + openAreaStr);
				if (!string.IsNullOrEmpty (openAreaStr)) {
					string[] openAreaStrArray = openAreaStr.Split (',');
					TraceLogUtility.Log ("openAreaStrArray Length:" + openAreaStrArray.Length);
					this.openArea_ = new API.OpenArea[ openAreaStrArray.Length ];
					for (int i = 0; i < openAreaStrArray.Length; i++) {
						this.openArea_ [i] = new API.OpenArea (openAreaStrArray [i]);
					}
				}
			}catch{
				this.openArea_ = null;
			}
			
			try{
				string makeMaterialStr = _json.GetString (MasterParam.make_material.ToString());
				TraceLogUtility.Log ("makeMaterialStr:" + makeMaterialStr);
				if (!string.IsNullOrEmpty (makeMaterialStr)) {
					string[] makeMaterialStrArray = makeMaterialStr.Split (',');
					TraceLogUtility.Log ("makeMaterialStrArray Length:" + makeMaterialStrArray.Length);
					this.makeMaterial_ = new API.MakeMaterial[ makeMaterialStrArray.Length ];
					for (int i = 0; i < makeMaterialStrArray.Length; i++) {
						this.makeMaterial_ [i] = new API.MakeMaterial (makeMaterialStrArray [i]);
					}
				}
			}catch{
				this.makeMaterial_ = null;
			}
			// Runs before GetListPower, which returns an empty map and logs a warning while
			// MasterMaterialData.TABLE_POWER is null.
			MasterMaterialData.LoadTable();
			power_ = GetListPower(_json.GetString (MasterParam.power.ToString()));
		}
	}

	public static Dictionary<int, MasterFitmentData> Load()
	{
		if(master_ == null){
			master_ = new Dictionary<int, MasterFitmentData>();
			// Each row's Values are wrapped as JsonData so the JSON constructor serves the equip
			// table. Records are keyed by id, and a duplicate id keeps the last row.
			List<ContentValues> valuesList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_equip);
			JsonData[] jsonList = new JsonData[valuesList.Count];
			for( int i=0; i<valuesList.Count;i++){
				jsonList[i] = new JsonData(valuesList[i].Values);
			}
			for( int i = 0; i < jsonList.Length; ++i ){
				MasterFitmentData master = new MasterFitmentData( jsonList[i] );
				master_[ master.id_ ] = master;
			}
		}
		return master_;
	}

	// 再読み込み
	public static Dictionary<int, MasterFitmentData> ReLoad()
	{
		// Clears the shared map in place, so callers holding the old dictionary see it emptied.
		// The cached type table is reused, so new type rows reach rebuilt records only after
		// ReLoadFitmentTypeTable.
		if(master_ != null){
			master_.Clear ();
		}
		master_ = null;
		return Load();
	}

	public static Dictionary<int, FitmentParam.FitmentType> GetFitmentTypeTable()
	{
		if (table_type_ == null)
		{
			table_type_ = new Dictionary<int, FitmentParam.FitmentType>();
			// Built once from the fitment type table and keyed by id; a later row with the same id
			// wins.
			List<ContentValues> valuesList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_fitment_type);
			foreach( ContentValues value in valuesList){
				FitmentParam.FitmentType type = new FitmentParam.FitmentType(value);
				int id = type.id_;
				table_type_[id] = type;
			}
		}
		return table_type_;
	}

	public static Dictionary<int, FitmentParam.FitmentType> ReLoadFitmentTypeTable()
	{
		if( table_type_ != null ){
			table_type_.Clear();
		}
		table_type_ = null;
		return GetFitmentTypeTable();
	}


	// 装備品構成シンボルデータを変換して取得
	public static string GetStrPower(JsonData _json)
	{
		string powerStr = string.Empty;
		if(MasterMaterialData.TABLE_POWER != null){
			// Walks the known power keys and appends "key:value" for each JSON field named p plus
			// the key. For example, keys 1 and 2 with p1 = 4 and no p2 give "1:4". The order
			// follows the key enumeration of TABLE_POWER.
			foreach(int key in MasterMaterialData.TABLE_POWER.Keys) {
				if(!_json.IsKey( "p"+key ) ){
					continue;
				}
				if(!string.IsNullOrEmpty(powerStr)){
					powerStr += ",";
				}
				powerStr += string.Format("{0}:{1}",key,_json.GetInt("p"+key).ToString());
			}
		}else{
			TraceLogUtility.WarningLog("MasterFitmentData#GetStrPower TABLE_POWER=null" );
		}
		return powerStr;
	}

	public static Dictionary<int,int> GetListPower(string _powerStr)
	{
		Dictionary<int,int> powerList = new Dictionary<int, int>();
		if(!string.IsNullOrEmpty(_powerStr)){
			if(MasterMaterialData.TABLE_POWER != null){
				// Each entry must be two integers joined by a colon, with unique keys; a malformed
				// number or a repeated key throws, and the constructor does not catch it.
				// TABLE_POWER is only checked for null, not used to validate keys.
				string[] powerStrListArray = _powerStr.Split(',');
				foreach(string powerData in powerStrListArray){
					string[] data = powerData.Split(':');
					powerList.Add(int.Parse(data[0]),int.Parse(data[1]));
				}
			}else{
				TraceLogUtility.WarningLog("MasterFitmentData#GetListPower TABLE_POWER=null" );
			}
		}
		return powerList;
	}

	// 必要素材  装備品構成物質データを変換して取得
	public static string GetStrOpenMaterial(JsonData[] _jsonList)
	{
		string str = string.Empty;

		// Writes id:num pairs joined by commas; for example, ids 5 and 7 with counts 2 and 1 give
		// "5:2,7:1". An empty array gives an empty string.
		for(int i = 0; i < _jsonList.Length; ++i) {
			JsonData jsonTable = _jsonList[i];
			int 	id	= jsonTable.GetInt("id");
			int 	num	= jsonTable.GetInt("num");
			if(0 < i) {
				str += ",";
			}
			str += string.Format("{0}:{1}",id,num);
		}
		return str;
	}

	// 解禁エリア
	public static string GetStrOpenArea(JsonData[] _jsonList)
	{
		string str = string.Empty;
		
		// Only ids are written here, as in "12,15".
		for(int i = 0; i < _jsonList.Length; ++i) {
			JsonData jsonTable = _jsonList[i];
			int 	id	= jsonTable.GetInt("id");
			if(0 < i) {
				str += ",";
			}
			str += string.Format("{0}",id);
		}
		return str;
	}
	
	// 作成素材
	public static string GetStrMakeMaterial(JsonData[] _jsonList)
	{
		string str = string.Empty;
		
		// Uses the same id:num layout as the open-material text.
		for(int i = 0; i < _jsonList.Length; ++i) {
			JsonData jsonTable = _jsonList[i];
			int 	id	= jsonTable.GetInt("id");
			int 	num	= jsonTable.GetInt("num");
			if(0 < i) {
				str += ",";
			}
			str += string.Format("{0}:{1}",id,num);
		}
		return str;
	}

	// 装備品アイコン画像名取得
	public static string GetFitmentIconParts( MasterFitmentData _masterData )
	{
		// With no record, this falls back to the empty frame sprite.
		if(_masterData == null){
			return FitmentParam.FitmentType.GetIconName((int)FitmentParam.FitmentType.SpriteName.icon_waku);
		}
		
		string retVal = _masterData.imgName_;
		if(string.IsNullOrEmpty(retVal)){
			int id = _masterData.type_.id_;
			retVal = FitmentParam.FitmentType.GetIconName((int)id);
		}else{
			// A two-part name such as "icon_61" becomes "icon_parts61". An empty name, or any
			// other number of parts, uses the type id's sprite instead, which needs type_ to be
			// set.
			string[]data = retVal.Split('_');
			if(data != null && data.Length == 2){
				retVal = string.Format("{0}_parts{1}",data[0],data[1]);
			}else{
				int id = _masterData.type_.id_;
				retVal = FitmentParam.FitmentType.GetIconName((int)id);
			}
		}
		return retVal;
	}
}
