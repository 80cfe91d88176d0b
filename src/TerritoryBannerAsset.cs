/*
 * Loads a banner sprite from a bundle named after the image itself. Load starts a coroutine on
 * AssetManager that loads the bundle and then builds the instance. The constructor reads the
 * sprite synchronously and unloads the bundle at once, so the sprite is kept only in map_.
 * isSuccess and GetSprite both report on that cached sprite, and a missing asset is logged rather
 * than thrown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TerritoryBannerAsset
{
	private TerritoryBannerAsset( string _imgName )
	{
		imgName_ = _imgName;

		var bundleName = GetBundleName(imgName_);
		map_ = Singleton< AssetManager >.instance.GetAssetFromBundle< Sprite >( bundleName, imgName_ );
		if(map_ == null)
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName + "/" + imgName_ );
		}

		Singleton< AssetManager >.instance.UnloadAssetBundle(bundleName);
	}

	private static string GetBundleName(string _imgName){
		return "" + _imgName;
	}

	public delegate void Callback( TerritoryBannerAsset _data );
	
	public static void Load( string _imgName, Callback _callback )
	{
		Singleton< AssetManager >.instance.StartCoroutine( _Load(_imgName, _callback) );
	}
	
	private static IEnumerator _Load( string _imgName, Callback _callback )
	{
		string bundleName = GetBundleName(_imgName);
		
		yield return Singleton< AssetManager >.instance.StartCoroutine( Singleton< AssetManager >.instance.LoadCoroutine( bundleName, null ) );
		
		_callback( new TerritoryBannerAsset( _imgName ) );
	}

	public bool isSuccess()
	{
		return ( map_ != null );
	}

	public Sprite GetSprite()
	{
		if( map_ == null )
		{
			TraceLogUtility.Log( "[!] null asset" );
		}

		return map_;
	}

	private string imgName_;
	private Sprite	map_;
}
