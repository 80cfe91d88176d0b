/*
 * Builds a scrollable list of territory-war rewards for one of four categories (ranking, phase,
 * win points, expedition), reading the entries from the WarData singleton. SetData stores the
 * category and starts CreateList. CreateList is a coroutine that adds one row per frame through
 * SetItemData, using one of two prefabs. SetCreateStop lets the caller cancel a build between
 * rows. Each row is given OnIconTouch, so pressing a reward icon comes back here, where
 * ShowItemName moves the shared name panel onto that icon and plays its tween; ResetItemName puts
 * the panel back. Material and fitment icons use the atlas from SetAtlas only if it was set before
 * their rows were filled.
 */
using UnityEngine;
using System.Collections;

public class CmpTerritoryInfoRewardScroll : ToggleScrollViewBase {

	
	public
	UIPanel			itemNamePanel_;

	public
	CmpUITweenControl	itemNameTween_;

	public
	UILabel			itemNameLabel_;

    /// <summary>
    /// Sprite on the same GameObject as itemNameTween_, looked up in Start.
    /// </summary>
    private UISprite itemNameSprite_;
	
	/// <summary>
	/// Suffixes added to the numbers in each row. WIN rows use the point suffix and every other
	/// non-expedition row uses the total-rank suffix. Expedition titles put UNIT_TEXT_ENEMY after
	/// the level value.
	/// </summary>
	private readonly static string UNIT_TEXT_TOTAL_RANK = "位";
	private readonly static string UNIT_TEXT_PHASE_RANK = "位";
	private readonly static string UNIT_TEXT_WIN_POINT = "pt";
	private readonly static string UNIT_TEXT_ENEMY = "段階";

    //data.
    protected GameObject prefab_Expedition_;

	/// <summary>
	/// Prefab path and instance-name format for ranking, phase and win rows; CreateStageItem
	/// receives the format together with the row index.
	/// </summary>
	private readonly static string ITEM_PREFAB_PATH = "Prefabs/Territory/TerritoryInfo/ScrollItemReward";
	private readonly static string ITEM_NAME = "ScrollItemReward_{0}";

	private readonly static string ITEM_PREFAB_PATH_EXPEDITION = "Prefabs/Territory/TerritoryInfo/ScrollItemRewardExpedition";
	private readonly static string ITEM_NAME_EXPEDITION = "ScrollItemRewardExpedition_{0}";

	/// <summary>
	/// Format for the expedition info label; {0} receives the entry's unlock stage name.
	/// </summary>
	private readonly static string REWARD_STAGE_TEXT = "討伐で狩りステージ\n「{0}」\nが開放！";

	//top
	private CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE
		toggle_top_type_;

	//stop create
	private bool isCreateStop_;

	//atlas
	private UIAtlas materialAtlas_;

	//functions.
	public static IEnumerator Load()
	{
		// The returned prefabs are thrown away; Start asks the loader for the same category and
		// paths again.
		Singleton<ResourceLoader>.instance.LoadPrefab( RCATEGORY.HuntingStage, ITEM_PREFAB_PATH );
		Singleton<ResourceLoader>.instance.LoadPrefab( RCATEGORY.HuntingStage, ITEM_PREFAB_PATH_EXPEDITION );

		yield return 0;
	}

