/*
 * Holds the player's hunting stages as one shared instance, rebuilt by Parse from a server
 * response combined with stage and area master data. Parse indexes the response's area and stage
 * status entries by id, then walks every master stage and keeps only those allowed in the current
 * mode. Outside tutorial mode a kept stage must also be open by flag, date range and weekday.
 * Every kept stage needs either a status entry or an unlock type of 0. Kept stages are sorted by
 * descending sort_ and split into story, weekly and limited lists plus one dungeon stage, which
 * GetHuntDataAll hands out, while Clear deletes and empties them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using HuntingStage;


/// ====================================================================================================
/// <summary>
/// 狩猟ステージデータ
/// </summary>
public class HuntStageData
{
	//===========================================================================
	//
	//	メンバ変数
	//
	//===========================================================================
	#region メンバ変数
	private List<SubHuntStage> storyList_;
	private List<SubHuntStage> weeklyList_;
	private List<SubHuntStage> limitedList_;
	/// <summary>
	/// Stage of any type other than Story, Limited and Weekly; null until Parse finds one.
	/// </summary>
	private SubHuntStage dungeon_;
	#endregion

	#region コンストラクタ
	public HuntStageData()
	{
		storyList_ = new List<SubHuntStage>();
		weeklyList_ = new List<SubHuntStage>();
		limitedList_ = new List<SubHuntStage>();
	}

	#endregion
	
	//===========================================================================
	//
	//	メソッド
	//
	//===========================================================================
	#region メソッド(Static)
	private static HuntStageData instance_ = new HuntStageData();
	/// <summary>
	/// インスタンス取得
	/// </summary>
	public static HuntStageData GetInstance()
	{
		// Always the same object, created by the static field initializer.
		return instance_;
	}
	#endregion	
	
	#region メソッド
	/// <summary>
	/// 読み込み
	/// </summary>
	/// <param name="_json">JSONテキストデータ</param>
	public void Parse(JsonData _json, bool _isTutrial = false)
	{
		// Old entries are only removed from the lists here; Clear is the path that also calls
		// Delete on them.
		if(storyList_ != null)
		{
			storyList_.Clear();
		}
		if(weeklyList_ != null)
		{
			weeklyList_.Clear();
		}
		if(limitedList_ != null)
		{
			limitedList_.Clear();
		}
		if(dungeon_ != null)
		{
			dungeon_ = null;
		}

		// Area status entries become a lookup by id that is handed to every SubHuntStage. Null
		// slots are skipped, and a repeated id makes Dictionary.Add throw.
		JsonData[] areaStatusJsonArray = _json.GetJsonArray("area_status_list");
		Dictionary<int, API.HuntingAreaData> areaStatusList = new Dictionary<int, API.HuntingAreaData>();
		if(areaStatusJsonArray != null)
		{
			for(int i = 0; i < areaStatusJsonArray.Length; ++i)
			{
				if(areaStatusJsonArray[i] == null)
				{
					continue;
				}

				API.HuntingAreaData data = new API.HuntingAreaData(areaStatusJsonArray[i]);
				areaStatusList.Add(data.id_, data);
			}

			// The area master is loaded only when the response has an area array.
			MasterHuntingAreaData.Load();
		}

		JsonData[] stageStatusJsonArray = _json.GetJsonArray("stage_status_list");
		ArrayList list = new ArrayList();
		Dictionary<int, API.HuntingStageData> stageStatusList = new Dictionary<int, API.HuntingStageData>();
		if(stageStatusJsonArray != null)
		{
			for(int i = 0; i < stageStatusJsonArray.Length; ++i)
			{
				if(stageStatusJsonArray[i] == null)
				{
					continue;
				}

				API.HuntingStageData data = new API.HuntingStageData(stageStatusJsonArray[i]);
				// The indexer lets a later entry with the same id replace an earlier one instead
				// of throwing.
				stageStatusList[data.id_] = data;
			}
		}

		Dictionary<int, MasterHuntingStageData> stageList = MasterHuntingStageData.Load();
		foreach(KeyValuePair<int, MasterHuntingStageData> stage in stageList)
		{
			SubHuntStage stage_ = null;
			// Tutorial mode keeps only Tutorial stages and skips the flag, date and weekday
			// checks.
			if(_isTutrial == true)
			{
				if(stage.Value.stageType_ != MasterHuntingStageData.StageType.Tutorial)
				{
					continue;
				}
				if(stageStatusList.ContainsKey(stage.Value.id_) == true)
				{
					stage_ = new SubHuntStage(stageStatusList[stage.Value.id_], areaStatusList);
				}
				else if(stage.Value.unlockType_ == 0)
				{
					stage_ = new SubHuntStage(stage.Value, areaStatusList);
				}
				else
				{
					continue;
				}
			}
			else
			{
				if(stage.Value.stageType_ == MasterHuntingStageData.StageType.Tutorial)
				{
					continue;
				}

				// Outside tutorial mode, Tutorial stages are dropped. Every other stage must pass
				// CheckOpenStage whether or not it has a status entry.
				if(stageStatusList.ContainsKey(stage.Value.id_) == true)
				{
					if(false != CheckOpenStage(stage.Value))
					{
						stage_ = new SubHuntStage(stageStatusList[stage.Value.id_], areaStatusList);
					}
					else
					{
						continue;
					}
				}
				else
				{
					if(false != CheckOpenStage(stage.Value))
					{
						if(stage.Value.unlockType_ == 0)
						{
							stage_ = new SubHuntStage(stage.Value, areaStatusList);
						}
						else
						{
							continue;
						}
					}
					else
					{
						continue;
					}
				}
			}
				
			list.Add(stage_);
		}

		SubHuntStage[] stages = CommonUtility.ListToArray<SubHuntStage>(list);
		// Sort_Stage orders by descending sort_, so a stage with sort_ 5 comes before one with 2.
		Array.Sort(stages, new Sort_Stage());
		
		foreach(SubHuntStage stage_ in stages)
		{
			if(stage_.type_ == STAGE_TYPE.Story)
			{
				storyList_.Add(stage_);
			}
			else if(stage_.type_ == STAGE_TYPE.Limited)
			{
				limitedList_.Add(stage_);
			}
			else if(stage_.type_ == STAGE_TYPE.Weekly)
			{
				weeklyList_.Add(stage_);
			}
			else
			{
				// Any type not matched above lands here; if several match, the one latest in
				// sorted order remains.
				dungeon_ = stage_;
			}
		}

	}
	/// <summary>
	/// オープン条件のチェック
	/// </summary>
	private bool CheckOpenStage(MasterHuntingStageData _master)
	{
		// オープンしていない
		if(!_master.open_)
		{
			return false;
		}
		// 終了期間のチェック
		if(0 < _master.endDate_)
		{
			// Zero or negative disables the end check. A positive value is treated as Unix time
			// and compared with local DateTime.Now, and the stage closes once now is later than
			// it.
			DateTime endDate = CommonUtility.UnixToDate(_master.endDate_);
			DateTime currentTime = DateTime.Now;
			if(0 < currentTime.CompareTo(endDate))
			{
				return false;
			}
		}
		// 開始期間のチェック
		if(0 < _master.startDate_)
		{
			DateTime startDate = CommonUtility.UnixToDate(_master.startDate_);
			// The stage stays closed while now is before the start; a start equal to now counts as
			// open.
			if(DateTime.Now.CompareTo(startDate) < 0)
			{
				return false;
			}
		}
		// 曜日指定のチェック
		if(!CheckCurrentDayOfTheWeek(_master.stageType_))
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// 曜日指定のチェック
	/// </summary>
	private bool CheckCurrentDayOfTheWeek(MasterHuntingStageData.StageType _stageType)
	{
		// Only the seven weekday types are restricted, checked against local time. Any other stage
		// type, such as Story, passes through the default case.
		bool isOpen = false;
		DateTime currentTime = DateTime.Now;
		switch(_stageType)
		{
		case MasterHuntingStageData.StageType.Monday:
			if(currentTime.DayOfWeek == DayOfWeek.Monday)
			{
				isOpen = true;
			}
			break;
		case MasterHuntingStageData.StageType.Tuesday:
			if(currentTime.DayOfWeek == DayOfWeek.Tuesday)
			{
				isOpen = true;
			}
			break;
		case MasterHuntingStageData.StageType.Wednesday:
			if(currentTime.DayOfWeek == DayOfWeek.Wednesday)
			{
				isOpen = true;
			}
			break;
		case MasterHuntingStageData.StageType.Thursday:
			if(currentTime.DayOfWeek == DayOfWeek.Thursday)
			{
				isOpen = true;
			}
			break;
		case MasterHuntingStageData.StageType.Friday:
			if(currentTime.DayOfWeek == DayOfWeek.Friday)
			{
				isOpen = true;
			}
			break;
		case MasterHuntingStageData.StageType.Saturday:
			if(currentTime.DayOfWeek == DayOfWeek.Saturday)
			{
				isOpen = true;
			}
			break;
		case MasterHuntingStageData.StageType.Sunday:
			if(currentTime.DayOfWeek == DayOfWeek.Sunday)
			{
				isOpen = true;
			}
			break;
		default:
			isOpen = true;
			break;
		}
		return isOpen;
	}

	/// <summary>
	/// クリア処理
	/// </summary>
	public void Clear()
	{
		// Delete is called on each non-null stage before the lists are emptied, which lets each
		// stage drop its area array.
		if(storyList_!=null)
		{
			foreach(SubHuntStage stage_ in storyList_ )
			{
				if(stage_ == null)
				{
					continue;
				}
				stage_.Delete();
			}
			storyList_.Clear();
		}

		if(weeklyList_!=null)
		{
			foreach(SubHuntStage stage_ in weeklyList_ )
			{
				if(stage_ == null)
				{
					continue;
				}
				
				stage_.Delete();
			}
			weeklyList_.Clear();
		}
		if(limitedList_!=null)
		{
			foreach(SubHuntStage stage_ in limitedList_ )
			{
				if(stage_ == null)
				{
					continue;
				}
				
				stage_.Delete();						
			}
			limitedList_.Clear();
		}
		if(dungeon_!= null)
		{
			dungeon_.Delete();
		}
	}

	#endregion

	#region zzz新しいデータ作成・取得zzz

	/// <summary>
	/// ハンティング情報取得・デバック用
	/// </summary>
	/// <param name="_type">type</param>
	public List<SubHuntStage> GetHuntDataAll(STAGE_TYPE _type)
	{
		if(_type == STAGE_TYPE.Story)
		{
			// The internal lists themselves are returned, so changes made by a caller alter this
			// object's state until the next Parse.
			return storyList_;
		}
		if(_type == STAGE_TYPE.Weekly)
		{
			return weeklyList_;
		}
		if(_type == STAGE_TYPE.Limited)
		{
			return limitedList_;
		}
		if(_type == STAGE_TYPE.Dungeon)
		{
			// A fresh one-element list is built on each call; its element is null when no dungeon
			// stage was parsed.
			List<SubHuntStage> dungeonList = new List<SubHuntStage> ();
			dungeonList.Add(dungeon_);
			return dungeonList;
		}

		// Any other STAGE_TYPE value gets null.
		return null;
	}
	#endregion
}
