namespace HuntingStage
{
	/// <summary>
	/// エリアボーナス (SubHuntArea.bonus_type_) の定数
	/// </summary>
	public static class AreaBonus
	{
		/// <summary>
		/// ボーナスなし
		/// </summary>
		public const BONUS_TYPE None = BONUS_TYPE.None;
	}
}
