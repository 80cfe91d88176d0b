/*
 * Runs a dialog that lets the player spend a chosen count of one material or piece of equipment to
 * raise ability values and possibly learn abilities. A public SetData overload stores the item,
 * then the private SetData builds one power row per power the item raises, resets the count and
 * opens the window. Plus and minus taps, repeated each frame while held, change the count through
 * SetNumSelect, which clamps it, previews the gain and sets the gold cost. Confirming plays the
 * rows' animation; when Update sees it end, _ConvertMaterial calls the server and Result applies
 * the returned powers and abilities.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 能力素材素材学習コンポーネント
/// </summary>
public class CmpAbilityLearningWindow : CmpUIDialog 
{
    /// <summary> 選択した素材追加時のデリゲート型宣言 </summary>
    public delegate void TutorialActionDelegate();
    /// <summary> 選択した素材追加時のデリゲート変数 </summary>
    public TutorialActionDelegate tutorialActionDelegate_ = null;

	/// <summary> 素材プレハブ </summary>
	public GameObject preMyMaterialItem_ = null; 
	/// <summary> 素材スロール </summary>
	public UIScrollView materialScrollView_ = null;

	/// <summary> "素材を消費しますか"テキスト </summary>
	public UILabel label_text_ = null;
	/// <summary> "使用する素材数"ラベル </summary>
	public UILabel label_materialNum_ = null;
	/// <summary> "消費お金の量"ラベル </summary>
	public UILabel		label_cost_			= null;
	/// <summary> 素材名 </summary>
	public UILabel label_itemName_ = null;
	/// <summary> 素材量 </summary>
	public UILabel label_itemVolume_ = null;
	/// <summary> 素材アイコン </summary>
	public UISprite sprite_itemIcon_ = null;

	/// <summary>
	/// Plus and minus button objects; their active state shows whether the count can still rise or
	/// fall, and TapButton tells them apart by the object name Plus.
	/// </summary>
	public GameObject plus_ = null;
	public GameObject minus_ = null;

	/// <summary> 素材を使用ボタン	 </summary>
	public UISprite	sprite_learningButton_ = null;
	/// <summary> 使用ボタン.	コライダー </summary>
	private BoxCollider	collider_learningButton_	= null;
	/// <summary> 使用ボタン.	色 </summary>
	private UIButton uiButton_learningButton_ = null;
	/// <summary> 使用ボタン.	ラベル </summary>
	private UILabel label_learningButton_ = null;

	/// <summary> 素材消費後表示するウインドウ </summary>
	public CmpAbilityLearningResultWindow objResultWindow_ = null;

	private CmpAbilityLearningBaseSceneMain		cmpBaseMain_ = null;
	/// <summary> 選択したアイテムの個数を表示するラベル </summary>
	private UILabel label_selectItemValue_ = null;
	/// <summary> 自分の能力値マップ </summary>
	private Dictionary<int, int> myPower_ = null;
	/// <summary> 素材能力値リスト </summary>
	private List<CmpMaterialPowerItem> cmpMaterialPowerItem_ = null;
	/// <summary> 選ばれた素材 </summary>
	private CmpMaterialItem materialData_ = null;
	/// <summary> 選ばれた装備品 </summary>
	private AllInOneFitmentData fitmentData_ = null;
	private int			oneGold_;
	/// <summary> 選ばれた素材の数 </summary>
	private int			volume_;
	/// <summary> 今使う素材のお金 </summary>
	private int cost_;
	/// <summary> 選択した数 </summary>
	private int			numSelect_;

	/// <summary> ボタン操作の制御 </summary>
	private TimeKeeper	timer_				= new TimeKeeper();
	/// <summary>
	/// True while the consume animation plays; Update waits second_ seconds on pro_timer before
	/// starting the server call, and TapNoButton refuses to close meanwhile.
	/// </summary>
	private bool productionFlag_ = false;
	private TimeKeeper	pro_timer			= new TimeKeeper();
	private float		actionStartTime_;
	private float		second_;
	private bool		longTap_;

	private GameObject	tapObject_;

	public GameObject	objTutorial_		= null;
	private GameObject	objTutorial_select_	= null;
	private GameObject	objTutorial_enter_	= null;

	private BoxCollider	collider_CloseButton_	= null;
	private BoxCollider	collider_NoButton_		= null;
	private BoxCollider	collider_PlusButton_	= null;
	private BoxCollider	collider_MinusButton_	= null;




	// Use this for initialization
	void Start () 
	{
		numSelect_ = 0;
		longTap_ = false;
		productionFlag_ = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// 演出
		if(productionFlag_ == true)
		{
			// Once the longest row animation plus margin has passed, input is unblocked and the
			// conversion starts; clearing the flag first makes this happen once per confirmation.
			if(pro_timer.CheckPassageSeconds(second_) == true)
			{
				productionFlag_ = false;
				cmpBaseMain_.notTouchPanel_.SetActive(false);
				StartCoroutine(_ConvertMaterial());
			}
		}
		// 通常
		else if(longTap_ == true)
		{
			LongTap(tapObject_);
		}
	}

	void OnDestroy ()
	{
		base.OnDestroy();
		if( cmpMaterialPowerItem_ != null )
		{
			cmpMaterialPowerItem_.Clear();
			cmpMaterialPowerItem_ = null;
		}
	}

	/// <summary>
	/// 能力素材の決定
	/// </summary>
	/// <param name="_data"> 素材データ </param>
	/// <param name="_cmpBaseMain"></param>
	/// <param name="_myPower"> Map <Key:PowerID, Value:自分の能力値> </param>
	/// <param name="_label"> 選択素材の更新に使うラベル </param>
	/// <param name="_atlas"> Atlas </param>
	public void SetData( CmpMaterialItem _data, CmpAbilityLearningBaseSceneMain _cmpBaseMain, Dictionary<int, int> _myPower, UILabel _label, UIAtlas _atlas = null )
	{
		materialData_ = _data;
		volume_ = materialData_.materialData.volume_;
		oneGold_ = materialData_.materialData.master_.price_;

		label_itemName_.text = materialData_.materialData.master_.name_;
		label_itemVolume_.text = materialData_.materialData.volume_.ToString();
		if( _atlas != null )
		{
			sprite_itemIcon_.atlas = _atlas;
		}
		sprite_itemIcon_.spriteName = materialData_.materialData.master_.iconName_;

		if( label_text_ != null )
		{
			label_text_.text = "この素材を消費しますか？";
		}

		// Only the item's power map is passed on, so both overloads share the row building and
		// reset below.
		SetData( materialData_.materialData.master_.power_, _cmpBaseMain, _myPower, _label );
	}

	public void SetData( AllInOneFitmentData _data, CmpAbilityLearningBaseSceneMain _cmpBaseMain, Dictionary<int, int> _myPower, UILabel _label, UIAtlas _atlas = null )
	{
		fitmentData_ = _data;
		volume_ = fitmentData_.volume_;
		oneGold_ = fitmentData_.master_.price_;

		label_itemName_.text = _data.master_.name_;
		label_itemVolume_.text = _data.volume_.ToString();
		if( _atlas != null )
		{
			sprite_itemIcon_.atlas = _atlas;
		}
		sprite_itemIcon_.spriteName = _data.master_.imgName_;

		if( label_text_ != null )
		{
			label_text_.text = "この装備品を消費しますか？";
		}

		SetData( _data.master_.power_, _cmpBaseMain, _myPower, _label );
	}

	/// <summary>
	/// Both public overloads must set volume_ and oneGold_ before calling this, since the
	/// SetNumSelect(0) and plus button logic below read them.
	/// </summary>
	private void SetData( Dictionary<int, int> _itemPower, CmpAbilityLearningBaseSceneMain _cmpBaseMain, Dictionary<int, int> _myPower, UILabel _label )
	{
		if(cmpMaterialPowerItem_ == null) 
		{
			cmpMaterialPowerItem_ = new List<CmpMaterialPowerItem>();
		}
		cmpBaseMain_ = _cmpBaseMain;
		label_selectItemValue_ = _label;
		collider_learningButton_ = sprite_learningButton_.GetComponent<BoxCollider>();
		uiButton_learningButton_ = sprite_learningButton_.GetComponent<UIButton>();
		label_learningButton_ = sprite_learningButton_.transform.FindChild("Label").GetComponent<UILabel>();

		myPower_ = _myPower;
		var	grid	= windowUISprite_.transform.FindChild("PowerScrollView/Scroll View/Grid").GetComponent<UIGrid>();

		// 素材能力項目生成
		MasterMaterialData.LoadTable();
		// Walks the master power table so rows follow its key order, adding a row only for powers
		// the item raises by more than zero; myPower_ must hold every such key or the dictionary
		// indexer throws.
		foreach( int key in MasterMaterialData.TABLE_POWER.Keys )
		{
			if( _itemPower.ContainsKey(key) == false ) 
			{
				continue;
			}
			if(_itemPower[key] > 0) 
			{
				GameObject instance = NGUITools.AddChild(grid.gameObject, preMyMaterialItem_);
				instance.GetComponent<CmpMaterialPowerItem>().SetData(key, myPower_[key]);
				if( tutorialActionDelegate_ != null )
				{
					instance.GetComponent<CmpMaterialPowerItem>().SetButtonCollider(false);
				}
				cmpMaterialPowerItem_.Add(instance.GetComponent<CmpMaterialPowerItem>());
			}
		}

		grid.Reposition();
		
		// ラベルクリア
		SetCost( 0 );
		label_materialNum_.text = (0).ToString();
		numSelect_ = 0;
		longTap_ = false;
		// numSelect_ is already 0 here, so the count stays 0 and only the rows, count label and a
		// zero cost that greys the button are refreshed.
		SetNumSelect(0);

		// With nothing owned the plus button is hidden, and minus is always hidden at count 0.
		if( volume_ == 0 )
		{
			plus_.SetActive( false );
		}
		else
		{
			plus_.SetActive( true );
		}
		minus_.SetActive( false );

		Open();
		openFinishDelegate_ = () =>
		{
			materialScrollView_.ResetPosition();
		};
	}

	/// <summary>
	/// Takes over input for a tutorial by disabling close, cancel, plus, minus and every existing
	/// row button; the row list is created in SetData, so this must be called after it.
	/// </summary>
	public void SetTutorial( TutorialActionDelegate _delegate )
	{
		tutorialActionDelegate_ = _delegate;

		objTutorial_select_ = objTutorial_.transform.FindChild("Select").gameObject;
		objTutorial_enter_ = objTutorial_.transform.FindChild("Enter").gameObject;

		collider_CloseButton_ = windowUISprite_.transform.FindChild("CloseButton").GetComponent<BoxCollider>();
		collider_NoButton_ = windowUISprite_.transform.FindChild("NegativeButton").GetComponent<BoxCollider>();
		collider_PlusButton_ = plus_.GetComponent<BoxCollider>();
		collider_MinusButton_ = minus_.GetComponent<BoxCollider>();

		collider_CloseButton_.enabled = false;
		collider_NoButton_.enabled = false;
		collider_PlusButton_.enabled = false;
		collider_MinusButton_.enabled = false;

		foreach( CmpMaterialPowerItem item in cmpMaterialPowerItem_ )
		{
			item.SetButtonCollider( false );
		}
	}

	/// <summary>
	/// Shows the select hint and enables only the plus button; does nothing before SetTutorial has
	/// found the hint objects.
	/// </summary>
	public void SetTutorial_Select_( bool _active )
	{
		if( objTutorial_select_ != null )
		{
			objTutorial_select_.SetActive( _active );
			collider_PlusButton_.enabled = _active;
		}
	}

	/// <summary>
	/// Shows the confirm hint and enables the consume button collider; also does nothing before
	/// SetTutorial.
	/// </summary>
	public void SetTutorial_enter( bool _active )
	{
		if( objTutorial_enter_ != null )
		{
			objTutorial_enter_.SetActive( _active );
			collider_learningButton_.enabled = _active;
		}
	}


	/// <summary>
	/// 選択した素材数をセットする.
	/// </summary>
	/// <param name="_nextNum"></param>
	private void SetNumSelect(int _nextNum)
	{
		// Moves the count toward _nextNum within 0..volume_, toggling plus and minus at the ends.
		// At the upper end only a decrease is accepted, so plus steps at volume_ change nothing; 5
		// of 5 going to 4 shows plus again.
		if( numSelect_ == volume_ )
		{
			if( numSelect_ > _nextNum )
			{
				plus_.SetActive(true);
				numSelect_ = _nextNum;
			}
		}
		else if( numSelect_ == 0 )
		{
			if( numSelect_ < _nextNum )
			{
				minus_.SetActive(true);
				numSelect_ = _nextNum;
			}
		}
		else if( _nextNum >= volume_ )
		{
			numSelect_ = volume_;
			longTap_ = false;
			plus_.SetActive(false);
		}
		else if( _nextNum <= 0 )
		{
			// Reaching 0 from inside the range clamps there, stops the long tap and hides minus.
			numSelect_ = 0;
			longTap_ = false;
			minus_.SetActive(false);
		}
		else
		{
			numSelect_ = _nextNum;
		}


		// In a tutorial the count is capped at the smaller of volume_ and 20, and reaching that
		// cap fires the tutorial delegate and ends the long tap; volume 50 stops at 20.
		if( tutorialActionDelegate_ != null )
		{
			if( numSelect_ >= volume_ || numSelect_ >= 20 )
			{
				// 素材数を20以上選択時に素材数が
				// 増加しないようにして操作ロックを回避する。
				if( volume_ < 20 )
				{
					numSelect_ = volume_;
				}
				else
				{
					numSelect_ = 20;
				}
				tutorialActionDelegate_();
				longTap_ = false;
			}
		}



		// Each row previews count times the item's per-unit gain for that power, read from
		// whichever item record is set.
		for(int i = 0; i < cmpMaterialPowerItem_.Count; ++i)
		{
			if( materialData_ != null )
			{
				cmpMaterialPowerItem_[i].Renewal( numSelect_ * materialData_.materialData.master_.power_[ cmpMaterialPowerItem_[i].powerId ] );
			}
			if( fitmentData_ != null )
			{
				cmpMaterialPowerItem_[i].Renewal( numSelect_ * fitmentData_.master_.power_[ cmpMaterialPowerItem_[i].powerId ] );
			}
		}
		label_materialNum_.text = numSelect_.ToString();

		// The rate is truncated to int before multiplying, so a parameter of 1.5 with price 100
		// and count 3 costs 3 * (100 * 1) = 300.
		float gainMaterialRate = MasterGameParameter.GetParameter( GameParameter.CA_ability_acquisition_cost );
		SetCost( numSelect_ * ( oneGold_ * (int)gainMaterialRate ) );
	}

	/// <summary>
	/// プラス・マイナスボタンが押されたとき
	/// </summary>
	/// <param name="_obj"></param>
	public void TapButton( GameObject _obj )
	{
		Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
		// Any object not named Plus counts as minus.
		if(_obj.name == "Plus")
		{
			SetNumSelect( numSelect_ + 1 );
		}
		else
		{
			SetNumSelect( numSelect_ - 1 );
		}
		
		tapObject_ = _obj;


		// In a tutorial a long tap is armed only while the plus collider is enabled.
		if( tutorialActionDelegate_ == null || 
		   ( tutorialActionDelegate_ != null && collider_PlusButton_.enabled == true ) )
		{
			longTap_ = true;
		}

		// Resets timer_, which LongTap checks against its 0.5 second interval.
		timer_.SetTime();
	}


	/// <summary>
	/// プラス・マイナスボタンが押されているとき
	/// </summary>
	/// <param name="_obj"></param>
	public void LongTap( GameObject _obj )
	{
		// Called each frame by Update while longTap_ is set; it steps the count once timer_
		// reports 0.5 seconds, so a held button keeps changing until a clamp or ReleaseButton
		// clears longTap_.
		if (timer_.CheckPassageSeconds(0.5) == true)
		{
			if (_obj.name == "Plus")
			{
				SetNumSelect(numSelect_ + 1);
			}
			else
			{
				SetNumSelect(numSelect_ - 1);
			}
		}
	}

	/// <summary>
	/// Yields one frame, shows loading, then sends the convert request for whichever item is set
	/// with the current count; the callback hides loading and either applies the result or handles
	/// the error.
	/// </summary>
	public IEnumerator _ConvertMaterial()
	{
		TraceLogUtility.Log("Connect Convert");
		yield return 0;
		
		cmpBaseMain_.ShowLoadingDialog();
		
		if( materialData_ != null )
		{
			TraceLogUtility.Log("materialData on");
			Singleton<API.Connector>.instance.ConvertMaterial (
				(API.Response _res) =>
				{
					cmpBaseMain_.DismissLoadingDialgog();
					if ( _res.isSuccess () == true )
					{
						TraceLogUtility.Log("Material Convert");
						// Gold is reduced by the cost_gold the server reports, not by the local
						// cost_.
						cmpBaseMain_.SetMyGold( cmpBaseMain_.myGold - _res.json_.GetInt("cost_gold") );
						Result(_res);
					}
					else
					{
						cmpBaseMain_.notTouchPanel_.SetActive(false);
						
						// ゴールドが足りなかったらゴールド不足ウィンドウを出します。
						int infoCode = 0;
						if( _res.resultInfo_ != null)
						{
							infoCode = _res.resultInfo_.err_code_;
						}

						// Not enough gold shows the error window with the local cost and closes
						// this dialog; other errors show the standard error dialog, whose positive
						// button reruns the whole coroutine.
						if( infoCode == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY )
						{
							//消費ゴールドウインドウを閉じる
							cmpBaseMain_.CreateErrorWindow( cost_ );
							TapNoButton();
						}
						else
						{
							Singleton<API.Connector>.instance.LaunchError ( _res, GameObject.Find ("UI Root"), (Dialog.DialogButtonType _type) => {
								if( _type == Dialog.DialogButtonType.Positive )
								{
									StartCoroutine(_ConvertMaterial());
								}
							}, false);
						}
					}
				}, materialData_.materialData, numSelect);
		}
		else if( fitmentData_ != null )
		{
			Singleton<API.Connector>.instance.ConvertMaterial (
				(API.Response _res) =>
				{
					cmpBaseMain_.DismissLoadingDialgog();
					if ( _res.isSuccess () == true )
					{
						cmpBaseMain_.SetMyGold( cmpBaseMain_.myGold - _res.json_.GetInt("cost_gold") );
						Result(_res);
					}
					else
					{
						cmpBaseMain_.notTouchPanel_.SetActive(false);
						
						// ゴールドが足りなかったらゴールド不足ウィンドウを出します。
						int infoCode = 0;
						if( _res.resultInfo_ != null)
						{
							infoCode = _res.resultInfo_.err_code_;
						}
						
						if( infoCode == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY )
						{
							//消費ゴールドウインドウを閉じる
							cmpBaseMain_.CreateErrorWindow( cost_ );
							TapNoButton();
						}
						else
						{
							Singleton<API.Connector>.instance.LaunchError ( _res, GameObject.Find ("UI Root"), (Dialog.DialogButtonType _type) => {
								if( _type == Dialog.DialogButtonType.Positive )
								{
									StartCoroutine(_ConvertMaterial());
								}
							}, false);
						}
					}
				}, fitmentData_, numSelect);
		}
	}
	
	/// <summary>
	/// Applies a successful conversion: overwrites powers, shows learned abilities, recomputes the
	/// remaining volume, reloads the scene list and resets the count.
	/// </summary>
	private void Result(API.Response _res)
	{
		// 送られた素材分の能力値の変更
		Dictionary<int, int> mapPower = _res.ReadMaterialPowers();
		foreach(int key in mapPower.Keys) 
		{
			myPower_[key] = mapPower[key];
		}
		
		// learn_ability_id_listに結果の情報が格納されています。
		AllInOnePartyAbilityData[] resultAbilitys = AllInOnePartyAbilityData.Parse( _res.json_.GetIntArray("learn_ability_id_list") );
		// With learned abilities the tutorial step waits for the result window's finish callback;
		// otherwise it fires at once.
		if( resultAbilitys != null && resultAbilitys.Length != 0 )
		{
			objResultWindow_.SetData( resultAbilitys );
			objResultWindow_.finishedDelegate_ = () =>
			{
				if( tutorialActionDelegate_ != null )
				{
					tutorialActionDelegate_();
					cmpBaseMain_.TutorialStatusNoApiUpdate();	// Tutorial.
				}
			};
		}
		else
		{
			if( tutorialActionDelegate_ != null )
			{
				tutorialActionDelegate_();
			}
		}
		
		
		// 素材の削除
		int value = 0;
		// Remaining volume is the list label's number minus the count used: label 12 and count 5
		// leave 7; if the label is not a number, volume_ keeps its old value.
		if( int.TryParse(label_selectItemValue_.text, out value) )
		{
			volume_ = value - numSelect_;
			label_itemVolume_.text = volume_ + string.Empty;
		}
		
		// コンバート結果画面描画後
		GameObject obj = GameObject.Find("RootObject/Script");
		CmpAbilityLearningSceneMain cmpMaterialMain = obj.GetComponent<CmpAbilityLearningSceneMain>();
		CmpAbilityLearningFitmentSceneMain cmpFitmentMain = obj.GetComponent<CmpAbilityLearningFitmentSceneMain>();
		if( cmpMaterialMain != null )
		{
			int oldItemId = materialData_.materialData.master_.id_;
			StartCoroutine(cmpMaterialMain._LoadMaterialData(() =>
			                                                 {
				// After the reload the item and its label are looked up again by the old master
				// id, but only while some remain.
				if( volume_ != 0 )
				{
					materialData_  = cmpMaterialMain.GetMaterialItem( oldItemId );
					label_selectItemValue_	= materialData_.value_;
				}
			}, true));
		}
		else if( cmpFitmentMain != null )
		{
			int oldItemId = fitmentData_.master_.id_;
			StartCoroutine(cmpFitmentMain._LoadFitmentsData( () =>
			                                                {
				if( volume_ != 0 )
				{
					CmpAbilityLearningFitmentItem _cmp = cmpFitmentMain.GetFitmentItem( oldItemId );
					fitmentData_ = _cmp.data;
					label_selectItemValue_ = _cmp.value_;
				}
			}, true));
		}

		// Resets the count and cost, then forces plus on and minus off because SetNumSelect's
		// branches depend on the old count; the rows are redrawn with the updated powers.
		SetNumSelect(0);
		plus_.SetActive( true );
		minus_.SetActive( false );
		for( int i = 0; i < cmpMaterialPowerItem_.Count; ++i )
		{
			cmpMaterialPowerItem_[i].SetData( cmpMaterialPowerItem_[i].powerId, myPower_[cmpMaterialPowerItem_[i].powerId] );
		}

		if( volume_ == 0 )
		{
			TapNoButton();
		}
	}

	/// <summary>
	/// ウインドウを閉じる
	/// </summary>
	public void TapNoButton()
	{
		// Closing is refused during the consume animation; otherwise the close callback destroys
		// the rows, restores touch input and hides the object.
		if( productionFlag_ == false )
		{
			closeFinishDelegate_ = () =>
			{
				for( int i = 0; i < cmpMaterialPowerItem_.Count; ++i )
				{
					GameObject.Destroy(cmpMaterialPowerItem_[i].gameObject);
				}
				cmpMaterialPowerItem_.Clear();
				CmpTouchManager.SetTouchable( true );
				gameObject.SetActive(false);
			};
			
			Close();
		}
	}

	/// <summary>
	/// "素材を消費する"ボタンをタップしたときの実行
	/// </summary>
	public void TapYesButton()
	{
		// A zero count does nothing; too little local gold closes the dialog and opens the
		// shortage window instead of calling the server.
		if(numSelect_ != 0)
		{
			if( cmpBaseMain_.myGold < cost_ )
			{
				TapNoButton();
				cmpBaseMain_.OpenGoldLackWindow( cost_ );
			}
			else if( productionFlag_ == false )
			{
				// Input stays blocked until Update finishes the animation and clears this panel.
				cmpBaseMain_.notTouchPanel_.SetActive(true);
				StartResultWindow();
			}
		}
	}

	/// <summary>
	/// 消費する金の量をセットする
	/// </summary>
	/// <param name="_cost">Cost.</param>
	public void SetCost( int _cost )
	{
		cost_ = _cost;
		label_cost_.text = string.Empty + _cost;
		
		// A zero cost greys the consume button; only its color and label change, not its collider.
		if (_cost == 0)
		{
			ChangeColliderLearningButton(false);
		}
		else
		{
			ChangeColliderLearningButton(true);
		}
	}
	
	/// <summary>
	/// 「使用する」ボタンのOn,Off切り替え
	/// </summary>
	/// <param name="_on">If set to <c>true</c> on.</param>
	public void ChangeColliderLearningButton( bool _on )
	{
		ChangeColliderLearningButton( _on, "消費する" );
	}

	public void ChangeColliderLearningButton( bool _on, string _buttonMessage )
	{
		// ボタンの色を変えて識別
		if (_on == true)
		{
			sprite_learningButton_.color = Color.white;
		}
		else
		{
			sprite_learningButton_.color = Color.gray;
		}
		uiButton_learningButton_.defaultColor = sprite_learningButton_.color;
		label_learningButton_.text = _buttonMessage;
	}

	public void StartResultWindow()
	{
		// The wait is the longest row animation plus 0.5 seconds, so rows of 1.2 and 0.8 seconds
		// give 1.7.
		if(numSelect_ > 0)
		{
			TraceLogUtility.Log("Production Start");
			second_ = 0f;
			for( int i = 0; i < cmpMaterialPowerItem_.Count; ++i )
			{
				float staySec = cmpMaterialPowerItem_[i].StartProduction();
				if( staySec > second_)
				{
					second_ = staySec;
				}
			}
			second_ += 0.5f;		// 素材消えてから結果が遅いので少しだけ延ばします
			
			pro_timer.SetTime();
			productionFlag_ = true;
		}
	}

	public void ReleaseButton()
	{
		longTap_ = false;
	}

    /// <summary>
    /// 選択した数の取得
    /// </summary>
    public int numSelect { get { return numSelect_; } }


}
