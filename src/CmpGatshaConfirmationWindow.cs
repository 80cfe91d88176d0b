/*
 * Confirmation window for drawing a gacha with either spirit stones or friend points, plus the
 * network sequence that performs the draw. SetData_Stone or SetData_Friend records the draw
 * parameters and picks one of four states from whether the balance covers the cost. TapYesButton
 * acts on that state: it starts the draw through the scene's CmpGatshaSceneMain, opens the shop,
 * or goes hunting. _ExeGatshaResult calls the draw API, then chains icon loading, unit option
 * assets and the unit dictionary fetch, storing each result in the shared "Gatsha" intent. It
 * reports through its delegate: -1 on success, -2 for unhandled errors, or the server's error code
 * for an expired gacha or a first-draw mismatch.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CmpGatshaConfirmationWindow : CmpUIWindow
{
    private CmpGatshaSceneMain cmpBaseScene_;
    /// <summary>
    /// Chooses what the yes button does. The _ok states start the draw, while the _no states lead
    /// to the shop (stones) or to hunting (friend points).
    /// </summary>
    private State pointState_ = State.Stone_ok;
    private int gatshaId_;
    private int playNum_;
    private int useNum_;
    private bool costType_stone_;
    private int gatshaFirstType_;

    private enum State
    {
        Stone_ok,
        Stone_no,
        Friend_ok,
        Friend_no
    }

    /// <summary>
    /// Receives -1 on success, -2 for an unhandled failure, or the server error code for an expired
    /// gacha or a first-draw flag mismatch.
    /// </summary>
    public delegate void ExeFinishedDelegate(int _error);

    public delegate void LoadEnd();

    public delegate void UnitLoadedDelegate(Dictionary<string, Sprite> _unitIconList);

    public UILabel label_title_;
    public UILabel label_confirmation_;
    public UILabel label_nowNum_;
    public UILabel label_useNum_;
    public UILabel label_yesText_;
    public UILabel label_noText_;
    public GameObject objTutorial_;

    //動作開始
    void Start()
    {
    }

    //処理
    void Update()
    {
    }

    public void SetData_Stone(CmpGatshaSceneMain _cmpBase, int _id, string _gatshaName, int _playNum, int _firstType, int _nowNum, int _useNum)
    {
        costType_stone_ = true;
        cmpBaseScene_ = _cmpBase;
        gatshaId_ = _id;
        playNum_ = _playNum;
        useNum_ = _useNum;
        gatshaFirstType_ = _firstType;

        label_title_.text = _gatshaName;
        label_nowNum_.text = "現在の精霊石:" + _nowNum + "個";
        label_useNum_.text = "使用する精霊石:" + _useNum + "個"; ;
        // An equal balance is enough, so holding 5 with a cost of 5 allows the draw. When short,
        // the yes and no labels are relabelled to buy or cancel.
        if (_useNum <= _nowNum)
        {
            label_confirmation_.text = _gatshaName + "を\n" + _playNum.ToString() + "回引きます。よろしいですか？";
            pointState_ = State.Stone_ok;
        }
        else
        {
            label_confirmation_.text = "精霊石が不足しています。";
            label_yesText_.text = "精霊石購入";
            label_noText_.text = "キャンセル";
            pointState_ = State.Stone_no;
        }
    }

    public void SetData_Friend(CmpGatshaSceneMain _cmpBase, int _id, string _gatshaName, int _playNum, int _firstType, int _nowNum, int _useNum)
    {
        costType_stone_ = false;
        cmpBaseScene_ = _cmpBase;
        gatshaId_ = _id;
        playNum_ = _playNum;
        useNum_ = _useNum;
        gatshaFirstType_ = _firstType;

        label_title_.text = _gatshaName;
        label_nowNum_.text = "現在の友軍ポイント:" + _nowNum + "P";
        label_useNum_.text = "使用する友軍ポイント:" + _useNum + "P"; ;
        // Same check as the stone version, but a shortfall offers hunting instead of the shop.
        if (_useNum <= _nowNum)
        {
            label_confirmation_.text = _gatshaName + "を\n" + _playNum.ToString() + "回引きます。よろしいですか？";
            pointState_ = State.Friend_ok;
        }
        else
        {
            label_confirmation_.text = "友軍ポイントが不足しています。";
            label_yesText_.text = "狩りへ";
            label_noText_.text = "キャンセル";
            pointState_ = State.Friend_no;
        }
    }

    //精霊石不足、再表示
    private void ErrorReOpen_Stone()
    {
        Close();

        // Assigned after Close(). Once closing finishes, the delegate reopens the window in the
        // Stone_no state, so the yes button now opens the shop.
        closeFinishDelegate_ = delegate()
        {
            Open();
            label_confirmation_.text = "精霊石が不足しています。";
            label_yesText_.text = "精霊石購入";
            label_noText_.text = "キャンセル";
            pointState_ = State.Stone_no;
        };
    }

    //友軍ポイント不足、再表示
    public void ErrorReOpen_Friend()
    {
        Close();

        // Runs when the server reports a friend-point shortage. It reopens the window in the
        // Friend_no state, so the yes button leads to hunting.
        closeFinishDelegate_ = delegate()
        {

            Open();
            label_confirmation_.text = "友軍ポイントが不足しています。";
            label_yesText_.text = "狩りへ";
            label_noText_.text = "キャンセル";
            pointState_ = State.Friend_no;
        };
    }

    /// <summary>
    /// はいボタン押下時の処理.
    /// </summary>
    public void TapYesButton()
    {
        switch(pointState_)
        {
            case State.Stone_ok:
            case State.Friend_ok:
                StartCoroutine(GameObject.Find("RootObject/Script").GetComponent<CmpGatshaSceneMain>()._ExeGatshaResult());
                break;
            case State.Stone_no:
                // The window is closed before the shop window is created and opened over the UI
                // root.
                TapCloseButton();
                OpenShopWinodw();
                break;
            case State.Friend_no:
                GameObject.Find("RootObject/Script").GetComponent<CmpGatshaSceneMain>().GoHunting();
                break;
        }
    }

    public IEnumerator _ExeGatshaResult(ExeFinishedDelegate _delegate)
    {
        IntentManager manager = Singleton<IntentManager>.instance;
        // The "Gatsha" intent is created on first use and carries the draw results to whoever
        // reads it later.
        IntentManager.Intent intent = manager.getIntent("Gatsha");
        if (intent == null)
        {
            intent = new IntentManager.Intent();
            manager.putIntent("Gatsha", intent);
            intent = manager.getIntent("Gatsha");
        }

        intent.putInt("FirstId", gatshaId_);    // 初回ガチャかチェックする用.

        bool res = false;
        bool error = false;
        // res is set only at the end of the success chain or immediately on failure, and the loop
        // below polls it once per frame.
        Singleton<API.Connector>.instance.DoGashapons((API.Response _res) =>
        {
            if (_res.isSuccess())
            {
                if (costType_stone_)
                {
                    UserDataManager manager_ = Singleton<UserDataManager>.instance;
                    // The balance is reduced locally only after the server accepts the draw.
                    manager_.SpiritStone -= useNum_;
                }
                else
                {
                    UserDataManager manager_ = Singleton<UserDataManager>.instance;
                    manager_.FriendPoint -= useNum_;
                }

                API.PresentData[] getPresent = _res.ReadPresents();
                intent.putObject("GatshaPresent", getPresent);

                // Each step starts only when the previous one finishes: icons, then unit option
                // assets, then the unit dictionary.
                LoadUnit((Dictionary<string, Sprite> _unitIconList) =>
                {
                    intent.putObject("GatshaUnitIcon", _unitIconList);

                    UnitOptionAsset.Load((UnitOptionAsset _data) =>
                    {
                        intent.putObject("PieceAssets", _data);

                        StartCoroutine(_GetUnitDictionary(() =>
                        {
                            res = true;
                        }));
                        
                    }, true);

                }, getPresent);
            }
            else
            {
                res = true;
                error = true;

                int errorCode = 0;
                if (_res.resultInfo_ != null)
                {
                    errorCode = _res.resultInfo_.err_code_;
                }
                // These two errors are passed to the caller. Point shortages instead dismiss the
                // loading dialog and reopen this window with the shortage message.
                if (errorCode == (int)API.ErrorCode.ERR_GACHA_OUT_OF_DATETIME || errorCode == (int)API.ErrorCode.ERR_GACHA_NOT_MATCH_FIRST_FLAG)
                {
                    _delegate(errorCode);
                }
                else
                {
                    if (errorCode == (int)API.ErrorCode.ERR_GACHA_NOT_ENOUGH_FPOINT)//フレンド不足
                    {
                        cmpBaseScene_.DismissLoadingDialgog(null);
                        ErrorReOpen_Friend();
                    }
                    else if (errorCode == (int)API.ErrorCode.ERR_GACHA_NOT_ENOUGH_SSTONE)//精霊石不足
                    {
                        cmpBaseScene_.DismissLoadingDialgog(null);
                        ErrorReOpen_Stone();
                    }
                    else
                    {
                        _delegate(-2);
                    }
                }
            }
        }, gatshaId_, playNum_, gatshaFirstType_);
        while (!res)
        {
            yield return 0;
        }
        // On failure the delegate has already been called or the window reopened, so nothing more
        // is reported here.
        if(error)
        {
            yield break;
        }

        // Reached only after the whole success chain has set res.
        intent.putBool("GatshaType", true);
        _delegate(-1);
    }

    private IEnumerator _GetUnitDictionary(LoadEnd _load)
    {
        // Shows the loading dialog on every call, including retries started from the error dialog.
        cmpBaseScene_.ShowLoadingDialog();
        // 図鑑情報を取得しにいく.
        IntentManager manager = Singleton<IntentManager>.instance;
        IntentManager.Intent intent = manager.getIntent("Gatsha");
        if (intent == null)
        {
            intent = new IntentManager.Intent();
            manager.putIntent("Gatsha", intent);
            intent = manager.getIntent("Gatsha");
        }
        bool res = false;
        bool error = false;
        Singleton<API.Connector>.instance.GetUnitDictionary(
                (API.Response _res) =>
                {
                if (_res.isSuccess())
                {
                    // Stores the "history" id array from the response under "OpenIds" in the same
                    // intent.
                    intent.putObject("OpenIds", _res.json_.GetIntArray("history"));

                    res = true;
                }
                else
                {
                    res = true;
                    error = true;
                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find ("UI Root"), (Dialog.DialogButtonType _type) =>
                            {
                            if (_type == Dialog.DialogButtonType.Positive)
                            {
                                // A retry starts a new coroutine with the same callback. This run
                                // stops at the error check, so _load is called only after a
                                // successful fetch.
                                StartCoroutine(_GetUnitDictionary(_load));
                            }
                            }, false);
                }
                });
        while (!res)
        {
            yield return 0;
        }
        if (error)
        {
            yield break;
        }
        _load();
    }

    private void LoadUnit(UnitLoadedDelegate _loded, API.PresentData[] _getPresent)
    {
        StartCoroutine(_LoadUnit(_loded, _getPresent));
    }

    private IEnumerator _LoadUnit(UnitLoadedDelegate _loded, API.PresentData[] _getPresent)
    {
        // Waits one frame before loading the master unit data.
        yield return 0;
        Dictionary<int, MasterUnitData> units = MasterUnitData.Load();

        Dictionary<string, Sprite> unitIconList = new Dictionary<string, Sprite>();

        for (int i = 0; i < _getPresent.Length; i++)
        {
            // ユニットかを確認.
            bool ret = false;
            // Presents whose reward id is not a unit key are skipped, and so are units whose icon
            // was already loaded, so each image name is loaded once.
            if (units.ContainsKey(_getPresent[i].reward_.id_) == false)
            {
                continue;
            }

            // アイコンが無かったらロードする.
            string imgName = units[_getPresent[i].reward_.id_].imgName_;
            if (unitIconList.ContainsKey(imgName))
            {
                continue;
            }

            UnitAsset.Load(imgName, (UnitAsset _data) =>
            {
                if (_data.isSuccess() == true)
                {
                    _data.ReadIconSprite();
                    _data.CloseBundle();
                    ret = true;

                    unitIconList.Add(imgName, _data.GetIconSprite());
                }
                // ret is set even when the load fails, so the loop moves on and that icon is
                // simply left out of the dictionary.
                ret = true;
            });

            //ロードが終わるまで待機する.
            while (!ret)
            {
                yield return 0;
            }
        }

        _loded(unitIconList);
    }

    public void OpenShopWinodw()
    {
        Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIShopWindow.PrefabPath, (GameObject _prefab) =>
        {
            GameObject uiRoot = GameObject.Find("UI Root");
            GameObject obj = NGUITools.AddChild(uiRoot, _prefab);
            StartCoroutine(_OpenShopWindow(obj));
        });
    }

    private IEnumerator _OpenShopWindow(GameObject _obj)
    {
        // Waits one frame after the prefab is instantiated before its component is looked up and
        // opened.
        yield return 0;

        CmpUIShopWindow cmpShopWindow = _obj.GetComponent<CmpUIShopWindow>();
        if (cmpShopWindow != null)
        {
            cmpShopWindow.OpenwWindow(cmpBaseScene_);
            // The shop window's GameObject is destroyed once the shop finishes closing.
            cmpShopWindow.closeFinishDelegate_ = delegate()
            {
                Destroy(_obj);
            };
        }
    }

    public void SetTutorial()
    {
        objTutorial_.SetActive(true);
        // Disabling the colliders of the no and close buttons stops them receiving taps, so during
        // the tutorial only the yes button responds.
        windowUISprite_.transform.FindChild("NoButton").GetComponent<BoxCollider>().enabled = false;
        windowUISprite_.transform.FindChild("CloseButton").GetComponent<BoxCollider>().enabled = false;
    }

    public void TapCloseButton()
    {
        // The destroy callback is set before Close() so it is in place when closing finishes.
        closeFinishDelegate_ = delegate()
        {
            Destroy(gameObject);
        };
        Close();
    }
}
