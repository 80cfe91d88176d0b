/*
 * Shows one page of present-box or present-history entries as list items under the "Scroll
 * View/Grid" child, and reports back through endSetDataDelegate_. SetData clears the old items and
 * starts SetPresentData or SetHistoryData. Those fetch a server page through _GetPresents or
 * _GetPresentsHistory when asked, keep its entries in presentData_, and take the half that belongs
 * to the display page; they then load unit sprites through _LoadUnit and build the items in
 * CreateItem. CreateDictionary and SetBaseScene must run first, because unitAssetList_ is read
 * without a null check and cmpBaseScene_ drives the loading and error dialogs. _FirstDataLoad and
 * _FirstDataLoadHistory fetch the first page only for its counts, while ChangeData,
 * SetCheckPageItem and the getters work on the items built last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using API;

public class CmpPresentBoxScrollView : MonoBehaviour {
    /// <summary>
    /// Invoked at the end of SetPresentData and SetHistoryData with prePage_, and must be assigned
    /// before SetData runs.
    /// </summary>
    public EndSetData endSetDataDelegate_;
    public GameObject prePresentItem_;
    public GameObject presentNoneText_;

    private CmpBaseScene cmpBaseScene_;

    /// <summary>
    /// Cache of loaded unit assets keyed by image name, filled by _LoadUnit and read by CreateItem;
    /// it stays null until CreateDictionary runs.
    /// </summary>
    private Dictionary<string, UnitAsset> unitAssetList_;

    private UnitOptionAsset unitOptionAsset_;

    /// <summary>
    /// CmpPresentItem components built by the last CreateItem call; it is cleared at the start of
    /// each SetData.
    /// </summary>
    private ArrayList presentItemList_;

    /// <summary>
    /// Value of "per_page" from the last successful response; it is kept unchanged when a page is
    /// shown without fetching.
    /// </summary>
    private int prePage_ = 0;

    /// <summary>
    /// Every entry returned by the last fetched server page. One server page covers two display
    /// pages, so a call with _connect false reuses these entries.
    /// </summary>
    private ArrayList presentData_;

    void Start() {
    }
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Clears and drops the three collections so their entries are no longer referenced from this
    /// component.
    /// </summary>
    void OnDestroy() {
        if(unitAssetList_ != null) {
            unitAssetList_.Clear();
            unitAssetList_ = null;
        }
        if(presentData_ != null) {
            presentData_.Clear();
            presentData_ = null;
        }
        if (presentItemList_ != null) {
            presentItemList_.Clear();
            presentItemList_ = null;
        }
    }

    public delegate void EndSetData(int _prePage);
    /// <summary>
    /// When old items exist, it destroys them and waits one frame, because Destroy only takes
    /// effect at the end of the frame; otherwise they would still be children of the grid when the
    /// new items are added and repositioned.
    /// </summary>
    public IEnumerator SetData(int _numPage, PresentBoxData.TopTab _topTab, bool _history, UnitOptionAsset _unitOptionAsset, bool _connect, UIAtlas _atlas ) {
        if (presentData_ == null) {
            presentData_ = new ArrayList();
        }

        if (presentItemList_ == null) {
            presentItemList_ = new ArrayList();
        } else {
            presentItemList_.Clear();
        }

        //前の項目は全て削除しておく
        var children = this.transform.FindChild("Scroll View/Grid").GetComponentsInChildren<CmpPresentItem>();
        if(children.Length != 0) {
            for(int i = 0; i < children.Length;i++) {
                Destroy(children[i].gameObject);
            }
            // The frame is skipped when the grid is already empty, so the fill then starts in the
            // same frame.
            yield return null;
        }

        unitOptionAsset_ = _unitOptionAsset;

        CmpTouchManager.SetTouchable(true);

        // The fill runs as its own coroutine, so SetData ends before any data arrives; completion
        // is signalled only through endSetDataDelegate_.
        if (!_history) {
            //通常の表示
            StartCoroutine(SetPresentData(_numPage, _topTab,_connect,_atlas));
        } else {
            //履歴の表示
            StartCoroutine(SetHistoryData(_numPage,_connect,_atlas));
        }
        
    }

    /// <summary>
    /// プレゼントのデータを設定していく
    /// </summary>
    /// <param name="_numPage"></param>
    /// <returns></returns>
    private IEnumerator SetPresentData(int _numPage, PresentBoxData.TopTab _topTab, bool _connect, UIAtlas _atlas) {
        // The flag is used for two waits: first for the server response, then, after a reset, for
        // unit loading and item creation.
        bool isConnect = false;
        //設定するデータ
        API.PresentData[] presents = null;

        int page = 0;
        //API側の都合で、２ページごとに同じ情報が返ってくる
        if (_numPage > 1) {
            // Two display pages share one server page: _numPage 0 and 1 map to page 0, 2 and 3 to
            // page 1, and 4 and 5 to page 2.
            page = _numPage / 2;
        }

        TraceLogUtility.Log(_numPage + " -> " + page + " :" + _connect.ToString());

        //通信を行うのなら
        if (_connect) {
            //最初のページなら、データは初期化しておく
            presentData_.Clear();
            //通信を行う
            StartCoroutine(_GetPresents(
                (API.PresentData[] _presents, int _totalCount, int _prePage) => {
                    // Runs only on a successful response. After a failure _GetPresents shows an
                    // error dialog instead, so the wait loop below keeps yielding until a retry
                    // succeeds.
                    if (_presents != null) {
                        for(int i = 0; i < _presents.Length; i++) {
                            presentData_.Add(_presents[i]);
                        }
                    }
                    //１ページのアイテム数を設定しておく
                    prePage_ = _prePage;
                    //データ処理を止めさせる
                    isConnect = true;
                }, page, _topTab, false, false));
        } else {
            // Without a fetch, the entries already in presentData_ from the earlier call are
            // reused.
            isConnect = true;
        }

        while(!isConnect) {
            yield return 0;
        }
        // Reset so the same flag can signal the end of unit loading below.
        isConnect = false;

        ArrayList list = new ArrayList();

        // Even display pages, 0 included, take the first maxPageItem_ entries and odd pages take
        // the rest; for example, _numPage 3 maps to server page 1 and keeps entries from index
        // maxPageItem_ onward.
        for (int i = 0; i < presentData_.Count; i++) {
            //page == 0が入っているのは、一度にとれる件数が100件であり、
            //次のページへ進んでいないものは要素数が100以下である必要がある。
            if (_numPage == 0 || _numPage % 2 == 0) {
                if (i < CmpPresentBoxSceneMain.maxPageItem_) {
                    list.Add(presentData_[i]);
                }
            }  else {
                if (i >= CmpPresentBoxSceneMain.maxPageItem_) {
                    list.Add(presentData_[i]);
                }
            }
        }
        presents = CommonUtility.ListToArray<API.PresentData>(list);

        //設定するデータがあれば設定開始
        if (presents != null && presents.Length != 0) {
            //ユニットをロードしておく
            LoadUnit(
                () => {
                    // Items are created only after every needed unit asset is cached, so
                    // CreateItem can read the sprites from unitAssetList_.
                    CreateItem(presents,_atlas);
                    isConnect = true;
                }, presents);
        } else {
            // With nothing to show, the empty-list label is activated and its text is chosen by
            // tab, the Other tab getting a different message from the rest.
            presentNoneText_.SetActive(true);

            string text = "ユニットはいません";
            if(_topTab == PresentBoxData.TopTab.Other) {
                text = "アイテムはありません";
            }
            presentNoneText_.GetComponent<UILabel>().text = text;
            
            isConnect = true;
        }

        while (!isConnect) {
            yield return 0;
        }
        endSetDataDelegate_(prePage_);
    }

    /// <summary>
    /// 履歴の場合のデータを設定していく
    /// </summary>
    /// <param name="_numPage"></param>
    /// <returns></returns>
    public IEnumerator SetHistoryData(int _numPage,bool _connect,UIAtlas _atlas) {
        // Same flow as SetPresentData, but through _GetPresentsHistory and with no tab argument.
        bool isConnect = false;
        //設定するデータ
        API.PresentData[] presents = null;

        int page = 0;
        //API側の都合で、２ページごとに同じ情報が返ってくる
        if (_numPage > 1) {
            page = _numPage / 2;
        }

        TraceLogUtility.Log("history " + _numPage + " -> " + page + " :" + _connect.ToString());

        //通信を行うのなら
        if (_connect) {
            //最初のページなら、データは初期化しておく
            presentData_.Clear();
            //通信を行う
            StartCoroutine(_GetPresentsHistory(
                (API.PresentData[] _presents, int _totalCount, int _prePage) => {
                    if (_presents != null) {
                        for (int i = 0; i < _presents.Length; i++) {
                            presentData_.Add(_presents[i]);
                        }
                    }
                    //１ページのアイテム数を設定しておく
                    prePage_ = _prePage;
                    //データ処理を止めさせる
                    isConnect = true;
                }, page,false,false));
        } else {
            isConnect = true;
        }

        while (!isConnect) {
            yield return 0;
        }
        isConnect = false;

        ArrayList list = new ArrayList();

        for (int i = 0; i < presentData_.Count; i++) {
            //page == 0が入っているのは、一度にとれる件数が100件であり、
            //次のページへ進んでいないものは要素数が100以下である必要がある。
            if (_numPage == 0 || _numPage % 2 == 0) {
                if (i < CmpPresentBoxSceneMain.maxPageItem_) {
                    list.Add(presentData_[i]);
                }
            } else {
                if (i >= CmpPresentBoxSceneMain.maxPageItem_) {
                    list.Add(presentData_[i]);
                }
            }
        }
        presents = CommonUtility.ListToArray<API.PresentData>(list);

        //設定するデータがあれば設定開始
        if (presents != null && presents.Length != 0) {
            //ユニットをロードしておく
            LoadUnit(
                () => {
                    CreateItem(presents,_atlas);
                    isConnect = true;
                }, presents);
        } else {
            // Only the label is shown here; its text stays whatever was set before.
            presentNoneText_.SetActive(true);
            isConnect = true;
        }

        while (!isConnect) {
            yield return 0;
        }
        endSetDataDelegate_(prePage_);
    }

    /// <summary>
    /// Receives the entries, "total_count" and "per_page" of one successful response.
    /// </summary>
    public delegate void GetPresentLoaded(API.PresentData[] _presents, int _totalCount, int _perPage);
    /// <summary>
    /// プレゼント通信を行う
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_numPage"></param>
    /// <returns></returns>
    public IEnumerator _GetPresents(GetPresentLoaded _load,int _numPage,PresentBoxData.TopTab _topTab, bool _totalCount, bool _connect) {
        //データを取得してくる
        API.PresentData[] presents = null;
        // Both defaults are replaced from the response before _load is called, so _load never sees
        // them.
        int totalCount = -1;
        int prePage = 0;

        // Every call in this class passes false here except the retry, so the loading dialog
        // appears only on retries.
        if (_connect) {
            cmpBaseScene_.ShowLoadingDialog();
        }
        // The request is asynchronous: this coroutine yields one frame and ends without waiting,
        // and results reach the caller only through _load. The tab is sent as its enum value plus
        // one, so the first TopTab value goes out as 1.
        API.Connector.instance.GetPresents(
            (API.Response _res) => {

                //成功していれば
                if (_res.isSuccess()) {
                    presents = _res.ReadPresents();
                    totalCount = _res.json_.GetInt("total_count");
                    prePage = _res.json_.GetInt("per_page");
                    _load(presents,totalCount,prePage);
                } else {
                    // On failure the loading dialog is closed and the error dialog is attached to
                    // the "UI Root" object. A positive answer restarts the request with _connect
                    // true; _load is never called for the failed attempt.
                    cmpBaseScene_.DismissLoadingDialgog(null);
                    GameObject uiRoot = GameObject.Find("UI Root");
                    API.Connector.instance.LaunchError(_res,uiRoot, 
                                                       (Dialog.DialogButtonType _type) => {
                        //リトライするかどうか確認した後に、リトライする場合は実行する
                        if(_type == Dialog.DialogButtonType.Positive) {
                            StartCoroutine(_GetPresents(_load,_numPage,_topTab,_totalCount,true));
                        }
                    }, false);
                }
            }, _numPage, (int)_topTab + 1, _totalCount);
        yield return 0;
    }

    /// <summary>
    /// プレゼントの履歴通信を行う
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_numPage"></param>
    /// <returns></returns>
    private IEnumerator _GetPresentsHistory(GetPresentLoaded _load, int _numPage,bool _totalCount, bool _connect) {
        //データを取得してくる
        API.PresentData[] presents = null;
        int totalCount = -1;
        int prePage = 0;

        if (_connect) {
            cmpBaseScene_.ShowLoadingDialog();
        }
        // Same request and retry handling as _GetPresents, for the history list and without a tab.
        API.Connector.instance.GetPresentsHistory(
            (API.Response _res) => {

                //成功していれば
                if (_res.isSuccess()) {
                    presents = _res.ReadPresents();
                    totalCount = _res.json_.GetInt("total_count");
                    prePage = _res.json_.GetInt("per_page");
                    _load(presents,totalCount,prePage);
                } else {
                    cmpBaseScene_.DismissLoadingDialgog(null);
                    GameObject uiRoot = GameObject.Find("UI Root");
                    API.Connector.instance.LaunchError(_res,uiRoot, 
                                                       (Dialog.DialogButtonType _type) => {
                        //リトライするかどうか確認した後に、リトライする場合は実行する
                        if(_type == Dialog.DialogButtonType.Positive) {
                            StartCoroutine(_GetPresentsHistory(_load,_numPage,_totalCount,true));
                        }
                    }, false);
                }
            }, _numPage,_totalCount);
        yield return 0;
    }

    public delegate void FirstLoaded(Dictionary<PresentBoxData.TopTab,int> _totalCount,int _prePage);
    /// <summary>
    /// Fetches server page 0 for each TopTab value in turn, asking for the total count, and
    /// collects one total per tab; prePage is kept only from the tab equal to _nowTab.
    /// </summary>
    public IEnumerator _FirstDataLoad(FirstLoaded _load, PresentBoxData.TopTab _nowTab) {
        int isConnect = 0;
        // Casting i to TopTab matches each tab only when the enum values run from 0 to maxTab - 1.
        int maxTab = CommonUtility.GetEnumLength<PresentBoxData.TopTab>();
        Dictionary<PresentBoxData.TopTab, int> totalCount = new Dictionary<PresentBoxData.TopTab, int>();
        int prePage = 0;
        //一つずつデータを取得する
        for (int i = 0; i < maxTab; i++) {
            PresentBoxData.TopTab tab = (PresentBoxData.TopTab)i;
            //通信を行う
            StartCoroutine(_GetPresents(
                (API.PresentData[] _presents, int _totalCount, int _prePage) => {
                    // tab is declared inside the loop, so each callback captures its own tab
                    // value.
                    if(_nowTab == tab) {
                        prePage = _prePage;
                    }
                    totalCount[tab] = _totalCount;
                    
                    isConnect++;
                },0,tab,true,false));
            // Waits for this tab's response before starting the next request, so the requests run
            // one at a time.
            while(isConnect <= i) {
                yield return 0;
            }
        }

        while(isConnect < maxTab) {
            yield return 0;
        }
        _load(totalCount,prePage);
        yield break;
    }

    public delegate void FirstLoadedHistory(int _totalCount,int _prePage);
    /// <summary>
    /// 一番最初に行う処理
    /// </summary>
    /// <returns></returns>
    public IEnumerator _FirstDataLoadHistory(FirstLoadedHistory _load) {
        //一つずつデータを取得する
        bool isConnect = false;
        // Only the counts from the history page-0 response are used and its entries are ignored;
        // both defaults are replaced before _load runs.
        int totalCount = -1;
        int prePage = 0;
        //通信を行う
        StartCoroutine(_GetPresentsHistory(
            (API.PresentData[] _presents, int _totalCount, int _prePage) => {
                prePage = _prePage;
                totalCount = _totalCount;
                isConnect = true;
            }, 0, true,false));
        while (!isConnect) {
            yield return 0;
        }

        _load(totalCount, prePage);
    }

    public delegate void LoadedDelegate();
    /// <summary>
    /// ユニットデータをロードする
    /// </summary>
    /// <param name="_present"></param>
    private void LoadUnit(LoadedDelegate _loded, API.PresentData[] _present) {
        // Starts _LoadUnit and returns at once; _loded runs after every needed asset has been
        // handled.
        StartCoroutine(_LoadUnit(_loded, _present));
    }
    /// <summary>
    /// ユニットをロードしていく
    /// </summary>
    /// <param name="_presents"></param>
    private IEnumerator _LoadUnit(LoadedDelegate _loded, API.PresentData[] _present) {
        // Master unit data is keyed by unit id and used to find each unit's image name; one frame
        // is yielded after loading it.
        Dictionary<int, MasterUnitData> allUnit = MasterUnitData.Load();
        yield return 0;

        // Non-unit rewards, ids missing from the master data and image names already cached are
        // skipped, so each image is loaded at most once even when several presents share it.
        for (int i = 0; i < _present.Length;i++ ) {
            bool ret = false;
            //ユニットでなければIDを取得しない
            if (_present[i].reward_.type_ != RewardData.TYPE.Unit) {
                continue;
            }
            //表示されているユニット一覧の中にIDがなければ調べない
            if (!allUnit.ContainsKey(_present[i].reward_.id_)) {
                continue;
            }
            string imgName = allUnit[_present[i].reward_.id_].imgName_;
            //既に存在しているデータの場合はロードしない
            if (unitAssetList_.ContainsKey(imgName)) {
                continue;
            }
            //ロードを行う
            UnitAsset.Load(imgName, 
                        (UnitAsset _data) => {
                            // The icon and front sprites are read before the bundle is closed, and
                            // the asset is cached only on success.
                            if(_data.isSuccess()) {
                                _data.ReadIconSprite();
                                _data.ReadFrontSprite();
                                _data.CloseBundle();

                                unitAssetList_.Add(imgName, _data);
                            }
                            ret = true;
                        });
            //ロードできる状態になるまで待機する
            while (!ret) {
                yield return 0;
            }
        }

        _loded();
    }

    /// <summary>
    /// プレゼントボックスアイテムを生成する
    /// </summary>
    /// <param name="_present"></param>
    private void CreateItem(API.PresentData[] _presents,UIAtlas _atlas) {
        presentNoneText_.SetActive(false);

        Dictionary<int, MasterUnitData> unitData = MasterUnitData.Load();
        for (int i = 0; i < _presents.Length; i++) {
            GameObject item = NGUITools.AddChild(this.transform.FindChild("Scroll View/Grid").gameObject, prePresentItem_);
            CmpPresentItem present = item.GetComponent<CmpPresentItem>();

            if (_presents[i].reward_.type_ == RewardData.TYPE.Unit) {
                Sprite iconImage = null;
                Sprite frontImage = null;

                // Unit rewards whose id or image is not found get null sprites, and other reward
                // types always get null sprites.
                if (unitData.ContainsKey(_presents[i].reward_.id_)) {
                    string imgName = unitData[_presents[i].reward_.id_].imgName_;
                    if (unitAssetList_.ContainsKey(imgName)) {
                        UnitAsset data = unitAssetList_[imgName];

                        iconImage = data.GetIconSprite();
                        frontImage = data.GetFrontSprite();
                    }
                }

                present.SetData(_presents[i], iconImage, frontImage, _atlas);
            } else {
                present.SetData(_presents[i], null, null, _atlas);
            }
            item.name = "PresentItem" + i.ToString();

            // y is the count minus the index, so three presents get 3, 2 and 1 before Reposition
            // lays out the grid.
            item.transform.localPosition = new Vector3(0, _presents.Length - i, 0);

            presentItemList_.Add(present);
        }

        // Reposition runs once, after all items are added, so the grid lays them out together.
        this.transform.FindChild("Scroll View/Grid").GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Builds a flag for each built item that is true when its reward meets the limits below, and
    /// passes it with _tapButton to the item's ChangeData. Null or destroyed entries are skipped.
    /// </summary>
    public void ChangeData(PresentBoxData.SubTab _tapButton, int _myNumUnit, API.UserStatusData _userData, Dictionary<int,int> _myMaterial, Dictionary<int,int> _myFitment) {
        CmpPresentItem[] items = CommonUtility.ListToArray<CmpPresentItem>(presentItemList_);
        for (int i = 0; i < items.Length; i++) {
            bool flag = false;

            if (items[i] == null) {
                continue;
            }

            RewardData reward = items[i].presentData.reward_;
            //ユニット
            switch (reward.type_) {
                case RewardData.TYPE.Unit:
                    // Units: the flag is set when the owned count already reaches MaxUnit.
                    flag = UserDataManager.instance.MaxUnit <= _myNumUnit;
                    break;
                // Material and fitment compare the owned count with 999; an id that is not owned
                // leaves the flag false.
                case RewardData.TYPE.Material:
                    if (_myMaterial.ContainsKey(reward.id_)) {
                        flag = 999 <= _myMaterial[reward.id_];
                    }
                    break;
                case RewardData.TYPE.Fitment:
                    if (_myFitment.ContainsKey(reward.id_)) {
                        flag = 999 <= _myFitment[reward.id_];
                    }
                    break;
                // Gold and food add the reward volume before comparing; for example, money 900
                // with volume 200 against MaxGold 1000 gives 1100 > 1000, so the flag is true.
                case RewardData.TYPE.Gold:
                    flag = UserDataManager.instance.MaxGold < (_userData.money_ + reward.volume_);
                    break;
                case RewardData.TYPE.Food:
                    flag = UserDataManager.instance.MaxFood < (_userData.food_ + reward.volume_);
                    break;
                // Stone and construction material compare only the current amount, while friend
                // points add the volume and compare with 10000. Types not listed keep the flag
                // false.
                case RewardData.TYPE.Stone:
                    flag = 99999999 <= _userData.sstone_;
                    break;
                case RewardData.TYPE.FriendPoint:
                    flag = 10000 < (_userData.friend_point_ + reward.volume_);
                    break;
                case RewardData.TYPE.ConstructionMaterial:
                    flag = 99999999 <= _userData.facilitySutff_;
                    break;
            }
            items[i].ChangeData(_tapButton, flag);
        }
    }

    public CmpPresentItem[] GetPageItem() {
        // Returns an array of the items from the last build, in build order.
        CmpPresentItem[] items = CommonUtility.ListToArray<CmpPresentItem>(presentItemList_);
        return items;
    }

    /// <summary>
    /// Returns the items whose check_ object is active in the hierarchy, in build order.
    /// </summary>
    public CmpPresentItem[] GetCheckPageItem() {
        CmpPresentItem[] items = CommonUtility.ListToArray<CmpPresentItem>(presentItemList_);
        List<CmpPresentItem> list = new List<CmpPresentItem>();
        for(int i = 0; i < items.Length ;i++) {
            if(items[i].check_.activeInHierarchy) {
                list.Add(items[i]);
            }
        }
        
        CmpPresentItem[] ret = list.ToArray();

        list.Clear();
        list = null;

        return ret;
    }

    /// <summary>
    /// 全てチェックが入っているかを確認する
    /// </summary>
    /// <returns></returns>
    public bool GetAllCheckPageItem() {
        CmpPresentItem[] items = CommonUtility.ListToArray<CmpPresentItem>(presentItemList_);
        List<CmpPresentItem> list = new List<CmpPresentItem>();
        for (int i = 0; i < items.Length; i++) {
            if (items[i].check_.activeInHierarchy) {
                list.Add(items[i]);
            }
        }

        // An empty page counts as all checked, since 0 equals 0.
        bool ret = items.Length == list.Count;
        
        list.Clear();
        list = null;

        return ret;
    }
    
    /// <summary>
    /// 指定したチェックと状態と違う場合はチェックボックスを反対にする
    /// </summary>
    /// <param name="_check"></param>
    public void SetCheckPageItem(bool _check) {
        // Calls TapCheckBox(false) only for items whose check_ state differs from _check.
        CmpPresentItem[] items = CommonUtility.ListToArray<CmpPresentItem>(presentItemList_);
        for (int i = 0; i < items.Length; i++) {
            if (_check != items[i].check_.activeInHierarchy) {
                items[i].TapCheckBox(false);
            }
        }
    }

    /// <summary>
    /// Later calls keep the existing cache, so assets loaded for earlier pages are reused.
    /// </summary>
    public void CreateDictionary() {
        if (unitAssetList_ == null) {
            unitAssetList_ = new Dictionary<string, UnitAsset>();
        }
    }

    ///<summary>
    ///カメラにくっついているBaseSceneスクリプトのセット
    ///</summary>
    public void SetBaseScene(CmpBaseScene _cmpBase) {
        // Used by _GetPresents and _GetPresentsHistory to show and dismiss the loading dialog.
        cmpBaseScene_ = _cmpBase;
    }

}
