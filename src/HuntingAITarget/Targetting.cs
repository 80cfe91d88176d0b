/*
 * Works out where a unit can aim an ability and which units it would hit. GetHitPositions takes
 * squares from the ability's range around the unit; GetHitPositionsAll takes every square of the
 * map. Both pass the squares to CreateAreaTargets. For each square on the map it finds the facing
 * and effect area, collects the valid targets standing there, keeps only squares with targets and
 * sorts them by count. The search methods read those arrays to list units, find the best square
 * for one unit, or keep only units able to attack a given unit, which runs GetHitPositions again
 * for each attacker.
 */
using System.Collections;
using System.Collections.Generic;

namespace HuntingAITarget
{
	/// <summary>
	/// AIのターゲット探索
	/// アビリティを撃てる位置(当たり判定)と、その位置で効果を受けるユニットを探す
	/// </summary>
	public static class Targetting
	{
		#region 当たり判定の作成

		/// <summary>
		/// 射程内の各マスを狙った時の当たり判定を取得 (対象ユニット数の多い順)
		/// </summary>
		/// <param name="_unit">使用ユニット</param>
		/// <param name="_ability">使用アビリティ</param>
		public static AreaTarget[] GetHitPositions(Battle.CmpBattleUnitBase _unit, Battle.UnitAbility _ability)
		{
			if (_unit == null || _ability == null || _unit.currentPos_ == null)
			{
				// Bad input gives an empty array rather than null, so callers can loop over it
				// directly.
				return new AreaTarget[0];
			}

			List<Battle.SquaresPosition> posList = new List<Battle.SquaresPosition>();
			// Range entries are offsets from the unit's square, [0] for x and [1] for y. Example:
			// a unit at (3,4) with offset (1,-1) aims at (4,3). Duplicate results are merged by
			// AddPosition; squares off the map are dropped later in CreateAreaTargets.
			int[][] rifleArea = _ability.GetRifleArea(_unit);
			if (rifleArea != null)
			{
				for (int i = 0; i < rifleArea.Length; ++i)
				{
					if (rifleArea[i] == null)
					{
						continue;
					}
					AddPosition(posList, _unit.currentPos_.x + rifleArea[i][0], _unit.currentPos_.y + rifleArea[i][1]);
				}
			}

			return CreateAreaTargets(_unit, _ability, posList);
		}

		/// <summary>
		/// マップの全マスを狙った時の当たり判定を取得 (対象ユニット数の多い順)
		/// 射程に関係なく、向かうべき位置を探すために使う
		/// </summary>
		/// <param name="_unit">使用ユニット</param>
		/// <param name="_ability">使用アビリティ</param>
		public static AreaTarget[] GetHitPositionsAll(Battle.CmpBattleUnitBase _unit, Battle.UnitAbility _ability)
		{
			if (_unit == null || _ability == null || _unit.currentPos_ == null)
			{
				return new AreaTarget[0];
			}

			Battle.CmpSquares squares = GetSquares(_unit);
			if (squares == null)
			{
				return new AreaTarget[0];
			}

			List<Battle.SquaresPosition> posList = new List<Battle.SquaresPosition>();
			// Every square is tried regardless of range, so the cost grows with map size times
			// effect-area size.
			for (int y = 0; y < squares.squareHeight_; ++y)
			{
				for (int x = 0; x < squares.squareWidth_; ++x)
				{
					posList.Add(new Battle.SquaresPosition(x, y));
				}
			}

			return CreateAreaTargets(_unit, _ability, posList);
		}

		#endregion

		#region 当たり判定の検索

