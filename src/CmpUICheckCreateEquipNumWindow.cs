/*
 * Confirmation window for crafting a chosen equipment item a given number of times. OpenWindow
 * stores the item and count, builds one row per required material with stock and per-item need,
 * and opens the window. OpenSetup then fills the header, icon and cost through UpdateCreateCost,
 * which disables the create button when any stock falls short. The create button checks gold
 * locally, then either opens a gold-shortage window or starts a coroutine that sends the craft
 * request, deducts gold on success, calls createDelegate_ and shows a completion dialog after
 * closing. isOverlap_ guards the buttons, and isConnect_ blocks a second request while one is
 * pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUICheckCreateEquipNumWindow : CmpUIWindow , Dialog.DialogCallbackListener {
	/// <summary>
	/// Set while a button handler runs; each handler returns early when it is already set.
	/// </summary>
	private bool isOverlap_ = false;
	public static readonly string PrefabPath = "Prefabs/Smithy/CheckCreateEquipNumWindow";
	public CmpSmithyScene baseScene_;
	public UILabel labelHeaderTitle_;
	public UISprite iconEquip_;
	public GameObject objNecessaryMaterialListParent_;
	/// <summary>
	/// Hidden windows are moved 1000 units up instead of being deactivated; VisibleAnchor puts them
	/// back at the parent origin.
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0f, 1000f, 0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	private List<CmpCheckCreateEquipMaterialItem> necessaryMaterialItems_ = new List<CmpCheckCreateEquipMaterialItem>();
	public UIGrid gridNecessaryMaterialList_;
	public UIScrollView scrollNecessaryMaterialList_;
	public UILabel labelCostGold_;
	public UIButton buttonCreate_;
	
	public MasterFitmentData fitmentData_;
	public delegate void OnSuccessCreateDelegate();
	/// <summary>
	/// Called after a successful craft, before the window closes.
	/// </summary>
	public OnSuccessCreateDelegate createDelegate_ = null;
	
	/// <summary>
	/// True from sending a craft request until its response arrives; ConnectCreateFitment ignores
	/// calls in between.
	/// </summary>
	private bool isConnect_ = false;
	/// <summary>
	/// Gold for the whole order, price times createNum_, fixed when OpenWindow runs.
	/// </summary>
	private int costGoldNum_ = 0;
	private int createNum_ = 0;
	
	/// <summary>
	/// Parallel to makeMaterial_: the current stock and per-item need of each required material,
	/// filled in OpenWindow and read by UpdateCreateCost.
	/// </summary>
	private int[] materialStockNum_;
	private int[] materialNeedNum_;
	
	protected override void OnDestroy () {
		base.OnDestroy();
		
		baseScene_ = null;
		labelHeaderTitle_ = null;
		iconEquip_ = null;
		ClearNecessaryMaterialItems();
		necessaryMaterialItems_ = null;
		objNecessaryMaterialListParent_ = null;
		gridNecessaryMaterialList_ = null;
		scrollNecessaryMaterialList_ = null;
		labelCostGold_ = null;
		
		createDelegate_ = null;
		fitmentData_ = null;
		
		buttonCreate_ = null;
	}
	
	protected override void Awake () {
		base.Awake();
	}

	protected override void OpenSetup () {
		base.OpenSetup();
		
		isConnect_ = false;
		isOverlap_ = false;

		// OpenSetup reads fitmentData_ and the material arrays, so it relies on OpenWindow having
		// set them first.
		labelHeaderTitle_.text = fitmentData_.name_+"を作りますか？";
		
		iconEquip_.atlas = baseScene_.materialAtlas_;
		iconEquip_.spriteName = fitmentData_.imgName_;
		
		UpdateCreateCost();
	}
	
	void Start () {
		transform.localPosition = InvisibleAnchor;
		if (tweenControl_) {
			tweenControl_.Skip(false);
		}
		scrollNecessaryMaterialList_.onDragStarted = onDragStarted;
	}
	
	void Update () {
	}

	public void Load () {

	}

	public void SetBaseScene (CmpSmithyScene _baseScene) {
		baseScene_ = _baseScene;
	}
	/// <summary>
	/// A null item leaves the window closed and unchanged. Earlier rows are destroyed before new
	/// ones are built, so reopening does not stack rows.
	/// </summary>
	public void OpenWindow (MasterFitmentData _fitmentData, int _createNum) {
		if (_fitmentData == null) { return; }
		fitmentData_ = _fitmentData;
		createNum_ = _createNum;
		costGoldNum_ = fitmentData_.price_ * createNum_;
		transform.localPosition = VisibleAnchor;
		
		ClearNecessaryMaterialItems();
		
		if (fitmentData_.makeMaterial_ != null) {
			materialStockNum_ = new int[fitmentData_.makeMaterial_.Length];
			materialNeedNum_ = new int[fitmentData_.makeMaterial_.Length];
			string name   = string.Empty;
			string value  = string.Empty;
			string uv_x   = string.Empty;
			Color color = CmpCheckCreateEquipMaterialItem.NormalColor;
			for (int i=0; i<fitmentData_.makeMaterial_.Length; i++) {
				MasterMaterialData materialData = baseScene_.GetMasterMaterialData(fitmentData_.makeMaterial_[i].id_);
				name = string.Empty + materialData.name_;
				
				uv_x = string.Empty + materialData.iconName_;
				
				// Stock is read once here; UpdateCreateCost compares against this snapshot.
				materialStockNum_[i] = baseScene_.GetMaterialStockVolume(fitmentData_.makeMaterial_[i].id_);
				materialNeedNum_[i] = fitmentData_.makeMaterial_[i].num_;
				
				GameObject createObj = (GameObject)Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpCheckCreateEquipMaterialItem.PrefabPath), Vector3.zero, Quaternion.identity);
				createObj.transform.parent = objNecessaryMaterialListParent_.transform;
				createObj.transform.localPosition = Vector3.zero;
				createObj.transform.localScale = new Vector3(1f, 1f, 1f);
				// Names are numbered by the current row count, zero-padded to four digits; for
				// example, the third row becomes NecessaryMaterialItem_0002.
				createObj.transform.name = "NecessaryMaterialItem_" + string.Format("{0:0000}", necessaryMaterialItems_.Count);
				CmpCheckCreateEquipMaterialItem cmpMaterialItem = createObj.GetComponent<CmpCheckCreateEquipMaterialItem>();
				if (cmpMaterialItem) {
					// The value text starts empty; UpdateCreateCost fills it in with the needed
					// amount. Rows are added in material order, so necessaryMaterialItems_[i]
					// pairs with makeMaterial_[i].
					cmpMaterialItem.SetData(name, value, color, uv_x, baseScene_);
					necessaryMaterialItems_.Add(cmpMaterialItem);
				}
			}
			// The grid is enabled and repositioned so the new children are laid out.
			gridNecessaryMaterialList_.enabled = true;
			gridNecessaryMaterialList_.Reposition();
		}
		
		Open();
	}
	
	public void SetHide () {
		transform.localPosition = InvisibleAnchor;
	}
	
	/// <summary>
	/// The button starts enabled, and any one short material disables it; nothing in the loop
	/// enables it again. Example: need 3 per item, createNum_ 2, stock 5: since 5 &lt; 6, that row
	/// turns gray and creation is blocked.
	/// </summary>
	private void UpdateCreateCost () {
		buttonCreate_.isEnabled = true;
		int cost = 0;
		if (fitmentData_ != null) {
			cost += (fitmentData_.price_ * createNum_);
		}
		
		labelCostGold_.text = string.Empty + cost;
		
		string numText = string.Empty;
		Color color = CmpCheckCreateEquipMaterialItem.NormalColor;
		for (int i=0; fitmentData_.makeMaterial_ != null && i<fitmentData_.makeMaterial_.Length; i++) {
			int needNum = materialNeedNum_[i]*createNum_;
			
			if (materialStockNum_[i] < needNum) {
				buttonCreate_.isEnabled = false;
				color = Color.gray;
			} else {
				color = CmpCheckCreateEquipMaterialItem.NormalColor;
			}
			// The text is the color tag prefix, a times sign and the total needed for the whole
			// order.
			numText = SmithyData.Statics.COLOR_TEXT + "×[-] " + needNum;
			necessaryMaterialItems_[i].UpdateValueData(numText, color);
		}
	}
	
	public void ConnectCreateFitment() {
		if (isConnect_) { return; }
		
		StartCoroutine(_ConnectCreateFitment());
	}
	
	/// <summary>
	/// The coroutine only waits. res is set inside the response callback, and the loop yields one
	/// frame at a time until then; after that, isOverlap_ is cleared.
	/// </summary>
	private IEnumerator _ConnectCreateFitment () {
		TraceLogUtility.Log("ConnectCreateFitment : start");

		if (baseScene_) {
			baseScene_.ShowLoadingDialog();
		}
		bool res = false;
		isConnect_ = true;

		Singleton<API.Connector>.instance.MakeFitment((response)=>{
			if (baseScene_) {
				baseScene_.DismissLoadingDialgog(null);
			}
			if( response.isSuccess() ){
				TraceLogUtility.Log("ConnectCreateFitment : success");
				
				res = true;
				isConnect_ = false;
				
				// Local gold is reduced by costGoldNum_; the response is used only for its success
				// flag.
				Singleton<UserDataManager>.instance.Gold = Singleton<UserDataManager>.instance.Gold - costGoldNum_;
				
				if (createDelegate_ != null) {
					createDelegate_();
				}
				
				// The completion dialog is deferred until the close finishes, with this window as
				// its listener.
				closeFinishDelegate_ = () => {
					Dialog.DialogItem dItem = Dialog.DialogManager.CreateDialog("作成完了", string.Empty, fitmentData_.name_ + "を\n" + createNum_ + "個作成しました。", null, "OK", true, this, false, GameObject.Find("UI Root").transform);
					dItem.Show();
				};
				Close();
			}
			else{
				TraceLogUtility.Log("ConnectCreateFitment : error");
				
				res = true;
				isConnect_ = false;
				// On a positive button the request is sent again; isConnect_ was already cleared
				// above, so the retry is not ignored.
				Singleton<API.Connector>.instance.LaunchError(response, GameObject.Find("UI Root"), (type)=>{
					if (type == Dialog.DialogButtonType.Positive) {
						ConnectCreateFitment();
					}
				}, false);
			}
		}, fitmentData_.id_, createNum_);

		while (!res) {
			yield return 0;
		}
		
		isOverlap_ = false;
	}
	
	public void ClearNecessaryMaterialItems () {
		// Entries already destroyed are skipped; the list is emptied but kept for reuse.
		if (necessaryMaterialItems_ != null) {
			foreach (CmpCheckCreateEquipMaterialItem item in necessaryMaterialItems_) {
				if (item != null) {
					GameObject go = item.gameObject;
					Destroy(go);
				}
			}
			necessaryMaterialItems_.Clear();
		}
	}
	
	public void OpenGoldLackWindow(int _cost) {
		// The prefab arrives through a callback, and the new window is parented under the object
		// named UI Root.
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, delegate(GameObject _prefab) {
			GameObject root = GameObject.Find("UI Root");
			GameObject createObj = NGUITools.AddChild(root, _prefab);
			StartCoroutine(_OpenGoldLackWindow(createObj, _cost));
		} );
	}
	
	/// <summary>
	/// Configures the window one frame after it is created; when it finishes closing, its
	/// GameObject is destroyed.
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
	
	/// <summary>
	/// Completion dialogs use this window as their listener; clicks are accepted with no further
	/// action.
	/// </summary>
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
		
		// An empty close callback replaces any left over from an earlier craft, so closing shows
		// no dialog.
		closeFinishDelegate_ = () => {
		};
		Close();
	}
	public void OnClickCreateButton () {
		if (isOverlap_) { return; }
		isOverlap_ = true;
		
		// Gold is checked against the local balance. The shortage path plays the select sound, and
		// the craft path plays a different effect.
		if (Singleton<UserDataManager>.instance.Gold < costGoldNum_) {
			Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
			
			OpenGoldLackWindow(costGoldNum_);
		} else {
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.LV_UP1), 1f);
			
			ConnectCreateFitment();
		}
		
		// isOverlap_ is cleared right after either path starts; the request itself is guarded by
		// isConnect_.
		isOverlap_ = false;
	}
	public void OnClickCloseButton () {
		if (isOverlap_) { return; }
		isOverlap_ = true;
		
		closeFinishDelegate_ = () => {
		};
		Close();
	}
}
