/*
 * Loads the subspecies master table into a singleton lookup from id to name and SPECIES type. The
 * instance is created during type initialization, which runs Load and reads the table through
 * MasterAccess. The master database must therefore be available before the first GetInstance.
 * ReLoad rebuilds the table.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Data;

using tentacle.conversion;
using SaveData;

/// <summary>
/// 種族情報
/// </summary>
public class SpeciesData {

	/// <summary>
	/// 種族テーブルパラメータ
	/// </summary>
	public enum MasterParam {
		id = 0,
		name,
		type,
	}

	/// <summary>
	/// 種族情報
	/// </summary>
	public class SubSpecies {
		public string name_;									// 種族名
		public UnitParam.SPECIES type_;							// 系統
		public SubSpecies(JsonData _json) {
			name_ = _json.GetString("name");
            // Unknown type values map to DEMIHUMAN through IntToSpecies.
            type_ = SpeciesData.IntToSpecies(_json.GetInt("type"));
		}
	}

	//---------------------------------------------

	// シングルトン
	private SpeciesData() {
		Load();
	}
	private static SpeciesData instance_ = new SpeciesData();
	public static SpeciesData GetInstance() {
		return instance_;
	}

	// テーブルデータ
	Dictionary<int,SubSpecies> table_;

	/// <summary>
	/// 読み込み
	/// </summary>
	void Load() {
		table_ = new Dictionary<int,SubSpecies>();

		// 読み込み
        List<ContentValues> _valueList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_subspecies_type);
        JsonData[] _jsonList = new JsonData[_valueList.Count];
        for (int i = 0; i < _valueList.Count; i++)
        {
            _jsonList[i] = new JsonData(_valueList[i].Values);
        }

        for (int i = 0; i < _jsonList.Length; i++)
        {
            SubSpecies _subData = new SubSpecies(_jsonList[i]);
            // Add throws if two rows share an id.
            table_.Add(_jsonList[i].GetInt("id"), _subData);
        }
	}

	/// <summary>
	/// 再読み込み
	/// </summary>
	public void ReLoad() {
		if( table_ != null ){
			table_.Clear();
		}
		table_ = null;
		Load();
	}

	/// <summary>
	/// 種族変換変換
	/// </summary>
	/// <param name="_spe"></param>
	/// <returns></returns>
	public static UnitParam.SPECIES IntToSpecies( int _spe ) {
		foreach( UnitParam.SPECIES _s in System.Enum.GetValues(typeof(UnitParam.SPECIES)) ){
			if( _spe == (int)_s ){
				return _s;
			}
		}
		// Fallback for values that match no SPECIES member.
		return UnitParam.SPECIES.DEMIHUMAN;
	}

	/// <summary>
	/// 種族情報を取得
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	public SubSpecies GetSubSpecies( int _id ) {
		// An unknown id throws KeyNotFoundException.
		return table_[_id];
	}
}
