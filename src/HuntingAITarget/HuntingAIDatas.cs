/*
 * Chooses where a battle unit acts or walks, using one decision tree for each action role, read
 * from a JSON resource. Parse builds and caches an HuntingAIDatas for each AI name, turning each
 * role's node list into linked HuntingAIData nodes. SearchAndRun gets the candidate areas for an
 * ability, picks the tree for the ability's role and walks it. Exclude and focus nodes narrow the
 * areas and follow their YES or NO branch, and select nodes return a square. RunAbility then
 * requests an attack there, while WalkToTarget steps the unit toward that square, or toward the
 * player when no square is found.
 */
using System.Collections.Generic;
using UnityEngine;


// AI決定の管理クラス
public class HuntingAIDatas
{
	// 自分自身の行動パターン全て
	public enum ActionPattern : int
	{
		/// <summary>
		/// Member names are also the keys Parse reads under "data", one tree for each member.
		/// </summary>
		attacker,	// 攻撃
		supporter,	// 支援
		obstructor,	// 妨害
		healer,		// 回復
		resetter,	// リセット
	}

	// 各行動パターンのAIデータ
	Dictionary<HuntingAIDatas.ActionPattern, HuntingAIDatas.HuntingAIData> data_ = null;

	// キャッシュ
	private static Dictionary<string,HuntingAIDatas> table_ = new Dictionary<string, HuntingAIDatas>();
	
//============================
	public HuntingAIDatas(Dictionary<HuntingAIDatas.ActionPattern, HuntingAIDatas.HuntingAIData> _data)
	{
		// Trees built by Parse hold an entry for every ActionPattern, which the indexing in
		// SearchAndRun relies on.
		data_ = _data;
	}
	
	// AIのデータ
	public class HuntingAIData
	{
		// AIのパターン
		enum Pattern : int
		{
			// 除外
			ex_hp_over, ex_hp_under,
			/// <summary>
			/// CheckPatternType reads the kind from the numbers: below 100 is exclude, 100 to 199
			/// is focus, and 200 and up is select. Member names must match the node "type" strings.
			/// </summary>
			ex_player, ex_self,
			ex_buff_on, ex_buff_off,
			ex_debuff_on, ex_debuff_off,
			ex_selfskill_on, ex_selfskill_off,

			// 絞り込み
			fc_hp_over = 100, fc_hp_under,
			fc_player, fc_self, fc_buff_on,
			fc_buff_off, fc_debuff_on, fc_debuff_off,
			fc_selfskill_on, fc_selfskill_off,
			fc_player_enemy,
			fc_hp_high, fc_hp_low,
			fc_atk_high, fc_atk_low,

			// 選択
			select_much = 200,
			select_hp_high, select_hp_low,
			select_atk_high, select_atk_low,
			select_player, select_self,
			select_none,
		}

		// AIの種類
		enum PatternType : int
		{
			exclude,	// 除外
			focus,		// 絞り込み
			select,		// 選択
		}

		// ========================
		
		Pattern pattern_;	// AIのパターン
		/// <summary>
		/// The percentage threshold that the HP over and under patterns compare against.
		/// </summary>
		public int value_;			// カウント値
		/// <summary>
		/// Followed while candidates remain after this node; null when the node names no
		/// route_true.
		/// </summary>
		HuntingAIData route_true_;	// YESの経路
		/// <summary>
		/// Followed when no candidate remains; without it the tree returns no position.
		/// </summary>
		HuntingAIData route_false_;	// NOの経路
		
		
		// ========================
		private HuntingAIData(){}		// デフォルトコンストラクタ
		
		public HuntingAIData(Node _node ,Dictionary<string,Node> _list)
		{
			// The tree is built recursively by following route names through _list. A name missing
			// from _list throws, and a node reached by two routes is built twice as separate
			// objects.
			pattern_	= StringToPattern(_node.type_);
			value_		= _node.value_;

			if(_node.route_t_ != null)
			{
				route_true_		= new HuntingAIData(_list[_node.route_t_] ,_list);
			}
			if(_node.route_f_ != null)
			{
				route_false_	= new HuntingAIData(_list[_node.route_f_] ,_list);
			}
			
		}
		
		// 経路を取るための関数
		public HuntingAIData GetRoute(bool _route)
		{
			return _route ? route_true_ : route_false_;
		}
		
