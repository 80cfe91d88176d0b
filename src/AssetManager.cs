/*
 * Keeps track of asset bundles by name only and reads every asset from Resources under the path
 * "bundleName/assetName". LoadCoroutine adds the name to loadedBundle_, reports progress 1.0 and
 * ends within its first step, so callers waiting on it carry on at once. IsBundleLoaded and
 * UnloadAssetBundle only read and edit that set, and asset lookups never check it. If a GameObject
 * is not found in Resources, an inactive empty object named after the asset is made under this
 * manager and cached per path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//*****************************************************************************
//*****************************************************************************
// アセットバンドル管理
// バンドルは配信されていないので、読み込みは即完了し、
// バンドル内のアセットは「バンドル名/アセット名」のリソースとして引く
public class AssetManager : Singleton<AssetManager> {

	// 読み込み済みバンドル
	private HashSet<string> loadedBundle_ = new HashSet<string>();

	// リソースに無いプレハブの代わり（バンドル名/アセット名 → 空オブジェクト）
	private Dictionary<string, GameObject> blankObject_ = new Dictionary<string, GameObject>();

	#region 破棄
	public override void OnDestroy()
	{
		base.OnDestroy();

		loadedBundle_.Clear();
		blankObject_.Clear();
	}
	#endregion

	#region バンドル
	// バンドル読み込み（コルーチン）
	public IEnumerator LoadCoroutine( string _bundleName, System.Action<float> _progress = null )
	{
		if( !string.IsNullOrEmpty( _bundleName ) )
		{
			loadedBundle_.Add( _bundleName );
		}
		if( _progress != null )
		{
			_progress( 1.0f );
		}
		yield break;
	}

	// バンドルが読み込み済みか
	public bool IsBundleLoaded( string _bundleName )
	{
		if( string.IsNullOrEmpty( _bundleName ) )
		{
			return false;
		}
		return loadedBundle_.Contains( _bundleName );
	}

	// バンドルのアンロード（取り出し済みのアセットはそのまま）
	public void UnloadAssetBundle( string _bundleName )
	{
		if( !string.IsNullOrEmpty( _bundleName ) )
		{
			loadedBundle_.Remove( _bundleName );
		}
	}
	#endregion

	#region アセット取得
	// アセット取得
	public T GetAssetFromBundle<T>( string _bundleName, string _assetName ) where T : Object
	{
		string path = GetAssetPath( _bundleName, _assetName );
		// Resources.Load gives null when nothing is at the path, so any type other than GameObject
		// comes back as null.
		T asset = Resources.Load( path, typeof(T) ) as T;
		if( asset == null && typeof(T) == typeof(GameObject) )
		{
			asset = GetBlankObject( path, _assetName ) as T;
		}
		return asset;
	}

	// アセット取得（非同期：即完了）
	public AssetBundleRequest GetAssetFromBundleAsync<T>( string _bundleName, string _assetName ) where T : Object
	{
		return new AssetBundleRequest( GetAssetFromBundle<T>( _bundleName, _assetName ) );
	}

	// バンドル内の同じ型のアセットを全て取得（名前 → アセット）
	public Dictionary<string, T> GetAllAssetFromBundle<T>( string _bundleName ) where T : Object
	{
		// The bundle name alone is used as the Resources folder here, so every T directly under it
		// is returned.
		return ToDictionary( Resources.LoadAll<T>( _bundleName ) );
	}

	// 複数切り抜きされたスプライトの取得（スプライト名 → スプライト）
	public Dictionary<string, Sprite> GetMultipleSpriteFromBundle( string _bundleName, string _assetName )
	{
		return ToDictionary( Resources.LoadAll<Sprite>( GetAssetPath( _bundleName, _assetName ) ) );
	}
	#endregion

	#region 内部
	private static string GetAssetPath( string _bundleName, string _assetName )
	{
		return _bundleName + "/" + _assetName;
	}

	private static Dictionary<string, T> ToDictionary<T>( T[] _assets ) where T : Object
	{
		Dictionary<string, T> res = new Dictionary<string, T>();
		if( _assets != null )
		{
			foreach( T asset in _assets )
			{
				// Entries are keyed by asset name. Null entries are skipped, and when two assets
				// share a name the first one in the array is kept.
				if( asset != null && !res.ContainsKey( asset.name ) )
				{
					res.Add( asset.name, asset );
				}
			}
		}
		return res;
	}

	// 中身の無いプレハブ（非表示のままこのオブジェクトの下に置く）
	private GameObject GetBlankObject( string _path, string _assetName )
	{
		GameObject obj;
		// A cached object is reused only while it still exists. If it has been destroyed, Unity's
		// null check fails and a new object replaces it under the same path.
		if( blankObject_.TryGetValue( _path, out obj ) && obj != null )
		{
			return obj;
		}
		obj = new GameObject( _assetName );
		// It is made inactive, and parenting it to this manager keeps it in the manager's
		// hierarchy.
		obj.SetActive( false );
		obj.transform.parent = transform;
		blankObject_[ _path ] = obj;
		return obj;
	}
	#endregion
}
