/*
 * Offers to convert spirit stones into gold when a cost needs more gold than the user holds.
 * OpenWindow stores the required gold, works out how many stones cover the shortfall and how much
 * gold they give, then opens the window; OpenSetup formats the labels from those fields. The buy
 * button then does one of three things: it reports that the cost is above the gold cap, starts the
 * BuyGold request, or sends the user to the shop when there are too few stones. A successful
 * request updates the cached balances and closes the window, and only after the close does it show
 * a completion dialog and call successBuyDelegate_.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ゴルド不足ウィンドウ.
/// </summary>
public class CmpUIGoldLackWindow : CmpUIWindow, Dialog.DialogCallbackListener
{
	#region リソースパス

    /// <summary>
    /// プレハブファイルパス.
    /// </summary>
    public static readonly string PrefabPath = "Prefabs/CommonUI/GoldLackWindow";

	#endregion

	/// <summary>
	/// Type of the optional callback run after a successful conversion, once the completion dialog
	/// has been shown.
	/// </summary>
	public delegate void OnSuccessBuyDelegate();     // 購入成功デリゲート用

	#region 公開変数

    /// <summary>
    /// ベーススクリプト.
    /// </summary>
    public CmpBaseScene baseScene_;
    /// <summary>
    /// 説明ラベル.
    /// </summary>
    public UILabel labelExplain_;
    /// <summary>
    /// 使用精霊石数.
    /// </summary>
    public UILabel labelCostStoneNum_;
    /// <summary>
    /// 説明文ラベル.
    /// </summary>
    public UILabel labelExplain2_;
    /// <summary>
    /// ボタン文字ラベル.
    /// </summary>
    public UILabel labelBuyButton_;
	/// <summary>
	/// 購入成功通知デリゲート.
	/// </summary>
	public OnSuccessBuyDelegate successBuyDelegate_ = null;

	#endregion

	#region 非公開変数

    /// <summary>
    /// アンカー指定用：非表示.
    /// </summary>
    private static readonly Vector3 InvisibleAnchor = new Vector3(0f, 1000f, 0f);
    /// <summary>
    /// アンカー指定用：表示中心.
    /// </summary>
    private static readonly Vector3 VisibleAnchor = Vector3.zero;

    /// <summary>
    /// 重複操作防止.
    /// </summary>
    private bool isOverlap_;
    /// <summary>
    /// 接続中かどうか.
    /// </summary>
    private bool isConnect_ = false;
    /// <summary>
    /// 必要精霊石数.
    /// </summary>
    private int costStoneNum_ = 1;
    /// <summary>
    /// 必要ゴルド数.
    /// </summary>
    private int costGoldNum_ = 0;
    /// <summary>
    /// 購入するゴルド数.
    /// </summary>
    private int buyGoldNum_ = 10000;
    /// <summary>
    /// 精霊石に必要なゴルド数.
    /// </summary>
    private int buyGoldPerStone_ = 2000;

	#endregion

	#region 固定変数宣言

    /// <summary>
    /// 説明文テキスト.
    /// </summary>
    public static readonly string TEXT_EXPLAIN = "ゴルドが不足していますが\n精霊石を{0}ゴルドに変換しますか？";
    /// <summary>
    /// 必要精霊石数テキスト.
    /// </summary>
    public static readonly string TEXT_COST_STONE_NUM = "×{0}";
    /// <summary>
    /// 説明文テキスト2.
    /// </summary>
    public static readonly string TEXT_EXPLAIN2 = "※精霊石1つを{0}ゴルドに変換。";
    /// <summary>
    /// 購入ボタンテキスト.
    /// </summary>
    public static readonly string TEXT_BUY_BUTTON = "{0}ゴルドに変換";

	#endregion

	//========================================================================
	// 標準関数
	//========================================================================
	#region 初期化

    /// <summary>
    /// 消滅.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The references are cleared after the base teardown, so a destroyed window keeps no
        // scene, labels or caller callback alive.
        baseScene_ = null;
        labelExplain_ = null;
        labelCostStoneNum_ = null;
        labelExplain2_ = null;
        labelBuyButton_ = null;
        successBuyDelegate_ = null;
    }

    /// <summary>
    /// 起動.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// オープン前セットアップ.
    /// </summary>
    protected override void OpenSetup()
    {
        base.OpenSetup();

        // 接続中はOFF
        isConnect_ = false;
		// This is reset on every open because each button handler leaves it true when it closes
		// the window. Without the reset, a reused window would ignore every click.
		isOverlap_ = false;

        // テキストを設定
        labelExplain_.text = string.Format(TEXT_EXPLAIN, buyGoldNum_);
        // The values come from OpenWindow. With a cost of 15000, 12500 gold held and 2000 gold per
        // stone, the shortfall is 2500, and 2500 / 2000 = 1.25 rounds up to 2 stones. The labels
        // then read ×2, and the text and button show 4000. A positive stone count needs the cost
        // to be above the current Gold.
        labelCostStoneNum_.text = string.Format(TEXT_COST_STONE_NUM, costStoneNum_);
        labelExplain2_.text = string.Format(TEXT_EXPLAIN2, buyGoldPerStone_);
        labelBuyButton_.text = string.Format(TEXT_BUY_BUTTON, buyGoldNum_);
    }

    /// <summary>
    /// 開始.
    /// </summary>
	private void Start()
	{
		// The window starts offscreen. OpenWindow moves it to VisibleAnchor and SetHide moves it
		// back.
		transform.localPosition = InvisibleAnchor;			// 開始は不可視位置へ
		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}

	}

	#endregion

	#region 更新処理

    /// <summary>
    /// 毎フレーム処理.
    /// </summary>
	private void Update()
	{
	}

	#endregion

	#region 公開処理

    /// <summary>
    /// 読み込み.
    /// </summary>
    public void Load()
	{
	}

    /// <summary>
    /// オーバーリミット確認.
    /// </summary>
    /// <returns><c>true</c>, if over cost was ised, <c>false</c> otherwise.</returns>
    /// <param name="_costGoldNum">必要ゴルド数.</param>
    public bool IsOverCost(int _costGoldNum)
    {
		// The check compares against the gold cap, not the current gold. With MaxGold 50000, a
		// cost of 60000 returns true and a cost of exactly 50000 returns false.
		int goldMax = Singleton<UserDataManager>.instance.MaxGold;

        // 値が所持上限より大きいとき
        if(_costGoldNum > goldMax)
        {
            return true;
        }

        // 通り抜けていたら（ゲージには入りきる）
        return false;
    }

    /// <summary>
    /// ウィンドウを開く.
    /// </summary>
    /// <param name="_baseScene"></param>
	/*! @param _costGoldNum	必要ゴールド数;
	*/
    public void OpenWindow(CmpBaseScene _baseScene, int _costGoldNum)
    {
        // データを保存
        costGoldNum_ = _costGoldNum;
        // The caller may pass null here. In that case the lookup below tries to find a scene.
        baseScene_ = _baseScene;

        // 閉じ終わった時の処理を登録
        closeFinishDelegate_ = delegate
        {
		};

        // 表示
        transform.localPosition = VisibleAnchor;

        // The scene is resolved before Open so that the loading dialog calls in _ConnectBuyGold
        // have a target. If nothing is found at RootObject/Script, baseScene_ stays null and those
        // calls are skipped.
        if (baseScene_ == null)
        {
            GameObject target = GameObject.Find("RootObject/Script");
            if (target != null)
            {
                baseScene_ = target.GetComponent<CmpBaseScene>();
            }
        }

        // ゴルド換金数取得
        buyGoldPerStone_ = SaveDataManager.GetInstance().Get(SaveData.SD_INT.master_value_buy_gold_per_sstone, 2000);

        // ゴルド換金に必要な精霊石数を計算
        costStoneNum_ = (int)Mathf.Ceil((float)(costGoldNum_ - Singleton<UserDataManager>.instance.Gold) / (float)buyGoldPerStone_);

        // 必要ゴルド数計算
        buyGoldNum_ = buyGoldPerStone_ * costStoneNum_;

        // ウィンドウを開く
        Open();
    }

    /// <summary>
    /// ウィンドウを隠す.
    /// </summary>
    public void SetHide()
    {
        // This only moves the window offscreen. It does not close it or change any stored values.
        transform.localPosition = InvisibleAnchor;
    }

    /// <summary>
    /// ゴルドを購入.
    /// </summary>
    public void ConnectBuyGold()
    {
        // isConnect_ is set when the coroutine starts and cleared inside the response callback, so
        // a second call while a request is pending does nothing.
        if (isConnect_)
        {
            return;
        }

        StartCoroutine(_ConnectBuyGold());
    }

    /// <summary>
    /// ゴルドを購入.
    /// </summary>
    /// <returns>The buy gold.</returns>
	private IEnumerator _ConnectBuyGold()
    {
		// The request is asynchronous. The coroutine starts it and then waits frame by frame until
		// the callback reports either outcome, and only then releases isOverlap_.
		TraceLogUtility.Log("ConnectBuyGold : start");

		// ローディング表示
		if (baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}

		// The response callback captures this local, and the wait loop below polls it.
		bool res = false;
        isConnect_ = true;

		// 接続コマンド実行
		Singleton<API.Connector>.instance.BuyGold((API.Response _res) =>
		{
		// ローディング閉じる
		if (baseScene_)
		{
			// The loading dialog is dismissed before the result is checked, so it closes on
			// success and on error alike.
			baseScene_.DismissLoadingDialgog(null);
		}

		// 成功
		if (_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectBuyGold : success");
				// res is set on both branches, so the wait loop always ends once a response
				// arrives.
				res = true;
                isConnect_ = false;

			// ユーザデータの更新
			Singleton<UserDataManager>.instance.Gold = _res.json_.GetInt("money");
			// The balances are copied from the response fields money, sstone_free and sstone_paid.
			// SpiritStone is then recomputed as free plus paid, so the total that OnClickBuyButton
			// checks stays consistent.
			Singleton<UserDataManager>.instance.FreeSpiritStone = _res.json_.GetInt("sstone_free");
			Singleton<UserDataManager>.instance.PaidSpiritStone = _res.json_.GetInt("sstone_paid");
			Singleton<UserDataManager>.instance.SpiritStone = Singleton<UserDataManager>.instance.FreeSpiritStone + Singleton<UserDataManager>.instance.PaidSpiritStone;

                // 閉じ終わった時の処理を登録
                closeFinishDelegate_ = delegate
                {
	                // This handler runs after the close completes and replaces the empty one set
	                // in OpenWindow. The dialog is parented under UI Root with this window as its
	                // listener.
	                Dialog.DialogItem item = Dialog.DialogManager.CreateDialog("ゴルドへの変換完了", string.Empty, "精霊石を消費して\nゴルドへ変換しました。\n※所持上限以上は持てません。", null, "OK", true, this, false, GameObject.Find("UI Root").transform);
	                item.Show();

					// The caller's callback runs only on success, after the dialog is created.
					if (successBuyDelegate_ != null)
					{
						successBuyDelegate_();
					}
				};
                // Closing triggers the handler registered just above.
                Close();
            }
			else
			{
				TraceLogUtility.Log("ConnectBuyGold : error");
				// The wait also ends on error. isConnect_ is cleared first so that a retry is not
				// blocked.
				res = true;
				isConnect_ = false;

				// エラーダイアログ表示
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
				{
					// 再試行
					if (_type == Dialog.DialogButtonType.Positive)
					{
						// The retry starts a new request with the same costStoneNum_. It goes
						// through because isConnect_ was already cleared.
						ConnectBuyGold();
					}
				}, false);
		}
		}, costStoneNum_);

		// 終了まで待機
		while (!res)
		{
			// The coroutine yields one frame at a time until the callback sets res.
			yield return 0;
		}
		// Buttons are released only after the response, so the window ignores clicks while a
		// request is pending.
		isOverlap_ = false;
	}

    /// <summary>
    /// ショップを開く.
    /// </summary>
    public void OpenShopWinodw()
    {
        // リソース読み込み
        Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIShopWindow.PrefabPath, delegate (GameObject _prefab)
        {
			// The shop prefab is instantiated under the UI Root object, alongside this window.
			GameObject rootObj = GameObject.Find("UI Root");

			// オブジェクトを追加する
			GameObject obj = NGUITools.AddChild(rootObj, _prefab);
            // プレハブがあればスクリプトをコールバック
            StartCoroutine(_OpenShopWindow(obj));
        });
    }

    /// <summary>
    /// ショップを開く.
    /// </summary>
    /// <param name="_obj"></param>
    /// <returns></returns>
    private IEnumerator _OpenShopWindow(GameObject _obj)
    {
        // The coroutine waits one frame before it looks up the shop component and opens it, so the
        // new object has passed its first frame first.
        yield return 0;
        CmpUIShopWindow cmpShopWindow = _obj.GetComponent<CmpUIShopWindow>();
        if (cmpShopWindow != null)
        {
            // 開く
            cmpShopWindow.OpenwWindow(baseScene_);

            // 閉じ終わった時の処理を登録
            cmpShopWindow.closeFinishDelegate_ = delegate
            {
                // プレハブを解放
                Destroy(_obj);
            };
        }

        // 閉じ終わった時の処理を登録
        closeFinishDelegate_ = delegate
        {
        };
        // This window closes with an empty handler, replacing any earlier one. The shop's own
        // close handler destroys the shop object.
        Close();
    }

	/// <summary>
	/// ダイアログ選択.
	/// </summary>
	/// <param name="_id">Dialog ID</param>
	/// <param name="_type">Button Type</param>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		// クローズはtrue
		return true;
	}

	/// <summary>
	/// ダイアログ却下.
	/// </summary>
	/// <param name="_id">Dialog ID</param>
	public void OnDismissDialog(int _id)
	{
	}

	/// <summary>
	/// OnClickStopButton
	/// </summary>
    public void OnClickStopButton()
    {
        // The guard stays true until the next OpenSetup, so any repeated click before the window
        // reopens is ignored.
        if (isOverlap_)
        {
            return;
        }
		isOverlap_ = true;

        Close();
    }

    /// <summary>
    /// OnClickBuyButton.
    /// </summary>
    public void OnClickBuyButton()
    {
        // The guard blocks re-entry only for the duration of this call. For the buy path,
        // isConnect_ blocks duplicate requests and _ConnectBuyGold resets isOverlap_ again when it
        // finishes.
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;

        // 必要量より少ない時
        if (IsOverCost(costGoldNum_))
        {
			// オーバーリミット
			Dialog.DialogItem item = Dialog.DialogManager.CreateDialog("ゴルドが不足しています", string.Empty, "実行には現在の所持上限以上の\nゴルドが必要となります。\n施設の「金庫」や「拠点」をレベルアップし、\n所持ゴルドの上限をあげてください。", null, "OK", true, this, false, GameObject.Find("UI Root").transform);
			// The cap check comes first, because buying gold cannot help when the cost is above
			// MaxGold. The window closes behind the dialog.
			item.Show();
			Close();
        }
        // 足りる場合
        else if (Singleton<UserDataManager>.instance.SpiritStone >= costStoneNum_)
        {
            // 購入
            ConnectBuyGold();
        }

        // 足りない場合
        else
        {
            // ショップへ
            OpenShopWinodw();
        }

        // This runs on every branch, including right after the request or the shop load has only
        // been started.
        isOverlap_ = false;
    }


    /// <summary>
    /// OnClickCloseButton
    /// </summary>
    public void OnClickCloseButton()
    {
        // This closes with whatever handler is currently registered, which is the empty one from
        // OpenWindow unless a purchase has replaced it.
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;

        Close();
    }

    #endregion

}
