/*
 * Holds references to the child widgets of one unit icon slot and fills them in. One SetData
 * overload builds the slot from unit data and sprites. The other copies another slot's sprites,
 * attribute name and data, as the confirm window does. A null argument hides the slot; only the
 * copy overload also clears its contents. The evolution view is created on first use and reused
 * afterwards.
 */
using UnityEngine;
using API;

/// <summary>
/// 合成に使ったユニットの情報クラス
/// </summary>
public class MixUnitObject{
	/// 合成親になるオブジェクト
	private GameObject  mixUnitObject_;
	/// ユニットのアイコン
	private UI2DSprite  mixUnitIcon_;
	/// ユニットの属性
	private UISprite    mixUnitAtt_;
	/// ユニットのピース
	private UI2DSprite  mixUnitPiece_;
	/// ユニットのピース（★4、★5用）
	private UI2DSprite  mixUnitPiece2_;
	/// 設定されているデータ
	private AllInOneUnitData unitData_;
	/// 進化段階表示
	private CmpUnitIconEvolution cmpIconEvolution_;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MixUnitObject(GameObject _parent) 
	{
		mixUnitObject_ = _parent;
		// The child names ImgUnit, Att, piece and piece2 must exist under _parent.
		mixUnitIcon_  = _parent.transform.Find("ImgUnit").GetComponent<UI2DSprite>();
		mixUnitAtt_   = _parent.transform.Find("Att").GetComponent<UISprite>();
		mixUnitPiece_ = _parent.transform.Find("piece").GetComponent<UI2DSprite>();
		mixUnitPiece2_ = _parent.transform.Find("piece2").GetComponent<UI2DSprite>();
	}
	/// <summary>
	/// ユニットの描画をセット
	/// </summary>
	public void SetData(AllInOneUnitData _unit, Sprite _unitSprite, Sprite _pieceSprite) 
	{
		// 現在入っているユニットが有効だったら、セットする
		if (_unit != null) {
			unitData_ = _unit;

			mixUnitObject_.SetActive(true);
			//アイコン
			mixUnitIcon_.sprite2D = _unitSprite;
			
			//ピース（★４、★５はピース２にセットする）
			mixUnitPiece_.sprite2D = null;
			mixUnitPiece2_.sprite2D = null;
			// Rarity FOUR and above uses piece2, and the other piece is left null.
			if (_unit.master_.rarity_ >= MasterDataDefineLabel.RarityType.FOUR) {
				mixUnitPiece2_.sprite2D = _pieceSprite;
			}
			else {
				mixUnitPiece_.sprite2D  = _pieceSprite;
			}
			
			//属性
			string spriteName = "attribute";
			if (_unit.color_ != null && _unit.color_.Length > 0) {
				for (int i = 0; i < _unit.color_.Length; ++i) {
					spriteName += ((int)_unit.color_[i]).ToString();
				}
			}
			else {
				spriteName += "0";
			}
			mixUnitAtt_.spriteName = spriteName;
			
			// 進化段階用Viewが生成されていなかったら
			if (cmpIconEvolution_ == null) {
				// 進化段階表示を生成
				UISprite iconIndicator = mixUnitObject_.GetComponent<UISprite>();
				// Sizes come from the slot width; for example, width 100 gives 120 and 33 after
				// integer division.
				cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(mixUnitObject_, _unit.master_, iconIndicator.width + 20, iconIndicator.width / 3, true, false);
			}
			else {	// 生成されていたら
				// 表示して、進化段階のデータをセットする
				cmpIconEvolution_.gameObject.SetActive(true);
				cmpIconEvolution_.SetEvolution(_unit.master_, false);
			}
		}
		// 入っていなかったら、何もしない
		else {
			mixUnitObject_.SetActive(false);
		}
	}
		
	/// <summary>
	/// ユニットの描画をセット
	/// </summary>
	public void SetData(MixUnitObject _mixUnit) 
	{
		// The copy shares sprite references and the same unitData_ object as _mixUnit.
		if(_mixUnit != null) {
			mixUnitObject_.SetActive(true);
			//アイコン
			mixUnitIcon_.sprite2D = _mixUnit.mixUnitIcon_.sprite2D;
			
			//属性
			mixUnitAtt_.spriteName = _mixUnit.mixUnitAtt_.spriteName;

			//ピース
			mixUnitPiece_.sprite2D = _mixUnit.mixUnitPiece_.sprite2D;
			mixUnitPiece2_.sprite2D = _mixUnit.mixUnitPiece2_.sprite2D;

			unitData_ = _mixUnit.unitData_;

			// 進化段階用Viewが生成されていなかったら
			if (cmpIconEvolution_ == null) {
				// 進化段階表示を生成
				UISprite iconIndicator = mixUnitObject_.GetComponent<UISprite>();
				// Uses the same sizing as the other overload, based on the copied unit's master
				// data.
				cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(mixUnitObject_, unitData_.master_, iconIndicator.width + 20, iconIndicator.width / 3, true, false);
			}
			// 進化段階用Viewが生成されていたら
			if (cmpIconEvolution_) {
				// 表示して、進化段階のデータをセットする
				cmpIconEvolution_.gameObject.SetActive(true);
				cmpIconEvolution_.SetEvolution(unitData_.master_, false);
			}
		}
		else {
			// The slot is cleared as well as hidden, so the getters return null afterwards.
			mixUnitObject_.SetActive(false);
			//アイコン
			mixUnitIcon_.sprite2D = null;
			
			//属性
			mixUnitAtt_.spriteName = string.Empty;
			
			//ピース
			mixUnitPiece_.sprite2D = null;
			mixUnitPiece2_.sprite2D = null;

			// ユニットのデータをnull
			unitData_ = null;

			// もし進化段階用Viewが生成されていたら、非表示にする
			if (cmpIconEvolution_) {
				cmpIconEvolution_.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns whatever sprite the icon widget currently holds.
	/// </summary>
	public Sprite unitIcon
	{
		get
		{
			return mixUnitIcon_.sprite2D;
		}
	}

	public Sprite unitPiece
	{
		get
		{
			return mixUnitPiece_.sprite2D;
		}
	}

	public Sprite unitPiece2
	{
		get
		{
			return mixUnitPiece2_.sprite2D;
		}
	}
}
