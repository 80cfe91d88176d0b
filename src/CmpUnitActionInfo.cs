/*
 * Shows a tooltip with the three actions of a selected party unit. SelectUnit records the player
 * manager and unit, and skips null or empty slots. It then plays the tween in, fills the three
 * items from the unit's action list, and calls ForecastAction. ForecastAction moves the selection
 * marker to the item for the unit's area and sends that action's name and description to the
 * player manager. SelectOut reverses this, shows the ability slots again and clears the selected
 * unit. The two sprite tables are shared with CmpUnitActionInfoItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle;

/// <summary>
/// ユニットアクションのツールチップ
/// </summary>
public class CmpUnitActionInfo : MonoBehaviour {

	/// <summary>
	/// 表示するアイテムリスト
	/// </summary>
	public CmpUnitActionInfoItem[] itemList_;

	/// <summary>
	/// 選択しているオブジェクト
	/// </summary>
	public GameObject selectObj_;

	/// <summary>
	/// 動きの制御
	/// </summary>
	public CmpUITweenControl uiTweenControl_;

	private CmpPlayerManager playerManager_;
	/// <summary>
	/// Currently selected unit. It is null after SelectOut, which makes a second SelectOut return
	/// early.
	/// </summary>
	private CmpBattlePartyUnit selectUnit_;

	private PartyAreaDirection partyDirection_;
	private PartyAreaType	   areaType_;


	#region Define
	/// <summary>
	/// アビリティタイプとの対応テーブル
	/// </summary>
	public static readonly string[] ActionTypeSpriteName = new string[] {
		null,
		"type_1",
		"type_5",
		"type_4",
		"type_2",
		"type_3",
	};

	/// <summary>
	/// 範囲指定テーブル
	/// </summary>
	public static readonly string[] ActionRangeSpriteName = new string[] {
		"area_3",
		"area_2",
		"area_9",
		"area_7",
		"area_8",
		"area_4",
		"area_1",
		"area_6",
		"area_5",
	};

	/// <summary>
	/// Atlas path preloaded by _Load.
	/// </summary>
	public static readonly string ActionTypeSpriteAtlasName = "Image/Atlas/HuntUI";
	#endregion	// Define

	#region Monobehaviour
	private void OnDestroy() {
		playerManager_		= null;
		selectUnit_			= null;

		if (itemList_ != null) {
			for (int i = 0; i < itemList_.Length; ++i) itemList_[i] = null;
			itemList_ = null;
		}
		selectObj_			= null;
		uiTweenControl_		= null;
	}

	private void Start() {
	}
	
	private void Update() {
	}
	#endregion	// Monobehaviour

	#region Building Function
	/// <summary>
	/// Waits one frame and then loads the atlas prefab in the Hunting category. The returned object
	/// is not kept.
	/// </summary>
	public IEnumerator _Load() {
		yield return 0;

		// アビリティタイプ画像の読み込み
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, ActionTypeSpriteAtlasName);
	}
	#endregion	// Builidng Function

	#region Function
	/// <summary>
	/// ユニットを選択する
	/// </summary>
	/// <param name="_playerManager"></param>
	/// <param name="_partyUnit"></param>
	//--------------------------------------------------------------------------------------
	public void SelectUnit(CmpPlayerManager _playerManager, CmpBattlePartyUnit _partyUnit) {
		// The manager is stored before the null check, so it is updated even when no unit is
		// passed.
		playerManager_ = _playerManager;

		if (_partyUnit == null) return;
		this.selectUnit_ = _partyUnit;

		// 空状態ならは飛ばす
		if (selectUnit_.memberType == CmpBattlePartyUnit.MemberType.None) return;

		// Played only for a non-empty unit, matching SelectOut, which also skips empty slots.
		if (uiTweenControl_) uiTweenControl_.Play();

		this.partyDirection_ = _partyUnit.GetPartyAreaDirection();
		this.areaType_ = _partyUnit.partyAreaType_;

		// Fills exactly three items, so itemList_ needs at least three entries.
		for (int i = 0; i < 3; ++i) {
			MasterUnitActionData data = null;
			// A missing or short action list passes null, and that item keeps null data.
			if (_partyUnit.status_.unitActionList_ != null && i < _partyUnit.status_.unitActionList_.Length) {
				data = _partyUnit.status_.unitActionList_[i];
			}

			itemList_[i].SetAction(partyDirection_, areaType_, data);
		}

		ForecastAction(areaType_);

		// アビリティスロットを消す
		if (playerManager_ != null) playerManager_.SetAbilitySlotAnimationVisible(false);
	}

	/// <summary>
	/// ユニットを選択しない
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void SelectOut() {
		// Nothing is selected, so there is nothing to hide.
		if (selectUnit_ == null) return;

		if (selectUnit_ != null && selectUnit_.memberType == CmpBattlePartyUnit.MemberType.None) return;

		if (uiTweenControl_) uiTweenControl_.Play(false);
		
		// ユニットアクション説明も消す
		if (playerManager_ != null) playerManager_.ClearUnitActionInfo();

		// アビリティスロットを表示する
		if (playerManager_ != null) playerManager_.SetAbilitySlotAnimationVisible(true);

		selectUnit_ = null;
	}

	/// <summary>
	/// アクションを予想表示する
	/// </summary>
	//--------------------------------------------------------------------------------------
	public void ForecastAction(PartyAreaType _type) {
		// Expects selectUnit_ to have been set by SelectUnit first.
		if (selectUnit_.memberType == CmpBattlePartyUnit.MemberType.None) return;

		CmpUnitActionInfoItem item = null;
		// Maps Vanguard, MiddleGuard and Rearguard to items 0, 1 and 2. Any other area type leaves
		// the marker and info text unchanged.
		switch (_type) {
			case PartyAreaType.Vanguard:	item = itemList_[0];		break;
			case PartyAreaType.MiddleGuard: item = itemList_[1];		break;
			case PartyAreaType.Rearguard:	item = itemList_[2];		break;
		}

		if (item != null) {
			selectObj_.transform.localPosition = item.transform.localPosition;

			MasterUnitActionData data = item.Data;
			// An item without action data moves the marker but leaves the info text as it was.
			if (playerManager_ != null && data != null) {
				playerManager_.SetUnitActionInfo(data.name_, data.description_);
			}
		}
	}
	#endregion	// Function
}
