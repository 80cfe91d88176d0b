public partial class MasterUnitData
{
	/// <summary>
	/// レア度 (rarity_) の星の数での呼び名 (星の数 = UNIT_RARITY の値)
	/// </summary>
	public static class Rarity
	{
		/// <summary>
		/// ★3
		/// </summary>
		public const UnitParam.UNIT_RARITY THREE_STAR = UnitParam.UNIT_RARITY.R_PLUS;
	}
}
