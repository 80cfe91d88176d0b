/*
 * Loads the "gacha_effect" bundle and keeps its sprites, a sliced light sprite set and a water
 * animator controller. Load waits for the download on the AssetManager singleton and passes a new
 * instance to the callback. The caller then runs ReadSprites, which reads one sprite per
 * SpriteName member with a frame yield after each and then the sliced gacha_rightl set, and
 * ReadWaterAnim for the controller. Until those coroutines finish, the getters return null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//*****************************************************************************
//*****************************************************************************
// ガチャエフェクトアセットデータ管理
public class GachaEffectAsset {

	// スプライト名称
	public enum SpriteName {
		// 光
		gacha_activestar = 0,
		// 背景
		gacha_back,
		// テキスト
		gacha_get,
		// テキスト
		gacha_get1,
		// テキスト
		gacha_get2,
		// テキスト
		gacha_get3,
		// テキスト
		gacha_get4,
		// magicl
		gacha_magicl,
		// magics
		gacha_magics,
		// magics2
		gacha_magics2,
		// right
		gacha_rightl,
		// ripplel
		gacha_ripplel,
		// ripplem
		gacha_ripplem,
		// ripples
		gacha_ripples,
		// textbar
		gacha_textbar,
		// 棒
		gacha_r_bar,
		// 円
		gacha_r_circle,
		// 光
		gacha_r_yelight,
	}
	/// <summary>
	/// Each member's name is used as a key into rightMultiple_ through ToString, e.g.
	/// gacha_rightl_1 looks up "gacha_rightl_1".
	/// </summary>
	public enum RightMultipleName {
		// right
		gacha_rightl_0 = 0,
		// right
		gacha_rightl_1,
	}

	public string bundleName_;
	private Dictionary<SpriteName, UnityEngine.Sprite>	spriteList_;	// スプライトデータ
	private RuntimeAnimatorController				waterAnim_;		// waterデータ
	/// <summary>
	/// Null until ReadSprites finishes; keyed by the sub-sprite names that
	/// GetMultipleSpriteFromBundle returns.
	/// </summary>
	private Dictionary<string, UnityEngine.Sprite>	rightMultiple_;

	// コールバック
	public delegate void Callback( GachaEffectAsset _data );

	// Water名称
	public static readonly string WaterAnimName = "gacha_water";

//*****************************************************************************

//-----------------------------------------------------------------------------
	// コンストラクタ
	public GachaEffectAsset( string _name ) {
		bundleName_ = _name;
		// rightMultiple_ and waterAnim_ stay null here; only ReadSprites and ReadWaterAnim fill
		// them.
		spriteList_ = new Dictionary<SpriteName, UnityEngine.Sprite>();
	}

	// アセットバンドル名称の取得
	public static string GetBundleName()
	{
		return "gacha_effect";
	}

	// 読み込み
	public static void Load( Callback _callback ) {
		string bundleName = GetBundleName();
		Singleton<AssetManager>.instance.StartCoroutine( _Load( bundleName, _callback ) );
	}

	// 読み込み
	private static IEnumerator _Load( string _bundleName, Callback _callback ) {
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( _bundleName ) );

		_callback( new GachaEffectAsset(_bundleName) );
	}

	// スプライトの取得
	public UnityEngine.Sprite GetSprite( SpriteName _name ) {
		if( spriteList_ != null && spriteList_.ContainsKey( _name ) ) {
			return spriteList_[ _name ];
		} else {
			return null;
		}
	}
	// ウォーターアニメーションの取得
	public RuntimeAnimatorController GetWaterAnim()
	{
		return waterAnim_;
	}

	public UnityEngine.Sprite GetRightSprite(RightMultipleName _name) {
		if (rightMultiple_ != null && rightMultiple_.ContainsKey( _name.ToString() )) {
			return rightMultiple_[_name.ToString()];
		} else {
			return null;
		}
	}

	// アセットバンドルのアンロード
	public void CloseBundle()
	{
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
	}
	// スプライト読み込み
	public IEnumerator ReadSprites() {
		// 一呼吸
		yield return( 0 );

		// ダウンロード
		foreach( SpriteName name in System.Enum.GetValues( typeof( SpriteName ) ) ) {
			UnityEngine.Sprite sprite = Singleton<AssetManager>.instance.GetAssetFromBundle<UnityEngine.Sprite>(bundleName_, name.ToString());
			// Add rejects existing keys, so a second ReadSprites call on the same instance throws
			// ArgumentException on the first member.
			spriteList_.Add( name, sprite );
			// A missing sprite is still stored as null, so GetSprite returns null for it rather
			// than treating it as absent.
			if( sprite == null )
			{
				TraceLogUtility.Log("[!] null sprite: " + bundleName_ + "/" + name.ToString() );
			}
			// 一呼吸
			yield return( 0 );
		}

		// The sliced set is looked up under the base name "gacha_rightl", and the result replaces
		// rightMultiple_ as returned.
		Dictionary<string, UnityEngine.Sprite> list = Singleton<AssetManager>.instance.GetMultipleSpriteFromBundle(bundleName_, SpriteName.gacha_rightl.ToString());
		rightMultiple_ = list;

		// 一呼吸
		yield return( 0 );
	}

	// ウォーター読み込み
	public IEnumerator ReadWaterAnim()
	{
		yield return( 0 );

		// Synchronous read of the controller named by WaterAnimName; a failure leaves waterAnim_
		// null and GetWaterAnim returns null.
		waterAnim_ = Singleton<AssetManager>.instance.GetAssetFromBundle<UnityEngine.RuntimeAnimatorController>( bundleName_, WaterAnimName );
		if( waterAnim_ == null )
		{
			TraceLogUtility.Log("[!] null waterAnim: " + bundleName_ + "/" + WaterAnimName );
		}
	}
}
