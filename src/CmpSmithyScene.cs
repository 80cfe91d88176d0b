/*
 * Runs the smithy screen as a frame-driven state machine. _Update moves from idle to loading,
 * where _Loading loads the icon atlas, three master tables in parallel, then the player's
 * materials and then their fitments in sequence. After the connection step it shows the top menu,
 * fades in and may start the tutorial. In the main state it refreshes the gold and food bars every
 * frame. ChangeDrawType switches between the top menu and four sub-screens. The sub-screens and
 * dialogs read and change the shared master dictionaries and the myFitment_/myMaterial_ arrays
 * through the lookup and sell/scrap helpers. ReStartSmithyScene returns to idle, so the whole load
 * runs again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpSmithyScene : CmpBaseScene
{

    public delegate void LoadEnd();

    /// <summary>
    /// _Update advances these states in declaration order; Loading and StartConnecting are wait
    /// states that only an async step can leave.
    /// </summary>
    public enum SceneState
    {
        SceneIdle = 0,
        SceneLoading = 1,
        SceneStartConnectSetup = 2,
        SceneStartConnecting = 3,
        SceneInit = 4,
        SceneMain = 5,
        SceneFinish = 6,
    }

    /// <summary>
    /// Draw画面タイプ
    /// </summary>
    public enum DrawType : int
    {
        /// <summary>
        /// Wait hides mainPanel_; every other value shows it plus the matching sub-screen in
        /// ChangeDrawType.
        /// </summary>
        Wait = 0,
        TopMenu = 1,
        EquipCreate = 2,
        EquipSell = 3,
        MaterialSell = 4,
        MaterialScrap = 5,
    }

    public GameObject mainPanel_;
    public GameObject sceneFilter_;

    public GameObject backButton_;

    public GameObject sceneTitle_;
    public UILabel sceneTitleLabel_;

    public GameObject frameGold_;
    public UILabel labelGoldMax_;
    public UILabel labelGoldNow_;
    public UISprite spriteGoldBar_;

    public CmpHomeStatusBar statusFoodBar_;

    public GameObject statusRightPos_;
    public GameObject statusLeftPos_;

    public GameObject parentDialog_;
    public GameObject parentDialogSabs_;

    public CmpSmithySceneTopMenu sceneTopMenu_;
    public CmpSmithySceneEquipCreate sceneEquipCreate_;
    public CmpSmithySceneEquipSell sceneEquipSell_;
    public CmpSmithySceneMaterialSell sceneMaterialSell_;
    public CmpSmithySceneMaterialScrap sceneMaterialScrap_;

    public CmpUISelectCreateEquipNumWindow selectCreateEquipNumWindow_;
    public CmpUICheckCreateEquipNumWindow checkCreateEquipNumWindow_;

    public CmpUISelectSellEquipNumWindow sellEquipNumWindow_;
    public CmpUICheckSellEquipNumWindow checkSellEquipNumWindow_;

    public CmpUISortEquipWindow sortEquipWindow_;

    public CmpUISelectSellMaterialNumWindow sellMaterialNumWindow_;
    public CmpUICheckSellMaterialNumWindow checkMaterialNumWindow_;

    public CmpUIOpenNewRecipeWindow openNewRecipeWindow_;

    public CmpUISelectScrapMaterialNumWindow scrapMaterialNumWindow_;
    public CmpUICheckScrapMaterialNumWindow checkScrapMaterialNumWindow_;

    private FadeManager fadeManager_;

    public SceneState sceneState_ { get; private set; }
    public DrawType drawType_ { get; private set; }

    /// <summary>
    /// While true, StartConnection returns without advancing, so the state stays at
    /// SceneStartConnecting; _Awake and ReStartSmithyScene clear it.
    /// </summary>
    public bool isConnect_ = false;
    public static readonly bool DEBUG_CHECK_MODE = false;

    private const string TUTORIAL_STORY_ID = "9301";
    
    /// <summary>
    /// Full bar width, read before any resize, used as the 100% reference in UpdateGoldLabel.
    /// </summary>
    private int spriteGoldBarWidth_;

    public Dictionary<int, MasterFitmentData> masterFitments_;
    public Dictionary<int, MasterMaterialData> masterMaterials_;

    public AllInOneFitmentData[] myFitment_;
    public AllInOneMaterialData[] myMaterial_;

    public Dictionary<int, MasterGameParameter> masterGameParameter_;

    public UIAtlas materialAtlas_;

    public override void _Awake()
    {
        // Must be read here, before UpdateGoldLabel first calls SetDimensions and overwrites the
        // width.
        spriteGoldBarWidth_ = spriteGoldBar_.width;
        sceneFilter_.SetActive(true);

        isConnect_ = false;
        sceneState_ = SceneState.SceneIdle;
        ChangeDrawType(DrawType.Wait);

        fadeManager_ = Singleton<FadeManager>.instance;
    }

    public override void _Start()
    {
        PlaySceneBGM();
    }

    public override void _Update()
    {
        switch (sceneState_)
        {
            // The state changes before Loading is called, so the next frame falls into the empty
            // SceneLoading case instead of starting a second load.
            case SceneState.SceneIdle:
                sceneState_ = SceneState.SceneLoading;
                statusFoodBar_.SetData(0, 0, true);
                Loading();
                break;

            case SceneState.SceneLoading:
                break;

            case SceneState.SceneStartConnectSetup:
                sceneState_ = SceneState.SceneStartConnecting;
                StartConnection();
                break;

            case SceneState.SceneStartConnecting:
                break;

            // Runs exactly once per load: Initialize shows the top menu and fades in, and the
            // state moves to SceneMain before the tutorial check.
            case SceneState.SceneInit:
                Initialize(true);
                sceneState_ = SceneState.SceneMain;
                CheckTutorial();
                break;

            case SceneState.SceneMain:
                UpdateGoldLabel();
                UpdateStatusFood();
                break;
            case SceneState.SceneFinish:
                break;
        }
    }

    public override void _OnDestroy()
    {
        mainPanel_ = null;
        sceneFilter_ = null;
        backButton_ = null;
        sceneTitle_ = null;
        sceneTitleLabel_ = null;
        frameGold_ = null;
        labelGoldMax_ = null;
        labelGoldNow_ = null;
        spriteGoldBar_ = null;
        statusFoodBar_ = null;
        statusRightPos_ = null;
        statusLeftPos_ = null;
        parentDialog_ = null;
        parentDialogSabs_ = null;
        sceneTopMenu_ = null;
        sceneEquipCreate_ = null;
        sceneEquipSell_ = null;
        sceneMaterialSell_ = null;
        sceneMaterialScrap_ = null;
        selectCreateEquipNumWindow_ = null;
        checkCreateEquipNumWindow_ = null;
        sellEquipNumWindow_ = null;
        checkSellEquipNumWindow_ = null;
        sortEquipWindow_ = null;
        sellMaterialNumWindow_ = null;
        checkMaterialNumWindow_ = null;
        openNewRecipeWindow_ = null;
        scrapMaterialNumWindow_ = null;
        checkScrapMaterialNumWindow_ = null;
        fadeManager_ = null;
        masterGameParameter_ = null;
        materialAtlas_ = null;
    }

    private void Loading()
    {
        TraceLogUtility.Log("SmithyScene : Loading");
        StartCoroutine(_Loading());
    }

    /// <summary>
    /// res counts completed loads. The three masters start together and are awaited as a group (res
    /// reaches 3); materials then take it to 4 and fitments to 5. A failed inventory load never
    /// invokes its callback unless a retry succeeds, so the scene stays in SceneLoading until then.
    /// </summary>
    private IEnumerator _Loading()
    {
        yield return 0;

        int res = 0;

        // The atlas request is not counted in res, so loading can finish before materialAtlas_ is
        // set.
        LoadMaterialIconAtlas();

        StartCoroutine(_LoadGameParameterMaster(
            delegate()
            {
                res++;
            }));

        //Master
        StartCoroutine(_LoadMaterialMaster(
            delegate()
            {
                res++;
            }));

        StartCoroutine(_LoadFitmentMaster(
            delegate()
            {
                res++;
            }));

        while (res < 3)
        {
            yield return 0;
        }

        StartCoroutine(_LoadMyMaterial(
            delegate()
            {
                res++;
            }));

        while (res < 4)
        {
            yield return 0;
        }

        StartCoroutine(_LoadMyFitment(
            delegate()
            {
                res++;
            }));

        while (res < 5)
        {
            yield return 0;
        }

        // Hands over to _Update, which runs StartConnection on the next frame.
        sceneState_ = SceneState.SceneStartConnectSetup;

        yield return 0;
    }

    private void StartConnection()
    {
        if (isConnect_)
            return;

        sceneState_ = SceneState.SceneInit;
    }

	/// <summary>
	/// _isFade true hides the scene filter and starts either the scene fade-out or a plain FadeOut,
	/// depending on the fade manager's current type.
	/// </summary>
	public void Initialize( bool _isFade )
    {
        ChangeDrawType(DrawType.TopMenu);

        if ( _isFade )
        {
			sceneFilter_.SetActive( false );
			if ( fadeManager_ ) {
				if ( fadeManager_.type_ == FadeManager.Type.Scene ) {
					fadeManager_.SceneFadeOutStart();
				}else{
					fadeManager_.FadeStart( FadeManager.Type.FadeOut );
				}
			}
		}
    }

    /// <summary>
    /// Waits exactly one frame and then invokes _load, whether or not the atlas callback has
    /// already stored the atlas.
    /// </summary>
    private IEnumerator _LoadMaterialIconAtlas(LoadEnd _load)
    {
        ShowLoadingDialog();
        Singleton<MaterialIconManager>.instance.GetIconAtlas(
            delegate(UIAtlas _atlas)
            {
                materialAtlas_ = _atlas;
            });
        yield return 0;

        DismissLoadingDialgog();
        _load.Invoke();
    }

    /// <summary>
    /// The atlas is only requested while the field is null, so a restart reuses the atlas it
    /// already has.
    /// </summary>
    public void LoadMaterialIconAtlas()
    {
        if (materialAtlas_ == null)
        {
            Singleton<MaterialIconManager>.instance.GetIconAtlas(
                delegate(UIAtlas _atlas)
                {
                    materialAtlas_ = _atlas;
                });
        }
    }

    /// <summary>
    /// ゲームパラメータ読み込み
    /// </summary>
    private IEnumerator _LoadGameParameterMaster(LoadEnd _load)
    {
        // The field is assigned once from Load's return value, so the loop only passes when that
        // value is non-null.
        ShowLoadingDialog();
        masterGameParameter_ = MasterGameParameter.Load();
        while (masterGameParameter_ == null)
        {
            yield return 0;
        }

        DismissLoadingDialgog();
        _load.Invoke();

    }

    /// <summary>
    /// 素材マスター読み込み
    /// </summary>
    private IEnumerator _LoadMaterialMaster(LoadEnd _load)
    {
        ShowLoadingDialog();
        masterMaterials_ = MasterMaterialData.Load();
        while (masterMaterials_ == null)
        {
            yield return 0;
        }

        DismissLoadingDialgog();
        _load.Invoke();
    }
    /// <summary>
    /// 装備マスター読み込み
    /// </summary>
    private IEnumerator _LoadFitmentMaster(LoadEnd _load)
    {
        ShowLoadingDialog();

        masterFitments_ = MasterFitmentData.Load();
        while (masterFitments_ == null)
        {
            yield return 0;
        }

        DismissLoadingDialgog();
        _load.Invoke();
    }

    /// <summary>
    /// res releases the wait loop on success and on failure alike; failed stops _load from being
    /// invoked on the failure path.
    /// </summary>
    public IEnumerator _LoadMyMaterial(LoadEnd _load)
    {
        bool res = false;
        bool failed = false;
        ShowLoadingDialog();
        Singleton<API.Connector>.instance.GetMaterials(delegate(API.Response _res)
            {
                if (_res.isSuccess())
                {
                    AllInOneMaterialData[] candidate = AllInOneMaterialData.Parse(_res.ReadMaterials(true));
                    myMaterial_ = candidate;

                    // DEBUG_CHECK_MODE is a static readonly false, so the debug fill-in branches
                    // do not run as the class stands.
                    if ( DEBUG_CHECK_MODE )
                    {
                        if ( myMaterial_ == null || myMaterial_.Length <= 0 )
                        {
                            DebugCreateMyMaterial();
                        }
                    }

                    res = true;
                }
                else
                {
                    // On failure the inventory is cleared, and the error dialog's positive button
                    // starts a fresh coroutine with the same _load. That retry, not this
                    // coroutine, advances _Loading's counter.
                    res = true;
                    myMaterial_ = null;
                    if ( !DEBUG_CHECK_MODE )
                    {
                        failed = true;
                        Singleton<API.Connector>.instance.LaunchError(_res, parentDialogSabs_,
                            delegate(Dialog.DialogButtonType _type)
                            {
                                if (_type == Dialog.DialogButtonType.Positive)
                                {
                                    StartCoroutine(_LoadMyMaterial(_load));
                                }
                            }, false);
                    }
                    else
                    {
                        DebugCreateMyMaterial();
                    }
                }
            }
        );

        while (!res)
        {
            yield return 0;
        }
        DismissLoadingDialgog();

        if (!failed)
            _load.Invoke();
    }

    /// <summary>
    /// Same flow as _LoadMyMaterial, but for fitments and myFitment_: failures clear the array and
    /// retry through the error dialog with the same callback.
    /// </summary>
    public IEnumerator _LoadMyFitment(LoadEnd _load)
    {
        bool res = false;
        bool failed = false;
        ShowLoadingDialog();
        Singleton<API.Connector>.instance.GetFitments(delegate(API.Response _res)
            {
                if (_res.isSuccess())
                {
                    AllInOneFitmentData[] candidate = AllInOneFitmentData.Parse(_res.ReadFitments(true));
                    myFitment_ = candidate;

                    if (DEBUG_CHECK_MODE)
                    {
                        if (myFitment_ == null || myFitment_.Length <= 0)
                        {
                            DebugCreateMyFitment();
                        }
                    }

                    res = true;
                }
                else
                {
                    res = true;
                    myFitment_ = null;
                    if (!DEBUG_CHECK_MODE)
                    {
                        failed = true;
                        Singleton<API.Connector>.instance.LaunchError(_res, parentDialogSabs_,
                            delegate(Dialog.DialogButtonType _type)
                            {
                                if (_type == Dialog.DialogButtonType.Positive)
                                {
                                    StartCoroutine(_LoadMyFitment(_load));
                                }
                            }, false);
                    }
                    else
                    {
                        DebugCreateMyFitment();
                    }
                }
            }
        );

        while (!res)
        {
            yield return 0;
        }
        DismissLoadingDialgog();

        if (!failed)
            _load.Invoke();
    }

    /// <summary>
    /// DrawType変更
    /// </summary>
    public void ChangeDrawType(DrawType _drawType)
    {
        // First toggles mainPanel_, then hides every optional element and sub-screen and resets
        // the title, so the second switch only has to enable what the chosen screen needs.
        switch (_drawType)
        {
            case DrawType.Wait:
                mainPanel_.SetActive(false);
                break;
            default:
                mainPanel_.SetActive(true);
                break;
        }

        SetActiveBackButton(false);
        SetActiveSceneTitle(false);
        SetActiveFrameGold(false);
        SetActiveStatusFood(false);
        SetTextSceneTitle("鍛冶場");

        sceneTopMenu_.gameObject.SetActive(false);
        sceneEquipCreate_.gameObject.SetActive(false);
        sceneEquipSell_.gameObject.SetActive(false);
        sceneMaterialSell_.gameObject.SetActive(false);
        sceneMaterialScrap_.gameObject.SetActive(false);

        switch (_drawType)
        {
            case DrawType.Wait:
                break;
            case DrawType.TopMenu:
                SetActiveBackButton(true);
                SetActiveSceneTitle(true);
                sceneTopMenu_.gameObject.SetActive(true);
                break;
            case DrawType.EquipCreate:
                SetActiveBackButton(true);
                SetActiveSceneTitle(true);
                SetActiveFrameGold(true);
                SetTextSceneTitle("装備作成");
                sceneEquipCreate_.gameObject.SetActive(true);
                // InitScene runs after SetActive(true), so each sub-screen initialises while its
                // object is active.
                sceneEquipCreate_.InitScene();
                break;
            case DrawType.EquipSell:
                SetActiveBackButton(true);
                SetActiveSceneTitle(true);
                SetActiveFrameGold(true);
                SetTextSceneTitle("装備売却");
                sceneEquipSell_.gameObject.SetActive(true);
                sceneEquipSell_.InitScene();
                break;
            case DrawType.MaterialSell:
                SetActiveBackButton(true);
                SetActiveSceneTitle(true);
                SetActiveFrameGold(true);
                SetTextSceneTitle("素材売却");
                sceneMaterialSell_.gameObject.SetActive(true);
                sceneMaterialSell_.InitScene();
                break;
            case DrawType.MaterialScrap:
                SetActiveBackButton(true);
                SetActiveSceneTitle(true);
                // Scrap puts the gold frame in the left slot and the food bar in the default right
                // slot, so both show side by side; other screens leave the food bar hidden.
                SetActiveFrameGold(true, false);
                SetActiveStatusFood(true);
                SetTextSceneTitle("素材解体");
                sceneMaterialScrap_.gameObject.SetActive(true);
                sceneMaterialScrap_.InitScene();
                break;
        }

        drawType_ = _drawType;
    }

    public void SetActiveBackButton(bool _active)
    {
        backButton_.SetActive(_active);
    }


    /// <summary>
    /// The position is applied even when hiding, so the frame is already placed when it is next
    /// shown.
    /// </summary>
    public void SetActiveFrameGold(bool _active, bool _right = true)
    {
        frameGold_.SetActive(_active);
        if (_right)
            frameGold_.transform.localPosition = statusRightPos_.transform.localPosition;
        else
            frameGold_.transform.localPosition = statusLeftPos_.transform.localPosition;
    }

    public void SetActiveStatusFood(bool _active, bool _right = true)
    {
        statusFoodBar_.gameObject.SetActive(_active);
        if (_right)
            statusFoodBar_.transform.localPosition = statusRightPos_.transform.localPosition;
        else
            statusFoodBar_.transform.localPosition = statusLeftPos_.transform.localPosition;
    }

    public void SetActiveSceneTitle(bool _active)
    {
        sceneTitle_.SetActive(_active);
    }

    public void SetTextSceneTitle(string _text)
    {
        sceneTitleLabel_.text = _text;
    }

    /// <summary>
    /// The bar width is spriteGoldBarWidth_ scaled by gold_now / gold_max. With a full width of 200
    /// and 300 of 1000 gold: 200 * 0.3 = 60. A non-positive max or current value gives width 0.
    /// </summary>
    public void UpdateGoldLabel()
    {
        if (labelGoldMax_ != null && labelGoldNow_ != null && spriteGoldBar_ != null)
        {
            int gold_max = Singleton<UserDataManager>.instance.MaxGold;
            int gold_now = Singleton<UserDataManager>.instance.Gold;
            labelGoldMax_.text = gold_max.ToString();
            labelGoldNow_.text = gold_now.ToString();

            float gold_bar_width = 0.0f;
            if (gold_max > 0 && gold_now > 0)
            {
                gold_bar_width = (float)spriteGoldBarWidth_ * ((float)gold_now / (float)gold_max);
            }
            spriteGoldBar_.SetDimensions((int)gold_bar_width, spriteGoldBar_.height);
        }
    }

    public void UpdateStatusFood()
    {
        if (statusFoodBar_ != null)
        {
            int food_max = Singleton<UserDataManager>.instance.MaxFood;
            int food_now = Singleton<UserDataManager>.instance.Food;

            statusFoodBar_.UpData(food_max, food_now);
        }
    }

    /// <summary>
    /// Restarts the whole load cycle; ChangeDrawType(Wait) hides the panel until Initialize runs
    /// again.
    /// </summary>
    public void ReStartSmithyScene()
    {
        isConnect_ = false;
        sceneState_ = SceneState.SceneIdle;
        ChangeDrawType(DrawType.Wait);
    }

    /// <summary>
    /// Scans the dictionary values comparing id_ rather than looking up by key; returns the first
    /// match, or null when nothing matches or the dictionary is not loaded.
    /// </summary>
    public MasterFitmentData GetMasterFitmentData(int _id)
    {
        if (masterFitments_ != null)
        {
            foreach(MasterFitmentData data in masterFitments_.Values)
            {
                if (data.id_ == _id)
                {
                    return data;
                }
            }
        }

        return null;
    }

    public MasterMaterialData GetMasterMaterialData(int _id)
    {
        if(masterMaterials_ != null)
        { 
            foreach(MasterMaterialData data in masterMaterials_.Values)
            {
                if (data.id_ == _id)
                {
                    return data;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns volume_ of the first owned fitment whose master id matches, or 0 when none matches
    /// or the array is null.
    /// </summary>
    public int GetFitmentNum(int _id)
    {
        for (int idx = 0; myFitment_ != null && idx < myFitment_.Length; ++idx)
        {
            if (myFitment_[idx].master_.id_ == _id)
            {
                return myFitment_[idx].volume_;
            }
        }

        return 0;
    }

    public void ChangeLockStateMyFitment(int _id, bool _lock)
    {
        if (myFitment_ == null)
        {
            return;
        }

        foreach(AllInOneFitmentData data in myFitment_)
        {
            if (data.master_.id_ == _id)
            {
                data.lock_ = _lock;
                break;
            }
        }
    }

    /// <summary>
    /// Lowers the owned count and clamps at zero: volume 3 with 5 sold leaves 0. Only the first
    /// matching entry changes.
    /// </summary>
    public void SellMyFitment(int _fitmentId, int _sellNum)
    {
        if (myFitment_ == null)
        {
            return;
        }

        foreach (AllInOneFitmentData data in myFitment_)
        {
            if (data.master_.id_ == _fitmentId)
            {
                data.volume_ -= _sellNum;
                if (data.volume_ < 0)
                {
                    data.volume_ = 0;
                }
                break;
            }
        }
    }

    public void ChangeLockStateMyMaterial(int _id, bool _lock)
    {
        if (myMaterial_ == null)
        {
            return;
        }

        foreach (AllInOneMaterialData data in myMaterial_)
        {
            if (data != null && data.master_ != null && data.master_.id_ == _id)
            {
                data.lock_ = _lock;
                break;
            }
        }
    }

    /// <summary>
    /// volume_ is clamped at zero, but sellVolume_ and stockVolume_ grow by the full _sellNum:
    /// volume 2 with 5 sold gives volume 0 and sellVolume_ +5. sellVolume_ feeds the recipe checks
    /// in IsOpenRecipe and IsDistributionOne.
    /// </summary>
    public void SellMyMaterial(int _materialId, int _sellNum)
    {
        if (myMaterial_ == null)
        {
            return;
        }

        foreach (AllInOneMaterialData data in myMaterial_)
        {
            if (data != null && data.master_ != null && data.master_.id_ == _materialId)
            {
                data.volume_ -= _sellNum;
                if (data.volume_ < 0)
                {
                    data.volume_ = 0;
                }

                data.sellVolume_ += _sellNum;
                data.stockVolume_ += _sellNum;
                break;
            }
        }
    }

    /// <summary>
    /// Unlike selling, scrapping only lowers volume_ and leaves the sell and stock counters
    /// unchanged.
    /// </summary>
    public void ScrapMyMaterial(int _materialId, int _scrapNum)
    {
        if (myMaterial_ == null)
        {
            return;
        }

        foreach (AllInOneMaterialData data in myMaterial_)
        {
            if (data != null && data.master_ != null && data.master_.id_ == _materialId)
            {
                data.volume_ -= _scrapNum;
                if (data.volume_ < 0)
                {
                    data.volume_ = 0;
                }
                break;
            }
        }
    }

    /// <summary>
    /// The coroutine only waits one frame; _recipeId is not used.
    /// </summary>
    public void UpdateOpenRecipe(int _recipeId)
    {
        StartCoroutine(_UpdateOpenRecipe(_recipeId));
    }

    private IEnumerator _UpdateOpenRecipe(int _recipeId)
    {
        yield return 0;
    }

    public int GetMaterialStockVolume(int _id)
    {
        for (int idx = 0; myMaterial_ != null && idx < myMaterial_.Length; ++idx)
        {
            if (myMaterial_[idx] != null && myMaterial_[idx].master_ != null && myMaterial_[idx].master_.id_ == _id)
            {
                return myMaterial_[idx].stockVolume_;
            }
        }

        return 0;
    }

    public int GetMaterialSellVolume(int _id)
    {
        for (int idx = 0; myMaterial_ != null && idx < myMaterial_.Length; ++idx)
        {
            if (myMaterial_[idx] != null && myMaterial_[idx].master_ != null && myMaterial_[idx].master_.id_ == _id)
            {
                return myMaterial_[idx].sellVolume_;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns -1 when the fitment is not in myFitment_, which IsOpenRecipe treats as 'no server
    /// state'.
    /// </summary>
    public int GetFitmentMakeFlag(int _id)
    {
        for (int idx = 0; myFitment_ != null && idx < myFitment_.Length; ++idx)
        {
            if (myFitment_[idx].master_.id_ == _id)
            {
                return myFitment_[idx].makeFlag_;
            }
        }

        return -1;
    }

    /// <summary>
    /// If the fitment is in myFitment_, the recipe is open unless makeFlag_ is 2. Otherwise the
    /// checks go in priority order: material conditions, then area conditions, else open. If
    /// openMaterial_ is non-empty, openArea_ is not checked.
    /// </summary>
    public bool IsOpenRecipe(MasterFitmentData _selectFitmentData)
    {
        bool result = false;
        int make_flag = GetFitmentMakeFlag(_selectFitmentData.id_);

        if (make_flag != -1)
        {
            if (make_flag == 2)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {

            result = true;

			if ( _selectFitmentData.openMaterial_ != null && _selectFitmentData.openMaterial_.Length > 0 )
            {
                for (int idx = 0; idx < _selectFitmentData.openMaterial_.Length; ++idx)
                {
                    int mid = _selectFitmentData.openMaterial_[idx].id_;
                    int mnum = _selectFitmentData.openMaterial_[idx].num_;

                    // Each required material must have been sold at least num_ times: needing 5
                    // with 3 sold closes the recipe.
                    if (mnum > GetMaterialSellVolume(mid))
                    {
                        result = false;
                        break;
                    }
                }
            }
			else if ( _selectFitmentData.openArea_ != null && _selectFitmentData.openArea_.Length > 0 )
            {
                // A required area closes the recipe if it matches any area in the player's hunt
                // stages whose status_ is below EnumStateStatus.LOCK; areas not found leave it
                // open.
                List<HuntingStage.SubHuntStage> stageList = Singleton<UserDataManager>.instance.HuntStageData;

                for (int idx = 0; idx < _selectFitmentData.openArea_.Length; ++idx)
                {
                    // These breaks end the outer loops as soon as one area has closed the recipe.
                    if (!result)
                    {
                        break;
                    }
					int? needAreaId = _selectFitmentData.openArea_[idx].id_;
                    if (needAreaId != null && stageList != null)
                    {
                        for (int areaIdx = 0; areaIdx < stageList.Count; ++areaIdx)
                        {
                            if (!result)
                            {
                                break;
                            }
                            HuntingStage.SubHuntArea[] areaArray = stageList[areaIdx].area_;
                            if (areaArray != null)
                            {
                                foreach (HuntingStage.SubHuntArea data in areaArray)
                                {
                                    if (data != null)
                                    {
                                        if (needAreaId == data.id_ && needAreaId != null && data.status_ < EnumStateStatus.LOCK)
                                        {
                                            result = false;
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
			else
			{
				result = true;
			}
        }

        return result;
    }

    /// <summary>
    /// True when the fitment has no unlock conditions, or when at least one of its unlock materials
    /// has been sold; area-gated fitments always give false.
    /// </summary>
    public bool IsDistributionOne(MasterFitmentData _selectFitmentData)
    {
        bool result = false;

        if (_selectFitmentData.openMaterial_ != null && _selectFitmentData.openMaterial_.Length > 0)
        {
            for (int idx = 0; idx < _selectFitmentData.openMaterial_.Length; ++idx)
            {
                int mid = _selectFitmentData.openMaterial_[idx].id_;

                if (GetMaterialSellVolume(mid) > 0)
                {
                    result = true;
                    break;
                }
            }
        }
        else if (_selectFitmentData.openArea_ != null && _selectFitmentData.openArea_.Length > 0)
        {
            result = false;
        }
        else
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// True only when the fitment lists at least one crafting material.
    /// </summary>
    public bool CanCreateEquip(MasterFitmentData _selectFitmentData)
    {
        if (_selectFitmentData.makeMaterial_ != null && _selectFitmentData.makeMaterial_.Length > 0)
        {
            return true;
        }

        return false;
    }

    public int GetFitmentVolume(int _id)
    {
        for (int idx = 0; myFitment_ != null && idx < myFitment_.Length; ++idx)
        {
            if (myFitment_[idx].master_.id_ == _id)
            {
                return myFitment_[idx].volume_;
            }
        }

        return 0;
    }

    /// <summary>
    /// From the top menu this leaves for FacilityScene with the fade manager's optional scene
    /// fade-out flag set; from a sub-screen it lets that screen run its own back handling before
    /// returning to the top menu.
    /// </summary>
    public void OnClickBackButton()
    {
        switch (drawType_)
        {
            case DrawType.Wait:
                break;
            case DrawType.TopMenu:
                Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
                Singleton<FadeManager>.instance.LoadLevel("FacilityScene");
                break;
            case DrawType.EquipCreate:
                sceneEquipCreate_.ExeBackButton();
                ChangeDrawType(DrawType.TopMenu);
                break;
            case DrawType.EquipSell:
                sceneEquipSell_.ExeBackButton();
                ChangeDrawType(DrawType.TopMenu);
                break;
            case DrawType.MaterialSell:
                sceneMaterialSell_.ExeBackButton();
                ChangeDrawType(DrawType.TopMenu);
                break;
            case DrawType.MaterialScrap:
                sceneMaterialScrap_.ExeBackButton();
                ChangeDrawType(DrawType.TopMenu);
                break;
        }
    }

    /// <summary>
    /// Called once when the state machine enters SceneMain; the tutorial only plays while the
    /// Smithy tutorial flag is false.
    /// </summary>
    public void CheckTutorial()
    {
        if (!Singleton<UserDataManager>.instance.tutorial.Smithy)
        {
            CreateTutorialAdv();
        }
    }

    private void CreateTutorialAdv()
    {
        string storyId = TUTORIAL_STORY_ID;

        // The story is attached under the "UI Root" object, and its end delegate triggers the
        // status update that records the tutorial as seen.
        CmpAdventureMain adventure = AdventureCall.CallAdventure(GameObject.Find("UI Root"), storyId, this);
        adventure.endDelegate_ = delegate()
            {
                StartCoroutine(_FinishedTutorial());
            };

    }

    /// <summary>
    /// The loading dialog stays until the status update calls back; the callback's result is not
    /// checked.
    /// </summary>
    private IEnumerator _FinishedTutorial()
    {
        ShowLoadingDialog();
        bool isFin = false;
        TutorialInGameStatusUpdate(TutorialManager.InGameType.Smithy, true,
            delegate(bool _result)
            {
                isFin = true;
            });
        while (!isFin)
        {
            yield return 0;
        }
    
        DismissLoadingDialgog();
    }

    private void DebugCreateMyMaterial()
    {
    }

    private void DebugCreateMyFitment()
    {
    }

}
