/*
 * Runs the home screen, driven by a state machine that _Update steps once per frame. It goes from
 * an optional login-bonus panel, through loading the home data, to an optional web-news panel and
 * then the interactive home view. _LoadHome starts a chain of coroutines, each fetching one piece
 * of server data (units and hunting party, user status and war phase, banners, presents, missions,
 * friend requests) and starting the next from its completion callback. When all have called back,
 * the red "new" markers are set and the party sprites load. A failed request shows an error dialog
 * whose positive button restarts the same loader with the same callback. The public methods are UI
 * handlers that change state_ or load another scene through the fade manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App;
using Dialog;
using SimpleJSON;

/// <summary>
/// Scene component whose per-frame work happens in _Update; the coroutines below write the fields
/// that _Update and the UI handlers read.
/// </summary>
public class CmpHomeScene : CmpBaseScene
{
    /// <summary>
    /// Touch input on this scroll view is switched off while loading or showing news and switched
    /// on in the HomeSetting state; _LoadUnitImage hands it the party, the loaded unit assets and
    /// the unit option data.
    /// </summary>
    public CmpHomePartyScrollView cmpPartyScroll_;
    //パーティキャラ情報
    public CmpHomeBannar cmpBannar_;
    //バナー
    public GameObject parentWindow_;
    //プリファブ生成親
    public GameObject preWebNews_;
    //ウェブニュース生成プリファブ
    public GameObject objMenu_;
    //メニューボタン
    public GameObject objMission_;
    //ミッションボタン
    public GameObject objLoginBonus_;
    //ログインボーナスウインドウ
    public GameObject objWeb_;
    //ウェブニュースウインドウ
    public GameObject warPanel_;
    //大戦ボタン
    public CmpHomeStatusBar cmpBar_food_;
    //食料ゲージ
    public CmpHomeStatusBar cmpBar_stone_;
    //精霊石ゲージ
    public CmpHomeStatusBar cmpBar_gold_;
    //ゴールドゲージ
    public CmpHomeStatusBar cmpBar_lv_;
    //傭兵団LVゲージ
    public CmpUIStamina cmpStamina_;
    //スタミナボタン
    public CmpHomeLoginWindow cmpHomeLoginWindow_;
    //ログインボーナス情報
    public GameObject debugButton_;
    //デバッグモード開始ボタン

    /// <summary>
    /// UI Root取得用
    /// </summary>
    private GameObject objUIRoot_;
    /// <summary>
    /// The four marker objects below are looked up by child path in _Awake and shown or hidden only
    /// by SetNewArrivals.
    /// </summary>
    private GameObject objNewPresent_;
    //受取BOX赤枠
    private GameObject objNewMenu_;
    //メニュー赤枠
    private GameObject objNewMission_;
    //ミッション赤枠
    private GameObject objFriendNotice_;
    //友軍申請赤枠
    private string newsInfoBody_ = string.Empty;
    //NEWS本文
    private Animator anim_Menu_;
    //メニュー用アニメ
    private Dictionary<string, UnitAsset> unitAssetList_;
    //ユニットグラ用リスト
    private         State               state_;
    //全体指標
    private         LoadState   loadingState_;
    //ロード指標
    private         bool        newsFlag_;
    //ニュース起動指標
    private         bool        newPresent_;
    //新着アイテム有無
    private         bool        clearMission_;
    //クリアミッション有無
    private         bool        isRequestFriends_;
    //友軍申請リスト有無
    private         bool        inWar_;
    //戦争中
    private         FadeManager         fadeManager_;
    //フェードマネージャ
    //取得データ受け取りリスト
    private         ConnectState[]              connectState_;
    /// <summary>
    /// Holds nine slots, either from the selected server deck or from GetFirstDeck; null entries
    /// are empty slots. _LoadUnitAssets sets it and _LoadUnitImage reads it.
    /// </summary>
    private         AllInOneUnitData[] partyUnitList_;

    /// <summary>
    /// ホーム画面シーケンス
    /// </summary>
    private enum State 
    {
        /// <summary>
        /// In _Update this state starts both the login-bonus coroutine and _LoadHome in the same
        /// frame, so home data loads while the bonus panel is on screen.
        /// </summary>
        FirstLoad, //最初に起動したときにログインボーナスのみ読み込み
        LoginBonus, //ログインボーナスタッチ
        HomeLoad,   //ホーム画面をロード
        HomeSetting,   //ホーム画面設定
        Home,       //ホーム画面表示
        NewsLoad,   //ニュースをロード
        News        //ニュース表示
    }
    /// <summary>
    /// ロードシーケンス
    /// </summary>
    private enum LoadState
    {
        /// <summary>
        /// The Loading value stops _Update from starting _LoadHome again on every frame while the
        /// coroutine is still running.
        /// </summary>
        None,       //何もしていない
        Loading,    //通信中(ロード)
        LoadEnd     //通信終了
    }
    /// <summary>
    /// 通信終了の判定
    /// </summary>
    private enum ConnectState
    {
        /// <summary>
        /// _LoadHome allocates four of these into connectState_ on its first run and keeps the
        /// array across later runs.
        /// </summary>
        Wait,       //待機
        Load,       //通信中
        Error,      //通信エラー
        End         //通信終了
    }

	/// <summary>
    /// ニュース終了後に中断した処理を実行するためのデリゲート
	/// </summary>
    public delegate void ClosedNewsDelegate();
	/// <summary>
    /// 取得完了時のデリゲート
	/// </summary>
    public delegate void LoadEnd();
	/// <summary>
    /// ユニット情報取得用デリゲート
	/// </summary>
    public delegate void UnitLoadedDelegate(AllInOneUnitData[] _units);

    /// <summary>
    /// The child paths below must exist under the given objects; if Transform.Find returns null,
    /// reading .gameObject throws and the scene cannot start.
    /// </summary>
    public override void _Awake()
    {
        fadeManager_ = Singleton<FadeManager>.instance;
        objUIRoot_ = GameObject.Find("UI Root");
        objNewMenu_ = objMenu_.transform.Find("New").gameObject;
        objNewPresent_ = objUIRoot_.transform.Find("right_menu/present/New").gameObject;
        objNewMission_ = objMission_.transform.Find("New").gameObject;
        objFriendNotice_ = objMenu_.transform.Find("friend/friend_notice").gameObject;
        anim_Menu_ = objMenu_.GetComponent<Animator>();

        // The debug entry button starts hidden; the Unity bool conversion skips this when the
        // field is not assigned.
        if (debugButton_) {
            debugButton_.SetActive(false);
        }

        PlaySceneBGM(1.0f);
    }


    /// <summary>
    /// Clears the unit asset dictionary and nulls each party slot so the destroyed scene no longer
    /// keeps references to this data.
    /// </summary>
    public override void _OnDestroy()
    {
        fadeManager_ = null;
        if (unitAssetList_ != null) {
            unitAssetList_.Clear();
            unitAssetList_ = null;
        }
        debugButton_ = null;
        if (partyUnitList_ != null) {
            for (int i = 0; i < partyUnitList_.Length; i++) {
                partyUnitList_[i] = null;
            }
            partyUnitList_ = null;
        }
    }

    /// <summary>
    /// Picks the first state. Pending login-bonus or hunt-friend data starts at FirstLoad with the
    /// bonus panel; otherwise the panel is hidden and loading goes straight to HomeLoad.
    /// </summary>
    public override void _Start()
    {
        string _os = "PC";
        _os = "Android";
        AppsFlyer.trackEvent("TestEventAtHome", _os);
        // Copied before _LoadLoginBonus resets Lb_Data to false, so news opens automatically only
        // on a visit that came with a login bonus.
        newsFlag_ = Singleton<UserDataManager>.instance.Lb_Data;
        if (Singleton<UserDataManager>.instance.Lb_Data || Singleton<UserDataManager>.instance.Login_HuntFriendData) {
            state_ = State.FirstLoad;
        } else {
            objLoginBonus_.gameObject.SetActive(false);
            state_ = State.HomeLoad;
        }
        // Shows the stamina already held in UserDataManager; StatusSet refreshes it once the
        // server status arrives.
        SetStamina();
        // All three war indicators stay hidden until _LoadHomeStatus calls SetWarState with the
        // server's war phase.
        SetWarStateAllHide();
        loadingState_ = LoadState.None;
        // Must exist before _LoadUnit runs, because that method checks the dictionary and adds to
        // it.
        unitAssetList_ = new Dictionary<string,UnitAsset>();
        // Touch is blocked here and only released when _Update reaches HomeSetting.
        if (cmpPartyScroll_) {
            cmpPartyScroll_.SetActionTouchPanel(false);
        }
        
        if (GoogleAnalyticsManager.Instance != null) {
            GoogleAnalyticsManager.Instance.LogScreen (GoogleAnalyticsManager.Screen.Home);
        }

    }

    /// <summary>
    /// Moves through the State values. FirstLoad waits on LoginBonus until TapLoginPanel sets
    /// HomeLoad. HomeLoad waits for LoadEnd, then goes to NewsLoad or HomeSetting. NewsLoad becomes
    /// News until the news window's close callback sets HomeSetting, which enables touch and
    /// settles on Home.
    /// </summary>
    public override void _Update()
    {
        switch (state_) {
        case State.FirstLoad:
            // Guards the start so the coroutines are launched only once, not on every frame spent
            // in FirstLoad.
            if (loadingState_ == LoadState.None) {
                loadingState_ = LoadState.Loading;
                objLoginBonus_.gameObject.SetActive(true);
                StartCoroutine(_LoadLoginBonus());
                // Because loadingState_ is already Loading here, HomeLoad later waits for this
                // same _LoadHome rather than starting a second one.
                StartCoroutine(_LoadHome());
            }
            break;
        case State.LoginBonus:
            //ログインボーナスタッチ待ち
            break;
        case State.HomeLoad:
            if (loadingState_ == LoadState.None) {
                loadingState_ = LoadState.Loading;
                //ホームセットアップ
                StartCoroutine(_LoadHome());
            } else if (loadingState_ == LoadState.LoadEnd) {
                // With newsFlag_ true, the home view opens only after the news window is closed.
                if (newsFlag_) {
                    state_ = State.NewsLoad;
                } else {
                    state_ = State.HomeSetting;
                }
            }
            break;
        case State.HomeSetting:
            // HomeSetting lasts a single frame: it enables touch and moves on to Home.
            cmpPartyScroll_.SetActionTouchPanel(true);
            state_ = State.Home;
            break;
        case State.Home:
            //ホーム画面操作待ち
            break;
        case State.NewsLoad:
            // NewsLoad lasts a single frame, so touch is blocked and _LoadLoginNews is started
            // only once per request.
            cmpPartyScroll_.SetActionTouchPanel(false);
            StartCoroutine(_LoadLoginNews());
            state_ = State.News;
            break;
        case State.News:
            break;
        }
    }

    /// <summary>
    /// ログインボーナス取得
    /// </summary>
    private IEnumerator _LoadLoginBonus()
    {
        // Builds the bonus panel text from data already held in UserDataManager; no server request
        // is made here.
        ShowLoadingDialog();
        yield return 0;
        
        bool            isConnectFin = false;
        int day = -1;
        string lbText = string.Empty;
        string friendText = string.Empty;

        if (Singleton<UserDataManager>.instance.Login_HuntFriendData) {
            // {0} is the number of hunts joined as an allied unit and {1} the points earned, both
            // read from UserDataManager.
            string def = "△{0}人の他ゴブリンの友軍として戦った報酬として\n{1}友軍ポイントを手に入れた！";
            friendText = string.Format(def, Singleton<UserDataManager>.instance.Login_HuntFriendCount, Singleton<UserDataManager>.instance.Login_HuntFriendPoint);
        }
        if (Singleton<UserDataManager>.instance.Lb_Data) {
            // day stays -1 and lbText stays empty when there is no login bonus, so the panel can
            // show only the friend reward.
            day = Singleton<UserDataManager>.instance.Lb_BonusLoginCount;
            // GetLoginItem returns an empty string for unknown types or ids, leaving only the
            // fixed text around it. For example, type 4 with volume 30 gives
            // "△報酬として、30ゴルドを手に入れた!".
            lbText = "△報酬として、" + GetLoginItem(Singleton<UserDataManager>.instance.Lb_ItemType, Singleton<UserDataManager>.instance.Lb_ItemId, Singleton<UserDataManager>.instance.Lb_ItemCount) + "手に入れた!";
        }
        cmpHomeLoginWindow_.SetText(day, lbText, friendText);
        // Resetting both flags makes any later entry into this scene start in HomeLoad instead of
        // showing the bonus again.
        Singleton<UserDataManager>.instance.Lb_Data = false;
        Singleton<UserDataManager>.instance.Login_HuntFriendData = false;
        isConnectFin = true;
        // Waits in LoginBonus until the player taps the panel and TapLoginPanel moves the state to
        // HomeLoad.
        state_ = State.LoginBonus;

        while (!isConnectFin) {
            yield return 0;
        }
        yield return 0;
        DismissLoadingDialgog(null);
    }

    /// <summary>
    /// ログインニュース取得
    /// </summary>
    private IEnumerator _LoadLoginNews()
    {
        // Logs the analytics event, then opens the news window. Its close callback returns the
        // state machine to HomeSetting, which re-enables touch on the party scroll.
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "メニュー>ニュース", "ニュースボタン押下", 1L);
        yield return 0;
        StartCoroutine(_CreateWebNews(
            delegate
            {
                state_ = State.HomeSetting;
            }
        ));
        state_ = State.News;
        // The login bonus panel is hidden once news opens, since the bonus step is over by then.
        objLoginBonus_.SetActive(false);
    }

    /// <summary>
    /// ホーム画面をロード(冒険パーティなど)
    /// </summary>
    private IEnumerator _LoadHome()
    {
        // Each loader in the nested chain starts the next one from its completion callback, so the
        // requests run one after another in the order shown. Every callback also increments
        // isConnectFin once.
        ShowLoadingDialog();
        yield return 0;
        int         isConnectFin = 0;

        if (connectState_ == null) {
            // Allocated only on the first run, so a later _LoadHome keeps the same array.
            connectState_ = new ConnectState[4];
        }

        //ユニット情報
        StartCoroutine(_LoadUnitAssets(delegate()
        {
            //ユーザー情報
            StartCoroutine(_LoadHomeStatus(delegate()
            {
                //バナー
                StartCoroutine(_LoadBannar(delegate()
                {
                    //アイテム
                    StartCoroutine(_LoadPresents(delegate()
                    {
                        //ミッション
                        StartCoroutine(_LoadMission(delegate()
                        {
                            //フレンド
                            StartCoroutine(_LoadFriend(delegate()
                            {
                                // The friend-request callback is the last of the six to run, so
                                // isConnectFin reaches 6 only after every loader has reported
                                // success.
                                isConnectFin++;
                            }));
                            isConnectFin++;
                        }));
                        isConnectFin++;
                    }));
                    isConnectFin++;
                }));
                isConnectFin++;
            }));
            isConnectFin++;
        }));

        //メニュー赤点処理終了待ち
        while (isConnectFin < 6) {
            yield return 0;
        }
        // The three flags were written by _LoadPresents, _LoadMission and _LoadFriend earlier in
        // the chain, so they are current here.
        SetNewArrivals(newPresent_, clearMission_, isRequestFriends_);

        //ウェブニュースの破棄
        CmpHomeWebNews cmpNews = objWeb_.GetComponentInChildren<CmpHomeWebNews>();
        // Removes any web news window left under objWeb_, so a reload does not stack a second one
        // on top.
        if (cmpNews) {
            Destroy(cmpNews.gameObject);
        }
        isConnectFin++;

        while (isConnectFin < 5) {
            yield return 0;
        }
        TraceLogUtility.Log("Home:LoadEnd");
        // Setting LoadEnd is what lets _Update leave the HomeLoad state.
        loadingState_ = LoadState.LoadEnd;
        yield return 0;
        DismissLoadingDialgog(null);
        // Party sprites load only after the loading dialog is gone, so the home screen is visible
        // while the images arrive.
        StartCoroutine(_LoadUnitImage());
    }

    /// <summary>
    /// 画面表示終了後にスプライトの読み込みを実行している
    /// </summary>
    private IEnumerator _LoadUnitImage()
    {
        //ゲームオブジェクトが実体化してからスプライトを取得に行く
        //重いのはパッチ作った時だけなのでアトラスのサイズバカ食ってもしょうがないのでこれで
        yield return 0;
        // LoadUnit calls back with null, so the callback reads partyUnitList_ from the field
        // instead of its _units parameter. The option asset is loaded next, and only then is the
        // scroll view filled.
        if (partyUnitList_!=null) {
            LoadUnit(
                delegate(AllInOneUnitData[] _units)
                {
                    //ユニットオプション設定ファイル読み込み
                    UnitOptionAsset.Load(delegate(UnitOptionAsset _data) {
                        cmpPartyScroll_.SetData(partyUnitList_, unitAssetList_, _data);
                    }, true);
                }
                , partyUnitList_);
        }
    }

    /// <summary>
    /// ユニット情報を取得する
    /// </summary>
    private IEnumerator _LoadUnitList(UnitLoadedDelegate _load)
    {
        // The coroutine returns after one frame; the result is delivered only through _load, after
        // the response has been parsed in a separate coroutine. On error, the positive button
        // reruns this whole method with the same _load; any other button leaves _load uncalled,
        // and its waiters keep waiting.
        AllInOneUnitData[] allUnits = null;
        Singleton<API.Connector>.instance.GetUnitList_server(delegate(API.Response _res) {
            if (_res.isSuccess()) {
                TraceLogUtility.Log("GetUnitList:ok");
                StartCoroutine(AllInOneUnitData.ParseCoroutine(_res.ReadUnits(true), delegate(AllInOneUnitData[] _result) {
                    allUnits = _result;
                    _load(allUnits);
                }));
            } else {
                Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate(Dialog.DialogButtonType _type) {
                    if (_type == Dialog.DialogButtonType.Positive) {
                        ShowLoadingDialog();
                        StartCoroutine(_LoadUnitList(_load));
                    }
                } ,false);
            }
        });
        yield return 0;
    }

    /// <summary>
    /// 冒険パーティのユニットの画像情報を要求する
    /// </summary>
    /// <param name="_load">呼び出し元に通信終了を通知する</param>
    private IEnumerator _LoadUnitAssets(LoadEnd _load)
    {
        // First waits for the full unit list, because the deck response is resolved against those
        // units.
        bool            res = false;
        AllInOneUnitData[] allUnits = null;
        StartCoroutine(_LoadUnitList(delegate(AllInOneUnitData[] _units) {
            allUnits = _units;
            res = true;
            }));
        while (!res) {
            yield return 0;
        }
        //冒険パーティの取得
        Singleton<API.Connector>.instance.GetHuntingParty_server(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                AllInOneUnitData[] party = null;
                API.DeckData[] decks = _res.ReadDeck(allUnits);
                // The saved party number defaults to 0 when nothing has been saved.
                int last_usedDeck_ = SaveDataManager.GetInstance().Get(SaveData.SD_INT.last_use_unit_party_num, 0);
                // Takes the deck whose deckId_ matches the saved number, skipping null decks. For
                // example, saved 2 with decks 1,2,3 picks deck 2, while saved 5 falls back to
                // decks[0]. With no decks at all, a default party is built from the unit list.
                if (decks.Length > 0) {
                    API.DeckData selectDeck = null;
                    for (int i = 0; i < decks.Length; i++) {
                        if (decks[i] == null) {
                            continue;
                        }
                        if (decks[i].deckId_ != last_usedDeck_) {
                            continue;
                        }       
                        selectDeck = decks[i];
                        break;
                    }
                    if (selectDeck == null) {
                        selectDeck = decks[0];
                    }
                    party = selectDeck.allInOneUnits_;
                } else {
                    //ユニットIDを取得
                    party = GetFirstDeck(allUnits);
                }
                // Assigned before _load so that _LoadUnitImage, started at the end of _LoadHome,
                // sees the party.
                partyUnitList_ = party;
                _load();
            }
            else
            {
                TraceLogUtility.Log ("GetHuntingParty: error");
                // A retry restarts the whole method, so the unit list is requested again as well.
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(DialogButtonType _type) {
                    if (_type == DialogButtonType.Positive)
                    {
                        ShowLoadingDialog();
                        StartCoroutine(_LoadUnitAssets(_load));
                    }
                }, false);
            }
        });
    }

    /// <summary>
    /// ユーザー情報を取得する
    /// </summary>
    private IEnumerator _LoadHomeStatus(LoadEnd _load)
    {
        bool res = false;
        // Waits until the user status has been fetched and StatusSet has applied it, because the
        // war phase read below comes from that data.
        yield return StartCoroutine(_LoadUserStatus());
        // Under the debug flag both arguments follow the war tutorial flag. Tutorial not done
        // gives (true, true), the inWar indicator; tutorial done gives (false, false), the
        // disabled preparation state.
        if (WarData.Debug_APPLE_APPLICATION) {
            SetWarState(!Singleton<UserDataManager>.instance.tutorial.War, !Singleton<UserDataManager>.instance.tutorial.War);
        } else {
            //出陣期間中の場合はfalse, 出陣期間中以外の場合はtrue
            bool isOpenPhase_ = (Singleton<UserDataManager>.instance.WarPhaseStatus == 1) ? true : false;
            //戦闘期間中の場合はfalse, 戦闘期間中以外の場合はtrue
            bool isGo = (Singleton<UserDataManager>.instance.WarPhaseStatus == 2) ? false : true;
            SetWarState(isOpenPhase_, isGo);
        }
        res = true;
        while (!res) {
            yield return 0;
        }
        _load();
    }

    /// <summary>
    /// バナー画像の読み込み
    /// </summary>
    private IEnumerator _LoadBannar(LoadEnd _load)
    {
        // Sorts notices by type. Type 1 supplies the news body and type 2 the gacha detail, each
        // taken from the notice with the highest id_. Type 3 becomes a banner when the current
        // time lies inside its availability window. Other types are ignored.
        bool            res                 = false;
        API.NoticeData[]    bannarArray = null;

        //バナー情報取得
        Singleton<API.Connector>.instance.GetNoticeList(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                // Starting at -1 lets the first notice of each type win; for type-1 ids 4 and 7,
                // the body of 7 is kept whatever their order.
                int infoIndex       = -1;
                int gatshaIndex     = -1;

                ArrayList noticeList    = new ArrayList();
                API.NoticeData[] notices = _res.ReadNotices();
                foreach (API.NoticeData notice in notices)
                {
                    if (notice == null) {
                        continue;
                    }
                    if (notice.type_ != 3)
                    {
                        if (notice.type_ == 1)
                        {
                            if (notice.id_ > infoIndex)
                            {
                                newsInfoBody_   = notice.body_;
                                infoIndex       = notice.id_;
                            }
                        }
                        else if (notice.type_ == 2)
                        {
                            if (notice.id_ > gatshaIndex)
                            {
                                Singleton<UserDataManager>.instance.GatshaDetailData    = notice;
                                gatshaIndex                                             = notice.id_;
                            }
                        }
                    }
                    else
                    {
                        // Both bounds are inclusive, because only a start later than now or an end
                        // earlier than now skips the notice.
                        if (notice.available_start_ > System.DateTime.Now) continue;
                        if (notice.available_end_ < System.DateTime.Now) continue;
                        noticeList.Add(notice);
                    }
                }

                bannarArray = CommonUtility.ListToArray<API.NoticeData>(noticeList);
                System.Array.Sort(bannarArray, new CmpHomeBannar.Sort_OrderNum());
                // Reversing after the sort shows the banners in the opposite of the Sort_OrderNum
                // comparer's order.
                System.Array.Reverse(bannarArray);

                //受取完了
                res = true;
            }
            else
            {
                Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate(DialogButtonType _type) {
                    if (_type == DialogButtonType.Positive) {
                        ShowLoadingDialog();
                        StartCoroutine(_LoadBannar(_load));
                    }
                }, false);
            }
        });
        // Blocks until this request succeeds; after an error only the retried coroutine started
        // from the dialog can call _load.
        while (!res) {
            yield return 0;
        }

        // Each banner bundle is loaded, its sprite taken and the bundle unloaded again, one banner
        // at a time.
        ArrayList bannarList    = new ArrayList();
        if (bannarArray != null)
        {
            string bundleName   = "home_banner/";

            //バナー情報取得
            foreach (API.NoticeData bannarData in bannarArray)
            {
                // body_ names the image when present: the weekday-hunting banner gets today's
                // day-of-week variant, and other banners use body_ as it is. If body_ is empty, or
                // the variant lookup gives an empty name, the name comes from
                // GetBannarName(info_flag_).
                int infoIndex   = bannarData.info_flag_;
                string imgName  = string.Empty;

                // body_に入っている文字列はバナー画像名やURLなどに使われている
                if (!string.IsNullOrEmpty(bannarData.body_))
                {
                    // 特殊なinfoタイプと、そうでないinfoタイプで、ドキュメント上の振る舞いが異なる
                    if (infoIndex == CmpHomeBannar.WeekDayHuntingIndex_)
                    {
                        // そのうえ、曜日狩猟は曜日のサフィックスが変わる
                        imgName = cmpBannar_.GetDayOfWeekBannarName(bannarData.body_, cmpBannar_.GetDayOfWeekIndex());
                    }
                    else
                    {
                        // その他はそのままbody_のバナー名を使うだけ
                        imgName = bannarData.body_;
                    }
                }
                if (string.IsNullOrEmpty(imgName))
                {
                    // 通常はinfoタイプで分岐した画像差し替えで処理される
                    imgName = cmpBannar_.GetBannarName(infoIndex);
                }

                //画像の取得
                Sprite bannarSprite = null;
                // Yields until the AssetManager has finished loading the bundle, so the sprite
                // lookup below finds it.
                yield return Singleton<AssetManager>.instance.StartCoroutine(Singleton<AssetManager>.instance.LoadCoroutine(bundleName + imgName));

                Dictionary<string, Sprite> list     = Singleton<AssetManager>.instance.GetMultipleSpriteFromBundle(bundleName + imgName, imgName);  //一時的にしか使わないので、このアトラスを保持しない
                // The sprite is looked up under the image name plus "_0"; for an image named "abc"
                // the key is "abc_0".
                string multipName                   = string.Format("{0}_0", imgName);

                if (list != null && list.ContainsKey(multipName)) {
                    bannarSprite    = list[multipName];
                }
                
                //アセット情報はいらないので破棄
                Singleton<AssetManager>.instance.UnloadAssetBundle(bundleName + imgName);

                // A missing sprite is only logged; the banner is still added with a null sprite so
                // its notice data stays in the list.
                if (bannarSprite == null) {
                    TraceLogUtility.Log("[!] null asset: " + bundleName + imgName + "/" + imgName);
                }                
                Bannar bannar = new Bannar(null, bannarSprite, bannarData);
                bannarList.Add(bannar);
            }
        }

        //バナー枚数が２枚の場合はスクロールしない仕様なので、もう２枚追加する
        if (bannarList.Count == 2) {
            Bannar bannar = (Bannar)bannarList[0];
            bannarList.Add(new Bannar(null, bannar.ui2DSprite_, bannar.noticeData_));
            
            bannar = (Bannar)bannarList[1];
            bannarList.Add(new Bannar(null, bannar.ui2DSprite_, bannar.noticeData_));
        }

        // With no banners the whole banner component is hidden; one banner, or three or more, are
        // passed on as they are.
        if (bannarList.Count == 0) {
            cmpBannar_.gameObject.SetActive(false);
        } else {
            cmpBannar_.SetData(CommonUtility.ListToArray<Bannar>(bannarList));
        }
        // The war tap handler is attached even when the banner component has been hidden.
        cmpBannar_.warTapDelegate_ = BannarTapWarButton;
        _load();
    }

    /// <summary>
    /// 受信プレゼントの有無
    /// </summary>
    private IEnumerator _LoadPresents(LoadEnd _load)
    {
        // newPresent_ becomes true when the server returns at least one present and false for an
        // empty list; the red marker is set from it later in SetNewArrivals.
        Singleton<API.Connector>.instance.GetPresents(delegate(API.Response _res) {
            if (_res.isSuccess()) {
                API.PresentData[] presents = _res.ReadPresents();
                if (presents.Length > 0) {
                    newPresent_ = true;
                } else {
                    newPresent_ = false;
                }
                _load();
            } else {
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(DialogButtonType _type) {
                    if (_type == DialogButtonType.Positive) {
                        ShowLoadingDialog();
                        StartCoroutine(_LoadPresents(_load));
                    }
                }, false);
            }
        }, 0, 0);
        yield return 0;
    }

    /// <summary>
    /// ミッション進行状況の取得
    /// </summary>
    private IEnumerator _LoadMission(LoadEnd _load)
    {
        Singleton<API.Connector>.instance.GetValidMissionList(delegate(API.Response _res) {
            if (_res.isSuccess()) {
                // Reset before the scan so a retry starts clean. It becomes true as soon as any
                // entry has status_ 2, and stays false for a null list.
                clearMission_ = false;
                API.MissionStatusList[] missionList = _res.ReadMissionStatusList();
                if (missionList != null) {
                    for (int i = 0; i < missionList.Length; i++) {
                        if (missionList[i].status_ == 2) {
                            clearMission_ = true;
                            break;
                        }
                    }
                }
                _load();
            } else {
                Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate(DialogButtonType _type) {
                    if (_type == DialogButtonType.Positive) {
                        ShowLoadingDialog();
                        StartCoroutine(_LoadMission(_load));
                    }
                }, false);
            }
        });
        yield return 0;
    }

    /// <summary>
    /// フレンドの申請確認
    /// </summary>
    private IEnumerator _LoadFriend(LoadEnd _load)
    {
        Singleton<API.Connector>.instance.GetFriendRequestList(delegate(API.Response _res) {
            if (_res.isSuccess()) {
                // Only the "requests" list of the response is read; a null or empty list leaves
                // the flag false, and a null _load is tolerated.
                isRequestFriends_ = false;
                API.FriendData[] requestFriends = _res.ReadFriends("requests");
                if (requestFriends != null && 0 < requestFriends.Length) {
                    isRequestFriends_ = true;
                }
                if (_load != null) {
                    _load();
                }
            } else {
                Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate(DialogButtonType _type) {
                    if (_type == DialogButtonType.Positive) {
                        ShowLoadingDialog();
                        StartCoroutine(_LoadFriend(_load));
                    }
                }, false);
            }
        });
        yield return 0;
    }

    /// <summary>
    /// ユーザー情報を取得する
    /// </summary>
    private IEnumerator _LoadUserStatus()
    {
        // Unlike the other loaders, a retry here is wrapped in _WaitCoroutine so this instance's
        // res is set when the retried call completes, letting _LoadHomeStatus carry on after an
        // error.
        bool    res = false;
        Singleton<API.Connector>.instance.GetUserStatus(delegate(API.Response _res) {
            if (_res.isSuccess()) {
                API.UserStatusData data = _res.ReadUserStatus();
                StartCoroutine(StatusSet(data,
                    delegate {
                    res = true;
                    }));
            } else {
                Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate(DialogButtonType _type) {
                    if (_type == DialogButtonType.Positive) {
                        ShowLoadingDialog();
                        StartCoroutine(_WaitCoroutine(_LoadUserStatus(), delegate {
                            res = true;
                        }));
                    }
                }, false);
            }
        }, API.UserStatusData.IS_GET_WAR_INFO);
        while (!res) {
            yield return 0;
        }
    }

    /// <summary>
    /// Runs _routine to the end as a nested coroutine, then calls _done; _done must not be null.
    /// </summary>
    private IEnumerator _WaitCoroutine(IEnumerator _routine, System.Action _done)
    {
        yield return StartCoroutine(_routine);
        _done();
    }

    /// <summary>
    /// 渡されたユニット情報からユニット画像と、単色化したユニット画像のファイルを読み込む
    /// </summary>
    private void LoadUnit(UnitLoadedDelegate _loded, AllInOneUnitData[] _units)
    {
        StartCoroutine(_LoadUnit(_loded, _units));
    }

    /// <summary>
    /// Loads units one at a time, waiting for each before starting the next. It skips null slots
    /// and any image name already in unitAssetList_, so units sharing a graphic load it only once,
    /// and assets kept from earlier calls are reused.
    /// </summary>
    private IEnumerator _LoadUnit(UnitLoadedDelegate _loded, AllInOneUnitData[] _units)
    {
        yield return 0;

        // ret is declared inside the loop, so every unit waits on its own completion flag.
        for (int i = 0; i < _units.Length; i++)
        {
            bool ret = false;
            if (_units[i] == null) continue;

            string imgName = _units[i].master_.imgName_;    //ユニットのグラフィック名

            if (unitAssetList_.ContainsKey(imgName)) {
                continue;
            }

            UnitAsset.Load(imgName, delegate(UnitAsset _data) {
                if (_data.isSuccess()) {
                    // After the front sprite has been read asynchronously the bundle is closed,
                    // and only then is the asset stored and the wait released.
                    StartCoroutine(_data.ReadFront2SpriteAsync((sprite) => {
                        _data.CloseBundle();
                        ret = true;
                        unitAssetList_.Add(imgName, _data);
                    }));
                } else {
                    // A failed load is still stored under its name, so the loop moves on and later
                    // calls skip that name instead of retrying it.
                    ret = true;
                    unitAssetList_.Add(imgName, _data);
                }
            });
            while (!ret)
            {
                yield return 0;
            }
        }

        // The callback always receives null; callers must read the units from their own state.
        _loded.Invoke(null);
    }

    /// <summary>
    /// ウェブニュースを生成する
    /// </summary>
    /// <param name="_closed">ウェブニュースを閉じた際の処理. 通信中などの場合はnull</param>
    private IEnumerator _CreateWebNews(ClosedNewsDelegate _closed)
    {
        // Adds the news prefab as a child of objWeb_ and opens a web view showing newsInfoBody_,
        // which _LoadBannar filled from the newest type-1 notice; it stays an empty string when
        // there is none.
        ShowLoadingDialog();
        yield return 0;
        bool            isConnectFin = false;

        GameObject      news        = NGUITools.AddChild(objWeb_, preWebNews_);
        CmpHomeWebNews  cmpNews     = news.GetComponent<CmpHomeWebNews>();
        // Closing the news window invokes _closed, which _LoadLoginNews uses to return the state
        // machine to HomeSetting.
        cmpNews.closedDelegate_ = delegate(){
            _closed.Invoke();
        };
        cmpNews.CreateWebView(newsInfoBody_);
        isConnectFin        = true;

        while (!isConnectFin) {
            yield return 0;
        }
        yield return 0;
        DismissLoadingDialgog(null);
    }

    /// <summary>
    /// ステータス（スタミナ・倉庫の食糧最大値・現在ストック数）を表示
    /// </summary>
    private IEnumerator StatusSet(API.UserStatusData _data, System.Action _action)
    {
        // Yields a frame between steps so the status update and each gauge refresh are spread over
        // several frames.
        yield return 0;

        TraceLogUtility.Log(_data.stamina_ + "");

        // Each gauge below is filled from UserDataManager after SetUserStatus(_data) has run.
        SetUserStatus(_data);
        yield return 0;

        if (cmpBar_food_) {
            cmpBar_food_.SetData(Singleton<UserDataManager>.instance.MaxFood, Singleton<UserDataManager>.instance.Food, true);
        }
        yield return 0;

        if (cmpBar_stone_) {
            cmpBar_stone_.SetData(0, Singleton<UserDataManager>.instance.SpiritStone, false);
        }
        yield return 0;

        if (cmpBar_gold_) {
            cmpBar_gold_.SetData(Singleton<UserDataManager>.instance.MaxGold, Singleton<UserDataManager>.instance.Gold, true);
        }
        yield return 0;

        if (cmpBar_lv_) {
            cmpBar_lv_.SetLevel();
        }

        // The stamina widget gets a link to this scene, a refreshed value and the add-stamina
        // handler only when it is assigned.
        if (cmpStamina_) {
            cmpStamina_.SetScene(this);
            SetStamina();
            cmpStamina_.staminaAddDelegate_ = OnStaminaAddClick;
        }
        // The callback from _LoadUserStatus runs last, so its waiter resumes only after every
        // gauge has been set.
        if (_action != null) {
            _action();
        }
    }

    /// <summary>
    /// The recovery time is 0 when stamina is at or above the maximum and Global.TimeStamina
    /// otherwise. For example, maximum 100 with stamina 100 gives 0, and stamina 40 gives
    /// Global.TimeStamina.
    /// </summary>
    private void SetStamina() {
        int stamina_MAX = Singleton<UserDataManager>.instance.MaxStamina;
        int stamina = Singleton<UserDataManager>.instance.Stamina;
        if (cmpStamina_ != null) {
            cmpStamina_.SetStamina(stamina_MAX, stamina, ((stamina >= stamina_MAX) ? 0 : Global.TimeStamina), 300, 1);
        }
    }

    /// <summary>
    /// 食料庫アイテム購入ダイアログ表示
    /// </summary>
    private void ShowStaminaChargeDialog() {
        // Opens the purchase dialog under parentWindow_, passing the current spirit stone count
        // and the shop button type from UserDataManager.
        if (cmpStamina_) {
            int spiritStoneCnt  = Singleton<UserDataManager>.instance.SpiritStone;   //現在の精霊石
            int shopStoneType   = Singleton<UserDataManager>.instance.StoneCountStamina;  //購入ボタンの種類
            cmpStamina_.ShowChargeDialog(parentWindow_, shopStoneType, spiritStoneCnt, null);
        }
    }

    /// <summary>
    /// Shows one indicator child and sets the war button sprite. In war and able to go: "inWar"
    /// with "f_war", button enabled. Not in war and able to go: "war" with "f_war", button enabled.
    /// Otherwise: "preparation" with "f_war_disable".
    /// </summary>
    private void SetWarState(bool _inWar, bool _isGoto) {
        // inWar_ is read later by the tap handlers to decide whether the level check applies.
        inWar_ = _inWar;
        if (_inWar && _isGoto) {
            SetWarStateVisible(warPanel_.transform.FindChild("inWar"), true);
            UISprite sprite = warPanel_.FindDeep("warButton").GetComponent<UISprite>();
            string spriteName = "f_war";
            sprite.spriteName = spriteName;

            //状態遷移のたびに状態遷移先画像をアトラス登録するわけではないので、
            //有効化時に遷移先画像に変更できるようにしておく
            UIButton button = warPanel_.FindDeep("warButton").GetComponent<UIButton>();
            button.normalSprite = spriteName;
            button.disabledSprite = spriteName;
            warPanel_.FindDeep("warButton").GetComponent<UIButton>().enabled = true;
        } else if (!_inWar && _isGoto) {
            SetWarStateVisible(warPanel_.transform.FindChild("war"), true);
            UISprite sprite = warPanel_.FindDeep("warButton").GetComponent<UISprite>();
            string spriteName = "f_war";
            sprite.spriteName = spriteName;

            UIButton button = warPanel_.FindDeep("warButton").GetComponent<UIButton>();
            button.normalSprite = spriteName;
            button.disabledSprite = spriteName;
            warPanel_.FindDeep("warButton").GetComponent<UIButton>().enabled = true;
        } else {
            SetWarStateVisible(warPanel_.transform.FindChild("preparation"), true);
            UISprite sprite = warPanel_.FindDeep("warButton").GetComponent<UISprite>();
            string spriteName = "f_war_disable";
            sprite.spriteName = spriteName;

            UIButton button = warPanel_.FindDeep("warButton").GetComponent<UIButton>();
            button.normalSprite = spriteName;
            button.disabledSprite = spriteName;
            // This branch is reached only when _isGoto is false, so the button is always disabled
            // here, and both tap handlers then do nothing.
            button.enabled = _isGoto;
        }


    }

    /// <summary>
    /// Hides all three indicators. SetWarState only turns one on, so this must run before it, as
    /// _Start does.
    /// </summary>
    private void SetWarStateAllHide() {
        SetWarStateVisible(warPanel_.transform.FindChild("war"), false);
        SetWarStateVisible(warPanel_.transform.FindChild("inWar"), false);
        SetWarStateVisible(warPanel_.transform.FindChild("preparation"), false);
    }

    /// <summary>
    /// Toggles only the UISprite component, not the GameObject; a missing child or missing sprite
    /// is ignored.
    /// </summary>
    private void SetWarStateVisible(Transform _object, bool _visible) {
        if (_object != null) {
            UISprite warSprite = _object.GetComponent<UISprite>();
            if (warSprite != null) {
                warSprite.enabled = _visible;
            }
        }
    }

    /// <summary>
    /// 新着、受信BOX、ミッションを判定
    /// </summary>
    private void SetNewArrivals(bool _present, bool _mission, bool _friend)
    {
        //共通の赤枠修正
        CmpFooterMenu cmp = objUIRoot_.GetComponentInChildren<CmpFooterMenu>();
        if (cmp)
        {
            cmp.CheckNewArrivals();
        }

        if (objNewPresent_)
        {
            objNewPresent_.SetActive(_present);
        }

        // The menu marker and the friend-request marker both follow _friend, and are changed only
        // when both objects were found in _Awake.
        if (objNewMenu_ && objFriendNotice_)
        {
            objNewMenu_.SetActive(_friend);
            objFriendNotice_.SetActive(_friend);
        }

        if (objNewMission_)
        {
            objNewMission_.SetActive(_mission);
        }

    }
    /// <summary>
    /// シーン遷移
    /// </summary>
    /// <param name="_sceneName">遷移先のシーン名</param>
    public void ChangeScene(string _sceneName)
    {
        //狩猟ロード時だけポケットホビー起動時の演出処理を変えるため判定
        if (_sceneName == "HuntingStageSelectScene")
        {
            // Only this scene name sets the optional fade-out; for other names the flag is left as
            // it already was.
            fadeManager_.sceneFadeOutOptional_ = true;
        }

        fadeManager_.LoadLevel(_sceneName);
    }

    private IEnumerator ShowWarWarningDialog()
    {
        // Waits one frame before building the dialog under the UI root and one more before showing
        // it; a null result from CreateDialog is skipped.
        yield return 0;
        DialogItem dialog = DialogManager.CreateDialog( "大戦への挑戦", null,
            "大戦に参加するためには、\n" +
            "傭兵団Lvを3以上にする必要があります。\n" +
            "傭兵団Lvとはホーム画面、左上で\n" +
            "水色のゲージで表示しているものです。",
            null, "はい", true, null, false, objUIRoot_.transform );
        yield return 0;
        if (dialog != null) {
            dialog.Show();
        }
    }

    #region イベント
    /// <summary>
    /// ログインニュース表示切り替え
    /// </summary>
    public void TapLoginPanel()
    {
        // Taps are acted on only in the LoginBonus state. HomeLoad then waits for the _LoadHome
        // already started in FirstLoad instead of starting another.
        if (state_ == State.LoginBonus)
        {
            state_  = State.HomeLoad;
        }
    }

    /// <summary>
    /// すたみな追加画面を表示
    /// </summary>
    public void OnStaminaAddClick()
    {
            // Also assigned as the stamina widget's add delegate in StatusSet.
            ShowStaminaChargeDialog();
    }

    /// <summary>
    /// メニュー
    /// </summary>
    public void TapMenu()
    {
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "メニュー", "メニューボタン押下", 1L);
        // Each tap flips the animator's isOpen flag, so the same button opens and closes the menu
        // at double animation speed.
        anim_Menu_.speed = 2.0f;
        anim_Menu_.SetBool("isOpen", !anim_Menu_.GetBool("isOpen"));
    }

    public void BannarTapWarButton()
    {
        // Does nothing while the war button is disabled. During a war, a level below 3 shows the
        // warning instead; for example, inWar_ true at level 2 shows the dialog, and inWar_ false
        // at level 1 goes to TerritoryScene.
        UIButton button = warPanel_.FindDeep("warButton").GetComponent<UIButton>();
        if (button.enabled) {
            GoogleAnalyticsManager.Instance.LogEvent("行動検証", "バナー", "バナー>大戦開催", 1L);
            if (inWar_ && Singleton<UserDataManager>.instance.Level < 3) {
                StartCoroutine(ShowWarWarningDialog());
            } else {
                fadeManager_.sceneFadeOutOptional_ = true;
                fadeManager_.LoadLevel("TerritoryScene");
            }
        }
    }

    /// <summary>
    /// 戦争ボタンを押したとき
    /// </summary>
    public void TapWarButton()
    {
        // Same checks as BannarTapWarButton, differing only in the logged analytics event.
        UIButton button = warPanel_.FindDeep("warButton").GetComponent<UIButton>();
        if (button.enabled) {
            GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦", "大戦ボタン押下", 1L);
            if (inWar_ && Singleton<UserDataManager>.instance.Level < 3) {
                StartCoroutine(ShowWarWarningDialog());
            } else {
                fadeManager_.sceneFadeOutOptional_ = true;
                fadeManager_.LoadLevel("TerritoryScene");
            }
        }
    }

    public void OnClick_Debug() {
        fadeManager_.sceneFadeOutOptional_  = false;
        fadeManager_.LoadLevel("DebugScene");
    }

    public void OnClick_RM_Present()
    {
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "アイテムボックス", "アイテムボックスボタン押下", 1L);
        fadeManager_.sceneFadeOutOptional_  = false;
        fadeManager_.LoadLevel("PresentBoxScene");
    }

    public void OnClick_RM_News()
    {
        // _Update starts the news on the next frame, blocking touch until the window is closed and
        // the state returns to HomeSetting.
        state_  = State.NewsLoad;
    }

    public void OnClick_RM_Mission()
    {
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ミッション", "ミッションボタン押下", 1L);
        fadeManager_.sceneFadeOutOptional_  = false;
        fadeManager_.LoadLevel("MissionScene");
    }

    public void OnClick_RM_Friend() {
        fadeManager_.sceneFadeOutOptional_  = false;
        fadeManager_.LoadLevel("FriendScene");
    }

    public void OnClick_RM_Etc()
    {
        fadeManager_.sceneFadeOutOptional_  = false;
        fadeManager_.LoadLevel("OtherMenuScene");
    }
    #endregion

    #region 未使用

    /// <summary>
    /// Maps item types 1 to 8 to display names; any other value returns an empty string.
    /// </summary>
    string GetItemTypeName(int _itemType)
    {
        string type = string.Empty;
        switch (_itemType) {
        case 1:
            type = "ユニット";
            break;
        case 2:
            type = "素材";
            break;
        case 3:
            type = "装備";
            break;
        case 4:
            type = "ゴルド";
            break;
        case 5:
            type = "食糧";
            break;
        case 6:
            type = "精霊石";
            break;
        case 7:
            type = "友軍P";
            break;
        case 8:
            type = "建築素材";
            break;
        }
        return type;
    }
    #endregion
    /// <summary>
    /// Builds the reward phrase used in the login-bonus text. Types 1 to 3 look the id up in master
    /// data and give an empty string if it is missing; unknown types also give an empty string. For
    /// example, type 5 with volume 30 gives "食糧を30個".
    /// </summary>
    string GetLoginItem(int _itemType, int _itemId, int _itemVolume)
    {
        string name = string.Empty;
        switch (_itemType) {
        case 1:
            Dictionary<int, MasterUnitData> unitMaster = MasterUnitData.Load();
            if (unitMaster.ContainsKey(_itemId)) {
                name = unitMaster[_itemId].name_ + "を" + _itemVolume + "体";
            }
            break;
        case 2:
            Dictionary<int, MasterMaterialData> materialMaster = MasterMaterialData.Load();
            if (materialMaster.ContainsKey(_itemId)) {
                name = materialMaster[_itemId].name_ + "を" + _itemVolume + "個";
            }
            break;
        case 3:
            Dictionary<int, MasterFitmentData> fitmentMaster = MasterFitmentData.Load();
            if (fitmentMaster.ContainsKey(_itemId)) {
                name = fitmentMaster[_itemId].name_ + "を" + _itemVolume + "個";
            }
            break;
        case 4:
            name = _itemVolume + "ゴルドを";
            break;
        case 5:
            name = "食糧を" + _itemVolume + "個";
            break;
        case 6:
            name = "精霊石を" + _itemVolume + "個";
            break;
        case 7:
            name = "友軍ポイントを" + _itemVolume + "ポイント";
            break;
        case 8:
            name = "建設資材を" + _itemVolume + "個";
            break;
        }
        return name;
    }

    #region お初期化処理

    /// <summary>
    /// デッキ情報のセル配置からパーティのユニット配列を作成する。
    /// </summary>
    public static AllInOneUnitData[] GetPartyUnit(AllInOneUnitData[] _allUnit, JsonData _deck)
    {
        // Needs at least nine entries in "cells". Cell types 0 and 3 leave the slot empty; any
        // other type takes the first unit whose partyId_ equals the cell's "id", and the slot
        // stays null if none matches.
        AllInOneUnitData[] party = new AllInOneUnitData[9];
        JsonData[] cells = _deck.GetJsonArray("cells");
        for (int i = 0; i < party.Length; i++) {
            if (cells[i].GetInt("type") == 0 || cells[i].GetInt("type") == 3) {
                party[i] = null;
            } else {
                TraceLogUtility.Log("cell");
                int newPartyID = cells[i].GetInt("id");
                for (int j = 0; j < _allUnit.Length; j++) {
                    if (_allUnit[j] != null) {
                        TraceLogUtility.Log("party" + _allUnit[j].partyId_);
                        if (_allUnit[j].partyId_ == newPartyID) {
                            party[i] = _allUnit[j];
                            break;
                        }
                    }
                }
            }
        }
        return party;
    }
    /// <summary>
    /// With no unit list, all nine slots are null.
    /// </summary>
    public static AllInOneUnitData[] GetFirstDeck()
    {
        return GetFirstDeck(null);
    }

    /// <summary>
    /// Only slot 4 can be filled. It gets the last unit for which IsPlayer() is true, since the
    /// loop does not stop at the first match, or the first unit when none qualifies. For example,
    /// units [A, B(player), C(player)] put C in slot 4.
    /// </summary>
    public static AllInOneUnitData[] GetFirstDeck(AllInOneUnitData[] _allUnit) {
        AllInOneUnitData[] party = new AllInOneUnitData[9];
        for (int i = 0; i < party.Length; i++) {
            party[i] = null;
            if (i == 4 && _allUnit != null && _allUnit.Length > 0) {
                for (int j = 0; j < _allUnit.Length; j++) {
                    if (_allUnit[j].IsPlayer()) {
                        party[i] = _allUnit[j];
                    }
                }
                if (party[i] == null) {
                    party[i] = _allUnit[0];
                }
            }
        }
        return party;
    }

    #endregion
}
