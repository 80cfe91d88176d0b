/*
 * Drives one row of an area list, showing an area's name, wave and stamina counts, a bonus, a
 * clear star and an auto button, and forwarding clicks. SetItemData activates the row and sets the
 * Init state. The next Update starts CreateItem, which fills the row across three frames and ends
 * in View. SetGone clears the row and sets Gone, and the following Update deactivates the object
 * and returns it to Idle. Row clicks go to a delegate, while information and delegation clicks go
 * to the AreaItemInterface.
 */
using UnityEngine;
using System.Collections;

public class CmpAreaItem : MonoBehaviour
{
    /// <summary>
    /// Update acts only on Init and Gone; the other states are resting states.
    /// </summary>
    private enum State
    {
        Idle    = 0,
        Init    ,
        Setting ,
        View    ,
        Gone    ,
    }
    
    // クリック時のコールバック.
    public delegate void OnItemClickDelegate(HuntingStage.SubHuntArea _data);
    public UISprite starIcon_;
    public GameObject clearObj_;
    public UILabel nameLabel_;
    public UISprite bonus_;         // 全体を表示する　消灯のため.
    public UILabel bonusLabel_;
    public UILabel waveLabel_;
    public UILabel staminaLabel_;
    public UIButton infoBtn_;
    public UIButton autoBtn_;
    HuntingStage.SubHuntArea itemData_ = null;
    /// <summary>
    /// Receives the area only when both this delegate and the data are set.
    /// </summary>
    public OnItemClickDelegate clickDeleaget_ = null;
    private State state_ = State.Idle;
    //------------------------------------------------------------------------.
    public AreaItemInterface    clickInterface_ { get; set; }

	void    OnDestory()
	{   
        clickDeleaget_ = null;
        itemData_ = null;

        starIcon_ = null;
        clearObj_ = null;
        nameLabel_ = null;
        bonus_ = null;
        bonusLabel_ = null;
        waveLabel_ = null;
        staminaLabel_ = null;
        infoBtn_ = null;
        autoBtn_ = null;

        clickInterface_= null;
    }

    void Awake()
    {
        Init();
    }

    void    Start ()
    {	}

    void    Update ()
    {
        switch ( state_ )
        {
        case State.Init:
            // The state moves to Setting at once, so the coroutine starts a single time per
            // SetItemData.
            StartCoroutine(CreateItem());
            state_ = State.Setting;
            break;
        case State.Gone:
            {
                this.gameObject.SetActive( false );
                state_ = State.Idle;
            }break;
        default:break;
        }
	}

    // 初期化.
    void Init()
    {
        if ( clearObj_ != null)
        {   clearObj_.SetActive( false ); }
        if (starIcon_)
        {   starIcon_.enabled = false; }
        if (bonusLabel_)
        {   bonusLabel_.transform.parent.gameObject.SetActive( false); }
        state_ = State.Idle;
    }

    // アイテムデータを設定.
    public void SetItemData(HuntingStage.SubHuntArea _itemData)
    {
        itemData_ = _itemData;
        this.gameObject.SetActive( true );
        // Update picks this up on the next frame.
        state_ = State.Init;
    }

    // アイテムを生成.
    IEnumerator CreateItem()
    {
        // itemData_ must be non-null here, since it is read without a check.
        if (nameLabel_)
        {   nameLabel_.text     = itemData_.name_; }
        if (waveLabel_)
        {   waveLabel_.text     = itemData_.wave_.ToString(); }
        if (staminaLabel_)
        {   staminaLabel_.text  = itemData_.stamina_.ToString(); }

        if (autoBtn_)
        {
            // The auto button is shown only for Complete.
            if (itemData_.status_ == HuntingStage.STATUS.Complete)
            {
                autoBtn_.gameObject.SetActive(true);
            }
            else
            {
                autoBtn_.gameObject.SetActive(false);
            }
        }

        // The bonus needs both the label and the backing sprite assigned.
        if (bonusLabel_ && bonus_)
        {
            if (itemData_.bonus_type_ == HuntingStage.AreaBonus.None)
            {
                bonus_.gameObject.SetActive(false);
            }
            else
            {
                bonus_.gameObject.SetActive(true);

                bonusLabel_.text = HuntingStage.SubHuntArea.GetAreaBonusStr(itemData_.bonus_type_);
            }
        }
        yield return 0;

        if ((clearObj_ != null) && starIcon_)
        {
            // Complete shows "star2" and Clear shows "star1"; any other status hides the star and
            // the clear marker.
            if (itemData_.status_ == HuntingStage.STATUS.Clear || itemData_.status_ == HuntingStage.STATUS.Complete)
            {
                if (itemData_.status_ == HuntingStage.STATUS.Complete)
                {
                    starIcon_.spriteName = "star2";
                }
                else
                {
                    starIcon_.spriteName = "star1";
                }
                clearObj_.SetActive(true);
                starIcon_.enabled = true;
            }
            else
            {
                clearObj_.SetActive(false);
                starIcon_.enabled = false;
            }
        }
        yield return 0;

        state_ = State.View;
    }
    // 消去する.
    public void SetGone()
    {
        if (nameLabel_)
        {   nameLabel_.text     = string.Empty; }
        if (waveLabel_)
        {   waveLabel_.text     = string.Empty; }
        if (staminaLabel_)
        {   staminaLabel_.text  = string.Empty; }
        if (autoBtn_)
        {   autoBtn_.gameObject.SetActive(false); }
        if (bonus_)
        {   bonus_.gameObject.SetActive(false); }
        if (starIcon_)
        {
            clearObj_.SetActive(false);
            starIcon_.enabled = false;
        }
        // Deactivation waits for the next Update rather than happening here.
        state_ = State.Gone;
    }
   
    // アイテムのクリック.
    public void OnItemClick()
    {
        if ((clickDeleaget_ != null) && (itemData_ != null))
        {
            clickDeleaget_(itemData_);
        }
    }
    // información.
    public void OnInformationClick()
    {
        if (clickInterface_ != null)
        {
            // Unlike OnItemClick, this forwards itemData_ even when it is null.
            clickInterface_.OnClickAreaItemInformation(itemData_);
        }
    }
    // 代行戦.
    public void OnDelegationClick()
    {
        if (clickInterface_ != null)
        {
            clickInterface_.OnClickAreaItemDelegation(itemData_);
        }
    }
}
