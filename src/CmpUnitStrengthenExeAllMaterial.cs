/*
 * Shows material unit icons in a grid of ten cells. The first call creates the ten cells from the
 * prefab, and later calls reuse them. Each call fills one cell per entry in _allUnit with the unit
 * image, rarity piece, stars and, optionally, an attribute tile; when _allUnit is null, every cell
 * is blanked instead.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CmpUnitStrengthenExeAllMaterial : MonoBehaviour
{
	#region serialize
	/// <summary> 素材ユニットのプレハブ.</summary>
	public GameObject preUnitMaterial_;
	/// <summary>素材ユニットのアイテムの親.</summary>
	public UIGrid parentGrid_;
	#endregion serialize
	#region auto_code
	/// <summary>素材ユニットのゲームオブジェクト.</summary>
	GameObject[] objMaterials;
	
	void Awake ()
	{
	}
	void Start ()
	{
	}
	#endregion auto_code
	#region user_code
	void Update ()
	{
	
	}
	
	/// <summary>
	/// 素材ユニットを表示する.
	/// </summary>
	/// <param name="_allUnit">表示する素材ユニットのデータ.</param>
	/// <param name="_attribute">色表示の処理をするか設定する.</param>
	/// <param name="_baseUnit">基準ユニットのデータ.</param>
	/// <param name="_unitAssetList">素材ユニットのアセットリスト辞書.</param>
	/// <param name="_unitOptionAsset">素材ユニットのコマアセットのリスト.</param>
	/// <param name="_tutorial">アイテムの当たり判定のオンオフ.</param>
	public void SetMaterialUnitImage(AllInOneUnitData[] _allUnit, bool _attribute, AllInOneUnitData _baseUnit,  Dictionary<string, UnitAsset> _unitAssetList, UnitOptionAsset _unitOptionAsset,bool _tutorial=false)
	{
		if(objMaterials == null)
		{
			// The pool of ten cells is created only once and later calls just refill it, so
			// _tutorial only has an effect on the first call.
			objMaterials = new GameObject[10];
			for(int i = 0 ; i < objMaterials.Length ; i++ )
			{
				GameObject _objMaterial = NGUITools.AddChild(parentGrid_.gameObject, preUnitMaterial_);
				_objMaterial.name = "Material" + i.ToString();
				if(_tutorial)
					_objMaterial.GetComponent<BoxCollider>().Destroy();
				objMaterials[i] = _objMaterial;
			}
			parentGrid_.Reposition();
		}
		if(_allUnit != null)
		{
			for(int i = 0 ; i < _allUnit.Length ; i++ )
			{
				// Entry i always goes into cell i. Cells past the end of _allUnit keep whatever
				// they showed before.
				if(objMaterials[i] == null)continue;
				// ユニット画像.
				objMaterials[i].transform.FindChild("Unit").GetComponent<UI2DSprite>().sprite2D = _unitAssetList[_allUnit[i].master_.imgName_].GetFrontSprite();
				// Rarity 4 and above uses the alternate Piece2 child: rarity 5 writes to
				// Unit/Piece2, while rarity 3 writes to Unit/Piece.
				string _stPostfix = (int)_allUnit[i].master_.rarity_ >= 4 ? "2" : string.Empty;
				//***  ユニットレアリティコマ.
				objMaterials[i].transform.FindChild("Unit/Piece"+_stPostfix).GetComponent<UI2DSprite>().sprite2D = _unitOptionAsset.GetUnitKoma(_allUnit[i].master_.rarity_);
				// レアリティ枠.
				UISprite _spriteRarity = objMaterials[i].transform.FindChild("BG").GetComponent<UISprite>();
				//***  ユニット星.
				CmpUnitIconEvolution _cmpEvo = _spriteRarity.GetComponentInChildren<CmpUnitIconEvolution>();
				// The star component is created the first time a cell is used and updated in place
				// after that.
				if(_cmpEvo == null)
				{
					CmpUnitIconEvolution.CreateUnitListIconEvolution(_spriteRarity.gameObject, _allUnit[i].master_, _spriteRarity.width, _spriteRarity.width / 3,true,false);
				}
				else
				{
					_cmpEvo.SetEvolution(_allUnit[i].master_,false);
				}
				// When _attribute is false, the attribute tile keeps whatever state it already
				// had.
				if(!_attribute)continue;
				if(_allUnit[i].color_ != null && _allUnit[i].color_.Length > 0)
				{
						// 属性が存在する場合
					if(_allUnit[i].color_[0] != MasterUnitData.Color.Undefined)
					{
						UISprite attribuiteSprite = objMaterials[i].transform.FindChild("Unit/Attribute").GetComponent<UISprite>();
						attribuiteSprite.gameObject.SetActive(true);
						// The tile starts grey and turns white only when CheckPossibleColor
						// accepts this material for _baseUnit.
						attribuiteSprite.color = Color.gray;
						attribuiteSprite.spriteName = CmpUnitStrengthenExeUnitSceneMain.GetAttributeSpriteName(_allUnit[i].color_);
						if(CmpUnitStrengthenExeUnitSceneMain.CheckPossibleColor(_baseUnit, _allUnit[i]))	attribuiteSprite.color = Color.white;
					}
				}
			}
		}
		else
		{
			for(int i = 0 ; i < objMaterials.Length ; i++ )
			{
				// Both piece children are cleared so either rarity layout is covered.
				objMaterials[i].transform.FindChild("Unit").GetComponent<UI2DSprite>().sprite2D = null;
				objMaterials[i].transform.FindChild("Unit/Piece").GetComponent<UI2DSprite>().sprite2D = null;
				objMaterials[i].transform.FindChild("Unit/Piece2").GetComponent<UI2DSprite>().sprite2D = null;
				objMaterials[i].transform.FindChild("Unit/Attribute").gameObject.SetActive(false);
			}
		}
	}
	#endregion user_code
}
