/*
 * Shows a list of stone packs fetched from the server and runs in-app purchases through
 * InAppPurchaseSingleton, crediting stones only after the server accepts each receipt. OpenwWindow
 * registers the store callbacks and opens the window, then OpenSetup fetches the purchase list,
 * builds one CmpUIShopItem per entry, registers each product with the purchase singleton, and asks
 * the store inventory for unfinished transactions. Store callbacks pass receipts to
 * ConnectPurchaseExec, which posts them to the server and finishes the transaction on success.
 * isConnect_ keeps server requests from overlapping, isOverlap_ absorbs repeated taps, and
 * notFinishTransactions_ is drained from its end before consumedNextDelegate_ runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUIShopWindow : CmpUIWindow, Dialog.DialogCallbackListener
{
	public delegate void ConsumedNext();
	/// <summary>
	/// One-shot follow-up run by CheckConsumedNext once the pending-transaction check has nothing
	/// left to process, then cleared.
	/// </summary>
	public ConsumedNext consumedNextDelegate_;
	public CmpBaseScene baseScene_;
	/// <summary>
	/// Cached stone count shown in the title; refreshed in OpenSetup and after each successful
	/// purchase.
	/// </summary>
	int spiritStone_;
	/// <summary>
	/// Passed to closeDelegate_ when the close animation ends; OpenSetup and the close button set
	/// it to true, ExternalClose to the caller's value.
	/// </summary>
	bool isRetry_;

	public static readonly string PrefabPath = "Prefabs/CommonUI/ShopWindow";
	/// <summary>
	/// string.Format puts the held stone count in place of {0}, so a count of 120 shows 120 there.
	/// </summary>
	public static readonly string TitleBaseText = "所持{0}個";

	public delegate void LoadEnd();
	public delegate void OnCloseShopWindow(bool _retry);
	/// <summary>
	/// Invoked from OnCloseAnimationFinish with isRetry_.
	/// </summary>
	public OnCloseShopWindow closeDelegate_;
	public delegate void OnBuyShopItem(string _productId);
	public OnBuyShopItem buyDelegate_;

	//リスト階層
	public GameObject objListParent_;
	public UIGrid gridShopList_;
	public UIScrollView scrollShopList_;
	public UIScrollBar scrollbarShopList_;

	/// <summary>
	/// True while a purchase-list or purchase-exec request is waiting for a reply;
	/// ConnectPurchaseExec returns without sending while it is set.
	/// </summary>
	bool isConnect_ = false;
	/// <summary>
	/// Hiding moves the window 1000 units up instead of deactivating it.
	/// </summary>
	static readonly Vector3 InvisibleAnchor = new Vector3(0, 1000, 0);
	static readonly Vector3 VisibleAnchor = Vector3.zero;

	public API.PurchaseData[] purchaseDatas_;

	/// <summary>
	/// Receipts reported as unfinished by the inventory check; always processed from the last
	/// element backward.
	/// </summary>
	private List<InAppPurchase.IAPManager.Receipt> notFinishTransactions_ = new List<InAppPurchase.IAPManager.Receipt>();
	/// <summary>
	/// Every store call in this class is gated on this flag.
	/// </summary>
	public static readonly bool usePurchase = true;

    /// <summary>
    /// Set when a button is tapped and cleared once the requested sub-window is opened or when
    /// OpenSetup runs, so a second tap in between does nothing.
    /// </summary>
    bool isOverlap_;

    bool isErrorLastTime_ = false;

    List<CmpUIShopItem> shopItems_ = new List<CmpUIShopItem>();

	/// <summary>
	/// Unregisters the store callbacks so the singleton no longer calls into this destroyed window,
	/// then releases references and destroys the item objects.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		RemoveIAPCallbacks();
		closeDelegate_ = null;
		buyDelegate_ = null;
		objListParent_ = null;
		gridShopList_ = null;
		scrollShopList_ = null;
		scrollbarShopList_ = null;
		if (purchaseDatas_ != null) {
			for (int i = 0; i < purchaseDatas_.Length; i++) {
				purchaseDatas_[i] = null;
			}
		}
		purchaseDatas_ = null;
		ClearShopItems();
		shopItems_ = null;
		baseScene_ = null;
		consumedNextDelegate_ = null;
	}

	protected override void Awake()
	{
		InAppPurchaseSingleton tmpInApp = Singleton<InAppPurchaseSingleton>.instance;
		base.Awake();
	}

	void Start()
	{
		transform.localPosition = VisibleAnchor;//最初に置いておくだけ

		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}

		// Routes the end of the close animation to closeDelegate_.
		closeFinishDelegate_ = OnCloseAnimationFinish;

		scrollShopList_.onDragStarted = onDragStarted;
	}

	void Update()
	{

	}

	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// Callbacks are registered before Open so store events raised during setup reach this window.
	/// Without a scene argument, the CmpBaseScene on RootObject/Script is used if found; old items
	/// are cleared so reopening does not duplicate rows.
	/// </summary>
	public void OpenwWindow(CmpBaseScene _baseScene)
	{
		SetIAPCallbacks();
		baseScene_ = _baseScene;
		if(baseScene_ == null)
		{
			GameObject baseScene = GameObject.Find("RootObject/Script");
			if(baseScene != null)
			{
				CmpBaseScene cmp = baseScene.GetComponent<CmpBaseScene>();
				baseScene_ = cmp;
			}
		}
		transform.localPosition = VisibleAnchor;

		ClearShopItems();
		Open();
	}

	/// <summary>
	/// Resets the tap guard and retry flag, shows the current stone count, and starts the list
	/// fetch; on success the items are built and the inventory check runs with no follow-up
	/// delegate.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();
        isOverlap_ = false;
        isRetry_ = true;

		spiritStone_ = Singleton<UserDataManager>.instance.SpiritStone;
		SetTitle(string.Format(TitleBaseText, spiritStone_));

		StartCoroutine(ConnectGetPurchaseList( () => {
			isErrorLastTime_ = true;
			CreateShopItems();
			CheckNotConsume(null);
		} ) );
	}

	/// <summary>
	/// Lets the owner close the window while choosing the retry flag handed to closeDelegate_.
	/// </summary>
	public void ExternalClose(bool _retry)
	{
		isRetry_ = _retry;
		Close();
	}

	//閉じるボタン
	public void OnClickCloseButton()
	{
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;
        isRetry_ = true;
		// Close ends in OnCloseAnimationFinish, which reports isRetry_.
		Close();
	}
	public void OnCloseAnimationFinish()
	{
		if(closeDelegate_ != null)
		{
			closeDelegate_(isRetry_);
		}
	}

	//指定アイテムボタン
	public void OnSpecificButton()
	{
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;
		OpenSpecificWindow();
	}
	/// <summary>
	/// The prefab loads through a callback; the copy is attached under UI Root and finished in a
	/// coroutine.
	/// </summary>
	public void OpenSpecificWindow()
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUISimpleWebviewWindow.PrefabPath,  (GameObject _prefab) => {
			GameObject uiRoot = GameObject.Find("UI Root");
			GameObject objBase = NGUITools.AddChild(uiRoot, _prefab);

			StartCoroutine(_OpenSpecificWindow(objBase));
		});
	}

	IEnumerator _OpenSpecificWindow(GameObject _obj)
	{
		// Waiting one frame lets the new window's Start run first; Start parks the window off
		// screen, so calling OpenWindow before it would leave the window hidden.
		yield return 0;
		CmpUISimpleWebviewWindow cmpSimpleWebViewWindow = _obj.GetComponent<CmpUISimpleWebviewWindow>();
		if(cmpSimpleWebViewWindow != null)
		{
			cmpSimpleWebViewWindow.OpenWindow(WEBVIEW.HtmlUrl.SPECIFIC_GOODS);
			// The sub-window destroys its own object once its close animation finishes.
			cmpSimpleWebViewWindow.closeFinishDelegate_ = () => {
                Destroy(_obj);
            };
		}
        // Taps are accepted again as soon as the sub-window is shown, not when it closes.
        isOverlap_ = false;
	}

	//決済サイト(ブラウザ版)
	public void OnFundButton()
	{
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;
		OpenFundWindow();
	}
	/// <summary>
	/// Same load, attach and delayed-open sequence as OpenSpecificWindow, with a different page.
	/// </summary>
	public void OpenFundWindow()
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUISimpleWebviewWindow.PrefabPath,  (GameObject _prefab) => {
			GameObject uiRoot = GameObject.Find("UI Root");
			GameObject objBase = NGUITools.AddChild(uiRoot, _prefab);

			StartCoroutine(_OpenFundWindow(objBase));
		});
	}
	IEnumerator _OpenFundWindow(GameObject _obj)
	{
		yield return 0;
		CmpUISimpleWebviewWindow cmpSimpleWebViewWindow = _obj.GetComponent<CmpUISimpleWebviewWindow>();
		if(cmpSimpleWebViewWindow != null)
		{
			cmpSimpleWebViewWindow.OpenWindow(WEBVIEW.HtmlUrl.FUND_SETTLEMENT);
			cmpSimpleWebViewWindow.closeFinishDelegate_ = () => {
				Destroy(_obj);
			};
		}
        isOverlap_ = false;
	}


	//保有精霊石ボタン押下
	public void OnHaveStoneButton()
	{
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;
		OpenHaveStoneWindow();
	}
	/// <summary>
	/// Same pattern as the web view windows, but with the held-stone window prefab.
	/// </summary>
	public void OpenHaveStoneWindow()
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIHaveStoneWindow.PrefabPath,  (GameObject _prefab) => {
			GameObject uiRoot = GameObject.Find("UI Root");
			GameObject objBase = NGUITools.AddChild(uiRoot, _prefab);

			StartCoroutine(_OpenHaveStoneWindow(objBase));
		});
	}

	IEnumerator _OpenHaveStoneWindow(GameObject _obj)
	{
		yield return 0;
		CmpUIHaveStoneWindow cmpHaveStoneWindow = _obj.GetComponent<CmpUIHaveStoneWindow>();
		if(cmpHaveStoneWindow != null)
		{
			cmpHaveStoneWindow.OpenWindow();
			cmpHaveStoneWindow.closeFinishDelegate_ = () => {
				Destroy(_obj);
			};
		}
        isOverlap_ = false;
	}

	/// <summary>
	/// Shows the loading dialog and requests the list; res keeps the coroutine alive until the
	/// reply. On success the data is stored and _load runs; on error the positive button restarts
	/// this coroutine with the same _load, and any other button leaves the window without a list.
	/// </summary>
	IEnumerator ConnectGetPurchaseList(LoadEnd _load )
	{
		TraceLogUtility.Log("ConnectGetPurchaseList : start");
		//ローディング表示
		if(baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}

		bool res = false;
		isConnect_ = true;
		Singleton<API.Connector>.instance.GetPurchaseList(
			(API.Response _res)=>{
			//ローディング非表示
			if(baseScene_)
			{
				baseScene_.DismissLoadingDialgog();
			}

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectGetPurchaseList : success");
				res = true;
				isConnect_ = false;

				purchaseDatas_ = _res.ReadPurchaseDatas();

				_load();
			}
			else
			{
				TraceLogUtility.Log("ConnectGetPurchaseList : error");
				res = true;
				isConnect_ = false;
				Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find("UI Root"),
					delegate(Dialog.DialogButtonType _type){
					if( _type == Dialog.DialogButtonType.Positive ){
						StartCoroutine(ConnectGetPurchaseList(_load));
					}
				} );
			}
		});
		while(!res)
		{
			yield return 0;
		}
	}


	void CreateShopItems()
	{
		StartCoroutine(_CreateShopItems());
	}
	/// <summary>
	/// Clears the singleton's product table, then creates one row per entry and registers its
	/// product data. res is set before the loop, so the coroutine finishes in its first step.
	/// </summary>
	IEnumerator _CreateShopItems()
	{
		bool res = false;
		if(objListParent_ != null)
		{
			if(usePurchase == true)
			{
				Singleton<InAppPurchaseSingleton>.instance.ClearPurchaseItems();
			}
			if(purchaseDatas_ != null)
			{
				for (int i = 0; i < purchaseDatas_.Length; i++)
				{
					GameObject shopItem = (GameObject)Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, "Prefabs/CommonUI/ShopItem"), Vector3.zero, Quaternion.identity);
					shopItem.transform.parent = objListParent_.transform;
					shopItem.transform.localPosition = Vector3.zero;
					shopItem.transform.localScale = new Vector3(1, 1, 1);
					// The suffix is the current row count padded to four digits, so the fourth row
					// is ShopItem_0003.
					shopItem.transform.name = "ShopItem_" + string.Format("{0:0000}", shopItems_.Count);

					CmpUIShopItem itemData = shopItem.GetComponent<CmpUIShopItem>();
					if(itemData)
					{
						itemData.SetCmpUIShopWindow(this);
						itemData.SetItemData(purchaseDatas_[i]);
					}

					// Added even if the prefab lacks a CmpUIShopItem; ClearShopItems skips null
					// entries.
					shopItems_.Add(itemData);

					if(usePurchase == true)
					{
						Singleton<InAppPurchaseSingleton>.instance.SetPurchaseItem(purchaseDatas_[i].num_, purchaseDatas_[i].keyPurchase_, purchaseDatas_[i].price_, purchaseDatas_[i].name_, purchaseDatas_[i].id_);
					}
				}

				// Scrolls back to the start and lets the grid lay out the new children.
				scrollbarShopList_.value = 0.0f;
				gridShopList_.enabled = true;
				gridShopList_.Reposition();
			}
			res = true;
		}
		else
		{
			res = true;
		}
		while(!res)
		{
			yield return 0;
		}
	}

	void ClearShopItems()
	{
		if(shopItems_ != null)
		{
			foreach(CmpUIShopItem item in shopItems_)
			{
				if(item != null)
				{
					GameObject obj = item.gameObject;
					Destroy(obj);
				}
			}
			shopItems_.Clear();
		}
	}

	void ConnectPurchaseExec(InAppPurchase.IAPManager.Receipt _receipt, bool _isRecovery)
	{
		if(isConnect_)
		{
			return;
		}
		StartCoroutine(_ConnectPurchaseExec(_receipt, _isRecovery));
	}

	/// <summary>
	/// Base64-encodes the receipt data and sends it with the signature in the first two receipt
	/// slots; the other receipt fields and the transaction id are sent empty.
	/// </summary>
	IEnumerator _ConnectPurchaseExec(InAppPurchase.IAPManager.Receipt _receipt, bool _isRecovery)
	{
		TraceLogUtility.Log("ConnectPurchaseExec : start");
		//ローディング表示
		if(baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}

		bool res = false;
		isConnect_ = true;
		string encodeReceipt = Encryptions.EncodeBase64(_receipt.receiptData);
		string receiptAndroid1 = "";
		string receiptAndroid2 = "";
		string receiptIOS1 = "";
		string receiptIOS2 = "";
		string transactionId = "";
		int itemId = 0;
		// Maps the store product id back to the server item id; stays 0 if no row matches.
		foreach(CmpUIShopItem item in shopItems_)
		{
			if(item.purchaseData_.keyPurchase_.Equals(_receipt.productId))
			{
				itemId = item.purchaseData_.id_;
				break;
			}
		}
		receiptAndroid1 = encodeReceipt;
		receiptAndroid2 = _receipt.signature;

		Singleton<API.Connector>.instance.ExecPurchase(
			(API.Response _res)=>{
			//ローディング非表示
			if(baseScene_)
			{
				baseScene_.DismissLoadingDialgog();
			}

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectPurchaseExec : success");
				res = true;
				isConnect_ = false;

				// The server returns the number of stones granted, e.g. 100 held plus 50 gives 150
				// in the title.
				int plus = _res.json_.GetInt("plus");
				Singleton<UserDataManager>.instance.SpiritStone += plus;
				spiritStone_ = Singleton<UserDataManager>.instance.SpiritStone;
				SetTitle(string.Format(TitleBaseText, spiritStone_));

				Singleton<InAppPurchaseSingleton>.instance.ClearReceiptData();
				// A normal purchase finishes at once. In recovery, the receipt handled when
				// exactly one is queued waits for the user's OK, and any other finishes
				// immediately. For a queue [A,B,C], C and B finish directly and A shows the
				// dialog.
				if(_isRecovery == false)
				{
					Singleton<InAppPurchaseSingleton>.instance.TransactionFinish(_receipt);
				}
				else
				{
					if(notFinishTransactions_.Count == 1)
					{
						Dialog.DialogItem dialog = Dialog.DialogManager.CreateDialog(
								"精霊石購入",
								string.Empty,
								"前回の中断された購入分が\n正常に処理されました。",
								null,
								"OK",
								true,
								delegate(int _id, Dialog.DialogButtonType _type)
								{
									if (_type == Dialog.DialogButtonType.Positive)
									{
										Singleton<InAppPurchaseSingleton>.instance.TransactionFinish(_receipt);
									}
									else
									{
									}
									return true;
								},
								delegate(int _id)
								{
								},
								false,
								GameObject.Find("UI Root").transform
								);
						dialog.Show();
					}
					else
					{
						Singleton<InAppPurchaseSingleton>.instance.TransactionFinish(_receipt);
					}
				}
				
				isErrorLastTime_ = false;
			}
			else
			{
				TraceLogUtility.Log("ConnectPurchaseExec : error");
				res = true;
				isConnect_ = false;


				int errcode = 0;
				if(_res.resultInfo_ != null)
				{
					errcode = _res.resultInfo_.err_code_;
				}
				// If the server reports the grant as already done, the transaction is finished
				// without an error dialog.
				if(errcode == (int)API.ErrorCode.ERR_PURCHASE_EXEC_GRANT_ALREADY)
				{
					Singleton<InAppPurchaseSingleton>.instance.TransactionFinish(_receipt);
				}
				else
				{
					// For other errors, the positive button resends the same receipt with the same
					// recovery flag.
					Singleton<API.Connector>.instance.LaunchError( _res, GameObject.Find("UI Root"),
						delegate(Dialog.DialogButtonType _type){
						if( _type == Dialog.DialogButtonType.Positive ){
							ConnectPurchaseExec(_receipt, _isRecovery);
						}
					} );
				}
			}
		}, itemId, receiptAndroid1, receiptAndroid2, receiptIOS1, receiptIOS2, transactionId );
		while(!res)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Clearing after the call means later callbacks cannot run the follow-up a second time.
	/// </summary>
	void CheckConsumedNext()
	{
		if (consumedNextDelegate_ != null)
		{
			consumedNextDelegate_();

			consumedNextDelegate_ = null;
		}
	}

	/// <summary>
	/// Dialog listener: every click is accepted and closes the dialog.
	/// </summary>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		return true;
	}
	public void OnDismissDialog(int _id)
	{
	}

	void onDragStarted()
	{
	}


	//IAP
	private void SetIAPCallbacks()
	{
		if(usePurchase == true)
		{
			Singleton<InAppPurchaseSingleton>.instance.SetPurchaseErrorDelegate(CallbackPurchaseError);
			Singleton<InAppPurchaseSingleton>.instance.SetPurchaseCompleteDelegate(CallbackPurchaseComplete);
			Singleton<InAppPurchaseSingleton>.instance.SetConsumeCompleteDelegate(CallbackConsumeComplete);
			Singleton<InAppPurchaseSingleton>.instance.SetConsumeErrorDelegate(CallbackConsumeError);
			Singleton<InAppPurchaseSingleton>.instance.SetGetNotConsumeProductIdDelegate(CallbackGetNotConsumeItem);
			Singleton<InAppPurchaseSingleton>.instance.SetErrorDelegate(CallbackError);
		}
	}
	/// <summary>
	/// The instance is null-checked because this runs from OnDestroy.
	/// </summary>
	private void RemoveIAPCallbacks()
	{
		if(usePurchase == true && Singleton<InAppPurchaseSingleton>.instance != null)
		{
			Singleton<InAppPurchaseSingleton>.instance.SetConsumeCompleteDelegate(null);
			Singleton<InAppPurchaseSingleton>.instance.SetConsumeErrorDelegate(null);
			Singleton<InAppPurchaseSingleton>.instance.SetErrorDelegate(null);
			Singleton<InAppPurchaseSingleton>.instance.SetGetNotConsumeProductIdDelegate(null);
			Singleton<InAppPurchaseSingleton>.instance.SetPurchaseCompleteDelegate(null);
			Singleton<InAppPurchaseSingleton>.instance.SetPurchaseErrorDelegate(null);
		}
	}

	/// <summary>
	/// An empty product id returns before the loading dialog is shown. The pack's details are
	/// written to save data before the store purchase starts; IsInPurchaseListItem reads the
	/// product id back.
	/// </summary>
	public void PurchaseItem(string _purchaseId, int _stoneNum, int _price, int _id, string _name)
	{
		isErrorLastTime_ = false;
		if(usePurchase == true)
		{
			if(string.IsNullOrEmpty(_purchaseId))
			{
				return;
			}
			//ローディング表示
			if(baseScene_)
			{
				baseScene_.ShowLoadingDialog();
			}
			SaveDataManager.GetInstance().Set(SaveData.SD_INT.iap_last_purchase_id, _id);
			SaveDataManager.GetInstance().Set(SaveData.SD_STR.iap_last_purcahse_item_id, _purchaseId);
			SaveDataManager.GetInstance().Set(SaveData.SD_STR.iap_last_purcahse_item_name, _name);
			SaveDataManager.GetInstance().Set(SaveData.SD_INT.iap_last_purcahse_grant_num, _stoneNum);
			SaveDataManager.GetInstance().Set(SaveData.SD_INT.iap_last_purchase_price, _price);
			Singleton<InAppPurchaseSingleton>.instance.PurchaseItem(_purchaseId);
		}
	}

	/// <summary>
	/// Stores the follow-up and empties the queue before asking the store for inventory; the result
	/// comes back through CallbackGetNotConsumeItem.
	/// </summary>
	public void CheckNotConsume(ConsumedNext _consumedNextDelegate)
	{
		TraceLogUtility.Log("CmpUIShopWindow CheckNotConsume");
		consumedNextDelegate_ = _consumedNextDelegate;
		notFinishTransactions_.Clear();
		if(usePurchase == true)
		{
			//ローディング表示
			if(baseScene_)
			{
				baseScene_.ShowLoadingDialog();
			}
			Singleton<InAppPurchaseSingleton>.instance.ConnectInventory();
		}
	}

	/// <summary>
	/// A null receipt only hides the loading dialog.
	/// </summary>
	private void CallbackPurchaseComplete(InAppPurchase.IAPManager.Receipt _receipt)
	{
		TraceLogUtility.Log("CmpUIShopWindow CallbackPurchaseComplete");
		//ローディング非表示
		if(baseScene_)
		{
			baseScene_.DismissLoadingDialgog();
		}

		if(_receipt != null)
		{
			ConnectPurchaseExec(_receipt, false);
		}
	}

	/// <summary>
	/// Removes the last queued receipt, which is the one just handled, and then sends the new last
	/// one. When the queue is empty, including after a normal purchase, the follow-up runs instead.
	/// </summary>
	private void CallbackConsumeComplete()
	{
		TraceLogUtility.Log("CmpUIShopWindow CallbackConsumeComplete");
		//ローディング非表示
		if(baseScene_)
		{
			baseScene_.DismissLoadingDialgog();
		}
		if(notFinishTransactions_.Count > 0)
		{
			int count = notFinishTransactions_.Count - 1;
			notFinishTransactions_.RemoveAt(count);
		}
		if(notFinishTransactions_.Count > 0)
		{
			int count = notFinishTransactions_.Count - 1;
			ConnectPurchaseExec(notFinishTransactions_[count], true);
		}
		else
		{
			CheckConsumedNext();
		}
	}

	private void CallbackConsumeError()
	{
		TraceLogUtility.Log("CmpUIShopWindow CallbackConsumeError");
		//ローディング非表示
		if(baseScene_)
		{
			baseScene_.DismissLoadingDialgog();
		}
		// A negative error code shows the error dialog; otherwise the flow continues to the
		// follow-up.
		if(Singleton<InAppPurchaseSingleton>.instance.errorCode_ < 0)
		{
			ShowErrorDialog();
		}
		else
		{
			CheckConsumedNext();
		}

	}

	private void CallbackError()
	{
		TraceLogUtility.Log("CmpUIShopWindow CallbackError");
		//ローディング非表示
		if(baseScene_)
		{
			baseScene_.DismissLoadingDialgog();
		}
		
		// Unlike the other error callbacks, a non-negative code only hides the loading dialog.
		if(Singleton<InAppPurchaseSingleton>.instance.errorCode_ < 0)
		{
			ShowErrorDialog();
		}
	}

	private void CallbackGetNotConsumeItem(List<InAppPurchase.IAPManager.Receipt> _notFinishTransactions)
	{
		TraceLogUtility.Log("CmpUIShopWindow CallbackGetNotConsumeItem");
		//ローディング非表示
		if(baseScene_)
		{
			baseScene_.DismissLoadingDialgog();
		}
		// Appends the reported receipts and starts with the last; a null or empty list goes
		// straight to the follow-up.
		if(_notFinishTransactions != null && _notFinishTransactions.Count > 0)
		{
			for(int i = 0; i < _notFinishTransactions.Count; i++)
			{
				notFinishTransactions_.Add(_notFinishTransactions[i]);
			}
			TraceLogUtility.Log("notFinishTransactions_.Count : " + notFinishTransactions_.Count);
			int count = notFinishTransactions_.Count - 1;
			ConnectPurchaseExec(notFinishTransactions_[count], true);
		}
		else
		{
			CheckConsumedNext();
		}
	}

	private void CallbackPurchaseError()
	{
		TraceLogUtility.Log("CmpUIShopWindow CallbackPurchaseError");
		//ローディング非表示
		if(baseScene_)
		{
			baseScene_.DismissLoadingDialgog();
		}
		// Same handling as a consume error.
		if(Singleton<InAppPurchaseSingleton>.instance.errorCode_ < 0)
		{
			ShowErrorDialog();
		}
		else
		{
			CheckConsumedNext();
		}
	}
	
	/// <summary>
	/// True only if a non-empty saved product id matches a listed row's key.
	/// </summary>
	private bool IsInPurchaseListItem()
	{
		string purchaseId = SaveDataManager.GetInstance().Get(SaveData.SD_STR.iap_last_purcahse_item_id, string.Empty);
		if(string.IsNullOrEmpty(purchaseId) == false)
		{
			foreach(CmpUIShopItem item in shopItems_)
			{
				if(item.purchaseData_.keyPurchase_.Equals(purchaseId))
				{
					return true;
				}
			}
		}
		return false;
	}

	private void ShowErrorDialog()
	{
		Dialog.DialogItem dialog = Dialog.DialogManager.CreateDialog(
				"精霊石購入",
				string.Empty,
				"購入できませんでした。",
				null,
				"OK",
				true,
				delegate(int _id, Dialog.DialogButtonType _type)
				{
					// OK closes the shop, which reports isRetry_ through closeDelegate_.
					if (_type == Dialog.DialogButtonType.Positive)
					{
						//精霊石ショップに戻る
						Close();
					}
					else
					{
					}
					return true;
				},
				delegate(int _id)
				{
				},
				false,
				GameObject.Find("UI Root").transform
				);
	   dialog.Show();
	}
}
