/*
 * Writes the current point, floored, into the label as "MP: n", so 42.9 shows "MP: 42".
 */
using UnityEngine;

namespace Battle {
	/// <summary>
	/// MPゲージのテキスト表示を行うクラス
	/// </summary>
	public class CmpMpGaugeLabel : CmpGaugeLabel {
		protected override void _SetText() {
			string text;

			int point = Mathf.FloorToInt(currentPoint_);
			text = "MP: " + point.ToString();

			currentLabel_.text = text;
		}
	}
}
