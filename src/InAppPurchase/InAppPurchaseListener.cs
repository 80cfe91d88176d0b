/*
 * IPA_CallbackListener has seven callbacks, one each for purchase, consume, inventory, transaction
 * finish, restore, error and receipt verification. Each receives the same pair: an int result code
 * and a string of result data.
 */
namespace InAppPurchase
{
	/// <summary>
	/// 課金処理の結果通知
	/// </summary>
	public interface IPA_CallbackListener
	{
		void IAP_PurchaseCallback(int _resultCode, string _resultData);
		void IAP_ConsumeCallback(int _resultCode, string _resultData);
		void IAP_InventoryCallback(int _resultCode, string _resultData);
		void IAP_TransactionFinishCallback(int _resultCode, string _resultData);
		void IAP_RestoreCallback(int _resultCode, string _resultData);
		void IAP_ErrorCallbackint(int _resultCode, string _resultData);
		void IAP_ReceiptVerifyCallback(int _resultCode, string _resultData);
	}
}
