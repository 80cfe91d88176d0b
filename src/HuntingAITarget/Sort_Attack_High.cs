/*
 * Orders battle units by attack, lowest first, with units that have no status counted as 0, so the
 * highest attack ends up last.
 */
using System.Collections.Generic;

namespace HuntingAITarget
{
	/// <summary>
	/// ユニットを攻撃力の昇順で並び替える (高い方は末尾)
	/// </summary>
	public class Sort_Attack_High : IComparer<Battle.CmpBattleUnitBase>
	{
		public int Compare(Battle.CmpBattleUnitBase _t1, Battle.CmpBattleUnitBase _t2)
		{
			return GetAttack(_t1).CompareTo(GetAttack(_t2));
		}

		/// <summary>
		/// ユニットの攻撃力 (ステータスが無ければ0)
		/// </summary>
		static float GetAttack(Battle.CmpBattleUnitBase _unit)
		{
			if (_unit.status_ == null)
			{
				return 0f;
			}
			return _unit.status_.GetAttack();
		}
	}
}
