using UnityEngine;

/// <summary>
/// アビリティ情報ウィンドウ
/// </summary>
public class CmpAbilityInfoWindow : CmpUIWindow
{
	#region 公開変数

	/// <summary>
	/// アイコン.
	/// </summary>
	public UI2DSprite icon_;

	/// <summary>
	/// 種類の枠.
	/// </summary>
	public UISprite type_;

	/// <summary>
	/// 名前.
	/// </summary>
	public UILabel labelName_;

	/// <summary>
	/// 種類.
	/// </summary>
	public UILabel labelCategory_;

	/// <summary>
	/// 属性.
	/// </summary>
	public UILabel labelAttribute_;

	/// <summary>
	/// 消費MP.
	/// </summary>
	public UILabel labelMp_;

	/// <summary>
	/// クールタイム.
	/// </summary>
	public UILabel labelCoolTime_;

	/// <summary>
	/// 説明.
	/// </summary>
	public UILabel labelDescription_;

	/// <summary>
	/// 編成中の表示.
	/// </summary>
	public GameObject objFormation_;

	#endregion

	#region 初期化

	protected override void OnDestroy()
	{
		base.OnDestroy();
		icon_ = null;
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// データセットして開く.
	/// </summary>
	/// <param name="_data">アビリティ</param>
	/// <param name="_isFormation">編成中か</param>
	/// <param name="_icon">アイコン</param>
	public void SetData(AllInOnePartyAbilityData _data, bool _isFormation, Sprite _icon)
	{
		MasterPartyAbilityData master = _data.master_;

		// Passive abilities always use the PASSIVE frame and label; typeInfo_ is read only for
		// active ones.
		AbilityParam.ABILITY_CATEGORY category = master.isActive_ ? master.typeInfo_.category_ : AbilityParam.ABILITY_CATEGORY.PASSIVE;

		// Each widget is optional. Unassigned ones are skipped and the window still opens.
		if (icon_) {
			icon_.sprite2D = _icon;
		}
		if (type_) {
			type_.spriteName = AbilityColor.abilitySpriteName_[category];
		}
		if (labelName_) {
			labelName_.text = master.name_;
		}
		if (labelCategory_) {
			labelCategory_.text = MasterUnitData.GetLabel(category);
		}
		if (labelAttribute_) {
			// ALL gets a fixed label instead of a per-attribute lookup.
			labelAttribute_.text = (master.attribute_ == UnitParam.ATTRIBUTE.ALL) ? "全属性" : MasterUnitData.GetLabel(master.attribute_);
		}
		if (labelMp_) {
			labelMp_.text = master.mp_.ToString();
		}
		if (labelCoolTime_) {
			// "0.#" drops a zero decimal: 3 shows as "3秒", 1.5 as "1.5秒".
			labelCoolTime_.text = master.ct_.ToString("0.#") + "秒";
		}
		if (labelDescription_) {
			labelDescription_.text = master.description_;
		}
		if (objFormation_) {
			objFormation_.SetActive(_isFormation);
		}

		Open();
	}

	/// <summary>
	/// 閉じるボタン.
	/// </summary>
	public void TapClose()
	{
		Close();
	}

	#endregion
}
