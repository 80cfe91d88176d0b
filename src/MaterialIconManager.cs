/*
 * Keeps one material icon atlas for the app. The first GetIconAtlas call loads it through
 * MaterialIconAsset and stores it if the load succeeded. Later calls hand back the cached atlas at
 * once. A failed load passes null to the callback and leaves the cache empty, so the next call
 * tries again.
 */
using UnityEngine;

//*****************************************************************************
//*****************************************************************************
public class MaterialIconManager : Singleton<MaterialIconManager>
{
	// アセットコールバック
	public delegate void Callback( UIAtlas _atlas );

	// マテリアルアイコンのアトラスデータ
	private UIAtlas iconAtlas_;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}

	// アイコンアトラスを返却
	public void GetIconAtlas( Callback _callback ) {
		// iconAtlas_ stays null until a load's callback sets it, so a call made while a load is
		// running starts another load.
		if( iconAtlas_ != null ) {
			if( _callback != null ) {
				_callback( iconAtlas_ );
			}
		} else {
			LoadAtlas( _callback );
		}
	}

	// アイコンアトラスの読み込み
	private void LoadAtlas( Callback _callback ) {
		MaterialIconAsset.Load( ( MaterialIconAsset _data ) =>
								{
									// On failure iconAtlas_ keeps its previous value, null, and
									// the callback below receives that.
									if( _data.isSuccess() )
									{
										UIAtlas atlas = _data.GetMaterialIcon();
										iconAtlas_ = atlas;
									}
									else
									{
										TraceLogUtility.Log("[!] failed: MaterialIconAtlas" );
									}
									if( _callback != null ) {
										_callback( iconAtlas_ );
									}
								}
								);
	}

	public override void OnDestroy()
	{
		// Drops the cached reference when the singleton is destroyed.
		iconAtlas_ = null;
	}
}
