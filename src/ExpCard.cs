using UnityEngine;

/// <summary>
/// 経験値カードのデータ (経験値を得るユニット1体分)
/// </summary>
public class ExpCard
{
	#region 公開変数

	/// <summary>
	/// ユニット.
	/// </summary>
	public AllInOneUnitData unit_;

	/// <summary>
	/// 得る経験値.
	/// </summary>
	public int addExp_;

	/// <summary>
	/// 得る前のレベル.
	/// </summary>
	public int level;

	/// <summary>
	/// レベル上限 (0なら経験値テーブルの最後まで).
	/// </summary>
	public int levelCap_;

	/// <summary>
	/// 経験値テーブル (レベルL+1になる累計経験値が[L]).
	/// </summary>
	public int[] expTable_;

	/// <summary>
	/// 得る前の累計経験値.
	/// </summary>
	public int currentExp_;

	/// <summary>
	/// 生き残ったか.
	/// </summary>
	public bool isSurvival_;

	/// <summary>
	/// アイコン.
	/// </summary>
	public Sprite iconSprite_;

	#endregion

	#region 初期化

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_unit">ユニット</param>
	/// <param name="_addExp">得る経験値</param>
	public ExpCard(AllInOneUnitData _unit, int _addExp)
	{
		unit_ = _unit;
		addExp_ = _addExp;
		// Defaults are level 1, no cap (0) and no table. GetLevel then returns level, and GetRate
		// returns 0.
		level = 1;
		levelCap_ = 0;
		expTable_ = null;
		currentExp_ = 0;
		isSurvival_ = true;
		iconSprite_ = null;
	}

	#endregion

	#region 計算

	/// <summary>
	/// 累計経験値からレベルを求める (レベル上限で止める).
	/// </summary>
	/// <param name="_exp">累計経験値</param>
	/// <returns>レベル</returns>
	public int GetLevel(int _exp)
	{
		int lv = level;
		if (expTable_ != null) {
			lv = 1;
			// Table {0,100,250}: exp 120 gives level 2, and exp 250 or more gives 3, because the
			// loop stops at the table's length.
			while (lv < expTable_.Length && expTable_[lv] <= _exp) {
				lv++;
			}
			// The result is never below the level held before gaining exp.
			if (lv < level) {
				lv = level;
			}
		}
		// The cap applies even with no table.
		if (0 < levelCap_ && levelCap_ < lv) {
			lv = levelCap_;
		}
		return lv;
	}

	/// <summary>
	/// 得た後の累計経験値 (レベル上限を超えない).
	/// </summary>
	public int GetAfterExp()
	{
		int exp = currentExp_ + addExp_;
		// The total is held one short of the exp for level cap+1, and never below currentExp_.
		// With cap 2, table {0,100,250}, current 80 and add 300, the result is 249.
		if (expTable_ != null && 0 < levelCap_ && levelCap_ < expTable_.Length && expTable_[levelCap_] - 1 < exp) {
			exp = Mathf.Max(currentExp_, expTable_[levelCap_] - 1);
		}
		return exp;
	}

	/// <summary>
	/// そのレベルでの経験値の割合 (0～1).
	/// </summary>
	/// <param name="_exp">累計経験値</param>
	public float GetRate(int _exp)
	{
		if (expTable_ == null) {
			return 0.0f;
		}
		int lv = GetLevel(_exp);
		// At the table's end or at the cap the bar shows full. This also keeps expTable_[lv] in
		// range.
		if (lv >= expTable_.Length || (0 < levelCap_ && lv >= levelCap_)) {
			return 1.0f;
		}
		int from = expTable_[lv - 1];
		int to = expTable_[lv];
		if (to <= from) {
			return 1.0f;
		}
		// Table {0,100,250} and exp 120: level 2 spans 100..250, so the rate is 20/150, about
		// 0.13.
		return Mathf.Clamp01((float)(_exp - from) / (to - from));
	}

	#endregion
}
