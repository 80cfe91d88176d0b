/*
 * Reads one shop product from JSON: display text, quantity, sale window, order, sale flag, icon,
 * store product key and price. The start and end dates are converted from Unix values, and a null
 * object leaves every field at its default.
 */
using UnityEngine;

namespace API
{
	public class PurchaseData {
		
		public int id_;							// 販売品目のid
		public string name_;					// 名前
		public string description_;				// 説明
		public int num_;						// 数量
		public System.DateTime startDate_;		// 公開開始日
		public System.DateTime endDate_;		// 公開終了日
		public int orderNum_;					// 順序
		public int saleFlag_;					// 公開フラグ
		public string	icon_;						// アイコン
		public string	keyPurchase_;	/**< プラットフォームごとの商品ID */
		public int 		price_;	/**< 値段 */
		
		public PurchaseData(JsonData _json) {
			if (_json != null) {
				id_ = _json.GetInt("id");
				name_ = _json.GetString("name");
				description_ = _json.GetString("description");
				num_ = _json.GetInt("num");
				startDate_ = CommonUtility.UnixToDate(_json.GetLong("start_date"));
				endDate_ = CommonUtility.UnixToDate(_json.GetLong("end_date"));
				orderNum_ = _json.GetInt("order_num");
				saleFlag_ = _json.GetInt("sale_flag");
				icon_ = _json.GetString("icon");
				keyPurchase_ = _json.GetString("key_purchase");
				price_ = _json.GetInt("price");
			}
		}
	}
}
