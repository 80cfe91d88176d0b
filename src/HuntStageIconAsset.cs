/*
 * Loads one stage icon from its own bundle "stage_icon/<imgName>". Load waits for the download on
 * the AssetManager singleton and passes a new instance to the callback. ReadIcon maps the image
 * name to a zero-padded asset name with Table and loads that sprite asynchronously. It then passes
 * the sprite to its callback and unloads the bundle, so a second ReadIcon on the same instance
 * runs against an unloaded bundle.
 */
using UnityEngine;
using System.Collections;

//*****************************************************************************
//*****************************************************************************
// ステージ検索画面_アイコンデータ管理
public class HuntStageIconAsset
{
	string bundleName_;
	string imgName_;

	UnityEngine.Sprite icon_;

	// アセットコールバック
	public delegate void Callback( HuntStageIconAsset _data );

	// コンストラクタ
	private HuntStageIconAsset( string _imgName )
	{
		imgName_ = _imgName;
		bundleName_ = GetBundleName( imgName_ );
		icon_ = null;
	}

	// アセットのバンドル名取得
	private static string GetBundleName( string _imgName )
	{
		return( "stage_icon/" + _imgName );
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

		_callback( new HuntStageIconAsset( _imgName ) );
	}

	// アイコン
	public System.Collections.IEnumerator ReadIcon( System.Action<UnityEngine.Sprite> _callback )
	{
		// 一呼吸
		yield return( 0 );

		// ダウンロード
		string iconName = Table( imgName_ );
		UnityEngine.AssetBundleRequest req = Singleton<AssetManager>.instance.GetAssetFromBundleAsync<UnityEngine.Sprite>( bundleName_ , iconName );
		// 一呼吸
		yield return( 0 );

		if( req != null )
		{
			while( !req.isDone )
			{
				yield return( 0 );
			}
		}
		else
		{
			TraceLogUtility.Log("[!] null asset: " + bundleName_ + "/" + imgName_ );
		}

		icon_ = ( req != null ) ? req.asset as UnityEngine.Sprite : null;

		// ロード完了
		if( _callback != null )
		{
			_callback( icon_ );
		}
		// The unload happens after the callback, whether or not the sprite was found.
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
	}

	/// <summary>
	/// Strips every "bg" from the name, parses the rest as an int and formats it with at least
	/// three digits: "bg12" gives "bg_012" and "bg1234" gives "bg_1234". A remainder that is not a
	/// number, including an empty one, makes int.Parse throw FormatException, which is caught and
	/// gives "bg_000". A negative value such as "bg-5" gives "bg_-005". A value too large for an
	/// int throws OverflowException, which is not caught.
	/// </summary>
	private string Table( string _imgName )
	{
		string _image = "bg_001";
		string _baseName = _imgName.Replace( "bg" , string.Empty );
		int _Id = 0;

		try
		{
			_Id = int.Parse( _baseName );
		}
		catch( System.FormatException )
		{
			_Id = 0;
		}

		_image = string.Format( "bg_{0:D3}" , _Id );
		return _image;
	}
}