		// パターン型に変更する関数
		static Pattern StringToPattern(string _type)
		{
			// The match against member names is exact and case-sensitive. An unknown type is
			// logged and becomes select_none, which RunAI_select answers with null.
			foreach(Pattern pat in System.Enum.GetValues(typeof(Pattern)))
			{
				if(_type == pat.ToString())
				{
					return pat;
				}
			}

			TraceLogUtility.Log("[!] AIのタイプが不正です - "+_type);
			return Pattern.select_none;
		}

		// 自身のタイプを取得
		PatternType CheckPatternType()
		{
			// For example, fc_player_enemy is 110, so it counts as focus, and select_player is
			// 205, so it counts as select.
			int value = (int)pattern_;
			
			if(value >= (int)Pattern.select_much)
			{
				return PatternType.select;
			}
			else if(value >= (int)Pattern.fc_hp_over)
			{
				return PatternType.focus;
			}
			else
			{
				return PatternType.exclude;
			}
		}
		
		// AIの実行関数
		public Battle.SquaresPosition RunAbility(Battle.CmpBattleUnitBase _unit ,Battle.UnitAbility _ability ,HuntingAITarget.AreaTarget[] _target)
		{
			// Exclude and focus nodes filter the areas and recurse, while select nodes are leaves
			// that return a square.
			HuntingAIData.PatternType patType = CheckPatternType();

			switch(patType)
			{
			case PatternType.exclude:
			case PatternType.focus:
				return RunAI_target(_unit ,_ability, _target);
			case PatternType.select:
				return RunAI_select(_unit ,_ability, _target);
			}
			
			// ここには通常到達しない
			return null;

		}
		// ユニットを対象にしている場面のAI関数
		Battle.SquaresPosition RunAI_target(Battle.CmpBattleUnitBase _unit ,Battle.UnitAbility _ability, HuntingAITarget.AreaTarget[] _target)
		{
			// The node may replace target, and whatever it holds at the end decides between the
			// YES and NO branches.
			HuntingAITarget.AreaTarget[] target = _target;
			
			Battle.CmpBattleUnitBase[] unitList = HuntingAITarget.Targetting.GetUnitList(_target);
			
			System.Collections.ArrayList _hitUnit = new System.Collections.ArrayList();

			// ONにしたい場合の真偽値
			bool _switch = (pattern_.ToString().EndsWith("_on"));

			switch(pattern_)
			{
			case Pattern.fc_atk_high:
			case Pattern.fc_atk_low:
				// 攻撃力の昇順で並び替え
				System.Array.Sort(unitList ,new HuntingAITarget.Sort_Attack_High());
				
				// 攻撃力が高い方の場合
				if(pattern_ == Pattern.fc_atk_high)
				{
					_hitUnit.Add(unitList[unitList.Length-1]);
				}
				// 攻撃力が低い方の場合
				else
				{
					_hitUnit.Add(unitList[0]);
				}
				break;

			case Pattern.fc_buff_on:
			case Pattern.fc_buff_off:
			case Pattern.ex_buff_on:
			case Pattern.ex_buff_off:
				// 対象にあるBuffをかけられているユニットを絞り込む
				foreach(Battle.CmpBattleUnitBase i in unitList)
				{
					int count = i.buffManager_.HasBuff();

					// 絞り込みONの場合
					if(_switch && count > 0)
					{
						_hitUnit.Add(i);
					}
					else if(!_switch && count == 0)
					{
						_hitUnit.Add(i);
					}
				}
				break;

			case Pattern.fc_debuff_on:
			case Pattern.fc_debuff_off:
			case Pattern.ex_debuff_on:
			case Pattern.ex_debuff_off:
				// 対象にあるDeBuffをかけられているユニットを絞り込む
				foreach(Battle.CmpBattleUnitBase i in unitList)
				{
					int count = i.buffManager_.HasDeBuff();

					// 絞り込みONの場合
					if(_switch && count > 0)
					{
						_hitUnit.Add(i);
					}
					else if(!_switch && count == 0)
					{
						_hitUnit.Add(i);
					}
				}
				break;

			case Pattern.fc_hp_high:
			case Pattern.fc_hp_low:
				// HPの昇順で並び替え
				System.Array.Sort(unitList ,new HuntingAITarget.Sort_HP());

				// HPが高い方の場合
				if(pattern_ == Pattern.fc_hp_high)
				{
					_hitUnit.Add(unitList[unitList.Length-1]);
				}
				// HPが低い方の場合
				else
				{
					_hitUnit.Add(unitList[0]);
				}
				break;

			case Pattern.fc_hp_over:
			case Pattern.fc_hp_under:
			case Pattern.ex_hp_over:
			case Pattern.ex_hp_under:
				// For "_over", a unit counts when per is at least value_; for "_under", when per
				// is below it. With value_ at 50, a unit at exactly 50 counts as over.
				bool _mode = (pattern_.ToString().EndsWith("_over"));// ONにしたい場合の真偽値
				
				// 値以上に残っているユニットを絞り込む
				foreach(Battle.CmpBattleUnitBase i in unitList)
				{
					int per = (int)(i.GetCurrentHP()/i.GetMaxHP() * 100);
					
					if(_mode == (per >= value_))
					{
						_hitUnit.Add(i);
					}
				}
				break;
			case Pattern.fc_player:
			case Pattern.ex_player:
				// Only the player unit is marked, whether or not it is among the candidates.
				_hitUnit.Add(_unit.GetUnitManager().playerUnit_);
				break;
            case Pattern.fc_player_enemy:
                // These two patterns add no hit units. They replace target with
                // SearchTargetsAttackable's areas, and the else branch below keeps that result.
                target = HuntingAITarget.Targetting.SearchTargetsAttackable(_target, _unit.GetUnitManager().playerUnit_);
                break;
            case Pattern.ex_self:
				_hitUnit.Add(_unit);
				break;
            case Pattern.fc_self:
                target = HuntingAITarget.Targetting.SearchTargetsAttackable(_target, _unit);
                break;
            case Pattern.fc_selfskill_on:
			case Pattern.fc_selfskill_off:
			case Pattern.ex_selfskill_on:
			case Pattern.ex_selfskill_off:
				// 行動に一意のバフがあるかを調べる
				foreach(Battle.CmpBattleUnitBase i in unitList)
				{
					bool ret = i.buffManager_.HasEqualBuff(_ability);
					
					// 絞り込みONの場合
					if(ret && _switch || !ret && !_switch)
					{
						_hitUnit.Add(i);
					}
				}
				break;
			}


			// 条件に合っているユニットがあった場合
			if(_hitUnit.Count > 0)
			{
				// Each area is changed on a copy, so _target stays intact for the NO branch.
				System.Collections.ArrayList _remainTargets = new System.Collections.ArrayList();
				
				// 中段に位置するHitCountを減らすか消してしまう
				for(int i=0; i<_target.Length; i++)
				{
					HuntingAITarget.AreaTarget temp = _target[i].Copy();
					System.Collections.ArrayList reFocus = new System.Collections.ArrayList();
					
					HuntingAIDatas.HuntingAIData.PatternType patType = CheckPatternType();
					
					// 候補の数だけ比較
					for(int j=0; j<_target[i].targets_.Count; j++)
					{
						// 条件に合っているかを比較
						if(_hitUnit.Contains(_target[i].targets_[j]))
						{
							switch(patType)
							{
							case PatternType.exclude:
								// Exclude drops matching units from the area, while focus keeps
								// only the matching ones.
								temp.targets_.Remove(_target[i].targets_[j]);
								break;
							case PatternType.focus:
								reFocus.Add(_target[i].targets_[j]);
								break;
							}
						}
					}

					// 絞り込みの場合は候補を再登録
					if(patType == PatternType.focus)
					{
						temp.targets_ = reFocus;
					}
					
					// 当たり判定がある場合
					if(temp.targets_.Count > 0)
					{
						// An area whose target list became empty is dropped. If every area is
						// dropped, target ends up empty and the NO branch runs.
						_remainTargets.Add(temp);
					}
				}
				
				// 候補のユニットが存在する場合後続処理
				HuntingAITarget.AreaTarget[] remain = CommonUtility.ListToArray<HuntingAITarget.AreaTarget>(_remainTargets);
				
				// HitCountが上位に位置する当たり判定で並び替え
				System.Array.Sort(remain ,new HuntingAITarget.Sort_HitCount_High());
				// select_much later returns the first area, so this sets which area it picks.
				target = remain;
			}
			else
			{
				// A focus node that matched nothing leaves no candidates, except the two patterns
				// that set target themselves. An exclude node that matched nothing keeps all
				// areas.
				HuntingAIDatas.HuntingAIData.PatternType patType = CheckPatternType();

				if(patType == PatternType.focus)
				{
					if (pattern_ != Pattern.fc_player_enemy && pattern_ != Pattern.fc_self)
					{
						target = new HuntingAITarget.AreaTarget[0];
					}
				}
			}
			
			// さらに追加条件がある場合
			if(target.Length > 0)
			{
				// With candidates left, the YES child continues with the narrowed areas.
				return GetRoute(true).RunAbility(_unit ,_ability, target);
			}
			// 対象が誰もいない場合
			else
			{
				HuntingAIDatas.HuntingAIData data = GetRoute(false);
				
				if(data != null)
				{
					// The NO child gets the original, unfiltered areas.
					return data.RunAbility(_unit ,_ability, _target);
				}
				else
				{
					return null;
				}
			}
		}
		
