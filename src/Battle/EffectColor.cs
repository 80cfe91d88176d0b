/*
 * Maps a unit attribute to an effect color; the color's integer value is meant for the effect
 * Animator's integer parameter named by Param.
 */
namespace Battle
{
	/// <summary>
	/// エフェクトの色 (エフェクトのAnimatorの整数パラメータで切り替える)
	/// </summary>
	public static class EffectColor
	{
		/// <summary>
		/// 色 (Animatorに渡す値)
		/// </summary>
		public enum ColorType
		{
			/// <summary>
			/// Members take the implicit values 0 to 7 in this order, and those integers are what
			/// the Animator receives, so inserting or reordering members changes every color.
			/// </summary>
			Normal,		///< 属性なし
			Red,
			Blue,
			Green,
			Purple,
			Orange,
			Yellow,
			Black,
		}

		/// <summary>
		/// 色を受け取るAnimatorのパラメータ名
		/// </summary>
		public static readonly string Param = "Color";

		#region Function

		/// <summary>
		/// 属性からエフェクトの色を取得
		/// </summary>
		/// <param name="_attribute">属性</param>
		/// <returns>色</returns>
		public static ColorType GetColorType(UnitParam.ATTRIBUTE _attribute)
		{
			switch (_attribute) {
			case UnitParam.ATTRIBUTE.RED:		return ColorType.Red;
			case UnitParam.ATTRIBUTE.BLUE:		return ColorType.Blue;
			case UnitParam.ATTRIBUTE.GREEN:		return ColorType.Green;
			case UnitParam.ATTRIBUTE.PURPLE:	return ColorType.Purple;
			case UnitParam.ATTRIBUTE.ORANGE:	return ColorType.Orange;
			case UnitParam.ATTRIBUTE.YELLOW:	return ColorType.Yellow;
			case UnitParam.ATTRIBUTE.BLACK:		return ColorType.Black;
			}
			// Any attribute without a case above, such as ALL, falls back to Normal (0).
			return ColorType.Normal;
		}

		#endregion
	}
}
