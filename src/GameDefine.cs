/*
 * Defines enums shared across the game outside any namespace, so other code names them without a
 * using. They cover Unity layer and sorting-layer numbers, sound kinds, request categories,
 * tutorial stages, unit data kinds, parameter direction and damage-number anchors. GameParameter
 * keys are grouped by numeric ranges. The file also declares PlayerAbilityListener, whose
 * charge-setup callback takes a UnityEngine Vector3.
 */
using UnityEngine;
using API;

/// <summary>
/// ゲーム用
/// </summary>
//=====================================================================
// enum 定義
//=====================================================================

/// <summary>
/// レイヤー設定
/// </summary>
public enum Layers : int
{
	/// <summary>
	/// The values match Unity's built-in layer indices 0, 1, 2, 4 and 5, with game layers from 8
	/// up. A culling or raycast mask needs 1 &lt;&lt; value, so Map (8) becomes 256 and Drag (9)
	/// becomes 512.
	/// </summary>
	Default = 0,			///< デフォルト 背景下層
	TransprentFX = 1,		///< サーバー通信中背景 ゲーム:バトル背景
	IgnoreRaycast = 2,		///< ゲーム:エフェクト
	Water = 4,				///< カメラ深度使用
	UI = 5,					///< 後方＋UI
	Map = 8,				///< マップ関連
    Drag = 9,
    Front = 10,
}

/// <summary>
/// ソーティングレイヤー
/// </summary>
public enum SortingLayers : int
{
	BackGround = 0,
	Default = 1,
	SpriteUI = 2,
}

/// <summary>
/// サウンドタイプ
/// </summary>
public enum SoundType : int
{
	BGM = 0,			///< オーディオリソース:ミュージック
	SE = 1,				///< オーディオリソース:サウンドエフェクト
}

/// <summary>
/// リクエストカテゴリ
/// </summary>
public enum RCATEGORY : int
{
	/// <summary>
	/// Members have no explicit values, so Default is 0 and each later member is one higher, Home 1
	/// up to UnitEvolution 9. Inserting a member shifts every number after it.
	/// </summary>
	Default,

	/*------------------------------------------------------------------------*/
	Home,				///< ホーム画面
	War,				///< 戦争
	HuntingStage,		///< ザコ狩り：ステージ
	Hunting,			///< ザコ狩り
	HuntingResult,		///< ザコ狩り：リザルト
	Adventure,			///< 冒険
	Territory,			///< 護衛
	Gatsha,				///< ガチャ
	UnitEvolution,		///< ユニット進化
}

//チュートリアルのステージ番号
public enum TutorialState
{
    /// <summary>
    /// State_1 is set to 1 and each later member counts up by one, so State_20 is 20 and End is 21.
    /// </summary>
    State_1 = 1,
    State_2,
    State_3,
    State_4,
    State_5,
    State_6,
    State_7,
    State_8,
    State_9,
    State_10,
    State_11,
    State_12,
    State_13,
    State_14,
    State_15,
    State_16,
    State_17,
    State_18,
    State_19,
    State_20,
    End,
    /// <summary>
    /// State_ResourceFormation aliases State_20, so it is 20, not 22, even though it is written
    /// after End.
    /// </summary>
    State_ResourceFormation = State_20,	///< 編成画面(HuntingPartyScene)のチュートリアル
}

/// <summary>
/// 戦闘ユニットのデータタイプ
/// </summary>
public enum UnitActionDataType
{
    /// <summary>
    /// FORWARD, MIDDLE and REAR are 0, 1 and 2, the same numbers as Vanguard, MiddleGuard and
    /// Rearguard in Battle.PartyAreaType.
    /// </summary>
    FORWARD = 0,
    MIDDLE,
    REAR,
}

public enum ParamCondition
{
    /// <summary>
    /// Down is 0 and UP is 1, because no values are given.
    /// </summary>
    Down,
    UP,
}

/// <summary>
/// インゲームタイムライン専用アニメーションレイヤー
/// </summary>
public enum LayerAnchor
{
    /// <summary>
    /// Implicit numbering makes WarUnit 0 and WarNumComboBonus 6, so inserting an anchor renumbers
    /// every one after it.
    /// </summary>
    WarUnit,       //< (戦争)ユニット
    NumGray,       //< (戦争)ダメージ数字 灰色
    NumYellow,     //< (戦争)ダメージ数字 黄色
    NumRed,        //< (戦争)ダメージ数字 赤色
    NumBlue,       //< (戦争)ダメージ数字 青色
    WarNumCombo,   //< (戦争)連続攻撃数字
    WarNumComboBonus    //< (戦争)連続攻撃ボーナス

}

