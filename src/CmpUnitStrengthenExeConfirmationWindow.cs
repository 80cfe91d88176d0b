/*
 * A confirmation popup for enhancing or selling. The unit overload of SetWindow turns off touch
 * input and lays out one icon per material unit. It then either opens as an enhancement prompt or
 * switches to the sell layout: a rare-unit warning when _gold is -1, the gold amount otherwise.
 * The material and fitment overloads replace the single item cell, resize the window and rewrite
 * its texts before opening. TapYesButton and TapNoButton close the window and hand
 * closeFinishDelegate_ work that clears the unit icons and turns touch back on; the Yes path then
 * calls delegate_goResultWindow_.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ユニット強化の実行確認画面を管理するクラス.
/// </summary>
public class CmpUnitStrengthenExeConfirmationWindow : CmpUIWindow
{
	#region serialize
	/// <summary>OKボタンのオブジェクト.</summary>
	public GameObject objButton_;
	/// <summary>タイトルのオブジェクト.</summary>
	public GameObject objTitle_;
	/// <summary>テキストのオブジェクト.</summary>
	public GameObject objText_;
	/// <summary>×閉じるのオブジェクト.</summary>
	public GameObject objClose_;
	/// <summary>詳細確認の文言のオブジェクト.</summary>
	public GameObject objRearityCautionLabel_;
	/// <summary>素材ユニットのプレハブ.</summary>
	public GameObject preMaterialUnit_;
	/// <summary>素材アイテムのプレハブ.</summary>
	public GameObject preMaterialItem_;
	/// <summary>素材アイテムの親.</summary>
	public GameObject parent_materialItem_;
	/// <summary>素材ユニットウィンドウ内の親.</summary>
	public UIGrid parent_materialUnit_;
	/// <summary>結果ウィンドウへ進むデリゲート.</summary>
	public GoResultWindow delegate_goResultWindow_;
	#endregion serialize
	#region user_code
	
	private void OnDestroy ()
	{
		base.OnDestroy ();
		objButton_ = null;
		objTitle_ = null;
		objText_ = null;
		objClose_ = null;
		objRearityCautionLabel_ = null;
		preMaterialUnit_ = null;
		preMaterialItem_ = null;
		parent_materialItem_ = null;
		parent_materialUnit_= null;
		delegate_goResultWindow_ = null;
	}

	void Start ()
	{

	}

	void Update ()
	{
	}

	/// <summary>
	/// 画面を使用する前の初期化.
	/// </summary>
	public void SetWindow(AllInOneUnitData[] _data,Dictionary<string,UnitAsset> _unitAssets,UnitOptionAsset _optionAssets)
	{
		SetWindow(_data,_unitAssets,_optionAssets,false,0);
	}

	/// <summary>
	/// 画面を使用する前の初期化.
	/// </summary>
	public void SetWindow(AllInOneUnitData[] _data,Dictionary<string,UnitAsset> _unitAssets,UnitOptionAsset _optionAssets,bool _sell,int _gold)
	{
		// Touch is turned back on only in YesResult or in the work queued by TapNoButton.
		CmpTouchManager.SetTouchable(false);
		SetUnitItem(_data,_unitAssets,_optionAssets);
		if(_sell)
		{
			// A gold value of -1 selects the rare-unit warning instead of the sell amount.
			if(_gold == -1)
				SetSellConfimationData();
			else
				SetSellData(_gold);
		}else
		{
			Open();
			TraceLogUtility.Log("open");
		}
	}

	private void SetUnitItem(AllInOneUnitData[] _data,Dictionary<string,UnitAsset> _unitAssets,UnitOptionAsset _optionAssets)
	{
		string _unitName = "MaterialUnit";
		if(_data != null)
		{
			for(int _i=0 ; _i<_data.Length ; _i++)
			{
				// Null entries are skipped but still use up their index, so names follow positions
				// in _data. If entry 1 is null, the icons are MaterialUnit0 and MaterialUnit2.
				if(_data[_i] == null)	continue;

				GameObject _obj =  NGUITools.AddChild(parent_materialUnit_.gameObject,preMaterialUnit_);
				// The collider is removed so the icons inside the popup do not react to touches.
				UnityEngine.Object.Destroy(_obj.GetComponent<BoxCollider>());
				_obj.name = _unitName + _i.ToString();
				_obj.GetComponent<UIPanel>().depth = 13;

				// ユニット画像.
				Sprite _spriteUnit = null;
				// A missing asset leaves the unit image empty instead of failing the lookup.
				if(_unitAssets.ContainsKey(_data[_i].master_.imgName_))
				{
					_spriteUnit = _unitAssets[_data[_i].master_.imgName_].GetFrontSprite();
				}
				_obj.transform.FindChild("Unit").GetComponent<UI2DSprite>().sprite2D = _spriteUnit;

				// ユニットコマ.
				Sprite _spritePiece = _optionAssets.GetUnitKoma(_data[_i].master_.rarity_);
				// Rarities from Pick01 upward use the Piece2 child.
				string _stPostfix = (int)_data[_i].master_.rarity_ >= (int)SupportUnitRarity.Pick01 ? "2" : string.Empty;
				_obj.transform.FindChild("Unit/Piece"+_stPostfix).GetComponent<UI2DSprite>().sprite2D = _spritePiece;


				UISprite _spriteRarity = _obj.transform.FindChild("BG").GetComponent<UISprite>();
				// Stars are built for each newly added icon; ItemClear removes the icons
				// themselves.
				CmpUnitIconEvolution.CreateUnitListIconEvolution(_spriteRarity.gameObject, _data[_i].master_, _spriteRarity.width, _spriteRarity.width / 3,true,false);
			}
			parent_materialUnit_.Reposition();
		}
		// The caution label is shown even when _data is null.
		if(objRearityCautionLabel_ != null)objRearityCautionLabel_.SetActive(true);
	}
	
	/// <summary>
	/// 画面を使用する前の初期化.
	/// </summary>
	public void SetWindow(AllInOneMaterialData _data, int _num, UIAtlas _atlas)
	{
		SetData("素材");

		string _name = "MaterialItem";
		// Only one item cell is kept: any earlier child named MaterialItem is destroyed before the
		// new one is added.
		Transform _trans = parent_materialItem_.transform.FindChild(_name);
		if(_trans != null)
		{
			UnityEngine.Object.Destroy(_trans.gameObject);
		}
		GameObject _obj =  NGUITools.AddChild(parent_materialItem_.gameObject,preMaterialItem_);
		UnityEngine.Object.Destroy(_obj.GetComponent<BoxCollider>());
		_obj.name = _name;
		// The cell shows _num, not the full owned volume.
		_obj.GetComponent<CmpMaterialItem>().SetData(_data,_num,_atlas);

		Open();
	}

	/// <summary>
	/// 画面を使用する前の初期化.
	/// </summary>
	public void SetWindow(AllInOneFitmentData _data, int _num, UIAtlas _atlas)
	{
		SetData("装備品");

		string _name = "MaterialItem";
		Transform _trans = parent_materialItem_.transform.FindChild(_name);
		if(_trans != null)
		{
			UnityEngine.Object.Destroy(_trans.gameObject);
		}
		GameObject _obj =  NGUITools.AddChild(parent_materialItem_.gameObject,preMaterialItem_);
		UnityEngine.Object.Destroy(_obj.GetComponent<BoxCollider>());
		_obj.name = _name;
		_obj.GetComponent<CmpMaterialItem>().SetData(_data,_num,_atlas);

		Open();
	}
	
	/// <summary>
	/// データをセット.
	/// </summary>
	/// <param name="_type">強化に使うものの種類名.</param>
	private void SetData(string _type)
	{
		// プレイヤーレベルのアイコン消す.
		objTitle_.transform.FindChild("Icon").gameObject.SetActive(false);

		// タイトル.
		objTitle_.transform.FindChild("Value").GetComponent<UILabel>().text = _type + "強化";

		// ウィンドウ・クローズボタン変更
		float _height = 400;
		// The window is set to a fixed height of 400, and the close button moves by half the
		// height removed. A 600-high window with the button at y 280 puts it at 280 - (600 - 400)
		// / 2 = 180.
		float _diff_y = objClose_.transform.localPosition.y - (windowUISprite_.height - _height) / 2;
		windowUISprite_.SetDimensions(windowUISprite_.width, (int)_height);
		objClose_.transform.localPosition = new Vector3(objClose_.transform.localPosition.x, _diff_y, 0);

		// ボタン.
		objButton_.transform.localPosition = new Vector3(objButton_.transform.localPosition.x, -120, 0);

		// タイトル.
		objTitle_.transform.localPosition = new Vector3(objTitle_.transform.localPosition.x, 150, 0);

		// テキスト.
		objText_.transform.localPosition = new Vector3(objText_.transform.localPosition.x, 70, 0);
		objText_.GetComponent<UILabel>().text = _type + "を使って強化しますがよろしいですか?";
	}

	/// <summary>
	/// データをセット.
	/// </summary>
	/// <param name="_gold">ユニットを売却して得られるゴールド.</param>
	private void SetSellData(int _gold)
	{
		// プレイヤーレベルのアイコン消す.
		objTitle_.transform.FindChild("Icon").gameObject.SetActive(false);

		// タイトル.
		objTitle_.transform.FindChild("Value").GetComponent<UILabel>().text = "ユニット売却";

		// テキスト.
		objText_.transform.localPosition = new Vector3(objText_.transform.localPosition.x, 205, 0);
		// The gold amount appears both in the text and in the Gold panel, which is made visible
		// here.
		objText_.GetComponent<UILabel>().text = _gold + "ゴルドでユニットを売却します";
		
		// buttonの位置
		objButton_.transform.localPosition = new Vector3(objButton_.transform.localPosition.x, -220, 0);
		// button Lable
		objButton_.transform.FindChild("YesButton/Label").GetComponent<UILabel>().text = "売却する";

		// ゴールド
		windowUISprite_.transform.FindChild("Gold").gameObject.SetActive(true);
		windowUISprite_.transform.FindChild("Gold/Value").GetComponent<UILabel>().text = "" + _gold;

		Open();
	}

	/// <summary>
	/// 確認画面を出現させる.
	/// </summary>
	private void SetSellConfimationData()
	{
		// アイコンを表示する.
		objTitle_.transform.FindChild("Icon").gameObject.SetActive(true);

		// タイトル.
		objTitle_.transform.FindChild("Value").GetComponent<UILabel>().text = "レアユニットが売却対象に含まれています";

		// テキスト.
		objText_.GetComponent<UILabel>().text = "";
		
		// buttonの位置
		objButton_.transform.localPosition = new Vector3(objButton_.transform.localPosition.x, -220, 0);
		// button Lable
		objButton_.transform.FindChild("YesButton/Label").GetComponent<UILabel>().text = "売却する";

		// ゴールド
		windowUISprite_.transform.FindChild("Gold").gameObject.SetActive(false);

		Open();
	}
	
	/// <summary>
	/// 素材ユニットの描画を消す.
	/// </summary>
	public void ItemClear()
	{
		string _name = "MaterialUnit";
		// Looks for MaterialUnit0 through MaterialUnit9, the names given by SetUnitItem.
		for(int _i=0 ; _i < 10; _i++ )
		{
			Transform _trans =  parent_materialUnit_.transform.FindChild(_name + _i.ToString());
			if(_trans != null)
			{
				UnityEngine.Object.Destroy(_trans.gameObject);
			}
		}
	}
	
	/// <summary>
	/// ボタンを押して.
	/// 画面を閉じる処理(Yes検証済み)
	/// </summary>
	public void TapYesButton()
	{
		Close();
		// Clearing the icons and moving to the result screen are handed to closeFinishDelegate_
		// rather than run here.
		closeFinishDelegate_ = () =>
		{
			YesResult();
		};
	}
	
	/// <summary>
	/// Yesの結果の処理
	/// </summary>
	public void YesResult()
	{
		// 描画クリア.
		ItemClear();
		CmpTouchManager.SetTouchable(true);
		// Touch is turned back on before the result callback runs.
		delegate_goResultWindow_();
	}
	
	/// <summary>
	/// ボタンを押して.
	/// 画面を閉じる処理(No検証済み).
	/// </summary>
	public void TapNoButton()
	{
		Close();
		closeFinishDelegate_ = () =>
		{
			// The No path turns touch back on and clears the icons but does not call the result
			// delegate.
			CmpTouchManager.SetTouchable(true);
			// 描画クリア.
			ItemClear();
		};
	}
	
	/// <summary>
	/// 結果ウィンドウのデリゲート.
	/// </summary>
	public delegate void GoResultWindow();
	#endregion user_code
}
