/*
 * Loads an adventure character's standing picture and its numbered face sprites from the bundle
 * "adventure/chara/<name>". Load registers the bundle through an AssetManager coroutine and passes
 * a new instance to the callback. The caller then runs ReadAll as a coroutine; it waits one frame
 * before each lookup, fills an AdventureCharaSprite and unloads the bundle. The result is kept in
 * caraData_ for GetCaraData only when the standing picture was found, otherwise both the callback
 * and GetCaraData see null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//*****************************************************************************
//*****************************************************************************
// アドベンチャーのキャラクターアセットデータ管理
public class AdventureCaraAsset {

	// 立ち絵のアセット名
	public static readonly string CaraAssetName = "chara";
	// 表情のアセット名 (複数切り抜き : face_0, face_1, …)
	public static readonly string FaceAssetName = "face";

	// コールバック
	public delegate void Callback( AdventureCaraAsset _data );

	private string bundleName_;					// バンドル名
	private AdventureCharaSprite caraData_;		// 読み込んだ画像

	// コンストラクタ
	private AdventureCaraAsset( string _name ) {
		bundleName_ = GetBundleName( _name );
		caraData_ = null;
	}

	// アセットバンドル名称の取得
	public static string GetBundleName( string _name ) {
		return "adventure/chara/" + _name;
	}

	// 読み込み
	public static void Load( string _name, Callback _callback ) {
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _name, _callback ) );
	}

	// 読み込み
	private static IEnumerator _Load( string _name, Callback _callback ) {
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( GetBundleName( _name ) ) );

		_callback( new AdventureCaraAsset( _name ) );
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess() {
		return Singleton<AssetManager>.instance.IsBundleLoaded( bundleName_ );
	}

	// アセットバンドルのアンロード
	public void CloseBundle() {
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
	}

	// 立ち絵と表情を全て読み込む
	public IEnumerator ReadAll( Action<AdventureCharaSprite> _callback ) {
		// 一呼吸
		yield return( 0 );

		AdventureCharaSprite data = new AdventureCharaSprite();

		// 立ち絵
		data.caraSprite_ = Singleton<AssetManager>.instance.GetAssetFromBundle<Sprite>( bundleName_, CaraAssetName );
		if( data.caraSprite_ == null ) {
			TraceLogUtility.Log( "[!] null asset: " + bundleName_ + "/" + CaraAssetName );
		}

		// 一呼吸
		yield return( 0 );

		// 表情
		Dictionary<string, Sprite> faces = Singleton<AssetManager>.instance.GetMultipleSpriteFromBundle( bundleName_, FaceAssetName );
		if( faces != null ) {
			foreach( KeyValuePair<string, Sprite> face in faces ) {
				int index;
				// A key such as "face_3" is split at its last underscore and the tail is parsed,
				// giving index 3. Keys with no underscore or a non-numeric tail are skipped, and a
				// later sprite that parses to the same number replaces the earlier one.
				int pos = face.Key.LastIndexOf( '_' );
				if( pos >= 0 && int.TryParse( face.Key.Substring( pos + 1 ), out index ) ) {
					data.faceSprite_[index] = face.Value;
				}
			}
		}

		CloseBundle();

		// Face sprites alone are not enough: without the standing picture the whole result is
		// dropped.
		caraData_ = ( data.caraSprite_ != null ) ? data : null;
		if( _callback != null ) {
			_callback( caraData_ );
		}
	}

	// 読み込んだ画像の取得
	public AdventureCharaSprite GetCaraData() {
		return caraData_;
	}
}
