/*
 * Runs an area information window that shows the area's completion text and a scrolling grid of
 * drop reward cells, reusing the cells through a pool. Start waits for the material icon atlas,
 * loads the general UI atlas and pre-builds ten hidden cells into the recycling box. Setting
 * starts a coroutine that waits until the open animation has finished, takes a cell per reward
 * from the pool and sets its order and depth. It then reveals the scroll view and starts each
 * cell's icon load. Closing moves the window aside and returns every used cell to the pool, and
 * pressing a cell pops a name label above it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpAreaInfoWindow : CmpUIWindow
{
    public UILabel completeConditionText1_;
    public UIButton closeButton_;
    public UIScrollView uiScroll_;
    public Transform anchorCenter_;
    public Transform recyclingBox_;
    public UIGrid gridContent_;
    public GameObject dropItemPrefab_;
    public GameObject dropItemTextObj_;
    public UILabel dropItemLabel_;
    public CmpUITweenControl dropItemTextTween_;
    /// <summary>
    /// Cells currently in the grid, in reward order.
    /// </summary>
    List<CmpAreaDropItem> useItemList_;
    /// <summary>
    /// Hidden cells parked under recyclingBox_, handed out front first by GetRecycleItem.
    /// </summary>
    List<CmpAreaDropItem> recyclingItemList_;
    UIAtlas uiAtlas_ = null;
    UIAtlas materialAtlas_ = null;
    UnitOptionAsset optionAsset_ = null;
    public UIScrollBar scrollBarDrop_;
    /// <summary>
    /// Set by OnAnimationFinish; StartLoading polls it so that no cell is filled while the window
    /// is still animating.
    /// </summary>
    bool isOpen_ = false;

    //------------------------------------------------------------------.
    protected override void OnDestroy()
    {
        base.OnDestroy();

        completeConditionText1_ = null;
        closeButton_ = null;
        uiScroll_ = null;
        recyclingBox_ = null;
        gridContent_ = null;
        dropItemPrefab_ = null;
        dropItemTextObj_ = null;
        dropItemLabel_ = null;
        dropItemTextTween_ = null;
        anchorCenter_ = null;
        uiAtlas_ = null;
        materialAtlas_ = null;

        if (useItemList_ != null)
        {
            useItemList_.Clear();
            useItemList_ = null;
        }

        if (recyclingItemList_ != null)
        {
            recyclingItemList_.Clear();
            recyclingItemList_ = null;
        }
        if (optionAsset_ != null)
        {
            optionAsset_.Clear();
            optionAsset_ = null;
        }

        scrollBarDrop_= null;
    }

    //-----------------------------------------------------------------------.
    // Use this for initialization
    void Start ()
    {
        useItemList_ = new List<CmpAreaDropItem>();
        recyclingItemList_ = new List<CmpAreaDropItem>();
        dropItemTextTween_.Skip(false);

        // Everything after this runs only once the atlas callback fires, so the pool is built
        // after both atlases are known.
        Singleton<MaterialIconManager>.instance.GetIconAtlas((UIAtlas _atlas) =>
        {
            // Keeps the first atlas if the callback runs more than once.
            if (materialAtlas_ == null)
            {
                materialAtlas_ = _atlas;
            }
            GameObject atlasPrefab = Singleton<ResourceLoader>.instance.LoadPrefab("Image/Atlas/UI_1_Atlas");
            if (atlasPrefab != null)
            {
                uiAtlas_ = atlasPrefab.GetComponent<UIAtlas>();
            }
            StartCoroutine(Loading());
        });
    }
    
    public IEnumerator Loading()
    {
        yield return 0;
        List<CmpAreaDropItem> newList = new List<CmpAreaDropItem>();
        // With the pool still empty, each call instantiates a new cell under the grid, and one
        // frame is yielded between cells.
        for (int i = 0; i < 10; ++i)
        {
            CmpAreaDropItem item = GetRecycleItem();
            yield return 0;
            item.SetVisible(false);
            newList.Add(item);
        }

        // Requested after the ten cells exist, so they were built with whatever optionAsset_ held
        // then; GetRecycleItem hands out the current asset again whenever a cell leaves the pool.
        UnitOptionAsset.Load((UnitOptionAsset _data) =>
          {   optionAsset_ = _data;}, true);

        while (newList.Count > 0)
        {
            CmpAreaDropItem item = newList[0];
            item.transform.parent = recyclingBox_;
            item.transform.localPosition = new Vector3(0, 0, 0);
            newList.Remove(item);
            if (recyclingItemList_ != null)
            {
                recyclingItemList_.Add(item);
            }
        }
    }

    void Update ()
    {
        
    }
	
    // 設定.
    public void Setting(HuntingStage.SubHuntArea _areaData)
    {
        RewardData[] dropList = _areaData.drop_;

        completeConditionText1_.text = _areaData.completeDescription_;

        // センターの位置に置く.
        Vector3 pos = anchorCenter_.localPosition;
        // The grid is placed at the center anchor before any cell is added.
        gridContent_.transform.localPosition = pos;

        StartCoroutine(StartLoading(dropList));
    }
    
    //! ロード開始.
    IEnumerator StartLoading(RewardData[] _dropList)
    {
        yield return 0;

        // Blocks until the open animation has finished; if the window never opens, the loop keeps
        // waiting.
        while ( isOpen_ == false )
        {
            yield return 0;
        }

        if (_dropList != null)
        {
            for (int i = 0; i < _dropList.Length; ++i)
            {
                CmpAreaDropItem item = GetRecycleItem();
                item.gameObject.name = "DropItem_" + i;
                item.SetVisible(true);
                item.SetRewardData(_dropList[i]);
                // A null reward still takes a cell, which then stays an empty frame.
                if (_dropList[i] != null)
                {
                    if ((_dropList[i].type_ == RewardData.TYPE.Material) ||
                        (_dropList[i].type_ == RewardData.TYPE.Fitment))
                    {
                        // Material and fitment rewards use the material atlas; every other reward
                        // keeps the UI atlas set when the cell left the pool.
                        item.SetAtlas(materialAtlas_);
                    }
                }
                UIWidget widget = item.GetComponent<UIWidget>();

                // Each cell reserves three depths for itself and its two icons: i = 0 uses 10, 11
                // and 12, and i = 1 uses 13, 14 and 15.
                widget.depth = 10 + (i * 3);
                
                item.SetDepth(10 + (i * 3));

                UIDragScrollView dragScroll = item.GetComponent<UIDragScrollView>();
                // Dragging on a cell scrolls this window's view.
                dragScroll.scrollView = uiScroll_;

                if (useItemList_ != null)
                {
                    useItemList_.Add(item);
                }

                yield return 0;

                // The grid is repositioned one frame after each cell is added, so the layout grows
                // as cells appear.
                if (gridContent_ != null)
                {
                    gridContent_.Reposition();
                }
            }
        }
        yield return 0;
        // Null or empty drop lists still reach this point and reveal an empty scroll view.
        uiScroll_.ResetPosition();

        yield return 0;
        StartCoroutine(_ShowScrollView());
    }

    //! アイテムを入手する.
    CmpAreaDropItem GetRecycleItem()
    {
        CmpAreaDropItem returnItem = null;

        if ((recyclingItemList_ != null) && (0 < recyclingItemList_.Count))
        {
            returnItem = recyclingItemList_[0];
            recyclingItemList_.Remove(returnItem);
            // The atlas is reset to the UI atlas because the cell may last have held the material
            // atlas.
            returnItem.SetAtlas(uiAtlas_);
            returnItem.SetOptionAsset(optionAsset_);
            returnItem.transform.parent = gridContent_.transform;
            returnItem.transform.localPosition = new Vector3(0, 0, 0);
            returnItem.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            GameObject newObj = NGUITools.AddChild(gridContent_.gameObject, dropItemPrefab_);
            returnItem = newObj.GetComponent<CmpAreaDropItem>();
            // The press callback is wired only at creation; recycled cells keep it from then on.
            returnItem.imtePressDelegate_ = OnItemPress;
            returnItem.SetOptionAsset(optionAsset_);
        }
        return returnItem;
    }
   
    // 表示の前処理.
    protected override void OpenSetup()
    {
        base.OpenSetup();

        if (uiScroll_)
        {
            // The scroll view stays hidden until _ShowScrollView turns it on after the cells are
            // placed.
            uiScroll_.gameObject.SetActive(false);
        }

        if (dropItemTextTween_)
        {
            dropItemTextTween_.Skip(false);
        }

        this.scrollBarDrop_.value = 0.0f;
    }
    
    //! アニメーション終了.
    public override void OnAnimationFinish(CmpUITweenControl _uiControl)
    {
        base.OnAnimationFinish(_uiControl);
        // Any state other than Close at the end of an animation counts as open.
        if (state_ == CmpUIWindow.State.Close)
        {
            // Moves the closed window to y = 1000 and returns its cells before isOpen_ is cleared,
            // so a later Setting waits for the next open.
            this.transform.localPosition = new Vector3(0, 1000f, 0);
            SetRecycleItem();
            isOpen_ = false;
        }
        else
        {
            isOpen_ = true;
        }
    }

    IEnumerator     _ShowScrollView()
    {
        yield return 0;
        // ScrollViewを表示.
        if (uiScroll_)
        {
            uiScroll_.gameObject.SetActive(true);
        }

        yield return 0;
        // itemをloadする.
        if (useItemList_ != null)
        {
            foreach (CmpAreaDropItem item in useItemList_)
            {
                // Cells start loading their icons one frame after the view becomes active.
                item.StartLoading();
            }
        }

        yield return 0;
        uiScroll_.ResetPosition();
    }

    // 終了時の前処理.
	protected	override void CloseSetup()
	{
        base.CloseSetup();

        if (uiScroll_)
        {
            uiScroll_.gameObject.SetActive(false);
        }
            
    }
    // 表示しているときの処理.
    protected override void ViewSetup()
    {
        base.ViewSetup();
        this.windowUISprite_.transform.localScale = Vector3.one;
    }

    //	Itemをリサイクルボックスに回収.
    void	SetRecycleItem()
	{
		if (useItemList_ != null) 
        {
			for (int i = 0; i < useItemList_.Count; ++i) 
            {
                // All cells are reparented first; the loop below then hides each one and moves it
                // from the used list to the pool, front first.
                useItemList_[i].transform.parent = recyclingBox_;
            }
			while( useItemList_.Count > 0) 
            {
				CmpAreaDropItem item = useItemList_ [0];
				item.SetVisible (false);
				useItemList_.Remove (item);
				if (recyclingItemList_ != null) 
                {
					recyclingItemList_.Add (item);
				}
			}
		}
    }

    // Closeボタンを押した処理.
    public void OnCloseButton()
    {
        Close();
    }

    //! AreaItem選択時のコールバック.
    public void OnItemPress( bool _isDown , GameObject _itemObj , string _text)
    {
        if (_isDown)
        {
            // The label is moved to the cell's world x and y, keeping its own z, then raised 64
            // local units.
            Vector3 textPos = this.dropItemTextObj_.transform.position;
            Vector3 itemPos = _itemObj.transform.position;
            TraceLogUtility.Log("target " + itemPos);
            textPos.x = itemPos.x;
            textPos.y = itemPos.y;
            TraceLogUtility.Log("pos " + textPos + "  : "+ dropItemTextObj_.transform.position);
            this.dropItemTextObj_.transform.position = textPos;
            Vector3 localPos = this.dropItemTextObj_.transform.localPosition;
            localPos.y += 64.0f;
            this.dropItemTextObj_.transform.localPosition = localPos;

            this.dropItemLabel_.text    = _text;
            this.dropItemTextTween_.Play(true);
        }
        else
        {
            // On release the same tween is played with false.
            dropItemTextTween_.Play(false);
        }
    }
}
