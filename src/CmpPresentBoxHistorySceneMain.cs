/*
 * Shows a paged history list in a present box scroll view. _Start resets to page 0 and wires the
 * scroll view to this scene, then _firstLoad chains three asynchronous loads: the unit option
 * asset, the material icon atlas, and the scroll view's first history fetch, which reports the
 * totals that size the pager. Page 0 is then filled and the scene BGM starts. TapArrow moves
 * nowPage_ within 0..maxPage_-1 and refills the view through SetScrollData, which keeps a loading
 * dialog up until the scroll view's completion delegate fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpPresentBoxHistorySceneMain : CmpBaseScene
{
    public delegate void LoadEnd();

    public CmpPresentBoxScrollView scrollView_;
    public CmpPresentBoxPageNumber cmpPageNumber_;
    private UnitOptionAsset unitOptionAsset_;

    private int maxPage_;
    private int nowPage_;

    private UIAtlas materialAtlas_;

    public override void _Awake()
    {
    }

    public override void _Start()
    {
        nowPage_ = 0;
        scrollView_.CreateDictionary();
        scrollView_.SetBaseScene(this);
        StartCoroutine(_firstLoad());
    }

    public override void _OnDestroy()
    {
        materialAtlas_ = null;
    }

    public override void _Update()
    {
    }

    /// <summary>
    /// Each load starts inside the previous one's callback, so the history fetch only runs once the
    /// unit options and atlas are stored in the fields that SetScrollData later hands to the scroll
    /// view.
    /// </summary>
    private IEnumerator _firstLoad()
    {
        ShowLoadingDialog();
        yield return 0;

        bool isConnect = false;
        UnitOptionAsset.Load(
            delegate(UnitOptionAsset _data)
            {
                unitOptionAsset_ = _data;
                LoadMaterialIcon(delegate()
                    {
                        StartCoroutine(scrollView_._FirstDataLoadHistory(delegate(int _totalCount, int _prePage)
                            {
                                SetTotalNumPage(_totalCount, _prePage);
                                isConnect = true;
                            }));
                        
                    });
            }, true);

        // isConnect is only set by the history fetch callback, so this loop holds the loading
        // dialog until the page totals are known.
        while (!isConnect)
        {
            yield return 0;
        }

        yield return 0;
        DismissLoadingDialgog();
        // Yielding on the nested coroutine waits until page 0 is shown before the BGM plays.
        yield return StartCoroutine(SetScrollData(0, true));
        
        PlaySceneBGM();
    }

    public void LoadMaterialIcon(LoadEnd _load)
    {
        Singleton<MaterialIconManager>.instance.GetIconAtlas(
            delegate(UIAtlas _atlas)
            {
                materialAtlas_ = _atlas;
                if (_load != null)
                    _load();
            });
    }

    private IEnumerator SetScrollData(int _page, bool _connect)
    {
        ShowLoadingDialog();
        yield return 0;

        bool isConnectFin = false;
        StartCoroutine(scrollView_.SetData(_page, PresentBoxData.TopTab.Unit, true, unitOptionAsset_, _connect, materialAtlas_));
        // The completion delegate resets the inner scroll view to its start position and shows
        // nowPage_ in the pager before releasing the wait loop below.
        scrollView_.endSetDataDelegate_ = delegate(int _prePage)
            {
                scrollView_.transform.FindChild("Scroll View").GetComponent<UIScrollView>().ResetPosition();
                cmpPageNumber_.SetNumber(nowPage_);

                isConnectFin = true;
            };


        while (!isConnectFin)
        {
            yield return 0;
        }

        yield return 0;
        DismissLoadingDialgog();

    }

    /// <summary>
    /// Ceiling division of _totalCount by CmpPresentBoxSceneMain.maxPageItem_; _numPageItem only
    /// gates the work: -1 leaves maxPage_ unchanged and 0 keeps one page. With a page size of 10
    /// and 25 items: 25 / 10 = 2, remainder 5, so 3 pages. Zero items still give 1 page.
    /// </summary>
    public void SetTotalNumPage(int _totalCount, int _numPageItem)
    {
        if (_numPageItem != -1)
        {
            int pageCount = 1;
            TraceLogUtility.Log("total:" + _totalCount + ",pageItem:" + _numPageItem);
            if (_totalCount != 0 && _numPageItem != 0)
            {
                pageCount = (int)(_totalCount / (CmpPresentBoxSceneMain.maxPageItem_));
                if (_totalCount % (CmpPresentBoxSceneMain.maxPageItem_) != 0)
                    pageCount++;
            }

            TraceLogUtility.Log("maxPage:" + pageCount);

            maxPage_ = pageCount;
            cmpPageNumber_.maxPageNumber = maxPage_;
        }
    }

    /// <summary>
    /// ArrowTap
    /// </summary>
    /// <param name="_obj"></param>
    public void TapArrow(GameObject _obj)
    {
        // Next and Back step one page and clamp into 0..maxPage_-1; Last and First jump to an end
        // and always set isConnect.
        bool isConnect = false;
        int nextPage = nowPage_;
        if (_obj.name == "Next")
        {
            nextPage++;
            if (nextPage >= maxPage_)
            {
                nextPage = maxPage_ - 1;
            }
        }

        if (_obj.name == "Back")
        {
            nextPage--;
            if (nextPage < 0)
            {
                nextPage = 0;
            }
        }

        if (_obj.name == "Last")
        {
            nextPage = maxPage_ - 1;
            isConnect = true;
        }
        if (_obj.name == "First")
        {
            nextPage = 0;
            isConnect = true;
        }

        // Only a real page change refills the view. Without Last or First, isConnect comes from
        // the page being left: moving forward from an odd page or backward from an even page sets
        // it. For example, 1→2 and 2→1 set it, but 2→3 and 3→2 do not.
        if (nextPage != nowPage_)
        {
            if (nextPage > nowPage_)
            {
                if (nowPage_ == 1 || nowPage_ % 2 == 1)
                    isConnect = true;
            }
            else
            {
                if (nowPage_ == 0 || nowPage_ % 2 == 0)
                    isConnect = true;
            }

            nowPage_ = nextPage;
            StartCoroutine(SetScrollData(nowPage_, isConnect));
        }
    }

    public void TapBackButton()
    {
        Singleton<FadeManager>.instance.LoadLevel("PresentBoxScene");
    }

    public UnitOptionAsset unitOptionAsset
    {
        get
        {
            return unitOptionAsset_;
        }
    }

    public UIAtlas materialAtlas
    {
        get
        {
            return materialAtlas_;
        }
    }
}
