/*
 * Offers to convert spirit stones into food when the player lacks food for an action, and performs
 * the conversion through the server. OpenWindow works out how many stones cover the shortfall, and
 * OpenSetup writes those numbers into the labels. The buy button then shows a cap warning, sends
 * the purchase, or opens the shop when stones run short. A successful purchase updates the user's
 * food and stone counts and closes the window with a close action that shows a completion dialog
 * and calls successBuyDelegate_.
 */
using UnityEngine;
using System.Collections;

// =============================================================================
// 食糧切れウインドウ
// =============================================================================
public class CmpUIFoodLackWindow : CmpUIWindow
							, Dialog.DialogCallbackListener
{
	public CmpBaseScene baseScene_;

	/// <summary>
	/// Set by a button press and cleared at the end of the buy handler or once a purchase request
	/// returns, so stacked clicks are ignored.
	/// </summary>
	private bool isOverlap_;

	public UILabel labelExplain_;
	public UILabel labelCostStoneNum_;
	public UILabel labelExplain2_;
	public UILabel labelBuyButton_;

	/// <summary>
	/// OpenWindow recomputes all three of these before calling Open().
	/// </summary>
	private int costStoneNum_ = 1;
	private int buyFoodNum_ = 10000;
	private int buyFoodPerStone_ = 2000;

	/// <summary>
	/// True while a purchase request is pending, so ConnectBuyFood starts no second request.
	/// </summary>
	private bool isConnect_;

	private int costFoodNum_;

	public static readonly string PrefabPath = "Prefabs/CommonUI/FoodLackWindow";
	private static readonly Vector3 InvisibleAnchor = new Vector3(0,1000,0);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	public static readonly string 	TEXT_EXPLAIN = "食糧が不足していますが\n精霊石を{0}食糧に変換しますか？";
	public static readonly string 	TEXT_COST_STONE_NUM = "×{0}";
	public static readonly string 	TEXT_EXPLAIN2 = "※精霊石1つを{0}食糧に変換。";
	public static readonly string 	TEXT_BUY_BUTTON = "{0}食糧に変換";

	
	public OnSuccessBuyDelegate successBuyDelegate_;
	public delegate void OnSuccessBuyDelegate();
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		baseScene_ = null;
		labelExplain_ = null;
		labelCostStoneNum_ = null;
		labelExplain2_ = null;
		labelBuyButton_ = null;
		successBuyDelegate_ = null;
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OpenSetup()
	{
		base.OpenSetup();
		
		isConnect_ = false;
		
		isOverlap_ = false;

		labelExplain_.text = string.Format(TEXT_EXPLAIN, buyFoodNum_);
		labelCostStoneNum_.text = string.Format(TEXT_COST_STONE_NUM, costStoneNum_);
		labelExplain2_.text = string.Format(TEXT_EXPLAIN2, buyFoodPerStone_);
		labelBuyButton_.text = string.Format(TEXT_BUY_BUTTON, buyFoodNum_);
	}
	
	void Start()
	{
		transform.localPosition = InvisibleAnchor;
		
		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}    
		
	public void Load()
	{
	}
	
	public bool IsOverCost(int _costFoodNum)
	{
		// 所持食糧上限を超えるならダメ
		if(_costFoodNum > Singleton<UserDataManager>.instance.MaxFood)
		{
			return true;
		}

		return false;
	}

	public void OpenWindow(CmpBaseScene _baseScene, int _costFoodNum)
	{
		costFoodNum_ = _costFoodNum;

		// Replaces any close action left from an earlier opening, such as the completion dialog.
		closeFinishDelegate_ = () => {
		};
		baseScene_ = _baseScene;
		
		transform.localPosition = VisibleAnchor;
		
		// prefab からやった場合は参照されてないので、ここで引っ張ってくる
		if(baseScene_ == null)
		{
			GameObject obj = GameObject.Find("RootObject/Script");
			if(obj != null)
			{
				baseScene_ = obj.GetComponent<CmpBaseScene>();
			}
		}

		// 得る食糧
		buyFoodPerStone_ = SaveDataManager.GetInstance().Get(SaveData.SD_INT.master_value_buy_food_per_sstone, 500);
		// 必要な石の数
		costStoneNum_ = (int)Mathf.Ceil((costFoodNum_ - Singleton<UserDataManager>.instance.Food) / (float)buyFoodPerStone_);
		// 最終的に得る食糧
		buyFoodNum_ = buyFoodPerStone_ * costStoneNum_;

		Open();
	}
	
	// 余計なエフェクトを非表示する用途
	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor;
	}
	
	public void ConnectBuyFood()
	{
		if(isConnect_)
		{
			return;
		}
		StartCoroutine(_ConnectBuyFood());		
	}	
	
	private IEnumerator _ConnectBuyFood()
	{
		TraceLogUtility.Log("ConnectBuyFood : start");
		
		if(baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}
		
		bool res = false;
		
		// The flag is set before the request and cleared in both result branches, which also set
		// res so the coroutine can finish.
		isConnect_ = true;
		Singleton<API.Connector>.instance.BuyFood(_res => {
			
			if(baseScene_)
			{
				baseScene_.DismissLoadingDialgog(null);
			}
			
			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectBuyFood : success");
				
				res = true;
				isConnect_ = false;
				
				// ユーザーデータ更新
				Singleton<UserDataManager>.instance.Food = _res.json_.GetInt("food");
				Singleton<UserDataManager>.instance.FreeSpiritStone = _res.json_.GetInt("sstone_free");
				Singleton<UserDataManager>.instance.PaidSpiritStone = _res.json_.GetInt("sstone_paid");
				// The total is rebuilt from the free and paid counts the server returned.
				Singleton<UserDataManager>.instance.SpiritStone = Singleton<UserDataManager>.instance.FreeSpiritStone + Singleton<UserDataManager>.instance.PaidSpiritStone;
				
				closeFinishDelegate_ = () => {

					//食糧購入完了
					Dialog.DialogItem item 
						= Dialog.DialogManager.CreateDialog("食糧への変換完了"
					                                    	, string.Empty
					                                    	, "精霊石を消費して\n食糧へ変換しました。\n※所持上限以上は持てません。"
					                                    	, null, "OK"
					                                    	, true //closeボタン
					                                    	, this
					                                    	, false
					                                    	, GameObject.Find("UI Root").transform);
					item.Show();

					if(successBuyDelegate_ != null)
					{
						successBuyDelegate_();
					}

				};
				Close();			
			}
			else
			{
				TraceLogUtility.Log("ConnectBuyFood : error");
				
				res = true;
				isConnect_ = false;
				
				// Choosing the positive button on the error dialog retries the purchase.
				// isConnect_ is already cleared, so the retry is not blocked.
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), _type => {
					if(_type == Dialog.DialogButtonType.Positive)
					{
						ConnectBuyFood();
					}
				}
				, false);
			}
		}, costStoneNum_);
		
		// Waits one frame at a time until the callback has run.
		while(!res)
		{
			yield return 0;
		}
		
		isOverlap_ = false;
	}
	
	public void OpenShopWinodw()
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIShopWindow.PrefabPath, (GameObject _prefab) => {
			
			GameObject obj = GameObject.Find("UI Root");
			GameObject newObject = NGUITools.AddChild(obj, _prefab);
			
			StartCoroutine(_OpenShopWindow(newObject));
		});
	}
	
	private IEnumerator _OpenShopWindow(GameObject _obj)
	{
		// Waits one frame after the shop window is instantiated before opening it.
		yield return 0;
		
		CmpUIShopWindow cmpShopWindow = _obj.GetComponent<CmpUIShopWindow>();
		if(cmpShopWindow != null)
		{
			cmpShopWindow.OpenwWindow(baseScene_);
			
			// The shop window's close-finish action destroys the instance.
			cmpShopWindow.closeFinishDelegate_ = () => {
				
				GameObject.Destroy(_obj);				
			};
			
		}

		closeFinishDelegate_ = () => {
		};
		Close();
	}
	
	#region Dialog.DialogCallbackListener implementation
	
	/// <summary>
	/// Every dialog this window raises passes the window itself as listener; clicks are accepted
	/// with no further action.
	/// </summary>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		return true;
	}
	
	public void OnDismissDialog(int _id)
	{
	}
	
	#endregion	
	
	#region onClick callback
	
	public void OnClickStopButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		
		// 食糧切れウインドウを非表示
		Close();
	}
	
	public void OnClickBuyButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		
		// 所持食糧マスタ最大値を超える場合は、何もしない
		if(IsOverCost(costFoodNum_))
		{
			//食糧不足
			Dialog.DialogItem item 
				= Dialog.DialogManager.CreateDialog("食糧が不足しています"
				                                    , string.Empty
				                                    , "実行には現在の所持上限以上の\n食糧が必要となります。\n施設の「食糧庫」や「拠点」をレベルアップし、\n所持食糧の上限をあげてください。"
				                                    , null, "OK"
				                                    , true //closeボタン
			                                    	, this
			                                    	, false
			                                    	, GameObject.Find("UI Root").transform);
			item.Show();
			
			Close();
		}
		else
		{
			if(Singleton<UserDataManager>.instance.SpiritStone >= costStoneNum_)
			{
				ConnectBuyFood();
			}
			else
			{
				// 精霊石不足の場合、ショップウインドウへ
				OpenShopWinodw();
			}
		}
		
		// isOverlap_ is cleared right after the branch, even while a purchase request is still
		// pending; isConnect_ then blocks a second request.
		isOverlap_ = false;
	}
	
	public void OnClickCloseButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;
		
		// 食糧切れウインドウを非表示
		Close();
	}
	#endregion
}
