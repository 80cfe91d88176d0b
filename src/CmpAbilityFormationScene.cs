/*
 * Runs the ability formation screen: it loads the player's abilities from the server, fills the
 * scrollable ability list, builds the ten formation slots, and saves the chosen slots back to the
 * server. Startup runs _First inside _Connect under a loading dialog. _First waits for the
 * owned-ability request, then for the scroll view's icon assets, then for the slot data, before
 * refreshing. Touch handlers on slots and list items call back through the static cmpMain_ to
 * drag, swap, clear or show details. An optional guided tutorial limits input by stepping through
 * AbilitySet, Enter and End.
 */
using System.Collections;
using System.Collections.Generic;
using API;
using Dialog;
using UnityEngine;

public class CmpAbilityFormationScene : CmpBaseScene
{
	public delegate IEnumerator ConnectDelegate();

	public delegate void FinishedDelegate();

	public delegate void LoadEndGetAbility(AllInOnePartyAbilityData[] _abilities);

	/// <summary>
	/// Tutorial steps advance by adding one to the value, so the declared order is the order the
	/// tutorial follows.
	/// </summary>
	private enum TutorialScene
	{
		AbilitySet,
		Enter,
		End
	}

	/// <summary>
	/// Set in _Awake so slot and list items can reach this scene without a reference of their own.
	/// </summary>
	public static CmpAbilityFormationScene cmpMain_;

	public CmpFooterMenu cmpFooter_;

	public CmpAbilityScrollView scrollView_;

	public CmpAbilityMyFormation cmpMyFormation_;

	public GameObject objGetAbility_;

	public GameObject dataWindow_;

	private GameObject objWindow_;

	private UI2DSprite sprite_AbilityIcon_;

	private UISprite sprite_BackColor_;

	/// <summary>
	/// Ability last shown in the data window; TapDatail opens the info window for it.
	/// </summary>
	private AllInOnePartyAbilityData datailAbility_;

	/// <summary>
	/// Icon atlas taken from the scroll view once its list is built; every icon lookup on this
	/// screen goes through it.
	/// </summary>
	private SpriteAsset abilityIconAssets_;

	private float actionStartTime_;

	/// <summary>
	/// While true, _Update runs the pop-in scale of the dragged icon.
	/// </summary>
	private bool getAbilitySize_;

	public BoxCollider[] tutorialOffButton_;

	private BoxCollider okButton_;

	private UIDragScrollView dragScrollView_;

	private CmpMoveCursorOnlyEffect cmpHand_tutorial_;

	public GameObject objTutorial_;

	private GameObject objTutorial_AbilitySet_;

	private GameObject objTutorial_Enter_;

	private bool tutorialFlag_;

	private TutorialScene tutorialScene_;

	public UI2DSprite sprite_AbilityIcon
	{
		get
		{
			return sprite_AbilityIcon_;
		}
		set
		{
			sprite_AbilityIcon_ = value;
		}
	}

	public override void _Awake()
	{
		// Must run before any slot or list item takes a touch, because they call back through this
		// static.
		cmpMain_ = this;
		sprite_AbilityIcon_ = objGetAbility_.transform.FindChild("Back/GetAbility").GetComponent<UI2DSprite>();
		sprite_BackColor_ = objGetAbility_.transform.FindChild("Back").GetComponent<UISprite>();
	}

	public override void _OnDestroy()
	{
		abilityIconAssets_ = null;
	}

	public override void _Start()
	{
		cmpFooter_.SetFormationFooter(TapOkButton, TapBackButton);
		IntentManager instance = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = instance.getIntent("AbilityFormation");
		if (intent == null)
		{
			intent = new IntentManager.Intent();
			instance.putIntent("AbilityFormation", intent);
			intent = instance.getIntent("AbilityFormation");
		}
		else
		{
			// The tutorial flag is read only when another scene has already stored the intent; a
			// newly created intent leaves it false.
			tutorialFlag_ = intent.getBool("TutorialFlag");
		}
		if (tutorialFlag_)
		{
			// Started before the data loads, so the OK button, extra buttons and dragging are
			// locked before the list appears.
			StartTutorial();
		}
		Connect(_First, null);
	}

