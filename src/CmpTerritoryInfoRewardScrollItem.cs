/*
 * One reward row for the ranking, phase and win-point lists: a rank label or icon, plus reward
 * icon slots addressed by index, each with an optional unit portrait, rarity, type and evolution
 * overlay. Awake clears and hides every slot. SetIconData or SetUnitIconData then fills and shows
 * one slot, and SetUnitIcon loads unit portraits through the WarData sprite cache. Touches on a
 * slot arrive in OnUITouch, which maps the touched object's name back to that slot's stored
 * display name and forwards it through iconTouchDelegate_.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpTerritoryInfoRewardScrollItem : CmpFriendItem {
	public delegate void OnIconTouch(string _name, bool _isDown, GameObject _object);
	public OnIconTouch iconTouchDelegate_;

	/// <summary>
	/// Sprite names for zero-based ranks 0 to 2, indexed by SetRankValueInt.
	/// </summary>
	static public readonly string[] RANK_ICON_NAME = {
		"rank_1st", 
		"rank_2nd", 
		"rank_3rd"
	};
	/// <summary>
	/// Prefix of the touch objects' names; the rest of each name is the slot number counted from 1.
	/// </summary>
	static	private readonly string ICON_OBJECT_NAME = "IconFrame";

	public	UISprite	rankIconImage_;
	public	UILabel		rankLabel_;
	public	UISprite[]	iconSprites_;
	public	UI2DSprite[]	iconUnitSprite_;
	public	UILabel[]	iconValues_;
	public	UISprite[]	iconRaritySprites_;
	public	UI2DSprite[]	iconTypeSprites_;
	public	CmpUITouch[]	iconTouch_;

	/// <summary>
	/// Display name per slot, written by SetIconData and read by OnUITouch.
	/// </summary>
	public	string[]		iconName_;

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
	}

	public void Start () {

	}
	
	// Update is called once per frame
	public void Update () {

	}

	/// <summary>
	/// Drops each icon sprite's atlas reference when the row is destroyed, skipping null array
	/// entries.
	/// </summary>
	public void OnDestroy()
	{
		if (iconSprites_ != null)
		{
			foreach (UISprite src in iconSprites_)
			{
				if (src == null) {
					continue;
				}
				src.atlas = null;
			}
		}
	}
	
	//-------------------------------------------------------------------
	// 順位設定.
	//-------------------------------------------------------------------
	public void SetRankValueInt( int value )
	{
		// value is zero-based. 0 to 2 show the matching rank icon and hide the label. 3 or more
		// hide the icon and print value + 1 with its unit, so 4 prints "5" followed by
		// CommonUtility.GetRankingUnit(5).
		if (value < 3) {
			//0 - 2
			if (rankIconImage_ != null) {
				rankIconImage_.alpha = 255.0f;
				rankIconImage_.spriteName = RANK_ICON_NAME[value];
			}
			if (rankLabel_ != null) {
				rankLabel_.alpha = 0.0f;
			}
		} else {
			//3
			if (rankIconImage_ != null) {
				rankIconImage_.alpha = 0.0f;
			}
			if (rankLabel_ != null) {
				rankLabel_.alpha = 255.0f;
				rankLabel_.text = string.Empty + (value + 1) + CommonUtility.GetRankingUnit(value + 1);
			}
		}
	}

	/// <summary>
	/// Shows an already formatted string and always hides the rank icon.
	/// </summary>
	public void SetRankValueString( string value )
	{
		if (rankIconImage_ != null) {
			rankIconImage_.alpha = 0.0f;
		}
		if (rankLabel_ != null) {
			rankLabel_.alpha = 255.0f;
			rankLabel_.text = value;
		}
	}

	//-------------------------------------------------------------------
	// 報酬アイコン表示設定
	//-------------------------------------------------------------------
	public void SetIconInit() {

		// Hides every slot and clears its portrait, rarity and type sprites; these arrays are
		// indexed without null checks. Existing evolution overlays are destroyed and their entries
		// cleared, so calling this again leaves no old overlay behind.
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
	/// SetIconData runs first to show the slot, store unitName for touch lookups and blank the
	/// sprite name and value text. The portrait then loads asynchronously while the rarity, type
	/// and evolution overlay are set right away.
	/// </summary>
	public void SetUnitIconData( int index, int unitId, string unitName, UnitParam.UNIT_RARITY _rarity, UnitParam.UNIT_TYPE _type )
	{
		//とりあえずテキストデータセット
		SetIconData( index, string.Empty, unitName, string.Empty, null );

		//ユニットアイコンスプライトの設定
		if (iconUnitSprite_ != null && iconUnitSprite_.Length > index) {
			StartCoroutine(SetUnitIcon(index, unitId));
		}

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
			// An overlay is built only when the unit id exists in MasterUnitData and the slot's
			// touch object has a UISprite.
			Dictionary< int, MasterUnitData > unitList = MasterUnitData.Load();
            if( unitList.ContainsKey( unitId ) == true )
            {
                UISprite iconSprite = null;
                if( iconTouch_ != null && iconTouch_.Length > index && iconTouch_[ index ] != null )
                {
                    iconSprite = iconTouch_[ index ].GetComponent< UISprite >();
                }
                // Any overlay from an earlier fill is destroyed first, so refilling a slot keeps a
                // single overlay.
                if( cmpEvolution_[ index ] != null )
                {
                    GameObject.Destroy( cmpEvolution_[ index ].gameObject );
                    cmpEvolution_[ index ] = null;
                }
                
                if( iconSprite )
                {
                    float size = 100.0f;
                    // Overlay size follows the touch sprite's width; its depth is set to 10 after
                    // creation.
                    size = iconSprite.width;
                    cmpEvolution_[ index ] = CmpUnitIconEvolution.CreateUnitFaceIconEvolution( iconSprite.gameObject, unitList[ unitId ], size );
                    cmpEvolution_[ index ].SetDepth( 10 );
                }
            }
		}
	}
	
	/// <summary>
	/// Shows the slot, stores itemName for touch lookups and hooks the slot's touch callback.
	/// iconName_ and iconTouch_ are indexed without checks, so index must be valid for both. A null
	/// atlas keeps the sprite's current atlas.
	/// </summary>
	public void	SetIconData( int index, string image_name, string itemName, string value = "", UIAtlas _atlas = null )
	{
		SetVisibleIconData(index, true);

		iconName_[ index ] = itemName;
		iconTouch_[ index ].uiTouchDelegate_ = OnUITouch;

		//アイコンスプライトの設定
		if (iconSprites_ != null && iconSprites_.Length > index) {
			if (_atlas != null) {
				iconSprites_[index].atlas = _atlas;
			}
			iconSprites_[index].spriteName = image_name;
		}
		
		//値
		if (iconValues_ != null && iconValues_.Length > index) {
			iconValues_[index].text = value;
		}
	}
	
	public void	OnUITouch( CmpUITouch _myTouch, bool _isDown )
	{
		string name = string.Empty;
		// An object named IconFrame3 becomes "3", parses as 3 and reads iconName_[2]. A name with
		// no number leaves the name empty, but the delegate is still called.
		string index = _myTouch.name.Replace( ICON_OBJECT_NAME, string.Empty );

		int num = 0;
		if (int.TryParse(index, out num) == true) {
			name = iconName_[ num - 1 ];
		}

		if (iconTouchDelegate_ != null) {
			iconTouchDelegate_( name, _isDown, _myTouch.gameObject );
		}
	}

	/// <summary>
	/// Gets the unit's portrait from WarData's cache. On a miss, the first requester marks the
	/// image as loading, loads it through UnitAsset and caches it on success. Other requesters wait
	/// until that mark clears and then read the cache again. The mark is also cleared on failure,
	/// so waiters stop, but they then get null.
	/// </summary>
	IEnumerator SetUnitIcon(int _index, int _unitId)
	{
		string imageName = WarData.GetUnitImageName(_unitId);
		Sprite iconSprite = WarData.GetInstance().GetIconSprite(imageName);

		if (iconSprite == null) {
			//リソースをロードしなければならない
			if (!WarData.GetInstance().IsLoadingIconSprite(imageName)) {
				//ロード開始
				WarData.GetInstance().SetLoadingIconSprite(imageName, true);

				bool res = false;
				UnitAsset.Load(imageName, delegate(UnitAsset _data) {
					string img = _data.ImgName;
					if (_data.isSuccess()) {
						_data.ReadIconSprite();
						_data.CloseBundle();

						iconSprite = _data.GetIconSprite();
						WarData.GetInstance().AddIconSprite(img, iconSprite);
					}
					WarData.GetInstance().SetLoadingIconSprite(imageName, false);
					res = true;
				});

				while (!res)
				{
					yield return 0;
				}
			} else {
				while (WarData.GetInstance().IsLoadingIconSprite(imageName)) {
					yield return 0;
				}
				iconSprite = WarData.GetInstance().GetIconSprite(imageName);
			}
		}

		yield return 0;

		
		// Assigned one frame after the sprite is ready; a failed load assigns null, which leaves
		// the portrait blank.
		iconUnitSprite_[_index].sprite2D = iconSprite;
	}
}
