public partial class MasterUnitData
{
	/// <summary>
	/// 配色 (color_ の要素) の定数
	/// </summary>
	public static class Color
	{
		/// <summary>
		/// 配色なし
		/// </summary>
		public const UnitParam.ATTRIBUTE Undefined = UnitParam.ATTRIBUTE.NONE;
	}
}
