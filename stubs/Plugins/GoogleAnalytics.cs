// Stand-in for the Google Analytics Plugin for Unity (v4): the `GoogleAnalyticsV4` component and the
// hit builders the game uses (`TransactionHitBuilder`, `ItemHitBuilder`).
// Nothing is sent: each hit is recorded as one line in GoogleAnalyticsV4.Hits (e.g.
// "event 行動検証/ガチャ画面/詳細/1") and logged with Debug.Log. Only the members the game calls
// (src/GoogleAnalyticsManager.cs, which holds the component in its serialized field
// googleAnalyticsV4_ and activates its object once the bundle version is set).
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	/// <summary>The app version sent with each hit.</summary>
	public string bundleVersion;

	/// <summary>Every hit logged so far (all trackers), in order.</summary>
	public static readonly List<string> Hits = new List<string>();

	public void LogScreen(string _title)
	{
		Send("screen " + _title);
	}

	public void LogEvent(string _eventCategory, string _eventAction, string _eventLabel, long _value)
	{
		Send("event " + _eventCategory + "/" + _eventAction + "/" + _eventLabel + "/" + _value);
	}

	public void LogTransaction(TransactionHitBuilder _builder)
	{
		Send("transaction " + _builder);
	}

	public void LogItem(ItemHitBuilder _builder)
	{
		Send("item " + _builder);
	}

	public void LogException(string _exceptionDescription, bool _isFatal)
	{
		Send("exception " + _exceptionDescription + " fatal=" + _isFatal);
	}

	public void LogTiming(string _timingCategory, long _timingInterval, string _timingName, string _timingLabel)
	{
		Send("timing " + _timingCategory + "/" + _timingInterval + "/" + _timingName + "/" + _timingLabel);
	}

	private void Send(string _hit)
	{
		Hits.Add(_hit);
		Debug.Log("[GoogleAnalytics " + bundleVersion + "] " + _hit);
	}
}

/// <summary>
/// An e-commerce transaction hit.
/// </summary>
public class TransactionHitBuilder
{
	private string transactionId_;
	private string affiliation_;
	private double revenue_;
	private double tax_;
	private double shipping_;
	private string currencyCode_;

	public TransactionHitBuilder SetTransactionID(string _transactionId) { transactionId_ = _transactionId; return this; }
	public TransactionHitBuilder SetAffiliation(string _affiliation) { affiliation_ = _affiliation; return this; }
	public TransactionHitBuilder SetRevenue(double _revenue) { revenue_ = _revenue; return this; }
	public TransactionHitBuilder SetTax(double _tax) { tax_ = _tax; return this; }
	public TransactionHitBuilder SetShipping(double _shipping) { shipping_ = _shipping; return this; }
	public TransactionHitBuilder SetCurrencyCode(string _currencyCode) { currencyCode_ = _currencyCode; return this; }

	public override string ToString()
	{
		return "id=" + transactionId_ + " affiliation=" + affiliation_ + " revenue=" + revenue_
			+ " tax=" + tax_ + " shipping=" + shipping_ + " currency=" + currencyCode_;
	}
}

/// <summary>
/// An e-commerce item hit.
/// </summary>
public class ItemHitBuilder
{
	private string transactionId_;
	private string name_;
	private string sku_;
	private string category_;
	private double price_;
	private long quantity_;
	private string currencyCode_;

	public ItemHitBuilder SetTransactionID(string _transactionId) { transactionId_ = _transactionId; return this; }
	public ItemHitBuilder SetName(string _name) { name_ = _name; return this; }
	public ItemHitBuilder SetSKU(string _sku) { sku_ = _sku; return this; }
	public ItemHitBuilder SetCategory(string _category) { category_ = _category; return this; }
	public ItemHitBuilder SetPrice(double _price) { price_ = _price; return this; }
	public ItemHitBuilder SetQuantity(long _quantity) { quantity_ = _quantity; return this; }
	public ItemHitBuilder SetCurrencyCode(string _currencyCode) { currencyCode_ = _currencyCode; return this; }

	public override string ToString()
	{
		return "id=" + transactionId_ + " name=" + name_ + " sku=" + sku_ + " category=" + category_
			+ " price=" + price_ + " quantity=" + quantity_ + " currency=" + currencyCode_;
	}
}
