/*
 * Provides the shared unit decoration sprites, the hunt_koma frames and the hunticon icons, from
 * the parts_unit sprite bundle. _Load waits on SpriteAsset.Load through a flag set in its callback
 * and wraps the result. When _read is true, it reads both sprite groups, invokes the callback and
 * then closes the bundle itself. With _read false, the caller must run ReadIcon and ReadKoma and
 * then close the bundle. The getters map rarity, unit size or icon type to an index into KomaTable
 * or IconTable and look that name up in the dictionary that was read. They return null when
 * nothing was read or the name is missing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitOptionAsset
{
	public delegate void Callback( UnitOptionAsset _data );
	
	public static readonly string KomaImageName = "hunt_koma";
	public static readonly string IconImageName = "hunticon";

	/// <summary>
	/// Thirteen names, hunt_koma_0 to hunt_koma_12, indexed by the koma getters.
	/// </summary>
	private static readonly string[] KomaTable =
	{
		KomaImageName + "_" + "0",
			KomaImageName + "_" + "1",
			KomaImageName + "_" + "2",
			KomaImageName + "_" + "3",
			KomaImageName + "_" + "4",
			
			KomaImageName + "_" + "5",
			KomaImageName + "_" + "6",
			KomaImageName + "_" + "7",
			KomaImageName + "_" + "8",
			KomaImageName + "_" + "9",
			
			KomaImageName + "_" + "10",
			KomaImageName + "_" + "11",
			KomaImageName + "_" + "12",
	};
	
	/// <summary>
	/// Eight names, hunticon_0 to hunticon_7; indexes 6 and 7 serve GetIconFriend and
	/// GetIconPlayer.
	/// </summary>
	private static readonly string[] IconTable =
	{
		IconImageName + "_" + "0",
			IconImageName + "_" + "1",
			IconImageName + "_" + "2",
			IconImageName + "_" + "3",
			IconImageName + "_" + "4",
			
			IconImageName + "_" + "5",
			IconImageName + "_" + "6",
			IconImageName + "_" + "7",
	};

	private static string GetBundleName()
	{
		return SpriteAsset.BUNDLE.parts_unit.ToString();
	}
	
	private UnitOptionAsset( string _bundleName, SpriteAsset _asset)
	{
		bundleName_ = _bundleName;
		spriteAsset_ = _asset;
	}

	public static void Load( Callback _callback, bool _read = true )
	{
		Singleton< AssetManager >.instance.StartCoroutine( _Load(_callback, _read) );
	}
	
	private static IEnumerator _Load( Callback _callback, bool _read )
	{
		bool res = false;
		SpriteAsset asset = null;
		SpriteAsset.Load(SpriteAsset.BUNDLE.parts_unit, (SpriteAsset _data) => { asset = _data; res = true; });
		while(!res){
			yield return null;
		}

		UnitOptionAsset optionAsset = new UnitOptionAsset(GetBundleName(), asset);

		if(_read){
			yield return Singleton< AssetManager >.instance.StartCoroutine(optionAsset.ReadIcon());
			yield return Singleton< AssetManager >.instance.StartCoroutine(optionAsset.ReadKoma());
		}

		_callback( optionAsset );

		// The bundle is closed only after the callback, so the callback runs while it is still
		// loaded and isSuccess still reports true.
		if(_read){
			optionAsset.CloseBundle();
		}
	}

	public bool isSuccess()
	{
		return Singleton< AssetManager >.instance.IsBundleLoaded( bundleName_ );
	}

	public void CloseBundle()
	{
		Singleton< AssetManager >.instance.UnloadAssetBundle(bundleName_);
		spriteAsset_ = null;
	}

	/// <summary>
	/// Does not unload the bundle. It empties the dictionaries in place, so any dictionary a caller
	/// got from GetIconSprite or GetKomaSprite is emptied too.
	/// </summary>
	public void Clear()
	{
		spriteAsset_ = null;

		if(komaSpriteList_ != null){
			komaSpriteList_.Clear();
			komaSpriteList_ = null;
		}
		
		if(iconSpriteList_ != null){
			iconSpriteList_.Clear();
			iconSpriteList_ = null;
		}
	}

	/// <summary>
	/// Needs spriteAsset_, so it must run before CloseBundle or Clear. The read is started, one
	/// frame passes, and then the named sprites are fetched.
	/// </summary>
	public IEnumerator ReadIcon()
	{
		spriteAsset_.ReadMultipleSprite(IconImageName);

		yield return null;
		
		iconSpriteList_ = spriteAsset_.GetMultipleSprite(IconImageName);
	}

	public IEnumerator ReadKoma()
	{
		spriteAsset_.ReadMultipleSprite(KomaImageName);
		
		yield return null;
		
		komaSpriteList_ = spriteAsset_.GetMultipleSprite(KomaImageName);
	}

	public Dictionary< string, Sprite > GetIconSprite()
	{
		if( iconSpriteList_ == null )
		{
			TraceLogUtility.Log( "[!] null asset : iconSpriteList_" );
		}

		return iconSpriteList_;
	}
	
	public Dictionary< string, Sprite > GetKomaSprite()
	{
		if( komaSpriteList_ == null )
		{
			TraceLogUtility.Log( "[!] null asset : komaSpriteList_" );
		}
		
		return komaSpriteList_;
	}
	
	public Sprite GetHuntEnemyKoma(Battle.UnitSize _unitSize)
	{
		if(komaSpriteList_ == null){
			return null;
		}
		
		// Enemies use index 4, or 8 for Large. The party and unit rarity maps never pick these
		// slots.
		int num = 4;
		if(_unitSize == Battle.UnitSize.Large)
		{
			num = 8;
		}

		Sprite res = null;
		
		if(komaSpriteList_.ContainsKey(KomaTable[num])){
			res = komaSpriteList_[KomaTable[num]];
		}
		
		return res;
	}
	
	public Sprite GetHuntPartyKoma( UnitParam.UNIT_RARITY _rarity )
	{
		if(komaSpriteList_ == null){
			return null;
		}
		
		// A rarity that is not listed keeps index 0. SR and above use indexes 5 to 7 here but 9 to
		// 11 in GetUnitKoma; for example, SSR gives hunt_koma_6 for a hunt party and hunt_koma_10
		// for a unit.
		int num = 0;
		switch(_rarity){
		case UnitParam.UNIT_RARITY.N:		{ num = 0; } break;
		case UnitParam.UNIT_RARITY.N_PLUS:	{ num = 1; } break;
		case UnitParam.UNIT_RARITY.R:		{ num = 2; } break;
		case UnitParam.UNIT_RARITY.R_PLUS:	{ num = 3; } break;
		case UnitParam.UNIT_RARITY.SR:		{ num = 5; } break;
		case UnitParam.UNIT_RARITY.SSR:		{ num = 6; } break;
		case UnitParam.UNIT_RARITY.LE:		{ num = 7; } break;
		}

		Sprite res = null;

		if(komaSpriteList_.ContainsKey(KomaTable[num])){
			res = komaSpriteList_[KomaTable[num]];
		}

		return res;
	}
	
	public Sprite GetUnitKoma( UnitParam.UNIT_RARITY _rarity )
	{
		if(komaSpriteList_ == null){
			return null;
		}

		int num = 0;
		switch(_rarity){
		case UnitParam.UNIT_RARITY.N:		{ num = 0; } break;
		case UnitParam.UNIT_RARITY.N_PLUS:	{ num = 1; } break;
		case UnitParam.UNIT_RARITY.R:		{ num = 2; } break;
		case UnitParam.UNIT_RARITY.R_PLUS:	{ num = 3; } break;
		case UnitParam.UNIT_RARITY.SR:		{ num = 9; } break;
		case UnitParam.UNIT_RARITY.SSR:		{ num = 10; } break;
		case UnitParam.UNIT_RARITY.LE:		{ num = 11; } break;
		}

		Sprite res = null;

		if(komaSpriteList_.ContainsKey(KomaTable[num])){
			res = komaSpriteList_[KomaTable[num]];
		}

		return res;
	}

	private Sprite GetIcon(int _type)
	{
		if(iconSpriteList_ == null){
			return null;
		}

		// Out-of-range types return null rather than throwing.
		if(_type < 0 || IconTable.Length <= _type ){
			return null;
		}

		Sprite res = null;

		if(iconSpriteList_.ContainsKey(IconTable[_type])){
			res = iconSpriteList_[IconTable[_type]];
		}
		return res;
	}

	public Sprite GetIcon(UnitParam.UNIT_TYPE _unitType)
	{
		// Uses the enum's integer value directly as the IconTable index, so it is bounded by the
		// check in GetIcon(int).
		return GetIcon((int)_unitType);
	}
	
	public Sprite GetIconFriend()
	{
		return GetIcon(6);
	}
	
	public Sprite GetIconPlayer()
	{
		return GetIcon(7);
	}
	
	private string bundleName_;
	private SpriteAsset spriteAsset_;
	
	private Dictionary< string, Sprite > iconSpriteList_;
	private Dictionary< string, Sprite > komaSpriteList_;
}
