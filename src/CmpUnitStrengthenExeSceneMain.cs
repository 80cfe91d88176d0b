/*
 * Drives the shared part of the strengthen execution screen: the base unit read from the
 * "UnitStrengthen" intent, the gold bar, the pending cost and the strengthen button. A scene
 * script registers itself through SetBaseScene and SetBaseUnit and supplies
 * delegate_goStrengthen_, which TapGoStrengthen calls after checking cost and gold.
 * _UnitStrengthen sends the request and, on success, deducts the cost locally and reports the new
 * unit through a callback. Static helpers compute item and unit costs and exp from master data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpUnitStrengthenExeSceneMain : MonoBehaviour {
	public CmpUnitStrengthenExeConfirmationWindow confirmationWindow_;
	public CmpUnitStrengthenExeBaseUnit cmpBaseUnit_;
	public CmpUnitStrengthenChangeColorWindow changeColorWindow_;
	public CmpUnitStrengthenGetMaterialPowerWindow getMaterialPowerWindow_;

	public CmpHomeStatusBar cmpGoldBar_;
	
	private CmpBaseScene cmpBase_;
	
	private Dictionary<string, UnitAsset> unitAssetList_;
	private UnitOptionAsset unitOptionAsset_;
	
	public UILabel label_cost_;
	public UISprite sprite_strengthenButton_;
	private UIButton button_strengthenButton_;
	private UILabel label_strengthenButton_;

	public GameObject preResultWindow_;
	
	private int myGold_;
	
	private int cost_;

	/// <summary>
	/// Set once a strengthen succeeds, so the back button returns to UnitStrengthenScene.
	/// </summary>
	private bool strengthenExe_;
	private IntentManager.Intent intent_;
	public GameObject objHintLvCapPlus_;
	public GameObject objHintColor_;
	private AllInOneUnitData baseUnit_;

	public CmpUnitStrengthenExeSceneMain.GoStrengthen delegate_goStrengthen_;
	public delegate void GoStrengthen();

	public delegate void UnitLoadedDelegate();
	public delegate void SetFinishedBaseUnit();
	public delegate void StrengthenDelegate(API.UnitData _afterUnit, SpriteAsset _asset, int _success);


	public AllInOneUnitData baseUnit
	{
		get { return baseUnit_;	}
	}
	
	
	public Dictionary<string, UnitAsset> unitAssetList
	{
		get { return unitAssetList_;	}
		set { unitAssetList_ = value;	}
	}
	
	
	public UnitOptionAsset unitOptionAsset
	{
		get { return unitOptionAsset_;	}
		set { unitOptionAsset_ = value;	}
	}

	public IntentManager.Intent intent
	{
		get { return intent_;	}
		set { intent_ = value;	}
	}
	//================================================================
	// Use this for initialization
	//================================================================
	
	
	public void OnDestroy()
	{
		if (unitAssetList_ != null)
		{
			unitAssetList_.Clear();
			unitAssetList_ = null;
		}

		if (unitOptionAsset_ != null)
		{
			unitOptionAsset_.Clear();
			unitOptionAsset_ = null;
		}

		changeColorWindow_ = null;
		getMaterialPowerWindow_ = null;
		objHintLvCapPlus_ = null;
		objHintColor_ = null;
	}
	
	
	// Use this for initialization
	public void Start ()
	{
	}
	
	
	public void SetBaseScene(CmpBaseScene _cmpBase)
	{
		cmpBase_ = _cmpBase;
	}

	
	/// <summary>
	/// The intent is created and registered if it is absent. The unit sprite and option asset load
	/// asynchronously, and _finished runs only after both load and the unit asset reports success.
	/// The starting cost comes from the intent's "Cost" entry, defaulting to 0, which grays the
	/// button. A level cap under 100 shows the cap hint and hides the colour hint.
	/// </summary>
	public void SetBaseUnit(SetFinishedBaseUnit _finished, bool _attribute)
	{
		unitAssetList_ = new Dictionary<string, UnitAsset>();
		
		preResultWindow_ = Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/UnitCustom/StrengthenResultWindow");
		
		button_strengthenButton_ = sprite_strengthenButton_.GetComponent<UIButton>();
		label_strengthenButton_ = sprite_strengthenButton_.transform.FindChild("Text").GetComponent<UILabel>();
		
		strengthenExe_ = false;
		
		cost_ = 0;

		SetGold();
		
		
		
		IntentManager imanager = Singleton<IntentManager>.instance;
		intent_ = imanager.getIntent("UnitStrengthen");
		if(intent_ == null){
			intent_ = new IntentManager.Intent();
			imanager.putIntent("UnitStrengthen", intent_);
			intent_ = imanager.getIntent("UnitStrengthen");
		}
		
		AllInOneUnitData baseUnitData = (AllInOneUnitData)intent_.getObject("BaseUnitData");
		
		if (baseUnitData != null)
		{
			string key = baseUnitData.master_.imgName_;
			
			if (!unitAssetList_.ContainsKey(key))
			{
				UnitAsset.Load(key, (UnitAsset _data) =>
				{
					if (_data.isSuccess())
					{
						UnitOptionAsset.Load((UnitOptionAsset _data2) =>
						{
							unitOptionAsset_ = _data2;
							
							_data.ReadFrontSprite();
							_data.CloseBundle();
							unitAssetList_.Add(key, _data);
							
							cmpBaseUnit_.SetData(baseUnitData, _attribute,
								unitAssetList_[key].GetFrontSprite(), unitOptionAsset_.GetUnitKoma(baseUnitData.master_.rarity_));
							_finished();
						}, true);
					}
				});
			}
		}

		SetCost(intent_.getInt("Cost", 0));
		
		baseUnit_ = baseUnitData;
		
		if (baseUnit_ != null && baseUnit_.lvCap_ < 100)
		{
			if(objHintLvCapPlus_ != null){
				objHintLvCapPlus_.SetActive(true);
			}
			if(objHintColor_ != null){
				objHintColor_.SetActive(false);
			}
		}
	}

	
	void SetGold()
	{
		myGold_ = Singleton<UserDataManager>.instance.Gold;
		cmpGoldBar_.SetData(Singleton<UserDataManager>.instance.MaxGold, myGold_, true);
	}

	
	/// <summary>
	/// The sprite bundle loads first and is passed to the callback along with the new unit and the
	/// response's success_type. On success, cost_ is taken from the local gold and cleared. A
	/// not-enough-money error opens the gold lack window without calling the callback. Other errors
	/// show a dialog whose positive button shows the loading dialog and restarts this coroutine
	/// with the same arguments.
	/// </summary>
	public IEnumerator _UnitStrengthen(StrengthenDelegate _delegate, AllInOneUnitData[] _units
									, AllInOneMaterialData _material, AllInOneFitmentData _fitment, int _volume)
	{
		bool res = false;
		
		yield return 0;
		
		
		SpriteAsset asset = null;
		
		SpriteAsset.Load(SpriteAsset.BUNDLE.unit_upgrade, (SpriteAsset _data) =>
		{
			_data.ReadSprite("upb_lankupmin_2");
			_data.ReadSprite("upb_lankupmin_3");
			_data.ReadSprite("upb_lankupmin_1");

			_data.CloseBundle();
			
			asset = _data;
			
			res = true;
		});
		while(!res)	{ yield return 0; }
		
		
		Singleton<API.Connector>.instance.StrengthenUnit((API.Response _res) =>
		{
			if(_res.isSuccess())
			{
				API.UnitData apiUnitData = new API.UnitData(_res.json_.GetJson("unit"));
				TraceLogUtility.Log("id:" + apiUnitData.id_ + ",lv:" + apiUnitData.lv_ + ",exp:" + apiUnitData.exp_);

				myGold_ -= cost_;
				cost_ = 0;
				
				Singleton<UserDataManager>.instance.Gold = myGold_;
				cmpGoldBar_.UpData(myGold_, false);
				
				strengthenExe_ = true;
				
				_delegate(apiUnitData, asset, _res.json_.GetInt("success_type"));
			}
			else
			{
				int code = 0;
				
				if(_res.resultInfo_ != null)
				{
					code = _res.resultInfo_.err_code_;
				}
				
				if(code == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY)
				{
					OpenGoldLackWindow(cost_);
				}
				else
				{
					TraceLogUtility.Log("StrengthenUnits:Error=" + code);
					
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
						(Dialog.DialogButtonType _type) =>
					{
						if (_type == Dialog.DialogButtonType.Positive)
						{
							cmpBase_.ShowLoadingDialog();
							StartCoroutine(_UnitStrengthen(_delegate, _units, _material, _fitment, _volume));
						}
					}, false);
				}
			}
			
			res = true;
		}, baseUnit_, _units, _material, _fitment, _volume);
		
		res = true;

		yield return 0;
		
		while(!res)	{ yield return 0; }
		
		yield return 0;
	}
	
	
	/// <summary>
	/// The cap is lvCap_ plus 25 per same unit, limited to 100, and the predicted level is clipped
	/// to it. Example: lvCap_ 60 with 2 gives 110, so 100. The material scene passes 0, which
	/// leaves the unit's own cap.
	/// </summary>
	public void SetAfterLevel(int _numSameUnit, float _add_exp)
	{
		int[] expTable = baseUnit_.GetExpTable();

		int max = baseUnit_.lvCap_ + _numSameUnit * 25;
		
		if(max > 100) max = 100;
		
		int lv = baseUnit_.CheckLevel((int)_add_exp);
		
		if(lv >= max) lv = max;

		cmpBaseUnit_.SetLevel(cmpBaseUnit_.objAfterLevel_, max, lv, (int)_add_exp + baseUnit_.exp_, expTable);
	}

	
	/// <summary>
	/// Shows the intent's current values in both the now and after displays, undoing the preview
	/// set by SetAfterLevel.
	/// </summary>
	public void ResetBaseUnit()
	{
		AllInOneUnitData data = (AllInOneUnitData)intent_.getObject("BaseUnitData");
		baseUnit_ = data;
		
		cmpBaseUnit_.SetLevel(cmpBaseUnit_.objNowLevel_, data.lvCap_, data.lv_, data.exp_, data.GetExpTable());
		cmpBaseUnit_.SetLevel(cmpBaseUnit_.objAfterLevel_, data.lvCap_, data.lv_, data.exp_, data.GetExpTable());
	}
	
	
	public void OpenGoldLackWindow(int _cost)
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, (GameObject _prefab) =>
		{
			GameObject root = GameObject.Find("UI Root");
			GameObject obj = NGUITools.AddChild(root, _prefab);
			
			StartCoroutine(_OpenGoldLackWindow(obj, _cost));
		});
	}

	
	/// <summary>
	/// Waits one frame after the prefab is added before fetching its component. A successful
	/// purchase re-reads gold into myGold_ and the bar.
	/// </summary>
	IEnumerator _OpenGoldLackWindow(GameObject _obj, int _cost)
	{
		yield return 0;
		CmpUIGoldLackWindow cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
		if (cmpGoldLackWindow != null)
		{
			cmpGoldLackWindow.OpenWindow(cmpBase_, _cost);
			cmpGoldLackWindow.successBuyDelegate_ = () =>
			{
				SetGold();
			};
		}
	}

	
	/// <summary>
	/// cost = (price + price × (lv - 1) × level rate) × base rate, truncated. Example: price 100,
	/// lv 3, rate 0.5 and base 2 give (100 + 100) × 2 = 400.
	/// </summary>
	public static int GetUnitCost(AllInOneUnitData _data)
	{
		float basePrice = MasterGameParameter.GetParameter(GameParameter.CA_unit_strengthening_cost);
		float upPriceVolume = MasterGameParameter.GetParameter(GameParameter.CA_unit_strengthening_cost_level);
		
		int price = _data.master_.price_;
		
		float cost = (float)price + (float)price * (float)(_data.lv_ - 1) * upPriceVolume;
		cost = cost * basePrice;
		
		return (int)cost;
	}


	/// <summary>
	/// The base rate is truncated to an integer before multiplying. Example: a rate of 1.5 with
	/// price 50 gives 50.
	/// </summary>
	public static int GetMaterialCost(AllInOneMaterialData _data)
	{
		float basePrice = MasterGameParameter.GetParameter(GameParameter.CA_material_strengthening_cost);
		
		return _data.master_.price_ * (int)basePrice;
	}


	public static int GetFitmentCost(AllInOneFitmentData _data)
	{
		return _data.master_.price_;
	}

	
	/// <summary>
	/// Master exp plus 2% of the unit's own exp, truncated. Example: 100 and 250 give 105.
	/// </summary>
	public static int GetUnitExp(AllInOneUnitData _data)
	{
		int exp = (int)((float)_data.master_.exp_ + (float)_data.exp_ * 0.02f);
		return exp;
	}
	
	
	public static int GetMaterialExp(AllInOneMaterialData _data)
	{
		return _data.master_.exp_;
	}


	/// <summary>
	/// Ignores its argument and returns the same value for every fitment.
	/// </summary>
	public static int GetFitmentExp(AllInOneFitmentData _data)
	{
		return 10;
	}
	
	
	public void SetCost(int _cost)
	{
		cost_ = _cost;
		
		label_cost_.text = "" + _cost;
		
		if(_cost == 0)
		{
			ChangeColliderStrengthenButton(false);
		}
		else
		{
			ChangeColliderStrengthenButton(true);
		}
	}


	public void ChangeColliderStrengthenButton(bool _on)
	{
		ChangeColliderStrengthenButton(_on, "強化");
	}


	/// <summary>
	/// Only the tint differs between on (white) and off (gray). The tint is copied into the
	/// button's defaultColor, so it becomes the button's normal state.
	/// </summary>
	public void ChangeColliderStrengthenButton(bool _on, string _buttonMessage)
	{
		if(_on)
		{
			sprite_strengthenButton_.color = Color.white;
			label_strengthenButton_.text = _buttonMessage;
		}
		else
		{
			sprite_strengthenButton_.color = Color.gray;
			label_strengthenButton_.text = _buttonMessage;
		}
		
		button_strengthenButton_.defaultColor = sprite_strengthenButton_.color;
	}
	
	
	#region  ボタンタップ
	/// <summary>
	/// A cost of 0 means nothing is selected, and the tap is ignored. Too little local gold opens
	/// the purchase window instead of the confirmation.
	/// </summary>
	public void TapGoStrengthen()
	{
		if(cost_ == 0) return;
		
		if(myGold_ < cost_)
		{
			OpenGoldLackWindow(cost_);
			return;
		}
		
		delegate_goStrengthen_();
	}

	
	/// <summary>
	/// After any successful strengthen this returns to UnitStrengthenScene. Otherwise it goes to
	/// unit selection from UnitStrengthenExeScene and to material selection from any other scene.
	/// </summary>
	public void TapBackButton()
	{
		if (strengthenExe_)
		{
			Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenScene");
		}
		else if (Application.loadedLevelName == "UnitStrengthenExeScene")
		{
			Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenUnitSelectScene");
		}
		else
		{
			Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenMaterialSelectScene");
		}
	}
	#endregion
}
