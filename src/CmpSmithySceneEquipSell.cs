/*
 * Builds the scrollable list of owned equipment for the sell screen, filtered and ordered by the
 * switches held in the scene's sort window. InitScene, a closed sort window and a completed sale
 * each rebuild the list through CreateEquipList. The latter two paths first destroy the old rows
 * with ClearEquipItems, because building only ever adds rows. Each row receives the scene, the
 * current draw mode, the sale quantity window and a callback that forwards lock changes to the
 * scene's own fitment list. The draw-mode button cycles one shared mode across every row and shows
 * the matching indicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpSmithySceneEquipSell : MonoBehaviour {

	///////////////////////////////////////////////////////////////
	/// Public member.
	///////////////////////////////////////////////////////////////

	public CmpSmithyScene scene_;

	public GameObject objEquipListParent_;
	public UIGrid gridEquipList_;
	public UIScrollView scrollEquipList_;
	public UIScrollBar scrollBarEquipList_;
	public UILabel labelSort_;
	/// <summary>
	/// One indicator per draw mode. UpdateButtonChange indexes this array with itemDrawMode_, which
	/// cycles 0 to 2, so it needs at least three entries.
	/// </summary>
	public GameObject[] labelButtonChange_ = new GameObject[3];

	///////////////////////////////////////////////////////////////
	/// Private member.
	///////////////////////////////////////////////////////////////

	private int itemDrawMode_ = 0;

	public UILabel labelNone_;

	/// <summary>
	/// Rows currently built, in display order. The empty-or-not check after a rebuild decides
	/// whether labelNone_ or the scroll bar is shown. A row whose prefab lacked the component is
	/// added as null, and the loops here skip such entries.
	/// </summary>
	private List<CmpSelectSellEquipItem> equipItems_ = new List<CmpSelectSellEquipItem>();

	///////////////////////////////////////////////////////////////
	/// Override.
	///////////////////////////////////////////////////////////////

	void Awake() {
	}

	void Start() {
		//ドラッグ開始時
		scrollEquipList_.onDragStarted = onDragStarted;
	}

	void Update() {
	}

	/// <summary>
	/// ClearEquipItems runs before equipItems_ is nulled because it only destroys rows while the
	/// list is still set.
	/// </summary>
	void OnDestroy() {
		this.scene_ = null;
		this.objEquipListParent_ = null;
		this.gridEquipList_ = null;
		this.scrollEquipList_ = null;
		this.scrollBarEquipList_ = null;
		this.labelSort_ = null;
		for(int i = 0; i < this.labelButtonChange_.Length; ++ i) {
			this.labelButtonChange_[i] = null;
		}
		this.labelButtonChange_ = null;
		this.labelNone_ = null;
		//素材アイテムクラスを削除
		ClearEquipItems();
		this.equipItems_ = null;
	}

	///////////////////////////////////////////////////////////////
	/// Callback.
	///////////////////////////////////////////////////////////////

	/// <summary>
	/// UIの初期化
	/// </summary>
	public void InitScene() {
		//装備品リストを作成する
		CreateEquipList();
		//移動ボタンを初期化
		UpdateButtonChange();
		//ソートボタンを初期化
		UpdateLabelSort();
	}

	/// <summary>
	/// 素材アイテムクラスを削除
	/// </summary>
	public void ClearEquipItems() {
		// Unity's Destroy removes objects at the end of the frame, but the list is emptied at
		// once, so the next build numbers its rows from zero.
		if(this.equipItems_ != null) {
			foreach(CmpSelectSellEquipItem itemData in this.equipItems_) {
				if(itemData != null) {
					GameObject obj = itemData.gameObject;
					GameObject.Destroy(obj);
				}
			}
			this.equipItems_.Clear();
		}
	}

	/// <summary>
	/// 戻るボタンの処理
	/// </summary>
	public void ExeBackButton() {

		//素材アイテムクラスを削除
		ClearEquipItems();

		//ひとつ前のUIを表示する
		this.scrollBarEquipList_.value = 0;
		//一旦 Grid を再始動してから、再整列させます。
		this.gridEquipList_.enabled = true;
		// The scroll position is reset and the grid re-enabled before Reposition so that the
		// emptied parent is laid out again.
		this.gridEquipList_.Reposition();
	}

	/// <summary>
	/// 装備リストを作成
	/// </summary>
	public void CreateEquipList() {
		// _CreateEquipList never yields once res is true, so the whole build runs to completion
		// inside this StartCoroutine call.
		StartCoroutine( _CreateEquipList() );
	}
	
	/// <summary>
	/// 装備リストを作成
	/// </summary>
	private IEnumerator _CreateEquipList() {
		bool res = false;

		// The loading dialog shown here is dismissed at the end of the same build.
		if(this.scene_ != null) {
			//ロード中UIを表示し、タッチイベントなどを無効化する
			this.scene_.ShowLoadingDialog();
		}

		//装備保持数
		int fitmentHavesNum = 0;
		// The total held volume picks the empty-list message: one text for owning nothing at all,
		// another for owning items that the filters exclude. For example, entries with volumes 0
		// and 3 give 3, which selects the second text.
		if(this.scene_.myFitment_ != null) {
			foreach(AllInOneFitmentData fitmentData in this.scene_.myFitment_) {
				fitmentHavesNum += fitmentData.volume_;
			}
		}

		if (fitmentHavesNum <= 0) {
			this.labelNone_.text = "所持している装備品がありません";
		} else {
			this.labelNone_.text = "該当する装備品がありません";
		}

		if(this.scene_.myFitment_ != null) {
			ArrayList array = new ArrayList();
			foreach(AllInOneFitmentData fitmentData in this.scene_.myFitment_) {
				//属性で条件に当てはまったかどうか
				bool hitAttribute = false;
				// An item matches when any colour switched on in the sort window has an
				// attribute_def_ value above 100. For example, GREEN 120 sets the flag when
				// sort_green is on, but not when only sort_red is on.
				if((this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_green] && fitmentData.master_.attribute_def_[UnitParam.ATTRIBUTE.GREEN] > 100) ||
					(this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_blue] && fitmentData.master_.attribute_def_[UnitParam.ATTRIBUTE.BLUE] > 100) ||
					(this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_red] && fitmentData.master_.attribute_def_[UnitParam.ATTRIBUTE.RED] > 100) ||
					(this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_purple] && fitmentData.master_.attribute_def_[UnitParam.ATTRIBUTE.PURPLE] > 100) ||
					(this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_orange] && fitmentData.master_.attribute_def_[UnitParam.ATTRIBUTE.ORANGE] > 100) ||
					(this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_yellow] && fitmentData.master_.attribute_def_[UnitParam.ATTRIBUTE.YELLOW] > 100) ||
					(this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_black] && fitmentData.master_.attribute_def_[UnitParam.ATTRIBUTE.BLACK] > 100) ) {
					hitAttribute = true;
				}
				//絞り込みます
				if((!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_sword] && fitmentData.master_.type_.id_ == 1) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_naginata] && fitmentData.master_.type_.id_ == 2) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_yari] && fitmentData.master_.type_.id_ == 3) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_ono] && fitmentData.master_.type_.id_ == 4) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_flail] && fitmentData.master_.type_.id_ == 5) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_bow] && fitmentData.master_.type_.id_ == 6) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_kama] && fitmentData.master_.type_.id_ == 7) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_bomb] && fitmentData.master_.type_.id_ == 8) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_re_iron] && fitmentData.master_.rank_ == 0) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_re_bronze] && fitmentData.master_.rank_ == 1) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_re_silver] && fitmentData.master_.rank_ == 2) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_re_gold] && fitmentData.master_.rank_ == 3) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_re_mythril] && fitmentData.master_.rank_ == 4) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_re_orichalcon] && fitmentData.master_.rank_ == 5) ||
					(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_re_blank] && fitmentData.master_.rank_ == 6) ) {
					// An item is dropped when the switch for its weapon type id (1 to 8) or for
					// its rank (0 to 6) is off, so both its type and its rank must be enabled to
					// stay.
					continue;
				}
				//能力値プラスとして
				int total = 0;
				// Sums each attribute's offset from 100. For example, GREEN 120 and RED 90 with
				// the rest at 100 give 10.
				foreach(int val in fitmentData.master_.attribute_def_.Values) {
					total += (val - 100);
				}
				// A zero total, from neutral attributes or from offsets that cancel out, keeps the
				// item only when sort_attribute is on. A nonzero total keeps it only when
				// hitAttribute was set.
				if(total == 0) {
					if(!this.scene_.sortEquipWindow_.sortSwitch_[(int)SmithyScene.SORT_EQUIP.sort_attribute]) {
						continue;
					}
				} else {
					if(!hitAttribute) {
						continue;
					}
				}
				//ソートに配列
				array.Add(fitmentData);
			}

			//一度配列に変換
			AllInOneFitmentData[] fitmentList = CommonUtility.ListToArray<AllInOneFitmentData>(array);

			//レアリティ降順で並び変え
			System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Rarity());

			//対象の選び方によって変化
			foreach (SmithyData.Statics.LABEL_SORT_TARGET label in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET))) {
				// Rarity order is the base. The first enum value whose sortTarget_ flag is set
				// chooses the comparer, and the outer break stops the search, so only one target
				// applies. With no flag set, the rarity order stays.
				if (this.scene_.sortEquipWindow_.sortTarget_[(int)label]) {
					switch (label) {
						case SmithyData.Statics.LABEL_SORT_TARGET.target_atk:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Atk());
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_def:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Def());
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_eva:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Eva());
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_hit:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Hit());
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_hp:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_HP());
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_int:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Int());
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_kana:
							try{
								// Each kana reading is paired with its master id as "reading_id".
								// The strings are sorted with a case-insensitive ja-JP comparer
								// and mapped back to fitments by parsing the second
								// underscore-separated segment. For example, "reading_12" yields
								// id 12.
								string[] kanaArary = new string[fitmentList.Length];
								for(int i = 0; i < fitmentList.Length; ++ i) {
									kanaArary[i] = fitmentList[i].master_.name_kana_ + "_" + fitmentList[i].master_.id_;
								}
								System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("ja-JP");
							    System.StringComparer cmp = System.StringComparer.Create(ci, true);
								System.Array.Sort(kanaArary, cmp);
								AllInOneFitmentData[] fitmentListSort = new AllInOneFitmentData[fitmentList.Length];
								for(int i = 0; i < kanaArary.Length; ++ i) {
									int id = int.Parse(kanaArary[i].Split('_')[1]);
									foreach(AllInOneFitmentData fitmentData in fitmentList) {
										if(id == fitmentData.master_.id_) {
											// The first fitment whose master id equals the parsed
											// id fills the sorted slot.
											fitmentListSort[i] = fitmentData;
											break;
										}
									}
								}
								// fitmentList is replaced only after the whole mapping finishes.
								// If parsing or culture creation throws, the exception is
								// swallowed and the prior order is kept.
								fitmentList = fitmentListSort;
							}catch(System.Exception) {
							}
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_rare:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Rarity());
							break;
						case SmithyData.Statics.LABEL_SORT_TARGET.target_type:
							System.Array.Sort(fitmentList, new SmithyData.SortEquip.Sort_Type());
							break;
					}
					break;
				}
			}

			if(fitmentList != null) {
				for(int i = 0; i < fitmentList.Length; ++ i) {
					AllInOneFitmentData fitmentData = null;
					// Ascending order reads the sorted array forward. Otherwise index (Length - 1)
					// - i walks it backward; for example, Length 5 and i 0 read element 4.
					if(this.scene_.sortEquipWindow_.sortSort_[(int)SmithyScene.LABEL_SORT_SORT.up]) {
						fitmentData = fitmentList[i];
					} else {
						fitmentData = fitmentList[(fitmentList.Length - 1) - i];
					}
					//所持１つ以上
					if(fitmentData.volume_ > 0) {
						//１行
						GameObject materialItem = (GameObject)Instantiate(
							Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpSelectSellEquipItem.PrefabPath),
							Vector3.zero,
							Quaternion.identity);
						// Rows sit under objEquipListParent_ at the local origin with unit scale,
						// leaving placement to the grid's Reposition.
						materialItem.transform.parent = this.objEquipListParent_.transform;
						materialItem.transform.localPosition = Vector3.zero;
						materialItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						// The name uses the zero-padded count of rows built so far. For example,
						// the eighth row is "SelectSellEquipItem_0007".
						materialItem.transform.name = "SelectSellEquipItem_" + string.Format("{0:0000}",this.equipItems_.Count);

						CmpSelectSellEquipItem itemData = materialItem.GetComponent<CmpSelectSellEquipItem>();
						if(itemData) {
							// Rows take the current itemDrawMode_, so a rebuild keeps the mode the
							// player last chose.
							itemData.SetData(
								fitmentData,
								(CmpSelectSellEquipItem.DrawMode)(this.itemDrawMode_),
								this.scene_);
							//売却数量確認ウィンドウ
							itemData.sellEquipNumWindow_ = this.scene_.sellEquipNumWindow_;
							//ロック状態切り替え時の命令
							itemData.changeLockDelegate_ = OnChangeLockState;
						}
						// Only held items (volume above zero) reach this point, so fitments sold
						// down to zero disappear on rebuild.
						this.equipItems_.Add(itemData);
					}
				}
			}
			res = true;
		} else {
			//なんでだ
			res = true;
		}
		//スクロールを上に
		this.scrollBarEquipList_.value = 0;
		//一旦 Grid を再始動してから、再整列させます。
		this.gridEquipList_.enabled = true;
		// Reposition runs once, after all rows exist, to lay them out in insertion order.
		this.gridEquipList_.Reposition();

		//アイテムがない場合
		if(this.equipItems_.Count > 0) {
			// The none label and the scroll bar are shown alternately, depending on whether any
			// row was built.
			this.labelNone_.gameObject.SetActive(false);
			this.scrollBarEquipList_.gameObject.SetActive(true);
		} else {
			this.labelNone_.gameObject.SetActive(true);
			this.scrollBarEquipList_.gameObject.SetActive(false);
		}

		// res is already true on every path that reaches here, so no frame passes before the
		// dialog is dismissed.
		while(!res) {
			yield return 0;
		}
		if(this.scene_ != null) {
			//ロード中UIを消して、タッチイベントなどの処理を復活させる
			this.scene_.DismissLoadingDialgog(null);
		}
	}
	
	/// <summary>
	/// ロック状態変更時
	/// </summary>
	private void OnChangeLockState(int _id, bool _lock) {
		//ロック状態を一致させるために、自分リストをいじる
		this.scene_.ChangeLockStateMyFitment(_id, _lock);
	}

	/// <summary>
	/// 装備品売却成功時の挙動
	/// </summary>
	public void OnSuccessSell(int _id, int _num) {
		//売却した装備品を破棄する
		UpdateSellEquip(_id, _num);
	}
	/// <summary>
	/// 素材を削除する
	/// </summary>
	private void UpdateSellEquip(int _id, int _num) {
		// The sale is applied to the scene's fitment list through SellMyFitment before the
		// rebuild, so the new rows reflect the reduced volumes.
		StartCoroutine( _UpdateSellEquip(_id, _num) );
	}
	/// <summary>
	/// 素材を削除する
	/// </summary>
	private IEnumerator _UpdateSellEquip(int _id, int _num) {
		// CreateEquipList shows and dismisses its own dialog within its call, and this method then
		// dismisses the dialog it opened here.
		if(this.scene_ != null) {
			//ロード中UIを表示し、タッチイベントなどを無効化する
			this.scene_.ShowLoadingDialog();
		}
		//表面上の素材情報から削除
		this.scene_.SellMyFitment(_id, _num);
		//素材アイテムクラスを削除
		ClearEquipItems();

		//装備品リストを作成する
		CreateEquipList();

		if(this.scene_) {
			//ロード中UIを消して、タッチイベントなどの処理を復活させる
			this.scene_.DismissLoadingDialgog(null);
		}
		yield return 0;
	}

	/// <summary>
	/// 表示切替のボタンの状態を変更
	/// </summary>
	private void UpdateButtonChange() {
		// Every indicator is hidden first, so exactly the one for the current mode ends up
		// visible.
		for(int i = 0; i < this.labelButtonChange_.Length; ++ i) {
			this.labelButtonChange_[i].SetActive(false);
		}
		this.labelButtonChange_[this.itemDrawMode_].SetActive(true);
	}

	/// <summary>
	/// ラベル情報変更時に
	/// </summary>
	private void OnCloseSortWindow() {
		//ボタン状態を変更
		UpdateLabelSort();
		//素材アイテムクラスを削除
		ClearEquipItems();
		//装備品リストを作成する
		CreateEquipList();
	}
	
	/// <summary>
	/// ラベルソートのボタンの状態を変更
	/// </summary>
	private void UpdateLabelSort() {
		//対象の選び方によって変化
		string text = string.Empty;
		// The same first-set-flag rule used in the list build picks the text, so the label names
		// the order actually applied. The up flag then appends the ascending or descending suffix.
		foreach (SmithyData.Statics.LABEL_SORT_TARGET label in System.Enum.GetValues(typeof(SmithyData.Statics.LABEL_SORT_TARGET))) {
			if (this.scene_.sortEquipWindow_.sortTarget_[(int)label]) {
				switch (label) {
					case SmithyData.Statics.LABEL_SORT_TARGET.target_atk:
						text = "攻撃";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_def:
						text = "防御";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_eva:
						text = "回避";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_hit:
						text = "命中";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_hp:
						text = "体力";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_int:
						text = "魔力";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_kana:
						text = "名前";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_rare:
						text = "レアリティ";
						break;
					case SmithyData.Statics.LABEL_SORT_TARGET.target_type:
						text = "タイプ";
						break;
				}
				break;
			}
		}
		//昇順か降順か
		if (this.scene_.sortEquipWindow_.sortSort_[(int)SmithyScene.LABEL_SORT_SORT.up]) {
			text += " 昇順";
		} else {
			text += " 降順";
		}
		this.labelSort_.text = text;
	}

	/// <summary>
	/// ドラッグ開始時の挙動
	/// </summary>
	private void onDragStarted() {
	}

	/// <summary>
	/// ソートボタン
	/// </summary>
	public void OnClickButtonSort() {
		//ボタン状態を変更
		this.scene_.sortEquipWindow_.closeSortDelegate_ = OnCloseSortWindow;
		// The close delegate is set before the window opens, so closing it runs OnCloseSortWindow,
		// which refreshes the label and rebuilds the list with the new switches.
		this.scene_.sortEquipWindow_.OpenWindow();
	}
	/// <summary>
	/// 表示変更ボタン
	/// </summary>
	public void OnClickButtonChange() {
		// The mode cycles 0, 1, 2, 0. Existing rows are switched through SetMode instead of being
		// rebuilt, and null rows are skipped.
		++ this.itemDrawMode_;
		if(this.itemDrawMode_ >= 3) {
			this.itemDrawMode_ = 0;
		}
		if(this.equipItems_ != null) {
			foreach(CmpSelectSellEquipItem itemData in this.equipItems_) {
				if(itemData != null) {
					itemData.SetMode((CmpSelectSellEquipItem.DrawMode)this.itemDrawMode_);
				}
			}
		}
		//ボタン状態を変更
		UpdateButtonChange();
	}
}
