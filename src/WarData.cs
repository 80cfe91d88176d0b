/*
 * Keeps one shared record of the current war event. CreateWarData fills it from a server JSON
 * reply: header and dates, a three-phase daily schedule, the player's results, reward tables, the
 * territories for the player's extension level, their enemies and a short ranking.
 * CreateTutorialData and Debug_CreateDebugTerriroty fill the same fields from fixed values
 * instead. Enemy attack costs and rewards come from master game parameters, picked by extension
 * level and phase group rank. Getters that read the schedule need one of the create methods to
 * have run first. The instance also caches icon sprites and unit type icons for the UI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public partial class WarData
{
	#region 定数
	/// <summary>
	/// Server status code read into status_; values start at 1, so the four states map to 1 through
	/// 4.
	/// </summary>
	public enum WAR_STATU
	{
		// 1:フェイズ開催中 2:フェイズ開催フェーズ以外 3:過去データ 4:データなし
		OPEN_PLAY_PHASE =1,
		OPEN_NOT_PLAY_PHASE,
		CLOSE_IN_DATA,
		CLOSE_NON_DATA,
	}
	/// <summary>
	/// Keys of the per-phase schedule entry; both values use the HHMM encoding described at
	/// PhaseEndHour.
	/// </summary>
	public enum PHASE_SCHEDULE_KEY{
		START_AT,
		END_AT,
	}
	/// <summary>
	/// Numeric values match the server's clear_status flag, where 1 means cleared.
	/// </summary>
	public enum CLEAR_STATUS
	{
		NOT_CLEAR=0,
		CLEAR =1,
	}
	public enum COST_TYPE
	{
		GOLD,
		FOOD,
	};
	public enum REWARD_TYPE
	{
		GOLD,
		FOOD,
		MATERIAL,
		EXP,
	};
	/// <summary>
	/// Fixed flag; nothing in this class reads it.
	/// </summary>
	public static readonly bool Debug_APPLE_APPLICATION = false;
	/// <summary>
	/// Created when the type is first used, so GetInstance returns an object even before any Clear
	/// call.
	/// </summary>
	private static WarData instance_ = new WarData ();
	/// <summary>
	/// With the four bounds below, sets the debug territory count and the rectangle for random
	/// debug positions.
	/// </summary>
	public static readonly int Debug_DEBUG_TERRITRY_NUM = 1;
	public static readonly float Debug_DEBUG_TERRITY_LEFT = -5.7f;
	public static readonly float Debug_DEBUG_TERRITY_TOP		=  1.36f;
	public static readonly float Debug_DEBUG_TERRITY_RIGHT	=  5.0f;
	public static readonly float Debug_DEBUG_TERRITY_BOTTOM	= -1.64f;
	
	public static readonly string TERRITORY_TUTORIAL_STORY_1 = "9101";
	public static readonly string TERRITORY_TUTORIAL_STORY_2 = "9102";
	public static readonly string WAR_TUTORIAL_STORY_1 = "9103";
	public static readonly string WAR_TUTORIAL_STORY_2 = "9104";
	public static readonly string WAR_TUTORIAL_STORY_3 = "9105";
	public static readonly string WAR_TUTORIAL_STORY_4 = "9106";
	public static readonly string WAR_TUTORIAL_STORY_5 = "9107";
	public static readonly string WAR_TUTORIAL_STORY_6 = "9108";
	public static readonly string WAR_TUTORIAL_STORY_7 = "9109";
	public static readonly string WAR_TUTORIAL_STORY_8 = "9110";
	
	public static readonly string ERROR_MSG_WAR_END_PHASE = "このフェーズのプレイ期間は終了しました。";
	/// <summary>
	/// Five cost parameters per resource, indexed by extension level minus one, so levels 1 to 5
	/// map to indices 0 to 4.
	/// </summary>
	private static readonly Dictionary<WarData.COST_TYPE, List<GameParameter>> costExtensionLevelCoefficientMap_
	= new Dictionary<WarData.COST_TYPE, List<GameParameter>>() {
		{ WarData.COST_TYPE.FOOD, new List<GameParameter>() {
				GameParameter.WAR_cost_food_lv1,
				GameParameter.WAR_cost_food_lv2,
				GameParameter.WAR_cost_food_lv3,
				GameParameter.WAR_cost_food_lv4,
				GameParameter.WAR_cost_food_lv5,
			}
		},
		{ WarData.COST_TYPE.GOLD, new List<GameParameter>() {
				GameParameter.WAR_cost_gold_lv1,
				GameParameter.WAR_cost_gold_lv2,
				GameParameter.WAR_cost_gold_lv3,
				GameParameter.WAR_cost_gold_lv4,
				GameParameter.WAR_cost_gold_lv5,
			}
		},
	};
	
	/// <summary>
	/// Five cost parameters per resource, indexed by phase group rank minus one, in rank order D,
	/// C, B, A, S.
	/// </summary>
	private static readonly Dictionary<WarData.COST_TYPE, List<GameParameter>> costPhaseGroupCoefficientMap_
	= new Dictionary<WarData.COST_TYPE, List<GameParameter>>() {
		{ WarData.COST_TYPE.FOOD, new List<GameParameter>() {
				GameParameter.WAR_cost_food_rankD,
				GameParameter.WAR_cost_food_rankC,
				GameParameter.WAR_cost_food_rankB,
				GameParameter.WAR_cost_food_rankA,
				GameParameter.WAR_cost_food_rankS,
			}
		},
		{ WarData.COST_TYPE.GOLD, new List<GameParameter>() {
				GameParameter.WAR_cost_gold_rankD,
				GameParameter.WAR_cost_gold_rankC,
				GameParameter.WAR_cost_gold_rankB,
				GameParameter.WAR_cost_gold_rankA,
				GameParameter.WAR_cost_gold_rankS,
			}
		},
	};
	
	/// <summary>
	/// Reward counterpart of the cost table: one entry per reward type, five parameters indexed by
	/// extension level minus one.
	/// </summary>
	private static readonly Dictionary<WarData.REWARD_TYPE, List<GameParameter>> rewardExtensionLevelCoefficientMap_
	= new Dictionary<WarData.REWARD_TYPE, List<GameParameter>>() {
		{ WarData.REWARD_TYPE.FOOD, new List<GameParameter>() {
				GameParameter.WAR_reward_food_lv1,
				GameParameter.WAR_reward_food_lv2,
				GameParameter.WAR_reward_food_lv3,
				GameParameter.WAR_reward_food_lv4,
				GameParameter.WAR_reward_food_lv5,
			}
		},
		{ WarData.REWARD_TYPE.GOLD, new List<GameParameter>() {
				GameParameter.WAR_reward_gold_lv1,
				GameParameter.WAR_reward_gold_lv2,
				GameParameter.WAR_reward_gold_lv3,
				GameParameter.WAR_reward_gold_lv4,
				GameParameter.WAR_reward_gold_lv5,
			}
		},
		{ WarData.REWARD_TYPE.MATERIAL, new List<GameParameter>() {
				GameParameter.WAR_reward_material_lv1,
				GameParameter.WAR_reward_material_lv2,
				GameParameter.WAR_reward_material_lv3,
				GameParameter.WAR_reward_material_lv4,
				GameParameter.WAR_reward_material_lv5,
			}
		},
		{ WarData.REWARD_TYPE.EXP, new List<GameParameter>() {
				GameParameter.WAR_reward_exp_lv1,
				GameParameter.WAR_reward_exp_lv2,
				GameParameter.WAR_reward_exp_lv3,
				GameParameter.WAR_reward_exp_lv4,
				GameParameter.WAR_reward_exp_lv5,
			}
		},
	};
	
	/// <summary>
	/// Reward counterpart of the rank table, indexed by phase group rank minus one from rank D up
	/// to S.
	/// </summary>
	private static readonly Dictionary<WarData.REWARD_TYPE, List<GameParameter>> rewardPhaseGroupCoefficientMap_
	= new Dictionary<WarData.REWARD_TYPE, List<GameParameter>>() {
		{ WarData.REWARD_TYPE.FOOD, new List<GameParameter>() {
				GameParameter.WAR_reward_food_rankD,
				GameParameter.WAR_reward_food_rankC,
				GameParameter.WAR_reward_food_rankB,
				GameParameter.WAR_reward_food_rankA,
				GameParameter.WAR_reward_food_rankS,
			}
		},
		{ WarData.REWARD_TYPE.GOLD, new List<GameParameter>() {
				GameParameter.WAR_reward_gold_rankD,
				GameParameter.WAR_reward_gold_rankC,
				GameParameter.WAR_reward_gold_rankB,
				GameParameter.WAR_reward_gold_rankA,
				GameParameter.WAR_reward_gold_rankS,
			}
		},
		{ WarData.REWARD_TYPE.MATERIAL, new List<GameParameter>() {
				GameParameter.WAR_reward_material_rankD,
				GameParameter.WAR_reward_material_rankC,
				GameParameter.WAR_reward_material_rankB,
				GameParameter.WAR_reward_material_rankA,
				GameParameter.WAR_reward_material_rankS,
			}
		},
		{ WarData.REWARD_TYPE.EXP, new List<GameParameter>() {
				GameParameter.WAR_reward_exp_rankD,
				GameParameter.WAR_reward_exp_rankC,
				GameParameter.WAR_reward_exp_rankB,
				GameParameter.WAR_reward_exp_rankA,
				GameParameter.WAR_reward_exp_rankS,
			}
		},
	};
	
	/// <summary>
	/// Multiplier that packs hours and minutes into one schedule number: 13:30 is stored as 1330,
	/// 1330 / 100 = 13 hours and 1330 - 13*100 = 30 minutes.
	/// </summary>
	public static readonly int PhaseEndHour = 100;
	public static readonly string EffectDeathName = "efid_030";
	#endregion
	
	#region 変数
	public GameObject effectDeathPrefab_;
	//ヘッダー情報
	public int status_;
	public int id_;//戦争ID
	public string warName_;//戦争名
	private string stateDate_;//戦争開始日付
	/// <summary>
	/// Raw unix value kept beside the display string, because CheckNextPhaseSchedule compares real
	/// times rather than text.
	/// </summary>
	private long startDateTime_;
	private string endDate_;//戦争終了日付
	private long endDateTime_;
	public string warDescription_;// 戦争の説明
	public string backgroudImageName_;	// 戦争背景画像の名前
	public string headerImageName_;		// ヘッダー画像の名前
	// プレイ情報
	public int extensionLevel_;//遠征レベル
	public int nowPhase_;//現在のフェイズ
	public int phaseRanking_;//フェイズランキング順位
	public int phasePoints_;//フェイズ内獲得ポイント
	/// <summary>
	/// Read from phase_finish_second; the tutorial sets it to -1.
	/// </summary>
	public int phaseTimeLeft_;//フェイズ内残り時間
	public long lastUpDateTime_;//最終更新日時
	public int phaseGroup_; // 所属ランク
	/// <summary>
	/// Used as the rank index when costs and rewards are computed; phaseGroup_ is stored but not
	/// used in those formulas.
	/// </summary>
	public int phaseGroupRank; // 所属ランク拡張
	
	/// <summary>
	/// Phase number (1 to 3) mapped to its start and end; null until CreateWarData runs.
	/// </summary>
	private Dictionary<int,Dictionary<PHASE_SCHEDULE_KEY, int>> phaseScheduleList_;//スケジュールリスト
	//陣地情報一覧
	public List<TerritoryData> territoryList_;
	//陣地ごとの敵一覧 (陣地リストと同じ並び)
	public List<List<TerritoryBaseEnemyData>> enemies_ { get { return territoryList_.ConvertAll(t => new List<TerritoryBaseEnemyData> { t.enemyData_ }); } }
	//簡易ランキング一覧
	public List<SimpleRankingData> simpleRankingList_;
	//ライバル情報リスト
	public List<JsonData> rivalList_;
	//ボス情報リスト
	public List<JsonData> bossList_;
	public WarMyData myData_;
	public List<WarRankingRewardData> rankingRewardList_;
	public List<WarRankingRewardData> phaseRewardList_;
	public List<WarPointRewardData> pointRewardList_;
	public List<WarEnemyRewardData> enemyRewardList_;
	
	
	/// <summary>
	/// Sprites by key; the first sprite added for a key is kept.
	/// </summary>
	private Dictionary<string,Sprite> iconDictionary_;
	/// <summary>
	/// Per-key loading flags; a key never set counts as not loading.
	/// </summary>
	private Dictionary<string,bool> loadingIconDictionary_;
	/// <summary>
	/// Stays null until LoadUnitTypeIcon runs; GetUnitTypeIcon returns null until then.
	/// </summary>
	private Dictionary<UnitParam.UNIT_TYPE,Sprite> unitTypeIconList_;
	public Sprite iconBatu_;//攻略済み(×)アイコン
	
	public bool isTutorial_;
    /// <summary>
	/// マッチング中
	/// </summary>
	public bool isMatching_;
	#endregion
	
	/// <summary>
	/// Private, so GetInstance is the only way to get an object; the icon dictionaries exist from
	/// the start.
	/// </summary>
	private WarData (){
			if(iconDictionary_==null){
				iconDictionary_ = new Dictionary<string, Sprite>();
			}
			if(loadingIconDictionary_==null){
				loadingIconDictionary_ = new Dictionary<string, bool>();
			}
	}
	
	#region Get、Clear
	/// <summary>
	/// Recreates the instance after Clear, so data and icon caches start empty again.
	/// </summary>
	public static WarData GetInstance (){
		if(instance_==null){
			instance_ = new WarData();
		}
		return instance_;
	}
	
	/// <summary>
	/// Drops the shared instance; the next GetInstance call builds a fresh one.
	/// </summary>
	public static void Clear(){
		instance_ = null;
	}
	#endregion
	
	#region Create
	
	//戦争情報作成
	public void CreateWarData(JsonData _jsonData){
		// Reset first, because every early return below leaves the flags at these values.
		isMatching_ = false;
		isTutorial_ = false;
		// Each early return below leaves the fields not reached yet holding whatever an earlier
		// call stored in this shared instance.
		status_ = _jsonData.GetInt("status");
		JsonData infoData = _jsonData.GetJson("info_data");
		if (infoData == null) {
			TraceLogUtility.Log ("# CreateWarData error not infoData");
			return;
		}
		id_ 				= infoData.GetInt("id");
		warName_ 			= infoData.GetString("name");
		// Ends with an underscore so GetBackGroundImageName can append the extension level.
		backgroudImageName_	= infoData.GetString("field_image_name") + "_";
		headerImageName_	= infoData.GetString("header_image_name");
		warDescription_		= infoData.GetString("description");
		// Goes through the setters so the unix value and the display string stay in step.
		SetStartDate(infoData.GetLong("start_date"));
		SetEndDate(infoData.GetLong("end_date"));
		
		phaseScheduleList_ = new Dictionary<int,Dictionary<PHASE_SCHEDULE_KEY,int>>();
		// Always builds phases 1 to 3, keyed 1-based.
		for( int index = 0;index < 3;index++ )
		{
			Dictionary<PHASE_SCHEDULE_KEY,int> phase = new Dictionary<PHASE_SCHEDULE_KEY,int>();
			int start_ = infoData.GetInt("phase_schedule" + (index+1));
			// Default end is start plus 100 in HHMM terms, one hour later: 1330 gives 1430. An
			// explicit phase_schedule_endN value replaces it.
			int end_ = start_+100;
			if(infoData.IsKey("phase_schedule_end" + (index+1))){
				end_ = infoData.GetInt("phase_schedule_end" + (index+1));
			}
			phase.Add(PHASE_SCHEDULE_KEY.START_AT, start_);
			phase.Add(PHASE_SCHEDULE_KEY.END_AT, end_);
			phaseScheduleList_.Add((index+1), phase);
		}
		lastUpDateTime_ = _jsonData.GetLong("last_update_time");
		
		myData_ = new WarMyData(infoData.GetJson("my_result"));
		if (myData_ == null) {
			TraceLogUtility.Log ("# CreateWarData error not myResult");
			return;
		}
		
		// Copies the player's ranking fields out of my_result; phaseGroupRank later selects the
		// cost and reward coefficients.
		phaseGroup_ = myData_.rankingGroup_;
		phaseRanking_ = myData_.phaseRank_;
		phasePoints_ = myData_.phasePoint_;
		phaseGroupRank = myData_.rankingGroupRank_;
		
		JsonData playData = _jsonData.GetJson("play_data");
		if (playData == null) {
			TraceLogUtility.Log ("# CreateWarData error not playData");
			return;
		}
		
		nowPhase_ = playData.GetInt("phase");
		extensionLevel_ = playData.GetInt("extension_level");
		phaseTimeLeft_ = playData.GetInt("phase_finish_second");
		
		//報酬情報リスト
		JsonData rewordData = _jsonData.GetJson("reward");
		if (rewordData == null) {
			TraceLogUtility.Log ("# CreateWarData error not rewordData");
			return;
		}
		
		rankingRewardList_ = new List<WarRankingRewardData>();
		JsonData[] reword = rewordData.GetJsonArray("ranking_reward");
		foreach (JsonData data in reword) {
			WarRankingRewardData rewordData_ = new WarRankingRewardData(data);
			rankingRewardList_.Add(rewordData_);	
		}
		
		phaseRewardList_ = new List<WarRankingRewardData>();
		JsonData[] phaseReword = rewordData.GetJsonArray("phase_reward");
		foreach(JsonData data in phaseReword)
		{
			WarRankingRewardData phaseRewordData = new WarRankingRewardData(data);
			phaseRewardList_.Add(phaseRewordData);
		}
		
		pointRewardList_ = new List<WarPointRewardData>();
		JsonData[] pointReword = rewordData.GetJsonArray("point_reward");
		foreach(JsonData data in pointReword)
		{
			WarPointRewardData pointReword_ = new WarPointRewardData(data);
			pointRewardList_.Add(pointReword_);
		}
		// Sorted with the largest point threshold first.
		pointRewardList_.Sort(SortByPointReward);
		
		enemyRewardList_ = new List<WarEnemyRewardData>();
		JsonData[] enemyReword = rewordData.GetJsonArray("enemy_reward");
		foreach(JsonData data in enemyReword)
		{
			WarEnemyRewardData enemyReword_ = new WarEnemyRewardData(data);
			enemyRewardList_.Add(enemyReword_);
		}
		// Sorted with the highest extension level first.
		enemyRewardList_.Sort(SortByEnemyReward);
		
		// Keeps the raw enemy_reward entries; SetEnemyData searches them by extension_level to
		// build the boss.
		JsonData[] json_bossList = rewordData.GetJsonArray("enemy_reward");
		if (json_bossList == null) {
			TraceLogUtility.Log ("# CreateWarData error not bossList");
			return;
		}
		bossList_ = new List<JsonData>();
		foreach(JsonData data in json_bossList)
		{
			bossList_.Add(data);
		}
		
		
		JsonData[] json_rivalList = playData.GetJsonArray("rival_list");
		if (json_rivalList == null) {
			TraceLogUtility.Log ("# CreateWarData error not rivalList");
			return;
		}
		rivalList_ = new List<JsonData>();
		foreach(JsonData data in json_rivalList)
		{
			rivalList_.Add(data);
		}
		
		// Keeps only the territories whose level equals the player's extension level, in server
		// order.
		JsonData[] origenTerritoryList = playData.GetJsonArray("territory_list");
		List<JsonData> matchlevelList = new List<JsonData>();
		foreach(JsonData data in origenTerritoryList)
		{
			if(extensionLevel_ == data.GetInt("level"))
			{
				matchlevelList.Add(data);
			}
		}
		JsonData[] territoryData = matchlevelList.ToArray();
		if (territoryData == null) {
			TraceLogUtility.Log ("# CreateWarData error not territoryList");
			return;
		}		    
		territoryList_ = new List<TerritoryData>();
		for (int index =0; index < territoryData.Length; index++) {
			TerritoryData addData_ = new TerritoryData();
			addData_.id_ = territoryData[index].GetInt("id");
			JsonData jsonData_ = territoryData[index].GetJson("data");
			// Starts from the server flag: 1 is cleared, anything else is not. For rivals,
			// SetEnemyData later replaces it with the rival's status.
			addData_.clearStatus_ = (jsonData_.GetInt("clear_status")==1)?CLEAR_STATUS.CLEAR:CLEAR_STATUS.NOT_CLEAR;
			addData_.isBoss_ = (jsonData_.GetInt("boss") == 1) ? true : false;
			// Position comes in as a string; the debug and tutorial paths pass comma-separated
			// numbers.
			addData_.SetPos(jsonData_.GetString("pos"));
			territoryList_.Add(addData_);
		}
		
		// Must run after territoryList_ is built and after extensionLevel_ and phaseGroupRank are
		// known, because it reads all of them.
		SetEnemyData(extensionLevel_, phaseGroupRank, rivalList_, bossList_, ref territoryList_);
		
		// Only status 1 sets the matching flag; other statuses leave it false from the reset
		// above.
		if (status_ == (int)WAR_STATU.OPEN_PLAY_PHASE) {
			// マッチング中
			isMatching_ = true;
		}
		
		
		//簡易ランキング一覧
		JsonData[] simpleRank = _jsonData.GetJsonArray("simple_rank");
		// The ranking list is only replaced when simple_rank is present.
		if (simpleRank == null) {
			TraceLogUtility.Log ("# CreateWarData error not simpleRankingList");
			return;
		}
		simpleRankingList_ = new List<SimpleRankingData>();
		foreach (JsonData data in simpleRank) {
			SimpleRankingData rankData_ = new SimpleRankingData();
			rankData_.id_ = data.GetInt("user_id");
			rankData_.userName_ = data.GetString("user_name");
			rankData_.rank_ = data.GetInt("rank");
			rankData_.point_ = data.GetInt("point");
			simpleRankingList_.Add(rankData_);
		}
	}
	
	/// <summary>
	/// Descending comparator: the level 5 entry sorts before the level 2 entry.
	/// </summary>
	private static int SortByEnemyReward(WarEnemyRewardData data1, WarEnemyRewardData data2){
		return data2.extensionLevel_ - data1.extensionLevel_;
	}
	/// <summary>
	/// Descending comparator by point threshold.
	/// </summary>
	private static int SortByPointReward(WarPointRewardData data1, WarPointRewardData data2){
		return data2.point_ - data1.point_;
	}
	
	//チュートリアル用
	public void CreateTutorialData(){
		//戦争情報データ作成
		GetInstance().warName_ = "模擬戦";
		stateDate_ = "---";
		endDate_ = "---";
		startDateTime_ = 0;
		endDateTime_ = 0;
		

		GetInstance().isTutorial_ = true;
		GetInstance().nowPhase_ = 1;
		GetInstance().extensionLevel_ = 1;
		GetInstance().phaseTimeLeft_ = -1;
		GetInstance().lastUpDateTime_ = 0;
		GetInstance().phaseGroup_ = 1;
		
		// Gives "worldmap_1" through GetBackGroundImageName, since the extension level is 1.
		GetInstance().backgroudImageName_ = "worldmap_";
		
		territoryList_ = new List<TerritoryData>();
		simpleRankingList_ = new List<SimpleRankingData>();
		TerritoryData addData_ = new TerritoryData();
			addData_.id_ = 1;
			addData_.clearStatus_ =CLEAR_STATUS.NOT_CLEAR;
			addData_.isBoss_ = false;
			TerritoryRivalEnemyData enemyData_ = new TerritoryRivalEnemyData();
			enemyData_.name_ = "ミノ吉";
			enemyData_.userId_ = 1;
			enemyData_.unitId_ = 20;
			enemyData_.phaseRank_ = -1;
			enemyData_.mercenaryLevel_ = 1;
			enemyData_.totalHp_ = 100000;
			enemyData_.totalDef_ = 100;
			enemyData_.costFood_ = 0;
			enemyData_.costGold_ = 0;
			enemyData_.rewordFood_ = 0;
			enemyData_.rewordGold_ = 0;
			enemyData_.rewordMaterial_ = 0;
			enemyData_.rewordExp_ = 0;
			// Looks the image up in master unit data; an unknown unit id gives an empty string.
			enemyData_.imageName_ = WarData.GetUnitImageName(enemyData_.unitId_);
			addData_.enemyData_ = enemyData_;
			// Origin position for the only territory.
			addData_.SetPos("0,0");
		territoryList_.Add(addData_);
	}
	
	
	/// <summary>
	/// Attaches an enemy to each territory. Boss territories get the first boss entry whose
	/// extension_level matches; the others get the rival whose key_num points at them. The key is
	/// shifted past the boss id: with boss id 3, keys 1, 2, 3, 4 land on territories 1, 2, 4, 5.
	/// </summary>
	private static void SetEnemyData(int _extensionLevel, int _phaseGroupRank, List<JsonData> _rivalList, List<JsonData> _bossList, ref List<TerritoryData> _territoryList)
	{
		// If several territories are bosses, the last one's id wins; with no boss it stays 0, so
		// every non-negative key shifts up by one.
		int bossId = 0;
		foreach(TerritoryData data in _territoryList)
		{
			if(data.isBoss_)
			{
				bossId = data.id_;
			}
		}
		
		for(int index = 0; index < _territoryList.Count; index++)
		{
			if(_territoryList[index].isBoss_)
			{
				// Stays null if no entry matches the level, and is passed on as is.
				JsonData bossDate = null;
				foreach(JsonData data in _bossList)
				{
					if(data.GetInt("extension_level") == _extensionLevel)
					{
						bossDate = data;
						break;
					}
				}
				_territoryList[index].enemyData_ = GetBossData(_extensionLevel, _phaseGroupRank, bossDate);
			}
			else
			{
				int nowId = _territoryList[index].id_;
				if(nowId >= bossId)
				{
					nowId++;
				}
				foreach(JsonData data in _rivalList)
				{
					int keyNum = data.GetInt("key_num");
					
					// A territory that no rival key maps to keeps a null enemy.
					if(_territoryList[index].id_ == ((keyNum >= bossId) ? keyNum+1 : keyNum))
					{
						_territoryList[index].enemyData_ = GetRivaleData(_extensionLevel, _phaseGroupRank, data);
						{
							// The rival's status decides clearance: 0 means not cleared and any
							// other value cleared, overriding the territory's own clear_status.
							_territoryList[index].clearStatus_ = (_territoryList[index].enemyData_.status_== 0)? CLEAR_STATUS.NOT_CLEAR : CLEAR_STATUS.CLEAR;
						}
						// Stops at the first matching rival, so a duplicate key_num is ignored.
						break;
					}
				}
			}
		}
	}
	
	//ボスデータ設定
	private static TerritoryBossEnemyData GetBossData(int _extensionLevel, int _phaseGroupRank, JsonData _data)
	{
		// Boss values come from the reward entry; cost and reward use hp plus def as the status
		// total, as for rivals.
		TerritoryBossEnemyData enemyData_ = new TerritoryBossEnemyData();
		enemyData_.name_ = _data.GetString("name");
		enemyData_.totalHp_ = _data.GetInt("total_hp");
		enemyData_.totalDef_ = _data.GetInt("total_def");
		enemyData_.costFood_ = GetAttackCost(WarData.COST_TYPE.FOOD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.costGold_ = GetAttackCost(WarData.COST_TYPE.GOLD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordFood_ = GetRewardValue(WarData.REWARD_TYPE.FOOD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordGold_ = GetRewardValue(WarData.REWARD_TYPE.GOLD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordMaterial_ = GetRewardValue(WarData.REWARD_TYPE.MATERIAL, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordExp_ = GetRewardValue(WarData.REWARD_TYPE.EXP, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.imageName_ = _data.GetString("image");
		return enemyData_;
	}
	
	//敵データ設定
	private static TerritoryRivalEnemyData GetRivaleData(int _extensionLevel, int _phaseGroupRank, JsonData _data)
	{
		// Besides the stats, reads the status that SetEnemyData turns into the territory's clear
		// state.
		TerritoryRivalEnemyData enemyData_ = new TerritoryRivalEnemyData();
		enemyData_.name_ = _data.GetString("user_name");
		enemyData_.userId_ = _data.GetInt("id");
		enemyData_.unitId_ = _data.GetInt("unit_id");
		enemyData_.phaseRank_ = _data.GetInt("phase_rank");
		enemyData_.mercenaryLevel_ = _data.GetInt("mercenary_level");
		enemyData_.totalHp_ = _data.GetInt("total_hp");
		enemyData_.totalDef_ = _data.GetInt("total_def");
		enemyData_.costFood_ = GetAttackCost(WarData.COST_TYPE.FOOD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.costGold_ = GetAttackCost(WarData.COST_TYPE.GOLD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordFood_ = GetRewardValue(WarData.REWARD_TYPE.FOOD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordGold_ = GetRewardValue(WarData.REWARD_TYPE.GOLD, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordMaterial_ = GetRewardValue(WarData.REWARD_TYPE.MATERIAL, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		enemyData_.rewordExp_ = GetRewardValue(WarData.REWARD_TYPE.EXP, _extensionLevel, _phaseGroupRank, enemyData_.totalHp_ + enemyData_.totalDef_);
		// Image comes from master unit data by unit_id, not from the JSON.
		enemyData_.imageName_ = GetUnitImageName(enemyData_.unitId_);
		enemyData_.status_ = _data.GetInt("status");
		return enemyData_;
	}
	#endregion
	
	#region データ取得
	
	private static GameParameter GetCostExtensionLevelParam(WarData.COST_TYPE _type, int _extensionLevel)
	{
		// Extension level must be 1 to 5; anything else is out of range for the list and throws.
		return costExtensionLevelCoefficientMap_[_type][_extensionLevel - 1];
	}
	private static GameParameter GetCostphaseGroupParam(WarData.COST_TYPE _type, int _phaseGrouprank)
	{
		// Ranks of 0 or below clamp to index 0 (rank D); ranks above 5 are out of range and throw.
		return costPhaseGroupCoefficientMap_[_type][_phaseGrouprank - 1 < 0 ? 0 : _phaseGrouprank - 1];
	}
	
	/// <summary>
	/// Cost = base * level coefficient * rank coefficient + status total * total coefficient,
	/// truncated to int. With base 100, level 1.5, rank 2.0, status 1000 and coefficient 0.1 that
	/// gives 300 + 100 = 400.
	/// </summary>
	public static int GetAttackCost(WarData.COST_TYPE _type, int _extensionLevel, int _phaseGroupRank, int _totalStatus)
	{
		float needResource = 0.0f;
		int baseResource = 0;
		float extensionValue = 0.0f;
		float phaseGroupValue = 0.0f;
		float totalCoefficient = 0.0f;
		switch(_type)
		{
		case WarData.COST_TYPE.GOLD:
			baseResource = (int)MasterGameParameter.GetParameter(GameParameter.WAR_cost_gold_base);
			totalCoefficient = MasterGameParameter.GetParameter(GameParameter.WAR_cost_gold_total_coefficient);
			break;
		case WarData.COST_TYPE.FOOD:
			baseResource = (int)MasterGameParameter.GetParameter(GameParameter.WAR_cost_food_base);
			totalCoefficient = MasterGameParameter.GetParameter(GameParameter.WAR_cost_food_total_coefficient);
			break;
		}
		
		extensionValue = MasterGameParameter.GetParameter(GetCostExtensionLevelParam(_type, _extensionLevel));
		phaseGroupValue = MasterGameParameter.GetParameter(GetCostphaseGroupParam(_type, _phaseGroupRank));
		// The int base is promoted to float before multiplying; the cast below truncates toward
		// zero.
		needResource = baseResource * extensionValue * phaseGroupValue + _totalStatus * totalCoefficient;
		return (int)needResource;
	}
	
	private static GameParameter GetRewardExtensionLevelParam(WarData.REWARD_TYPE _type, int _extensionLevel)
	{
		return rewardExtensionLevelCoefficientMap_[_type][_extensionLevel - 1];
	}
	private static GameParameter GetRewardPhaseGroupParam(WarData.REWARD_TYPE _type, int _phaseGrouprank)
	{
		return rewardPhaseGroupCoefficientMap_[_type][_phaseGrouprank - 1 < 0 ? 0 : _phaseGrouprank - 1];
	}
	
	/// <summary>
	/// Same formula as GetAttackCost but with the reward parameter sets, for four reward types
	/// instead of two.
	/// </summary>
	public static int GetRewardValue(WarData.REWARD_TYPE _type, int _extensionLevel, int _phaseGroupRank, int _totalStatus)
	{
		float reward = 0.0f;
		int baseResource = 0;
		float extensionValue = 0.0f;
		float phaseGroupValue = 0.0f;
		float totalCoefficient = 0.0f;
		switch(_type)
		{
		case WarData.REWARD_TYPE.FOOD:
			baseResource = (int)MasterGameParameter.GetParameter(GameParameter.WAR_reward_food_base);
			totalCoefficient = MasterGameParameter.GetParameter(GameParameter.WAR_reward_food_total_coefficient);
			break;
		case WarData.REWARD_TYPE.GOLD:
			baseResource = (int)MasterGameParameter.GetParameter(GameParameter.WAR_reward_gold_base);
			totalCoefficient = MasterGameParameter.GetParameter(GameParameter.WAR_reward_gold_total_coefficient);
			break;
		case WarData.REWARD_TYPE.MATERIAL:
			baseResource = (int)MasterGameParameter.GetParameter(GameParameter.WAR_reward_material_base);
			totalCoefficient = MasterGameParameter.GetParameter(GameParameter.WAR_reward_material_total_coefficient);
			break;
		case WarData.REWARD_TYPE.EXP:
			baseResource = (int)MasterGameParameter.GetParameter(GameParameter.WAR_reward_exp_base);
			totalCoefficient = MasterGameParameter.GetParameter(GameParameter.WAR_reward_exp_total_coefficient);
			break;
		}
		
		extensionValue = MasterGameParameter.GetParameter(GetRewardExtensionLevelParam(_type, _extensionLevel));
		phaseGroupValue = MasterGameParameter.GetParameter(GetRewardPhaseGroupParam(_type, _phaseGroupRank));
		// Example: base 50, level 2.0, rank 1.0, status 500, coefficient 0.05 gives 100 + 25 =
		// 125.
		reward = baseResource * extensionValue * phaseGroupValue + _totalStatus * totalCoefficient;
		return (int)reward;
	}
	
	/// <summary>
	/// Returns 0 for a phase outside 1 to 3; needs phaseScheduleList_ to be built, or the lookup
	/// throws.
	/// </summary>
	public int GetPhaseSchedule(int _phase, WarData.PHASE_SCHEDULE_KEY _key)
	{
		if(!phaseScheduleList_.ContainsKey(_phase))
		{
			return 0;
		}
		return phaseScheduleList_[_phase][_key];
	}
	
	/// <summary>
	/// フェイズ数取得
	/// </summary>
	/// <returns>The phase count.</returns>
	public int GetPhaseCount(){
		// Returns 0 before any CreateWarData call, so the checks that use it reject every phase
		// then.
		if(phaseScheduleList_ != null){
			return phaseScheduleList_.Count;
		}
		return 0;
	}

	/// <summary>
	/// 渡されたフェイズが、現時点において次のフェイズかどうか、調べて関数。
	/// 
	/// </summary>
	/// <returns><c>true</c>, if next phase schedule was checked, <c>false</c> otherwise.</returns>
	/// <param name="_phase">Phase.</param>
	public bool CheckNextPhaseSchedule(int _phase){
		// _phaseが0以下の場合はfalseを返す
		
		if( _phase <= 0 || GetPhaseCount() < _phase){
			// Rejects phases below 1 and above the schedule count, which also covers an unbuilt
			// schedule.
			return false;
		}
		bool ret = false;
		
		// このフェイズの開始時刻
		// oo時oo分
		int phase_schedule_start = GetPhaseSchedule(_phase, PHASE_SCHEDULE_KEY.START_AT);
		// Splits the HHMM value: 1330 gives hour 13 and minute 30.
		int phase_schedule_hour = phase_schedule_start / PhaseEndHour;
		int phase_schedule_minute = phase_schedule_start - phase_schedule_hour * PhaseEndHour;
		int phase_schedule_end = GetPhaseSchedule(_phase, PHASE_SCHEDULE_KEY.END_AT);
		
		DateTime nowtime = CommonUtility.GetNowTime();
		
		try{
			// 戦争の終了日時を取得
			DateTime endtime = CommonUtility.UnixToDate(endDateTime_);
			// 戦争の開始日時を取得
			DateTime starttime = CommonUtility.UnixToDate(startDateTime_);
			
			// Only answers true strictly inside the war period; outside it the result stays false.
			if( 0 < nowtime.CompareTo(starttime) && nowtime.CompareTo(endtime) < 0){
				// このフェイズの開始時刻を今日の日付で生成
				DateTime phasetime = new DateTime(nowtime.Year, nowtime.Month, nowtime.Day, phase_schedule_hour, phase_schedule_minute, 0);
				int add_day = 0;
				
				// 現在時刻がフェイズの開始から終了の間にある場合
				// 今回のフェイズを続行
				int nowtimeminitues = nowtime.Hour * PhaseEndHour + nowtime.Minute;
				// Inside the phase window (for example 1330 to 1430 at 14:00) the phase is
				// running, not upcoming, so the result is false.
				if( phase_schedule_start <= nowtimeminitues && nowtimeminitues <= phase_schedule_end){
					ret = false;
				}
				else {
					// 開始時刻を過ぎている場合は翌日の開始時刻で判定
					if(phase_schedule_start < nowtimeminitues){
						add_day = 1;
					}
					phasetime = phasetime.AddDays(add_day);
					
					// True only if that next start falls before the war end time.
					if(phasetime.CompareTo(endtime) < 0){
						ret = true;
					}
				}
			}
		}catch(FormatException){
			// A failed date conversion counts as "not next".
			ret = false;
		}
		return ret;
	}
	
	public string GetBackGroundImageName(){
		// Appends the extension level to the stored prefix: "worldmap_" and level 2 give
		// "worldmap_2".
		return backgroudImageName_+extensionLevel_;
	}
	
	//陣地リストを返す
	public List<TerritoryData> GetTerritoryData(){
		return territoryList_;
	}
	
	/// <summary>
	/// Sets the unix value and the display string together; GetStartDate returns the string form.
	/// </summary>
	public void SetStartDate(long _date){
		startDateTime_ = _date;
		stateDate_ = DateToString(_date);
	}
	
	public string GetStartDate(){
		return stateDate_;
	}
	
	public void SetEndDate(long _date){
		endDateTime_ = _date;
		endDate_ = DateToString(_date);
	}
	public string GetEndDate(){
		return endDate_;
	}
	
	/// <summary>
	/// Year/month/day with no zero padding: month 3 prints as "3", not "03".
	/// </summary>
	public static string DateToString(long _date){
		
		DateTime time = CommonUtility.UnixToDate(_date);
		
		string year	=string.Empty+	time.Year;
		string month=string.Empty+	time.Month;
		string day	=string.Empty+	time.Day;
		string ret  = year + "/" + month + "/" + day;
		return ret;
	}
	
	/// <summary>
	/// Hour and minute with Japanese unit suffixes, also without zero padding.
	/// </summary>
	public static string DateToStringMints(long _date){
		
		DateTime time = CommonUtility.UnixToDate(_date);
		
		string hour		=string.Empty+	time.Hour;
		string minutes	=string.Empty+	time.Minute;
		string data		= hour + "時" + minutes + "分";
		return data;
	}
	#endregion
	
	#region スプライトデータ
	
	public bool IsExistIconSprite(string _key)
	{
		return iconDictionary_.ContainsKey(_key);
	}
	public void AddIconSprite(string _key, Sprite _iconSprite)
	{
		// A later sprite for an existing key is ignored rather than replacing the cached one.
		if(!iconDictionary_.ContainsKey(_key)){
			TraceLogUtility.Log("# AddIconSprite sprite_name : " + _key);
			iconDictionary_.Add(_key, _iconSprite);
		}
	}
			
	/// <summary>
	/// Unknown keys read as not loading.
	/// </summary>
	public bool IsLoadingIconSprite(string _key)
	{
		if(loadingIconDictionary_.ContainsKey(_key))
		{
			return loadingIconDictionary_[_key];
		}
		else
		{
			return false;
		}
	}
			
	public void SetLoadingIconSprite(string _key, bool _loading)
	{
		// Indexer assignment adds or overwrites, so this also creates the key.
		loadingIconDictionary_[_key] = _loading;
	}
			
	
	/// <summary>
	/// Coroutine that fills the unit type icons once. The dictionary is created before loading
	/// starts, so a second call made while loading sees it non-null and ends at once without
	/// waiting.
	/// </summary>
	public IEnumerator LoadUnitTypeIcon(){
		if(unitTypeIconList_ == null){
			unitTypeIconList_ = new Dictionary<UnitParam.UNIT_TYPE, Sprite>();
			bool ret = false;
			UnitOptionAsset.Load( (_data) =>{
				// A null asset leaves the dictionary empty, and GetUnitTypeIcon then returns null
				// for every type.
				if(_data != null){
					foreach(UnitParam.UNIT_TYPE key in System.Enum.GetValues(typeof(UnitParam.UNIT_TYPE))){
						unitTypeIconList_[key] = _data.GetIcon(key);
					}
				}
				// Set even when the load fails, so the wait loop below always ends once the
				// callback runs.
				ret = true;
				return;
			}, true);
			// Yields once per frame until the asset callback fires.
			while(!ret){
				yield return 0;
			}
		}
	}
	
	// ユニットのタイプアイコンを返す
	public Sprite GetUnitTypeIcon(UnitParam.UNIT_TYPE _type){
		if(unitTypeIconList_ != null && unitTypeIconList_.ContainsKey(_type)){
			return unitTypeIconList_[_type];
		}
		return null;
	}
	
	
	public Sprite GetIconSprite(string _key)
	{
		if(!iconDictionary_.ContainsKey(_key))
		{
			return null;
		}
		return iconDictionary_[_key];
	}
	
	public static string GetUnitImageName(int _id)
	{
		// Reloads master unit data on each call.
		Dictionary<int, MasterUnitData> masterUnitData_ = MasterUnitData.Load();
		if(masterUnitData_.ContainsKey(_id))
		{
			TraceLogUtility.Log("#--------------------------------------");
			TraceLogUtility.Log("# _id = " + _id);
			TraceLogUtility.Log("# name = "  + masterUnitData_[_id].name_);
			TraceLogUtility.Log("# imageName = "  + masterUnitData_[_id].imgName_);

			return masterUnitData_[_id].imgName_;
		}
		// Unknown ids give an empty image name.
		return string.Empty;
	}
	
	public static UnitParam.UNIT_RARITY GetUnitRarity(int _id)
	{
		Dictionary<int, MasterUnitData> masterUnitData_ = MasterUnitData.Load();
		if(masterUnitData_.ContainsKey(_id))
		{						
			return masterUnitData_[_id].rarity_;
		}
		//基本Nで返す
		return UnitParam.UNIT_RARITY.N;
	}

	public static UnitParam.UNIT_TYPE GetUnitType(int _id)
	{
		Dictionary<int, MasterUnitData> masterUnitData_ = MasterUnitData.Load();
		if(masterUnitData_.ContainsKey(_id))
		{						
			return masterUnitData_[_id].unitType_;
		}
		//基本重装で返す
		return UnitParam.UNIT_TYPE.HEAVY;
	}
	
	/// <summary>
	/// Looks the id up in hunting stage master data and returns the stage name, or an empty string
	/// if the id is missing.
	/// </summary>
	public static string GetUnlockStageName(int _id)
	{
		Dictionary<int, MasterHuntingStageData> masterUnlockData_ = MasterHuntingStageData.Load();

		if(masterUnlockData_.ContainsKey(_id))
		{
			TraceLogUtility.Log("#--------------------------------------");
			TraceLogUtility.Log("# _id = " + _id);
			TraceLogUtility.Log("# name = "  + masterUnlockData_[_id].name_);
			return masterUnlockData_[_id].name_;
		}
		return string.Empty;
	}
	
	
	
	#endregion
	
	/// <summary>
	/// True once all but one territory are cleared: 4 of 5 cleared gives true. An empty list also
	/// gives true, since 0 &gt;= -1.
	/// </summary>
	public static bool isVisiableBossField(List<TerritoryData> _territoryList)
	{
		int clearlCount = 0;
		foreach(TerritoryData data in _territoryList)
		{
			if(data.clearStatus_ == CLEAR_STATUS.CLEAR)
			{
				clearlCount++;
			}
		}
		if(clearlCount >= (_territoryList.Count-1))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// ボーナス値をかける
	/// </summary>
	/// <returns>The victory coefficient.</returns>
	/// <param name="_type">Type.</param>
	public static float GetVictoryCoefficient(CmpWarScene.VICTORY_TYPE _type){
		// Types other than the three victory kinds give 0.
		switch(_type){
		case CmpWarScene.VICTORY_TYPE.GREAT_VICTORY:
			return MasterGameParameter.GetParameter(GameParameter.WAR_reward_exp_victory_great);
		case CmpWarScene.VICTORY_TYPE.VICTORY:
			return MasterGameParameter.GetParameter(GameParameter.WAR_reward_exp_victory_normal);
		case CmpWarScene.VICTORY_TYPE.NARROW_VICTORY:
			return MasterGameParameter.GetParameter(GameParameter.WAR_reward_exp_victory_narrow);
		}
		return 0.0f;
	}

	/// <summary>
	/// True only when every territory is cleared; an empty list gives true.
	/// </summary>
	public static bool isCompliteField(List<TerritoryData> _territoryList)
	{
		int clearlCount = 0;
		foreach(TerritoryData data in _territoryList)
		{
			if(data.clearStatus_ == CLEAR_STATUS.CLEAR)
			{
				clearlCount++;
			}
		}
		if(clearlCount >= _territoryList.Count)
		{
			return true;
		}
		return false;
	}
	
	
	//仮デッキ
	public static  int[,] GetTutorialUserDeck(bool _isColor=false){
		// 44 rows of unit id and colour. A new array is built on each call, so callers may change
		// it freely.
		int[,] userTutorialDeck_ = {
			{315, 0},
			{119, 0},
			{264, 0},
			{120, 0},
			{122, 0},
			{145, 0},
			{155, 0},
			{165, 0},
			{175, 0},
			{176, 0},
			{214, 0},
			{284, 0},
			{308, 0},
			{311, 0},
			{312, 0},
			{313, 0},
			{319, 0},
			{335, 0},
			{123, 0},
			{124, 0},
			{158, 0},
			{168, 0},
			{179, 0},
			{198, 0},
			{202, 0},
			{106, 0},
			{210, 0},
			{217, 0},
			{224, 0},
			{234, 0},
			{257, 0},
			{267, 0},
			{274, 0},
			{287, 0},
			{295, 0},
			{305, 0},
			{310, 0},
			{314, 0},
			{316, 0},
			{322, 0},
			{326, 0},
			{327, 0},
			{328, 0},
			{329, 0}
		};
		// Colours are 0 unless _isColor is set. With it, rows 0 to 4 take 1, 3, 2, 3, 2, and from
		// row 5 on the values repeat 1, 3, 2.
		userTutorialDeck_[0,1] = (_isColor)?1:0;
		userTutorialDeck_[1,1] = (_isColor)?3:0;
		userTutorialDeck_[2,1] = (_isColor)?2:0;
		userTutorialDeck_[3,1] = (_isColor)?3:0;
		userTutorialDeck_[4,1] = (_isColor)?2:0;
		userTutorialDeck_[5,1] = (_isColor)?1:0;
		userTutorialDeck_[6,1] = (_isColor)?3:0;
		userTutorialDeck_[7,1] = (_isColor)?2:0;
		userTutorialDeck_[8,1] = (_isColor)?1:0;
		userTutorialDeck_[9,1] = (_isColor)?3:0;
		userTutorialDeck_[10,1] = (_isColor)?2:0;
		userTutorialDeck_[11,1] = (_isColor)?1:0;
		userTutorialDeck_[12,1] = (_isColor)?3:0;
		userTutorialDeck_[13,1] = (_isColor)?2:0;
		userTutorialDeck_[14,1] = (_isColor)?1:0;
		userTutorialDeck_[15,1] = (_isColor)?3:0;
		userTutorialDeck_[16,1] = (_isColor)?2:0;
		userTutorialDeck_[17,1] = (_isColor)?1:0;
		userTutorialDeck_[18,1] = (_isColor)?3:0;
		userTutorialDeck_[19,1] = (_isColor)?2:0;
		userTutorialDeck_[20,1] = (_isColor)?1:0;
		userTutorialDeck_[21,1] = (_isColor)?3:0;
		userTutorialDeck_[22,1] = (_isColor)?2:0;
		userTutorialDeck_[23,1] = (_isColor)?1:0;
		userTutorialDeck_[24,1] = (_isColor)?3:0;
		userTutorialDeck_[25,1] = (_isColor)?2:0;
		userTutorialDeck_[26,1] = (_isColor)?1:0;
		userTutorialDeck_[27,1] = (_isColor)?3:0;
		userTutorialDeck_[28,1] = (_isColor)?2:0;
		userTutorialDeck_[29,1] = (_isColor)?1:0;
		userTutorialDeck_[30,1] = (_isColor)?3:0;
		userTutorialDeck_[31,1] = (_isColor)?2:0;
		userTutorialDeck_[32,1] = (_isColor)?1:0;
		userTutorialDeck_[33,1] = (_isColor)?3:0;
		userTutorialDeck_[34,1] = (_isColor)?2:0;
		userTutorialDeck_[35,1] = (_isColor)?1:0;
		userTutorialDeck_[36,1] = (_isColor)?3:0;
		userTutorialDeck_[37,1] = (_isColor)?2:0;
		userTutorialDeck_[38,1] = (_isColor)?1:0;
		userTutorialDeck_[39,1] = (_isColor)?3:0;
		userTutorialDeck_[40,1] = (_isColor)?2:0;
		userTutorialDeck_[41,1] = (_isColor)?1:0;
		userTutorialDeck_[42,1] = (_isColor)?3:0;
		userTutorialDeck_[43,1] = (_isColor)?2:0;
		return userTutorialDeck_;
	}

	//デバック用の大陸地情報作成
	public void Debug_CreateDebugTerriroty(bool _isNext = false)
	{
		//戦争情報データ作成
		GetInstance().warName_ = "第四次エストグラン戦役";
		// A start of 0 and an end of 999999 as unix seconds keep the debug war's range fixed.
		GetInstance().SetStartDate(0);
		GetInstance().SetEndDate(999999);
		GetInstance().nowPhase_ = 1;
		GetInstance().extensionLevel_ = 1;
		GetInstance().phaseTimeLeft_ = 360;
		GetInstance().lastUpDateTime_ = 9999999999;
		GetInstance().phaseGroup_ = 1;
		GetInstance().backgroudImageName_ = "worldmap_";
		
		territoryList_ = new List<TerritoryData>();
		simpleRankingList_ = new List<SimpleRankingData>();
		// One territory by default, so it is also the boss; _isNext gives ten territories at
		// extension level 2.
		int max = Debug_DEBUG_TERRITRY_NUM;
		if(_isNext){
			max = 10;
			extensionLevel_ = 2;
			GetInstance().phaseRanking_ = 1;
			GetInstance().phasePoints_ = 10;
			GetInstance().phaseTimeLeft_ = 3400;
		}
		// Seven fake ranking rows, with points falling by 100 per row: row 7 (i = 6) has 9400.
		for(int i=0; i<7; i++)
		{
			SimpleRankingData addData_ = new SimpleRankingData();
			addData_.userName_ = "プレイヤー" + (i+1);
			addData_.rank_ = i+1;
			addData_.point_ = 10000-100*i;
			simpleRankingList_.Add(addData_);

		}
		
		for(int i =0; i < max; i++){
			TerritoryData addData_ = new TerritoryData();
			addData_.id_ = i+1;
			addData_.clearStatus_ =CLEAR_STATUS.NOT_CLEAR;
			//最後の陣地はボス
			if(i == max-1){
				addData_.isBoss_ = true;
				TerritoryBossEnemyData enemyData_ = new TerritoryBossEnemyData();
				enemyData_.name_ = "エネミー" + (i+1);
				enemyData_.totalHp_ = 100;
				enemyData_.totalDef_ = 100;
				enemyData_.costFood_ = 100;
				enemyData_.costGold_ = 100;
				enemyData_.rewordFood_ = 1000;
				enemyData_.rewordGold_ = 1000;
				enemyData_.rewordMaterial_ = 1000;
				enemyData_.rewordExp_ = 10000;
				enemyData_.imageName_ = WarData.GetUnitImageName(100);
				addData_.enemyData_ = enemyData_;
				
			}else{
				addData_.isBoss_ = false;
				TerritoryRivalEnemyData enemyData_ = new TerritoryRivalEnemyData();
				enemyData_.name_ = "エネミー" + (i+1);
				enemyData_.userId_ = i+1;
				enemyData_.unitId_ = (i+1)*10;
				enemyData_.phaseRank_ = i;
				enemyData_.mercenaryLevel_ = i+1;
				// Stats grow with the index: i = 2 gives hp 270000, food cost 1500 and gold cost
				// 900.
				enemyData_.totalHp_ = 90000*(i+1);
				enemyData_.totalDef_ = 100;
				enemyData_.costFood_ = 500*(i+1);
				enemyData_.costGold_ = 300*(i+1);
				enemyData_.rewordFood_ = 100*(i+1);
				enemyData_.rewordGold_ = 100*(i+1);
				enemyData_.rewordMaterial_ = 100*(i+1);
				enemyData_.rewordExp_ = 100*(i+1);
				enemyData_.imageName_ = WarData.GetUnitImageName(enemyData_.unitId_);
				addData_.enemyData_ = enemyData_;
			}			
			// Each territory gets an independent random position, so positions change on each
			// call.
			addData_.SetPos(Debug_GetDebugPosString());
			territoryList_.Add(addData_);
		}
	}
	
	//デバック用座標計算
	public static string Debug_GetDebugPosString(){
		
		// x is drawn between -5.7 and 5.0 and y between -1.64 and 1.36; z is always 0.
		float posX = UnityEngine.Random.Range(Debug_DEBUG_TERRITY_LEFT,		Debug_DEBUG_TERRITY_RIGHT);
		float posY = UnityEngine.Random.Range(Debug_DEBUG_TERRITY_BOTTOM,	Debug_DEBUG_TERRITY_TOP);
		float posZ = 0.0f;
		
		// Joins the values as "x,y,z", the same comma form used by the tutorial territory.
		string ret = posX + "," + posY + "," + posZ;
		return ret;
	}
}
