/*
 * Runs the hunting party formation screen. _Start reads the tutorial flag from the
 * "HuntingFormation" intent and starts _FirstConnection, which loads the owned units, their images
 * and the server decks in turn, picks the deck named by the intent's PartyNumber, then builds the
 * unit list and the left formation grid. Exchange, NewParyUnit and the release taps write into
 * units_Copy_ and friendPartyIndex_Copy_, then call Renewal to redraw both views. The OK tap runs
 * _SaveFormation, which checks the party, sends it and returns to HuntingPartyScene. A tutorial
 * mode steps through TutorialScene as the player acts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpHuntingPartyFormationSceneMain : CmpBaseScene
{
    /// <summary>
    /// Each advance adds one to the current value, so the declared order is the order the tutorial
    /// steps run.
    /// </summary>
    private enum TutorialScene
    {
        Scenario0,
        UnitSet,
        Enter,
        End
    }
    public delegate void UnitListLoadedDelegate(AllInOneUnitData[] _units);
    public delegate void UnitLoadedDelegate();

    /// <summary>
    /// partyId_ of the owned unit the tutorial points at. SetTutorialNotFormationUnit chooses it,
    /// and it stays 0 when every owned unit is already placed.
    /// </summary>
    private int tutorial_selectItemIndex;
    public static readonly int tutorial_setItemIndex = 5;
    public CmpFooterMenu cmpFooter_;
    public CmpUnitScrollView unitScrollView_;
    public GameObject objLeft_;
    public GameObject objNowSelect_;
    public CmpHuntingPartyFormationWindow window_;
    public UI2DSprite getUnitSprite_;
    /// <summary>
    /// deckId_ of the party being edited; nowPartyIndex_ is that deck's position in the server list
    /// and stays 0 when no deck matches.
    /// </summary>
    private int nowParty_;
    private int nowPartyIndex_;
    private CmpHuntingPartyUnitFormationAll unitAll_;
    private AllInOneUnitData[] units_;
    /// <summary>
    /// Working formation that every edit writes to; after _FirstConnection it refers to the same
    /// array as units_.
    /// </summary>
    private AllInOneUnitData[] units_Copy_;
    private AllInOneUnitData[] myUnits_;
    private int friendPartyIndex_;
    /// <summary>
    /// Slot of the friend unit in the working formation; Exchange moves it along with swaps.
    /// </summary>
    private int friendPartyIndex_Copy_;
    private GameObject selectMyObj_;
    /// <summary>
    /// Seconds since the picked-unit sprite started growing; getUnitSize_ stays true while that
    /// runs.
    /// </summary>
    private float actionStartTime_;
    private bool getUnitSize_;
    /// <summary>
    /// Unit assets keyed by image name, filled once per distinct name by _LoadUnitAssets and passed
    /// to the formation grid.
    /// </summary>
    private Dictionary<string, UnitAsset> unitAssetList_;
    /// <summary>
    /// Selected formation slot, or -1 for none; values below 9 are grid slots.
    /// </summary>
    private int nowSelect_;
    public BoxCollider[] tutorialOffButton_;
    private BoxCollider okButton_;
    private UIDragScrollView dragScrollView_;
    private CmpMoveCursorOnlyEffect cmpHand_tutorial_;
    private GameObject objTutorial_myUnitFrame_;
    public GameObject objTutorial_;
    private GameObject objTutorial_UnitSet_;
    private GameObject objTutorial_Enter_;
    private bool tutorialFlag_;
    private CmpHuntingPartyFormationSceneMain.TutorialScene tutorialScene_;

    public int nowSelect
    {
        get
        {
            return this.nowSelect_;
        }
        set
        {
            this.nowSelect_ = value;
        }
    }

    public AllInOneUnitData[] units_Copy
    {
        get
        {
            return this.units_Copy_;
        }
        set
        {
            this.units_Copy_ = value;
        }
    }

    public int friendPartyIndex_Copy
    {
        get
        {
            return this.friendPartyIndex_Copy_;
        }
        set
        {
            this.friendPartyIndex_Copy_ = value;
        }
    }

    public GameObject selectMyObj
    {
        get
        {
            return this.selectMyObj_;
        }
        set
        {
            this.selectMyObj_ = value;
        }
    }

    public UI2DSprite getUnitSprite
    {
        get
        {
            return this.getUnitSprite_;
        }
        set
        {
            this.getUnitSprite_ = value;
        }
    }

    public bool tutorialFlag
    {
        get
        {
            return this.tutorialFlag_;
        }
    }

    public override void _Awake()
    {
    }

    public override void _OnDestroy()
    {
        if (this.unitAssetList_ != null)
        {
            this.unitAssetList_.Clear();
            this.unitAssetList_ = null;
        }
    }

    public override void _Start()
    {
        // The footer's OK and back buttons are wired to this scene before anything loads.
        this.cmpFooter_.SetFormationFooter(new CmpFooterMenu.TapDelegate(this.TapOkButton), new CmpFooterMenu.TapDelegate(this.TapBackButton));
        this.getUnitSize_ = false;
        // Starting at -1 makes TapReleaseButton do nothing until a slot is selected.
        this.nowSelect_ = -1;
        this.unitAll_ = this.objLeft_.GetComponent<CmpHuntingPartyUnitFormationAll>();
        this.unitAssetList_ = new Dictionary<string, UnitAsset>();
        CmpTouchManager.SetTouchable(true);
        IntentManager instance = Singleton<IntentManager>.instance;
        // An intent is created and stored when none exists, so later reads of "HuntingFormation"
        // find one. The tutorial flag is read only from an intent that already existed.
        IntentManager.Intent intent = instance.getIntent("HuntingFormation");
        if (intent == null)
        {
            intent = new IntentManager.Intent();
            instance.putIntent("HuntingFormation", intent);
            instance.getIntent("HuntingFormation");
        }
        else
        {
            this.tutorialFlag_ = intent.getBool("TutorialFlag", false);
        }
        base.StartCoroutine(this._FirstConnection());
    }

    /// <summary>
    /// Three waits share isConnectFin. The first is the unit list. The second is the deck request:
    /// on success it loads all unit assets first and only then reads the decks. The third is the
    /// scroll view's ScrollSeted callback. On a deck error this run stops, and the dialog's
    /// positive button starts a new run from the top.
    /// </summary>
    private IEnumerator _FirstConnection()
    {
        base.ShowLoadingDialog();
        yield return 0;
        bool isConnectFin = false;
        bool error = false;
        this.myUnits_ = null;
        base.StartCoroutine(this._LoadUnitList(delegate(AllInOneUnitData[] _units)
        {
            this.myUnits_ = _units;
            isConnectFin = true;
        }));
        while (!isConnectFin)
        {
            yield return 0;
        }
        isConnectFin = false;
        // ReadDeck runs inside the asset-load callback, so decks are read only after all assets
        // are loaded and with myUnits_ already set.
        API.DeckData[] deck = null;
        Singleton<API.Connector>.instance.GetHuntingParty_server(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                this.LoadUnitAssets(delegate
                {
                    deck = _res.ReadDeck(this.myUnits_);
                    isConnectFin = true;
                });
                return;
            }
            isConnectFin = true;
            error = true;
            TraceLogUtility.Log("GetHuntingParty: error");
            Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
            {
                if (_type == Dialog.DialogButtonType.Positive)
                {
                    base.ShowLoadingDialog();
                    base.StartCoroutine(this._FirstConnection());
                }
            }, false);
        });
        while (!isConnectFin)
        {
            yield return 0;
        }
        // An error ends this run here; any retry is a separate coroutine started by the dialog.
        if (error)
        {
            yield break;
        }
        isConnectFin = false;
        this.nowParty_ = 0;
        this.nowPartyIndex_ = 0;
        IntentManager manager = Singleton<IntentManager>.instance;
        IntentManager.Intent intent = manager.getIntent("HuntingFormation");
        if (intent == null)
        {
            intent = new IntentManager.Intent();
            manager.putIntent("HuntingFormation", intent);
            intent = manager.getIntent("HuntingFormation");
        }
        // The party to edit comes from the intent (default 0) and is matched against each deck's
        // deckId_. With no match, nowPartyIndex_ stays 0 and units_ is filled by the first-deck
        // builder.
        this.nowParty_ = intent.getInt("PartyNumber", 0);
        API.DeckData oneDeck = null;
        if (deck != null)
        {
            for (int j = 0; j < deck.Length; j++)
            {
                if (deck[j] != null && deck[j].deckId_ == this.nowParty_)
                {
                    oneDeck = deck[j];
                    this.nowPartyIndex_ = j;
                    break;
                }
            }
        }
        // The friend slot defaults to 5 when no deck matched.
        this.friendPartyIndex_ = 5;
        if (oneDeck != null)
        {
            this.friendPartyIndex_ = oneDeck.friendIndex_;
        }
        this.friendPartyIndex_Copy_ = this.friendPartyIndex_;
        if (oneDeck != null)
        {
            this.units_ = oneDeck.allInOneUnits_;
        }
        else
        {
            this.units_ = CmpHomeScene.GetFirstDeck(this.myUnits_);
        }
        // Only the reference is copied, so slot writes through units_Copy_ also show in units_.
        this.units_Copy_ = this.units_;
        // In tutorial mode the target unit is chosen before the list is built, and its master id
        // selects the list's first right-hand toggle.
        if (this.tutorialFlag_)
        {
            this.SetTutorialNotFormationUnit();
            this.unitScrollView_.SetFirstRightToggle(this.unitScrollView_.GetUnitSpeSwitch(this.GetUnitMaterId(this.tutorial_selectItemIndex)));
        }
        // Collects each server deck's units for SetDrawState; with no decks the array is empty.
        AllInOneUnitData[][] formation = new AllInOneUnitData[(deck != null) ? deck.Length : 0][];
        for (int i = 0; i < formation.Length; i++)
        {
            formation[i] = deck[i].allInOneUnits_;
        }
        this.unitScrollView_.SetSortSaveName(SaveData.SD_STR.filter_unitlist_hparty);
        this.unitScrollView_.MakeList(this.myUnits_, false);
        this.unitScrollView_.SetDrawState(true, formation, true);
        // Closing the sort UI redraws through Renewal.
        this.unitScrollView_.sortClosedDelegate_ = new CmpUnitScrollView.LoadEnd(this.Renewal);
        // The left grid is built only after the scroll view reports it is set, from units_ and the
        // friend slot. This callback releases the last wait.
        this.unitScrollView_.ScrollSeted = delegate
        {
            this.unitAll_.startX_ = -465f;
            this.unitAll_.startY_ = 159f;
            this.unitAll_.cellX_ = 115f;
            this.unitAll_.cellY_ = 115f;
            this.unitAll_.tapFlag_ = true;
            this.unitAll_.CreateUnit(this.units_, this.friendPartyIndex_Copy_, this.unitAssetList_, this.unitScrollView_.GetUnitOptionAsset());
            this.unitAll_.Renewal();
            this.unitAll_.SetNumUnit();
            isConnectFin = true;
        };
        while (!isConnectFin)
        {
            yield return 0;
        }
        // The tutorial starts only after everything is built and before the loading dialog closes.
        if (this.tutorialFlag_)
        {
            this.StartTutorial();
        }
        yield return 0;
        base.DismissLoadingDialgog(null);
    }

    /// <summary>
    /// Calls _load only on success. On failure, the dialog's positive button restarts this
    /// coroutine with the same callback, so a caller waiting on _load keeps waiting until a retry
    /// succeeds.
    /// </summary>
    private IEnumerator _LoadUnitList(CmpHuntingPartyFormationSceneMain.UnitListLoadedDelegate _load)
    {
        AllInOneUnitData[] allUnits = null;
        yield return 0;
        Singleton<API.Connector>.instance.GetUnitList_server(delegate(API.Response _res)
        {
            if (_res.isSuccess())
            {
                TraceLogUtility.Log("GetUnitList:ok");
                allUnits = AllInOneUnitData.Parse(_res.ReadUnits(true));
                _load(allUnits);
            }
            else
            {
                if (_res.resultInfo_ != null)
                {
                    TraceLogUtility.Log("GetUnitList:error/" + _res.resultInfo_.err_code_);
                }
                else
                {
                    TraceLogUtility.Log("GetUnitList:error/connect shout down");
                }
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        base.ShowLoadingDialog();
                        base.StartCoroutine(this._LoadUnitList(_load));
                    }
                }, false);
            }
        });
    }

    private void LoadUnitAssets(CmpHuntingPartyFormationSceneMain.UnitLoadedDelegate _loded)
    {
        base.StartCoroutine(this._LoadUnitAssets(_loded));
    }

    /// <summary>
    /// Loads each distinct image name once, one at a time, waiting for each callback before the
    /// next. A failed load is still stored under its name, so it is not requested again. _loded
    /// runs after the last unit, and also at once when myUnits_ is empty.
    /// </summary>
    private IEnumerator _LoadUnitAssets(CmpHuntingPartyFormationSceneMain.UnitLoadedDelegate _loded)
    {
        yield return 0;
        bool ret;
        string imgName;
        for (int i = 0; i < this.myUnits_.Length; i++)
        {
            ret = false;
            imgName = this.myUnits_[i].master_.imgName_;
            if (!this.unitAssetList_.ContainsKey(imgName))
            {
                UnitAsset.Load(imgName, delegate(UnitAsset _data)
                {
                    if (_data.isSuccess())
                    {
                        // On success the front and left sprites are read before the bundle is
                        // closed.
                        _data.ReadFrontSprite();
                        _data.ReadLeftSprite();
                        _data.CloseBundle();
                    }
                    this.unitAssetList_.Add(imgName, _data);
                    ret = true;
                });
                while (!ret)
                {
                    yield return 0;
                }
            }
        }
        _loded();
        yield break;
    }

    private GameObject GetDataSearchId(int _number)
    {
        for (int i = 0; i < this.myUnits_.Length; i++)
        {
        }
        return null;
    }

    /// <summary>
    /// Grows the picked-unit sprite from scale 1 to 1.4 over 0.08 seconds. The scale uses the time
    /// before this frame's delta is added, so with 0.03 s frames the scales are 1, 1.15 and 1.3,
    /// and then the animation stops.
    /// </summary>
    public override void _Update()
    {
        if (this.getUnitSize_)
        {
            float scale = Mathf.Lerp(1f, 1.4f, this.actionStartTime_ / 0.08f);
            Transform spriteTransform = this.getUnitSprite_.transform;
            Vector3 localScale = new Vector3(scale, scale, 1f);
            spriteTransform.localScale = localScale;
            this.actionStartTime_ += Time.deltaTime;
            if (this.actionStartTime_ >= 0.08f)
            {
                this.getUnitSize_ = false;
            }
        }
    }

    /// <summary>
    /// Swaps the units in two slots, with -1 standing for an empty source. Exchange(-1, 3) reads
    /// null and writes it into slot 3, which removes that unit, and the write to -1 is ignored. A
    /// removal plays the cancel sound and a two-slot swap plays the setup sound; nothing plays when
    /// _num2 is -1.
    /// </summary>
    public void Exchange(int _num1, int _num2)
    {
        if (_num1 == -1 && _num2 != -1)
        {
            Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.CANCEL_CLOSE), 1f);
        }
        else if (_num1 != -1 && _num2 != -1)
        {
            Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.SETUP), 1f);
        }
        AllInOneUnitData unitData1 = this.GetMyUnitData(_num1);
        AllInOneUnitData unitData2 = this.GetMyUnitData(_num2);
        // The friend index follows its unit: with the friend at slot 2, Exchange(2, 4) swaps the
        // units and sets friendPartyIndex_Copy_ to 4.
        if (_num1 == this.friendPartyIndex_Copy_ || _num2 == this.friendPartyIndex_Copy_)
        {
            AllInOneUnitData temp = unitData1;
            unitData1 = unitData2;
            unitData2 = temp;
            this.SetMyUnitData(_num1, unitData1);
            this.SetMyUnitData(_num2, unitData2);
            if (_num1 == this.friendPartyIndex_Copy_)
            {
                this.friendPartyIndex_Copy_ = _num2;
            }
            else
            {
                this.friendPartyIndex_Copy_ = _num1;
            }
        }
        else
        {
            AllInOneUnitData temp = unitData1;
            unitData1 = unitData2;
            unitData2 = temp;
            this.SetMyUnitData(_num1, unitData1);
            this.SetMyUnitData(_num2, unitData2);
        }
        this.Renewal();
    }

    /// <summary>
    /// Redraws the left grid from the working copy and friend slot, then refreshes the scroll
    /// view's marks for the edited deck. Exchange and NewParyUnit both finish here.
    /// </summary>
    public void Renewal()
    {
        this.unitAll_.SetUnit(this.units_Copy_, this.friendPartyIndex_Copy_);
        this.unitAll_.SetUnitReleaseButton();
        this.unitAll_.Renewal();
        this.unitAll_.SetNumUnit();
        this.unitScrollView_.DrawStateUnitItem_Formation(this.nowPartyIndex_, this.units_Copy_);
        this.unitScrollView_.AllUnitDrawState();
    }

    /// <summary>
    /// Puts the unit of the list item held in selectMyObj into slot _numPartyUnit, replacing what
    /// was there, and hides the selection marker. selectMyObj must be set first. During the UnitSet
    /// or Enter tutorial step this advances the tutorial one step.
    /// </summary>
    public void NewParyUnit(int _numPartyUnit, int _numMyUnit)
    {
        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.SETUP), 1f);
        AllInOneUnitData myUnitData = this.GetMyUnitData(_numPartyUnit);
        CmpUnitItem unitItem = this.selectMyObj.GetComponent<CmpUnitItem>();
        myUnitData = unitItem.data_;
        this.objNowSelect_.SetActive(false);
        this.SetMyUnitData(_numPartyUnit, myUnitData);
        this.Renewal();
        if (this.NotTouchTutorial())
        {
            this.tutorialScene_ = (CmpHuntingPartyFormationSceneMain.TutorialScene)(this.tutorialScene_ + 1);
            this.SetTutorialScene();
        }
    }

    /// <summary>
    /// -1 means no slot and gives null; any other value indexes units_Copy_ directly.
    /// </summary>
    private AllInOneUnitData GetMyUnitData(int _placeNumber)
    {
        if (_placeNumber == -1)
        {
            return null;
        }
        return this.units_Copy_[_placeNumber];
    }

    /// <summary>
    /// Writes to -1 are dropped, which lets Exchange treat -1 as an empty source.
    /// </summary>
    private void SetMyUnitData(int _placeNumber, AllInOneUnitData _data)
    {
        if (_placeNumber != -1)
        {
            this.units_Copy_[_placeNumber] = _data;
        }
    }

    /// <summary>
    /// Finds the footer's "ok" collider, the list's drag area and the tutorial's child objects by
    /// name, which the later steps use, then starts at Scenario0.
    /// </summary>
    public void StartTutorial()
    {
        this.tutorialFlag_ = true;
        this.okButton_ = this.cmpFooter_.transform.FindChild("ok").GetComponent<BoxCollider>();
        this.dragScrollView_ = this.unitScrollView_.transform.FindChild("draggable").GetComponent<UIDragScrollView>();
        this.objTutorial_UnitSet_ = this.objTutorial_.transform.FindChild("UnitSet").gameObject;
        this.objTutorial_Enter_ = this.objTutorial_.transform.FindChild("Enter").gameObject;
        this.cmpHand_tutorial_ = this.objTutorial_UnitSet_.transform.FindChild("Hand").GetComponent<CmpMoveCursorOnlyEffect>();
        this.objTutorial_myUnitFrame_ = this.objTutorial_UnitSet_.transform.FindChild("myUnitFrame").gameObject;
        this.tutorialScene_ = CmpHuntingPartyFormationSceneMain.TutorialScene.Scenario0;
        this.SetTutorialScene();
    }

    /// <summary>
    /// When the scenario ends, the tutorial moves on to UnitSet.
    /// </summary>
    private void CreateTutorialAdv()
    {
        string scenarioId = "9041";
        CmpAdventureMain adventure = AdventureCall.CallAdventure(GameObject.Find("UI Root"), scenarioId, this);
        adventure.endDelegate_ = delegate
        {
            this.tutorialScene_ = (CmpHuntingPartyFormationSceneMain.TutorialScene)(this.tutorialScene_ + 1);
            this.SetTutorialScene();
        };
    }

    /// <summary>
    /// Applies the current step. Scenario0 plays the scenario. UnitSet locks the screen down to one
    /// list item with a pointing hand. Enter turns OK back on. End restores the off buttons and
    /// drag area and records TutorialUnitSet in the intent.
    /// </summary>
    private void SetTutorialScene()
    {
        switch (this.tutorialScene_)
        {
            case CmpHuntingPartyFormationSceneMain.TutorialScene.Scenario0:
                this.CreateTutorialAdv();
                break;
            case CmpHuntingPartyFormationSceneMain.TutorialScene.UnitSet:
            {
                this.unitScrollView_.SetRightToggleEnabled(false);
                this.okButton_.enabled = false;
                this.unitScrollView_.draggable_.SetActive(false);
                if (this.tutorialOffButton_ != null)
                {
                    BoxCollider[] offButtons = this.tutorialOffButton_;
                    for (int i = 0; i < offButtons.Length; i++)
                    {
                        BoxCollider offButton = offButtons[i];
                        offButton.enabled = false;
                    }
                }
                this.dragScrollView_.enabled = false;
                // Every list item loses its drag component. All but the target unit also lose
                // their collider, so only the target can be picked, and the frame moves onto the
                // target's position.
                CmpUnitItem[] items = this.unitScrollView_.GetItemList().ToArray();
                for (int j = 0; j < items.Length; j++)
                {
                    CmpUnitItem cmpUnitItem = items[j];
                    if (cmpUnitItem.data_.partyId_ == this.tutorial_selectItemIndex)
                    {
                        this.objTutorial_myUnitFrame_.transform.position = cmpUnitItem.transform.position;
                    }
                    else
                    {
                        CommonExtensions.Destroy(cmpUnitItem.GetComponent<BoxCollider>());
                    }
                    CommonExtensions.Destroy(cmpUnitItem.dragScrollView_);
                }
                this.cmpHand_tutorial_.SetMoveObject();
                this.cmpHand_tutorial_.Play(true);
                this.objTutorial_UnitSet_.SetActive(true);
                break;
            }
            case CmpHuntingPartyFormationSceneMain.TutorialScene.Enter:
                this.okButton_.enabled = true;
                this.objTutorial_Enter_.SetActive(true);
                this.objTutorial_UnitSet_.SetActive(false);
                break;
            case CmpHuntingPartyFormationSceneMain.TutorialScene.End:
            {
                if (this.tutorialOffButton_ != null)
                {
                    BoxCollider[] offButtons = this.tutorialOffButton_;
                    for (int k = 0; k < offButtons.Length; k++)
                    {
                        BoxCollider offButton = offButtons[k];
                        offButton.enabled = true;
                    }
                }
                this.dragScrollView_.enabled = true;
                IntentManager instance = Singleton<IntentManager>.instance;
                IntentManager.Intent intent = instance.getIntent("HuntingFormation");
                if (intent == null)
                {
                    intent = new IntentManager.Intent();
                    instance.putIntent("HuntingFormation", intent);
                    instance.getIntent("HuntingFormation");
                }
                instance.getIntent("HuntingFormation").putBool("TutorialUnitSet", true);
                break;
            }
        }
    }

    /// <summary>
    /// True while the tutorial waits for the unit placement or the OK tap. Back is blocked in both
    /// steps, and OK is allowed only in Enter.
    /// </summary>
    public bool NotTouchTutorial()
    {
        return this.tutorialFlag_ && (this.tutorialScene_ == CmpHuntingPartyFormationSceneMain.TutorialScene.UnitSet || this.tutorialScene_ == CmpHuntingPartyFormationSceneMain.TutorialScene.Enter);
    }

    /// <summary>
    /// Picks the first owned unit whose partyId_ is in no slot of the working formation. For
    /// example, with owned ids 1, 2 and 3 and slots holding 1 and 3, the tutorial targets 2.
    /// </summary>
    private void SetTutorialNotFormationUnit()
    {
        TraceLogUtility.Log("items Check");
        AllInOneUnitData[] myUnits = this.myUnits_;
        for (int i = 0; i < myUnits.Length; i++)
        {
            AllInOneUnitData unitData = myUnits[i];
            bool inFormation = false;
            for (int j = 0; j < this.units_Copy_.Length; j++)
            {
                if (this.units_Copy_[j] != null && this.units_Copy_[j].partyId_ == unitData.partyId_)
                {
                    inFormation = true;
                    break;
                }
            }
            if (!inFormation)
            {
                TraceLogUtility.Log("Hit:" + unitData.partyId_);
                this.tutorial_selectItemIndex = unitData.partyId_;
                break;
            }
        }
    }

    /// <summary>
    /// Returns the master id of the owned unit with this partyId_, or 1 when none matches.
    /// </summary>
    private int GetUnitMaterId(int _partyId)
    {
        AllInOneUnitData[] myUnits = this.myUnits_;
        for (int i = 0; i < myUnits.Length; i++)
        {
            AllInOneUnitData unitData = myUnits[i];
            if (unitData.partyId_ == _partyId)
            {
                return unitData.master_.id_;
            }
        }
        return 1;
    }

    public void TapAllResetButton()
    {
        this.window_.SetAllResetUnitWindow();
    }

    public void TapBackButton()
    {
        if (this.NotTouchTutorial())
        {
            return;
        }
        Singleton<FadeManager>.instance.LoadLevel("HuntingPartyScene");
    }

    public void TapOkButton()
    {
        if (this.NotTouchTutorial() && this.tutorialScene_ != CmpHuntingPartyFormationSceneMain.TutorialScene.Enter)
        {
            return;
        }
        base.StartCoroutine(this._SaveFormation());
    }

    /// <summary>
    /// Counts filled slots and checks that one of them is a player. The friend slot always adds one
    /// and is nulled in the working copy before sending. More than six units, or no player, shows
    /// the error window with the joined texts instead of calling the server.
    /// </summary>
    private IEnumerator _SaveFormation()
    {
        base.ShowLoadingDialog();
        if (this.tutorialFlag_)
        {
            // The tutorial step advances before the party is checked or sent.
            this.tutorialScene_ = (CmpHuntingPartyFormationSceneMain.TutorialScene)(this.tutorialScene_ + 1);
            this.SetTutorialScene();
        }
        int numUnit = 0;
        bool playerUnit = false;
        for (int i = 0; i < this.units_Copy_.Length; i++)
        {
            if (this.units_Copy_[i] != null)
            {
                if (this.units_Copy_[i].IsPlayer())
                {
                    playerUnit = true;
                }
                numUnit++;
            }
            // For example, units in slots 0 and 1 with the friend slot 5 empty give a count of 3.
            if (i == this.friendPartyIndex_Copy_)
            {
                this.units_Copy_[i] = null;
                numUnit++;
            }
        }
        string errorText = string.Empty;
        if (!playerUnit)
        {
            errorText += "リーダーとなるプレイヤー名がいません\nパーティにプレイヤー名を入れてください";
        }
        if (numUnit > 6)
        {
            if (errorText.Length != 0)
            {
                errorText += "\n\n";
            }
            errorText += "パーティの定員数を超えています\n大きすぎる部隊では崩壊を招くので\nパーティは6体までで構成してください";
        }
        bool isFin = false;
        bool backScreen = false;
        // Success sets backScreen so the scene returns to HuntingPartyScene. On failure the
        // dialog's positive button starts a new save, while this run still closes its loading
        // dialog.
        if (errorText.Length == 0)
        {
            Singleton<API.Connector>.instance.SetHuntingParty_server(delegate(API.Response _res)
            {
                if (_res.isSuccess())
                {
                    backScreen = true;
                    this.TutorialStatusNoApiUpdate();
                }
                else
                {
                    TraceLogUtility.Log("SetHuntingParty: error");
                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
                    {
                        if (_type == Dialog.DialogButtonType.Positive)
                        {
                            base.StartCoroutine(this._SaveFormation());
                        }
                    }, false);
                }
                isFin = true;
            }, this.nowParty_, this.units_Copy_, this.friendPartyIndex_Copy_);
        }
        else
        {
            this.window_.SetFormationErrorWindow(errorText);
            isFin = true;
        }
        while (!isFin)
        {
            yield return 0;
        }
        if (backScreen)
        {
            Singleton<FadeManager>.instance.LoadLevel("HuntingPartyScene");
        }
        base.DismissLoadingDialgog(null);
    }

    /// <summary>
    /// Scales x and y by 100 before testing. The grid is checked first and returns the slot hit;
    /// otherwise it returns 9 when the point is on the owned-unit list, or -1 for neither.
    /// </summary>
    public int HitCheck(Vector3 pos)
    {
        pos = new Vector3(pos.x * 100f, pos.y * 100f, pos.z);
        int hitIndex = this.objLeft_.GetComponent<CmpHuntingPartyUnitFormationAll>().HitCheck(pos);
        if (hitIndex != -1)
        {
            return hitIndex;
        }
        if (this.unitScrollView_.gameObject.GetComponent<CmpHuntingPartyFormationMyUnit>().HitCheck(pos))
        {
            return 9;
        }
        return -1;
    }

    /// <summary>
    /// With a grid slot selected (below 9), the unit is removed through Exchange(-1, slot) and its
    /// highlight hidden. The selection is cleared either way, and nothing happens when none is
    /// selected.
    /// </summary>
    public void TapReleaseButton()
    {
        if (this.nowSelect_ == -1)
        {
            return;
        }
        if (this.nowSelect_ < 9)
        {
            this.Exchange(-1, this.nowSelect_);
            this.ResetPartyGroundColor(this.nowSelect_);
        }
        this.nowSelect_ = -1;
    }

    /// <summary>
    /// Removes the unit in _unitNumber when it is a grid slot, then clears its highlight and that
    /// of any selected slot. Finally it clears the selection and the picked-unit sprite.
    /// </summary>
    public void TapUpReleaseButton(int _unitNumber)
    {
        if (_unitNumber < 9)
        {
            this.Exchange(-1, _unitNumber);
            this.ResetPartyGroundColor(_unitNumber);
            if (this.nowSelect_ != -1)
            {
                this.ResetPartyGroundColor(this.nowSelect);
            }
        }
        this.nowSelect_ = -1;
        this.getUnitSprite_.sprite2D = null;
    }

    /// <summary>
    /// Resets the sprite to scale 1 and restarts the growth animation run by _Update.
    /// </summary>
    public void SetGetUnitSprite(Sprite _sprite)
    {
        this.getUnitSprite_.sprite2D = _sprite;
        this.getUnitSprite_.transform.localScale = new Vector3(1f, 1f, 1f);
        this.getUnitSize_ = true;
        this.actionStartTime_ = 0f;
    }

    public void TapDownReleaseButton()
    {
        this.nowSelect_ = -1;
        this.getUnitSprite_.sprite2D = null;
    }

    /// <summary>
    /// Hides the Select marker under the child named "UnitFormation" plus the slot number, e.g.
    /// UnitFormation3 for slot 3.
    /// </summary>
    public void ResetPartyGroundColor(int _numFomation)
    {
        this.objLeft_.transform.FindChild("UnitFormation" + _numFomation.ToString() + "/Ground/Select").gameObject.SetActive(false);
    }
}
