namespace UnitParam
{
	/// <summary>
	/// レア度 (UNIT_RARITY) の区分
	/// </summary>
	public static class RARITY_TYPE
	{
		/// <summary>
		/// レジェンド枠 (大きいコマ「piece2」を使うレア度の下限)
		/// </summary>
		public const UNIT_RARITY LEGEND = UNIT_RARITY.SR;
	}
}
