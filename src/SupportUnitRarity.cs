/// <summary>
/// 強化画面でユニットのコマを切り替えるレア度 (UNIT_RARITY の値)
/// </summary>
public enum SupportUnitRarity
{
	/// <summary>
	/// Kept equal to UNIT_RARITY.SR, so changing SR's value moves this threshold as well.
	/// </summary>
	Pick01 = (int)UnitParam.UNIT_RARITY.SR,		///< これ以上は大きいコマ (Piece2) を使う
}
