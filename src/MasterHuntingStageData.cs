/*
 * Holds hunting stage master rows and caches them in a static dictionary keyed by stage id. Load
 * reads every row of the hunting stage table through MasterAccess, wraps it in JsonData and builds
 * one record per row; ReLoad empties that cache and rebuilds it. GetHuntingStage filters the
 * cached records by stage type, and the two IntTo helpers turn raw column integers into enums with
 * fallbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class MasterHuntingStageData
{
	public enum MasterParam
	{
		id,
		order_num,
		name,
		description,
		stage_type,
		start_date,
		end_date,
		open,
		image,
		unlock_type,
	}
	
	public enum StageType {
		Story = 1,
		Limited = 2,
		Monday = 3,
		Tuesday = 4,
		Wednesday = 5,
		Thursday = 6,
		Friday = 7,
		Saturday = 8,
		Sunday = 9,
		Tutorial = 10,
		EndlessDungeon = 11, //エンドレスダンジョン
	}
	
	public enum UnlockType {
		None = 0,			// 解放条件なし
		HuntClear = 1,		// 狩猟依頼を解放・クリアした
		WarClear = 2,		// 闘技場DAWNランクをクリアした
	}

	private static Dictionary<int, MasterHuntingStageData> master_ = null;
	public int id_;
	public int sort_;
	public string name_;
	public string description_;
	public StageType stageType_;
	public int startDate_;
	public int endDate_;
	public bool open_;
	public string image_;
	public UnlockType unlockType_;	// 解放条件
	
	
	
	/// <summary>
	/// Private, so outside code can only create records from JSON.
	/// </summary>
	private MasterHuntingStageData (){}
	
	public MasterHuntingStageData(JsonData _json)
	{
		// A null argument leaves every field at its default, so the record has id 0.
		if (_json != null) {
			id_ = _json.GetInt (MasterParam.id.ToString ());
			name_ = _json.GetString (MasterParam.name.ToString ());
			description_ = _json.GetString (MasterParam.description.ToString ());
			stageType_ = IntToStageType (_json.GetInt (MasterParam.stage_type.ToString ()));
			startDate_ = _json.GetInt (MasterParam.start_date.ToString ());
			endDate_ = _json.GetInt (MasterParam.end_date.ToString ());
			// Only the value 1 counts as open; any other value is closed.
			open_ = _json.GetInt (MasterParam.open.ToString ()) == 1;
			image_ = _json.GetString (MasterParam.image.ToString ());
			sort_ = _json.GetInt (MasterParam.order_num.ToString ());
			unlockType_ = IntToUnlockType (_json.GetInt (MasterParam.unlock_type.ToString ()));
		}
	}
	
	/* マスタロード */
	public static Dictionary<int, MasterHuntingStageData> Load()
	{
		if (master_ == null) {
			master_ = new Dictionary<int, MasterHuntingStageData> ();
			List<ContentValues> values = MasterAccess.SelectTableAll (MasterAccess.TABLE_NAME_hunt_stage);
			JsonData[] jsons = new JsonData[values.Count];
			for (int i = 0; i < values.Count; i++) {
				jsons [i] = new JsonData (values [i].Values);
			}
			for (int i = 0; i < jsons.Length; i++) {
				MasterHuntingStageData data = new MasterHuntingStageData (jsons [i]);
				// Uses indexer assignment, so a later row with the same id replaces the earlier
				// one.
				master_ [data.id_] = data;
			}
		}
		
		return master_;
	}
	
	/* リロード */
	public static Dictionary<int, MasterHuntingStageData>	ReLoad()
	{
		if (master_ != null) {
			master_.Clear ();
		}
		master_ = null;
		
		return Load ();
	}
	
	/* ステージリスト取得 */
	public static List<MasterHuntingStageData> GetHuntingStage( StageType _type )
	{
		// Always returns a list, which is empty when no stage matches. Items come in dictionary
		// enumeration order; sort_ is not applied.
		List<MasterHuntingStageData> ret = new List<MasterHuntingStageData>();
		Dictionary<int, MasterHuntingStageData> all = MasterHuntingStageData.Load ();

		if (all != null) {
			foreach(KeyValuePair<int, MasterHuntingStageData> item in all) {
				if( item.Value == null ) {
					continue;
				}
				if( item.Value.stageType_ == _type ) {
					ret.Add( item.Value );
				}
			}
		}
		
		return ret;
	}
	
	/**
	 *  intデータからEnumのステージタイプに変換する
	 * 
	 * @param _stageType int データID
	 * @return StageType Enumのデータ
	 */
	public static StageType IntToStageType(int _stageType )
	{
		foreach (StageType ret in Enum.GetValues(typeof(StageType))) {
			if (_stageType == (int)ret) {
				return ret;
			}
		}
		
		// Unknown stage type values are treated as Story.
		return StageType.Story;
	}
	
	/**
	 *  intデータからEnumの解放条件タイプに変換する
	 * @param _unlockType int データID
	 * @return UnlockType Enumのデータ
	 */
	public static UnlockType IntToUnlockType( int _unlockType )
	{
		foreach (UnlockType ret in Enum.GetValues(typeof(UnlockType))) {
			if (_unlockType == (int)ret) {
				return ret;
			}
		}
		
		// Unknown unlock values are treated as having no unlock condition.
		return UnlockType.None;
	}

}
