/*
 * Builds and drives one row of the present box list from an API.PresentData. SetData resolves the
 * reward to a master unit, fitment or material record, or to a fixed currency icon. It then fills
 * the child icon and labels and stores the text for each subtab through SetText. ChangeData runs
 * whenever the Get, Eat or Disassembly subtab is chosen: it lays out the text label from
 * mainText_, then sets the action button's sprite, color, collider and check mark through
 * SetChangeSubTabButton and SetButton, keeping buttonState_ and nowGetType_ current. TapCheckBox
 * and TapGetButton pass input on to the CmpPresentBoxSceneMain found at RootObject/Script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpPresentItem : MonoBehaviour
{
	public GameObject check_;

	public UIButton uiButton_GetButton_;

	public UISprite uiSprite_GetButton_;

	private API.PresentData presentData_;

	/// <summary>
	/// Message shown for each subtab, filled by SetText. ChangeData indexes it directly, so SetText
	/// must run before ChangeData, or the lookup throws.
	/// </summary>
	private Dictionary<PresentBoxData.SubTab, string> mainText_;

	private DateTime timeLimit_;

	/// <summary>
	/// Subtab last passed to ChangeData; TapCheckBox and TapGetButton act on this tab.
	/// </summary>
	private PresentBoxData.SubTab nowGetType_;

	/// <summary>
	/// True when the Eat text lists power names; ChangeData then draws the Eat text in
	/// MainTextPowerColor_.
	/// </summary>
	private bool eatFlag_;

	private CmpPresentItemIcon cmpIcon_;

	private Sprite icoSprite_;

	private Sprite frontSprite_;

	private Sprite pieceSprite_;

	private Sprite typeSprite_;

	/// <summary>
	/// Current state of the get button as last set by SetButton; SetChangeSubTabButton and
	/// TapCheckBox read it to tell disabled states from selectable ones.
	/// </summary>
	private CmpPresentItem.ButtonState buttonState_;

	private readonly Color MainTextNormalColor_ = new Color(0.99215686f, 0.9843137f, 0.8627451f, 1f);

	private readonly Color MainTextPowerColor_ = new Color(0.89411765f, 0.42352942f, 0.039215688f, 1f);

	public API.PresentData presentData
	{
		get
		{
			return this.presentData_;
		}
	}

	public DateTime timeLimit
	{
		get
		{
			return this.timeLimit_;
		}
	}

	public Sprite icoSprite
	{
		get
		{
			return this.icoSprite_;
		}
	}

	public Sprite typeSprite
	{
		get
		{
			return this.typeSprite_;
		}
	}

	public Sprite frontSprite
	{
		get
		{
			return this.frontSprite_;
		}
	}

	public Sprite pieceSprite
	{
		get
		{
			return this.pieceSprite_;
		}
	}

	/// <summary>
	/// Fills the row for one present and must be called before ChangeData or the tap handlers. For
	/// a unit, text, text2 and text3 become the icon path, the icon detail and the name label, and
	/// the subtab texts come from the unit's scrap and dismantle data. Other rewards use a fixed
	/// icon part and name, or fields of the master record. The sprite name is only applied when
	/// _sprite is null. Already output presents switch to a read-only history layout.
	/// </summary>
	public void SetData(API.PresentData _present, Sprite _sprite, Sprite _frontSprite = null, UIAtlas _atlas = null)
	{
		string text = string.Empty;
		string text2 = string.Empty;
		string text3 = string.Empty;
		this.icoSprite_ = _sprite;
		this.presentData_ = _present;
		// Cached once here; the unit and shared tail branches both draw through this icon.
		this.cmpIcon_ = base.transform.FindChild("PresentIcon").GetComponent<CmpPresentItemIcon>();
		// Units need master data, sprites and dismantle materials; every other reward type only
		// needs an icon and a name.
		if (_present.reward_.type_ == RewardData.TYPE.Unit)
		{
			text = "Image/Sprite/Unit/Icon/";
			MasterUnitData masterUnitData = this.masterUnitData();
			if (masterUnitData != null)
			{
				text += masterUnitData.imgName_;
				text2 = masterUnitData.name_;
				text3 = masterUnitData.name_;
			}
			else
			{
				// An id missing from the unit table leaves the name and icon path empty, and the
				// row still renders.
				text = string.Empty;
				text2 = string.Empty;
				text3 = string.Empty;
			}
			string normalMessage = this.GetNormalMessage();
			string powerMessage = this.GetPowerMessage(masterUnitData);
			// Only units with scrap_flag_ set can be eaten. An empty power list means eating
			// yields no points, and eatFlag_ stays false.
			if (masterUnitData != null && masterUnitData.scrap_flag_)
			{
				if (powerMessage.Length != 0)
				{
					this.SetText(normalMessage, powerMessage, string.Empty, true);
				}
				else
				{
					this.SetText(normalMessage, "\n獲得ポイントはありません", string.Empty, false);
				}
			}
			else
			{
				this.SetText(normalMessage, "\nこのユニットは食べられません", string.Empty, false);
			}
			// Loaded once and cloned once per dismantle material.
			GameObject original = Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/PresentIcon");
			int num = 0;
			if (masterUnitData != null && masterUnitData.scrap_flag_)
			{
				if (masterUnitData.dismantleData_ != null)
				{
					num = masterUnitData.dismantleData_.Length;
					// Each dismantle material gets its own 75-unit icon in the Material grid. The
					// 4-argument SetData leaves the count at 0, so no count label shows.
					// Reposition lays out the new children.
					UIGrid component = base.transform.FindChild("MainFrame/Material/Grid").GetComponent<UIGrid>();
					for (int i = 0; i < num; i++)
					{
						GameObject gameObject = NGUITools.AddChild(component.gameObject, original);
						CmpPresentItemIcon component2 = gameObject.GetComponent<CmpPresentItemIcon>();
						component2.SetItemData(_atlas, masterUnitData.dismantleData_[i].material_.iconPartsName_);
						component2.SetData(null, masterUnitData.dismantleData_[i].material_.name_, 75f, null);
					}
					component.GetComponent<UIGrid>().Reposition();
				}
				else if (masterUnitData.dismantleData_ == null && this.mainText_[PresentBoxData.SubTab.Disassembly].Length == 0)
				{
					this.mainText_[PresentBoxData.SubTab.Disassembly] = "\n獲得素材はありません";
				}
			}
			else
			{
				this.mainText_[PresentBoxData.SubTab.Disassembly] = "\nこのユニットは解体できません";
			}
			UnitOptionAsset unitOptionAsset = null;
			// The unit option asset comes from whichever scene controller is present: the present
			// box scene or the history scene.
			GameObject gameObject2 = GameObject.Find("RootObject/Script");
			CmpPresentBoxSceneMain component3 = gameObject2.GetComponent<CmpPresentBoxSceneMain>();
			if (component3 != null)
			{
				unitOptionAsset = component3.unitOptionAsset;
			}
			else
			{
				CmpPresentBoxHistorySceneMain component4 = gameObject2.GetComponent<CmpPresentBoxHistorySceneMain>();
				if (component4 != null)
				{
					unitOptionAsset = component4.unitOptionAsset;
				}
			}
			// Sprites are only resolved for a known unit. SetUnitData is called either way, so the
			// icon also learns when the unit is null.
			if (masterUnitData != null)
			{
				this.pieceSprite_ = unitOptionAsset.GetUnitKoma(masterUnitData.rarity_);
				this.typeSprite_ = unitOptionAsset.GetIcon(masterUnitData.unitType_);
				this.frontSprite_ = _frontSprite;
			}
			this.cmpIcon_.SetUnitData(masterUnitData, this.typeSprite_, this.frontSprite_, this.pieceSprite_);
		}
		else
		{
			switch (_present.reward_.type_)
			{
			case RewardData.TYPE.Stone:
				text = "icon_parts4";
				text2 = "精霊石";
				text3 = text2;
				break;
			case RewardData.TYPE.Gold:
				text = "icon_parts3";
				text2 = "ゴルド";
				text3 = text2;
				break;
			case RewardData.TYPE.Food:
				text = "icon_parts2";
				text2 = "食糧";
				text3 = text2;
				break;
			case RewardData.TYPE.Fitment:
			{
				MasterFitmentData masterFitmentData = this.masterFitmentData();
				if (masterFitmentData != null)
				{
					text = MasterFitmentData.GetFitmentIconParts(masterFitmentData);
					text2 = masterFitmentData.name_;
					text3 = text2;
				}
				break;
			}
			case RewardData.TYPE.Material:
			{
				MasterMaterialData masterMaterialData = this.masterMaterialData();
				if (masterMaterialData != null)
				{
					text = masterMaterialData.iconPartsName_;
					text2 = masterMaterialData.name_;
					text3 = text2;
				}
				break;
			}
			case RewardData.TYPE.FriendPoint:
				text = "icon_parts5";
				text2 = "友軍ポイント";
				text3 = text2;
				break;
			case RewardData.TYPE.ConstructionMaterial:
				text = "icon_parts7";
				text2 = "建設資材";
				text3 = text2;
				break;
			}
			// Non-unit rewards have nothing to eat or dismantle, so those texts are empty and
			// eatFlag_ is true.
			this.SetText(this.GetNormalMessage(), string.Empty, string.Empty, true);
		}
		if (this.icoSprite_ == null)
		{
			this.cmpIcon_.SetItemData(_atlas, text);
		}
		// Units pass a count of 0, which makes the icon hide its count label. Other rewards show
		// their volume, for example 500 gold as ×500. The icon size is 130, and the present's
		// color_ is passed as the attribute array.
		this.cmpIcon_.SetData(this.icoSprite_, text2, 130f, (_present.reward_.type_ != RewardData.TYPE.Unit) ? _present.reward_.volume_ : 0, _present.color_);
		// A present that has not yet been output keeps its action UI and hides the history label.
		if (this.presentData_.outputType_ == API.PresentData.OutputType.NOT_OUTPUT)
		{
			base.transform.FindChild("MainFrame/Common/HistoryText").gameObject.SetActive(false);
		}
		else
		{
			string text4 = "受取";
			switch (this.presentData_.outputType_)
			{
			case API.PresentData.OutputType.SCRAP:
				text4 = "解体";
				break;
			case API.PresentData.OutputType.EAT:
				text4 = "食べる";
				break;
			default:
				text4 = "受取";
				break;
			}
			// History rows show the output kind in parentheses. The material panel, get frame,
			// button and checkbox are hidden, and the Get text is shown through ChangeData without
			// the limit state.
			base.transform.FindChild("MainFrame/Common/HistoryText").GetComponent<UILabel>().text = "(" + text4 + ")";
			base.transform.FindChild("MainFrame/Material").gameObject.SetActive(false);
			base.transform.FindChild("MainFrame/GetFrame").gameObject.SetActive(false);
			base.transform.FindChild("MainFrame/Common/GetButton").gameObject.SetActive(false);
			base.transform.FindChild("MainFrame/Common/CheckBox").gameObject.SetActive(false);
			this.ChangeData(PresentBoxData.SubTab.Get, false);
		}
		base.transform.FindChild("TopFrame/Name").GetComponent<UILabel>().text = text3;
		string text5 = string.Empty;
		// An output time is shown when one exists; otherwise the row shows the deadline.
		if (_present.time_output_ != null && _present.time_output_.Length > 0)
		{
			text5 = _present.time_output_;
		}
		else
		{
			text5 = _present.time_limit_;
		}
		base.transform.FindChild("TopFrame/Time").GetComponent<UILabel>().text = text5;
	}

	/// <summary>
	/// Replaces all three subtab texts at once. Any text written into mainText_ before this call is
	/// lost, so later edits must come after it.
	/// </summary>
	public void SetText(string _getText, string _eatText, string _disText, bool _eatFlag)
	{
		this.mainText_ = new Dictionary<PresentBoxData.SubTab, string>();
		this.mainText_[PresentBoxData.SubTab.Get] = _getText;
		this.mainText_[PresentBoxData.SubTab.Eat] = _eatText;
		this.mainText_[PresentBoxData.SubTab.Disassembly] = _disText;
		this.eatFlag_ = _eatFlag;
	}

	/// <summary>
	/// Applies one button state. Only Get enables the collider and shows the check mark. NotGet and
	/// Limit use their own sprites, and NotCheck keeps the tab's sprite but greys it.
	/// </summary>
	private void SetButton(PresentBoxData.SubTab _subTab, CmpPresentItem.ButtonState _state)
	{
		Color color = Color.white;
		GameObject gameObject = base.transform.FindChild("MainFrame/Common/GetButton").gameObject;
		if (_state == CmpPresentItem.ButtonState.Get)
		{
			BoxCollider component = gameObject.GetComponent<BoxCollider>();
			component.enabled = true;
			this.uiSprite_GetButton_.spriteName = this.GetButtonSpriteName(_subTab);
			this.buttonState_ = CmpPresentItem.ButtonState.Get;
			color = Color.white;
			this.check_.SetActive(true);
		}
		else
		{
			BoxCollider component2 = gameObject.GetComponent<BoxCollider>();
			component2.enabled = false;
			if (_state == CmpPresentItem.ButtonState.NotGet)
			{
				this.uiSprite_GetButton_.spriteName = "button8";
				color = Color.white;
			}
			else if (_state == CmpPresentItem.ButtonState.Limit)
			{
				this.uiSprite_GetButton_.spriteName = "button12";
				color = Color.white;
			}
			else
			{
				this.uiSprite_GetButton_.spriteName = this.GetButtonSpriteName(_subTab);
				color = Color.gray;
			}
			this.buttonState_ = _state;
			this.check_.SetActive(false);
		}
		this.uiSprite_GetButton_.color = color;
		// Copied into the UIButton's normal sprite so that the button's own state changes do not
		// bring back an old sprite.
		this.uiButton_GetButton_.normalSprite = this.uiSprite_GetButton_.spriteName;
	}

	/// <summary>
	/// Maps a subtab to its button sprite. An unlisted subtab gives an empty name.
	/// </summary>
	private string GetButtonSpriteName(PresentBoxData.SubTab _subTab)
	{
		string result = string.Empty;
		switch (_subTab)
		{
		case PresentBoxData.SubTab.Get:
			result = "button7";
			break;
		case PresentBoxData.SubTab.Eat:
			result = "button11";
			break;
		case PresentBoxData.SubTab.Disassembly:
			result = "button10";
			break;
		}
		return result;
	}

	/// <summary>
	/// Chooses the button state for a subtab. The Get tab with _max set becomes Limit. The Get tab,
	/// or a tab on a scrappable unit, becomes Get or NotCheck by the check mark. Any other case
	/// becomes NotGet.
	/// </summary>
	private void SetChangeSubTabButton(PresentBoxData.SubTab _tapButton, bool _max)
	{
		CmpPresentItem.ButtonState state = CmpPresentItem.ButtonState.Get;
		// Looked up by reward id for every reward type; a non-unit reward normally finds no entry
		// and falls to NotGet on the Eat and Disassembly tabs.
		MasterUnitData masterUnitData = this.masterUnitData();
		if (_tapButton == PresentBoxData.SubTab.Get || (masterUnitData != null && masterUnitData.scrap_flag_))
		{
			if (_tapButton == PresentBoxData.SubTab.Get && _max)
			{
				state = CmpPresentItem.ButtonState.Limit;
			}
			else if (this.check_.activeInHierarchy)
			{
				state = CmpPresentItem.ButtonState.Get;
			}
			else
			{
				state = CmpPresentItem.ButtonState.NotCheck;
			}
		}
		else
		{
			state = CmpPresentItem.ButtonState.NotGet;
		}
		// Leaving a disabled state resets the button to Get, so the check mark turns back on.
		// Without this, check_ stays hidden from the earlier SetButton call and the row would read
		// NotCheck. For example, moving from a NotGet Eat tab back to Get yields Get.
		if (state != CmpPresentItem.ButtonState.NotGet && state != CmpPresentItem.ButtonState.Limit && (this.buttonState_ == CmpPresentItem.ButtonState.NotGet || this.buttonState_ == CmpPresentItem.ButtonState.Limit))
		{
			state = CmpPresentItem.ButtonState.Get;
		}
		this.SetButton(_tapButton, state);
	}

	/// <summary>
	/// Shows one subtab. On the Get tab the label sits at x -275 with width 375. On Eat and
	/// Disassembly it sits at x -215 with width 315, next to the get frame or material grid, so in
	/// both layouts x plus width equals 100. The button state is recomputed afterwards.
	/// </summary>
	public void ChangeData(PresentBoxData.SubTab _tapButton, bool _max)
	{
		UILabel component = base.transform.FindChild("MainFrame/Common/Text").GetComponent<UILabel>();
		switch (_tapButton)
		{
		case PresentBoxData.SubTab.Get:
			base.transform.FindChild("MainFrame/Material").gameObject.SetActive(false);
			base.transform.FindChild("MainFrame/GetFrame").gameObject.SetActive(false);
			component.gameObject.transform.localPosition = new Vector3(-275f, component.gameObject.transform.localPosition.y, 0f);
			component.SetDimensions(375, 64);
			component.color = this.MainTextNormalColor_;
			component.text = this.mainText_[PresentBoxData.SubTab.Get];
			break;
		case PresentBoxData.SubTab.Eat:
			base.transform.FindChild("MainFrame/Material").gameObject.SetActive(false);
			base.transform.FindChild("MainFrame/GetFrame").gameObject.SetActive(true);
			component.gameObject.transform.localPosition = new Vector3(-215f, component.gameObject.transform.localPosition.y, 0f);
			component.SetDimensions(315, 64);
			component.text = this.mainText_[PresentBoxData.SubTab.Eat];
			if (this.eatFlag_)
			{
				component.color = this.MainTextPowerColor_;
			}
			else
			{
				component.color = this.MainTextNormalColor_;
			}
			break;
		case PresentBoxData.SubTab.Disassembly:
			base.transform.FindChild("MainFrame/Material").gameObject.SetActive(true);
			base.transform.FindChild("MainFrame/GetFrame").gameObject.SetActive(false);
			component.gameObject.transform.localPosition = new Vector3(-215f, component.gameObject.transform.localPosition.y, 0f);
			component.SetDimensions(315, 64);
			if (this.mainText_[PresentBoxData.SubTab.Disassembly].Length != 0)
			{
				component.text = this.mainText_[PresentBoxData.SubTab.Disassembly];
				component.color = this.MainTextNormalColor_;
			}
			else
			{
				// An empty Disassembly text leaves the label color as it was.
				component.text = string.Empty;
			}
			break;
		}
		this.SetChangeSubTabButton(_tapButton, _max);
		// Stored after SetChangeSubTabButton, which works from the argument rather than this
		// field.
		this.nowGetType_ = _tapButton;
	}

	/// <summary>
	/// Toggles the check mark, except while the button is NotGet or Limit. The button then follows
	/// the check mark: NotCheck when it is hidden, Get when it is shown. The scene controller is
	/// told afterwards so it can update its bulk button.
	/// </summary>
	public void TapCheckBox(bool _sound = true)
	{
		if (this.buttonState_ != CmpPresentItem.ButtonState.NotGet && this.buttonState_ != CmpPresentItem.ButtonState.Limit)
		{
			if (_sound)
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON), 1f);
			}
			this.check_.SetActive(!this.check_.activeInHierarchy);
			if (!this.check_.activeSelf)
			{
				this.SetButton(this.nowGetType_, CmpPresentItem.ButtonState.NotCheck);
			}
			else
			{
				this.SetButton(this.nowGetType_, CmpPresentItem.ButtonState.Get);
			}
			CmpPresentBoxSceneMain component = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();
			if (component != null)
			{
				component.CheckAllItemSetButton();
			}
		}
	}

	/// <summary>
	/// In the Other top tab the present is output at once through the scene's coroutine. Otherwise
	/// a confirmation window opens: the get window on the Get subtab, or the eat window on Eat or
	/// Disassembly, with the flag true only for Eat. Icon scrolling is then disabled. Without a
	/// CmpPresentBoxSceneMain, only a sound plays.
	/// </summary>
	public void TapGetButton()
	{
		CmpPresentBoxSceneMain component = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();
		if (component != null)
		{
			if (component.nowTopTab == PresentBoxData.TopTab.Other)
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GET_REWARD), 1f);
				base.StartCoroutine(component._OutputPresent(null, new CmpPresentItem[]
				{
					this
				}, false));
			}
			else
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
				if (this.nowGetType_ == PresentBoxData.SubTab.Get)
				{
					GameObject go = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/GetConfirmationWindow"));
					CmpPresentBoxGetConfirmationWindow component2 = go.GetComponent<CmpPresentBoxGetConfirmationWindow>();
					component2.gameObject.SetActive(true);
					component2.SetData(this, component.unitOptionAsset);
					component2.Open();
				}
				else
				{
					GameObject go2 = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/EatConfirmationWindow"));
					CmpPresentBoxEatConfirmationWindow component3 = go2.GetComponent<CmpPresentBoxEatConfirmationWindow>();
					component3.gameObject.SetActive(true);
					if (this.nowGetType_ == PresentBoxData.SubTab.Eat)
					{
						component3.SetData(this, true, component.unitOptionAsset, component.materialAtlas);
					}
					if (this.nowGetType_ == PresentBoxData.SubTab.Disassembly)
					{
						component3.SetData(this, false, component.unitOptionAsset, component.materialAtlas);
					}
					component3.Open();
				}
			}
			component.SetTouchMainScrollIcon(false);
		}
		else
		{
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GET_REWARD), 1f);
		}
	}

	/// <summary>
	/// Builds a list of the distinct power names found in the unit's dismantle materials, two names
	/// per line. Each name is taken once, when its value in the material's power_ is above zero.
	/// The separator written after the last name is then removed: " / " after an odd count, a
	/// newline after an even count. For example, names A and B give "A / B\n", trimmed to "A / B".
	/// Returns empty for a null unit or no dismantle data.
	/// </summary>
	public string GetPowerMessage(MasterUnitData unit)
	{
		ArrayList arrayList = new ArrayList();
		string text = string.Empty;
		int num = 0;
		if (unit != null && unit.dismantleData_ != null)
		{
			for (int i = 0; i < unit.dismantleData_.Length; i++)
			{
				MasterMaterialData.LoadTable();
				foreach (int current in MasterMaterialData.TABLE_POWER.Keys)
				{
					if (unit.dismantleData_[i].material_.power_.ContainsKey(current))
					{
						if (unit.dismantleData_[i].material_.power_[current] > 0)
						{
							if (!arrayList.Contains(MasterMaterialData.TABLE_POWER[current]))
							{
								text += MasterMaterialData.TABLE_POWER[current];
								if (num % 2 == 0)
								{
									text += " / ";
								}
								else
								{
									text += "\n";
								}
								num++;
								arrayList.Add(MasterMaterialData.TABLE_POWER[current]);
							}
						}
					}
				}
			}
			if (text.Length != 0)
			{
				if (num % 2 == 0)
				{
					text = text.Remove(text.Length - 1);
				}
				else
				{
					text = text.Remove(text.Length - 3);
				}
			}
		}
		arrayList.Clear();
		arrayList = null;
		return text;
	}

	/// <summary>
	/// Uses the present's own message when one is set. Otherwise it picks a fixed text by
	/// fromType_, which stays empty for an unlisted type. In both cases a newline and time_get_ are
	/// appended. Returns empty when no present is set.
	/// </summary>
	private string GetNormalMessage()
	{
		string text = string.Empty;
		if (this.presentData_ != null)
		{
			if (this.presentData_.message_ != null && this.presentData_.message_.Length != 0)
			{
				text = this.presentData_.message_;
			}
			else
			{
				switch (this.presentData_.fromType_)
				{
				case API.PresentData.FromType.GACHA:
					text = "ガチャで獲得したユニットです";
					break;
				case API.PresentData.FromType.MISSION:
					text = "ミッションのクリア報酬です";
					break;
				case API.PresentData.FromType.HUNT:
					text = "狩りのドロップ報酬です";
					break;
				case API.PresentData.FromType.SINRYAKU:
					text = "大戦の強敵討伐報酬です";
					break;
				case API.PresentData.FromType.LOGIN:
					text = "ログインボーナス報酬です";
					break;
				case API.PresentData.FromType.SERIAL_CODE:
					text = "シリアルコード入力特典です";
					break;
				case API.PresentData.FromType.ARENA:
					text = "狩りで獲得した報酬です";
					break;
				case API.PresentData.FromType.MIX:
					text = "ユニット配合で獲得したユニットです";
					break;
				case API.PresentData.FromType.GUERRILLA:
					text = "大戦のフェーズランキング報酬です";
					break;
				case API.PresentData.FromType.GUERRILLA_RANK:
					text = "大戦の総合ランキング報酬です";
					break;
				case API.PresentData.FromType.GUERRILLA_TOTAL:
					text = "大戦の勝ち点到達報酬です";
					break;
				}
			}
			text = text + "\n" + this.presentData_.time_get_;
		}
		return text;
	}

	/// <summary>
	/// Returns the unit master record whose id matches the reward id, or null. presentData_ must
	/// already be set by SetData. The same pattern follows for materials and fitments.
	/// </summary>
	public MasterUnitData masterUnitData()
	{
		Dictionary<int, MasterUnitData> dictionary = MasterUnitData.Load();
		if (dictionary.ContainsKey(this.presentData_.reward_.id_))
		{
			return dictionary[this.presentData_.reward_.id_];
		}
		return null;
	}

	public MasterMaterialData masterMaterialData()
	{
		Dictionary<int, MasterMaterialData> dictionary = MasterMaterialData.Load();
		if (dictionary.ContainsKey(this.presentData_.reward_.id_))
		{
			return dictionary[this.presentData_.reward_.id_];
		}
		return null;
	}

	public MasterFitmentData masterFitmentData()
	{
		Dictionary<int, MasterFitmentData> dictionary = MasterFitmentData.Load();
		if (dictionary.ContainsKey(this.presentData_.reward_.id_))
		{
			return dictionary[this.presentData_.reward_.id_];
		}
		return null;
	}

	private enum ButtonState
	{
		Get,
		NotCheck,
		NotGet,
		Limit
	}
}
