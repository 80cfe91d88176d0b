/*
 * Runs the screen where a unit is fed a chosen count of one material or fitment. On start it
 * fetches the icon atlas and lets the sibling CmpUnitStrengthenExeSceneMain load the base unit. It
 * then reads the selected item from the shared intent and wires the confirmation window so that
 * confirming starts _ExeStrengthen. _ExeStrengthen asks the sibling to strengthen, records which
 * evolution powers rose, converts the material for player units and shows the result window. The
 * window's close handler lowers the local stock and reloads UnitStrengthenScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpUnitStrengthenExeMaterialSceneMain : CmpBaseScene {
	private CmpUnitStrengthenExeSceneMain cmpBase_;
	public CmpUnitStrengthenExeNumMaterial cmpMaterial_;
	private bool isHuman_;
	/// <summary>
	/// Powers that rose in the last material strengthen. _ExeStrengthen rebuilds the list, and the
	/// result window's end handler shows it when it is not empty.
	/// </summary>
	private List<PowerItemSetData> powerItemSetDatas_ = new List<PowerItemSetData>();
	/// <summary>
	/// Loaded in _FirstLoad only while still null. _ExeStrengthen indexes it by the base unit's
	/// evolutionId.
	/// </summary>
	public Dictionary<int, List<UnitParam.EvolutionData>> evolutionMasterData_;
	public Dictionary<int, MasterUnitData> unitMasterData_;

	private UIAtlas materialAtlas_;

	private delegate void LoadedData(AllInOneMaterialData _materialData, AllInOneFitmentData _fitmentData);
	
	//================================================================
	// Use this for initialization
	//================================================================
	
	
	public override void _Awake()
	{
		cmpBase_ = GetComponent<CmpUnitStrengthenExeSceneMain>();
	}

	
	public override void _OnDestroy()
	{
		materialAtlas_ = null;
		powerItemSetDatas_.Clear();
		powerItemSetDatas_ = null;
	}
	
	
	public override void _Start()
	{
		StartCoroutine(_FirstLoad());
	}
	
	
	/// <summary>
	/// The nested callbacks (atlas fetched, then base load finished) set res. The loop polls once
	/// per frame, so the confirm delegate below captures the item data only after it exists.
	/// </summary>
	IEnumerator _FirstLoad()
	{
		ShowLoadingDialog();
		yield return 0;
		
		bool res = false;
		AllInOneMaterialData materialData = null;
		AllInOneFitmentData fitmentData = null;
		Singleton<MaterialIconManager>.instance.GetIconAtlas((UIAtlas _atlas) =>
		{
			materialAtlas_ = _atlas;
			
			StartCoroutine(_BaseLoad(
				(AllInOneMaterialData _materialData, AllInOneFitmentData _fitmentData) =>
			{
				materialData = _materialData;
				fitmentData = _fitmentData;
				res = true;
			}));
		});
		while(!res)	{ yield return 0; }
		
		// The confirmation window calls this when the user confirms. The captured material or
		// fitment decides which strengthen path _ExeStrengthen takes.
		cmpBase_.confirmationWindow_.delegate_goResultWindow_ = ()
			=> { StartCoroutine(_ExeStrengthen(materialData, fitmentData)); };
		
		if(evolutionMasterData_ == null){
			evolutionMasterData_ = UnitParam.EvolutionData.Load();
		}
		
		if(unitMasterData_ == null){
			unitMasterData_ = MasterUnitData.Load();
		}
		
		yield return 0;
		
		DismissLoadingDialgog();
	}
	
	
	/// <summary>
	/// SetBaseUnit calls its callback only after the base unit's assets load. If the intent holds
	/// no base unit, or the unit asset fails to load, res stays false and this coroutine keeps
	/// waiting. Material is checked before fitment, so material wins when the intent stores both.
	/// </summary>
	IEnumerator _BaseLoad(LoadedData _loaded)
	{
		bool res = false;

		AllInOneMaterialData materialData = null;
		AllInOneFitmentData fitmentData = null;

		cmpBase_.SetBaseScene(this);
		cmpBase_.SetBaseUnit(() =>
		{
			cmpMaterial_.gameObject.SetActive(true);

			materialData = (AllInOneMaterialData)cmpBase_.intent.getObject("Select_Material");
			fitmentData = (AllInOneFitmentData)cmpBase_.intent.getObject("Select_Fitment");
			
			if (materialData != null)
			{
				cmpMaterial_.SetData(materialData, materialAtlas_);
			}
			else if(fitmentData != null)
			{
				cmpMaterial_.SetData(fitmentData, materialAtlas_);
			}
			
			// TapGoStrengthen calls this after its cost and gold checks. It opens the confirmation
			// window with the count currently chosen in cmpMaterial_.
			cmpBase_.delegate_goStrengthen_ = ()
				=>
			{
				if (materialData != null)
				{
					cmpBase_.confirmationWindow_.SetWindow(materialData, cmpMaterial_.numSelect, materialAtlas_);
				}
				else if (fitmentData != null)
				{
					cmpBase_.confirmationWindow_.SetWindow(fitmentData, cmpMaterial_.numSelect, materialAtlas_);
				}
			};
			
			res = true;
		}, false);
		
		yield return 0;
		while(!res)	{ yield return 0; }
		
		yield return 0;

		_loaded(materialData, fitmentData);
	}

	
	/// <summary>
	/// Only the material path derives powerItemSetDatas_. A unit for which IsPlayer() is true goes
	/// through _ConvertMaterial, which shows the result only if that server call succeeds; other
	/// units get the result window at once. With neither item, res is set immediately and no
	/// request is sent.
	/// </summary>
	IEnumerator _ExeStrengthen(AllInOneMaterialData _materialData, AllInOneFitmentData _fitmentData)
	{
		ShowLoadingDialog();
		yield return 0;
		
		bool res = false;
		API.UnitData apiUnitData = null;
		SpriteAsset asset = null;
		int successPat = 0;
		if (_materialData != null)
		{
			StartCoroutine(cmpBase_._UnitStrengthen((
				API.UnitData _afterUnit
				, SpriteAsset _asset
				, int _success) =>
			{
				powerItemSetDatas_.Clear();
				
				// isHuman_ only picks the power window title in CreateResultWindow.
				int evolutionId = cmpBase_.baseUnit.master_.evolutionId_;
				TraceLogUtility.Log("_ExeStrengthen evolutionId : " + evolutionId);
				UnitParam.SPECIES speciesType = cmpBase_.baseUnit.master_.subSpecies_.type_;
				if(speciesType == UnitParam.SPECIES.HUMAN){
					isHuman_ = true;
				}
				TraceLogUtility.Log("_ExeStrengthen isHuman_ : " + isHuman_);
				
				// Evolution data is keyed first by evolutionId, then by unit id inside the list.
				// The base unit's entry lists nextId_ candidates, and each candidate's Power
				// conditions are compared before and after strengthening. An evolutionId of 0 or
				// below, or one missing from the table, leaves the list empty.
				if(0 < evolutionId && evolutionMasterData_.ContainsKey(evolutionId))
				{
					List<UnitParam.EvolutionData> evolutionDatas = evolutionMasterData_[evolutionId];
					UnitParam.EvolutionData evolutionData = null;
					if(evolutionDatas != null){
						Dictionary<int, UnitParam.EvolutionData> evolutionDataDic = new Dictionary<int, UnitParam.EvolutionData>();
						foreach(UnitParam.EvolutionData data in evolutionDatas){
							// Dictionary.Add throws on a repeated key, so the ids within one
							// evolution list must be distinct.
							evolutionDataDic.Add(data.id_, data);
						}
						if(evolutionDataDic.ContainsKey(cmpBase_.baseUnit.master_.id_)){
							evolutionData = evolutionDataDic[cmpBase_.baseUnit.master_.id_];
							if(evolutionData != null && evolutionData.nextId_ != null){
							
								List<UnitParam.EvolutionData> nextDatas = new List<UnitParam.EvolutionData>();
								
								foreach(int nextId in evolutionData.nextId_){
									if(evolutionDataDic.ContainsKey(nextId)){
										nextDatas.Add(evolutionDataDic[nextId]);
									}
								}
								
								if(0 < nextDatas.Count){
									foreach(UnitParam.EvolutionData data in nextDatas)
									{
										if(data == null){
											continue;
										}
										
										int beforePower = 0;
										int maxPower = 0;
										int afterPower = 0;
										string powerName = string.Empty;
										
										foreach(UnitParam.EvolutionData.Condition condition in data.conditionList_){
											beforePower = 0;
											maxPower = 0;
											afterPower = 0;
											powerName = string.Empty;
											
											// Conditions of other types are ignored. A power
											// missing from a log counts as 0, and a missing name
											// stays empty.
											if(condition.type_ == UnitParam.EvolutionData.Type.Power){
												
												maxPower = condition.volume_;
												TraceLogUtility.Log("_ExeStrengthen maxPower : " + maxPower);
												
												if(cmpBase_.baseUnit.log_.count_power_.ContainsKey(condition.id_)){
													beforePower = cmpBase_.baseUnit.log_.count_power_[condition.id_];
													TraceLogUtility.Log("_ExeStrengthen beforePower : " + beforePower);
												}
												if(_afterUnit.log_.count_power_.ContainsKey(condition.id_)){
													afterPower = _afterUnit.log_.count_power_[condition.id_];
													TraceLogUtility.Log("_ExeStrengthen afterPower : " + afterPower);
												}
												if(MasterMaterialData.TABLE_POWER.ContainsKey(condition.id_)){
													powerName = MasterMaterialData.TABLE_POWER[condition.id_];
													TraceLogUtility.Log("_ExeStrengthen powerName : " + powerName);
												}
												

												// パワーが上がっている＆上がったポイントが正常な値（0より大きい）＆進化条件の最大値が存在する
												if(beforePower <= afterPower && 0 < (afterPower - beforePower) && 0 < maxPower){
													// 有効なパワーだけ格納していく
													PowerItemSetData powerData = new PowerItemSetData(beforePower, afterPower - beforePower, maxPower, powerName);
													// Example: before 3, after 5 and volume 10 store (3,
													// 2, 10, name). An unchanged power or a volume of 0
													// stores nothing.
													powerItemSetDatas_.Add(powerData);
												}
											}

										}
									}
								}
							}
						}
					}else{
						TraceLogUtility.Log("_ExeStrengthen 進化テーブル無し");
					}
				}

				apiUnitData = _afterUnit;
				asset = _asset;
				successPat = _success;
				res = true;
			}, null, _materialData, null, cmpMaterial_.numSelect));
		}
		else if (_fitmentData != null)
		{
			StartCoroutine(cmpBase_._UnitStrengthen((
				API.UnitData _afterUnit
				, SpriteAsset _asset
				, int _success) =>
			{
				apiUnitData = _afterUnit;
				asset = _asset;
				successPat = _success;
				res = true;
			}, null, null, _fitmentData, cmpMaterial_.numSelect));
		}
		else
		{
			res = true;
		}
		while(!res)	{ yield return 0; }
		
		if (cmpBase_.baseUnit.IsPlayer())
		{
			yield return StartCoroutine(
				_ConvertMaterial(apiUnitData, _materialData, _fitmentData, asset, successPat));
		}
		else
		{
			CreateResultWindow(apiUnitData, _materialData, _fitmentData, asset, successPat);
		}
		
		yield return 0;
		
		DismissLoadingDialgog();
	}


	/// <summary>
	/// On failure res is still set, so this run ends without a result window. The error dialog's
	/// positive button restarts the whole coroutine with the same arguments.
	/// </summary>
	IEnumerator _ConvertMaterial(API.UnitData _apiUnitData
			, AllInOneMaterialData _materialData, AllInOneFitmentData _fitmentData
			, SpriteAsset _asset, int _success)
	{
		bool res = false;
		bool isSuccess = false;
		if(_materialData != null)
		{
			Singleton<API.Connector>.instance.ConvertMaterial((API.Response _res) =>
			{
				res = true;
				if(_res.isSuccess()){
					isSuccess = true;
				}else{
					Singleton<API.Connector>.instance.LaunchError(_res, UnityEngine.GameObject.Find("UI Root"),
						(Dialog.DialogButtonType _type) => {
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(
									_ConvertMaterial(_apiUnitData, _materialData, _fitmentData, _asset, _success));
							}
					}, false);
				}
			}, _materialData, cmpMaterial_.numSelect);
		}
		else if(_fitmentData != null)
		{
			Singleton<API.Connector>.instance.ConvertMaterial((API.Response _res) =>
			{
				res = true;
				if(_res.isSuccess()){
					isSuccess = true;
				}else{
					Singleton<API.Connector>.instance.LaunchError(_res, UnityEngine.GameObject.Find("UI Root"),
						(Dialog.DialogButtonType _type) => {
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(
									_ConvertMaterial(_apiUnitData, _materialData, _fitmentData, _asset, _success));
							}
					}, false);
				}
			}, _fitmentData, cmpMaterial_.numSelect);
		}
		else
		{
			res = true;
		}
		while(!res)	{ yield return 0; }
		if(isSuccess){
			CreateResultWindow(_apiUnitData, _materialData, _fitmentData, _asset, _success);
		}

		yield return 0;
	}
	
	
	void CreateResultWindow(API.UnitData _apiUnitData
		, AllInOneMaterialData _materialData, AllInOneFitmentData _fitmentData
		, SpriteAsset _asst, int _success)
	{
		GameObject window = NGUITools.AddChild(GameObject.Find("UI Root").gameObject, cmpBase_.preResultWindow_);
		CmpUnitStrengthenResultWindow cmpWindow = window.GetComponent<CmpUnitStrengthenResultWindow>();
		cmpWindow.SetData(cmpBase_.baseUnit, AllInOneUnitData.Parse(_apiUnitData), cmpBase_.cmpBaseUnit_, _asst, _success);
		// The result window calls this through endProDelegate_. If any power rose, the result
		// effect is hidden while the power window lists the powers under one of two titles chosen
		// by isHuman_, and the effect comes back when that window closes.
		cmpWindow.endProDelegate_ = () =>
		{
			if(powerItemSetDatas_.Count > 0){
				cmpWindow.SetActiveEffect(false);
				cmpBase_.getMaterialPowerWindow_.OpenWindow((isHuman_ ? "位階上昇" : "存在進化"), powerItemSetDatas_);
				cmpBase_.getMaterialPowerWindow_.closeFinishDelegate_ = () =>
				{
					cmpWindow.SetActiveEffect(true);
				};
			}
		};
		// On close, the base unit display is reset from the intent. The selected count is then
		// subtracted from the in-memory stock and the counter is refreshed, which resets the
		// selection to 0. Example: stock 5 with 2 selected leaves 3.
		cmpWindow.closeFinishDelegate_ = () =>
		{
			cmpBase_.ResetBaseUnit();
			if(_materialData != null)
			{
				_materialData.volume_ -= cmpMaterial_.numSelect;
				cmpMaterial_.SetData(_materialData, materialAtlas_);
			}
			else if (_fitmentData != null)
			{
				_fitmentData.volume_ -= cmpMaterial_.numSelect;
				cmpMaterial_.SetData(_fitmentData, materialAtlas_);
			}
			
			Destroy(window);

			Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenScene");
		};
	}

	
	public override void _Update()
	{

	}

	
	/// <summary>
	/// Example: 3 items at 40 each give 120. A total of 0 makes the sibling's SetCost gray the
	/// strengthen button.
	/// </summary>
	public void SetCost(int _num, int _oneCost)
	{
		int allCost = _oneCost * _num;
		cmpBase_.SetCost(allCost);	
	}


	/// <summary>
	/// Added exp is the count times the material's exp, with no same-unit bonus. Example: 50 exp
	/// times 3 adds 150.
	/// </summary>
	public void SetExp(AllInOneMaterialData _data, int _num)
	{
		cmpBase_.SetAfterLevel(0, CmpUnitStrengthenExeSceneMain.GetMaterialExp(_data) * _num);	
	}


	/// <summary>
	/// GetFitmentExp returns the same value for every fitment, so the added exp grows only with the
	/// count.
	/// </summary>
	public void SetExp(AllInOneFitmentData _data, int _num)
	{
		cmpBase_.SetAfterLevel(0, CmpUnitStrengthenExeSceneMain.GetFitmentExp(_data) * _num);	
	}
	
	
	public void TapMaterialName()
	{
		Application.LoadLevel("UnitStrengthenMaterialSelectScene");
	}


	/// <summary>
	/// This only recolors the strengthen button. TapGoStrengthen's own cost check is what ignores
	/// taps when nothing is selected.
	/// </summary>
	public void ChangeColliderButton(bool _flag)
	{
		cmpBase_.ChangeColliderStrengthenButton(_flag);
	}
}
