/*
 * Confirmation window for selling some number of one equipment item for gold. OpenWindow stores
 * the item id, count and gold gain, then opens the window; OpenSetup looks the item up in the
 * fitment master data to show its name, icon and count, plus the gain. The sell button sends the
 * request through a coroutine. On success, gold rises (capped at MaxGold), sceneEquipSell_ is told
 * what was sold, and a completion dialog follows the close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUICheckSellEquipNumWindow : CmpUIWindow , Dialog.DialogCallbackListener {
	private bool isOverlap_ = false;
	public static readonly string PrefabPath = "Prefabs/Smithy/CheckSellEquipNumWindow";
	public CmpSmithyScene baseScene_;
	/// <summary>
	/// Notified through OnSuccessSell after a successful sale.
	/// </summary>
	public CmpSmithySceneEquipSell sceneEquipSell_;
	public UILabel labelEquipName_;
	public UISprite spriteEquipIcon_;
	public UILabel labelSellNum_;
	public UILabel labelGetGold_;
	private static readonly Vector3 InvisibleAnchor = new Vector3(0f, 1000f, 0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	
	/// <summary>
	/// Names longer than this many characters get a line break at this position.
	/// </summary>
	private static readonly int EquipNameLineMaxLength = 12;
	
	private bool isConnect_ = false;
	
	private int sellEquipId_ = 0;
	private int sellEquipNum_ = 0;
	private int getGoldNum_ = 0;
	
	protected override void OnDestroy () {
		base.OnDestroy();
		
		baseScene_ = null;
		sceneEquipSell_ = null;
		labelEquipName_ = null;
		spriteEquipIcon_ = null;
		labelSellNum_ = null;
		labelGetGold_ = null;
	}

	protected override void Awake () {
		base.Awake();
	}

	protected override void OpenSetup () {
		base.OpenSetup();
		
		isConnect_ = false;
		isOverlap_ = false;
		spriteEquipIcon_.atlas = baseScene_.materialAtlas_;
		Dictionary<int, MasterFitmentData> dic = MasterFitmentData.Load();
		// An id missing from the master data leaves the name, icon and count labels unchanged,
		// since SetEquipName also writes the count.
		if (dic.ContainsKey(sellEquipId_)) {
			MasterFitmentData data = dic[sellEquipId_];
			SetEquipName(data.name_);
			spriteEquipIcon_.spriteName = data.imgName_;
		}
		labelGetGold_.text = getGoldNum_ + string.Empty;
	}
	
	void Start () {
		transform.localPosition = InvisibleAnchor;
		if (tweenControl_) {
			tweenControl_.Skip(false);
		}
	}
	void Update () {
	}

	public void Load () {

	}
	
	public void SetBaseScene (CmpSmithyScene _baseScene) {
		baseScene_ = _baseScene;
	}
	
	public void OpenWindow(int _sellEquipId, int _sellEquipNum, int _getGoldNum) {
		sellEquipId_ = _sellEquipId;
		sellEquipNum_ = _sellEquipNum;
		getGoldNum_ = _getGoldNum;
		
		transform.localPosition = VisibleAnchor;
		
		Open();
	}
	
	public void SetHide () {
		transform.localPosition = InvisibleAnchor;
	}
	
	public void ConnectSellEquip() {
		if (isConnect_){ return; }
		StartCoroutine(_ConnectSellEquip());
	}
	
	private IEnumerator _ConnectSellEquip () {
		TraceLogUtility.Log("ConnectSellEquip : start");
		
		if (baseScene_) {
			baseScene_.ShowLoadingDialog();
		}
		bool res = false;
		// Blocks further ConnectSellEquip calls until the response callback clears it.
		isConnect_ = true;
		
		Singleton<API.Connector>.instance.SellFitment((response)=>{
			if (baseScene_) {
				baseScene_.DismissLoadingDialgog(null);
			}
			if( response.isSuccess() ){
				TraceLogUtility.Log("ConnectSellEquip : success");
				
				res = true;
				isConnect_ = false;
				
				// Example: gold 950, gain 100, MaxGold 1000 leaves gold at 1000.
				Singleton<UserDataManager>.instance.Gold = Singleton<UserDataManager>.instance.Gold + getGoldNum_;
				if (Singleton<UserDataManager>.instance.Gold > Singleton<UserDataManager>.instance.MaxGold) {
					Singleton<UserDataManager>.instance.Gold = Singleton<UserDataManager>.instance.MaxGold;
				}
				
				if (sceneEquipSell_ != null) {
					sceneEquipSell_.OnSuccessSell(sellEquipId_, sellEquipNum_);
				}
				
				// The completion dialog is shown once the close finishes, with the gold gain
				// formatted into the shared text.
				closeFinishDelegate_ = () => {
					Dialog.DialogItem dItem = Dialog.DialogManager.CreateDialog("売却完了", string.Empty, string.Format(SmithyData.Statics.GET_GOLD_SELL_EQUIP_BASE_TEXT, getGoldNum_), null, "OK", true, this, false, GameObject.Find("UI Root").transform);
					dItem.Show();
				};
				Close();
			}
			else{
				TraceLogUtility.Log("ConnectSellEquip : error");
				
				res = true;
				isConnect_ = false;
				// A positive answer resends the sale; isConnect_ is already cleared, so the retry
				// is not ignored.
				Singleton<API.Connector>.instance.LaunchError(response, GameObject.Find("UI Root"), (type)=>{
					if (type == Dialog.DialogButtonType.Positive) {
						ConnectSellEquip();
					}
				}, false);
			}
		}, sellEquipId_, sellEquipNum_);

		while (!res) {
			yield return 0;
		}
		
		isOverlap_ = false;
	}
	
	/// <summary>
	/// Inserts a single line break before character 12, only when the name is longer than 12.
	/// Example: a 15-character name becomes 12 characters, a break, then 3; names of 25 or more
	/// characters still get only one break.
	/// </summary>
	private void SetEquipName (string _name) {
		bool needLineFeed = EquipNameLineMaxLength < _name.Length;
		
		string name = _name;
		if (needLineFeed) {
			name = string.Empty;
			for(int i=0; i<_name.Length; ++i) {
				if (i == EquipNameLineMaxLength) {
					name += "\n";
				}
				name += _name[i];
			}
		}
		labelEquipName_.text = name;
		
		// The count label is set here, so it is refreshed only when a name is shown.
		labelSellNum_.text = sellEquipNum_ + SmithyData.Statics.COLOR_TEXT + "個[-]";
	}
	
	public bool OnClickDialog (int _id, Dialog.DialogButtonType _type) {
		return true;
	}

	public void OnDismissDialog (int _id) {
	}
	
	public void OnClickStopButton () {
		if (isOverlap_) { return; }
		isOverlap_ = true;
		
		closeFinishDelegate_ = () => {
		};
		Close();
	}
	public void OnClickSellButton () {
		if (isOverlap_) { return; }
		isOverlap_ = true;
		
		// Sends directly with no gold check; isConnect_ guards against a second request.
		ConnectSellEquip();
		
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
