/*
 * Drives one territory tile on the war map. It shows a player, enemy or boss-enemy sprite chosen
 * from its TerritoryData, passes taps on visible, uncleared tiles to a callback, and runs three
 * timed alpha sequences. StartSuppression, StartBossAppearance and StartFadeIn each store a
 * completion callback and enter a STATE. SetState then runs that state's entry actions (sounds,
 * timer reset, sprite or visibility change), and Update advances the state each frame until it
 * returns to NON. Suppression pauses in SUPPRESSION_EFFECT until the death-effect animator reports
 * its end through OnEndAnimatorPlayerDelegate. All sequences share one state, one TimeKeeper and
 * one sprite alpha, so starting a sequence replaces whichever one is running.
 */
using UnityEngine;

//=============================
//大戦場の各フィールド
[RequireComponent(typeof(SpriteRenderer))]
public class CmpTerritoryField : CmpTouchManager.CmpTarget 
{
    /// <summary>
    /// Completion callbacks for the three sequences; each Start method stores one, and it is
    /// invoked when that sequence finishes.
    /// </summary>
    public delegate void SuppressionFinied();
    public delegate void BossAppearanceFinied();
    public delegate void FadeInFinied();

    public OnTapTerritoryField tapCallback_;

    private SuppressionFinied suppressionFinied_;
    private BossAppearanceFinied bossAppearanceFiniedFinied_;
	private FadeInFinied fadeInFinied_;
    /// <summary>
    /// Receives this field's index and data on a valid tap; set through SetTapDelegate or the
    /// public field.
    /// </summary>
    public delegate void OnTapTerritoryField(int _index , TerritoryData _data);
    /// <summary>
    /// Child effect created by the three-argument SetData and destroyed in OnDestroy.
    /// </summary>
    public GameObject effectDeathInstance_;
    /// <summary>
    /// Assigned only by the three-argument SetData; SUPPRESSION_EFFECT plays it, so that overload
    /// must run before StartSuppression.
    /// </summary>
    private CmpAnimatorPlayer cmpAnimatorPlayer_;

    private SpriteRenderer spriteRenderer_;
    private int index_;
    private TerritoryData territoryData_;
    /// <summary>
    /// Changed only by SetVisiable, never by SetSpriteAlpha; it starts false, and OnTouchUp ignores
    /// taps while it is false.
    /// </summary>
    private bool isVisiable_;

    private STATE state_;

    /// <summary>
    /// NON is idle and Update does nothing for it. Suppression runs EFFECT, FADE, CHANGE, END_WAIT;
    /// boss appearance runs BOSS_APPEARANCE_FADE then BOSS_APPEARANCE_END_WAIT; fade-in runs
    /// FADE_IN then FADE_IN_END_WAIT.
    /// </summary>
    private enum STATE
    {
        NON,
        SUPPRESSION_END_WAIT,
        SUPPRESSION_EFFECT,
        SUPPRESSION_FADE,
        SUPPRESSION_CHANGE,
        BOSS_APPEARANCE_END_WAIT,
        BOSS_APPEARANCE_FADE,
		FADE_IN,
		FADE_IN_END_WAIT,
    }

    //---------------------------------------------
    //制圧
    readonly float SUPPRESSION_FADE_OUT_SPEED = 0.02f;
    /// <summary>
    /// Alpha steps are per frame: from 1, fading out at 0.02 takes 50 frames, and fading back in at
    /// 0.1 takes 10. The wait is in milliseconds.
    /// </summary>
    readonly float SUPPRESSION_FADE_IN_SPEED = 0.1f;
    readonly int SUPPRESSION_CHANGE_WAIT = 300;

    //ボスTERRITORY
    readonly float BOSS_APPEARANCE_FADE_IN_SPEED = 0.02f;
    /// <summary>
    /// The hidden boss tile waits BOSS_APPEARANCE_WAIT ms, gains 0.02 alpha per frame (50 frames),
    /// then holds BOSS_APPEARANCE_FINISH_WAIT ms before its callback.
    /// </summary>
    readonly int BOSS_APPEARANCE_WAIT = 1000;
    readonly int BOSS_APPEARANCE_FINISH_WAIT = 500;

    /// <summary>
    /// Shared by every timed state; each waiting state's entry in SetState calls SetTime to restart
    /// it.
    /// </summary>
    private TimeKeeper timeKeeper_ = new TimeKeeper();


