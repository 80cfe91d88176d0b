/*
 * Orders area targets by the number of units they hit, most first. Equal counts are ordered by the
 * row and then the column of the aimed square, so ties come out in a fixed order.
 */
using System.Collections.Generic;

namespace HuntingAITarget
{
	/// <summary>
	/// 当たり判定を対象ユニット数の多い順で並び替える
	/// 同数の場合はマスの位置順 (y, x) として並びを決める
	/// </summary>
	public class Sort_HitCount_High : IComparer<AreaTarget>
	{
		public int Compare(AreaTarget _t1, AreaTarget _t2)
		{
			int count1 = (_t1.targets_ != null) ? _t1.targets_.Count : 0;
			int count2 = (_t2.targets_ != null) ? _t2.targets_.Count : 0;
			if (count1 != count2)
			{
				// Example: counts 3 and 1 give 1 - 3 = -2, so the area hitting 3 units comes
				// first.
				return count2 - count1;
			}

			// If either square is missing, the tie stays equal and their order is left to the
			// sort.
			if (_t1.pos_ == null || _t2.pos_ == null)
			{
				return 0;
			}
			if (_t1.pos_.y != _t2.pos_.y)
			{
				return _t1.pos_.y - _t2.pos_.y;
			}
			return _t1.pos_.x - _t2.pos_.x;
		}
	}
}
