/*
 * Runs the battle scene for a territory war, for normal play and for a scripted tutorial, as one
 * state machine. Startup reads the scene intent, and an init coroutine loads the player's units
 * and party from the server, or builds a fixed tutorial deck. Each round then builds the battle
 * fields, deals units into five slots, counts down and lets the player throw units until the time
 * runs out or the score bar empties. SetState runs the exit actions of the old state and then the
 * entry actions of the new one. The _Update polling, notice-animation callbacks, fever delegates
 * and server-response coroutines all drive changes through SetState.
 */
using API;
using Dialog;
using LitJson;
using Resources = UnityEngine.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CmpWarScene : CmpBaseScene
{
    /// <summary>
    /// Rounds per battle. OnNoticeEffectFinish ends the battle once currentRound_ goes past 3 after
    /// a time-up.
    /// </summary>
    private const int ROUND_NUM = 3;

    /// <summary>
    /// Units dealt at the start of a round. The CREATE_UNIT step in _Update stops after 3, or
    /// sooner when the deck is smaller.
    /// </summary>
    private const int UNIT_NUM = 3;

    /// <summary>
    /// Number of unit slots, pos_unit0 through pos_unit4. Loops that visit every slot run to 5.
    /// </summary>
    private const int UNIT_NUM_MAX = 5;

    /// <summary>
    /// Battle fields in normal play. The INIT entry sets createFielNum_ to the same 6.
    /// </summary>
    private const int FIELD_NUM = 6;

    /// <summary>
    /// Battle fields in the tutorial. The TUTORIAL_INIT entry sets createFielNum_ to 3, and
    /// tutorialFieldPos_ holds three positions per layout.
    /// </summary>
    private const int TUTORIAL_FIELD_NUM = 3;

    /// <summary>
    /// ConnectionGetPartyData keeps the party deck whose deck_id equals this value, 0.
    /// </summary>
    private const int USER_DECK_NO = 0;

    /// <summary>
    /// Upper bound on the deck size built in _LoadSceneInit, which uses the same literal 100.
    /// </summary>
    private const int DECK_MAX_COUNT = 100;

    /// <summary>
    /// Countdown sprites that ChangeCountDownText shows in order. After the last one the black
    /// filter is hidden.
    /// </summary>
    public UnityEngine.Sprite[] sprite_ready_;

    public GameObject objUIRoot_;

    /// <summary>
    /// Dimming overlay. It is shown while units are dealt, while skipping and at game over. Its
    /// local y is set to 230 on entering COUNT, to 154 after the first countdown sprite, and back
    /// to zero when the Start notice finishes.
    /// </summary>
    public GameObject filter_black_;

    public GameObject text_ready_;

    /// <summary>
    /// Skip-confirmation screen. The SKIP entry shows it and the SKIP exit hides it.
    /// </summary>
    public GameObject screen_skip_;

    public GameObject text_result_;

    /// <summary>
    /// Its BoxCollider2D is enabled by CheckChangeable only while some deck unit is still in
    /// reserve.
    /// </summary>
    public GameObject btn_change_;

    public CmpWarResultWindow cmpWindowWarResult_;

    public CmpWarFarstResultWinodw cmpwindowWarFarstResult_;

    public CmpWarLvupWindow cmpWindowWarLevelup_;

    /// <summary>
    /// On-screen timer. Every call passes the current time left together with currentTimeLeft_.
    /// </summary>
    public CmpWarTimeGauge countdown_;

    /// <summary>
    /// Score bar for the battle. SetUpEnemy seeds it with the enemy's total HP. _Update ends the
    /// round when its score reaches zero, and it also decides win, great victory, game set and the
    /// result type sent to the server.
    /// </summary>
    public CmpWarWaveBar waveBar_;

    public CmpWarTextLabel textLabel_;

    /// <summary>
    /// Touch target shown from CREATE_FIELD until COUNT. It is attached to CmpTouchManager only
    /// during that span.
    /// </summary>
    public CmpWarFilterSkip filter_skip_;

    /// <summary>
    /// Color gauge that triggers fever. RunUnit adds colors to it when a thrown unit hits, and its
    /// start and end delegates are wired to OnStartFever and OnEndFever in the INIT and
    /// TUTORIAL_INIT entries.
    /// </summary>
    public CmpWarCircle colorGauge_;

    /// <summary>
    /// Plays the round, time-up, clear, game-over, escape and fever banners. Its wait and finish
    /// callbacks feed OnNoticeEffectWait and OnNoticeEffectFinish. _OnDestroy clears the reference,
    /// and callers test it before use.
    /// </summary>
    public CmpWarNoticeManager noticeManager_;

    public CmpWarComboBonusEffect combo_effect_;

    public CmpWarSignboardFever signboard_fever_;

    /// <summary>
    /// One component per pos_bf slot, created by MakeField. DestroyActiveBattleField sets it back
    /// to null, and MakeField only builds new fields while it is null.
    /// </summary>
    private CmpWarBattleField[] battleField_;

    public CmpWarBackGround cmpBackGround_;

    /// <summary>
    /// Story dialog currently on screen. _LoadAdventure destroys the previous one before creating
    /// the next.
    /// </summary>
    private CmpAdventureMain cmpAdventureMain_;

    private CmpTutorialEmphasis cmpTutorialEmphasis_;

    public CmpMoveCursorEffect cmpMoveCursorEffect_;

    public SpriteRenderer spriteRendererPlayerIcon_;

    public SpriteRenderer spriteRendererEnemyIcon_;

    public SpriteRenderer spriteRendererCombo_;

    public UILabel playerNameLabel_;

    public UILabel enemyNameLabel_;

    /// <summary>
    /// Always an array of one ArrayList of WarUnitData, and every use indexes element 0. The list
    /// order is the order in which MakeUnit deals units, and RemoveUnit rearranges it.
    /// </summary>
    private ArrayList[] deckList_;

    /// <summary>
    /// Units dealt during the opening of the current round. RestartWave resets it to 0.
    /// </summary>
    private int createEventUnitCount_;

    /// <summary>
    /// Deck index where MakeUnit starts its next scan. It wraps to 0 at the end of the deck.
    /// </summary>
    private int createUnitCount_;

    /// <summary>
    /// Deck index of the unit most recently dealt into pos_unit0. RemoveUnit reorders the deck
    /// around it.
    /// </summary>
    private int current_unit_index_;

    /// <summary>
    /// Index of the next countdown sprite. RestartWave resets it to 0.
    /// </summary>
    private int count_textIndex_;

    /// <summary>
    /// Seconds budget for the current round. It starts at WAVE_TIME_SECONDS and AddBonusTime raises
    /// it, while GetTimeLeft measures the elapsed game time against it.
    /// </summary>
    private float currentTimeLeft_;

    /// <summary>
    /// The player's unit list from the server. It is fetched only in normal play.
    /// </summary>
    private AllInOneUnitData[] userUnitList_;

    /// <summary>
    /// Party deck JSON whose deck_id is 0, or null when the response has none.
    /// </summary>
    private JsonData mainDeck_;

    /// <summary>
    /// Opponent data read from the intent, or fixed values when there is no intent. It supplies the
    /// icon, name, total HP and total defense.
    /// </summary>
    private TerritoryBaseEnemyData enemyData_;

    /// <summary>
    /// Read from the war intent and written back into the territory intent by SetIntent.
    /// </summary>
    private int currentIndex_;

    private int prevExtensionLevel_;

    /// <summary>
    /// False until the first Loading run finishes. Later rounds then skip reloading notices and
    /// sound in MakeFieldLoad.
    /// </summary>
    private bool isFirstLoading_;

    /// <summary>
    /// 0 means not yet looked up, which makes GetLeaderUnitId search userUnitList_. The tutorial
    /// sets -1 so that search is skipped.
    /// </summary>
    private int leaderUnitId_;

    /// <summary>
    /// 0 means not yet summed, which makes GatUserTotalAttack compute it. The tutorial deck builder
    /// and the no-intent path preset it.
    /// </summary>
    private int myTotalAttack_;

    private int currentWarId_;

    private int currentWarPhase_;

    /// <summary>
    /// Number of fields, 6 normally or 3 in the tutorial. It sizes battleField_ and bounds every
    /// loop over pos_bf slots.
    /// </summary>
    private int createFielNum_;

    /// <summary>
    /// Completion flag shared by all three connection coroutines. Each resets it to false and then
    /// waits for it, so two of them must not run at once.
    /// </summary>
    private bool isConnect_;

    /// <summary>
    /// Time.time value from the intent. ConnectionSaveWar subtracts it to report the elapsed
    /// seconds.
    /// </summary>
    private float saveStartTime_;

    /// <summary>
    /// Opponent user id for the save request, -1 when the intent omits it.
    /// </summary>
    private int saveRivalUserId_;

    /// <summary>
    /// Staging timer for the delays between dealing steps, loading, countdown and fever refills.
    /// Many steps call SetTime on it to restart it.
    /// </summary>
    private TimeKeeper timeKeeper_ = new TimeKeeper();

    /// <summary>
    /// Measures play time within a round. SetTime starts it when COUNT is left, and fever pauses
    /// and resumes it.
    /// </summary>
    private TimeKeeper timeKeeper_game_ = new TimeKeeper();

    /// <summary>
    /// 1-based round number, raised after each time-up notice.
    /// </summary>
    private int currentRound_ = 1;

    /// <summary>
    /// Counts throws since the last ability icon. When it reaches 5, the next replenish of
    /// pos_unit0 creates an ability icon instead of a unit and resets it to 0. It starts at 1, so
    /// the first icon comes after four units have been thrown from pos_unit0.
    /// </summary>
    private int count_unitUse_ = 1;

    /// <summary>
    /// NON in normal play. In the tutorial it is FARST for the first round and SECOND from
    /// TUTORIAL_FREE_PLAY1 onward, which changes field layout, deck and score reset.
    /// </summary>
    public CmpWarScene.TUTORIAL_STATUS localTutorialStatus_;

    /// <summary>
    /// Rewards parsed from the save response. A non-empty list leads to the FARST_RESULT window.
    /// </summary>
    private List<RewardData> rewardList_;

    /// <summary>
    /// Non-null only when the experience gained changes the player's level. It triggers the
    /// LEVEL_UP_RESULT window.
    /// </summary>
    private MasterMercenaryExp masterMercenaryData_;

    /// <summary>
    /// Length of a round in seconds. INIT, TUTORIAL_INIT and RestartWave reset the timer to it.
    /// </summary>
    public int WAVE_TIME_SECONDS = 20;

    public float ENEMY_ATTACK_TIME_SECONDS_MIN = 0.6f;

    public float ENEMY_ATTACK_TIME_SECONDS_MAX = 0.9f;

    /// <summary>
    /// Five alternative layouts, each giving six local (x, y) positions for pos_bf0 through
    /// pos_bf5. RestartWave picks one layout at random every normal round.
    /// </summary>
    private static readonly float[][][] fieldPos_ = new float[][][]
    {
        new float[][]
        {
            new float[]
            {
                -3f,
                2.2f
            },
            new float[]
            {
                0f,
                1.5f
            },
            new float[]
            {
                3f,
                2.2f
            },
            new float[]
            {
                -3f,
                0.15f
            },
            new float[]
            {
                0f,
                -0.65f
            },
            new float[]
            {
                3f,
                0.15f
            }
        },
        new float[][]
        {
            new float[]
            {
                -3f,
                2.2f
            },
            new float[]
            {
                0f,
                1.7f
            },
            new float[]
            {
                3f,
                2.2f
            },
            new float[]
            {
                -3f,
                -0.65f
            },
            new float[]
            {
                0f,
                -0.15f
            },
            new float[]
            {
                3f,
                -0.65f
            }
        },
        new float[][]
        {
            new float[]
            {
                -3f,
                1.4f
            },
            new float[]
            {
                0f,
                1.8f
            },
            new float[]
            {
                3f,
                2.2f
            },
            new float[]
            {
                -3f,
                -0.65f
            },
            new float[]
            {
                0f,
                -0.25f
            },
            new float[]
            {
                3f,
                0.25f
            }
        },
        new float[][]
        {
            new float[]
            {
                -3f,
                2.2f
            },
            new float[]
            {
                0f,
                1.8f
            },
            new float[]
            {
                3f,
                1.4f
            },
            new float[]
            {
                -3f,
                0.25f
            },
            new float[]
            {
                0f,
                -0.25f
            },
            new float[]
            {
                3f,
                -0.65f
            }
        },
        new float[][]
        {
            new float[]
            {
                -3f,
                1.8f
            },
            new float[]
            {
                0f,
                1.8f
            },
            new float[]
            {
                3f,
                1.8f
            },
            new float[]
            {
                -3f,
                -0.35f
            },
            new float[]
            {
                0f,
                -0.35f
            },
            new float[]
            {
                3f,
                -0.35f
            }
        }
    };

    /// <summary>
    /// The tutorial's single layout of three (x, y) positions for pos_bf0 through pos_bf2.
    /// </summary>
    private static readonly float[][][] tutorialFieldPos_ = new float[][][]
    {
        new float[][]
        {
            new float[]
            {
                -3f,
                -0.2f
            },
            new float[]
            {
                -0.2f,
                1.5f
            },
            new float[]
            {
                2f,
                -0.4f
            }
        }
    };

    /// <summary>
    /// Current state. It can only be changed through SetState, which assigns it after running the
    /// entry actions.
    /// </summary>
    public CmpWarScene.STATE state_
    {
        get;
        private set;
    }

    public override void _Awake()
    {
    }

    /// <summary>
    /// Resets the sound, ability and result-aggregate singletons and restarts the shared
    /// TimeKeeper. It hides the game UI and reads the intent before entering a state, because
    /// SetUpEnemy needs enemyData_ and the INIT and TUTORIAL_INIT exits use it. Touch stays off in
    /// the tutorial until its script enables it.
    /// </summary>
    public override void _Start()
    {
        TraceLogUtility.Log("#CmpWarScene warname : " + WarData.GetInstance().warName_);
        Singleton<WarSound>.instance.Initialize();
        Singleton<WarAbility>.instance.Clear();
        WarResultAggregate.Clear();
        TimeKeeper.Start();
        this.SetVisiableUI(false);
        this.SetUpIntentData();
        if (!WarData.GetInstance().isTutorial_)
        {
            CmpTouchManager.SetTouchable(true);
            this.SetState(CmpWarScene.STATE.INIT);
        }
        else
        {
            CmpTouchManager.SetTouchable(false);
            this.SetState(CmpWarScene.STATE.TUTORIAL_INIT);
        }
    }

    /// <summary>
    /// Releases the singletons started in _Start, checking each for null first because they may
    /// already be gone during teardown.
    /// </summary>
    public override void _OnDestroy()
    {
        if (Singleton<WarSound>.instance != null)
        {
            Singleton<WarSound>.instance.Terminate();
        }
        if (WarResourceLoader.GetInstance() != null)
        {
            WarResourceLoader.GetInstance().Clear();
        }
        if (WarResultAggregate.GetInstance() != null)
        {
            WarResultAggregate.Clear();
        }
        this.noticeManager_ = null;
    }

    /// <summary>
    /// Per-frame polling for the states that wait on time or score. Every other state moves on
    /// through callbacks.
    /// </summary>
    public override void _Update()
    {
        switch (this.state_)
        {
            // Starts the field-building coroutine once, then switches to LOADING so the next frame
            // does not start it again.
            case CmpWarScene.STATE.CREATE_FIELD:
                base.StartCoroutine(this.MakeFieldLoad());
                this.SetState(CmpWarScene.STATE.LOADING);
                break;
            case CmpWarScene.STATE.CREATE_UNIT:
                // Deals up to three opening units, one per timer tick: 1000 ms before the first
                // and 200 ms between the rest. A deck of two stops after two.
                if (this.createEventUnitCount_ < 3 && this.createEventUnitCount_ < this.deckList_[0].Count)
                {
                    if (this.timeKeeper_.CheckPassageMillis((this.createEventUnitCount_ != 0) ? 200 : 1000))
                    {
                        if (this.createEventUnitCount_ == 0)
                        {
                            this.filter_black_.SetActive(true);
                        }
                        // Fills slots from pos_unit2 down to pos_unit0, so the third unit dealt
                        // lands in pos_unit0 and becomes current_unit_index_.
                        GameObject gameObject = GameObject.Find("pos_unit" + (2 - this.createEventUnitCount_));
                        bool flag = this.MakeUnit(gameObject.transform, this.createEventUnitCount_);
                        if (flag)
                        {
                            this.createEventUnitCount_++;
                        }
                        // The timer restarts even when MakeUnit found no reserved unit, so the
                        // attempt is simply retried after the next 200 or 1000 ms.
                        this.timeKeeper_.SetTime();
                    }
                }
                else
                {
                    this.SetState(CmpWarScene.STATE.COUNT_PREV);
                }
                break;
            case CmpWarScene.STATE.COUNT_PREV:
                // One second after dealing ends, and in round 1 only once the gauge's opening
                // animation reports done, the countdown starts.
                if (this.timeKeeper_.CheckPassageSeconds(1.0))
                {
                    bool flag2 = true;
                    if (this.colorGauge_ != null && this.currentRound_ == 1)
                    {
                        flag2 = this.colorGauge_.ExternalFirstAnimUpdate();
                    }
                    if (flag2)
                    {
                        this.timeKeeper_.SetTime();
                        this.SetState(CmpWarScene.STATE.COUNT);
                    }
                }
                break;
            case CmpWarScene.STATE.WAIT:
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY2:
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY1:
                {
                    // Play loop shared by normal play and the two tutorial free-play states.
                    float timeLeft = this.GetTimeLeft();
                    // During fever the countdown and the end checks are suspended, and empty slots
                    // are refilled instead.
                    if (this.colorGauge_.isFever())
                    {
                        this.FeverMakeUnit();
                        if (this.signboard_fever_ != null)
                        {
                            this.signboard_fever_.SetCountNum(this.colorGauge_.getFeverTime());
                        }
                    }
                    else
                    {
                        this.countdown_.SetTimeLeft(timeLeft, this.currentTimeLeft_);
                        // An empty score bar is checked before the timer, so a bar that empties on
                        // the same frame the time runs out leads to GAMEOVER rather than TIMEUP.
                        if (this.waveBar_.GetScore() <= 0f)
                        {
                            this.SetState(CmpWarScene.STATE.GAMEOVER);
                        }
                        else if (timeLeft <= 0f)
                        {
                            this.SetState(CmpWarScene.STATE.TIMEUP);
                        }
                    }
                    break;
                }
            // Tutorial fever states only refill slots. They never end the round on time or score.
            case CmpWarScene.STATE.TUTORIAL_FEVER_EFFECT_WAIT:
            case CmpWarScene.STATE.TUTORIAL_FEVER_PLAY_RULE:
            case CmpWarScene.STATE.TUTORIAL_FEVER_FREE_PLAY:
                if (this.colorGauge_.isFever())
                {
                    this.FeverMakeUnit();
                    if (this.signboard_fever_ != null)
                    {
                        this.signboard_fever_.SetCountNum(this.colorGauge_.getFeverTime());
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Performs a state change in three steps: the exit actions of the current state_, then the
    /// entry actions of _state, then the assignment. Entry actions therefore still see the old
    /// state_, which matters for isWaitState and GetTimeLeft called from inside them.
    /// </summary>
    private void SetState(CmpWarScene.STATE _state)
    {
        // Exit actions, keyed on the state being left.
        switch (this.state_)
        {
            // Leaving the countdown starts the play clock and lets every dealt unit in the five
            // slots act normally again.
            case CmpWarScene.STATE.COUNT:
                this.text_ready_.SetActive(false);
                this.timeKeeper_game_.SetTime();
                for (int i = 0; i < 5; i++)
                {
                    GameObject gameObject = GameObject.Find("pos_unit" + i);
                    foreach (Transform transform in gameObject.transform)
                    {
                        CmpWarUnit component = transform.gameObject.GetComponent<CmpWarUnit>();
                        if (component != null)
                        {
                            component.SetChangeOnly(false);
                        }
                    }
                }
                break;
            case CmpWarScene.STATE.WAIT:
                CmpTouchManager.SetTouchable(false);
                break;
            // Leaving SKIP, whether through No or Yes, restarts the shared TimeKeeper and lifts
            // the overlay.
            case CmpWarScene.STATE.SKIP:
                this.screen_skip_.SetActive(false);
                TimeKeeper.Start();
                this.filter_black_.SetActive(false);
                break;
            // Icons are set on leaving INIT rather than on entering it, because only then has
            // _LoadSceneInit fetched the units that GetLeaderUnitId searches.
            case CmpWarScene.STATE.INIT:
                this.spriteRendererPlayerIcon_.sprite = WarData.GetInstance().GetIconSprite(WarData.GetUnitImageName(this.GetLeaderUnitId()));
                this.spriteRendererEnemyIcon_.sprite = WarData.GetInstance().GetIconSprite(this.enemyData_.imageName_);
                if (this.cmpBackGround_ != null)
                {
                    this.cmpBackGround_.SetSpriteBackGround(Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.War, "back002"));
                }
                this.spriteRendererCombo_.sprite = WarResourceLoader.GetInstance().spr_string_List_[WarResourceLoader.WARMOJI_COMBO];
                break;
            // Same as the INIT exit, except that the player's icon holder and name label are
            // hidden for the tutorial.
            case CmpWarScene.STATE.TUTORIAL_INIT:
                this.spriteRendererPlayerIcon_.sprite = WarData.GetInstance().GetIconSprite(WarData.GetUnitImageName(this.GetLeaderUnitId()));
                this.spriteRendererPlayerIcon_.gameObject.transform.parent.gameObject.SetActive(false);
                this.playerNameLabel_.enabled = false;
                this.spriteRendererEnemyIcon_.sprite = WarData.GetInstance().GetIconSprite(this.enemyData_.imageName_);
                if (this.cmpBackGround_ != null)
                {
                    this.cmpBackGround_.SetSpriteBackGround(Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.War, "back002"));
                }
                this.spriteRendererCombo_.sprite = WarResourceLoader.GetInstance().spr_string_List_[WarResourceLoader.WARMOJI_COMBO];
                break;
        }
        // Entry actions, keyed on the state being entered.
        switch (_state)
        {
            // Normal start: six fields, gauge delegates wired, gauge prepared for round 1, a full
            // timer, then the server-backed loading coroutine.
            case CmpWarScene.STATE.INIT:
                this.localTutorialStatus_ = CmpWarScene.TUTORIAL_STATUS.NON;
                this.createFielNum_ = 6;
                if (this.colorGauge_)
                {
                    this.colorGauge_.startFeverDelegate_ = new CmpWarCircle.OnStartFever(this.OnStartFever);
                    this.colorGauge_.endFeverDelegate_ = new CmpWarCircle.OnEndFever(this.OnEndFever);
                    if (this.currentRound_ == 1)
                    {
                        this.colorGauge_.FirstRoundSetup();
                    }
                }
                this.countdown_.SetTimeLeft((float)this.WAVE_TIME_SECONDS, (float)this.WAVE_TIME_SECONDS);
                this.currentTimeLeft_ = (float)this.WAVE_TIME_SECONDS;
                this.isFirstLoading_ = false;
                base.StartCoroutine(this._LoadSceneInit());
                break;
            // Tutorial start: three fields and the scripted deck. The gauge's first-round setup is
            // not called here.
            case CmpWarScene.STATE.TUTORIAL_INIT:
                this.localTutorialStatus_ = CmpWarScene.TUTORIAL_STATUS.FARST;
                this.createFielNum_ = 3;
                if (this.colorGauge_)
                {
                    this.colorGauge_.startFeverDelegate_ = new CmpWarCircle.OnStartFever(this.OnStartFever);
                    this.colorGauge_.endFeverDelegate_ = new CmpWarCircle.OnEndFever(this.OnEndFever);
                }
                this.countdown_.SetTimeLeft((float)this.WAVE_TIME_SECONDS, (float)this.WAVE_TIME_SECONDS);
                this.currentTimeLeft_ = (float)this.WAVE_TIME_SECONDS;
                this.isFirstLoading_ = false;
                base.StartCoroutine(this._LoadSceneTutorialInit());
                break;
            // Each round begins here. RestartWave clears the old fields and units and repositions
            // the slots, and _Update then builds the fields. Touch stays off in the tutorial.
            case CmpWarScene.STATE.CREATE_FIELD:
                this.filter_black_.SetActive(false);
                this.RestartWave();
                this.filter_skip_.gameObject.SetActive(true);
                CmpTouchManager.Attach(this.filter_skip_);
                if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
                {
                    CmpTouchManager.SetTouchable(true);
                }
                else
                {
                    switch (this.localTutorialStatus_)
                    {
                        case CmpWarScene.TUTORIAL_STATUS.FARST:
                        case CmpWarScene.TUTORIAL_STATUS.SECOND:
                            CmpTouchManager.SetTouchable(false);
                            break;
                    }
                }
                break;
            case CmpWarScene.STATE.CREATE_UNIT:
            case CmpWarScene.STATE.COUNT_PREV:
                break;
            // Removes the skip touch target and asks for the round-start banner.
            // OnNoticeEffectFinish moves on when a Start notice ends.
            case CmpWarScene.STATE.COUNT:
                this.filter_skip_.gameObject.SetActive(false);
                CmpTouchManager.Detach(this.filter_skip_);
                if (this.noticeManager_)
                {
                    this.noticeManager_.RequestRoundStart(this.currentRound_);
                }
                {
                    // Raises the overlay to y 230 for the countdown. ChangeCountDownText later
                    // lowers it to 154.
                    Vector3 localPosition = this.filter_black_.transform.localPosition;
                    localPosition.y = 230f;
                    this.filter_black_.transform.localPosition = localPosition;
                }
                break;
            case CmpWarScene.STATE.WAIT:
                CmpTouchManager.SetTouchable(true);
                break;
            case CmpWarScene.STATE.SKIP:
                this.screen_skip_.SetActive(true);
                TimeKeeper.Stop();
                this.filter_black_.SetActive(true);
                break;
            // Clears all five slots, returning their units to reserve, before the time-up banner.
            // Its finish callback ends the round.
            case CmpWarScene.STATE.TIMEUP:
                CmpTouchManager.SetTouchable(false);
                this.DestroyActiveParty();
                this.timeKeeper_.SetTime();
                if (this.noticeManager_)
                {
                    this.noticeManager_.RequestNotice(CmpWarNoticeManager.Type.Timeup);
                }
                break;
            // Reached on a time-up after the last round or on an empty score bar. The banner is
            // Clear when waveBar_ reports a win and Gameover otherwise, and only the loss plays
            // the lose sound.
            case CmpWarScene.STATE.GAMEOVER:
                this.timeKeeper_.SetTime();
                this.filter_black_.SetActive(true);
                if (this.noticeManager_)
                {
                    CmpWarNoticeManager.Type type = (!this.IsWin()) ? CmpWarNoticeManager.Type.Gameover : CmpWarNoticeManager.Type.Clear;
                    if (type == CmpWarNoticeManager.Type.Gameover)
                    {
                        Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.LOSE);
                    }
                    this.noticeManager_.RequestNotice(type);
                }
                break;
            // Saves the result and fills the result window from the response: bonus text, exp,
            // food, gold, material, any unlocked stage and the reward list.
            case CmpWarScene.STATE.RESULT:
                base.StartCoroutine(this.ConnectionSaveWar(delegate(JsonData _jsonData)
                {
                    this.cmpWindowWarResult_.SetBounsMessae(CmpWarResultWindow.CreateBounsMessage(this.waveBar_.GetResult(), WarData.GetVictoryCoefficient(this.waveBar_.GetResult())));
                    this.cmpWindowWarResult_.textExp_.text = string.Empty + _jsonData.GetInt("exp");
                    this.cmpWindowWarResult_.textFood_.text = string.Empty + _jsonData.GetInt("food");
                    this.cmpWindowWarResult_.textGold_.text = string.Empty + _jsonData.GetInt("gold");
                    this.cmpWindowWarResult_.textMaterial_.text = string.Empty + _jsonData.GetInt("material");
                    JsonData json = _jsonData.GetJson("unlock_stage");
                    if (json != null)
                    {
                        int id = json.GetInt("stage_id");
                        this.cmpWindowWarResult_.SetNewStageMessage(CmpWarResultWindow.CreateNewStageMessage(WarData.GetUnlockStageName(id)));
                    }
                    JsonData[] jsonArray = _jsonData.GetJsonArray("reward");
                    this.rewardList_ = new List<RewardData>();
                    if (jsonArray != null)
                    {
                        foreach (JsonData _data in jsonArray)
                        {
                            RewardData item = new RewardData(_data);
                            this.rewardList_.Add(item);
                        }
                    }
                    this.masterMercenaryData_ = null;
                    // Looks up the level that matches the current exp plus the exp gained. For
                    // example, if the player is level 5 and the total reaches a level-6 entry,
                    // that entry is kept for the level-up window.
                    MasterMercenaryExp data = MasterMercenaryExp.GetData(Singleton<UserDataManager>.instance.Exp + _jsonData.GetInt("exp"), -1);
                    if (Singleton<UserDataManager>.instance.Level != data.level_)
                    {
                        this.masterMercenaryData_ = data;
                    }
                    // Closing the result window leads to level-up, then rewards, then the
                    // territory scene, skipping any step that has nothing to show.
                    this.cmpWindowWarResult_.closeFinishDelegate_ = delegate()
                    {
                        if (this.masterMercenaryData_ != null)
                        {
                            this.SetState(CmpWarScene.STATE.LEVEL_UP_RESULT);
                        }
                        else if (this.masterMercenaryData_ == null && this.rewardList_.Count != 0)
                        {
                            this.SetState(CmpWarScene.STATE.FARST_RESULT);
                        }
                        else
                        {
                            this.GotoTeritoryScreen(false);
                        }
                    };
                    this.cmpWindowWarResult_.Open();
                }, this.waveBar_.GetResult()));
                break;
            // Shows the new level and stamina. Closing it leads to rewards if any exist, otherwise
            // to the territory scene.
            case CmpWarScene.STATE.LEVEL_UP_RESULT:
                if (this.masterMercenaryData_ == null)
                {
                    this.GotoTeritoryScreen(false);
                }
                this.cmpWindowWarLevelup_.SetMercenaryLevel(this.masterMercenaryData_.level_);
                this.cmpWindowWarLevelup_.SetStamina(Singleton<UserDataManager>.instance.MaxStamina, this.masterMercenaryData_.stamina_);
                this.cmpWindowWarLevelup_.closeFinishDelegate_ = delegate()
                {
                    if (this.rewardList_.Count != 0)
                    {
                        this.SetState(CmpWarScene.STATE.FARST_RESULT);
                    }
                    else
                    {
                        this.GotoTeritoryScreen(false);
                    }
                };
                this.cmpWindowWarLevelup_.Open();
                break;
            // Rewards need icon sprites loaded first, so the window is opened from a coroutine.
            case CmpWarScene.STATE.FARST_RESULT:
                base.StartCoroutine(this.ShowFarstResultWindow());
                break;
            // Player confirmed retreat: the shared TimeKeeper stays stopped, and the Escape
            // banner's finish callback saves a loss.
            case CmpWarScene.STATE.ESCAPE:
                TimeKeeper.Stop();
                if (this.noticeManager_)
                {
                    Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.LOSE);
                    this.noticeManager_.RequestNotice(CmpWarNoticeManager.Type.Escape);
                }
                break;
            // Each tutorial rule state disables touch and plays a story script. The story's end
            // callback then enters the next state.
            case CmpWarScene.STATE.TUTORIAL_CARDINAL_RULE:
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_1, delegate
                {
                    this.SetState(CmpWarScene.STATE.TUTORIAL_FIRST_TRHOW);
                }));
                break;
            // First guided throw. Touch is detached from all three dealt units and reattached only
            // to the one in pos_unit1, and the cursor animates from that slot to pos_bf0.
            // HitTutorialDeckObj advances the step on a hit.
            case CmpWarScene.STATE.TUTORIAL_FIRST_TRHOW:
                for (int j = 0; j < 3; j++)
                {
                    GameObject gameObject2 = GameObject.Find("pos_unit" + j).FindDeep("WarUnit(Clone)", false);
                    if (gameObject2 != null)
                    {
                        CmpWarUnit component2 = gameObject2.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Detach(component2);
                        if (j == 1)
                        {
                            CmpTouchManager.Attach(component2);
                        }
                    }
                }
                this.cmpMoveCursorEffect_.SetMoveObject(GameObject.Find("pos_unit1"), GameObject.Find("pos_bf0"));
                this.cmpMoveCursorEffect_.SetAdustPosByGoObject(new Vector3(-0.25f, 0.1f, 0f));
                this.cmpMoveCursorEffect_.Play(true);
                CmpTouchManager.SetTouchable(true);
                break;
            // Second guided throw: only the pos_unit2 unit is touchable, and the cursor targets
            // pos_bf2.
            case CmpWarScene.STATE.TUTORIAL_SECOND_TRHOW:
                for (int k = 0; k < 3; k++)
                {
                    GameObject gameObject3 = GameObject.Find("pos_unit" + k).FindDeep("WarUnit(Clone)", false);
                    if (gameObject3 != null)
                    {
                        CmpWarUnit component3 = gameObject3.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Detach(component3);
                        if (k == 2)
                        {
                            CmpTouchManager.Attach(component3);
                        }
                    }
                }
                this.cmpMoveCursorEffect_.SetMoveObject(GameObject.Find("pos_unit2"), GameObject.Find("pos_bf2"));
                this.cmpMoveCursorEffect_.SetAdustPosByGoObject(new Vector3(-0.25f, 0.1f, 0f));
                this.cmpMoveCursorEffect_.Play(true);
                CmpTouchManager.SetTouchable(true);
                break;
            // Third guided throw: only the pos_unit0 unit is touchable, and the cursor targets
            // pos_bf1.
            case CmpWarScene.STATE.TUTORIAL_THIRD_TRHOW:
                for (int l = 0; l < 3; l++)
                {
                    GameObject gameObject4 = GameObject.Find("pos_unit" + l).FindDeep("WarUnit(Clone)", false);
                    if (gameObject4 != null)
                    {
                        CmpWarUnit component4 = gameObject4.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Detach(component4);
                        if (l == 0)
                        {
                            CmpTouchManager.Attach(component4);
                        }
                    }
                }
                this.cmpMoveCursorEffect_.SetMoveObject(GameObject.Find("pos_unit0"), GameObject.Find("pos_bf1"));
                this.cmpMoveCursorEffect_.SetAdustPosByGoObject(new Vector3(0f, 0.1f, 0f));
                this.cmpMoveCursorEffect_.Play(true);
                CmpTouchManager.SetTouchable(true);
                break;
            case CmpWarScene.STATE.TUTORIAL_BATTLE_RULE:
                this.cmpMoveCursorEffect_.Stop();
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_2, delegate
                {
                    this.SetState(CmpWarScene.STATE.TUTORIAL_FREE_PLAY1);
                }));
                break;
            // First free play in the tutorial. The play clock starts and the status becomes
            // SECOND, so the next round uses the colored deck and the second field set.
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY1:
                this.timeKeeper_game_.SetTime();
                this.localTutorialStatus_ = CmpWarScene.TUTORIAL_STATUS.SECOND;
                CmpTouchManager.SetTouchable(true);
                break;
            case CmpWarScene.STATE.TUTORIAL_ROUND_RULE:
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_3, delegate
                {
                    this.SetState(CmpWarScene.STATE.TUTORIAL_FIRST_COMBO);
                }));
                break;
            case CmpWarScene.STATE.TUTORIAL_FIRST_COMBO:
                // Pauses combo timing so the guided combo throws cannot time out.
                this.waveBar_.ComboTimePause();
                for (int m = 0; m < 3; m++)
                {
                    GameObject gameObject5 = GameObject.Find("pos_unit" + m).FindDeep("WarUnit(Clone)", false);
                    if (gameObject5 != null)
                    {
                        CmpWarUnit component5 = gameObject5.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Detach(component5);
                        if (m == 2)
                        {
                            CmpTouchManager.Attach(component5);
                        }
                    }
                }
                this.cmpMoveCursorEffect_.SetMoveObject(GameObject.Find("pos_unit2"), GameObject.Find("pos_bf2"));
                this.cmpMoveCursorEffect_.SetAdustPosByGoObject(new Vector3(-0.25f, 0.1f, 0f));
                this.cmpMoveCursorEffect_.Play(true);
                CmpTouchManager.SetTouchable(true);
                break;
            // Second guided combo throw from pos_unit0 toward pos_bf1.
            case CmpWarScene.STATE.TUTORIAL_SECOND_COMBO:
                for (int n = 0; n < 3; n++)
                {
                    GameObject gameObject6 = GameObject.Find("pos_unit" + n).FindDeep("WarUnit(Clone)", false);
                    if (gameObject6 != null)
                    {
                        CmpWarUnit component6 = gameObject6.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Detach(component6);
                        if (n == 0)
                        {
                            CmpTouchManager.Attach(component6);
                        }
                    }
                }
                this.cmpMoveCursorEffect_.SetMoveObject(GameObject.Find("pos_unit0"), GameObject.Find("pos_bf1"));
                this.cmpMoveCursorEffect_.SetAdustPosByGoObject(new Vector3(-0f, 0.1f, 0f));
                this.cmpMoveCursorEffect_.Play(true);
                CmpTouchManager.SetTouchable(true);
                break;
            case CmpWarScene.STATE.TUTORIAL_ABILITY_RULE:
                // Presetting 6 (5 or more) makes the next replenish of pos_unit0 produce an
                // ability icon, which the following guided throw uses.
                this.count_unitUse_ = 6;
                this.waveBar_.comboTimeResume();
                this.cmpMoveCursorEffect_.Stop();
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_4, delegate
                {
                    this.SetState(CmpWarScene.STATE.TUTORIAL_ABILITY_TRHOW);
                }));
                break;
            // Only the pos_unit0 item is touchable, and the attribute colliders of fields 1 and 2
            // are disabled so that only field 0 can receive it.
            case CmpWarScene.STATE.TUTORIAL_ABILITY_TRHOW:
                for (int num = 0; num < 3; num++)
                {
                    GameObject gameObject7 = GameObject.Find("pos_unit" + num).FindDeep("WarUnit(Clone)", false);
                    if (gameObject7 != null)
                    {
                        CmpWarUnit component7 = gameObject7.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Detach(component7);
                        if (num == 0)
                        {
                            CmpTouchManager.Attach(component7);
                        }
                    }
                }
                this.battleField_[1].gameObject.FindDeep("attribute", true).GetComponent<BoxCollider2D>().enabled = false;
                this.battleField_[2].gameObject.FindDeep("attribute", true).GetComponent<BoxCollider2D>().enabled = false;
                this.cmpMoveCursorEffect_.SetMoveObject(GameObject.Find("pos_unit0"), GameObject.Find("pos_bf0"));
                this.cmpMoveCursorEffect_.SetAdustPosByGoObject(new Vector3(-0f, 0.1f, 0f));
                this.cmpMoveCursorEffect_.Play(true);
                CmpTouchManager.SetTouchable(true);
                break;
            // Re-enables the two attribute colliders that TUTORIAL_ABILITY_TRHOW disabled.
            case CmpWarScene.STATE.TUTORIAL_FEVER_RULE:
                this.battleField_[1].gameObject.FindDeep("attribute", true).GetComponent<BoxCollider2D>().enabled = true;
                this.battleField_[2].gameObject.FindDeep("attribute", true).GetComponent<BoxCollider2D>().enabled = true;
                CmpTouchManager.SetTouchable(false);
                this.cmpMoveCursorEffect_.Stop();
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_5, delegate
                {
                    this.SetState(CmpWarScene.STATE.TUTORIAL_FEVER_TRHOW);
                }));
                break;
            case CmpWarScene.STATE.TUTORIAL_FEVER_TRHOW:
                // Fills the gauge with six colors and guides one throw from pos_unit1 toward
                // pos_bf0.
                this.colorGauge_.AddColor(new UnitParam.ATTRIBUTE[]
                {
                    UnitParam.ATTRIBUTE.BLACK,
                    UnitParam.ATTRIBUTE.GREEN,
                    UnitParam.ATTRIBUTE.ORANGE,
                    UnitParam.ATTRIBUTE.PURPLE,
                    UnitParam.ATTRIBUTE.RED,
                    UnitParam.ATTRIBUTE.YELLOW
                });
                for (int num2 = 0; num2 < 3; num2++)
                {
                    GameObject gameObject8 = GameObject.Find("pos_unit" + num2).FindDeep("WarUnit(Clone)", false);
                    if (gameObject8 != null)
                    {
                        CmpWarUnit component8 = gameObject8.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Detach(component8);
                        if (num2 == 1)
                        {
                            CmpTouchManager.Attach(component8);
                        }
                    }
                }
                this.cmpMoveCursorEffect_.SetMoveObject(GameObject.Find("pos_unit1"), GameObject.Find("pos_bf0"));
                this.cmpMoveCursorEffect_.SetAdustPosByGoObject(new Vector3(-0.25f, -0.1f, 0f));
                this.cmpMoveCursorEffect_.Play(true);
                CmpTouchManager.SetTouchable(true);
                break;
            // Freezes the fever until the Fever banner finishes, which leads to
            // TUTORIAL_FEVER_PLAY_RULE.
            case CmpWarScene.STATE.TUTORIAL_FEVER_EFFECT_WAIT:
                this.colorGauge_.PauseFever();
                CmpTouchManager.SetTouchable(false);
                this.cmpMoveCursorEffect_.Stop();
                break;
            case CmpWarScene.STATE.TUTORIAL_FEVER_PLAY_RULE:
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_6, delegate
                {
                    this.SetState(CmpWarScene.STATE.TUTORIAL_FEVER_FREE_PLAY);
                }));
                break;
            case CmpWarScene.STATE.TUTORIAL_FEVER_FREE_PLAY:
                // Makes every dealt unit in all five slots touchable again and resumes the fever.
                for (int num3 = 0; num3 < 5; num3++)
                {
                    GameObject gameObject9 = GameObject.Find("pos_unit" + num3).FindDeep("WarUnit(Clone)", false);
                    if (gameObject9 != null)
                    {
                        CmpWarUnit component9 = gameObject9.GetComponent<CmpWarUnit>();
                        CmpTouchManager.Attach(component9);
                    }
                }
                CmpTouchManager.SetTouchable(true);
                this.colorGauge_.ResumeFever();
                break;
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY_RULE:
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_7, delegate
                {
                    this.SetState(CmpWarScene.STATE.TUTORIAL_FREE_PLAY2);
                }));
                break;
            // Restarts the play clock and immediately pauses it.
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY2:
                CmpTouchManager.SetTouchable(true);
                this.timeKeeper_game_.SetTime();
                this.timeKeeper_game_.Pause();
                break;
            // After the last story, the tutorial progress is reported and the scene then loads the
            // territory or home scene.
            case CmpWarScene.STATE.TUTORIAL_END_MESSGE:
                CmpTouchManager.SetTouchable(false);
                base.StartCoroutine(this._LoadAdventure(WarData.WAR_TUTORIAL_STORY_8, delegate
                {
                    this.TutorialInGameStatusUpdate(TutorialManager.InGameType.War, true, delegate(bool _flag)
                    {
                        this.TerritoryGotoTerritoryScene();
                    });
                }));
                break;
        }
        this.state_ = _state;
    }

    /// <summary>
    /// Opens the reward window after making sure each unit reward's icon sprite exists. Missing
    /// icons are loaded one at a time, and the coroutine waits for each load callback before moving
    /// on. A loading dialog covers the whole wait.
    /// </summary>
    private IEnumerator ShowFarstResultWindow()
    {
        yield return 0;
        base.ShowLoadingDialog();
        List<string> iconNameList = new List<string>();
        foreach (RewardData reward in this.rewardList_)
        {
            if (reward.type_ == RewardData.TYPE.Unit)
            {
                string iconName = string.Empty;
                string name = string.Empty;
                RewardData.GetIconName(reward, ref iconName, ref name);
                iconNameList.Add(iconName);
            }
        }
        yield return 0;
        if (iconNameList.Count != 0)
        {
            foreach (string imageName in iconNameList)
            {
                // Skips the load when the sprite is already registered in the War category.
                UnityEngine.Sprite icon = Singleton<ResourceLoader>.instance.GetSprite(RCATEGORY.War, imageName);
                if (icon == null)
                {
                    bool res = false;
                    UnitAsset.Load(imageName, delegate(UnitAsset _data)
                    {
                        string imgName = _data.ImgName;
                        if (_data.isSuccess())
                        {
                            _data.ReadIconSprite();
                            _data.CloseBundle();
                            Singleton<ResourceLoader>.instance.AddSprite(RCATEGORY.War, "icon_" + imgName, _data.GetIconSprite());
                        }
                        res = true;
                    });
                    // res is set in the load callback whether or not the load succeeded, so a
                    // failed load does not block the loop.
                    while (!res)
                    {
                        yield return 0;
                    }
                }
                yield return 0;
            }
        }
        yield return 0;
        this.cmpwindowWarFarstResult_.SetOnTapBtnOKDelegte(delegate
        {
            this.GotoTeritoryScreen(false);
        });
        this.cmpwindowWarFarstResult_.SetRewardList(this.rewardList_);
        this.cmpwindowWarFarstResult_.Open();
        base.DismissLoadingDialgog(null);
        yield break;
    }

    /// <summary>
    /// Normal-play loading. It fetches the unit list, then the party, and builds a deck: the main
    /// party's non-player units first, then randomly chosen other non-player units until the deck
    /// reaches min(100, available).
    /// </summary>
    private IEnumerator _LoadSceneInit()
    {
        bool res = false;
        yield return base.StartCoroutine(this.ConnectionGetUnitList(delegate(AllInOneUnitData[] _units)
        {
            res = true;
            this.userUnitList_ = _units;
        }));
        while (!res)
        {
            yield return 0;
        }
        res = false;
        yield return base.StartCoroutine(this.ConnectionGetPartyData(delegate(JsonData _mainDeck)
        {
            res = true;
            this.mainDeck_ = _mainDeck;
        }));
        while (!res)
        {
            yield return 0;
        }
        // Keyed by partyId_. Dictionary.Add throws if two units share a partyId_.
        Dictionary<int, AllInOneUnitData> lotTargetList = new Dictionary<int, AllInOneUnitData>();
        for (int i = 0; i < this.userUnitList_.Length; i++)
        {
            if (this.userUnitList_[i] != null)
            {
                if (!this.userUnitList_[i].IsPlayer())
                {
                    lotTargetList.Add(this.userUnitList_[i].partyId_, this.userUnitList_[i]);
                }
            }
        }
        // For example, 7 eligible units give a deck of 7, and 250 give a deck of 100.
        int deckCountMax = (100 < lotTargetList.Count) ? 100 : lotTargetList.Count;
        List<int> selectNoList = new List<int>();
        API.DeckData deckData = new API.DeckData(this.mainDeck_, this.userUnitList_);
        foreach (AllInOneUnitData allInOneUnitData in deckData.allInOneUnits_)
        {
            if (allInOneUnitData != null)
            {
                if (!allInOneUnitData.IsPlayer())
                {
                    selectNoList.Add(allInOneUnitData.partyId_);
                }
            }
        }
        int[] keys = new int[lotTargetList.Keys.Count];
        lotTargetList.Keys.CopyTo(keys, 0);
        // Draws random keys and discards repeats until the target size is reached. If the party
        // holds 3 of 7 eligible units, 4 more are added in random order.
        while (selectNoList.Count < deckCountMax)
        {
            int selectNo = UnityEngine.Random.Range(0, keys.Length);
            if (!selectNoList.Contains(keys[selectNo]))
            {
                selectNoList.Add(keys[selectNo]);
            }
        }
        // The final list order becomes the dealing order used by MakeUnit.
        this.deckList_ = new ArrayList[1];
        this.deckList_[0] = new ArrayList();
        foreach (int id in selectNoList)
        {
            TraceLogUtility.Log("# select user Unit id :" + id);
            WarUnitData WarUnit = new WarUnitData(lotTargetList[id]);
            this.deckList_[0].Add(WarUnit);
        }
        yield return base.StartCoroutine(this._LoadResouce());
        yield break;
    }

    /// <summary>
    /// Tutorial loading uses a fixed deck and no server calls. A leader id of -1 keeps
    /// GetLeaderUnitId from searching the unit list, which is never fetched here.
    /// </summary>
    private IEnumerator _LoadSceneTutorialInit()
    {
        this.myTotalAttack_ = 0;
        this.CreateTutorialUserDeck(false);
        this.leaderUnitId_ = -1;
        yield return base.StartCoroutine(this._LoadResouce());
        yield break;
    }

    /// <summary>
    /// Builds deckList_ from WarData's table, where each row is (master unit id, color). It adds
    /// each unit's war_atk_ into myTotalAttack_, so GatUserTotalAttack never needs userUnitList_.
    /// RestartWave calls it again with true for the second tutorial round.
    /// </summary>
    private void CreateTutorialUserDeck(bool _isColor = false)
    {
        int[,] tutorialUserDeck = WarData.GetTutorialUserDeck(_isColor);
        Dictionary<int, MasterUnitData> dataList = MasterUnitData.Load();
        this.deckList_ = new ArrayList[1];
        this.deckList_[0] = new ArrayList();
        for (int i = 0; i < tutorialUserDeck.GetLength(0); i++)
        {
            TraceLogUtility.Log("# select user Unit id :" + tutorialUserDeck[i, 0]);
            TraceLogUtility.Log("# select user Unit color :" + tutorialUserDeck[i, 1]);
            WarUnitData warUnitData = new WarUnitData(dataList[tutorialUserDeck[i, 0]], tutorialUserDeck[i, 1]);
            this.deckList_[0].Add(warUnitData);
            this.myTotalAttack_ += warUnitData.war_atk_;
        }
    }

    /// <summary>
    /// Replaces any open story with _storyName and runs _callback when that story ends. The yields
    /// spread the destroy and the creation over separate frames.
    /// </summary>
    private IEnumerator _LoadAdventure(string _storyName, Action _callback)
    {
        yield return 0;
        if (this.cmpAdventureMain_ != null)
        {
            CommonExtensions.Destroy(this.cmpAdventureMain_);
        }
        yield return 0;
        this.cmpAdventureMain_ = AdventureCall.CallAdventure(this.objUIRoot_, _storyName, this);
        this.cmpAdventureMain_.endDelegate_ = delegate()
        {
            _callback.Invoke();
        };
        yield return 0;
        yield break;
    }

    /// <summary>
    /// Resolves the leader once: the master id of the unit whose partyId_ equals the user's
    /// FriendlyOwnunitId. The result is cached unless it is still 0.
    /// </summary>
    private int GetLeaderUnitId()
    {
        if (this.leaderUnitId_ == 0)
        {
            AllInOneUnitData[] array = this.userUnitList_;
            for (int i = 0; i < array.Length; i++)
            {
                AllInOneUnitData allInOneUnitData = array[i];
                if (allInOneUnitData != null)
                {
                    if (allInOneUnitData.partyId_ == Singleton<UserDataManager>.instance.FriendlyOwnunitId)
                    {
                        this.leaderUnitId_ = allInOneUnitData.master_.id_;
                    }
                }
            }
        }
        return this.leaderUnitId_;
    }

    /// <summary>
    /// Sums atk_ + int_ over all fetched units and caches the total. For example, three units with
    /// (100+50), (80+20) and (60+40) give 350.
    /// </summary>
    private int GatUserTotalAttack()
    {
        if (this.myTotalAttack_ == 0)
        {
            AllInOneUnitData[] array = this.userUnitList_;
            for (int i = 0; i < array.Length; i++)
            {
                AllInOneUnitData allInOneUnitData = array[i];
                if (allInOneUnitData != null)
                {
                    this.myTotalAttack_ += allInOneUnitData.atk_ + allInOneUnitData.int_;
                }
            }
        }
        return this.myTotalAttack_;
    }

    /// <summary>
    /// Fetches the unit list and passes it to _callback. On failure the error dialog's Positive
    /// button starts a fresh attempt and marks this one as retried. This coroutine keeps waiting on
    /// the shared isConnect_, which the successful retry sets, and then returns without calling
    /// back, so _callback runs only once.
    /// </summary>
    private IEnumerator ConnectionGetUnitList(Action<AllInOneUnitData[]> _callback)
    {
        base.ShowLoadingDialog();
        this.isConnect_ = false;
        AllInOneUnitData[] allUnits = null;
        bool retried = false;
        Singleton<Connector>.instance.GetUnitList_server(delegate(Response _res)
        {
            if (_res.isSuccess())
            {
                TraceLogUtility.Log("GetUnitList:ok");
                allUnits = AllInOneUnitData.Parse(_res.ReadUnits(true));
                this.isConnect_ = true;
            }
            else
            {
                Singleton<Connector>.instance.LaunchError(_res, this.objUIRoot_, delegate(DialogButtonType _type)
                {
                    if (_type == DialogButtonType.Positive)
                    {
                        // The new attempt resets isConnect_ to false and delivers the result
                        // itself.
                        retried = true;
                        base.StartCoroutine(this.ConnectionGetUnitList(_callback));
                    }
                }, false);
            }
            base.DismissLoadingDialgog(null);
        });
        while (!this.isConnect_)
        {
            yield return 0;
        }
        if (!retried)
        {
            _callback(allUnits);
        }
        yield break;
    }

    /// <summary>
    /// Fetches the hunting party list and passes the deck whose deck_id is 0, or null if none
    /// matches. Retries work as in ConnectionGetUnitList.
    /// </summary>
    private IEnumerator ConnectionGetPartyData(Action<JsonData> _callback)
    {
        base.ShowLoadingDialog();
        this.isConnect_ = false;
        JsonData mainDeck = null;
        bool retried = false;
        Singleton<Connector>.instance.GetHuntingParty_server(delegate(Response _res)
        {
            if (_res.isSuccess())
            {
                this.isConnect_ = true;
                JsonData[] jsonArray = _res.json_.GetJsonArray("deck");
                for (int i = 0; i < jsonArray.Length; i++)
                {
                    JsonData jsonData = jsonArray[i];
                    int @int = jsonData.GetInt("deck_id");
                    // If several decks report deck_id 0, the last one wins.
                    if (@int == 0)
                    {
                        mainDeck = jsonData;
                    }
                }
            }
            else
            {
                TraceLogUtility.Log("GetHuntingParty: error");
                Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(DialogButtonType _type)
                {
                    if (_type == DialogButtonType.Positive)
                    {
                        retried = true;
                        base.StartCoroutine(this.ConnectionGetPartyData(_callback));
                    }
                }, false);
            }
            base.DismissLoadingDialgog(null);
        });
        while (!this.isConnect_)
        {
            yield return 0;
        }
        if (!retried)
        {
            _callback(mainDeck);
        }
        yield break;
    }

    /// <summary>
    /// Sends the battle result to the server and passes the response JSON to _callBack on success.
    /// On failure isConnect_ stays false, so the original coroutine waits until a retry succeeds. A
    /// retry calls back from its own response handler, which avoids any duplicate callback.
    /// </summary>
    public IEnumerator ConnectionSaveWar(Action<JsonData> _callBack, CmpWarScene.VICTORY_TYPE _resultType)
    {
        base.ShowLoadingDialog();
        // The enum's position is sent as an int: LOSE 0, NARROW_VICTORY 1, VICTORY 2,
        // GREAT_VICTORY 3.
        int resultType = (int)_resultType;
        int throwCount = WarResultAggregate.GetInstance().GetThroUnitCount();
        int comboCount = WarResultAggregate.GetInstance().GetComboCount();
        // Whole seconds since saveStartTime_, floored and clamped at 0. For example, 125.7 - 30.2
        // gives 95.
        int second = Mathf.FloorToInt(Time.time - this.saveStartTime_);
        if (second < 0)
        {
            second = 0;
        }
        int rivalUserId = this.saveRivalUserId_;
        this.isConnect_ = false;
        Singleton<Connector>.instance.SaveWar(delegate(Response _res)
        {
            if (_res.isSuccess())
            {
                this.isConnect_ = true;
                _callBack(_res.json_);
            }
            else
            {
                int num = 0;
                if (_res.resultInfo_ != null)
                {
                    num = _res.resultInfo_.err_code_;
                }
                // One specific error code gets its own dialog. Confirming it abandons the war and
                // returns home through ErrorEscapeConnect, with no retry.
                if (num == 22010)
                {
                    DialogManager.CreateDialog("エラー", string.Empty, "このフェーズのプレイ期間は終了しました。", null, "完了", false, new CmpWarScene.DialogListener_Common(delegate(DialogButtonType _type)
                    {
                        if (_type == DialogButtonType.Positive)
                        {
                            base.StartCoroutine(this.ErrorEscapeConnect());
                        }
                    }), false, this.objUIRoot_.transform).Show();
                }
                else
                {
                    Singleton<Connector>.instance.LaunchError(_res, this.objUIRoot_, delegate(DialogButtonType _type)
                    {
                        if (_type == DialogButtonType.Positive)
                        {
                            base.StartCoroutine(this.ConnectionSaveWar(_callBack, _resultType));
                        }
                    }, false);
                }
                this.isConnect_ = false;
            }
            base.DismissLoadingDialgog(null);
        }, resultType, throwCount, comboCount, second, rivalUserId);
        while (!this.isConnect_)
        {
            yield return 0;
        }
        yield break;
    }

    /// <summary>
    /// Reports the escape and loads the home scene whatever the response is.
    /// </summary>
    private IEnumerator ErrorEscapeConnect()
    {
        yield return 0;
        Singleton<Connector>.instance.EscapeWar(delegate(Response _res)
        {
            Singleton<FadeManager>.instance.LoadLevel("HomeScene");
        });
        yield break;
    }

    /// <summary>
    /// Builds the fields, then starts the one-time asset loading on the first round. Later rounds
    /// only wait one second before dealing units.
    /// </summary>
    private IEnumerator MakeFieldLoad()
    {
        yield return 0;
        this.MakeField();
        if (!this.isFirstLoading_)
        {
            base.StartCoroutine(this.Loading());
        }
        else
        {
            while (!this.timeKeeper_.CheckPassageSeconds(1.0))
            {
                yield return 0;
            }
            this.timeKeeper_.SetTime();
            this.SetState(CmpWarScene.STATE.CREATE_UNIT);
        }
        yield break;
    }

    /// <summary>
    /// First-round loading. It wires the notice callbacks, loads the notice and sound assets, waits
    /// at least one second on the staging timer, then starts dealing and fades in the UI and music.
    /// </summary>
    private IEnumerator Loading()
    {
        yield return 0;
        if (this.noticeManager_)
        {
            this.noticeManager_.noticeWaitDelegate_ = new CmpWarNoticeManager.OnAnimationWait(this.OnNoticeEffectWait);
            this.noticeManager_.animationDelegate_ = new CmpWarNoticeManager.OnAnimationFinished(this.OnNoticeEffectFinish);
            yield return base.StartCoroutine(this.noticeManager_.Load());
        }
        yield return base.StartCoroutine(Singleton<WarSound>.instance.Load());
        while (!this.timeKeeper_.CheckPassageSeconds(1.0))
        {
            yield return 0;
        }
        this.timeKeeper_.SetTime();
        // Entering CREATE_UNIT also restarts its timer, since the timer was reset on the line
        // above.
        this.SetState(CmpWarScene.STATE.CREATE_UNIT);
        this.isFirstLoading_ = true;
        Singleton<FadeManager>.instance.SceneFadeOutStart();
        this.SetVisiableUI(true);
        this.PlaySceneBGM(0f);
        yield break;
    }

    /// <summary>
    /// Instantiates one battle field prefab under each pos_bf slot and gives it a species and
    /// attribute. It then returns every deck unit to its unused state and splits the player's and
    /// enemy's totals evenly across the fields. It does nothing while battleField_ already exists,
    /// so RestartWave must clear it first.
    /// </summary>
    private void MakeField()
    {
        if (this.battleField_ != null)
        {
            return;
        }
        this.battleField_ = new CmpWarBattleField[this.createFielNum_];
        Dictionary<string, object> dictionary = this.MakeFieldStatus();
        UnitParam.SPECIES[] array;
        UnitParam.ATTRIBUTE[] array2;
        if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
        {
            // Normal play draws a random mix through MakeFieldStatus. The tutorial uses fixed
            // sets, with PURPLE replacing BLUE in its second round.
            array = (UnitParam.SPECIES[])dictionary["species"];
            array2 = (UnitParam.ATTRIBUTE[])dictionary["attribute"];
        }
        else
        {
            switch (this.localTutorialStatus_)
            {
                case CmpWarScene.TUTORIAL_STATUS.FARST:
                    array = new UnitParam.SPECIES[]
                    {
                        UnitParam.SPECIES.HUMAN,
                        UnitParam.SPECIES.BEAST,
                        UnitParam.SPECIES.DEMIHUMAN
                    };
                    array2 = new UnitParam.ATTRIBUTE[]
                    {
                        UnitParam.ATTRIBUTE.BLUE,
                        UnitParam.ATTRIBUTE.GREEN,
                        UnitParam.ATTRIBUTE.RED
                    };
                    break;
                case CmpWarScene.TUTORIAL_STATUS.SECOND:
                    array = new UnitParam.SPECIES[]
                    {
                        UnitParam.SPECIES.HUMAN,
                        UnitParam.SPECIES.BEAST,
                        UnitParam.SPECIES.DEMIHUMAN
                    };
                    array2 = new UnitParam.ATTRIBUTE[]
                    {
                        UnitParam.ATTRIBUTE.PURPLE,
                        UnitParam.ATTRIBUTE.GREEN,
                        UnitParam.ATTRIBUTE.RED
                    };
                    break;
                default:
                    array = new UnitParam.SPECIES[]
                    {
                        UnitParam.SPECIES.HUMAN,
                        UnitParam.SPECIES.BEAST,
                        UnitParam.SPECIES.DEMIHUMAN
                    };
                    array2 = new UnitParam.ATTRIBUTE[]
                    {
                        UnitParam.ATTRIBUTE.BLUE,
                        UnitParam.ATTRIBUTE.GREEN,
                        UnitParam.ATTRIBUTE.RED
                    };
                    break;
            }
        }
        for (int i = 0; i < this.createFielNum_; i++)
        {
            GameObject gameObject = GameObject.Find("pos_bf" + i);
            GameObject gameObject2 = (GameObject)Resources.Load("Prefabs/War/WarBattleField");
            GameObject gameObject3 = (GameObject)UnityEngine.Object.Instantiate(gameObject2, gameObject.transform.position, Quaternion.identity);
            gameObject3.transform.parent = gameObject.transform;
            this.battleField_[i] = gameObject3.GetComponent<CmpWarBattleField>();
            this.battleField_[i].SetField(array[i], array2[i], false);
        }
        // Rebuilds the list after UseReset so every unit starts the round back in reserve, keeping
        // the same order.
        for (int j = 0; j < this.deckList_.Length; j++)
        {
            WarUnitData[] array3 = CommonUtility.ListToArray<WarUnitData>(this.deckList_[j]);
            this.deckList_[j].Clear();
            foreach (WarUnitData warUnitData in array3)
            {
                warUnitData.UseReset();
                this.deckList_[j].Add(warUnitData);
            }
        }
        // Integer split per field. For example, a total attack of 4000 over 6 fields gives 666 for
        // each friend status, and a total defense of 100 gives 16 for each enemy status.
        int score = this.GatUserTotalAttack() / this.battleField_.Length;
        int score2 = this.enemyData_.totalDef_ / this.battleField_.Length;
        CmpWarBattleField[] array5 = this.battleField_;
        for (int l = 0; l < array5.Length; l++)
        {
            CmpWarBattleField cmpWarBattleField = array5[l];
            cmpWarBattleField.GetFieldStatusFriend().SetStatus(score, 0);
            cmpWarBattleField.GetFieldStatusEnemy().SetStatus(0, score2);
        }
    }

    private void SetUpIntentData()
    {
        this.LoadIntentData();
        this.SetUpPlayer();
        this.SetUpEnemy();
    }

    private void SetUpPlayer()
    {
        if (Singleton<UserDataManager>.instance == null)
        {
            return;
        }
        this.playerNameLabel_.text = Singleton<UserDataManager>.instance.UserName;
    }

    private void SetUpEnemy()
    {
        this.enemyNameLabel_.text = this.enemyData_.name_;
        this.waveBar_.SetScore(this.enemyData_.totalHp_);
    }

    /// <summary>
    /// Deals into pos_unit0, the slot that gets replenished after a throw.
    /// </summary>
    private bool MakeUnit()
    {
        return this.MakeUnit(GameObject.Find("pos_unit0").transform, 0);
    }

    /// <summary>
    /// Scans the deck cyclically from createUnitCount_ for the first unit still in reserve,
    /// instantiates it under _parent and marks it as staying. Returns false after a full lap with
    /// none in reserve. For example, with 5 units, a start of 3 and only unit 0 in reserve, it
    /// deals unit 0 and sets createUnitCount_ to 1.
    /// </summary>
    private bool MakeUnit(Transform _parent, int _targetNo = 0)
    {
        int num = this.createUnitCount_;
        do
        {
            WarUnitData warUnitData = (WarUnitData)this.deckList_[0][num];
            if (warUnitData.CheckReserve())
            {
                GameObject gameObject = (GameObject)Resources.Load("Prefabs/War/WarUnit");
                GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(gameObject, _parent.position, Quaternion.identity);
                gameObject2.transform.parent = _parent;
                // The flag tells the unit whether the scene is outside the play states at creation
                // time.
                gameObject2.GetComponent<CmpWarUnit>().SetUnitData(warUnitData, !this.isWaitState());
                // Units dealt to other slots start at pos_unit0's position while parented to their
                // own slot.
                if (_parent.gameObject.name != "pos_unit0")
                {
                    gameObject2.transform.position = GameObject.Find("pos_unit0").transform.position;
                }
                warUnitData.UseStay();
                if (_parent.gameObject.name == "pos_unit0")
                {
                    this.current_unit_index_ = num;
                }
                // The next scan starts after the dealt unit and wraps at the end. For example,
                // dealing the last of 5 units sets it to 0.
                this.createUnitCount_ = num + 1;
                if (this.createUnitCount_ >= this.deckList_[0].Count)
                {
                    this.createUnitCount_ = 0;
                }
                return true;
            }
            num++;
            if (num >= this.deckList_[0].Count)
            {
                num = 0;
            }
        }
        while (num != this.createUnitCount_);
        return false;
    }

    /// <summary>
    /// Play states: the normal WAIT plus every tutorial state from the first guided throw onward,
    /// rule screens included. In these states the play clock drives GetTimeLeft and throws from
    /// pos_unit0 are replenished.
    /// </summary>
    private bool isWaitState()
    {
        switch (this.state_)
        {
            case CmpWarScene.STATE.WAIT:
            case CmpWarScene.STATE.TUTORIAL_FIRST_TRHOW:
            case CmpWarScene.STATE.TUTORIAL_SECOND_TRHOW:
            case CmpWarScene.STATE.TUTORIAL_THIRD_TRHOW:
            case CmpWarScene.STATE.TUTORIAL_BATTLE_RULE:
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY1:
            case CmpWarScene.STATE.TUTORIAL_FIRST_COMBO:
            case CmpWarScene.STATE.TUTORIAL_SECOND_COMBO:
            case CmpWarScene.STATE.TUTORIAL_FEVER_RULE:
            case CmpWarScene.STATE.TUTORIAL_FEVER_TRHOW:
            case CmpWarScene.STATE.TUTORIAL_FEVER_EFFECT_WAIT:
            case CmpWarScene.STATE.TUTORIAL_FEVER_FREE_PLAY:
            case CmpWarScene.STATE.TUTORIAL_ABILITY_RULE:
            case CmpWarScene.STATE.TUTORIAL_ABILITY_TRHOW:
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY_RULE:
            case CmpWarScene.STATE.TUTORIAL_FREE_PLAY2:
                return true;
        }
        return false;
    }

    /// <summary>
    /// During fever, refills one empty slot among pos_unit1 through pos_unit4 once the staging
    /// timer reports 300 ms passed. A slot counts as empty only if it holds neither a unit nor an
    /// ability icon.
    /// </summary>
    private void FeverMakeUnit()
    {
        if (this.timeKeeper_.CheckPassageMillis(300))
        {
            GameObject gameObject = null;
            int num = -1;
            // The loop keeps the last empty slot it finds, so with slots 2 and 4 empty, slot 4 is
            // filled.
            for (int i = 1; i < 5; i++)
            {
                GameObject gameObject2 = GameObject.Find("pos_unit" + i);
                if (!gameObject2.FindDeep("WarUnit(Clone)", false))
                {
                    if (!gameObject2.FindDeep("WarAbilityIcon2(Clone)", false))
                    {
                        num = i;
                        gameObject = gameObject2;
                    }
                }
            }
            if (gameObject != null)
            {
                if (num != 0)
                {
                    TraceLogUtility.Log("#FeverMakeUnit tergetIndex: " + num);
                    this.MakeUnit(gameObject.transform, num);
                }
            }
        }
    }

    /// <summary>
    /// Shows the next countdown sprite. After the first it lowers the overlay to 154, and once all
    /// have been shown it hides the overlay.
    /// </summary>
    private void ChangeCountDownText()
    {
        Singleton<LayerManager>.instance.ChangeSprite(this.text_ready_, this.sprite_ready_[this.count_textIndex_], RCATEGORY.War);
        this.count_textIndex_++;
        if (this.count_textIndex_ == this.sprite_ready_.Length)
        {
            this.filter_black_.SetActive(false);
        }
        if (this.count_textIndex_ == 1)
        {
            Vector3 localPosition = this.filter_black_.transform.localPosition;
            localPosition.y = 154f;
            this.filter_black_.transform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// Re-rolls the fields' species while keeping their current attributes, returning the same
    /// dictionary shape as MakeFieldStatus.
    /// </summary>
    public Dictionary<string, object> ReMakeFieldSpecies()
    {
        UnitParam.ATTRIBUTE[] array = new UnitParam.ATTRIBUTE[this.createFielNum_];
        for (int i = 0; i < this.battleField_.Length; i++)
        {
            array[i] = this.battleField_[i].GetAttribute();
        }
        return this.MakeFieldStatus(null, array);
    }

    /// <summary>
    /// Re-rolls the fields' attributes while keeping their current species.
    /// </summary>
    public Dictionary<string, object> ReMakeFieldAttribute()
    {
        UnitParam.SPECIES[] array = new UnitParam.SPECIES[this.createFielNum_];
        for (int i = 0; i < this.battleField_.Length; i++)
        {
            array[i] = this.battleField_[i].GetSpecies();
        }
        return this.MakeFieldStatus(array, null);
    }

    private Dictionary<string, object> MakeFieldStatus()
    {
        return this.MakeFieldStatus(null, null);
    }

    /// <summary>
    /// Assigns a species and attribute to each of createFielNum_ fields. Entries passed in are
    /// kept, while unset ones (species equal to the enum default, attribute NONE) are drawn at
    /// random. Each species and each attribute appears at most twice, and no two fields share the
    /// same pair. Returns the two arrays under the keys "species" and "attribute".
    /// </summary>
    private Dictionary<string, object> MakeFieldStatus(UnitParam.SPECIES[] _spe, UnitParam.ATTRIBUTE[] _att)
    {
        UnitParam.SPECIES[] array = new UnitParam.SPECIES[]
        {
            UnitParam.SPECIES.HUMAN,
            UnitParam.SPECIES.DEMIHUMAN,
            UnitParam.SPECIES.BEAST
        };
        UnitParam.ATTRIBUTE[] array2 = new UnitParam.ATTRIBUTE[]
        {
            UnitParam.ATTRIBUTE.RED,
            UnitParam.ATTRIBUTE.BLUE,
            UnitParam.ATTRIBUTE.GREEN,
            UnitParam.ATTRIBUTE.ORANGE,
            UnitParam.ATTRIBUTE.PURPLE,
            UnitParam.ATTRIBUTE.BLACK,
            UnitParam.ATTRIBUTE.YELLOW
        };
        UnitParam.SPECIES[] array3 = (_spe == null) ? new UnitParam.SPECIES[this.createFielNum_] : _spe;
        UnitParam.ATTRIBUTE[] array4 = (_att == null) ? new UnitParam.ATTRIBUTE[this.createFielNum_] : _att;
        // Per-value cap. With 6 fields and 3 species this forces each species onto exactly two
        // fields.
        int num = 2;
        int[] array5 = new int[array.Length];
        int[] array6 = new int[array2.Length];
        for (int i = 0; i < this.createFielNum_; i++)
        {
            bool flag = false;
            int num2 = 0;
            int num3 = 0;
            do
            {
                // Redraws until it hits a species used fewer than twice, and likewise for
                // attributes below.
                if (array3[i] == default(UnitParam.SPECIES))
                {
                    do
                    {
                        num2 = UnityEngine.Random.Range(0, array.Length);
                    }
                    while (array5[num2] >= num);
                }
                else
                {
                    num2 = Array.IndexOf<UnitParam.SPECIES>(array, array3[i]);
                }
                if (array4[i] == UnitParam.ATTRIBUTE.NONE)
                {
                    do
                    {
                        num3 = UnityEngine.Random.Range(0, array2.Length);
                    }
                    while (array6[num3] >= num);
                }
                else
                {
                    num3 = Array.IndexOf<UnitParam.ATTRIBUTE>(array2, array4[i]);
                }
                flag = true;
                // Rejects the pick if an earlier field already has the same species and attribute,
                // then draws again. For example, if field 0 is HUMAN/RED, field 3 cannot also be
                // HUMAN/RED.
                for (int j = 0; j < i; j++)
                {
                    if (array3[j] == array[num2])
                    {
                        if (array4[j] == array2[num3])
                        {
                            flag = false;
                            break;
                        }
                    }
                }
            }
            while (!flag);
            // Counts are raised only after a pick is accepted, so rejected draws do not use up the
            // cap.
            array5[num2]++;
            array6[num3]++;
            array3[i] = array[num2];
            array4[i] = array2[num3];
        }
        return new Dictionary<string, object>
        {

            {
                "species",
                array3
            },

            {
                "attribute",
                array4
            }
        };
    }

    /// <summary>
    /// Resets the timer, the dealing counters and the countdown for a new round, refreshes the
    /// change button and destroys the old fields. It then moves the pos_bf slots to a random
    /// layout.
    /// </summary>
    private void RestartWave()
    {
        this.timeKeeper_.SetTime();
        this.text_ready_.SetActive(false);
        this.countdown_.SetTimeLeft((float)this.WAVE_TIME_SECONDS, (float)this.WAVE_TIME_SECONDS);
        this.currentTimeLeft_ = (float)this.WAVE_TIME_SECONDS;
        this.createEventUnitCount_ = 0;
        this.createUnitCount_ = 0;
        this.count_textIndex_ = 0;
        this.CheckChangeable();
        this.DestroyActiveBattleField();
        if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
        {
            int num = UnityEngine.Random.Range(0, CmpWarScene.fieldPos_.Length);
            for (int i = 0; i < this.createFielNum_; i++)
            {
                GameObject gameObject = GameObject.Find("pos_bf" + i);
                Vector3 localPosition = gameObject.transform.localPosition;
                localPosition.x = CmpWarScene.fieldPos_[num][i][0];
                localPosition.y = CmpWarScene.fieldPos_[num][i][1];
                gameObject.transform.localPosition = localPosition;
            }
        }
        else
        {
            // The second tutorial round switches to the colored deck before dealing.
            if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.SECOND)
            {
                this.CreateTutorialUserDeck(true);
            }
            int num2 = UnityEngine.Random.Range(0, CmpWarScene.tutorialFieldPos_.Length);
            for (int j = 0; j < this.createFielNum_; j++)
            {
                GameObject gameObject2 = GameObject.Find("pos_bf" + j);
                Vector3 localPosition2 = gameObject2.transform.localPosition;
                localPosition2.x = CmpWarScene.tutorialFieldPos_[num2][j][0];
                localPosition2.y = CmpWarScene.tutorialFieldPos_[num2][j][1];
                gameObject2.transform.localPosition = localPosition2;
            }
        }
    }

    /// <summary>
    /// Called when a unit in _parent is thrown. In play states a throw from pos_unit0 refills that
    /// slot, with an ability icon once count_unitUse_ reaches 5 and a new unit otherwise. Throws
    /// from other slots only add to the count. It then marks the unit as run and feeds its color to
    /// the gauge if it hit.
    /// </summary>
    public void RunUnit(GameObject _unitObj, Transform _parent)
    {
        CmpWarUnit component = _unitObj.GetComponent<CmpWarUnit>();
        if (this.isWaitState())
        {
            if (_parent.gameObject.name == "pos_unit0")
            {
                // For example, with the count at 5 the icon is created and the count goes to 0.
                // With the count at 3, a unit is dealt and the count goes to 4.
                if (this.count_unitUse_ >= 5)
                {
                    GameObject gameObject = (GameObject)Resources.Load("Prefabs/War/WarAbilityIcon2");
                    GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(gameObject, _parent.position, Quaternion.identity);
                    if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
                    {
                        gameObject2.GetComponent<CmpWarAbilityIcon2>().SetData(Singleton<WarAbility>.instance.Select(1)[0]);
                    }
                    else
                    {
                        gameObject2.GetComponent<CmpWarAbilityIcon2>().SetData(Singleton<WarAbility>.instance.GetSelect(2));
                    }
                    gameObject2.transform.parent = _parent;
                    this.count_unitUse_ = 0;
                    TraceLogUtility.Log("# create ability");
                }
                else
                {
                    this.MakeUnit();
                    this.count_unitUse_++;
                    TraceLogUtility.Log("# create unit");
                }
            }
            else
            {
                this.count_unitUse_++;
            }
            // Outside WAIT, meaning the tutorial states, the count is cleared after every throw,
            // so ability icons appear there only when a state presets the count.
            if (this.state_ != CmpWarScene.STATE.WAIT)
            {
                this.count_unitUse_ = 0;
            }
        }
        if (component != null)
        {
            component.GetUnitData().UseRun();
            if (component.GetHitColor() != null)
            {
                this.colorGauge_.AddColor(component.GetUnitData().data_.color_);
            }
        }
        this.CheckChangeable();
    }

    /// <summary>
    /// Advances the tutorial's guided steps after a hit. Outside those steps it does nothing.
    /// </summary>
    public void HitTutorialDeckObj()
    {
        switch (this.state_)
        {
            case CmpWarScene.STATE.TUTORIAL_FIRST_TRHOW:
                this.SetState(CmpWarScene.STATE.TUTORIAL_SECOND_TRHOW);
                break;
            case CmpWarScene.STATE.TUTORIAL_SECOND_TRHOW:
                this.SetState(CmpWarScene.STATE.TUTORIAL_THIRD_TRHOW);
                break;
            case CmpWarScene.STATE.TUTORIAL_THIRD_TRHOW:
                this.SetState(CmpWarScene.STATE.TUTORIAL_BATTLE_RULE);
                break;
            case CmpWarScene.STATE.TUTORIAL_FIRST_COMBO:
                this.SetState(CmpWarScene.STATE.TUTORIAL_SECOND_COMBO);
                break;
            case CmpWarScene.STATE.TUTORIAL_SECOND_COMBO:
                this.SetState(CmpWarScene.STATE.TUTORIAL_ABILITY_RULE);
                break;
            case CmpWarScene.STATE.TUTORIAL_ABILITY_TRHOW:
                this.SetState(CmpWarScene.STATE.TUTORIAL_FEVER_RULE);
                break;
            case CmpWarScene.STATE.TUTORIAL_FEVER_TRHOW:
                this.SetState(CmpWarScene.STATE.TUTORIAL_FEVER_EFFECT_WAIT);
                break;
        }
    }

    /// <summary>
    /// Refills pos_unit0 when the unit there has been set aside, then refreshes the change button.
    /// </summary>
    public void StockUnit(Transform _parent)
    {
        if (_parent.gameObject.name == "pos_unit0")
        {
            this.MakeUnit();
        }
        this.CheckChangeable();
    }

    /// <summary>
    /// Called when a unit leaves _parent without being used. It refills pos_unit0 like RunUnit, but
    /// without counting a throw, and is also allowed during the countdown. It then returns the unit
    /// to reserve and destroys its object.
    /// </summary>
    public void RemoveUnit(GameObject _unitObj, Transform _parent)
    {
        if (this.isWaitState() || this.state_ == CmpWarScene.STATE.COUNT || this.state_ == CmpWarScene.STATE.COUNT_PREV)
        {
            if (_parent.gameObject.name == "pos_unit0")
            {
                if (this.count_unitUse_ >= 5)
                {
                    GameObject gameObject = (GameObject)Resources.Load("Prefabs/War/WarAbilityIcon2");
                    GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(gameObject, _parent.position, Quaternion.identity);
                    if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
                    {
                        gameObject2.GetComponent<CmpWarAbilityIcon2>().SetData(Singleton<WarAbility>.instance.Select(1)[0]);
                    }
                    else
                    {
                        gameObject2.GetComponent<CmpWarAbilityIcon2>().SetData(Singleton<WarAbility>.instance.GetSelect(2));
                    }
                    gameObject2.transform.parent = _parent;
                    this.count_unitUse_ = 0;
                }
                else
                {
                    this.MakeUnit();
                }
            }
        }
        // The refill above may already have moved current_unit_index_ and createUnitCount_. The
        // reorder below uses those updated values.
        CmpWarUnit component = _unitObj.GetComponent<CmpWarUnit>();
        if (component != null)
        {
            WarUnitData unitData = component.GetUnitData();
            unitData.UseReset();
            int num = this.current_unit_index_;
            int num2 = this.deckList_[0].IndexOf(unitData);
            // Moves the returned unit directly in front of the unit at current_unit_index_, then
            // finds both cursors again by object. For example, with [A,B,C,D,E], current 3 (D),
            // next 4 (E) and B returned, the list becomes [A,C,B,D,E], and the cursors stay 3 and
            // 4, pointing at D and E.
            if (num2 != num)
            {
                object obj = this.deckList_[0][this.current_unit_index_];
                object obj2 = this.deckList_[0][this.createUnitCount_];
                this.deckList_[0].Remove(unitData);
                num = this.deckList_[0].IndexOf(obj);
                this.deckList_[0].Insert(num, unitData);
                this.current_unit_index_ = this.deckList_[0].IndexOf(obj);
                this.createUnitCount_ = this.deckList_[0].IndexOf(obj2);
            }
        }
        UnityEngine.Object.Destroy(_unitObj);
        this.CheckChangeable();
    }

    /// <summary>
    /// Clears all five slots. Units go back to reserve before their objects are destroyed, and
    /// ability icons are destroyed too. Unity defers Destroy to the end of the frame, so the child
    /// enumeration is not disturbed.
    /// </summary>
    private void DestroyActiveParty()
    {
        for (int i = 0; i < 5; i++)
        {
            GameObject gameObject = GameObject.Find("pos_unit" + i);
            if (gameObject != null)
            {
                foreach (Transform transform in gameObject.transform)
                {
                    CmpWarUnit component = transform.gameObject.GetComponent<CmpWarUnit>();
                    if (component != null)
                    {
                        component.GetUnitData().UseReset();
                    }
                    UnityEngine.Object.Destroy(transform.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the field objects under each pos_bf slot and nulls battleField_, which lets the
    /// next MakeField build new ones.
    /// </summary>
    private void DestroyActiveBattleField()
    {
        if (this.battleField_ != null)
        {
            for (int i = 0; i < this.createFielNum_; i++)
            {
                GameObject gameObject = GameObject.Find("pos_bf" + i);
                foreach (Transform transform in gameObject.transform)
                {
                    UnityEngine.Object.Destroy(transform.gameObject);
                }
                this.battleField_[i] = null;
            }
            this.battleField_ = null;
        }
    }

    /// <summary>
    /// Returns whether any deck unit is still in reserve, and enables or disables the change button
    /// to match.
    /// </summary>
    private bool CheckChangeable()
    {
        bool flag = false;
        foreach (WarUnitData warUnitData in this.deckList_[0])
        {
            if (warUnitData.CheckReserve())
            {
                flag = true;
                break;
            }
        }
        if (this.btn_change_ != null)
        {
            this.btn_change_.GetComponent<BoxCollider2D>().enabled = flag;
        }
        return flag;
    }

    private string MakeRoundText()
    {
        return "Round  " + this.currentRound_;
    }

    /// <summary>
    /// In play states, the seconds left according to the play clock measured against
    /// currentTimeLeft_. In TIMEUP it is 0, and in every other state the full budget.
    /// </summary>
    public float GetTimeLeft()
    {
        if (this.isWaitState())
        {
            return (float)this.timeKeeper_game_.GetTimeLeftSeconds(this.currentTimeLeft_);
        }
        if (this.state_ == CmpWarScene.STATE.TIMEUP)
        {
            return 0f;
        }
        return this.currentTimeLeft_;
    }

    /// <summary>
    /// Reads the war intent once and removes it. Without an intent, fixed enemy values and a total
    /// attack of 4000 are used, so the scene can still run.
    /// </summary>
    private void LoadIntentData()
    {
        IntentManager instance = Singleton<IntentManager>.instance;
        IntentManager.Intent intent = instance.getIntent("WarIntent");
        if (intent != null)
        {
            TerritoryData territoryData = (TerritoryData)intent.getObject("CurrentTerritoryData");
            this.enemyData_ = territoryData.enemyData_;
            this.currentIndex_ = intent.getInt("CurrentTerritoryIndex", 0);
            this.prevExtensionLevel_ = intent.getInt("PrevExtensionLevel", 0);
            this.currentWarId_ = intent.getInt("currentWarId", 0);
            this.currentWarPhase_ = intent.getInt("currentPhase", 0);
            this.saveStartTime_ = intent.getFloat("saveStartTime", 0f);
            this.saveRivalUserId_ = intent.getInt("saveRivalUserId", -1);
            instance.removeIntent("WarIntent");
        }
        else
        {
            TerritoryRivalEnemyData territoryRivalEnemyData = new TerritoryRivalEnemyData();
            territoryRivalEnemyData.name_ = "エネミー" + 1;
            territoryRivalEnemyData.userId_ = 1;
            territoryRivalEnemyData.unitId_ = 1;
            territoryRivalEnemyData.phaseRank_ = 0;
            territoryRivalEnemyData.mercenaryLevel_ = 1;
            territoryRivalEnemyData.totalHp_ = 90100;
            territoryRivalEnemyData.totalDef_ = 100;
            territoryRivalEnemyData.costFood_ = 100;
            territoryRivalEnemyData.costGold_ = 100;
            territoryRivalEnemyData.rewordFood_ = 100;
            territoryRivalEnemyData.rewordGold_ = 100;
            territoryRivalEnemyData.imageName_ = WarData.GetUnitImageName(territoryRivalEnemyData.unitId_);
            this.enemyData_ = territoryRivalEnemyData;
            this.currentIndex_ = 0;
            this.myTotalAttack_ = 4000;
            this.currentWarId_ = 1;
            this.currentWarPhase_ = 1;
        }
    }

    /// <summary>
    /// Writes the territory, war and phase ids and the outcome into the territory intent, creating
    /// that intent if it does not exist. An escape always records a loss.
    /// </summary>
    public void SetIntent(bool _isEscape = false)
    {
        IntentManager.Intent intent = Singleton<IntentManager>.instance.getIntent("TerritoryIntent");
        if (intent == null)
        {
            intent = new IntentManager.Intent();
        }
        bool flag = (!_isEscape) ? this.IsWin() : false;
        intent.putInt("CurrentTerritoryIndex", this.currentIndex_);
        intent.putInt("PrevExtensionLevel", this.prevExtensionLevel_);
        intent.putInt("PrevWarId", this.currentWarId_);
        intent.putInt("prevWarPhase", this.currentWarPhase_);
        intent.putBool("WarResult", flag);
        Singleton<IntentManager>.instance.putIntent("TerritoryIntent", intent);
    }

    public bool IsWin()
    {
        return this.waveBar_.IsWin();
    }

    public bool IsGreatVictory()
    {
        return this.waveBar_.IsGreatVictory();
    }

    public bool isFever()
    {
        return this.colorGauge_.isFever();
    }

    public CmpWarBattleField[] GetBattleFields()
    {
        return this.battleField_;
    }

    /// <summary>
    /// Records the outcome and then loads the territory scene.
    /// </summary>
    public void GotoTeritoryScreen(bool _isEscape = false)
    {
        this.SetIntent(_isEscape);
        Singleton<FadeManager>.instance.LoadLevel("TerritoryScene");
    }

    /// <summary>
    /// Chooses the destination scene by the WarData flag. No intent is written.
    /// </summary>
    public void TerritoryGotoTerritoryScene()
    {
        if (WarData.Debug_APPLE_APPLICATION)
        {
            Singleton<FadeManager>.instance.LoadLevel("HomeScene");
        }
        else
        {
            Singleton<FadeManager>.instance.LoadLevel("TerritoryScene");
        }
    }

    /// <summary>
    /// Closes the current banner after one second.
    /// </summary>
    private IEnumerator RequestNoticeClose()
    {
        yield return new WaitForSeconds(1f);
        if (this.noticeManager_)
        {
            this.noticeManager_.RequestNoticeClose();
        }
        yield break;
    }

    /// <summary>
    /// Gauge delegate for the start of fever. The banner and the fever mode are started only when
    /// noticeManager_ is present.
    /// </summary>
    public void OnStartFever()
    {
        if (this.noticeManager_)
        {
            this.noticeManager_.RequestNotice(CmpWarNoticeManager.Type.Fever);
            this.InitFeverMode();
        }
    }

    public void OnEndFever()
    {
        this.ResetFeverMode();
    }

    /// <summary>
    /// Enters fever: it plays the sound and the background and signboard effects, pauses the play
    /// clock so fever time does not count against the round, and switches every field to fever.
    /// </summary>
    private void InitFeverMode()
    {
        Singleton<WarSound>.instance.Play(SoundResource.SE_WAR_TYPE.FEVER_NOTICE);
        if (this.cmpBackGround_ != null)
        {
            this.cmpBackGround_.Play();
        }
        this.signboard_fever_.Play();
        this.timeKeeper_game_.Pause();
        this.MakeFeverField();
    }

    /// <summary>
    /// Leaves fever. It starts one StartFeverCombo pass over all fields per fever hit, resets the
    /// gauge and fields and resumes the play clock. In the tutorial it moves on to the free-play
    /// rule.
    /// </summary>
    private void ResetFeverMode()
    {
        if (this.cmpBackGround_ != null)
        {
            this.cmpBackGround_.Stop();
        }
        this.signboard_fever_.Stop();
        // For example, 3 recorded hits start three passes, each attacking every field once.
        int feverHitCount = CmpWarBattleField.GetFeverHitCount();
        for (int i = 0; i < feverHitCount; i++)
        {
            base.StartCoroutine(this.StartFeverCombo());
        }
        this.colorGauge_.ResetFever();
        this.ResetFeverField();
        this.timeKeeper_game_.Resume();
        if (this.localTutorialStatus_ != CmpWarScene.TUTORIAL_STATUS.NON)
        {
            this.SetState(CmpWarScene.STATE.TUTORIAL_FREE_PLAY_RULE);
        }
    }

    private void MakeFeverField()
    {
        for (int i = 0; i < this.battleField_.Length; i++)
        {
            this.battleField_[i].SetFever();
        }
    }

    private void ResetFeverField()
    {
        for (int i = 0; i < this.battleField_.Length; i++)
        {
            this.battleField_[i].ResetFever();
        }
    }

    /// <summary>
    /// Triggers each field's fever attack one per frame.
    /// </summary>
    private IEnumerator StartFeverCombo()
    {
        for (int i = 0; i < this.battleField_.Length; i++)
        {
            this.battleField_[i].AttackFever();
            yield return 0;
        }
        yield return 0;
        yield break;
    }

    /// <summary>
    /// Clear and Escape banners are closed from here after one second. The others close on their
    /// own.
    /// </summary>
    public void OnNoticeEffectWait(CmpWarNoticeManager.Type _type)
    {
        if (_type == CmpWarNoticeManager.Type.Clear || _type == CmpWarNoticeManager.Type.Escape)
        {
            base.StartCoroutine(this.RequestNoticeClose());
        }
    }

    /// <summary>
    /// Drives state changes from finished banners. Start begins play, or the tutorial's next rule.
    /// Timeup ends the round and starts another or finishes the battle. Clear shows the result,
    /// Gameover and Escape save a loss, and Fever advances the tutorial's fever step.
    /// </summary>
    public void OnNoticeEffectFinish(CmpWarNoticeManager.Type _type)
    {
        if (_type == CmpWarNoticeManager.Type.Start)
        {
            if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
            {
                this.SetState(CmpWarScene.STATE.WAIT);
            }
            else
            {
                switch (this.localTutorialStatus_)
                {
                    case CmpWarScene.TUTORIAL_STATUS.FARST:
                        this.SetState(CmpWarScene.STATE.TUTORIAL_CARDINAL_RULE);
                        break;
                    case CmpWarScene.TUTORIAL_STATUS.SECOND:
                        this.SetState(CmpWarScene.STATE.TUTORIAL_ROUND_RULE);
                        break;
                }
            }
            // Clears the overlay offset that was used during the countdown.
            this.filter_black_.transform.localPosition = Vector3.zero;
            this.filter_black_.SetActive(false);
        }
        else if (_type == CmpWarNoticeManager.Type.Timeup)
        {
            // Zeroes each field's per-round scores before the bar closes the round.
            CmpWarBattleField[] array = this.battleField_;
            for (int i = 0; i < array.Length; i++)
            {
                CmpWarBattleField cmpWarBattleField = array[i];
                if (cmpWarBattleField != null)
                {
                    cmpWarBattleField.GetFieldStatusFriend().totalScore_ = 0;
                    cmpWarBattleField.GetFieldStatusEnemy().totalScore_ = 0;
                }
            }
            this.waveBar_.EndRound();
            this.currentRound_++;
            // For example, the time-up of round 3 raises currentRound_ to 4 and goes to GAMEOVER.
            // An earlier time-up also ends the battle when the bar reports game set.
            if (this.currentRound_ <= 3 && !this.waveBar_.IsGameset())
            {
                if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
                {
                    this.waveBar_.ResetScore(false);
                }
                else
                {
                    this.waveBar_.ResetScore(true);
                }
                this.SetState(CmpWarScene.STATE.CREATE_FIELD);
            }
            else
            {
                this.SetState(CmpWarScene.STATE.GAMEOVER);
            }
        }
        else if (_type == CmpWarNoticeManager.Type.Clear)
        {
            // In the tutorial, only the second round's clear leads to the ending story.
            if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.NON)
            {
                this.SetState(CmpWarScene.STATE.RESULT);
            }
            else if (this.localTutorialStatus_ == CmpWarScene.TUTORIAL_STATUS.SECOND)
            {
                this.SetState(CmpWarScene.STATE.TUTORIAL_END_MESSGE);
            }
        }
        else if (_type == CmpWarNoticeManager.Type.Gameover)
        {
            // A loss is saved as LOSE before returning to the territory. The escape case below
            // does the same but records an escape.
            base.StartCoroutine(this.ConnectionSaveWar(delegate(JsonData _jsonData)
            {
                this.GotoTeritoryScreen(false);
            }, CmpWarScene.VICTORY_TYPE.LOSE));
        }
        else if (_type == CmpWarNoticeManager.Type.Escape)
        {
            base.StartCoroutine(this.ConnectionSaveWar(delegate(JsonData _jsonData)
            {
                this.GotoTeritoryScreen(true);
            }, CmpWarScene.VICTORY_TYPE.LOSE));
        }
        else if (_type == CmpWarNoticeManager.Type.Fever)
        {
            // The fever banner advances only the tutorial's fever-wait step.
            CmpWarScene.STATE state_ = this.state_;
            if (state_ == CmpWarScene.STATE.TUTORIAL_FEVER_EFFECT_WAIT)
            {
                this.SetState(CmpWarScene.STATE.TUTORIAL_FEVER_PLAY_RULE);
            }
        }
    }

    /// <summary>
    /// Confirms retreat from the skip screen.
    /// </summary>
    public void OnTapBtnSkip_Yes()
    {
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>戦闘画面>撤退", "はいボタン押下", 1L);
        this.SetState(CmpWarScene.STATE.ESCAPE);
    }

    /// <summary>
    /// Cancels retreat, and leaving SKIP restores the timer and overlay.
    /// </summary>
    public void OnTapBtnSkip_No()
    {
        GoogleAnalyticsManager.Instance.LogEvent("行動検証", "大戦>大戦画面>戦闘画面>撤退", "いいえボタン押下", 1L);
        this.SetState(CmpWarScene.STATE.WAIT);
    }

    public void OnTapBtnOK()
    {
    }

    /// <summary>
    /// Retreat can be requested only during normal play.
    /// </summary>
    public void SkipWave()
    {
        if (this.state_ != CmpWarScene.STATE.WAIT)
        {
            return;
        }
        this.SetState(CmpWarScene.STATE.SKIP);
        string se = SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON);
        Singleton<SoundManager>.instance.Play(SoundType.SE, se, 1f);
    }

    public void SkipStart()
    {
    }

    /// <summary>
    /// Extends the round by _bonus seconds unless fever is active. For example, +2 on a 20-second
    /// round makes the budget 22.
    /// </summary>
    public void AddBonusTime(float _bonus)
    {
        if (this.isFever())
        {
            return;
        }
        this.currentTimeLeft_ += _bonus;
        this.combo_effect_.RunEffect(_bonus);
    }

    /// <summary>
    /// Empties the score bar during play, so the next frame ends the round through GAMEOVER.
    /// </summary>
    public void Debug_FieldMobSwitch()
    {
        if (this.state_ != CmpWarScene.STATE.WAIT)
        {
            return;
        }
        this.waveBar_.SetScore(0);
    }

    /// <summary>
    /// Shows the game UI and hides the blank UI, or the reverse.
    /// </summary>
    private void SetVisiableUI(bool _isVisiable)
    {
        this.objUIRoot_.FindDeep("DefaultUI", true).SetActive(_isVisiable);
        this.objUIRoot_.FindDeep("BlankUI", true).SetActive(!_isVisiable);
    }

    /// <summary>
    /// During play, ends an active fever or fills the gauge with all seven colors.
    /// </summary>
    public void Debug_ChangeFeverSwitch()
    {
        if (this.state_ != CmpWarScene.STATE.WAIT)
        {
            return;
        }
        if (this.colorGauge_ != null)
        {
            if (this.colorGauge_.isFever())
            {
                this.ResetFeverMode();
            }
            else
            {
                this.colorGauge_.AddColor(new UnitParam.ATTRIBUTE[]
                {
                    UnitParam.ATTRIBUTE.BLACK,
                    UnitParam.ATTRIBUTE.BLUE,
                    UnitParam.ATTRIBUTE.GREEN,
                    UnitParam.ATTRIBUTE.ORANGE,
                    UnitParam.ATTRIBUTE.PURPLE,
                    UnitParam.ATTRIBUTE.RED,
                    UnitParam.ATTRIBUTE.YELLOW
                });
            }
        }
    }

    /// <summary>
    /// Adapts a single delegate to the dialog listener interface. Button clicks pass their type,
    /// and dismissal is reported as Close.
    /// </summary>
    private sealed class DialogListener_Common : DialogCallbackListener
    {
        private CmpWarScene.DialogListener_Common.Action com_;

        public DialogListener_Common(CmpWarScene.DialogListener_Common.Action _com)
        {
            this.com_ = _com;
        }

        public bool OnClickDialog(int _id, DialogButtonType _type)
        {
            this.com_(_type);
            return true;
        }

        public void OnDismissDialog(int _id)
        {
            this.com_(DialogButtonType.Close);
        }

        public delegate void Action(DialogButtonType _type);
    }

    /// <summary>
    /// Scene states. Normal play moves from INIT through CREATE_FIELD, LOADING, CREATE_UNIT,
    /// COUNT_PREV and COUNT to WAIT, and each round ends in TIMEUP or GAMEOVER. The tutorial uses
    /// the TUTORIAL_ states in order.
    /// </summary>
    public enum STATE
    {
        DEFAULT,
        INIT,
        CREATE_FIELD,
        LOADING,
        FIRST_ATTACK,
        CREATE_UNIT,
        COUNT_PREV,
        COUNT,
        WAIT,
        SKIP,
        TIMEUP,
        GAMEOVER,
        RESULT,
        FARST_RESULT,
        LEVEL_UP_RESULT,
        ESCAPE,
        TUTORIAL_INIT,
        TUTORIAL_CARDINAL_RULE,
        TUTORIAL_FIRST_TRHOW,
        TUTORIAL_SECOND_TRHOW,
        TUTORIAL_THIRD_TRHOW,
        TUTORIAL_BATTLE_RULE,
        TUTORIAL_FREE_PLAY1,
        TUTORIAL_ROUND_RULE,
        TUTORIAL_FIRST_COMBO,
        TUTORIAL_SECOND_COMBO,
        TUTORIAL_ABILITY_RULE,
        TUTORIAL_ABILITY_TRHOW,
        TUTORIAL_FEVER_RULE,
        TUTORIAL_FEVER_TRHOW,
        TUTORIAL_FEVER_EFFECT_WAIT,
        TUTORIAL_FEVER_PLAY_RULE,
        TUTORIAL_FEVER_FREE_PLAY,
        TUTORIAL_FREE_PLAY_RULE,
        TUTORIAL_FREE_PLAY2,
        TUTORIAL_END_MESSGE
    }

    /// <summary>
    /// Tutorial progress: NON for normal play, FARST for the first tutorial round and SECOND for
    /// the second.
    /// </summary>
    public enum TUTORIAL_STATUS
    {
        NON,
        FARST,
        SECOND
    }

    /// <summary>
    /// Battle outcome sent to the server as its int value.
    /// </summary>
    public enum VICTORY_TYPE
    {
        LOSE,
        NARROW_VICTORY,
        VICTORY,
        GREAT_VICTORY
    }
}
