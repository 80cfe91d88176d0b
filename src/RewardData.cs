/*
 * Represents reward entries and loads the hunt_drop master table into lists grouped by area id.
 * Load reads every row once, converts it to JsonData and then a RewardData, and appends it to the
 * list for its area. ReLoad empties the lists and the cache and reads the table again. GetIconName
 * maps a reward's type and id to a display name and icon name. For units, fitments and materials
 * it looks the id up in their own master caches.
 */
using UnityEngine;
using System.Collections.Generic;

using tentacle.conversion;

using SaveData;

/// <summary>
/// 報酬のマスターデータ
/// </summary>
public class RewardData
{
	/// <summary>
	/// 報酬のタイプ
	/// </summary>
	public enum TYPE
	{
		None = 0,					// 不明
		Unit,						// ユニット
		Material,					// 装備素材
		Fitment,					// 装備
		Gold,						// ゴールド
		Food,						// 食糧
		Stone,						// 魔石
		FriendPoint,				// 友軍ポイント
		ConstructionMaterial,		// 建設資材
	};

	/// <summary>
	/// Null until Load runs; it is public, so it can also be read directly.
	/// </summary>
	public static Dictionary<int, List<RewardData>> master_;

	public int rank_;
	public TYPE type_;
	public int id_;
	public int volume_;
    public int area_id_;

    public RewardData()
    {
        rank_    = 0;
    }

	public RewardData( JsonData _json ) {
		if( _json != null ){
			rank_    = _json.GetInt("rank");
			type_	= IntToType( _json.GetInt( "type" ) );
			id_	= _json.GetInt( "id" );
			volume_	= _json.GetInt( "volume" );
            // The area comes from a column named area_id_, with the trailing underscore.
            area_id_= _json.GetInt("area_id_");
		}
	}

	/// <summary>
	/// rank_ and area_id_ stay 0 with this constructor.
	/// </summary>
	public RewardData( int _type,int _id,int _volume ) {
			type_	= IntToType( _type );
			id_	= _id;
			volume_	= _volume;
	}

	public static Dictionary<int, List<RewardData>> Load()
	{
		if( master_ == null ){
			master_ = new Dictionary<int,List<RewardData>>();

            List<ContentValues> _valueList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_hunt_drop);
            for (int i = 0; i < _valueList.Count; i++)
            {
                ContentValues _values = _valueList[i];
                if (_values == null)
                {
                    continue;
                }

                JsonData _json = new JsonData(_values.Values);

                RewardData _data = new RewardData(_json);
                // Rows are grouped by area in table order, so areas 3, 3, 5 give {3: [first,
                // second], 5: [third]}.
                int _area_id = _data.area_id_;

                List<RewardData> _list = null;
                if (master_.ContainsKey(_area_id))
                {
                    _list = master_[_area_id];
                }
                else
                {
                    _list = new List<RewardData>();
                    master_[_area_id] = _list;
                }

                _list.Add(_data);
            }
		}
		return master_;
	}

	// DBのデータ入れ替えた時に使用
	public static Dictionary<int, List<RewardData>> ReLoad()
	{
		if( master_ != null ){
			foreach( KeyValuePair<int, List<RewardData>> _kvp in master_ ){
				if( _kvp.Value == null ){
					continue;
				}
				_kvp.Value.Clear();
			}
			master_.Clear();
		}
		master_ = null;

		return Load();
	}

	public static TYPE IntToType(int _type) {
		// Values matching no member fall back to Stone: 0 gives None, and 9 gives Stone.
		foreach( TYPE _t in System.Enum.GetValues(typeof(TYPE)) ){
			if( _type == (int)_t ){
				return _t;
			}
		}
		return TYPE.Stone;
	}

    /// <summary>
    /// Fills the ref arguments only when a case applies. For None, or an id missing from the
    /// master, they keep the caller's values. _rewardData must not be null.
    /// </summary>
    public static void GetIconName( RewardData _rewardData,ref string _iconName,ref string _name ) {
        TYPE _type = _rewardData.type_;
		int _index = _rewardData.id_;

		if( _type == TYPE.Unit ){
			Dictionary<int, MasterUnitData> _masterData = MasterUnitData.Load();
			if( _masterData.ContainsKey( _index ) == true ){
				MasterUnitData _data = _masterData[_index];
				_name = _data.name_;
				_iconName = _data.imgName_;
			}
		}
		else if( _type == TYPE.Fitment ){
			Dictionary<int, MasterFitmentData> _masterData = MasterFitmentData.Load();
			if( _masterData.ContainsKey( _index ) == true ){
				MasterFitmentData _data = _masterData[_index];
				_name = _data.name_;
				// Fitment icons use the name built by GetFitmentIconParts rather than a field of
				// the master entry.
				string _fitmentIconParts = MasterFitmentData.GetFitmentIconParts( _data );
				_iconName = _fitmentIconParts;
			}
		}
		else if( _type == TYPE.Material ){
			Dictionary<int, MasterMaterialData> _masterData = MasterMaterialData.Load();
			if( _masterData.ContainsKey( _index ) == true ){
				MasterMaterialData _data = _masterData[_index];
				_name = _data.name_;
				_iconName = _data.iconPartsName_;
			}
		}
		else if( _type == TYPE.Gold ){
			_name = "ゴルド";
			_iconName = "icon_parts3";
		}
		else if( _type == TYPE.Food ){
			_name = "食糧";
			_iconName = "icon_parts2";
		}
		else if( _type == TYPE.Stone ){
			_name = "精霊石";
			_iconName = "icon_parts4";
		}
		else if( _type == TYPE.FriendPoint ){
			_name = "友軍ポイント";
			_iconName = "icon_parts5";
		}
		else if( _type == TYPE.ConstructionMaterial ){
			_name = "建設資材";
			_iconName = "icon_parts7";
		}
	}
}
