/*
 * Loads sound clips from the bundle "sound/<name>". Load waits for the download on the
 * AssetManager singleton and passes a new instance with the given type and name. ReadSound first
 * looks in ResourceLoader's shared clip store by category and clip name. Only on a miss does it
 * load from this bundle asynchronously, then registers the clip both there and in this instance's
 * dataList_. GetAudioClip reads only dataList_, so clips found in the shared store are not
 * returned by it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//*****************************************************************************
//*****************************************************************************
// サウンドアセットデータ管理
public class SoundAsset {

	// コールバック
	public delegate void Callback( SoundAsset _data );

	// データリスト
	private Dictionary<string,AudioClip> dataList_;

	// コンストラクタ
	public SoundAsset( SoundType _type ,string _name ) {
		type_ = _type;
		name_ = _name;
		bundleName_ = GetBundleName( name_ );
		dataList_ = new Dictionary<string,AudioClip>();
	}

	// アセットのバンドル名取得
	public static string GetBundleName( string _name ) {
		return( "sound/" + _name );
	}

	// サウンドデータ読み込み
	public static void Load( SoundType _type ,string _name ,Callback _callback ) {
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _type ,_name ,_callback ) );
	}

	// 読み込み
	private static IEnumerator _Load( SoundType _type ,string _name ,Callback _callback ) {
		// コールバック呼び出し用
		SoundType thisType = _type;
		// ダウンロード
		string bundleName = GetBundleName( _name );
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( bundleName ) );

		_callback( new SoundAsset( thisType ,_name ) );
	}
	//==========================================================================

	public SoundType type_ {
		get;
		private set;
	}
	public string name_ {
		get;
		private set;
	}
	public string bundleName_ {
		get;
		private set;
	}

	// データの削除
	public void Clear() {
		CloseBundle();
		if( dataList_ != null ) {
			dataList_.Clear();
			dataList_ = null;
		}
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess() {
		return( Singleton<AssetManager>.instance.IsBundleLoaded(bundleName_) );
	}
	// アセットバンドルのアンロード
	public void CloseBundle()
	{
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
	}

	// サウンドのデータ読み込み( カテゴリ指定しないバージョン )
	public IEnumerator ReadSound(string _name)
	{
		// Runs the full read with RCATEGORY.Default and no callback.
		yield return Singleton<AssetManager>.instance.StartCoroutine( ReadSound(RCATEGORY.Default ,_name ) );
	}

	// サウンドのデータ読み込み
	public IEnumerator ReadSound(RCATEGORY _category ,string _name ,System.Action<AudioClip,string> _callback = null ) {

		// 一呼吸
		yield return( 0 );

		AudioClip saveClip = Singleton<ResourceLoader>.instance.GetAudioClip( _category ,_name ) ;
		if( saveClip == null ) {
			// assetの取得
			AssetBundleRequest request = Singleton<AssetManager>.instance.GetAssetFromBundleAsync<AudioClip>( bundleName_ ,_name );

			// A null request skips the wait and falls through to the Not Found log.
			while( request != null && !request.isDone )
			{
				yield return( 0 );
			}
			if( request != null && request.asset != null )
			{
				AudioClip clip = request.asset as AudioClip;
				// リソース群に登録
				Singleton<ResourceLoader>.instance.AddAudioClip( _category ,_name ,clip );
				// データに登録
				dataList_.Add( _name ,clip );
				saveClip = clip;
				TraceLogUtility.Log( "SoundAsset#ReadSound<" + _name + "> Complete!" );
			}
			else
			{
				TraceLogUtility.Log( "SoundAsset#ReadSound<" + _name + "> Not Found!" );
			}
		}

		if( _callback != null )
		{
			// The callback gets null when the clip was neither in the shared store nor in the
			// bundle.
			_callback( saveClip ,_name );
		}
	}

	public AudioClip GetAudioClip( string _name ) {
		// Returns null after Clear, since dataList_ is then null.
		if( dataList_ != null && dataList_.ContainsKey( _name ) ) {
			return( dataList_[_name] );
		}
		return( null );
	}
}