	public void Connect(ConnectDelegate _load, FinishedDelegate _finished)
	{
		StartCoroutine(_Connect(_load, _finished));
	}

	/// <summary>
	/// Shows the loading dialog, runs the given load coroutine to completion, then dismisses the
	/// dialog and invokes the optional callback.
	/// </summary>
	public IEnumerator _Connect(ConnectDelegate _load, FinishedDelegate _finished)
	{
		ShowLoadingDialog();
		yield return 0;
		bool isConnectFin = false;
		yield return StartCoroutine(_load());
		isConnectFin = true;
		while (!isConnectFin)
		{
			yield return 0;
		}
		yield return 0;
		DismissLoadingDialgog();
		if (_finished != null)
		{
			_finished();
		}
	}

	/// <summary>
	/// Builds the list in master order: owned abilities come first, and the unowned ones are
	/// appended after them as CLOSED, outside the tutorial only. The method then waits for the
	/// scroll view to report its icon atlas, fills the formation slots from the server, and
	/// refreshes both views.
	/// </summary>
	private IEnumerator _First()
	{
		getAbilitySize_ = false;
		yield return 0;
		bool res = false;
		CmpTouchManager.SetTouchable(true);
		AllInOnePartyAbilityData[] allAbilityList = null;
		AllInOnePartyAbilityData[] getAbilities = null;
		StartCoroutine(_LoadGetAbility(delegate(AllInOnePartyAbilityData[] _abilities)
		{
			getAbilities = _abilities;
			res = true;
		}));
		// res is reused below as the second wait flag, so it is reset after the owned abilities
		// arrive.
		while (!res)
		{
			yield return 0;
		}
		res = false;
		ArrayList abilityList = new ArrayList();
		Dictionary<int, MasterPartyAbilityData> masterAbility = MasterPartyAbilityData.Load();
		ArrayList ids = new ArrayList();
		foreach (MasterPartyAbilityData ability in masterAbility.Values)
		{
			bool isGot = false;
			// Matches the owned entries to the master by id; a master id with no owned entry goes
			// into ids so a placeholder can be built for it.
			for (int i = 0; i < getAbilities.Length; i++)
			{
				if (getAbilities[i] != null && ability.id_ == getAbilities[i].master_.id_)
				{
					abilityList.Add(getAbilities[i]);
					isGot = true;
					break;
				}
			}
			if (!isGot)
			{
				ids.Add(ability.id_);
			}
		}
		// During the tutorial the unowned placeholders are left out, so the list holds only owned
		// abilities.
		if (!tutorialFlag_)
		{
			AllInOnePartyAbilityData[] data = AllInOnePartyAbilityData.Parse(CommonUtility.ListToArray<int>(ids));
			for (int j = 0; j < data.Length; j++)
			{
				data[j].status_ = AbilityParam.ABILITY_STATUS.CLOSED;
				abilityList.Add(data[j]);
			}
		}
		ids.Clear();
		ids = null;
		allAbilityList = CommonUtility.ListToArray<AllInOnePartyAbilityData>(abilityList);
		scrollView_.MakeList(allAbilityList);
		// Registered after MakeList; the wait loop below relies on the scroll view calling this to
		// supply abilityIconAssets_.
		scrollView_.ScrollSeted = delegate
		{
			abilityIconAssets_ = scrollView_.abilityIconAssets;
			res = true;
		};
		abilityList.Clear();
		abilityList = null;
		scrollView_.delegate_ = delegate
		{
			Renewal();
		};
		while (!res)
		{
			yield return 0;
		}
		yield return 0;
		// Slot icons need abilityIconAssets_, so this can only run after the wait above.
		yield return StartCoroutine(cmpMyFormation_._SetHuntingAbility(this, abilityIconAssets_, allAbilityList));
		scrollView_.cmpAbilityFormationScene = this;
		scrollView_.UpdateList();
		yield return 0;
		Renewal();
	}

