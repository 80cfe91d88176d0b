/*
 * Orders battle units by current HP, lowest first.
 */
using System.Collections.Generic;

namespace HuntingAITarget
{
	/// <summary>
	/// ユニットを現在HPの昇順で並び替える
	/// </summary>
	public class Sort_HP : IComparer<Battle.CmpBattleUnitBase>
	{
		public int Compare(Battle.CmpBattleUnitBase _t1, Battle.CmpBattleUnitBase _t2)
		{
			return _t1.GetCurrentHP().CompareTo(_t2.GetCurrentHP());
		}
	}
}
