/*
 * Fills the base-unit panel on the enhancement confirmation screen: name, species label, job, unit
 * image, rarity piece, stars, optional attribute tile and level gauge. SetData does the display
 * work and ends by calling SetLevel. SetLevel reads the gauge widgets under the given object and
 * asks GetUnitState for the numbers. GetUnitState is a static helper that turns level, experience
 * and a cumulative experience table into current progress, the amount needed for the level, and a
 * gauge width.
 */
using System;
using UnityEngine;

/// <summary>
/// ユニット強化実行確認画面の基礎ユニット情報を操作するためのクラス
/// </summary>
public class CmpUnitStrengthenExeBaseUnit : MonoBehaviour
{
	#region serialize
	/// <summary>現在レベルのオブジェクト.</summary>
	public GameObject objNowLevel_;
	/// <summary>強化後のレベルのオブジェクト.</summary>
	public GameObject objAfterLevel_;
	/// <summary>ユニットの名前.</summary>
	public UILabel name_;
			/// <summary> ユニットの種別.</summary>
	public UILabel type_;
	/// <summary>ユニットのジョブ.</summary>
	public UILabel job_;
	/// <summary>ユニット画像.</summary>
	public UI2DSprite image_;
	/// <summary>ユニットのレアリティコマ.</summary>
	public UI2DSprite pieceImage_;
	/// <summary>ユニットのレアリティコマ.※アニメーション演出用
	/// ※アニメーション演出にてピックアップユニットの描画順を変えないといけない為。</summary>
	public UI2DSprite pieceImage2_;
	#endregion serialize
	#region auro_params
	
	/// <summary>ユニットの星クラス.</summary>
	CmpUnitIconEvolution cmpIconEvolution_ = null;
	
	#endregion auro_params
	#region auto_code
	void Start ()
	{
	}

	void Update ()
	{
	}
	#endregion auto_code
	#region user_code

	/// <summary>
	/// データを設定する.
	/// </summary>
	/// <param name="_data">ユニットのデータ.</param>
	/// <param name="_attribute">色表示の処理をするか設定.</param>
	/// <param name="_unitSprite">ユニットのスプライト.</param>
	/// <param name="_pieceSprite">レアリティの駒スプライト.</param>
	public void SetData(AllInOneUnitData _data,bool _attribute,Sprite _unitSprite,Sprite _pieceSprite)
	{
		// Forwards fixed after-level values along with the caller's data, attribute flag and
		// sprites.
		SetData(_data,25,5,500,250,_attribute,_unitSprite,_pieceSprite);
	}

	/// <summary>
	/// データを設定する.
	/// </summary>
	/// <param name="_data">ユニットのデータ.</param>
	/// <param name="_afterMaxLevel">ユニットの強化後の最大レベル.</param>
	/// <param name="_afterLevel">ユニットの強化後のレベル.</param>
	/// <param name="_afterMaxExp">ユニットの強化後の必要な経験値.</param>
	/// <param name="_afterExp">強化後の経験値.</param>
	/// <param name="_attribute">色表示の処理をするか設定.</param>
	/// <param name="_unitSprite">ユニットのスプライト.</param>
	/// <param name="_pieceSprite">レアリティの駒スプライト.</param>
	public void SetData(AllInOneUnitData _data,int _afterMaxLevel,int _afterLevel,int _afterMaxExp,int _afterExp,bool _attribute,Sprite _unitSprite,Sprite _pieceSprite)
	{
		// 名前と種別とジョブを設定.
		name_.text = _data.master_.name_;
		type_.text = MasterUnitData.GetLabel(_data.master_.species_);
		job_.text = _data.master_.subSpecies_.name_;
		
		// ユニット画像とコマ画像　表示状態を設定.
		image_.sprite2D = _unitSprite;

		// コマ.
		if((int)_data.master_.rarity_ >= (int)SupportUnitRarity.Pick01)
		{
			// Higher rarities use the second piece sprite, which the field notes is kept separate
			// for draw order in the animation.
			pieceImage2_.sprite2D = _pieceSprite;
		}else
		{
			pieceImage_.sprite2D = _pieceSprite;
		}

		// 色表示の処理.※をするか設定.
		if(_attribute)
		{
			if(_data.color_ != null && _data.color_.Length > 0)
			{
				// 属性が存在する場合
				if(_data.color_[0] != MasterUnitData.Color.Undefined)
				{
					// The tile is only ever switched on here. With _attribute false or no defined
					// colour, it keeps its previous state.
					image_.transform.FindChild("Attribute").gameObject.SetActive(true);
					image_.transform.FindChild("Attribute").GetComponent<UISprite>().spriteName = CmpUnitStrengthenExeUnitSceneMain.GetAttributeSpriteName(_data.color_);
					SetUnitAttributeColor(Color.white);
				}
			}
		}

		// Stars are created under UnitFrame on the first call and reused on later calls.
		if(cmpIconEvolution_ == null)
		{
			UISprite _frameSprite = transform.Find("UnitFrame").GetComponent<UISprite>();
			cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(_frameSprite.gameObject, _data.master_, _frameSprite.width, _frameSprite.width / 3,true,false);
		}
		else
		{
			cmpIconEvolution_.SetEvolution(_data.master_,false);
		} 
		// 基準ユニットのレベル設定.
		SetLevel(objNowLevel_,_data.lvCap_,_data.lv_,_data.exp_,_data.GetExpTable());
	}

