/// <summary>
/// Holds one purchasable product as plain values: the number of stones it adds, the store product
/// id, the price, a display name and a numeric id. The constructor stores all five through the
/// setters, and each value has a matching getter. `InAppPurchaseSingleton` keeps a list of these
/// and matches purchases by product id to read the price and name it sends with analytics events.
/// </summary>
public class PurchaseItemData {
	// スクリプタブルのプロパティ
	private int stoneNum_ = 0;
	private int price_ = 0;
	private int id_ = 0;
	private string purchaseId_ = string.Empty;
	private string name_ = string.Empty;

	public PurchaseItemData( int _stoneNum , string _purchaseId , int _price , string _name , int _id ) {

		this.SetStoneNum( _stoneNum );
		this.SetPurchaseId( _purchaseId );
		this.SetPrice( _price );
		this.SetName( _name );
		this.SetId( _id );

	}

	/*
	 * 増加する精霊石の数のSET
	 */
	public void SetStoneNum( int _stoneNum ) {
		stoneNum_ = _stoneNum;
	}

	/*
	 * 増加する精霊石の数のGET
	 */
	public int GetStoneNum() {
		return stoneNum_;
	}

	/*
	 * 商品ID
	 */
	public void SetPurchaseId( string _purchaseId ) {
		purchaseId_ = _purchaseId;
	}

	/*
	 * 商品IDのGET
	 */
	public string GetPurchaseId() {
		return purchaseId_;
	}

	/*
	 * 値段のSET
	 */
	public void SetPrice( int _price ) {
		price_ = _price;
	}

	/*
	 * 値段のGET
	 */
	public int GetPrice() {
		return price_;
	}

	/*
	 * 商品名のSET
	 */
	public void SetName( string _name ) {
		name_ = _name;
	}

	/*
	 * 商品名のGET
	 */
	public string GetName() {
		return name_;
	}


	/*
	 * 商品ID(リストのIndex番号用)
	 */
	public void SetId( int _id ) {
		id_ = _id;
	}
	
	/*
	 * 商品IDのGET
	 */
	public int GetId() {
		return id_;
	}


}
