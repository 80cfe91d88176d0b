/*
 * Shows the start and end times of ranking phases 1 to 3 in one scroll-view item. Awake asks
 * WarData for each phase's start and end values, splits each packed time into hour and minute,
 * formats them as a range and writes one label per phase. It then hides all three end plates. The
 * plate setters switch visibility through the sprite's alpha, so a caller marks a phase finished
 * after Awake has run.
 */
using UnityEngine;
using System;

//	領地戦TOPの予定表示のスクロールビューの項目コンポーネント
public class CmpTerritoryInfoMainScrollItemSchedule : MonoBehaviour
{
	#region 変数
	public UILabel	schedule1TimeLabel_	= null;	// 1番目の予定
	public UISprite	schedule1End_		= null;	// 1番目の予定の終了プレート
	public UILabel	schedule2TimeLabel_	= null;	// 2番目の予定
	public UISprite	schedule2End_		= null;	// 2番目の予定の終了プレート
	public UILabel	schedule3TimeLabel_	= null;	// 3番目の予定
	public UISprite	schedule3End_		= null;	// 3番目の予定の終了プレート
	#endregion

	// Use this for initialization
	void Awake()
	{
		// Phase numbers passed here start at 1, and each call reads both the start value and the
		// end value for that phase.
		SetSchedule1TimeLabel(GetPhaseSchedule(1));		// ランキングフェーズ1
		SetSchedule2TimeLabel(GetPhaseSchedule(2));		// ランキングフェーズ2
		SetSchedule3TimeLabel(GetPhaseSchedule(3));		// ランキングフェーズ3
		// Every end plate starts hidden, so a plate appears only when a caller later passes true.
		SetVisibleSchedule1End(false);
		SetVisibleSchedule2End(false);
		SetVisibleSchedule3End(false);
	}
	void Start()
	{
	}

	void UpDate()
	{

	}
	void OnDestroy()
	{
	}
	
	#region Setter and Getter
	/// <summary>
	/// 予定1番目をセットする
	/// </summary>
	/// <param name="text">予定1番目</param>
	public void	SetSchedule1TimeLabel(string text)
	{
		if (schedule1TimeLabel_ != null) {
			schedule1TimeLabel_.text = text;
		}
	}

	/// <summary>
	/// 予定2番目をセットする
	/// </summary>
	/// <param name="text">予定2番目</param>
	public void	SetSchedule2TimeLabel(string text)
	{
		if (schedule2TimeLabel_ != null) {
			schedule2TimeLabel_.text = text;
		}
	}

	/// <summary>
	/// 予定3番目をセットする
	/// </summary>
	/// <param name="text">予定3番目</param>
	public void	SetSchedule3TimeLabel(string text)
	{
		if (schedule3TimeLabel_ != null) {
			schedule3TimeLabel_.text = text;
		}
	}

	/// <summary>
	/// 予定1番目が終わった時のプレートの表示を設定する
	/// </summary>
	/// <param name="visible">表示非表示</param>
	public void SetVisibleSchedule1End(bool visible)
	{
		if (schedule1End_ != null) {
			// Visibility is controlled by alpha alone, and the sprite stays active either way.
			schedule1End_.alpha = (visible == true) ? 255 : 0;
		}
	}

	/// <summary>
	/// 予定2番目が終わった時のプレートの表示を設定する
	/// </summary>
	/// <param name="visible">表示非表示</param>
	public void SetVisibleSchedule2End(bool visible)
	{
		if (schedule2End_ != null) {
			schedule2End_.alpha = (visible == true) ? 255 : 0;
		}
	}

	/// <summary>
	/// 予定3番目が終わった時のプレートの表示を設定する
	/// </summary>
	/// <param name="visible">表示非表示</param>
	public void SetVisibleSchedule3End(bool visible)
	{
		if (schedule3End_ != null) {
			schedule3End_.alpha = (visible == true) ? 255 : 0;
		}
	}

	/// <summary>
	/// フェーズスケジュールを取得する
	/// </summary>
	/// <param name="index">フェーズ番号</param>
	/// <returns>表示可能なフェーズスケジュール</returns>
	private string GetPhaseSchedule(int index)
	{

		string text = "{0}～{1}";
		string text2 = "{0}時{1}分";

		// Both times arrive as one integer in hundreds-hours form, and ConvertTime splits each
		// into hour and minute.
		int[] start = ConvertTime(WarData.GetInstance().GetPhaseSchedule(index, WarData.PHASE_SCHEDULE_KEY.START_AT));
		int[] end = ConvertTime(WarData.GetInstance().GetPhaseSchedule(index, WarData.PHASE_SCHEDULE_KEY.END_AT));

		// A zero minute is written as "00" so times on the hour read well: 900 gives "9時00分" and
		// 1930 gives "19時30分". The two parts are then joined as "start～end".
		string start_Text = string.Format(text2, start[0], (start[1] == 0) ? "00" : start[1] + "");
		string end_Text = string.Format(text2,end[0], (end[1] == 0) ? "00" : end[1] + "");
		string text_Text = string.Format(text, start_Text, end_Text);
		return text_Text;
	}

	/// <summary>
	/// フェーズが既に開いているか判定する
	/// </summary>
	/// <param name="_phase">参照フェーズ</param>
	/// <returns>済み:true, 未:false</returns>
	private bool isOpenPhase(int _phase)
	{
		int nowPhase	= WarData.GetInstance().nowPhase_;
		int warStatus	= WarData.GetInstance().status_;

		// 今のフェーズと同じ場合
		if (_phase == nowPhase) {
			// 開始前ならば未設定
			if (warStatus == 1) {		// 1:開始前
				return false;
			}

			// 開催中なら設定済み
			return true;
		}

		// 参照フェーズが現在のフェーズよりも未来のフェーズならば、未設定
		if (_phase > nowPhase) {
			return false;
		}

		// 参照フェーズが現在のフェーズよりも過去のフェーズならば、設定済み
		return true;
	}
	#endregion

	#region 関数
	/// <summary>
	/// 今の時間がフェーズ時間内かチェック
	/// </summary>
	/// <param name="time">0は時間、1は分</param>
	/// <returns>true:フェーズ時間内</returns>
	private bool CheckPhaseTime( int[] time ) {
		DateTime time_now = System.DateTime.Now;
		if( time_now.Hour > time[0] ) {
			return true;
		}else if( time_now.Hour == time[0] ) {
			if( time_now.Minute >= time[1] ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// スケジュール時間をマップに分けて返却する
	/// </summary>
	/// <param name="value">時刻</param>
	/// <returns>0は時間、1は分</returns>
	static private int[] ConvertTime(int value)
	{
		// Integer division takes the hour from the hundreds and above, and the remainder is the
		// minute. For example, 1945 gives 19 and 45, and 930 gives 9 and 30.
		int hour	= value / 100;
		int min		= value - hour * 100;

		int[] time	= new int[] {hour, min};
		return time;
	}
	#endregion
}
