/*
 * Holds one added-effect entry (type, rate, time and two float parameters) read from JSON, plus a
 * static master of entry arrays keyed by integer id. The first constructor call, even with null
 * JSON, builds the shared SlotTable_ that GetSlot reads, so any existing instance can answer
 * GetSlot. Load fills the master once from a bundled resource. SetMaster replaces its contents
 * from supplied JSON. Both return the same shared dictionary.
 */
using System.Collections.Generic;

public class AddEffectData
{
	/// <summary>
	/// Values come from the JSON "type" field through IntToType; the gaps, such as 10 to 20, have
	/// no named member.
	/// </summary>
	public enum TYPE{
		BAD_POISON				=	1,
		BAD_SLEEP				=	2,
		BAD_PARALYSIS			=	3,
		BAD_SWOON				=	4,
		BAD_CONFUSION			=	5,
		BAD_SILENCE				=	6,
		BAD_SEALED				=	7,
		BAD_RESTRAINT			=	8,
		BAD2_RESILIENCE			=	9,
		GOOD_REGENERATING		=	21,
		//	基本ステの変更
		CHANGE_HP				=	31,
		CHANGE_ATK				=	32,
		CHANGE_DEF				=	33,
		CHANGE_INT				=	34,
		CHANGE_HIT				=	35,
		CHANGE_EVA				=	36,
		CHANGE_SPD_MOVE			=	37,
		CHANGE_SPD_ACTION		=	38,
		CHANGE_RATE_CRITICAL	=	39,
		CHANGE_SPD_COOLDOWN		=	40,
		CHANGE_MP_MAX			=	41,
		CHANGE_MP_USE			=	42,
		//	属性防御
		CHANGE_ATTDEF_1			=	61,
		CHANGE_ATTDEF_2			=	62,
		CHANGE_ATTDEF_3			=	63,
		CHANGE_ATTDEF_4			=	64,
		CHANGE_ATTDEF_5			=	65,
		CHANGE_ATTDEF_6			=	66,
		CHANGE_ATTDEF_7			=	67,
		//	状態耐性
		CHANGE_BADDEF_1			=	71,
		CHANGE_BADDEF_2			=	72,
		CHANGE_BADDEF_3			=	73,
		CHANGE_BADDEF_4			=	74,
		CHANGE_BADDEF_5			=	75,
		CHANGE_BADDEF_6			=	76,
		CHANGE_BADDEF_7			=	77,
		CHANGE_BADDEF_8			=	78,
		CHANGE_BADDEF_9			=	79,
	}
	
	/// <summary>
	/// status_add_effext優先度
	/// </summary>
	public static Dictionary<TYPE,int> SlotTable_;

	public TYPE type_;
	public int rate_;
	public int time_;
	public float param1_;
	public float param2_;
	
