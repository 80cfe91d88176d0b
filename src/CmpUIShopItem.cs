/*
 * Shows one purchasable spirit stone pack in the shop list and starts its purchase. SetItemData
 * stores the pack and sets the state to Init; the next Update starts CreateItem, which fills the
 * name, price and sale frame and then marks the item View. SetGone later hides the item through
 * Update. A click, once both the pack and the owning shop window are set, loads an age
 * confirmation window. Confirming buys through the shop window, while declining opens a parental
 * consent window whose confirmation also buys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// ショップアイテム.
/// </summary>
public class CmpUIShopItem : MonoBehaviour
{
    // << 定 義

    /// <summary>
    /// 値段記述定義.
    /// </summary>
    static readonly string[][] DEFINE_PRICE_TEXT = new string[][]
    {
        new string[] { "ja-JP", "{0:c}" },      // 日本
        new string[] { "en-US", "{0:c}" },      // アメリカ
    };

    // >> 定 義
    //----------------------------------------------------------

	#region 公開変数

	public UISprite imageStone_;
	public UISprite imageSale_;

	public UILabel labelStone_;
	public UILabel labelPrice_;

	public GameObject frameSale_;

	#endregion

	#region 非公開変数

	/// <summary>
	/// Update reads this state. Only Init and Gone trigger any work.
	/// </summary>
	private CmpUIShopItem.State state_;
	/// <summary>
	/// This is the row index into DEFINE_PRICE_TEXT. It stays at its default of 0 here, which
	/// selects the ja-JP row.
	/// </summary>
	private int countryId_;

	private CmpUIShopWindow shopWindow_;
	#endregion

	// 公開
	public API.PurchaseData purchaseData_;

	//========================================================================
	// 標準関数
	//========================================================================
	#region 初期化

    /// <summary>
    /// 消滅.
    /// </summary>
    private void OnDestory()
    {
        imageStone_ = null;
        imageSale_ = null;
        labelStone_ = null;
        labelPrice_ = null;
        frameSale_ = null;
        shopWindow_ = null;
        purchaseData_ = null;
    }

    /// <summary>
    /// 起動時.
    /// </summary>
    void Awake()
	{
		// Starting in Idle keeps Update idle until SetItemData moves the item to Init.
		Init();
	}

	/// <summary>
	/// 開始時.
	/// </summary>
	void Start()
	{
	}

	#endregion

	#region 更新処理

    /// <summary>
    /// 更新時.
    /// </summary>
    void Update()
	{
		switch (state_)
		{
			case State.Init:			// アイテム生成
				// The state moves to Setting in the same frame, so CreateItem starts only once per
				// SetItemData call.
				StartCoroutine(CreateItem());
				state_ = State.Setting;
				break;

			case State.Gone:    // 非表示
				// Once the object is deactivated, Update stops running. SetItemData reactivates
				// the object before it sets Init again.
				gameObject.SetActive(false);
				state_ = State.Idle;
				break;
		}
	}

	#endregion

	#region 初期化

    /// <summary>
    /// 初期化.
    /// </summary>
    void Init()
	{
		state_ = CmpUIShopItem.State.Idle;
	}

	#endregion

	#region 公開処理

    /// <summary>
    /// アイテムデータ設定.
    /// </summary>
    /// <param name="_purchaseData"></param>
    public void SetItemData(API.PurchaseData _purchaseData)
	{
		// 表示
		purchaseData_ = _purchaseData;
		gameObject.SetActive(true);
		state_ = CmpUIShopItem.State.Init;
	}
	#endregion

	#region 非公開処理

    /// <summary>
    /// アイテムを生成.
    /// </summary>
    /// <returns></returns>
    IEnumerator CreateItem()
	{
		if (labelStone_)
		{
			labelStone_.text = purchaseData_.name_;
		}

		if (labelPrice_)
		{
			// The price is formatted with the currency format of the chosen row's culture, so the
			// symbol and separators follow that locale.
			labelPrice_.text = string.Format(CultureInfo.CreateSpecificCulture(DEFINE_PRICE_TEXT[countryId_][0]), DEFINE_PRICE_TEXT[countryId_][1], purchaseData_.price_);
			// Any backslash in the formatted text is replaced with a full-width yen sign.
			labelPrice_.text = labelPrice_.text.Replace("\\", "￥");
        }

        if (frameSale_)
        {
            // The sale frame is shown only when saleFlag_ is exactly 1. Any other value hides it.
            frameSale_.SetActive(purchaseData_.saleFlag_ == 1);
        }

		yield return 0;

		// View is reached one frame after the labels are set.
		state_ = State.View;
	}

    /// <summary>
    /// 削除.
    /// </summary>
    public void SetGone()
	{
		state_ = State.Gone;
	}

    /// <summary>
    /// アイテムがタッチされたときの処理.
    /// </summary>
    public void OnItemClick()
	{
		// A click does nothing until both SetItemData and SetCmpUIShopWindow have been called.
		if (purchaseData_ != null && shopWindow_ != null)
		{
			OpenAgeConfirmWindow();
		}
	}

	public void OpenAgeConfirmWindow()
	{
		// リソース読み込み
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIAgeConfirmWindow.PrefabPath, delegate (GameObject _prefab)
		{
			// The confirmation window is added under UI Root, not under this item.
			GameObject rootObj = GameObject.Find("UI Root");

			// オブジェクトを追加する
			GameObject obj = NGUITools.AddChild(rootObj, _prefab);
			// プレハブがあればスクリプトをコールバック
			StartCoroutine(_OpenAgeConfirmWindow(obj));
		});
	}

	/// <summary>
	/// 年齢確認ウィンドウを開く.
	/// </summary>
	/// <param name="_obj"></param>
	/// <returns></returns>
	private IEnumerator _OpenAgeConfirmWindow(GameObject _obj)
	{
		// The coroutine waits one frame before looking up the component, so the new object has
		// passed its first frame before it is opened.
		yield return 0;
		CmpUIAgeConfirmWindow cmpAgeConfirmWindow = _obj.GetComponent<CmpUIAgeConfirmWindow>();
		if (cmpAgeConfirmWindow != null)
		{
			// Yes buys directly. No sends the user to the parental consent window, which has its
			// own Yes path to the same purchase.
			cmpAgeConfirmWindow.clickYesDelegate_ = PurchaseItem;
			cmpAgeConfirmWindow.clickNoDelegate_ = OpenParentalConsentWindow;

			cmpAgeConfirmWindow.OpenWindow();
		}
	}

	/// <summary>
	/// アイテム購入.
	/// </summary>
	public void PurchaseItem()
    {
		// 一つのみ購入の場合、すでに購入していないか確認する
		if (purchaseData_ != null && shopWindow_ != null)
        {
            TraceLogUtility.Log( "精霊石：" + purchaseData_.num_ + "個 / 値段：" + purchaseData_.price_ + "円 / ID:" + purchaseData_.keyPurchase_ );


			// The purchase runs only inside the CheckNotConsume callback. It passes this pack's
			// key, count, price, id and name to the shop window.
			shopWindow_.CheckNotConsume(delegate
			{
				shopWindow_.PurchaseItem(purchaseData_.keyPurchase_, purchaseData_.num_, purchaseData_.price_, purchaseData_.id_, purchaseData_.name_);
			});
		}
	}

	/// <summary>
	/// ペアレンタルコンセントウィンドウを開く.
	/// </summary>
	public void OpenParentalConsentWindow()
	{
		// リソース読み込み
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIParentalConsentWindow.PrefabPath, delegate (GameObject _prefab)
		{
			GameObject rootObj = GameObject.Find("UI Root");

			// オブジェクトを追加する
			GameObject obj = NGUITools.AddChild(rootObj, _prefab);
			// プレハブがあればスクリプトをコールバック
			StartCoroutine(_OpenParentalConsentWindow(obj));
		});
	}

	/// <summary>
	/// ペアレンタルコンセントウィンドウを開く.
	/// </summary>
	/// <param name="_obj"></param>
	/// <returns></returns>
	private IEnumerator _OpenParentalConsentWindow(GameObject _obj)
	{
		// The coroutine waits one frame so the consent window's Start, which moves it to the
		// offscreen anchor, has already run. Otherwise OpenWindow's move to the visible anchor
		// would be undone.
		yield return 0;
		CmpUIParentalConsentWindow cmpParentalConsentWindow = _obj.GetComponent<CmpUIParentalConsentWindow>();
		if (cmpParentalConsentWindow != null)
		{
			// The consent window's Yes path purchases the same pack as the age confirmation's Yes
			// path.
			cmpParentalConsentWindow.clickYesDelegate_ = PurchaseItem;

			cmpParentalConsentWindow.OpenWindow();
		}
	}

	/// <summary>
	/// 所属するウィンドウ設定.
	/// </summary>
	/// <param name="_shopWindow"></param>
	public void SetCmpUIShopWindow(CmpUIShopWindow _shopWindow)
	{
		// PurchaseItem and OnItemClick need this reference, and it is the only place it is set.
		shopWindow_ = _shopWindow;
	}
	#endregion

	#region 列挙型
    // 状態
    private enum State
    {
        /// <summary>
        /// Idle is the resting state both before SetItemData and after SetGone has hidden the item.
        /// </summary>
        Idle,
        Init,                           // 初期化
        Setting,                // セッティング中
        View,                           // 表示
        Gone,                           // 消失
    }
	#endregion
}
