/*
 * Loads a tutorial sprite from the bundle "tutorial/" plus the image name, in two steps. Load
 * loads the bundle in a coroutine and hands the caller a new instance that only records the names.
 * The caller then runs ReadIcon as a coroutine, which requests the sprite asynchronously, waits
 * for it, passes it to the callback and unloads the bundle. isSuccess checks whether the bundle is
 * loaded, so it is true only until ReadIcon finishes, and GetSprite returns null until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialInfoAsset
{
	public TutorialInfoAsset( string _imgName )
	{
		imgName_ = _imgName;
		bundleName_ = GetBundleName(imgName_);
		sprite_ = null;
	}

	private static string GetBundleName(string _imgName){
		return "tutorial/" + _imgName;
	}

	public delegate void Callback( TutorialInfoAsset _data );
	
	public static void Load( string _imgName, Callback _callback )
	{
		Singleton< AssetManager >.instance.StartCoroutine( _Load(_imgName, _callback) );
	}
	
	private static IEnumerator _Load( string _imgName, Callback _callback )
	{
		string bundleName = GetBundleName(_imgName);
		
		yield return Singleton< AssetManager >.instance.StartCoroutine( Singleton< AssetManager >.instance.LoadCoroutine( bundleName, null ) );
		
		_callback( new TutorialInfoAsset( _imgName ) );
	}

	public bool isSuccess()
	{
		return Singleton< AssetManager >.instance.IsBundleLoaded( bundleName_ );
	}

	public IEnumerator ReadIcon(Action<Sprite> _callback)
	{
		yield return null;
		AssetBundleRequest req = Singleton< AssetManager >.instance.GetAssetFromBundleAsync< Sprite >( bundleName_, imgName_ );

		yield return null;

		if( req != null )
		{
			while(!req.isDone){
				yield return null;
			}
		}
		else
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + imgName_ );
		}

		sprite_ = ( req != null ) ? req.asset as Sprite : null;
		if(_callback != null){
			_callback(sprite_);
		}

		Singleton< AssetManager >.instance.UnloadAssetBundle(bundleName_);
	}

	public Sprite GetSprite()
	{
		return sprite_;
	}

	public string imgName_;
	public string bundleName_;
	private Sprite sprite_;
}