    /// <summary>
    /// Sprite names looked up in the Territory resource category by SetSprite(string).
    /// </summary>
    public static readonly string IMAGE_NAME_TERRYTORY_PLAYER = "player";
    public static readonly string IMAGE_NAME_TERRYTORY_ENEMY = "enemy";
    public static readonly string IMAGE_NAME_TERRYTORY_BOSS_EENEMY = "bossenemy";

    //------------------------------------------------------------

    void Awake()
    {
        state_ = STATE.NON;

        // RequireComponent guarantees this renderer exists; every alpha and sprite change goes
        // through it.
        spriteRenderer_ = base.gameObject.GetComponent<SpriteRenderer>();
    }

    void Start () 
    {
        // Registers with the touch manager so the OnTouch overrides receive input; OnDestroy
        // detaches again.
        CmpTouchManager.Attach(this);
    }

	void OnDestroy()
	{
        CmpTouchManager.Detach(this);

        if (effectDeathInstance_ != null)
        {
            GameObject.Destroy(effectDeathInstance_);
        }
	}

	
	// Update is called once per frame
	void Update () 
    {
        switch (state_)
        {
            // No per-frame work; OnEndAnimatorPlayerDelegate moves on to SUPPRESSION_FADE when the
            // animation ends.
            case STATE.SUPPRESSION_EFFECT:
                break;

            case STATE.SUPPRESSION_FADE:
                // SetSpriteAlpha clamps, so the alpha lands on exactly 0 and the equality test
                // below is reached despite float error in the 0.02 steps.
                SetSpriteAlpha(spriteRenderer_.color.a - SUPPRESSION_FADE_OUT_SPEED);

                //消えた
                if (spriteRenderer_.color.a == 0f)
                {
                    SetState(STATE.SUPPRESSION_CHANGE);
                }
                break;

            case STATE.SUPPRESSION_CHANGE:
                // Once the timer allows, alpha rises 0.1 per frame from 0, with the last step
                // clamped to exactly 1. The player sprite was already swapped in on entry.
                if (timeKeeper_.CheckPassageMillis(SUPPRESSION_CHANGE_WAIT) == true)
                {
                    //絵を変える
                    SetSpriteAlpha(spriteRenderer_.color.a + SUPPRESSION_FADE_IN_SPEED);

                    if (spriteRenderer_.color.a == 1f)
                    {
                        SetState(STATE.SUPPRESSION_END_WAIT);
                    }
                }
                break;

            case STATE.SUPPRESSION_END_WAIT:
                // The suppression callback already ran when this state was entered, so one frame
                // later the field just goes idle.
                SetState(STATE.NON);
                break;



            case STATE.BOSS_APPEARANCE_FADE:

                // Alpha starts at 0 from SetVisiable(false). After the wait it climbs 0.02 per
                // frame, reaching 1 through the clamp.
                if (timeKeeper_.CheckPassageMillis(BOSS_APPEARANCE_WAIT) == true)
                {
                    //絵を変える
                    SetSpriteAlpha(spriteRenderer_.color.a + BOSS_APPEARANCE_FADE_IN_SPEED);

                    if (spriteRenderer_.color.a == 1f)
                    {
                        SetState(STATE.BOSS_APPEARANCE_END_WAIT);
                    }
                }
                break;


            case STATE.BOSS_APPEARANCE_END_WAIT:
                // After the finish wait the callback fires, and then the field returns to idle.
                if (timeKeeper_.CheckPassageMillis(BOSS_APPEARANCE_FINISH_WAIT) == true)
                {
                    if(bossAppearanceFiniedFinied_ != null)
                    {
                        bossAppearanceFiniedFinied_();
                    }
                    SetState(STATE.NON);
                }
                break;


            case STATE.FADE_IN:

                // Adds 0.06 per frame from the current alpha, which StartFadeIn does not reset.
                // From 0 that takes 17 frames: 16 steps reach 0.96, and the 17th clamps to 1.
                if( timeKeeper_.CheckPassageMillis(1)== true)
                {
                    SetSpriteAlpha(spriteRenderer_.color.a + (BOSS_APPEARANCE_FADE_IN_SPEED * 3));

                    if( spriteRenderer_.color.a == 1f)
                    {
                        SetState(STATE.FADE_IN_END_WAIT);
                    }
                }
                break;

            case STATE.FADE_IN_END_WAIT:
				// Entry to this state called SetVisiable(true), which re-enables taps; here the
				// callback fires and the field goes idle.
				if( timeKeeper_.CheckPassageMillis(1) == true)
                {
					if( fadeInFinied_ != null)
                    {
						fadeInFinied_();
                    }
                    SetState(STATE.NON);
                }
                break;


        }       
	}