		// 位置の決定をしている場面のAI関数
		Battle.SquaresPosition RunAI_select(Battle.CmpBattleUnitBase _unit ,Battle.UnitAbility _ability, HuntingAITarget.AreaTarget[] _target)
		{
			// Each case ends the walk by returning the square of the area holding the chosen unit,
			// found through SearchUnit.
			Battle.CmpBattleUnitBase[] unitList = HuntingAITarget.Targetting.GetUnitList(_target);
			
			switch(pattern_)
			{
			case Pattern.select_atk_high:
			case Pattern.select_atk_low:
				// 攻撃力の昇順で並び替え
				System.Array.Sort(unitList ,new HuntingAITarget.Sort_Attack_High());
				
				// 攻撃力が高い方の場合
				if(pattern_ == Pattern.select_atk_high)
				{
					return HuntingAITarget.Targetting.SearchUnit(_target, unitList[unitList.Length-1]);
				}
				// 攻撃力が低い方の場合
				else
				{
					return HuntingAITarget.Targetting.SearchUnit(_target, unitList[0]);
				}
			case Pattern.select_hp_high:
			case Pattern.select_hp_low:
				// HPの昇順で並び替え
				System.Array.Sort(unitList ,new HuntingAITarget.Sort_HP());
				
				// HPが高い方の場合
				if(pattern_ == Pattern.select_hp_high)
				{
					return HuntingAITarget.Targetting.SearchUnit(_target, unitList[unitList.Length-1]);
				}
				// HPが低い方の場合
				else
				{
					return HuntingAITarget.Targetting.SearchUnit(_target, unitList[0]);
				}
				

			case Pattern.select_much:
				// Returns the first area as given; after a matching exclude or focus step, this is
				// the area sorted first by hit count.
				return _target[0].pos_;
			case Pattern.select_player:
			case Pattern.select_self:
			
			// 単体の場合
				if(pattern_ == Pattern.select_player)
				{
					return HuntingAITarget.Targetting.SearchUnit(_target, _unit.GetUnitManager().playerUnit_);
				}
				else
				{
					return HuntingAITarget.Targetting.SearchUnit(_target, _unit);
				}
			}
			
			// ここには通常到達しない
			return null;
		}
	}
	
