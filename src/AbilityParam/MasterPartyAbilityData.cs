/*
 * Turns rows of the ability master table into MasterPartyAbilityData records and caches them in a
 * static dictionary keyed by ability id. Load reads every row through MasterAccess, wraps each
 * row's values in JsonData and runs the constructor with _flag true, so timing and power columns
 * are read as integers in hundredths. The constructor also fills linked data from other shared
 * tables: power-type labels from MasterMaterialData.LoadTable, category info from
 * GetAbilityTypeTable, and effects and triggers from the AddEffectData and PassiveTriggerData
 * tables. The static IntTo helpers map raw column integers onto enums, each with its own fallback
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using AbilityParam;

/************************************************

	マスターデータ  アビリティ関連

************************************************/

/*　Ability　*/
public class MasterPartyAbilityData {

/*=============================
 * enum
=============================*/
    public enum MasterParam
    {
        id,
        type,
        name,
        kana,
        description,
        description2,
        active_flag,
        magic,
        mp,
        ct,
        charge_time,
        attack_range,
        attribute,
        power,
        charge_power,
        power2,
        charge_power2,
        mpower_type,
        mpower_volume,
        mix,
        mix_cost,
        mix_cost_food,
        icon_img,
        effect_img,
        effect_se,
    }


/*=============================
 * メンバ変数
=============================*/
	private static Dictionary<int, MasterPartyAbilityData> master_;  //全体
	
	public int id_;///< ID
	public string name_; ///< 名前
	public string name_kana_; ///< 名前カナ
	public string description_; ///< 説明文
	public string description2_; ///< Lv30時説明文
	public ABILITY_TYPE type_;///< タイプ
	public string icon_img_;///< アイコン画像(スキルショットにて利用）
	public string effect_img_;///< エフェクト画像
	public string effect_se_;///< SE
	public int mp_;///< MP消費量
	public float ct_;    ///< クールタイム
	public float charge_time_;    ///< チャージタイム
	
	public ABILITY_RANGE range_;///< 攻撃範囲
	public UnitParam.ATTRIBUTE attribute_; ///< 攻撃属性
	public float power_;		///< 攻撃リアクション
	public float power2_;		///< 攻撃リアクション(Lv30)
	public float charge_power_;		///< 攻撃リアクション
	public float charge_power2_;		///< 攻撃リアクション(Lv30)
	public bool magic_; ///< 魔法属性（true ： 魔法）
	/// <summary>
	/// Null when the mix column is empty or "0"; otherwise it has one slot per comma-separated
	/// value, and slots after a failed parse stay 0.
	/// </summary>
	public int[] mix_; ///< 派生
	public int mixCost_; ///< 派生に必要な費用
	public int mixCostFood_; ///< 派生に必要な食費
	public int material_type_;
	/// <summary>
	/// Filled from MasterMaterialData.TABLE_POWER only when material_type_ is non-zero; otherwise
	/// it stays null and material_volume_ stays 0.
	/// </summary>
	public string material_type_label_;
	public int material_volume_;
	
	public bool isActive_;  // 非パッシブ
	public int addEffectId_;
	/// <summary>
	/// Stays null when addEffectId_ has no entry in the AddEffectData table; trigger_ behaves the
	/// same way for triggerId_.
	/// </summary>
	public AddEffectData[] addEffect_;
	
	public int triggerId_;
	public PassiveTriggerData trigger_;
	
	
	/// <summary>
	/// Looked up by type_ in the shared ability type table during construction; GetTextPower reads
	/// its category.
	/// </summary>
	public AbilityType typeInfo_;  //アビリティカテゴリ情報
	
	/*=============================
	 * 定義
	=============================*/
	private static Dictionary<ABILITY_TYPE, AbilityType>table_type_;  //アビリティカテゴリテーブル
	
	
	/*=============================
	 * メソッド
	=============================*/
	public MasterPartyAbilityData()
	{
	}
	