    /// <summary>
    /// Entry actions run first and state_ is assigned last, so the suppression callback runs before
    /// state_ changes. NON has no entry action.
    /// </summary>
    private void SetState(STATE _state)
    {
        switch( _state )
        {
            case STATE.SUPPRESSION_EFFECT:
                {
                    SoundManager.instance.Play( SoundType.SE, SoundResource.TerritorySE(SoundResource.SE_TERRITORY_TYPE.SUPPRESSION) );
                    // Plays the death effect; its end comes back through the delegate attached in
                    // SetData.
                    cmpAnimatorPlayer_.Play();
                }
                break;

            case STATE.SUPPRESSION_FADE:
                {
                    // Starts the fade-out from full opacity whatever the current alpha is.
                    SetSpriteAlpha(1f);
                }
                break;

            case STATE.SUPPRESSION_CHANGE:
                {
                    SoundManager.instance.Play( SoundType.SE, SoundResource.TerritorySE(SoundResource.SE_TERRITORY_TYPE.POP) );  
                    timeKeeper_.SetTime();
                    // Swaps to the player sprite while alpha is 0, so the change stays hidden
                    // until the fade-in.
                    SetSprite(IMAGE_NAME_TERRYTORY_PLAYER);
                }
                break;

            case STATE.SUPPRESSION_END_WAIT:
                {
                    if(suppressionFinied_ != null)
                    {
                        suppressionFinied_();
                    }
                }
                break;

            case STATE.BOSS_APPEARANCE_END_WAIT:
                {
                    SoundManager.instance.Play( SoundType.SE, SoundResource.TerritorySE(SoundResource.SE_TERRITORY_TYPE.BOSS_POP) );
                    timeKeeper_.SetTime();
                    // Snaps alpha to 1 and sets isVisiable_, so taps are accepted again.
                    SetVisiable(true);
                }
                break;

            case STATE.BOSS_APPEARANCE_FADE:
                {
                    timeKeeper_.SetTime();
                    // Hides the boss tile and blocks taps during the wait and fade.
                    SetVisiable(false);
                }
                break;

            case STATE.FADE_IN_END_WAIT:
                {
                    timeKeeper_.SetTime();
                    SetVisiable(true);
                }
                break;

            case STATE.FADE_IN:
                {
                    SoundManager.instance.Play( SoundType.SE, SoundResource.TerritorySE(SoundResource.SE_TERRITORY_TYPE.BOSS_POP) );
                    timeKeeper_.SetTime();
                }
                break;
        }

        state_ = _state;
    }

    public void SetVisiable(bool _visiable)
    {
        // Keeps the renderer's RGB and sets only alpha to 0 or 1, together with the tap-gating
        // flag.
        Color fadeColor = spriteRenderer_.color;

        if (_visiable == true)
        {
            fadeColor.a = 1f;
        }
        else
        {
            fadeColor.a = 0f;            
        }

        isVisiable_ = _visiable;
        spriteRenderer_.color = fadeColor;
    }

    /// <summary>
    /// Clamps to the range 0 to 1; for example, 0.01 minus 0.02 gives -0.01, which is stored as 0.
    /// Leaves isVisiable_ untouched.
    /// </summary>
    public void SetSpriteAlpha(float a)
    {
        Color fadeColor = spriteRenderer_.color;
        fadeColor.a = a;

        if( fadeColor.a < 0f)
        {
            fadeColor.a = 0f;
        }

        if( fadeColor.a > 1f)
        {
            fadeColor.a = 1f;
        }
        
        spriteRenderer_.color = fadeColor;
    }

    public void SetData(TerritoryData _data,int _index,GameObject _effectDeathPrefab)
    {
        territoryData_ = _data;
        index_ = _index;
                
        // Created at the world origin, then parented with local position zero so it sits on this
        // field. It stays inactive until played.
        effectDeathInstance_ = (GameObject)Instantiate(_effectDeathPrefab, Vector3.zero, Quaternion.identity);

        effectDeathInstance_.transform.parent = base.gameObject.transform;
        effectDeathInstance_.transform.localPosition = Vector3.zero;

        cmpAnimatorPlayer_ = effectDeathInstance_.AddComponent<CmpAnimatorPlayer>();
        // The animation end calls OnEndAnimatorPlayerDelegate, which continues the suppression
        // sequence.
        cmpAnimatorPlayer_.delegate_ = new CmpAnimatorPlayer.OnEndAnimatorPlayerDelegate(OnEndAnimatorPlayerDelegate);
        effectDeathInstance_.SetActive(false);

        SetSprite(territoryData_.clearStatus_,territoryData_.isBoss_);
    }

