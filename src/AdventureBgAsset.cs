/*
 * Loads an adventure background sprite by name. Load runs a coroutine on the AssetManager that
 * registers the bundle "adventure/bg/<name>" and then passes a new instance to the callback. The
 * caller then runs ReadBG as a coroutine: it waits one frame, takes the sprite named "bg" out of
 * that bundle, unloads the bundle and hands the sprite, or null, to its callback.
 */
using UnityEngine;
using System;
using System.Collections;

//*****************************************************************************
//*****************************************************************************
// アドベンチャーの背景アセットデータ管理
public class AdventureBgAsset {

	// 背景のアセット名
	public static readonly string BgAssetName = "bg";

	// コールバック
	public delegate void Callback( AdventureBgAsset _data );

	private string bundleName_;		// バンドル名

	// コンストラクタ
	private AdventureBgAsset( string _name ) {
		bundleName_ = GetBundleName( _name );
	}

	// アセットバンドル名称の取得
	public static string GetBundleName( string _name ) {
		return "adventure/bg/" + _name;
	}

	// 読み込み
	public static void Load( string _name, Callback _callback ) {
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _name, _callback ) );
	}

	// 読み込み
	private static IEnumerator _Load( string _name, Callback _callback ) {
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( GetBundleName( _name ) ) );

		_callback( new AdventureBgAsset( _name ) );
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess() {
		return Singleton<AssetManager>.instance.IsBundleLoaded( bundleName_ );
	}

	// アセットバンドルのアンロード
	public void CloseBundle() {
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
	}

	// 背景の読み込み
	public IEnumerator ReadBG( Action<Sprite> _callback ) {
		// 一呼吸
		yield return( 0 );

		Sprite sprite = Singleton<AssetManager>.instance.GetAssetFromBundle<Sprite>( bundleName_, BgAssetName );
		if( sprite == null ) {
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + BgAssetName );
		}

		// From here on isSuccess returns false for this instance, because the bundle name is no
		// longer registered; the sprite already taken out is unaffected.
		CloseBundle();

		if( _callback != null ) {
			_callback( sprite );
		}
	}
}
