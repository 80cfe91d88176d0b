/*
 * Fills one scroll-view item with the player's war record as soon as the item wakes. Awake reads
 * the totals, title, phase ranking, phase points and current phase number from the WarData
 * singleton and passes each to its own setter. Each setter formats its value for one label, so a
 * caller can also refresh a single field later.
 */
using UnityEngine;

//	領地戦TOPの戦績表示のスクロールビューの項目コンポーネント
public class CmpTerritoryInfoMainScrollItemRecord : MonoBehaviour
{
	#region 変数

	public UILabel		totalRankLabel_			= null;	// 戦績トータルランク
	public UILabel		totalWinLabel_			= null;	// 戦績トータル勝利
	public UILabel		nameLabel_				= null;	// 名前
	public UILabel		phaseRankLabel_			= null;	// フェーズランク
	public UILabel		phaseWinLabel_			= null;	// フェーズ勝利
	public UILabel		labelPhaseInfo_			= null;	// フェーズ情報

	static public readonly string	TEXT_PHASE_INFO_BASE	= "グループ戦績({0})";
	#endregion

	// Use this for initialization
	void Awake()
	{
		// 戦績系の情報を設定する
		SetRecordTotalRankLabel(WarData.GetInstance().myData_.totalRank_);
		SetRecordTotalWinLabel(WarData.GetInstance().myData_.totalPoint_);
		SetRecordNameLabel(WarData.GetInstance().myData_.title_);
		
		SetRecordPhaseRankLabel(WarData.GetInstance().phaseRanking_);
		SetRecordPhaseWinLabel(WarData.GetInstance().phasePoints_);

		SetPhaseInfo(WarData.GetInstance().nowPhase_);
	}

	#region Setter and Getter
	/// <summary>
	/// 総合戦績ランクをセットする
	/// </summary>
	/// <param name="value">総合戦績ランク</param>
	public void	SetRecordTotalRankLabel(int value)
	{
		if (totalRankLabel_ != null) {
			// Shows the rank as the number followed by whatever suffix
			// CommonUtility.GetRankingUnit returns for it. If the label is missing, the update is
			// skipped.
			totalRankLabel_.text = string.Empty + value + CommonUtility.GetRankingUnit(value, false);
		}
	}

	/// <summary>
	/// 総合戦績勝利をセットする
	/// </summary>
	/// <param name="value">総合戦績勝利</param>
	public void	SetRecordTotalWinLabel(int value)
	{
		if (totalWinLabel_ != null) {
			// Adds a literal "pt" suffix to the points, so 1500 becomes "1500pt".
			totalWinLabel_.text = string.Empty + value + "pt";
		}
	}


	/// <summary>
	/// 名前(称号)をセットする
	/// </summary>
	/// <param name="text">名前(称号)</param>
	public void	SetRecordNameLabel(string text)
	{
		if (nameLabel_ != null) {
			nameLabel_.text = text;
		}
	}

	/// <summary>
	/// フェーズ戦績ランクをセットする
	/// </summary>
	/// <param name="value">フェーズ戦績ランク</param>
	public void	SetRecordPhaseRankLabel(int value)
	{
		if (phaseRankLabel_ != null) {
			phaseRankLabel_.text = string.Empty + value + CommonUtility.GetRankingUnit(value, false);
		}
	}

	/// <summary>
	/// フェーズ戦績勝利をセットする
	/// </summary>
	/// <param name="value">フェーズ戦績勝利</param>
	public void	SetRecordPhaseWinLabel(int value)
	{
		if (phaseWinLabel_ != null) {
			phaseWinLabel_.text = string.Empty + value+ "pt";
		}
	}

	/// <summary>
	/// フェーズ情報をセットする
	/// </summary>
	/// <param name="_phase">フェーズ番号</param>
	public void	SetPhaseInfo(int _phase)
	{
		// Fills the label in two steps. The first Replace puts BASE_PHASE_TEXT, which itself
		// contains "{0}", into the slot, and the second Replace puts the number there. For phase 3
		// this yields "グループ戦績(3フェーズ目)".
		string	text	= TEXT_PHASE_INFO_BASE.Replace("{0}", CmpTerritorySignbordWarPhase.BASE_PHASE_TEXT);
		text	= text.Replace("{0}", string.Empty + _phase);
		labelPhaseInfo_.text	= text;
	}
	#endregion
}
