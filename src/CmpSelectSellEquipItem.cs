/*
 * Shows one equipment entry in the sell list and turns taps on it into actions. SetData stores the
 * data and scene, sets the label for the draw mode and moves the state to Init. Update then starts
 * CreateItem, which fills the icon, count and label, waits a frame and either sets View or calls
 * SetGone; after SetGone, Update hides the object and returns to Idle. A short tap on an unlocked
 * item opens the sell-count window, holding for LONG_TAP_INTERVAL seconds opens the equipment info
 * window, and a drag cancels both.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// SelectSellEquipItemのコンポーネント.
/// </summary>
public class CmpSelectSellEquipItem : MonoBehaviour
{

    #region public

    /// <summary>
    /// ロックのデリゲート.
    /// </summary>
    /// <param name="_id">fitment_master.csv のID.</param>
    /// <param name="_lock">ロック状態.</param>
    public delegate void OnChangeLockStateDelegate(int _id, bool _lock);

    /// <summary>
    /// 表示モード.
    /// </summary>
    public enum DrawMode
    {
        Name,   // 名前.
        Rarity, // レアリティ.
        Type,   // 装備品の種類.
        NUM,
    };


    /// <summary>
    /// プレハブへのパス.
    /// </summary>
    public static readonly string PrefabPath = "Prefabs/Smithy/SelectSellEquipItem";

    /// <summary>
    /// 長押し判定時間.
    /// </summary>
    public static readonly float LONG_TAP_INTERVAL = 1.5f;
    #endregion


    #region private

    /// <summary>
    /// 装備品アイテムのステータス.
    /// </summary>
    private enum State
    {
        Idle,    //　待機中.
        Init,    //　初期化.
        Setting, //　設定完了.
        View,    //　表示.
        Gone,    //　非アクティブ.
    }

    /// <summary>
    /// Set to Init by SetData, Setting while CreateItem runs, View once filled, Gone to be hidden,
    /// then Idle again.
    /// </summary>
    private State state_;  //  状態.
    private DrawMode drawMode_; // 画面モード.

    #endregion

    #region public(インスペクタで設定する物)

    //　装備品アイコン.
    public UISprite spriteIcon_;

    //　名前ラベル.
    public UILabel labelName_;

    //　所持数ラベル.
    public UILabel labelNum_;

    //　ロックフレーム.
    public GameObject frameLock_;

    #endregion

    //　表示する装備品のデータ.
    public AllInOneFitmentData equipData_;

    // ロックボタンが押された時のデリゲート.
    public OnChangeLockStateDelegate changeLockDelegate_;

    // シーン.
    private CmpSmithyScene scene_;
    // exchangeボタンが押されたとき出てくるウィンドウ.
    public CmpUISelectSellEquipNumWindow sellEquipNumWindow_;

    //　押下中フラグ.
    private bool isTap = false;
    // ロングタップの経過タイム.
    private float longTapTime = 0f;

    #region Functionと言われているMonoBehaviourのメソッド.

    /// <summary>
    /// 破棄.
    /// </summary>
    private void OnDestory()
    {
        spriteIcon_ = null;
        labelName_ = null;
        labelNum_ = null;
        frameLock_ = null;
        equipData_ = null;
        changeLockDelegate_ = null;
        scene_ = null;
        sellEquipNumWindow_ = null;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// 開始.
    /// </summary>
    private void Start()
    {

    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        // Init and Gone are each acted on once and then moved on, so CreateItem starts once per
        // SetData and the object is hidden once per SetGone.
        switch (state_)
        {
            case State.Init:
                {
                    StartCoroutine(CreateItem());
                    state_ = State.Setting;
                    break;
                }
            case State.Gone:
                {
                    gameObject.SetActive(false);
                    state_ = State.Idle;
                    break;
                }
            default:
                {
                    break;
                }
        }

        if (isTap)
        {
            // longTapTime is an absolute deadline. When real time passes it while the press is
            // still held, isTap is cleared before the info window opens, so the later release does
            // not also open the sell window. Example: pressed at 10.0 s, the deadline is 11.5 s.
            if (longTapTime < Time.realtimeSinceStartup)
            {
                isTap = false;
                OpenFitmentInfoWindow();
            }
        }

        // Refreshed every frame, so a lock change made by the API call or the info window shows
        // without rebuilding the item; frameLock_ must be assigned even when there is no data.
        if (equipData_ != null)
        {
            //　ロックフレームの表示設定.
            frameLock_.SetActive(equipData_.lock_);
        }
        else
        {
            frameLock_.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// コンポーネント初期化.
    /// </summary>
    private void Init()
    {
        state_ = State.Idle;
    }

    /// <summary>
    /// アイテム初期化.
    /// </summary>
    /// <returns></returns>
    private IEnumerator CreateItem()
    {
        // Reads scene_, so SetData must have run first; the atlas is set even when there is no
        // data.
        spriteIcon_.atlas = scene_.materialAtlas_;


        if (equipData_ != null)
        {
            //　初期化時の表示形態に設定.
            SetMode(drawMode_);

            //　アクティブ化.
            spriteIcon_.gameObject.SetActive(true);

            //　アイコン画像名設定.
            spriteIcon_.spriteName = equipData_.master_.imgName_;

            //　数量設定.
            int volume = equipData_.volume_;
            // Negative stock shows as zero: a volume of -3 becomes "×0".
            if (volume < 0)
            {
                volume = 0;
            }
            labelNum_.text = "×" + volume;
        }

        // Waits one frame before the final state is chosen; with no data the item goes to Gone and
        // Update hides it.
        yield return 0;

        if (equipData_ != null)
        {
            state_ = State.View;
        }
        else
        {
            SetGone();
        }
    }

    /// <summary>
    /// 表示モードを設定.
    /// </summary>
    /// <param name="_drawMode"></param>
    public void SetMode(DrawMode _drawMode)
    {
        // Without data or master the label is cleared. DrawMode.NUM matches no case and leaves the
        // label as it was, but it is still stored as the current mode.
        if (equipData_ != null && equipData_.master_ != null)
        {
            switch (_drawMode)
            {
                case DrawMode.Name:
                    { 

                        //　名前を設定.
                        labelName_.text = equipData_.master_.name_;
                        break;
                    }
                case DrawMode.Type:
                    {
                        labelName_.text = SmithyData.Statics.GetEquipTypeName(equipData_.master_.type_.id_);
                        break;
                    }
                case DrawMode.Rarity:
                    {
                        labelName_.text = SmithyData.Statics.GetEquipRarityName(equipData_.master_.rank_);
                        break;
                    }
            }
        }
        else
        {
            labelName_.text = string.Empty;
        }
        drawMode_ = _drawMode;
    }

    /// <summary>
    /// 非アクティブ化.
    /// </summary>
    public void SetGone()
    {
        state_ = State.Gone;
    }

    /// <summary>
    /// プロシージャを使用した時の作成とデータを設定.
    /// </summary>
    /// <param name="_equipData">装備品のデータ.</param>
    /// <param name="_drawMode">モード.</param>
    /// <param name="_scene"></param>
    public void SetData(AllInOneFitmentData _equipData, DrawMode _drawMode, CmpSmithyScene _scene)
    {
        // equipData_ is set before SetMode so the label uses the new data, and the object is
        // activated so Update runs and acts on Init.
        equipData_ = _equipData;
        SetMode(_drawMode);
        scene_ = _scene;
        
        gameObject.SetActive(true);

        state_ = State.Init;
    }

    /// <summary>
    /// ボタンが押された時.
    /// </summary>
    /// <param name="_pressed"></param>
    private void OnPress(bool _pressed)
    {
        // Presses are ignored with no data or while the scene has an API call in progress;
        // clearing isTap also drops any pending long tap.
        if (equipData_ == null)
        {
            isTap = false;
            return;
        }

        if (scene_ != null && scene_.isConnect_)
        {
            isTap = false;
            return;
        }

        // 押してから離した時.
        if(isTap)
        {
            // Reached only while a press is already tracked. A release before the deadline, or a
            // second press, goes to the else branch and opens the sell-count window for unlocked
            // items, starting at 0. Example: pressed at 10.0 s and released at 10.4 s, the 11.5 s
            // deadline has not passed, so the sell window opens.
            if (!_pressed 
            && longTapTime < Time.realtimeSinceStartup)
            {
                OpenFitmentInfoWindow();
            }
            // 押された時.
            else
            {
                // 売却個数選択ウィンドウを開く
                if(equipData_.lock_ == false
                && sellEquipNumWindow_ != null)
                {
                    sellEquipNumWindow_.OpenWindow(equipData_,0);
                }
            }
        }

        isTap = _pressed;
        if ( isTap )
        {
            longTapTime = Time.realtimeSinceStartup + LONG_TAP_INTERVAL;
        }
    }

    /// <summary>
    /// ドラック
    /// </summary>
    /// <param name="_delta"></param>
    void OnDrag( Vector2 _delta )
    {
        // Any drag cancels the tap, so neither window opens from this press.
        isTap = false;
    }

    /// <summary>
    /// Api通信をして装備品のロックを変更する.
    /// </summary>
    /// <param name="_changeLockState"></param>
    private void ConnectionChangeLockState(bool _changeLockState)
    {
        // Refuses to start while another call is in progress; the error dialog's retry comes back
        // through here.
        if (scene_.isConnect_) 
        {
            return;
        }
        StartCoroutine(_ConnectionChangeLockState(_changeLockState));
    }

    /// <summary>
    /// Api通信をして装備品のロックを変更する.
    /// </summary>
    /// <param name="_changeLockState"></param>
    private IEnumerator _ConnectionChangeLockState(bool _changeLockState)
    {
        TraceLogUtility.Log("ConnectionChangeLockState : start");
        scene_.ShowLoadingDialog();
        bool res = false;
        // Set before the request so presses and new lock requests are blocked until the response
        // arrives; both response paths clear it.
        scene_.isConnect_ = true;
        Singleton<API.Connector>.instance.UpdateFitment(
        (API.Response _res) =>
        {
            scene_.DismissLoadingDialgog();
            if (_res.isSuccess())
            {
                TraceLogUtility.Log("ConnectionChangeLockState : success");
                // res ends the wait loop below; the lock state and delegate are updated only on
                // success, keyed by the master id.
                res = true;
                scene_.isConnect_ = false;
                equipData_.lock_ = _changeLockState;
                if (changeLockDelegate_ != null)
                {
                    changeLockDelegate_(this.equipData_.master_.id_, _changeLockState);
                }
            }
            else
            {
                TraceLogUtility.Log("ConnectionChangeLockState : error");
                res = true;
                scene_.isConnect_ = false;
                Singleton<API.Connector>.instance.LaunchError(
                _res,
                GameObject.Find("UI Root"),
                (Dialog.DialogButtonType _type) =>
                {
                    // Only the positive button retries, with the same requested lock state.
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        ConnectionChangeLockState(_changeLockState);
                    }
                },
                false);
            }
        }, equipData_.master_.id_, _changeLockState);
        // Keeps the coroutine alive one frame at a time until the response callback runs.
        while (res == false)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// 装備品情報ウィンドをを開く.
    /// </summary>
    private void OpenFitmentInfoWindow()
    {
        // Creates the info window from CmpFitmentInfoWindow's prefab path as a child of the object
        // named "UI Root".
        GameObject obj = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab(CmpFitmentInfoWindow.prefabPath));
        CmpFitmentInfoWindow cmpFitmentInfo = obj.GetComponent<CmpFitmentInfoWindow>();

        cmpFitmentInfo.SetBaseScene(scene_);
        // Lock changes made in the info window are passed on through changeLockDelegate_, read
        // when the window closes.
        cmpFitmentInfo.closedDelegate_ = (int _id, bool _lock) =>
        {
            if (changeLockDelegate_ != null)
            {
                changeLockDelegate_(_id, _lock);
            }
        };
        cmpFitmentInfo.SetData(this.equipData_);
    }
}
