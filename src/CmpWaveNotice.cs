/*
 * Plays battle notices such as wave and floor starts, boss and link cut-ins, and result banners
 * through a small state machine. The Load coroutine opens a sprite bundle, makes one child effect
 * per NoticeEffectType except None, preloads each and stores it in noticeItemList_, so requests
 * must come after Load finishes. A request records the type and sets Begin; the next Update shows
 * and plays the effect, hooks its open and close callbacks, and moves to Anim. When the close
 * callback sets Finish, Update reports through animationDelegate_ and returns to Idle. Boss and
 * Link change the camera depth while they play, and Start and Floor show a skip button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ウェーブの始まりと終りを告げるCmp
public class CmpWaveNotice : MonoBehaviour
{
    public static readonly string PrefabPath = "Prefabs/Hunting/Parts/";
    /// <summary>
    /// Indexed by (int)NoticeEffectType, so the order must follow the enum's values.
    /// </summary>
    public static readonly string[] PrefabList = {
        "NoticeEffect_Lose",
        "NoticeEffect_Escape",
        "NoticeEffect_Timeup",
        "NoticeEffect_Wave",
        "NoticeEffect_Clear",
        "NoticeEffect_Win",
        "NoticeEffect_Danger",
        "CutInEffect_Boss",
        "CutInEffect_Link",
        "NoticeEffect_Floor"
    };

    public Camera camera_;
    /// <summary>
    /// Null until Load completes, and the Begin step indexes it directly.
    /// </summary>
    private Dictionary<Battle.NoticeEffectType, CmpNoticeEffectBase> noticeItemList_;
    private CmpNoticeEffectBase currentNoticeItem_;

    public UIButton uiSkipButton_;
    CmpUITweenControl uiSkipTweenControl_;

    private Battle.NoticeEffectType noticeEffectType_;

	public delegate void OnAnimationFinished(Battle.NoticeEffectType _type);
    public delegate void OnAnimationWait(Battle.NoticeEffectType _type);
    public OnAnimationWait noticeWaitDelegate_;

    public OnAnimationFinished animationDelegate_;

	private enum State
	{
		Idle	= 0,
		Begin,
		Anim,
        Finish,
	}
    /// <summary>
    /// Moves Idle → Begin (request) → Anim (playing) → Finish (closed) → Idle.
    /// </summary>
    State state_;

    /// <summary>
    /// Also holds the floor number for Floor notices.
    /// </summary>
    int waveNo_;
    int waveMax_;

    Sprite unitSprite_;
    string serifText_;

    SpriteAsset spriteAsset_;

    void OnDestroy()
    {
        //オブジェクト参照保持の解除
        noticeWaitDelegate_ = null;
		animationDelegate_ = null;

        uiSkipButton_ = null;
        uiSkipTweenControl_ = null;
        currentNoticeItem_ = null;
        if (noticeItemList_ != null) {
            noticeItemList_.Clear();
            noticeItemList_ = null;
        }

        unitSprite_ = null;

        serifText_ = null;

        camera_ = null;
    }

    void Awake()
    {
        if (uiSkipButton_)
        {
            this.uiSkipTweenControl_ = uiSkipButton_.GetComponent<CmpUITweenControl>();
        }
    }

    void Start()
    {
        this.state_ = State.Idle;
    }

    public IEnumerator Load()
    {
        yield return 0;

        bool res = false;
        // res is set whether or not loading succeeds; on failure spriteAsset_ stays null, and that
        // null is what each effect's Load receives.
        SpriteAsset.Load( SpriteAsset.BUNDLE.hunt_notice_effect, (_data) =>{
            if (_data.isSuccess()){ spriteAsset_ = _data; }
            TraceLogUtility.Log("Hunt_notice_effect : " + _data.isSuccess());
            res = true;
        });

        while (!res) { yield return 0; }

        noticeItemList_ = new Dictionary<Battle.NoticeEffectType, CmpNoticeEffectBase>();
        foreach (Battle.NoticeEffectType type in System.Enum.GetValues(typeof(Battle.NoticeEffectType)))
        {
            if (type == Battle.NoticeEffectType.None)
            {
                continue;
            }

            // Each prefab name is looked up by the enum's integer value.
            string prefabName = PrefabList[(int)type];
            GameObject prefab = null;
            Singleton<ResourceLoader>.instance.LoadPrefab(
                PrefabPath + prefabName, (GameObject _prefab) => {
                    prefab = _prefab;
                    if (_prefab == null)
                    {
                        TraceLogUtility.ErrorLog("CmpWaveNotice#Load " + PrefabPath + prefabName + " Not Found!");
                    }
                }
            );

            yield return 0;
            // Waits frames until the load callback delivers the prefab.
            while (prefab == null)
            {
                yield return 0;
            }

            GameObject noticeObj = Instantiate(prefab) as GameObject;
            noticeObj.transform.parent = this.transform;
            noticeObj.transform.localPosition = Vector3.zero;
            CmpNoticeEffectBase cmpNotice = noticeObj.GetComponent<CmpNoticeEffectBase>();

            yield return 0;

            // MEMO: prefabにラベル設定するためNGUIエラーが起きないよう仕様回避
            //       setActive(true)時に起きている初回アクセス時のBundleAsset&Prefab情報を事前取得
            yield return StartCoroutine(cmpNotice.Load(spriteAsset_));

            // Each enum value is visited once, so Add never meets a duplicate key here.
            noticeItemList_.Add(type, cmpNotice);
        }

        yield return 0;

        // The bundle is closed only after every effect has preloaded from it.
        if (spriteAsset_ != null)
        {
            spriteAsset_.CloseBundle();
            spriteAsset_ = null;
        }
    }

    void Update()
    {
        switch (state_)
        {
            case State.Idle:
                {
                    return;
                }
            case State.Begin:
                {
                    this.SetVisible(true);
                    // The callbacks are reassigned on every play, so an effect reports only to
                    // this component's handlers.
                    this.currentNoticeItem_ = noticeItemList_[noticeEffectType_];
                    this.currentNoticeItem_.openDelegate_ = new CmpNoticeEffectBase.OnOpenDelegate(OnNoticeOpen);
                    this.currentNoticeItem_.closeDelegate_ = new CmpNoticeEffectBase.OnCloseDelegate(OnNoticeFinish);

                    if (noticeEffectType_ == Battle.NoticeEffectType.Start)
                    {
                        // These casts expect the Start and Floor prefabs to carry CmpNoticeWave
                        // and the Boss and Link prefabs to carry CmpNoticeCutin; any other
                        // component throws InvalidCastException.
                        CmpNoticeWave cmpWave = (CmpNoticeWave)this.currentNoticeItem_;
                        cmpWave.Play(noticeEffectType_, waveNo_, waveMax_);
                    }
                    else if (noticeEffectType_ == Battle.NoticeEffectType.Floor)
                    {
                        CmpNoticeWave cmpWave = (CmpNoticeWave)this.currentNoticeItem_;
                        cmpWave.Play(noticeEffectType_, waveNo_);
                    }
                    else if (noticeEffectType_ == Battle.NoticeEffectType.Boss ||
                             noticeEffectType_ == Battle.NoticeEffectType.Link)
                    {
                        CmpNoticeCutin cmpCutin = (CmpNoticeCutin)this.currentNoticeItem_;
                        cmpCutin.Play(noticeEffectType_, unitSprite_, serifText_);
                    }
                    else
                    {
                        this.currentNoticeItem_.Play(noticeEffectType_);
                    }

                    //ボタン表示
                    if (noticeEffectType_ == Battle.NoticeEffectType.Start ||
                        noticeEffectType_ == Battle.NoticeEffectType.Floor)
                    {
                        if (this.uiSkipButton_ != null)
                        {
                            // The entrance tween plays only when the button was hidden, so a
                            // repeat request does not replay it.
                            if (!this.uiSkipButton_.gameObject.activeSelf)
                            {
                                if (uiSkipTweenControl_)
                                {
                                    this.uiSkipTweenControl_.Play();
                                }
                            }
                            this.uiSkipButton_.gameObject.SetActive(true);
                            // The handler is removed again in OnFinished or OnWaveSkipButton.
                            EventDelegate.Add(this.uiSkipButton_.onClick, this.OnWaveSkipButton);
                        }
                    }

                    // Anim does nothing; it waits for OnNoticeFinish to move the state on.
                    state_ = State.Anim;
                    break;
                }
            case State.Anim:
                {
                    break;
                }
            case State.Finish:
                {
                    // OnFinished reports noticeEffectType_ before it is reset to None, so this
                    // order matters.
                    this.OnFinished();
                    unitSprite_ = null;
                    serifText_ = null;
                    noticeEffectType_ = Battle.NoticeEffectType.None;
                    this.currentNoticeItem_ = null;
                    break;
                }
        }
    }

    private void SetCameraDepth(bool _isNguiBack)
    {
        if (camera_)
        {
            // Unity renders lower-depth cameras first, so true gives depth 1 and false gives 3.
            if (_isNguiBack)
            {
                camera_.depth = 1.0f;
            }
            else
            {
                camera_.depth = 3.0f;
            }
        }
    }

    /// <summary>
    /// 表示するかどうか
    /// </summary>
    public void SetVisible(bool _isVisible)
    {

        if (_isVisible)
        {
            this.gameObject.transform.localPosition = new Vector3(0, 0, 0.0f);
        }
        else
        {
            // Hidden by moving 10 units up in local space rather than by deactivating, so the
            // children keep running.
            this.gameObject.transform.localPosition = new Vector3(0, 10f, 0.0f);
        }
    }

    // info
    public void RequestWaveStart(int _waveNo, int _waveMax)
    {
        this.waveNo_ = _waveNo;
        this.waveMax_ = _waveMax;
        this.RequestNotice(Battle.NoticeEffectType.Start);
    }

    public void RequestFloorStart(int _floorNo)
    {
        // The floor number shares waveNo_ with the wave start.
        this.waveNo_ = _floorNo;
        this.RequestNotice(Battle.NoticeEffectType.Floor);
    }
    
    public void RequestCutinBoss(Sprite _unitSprite, string _text)
    {
        this.unitSprite_ = _unitSprite;
        this.serifText_ = _text;
        this.RequestNotice(Battle.NoticeEffectType.Boss);
    }

    public void RequestCutinLink(Sprite _unitSprite, string _text)
    {
        this.unitSprite_ = _unitSprite;
        this.serifText_ = _text;
        this.RequestNotice(Battle.NoticeEffectType.Link);
    }

    public void RequestNotice(Battle.NoticeEffectType _type)
    {
        // This overwrites any pending type and sets Begin without closing a notice that is already
        // playing.
        this.noticeEffectType_ = _type;

        if (noticeEffectType_ == Battle.NoticeEffectType.Boss ||
            noticeEffectType_ == Battle.NoticeEffectType.Link)
        {
            // Depth is restored by OnNoticeFinish when the cut-in closes.
            SetCameraDepth(true);
        }

        this.state_ = State.Begin;
    }


    public void RequestNoticeClose() {
        if (this.currentNoticeItem_ != null) {
            this.currentNoticeItem_.Close();
        }
    }

    public void RequestDangerFinish()
    {
        if(noticeEffectType_ == Battle.NoticeEffectType.Danger)
        {
            // The cast runs only while a Danger notice is current.
            CmpNoticeDanger cmp = (CmpNoticeDanger)this.currentNoticeItem_;
            cmp.RequestFinish();
        }
    }

    private void OnFinished()
    {
        if (this.uiSkipButton_ != null)
        {
            this.uiSkipButton_.gameObject.SetActive(false);
            EventDelegate.Remove(this.uiSkipButton_.onClick, this.OnWaveSkipButton);

        }

        if (this.animationDelegate_ != null)
        {
            // Called with the type that just finished, after the skip button is hidden and
            // unhooked.
            this.animationDelegate_(this.noticeEffectType_);
        }

        this.state_ = State.Idle;
    }

    // NOTE: NGUI.UIPlayAnimation.cs delegateMethodCaller参照
    public void OnNoticeOpen(CmpNoticeEffectBase _notice) {

        if (_notice == null) {
            return;
        }

        // Escape, Clear and Win notify noticeWaitDelegate_ when they open; all other types are
        // ignored here.
        switch (_notice.noticeEffectType_)
        {
            case Battle.NoticeEffectType.Escape:
            case Battle.NoticeEffectType.Clear:
            case Battle.NoticeEffectType.Win:
                {
                         if (this.noticeWaitDelegate_ != null)
                        {
                            this.noticeWaitDelegate_(_notice.noticeEffectType_);
                        }
                    break;
                }

            default:
                {
                    break;
                }
        }

    }

    public void OnNoticeFinish(CmpNoticeEffectBase _notice)
    {
        if (_notice == null) {
            return;
        }

        if (_notice.noticeEffectType_ == Battle.NoticeEffectType.Boss ||
            _notice.noticeEffectType_ == Battle.NoticeEffectType.Link)
        {
            // Restores the depth that RequestNotice raised for cut-ins.
            SetCameraDepth(false);
        }

        // Cleanup is deferred to the next Update's Finish step.
        state_ = State.Finish;
    }

    public void OnWaveSkipButton()
    {
        if (this.uiSkipButton_ != null)
        {
            // Hides the button and unhooks the handler before closing, so repeated clicks cannot
            // close twice.
            this.uiSkipButton_.gameObject.SetActive(false);
            EventDelegate.Remove(this.uiSkipButton_.onClick, this.OnWaveSkipButton);

        }

        if (currentNoticeItem_)
        {
            currentNoticeItem_.Close();
        }
    }

}
