/*
 * Builds the material icon UIAtlas from three bundles under "material_icon": prefab, material and
 * texture, each holding an asset named "Material_Icon". _Load downloads the three bundles one
 * after another and then calls the private constructor. The constructor reads one asset from each
 * bundle, gives the material the texture and the atlas the material, and then unloads all three
 * bundles. isSuccess and GetMaterialIcon report only whether atlas_ was found.
 */
using UnityEngine;
using System.Collections;

//*****************************************************************************
//*****************************************************************************
// マテリアルアイコンアセットデータ管理
public class MaterialIconAsset {

	UIAtlas atlas_;

	// アセットコールバック
	public delegate void Callback( MaterialIconAsset _data );

	// コンストラクタ
	private MaterialIconAsset()
	{
		// Construction relies on all three bundles already being loaded, which _Load ensures
		// before calling it.
		GameObject prefab = Singleton<AssetManager>.instance.GetAssetFromBundle<UnityEngine.GameObject>(
			GetBundleName_prefab()
			,GetAtlasName());
		if( prefab == null )
		{
			TraceLogUtility.Log("[!] null asset: " + GetBundleName_prefab() + "/" + GetAtlasName() );
		}

		UnityEngine.Material mat = Singleton<AssetManager>.instance.GetAssetFromBundle<UnityEngine.Material>(
			GetBundleName_material()
			,GetAtlasName());
		if( mat == null )
		{
			TraceLogUtility.Log("[!] null asset: " + GetBundleName_material() + "/" + GetAtlasName() );
		}

		UnityEngine.Texture tex = Singleton<AssetManager>.instance.GetAssetFromBundle<UnityEngine.Texture>(
			GetBundleName_img()
			,GetAtlasName());
		if( tex == null )
		{
			TraceLogUtility.Log("[!] null asset: " + GetBundleName_img() + "/" + GetAtlasName() );
		}

		// With no prefab, atlas_ stays null. With no material, atlas_ is still set without the
		// material, so isSuccess still returns true. With no texture, the material gets a null
		// mainTexture.
		if( prefab != null )
		{
			atlas_ = prefab.GetComponent<UIAtlas>();
			if( atlas_ != null && mat != null )
			{
				mat.mainTexture = tex;
				atlas_.spriteMaterial = mat;
			}
		}

		// アンロードしとく
		Singleton<AssetManager>.instance.UnloadAssetBundle( GetBundleName_prefab() );
		Singleton<AssetManager>.instance.UnloadAssetBundle( GetBundleName_material() );
		Singleton<AssetManager>.instance.UnloadAssetBundle( GetBundleName_img() );
	}

	// アセットのバンドル名取得
	private static string GetBundleName()
	{
		return "material_icon";
	}
	private static string GetBundleName_prefab()
	{
		return GetBundleName() + "/prefab";
	}
	private static string GetBundleName_material()
	{
		return GetBundleName() + "/mat";
	}
	private static string GetBundleName_img()
	{
		return GetBundleName() + "/img";
	}
	private static string GetAtlasName()
	{
		return "Material_Icon";
	}

	// アセット読み込み
	public static void Load( Callback _callback )
	{
		Singleton<AssetManager>.instance.StartCoroutine( _Load( _callback ) );
	}

	// アセット読み込み
	private static IEnumerator _Load( Callback _callback )
	{
		// ダウンロード
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( GetBundleName_prefab() ) );
		// Each download waits for the previous one, so the constructor runs only after all three
		// have finished.
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( GetBundleName_material() ) );
		yield return Singleton<AssetManager>.instance.StartCoroutine( Singleton<AssetManager>.instance.LoadCoroutine( GetBundleName_img() ) );

		_callback( new MaterialIconAsset() );
	}

	// 読み込みが終わっていてデータがあるか
	public bool isSuccess()
	{
		return( atlas_ != null );
	}
	// マテリアルアイコンのアトラスを返却
	public UIAtlas GetMaterialIcon()
	{
		if( atlas_ == null )
		{
			TraceLogUtility.Log("[!] null asset" );
		}
		return( atlas_ );
	}
}
