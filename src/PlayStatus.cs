/// <summary>
/// ユーザーのプレイ状態 (user_status の play_status)
/// </summary>
public enum PlayStatus
{
	/// <summary>
	/// Values mirror play_status. No member is 0, so default(PlayStatus) names none of them.
	/// </summary>
	nowHunting = 1,			///< ハント中
	NowWar = 2,				///< ウォー中
	EndlessDungeon = 3,		///< エンドレス中
	TakeoverComplete = 4,	///< 引き継ぎ完了 (引き継ぎ先の初回ログイン)
}
