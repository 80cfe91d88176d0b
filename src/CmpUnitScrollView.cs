/*
 * Shows a player's units as a filtered, sorted grid of CmpUnitItem entries inside an NGUI scroll
 * view, and keeps the filter, sort and display-mode choices in save data as a small JSON string. A
 * caller passes units to MakeList, which loads UnitOptionAsset and then calls LoadSort. LoadSort
 * reads the saved JSON (or DefaultSort), fills the three state dictionaries, rebuilds the items
 * and applies the species toggle, which leads to _UpdateList. _UpdateList filters list_ with
 * sort_switch_, sorts it, renames or creates items through MakeObj and starts LoadUnit/_LoadUnit
 * to fetch face sprites. The state dictionaries exist only after LoadSort, so every tap handler
 * and list update depends on it having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component for the unit list screen; tap handlers on the sort window, the right-hand species
/// toggles and the info window all write to the shared sort state and then trigger a rebuild
/// through UpdateList.
/// </summary>
public class CmpUnitScrollView : MonoBehaviour {
	/// <summary>
	/// Sort order; OnTap_switch keeps the two entries of sort_sort_ mutually exclusive, and
	/// _UpdateList treats anything other than sort_up being on as descending.
	/// </summary>
	public enum LABEL_SORT {
		sort_up,		//昇順
		sort_down,		//降順
	}

	/// <summary>
	/// Sort keys; their ToString names are matched against child objects of window_sort_ and
	/// written to the saved "target" field, so renaming a member breaks both lookups and saved
	/// data. _UpdateList applies only the first member, in enum order, whose flag is on.
	/// </summary>
	public enum LABEL_SORT_TARGET {
		target_rare,	//レアリティ
		target_kana,	//名前
		target_type,	//タイプ
		target_id,		//図鑑NO
		target_lv,		//レベル
		target_get,		//入手した順

		target_hp,
		target_atk,
		target_def,
		target_int,
		target_eva,
		target_hit,
	}

	/// <summary>
	/// Filter switches, saved as one '1'/'0' character per member in enum order (25 members, so 25
	/// characters). Appending a member keeps old saves valid, because LoadSort treats missing
	/// trailing characters as on; inserting one shifts every later flag. The first four form a
	/// species group that ChangeRightToggle keeps as a single choice.
	/// </summary>
	public enum LABEL_SWITCH {
		switch_spe_human,		//種族	- 人間
		switch_spe_demihuman,	//種族	- 亜人間
		switch_spe_beast,		//種族	- 獣人間
		switch_spe_all,			//種族	- すべて

		switch_att_none,		//属性	- なし
		switch_att_red,			//属性	- 赤
		switch_att_blue,		//属性	- 青
		switch_att_green,		//属性	- 緑
		switch_att_purple,		//属性	- 紫
		switch_att_orange,		//属性	- 橙
		switch_att_yellow,		//属性	- 黄
		switch_att_black,		//属性	- 黒

		switch_type_heavy,				//タイプ	- 重歩兵
		switch_type_light,				//タイプ	- 軽歩兵
		switch_type_long_range,			//タイプ	- 長距離歩兵
		switch_type_magic_user,			//タイプ	- 魔法歩兵
		switch_type_logistic_support,	//タイプ	- 兵站歩兵
		switch_type_medical_care,		//タイプ	- 医療歩兵

		switch_rare_n,	//レアリティ	- N
		switch_rare_np,	//レアリティ	- N+
		switch_rare_r,	//レアリティ	- R
		switch_rare_rp,	//レアリティ	- R+
		switch_rare_sr,	//レアリティ	- SR
		switch_rare_ssr,//レアリティ	- SSR
		switch_rare_le,//レアリティ	- LE
	}

	/// <summary>
	/// Sort window; it needs a child named after every LABEL_SWITCH, LABEL_SORT_TARGET and
	/// LABEL_SORT member, because LoadSort and OnTap_switch use each Find result directly.
	/// </summary>
	public GameObject window_sort_=null;
	/// <summary>
	/// Prefab cloned under grid_ for every new list entry; it must carry a CmpUnitItem.
	/// </summary>
	public GameObject unitItem_=null;
	/// <summary>
	/// Prefab for the unit info window; CreateUnitInfoWindow instantiates it once.
	/// </summary>
	public GameObject prefab_unitInfo_=null;
	/// <summary>
	/// Parent whose children, named after the four species switches, supply the UIToggles that
	/// Start collects.
	/// </summary>
	public GameObject rightToggle_=null;		// ソート項目・ユニット種族

	public int list_start_x_=-475;
	public int list_start_y_=150;
	public int list_x_len_=5;
	/// <summary>
	/// Item container; its custom sort orders children by their numeric names, and SetActiveItem
	/// reads its cellHeight and maxPerLine.
	/// </summary>
	public UIGrid grid_=null;
	/// <summary>
	/// Shown only while the filtered list has at least one unit.
	/// </summary>
	public GameObject draggable_=null;

	/// <summary>
	/// Offset added to every display position in MakeObj; with 10, the first shown unit is named
	/// "10".
	/// </summary>
	public int list_start_index_;		// リストスタート時のIndex

	public static readonly int tutorial_selectItemIndex = 5;		// チュートリアル用編成画面のチェックボックスに表示するナンバー
	public static readonly int tutorial_setFormationPos = 5;		// チュートリアル用編成のナンバー

	//==========================ユニットワインドウ関連処理==========================
	GameObject	window_unitInfo_;	// ユニット情報表示用のウィンドウ
	//==========================ユニットスクロール関連処理==========================
	private Dictionary<string, UnitAsset> unitAssetList_{get; set;}
	/// <summary>
	/// Assigned in the MakeList load callback; MakeObj and the info window read rarity piece and
	/// type icon sprites from it, so neither works before that callback.
	/// </summary>
	UnitOptionAsset unitOptionAsset_;
	/// <summary>
	/// Image names with a load in progress, so that a second _LoadUnit run does not start the same
	/// load; each entry is removed on success or failure.
	/// </summary>
	private Dictionary<string, bool> loadingUnitAssetList_=new Dictionary<string, bool>();
	/// <summary>
	/// Generation counter: each _LoadUnit run takes the next number and stops once a newer run has
	/// raised it.
	/// </summary>
	int loadingStartCount_=0;

	/// <summary>
	/// Display-mode button; its mode is saved with the sort and reapplied after every rebuild.
	/// </summary>
	CmpUnitScrollViewChange cmpScrollChange_;
	bool needPlayer	=false;								// プレイヤーを表示するかしないか判定用
	/// <summary>
	/// Null means every unit counts as open. Otherwise units whose master ID is missing get their
	/// open flag cleared, are skipped for sprite loading, and switch the info window to gallery
	/// mode.
	/// </summary>
	int[] unitOpenId_=null;								// オープン対象となるユニットのマスターID
	/// <summary>
	/// Full unfiltered input. Filtering is redone on every update, so changing a switch never loses
	/// units.
	/// </summary>
	AllInOneUnitData[] list_=null;						// リスト対象
	/// <summary>
	/// Every created item; MakeObj reuses entries by partyId_ across updates, and only ClearAllUnit
	/// destroys them.
	/// </summary>
	List<CmpUnitItem> itemList_=new List<CmpUnitItem>();	// 生成したリストのリスト
	/// <summary>
	/// The three state dictionaries are created in LoadSort; UpdateList, SaveSort and OnTap_switch
	/// index them and need it to have run.
	/// </summary>
	Dictionary<LABEL_SWITCH, bool> sort_switch_=null;		// SWITCHの状態管理用
	Dictionary<LABEL_SORT_TARGET, bool> sort_target_=null;	// SORT_TARGETの状態管理用
	Dictionary<LABEL_SORT, bool> sort_sort_=null;			// SORTの状態管理用

	/// <summary>
	/// Holds only species switches whose toggle child was found in Start.
	/// </summary>
	Dictionary<LABEL_SWITCH, UIToggle> rightToggles_=null;	// 右側トグルの管理用

	GameObject scrollView_;	// シーンに配置するUIScrollView
	UIScrollView uiScrollView_;	// シーンに配置するUIScrollView
	UIPanel panelScrollView_;
	UIScrollBar scrollBar_;
	GameObject labelNoUnit_;

	//==========================編成ウィンドウ関連処理==========================
	bool drawState_leader_	=false;	// リーダーアイコン描画するかどうか
	/// <summary>
	/// Formations as arrays of units; an item gets the formation icon when its partyId_ appears in
	/// any of them, and null disables formation marking.
	/// </summary>
	AllInOneUnitData[][] drawState_formation_=null;	// 編成アイコン描画するかどうか
	bool drawState_lock_	=false;	// ロックアイコン描画するかどうか

	/// <summary>
	/// Set by SetFirstRightToggle; when firstRightToggleSet_ is true, LoadSort selects it in place
	/// of the saved species choice.
	/// </summary>
	LABEL_SWITCH firstRightToggle_;
	bool firstRightToggleSet_=false;
	/// <summary>
	/// Cleared by MakeList and set at the end of the next _UpdateList. It decides whether
	/// ScrollSeted or the per-call callback runs, and whether right-toggle taps play a sound.
	/// </summary>
	bool scrollFirstSeted_=false;		// スクロールの初期化に成功したかフラグ
	public delegate void LoadEnd();
	/// <summary>
	/// Runs when an update completes for the first time after MakeList, or when UpdateList(true)
	/// completes; in those cases it runs in place of the _load callback.
	/// </summary>
	public LoadEnd ScrollSeted;		// スクロールの初期化終了デリゲート

	/// <summary>
	/// Runs after the rebuild that follows closing the sort window or tapping a right-hand toggle.
	/// </summary>
	public LoadEnd sortClosedDelegate_;

	/// <summary>
	/// While true, the Update* helpers change state without sound; it is true from Awake until
	/// LoadSort finishes, and during the bulk switch handlers.
	/// </summary>
	bool isSortLoad_			=false;	// ソートウィンドウのロードかどうかの判定用
	/// <summary>
	/// Once a _LoadUnit run finishes, later updates skip sprite loading until MakeList clears this
	/// flag.
	/// </summary>
	bool isEndUnitSpriteLoad_	=false;	// ユニット顔グラを読み込み終わっているかどうかの判定用

	public delegate void UnitLoadEnd(string _imgName, Sprite _sprite);	// スプライトロード終了時に実行するデリゲートの定義
	/// <summary>
	/// Listeners called with the image name and sprite after each successful face load; the info
	/// window registers one.
	/// </summary>
	public List<UnitLoadEnd> unitLoadEndDelegate_ =new List<UnitLoadEnd>();		// スプライトロード中にsetされたデリゲートを終了時に実行する用

	/// <summary>
	/// Copied onto each item in DrawStateUnitItem.
	/// </summary>
	bool	isFromPlayerScene_	=false;	// ユニット一覧画面から呼ばれたかどうか


	// クラスを継承して順序変更するのに失敗
	public class Sort_ObjectNumber : IComparer<Transform> {
		/// <summary>
		/// Orders grid children by the integer in their names, which MakeObj sets to display
		/// indices, so "3" comes before "12" (3 − 12 = −9) instead of following string order. A
		/// name that does not parse compares equal to everything.
		/// </summary>
		public int Compare(Transform t1, Transform t2) {
			int n1, n2;
			if (int.TryParse(t1.name, out n1) && int.TryParse(t2.name, out n2)) {
				return n1 - n2;
			} else {
				return 0;
			}
		}
	}
	/// <summary>
	/// Collection ID, then master ID, ascending. _UpdateList uses it as the base order, and
	/// target_id relies on it alone.
	/// </summary>
	public class Sort_ID : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			if(t1.master_.collectionId_==t2.master_.collectionId_){
				return t1.master_.id_ - t2.master_.id_;
			}else{
				return t1.master_.collectionId_-t2.master_.collectionId_;
			}
		}
	}
	/// <summary>
	/// Orders by partyId_, which the sort label calls acquisition order.
	/// </summary>
	public class Sort_PID : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			return t1.partyId_ - t2.partyId_;
		}
	}
	/// <summary>
	/// Attack plus equipment attack when fitmentData_ is present; for example 100 + 20 = 120
	/// against 130 returns −10. Ties fall back to collection ID and then master ID, which keeps
	/// results fixed even though Array.Sort is not stable.
	/// </summary>
	public class Sort_Atk : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			int atk1 = t1.atk_;
			int atk2 = t2.atk_;
			if(t1.fitmentData_!=null) atk1 += t1.fitmentData_.atk_;
			if(t2.fitmentData_!=null) atk2 += t2.fitmentData_.atk_;

			if(atk1==atk2){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return atk1-atk2;
			}
		}
	}
	/// <summary>
	/// Same pattern as Sort_Atk, using defence plus equipment defence.
	/// </summary>
	public class Sort_Def : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			int atk1 = t1.def_;
			int atk2 = t2.def_;
			if(t1.fitmentData_!=null) atk1 += t1.fitmentData_.def_;
			if(t2.fitmentData_!=null) atk2 += t2.fitmentData_.def_;

			if(atk1==atk2){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return atk1-atk2;
			}
		}
	}
	/// <summary>
	/// Same pattern as Sort_Atk, using HP plus equipment HP.
	/// </summary>
	public class Sort_HP : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			int atk1 = t1.hp_;
			int atk2 = t2.hp_;
			if(t1.fitmentData_!=null) atk1 += t1.fitmentData_.hp_;
			if(t2.fitmentData_!=null) atk2 += t2.fitmentData_.hp_;

			if(atk1==atk2){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return atk1-atk2;
			}
		}
	}
	/// <summary>
	/// Same pattern as Sort_Atk, using int_ plus the equipment value.
	/// </summary>
	public class Sort_Int : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			int atk1 = t1.int_;
			int atk2 = t2.int_;
			if(t1.fitmentData_!=null) atk1 += t1.fitmentData_.int_;
			if(t2.fitmentData_!=null) atk2 += t2.fitmentData_.int_;

			if(atk1==atk2){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return atk1-atk2;
			}
		}
	}
	/// <summary>
	/// Same pattern as Sort_Atk, using evasion plus equipment evasion.
	/// </summary>
	public class Sort_Eva : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			int atk1 = t1.eva_;
			int atk2 = t2.eva_;
			if(t1.fitmentData_!=null) atk1 += t1.fitmentData_.eva_;
			if(t2.fitmentData_!=null) atk2 += t2.fitmentData_.eva_;

			if(atk1==atk2){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return atk1-atk2;
			}
		}
	}
	/// <summary>
	/// Same pattern as Sort_Atk, using hit plus equipment hit.
	/// </summary>
	public class Sort_Hit : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			int atk1 = t1.hit_;
			int atk2 = t2.hit_;
			if(t1.fitmentData_!=null) atk1 += t1.fitmentData_.hit_;
			if(t2.fitmentData_!=null) atk2 += t2.fitmentData_.hit_;

			if(atk1==atk2){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return atk1-atk2;
			}
		}
	}
	/// <summary>
	/// Level, with the collection and master ID tie-break; equipment does not affect it.
	/// </summary>
	public class Sort_LV : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			if(t1.lv_==t2.lv_){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return t1.lv_-t2.lv_;
			}
		}
	}
	/// <summary>
	/// Rarity by the enum's numeric value, with the ID tie-break.
	/// </summary>
	public class Sort_Rarity : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			if(t1.master_.rarity_==t2.master_.rarity_){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return t1.master_.rarity_-t2.master_.rarity_;
			}
		}
	}
	/// <summary>
	/// Unit type by the enum's numeric value, with the ID tie-break.
	/// </summary>
	public class Sort_Type : IComparer<AllInOneUnitData> {
		public int Compare(AllInOneUnitData t1, AllInOneUnitData t2) {
			if(t1.master_.unitType_==t2.master_.unitType_){
				if(t1.master_.collectionId_==t2.master_.collectionId_){
					return t1.master_.id_-t2.master_.id_;
				}else{
					return t1.master_.collectionId_-t2.master_.collectionId_;
				}
			}else{
				return t1.master_.unitType_-t2.master_.unitType_;
			}
		}
	}


	// ユニット一覧画面から呼ばれたかどうか
	public bool IsFromPlayerScene{set{isFromPlayerScene_=value;}get{return isFromPlayerScene_;}}


	/// <summary>
	/// Save key for the sort JSON; SetSortSaveName changes it so that separate screens keep
	/// separate settings, and it must be set before LoadSort.
	/// </summary>
	SaveData.SD_STR saveData_	=SaveData.SD_STR.filter_unitlist_list;	// 保存情報名


	/// <summary>
	/// isSortLoad_ starts true so that the first LoadSort applies saved switches without sounds.
	/// </summary>
	void Awake()
	{
		isSortLoad_			=true;	// ソートリストはステージなどロード終了時にこのメソッドを呼ぶのですぐにロードする方針に変更
		isEndUnitSpriteLoad_=false;
		scrollFirstSeted_	=false;
		drawState_leader_	=false;
		drawState_formation_=null;
		drawState_lock_		=false;

		loadingStartCount_	=0;
		itemList_	=new List<CmpUnitItem>();
		unitLoadEndDelegate_=new List<UnitLoadEnd>();
	}
	/// <summary>
	/// Resolves children by the fixed names "Scroll View", "Scroll Bar", "nounit" and "btn_change",
	/// and hooks SetActiveItem to scroll bar changes, drag end and momentum so off-screen items are
	/// culled as the list moves.
	/// </summary>
	void Start()
	{
		scrollView_		=transform.Find("Scroll View").gameObject;
		uiScrollView_	=scrollView_.GetComponent<UIScrollView>();
		panelScrollView_=scrollView_.GetComponent<UIPanel>();

		scrollBar_=transform.Find("Scroll Bar").GetComponent<UIScrollBar>();
		EventDelegate.Add (scrollBar_.onChange, new EventDelegate (SetActiveItem));	// イベント追加
		scrollBar_.onDragFinished		=SetActiveItem;	// ドラッグが終了したら
		uiScrollView_.onMomentumMove	=SetActiveItem;	// スクロールビュー移動時

		labelNoUnit_=transform.Find("nounit").gameObject;

		cmpScrollChange_=transform.Find ("btn_change").GetComponent<CmpUnitScrollViewChange>();
		// Mode taps only persist; the new mode is read back from currentMode_ inside SaveSort.
		cmpScrollChange_.tapChangeDelegate_=OnTapChangeMode;

		rightToggles_=new Dictionary<LABEL_SWITCH, UIToggle>();
		// Only the four species labels get entries; any label without a matching child is left
		// out.
		foreach(LABEL_SWITCH label in System.Enum.GetValues(typeof(LABEL_SWITCH))){
			switch(label){
			case LABEL_SWITCH.switch_spe_human:
			case LABEL_SWITCH.switch_spe_demihuman:
			case LABEL_SWITCH.switch_spe_beast:
			case LABEL_SWITCH.switch_spe_all:
				Transform toggle=rightToggle_.transform.FindChild(label.ToString());
				if(toggle!=null){
					rightToggles_[label]=toggle.GetComponent<UIToggle>();
				}
				break;
			}
		}

		// The grid orders by numeric object name, which is why MakeObj renames items instead of
		// moving them.
		grid_.onCustomSort = (new Sort_ObjectNumber()).Compare;	// 置いた場所でしかソートできなかったので順序変更を諦める(汗)

		// MakeList makes the same check, so whichever runs first creates the window.
		if(window_unitInfo_==null){
			CreateUnitInfoWindow();
		}

		// Dictionary画面用
		string sceneName=Application.loadedLevelName;
		const string scene_dictionary="UnitDictionaryScene";
		// In the dictionary scene the level and acquisition sort buttons are hidden, and the rest
		// are laid out again in rows of five.
		if(scene_dictionary.CompareTo(sceneName)==0){
			Vector2 moveValue=new Vector2(225,50);	// 列移動量(225), 行移動量(50)
			int moveCount=0;
			// Casting i to the enum relies on its members being numbered 0, 1, 2 and so on without
			// gaps.
			for(int i=0;i<System.Enum.GetValues(typeof(LABEL_SORT_TARGET)).Length;i++){
				LABEL_SORT_TARGET sortType=(LABEL_SORT_TARGET)i;
				Transform sort=window_sort_.transform.Find(sortType.ToString());
				if(sort==null) continue;

				// 不要なソートの削除
				if(sortType==LABEL_SORT_TARGET.target_get || sortType==LABEL_SORT_TARGET.target_lv){
					sort.gameObject.SetActive(false);
				}else{
					// moveCount 0 gives x = −450, y = −100; moveCount 4 gives x = 450; moveCount 5
					// starts the second row at x = −450, y = −150. With all twelve buttons
					// present, ten remain and fill exactly two rows.
					float x=moveValue.x*((moveCount<5 ? moveCount : moveCount-5)) - moveValue.x*2;
					float y=-100  +(moveCount<5 ? 0 : 1)*-moveValue.y;
					sort.transform.localPosition=new Vector3(x,y,0);
					moveCount++;
				}
			}
		}
	}
	void Update()
	{}
	/// <summary>
	/// Drops the caches and the listener list. After this AddUnitLoadEndDelegate ignores new
	/// listeners, and MakeList creates fresh dictionaries.
	/// </summary>
	void OnDestroy()
	{
		if(unitAssetList_!=null){
			unitAssetList_.Clear();
			unitAssetList_=null;
		}
		if(loadingUnitAssetList_!=null){
			loadingUnitAssetList_.Clear();
			loadingUnitAssetList_=null;
		}
		if(unitLoadEndDelegate_!=null){
			unitLoadEndDelegate_.Clear();
			unitLoadEndDelegate_=null;
		}
	}

	//==========================標準ソートをJSONで作る処理==========================
	// JSON作成
	public static string DefaultSort()
	{
		// Yields {"switch":"<one 1 per LABEL_SWITCH member>", "target":"target_rare",
		// "sort":"sort_down", "mode":"Name"}, meaning every filter on, rarity descending, name
		// mode; SaveSort writes the same layout.
		string ret="{ \"switch\":\"";
		for(int i=0;i<System.Enum.GetValues(typeof(LABEL_SWITCH)).Length;i++){
			ret+="1";
		}
		ret+="\", \"target\":\""+LABEL_SORT_TARGET.target_rare.ToString();
		ret+="\", \"sort\":\""+LABEL_SORT.sort_down.ToString();
		ret+="\", \"mode\":\""+CmpUnitScrollViewChange.Mode.Name.ToString();
		ret+="\"}";
		
		return ret;
	}
	// ソート情報をセーブデータから読み込み、表示
	public void LoadSort()
	{
		// A null result means nothing is saved under saveData_ yet, so the defaults are used.
		string json=SaveDataManager.GetInstance().Get(saveData_, null);
		if(json==null){
			json=DefaultSort();
		}
		
		JsonData data=new JsonData();
		data.Parse (json);
		
		
		// スイッチ
		string switchini=data.GetString("switch");
		// Ends as the last species switch, in enum order, that is on and has a toggle. Saved
		// "0101…" turns on demihuman and all, so all is chosen.
		LABEL_SWITCH activeSwitch=LABEL_SWITCH.switch_spe_all;	// 最低でもspeはオンになるので選択中のユニット種族トグルを表示対象に
		sort_switch_=new Dictionary<LABEL_SWITCH, bool>();	// データ初期化
		for(int i=0;i<System.Enum.GetValues(typeof(LABEL_SWITCH)).Length;i++){
			// Character i of the saved string belongs to the enum member at position i.
			LABEL_SWITCH label=(LABEL_SWITCH)System.Enum.GetValues(typeof(LABEL_SWITCH)).GetValue(i);
			GameObject obj=window_sort_.transform.Find(label.ToString()).gameObject;

			bool isSwitch=true;
			if(switchini.Length<i+1){	// 項目が増えて、jsonの内容が古い場合ここに来る
				isSwitch=true;
			}else{
				isSwitch=(switchini.Substring(i,1)=="1");
			}
			UpdateSwitch(obj, label, isSwitch);
			
			// UpdateSwitch has already stored the flag; these checks only limit which labels can
			// become activeSwitch.
			if (rightToggles_==null) continue;
			if (!rightToggles_.ContainsKey(label)) continue;
			if(sort_switch_[label]){	// 有効になっているトグルを保存しておく
				activeSwitch=label;
			}
		}

		// ソート対象
		string target=data.GetString("target");
		// Only the member whose name equals the saved string is turned on. An unknown string
		// leaves every target off, so _UpdateList keeps collection order with an empty sort label.
		sort_target_=new Dictionary<LABEL_SORT_TARGET, bool>();	// データ初期化
		foreach(LABEL_SORT_TARGET label in System.Enum.GetValues(typeof(LABEL_SORT_TARGET))){
			GameObject obj=window_sort_.transform.Find(label.ToString()).gameObject;
			UpdateSortTarget(obj, label, target==label.ToString());
		}

		// 昇降順
		string sort=data.GetString("sort");
		sort_sort_=new Dictionary<LABEL_SORT, bool>();	// データ初期化
		foreach(LABEL_SORT label in System.Enum.GetValues(typeof(LABEL_SORT))){
			GameObject obj=window_sort_.transform.Find(label.ToString()).gameObject;
			// If neither name matches, sort_up stays off and the list comes out descending.
			UpdateSort(obj, label, sort==label.ToString());
		}

		// 表示モード
		string mode=data.GetString("mode");
		// A non-empty but unknown mode string leaves currentMode_ as it was.
		if(mode!=null && mode.Length>0){
			foreach(CmpUnitScrollViewChange.Mode tmpMode in System.Enum.GetValues(typeof(CmpUnitScrollViewChange.Mode))){
				if(mode==tmpMode.ToString()){
					cmpScrollChange_.currentMode_=tmpMode;
					break;
				}
			}
		}else{
			cmpScrollChange_.currentMode_=CmpUnitScrollViewChange.Mode.Name;
		}

		// From here on, switch changes play sounds.
		isSortLoad_=false;

		// Destroys every item and creates one per non-null unit. All of them get the same
		// provisional name, and they keep drawItem false until _UpdateList reuses them through
		// MakeObj.
		ClearAllUnit();		// リスト削除
		MakeAllUnit();		// 表示対象ユニットを表示

		// ユニット種族の初期表示設定を行う(編成画面から来たときはすべてにする)
		if(firstRightToggleSet_==true){
			ChangeRightToggle(firstRightToggle_, true);
		}else{
			ChangeRightToggle(activeSwitch, true);
		}
	}
	// 現在のソート情報を保存
	public void SaveSort()
	{
		// Writes the DefaultSort layout: one character per switch in enum order, then the first
		// target and order that are on (an empty string if none), then the current mode name.
		string save="{ \"switch\":\"";
		// スイッチ
		for(int i=0;i<System.Enum.GetValues(typeof(LABEL_SWITCH)).Length;i++){
			LABEL_SWITCH label=(LABEL_SWITCH)System.Enum.GetValues(typeof(LABEL_SWITCH)).GetValue(i);
			
			if(sort_switch_[label]){
				save+="1";
			}else{
				save+="0";
			}
		}
		save+="\", \"target\":\"";
		// ソート対象
		foreach(LABEL_SORT_TARGET label in System.Enum.GetValues(typeof(LABEL_SORT_TARGET))){
			if(sort_target_[label]){
				save+=label.ToString();
				break;
			}
		}
		save+="\", \"sort\":\"";
		// 昇降順
		foreach(LABEL_SORT label in System.Enum.GetValues(typeof(LABEL_SORT))){
			if(sort_sort_[label]){
				save+=label.ToString();
				break;
			}
		}
		save+="\", \"mode\":\"";
		// 表示モード
		save+=cmpScrollChange_.currentMode_.ToString();
		save+="\"}";

		SaveDataManager.GetInstance().Set(saveData_, save);
	}

	// リスト作成(プレイヤー無し)
	public void MakeList(AllInOneUnitData[] _units, int[] _openId)
	{
		MakeList(_units, _openId, false);
	}

	// リスト作成(プレイヤー有り)
	public void MakeList(AllInOneUnitData[] _units, bool _player=false)
	{
		MakeList(_units, null, _player);
	}

	// リスト作成(プレイヤー可否、指定あり)
	public void MakeList(AllInOneUnitData[] _units, int[] _openId, bool _player)
	{
		// Without needPlayer, the player's own unit is skipped during filtering.
		needPlayer=_player;// プレイヤーを含めるかどうか(じゃなければゲーム中のユニット選択でプレイヤーが出たりする

		if(list_!=null){
			list_=null;
		}
		list_=_units;
		unitOpenId_=_openId;

		// The sprite caches persist across MakeList calls, so sprites already loaded are reused.
		if(unitAssetList_==null){
			unitAssetList_=new Dictionary<string, UnitAsset>();
		}
		if(loadingUnitAssetList_==null){
			loadingUnitAssetList_=new Dictionary<string, bool>();
		}

		if(window_unitInfo_==null){
			CreateUnitInfoWindow();
		}

		// アイコン, コマ, タイプ異常
		UnitOptionAsset.Load(delegate(UnitOptionAsset _data) {
			// Runs once UnitOptionAsset has loaded. It clears the flags so that the next update
			// reloads sprites and fires ScrollSeted, then rebuilds everything through LoadSort.
			unitOptionAsset_=_data;
			
			isEndUnitSpriteLoad_=false;
			scrollFirstSeted_=false;	// スクロールの初期化フラグを落とす
			
			LoadSort();	// ソートウィンドウ描画
		},true);
	}

	/// <summary>
	/// Runs the update as a coroutine; _load is called at the end only when that update does not
	/// count as the first.
	/// </summary>
	public void UpdateList(LoadEnd _load)
	{
		StartCoroutine(_UpdateList(false, _load));
	}
	public void UpdateList(bool _first=false)
	{
		StartCoroutine(_UpdateList(_first, null));
	}
	// リストの更新
	IEnumerator _UpdateList(bool _first, LoadEnd _load)
	{
		// Marks every item as not drawn; MakeObj marks again those that pass the filter, and
		// SetActiveItem skips the rest.
		foreach(CmpUnitItem item in itemList_){
			item.SetDrawItem(false);
		}
		uiScrollView_.ResetPosition();
		yield return 0;	// 1F処理を置かないと先に移動したオブジェクトが消える

		// ソート
		bool sortUp=false;
		ArrayList unitArray = new ArrayList();

		foreach(AllInOneUnitData unit in list_){
			if(unit==null) continue;
			
			// プレイヤーは無視するかどうか
			if(unit.IsPlayer()==false || needPlayer==true){
				// A unit is dropped if any switch that is off matches it. Species switches count
				// only while switch_spe_all is off. Each colour is tested with attribute_def_ > 0,
				// so with red on and blue off, a unit with red 10 and blue 5 is dropped.
				if(	
				   (sort_switch_[LABEL_SWITCH.switch_spe_all]==false && (
					(sort_switch_[LABEL_SWITCH.switch_spe_human]==false && unit.master_.species_==UnitParam.SPECIES.HUMAN) ||				// 人間除外
					(sort_switch_[LABEL_SWITCH.switch_spe_demihuman]==false && unit.master_.species_==UnitParam.SPECIES.DEMIHUMAN) ||	// 亜人間除外
					(sort_switch_[LABEL_SWITCH.switch_spe_beast]==false && unit.master_.species_==UnitParam.SPECIES.BEAST)))			//ケモミミ除外
				   ||
				   (sort_switch_[LABEL_SWITCH.switch_att_red]==false && unit.attribute_def_[UnitParam.ATTRIBUTE.RED]>0)			||	// 赤属性外
				   (sort_switch_[LABEL_SWITCH.switch_att_blue]==false && unit.attribute_def_[UnitParam.ATTRIBUTE.BLUE]>0)			||	// 青属性外
				   (sort_switch_[LABEL_SWITCH.switch_att_purple]==false && unit.attribute_def_[UnitParam.ATTRIBUTE.PURPLE]>0)		||	// 紫属性外
				   (sort_switch_[LABEL_SWITCH.switch_att_green]==false && unit.attribute_def_[UnitParam.ATTRIBUTE.GREEN]>0)			||	// 緑属性外
				   (sort_switch_[LABEL_SWITCH.switch_att_orange]==false && unit.attribute_def_[UnitParam.ATTRIBUTE.ORANGE]>0)		||	// 橙属性外
				   (sort_switch_[LABEL_SWITCH.switch_att_yellow]==false && unit.attribute_def_[UnitParam.ATTRIBUTE.YELLOW]>0)		||	// 黄属性外
				   (sort_switch_[LABEL_SWITCH.switch_att_black]==false && unit.attribute_def_[UnitParam.ATTRIBUTE.BLACK]>0)		||	// 黒属性外				
				   (sort_switch_[LABEL_SWITCH.switch_type_heavy]==false && unit.master_.unitType_==UnitParam.UNIT_TYPE.HEAVY)				||	// 重歩兵除外
				   (sort_switch_[LABEL_SWITCH.switch_type_light]==false && unit.master_.unitType_==UnitParam.UNIT_TYPE.LIGHT)				||	// 軽歩兵除外
				   (sort_switch_[LABEL_SWITCH.switch_type_long_range]==false && unit.master_.unitType_==UnitParam.UNIT_TYPE.LONGRANGE)		||	// 長距離歩兵除外
				   (sort_switch_[LABEL_SWITCH.switch_type_magic_user]==false && unit.master_.unitType_==UnitParam.UNIT_TYPE.MAGIC)			||	// 魔法歩兵除外
				   (sort_switch_[LABEL_SWITCH.switch_type_logistic_support]==false && unit.master_.unitType_==UnitParam.UNIT_TYPE.SUPPORT)	||	// 兵站歩兵除外
				   (sort_switch_[LABEL_SWITCH.switch_type_medical_care]==false && unit.master_.unitType_==UnitParam.UNIT_TYPE.MEDICAL)		||	// 医療歩兵除外
				   
				   (sort_switch_[LABEL_SWITCH.switch_rare_n]==false && unit.master_.rarity_==UnitParam.UNIT_RARITY.N)					||	// レア度 	- N除外
				   (sort_switch_[LABEL_SWITCH.switch_rare_np]==false && unit.master_.rarity_==UnitParam.UNIT_RARITY.N_PLUS)			||	// レア度 	- N+除外
				   (sort_switch_[LABEL_SWITCH.switch_rare_r]==false && unit.master_.rarity_==UnitParam.UNIT_RARITY.R)					||	// レア度 	- R除外
				   (sort_switch_[LABEL_SWITCH.switch_rare_rp]==false && unit.master_.rarity_==UnitParam.UNIT_RARITY.R_PLUS)			||	// レア度 	- R+除外
				   (sort_switch_[LABEL_SWITCH.switch_rare_sr]==false && unit.master_.rarity_==UnitParam.UNIT_RARITY.SR)				||	// レア度 	- SR除外
				   (sort_switch_[LABEL_SWITCH.switch_rare_ssr]==false && unit.master_.rarity_==UnitParam.UNIT_RARITY.SSR)			||	// レア度 	- SSR除外
				   (sort_switch_[LABEL_SWITCH.switch_rare_le]==false && unit.master_.rarity_==UnitParam.UNIT_RARITY.LE)				||	// レア度 	- LE除外
				   false
				   ){
					continue;
				}

				// With the "none" switch off, a unit whose attribute_def_ values sum to 0 is
				// dropped.
				if(!sort_switch_[LABEL_SWITCH.switch_att_none]){
					int total=0;
					foreach(int def in unit.attribute_def_.Values){
						total+=def;
					}
					if(total==0){
						continue;
					}
				}

				unitArray.Add (unit);
			}
		}
		AllInOneUnitData[] unitList = CommonUtility.ListToArray<AllInOneUnitData>(unitArray);

		// Text shown in sort_label: the target name, then the order suffix.
		string label="";	// ソートに使う文字列
		// Base order before the target sort; target_id uses it unchanged.
		System.Array.Sort(unitList, new Sort_ID());	// 元データの順序を図鑑順にしておく
		// ソート対象で並びかえ
		foreach(LABEL_SORT_TARGET target in System.Enum.GetValues(typeof(LABEL_SORT_TARGET))){
			// Only the first target that is on, in enum order, is applied, then the loop exits.
			if(sort_target_[target]){//なぜかswitch_targetで分岐できなかった
				switch(target){
				case LABEL_SORT_TARGET.target_atk:	System.Array.Sort(unitList, new Sort_Atk());	label="攻撃";break;
				case LABEL_SORT_TARGET.target_def:	System.Array.Sort(unitList, new Sort_Def());	label="防御";break;
				case LABEL_SORT_TARGET.target_eva:	System.Array.Sort(unitList, new Sort_Eva());	label="回避";break;
				case LABEL_SORT_TARGET.target_hit:	System.Array.Sort(unitList, new Sort_Hit());	label="命中";break;
				case LABEL_SORT_TARGET.target_hp:	System.Array.Sort(unitList, new Sort_HP());		label="体力";break;
				case LABEL_SORT_TARGET.target_int:	System.Array.Sort(unitList, new Sort_Int());	label="魔力";break;
				// Builds keys such as "アリス_12" (kana, then partyId_), sorts them by Japanese
				// culture with case ignored, and maps each key back to a unit through
				// Split('_')[1]. Any exception leaves unitList in collection order.
				case LABEL_SORT_TARGET.target_kana:		// 名前順
					label="名前";
					try{
						// カタカナを抽出して並びかえ
						// 漢字はうまくソートできないし、サーバー側でユニットをいろいろな属性で分割して
						// 値を渡すのは流石に無理なので、カタカナだけ並びかえておしまい。(人間名字に「ろ」とかだし気にならない)
						string[] kana=new string[unitList.Length];
						for(int i=0;i<unitList.Length;i++){
							// kana_1 という形で値を持ち、後に混ざったデータがないようにしておく
							kana[i]=unitList[i].master_.name_kana_+"_"+unitList[i].partyId_;
						}
						System.Globalization.CultureInfo ci
						= new System.Globalization.CultureInfo("ja-JP");
						System.StringComparer cmp = System.StringComparer.Create(ci, true);
						System.Array.Sort(kana, cmp);
						
						// Each key is matched to its unit by a linear search over partyId_, so the
						// cost grows with the square of the list size.
						AllInOneUnitData[] sort=new AllInOneUnitData[unitList.Length];
						for(int i=0;i<kana.Length;i++){
							int id=int.Parse(kana[i].Split('_')[1]);
							
							// 正規表現でサーチしたほうがコストを抑えられるけど、ソートが正しく動かない可能性を考慮(システムリソースが犠牲に・・・)
							foreach(AllInOneUnitData unit in unitList){
								if(id==unit.partyId_){
									sort[i]=unit;
									break;
								}
							}
						}
						unitList=sort;
					} catch {
						// ソートに失敗したら、並べかえてないのでそのまま使う
					}
					break;
				case LABEL_SORT_TARGET.target_lv:	System.Array.Sort(unitList, new Sort_LV());		label="レベル";break;
				case LABEL_SORT_TARGET.target_rare:	System.Array.Sort(unitList, new Sort_Rarity());	label="レアリティ";break;
				case LABEL_SORT_TARGET.target_type:	System.Array.Sort(unitList, new Sort_Type());	label="タイプ";break;
				case LABEL_SORT_TARGET.target_get:	System.Array.Sort(unitList, new Sort_PID());	label="入手";break;
				case LABEL_SORT_TARGET.target_id:								label="図鑑No";break;
				}
				break;
			}
		}
		// Display index i always runs from 0 to n−1; descending only reads the array from the end.
		// Sorted A, B, C descending gives MakeObj(0, C), (1, B), (2, A).
		if(sort_sort_[LABEL_SORT.sort_up]){	//昇順
			for(int i=0;i<unitList.Length;i++){
				MakeObj (i, unitList[i]);
			}
			label+="　昇順";
			sortUp=true;
		}else{								//降順
			for(int i=0;i<unitList.Length;i++){
				MakeObj (i, unitList[unitList.Length-1-i]);
			}
			label+="　降順";
			sortUp=false;
		}
		//並びかえ結果のラベル

		base.transform.Find("sort_label").GetComponentInChildren<UILabel>().text=label;

		// Repositions only after MakeObj has renamed the items, because the grid orders by those
		// names.
		grid_.Reposition();
		uiScrollView_.ResetPosition();	// スクロールビューの位置を初期化

		// An empty result shows the "nounit" label and hides draggable_.
		if(unitList.Length>0){
			labelNoUnit_.SetActive(false);
			draggable_.SetActive(true);
		}else{
			labelNoUnit_.SetActive(true);
			draggable_.SetActive(false);
		}

		// 表示をすこし下げる、ドロップ後の項目が表示しきれなくなるため
		float firstY=50;
		// The transform moves by +50 and clipOffset by −50. The clip region stays where it is in
		// the parent while the contents move by 50.
		Vector3 scrollPos=scrollView_.transform.localPosition;	// 表示の移動
		scrollPos.y+=firstY;
		scrollView_.transform.localPosition=scrollPos;

		Vector2 panelPos=scrollView_.GetComponent<UIPanel>().clipOffset;		// 描画範囲の移動
		panelPos.y-=firstY;
		scrollView_.GetComponent<UIPanel>().clipOffset=panelPos;

		//表示モード加工
		cmpScrollChange_.Change(cmpScrollChange_.currentMode_);

		SetActiveItem();// アイテムの表示非表示をスクロールに合わせて切り替え

		// Face loading runs only until a _LoadUnit run completes; after that, new items get
		// sprites only from the cache in MakeObj.
		if(!isEndUnitSpriteLoad_)	// 顔グラ表示
		{
			LoadUnit(unitList, sortUp);
		}

		// The first completion after MakeList, or one started with _first true, fires ScrollSeted
		// and skips _load; later completions call _load.
		if(_first || !scrollFirstSeted_){
			TraceLogUtility.Log("ScrollSeted");
			scrollFirstSeted_=true;
			if(ScrollSeted!=null){
				ScrollSeted();
			}
		}else{
			if(_load!=null){
				_load();
			}
		}
	}
	// リストのオブジェクト生成
	private void MakeObj(int _index, AllInOneUnitData _unit)
	{
		// Null units take no slot, but the caller has already used index i for them, so gaps in
		// the index sequence are possible.
		if(_unit==null){	// ユニットが存在しない
			return;
		}

		int index=list_start_index_+_index;

		// 名前のキーが残っているオブジェクトが存在するか調べる
		CmpUnitItem item=null;
		// Matching on partyId_ keeps one item per party unit and preserves its loaded sprite when
		// it is reused.
		foreach(CmpUnitItem it in itemList_){
			if(it==null) continue;
			if(it.data_==null) continue;
			if(it.data_.partyId_!=_unit.partyId_) continue;
			item=it;
			break;
		}

		// オブジェクトが存在するなら使いまわす(表示位意置の変更は時間かかりすぎ)
		if(item!=null){
			item.gameObject.name=index+"";	// ソート順のキーとして使うのでここで保存しておく
			item.SetDrawItem(true);
			DrawStateUnitItem(item);
			// 画像は使い回す
		}else{
			// オブジェクト生成
			GameObject obj = NGUITools.AddChild(grid_.gameObject, unitItem_);
			// New items get the cached sprite, or none; SetSpriteUnitItem fills them in when the
			// load finishes.
			CmpUnitItem itemData=obj.GetComponent<CmpUnitItem>();

			Sprite sprite=null;
			if(unitAssetList_.ContainsKey(_unit.master_.imgName_)){
				sprite=unitAssetList_[_unit.master_.imgName_].GetFrontSprite();
			}

			// Depends on unitOptionAsset_ being loaded.
			itemData.SetData(_unit, sprite, unitOptionAsset_.GetUnitKoma(_unit.master_.rarity_), unitOptionAsset_.GetIcon(_unit.master_.unitType_));
			itemList_.Add(itemData);

			//取得済みかどうか判定
			if(unitOpenId_!=null){	// 未取得のみ表示する場合は判定する
				// The open flag starts true on items, so it is set only for units missing from
				// unitOpenId_.
				bool isopen=false;
				for(int i=0;i<unitOpenId_.Length;i++){
					if(unitOpenId_[i]==_unit.master_.id_){
						isopen=true;
						break;
					}
				}
				if(isopen==false){
					itemData.SetOpenFlag(isopen);
				}
			}

			//各アイテムの状態表示(編成済などは遅れて表示するときがあるため、ここでも処理)
			DrawStateUnitItem(itemData);
		}
	}
	// ユニットの一覧表示
	private void MakeAllUnit()
	{
		// Every item gets index 1 here; _UpdateList assigns the real display names later.
		foreach(AllInOneUnitData item in list_){
			if(item==null) continue;
			MakeObj(1, item);
		}
	}

	// ユニットの一覧表示を削除
	private void ClearAllUnit()
	{
		// Clearing the list right away stops MakeObj from matching items whose destruction Unity
		// completes only at the end of the frame.
		foreach(CmpUnitItem item in itemList_){
			if(item==null) continue;
			Destroy (item.gameObject);
		}
		itemList_.Clear();
	}
	//アイテムの状態表示
	private void DrawStateUnitItem(CmpUnitItem _cmpItem)
	{
		// Each icon is touched only while its flag is on; with a flag off, that icon keeps
		// whatever state it had.
		if(_cmpItem==null) return;
		if(_cmpItem.data_==null) return;
		_cmpItem.isFromPlayerScene_=isFromPlayerScene_;
		//リーダー
		if(drawState_leader_){
			_cmpItem.sprite_leader_.gameObject.SetActive (false);
			if(_cmpItem.data_.partyId_==Singleton<UserDataManager>.instance.FriendlyOwnunitId){
				_cmpItem.sprite_leader_.gameObject.SetActive (true);
			}
		}
		//編成
		if(drawState_formation_!=null){
			_cmpItem.sprite_formation_.gameObject.SetActive (false);
			// The break leaves only the inner loop, which is enough because the icon just needs
			// one match.
			for(int i=0; i<drawState_formation_.Length; i++){
				if (drawState_formation_[i]==null) continue;
				for(int u=0; u<drawState_formation_[i].Length; u++){
					if(drawState_formation_[i][u]==null) continue;
					if(drawState_formation_[i][u].partyId_!=_cmpItem.data_.partyId_) continue;
					_cmpItem.sprite_formation_.gameObject.SetActive (true);
					break;
				}
			}
		}
		//ロック
		if(drawState_lock_){
			_cmpItem.sprite_lock_.gameObject.SetActive (false);
			if(_cmpItem.data_.lock_){
				_cmpItem.sprite_lock_.gameObject.SetActive (true);
			}
		}
	}
	//編成表示更新
	public void DrawStateUnitItem_Formation(int _index, AllInOneUnitData[] _units)
	{
		// Replaces one formation slot only when the index is in range, the slot exists and the
		// lengths match; with three slots of five, index 1 with five units is stored and with four
		// units it is ignored. The caller's array is stored as is, and icons change only on the
		// next DrawStateUnitItem or AllUnitDrawState.
		if(drawState_formation_!=null){
			if(_index>=0 && _index<drawState_formation_.Length && drawState_formation_[_index]!=null){
				if(_units.Length!=drawState_formation_[_index].Length) return;
				drawState_formation_[_index]=_units;
			}
		}
	}
	// 現在のユニットアイテムの状態表示を変更
	public void AllUnitDrawState()
	{
		// Refreshes leader, formation and lock icons on every current item without rebuilding the
		// list.
		if(itemList_!=null){
			foreach (CmpUnitItem item in itemList_) {
				if(item==null) continue;
				DrawStateUnitItem (item);
			}
		}
	}
	// 描画状態のフラグを変更
	public void SetDrawState(bool _leader, AllInOneUnitData[][] _formation, bool _lock)
	{
		// The flags apply from the next DrawStateUnitItem call onward; the formation arrays are
		// held by reference.
		drawState_leader_=_leader;
		drawState_formation_=_formation;
		drawState_lock_=_lock;
	}
	// 右側のトグル操作の有効・無効
	public void SetRightToggleEnabled(bool _enabled)
	{
		// Blocks or allows taps by switching the BoxCollider of each species toggle; rightToggles_
		// must already exist from Start.
		foreach(UIToggle toggle in rightToggles_.Values){
			if(toggle==null) continue;
			BoxCollider col=toggle.GetComponent<BoxCollider>();
			if(col==null) continue;
			col.enabled=_enabled;
		}
	}

	// ユニット表示
	private void LoadUnit(AllInOneUnitData[] _unit, bool _sortUp)
	{
		// 表示させるユニットを判別
		List<AllInOneUnitData> list=new List<AllInOneUnitData>();
		// Puts the units in on-screen order, skipping units that are not open, so the visible top
		// loads first.
		if(_sortUp){
			for(int i=0; i<_unit.Length;i++){
				if (_unit[i]==null) continue;
				if(SearchOpenId (_unit[i].master_.id_)==false) continue;
				list.Add (_unit[i]);
			}
		}else{
			for(int i=0; i<_unit.Length;i++){
				if (_unit[i]==null) continue;
				if(SearchOpenId (_unit[i].master_.id_)==false) continue;
				list.Add(_unit[_unit.Length-1-i]);
			}
		}

		// 表示済みの顔グラをユニットに割り当てる
		if(itemList_!=null){
			foreach(CmpUnitItem item in itemList_){
				if(item==null) continue;
				if(item.data_==null) continue;
				if(SearchOpenId (item.data_.master_.id_)==false) continue;
				
				bool write=true;// 割り当てられていなかったらtrue
				foreach(AllInOneUnitData unit in list){
					write=false;
					if(unit==null) continue;
					if(unit.master_.imgName_!=item.data_.master_.imgName_){
						write=true;
						break;
					}else{
						continue;
					}
				}
				if(write){//listに登録されているunitのぞく
					list.Add (item.data_);
				}
			}
		}

		// 顔グラ割り当て
		StartCoroutine(_LoadUnit(list.ToArray()));
	}
	// ユニット表示
	private IEnumerator _LoadUnit(AllInOneUnitData[] _units)
	{
		// If run 1 is going when run 2 starts, run 1 sees 2 > 1 at its next check and stops; a
		// load it has already started still finishes through its callbacks.
		loadingStartCount_++;
		int loadNumber=loadingStartCount_;

		yield return 0;
		for(int i=0;i<_units.Length;i++){
			// 古い処理だったら終了
			if(loadingStartCount_>loadNumber){
				yield break;
			}
			if(_units[i]==null) continue;
			bool ret=false;
			string imgName=_units[i].master_.imgName_;
			// Names already cached or being loaded are skipped, so each image is requested once.
			if(unitAssetList_.ContainsKey(imgName)){	// ロード済み
				continue;
			}else if(loadingUnitAssetList_.ContainsKey(imgName)){	// ロード中
				continue;
			}
			// The name is marked before the load starts, so any other run sees it at once.
			loadingUnitAssetList_[imgName]=true;
			UnitAsset.Load(imgName, delegate(UnitAsset _data) {	// 未ロード、すぐ始める
				
				// On success the front sprite is read, the bundle is closed, the asset is cached,
				// the sprite is pushed to items and the listeners are called. On failure only the
				// loading mark is removed, so a later run can try again.
				if(_data.isSuccess()){
					StartCoroutine(_data.ReadFrontSpriteAsync(delegate(Sprite _sprite) {
						// ロード成功
						_data.CloseBundle();
						ret=true;
						// Dictionary.Add throws on a repeated key; the loading mark prevents a
						// second load of the same name.
						unitAssetList_.Add(imgName, _data);
						
						SetSpriteUnitItem(_sprite, imgName);	// すでに生成済みのオブジェクトをチェック

						loadingUnitAssetList_.Remove(imgName);

						if(unitLoadEndDelegate_!=null){	// 画像明読み込み時について
							foreach(UnitLoadEnd unitEnd in unitLoadEndDelegate_){
								if(unitEnd==null) continue;
								unitEnd(imgName, _sprite);
							}
						}
					}));
				}else{
					// ロード失敗
					loadingUnitAssetList_.Remove(imgName);
					ret=true;
				}
			});
			// Waits one frame at a time until the callback sets ret, so images load one after
			// another.
			while(ret==false){	// 読み込みが終了するまで待機
				yield return 0;
			}
		}
		// Reached only when the run was not replaced by a newer one.
		isEndUnitSpriteLoad_=true;
		yield break;
	}
	//読み込み済み画像をオブジェクトへ
	private void SetSpriteUnitItem(Sprite _sprite, string _imgName)
	{
		// Closed items keep no face even after their image has loaded.
		if(itemList_!=null){
			foreach(CmpUnitItem item in itemList_){
				if(item==null) continue;
				if(item.OpenFlag==false) continue;
				if(item.data_.master_.imgName_!=_imgName) continue;
				item.sprite_unitImg_.sprite2D=_sprite;
			}
		}
	}
	//一覧に乗っているかどうか
	private bool SearchOpenId(int _masterId)
	{
		// With no ID list every unit counts; otherwise the ID is searched for linearly.
		bool ret=false;
		if(unitOpenId_==null){
			ret=true;
		}else{
			foreach(int u in unitOpenId_){
				if(_masterId!=u) continue;
				ret=true;
				break;
			}
		}
		return ret;
	}

	//==========================タップ処理まとめ==========================
	// 表示モードが変更されたら
	public void OnTapChangeMode(CmpUnitScrollViewChange.Mode _mode)
	{
		SaveSort();
	}

	// 「並びかえ」のボタンが押されたとき
	public  void OnTap_SortOpen()
	{
		// Blocks other touch input while the sort window is open; closing it allows touch again.
		window_sort_.SetActive (true);
		CmpTouchManager.SetTouchable(false);
	}
	// 「並びかえ」が閉じるとき
	public void OnTap_SortClose()
	{
		// Saves first, then rebuilds; the window hides and touch comes back only when the update's
		// callback runs.
		SaveSort();
		UpdateList(delegate {
			window_sort_.SetActive (false);
			CmpTouchManager.SetTouchable(true);
			if(sortClosedDelegate_!=null){
				sortClosedDelegate_();
			}
		});
	}

	// ユニット情報ウィンドウ生成
	private void CreateUnitInfoWindow()
	{
		// The window is created once and is shown or hidden by SetActive_UnitInfoWindow.
		window_unitInfo_ = NGUITools.AddChild (gameObject, prefab_unitInfo_);
		CmpUnitInfoWindow cmpUnitInfo=window_unitInfo_.GetComponent<CmpUnitInfoWindow>();

		// 戻るボタンのデリゲート
		cmpUnitInfo.delegate_=delegate {
			// Closing refreshes the icons. If equipment changed, the list is sorted again, because
			// stat sorts add fitment values; touch stays blocked until that update's callback
			// runs.
			SetActive_UnitInfoWindow(false, null, null);	
			AllUnitDrawState();	// ユニット描画状態BOXの表示非表示設定」

			// 装備品などの変更により、ソートかけたときにらそのデータが反映されていないので、もう一度ソートし直す
			TraceLogUtility.Log("CmpUnitScrollView : "+cmpUnitInfo.isChangedFitment_);
			if(cmpUnitInfo.isChangedFitment_){
				TraceLogUtility.Log("装備品が変更されたため、ユニット一覧を再度ソートします");
				CmpTouchManager.SetTouchable(false);
				UpdateList(delegate {
					CmpTouchManager.SetTouchable(true);
					cmpUnitInfo.isChangedFitment_=false;
				});
			}
		};

		// 顔グラロード終了時にユニットビューに画像を反映させるデリゲートを登録
		AddUnitLoadEndDelegate( cmpUnitInfo.SetFaceSprite );

		// 初期状態はウィンドウのOFF
		SetActive_UnitInfoWindow(false, null, null);
	}
	// ユニット情報ウィンドウのON/OFF
	public void SetActive_UnitInfoWindow(bool _active, AllInOneUnitData _data, Sprite _sprite)
	{
		// Hiding moves the window to y = 1000 instead of deactivating it, and touch elsewhere is
		// blocked while it is shown.
		window_unitInfo_.transform.localPosition = _active ? Vector3.zero : new Vector3 (0f, 1000f, 0f);
		CmpTouchManager.SetTouchable(!_active);

		//show data
		Sprite pieceSprite = null;
		Sprite typeSprite = null;
		if(_data!=null){
			pieceSprite = unitOptionAsset_.GetUnitKoma(_data.master_.rarity_);
			typeSprite = unitOptionAsset_.GetIcon(_data.master_.unitType_);
		}

		// 図鑑モードかどうかの判定、ユニット情報ウィンドウに通知
		if(unitOpenId_!=null){
			// Gallery mode is set whenever an open-ID list exists; nothing in this class sets
			// another mode.
			window_unitInfo_.GetComponent<CmpUnitInfoWindow>().SetMode(CmpUnitInfoWindow.Mode.GALLERY);
		}
		// When hiding, _data is null, so the piece and type sprites passed are null as well.
		window_unitInfo_.GetComponent<CmpUnitInfoWindow>().SetData(_data, _sprite, pieceSprite, typeSprite);
		window_unitInfo_.GetComponent<CmpUnitInfoWindow>().SetUnitOptionAsset(unitOptionAsset_);// スキルなどの表示に必要
	}
	public void SetUnitInfoCloseDelegate(LoadEnd _load)
	{
		// Replaces the close handler from CreateUnitInfoWindow, so the re-sort after equipment
		// changes no longer runs; _load is called before the icons refresh and must not be null.
		window_unitInfo_.GetComponent<CmpUnitInfoWindow> ().delegate_ = delegate {
			SetActive_UnitInfoWindow (false, null, null);
			_load();
			AllUnitDrawState();
			TraceLogUtility.Log("CmpUnitScrollView Call UnitInfoCloseDelegate");
		};
	}
	// ユニット表示用右側切り替えトグルの初期値設定
	public void SetFirstRightToggle(LABEL_SWITCH _switch)
	{
		// Takes effect only if it is called before LoadSort.
		firstRightToggleSet_=true;
		firstRightToggle_=_switch;
	}
	// IDからユニットの右側切り替えトグルの初期値指定
	public LABEL_SWITCH GetUnitSpeSwitch(int _id)
	{
		// Returns switch_spe_all for every ID.
		return LABEL_SWITCH.switch_spe_all;
	}
	// 顔グラ読み込み後の処理
	public void AddUnitLoadEndDelegate(UnitLoadEnd _delegate)
	{
		// Null listeners are ignored, and so is everything after OnDestroy has cleared the list.
		if(unitLoadEndDelegate_!=null && _delegate!=null){
			unitLoadEndDelegate_.Add(_delegate);
		}
	}

	// 画像名からスプライトを返す
	public Sprite GetUnitSprite(string _imgName)
	{
		// Returns null until that image has loaded; the cache must already exist from MakeList.
		if(unitAssetList_.ContainsKey(_imgName)){
			return unitAssetList_[_imgName].GetFrontSprite();
		}
		return null;
	}
	// 保存情報名
	public void SetSortSaveName(SaveData.SD_STR _saveData)
	{
		saveData_=_saveData;
	}

	public List<CmpUnitItem> GetItemList()
	{
		// Returns the live list, not a copy.
		return itemList_;
	}

	public Sprite GetUnitPieceSprite(UnitParam.UNIT_RARITY _rarity)
	{
		return unitOptionAsset_.GetUnitKoma(_rarity);
	}
	public UnitOptionAsset GetUnitOptionAsset()
	{
		return unitOptionAsset_;
	}
	public Dictionary<string, UnitAsset> GetUnitAssets()
	{
		return unitAssetList_;
	}

	// 右側トグルが押されたとき
	public void OnTap_rightToggle(UIToggle _object, bool _toggle)
	{
		// IPhone4Sでこの処理が死ぬので個別でON時の処理するように変更
		if (scrollFirstSeted_) {   // 外部からChangeRightToggleが呼ばれたら音が鳴らないようにする.
			// Silent until the first update after MakeList, so the toggle changes made by LoadSort
			// make no sound.
			SoundResource.SE_COMMON_TYPE type=SoundResource.SE_COMMON_TYPE.BUTTON;
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(type), 1f);
		}

		// ON になったときだけ操作
		if(_object!=null && _toggle){
			TraceLogUtility.Log("toggle "+_object.name+"->"+_toggle);
			foreach(LABEL_SWITCH label in System.Enum.GetValues(typeof(LABEL_SWITCH))){
				// Matches the toggle to a switch by object name. With _toggleState false,
				// ChangeRightToggle only updates state and saves, and the list is rebuilt right
				// after.
				if(label.ToString()==_object.name){
					ChangeRightToggle(label);	// 操作中のソート情報にする
					break;
				}
			}
			UpdateList(delegate {
				if(sortClosedDelegate_!=null){
					sortClosedDelegate_();
				}
			});
		}
	}

	// 画面外のアイテムを非表示、スクロールの負荷軽減のため
	private void SetActiveItem()
	{
		// Only items with numeric names that are marked drawn are considered.
		foreach(CmpUnitItem item in itemList_){
			if(item==null) continue;
			GameObject obj=item.gameObject;
			if(obj==null) continue;
			int pos=-1;
			if(!int.TryParse(obj.name, out pos)) continue;// 関係のないオブジェクトの場合はパスする
			//非表示可能かどうか、データが格納された形、GameObject で生成すると使い回しが必要なのでGameObjectの表示状態を変更、この形のみに適用
			if(!item.drawItem) continue;
			
			// The visible band is the negated panel y ± half the panel height ± 1.5 cells. With
			// height 600, panel y −200 and cellHeight 100, the band runs from 200 − 450 = −250 to
			// 200 + 450 = 650.
			float height=panelScrollView_.height/2;	//クリッピングパネルの高さに1つのアイテムの高さの半分足して、埋まるかどうか
			if(obj.transform.localPosition.y>panelScrollView_.transform.localPosition.y*-1+height+grid_.cellHeight*1.5f){	// 一行が左から、かつ読み込みより上部にあったら
				// Outside the band, only the first item of each row stays active. With maxPerLine
				// 5, the names 0, 5 and 10 stay active and the rest are turned off.
				obj.SetActive(pos==0 || pos%(grid_.maxPerLine)==0);
			}else if(obj.transform.localPosition.y<panelScrollView_.transform.localPosition.y*-1-height-grid_.cellHeight*1.5f){
				obj.SetActive(pos==0 || pos%(grid_.maxPerLine)==0);
			}else{
				obj.SetActive(true);
			}
		}
	}
	//＝＝＝＝＝＝＝＝＝＝右側のスイッチ＊場所で表現を変える予定＝＝＝＝＝＝＝＝＝＝
	public void ChangeRightToggle(LABEL_SWITCH _label, bool _toggleState=false)
	{
		// Turns on exactly one species switch; any other label is treated as switch_spe_all.
		LABEL_SWITCH[] array={LABEL_SWITCH.switch_spe_human,LABEL_SWITCH.switch_spe_demihuman,LABEL_SWITCH.switch_spe_beast,LABEL_SWITCH.switch_spe_all };
		if(_label!=LABEL_SWITCH.switch_spe_human&&	// なんか駄目なIDが流れてきた場合すべての種族にして表示
		   _label!=LABEL_SWITCH.switch_spe_demihuman&&
		   _label!=LABEL_SWITCH.switch_spe_beast&&
		   _label!=LABEL_SWITCH.switch_spe_all
		  ){
			_label=LABEL_SWITCH.switch_spe_all;
		}
		
		bool hiretu=false;
		foreach(LABEL_SWITCH label in array){	// 上記のスイッチ類であるかどうか
			if(label==_label){
				sort_switch_[label]=true;
			}else{
				sort_switch_[label]=false;
			}
			if(!_toggleState) continue;

			if (rightToggles_==null) continue;
			// Setting a UIToggle value counts as a change. If no toggle changed, UpdateList is
			// called directly so the list still refreshes; for example, going from "all" to human
			// with _toggleState true changes two toggles.
			if(rightToggles_.ContainsKey(label) && rightToggles_[label].value!=sort_switch_[label]){//ラベルがまだonになってなければ切り替える。すでにonの場合はイベント投げる
				rightToggles_[label].value=sort_switch_[label];
				hiretu=true;
			}
		}
		if(!hiretu && _toggleState){//並列でonにならなかったらリスト更新を呼ぶ
			UpdateList(false);
		}
		// Saves on every call, whether or not the list was rebuilt.
		SaveSort();
	}
	//＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝

	// ソートウィンドウの各ボタンに対する処理
	public void OnTap_switch(GameObject _obj)
	{
		// Finds the button by object name. Switches flip, while targets and orders act as
		// single-choice groups and ignore taps on the entry already on. Nothing is rebuilt until
		// the window closes.
		string name=_obj.name;
		// ソートスイッチ系
		foreach(LABEL_SWITCH label in System.Enum.GetValues(typeof(LABEL_SWITCH))){
			if(label.ToString()==name){
				UpdateSwitch(_obj, label, !sort_switch_[label]);
				return;
			}
		}
		//ソート対象系
		foreach(LABEL_SORT_TARGET label in System.Enum.GetValues(typeof(LABEL_SORT_TARGET))){
			if(label.ToString()==name){
				if(!sort_target_[label]){	// ONでないときのみ処理
					UpdateSortTarget(_obj, label, true);
					
					// 他なOFF
					foreach(LABEL_SORT_TARGET label2 in System.Enum.GetValues(typeof(LABEL_SORT_TARGET))){
						if(label!=label2){
							GameObject objOff=window_sort_.transform.Find(label2.ToString()).gameObject;
							UpdateSortTarget(objOff, label2, false);
						}
					}
				}
				return;
			}
		}
		//並び替え系
		foreach(LABEL_SORT label in System.Enum.GetValues(typeof(LABEL_SORT))){
			if(label.ToString()==name){
				if(!sort_sort_[label]){	// ONでないときのみ処理
					UpdateSort(_obj, label, true);
					
					// 他なOFF
					foreach(LABEL_SORT label2 in System.Enum.GetValues(typeof(LABEL_SORT))){
						if(label!=label2){
							GameObject objOff=window_sort_.transform.Find(label2.ToString()).gameObject;
							UpdateSort(objOff, label2, false);
						}
					}
				}
				return;
			}
		}
	}

	public void OnTap_BulkSwitchOn()
	{
		// Plays one sound, then turns on every switch except the species ones without further
		// sounds.
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName (ButtonSeType.SELECT), 1.0f);
		isSortLoad_=true;
		foreach(LABEL_SWITCH label in System.Enum.GetValues(typeof(LABEL_SWITCH))){
			if(label==LABEL_SWITCH.switch_spe_human ||
			   label==LABEL_SWITCH.switch_spe_demihuman ||
			   label==LABEL_SWITCH.switch_spe_beast ||
			   label==LABEL_SWITCH.switch_spe_all){

			}else{
				GameObject obj=window_sort_.transform.Find(label.ToString()).gameObject;
				UpdateSwitch(obj, label, true);
			}
		}
		isSortLoad_=false;
	}
	public void OnTap_BulkSwitchOff()
	{
		// Plays one sound, then turns off every switch except the species ones without further
		// sounds.
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName (ButtonSeType.SELECT), 1.0f);
		isSortLoad_=true;
		foreach(LABEL_SWITCH label in System.Enum.GetValues(typeof(LABEL_SWITCH))){
			if(label==LABEL_SWITCH.switch_spe_human ||
			   label==LABEL_SWITCH.switch_spe_demihuman ||
			   label==LABEL_SWITCH.switch_spe_beast ||
			   label==LABEL_SWITCH.switch_spe_all){
				
			}else{
				GameObject obj=window_sort_.transform.Find(label.ToString()).gameObject;
				UpdateSwitch(obj, label, false);
			}
		}
		isSortLoad_=false;
	}

	// switch or target or sort の内容物を更新、表示を変更
	private void UpdateSwitch(GameObject _obj, LABEL_SWITCH _label, bool _switch)
	{
		// Sets both the UISprite and the UIButton normal sprite, so the button keeps its on or off
		// look after a press or hover ends.
		sort_switch_[_label]=_switch;
		if(_switch){		// ON
			_obj.GetComponent<UISprite>().spriteName="sort_blue_on";	// 見た目変更
			_obj.GetComponent<UIButton>().normalSprite="sort_blue_on";
			if(!isSortLoad_){
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName (ButtonSeType.SELECT), 1.0f);
			}
		}else{				// OFF
			_obj.GetComponent<UISprite>().spriteName="sort_blue_off";	// 見た目変更
			_obj.GetComponent<UIButton>().normalSprite="sort_blue_off";
			if(!isSortLoad_){
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName (ButtonSeType.CLOSE), 1.0f);
			}
		}
	}
	private void UpdateSortTarget(GameObject _obj, LABEL_SORT_TARGET _label, bool _switch)
	{
		// Only turning a target on plays a sound.
		sort_target_[_label]=_switch;
		if(_switch){		// ON
			if(!isSortLoad_){
				Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName (ButtonSeType.SELECT), 1.0f);
			}
			_obj.GetComponent<UISprite>().spriteName="sort_red_on";		// 見た目変更
			_obj.GetComponent<UIButton>().normalSprite="sort_red_on";
		}else{				// OFF
			_obj.GetComponent<UISprite>().spriteName="sort_red_off";	// 見た目変更
			_obj.GetComponent<UIButton>().normalSprite="sort_red_off";
		}
	}
	private void UpdateSort(GameObject _obj, LABEL_SORT _label, bool _switch)
	{
		// Never plays a sound; OnTap_switch handles the feedback for order buttons.
		sort_sort_[_label]=_switch;
		if(_switch){		// ON
			_obj.GetComponent<UISprite>().spriteName="sort_green_on";	// 見た目変更
			_obj.GetComponent<UIButton>().normalSprite="sort_green_on";
		}else{				// OFF
			_obj.GetComponent<UISprite>().spriteName="sort_green_off";	// 見た目変更
			_obj.GetComponent<UIButton>().normalSprite="sort_green_off";
		}
	}
}
