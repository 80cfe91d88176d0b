/*
 * Holds a fixed table of eleven abilities, each pairing a type, a target value, an icon and a
 * caption, and hands out random picks from it. The private constructor of the WarAbility singleton
 * fills the table once. Select draws distinct entries that are not marked used, and Clear resets
 * every used flag. GetSelect and GetData look entries up by index or by type.
 */
using UnityEngine;
using System.Collections;

public class WarAbilityData
{
	public WarAbility.TYPE type_;
	public string caption_;
	/// <summary>
	/// Stored as object: a UnitParam.ATTRIBUTE for colour changes and a UnitParam.SPECIES for the
	/// other types.
	/// </summary>
	public object target_;
	public WarAbility.Image sprite_;
	/// <summary>
	/// Select skips entries with this set; within this class only Clear writes it.
	/// </summary>
	public bool used_;

	public WarAbilityData( WarAbility.TYPE _type, object _target, WarAbility.Image _sprite, string _caption ) {
		type_ = _type;
		target_ = _target;
		sprite_ = _sprite;
		caption_ = _caption;
	}
}

public class WarAbility : Singleton<WarAbility> {
	public enum TYPE {
		CHANGE_COLOR,
		CHANGE_SPECIES,
		WILD_CORD,
	}

	public enum Image {
		abi_color_redc,
		abi_color_greenc,
		abi_color_bluec,
		abi_color_brownc,
		abi_color_violetc,
		abi_color_yelowc,
		abi_color_blackc,
		abi_species1,
		abi_species2,
		abi_species3,
		abi_wildcord,
	}

	/// <summary>
	/// Table order fixes the GetSelect indices: 0 to 6 are colour changes, 7 to 9 are species
	/// changes and 10 is the wild card.
	/// </summary>
	ArrayList table_ = new ArrayList();
	private WarAbility()
	{
		table_.Add( new WarAbilityData( TYPE.CHANGE_COLOR, UnitParam.ATTRIBUTE.RED,     Image.abi_color_redc,    "[７秒間]赤の自軍の攻撃アップ！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_COLOR, UnitParam.ATTRIBUTE.GREEN,   Image.abi_color_greenc,  "[７秒間]緑の自軍の攻撃アップ！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_COLOR, UnitParam.ATTRIBUTE.BLUE,    Image.abi_color_bluec,   "[７秒間]青の自軍の攻撃アップ！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_COLOR, UnitParam.ATTRIBUTE.ORANGE,  Image.abi_color_brownc,  "[７秒間]橙の自軍の攻撃アップ！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_COLOR, UnitParam.ATTRIBUTE.PURPLE,  Image.abi_color_violetc, "[７秒間]紫の自軍の攻撃アップ！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_COLOR, UnitParam.ATTRIBUTE.YELLOW,  Image.abi_color_yelowc,  "[７秒間]黄の自軍の攻撃アップ！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_COLOR, UnitParam.ATTRIBUTE.BLACK,   Image.abi_color_blackc,  "[７秒間]黒の自軍の攻撃アップ！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_SPECIES, UnitParam.SPECIES.DEMIHUMAN, Image.abi_species1, "戦場を亜人族へ変更する！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_SPECIES, UnitParam.SPECIES.BEAST,     Image.abi_species2, "[戦場を獣族へ変更する！" ) );
		table_.Add( new WarAbilityData( TYPE.CHANGE_SPECIES, UnitParam.SPECIES.HUMAN,     Image.abi_species3, "戦場を人間種族へ変更する！" ) );
		table_.Add( new WarAbilityData( TYPE.WILD_CORD, UnitParam.SPECIES.WILDCARD,	      Image.abi_wildcord, "一度だけ種族を自由にする！" ) );

	}
	public void Clear()
	{
		foreach( WarAbilityData t in table_ )
		{
			t.used_ = false;
		}
	}
	public WarAbilityData[] Select( int _need )
	{
		WarAbilityData[] ret = new WarAbilityData[_need];
		int i = 0;
		// Draws random indices with Random.Range over 0 to Count - 1 and keeps a draw only if it
		// is unused and not already picked. Drawing repeats until _need distinct entries are held.
		while( i < ret.Length )
		{
			WarAbilityData temp = (WarAbilityData)table_[Random.Range( 0, table_.Count )];
			if( !temp.used_ )
			{
				bool contain = true;
				// contain stays true while temp differs from every earlier pick; the scan stops at
				// the first match.
				for( int n = 0; contain && n < i; n++ )
				{
					contain = ( temp != ret[n] );
				}
				if( contain )
				{
					ret[i] = temp;
					i++;
				}
			}
		}
		return ret;
	}
	public WarAbilityData GetSelect( int _select )
	{
		// An index at or past the table size returns null.
		if( table_.Count <= _select ) return null;
		return (WarAbilityData)table_[_select];
	}

	public WarAbilityData[] GetData( WarAbility.TYPE _type )
	{
		ArrayList temp = new ArrayList();
		// Collects matching entries in table order, e.g. CHANGE_SPECIES yields three entries.
		foreach( WarAbilityData t in table_ )
		{
			if( t.type_ == _type )
			{
				temp.Add( t );
			}
		}
		return CommonUtility.ListToArray<WarAbilityData>( temp );
	}
}
