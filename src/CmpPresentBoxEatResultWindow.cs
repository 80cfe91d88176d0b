/*
 * Plays the result sequence after units are eaten, as a per-frame state machine in Update. One
 * SetData path shows a unit card whose bonus and experience gain animate from BonusSetup to End.
 * The other lists each changed power value and runs every line's production, counting completions
 * until PowerEnd. Both paths park the state at End and set an open-finish callback that starts the
 * animation, while TapYesButton decides what follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpPresentBoxEatResultWindow : CmpUIWindow
{
	/// <summary>
	/// Declaration order matters: Skip compares states with &lt;=, so the experience states must
	/// stay before EndSetup and the power states after it.
	/// </summary>
	enum WindowState
	{
		BonusSetup,
		Bonus,
		ExpSetup,
		Exp,
		ExpSkipSetup,
		ExpSkip,
		EndSetup,
		End,
		PowerStart,
		Power,
		PowerEnd,
		AbilityResult
	}

	public GameObject prePowerItem_;
	public GameObject objNotTouch_;
	public CmpAbilityLearningResultWindow cmpResultWindow_;

	public GameObject objErrorText_;

	public GameObject objGetAbility_;
	public GameObject objUnitCard_;

	private CmpExpCard cmpExpCard_;
	private ExpCard unitCard_;

	private WindowState windowState_;

	private CmpMaterialPowerItem[] itemList_;
	private MasterPartyAbilityData[] getAbilities_;
	private int endProductionCount_;

	public SpriteAsset abilityIconAsset_;

	private bool skip_;

	void Start()
	{

	}

	void Update()
	{
		// Runs only when a unit card was set up; each Setup state starts the card once, and the
		// following state waits until the card reports it has finished.
		if (cmpExpCard_ != null)
		{
			switch (windowState_)
			{
			case WindowState.BonusSetup:
				cmpExpCard_.StartBonusUpdate();
				windowState_ = WindowState.Bonus;
				break;
			case WindowState.Bonus:
				if (cmpExpCard_.state_ == CmpExpCard.State.BonusEnd)
				{
					windowState_ = WindowState.ExpSetup;
				}
				break;
			case WindowState.ExpSetup:
				cmpExpCard_.StartExpUpdate();
				windowState_ = WindowState.Exp;
				break;

			case WindowState.Exp:
				if (cmpExpCard_.state_ == CmpExpCard.State.End)
				{
					windowState_ = WindowState.EndSetup;
				}
				break;

			case WindowState.ExpSkipSetup:
				cmpExpCard_.SetExpSkip();
				windowState_ = WindowState.ExpSkip;
				skip_ = true;
				break;

			case WindowState.ExpSkip:
				if (cmpExpCard_.state_ == CmpExpCard.State.End)
				{
					windowState_ = WindowState.EndSetup;
				}
				break;

			case WindowState.EndSetup:
				windowState_ = WindowState.End;
				break;
			}
		}

		switch (windowState_)
		{
		case WindowState.End:

			break;
		// objNotTouch_ blocks input while lines animate; with no changed lines the state goes
		// straight to PowerEnd, since no completion call would arrive.
		case WindowState.PowerStart:
			objNotTouch_.SetActive(true);
			foreach (CmpMaterialPowerItem item in itemList_)
			{
				item.StartProduction();
				item.productionEndDelegate_ = EndPowerProduction;
			}
			windowState_ = itemList_.Length == 0 ? WindowState.PowerEnd : WindowState.Power;
			break;
		case WindowState.Power:
			break;
		case WindowState.PowerEnd:
			objNotTouch_.SetActive(false);
			windowState_ = WindowState.AbilityResult;
			break;
		case WindowState.AbilityResult:
			break;
		}

		// The start of a touch, or a left-click when there are no touches, requests a skip.
		if (Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began)
			{
				Skip();
			}
		}
		else if (Input.GetMouseButtonDown(0))
		{
			Skip();
		}
	}

	public void SetData(AllInOneUnitData _bifer, AllInOneUnitData _after, MasterPartyAbilityData[] _getAbilities, Sprite _sprite, SpriteAsset _abilityIconAsset)
	{
		windowState_ = WindowState.End;

		windowUISprite_.SetDimensions(800, 580);
		objErrorText_.transform.localPosition = new Vector3(0, 133);

		objGetAbility_.SetActive(false);
		objUnitCard_.SetActive(true);
		// The card animates the experience difference from the before level, e.g. 120 before and
		// 150 after gives 30.
		unitCard_ = new ExpCard(_bifer, _after.exp_ - _bifer.exp_);
		unitCard_.level = _bifer.lv_;
		unitCard_.expTable_ = _bifer.GetExpTable();
		unitCard_.currentExp_ = _bifer.exp_;
		unitCard_.isSurvival_ = true;
		unitCard_.iconSprite_ = _sprite;
		
		cmpExpCard_ = objUnitCard_.GetComponentInChildren<CmpExpCard>();
		cmpExpCard_.SetAcquisition(unitCard_, false);

		abilityIconAsset_ = _abilityIconAsset;
		getAbilities_ = _getAbilities;

		openFinishDelegate_ = delegate
		{
			windowState_ = WindowState.BonusSetup;
		};
	}

	public void SetData(MasterPartyAbilityData _getAbililty, SpriteAsset _abilityIconAsset, Dictionary<int, int> _beforPower, Dictionary<int, int> _afterPower)
	{
		SetData(new MasterPartyAbilityData[1]{ _getAbililty }, _abilityIconAsset, _beforPower, _afterPower);
	}

	public void SetData(MasterPartyAbilityData[] _getAbilities, SpriteAsset _abilityIconAsset, Dictionary<int, int> _beforPower, Dictionary<int, int> _afterPower)
	{
		windowState_ = WindowState.End;

		windowUISprite_.SetDimensions(1230, 670);
		objErrorText_.transform.localPosition = new Vector3(0, 280);

		objGetAbility_.SetActive(true);
		objUnitCard_.SetActive(false);

		endProductionCount_ = 0;

		abilityIconAsset_ = _abilityIconAsset;
		getAbilities_ = _getAbilities;

		UIGrid grid = objGetAbility_.transform.Find("Scroll View/Grid").GetComponent<UIGrid>();

		System.Collections.ArrayList items = new System.Collections.ArrayList();
		// Keys missing before count as 0 and unchanged values get no line; a line shows the before
		// value and animates the gain, e.g. 3 to 5 renews by 2. The after value is written back
		// into the caller's _beforPower.
		foreach (KeyValuePair<int, int> item in _afterPower)
        {
			// 加算前データがなければ0を入れとく
			if (!_beforPower.ContainsKey(item.Key))
            {
				_beforPower[item.Key] = 0;
            }

			// ぜんぜん食べる力変わってなかったらだめー
			if (_beforPower[item.Key] == item.Value)
            {
				continue;
			}

			GameObject obj = NGUITools.AddChild(grid.gameObject, prePowerItem_);
			CmpMaterialPowerItem lineItem = obj.GetComponent<CmpMaterialPowerItem>();
			lineItem.SetData(item.Key, _beforPower[item.Key]);
			lineItem.Renewal(item.Value - _beforPower[item.Key]);
			lineItem.SetButtonActive(false);
			items.Add(lineItem);

			_beforPower[item.Key] = item.Value;
		}
		itemList_ = CommonUtility.ListToArray<CmpMaterialPowerItem>(items);

		objGetAbility_.transform.Find("Scroll View").GetComponent<UIScrollView>().ResetPosition();

		grid.Reposition();
		openFinishDelegate_ = delegate
		{
			windowUISprite_.transform.localScale = new Vector3(1, 1, 1);
			grid.Reposition();
			objGetAbility_.transform.Find("Scroll View").GetComponent<UIScrollView>().ResetPosition();
			windowState_ = WindowState.PowerStart;
		};
	}

	/// <summary>
	/// Called by each line when its production ends; the last one moves the state to PowerEnd.
	/// </summary>
	public void EndPowerProduction()
	{
		endProductionCount_++;
		if (endProductionCount_ == itemList_.Length)
		{
			windowState_ = WindowState.PowerEnd;
		}
	}

	/// <summary>
	/// Allowed once, and only at or before EndSetup; in the power states it does nothing.
	/// </summary>
	void Skip()
	{
		if (!skip_ && windowState_ <= WindowState.EndSetup)
        {
			windowState_ = WindowState.ExpSkipSetup;
		}
	}

	/// <summary>
	/// With the unit card shown, gained abilities are revealed by closing and reopening on the
	/// ability panel; otherwise scene touch is restored and the window destroyed. On the ability
	/// panel, abilities go to cmpResultWindow_ and closing waits for its finished callback.
	/// </summary>
	public void TapYesButton()
	{
		if (objUnitCard_.activeSelf)
        {
			if (getAbilities_ != null && getAbilities_.Length != 0)
            {
				closeFinishDelegate_ = delegate
				{
					objUnitCard_.SetActive(false);
					objGetAbility_.SetActive(true);
					Open();
				};
				Close();
			}
            else
            {
				closeFinishDelegate_ = delegate
				{
					CmpPresentBoxSceneMain cmpMain = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();
					if (cmpMain != null)
                    {
						cmpMain.SetTouchMainScrollIcon(true);
					}
					Destroy(gameObject);
				};
				Close();
			}
		}
        else
        {
			if(getAbilities_ != null && getAbilities_.Length != 0)
			{
				int[] ids = new int[getAbilities_.Length];
				for(int i = 0;i < getAbilities_.Length;i++)
                {
					ids[i] = getAbilities_[i].id_;
                }

				cmpResultWindow_.SetData(AllInOnePartyAbilityData.Parse(ids));
				cmpResultWindow_.finishedDelegate_ = delegate
				{
					objNotTouch_.SetActive(true);
					closeFinishDelegate_ = delegate
					{
						Destroy(gameObject);
					};
					Close();
				};
			}
            else
			{
				closeFinishDelegate_ = delegate
				{
					Destroy(gameObject);
				};
				Close();
			}
		}
		
	}
}
