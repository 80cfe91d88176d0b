/*
 * Drives a unit detail popup whose NGUI widgets are all found by child path under this transform.
 * A caller picks a Mode with SetMode and then calls one of the SetData overloads. The unit
 * overloads fill the name box, level, stats, skill colours, action tab and fitment-adjusted stats;
 * the friend, guild-member and player overloads also fill the player tabs. The mode is shared
 * state that drives the rest. Start uses it to pick the first tab, SetData uses it to decide
 * whether to load a species icon asynchronously first, and the close and fitment handlers branch
 * on it. Lock saves, the big image, the fitment list and the evolution window each run as
 * coroutines that wrap an asynchronous callback between the base scene's loading dialog show and
 * dismiss calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnitParam;

public class CmpUnitInfoWindow : MonoBehaviour {
	public delegate void FriendRemove();
	/// <summary>
	/// Called by OnTap_FriendRemove. In FRIEND mode the remove button is activated only if this is
	/// non-null when SetMode runs, so assign it before SetMode(Mode.FRIEND).
	/// </summary>
	public FriendRemove friendRemoveDelegate_;
	public delegate void Closer();
	/// <summary>
	/// Invoked by OnTap_Close in DEFAULT mode after a null check. In every mode other than DEFAULT
	/// and PLAYER it is invoked directly, so it must be assigned for those modes.
	/// </summary>
	public Closer delegate_;

	public static readonly string prefabPath = "Prefabs/UnitCustom/UnitInfoWindow";
	/// <summary>
	/// Order matters, because entries are used by index: 0 (hunt) is the default tab, 2
	/// (player_info) is used for friend and guild views, 7 (profile) is used for gacha results, and
	/// 8 (profile_gallery) swaps main for main_big in gallery mode. UpdateTab looks up every entry,
	/// so each needs a same-named child under "tab" and a "&lt;name&gt;_area" sibling.
	/// </summary>
	private static string[] Label_Tab = new string[] {"hunt", "war", "player_info", "player_war", "player_leader", "player_race", "player_ability", "profile", "profile_gallery"};

	/// <summary>
	/// Panels whose depth SetInfoDepth shifts; null slots are skipped there.
	/// </summary>
	public UIPanel[] panels_;
	/// <summary>
	/// Stays DEFAULT until SetMode runs. Start, SetData, SetUnitData, OnTap_Close and the evolution
	/// close handler all branch on it.
	/// </summary>
	private Mode mode_ = Mode.DEFAULT;
	public Mode mode { get { return mode_;} }
	private UnitOptionAsset unitOptionAsset_ = null;

	private CmpBaseScene cmpBaseScene_ = null;
	private CmpFitmentScrollView cmpFitmentScroll_ = null;
	/// <summary>
	/// Cache for the fitment list. While it is null, TapChangeFitmentButton fetches the list from
	/// the server; once set, the cached list is reused.
	/// </summary>
	private AllInOneFitmentData[] fitmentsData_ = null;
	public AllInOneFitmentData[] fitmentsData { get { return fitmentsData_; } set { fitmentsData_ = value; } }
	/// <summary>
	/// Written by SetUnitData and the player SetData overload; the guild-member overload leaves it
	/// unchanged. The lock, leader, strengthen, evolution and big-image handlers all read it, and
	/// UpdateLock and UpdateLeader dereference it without a null check.
	/// </summary>
	private AllInOneUnitData lastShowUnit_ = null;
	public AllInOneUnitData lastShowUnit { get { return lastShowUnit_; } }
	/// <summary>
	/// Restarted in Start and after each refresh in Update, so range sprites are reset at most once
	/// every two seconds.
	/// </summary>
	private TimeKeeper rifleRangeTime_ = new TimeKeeper();
	private GameObject objBigImg_ = null;
	private UIScrollView bigImgScroll_ = null;

	private bool unitActionRange_ = false;
	/// <summary>
	/// True only when the last SetData call supplied a face sprite. The master-data fill replaces
	/// the face image only in that case, so a null sprite keeps whatever face is currently shown.
	/// </summary>
	private bool firstSetFaceSprite_ = false;
	/// <summary>
	/// Parallel to objUnitRange_ by index: Update walks this array and touches objUnitRange_ at the
	/// same index, so objUnitRange_ needs at least as many entries.
	/// </summary>
	private System.Collections.Generic.List<UISprite>[] spriteUnitRifle;  
	private GameObject[] objUnitRange_;
	/// <summary>
	/// Set while a range button is held (OnTap_ActionRange) and cleared by ReleaseActionRange.
	/// While it is set, Update does not re-activate the range objects.
	/// </summary>
	private bool tapActionArea_ = false;

	/// <summary>
	/// Created on the first master-data fill under the unit_back sprite, then updated in place on
	/// later fills.
	/// </summary>
	private CmpUnitIconEvolution cmpIconEvolution_;	//!< 進化
	/// <summary>
	/// Cached large portrait. OnTap_Close clears it, so the next glass tap reloads it from the
	/// asset bundle.
	/// </summary>
	private Sprite bigUnitSprite_ = null;

	public bool isChangedFitment_;

	/// <summary>
	/// Resets the change and face flags before any SetData call can run on a new instance.
	/// </summary>
	void Awake(){
		isChangedFitment_ = false;
		firstSetFaceSprite_ = false;
	}

	// Use this for initialization
	void Start () {

		{
			// The base scene is found by a fixed hierarchy path and may stay null; every
			// loading-dialog call below checks for that.
			GameObject obj = GameObject.Find("RootObject/Script");
			if(obj != null){
				cmpBaseScene_ = obj.GetComponent<CmpBaseScene>();
			}
			// The prefab must contain fitment_scrollview and big_img with a "Scroll View" child.
			// Transform lookups return null for missing children, and the GetComponent calls would
			// then throw.
			cmpFitmentScroll_ = transform.FindChild("fitment_scrollview").GetComponent<CmpFitmentScrollView>();
			objBigImg_ = transform.FindChild("big_img").gameObject;
			bigImgScroll_ = objBigImg_.transform.FindChild("Scroll View").GetComponent<UIScrollView>();
		}

		// Starts the interval timer so the first range refresh in Update comes two seconds after
		// Start.
		rifleRangeTime_.SetTime();

		TraceLogUtility.Log("CmpUnitInfoWindow Start : " + mode_);

		// Chooses the opening tab from the mode: profile for gacha results, player_info for
		// friends and guild members, hunt otherwise. Start runs after the frame in which the
		// window is created, so this can override a tab chosen by a SetData call made in that same
		// frame.
		if(mode_ == Mode.GATSHA_RESULT) {
			UpdateTab(Label_Tab[7]);
		} else if( mode_ == Mode.GUILD_MEMBER || mode_ == Mode.FRIEND ) {
			UpdateTab(Label_Tab[2]);
		} else {
			UpdateTab(Label_Tab[0]);
		}
	}

	// Update is called once per frame
	void Update () {

		// Every two seconds, resets each range sprite to the same sprite name. Unless a range
		// button is held, it also re-activates each range object, then restarts the timer. Nothing
		// happens while spriteUnitRifle is null.
		if(spriteUnitRifle != null)
		{
			if(rifleRangeTime_.CheckPassageSeconds(2.0))
			{
				string atlas_ = string.Empty;

				atlas_ = "masu_waku";

				for(int cntType = 0; cntType < spriteUnitRifle.Length; cntType++)
				{
					for(int cntSprite = 0; cntSprite < spriteUnitRifle[cntType].Count;cntSprite++)
					{
						spriteUnitRifle[cntType][cntSprite].spriteName = atlas_;
					}

					if(!tapActionArea_)
					{
						objUnitRange_[cntType].SetActive(true);
					}
				}

				rifleRangeTime_.SetTime();
			}
		}
	}

	/// <summary>
	/// Drops the references the window holds: guild member data, the friend-request callback, each
	/// range sprite list, every panel slot and the evolution icon component.
	/// </summary>
	void OnDestory() {

		memberData_ = null;

		clickDeleaget_ = null;

		if(spriteUnitRifle != null)
		{
			for(int cnt = 0; cnt < spriteUnitRifle.Length;cnt++)
			{
				if(spriteUnitRifle[cnt] != null)
				{
					spriteUnitRifle[cnt].Clear();

					spriteUnitRifle[cnt] = null;
				}
			}
		}

		if(panels_ != null) {
			for(int i = 0;i < panels_.Length;++i) {
				panels_[i] = null;
			}
		}
		// A UnityEngine.Object converts to true only when it is non-null and not destroyed, so a
		// destroyed icon is skipped.
		if(cmpIconEvolution_) {		//!< 進化
			cmpIconEvolution_ = null;
		}

	}

	/// <summary>
	/// Must be called before the player SetData overload, which reads GetUnitKoma from this asset.
	/// It is also handed to the evolution window.
	/// </summary>
	public void SetUnitOptionAsset(UnitOptionAsset _asset) {
		unitOptionAsset_ = _asset;
	}

	/// <summary>
	/// Returns without change for null data. In DEFAULT, GALLERY and PRESENT modes, the window is
	/// hidden, the loading dialog is shown, and the species icon is loaded before SetUnitData runs
	/// from the callback. Other modes fill immediately, with a null species icon.
	/// </summary>
	public void SetData(AllInOneUnitData _data, Sprite _sprite, Sprite _piece, Sprite _typeIcon) {
		if(_data == null)
			return;
		// Set before the asynchronous branch so that the deferred fill still knows whether a face
		// sprite was supplied.
		firstSetFaceSprite_ = (_sprite != null);
		if(mode_ == Mode.DEFAULT || mode_ == Mode.GALLERY || mode_ == Mode.PRESENT )
		{
			// Placed at y = 1000 until the icon callback moves it back to the origin, so the
			// window is out of view while the labels are still unfilled.
			transform.localPosition = new Vector3(0.0f, 1000.0f, 0.0f);

			if(cmpBaseScene_ == null)
			{
				GameObject obj = GameObject.Find("RootObject/Script");
				if(obj != null)
				{
					cmpBaseScene_ = obj.GetComponent<CmpBaseScene>();
				}
			}

			if(cmpBaseScene_ != null)
			{
				cmpBaseScene_.ShowLoadingDialog();
			}

			// The species bundle is loaded for each call and closed as soon as the icon has been
			// read.
			WarSpeciesAsset.Load(WarSpeciesAsset.UseType.UnitInfo, (WarSpeciesAsset _asset)=>{
				StartCoroutine(_asset.ReadIconAsync(_data, (Sprite _speciesIcon)=>{

					// アセットバンドルを解放
					_asset.CloseBundle();

					if(cmpBaseScene_ != null)
					{
						cmpBaseScene_.DismissLoadingDialgog(null);
					}

					transform.localPosition = Vector3.zero;
					SetUnitData(_data, _sprite, _piece, _typeIcon, _speciesIcon);
				}));
			});
		}else{
			SetUnitData(_data, _sprite, _piece, _typeIcon, null);
		}
	}

	/// <summary>
	/// Fills the whole window for an owned unit. The master-data fill runs first and writes
	/// placeholders (level "1", base stats, "-" equip); the level, max level and fitment-adjusted
	/// stats written afterwards overwrite them. Reordering these steps would leave the base values
	/// on screen.
	/// </summary>
	private void SetUnitData(AllInOneUnitData _data, Sprite _sprite, Sprite _piece, Sprite _typeIcon, Sprite _speciesIcon){
		
		lastShowUnit_ = _data;
		transform.Find("fitment_scrollview").GetComponent<CmpUnitInfoFitmentTap>().SetData(lastShowUnit_, this);

		SetData(_data.master_, _sprite, _piece, _typeIcon);

		//レベル設定
		{
			Transform boxName = transform.Find("box_name");
			boxName.Find("box_lv").Find("value").GetComponent<UILabel>().text = "" + _data.lv_;
			// In GALLERY, PRESENT and GATSHA_RESULT modes, the max level comes from evolution
			// data: 50 when the unit ends its evolution line, 100 otherwise. Other modes use
			// lvCap_. Example: a group holds ids 10 and 11, and 10's nextId_ lists 11. Unit 10
			// then shows 100, while unit 11, with no next id, shows 50.
			int charaLvMax = 100;
			if( mode_ == Mode.GALLERY || mode_ == Mode.PRESENT || mode_ == Mode.GATSHA_RESULT ) {
				{
					int EvolutionID = _data.master_.evolutionId_;
					int CharaID = _data.master_.id_;
					
					bool isMax = false;
					// Evolution data is loaded on each fill and is grouped by evolutionId_.
					System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<UnitParam.EvolutionData>> allEvol = UnitParam.EvolutionData.Load();
					if(allEvol.ContainsKey(EvolutionID)) {
						System.Collections.Generic.List<UnitParam.EvolutionData> unitEvols = allEvol[EvolutionID];
						UnitParam.EvolutionData nowEvol = null;
						// Indexes the group by unit id. A group containing the same id twice would
						// make Dictionary.Add throw.
						System.Collections.Generic.Dictionary<int, UnitParam.EvolutionData> evolSet = new System.Collections.Generic.Dictionary<int, UnitParam.EvolutionData>();
						foreach(UnitParam.EvolutionData chit in unitEvols) {
							evolSet.Add(chit.id_, chit);
						}
						if(evolSet.ContainsKey(CharaID)) {
							nowEvol = evolSet[CharaID];
							if(nowEvol != null && nowEvol.nextId_ != null) {
								System.Collections.Generic.List<UnitParam.EvolutionData> nexts = new System.Collections.Generic.List<UnitParam.EvolutionData>();
								// Next ids that are not in the same group are ignored, so a unit
								// whose listed successors are all missing is treated as being at
								// the cap. A missing unit or group is also treated as capped.
								foreach(int testID in nowEvol.nextId_) {
									if(evolSet.ContainsKey(testID)) {
										//存在しているのでリストに加える
										nexts.Add(evolSet[testID]);
									}
								}
								if(nexts.Count == 0) {
									isMax = true;			//!< 次の候補が一つも見つからなかったので進化限界値と確定した
								}
							} else {
								isMax = true;			//!< 次の候補を持たないので進化限界値だと確定
							}
						} else {
							isMax = true;				//!< キャラクターが見つからなかったので進化限界値と判定
						}
					} else {
						isMax = true;					//!< 進化データが見つからないので進化限界値と判定
					}

					if(isMax) {
						charaLvMax = 50;
					}
				}
			} else {
				charaLvMax = _data.lvCap_;
			}
			boxName.Find("box_lv").Find("value_max").GetComponent<UILabel>().text = "" + charaLvMax;
		}

		// War tab. The species icon may be null when it was not loaded for this mode, and the
		// attack shown is atk_ plus int_ (for example 120 + 30 shows "150").
		Transform tabWar = transform.Find("tab").Find("war_area");
		{
			//特性
			UI2DSprite icon = tabWar.Find("label_species").Find("value").GetComponent<UI2DSprite>();
			icon.sprite2D = _speciesIcon;
		}
		//攻撃力
		tabWar.Find("label_atk").Find("value").GetComponent<UILabel>().text = "" + (_data.atk_ + _data.int_);
		{
			//属性
			UISprite color = tabWar.Find("label_color/Color").GetComponent<UISprite>();
			UILabel none = tabWar.Find("label_color/None").GetComponent<UILabel>();
			// The sprite key is "attribute" followed by the integer value of every non-NONE
			// attribute, in order. For example, attributes with values 1 and 3 give "attribute13".
			// A null or empty array, or one whose first entry is NONE, hides the colour sprite and
			// shows the None label instead.
			string keyColor = "attribute";
			if(_data.color_ == null || _data.color_.Length == 0 || _data.color_[0] == UnitParam.ATTRIBUTE.NONE) {
				keyColor = keyColor + "0";
				color.enabled = false;
				none.enabled = true;
			} else {
				for(int i = 0;i < _data.color_.Length;++i) {
					if(_data.color_[i] != UnitParam.ATTRIBUTE.NONE) {
						keyColor = keyColor + (int)_data.color_[i];
					}
				}
				color.enabled = true;
				color.spriteName = keyColor;
				none.enabled = false;
			}
		}

		// The class button and evolution badge are updated only in DEFAULT and PLAYER modes,
		// because the other modes hide btn_class. Humans get one button sprite and every other
		// species gets the second. The badge is visible when CmpUnitEvolutionWindow.EvolutionCheck
		// accepts the unit.
		if(mode_ == Mode.DEFAULT || mode_ == Mode.PLAYER) {
			{
				string strSpriteName = "botan_003";
				if( _data.master_.species_ != UnitParam.SPECIES.HUMAN ) {
					strSpriteName = "botan_004";
				}
				transform.Find("btn_class").GetComponent<UISprite>().spriteName = strSpriteName;
				transform.Find("btn_class").GetComponent<UIButton>().normalSprite = strSpriteName;
			}
			bool showEvolution = false;
			if(CmpUnitEvolutionWindow.EvolutionCheck(_data)) {
				showEvolution = true;
			}
			transform.Find("btn_class/evolution").gameObject.SetActive(showEvolution);
		}

		// The profile text is the library description found by collectionId_; a missing entry
		// leaves the text empty. Gacha results write to profile_area and the gallery writes to
		// profile_gallery_area.
		if(mode_ == Mode.GATSHA_RESULT || mode_ == Mode.GALLERY) {
			Transform profile = null;
			if(mode_ == Mode.GATSHA_RESULT) {
				profile = transform.Find("tab").Find("profile_area");
			} else if(mode_ == Mode.GALLERY) {
				profile = transform.Find("tab").Find("profile_gallery_area");
			}
			if(profile != null) {
				string comment = string.Empty;
				int tackID = _data.master_.collectionId_;
				System.Collections.Generic.Dictionary<int, MasterUnitLibrary> allLib = MasterUnitLibrary.Load();
				if(allLib.ContainsKey(tackID)) {
					MasterUnitLibrary lib = allLib[tackID];
					if(lib != null) {
						comment = lib.description_;
					}
				}
				profile.Find("text").GetComponent<UILabel>().text = comment;
			}
		}

		// Recomputes the stat labels and skill colours with the unit's fitment, replacing the base
		// values written by the master-data fill.
		SetFitmentData(_data);
		
		UpdateLock();
		UpdateLeader();
	}
	/// <summary>
	/// Fills everything that depends only on master data: name box, gender, placeholder level,
	/// first-entry base stats, rarity frame and icons, evolution icon, skill colours and action
	/// tab. It then resets the visible tab for some modes. A null argument returns immediately.
	/// </summary>
	private void SetData(MasterUnitData _data, Sprite _sprite, Sprite _piece, Sprite _typeIcon) {
		if(_data == null)
			return;
		{
			Transform boxName = transform.Find("box_name");
			Dictionary<int, MasterUnitLibrary> table = MasterUnitLibrary.Load();

			string gender = "？";
			if(table != null)
			{
				// Linear scan for the library entry whose id_ equals collectionId_. The first
				// match decides the symbol, and with no match the label stays "？".
				foreach(MasterUnitLibrary library in table.Values)
				{
					if(library == null)
						continue;
					if(library.id_ != _data.collectionId_)
						continue;

					switch(library.gender_)
					{
						case GENDER.MALE:
							gender = "♂";
							break;
						case GENDER.FEMALE:
							gender = "♀";
							break;
					}
					break;
				}
			}
			boxName.Find("box_gender").GetComponentInChildren<UILabel>().text = gender;
			boxName.Find("name").GetComponent<UILabel>().text = _data.name_;
			boxName.Find("kana").GetComponent<UILabel>().text = _data.name_kana_;
			// Placeholder level; callers that hold a concrete unit overwrite it afterwards.
			boxName.Find("box_lv").Find("value").GetComponent<UILabel>().text = "1";
			Transform boxSpecies = transform.Find("box_species");
			boxSpecies.Find("box/kind").GetComponentInChildren<UILabel>().text = MasterUnitData.GetLabel(_data.species_);
			boxSpecies.Find("subspecies").GetComponent<UILabel>().text = _data.subSpecies_.name_;
		}
		transform.Find("equip").Find("value").GetComponent<UILabel>().text = "-";
		// Each base stat array needs at least one element, because only index 0 is shown.
		transform.Find("param_hp").Find("value").GetComponent<UILabel>().text = "" + _data.base_hp_[0];
		transform.Find("param_atk").Find("value").GetComponent<UILabel>().text = "" + _data.base_atk_[0];
		transform.Find("param_def").Find("value").GetComponent<UILabel>().text = "" + _data.base_def_[0];
		transform.Find("param_int").Find("value").GetComponent<UILabel>().text = "" + _data.base_int_[0];
		transform.Find("param_eva").Find("value").GetComponent<UILabel>().text = "" + _data.base_eva_[0];
		transform.Find("param_hit").Find("value").GetComponent<UILabel>().text = "" + _data.base_hit_[0];

		//サムネイル設定
		{
			if(firstSetFaceSprite_)
			{
				transform.Find("face").GetComponent<UI2DSprite>().sprite2D = _sprite;
			}
			transform.Find("piece").GetComponent<UI2DSprite>().sprite2D = null;
			transform.Find("piece2").GetComponent<UI2DSprite>().sprite2D = null;
			// Rarity LEGEND or higher uses the "piece2" frame, and lower rarities use "piece".
			// Both frames are cleared first so that switching rarity does not leave the previous
			// frame visible.
			string type = ((int)_data.rarity_ >= (int)RARITY_TYPE.LEGEND) ? "2" : string.Empty;
			transform.Find("piece" + type).GetComponent<UI2DSprite>().sprite2D = _piece;
			transform.Find("type_icon").GetComponent<UI2DSprite>().sprite2D = _typeIcon;
			
			transform.Find("type_label").GetComponent<UILabel>().text = MasterUnitData.GetLabel(_data.unitType_);
		}

		if(cmpIconEvolution_ == null)	//!< 進化
		{
			UISprite baseSprite = transform.Find("unit_back").GetComponent<UISprite>();
			// The icon is sized to the unit_back width, with a third of that width as the second
			// size argument.
			cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(baseSprite.gameObject, _data, baseSprite.width, baseSprite.width / 3, false, false);
		}
		else
		{
			cmpIconEvolution_.SetEvolution(_data, false);
		}

		// Seven slots, att1 to att7 under att_def, each with Sprite and Label children; the array
		// index is the slot number minus one.
		UISprite [] spriteSkillType = new UISprite[7];
		UILabel [] labelSkillValue =  new UILabel[7];

		{
			Transform  skillarea = transform.Find("att_def"); 
			
			for(int cntSkill =0; cntSkill < spriteSkillType.Length; cntSkill++)
			{
				Transform  type_ = skillarea.Find("att"+(cntSkill+1));
				
				spriteSkillType[cntSkill] = type_.transform.FindChild("Sprite").GetComponent<UISprite>();
				labelSkillValue[cntSkill] = type_.transform.FindChild("Label").GetComponent<UILabel>();
			}
		}

		// Master data is wrapped with AllInOneUnitData.Parse, and no fitment is passed here.
		// Unit-based paths later repeat this with the fitment through SetFitmentData.
		CmpEquippedWindow.SetEquippedUnitColor((AllInOneUnitData.Parse(_data)), null, null, labelSkillValue, spriteSkillType);

		//出撃スキルの情報
		SetUnitActionTab(_data);

		// Modes other than GATSHA_RESULT, GUILD_MEMBER and FRIEND return to the hunt tab, and
		// FRIEND switches to player_info. GATSHA_RESULT and GUILD_MEMBER keep the tab set by
		// SetMode or Start.
		if( mode_ != Mode.GATSHA_RESULT && mode_ != Mode.GUILD_MEMBER && mode_ != Mode.FRIEND ){
			UpdateTab(Label_Tab[0]);
		}else if( mode_ == Mode.FRIEND ) {
			UpdateTab(Label_Tab[2]);
		}
	}
	
	/// <summary>
	/// Collects the equip label and six stat labels in the fixed order hp, atk, def, int, eva, hit,
	/// and passes them with the unit's fitment to CmpEquippedWindow. It then gathers the seven
	/// skill slots again and recolours them with the same fitment.
	/// </summary>
	public void SetFitmentData(AllInOneUnitData _data) {
		MasterFitmentData fitment = _data.fitmentData_;
		UILabel[] paras = new UILabel[6];
		UILabel equipPlus = null;

		equipPlus = transform.FindChild("equip/value").GetComponent<UILabel>();
		paras[0] = transform.FindChild("param_hp/value").GetComponent<UILabel>();
		paras[1] = transform.FindChild("param_atk/value").GetComponent<UILabel>();
		paras[2] = transform.FindChild("param_def/value").GetComponent<UILabel>();
		paras[3] = transform.FindChild("param_int/value").GetComponent<UILabel>();
		paras[4] = transform.FindChild("param_eva/value").GetComponent<UILabel>();
		paras[5] = transform.FindChild("param_hit/value").GetComponent<UILabel>();
		CmpEquippedWindow.SetEquippedUnitStatus(_data, null, fitment, paras, equipPlus, null);

		UISprite [] spriteSkillType = new UISprite[7];
		UILabel [] labelSkillValue =  new UILabel[7];

		{
			Transform  skillarea = transform.Find("att_def"); 
			
			for(int cntSkill =0; cntSkill < spriteSkillType.Length; cntSkill++)
			{
				Transform  type_ = skillarea.Find("att"+(cntSkill+1));
				
				spriteSkillType[cntSkill] = type_.transform.FindChild("Sprite").GetComponent<UISprite>();
				labelSkillValue[cntSkill] = type_.transform.FindChild("Label").GetComponent<UILabel>();
			}
		}
		CmpEquippedWindow.SetEquippedUnitColor(_data, null, fitment, labelSkillValue, spriteSkillType);
		
	}

	/// <summary>
	/// Guild-member view; both arguments must be non-null. memberData_ is stored before SetMode so
	/// that the GUILD_MEMBER branch can hide the friend-request button when the member is the
	/// current user. lastShowUnit_ is not updated here.
	/// </summary>
	public void SetData(MasterUnitData _data, Sprite _sprite, Sprite _piece, Sprite _typeIcon, API.GuildMember _memberData) {
		if(_data == null) {
			return;
		}

		if(_memberData == null) {
			return;
		}
		memberData_ = _memberData;

		firstSetFaceSprite_ = (_sprite != null);
		// Runs while the previous mode is still active, so that fill's tab reset follows the old
		// mode; SetMode(GUILD_MEMBER) then applies the guild layout.
		SetData(_data, _sprite, _piece, _typeIcon);

		SetMode(Mode.GUILD_MEMBER);

		{
			Transform player_info = transform.Find("tab").Find("player_info_area");
			{
				string displayName = _memberData.userName_;
				if(displayName == null) {
					displayName = string.Empty;
				}
				player_info.Find("label_user_name").Find("value").GetComponent<UILabel>().text = displayName;
			}
			{
				string displayMercenaryLevel = string.Empty;
				int mercenaryLevel = _memberData.mercenaryLevel_;
				displayMercenaryLevel = "傭兵団Lv" + mercenaryLevel;
				player_info.Find("label_mercenary_level").Find("value").GetComponent<UILabel>().text = displayMercenaryLevel;
			}
			{
				string displayUserId = string.Empty;
				int userId = _memberData.id_;
				displayUserId = "ID：" + userId;
				player_info.Find("label_user_id").Find("value").GetComponent<UILabel>().text = displayUserId;
			}
			{
				string displayLastLogin = string.Empty;
				// Last-login text is derived from the current local time and the member's
				// lastAccess_.
				displayLastLogin = CommonUtility.GetLastLoginTime(System.DateTime.Now, _memberData.lastAccess_);
				player_info.Find("label_last_login").Find("value").GetComponent<UILabel>().text = displayLastLogin;
			}
			{
				string displayGuildName = _memberData.guildName_;
				if(displayGuildName == null) {
					displayGuildName = string.Empty;
				}
				player_info.Find("label_guild_name").Find("value").GetComponent<UILabel>().text = displayGuildName;
			}
		}

	}

	/// <summary>
	/// Friend view. It goes through the unit overload first, which fills synchronously outside
	/// DEFAULT, GALLERY and PRESENT modes, and then fills the player info tab. The caller sets
	/// FRIEND mode. Unlike the guild view, the user id shown is searchKey_, with null shown as
	/// empty text.
	/// </summary>
	public void SetData(AllInOneUnitData _data, Sprite _sprite, Sprite _piece, Sprite _typeIcon, API.FriendData _friendData) {
		if(_data == null) {
			return;
		}
		
		if(_friendData == null) {
			return;
		}
		
		SetData(_data, _sprite, _piece, _typeIcon);
		
		{
			Transform player_info = transform.Find("tab").Find("player_info_area");
			{
				string displayName = _friendData.userName_;
				if(displayName == null) {
					displayName = string.Empty;
				}
				player_info.Find("label_user_name").Find("value").GetComponent<UILabel>().text = displayName;
			}
			{
				string displayMercenaryLevel = string.Empty;
				int mercenaryLevel = _friendData.userLv_;
				displayMercenaryLevel = "傭兵団Lv" + mercenaryLevel;
				player_info.Find("label_mercenary_level").Find("value").GetComponent<UILabel>().text = displayMercenaryLevel;
			}
			{
				string displayUserId = string.Empty;
				string userId = _friendData.searchKey_;
				if(userId != null) {
					displayUserId = userId;
				}
				player_info.Find("label_user_id").Find("value").GetComponent<UILabel>().text = displayUserId;
			}
			{
				string displayLastLogin = string.Empty;
				displayLastLogin = CommonUtility.GetLastLoginTime(System.DateTime.Now, _friendData.loginTime_);
				player_info.Find("label_last_login").Find("value").GetComponent<UILabel>().text = displayLastLogin;
			}
			{
				string displayGuildName = _friendData.guildName_;
				if(displayGuildName == null) {
					displayGuildName = string.Empty;
				}
				player_info.Find("label_guild_name").Find("value").GetComponent<UILabel>().text = displayGuildName;
			}
			// The friend view hides the guild name row and moves the info block to y = 40, keeping
			// its x and z.
			player_info.Find("label_guild_name").gameObject.SetActive(false);
			player_info.gameObject.transform.localPosition = new Vector3(player_info.gameObject.transform.localPosition.x, 40.0f, player_info.gameObject.transform.localPosition.z);

		}
		
	}

	/// <summary>
	/// Player profile view: sets PLAYER mode, then fills name, level, face and rarity frame, class
	/// button, fitment stats, title, leader, race text and ability grid. It requires
	/// SetUnitOptionAsset to have been called and _playerAsset to be non-null. _leaderAsset is
	/// needed only when _leaderUnit is non-null.
	/// </summary>
	public void SetData(AllInOneUnitData _playerUnit, UnitAsset _playerAsset,
	                    AllInOneUnitData _leaderUnit, UnitAsset _leaderAsset,
	                    int _totalAtk, int _totalDef, System.Collections.Generic.Dictionary<int, int> _power,
	                    int _titleId) {
		lastShowUnit_ = _playerUnit;
		SetMode(Mode.PLAYER);
		transform.Find("fitment_scrollview").GetComponent<CmpUnitInfoFitmentTap>().SetData(lastShowUnit_, this);

		{
			Transform box = transform.Find("box_name");
			string gender = "？";
			switch(_playerUnit.master_.gender_)
			{
				case GENDER.MALE:
					gender = "♂";
					break;
				case GENDER.FEMALE:
					gender = "♀";
					break;
			}
			box.Find("box_gender").GetComponentInChildren<UILabel>().text = gender;
			// The displayed name is the logged-in user's name, not the unit's master name, and the
			// reading label is cleared.
			box.Find("name").GetComponent<UILabel>().text = Singleton <UserDataManager>.instance.UserName;
			box.Find("kana").GetComponent<UILabel>().text = string.Empty;
			box.Find("box_lv").Find("value").GetComponent<UILabel>().text = "" + _playerUnit.lv_;
			box.Find("box_lv").Find("value_max").GetComponent<UILabel>().text = "" + _playerUnit.lvCap_;
		}
		//レベル設定
		{
			transform.Find("box_species/level/Value").GetComponent<UILabel>().text = "" + _playerUnit.lv_;
			transform.Find("box_species/box/kind").GetComponent<UILabel>().text = MasterUnitData.GetLabel(_playerUnit.master_.species_);
			transform.Find("box_species/subspecies").GetComponent<UILabel>().text = _playerUnit.master_.subSpecies_.name_;
		}
		//サムネイル設定
		{
			transform.Find("face").GetComponent<UI2DSprite>().sprite2D = _playerAsset.GetFrontSprite();
			transform.Find("piece").GetComponent<UI2DSprite>().sprite2D = null;
			transform.Find("piece2").GetComponent<UI2DSprite>().sprite2D = null;
			string type = (_playerUnit.master_.rarity_ >= RARITY_TYPE.LEGEND) ? "2" : string.Empty;
			transform.Find("piece" + type).GetComponent<UI2DSprite>().sprite2D = unitOptionAsset_.GetUnitKoma(_playerUnit.master_.rarity_);
			transform.Find("glass").gameObject.SetActive(false);
		}
		{
			//キャラクター種別
			string strSpriteName = "botan_003";
			if( _playerUnit.master_.species_ != UnitParam.SPECIES.HUMAN ) {
				strSpriteName = "botan_004";
			}
			transform.Find("btn_class").GetComponent<UISprite>().spriteName = strSpriteName;
			transform.Find("btn_class").GetComponent<UIButton>().normalSprite = strSpriteName;
			bool showEvolution = false;
			if(CmpUnitEvolutionWindow.EvolutionCheck(_playerUnit)) {
				showEvolution = true;
			}
			transform.Find("btn_class/evolution").gameObject.SetActive(showEvolution);
		}
		//装備画面情報
		SetFitmentData(_playerUnit);

		//プレイヤー情報
		Transform tabWar = transform.Find("tab/player_war_area");
		tabWar.Find("total_atk/Value").GetComponent<UILabel>().text = "" + _totalAtk;
		string titleCaption = "---";
		string titleName = "---";
		// Only positive ids are looked up. The first title with a matching id supplies name_ as
		// the caption and desc_ as the description; otherwise both stay "---".
		if( _titleId > 0 ) {
			Dictionary<int, MasterTitleData> table = MasterTitleData.Load();
			foreach(MasterTitleData title in table.Values)
			{
				if(title == null)
					continue;
				if(title.id_ != _titleId)
					continue;

				titleCaption = title.name_;
				titleName = title.desc_;
				break;
			}
		}
		tabWar.Find("title/Value").GetComponent<UILabel>().text = titleCaption;
		tabWar.Find("title_dis/Value").GetComponent<UILabel>().text = titleName;

		Transform tabLeader = transform.Find("tab/player_leader_area");
		// Without a leader, the leader tab keeps whatever it showed before.
		if (_leaderUnit != null) {
		tabLeader.Find("leader/unit").GetComponent<UI2DSprite>().sprite2D = _leaderAsset.GetFrontSprite();
		tabLeader.Find("leader/piece").GetComponent<UI2DSprite>().sprite2D = null;
		tabLeader.Find("leader/piece2").GetComponent<UI2DSprite>().sprite2D = null;
		{
			string type = (_leaderUnit.master_.rarity_ >= RARITY_TYPE.LEGEND) ? "2" : string.Empty;
			tabLeader.Find("leader/piece" + type).GetComponent<UI2DSprite>().sprite2D = unitOptionAsset_.GetUnitKoma(_leaderUnit.master_.rarity_);
		}
		tabLeader.Find("name/frame/Value").GetComponent<UILabel>().text = "" + _leaderUnit.lv_;
		tabLeader.Find("name/Value").GetComponent<UILabel>().text = _leaderUnit.master_.name_;
		tabLeader.Find("hp/Value").GetComponent<UILabel>().text = "" + _leaderUnit.hp_;
		tabLeader.Find("atk/Value").GetComponent<UILabel>().text = "" + _leaderUnit.atk_;
		tabLeader.Find("def/Value").GetComponent<UILabel>().text = "" + _leaderUnit.def_;
		tabLeader.Find("int/Value").GetComponent<UILabel>().text = "" + _leaderUnit.int_;
		tabLeader.Find("eva/Value").GetComponent<UILabel>().text = "" + _leaderUnit.eva_;
		tabLeader.Find("hit/Value").GetComponent<UILabel>().text = "" + _leaderUnit.hit_;
		}

		Transform tabRace = transform.Find("tab/player_race_area");
		string caption = string.Empty;
		{
			Dictionary<int, MasterUnitLibrary> table = MasterUnitLibrary.Load();
			if(table.ContainsKey(_playerUnit.master_.collectionId_)) {
				caption = table[_playerUnit.master_.collectionId_].description_;
			}
		}
		tabRace.Find("Scroll View/Value").GetComponent<UILabel>().text = caption;

		Transform tabAbility = transform.Find("tab/player_ability_area");
		UIGrid assistGrid = tabAbility.Find("Scroll View/Grid").GetComponent<UIGrid>();
		GameObject assistPrefab = Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/AbilityCustom/MaterialPowerItemSmall");
		bool nothing = true;
		// Adds one small power item per entry with a positive value. For example, {3: 5, 4: 0}
		// produces a single item for key 3, and the None label shows only when no entry is
		// positive. Items are appended to the grid, and Reposition then lays them out.
		foreach(int epower in _power.Keys) {
			if(_power[epower] <= 0) {
				continue;
			}
			nothing = false;
			GameObject itemObj = NGUITools.AddChild(assistGrid.gameObject, assistPrefab);
			itemObj.GetComponent<CmpMaterialPowerItem>().SetData(epower, _power[epower], true);
		}
		tabAbility.Find("None").gameObject.SetActive(nothing);
		assistGrid.Reposition();
	}

	/// <summary>
	/// Accepts a late-loaded face only if it belongs to the unit currently shown, compared by image
	/// name; otherwise the sprite is dropped.
	/// </summary>
	public void SetFaceSprite(string _imgName, Sprite _face) {
		if(lastShowUnit_ == null) {
			return;
		}
		if(lastShowUnit.master_.imgName_ != _imgName) {
			return;
		}
		transform.Find("face").GetComponent<UI2DSprite>().sprite2D = _face;
	}
	/// <summary>
	/// For each of the three positions, shows the action's name, its range sprite indexed by
	/// rifle_range_, its category sprite, its attribute sprite and its description. A type missing
	/// from the ability-type table falls back to the ATTACK category.
	/// </summary>
	private void SetUnitActionTab(MasterUnitData _unit){
		Transform tab = transform.Find("tab");
		Transform hunt_area = tab.FindChild("hunt_area");

		// Array positions 0, 1 and 2 are cast to UnitActionDataType, so this order must match that
		// enum's values.
		string[] parts = new string[] { "zenei", "chuei", "koei" };
		for(int p = 0;p < parts.Length;++p) {
			Transform part = hunt_area.FindChild(parts[p]);
			
			part.FindChild("ability_name").FindChild("value").GetComponent<UILabel>().text = _unit.action_[(UnitActionDataType)p].name_;
			part.FindChild("ability_range").FindChild("image").GetComponent<UISprite>().spriteName = CmpUnitActionInfo.ActionRangeSpriteName[(int)_unit.action_[(UnitActionDataType)p].rifle_range_];	// 射程
			
			AbilityParam.ABILITY_TYPE abilityType = _unit.action_[(UnitActionDataType)p].type_;
			System.Collections.Generic.Dictionary<AbilityParam.ABILITY_TYPE, AbilityParam.AbilityType> abilityTypeTable = MasterPartyAbilityData.GetAbilityTypeTable();

			AbilityParam.ABILITY_CATEGORY category = AbilityParam.ABILITY_CATEGORY.ATTACK;

			if(abilityTypeTable.ContainsKey(abilityType))
			{
				AbilityParam.AbilityType type = abilityTypeTable[abilityType];
				category = type.category_;
			}

			part.FindChild("ability_type").FindChild("image").GetComponent<UISprite>().spriteName = CmpUnitActionInfo.ActionTypeSpriteName[(int)category];	// 攻撃・回復・補助の種別

			string attributeName = GetUnitActionAttributeSpriteName(_unit.action_[(UnitActionDataType)p].attribute_);

			TraceLogUtility.Log("attributeName:" + attributeName);
			part.FindChild("ability_type").FindChild("attribute").GetComponent<UISprite>().spriteName = attributeName;	// 属性
			
			part.FindChild("ability_text").FindChild("value").GetComponent<UILabel>().text = _unit.action_[(UnitActionDataType)p].description_;
		}
	}


	/// <summary>
	/// Adds a 50 × 50 sprite at depth 1 from the atlas on _atlasObj at the given local position,
	/// and returns it.
	/// </summary>
	private UISprite CreateRange(GameObject _parent, GameObject _atlasObj, Vector3 _pos,string _spriteName) {

		UISprite spriteArrowLeft = NGUITools.AddSprite(_parent, _atlasObj.GetComponent<UIAtlas>(), _spriteName);
		
		spriteArrowLeft.SetDimensions(50, 50);
		spriteArrowLeft.depth = 1;
		
		spriteArrowLeft.transform.localPosition = _pos;
		
		return spriteArrowLeft;
	}
	
	/// <summary>
	/// Stores the mode and toggles the controls for it. Each case touches only the children it
	/// lists, so anything not listed keeps its prefab or previous state.
	/// </summary>
	public void SetMode(Mode _mode) {
		mode_ = _mode;

		TraceLogUtility.Log("CmpUnitInfoWindow SetMode : " + mode_);
		switch(mode_) {
		case Mode.DEFAULT:
			transform.Find("equip").gameObject.SetActive(true);
			transform.Find("btn_soubi").gameObject.SetActive(true);
			transform.Find("btn_kyouka").gameObject.SetActive(true);
			transform.Find("lock").gameObject.SetActive(true);
			transform.Find("leader").gameObject.SetActive(true);
			break;
		case Mode.GALLERY:
			transform.Find("equip").gameObject.SetActive(false);
			transform.Find("btn_soubi").gameObject.SetActive(false);
			transform.Find("btn_kyouka").gameObject.SetActive(false);
			transform.Find("btn_class").gameObject.SetActive(false);
			transform.Find("lock").gameObject.SetActive(false);
			transform.Find("leader").gameObject.SetActive(false);

			{
				Transform tab = transform.Find("tab");
				tab.Find("profile_gallery").gameObject.SetActive(true);
			}
			break;
		case Mode.PRESENT:
			transform.Find("equip").gameObject.SetActive(false);
			transform.Find("btn_soubi").gameObject.SetActive(false);
			transform.Find("btn_kyouka").gameObject.SetActive(false);
			transform.Find("btn_class").gameObject.SetActive(false);
			transform.Find("lock").gameObject.SetActive(false);
			transform.Find("leader").gameObject.SetActive(false);

			break;
		case Mode.PLAYER:
			transform.Find("btn_kyouka").gameObject.SetActive(false);
			// The player view shows the friend-list button and swaps the hunt and war tabs for the
			// four player tabs. It also reveals the user_id label, filled with the user's
			// CouponKey.
			transform.Find("btn_friendlist").gameObject.SetActive(true);
			transform.Find("btn_class").gameObject.SetActive(true);
			transform.Find("lock").gameObject.SetActive(false);
			transform.Find("leader").gameObject.SetActive(false);

			transform.Find("box_species/box").gameObject.SetActive(true);
			transform.Find("box_species/level").gameObject.SetActive(false);
			{
				Transform tab = transform.Find("tab");
				tab.Find("hunt").gameObject.SetActive(false);
				tab.Find("war").gameObject.SetActive(false);
				tab.Find("player_war").gameObject.SetActive(true);
				tab.Find("player_leader").gameObject.SetActive(true);
				tab.Find("player_race").gameObject.SetActive(true);
				tab.Find("player_ability").gameObject.SetActive(true);
			}
			{
				Transform userID = transform.Find("user_id");
				userID.gameObject.SetActive(true);
				userID.Find("value").GetComponent<UILabel>().text = Singleton<UserDataManager>.instance.CouponKey;
			}
			break;
		case Mode.GATSHA_RESULT:
			transform.Find("equip").gameObject.SetActive(false);
			transform.Find("btn_soubi").gameObject.SetActive(false);
			transform.Find("btn_kyouka").gameObject.SetActive(false);
			transform.Find("btn_class").gameObject.SetActive(false);
			transform.Find("lock").gameObject.SetActive(false);
			transform.Find("leader").gameObject.SetActive(false);
			transform.Find("glass").gameObject.SetActive(false);
			{
				Transform tab = transform.Find("tab");

				// Gacha results swap main for main_big, move the profile tab to pos_0 and select
				// it straight away.
				tab.Find("main").gameObject.SetActive(false);
				tab.Find("main_big").gameObject.SetActive(true);

				tab.Find("profile").gameObject.SetActive(true);
				tab.Find("profile").localPosition = tab.Find("pos_0").localPosition;
				UpdateTab(Label_Tab[7]);

				tab.Find("hunt").gameObject.SetActive(false);
				tab.Find("war").gameObject.SetActive(false);
			}
			break;
		case Mode.GUILD_MEMBER:
			transform.Find("equip").gameObject.SetActive(true);
			transform.Find("lock").gameObject.SetActive(false);
			transform.Find("leader").gameObject.SetActive(false);
			transform.Find("btn_soubi").gameObject.SetActive(false);
			transform.Find("btn_kyouka").gameObject.SetActive(false);
			transform.Find("btn_class").gameObject.SetActive(false);
			transform.Find("btn_friend_request").gameObject.SetActive(true);
			// The friend-request button is hidden when the shown member is the logged-in user;
			// this needs memberData_ to be set first.
			if(memberData_ != null) {
				int userId = Singleton<UserDataManager>.instance.UserId;
				if(userId == memberData_.id_) {
					transform.Find("btn_friend_request").gameObject.SetActive(false);
				}
			}
			{
				Transform tab = transform.Find("tab");
				tab.Find("war").gameObject.SetActive(false);
				tab.Find("player_info").gameObject.SetActive(true);
				// Only the x position of pos_1 matters in the end, because UpdateTab later resets
				// every tab's y to pos_0's y.
				tab.Find("hunt").localPosition = tab.Find("pos_1").localPosition;
			}
			break;
		case Mode.FRIEND:
			transform.Find("equip").gameObject.SetActive(true);
			transform.Find("lock").gameObject.SetActive(false);
			transform.Find("leader").gameObject.SetActive(false);
			transform.Find("btn_soubi").gameObject.SetActive(false);
			transform.Find("btn_kyouka").gameObject.SetActive(false);
			transform.Find("btn_class").gameObject.SetActive(false);
			if(friendRemoveDelegate_ != null) {
				transform.Find("btn_friend_remove").gameObject.SetActive(true);
			}
			{
				Transform tab = transform.Find("tab");
				tab.Find("war").gameObject.SetActive(false);
				tab.Find("player_info").gameObject.SetActive(true);
				tab.Find("hunt").localPosition = tab.Find("pos_1").localPosition;
			}
			break;
		}
	}
	
	public delegate void UnitUpData(bool isSuccess);

	public enum Mode{
		DEFAULT = 0,
		GALLERY,
		PLAYER,
		GATSHA_RESULT,
		FRIEND,			//!< つながり
		GUILD_MEMBER,	//!< ギルド
		PRESENT,		//!< プレゼントBOX
	};
	
	public delegate void Load_Fitment(AllInOneFitmentData[] _fitments);
	/// <summary>
	/// On success, waits a frame, dismisses the dialog and passes the parsed fitments to _load. On
	/// failure, an error dialog whose positive button restarts this coroutine is shown, and the
	/// failed run exits without dismissing the dialog or calling _load, leaving both to the retry.
	/// </summary>
	public System.Collections.IEnumerator _LoadFitment(Load_Fitment _load) {

		if(cmpBaseScene_ != null)
		{
			cmpBaseScene_.ShowLoadingDialog();
		}

		yield return 0;
		bool res = false;
		bool error = false;
		AllInOneFitmentData[] fitments = null;
		Singleton<API.Connector>.instance.GetFitments((API.Response _res)=>{
			if(_res.isSuccess()) {
				fitments = AllInOneFitmentData.Parse(_res.ReadFitments(true));
				res = true;
			} else {
				res = true;
				error = true;
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type)=>{
					if(_type == Dialog.DialogButtonType.Positive) {
						StartCoroutine(_LoadFitment(_load));
					}
				}, false);
			}
		});
		// Polls once per frame until the response callback runs.
		while(res == false) {
			yield return 0;
		}
		if(error == true) {
			yield break;
		}
		yield return 0;

		if(cmpBaseScene_ != null)
		{
			cmpBaseScene_.DismissLoadingDialgog(null);
		}

		_load(fitments);
	}

	/// <summary>
	/// Clears the big-image cache and cancels an open fitment list, then closes according to mode.
	/// DEFAULT and other non-PLAYER modes go through delegate_. PLAYER returns to the scene
	/// recorded in the PlayerInfo intent.
	/// </summary>
	public void OnTap_Close() {
		bigUnitSprite_ = null;
		GameObject scroobj = transform.FindChild("fitment_scrollview").gameObject;

		if (scroobj.activeInHierarchy) {

			scroobj.GetComponent<CmpUnitInfoFitmentTap>().TapCancelButton();

		}

		if(mode_ == Mode.DEFAULT) {
			if(delegate_ != null) {
				delegate_();
			}
		} else if(mode_ == Mode.PLAYER) {
			IntentManager itmanagr = Singleton<IntentManager>.instance;
			IntentManager.Intent intent = itmanagr.getIntent("PlayerInfo");
			// With no PlayerInfo intent, an empty one is stored and HomeScene is loaded.
			if(intent == null) {
				intent = new IntentManager.Intent();
				itmanagr.putIntent("PlayerInfo", intent);
				intent = itmanagr.getIntent("PlayerInfo");
				Singleton<FadeManager>.instance.LoadLevel("HomeScene");
			} else {
				string SceneName = intent.getString("SceneName", string.Empty);
				if("HuntingStageSelectScene".CompareTo(SceneName) == 0 ||
				   "FacilityScene".CompareTo(SceneName) == 0) {
					Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
				}
				// Any strengthen sub-scene maps back to its parent scene. For example, a stored
				// "UnitStrengthenExeScene" loads "UnitStrengthenScene".
				if("UnitStrengthenExeMaterialScene".CompareTo(SceneName) == 0 ||
				   "UnitStrengthenExeScene".CompareTo(SceneName) == 0 ||
				   "UnitStrengthenMaterialSelectScene".CompareTo(SceneName) == 0 ||
				   "UnitStrengthenUnitSelectScene".CompareTo(SceneName) == 0) {
					SceneName = "UnitStrengthenScene";
				}
				Singleton<FadeManager>.instance.LoadLevel(SceneName);
			}
		} else {
			delegate_();
		}
	}
	
	/// <summary>
	/// Opens the leader-setting window as a child for the shown unit; a successful save refreshes
	/// the leader icon.
	/// </summary>
	public void OnTap_LeaderFlag() {
		
		GameObject leaderWindow = NGUITools.AddChild(gameObject, Singleton<ResourceLoader>.instance.LoadPrefab(CmpUnitSetLeaderWindow.PrefabPath));
		CmpUnitSetLeaderWindow leaderCpmt = leaderWindow.GetComponent<CmpUnitSetLeaderWindow>();
		leaderCpmt.SetData(null, lastShowUnit_);
		
		leaderCpmt.connectEndDelegate_ = delegate(bool _success) { if(_success) UpdateLeader(); };
	}
	
	/// <summary>
	/// The leader flag is on when the user's FriendlyOwnunitId equals the shown unit's partyId_.
	/// </summary>
	private void UpdateLeader() {
		Transform leader = transform.Find("leader");
		if(Singleton<UserDataManager>.instance.FriendlyOwnunitId == lastShowUnit_.partyId_) {
			leader.GetComponent<UISprite>().spriteName = "leader_on";
			leader.GetComponent<UIButton>().normalSprite = "leader_on";
		} else {
			leader.GetComponent<UISprite>().spriteName = "leader_off";
			leader.GetComponent<UIButton>().normalSprite = "leader_off";
		}
	}

	/// <summary>
	/// Throttle for lock taps: a tap is accepted only once at least one second has passed since the
	/// last accepted tap.
	/// </summary>
	private TimeKeeper tapLockTime_ = new TimeKeeper();

	public void OnTap_ChangeLock() {
		if(tapLockTime_.CheckPassageSeconds(1.0)){
			tapLockTime_.SetTime();
			
			// The lock is flipped locally and the icon updated before the server save starts, so
			// the icon changes without waiting for the response.
			lastShowUnit_.lock_ = !lastShowUnit_.lock_;
			UpdateLock();
			StartCoroutine(_UpDateLock() );
		}		
	}

	private void UpdateLock() {
		Transform lockTransform = transform.Find("lock");
		if(lastShowUnit_.lock_) {
			lockTransform.GetComponent<UISprite>().spriteName = "lock_on";
			lockTransform.GetComponent<UIButton>().normalSprite = "lock_on";
		} else {
			lockTransform.GetComponent<UISprite>().spriteName = "lock_off";
			lockTransform.GetComponent<UIButton>().normalSprite = "lock_off";
		}
	}

	public void OnTap_ChangeTab(GameObject _obj) {
		UpdateTab(_obj.name);
	}
	/// <summary>
	/// For each entry in Label_Tab, moves the tab button to pos_0's y, then lowers the selected one
	/// by 15 with a red label and shows its area. Every other tab gets a black label and a hidden
	/// area. Example: with pos_0 at y = 200, UpdateTab("war") places war at 185 and the rest at
	/// 200, and only war_area stays active. An unknown name hides every area.
	/// </summary>
	public void UpdateTab(string _tabName) {
		Transform tab = transform.Find("tab");

		// Only the gallery swaps main and main_big when switching tabs: main_big for
		// profile_gallery, main for every other tab.
		if(mode_ == Mode.GALLERY) {
			if(Label_Tab[8].Equals(_tabName)) {
				tab.Find("main").gameObject.SetActive(false);
				tab.Find("main_big").gameObject.SetActive(true);
			} else {
				tab.Find("main").gameObject.SetActive(true);
				tab.Find("main_big").gameObject.SetActive(false);
			}
		}

		foreach(string label in Label_Tab) {
			Transform target = tab.Find(label);
			Vector3 pos = target.localPosition;
			pos.y = tab.Find("pos_0").localPosition.y;
			target.localPosition = pos;
			UILabel targetLb = target.GetComponentInChildren<UILabel>();
			if(label == _tabName) {
				pos.y = pos.y - 15;
				target.localPosition = pos;
				if(targetLb != null) {
					targetLb.color = new Color(0.7f, 0.2f, 0.2f);
				}
				tab.Find(_tabName + "_area").gameObject.SetActive(true);
				continue;
			} else {
				if(targetLb != null) {
					target.GetComponentInChildren<UILabel>().color = Color.black;
				}
				tab.Find(label + "_area").gameObject.SetActive(false);
				continue;
			}
		}
	}
	
	
	/// <summary>
	/// The first tap fetches the fitments from the server and shows the list from the callback;
	/// later taps reuse the cached list.
	/// </summary>
	public void TapChangeFitmentButton() {
		if(fitmentsData_ == null) {
			StartCoroutine(_LoadFitment(delegate(AllInOneFitmentData[] _fitmens) {
				fitmentsData_ = _fitmens;
				SetFitmentScrollView();
			}));
		} else {
			SetFitmentScrollView();
		}
	}

	/// <summary>
	/// Hides the action buttons and the tab block, then shows the fitment scroll view and builds it
	/// from fitmentsData_ once the material icon atlas has been loaded.
	/// </summary>
	private void SetFitmentScrollView() {

		cmpFitmentScroll_.LoadMaterialIconAtlas();

		transform.FindChild("btn_soubi").gameObject.SetActive(false);
		transform.FindChild("btn_kyouka").gameObject.SetActive(false);
		if(mode_ == Mode.PLAYER) {
			transform.FindChild("btn_friendlist").gameObject.SetActive(false);
		}
		transform.FindChild("btn_class").gameObject.SetActive(false);
		
		transform.FindChild("tab").gameObject.SetActive(false);
		cmpFitmentScroll_.gameObject.SetActive(true);

		cmpFitmentScroll_.MakeList(fitmentsData_);
	}

	/// <summary>
	/// Sends lastShowUnit_ to the server with the current lock state. A failed response opens an
	/// error dialog whose positive button starts this coroutine again.
	/// </summary>
	private System.Collections.IEnumerator _UpDateLock() {
		if(cmpBaseScene_ != null)
		{
			cmpBaseScene_.ShowLoadingDialog();
		}
		
		yield return 0;

		bool isConnectFin = false;
		
		Singleton<API.Connector>.instance.UpdateUnit((API.Response _res)=>{
			if(_res.isSuccess()) {
				isConnectFin = true;
			}else{
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type)=>{
					if(_type == Dialog.DialogButtonType.Positive) {
						StartCoroutine(_UpDateLock());
					}
				}, false);
			}
		}, lastShowUnit_);

		isConnectFin = true;

		while(!isConnectFin) {
			yield return 0;
		}

		yield return 0;
		
		if(cmpBaseScene_ != null)
		{
			cmpBaseScene_.DismissLoadingDialgog(null);
		}

	}

	//!< 傭兵団詳細是正依頼ボタン
	public delegate void OnClickFriendRequestDelegate(API.GuildMember _memberData);
	/// <summary>
	/// Receives memberData_ when the friend-request button is tapped; it is called only when both
	/// it and the member data are non-null.
	/// </summary>
	public OnClickFriendRequestDelegate clickDeleaget_;
	private API.GuildMember memberData_ = null;
	public void OnTap_FriendRequest() {
		if(clickDeleaget_ != null && memberData_ != null) {
			clickDeleaget_(memberData_);
		}
	}
	//!< 仲良しリスト削除ボタン
	public void OnTap_FriendRemove() {
		if(friendRemoveDelegate_ != null) {
			friendRemoveDelegate_();
		}
	}
	//!< しなり登録画面へ
	public void OnTap_FriendList() {
		Singleton<FadeManager>.instance.LoadLevel("FriendScene");
	}
	//!< 兵士詳細ボタン
	public void OnTap_UnitList() {
		// Stores a new empty intent under the unit list key before loading that scene.
		IntentManager.Intent intent = new IntentManager.Intent();
		Singleton<IntentManager>.instance.putIntent(CmpUnitListScene.INTENT_KEY, intent);
		Singleton<FadeManager>.instance.LoadLevel("UnitListScene");
	}
	
	/// <summary>
	/// The first tap loads the large portrait; later taps reuse the cached sprite and reset the
	/// scroll position.
	/// </summary>
	public void OnTap_glass(){
		if(bigUnitSprite_ == null) {
			StartCoroutine(_LoadBigSprite());
		} else {
			objBigImg_.SetActive(true);
			bigImgScroll_.ResetPosition();
		}

	}

	/// <summary>
	/// Loads the unit's asset by imgName_, reads and caches the big sprite, and closes the bundle.
	/// It then waits for the callback, dismisses the dialog and shows the image with the scroll
	/// reset to its start.
	/// </summary>
	private System.Collections.IEnumerator _LoadBigSprite() {
		if(cmpBaseScene_ != null)
		{
			cmpBaseScene_.ShowLoadingDialog();
		}
		
		yield return 0;
		bool res = false;

		UnitAsset.Load(lastShowUnit_.master_.imgName_, (UnitAsset _data)=>{
			_data.ReadBigSprite();

			// アセットバンドルを解放
			_data.CloseBundle();

			bigUnitSprite_ = _data.GetBigSprite();
			objBigImg_.transform.FindChild("Scroll View/img").GetComponent<UI2DSprite>().sprite2D = bigUnitSprite_;
			objBigImg_.SetActive(true);
			res = true;
		});

		while(res == false) {
			yield return 0;
		}
		yield return 0;
		
		if(cmpBaseScene_ != null)
		{
			cmpBaseScene_.DismissLoadingDialgog(null);
		}

		objBigImg_.SetActive(true);
		bigImgScroll_.ResetPosition();

	}

	public void OnTap_BigImg(){
		objBigImg_.SetActive(false);
	}

	public void OnTap_ActionChange(){
	}

	/// <summary>
	/// While the button is held, activates every range object and moves it to the button's local
	/// position shifted 25 left. For example, a button at (100, -40) puts each range at (75, -40).
	/// A null object does nothing.
	/// </summary>
	public void OnTap_ActionRange(GameObject _obj){

		if(_obj != null)
		{
			//ボタンを長押ししている
			tapActionArea_ = true;

			for(int cnt = 0; cnt < objUnitRange_.Length; cnt++)
			{
				if(objUnitRange_[cnt].activeInHierarchy == false)
				{
					objUnitRange_[cnt].SetActive(true);
				}

				Vector3 vec = _obj.transform.localPosition;
				vec.x -= 25.0f;

				objUnitRange_[cnt].transform.localPosition = vec;
			}
		}
	}

	/// <summary>
	/// Clearing the flag lets Update re-activate the range objects on its next two-second refresh.
	/// </summary>
	public void ReleaseActionRange(){

		TraceLogUtility.Log("Release");
		tapActionArea_ = false;
	}

	/// <summary>
	/// Stores the unit's partyId_ under InfoIndex in the UnitStrengthen intent, creating that
	/// intent if it is absent. The strengthen scene is loaded even when no unit is shown.
	/// </summary>
	public void OnTap_Strengthen(){
		if(lastShowUnit_ != null) {
			IntentManager imanager = Singleton<IntentManager>.instance;
			IntentManager.Intent intent = imanager.getIntent("UnitStrengthen");
			if(intent == null) {
				intent = new IntentManager.Intent();
				imanager.putIntent("UnitStrengthen", intent);
				intent = imanager.getIntent("UnitStrengthen");
			}
			intent.putInt("InfoIndex", lastShowUnit_.partyId_);
		}
		Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenScene");
	}

	public void OnTap_Evolution() {
		StartCoroutine(LoadEvolutionWindow());
	}

	/// <summary>
	/// Waits a frame, then loads the evolution prefab asynchronously and builds the window from the
	/// callback.
	/// </summary>
	private IEnumerator LoadEvolutionWindow() {
		yield return 0;

		string prefabName = "Prefabs/UnitCustom/UnitEvolutionWindow";
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, prefabName, (GameObject _prefab) => {
			StartCoroutine(_loadEvolutionWindow(_prefab));
		});
	}

	private IEnumerator _loadEvolutionWindow(GameObject _prefab) {
		yield return 0;

		GameObject uiRoot = GameObject.Find("UI Root");

		GameObject windowObj = NGUITools.AddChild(uiRoot, _prefab);
		// The evolution window is created at y = 1300. After it is initialised and its close
		// callback set, this window is also moved to y = 1300 and stays there until
		// OnCloseEvolutionWindow restores it.
		windowObj.transform.localPosition = new Vector3(0.0f, 1300.0f, 0.0f);
		yield return 0;

		CmpUnitEvolutionWindow window = windowObj.GetComponent<CmpUnitEvolutionWindow>();
		window.SetUnitData(lastShowUnit_, unitOptionAsset_);

		window.closeFinishDelegate_ = OnCloseEvolutionWindow;

		yield return 0;
		transform.localPosition = new Vector3(0.0f, 1300.0f, 0.0f);
	}

	/// <summary>
	/// If the evolution result intent reports completion, leaves this screen. The player view goes
	/// to the player info scene, using the stored SceneName or HomeScene when none is stored. Other
	/// modes go to the unit list. Otherwise the window is moved back to the origin.
	/// </summary>
	public void OnCloseEvolutionWindow() {
		IntentManager itm = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = itm.getIntent(CmpUnitEvolutionWindow.RESULT_INTENT_KEY);
		if(intent != null && intent.getBool(CmpUnitEvolutionWindow.RESULT_COMPLETE_KEY, false)) {
			if(mode_ == Mode.PLAYER) {
			//キャラクター情報(Player)画面から進化遷移
				IntentManager.Intent playerIntent = itm.getIntent("PlayerInfo");
				string returnSceneName = "HomeScene";
				if(playerIntent != null) {
					string tmpName = playerIntent.getString("SceneName", string.Empty);
					if(!string.IsNullOrEmpty(tmpName)) {
						returnSceneName = tmpName;
					}
					itm.removeIntent("PlayerInfo");
				}
				CmpFooterMenu.GotoPlayerInfoScene(returnSceneName);
			} else {
			//？その他画面から進化遷移
				CmpFooterMenu.GotoUnitList();
			}
			itm.removeIntent(CmpUnitEvolutionWindow.RESULT_INTENT_KEY);
		} else {
			transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	/// <summary>
	/// Builds "zokusei_00" plus a digit per attribute plus "b". For example, RED gives
	/// "zokusei_001b" and BLACK gives "zokusei_007b"; attributes not listed, such as NONE, give
	/// "zokusei_00b".
	/// </summary>
	private string GetUnitActionAttributeSpriteName(UnitParam.ATTRIBUTE _att)
	{
		string path = "zokusei_00";

		switch(_att)
		{
			case UnitParam.ATTRIBUTE.RED:
				path += "1";
			break;
			case UnitParam.ATTRIBUTE.GREEN:
				path += "4";
			break;
			case UnitParam.ATTRIBUTE.BLUE:
				path += "2";
			break;
			case UnitParam.ATTRIBUTE.ORANGE:
				path += "5";
			break;
			case UnitParam.ATTRIBUTE.PURPLE:
				path += "3";
			break;
			case UnitParam.ATTRIBUTE.YELLOW:
				path += "6";
			break;
			case UnitParam.ATTRIBUTE.BLACK:
				path += "7";
			break;
		}
		path += "b";

		return path;
	}

	/// <summary>
	/// Adds _plus to the depth of each non-null panel. The shift is cumulative: a panel at depth 10
	/// shifted by 5 twice ends at 20, and a negative value lowers it.
	/// </summary>
	public void SetInfoDepth(int _plus) {
		if(panels_ != null) {
			foreach(UIPanel panel in panels_) {
				if(panel == null) {
					continue;
				}
				panel.depth = panel.depth + _plus;
			}
		}
	}
}
