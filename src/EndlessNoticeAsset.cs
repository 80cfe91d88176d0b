/*
 * Loads the fixed endless dungeon notice bundle and caches sprites from it by ImageList value.
 * Load starts a coroutine on the AssetManager singleton that waits for the bundle download and
 * then passes a new instance to the callback. Callers then run ReadImage for each image they need;
 * it loads the sprite asynchronously, stores it in spriteList_ for GetImage and reports it through
 * its own callback. Clear empties the cache and unloads the bundle, while CloseBundle only unloads
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//*****************************************************************************
//*****************************************************************************
// エンドレス通知イメージアセットデータ管理
public class EndlessNoticeAsset {

	// バンドル名
	private static readonly string BundleName	= "endless_dungeon/notice";

	// イメージ種別定義
	public enum ImageList {
		// ダンジョンゲート
		dungeon_gate	= 0,
		// 特別クエストエリア
		dungeon_notice,
		// 特別クエストエリア2
		dungeon_gate2,
		// 特別クエストエリア3
		dungeon_gate3,
	}

	/// <summary>
	/// Bundle name set by _Load; every later read, the isSuccess check and the unload use it.
	/// </summary>
	public string bundleName_;

	// イメージデータ
	private Dictionary<ImageList,UnityEngine.Sprite> spriteList_;

	// アセットコールバック
	public delegate void Callback( EndlessNoticeAsset _data );

//*****************************************************************************

//-----------------------------------------------------------------------------
	// コンストラクタ(アセット)
	public EndlessNoticeAsset( string _bundleName ) {
		bundleName_ = _bundleName;
		spriteList_ = new Dictionary<ImageList,UnityEngine.Sprite>();
	}

	// アセットのバンドル名取得
	private static string GetBundleName() {
		return( BundleName );
	}

	// アセット読み込み
	public static void Load( Callback _callback ) {
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _callback ) );
	}

	// アセット読み込み
	private static IEnumerator _Load( Callback _callback ) {
		// ダウンロード
		string bundlename = GetBundleName();
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( bundlename ) );

		// Runs after LoadCoroutine finishes whether or not the download worked, so callers check
		// isSuccess before reading images.
		_callback( new EndlessNoticeAsset( bundlename ) );
	}

	// アセットバンドルのアンロード
	public void CloseBundle() {
		if( Singleton<AssetManager>.instance != null ) {
			Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
		}
	}

	// データ削除
	public void Clear() {
		if( spriteList_ != null ) {
			spriteList_.Clear();
		}
		CloseBundle();
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess() {
		return( Singleton<AssetManager>.instance.IsBundleLoaded( bundleName_ ) );
	}

	// イメージリソース読み込み
	public IEnumerator ReadImage( ImageList _img ,System.Action<UnityEngine.Sprite> _callback ) {
		// 一呼吸
		yield return( 0 );
		// ダウンロード
		if( spriteList_ != null && spriteList_.ContainsKey( _img ) && spriteList_[ _img ] != null && _callback != null ) {
			// When a non-null sprite is already cached, the callback runs here and then runs again
			// at the end with a freshly loaded sprite, so one ReadImage call can invoke it twice.
			_callback( spriteList_[ _img ] );
		}
		// The asset name is the enum member's name, e.g. ImageList.dungeon_gate2 requests the
		// asset "dungeon_gate2".
		UnityEngine.AssetBundleRequest req = Singleton<AssetManager>.instance.GetAssetFromBundleAsync<UnityEngine.Sprite>( bundleName_ ,_img.ToString() );
		// 一呼吸
		yield return( 0 );
		if( req != null ) {
			while( !req.isDone ) {
				yield return( 0 );
			}
		} else {
			TraceLogUtility.Log("[!] null asset: " + bundleName_ + "/" + _img.ToString() );
		}

		// A null request or an asset that is not a Sprite gives null, and that null is still
		// stored, so GetImage returns null for it.
		UnityEngine.Sprite imageSprite = ( req != null ) ? req.asset as UnityEngine.Sprite : null;
		if( spriteList_ != null ) {
			spriteList_[ _img ] = imageSprite;
		}

		// ロード完了
		if( _callback != null ) {
			_callback( imageSprite );
		}
	}

	// イメージリソースを返却
	public UnityEngine.Sprite GetImage( ImageList _img ) {
		// Returns null both for images never read and for failed reads; it never starts a load.
		UnityEngine.Sprite spr = null;
		if( spriteList_ != null && spriteList_.ContainsKey( _img ) ) {
			spr = spriteList_[ _img ];
		}
		return( spr );
	}
}
