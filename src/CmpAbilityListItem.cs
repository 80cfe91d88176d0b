/*
 * One entry in the ability list, driven by SetData and by touches routed from CmpTouchManager.
 * SetData stores the ability, sets the category frame and icon, restores the normal look and shows
 * the name; Change then switches the single label between name, category, attribute, MP and cool
 * time. Touch down opens the detail window on the scene held in CmpAbilityFormationScene.cmpMain_
 * and picks the ability up only if it is learned and not already in the formation. isPick_ carries
 * that decision through drag and release, and release over slot 0–9 sets the ability there.
 */
using UnityEngine;

/// <summary>
/// アビリティ一覧の1項目
/// 触ると詳細を表示し、編成枠までドラッグするとその枠にセットする
/// </summary>
public class CmpAbilityListItem : CmpTouchManager.CmpTarget
{
	#region 公開変数

	/// <summary>
	/// 種類の枠.
	/// </summary>
	public UISprite type_;

	/// <summary>
	/// アイコン.
	/// </summary>
	public UI2DSprite icon_;

	/// <summary>
	/// 表示切替するラベル (名前・種類・属性・MP・クールタイム).
	/// </summary>
	public UILabel label_;

	/// <summary>
	/// 編成中の表示.
	/// </summary>
	public GameObject objFormation_;

	/// <summary>
	/// 未習得の表示.
	/// </summary>
	public GameObject objClose_;

	/// <summary>
	/// スクロール用.
	/// </summary>
	public UIDragScrollView dragScrollView_;

	/// <summary>
	/// アビリティ.
	/// </summary>
	public AllInOnePartyAbilityData data_;

	#endregion

	#region 非公開変数

	/// <summary>
	/// 編成中の色.
	/// </summary>
	private static readonly Color FormationColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// 未習得の色.
	/// </summary>
	private static readonly Color CloseColor = new Color(0.2f, 0.2f, 0.2f, 1f);

	/// <summary>
	/// 持ち上げ中か.
	/// </summary>
	private bool isPick_;

	#endregion

	#region 初期化

	/// <summary>
	/// Registering here is what lets OnTouchDown, OnTouchDrag and OnTouchUp reach this item;
	/// OnDestroy undoes it.
	/// </summary>
	private void Start()
	{
		CmpTouchManager.Attach(this);
	}

	public void OnDestroy()
	{
		CmpTouchManager.Detach(this);
		data_ = null;
	}

	#endregion

	#region 公開処理

	/// <summary>
	/// データ設定.
	/// </summary>
	/// <param name="_data">アビリティ</param>
	/// <param name="_icon">アイコン</param>
	public void SetData(AllInOnePartyAbilityData _data, Sprite _icon)
	{
		data_ = _data;

		// Passive abilities always get the PASSIVE frame whatever typeInfo_ holds; GetCategory
		// needs data_ and its master_ set.
		AbilityParam.ABILITY_CATEGORY category = GetCategory();
		if (type_) {
			type_.spriteName = AbilityColor.abilitySpriteName_[category];
		}
		if (icon_) {
			icon_.sprite2D = _icon;
		}

		// SetData always resets to the normal look, so RenewalFormation or RenewalClose must be
		// called after it or their look is overwritten.
		InitColor();
		Change(CmpAbilityScrollViewChange.Mode.Name);
	}

