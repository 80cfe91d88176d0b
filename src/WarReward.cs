/*
 * Parses reward payloads for three cases: a territory enemy, a point threshold and a ranking
 * range. WarBaseRewardData owns the reward list. Each subclass constructor reads its own fields
 * and then passes its reward array to ParseRewadList, which turns every entry into a RewardData.
 * The base constructor runs before any subclass constructor body, so the list exists when parsing
 * starts.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
///	報酬データ：ベース
/// </summary>
public class WarBaseRewardData
{
	public	List<RewardData> rewardDataList_;	// 基底

	#region コンストラクタ
	public	WarBaseRewardData()
	{
		rewardDataList_		= new List<RewardData>();
	}
	#endregion

	#region 関数
	protected void ParseRewadList(JsonData[] _rewardList)
	{
		// Entries are appended, not replaced, so parsing a second array into the same object adds
		// to the existing rewards. The list keeps the JSON array's order.
		foreach(JsonData rewarad in _rewardList)
		 {
			int type	= rewarad.GetInt("type");		// 品名（1：ゴールド、2：兵糧、3：傭兵素材、7：アイテム）
			int id		= rewarad.GetInt("id");			// IDは以下2択
											//（ゴールド、兵糧、素材選択時：素材種類（1：素材１、2：素材２、3：素材３、4～：その他素材）
											//（アイテム選択時：アイテムマスタアセットのID【色違い時の同一ベースIDにして下さい】）
			int volume	= rewarad.GetInt("volume");		// 個数（1以上のinteger）
			RewardData data	= new RewardData( type, id, volume);
			rewardDataList_.Add(data);
		}
	}
	#endregion
}

/// <summary>
///	報酬データ：敵
/// </summary>
public class WarEnemyRewardData : WarBaseRewardData
{
	// 残骸破壊報酬データ
	public int		extensionLevel_;	// 拡張レベル

	public string	name_;				// 領地名
	public string	imageName_;			// 画像名
	public int		totalHp_;			// 敵トータルHP
	public int		totalDef_;			// 敵トータル防御
	public int		costGold_;			// 必要Gold
	public int		costFood_;			// 必要兵糧

	public int		goldValume_;		// ゴールド数量
	public int		foodValuem_;		// 兵糧数量
	public int		materialVolume_;	// 傭兵素材数量
	public int		expValume_;			// 経験値数量

	public string	unlockStageName_;	// 領地解放に必要なステージ名
	public int		unlockStageId_;		// ステージ解放に必要なステージId


	#region コンストラクタ
	public WarEnemyRewardData(JsonData _data)
	{
		extensionLevel_		= _data.GetInt("extension_level");	// 拡張レベル

		name_				= _data.GetString("name");			// 領地名
		imageName_			= _data.GetString("image");			// 画像名
		totalHp_			= _data.GetInt("total_hp");			// 敵トータルHP
		totalDef_			= _data.GetInt("total_def");		// 敵トータル防御
		costGold_			= _data.GetInt("cost_gold");		// 必要Gold
		costFood_			= _data.GetInt("cost_food");		// 必要兵糧

		goldValume_			= _data.GetInt("gold_volume");		// ゴールド数
		foodValuem_			= _data.GetInt("food_volume");		// 兵糧数
		materialVolume_		= _data.GetInt("material_volume");	// 傭兵素材数
		expValume_			= _data.GetInt("exp_volume");		// 経験値数

		// The unlock stage block is optional. When it is absent, unlockStageId_ stays 0 and
		// unlockStageName_ stays null.
		JsonData	unocklStage	= _data.GetJson("unlock_stage");
		if (unocklStage != null) {
			unlockStageId_		= unocklStage.GetInt("stage_id");		// ステージ解放に必要なステージId
			unlockStageName_	= WarData.GetUnlockStageName(unlockStageId_ );	// 領地解放に必要なステージ名
		}


		// The enemy payload lists its rewards under "reward", while the point and ranking payloads
		// use "reward_list".
		ParseRewadList(_data.GetJsonArray("reward"));
	}
	#endregion
}

/// <summary>
///	報酬データ：獲得ポイント
/// </summary>
public class WarPointRewardData : WarBaseRewardData
{
	public int		point_;				// 獲得ポイント


	#region コンストラクタ
	public WarPointRewardData(JsonData _data)
	{
		point_				= _data.GetInt("point");				// 獲得ポイント
		ParseRewadList(_data.GetJsonArray("reward_list"));
	}
	#endregion
}

/// <summary>
///	報酬データ：獲得ランキング
/// </summary>
public class WarRankingRewardData : WarBaseRewardData
{
	public int		rangeFrom_;			// 順位範囲：始
	public int		rangeTo_;			// 順位範囲：終
	

	#region コンストラクタ
	public WarRankingRewardData(JsonData _data)
	{
		rangeFrom_			= _data.GetInt("range_from");			// 順位範囲：始
		rangeTo_			= _data.GetInt("range_to");				// 順位範囲：終

		ParseRewadList(_data.GetJsonArray("reward_list"));
	}
	#endregion
}
