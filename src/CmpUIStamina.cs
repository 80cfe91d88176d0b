/*
 * Drives a stamina gauge. SetStamina loads the current and maximum points and starts a countdown.
 * Each frame, Update runs two state machines: one animates the bar during Payment or Charge and
 * writes the final value to UserDataManager, and the other adds points each time another recovery
 * interval passes. Timed recovery pauses while a bar animation runs and while a recovery request
 * is pending. The spirit-stone recovery goes from a dialog to either the RecoveryStamina request
 * or the shop window, and closing the shop reopens the dialog.
 */
using Dialog;
using UnityEngine;

// ===================================================================================
/// <summary>
/// スタミナゲージ
/// </summary>
public class CmpUIStamina : MonoBehaviour, DialogCallbackListener {

    /// <summary>
    /// Idle stops timed recovery. Update lets each frame add points for elapsed intervals.
    /// Connection holds recovery while a RecoveryStamina request is pending.
    /// </summary>
    private enum State
    {
        Idle, Update, Connection,
    }

    /// <summary>
    /// Each Setup step resets counter_ and sets the colour in a single frame. The middle step
    /// animates over several frames. The End step restores the base colour and returns to Idle.
    /// </summary>
    private enum ChangeState
    {
        Idle, PaymentSetup, Payment, PaymentEnd, ChargeSetup, Charge, ChargeEnd,
    }

    // スタミナ回復文言
    public static readonly string ChargeLabel = "あと{0:D2}:{1:D2}";

    // 1.0f が変化インターバルの倍数
    public static readonly float ANIM_SPEED = 10.0f;

    public UISprite barSprite_;
    public UILabel staminaMaxLabel_;
    public UILabel staminaNowLabel_;
    public UILabel chargeLimitLabel_;

    /// <summary>
    /// barWidth_ is the bar's full width, captured in Start; SetBargauge scales it by the shown
    /// value divided by maxPoint_.
    /// </summary>
    private UIWidget barWidget_;
    private float barWidth_;
    private State state_;
    private ChangeState changeState_;

    // 一分
    private int oneSecond_;

    // 一分あたり回復
    private int onePoint_;

    // 秒数
    private double chargeSecond_;

    // 経過秒数
    private double currentSecond_;

    // 変化チェック秒数
    private int checkSecond_;

    // 保存秒数
    private int saveSecond_;

    // 経過時間計測
    private TimeKeeper timeKeeper_;

    // 表示アニメ用
    private float counter_;

    // 支払いポイント
    private int paymentPoint_;

    // 回復ポイント
    private int chargePoint_;

    // 表示変化ポイント
    private int changeCurrentPoint_;

    // バーカラー（通常）
    private Color baseColor_;
    // バーカラー（回復）
    private Color chargeColor_;
    // バーカラー（支払い）
    private Color paymentColor_;
    // バーカラー（現在色）
    private Color currentColor_;

    // 親ダイアログ
    private CmpBaseScene cmpBaseScene_;
    // 親ダイアログ
    private GameObject dialogParent_;
    // ダイアログアイテム
    private DialogItem dialogItem_;
    // スタミナ回復時の精霊石の使用確認をする
    private bool useSpiritStone_;
    // キャンセルフラグ
    private bool chargeCancel_;

    // 支払い処理終了デリゲート
    public OnStaminaPaymentDelegate paymentDelegate_;
    /// <summary>
    /// Invoked in the PaymentEnd step, one frame after point_ and UserDataManager.Stamina have been
    /// lowered.
    /// </summary>
    public delegate void OnStaminaPaymentDelegate();

    // 追加デリゲート
    public OnStaminaAddDelegate staminaAddDelegate_;
    /// <summary>
    /// Invoked by OnClickAdd, and never while IsCharge is true.
    /// </summary>
    public delegate void OnStaminaAddDelegate();

