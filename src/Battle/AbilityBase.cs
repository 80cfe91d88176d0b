using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// アビリティデータ基底 (ユニットアビリティ・プレイヤーアビリティ共通)
	/// 射程・効果範囲・エフェクト・追加効果と、効果対象の判定を持つ
	/// </summary>
	public abstract class AbilityBase
	{
		#region Field

		/// <summary>
		/// 射程 (使用者の位置からの相対座標[x,y]のリスト。西向き基準)
		/// </summary>
		public int[][] rifleRange_;

		/// <summary>
		/// 効果範囲 (対象マスからの相対座標[x,y]のリスト。西向き基準)
		/// </summary>
		public int[][] abilityRange_;

		/// <summary>
		/// エフェクトのプレハブ
		/// </summary>
		public GameObject effectPrefab_;

		/// <summary>
		/// サウンドのプレハブ
		/// </summary>
		public GameObject soundPrefab_;

		/// <summary>
		/// 効果の種類
		/// </summary>
		public AbilityParam.ABILITY_TYPE effectType_;

		/// <summary>
		/// 追加効果
		/// </summary>
		public AddEffectData[] addEffect_;

		#endregion

		#region Range Table

		// 射程テーブルはsrc内にどこにも無いため、enum名からの素直な形で定義している (西向き基準、[x,y]、前方は-x)
		//  CROSSn : 上下左右にnマスの直線 (CROSSは1マス)
		//  AREAn  : n歩以内 (マンハッタン距離n以内) の全マス
		//  FRONT3 : 前方3マス、 HORIZONTAL : 左右1マス、 CROSSING : 斜め4マス、 MYSELF : 自分のマス
		//  LARGE / LARGE2 : 大型ユニット(LargeUnitStayAreaのマス)に接する1歩 / 2歩以内のマス
		//  AREA_HORIZONTAL : 横に2マス・縦に1マスの長方形、 LARGE_AREA_HORIZONTAL : その大型ユニット版

		/// <summary>
		/// 味方ユニットの射程テーブル (AbilityParam.ABILITY_RIFLE_RANGE 順)
		/// </summary>
		private static int[][][] rifleFriendTable_;

		/// <summary>
		/// 敵ユニットの射程テーブル (AbilityParam.ABILITY_RIFLE_RANGE_ENEMY 順)
		/// </summary>
		private static int[][][] rifleEnemyTable_;

		#endregion

		#region Virtual

		/// <summary>
		/// 効果のパワー
		/// </summary>
		public abstract float GetPower();

		/// <summary>
		/// 効果のパワー２
		/// </summary>
		public abstract float GetPower2();

		/// <summary>
		/// 属性
		/// </summary>
		public abstract UnitParam.ATTRIBUTE GetAttribute();

		/// <summary>
		/// ダメージ計算に魔力を使用するかどうか
		/// </summary>
		public abstract bool GetIsMagic();

		/// <summary>
		/// 破棄
		/// </summary>
		public virtual void Destroy()
		{
			// Drops this instance's references only; the shared static tables stay intact.
			rifleRange_ = null;
			abilityRange_ = null;
			effectPrefab_ = null;
			soundPrefab_ = null;
			addEffect_ = null;
		}

		#endregion

		#region Function

		/// <summary>
		/// 効果の種類を取得
		/// </summary>
		public AbilityParam.ABILITY_TYPE GetEffectType()
		{
			return effectType_;
		}

		/// <summary>
		/// 対象のユニットがこのアビリティの効果対象かどうか
		/// 効果の種類から決める (src内に規則が無いため、種類名からの素直な規則)
		///  攻撃・妨害系 : 相手側のユニット
		///  回復・支援系 : 味方側のユニット
		///  〜_USER : 使用者自身、 SUPPORT_PARTY_NOT_USER : 使用者以外の味方
		///  マップ操作・設置系 : ユニットは対象にしない
		/// </summary>
		/// <param name="_user">使用者</param>
		/// <param name="_target">対象 (マスにユニットがいなければnull)</param>
		public bool CheckTarget(CmpBattleUnitBase _user, CmpBattleUnitBase _target)
		{
			// An empty cell passes a null target, and a null target never counts.
			if (_user == null || _target == null)
			{
				return false;
			}

			// 死亡したユニットは対象外
			if (_target.CheckIsDeath())
			{
				return false;
			}

			// 敵ユニットかどうかで陣営を比べる
			bool isSameSide = (_user is CmpBattleEnemyUnit) == (_target is CmpBattleEnemyUnit);

			switch (effectType_)
			{
			case AbilityParam.ABILITY_TYPE.ATTACK:
			case AbilityParam.ABILITY_TYPE.OBSTRUCT:
			case AbilityParam.ABILITY_TYPE.ATTACK_DRAIN:
			case AbilityParam.ABILITY_TYPE.HP_ATTACK:
			case AbilityParam.ABILITY_TYPE.DEFENSE_IGNORED_ATTACK:
			case AbilityParam.ABILITY_TYPE.GAMBLEDICE:
			case AbilityParam.ABILITY_TYPE.CRITICAL_HIT:
			case AbilityParam.ABILITY_TYPE.CRITICAL_ADD:
			case AbilityParam.ABILITY_TYPE.CRITICAL_EQUIP_IGNORED:
			case AbilityParam.ABILITY_TYPE.ATTACK_EQUIP_IGNORED:
			case AbilityParam.ABILITY_TYPE.CRITICAL_DEFFENSE_IGNORED:
			case AbilityParam.ABILITY_TYPE.ATTACK_ADD_DAMAGE:
				return !isSameSide;

			case AbilityParam.ABILITY_TYPE.HEAL_HP:
			case AbilityParam.ABILITY_TYPE.HEAL_HP_PERCENTAGE:
			case AbilityParam.ABILITY_TYPE.HEAL_MP:
			case AbilityParam.ABILITY_TYPE.SUPPORT:
				return isSameSide;

			case AbilityParam.ABILITY_TYPE.HEAL_HP_USER:
			case AbilityParam.ABILITY_TYPE.SUPPORT_USER:
				// Reference comparison: only the user's own unit qualifies.
				return _target == _user;

			case AbilityParam.ABILITY_TYPE.SUPPORT_PARTY_NOT_USER:
				return isSameSide && _target != _user;
			}

			// MAP_ZOOMOUT / AREA_SCROLL / INSTALLATION
			return false;
		}

		/// <summary>
		/// 味方ユニットの射程を取得
		/// </summary>
		/// <param name="_type">AbilityParam.ABILITY_RIFLE_RANGE の値</param>
		protected int[][] GetRifleFriendRange(int _type)
		{
			if (rifleFriendTable_ == null)
			{
				// Built on first use and shared by every instance.
				rifleFriendTable_ = CreateRifleFriendTable();
			}
			// Returned as a copy, so callers can rotate or edit the result without touching the
			// shared table.
			return CopyRange(GetTableRange(rifleFriendTable_, _type));
		}

		/// <summary>
		/// 敵ユニットの射程を取得
		/// </summary>
		/// <param name="_type">AbilityParam.ABILITY_RIFLE_RANGE_ENEMY の値</param>
		protected int[][] GetRifleEnemyRange(int _type)
		{
			if (rifleEnemyTable_ == null)
			{
				// Built from LargeUnitStayArea on the first call; later changes to that area are
				// not picked up.
				rifleEnemyTable_ = CreateRifleEnemyTable();
			}
			return CopyRange(GetTableRange(rifleEnemyTable_, _type));
		}

		/// <summary>
		/// 効果範囲を取得 (RangeTable.Ability)
		/// </summary>
		/// <param name="_range">AbilityParam.ABILITY_RANGE の値</param>
		protected int[][] GetAbilityRange(int _range)
		{
			return CopyRange(GetTableRange(RangeTable.Ability, _range));
		}

		#endregion

		#region Local

		/// <summary>
		/// テーブルから範囲を取得。範囲外の指定は対象マスのみとする
		/// </summary>
		private static int[][] GetTableRange(int[][][] _table, int _index)
		{
			// A null table, an out-of-range index or a null entry falls back to the target cell
			// [0,0] alone, so a bad index never throws.
			if (_table != null && 0 <= _index && _index < _table.Length && _table[_index] != null)
			{
				return _table[_index];
			}
			return new int[][] { new int[] { 0, 0 } };
		}

		/// <summary>
		/// 範囲の複製 (向きの回転などで元のテーブルを書き換えないように)
		/// </summary>
		private static int[][] CopyRange(int[][] _range)
		{
			int[][] copy = new int[_range.Length][];
			for (int i = 0; i < _range.Length; ++i)
			{
				// Null entries stay null. Each entry needs at least two values, and only [x,y] is
				// copied.
				if (_range[i] != null)
				{
					copy[i] = new int[] { _range[i][0], _range[i][1] };
				}
			}
			return copy;
		}

		/// <summary>
		/// 味方ユニットの射程テーブル作成 (AbilityParam.ABILITY_RIFLE_RANGE 順)
		/// </summary>
		private static int[][][] CreateRifleFriendTable()
		{
			// Entry order must follow the ABILITY_RIFLE_RANGE values, because the enum value is
			// the index.
			return new int[][][]
			{
				CreateCross(1),		// CROSS
				CreateArea(2),		// AREA2
				new int[][] { new int[] { -1, -1 }, new int[] { -1, 0 }, new int[] { -1, 1 } },					// FRONT3
				new int[][] { new int[] { -1, 0 }, new int[] { 1, 0 } },											// HORIZONTAL
				new int[][] { new int[] { -1, -1 }, new int[] { -1, 1 }, new int[] { 1, -1 }, new int[] { 1, 1 } },	// CROSSING
				new int[][] { new int[] { 0, 0 } },																	// MYSELF
				CreateArea(3),		// AREA3
				CreateCross(2),		// CROSS2
				CreateCross(3),		// CROSS3
			};
		}

		/// <summary>
		/// 敵ユニットの射程テーブル作成 (AbilityParam.ABILITY_RIFLE_RANGE_ENEMY 順)
		/// </summary>
		private static int[][][] CreateRifleEnemyTable()
		{
			int[][] single = new int[][] { new int[] { 0, 0 } };
			int[][] large = CmpBattleUnitBase.LargeUnitStayArea;
			// Without a large-unit footprint, the LARGE variants reduce to single-cell ranges.
			if (large == null)
			{
				large = single;
			}

			// Entry order must follow the ABILITY_RIFLE_RANGE_ENEMY values.
			return new int[][][]
			{
				CreateCross(1),					// CROSS
				CreateArea(2),					// AREA2
				CreateArea(3),					// AREA3
				CreateAround(large, 1),			// LARGE
				CreateAround(large, 2),			// LARGE2
				CreateCross(2),					// CROSS2
				CreateCross(3),					// CROSS3
				new int[][] { new int[] { 0, 0 } },	// MYSELF
				CreateRect(single, 2, 1),		// AREA_HORIZONTAL
				CreateRect(large, 2, 1),		// LARGE_AREA_HORIZONTAL
			};
		}

		/// <summary>
		/// 上下左右に_reachマスの直線
		/// </summary>
		private static int[][] CreateCross(int _reach)
		{
			List<int[]> list = new List<int[]>();
			// Example: CreateCross(2) gives 8 cells, at distances 1 and 2 in each of the four
			// directions. The origin is excluded.
			for (int i = 1; i <= _reach; ++i)
			{
				list.Add(new int[] { -i, 0 });
				list.Add(new int[] { i, 0 });
				list.Add(new int[] { 0, -i });
				list.Add(new int[] { 0, i });
			}
			return list.ToArray();
		}

		/// <summary>
		/// _reach歩以内の全マス (自分のマスを除く)
		/// </summary>
		private static int[][] CreateArea(int _reach)
		{
			return CreateAround(new int[][] { new int[] { 0, 0 } }, _reach);
		}

		/// <summary>
		/// _bodyのマスから_reach歩以内のマス (_bodyのマスを除く)
		/// </summary>
		private static int[][] CreateAround(int[][] _body, int _reach)
		{
			List<int[]> list = new List<int[]>();
			int minX, maxX, minY, maxY;
			GetBounds(_body, out minX, out maxX, out minY, out maxY);

			// Scans the bounding box grown by _reach; no cell outside it can be within reach.
			for (int y = minY - _reach; y <= maxY + _reach; ++y)
			{
				for (int x = minX - _reach; x <= maxX + _reach; ++x)
				{
					// Manhattan distance to the nearest body cell. A distance of 0 means a body
					// cell, which is excluded.
					int distance = int.MaxValue;
					foreach (int[] b in _body)
					{
						int d = System.Math.Abs(x - b[0]) + System.Math.Abs(y - b[1]);
						if (d < distance)
						{
							distance = d;
						}
					}
					// Example: CreateArea(2) gives 12 cells (4 at distance 1 and 8 at distance 2);
					// CreateArea(3) gives 24.
					if (0 < distance && distance <= _reach)
					{
						list.Add(new int[] { x, y });
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// _bodyのマスを横に_widthマス・縦に_heightマス広げた長方形 (_bodyのマスを除く)
		/// </summary>
		private static int[][] CreateRect(int[][] _body, int _width, int _height)
		{
			List<int[]> list = new List<int[]>();
			int minX, maxX, minY, maxY;
			GetBounds(_body, out minX, out maxX, out minY, out maxY);

			// Example: CreateRect(single, 2, 1) covers 5x3 = 15 cells; dropping the origin leaves
			// 14.
			for (int y = minY - _height; y <= maxY + _height; ++y)
			{
				for (int x = minX - _width; x <= maxX + _width; ++x)
				{
					bool isBody = false;
					foreach (int[] b in _body)
					{
						if (b[0] == x && b[1] == y)
						{
							isBody = true;
							break;
						}
					}
					if (!isBody)
					{
						list.Add(new int[] { x, y });
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// マス群の外接矩形
		/// </summary>
		private static void GetBounds(int[][] _body, out int _minX, out int _maxX, out int _minY, out int _maxY)
		{
			// Bounds start at 0, so the box always includes the origin even when _body does not.
			_minX = 0; _maxX = 0; _minY = 0; _maxY = 0;
			foreach (int[] b in _body)
			{
				_minX = System.Math.Min(_minX, b[0]);
				_maxX = System.Math.Max(_maxX, b[0]);
				_minY = System.Math.Min(_minY, b[1]);
				_maxY = System.Math.Max(_maxY, b[1]);
			}
		}

		#endregion
	}
}
