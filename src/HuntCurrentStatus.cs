/// <summary>
/// 中断した狩りの状態 (hunt/play/recovery・hunt2/play/recovery の current_status)
/// 値は UserDataManager.HuntingState と同じ
/// </summary>
public enum HuntCurrentStatus
{
	/// <summary>
	/// Values start at 1, so a default of 0 matches no member.
	/// </summary>
	Hunting = 1,		///< 狩り中
	EndlessResult = 2,	///< エンドレス：デッキ全滅 (次のデッキ待ち)
	Result = 3,			///< 狩り終了待ち (リザルト)
}
