/*
 * Builds the material list for strengthening one base unit: it reads the base unit and any saved
 * picks from the "UnitStrengthen" intent, loads the owned units and then the party decks from the
 * server, and marks units that cannot be used. Taps on list items go through SetUnitData, which
 * fills or empties the ten material slots and keeps cost, exp and the level preview in step.
 * Renewal rebuilds every item's marks and the totals from the slots. TapGoUnitStrengthenExe writes
 * the picks and cost back to the same intent. An optional tutorial switches buttons and colliders
 * on and off in four steps.
 */
using UnityEngine;
using System.Collections;

public class CmpUnitStrengthenUnitSelectSceneMain : CmpBaseScene
{
    /// <summary>
    /// Callback types used to hand results out of the two load coroutines.
    /// </summary>
    public delegate void Load_Response(API.Response _response);
    public delegate void Load_Units(AllInOneUnitData[] _units);

    public CmpFooterMenu cmpFooter_;
    public CmpUnitScrollView unitScrollView_;

    public UIPanel uiPanel_;
    public UILabel label_cost_;
    public UILabel label_afterLevel_;
    public UILabel label_beforLevel_;

    /// <summary>
    /// Ten material slots. The code keeps the filled slots packed at the front with no gaps, so the
    /// order of picks is also the slot order and TapGoUnitStrengthenExe can copy just the first
    /// numMaterials entries.
    /// </summary>
    AllInOneUnitData[] materialUnitData_;
    AllInOneUnitData baseUnitData_;
    /// <summary>
    /// One array of units per party deck, read from the party response. Null entries are empty deck
    /// places and are skipped when searched.
    /// </summary>
    AllInOneUnitData[][] formationUnitData_;

    int cost_;
    int exp_;
    /// <summary>
    /// How many picked materials share the base unit's master id. Each one raises the preview level
    /// cap by 25.
    /// </summary>
    int numSameUnit_;

    // [チュートリアル関連]
    BoxCollider drawChangeButton_;
    BoxCollider sortButton_;
    UIDragScrollView dragScrollView_;
    BoxCollider allReleseButton_;
    BoxCollider enterButton_;
    BoxCollider backButton_;
    public GameObject objTutorial_;
    GameObject objTutorial_UnitSelect_;
    GameObject objTutorial_Enter_;

    bool tutorialFlag_ = false;
    /// <summary>
    /// A master id, not a list index: the tutorial only lets the unit with this master id be
    /// tapped.
    /// </summary>
    readonly int tutorial_selectItemIndex = 145;
    readonly string TUTORIAL_STORY_ID = "9036";

    private enum TutorialScene
    {
        Scenario1,      // 0  ：シナリオをしゃべる
        UnitSelect,     // 1  ：ユニット、ソート&エリア、強化実行、戻るをタップできない。選んで下さいを表示
        Enter,           // 2  ：強化実行をタップできる。強化実行して下さいを表示
        End,             // 3  ：すべてのボタンを押せるように戻す
    }
    /// <summary>
    /// Moved forward with ++ by the adventure's end callback, by SetUnitData and by
    /// TapGoUnitStrengthenExe, so the enum's order is the tutorial's order.
    /// </summary>
    TutorialScene tutorialScene_;

    public override void _Awake()
    {
    }

    public override void _OnDestroy()
    {
    }

    public override void _Start()
    {
        // All ten slots start empty. Saved picks from the intent are then copied in from the
        // front, which keeps them packed.
        materialUnitData_ = new AllInOneUnitData[10];
        for (int i = 0; i < materialUnitData_.Length; ++i)
            materialUnitData_[i] = null;

        IntentManager im = Singleton<IntentManager>.instance;
        IntentManager.Intent i_data = im.getIntent("UnitStrengthen");
        // With no intent yet, one is stored so later scenes can find it, and the level labels show
        // 0 because there is no base unit.
        if (i_data == null)
        {
            i_data = new IntentManager.Intent();
            im.putIntent("UnitStrengthen", i_data);

            label_beforLevel_.text = 0.ToString();
            label_afterLevel_.text = 0.ToString();
        }
        else
        {
            tutorialFlag_ = i_data.getBool("TutorialFlag", false);

            AllInOneUnitData[] d = (AllInOneUnitData[])i_data.getObject("MaterialsUnitData");
            if (d != null)
            {
                for (int i = 0; i < d.Length; ++i)
                    materialUnitData_[i] = d[i];
            }

            // When the intent exists it is expected to hold a base unit, because its level is read
            // straight away.
            baseUnitData_ = (AllInOneUnitData)i_data.getObject("BaseUnitData");
            label_beforLevel_.text = baseUnitData_.lv_.ToString();
            label_afterLevel_.text = baseUnitData_.lv_.ToString();
        }

        CmpTouchManager.SetTouchable(true);
        StartCoroutine(_Connection());
    }

