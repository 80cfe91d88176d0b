using UnityEngine;

/// <summary>
/// Google Analyticsマネージャ
///     ※Ｖ4
/// </summary>
public class GoogleAnalyticsManager : MonoBehaviour
{
    //--------------------------------------------------------//
    #region メンバ定数.

    // ※ デバック用フラグ : trueの場合は送信データの文字列に"TEST_"を付ける.
    public static readonly bool debug_ = false;

    #endregion
    //--------------------------------------------------------//
    #region メンバ変数.

	/// <summary>
	/// インスタンス
	/// ※コンポーネントで管理.
	/// </summary>
    private static GoogleAnalyticsManager instance_ = null;
    /// <summary>
    /// インスタンス
    /// </summary>
    public static GoogleAnalyticsManager Instance
    {
        get
        {
            // Null until some instance's Awake runs. A later instance's Awake replaces it.
            return instance_;
        }
    }

	/// <summary>
	/// グーグル・アナリティクス本体.
	/// </summary>
	public GoogleAnalyticsV4 googleAnalyticsV4_;

	#endregion
	//--------------------------------------------------------//

	/// <summary>
	/// グーグル・アナリティクス本体 (DestroyTime).
	/// </summary>
	void OnDestroy()
	{
		// Once the reference is cleared, every Log method here does nothing.
		googleAnalyticsV4_ = null;
	}

    /// <summary>
    /// アウェイク：インスタンス取得.
    /// </summary>
    void Awake()
    {
        instance_ = GetComponent<GoogleAnalyticsManager>();
    }

