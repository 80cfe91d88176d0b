/*
 * One expedition reward row: a title with level text, an info label and reward icon slots with
 * portrait, rarity, type and evolution overlays. Awake clears every slot, hides the title and
 * empties the info label. SetTitleData, SetInfoText and SetIconData or SetUnitIconData then fill
 * the row. Unit portraits come through the WarData sprite cache, and index -1 targets the title
 * sprite instead of a slot. Touches on a slot are mapped in OnUITouch to that slot's stored name
 * and forwarded through iconTouchDelegate_.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpTerritoryInfoRewardScrollItemExpedition : MonoBehaviour {
	public delegate void OnIconTouch(string _name, bool _isDown, GameObject _object);
	public	OnIconTouch iconTouchDelegate_;
	
	/// <summary>
	/// Prefix of the touch objects' names; the rest of each name is the slot number counted from 1.
	/// </summary>
	static	private readonly string ICON_OBJECT_NAME = "IconFrame";
	
	public	UI2DSprite		titleSprite_;
	public	UILabel		titleValue_;
	
	public	UI2DSprite[]	iconUnitSprite_;
	public	UISprite[]	iconRaritySprites_;
    public UI2DSprite[] iconTypeSprites_;
	public	UISprite[]	iconSprites_;

	public	UILabel[]	iconValues_;

	public	UILabel		infoTextLabel_;

	public	CmpUITouch[]	iconTouchList_;

	/// <summary>
	/// Display name per slot, written by SetIconData and read by OnUITouch.
	/// </summary>
	public	string[]		iconNameList_;

	public	UIDragScrollView[]	dragScrollViewList_;

    /// <summary>
    /// Evolution overlay per slot. SetIconInit creates the array with one entry per iconSprites_
    /// element.
    /// </summary>
    private CmpUnitIconEvolution[] cmpEvolution_;
	
	// Use this for initialization
	public void Awake () 
	{
		SetIconInit ();

		// The title stays hidden until SetTitleData shows it.
		SetVisibleTitleData( false );
		SetInfoText( string.Empty );
	}

	public void Start () {

	}
	
	// Update is called once per frame
	public void Update () {

	}

	public void OnDestroy()
	{
	}
	
	//-------------------------------------------------------------------
	// 報酬アイコン表示設定
	//-------------------------------------------------------------------
	public void SetIconInit() {
		
		// Hides every slot and clears its portrait, rarity and type sprites; these arrays are
		// indexed without null checks. Existing overlays are destroyed and their entries cleared.
		for (int i = 0; i < iconSprites_.Length; i++) {
			SetVisibleIconData( i, false );
		}
		for( int i = 0; i < iconUnitSprite_.Length; ++i )
		{
			iconUnitSprite_[i].sprite2D = null;
		}
		for (int i = 0; i < iconRaritySprites_.Length; i++) {
			iconRaritySprites_[i].spriteName = string.Empty;
		}
        for( int i = 0; i < iconTypeSprites_.Length; ++i )
        {
            iconTypeSprites_[i].sprite2D = null;
        }

		if( cmpEvolution_ == null )
		{
			cmpEvolution_ = new CmpUnitIconEvolution[ iconSprites_.Length ];
		}
		for( int i = 0; i < cmpEvolution_.Length; ++i )
		{
			if( cmpEvolution_[i] == null )
			{
				continue;
			}
			GameObject.Destroy( cmpEvolution_[i].gameObject );
			cmpEvolution_[i] = null;
		}
	}
	
	/// <summary>
	/// Shows or hides the sprite's parent object, which is the whole button. An index beyond
	/// iconSprites_ is ignored.
	/// </summary>
	public void SetVisibleIconData( int index, bool visible )
	{
		//ボタン自体を消す
		if (iconSprites_ != null && iconSprites_.Length > index) {
			GameObject obj = iconSprites_[index].transform.parent.gameObject;
			if ( obj != null ) {
				obj.SetActive(visible);
			}
		}
	}
	
	/// <summary>
	/// Index -1 targets the title. Slot setup, rarity, type and overlay are skipped, and only the
	/// portrait coroutine runs, writing into titleSprite_. For a real slot, an empty display name
	/// is stored, so touching a unit slot forwards an empty string.
	/// </summary>
	public void SetUnitIconData( int index, int unitId, UnitParam.UNIT_RARITY _rarity, UnitParam.UNIT_TYPE _type )
	{
		//とりあえずテキストデータセット
		if (index != -1) {
			SetIconData( index, string.Empty, string.Empty, string.Empty );
		}
		
		//ユニットアイコンスプライトの設定
		if (iconUnitSprite_ != null && iconUnitSprite_.Length > index) {
			StartCoroutine(SetUnitIcon(index, unitId));
		}

		//タイトルをセットした時はrarityと属性はnull
		if (index != -1) {
			if (iconRaritySprites_ != null && iconRaritySprites_.Length > index) {
				// Rarity sprite name is "lea_" plus rarity + 1, so rarity 0 gives "lea_1".
				iconRaritySprites_[index].spriteName = "lea_" + ((int)_rarity + 1);
			}

			if( iconTypeSprites_ != null && iconTypeSprites_.Length > index )
			{
				iconTypeSprites_[ index ].sprite2D = WarData.GetInstance().GetUnitTypeIcon( _type );
			}

			if( cmpEvolution_ != null && cmpEvolution_.Length > index )
			{
				// An overlay is built only when the unit id exists in MasterUnitData and the
				// slot's touch object has a UISprite.
				Dictionary< int, MasterUnitData > unitList = MasterUnitData.Load();
                if( unitList.ContainsKey( unitId ) == true )
                {
                    UISprite iconSprite = null;
                    if( iconTouchList_ != null && iconTouchList_.Length > index && iconTouchList_[ index ] != null )
                    {
                        iconSprite = iconTouchList_[ index ].GetComponent< UISprite >();
                    }
                    // Any overlay from an earlier fill is destroyed first, so a slot keeps a
                    // single overlay.
                    if( cmpEvolution_[ index ] != null )
                    {
                        GameObject.Destroy( cmpEvolution_[ index ].gameObject );
                        cmpEvolution_[ index ] = null;
                    }
                    
                    if( iconSprite )
                    {
                        float size = 100.0f;
                        // Overlay size follows the touch sprite's width; its depth is set to 10
                        // after creation.
                        size = iconSprite.width;
                        cmpEvolution_[ index ] = CmpUnitIconEvolution.CreateUnitFaceIconEvolution( iconSprite.gameObject, unitList[ unitId ], size );
                        cmpEvolution_[ index ].SetDepth( 10 );
                    }
                }
			}
		}
	}
	
	/// <summary>
	/// Shows the slot, stores itemName and hooks the touch callback. The sprite keeps its current
	/// atlas. iconNameList_ and iconTouchList_ are indexed without checks, so index must be valid
	/// for both.
	/// </summary>
	public void	SetIconData( int index, string image_name, string itemName, string value = "" )
	{
		SetVisibleIconData(index, true);
		

		iconNameList_[ index ] = itemName;
		iconTouchList_[ index ].uiTouchDelegate_ = OnUITouch;

		//アイコンスプライトの設定
		if (iconSprites_ != null && iconSprites_.Length > index) {
			iconSprites_[index].spriteName = image_name;
		}
		
		//値
		if (iconValues_ != null && iconValues_.Length > index) {
			iconValues_[index].text = value;
		}
	}
	
	public void SetVisibleTitleData(bool visible)
	{
		// titleSprite_ is used without a null check here, so it must be assigned.
		GameObject obj = titleSprite_.transform.parent.gameObject;
		if ( obj != null ) {
			obj.SetActive(visible);
		}
	}
	
	public void SetTitleData(string image_name, string value = "" )
	{
		//ボタン自体を消す
		SetVisibleTitleData(true);

		if (titleSprite_ != null) {
			//とりあえず画像は作っていない
		}
		
		//値
		if (titleValue_ != null) {
			// Only the label text changes; title sprite settings are left as they are.
			titleValue_.text = value;
		}
	}
	
	public void SetInfoText(string text)
	{
		if (infoTextLabel_ != null) {
			infoTextLabel_.text = text;
		}
	}
	
	public void	OnUITouch( CmpUITouch _myTouch, bool _isDown )
	{
		string name = string.Empty;
		// An object named IconFrame2 becomes "2" and reads iconNameList_[1]. If no number parses,
		// the name stays empty, but the delegate is still called.
		string index = _myTouch.name.Replace( ICON_OBJECT_NAME, string.Empty );
		
		int num = 0;
		if (int.TryParse(index, out num) == true) {
			name = iconNameList_[ num - 1 ];
		}
		
		if (iconTouchDelegate_ != null) {
			iconTouchDelegate_( name, _isDown, _myTouch.gameObject );
		}
	}

	/// <summary>
	/// Resolves the unit's image name and waits until the name-based overload has assigned the
	/// sprite.
	/// </summary>
	IEnumerator SetUnitIcon(int _index, int _unitId)
	{
		string imageName = WarData.GetUnitImageName(_unitId);
		yield return StartCoroutine(SetUnitIcon(_index, imageName));

		yield return 0;
	}

	/// <summary>
	/// On a cache miss, the first requester marks the image as loading, loads it through UnitAsset
	/// and caches it on success. Others wait for the mark to clear and read the cache again. The
	/// mark clears on failure too, so waiting ends, and the sprite is then null.
	/// </summary>
	IEnumerator SetUnitIcon(int _index, string _imgName)
	{
		Sprite iconSprite = WarData.GetInstance().GetIconSprite(_imgName);
		
		if (iconSprite == null) {
			//リソースをロードしなければならない
			if (!WarData.GetInstance().IsLoadingIconSprite(_imgName)) {
				//ロード開始
				WarData.GetInstance().SetLoadingIconSprite(_imgName, true);
				
				bool res = false;
				UnitAsset.Load(_imgName, delegate(UnitAsset _data) {
					string img = _data.ImgName;
					if (_data.isSuccess()) {
						_data.ReadIconSprite();
						_data.CloseBundle();
						
						iconSprite = _data.GetIconSprite();
						WarData.GetInstance().AddIconSprite(img, iconSprite);
					}
					WarData.GetInstance().SetLoadingIconSprite(_imgName, false);
					res = true;
				});
				
				while (!res)
				{
					yield return 0;
				}
			} else {
				while (WarData.GetInstance().IsLoadingIconSprite(_imgName)) {
					yield return 0;
				}
				iconSprite = WarData.GetInstance().GetIconSprite(_imgName);
			}
		}
		
		yield return 0;

		//タイトルの場合は表示位置が異なるため
		if (_index == -1) {
			titleSprite_.sprite2D = iconSprite;
		} else {
			iconUnitSprite_[_index].sprite2D = iconSprite;
		}
	}
}