    /// <summary>
    /// 状態プロパティ（最大所持数）
    /// </summary>
    public int maxPoint_ {
        // Set by SetStamina; SetBargauge divides by it, so it has to be positive before the bar is
        // drawn.
        get; private set;
    }

    /// <summary>
    /// 状態プロパティ（現在所持数）
    /// </summary>
    public int point_ {
        // Changes only when an animation reaches its end; until then the bar and label show point_
        // offset by counter_ instead.
        get; private set;
    }

    /// <summary>
    /// 破棄時処理
    /// </summary>
    void OnDestroy()
    {
        barSprite_ = null;
        staminaMaxLabel_ = null;
        staminaNowLabel_ = null;
        chargeLimitLabel_ = null;
        barWidget_ = null;
        paymentDelegate_ = null;
        staminaAddDelegate_ = null;
        if(timeKeeper_ != null)
        {
            timeKeeper_ = null;
        }

        dialogParent_ = null;
        if(dialogItem_ != null)
        {
            // dialogItem_ holds only the most recently created dialog, so only that one is
            // destroyed here.
            dialogItem_.Destroy();
            dialogItem_ = null;
        }

        cmpBaseScene_ = null;
    }

    void Awake()
    {
        // Created in Awake rather than Start, so SetStamina can call SetTime even if it runs
        // before Start.
        timeKeeper_ = new TimeKeeper();
        state_ = State.Idle;
        changeState_ = ChangeState.Idle;
    }

    // 初期化
	void Start () {
        paymentPoint_ = 0;
        // Without barSprite_, the colours keep their defaults and SetBargauge and SetBarColor do
        // nothing.
        if(barSprite_) {
            baseColor_ = barSprite_.color;
            barWidget_ = barSprite_.GetComponent<UIWidget>();
            barWidth_ = barWidget_.width;
        }
        // Both tint colours copy the bar's alpha, so only the hue changes while animating.
        chargeColor_ = new Color(1.0f, 1.0f, 1.0f, baseColor_.a);
        paymentColor_ = new Color(0.8f, 0.5f, 0.0f, baseColor_.a);
        
    }