	public AddEffectData( JsonData _json )
	{
		// Built on the first construction and shared by all instances. The eight types BAD_POISON
		// to BAD_RESTRAINT all share slot 0. Every later type gets its own slot, counting up:
		// BAD2_RESILIENCE is 1, GOOD_REGENERATING 2, CHANGE_HP 3, and CHANGE_BADDEF_9 ends at 30.
		if( SlotTable_ == null )
		{
			SlotTable_ = new Dictionary<TYPE,int>();
			int i = 0;
			SlotTable_[TYPE.BAD_POISON] = i;
			SlotTable_[TYPE.BAD_SLEEP] = i;
			SlotTable_[TYPE.BAD_PARALYSIS] = i;
			SlotTable_[TYPE.BAD_SWOON] = i;
			SlotTable_[TYPE.BAD_CONFUSION] = i;
			SlotTable_[TYPE.BAD_SILENCE] = i;
			SlotTable_[TYPE.BAD_SEALED] = i;
			SlotTable_[TYPE.BAD_RESTRAINT] = i;
			// Moves past the shared slot 0 so that the next type starts at 1.
			i++;
			SlotTable_[TYPE.BAD2_RESILIENCE] = i++;
			SlotTable_[TYPE.GOOD_REGENERATING] = i++;
			SlotTable_[TYPE.CHANGE_HP] = i++;
			SlotTable_[TYPE.CHANGE_ATK] = i++;
			SlotTable_[TYPE.CHANGE_DEF] = i++;
			SlotTable_[TYPE.CHANGE_INT] = i++;
			SlotTable_[TYPE.CHANGE_HIT] = i++;
			SlotTable_[TYPE.CHANGE_EVA] = i++;
			SlotTable_[TYPE.CHANGE_SPD_MOVE] = i++;
			SlotTable_[TYPE.CHANGE_SPD_ACTION] = i++;
			SlotTable_[TYPE.CHANGE_RATE_CRITICAL] = i++;
			SlotTable_[TYPE.CHANGE_SPD_COOLDOWN] = i++;
			SlotTable_[TYPE.CHANGE_MP_MAX] = i++;
			SlotTable_[TYPE.CHANGE_MP_USE] = i++;
			SlotTable_[TYPE.CHANGE_ATTDEF_1] = i++;
			SlotTable_[TYPE.CHANGE_ATTDEF_2] = i++;
			SlotTable_[TYPE.CHANGE_ATTDEF_3] = i++;
			SlotTable_[TYPE.CHANGE_ATTDEF_4] = i++;
			SlotTable_[TYPE.CHANGE_ATTDEF_5] = i++;
			SlotTable_[TYPE.CHANGE_ATTDEF_6] = i++;
			SlotTable_[TYPE.CHANGE_ATTDEF_7] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_1] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_2] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_3] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_4] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_5] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_6] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_7] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_8] = i++;
			SlotTable_[TYPE.CHANGE_BADDEF_9] = i++;
		}
		
		// With null JSON every field keeps its default, so type_ is 0, which is no named member,
		// and the rest are zeros.
		if( _json != null )
		{
			this.type_ = AddEffectData.IntToType( _json.GetInt( "type" ) );
			this.rate_ = _json.GetInt( "rate" );
			this.time_ = _json.GetInt( "time" );
			// The parameters arrive as strings and are parsed to float; a null string leaves that
			// field at 0.
			string p1 = _json.GetString( "param1" );
			string p2 = _json.GetString( "param2" );
			
			// Both parses share one try, so a format failure in param1 also skips param2, and the
			// exception is swallowed.
			try
			{
				if( p1 != null )
				{
					this.param1_ = float.Parse( p1 );
				}
				if( p2 != null )
				{
					this.param2_ = float.Parse( p2 );
				}
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Shared master of effect arrays keyed by id; Load fills it lazily and SetMaster replaces its
	/// contents.
	/// </summary>
	static Dictionary<int, AddEffectData[]> master_ = null;
	/// <summary>
	/// Passing true skips loading and returns the current master, which is null if nothing has been
	/// loaded or set yet.
	/// </summary>
	public static Dictionary<int, AddEffectData[]> Load( bool _flag = false )
	{
		// Loads only once; later calls return the cached dictionary.
		if( !_flag && master_ == null )
		{
			master_ = new Dictionary<int, AddEffectData[]>();
			
			JsonData _obj = new JsonData();
			_obj.ParseResource( "DataBase/table_addEffect" );
			
			JsonData _data = _obj.GetJson ( "data" );
			string[] _keys = _data.GetJsonKeys();
			
			// Any exception here, such as a non-numeric key, ends the loop and is swallowed, so
			// master_ keeps only the entries added before it.
			try
			{
				foreach( string _key in _keys )
				{
					int _index = int.Parse( _key );
					JsonData[] Json_array = _data.GetJsonArray( _key );
					
					if( Json_array != null && Json_array.Length > 0 )
					{
						AddEffectData[] _array = new AddEffectData[Json_array.Length];
						for( int i = 0; i < _array.Length; i++ )
						{
							_array[i] = new AddEffectData( Json_array[i] );
						}
						master_[_index] = _array;
					}
					else
					{
						// A key with an empty or missing array is still stored, mapped to null, so
						// callers must check the value as well as the key.
						master_[_index] = null;
					}
				}
			}
			catch{}
		}
		return master_;
	}
	/// <summary>
	/// Clears and reuses the existing dictionary, so references returned by earlier Load calls see
	/// the new contents. There is no catch here, so a non-numeric key throws after the clear. A
	/// null argument leaves the master empty but non-null, which also stops Load from loading.
	/// </summary>
	public static Dictionary<int, AddEffectData[]> SetMaster( JsonData _json )
	{
		if( master_ != null )
		{
			master_.Clear();
		}
		else
		{
			master_ = new Dictionary<int, AddEffectData[]>();
		}

		if( _json != null )
		{
			string[] _keys = _json.GetJsonKeys();
			foreach( string _key in _keys )
			{
				int _index = int.Parse( _key );
				JsonData[] Json_array = _json.GetJsonArray( _key );
				
				if( Json_array != null && Json_array.Length > 0 )
				{
					AddEffectData[] _array = new AddEffectData[Json_array.Length];
					for( int i = 0; i < _array.Length; i++ )
					{
						_array[i] = new AddEffectData( Json_array[i] );
					}
					master_[_index] = _array;
				}
				else
				{
					master_[_index] = null;
				}
			}
		}
		
		return master_;
	}
	
	/// <summary>
	/// Plain cast, so any int is accepted, including values with no named member.
	/// </summary>
	public static AddEffectData.TYPE IntToType( int _type )
	{
		return (AddEffectData.TYPE)_type;
	}
	
	// 現在の情報かどうかを調べるため
	public int GetSlot()
	{
		// Throws KeyNotFoundException for a type missing from SlotTable_, such as one made by
		// IntToType from an unnamed value.
		return SlotTable_[type_];
	}
}