	/* コンストラクタ  WEB経由 */
	public MasterPartyAbilityData( JsonData _json, bool _flag = false )
	{
		// Loads the material power-type table first, because both branches below index
		// MasterMaterialData.TABLE_POWER when material_type_ is non-zero.
		MasterMaterialData.LoadTable ();
		
		id_ = _json.GetInt( MasterParam.id.ToString() );
		name_ = _json.GetString( MasterParam.name.ToString() );
		name_kana_ = _json.GetString( MasterParam.kana.ToString() );
		description_ = _json.GetString( MasterParam.description.ToString() );
		description2_ = _json.GetString( MasterParam.description2.ToString() );
		type_ = IntToType(_json.GetInt( MasterParam.type.ToString() ));
		icon_img_ = _json.GetString( MasterParam.icon_img.ToString() );
		effect_img_ = _json.GetString( MasterParam.effect_img.ToString() );
		effect_se_ = _json.GetString( MasterParam.effect_se.ToString() );
		mp_ = _json.GetInt( MasterParam.mp.ToString() );
		// _flag selects the column encoding. False parses timing and power values from strings and
		// reads the active_flg, range, material_type and material_volume columns. True, the path
		// Load uses, reads integers from the MasterParam columns and scales them by 0.01, so a ct
		// of 150 becomes 1.5f.
		if (!_flag) {
			ct_ = float.Parse (_json.GetString (MasterParam.ct.ToString ()));
			charge_time_ = float.Parse (_json.GetString (MasterParam.charge_time.ToString ()));
			power_ = float.Parse (_json.GetString (MasterParam.power.ToString ()));
			power2_ = float.Parse (_json.GetString (MasterParam.power2.ToString ()));
			charge_power_ = float.Parse (_json.GetString (MasterParam.charge_power.ToString ()));
			charge_power2_ = float.Parse (_json.GetString (MasterParam.charge_power2.ToString ()));
			isActive_ = (_json.GetInt ("active_flg") == 1);
			range_ = IntToRange (_json.GetInt ("range"));
			material_type_ = _json.GetInt ("material_type");
			// Material type 0 means none; any other value must exist in TABLE_POWER, or the
			// dictionary indexer throws.
			if (material_type_ != 0) {
				material_type_label_ = MasterMaterialData.TABLE_POWER [material_type_];
				material_volume_ = _json.GetInt ("material_volume");
			}
			} else {
			TraceLogUtility.Log("id=" + id_ + " name=" + name_);
			ct_ = _json.GetInt (MasterParam.ct.ToString ()) * 0.01f;
			charge_time_ = _json.GetInt (MasterParam.charge_time.ToString ()) * 0.01f;
			power_ = _json.GetInt(MasterParam.power.ToString ()) * 0.01f;
			power2_ = _json.GetInt(MasterParam.power2.ToString ()) * 0.01f;
			charge_power_ = _json.GetInt(MasterParam.charge_power.ToString ()) * 0.01f;
			charge_power2_ = _json.GetInt(MasterParam.charge_power2.ToString ()) * 0.01f;
			isActive_ = (_json.GetInt (MasterParam.active_flag.ToString ()) == 1);
			// IntToRange subtracts one, so an attack_range of 1 maps to the range enum member
			// whose value is 0.
			range_ = IntToRange (_json.GetInt (MasterParam.attack_range.ToString ()));
			material_type_ = _json.GetInt (MasterParam.mpower_type.ToString ());
			if (material_type_ != 0) {
				material_type_label_ = MasterMaterialData.TABLE_POWER [material_type_];
				material_volume_ = _json.GetInt (MasterParam.mpower_volume.ToString ());
			}
		}
		attribute_ = MasterUnitData.IntToAttribute(_json.GetInt( MasterParam.attribute.ToString() ));
		// Any non-zero magic value counts as magic.
		magic_ = (_json.GetInt(MasterParam.magic.ToString()) == 0? false : true);
		string strMix = _json.GetString( MasterParam.mix.ToString() );
		// Both an empty value and "0" mean there are no derivations.
		if( string.IsNullOrEmpty( strMix ) || strMix == "0" )
		{
			mix_ = null;
		}
		else
		{
			string[] strAry = strMix.Split( new char[]{','} );
			mix_ = new int[strAry.Length];
			// A non-numeric entry throws inside the loop and the exception is swallowed, which
			// ends the loop; for example "3,x,7" yields [3, 0, 0].
			try
			{
				for( int i = 0; i < mix_.Length; ++i )
				{
					mix_[i] = int.Parse( strAry[i] );
				}
			}
			catch
			{
			}
		}
		mixCost_ = _json.GetInt( MasterParam.mix_cost.ToString() );
		// When the row has no mix_cost_food column, the food cost falls back to the regular mix
		// cost.
		if( _json.IsKey(MasterParam.mix_cost_food.ToString()) )
		{
			mixCostFood_ = _json.GetInt( MasterParam.mix_cost_food.ToString() );
		}
		else
		{
			mixCostFood_ = mixCost_;
		}
		// The dictionary indexer throws if type_ has no row in the ability type table.
		typeInfo_ = GetAbilityTypeTable()[type_];
		
		// Both linked tables are fetched once per ability with false as the argument; an id with
		// no table entry leaves the linked field null.
		Dictionary<int, AddEffectData[]> effectTable = AddEffectData.Load(false);
		addEffectId_ = _json.GetInt( "add_effect" );
		if( effectTable.ContainsKey(addEffectId_) )
		{
			addEffect_ = effectTable[addEffectId_];
		}
		
		Dictionary<int, PassiveTriggerData> triggerTable = PassiveTriggerData.Load(false);
		triggerId_ = _json.GetInt( "trigger_type" );
		if( triggerTable.ContainsKey(triggerId_) )
		{
			trigger_ = triggerTable[triggerId_];
		}
		
	}
	