	/// <summary>
	/// 初期化：常駐、バージョン更新.
	/// </summary>
	void Start()
    {
        // Kept across scene loads, so Instance stays valid after a scene change.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// バンドルバージョン設定.
    /// </summary>
    public void SetBundleVersion(string _version)
    {
        // The version is assigned before activation so it is already in place if the object starts
        // running on SetActive.
        if (googleAnalyticsV4_)
        {
            googleAnalyticsV4_.bundleVersion = _version;
            googleAnalyticsV4_.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
    {
    }

    //----------------------------------------------------//

    /// <summary>
    /// 列挙型管理のスクリーンで送信.
    /// </summary>
    public enum Screen
    {
        /// <summary>
        /// Members are sent through ToString, so renaming one changes the reported screen name.
        /// </summary>
        Title,
        Home,
    }

    /// <summary>
    /// スクリーンの送信.
    /// 列挙型管理.
    /// </summary>
    /// <param name="_screen"></param>
    public void LogScreen(Screen _screen)
    {
        LogScreen(_screen.ToString());
    }

    /// <summary>
    /// スクリーンの送信.
    /// </summary>
    /// <param name="_screenName">スクリーン名.</param>
    public void LogScreen(string _screenName)
    {
        if (googleAnalyticsV4_)
        {
            var param = _screenName;
            // debug_ is a readonly false, so this branch runs only if that value is changed. For
            // example, "Home" would become "TEST_Home".
            if (debug_)
            {
                param = string.Format("TEST_{0}", _screenName);
            }
            googleAnalyticsV4_.LogScreen(param);
        }
    }

    //----------------------------------------------------//

    /// <summary>
    /// ログの送信.
    /// </summary>
    /// <param name="_eventCategory">イベントカテゴリ.</param>
    /// <param name="_eventAction">イベントアクション.</param>
    /// <param name="_label">ラベル.</param>
    /// <param name="_value">バリュー.</param>
    public void LogEvent(string _eventCategory, string _eventAction, string _label, long _value)
    {
        if (googleAnalyticsV4_)
        {
            var eventCategory = _eventCategory;
            var eventAction = _eventAction;
            var label = _label;
            // All three strings get the prefix. The numeric value is sent unchanged.
            if (debug_)
            {
                eventCategory = string.Format("TEST_{0}", _eventCategory);
                eventAction = string.Format("TEST_{0}", _eventAction);
                label = string.Format("TEST_{0}", _label);
            }
            googleAnalyticsV4_.LogEvent(eventCategory, eventAction, label, _value);
        }
    }

    //----------------------------------------------------//

    /// <summary>
    /// トランザクション送信.
    /// </summary>
    /// <param name="_transactionId">トランザクションＩＤ.</param>
    /// <param name="_revenue">収益.</param>
    public void LogTransaction(string _transactionId, double _revenue)
    {
        // The debug prefix is applied here, not in the private overload, so the private overload
        // sends whatever affiliation it is given.
        var paramAffiliation = "ReMon Store";
        if (debug_)
        {
            paramAffiliation = string.Format("TEST_{0}", paramAffiliation);
        }

        LogTransaction(_transactionId, paramAffiliation, _revenue);
    }

    /// <summary>
    /// トランザクション送信.
    /// </summary>
    /// <param name="_transactionId">トランザクションＩＤ</param>
    /// <param name="_affiliation">提携</param>
    /// <param name="_revenue">収益</param>
    private void LogTransaction(string _transactionId, string _affiliation, double _revenue)
    {
        if (googleAnalyticsV4_)
        {
			// Tax and shipping are always 0, and revenue is reported in JPY.
			googleAnalyticsV4_.LogTransaction (new TransactionHitBuilder ()
			    .SetTransactionID (_transactionId)
			    .SetAffiliation (_affiliation)
			    .SetRevenue (_revenue)
			    .SetTax (0)
			    .SetShipping (0)
			    .SetCurrencyCode ("JPY"));
        }
    }

    /// <summary>
    /// アイテム送信.
    /// </summary>
    /// <param name="_transactionId">トランザクションＩＤ.</param>
    /// <param name="_itemName">アイテム名.</param>
    /// <param name="_itemCode">アイテムコード.</param>
    /// <param name="_category">カテゴリ.</param>
    /// <param name="_price">価格.</param>
    /// <param name="_quantity">数量.</param>
    public void LogItem(string _transactionId, string _itemName, string _itemCode, string _category, double _price, long _quantity)
    {
        if (googleAnalyticsV4_)
        {
			// Prices are reported in JPY, the same as transactions.
			googleAnalyticsV4_.LogItem (new ItemHitBuilder ()
				.SetTransactionID (_transactionId)
				.SetName (_itemName)
				.SetSKU (_itemCode)
				.SetCategory (_category)
				.SetPrice (_price)
				.SetQuantity (_quantity)
				.SetCurrencyCode ("JPY"));
        }
    }

    //----------------------------------------------------//

    /// <summary>
    /// 例外送信.
    /// </summary>
    /// <param name="_exceptionDescription">例外の説明.</param>
    /// <param name="_isFatal">致命的かどうか.</param>
    public void LogException(string _exceptionDescription, bool _isFatal)
    {
        if (googleAnalyticsV4_)
        {
            googleAnalyticsV4_.LogException(_exceptionDescription, _isFatal);
        }
    }

    /// <summary>
    /// タイミングの送信.
    /// </summary>
    /// <param name="_category">カテゴリ.</param>
    /// <param name="_timeInterval">時間の間隔.</param>
    /// <param name="_name">名前.</param>
    /// <param name="_label">ラベル.</param>
    public void LogTiming(string _category, long _timeInterval, string _name, string _label)
    {
        if (googleAnalyticsV4_)
        {
            googleAnalyticsV4_.LogTiming(_category, _timeInterval, _name, _label);
        }
    }

    //----------------------------------------------------//

    /// <summary>
    /// 購入時の送信関数.
    /// 使用する関数はトランザクションでもイベントでも可能。
    /// </summary>
    /// <param name="_frendSearchKey">フレンド検索代替キー </param>
    /// <param name="_itemName"></param>　販売名を指定.
    /// <param name="_contentId"></param> サーバー側で商品を識別する事ができる文字列.
    /// <param name="_categoryName"></param> 消費 カテゴリー名.
    /// <param name="_revenue"></param> 課金金額.
    /// <param name="_volume"></param> 数量.
    public void Purchase(string _frendSearchKey, string _itemName, string _contentId, string _categoryName, int _revenue, int _volume)
    {
        // Sent as an event with action "Purchase". The quantity, not the amount charged, becomes
        // the event value.
        LogEvent(_categoryName, "Purchase", _itemName, _volume);
    }

    /// <summary>
    /// アカデミー系計測
    /// GoogleAnalytics
    /// </summary>
    // ログイン(サインアップ)
    public void E_TraceLoginSinup()
    {
        // Each call counts 1. These category, action and label strings are the reporting keys, so
        // changing them splits the data.
        LogEvent("トレース", "ログイン", "サインアップ", 1);
    }

    // ログイン(ログイン継続)
    public void E_TraceLoginContinuation()
    {
        LogEvent("トレース", "ログイン", "ログイン継続", 1);
    }

    // チュートリアル(チュートリアル終了)
    public void E_TraceTutorialFinish()
    {
        LogEvent("トレース", "チュートリアル", "チュートリアル終了", 1);
    }
}
