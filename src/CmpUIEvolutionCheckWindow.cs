/*
 * Runs the confirmation window for evolving a unit or changing its class. SetData stores both
 * units and the costs, which are halved and rounded down for a class change. It then starts
 * ReadAndOpen, which fills names, icons, title and costs before calling Open. When the base window
 * calls ViewSetup, unit images load unless SetUnitSprite already supplied them, and gold and food
 * bars are added. The evolve button checks costs against UserDataManager and then calls
 * excuteDelegate_ or opens a lack window. The close and cancel buttons set isCancel_, so
 * cancelCloseDelegate_ fires once the close animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUIEvolutionCheckWindow : CmpUIWindow
{
	#region Inspector

	public GameObject completePrefab_ = null;
	public UILabel titleLabel_ = null;
	public UILabel fromUnitLabel_ = null;
	public UILabel toUnitLabel_ = null;
	public CmpEvolutionParam[] paramList_ = null;
	public UILabel costGoldLabel_ = null;
	public UILabel costFoodLabel_ = null;
	public UISprite positiveBtnSprite_ = null;

	public UI2DSprite fromKoma1Sprite_ = null;
	public UI2DSprite fromKoma2Sprite_ = null;
	public UI2DSprite fromUnitSprite_ = null;
	public UI2DSprite toKoma1Sprite_ = null;
	public UI2DSprite toKoma2Sprite_ = null;
	public UI2DSprite toUnitSprite_ = null;

	public UISprite fromAreaSprite_ = null;
	public UISprite toAreaSprite_ = null;
	private CmpUnitIconEvolution fromIconEvolution_ = null;
	private CmpUnitIconEvolution toIconEvolution_ = null;

	public GameObject anchorGoldBar_ = null;
	public GameObject anchorFoodBar_ = null;
	private CmpHomeStatusBar goldBar_ = null;
	private CmpHomeStatusBar foodBar_ = null;

	#endregion Inspector

	/// <summary>
	/// Filled with one of the EV_TYPE_NAME strings for the title and the error dialog.
	/// </summary>
	public static readonly string TITLE_FORMAT = "{0}しますか？";
	
	/// <summary>名前のフォーマット</summary>
	public static readonly string NAME_FORMAT = "{0}\u3000Lv{1}";
	/// <summary>個体進化</summary>
	public static readonly string EV_TYPE_NAME1 = "位階上昇";
	/// <summary>超進化</summary>
	public static readonly string EV_TYPE_NAME2 = "存在進化";
	/// <summary>転職</summary>
	public static readonly string EV_TYPE_NAME3 = "クラスチェンジ";

	public delegate void OnCancelClose();
	public OnCancelClose cancelCloseDelegate_ = null;
	/// <summary>
	/// Receives the source unit's partyId_, the target master id and whether this is an evolution.
	/// </summary>
	public delegate void OnEvolutionExcute( int _ownUnitId, int _toUnitId, bool _isEvolution );
	public OnEvolutionExcute excuteDelegate_ = null;
	public delegate void OnReloadWindow();
	public OnReloadWindow reloadDelegate_ = null;

	[HideInInspector]
	public CmpBaseScene cmpBaseScene_ = null;

	private AllInOneUnitData fromUnit_ = null;
	private AllInOneUnitData toUnit_ = null;
	/// <summary>
	/// Kept to hand to the completion window.
	/// </summary>
	private Sprite toUnitImgSprite_ = null;
	private Sprite toKomaImgSprite_ = null;
	/// <summary>
	/// Costs after any halving in SetData; RequestExcute compares them with the user's holdings.
	/// </summary>
	private int costGold_ = 0;
	private int costFood_ = 0;

	/// <summary>
	/// Set in ReadAndOpen when the source subspecies is HUMAN; it picks EV_TYPE_NAME1 over
	/// EV_TYPE_NAME2.
	/// </summary>
	private bool isHuman_ = false;
	/// <summary>
	/// True once SetUnitSprite supplied both unit sprites, so ViewSetup skips loading.
	/// </summary>
	private bool isUnitImage_ = false;

	/// <summary>
	/// Set only by the close and cancel buttons, so closing after a completed evolution does not
	/// call cancelCloseDelegate_.
	/// </summary>
	private bool isCancel_ = false;

	/// <summary>
	/// Found by name in Awake; lack windows and the cost dialog are parented to it.
	/// </summary>
	private GameObject uiRoot_ = null;
	
	private bool isEvolution_ = false;

	#region MonoBehaviour functions

	/// <summary>
	/// Base cleanup runs first, then every held reference is cleared, including each paramList_
	/// entry.
	/// </summary>
	protected override void OnDestroy () 
	{
		base.OnDestroy();
		completePrefab_ = null;
		titleLabel_ = null;
		fromUnitLabel_ = null;
		toUnitLabel_ = null;
		if( paramList_ != null )
		{
			for( int i=0; i<paramList_.Length; i++ )
			{
				paramList_[i] = null;
			}
			paramList_ = null;
		}
		costGoldLabel_ = null;
		costFoodLabel_ = null;
		positiveBtnSprite_ = null;
		fromUnit_ = null;
		toUnit_ = null;
		toUnitImgSprite_ = null;
		toKomaImgSprite_ = null;

		fromKoma1Sprite_ = null;
		fromKoma2Sprite_ = null;
		fromUnitSprite_ = null;
		fromAreaSprite_ = null;
		fromIconEvolution_ = null;
		toKoma1Sprite_ = null;
		toKoma2Sprite_ = null;
		toUnitSprite_ = null;
		toAreaSprite_ = null;
		toIconEvolution_ = null;
		cancelCloseDelegate_ = null;
		excuteDelegate_ = null;
		reloadDelegate_ = null;
		uiRoot_ = null;
		anchorGoldBar_ = null;
		anchorFoodBar_ = null;
		goldBar_ = null;
		foodBar_ = null;
	}
	
	protected override void Awake () 
	{
		base.Awake();
		isCancel_ = false;
		uiRoot_ = GameObject.Find("UI Root");
	}
	
	#endregion MonoBehaviour functions

	#region Override functions

	public override void OnAnimationFinish (CmpUITweenControl _uiControl)
	{
		// state_ comes from the base window.
		if( state_ == State.Close && isCancel_ )
		{
			if(cancelCloseDelegate_!=null)
			{
				cancelCloseDelegate_();
			}
		}
		base.OnAnimationFinish (_uiControl);
	}

	/// <summary>
	/// Hides the gold and food bars along with the window.
	/// </summary>
	protected override void CloseSetup ()
	{
		base.CloseSetup ();
		if(goldBar_)
		{
			goldBar_.gameObject.SetActive(false);
		}
		if(foodBar_)
		{
			foodBar_.gameObject.SetActive(false);
		}
	}
	protected override void ViewSetup()
	{
		base.ViewSetup();
		if(!isUnitImage_)
		{
			//アセット読み込み
			StartCoroutine(LoadUnitImage());
		}
		
		StartCoroutine( CreateGoldFood() );
	}
	
	/// <summary>
	/// Waits one frame, then loads each image name once through a dictionary keyed by name. A null
	/// value means the load is still pending, so when both units share an image only one load runs.
	/// The loop polls each frame until every slot is filled, then assigns both front sprites.
	/// </summary>
	private IEnumerator LoadUnitImage()
	{
		yield return 0;
		
		//リソースをロード
		Dictionary<string,UnitAsset> assetList = new Dictionary<string, UnitAsset>();
		
		string fromUnitImage = fromUnit_.master_.imgName_;
		assetList[fromUnitImage] = null;
		// The callback stores the asset under its own ImgName and reads its front sprite before
		// the loop sees the slot as filled.
		UnitAsset.Load( fromUnitImage, delegate(UnitAsset _data) {
			_data.ReadFrontSprite();
			assetList[_data.ImgName] = _data;
		} );
		
		string toUnitImage = toUnit_.master_.imgName_;
		if(!assetList.ContainsKey(toUnitImage) )
		{
			assetList[toUnitImage] = null;
			UnitAsset.Load( toUnitImage, delegate(UnitAsset _data) {
				_data.ReadFrontSprite();
				assetList[_data.ImgName] = _data;
			} );
		}
		
		bool ret = false;
		while( ret == false )
		{
			yield return 0;
			ret = true;
			foreach( KeyValuePair<string,UnitAsset> pare in assetList )
			{
				if( pare.Value == null )
				{
					ret = false;
					break;
				}
			}
		}
		
		if(fromUnitSprite_)
		{
			fromUnitSprite_.sprite2D = assetList[fromUnitImage].GetFrontSprite();
		}
		if(toUnitSprite_)
		{
			toUnitSprite_.sprite2D = assetList[toUnitImage].GetFrontSprite();
		}
		// Kept for the completion window even when toUnitSprite_ is not assigned.
		toUnitImgSprite_ = assetList[toUnitImage].GetFrontSprite();
	}

	/// <summary>
	/// Creates the gold bar, then the food bar a frame later, under their anchors with panel depths
	/// 31 and 32. Both show the user's current and maximum amounts.
	/// </summary>
	private IEnumerator CreateGoldFood()
	{
		yield return 0;
		//　お金
		GameObject goldPrefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.UnitEvolution, "Prefabs/CommonUI/Gold");
		if(goldPrefab!=null)
		{
			//ゴールドを生成する
			GameObject goldObj = NGUITools.AddChild( anchorGoldBar_, goldPrefab );
			UIPanel goldPanel = goldObj.GetComponent<UIPanel>();
			goldPanel.depth = 31;
			goldBar_ = goldObj.GetComponent<CmpHomeStatusBar>();
			goldBar_.SetData( Singleton<UserDataManager>.instance.MaxGold, Singleton<UserDataManager>.instance.Gold, true );
		}
		
		yield return 0;
		//　食料
		GameObject foodPrefab = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.UnitEvolution, "Prefabs/CommonUI/Food");
		if(foodPrefab!=null)
		{
			//フードを生成する
			GameObject foodObj = NGUITools.AddChild( anchorFoodBar_, foodPrefab );
			UIPanel foodPanel = foodObj.GetComponent<UIPanel>();
			foodPanel.depth = 32;
			foodBar_ = foodObj.GetComponent<CmpHomeStatusBar>();
			foodBar_.SetData( Singleton<UserDataManager>.instance.MaxFood, Singleton<UserDataManager>.instance.Food, true );
		}
	}
	#endregion Override functions

	#region Set function

	/// <summary>
	/// Param entries get both units before the fields are stored. A class change halves costs and
	/// rounds down, so gold 101 becomes FloorToInt(50.5) = 50. Both image flags are reset, so a
	/// reuse reloads images unless SetUnitSprite is called again.
	/// </summary>
	public void SetData( AllInOneUnitData _fromUnit, AllInOneUnitData _toUnit, int _gold, int _food, bool _isEvolution )
	{
		isEvolution_ = _isEvolution;
		if(paramList_!=null)
		{
			foreach( CmpEvolutionParam param in paramList_ )
			{
				param.SetData(_fromUnit,_toUnit);
			}
		}
		fromUnit_ = _fromUnit;
		toUnit_ = _toUnit;
		
		if(isEvolution_)
		{
			costGold_ = _gold;
			costFood_ = _food;
		}
		else
		{
			costGold_ = Mathf.FloorToInt(_gold/2f);
			costFood_ = Mathf.FloorToInt(_food/2f);
		}

		isHuman_ = false;
		isUnitImage_ = false;
		StartCoroutine(ReadAndOpen());
	}
	
	/// <summary>
	/// Non-player units get an evolution icon, created once and then reused through SetEvolution.
	/// Player units show subspecies names. The method fills the labels and title, opens the window,
	/// and the next frame moves it to the local origin.
	/// </summary>
	private IEnumerator ReadAndOpen()
	{
		yield return 0;
		string fromName = fromUnit_.master_.name_;
		int fromLv = fromUnit_.lv_;
		string toName = toUnit_.master_.name_;
		int toLv = toUnit_.lv_;

		if(fromUnit_.IsPlayer()==false)
		{
			if(fromIconEvolution_==null)
			{
				// The icon is as wide as the area sprite, with a height of a third of that width.
				fromIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(
					fromAreaSprite_.gameObject,fromUnit_.master_,
					fromAreaSprite_.width,fromAreaSprite_.width/3,
					true, false);
				fromIconEvolution_.SetDepth(11);
			}
			else
			{
				fromIconEvolution_.SetEvolution(fromUnit_.master_, false);
			}
		}
		if(toUnit_.IsPlayer()==false)
		{
			if(toIconEvolution_==null)
			{
				toIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(
					toAreaSprite_.gameObject,toUnit_.master_,
					toAreaSprite_.width,toAreaSprite_.width/3,
					true, false);
				toIconEvolution_.SetDepth(11);
			}
			else
			{
				toIconEvolution_.SetEvolution(toUnit_.master_, false);
			}
		}
		// When the source is a player unit, both names switch to subspecies names, including the
		// target's.
		if(fromUnit_.IsPlayer())
		{
			fromName = fromUnit_.master_.subSpecies_.name_;
			toName = toUnit_.master_.subSpecies_.name_;
		}
		
		if(fromUnitLabel_)
		{
			fromUnitLabel_.text = string.Format(NAME_FORMAT,fromName,fromLv);
		}
		if(toUnitLabel_)
		{
			toUnitLabel_.text = string.Format(NAME_FORMAT,toName,toLv);
		}

		if(costGoldLabel_)
		{
			costGoldLabel_.text = costGold_.ToString();
		}
		if(costFoodLabel_)
		{
			costFoodLabel_.text = costFood_.ToString();
		}
		
		yield return 0;
		UnitParam.SPECIES num = fromUnit_.master_.subSpecies_.type_;
		if(num == UnitParam.SPECIES.HUMAN)
		{
			isHuman_ = true;
		}
		if(titleLabel_)
		{
			if(isEvolution_)
			{
				titleLabel_.text = string.Format(TITLE_FORMAT, (isHuman_?EV_TYPE_NAME1:EV_TYPE_NAME2));
			}
			else
			{
				titleLabel_.text = string.Format(TITLE_FORMAT, (EV_TYPE_NAME3));
			}
		}
		// The GetComponent result is used without a null check, so the positive button must carry
		// a UIButton.
		if(positiveBtnSprite_)
		{
			string buttonName = "upb_yes";
			positiveBtnSprite_.spriteName = buttonName;
			UIButton button = positiveBtnSprite_.GetComponent<UIButton>();
			button.normalSprite = buttonName;
		}
		
		yield return 0;
		Open();
		yield return 0;
		this.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Returns early until SetData has stored both units, and also on a null asset. Unit images are
	/// applied only when both sprites are given, which then also stops ViewSetup from loading them.
	/// </summary>
	public void SetUnitSprite( UnitOptionAsset _asset, Sprite _fronUnitSprite, Sprite _toUnitSprite )
	{
		if(fromUnit_==null||toUnit_==null||_asset==null)return;

		UnitParam.UNIT_RARITY fromRarity = fromUnit_.master_.rarity_;
		UnitParam.UNIT_RARITY toRarity = toUnit_.master_.rarity_;
		
		//アドオンからスプライトを取得
		Sprite fromKomaSprite = _asset.GetUnitKoma( fromRarity );
		Sprite toKomaSprite = _asset.GetUnitKoma( toRarity );
		
		//キャラクター情報に更新
		SetUnitKoma( fromRarity,fromKomaSprite,ref fromKoma1Sprite_, ref fromKoma2Sprite_ );
		SetUnitKoma( toRarity,toKomaSprite,ref toKoma1Sprite_, ref toKoma2Sprite_ );
		toKomaImgSprite_ = toKomaSprite;
		
		if(_fronUnitSprite!=null && _toUnitSprite)
		{
			isUnitImage_ = true;
			if(fromUnitSprite_)
			{
				fromUnitSprite_.sprite2D = _fronUnitSprite;
			}
			if(toUnitSprite_)
			{
				toUnitSprite_.sprite2D = _toUnitSprite;
			}
			toUnitImgSprite_ = _toUnitSprite;
		}
	}
	/// <summary>
	/// Same rarity split as the card: SR, SSR and LE fill koma2, and any other rarity fills koma1.
	/// </summary>
	private void SetUnitKoma( UnitParam.UNIT_RARITY _rarity,Sprite _komaSprite, ref UI2DSprite _koma1, ref UI2DSprite _koma2 )
	{
		switch( _rarity )
		{
		case UnitParam.UNIT_RARITY.SR:
		case UnitParam.UNIT_RARITY.SSR:
		case UnitParam.UNIT_RARITY.LE:
			_koma2.sprite2D = _komaSprite;
			break;
			
		default:
			_koma1.sprite2D = _komaSprite;
			break;
		}
	}

	//　コンプリートウインドウを作成
	private IEnumerator CreateCompleteWindow()
	{
		// Adds the completion window beside this one, 1300 units up. It then hands over both
		// units, the target sprites and the type, and hooks the open and close callbacks.
		yield return 0;
		GameObject window = NGUITools.AddChild( this.transform.parent.gameObject, completePrefab_ );
		window.transform.localPosition = new Vector3( 0f, 1300f, 0f );

		yield return 0;
		CmpUIEvolutionCompleteWindow cmpWindow = window.GetComponent<CmpUIEvolutionCompleteWindow>();
		cmpWindow.SetData( fromUnit_, toUnit_,toKomaImgSprite_,toUnitImgSprite_,isEvolution_ );
		cmpWindow.openFinishDelegate_ = OnCompleteWindowOpen;
		cmpWindow.closeFinishDelegate_ = OnCompleteWindowClose;

		yield return 0;
	}
	/// <summary>
	/// Starts creating the completion window.
	/// </summary>
	public void RequestCompleteWindow()
	{
		StartCoroutine( CreateCompleteWindow() );
	}
	/// <summary>
	/// Closes one frame later.
	/// </summary>
	private IEnumerator RequestClose()
	{
		yield return 0;
		Close();
	}

	/// <summary>
	/// Waits a frame, then reads the user's gold and food.
	/// </summary>
	private IEnumerator RequestExcute()
	{
		yield return 0;
		//フード・ゴールドが足りるのか判定する
		int havingGold = Singleton<UserDataManager>.instance.Gold;
		int havingFood = Singleton<UserDataManager>.instance.Food;
		// Both costs must be covered to execute. Gold is checked before food, so with cost 50 gold
		// against 40 held the gold lack window opens, even when food is also short.
		if( costGold_ <= havingGold && costFood_ <= havingFood)
		{
			if(excuteDelegate_!=null)
			{
				int fromOwnUnitId = fromUnit_.partyId_;
				int toId = toUnit_.master_.id_;
				excuteDelegate_(fromOwnUnitId,toId,isEvolution_);
			}
		}
		else if( havingGold < costGold_ )
		{//　ゴールドが足りない
			OpenGoldLackWindow(costGold_);
		}
		else if( havingFood < costFood_ )
		{//　食糧が足りない
			OpenFoodLackWindow(costFood_);
		}
		else
		{//　どちらも足りない
			StartCoroutine(CostErrorDialog());
		}
	}
	
	/// 　お金不足ウィンドウを開く
	public void OpenGoldLackWindow(int _cost)
	{
		// Loads the prefab asynchronously, adds it under uiRoot_ at depth 31, and configures it
		// one frame later.
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, delegate(GameObject _prefab) {
			GameObject window = NGUITools.AddChild( uiRoot_, _prefab );
			NGUITools.AdjustDepth(window, 31);

			StartCoroutine(_OpenGoldLackWindow( window,_cost ));
		});
	}
	
	private IEnumerator _OpenGoldLackWindow(GameObject _obj,int _cost)
	{
		yield return 0;
		
		CmpUIGoldLackWindow cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
		if(cmpGoldLackWindow != null)
		{
			// A successful purchase refreshes this window's gold bar.
			cmpGoldLackWindow.OpenWindow(cmpBaseScene_,_cost);
			cmpGoldLackWindow.successBuyDelegate_ = OnGoldLackSuccessBuy;
		}
	}
	
	/// 　食料不足ウィンドウを開く
	public void OpenFoodLackWindow(int _cost)
	{
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIFoodLackWindow.PrefabPath, delegate(GameObject _prefab) {
			GameObject window = NGUITools.AddChild( uiRoot_, _prefab );
			NGUITools.AdjustDepth(window, 31);
			StartCoroutine(_OpenFoodLackWindow( window, _cost) );
		});
	}
	
	private IEnumerator _OpenFoodLackWindow(GameObject _obj,int _cost)
	{
		yield return 0;
		
		CmpUIFoodLackWindow cmpFoodLackWindow = _obj.GetComponent<CmpUIFoodLackWindow>();
		if(cmpFoodLackWindow != null)
		{
			// A successful purchase refreshes this window's food bar.
			cmpFoodLackWindow.OpenWindow(cmpBaseScene_,_cost);
			cmpFoodLackWindow.successBuyDelegate_ = OnFoodLackSuccessBuy;
		}
	}

	/// <summary>
	/// お金購入ウインドウから生きて帰ってきた時
	/// </summary>
	public void OnGoldLackSuccessBuy()
	{
		if(goldBar_)
		{
			// Shows the user's new gold total on the bar.
			goldBar_.UpData( Singleton<UserDataManager>.instance.Gold, false );
		}
	}
	/// <summary>
	/// 食料購入ウインドウから生きて帰ってきた時
	/// </summary>
	public void OnFoodLackSuccessBuy()
	{
		if(foodBar_)
		{
			// Shows the user's new food total on the bar.
			foodBar_.UpData( Singleton<UserDataManager>.instance.Food, false );
		}
	}
	
	/// <summary>
	/// 食料、お金が足りない時
	/// </summary>
	/// <returns>The food error dialog.</returns>
	private IEnumerator CostErrorDialog ()
	{
		yield return 0;
		// The title uses the same type name as the window title; the dialog sits under uiRoot_ and
		// is shown one frame later.
		Dialog.DialogItem dialog = Dialog.DialogManager.CreateDialog(
			string.Format("{0}できません", (isEvolution_?(isHuman_?EV_TYPE_NAME1:EV_TYPE_NAME2):EV_TYPE_NAME3)),
			"コストが不足しています。",
			string.Empty,
			null,
			"閉じる",
			true,
			null,
			false,
			uiRoot_.transform
		);
		
		yield return 0;
		dialog.Show();
	}

	//　情報ウィンドウが消えた時
	public void OnCompleteWindowClose()
	{
		// Triggers the reload before closing; isCancel_ is left untouched, so a normal finish does
		// not report a cancel.
		if(reloadDelegate_!=null)
		{
			reloadDelegate_();
		}
		StartCoroutine( RequestClose() );
	}
	//　情報ウィンドウが表示された時
	public void OnCompleteWindowOpen()
	{
		//座標をずらす
		this.transform.localPosition = new Vector3( 0f, 1300f, 0f );
	}


	#endregion Set function
	
	#region Uity event functions

	/// <summary>
	/// Marks the close as a cancel, so cancelCloseDelegate_ runs after the close animation.
	/// </summary>
	public void OnClickClose()
	{
		isCancel_ = true;
		StartCoroutine( RequestClose() );
	}
	/// <summary>
	/// Behaves the same as OnClickClose.
	/// </summary>
	public void OnClickCancel()
	{
		isCancel_ = true;
		StartCoroutine( RequestClose() );
	}
	/// <summary>
	/// Runs the cost check on the next frame.
	/// </summary>
	public void OnClickEvolution()
	{
		StartCoroutine( RequestExcute() );
	}
	#endregion Uity event functions
}
