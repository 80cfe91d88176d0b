/*
 * Holds guild option tables and a wrapper around the player's API.Guild record. Each string table
 * is parallel to the int table after it, so an index found in the int table picks the label.
 * GuildInfo returns defaults when no record is held, and its Pos methods turn stored values into
 * those table indices.
 */
using UnityEngine;

namespace GuildData
{
	public class Statics
	{
		/// <summary>
		/// Index i labels the value GUILD_JOIN_CONDITION_INT[i]; both tables hold 11 entries.
		/// </summary>
		public static readonly string[] GUILD_JOIN_CONDITION_STR = new string[]
		{
			"誰でも参加可能",
			"傭兵団Lv10以上",
			"傭兵団Lv20以上",
			"傭兵団Lv30以上",
			"傭兵団Lv40以上",
			"傭兵団Lv50以上",
			"傭兵団Lv60以上",
			"傭兵団Lv70以上",
			"傭兵団Lv80以上",
			"傭兵団Lv90以上",
			"傭兵団Lv100"
		};

		public static readonly int[] GUILD_JOIN_CONDITION_INT = new int[]
		{
			1,
			10,
			20,
			30,
			40,
			50,
			60,
			70,
			80,
			90,
			100
		};
		
		public static readonly string[] GUILD_POLICY_STR = new string[]
		{
			"誰でも歓迎",
			"初心者歓迎",
			"中級者歓迎",
			"上級者歓迎",
			"募集しない"
		};
		
		
		/// <summary>
		/// Values 1 to 5, parallel to the five labels in GUILD_POLICY_STR.
		/// </summary>
		public static readonly int[] GUILD_POLICY_INT = new int[]
		{
			1,
			2,
			3,
			4,
			5,
		};
		
	}

	public class GuildInfo
	{
		public API.Guild infoData_ = null;

		/// <summary>
		/// Membership is inferred only from whether a record is held; Clear makes this false.
		/// </summary>
		public bool isJoin { get{ return infoData_ != null; } }

		public int GetGuildId()
		{
			if( infoData_ != null )
			{
				return infoData_.id_;
			}
			return -1;
		}

		public string GetGuildName()
		{
			if( infoData_ != null )
			{
				return infoData_.name_;
			}
			return string.Empty;
		}

		public void SetGuildName( string _name )
		{
			if( infoData_ != null )
			{
				infoData_.name_ = _name;
			}
		}

		public int GetJoinCondition()
		{
			if( infoData_ != null )
			{
				return infoData_.joinCondition_;
			}
			// With no record the default 1 equals the first join-condition value.
			return 1;
		}
		
		public void SetJoinCondition( int _joinCondition )
		{
			if( infoData_ != null )
			{
				infoData_.joinCondition_ = _joinCondition;
			}
		}

		/// <summary>
		/// Example: a joinCondition of 30 gives index 3; a value not in the table, or no record,
		/// gives 0.
		/// </summary>
		public int GetJoinConditionPos()
		{
			if( infoData_ != null )
			{
				for( int i=0; i<GuildData.Statics.GUILD_JOIN_CONDITION_INT.Length; i++ )
				{
					if( GuildData.Statics.GUILD_JOIN_CONDITION_INT[i] == infoData_.joinCondition_ )
					{
						return i;
					}
				}
			}
			return 0;
		}

		public int GetPolicy()
		{
			if( infoData_ != null )
			{
				return infoData_.policy_;
			}
			return 1;
		}

		public void SetPolicy( int _policy )
		{
			if( infoData_ != null )
			{
				infoData_.policy_ = _policy;
			}
		}

		/// <summary>
		/// Example: a policy of 4 gives index 3; a value not in the table, or no record, gives 0.
		/// </summary>
		public int GetPolicyPos()
		{
			if( infoData_ != null )
			{
				for( int i=0; i<GuildData.Statics.GUILD_POLICY_INT.Length; i++ )
				{
					if( GuildData.Statics.GUILD_POLICY_INT[i] == infoData_.policy_ )
					{
						return i;
					}
				}
			}
			return 0;
		}

		public void Clear()
		{
			infoData_	= null;
		}	
	}
}
