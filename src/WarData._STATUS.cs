public partial class WarData
{
	/// <summary>
	/// 大戦の開催状態 (status_ の値。WAR_STATU と同じ並び)
	/// </summary>
	public enum _STATUS
	{
		/// <summary>
		/// Starts at 1 so each value equals the matching WAR_STATU value.
		/// </summary>
		RUNNING = 1,	///< フェイズ開催中
		IDLE,			///< 開催期間中でフェイズとフェイズの間
		FINISHED,		///< 終了 (過去データ)
		PREPARING,		///< 準備中 (データなし)
	}
}
