/*
 * Shows a unit's evolution tree as a window of linked cards and sends the evolution or
 * class-change request for a chosen card. SetUnitData stores the unit and starts ReadAndOpen.
 * ReadAndOpen builds an EvolutionCardItem for each master evolution entry into itemList_, links
 * the items through nextItem_ and backItem_, starts card creation and art loading, and opens the
 * window. LoadingEvolutionUnit places the cards, marks each card's EvolutionType relative to the
 * current unit and draws connector lines; once isCreateFinish_ is set, the option-asset and art
 * coroutines apply their data to the cards. A card click opens a check window whose delegates call
 * back into ConnectEvolution, which calls the server, subtracts the returned costs from the user's
 * gold and food and ends on the check window's completion screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overrides the CmpUIWindow hooks OnDestroy, Awake, OpenSetup, ViewSetup and OnAnimationFinish,
/// and calls the inherited Open and Close to show and hide itself.
/// </summary>
public class CmpUnitEvolutionWindow : CmpUIWindow
{
	#region public property
	// オブジェクト
	public GameObject cardPrefab_ = null; // カードプレハブ
	public GameObject linePrefab_ = null; // 線プレハブ
	public GameObject checkWindowPrefab_ = null; // 進化チェック画面プレハブ
    public GameObject effectPrefab_ = null; // エフェクトプレハブ
    public UIToggle uiToggle1_ = null;
    public UIToggle uiToggle2_ = null;
    public UISprite tabEvType1Sprite_ = null;
    public UISprite tabEvType2Sprite_ = null;
    public UIScrollView container1ScrollView_; 				// カードの親(根)
	public GameObject mainView_ = null; // 線を描く親を作るための親
	public Transform horizontalAnchor_; 				// horizontalAnchor_からカードの位置を決めていく
	public Transform verticalAnchor_; 					// verticalAnchor_からカードの位置を決めていく
	public UIScrollView container2ScrollView_; 				// カードの親(根)
	public UILabel unitNameLabel_ = null; 					// ユニットネームラベル
	public UILabel unitInfoLabel_ = null; 					// ユニット情報ラベル
	public UILabel annotationLabel_ = null; 				// 注釈ラベル
	#endregion

	#region member variable
	private AllInOneUnitData unitData_ = null; // 進化対象のユニットデータ
	/// <summary>
	/// Root of the tree for layout and line drawing: the first item enumerated from itemList_ in
	/// LoadingEvolutionUnit.
	/// </summary>
	private EvolutionCardItem baseCardItem_ = null; // 基準となるカード
	/// <summary>
	/// The item whose target unit id equals unitData_'s id; SetConditionCheck starts its two-way
	/// walk from it, and it stays null if no entry matches.
	/// </summary>
	private EvolutionCardItem currentCardItem_ = null; // 現在のカードアイテム
	/// <summary>
	/// Keyed by the target unit's master id, so a repeated id in the master keeps only the last
	/// item built for it.
	/// </summary>
	private Dictionary<int, EvolutionCardItem> itemList_ = null;
	private List<CmpEvolutionUnitCard> cmpCardList_ = null; // カードのリスト
	/// <summary>
	/// Starting local position of every card before SetCardPosition_forChildren adds its column and
	/// row offsets.
	/// </summary>
	private Vector3 viewCenterPos_; 					// 場所の中心
	private UnitOptionAsset optionAsset_ = null; 								// ユニットオプションアセット
	private Dictionary<string, UnitAsset> unitAssetList_ = null; // ユニットアセットのリスト
	/// <summary>
	/// Chooses which tab sprite is shown: tabEvType1Sprite_ for HUMAN species, tabEvType2Sprite_
	/// otherwise.
	/// </summary>
	private bool isHuman_ = false; // 人型かどうか
	/// <summary>
	/// Set only at the end of CreateLine; LoadingOptionAsset and LoadingUnitAsset wait for it
	/// before touching the cards.
	/// </summary>
	private bool isCreateFinish_ = false; // ライン生成が終わったかどうか
	private CmpUIEvolutionCheckWindow cmpCheckWindow_ = null; // 進化チェック画面のコンポーネント
	private CmpEvolutionEffectMain effectMain_ = null; // エフェクトメインコンポーネント
	private CmpBaseScene cmpScene_ = null; // ベースシーンコンポーネント
    /// <summary>
    /// Decides the annotation text, whether class logs are applied to targets, how cards are marked
    /// and which clicks open the check window.
    /// </summary>
    private bool isPlayerUnit_ = false; // 自分側のユニットかどうか
    /// <summary>
    /// Stays false until FirstInit has switched both toggles, so those first changes play no tab
    /// sound.
    /// </summary>
    private bool isPlayToggleSE_ = false; // トグルSE再生フラグ
    #endregion

    #region define
    private readonly string TUTORIAL_STORY_ID = "9501";
	#endregion


	/// <summary>
	/// OnReloadWindow stores an intent under this key, holding RESULT_COMPLETE_KEY set to true.
	/// </summary>
	public static readonly string RESULT_INTENT_KEY = "EvolutionResult";
	public static readonly string RESULT_COMPLETE_KEY = "complete";

	#region System
	/// <summary>
	/// Drops every reference, clears the item tree from baseCardItem_ downward, and calls Clear on
	/// each loaded UnitAsset.
	/// </summary>
	protected override void OnDestroy()
	{
		// 親のOnDestory処理
		base.OnDestroy();

		// 通常変数
		cardPrefab_ = null;
        linePrefab_ = null;
        checkWindowPrefab_ = null;
        effectPrefab_ = null;
        uiToggle1_ = null;
        uiToggle2_ = null;
        tabEvType1Sprite_ = null;
        tabEvType2Sprite_ = null;
		container1ScrollView_ = null;
		mainView_ = null;
		horizontalAnchor_ = null;
		verticalAnchor_ = null;
		container2ScrollView_ = null;
		unitNameLabel_ = null;
		unitInfoLabel_ = null;
        unitData_ = null;
        annotationLabel_ = null;

		if(baseCardItem_ != null)
		{
			CardItemClear(baseCardItem_);
			baseCardItem_ = null;
		}
		currentCardItem_ = null;

		if(itemList_ != null)
		{
			itemList_.Clear();
			itemList_ = null;
		}

		if(cmpCardList_ != null)
		{
			cmpCardList_.Clear();
			cmpCardList_ = null;
		}
		optionAsset_ = null;

		// Entries can still be null placeholders for loads that have not called back; these are
		// skipped.
		if(unitAssetList_ != null)
		{
			foreach(KeyValuePair<string, UnitAsset> pair in unitAssetList_)
			{
				if(pair.Value == null)
					continue;

				pair.Value.Clear();
			}
			unitAssetList_.Clear();
			unitAssetList_ = null;
		}
		cmpCheckWindow_ = null;
		effectMain_ = null;
		cmpScene_ = null;
	}

	/// <summary>
	/// Clears the children's lists before this item's own list, so every item reachable through
	/// nextItem_ is visited; backItem_ and nextLines_ are left as they are.
	/// </summary>
	private void CardItemClear(EvolutionCardItem _item)
	{
		if(_item == null)
			return;

		if(_item.nextItem_ != null)
		{
			for(int i = 0; i < _item.nextItem_.Count; ++i)
			{
				CardItemClear(_item.nextItem_[i]);
			}
			_item.nextItem_.Clear();
		}
	}

	/// <summary>
	/// Finds the scene component and the shared effect object by name; GameObject.Find only returns
	/// active objects.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();

        isPlayToggleSE_ = false;

        GameObject obj = GameObject.Find("RootObject");
		if(obj != null)
		{
			cmpScene_ = obj.GetComponentInChildren<CmpBaseScene>();
		}

		GameObject obj2 = GameObject.Find("EvolutionEffect");
		if(obj2 != null)
		{
			effectMain_ = obj2.GetComponent<CmpEvolutionEffectMain>();
		}
		else
		{
			// The effect object is created a frame later, so effectMain_ stays null until then;
			// the code that uses it checks it first.
			StartCoroutine(LoadEffectObject());
		}
	}

	// 演出を生成
	private IEnumerator LoadEffectObject()
	{
		// 取り敢えず、1フレ待つ
		yield return 0;

		// オブジェクトを生成
		GameObject effectMainObject = GameObject.Instantiate(effectPrefab_) as GameObject;
		// Named so that a later Awake finds this instance with GameObject.Find instead of creating
		// a second one.
		effectMainObject.name = "EvolutionEffect";
		effectMain_ = effectMainObject.GetComponent<CmpEvolutionEffectMain>();
	}

	// 開く際の初期設定
	protected override void OpenSetup()
	{
		base.OpenSetup();

		if(container1ScrollView_ != null)
        {
            // スクロールの位置をリセットする
            container1ScrollView_.ResetPosition();
		}

		if(container2ScrollView_ != null)
        {
            // スクロールの位置をリセットする
            container2ScrollView_.ResetPosition();
		}

		StartCoroutine(FirstInit());
	}

	/// <summary>
	/// Turns on uiToggle2_ and then uiToggle1_ on separate frames, and only then enables the toggle
	/// sound, so these programmatic changes stay silent in OnTabToggleChangeDelegate.
	/// </summary>
	private IEnumerator FirstInit()
	{
		// 1フレ待つ
		yield return 0;

		// 先にトグルのチェック状態を変えておく
		if(uiToggle2_ != null)
            uiToggle2_.value = true;

		// 1フレ待つ
		yield return 0;

        // 先にトグルのチェック状態を変えておく
        if (uiToggle1_ != null)
        {
			uiToggle1_.value = true;
		}

        // トグルSE再生フラグON
        isPlayToggleSE_ = true;
	}

	// アニメーションの終了
	// state_が変わる前に呼ぶ
	public override void OnAnimationFinish(CmpUITweenControl _uiControl)
	{
		// ReadAndOpen disables touch; it is enabled again here when a close animation ends, before
		// the base class changes state_.
		if(state_ == State.Close)
		{
			// タッチを可能にしておく
			CmpTouchManager.SetTouchable(true);
		}

		base.OnAnimationFinish(_uiControl);
	}
	#endregion

	#region view
	protected override void ViewSetup()
	{
		// ベースの作成
		base.ViewSetup();

		StartCoroutine(PrefabLoad());

		// チュートリアルのチェック
		CheckTutorial();
	}

	private IEnumerator PrefabLoad()
	{
		yield return 0;
		// Requests the Gold and Food common UI prefabs under RCATEGORY.UnitEvolution, one frame
		// apart.
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.UnitEvolution, "Prefabs/CommonUI/Gold", _prefab =>
		{
		});

		yield return 0;
		Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.UnitEvolution, "Prefabs/CommonUI/Food", _prefab =>
		{
		});
	}
	#endregion

	#region public method

	// ユニットデータをセットする
	public void SetUnitData(AllInOneUnitData _unitData, UnitOptionAsset _asset = null)
	{
		// _unitData and its master_ are read before anything else, so both must be non-null.
		TraceLogUtility.Log("SetUnitData unitId=" + _unitData.master_.id_);

		unitData_ = _unitData;
        // ユーザー所有のユニット（プレイヤー側のユニット）かどうかを判定する
        isPlayerUnit_ = unitData_.IsPlayer();

        // For player units the power counts in the log are first overwritten with the latest user
        // values, and the annotation text differs between player and non-player units.
        string annotation = string.Empty;
        if (isPlayerUnit_)
        {
			// 進化の際に領域をPlayerUnitで上書きする
			ChangedPlayerLog(ref unitData_);
			annotation = "※存在進化をした後、コストを使って元に戻ることができます。";
        }
		else
        {
            annotation = "※存在進化・位階上昇をした後、元の姿に戻ることはできません。";
        }

		if(annotationLabel_)
			annotationLabel_.text = annotation;

		// A null asset is allowed; LoadingOptionAsset then loads one itself.
		optionAsset_ = _asset;

		isHuman_ = false;
		isCreateFinish_ = false;

		// Both coroutines run side by side; LoadingOptionAsset does not apply anything until line
		// creation has set isCreateFinish_.
		StartCoroutine(ReadAndOpen());
		StartCoroutine(LoadingOptionAsset());
	}

	/// <summary>
	/// Builds the item tree over several frames with touch disabled, then opens the window while
	/// card creation and art loading continue in their own coroutines.
	/// </summary>
	private IEnumerator ReadAndOpen()
	{
		// タッチを禁止する
		CmpTouchManager.SetTouchable(false);

		yield return 0;

		itemList_ = new Dictionary<int, EvolutionCardItem>();
		cmpCardList_ = new List<CmpEvolutionUnitCard>();

		Dictionary<int, List<UnitParam.EvolutionData>> master = UnitParam.EvolutionData.Load();
		Dictionary<int, MasterUnitData> unitMaster = MasterUnitData.Load();

		yield return 0;

		// unitInfoLabel_ is not null-checked here, so it must be assigned whenever the collection
		// id has a library entry.
		int collectionId = unitData_.master_.collectionId_;
		Dictionary<int, MasterUnitLibrary> libraryList = MasterUnitLibrary.Load();
		if(libraryList.ContainsKey(collectionId))
		{
			MasterUnitLibrary library = libraryList[collectionId];
			if(library != null)
			{
				unitInfoLabel_.text = library.description_;
			}
		}

		yield return 0;

		// この種族かどうか
		UnitParam.SPECIES species = unitData_.master_.subSpecies_.type_;
		if(species == UnitParam.SPECIES.HUMAN)
			isHuman_ = true;

		if(tabEvType1Sprite_)
			tabEvType1Sprite_.enabled = isHuman_;

		if(tabEvType2Sprite_)
			tabEvType2Sprite_.enabled = !isHuman_;

		yield return 0;

		// マスタから進化先リストを作る
		int evolutionId = unitData_.master_.evolutionId_;

		TraceLogUtility.Log("[Evolution] unitId=" + unitData_.master_.id_ + " evoutionId=" + evolutionId);
		// A unit with a positive evolutionId that exists in the master gets one item per entry in
		// its group; any other unit gets a single item for itself.
		if(0 < evolutionId && master.ContainsKey(evolutionId))
		{
			List<UnitParam.EvolutionData> list = master[evolutionId];
			for(int i = 0; i < list.Count; ++i)
			{
				EvolutionCardItem item = new EvolutionCardItem();
				item.currentUnit_ = unitData_;
				item.evolutionData_ = list[i];
				
				int id = list[i].id_;
				// Every id in the group must exist in the unit master, or the dictionary indexer
				// throws.
				item.targetUnit_ = AllInOneUnitData.Parse(unitMaster[id]);
                // このユーザーの進化ログがあるかチェックする
                UnitParam.ClassLog classLog = GetPlayerUnitClassLog(item.targetUnit_.master_.id_);

                // プレイヤーのユニットの場合のみに、ClassLogの領域を確認する
                if (classLog != null && isPlayerUnit_)
                {
					// Only player units take the class log: the target's exp comes from the log,
					// its level is recomputed from that exp with CheckLevel(0), and it shares the
					// current unit's log.
					item.classLog_ = classLog;
					item.targetUnit_.exp_ = item.classLog_.exp_;
					item.targetUnit_.lv_ = item.targetUnit_.CheckLevel(0);
					item.targetUnit_.log_ = unitData_.log_;
				}

				// Items are keyed by master id, which the linking pass below uses to resolve
				// nextId_ values.
				itemList_[id] = item;
			}
		}
		else
		{
			// 進化データを作成する
			UnitParam.EvolutionData dummyData = new UnitParam.EvolutionData();
			// This single item's nextId_ is left at its default, so it normally gets no links and
			// lays out as one card.
			dummyData.id_ = unitData_.master_.id_;

			// 進化カードアイテムを作成する
			EvolutionCardItem item = new EvolutionCardItem();
			item.currentUnit_ = unitData_;
			item.evolutionData_ = dummyData;			
			int id = dummyData.id_;
			
			item.targetUnit_ = AllInOneUnitData.Parse(unitMaster[id]);

			itemList_[id] = item;
		}

		yield return 0;

		// 繋がりを作る
		foreach(KeyValuePair<int, EvolutionCardItem> pair in itemList_)
		{
			// A child listed under several parents keeps, as backItem_, the last parent enumerated
			// here.
			EvolutionCardItem item = pair.Value;
			if(item.evolutionData_.nextId_ != null)
			{
				foreach(int nextId in item.evolutionData_.nextId_)
				{
					// -1 in nextId_ marks no successor and is skipped; any other id must be a key
					// in itemList_, or the indexer throws.
					if(nextId == -1)
						continue;

					item.nextItem_.Add(itemList_[nextId]);
					itemList_[nextId].backItem_ = item;
				}
			}
		}

		yield return 0;

		// Neither coroutine is awaited, so Open below runs while cards are still being placed and
		// art is loading.
		StartCoroutine(LoadingEvolutionUnit());

		yield return 0;

		StartCoroutine(LoadingUnitAsset());

		yield return 0;

		// 作り終わった段階で開く
		Open();

		// Returns the window to the origin; LoadEvolutionCheckWindow later moves it to y 1300 and
		// OnCheckWindowCancel moves it back.
		transform.localPosition = Vector3.zero;
	}

	// 進化ユニットをロードする
	private IEnumerator LoadingEvolutionUnit()
	{
		// Creates one card under mainView_ for each item, lays them out, marks their types and
		// then draws the lines.
		yield return 0;

		// Half a card width right and half a card height down; with a 200×300 card, for example,
		// every card starts at (100, -150, 0).
		viewCenterPos_ = new Vector3(CmpEvolutionUnitCard.Width / 2, -CmpEvolutionUnitCard.Height / 2, 0);

		int testCount = 0;

		foreach(KeyValuePair<int, EvolutionCardItem> pair in itemList_)
		{
			EvolutionCardItem item = pair.Value;
			
			// Later steps read item.cmpCard_ for each item, so they rely on each card being tied
			// to its item here.
			GameObject obj = NGUITools.AddChild(mainView_, cardPrefab_);
			obj.transform.localPosition = viewCenterPos_;

			CmpEvolutionUnitCard cardItem = obj.GetComponent<CmpEvolutionUnitCard>();
			cardItem.clickDelegate_ = new CmpEvolutionUnitCard.OnClickCard(OnClickCard);
			cardItem.SetItem(item);
			cmpCardList_.Add(cardItem);

			// Only the first item enumerated becomes the base card, and layout and line drawing
			// start from it.
			if(0 == testCount)
			{
				baseCardItem_ = item;
			}

			++testCount;

			// 現在選ばれているカードかどうか
			if(item.targetUnit_.master_.id_ == unitData_.master_.id_)
			{
				// The card for the unit being shown; SetConditionCheck starts from it.
				currentCardItem_ = item;
			}
		}

		// Lines are created only after layout has finished, so they are built between cards that
		// are already placed.
		yield return StartCoroutine(SetCardPosition());

		// 進化条件の判定
		SetConditionCheck();

		StartCoroutine(CreateLine());
	}

	// 進化条件の判定
	private void SetConditionCheck()
	{
		// If no item matches the shown unit, no card is marked at all.
		if(currentCardItem_ != null)
		{
			// 初期化
			CmpEvolutionUnitCard cmpCard = currentCardItem_.cmpCard_;
			cmpCard.SetEvolutionType(Evolution.EvolutionType.Current);

			SetConditionCheck_forChildren(null, currentCardItem_, false, false);
		}
	}

	/// <summary>
	/// Walks the tree in both directions from the current card, using _parent to avoid going
	/// straight back to the node it came from. _back is true once the walk has stepped to a
	/// backItem_, and _next once it has stepped forward. Cards reached only backward are marked
	/// Versed, and cards reached only forward are marked NotOpen. Cards reached back then forward
	/// are marked Close, except that player units with a class log are marked Versed. Example with
	/// A→B and A→C, current B: B keeps Current, A becomes Versed, and C is reached back then
	/// forward, so it is Close.
	/// </summary>
	private void SetConditionCheck_forChildren(EvolutionCardItem _parent, EvolutionCardItem _childItem, bool _back, bool _next)
	{
		if(_childItem == null)
			return;

		// The card for the shown unit itself is skipped by the first branch below and keeps the
		// Current type.
		CmpEvolutionUnitCard cmpCard = _childItem.cmpCard_;

		// 現在のユニット
		if(_childItem.targetUnit_.master_.id_ == unitData_.master_.id_)
		{
		}
		else if(_back && _next)
		{
            // CPUユーザーは、両方進化可能ならClose扱いとする
            if (!isPlayerUnit_)
            {
				cmpCard.SetEvolutionType(Evolution.EvolutionType.Close);
			}
            else
            {
				// 既に進化済みならVersed扱い
				if(_childItem.classLog_ != null)
				{
					cmpCard.SetEvolutionType(Evolution.EvolutionType.Versed);
				}
				else
				{
					cmpCard.SetEvolutionType(Evolution.EvolutionType.Close);
				}
			}
		}
		else if(_back)
		{
			// 進化済み
			cmpCard.SetEvolutionType(Evolution.EvolutionType.Versed);
		}
		else
        {
            cmpCard.SetEvolutionType(Evolution.EvolutionType.NotOpen);
		}

		EvolutionCardItem backItem = _childItem.backItem_;
		if(backItem != null)
		{
			// The back step is skipped when it would lead to the node just visited; the forward
			// loop below uses the same test.
			if(_parent == null || _parent.targetUnit_.master_.id_ != backItem.targetUnit_.master_.id_)
			{
				SetConditionCheck_forChildren(_childItem, backItem, true, false);
			}
		}

		List<EvolutionCardItem> itemList = _childItem.nextItem_;
		for(int i = 0; i < itemList.Count; ++i)
		{
			EvolutionCardItem item = itemList[i];
			if(item == null)
				continue;

			if(_parent == null || _parent.targetUnit_.master_.id_ != item.targetUnit_.master_.id_)
			{
				SetConditionCheck_forChildren(_childItem, item, _back, true);
			}
		}
	}

	// PlayerUnitのClassLogを取得する
	private UnitParam.ClassLog GetPlayerUnitClassLog(int _targetUnitId)
    {
        // Returns null when the user has no class-log table or no entry for this unit id.
        UnitParam.ClassLog retClassLog = null;

        Dictionary<int, UnitParam.ClassLog> unitClassLogList = Singleton<UserDataManager>.instance.PlayerClassLog;
        if(unitClassLogList != null && unitClassLogList.ContainsKey(_targetUnitId))
            retClassLog = unitClassLogList[_targetUnitId];

        return retClassLog;
    }

	/// <summary>
	/// Lays out the tree from the base card at column 0, row 0.
	/// </summary>
	private IEnumerator SetCardPosition()
	{
		yield return 0;

		if(baseCardItem_ != null)
		{
			yield return StartCoroutine(SetCardPosition_forChildren(baseCardItem_, 0, 0, null));
		}
	}
	
	/// <summary>
	/// Places a card in column _hierarchy and row _line, then places its children in later rows.
	/// Through the callback it reports how many extra rows its subtree needed beyond one: its child
	/// count plus the extra rows its children reported, minus one, with a floor of 0.
	/// </summary>
	private IEnumerator SetCardPosition_forChildren(EvolutionCardItem _childItem, int _hierarchy, int _line, System.Action<int> _callback)
	{
		yield return 0;

		int count = 0;
		int line = _line;

		if(_childItem == null)
		{
			if(_callback != null)
				_callback(count);

			yield break;
		}

		CmpEvolutionUnitCard cmpCard = _childItem.cmpCard_;
		
		Vector3 myPos = cmpCard.transform.localPosition;

		// The offsets are added to the card's current position, which is viewCenterPos_ at
		// creation: each column is 1.5 card widths and each row is 1.25 card heights.
		myPos.x += (CmpEvolutionUnitCard.Width * 1.5f) * _hierarchy;
		cmpCard.transform.localPosition = myPos;

		Vector3 hPos = cmpCard.transform.localPosition;
		hPos.y -= (CmpEvolutionUnitCard.Height * 1.25f) * _line;
		cmpCard.transform.localPosition = hPos;

		List<EvolutionCardItem> itemList = _childItem.nextItem_;
		count = itemList.Count;
		
		int addLine = 0;
		
		for(int i = 0; i < itemList.Count; ++i)
		{
			EvolutionCardItem item = itemList[i];

			// Each child starts at its index plus the extra rows used by earlier siblings. For
			// root R with children X (which has two leaves) and Y: X is at row 0, its leaves are
			// at rows 0 and 1, X reports 1, so Y goes to row 2.
			yield return StartCoroutine(SetCardPosition_forChildren(item, (_hierarchy + 1), line + i, (int _count) =>
			{
				addLine += _count;
				line += _count;
			}));
		}

		count += addLine;

		// A leaf, or a node with a single leaf child, reports 0; a node with two leaf children
		// reports 1.
		if(_callback != null)
			_callback((1 < count) ? count - 1 : 0);
	}

	private IEnumerator CreateLine()
	{
		yield return 0;

		if(baseCardItem_ != null)
		{
			yield return StartCoroutine(CreateLine_forChildren(baseCardItem_, null));
		}

		// Set before SetupColor so the art and option coroutines waiting on it can proceed.
		isCreateFinish_ = true;

		// カードの色を塗る
		SetupColor();
	}

	/// <summary>
	/// Builds the child's subtree first, then the line from this card to the child, and stores that
	/// line list in _childItem.nextLines_ under the child item.
	/// </summary>
	private IEnumerator CreateLine_forChildren(EvolutionCardItem _childItem, System.Action<int> _callback)
	{
		yield return 0;

		int count = 0;

		if(_childItem == null)
		{
			if(_callback != null)
				_callback(0);

			yield break;
		}

		CmpEvolutionUnitCard myCmpCard = _childItem.cmpCard_;

		List<EvolutionCardItem> itemList = _childItem.nextItem_;
		for(int i = 0; i < itemList.Count; ++i)
		{
			EvolutionCardItem item = itemList[i];
			
			int childCount = 0;
			yield return StartCoroutine(CreateLine_forChildren(item, (int _count) =>
			{
				childCount = _count;
			}));

			count += childCount;

			CmpEvolutionUnitCard cmpCard = item.cmpCard_;
			yield return StartCoroutine(CmpUIEvolutionLine.CreateLine(mainView_, linePrefab_, myCmpCard, cmpCard, (List<CmpUIEvolutionLine> _lineList) =>
			{
				_childItem.nextLines_[item] = _lineList;
			}));

			yield return 0;
		}

		if(_callback != null)
			_callback(count);
	}

	/// カードの色を塗る
	private void SetupColor()
	{
		StartCoroutine(_SetupColor());
	}

	private IEnumerator _SetupColor()
	{
		// 1フレ待つ
		yield return 0;
	}

	private IEnumerator LoadingOptionAsset()
	{
		// 取り敢えず1フレ待つ
		yield return 0;

		// Loads the option asset only when SetUnitData was not given one, then waits for both the
		// asset and line creation before applying it to every card.
		if(optionAsset_ == null)
		{
			UnitOptionAsset.Load((UnitOptionAsset _data) =>
			{
				optionAsset_ = _data;
			}, true);
		}

		while(optionAsset_ == null)
			yield return 0;

		while(isCreateFinish_ == false)
			yield return 0;

		if(cmpCardList_ != null)
		{
			foreach(CmpEvolutionUnitCard cardItem in cmpCardList_)
			{
				cardItem.SetOption(optionAsset_);
			}
		}
	}

	/// <summary>
	/// Loads each distinct imgName once, waits until every load has returned and the lines are
	/// done, then sets the art on each card, one card per frame.
	/// </summary>
	private IEnumerator LoadingUnitAsset()
	{
		yield return 0;

		if(unitAssetList_ == null)
		{
			unitAssetList_ = new Dictionary<string, UnitAsset>();
		}

		// まだリストにないアセットの読み込みを開始する
		foreach(KeyValuePair<int, EvolutionCardItem> pair in itemList_)
		{
			EvolutionCardItem item = pair.Value;

			string imgName = item.targetUnit_.master_.imgName_;
			// The dictionary survives later SetUnitData calls, so images already requested are not
			// loaded again.
			if(unitAssetList_.ContainsKey(imgName))
				continue;

			unitAssetList_[imgName] = null;

			// The callback stores the asset under _data.ImgName, so that name must match the
			// requested imgName for the null placeholder to be replaced and the wait below to end.
			// The front sprite is read before CloseBundle is called.
			UnitAsset.Load(imgName, (UnitAsset _data) =>
			{
				string key = _data.ImgName;
				_data.ReadFrontSprite();
				unitAssetList_[key] = _data;
				_data.CloseBundle();
			});

			yield return 0;
		}

		bool ret = false;
		// Polls once per frame until no null placeholder remains.
		while(ret == false)
		{
			yield return 0;
			ret = true;

			// 全部ロードし終わるまでは終わらない
			foreach(KeyValuePair<string, UnitAsset> pair in unitAssetList_)
			{
				if(pair.Value == null)
				{
					ret = false;
					break;
				}
			}
		}

		// ライン生成が終わるまで待つ
		while(isCreateFinish_ == false)
		{
			yield return 0;
		}

		// カードアートを入れる
		if(cmpCardList_ != null)
		{
			foreach(KeyValuePair<int, EvolutionCardItem> pair in itemList_)
			{
				EvolutionCardItem item = pair.Value;

				string imgName = item.targetUnit_.master_.imgName_;

				// Items without a card or without a loaded asset entry are skipped.
				CmpEvolutionUnitCard cmpCard = item.cmpCard_;
				if(cmpCard != null)
				{
					if(unitAssetList_.ContainsKey(imgName))
						cmpCard.SetUnit(unitAssetList_[imgName]);
				}

				yield return 0;
			}
		}
	}

	/// <summary>
	/// Adds the check window under "UI Root", passes it the units, costs and callbacks, and then
	/// moves this window.
	/// </summary>
	private IEnumerator LoadEvolutionCheckWindow(AllInOneUnitData _fromUnit, AllInOneUnitData _toUnit, int _gold, int _food, bool _isEvolution)
	{
		yield return 0;

		GameObject windowObj = NGUITools.AddChild(GameObject.Find("UI Root"), checkWindowPrefab_);
		windowObj.transform.localPosition = new Vector3(0, 1300, 0);

		yield return 0;

		CmpUIEvolutionCheckWindow window = windowObj.GetComponent<CmpUIEvolutionCheckWindow>();
		window.SetData(_fromUnit, _toUnit, _gold, _food, _isEvolution);
		window.SetUnitSprite(optionAsset_, null, null);
		// Cancel returns here to OnCheckWindowCancel, execute to OnEvolutionExcute and reload to
		// OnReloadWindow.
		window.cancelCloseDelegate_ = new CmpUIEvolutionCheckWindow.OnCancelClose(OnCheckWindowCancel);
		window.excuteDelegate_ = new CmpUIEvolutionCheckWindow.OnEvolutionExcute(OnEvolutionExcute);
		window.reloadDelegate_ = new CmpUIEvolutionCheckWindow.OnReloadWindow(OnReloadWindow);
		window.cmpBaseScene_ = cmpScene_;
		cmpCheckWindow_ = window;

		yield return 0;
		// Moves this window to the same y offset as the new check window; OnCheckWindowCancel
		// restores it to the origin.
		transform.localPosition = new Vector3(0, 1300, 0);
	}

	// 通信開始
	private IEnumerator ConnectEvolution(int _ownUnitId, int _toUnitId, bool _isEvolution)
	{
		// Shows the loading dialog and starts the effect, waits 1.5 seconds, then sends either the
		// evolution request or the class-change request.
		if(cmpScene_)
			cmpScene_.ShowLoadingDialog();

		yield return 0;

		if(effectMain_)
			effectMain_.AnimationStart();

		// 1.5秒ほど待機
		yield return new WaitForSeconds(1.5f);

		if(_isEvolution)
		{
			StartCoroutine(_ConnectEvolution(_ownUnitId, _toUnitId));
		}
		else
		{
			StartCoroutine(_ConnectClassChange(_ownUnitId, _toUnitId));
		}
	}

	/// <summary>
	/// On success, the server-reported cost_money and cost_food are subtracted from the user's gold
	/// and food, followed by the completion sequence; on failure, the dialog and effect are stopped
	/// first.
	/// </summary>
	private IEnumerator _ConnectEvolution(int _ownUnitId, int _toUnitId)
	{
		yield return 0;

		Singleton<API.Connector>.instance.EvolutionUnit((API.Response _res) =>
		{
			TraceLogUtility.Log("[API]EvolutionUnit isSuccess=" + _res.isSuccess());

			if(_res.isSuccess())
			{
				// ユーザー所持金を減算
				Singleton<UserDataManager>.instance.Gold -= _res.json_.GetInt("cost_money");
				Singleton<UserDataManager>.instance.Food -= _res.json_.GetInt("cost_food");

				// 通信完了
				StartCoroutine(ConnectComplete());
			}
			else
			{
				if(cmpScene_)
					cmpScene_.DismissLoadingDialgog(null);

				if(effectMain_)
					effectMain_.AnimationStop();

				// ダウンロードが必要な場合はエラー表示せずにシーケンスに遷移させる
				if(_res.resultInfo_ != null
					&& _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY)
				{
					// For this error code no error dialog is shown and the whole sequence,
					// including the 1.5-second wait, starts again as an evolution.
					StartCoroutine(ConnectEvolution(_ownUnitId, _toUnitId, true));
					return;
				}

				// API通信の失敗をハンドリング
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
				{
					// Only the positive dialog button retries; any other button leaves the window
					// as it is.
					if(_type == Dialog.DialogButtonType.Positive)
					{
						// リトライ
						StartCoroutine(ConnectEvolution(_ownUnitId, _toUnitId, true));
					}
				});
			}
		}, _ownUnitId, _toUnitId);
	}

	/// <summary>
	/// Same flow as _ConnectEvolution but calls ClassChange, and every restart passes false, so it
	/// stays a class change.
	/// </summary>
	private IEnumerator _ConnectClassChange(int _ownUnitId, int _toUnitId)
	{
		yield return 0;

		Singleton<API.Connector>.instance.ClassChange((API.Response _res) =>
		{
			if(_res.isSuccess())
			{
				// ユーザー所持金を減算
				Singleton<UserDataManager>.instance.Gold -= _res.json_.GetInt("cost_money");
				Singleton<UserDataManager>.instance.Food -= _res.json_.GetInt("cost_food");

				// 通信完了
				StartCoroutine(ConnectComplete());
			}
			else
			{
				if(cmpScene_)
					cmpScene_.DismissLoadingDialgog(null);

				if(effectMain_)
					effectMain_.AnimationStop();

                // ダウンロードが必要な場合はエラー表示せずにシーケンスに遷移させる
                if (_res.resultInfo_ != null
                    && _res.resultInfo_.err_code_ == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY)
                {
                    StartCoroutine(ConnectEvolution(_ownUnitId, _toUnitId, false));
                    return;
                }

				// API通信の失敗をハンドリング
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
				{
					if(_type == Dialog.DialogButtonType.Positive)
					{
						// リトライ
						StartCoroutine(ConnectEvolution(_ownUnitId, _toUnitId, false));
					}
				});
			}
		}, _ownUnitId, _toUnitId);
	}

	/// <summary>
	/// Lets the effect run for 3 seconds after success, then dismisses the dialog and effect and
	/// asks the check window to show its completion screen.
	/// </summary>
	private IEnumerator ConnectComplete()
	{
		yield return 0;

		// 3秒くらい演出中
		yield return new WaitForSeconds(3.0f);

		if(cmpScene_)
			cmpScene_.DismissLoadingDialgog();

		if(effectMain_)
			effectMain_.AnimationStop();

		yield return 0;

		if(cmpCheckWindow_)
		{
			// 完了画面を表示する
			cmpCheckWindow_.RequestCompleteWindow();
		}
	}
#endregion

	#region event method
	// 進化チェック画面を開く
	private void ShowEvolutionCheckWindow(EvolutionCardItem _cardItem, bool _evolution)
	{
		// Builds fresh unit data from the target's master at the target's level, which for logged
		// player targets was recomputed from the class-log exp.
		AllInOneUnitData targetUnitData = AllInOneUnitData.Parse(_cardItem.targetUnit_.master_);
		targetUnitData.SetLevel(_cardItem.targetUnit_.lv_);

		int gold = _cardItem.evolutionData_.costGold_;
		int food = _cardItem.evolutionData_.costFood_;

		StartCoroutine(LoadEvolutionCheckWindow(unitData_, targetUnitData, gold, food, _evolution));
	}

	// カードがクリックされた
	public void OnClickCard(CmpEvolutionUnitCard _item)
	{
		// Player units: a Versed card opens a class change; a direct successor of the shown unit
		// with type Possible opens an evolution if it has no class log, or a class change if it
		// has one. Non-player units: only a Possible direct successor opens, always as an
		// evolution.
		EvolutionCardItem item = _item.Item;

		bool playButtonSE = false;

        if (isPlayerUnit_)
        {
            // プレイヤーのユニットの場合の仕様
            if (Evolution.EvolutionType.Versed == _item.type_)
            {
				ShowEvolutionCheckWindow(item, false);
				playButtonSE = true;
			}

			// クラスチェンジ
			if(item.backItem_ == null)
			{
				PlaySEOnClickCard(playButtonSE);
				return;
			}

			if(item.backItem_.targetUnit_.master_.id_ == unitData_.master_.id_
				&& _item.type_ == Evolution.EvolutionType.Possible)
			{
				// A card has one type, so the Versed and Possible branches never both run and one
				// click opens at most one check window.
				bool isEvolution = (item.classLog_ == null) ? true : false;

				ShowEvolutionCheckWindow(item, isEvolution);
				playButtonSE = true;
			}

            // SE再生
            PlaySEOnClickCard(playButtonSE);
        }
        else
        {
            // NPCの場合の仕様

			// クラスチェンジ
			if(item.backItem_ == null)
			{
				PlaySEOnClickCard(false);
				return;
			}

			if(item.backItem_.targetUnit_.master_.id_ == unitData_.master_.id_
				&& _item.type_ == Evolution.EvolutionType.Possible)
			{
				ShowEvolutionCheckWindow(item, true);
				playButtonSE = true;
			}

            // SE再生
            PlaySEOnClickCard(playButtonSE);
        }
    }

    // カードタップ時のSE再生処理
    private void PlaySEOnClickCard(bool _button)
    {
        // BUTTON is played when a check window was opened and FAILURE when it was not.
        SoundResource.SE_COMMON_TYPE seType = _button ? SoundResource.SE_COMMON_TYPE.BUTTON : SoundResource.SE_COMMON_TYPE.FAILURE;
        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(seType));
	}

	// 確認画面がキャンセルされた
	public void OnCheckWindowCancel()
	{
		// Undoes the move made in LoadEvolutionCheckWindow.
		transform.localPosition = Vector3.zero;
	}

	// 確認画面で進化・クラスチェンジが実行された
	public void OnEvolutionExcute(int _ownUnitId, int _toUnitId, bool _isEvolution)
	{
		StartCoroutine(ConnectEvolution(_ownUnitId, _toUnitId, _isEvolution));
	}

	// 確認画面で進化・クラスチェンジが完了してウィンドウをリロードする
	public void OnReloadWindow()
	{
		// The complete flag is posted before Close, so whoever reads RESULT_INTENT_KEY sees that
		// an evolution or class change finished.
		IntentManager.Intent intent = new IntentManager.Intent();
		intent.putBool(RESULT_COMPLETE_KEY, true);
		Singleton<IntentManager>.instance.putIntent(RESULT_INTENT_KEY, intent);
		Close();
	}

	public void OnClickClose()
	{
		Close();
	}

	public void OnTabToggleChangeDelegate(UISprite _uiSprite, bool _toggle)
	{
		if(_uiSprite)
		{
			Vector3 pos = Vector3.zero;
			Vector3 scale = new Vector3(1f, 1f, 1f);

			// The selected tab is scaled to 1.16 and moved 20 down; the other tab is reset to the
			// origin at scale 1.
			if(_toggle)
			{
				scale = new Vector3(1.16f, 1.16f, 1.0f);
				pos = new Vector3(0f, -20f, 0f);
			}

			// Pos, Scale
			_uiSprite.transform.localPosition = pos;
			_uiSprite.transform.localScale = scale;

			// SE再生
		    if(isPlayToggleSE_)
		    {
		        // Plays for both selecting and deselecting a tab, but only after FirstInit has
		        // finished.
		        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON));
		    }
		}
	}

	// 吹き出しのスクロールバーの大きさをリセット
	public void OnToggleChangeDelegate(bool _toggle)
	{
		// Only a toggle turning on resets the second scroll view; turning off does nothing.
		if(_toggle)
		{
			StartCoroutine(Container2ScrollResetPos());
		}
	}

	private IEnumerator Container2ScrollResetPos()
	{
		yield return 0;

		if(container2ScrollView_)
		{
			// UIScrollViewの親が(ユニットリストと合わせて)有効状態になるまで待つ
			GameObject obj = container2ScrollView_.transform.parent.gameObject;
			// Polls every frame until the scroll view's parent is active, then resets the scroll
			// position.
			while(!obj.activeSelf)
				yield return 0;

			// スクロールの位置をリセットする
			container2ScrollView_.ResetPosition();
		}
	}
	#endregion

    /// PlayerUnit側の最新の値に領域を調整する
    public static void ChangedPlayerLog(ref AllInOneUnitData _unitData)
	{
		// Only player units are changed, and a null log is left alone.
		if(_unitData.IsPlayer())
		{
			// Every entry from PlayerMPowerList is written into count_power_, replacing a matching
			// key or adding a new one; keys not in that list keep their values.
			UnitParam.UnitLog userLog = _unitData.log_;
			if(userLog != null)
			{
				// 撃破数の上書き
				foreach(KeyValuePair<int, int> pair in Singleton<UserDataManager>.instance.PlayerMPowerList)
					userLog.count_power_[pair.Key] = pair.Value;

				_unitData.log_ = userLog;
			}
		}
	}

	// 進化条件のチェック true:進化可能
	public static bool EvolutionCheck(AllInOneUnitData _unitData)
	{
		// Returns true only if the unit is at least level 100, has a log, and at least one
		// successor of its own entry meets all of its conditions.
		if(_unitData == null)
			return false;

		int evolutionId = _unitData.master_.evolutionId_;
		int id = _unitData.master_.id_;

		// レベルチェック
		if(_unitData.lv_ < 100)
			return false;

		// 進化の際に領域をPlayerUnitで上書きする
		ChangedPlayerLog(ref _unitData);

		// ChangedPlayerLog above has already written the player's latest power counts into this
		// log, so the comparison uses them.
		UnitParam.UnitLog userLog = _unitData.log_;
		if(userLog == null)
			return false;

		bool ret = false;

		// マスタから進化先リストを作る
		Dictionary<int, List<UnitParam.EvolutionData>> master = UnitParam.EvolutionData.Load();
		if(master.ContainsKey(evolutionId))
		{
			List<UnitParam.EvolutionData> list = master[evolutionId];

			UnitParam.EvolutionData currentData = null;
			Dictionary<int, UnitParam.EvolutionData> nextList = new Dictionary<int, UnitParam.EvolutionData>();

			// Add throws if an evolution group lists the same id twice.
			foreach(UnitParam.EvolutionData data in list)
			{
				nextList.Add(data.id_, data);
			}

			if(nextList.ContainsKey(id)) 
			{
				// 現在のユニットのデータを取得
				currentData = nextList[id];

				if(currentData != null
					&& null != currentData.nextId_)
				{
					// 進化先ユニットが存在するかを判定
					List<UnitParam.EvolutionData> checkDataList = new List<UnitParam.EvolutionData>();

					// Successor ids that are not in the same group, including -1, are ignored.
					foreach(int nextId in currentData.nextId_)
					{
						if(nextList.ContainsKey(nextId))
						{
							checkDataList.Add(nextList[nextId]);
						}
					}

					if(0 < checkDataList.Count)
					{
						foreach(UnitParam.EvolutionData data in checkDataList)
						{
							if(data == null)
								continue;

							// 対象進化ルートのクリア条件を取得する
							int meetCount = 0;

							foreach(UnitParam.EvolutionData.Condition con in data.conditionList_)
							{
								int count = 0;

								// Hunt compares the total hunting count and Power compares the
								// count stored for con.id_, which counts as 0 when missing. Any
								// other type stays at 0 and is met only when volume_ is 0 or less.
								if(con.type_ == UnitParam.EvolutionData.Type.Hunt)
								{
									count = userLog.count_hunting_;
								}
								else if(con.type_ == UnitParam.EvolutionData.Type.Power)
								{
									if(userLog.count_power_.ContainsKey(con.id_))
										count = userLog.count_power_[con.id_];
								}

								// 現在のプレイヤー情報と条件を突き合わせる
								if(con.volume_ <= count)
								{
									++meetCount;
								}
							}
	
							// 条件を全て満たしていたら
							if(0 < meetCount && meetCount == data.conditionList_.Count)
							{
								// A route with an empty conditionList_ never passes because
								// meetCount must be positive. Example: Hunt 50 and Power id 3
								// volume 10, against 60 hunts and 5 power, meets 1 of 2 and fails.
								ret = true;
								break;
							}
						}
					}
				}
			}
		}
		
		return ret;
	}

	// 進化条件のチェック true:進化可能
	public static bool EvolutionCheck(AllInOneUnitData _unitData, AllInOneUnitData _targetUnit)
	{
		// Unlike the one-argument overload, it checks only the conditions of _targetUnit's entry
		// in the current unit's evolution group; _targetUnit must be non-null.
		if(_unitData == null)
			return false;

		int evolutionId = _unitData.master_.evolutionId_;

		// レベルチェック
		if(_unitData.lv_ < 100)
			return false;

		// 進化の際に領域をPlayerUnitで上書きする
		ChangedPlayerLog(ref _unitData);

		UnitParam.UnitLog userLog = _unitData.log_;
		if(userLog == null)
			return false;

		bool ret = false;

		// マスタから進化先リストを作る
		Dictionary<int, List<UnitParam.EvolutionData>> master = UnitParam.EvolutionData.Load();
		if(master.ContainsKey(evolutionId))
		{
			List<UnitParam.EvolutionData> list = master[evolutionId];

			Dictionary<int, UnitParam.EvolutionData> nextList = new Dictionary<int, UnitParam.EvolutionData>();

			foreach(UnitParam.EvolutionData data in list)
			{
				nextList.Add(data.id_, data);
			}

			if(nextList.ContainsKey(_targetUnit.master_.id_))
			{
				// 進化先ユニットのデータを取得
				UnitParam.EvolutionData currentData = nextList[_targetUnit.master_.id_];

				// 対象進化ルートのクリア条件を取得する
				int meetCount = 0;

				foreach (UnitParam.EvolutionData.Condition con in currentData.conditionList_)
				{
					int count = 0;

					if(con.type_ == UnitParam.EvolutionData.Type.Hunt)
					{
						count = userLog.count_hunting_;
					}
					else if(con.type_ == UnitParam.EvolutionData.Type.Power)
					{
						if(userLog.count_power_.ContainsKey(con.id_))
							count = userLog.count_power_[con.id_];
					}

					// 現在のプレイヤー情報と条件を突き合わせる
					if(con.volume_ <= count)
					{
						++meetCount;
					}
				}

				// 条件を全て満たしていたら
				if(0 < meetCount && meetCount == currentData.conditionList_.Count)
				{
					ret = true;
				}
			}
		}
		
		return ret;
	}

	#region チュートリアル
	public void CheckTutorial()
	{
		// The tutorial story runs only while the user's Evolution tutorial flag is false.
		if(!Singleton<UserDataManager>.instance.tutorial.Evolution)
		{
			CreateTutorialAdv();
		}
	}

	private void CreateTutorialAdv()
	{
		// ※チュートリアル用のストーリーIDを変数で取得
		string storyId = TUTORIAL_STORY_ID;

		CmpAdventureMain cmpAdventure = AdventureCall.CallAdventure(GameObject.Find("UI Root"), storyId, cmpScene_);
		// When the story ends, the tutorial status update below runs.
		cmpAdventure.endDelegate_ = () =>
		{
			    StartCoroutine(_FinishedTutorial());
		};
	}

	private IEnumerator _FinishedTutorial()
	{
		// Looks up the scene component on its own path rather than using cmpScene_; if it is not
		// found, nothing is shown or updated.
		GameObject objBaseScene = GameObject.Find("RootObject/Script");
		CmpBaseScene cmpBaseScene = null;

		if(objBaseScene != null)
		{
			cmpBaseScene = objBaseScene.GetComponent<CmpBaseScene>();
		}

		if(cmpBaseScene != null)
		{
			cmpBaseScene.ShowLoadingDialog();
		}

		if(cmpBaseScene == null)
		{
			yield break;
		}

		bool isFin = false;
		cmpBaseScene.TutorialInGameStatusUpdate(TutorialManager.InGameType.Evolution, true, (bool _result) =>
		{
			isFin = true;
		});

		// The loading dialog stays up until the tutorial status callback fires, whatever result it
		// reports.
		while(!isFin)
		{
			yield return 0;
		}

		if(cmpBaseScene != null)
		{
			cmpBaseScene.DismissLoadingDialgog();
		}
	}
	#endregion
}
