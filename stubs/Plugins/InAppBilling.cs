// Stand-in for the native in-app billing plug-in (`InAppPurchaseBinding`, the store side of
// src/InAppPurchase/IAPManager.cs, src/InAppPurchaseSingleton.cs). As the native plug-in does, it answers each request on a
// later frame by sending a JSON message ({"response_code": n, "response_data": "…"}, written with
// MiniJSON) to the game object named "InAppPurchase" (InAppPurchaseSingleton names its object so),
// whose IAPManager component turns it into the IPA_CallbackListener calls.
//
// It answers UNPAID: a purchase (Connect_RequestProductData) ends in onPurchaseCallback with
// IAPManager.USER_CANCEL, which the game handles as a purchase that did not happen. The store holds
// no purchase of this user, so the inventory (Connect_RequestGetInventory) answers INVENTORY_OK with
// an empty list, and finishing a transaction the store does not hold answers FAILURE.
//
// Only a test's own call may make a purchase paid: TestMakeNextPurchasePaid() (nothing in the
// program calls it) makes the next purchase request answer PURCHASE_OK with a receipt
// ({"json": purchase data, "signature": Base64(SHA-256(json)), "product_id": id}); the store then
// holds that purchase (listed by the inventory) until Connect_RequestTransactionFinish consumes it.
//
// Recorded for tests: Requests (each call, as a line) and Answers (each message sent).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class InAppPurchaseBinding
{
	#region 定数

	// The object the plug-in sends its answers to.
	private const string CallbackObjectName = "InAppPurchase";

	// Result codes, as InAppPurchase.IAPManager reads them.
	private const int FAILURE = -1;
	private const int USER_CANCEL = 0;
	private const int PURCHASE_OK = 10;
	private const int INVENTORY_OK = 30;
	private const int FINISH_OK = 40;

	#endregion

	#region 記録

	/// <summary>Each request the game made, in order (e.g. "Connect_RequestProductData stone_01 user=123").</summary>
	public static readonly List<string> Requests = new List<string>();

	/// <summary>Each answer sent, in order (e.g. "onPurchaseCallback {\"response_code\":0,…}").</summary>
	public static readonly List<string> Answers = new List<string>();

	public static bool IsSetup { get; private set; }

	#endregion

	#region 内部

	// A paid purchase the store holds until it is consumed.
	private class OwnedPurchase
	{
		public string productId_;
		public string json_;
		public string signature_;
	}

	private static readonly List<OwnedPurchase> owned_ = new List<OwnedPurchase>();
	private static int paidPurchasesAllowed_;
	private static int orderCount_;

	// Answers waiting for the next frame.
	private static readonly List<KeyValuePair<string, string>> pending_ = new List<KeyValuePair<string, string>>();
	private static Courier courier_;

	#endregion

	#region 公開処理

	/// <summary>
	/// Connects to the store (no answer is sent: IAPManager has no callback for it).
	/// </summary>
	public static void Connect_Setup(string _publicKey)
	{
		Requests.Add("Connect_Setup");
		IsSetup = true;
	}

	/// <summary>
	/// Asks the store for the product and starts its purchase; ends in onPurchaseCallback.
	/// </summary>
	public static void Connect_RequestProductData(string _productId, string _payload)
	{
		Requests.Add("Connect_RequestProductData " + _productId + " user=" + _payload);

		if (paidPurchasesAllowed_ <= 0) {
			Answer("onPurchaseCallback", USER_CANCEL, "purchase not paid: " + _productId);
			return;
		}
		paidPurchasesAllowed_--;

		orderCount_++;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["orderId"] = "STANDIN." + orderCount_;
		data["productId"] = _productId;
		data["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		data["purchaseState"] = 0;
		data["developerPayload"] = _payload;
		data["purchaseToken"] = Guid.NewGuid().ToString("N");

		OwnedPurchase purchase = new OwnedPurchase();
		purchase.productId_ = _productId;
		purchase.json_ = MiniJSON.Json.Serialize(data);
		purchase.signature_ = Sign(purchase.json_);
		owned_.Add(purchase);

		Answer("onPurchaseCallback", PURCHASE_OK, MiniJSON.Json.Serialize(ToReceipt(purchase)));
	}

	/// <summary>
	/// Asks for the purchases the store holds that are not consumed yet; ends in onGetInventory.
	/// </summary>
	public static void Connect_RequestGetInventory()
	{
		Requests.Add("Connect_RequestGetInventory");

		List<object> list = new List<object>();
		foreach (OwnedPurchase purchase in owned_) {
			list.Add(ToReceipt(purchase));
		}
		Answer("onGetInventory", INVENTORY_OK, MiniJSON.Json.Serialize(list));
	}

	/// <summary>
	/// Finishes (consumes) a purchase the store holds; ends in onTransactionFinish.
	/// The one caller passes false for _flag; its meaning is not known from the callers.
	/// </summary>
	public static void Connect_RequestTransactionFinish(string _productId, bool _flag, int _finishType, string _receiptData, string _signature)
	{
		Requests.Add("Connect_RequestTransactionFinish " + _productId + " type=" + _finishType);

		OwnedPurchase found = owned_.Find(p => p.productId_ == _productId && p.json_ == _receiptData);
		if (found == null) {
			Answer("onTransactionFinish", FAILURE, "not owned: " + _productId);
			return;
		}
		owned_.Remove(found);
		Answer("onTransactionFinish", FINISH_OK, _productId);
	}

	/// <summary>
	/// TEST ONLY (never called by the program): the next purchase request is paid.
	/// </summary>
	public static void TestMakeNextPurchasePaid()
	{
		paidPurchasesAllowed_++;
	}

	#endregion

	#region 非公開処理

	private static Dictionary<string, object> ToReceipt(OwnedPurchase _purchase)
	{
		Dictionary<string, object> receipt = new Dictionary<string, object>();
		receipt["json"] = _purchase.json_;
		receipt["signature"] = _purchase.signature_;
		receipt["product_id"] = _purchase.productId_;
		return receipt;
	}

	// The stand-in store's signature: Base64 of the SHA-256 of the purchase data.
	private static string Sign(string _json)
	{
		using (SHA256 sha = SHA256.Create()) {
			return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(_json)));
		}
	}

	// Queues an answer for the next frame, as the native plug-in's messages arrive.
	private static void Answer(string _method, int _code, string _data)
	{
		Dictionary<string, object> message = new Dictionary<string, object>();
		message["response_code"] = _code;
		message["response_data"] = _data;

		if (courier_ == null) {
			pending_.Clear();
			GameObject obj = new GameObject("InAppPurchaseBinding");
			UnityEngine.Object.DontDestroyOnLoad(obj);
			courier_ = obj.AddComponent<Courier>();
		}
		pending_.Add(new KeyValuePair<string, string>(_method, MiniJSON.Json.Serialize(message)));
	}

	// Sends the queued answers to the game's "InAppPurchase" object.
	private class Courier : MonoBehaviour
	{
		void Update()
		{
			if (pending_.Count == 0) {
				return;
			}
			List<KeyValuePair<string, string>> answers = new List<KeyValuePair<string, string>>(pending_);
			pending_.Clear();

			foreach (KeyValuePair<string, string> answer in answers) {
				Answers.Add(answer.Key + " " + answer.Value);
				GameObject target = GameObject.Find(CallbackObjectName);
				if (target == null) {
					Debug.LogWarning("[InAppPurchaseBinding] no object " + CallbackObjectName + " for " + answer.Key);
					continue;
				}
				target.SendMessage(answer.Key, answer.Value);
			}
		}
	}

	#endregion
}
