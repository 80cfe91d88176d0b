/*
 * Carries what a hunt needs from stage selection into the hunt. This covers the chosen stage, area
 * and friend, the party and ability picks, unit data, the parsed stage and the required
 * facilities. It also holds wave, floor and save strings, title-screen values and endless-dungeon
 * settings. Callers fill the fields; the constructor only sets huntState_ to INVALID, and Clear
 * releases most references.
 */
using System.Collections.Generic;
using UnityEngine;
using API;

/// <summary>
/// 探索データ受け渡し用クラス
/// </summary>
public class HuntingNeedData
{
	public UserDataManager.HuntingState huntState_;

	public string waveData_;
	public string floorData_;
	public string saveData_;

	/// <summary>タイトル画面の周回報酬値</summary>
	public int[] bonusList_;

	// タイトル画面のステータス表示情報
	public TitleStatusData titleStatus_;

	/// <summary>エンドレスダンジョンコード</summary>
	public string endlessDungeonCode_;
	public string endlessDungeonParam2_;
	public string endlessDungeonParam3_;
	public string endlessDungeonParam4_;
	public int endlessDungeonParam5_ = 0;

	/// <summary>エンドレスダンジョンの周遊設定</summary>
	public bool isEndlessDungeon_;

	public HuntingNeedData()
	{
		// Every other field starts at its type default: null, 0 or false.
		huntState_ = UserDataManager.HuntingState.INVALID;
	}

	/// <summary>ステージ場所</summary>
	public HuntingStage.SubHuntStage stageData_
	{
		get;
		set;
	}

	/// <summary>エリア場所</summary>
	public HuntingStage.SubHuntArea areaData_
	{
		get;
		set;
	}

	/// <summary>フレンド情報</summary>
	public FriendlyTroops friendData_
	{
		get;
		set;
	}

	/// <summary>部隊リストインデックス</summary>
	public int partyIndex_
	{
		get;
		set;
	}

	/// <summary>アビリティリストインデックス</summary>
	public int abilityIndex_
	{
		get;
		set;
	}

	/// <summary>ユニットデータ</summary>
	public UnitData[] unitData_
	{
		get;
		set;
	}

	/// <summary>エンドレスダンジョンのユニットデータ</summary>
	public Dictionary<int, UnitData[]> endlessUnitData_
	{
		get;
		set;
	}

	/// <summary>アビリティデータ</summary>
	public AllInOnePartyAbilityData[] abilityData_
	{
		get;
		set;
	}

	/// <summary>ステージ情報</summary>
	public ParserHuntingStage parserStage_
	{
		get;
		set;
	}

	/// <summary>必要拠点施設リスト</summary>
	public Dictionary<int, MasterFitmentData> needFitmentList_
	{
		get;
		set;
	}

	public int waveIndex_ 
	{ 
		get; 
		set; 
	}

	public int floorIndex_
	{
		get;
		set;
	}

	public int deckIndex_
	{
		get;
		set;
	}

	public int deckFlag_
	{
		get;
		set;
	}

	/// <summary>クリア時に呼ぶ</summary>
	public void Clear()
	{
		// Leaves huntState_, the wave, floor and save strings, bonusList_, the index fields, the
		// endless-dungeon fields and endlessUnitData_ untouched.
		stageData_ = null;
		areaData_ = null;
		friendData_ = null;

		if (unitData_ != null)
		{
			for (int i = 0; i < unitData_.Length; ++i)
			{
				// Each slot is nulled before the array is dropped, so any other holder of the same
				// array also sees empty slots.
				unitData_[i] = null;
			}
			unitData_ = null;
		}

		if (abilityData_ != null)
		{
			for (int i = 0; i < abilityData_.Length; ++i)
			{
				abilityData_[i] = null;
			}
			abilityData_ = null;
		}

		parserStage_ = null;

		if (needFitmentList_ != null)
		{
			// needFitmentList_ and titleStatus_ are emptied in place, but the references
			// themselves are kept.
			needFitmentList_.Clear();
		}

		if (titleStatus_ != null)
		{
			titleStatus_.Clear();
		}
	}
}
