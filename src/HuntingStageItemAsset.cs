/*
 * Loads a stage item icon from the bundle "stage_item/<imgName>". Load waits for the download on
 * the AssetManager singleton and passes a new instance to the callback. ReadIcon then loads the
 * sprite whose asset name equals imgName asynchronously, keeps it in icon_ and passes it to its
 * callback. The bundle stays loaded until the caller calls CloseBundle.
 */
using UnityEngine;
using System.Collections;

//*****************************************************************************
//*****************************************************************************
// ダンジョン詳細_ステージアイコンデータ管理
public class HuntingStageItemAsset
{
	// アセットコールバック
	public delegate void Callback( HuntingStageItemAsset _data );

	string bundleName_;

	// コンストラクタ
	public HuntingStageItemAsset( string _imgName )
	{
		imgName_ = _imgName;
		bundleName_ = GetBundleName( imgName_ );
		icon_ = null;
	}

	// アセットのバンドル名取得
	private static string GetBundleName( string _imgName )
	{
		return( "stage_item/" + _imgName );
	}

	// アセット読み込み
	public static void Load( string _imgName ,Callback _callback )
	{
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _imgName , _callback ) );
	}

	// アセット読み込み
	private static IEnumerator _Load( string _imgName ,Callback _callback )
	{
		// アセット名の取得
		string bundleName = GetBundleName( _imgName );
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( bundleName ) );

		_callback( new HuntingStageItemAsset( _imgName ) );
	}

	public string imgName_
	{
		get;
		private set;
	}
	public UnityEngine.Sprite icon_
	{
		get;
		private set;
	}
	public System.Collections.IEnumerator ReadIcon( System.Action<UnityEngine.Sprite> _callback )
	{
		// 一呼吸
		yield return( 0 );

		// ダウンロード
		string iconName = imgName_;
		UnityEngine.AssetBundleRequest req = Singleton<AssetManager>.instance.GetAssetFromBundleAsync<UnityEngine.Sprite>( bundleName_ , iconName );
		// 一呼吸
		yield return( 0 );

		if( req != null )
		{
			while( !req.isDone )
			{
				yield return( 0 );
			}

			// A finished request whose asset is not a Sprite sets icon_ to null.
			icon_ = req.asset as UnityEngine.Sprite;
		}
		else
		{
			// With a null request, icon_ keeps its previous value, which is null unless an earlier
			// ReadIcon set it.
			TraceLogUtility.Log("[!] null asset: " + bundleName_ + "/" + imgName_ );
		}
		// ロード完了
		if( _callback != null )
		{
			_callback( icon_ );
		}
	}
	// アセットバンドルのアンロード
	public void CloseBundle()
	{
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
	}
//*****************************************************************************

}
