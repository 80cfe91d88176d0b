/*
 * Builds, filters and orders the scrollable ability list and runs its sort window. MakeList stores
 * the abilities and loads the icon bundle. Once the bundle has loaded, LoadSort restores the
 * filter switches, one sort target and one direction from saved JSON, and ScrollSeted is raised.
 * UpdateList then drops the filtered abilities, orders the rest by the chosen target and places
 * one list item per ability on a grid. Closing the sort window saves the settings, rebuilds the
 * list and calls delegate_.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpAbilityScrollView : MonoBehaviour
{
	public enum LABEL_SORT
	{
		sort_up,
		sort_down
	}

	public enum LABEL_SORT_TARGET
	{
		target_fomation,
		target_attribute,
		target_mp,
		target_time,
		target_get
	}

	/// <summary>
	/// The enum order sets each switch's character position in the saved "switch" string. Each name
	/// must match a button object under window_sort_.
	/// </summary>
	public enum LABEL_SWITCH
	{
		switch_typ_action,
		switch_typ_passive,
		switch_sta_open,
		switch_sta_closed,
		switch_cat_attack,
		switch_cat_support,
		switch_cat_heal,
		switch_cat_obstruct,
		switch_cat_special,
		switch_att_red,
		switch_att_blue,
		switch_att_purple,
		switch_att_green,
		switch_att_orange,
		switch_att_yellow,
		switch_att_black,
		switch_att_none,
		switch_ran_my,
		switch_ran_only,
		switch_ran_lot,
		switch_ran_all
	}

	/// <summary>
	/// Puts abilities that are in the current formation ahead of the rest by adding the master
	/// table size to the id of each ability that is not set. With 50 master entries, set id 3
	/// scores 3 and unset id 1 scores 51, so id 3 comes first. Without cmpScene_ or master_ it
	/// falls back to plain id order.
	/// </summary>
	public class Sort_Formation : IComparer<AllInOnePartyAbilityData>
	{
		public CmpAbilityScrollView cmpScene_;

		public Dictionary<int, MasterPartyAbilityData> master_;

		public int Compare(AllInOnePartyAbilityData t1, AllInOnePartyAbilityData t2)
		{
			int num = t1.master_.id_ - t2.master_.id_;
			if (cmpScene_ != null && master_ != null)
			{
				int count = master_.Count;
				int num2 = t1.master_.id_ + ((!cmpScene_.cmpAbilityFormationScene.cmpMyFormation_.CheckSetFomation(t1.master_.id_)) ? count : 0);
				int num3 = t2.master_.id_ + ((!cmpScene_.cmpAbilityFormationScene.cmpMyFormation_.CheckSetFomation(t2.master_.id_)) ? count : 0);
				num = num2 - num3;
			}
			return num;
		}
	}

	public class Sort_Attribute : IComparer<AllInOnePartyAbilityData>
	{
		public int Compare(AllInOnePartyAbilityData t1, AllInOnePartyAbilityData t2)
		{
			return (int)(t1.master_.attribute_ - t2.master_.attribute_);
		}
	}

	public class Sort_MP : IComparer<AllInOnePartyAbilityData>
	{
		public int Compare(AllInOnePartyAbilityData t1, AllInOnePartyAbilityData t2)
		{
			return t1.master_.mp_ - t2.master_.mp_;
		}
	}

	public class Sort_CoolTime : IComparer<AllInOnePartyAbilityData>
	{
		public int Compare(AllInOnePartyAbilityData t1, AllInOnePartyAbilityData t2)
		{
			// Cool time is a float, so Comparer is used instead of integer subtraction.
			return Comparer<float>.Default.Compare(t1.master_.ct_, t2.master_.ct_);
		}
	}

	public class Sort_PID : IComparer<AllInOnePartyAbilityData>
	{
		public int Compare(AllInOnePartyAbilityData t1, AllInOnePartyAbilityData t2)
		{
			return t1.master_.id_ - t2.master_.id_;
		}
	}

	public delegate void Closer();

	public delegate void SetFinished();

	public Closer delegate_;
	public SetFinished ScrollSeted;

	/// <summary>
	/// Key under which the sort window's JSON settings are stored.
	/// </summary>
	private SaveData.SD_STR saveData_ = SaveData.SD_STR.filter_abilitylist_fomation;

	public int list_start_x_ = -270;

	public int list_start_y_ = 150;

	public int list_x_len_ = 4;

	public GameObject draggable_;

	public GameObject window_sort_;

	public GameObject listItem_;

	/// <summary>
	/// Added to each item's index before placement, which shifts the whole grid by that many cells.
	/// </summary>
	public int list_start_index_;

	private CmpAbilityFormationScene cmpAbilityFormationScene_;

	private SpriteAsset abilityIconAssets_;

	private AllInOnePartyAbilityData[] list_;

	/// <summary>
	/// Filter state per switch; true keeps abilities of that kind visible. LoadSort fills it, so
	/// UpdateList and SaveSort need LoadSort to have run first.
	/// </summary>
	private Dictionary<LABEL_SWITCH, bool> sort_switch_;

	/// <summary>
	/// At most one entry in each of these maps is true after LoadSort, and OnTap_switch keeps it
	/// that way.
	/// </summary>
	private Dictionary<LABEL_SORT_TARGET, bool> sort_target_;

	private Dictionary<LABEL_SORT, bool> sort_sort_;

	private GameObject scrollView_;

	/// <summary>
	/// Gates the per-switch sound in UpdateSwitch. It is cleared on enable and during bulk changes,
	/// and set after LoadSort, so restoring the saved state is silent.
	/// </summary>
	private bool isPlaySE_;

	private void Start()
	{
		scrollView_ = base.transform.Find("Scroll View").gameObject;
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		isPlaySE_ = false;
	}

	/// <summary>
	/// Builds the default settings JSON: one character per switch, all "1" except index 3
	/// (switch_sta_closed), which is "0", with target formation and ascending order. LoadSort
	/// builds the same string inline when nothing has been saved.
	/// </summary>
	public static string DefalutSort()
	{
		string text = "{ \"switch\":\"";
		for (int i = 0; i < Enum.GetValues(typeof(LABEL_SWITCH)).Length; i++)
		{
			if (i == 3)
			{
				text = text + "0";
			}
			else
			{
				text = text + "1";
			}
		}
		text = text + "\", \"target\":\"" + LABEL_SORT_TARGET.target_fomation;
		text = text + "\", \"sort\":\"" + LABEL_SORT.sort_up;
		return text + "\"}";
	}

	public void LoadSort()
	{
		// A null result means nothing has been saved yet, and the default string is built instead.
		string text = SaveDataManager.GetInstance().Get(saveData_, null);
		if (text == null)
		{
			text = "{ \"switch\":\"";
			for (int i = 0; i < Enum.GetValues(typeof(LABEL_SWITCH)).Length; i++)
			{
				if (i == 3)
				{
					text = text + "0";
				}
				else
				{
					text = text + "1";
				}
			}
			text = text + "\", \"target\":\"" + LABEL_SORT_TARGET.target_fomation;
			text = text + "\", \"sort\":\"" + LABEL_SORT.sort_up;
			text += "\"}";
		}
		JsonData jsonData = new JsonData();
		jsonData.Parse(text);
		string switchText = jsonData.GetString("switch");
		sort_switch_ = new Dictionary<LABEL_SWITCH, bool>();
		for (int j = 0; j < Enum.GetValues(typeof(LABEL_SWITCH)).Length; j++)
		{
			LABEL_SWITCH labelSwitch = (LABEL_SWITCH)Enum.GetValues(typeof(LABEL_SWITCH)).GetValue(j);
			GameObject gameObject = window_sort_.transform.Find(labelSwitch.ToString()).gameObject;
			// Character j of the saved string maps to the switch at enum position j, so the string
			// must be at least as long as the enum. A "0" or any other character turns the switch
			// off.
			UpdateSwitch(gameObject, labelSwitch, switchText.Substring(j, 1) == "1");
		}
		string targetText = jsonData.GetString("target");
		sort_target_ = new Dictionary<LABEL_SORT_TARGET, bool>();
		foreach (LABEL_SORT_TARGET value in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			GameObject gameObject2 = window_sort_.transform.Find(value.ToString()).gameObject;
			// A target is selected only if its enum name equals the saved text exactly; an unknown
			// name leaves every target off.
			UpdateSortTarget(gameObject2, value, targetText == value.ToString());
		}
		string sortText = jsonData.GetString("sort");
		sort_sort_ = new Dictionary<LABEL_SORT, bool>();
		foreach (LABEL_SORT value2 in Enum.GetValues(typeof(LABEL_SORT)))
		{
			GameObject gameObject3 = window_sort_.transform.Find(value2.ToString()).gameObject;
			UpdateSort(gameObject3, value2, sortText == value2.ToString());
		}
		// Enabled only after all buttons are restored, so later taps play sounds.
		isPlaySE_ = true;
	}

	public void SaveSort()
	{
		string text = "{ \"switch\":\"";
		for (int i = 0; i < Enum.GetValues(typeof(LABEL_SWITCH)).Length; i++)
		{
			LABEL_SWITCH key = (LABEL_SWITCH)Enum.GetValues(typeof(LABEL_SWITCH)).GetValue(i);
			if (sort_switch_[key])
			{
				text += "1";
			}
			else
			{
				text += "0";
			}
		}
		text += "\", \"target\":\"";
		// Writes the first selected target name; if none is selected, the field is left empty.
		foreach (LABEL_SORT_TARGET value in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			if (sort_target_[value])
			{
				text = text + value;
				break;
			}
		}
		text += "\", \"sort\":\"";
		foreach (LABEL_SORT value2 in Enum.GetValues(typeof(LABEL_SORT)))
		{
			if (sort_sort_[value2])
			{
				text = text + value2;
				break;
			}
		}
		text += "\"}";
		SaveDataManager.GetInstance().Set(saveData_, text);
	}

	public void MakeList(AllInOnePartyAbilityData[] _units)
	{
		list_ = _units;
		// List items need the icons, so the sort settings are loaded and ScrollSeted is raised
		// only from the load callback. On failure the whole load is retried by calling MakeList
		// again with the same array.
		SpriteAsset.Load(SpriteAsset.BUNDLE.abilityicon, delegate(SpriteAsset _data)
		{
			if (_data.isSuccess())
			{
				_data.ReadAllSprite();
				_data.CloseBundle();
				abilityIconAssets_ = _data;
				LoadSort();
				if (ScrollSeted != null)
				{
					ScrollSeted();
				}
			}
			else
			{
				MakeList(_units);
			}
		});
	}

	public void UpdateList()
	{
		// Existing items are destroyed before the new ones are added under the scroll view.
		CmpAbilityListItem[] componentsInChildren = base.transform.GetComponentsInChildren<CmpAbilityListItem>();
		foreach (CmpAbilityListItem cmpAbilityListItem in componentsInChildren)
		{
			UnityEngine.Object.Destroy(cmpAbilityListItem.gameObject);
		}
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		AllInOnePartyAbilityData[] array = list_;
		// A switch that is off hides the abilities that match it. An ability is kept only if no
		// switch that is off matches it.
		foreach (AllInOnePartyAbilityData allInOnePartyAbilityData in array)
		{
			if (!sort_switch_[LABEL_SWITCH.switch_typ_action] && allInOnePartyAbilityData.master_.isActive_)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_typ_passive] && !allInOnePartyAbilityData.master_.isActive_)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_sta_open] && allInOnePartyAbilityData.status_ == AbilityParam.ABILITY_STATUS.OPEN)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_sta_closed] && allInOnePartyAbilityData.status_ == AbilityParam.ABILITY_STATUS.CLOSED)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_cat_attack] && allInOnePartyAbilityData.master_.typeInfo_.category_ == AbilityParam.ABILITY_CATEGORY.ATTACK)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_cat_support] && allInOnePartyAbilityData.master_.typeInfo_.category_ == AbilityParam.ABILITY_CATEGORY.SUPPORT)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_cat_heal] && allInOnePartyAbilityData.master_.typeInfo_.category_ == AbilityParam.ABILITY_CATEGORY.HEAL)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_cat_obstruct] && allInOnePartyAbilityData.master_.typeInfo_.category_ == AbilityParam.ABILITY_CATEGORY.OBSTRUCT)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_cat_special] && allInOnePartyAbilityData.master_.typeInfo_.category_ == AbilityParam.ABILITY_CATEGORY.SPECIAL)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_red] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.RED)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_blue] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.BLUE)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_purple] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.PURPLE)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_green] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.GREEN)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_orange] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.ORANGE)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_yellow] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.YELLOW)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_black] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.BLACK)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_att_none] && allInOnePartyAbilityData.master_.attribute_ == UnitParam.ATTRIBUTE.NONE)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_ran_my] && allInOnePartyAbilityData.master_.type_ == AbilityParam.ABILITY_TYPE.HEAL_MP)
			{
				continue;
			}
			// Range tables with exactly one cell, except range index 0, fall under this switch.
			// Tables with more than one cell fall under the next switch.
			if (!sort_switch_[LABEL_SWITCH.switch_ran_only] && Battle.RangeTable.Ability[(int)allInOnePartyAbilityData.master_.range_].Length == 1 && allInOnePartyAbilityData.master_.range_ != 0)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_ran_lot] && Battle.RangeTable.Ability[(int)allInOnePartyAbilityData.master_.range_].Length > 1)
			{
				continue;
			}
			if (!sort_switch_[LABEL_SWITCH.switch_ran_all] && allInOnePartyAbilityData.master_.type_ == AbilityParam.ABILITY_TYPE.MAP_ZOOMOUT)
			{
				continue;
			}
			// Used abilities are never listed, and closed ones are listed only when they have a
			// combine material type.
			if (allInOnePartyAbilityData.status_ == AbilityParam.ABILITY_STATUS.USED)
			{
				continue;
			}
			if (allInOnePartyAbilityData.status_ == AbilityParam.ABILITY_STATUS.CLOSED && allInOnePartyAbilityData.master_.material_type_ == Def.COMBINE_MATERIAL_TYPE.NONE)
			{
				continue;
			}
			arrayList.Add(allInOnePartyAbilityData);
		}
		AllInOnePartyAbilityData[] array2 = CommonUtility.ListToArray<AllInOnePartyAbilityData>(arrayList);
		string strAreaFilterKey = string.Empty;
		// This id order is kept when no sort target is selected.
		Array.Sort<AllInOnePartyAbilityData>(array2, new Sort_PID());
		// Only the first selected target is applied; the outer loop breaks after it.
		foreach (LABEL_SORT_TARGET value in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			if (!sort_target_[value])
			{
				continue;
			}
			// Each case also sets the label text shown in sort_label, and the direction suffix is
			// appended below.
			switch (value)
			{
			case LABEL_SORT_TARGET.target_fomation:
			{
				Sort_Formation sort_Formation = new Sort_Formation();
				sort_Formation.cmpScene_ = this;
				sort_Formation.master_ = MasterPartyAbilityData.Load();
				// Formation order needs the formation scene, so without one the list stays in id
				// order.
				if (cmpAbilityFormationScene_ != null)
				{
					Array.Sort(array2, sort_Formation);
				}
				else
				{
					Array.Sort(array2, new Sort_PID());
				}
				strAreaFilterKey = "編成中";
				break;
			}
			case LABEL_SORT_TARGET.target_attribute:
				Array.Sort(array2, new Sort_Attribute());
				strAreaFilterKey = "属性";
				break;
			case LABEL_SORT_TARGET.target_mp:
				Array.Sort(array2, new Sort_MP());
				strAreaFilterKey = "消費MP";
				break;
			case LABEL_SORT_TARGET.target_time:
				Array.Sort(array2, new Sort_CoolTime());
				strAreaFilterKey = "クールタイム";
				break;
			case LABEL_SORT_TARGET.target_get:
				Array.Sort(array2, new Sort_PID());
				strAreaFilterKey = "入手";
				break;
			}
			break;
		}
		// Descending does not sort again. It walks the sorted array from the end, so item k shows
		// array2[Length - 1 - k].
		if (sort_sort_[LABEL_SORT.sort_up])
		{
			for (int j = 0; j < array2.Length; j++)
			{
				MakeObj(j, array2[j]);
			}
			strAreaFilterKey += "　昇順";
		}
		else
		{
			for (int k = 0; k < array2.Length; k++)
			{
				MakeObj(k, array2[array2.Length - 1 - k]);
			}
			strAreaFilterKey += "　降順";
		}
		base.transform.Find("sort_label").GetComponentInChildren<UILabel>().text = strAreaFilterKey;
		// When every ability was filtered out, the empty-list marker is shown and dragging is
		// disabled. The scroll position is reset in both cases.
		if (array2.Length > 0)
		{
			scrollView_.GetComponent<UIScrollView>().ResetPosition();
			scrollView_.transform.Find("nounit").gameObject.SetActive(false);
			draggable_.SetActive(true);
		}
		else
		{
			scrollView_.GetComponent<UIScrollView>().ResetPosition();
			scrollView_.transform.Find("nounit").gameObject.SetActive(true);
			draggable_.SetActive(false);
		}
		// New items take the display mode currently chosen on the btn_change child.
		CmpAbilityScrollViewChange component = base.transform.Find("btn_change").GetComponent<CmpAbilityScrollViewChange>();
		component.Change(component.currentMode_);
	}

	private void MakeObj(int _index, AllInOnePartyAbilityData _ability)
	{
		int num = list_start_index_ + _index;
		GameObject gameObject = NGUITools.AddChild(scrollView_, listItem_);
		// Items fill rows of list_x_len_ cells, 175 units apart across and 160 down per row. With
		// the defaults and num 5, that is column 1 and row 1, so x = -270 + 175 = -95 and y = 150
		// - 160 = -10.
		Vector3 vector = new Vector3(list_start_x_ + num % list_x_len_ * 175, list_start_y_ - num / list_x_len_ * 160, 1f);
		gameObject.transform.localPosition = vector;
		CmpAbilityListItem component = gameObject.GetComponent<CmpAbilityListItem>();
		// Each item passes its drag to this list's UIScrollView.
		component.dragScrollView_.scrollView = scrollView_.GetComponent<UIScrollView>();
		// Reads abilityIconAssets_, so it needs MakeList's load to have succeeded first.
		component.SetData(_ability, abilityIconAssets_.GetSprite(_ability.master_.icon_img_));
	}

	public void OnTap_SortOpen()
	{
		window_sort_.SetActive(true);
		// Touch input elsewhere is turned off while the sort window is open and turned back on in
		// OnTap_SortClose.
		CmpTouchManager.SetTouchable(false);
	}

	public void OnTap_SortClose()
	{
		// Settings are saved before the list is rebuilt. delegate_ is called last and must be
		// assigned.
		SaveSort();
		UpdateList();
		window_sort_.SetActive(false);
		CmpTouchManager.SetTouchable(true);
		delegate_();
	}

	public CmpAbilityFormationScene cmpAbilityFormationScene
	{
		get
		{
			return cmpAbilityFormationScene_;
		}
		set
		{
			cmpAbilityFormationScene_ = value;
		}
	}

	public SpriteAsset abilityIconAssets
	{
		get
		{
			return abilityIconAssets_;
		}
	}

	/// <summary>
	/// Dispatches by the tapped object's name, checking switches first, then targets, then
	/// directions. A switch toggles. A target or direction acts like a radio button: selecting it
	/// turns every other one off, and tapping the one already selected changes nothing.
	/// </summary>
	public void OnTap_switch(GameObject _obj)
	{
		string text = _obj.name;
		foreach (LABEL_SWITCH value in Enum.GetValues(typeof(LABEL_SWITCH)))
		{
			if (value.ToString() == text)
			{
				UpdateSwitch(_obj, value, !sort_switch_[value]);
				return;
			}
		}
		foreach (LABEL_SORT_TARGET value2 in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			if (value2.ToString() == text)
			{
				if (!sort_target_[value2])
				{
					UpdateSortTarget(_obj, value2, true);
					foreach (LABEL_SORT_TARGET value3 in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
					{
						if (value2 != value3)
						{
							GameObject gameObject = window_sort_.transform.Find(value3.ToString()).gameObject;
							UpdateSortTarget(gameObject, value3, false);
						}
					}
				}
				return;
			}
		}
		foreach (LABEL_SORT value4 in Enum.GetValues(typeof(LABEL_SORT)))
		{
			if (value4.ToString() != text)
			{
				continue;
			}
			if (!sort_sort_[value4])
			{
				UpdateSort(_obj, value4, true);
				foreach (LABEL_SORT value5 in Enum.GetValues(typeof(LABEL_SORT)))
				{
					if (value4 != value5)
					{
						GameObject gameObject2 = window_sort_.transform.Find(value5.ToString()).gameObject;
						UpdateSort(gameObject2, value5, false);
					}
				}
			}
			break;
		}
	}

	public void OnTap_BulkSwitchOn()
	{
		// One sound plays for the whole bulk change. isPlaySE_ is cleared meanwhile, so
		// UpdateSwitch stays silent for each button.
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT));
		isPlaySE_ = false;
		foreach (LABEL_SWITCH value in Enum.GetValues(typeof(LABEL_SWITCH)))
		{
			GameObject obj = window_sort_.transform.Find(value.ToString()).gameObject;
			UpdateSwitch(obj, value, true);
		}
		isPlaySE_ = true;
	}

	public void OnTap_BulkSwitchOff()
	{
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT));
		isPlaySE_ = false;
		foreach (LABEL_SWITCH value in Enum.GetValues(typeof(LABEL_SWITCH)))
		{
			GameObject obj = window_sort_.transform.Find(value.ToString()).gameObject;
			UpdateSwitch(obj, value, false);
		}
		isPlaySE_ = true;
	}

	/// <summary>
	/// Stores the state and sets both the shown sprite and the button's normal sprite, so the
	/// normal state of the button also shows the change. Turning on plays the select sound and
	/// turning off plays the close sound.
	/// </summary>
	private void UpdateSwitch(GameObject _obj, LABEL_SWITCH _label, bool _switch)
	{
		sort_switch_[_label] = _switch;
		if (_switch)
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_blue_on";
			_obj.GetComponent<UIButton>().normalSprite = "sort_blue_on";
			if (isPlaySE_)
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT));
			}
		}
		else
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_blue_off";
			_obj.GetComponent<UIButton>().normalSprite = "sort_blue_off";
			if (isPlaySE_)
			{
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE));
			}
		}
	}

	/// <summary>
	/// Same sprite swap as UpdateSwitch, with red sprites and no sound.
	/// </summary>
	private void UpdateSortTarget(GameObject _obj, LABEL_SORT_TARGET _label, bool _switch)
	{
		sort_target_[_label] = _switch;
		if (_switch)
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_red_on";
			_obj.GetComponent<UIButton>().normalSprite = "sort_red_on";
		}
		else
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_red_off";
			_obj.GetComponent<UIButton>().normalSprite = "sort_red_off";
		}
	}

	private void UpdateSort(GameObject _obj, LABEL_SORT _label, bool _switch)
	{
		sort_sort_[_label] = _switch;
		if (_switch)
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_green_on";
			_obj.GetComponent<UIButton>().normalSprite = "sort_green_on";
		}
		else
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_green_off";
			_obj.GetComponent<UIButton>().normalSprite = "sort_green_off";
		}
	}

	/// <summary>
	/// These handlers only write the event to the trace log.
	/// </summary>
	public void Press()
	{
		TraceLogUtility.Log("draggble press");
	}

	public void HoverOver(GameObject _obj)
	{
		if (_obj != null)
		{
			TraceLogUtility.Log(_obj.name);
		}
	}

	public void HoverOut(GameObject _obj)
	{
		if (_obj != null)
		{
			TraceLogUtility.Log(_obj.name);
		}
	}
}