/// <summary>
/// プレイヤー能力の操作通知
/// </summary>
public interface PlayerAbilityListener
{
    /// <summary>
    /// Each callback receives the CmpPlayerAbility that raised it and, except OnCancelAbility, the
    /// Battle.PlayerAbility involved. CheckAvailableAbility alone returns a value, a bool, and
    /// OnAbilityChargeSetup alone also gets a Vector3 position.
    /// </summary>
    void OnUseAbility(CmpPlayerAbility _cmpAbility, Battle.PlayerAbility _ability);
    void OnCancelAbility(CmpPlayerAbility _cmpAbility);
    bool CheckAvailableAbility(CmpPlayerAbility _cmpAbility, Battle.PlayerAbility _ability);
    void OnIconClick(CmpPlayerAbility _cmpAbility, Battle.PlayerAbility _ability);
    void OnAbilityChargeSetup(CmpPlayerAbility _cmpAbility, Battle.PlayerAbility _ability, Vector3 _pos);
    void OnAbilityCharge(CmpPlayerAbility _cmpAbility, Battle.PlayerAbility _ability);
    void OnAbilityChargeCancel(CmpPlayerAbility _cmpAbility, Battle.PlayerAbility _ability);
}

/// <summary>
/// Keys are grouped by number. Members 101 to 1201 are multipliers, with each feature owning its
/// own hundred. War keys start at 10001, with costs in 10xxx and rewards in 11xxx. Inside those,
/// the hundreds digit picks the group: 0 for bases, 1 for stage level, 2 for party member rank, 3
/// for totals and 4 for victory grade.
/// </summary>
public enum GameParameter : int
{
    // パラメータ倍率共通定義はここから
    // 単体強化
    CA_unit_strengthening_cost_level = 101,     //< 武将強化・レベル増加分の消費ゴールド計算式用倍率
    /// <summary>
    /// Within a feature's hundred the last two digits count from 01, so the second
    /// unit-strengthening multiplier is 102.
    /// </summary>
    CA_unit_strengthening_cost = 102,           //< 武将単体強化の消費ゴールド計算式用倍率

                                                // 経験値強化
    CA_material_strengthening_cost = 201,       //< 素材武将強化の消費ゴールド計算式用倍率

                                                // 進化
    CA_unit_evolution_cost = 301,               //< 武将進化の消費ゴールド計算式用倍率

                                                // 売却
    CA_unit_sale = 401,                         //< 武将売却価格計算式用倍率
    CA_unit_sale_only = 402,                    //< 武将単体売却価格計算式用倍率

    // 能力取得
    CA_ability_acquisition_cost = 501,          //< 能力取得の消費ゴールド計算式用倍率

    // 君主進化
    CA_player_evolution_cost = 601,             //< 君主進化の消費ゴールド計算式用倍率

                                                // 防具の売却
    CA_equipment_sale = 701,                    //< 防具売却ゴールド計算式用倍率

                                                // 素材売却
    CA_material_sale = 801,                     //< 素材売却・精錬込み価格計算式用倍率
    /// <summary>
    /// Material has three keys, 801 to 803, the most of any feature hundred here.
    /// </summary>
    CA_material_dismantling_food = 802,         //< 素材分解・食料獲得計算式用倍率
    CA_material_sale_only = 803,                //< 素材売却単体価格計算式用倍率

                                                // 素材破棄
    CA_material_dismantling_cost = 901,         //< 素材分解の消費ゴールド計算式用倍率

                                                // 武将破棄
    CA_unit_dismantling_cost = 1001,            //< 武将分解の消費ゴールド計算式用倍率

                                                // 食事
    CA_eating_cost = 1101,                      //< 食事（食料増減）の消費ゴールド計算式用倍率

                                                // 組合せ
    CA_unit_combination = 1201,                 //< 祈祷の所要時間計算式用倍率
    // パラメータ倍率共通定義はここまで

    // 戦争パラメータ
    // 参加費用
    WAR_cost_gold_base = 10001,                 //< 戦争・参加時の消費ゴールド計算式用定数
    /// <summary>
    /// The cost bases are 10001 for gold and 10002 for food, one per resource in the base group.
    /// </summary>
    WAR_cost_food_base = 10002,                 //< 戦争・参加時の消費食料計算式用定数

    // ステージランク別
    WAR_cost_gold_lv1 = 10101,                  //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_lv2 = 10102,                  //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_lv3 = 10103,                  //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_lv4 = 10104,                  //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_lv5 = 10105,                  //< 戦争・参加時の消費ゴールド計算式用倍率
    /// <summary>
    /// Gold takes the first five slots of a level group and food the next five, so lv1 gold is
    /// 10101 and lv1 food is 10106.
    /// </summary>
    WAR_cost_food_lv1 = 10106,                  //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_lv2 = 10107,                  //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_lv3 = 10108,                  //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_lv4 = 10109,                  //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_lv5 = 10110,                  //< 戦争・参加時の消費食料計算式用倍率