    private IEnumerator _Connection()
    {
        ShowLoadingDialog();
        yield return 0;

        // res counts finished loads. The party load is only started from inside the units
        // callback, so the two requests run one after the other, and this coroutine waits until
        // both have reported.
        int res = 0;
        AllInOneUnitData[] allUnits = null;
        API.Response response = null;
        
        StartCoroutine(_LoadUnits(delegate (AllInOneUnitData[] _units)
        {
            allUnits = _units;
            res++;

            StartCoroutine(_LoadFormationUnits(delegate (API.Response _response)
            {
                response = _response;
                res++;
            }));
        }));

        while (res < 2) yield return 0;

        // The deck is read against the loaded unit list, which is why the units have to arrive
        // first. With no deck, formationUnitData_ is empty and CheckFormation never matches.
        API.DeckData[] deck = response.ReadDeck(allUnits);
        formationUnitData_ = new AllInOneUnitData[(deck != null) ? deck.Length : 0][];
        for (int i = 0; i < formationUnitData_.Length; ++i)
            formationUnitData_[i] = deck[i].allInOneUnits_;

        // Renewal needs both the list items and the deck data, so it can only run after both
        // loads.
        Renewal();

        if(tutorialFlag_)
        {
            StartTutorial();
        }

        yield return 0;

        DismissLoadingDialgog();
        // Once this is set, closing a unit's info view rebuilds the marks and totals again.
        unitScrollView_.SetUnitInfoCloseDelegate(Renewal);
    }

