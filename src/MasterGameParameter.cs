/*
 * Loads tunable game values once into a static id-keyed cache, each stored as the ratio val1/val2.
 * GetParameter reads that ratio by GameParameter id, running Load on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class MasterGameParameter {

	public enum MasterParam
	{
		id,
		val1,
		val2	
	}
	
	public int 	id_		{ get; private set; }
	public int	val1_	{ get; private set; }
	public int	val2_	{ get; private set; }
	public float paramter_{ get; private set; }
	
	public static Dictionary<int, MasterGameParameter> master_ = null; // マスターデータのテーブル

	public MasterGameParameter( ContentValues _values ){

		if( _values != null ){

			// Missing columns leave id, val1 or val2 at 0. Rows with no id all share key 0, and
			// the later ones win.
			if( _values.Values.ContainsKey( MasterParam.id.ToString() )){
				this.id_ = (int)_values.Values[ MasterParam.id.ToString() ] ;
			}
			if( _values.Values.ContainsKey( MasterParam.val1.ToString() ) ){
				this.val1_ = (int)_values.Values[ MasterParam.val1.ToString() ];
			}
			if( _values.Values.ContainsKey( MasterParam.val2.ToString() ) ){
				this.val2_ = (int)_values.Values[ MasterParam.val2.ToString() ];
			}

			// 数値が存在する場合は値を設定する
			if( 0 < this.val2_ ){
				this.paramter_ = (float)this.val1_ / (float)this.val2_;
			}
		}

	}

	public static Dictionary<int, MasterGameParameter> Load(){

		if( MasterGameParameter.master_ == null ){
			MasterGameParameter.master_ = new Dictionary<int, MasterGameParameter>();
			List<ContentValues> valuesList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_game_param);
			foreach( ContentValues value in valuesList){
				MasterGameParameter master = new MasterGameParameter(value);
				int id = master.id_;
				MasterGameParameter.master_[id] = master;
			}
		}

		return MasterGameParameter.master_;
	}

	public static Dictionary<int, MasterGameParameter> ReLoad(){

		if( MasterGameParameter.master_ != null ){
			MasterGameParameter.master_.Clear();
			MasterGameParameter.master_ = null;
		}

		return MasterGameParameter.Load();
	}

	public static float GetParameter( GameParameter _type ){

		Dictionary< int, MasterGameParameter >  table = MasterGameParameter.Load();

		int typeInt = (int)_type;
		if( table.ContainsKey( typeInt ) ){
			return table[ typeInt ].paramter_;
		}

		// An unknown id yields 1, while a known row with no positive val2 yields 0.
		return 1f;
	}
}
