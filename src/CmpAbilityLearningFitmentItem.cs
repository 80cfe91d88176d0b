/*
 * One tappable fitment entry in a scrollable list. SetData fills the name, count, lock marker and
 * icon, and Change switches the label between the name and a rarity word. Touch events pass on to
 * a CmpFitmentDelegate found in the parents or on the scene script object. Holding for one second
 * without dragging opens an info window, whose close callback updates the lock state. A drag flag
 * is set when the touch moves over the item, and on release it is passed on so the receiver can
 * tell a tap from a scroll.
 */
using UnityEngine;

public class CmpAbilityLearningFitmentItem : MonoBehaviour
{
    public UILabel name_;
    public UILabel value_;
    public UISprite icon_;

    public GameObject objLock_;
    public GameObject objSelect_;

    /// <summary>
    /// Linked to the parent scroll view in SetData when not set in the prefab, so drags on the
    /// entry scroll the list.
    /// </summary>
    public UIDragScrollView dragScrollView_;

    AllInOneFitmentData data_;
    /// <summary>
    /// Set by OnTouchDragOver and cleared on touch down and touch up; while set, Update sends drag
    /// events every frame.
    /// </summary>
    bool dragFlag_;
    bool longTap_;
    private CmpFitmentDelegate delegate_;
    CmpBaseScene cmpScene_;
    //long tap
    TimeKeeper timer_ = new TimeKeeper();


    void Start()
    {
        delegate_ = GetComponentInParent<CmpFitmentDelegate>();
        // Falls back to the scene script object when no parent has a delegate.
        if (delegate_ == null) delegate_ = GameObject.Find("RootObject/Script").GetComponent<CmpFitmentDelegate>();

        GameObject baseObj = GameObject.Find("RootObject/Script");
        if (baseObj != null) cmpScene_ = baseObj.GetComponent<CmpBaseScene>();
    }

    public void OnDestroy()
    {
        // Clears the atlas reference when the entry is destroyed.
        icon_.atlas = null;
    }

    public void SetData(AllInOneFitmentData _data, UIAtlas _atlas = null)
    {
        // Shows the item's own volume_ as its count.
        SetData(_data, _data.volume_, _atlas);
    }

    public void SetData(AllInOneFitmentData _data, int _num, UIAtlas _atlas = null)
    {
        if (dragScrollView_.scrollView == null)
        {
            dragScrollView_.scrollView = GetComponentInParent<UIScrollView>();
        }
        // A new entry always starts unselected; the lock marker follows the data's lock_ flag.
        objSelect_.SetActive(false);
        objLock_.SetActive(_data.lock_);

        name_.text = _data.master_.name_;
        value_.text = _num.ToString();

        if (_atlas != null) icon_.atlas = _atlas;

        // The sprite name is taken from the master data, so the atlas passed in must hold that
        // sprite.
        string iconName = MasterFitmentData.GetFitmentIconParts(_data.master_);
        icon_.spriteName = iconName;

        data_ = _data;
    }

    public void Change(CmpFitmentScrollViewChange.Mode _mode)
    {
        switch (_mode)
        {
            case CmpFitmentScrollViewChange.Mode.Name:
                name_.text = data_.master_.name_;
                break;
            case CmpFitmentScrollViewChange.Mode.Rarity:
                string rarity = string.Empty;
                // Ranks 0 to 6 map to a rarity label; any other rank leaves the label empty.
                switch (data_.master_.rank_)
                {
                    case 0:
                        rarity = "粗悪級";
                        break;
                    case 1:
                        rarity = "通常級";
                        break;
                    case 2:
                        rarity = "希少級";
                        break;
                    case 3:
                        rarity = "固有級";
                        break;
                    case 4:
                        rarity = "遺物級";
                        break;
                    case 5:
                        rarity = "伝説級";
                        break;
                    case 6:
                        rarity = "幻想級";
                        break;
                }
                name_.text = rarity;
                break;
        }
    }

    void Update()
    {
        if (dragFlag_)
        {
            OnTouchDrag();
        }

        if (longTap_)
        {
            // Checked every frame while a press is held; after one second the flag is cleared
            // first so the info window opens only once per press.
            if (timer_.CheckPassageSeconds(1.0f))
            {
                longTap_ = false;
                GameObject obj = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab(CmpFitmentInfoWindow.prefabPath));
                CmpFitmentInfoWindow cmp = obj.GetComponent<CmpFitmentInfoWindow>();
                // Renewal runs when the info window closes, so a lock change made there shows up
                // on this entry.
                cmp.closedDelegate_ = Renewal;
                cmp.SetBaseScene(cmpScene_);
                cmp.SetData(data_, icon_.atlas);
            }
        }
    }

    public void Renewal(int _id, bool _lock)
    {
        data_.lock_ = _lock;
        objLock_.SetActive(data.lock_);
        // A locked item cannot stay selected, so its selection marker is hidden.
        if (data.lock_) objSelect_.SetActive(false);
    }

    #region DragScroll
    public void OnTouchDown()
    {
        timer_.SetTime();
        // Starts the long-press timer; a drag or a release before one second cancels it.
        longTap_ = true;
        dragFlag_ = false;
        delegate_.OnTouchDown(gameObject, GetTouchWorldPosition());
    }

    public void OnTouchDrag()
    {
        // Any movement cancels the long press, so scrolling never opens the info window.
        if (longTap_) longTap_ = false;
        delegate_.OnTouchDrag(gameObject, GetTouchWorldPosition());
    }

    public void OnTouchUp()
    {
        longTap_ = false;
        // Passes dragFlag_ as the last argument so the receiver can ignore releases that ended a
        // drag; it is cleared only after being passed on.
        delegate_.OnTouchUp(gameObject, GetTouchWorldPosition(), dragFlag_);
        dragFlag_ = false;
    }

    public void OnTouchDragOver()
    {
        dragFlag_ = true;
    }

    private Vector3 GetTouchWorldPosition()
    {
        // Uses the current pointer position at depth 1 in front of the main camera.
        return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1f));
    }
    #endregion

    public AllInOneFitmentData data { get { return data_; } }
}
