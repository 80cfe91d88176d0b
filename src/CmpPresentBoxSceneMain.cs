/*
 * Runs a present-box screen. On start, a loading dialog is shown and two load chains run side by
 * side. One loads the unit option asset, the ability icon sprites and the material icon atlas. The
 * other fetches user status, the unit list, materials, fitments and material powers, then the
 * scroll view's first data, which fills per-tab totals. Each chain bumps a shared counter; once
 * both finish, the current page is loaded, the starting top tab is read from an intent and the
 * tutorial is checked. Taps on tabs, page arrows and the bulk buttons call SetScrollData or the
 * receive, eat and dismantle coroutines. Those coroutines update totalCount_, nowPage_, userData_
 * and the owned-item maps, then reload the current page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpPresentBoxSceneMain : CmpBaseScene
{
    /// <summary>
    /// Holds the page data and item checks. Every page reload and every bulk action goes through
    /// it.
    /// </summary>
    public CmpPresentBoxScrollView  scrollView_;        //受取り箱メインスクロールビュー
    public CmpPresentBoxPageNumber  cmpPageNumber_;     //ページの番号スクリプト

    public GameObject   preGetWindow_;      //受取りの確認ウィンドウ
    public GameObject   preEatWindow_;      //獲物食べさせる確認ウィンドウ
    public GameObject   objDatailWindow_;   //プレイヤーの詳細を開くウィンドウ
    public GameObject   objPageGetItemButton_;      //ページの一括受取りボタン　の情報
    public GameObject   objPageSetItemCheckButton_; //ページの一括チェックボタン　の情報
    public GameObject   objTopTab_; //トップのタブ
    public GameObject   objSubTab_; //サブのタブ

    /// <summary>
    /// Pages per top tab, computed by SetTotalNumPage. TapTopTab and TapArrow index it by
    /// nowTopTab_, so every tab needs an entry before the user can tap.
    /// </summary>
    Dictionary<PresentBoxData.TopTab, int>	maxPage_;       //最大のページ数	
    /// <summary>
    /// Item totals per top tab, first copied from the scroll view's first load. SetTotalCount
    /// lowers them after successful server actions. SetScrollData's delegate reads an entry for
    /// every TopTab value.
    /// </summary>
    Dictionary<PresentBoxData.TopTab, int>  totalCount_;    //それぞれのタブの総数（異常トップのみ使う）
    
    /// <summary>
    /// Zero-based page index. TapTopTab resets it to 0, and SetTotalCount and TapArrow clamp it
    /// into the valid range.
    /// </summary>
    int nowPage_;                           //今いるページの番号 
    /// <summary>
    /// Page size for turning totals into page counts. For example, 41 items at 20 per page gives 2
    /// full pages plus a remainder, so 3 pages.
    /// </summary>
    readonly public static int maxPageItem_ = 20;    //１ページに出すアイテムの最大数
            
    UIAtlas         materialAtlas_ = null;      //素材のアイコン
    /// <summary>
    /// Stays false until the first SetScrollData completion. It decides whether SetUserStatus looks
    /// the labels up, and it lets _Update refresh the stone label.
    /// </summary>
    bool            firstSetFlag_;              //ユーザーステータスのセットが初めてか
    UILabel         label_numUnit_;             //ユニットの数
    UILabel         label_gold_;                //ゴールドの到達しているそうほ量
    UILabel         label_food_;                //食べ物の到達している総保量
    UILabel         label_friendPoint_;         //フレンドポイントの到達している総保量
    UILabel         label_stone_;               //精霊石の到達しているそうほ量
    UILabel         label_sutff_;               //合成素材の到達しているそうほ量
    
    /// <summary>
    /// Owned unit count, excluding the player unit: the unit list length minus one. MyDataRenewal
    /// raises it and caps it at ownunit_max_.
    /// </summary>
    int             myNumUnit_ = 0;                                 //ユニットの数
    API.UserStatusData  userData_;                                  //ユーザー情報
    Dictionary<int, int>    myMaterial_;                            //素材リスト
    Dictionary<int, int>    myFitment_;                             //設備リスト
    Dictionary<int, int>    myPower_;                               //素材の与える経験値リスト
    AllInOneUnitData    playerUnit_;                                //プレイヤーユニット
    UnitOptionAsset unitOptionAsset_;   //ユニットのオプションのアセット
    SpriteAsset     abilityIconAsset_;  //覚えたことの作物のアセット

    PresentBoxData.TopTab nowTopTab_;   //今どのタブにいるか
    PresentBoxData.SubTab nowSubTab_;   //今どこのサブタブにいるか

    /// <summary>
    /// Stays false through the first load, so the programmatic TapTopTab and SetSubTab calls made
    /// during setup play no sound. It is set true at the end of _firstLoad.
    /// </summary>
    bool    TapSoundFlag = false;       //タップ音の許可

    /// <summary>
    /// The last stone value written to the label. _Update compares against it so the label text is
    /// rewritten only when the value changes.
    /// </summary>
    int backSetStoneNum_ = 0;   //labelにセットしたストーンの数（比較用）

    #region Tutorial
    readonly string TUTORIAL_STORY_ID = "9401";
    #endregion Tutorial

    //初期化--------------------------------------------------------
    public override void _Awake() { }
    /// <summary>
    /// The tab, page and dictionary state is prepared before _firstLoad starts, because its
    /// callbacks write totalCount_ and maxPage_ and read nowTopTab_.
    /// </summary>
    public override void _Start()
    {
        nowPage_ = 0;
        scrollView_.CreateDictionary();             //スクロールビュー用の辞書作成
        scrollView_.SetBaseScene(this);
        nowTopTab_ = PresentBoxData.TopTab.HuntingUnit;
        nowSubTab_ = PresentBoxData.SubTab.Get;
        maxPage_ = new Dictionary<PresentBoxData.TopTab, int>();
        totalCount_ = new Dictionary<PresentBoxData.TopTab, int>();
        firstSetFlag_ = false;
        StartCoroutine(_firstLoad());
        // Enables the bulk receive button and shows the check-all button as "all_off" until the
        // first load decides the real states.
        SetButton(true);        //ボタンをスタート時はタップできるようにしておく
        SetAllCheckButton(false);
    }//void Start() end

    /// <summary>
    /// Drops the asset and dictionary references when the scene is destroyed. The option asset gets
    /// Clear() before its reference is nulled.
    /// </summary>
    public override void _OnDestroy()
    {
        //static
        abilityIconAsset_ = null;
        materialAtlas_ = null;

        if(unitOptionAsset_ != null)
        {
            unitOptionAsset_.Clear();
            unitOptionAsset_ = null;
        }

        if(maxPage_ != null)
        {
            maxPage_.Clear();
            maxPage_ = null;
        }
        if(totalCount_ != null)
        {
            totalCount_.Clear();
            totalCount_ = null;
        }
        if(myMaterial_ != null)
        {
            myMaterial_.Clear();
            myMaterial_ = null;
        }
        if (myFitment_ != null)
        {
            myFitment_.Clear();
            myFitment_ = null;
        }
        if (myPower_ != null)
        {
            myPower_.Clear();
            myPower_ = null;
        }
    }//void OnDestroy() end

    /// <summary>
    /// Once the first setup is done, this copies userData_.sstone_ to the stone label every time it
    /// changes. For example, the gold-lack purchase callback rewrites sstone_.
    /// </summary>
    public override void _Update()
    {
        //精霊石にクエストを出している場合リアルタイムでParaを書き換える
        if(firstSetFlag_ && label_stone_ != null && userData_ != null && backSetStoneNum_ != userData_.sstone_)
        {
            label_stone_.text = "" + userData_.sstone_;
            backSetStoneNum_ = userData_.sstone_;
        }
    }//void Update() end

    #region Coroutine
    /// <summary>
    /// 最初に読み込む情報達
    ///     ユーザー情報
    ///     ユニットリスト
    ///     進化用に使う素材のリスト
    ///     改造用に使う設備のリスト
    ///     覚える作物を見るために使うマスターリスト
    ///     覚える作物を見るために使うリスト
    ///     素材の与える経験値のリストを取得する
    ///     
    ///     読み込んだ後に スクロールビュー に必要な物を最初のページ分取得（あとは スクロールビュー セッティングの時）
    /// </summary>
    /// <returns></returns>
    IEnumerator _firstLoad()
    {
        // The dialog opens one frame before any request starts. It stays up until both load chains
        // have raised count to 2.
        ShowLoadingDialog();
        yield return 0;      //ダイアログ表示

        //2つの情報を取得
        int count = 0;
        // First chain: option asset, then ability icons, then the material atlas. It raises count
        // once. _LoadAbilityIcon restarts itself on failure, so this step finishes only after the
        // icons load.
        UnitOptionAsset.Load(delegate (UnitOptionAsset _data)
        {
            unitOptionAsset_ = _data;
            StartCoroutine( _LoadAbilityIcon(()=>
            {
                LoadMaterialIcon(() =>
                {
                    ++count;
                });
            }));
        }, true);

        // Second chain: each server fetch starts from the previous one's success callback, so the
        // order is user status, units, materials, fitments, powers, then scroll data. The false
        // flags skip extra dialogs. If a fetch fails and the error dialog is closed without the
        // positive button, the chain stops and count stays below 2.
        StartCoroutine(_LoadUserStatus(() =>
        {
            StartCoroutine(_GetUnitList(() =>
            {
                StartCoroutine(_LoadMaterial(() =>
                {
                    StartCoroutine(_LoadFitment(() =>
                    {
                        StartCoroutine(_LoadMaterialPower(() =>
                        {
                            // The scroll view reports per-tab totals and a page value. Only the
                            // current tab gets that page value; the others get 0, which makes
                            // SetTotalNumPage store 1 page for them.
                            StartCoroutine(scrollView_._FirstDataLoad((Dictionary<PresentBoxData.TopTab,int> _totalCount,int _prePage) =>
                            {
                                foreach(var _tab in _totalCount.Keys)
                                {
                                    // The total is stored before SetTotalNumPage runs, because
                                    // that method reads totalCount_[_tab].
                                    totalCount_[_tab] = _totalCount[_tab];
                                    if(nowTopTab_ == _tab)
                                    {
                                        SetTotalNumPage(_tab, _prePage);
                                    }
                                    else
                                    {
                                        SetTotalNumPage(_tab, 0);
                                    }
                                }
                                ++count;
                            },nowTopTab_));
                        }, false));
                    }, false));
                }, false));
            }, false));
        }, false));

        



        //読み込むまで待機
        while(count < 2)
        {
            // Polls one frame at a time until both chains have raised count.
            yield return 0;
        }
        yield return 0;
        // This dialog closes here; SetScrollData opens its own while it loads page 0.
        DismissLoadingDialgog(null);


        //スクロールビューのページ情報取得等、スクロールビューが使用する物を取得（データの一覧を取得）
        yield return StartCoroutine(SetScrollData(0, true));




        //遷移に合わせてタブの位置、画像を配置する（スクロールビューのセットが終わったあとじゃないと出来ない）

        IntentManager manager = Singleton<IntentManager>.instance;
        // The "ItemBox" intent carries the starting top tab from the calling scene. When missing,
        // it is created, stored and read back so the stored instance is the one used.
        IntentManager.Intent intent = manager.getIntent("ItemBox");
        //なければ作成
        if (intent == null)
        {
            intent = new IntentManager.Intent();
            manager.putIntent("ItemBox", intent);
            intent = manager.getIntent("ItemBox");
        }

        // Reads the requested tab, defaulting to HuntingUnit, then writes HuntingUnit back. A
        // later entry without an explicit request therefore starts on HuntingUnit.
        nowTopTab_ = (PresentBoxData.TopTab)intent.getInt("DefaultTag", (int)PresentBoxData.TopTab.HuntingUnit);
        intent.putInt("DefaultTag", (int)PresentBoxData.TopTab.HuntingUnit);

        // Finds the tab child named after the enum value, so objTopTab_ needs children named
        // HuntingUnit, Unit and Other. TapTopTab also resets nowPage_ to 0 and reloads the page;
        // it plays no sound because TapSoundFlag is still false.
        TapTopTab(objTopTab_.transform.FindChild(nowTopTab_.ToString()).gameObject);





        //ボタンをタップ出来るようにしておく
        SetButton(true);
        // Puts the bulk buttons back into their starting state after setup.
        SetAllCheckButton(false);

        //シーン読み込み後チュートリアル確認、起動
        CheckTutorial();
        
        //もしチュートリアルに遷移しなかった場合の処理
        TapSoundFlag = true;

        //BGM開始
        PlaySceneBGM(1f);
    }//IEnumerator firstLoad() end

    /// <summary>
    /// 作物アイコンを取得
    /// </summary>
    /// <param name="_load"></param>
    /// <returns></returns>
    IEnumerator _LoadAbilityIcon(LoadEnd _load)
    {
        // isConnectFin means this attempt succeeded. isRetry means this attempt failed and handed
        // over to a new instance, which will call _load itself. Either flag ends the wait, but
        // only a success calls _load, so _load runs once.
        bool isConnectFin = false;  //通信が完了したか
        bool isRetry = false;

        yield return 0;

        SpriteAsset.Load(SpriteAsset.BUNDLE.abilityicon, (SpriteAsset _data) =>
        {
            if (_data.isSuccess())
            {
                // All sprites are read before the bundle is closed and the asset is kept for the
                // icon getter.
                _data.ReadAllSprite();
                _data.CloseBundle();
                abilityIconAsset_ = _data;
                isConnectFin = true;
            }
            else
            {
                isRetry = true;
                StartCoroutine(_LoadAbilityIcon(_load));
            }
        });

        while (isConnectFin == false && isRetry == false)
        {
            yield return 0;
        }

        if (isConnectFin)
        {
            _load();
        }
    }

    //素材アイコンの取得開始位置
    public void LoadMaterialIcon(LoadEnd _load)
    {
       // Asks the icon manager for the material atlas and keeps it for the scroll view and the
       // result windows. The _load callback may be null.
       Singleton<MaterialIconManager>.instance.GetIconAtlas((UIAtlas _atlas) =>
        {
            materialAtlas_ = _atlas;

            if (_load != null)
            {
                _load();
            }
        });
    }

    /// <summary>
    /// 一覧を確保する（ヘッダーの色、左サブタブで使われるスクリプトと総数をセットする）
    /// </summary>
    /// <param name="_page">取得するページの番号</param>
    /// <returns></returns>
    IEnumerator SetScrollData(int _page,bool _connect)
    {
        // Shows a loading dialog, asks the scroll view for a page of the current top tab, and
        // waits until the scroll view invokes endSetDataDelegate_.
        ShowLoadingDialog();
        yield return 0;

        bool isConnectFin = false;
        StartCoroutine(scrollView_.SetData(_page,nowTopTab_,false , unitOptionAsset_, _connect, materialAtlas_));

        // Runs once the page data is ready. It refreshes the badge on every top tab from
        // totalCount_, the page count and scroll position, the status labels, the active subtab
        // filter and the page number display.
        scrollView_.endSetDataDelegate_ = (int _prePage) =>
        {
            // Walks TopTab by integer from 0 to the enum length. The enum values must be
            // contiguous from 0, and each must have a matching child under objTopTab_.
            for (int _tab = 0, length = CommonUtility.GetEnumLength<PresentBoxData.TopTab>(); _tab < length; ++_tab)
            {
                PresentBoxData.TopTab tab = (PresentBoxData.TopTab)_tab;
                objTopTab_.transform.FindChild(tab.ToString()).GetComponentInChildren<CmpPresentBoxTopTabNotification>().SetData(totalCount_[tab]);
            }
            SetTotalNumPage(nowTopTab_,_prePage);
            // Returns the list to its top after the new page is filled.
            scrollView_.transform.FindChild("Scroll View").GetComponent<UIScrollView>().ResetPosition();
            // The first call passes true so the label references get looked up; later calls reuse
            // the cached labels.
            SetUserStatus(!firstSetFlag_);
            if (firstSetFlag_ == false)
            {
                firstSetFlag_ = true;
            }
            // Reapplies the current subtab without sound. Through ChangeData this filters the new
            // page against the current unit, material and fitment counts.
            SetSubTab(objSubTab_.transform.FindChild(nowSubTab_.ToString()).gameObject,false);
            cmpPageNumber_.SetNumber(nowPage_);
            isConnectFin = true;
        };

        // Stays in the loading state until the delegate above has run.
        while (isConnectFin == false)
        {
            yield return 0;
        }

        yield return 0;
        DismissLoadingDialgog(null);
    }//IEnumerator SetSctollData(int _page) end

    /// <summary>
    /// ユーザーステータスの取得
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_conect"></param>
    /// <returns></returns>
    IEnumerator _LoadUserStatus(LoadEnd _load, bool _conect)
    {
        // The flag is true only on a retry. The failed attempt dismissed the dialog, so it has to
        // be shown again.
        if (_conect)
        {
            ShowLoadingDialog();
        }
        yield return 0;

        Singleton<API.Connector>.instance.GetUserStatus(delegate (API.Response _res)
        {
            if (_res.isSuccess() == true)
            {
                API.UserStatusData data = _res.ReadUserStatus();
                userData_ = data;
                // Passes the status object to a SetUserStatus overload that takes status data.
                // This is not the bool version in this class.
                SetUserStatus(data);
                _load();
            }
            else
            {
                DismissLoadingDialgog(null);
                // On failure the dialog is closed and an error is shown. The positive button
                // restarts the fetch with the same callback; any other choice leaves _load
                // uncalled.
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        StartCoroutine(_LoadUserStatus(_load, true));
                    }
                });
            }
        });

        yield return 0;
    }

    /// <summary>
    /// 会社のユニットリストを取得
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_conect"></param>
    /// <returns></returns>
    IEnumerator _GetUnitList(LoadEnd _load,bool _connect)
    {
        if (_connect)
        {
            ShowLoadingDialog();
        }

        yield return 0;

        Singleton<API.Connector>.instance.GetUnitList_server(delegate (API.Response _res)
        {
            if (_res.isSuccess() == true)
            {
                // The unit list includes the player unit, so one is subtracted. For example, 31
                // units returned gives myNumUnit_ = 30.
                AllInOneUnitData[] unit = AllInOneUnitData.Parse(_res.ReadUnits());
                //PlayerUnitをスカウトの最大数から引く
                if (unit != null)
                {
                    myNumUnit_ = unit.Length - 1;
                }

                //主人公のデータを保持しておく
                for (int i = 0; i < unit.Length; ++i)
                {
                    // Keeps the unit flagged as the player. _EatPresents and _DismantlePresents
                    // pass it to their result callbacks.
                    if (unit[i] != null && unit[i].IsPlayer())
                    {
                        playerUnit_ = unit[i];
                    }
                }
                _load();
            }
            else
            {
                DismissLoadingDialgog(null);
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        StartCoroutine(_GetUnitList(_load, true));
                    }
                });
            }
        });

        yield return 0;
    }

    /// <summary>
    /// 素材リストの取得
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_conect"></param>
    /// <returns></returns>
    IEnumerator _LoadMaterial(LoadEnd _load, bool _connect)
    {
        if (_connect)
        {
            ShowLoadingDialog();
        }
        yield return 0;

        // The dictionary is created once. Each response entry overwrites the count for its master
        // id, so ids missing from the response keep their earlier values.
        if (myMaterial_ == null)
        {
            myMaterial_ = new Dictionary<int, int>();
        }

        Singleton<API.Connector>.instance.GetMaterials(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                AllInOneMaterialData[] data = AllInOneMaterialData.Parse(_res.ReadMaterials());
                foreach (AllInOneMaterialData _data in data)
                {
                    // Maps material master id to held volume. SetSubTab passes this map to the
                    // scroll view's ChangeData.
                    myMaterial_[_data.master_.id_] = _data.volume_;
                }
                _load();
            }
            else
            {
                DismissLoadingDialgog(null);
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        StartCoroutine(_LoadMaterial(_load, true));
                    }
                });
            }
        });
    }//IEnumerator LoadMaterial(LoadEnd _load) end

    /// <summary>
    /// 設備リストの取得
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_conect"></param>
    /// <returns></returns>
    IEnumerator _LoadFitment(LoadEnd _load, bool _connect)
    {
        if (_connect)
        {
            ShowLoadingDialog();
        }
        yield return 0;

        // Same pattern as materials: master id mapped to held volume, created once and overwritten
        // per id.
        if (myFitment_ == null)
        {
            myFitment_ = new Dictionary<int, int>();
        }

        Singleton<API.Connector>.instance.GetFitments(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                AllInOneFitmentData[] data = AllInOneFitmentData.Parse(_res.ReadFitments());
                foreach (AllInOneFitmentData _data in data)
                {
                    myFitment_[_data.master_.id_] = _data.volume_;
                }
                _load();
            }
            else
            {
                DismissLoadingDialgog(null);
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        StartCoroutine(_LoadFitment(_load, true));
                    }
                });
            }
        });
    }//IEnumerator LoadFitment(LoadEnd _load) end

    /// <summary>
    /// 素材が倒した獲物のパワーの取得
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_conect"></param>
    /// <returns></returns>
    IEnumerator _LoadMaterialPower(LoadEnd _load, bool _connect)
    {
        if (_connect)
        {
            ShowLoadingDialog();
        }
        yield return 0;

        // On success the server's map replaces this dictionary outright, so the one created here
        // only stands in until then.
        if (myPower_ == null)
        {
            myPower_ = new Dictionary<int, int>();
        }
        
        Singleton<API.Connector>.instance.GetPlayerMaterialPower(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                // The whole map is swapped for the server's. SetMaterialPower later merges further
                // entries into it.
                myPower_ = _res.ReadMaterialPowers();
                _load();
            }
            else
            {
                DismissLoadingDialgog(null);
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        StartCoroutine(_LoadMaterialPower(_load, true));
                    }
                });
            }
        });

    }

    /// <summary>
    /// 受取りを出力する(このメソッドはユニットを受取る時と アイテム（覚えることのない）を受取る場合のみ呼ばれる) 
    /// </summary>
    /// <param name="_load">読み込み完了時のアクション</param>
    /// <param name="_items">受取り箱から渡されたアイテム</param>
    /// <param name="_unitFlag">受取り箱から渡されたアイテムがユニットかアイテム（覚えることのない物）の判定</param>
    /// <returns></returns>
    public IEnumerator _OutputPresent(LoadEnd _load,CmpPresentItem[] _items,bool _unitFlag)
    {
        
        // Sends the present ids of the given items to the server. It then reports how many were
        // received and why some failed, updates the local holdings and reloads the current page.
        ShowLoadingDialog();
        yield return 0;
        bool isConnectFin = false;  //通信が終了したか
        bool error = false; //エラーが起きたかどうか

        // The ids are taken in the same order as _items. A failure where no success id came back
        // is detected by comparing array lengths.
        int[] ids = new int[_items.Length];
        for(int i = 0;i<ids.Length;++i)
        {
            ids[i] = _items[i].presentData.id_;
        }

        Singleton<API.Connector>.instance.OutputPresents(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                // The server returns which of the sent ids were received and which were refused.
                int[] successArray = _res.json_.GetIntArray("success_ids");
                int[] failureArray = _res.json_.GetIntArray("failure_ids");
                
                // The noun and verb stem are chosen by _unitFlag. "い" completes to "いませんでした" for
                // units and "あり" to "ありませんでした" for items.
                string changeStr = _unitFlag ? "ユニット" : "アイテム";
                string havingStr = _unitFlag ? "い" : "あり";
                string maxStr = string.Empty;
                string deadStr = string.Empty;
                string resultStr = string.Empty;
                

                //減らした数の分 totalCount_を減らす
                SetTotalCount(successArray.Length,nowTopTab_);


                // The "nothing received" text appears only when no id succeeded and every sent id
                // is in the failure list.
                if (successArray.Length == 0 && ids.Length == failureArray.Length)
                {
                    resultStr = "受取れる"+changeStr+"は\n"+havingStr+"ませんでした";
                }
                else
                {
                    resultStr = changeStr + "を受け取りました";
                    
                    //否定成分が一つでもあったら
                    if (ids.Length != successArray.Length)
                    {
                        int failureDeadCount = 0;

                        foreach (CmpPresentItem _item in _items)
                        {
                            if (_item == null)
                            {
                                continue;
                            }

                            for (int i = 0; i < failureArray.Length; i++)
                            {
                                if (_item.presentData.id_ != failureArray[i])
                                {
                                    continue;
                                }

                                if (_item.presentData.time_limit_ != null
                                    && _item.presentData.time_limit_.Length > 0
                                    && _item.presentData.dateTime_limit_ < DateTime.Now)
                                {
                                    ++failureDeadCount;
                                }
                            }
                        }

                        if (failureDeadCount != 0)
                        {
                            deadStr = "※受取期限を過ぎた為、一部受取れない" + changeStr + "が" + havingStr + "ました";
                        }
                        if (failureDeadCount != failureArray.Length)
                        {
                            maxStr = "※所持上限の為、一部受け取れない" + changeStr + "が" + havingStr + "ました";
                        }
                    }
                }

                
                // The result window is instantiated from a prefab under the UI Root and given a
                // title, a main text and up to two notes.
                GameObject dialog = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/PresentBoxResultWindow"));
                CmpPresentBoxResultWindow result = dialog.GetComponent<CmpPresentBoxResultWindow>();
                result.SetText(changeStr+"受取", resultStr, maxStr, deadStr);
                result.Open();





                //一覧に出てくるデータを消す
                MyDataRenewal(successArray, _items);

                // Set only after the result window is open and local holdings are updated, so the
                // reload afterwards sees the new values.
                isConnectFin = true;
            }//if isSuccess end
            else
            {

                // On failure this instance stops waiting and exits through the error flag. A
                // positive answer on the error dialog reruns the whole coroutine with the same
                // items.
                isConnectFin = true;
                error = true;
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        StartCoroutine(_OutputPresent(_load, _items, _unitFlag));
                    }
                });
            }
        }, ids);

        //通信が終わるまで待機
        while (isConnectFin == false)
        {
            yield return 0;
        }

        //途中のボタンタップで呼んでいるため抜ける処理が必要（ここではだめそう）
        if (error)
        {
            // An errored instance skips the reload and _load, so only a successful instance
            // reaches them.
            yield break;
        }

        //ここでdatalistを取得しなおす
        yield return StartCoroutine(SetScrollData(nowPage_, true));
        // Waits one extra frame after the page reload before closing the dialog.
        yield return 0;

        DismissLoadingDialgog(null);

        // Optional callback; TapPageAllGetItem passes null.
        if (_load != null)
        {
            _load();
        }
    }

    /// <summary>
    /// 受取り箱から受け取る獲物を解体する
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_items"></param>
    /// <returns></returns>
    public IEnumerator _DismantlePresents(UnitResultDelegate _load,int[] _ids)
    {
        // Sends present ids to be dismantled. It sums the returned materials and costs, lowers the
        // local gold and the tab total, and hands the results to _load before reloading the page.
        ShowLoadingDialog();

        yield return 0;

        bool isConnectFin = false;  //通信が終了したか
        bool error = false; //エラーが起きたかどうか
        Singleton<API.Connector>.instance.DismantlePresents(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                isConnectFin = true;

                // Sums materials over all result entries. For example, entries giving material 5
                // counts 3 and 2 leave kaitaiMaterial[5] = 5, and their costs add into allMoney.
                Dictionary<int, int> kaitaiMaterial = new Dictionary<int, int>();
                JsonData[] resultJson = _res.json_.GetJsonArray("result");

                int[] viewPresentIds = new int[resultJson.Length];
                int allMoney = 0;
                for (int i = 0; i < resultJson.Length; ++i)
                {
                    viewPresentIds[i] = resultJson[i].GetInt("present_id");
                    
                    int materialId = resultJson[i].GetInt("material_id");
                    if (kaitaiMaterial.ContainsKey(materialId) == false)
                    {
                        kaitaiMaterial[materialId] = 0;
                    }
                    kaitaiMaterial[materialId] += resultJson[i].GetInt("count");
                    allMoney += resultJson[i].GetInt("cost");
                }
                // Gold is lowered locally by the total cost instead of being fetched again.
                // SetUserStatus later shows the new value.
                userData_.money_ -= allMoney;
                //減らした数の分 totalCount_を減らす
                SetTotalCount(viewPresentIds.Length, nowTopTab_);
                // Dismantling passes no icon asset and no ability ids, only the material map, the
                // total cost, the player unit and the atlas.
                _load(viewPresentIds, _res.json_.GetIntArray("failure_ids"), kaitaiMaterial,allMoney, playerUnit_, null, null, materialAtlas_);
            }//if isSuccess end
            else
            {
                isConnectFin = true;
                error = true;
                int err_code = 0;
                if(_res.resultInfo_ != null)
                {
                    err_code = _res.resultInfo_.err_code_;
                }
                // A not-enough-money error skips the error dialog. The callback instead gets every
                // requested id as a failure with zero cost, and the error flag still skips the
                // page reload.
                if(err_code == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY)
                { 
                    _load(new int[0], _ids, new Dictionary<int, int>(), 0, null, null, null, materialAtlas_);
                }                
                else
                {
                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                    {
                        if (_type == Dialog.DialogButtonType.Positive)
                        {
                            StartCoroutine(_DismantlePresents(_load, _ids));
                        }
                    });
                }
            }
        }, _ids);

        //通信が終わるまで待機
        while (isConnectFin == false)
        {
            yield return 0;
        }

        //途中のボタンタップで呼んでいるため抜ける処理が必要（ここではだめそう）
        if (error)
        {
            yield break;
        }

        //　ここでscrollViewを読みなおしてセット
        yield return StartCoroutine(SetScrollData(nowPage_,true));
        yield return 0;

        DismissLoadingDialgog(null);
    }

    /// <summary>
    ///　受取り箱から受け取る獲物を食べさせる
    /// </summary>
    /// <param name="_load"></param>
    /// <param name="_items"></param>
    /// <returns></returns>
    public IEnumerator _EatPresents(UnitResultDelegate _load, int[] _ids)
    {
        // Feeds presents to the player unit. It refreshes the unit list, loads the player's icon
        // asset, sends the request and passes the power list, cost and learned abilities to _load.
        ShowLoadingDialog();

        yield return 0;
        bool isConnectFin = false;  //通信が終了したか

        //ユニット情報のロード（この後学ぶものを見る際に習得物アセットと照らし合わせるため、最新情報から引く）
        yield return StartCoroutine(_GetUnitList(()=> { },false));

        //プレイヤーユニットのデータを書き換えるので先に落としておく
        UnitAsset asset = null;
        // Uses the player unit just refreshed by _GetUnitList to load its icon asset before the
        // request changes that unit.
        string imgName = playerUnit_.master_.imgName_;
        UnitAsset.Load(imgName, (UnitAsset _data) =>
        {
            if (_data.isSuccess())
            {
                _data.ReadIconSprite();
                _data.CloseBundle();
            }
            // The asset is stored even when loading failed, so the callback may get an asset whose
            // load did not succeed.
            asset = _data;
            isConnectFin = true;
        });

        while (isConnectFin == false)
        {
            yield return 0;
        }

        // The same flag is reused to wait for the eat request after the asset wait ended.
        isConnectFin = false;
        bool error = false; //エラーが起きたかどうか
        Singleton<API.Connector>.instance.EatPresents(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                TraceLogUtility.Log("EatPresents:ok");
                isConnectFin = true;

                // Builds a map from material id to number from the server's power list. This map
                // takes the material slot of the result callback.
                Dictionary<int, int> material_power_list = new Dictionary<int, int>();
                JsonData[] resultJson = _res.json_.GetJsonArray("material_power_list");
                for (int i = 0; i < resultJson.Length; ++i)
                {
                    material_power_list[resultJson[i].GetInt("id")] = resultJson[i].GetInt("num");
                }

                int[] successIds = _res.json_.GetIntArray("success_ids");
                int allMoney = _res.json_.GetInt("cost_gold");

                // The gold cost reported by the server is taken off the local gold without
                // fetching status again.
                userData_.money_ -= allMoney;

                //減らした数の分 totalCount_を減らす
                SetTotalCount(successIds.Length, nowTopTab_);

                _load(successIds, _res.json_.GetIntArray("failure_ids"), material_power_list,allMoney, playerUnit_, asset, _res.json_.GetIntArray("learn_ability_id_list"),materialAtlas_);                
            }//if isSuccess end
            else
            {
                isConnectFin = true;
                error = true;
                int err_code = 0;
                if(_res.resultInfo_ != null)
                {
                    err_code = _res.resultInfo_.err_code_;
                }
                if (err_code == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY)
                { 
                    // Not enough money gives the callback every requested id as a failure, zero
                    // cost, empty ability ids and no unit or asset.
                    _load(new int[0], _ids, new Dictionary<int, int>(), 0, null, null, new int[0],materialAtlas_);
                }
                else
                { 
                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                    {
                        if (_type == Dialog.DialogButtonType.Positive)
                        {
                            StartCoroutine(_EatPresents(_load, _ids));
                        }
                    });
                }
            }
        }, _ids);

        //通信が終わるまで待機
        while (isConnectFin == false)
        {
            yield return 0;
        }

        //途中のボタンタップで呼んでいるため抜ける処理が必要（ここではだめそう）
        if (error)
        {
            yield break;
        }

        //　ここでscrollViewを読みなおしてセット
        yield return StartCoroutine(SetScrollData(nowPage_,true));
        yield return 0;

        DismissLoadingDialgog(null);
    }
    #endregion

    /// <summary>
    /// ゴールド不足ウィンドウを開く
    /// </summary>
    /// <param name="_cost"></param>
    public void OpenGoldLackWindow(int _cost)
    {
        // The prefab loads asynchronously and is instantiated under the UI Root. The coroutine
        // then waits one frame before configuring the window.
        Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, (GameObject _prefab) =>
        {
            GameObject root = GameObject.Find("UI Root");
            GameObject window_Obj = NGUITools.AddChild(root, _prefab);
            StartCoroutine(_OpenGoldLackWindow(window_Obj, _cost));
        });
    }
    IEnumerator _OpenGoldLackWindow(GameObject _obj,int _cost)
    {
        yield return 0;

        CmpUIGoldLackWindow cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();

        if (cmpGoldLackWindow != null)
        {
            cmpGoldLackWindow.OpenWindow(this,_cost);
            // After a purchase, gold and stones are copied from UserDataManager into userData_ and
            // the cached labels are refreshed; false skips the label lookup.
            cmpGoldLackWindow.successBuyDelegate_ = () =>
            {
                userData_.money_ = Singleton<UserDataManager>.instance.Gold;
                userData_.sstone_ = Singleton<UserDataManager>.instance.SpiritStone;
                SetUserStatus(false);
            };

        }//if end
    }

    #region Tutorial
    /// <summary>
    /// シーンに遷移した際、チュートリアルを確認する
    /// </summary>
    public void CheckTutorial()
    {
        // Plays the tutorial story only while the item box tutorial flag is unset. Its end
        // callback saves the flag through _FinishedTutorial.
        if (!Singleton<UserDataManager>.instance.tutorial.Itembox)
        { 
            CreateTutorialAdv();
        }
    }

    /// <summary>
    /// 動画を再生する
    /// </summary>
    private void CreateTutorialAdv()
    {
        //StoryIDをセットする
        string story_Id = TUTORIAL_STORY_ID;

        //呼び出し
        CmpAdventureMain cmpAdv = AdventureCall.CallAdventure(GameObject.Find("UI Root"), story_Id, this);

        //動画再生終了のイベントをセットする(チュートリアルフラグ保存のイベントを代入)
        cmpAdv.endDelegate_ = () =>
        {
            //終了した時
            StartCoroutine (_FinishedTutorial());
        };
    }

    /// <summary>
    /// チュートリアルをフラグを保存する
    /// </summary>
    /// <returns></returns>
    IEnumerator _FinishedTutorial()
    {
        ShowLoadingDialog();

        bool isFin = false;
        // Saves the item box tutorial status. The result value is ignored; the coroutine only
        // waits for the callback before closing the dialog.
        TutorialInGameStatusUpdate(TutorialManager.InGameType.ItemBox, true, (bool _result) =>
        {
            isFin = true;
        });

        //通信が終わるまで待機
        while (isFin == false)
        {
            yield return 0;
        }
        DismissLoadingDialgog(null);
    }
    #endregion Tutorial

    #region MyData Remake
    /// <summary>
    /// 所持数増やす作業（消えているのを見えるようにする→totalCount_を減らす作業はしていない）（動かないのをまずうごかす）
    /// </summary>
    /// <param name="_succrssId">成功した配列</param>
    /// <param name="_items">受取り箱から送られてきた配列</param>
    void MyDataRenewal(int[] _succrssId,CmpPresentItem[] _items)
    {
        //受け取った物を今持っているscrollViewの何かと一致するか調べる
        foreach (int _success in _succrssId)
        {
            // Matches each success id against the sent items and applies the reward of each
            // matching item to the local holdings. These holdings feed the status labels and the
            // subtab filtering.
            foreach (CmpPresentItem item in _items)
            {
                if (_success != item.presentData.id_)
                {
                    continue;
                }

                API.PresentData data = item.presentData;
                switch (data.reward_.type_)
                {
                    case RewardData.TYPE.Unit:
                        // Units are capped at ownunit_max_.
                        myNumUnit_ += data.reward_.volume_;
                        if (userData_.ownunit_max_ < myNumUnit_)
                        {
                            myNumUnit_ = userData_.ownunit_max_;
                        }
                        break;
                    case RewardData.TYPE.Material:
                        int _id = data.reward_.id_;
                        if (myMaterial_.ContainsKey(_id))
                        {
                            myMaterial_[_id] += data.reward_.volume_;
                        }
                        else
                        {
                            myMaterial_[_id] = data.reward_.volume_;
                        }

                        // Material and fitment counts are capped at 999. For example, holding 995
                        // and receiving 10 gives 1005, which is cut to 999.
                        if (999 < myMaterial_[_id])
                        {
                            myMaterial_[_id] = 999;
                        }
                        break;
                    case RewardData.TYPE.Fitment:
                        int _fId = data.reward_.id_;
                        if (myFitment_.ContainsKey(_fId))
                        {
                            myFitment_[_fId] += data.reward_.volume_;
                        }
                        else
                        {
                            myFitment_[_fId] = data.reward_.volume_;
                        }

                        if (999 < myFitment_[_fId])
                        {
                            myFitment_[_fId] = 999;
                        }
                        break;
                    case RewardData.TYPE.Stone:
                        // Stones are added without a cap here, while gold, food, friend points and
                        // construction material are capped.
                        userData_.sstone_ += data.reward_.volume_;
                        break;
                    case RewardData.TYPE.Gold:
                        userData_.money_ += data.reward_.volume_;
                        // The userData property reads and writes userData_, so these checks act on
                        // the same object as the addition above.
                        if (userData.money_max_ < userData_.money_)
                        {
                            userData.money_ = userData.money_max_;
                        }
                        break;
                    case RewardData.TYPE.Food:
                        userData_.food_ += data.reward_.volume_;
                        if (userData.food_max_ < userData_.food_)
                        {
                            userData.food_ = userData.food_max_;
                        }
                        break;
                    case RewardData.TYPE.FriendPoint:
                        userData_.friend_point_ += data.reward_.volume_;
                        // Friend points cap at 10000, the same number SetUserStatus shows as their
                        // maximum.
                        if (10000 < userData.friend_point_)
                        {
                            userData.friend_point_ = 10000;
                        }
                        break;
                    case RewardData.TYPE.ConstructionMaterial:
                        userData_.facilitySutff_ += data.reward_.volume_;
                        if (99999999 < userData.facilitySutff_)
                        {
                            userData.facilitySutff_ = 99999999;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }//void MyDataRenewal(int[] _succrssId, CmpPresentItem[] _items) end

    /// <summary>
    /// アイテム毎に最大値に達しているか判定をセットして返す
    /// </summary>
    /// <returns></returns>
    Dictionary<RewardData.TYPE,bool> GetMaxItem()
    {
        // Builds a flag per reward type telling whether the held amount has reached its limit.
        // Material and Fitment are always false.
        Dictionary<RewardData.TYPE, bool> returnDictionary = new Dictionary<RewardData.TYPE, bool>();

        returnDictionary[RewardData.TYPE.None] = false;

        // Units compare against UserDataManager's MaxUnit, while MyDataRenewal caps at the
        // status's ownunit_max_.
        returnDictionary[RewardData.TYPE.Unit] = Singleton<UserDataManager>.instance.MaxUnit <= myNumUnit_;
        returnDictionary[RewardData.TYPE.Material] = false;
        returnDictionary[RewardData.TYPE.Fitment] = false;
        returnDictionary[RewardData.TYPE.Gold] = Singleton<UserDataManager>.instance.MaxGold <= userData_.money_;
        returnDictionary[RewardData.TYPE.Food] = Singleton<UserDataManager>.instance.MaxFood <= userData_.food_;
        returnDictionary[RewardData.TYPE.Stone] = 99999999 <= userData_.sstone_;
        returnDictionary[RewardData.TYPE.FriendPoint] = 10000 <= userData_.friend_point_;
        returnDictionary[RewardData.TYPE.ConstructionMaterial] = 99999999 <= userData_.facilitySutff_;
        return returnDictionary;
    }//Dictionary<RewardData.TYPE, bool> GetMaxItem() end
    #endregion

    #region SET UP
    /// <summary>
    /// ユーザーステータス周りのセットアップ
    /// </summary>
    /// <param name="_data"></param>
    public void SetUserStatus(bool _maxSet)
    {
        // Pushes gold, friend points and stones to UserDataManager first, then writes the labels.
        Singleton<UserDataManager>.instance.Gold = userData_.money_;
        Singleton<UserDataManager>.instance.FriendPoint = userData_.friend_point_;
        Singleton<UserDataManager>.instance.SpiritStone = userData_.sstone_;

        // Labels are found by child path only when _maxSet is true, and later calls reuse them.
        // The first call therefore has to pass true, or the label fields are still unset.
        if (_maxSet)
        {
            label_gold_ = objDatailWindow_.transform.FindChild("Gold/Value").GetComponent<UILabel>();
            label_numUnit_ = objDatailWindow_.transform.FindChild("Unit/Value").GetComponent<UILabel>();
            label_food_ = objDatailWindow_.transform.FindChild("Food/Value").GetComponent<UILabel>();
            label_sutff_ = objDatailWindow_.transform.FindChild("Sutff/Value").GetComponent<UILabel>();
            label_friendPoint_ = objDatailWindow_.transform.FindChild("FriendPoint/Value").GetComponent<UILabel>();
            label_stone_ = objDatailWindow_.transform.FindChild("Stone/Value").GetComponent<UILabel>();
        }

        // Shows "value/max" for gold, units, food and friend points. Construction material and
        // stones show only the value.
        label_gold_.text = "" + userData_.money_ + "/" + userData_.money_max_;
        label_numUnit_.text = "" + myNumUnit_ + "/" + userData_.ownunit_max_;
        label_food_.text = "" + userData_.food_ + "/" + userData_.food_max_;
        label_sutff_.text = "" + userData_.facilitySutff_;
        label_friendPoint_.text = "" + userData_.friend_point_ + "/" + 10000;
        label_stone_.text = "" + userData_.sstone_;
        // Keeps _Update from rewriting the stone label with the value just written.
        backSetStoneNum_ = userData_.sstone_;
    }

    /// <summary>
    /// 素材の経験値リストをセットする
    /// </summary>
    /// <param name="_power"></param>
    public void SetMaterialPower(Dictionary<int, int> _power)
    {
        // Merges the given powers into myPower_, overwriting existing keys. myPower_ must already
        // have been loaded.
        foreach (int key in _power.Keys)
        {
            myPower_[key] = _power[key];
        }
    }

    /// <summary>
    /// 総ページ数を取得してセットする
    /// </summary>
    /// <param name="_tab">タブ番号</param>
    /// <param name="_numPageItem">ページの数</param>
    public void SetTotalNumPage(PresentBoxData.TopTab _tab, int _numPageItem)
    {
        // A value of -1 leaves the page count untouched. Otherwise a zero total or a zero argument
        // gives 1 page, and any other argument value acts only as a switch.
        if (_numPageItem != -1)
        {
            int maxPage = 1;
            if (totalCount_[_tab] != 0 && _numPageItem != 0)
            {
                // Rounds up: a total of 45 gives 45 / 20 = 2 with remainder 5, so 3 pages.
                maxPage = totalCount_[_tab] / maxPageItem_;
                if ((totalCount_[_tab] % maxPageItem_) != 0)
                {
                    maxPage++;
                }
            }
            maxPage_[_tab] = maxPage;
            // The page display always shows the current tab's maximum, even when a different tab
            // was just updated.
            cmpPageNumber_.maxPageNumber = maxPage_[nowTopTab_];
        }
    }//void SetTotalNumPage(int _numPageItem) end

    /// <summary>
    /// 一括受け取りのチェックを行う
    /// </summary>
    public void CheckAllItemSetButton()
    {
        // The bulk receive button is enabled only when at least one item on the page is checked.
        // The check-all button shows "all_on" when not every page item is checked.
        CmpPresentItem[] checkList = scrollView_.GetCheckPageItem();
        if (checkList.Length == 0)
        {
            SetButton(false);
        }
        else
        {
            SetButton(true);
        }
        SetAllCheckButton(!scrollView_.GetAllCheckPageItem());
    }//void AllitemSetCheck() end

    /// <summary>
    /// 総数を減らす＆振りわけ
    /// </summary>
    /// <param name="_numCearItem">減らす数</param>
    /// /// <param name="_tab">タブ</param>
    void SetTotalCount(int _numCearItem,PresentBoxData.TopTab _tab)
    {
        // Lowers the tab total and clamps nowPage_ into the new page range. maxPage_ is left alone
        // until SetScrollData's delegate recomputes it.
        totalCount_[_tab] -=  _numCearItem;
        int maxPage = totalCount_[_tab] / maxPageItem_;
        if ((totalCount_[_tab] % maxPageItem_) != 0)
        {
            maxPage++;
        }
        // For example, 41 items while on page 2, then 1 received, leaves 40, which is 2 pages, so
        // nowPage_ becomes 1. A total of 0 gives 0 pages, so the index drops to -1 and is raised
        // back to 0 below.
        if (nowPage_ >= maxPage)
        {
            nowPage_ = maxPage - 1;
        }
        if (nowPage_ < 0)
        {
            nowPage_ = 0;
        }
    }
    #endregion

    #region Button Setting Function
    /// <summary>
    /// ボタンの表示、押下可不可を設定する
    /// </summary>
    /// <param name="_button">押せるようにするかどうか</param>
    public void SetButton(bool _button)
    {
        // Changes the button only when its enabled state actually differs, so repeated calls with
        // the same value do nothing.
        BoxCollider collider = objPageGetItemButton_.GetComponent<BoxCollider>();
        if (_button)
        {
            if (collider.enabled == false)
            {
                collider.enabled = true;
                //サイズをコライダーに合わせる
                collider.size = new Vector3(135, 135, 1);

                objPageGetItemButton_.GetComponent<UISprite>().spriteName = "button1_on";
            }
        }
        else
        {
            if (collider.enabled)
            {
                collider.enabled = false;

                objPageGetItemButton_.GetComponent<UISprite>().spriteName = "button1_off";
            }
        }
    }//void SetButton(bool _button) enr

    /// <summary>
    /// 全てのチェックボタンの表示をセットする
    /// </summary>
    /// <param name="_button"></param>
    public void SetAllCheckButton(bool _button)
    {
        // Both the sprite and the button's normal sprite are set so the image stays after the
        // button changes state. TapAllCheckPresent reads this sprite name back as the current
        // mode.
        if (_button)
        {//バツを表示する
            objPageSetItemCheckButton_.GetComponent<UISprite>().spriteName = "all_on";
            objPageSetItemCheckButton_.GetComponent<UIButton>().normalSprite = "all_on";
        }
        else
        { //チェックに変える
            objPageSetItemCheckButton_.GetComponent<UISprite>().spriteName = "all_off";
            objPageSetItemCheckButton_.GetComponent<UIButton>().normalSprite = "all_off";
        }
    }
    #endregion


    #region Tap Function
    /// <summary>
    /// 一括受け取りを行う
    /// </summary>
    public void TapPageAllGetItem()
    {
        //SE
        if(TapSoundFlag)
        {
            // The Other tab plays the reward sound; the other tabs play the select sound.
            if (nowTopTab_ != PresentBoxData.TopTab.Other)
            { 
                Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
            }else
            { 
                Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GET_REWARD), 1.0f);
            }
        }

        //すべてのアイテムを受け取る(ボックスのみ使用)
        if (nowTopTab_ == PresentBoxData.TopTab.Other)
        {
            //受けつけるアイテムが入っていなかったら入れる
            CmpPresentItem[] items = scrollView_.GetCheckPageItem();

            // On the Other tab the checked items are received at once as non-units, without a
            // confirmation window.
            StartCoroutine(_OutputPresent(null, items, false));
        }
        else
        {
            // The active subtab is found by its sprite name "button{i+3}_on", set by SetSubTab.
            // Index 0 is Get, 1 is Eat and 2 is Disassembly.
            GameObject[] subTab = new GameObject[] {objSubTab_.transform.FindChild("Get").gameObject,
                                                    objSubTab_.transform.FindChild("Eat").gameObject,
                                                    objSubTab_.transform.FindChild("Disassembly").gameObject 
                                                };

            for (int i = 0; i < subTab.Length; ++i)
            {
                if (subTab[i].GetComponent<UISprite>().spriteName == "button" + (i + 3) + "_on")
                {
                    if (i == 0)
                    {
                        // Get opens the receive confirmation window with the checked page items.
                        GameObject getConfirmationWindow = NGUITools.AddChild(GameObject.Find("UI Root"), preGetWindow_);
                        CmpPresentBoxGetConfirmationWindow script = getConfirmationWindow.GetComponent<CmpPresentBoxGetConfirmationWindow>();
                        script.gameObject.SetActive(true);
                        script.SetData(scrollView_.GetCheckPageItem(), unitOptionAsset_);
                        script.Open();
                    }
                    else
                    {
                        // Eat and Disassembly share the eat confirmation window. The bool passed
                        // is true for eating and false for dismantling.
                        GameObject eatConfirmationWindow = NGUITools.AddChild(GameObject.Find("UI Root"), preEatWindow_);
                        CmpPresentBoxEatConfirmationWindow scriptEat = eatConfirmationWindow.GetComponent<CmpPresentBoxEatConfirmationWindow>();
                        scriptEat.gameObject.SetActive(true);
                        if (i == 1)
                        {
                            scriptEat.SetData(scrollView_.GetCheckPageItem(), true, unitOptionAsset_,materialAtlas);
                        }
                        if (i == 2)
                        {
                            scriptEat.SetData(scrollView_.GetCheckPageItem(), false, unitOptionAsset_, materialAtlas);
                        }
                        scriptEat.Open();
                    }
                }
            }
        }
        SetTouchMainScrollIcon(false);
    }//void TapPageAllGetItem() end

    /// <summary>
    /// 全てのアイテムをチェック状態にする
    /// </summary>
    public void TapAllCheckPresent()
    {
        // Does nothing on an empty page.
        CmpPresentItem[] pageItems = scrollView_.GetPageItem();
        if (pageItems == null || pageItems.Length == 0)
        {
            return;
        }

        string state = objPageSetItemCheckButton_.GetComponent<UISprite>().spriteName;
        // While the button shows "all_off", a tap unchecks every item and switches it to "all_on".
        // While it shows "all_on", a tap checks every item and switches it to "all_off".
        bool result = state == "all_off";

        scrollView_.SetCheckPageItem(!result);

        SetAllCheckButton(result);
    }//void TapAllCheckPresent() end

    /// <summary>
    /// トップタブをタップした時
    /// </summary>
    /// <param name="_objTap"></param>
    public void TapTopTab(GameObject _objTap)
    {
        // The array order must match TopTab, because the index i is cast to the tab value.
        GameObject[] topTab = new GameObject[] {objTopTab_.transform.FindChild("HuntingUnit").gameObject,
                                                objTopTab_.transform.FindChild("Unit").gameObject,
                                                objTopTab_.transform.FindChild("Other").gameObject};
        
        // Switching tabs always starts from the first page.
        nowPage_ = 0;

        for (int i = 0; i < topTab.Length; ++i)
        {
            Vector3 pos = topTab[i].transform.localPosition;
            Vector3 scale = topTab[i].transform.localScale;
            if (topTab[i].name == _objTap.name)
            {
                //SE
                if(TapSoundFlag)
                { 
                    Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
                }

                // The chosen tab moves to y 280 at full scale; the others sit at y 298 scaled to
                // 0.85.
                pos.y = 280;
                scale = Vector3.one;
                nowTopTab_ = (PresentBoxData.TopTab)i;
                // On the Other tab the subtab bar is hidden and forced back to Get, so the bulk
                // button takes its direct receive path.
                if (i == 2)
                {
                    //他であれば総合タブのみ
                    SetSubTab(objSubTab_.transform.Find(PresentBoxData.SubTab.Get.ToString()).gameObject, false);
                    objSubTab_.SetActive(false);
                }
                else
                {
                    objSubTab_.SetActive(true);
                }
            }   //if (topTab[i].name == _objTap.name) end
            else
            {
                pos.y = 298;
                scale = new Vector3(0.85f, 0.85f, 1);
            }//if (topTab[i].name == _objTap.name) else end

            topTab[i].transform.localPosition = pos;
            topTab[i].transform.localScale = scale;
        }
        //最大ページのセット
        cmpPageNumber_.maxPageNumber = maxPage_[nowTopTab_];
        // Reloads the first page of the new tab from the server; the delegate then refreshes the
        // badges, page count and subtab.
        StartCoroutine(SetScrollData(nowPage_, true));
    }

    /// <summary>
    /// サブタブをタップした時
    /// </summary>
    /// <param name="_objTap"></param>
    public void TapSubTab(GameObject _objTap)
    {
        SetSubTab(_objTap,true);
    }//void TapSubTab(GameObject _objTap) end

    /// <summary>
    /// サブタブのセットアップ
    ///     タップしたものを判定して表示、メインスクロールビューの挙動追加可不可の判定
    /// </summary>
    /// <param name="_objTap"></param>
    public void SetSubTab(GameObject _objTap,bool _isSE)
    {
        //SE
        if(TapSoundFlag && _isSE)
        { 
            Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
        }

        // The array order must match SubTab, because the index i becomes nowSubTab_. The sprites
        // used are button3, button4 and button5 with _on or _off.
        GameObject[] subTab = new GameObject[] {objSubTab_.transform.FindChild("Get").gameObject,
                                                    objSubTab_.transform.FindChild("Eat").gameObject,
                                                    objSubTab_.transform.FindChild("Disassembly").gameObject};
        //貰う一覧
        //食わせる一覧
        //解体する一覧

        for (int i = 0; i < subTab.Length; ++i)
        {
            if (subTab[i].name == _objTap.name)
            {
                subTab[i].GetComponent<UISprite>().spriteName = "button" + (i + 3) + "_on";
                nowSubTab_ = (PresentBoxData.SubTab)i;
                // Refilters the page for the chosen subtab against the current unit count, status,
                // materials and fitments.
                scrollView_.ChangeData(nowSubTab_, myNumUnit_,userData_, myMaterial_, myFitment_);
            }
            else
            {
                subTab[i].GetComponent<UISprite>().spriteName = "button" + (i + 3) + "_off";
            }
        }//for() end

        // Recomputes the bulk and check-all buttons for the refiltered page.
        CheckAllItemSetButton();
    }//void SetSubTab(GameObject _objTap) end

    /// <summary>
    /// 　Nextページボタンをタップした時
    /// </summary>
    /// <param name="_obj"></param>
    public void TapArrow(GameObject _obj)
    {
        // Next and Back move one page, clamped to the valid range. Last and First jump to the end
        // or the start and always fetch from the server.
        bool isConnect = false; //ページ移動時にAPI繋げる必要があるか（datalist）
        int nextPage = nowPage_;
        if (_obj.name == "Next")
        {
            nextPage++;
            if (nextPage >= maxPage_[nowTopTab_])
            {
                nextPage = maxPage_[nowTopTab_] - 1;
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
            nextPage = maxPage_[nowTopTab_] - 1;
            isConnect = true;
        }
        if (_obj.name == "First")
        {
            nextPage = 0;
            isConnect = true;
        }

        // A page change fetches from the server when going forward from an odd page or backward
        // from an even one. For example, 0 to 1 and 3 to 2 do not fetch, while 1 to 2 and 2 to 1
        // do.
        if(nextPage != nowPage_)
        { 
            if(nextPage > nowPage_)
            {
                if(nowPage_ == 1 || nowPage_ % 2 == 1)
                {
                    isConnect = true;
                }
            }else
            {
                if(nowPage_ == 0 || nowPage_ % 2 == 0)
                {
                    isConnect = true;
                }
            }

            // The new page is stored before the reload so the delegate shows the right page
            // number. If clamping left the page unchanged, nothing reloads.
            nowPage_ = nextPage;
            StartCoroutine(SetScrollData(nowPage_, isConnect));
        }


    }//void TapArrow(GameObject _obj) end

    /// <summary>
    /// メインスクロールビューのアイコンの挙動追加可否をセットする
    /// </summary>
    /// <param name="_attach"></param>
    public void SetTouchMainScrollIcon(bool _attach)
    {
    }

    /// <summary>
    /// when tap the history tub(ヒストリータブをタップした際の処理)
    /// シーン遷移
    /// </summary>
    public void TapHistoryButton()
    {
        // Leaves the scene for the history scene by name.
        Application.LoadLevel("PresentBoxHistoryScene");
    }
    #endregion

    public PresentBoxData.TopTab nowTopTab
    {
        get
        {
            return nowTopTab_;
        }
    }

    //歯抜かない情報
    public API.UserStatusData userData
    {
        get
        {
            return userData_;
        }

        set
        {
            userData_ = value;
        }
    }

    public int myNumUnit
    {
        get
        {
            return myNumUnit_;
        }
    }

    public UnitOptionAsset unitOptionAsset
    {
        get { return unitOptionAsset_; }
    }

    public SpriteAsset abilityIconAsset
    {
        get
        {
            return abilityIconAsset_;
        }
    }

    public UIAtlas materialAtlas
    {
        get
        {
            return materialAtlas_;
        }
    }

    public Dictionary<int,int> myPower
    {
        get
        {
            return myPower_;
        }
    }

    /// <summary>
    /// Completion callback with no result, used by the load coroutines and _OutputPresent.
    /// </summary>
    public delegate void LoadEnd();
    /// <summary>
    /// Result callback for eating and dismantling. It takes succeeded and failed ids, a material or
    /// power map, the gold cost, the player unit, the icon asset, learned ability ids and the
    /// material atlas. Dismantling passes null for the asset and the ability ids.
    /// </summary>
    public delegate void UnitResultDelegate(int[] _successIds, int[] _failureIds, Dictionary<int, int> _material, int _cost, AllInOneUnitData _playerUnit, UnitAsset _asset, int[] _abilityIds, UIAtlas _atlas);
}//class CmpPresentBoxSceneMain : CmpBaseScene end
