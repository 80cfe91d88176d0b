/*
 * Holds one unit's sprites and animation controller from the bundle "unit/" plus the image name.
 * Load loads the bundle in a coroutine and passes a new instance to the callback. While the bundle
 * is loaded, the caller reads each part it needs, either through a synchronous Read method or
 * through a ReadAsync coroutine, and then calls CloseBundle. After that, the Get methods return
 * the cached references. Every read logs and stores null when the asset is missing, and each
 * getter logs when asked for a part that was never read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitAsset
{
	private UnitAsset( string _imgName )
	{
		imgName_ = _imgName;
		bundleName_ = GetBundleName(_imgName);
	}

	public static string GetBundleName(string _imgName){
		return "unit/" + _imgName;
	}

	public delegate void Callback( UnitAsset _data );

	public static void Load( string _imgName, Callback _callback )
	{
		Singleton< AssetManager >.instance.StartCoroutine( _Load(_imgName, _callback) );
	}
	
	private static IEnumerator _Load( string _imgName, Callback _callback )
	{
		string bundleName = GetBundleName(_imgName);
		
		yield return Singleton< AssetManager >.instance.StartCoroutine( Singleton< AssetManager >.instance.LoadCoroutine( bundleName, null ) );
		
		_callback( new UnitAsset( _imgName ) );
	}

	public string BundleName
	{
		get
		{
			return bundleName_;
		}
	}

	public string ImgName
	{
		get
		{
			return imgName_;
		}
	}


	/// <summary>
	/// Unloads the bundle and drops every cached reference, so each getter returns null and logs
	/// afterwards. Reading again needs a fresh Load, because the bundle is gone.
	/// </summary>
	public void Clear()
	{
		CloseBundle();
		
		anime_	= null;
		
		big_	= null;
		front_	= null;
		front2_	= null;
		icon_	= null;
		left_	= null;
		war_	= null;
	}

	/// <summary>
	/// True only while the bundle is loaded, so it turns false after CloseBundle even though the
	/// parts already read stay cached.
	/// </summary>
	public bool isSuccess()
	{
		return Singleton< AssetManager >.instance.IsBundleLoaded( bundleName_ );
	}

	/// <summary>
	/// Reads the asset named "anime" from the open bundle and returns false, with a log line, if it
	/// is absent.
	/// </summary>
	public bool ReadHuntingAnimation()
	{
		string assetName = "anime";
		anime_ = Singleton< AssetManager >.instance.GetAssetFromBundle< RuntimeAnimatorController >( bundleName_, assetName );
		if( anime_ == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		return ( anime_ != null );
	}
	
	public bool ReadBigSprite()
	{
		string assetName = "big";
		big_ = Singleton< AssetManager >.instance.GetAssetFromBundle< Sprite >( bundleName_, assetName );
		if( big_ == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		return ( big_ != null );
	}
	
	/// <summary>
	/// Waits one frame, then loads "big" asynchronously, polling each frame until the request
	/// completes. If no request is returned, big_ becomes null. In every case the action, when
	/// given, receives the stored value, including null.
	/// </summary>
	public IEnumerator ReadBigSpriteAsync(Action<Sprite> _action)
	{
		yield return null;

		Sprite res = null;
		string assetName = "big";
		AssetBundleRequest request = Singleton< AssetManager >.instance.GetAssetFromBundleAsync< Sprite >( bundleName_, assetName );
		if(request != null){
			while(!request.isDone){
				yield return null;
			}
			res = request.asset as Sprite;
		}

		big_ = res;
		if( big_ == null )
		{

			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		if(_action != null){
			_action(big_);
		}
	}
	
	public bool ReadFrontSprite()
	{
		string assetName = "front";
		front_ = Singleton< AssetManager >.instance.GetAssetFromBundle< Sprite >( bundleName_, assetName );
		if( front_ == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		return ( front_ != null );
	}
	
	/// <summary>
	/// Same sequence as ReadBigSpriteAsync, for the asset "front".
	/// </summary>
	public IEnumerator ReadFrontSpriteAsync(Action<Sprite> _action)
	{
		yield return null;
		
		Sprite res = null;
		string assetName = "front";
		AssetBundleRequest request = Singleton< AssetManager >.instance.GetAssetFromBundleAsync< Sprite >( bundleName_, assetName );
		if(request != null){
			while(!request.isDone){
				yield return null;
			}
			res = request.asset as Sprite;
		}
		
		front_ = res;
		if( front_ == null )
		{
			
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		if(_action != null){
			_action(front_);
		}
	}

	public bool ReadFront2Sprite()
	{
		string assetName = "front2";
		front2_ = Singleton< AssetManager >.instance.GetAssetFromBundle< Sprite >( bundleName_, assetName );
		if( front2_ == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		return ( front2_ != null );
	}

	/// <summary>
	/// Same sequence as ReadBigSpriteAsync, for the asset "front2".
	/// </summary>
	public IEnumerator ReadFront2SpriteAsync(Action<Sprite> _action)
	{
		yield return null;
		
		Sprite res = null;
		string assetName = "front2";
		AssetBundleRequest request = Singleton< AssetManager >.instance.GetAssetFromBundleAsync< Sprite >( bundleName_, assetName );
		if(request != null){
			while(!request.isDone){
				yield return null;
			}
			res = request.asset as Sprite;
		}
		
		front2_ = res;
		if( front2_ == null )
		{
			
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		if(_action != null){
			_action(front2_);
		}
	}

	public bool ReadIconSprite()
	{
		string assetName = "icon";
		icon_ = Singleton< AssetManager >.instance.GetAssetFromBundle< Sprite >( bundleName_, assetName );
		if( icon_ == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		return ( icon_ != null );
	}
	
	/// <summary>
	/// Same sequence as ReadBigSpriteAsync, for the asset "icon".
	/// </summary>
	public IEnumerator ReadIconSpriteAsync(Action<Sprite> _action)
	{
		yield return null;
		
		Sprite res = null;
		string assetName = "icon";
		AssetBundleRequest request = Singleton< AssetManager >.instance.GetAssetFromBundleAsync< Sprite >( bundleName_, assetName );
		if(request != null){
			while(!request.isDone){
				yield return null;
			}
			res = request.asset as Sprite;
		}
		
		icon_ = res;
		if( icon_ == null )
		{
			
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		if(_action != null){
			_action(icon_);
		}
	}

	/// <summary>
	/// "left" and "war" have only synchronous readers.
	/// </summary>
	public bool ReadLeftSprite()
	{
		string assetName = "left";
		left_ = Singleton< AssetManager >.instance.GetAssetFromBundle< Sprite >( bundleName_, assetName );
		if( left_ == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		return ( left_ != null );
	}
	
	public bool ReadWarSprite()
	{
		string assetName = "war";
		war_ = Singleton< AssetManager >.instance.GetAssetFromBundle< Sprite >( bundleName_, assetName );
		if( war_ == null )
		{
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + assetName );
		}

		return ( war_ != null );
	}
	
	/// <summary>
	/// Releases only the bundle, and the references already read are kept. Does nothing when
	/// Singleton&lt;AssetManager&gt;.instance is null.
	/// </summary>
	public void CloseBundle()
	{
		if( Singleton< AssetManager >.instance != null )
		{
			Singleton< AssetManager >.instance.UnloadAssetBundle(bundleName_);
		}
	}
	
	/// <summary>
	/// The log names the expected order: read while the bundle is open, then close. A null here
	/// means the read was skipped or the asset was missing.
	/// </summary>
	public RuntimeAnimatorController GetHuntingAnimation()
	{
		if( anime_ == null )
		{
			TraceLogUtility.Log( "[!] Please Read & Close." );
		}

		return anime_;
	}

	public Sprite GetBigSprite()
	{
		if( big_ == null )
		{
			TraceLogUtility.Log( "[!] Please Read & Close." );
		}
		
		return big_;
	}
	public Sprite GetFrontSprite()
	{
		if( front_ == null )
		{
			TraceLogUtility.Log( "[!] Please Read & Close." );
		}

		return front_;
	}
	public Sprite GetFront2Sprite()
	{
		if( front2_ == null )
		{
			TraceLogUtility.Log( "[!] Please Read & Close." );
		}
		
		return front2_;
	}
	public Sprite GetIconSprite()
	{
		if( icon_ == null )
		{
			TraceLogUtility.Log( "[!] Please Read & Close." );
		}
		
		return icon_;
	}
	public Sprite GetLeftSprite()
	{
		if( left_ == null )
		{
			TraceLogUtility.Log( "[!] Please Read & Close." );
		}
		
		return left_;
	}
	public Sprite GetWarSprite()
	{
		if( war_ == null )
		{
			TraceLogUtility.Log( "[!] Please Read & Close." );
		}
		
		return war_;
	}

	/// <summary>
	/// Lets a caller supply a big sprite obtained elsewhere; GetBigSprite then returns it without
	/// any read.
	/// </summary>
	public void SetBigSprite(Sprite _sprite){
		big_ = _sprite;
	}

	private string bundleName_;
	private string imgName_;
	
	/// <summary>
	/// Cached parts. Each is filled only by its own Read method or coroutine, and Clear resets them
	/// all.
	/// </summary>
	private RuntimeAnimatorController anime_;
	
	private Sprite big_;
	private Sprite front_;
	private Sprite front2_;
	private Sprite icon_;
	private Sprite left_;
	private Sprite war_;
}
