/*
 * Builds party-ability objects in one of two ways. One takes server records and uses the master
 * each record carries, or else looks up abilityId_. The other takes a bare id list and marks every
 * ability it finds as open and unlocked. Both Parse overloads return an array the length of their
 * input, with null wherever no master was resolved.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllInOnePartyAbilityData
{
	public MasterPartyAbilityData master_;
	public AbilityParam.ABILITY_STATUS status_;
	public bool lock_;		//	保護フラグ
	
	public AllInOnePartyAbilityData()
	{
	}

	public static AllInOnePartyAbilityData[] Parse( API.AbilityData[] _data ) 
	{
		Dictionary<int,MasterPartyAbilityData> masterList = MasterPartyAbilityData.Load();
		
		AllInOnePartyAbilityData[] result = new AllInOnePartyAbilityData[_data.Length];
		for( int i = 0 ; i < result.Length ; ++i )
		{
			API.AbilityData data = _data[i];
			if( data != null )
			{
				AllInOnePartyAbilityData allInOne = new AllInOnePartyAbilityData();
				// A master already attached to the record wins, so the table is consulted only
				// when it is null.
				if( data.master_ != null )
				{
					allInOne.master_ = data.master_;
				}
				else if( masterList.ContainsKey( data.abilityId_ ) )
				{
					allInOne.master_ = masterList[ data.abilityId_ ];
				}

				if( allInOne.master_ != null )
				{
					// The raw status int is converted through MasterPartyAbilityData.IntToStatus
					// before it is stored.
					allInOne.status_ = MasterPartyAbilityData.IntToStatus( data.status_ );
					allInOne.lock_ = data.lock_;
					result[i] = allInOne;
				}
				else
				{
					TraceLogUtility.Log("[!] 未定義のIDです：AbilityData.abilityId_=" + data.abilityId_);
				}
			}
		}
		
		return result;
	}
	/// <summary>
	/// For when only ids are known: status is fixed to OPEN and lock_ to false for every entry
	/// found.
	/// </summary>
	public static AllInOnePartyAbilityData[] Parse( int[] _ids ) 
	{
		Dictionary<int,MasterPartyAbilityData> masterList = MasterPartyAbilityData.Load();
		
		AllInOnePartyAbilityData[] result = new AllInOnePartyAbilityData[_ids.Length];
		for( int i = 0 ; i < result.Length ; ++i )
		{
			if( masterList.ContainsKey( _ids[i] ) )
			{
				AllInOnePartyAbilityData allInOne = new AllInOnePartyAbilityData();
				allInOne.master_ = masterList[ _ids[i] ];
				allInOne.status_ = AbilityParam.ABILITY_STATUS.OPEN;
				allInOne.lock_ = false;
				result[i] = allInOne;
			}
			else
			{
				TraceLogUtility.Log("[!] 未定義のIDです：AbilityData.abilityId_=" + _ids[i]);
			}
		}
		
		return result;
	}
}
