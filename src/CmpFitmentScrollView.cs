/*
 * Shows the player's equipment as a grid of items in an NGUI scroll view, with a filter and sort
 * window whose choices persist in save data. MakeList stores the array and finds the scroll view.
 * It may then start a tutorial story, after which LoadSort rebuilds the three flag dictionaries
 * from the saved string and UpdateList filters, orders and lays out the items. Taps in the sort
 * window go through OnTap_switch and the Update helpers, which keep each dictionary and its button
 * sprites in step; closing the window saves and rebuilds. LoadSort must run before UpdateList or
 * SaveSort, because it creates the dictionaries they read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CmpFitmentScrollView : MonoBehaviour
{

	/// <summary>
	/// Sort window. It must have a child named after every LABEL_SWITCH, LABEL_SORT_TARGET and
	/// LABEL_SORT value, because every lookup uses the enum value's ToString as the child name.
	/// </summary>
	public GameObject window_sort_;
	/// <summary>
	/// Prefab cloned once per shown entry by MakeObj; it must carry a CmpAbilityLearningFitmentItem
	/// component.
	/// </summary>
	public GameObject fitmentItem_;
	public GameObject prefab_fitmentInfo_;

	/// <summary>
	/// Added to each entry's position before the grid math, so a nonzero value leaves that many
	/// empty cells first.
	/// </summary>
	public int list_start_index_ = 0;
	
	/// <summary>
	/// Columns per row. MakeObj steps 240 units across and 160 units down per row, starting from
	/// the point below.
	/// </summary>
	public int list_x_len_ = 4;	
	public int list_start_x_ = -336;
	public int list_start_y_ = 150;
	
	/// <summary>
	/// Full array from the last MakeList, kept unfiltered so UpdateList can filter again after each
	/// change in the sort window and can total the volume for the empty message.
	/// </summary>
	AllInOneFitmentData[] list_;

	/// <summary>
	/// Filter flags: an entry stays only if its type, rarity and attribute flags allow it. The
	/// dictionary is created in LoadSort.
	/// </summary>
	Dictionary<LABEL_SWITCH, bool> sort_switch_;
	/// <summary>
	/// Sort key flags. Once one key is selected, OnTap_switch keeps exactly one on, and UpdateList
	/// uses the first one it finds on.
	/// </summary>
	Dictionary<LABEL_SORT_TARGET, bool> sort_target_;
	Dictionary<LABEL_SORT, bool> sort_sort_;

	/// <summary>
	/// While true, flag updates play no sound, so loading saved state and bulk changes stay silent.
	/// </summary>
	bool isLoad_ = true;
	UIAtlas materialAtlas_ = null;

	GameObject scrollView_;

	readonly string TUTORIAL_STORY_ID = "9601";
	/// <summary>
	/// Key under which SaveSort and LoadSort store the sort string.
	/// </summary>
	SaveData.SD_STR saveData_ = SaveData.SD_STR.filter_fitment_unitInfo_;

//////---------------------------------------------------------------------------------------
/////---------------------------------------------------------------------------------------
////---------------------------------------------------------------------------------------
//---------------------------------------------------------------------------------------
	void Start()
	{
	}

	void Update()
	{
	}

	// 終了
	void OnDestroy()
	{
		materialAtlas_ = null;
	}

	/////---------------------------------------------------------------------------------------
	/////---------------------------------------------------------------------------------------
	////---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	// ソートデフォルト
	public static string DefaultSort()
	{
		// Builds the default setting as JSON text: one '1' per LABEL_SWITCH value (23 of them, all
		// filters on), rarity as the key and ascending order, e.g. { "switch":"11…1",
		// "target":"target_rare", "sort":"sort_up"}.
		string sort = "{ \"switch\":\"";
		foreach (LABEL_SWITCH param in Enum.GetValues(typeof(LABEL_SWITCH)))
		{
			sort += "1";
		}
		sort += "\", \"target\":\"" + LABEL_SORT_TARGET.target_rare.ToString();
		sort += "\", \"sort\":\"" + LABEL_SORT.sort_up.ToString();
		sort += "\"}";

		return sort;
	}

	// load
	public void LoadSort()
	{
		// Reads the saved string; when none is stored, the same default that DefaultSort builds is
		// used.
		string sort = SaveDataManager.GetInstance().Get(saveData_);

		if (sort == null)
		{
			sort = "{ \"switch\":\"";
			foreach (LABEL_SWITCH param in Enum.GetValues(typeof(LABEL_SWITCH)))
			{
				sort += "1";
			}
			sort += "\", \"target\":\"" + LABEL_SORT_TARGET.target_rare.ToString();
			sort += "\", \"sort\":\"" + LABEL_SORT.sort_up.ToString();
			sort += "\"}";
		}

		JsonData json = new JsonData();
		json.Parse(sort);
		
		// switch
		string json_switch = json.GetString("switch");
		// Each call makes new dictionaries, filled through the Update helpers, which also set the
		// button sprites.
		sort_switch_ = new Dictionary<LABEL_SWITCH, bool>();
		// Character i of the switch string is the flag for the i-th LABEL_SWITCH value in
		// declaration order, so reordering or inserting enum members changes how saved strings are
		// read.
		for (int index = 0; index < Enum.GetValues(typeof(LABEL_SWITCH)).Length; ++index)
		{
			LABEL_SWITCH label = (LABEL_SWITCH)Enum.GetValues(typeof(LABEL_SWITCH)).GetValue(index);
			GameObject obj = window_sort_.transform.Find(label.ToString()).gameObject;
			UpdateSwitch(obj, label, (json_switch[index].ToString() == "1"));
		}

		// target
		string json_target = json.GetString("target");
		sort_target_ = new Dictionary<LABEL_SORT_TARGET, bool>();
		foreach (LABEL_SORT_TARGET param in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			GameObject obj = window_sort_.transform.Find(param.ToString()).gameObject;
			// Only the button whose name equals the saved target is turned on; an empty or unknown
			// saved value leaves every target off.
			UpdateSortTarget(obj, param, json_target == param.ToString());
		}

		// sort
		string json_sort = json.GetString("sort");
		sort_sort_ = new Dictionary<LABEL_SORT, bool>();
		foreach (LABEL_SORT param in Enum.GetValues(typeof(LABEL_SORT)))
		{
			GameObject obj = window_sort_.transform.Find(param.ToString()).gameObject;
			UpdateSort(obj, param, json_sort == param.ToString());
		}

		// Turns tap sounds back on now that the saved state has been applied.
		isLoad_ = false;
	}

	// save
	public void SaveSort()
	{
		string sort = "{ \"switch\":\"";
		// Writes one '1' or '0' per switch in enum order, matching what LoadSort reads back by
		// index.
		for (int index = 0; index < Enum.GetValues(typeof(LABEL_SWITCH)).Length; ++index)
		{
			LABEL_SWITCH label = (LABEL_SWITCH)Enum.GetValues(typeof(LABEL_SWITCH)).GetValue(index);
			if (sort_switch_[label])
			{
				sort += "1";
			}
			else
			{
				sort += "0";
			}
		}
		sort += "\", \"target\":\"";
		// Stores the first target found on; if none is on, the field is saved empty.
		foreach (LABEL_SORT_TARGET param in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			if (sort_target_[param])
			{
				sort += param.ToString();
				break;
			}
		}
		sort += "\", \"sort\":\"";
		foreach (LABEL_SORT param in Enum.GetValues(typeof(LABEL_SORT)))
		{
			if (sort_sort_[param])
			{
				sort += param.ToString();
				break;
			}
		}
		sort += "\"}";

		SaveDataManager.GetInstance().Set(saveData_, sort);
	}

	//////---------------------------------------------------------------------------------------
	/////---------------------------------------------------------------------------------------
	////---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	// リスト生成
	public void MakeList(AllInOneFitmentData[] _fitments)
	{
		// Silences sounds until LoadSort finishes applying the saved flags.
		isLoad_ = true;
		list_ = _fitments;

		if (scrollView_ == null)
		{
			// Cached on the first call; MakeObj and UpdateList both need it.
			scrollView_ = transform.Find("Scroll View").gameObject;
		}

		CmpTouchManager.SetTouchable(true);
		scrollView_.GetComponent<UIScrollView>().ResetPosition();
		
		CheckTutorial();

		// Must come before UpdateList, which reads the flag dictionaries that LoadSort creates.
		LoadSort();
		
		UpdateList();
	}

	// リスト生成
	public void UpdateList()
	{
		// Rebuilds the grid from list_. It removes the old items, filters by the switch flags,
		// orders by the chosen key and direction, and places one item per entry. It then sets the
		// caption, the empty-state message and the display mode.
		GameObject obj_draggable = transform.Find("Panel/draggable").gameObject;

		// 子クリア
		CmpAbilityLearningFitmentItem[] childrens = transform.GetComponentsInChildren<CmpAbilityLearningFitmentItem>();
		foreach (CmpAbilityLearningFitmentItem child in childrens)
		{
			Destroy(child.gameObject);
		}

		ArrayList list = new ArrayList();
		foreach (AllInOneFitmentData fitment in list_)
		{
			bool isAtt = false;

			// Entries with no count are never shown.
			if (fitment.volume_ <= 0)
			{
				continue;
			}

			// =============================== 属性 =============================== //

			if ((sort_switch_[LABEL_SWITCH.switch_att_red] && fitment.master_.attribute_def_[UnitParam.ATTRIBUTE.RED] > 100) ||
				(sort_switch_[LABEL_SWITCH.switch_att_blue] && fitment.master_.attribute_def_[UnitParam.ATTRIBUTE.BLUE] > 100) ||
				(sort_switch_[LABEL_SWITCH.switch_att_purple] && fitment.master_.attribute_def_[UnitParam.ATTRIBUTE.PURPLE] > 100) ||
				(sort_switch_[LABEL_SWITCH.switch_att_green] && fitment.master_.attribute_def_[UnitParam.ATTRIBUTE.GREEN] > 100) ||
				(sort_switch_[LABEL_SWITCH.switch_att_orange] && fitment.master_.attribute_def_[UnitParam.ATTRIBUTE.ORANGE] > 100) ||
				(sort_switch_[LABEL_SWITCH.switch_att_yellow] && fitment.master_.attribute_def_[UnitParam.ATTRIBUTE.YELLOW] > 100) ||
				(sort_switch_[LABEL_SWITCH.switch_att_black] && fitment.master_.attribute_def_[UnitParam.ATTRIBUTE.BLACK] > 100))
			{
				// An attribute value above 100 marks the fitment as having that attribute; isAtt
				// is true when at least one such attribute has its switch on.
				isAtt = true;
			}

			// =============================== 部位 =============================== //

			if ((sort_switch_[LABEL_SWITCH.switch_type_sord] == false && fitment.master_.type_.id_ == 1) ||
				(sort_switch_[LABEL_SWITCH.switch_type_blunt] == false && fitment.master_.type_.id_ == 2) ||
				(sort_switch_[LABEL_SWITCH.switch_type_lance] == false && fitment.master_.type_.id_ == 3) ||
				(sort_switch_[LABEL_SWITCH.switch_type_ax] == false && fitment.master_.type_.id_ == 4) ||
				(sort_switch_[LABEL_SWITCH.switch_type_longrange] == false && fitment.master_.type_.id_ == 5) ||
				(sort_switch_[LABEL_SWITCH.switch_type_wand] == false && fitment.master_.type_.id_ == 6) ||
				(sort_switch_[LABEL_SWITCH.switch_type_shield] == false && fitment.master_.type_.id_ == 7) ||
				(sort_switch_[LABEL_SWITCH.switch_type_armor] == false && fitment.master_.type_.id_ == 8)
			)
			{
				// Type ids 1 to 8 map in order to the eight type switches, and an entry whose type
				// switch is off is dropped. Ids outside 1 to 8 pass this check.
				continue;
			}

			// =============================== レア =============================== //

			if ((sort_switch_[LABEL_SWITCH.switch_rare_n] == false && fitment.master_.rank_ == 0) ||
				(sort_switch_[LABEL_SWITCH.switch_rare_np] == false && fitment.master_.rank_ == 1) ||
				(sort_switch_[LABEL_SWITCH.switch_rare_r] == false && fitment.master_.rank_ == 2) ||
				(sort_switch_[LABEL_SWITCH.switch_rare_rp] == false && fitment.master_.rank_ == 3) ||
				(sort_switch_[LABEL_SWITCH.switch_rare_sr] == false && fitment.master_.rank_ == 4) ||
				(sort_switch_[LABEL_SWITCH.switch_rare_ssr] == false && fitment.master_.rank_ == 5) ||
				(sort_switch_[LABEL_SWITCH.switch_rare_le] == false && fitment.master_.rank_ == 6)
			)
			{
				// Ranks 0 to 6 map in the same way to the seven rarity switches.
				continue;
			}

			// =============================== att ANDOR none =============================== //
			int att = 0;
			// Sums each attribute's distance from 100, and a total of 0 counts as no attribute.
			// Example: red 150 with the rest at 100 gives 50, so the entry is kept only if isAtt
			// is true, here meaning switch_att_red is on.
			foreach(int a in fitment.master_.attribute_def_.Values)
			{
				att += (a - 100);
			}
			if (att == 0)
			{
				// Entries without an attribute are shown only while switch_att_none is on.
				if (sort_switch_[LABEL_SWITCH.switch_att_none] == false)
				{
					continue;
				}
			}
			// 属性なしか属性ありか判定済み
            else if (isAtt == false)
            {
                continue;
            }

			list.Add(fitment);
		}

		
		AllInOneFitmentData[] sorts = CommonUtility.ListToArray<AllInOneFitmentData>(list);
		// Entries are first put in id order. If no target flag is on, that order stays and the
		// caption shows only the direction.
		string tab_parameter = string.Empty;
		
		// default は id ソート
		Array.Sort(sorts, new Sort_Id());
		
		// Only the first target whose flag is on is applied, because of the break below. Each
		// comparer breaks ties on id, so entries with equal keys still come out in id order.
		foreach (LABEL_SORT_TARGET param in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			if (sort_target_[param])
			{
				if (param == LABEL_SORT_TARGET.target_atk)
				{
					Array.Sort(sorts, new Sort_Atk());
					tab_parameter = "攻撃";
				}
				else if (param == LABEL_SORT_TARGET.target_def)
				{
					Array.Sort(sorts, new Sort_Def());
					tab_parameter = "防御";
				}
				else if (param == LABEL_SORT_TARGET.target_eva)
				{
					Array.Sort(sorts, new Sort_Eva());
					tab_parameter = "回避";
				}
				else if (param == LABEL_SORT_TARGET.target_hit)
				{
					Array.Sort(sorts, new Sort_Hit());
					tab_parameter = "命中";
				}
				else if (param == LABEL_SORT_TARGET.target_hp)
				{
					Array.Sort(sorts, new Sort_HP());
					tab_parameter = "体力";
				}
				else if (param == LABEL_SORT_TARGET.target_int)
				{
					Array.Sort(sorts, new Sort_Int());
					tab_parameter = "魔力";
				}
				else if (param == LABEL_SORT_TARGET.target_kana)
				{
					tab_parameter = "名前";

					try
					{
						// Name sort: each entry becomes its kana name plus '_' plus its id, and
						// these strings are sorted with a case-ignoring ja-JP culture comparer.
						// The id after the underscore is then parsed to find each entry again.
						// Example: 'あ_12' sorts before 'か_3', so the entry with id 12 comes first.
						string[] names = new string[sorts.Length];
						for (int index = 0; index < sorts.Length; ++index)
						{
							names[index] = sorts[index].master_.name_kana_ + "_" + sorts[index].master_.id_;
						}

						System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("ja-JP");
						StringComparer comparer = StringComparer.Create(cultureInfo, true);

						Array.Sort(names, comparer);

						AllInOneFitmentData[] sorts2 = new AllInOneFitmentData[sorts.Length];
						for (int index = 0; index < names.Length; ++index)
						{
							int id = int.Parse(names[index].Split('_')[1]);
							foreach (AllInOneFitmentData sort in sorts)
							{
								if (id == sort.master_.id_)
								{
									sorts2[index] = sort;
									break;
								}
							}
						}
						// The order is replaced only when the whole rebuild succeeds; if anything
						// throws, the empty catch leaves sorts in id order.
						sorts = sorts2;
					}
					catch
					{
					}
				}
				else if (param == LABEL_SORT_TARGET.target_rare)
				{
					Array.Sort(sorts, new Sort_Rarity());
					tab_parameter = "レアリティ";
				}
				else if (param == LABEL_SORT_TARGET.target_type)
				{
					Array.Sort(sorts, new Sort_Type());
					tab_parameter = "タイプ";
				}
				break;
			}
		}

		// Descending order comes from placing the sorted array back to front, so the id tie-breaks
		// are reversed as well.
		if (sort_sort_[LABEL_SORT.sort_up])
		{
			for (int index = 0; index < sorts.Length; ++index)
			{
				MakeObj(index, sorts[index]);
			}
			tab_parameter += "　昇順";
		}
		else
		{
			for (int index = 0; index < sorts.Length; ++index)
			{
				MakeObj(index, sorts[sorts.Length - 1 - index]);
			}
			tab_parameter += "　降順";
		}

		// The caption shows the key's name followed by the direction.
		transform.Find("sort_label").GetComponentInChildren<UILabel>().text = tab_parameter;

		if (sorts.Length > 0)
		{
			scrollView_.GetComponent<UIScrollView>().ResetPosition();
			scrollView_.transform.Find("nounit").gameObject.SetActive(false);
			obj_draggable.SetActive(true);
		}
		else
		{
			scrollView_.GetComponent<UIScrollView>().ResetPosition();
			scrollView_.transform.Find("nounit").gameObject.SetActive(true);
			obj_draggable.SetActive(false);

			// 所持している装備が0?
			int volume = 0;
			// Totals the volume over the unfiltered list to tell "nothing owned" (a total of 0)
			// from "nothing matches the filters".
			if (list_ != null)
			{
				foreach (AllInOneFitmentData fitment in list_)
				{
					volume += fitment.volume_;
				}
			}
			if (volume <= 0)
			{
				scrollView_.transform.Find("nounit").GetComponentInChildren<UILabel>().text = "所持している装備品がありません";
			}
			else
			{
				scrollView_.transform.Find("nounit").GetComponentInChildren<UILabel>().text = "該当する装備品がありません";
			}
		}
		
		// モードに従ったソートにする
		CmpFitmentScrollViewChange change = transform.Find("btn_change").GetComponent<CmpFitmentScrollViewChange>();
		// Applies the toggle button's current mode to the new items so they match what the toggle
		// shows.
		change.Change(change.currentMode_);
	}

	// 表示情報の生成
	void MakeObj(int _index, AllInOneFitmentData _fitment)
	{
		// Grid position from the index. With 4 columns, index 5 lands at x = -336 + (5 % 4) * 240
		// = -96 and y = 150 - (5 / 4) * 160 = -10.
		int index = list_start_index_ + _index;

		GameObject obj = NGUITools.AddChild(scrollView_, fitmentItem_);
		Vector3 vec = new Vector3(list_start_x_ + ((index % list_x_len_) * 240), list_start_y_ - (index / list_x_len_) * 160, 1f);
		obj.transform.localPosition = vec;

		//ゲームオブジェクト登録
		CmpAbilityLearningFitmentItem fitmentItem = obj.GetComponent<CmpAbilityLearningFitmentItem>();

		// Passes the atlas field's value at this moment; the field is set by
		// LoadMaterialIconAtlas's callback.
		fitmentItem.SetData(_fitment, _fitment.volume_, materialAtlas_);
	}

	/////---------------------------------------------------------------------------------------
	/////---------------------------------------------------------------------------------------
	////---------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------
	// OnTap
	// sort open
	public void OnTap_SortOpen()
	{
		window_sort_.SetActive(true);
		// Blocks touches elsewhere while the sort window is open; OnTap_SortClose turns them back
		// on.
		CmpTouchManager.SetTouchable(false);
	}

	// sort close
	public void OnTap_SortClose()
	{
		// Saves first and then rebuilds with the new flags, so the stored state and the shown list
		// agree.
		SaveSort();
		UpdateList();
		window_sort_.SetActive(false);
		CmpTouchManager.SetTouchable(true);
	}

	/////---------------------------------------------------------------------------------------

	public enum LABEL_SORT
	{
		sort_up,
		sort_down,
	}

	public enum LABEL_SORT_TARGET
	{
		/// <summary>
		/// Each member name must match a child button in the sort window, and the name is also the
		/// value saved as "target".
		/// </summary>
		target_rare,
		target_kana,
		target_type,
		target_hp,
		target_atk,
		target_def,
		target_int,
		target_eva,
		target_hit,
	}

	public enum LABEL_SWITCH
	{
		/// <summary>
		/// Declaration order sets the character order of the saved switch string. In UpdateList the
		/// groups map to type ids 1 to 8, the attribute keys and ranks 0 to 6.
		/// </summary>
		switch_type_sord,
		switch_type_blunt,
		switch_type_lance,
		switch_type_ax,
		switch_type_longrange,
		switch_type_wand,
		switch_type_shield,
		switch_type_armor,
		switch_att_none,
		switch_att_red,
		switch_att_blue,
		switch_att_green,
		switch_att_purple,
		switch_att_orange,
		switch_att_yellow,
		switch_att_black,
		switch_rare_n,
		switch_rare_np,
		switch_rare_r,
		switch_rare_rp,
		switch_rare_sr,
		switch_rare_ssr,
		switch_rare_le,
	}

	/// <summary>
	/// Orders by master id, ascending; the other comparers use this as their tie-break.
	/// </summary>
	public class Sort_Id : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			return t1.master_.id_ - t2.master_.id_;
		}
	}

	/// <summary>
	/// Each comparer below orders ascending by one master stat and falls back to id when the stats
	/// are equal. UpdateList reverses the order for descending.
	/// </summary>
	public class Sort_Atk : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.atk_ == t2.master_.atk_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.atk_ - t2.master_.atk_;
		}
	}

	public class Sort_Def : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.def_ == t2.master_.def_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.def_ - t2.master_.def_;
		}
	}


	public class Sort_HP : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.hp_ == t2.master_.hp_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.hp_ - t2.master_.hp_;
		}
	}
	public class Sort_Int : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.int_ == t2.master_.int_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.int_ - t2.master_.int_;			
		}
	}

	public class Sort_Eva : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.eva_ == t2.master_.eva_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.eva_ - t2.master_.eva_;	
		}
	}

	public class Sort_Hit : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.hit_ == t2.master_.hit_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.hit_ - t2.master_.hit_;	
		}
	}

	public class Sort_Rarity : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.rank_ == t2.master_.rank_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.rank_ - t2.master_.rank_;
		}
	}

	public class Sort_Type : IComparer<AllInOneFitmentData>
	{
		public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
		{
			if (t1.master_.type_.id_ == t2.master_.type_.id_)
			{
				return t1.master_.id_ - t2.master_.id_;
			}
			return t1.master_.type_.id_ - t2.master_.type_.id_;
		}
	}

	public void CheckTutorial()
	{
		// Starts the equipment tutorial story only while the user's tutorial Equipment flag is
		// false.
		if (Singleton<UserDataManager>.instance.tutorial.Equipment == false)
		{
			CreateTutorialAdv();
		}
	}

	//装備チュートリアルのストーリー開始
	private void CreateTutorialAdv()
	{
		//アドベンチャー起動
		string tutorial_id = TUTORIAL_STORY_ID;
		// Opens the story under the scene's UI Root; its end delegate starts the coroutine that
		// records completion.
		CmpAdventureMain adventureCall = AdventureCall.CallAdventure(GameObject.Find("UI Root"), tutorial_id, null);
		adventureCall.endDelegate_ = delegate {
			StartCoroutine(_FinishedTutorial());
		};
	}

	/// <summary>
	/// 装備チュートリアル完了
	/// </summary>
	private IEnumerator _FinishedTutorial()
	{
		// Finds the base scene component; without one, no loading dialog is shown and nothing is
		// recorded.
		GameObject objBaseScene = GameObject.Find("RootObject/Script");
		CmpBaseScene cmpBaseScene = null;
		
		// 自分の属するBaseSceneの取得
		if(objBaseScene != null)
		{
			cmpBaseScene = objBaseScene.GetComponent<CmpBaseScene>();
		}

		if(cmpBaseScene != null)
		{
			// ロード画像表示
			cmpBaseScene.ShowLoadingDialog();
		}

		if(cmpBaseScene == null)
		{
			yield break;
		}

		// 装備終了
		bool isFin = false;
		// Reports the tutorial step as done, then polls once per frame until the callback sets
		// isFin. The loading dialog stays up while it waits.
		cmpBaseScene.TutorialInGameStatusUpdate(TutorialManager.InGameType.Equipment, true, (bool _result) => {
			isFin = true;
		} );

		while (isFin == false)
		{
			yield return 0;
		}

		if(cmpBaseScene != null)
		{
			cmpBaseScene.DismissLoadingDialgog(null);
		}
	}

	public void LoadMaterialIconAtlas()
	{
		// The atlas arrives through a callback; until the callback runs, materialAtlas_ keeps its
		// previous value, which is null at start.
		Singleton<MaterialIconManager>.instance.GetIconAtlas(delegate (UIAtlas _atlas) {
			materialAtlas_ = _atlas;
		});
	}

    public void OnTap_switch(GameObject _obj)
    {
		// Matches the tapped object's name against the three enums in turn. A switch toggles,
		// while a target or a direction acts like a radio button.
		String name = _obj.name;

		// オン、オフ切り替え
		foreach (LABEL_SWITCH param in Enum.GetValues(typeof(LABEL_SWITCH)))
		{
			if (param.ToString() == name)
			{
				UpdateSwitch(_obj, param, !sort_switch_[param]);
				return;
			}
		}

		// ただ1つ
		foreach (LABEL_SORT_TARGET param in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
		{
			if (param.ToString() == name)
			{
				// Tapping the already active target does nothing, so a selected target stays
				// selected; choosing another one turns all the rest off.
				if (!sort_target_[param])
				{
					UpdateSortTarget(_obj, param, true);

					foreach (LABEL_SORT_TARGET param2 in Enum.GetValues(typeof(LABEL_SORT_TARGET)))
					{
						if (param != param2)
						{
							GameObject obj = window_sort_.transform.Find(param2.ToString()).gameObject;
							UpdateSortTarget(obj, param2, false);
						}
					}
				}
				return;
			}
		}

		foreach (LABEL_SORT param in Enum.GetValues(typeof(LABEL_SORT)))
		{
			if (param.ToString() == name)
			{
				// Direction buttons follow the same one-on rule as the targets.
				if (!sort_sort_[param])
				{
					UpdateSort(_obj, param, true);

					foreach (LABEL_SORT param2 in Enum.GetValues(typeof(LABEL_SORT)))
					{
						if (param != param2)
						{
							GameObject obj = window_sort_.transform.Find(param2.ToString()).gameObject;
							UpdateSort(obj, param2, false);
						}
					}
				}
				return;
			}
		}
    }

	public void OnTap_BulkSwitchOn()
	{
        Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);

		// Suppresses the per-button sounds, so only the single select sound above plays for the
		// bulk change.
		isLoad_ = true;
		foreach (LABEL_SWITCH param in Enum.GetValues(typeof(LABEL_SWITCH)))
		{
			GameObject obj = window_sort_.transform.Find(param.ToString()).gameObject;
			UpdateSwitch(obj, param, true);
		}
		isLoad_ = false;
	}

	public void OnTap_BulkSwitchOff()
	{
        Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);

        isLoad_ = true;
		foreach (LABEL_SWITCH param in Enum.GetValues(typeof(LABEL_SWITCH)))
		{
			GameObject obj = window_sort_.transform.Find(param.ToString()).gameObject;
			UpdateSwitch(obj, param, false);
		}
		isLoad_ = false;
	}

    private void UpdateSwitch(GameObject _obj, LABEL_SWITCH _label, bool _switch)
	{
		// Updates the flag and the button sprite together. On sets the blue on sprite with a
		// select sound; off sets the off sprite with a close sound. Sounds are skipped while
		// isLoad_ is true.
		sort_switch_[_label] = _switch;
		if (_switch)
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_blue_on";
            _obj.GetComponent<UIButton>().normalSprite = "sort_blue_on";

            if (!isLoad_)
            {
                Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
            }
        }
		else
		{
			_obj.GetComponent<UISprite>().spriteName = "sort_blue_off";
            _obj.GetComponent<UIButton>().normalSprite = "sort_blue_off";

            if (!isLoad_)
            {
                Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1f);
            }
        }
    }

    private void UpdateSortTarget(GameObject _obj, LABEL_SORT_TARGET _label, bool _switch)
    {
        // Sort keys use red sprites; only turning a key on plays a sound.
        sort_target_[_label] = _switch;

        if (_switch)
        {
            if (!isLoad_)
            {
                Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
            }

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
        // Direction buttons use green sprites and never play a sound.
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

}
