/*
 * Loads a sprite bundle chosen by a BUNDLE member and caches sprites from it by name. Load waits
 * for the download on the AssetManager singleton and passes a new instance to the callback.
 * sprite_ holds either a single Sprite, from ReadAllSprite, ReadSprite or ReadSpriteAsync, or a
 * dictionary of sliced sprites, from ReadMultipleSprite. GetSprite and GetMultipleSprite log and
 * return null for names not yet read. The bundle stays loaded until CloseBundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//*****************************************************************************
//*****************************************************************************
// スプライトアセットデータ管理
public class SpriteAsset {

	// アセットの署名
	public enum BUNDLE {
		/// <summary>
		/// Each member's name, through ToString, is the bundle name, e.g. war_ui loads the bundle
		/// "war_ui".
		/// </summary>
		abilityicon ,
		parts_unit ,
		hunt_notice_effect ,
		unit_upgrade ,
		territory_icon ,
		war_field ,
		war_ui ,
		war_species ,
		war_ability ,
		war_attribute ,
		war_back_001 ,
	}

	// コールバック
	public delegate void Callback( SpriteAsset _data );

	// アセットタイプ
	private BUNDLE bundle_;

	// スプライトリスト
	private Dictionary<string,object> sprite_;

	// コンストラクタ
	private SpriteAsset( BUNDLE _bundle ) {
		bundle_ = _bundle;
		sprite_ = new Dictionary<string, object>();
	}

	// 読み込み
	public static void Load( BUNDLE _bundle ,Callback _callback ) {
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _bundle ,_callback ) );
	}

	// 読み込み
	private static IEnumerator _Load( BUNDLE _bundle ,Callback _callback ) {
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( _bundle.ToString() ) );

		_callback( new SpriteAsset( _bundle ) );
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess() {
		return( Singleton<AssetManager>.instance.IsBundleLoaded(bundle_.ToString()) );
	}
	// 全てのテクスチャを呼ぶ
	public void ReadAllSprite() {
		if( sprite_ != null ) {
			// Clearing first drops every earlier entry, including sliced sets read by
			// ReadMultipleSprite.
			sprite_.Clear();
		}
		Dictionary<string,UnityEngine.Sprite> sprites = Singleton<AssetManager>.instance.GetAllAssetFromBundle<UnityEngine.Sprite>( bundle_.ToString() );
		foreach( UnityEngine.Sprite _sprite in sprites.Values ) {
			// Keys come from each sprite's own name; two sprites with the same name make Add
			// throw.
			sprite_.Add( _sprite.name ,_sprite );
		}
	}

	// スプライトの呼び出し
	public IEnumerator ReadSpriteAsync(string _imgName, System.Action<string,bool> _callback ) {
		// 一呼吸
		yield return( 0 );

		// A cached name reports true without checking whether it holds a single sprite or a sliced
		// set.
		if(sprite_.ContainsKey(_imgName)) {
			if( _callback != null ) {
				_callback(_imgName,true);
			}
			// すでに登録済みなので、おわり
			yield break;
		}

		// assetの取得
		AssetBundleRequest request = Singleton<AssetManager>.instance.GetAssetFromBundleAsync<UnityEngine.Sprite>( bundle_.ToString() ,_imgName );
		// A null request skips the log, and the callback then reports false.
		if( request != null )
		{
			while( !request.isDone )
			{
				yield return( 0 );
			}
			UnityEngine.Sprite sprite = ( request.asset as UnityEngine.Sprite );
			if( sprite == null )
			{
				TraceLogUtility.Log("[!] null asset: " + bundle_.ToString() + "/" + _imgName );
			}
			else
			{
				sprite_.Add( _imgName ,sprite );
			}
		}

		// 一呼吸
		yield return( 0 );

		if( _callback != null ) {
			// The bool is simply whether the name is now cached.
			_callback( _imgName ,sprite_.ContainsKey(_imgName) );
		}
	}
	// スプライトの呼び出し
	public bool ReadSprite(string _imgName ) {
		// すでに登録済みなので、おわり
		if(sprite_.ContainsKey(_imgName)) {
			return true;
		}
		UnityEngine.Sprite sprite = Singleton<AssetManager>.instance.GetAssetFromBundle<UnityEngine.Sprite>( bundle_.ToString() ,_imgName );
		if( sprite == null )
		{
			TraceLogUtility.Log("[!] null asset: " + bundle_.ToString() + "/" + _imgName );
		}
		else
		{
			sprite_.Add( _imgName ,sprite );
		}
		return sprite_.ContainsKey(_imgName);
	}
	// 複数切り抜きされたスプライトの一括呼び出し
	public bool ReadMultipleSprite(string _imgName ) {
		// すでに登録済みなので、おわり
		if(sprite_.ContainsKey(_imgName)) {
			return true;
		}
		Dictionary<string,UnityEngine.Sprite> sprites = Singleton<AssetManager>.instance.GetMultipleSpriteFromBundle( bundle_.ToString() ,_imgName );
		if( sprites != null )
		{
			// The whole sliced set is stored under the base name; a later ReadSprite with that
			// name returns true without loading, and GetSprite then returns null because of the
			// cast.
			sprite_.Add( _imgName ,sprites );
		}
		else
		{
			TraceLogUtility.Log("[!] null asset: " + bundle_.ToString() + "/" + _imgName );
		}
		return sprite_.ContainsKey(_imgName);
	}

	// アセットバンドルのアンロード
	public void CloseBundle()
	{
		if( Singleton<AssetManager>.instance != null ) {
			Singleton<AssetManager>.instance.UnloadAssetBundle( bundle_.ToString() );
		}
	}

	// テクスチャの取得
	public UnityEngine.Sprite GetSprite( string _imgName ) {
		// Reading a name first is required; no lookup here loads anything.
		if( sprite_.ContainsKey(_imgName) == false ) {
			TraceLogUtility.Log("[!] Please Read & Close.");
			return( null );
		}
		TraceLogUtility.Log("GetSprite: " + _imgName);
		return( sprite_[ _imgName ] as UnityEngine.Sprite );
	}

	// 複数テクスチャの取得
	public Dictionary<string,UnityEngine.Sprite> GetMultipleSprite( string _imgName ) {
		if( sprite_.ContainsKey(_imgName) == false ) {
			TraceLogUtility.Log("[!] Please Read & Close.");
			return( null );
		}
		// Returns null for a name that holds a single Sprite.
		return( sprite_[ _imgName ] as Dictionary<string,UnityEngine.Sprite> );
	}
}
