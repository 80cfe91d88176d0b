/*
 * Drives in-app purchases through the native binding and reports results back through delegates.
 * `Start` runs the plugin setup and registers this object as the `IAPManager`'s listener.
 * `PurchaseItem`, `TransactionFinish` and `ConnectInventory` each send one request and set
 * `proccessing_`, so further requests are ignored until a listener callback clears it. A
 * successful purchase parses the receipt, sends analytics using `purchaseItems_` or saved
 * last-purchase data, keeps the receipt and passes it to `purchaseCompleteDelegate`.
 * `TransactionFinish` sends a receipt's data to finish the transaction, and a `FINISH_OK` result
 * clears the stored receipt data. Failure codes are stored in `errorCode_` before the matching
 * error delegate runs.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using InAppPurchase;

public class InAppPurchaseSingleton : Singleton<InAppPurchaseSingleton>, IPA_CallbackListener {
	public delegate void ConnectFinish();
	public delegate void NotConsumeProductDelegate( List<IAPManager.Receipt>  _notFinishTransactions );
	public delegate void DebugNotConsumeProductDelegate( string _productId, string _json, string _signature );
	public delegate void PurchaseCompleteDelegate( IAPManager.Receipt _receipt );

	/// <summary>
	/// Filled by `SetPurchaseItem` and emptied by `ClearPurchaseItems`; the purchase callback
	/// searches it by product id to find analytics data.
	/// </summary>
	private List<PurchaseItemData> purchaseItems_ = new List<PurchaseItemData> ();

	// 購入完了後に必要な情報
	private string receiptData_ = string.Empty;
	private string signatureData_ = string.Empty;
	private string transactionId_ = string.Empty;

	// 浮いているアカウント(コールバックで受け取る)
	private NotConsumeProductDelegate notConsumeProductDelegate = null;

	// デバッグ用(浮いているアカウント)
	private DebugNotConsumeProductDelegate debugNotConsumeProductDelegate = null;

	// 購入時のコールバック(レシート検証に利用する為、浮いているアカウントと処理を共通化はしない(レシート検証エラー時に浮いているアカウントに送っているのである程度共通化しても問題なさそう))
	private PurchaseCompleteDelegate purchaseCompleteDelegate = null;

	// 消費完了後のコールバック
	private ConnectFinish consumeCompleteDelegate = null;

	// 購入エラー時に飛ばすコールバック
	private ConnectFinish purchaseErrorDelegate = null;

	// 消費エラー発生時のコールバック
	private ConnectFinish consumeErrorDelegate = null;

	// 予期せぬエラー発生時に飛ばすコールバック
	private ConnectFinish errorDelegate = null;

	// 処理中かどうか（二重処理防止）
	private bool proccessing_ = false;

	// 浮いているアカウントをコンシュームする商品ID
	private string notConsumeProductId_ = null;

	// 浮いているアカウントをコンシュームする為に必要な情報
	private IAPManager.Receipt purchaseReceiptData_ = null;

	// 結果コードのSwitchの整理（エラー発生時に飛ばすコールバック側で使用）
	public int errorCode_ = 0;

	/*
	 * 初期化
	 */
	void Awake()
	{
		// Adding the component in `Awake` means it exists by the time `Start` assigns the
		// listener, and `Start` still adds one if none is found.
		gameObject.AddComponent<IAPManager>();
	}

	/*
	 * 開始
	 */
	void Start () {
		SetObjectName ();

		// The plugin is contacted only on the first `Setup` call, so later scenes reuse the same
		// setup.
		IAPSetupManager.Instance.Setup();
		IAPManager aIAPManager = GetComponent<IAPManager>();
		if (aIAPManager == null)
		{
			// IAPManagerの生成
			gameObject.AddComponent<IAPManager>();
			aIAPManager = GetComponent<IAPManager>();
		}

		aIAPManager.callbackListener = this;
	}

	/*
	 * 更新
	 */
	void Update () {
		// Re-checked every frame, so any rename of this object is undone within one frame.
		SetObjectName ();
	}

	/*
	 * ゲームオブジェクトのの名前変更
	 */
	private void SetObjectName() {
		if (!gameObject.name.Equals ("InAppPurchase")) {
			gameObject.name = "InAppPurchase";
		}
	}


	/*
	 * 商品の購入
	 */
	public void PurchaseItem( string _productId ) {

		// Guards against overlapping requests: while one is pending, this call returns without
		// notice, and only the listener callbacks clear the flag.
		if ( proccessing_ == true ) {
			return;
		}
		
		TraceLogUtility.Log ( "InAppPurchaseSingleton PurchaseItem : " + _productId );

		proccessing_ = true;

		// The user id is turned into a string by concatenating it with an empty string, and it is
		// sent alongside the product id.
		InAppPurchaseBinding.Connect_RequestProductData ( _productId, string.Empty + Singleton<UserDataManager>.instance.UserId );
	}

	/*
	 * レシートの検証が終わったので、消費
	 */
	public void TransactionFinish( IAPManager.Receipt _receipt ) {

		if ( proccessing_ == true ) {
			return;
		}
		
		proccessing_ = true;
		
		// Finishes with type `FINISH_TYPE_PURCHASE` and `false` for the flag, using the json and
		// signature that `Receipt.parse` extracted.
		InAppPurchaseBinding.Connect_RequestTransactionFinish ( 
			_receipt.productId, 
			false, 
			(int)IAPManager.FINISH_TYPE_PURCHASE, 
			_receipt.receiptData, 
			_receipt.signature );
	}

	
	/*
	 * 通信状況や、個数の取得の度に確認処理を行う
	 */
	public void ConnectInventory() {

		if ( proccessing_ == true ) {
			return;
		}
		
		proccessing_ = true;
		
		InAppPurchaseBinding.Connect_RequestGetInventory ();
	}


	/*
	 * 購入アイテムの削除
	 */
	public void ClearPurchaseItems() {

		// A null list is recreated rather than cleared, so later adds and lookups always find a
		// list.
		if ( purchaseItems_ == null ) {
			purchaseItems_ = new List<PurchaseItemData> ();
		} else {
			purchaseItems_.Clear ();
		}
	}

	/*
	 * 購入アイテムの設定
	 */
	public void SetPurchaseItem( int _addStoneNum , string _productId , int _price , string _name , int _id ) {

		PurchaseItemData data = new PurchaseItemData(
			_addStoneNum,
			_productId,
			_price,
			_name,
			_id );

		if ( purchaseItems_ == null ) {
			purchaseItems_ = new List<PurchaseItemData>();
		}

		purchaseItems_.Add (data);
	}

	/*
	 * 受け取ったレシート情報の削除
	 */
	public void ClearReceiptData() {

		// Clears the in-memory receipt fields and every saved last-purchase key, including the
		// saved item id, name and price that the purchase callback uses for its analytics
		// fallback.
		receiptData_ = string.Empty;
		signatureData_ = string.Empty;

		// 保存しているのも削除
		SaveDataManager.GetInstance().Del( SaveData.SD_STR.iap_last_purcahse_receipt_data );
		SaveDataManager.GetInstance().Del( SaveData.SD_STR.iap_last_purcahse_signature_data );
		SaveDataManager.GetInstance().Del( SaveData.SD_INT.iap_last_purchase_id );

		SaveDataManager.GetInstance().Del( SaveData.SD_INT.iap_last_purcahse_need_exec );
		SaveDataManager.GetInstance().Del( SaveData.SD_STR.iap_last_purcahse_item_id );
		SaveDataManager.GetInstance().Del( SaveData.SD_STR.iap_last_purcahse_item_name );
		SaveDataManager.GetInstance().Del( SaveData.SD_INT.iap_last_purcahse_grant_num );
		SaveDataManager.GetInstance().Del( SaveData.SD_INT.iap_last_purchase_price );
		SaveDataManager.GetInstance().Del( SaveData.SD_INT.iap_is_not_consume_purchase );
		SaveDataManager.GetInstance().Del( SaveData.SD_STR.iap_last_purcahse_transaction_id );

		purchaseReceiptData_ = null;
	}

	public void SetGetNotConsumeProductIdDelegate( NotConsumeProductDelegate _del )
	{
		// Each setter replaces the previous delegate, passing null turns that notification off,
		// and the log records which of the two happened.
		this.notConsumeProductDelegate = _del;

		if (this.notConsumeProductDelegate == null) {
			TraceLogUtility.Log( "SetGetNotConsumeProductIdDelegate set null" );
		} else {
			TraceLogUtility.Log( "SetGetNotConsumeProductIdDelegate set delegate" );
		}
	}

	public void SetDebugNotConsumeProductDelegate( DebugNotConsumeProductDelegate _del )
	{
		this.debugNotConsumeProductDelegate = _del;

		if (this.debugNotConsumeProductDelegate == null) {
			TraceLogUtility.Log( "SetDebugNotConsumeProductDelegate set null" );
		} else {
			TraceLogUtility.Log( "SetDebugNotConsumeProductDelegate set delegate" );
		}
	}

	public void SetPurchaseCompleteDelegate( PurchaseCompleteDelegate _del )
	{
		this.purchaseCompleteDelegate = _del;

		if (this.purchaseCompleteDelegate == null) {
			TraceLogUtility.Log( "SetPurchaseCompleteDelegate set null" );
		} else {
			TraceLogUtility.Log( "SetPurchaseCompleteDelegate set delegate" );
		}
	}

	public void SetConsumeCompleteDelegate( ConnectFinish _del )
	{
		this.consumeCompleteDelegate = _del;

		if (this.consumeCompleteDelegate == null) {
			TraceLogUtility.Log( "SetConsumeCompleteDelegate set null" );
		} else {
			TraceLogUtility.Log( "SetConsumeCompleteDelegate set delegate" );
		}
	}

	public void SetPurchaseErrorDelegate( ConnectFinish _del )
	{
		this.purchaseErrorDelegate = _del;

		if (this.purchaseErrorDelegate == null) {
			TraceLogUtility.Log( "SetPurchaseErrorDelegate set null" );
		} else {
			TraceLogUtility.Log( "SetPurchaseErrorDelegate set delegate" );
		}
	}

	public void SetConsumeErrorDelegate( ConnectFinish _del )
	{
		this.consumeErrorDelegate = _del;

		if (this.consumeErrorDelegate == null) {
			TraceLogUtility.Log( "SetConsumeErrorDelegate set null" );
		} else {
			TraceLogUtility.Log( "SetConsumeErrorDelegate set delegate" );
		}
	}

	public void SetErrorDelegate( ConnectFinish _del )
	{
		this.errorDelegate = _del;

		if (this.errorDelegate == null) {
			TraceLogUtility.Log( "SetErrorDelegate set null" );
		} else {
			TraceLogUtility.Log( "SetErrorDelegate set delegate" );
		}
	}

	// ========== IPA_CallbackListener ==========

	/*
	 * 購入時のコールバック
	 */
	public void IAP_PurchaseCallback( int _resultCode , string _resultData ) {
		TraceLogUtility.Log ( "InAppPurchaseSingleton IAP_PurchaseCallback" );

		// Cleared before any check, so even an empty result allows new requests.
		proccessing_ = false;

		// An empty result returns without calling either the complete delegate or the error
		// delegate.
		if( string.IsNullOrEmpty( _resultData ) ) {
			TraceLogUtility.Log( "_resultData is null" );

			return;
		}

		TraceLogUtility.Log ( "_resultData : " + _resultData );

		DebugShowResultCode (_resultCode);

		if( _resultCode == IAPManager.PURCHASE_OK ) {
			// 購入成功

			TraceLogUtility.Log ( "purchase success" );

			// 受け取ったレシート情報の保存
			IAPManager.Receipt aReceipt = new IAPManager.Receipt();
			aReceipt.parse( _resultData );

			string localProductId = aReceipt.productId;

			bool endSearch = false;

			// Analytics go out for the first item whose id matches. If none matches, the saved
			// last-purchase data is used only when its saved item id equals the product id;
			// otherwise no analytics are sent.
			foreach( PurchaseItemData data in purchaseItems_ ) {
				if( localProductId.Equals( data.GetPurchaseId() ) ) {
					// Appsfrierイベント
					AppsFlyerEventManager.Purchase(data.GetPurchaseId(), "consume", string.Empty + data.GetPrice(), "1" );

					// Googleアナリティクス
					GoogleAnalyticsManager.Instance.Purchase(
						Singleton<UserDataManager>.instance.SeachKey,
						data.GetName(),
						data.GetPurchaseId(),
						"精霊石",
						data.GetPrice(),
						1 );

					endSearch = true;

					break;
				}
			}

			if( !endSearch ) {
				//　浮いているレシートの分
				if( localProductId.Equals( SaveDataManager.GetInstance().Get( SaveData.SD_STR.iap_last_purcahse_item_id , string.Empty ) ) ) {

					// The price is read from saved int data with 0 as the default and turned into
					// a string for the event.
					AppsFlyerEventManager.Purchase(localProductId, "consume", string.Empty + SaveDataManager.GetInstance().Get( SaveData.SD_INT.iap_last_purchase_price , 0 ), "1" );
					
					// Googleアナリティクス
					GoogleAnalyticsManager.Instance.Purchase(
						Singleton<UserDataManager>.instance.SeachKey,
						SaveDataManager.GetInstance().Get( SaveData.SD_STR.iap_last_purcahse_item_name , string.Empty ),
						localProductId,
						"精霊石",
						SaveDataManager.GetInstance().Get( SaveData.SD_INT.iap_last_purchase_price , 0 ),
						1 );
				}

			}

			// The receipt is kept here even when no completion delegate is set.
			purchaseReceiptData_ = aReceipt;

			if( purchaseCompleteDelegate != null ) {
				purchaseCompleteDelegate.Invoke ( aReceipt );
			}

		} else {
			// 購入失敗


			TraceLogUtility.Log ( "purchase error" );

			// Any code other than `PURCHASE_OK`, including `USER_CANCEL`, takes this path.
			errorCode_ = _resultCode;

			// エラーコールバック
			if (purchaseErrorDelegate != null)
			{
				purchaseErrorDelegate.Invoke ();
			}


		}
	}
	
	/*
	 * 消費時のコールバック（今後はTransactionFinishを利用します）
	 */
	public void IAP_ConsumeCallback( int _resultCode , string _resultData ) {
		// Only allows new requests again; the result code and data are not used.
		proccessing_ = false;

		TraceLogUtility.Log ( "InAppPurchaseSingleton IAP_ConsumeCallback" );
	}
	
	
	/*
	 * 保有しているアイテムリストを取得するコールバック
	 */
	public void IAP_InventoryCallback( int _resultCode , string _resultData ) {

		proccessing_ = false;
		
		TraceLogUtility.Log ( "InAppPurchaseSingleton IAP_InventoryCallback" );
		TraceLogUtility.Log ( _resultData );

		DebugShowResultCode ( _resultCode );

		// Receipts are built only for `INVENTORY_OK` with a non-empty JSON array. Each element
		// goes through the dictionary overload, and an element that is not a dictionary yields a
		// receipt whose properties stay unset.
		if (_resultCode == IAPManager.INVENTORY_OK) {
			// 取得成功
			
			// パースしてコンシュームの処理を行う。
			List<IAPManager.Receipt> receiptList = new List<IAPManager.Receipt> ();
			
			if( !string.IsNullOrEmpty( _resultData ) ) {
				
				IList list = (IList)Json.Deserialize( _resultData );

				if( list != null && list.Count > 0 )
				{
					// レシート情報をアプリ内で保存
					TraceLogUtility.Log ( "Json.Deserialize list.Count : " + list.Count );

					for( int i = 0; i < list.Count; i++ )
					{
						IDictionary receipt = list[i] as IDictionary;

						IAPManager.Receipt tmp = new IAPManager.Receipt();
						tmp.parse ( receipt , true );

						if( tmp != null )
						{
							receiptList.Add( tmp );
						}
					}

					// The list reaches the delegate here only when the array held at least one
					// element.
					if( notConsumeProductDelegate != null ) {
						notConsumeProductDelegate.Invoke ( receiptList );
					}

				}
				else
				{
					TraceLogUtility.Log ( "Json.Deserialize list is null" );

				}
			}
			
		}

		// 失敗の場合も呼んでみる
		if( notConsumeProductDelegate != null ) {
			// Runs after every inventory result, so the delegate always gets a null call,
			// following the list call when one was made.
			notConsumeProductDelegate.Invoke ( null );
		}
		
		if (debugNotConsumeProductDelegate != null)
		{
			// The debug delegate only ever receives three empty strings.
			debugNotConsumeProductDelegate.Invoke ( string.Empty , string.Empty , string.Empty );
		}
	}
	
	/*
	 * 購入のトランザクション処理が完了した時のコールバック
	 */
	public void IAP_TransactionFinishCallback( int _resultCode , string _resultData ) {
		proccessing_ = false;

		TraceLogUtility.Log ( "InAppPurchaseSingleton IAP_TransactionFinishCallback" );

		TraceLogUtility.Log ( _resultData );
		
		DebugShowTransactionResultCode( _resultCode );


		// Only `FINISH_OK` clears the stored receipt data; any other code keeps it and reports
		// through `consumeErrorDelegate` with `errorCode_` set.
		if( _resultCode == IAPManager.FINISH_OK ) {

			// 消費に成功したらレシート情報を削除する
			ClearReceiptData();

			if (consumeCompleteDelegate != null)
			{
				consumeCompleteDelegate.Invoke();
			}
		}
		else {
			errorCode_ = _resultCode;
			if (consumeErrorDelegate != null)
			{
				consumeErrorDelegate.Invoke();
			}
		}
	}
	
	/*
	 * 復元時のコールバック
	 */
	public void IAP_RestoreCallback( int _resultCode , string _resultData ) {
		// Restore results only unlock requests and are logged, with no delegate called.
		proccessing_ = false;

		TraceLogUtility.Log( "Restore callback" );

		DebugShowResultCode( _resultCode );

		TraceLogUtility.Log ( _resultData );

	}

	/*
	 * エラー発生時のコールバック
	 */
	public void IAP_ErrorCallbackint( int _resultCode , string _resultData ) {
		proccessing_ = false;

		TraceLogUtility.Log ( "Error callback" );

		DebugShowResultCode ( _resultCode );

		TraceLogUtility.Log ( _resultData );

		// Set before the delegate runs, so the handler can read the failing code from
		// `errorCode_`.
		errorCode_ = _resultCode;
		if (errorDelegate != null)
		{
			errorDelegate.Invoke ();
		}

	}
	
	/*
	 * レシート検証の結果を受け取るコールバック
	 */
	public void IAP_ReceiptVerifyCallback( int _resultCode, string _resultData ) {
	}


	/*
	 * 結果コードのログ出力
	 */
	public void DebugShowResultCode( int _resultCode ) {
		// Codes outside the listed constants log only the prefix.
		string temp = "Result Code ";

		switch ( _resultCode ) {
		case IAPManager.ERROR_INVENTORY:
			temp += "error inventory";
			break;
		case IAPManager.ERROR_SETUP:
			temp += "error setup";
			break;
		case IAPManager.FAILURE:
			temp += "failure";
			break;
		case IAPManager.USER_CANCEL:
			temp += "user cancel";
			break;
		case IAPManager.PURCHASE_OK:
			temp += "purchase ok";
			break;
		case IAPManager.CONSUME_OK:
			temp += "consume ok";
			break;
		case IAPManager.INVENTORY_OK:
			temp += "inventory ok";
			break;
		case IAPManager.FINISH_OK:
			temp += "finish ok";
			break;
		case IAPManager.RESTORE_OK:
			temp += "restore ok";
			break;
		}

		TraceLogUtility.Log ( temp );
	}

	/*
	 * 結果コードのログ出力
	 */
	public void DebugShowTransactionResultCode( int _resultCode ) {
		string temp = "Transaction Result Code ";

		switch ( _resultCode ) {
		case IAPManager.FINISH_TYPE_CANCEL:
			temp += "finish type cancel";
			break;
		case IAPManager.FINISH_TYPE_PURCHASE:
			temp += "finish type purchase";
			break;
		case IAPManager.FINISH_TYPE_RESTORE:
			temp += "finish type restore";
			break;
		}

		TraceLogUtility.Log ( temp );
	}
}
