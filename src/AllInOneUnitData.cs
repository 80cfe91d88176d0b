/*
 * Assembles a unit's combined view from a master unit definition plus data from one source: a
 * player unit, friendly troop, friend, present reward or bare master. Each Parse overload resolves
 * the master, copies what its source supplies, and looks up the fitment master by fitmentId_. Most
 * then call UpdateBattleParam, which derives the six battle stats from lv_; a null result means no
 * master was found. SetLevel repeats that stat step. A static experience table, loaded lazily from
 * the master database, backs GetExpTable and CheckLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AllInOneUnitData
{
	public MasterUnitData master_;
	public string name_;
	public int partyId_;
	public int lv_;
	public int lvCap_;
	public int exp_;
	public bool lock_;		//	保護フラグ

	/// <summary>
	/// Several Parse paths fill a one-element array here when the source supplies no colours.
	/// </summary>
	public UnitParam.ATTRIBUTE[] color_;
	public UnitParam.UnitLog log_;
	public UnitParam.ClassLog classLog_;

	public int fitmentId_;						//	装備
	public MasterFitmentData fitmentData_;		//	装備

	public int hp_;			//	生命
	public int atk_;		//	攻撃力
	public int def_;		//	耐性
	public int int_;		//	知力
	public int eva_;		//	回避
	public int hit_;		//	命中

	/// <summary>
	/// Assigned by reference from the master, so this is the master's own dictionary, not a copy.
	/// </summary>
	public Dictionary<UnitParam.ATTRIBUTE, int> attribute_def_;
	
	//	UnitConverterの代替
	AllInOneUnitData()
	{
	}
	
	//	デバッグ用
	public static AllInOneUnitData debug_load( MasterUnitData _master, int _level )
	{
		// Builds a unit at a given level without server data. Colour gets a one-element array,
		// log_ is a UnitLog built from null, and the stats come from UpdateBattleParam.
		AllInOneUnitData _data = new AllInOneUnitData();
		_data.master_ = _master;
		_data.lv_ = _level;

		if( _data.color_ != null )
		{
			ArrayList list = new ArrayList();
			foreach( int _int in _data.color_ )
			{
				list.Add( MasterUnitData.IntToAttribute( _int ) );
			}
			_data.color_ = CommonUtility.ListToArray<UnitParam.ATTRIBUTE>( list );
		}
		else
		{
			_data.color_ = new UnitParam.ATTRIBUTE[1];
		}
		_data.log_ = new UnitParam.UnitLog( null );		//nullでの動作?
		_data.classLog_ = null;
		_data.attribute_def_ = _master.attribute_def_;
		_data.UpdateBattleParam();
		return _data;
	}
	
	public static AllInOneUnitData[] Parse( API.UnitData[] _data )
	{
		// Keeps the input's length and order; null records and unknown unit ids leave null slots.
		AllInOneUnitData[] result = new AllInOneUnitData[_data.Length];
		for( int i = 0 ; i < result.Length ; ++i )
		{
			API.UnitData data = _data[i];
			AllInOneUnitData unit = AllInOneUnitData.Parse( data );
			if( unit != null )
			{
				result[i] = unit;
			}
		}
		return result;
	}
	
	public static IEnumerator ParseCoroutine( API.UnitData[] _data, System.Action<AllInOneUnitData[]> _finishAction )
	{
		// Yields once before any parsing, so no unit is parsed in the frame that starts the
		// coroutine.
		yield return 0;

		AllInOneUnitData[] result = new AllInOneUnitData[_data.Length];
		int countMax = 50;
		int count = 0;
		for( int i = 0 ; i < result.Length ; ++i )
		{
			API.UnitData data = _data[i];
			AllInOneUnitData unit = AllInOneUnitData.Parse( data );
			if( unit != null )
			{
				result[i] = unit;
			}
			// count reaches 51 before countMax < count holds, so the coroutine pauses after every
			// 51 units and then resets the count.
			count++;
			if( countMax < count )
			{
				count = 0;
				yield return 0;
			}
		}
		// The callback receives the full array, nulls included, only after every record has been
		// processed; with a null callback the result is dropped.
		if( _finishAction != null )
		{
			_finishAction( result );
		}
	}

	public static AllInOneUnitData Parse( API.UnitData _data )
	{
		// Both master tables are fetched before the null check, even when _data is null.
		Dictionary<int,MasterUnitData> unitList = MasterUnitData.Load();
		Dictionary<int,MasterFitmentData> fitmentList = MasterFitmentData.Load();
		
		if( _data != null )
		{
			AllInOneUnitData allInOne = new AllInOneUnitData();
			// A master carried by the record takes precedence over the lookup by unitId_.
			if( _data.master_ != null )
			{
				allInOne.master_ = _data.master_;
			}
			else if( unitList.ContainsKey( _data.unitId_ ) )
			{
				allInOne.master_ = unitList[ _data.unitId_ ];
			}
			if( allInOne.master_ != null )
			{
				allInOne.name_ = allInOne.master_.name_;
				allInOne.partyId_ = _data.id_;
				allInOne.lv_ = _data.lv_;
				allInOne.lvCap_ = _data.lvCap_;
				allInOne.exp_ = _data.exp_;
				allInOne.lock_ = _data.lock_;

				allInOne.color_ = _data.color_;

				allInOne.fitmentId_ = _data.fitmentId_;
				// An id missing from the fitment table leaves fitmentData_ null.
				if( fitmentList.ContainsKey( allInOne.fitmentId_ ) )
				{
					allInOne.fitmentData_ = fitmentList[ allInOne.fitmentId_ ];
				}
					
				allInOne.log_ = _data.log_;
			
				allInOne.attribute_def_ = allInOne.master_.attribute_def_;

				// Stats are derived only after lv_ and master_ are set, because UpdateBattleParam
				// reads both.
				allInOne.UpdateBattleParam();
				return allInOne;
			}
			else
			{
				TraceLogUtility.Log("[!] 未定義のIDです：UnitData.unitId_=" + _data.unitId_);
			}
		}
		return null;
	}

	/// <summary>
	/// _data must be non-null. The name comes from the troop's userName_ rather than the master,
	/// and lvCap_, exp_ and log_ stay at their defaults.
	/// </summary>
	public static AllInOneUnitData Parse( API.FriendlyTroops _data )
	{
		Dictionary<int,MasterUnitData> unitList = MasterUnitData.Load();
		Dictionary<int,MasterFitmentData> fitmentList = MasterFitmentData.Load();
		
		AllInOneUnitData allInOne = new AllInOneUnitData();
		if( _data.master_ != null )
		{
			allInOne.master_ = _data.master_;
		}
		else if( unitList.ContainsKey( _data.unitId_ ) )
		{
			allInOne.master_ = unitList[ _data.unitId_ ];
		}

		if( allInOne.master_ != null )
		{
			allInOne.name_ = _data.userName_;
			allInOne.lv_ = _data.lv_;
			allInOne.color_ = new UnitParam.ATTRIBUTE[1];
			
			allInOne.fitmentId_ = _data.fitmentId_;
			if( fitmentList.ContainsKey( allInOne.fitmentId_ ) )
			{
				allInOne.fitmentData_ = fitmentList[ allInOne.fitmentId_ ];
			}
			
			allInOne.attribute_def_ = allInOne.master_.attribute_def_;

			allInOne.UpdateBattleParam();
			return allInOne;
		}
		else
		{
			TraceLogUtility.Log("[!] 未定義のIDです：UnitData.unitId_=" + _data.unitId_);
		}
		return null;
	}
	
	public static AllInOneUnitData Parse( API.FriendData _data )
	{
		Dictionary<int, MasterUnitData> unitList = MasterUnitData.Load();
		Dictionary<int,MasterFitmentData> fitmentList = MasterFitmentData.Load();
		
		AllInOneUnitData allInOne = new AllInOneUnitData();
		if( _data.master_ != null )
		{
			allInOne.master_ = _data.master_;
		}
		else if( unitList.ContainsKey( _data.unitId_ ) )
		{
			allInOne.master_ = unitList[ _data.unitId_ ];
		}
		if( allInOne.master_ != null )
		{
			allInOne.name_ = allInOne.master_.name_;
			allInOne.lv_ = _data.lv_;
			allInOne.lvCap_ = _data.lvCap_;
		
			// Falls back to a one-element colour array when the friend record has none.
			if( _data.color_ != null )
			{
				allInOne.color_ = _data.color_;
			}
			else
			{
				allInOne.color_ = new UnitParam.ATTRIBUTE[1];
			}

			allInOne.fitmentId_ = _data.fitmentId_;
			if( fitmentList.ContainsKey( allInOne.fitmentId_ ) )
			{
				allInOne.fitmentData_ = fitmentList[ allInOne.fitmentId_ ];
			}
			
			allInOne.attribute_def_ = allInOne.master_.attribute_def_;
			
			allInOne.UpdateBattleParam();
			return allInOne;
		}
		else
		{
			TraceLogUtility.Log("[!] 未定義のIDです：UnitData.unitId_=" + _data.unitId_);
		}
		return null;
	}

	public static AllInOneUnitData Parse( API.PresentData _data )
	{
		// Only Unit-type rewards produce a unit; any other reward, or none, returns null without
		// logging.
		if( _data.reward_ != null && _data.reward_.type_ == RewardData.TYPE.Unit )
		{
			Dictionary<int,MasterUnitData> unitList = MasterUnitData.Load();
			AllInOneUnitData allInOne = new AllInOneUnitData();
			if( unitList.ContainsKey( _data.reward_.id_ ) )
			{
				allInOne.master_ = unitList[_data.reward_.id_];
			}
			if( allInOne.master_ != null )
			{
				allInOne.name_ = allInOne.master_.name_;
				// Rewards start at level 1 with fitment id 0, and fitmentData_ is never looked up,
				// so it stays null.
				allInOne.lv_ = 1;
				allInOne.color_ = _data.color_;
				
				allInOne.fitmentId_ = 0;
				
				allInOne.attribute_def_ = allInOne.master_.attribute_def_;
			
				allInOne.UpdateBattleParam();
				return allInOne;
			}
			else
			{
				TraceLogUtility.Log("[!] 未定義のIDです：UnitData.unitId_=" + _data.reward_.id_);
			}
		}
		return null;
	}
		
	//	他用
	public static AllInOneUnitData Parse( MasterUnitData _master )
	{
		AllInOneUnitData _allInOne = new AllInOneUnitData();
		_allInOne.master_ = _master;
		_allInOne.name_ = _master.name_;
		_allInOne.color_ = new UnitParam.ATTRIBUTE[1];
		_allInOne.lv_ = 1;
		
		// Reads index 0 of each base array directly. This equals what GetLvParam gives at level 1:
		// (b1 - b0) * 0 / 99 + b0 = b0.
		_allInOne.hp_ = _master.base_hp_[0];
		_allInOne.atk_ = _master.base_atk_[0];
		_allInOne.def_ = _master.base_def_[0];
		_allInOne.int_ = _master.base_int_[0];
		_allInOne.eva_ = _master.base_eva_[0];
		_allInOne.hit_ = _master.base_hit_[0];
		
		_allInOne.attribute_def_ = _master.attribute_def_;

		_allInOne.log_ = new UnitParam.UnitLog( null );		//nullでの動作?
		_allInOne.classLog_ = null;
		return _allInOne;
	}
	
	//	レベルのセット
	public void SetLevel( int _level )
	{
		// Setting lv_ directly would leave the stats at the old level; this recomputes them.
		lv_ = _level;
		UpdateBattleParam();
	}
	
	/// <summary>
	/// Recomputes all six stats from master_ at the current lv_. master_ must be set, and each base
	/// array needs at least two entries.
	/// </summary>
	void UpdateBattleParam()
	{
		hp_ = GetLvParam( master_.base_hp_ );
		atk_ = GetLvParam( master_.base_atk_ );
		def_ = GetLvParam( master_.base_def_ );
		int_ = GetLvParam( master_.base_int_ );
		eva_ = GetLvParam( master_.base_eva_ );
		hit_ = GetLvParam( master_.base_hit_ );
	}
	
	int GetLvParam( int[] _param )
	{
		// Linear interpolation in integer math, giving base[0] at level 1 and base[1] at level
		// 100. With {100, 1090} at level 50: 990 * 49 / 99 + 100 = 490 + 100 = 590. The division
		// truncates toward zero, and levels above 100 go past base[1].
		return ( _param[1]-_param[0] ) * ( lv_ - 1 ) / 99 + _param[0];
	}

	// 経験値テーブルのマスター
	public enum MasterExpParam
	{
		/// <summary>
		/// The names are turned into column keys with ToString() in MasterExpLoad.
		/// </summary>
		id = 0,
		data,
	}

	// テーブル共通経験値テーブル
	static Dictionary<int, int[]> TABLE_EXP;
	// 経験値ユニット毎取得テーブル
	public static Dictionary<int, int[]> MasterExpLoad()
	{
		// Cached after the first load; MasterExpReLoad drops the cache.
		if(TABLE_EXP != null)
		{
			return TABLE_EXP;
		}

		TABLE_EXP = new Dictionary<int, int[]>();
		
		List<ContentValues> _values = MasterAccess.SelectTableAll( MasterAccess.TABLE_NAME_unit_exp );
		
		foreach( ContentValues _c in _values )
		{
			// Rows without an id column are skipped. Rows with an empty data string are skipped
			// too, so that id gets no table.
			if( _c.Values.ContainsKey( MasterExpParam.id.ToString() ) )
			{
				int _id = (int)_c.Values[ MasterExpParam.id.ToString()];
				string _data = (string)_c.Values[ MasterExpParam.data.ToString()];
				
				if(!string.IsNullOrEmpty(_data))
				{
					// Comma-separated integers, so "0,10,30" becomes {0, 10, 30}; a non-integer
					// entry makes int.Parse throw.
					string[] _makeFitments = _data.Split(new char[]{','});
					int[] _data_array = new int[_makeFitments.Length];
					
					for(int i = 0; i < _data_array.Length; i++)
					{
						_data_array[i] = int.Parse(_makeFitments[i]);
					}
					
					TABLE_EXP[_id] = _data_array;
				}
				
			}
		}
		return TABLE_EXP;
	}

	// マスターリロード用
	public static Dictionary<int, int[]> MasterExpReLoad()
	{
		if( TABLE_EXP != null)
		{
			// Clearing first also empties the dictionary held by any caller that kept the old
			// reference.
			TABLE_EXP.Clear();
		}
		TABLE_EXP = null;
		
		return MasterExpLoad();
	}

	// 経験値取得
	public int[] GetExpTable()
	{
		if( TABLE_EXP == null)
		{
			TABLE_EXP = MasterExpLoad();
		}
		
		// Throws KeyNotFoundException if master_.expType_ has no row in the table.
		return TABLE_EXP[master_.expType_];
	}

	// レベルチェック
	public int CheckLevel( int _exp_add )
	{
		// Returns the index of the first threshold above exp_ plus _exp_add. With table {0, 10,
		// 30} and a total of 15, neither 0 nor 10 is above 15 but 30 is, so the result is 2. If no
		// entry is above the total, it returns 100.
		int[] table = GetExpTable();
		
		int _now_exp = (exp_ + _exp_add);

		for(int i = 0; i < table.Length; i++)
		{
			if(table[i] > _now_exp)
			{
				return i;
			}
		}
		
		return 100;
	}

	// プレイヤーか判定
	public bool IsPlayer()
	{
		return master_.IsPlayer();
	}
}