	/// <summary>
	/// 表示切替.
	/// </summary>
	/// <param name="_mode">表示する項目</param>
	public void Change(CmpAbilityScrollViewChange.Mode _mode)
	{
		// Change can run before SetData; it then leaves the label untouched.
		if (label_ == null || data_ == null) {
			return;
		}

		MasterPartyAbilityData master = data_.master_;
		switch (_mode) {
		case CmpAbilityScrollViewChange.Mode.Name:
			label_.text = master.name_;
			break;
		case CmpAbilityScrollViewChange.Mode.Category:
			label_.text = MasterUnitData.GetLabel(GetCategory());
			break;
		case CmpAbilityScrollViewChange.Mode.Attribute:
			label_.text = (master.attribute_ == UnitParam.ATTRIBUTE.ALL) ? "全属性" : MasterUnitData.GetLabel(master.attribute_);
			break;
		case CmpAbilityScrollViewChange.Mode.Mp:
			label_.text = "MP " + master.mp_;
			break;
		case CmpAbilityScrollViewChange.Mode.CoolTime:
			// "0.#" drops a zero decimal: ct_ 3.0 gives "CT 3", ct_ 2.5 gives "CT 2.5".
			label_.text = "CT " + master.ct_.ToString("0.#");
			break;
		}
	}

	/// <summary>
	/// 表示を通常に戻す.
	/// </summary>
	public void InitColor()
	{
		SetColor(Color.white);
		if (objFormation_) {
			objFormation_.SetActive(false);
		}
		if (objClose_) {
			objClose_.SetActive(false);
		}
	}

	/// <summary>
	/// 編成中の表示にする.
	/// </summary>
	public void RenewalFormation()
	{
		// Formation dims icon and frame to half grey; only InitColor turns the marker off again.
		SetColor(FormationColor);
		if (objFormation_) {
			objFormation_.SetActive(true);
		}
	}

	/// <summary>
	/// 未習得の表示にする.
	/// </summary>
	public void RenewalClose()
	{
		SetColor(CloseColor);
		if (objClose_) {
			objClose_.SetActive(true);
		}
	}

	#endregion

	#region タッチ

	public override void OnTouchDown(Vector3 _touchPos)
	{
		CmpAbilityFormationScene scene = CmpAbilityFormationScene.cmpMain_;
		if (scene == null || data_ == null) {
			return;
		}

		// 詳細表示.
		scene.SetDataWindow(data_);

		// 習得済みで未編成のものだけ持ち上げられる.
		isPick_ = data_.status_ != AbilityParam.ABILITY_STATUS.CLOSED
			&& !scene.cmpMyFormation_.CheckSetFomation(data_.master_.id_);
		// Unlearned or already-placed abilities still show details but are never carried.
		if (isPick_) {
			scene.SetGetAbility(data_, _touchPos);
		}
	}

	public override void OnTouchDrag(Vector3 _touchPos)
	{
		CmpAbilityFormationScene scene = CmpAbilityFormationScene.cmpMain_;
		// Without a pick from OnTouchDown, drags and releases on this item do nothing.
		if (scene == null || !isPick_) {
			return;
		}
		scene.SetDragPos(_touchPos);
	}

	public override void OnTouchUp(Vector3 _touchPos)
	{
		CmpAbilityFormationScene scene = CmpAbilityFormationScene.cmpMain_;
		if (scene == null || !isPick_) {
			return;
		}
		// Cleared before the hit test so each release ends the pick, whatever it hits.
		isPick_ = false;

		// 編成枠の上で離したらセット.
		int hitNumber = scene.HitCheck(_touchPos);
		// Only slot indices 0 through 9 count; any other value from HitCheck leaves the formation
		// unchanged.
		if (0 <= hitNumber && hitNumber < 10) {
			scene.SetAbilityMyFormation(hitNumber, data_);
		}
		// Clears the carried ability whether or not it was dropped on a slot.
		scene.SetGetAbility(null, _touchPos);
	}

	#endregion

	#region 内部処理

	/// <summary>
	/// 種類 (パッシブはパッシブ).
	/// </summary>
	private AbilityParam.ABILITY_CATEGORY GetCategory()
	{
		if (!data_.master_.isActive_) {
			return AbilityParam.ABILITY_CATEGORY.PASSIVE;
		}
		return data_.master_.typeInfo_.category_;
	}

	/// <summary>
	/// 色設定.
	/// </summary>
	private void SetColor(Color _color)
	{
		if (icon_) {
			icon_.color = _color;
		}
		if (type_) {
			type_.color = _color;
		}
	}

	#endregion
}
