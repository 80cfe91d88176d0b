/*
 * Receives in-app purchase results as JSON strings and forwards them to a listener. Each `on…`
 * method logs the message, turns it into a `Response` with `ParserResponseMessage`, and calls the
 * matching `IPA_CallbackListener` method when a listener is set. `Response` carries an integer
 * result code and a data string. `Receipt` pulls the product id, receipt JSON and signature out of
 * either raw text or an already deserialized dictionary. `IAPSetupManager` calls the plugin setup
 * only while its flag is unset.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

namespace InAppPurchase {

	/*
	 * プラグインのコールバックを受け取るクラス
	 */
	public class IAPManager : MonoBehaviour {

		/*
		 * ResultCode
		 */
		// デフォルトエラー
		public const int ERROR_INVENTORY = -3;
		// セットアップエラー
		public const int ERROR_SETUP = -2;
		// 失敗
		public const int FAILURE = -1;
		// ユーザ操作によるキャンセル
		public const int USER_CANCEL = 0;
		// 購入成功
		public const int PURCHASE_OK = 10;
		// 消費成功
		public const int CONSUME_OK = 20;
		// 個数取得成功
		public const int INVENTORY_OK = 30;
		// 購入完了
		public const int FINISH_OK = 40;
		// 復元成功
		public const int RESTORE_OK = 50;

		/*
		 *TransacsionResultCode
		 */

		// 購入エラーによるキャンセル
		public const int FINISH_TYPE_PURCHASE = 0;
		// ユーザーによるキャンセル
		public const int FINISH_TYPE_CANCEL = 1;
		// アプリストアによるキャンセル
		public const int FINISH_TYPE_RESTORE = 2;

		/*
		 * Key
		 */
		public const string RESPONSE_CODE_KEY = "response_code";
		/// <summary>
		/// Both keys are read from the top level of each message, and a missing key leaves the
		/// `Response` default for that field.
		/// </summary>
		public const string RESPONSE_DATA_KEY = "response_data";

		/*
		 *レシート検証の結果
		 */
		public const int RECEIPT_VERIFY_STATUS_OK = 0;
		public const int RECEIPT_VERIFY_STATUS_EXPIRATION = 21006;
		public const int RECEIPT_VERIFY_STATUS_IS_TEST_RECEIPT = 21007;
		public const int RECEIPT_VERIFY_STATUS_IS_RELEASE_RECEIPT = 21008;


		/*
		 * コールバックを受け取るリスナー
		 */
		public IPA_CallbackListener callbackListener
		{
			get;
			set;
		}

		void Start() {
		}

		void Update() {
		}
	
		/// <summary>
		/// Every callback below follows this pattern, so a message that arrives before
		/// `callbackListener` is assigned is logged and then dropped.
		/// </summary>
		public void onPurchaseCallback( string _msg ) {
			TraceLogUtility.Log ("OnPurchaseCallback : " + _msg);

			Response response = ParserResponseMessage ( _msg );
			// `ParserResponseMessage` returns a `Response` object whenever it returns, so delivery
			// here depends on the listener alone.
			if( response != null && callbackListener != null ) {
				callbackListener.IAP_PurchaseCallback( response.code , response.data );
			}
		}

		public void onConsumeCallback( string _msg ) {
			TraceLogUtility.Log ("OnConsumeCallback : " + _msg);

			Response response = ParserResponseMessage ( _msg );
			if( response != null && callbackListener != null ) {
				callbackListener.IAP_ConsumeCallback( response.code , response.data );
			}
		}


		public void onGetInventory( string _msg ) {
			TraceLogUtility.Log ("OnGetInventory : " + _msg);

			Response response = ParserResponseMessage ( _msg );
			if( response != null && callbackListener != null ) {
				callbackListener.IAP_InventoryCallback( response.code , response.data );
			}
		}

		public void onPurchaseErrorCallback( string _msg ) {
			TraceLogUtility.Log ("OnPurchaseErrorCallback : " + _msg);

			Response response = ParserResponseMessage ( _msg );
			if( response != null && callbackListener != null ) {
				callbackListener.IAP_ErrorCallbackint( response.code , response.data );
			}
		}

		public void onTransactionFinish( string _msg ) {
			TraceLogUtility.Log ("OnTransactionFinish : " + _msg);

			Response response = ParserResponseMessage ( _msg );
			if( response != null && callbackListener != null ) {
				callbackListener.IAP_TransactionFinishCallback( response.code , response.data );
			}
		}


		public void onRestoreCallback( string _msg ) {
			TraceLogUtility.Log ("OnRestoreCallback : " + _msg);

			Response response = ParserResponseMessage ( _msg );
			if( response != null && callbackListener != null ) {
				callbackListener.IAP_RestoreCallback( response.code , response.data );
			}
		}
	
		
		public void onReceiptVerifyCallback( string _msg ) {
			TraceLogUtility.Log ("OnReceiptVerifyCallback : " + _msg);

			Response response = ParserResponseMessage ( _msg );
			if( response != null && callbackListener != null ) {
				callbackListener.IAP_ReceiptVerifyCallback( response.code , response.data );
			}
		}

		/*
		 * コールバックから返されるレスポンスメッセージのパース処理(レスポンスコードを数値化)
		 */
		public static Response ParserResponseMessage( string _msg ) {
			Dictionary<string, object> aDict = null;
			// The `Response` starts in the parse-error state (code `FAILURE`, data "No Response"),
			// so a null result or a missing key keeps those values; for example,
			// `{"response_code":"10"}` yields code 10 with data still "No Response".
			Response resp = new Response ();

			try {
				aDict = (Dictionary<string, object>)Json.Deserialize( _msg );

				if ( aDict != null ) {

					if ( aDict.ContainsKey( RESPONSE_CODE_KEY ) ) {
						// The code is parsed from its string form, so both the number 10 and the
						// string "10" give 10.
						resp.code = int.Parse( aDict [RESPONSE_CODE_KEY].ToString() );
					}
					if ( aDict.ContainsKey( RESPONSE_DATA_KEY ) ) {
						resp.data = aDict [RESPONSE_DATA_KEY].ToString();
					}
				}

			} catch (UnityException e) {
				resp.parseError();

				TraceLogUtility.Log ("IAPManager ParserResponseMessage Error: " + e);
			}

			return resp;
		}


		/*
		 * 購入コールバックを受ける際のレスポンスクラス
		 */
		public class Response {
		
			/// <summary>
			/// A new `Response` already holds the same failure values that `parseError` sets.
			/// </summary>
			public Response () {
				parseError();
			}

			public void parseError() {
				code = FAILURE;
				data = "No Response";
			}
	
			/*
			 * レスポンスコード
			 */
			public int code { get; set; }

			/*
			 * データ又はエラーメッセージ
			 */
			public string data { get; set; }


		}

		/*
		 * Receiptクラス
		 */ 
		public class Receipt {

			public Receipt(){
			}

			/*
			 * 商品ID
			 */
			public string productId { get; set; }
	
			/*
			 * レシート
			 */
			public string receiptData { get; set; }
	
			/*
			 * 署名データ
			 */ 
			public string signature { get; set; }

			/*
			 * 検証処理時に利用するオリジナルのデータ
			 */		
			public string originData { get; set; }
		
			/*
			 * トランザクションID
			 */	
			public string transactionId { get; set; }

			/*
			 * レシート情報をパースする処理
			 */ 
			public void parse( string _resultData) {
				parse( _resultData , true );
			}
			/// <summary>
			/// Reads optional json, signature and product_id keys, and any key that is absent
			/// becomes an empty string. The transaction id is always empty, and the raw input is
			/// kept as `originData`.
			/// </summary>
			public void parse( string _resultData , bool _isEncode) {
				TraceLogUtility.Log( "IAPManager Receipt parse start" );

				// A null input returns before any property is written, so values from an earlier
				// parse stay in place.
				if( _resultData == null) {
					TraceLogUtility.Log( "_resultData is null" );

					return;
				}


				string json = string.Empty;
				string signature = string.Empty;
				string productId = string.Empty;

				string transactionId = string.Empty;

				TraceLogUtility.Log( "_resultData = " + _resultData);
				Dictionary<string,object> aDict = (Dictionary<string,object>)Json.Deserialize(_resultData);

				if( aDict.ContainsKey("json") ) {
					json = aDict["json"].ToString();
				}

				if( aDict.ContainsKey("signature") ) {
					signature = aDict["signature"].ToString();
				}

				if( aDict.ContainsKey( "product_id" )) {
					productId = aDict ["product_id"].ToString();
				}

				transactionId = string.Empty;

				this.productId     = productId;
				this.receiptData   = json;
				this.signature     = signature;
				this.originData    = _resultData;
				this.transactionId = transactionId;

				TraceLogUtility.Log( "IAPManager Receipt#parse = " + this.receiptData );
			}
			public void parse( System.Collections.IDictionary _receipt ) {
				parse ( _receipt, true );
			}
			/// <summary>
			/// Performs the same extraction on a dictionary that is already deserialized, as used
			/// for inventory entries. Values are cast to string, and `originData` is set empty
			/// because there is no raw text.
			/// </summary>
			public void parse( System.Collections.IDictionary _receipt, bool _isEncode ) {
				TraceLogUtility.Log ( "IAPManager Receipt parse start" );

				if ( _receipt == null ) {
					TraceLogUtility.Log ( "_receipt is null" );

					return;
				}

				string json = string.Empty;
				string signature = string.Empty;
				string productId = string.Empty;

				string transactionId = string.Empty;

				if( _receipt.Contains( "json" ) ) {
					json = (string)_receipt [ "json" ];
				}

				if( _receipt.Contains( "signature" ) ) {
					signature = (string)_receipt [ "signature" ];
				}

				if( _receipt.Contains( "product_id" ) ) {
					productId = (string)_receipt [ "product_id" ];
				}

				transactionId = string.Empty;


				this.productId = productId;
				this.receiptData = json;
				this.signature = signature;
				this.originData = string.Empty;
				this.transactionId = transactionId;

				TraceLogUtility.Log( "IAPManager Receipt#parse = " + this.receiptData );
			}
		}
	}

	/*
	 * アプリ内課金のセキュリティ対応
	 */
	public class IAPSetupManager {

		/// <summary>
		/// Created lazily on first access to `Instance`; the private constructor means nothing else
		/// can create another instance.
		/// </summary>
		private static IAPSetupManager mInstance_;

		public bool isSetup = false;

		private IAPSetupManager() {
			isSetup = false; 
		}

		public static IAPSetupManager Instance {
			get {
				if ( mInstance_ == null ) {
					mInstance_ = new IAPSetupManager();
				}

				return mInstance_;
			}
		}

		/*
		 * セットアップ
		 */
		public void Setup() {
			// The flag turns repeated `Setup` calls into no-ops, and it is set only after the
			// connect call returns.
			if (!isSetup) {
				InAppPurchaseBinding.Connect_Setup (string.Empty);

				isSetup = true;
			}
		}  
	}
}
