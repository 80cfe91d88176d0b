/*
 * Confirmation window for scrapping a selected set of materials for food, at a gold cost.
 * OpenWindow stores the caller's list of selected material rows along with the cost and food
 * totals, then opens the window; OpenSetup rebuilds display-only copies of those rows and shows
 * both totals. The scrap button checks gold, then either opens a gold-shortage window or runs a
 * coroutine. That coroutine sends the ids and counts, adjusts gold and food on success, reports
 * them through respondDelegate_ and shows a completion dialog after closing. Closing without
 * scrapping destroys the rows and empties the caller's list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUICheckScrapMaterialNumWindow : CmpUIWindow , Dialog.DialogCallbackListener {
	private bool isOverlap_ = false;
	public static readonly string PrefabPath = "Prefabs/Smithy/CheckScrapMaterialNumWindow";
	public CmpSmithyScene baseScene_;
	public UILabel labelCostGold_;
	public UILabel labelGetFood_;
	public GameObject objMaterialListParent_;
	private static readonly Vector3 InvisibleAnchor = new Vector3(0f, 1000f, 0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	private List<CmpSelectMaterialItem> scrapMaterialItems_ = new List<CmpSelectMaterialItem>();
	public UIGrid gridMaterialList_;
	public UIScrollView scrollMaterialList_;
	public UIScrollBar barMaterialList_;
	/// <summary>
	/// Holds the very list passed to OpenWindow, not a copy, so clearing it also empties the
	/// caller's list.
	/// </summary>
	private List<CmpSelectMaterialItem> scrapMaterialDatas_;
	public delegate void OnSuccessRespondDelegate(int[] _ids, int[] _nums);
	/// <summary>
	/// Receives the material ids and counts sent with a successful scrap request.
	/// </summary>
	public OnSuccessRespondDelegate respondDelegate_ = null;
	
	/// <summary>
	/// True while a scrap request is pending; ConnectScrapMaterials returns early until the
	/// response clears it.
	/// </summary>
	private bool isConnect_ = false;
	private int costGoldNum_ = 0;
	private int getFoodNum_ = 0;
	
	
	protected override void OnDestroy () {
		base.OnDestroy();
		
		baseScene_ = null;
		labelCostGold_ = null;
		labelGetFood_ = null;
		objMaterialListParent_ = null;
		gridMaterialList_ = null;
		scrollMaterialList_ = null;
		barMaterialList_ = null;
		ClearSellMaterialItems();
		scrapMaterialItems_ = null;
		if (scrapMaterialDatas_ != null) {
			scrapMaterialDatas_.Clear();
		}
		scrapMaterialDatas_ = null;
		respondDelegate_ = null;
	}

	protected override void Awake () {
		base.Awake();
	}

	protected override void OpenSetup () {
		base.OpenSetup();
		isConnect_ = false;
		isOverlap_ = false;

		// Old rows are destroyed first, so reopening starts from an empty list.
		ClearSellMaterialItems();
		
		// With no data list set, the labels and rows are left as they are.
		if (scrapMaterialDatas_ != null) {
			labelCostGold_.text = string.Empty + costGoldNum_;
			labelGetFood_.text = string.Empty + getFoodNum_;
			
			foreach (CmpSelectMaterialItem data in scrapMaterialDatas_) {
				GameObject createObj = (GameObject)Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpSelectMaterialItem.PrefabPath), Vector3.zero, Quaternion.identity);
				createObj.transform.parent = objMaterialListParent_.transform;
				createObj.transform.localPosition = Vector3.zero;
				createObj.transform.localScale = new Vector3(1f, 1f, 1f);
				createObj.transform.name = "CheckScrapMaterialItem_" + string.Format("{0:0000}", scrapMaterialItems_.Count);
				
				// The button and collider are turned off, so these rows only display the selection
				// and cannot be clicked.
				UIButton btn = createObj.GetComponent<UIButton>();
				if (btn != null) {
					btn.enabled = false;
				}
				BoxCollider col = createObj.GetComponent<BoxCollider>();
				if (col != null) {
					col.enabled = false;
				}
				
				CmpSelectMaterialItem cmpMaterialItem = createObj.GetComponent<CmpSelectMaterialItem>();
				if (cmpMaterialItem) {
					// Each row copies the material data and selected count from the matching
					// source row.
					cmpMaterialItem.SetData(data.materialData_, baseScene_, data.selectNum_);
				}
				scrapMaterialItems_.Add(cmpMaterialItem);
			}
			
			// The scroll bar, grid and scroll view are reset so the new list is laid out from its
			// starting position.
			barMaterialList_.value = 0.0f;
			gridMaterialList_.enabled = true;
			gridMaterialList_.Reposition();
			scrollMaterialList_.ResetPosition();
		}
	}
	
	void Start () {
		transform.localPosition = InvisibleAnchor;
		if (tweenControl_) {
			tweenControl_.Skip(false);
		}
		scrollMaterialList_.onDragStarted = onDragStarted;
	}
	void Update () {
	}

	public void Load () {

	}

	public void SetBaseScene (CmpSmithyScene _baseScene) {
		baseScene_ = _baseScene;
	}
	
	public void OpenWindow(List<CmpSelectMaterialItem> _scrapMaterialDatas, int _costGoldNum, int _getFoodNum) {
		scrapMaterialDatas_ = _scrapMaterialDatas;
		costGoldNum_ = _costGoldNum;
		getFoodNum_ = _getFoodNum;
		
		transform.localPosition = VisibleAnchor;
		
		Open();
	}
	
	public void SetHide () {
		transform.localPosition = InvisibleAnchor;
	}
	
	/// <summary>
	/// Destroys every row GameObject and empties the list; these rows are created and owned by this
	/// window.
	/// </summary>
	public void ClearSellMaterialItems () {
		if (scrapMaterialItems_ != null) {
			foreach (CmpSelectMaterialItem item in scrapMaterialItems_) {
				GameObject go = item.gameObject;
				Destroy(go);
			}
			scrapMaterialItems_.Clear();
		}
	}
	
	public void ConnectScrapMaterials() {
		if (isConnect_) { return; }
		// Nothing is sent when no rows are displayed.
		if (scrapMaterialItems_ == null || scrapMaterialItems_.Count <= 0) { return; }
		
		StartCoroutine(_ConnectScrapMaterials());
	}
	
	private IEnumerator _ConnectScrapMaterials () {
		TraceLogUtility.Log("ConnectScrapMaterials : start");
		
		if (baseScene_) {
			baseScene_.ShowLoadingDialog();
		}
		bool res = false;
		isConnect_ = true;
		
		// Ids and counts are taken from the displayed rows in row order, so ids[i] and nums[i]
		// describe the same material.
		int[] ids = new int[scrapMaterialItems_.Count];
		int[] nums = new int[scrapMaterialItems_.Count];
		for (int i=0; i<scrapMaterialItems_.Count; i++) {
			ids[i] = scrapMaterialItems_[i].materialData_.master_.id_;
			nums[i] = scrapMaterialItems_[i].selectNum_;
		}
		
		Singleton<API.Connector>.instance.ScrapMaterials((response)=>{
			if (baseScene_) {
				baseScene_.DismissLoadingDialgog(null);
			}
			if( response.isSuccess() ){
				TraceLogUtility.Log("ConnectScrapMaterials : success");
				
				res = true;
				isConnect_ = false;
				
				// Gold drops by the cost, and food rises by the gain but is capped. Example: food
				// 90, gain 20, MaxFood 100 gives 100.
				Singleton<UserDataManager>.instance.Gold = Singleton<UserDataManager>.instance.Gold - costGoldNum_;
				
				Singleton<UserDataManager>.instance.Food = Singleton<UserDataManager>.instance.Food + getFoodNum_;
				if (Singleton<UserDataManager>.instance.Food > Singleton<UserDataManager>.instance.MaxFood) {
					Singleton<UserDataManager>.instance.Food = Singleton<UserDataManager>.instance.MaxFood;
				}
				
				if (respondDelegate_ != null) {
					respondDelegate_(ids, nums);
				}
				
				// The completion dialog appears after the close, with the food gain formatted into
				// the shared text.
				closeFinishDelegate_ = () => {
					Dialog.DialogItem dItem = Dialog.DialogManager.CreateDialog("解体完了", string.Empty, string.Format(SmithyData.Statics.GET_FOOD_BASE_TEXT, getFoodNum_), null, "OK", true, this, false, GameObject.Find("UI Root").transform);
					dItem.Show();
				};
				Close();
			}
			else{
				TraceLogUtility.Log("ConnectScrapMaterials : error");
				
				res = true;
				isConnect_ = false;
				// A positive answer resends the request; isConnect_ is cleared first, so the retry
				// proceeds.
				Singleton<API.Connector>.instance.LaunchError(response, GameObject.Find("UI Root"), (type)=>{
					if (type == Dialog.DialogButtonType.Positive) {
						ConnectScrapMaterials();
					}
				}, false);
			}
		}, ids, nums);
		
		// Yields one frame at a time until the callback sets res, then frees the buttons again.
		while (!res) {
			yield return 0;
		}
		
		isOverlap_ = false;
	}
	
	public void OpenGoldLackWindow(int _cost) {
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, delegate(GameObject _prefab) {
			GameObject root = GameObject.Find("UI Root");
			GameObject createObj = NGUITools.AddChild(root, _prefab);
			StartCoroutine(_OpenGoldLackWindow(createObj, _cost));
		} );
	}
	
	/// <summary>
	/// Configures the shortage window one frame after it is created, and destroys it when it
	/// finishes closing.
	/// </summary>
	private IEnumerator _OpenGoldLackWindow (GameObject _obj, int _cost) {
		yield return 0;
		CmpUIGoldLackWindow cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
		if (cmpGoldLackWindow != null) {
			cmpGoldLackWindow.OpenWindow(baseScene_, _cost);
			cmpGoldLackWindow.closeFinishDelegate_ = () => {
				Destroy(_obj);
			};
		}
	}
	
	public bool OnClickDialog (int _id, Dialog.DialogButtonType _type) {
		return true;
	}

	public void OnDismissDialog (int _id) {
	}

	private void onDragStarted () {

	}
	
	public void OnClickStopButton () {
		if (isOverlap_) { return; }
		isOverlap_ = true;
		
		// The rows and the caller's list are cleared only after the close finishes.
		closeFinishDelegate_ = () => {
			ClearSellMaterialItems();
			if (scrapMaterialDatas_ != null) {
				scrapMaterialDatas_.Clear();
			}
		};
		Close();
	}
	public void OnClickScrapButton () {
		if (isOverlap_) { return; }
		isOverlap_ = true;
		
		// The cost is compared with the local gold balance before anything is sent.
		if (Singleton<UserDataManager>.instance.Gold < costGoldNum_) {
			OpenGoldLackWindow(costGoldNum_);
		} else {
			ConnectScrapMaterials();
		}
		
		isOverlap_ = false;
	}
	public void OnClickCloseButton () {
		if (isOverlap_) { return; }
		isOverlap_ = true;
		
		// Same cleanup as the stop button: the rows and the caller's list are cleared once the
		// close completes.
		closeFinishDelegate_ = () => {
			ClearSellMaterialItems();
			if (scrapMaterialDatas_ != null) {
				scrapMaterialDatas_.Clear();
			}
		};
		Close();
	}
}
