/*
 * Shows one reward from a drop list as an icon cell in a grid, with optional rarity, type and
 * evolution badges, and reports presses to a callback. The owner sets the reward, atlas, option
 * asset and depth, then calls StartLoading. The loading coroutine waits a frame, chooses the unit
 * path or the generic item path from the reward type, and hands the icon to one of two
 * SetIconSprite overloads, which wait another frame before touching the sprites. The unit path
 * fills the image sprite and badges; the item path uses an atlas sprite name and hides every
 * badge. itemName_ is filled during loading and read by OnPress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//==============================================================================
//! Ｇｒｉｄ内掲載アイテム情報.
//==============================================================================
public class CmpAreaDropItem : MonoBehaviour
{
    /// <summary>
    /// Atlas-based sprite; the generic item path shows its icon here by sprite name.
    /// </summary>
    public UISprite icon1Sprite_;
    /// <summary>
    /// Image-based sprite; the unit path shows its face icon here.
    /// </summary>
    public UI2DSprite icon2Sprite_;
    public UISprite raritySprite_;
    public UI2DSprite typeSprite_;

    /// <summary>
    /// Called from OnPress with the press flag, this object and the item name.
    /// </summary>
    public OnItemPress imtePressDelegate_ = null;
    private UIAtlas atlas_;
    private RewardData rewardData_;
    private string itemName_;
    private CmpUnitIconEvolution cmpIconEvolution_;
    private UnitOptionAsset optionAsset_;
    
    void	OnDestroy()
    {
        if (icon1Sprite_ != null)
        {
            icon1Sprite_.atlas = null;
        }

        icon1Sprite_ = null;
        icon2Sprite_ = null;
        rewardData_ = null;
        imtePressDelegate_ = null;
        raritySprite_ = null;
        typeSprite_ = null;
        atlas_ = null;
        optionAsset_ = null;
        cmpIconEvolution_ = null;
    }

    // Use this for initialization
    void	Start ()
    {
        if (!icon1Sprite_)
        {
            // Only fills references the inspector left empty, taking the first matching component
            // on this object or its children.
            icon1Sprite_ = this.transform.GetComponentInChildren<UISprite>();
        }
        if (!icon2Sprite_)
        {
            icon2Sprite_ = this.transform.GetComponentInChildren<UI2DSprite>();
        }
    }
	
	// Update is called once per frame
	void	Update () {
		
	}

    // 報酬データを設定.
    public void SetRewardData(RewardData _reward)
    {
        rewardData_ = _reward;
        // Placeholder name until SetupLoading finds the real one; a unit id missing from the
        // master keeps it.
        itemName_ = "Unkown";
    }
       
    // アトラスを設定.
    public void SetAtlas(UIAtlas _atlas)
    {
        atlas_ = _atlas;

        // A null atlas leaves the sprite's current atlas in place.
        if ((icon1Sprite_ != null) && (atlas_ != null))
        {
            icon1Sprite_.atlas = atlas_;
        }
    }

    public void SetOptionAsset(UnitOptionAsset _asset)
    {
        this.optionAsset_ = _asset;
    }

    // 深さを設定.
    public void SetDepth(int _depth)
    {
        if( icon1Sprite_ )
        {
            // The icons sit just above the given depth, with the image sprite on top: _depth 13
            // gives 14 and 15.
            icon1Sprite_.depth = _depth + 1;
        }
        if (icon2Sprite_)
        {
            icon2Sprite_.depth = _depth + 2;
        }
    }
    
    // 読込み開始.
    public void StartLoading()
    {
        // The reward must already be set; with none, the coroutine does nothing after its first
        // frame.
        StartCoroutine (SetupLoading ());
    }
    
    // ロード.
    IEnumerator SetupLoading()
    {
        // Waits one frame before reading the reward.
        yield return 0;

        if (rewardData_ != null)
        {
            RewardData.TYPE     rewardType = rewardData_.type_;
            int rewardId = rewardData_.id_;
            if (rewardType == RewardData.TYPE.Unit)
            {
                Dictionary<  int,MasterUnitData>    master  = MasterUnitData.Load();
                // An unknown unit id skips every unit visual and leaves the cell as it was.
                if( master.ContainsKey( rewardId ))
                {
                    MasterUnitData  unit    = master[ rewardId ];

                    itemName_   = unit.name_;

                    // The icon arrives in a callback, so it may be applied after the badges below.
                    UnitAsset.Load( unit.imgName_ , (UnitAsset _data)=>
                    {
                        _data.ReadIconSprite();
                        StartCoroutine( SetIconSprite( _data.GetIconSprite() ));
                    });

                    // レアリティを設定.
                    if (raritySprite_)
                    {
                        // Sprite names count from 1: rarity 0 becomes "lea_1".
                        raritySprite_.spriteName = "lea_" + ((int)unit.rarity_ + 1);
                        raritySprite_.enabled = true;
                    }
                    // タイプを設定.
                    if( typeSprite_ )
                    {
                        if( optionAsset_ != null )
                        {
                            typeSprite_.sprite2D    = optionAsset_.GetIcon( unit.unitType_ );
                            typeSprite_.enabled     = true;
                        }
                        else
                        {
                            // Without an option asset the type badge is hidden rather than left
                            // showing an earlier icon.
                            typeSprite_.enabled = false;
                        }
                    }
                    // 各進化アイコンを生成.
                    if (cmpIconEvolution_ == null) 
                    {
                        // The badge size follows the main icon's width, falling back to 100 when
                        // there is no icon sprite.
                        float size = 100f;
                        if (icon1Sprite_)
                        {
                            size = icon1Sprite_.width;
                        }
                        // Built once per cell at depth 500; later unit rewards reuse it by
                        // reactivating it and setting the new unit.
                        cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitFaceIconEvolution (this.gameObject, unit, size);

                        cmpIconEvolution_.SetDepth( 500 );
                    }
                    else
                    {
                        cmpIconEvolution_.gameObject.SetActive(true);
                        cmpIconEvolution_.SetEvolution(unit, false);
                    }
                }
            }
            else
            {
                string spriteName = string.Empty;
                string itemName   = string.Empty;

                // Both names are filled by reference from the reward.
                RewardData.GetIconName( rewardData_ , ref spriteName , ref itemName);
                itemName_ = itemName;
                StartCoroutine( SetIconSprite( spriteName ));
            }
        
            TraceLogUtility.Log("///// RewardType=" + rewardType + " id=" + rewardId);
        }
    }
    //! アイコンのスプライトを設定.
    IEnumerator SetIconSprite(Sprite _sprite)
    {
        yield return 0;

        if (icon2Sprite_)
        {
            icon2Sprite_.sprite2D   = _sprite;
            icon2Sprite_.enabled    = true;
        }
        if (icon1Sprite_)
        {
            icon1Sprite_.enabled = true;
        }
    }
    //! アイコンのスプライトを設定.
    IEnumerator SetIconSprite(string _name)
    {
        yield return 0;

        // 各情報をクリアする.
        if (icon2Sprite_)
        {
            // Clears unit leftovers, so a recycled cell that last showed a unit now shows only the
            // atlas icon.
            icon2Sprite_.sprite2D   = null;
            icon2Sprite_.enabled    = false;
        }
        if (icon1Sprite_)
        {
            icon1Sprite_.spriteName = _name;
            icon1Sprite_.enabled    = true;
        }

        if (raritySprite_ != null)
        {
            raritySprite_.enabled = false;
        }
        if (typeSprite_ != null)
        {
            typeSprite_.enabled = false;
            typeSprite_.sprite2D    =   null;
        }
        if (cmpIconEvolution_ != null)
        {
            // The evolution badge is zeroed and hidden but kept for reuse by a later unit reward.
            cmpIconEvolution_.SetEvolution(0,0,false);
            cmpIconEvolution_.gameObject.SetActive(false);
        }
        // Only this field is cleared; the atlas already set on icon1Sprite_ stays.
        atlas_ = null;
    }
    //! 表示非表示の切り替え.
    public void SetVisible(bool _visible)
    {
        // Either value resets the cell to an empty frame: the image sprite is hidden and the atlas
        // sprite shows "icon_waku". The real icon only appears after StartLoading.
        if ( _visible)
        {
            if (icon2Sprite_)
            {
                icon2Sprite_.enabled = false;
            }
            if (icon1Sprite_)
            {
                icon1Sprite_.spriteName = "icon_waku";
                icon1Sprite_.enabled= true;
            }
        }
        else
        {
            if (icon2Sprite_)
            {
                icon2Sprite_.enabled = false;
            }
            if (icon1Sprite_)
            {
                icon1Sprite_.spriteName = "icon_waku";
                icon1Sprite_.enabled    = true;
            }
        }
    }

    //! Colliderを押したかのようにするメソッド.
    void    OnPress( bool _isDown )
    {
        // NGUI sends OnPress to the object whose collider is pressed or released. The name passed
        // is whatever loading has set so far.
        string name = itemName_;
        if (imtePressDelegate_ != null)
        {
            imtePressDelegate_(_isDown, this.gameObject, name);
        }
        if( rewardData_ != null )
        {
            TraceLogUtility.Log("///// RewardType=" + rewardData_.type_ + " id=" + rewardData_.id_);
        }
    }

    public delegate void OnItemPress(bool _isDown, GameObject _itemObj , string _text);
}