	// AIの経路のためのクラス
	public class Node
	{
		/// <summary>
		/// route_t_ and route_f_ name other nodes in the same list; a null route means no branch.
		/// </summary>
		public string name_;
		public string type_;
		public int value_;
		public string route_t_;
		public string route_f_;
		
		public Node(JsonData _json)
		{
			name_		=	_json.GetString("name");
			type_		=	_json.GetString("type");
			value_		=	_json.GetInt("value");
			route_t_	=	_json.GetString("route_true");
			route_f_	=	_json.GetString("route_false");
		}
	}
	
	
// ==============================

	// 攻撃系AIが必要な場合に、このメソッドを呼ぶ
	public void WalkToTarget(Battle.CmpBattleUnitBase _unit ,Battle.UnitAbility _ability)
	{
		// This path never attacks, it only steps the unit.
		SearchAndRun(_unit ,_ability, true);
	}
	
	// 動作の発生を試みる場合に、このメソッドを呼ぶ
	public bool RunAbility(Battle.CmpBattleUnitBase _unit ,Battle.UnitAbility _ability)
	{
		return SearchAndRun(_unit ,_ability);
	}

	// 探して、動作を発生させる内部メソッド
	bool SearchAndRun(Battle.CmpBattleUnitBase _unit ,Battle.UnitAbility _ability, bool _forAll = false)
	{
		// 死んでいる場合はなにもしない
		if(_unit.CheckIsDeath())
		{
			// A dead unit gets false before any search.
			return false;
		}

		HuntingAITarget.AreaTarget[] posList = null;

		// Walking asks GetHitPositionsAll and acting asks GetHitPositions. If no positions come
		// back, the call ends with false.
		if(_forAll)
		{
			posList = HuntingAITarget.Targetting.GetHitPositionsAll(_unit ,_ability);
		}
		else
		{
			posList = HuntingAITarget.Targetting.GetHitPositions(_unit ,_ability);
		}

		if(posList == null || posList.Length == 0)
		{
			return false;
		}

		// Any role not listed below falls back to the attacker tree.
		Battle.UnitActionRole role = Battle.CmpBattleUnitBase.GetActionRole(_ability);

		
		HuntingAIDatas.HuntingAIData data;
		
		// 行動タイプによって選択する
		switch(role)
		{
		case Battle.UnitActionRole.Attacker:	// 攻撃系
			data = data_[HuntingAIDatas.ActionPattern.attacker];
			
			break;
		case Battle.UnitActionRole.Supporter:	// 支援系
			data = data_[HuntingAIDatas.ActionPattern.supporter];
			
			break;
		case Battle.UnitActionRole.Obstructor:	// 妨害系
			data = data_[HuntingAIDatas.ActionPattern.obstructor];
			
			break;
		case Battle.UnitActionRole.Healer:		// 回復系
			data = data_[HuntingAIDatas.ActionPattern.healer];

			break;
		case Battle.UnitActionRole.Resetter:	// リセット系
			data = data_[HuntingAIDatas.ActionPattern.resetter];
			
			break;
			// それ以外の場合の対策
		default:
			data = data_[HuntingAIDatas.ActionPattern.attacker];
			
			break;
		}
		
		// データから配置を決める
		Battle.SquaresPosition ret = data.RunAbility(_unit ,_ability, posList);

		// 配置が決まった場合
		if(ret != null)
		{
			if(!_forAll)
			{
				// 動作できないフラグ (バッドステータス)
				if(_unit.buffManager_ != null)
				{
					// A sealed unit, or a silenced one with a magic ability, gets false even
					// though a square was found, and no action is requested.
					if(_unit.buffManager_.CheckSealed() ||
					   (_ability != null && _ability.GetIsMagic() && _unit.buffManager_.CheckSilence()))
					{
						return false;
					}
				}

				_unit.RequestAttackAction(_ability ,ret);
				return true;
			}
		}
		// 見つからない場合
		else
		{
			if(_forAll)
			{
				// With no square found, walking heads for the player's current square instead.
				ret = _unit.GetUnitManager().playerUnit_.currentPos_;
			}
		}

		// 追尾の場合
		if(_forAll)
		{
			// プレイヤーへ向かうスクエア
			Battle.SquaresPosition target = _unit.currentPos_;

			// 向かってくる方向
			int x = ret.x - target.x; int y = ret.y - target.y;
			
			// y_dir holds the horizontal step taken from x and x_dir the vertical step taken from
			// y. A zero difference gives Right and Up.
			Battle.UnitDirection y_dir = Battle.UnitDirection.Right;
			if(x < 0)
			{
				y_dir = Battle.UnitDirection.Left;
			}
			
			Battle.UnitDirection x_dir = Battle.UnitDirection.Up;
			if(y < 0)
			{
				x_dir = Battle.UnitDirection.Down;
			}

			// The axis with the larger difference is tried first. For a unit at (2,5) and a goal
			// at (6,4), x is 4 and y is -1, so the order is Right, Down, then the unused Up, then
			// Left. The first move WalkUnit accepts wins.
			if(Mathf.Abs(x) >= Mathf.Abs(y))
			{
				// x方向へ移動
				if(WalkUnit(_unit ,y_dir))
				{
					return true;
				}

				// y方向へ移動
				if(WalkUnit(_unit ,x_dir))
				{
					return true;
				}
			}
			else
			{
				// y方向へ移動
				if(WalkUnit(_unit ,x_dir))
				{
					return true;
				}
			
				// x方向へ移動
				if(WalkUnit(_unit ,y_dir))
				{
					return true;
				}
			}

			// 余った方向1へ移動
			x_dir = (x_dir == Battle.UnitDirection.Up)?  Battle.UnitDirection.Down: Battle.UnitDirection.Up;

			if(WalkUnit(_unit ,x_dir))
			{
				return true;
			}
			
			// 余った方向2へ移動
			y_dir = (y_dir == Battle.UnitDirection.Right)? Battle.UnitDirection.Left: Battle.UnitDirection.Right;

			if(WalkUnit(_unit ,y_dir))
			{
				return true;
			}
		}

		// Reached when acting found no square, or when walking could move in none of the four
		// directions.
		return false;
	}
	
