/*
 * Holds passive-skill trigger conditions keyed by integer id, filled from JSON by SetMaster. Load
 * only returns that dictionary, creating an empty one if none exists, and never reads the
 * database.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using tentacle.conversion;

using SaveData;

/// <summary>
/// パッシブスキルのマスターデータ
/// </summary>
public class PassiveTriggerData {
	/// <summary>
	/// 発動条件のタイプ
	/// </summary>
	public enum TYPE {
		HP_DOWN1	= 1,				// HP減少 (損失HP ≦ param1 x最大HP )
		DAMAGE		= 2,				// ダメージ攻撃 (敵防御力 ≦ param1 x味方攻撃力 )
		FITMENT_NO_WEAPON = 3,			// 装着ユニット (装着数 ≦ param1 )
		FITMENT		= 4					// 装着装備 (装着数 ≦ param1 )
	};

	public TYPE type_;
	public int rate_;
    public float param1_;
	public float param2_;
	public int limit_;

	private PassiveTriggerData( JsonData _json ) {
		if( _json != null ){
			type_	= IntToType( _json.GetInt( "type" ) );
            rate_   = _json.GetInt("rate");
            string _tmpParam1 = _json.GetString("param1");
			string _tmpParam2 = _json.GetString("param2");

			// Both parses share one try block. If param1 fails, param2 is not parsed and stays 0,
			// and a missing param also stays 0. float.Parse follows the current culture.
			try {
				if( _tmpParam1 != null ){
					param1_ = float.Parse(_tmpParam1);
				}
				if( _tmpParam2 != null ){
					param2_ = float.Parse(_tmpParam2);
				}
			} catch {
			}
			limit_	= _json.GetInt( "limit" );
		}
	}

    private static Dictionary<int, PassiveTriggerData> master_;
    public static Dictionary<int, PassiveTriggerData> Load( bool _flag=false )
	{
        if( master_ == null ) {
            master_ = new Dictionary<int, PassiveTriggerData>();
		}
		return master_;
	}

    public static Dictionary<int, PassiveTriggerData> SetMaster(JsonData _json)
    {
        if(master_ != null) {
            master_.Clear();
        } else {
            master_ = new Dictionary<int, PassiveTriggerData>();
        }

        if(_json != null) {
			string[] keys = _json.GetJsonKeys();
            foreach(string _key in keys) {
				// Every key must be an integer string, or int.Parse throws. Entries whose data is
				// null are skipped.
				int id = int.Parse(_key);
				JsonData _data = _json.GetJson(_key);
                if(_data != null && _data.JsonValue != null) {
					master_.Add( id, new PassiveTriggerData( _data ) );
				}
			}
		}
		return master_;
	}

    public static TYPE IntToType(int _type)
    {
        // A plain cast with no range check, so 7 yields an unnamed TYPE value.
        return (TYPE)_type;
    }
}
