/*
 * Downloads an effect asset bundle chosen by category and name, using the AssetManager to run the
 * coroutine. It then creates a new GameObject with an EffectAsset that holds the effect prefab
 * from the bundle and caches sprites by image and sprite name. The callback receives the asset
 * even when the prefab was not found, so callers must check isSuccess. Setting changes the loaded
 * prefab in place: it adds an empty Animator and SpriteRenderer where they are missing and
 * activates it, so copies show at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//*****************************************************************************
//*****************************************************************************
// エフェクトアセットデータ管理
// 読み込むとこのコンポーネントを持つオブジェクトができる (使い終わったら gameObject を破棄してよい)
public class EffectAsset : MonoBehaviour {

	// コールバック
	public delegate void Callback( EffectAsset _data );

	// エフェクトのプレハブ
	private GameObject effect_;

	// 読み込んだ画像
	private Dictionary<string, Sprite> image_;

	/// <summary>
	/// Set only by Setting, together with name_.
	/// </summary>
	public string bundleName_ {
		get;
		private set;
	}
	public string name_ {
		get;
		private set;
	}

//*****************************************************************************

	// アセットのバンドル名取得
	public static string GetBundleName( string _category ,string _name ) {
		// Null and empty categories both drop the middle part: ("", "fire") gives "effect/fire",
		// while ("boss", "fire") gives "effect/boss/fire".
		if( string.IsNullOrEmpty( _category ) ) {
			return( "effect/" + _name );
		}
		return( "effect/" + _category + "/" + _name );
	}

	// 読み込み
	public static void Load( string _name ,Callback _callback ) {
		Load( null ,_name ,_callback );
	}

	// 読み込み (カテゴリ指定)
	public static void Load( string _category ,string _name ,Callback _callback ) {
		// Returns at once; the callback runs later, after the download coroutine finishes.
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _category ,_name ,_callback ) );
	}

	// 読み込み
	private static IEnumerator _Load( string _category ,string _name ,Callback _callback ) {
		string bundleName = GetBundleName( _category ,_name );
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( bundleName ) );

		// Each load makes a new object, so loading the same name twice gives two separate assets.
		GameObject obj = new GameObject( "EffectAsset " + _name );
		EffectAsset asset = obj.AddComponent<EffectAsset>();
		asset.Setting( bundleName ,_name );

		// With a null callback the object is still created, and nothing here keeps a reference to
		// it.
		if( _callback != null ) {
			_callback( asset );
		}
	}

	// バンドルからエフェクトを取り出す
	private void Setting( string _bundleName ,string _name ) {
		bundleName_ = _bundleName;
		name_ = _name;
		image_ = new Dictionary<string, Sprite>();

		effect_ = Singleton<AssetManager>.instance.GetAssetFromBundle<GameObject>( bundleName_ ,name_ );
		// The sprite cache is created before this check, so ReadImage still works and caches even
		// when the prefab is missing.
		if( effect_ == null ) {
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + name_ );
			return;
		}

		// 絵は入っていないので、エフェクトのプレハブが持つ部品(アニメーター・スプライト)を空のまま付けておく
		if( effect_.GetComponent<Animator>() == null ) {
			effect_.AddComponent<Animator>();
		}
		if( effect_.GetComponent<SpriteRenderer>() == null ) {
			effect_.AddComponent<SpriteRenderer>();
		}
		// プレハブはアクティブなもの (複製したエフェクトがそのまま表示されるように)
		if( !effect_.activeSelf ) {
			effect_.SetActive( true );
		}
	}

	void OnDestroy() {
		effect_ = null;
		if( image_ != null ) {
			image_.Clear();
			image_ = null;
		}
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess() {
		// False until Setting has run and also false when the prefab was not found in the bundle.
		return( effect_ != null );
	}

	// エフェクトのプレハブを取得
	public GameObject GetEffect() {
		return( effect_ );
	}

	// 画像の取得 (複数切り抜きされた画像 _imgName の中の _spriteName)
	public Sprite ReadImage( string _imgName ,string _spriteName ) {
		// The key joins both names: image "sheet" with sprite "s1" gives "sheet/s1".
		string key = _imgName + "/" + _spriteName;
		if( image_ != null && image_.ContainsKey( key ) ) {
			return( image_[ key ] );
		}

		Sprite sprite = null;
		// Looks first among the sliced sprites of the image; if that name is not among them, it
		// falls back to a standalone sprite asset named _spriteName in the same bundle.
		Dictionary<string, Sprite> sprites = Singleton<AssetManager>.instance.GetMultipleSpriteFromBundle( bundleName_ ,_imgName );
		if( sprites != null && sprites.ContainsKey( _spriteName ) ) {
			sprite = sprites[ _spriteName ];
		} else {
			sprite = Singleton<AssetManager>.instance.GetAssetFromBundle<Sprite>( bundleName_ ,_spriteName );
		}

		// Misses are not cached, so a missing sprite is looked up in the bundle again on every
		// call.
		if( sprite == null ) {
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + _imgName + "/" + _spriteName );
		} else if( image_ != null ) {
			image_[ key ] = sprite;
		}
		return( sprite );
	}
}