	// Use this for initialization
	void Start () {
		prefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, ITEM_PREFAB_PATH);
        prefab_Expedition_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage, ITEM_PREFAB_PATH_EXPEDITION);

        scrollView_.onDragStarted = onDragStarted;
        itemNameSprite_ = itemNameTween_.GetComponent<UISprite>();
        state_ = State.Idle;

		// Cleared at startup, so the first build is not cancelled by a stop request made earlier.
		isCreateStop_ = false;
	}

    /// <summary>
    /// Entry point for filling the list. It records the category that CreateList, SetItemData,
    /// GetRewardList and GetRankRange all switch on, marks the view as Setting and starts the
    /// build. The stop flag is cleared first, so a cancellation aimed at an earlier build does not
    /// abort this one.
    /// </summary>
    public void SetData(CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE top)
    {
		toggle_top_type_ = top;
        state_ = State.Setting;

		isCreateStop_ = false;
        StartCoroutine(CreateList());
    }

	IEnumerator CreateList()
	{
		// The entry count is read one frame after SetData, not during the call.
		yield return 0;
	
		int rewardCount = 0;
		// An unknown category leaves the count at 0, so no rows are built and the coroutine goes
		// straight to Reset and ViewSetup.
		switch (toggle_top_type_) {
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.RANKING:
			rewardCount = WarData.GetInstance().rankingRewardList_.Count;
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.PHASE:
			rewardCount = WarData.GetInstance().phaseRewardList_.Count;
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.WIN:
			rewardCount = WarData.GetInstance().pointRewardList_.Count;
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.EXPEDITION:
			rewardCount = WarData.GetInstance().enemyRewardList_.Count;
			break;
		default:
			break;
		}

		//1個ずつ追加していく.
		for (int index = 0; index < rewardCount; index++) {
			//中断チェック.
			if (isCreateStop_ == true) {
				//中断フラグの解除.
				isCreateStop_ = false;
				//表示の削除
				yield return StartCoroutine(DeleteList());
				// A cancelled build waits for DeleteList to finish, returns to Idle and never
				// reaches ViewSetup.
				state_ = State.Idle;
				yield break;
			}

			//1個追加
			SetItemData(index);

			// One row per frame, so 20 entries take 20 frames, with the stop flag checked before
			// each row.
			yield return 0;
		}

		//終わったらリセット
		Reset();

		yield return 0;
		// ViewSetup is set only after every row has been added, Reset has run and one more frame
		// has passed.
		state_ = State.ViewSetup;
	}

	/// <summary>
	/// Instantiates row index for the current category and fills it. Expedition rows use their own
	/// prefab and component and show a title, an optional unlock text and at most two reward icons.
	/// Every other category uses the common row, a rank or point label built from GetRankRange, and
	/// one icon per reward. If CreateStageItem returns null, nothing more is done for that row.
	/// </summary>
	public void SetItemData(int index) {
		switch (toggle_top_type_) {
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.EXPEDITION:
			{
				GameObject item = CreateStageItem(index, ITEM_NAME_EXPEDITION, prefab_Expedition_);
				if (item != null) {
					CmpTerritoryInfoRewardScrollItemExpedition comp = item.GetComponent<CmpTerritoryInfoRewardScrollItemExpedition>();
					
					comp.iconTouchDelegate_ = OnIconTouch;
					
					if (comp != null) {
						WarEnemyRewardData enemyReward = WarData.GetInstance().enemyRewardList_[index];
						// The title text is the entry's level followed by UNIT_TEXT_ENEMY; for
						// example, level 3 gives "3" followed by that suffix.
						comp.SetTitleData( enemyReward.imageName_, 
														enemyReward.extensionLevel_ + UNIT_TEXT_ENEMY );

						// A null or empty stage name gives an empty label rather than the format
						// text with a blank name.
						if(enemyReward.unlockStageName_ != null && enemyReward.unlockStageName_.Length > 0)
						{
							comp.SetInfoText( string.Format(REWARD_STAGE_TEXT, enemyReward.unlockStageName_ ));
						}
						else
						{
							comp.SetInfoText( string.Empty );
						}

						//報酬アイテム
						var rewardList = GetRewardList(index);
						// Only the first two rewards of an expedition entry are shown. Each shown
						// icon's UIDragScrollView points at this scroll view, so a drag that
						// starts on an icon still scrolls the list.
						for (int i = 0; i < rewardList.Count && i < 2; i++) {
							comp.dragScrollViewList_[i].scrollView = scrollView_;
							if (rewardList[i].type_ == RewardData.TYPE.Unit) {
								//ユニット
								UnitParam.UNIT_TYPE unit_type = WarData.GetUnitType( rewardList[i].id_ );
								UnitParam.UNIT_RARITY unit_rarity = WarData.GetUnitRarity( rewardList[i].id_ );
								comp.SetUnitIconData(i, 
															rewardList[i].id_,
															unit_rarity,
															unit_type
								);
							} else {
								//装備品などは名前データアセット取得
								string name = string.Empty, unit_name = string.Empty;
								// Non-unit rewards take their sprite and display names from
								// RewardData.GetIconName, and every "parts" substring is then
								// removed from the sprite name.
								RewardData.GetIconName(rewardList[i], ref name, ref unit_name);
								//temp
								name = name.Replace("parts", string.Empty);

								// The amount is shown as "x" plus volume_, so a volume of 5 reads
								// "x5".
								comp.SetIconData(i, 
															name,
															unit_name,
															"x" + rewardList[i].volume_
								);
							}
						}
					}
				}
			}
			break;
		default:
			{
				GameObject item = CreateStageItem(index, ITEM_NAME, prefab_);
				if (item != null) {
					CmpTerritoryInfoRewardScrollItem comp = item.GetComponent<CmpTerritoryInfoRewardScrollItem>();
					if (comp != null) {
						int[] rankRange = GetRankRange(index);

						comp.iconTouchDelegate_ = OnIconTouch;
                        
						//順位がわかった数値を
						string rank_text = string.Empty;
						if (toggle_top_type_ == CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.WIN) {
							rank_text = UNIT_TEXT_WIN_POINT;
						} else {
							rank_text = UNIT_TEXT_TOTAL_RANK;
						}

						// Equal bounds print one value, so {3,3} gives "3" plus the suffix.
						// Otherwise both bounds are printed on two lines joined by "～", so {4,10}
						// gives 4 and 10, each with the suffix.
						if (rankRange[0] == rankRange[1]) {
							comp.SetRankValueString(rankRange[0] + rank_text);
						} else {
							comp.SetRankValueString(rankRange[0] + rank_text + "～\n" + rankRange[1] + rank_text);
						}

						//報酬アイテム
						var rewardList = GetRewardList(index);
						// There is no cap here, so rewardList.Count must not exceed the row's icon
						// and drag arrays.
						for (int i = 0; i < rewardList.Count; i++) {
							comp.dragScrollViewList_[i].scrollView = scrollView_;
							string image_name = string.Empty;
							string item_name = string.Empty; ;
							RewardData.GetIconName(rewardList[i], ref image_name, ref item_name);

							if (rewardList[i].type_ == RewardData.TYPE.Unit) {
								//ユニット
								UnitParam.UNIT_TYPE unit_type = WarData.GetUnitType( rewardList[i].id_ );
								UnitParam.UNIT_RARITY unit_rarity = WarData.GetUnitRarity( rewardList[i].id_ );
								comp.SetUnitIconData(i, 
															rewardList[i].id_,
															item_name,
                                                            unit_rarity,
                                                            unit_type
								);
							} else {
								//装備品などは名前データアセット取得
								RewardData.GetIconName(rewardList[i], ref image_name, ref item_name);
								UIAtlas atlas = null;
								// Only fitment and material rewards switch to materialAtlas_.
								// Other rewards pass null, which leaves the sprite's current atlas
								// in place, because the row's SetIconData assigns only a non-null
								// atlas.
								if (rewardList[i].type_ == RewardData.TYPE.Fitment || rewardList[i].type_ == RewardData.TYPE.Material) {
									atlas = materialAtlas_;
								}

								comp.SetIconData(i,
													image_name,
													item_name,
													"x" + rewardList[i].volume_,
													atlas
								);
							}
						}
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Takes effect only for rows filled after this call; rows already built keep their atlas.
	/// </summary>
	public void SetAtlas(UIAtlas _atlas)
	{
		materialAtlas_ = _atlas;
	}

	/// <summary>
	/// Given to every row as its iconTouchDelegate_. Rows call it with the touched icon's display
	/// name, the down or up state and the icon's GameObject.
	/// </summary>
	public void OnIconTouch(string _itemName, bool _isDown, GameObject _obj)
	{
        StartCoroutine(ShowItemName(_itemName, _isDown, _obj));
	}

    private IEnumerator ShowItemName(string _itemName, bool _show, GameObject _obj)
    {
        // Runs one frame after the touch.
        yield return 0;
        
        if (itemNameLabel_)
        {
            itemNameLabel_.text = _itemName;
        }
        
        if (itemNamePanel_)
        {
            // The panel is made a child of the touched icon and moved to the icon's world x and y
            // while keeping its own z. It is then raised 60 units along the icon's local y so it
            // sits above the icon.
            itemNamePanel_.transform.parent = _obj.transform;
            
            Vector3 pos = _obj.transform.position;
            Vector3 namePos = itemNamePanel_.transform.position;
            namePos.x = pos.x;
            namePos.y = pos.y;
            itemNamePanel_.transform.position = namePos;
			
			Vector3 local = itemNamePanel_.transform.localPosition;
			local.y += 60.0f;
			itemNamePanel_.transform.localPosition = local;
        }

        if (itemNameTween_)
        {
            // Plays the tween with the down or up state passed in from OnIconTouch.
            itemNameTween_.Play(_show);
        }
    }

    public void ResetItemName()
    {
        if (itemNameLabel_)
        {
            itemNameLabel_.text = string.Empty;
        }

        if (itemNamePanel_)
        {
            // Moves the panel back under this view's parent at its local origin, so it no longer
            // follows any row.
            itemNamePanel_.transform.parent = base.transform.parent;
            itemNamePanel_.transform.localPosition = Vector3.zero;
        }
    }

	/// <summary>
	/// Never returns null. An unknown category, or an entry whose rewardDataList_ is null, yields a
	/// new empty list. _index must be below the selected list's count, otherwise the List indexer
	/// throws.
	/// </summary>
	private System.Collections.Generic.List<RewardData> GetRewardList(int _index)
	{
		System.Collections.Generic.List<RewardData> retList = null;
		switch (toggle_top_type_) {
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.RANKING:
			retList = WarData.GetInstance().rankingRewardList_[_index].rewardDataList_;
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.PHASE:
			retList = WarData.GetInstance().phaseRewardList_[_index].rewardDataList_;
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.WIN:
			retList = WarData.GetInstance().pointRewardList_[_index].rewardDataList_;
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.EXPEDITION:
			retList = WarData.GetInstance().enemyRewardList_[_index].rewardDataList_;
			break;
		default:
			break;
		}
		if (retList == null) {
			retList = new System.Collections.Generic.List<RewardData>();
		}
		return retList;
	}

	/// <summary>
	/// Returns {from, to} for the entry. WIN entries return {point, point}, so they print as one
	/// value such as 500 with the point suffix. Expedition rows, unknown categories and
	/// out-of-range indices get {0, 0}.
	/// </summary>
	private int[] GetRankRange(int _index)
	{
		int[] retVal = new int[2];
		switch (toggle_top_type_) {
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.RANKING:
			if (WarData.GetInstance().rankingRewardList_.Count > _index) {
				retVal[0] = WarData.GetInstance().rankingRewardList_[_index].rangeFrom_;
				retVal[1] = WarData.GetInstance().rankingRewardList_[_index].rangeTo_;
			}
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.PHASE:
			if (WarData.GetInstance().phaseRewardList_.Count > _index) {
				retVal[0] = WarData.GetInstance().phaseRewardList_[_index].rangeFrom_;
				retVal[1] = WarData.GetInstance().phaseRewardList_[_index].rangeTo_;
			}
			break;
		case CmpTerritoryInfoRewardView.TOGGLE_TOP_TYPE.WIN:
			if (WarData.GetInstance().pointRewardList_.Count > _index) {
				retVal[0] = WarData.GetInstance().pointRewardList_[_index].point_;
				retVal[1] = retVal[0];
			}
			break;
		default:
			break;
		}

		return retVal;
	}
	
	//-------------------------------------------------------------------
	// ScrollView Events.
	//-------------------------------------------------------------------
	private void	onDragStarted()
	{
	}

	//-------------------------------------------------------------------
	// 作成中断かどうか.
	//-------------------------------------------------------------------	
	public void	SetCreateStop( bool _isCreateStop)
	{
		// CreateList checks this flag before each row is added and clears it when it acts on it.
		isCreateStop_ = _isCreateStop;
	}
}
