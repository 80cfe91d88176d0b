/*
 * Shows a confirmation window for equipping a fitment on a unit, then sends the equip request.
 * SetData picks one of two layouts: a single 700-wide panel previewing the new fitment when no
 * previous one is given (always the case for the player), or a 1260-wide pair of panels comparing
 * current and selected gear. SetStatus fills each panel by gathering its labels and sprites and
 * handing them to the static SetEquippedUnitStatus and SetEquippedUnitColor. The tap handlers
 * start _EquippingFitment, which reads the unit and fitment stored by SetData, waits for the
 * server, deducts spirit stones when used and reports through equipped_delegate_, while a stone
 * shortage opens the shop instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユニット装備ウィンドウ
/// </summary>
public class CmpEquippedWindow : CmpUIWindow {

	/// <summary>
	/// 装備装飾終了時
	/// </summary>
	public delegate void EquippedResult(bool _useStone);

	/// <summary>
	/// 装備装飾終了時
	/// </summary>
	public EquippedResult equipped_delegate_ = null;

	//プレハブのパス
	public static readonly string prefabPath = "Prefabs/UnitCustom/EquippedWindow";

	/// <summary>
	/// Stored by SetData; _EquippingFitment reads its partyId_ for the request and IsPlayer() to
	/// decide stone use, so SetData must run before any tap handler.
	/// </summary>
	AllInOneUnitData unitData_ = null;		//ユニットデータ

	/// <summary>
	/// The fitment to equip (the _after argument of SetData); _EquippingFitment sends its id_.
	/// </summary>
	MasterFitmentData nowEquippedFitment_ = null;	//今の装備内容

    void Start () {
	}

	void Update () {
	}

	void OnDestroy () {
		// Detaches the atlas that SetStatus assigned to the single-panel icon; only the "one"
		// layout sets an atlas, because SetData passes true for the icon flag only there.
		UISprite _icon = windowUISprite_.transform.FindChild("one/icon").GetComponent<UISprite>();
		_icon.atlas = null;
    }

	/// <summary>
	/// データセット
	/// </summary>
	public void SetData(AllInOneUnitData _unit, MasterFitmentData _fitment, UIAtlas _atlas) {
		// With no previous fitment, SetData always takes the single-panel layout.
		SetData(_unit, null, _fitment, _atlas);
	}

	/// <summary>
	/// データセット
	/// </summary>
	public void SetData(AllInOneUnitData _unit, MasterFitmentData _befor, MasterFitmentData _after, UIAtlas _atlas) {

		// The comparison is dropped for the player, so a player always gets the single-panel
		// preview.
		if (_unit.IsPlayer()) {	//プレイヤーの場合変動なし
			_befor = null;
		}

		if (_befor == null) {
			//ステータス変動なし
			GameObject objOne = windowUISprite_.transform.FindChild("one").gameObject;
			objOne.SetActive(true);
			windowUISprite_.SetDimensions(700, windowUISprite_.height);

			objOne.transform.FindChild("HeaderBg/HeaderTitle").GetComponent<UILabel>().text = _after.name_ + "を装備しますか？";
			// _befor is null here, so the arrows and attribute colours compare the new fitment
			// against an empty slot.
			SetStatus(objOne, _unit, _befor, _after, true, _atlas);

		} else {
			//ステータス変動あり
			GameObject objTwo = windowUISprite_.transform.FindChild("two").gameObject;
			objTwo.SetActive(true);
			windowUISprite_.SetDimensions(1260, windowUISprite_.height);

			// The left panel compares the current fitment against nothing, and the right panel
			// compares current against the selection; neither sets an icon.
			SetStatus(objTwo.transform.FindChild("now").gameObject, _unit, null, _befor, false);
			SetStatus(objTwo.transform.FindChild("select").gameObject, _unit, _befor, _after, false);

		}

		unitData_ = _unit;
		nowEquippedFitment_ = _after;

		Open();
	}

	/// <summary>
	/// ユニットのステータスセット
	/// </summary>
	void SetStatus(GameObject _objParent, AllInOneUnitData _unit, MasterFitmentData _befor, MasterFitmentData _after, bool _icon, UIAtlas _atlas = null) {

		//ステータスパネル
		Transform objTmp = _objParent.transform.FindChild("status");

		// The six slots follow a fixed HP, ATK, DEF, INT, EVA, HIT order that
		// SetEquippedUnitStatus relies on, and the arrow sprites below use the same order.
		UILabel[] labelParam = new UILabel[6];
		UILabel labelFitment = null;
		labelFitment = objTmp.FindChild("equip/value").GetComponent<UILabel>();
		labelParam[0] = objTmp.FindChild("param_hp/value").GetComponent<UILabel>();
		labelParam[1] = objTmp.FindChild("param_atk/value").GetComponent<UILabel>();
		labelParam[2] = objTmp.FindChild("param_def/value").GetComponent<UILabel>();
		labelParam[3] = objTmp.FindChild("param_int/value").GetComponent<UILabel>();
		labelParam[4] = objTmp.FindChild("param_eva/value").GetComponent<UILabel>();
		labelParam[5] = objTmp.FindChild("param_hit/value").GetComponent<UILabel>();

		Transform objTmpArrow = _objParent.transform.Find("status_arrow");
		UISprite[] arrowSprites = new UISprite[6];
		arrowSprites[0] = objTmpArrow.FindChild("arrow_hp").GetComponent<UISprite>();
		arrowSprites[1] = objTmpArrow.FindChild("arrow_atk").GetComponent<UISprite>();
		arrowSprites[2] = objTmpArrow.FindChild("arrow_def").GetComponent<UISprite>();
		arrowSprites[3] = objTmpArrow.FindChild("arrow_int").GetComponent<UISprite>();
		arrowSprites[4] = objTmpArrow.FindChild("arrow_eva").GetComponent<UISprite>();
		arrowSprites[5] = objTmpArrow.FindChild("arrow_hit").GetComponent<UISprite>();

		SetEquippedUnitStatus(_unit, _befor, _after, labelParam, labelFitment, arrowSprites);


		//属性パネル
		Transform objTmpAttribute = _objParent.transform.FindChild("attribute");
		// Seven attribute slots, att1 to att7 in the prefab, map by index i+1 to
		// UnitParam.ATTRIBUTE values 1 to 7.
		UISprite[] attributeSprite = new UISprite[7];
		UILabel[] attributeLabel = new UILabel[7];

		for (int i = 0; i < attributeSprite.Length; ++i) {
			Transform objTmp2 = objTmpAttribute.Find("att"+(i+1));
			attributeSprite[i] = objTmp2.FindChild("Sprite").GetComponent<UISprite>();
			attributeLabel[i] = objTmp2.FindChild("Label").GetComponent<UILabel>();
		}

		SetEquippedUnitColor(_unit, _befor, _after, attributeLabel, attributeSprite);


		if (_icon) {
			//アイコン
			Transform objIcon = _objParent.transform.FindChild("icon");
			// The icon is set only when the panel has an icon child and there is a fitment to
			// show.
			if (objIcon != null && _after != null) {
				string name = MasterFitmentData.GetFitmentIconParts(_after);
				UISprite icon = objIcon.GetComponent<UISprite>();
				icon.atlas = _atlas;
				icon.spriteName = name;
			}
		}

	}


	//実際に装備する処理
	public IEnumerator _EquippingFitment(bool _useStone) {

		// The loading dialog is optional: if the scene script is not found, the request runs
		// without it.
		GameObject objBase = GameObject.Find("RootObject/Script");
		CmpBaseScene cmpBaseScene = null;
		if (objBase != null) {
			cmpBaseScene = objBase.GetComponent<CmpBaseScene>();
		}

		if (cmpBaseScene != null) {
			cmpBaseScene.ShowLoadingDialog();	//ローディング表示
		}

		yield return 0;


		bool res = false;
		bool error = false;
		// A player never spends stones, so the flag is forced off before it is sent and before it
		// reaches equipped_delegate_.
		if (unitData_.IsPlayer()) {	//プレイヤーは石を使用しない
			_useStone = false;
		}

		// Both branches of the callback set res, which releases the wait loop below; error marks
		// that this run must stop there.
		Singleton<API.Connector>.instance.EquippingFitment(delegate(API.Response _res) {
			
			if (_res.isSuccess()) {
				
				if (_useStone) {				//霊石を使用した
					// Only after the server confirms success does this deduct locally the same 5
					// stones that TapChangeFitment requires.
					Singleton<UserDataManager>.instance.SpiritStone -= 5;
				}

				res = true;

			} else {
				res = true;
				error = true;

				int err = 0;
				if (_res.resultInfo_ != null) {
					err = _res.resultInfo_.err_code_;
				}

				// A stone shortage opens the shop; any other error shows the error dialog, whose
				// positive button starts a fresh run of this coroutine with the same stone flag.
				if (err == (int)API.ErrorCode.ERR_USER_NOT_ENOUGH_SSTONE) {
					OpenShopWinodw();
				} else {

					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type) {

						if (_type == Dialog.DialogButtonType.Positive) {
							StartCoroutine(_EquippingFitment(_useStone));
						}

					}, false);
				}
			}


		}, unitData_.partyId_, nowEquippedFitment_.id_, _useStone);

		// Polls once per frame until the callback has run.
		while (!res) {
			yield return 0;
		}

		if (error) {
			// A failed run ends here without calling equipped_delegate_; any retry is a separate
			// coroutine.
			yield break;
		}

		yield return 0;
		
		if (cmpBaseScene != null) {
			cmpBaseScene.DismissLoadingDialgog(null);	//ローディングを終了
		}

		// Reports completion with the final stone flag, which is false for a player even if
		// TapChangeFitment started the run.
		if (equipped_delegate_ != null) {
			equipped_delegate_(_useStone);
		}
	}

	/// <summary>
	/// 装飾交換ボタン
	/// </summary>
	public void TapChangeFitment() {


		int now = Singleton<UserDataManager>.instance.SpiritStone;
		// Changing with stones needs at least 5, the amount deducted on success; with fewer, the
		// tap does nothing.
		if (now < 5) {
			return;
		}

		StartCoroutine(_EquippingFitment(true));

	}

	/// <summary>
	/// 装備する
	/// </summary>
	public void TapOverwriteFitment() {
		// Equips without spending stones, so no local balance check is made.
		StartCoroutine(_EquippingFitment(false));
	}

	/// <summary>
	/// しない
	/// </summary>
	public void TapCloseButton() {

		// The destroy callback is assigned before Close() is called, so the window object is
		// removed once closing finishes.
		closeFinishDelegate_ = delegate() {
			Destroy(this.gameObject);
		};

		Close();
	}

	/// <summary>
	/// データより装備の情報をセットする
	/// </summary>
	public static void SetEquippedUnitStatus(AllInOneUnitData _unit, MasterFitmentData _beforFitment, MasterFitmentData _afterFitment, UILabel[] _label_status, UILabel _label_fitment, UISprite[] _sprite_arrow) {

		// The fitment label shows "-" when no new fitment is given.
		string fitmentName = (_afterFitment != null) ? _afterFitment.name_ : "-";
		_label_fitment.text = fitmentName;

		// The unit's own values form the base number in each label, in the same order as the label
		// and arrow arrays, truncated to int.
		int[] labelIndex = new int[]{(int)_unit.hp_, (int)_unit.atk_, (int)_unit.def_, (int)_unit.int_, (int)_unit.eva_, (int)_unit.hit_ };

		int[] befor = null;
		int[] after = null;

		if(_beforFitment != null) {
			befor = new int[]{ (int)_beforFitment.hp_, (int)_beforFitment.atk_, (int)_beforFitment.def_, (int)_beforFitment.int_, (int)_beforFitment.eva_, (int)_beforFitment.hit_ };
		} else {
			// A missing fitment counts as all zeros.
			befor = new int[6];
		}

		if(_afterFitment != null) {
			after = new int[]{ (int)_afterFitment.hp_, (int)_afterFitment.atk_, (int)_afterFitment.def_, (int)_afterFitment.int_, (int)_afterFitment.eva_, (int)_afterFitment.hit_ };
		} else {
			after = new int[6];
		}

		string[] status_text = new string[after.Length];

		for (int i = 0; i < after.Length; ++i) {

			status_text[i] = "" + labelIndex[i];

			// Arrows are optional: a null array skips them, but a non-null one needs six entries.
			if (_sprite_arrow != null) {
				_sprite_arrow[i].spriteName = string.Empty;
				// The arrow follows the change from before to after: ATK 10 before and 15 after
				// gives blue, 15 then 10 gives red, and equal values leave the sprite empty.
				if(befor[i] > after[i]) {
					_sprite_arrow[i].spriteName = "upb_arrow_red";
				} else if(befor[i] < after[i]) {
					_sprite_arrow[i].spriteName = "upb_arrow_blue";
				}
			}

			string bufText = string.Empty;

			// Only the new fitment's bonus is appended, in NGUI colour markup: unit ATK 120 with a
			// bonus of 15 shows 120[00ff00]+15[-], a bonus of -3 shows 120[00ff00]-3[-], and 0
			// adds nothing.
			if(after[i] > 0) { 
				bufText = "[00ff00]+{0}[-]";
			} 
			if(after[i] < 0) {
				bufText = "[00ff00]{0}[-]";
			}

			if(bufText.Length>0) {
				status_text[i] += string.Format(bufText, after[i]);
			}

			_label_status[i].text = status_text[i];
		}
		
	}

	/// <summary>
	/// 装備の色情報をセットする
	/// </summary>
	public static void SetEquippedUnitColor(AllInOneUnitData _unit, MasterFitmentData _beforFitment, MasterFitmentData _afterFitment, UILabel[] _label_att, UISprite[] _sprite_att) {

		Dictionary<UnitParam.ATTRIBUTE, int> befar_dic = null;
		Dictionary<UnitParam.ATTRIBUTE, int> after_dic = null;

		// Attribute values treat 100 as neutral, so a missing fitment or dictionary is replaced by
		// 100 for all seven attributes and adds nothing.
		if(_beforFitment != null && _beforFitment.attribute_def_ != null) {
			befar_dic = _beforFitment.attribute_def_;
		} else {
			befar_dic = new Dictionary<UnitParam.ATTRIBUTE, int>();
			for(int i=1;i<=7;i++){
				befar_dic[(UnitParam.ATTRIBUTE)i] = 100;
			}
		}

		if(_afterFitment != null && _afterFitment.attribute_def_ != null) {
			after_dic = _afterFitment.attribute_def_;
		} else {
			after_dic = new Dictionary<UnitParam.ATTRIBUTE, int>();
			for(int i=1;i<=7;i++){
				after_dic[(UnitParam.ATTRIBUTE)i] = 100;
			}
		}

		// Both totals start from the unit's own value for attribute i+1 and add the fitment's
		// offset from 100. For example, unit 100, before 110 and after 90 give befor_num 110 and
		// after_num 90, so the label reads -10 in red. Every dictionary used must hold keys 1 to
		// 7.
		for (int i = 0; i < _sprite_att.Length; ++i) {

			int befor_num = _unit.attribute_def_[(UnitParam.ATTRIBUTE)(i+1)];
			befor_num += befar_dic[(UnitParam.ATTRIBUTE)(i+1)]-100;	//変わる前の装備の補正

			int after_num = _unit.attribute_def_[(UnitParam.ATTRIBUTE)(i+1)];	//変わった後の装備の補正
			after_num += after_dic[(UnitParam.ATTRIBUTE)(i+1)]-100;


			// A null label array skips display; the colour is white when unchanged, green when the
			// new total is higher and red when it is lower.
			if(_label_att != null) {
				_label_att[i].text = ""+(after_num - 100);

				if(after_num == befor_num) {
					_label_att[i].color = Color.white;

				} else if(after_num > befor_num) {
					_label_att[i].color = Color.green;

				} else {
					_label_att[i].color = Color.red;
				}
			}
		}
	}

	//ショップを開く
	public void OpenShopWinodw() {
		
		// The shop prefab arrives through a callback and is parented under UI Root before being
		// opened.
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIShopWindow.PrefabPath, delegate(GameObject _prefab) {
			
			GameObject ui_root = GameObject.Find("UI Root");
			GameObject objShop = NGUITools.AddChild(ui_root, _prefab);
			StartCoroutine(_OpenShopWindow(objShop));

		});
	}
	
	//ショップを開く
	private IEnumerator _OpenShopWindow(GameObject _obj) {
		
		// Waits one frame after the instance is added before reading its component and opening it.
		yield return 0;
		
		CmpUIShopWindow cmpShopWindow = _obj.GetComponent<CmpUIShopWindow>();
		if(cmpShopWindow != null) {
			
			GameObject objBase = GameObject.Find("RootObject/Script");
			CmpBaseScene cmpBaseScene = null;
			if (objBase != null) {
				cmpBaseScene = objBase.GetComponent<CmpBaseScene>();
			}
			
			cmpShopWindow.OpenwWindow(cmpBaseScene);
			
			// The shop instance is destroyed once its window finishes closing.
			cmpShopWindow.closeFinishDelegate_ = delegate() {
				
				Destroy(_obj);
				
			};
			
		}
	}
}
