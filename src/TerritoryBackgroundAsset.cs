/*
 * Loads a single world map background sprite from the bundle "worldmap/<imgName>". _Load waits for
 * the download and then builds an instance. The private constructor reads the sprite named imgName
 * and unloads the bundle at once. isSuccess and GetSprite only report whether that one read found
 * the sprite.
 */
using UnityEngine;
using System.Collections;

//*****************************************************************************
//*****************************************************************************
// ワールドマップ_背景データ管理
public class TerritoryBackgroundAsset {

	// アセットコールバック
	public delegate void Callback( TerritoryBackgroundAsset _data );

	string imgName_;

	UnityEngine.Sprite map_;

	// コンストラクタ
	private TerritoryBackgroundAsset( string _imgName ) {
		imgName_ = _imgName;
		string bundleName = GetBundleName( imgName_ );
		// Runs only from _Load after the download completes, so the bundle is loaded when this
		// synchronous read happens.
		map_ = Singleton<AssetManager>.instance.GetAssetFromBundle<UnityEngine.Sprite>( bundleName ,imgName_ );
		if( map_ == null )
		{
			TraceLogUtility.Log("[!] null asset: " + bundleName + "/" + imgName_ );
		}
		// Unloaded even on failure, so the instance cannot retry; callers need a new Load.
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName );
	}

	// アセットのバンドル名取得
	private static string GetBundleName( string _imgName ) {
		return( "worldmap/" + _imgName );
	}

	// アセット読み込み
	public static void Load( string _imgName ,Callback _callback ) {
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _imgName ,_callback ) );
	}

	// アセット読み込み
	private static IEnumerator _Load( string _imgName ,Callback _callback ) {
		// アセット名の取得
		string bundleName = GetBundleName( _imgName );
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( bundleName ) );

		_callback( new TerritoryBackgroundAsset( _imgName ) );
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess() {
		return( map_ != null );
	}

	// テリトリー背景を返却
	public UnityEngine.Sprite GetSprite() {
		// Logs but still returns null, so callers check isSuccess first.
		if( map_ == null )
		{
			TraceLogUtility.Log("[!] null asset" );
		}
		return( map_ );
	}
}
