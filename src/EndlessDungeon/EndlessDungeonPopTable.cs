/*
 * Turns per-rank enemy placement rectangles, given as "sx,sy:ex,ey" strings, into a list of grid
 * squares encoded as single integers with no repeats. EnemyPopTable reads the string array named
 * after its rank and builds one EnemyPopArea per string. SetSquare then expands those areas
 * through SquareXyToInt, and IntToSquareXy decodes a key back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace EndlessDungeon
{
	/// <summary>
	/// 敵配置種別.
	/// </summary>
	public class EnemyPopTable
	{
		/// <summary> 敵大物ランク. </summary>
		public GroupRank rank_;
		/// <summary> 配置テーブルリスト. </summary>
		public List<EnemyPopArea> areaList_;
		/// <summary> 配置する座標リスト. </summary>
		public List<int> targetSquares_;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="_rank">_rank.</param>
		/// <param name="_json">_json.</param>
		public EnemyPopTable(GroupRank _rank,JsonData _json)
		{
			rank_ = _rank;
			areaList_ = new List<EnemyPopArea>();
			
			// The enum name is the JSON key, so GroupRank.rank_s reads the array under "rank_s".
			string key = rank_.ToString();
			if(_json != null && _json.IsKey(key))
			{
				string[] areaStrArray = _json.GetStringArray(key);
				if(areaStrArray != null)
				{
					for(int i = 0; i < areaStrArray.Length; ++i)
					{
						EnemyPopArea popArea = new EnemyPopArea(areaStrArray[i]);
						areaList_.Add(popArea);
					}
				}
			}
			targetSquares_ = new List<int>();
			SetSquare();
		}

		/// <summary>
		/// 配置する座標リストの設定
		/// </summary>
		public void SetSquare()
		{
			string debugStr = string.Empty;
			foreach(EnemyPopArea popArea in areaList_)
			{
				// Both bounds are inclusive, and rows are walked before columns. For example,
				// "1,2:2,3" adds 18, 34, 19 and 35 in that order.
				for(int popPosY = popArea.startY_ ; popPosY <= popArea.endY_; ++popPosY)
				{
					for(int popPosX = popArea.startX_ ; popPosX <= popArea.endX_; ++popPosX)
					{
						int key = SquareXyToInt(popPosX ,popPosY );
						// Squares covered by overlapping rectangles, or by a repeated SetSquare
						// call, are added only once.
						if(!targetSquares_.Contains(key))
						{
							targetSquares_.Add(key);
						}
						debugStr = debugStr + "," + key;
					}
				}
			}
		}
	
		/// <summary>
		/// 整数変換処理.
		/// </summary>
		public static int SquareXyToInt(int x, int y)
		{
			int num = 0 ;
			// x takes the bits above the low four and y the low four. (3,5) gives 48 + 5 = 53, and
			// IntToSquareXy(53) gives back (3,5). The round trip holds only for y from 0 to 15 and
			// non-negative x.
			num = x << 4;
			num += y;
			return num;
		}

		/// <summary>
		/// 座標に変換処理.
		/// </summary>
		public static void IntToSquareXy(int _num , ref int _x, ref int _y)
		{
			_y = _num & 0x000F;
			_x = _num >> 4;
		}

	}
	
	/// <summary>
	/// 敵配置範囲クラス
	/// </summary>
	public class EnemyPopArea
	{
		/// <summary>
		/// 開始X位置
		/// </summary>
		public int startX_;
		/// <summary>
		/// 開始Y位置
		/// </summary>
		public int startY_;
		/// <summary>
		/// 終了X位置
		/// </summary>
		public int endX_;
		/// <summary>
		/// 終了Y位置
		/// </summary>
		public int endY_;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public EnemyPopArea(string _str)
		{
			// An empty string, or one that does not split into exactly two parts on ':', leaves
			// all four bounds at 0.
			if(!string.IsNullOrEmpty(_str))
			{
				string[] numbers = _str.Split(':');
				if(numbers.Length == 2)
				{
					string[] start = numbers[0].Split(',');
					// A start part that is not an integer falls back to 0; an end part falls back
					// to 15 for x and 9 for y.
					if(int.TryParse(start[0] ,out startX_ ) == false)
					{
						startX_ = 0;
					}
					if(int.TryParse(start[1] ,out startY_ ) == false)
					{
						startY_ = 0;
					}		
					
					string[] end = numbers[1].Split(',');
					if(int.TryParse(end[0] ,out endX_ ) == false)
					{
						endX_ = 15;
					}
					if(int.TryParse(end[1] ,out endY_ ) == false)
					{
						endY_ = 9;
					}		
				}
			}
		}
	}
}
