/*
 * One row in the friend and mercenary list. SetItemData stores the entry, takes the unit icon from
 * the unit asset and the unit-type icon from the option asset, then starts CreateItem. CreateItem
 * fills the name and level, then the tag and point labels, then the sprites, one frame apart.
 * Clicking the row or its info button passes this component back through the matching delegate, so
 * the owner reads itemData_ from it.
 */
using System.Collections;
using UnityEngine;

public class CmpFriendItem : MonoBehaviour
{
	/// <summary>
	/// Both delegates hand back the item component itself rather than its data.
	/// </summary>
	public delegate void OnItemClickDelegate(CmpFriendItem _cmpItem);
	public delegate void OnItemInfoClickDelegate(CmpFriendItem _cmpItem);

	/// <summary>ユニット顔</summary>
	public UI2DSprite ui2dSprite_;
	/// <summary>ユニットレベル</summary>
	public UILabel unitLvLabel_;
	/// <summary>傭兵レベル</summary>
	public UILabel mercenaryLvLabel_;
	/// <summary>傭兵名</summary>
	public UILabel nameLabel_;

	/// <summary>友情タグ</summary>
	public UILabel friendTag_;
	/// <summary>傭兵タグ</summary>
	public UILabel mercenaryTag_;

	/// <summary>ポイント</summary>
	public UILabel pointLabel_;
	/// <summary>ユニットタイプ</summary>
	public UI2DSprite typeSprite_;
	/// <summary>ポイント文字</summary>
	public UILabel pointStringLabel_;
	/// <summary>友情獲得ポイント</summary>
	public UILabel getPointLabel_;

	/// <summary>選択アイテムに対する通知デリゲート</summary>
	public OnItemClickDelegate clickDeleaget_;
	/// <summary>選択アイテムに対する通知デリゲート</summary>
	public OnItemInfoClickDelegate infoClickDelegate_;

	/// <summary>設定データ</summary>
	public HuntingStage.SubMercenaryItem itemData_ { get; private set; }

	/// <summary>ユニットアイコンスプライト</summary>
	private Sprite iconSprite_;
	/// <summary>ユニットタイプアイコン</summary>
	private Sprite typeIconSprite_;

	private void OnDestroy()
	{
		ui2dSprite_ = null;
		typeSprite_ = null;
		unitLvLabel_ = null;
		mercenaryLvLabel_ = null;
		nameLabel_ = null;
		friendTag_ = null;
		mercenaryTag_ = null;
		pointStringLabel_ = null;
		pointLabel_ = null;
		getPointLabel_ = null;

		clickDeleaget_ = null;
		infoClickDelegate_ = null;
		itemData_ = null;
		iconSprite_ = null;
		typeIconSprite_ = null;
	}

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void SetItemData(HuntingStage.SubMercenaryItem _itemData, UnitAsset _asset, UnitOptionAsset _optionAsset)
	{
		itemData_ = _itemData;

		// With no asset, iconSprite_ keeps its previous value.
		if (_asset != null)
		{
			iconSprite_ = _asset.GetIconSprite();
		}

		// The type icon is looked up only when the whole chain down to master_ is present;
		// otherwise typeIconSprite_ keeps its previous value.
		if (_optionAsset != null && _itemData != null && _itemData.unitData_ != null && _itemData.unitData_.master_ != null)
		{
			typeIconSprite_ = _optionAsset.GetIcon(_itemData.unitData_.master_.unitType_);
		}

		StartCoroutine(CreateItem());
	}

	/// <summary>
	/// アイテム情報の作成
	/// </summary>
	/// <returns></returns>
	private IEnumerator CreateItem()
	{
		// 傭兵名
		if (nameLabel_)
		{
			nameLabel_.text = itemData_.name_;
		}

		// ユニットレベル
		if (unitLvLabel_)
		{
			// For example, a unit_lv_ of 12 shows "Lv12".
			unitLvLabel_.text = string.Format("Lv{0}", itemData_.unit_lv_);
		}


		yield return 0;

		// タグ部分切り替え(友情ユニット or 傭兵)
		int point = 0;
		if (itemData_.type_ == HuntingStage.SubMercenaryItem.FriendType.FRIEND)
		{
			point = itemData_.friend_point_;
			// The tags are toggled without null checks, so friendTag_ and mercenaryTag_ must both
			// be assigned.
			friendTag_.enabled = true;
			mercenaryTag_.enabled = false;
		} 
		else
		{
			point = itemData_.friend_point_;
			friendTag_.enabled = false;
			mercenaryTag_.enabled = true;
		}

		bool isUseFriend = false;

		// 0ポイントならexpタグ表示へ
		if (itemData_.friend_point_ <= 0)
		{
			isUseFriend = true;
		}

		// ポイントラベル
		if (pointLabel_)
		{
			pointLabel_.text = string.Format("{0}", point);
			pointLabel_.enabled = !isUseFriend;
		}

		// ポイント文字
		if (pointStringLabel_)
		{
			pointStringLabel_.enabled = !isUseFriend;
		}

		// exp獲得表示ラベル
		if (getPointLabel_)
		{
			getPointLabel_.enabled = isUseFriend;
		}
		

		yield return 0;

		// ユニット画像
		ui2dSprite_.sprite2D = iconSprite_;

		// ユニットタイプ
		if (typeSprite_ != null)
		{
			typeSprite_.sprite2D = typeIconSprite_;
		}
	}

	/// <summary>
	/// アイテム押下
	/// </summary>
	public void OnItemClick()
	{
		// 外部通知
		if (clickDeleaget_ != null)
		{
			clickDeleaget_(this);
		}
	}

	public void OnItemInfoClick()
	{
		// 外部通知
		if (infoClickDelegate_ != null)
		{
			infoClickDelegate_(this);
		}
	}

}
