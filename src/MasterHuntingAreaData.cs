/*
 * Caches hunting-area master rows by id, each holding display order, name, stamina cost, wave
 * count, stage id and unlock rule. Load reads the table once and reuses it, and ReLoad clears and
 * rebuilds it. The static helpers turn stored integers into the enums declared at the end of the
 * class.
 */
using UnityEngine;
using System.Collections.Generic;


// 狩猟エリアマスタデータ
public class MasterHuntingAreaData
{
	public enum MasterParam
	{
		id,
		order_num,
		name,
		stamina,
		complete_description,
		wave,
		stage_id_,
		unlock_type,
	}

	private static Dictionary<int, MasterHuntingAreaData> master_;

	public int id_;
	public int sort_;	// 表示順
	public string name_;
	public int stamina_;
	public string completeDescription_;
	public int wave_;
	public int sgate_id_;
	public UnlockType unlockType_;

	// 初期化用
	private MasterHuntingAreaData()
	{

	}

	// constructor
	public MasterHuntingAreaData(JsonData _json)
	{
		if(_json!=null){
			id_ = _json.GetInt(MasterParam.id.ToString());
			sort_ = _json.GetInt(MasterParam.order_num.ToString());
			// The column read is literally named stage_id_, trailing underscore included, as the
			// enum spells it.
			sgate_id_ = _json.GetInt(MasterParam.stage_id_.ToString());
			name_ = _json.GetString(MasterParam.name.ToString());
			stamina_ = _json.GetInt(MasterParam.stamina.ToString());
			wave_ = _json.GetInt(MasterParam.wave.ToString());
			completeDescription_ = _json.GetString(MasterParam.complete_description.ToString());
			// Unknown unlock numbers become None.
			unlockType_ = IntToUnlockType( _json.GetInt(MasterParam.unlock_type.ToString()));
		}
	}

	public static Dictionary<int, MasterHuntingAreaData> Load()
	{
		if (master_ == null) {
			master_ = new Dictionary<int, MasterHuntingAreaData>();
			List<ContentValues> valuesList = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_hunt_area);
			JsonData[] jsonTable = new JsonData[valuesList.Count];
			
			for(int i=0; i<valuesList.Count;i++){
				jsonTable[i] = new JsonData(valuesList[i].Values);
			}
			for (int i = 0; i < jsonTable.Length; i++) {
				MasterHuntingAreaData master = new MasterHuntingAreaData(jsonTable[i]);
				// Duplicate ids keep the last row.
				master_[master.id_] = master;
			}
		}

		return master_;
	}

	// 再読み込み
	public static Dictionary<int, MasterHuntingAreaData> ReLoad()
	{
		if(master_ != null)
		{
			// Cleared in place, so dictionaries returned earlier become empty.
			master_.Clear ();
		}
		master_ = null;
		return Load ();
	}

	// 解禁タイプを取得
	public static MasterHuntingAreaData.UnlockType IntToUnlockType(int _unlockType){
		MasterHuntingAreaData.UnlockType retUnlockType = MasterHuntingAreaData.UnlockType.None;
		// Scans the declared values in turn: 2 gives WarClear and 7 gives None.
		foreach( MasterHuntingAreaData.UnlockType unlockType in System.Enum.GetValues(typeof(MasterHuntingAreaData.UnlockType))){
			if(_unlockType == (int)unlockType){
				retUnlockType = unlockType;
				break;
			}
		}
		return retUnlockType;
	}

	public static MasterHuntingAreaData.CompleteType IntToCompleteType(int _completeType){
		// The same scan, but numbers outside 1 to 6, such as 0, fall back to TimeAttack.
		MasterHuntingAreaData.CompleteType retCompleteType = MasterHuntingAreaData.CompleteType.TimeAttack;
		foreach( MasterHuntingAreaData.CompleteType completeType in System.Enum.GetValues(typeof(MasterHuntingAreaData.CompleteType))){
			if(_completeType == (int)completeType){
				retCompleteType = completeType;
				break;
			}
		}
		return retCompleteType;
	}


	/// <summary>
	/// These numbers are the stored complete-type codes that IntToCompleteType accepts.
	/// </summary>
	public enum CompleteType
	{
		TimeAttack = 1,		//時間制限
		UnitHP = 2,			//HP半減
		UnitType = 3,		//属性縛り
		UnitVolume = 4,		//UNIT人数縛り
		AbilityType = 5,	//能力縛り
		AbilityVolume = 6,	//行動回数制限
	}
	
	public enum UnlockType
	{
		None = 0,
		HuntClear = 1,
		WarClear = 2,
	}

}
