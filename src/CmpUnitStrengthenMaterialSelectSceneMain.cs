/*
 * Material selection scene: it loads the icon atlas, fetches owned materials, shows one
 * CmpMaterialItem per usable material in the scroll grid and lets the player pick one. _Start
 * requests the atlas and starts the load coroutine only from its callback, so materialAtlas_ is
 * set before any item receives it. SetSelectMaterial stores the picked item, and
 * TapGoUnitStrengthenExe hands its data on through the UnitStrengthen intent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using API;

public class CmpUnitStrengthenMaterialSelectSceneMain : CmpBaseScene {
	public GameObject objScrollView_ = null;
	public GameObject preMaterialItem_ = null;
	public GameObject objNone_ = null;
	private CmpMaterialItem selectMaterial_ = null;
	private UIAtlas materialAtlas_ = null;

	public override void _Awake() {

	}

	public override void _OnDestroy() {
		this.materialAtlas_ = null;
	}

	public override void _Start () {
		CmpTouchManager.SetTouchable(true);
		ShowLoadingDialog();

		MaterialIconManager.instance.GetIconAtlas(delegate(UIAtlas _atlas) {
			this.materialAtlas_ = _atlas;
			StartCoroutine(this._LoadStart());
		});
	}

	public IEnumerator _LoadStart() {
		yield return 0;

		yield return StartCoroutine(_LoadData());
	}

	public IEnumerator _LoadData() {
		bool res = false;
		
		yield return 0;
		
		AllInOneMaterialData[] material = null;
		AllInOneFitmentData[] fitments = null;
		
		bool isError_ = false;
		//在庫素材の取得
		Connector.instance.GetMaterials(delegate(Response _res) {
			res = true;
			if(_res.isSuccess()) {
				AllInOneMaterialData[] allMaterial = AllInOneMaterialData.Parse(_res.ReadMaterials(true));
				ArrayList list = new ArrayList();
				for(int i = 0 ; i < allMaterial.Length ; i++) {
					try {
						// プレイヤー獲得用の素材を除外する
						if(allMaterial[i].master_.type_.forPlayer_ == false && allMaterial[i].volume_ > 0) {
							list.Add(allMaterial[i]);
						}
					}
					catch {
					}
				}

				material = CommonUtility.ListToArray<AllInOneMaterialData>(list);
			} else {
				isError_ = true;
				// On failure this coroutine ends at the isError_ check, and a Positive choice in
				// the error dialog starts a fresh _LoadData.
				Connector.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type) {
					if(_type == Dialog.DialogButtonType.Positive) {
						ShowLoadingDialog();
						StartCoroutine(this._LoadData());
					}
				}, false);
			}
		});
		
		while(res == false) {
			yield return 0;
		}
		
		//何かあったら終わる
		if(isError_) {
			yield break;
		}
		yield return 0;
		res = false;

		// 特殊な素材は所持情報が存在しないの通す
		fitments = new AllInOneFitmentData[0];
		
		// res is set to true right before the wait, so this loop passes at once.
		res = true;
		while(res == false) {
			yield return 0;
		}

		yield return 0;
		//前シーンの情報を取得

		IntentManager manager = IntentManager.instance;
		IntentManager.Intent intent = manager.getIntent("UnitStrengthen");
		// Creates and registers the UnitStrengthen intent when none exists yet.
		if(intent == null) {
			intent = new IntentManager.Intent();
			manager.putIntent("UnitStrengthen",intent);
			intent = manager.getIntent("UnitStrengthen");
		}

		UIGrid grid = objScrollView_.GetComponentInChildren<UIGrid>();
		
		for(int i = 0 ; i < material.Length ; i++) {
			try {
				GameObject item = NGUITools.AddChild(grid.gameObject,preMaterialItem_);
				item.GetComponent<CmpMaterialItem>().SetData(material[i],materialAtlas_);
			} catch {
			}
		}
		
		for(int i = 0 ; i < fitments.Length ; i++) {
			GameObject item = NGUITools.AddChild(grid.gameObject,preMaterialItem_);
			item.GetComponent<CmpMaterialItem>().SetData(fitments[i],materialAtlas_);
		}

		// The counts are taken after filtering. For example, three materials that all have volume_
		// 0 leave material empty, so the none indicator is shown.
		if(material.Length == 0 && fitments.Length == 0) {
			this.objNone_.SetActive(true);
		}
		
		grid.Reposition();
		
		res = true;

		yield return 0;
		DismissLoadingDialgog(null);
	}

	public override void _Update () {
	}

	public void SetSelectMaterial(CmpMaterialItem _item) {
		// Locked items cannot be selected, and the previous selection keeps its frame.
		if(_item.IsLock()) {
			return;
		}
		if(selectMaterial_ != null) {
			// The previous highlight is reset before the new item gets the av_frame_001 sprite, so
			// this method leaves at most one item highlighted.
			selectMaterial_.GetComponent<UISprite>().spriteName = "upb_window_black3";
		}
		selectMaterial_ = _item;
		_item.GetComponent<UISprite>().spriteName = "av_frame_001";
		Singleton<SoundManager>.instance.Play(SoundType.SE,CmpSEButton.GetSeName(ButtonSeType.SELECT),1.0f);
	}

	public void TapGoUnitStrengthenExe() {
		IntentManager manager = IntentManager.instance;
		IntentManager.Intent intent = manager.getIntent("UnitStrengthen");
		if(intent == null) {
			intent = new IntentManager.Intent();
			manager.putIntent("UnitStrengthen",intent);
			intent = manager.getIntent("UnitStrengthen");
		}
		// Without a selection nothing is stored and the scene does not change.
		if(selectMaterial_ != null) {
			intent.putObject("Select_Material",selectMaterial_.materialData);
			intent.putObject("Select_Fitment",selectMaterial_.fitmentData);
			Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenExeMaterialScene");
		}
	}

	public void TapBackButton() {
		Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenScene");
	}
}