	/* ロード処理  SQLite */
	public static Dictionary<int, MasterPartyAbilityData>	Load()
	{
		// Builds the cache only on first use; later calls return the same dictionary instance
		// until ReLoad runs.
		if( master_ == null ) {
			master_ = new Dictionary<int, MasterPartyAbilityData>();
			
			bool _flag = false;
			
			List<ContentValues> _data = MasterAccess.SelectTableAll (MasterAccess.TABLE_NAME_ability);
			JsonData[] _jsonAry = new JsonData[_data.Count];
			for(int i = 0; i < _data.Count; i++) {
				_jsonAry[i] = new JsonData(_data[i].Values);
			}
			// Rows read from the local table use the integer-hundredths encoding, so each record
			// is built with _flag true.
			_flag = true;
			
			for( int i = 0; i < _jsonAry.Length; ++i ) {
				MasterPartyAbilityData _master = new MasterPartyAbilityData(_jsonAry[i], _flag);
				// Uses indexer assignment rather than Add, so a duplicate id keeps the last row
				// read.
				master_[_master.id_] = _master;
			}
		}
		
		return master_;
	}
	
	/* リロード処理 */
	public static Dictionary<int, MasterPartyAbilityData>	ReLoad()
	{
		// Clearing first also empties any dictionary reference that callers still hold from an
		// earlier Load, before a fresh one is built.
		if( master_ != null ) {
			master_.Clear();
		}
		
		master_ = null;
		
		return Load();
	}
	
	/* アビリティカテゴリをロード */
	public static Dictionary<ABILITY_TYPE, AbilityType> GetAbilityTypeTable()
	{
		// Built lazily; the ability constructor reaches this method, so loading abilities also
		// loads this table.
		if( table_type_ == null ) 
		{
			table_type_ = new Dictionary<ABILITY_TYPE, AbilityType>();

			List<ContentValues> data = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_ability_type);
			JsonData[] jsonAry = new JsonData[data.Count];
			for( int i = 0; i < data.Count; ++i ) {
				jsonAry[i] = new JsonData( data[i].Values );
			}
			
			foreach( JsonData val in jsonAry ) {
				int idx = val.GetInt("id");
				// Ids go through IntToType, so an unknown id is logged and stored under ATTACK,
				// replacing any row already stored there.
				table_type_[IntToType(idx)] = new AbilityType(val);
			}
		}
		
		return table_type_;
	}
	
	/* リロード処理 */
	public static Dictionary<ABILITY_TYPE, AbilityType> ReLoadAbilityTypeTable()
	{
		// The old dictionary is emptied in place and then rebuilt; ability records already built
		// keep the AbilityType objects they looked up earlier.
		if( table_type_ != null ) {
			table_type_.Clear();
		}
		
		table_type_ = null;
		
		return GetAbilityTypeTable();
	}
	
	/// <summary>
	/// Returns power_ as a whole percentage for display. Abilities whose category is 0, which
	/// includes an unmatched category in AbilityType, or SPECIAL show "0" unless they are one of
	/// the four healing types. The 0.001 offsets float error: 0.35f times 100 can land just under
	/// 35, and adding 0.001 before truncating gives 35.
	/// </summary>
	public string GetTextPower()
	{
		if((int)typeInfo_.category_ == 0 || typeInfo_.category_ == ABILITY_CATEGORY.SPECIAL) {
			if( type_ != ABILITY_TYPE.HEAL_HP && type_ != ABILITY_TYPE.HEAL_HP_PERCENTAGE && type_ != ABILITY_TYPE.HEAL_HP_USER && type_ != ABILITY_TYPE.HEAL_MP ) {
				return "0";
			}
		}
		return ((int)(power_ * 100 + 0.001f)).ToString();
	}
	
