/*
 * Drives the hunting party selection screen. It loads the unit list, then five hunting decks, then
 * the unit art and option assets, and only after that builds one scrollable panel per deck. Each
 * load step is a coroutine that polls a local counter until its callbacks have fired. loadEndFlag_
 * stops LaodStart from running twice and makes SetFriendData hold a friend until the panels exist.
 * Whichever grid child is centered sets nowDrawParty_, which the arrows, number label, go button
 * and formation button all read. Tutorial state comes from the "HuntingFormation" intent or the
 * user's tutorial state, and it advances through adventure end callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpHuntingPartySceneMain : CmpFormationConfirmation
{
	public delegate void LoadEnd();
	public delegate void UnitListLoadedDelegate(AllInOneUnitData[] _units);
	public delegate void UnitPartyLoadedDelegate(AllInOneUnitData[][] _units, int[] _friendIndex);

	/// <summary>
	/// Values are stepped by adding one in CreateTutorialAdv's end callback, so Scenario leads to
	/// FormationTap and Scenario2 leads to End2; reordering members changes that flow.
	/// </summary>
	private enum TutorialScene
	{
		Scenario = 0,
		FormationTap = 1,
		End = 2,
		Scenario2 = 3,
		End2 = 4,
	}

	/// <summary>
	/// Called at the end of every _LoadAll, after the panels are built, including reloads started
	/// by PartyUpData.
	/// </summary>
	public LoadEnd	unitPartyFinished_ = null;		//!< ユニットパーティー選択中の画像読み込み

	[SerializeField]public	CmpBaseScene			cmpBase_ = null;
	[SerializeField]public	CmpHuntingPartyNumParty	cmpNumParty_ = null;
	[SerializeField]public	CmpHuntingPartyArrow	cmpArrow_ = null;
	public	GameObject	objParty_ = null;
	public	UIScrollView	scrollView_ = null;
	public UICenterOnChild	gridCenter_ = null;
	public GameObject objPartyNumberParent_ = null;
	public UILabel label_partyNumber_ = null;
	/// <summary>
	/// Keyed by the unit master's image name; _LoadUnitAssets and SetFriendData check ContainsKey
	/// first, so each name is requested at most once per dictionary.
	/// </summary>
	private Dictionary<string, UnitAsset> unitAssetList_ = null;
	private UnitOptionAsset unitOptionAsset_ = null;
    /// <summary>
    /// Set to true only after the first full load; from then on LaodStart does nothing and
    /// SetFriendData applies friends immediately.
    /// </summary>
    private bool loadEndFlag_ = false;

	/// <summary>
	/// A friend passed in before loading ends is parked in these two fields and applied by _LoadAll
	/// once the panels exist.
	/// </summary>
	private bool	temporaryFriendFlag_ = false;
	private AllInOneUnitData	temporaryFriend_ = null;
	private readonly string PARTY_OBJECT_NAME = "PartyUnit";
	private readonly string PARTY_NUMBER_TEXT = "第{0}陣";

	/// <summary>
	/// Slot i holds the panel for deck i, whose GameObject is named PARTY_OBJECT_NAME plus i.
	/// </summary>
	private CmpHuntingParty[]	cmpHuntingParty_ = null;

	public	int			nowDrawParty{get{return nowDrawParty_;}set{nowDrawParty_ = value;}}
	public	int			nowDrawParty_ = 0;	//!< 表示中の部隊番号

	public Dictionary<string, UnitAsset> unitAssetList { get { return this.unitAssetList_; } set{ this.unitAssetList_ = value; } }
	public UnitOptionAsset unitOptionAsset { get { return this.unitOptionAsset_; } }


	private AllInOneUnitData[][]	units_ = null;
	/// <summary>
	/// Returns null before the decks have loaded, during a reload (units_ is cleared first) or for
	/// an index outside the five decks.
	/// </summary>
	public AllInOneUnitData[] GetDeckUnitData(int _deckIndex)
	{
		AllInOneUnitData[] unitData = null;

		if (units_ != null && 0 <= _deckIndex && _deckIndex < units_.Length) {
			unitData = units_[_deckIndex];
		}

		return unitData;
	}

	/// <summary>
	/// Entry i is true only when the server returned a deck with deckId_ i; false marks a
	/// placeholder deck, and OnObjectCenter uses it to enable or disable the go button.
	/// </summary>
	private bool[] partyData_ = null;
	private UIDragScrollView dragScrollView_ = null;

	private BoxCollider autoFormationButton_ = null;
	private BoxCollider datailChangeButton_ = null;
	private GameObject objTutorial_ = null;

	private CmpFooterMenu	cmpFooter_ = null;

	private bool tutorialFlag_ = false;
	private TutorialScene tutorialScene_ = TutorialScene.Scenario;

	/// <summary>
	/// Releases references, and Clear() on the asset containers, so the loaded sprites are not held
	/// after the scene object is destroyed.
	/// </summary>
	void OnDestroy()
{
        if (this.unitAssetList_ != null)
        {
            this.unitAssetList_.Clear();
            this.unitAssetList_ = null;
        }

        if (this.unitOptionAsset_ != null)
        {
            this.unitOptionAsset_.Clear();
            this.unitOptionAsset_ = null;
        }

		if (this.cmpHuntingParty_ != null) {
			for (int i = 0; i < this.cmpHuntingParty_.Length; ++i) {
				this.cmpHuntingParty_[i] = null;
			}

			this.cmpHuntingParty_ = null;
		}

		if (this.units_ != null) {
			for (int i = 0; i < this.units_.Length; ++i) {
				if (this.units_[i] != null) {
					for (int j = 0; j < this.units_[i].Length; ++j) {
						this.units_[i][j] = null;
					}

					this.units_[i] = null;
				}
			}

			this.units_ = null;
		}

		if (this.partyData_ != null) {
			this.partyData_ = null;
		}
	}
    // Use this for initialization
    void Awake()
    {
        // Hooked in Awake, before Start begins loading, so the centering done in CreateItem
        // already updates the party number, label and arrows.
        this.transform.FindChild("Scroll View/Grid").GetComponent<UICenterOnChild>().onCenter = this.OnObjectCenter;
    }
    // Use this for initialization
    void Start()
    {

		if (this.scrollView_ != null) {
			this.scrollView_.onDragStarted = this.onDragStarted;
		}

        // Loading and the BGM start here only when CheckScreen() is false; LaodStart is public so
        // it can also be called from elsewhere.
        if (CheckScreen() == false)
        {
            LaodStart();

		    cmpBase_.PlaySceneBGM(1.0f);
        }
    }

	void onDragStarted()
	{
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.SWIP), 1.0f);
	}


    /// <summary>
    /// Looks up cmpBase_ by scene path, replacing any serialized value, then starts the load chain
    /// and sets up the arrows and the party counter for five parties.
    /// </summary>
    public void LaodStart(){
		if (this.loadEndFlag_ == false) {
			this.cmpBase_ = GameObject.Find("RootObject/Script").GetComponent<CmpBaseScene>();

			if (this.unitAssetList == null) { 
				this.unitAssetList_ = new Dictionary<string, UnitAsset>();
			}
			CmpTouchManager.SetTouchable(true);
			StartCoroutine (this._LoadAll(true));

			if (this.cmpArrow_) {
				this.cmpArrow_.SetTouchDelegate(new CmpHuntingPartyArrow.ArrowTouchDelegate(this.TapRightArrow), new CmpHuntingPartyArrow.ArrowTouchDelegate(this.TapLeftArrow));
				this.cmpArrow_.SetArrow(nowDrawParty_);
			}
			if (this.cmpNumParty_) {
				this.cmpNumParty_.SetNumMax(5, true);

			}
		}
	}


    /// <summary>
    /// Runs three waits in order: unit list, then decks built from that list, then unit art
    /// together with option assets. Only then does it build panels, apply any parked friend and
    /// decide whether to run the tutorial. _first is passed through to CreateItem.
    /// </summary>
    public IEnumerator _LoadAll(bool _first)
    {
		TraceLogUtility.Log("loadstart");
        if (this.cmpBase_ != null)
            this.cmpBase_.ShowLoadingDialog();
        yield return 0;
		CmpTouchManager.SetTouchable(true);

        // API Load
        {
            int isConnectFin = 0;

            AllInOneUnitData[] allUnits = null;
            StartCoroutine(this._LoadUnitList(delegate(AllInOneUnitData[] _units)
            {
                allUnits = _units;
                isConnectFin++;
            }));

			// Yields one frame at a time until the callback raises the counter to 1; after a
			// failed request the retry coroutine started from the error dialog delivers the result
			// instead.
			while (0 < 1- isConnectFin) {
                yield return 0;
			}

			isConnectFin = 0;
			// Cleared before the deck request so GetDeckUnitData returns null while a reload is in
			// flight.
			this.units_ = null;
			int[] friendIndex = null;
			StartCoroutine(this._LoadUnitParty (delegate(AllInOneUnitData[][] _units, int[] _friendIndex) {
				this.units_ = _units;
				friendIndex = _friendIndex;
				isConnectFin++;
			}, allUnits));

			while (0 < 1- isConnectFin) {
                yield return 0;
			}

			isConnectFin = 0;
            this.LoadUnitAssets(delegate() {
                isConnectFin++;
                }, 
				this.units_
            );


            UnitOptionAsset.Load(delegate(UnitOptionAsset _data){
                this.unitOptionAsset_ = _data;
                isConnectFin++;
                } , true);
            

            // Two callbacks feed the same counter here, the unit assets and UnitOptionAsset.Load,
            // so the wait ends only when both have reported (counter 2), in either order.
            while (0 < 2 - isConnectFin) {
                yield return 0;
            }

			this.CreateItem(_first, this.units_, friendIndex);


            yield return 0;
        }

		this.loadEndFlag_ = true;

		if (this.unitPartyFinished_ != null) {
			this.unitPartyFinished_ ();
		}

        // CreateItem has run by now, so AllPartySetFriend has panels to send the parked friend to.
        if (this.temporaryFriendFlag_) {
            this.SetFriendData (this.temporaryFriend_);
        }

        yield return 0;

		bool tutorialUnitSet = false;

		IntentManager manager = Singleton<IntentManager>.instance;
		// TapFomationButton and the End2 tutorial step write TutorialFlag to this intent;
		// TutorialUnitSet chooses the second scenario. A missing intent is created empty, and both
		// flags then stay false.
		IntentManager.Intent intent = manager.getIntent ("HuntingFormation");
		if (intent == null) {
			intent = new IntentManager.Intent ();
			manager.putIntent ("HuntingFormation", intent);
			intent = manager.getIntent ("HuntingFormation");
		} else {
			this.tutorialFlag_ = intent.getBool ("TutorialFlag", false);
			tutorialUnitSet = intent.getBool ("TutorialUnitSet", false);
		}

        // チュートリアル途中であればチュートリアル開始
        if(Singleton<UserDataManager>.instance.IsTutorial() == true &&
            Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_ResourceFormation)
        {
            // The user's tutorial state at the resource formation step forces the tutorial even
            // when the intent carries no flag.
            this.tutorialFlag_ = true;
		}

		if (this.tutorialFlag_) {
			this.StartTutorial (tutorialUnitSet);
		}

        if (this.cmpBase_ != null)
            this.cmpBase_.DismissLoadingDialgog(null);

	}

    /// <summary>
    /// On success it parses the units and hands them to _load. On failure it closes the loading
    /// dialog and ends without calling _load. If the user presses the positive button, a fresh
    /// coroutine retries with the same callback and reopens the dialog.
    /// </summary>
    IEnumerator _LoadUnitList(UnitListLoadedDelegate _load)
    {
        bool res = false;
        bool isError = false;
        AllInOneUnitData[] allUnits = null;

        Singleton<API.Connector>.instance.GetUnitList_server(delegate(API.Response _res){
            if (_res.isSuccess())
            {
                TraceLogUtility.Log("GetUnitList:ok");

                allUnits = AllInOneUnitData.Parse(_res.ReadUnits(true));
                
                res = true;
            }
            else
            {
                if (this.cmpBase_ != null)
            		this.cmpBase_.DismissLoadingDialgog(null);
                res = true;
                isError = true;
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type){
            		if(_type == Dialog.DialogButtonType.Positive)
            		{
            			if (this.cmpBase_ != null)
            				this.cmpBase_.ShowLoadingDialog();
            			StartCoroutine(this._LoadUnitList(_load));
            		}
            	}, false);
                
            }
        });

        while (!res)
        {
            yield return 0;
        }

        if (isError)
        {
            // エラーの時は プログレスバーを終了させず次処理を行わない
            yield break;
        }

        _load(allUnits);
    }

	/// <summary>
	/// Builds exactly five deck slots from the server response. On failure res stays false, so this
	/// instance keeps yielding, and the retry started from the error dialog delivers the result
	/// through the same _load.
	/// </summary>
	IEnumerator _LoadUnitParty(UnitPartyLoadedDelegate _load, AllInOneUnitData[] _allUnit)
	{
		bool	res = false;
		AllInOneUnitData[][] units = null;
		int[] friendIndex = null;

		Singleton<API.Connector>.instance.GetHuntingParty_server(delegate(API.Response _res){
			if(_res.isSuccess())
			{

				API.DeckData[] deckData = _res.ReadDeck(_allUnit);
				// Example: if the server returns decks with deckId_ 0 and 2, slots 0 and 2 take
				// the server units and slots 1, 3 and 4 take GetFirstDeck(). partyData_ becomes
				// true, false, true, false, false, and friendIndex is -1 for slots 1, 3 and 4.
				units = new AllInOneUnitData[5][];
				friendIndex = new int[5];
				partyData_ = new bool[5];


				for (int i = 0; i < units.Length; ++i) {
					API.DeckData targetData = null;
					// Takes the first non-null deck whose deckId_ equals the slot index; later
					// duplicates with the same id are ignored.
					for (int j = 0; j < deckData.Length; ++j) {
						if (deckData[j] == null) {
							continue;
						}
						if (deckData[j].deckId_ != i) {
							continue;
						}
						targetData = deckData[j];
						break;
					}


					if (targetData != null) {
						units[i] = targetData.allInOneUnits_;
						partyData_[i] = true;
					} else {
						units[i] = CmpHomeScene.GetFirstDeck ();
						partyData_[i] = false;
					}
					friendIndex[i] = -1;
					if (targetData != null) {
						friendIndex[i] = targetData.friendIndex_;
					}
				}
				
				res = true;
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type){
					if(_type == Dialog.DialogButtonType.Positive)
					{
						StartCoroutine(this._LoadUnitParty(_load, _allUnit));
					}
				}, false);
			}
		});

		while (!res)
		{
			yield return 0;
		}

		_load(units, friendIndex);

	}

	/// <summary>
	/// Starts the asset load only while the grid has no party panels, which is why DeleteItem waits
	/// a frame after destroying them before reloading.
	/// </summary>
	void LoadUnitAssets(LoadEnd _loded, AllInOneUnitData[][] _units)
	{
		CmpHuntingParty[] cmpItem_ = this.gridCenter_.GetComponentsInChildren<CmpHuntingParty> ();
		if (cmpItem_.Length == 0)
		{
			StartCoroutine(this._LoadUnitAssets(_loded, _units));
		}
	}

	/// <summary>
	/// Loads the decks' unit images one at a time, waiting for each callback before the next
	/// request, and skips empty slots and names already cached. _loded runs once after every deck
	/// has been walked.
	/// </summary>
	IEnumerator _LoadUnitAssets(LoadEnd _loded, AllInOneUnitData[][] _units)
	{
        yield return 0;

        int i = 0;
        while (i < _units.Length)
        {
            int j = 0;


            for (; j < _units[i].Length; ++j)
            {
                bool ret = false;

                if (_units[i][j] == null)
                {
                    continue;
                }

                string imgName_ = _units[i][j].master_.imgName_;
                if (this.unitAssetList_.ContainsKey(imgName_))
                {
                    continue;
                }

                UnitAsset.Load(imgName_, delegate(UnitAsset _data)
                {
                    if (_data.isSuccess())
                    {
                        _data.ReadIconSprite();
						_data.ReadLeftSprite();
						_data.CloseBundle();
                        ret = true;
                    }
                    // Failed loads are stored too, so a failing name is not requested again and
                    // the ContainsKey check still catches repeats.
                    this.unitAssetList_.Add(imgName_, _data);
                    ret = true;
                });

                while (!ret)
                {
                    yield return 0;
                }
            }

            i++;
        }

        _loded();
    }

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the one-frame wait lets the reload find an
	/// empty grid. The cmpHuntingParty_ array is kept and refilled by CreateItem.
	/// </summary>
	public IEnumerator DeleteItem()
	{
		for (int i = 0; i < this.cmpHuntingParty_.Length; ++i) {
			GameObject.Destroy (this.cmpHuntingParty_ [i].gameObject);
		}
		yield return null;

		// ユニットの情報更新
		this.PartyUpData();
	}
	// フォーメーション編集から戻ってきた時
	public void PartyUpData(){

        StartCoroutine(this._LoadAll(false));
	}
	/// <summary>
	/// Reuses cmpHuntingParty_ when it exists. Each panel is placed at cellWidth × index and named
	/// by index; for index 3 that is x = 3 × cellWidth and the name "PartyUnit3". OnObjectCenter
	/// and GetHuntingPartyItem rely on that name.
	/// </summary>
	public void CreateItem(bool _first, AllInOneUnitData[][] _units, int[] _friendIndex)
	{
		if (this.cmpHuntingParty_ == null) {
			this.cmpHuntingParty_ = new CmpHuntingParty[_units.Length];
		}

		for (int index = 0; index < _units.Length; ++index) {
			GameObject add_go = NGUITools.AddChild (this.gridCenter_.gameObject, this.objParty_);
			add_go.transform.localPosition = new Vector3 (this.gridCenter_.gameObject.GetComponent<UIGrid> ().cellWidth * index, 0.0f, 0.0f);
			add_go.name = this.PARTY_OBJECT_NAME + index.ToString();

			CmpHuntingParty comp = add_go.GetComponent<CmpHuntingParty> ();
			comp.CreateParty (_units[index], this, _friendIndex[index]);

			this.cmpHuntingParty_[index] = comp;
		}
        

        if (CheckScreen())
        {
            CommonExtensions.Destroy(this.transform.FindChild("draggable").GetComponent<UIEventTrigger>());
        }
        // Centers on the last party saved in SaveData; SetFirstDrawParty turns any stored value
        // outside 0–4 into 0.
        this.SetFirstDrawParty(GetPartyNumber(SaveData.SD_INT.last_use_unit_party_num));

		TraceLogUtility.Log("UnitParty:LoadEnd");
	}


	//!< グリッドが中心に来たら
	public void OnObjectCenter(GameObject obj)
	{
		int indexNumber = 0;
		// Strips the name prefix, for example "PartyUnit3" gives 3. If parsing fails, TryParse
		// leaves indexNumber at 0.
		int.TryParse(obj.name.Remove(0, this.PARTY_OBJECT_NAME.Length), out indexNumber);

		this.cmpNumParty_.ChangeDrawNumParty(indexNumber);

		this.nowDrawParty_ = indexNumber;
        if (CheckScreen())
        {
            // The go button only accepts taps on decks that came from the server, and it is greyed
            // out for placeholder decks.
            collider_goHunting_.enabled = partyData_[nowDrawParty_];
            if (!collider_goHunting_.enabled) {
                sprite_goHunting_.color = Color.gray;
            } else {
                sprite_goHunting_.color = Color.white;
            }
        }

        if (this.label_partyNumber_)
            this.label_partyNumber_.text = string.Format(this.PARTY_NUMBER_TEXT, this.nowDrawParty_ + 1);

		this.cmpArrow_.SetArrow(this.nowDrawParty_);
	}


	public void SetFirstDrawParty(int _partyNumber)
	{
		// Values outside 0–4 fall back to the first party, so both 7 and -1 become 0.
		if (0 > _partyNumber || 5 <= _partyNumber) {
			_partyNumber = 0;
		}

		CmpHuntingParty partyItem = this.GetHuntingPartyItem (_partyNumber);
		if (partyItem != null) {
			// The spring strength is raised only for this initial centering and then set back to
			// 8, which arrow taps and swipes use afterwards.
			this.gridCenter_.springStrength = 1280.0f;
            gridCenter_.CenterOn(partyItem.transform);
			this.gridCenter_.springStrength = 8.0f;
		}
	}
	//! フレンド交換機能
	public void SetFriendData(AllInOneUnitData _friendData)
	{
		// Before loading ends, the friend is parked. A null friend is sent to every panel
		// directly. Otherwise the friend's image is loaded if needed, and the friend is applied
		// only if that load succeeds.
		if (this.loadEndFlag_ == false) {
			this.temporaryFriendFlag_ = true;
			this.temporaryFriend_ = _friendData;
		} else {
			if (_friendData == null) {
				this.AllPartySetFriend (_friendData);
			} else {
				string imageName = _friendData.master_.imgName_;
				if (this.unitAssetList_.ContainsKey (imageName) == false) {
					UnitAsset.Load(imageName, delegate(UnitAsset _data) {
						if( _data.isSuccess() ) {
							_data.ReadIconSprite();
							_data.ReadLeftSprite();
							_data.CloseBundle();

							this.unitAssetList_.Add(imageName, _data);

							this.AllPartySetFriend(_friendData);

						} 
					});
				} else {
					this.AllPartySetFriend (_friendData);
				}
			}
		}
	}

	//! 全パーティにフレンドデータを送る
	void AllPartySetFriend(AllInOneUnitData _friendData)
	{
		// Needs cmpHuntingParty_ filled by CreateItem, which is why SetFriendData parks friends
		// until loadEndFlag_ is set.
		foreach (CmpHuntingParty i in this.cmpHuntingParty_) {
			i.SetFriendData (_friendData);
		}

	}

	public void SetDrawPartyNumberVisible(bool _isDraw)
	{
		if (this.objPartyNumberParent_) {
			this.objPartyNumberParent_.gameObject.SetActive (_isDraw);	
		}

		if (_isDraw && this.label_partyNumber_) {
			this.label_partyNumber_.text = string.Format (this.PARTY_NUMBER_TEXT, this.nowDrawParty_ + 1);
		}
	}




	/// <summary>
	/// Looks up the UI parts the tutorial locks by their hierarchy paths and turns off arrow
	/// touches; _second starts from Scenario2 rather than Scenario.
	/// </summary>
	public void StartTutorial(bool _second = false)
	{
		this.tutorialFlag_ = true;

		this.dragScrollView_ = this.transform.Find ("draggable").GetComponent<UIDragScrollView> ();
		this.autoFormationButton_ = this.transform.Find ("Party/ButtonPanel/AutoFormationButton").GetComponent<BoxCollider> ();
		this.datailChangeButton_ = this.transform.Find ("Party/ButtonPanel/DrawChangeButton").GetComponent<BoxCollider> ();
		this.objTutorial_ = this.transform.Find ("Party/TutorialPanel").gameObject;
		this.cmpFooter_ = GameObject.Find ("UI Root").GetComponentInChildren<CmpFooterMenu> ();

		this.cmpArrow_.SetEnabledArrowTouch (false);

		this.tutorialScene_ = _second ? TutorialScene.Scenario2 : TutorialScene.Scenario;

		this.SetTutorialScene ();
	}
	//! チュートリアルシナリオ再生
	void CreateTutorialAdv()
	{
		// Each scenario plays its own adventure; when it ends, the callback moves tutorialScene_
		// forward by one and dispatches again.
		string adventureId = "9040";
		if (this.tutorialScene_ == TutorialScene.Scenario2) {
			adventureId = "9042";
		}
        CmpAdventureMain adv = AdventureCall.CallAdventure(GameObject.Find("UI Root"), adventureId, cmpBase_);

		adv.endDelegate_ = delegate
		{
			this.tutorialScene_ += 1;
			this.SetTutorialScene ();
			
		};
	}

	void SetTutorialScene()
	{
		switch (this.tutorialScene_) {
		case TutorialScene.Scenario:
			this.CreateTutorialAdv();
			break;
		// Locks dragging and the auto-formation and display-change buttons and shows the tutorial
		// panel. TapUpParty already ignores taps while tutorialFlag_ is set.
		case TutorialScene.FormationTap:
			this.dragScrollView_.enabled = false;
			this.autoFormationButton_.enabled = false;
			this.datailChangeButton_.enabled = false;
			this.objTutorial_.SetActive (true);
			break;
		case TutorialScene.End:
			this.dragScrollView_.enabled = true;
			this.autoFormationButton_.enabled = true;
			this.datailChangeButton_.enabled = true;
			this.objTutorial_.SetActive (false);
			break;
		case TutorialScene.Scenario2:
			this.CreateTutorialAdv();
			break;
		// Clears both intent flags so a later visit does not restart the tutorial, then hands over
		// to the base scene's next tutorial step.
		case TutorialScene.End2:
            IntentManager manager = Singleton<IntentManager>.instance;
            IntentManager.Intent unitPartyIntetnt = manager.getIntent("HuntingFormation");
            if (unitPartyIntetnt == null) {
                unitPartyIntetnt = new IntentManager.Intent();
                manager.putIntent("HuntingFormation", unitPartyIntetnt);
                unitPartyIntetnt = manager.getIntent("HuntingFormation");
            }
            unitPartyIntetnt.putBool("TutorialUnitSet", false);
            unitPartyIntetnt.putBool("TutorialFlag", false);
            this.cmpBase_.TutorialNextScene();
			break;
		}
	}

	/// <summary>
	/// Passes the display-change tap to every panel so all parties switch together.
	/// </summary>
	public void TapDrawChangeButton()
	{
		foreach (CmpHuntingParty i in this.cmpHuntingParty_) {
			i.HuntingDrawChange ();
		}
	}

	/// <summary>
	/// Saves the shown party and the tutorial flag in the intent and stores the last used party
	/// number before loading the formation scene; _LoadAll reads TutorialFlag from this intent.
	/// </summary>
	public void TapFomationButton()
	{
        IntentManager.Intent intent = Singleton<IntentManager>.instance.getIntent("HuntingFormation");
        if (intent == null) {
            intent = new IntentManager.Intent();
            Singleton<IntentManager>.instance.putIntent("HuntingFormation", intent);
            intent = Singleton<IntentManager>.instance.getIntent("HuntingFormation");
        }
        intent.putInt("PartyNumber", this.nowDrawParty_);

		intent.putBool ("TutorialFlag", this.tutorialFlag_);

		this.SetUnitPartyNumber ();

        Singleton<FadeManager>.instance.LoadLevel("HuntingPartyFormationScene");
	}

	public Vector3 tapPosition_ = new Vector3();
	public void TapDownParty()
	{
		this.tapPosition_ = Camera.main.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1.0f) );
	}
	public void TapUpParty()
	{
		if (this.tutorialFlag_ == false) {
			Vector3 upPos = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 1.0f));
			// A press and release less than 0.3 world units apart counts as a tap; anything longer
			// is treated as a drag and ignored.
			if (Vector3.Distance (this.tapPosition_, upPos) < 0.3f) {
				this.TapFomationButton ();
			}
		}
	}

	#region Arrow

	public void TapRightArrow()
	{
		// At the last party the lookup for "PartyUnit5" finds nothing, so the arrows stop at the
		// ends instead of wrapping.
		CmpHuntingParty nextHunting = GetHuntingPartyItem (this.nowDrawParty_ + 1);
		if (nextHunting != null) {
			this.gridCenter_.CenterOn (nextHunting.transform);
		}
	}

	public void TapLeftArrow()
	{
		CmpHuntingParty nextHunting = GetHuntingPartyItem (this.nowDrawParty_ - 1);
		if (nextHunting != null) {
			this.gridCenter_.CenterOn (nextHunting.transform);
		}
	}
	#endregion Arrow

	/// <summary>
	/// Matches by GameObject name rather than array slot and skips null entries; returns null
	/// before CreateItem has run or for an unknown index.
	/// </summary>
	public CmpHuntingParty GetHuntingPartyItem(int _partyIndex)
	{
		if (this.cmpHuntingParty_ != null) {
			foreach (CmpHuntingParty i in this.cmpHuntingParty_) {
				if (i == null) {
					continue;
				}
				if (i.name == this.PARTY_OBJECT_NAME + _partyIndex.ToString ()) {
					return i;
				}
			}		
		}
		return null;
	}

	/// <summary>
	/// Records the party as the last used one, then passes its index to the base class's go
	/// callback.
	/// </summary>
	public void TapGoButton()
	{
		this.SetUnitPartyNumber ();

		this.goButton_delegate_ (this.nowDrawParty_);
	}

	public void SetUnitPartyNumber()
	{
		this.SetPartyNumber (SaveData.SD_INT.last_use_unit_party_num, this.nowDrawParty_);
	}
}
