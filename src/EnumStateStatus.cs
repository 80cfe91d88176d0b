/// <summary>
/// エリアの状態 (HuntingStage.STATUS) による開放判定の境目
/// </summary>
public static class EnumStateStatus
{
	/// <summary>
	/// これより前の状態 (未クリア) のエリアは条件を満たさない (ロック)
	/// </summary>
	public const HuntingStage.STATUS LOCK = HuntingStage.STATUS.Clear;
}
