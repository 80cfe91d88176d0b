/*
 * Shows one row of the unit action tooltip. Start sets the row's title and frame sprite from its
 * type_. SetAction stores the action data, picks the category sprite through the ability type
 * table and the range sprite from the action's rifle range, then rotates the range sprite to face
 * the party's direction. Data exposes the stored action to CmpUnitActionInfo.ForecastAction.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

/// <summary>
/// ユニットアクション説明用アイテム
/// </summary>
public class CmpUnitActionInfoItem : MonoBehaviour {

	/// <summary>
	/// フレームスプライト
	/// </summary>
	public UISprite frameUiSprite_;

	/// <summary>
	/// タイトルラベル
	/// </summary>
	public UILabel titleLabel_;

	/// <summary>
	/// タイプ
	/// </summary>
	public UnitActionDataType type_;

	/// <summary>
	/// アビリティタイプ画像
	/// </summary>
	public UISprite actionTypeSprite_;

	/// <summary>
	/// アビリティ範囲画像
	/// </summary>
	public UISprite actionRangeSprite_;

	/// <summary>
	/// タイトル名
	/// </summary>
	private string titleName_;

	/// <summary>
	/// アクションデータ
	/// </summary>
	private MasterUnitActionData actionData_;

	#region Getter
	public MasterUnitActionData Data {
		get { return actionData_; }
	}
	#endregion	// Getter

	#region Monobehaviour
	private void OnDestroy() {
		frameUiSprite_		= null;
		titleLabel_			= null;
		actionTypeSprite_	= null;
		actionRangeSprite_	= null;
		actionData_			= null;
	}

	private void Start() {
		// A type_ outside the three cases leaves the title null and the frame name empty.
		string frameName = string.Empty;
		switch (type_) {
			case UnitActionDataType.FORWARD:
				titleName_ = "前衛";
				frameName = "upb_window_red";
				break;
			case UnitActionDataType.MIDDLE:
				titleName_ = "中衛";
				frameName = "upb_window_green";
				break;
			case UnitActionDataType.REAR:
				titleName_ = "後衛";
				frameName = "upb_window_blue";
				break;
		}

		if (titleLabel_) titleLabel_.text = titleName_;
		if (frameUiSprite_) frameUiSprite_.spriteName = frameName;
	}
	
	private void Update() {
	}
	#endregion	// Monobehaviour

	#region Function
	/// <summary>
	/// アクションデータを指定して更新する
	/// </summary>
	/// <param name="_partyDirection"></param>
	/// <param name="_areaType"></param>
	/// <param name="_data"></param>
	//--------------------------------------------------------------------------------------
	public void SetAction(PartyAreaDirection _partyDirection, PartyAreaType _areaType, MasterUnitActionData _data) {
		actionData_	= _data;
		// With null data the sprites keep their previous names and rotation.
		if (actionData_ == null) return;

		AbilityParam.ABILITY_TYPE	type	= actionData_.type_;
		Dictionary<AbilityParam.ABILITY_TYPE, AbilityParam.AbilityType> abilityCategory = MasterPartyAbilityData.GetAbilityTypeTable();
		// ATTACK is the fallback when the ability type has no entry in the table.
		AbilityParam.ABILITY_CATEGORY category = AbilityParam.ABILITY_CATEGORY.ATTACK;

		if (abilityCategory.ContainsKey(type)) {
			AbilityParam.AbilityType at = abilityCategory[type];
			category = at.category_;
		}

		AbilityParam.ABILITY_RIFLE_RANGE range = actionData_.rifle_range_;

		// アビリティタイプ
		if (actionTypeSprite_) actionTypeSprite_.spriteName = CmpUnitActionInfo.ActionTypeSpriteName[(int)category];

		// 範囲指定
		if (actionRangeSprite_) {
			// The range enum value indexes ActionRangeSpriteName directly.
			actionRangeSprite_.spriteName = CmpUnitActionInfo.ActionRangeSpriteName[(int)range];

			// Z rotation for the range sprite: West 0, South 90, East 180, North 270. Any other
			// direction gets 0.
			float rz = 0.0f;
			switch (_partyDirection) {
				case PartyAreaDirection.West:	rz = 0.0f;		break;
				case PartyAreaDirection.East:	rz = 180.0f;	break;
				case PartyAreaDirection.South:	rz = 90.0f;		break;
				case PartyAreaDirection.North:	rz = 270.0f;	break;
			}

			Quaternion quaternion = CommonUtility.TransfromRotation(0.0f, 0.0f, rz);
			actionRangeSprite_.transform.localRotation = quaternion;
		}
	}
	#endregion	// Function
}
