/*
 * Fills the rival player's name, phase ranking and mercenary level labels.
 */
using UnityEngine;

public class CmpWindowPlayerInfo : MonoBehaviour {

	public UILabel labelRivalName_;
	public UILabel labelPhaseRanking_;
	public UILabel labelMercenaryLevel_;

	// Use this for initialization
	void Start () {
	
	}

	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetPlayerData( TerritoryRivalEnemyData _enemyData )
    {

		labelRivalName_.text = _enemyData.name_;

		// A rank of -1 means no ranking and shows "---"; otherwise the number is followed by the
		// unit from GetRankingUnit, such as 3 followed by its unit.
		if (_enemyData.phaseRank_ != -1)
		{
        	labelPhaseRanking_.text = string.Empty + _enemyData.phaseRank_ + CommonUtility.GetRankingUnit(_enemyData.phaseRank_);
		}
		else
		{
			labelPhaseRanking_.text = "---";
		}

		labelMercenaryLevel_.text = "Lv " + _enemyData.mercenaryLevel_;
    }


}
