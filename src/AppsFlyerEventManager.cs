/*
 * Reports a purchase to AppsFlyer as an af_purchase rich event, with the currency fixed to JPY and
 * revenue and quantity passed on as the caller's strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerEventManager {

	public static void Purchase(string _contentId, string _categoryName, string _revenue ,string _volume){
		Dictionary<string, string> items = new Dictionary<string, string> ();
		items.Add ("af_currency", "JPY");
		items.Add ("af_revenue", _revenue);
		items.Add ("af_quantity", _volume);
		items.Add ("af_content_id", _contentId);
		items.Add ("af_content_type", _categoryName);

		AppsFlyer.trackRichEvent ("af_purchase", items);
	}
}
