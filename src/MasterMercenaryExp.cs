/*
 * Caches the mercenary level table, keyed by level, where each row holds its required experience
 * and stamina. GetData either returns the row for a given level or, when no level is passed, finds
 * the row that matches an experience total.
 */
using System.Collections.Generic;
using UnityEngine;

/*　経験値テーブル専用クラスⅡ　*/
public class MasterMercenaryExp {
/*=============================
 * enum
=============================*/
	public enum MasterParam {
		level,
		exp,
		stamina,
	}


/*=============================
 * メンバ変数
=============================*/
	private static Dictionary<int, MasterMercenaryExp> master_;  //全体
	public int level_;
	public int exp_;
	public int stamina_;


/*=============================
 * メソッド
=============================*/
	public MasterMercenaryExp(ContentValues _values)
	{
		if( _values != null )
		{
			// Each column is unboxed straight to int, so the stored values must be boxed ints or
			// the cast throws.
			level_ = (int)_values.Values[MasterParam.level.ToString()];
			exp_ = (int)_values.Values[MasterParam.exp.ToString()];
			stamina_ = (int)_values.Values[MasterParam.stamina.ToString()];
		}
	}
	
	
	/* SQLite専用ロード処理 */
	public static Dictionary<int, MasterMercenaryExp> Load()
	{
		if( master_ == null )
		{
			master_ = new Dictionary<int, MasterMercenaryExp>();
			List<ContentValues> values = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_mercenary_exp);
			for( int i = 0; i < values.Count; ++i )
			{
				MasterMercenaryExp data = new MasterMercenaryExp( values[i] );
				master_[data.level_] = data;
			}
		}

		return master_;
	}


	/* SQLite専用リロード処理 */
	public static Dictionary<int, MasterMercenaryExp> ReLoad()
	{
		if( master_ != null )
		{
			master_.Clear();
		}

		master_ = null;
		
		return Load();

	}
	
	/// <summary>
	/// With _level at -1 or below, the method narrows a window by probing the level at half the
	/// table size and then one more quarter step. It then scans that window for the highest level
	/// whose exp_ does not exceed _exp. For a 100-row table the first probe is level 50; if _exp is
	/// below that row's exp_, level 25 is probed next, otherwise level 75. Returns null when no row
	/// in the window qualifies or when there is no row for level table.Count/2.
	/// </summary>
	public static MasterMercenaryExp GetData( int _exp, int _level=-1 )
	{
		MasterMercenaryExp ret = null;
		if( _level <= -1 )
		{
			Dictionary<int, MasterMercenaryExp> table =  Load();
			if( table != null )
			{
				MasterMercenaryExp masterDebug = null;
				
				int begin = 0;
				int end = table.Count;
				
				int center = Mathf.FloorToInt(end/2);
				if( table.ContainsKey(center) )
				{
					masterDebug = table[center];
				}
				
				if( masterDebug != null )
				{
					if( _exp < masterDebug.exp_ )
					{
						end = center;
						center = Mathf.FloorToInt(end/2);
						if( table.ContainsKey(center) )
						{
							masterDebug = table[center];
						}
						if( masterDebug != null )
						{
							if( _exp < masterDebug.exp_ )
							{
								end = center;
							}
							else
							{
								begin = center;
							}
						}
					}
					else
					{
						begin = center;
						int next = center+Mathf.FloorToInt(begin/2);
						if( table.ContainsKey(next) )
						{
							masterDebug = table[next];
						}
						if( masterDebug != null )
						{
							if( _exp < masterDebug.exp_ )
							{
								end = next;
							}
							else
							{
								begin = next;
							}
						}
					}
					
					
					for( int i = begin; i <= end; ++i )
					{
						if( table.ContainsKey(i) == false )
						{
							continue;
						}
						if( table[i] == null )
						{
							continue;
						}
						
						if( table[i].exp_ <= _exp )
						{
							ret = table[i];
						}
					}
				}
			}
		}
		else
		{
			Dictionary<int, MasterMercenaryExp> table =  Load();
			if( table != null )
			{
				// A level with no row returns null.
				if( table.ContainsKey(_level) )
				{
					ret = table[_level];
				}
			}
		}

		return ret;
	}
}