	private IEnumerator _LoadUnits(Load_Units _load, bool _isFrist = true)
    {
        ShowLoadingDialog();
        yield return 0;

        bool res = false;
        bool isSuccess = true;
        AllInOneUnitData[] units = null;
		Singleton<API.Connector>.instance.GetUnitList_server(delegate(API.Response _res)
        {
            // ロード画面消す
            DismissLoadingDialgog();

            if (_res.isSuccess())
            {
                // ロード画面表示
                ShowLoadingDialog();
                units = AllInOneUnitData.Parse(_res.ReadUnits(true));

                unitScrollView_.SetSortSaveName(SaveData.SD_STR.filter_unitlist_strengthen);
                unitScrollView_.MakeList(units);
                unitScrollView_.sortClosedDelegate_ = Renewal;
                unitScrollView_.ScrollSeted = delegate()
                {
                    res = true;
                };
            }
            else
            {
                // On failure the wait ends without calling _load. A Positive answer to the error
                // dialog starts a fresh _LoadUnits with the same callback, so _Connection's count
                // still reaches 2 after a retry.
                res = true;
                isSuccess = false;

				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type) {
					if (_type == Dialog.DialogButtonType.Positive) {
						StartCoroutine(_LoadUnits(_load, _isFrist));
					}
				}, false);

            }
        });

        while (res == false) yield return 0;
        // A failed attempt ends here. A retry started from the dialog is what calls _load.
        if (isSuccess == false) yield break;

        DismissLoadingDialgog();
        _load(units);
    }

    private IEnumerator _LoadFormationUnits(Load_Response _load)
    {
        // This request is sent without waiting a frame first. The loading dialog it shows is
        // dismissed at the end of _Connection.
        ShowLoadingDialog();

        bool res = false;
        bool isSuccess = true;
        API.Response response = null;
		Singleton<API.Connector>.instance.GetHuntingParty_server((_res) => {
            if (_res.isSuccess())
            {
                response = _res;
                res = true;
            }
            else
            {
                res = true;
                isSuccess = false;

				// Same retry pattern as _LoadUnits: this coroutine stops, and a new one started
				// from the dialog delivers the response.
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type) {
					if (_type == Dialog.DialogButtonType.Positive) {
						StartCoroutine(_LoadFormationUnits(_load));
					}
				}, false);

            }
        });

        while (res == false) yield return 0;
        if (isSuccess == false) yield break;

        _load(response);
    }

    public override void _Update()
    {
    }

    public void PlusCost(int value)
    {
        cost_ += value;
        label_cost_.text = cost_.ToString();
    }

    /// <summary>
    /// Adds value to the stored exp and redraws the level after strengthening. Without a base unit
    /// the label shows raw exp. Otherwise the level from CheckLevel is capped at lvCap_ + 25 ×
    /// numSameUnit_ (cap 50 with two matching materials gives 100), and 0 is shown as 1.
    /// </summary>
    public void PlusExp(int value)
    {
        exp_ += value;

        if (baseUnitData_ == null)
        {
            label_afterLevel_.text = exp_.ToString();
        }
        else
        {
            int lv = baseUnitData_.CheckLevel(exp_);
            if (lv > baseUnitData_.lvCap_ + numSameUnit_ * 25)
                lv = baseUnitData_.lvCap_ + numSameUnit_ * 25;
            if (lv == 0) lv = 1;
            label_afterLevel_.text = lv.ToString();
        }
    }

    /// <summary>
    /// Handles a tap on a list item and returns the colour the caller should use. Units that are
    /// the base, the leader, in a deck or locked are refused with the close sound and grey.
    /// Otherwise the first empty slot takes the unit and grey is returned. If the unit is already
    /// in a slot it is removed and white is returned. Because the slots are packed, an already
    /// picked unit is always reached before the first empty slot. With all ten slots full and the
    /// unit not among them, nothing changes and white is returned.
    /// </summary>
    public Color SetUnitData(GameObject _obj)
    {
        // [チュートリアル中ならシーンを進める]
        if (tutorialFlag_)
        {
            tutorialScene_++;
            SetTutorialScene();
        }

        CmpUnitItem data = _obj.GetComponent<CmpUnitItem>();
        bool flag = false;
        if (CheckBaseUnit(data.data_.partyId_ ))
            flag = true;

        if (CheckLeader(data.data_.partyId_))
            flag = true;

        if (CheckFormation(data.data_.partyId_))
            flag = true;

        if (CheckLock(data.data_))
            flag = true;

        if (flag)
        {
            data.label_.color = Color.gray;
            Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1);
            return Color.gray;
        }

        for (int i = 0; i < materialUnitData_.Length; ++i)
        {
            if (materialUnitData_[i] == null)
            {
                Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1);
                materialUnitData_[i] = data.data_;
                data.sprite_select_.gameObject.SetActive(true);
                data.SetSelectIndex((i + 1));

                PlusCost(CmpUnitStrengthenExeSceneMain.GetUnitCost(materialUnitData_[i]));
                PlusExp(CmpUnitStrengthenExeSceneMain.GetUnitExp(materialUnitData_[i]));

                // numSameUnit_ is raised after PlusExp, so the level shown for this pick still
                // uses the cap from before it was counted.
                if (baseUnitData_ != null && baseUnitData_.master_.id_ == materialUnitData_[i].master_.id_)
                    numSameUnit_++;

                return Color.gray;
            }

            if (materialUnitData_[i].partyId_ == data.data_.partyId_)
            {
                Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1);
                data.sprite_select_.gameObject.SetActive(false);
                PlusCost(-CmpUnitStrengthenExeSceneMain.GetUnitCost(materialUnitData_[i]));
                PlusExp(-CmpUnitStrengthenExeSceneMain.GetUnitExp(materialUnitData_[i]));

                if (baseUnitData_ != null && baseUnitData_.master_.id_ == materialUnitData_[i].master_.id_)
                    numSameUnit_--;

                // The slot is cleared and later entries move down one place. For example, slots
                // [A,B,C] with B tapped become [A,C], with the last slot nulled.
                materialUnitData_[i] = null;

                for (int j = i; j < materialUnitData_.Length - 1; ++j)
                {
                    materialUnitData_[j] = materialUnitData_[j + 1];
                }

                materialUnitData_[materialUnitData_.Length - 1] = null;

                CmpUnitItem[] array = unitScrollView_.GetItemList().ToArray();
                for (int j = 0; j < array.Length; ++j)
                {
                    // Only slots from i onward moved, so only those units get new numbers. C, for
                    // example, now shows 2.
                    for (int k = i; k < materialUnitData_.Length; ++k)
                    {
                        if (materialUnitData_[k] == null)
                            continue;

                        if (materialUnitData_[k].partyId_ != array[j].data_.partyId_)
                            continue;

                        array[j].SetSelectIndex((k + 1));
                    }
                }

                return Color.white;
            }
        }

        return Color.white;
    }

    /// <summary>
    /// Rebuilds every item's marks and the cost and exp totals from the slots. The first pass
    /// clears each item's marks, flags units that cannot be used, and removes any such unit from
    /// the slots, moving later slots down to keep them packed. The second pass numbers and greys
    /// the items still picked and adds their cost, exp and same-unit count. It runs after loading,
    /// after sorting, after the info view closes and after releasing all picks.
    /// </summary>
    public void Renewal()
    {
        TraceLogUtility.Log("Renewal");
        numSameUnit_ = 0;

        exp_ = 0;
        PlusExp(0);
        cost_ = 0;
        PlusCost(0);

        CmpUnitItem[] array = unitScrollView_.GetItemList().ToArray();

        int numMaterials = 0;
        for (int i = 0; i < array.Length; ++i)
        {
            array[i].ClearDrawState();

            bool flag = false;

            if (CheckBaseUnit(array[i].data_.partyId_))
            {
                array[i].sprite_base_.gameObject.SetActive(true);
                flag = true;
            }

            if (CheckLeader(array[i].data_.partyId_))
            {
                array[i].sprite_leader_.gameObject.SetActive(true);
                flag = true;
            }

            if (CheckFormation(array[i].data_.partyId_))
            {
                array[i].sprite_formation_.gameObject.SetActive(true);
                flag = true;
            }

            if (CheckLock(array[i].data_))
            {
                array[i].sprite_lock_.gameObject.SetActive(true);
                flag = true;
            }

            if (flag)
            {
                array[i].sprite_unitImg_.color = Color.gray;
                array[i].label_.color = Color.gray;

                int foundIndex = -1;
                for (int j = 0; j < materialUnitData_.Length; ++j)
                {
                    if (materialUnitData_[j] == null)
                        continue;

                    if (materialUnitData_[j].partyId_ != array[i].data_.partyId_)
                        continue;

                    // With no break, the last matching slot wins. Only that one entry is removed.
                    foundIndex = j;
                }

                if (foundIndex > -1 && foundIndex < materialUnitData_.Length)
                {
                    materialUnitData_[foundIndex] = null;
                    for (int j = foundIndex; j < materialUnitData_.Length - 1; ++j)
                    {
                        materialUnitData_[j] = materialUnitData_[j + 1];
                    }

                    materialUnitData_[materialUnitData_.Length - 1] = null;
                }
            }
        }

        for (int i = 0; i < array.Length; ++i)
        {
            // Stops once as many items have matched as there are slots, since no later item can
            // hold a pick.
            if (numMaterials >= materialUnitData_.Length)
                break;

            for (int j = 0; j < materialUnitData_.Length; ++j)
            {
                if (materialUnitData_[j] == null)
                    continue;

                if (materialUnitData_[j].partyId_ != array[i].data_.partyId_)
                    continue;

                array[i].sprite_unitImg_.color = Color.gray;
                array[i].sprite_select_.gameObject.SetActive(true);
                array[i].SetSelectIndex((j + 1));

                PlusCost(CmpUnitStrengthenExeSceneMain.GetUnitCost(materialUnitData_[j]));
                PlusExp(CmpUnitStrengthenExeSceneMain.GetUnitExp(materialUnitData_[j]));

                if (baseUnitData_ != null && baseUnitData_.master_.id_ == materialUnitData_[j].master_.id_)
                    numSameUnit_++;

                numMaterials++;
                break;
            }
        }
    }

    /// <summary>
    /// Looks through every deck for the party id. It relies on formationUnitData_ being set by
    /// _Connection.
    /// </summary>
    bool CheckFormation(int _playerId)
    {
        for (int i = 0; i < formationUnitData_.Length; ++i)
        {
            for (int j = 0; j < formationUnitData_[i].Length; ++j)
            {
                if (formationUnitData_[i][j] == null)
                    continue;

                if (formationUnitData_[i][j].partyId_ == _playerId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    bool CheckLock(AllInOneUnitData _data)
    {
        // ロック時はチェックができない
        if (_data.lock_ == true)
            return true;

        return false;
    }

    bool CheckBaseUnit(int _playerId)
    {
        if (baseUnitData_ != null && baseUnitData_.partyId_ == _playerId)
        {
            return true;
        }

        return false;
    }

    bool CheckLeader(int _unitId)
    {
        // The id is compared with the user's FriendlyOwnunitId, so only that unit counts as the
        // leader.
        if (_unitId == Singleton<UserDataManager>.instance.FriendlyOwnunitId)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// チュートリアルの開始を行います＆必要な変数、クラスの取得を行います
    /// </summary>
    public void StartTutorial()
    {
        tutorialFlag_ = true;
        // The controls are found by child name so each tutorial step can turn their colliders on
        // and off. The list must already be built, because Scenario1 goes through its items.
        drawChangeButton_ = unitScrollView_.transform.FindChild("btn_change").GetComponent<BoxCollider>();
        sortButton_ = unitScrollView_.transform.FindChild("btn_sort").GetComponent<BoxCollider>();
        dragScrollView_ = unitScrollView_.transform.FindChild("draggable").GetComponent<UIDragScrollView>();
        allReleseButton_ = uiPanel_.transform.FindChild("AllReleaseButton").GetComponent<BoxCollider>();
        enterButton_ = uiPanel_.transform.FindChild("GoUnitStrengthenButton").GetComponent<BoxCollider>();
        backButton_ = uiPanel_.transform.FindChild("BackButton").GetComponent<BoxCollider>();
        objTutorial_UnitSelect_ = objTutorial_.transform.FindChild("UnitSelect").gameObject;
        objTutorial_Enter_ = objTutorial_.transform.FindChild("Enter").gameObject;

        tutorialScene_ = TutorialScene.Scenario1;
        SetTutorialScene();
    }

    /// <summary>
    /// アドベンチャーを作成して表示する
    /// </summary>
    void CreateTutorialAdv()
    {
        string id = TUTORIAL_STORY_ID;
        // The story's end callback moves the tutorial from Scenario1 to UnitSelect.
        var adv = AdventureCall.CallAdventure(GameObject.Find("UI Root"), id, this);
        adv.endDelegate_ = delegate ()
        {
            tutorialScene_++;
            SetTutorialScene();
        };
    }

    /// <summary>
    /// チュートリアルのシーン切り替えを行います
    /// </summary>
    void SetTutorialScene()
    {
        CmpUnitItem[] tmpList = null;
        switch (tutorialScene_)
        {
            case TutorialScene.Scenario1:
                // Dragging is turned off, and the collider is removed from every item except the
                // tutorial unit, so that unit is the only one that can be tapped. The selection
                // guide is placed over it.
                unitScrollView_.draggable_.SetActive(false);

                // 指定ユニット以外はタップできないようにする
                tmpList = unitScrollView_.GetItemList().ToArray();
                for (int i = 0; i < tmpList.Length; ++i)
                {
                    if (tmpList[i].data_.master_.id_ != tutorial_selectItemIndex)
                    {
                        tmpList[i].GetComponent<BoxCollider>().Destroy();
                    }
                    else
                    {
                        objTutorial_UnitSelect_.transform.position = tmpList[i].transform.position;
                    }

                    // タップのリストにも影響がでるのでMaterialsUnitスクロールをとめておきます
                    tmpList[i].dragScrollView_.scrollView = null;
                }

                CreateTutorialAdv();

                break;

            case TutorialScene.UnitSelect:
                // Every other control is turned off, so the next step can only come from tapping
                // the tutorial unit in SetUnitData.
                unitScrollView_.SetRightToggleEnabled(false);
                drawChangeButton_.enabled = false;
                sortButton_.enabled = false;
                dragScrollView_.enabled = false;
                allReleseButton_.enabled = false;
                backButton_.enabled = false;
                enterButton_.enabled = false;
                objTutorial_UnitSelect_.SetActive(true);
                break;

            case TutorialScene.Enter:
                tmpList = unitScrollView_.GetItemList().ToArray();
                for (int i = 0; i < tmpList.Length; ++i)
                {
                    if (tmpList[i].data_.master_.id_ == tutorial_selectItemIndex)
                    {
                        // The picked unit loses its collider, so it cannot be tapped again to drop
                        // it and move the tutorial on by mistake. Only the enter button is turned
                        // back on.
                        tmpList[i].GetComponent<BoxCollider>().Destroy();
                        break;
                    }
                }

                enterButton_.enabled = true;
                objTutorial_UnitSelect_.SetActive(false);
                objTutorial_Enter_.SetActive(true);
                break;

            case TutorialScene.End:
                // The enter button is not touched here because Enter already turned it back on.
                objTutorial_Enter_.SetActive(false);
                drawChangeButton_.enabled = true;
                sortButton_.enabled = true;
                dragScrollView_.enabled = true;
                allReleseButton_.enabled = true;
                backButton_.enabled = true;
                break;
            default:
                break;
        }
    }

    //---------------------------------------
    // タップ系
    //---------------------------------------

    public void TapGoUnitStrengthenExe()
    {
        // [チュートリアル中ならシーンを進める]
        if (tutorialFlag_)
        {
            // Moving on from Enter to End turns the other controls back on just before the scene
            // is left.
            tutorialScene_++;
            SetTutorialScene();
        }

        IntentManager im = Singleton<IntentManager>.instance;

        IntentManager.Intent i_data = im.getIntent("UnitStrengthen");
        if (i_data == null)
        {
            i_data = new IntentManager.Intent();
            im.putIntent("UnitStrengthen", i_data);

            i_data = im.getIntent("UnitStrengthen");
        }

        // Counting the non-null slots is enough, because packed slots put all picks at indexes
        // below numMaterials.
        int numMaterials = 0;
        for (int i = 0; i < materialUnitData_.Length; ++i)
        {
            if (materialUnitData_[i] != null)
                numMaterials++;
        }

        if (numMaterials == 0)
        {
            // With no picks, null is stored so the next scene does not see a list left over from
            // earlier.
            i_data.putObject("MaterialsUnitData", null);
        }
        else
        {
            AllInOneUnitData[] m_data = new AllInOneUnitData[numMaterials];

            for (int i = 0; i < m_data.Length; ++i)
            {
                m_data[i] = materialUnitData_[i];
            }

            i_data.putObject("MaterialsUnitData", m_data);
        }

        i_data.putInt("Cost", cost_);

        // The exe scene reads the materials and "Cost" from this intent.
        Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenExeScene");
    }

    public void TapAllRelease()
    {
        // The slots and totals are cleared here, and Renewal then clears every item's marks.
        for (int i = 0; i < materialUnitData_.Length; ++i)
            materialUnitData_[i] = null;

        numSameUnit_ = 0;
        exp_ = 0;
        PlusExp(0);
        cost_ = 0;
        PlusCost(0);

        Renewal();
    }

    public void TapSortClose()
    {
        // Renewal waits one frame so it runs after the sort changes made in this frame.
        StartCoroutine(Renewal_Coroutine());
    }

    IEnumerator Renewal_Coroutine()
    {
        yield return null;
        Renewal();
    }

    public void TapBackButton()
    {
		Singleton<FadeManager>.instance.LoadLevel ("UnitStrengthenScene");
    }


    //---------------------------------------
    // 外部で使うやつ専用
    //---------------------------------------
    public bool tutorialFlag
    {
        get
        {
            return tutorialFlag_;
        }
    }
}
