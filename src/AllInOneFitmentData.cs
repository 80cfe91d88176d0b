/*
 * Joins each server fitment record with its master definition by id, and copies the per-player
 * fields (volume, open, eat and lock flags, makeFlag_) into one object.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllInOneFitmentData
{
	public MasterFitmentData master_;

	public int		volume_;
	public bool		open_;		//  解放アイテム?			
	public bool		eatFlg_;	//	 食材使用装備?
	public bool		lock_;							//	保護フラグ
	public int		makeFlag_;		//	装置/装備識別（装置であるかの判定に使用）

	/// <summary>
	/// Private, so instances come only from Parse.
	/// </summary>
	AllInOneFitmentData()
	{
	}

	public static AllInOneFitmentData[] Parse( API.FitmentData[] _data ) 
	{
		Dictionary<int, MasterFitmentData> masterList = MasterFitmentData.Load();
		
		// The result keeps the input's length and order. A null record, or an id missing from the
		// master, leaves a null slot, so callers must skip nulls.
		AllInOneFitmentData[] result = new AllInOneFitmentData[_data.Length];
		for( int i = 0 ; i < result.Length ; ++i )
		{
			API.FitmentData data = _data[i];
			if( data != null )
			{
				if( masterList.ContainsKey( data.id_ ) )
				{
					AllInOneFitmentData allInOne = new AllInOneFitmentData();
					allInOne.master_ = masterList[ data.id_ ];
					allInOne.volume_ = data.volume_;
					allInOne.open_ = data.open_;		
					allInOne.eatFlg_ = data.eatFlg_;		
					allInOne.lock_ = data.lock_;
					allInOne.makeFlag_ = data.makeFlag_;
					result[i] = allInOne;
				}
				else
				{
					TraceLogUtility.Log("[!] 未定義のIDです：AbilityData.abilityId_=" + data.id_);
				}
			}
		}		
		return result;
	}
}