		/// <summary>
		/// 当たり判定に含まれるユニットの一覧 (重複なし、出てきた順)
		/// </summary>
		public static Battle.CmpBattleUnitBase[] GetUnitList(AreaTarget[] _target)
		{
			List<Battle.CmpBattleUnitBase> list = new List<Battle.CmpBattleUnitBase>();
			if (_target == null)
			{
				return list.ToArray();
			}

			foreach (AreaTarget area in _target)
			{
				if (area == null || area.targets_ == null)
				{
					continue;
				}
				// Entries that are not battle units are skipped; the Contains check is a linear
				// search, so the cost grows with the square of the unit count.
				foreach (object obj in area.targets_)
				{
					Battle.CmpBattleUnitBase unit = obj as Battle.CmpBattleUnitBase;
					if (unit != null && !list.Contains(unit))
					{
						list.Add(unit);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// 指定ユニットを対象に含む最初の当たり判定の位置
		/// (当たり判定は対象数の多い順に並んでいるので、最も多くを巻き込める位置になる)
		/// </summary>
		/// <returns>見つからなければnull</returns>
		public static Battle.SquaresPosition SearchUnit(AreaTarget[] _target, Battle.CmpBattleUnitBase _unit)
		{
			// Null input returns null, the same as not found.
			if (_target == null || _unit == null)
			{
				return null;
			}

			foreach (AreaTarget area in _target)
			{
				if (area == null || area.targets_ == null)
				{
					continue;
				}
				if (area.targets_.Contains(_unit))
				{
					return area.pos_;
				}
			}
			return null;
		}

		/// <summary>
		/// 当たり判定の対象を、指定ユニットを攻撃できるユニットに絞り込む
		/// (指定ユニットの相手側で、使用可能なアビリティの当たり判定に指定ユニットが入るユニット)
		/// </summary>
		/// <param name="_target">当たり判定</param>
		/// <param name="_unit">攻撃される側のユニット</param>
		/// <returns>絞り込んだ当たり判定 (対象が残ったもののみ、対象数の多い順)</returns>
		public static AreaTarget[] SearchTargetsAttackable(AreaTarget[] _target, Battle.CmpBattleUnitBase _unit)
		{
			List<AreaTarget> list = new List<AreaTarget>();
			if (_target == null || _unit == null)
			{
				return list.ToArray();
			}

			// ユニットごとの判定結果
			Dictionary<Battle.CmpBattleUnitBase, bool> attackable = new Dictionary<Battle.CmpBattleUnitBase, bool>();

			foreach (AreaTarget area in _target)
			{
				if (area == null || area.targets_ == null)
				{
					continue;
				}

				ArrayList targets = new ArrayList();
				foreach (object obj in area.targets_)
				{
					Battle.CmpBattleUnitBase attacker = obj as Battle.CmpBattleUnitBase;
					if (attacker == null)
					{
						continue;
					}

					bool result;
					// Caches the result per attacker, so CheckAttackable, which scans every usable
					// ability's range, runs once per attacker in each call even when that attacker
					// appears in many areas.
					if (!attackable.TryGetValue(attacker, out result))
					{
						result = CheckAttackable(attacker, _unit);
						attackable.Add(attacker, result);
					}
					if (result)
					{
						targets.Add(attacker);
					}
				}

				if (0 < targets.Count)
				{
					// Works on a copy, so the caller's area keeps its original target list.
					AreaTarget temp = area.Copy();
					temp.targets_ = targets;
					list.Add(temp);
				}
			}

			AreaTarget[] ret = list.ToArray();
			// Filtering can change the counts, so the result is sorted again.
			System.Array.Sort(ret, new Sort_HitCount_High());
			return ret;
		}

		#endregion

		#region Local

		/// <summary>
		/// ユニットの居るマップのマス
		/// </summary>
		static Battle.CmpSquares GetSquares(Battle.CmpBattleUnitBase _unit)
		{
			Battle.CmpBattleUnitManager manager = _unit.GetUnitManager();
			if (manager == null)
			{
				return null;
			}
			return manager.GetSquares();
		}

		/// <summary>
		/// 位置を重複なしで追加
		/// </summary>
		static void AddPosition(List<Battle.SquaresPosition> _list, int _x, int _y)
		{
			// Linear duplicate check over positions already added.
			foreach (Battle.SquaresPosition pos in _list)
			{
				if (pos.x == _x && pos.y == _y)
				{
					return;
				}
			}
			_list.Add(new Battle.SquaresPosition(_x, _y));
		}

		/// <summary>
		/// 各位置を狙った時の当たり判定を作成 (対象がいる位置のみ、対象数の多い順)
		/// 向きと効果範囲はアビリティ実行時(CmpUnitAbilityAction)と同じ求め方をする
		/// </summary>
		static AreaTarget[] CreateAreaTargets(Battle.CmpBattleUnitBase _unit, Battle.UnitAbility _ability, List<Battle.SquaresPosition> _posList)
		{
			List<AreaTarget> list = new List<AreaTarget>();

			Battle.CmpBattleUnitManager manager = _unit.GetUnitManager();
			Battle.CmpSquares squares = GetSquares(_unit);
			if (manager == null || squares == null)
			{
				return list.ToArray();
			}

			// One position object is reused for every lookup to avoid allocations, so
			// CheckStayUnit must not keep a reference to it.
			Battle.SquaresPosition checkPos = new Battle.SquaresPosition();
			foreach (Battle.SquaresPosition pos in _posList)
			{
				// マップ外は狙えない
				if (!squares.CheckSquarePos(pos.x, pos.y))
				{
					continue;
				}

				// The facing comes from the unit's current facing, its square and the aimed
				// square, and the effect area is taken for that facing. Its offsets are added to
				// the aimed square: aiming at (5,5) with offset (0,1) checks (5,6).
				Battle.UnitDirection dir = _unit.GetDirection(_unit.GetUnitDirection(), _unit.currentPos_, pos);
				int[][] area = _ability.GetAbilityArea(dir);
				if (area == null)
				{
					continue;
				}

				ArrayList targets = new ArrayList();
				for (int i = 0; i < area.Length; ++i)
				{
					if (area[i] == null)
					{
						continue;
					}
					int x = pos.x + area[i][0];
					int y = pos.y + area[i][1];
					if (!squares.CheckSquarePos(x, y))
					{
						continue;
					}
					checkPos.x = x;
					checkPos.y = y;

					Battle.CmpBattleUnitBase unit = manager.CheckStayUnit(checkPos);
					// A unit is counted once per aimed square even if several effect squares
					// return it; CheckTarget decides which units the ability may affect.
					if (unit != null && !targets.Contains(unit) && _ability.CheckTarget(_unit, unit))
					{
						targets.Add(unit);
					}
				}

				if (0 < targets.Count)
				{
					AreaTarget target = new AreaTarget();
					target.pos_ = pos;
					target.targets_ = targets;
					// tempCount_ starts equal to the number of targets.
					target.tempCount_ = targets.Count;
					list.Add(target);
				}
			}

			AreaTarget[] ret = list.ToArray();
			System.Array.Sort(ret, new Sort_HitCount_High());
			return ret;
		}

		/// <summary>
		/// _attackerが_targetを攻撃できるか
		/// (相手側のユニットで、使用可能なアビリティの当たり判定に_targetが入る)
		/// </summary>
		static bool CheckAttackable(Battle.CmpBattleUnitBase _attacker, Battle.CmpBattleUnitBase _target)
		{
			if (_attacker == null || _target == null || _attacker.CheckIsDeath())
			{
				return false;
			}

			// 同じ陣営同士は攻撃しない
			if ((_attacker is Battle.CmpBattleEnemyUnit) == (_target is Battle.CmpBattleEnemyUnit))
			{
				return false;
			}

			Battle.UnitAbility[] abilities = _attacker.GetUsableAbility();
			if (abilities == null)
			{
				return false;
			}

			foreach (Battle.UnitAbility ability in abilities)
			{
				if (ability == null || !ability.CheckTarget(_attacker, _target))
				{
					continue;
				}
				// Runs a fresh range scan per ability, so one check costs roughly abilities ×
				// range squares × effect-area squares.
				if (SearchUnit(GetHitPositions(_attacker, ability), _target) != null)
				{
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