    // スタミナゲージ
    void Update(){
        // This switch runs before the State switch, so a Charge started by timed recovery later in
        // this frame is set up on the next frame.
        switch (changeState_)
        {
            case ChangeState.Idle:
            {
                break;
            }
            // 減らす初期化
            case ChangeState.PaymentSetup:
                counter_ = 0.0f;
                currentColor_ = paymentColor_;
                SetBarColor(currentColor_);
                changeState_ = ChangeState.Payment;
                break;
            // 減らす
            case ChangeState.Payment:
                // ANIM_SPEED 10 makes counter_ grow by ten points per second. For example, at 60
                // frames per second it grows about 0.167 per frame, so a payment of 5 takes about
                // 30 frames.
                counter_ += Time.deltaTime * ANIM_SPEED;
                // Once counter_ overshoots, it is clamped to the exact amount, so the saved value
                // drops by exactly paymentPoint_.
                if(paymentPoint_ < counter_)
                {
                    counter_ = paymentPoint_;
                    changeState_ = ChangeState.PaymentEnd;
                    SetBargauge(-counter_);
                    // 最大値を計算し、直接代入
                    point_ = Mathf.FloorToInt(point_ - counter_);
                    // Stamina is written back only here; the values in between exist only on
                    // screen.
                    Singleton<UserDataManager>.instance.Stamina = point_;
                }
                else
                {
                    // The bar and label show point_ minus counter_, while point_ itself stays
                    // unchanged.
                    SetBargauge(-counter_);
                }
                break;
            // 減らし終了
            case ChangeState.PaymentEnd:
                // The payment delegate fires on the frame after the commit.
                OnPaymentFinish();
                currentColor_ = baseColor_;
                SetBarColor(currentColor_);
                changeState_ = ChangeState.Idle;
                break;
            // 増やす初期化
            case ChangeState.ChargeSetup:
                counter_ = 0.0f;
                currentColor_ = chargeColor_;
                SetBarColor(currentColor_);
                changeState_ = ChangeState.Charge;
                break;
            // 増やす
            case ChangeState.Charge:
                // Mirrors Payment with a positive offset; SetBargauge caps the shown value at
                // maxPoint_, but point_ is not capped when it is saved.
                counter_ += Time.deltaTime * ANIM_SPEED;
                if(chargePoint_ < counter_)
                {
                    counter_ = chargePoint_;
                    changeState_ = ChangeState.ChargeEnd;
                    SetBargauge(counter_);
                    // 最大値を計算し、直接代入
                    point_ = Mathf.FloorToInt(point_ + counter_);
                    Singleton<UserDataManager>.instance.Stamina = point_;
                }
                else
                {
                    SetBargauge(counter_);
                }
                break;
            // 増やし終了
            case ChangeState.ChargeEnd:
                currentColor_ = baseColor_;
                SetBarColor(currentColor_);
                changeState_ = ChangeState.Idle;
                // Once full, the countdown is set to zero and UpdateChageLimit disables the label,
                // as long as the last value it drew was not already 0.
                if (maxPoint_ <= point_)
                {
                    chargeSecond_ = 0;
                    currentSecond_ = 0;
                    UpdateChageLimit(currentSecond_);
                }
                break;
        }

        switch (state_)
        {
            case State.Idle:
                break;

            case State.Update:
            {
                // Recovery is skipped only during the Charge and Payment steps; the interval loop
                // then catches up on all time elapsed meanwhile.
                if (IsCharge())
                {
                    break;
                }
                // 経過時間計測
                currentSecond_ = timeKeeper_.GetTimeLeftSeconds(chargeSecond_);
                // 秒数が経過しているか確認
                int addPoint = 0;
                // Each pass moves checkSecond_ down one interval and adds onePoint_, so several
                // elapsed intervals add up. Example: with oneSecond_ 300 and checkSecond_ 600, a
                // reading of 599 gives one pass and leaves checkSecond_ at 300, while a reading of
                // 250 gives two passes and leaves it at 0.
                while (currentSecond_ < checkSecond_)
                {
                    checkSecond_ -= oneSecond_;
                    addPoint += onePoint_;
                }
                if (0 < addPoint)
                {
                    // Charge replaces any pending chargePoint_ and restarts the animation from
                    // ChargeSetup.
                    Charge(addPoint);
                }

                // The label is rebuilt only when the whole-second value changes.
                UpdateChageLimit(currentSecond_);

                // 全回復していたら更新停止
                if (timeKeeper_.CheckPassageSeconds(chargeSecond_))
                {
                    TraceLogUtility.Log("//////////////////////////////// " + currentSecond_);
                    // Once TimeKeeper reports that chargeSecond_ has passed, recovery stops until
                    // SetStamina is called again.
                    state_ = State.Idle;
                }
                break;
            }

            // Nothing happens here; timed recovery waits until the request callback sets state_
            // again.
            case State.Connection:
                break;
        }
	}

