using UnityEngine;

/// <summary>
/// Wraps one scroll view that holds the record, schedule and help items, and forwards each setter
/// to the item that owns the label.
/// </summary>
public class CmpTerritoryInfoMainScrollView : MonoBehaviour
{
	public UIScrollView scrollView_;
	public CmpTerritoryInfoMainScrollItemRecord recordView_;
	public CmpTerritoryInfoMainScrollItemSchedule scheduleView_;
	public CmpTerritoryInfoMainScrollItemHelp helpView_;

	// Use this for initialization
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Set in Start, so scrollView_ must be assigned by then. This replaces any onDragStarted
		// handler already on the scroll view.
		scrollView_.onDragStarted = onDragStarted;
	}

	/// <summary>
	/// 総合戦績ランクをセットする
	/// </summary>
	/// <param name="value">総合戦績ランク</param>
	public void	SetRecordTotalRankLabel(int value)
	{
		// Each forwarder ignores the call when its item view is not assigned, so a layout may
		// leave out any of the three items.
		if (recordView_ != null) {
			recordView_.SetRecordTotalRankLabel(value);
		}
	}

	/// <summary>
	/// 総合戦績勝利をセットする
	/// </summary>
	/// <param name="value">総合戦績勝利</param>
	public void	SetRecordTotalWinLabel(int value)
	{
		if (recordView_ != null) {
			recordView_.SetRecordTotalWinLabel(value);
		}
	}

	/// <summary>
	/// 名前(称号)をセットする
	/// </summary>
	/// <param name="text">名前(称号)</param>
	public void	SetRecordNameLabel(string text)
	{
		if(recordView_ != null) {
			recordView_.SetRecordNameLabel(text);
		}
	}

	/// <summary>
	/// フェーズ戦績ランクをセットする
	/// </summary>
	/// <param name="value">フェーズ戦績ランク</param>
	public void	SetRecordPhaseRankLabel(int value)
	{
		if(recordView_ != null) {
			recordView_.SetRecordPhaseRankLabel(value);
		}
	}

	/// <summary>
	/// フェーズ戦績勝利をセットする
	/// </summary>
	/// <param name="value">フェーズ戦績勝利</param>
	public void	SetRecordPhaseWinLabel(int value)
	{
		if(recordView_ != null) {
			recordView_.SetRecordPhaseWinLabel(value);
		}
	}

	/// <summary>
	/// 予定1番目をセットする
	/// </summary>
	/// <param name="text">予定1番目</param>
	public void	SetSchedule1TimeLabel(string text)
	{
		if(scheduleView_ != null) {
			scheduleView_.SetSchedule1TimeLabel(text);
		}
	}

	/// <summary>
	/// 予定2番目をセットする
	/// </summary>
	/// <param name="text">予定2番目</param>
	public void	SetSchedule2TimeLabel(string text)
	{
		if(scheduleView_ != null) {
			scheduleView_.SetSchedule2TimeLabel(text);
		}
	}

	/// <summary>
	/// 予定3番目をセットする
	/// </summary>
	/// <param name="text">予定3番目</param>
	public void	SetSchedule3TimeLabel(string text)
	{
		if(scheduleView_ != null) {
			scheduleView_.SetSchedule3TimeLabel(text);
		}
	}

	/// <summary>
	/// 予定1番目が終わった時のプレートの表示を設定する
	/// </summary>
	/// <param name="visible">表示非表示</param>
	public void SetVisibleSchedule1End(bool visible)
	{
		if (scheduleView_ != null) {
			scheduleView_.SetVisibleSchedule1End(visible);
		}
	}

	/// <summary>
	/// 予定2番目が終わった時のプレートの表示を設定する
	/// </summary>
	/// <param name="visible">表示非表示</param>
	public void SetVisibleSchedule2End(bool visible)
	{
		if (scheduleView_ != null) {
			scheduleView_.SetVisibleSchedule2End(visible);
		}
	}

	/// <summary>
	/// 予定3番目が終わった時のプレートの表示を設定する
	/// </summary>
	/// <param name="visible">表示非表示</param>
	public void SetVisibleSchedule3End(bool visible)
	{
		if (scheduleView_ != null) {
			scheduleView_.SetVisibleSchedule3End(visible);
		}
	}

	/// <summary>
	/// 説明文をセットする
	/// </summary>
	/// <param name="text">説明文</param>
	public void	SetHelpLabel_(string text)
	{
		if(helpView_ != null) {
			helpView_.SetHelpLabel_(text);
		}
	}

	
	/// <summary>
	/// スクロールを最上段にリセットする
	/// </summary>
	public void	ResetPostion()
	{
		// scrollView_ is not checked for null here. CmpTerritoryInfoMainView calls this on every
		// view whenever it switches the visible one.
		scrollView_.ResetPosition();
	}


	private void onDragStarted()
	{
	}
}
