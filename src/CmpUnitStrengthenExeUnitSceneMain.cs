/*
 * Drives the execution step of unit strengthening: it reads the tutorial flag from the
 * "UnitStrengthen" intent, loads the base unit and the chosen materials through the sibling
 * CmpUnitStrengthenExeSceneMain, loads their sprites, and shows a preview of the result. The
 * preview covers the level, the colour bonus and the possible attribute appearances. The load runs
 * as a chain of coroutines, each polling a local flag that a callback sets. The load then wires
 * the confirmation window so that tapping strengthen runs _ExeStrengthen, shows the result window
 * and reloads the strengthen scene. The tutorial stage is held in tutorialScene_ and advanced by
 * callbacks in a fixed order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CmpUnitStrengthenExeUnitSceneMain : CmpBaseScene {
	public CmpFooterMenu cmpFooter_ = null;
	/// <summary>
	/// Sibling component on the same GameObject, set in _Awake; it holds the base unit, the sprite
	/// cache and the windows this class drives.
	/// </summary>
	private CmpUnitStrengthenExeSceneMain cmpBase_ = null;
	public CmpUnitStrengthenExeAllMaterial cmpAllMaterial_ = null;
	/// <summary>
	/// Shows the colour bonus, which is 5 for each same-image material that CheckPossibleColor
	/// accepts.
	/// </summary>
	public UILabel label_color_ = null;
	public GameObject objWarColor_ = null;
	/// <summary>
	/// Candidate attribute appearances as int arrays, built by AllUnitColorCheck;
	/// unitAttributeNumber_ is the index ChangeDrawAttribute cycles through.
	/// </summary>
	private int[][] unitAttribute_ = null;
	private int unitAttributeNumber_ = 0;
	public BoxCollider backButton_ = null;
	// チュートリアルシナリオ
	private readonly string TUTORIAL_STORY_ID = "9037";
	// チュートリアルオブジェクト
	public GameObject objTutorial_ = null;
	// チュートリアルフラグ
	private bool tutorialFlag_ = false;
	/// <summary>
	/// Stages advance with ++: the strengthen tap moves Enter to Result, the end of the result
	/// effect moves Result to Scenario, and the end of the adventure moves Scenario to End, so the
	/// enum order must stay as declared.
	/// </summary>
	private TutorialScene tutorialScene_ = TutorialScene.Enter;
	/// <summary>
	/// Base colour before and colour after strengthening, compared by the result window's
	/// end-of-effect callback.
	/// </summary>
	private UnitParam.ATTRIBUTE[] beforeAttribute_ = null;
	private UnitParam.ATTRIBUTE[] afterAttribute_ = null;

	public override void _Awake() {
		this.cmpBase_ = base.GetComponent<CmpUnitStrengthenExeSceneMain>();
	}

	public override void _OnDestroy() {

	}

	public override void _Start() {
		IntentManager manager = IntentManager.instance;
		// Get-or-create: a missing intent is stored first and then fetched again, so later reads
		// and writes use the stored instance.
		IntentManager.Intent intent = manager.getIntent("UnitStrengthen");
		if(intent == null) {
			intent = new IntentManager.Intent();
			manager.putIntent("UnitStrengthen",intent);
			intent = manager.getIntent("UnitStrengthen");
		}

		// チュートリアルか取得
		this.tutorialFlag_ = intent.getBool("TutorialFlag", false);

		// チュートリアルの場合シナリオ開始
		if(this.tutorialFlag_) {
			// Runs before loading starts, so the tutorial overlay is up and the back button is
			// disabled while data loads.
			this.StartTutorial();
		}

		StartCoroutine(_FirstLoad());
	}

	/// <summary>
	/// Shows the loading dialog, waits for _BaseLoad to hand back the materials, then waits for
	/// _LoadUnit to cache their sprites before filling the preview. Only then does it set the
	/// confirm delegate and dismiss the dialog.
	/// </summary>
	private IEnumerator _FirstLoad() {
		ShowLoadingDialog();

		yield return 0;
		bool res = false;

		AllInOneUnitData[] materialUnits = null;

		StartCoroutine(this._BaseLoad((_units) => {
			materialUnits = _units;
			this.unitAttributeNumber_ = 0;
			res = true;
		}));

		yield return 0;
		while(res == false) {
			yield return 0;
		}
		// The same flag is reused to wait for the second callback, so it must be reset here.
		res = false;

		LoadUnit(delegate() {
			this.cmpAllMaterial_.SetMaterialUnitImage(materialUnits,true, this.cmpBase_.baseUnit,this.cmpBase_.unitAssetList,this.cmpBase_.unitOptionAsset, this.tutorialFlag_);
			if(this.cmpBase_.baseUnit != null && materialUnits != null) {
				float exp = 0.0f;

				int matNum = 0;
				int plusColor = 0;
				// Experience is summed over every material, but only materials with the base
				// unit's image count toward matNum. Example: three materials, two sharing the base
				// image, gives matNum 2.
				for(int i = 0 ; i < materialUnits.Length ; i++) {
					exp += CmpUnitStrengthenExeSceneMain.GetUnitExp(materialUnits[i]);
					if(materialUnits[i].master_.imgName_ == this.cmpBase_.baseUnit.master_.imgName_) {
						bool plus = CheckPossibleColor(this.cmpBase_.baseUnit,materialUnits[i]);
						if(plus) {
							plusColor = plusColor + 5;
						}
						matNum++;
					}
				}
				this.label_color_.text = plusColor + string.Empty;
				
				// The total experience from all materials is passed together with the same-image
				// count.
				this.cmpBase_.SetAfterLevel(matNum,exp);

				// A false result means no attribute change is possible, so the base unit's
				// attribute is greyed.
				if(!AllUnitColorCheck(materialUnits)) {
					this.cmpBase_.cmpBaseUnit_.SetUnitAttributeColor(Color.gray);
				}

			}

			// With no materials, strengthening is disabled and the preview shows zero gain.
			if(materialUnits == null) {
				this.cmpBase_.ChangeColliderStrengthenButton(false);
				if(this.cmpBase_.baseUnit != null) {
					this.cmpBase_.SetAfterLevel(0,0.0f);
				}
				this.cmpBase_.cmpBaseUnit_.SetUnitAttributeColor(Color.gray);
				
			}

			res = true;
		},materialUnits);

		while(res == false) {
			yield return 0;
		}

		yield return 0;

		// ButtonがタップされてからResultWindow出現デリゲートを作成
		this.cmpBase_.confirmationWindow_.delegate_goResultWindow_ = delegate() {
			// 載せられた素材データで合成を行う
			StartCoroutine(this._ExeStrengthen(materialUnits));
		};

		// By this point the materials captured above are bound into the confirm delegate, which
		// runs _ExeStrengthen with them.
		DismissLoadingDialgog(null);
	}

	private delegate void LoadedData(AllInOneUnitData[] _units);

	/// <summary>
	/// Makes the sibling load its base unit. In that callback it reads the materials from the
	/// intent's "MaterialsUnitData" object and prepares the strengthen delegate, then hands the
	/// materials to _loaded once the callback has run.
	/// </summary>
	private IEnumerator _BaseLoad( LoadedData _loaded ) {
		bool res = false;

		AllInOneUnitData[] materialUnit = null;
		this.cmpBase_.SetBaseScene(this);
		this.cmpBase_.SetBaseUnit(delegate() {
			materialUnit = (AllInOneUnitData[])this.cmpBase_.intent.getObject("MaterialsUnitData");
			this.unitAttributeNumber_ = 0;
			
			// 選択された素材からDelegate作成
			SetGoStrengthen(materialUnit);

			res = true;
		}, true);
		
		yield return 0;
		while(res == false) {
			yield return 0;
		}

		yield return 0;

		_loaded(materialUnit);
	}

	public override void _Update() {

	}

	private void LoadUnit(CmpUnitStrengthenExeSceneMain.UnitLoadedDelegate _loded,AllInOneUnitData[] _units) {
		StartCoroutine(_LoadUnit(_loded,_units));
	}

	/// <summary>
	/// Loads the sprite bundles one unit at a time, waiting for each, then calls _loded once all
	/// are cached.
	/// </summary>
	private IEnumerator _LoadUnit(CmpUnitStrengthenExeSceneMain.UnitLoadedDelegate _loded,AllInOneUnitData[] _units) {
		yield return 0;

		if(_units != null) {
			for(int i = 0 ; i < _units.Length ; i++) {
				bool ret = false;
				string imgName = _units[i].master_.imgName_;
				// The cache is checked before each load. Because each load is added before the
				// next check, a repeated image name is skipped rather than added twice.
				if(this.cmpBase_.unitAssetList.ContainsKey(imgName)) {
					continue;
				}
				UnitAsset.Load(imgName,delegate(UnitAsset _data) {
					if(_data.isSuccess()) {
						_data.ReadFrontSprite();
						_data.ReadLeftSprite();
						_data.CloseBundle();
					}
					ret = true;
					// The asset is cached even when loading failed; its sprites are read only on
					// success.
					this.cmpBase_.unitAssetList.Add(imgName,_data);
				});
				while(ret == false) {
					yield return 0;
				}
			}
		}

		_loded();
	}

	/// <summary>
	/// 要素合成画面へと移行するためのデリゲートを設定する
	/// </summary>
	/// <param name="_units"> _units </param>
	public void SetGoStrengthen(AllInOneUnitData[] _units) {
		// The delegate runs on the strengthen tap. Materials with rarity 2 or above are listed in
		// the confirmation window; if there are none, the window's YesResult runs directly.
		cmpBase_.delegate_goStrengthen_ = delegate() {
			// チュートリアル終了後シーン移動
			if(this.tutorialFlag_) {
				// Enter becomes Result, which hides the tutorial overlay.
				++this.tutorialScene_;

				this.SetTutorialScene();
			}

			System.Collections.ArrayList list = new System.Collections.ArrayList();

			for(int i = 0 ; i < _units.Length ; i++) {
				if((int)_units[i].master_.rarity_ >= 2) {
					list.Add(_units[i]);
				}
			}

			AllInOneUnitData[] units = CommonUtility.ListToArray<AllInOneUnitData>(list);
			
			if(units.Length >= 1) {
				this.cmpBase_.confirmationWindow_.SetWindow(units,this.cmpBase_.unitAssetList,this.cmpBase_.unitOptionAsset);
			} else {
				this.cmpBase_.confirmationWindow_.YesResult();
			}
		};
	}

	/// <summary>
	/// 合成を実行する
	/// </summary>
	/// <param name="_units"> _units </param>
	private IEnumerator _ExeStrengthen(AllInOneUnitData[] _units) {
		// Calls the sibling's strengthen coroutine and builds the result window in its callback. A
		// null material array skips the call and just dismisses the dialog.
		ShowLoadingDialog();
		
		yield return 0;
		bool res = false;

		if(_units != null) {
			StartCoroutine(cmpBase_._UnitStrengthen(delegate(API.UnitData _afterUnit, SpriteAsset _asset, int _success) {
				// 属性取得(合成前後比較用)
				beforeAttribute_ = this.cmpBase_.baseUnit.color_;
				afterAttribute_ = _afterUnit.color_;

				// ResultWindow表示
				GameObject window = NGUITools.AddChild(GameObject.Find("UI Root").gameObject,this.cmpBase_.preResultWindow_);
				CmpUnitStrengthenResultWindow cmpWindow = window.GetComponent<CmpUnitStrengthenResultWindow>();
				cmpWindow.SetData(this.cmpBase_.baseUnit,AllInOneUnitData.Parse(_afterUnit),this.cmpBase_.cmpBaseUnit_,_asset,_success);

				// チュートリアルの場合
				if(this.tutorialFlag_) {
					TutorialStatusNoApiUpdate();

					// チュートリアル用への演出終了通知設定
					cmpWindow.endProDelegate_ = delegate() {
						// In the tutorial, the end of the effect moves Result to Scenario, which
						// starts the adventure story.
						cmpWindow.SetActiveEffect(false);

						// チュートリアル終了
						++tutorialScene_;

						this.SetTutorialScene();
					};
				}
				else {
					cmpWindow.endProDelegate_ = delegate() {
						if(beforeAttribute_ != null && afterAttribute_ != null) {
							string old = GetAttributeSpriteName(beforeAttribute_);
							string now = GetAttributeSpriteName(afterAttribute_);
							
							// Names are compared rather than arrays. Because two-colour arrays are
							// ordered ascending when built by MixAttributeColor, an equal pair
							// gives an equal name.
							if(! old.Equals(now)) {
								cmpWindow.SetActiveEffect(false);
								this.cmpBase_.changeColorWindow_.closeFinishDelegate_ = delegate() {
									cmpWindow.SetActiveEffect(true);
								};
								this.cmpBase_.changeColorWindow_.OpenWindow(old,now);
							}
						}
					};
				}
				// Closing clears the materials, the base unit and the cost, then reloads the
				// strengthen scene, so no state from this run survives.
				cmpWindow.closeFinishDelegate_ = delegate() {

					this.cmpAllMaterial_.SetMaterialUnitImage(null,true,null,null,null, false);
		
					this.cmpBase_.ResetBaseUnit();
					this.cmpBase_.SetCost(0);
					Destroy(window);
					Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenScene");
				};

				res = true;
			},_units, null, null, 0));
		} else {
			// Nothing to strengthen, so the wait below ends at once.
			res = true;
		}

		while(res == false) {
			yield return 0;
		}

		DismissLoadingDialgog(null);
	}

	/// <summary>
	/// チュートリアル開始
	/// </summary>
	public void StartTutorial() {
		// チュートリアルをONに設定
		this.tutorialFlag_ = true;
		// 画面遷移
		this.tutorialScene_ = TutorialScene.Enter;
		// 画面変更
		this.SetTutorialScene();
	}

	/// <summary>
	/// チュートリアルアドベンチャー表示
	/// </summary>
	private void CreateTutorialAdv() {
		string strStoryId = TUTORIAL_STORY_ID;
		
		CmpAdventureMain compAdventure = AdventureCall.CallAdventure(GameObject.Find("UI Root"), strStoryId, this);
		// When the story ends, Scenario moves to End, which clears the flag and leaves the scene.
		compAdventure.endDelegate_ = delegate() {
			// シナリオ終了次へ
			this.tutorialScene_ = (this.tutorialScene_ + 1);
			this.SetTutorialScene();
		};
	}

	/// <summary>
	/// チュートリアルの画面更新
	/// </summary>
	private void SetTutorialScene() {
		// Enter and Result only toggle UI. End re-enables back, clears TutorialFlag in the intent
		// so the next visit is normal, and then moves on.
		switch(this.tutorialScene_) {
			// 導入 の場合
			case TutorialScene.Enter: 
				this.backButton_.enabled = false;
				this.objTutorial_.SetActive(true);
				break;
			// 合成結果 の場合
			case TutorialScene.Result:
				this.objTutorial_.SetActive(false);
				break;
			// チュートリアル終了後の初回シナリオ
			case TutorialScene.Scenario:
				this.CreateTutorialAdv();
				break;
			// 終了の場合
			case TutorialScene.End:
				this.backButton_.enabled = true;
				// チュートリアルフラグオフ
				IntentManager manager = IntentManager.instance;
				IntentManager.Intent intent = manager.getIntent("UnitStrengthen");
				if(intent == null) {
					intent = new IntentManager.Intent();
					manager.putIntent("UnitStrengthen",intent);
					intent = manager.getIntent("UnitStrengthen");
				}

				// チュートリアルフラグ解除
				intent.putBool("TutorialFlag", false);
		
				// シーン遷移
				TutorialNextScene();
				break;
		}
	}

	/// <summary>
	/// Advances the index with wraparound, then logs the sprite name. Example: with 3 entries and
	/// index 2, the index becomes 3, which wraps to 0.
	/// </summary>
	public void ChangeDrawAttribute() {
		unitAttributeNumber_++;
		if(unitAttribute_.Length == unitAttributeNumber_) {
			unitAttributeNumber_ = 0;
		}
		string spriteName = GetAttributeSpriteName(unitAttribute_[unitAttributeNumber_]);
		TraceLogUtility.Log(spriteName);
	}


	/// <summary>
	/// Orders the two values ascending, so (3,1) and (1,3) both give [1,3].
	/// </summary>
	public static UnitParam.ATTRIBUTE[] MixAttributeColor(int _aColor,int _bColor) {
		if(_aColor > _bColor) {
			int i = _bColor;
			_bColor = _aColor;
			_aColor = i;
		}

		UnitParam.ATTRIBUTE[] att = new UnitParam.ATTRIBUTE[2]{(UnitParam.ATTRIBUTE)_aColor,(UnitParam.ATTRIBUTE)_bColor};

		return att;
	}

	public static string GetAttributeSpriteName(UnitParam.ATTRIBUTE[] _attribute) {
		int[] atts = new int[_attribute.Length];
		for(int i = 0 ; i < _attribute.Length ; i++) {
			atts[i] = (int)_attribute[i];
		}
		return GetAttributeSpriteName(atts);
	}

	/// <summary>
	/// One value is appended as is; two values are appended as first*10+second, so [1,3] gives
	/// "attribute13". Any other length gives plain "attribute".
	/// </summary>
	public static string GetAttributeSpriteName(int[] _attribute) {
		string spriteName = "attribute";
		if(_attribute.Length == 1) {
			spriteName = spriteName + _attribute[0].ToString();
		}
		if(_attribute.Length == 2) {
			spriteName = spriteName + (_attribute[0] * 10+_attribute[1]).ToString();
		}
		return spriteName;
	}

	/// <summary>
	/// Tests whether the list already holds an equal array. It compares lengths, then the first
	/// element, or the first two elements when the length is not 1.
	/// </summary>
	private bool CheckAttribute(List<UnitParam.ATTRIBUTE[]> _checkList,UnitParam.ATTRIBUTE[] _checkValue) {
		for(int i = 0 ; i < _checkList.Count ; i++) {
			if(_checkList[i].Length == _checkValue.Length) {
				if(_checkList[i].Length == 1) {
					if(_checkList[i][0] == _checkValue[0]) {
						return true;
					}
				} else {
					if(_checkList[i][0] == _checkValue[0]
					   && _checkList[i][1] == _checkValue[1]) {
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns true only when both units share an image, both colours are set, the material's first
	/// colour is not NONE, and the base has at most one colour. Two single colours must also
	/// differ. A base with no colours accepts any coloured material.
	/// </summary>
	public static bool CheckPossibleColor(AllInOneUnitData _base , AllInOneUnitData _material) {
		if(_base == null || _material == null) {
			return false;
		}

		if(_base.master_.imgName_ != _material.master_.imgName_) {
			return false;
		}

		if(_base.color_ == null || _material.color_ == null) {
			return false;
		}

		if(_material.color_.Length <= 0) {
			return false;
		}

		if(_material.color_[0] == UnitParam.ATTRIBUTE.NONE ) {
			return false;
		}

		if(_base.color_.Length >= 2) {
			return false;
		}

		if(_base.color_.Length == 1 && _material.color_.Length == 1) {
			if(_base.color_[0] == _material.color_[0]) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Collects the distinct colours of same-image coloured materials, derives the appearances the
	/// base could take, and stores them in unitAttribute_. Returns false when there is nothing to
	/// change to or the base already has two colours.
	/// </summary>
	private bool AllUnitColorCheck(AllInOneUnitData[] _materialUnit) {
		List<UnitParam.ATTRIBUTE[]> attributeList = new List<UnitParam.ATTRIBUTE[]>();
		for(int i = 0 ; i < _materialUnit.Length ; i++) {
			if(_materialUnit[i].color_ == null || _materialUnit[i].color_.Length == 0 || _materialUnit[i].color_[0] == UnitParam.ATTRIBUTE.NONE) {

			} else {
				// A two-colour material adds its pair plus each single colour, three candidates in
				// all; a single-colour material adds one.
				int calc = _materialUnit[i].color_.Length == 1 ? 1 : 3;
				if(this.cmpBase_.baseUnit.master_.imgName_ == _materialUnit[i].master_.imgName_) {
					for(int j = 0 ; j < calc ;j++) {
						UnitParam.ATTRIBUTE[] att = null;
						if(j == 0) {
							att = _materialUnit[i].color_;
						}
						if(j == 1) {
							att = new UnitParam.ATTRIBUTE[1] {_materialUnit[i].color_[0]};
						}
						if(j == 2) {
							att = new UnitParam.ATTRIBUTE[1] {_materialUnit[i].color_[1]};
						}
						if(att != null && !CheckAttribute(attributeList,att)) {
							attributeList.Add(att);
						}
					}
				}
			}
		}
		if(attributeList.Count > 0 && this.cmpBase_.baseUnit.color_.Length <= 1) {
			if(this.cmpBase_.baseUnit.color_.Length > 0 && this.cmpBase_.baseUnit.color_[0] != UnitParam.ATTRIBUTE.NONE) {
				// Counts distinct candidates including the base colour. A count of 1 means every
				// material matches the base, so nothing changes.
				int attCount = attributeList.Count + (CheckAttribute(attributeList,this.cmpBase_.baseUnit.color_) ? 0 : 1);
				if(attCount == 1) {
					attributeList.Clear();
					attributeList = null;
					return false;
				} else if(attCount >= 2) {
                    // The list is then rebuilt as the base colour mixed with each differing
                    // single. Example: base [1] with material [2] gives [[1,2]].
                    if(! CheckAttribute(attributeList,this.cmpBase_.baseUnit.color_)) { 
						attributeList.Add(this.cmpBase_.baseUnit.color_);
					}
					UnitParam.ATTRIBUTE[][] att = new UnitParam.ATTRIBUTE[attributeList.Count][];
					attributeList.CopyTo(att);
					attributeList.Clear();
					for(int i = 0 ; i < att.Length ; i++) {
						if(att[i].Length == 1 && this.cmpBase_.baseUnit.color_[0] != att[i][0]) {
							attributeList.Add(MixAttributeColor((int)this.cmpBase_.baseUnit.color_[0],(int)att[i][0]));
						}
					}
				}
			} else {
				// An uncoloured base starts from the singles. Example: materials [1] and [2] give
				// [1],[2], then the mix [1,2] is added.
				if(attributeList.Count == 2) {
					attributeList.Add(MixAttributeColor((int)attributeList[0][0],(int)attributeList[1][0]));
				}
				// Adds every missing pairwise mix of distinct singles. Both orders give the same
				// sorted pair, so CheckAttribute keeps one copy.
				if(attributeList.Count >= 3) {
					UnitParam.ATTRIBUTE[][] att = new UnitParam.ATTRIBUTE[attributeList.Count][];
					attributeList.CopyTo(att);
					for(int i = 0 ; i < att.Length ; i++) {
						for(int j = 0 ; j < att.Length ; j++) {
							if(att[i].Length == 1 && att[j].Length == 1 && att[i][0] != att[j][0]) {
								UnitParam.ATTRIBUTE[] attMix = MixAttributeColor((int)att[i][0],(int)att[j][0]);
								if(!CheckAttribute(attributeList,attMix)) {
									attributeList.Add(attMix);
								}
							}
						}
					}
				}
			}
			// 見た目変化配列作成
			unitAttribute_ = new int[attributeList.Count][];
			for(int i = 0; i < unitAttribute_.Length ; i++) {
				unitAttribute_[i] = new int[attributeList[i].Length];
				for(int j = 0; j < unitAttribute_[i].Length ; j++) {
					unitAttribute_[i][j] = (int)attributeList[i][j];
				}
			}
			TraceLogUtility.Log(unitAttribute_.Length.ToString());
			// Set to the last index so the call below wraps it to 0 and shows the first candidate.
			unitAttributeNumber_ = unitAttribute_.Length -1;
			ChangeDrawAttribute();
			attributeList.Clear();
			attributeList = null;
			return true;
		} else {
			attributeList.Clear();
			attributeList = null;
			// Reached when there are no coloured same-image materials or the base has two colours.
			return false;
		}
	}

	/// <summary>
	/// チュートリアルの進行段階
	/// </summary>
	private enum TutorialScene {
		// 導入
		Enter,
		// 結果
		Result,
		// シナリオ
		Scenario,
		// 終了
		End
	}

}