	// 移動できるかチェックして動く
	bool WalkUnit(Battle.CmpBattleUnitBase _unit ,Battle.UnitDirection _dir)
	{
		// 動作できないフラグ (バッドステータス)
		if(_unit != null && _unit.buffManager_ != null)
		{
			// A restrained unit cannot step in any direction, so all four tries in SearchAndRun
			// fail.
			if(_unit.buffManager_.CheckRestraint())
			{
				return false;
			}
		}

		// 移動できるかチェック
		if(_unit.CheckMoveDirection(_dir))
		{
			_unit.RequestMoveAction(_dir);
			return true;
		}

		return false;
	}
	
// ==================================================
	
	// AIをjsonから生成する
	public static HuntingAIDatas Parse(string _ai_type)
	{
		// Only the first Parse for a name reads the resource; later calls return the cached trees
		// until Clear runs.
		if(!table_.ContainsKey(_ai_type))
		{
			Dictionary<HuntingAIDatas.ActionPattern, HuntingAIDatas.HuntingAIData> _data = new Dictionary<ActionPattern, HuntingAIDatas.HuntingAIData>();
			
			// 入力した名前が合っていればいい 現状なにもゲームデータがないのでそのまま入力
			JsonData json = new JsonData();
			json.ParseResource("DataBase/ai/friend/"+_ai_type);
			
			// This local data_ is the JSON "data" section, not the field of the same name.
			JsonData data_ = json.GetJson("data");
			
			// Each member's "node" array is mapped by "name", and a repeated name makes
			// Dictionary.Add throw. The tree starts from the node named by "start".
			foreach(HuntingAIDatas.ActionPattern pattern in System.Enum.GetValues(typeof(HuntingAIDatas.ActionPattern)))
			{
				JsonData pat = data_.GetJson(pattern.ToString());

				// 値の取得
				JsonData[] _pat_list = pat.GetJsonArray("node");
				
				// AIパターン
				Dictionary<string ,HuntingAIDatas.Node> list_ = new Dictionary<string, HuntingAIDatas.Node>();
				
				// パターンの作成
				foreach(JsonData data in _pat_list)
				{
					HuntingAIDatas.Node node = new HuntingAIDatas.Node(data);
					list_.Add(node.name_, node);
				}
				
				// pattern作成
				HuntingAIDatas.HuntingAIData ai = new HuntingAIDatas.HuntingAIData(list_[pat.GetString("start")] ,list_);
				
				// テーブルに登録
				_data.Add(pattern, ai);
			}
			
			table_.Add(_ai_type, new HuntingAIDatas(_data));
		}
		
		return table_[_ai_type];
	}
	
	// 静的な変数を削除するメソッド
	public static void Clear()
	{
		// After this, the next Parse for any name reads its resource again.
		table_.Clear();
	}
}

namespace HuntingAITarget
{
	/// <summary>
	/// データ表現クラス
	/// </summary>
	public class AreaTarget
	{
		public Battle.SquaresPosition pos_;	// スクエアの位置 
		/// <summary>
		/// RunAI_target checks these units against its hit list with Contains.
		/// </summary>
		public System.Collections.ArrayList targets_;	// ターゲットリスト

		// 一時カウント
		public int tempCount_;

		public AreaTarget()
		{

		}
		
		// 自身のコピーを行う
		public AreaTarget Copy()
		{
			// The target list is cloned shallowly: the copy's list can be changed or replaced
			// without touching the original's, while the units themselves are shared.
			return new AreaTarget()
			{
				pos_ = this.pos_,
				targets_ = (System.Collections.ArrayList)targets_.Clone(),
				tempCount_ = tempCount_
			};
		}
	}
}
