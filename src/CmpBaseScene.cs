/*
 * Abstract base for scene controllers. Its private Awake, Start, Update and OnDestroy do shared
 * setup and teardown, then call the abstract _Awake, _Start, _Update and _OnDestroy that each
 * scene implements. Setup finds the "UI Root" object, the footer menu and the user data singleton,
 * builds a hidden common loading dialog and adds a screen-keeper panel. It also offers a loading
 * dialog with a one-shot finish action, BGM helpers and an Android back-key quit dialog. Tutorial
 * status updates go to the server with retry, and tutorial scenes are routed from here.
 */
using API;
using Dialog;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Resources = UnityEngine.Resources;

public abstract class CmpBaseScene : MonoBehaviour
{
    public bool IsWebViewCheck
    {
        get
        {
            return this.isWebViewCheck_;
        }
        set
        {
            this.isWebViewCheck_ = value;
        }
    }

    private void OnDestroy()
    {
        // The scene hook runs first, while every shared reference is still set.
        this._OnDestroy();
        if (this.loadingDialog_ != null)
        {
            this.loadingDialog_.Clear();
            this.loadingDialog_ = null;
        }
        this.loadingDialogFinishAction_ = null;
        this.uiRootObject_ = null;
        this.uiFooter_ = null;
        this.userData_ = null;
        // Collection and asset unloading come after the references above are dropped, so what they
        // held can be reclaimed.
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    private void Awake()
    {
        this.userData_ = Singleton<UserDataManager>.instance;
        // The footer lookup, the loading dialog and the quit dialog all search under or parent to
        // this object.
        this.uiRootObject_ = GameObject.Find("UI Root");
        if (this.uiRootObject_ == null)
        {
            TraceLogUtility.WarningLog("CmpBaseScene#Awake \"UI Root\" Not Found.");
        }
        if (this.uiFooter_ == null && this.uiRootObject_ != null)
        {
            GameObject gameObject = this.uiRootObject_.FindDeep("Footer", true);
            if (gameObject != null)
            {
                this.uiFooter_ = gameObject.GetComponent<CmpFooterMenu>();
            }
        }
        if (this.uiFooter_ != null)
        {
            // Every footer entry is disabled while the tutorial is in progress and enabled
            // otherwise.
            if (Singleton<UserDataManager>.instance.IsTutorial())
            {
                this.uiFooter_.SetEnabledAll(false);
            }
            else
            {
                this.uiFooter_.SetEnabledAll(true);
            }
        }
        // Time speed, touch input and the quit and web-view flags are reset for every scene. The
        // scene's own _Awake runs last, so it sees them prepared.
        TimeKeeper.Start();
        TimeKeeper.Speed(1f);
        CmpTouchManager.SetTouchable(true);
        this.isQuitCheck_ = false;
        this.isWebViewCheck_ = false;
        this.purchaseState_ = CmpBaseScene.PurchaseState.Idle;
        this._Awake();
    }

    private void Start()
    {
        // The screen keeper is created a frame later by the coroutine, but the loading dialog is
        // built synchronously, so _Start may already call ShowLoadingDialog.
        base.StartCoroutine(this.UIScreenKeeperCreate());
        this.LoadCommonLoadingDialog();
        this._Start();
    }

    private void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // GetKey is true on every frame the key is held. isQuitCheck_ limits this to one quit
            // dialog until that dialog is dismissed.
            if (Input.GetKey(KeyCode.Escape) && !this.isQuitCheck_)
            {
                // The back key is ignored while the loading dialog is visible, while a fade runs,
                // in BootScene, or when IsWebViewCheck is set. These returns, and the one after
                // opening the dialog, skip _Update for that frame.
                if (this.loadingDialog_ != null && this.loadingDialog_.IsVisible())
                {
                    return;
                }
                if (Singleton<FadeManager>.instance.IsFade())
                {
                    return;
                }
                if (Application.loadedLevelName.CompareTo("BootScene") == 0)
                {
                    return;
                }
                if (this.isWebViewCheck_)
                {
                    return;
                }
                base.StartCoroutine(this.ShowApplicationQuitDialog());
                this.isQuitCheck_ = true;
                return;
            }
        }
        this._Update();
    }

    private IEnumerator ShowApplicationQuitDialog()
    {
        // Creating the dialog and showing it are each deferred by one frame.
        yield return 0;
        DialogItem quitItem = DialogManager.CreateDialog("終了確認", null, "アプリを終了しますか？", "いいえ", "はい", false, delegate(int _id, DialogButtonType _type)
        {
            // Only the positive button quits the application. The dismiss callback clears
            // isQuitCheck_, so the back key can open the dialog again.
            if (_type == DialogButtonType.Positive)
            {
                Application.Quit();
                return false;
            }
            return true;
        }, delegate(int _id)
        {
            this.isQuitCheck_ = false;
        }, false, this.uiRootObject_.transform);
        if (quitItem != null)
        {
            quitItem.SetPanelDepth(99);
            quitItem.SetPanelSortOrder(2);
        }
        yield return 0;
        if (quitItem != null)
        {
            quitItem.Show();
        }
        yield break;
    }

    private IEnumerator UIScreenKeeperCreate()
    {
        yield return 0;
        if (this.uiRootObject_ != null)
        {
            UIPanel screenKeepPanel = NGUITools.AddChild<UIPanel>(this.uiRootObject_);
            GameObject keepPanelObj = screenKeepPanel.gameObject;
            keepPanelObj.name = "_UIScreenKeeper";
            keepPanelObj.AddComponent<CmpUIScreenKeeper>();
            screenKeepPanel.depth = 999;
        }
        yield break;
    }

    /// <summary>
    /// Instantiates the loading dialog prefab under the UI root and parks it at y 800. It wraps the
    /// dialog in a DialogItem whose dismiss callback is OnDismissLoadingDialog, then dismisses it
    /// at once, so each scene starts with it hidden.
    /// </summary>
    private void LoadCommonLoadingDialog()
    {
        GameObject original = Singleton<ResourceLoader>.instance.LoadPrefab(CmpBaseScene.LoadingDialogPrefab);
        GameObject gameObject = NGUITools.AddChild(this.uiRootObject_, original);
        this.cmpLoadingDialog_ = gameObject.GetComponent<CmpUIDialog>();
        this.cmpLoadingDialog_.isSEOpen = false;
        gameObject.transform.localPosition = new Vector3(0f, 800f, 0f);
        this.loadingDialog_ = DialogManager.CustomDialog(this.cmpLoadingDialog_, null, new OnDismissDialogDelegate(this.OnDismissLoadingDialog));
        this.loadingDialog_.Dismiss();
    }

    public void ShowLoadingDialog()
    {
        if (this.cmpLoadingDialog_)
        {
            // Moves the dialog back from its parked y 800 position to the centre before showing
            // it.
            this.cmpLoadingDialog_.transform.localPosition = Vector3.zero;
        }
        if (this.loadingDialog_ != null)
        {
            this.loadingDialog_.Show();
        }
    }

    public void DismissLoadingDialgog(Action _action = null)
    {
        // The action is stored before dismissing so OnDismissLoadingDialog can run it. A second
        // call before that replaces the pending action.
        this.loadingDialogFinishAction_ = _action;
        if (this.loadingDialog_ != null)
        {
            this.loadingDialog_.Dismiss();
        }
    }

    /// <summary>
    /// Runs the pending finish action at most once and clears it, so a later dismiss without an
    /// action runs nothing.
    /// </summary>
    public void OnDismissLoadingDialog(int _id)
    {
        if (this.loadingDialogFinishAction_ != null)
        {
            this.loadingDialogFinishAction_();
        }
        this.loadingDialogFinishAction_ = null;
    }

    /// <summary>
    /// Picks the BGM from the active scene name. HuntingScene gets BGM_HUNT; the stage select,
    /// territory and war info scenes get BGM_AREA; WarScene gets BGM_WAR; any other non-empty name
    /// gets BGM_ALL. An empty name plays nothing. Subclasses may override this.
    /// </summary>
    public virtual void PlaySceneBGM(float _fadeTime = 1f)
    {
        string loadedLevelName = Application.loadedLevelName;
        if (!string.IsNullOrEmpty(loadedLevelName))
        {
            if (loadedLevelName.Equals("HuntingScene"))
            {
                this.PlayBGM(SoundResource.BGM_TYPE.BGM_HUNT, _fadeTime);
            }
            else if (loadedLevelName.Equals("HuntingStageSelectScene") || loadedLevelName.Equals("TerritoryScene") || loadedLevelName.Equals("WarInfoScene"))
            {
                this.PlayBGM(SoundResource.BGM_TYPE.BGM_AREA, _fadeTime);
            }
            else if (loadedLevelName.Equals("WarScene"))
            {
                this.PlayBGM(SoundResource.BGM_TYPE.BGM_WAR, _fadeTime);
            }
            else
            {
                this.PlayBGM(SoundResource.BGM_TYPE.BGM_ALL, _fadeTime);
            }
        }
    }

    public void PlayBGM(SoundResource.BGM_TYPE _bgmType, float _fadeTime = 1f)
    {
        // currentBGM_ is recorded before playing, so it changes even when SoundManager throws.
        // Every exception from the call is swallowed.
        this.currentBGM_ = _bgmType;
        try
        {
            // The enum member's name is used as the sound label.
            Singleton<SoundManager>.instance.Play(SoundType.BGM, _bgmType.ToString(), _fadeTime);
        }
        catch
        {
        }
    }

    public void BeginningPlayBGM(SoundResource.BGM_TYPE _bgmType, bool _beginning = false)
    {
        this.currentBGM_ = _bgmType;
        try
        {
            Singleton<SoundManager>.instance.PlayBGM(_bgmType.ToString(), _beginning);
        }
        catch
        {
        }
    }

    /// <summary>
    /// This overload and the one below record _bgmType in currentBGM_ but play the sound named by
    /// _label.
    /// </summary>
    public void PlayBGM(SoundResource.BGM_TYPE _bgmType, string _label, float _fadeTime = 1f)
    {
        this.currentBGM_ = _bgmType;
        try
        {
            Singleton<SoundManager>.instance.Play(SoundType.BGM, _label, _fadeTime);
        }
        catch
        {
        }
    }

    public void BeginningPlayBGM(SoundResource.BGM_TYPE _bgmType, string _label, bool _beginning = false)
    {
        this.currentBGM_ = _bgmType;
        try
        {
            Singleton<SoundManager>.instance.PlayBGM(_label, _beginning);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Unlike the play helpers, this method and the two below have no try block, so SoundManager
    /// exceptions propagate.
    /// </summary>
    public void StopBGM(float _feadTime = 0f)
    {
        Singleton<SoundManager>.instance.StopBGM(_feadTime);
    }

    public bool isPlayingBGM()
    {
        return Singleton<SoundManager>.instance.isPlayingBGM();
    }

    public void pauseBGM()
    {
        Singleton<SoundManager>.instance.PauseBGM();
    }

    public virtual void OnApplicationPause(bool pauseStatus)
    {
        // The base class only stores and logs the flag.
        this.isScenePause_ = pauseStatus;
        TraceLogUtility.Log("CmpBaseScene#OnApplicationPause isScenePause=" + this.isScenePause_);
    }

    public void BuyShopItem(string _productId, Action<bool> _purchaseCallback)
    {
        base.StartCoroutine(this._BuyShopItem(_productId, _purchaseCallback));
    }

    private IEnumerator _BuyShopItem(string _productId, Action<bool> _purchaseCallback)
    {
        yield return 0;
        this.purchaseState_ = CmpBaseScene.PurchaseState.Purchase;
        while (this.purchaseState_ != CmpBaseScene.PurchaseState.Purchase)
        {
            yield return 0;
        }
        this.ShowLoadingDialog();
        this.purchaseState_ = CmpBaseScene.PurchaseState.Receipt;
        this.purchaseState_ = CmpBaseScene.PurchaseState.ServerCheck;
        this.purchaseState_ = CmpBaseScene.PurchaseState.GetConnector;
        yield return new WaitForSeconds(3f);
        this.purchaseState_ = CmpBaseScene.PurchaseState.PlatformEnd;
        this.purchaseState_ = CmpBaseScene.PurchaseState.Finish;
        while (this.purchaseState_ != CmpBaseScene.PurchaseState.Finish)
        {
            yield return 0;
        }
        this.userData_.SpiritStone++;
        this.DismissLoadingDialgog(null);
        yield return 0;
        if (_purchaseCallback != null)
        {
            _purchaseCallback(true);
        }
        this.purchaseState_ = CmpBaseScene.PurchaseState.Idle;
        yield break;
    }

    /// <summary>
    /// Copies a server status snapshot into the user data singleton.
    /// </summary>
    public void SetUserStatus(UserStatusData _data)
    {
        UserDataManager instance = Singleton<UserDataManager>.instance;
        instance.PlayStatus = _data.play_status_;
        instance.SpiritStone = _data.sstone_;
        instance.FreeSpiritStone = _data.sstone_free_;
        instance.PaidSpiritStone = _data.sstone_paid_;
        instance.Gold = _data.money_;
        instance.MaxGold = _data.money_max_;
        instance.Stamina = _data.stamina_;
        instance.MaxStamina = _data.stamina_max_;
        instance.FriendPoint = _data.friend_point_;
        instance.Food = _data.food_;
        instance.MaxFood = _data.food_max_;
        instance.MaxUnit = _data.ownunit_max_;
        instance.FacilitySutff = _data.facilitySutff_;
        instance.Exp = _data.mercenary_exp_;
        instance.Level = _data.mercenary_level_;
        instance.WarPhaseStatus = _data.war_phase_status_;
        // BaseTimeStamina is stamped with the device's local time at the moment of copying,
        // alongside the server's stamina_time_.
        DateTime now = DateTime.Now;
        instance.BaseTimeStamina = CommonUtility.DateToTime(now);
        instance.TimeStamina = _data.stamina_time_;
        // A tutorial status of 0 maps to State_1. Any other value is cast straight to
        // TutorialState, so server numbers must match the enum's values.
        if (_data.tutorial_status_ == 0)
        {
            instance.tutorial.State = TutorialState.State_1;
        }
        else
        {
            instance.tutorial.State = (TutorialState)_data.tutorial_status_;
        }
        instance.tutorial.SetInGameTutorial(_data.tutorial_flag_);
    }

    /// <summary>
    /// Advances the local tutorial state without a server call for five states only: State_7 to
    /// State_8, State_8 to State_9, State_18 to State_19, State_19 to State_20 and State_20 to End.
    /// Each step resets StateNumber to 0; any other state is left alone.
    /// </summary>
    public void TutorialStatusNoApiUpdate()
    {
        if (Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_7)
        {
            Singleton<UserDataManager>.instance.tutorial.State = TutorialState.State_8;
            Singleton<UserDataManager>.instance.tutorial.StateNumber = 0;
        }
        else if (Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_8)
        {
            Singleton<UserDataManager>.instance.tutorial.State = TutorialState.State_9;
            Singleton<UserDataManager>.instance.tutorial.StateNumber = 0;
        }
        else if (Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_18)
        {
            Singleton<UserDataManager>.instance.tutorial.State = TutorialState.State_19;
            Singleton<UserDataManager>.instance.tutorial.StateNumber = 0;
        }
        else if (Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_19)
        {
            Singleton<UserDataManager>.instance.tutorial.State = TutorialState.State_20;
            Singleton<UserDataManager>.instance.tutorial.StateNumber = 0;
        }
        else if (Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_20)
        {
            Singleton<UserDataManager>.instance.tutorial.State = TutorialState.End;
            Singleton<UserDataManager>.instance.tutorial.StateNumber = 0;
        }
    }

    /// <summary>
    /// With _next, the status sent is the one NextTutorialState returns; otherwise the current
    /// state is sent again. The local state changes only after the server accepts it.
    /// </summary>
    public void TutorialStatusUpdate(Action<TutorialState> _callback, bool _next = true)
    {
        int num = (int)Singleton<UserDataManager>.instance.tutorial.State;
        if (_next)
        {
            num = (int)Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
        }
        base.StartCoroutine(this.TutorialStatusConnect(num, _callback));
    }

    private IEnumerator TutorialStatusConnect(int _status, Action<TutorialState> _callback)
    {
        TraceLogUtility.Log("[#tutorial] TutorialStatusConnect UpdateState=" + _status);
        this.ShowLoadingDialog();
        yield return 0;
        // The loading dialog is dismissed whether the request succeeds or fails. On success the
        // state is set locally and passed to the callback.
        Singleton<Connector>.instance.SetUserBasic(delegate(Response _res)
        {
            this.DismissLoadingDialgog(null);
            if (_res.isSuccess())
            {
                Singleton<UserDataManager>.instance.tutorial.State = (TutorialState)_status;
                if (_callback != null)
                {
                    _callback(Singleton<UserDataManager>.instance.tutorial.State);
                }
            }
            else
            {
                // On failure, the error dialog's button restarts this coroutine with the same
                // status and callback, which shows the loading dialog again. Every press repeats
                // the request.
                Singleton<Connector>.instance.LaunchError(_res, this.uiRootObject_, delegate(DialogButtonType _type)
                {
                    base.StartCoroutine(this.TutorialStatusConnect(_status, _callback));
                }, true);
            }
        }, Connector.UserBasicType_int.TutorialStatus, _status);
        yield break;
    }

    public void TutorialInGameStatusUpdate(TutorialManager.InGameType _inGameType, bool _flag, Action<bool> _callback)
    {
        base.StartCoroutine(this.TutorialInGameStatusConnect(_inGameType, _flag, _callback));
    }

    private IEnumerator TutorialInGameStatusConnect(TutorialManager.InGameType _inGameType, bool _flag, Action<bool> _callback)
    {
        this.ShowLoadingDialog();
        yield return 0;
        // The whole in-game flag word is sent, built by BitFlag from the current InGameFlag,
        // _inGameType and _flag. Local flags change only once the server accepts it.
        int requestInGameFlag = TutorialManager.BitFlag(Singleton<UserDataManager>.instance.tutorial.InGameFlag, _inGameType, _flag);
        Singleton<Connector>.instance.SetUserBasic(delegate(Response _res)
        {
            this.DismissLoadingDialgog(null);
            if (_res.isSuccess())
            {
                Singleton<UserDataManager>.instance.tutorial.SetInGameStatus(_inGameType, _flag);
                if (_callback != null)
                {
                    _callback(_flag);
                }
            }
            else
            {
                // A failure retries the same way as in TutorialStatusConnect.
                Singleton<Connector>.instance.LaunchError(_res, this.uiRootObject_, delegate(DialogButtonType _type)
                {
                    base.StartCoroutine(this.TutorialInGameStatusConnect(_inGameType, _flag, _callback));
                }, true);
            }
        }, Connector.UserBasicType_int.TutorialFlag, requestInGameFlag);
        yield break;
    }

    /// <summary>
    /// Chooses the next scene from the tutorial State, plus StateNumber for State_1, State_7 and
    /// State_18, then loads it through FadeManager. States without a case, and State_1 with
    /// StateNumber outside 0 to 3, leave the name empty and load nothing.
    /// </summary>
    public void TutorialNextScene()
    {
        int stateNumber = Singleton<UserDataManager>.instance.tutorial.StateNumber;
        string text = string.Empty;
        FadeManager instance = Singleton<FadeManager>.instance;
        switch (Singleton<UserDataManager>.instance.tutorial.State)
        {
        case TutorialState.State_1:
            // Example: State_1 with StateNumber 2 sets the optional fade-out and goes to
            // HuntingStoryScene.
            if (stateNumber == 0)
            {
                instance.sceneFadeOutOptional_ = true;
                text = "HuntingStoryScene";
            }
            else if (stateNumber == 1)
            {
                text = "LogoProductionScene";
            }
            else if (stateNumber == 2)
            {
                instance.sceneFadeOutOptional_ = true;
                text = "HuntingStoryScene";
            }
            else if (stateNumber == 3)
            {
                text = "NameRegistrationScene";
            }
            break;
        case TutorialState.State_2:
            instance.sceneFadeOutOptional_ = true;
            text = "HuntingStoryScene";
            break;
        case TutorialState.State_3:
            // BGM stops at once before each HuntingScene transition.
            this.StopBGM(0f);
            instance.sceneFadeOutOptional_ = true;
            text = "HuntingScene";
            break;
        case TutorialState.State_7:
            if (stateNumber == 0)
            {
                instance.sceneFadeOutOptional_ = true;
                text = "HuntingStoryScene";
            }
            else if (1 <= stateNumber)
            {
                text = "AbilityLearningScene";
            }
            break;
        case TutorialState.State_8:
            text = "HuntingAbilityFormationScene";
            break;
        case TutorialState.State_9:
            instance.sceneFadeOutOptional_ = true;
            text = "HuntingStoryScene";
            break;
        case TutorialState.State_10:
            this.StopBGM(0f);
            instance.sceneFadeOutOptional_ = true;
            text = "HuntingScene";
            break;
        case TutorialState.State_13:
            instance.sceneFadeOutOptional_ = true;
            text = "HuntingStoryScene";
            break;
        case TutorialState.State_14:
            this.StopBGM(0f);
            instance.sceneFadeOutOptional_ = true;
            text = "HuntingScene";
            break;
        case TutorialState.State_18:
            if (stateNumber == 0)
            {
                instance.sceneFadeOutOptional_ = true;
                text = "HuntingStoryScene";
            }
            else if (1 <= stateNumber)
            {
                text = "UnitStrengthenScene";
            }
            break;
        case TutorialState.State_19:
            text = "GatshaScene";
            break;
        case TutorialState.State_20:
            text = "HuntingPartyScene";
            break;
        case TutorialState.End:
            // Tutorial completion is traced to analytics before moving to HomeScene.
            GoogleAnalyticsManager.Instance.E_TraceTutorialFinish();
            text = "HomeScene";
            break;
        }
        TraceLogUtility.Log(string.Concat(new object[]
        {
            "Tutorial NextScene: ",
            Singleton<UserDataManager>.instance.tutorial.State,
            ", ",
            Singleton<UserDataManager>.instance.tutorial.StateNumber,
            " : next=",
            text
        }));
        if (!string.IsNullOrEmpty(text))
        {
            Singleton<FadeManager>.instance.LoadLevel(text);
        }
    }

    public static readonly string LoadingDialogPrefab = "Prefabs/CommonUI/LoadingDialog";

    protected UserDataManager userData_;
    protected UserDataManager ahz { get { return userData_; } }	// タイトル・狩り系シーンでの userData_ の呼び名

    protected bool isScenePause_;

    protected GameObject uiRootObject_;

    protected CmpFooterMenu uiFooter_;

    /// <summary>
    /// Created hidden in Start and cleared in OnDestroy; null until Start has run.
    /// </summary>
    protected DialogItem loadingDialog_;

    private CmpUIDialog cmpLoadingDialog_;

    /// <summary>
    /// Held until the loading dialog's dismiss callback runs it.
    /// </summary>
    private Action loadingDialogFinishAction_;

    /// <summary>
    /// The last BGM type requested through the play helpers, whether or not playback succeeded.
    /// </summary>
    public SoundResource.BGM_TYPE currentBGM_;

    /// <summary>
    /// True while a quit dialog is pending.
    /// </summary>
    private bool isQuitCheck_;

    /// <summary>
    /// When true, the Android back key is ignored.
    /// </summary>
    private bool isWebViewCheck_;

    protected CmpBaseScene.PurchaseState purchaseState_;

    /// <summary>
    /// Scene hooks. _OnDestroy runs before shared references are cleared and _Awake at the end of
    /// Awake. _Start runs after the loading dialog is built, and _Update on every frame the
    /// back-key handling does not return early.
    /// </summary>
    public abstract void _OnDestroy();

    public abstract void _Awake();

    public abstract void _Start();

    public abstract void _Update();

    protected enum PurchaseState
    {
        Idle,
        Platform,
        Purchase,
        Receipt,
        ServerCheck,
        GetConnector,
        PlatformEnd,
        Finish,
        Cancel
    }
}
