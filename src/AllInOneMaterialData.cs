/*
 * Joins each server material record with its master definition by id, carrying over the three
 * volume counts and the lock flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllInOneMaterialData
{
	public MasterMaterialData master_;
	
	public int	volume_;
	public int	sellVolume_;
	public int	stockVolume_;
	public bool	lock_;		//	保護フラグ

	/// <summary>
	/// Private, so Parse is the only way to build one.
	/// </summary>
	AllInOneMaterialData()
	{
	}

	public static AllInOneMaterialData[] Parse( API.MaterialData[] _data ) 
	{
		Dictionary<int, MasterMaterialData> masterList = MasterMaterialData.Load();
		
		// Same length and order as the input. Null records and unknown ids leave null entries, and
		// unknown ids are also logged.
		AllInOneMaterialData[] result = new AllInOneMaterialData[_data.Length];
		for( int i = 0 ; i < result.Length ; ++i )
		{
			API.MaterialData data = _data[i];
			if( data != null )
			{
				if( masterList.ContainsKey( data.id_ ) )
				{
					AllInOneMaterialData allInOne = new AllInOneMaterialData();
					allInOne.master_ = masterList[ data.id_ ];
					allInOne.volume_ = data.volume_;
					allInOne.sellVolume_ =data.sellVolume_;
					allInOne.stockVolume_ = data.stockVolume_;
					allInOne.lock_ = data.lock_;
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
