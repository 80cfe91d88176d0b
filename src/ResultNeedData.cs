/*
 * Carries the rewards and party data the result display needs. The constructor zeroes the counters
 * and flags, and Clear releases the array and friend references once the data has been used.
 */
using UnityEngine;
using UnityEngine.Events;


// 結果表示に送るデータをここで作っておく
public class ResultNeedData {
  public API.UnitData[] unitDataList_;
  public API.FriendlyTroops friendData_;
  public ResultNeedData()
  {
    // areaId_ and bonusTypeList_ are not set here and keep their defaults of 0 and null.
    exp_ = 0;
    gold_ = 0;
    mercenaryExp_ = 0;
    dropList_ = null;
    isGamble_ = false;
    isAreaClear_ = false;
  }

  /** 獲得経験値数.
   */
  public int exp_ { get; set; }

  /** 獲得ゴールド数.
   */
  public int gold_ { get; set; }

  /** 雇っている傭兵への獲得経験値数.
   */
  public int mercenaryExp_ { get; set; }

  /** ドロップリスト.
   */
  public RewardData[] dropList_ { get; set; }

  /** ギャンブルかどうか.
   */
  public bool isGamble_ { get; set; }

  /** バフリスト.
   */
  public HuntingStage.BONUS_TYPE[] bonusTypeList_ { get; set; }

  /** エリアId.
   */
  public int areaId_ { get; set; }
  
  /** エリアクリア判定.
   */
  public bool isAreaClear_ { get; set; }

  /** 使用ずみデータの削除.
   */  
  public void Clear()
  {
      // Clear leaves exp_, gold_, mercenaryExp_, the two flags, areaId_ and bonusTypeList_
      // unchanged.
      if( dropList_ != null )
      {
        for(int i=0; i<dropList_.Length; i++)
        {
          dropList_[i] = null;
        }
        dropList_ = null;
      }
      
      if( unitDataList_ != null )
      {
        for(int i = 0; i < unitDataList_.Length; i++)
        {
          unitDataList_[i] = null;
        }
        unitDataList_ = null;
      }
      
      friendData_ = null;
  }
}