	public override void _Update()
	{
		if (getAbilitySize_)
		{
			// Scales from 1 to 1.4 over 0.08 seconds, using the time before this frame is added;
			// at 0.04 s the scale is 1.2.
			float scale = Mathf.Lerp(1f, 1.4f, actionStartTime_ / 0.08f);
			actionStartTime_ += Time.deltaTime;
			if (actionStartTime_ >= 0.08f)
			{
				getAbilitySize_ = false;
			}
			objGetAbility_.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}

	/// <summary>
	/// Fetches the owned abilities and hands them to _load once the request succeeds. If the user
	/// picks the positive button on the error dialog, a new load starts and delivers its result to
	/// the same callback.
	/// </summary>
	public IEnumerator _LoadGetAbility(LoadEndGetAbility _load)
	{
		bool res = false;
		AllInOnePartyAbilityData[] getAbilities = null;
		Singleton<Connector>.instance.GetAbilities_server(delegate(Response _res)
		{
			if (_res.isSuccess())
			{
				getAbilities = AllInOnePartyAbilityData.Parse(_res.ReadAbilities(true));
				res = true;
			}
			else
			{
				TraceLogUtility.Log("GetAbilities: error");
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						ShowLoadingDialog();
						StartCoroutine(_LoadGetAbility(_load));
					}
				}, false);
			}
		});
		while (!res)
		{
			yield return 0;
		}
		_load(getAbilities);
	}

	/// <summary>
	/// Converts the touch to local units by multiplying by 100 and tests it against each 108 by 90
	/// slot box. For example, a slot at (432, 209) and a touch at (4.3, 2.1), which becomes (430,
	/// 210), give that slot's index. The method returns 10 when the touch lands on the list
	/// background below the data window strip, and -1 when it hits neither.
	/// </summary>
	public int HitCheck(Vector3 _touchPos)
	{
		Vector3 touchPos = new Vector3(_touchPos.x * 100f, _touchPos.y * 100f, _touchPos.z);
		Vector2 itemSize = new Vector2(108.00001f, 90f);
		CmpAbilityMyFormationItem[] items = cmpMyFormation_.abilityMyFormationItem;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].transform.localPosition.x + itemSize.x / 2f > touchPos.x && items[i].transform.localPosition.x - itemSize.x / 2f < touchPos.x && items[i].transform.localPosition.y + itemSize.y / 2f > touchPos.y && items[i].transform.localPosition.y - itemSize.y / 2f < touchPos.y)
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.SETUP));
				return i;
			}
		}
		GameObject bg = scrollView_.transform.FindChild("bg").gameObject;
		Vector3 bgPos = bg.transform.localPosition;
		Vector2 bgSize = new Vector2(bg.GetComponent<UISprite>().width, bg.GetComponent<UISprite>().height);
		float windowHeight = dataWindow_.transform.FindChild("BG").GetComponent<UISprite>().height + 10f;
		// The top edge of the background is lowered by the data window height plus 10, so a drop
		// onto the data window does not count as a drop onto the list.
		if (bgPos.x + bgSize.x / 2f > touchPos.x && bgPos.x - bgSize.x / 2f < touchPos.x && bgPos.y + (bgSize.y / 2f - windowHeight) > touchPos.y && bgPos.y - bgSize.y / 2f < touchPos.y)
		{
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.CANCEL_CLOSE));
			return 10;
		}
		return -1;
	}

	public void ChangeAbilityMyFormation(int _hitNumber, int _touchNumber)
	{
		// 10 is the drop-on-list code from HitCheck, so only a real slot index leads to a swap of
		// the two slots' data.
		if (_hitNumber >= 0 && _hitNumber < 10)
		{
			CmpAbilityMyFormationItem hitItem = cmpMyFormation_.abilityMyFormationItem[_hitNumber];
			CmpAbilityMyFormationItem touchItem = cmpMyFormation_.abilityMyFormationItem[_touchNumber];
			AllInOnePartyAbilityData data = hitItem.data;
			hitItem.data = touchItem.data;
			touchItem.data = data;
			Renewal();
		}
	}

	public void SetAbilityMyFormation(int _number, AllInOnePartyAbilityData _data)
	{
		bool canSet = false;
		// During the tutorial only slot 0 is accepted, and filling it moves the tutorial from
		// AbilitySet to Enter.
		if (NotTouchTutorial())
		{
			if (_number == 0)
			{
				canSet = true;
				tutorialScene_ = (TutorialScene)((int)tutorialScene_ + 1);
				SetTutorialScene();
			}
		}
		else if (_number >= 0 && _number < 10)
		{
			canSet = true;
		}
		if (canSet)
		{
			// A null _data empties the slot; OnTouchUp uses this when a slot is dropped back onto
			// the list.
			cmpMyFormation_.abilityMyFormationItem[_number].data = _data;
			Renewal();
		}
	}

	/// <summary>
	/// For each list item, resets its colour, marks it if it is already in a slot and greys it out
	/// if CLOSED, then redraws the slots. During the tutorial, every item except the first loses
	/// its collider and each item loses its drag-scroll component.
	/// </summary>
	private void Renewal()
	{
		CmpAbilityListItem[] listItems = scrollView_.GetComponentsInChildren<CmpAbilityListItem>();
		for (int i = 0; i < listItems.Length; i++)
		{
			if (listItems[i] != null)
			{
				listItems[i].InitColor();
				if (cmpMyFormation_.CheckSetFomation(listItems[i].data_.master_.id_))
				{
					listItems[i].RenewalFormation();
				}
				if (listItems[i].data_.status_ == AbilityParam.ABILITY_STATUS.CLOSED)
				{
					listItems[i].RenewalClose();
				}
			}
			if (NotTouchTutorial())
			{
				if (i != 0)
				{
					listItems[i].GetComponent<BoxCollider>().Destroy();
				}
				listItems[i].dragScrollView_.Destroy();
			}
		}
		cmpMyFormation_.Renewal(abilityIconAssets_);
	}

	public void SetGetAbility(AllInOnePartyAbilityData _getAbility, Vector3 _touchPos)
	{
		// With no ability, or with an icon the atlas cannot find, the sprite is null, and the
		// branch below hides the dragged icon.
		sprite_AbilityIcon_.sprite2D = ((_getAbility == null) ? null : abilityIconAssets_.GetSprite(_getAbility.master_.icon_img_));
		AbilityParam.ABILITY_CATEGORY category = AbilityParam.ABILITY_CATEGORY.ATTACK;
		if (_getAbility != null)
		{
			category = _getAbility.master_.typeInfo_.category_;
			if (!_getAbility.master_.isActive_)
			{
				category = AbilityParam.ABILITY_CATEGORY.PASSIVE;
			}
		}
		sprite_BackColor_.spriteName = ((_getAbility != null) ? AbilityColor.abilitySpriteName_[category] : string.Empty);
		if (sprite_AbilityIcon_.sprite2D != null)
		{
			objGetAbility_.SetActive(value: true);
			objGetAbility_.transform.localScale = new Vector3(1f, 1f, 1f);
			getAbilitySize_ = true;
			// Places the icon 20 units left of and 30 units above the touch point; a touch at
			// (1.0, 0.5) gives (80, 80).
			objGetAbility_.transform.localPosition = new Vector3(_touchPos.x * 100f - 20f, _touchPos.y * 100f + 30f, _touchPos.z);
			actionStartTime_ = 0f;
		}
		else
		{
			objGetAbility_.SetActive(value: false);
		}
	}

	public void SetDataWindow(AllInOnePartyAbilityData _data)
	{
		if (_data != null)
		{
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON));
			Sprite sprite = abilityIconAssets_.GetSprite(_data.master_.icon_img_);
			dataWindow_.transform.FindChild("BG/Icon").GetComponent<UI2DSprite>().sprite2D = sprite;
			dataWindow_.transform.FindChild("BG/BigText").GetComponent<UILabel>().text = _data.master_.name_;
			dataWindow_.transform.FindChild("BG/Text").GetComponent<UILabel>().text = _data.master_.description_;
			datailAbility_ = _data;
		}
	}

	/// <summary>
	/// Caches the footer OK collider, the list's drag component and the tutorial panels, then
	/// enters the AbilitySet step.
	/// </summary>
	public void StartTutorial()
	{
		tutorialFlag_ = true;
		okButton_ = cmpFooter_.transform.FindChild("ok").GetComponent<BoxCollider>();
		dragScrollView_ = scrollView_.transform.FindChild("draggable").GetComponent<UIDragScrollView>();
		objTutorial_AbilitySet_ = objTutorial_.transform.FindChild("AbilitySet").gameObject;
		objTutorial_Enter_ = objTutorial_.transform.FindChild("Enter").gameObject;
		cmpHand_tutorial_ = objTutorial_AbilitySet_.transform.FindChild("Hand").GetComponent<CmpMoveCursorOnlyEffect>();
		cmpHand_tutorial_.SetMoveObject();
		tutorialScene_ = TutorialScene.AbilitySet;
		SetTutorialScene();
	}

	private void CreateTutorialAdv()
	{
		// When the adventure ends, its callback advances the tutorial by one step.
		CmpAdventureMain cmpAdventureMain = AdventureCall.CallAdventure(GameObject.Find("UI Root"), "9017", this);
		cmpAdventureMain.endDelegate_ = delegate
		{
			tutorialScene_ = (TutorialScene)((int)tutorialScene_ + 1);
			SetTutorialScene();
		};
	}

	private void SetTutorialScene()
	{
		switch (tutorialScene_)
		{
		// Locks the OK button, the listed extra buttons and list dragging, and plays the pointing
		// hand over the first slot.
		case TutorialScene.AbilitySet:
			okButton_.enabled = false;
			if (tutorialOffButton_ != null)
			{
				BoxCollider[] array = tutorialOffButton_;
				foreach (BoxCollider boxCollider in array)
				{
					boxCollider.enabled = false;
				}
			}
			dragScrollView_.enabled = false;
			objTutorial_AbilitySet_.SetActive(value: true);
			cmpHand_tutorial_.Play();
			break;
		// Unlocks OK and sets its colours to white, then swaps the hint panel to the Enter prompt.
		case TutorialScene.Enter:
			okButton_.enabled = true;
			okButton_.GetComponent<UIButton>().defaultColor = Color.white;
			okButton_.GetComponent<UISprite>().color = Color.white;
			objTutorial_AbilitySet_.SetActive(value: false);
			objTutorial_Enter_.SetActive(value: true);
			cmpHand_tutorial_.Stop();
			break;
		// Restores the buttons and dragging, and stores TutorialUnitSet in the shared intent for
		// later scenes.
		case TutorialScene.End:
		{
			if (tutorialOffButton_ != null)
			{
				BoxCollider[] array = tutorialOffButton_;
				foreach (BoxCollider boxCollider2 in array)
				{
					boxCollider2.enabled = true;
				}
			}
			dragScrollView_.enabled = true;
			objTutorial_Enter_.SetActive(value: false);
			IntentManager instance = Singleton<IntentManager>.instance;
			IntentManager.Intent intent = instance.getIntent("AbilityFormation");
			if (intent == null)
			{
				intent = new IntentManager.Intent();
				instance.putIntent("AbilityFormation", intent);
				intent = instance.getIntent("AbilityFormation");
			}
			intent.putBool("TutorialUnitSet", true);
			break;
		}
		}
	}

	/// <summary>
	/// True only while a tutorial is running and has not reached End; most input handlers use this
	/// to ignore touches.
	/// </summary>
	public bool NotTouchTutorial()
	{
		if (tutorialFlag_ && (tutorialScene_ == TutorialScene.AbilitySet || tutorialScene_ == TutorialScene.Enter))
		{
			return true;
		}
		return false;
	}

	public void SetDragPos(Vector3 _touchPos)
	{
		if (sprite_AbilityIcon_.sprite2D != null)
		{
			objGetAbility_.transform.localPosition = new Vector3(_touchPos.x * 100f - 20f, _touchPos.y * 100f + 30f, _touchPos.z);
		}
	}

	public void TapBackButton()
	{
		if (!NotTouchTutorial())
		{
			Singleton<FadeManager>.instance.LoadLevel("HuntingAbilityFormationScene");
		}
	}

	public void TapOkButton()
	{
		// During the tutorial, OK is accepted only at the Enter step; at AbilitySet it is ignored.
		if (NotTouchTutorial() && (!tutorialFlag_ || tutorialScene_ != TutorialScene.Enter))
		{
			return;
		}
		StartCoroutine(_SaveFormation());
	}

	/// <summary>
	/// Advances the tutorial to End before the request, then sends the current deck number and the
	/// ids of the filled slots in slot order. Empty slots are skipped, so slots holding A, empty, B
	/// send just A and B. On success the screen returns to HuntingAbilityFormationScene.
	/// </summary>
	private IEnumerator _SaveFormation()
	{
		ShowLoadingDialog();
		if (tutorialFlag_)
		{
			tutorialScene_ = (TutorialScene)((int)tutorialScene_ + 1);
			SetTutorialScene();
		}
		CmpAbilityMyFormationItem[] abilities = cmpMyFormation_.abilityMyFormationItem;
		int[] id = new int[abilities.Length];
		ArrayList ids = new ArrayList();
		for (int i = 0; i < id.Length; i++)
		{
			AllInOnePartyAbilityData data = abilities[i].data;
			if (data != null)
			{
				id[i] = data.master_.id_;
				ids.Add(data.master_.id_);
			}
		}
		bool isFin = false;
		bool backScreen = false;
		Singleton<Connector>.instance.SetHuntingAbility_server(delegate(Response _res)
		{
			if (_res.isSuccess())
			{
				backScreen = true;
				if (tutorialFlag_)
				{
					TutorialStatusNoApiUpdate();
				}
			}
			else
			{
				TraceLogUtility.Log("SetHunitngAbility: error");
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						// A retry runs the whole save again, including the tutorial step advance.
						StartCoroutine(_SaveFormation());
					}
				}, false);
			}
			isFin = true;
		}, cmpMyFormation_.nowAbilityFormation, CommonUtility.ListToArray<int>(ids));
		while (!isFin)
		{
			yield return 0;
		}
		if (backScreen)
		{
			Singleton<FadeManager>.instance.LoadLevel("HuntingAbilityFormationScene");
		}
		DismissLoadingDialgog();
	}

	public void TapDatail()
	{
		// Works only outside the tutorial and only when the data window is showing an icon. The
		// info window is created once from its prefab and reactivated after that.
		if (!NotTouchTutorial() && !(dataWindow_.transform.FindChild("BG/Icon").GetComponent<UI2DSprite>().sprite2D == null))
		{
			if (objWindow_ == null)
			{
				objWindow_ = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/AbilityCustom/AbilityInfoWindow"));
			}
			else
			{
				objWindow_.SetActive(value: true);
			}
			Sprite spr = abilityIconAssets_.GetSprite(datailAbility_.master_.icon_img_);
			objWindow_.GetComponent<CmpAbilityInfoWindow>().SetData(datailAbility_, cmpMyFormation_.CheckSetFomation(datailAbility_.master_.id_), spr);
		}
	}
}