	/// <summary>
	/// レベルの設定をする.
	/// レベル、次レベルまでの経験値とゲージを表示する.
	/// </summary>
	/// <param name="_obj">レベルの計算をするユニットのゲームオブジェクト.</param>
	/// <param name="_maxLevel">ユニットの最大レベル.</param>
	/// <param name="_level">ユニットがもつレベル.</param>
	/// <param name="_exp">ユニットがもつ経験値.</param>
	/// <param name="_expTable">ユニットが経験値を格納している配列.</param>
	public void SetLevel(GameObject _obj, int _maxLevel, int _level, int _exp, int[] _expTable)
	{
		// ゲージと場所を特定する.
		UISprite _gauge = _obj.transform.FindChild("BarFrame/Bar").GetComponent<UISprite>();
		// Gauge width is measured against the BarFrame width, so the bar fills in proportion
		// however the frame is sized. The labels then read, for example, "Lv.5/25" and "50/200
		// exp".
		UISprite _parent = _obj.transform.FindChild("BarFrame").GetComponent<UISprite>();
		UILabel _lblLevel = _obj.transform.FindChild("Level").GetComponent<UILabel>();
		UILabel _lblExp = _obj.transform.FindChild("ExpText").GetComponent<UILabel>();
		
		// 親ゲージの幅を設定する.
		int _barWidth = _parent.width;
		// レベルと経験値の計算用配列を用意.
		int[] _calculation = GetUnitState(_level, _maxLevel, _expTable, _exp, _barWidth);
		
		// レベル表示.
		_lblLevel.text = "Lv." + _level.ToString() + "/" + _maxLevel.ToString();
		// 次レベルまでの経験値表示.
		_lblExp.text = _calculation[0] + "/" + _calculation[1] + " exp";
		// ゲージの長さを調整.
		_gauge.SetDimensions(_calculation[2], _gauge.height);
	}
	
	/// <summary>
	/// ユニットの属性を描画する属性タイルの色を変更する.
	/// </summary>
	/// <param name="_color">変更する色.</param>
	public void SetUnitAttributeColor(Color _color)
	{
		image_.transform.FindChild("Attribute").GetComponent<UISprite>().color = _color;
	}
	
	/// <summary>
	/// ゲージを表現するための情報（現在経験値、必要経験値,バーの幅）を返します.
	/// </summary>
	/// <returns>ゲージを表現する情報.</returns>
	/// <param name="_level">ユニットのレベル.</param>
	/// <param name="_maxLevel">ユニットの最大レベル.</param>
	/// <param name="_expTable">経験値テーブル.</param>
	/// <param name="_exp">ユニットの経験値.</param>
	/// <param name="_maxBarWidth">ゲージの最大幅.</param>
	public static int[] GetUnitState(int _level, int _maxLevel, int[] _expTable, int _exp, int _maxBarWidth)
	{
		// The table holds total experience: index n-1 is the total at which level n begins, so
		// progress inside a level is measured from that entry.
		int _nextLevelExp = 0;
		int _nowExp = 0;
		int _expBarWidth = 0;
		
		if(_level > _maxLevel)
		{
			// A level above the cap is treated as the cap.
			_level = _maxLevel;
		}
		
		// At the cap, the gauge is shown full, using the size of the last level step for both
		// numbers.
		if(_maxLevel == _level)
		{
			_nextLevelExp = _expTable[_level - 1] - _expTable[_level - 2];
			_nowExp = _nextLevelExp;
		}
		else if(_level <= 1)// 最初のレベル
		{
			// Level 1 is measured from zero, so the raw experience is the progress.
			_nextLevelExp = _expTable[1];
			_nowExp = _exp;
		}
		else
		{
			// For example, level 3 with a table starting 0, 100, 250, 450 and exp 300 needs 450 -
			// 250 = 200 and has progress 300 - 250 = 50.
			_nextLevelExp = _expTable[_level] - _expTable[_level - 1];
			_nowExp = _exp - _expTable[_level - 1];
		}
		
		// Uses integer math. Continuing the example with a 420-wide frame: 50 * 420 / 200 = 105.
		_expBarWidth = _nowExp * _maxBarWidth / _nextLevelExp;
		if(_expBarWidth >= _maxBarWidth)
		{
			// Clamped so surplus experience never draws past the frame.
			_expBarWidth = _maxBarWidth;
		}
		
		return new int[]{_nowExp, _nextLevelExp, _expBarWidth};
	}
	#endregion user_code
}