/* === 静的メソッド === */
	public static ABILITY_TYPE IntToType(int _type ) 
	{
		// Linear search over the enum values; an id with no matching member is logged and treated
		// as ATTACK.
		foreach( ABILITY_TYPE ret in Enum.GetValues(typeof(ABILITY_TYPE)))
		{
			if( _type == (int)ret )
			{
				return ret;
			}
		}

		TraceLogUtility.Log("[!] 未定義のアビリティタイプです（" + _type + "）" );
		return ABILITY_TYPE.ATTACK;
	}
	
	/// <summary>
	/// Stored ranges are one-based, so 1 maps to the member with value 0 and 2 to value 1. Anything
	/// without a match, including 0, falls back to POINT.
	/// </summary>
	public static ABILITY_RANGE IntToRange(int _range )
	{
		foreach( ABILITY_RANGE ret in Enum.GetValues(typeof(ABILITY_RANGE)))
		{
			if( (_range-1) == (int)ret )
			{
				return ret;
			}
		}
		
		return ABILITY_RANGE.POINT;
	}
	
	/// <summary>
	/// Uses the same one-based mapping as IntToRange, falling back to CROSS.
	/// </summary>
	public static ABILITY_RIFLE_RANGE IntToRifleRange( int _rifle_range )
	{
		foreach( ABILITY_RIFLE_RANGE ret in Enum.GetValues( typeof( ABILITY_RIFLE_RANGE )))
		{
			if( ( _rifle_range - 1 ) == (int)ret )
			{
				return ret;
			}
		}
		return ABILITY_RIFLE_RANGE.CROSS;
	}
	
	/// <summary>
	/// Enemy variant of the rifle range mapping: one-based, falling back to CROSS.
	/// </summary>
	public static ABILITY_RIFLE_RANGE_ENEMY IntToRifleRangeEnemy( int _rifle_range )
	{
		foreach( ABILITY_RIFLE_RANGE_ENEMY ret in Enum.GetValues( typeof( ABILITY_RIFLE_RANGE_ENEMY )))
		{
			if( ( _rifle_range - 1 ) == (int)ret )
			{
				return ret;
			}
		}
		return ABILITY_RIFLE_RANGE_ENEMY.CROSS;
	}
	
	/// <summary>
	/// Unlike the range helpers there is no offset, so the stored value equals the enum value;
	/// unknown values become CLOSED.
	/// </summary>
	public static ABILITY_STATUS IntToStatus( int _status )
	{
		foreach( ABILITY_STATUS ret in Enum.GetValues( typeof( ABILITY_STATUS )))
		{
			if( ( _status ) == (int)ret )
			{
				return ret;
			}
		}
		return ABILITY_STATUS.CLOSED;
	}

	/*!
	 * _typeがフレンドリー対象アビリティかどうか
	 * @param _type
	 * @return bool
	 */
	public static bool CheckForFriend (AbilityParam.ABILITY_TYPE _type)
	{
		// Returns true for the two HP heal types, the user HP heal and the three support types;
		// HEAL_MP is not among them. The list is rebuilt on every call.
		System.Collections.ArrayList list = new System.Collections.ArrayList ();
		list.Add (AbilityParam.ABILITY_TYPE.HEAL_HP);
		list.Add (AbilityParam.ABILITY_TYPE.HEAL_HP_PERCENTAGE);
		list.Add (AbilityParam.ABILITY_TYPE.SUPPORT);
		list.Add (AbilityParam.ABILITY_TYPE.SUPPORT_PARTY_NOT_USER);
		list.Add (AbilityParam.ABILITY_TYPE.SUPPORT_USER);
		list.Add (AbilityParam.ABILITY_TYPE.HEAL_HP_USER);
		return list.Contains (_type);
	}
}

/* アビリティカテゴリ情報クラス */
namespace AbilityParam {
	/// <summary>
	/// Category information for one ability type row, built in GetAbilityTypeTable.
	/// </summary>
	public class AbilityType
	{
		public ABILITY_CATEGORY category_;   //!< カテゴリ
		public string label_target_;   //!< 対象ラベル

		public AbilityType(JsonData _json)
		{
			// If the category column matches no enum member, category_ keeps its default value 0,
			// which GetTextPower treats as a category that displays zero.
			foreach (ABILITY_CATEGORY item in Enum.GetValues(typeof(ABILITY_CATEGORY))) {
				if (_json.GetInt ("category") == (int)item) {
					category_ = item;
					break;
				}
			}
			label_target_ = _json.GetString ("target");
		}
	}
}