    /// <summary>
    /// Stores data and index only; it creates no effect and leaves the sprite unchanged.
    /// </summary>
    public void SetData(TerritoryData _data,int _index)
    {
        territoryData_ = _data;
        index_ = _index;
    }

    private void SetSprite( WarData.CLEAR_STATUS _clearStaus,bool _isBoss)
    {
        // Reads the stored data's status. CLEAR shows the player sprite, NOT_CLEAR shows the boss
        // or enemy sprite, and any other status leaves the sprite as it is.
        switch( territoryData_.clearStatus_ )
        {
            case WarData.CLEAR_STATUS.CLEAR:
                {
                    SetSprite(IMAGE_NAME_TERRYTORY_PLAYER);
                }
                break;

            case WarData.CLEAR_STATUS.NOT_CLEAR:
                {
                    if( _isBoss == true )
                    {  
                        SetSprite(IMAGE_NAME_TERRYTORY_BOSS_EENEMY);
                    }
                    else
                    {
                        SetSprite(IMAGE_NAME_TERRYTORY_ENEMY);
                    }

                }
                break;
        }
    }

    private void SetSprite( string _fileName)
    {
        spriteRenderer_.sprite = ResourceLoader.instance.GetSprite( RCATEGORY.Territory,_fileName);
    }

    /// <summary>
    /// Cleared fields are rejected with a log, and their callback is never called; otherwise the
    /// callback runs after the fade back in completes.
    /// </summary>
    public void StartSuppression(SuppressionFinied _callback)
    {
        //クリアしていたら処理しない
        if (territoryData_.clearStatus_ == WarData.CLEAR_STATUS.CLEAR)
        {
            TraceLogUtility.Log("# StartSuppression error CLEAR_STATUS.CLEAR");
            return;
        }

        suppressionFinied_ = _callback;
        SetState(STATE.SUPPRESSION_EFFECT);
    }

    /// <summary>
    /// Only boss fields run this sequence; for any other field the callback is never called.
    /// </summary>
    public void StartBossAppearance(BossAppearanceFinied _callback)
    {
        //ボスでなかったら処理しない
        if (territoryData_.isBoss_ == false)
        {
            TraceLogUtility.Log("# StartSuppression error Not boss");
            return;
        }

        bossAppearanceFiniedFinied_ = _callback;
        SetState(STATE.BOSS_APPEARANCE_FADE);
    }

    /// <summary>
    /// Only non-boss fields run this sequence. The callback is optional and is null-checked before
    /// use.
    /// </summary>
    public void StartFadeIn(FadeInFinied _callback = null)
    {
        if (territoryData_.isBoss_ == true)
        {
            TraceLogUtility.Log("# StartSuppression error Not boss");
            return;
        }

        fadeInFinied_ = _callback;
        SetState(STATE.FADE_IN);
    }

    public int GetIndex()
    {
        return index_;
    }

    public void SetTapDelegate( OnTapTerritoryField _callback )
    {
        tapCallback_ = _callback;
    }

    //---------------------------------------------------------------

    public override void OnTouchDown( Vector3 _touchPos)
    {
    }

    public override void OnTouchDrag( Vector3 _touchPos)
    {

    }

    public override void OnTouchUp( Vector3 _touchPos)
    {
        TraceLogUtility.Log("# CmpTerritoryField OnTouchUp");

        // A tap counts only when SetVisiable(true) was the last visibility call, data is present,
        // and the field is not cleared.
        if (isVisiable_ == false)
        {
            return;
        }

        if( territoryData_ == null)
        {
            return;
        }

        if( territoryData_.clearStatus_ == WarData.CLEAR_STATUS.CLEAR)
        {
            return;
        }

        SoundResource.SE_COMMON_TYPE _type = SoundResource.SE_COMMON_TYPE.BUTTON;
        SoundManager.instance.Play( SoundType.SE, SoundResource.CommonSE(_type) );

        // Records an analytics event for the battle button before passing the tap on.
        GoogleAnalyticsManager.Instance.LogEvent("行動検証","大戦>大戦画面","戦闘ボタン押下",1);
        
        if( tapCallback_ != null)
        {
            tapCallback_( index_ , territoryData_);
        }
    }

    //アニメーション終了時に呼ばれる
    public void OnEndAnimatorPlayerDelegate(GameObject obj)
    {
        // Hides the finished effect and starts the fade-out; Update never leaves
        // SUPPRESSION_EFFECT by itself.
        obj.SetActive(false);
        SetState(STATE.SUPPRESSION_FADE);
    }
}