    // チャージ中？
    public bool IsCharge()
    {
        // The Setup and End steps are not counted, so on those single frames OnClickAdd and timed
        // recovery are not blocked.
        if (changeState_ == ChangeState.Charge || changeState_ == ChangeState.Payment)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 親シーン取得
    /// </summary>
    public void SetScene(CmpBaseScene _scene)
    {
        cmpBaseScene_ = _scene;
    }

    /// <summary>
    /// スタミナを設定する
    /// </summary>
    /// <param name="_maxPoint"> 最大所持数 </param>
    /// <param name="_point"> 所持数 </param>
    /// <param name="_limitSecond"> 最大まで秒数 </param>
    /// <param name="_oneSecond"> 一分を秒に変換した値 </param>
    /// <param name="_onePoint"> 一分で回復する所持数 </param>
    public void SetStamina(int _maxPoint, int _point, double _limitSecond, int _oneSecond, int _onePoint)
    {
        // oneSecond_ must be positive: zero throws DivideByZeroException in the modulo below, and
        // the interval loop in Update depends on it lowering checkSecond_.
        maxPoint_ = _maxPoint;
        point_ = _point;
        oneSecond_ = _oneSecond;
        onePoint_ = _onePoint;

        // サーバー時刻計算
        System.DateTime jst = System.DateTime.Now;
        // Elapsed time comes from the device's local clock, measured against
        // UserDataManager.BaseTimeStamina. Example: with a 900 s limit, 250 s elapsed and
        // oneSecond_ 300, chargeSecond_ is 650 and the remainder is 50. checkSecond_ therefore
        // starts at 600, and the first point arrives 50 s from now.
        long nowTime = CommonUtility.DateToTime(jst);
        // 経過時間計算
        long pastTime = nowTime - Singleton<UserDataManager>.instance.BaseTimeStamina;
        // 全回復までの秒数
        chargeSecond_ = _limitSecond - pastTime;
        // 秒数が0以下なら0秒にする
        if(chargeSecond_ < 0)
        {
            // A limit that has already passed gives a countdown of 0 rather than a negative value.
            chargeSecond_ = 0.0f;
        }
        // 経過時間初期化
        currentSecond_ = 0.0f;
        // 何秒残っているか
        int remainder = (int)chargeSecond_ % oneSecond_;
        // 変化チェック秒数
        checkSecond_ = (int)chargeSecond_ - remainder;
        // 最大値表示更新
        if (staminaMaxLabel_)
        {
            staminaMaxLabel_.text = maxPoint_.ToString();
        }

        // 現在値表示更新
        UpdateCurrentPointLabel(point_);

        // -1 never equals a floored non-negative second, so the next UpdateChageLimit always
        // redraws the label.
        saveSecond_ = -1;
        // TimeKeeper restarts from now, since chargeSecond_ already subtracts the time elapsed
        // since BaseTimeStamina.
        timeKeeper_.SetTime();
        state_ = State.Update;
        // 回復まで表記の更新
        UpdateChageLimit(chargeSecond_);

        // The bar is drawn a frame later, after Start has set barWidget_ and barWidth_, even when
        // SetStamina runs right after the component is created.
        StartCoroutine(_SetStamina());
    }

    // スタミナゲージに反映するのを1フレームずらす
    private System.Collections.IEnumerator _SetStamina()
    {
        yield return 0;
        // An offset of 0 draws point_ as it stands.
        SetBargauge(0);
    }

    // 回復まで表記の更新
    // _second：総秒数
    private void UpdateChageLimit(double _second)
    {
        // Example: 650.7 s floors to 650 and is drawn as 10:50 through ChargeLabel's D2 format;
        // minutes above 99 widen, so 6000 s gives 100:00.
        int floorSec = Mathf.FloorToInt((float)_second);
        // 分単位が変わっていなければ更新しない
        if(floorSec == saveSecond_)
        {
            // Repeated calls within the same whole second return here, so the label is rebuilt at
            // most once per second.
            return;
        }
        saveSecond_ = floorSec;
        if (chargeLimitLabel_)
        {
            // 分、秒に変換
            int minutes = saveSecond_ / 60;
            int seconds = saveSecond_ % 60;
            // 経過時間の減っている時間が表示
            chargeLimitLabel_.enabled = (0 < _second);
            // 回復まで表記の更新
            chargeLimitLabel_.text = string.Format(ChargeLabel, minutes, seconds);
        }
    }

    // 現在値の表示を更新する
    private void UpdateCurrentPointLabel(int _point)
    {
        // 現在値表示更新
        if (staminaNowLabel_)
        {
            staminaNowLabel_.text = _point.ToString();
        }
    }

    /// <summary>
    /// スタミナが足りるか確認
    /// </summary>
    /// <param name="_point"> 支払いポイント </param>
    public bool CheckPayment(int _point)
    {
        // Paying exactly point_ is allowed (10 of 10 leaves 0). The check reads point_, which does
        // not yet include a payment that is still animating.
        if(point_ - _point < 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// スタミナを支払う
    /// </summary>
    /// <param name="_point"> 支払いポイント </param>
    public void Payment(int _point)
    {
        // Only the amount is recorded here; Update does the work over the next frames. A second
        // call before PaymentEnd replaces the amount and restarts counter_ from 0.
        paymentPoint_ = _point;
        changeState_ = ChangeState.PaymentSetup;
    }

    /// <summary>
    /// スタミナを回復
    /// </summary>
    /// <param name="_point"> 回復ポイント </param>
    public void Charge(int _point)
    {
        // As with Payment, a call during the animation replaces chargePoint_ and restarts from
        // counter_ 0.
        chargePoint_ = _point;
        changeState_ = ChangeState.ChargeSetup;
    }

    // バーの色を変更する
    private void SetBarColor(Color _color)
    {
        if(barSprite_)
        {
            barSprite_.color = _color;
        }
    }

    // ゲージを変えるのは内部処理のみ
    private void SetBargauge(float _addPoint)
    {
        if (!barSprite_)
        {
            return;
        }

        // The shown value is point_ plus the offset, capped at maxPoint_ but not held at 0.
        // Example: point_ 40, offset -5.5, maxPoint_ 100 and barWidth_ 200 give a ratio of 0.345,
        // a width of 69 and a label of 34.
        float staminaMax = (point_ + _addPoint);
        if (maxPoint_ < staminaMax)
        {
            staminaMax = maxPoint_;
        }

        // バーの長さを計算
        float percent = staminaMax / maxPoint_;

        TraceLogUtility.Log("SetBargauge=" + percent);
        // 移動開始
        int width = Mathf.FloorToInt(barWidth_ * percent);
        if(barWidget_)
        {
            barWidget_.width = width;
        }

        // 現在値表示更新
        UpdateCurrentPointLabel(Mathf.FloorToInt(staminaMax));
    }

    // スタミナ減少終了デリゲート実行
    private void OnPaymentFinish()
    {
        if (paymentDelegate_ != null)
        {
            paymentDelegate_();
        }
    }

    /// <summary>
    /// OnClick_Add
    /// </summary>
    public void OnClickAdd()
    {
        // Ignored during Charge or Payment, so a recovery cannot start in the middle of a bar
        // animation.
        if (IsCharge())
        {
            return;
        }

        if(staminaAddDelegate_ != null)
        {
            staminaAddDelegate_.Invoke();

            // The analytics event is logged only when a handler was set and invoked.
            if (GoogleAnalyticsManager.Instance != null)
            {
                GoogleAnalyticsManager.Instance.LogEvent("行動検証",
                                                         "スタミナ回復「＋」ボタン",
                                                         "スタミナ回復「＋」ボタン押下",
                                                         1L);
            }
        }
    }

    // 回復確認ダイアログの表示
    public void ShowChargeDialog(GameObject _parent, int _needCount, int _haveCount, DialogCallbackListener _listener)
    {
        dialogParent_ = _parent;

        // Both flags are reset here; the dialog coroutine and the button callback set them again.
        useSpiritStone_ = false;
        chargeCancel_ = false;

        StartCoroutine(_ShowChargeDialog(_parent, _needCount, _haveCount, _listener));
    }
    
    // 回復確認ダイアログの表示
    private System.Collections.IEnumerator _ShowChargeDialog(GameObject _parent, int _needCount, int _haveCount, DialogCallbackListener _listener)
    {
        // スタミナ減少終了イベントに登録し忘れると処理しないため
        yield return 0;

        // With no listener given, this component handles the buttons, which routes them to
        // OnClickDialog and OnDismissDialog below.
        DialogCallbackListener listener = _listener;
        if (_listener == null)
        {
            listener = this;
        }
        string text = string.Format("精霊石を{0}個使用して、\nスタミナを全回復できます。\n(精霊石所持数 {1}個)", _needCount, _haveCount);
        // 精霊石データが足りている
        useSpiritStone_ = (_needCount <= _haveCount);
        string textPositive = (useSpiritStone_) ? "はい" : "精霊石購入";
        if(dialogParent_ != null)
        {
            dialogItem_ = DialogManager.CreateDialog("スタミナ回復", "スタミナを回復しますか？", text, "いいえ", textPositive, true, listener, false, _parent.transform);
        }

        // Show runs one frame after the dialog is created.
        yield return 0;
        if (dialogItem_ != null)
        {
            dialogItem_.Show();
        }
    }

    // スタミナが全回復のダイアログ
    private void ShowStaminaFullDialog()
    {
        StartCoroutine(_ShowStaminaFullDialog());
    }
    
    // スタミナが全回復のダイアログ
    private System.Collections.IEnumerator _ShowStaminaFullDialog()
    {
        // スタミナ減少終了イベントに登録し忘れると処理しないため
        yield return 0;
        
        if(dialogParent_ != null)
        {
            dialogItem_ = DialogManager.CreateDialog("スタミナ回復", null, "スタミナは既に全回復しています。", null, "完了", true, null, false, dialogParent_.transform);
        }

        yield return 0;
        if (dialogItem_ != null)
        {
            dialogItem_.Show();
        }
    }

    // 精霊石が足りないダイアログ
    private void ShowEnoughStoneDialog()
    {
        StartCoroutine(_ShowEnoughStoneDialog());
    }
    
    // 精霊石が足りないダイアログ
    private System.Collections.IEnumerator _ShowEnoughStoneDialog()
    {
        // スタミナ減少終了イベントに登録し忘れると処理しないため
        yield return 0;
        
        if(dialogParent_ != null)
        {
            dialogItem_ = DialogManager.CreateDialog("精霊石が足りません", null, "精霊石が不足しています。", null, "完了", true, null, false, dialogParent_.transform);
        }

        yield return 0;
        if (dialogItem_ != null)
        {
            dialogItem_.Show();
        }
    }

    /// <summary>
    /// ダイアログの削除ボタン処理
    /// </summary>
    /// <param name="_id"> ダイアログID </param>
    /// <returns> 処理確認 </returns>
    public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
    {
        // Any button other than Positive counts as a cancel; the decision is acted on later, in
        // OnDismissDialog.
        if(_type == DialogButtonType.Positive)
        {
            chargeCancel_ = false;
        }
        else
        {
            chargeCancel_ = true;
        }

        return true;
    }

    /// <summary>
    /// ダイアログ破棄後処理
    /// </summary>
    /// <param name="_id"> ダイアログID </param>
    public void OnDismissDialog(int _id)
    {
        // Only a positive press continues. With enough stones, state_ becomes Connection before
        // the request starts, which pauses timed recovery; otherwise the shop opens.
        if(chargeCancel_ == false)
        {
            if(useSpiritStone_)
            {
                state_ = State.Connection;
                ConnectionStamina();
            }
            else
            {
                OpenShopWinodw();
            }
        }
    }

    // スタミナ回復処理
    private void ConnectionStamina()
    {
        StartCoroutine(_ConnectionStamina());
    }

    // スタミナ回復処理
    private System.Collections.IEnumerator _ConnectionStamina()
    {
        yield return 0;

        // Fullness is checked locally first, so no request is sent when point_ already reaches
        // maxPoint_.
        if(maxPoint_ <= point_)
        {
            ShowStaminaFullDialog();
            state_ = State.Idle;
        }
        else
        {
            if (cmpBaseScene_)
            {
                cmpBaseScene_.ShowLoadingDialog();
            }
            yield return 0;

            // 精霊石を使用してBoxAPI通信
            if(useSpiritStone_)
            {
                // state_ stays Connection until this callback runs, so no timed points are added
                // while the request is pending.
                Singleton<API.Connector>.instance.RecoveryStamina((API.Response _res) => {
                    if (cmpBaseScene_)
                    {
                        cmpBaseScene_.DismissLoadingDialgog(null);
                    }

                    if (_res.isSuccess())
                    {
                        API.StaminaRecovery res = _res.ReadStaminaRecovery();
                        // The gap is taken before the response overwrites Stamina, so Charge
                        // animates by the old maximum minus the old current value, for example 100
                        // - 35 = 65.
                        int addStamina = Singleton<UserDataManager>.instance.MaxStamina - Singleton<UserDataManager>.instance.Stamina;

                        // 更新
                        Singleton<UserDataManager>.instance.Stamina = res.stamina_;
                        Singleton<UserDataManager>.instance.MaxStamina = res.stamina_max_;
                        Singleton<UserDataManager>.instance.SpiritStone = res.sstone_;
                        Singleton<UserDataManager>.instance.FreeSpiritStone = res.sstone_free_;
                        Singleton<UserDataManager>.instance.PaidSpiritStone = res.sstone_paid_;

                        // Idle stops timed recovery; only a later SetStamina call restarts it.
                        state_ = State.Idle;
                        Charge(addStamina);
                    }
                    // スタミナ全回復
                    else if (_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_USER_MAX_STAMINA)
                    {
                        ShowStaminaFullDialog();
                        state_ = State.Idle;
                    }
                    // 精霊石不足
                    else if (_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_USER_NOT_ENOUGH_SSTONE)
                    {
                        ShowEnoughStoneDialog();
                        // Not enough stones: state_ returns to Update so timed recovery resumes.
                        state_ = State.Update;
                    }
                    else
                    {
                        // 終了時
                        API.Connector.RetryCommand retry = delegate (DialogButtonType _type) {
                            // もう一度、通信を行う
                            StartCoroutine(_ConnectionStamina());
                        };
                        // Any other error goes to LaunchError, and state_ stays Connection. Retry
                        // reruns the whole coroutine, including the fullness check and the loading
                        // dialog.
                        Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), retry, false);
                    }
                });
            }
        }
        yield return 0;
    }

    // ショップ画面を閉じる
    public void OnCloseShopWindow(bool _retry)
    {
        // Reopens the recovery dialog with both counts read again from UserDataManager, so stones
        // bought in the shop can turn the positive button into a confirmation.
        int stone = Singleton<UserDataManager>.instance.SpiritStone;
        int count = Singleton<UserDataManager>.instance.StoneCountStamina;
        ShowChargeDialog(dialogParent_, count, stone, null);
    }

    // 商品を購入
    public void OnBuyShopItem(string _productId)
    {
        if (cmpBaseScene_)
        {
            // The purchase result is ignored here; the stone count is read again when the shop
            // closes.
            cmpBaseScene_.BuyShopItem(_productId, (bool _res) => {
            });
        }
    }

    // ショップウィンドウを開く
    public void OpenShopWinodw()
    {
        // The shop prefab is added under "UI Root", and its delegates are wired one frame later in
        // _OpenShopWindow.
        Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIShopWindow.PrefabPath, delegate(GameObject _prefab)
        {
            GameObject uiRoot = GameObject.Find("UI Root");

            GameObject windowPrefab = NGUITools.AddChild(uiRoot, _prefab);
            StartCoroutine(_OpenShopWindow(windowPrefab));
        });
    }
    private System.Collections.IEnumerator _OpenShopWindow(GameObject _obj)
    {
        yield return 0;
        CmpUIShopWindow cmpShopWindow = _obj.GetComponent<CmpUIShopWindow>();
        if (cmpShopWindow != null)
        {
            // Closing the shop leads back to OnCloseShopWindow, and buying leads to OnBuyShopItem.
            cmpShopWindow.closeDelegate_ = OnCloseShopWindow;
            cmpShopWindow.buyDelegate_ = OnBuyShopItem;
            cmpShopWindow.OpenwWindow(cmpBaseScene_);
        }
    }
}
