/*
 * Loads the "gambledice" bundle and binds its sliced background and dice sprites into fixed
 * three-slot arrays. Load waits for the download on the AssetManager singleton and passes a new
 * instance to the callback. ReadBackground and ReadDice each fetch the sliced sprites under a base
 * name and copy the ones named base_0 to base_2 into their array in table order. They then pass
 * that array to their callback. Clear unloads the bundle and nulls both arrays, so the read
 * coroutines must run before Clear.
 */
using UnityEngine;
using System.Collections;

//*****************************************************************************
// GambleDice
//*****************************************************************************
// ギャンブルダイスアセットデータ管理
public class GambleDiceAsset {

	public string bundleName_;
	/// <summary>
	/// Slot i holds the sprite named BackgroundTable[i] or DiceTable[i]; slots with no matching
	/// sprite stay null.
	/// </summary>
	public UnityEngine.Sprite[] backgroundMultiple_;
	public UnityEngine.Sprite[] diceMultiple_;

	// コールバック
	public delegate void Callback( GambleDiceAsset _data );

	// アセット名
	public static readonly string BackgroundName = "hunt_gambling";
	public static readonly string DiceName = "hunt_dice";
	// アセット名テーブル
	private static readonly string[] BackgroundTable = new string[]{ BackgroundName + "_0",BackgroundName + "_1",BackgroundName + "_2"};
	private static readonly string[] DiceTable = new string[]{ DiceName + "_0",DiceName + "_1",DiceName + "_2"};

//*****************************************************************************

//-----------------------------------------------------------------------------
	// コンストラクタ
	public GambleDiceAsset( string _name ) {
		bundleName_ = _name;
		// Array sizes follow the table lengths, so adding a name to a table adds a slot.
		backgroundMultiple_ = new UnityEngine.Sprite[BackgroundTable.Length];
		diceMultiple_ = new UnityEngine.Sprite[DiceTable.Length];
	}

	// アセットバンドル名称の取得
	public static string GetBundleName()
	{
		return "gambledice";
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

		_callback( new GambleDiceAsset(_bundleName) );
	}

	// データの削除
	public void Clear() {
		CloseBundle();
		// After this, a Read call that finds a matching sprite throws NullReferenceException when
		// it stores into the null array.
		backgroundMultiple_ = null;
		diceMultiple_ = null;
	}
	// アセットバンドルのアンロード
	public void CloseBundle()
	{
		Singleton<AssetManager>.instance.UnloadAssetBundle( bundleName_ );
	}
	// 背景スプライト読み込み
	public IEnumerator ReadBackground(System.Action<UnityEngine.Sprite[]> _callback)
	{
		// 一呼吸
		yield return( 0 );
		System.Collections.Generic.Dictionary<string, UnityEngine.Sprite> sprites = Singleton<AssetManager>.instance.GetMultipleSpriteFromBundle( bundleName_ ,BackgroundName );
		yield return( 0 );
		if( sprites != null ) {
			// bind
			for (int i = 0; i < BackgroundTable.Length; ++i) {
				string checkName = BackgroundTable[i];
				// bind image resource
				foreach (System.Collections.Generic.KeyValuePair<string, UnityEngine.Sprite> pair in sprites) {
					if (!string.IsNullOrEmpty(pair.Key) && checkName.Equals(pair.Key)){
						backgroundMultiple_[i] = pair.Value;
						break;
					}
				}
			}
			// delete
			sprites.Clear();

		}
		// 一呼吸
		yield return( 0 );
		if( _callback != null ) {
			// The callback receives this object's own array, not a copy.
			_callback( backgroundMultiple_ );
		}
	}
	// 回転する奴を読み込み
	public IEnumerator ReadDice(System.Action<UnityEngine.Sprite[]> _callback)
	{
		// 一呼吸
		yield return( 0 );
		System.Collections.Generic.Dictionary<string, UnityEngine.Sprite> sprites = Singleton<AssetManager>.instance.GetMultipleSpriteFromBundle( bundleName_ ,DiceName );
		yield return( 0 );
		if( sprites != null ) {
			// bind
			for (int i = 0; i < DiceTable.Length; ++i) {
				// Same binding as ReadBackground, e.g. slot 2 takes the sprite keyed
				// "hunt_dice_2".
				string checkName = DiceTable[i];
				// bind image resource
				foreach (System.Collections.Generic.KeyValuePair<string, UnityEngine.Sprite> pair in sprites) {
					if (!string.IsNullOrEmpty(pair.Key) && checkName.Equals(pair.Key)){
						diceMultiple_[i] = pair.Value;
						break;
					}
				}
			}
			// delete
			sprites.Clear();

		}
		// 一呼吸
		yield return( 0 );
		if( _callback != null ) {
			_callback( diceMultiple_ );
		}
	}
}