    // 参加パーティメンバーランク別
    WAR_cost_gold_rankS = 10201,                //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_rankA = 10202,                //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_rankB = 10203,                //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_rankC = 10204,                //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_gold_rankD = 10205,                //< 戦争・参加時の消費ゴールド計算式用倍率
    /// <summary>
    /// Rank groups use the same split, with S to D as five slots per resource: rankS gold is 10201
    /// and rankS food is 10206.
    /// </summary>
    WAR_cost_food_rankS = 10206,                //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_rankA = 10207,                //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_rankB = 10208,                //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_rankC = 10209,                //< 戦争・参加時の消費食料計算式用倍率
    WAR_cost_food_rankD = 10210,                //< 戦争・参加時の消費食料計算式用倍率

    // 戦争参加のその他パラメータ
    WAR_cost_gold_total_coefficient = 10301,    //< 戦争・参加時の消費ゴールド計算式用倍率
    WAR_cost_food_total_coefficient = 10302,    //< 戦争・参加時の消費食料計算式用倍率

    // 戦争報酬
    WAR_reward_gold_base = 11001,               //< 戦争・報酬ゴールド計算式用定数
    /// <summary>
    /// Reward bases run 11001 to 11004 in the order gold, food, material, exp.
    /// </summary>
    WAR_reward_food_base = 11002,               //< 戦争・報酬食料計算式用定数
    WAR_reward_material_base = 11003,           //< 戦争・報酬素材計算式用定数
    WAR_reward_exp_base = 11004,                //< 戦争・報酬経験値計算式用定数

    // ステージランク別
    WAR_reward_gold_lv1 = 11101,                //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_lv2 = 11102,                //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_lv3 = 11103,                //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_lv4 = 11104,                //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_lv5 = 11105,                //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_food_lv1 = 11106,                //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_lv2 = 11107,                //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_lv3 = 11108,                //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_lv4 = 11109,                //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_lv5 = 11110,                //< 戦争・報酬食料計算式用倍率
    /// <summary>
    /// Reward level keys give each resource five slots in order gold, food, material, exp, so exp
    /// lv5 is 11100 + 3 × 5 + 5 = 11120.
    /// </summary>
    WAR_reward_material_lv1 = 11111,            //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_lv2 = 11112,            //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_lv3 = 11113,            //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_lv4 = 11114,            //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_lv5 = 11115,            //< 戦争・報酬素材計算式用倍率
    WAR_reward_exp_lv1 = 11116,                //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_lv2 = 11117,                //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_lv3 = 11118,                //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_lv4 = 11119,                //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_lv5 = 11120,                //< 戦争・報酬経験値計算式用倍率

    // 参加パーティメンバーランク別
    WAR_reward_gold_rankS = 11201,              //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_rankA = 11202,              //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_rankB = 11203,              //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_rankC = 11204,              //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_rankD = 11205,              //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_food_rankS = 11206,              //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_rankA = 11207,              //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_rankB = 11208,              //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_rankC = 11209,              //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_rankD = 11210,              //< 戦争・報酬食料計算式用倍率
    /// <summary>
    /// Rank reward keys follow the same layout, so material rankS is 11200 + 2 × 5 + 1 = 11211.
    /// </summary>
    WAR_reward_material_rankS = 11211,          //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_rankA = 11212,          //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_rankB = 11213,          //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_rankC = 11214,          //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_rankD = 11215,          //< 戦争・報酬素材計算式用倍率
    WAR_reward_exp_rankS = 11216,              //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_rankA = 11217,              //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_rankB = 11218,              //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_rankC = 11219,              //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_rankD = 11220,              //< 戦争・報酬経験値計算式用倍率

    // 戦争参加のその他パラメータ
    WAR_reward_gold_total_coefficient = 11301,  //< 戦争・報酬ゴールド計算式用係数
    WAR_reward_food_total_coefficient = 11302,  //< 戦争・報酬食料計算式用係数
    WAR_reward_material_total_coefficient = 11303,  //< 戦争・報酬素材計算式用係数
    WAR_reward_exp_total_coefficient = 11304,  //< 戦争・報酬経験値計算式用係数

    // 勝敗報酬倍率(戦闘報酬に乗る)
    WAR_reward_gold_victory_great = 11401,      //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_victory_normal = 11402,     //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_gold_victory_narrow = 11403,     //< 戦争・報酬ゴールド計算式用倍率
    WAR_reward_food_victory_great = 11404,      //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_victory_normal = 11405,     //< 戦争・報酬食料計算式用倍率
    WAR_reward_food_victory_narrow = 11406,     //< 戦争・報酬食料計算式用倍率
	WAR_reward_material_victory_great = 11407,  //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_victory_normal = 11408, //< 戦争・報酬素材計算式用倍率
    WAR_reward_material_victory_narrow = 11409,	//< 戦争・報酬素材計算式用倍率
    WAR_reward_exp_victory_great = 11410,      //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_victory_normal = 11411,     //< 戦争・報酬経験値計算式用倍率
    WAR_reward_exp_victory_narrow = 11412,     //< 戦争・報酬経験値計算式用倍率
};
