/*
 * Chooses which ability an enemy unit uses. Instances are cached by name in a static table: Parse
 * reuses one per name and Clear empties the table. SelectAction indexes the unit's usable
 * abilities by ENEMY_ACTION value and tries the categories in priority order, putting cure first
 * when HP is at or below half. It returns the first ability that has a target from the unit's
 * current square. If none does, it returns the attack ability or the first ability with data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵ユニットの行動決定AI (使う技の選択)
/// 使える技を優先順に見て、当たる相手がいる技を選ぶ
/// (技はマスターの ENEMY_ACTION の並びで持っている)
/// </summary>
public class HuntingAIDatasAction
{
	#region 定義

	/// <summary>
	/// 回復を優先するHPの割合(%).
	/// </summary>
	public static readonly int CureHpRate = 50;

	/// <summary>
	/// 通常時の技の優先順.
	/// </summary>
	private static readonly UnitParam.ENEMY_ACTION[] DefaultOrder = new UnitParam.ENEMY_ACTION[]
	{
		UnitParam.ENEMY_ACTION.SPECIAL,
		UnitParam.ENEMY_ACTION.OBSTRUCT,
		UnitParam.ENEMY_ACTION.SUPPORT,
		UnitParam.ENEMY_ACTION.ATTACK,
	};

	/// <summary>
	/// HPが減っている時の技の優先順.
	/// </summary>
	private static readonly UnitParam.ENEMY_ACTION[] CureOrder = new UnitParam.ENEMY_ACTION[]
	{
		UnitParam.ENEMY_ACTION.CURE,
		UnitParam.ENEMY_ACTION.SPECIAL,
		UnitParam.ENEMY_ACTION.OBSTRUCT,
		UnitParam.ENEMY_ACTION.SUPPORT,
		UnitParam.ENEMY_ACTION.ATTACK,
	};

	#endregion

	#region 非公開変数

	// キャッシュ
	private static Dictionary<string, HuntingAIDatasAction> table_ = new Dictionary<string, HuntingAIDatasAction>();

	// AIの名前
	private string name_;

	#endregion

	#region 初期化

	private HuntingAIDatasAction(string _name)
	{
		name_ = _name;
	}

	/// <summary>
	/// AIの取得 (名前ごとに1つ).
	/// </summary>
	/// <param name="_ai_action">AIの名前 (敵マスターの ai_action)</param>
	public static HuntingAIDatasAction Parse(string _ai_action)
	{
		// A null name shares the entry of the empty string.
		string name = _ai_action ?? string.Empty;
		HuntingAIDatasAction ai;
		if (!table_.TryGetValue(name, out ai)) {
			ai = new HuntingAIDatasAction(name);
			table_.Add(name, ai);
		}
		return ai;
	}

	/// <summary>
	/// 静的な変数を削除する.
	/// </summary>
	public static void Clear()
	{
		table_.Clear();
	}

	#endregion

	#region 行動決定

	/// <summary>
	/// 今回使う技を選ぶ.
	/// 当たる相手がいる技がなければ通常攻撃 (相手に近づくのに使う).
	/// </summary>
	/// <param name="_unit">敵ユニット</param>
	/// <returns>技</returns>
	public Battle.UnitAbility SelectAction(Battle.CmpBattleEnemyUnit _unit)
	{
		Battle.UnitAbility[] abilities = _unit.GetUsableAbility();
		if (abilities == null || abilities.Length == 0) {
			return null;
		}

		// HPが減っていれば回復を優先
		UnitParam.ENEMY_ACTION[] order = DefaultOrder;
		float maxHp = _unit.GetMaxHP();
		// Example: max HP 200 and current HP 100 give 50%, which picks the cure order; current HP
		// 101 gives 50.5% and keeps the default. Max HP 0 skips the division and keeps the
		// default.
		if (0 < maxHp && (_unit.GetCurrentHP() / maxHp * 100f) <= CureHpRate) {
			order = CureOrder;
		}

		// Each candidate costs a full scan of its range through CanHit, so the number of
		// categories tried drives the cost.
		foreach (UnitParam.ENEMY_ACTION action in order) {
			Battle.UnitAbility ability = GetAbility(abilities, action);
			if (ability != null && CanHit(_unit, ability)) {
				return ability;
			}
		}

		// 当たる技がなければ通常攻撃 (なければ持っている最初の技)
		Battle.UnitAbility attack = GetAbility(abilities, UnitParam.ENEMY_ACTION.ATTACK);
		// The attack is returned even with nothing in range, so the unit still has an ability to
		// move toward a target with.
		if (attack != null) {
			return attack;
		}
		foreach (Battle.UnitAbility ability in abilities) {
			if (ability != null && ability.data_ != null) {
				return ability;
			}
		}
		return null;
	}

	#endregion

	#region 内部処理

	/// <summary>
	/// 技の取得 (設定されていなければnull).
	/// </summary>
	private static Battle.UnitAbility GetAbility(Battle.UnitAbility[] _abilities, UnitParam.ENEMY_ACTION _action)
	{
		// The ability array is positional: the enum value is the index, so its order must match
		// ENEMY_ACTION. An index outside the array or an empty slot gives null.
		int index = (int)_action;
		if (index < 0 || _abilities.Length <= index) {
			return null;
		}
		Battle.UnitAbility ability = _abilities[index];
		if (ability == null || ability.data_ == null) {
			return null;
		}
		return ability;
	}

	/// <summary>
	/// 今の位置から当たる相手がいるか.
	/// </summary>
	private static bool CanHit(Battle.CmpBattleUnitBase _unit, Battle.UnitAbility _ability)
	{
		HuntingAITarget.AreaTarget[] targets = HuntingAITarget.Targetting.GetHitPositions(_unit, _ability);
		if (targets == null) {
			return false;
		}
		foreach (HuntingAITarget.AreaTarget target in targets) {
			// GetHitPositions keeps only squares that have targets, so any entry with a non-empty
			// list means the ability can hit something now.
			if (target != null && target.targets_ != null && target.targets_.Count > 0) {
				return true;
			}
		}
		return false;
	}

	#endregion
}
