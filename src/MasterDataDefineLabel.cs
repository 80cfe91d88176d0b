/// <summary>
/// マスターデータの値の呼び名
/// </summary>
public static class MasterDataDefineLabel
{
	/// <summary>
	/// レア度 (星の数 = UNIT_RARITY の値)
	/// </summary>
	public static class RarityType
	{
		/// <summary>
		/// ★4
		/// </summary>
		public const UnitParam.UNIT_RARITY FOUR = UnitParam.UNIT_RARITY.SR;
	}
}
