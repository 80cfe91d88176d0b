using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Battle;
using Dialog;
using API;
using Resources = UnityEngine.Resources;
using HuntingStage;
using EndlessDungeon;

/// <summary>
/// Scene component for the battle. It implements DialogCallbackListener so the continue prompt and
/// the endless error dialog report their dismissal through OnDismissDialog. Its lifecycle work
/// lives in the overridden _Awake, _Start, _Update and _OnDestroy hooks of the base scene.
/// </summary>
public class CmpHuntingScene : CmpBaseScene , DialogCallbackListener
{
    /// <summary>
    /// Resource path of the material put on the stage sprite while the game is paused (see
    /// UpdateOther). _LoadImage also preloads it, so the first pause does not wait on a load.
    /// </summary>
    static readonly string SpriteCustomFIliter = "Image/Texture/BattleParts/SpriteCustomFilter";

	/// <summary>
	/// Top-level phases, listed roughly in the order a run passes through them. States whose case
	/// in _Update is empty (Loading, StartConnect, InitLoad, EndlessDungeonInitLoad, NextWave,
	/// WaveClearConnect, ClearConnect, LoseConnect, ContinueCheck, EscapeConnect, SceneFinish) are
	/// waiting states. The same goes for the two EndlessDungeon floor states, which have no case at
	/// all. A waiting state ends when a coroutine or callback writes sceneState_.
	/// </summary>
	public enum SceneState
	{
		Idle,
		Loading, 
		SceneInit,
		StartConnectSetup,
		StartConnect,
		Init,				
		InitLoad,		
        EndlessDungeonInitLoad,
        WaveInit,		
		InitParty,		
		InitEnemy,		
		WaveBegin,		
		Start,			
		Playing,		
		End,			
		NextWave,		
		WaveClearConnectSetup,
		WaveClearConnect,
        EndlessDungeonFloorChange,
        EndlessDungeonMaxFloor,
        ClearConnectSetup, 
		ClearConnect,	
		Lose, 			
		LoseConnect, 	
		ContinueCheck,	
		Continue, 		
		EscapeConnectSetup,
		EscapeConnect,	
		GotoNext, 		
		SceneFinish,    
	}
	/// <summary>
	/// Publicly readable and privately written. Callbacks read it to decide what a finished fade,
	/// zoom or notice means, so writes from coroutines and callbacks have to land in the order the
	/// flow expects.
	/// </summary>
	public SceneState sceneState_ { get; private set; }

	/// <summary>
	/// Sub-steps of SceneState.Start, advanced by UpdateStart. Each ...Set value starts an
	/// animation and moves to its waiting partner, which a callback then advances. OnWaveSkipButton
	/// compares members with &lt; WaveStartAnimSet, and Next and ContinueCheck carry explicit large
	/// values, so the declaration order of the earlier members is part of the logic.
	/// </summary>
	public enum BattleStartState 
	{
        Wait,
		WaveSetup,
		BossPopAnimSet,
		BossPopAnim,
		BossCutinSet,
		BossCutin,
		EnemyPosAnimSet,
		EnemyPopAnim,
		CameraZoomSet,
		CameraZoom,
		OpenUISet,
		OpenUI,
		AreaEmphasisSet,
		AreaEmphasis,
		WaveStartAnimSet,
		WaveStartAnim,
        WaveAnimSkip,
        Next = 999,
		ContinueCheck = 1000, 
	}
	/// <summary>
	/// Reset to Wait at each WaveBegin and at each new endless floor. The fade-out callbacks then
	/// set WaveSetup, which starts the intro.
	/// </summary>
	public BattleStartState battleStartState_ { get; private set; }

	/// <summary>
	/// Steps of the continue sequence run by UpdateContinue while sceneState_ is Continue. Begin
	/// and DirectBegin both call ContinueBegin. The flag only matters in the endless mode, where
	/// Begin first rebuilds the party from the next deck. Later steps are moved on by unit-manager
	/// callbacks.
	/// </summary>
	private enum ContinueState
	{
		ConnectSetup,
		Connect,
		Begin,
        DirectBegin,
		Running_move,
		Running_resuscite,
		StartEffect,
		End,
	}
	/// <summary>
	/// Set back to ConnectSetup each time the continue flow is entered, so a second defeat starts
	/// the sequence again from the server call.
	/// </summary>
	private ContinueState continueState_ = ContinueState.ConnectSetup;

    /// <summary>
    /// Zoom level used only by the debug camera cycle; the rest of the code just resets it to Near.
    /// </summary>
    private enum CameraEffect
    {
        Near,
        Middle,
        Far,
    }

    /// <summary>
    /// Reason sent as an int to the endless end request. The (int) cast in
    /// _EndlessDungeonFinishConnect makes the member order part of that request.
    /// </summary>
    public enum EndlessDungeonEndType
    {
        PlayingToEscape,
        ContinueToEscape,
        AllDeathEnd,
        MaxFloorEnd,
        ErrorToEnd,
    }

    /// <summary>
    /// Scene components referenced by public fields; this class does not create them. Many uses
    /// test them first with Unity's implicit bool conversion, so an unassigned component turns that
    /// feature off. The grid, unit and gimmick managers are used unguarded during setup and must be
    /// assigned.
    /// </summary>
    public Battle.CmpSquares cmpSquares_;
	public Battle.CmpBattleUnitManager unitManager_;
	public Battle.CmpPlayerManager playerManager_;
    public Battle.CmpGimmickManager gimmickManager_;
    public CmpWaveInfo cmpWaveInfo_;
    /// <summary>
    /// UpdateWaveInit sets this to null when no passive allows area scrolling. Every later use is
    /// guarded, and nothing assigns it again, so scrolling then stays off for the rest of the
    /// scene.
    /// </summary>
    public Battle.CmpCameraScroll cmpCameraScroll_;
    public CmpWaveNotice cmpWaveNotice_;
    public SpriteRenderer stageSpriteRenderer_;
    /// <summary>
    /// The stage sprite's normal material, captured in _LoadImage. UpdateOther compares the
    /// renderer's current material with it to swap the pause filter in and out.
    /// </summary>
    private Material stageSprtieMaterial_;
    public CmpUnitActionInfo unitActionInfo_;

    /// <summary>
    /// Square where the party area sits for the current wave, copied from the gimmick manager in
    /// each UpdateWaveInit.
    /// </summary>
    public Battle.SquaresPosition partyPosition_ { get; private set; }

	public UIButton uiSkipButton_;
    /// <summary>
    /// Tween on the skip button, fetched in _Awake and played when the button appears during the
    /// intro.
    /// </summary>
    private CmpUITweenControl uiSkipTweenControl_;
    public CmpPauseButton uiPauseButton_;
    public CmpHuntMenuButton uiMenuButton_;
    public GameObject OtherObjectParent_;
    public CmpHuntMenuWindow uiMenuWindow_;
    public CmpSoundSettingWindow uiSoundSettingWindow_;
    /// <summary>
    /// Shop window created from a prefab in _Loading. It opens when a hunting continue is chosen
    /// without enough stones.
    /// </summary>
    private CmpUIShopWindow uiShopWindow_;
    public CmpHuntingTutorialUI huntingTutorialUI_;

    /// <summary>
    /// The continue or next-deck prompt currently open. OnDismissDialog matches its id to route the
    /// answer, and OnCloseShopWindow shows it again.
    /// </summary>
    private DialogItem continueDialog_ = null;
	private CameraEffect cameraEffect_ = CameraEffect.Near;
	private CmpCameraZoom cmpCameraZoomControl_ = null;
	/// <summary>
	/// Ability zoom state. AbilityCameraZoom zooms out and arms a delay of abilityZoomTime_
	/// seconds. UpdatePlaying adds Time.deltaTime to abilityZoomCounter_ and, once past the delay,
	/// zooms back to tempCameraType_ and clears isAbilityZoom_.
	/// </summary>
	private bool isAbilityZoom_ = false;
	private CameraZoomType tempCameraType_;
	private float abilityZoomTime_ = 0;
	private float abilityZoomCounter_ = 0;

    /// <summary>
    /// Ten ability masters taken from huntNeedData_.abilityData_ in _Loading. They are handed to
    /// the player manager for asset loading and slot setup.
    /// </summary>
    private MasterPartyAbilityData[] playerAbilityList_;
    /// <summary>
    /// Shared FadeManager instance captured in _Awake. Its three completion callbacks are
    /// registered to this scene and drive several transitions.
    /// </summary>
    private FadeManager fadeManager_ = null;

	/// <summary>
	/// Square the current drag points at, or (-1,-1) after Initialize. DragActionToEnd sends a copy
	/// of it as the move target, and the highlight helpers clear around it.
	/// </summary>
	private Battle.SquaresPosition tapMovePos_;
    /// <summary>
    /// huntNeedData_ is the start data taken from the intent; in the endless mode its stage fields
    /// are replaced at each new stage. resultNeedData_ and endlessResultNeedData_ are built at the
    /// end of a run and handed to the result scenes.
    /// </summary>
    private HuntingNeedData huntNeedData_;
	private ResultNeedData resultNeedData_;
    private EndlessResultNeedData endlessResultNeedData_;
	/// <summary>
	/// Party units built in _Loading and passed to the unit manager. deathUnitList_ starts empty
	/// and is passed along with it. An endless continue empties both lists and rebuilds them from
	/// the next deck.
	/// </summary>
	private List<Battle.SettingPartyUnit> unitList_;
	private List<Battle.SettingPartyUnit> deathUnitList_;
    /// <summary>
    /// Wave to start from, and the gimmick timer to resume from (-1 when there is no saved time).
    /// Both are handed to the gimmick manager in Initialize and again at each new endless floor.
    /// </summary>
    private int firstWaveIndex_ = 0;
    private float firstGimmicTime_ = -1;
    /// <summary>
    /// Decoded save strings from the start data and their parsed logs. waveDataLog_ supplies party
    /// HP, positions, MP, drops and passive data. saveDataLog_ supplies the saved wave or floor
    /// index, enemies, timer, drops, passive data and enemy score. The Lose state later reuses
    /// saveData_ to hold the encrypted defeat snapshot it sends.
    /// </summary>
    private string waveData_ = null;
    private string floorData_ = null;
    private WaveDataLog waveDataLog_ = null;
    private string saveData_ = null;
    private SaveDataLog saveDataLog_ = null;

    /// <summary>
    /// Current endless floor number, treated as 1-based: (floorIndex_ - 1) % 5 gives the wave
    /// inside a five-floor stage. It is replaced by the server's next_floor_index after each
    /// cleared floor.
    /// </summary>
    private int floorIndex_ = 0;
    /// <summary>
    /// Start data for the next floor, filled when a floor-clear reply carries stage_data.
    /// _EndlessDungeonNextFloorInit copies its stage fields into huntNeedData_.
    /// </summary>
    private HuntingNeedData endlessNextHuntNeedData_;
    /// <summary>
    /// Why the endless run is ending. It is set just before the escape notice and sent by
    /// EndlessDungeonFinishConnectSetup once the scene reaches EscapeConnectSetup.
    /// </summary>
    private EndlessDungeonEndType requestEndlessEndType_ = EndlessDungeonEndType.PlayingToEscape;
    /// <summary>
    /// Error dialog shown when ending the endless run fails with an uncommon code. OnDismissDialog
    /// compares its id and then sends the final end request.
    /// </summary>
    private DialogItem endlessErrorDialog_ = null;

    public enum HuntType
    {
        Hunting,
        EndlessDungeon,
    }

    /// <summary>
    /// Where the run stands, decided in _Loading from the server state and the save log. Play is a
    /// fresh run. PlayWave is a playing state whose save log, if any, is behind the current wave;
    /// the wave log is used. Continue is a playing state with a save log at or past the current
    /// wave; it skips the prompt and continues directly. Defeat is a saved defeat, which asks
    /// whether to continue.
    /// </summary>
    private enum HuntStatus
    {
        Play,
        PlayWave,
        Continue,
        Defeat,
    }
    /// <summary>
    /// Not fixed for the scene: wave and floor clears and ContinueEnd set it back to Play.
    /// </summary>
    private HuntStatus huntStatus_ = HuntStatus.Play;
    /// <summary>
    /// Tutorial scenario started by _LoadTutorialAdventure; its end reaches OnAdventureFinish.
    /// </summary>
    private CmpAdventureMain cmpAdv_ = null;

    /// <summary>
    /// Chosen in _Loading from isEndlessDungeon_. It decides the BGM, the wave or floor numbering
    /// and which server requests are used for the rest of the scene.
    /// </summary>
    private HuntType huntType_ = HuntType.Hunting;
    public HuntType GetHuntType() { return huntType_; }

	/// <summary>
	/// Tears down what the run owns. The hunting game manager is initialised and then destroyed,
	/// passive data is deleted, the open continue dialog is cleared, and the Hunting resource
	/// category and its BGM and SE are unloaded. The remaining references and lists are emptied and
	/// dropped.
	/// </summary>
	public override void _OnDestroy()
	{
        if (HuntingGameManager.instance != null)
        {
            HuntingGameManager.instance.Initialize();
            HuntingGameManager.Destroy();
        }

        if (CmpPassiveManager.instance != null)
        {
            CmpPassiveManager.instance.Delete();
        }

		cmpSquares_ = null;
		unitManager_ = null;
		playerManager_ = null;
        partyPosition_ = null;
		uiSkipButton_ = null;
        uiSkipTweenControl_ = null;
        uiPauseButton_ = null;
        uiMenuButton_ = null;
        OtherObjectParent_ = null;
        uiMenuWindow_ = null;
        uiSoundSettingWindow_ = null;
        uiShopWindow_ = null;
        huntingTutorialUI_ = null;
        
        gimmickManager_ = null;
        cmpWaveInfo_ = null;
        cmpWaveNotice_ = null;
        stageSpriteRenderer_ = null;

		tapMovePos_ = null;
        cmpCameraZoomControl_ = null;
        stageSprtieMaterial_ = null;
        unitActionInfo_ = null;

        if (continueDialog_ != null)
        {
            continueDialog_.Clear();
            continueDialog_ = null;
        }

        // Releases everything registered under RCATEGORY.Hunting: the stage sprite, window prefabs
        // and filter material here, and the BGM and SE that _LoadSound registered below.
        if (ResourceLoader.instance != null)
        {
            ResourceLoader.instance.ResourceDestroy(RCATEGORY.Hunting);
        }

        if (SoundManager.instance != null)
        {
            SoundManager.instance.UnLoad(SoundType.BGM, RCATEGORY.Hunting);
            SoundManager.instance.UnLoad(SoundType.SE, RCATEGORY.Hunting);
        }
        
        if (playerAbilityList_ != null)
        {
            for (int i=0; i<playerAbilityList_.Length; i++)
            {
                playerAbilityList_[i] = null;
            }
            playerAbilityList_ = null;
        }

        if (unitList_ != null)
        {
            unitList_.Clear();
            unitList_ = null;
        }

        if (deathUnitList_ != null)
        {
            deathUnitList_.Clear();
            deathUnitList_ = null;
        }

        fadeManager_ = null;

        if (huntNeedData_ != null)
        {
            huntNeedData_.Clear();
            huntNeedData_ = null;
        }

        if (waveDataLog_ != null)
        {
            waveDataLog_.Clear();
        }

        if (saveDataLog_ != null)
        {
            saveDataLog_.Clear();
        }

        cmpAdv_ = null;
        resultNeedData_ = null;
        endlessResultNeedData_ = null;

        endlessErrorDialog_ = null;

        if (endlessNextHuntNeedData_ != null)
        {
            endlessNextHuntNeedData_.Clear();
            endlessNextHuntNeedData_ = null;
        }

        huntBgmLabel_ = null;
    }

	/// <summary>
	/// Registers this scene's handlers with the shared fade manager. Those three callbacks turn
	/// finished fades into intro, next-wave, floor-change and continue transitions. Also caches the
	/// skip button tween and the camera zoom component.
	/// </summary>
	public override void _Awake()
	{
        fadeManager_ = FadeManager.instance;
        fadeManager_.SetDelegateSceneFadeOut(OnSceneFadeOutFinish);
        fadeManager_.SetDelegateSimpleFadeIn(OnFadeInFinish);
        fadeManager_.SetDelegateSimpleFadeOut(OnFadeOutFinish);

        // The tween is optional; without one, the skip button just appears and Play is not called.
        if (uiSkipButton_)
        {
            uiSkipTweenControl_ = uiSkipButton_.GetComponent<CmpUITweenControl>();
        }

		// Camera.main must carry a CmpCameraZoom. The intro zoom, the skip jump and ability zooms
		// all use this reference.
		cmpCameraZoomControl_ = Camera.main.GetComponent<CmpCameraZoom>();
	}

	/// <summary>
	/// Hooks the tutorial info window's close handler and parks the machine in Idle, so the first
	/// _Update starts loading.
	/// </summary>
	public override void _Start()
	{
        if (huntingTutorialUI_)
        {
            huntingTutorialUI_.Initialize();
            // Closing the info window starts the tutorial's post-clear or post-win step in
            // OnTutorialInfoWindowClose.
            huntingTutorialUI_.windowCloseDelegate_ = OnTutorialInfoWindowClose;
        }
		sceneState_ = SceneState.Idle;
	}

	/// <summary>
	/// Resets the counter of the two window prefabs that load through callbacks, then starts the
	/// loading coroutine. _Update sets Loading straight after this call.
	/// </summary>
	void Loading()
	{
		TraceLogUtility.Log("HuntScene: Loading");

        loadingCount_ = 0;
        StartCoroutine(_Loading());
    }

    /// <summary>
    /// Builds all start state in a fixed order: hunt type and start wave, parsed logs, hunt status,
    /// BGM labels, party units, stage gimmicks, the wave notice and info panel, abilities, extra
    /// windows, sound, images, then shared unit assets. Finally it moves to SceneInit. The yields
    /// spread the work over frames.
    /// </summary>
    private IEnumerator _Loading()
    {
        // This first yield lets _Update assign Loading before any work happens, so the SceneInit
        // written at the end is not overwritten.
        yield return 0;

        // 初期化
        HuntingGameManager.instance.Initialize();

        // needData
        IntentManager.Intent intent = IntentManager.instance.getIntent(IntentManager.INTENT_REQUEST_SCENE);
        // The scene must be entered with this intent: huntNeedData_ is read below without a null
        // check.
        if (intent != null)
        {
            huntNeedData_ = (HuntingNeedData)intent.getObject(CmpHuntingStageSelectScene.INTENT_TAG_NEED_DATA);
            // Optional debug settings carried by the intent. The second arguments (false and 2.0)
            // are used when the keys are absent.
            Battle.CmpBattlePartyUnit.static_MoveModeDefault = intent.getBool(CmpHuntingStageSelectScene.INTENT_TAG_DEBUG_MOVEMODE, false);
            CmpGameSpeedButton.DoubleSpeed = intent.getFloat(CmpHuntingStageSelectScene.INTENT_TAG_DEBUG_SPEED, 2.0f);
        }

        // 狩りのタイプ
        if (huntNeedData_.isEndlessDungeon_)
        {
            huntType_ = HuntType.EndlessDungeon;
        }
        else
        {
            huntType_ = HuntType.Hunting;
        }

        // ウェーブ
        firstWaveIndex_ = huntNeedData_.waveIndex_;
        // Endless runs derive the wave from the floor and ignore waveIndex_. Floor 7 gives (7 - 1)
        // % 5 = 1, the second wave of the stage that covers floors 6 to 10.
        if (huntType_ == HuntType.EndlessDungeon)
        {
            floorIndex_ = huntNeedData_.floorIndex_;
            firstWaveIndex_ = (floorIndex_ - 1) % 5;
        }

        // These strings were already decrypted by StartConnectResult. An empty or null string
        // leaves the matching log null.
        waveData_ = huntNeedData_.waveData_;
        saveData_ = huntNeedData_.saveData_;
        floorData_ = huntNeedData_.floorData_;
        if (!string.IsNullOrEmpty(waveData_))
        {
            waveDataLog_ = new WaveDataLog();
            waveDataLog_.Parse(waveData_);
        }
        if (!string.IsNullOrEmpty(saveData_))
        {
            saveDataLog_ = new SaveDataLog();
            saveDataLog_.Parse(saveData_);
        }

        // Floor data is parsed after wave data into the same field, so when both are present the
        // floor log replaces the wave log.
        if (!string.IsNullOrEmpty(floorData_))
        {
            waveDataLog_ = new WaveDataLog();
            waveDataLog_.Parse(floorData_);
        }

        // ギミック
        firstGimmicTime_ = -1;
        // Picks huntStatus_ from the server state and the save log. Example for a playing hunt: a
        // save log at wave 1 while the start data says wave 2 gives 1 < 2, so PlayWave. A save log
        // at wave 2 gives Continue, and the gimmick timer resumes from the saved time. A saved
        // defeat keeps the saved time too. A playing state with no save log is PlayWave.
        if (huntNeedData_.huntState_ == UserDataManager.HuntingState.HUNT_DEFEAT)
        {
            huntStatus_ = HuntStatus.Defeat;
            if (saveDataLog_ != null)
            {
                firstGimmicTime_ = saveDataLog_.time_;
            }
        }
        else if (huntNeedData_.huntState_ == UserDataManager.HuntingState.HUNT_PLAYING)
        {
            int targetIndex = 0;
            int checkIndex = 0;
            if (saveDataLog_ != null)
            {
                if (huntType_ == HuntType.Hunting)
                {
                    targetIndex = saveDataLog_.waveIndex_;
                    checkIndex = firstWaveIndex_;
                }
                else
                {
                    targetIndex = saveDataLog_.floorIndex_;
                    checkIndex = floorIndex_;
                }
            }

            if (saveDataLog_ != null && targetIndex < checkIndex)
            {
                huntStatus_ = HuntStatus.PlayWave;
            }
            else if (saveDataLog_ != null)
            {
                huntStatus_ = HuntStatus.Continue;
                firstGimmicTime_ = saveDataLog_.time_;
            }
            else
            {
                huntStatus_ = HuntStatus.PlayWave;
            }
        }
        else
        {
            huntStatus_ = HuntStatus.Play;
        }
        // The enemy score saved at defeat carries over only for endless runs resumed in Defeat or
        // Continue status.
        if (huntType_ == HuntType.EndlessDungeon && saveDataLog_ != null)
        {
            if (huntStatus_ == HuntStatus.Defeat || huntStatus_ == HuntStatus.Continue)
            {
                HuntingGameManager.instance.EndlessDungeonEnemyScore = saveDataLog_.enemyScore_;
            }
        }

        // Bgm
        huntBgmLabel_ = new string[2];
        // Default BGM labels per mode, indexed by HuntBgmType. _LoadSound replaces them with the
        // stage's own tracks when the stage names any.
        if (huntType_ == HuntType.Hunting)
        {
            huntBgmLabel_[(int)HuntBgmType.Normal] = SoundResource.BGM_TYPE.BGM_HUNT.ToString();
            huntBgmLabel_[(int)HuntBgmType.Boss] = SoundResource.BGM_TYPE.BGM_HUNT_BOSS.ToString();
        }
        else
        {
            huntBgmLabel_[(int)HuntBgmType.Normal] = SoundResource.BGM_TYPE.BGM_HUNT_EVENT.ToString();
            huntBgmLabel_[(int)HuntBgmType.Boss] = SoundResource.BGM_TYPE.BGM_HUNT_EVENT_BOSS.ToString();
        }

        // ユニット情報
        deathUnitList_ = new List<SettingPartyUnit>();

        // Starts empty for every run and is handed to the unit manager alongside unitList_.
        unitList_ = new List<SettingPartyUnit>();
        // Endless runs pick the party for this deck from endlessUnitData_ and copy it into
        // unitData_, so the loop below treats both modes the same way.
        if (huntType_ == HuntType.EndlessDungeon)
        {
            HuntingGameManager.instance.SetEndlessDungeonParam(huntNeedData_);
            HuntingGameManager.instance.EndlessDungeonDeckFlag = huntNeedData_.deckFlag_;
            int deckIndex = huntNeedData_.deckIndex_;
            if (huntNeedData_.endlessUnitData_.ContainsKey(deckIndex))
            {
                huntNeedData_.unitData_ = huntNeedData_.endlessUnitData_[deckIndex];
            }
            else
            {
                // Fallback when deckIndex_ is not a key (it is -1 when the reply had no
                // deck_unit): the first key in the dictionary's enumeration order is used.
                int[] keys = new int[huntNeedData_.endlessUnitData_.Count];
                huntNeedData_.endlessUnitData_.Keys.CopyTo(keys, 0);
                huntNeedData_.unitData_ = huntNeedData_.endlessUnitData_[keys[0]];
            }
        }
        // For each non-null unit: take position and HP from the wave log's cache when the ids
        // match, force HP to 0 when resuming into Defeat or Continue, build the SettingPartyUnit
        // with its equipment, and give the player unit the saved MP.
        foreach (UnitData data in huntNeedData_.unitData_)
        {
            if (data == null)
            {
                continue;
            }
            // Cache entries match by party id; if several match, the last one wins.
            if (waveDataLog_ != null && waveDataLog_.partyCashList_ != null)
            {
                for (int i = 0; i < waveDataLog_.partyCashList_.Length; i++)
                {
                    CashUnit cash = waveDataLog_.partyCashList_[i];
                    if (cash.partyId_ == data.id_)
                    {
                        data.currentPos_ = cash.position_;
                        data.currentHp_ = cash.hp_;
                    }
                }
            }
            // Resumed defeats and continues start every party unit at 0 HP; the continue sequence
            // then brings the party back.
            if (huntStatus_ == HuntStatus.Defeat || huntStatus_ == HuntStatus.Continue)
            {
                data.currentHp_ = 0;
            }

            SettingPartyUnit setPartyUnit = new SettingPartyUnit();
            setPartyUnit.partyData_ = data;
            setPartyUnit.unitData_ = AllInOneUnitData.Parse(data);
            AttachFitmentData(ref setPartyUnit.unitData_, huntNeedData_);

            unitList_.Add(setPartyUnit);

            // MP is stored on the player's party data only, and only when a wave log exists.
            if (waveDataLog_ != null)
            {
                if (setPartyUnit.unitData_.IsPlayer())
                {
                    setPartyUnit.partyData_.currentMp_ = waveDataLog_.mp_;
                }
            }
        }

        // The friend gets the same restore from friendCash_, matched by user id rather than party
        // id, and is appended last to unitList_.
        if (huntNeedData_.friendData_ != null)
        {
            if (waveDataLog_ != null && waveDataLog_.partyCashList_ != null)
            {
                CashUnit cash = waveDataLog_.friendCash_;
                if (cash != null)
                {
                    if (cash.partyId_ == huntNeedData_.friendData_.userId_)
                    {
                        huntNeedData_.friendData_.currentPos_ = cash.position_;
                        huntNeedData_.friendData_.currentHp_ = cash.hp_;
                    }
                }
            }
            if (huntStatus_ == HuntStatus.Defeat || huntStatus_ == HuntStatus.Continue)
            {
                huntNeedData_.friendData_.currentHp_ = 0;
            }

            SettingPartyUnit friend = new SettingPartyUnit();
            friend.friendData_ = huntNeedData_.friendData_;
            friend.unitData_ = AllInOneUnitData.Parse(friend.friendData_);
            AttachFitmentData(ref friend.unitData_, huntNeedData_);
            unitList_.Add(friend);
        }

        // StageData
        yield return 0;
        // The gimmick manager parses the stage here, before _LoadImage reads stageImgPath_ from it
        // and before UpdateInit asks it for the enemy list.
        if (gimmickManager_)
        {
            gimmickManager_.SettingStageData(huntNeedData_.parserStage_);
        }
        // The wave notice loads here, and its finish and wait callbacks are hooked. Those two
        // callbacks drive most later transitions.
        if (cmpWaveNotice_)
        {
            yield return StartCoroutine(cmpWaveNotice_.Load());
            cmpWaveNotice_.gameObject.SetActive(true);
            cmpWaveNotice_.animationDelegate_ = OnWaveAnimationFinished;
            cmpWaveNotice_.noticeWaitDelegate_ = OnWaveAnimationWait;
        }
        // Running out of time reaches OnTimeOver; the panel is also told which mode to display.
        if (cmpWaveInfo_)
        {
            cmpWaveInfo_.timeoverDelegate_ = OnTimeOver;
            cmpWaveInfo_.SetEndlessDungeon(huntType_ == HuntType.EndlessDungeon);
        }

        // ability
        yield return 0;
        // Ten slots, the same size StartConnectResult gives abilityData_. A slot whose ability was
        // not found keeps a null master.
        playerAbilityList_ = new MasterPartyAbilityData[10];
        for (int i = 0; i < huntNeedData_.abilityData_.Length; i++)
        {
            AllInOnePartyAbilityData data = huntNeedData_.abilityData_[i];
            playerAbilityList_[i] = data.master_;
        }

		yield return 0;
        // The two window prefabs load asynchronously. Each callback parents its window under
        // OtherObjectParent_ and increments loadingCount_, and the loop below waits for both.
        ResourceLoader.instance.LoadPrefab(RCATEGORY.Hunting,
                               CmpSoundSettingWindow.PrefabPath,
                               (GameObject _prefab) =>
                               {
                                   GameObject obj = OtherObjectParent_;
                                   GameObject child = NGUITools.AddChild(obj, _prefab);
                                   uiSoundSettingWindow_ = child.GetComponent<CmpSoundSettingWindow>();
                                   uiSoundSettingWindow_.Load();
                                   loadingCount_++;
        });
        yield return 0;
        ResourceLoader.instance.LoadPrefab(RCATEGORY.Hunting, CmpUIShopWindow.PrefabPath, (GameObject _prefab) =>
        {
            GameObject obj = OtherObjectParent_;
            GameObject child = NGUITools.AddChild(obj, _prefab);
            uiShopWindow_ = child.GetComponent<CmpUIShopWindow>();
            loadingCount_++;
        });
        // Sound and image loading run one after the other; each coroutine finishes before the next
        // starts.
        yield return StartCoroutine(_LoadSound());
        yield return StartCoroutine(_LoadImage());

        // Waits for the two prefab callbacks above. If one never calls back, loading never reaches
        // SceneInit.
        while(loadingCount_ < 2)
        {
            yield return 0;
        }

        // Shared unit assets load last. Setting SceneInit lets _Update run Initialize on its next
        // frame.
        yield return StartCoroutine(CmpBattleUnitBase.Load());

        sceneState_ = SceneState.SceneInit;
    }

    /// <summary>
    /// Looks up the unit's equipment by fitmentId_ in the start data's fitment table. Id 0 means no
    /// equipment, and an id missing from the table leaves fitmentData_ as it was.
    /// </summary>
    private void AttachFitmentData(ref AllInOneUnitData _unit, HuntingNeedData _needData)
    {
        if (_unit == null || _needData == null)
        {
            return;
        }
        int fitmentId = _unit.fitmentId_;
        if (fitmentId != 0)
        {
            if (_needData.needFitmentList_.ContainsKey(fitmentId))
            {
                _unit.fitmentData_ = _needData.needFitmentList_[fitmentId];
            }
        }
    }

    /// <summary>
    /// Loads the stage's normal and boss BGM and every hunting SE into the Hunting sound category.
    /// A huntBgmLabel_ slot is replaced when the stage track is built in, or when a clip is
    /// registered or was already loaded.
    /// </summary>
    private IEnumerator _LoadSound()
    {
        yield return 0;

        ParserHuntingStage parserStage = huntNeedData_.parserStage_;
        if (parserStage != null)
        {
            // Index 0 holds the normal track and index 1 the boss track, matching HuntBgmType.
            string[] targetBgmName = { null, null };
            targetBgmName[(int)HuntBgmType.Normal] = parserStage.mainInfo_.bgmNormal_;
            targetBgmName[(int)HuntBgmType.Boss] = parserStage.mainInfo_.bgmBoss_;

            string[] bgmLabel = { null, null };
            // Maps a stage track name to a BGM_TYPE member by position: if the name equals
            // BGM_LIST[i], the label becomes ((BGM_TYPE)i).ToString(). BGM_LIST and the enum must
            // therefore stay in the same order.
            for (int i = 0; i < SoundResource.BGM_LIST.Length; i++)
            {
                if (targetBgmName[0].Equals(SoundResource.BGM_LIST[i]))
                {
                    bgmLabel[0] = ((SoundResource.BGM_TYPE)i).ToString();
                }
                if (targetBgmName[1].Equals(SoundResource.BGM_LIST[i]))
                {
                    bgmLabel[1] = ((SoundResource.BGM_TYPE)i).ToString();
                }
            }

            // For each slot, a built-in track sets the label directly. An unknown name is loaded
            // as an asset under its own name unless the sound manager already holds it.
            for (int i = 0; i < targetBgmName.Length; i++)
            {
                if (string.IsNullOrEmpty(bgmLabel[i]))
                {
                    bgmLabel[i] = targetBgmName[i];
                    if (!SoundManager.instance.IsLoad(SoundType.BGM, RCATEGORY.Hunting, bgmLabel[i]))
                    {
                        SoundAsset bgmAsset = null;
                        bool bgmRet = false;
                        SoundAsset.Load(SoundType.BGM, bgmLabel[i], (SoundAsset _data) =>
                        {
                            if (_data.isSuccess())
                            {
                                bgmAsset = _data;
                            }
                            bgmRet = true;
                        });
                        // Polls each frame until the loader's callback fires. On failure bgmAsset
                        // stays null, the clip lookup yields null, and the default label is kept.
                        while (!bgmRet)
                        {
                            yield return 0;
                        }

                        // ReadSound must finish before GetAudioClip can return the clip.
                        if (bgmAsset != null)
                        {
                            yield return StartCoroutine(bgmAsset.ReadSound(bgmLabel[i]));
                        }
                        AudioClip clip = bgmAsset != null ? bgmAsset.GetAudioClip(bgmLabel[i]) : null;
                        if (clip != null)
                        {
                            SoundManager.instance.SetData(SoundType.BGM, RCATEGORY.Hunting, bgmLabel[i], clip);
                            huntBgmLabel_[i] = bgmLabel[i];
                        }
                        if (bgmAsset != null)
                        {
                            bgmAsset.Clear();
                        }
                    }
                    else
                    {
                        huntBgmLabel_[i] = bgmLabel[i];
                    }
                }
                else
                {
                    huntBgmLabel_[i] = bgmLabel[i];
                }
            }
        }

        // Loads each SE name once, then waits until every read has reported back through its
        // callback.
        Dictionary<string, bool> seCheckList = new Dictionary<string, bool>();
        foreach (SoundResource.SE_HUNT_TYPE type in System.Enum.GetValues(typeof(SoundResource.SE_HUNT_TYPE)))
        {
            string seName = SoundResource.HuntSE(type);
            // Several enum members can map to the same name; names already handled are skipped.
            if (seCheckList.ContainsKey(seName))
            {
                continue;
            }

            SoundAsset sound = null;
            SoundAsset.Load(SoundType.SE, seName, (SoundAsset _data) =>
            {
                if (_data.isSuccess())
                { }
                sound = _data;
            });
            // The load callback stores the asset whether or not it succeeded, so this loop ends in
            // both cases.
            while (sound == null)
            {
                yield return 0;
            }
            yield return 0;
            // The name is recorded before the read starts so that its callback can find the entry
            // and flip it.
            seCheckList.Add(seName, false);
            if (sound != null)
            {
                bool res = false;
                // The read runs as a separate coroutine. Its callback registers the clip if there
                // is one and sets res either way.
                StartCoroutine(sound.ReadSound(RCATEGORY.Hunting, seName, (AudioClip _clip, string _name) =>
                {
                    if (_clip != null)
                    {
                        SoundManager.instance.SetData(SoundType.SE, RCATEGORY.Hunting, _name, _clip);
                    }
                    if (seCheckList.ContainsKey(_name))
                    {
                        seCheckList[_name] = true;
                    }
                    res = true;
                }));

                while (res == false)
                {
                    yield return 0;
                }

                if (sound != null)
                {
                    sound.Clear();
                }
            }
        }
        // Final pass until every recorded name is flagged. Each per-SE wait above already blocks
        // until its callback, so by this point every entry has been set.
        bool fin = false;
        while (fin == false)
        {
            fin = true;
            foreach (KeyValuePair<string, bool> pair in seCheckList)
            {
                if (pair.Value == false)
                {
                    fin = false;
                    break;
                }
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Makes the stage background sprite available in the Hunting category, loading the map asset
    /// only when it is not cached. It then puts the sprite on the stage renderer, remembers the
    /// renderer's material for pause swapping, preloads the pause filter material and loads the
    /// action info panel.
    /// </summary>
    private IEnumerator _LoadImage()
    {
        yield return 0;

        string path = gimmickManager_.stageImgPath_;

        bool ret = false;
        // A sprite already in the category skips the load, which covers an endless floor that
        // keeps the previous background.
        if (ResourceLoader.instance.GetSprite(RCATEGORY.Hunting, path) == null)
        {
            HuntingMapAsset.Load(path, (HuntingMapAsset _data) => 
            {
                if (_data.isSuccess())
                {
                    _data.GetSprite();
                    ResourceLoader.instance.AddSprite(RCATEGORY.Hunting, path, _data.GetSprite());
                }
                ret = true;
            });
        }
        else
        {
            ret = true;
        }

        // ret is set in the callback on both outcomes, so this loop ends even if the asset fails.
        while (ret == false)
        {
            yield return 0;
        }
        
        if (stageSpriteRenderer_)
        {
            stageSpriteRenderer_.sprite = ResourceLoader.instance.GetSprite(RCATEGORY.Hunting, path);
            // Reading SpriteRenderer.material returns the renderer's own material instance;
            // UpdateOther swaps against this reference.
            stageSprtieMaterial_ = stageSpriteRenderer_.material;
        }
         
        yield return 0;
        // Preloaded so the first pause does not wait on a load.
        ResourceLoader.instance.LoadMaterial(RCATEGORY.Hunting, SpriteCustomFIliter);

        yield return 0;

        // The action info panel loads last.
        if (unitActionInfo_)
        {
            yield return StartCoroutine(unitActionInfo_._Load());
        }
    }

    /// <summary>
    /// Starts the tutorial scenario under the UI root. Its end calls OnAdventureFinish, which
    /// resumes play where needed and moves the tutorial on.
    /// </summary>
    private IEnumerator _LoadTutorialAdventure()
    {
        yield return 0;

        // The scenario is chosen from the current tutorial state and its number.
        string scenarioId_ = TutorialManager.GetTutorialScenario(ahz.tutorial.State, ahz.tutorial.StateNumber);
        cmpAdv_ = AdventureCall.CallAdventure(uiRootObject_, "DataBase/Adventure", scenarioId_, this);
        cmpAdv_.endDelegate_ = OnAdventureFinish;
    }

    /// <summary>
    /// Started from OnFadeInFinish when the state is EndlessDungeonFloorChange, that is, after the
    /// clear notice for the last floor of a stage.
    /// </summary>
    private void EndlessDungeonFloorClean()
    {
        StartCoroutine(_EndlessDungeonFloorClean());
    }
    /// <summary>
    /// Frees the finished floor before the next one loads. It clears wave squares and units,
    /// deletes battle assets except those the next stage's enemies need, drops the background
    /// sprite unless the next stage reuses it, forces a GC and an unused-asset unload, then enters
    /// EndlessDungeonInitLoad and loads the next floor.
    /// </summary>
    private IEnumerator _EndlessDungeonFloorClean()
    {
        yield return 0;

        // The finished floor's squares and units are cleared first.
        CleanupWave();

        yield return 0;

        // 次の呼び出しSE/IMGを消させないようにする
        EndlessDungeonStage endlessStage = null;
        // Enemies from every wave of the next stage are gathered into one list.
        ArrayList nextEnemyList = new ArrayList();
        if (endlessNextHuntNeedData_.parserStage_ is EndlessDungeonStage)
        {
            endlessStage = (EndlessDungeonStage)endlessNextHuntNeedData_.parserStage_;
            if (endlessStage != null && endlessStage.waveInfo_ != null && endlessStage.waveInfo_.wave_ != null)
            {
                foreach (ParserHuntingStage.Wave wave in endlessStage.waveInfo_.wave_)
                {
                    if (wave == null || wave.enemyList_ == null)
                    {
                        continue;
                    }
                    nextEnemyList.AddRange(wave.enemyList_);
                }
            }
        }

        if (unitManager_)
        {
            // DeleteBattleAsset receives the next stage's enemies so that their assets stay
            // loaded.
            yield return StartCoroutine(unitManager_.DeleteBattleAsset(nextEnemyList));
        }

        if (gimmickManager_ != null)
        {
            // 背景画像の削除：削除可能かチェック
            string beforeBackgroundImage = string.Empty;
            // The next background name is read defensively. When it is missing,
            // beforeBackgroundImage stays empty and the current background is removed.
            if (endlessNextHuntNeedData_ != null
             && endlessNextHuntNeedData_.parserStage_ != null
             && endlessNextHuntNeedData_.parserStage_.mainInfo_ != null)
            {
                beforeBackgroundImage = endlessNextHuntNeedData_.parserStage_.mainInfo_.background_;
            }
            string path = gimmickManager_.stageImgPath_;
            // Only the sprite dictionary entry is removed. UnloadUnusedAssets below can then
            // release the texture once nothing else references it.
            if (!path.Equals(beforeBackgroundImage))
            {
                ResourceCategory rCategory = ResourceLoader.instance.GetCategory(RCATEGORY.Hunting);
                if (rCategory != null)
                {
                    if (rCategory.sprite_ != null)
                    {
                        if (rCategory.sprite_.ContainsKey(path))
                        {
                            rCategory.sprite_.Remove(path);
                        }
                    }
                }
            }
        }

        // A full GC runs first so that assets held only by dead managed objects count as unused
        // when UnloadUnusedAssets runs a frame later.
        GC.Collect();
        yield return 0;
        Resources.UnloadUnusedAssets();

        yield return 0;

        // EndlessDungeonInitLoad is a waiting state; the next-floor coroutine moves on to WaveInit
        // when it finishes.
        sceneState_ = SceneState.EndlessDungeonInitLoad;
        EndlessDungeonNextFloorInit();
    }

    /// <summary>
    /// Starts the coroutine that switches the run to the next stage.
    /// </summary>
    private void EndlessDungeonNextFloorInit()
    {
        StartCoroutine(_EndlessDungeonNextFloorInit());
    }
    /// <summary>
    /// Replaces the stage while keeping the party. It copies the next stage's fields, refreshes the
    /// game manager's endless params, reparses gimmicks, reloads party and enemy assets, sound and
    /// image, resizes the grid only if needed, and gives the gimmick manager the wave and timer to
    /// start from.
    /// </summary>
    private IEnumerator _EndlessDungeonNextFloorInit()
    {
        yield return 0;

        // The intro sub-machine waits until the new floor's WaveBegin fade finishes.
        battleStartState_ = BattleStartState.Wait;

        // HuntingNeeDataを入れ替える
        huntNeedData_.stageData_ = endlessNextHuntNeedData_.stageData_;
        // Only the stage fields and param2 come from the next floor's data; the party, abilities
        // and decks in huntNeedData_ stay as they were.
        huntNeedData_.parserStage_ = endlessNextHuntNeedData_.parserStage_;
        huntNeedData_.floorIndex_ = endlessNextHuntNeedData_.floorIndex_;

        huntNeedData_.endlessDungeonParam2_ = endlessNextHuntNeedData_.endlessDungeonParam2_;
        HuntingGameManager.instance.SetEndlessDungeonParam_FextFloor(huntNeedData_);

        // ウェーブ
        if (huntType_ == HuntType.EndlessDungeon)
        {
            // floorIndex_ was already advanced from next_floor_index in the floor-clear reply, so
            // this gives the new floor's wave inside its five-floor stage.
            firstWaveIndex_ = (floorIndex_ - 1) % 5;
        }

        // StageData
        if (gimmickManager_)
        {

            gimmickManager_.SettingStageData(huntNeedData_.parserStage_);
        }

        // Party and enemy assets load again for the new stage; the cleanup kept the ones the new
        // stage shares.
        yield return StartCoroutine(unitManager_.LoadUnit(unitList_, deathUnitList_));
        yield return StartCoroutine(unitManager_.LoadEnemy(gimmickManager_.GetAllEnemyList()));

        // 音
        yield return StartCoroutine(_LoadSound());
        yield return StartCoroutine(_LoadImage());

        // 12 by 9 squares is the fallback grid when no stage is parsed.
        int squareWidth = 12;
        int squareHeight = 9;

        ParserHuntingStage parserStage = huntNeedData_.parserStage_;
        if (parserStage != null)
        {
            squareWidth = parserStage.mainInfo_.squares_.width_;
            squareHeight = parserStage.mainInfo_.squares_.height_;
        }

        // マスの更新
        if (cmpSquares_ != null)
        {
            // The grid is rebuilt only when its size changed, so stages with the same layout skip
            // Init.
            if (cmpSquares_.cmpSquaresMesh_.size_.x != squareWidth
             || cmpSquares_.cmpSquaresMesh_.size_.y != squareHeight)
            {
                cmpSquares_.cmpSquaresMesh_.size_.x = squareWidth;
                cmpSquares_.cmpSquaresMesh_.size_.y = squareHeight;
                cmpSquares_.Init();
            }
        }

        // firstGimmicTime_ still holds the value chosen in _Loading.
        if (gimmickManager_)
        {
            gimmickManager_.SetFirstWaveRound(firstWaveIndex_);
            gimmickManager_.SetFirstGimmicTime(firstGimmicTime_);
        }

        // WaveInit then runs the usual per-wave setup for the first wave of the new stage.
        sceneState_ = SceneState.WaveInit;
    }

    /// <summary>
    /// Runs once after loading. It sizes and builds the square grid, snaps the camera to the far
    /// view, primes the gimmick manager with its start wave, timer and summon handler, shares the
    /// grid and player manager with the passive singleton, and wires the menu, sound settings and
    /// shop windows, which start hidden.
    /// </summary>
    private void Initialize()
    {
        battleStartState_ = BattleStartState.Wait;

		// (-1,-1) marks that no drag target has been chosen yet.
		tapMovePos_ = new Battle.SquaresPosition(-1, -1);

        // 12 by 9 squares when the stage has no parsed data.
        int squareWidth = 12;
        int squareHeight = 9;

        ParserHuntingStage parserStage = huntNeedData_.parserStage_;
        if (parserStage != null)
        {
            squareWidth = parserStage.mainInfo_.squares_.width_;
            squareHeight = parserStage.mainInfo_.squares_.height_;
        }

        if (cmpSquares_ != null)
        {
            cmpSquares_.cmpSquaresMesh_.size_.x = squareWidth;
            cmpSquares_.cmpSquaresMesh_.size_.y = squareHeight;
            cmpSquares_.Init();
        }

		// The camera starts at the far view; the intro later zooms it to the wave centre.
		if (cmpCameraZoomControl_)
		{
			Vector3 pos = new Vector3(0,0,0);
			cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Far, pos, false);
            cameraEffect_ = CameraEffect.Near;
		}

        // The gimmick manager starts from the wave and timer chosen in _Loading.
        if (gimmickManager_)
        {
            gimmickManager_.SetFirstWaveRound(firstWaveIndex_);
            gimmickManager_.SetFirstGimmicTime(firstGimmicTime_);

            // Gimmick summons go through OnEnemySummon to the unit manager.
            gimmickManager_.enemySummonDelegate_ = OnEnemySummon;
        }

        // The passive singleton gets the grid and the player manager it works with during the
        // battle.
        if (CmpPassiveManager.instance != null)
        {
            CmpPassiveManager.instance.cmpSquares_ = cmpSquares_;
            CmpPassiveManager.instance.playerManager_ = playerManager_;
        }

        // The menu window starts hidden, with option, escape and debug wave-skip handlers
        // attached.
        if (uiMenuWindow_)
        {
            SetStageNameUIMenuWindow();
            uiMenuWindow_.SetHide();
            uiMenuWindow_.AddDelegateOption(OnMenuOption);
            uiMenuWindow_.AddDelegateEscape(OnMenuEscape);
            uiMenuWindow_.debugWaveSkipButtonDelegate_ = OnClickDebugWaveSkip;
        }
        // The menu button is linked to its window and to the pause button.
        if (uiMenuButton_)
        {
            uiMenuButton_.SetMenuWindow(uiMenuWindow_);
            uiMenuButton_.SetPauseButton(uiPauseButton_);
        }
        if (uiSoundSettingWindow_)
        {
            uiSoundSettingWindow_.SetHide();
        }
        // Shop close and purchase are routed back here so that the continue prompt can be shown
        // again.
        if (uiShopWindow_)
        {
            uiShopWindow_.closeDelegate_ = OnCloseShopWindow;
            uiShopWindow_.buyDelegate_ = OnBuyShopItem;
            uiShopWindow_.SetHide();
        }
	}

    /// <summary>
    /// Sets the menu window's two labels. The first is the stage name from the start data. The
    /// second is the area name for hunts, or a floor label for endless runs. It runs again after
    /// each endless floor clear, so the floor number stays current.
    /// </summary>
    private void SetStageNameUIMenuWindow()
    {
        string stageName = string.Empty;
        string areaName = string.Empty;
        if (huntNeedData_ != null && huntNeedData_.stageData_ != null)
        {
            stageName = huntNeedData_.stageData_.name_;
        }

        if (huntType_ == HuntType.Hunting)
        {
            if (huntNeedData_ != null && huntNeedData_.areaData_ != null)
            {
                areaName = huntNeedData_.areaData_.name_;
            }
        }
        else
        {
            // Endless runs show a label built from floorIndex_ instead of an area name.
            areaName = string.Format("地下{0}階", floorIndex_);
        }
        
        uiMenuWindow_.SetData(stageName, areaName);
    }

	#region UPDATE

    /// <summary>
    /// Advances the scene machine one step per frame, then runs UpdateOther. One-shot states do
    /// their step and move on at once; waiting states do nothing until a coroutine or callback
    /// changes sceneState_.
    /// </summary>
    public override void _Update()
    {
        switch (sceneState_)
        {
        #region ロード
        case SceneState.Idle:
            {
                // Loading() starts the coroutine before this assignment; the coroutine's first
                // yield keeps its later SceneInit from being overwritten here.
                Loading();
                sceneState_ = SceneState.Loading;
            }
            break;

        case SceneState.Loading:
            break;

        case SceneState.SceneInit:
            {
                // Initialize needs the loaded windows and stage data, so it runs only after
                // _Loading sets SceneInit.
                Initialize();
				sceneState_ = SceneState.StartConnectSetup;
            }
            break;
        #endregion

		#region スタート情報
		// The start connection step waits a frame and then sets Init.
		case SceneState.StartConnectSetup:
			{
				StartConnection();
				sceneState_ = SceneState.StartConnect;
			}
			break;
		case SceneState.StartConnect:
			break;
		#endregion

        #region 開始
		// UpdateInit is asynchronous; InitLoad waits until it sets WaveInit.
		case SceneState.Init:
            {
                StartCoroutine(UpdateInit());
                sceneState_ = SceneState.InitLoad;
            }
            break;

        case SceneState.InitLoad:
            break;

        case SceneState.EndlessDungeonInitLoad:
            break;

        // WaveInit, InitParty, InitEnemy and WaveBegin take one frame each: wave UI, party
        // placement, enemy placement, then the reveal fade. This is also where each later wave and
        // endless floor enters the loop.
        case SceneState.WaveInit:
            {
                UpdateWaveInit();
                sceneState_ = SceneState.InitParty;
            }
            break;

        case SceneState.InitParty:
            {
                UpdateInitParty();
                sceneState_ = SceneState.InitEnemy;
            }
            break;

        case SceneState.InitEnemy:
            {
                UpdateInitEnemy();
                sceneState_ = SceneState.WaveBegin;
            }
            break;

        case SceneState.WaveBegin:
            {
                UpdateWaveBegin();
                sceneState_ = SceneState.Start;
            }
            break;

        // Start stays active until UpdateStart's sub-machine reaches Next, which sets Playing, or
        // ContinueCheck.
        case SceneState.Start:
            {
                UpdateStart();
            }
            break;

        // Playing runs its checks every frame until a win, loss, time-out or escape moves the
        // scene to End.
        case SceneState.Playing:
            {
                UpdatePlaying();
            }
            break;

        // End holds while a result notice plays; that notice's wait or finish callback chooses the
        // next state.
        case SceneState.End:
            {
                UpdateEnd();
            }
            break;

        // NextWave waits for the fade-in; OnFadeInFinish cleans up the wave and returns to
        // WaveInit.
        case SceneState.NextWave:
            break;
        #endregion
        #region 撃破
		// Hunts report a cleared wave and endless runs report a cleared floor. The reply's
		// handling leads on from WaveClearConnect.
		case SceneState.WaveClearConnectSetup:
			{
                if (huntType_ == HuntType.Hunting)
                {
                    UpdateWaveClearConnectSetup();
                }
                else if (huntType_ == HuntType.EndlessDungeon)
                {
                    EndlessDungeonFloorClearConnectSetup();
                }
				sceneState_ = SceneState.WaveClearConnect;
			}
			break;
		case SceneState.WaveClearConnect:
			break;
        #endregion
        #region クリア
		// Area win: builds the result data and reports the clear. ClearConnect waits for the
		// reply.
		case SceneState.ClearConnectSetup:
			{
                UpdateClearConnectSetup();
				sceneState_ = SceneState.ClearConnect;
			}
			break;
		case SceneState.ClearConnect:
			break;
        #endregion
        #region 失敗
        // Builds the defeat snapshot once: the surviving enemies, gimmick time and floor index,
        // passive data, drop counts and, for endless runs, the enemy score. It is serialised to
        // JSON, AES-encoded into saveData_ and sent by the mode's defeat request.
        case SceneState.Lose:
            {
                Dictionary<string, object> jsonValue = new Dictionary<string, object>();

                ArrayList dataList = new ArrayList();
                if (unitManager_ != null)
                {
                    ArrayList units = unitManager_.enemyUnits_;
                    // Only enemies still alive are written.
                    foreach (CmpBattleEnemyUnit cmp in units)
                    {
                        if (cmp.CheckIsDeath())
                        {
                            continue;
                        }
                        dataList.Add(SaveDataLog.ConvertText(cmp));
                    }
                }

                // The survivors' texts become a string array under the enemy key.
                string[] arrayData = CommonUtility.ListToArray<string>(dataList);

                jsonValue.Add("enemy", arrayData);

                if (gimmickManager_ != null)
                {
                    // The gimmick timer is saved as text. floor_index is written in both modes,
                    // but only when the gimmick manager exists.
                    float gimmicTime = gimmickManager_.GetGimmicTimer();
                    jsonValue.Add("time", gimmicTime.ToString());
                    jsonValue.Add("floor_index", floorIndex_);
                }

                
                if (playerManager_ != null)
                {
                    jsonValue.Add("passive_data", playerManager_.CreatePassiveSaveData());
                }

                // ドロップ数
                if (cmpWaveInfo_ != null)
                {
                    jsonValue.Add("drop_count", cmpWaveInfo_.CreateDropCountSaveData());
                }

                // Only endless runs save the enemy score.
                if (huntType_ == HuntType.EndlessDungeon)
                {
                    jsonValue.Add("enemy_score", HuntingGameManager.instance.EndlessDungeonEnemyScore);
                }

                JsonData jsonData = new JsonData(jsonValue);

                string jsonStr = jsonData.CreateJson();
                TraceLogUtility.Log("Hunting Defeat : " + jsonStr);
                // saveData_ now holds the encrypted snapshot that the defeat request sends.
                saveData_ = Encryptions.EncodeAES(jsonStr);

                // Each mode has its own defeat request; LoseConnect waits for the reply.
                if (huntType_ == HuntType.Hunting)
                {
                    StartCoroutine(DefeatConnect());
                }
                else
                {
                    StartCoroutine(EndlessDungeonDefeatConnect());

                }
                sceneState_ = SceneState.LoseConnect;
            }
            break;
        case SceneState.LoseConnect:
            break;
        #endregion

		// ContinueCheck waits until the continue or next-deck prompt is dismissed.
		case SceneState.ContinueCheck:
			break;
		// Continue runs the continue sub-machine every frame.
		case SceneState.Continue:
			{
				UpdateContinue();
			}
			break;

		// Hunts send the escape request. Endless runs send the end request with the reason stored
		// in requestEndlessEndType_.
		case SceneState.EscapeConnectSetup:
            {
                if (huntType_ == HuntType.Hunting)
                {
                    UpdateEscapeConnectSetup();
                }
                else
                {
                    EndlessDungeonFinishConnectSetup(requestEndlessEndType_);
                }
                sceneState_ = SceneState.EscapeConnect;
            }
			break;
		case SceneState.EscapeConnect:
			break;

		// GotoNext loads the result scene once, then parks in SceneFinish.
		case SceneState.GotoNext:
			{
				UpdateGotoNext();
				sceneState_ = SceneState.SceneFinish;
			}
			break;

		case SceneState.SceneFinish:
			break;
        }

        // Runs every frame in every state; it only acts while Playing.
        UpdateOther();
    }
    #endregion

    #region POUSE/RESUME
    /// <summary>
    /// Ignored during the tutorial. When the app is sent to the background mid-battle, the in-game
    /// pause is triggered.
    /// </summary>
    public override void OnApplicationPause(bool pauseStatus)
    {
        if (ahz.IsTutorial())
        {
            return;
        }
        base.OnApplicationPause(pauseStatus);

        // Only a pause during Playing triggers the in-game pause; resuming the app takes no action
        // here.
        if (pauseStatus)
        {
            if (uiPauseButton_ && sceneState_ == SceneState.Playing)
            {
                uiPauseButton_.ExternalPause();
            }
        }
        else
        {
        }
    }
    #endregion

    #region BGM

    /// <summary>
    /// In the scene named HuntingScene, plays the normal track label chosen during loading.
    /// huntBgmLabel_ must already be filled, since it is read without a check.
    /// </summary>
    public override void PlaySceneBGM(float _fadeTime = 1.0f)
    {
        string currentScene = Application.loadedLevelName;
        if (!string.IsNullOrEmpty(currentScene))
        {
            if (currentScene.Equals("HuntingScene"))
            {
                PlayBGM(SoundResource.BGM_TYPE.BGM_HUNT, huntBgmLabel_[(int)HuntBgmType.Normal], _fadeTime);
            }
            else
            {
                base.PlaySceneBGM(_fadeTime);
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns a square's world position raised by 0.34 on y, used as the zoom target for the wave
    /// centre.
    /// </summary>
    private Vector3 CreateCameraPosition(Vector3 _pos)
    {
        Vector3 cloneVec = CommonUtility.Vector3Copy(_pos);

        cloneVec.y += 0.34f;

        return cloneVec;
    }

	/// <summary>
	/// Clears per-wave grid state and units between waves and before an endless floor change.
	/// </summary>
	private void CleanupWave()
	{
        if (cmpSquares_)
        {
            cmpSquares_.CleanupWaveSquare();
        }
        if (unitManager_)
        {
            unitManager_.CleanupWaveUnits();
        }
	}

    /// <summary>
    /// Starts the start connection step.
    /// </summary>
    private void StartConnection()
    {
        StartCoroutine(_StartConnection());
    }
    /// <summary>
    /// Waits one frame, then sets Init.
    /// </summary>
    private IEnumerator _StartConnection()
    {
        yield return 0;

        sceneState_ = SceneState.Init;
    }
    /// <summary>
    /// One-time battle setup. It resets and restores drop counts, loads common unit assets,
    /// initialises the unit manager and hooks its callbacks, loads party and enemies, sets up the
    /// player manager with abilities and restored passive data, applies passive stat adjustments,
    /// and finally moves to WaveInit.
    /// </summary>
    private IEnumerator UpdateInit()
    {
        yield return 0;

        // Touch stays off through setup and the intro until battle start reaches Next.
        HuntingGameManager.instance.isTouchDisable_ = true;

        // ウェーブ情報（ドロップ数）
        if (cmpWaveInfo_)
        {
            // All three drop box ranks are zeroed before any restore.
            cmpWaveInfo_.SetDropBoxCount(1, 0);
            cmpWaveInfo_.SetDropBoxCount(2, 0);
            cmpWaveInfo_.SetDropBoxCount(3, 0);

            // Same rule as in _Loading. A save log for an earlier wave or floor than the current
            // one defers to the wave log; otherwise the save log wins; and the wave log is the
            // fallback when there is no save log. Example: save at floor 3 with current floor 4
            // gives 3 < 4, so the drop counts come from the wave log.
            int targetIndex = 0;
            int checkIndex = 0;
            if (saveDataLog_ != null)
            {
                if (huntType_ == HuntType.Hunting)
                {
                    targetIndex = saveDataLog_.waveIndex_;
                    checkIndex = firstWaveIndex_;
                }
                else
                {
                    targetIndex = saveDataLog_.floorIndex_;
                    checkIndex = floorIndex_;
                }
            }

            if (saveDataLog_ != null && targetIndex < checkIndex)
            {
                if (waveDataLog_ != null)
                {
                    cmpWaveInfo_.SetDropCount(waveDataLog_.dropData_);
                }
            }
            else if (saveDataLog_ != null)
            {
                cmpWaveInfo_.SetDropCount(saveDataLog_.dropData_);
            }
            else if (waveDataLog_ != null)
            {
                cmpWaveInfo_.SetDropCount(waveDataLog_.dropData_);
            }
        }

        // ユニット
        if (unitManager_)
        {
            // Common unit assets load before Init and the per-unit loads.
            yield return StartCoroutine(unitManager_.LoadCommon());

            unitManager_.SetSquares(cmpSquares_);
            unitManager_.Init(unitList_, deathUnitList_);
            // These callbacks drive the intro after summons, the continue steps and drop counting.
            unitManager_.waveSummonFinishDelegate_ = OnWaveSummonFinish;
            unitManager_.continueAdjustFinishDelegate_ = OnContinueAdjustFinish;
            unitManager_.continuePartyFadeOutFinishDelegate_ = OnContinuePartyFadeOutFinish;
            unitManager_.continuePartyFInishDelegate_ = OnContinuePartyFinish;
            unitManager_.getDropBoxDelegate_ = OnGetDropBox;
            // True only in the hunting mode; an endless continue hands HP rules to the unit
            // manager through EndlessDungeonHpSetup instead.
            unitManager_.IsContinueHpMax = huntType_ == HuntType.Hunting ? true : false;
            yield return StartCoroutine(unitManager_.LoadUnit(unitList_, deathUnitList_));
            yield return StartCoroutine(unitManager_.LoadEnemy(gimmickManager_.GetAllEnemyList()));
        }
        // CreatePartySetting and the title status run outside the unitManager_ check, so the unit
        // manager must be assigned.
        unitManager_.CreatePartySetting();
        if (unitManager_.playerUnit_ != null)
        {
            unitManager_.playerUnit_.status_.SetTitleStatusData(huntNeedData_.titleStatus_);
        }

        // プレイヤー
        yield return 0;
        if (playerManager_)
        {
            // The player manager receives the initialised unit manager and a back reference to
            // this scene.
            playerManager_.Initialize(unitManager_);
            playerManager_.huntingScene_ = this;

            // Ability assets load before the slots are filled.
            yield return StartCoroutine(playerManager_.Load(playerAbilityList_));
            playerManager_.SettingAbilitySlot(playerAbilityList_);

            // Passive data is restored with the same save-log and wave-log rule as the drop
            // counts.
            int targetIndex = 0;
            int checkIndex = 0;
            if (saveDataLog_ != null)
            {
                if (huntType_ == HuntType.Hunting)
                {
                    targetIndex = saveDataLog_.waveIndex_;
                    checkIndex = firstWaveIndex_;
                }
                else
                {
                    targetIndex = saveDataLog_.floorIndex_;
                    checkIndex = floorIndex_;
                }
            }

            if (saveDataLog_ != null && targetIndex < checkIndex)
            {
                if (waveDataLog_ != null)
                {
                    playerManager_.SetPassiveSaveData(waveDataLog_.passiveData_);
                }
            }
            else if (saveDataLog_ != null)
            {
                playerManager_.SetPassiveSaveData(saveDataLog_.passiveData_);
            }
            else if (waveDataLog_ != null)
            {
                playerManager_.SetPassiveSaveData(waveDataLog_.passiveData_);
            }
        }

        /* パッシブによるステータス調整 */
        yield return 0;
        // Passive stat adjustments need both the loaded units and the player's restored passive
        // data, so they come after both.
        unitManager_.SetPartyUnitPassiveParameter();

        unitManager_.InitPartySetting();
        if (playerManager_)
        {
            playerManager_.InitSetting();
        }

        // Enters the per-wave loop. WaveInit also serves later waves and floors.
        sceneState_ = SceneState.WaveInit;
    }

    /// <summary>
    /// Per-wave setup. It advances the gimmick round, resets the wave panel and timer, snaps the
    /// camera far, places the party area, turns off scroll, pause and menu, hides the player UI and
    /// applies tutorial limits.
    /// </summary>
    protected void UpdateWaveInit()
    {
        // ギミック
        gimmickManager_.NextWaveRound();
        // NextWaveRound advances first, so the shown round is currentWaveRound_ + 1: index 0 shows
        // as 1 of waveCount_.
        bool isFirstWave = gimmickManager_.CheckFirstWave();
        int waveRound = gimmickManager_.currentWaveRound_ + 1;
        int maxWaveRount = gimmickManager_.waveCount_;

        // ウェーブ情報
        if (cmpWaveInfo_)
        {            
            // isInfoInitial is true on the first wave and whenever huntStatus_ is not Play; only
            // later waves of a run in Play status pass false.
            bool isInfoInitial = isFirstWave ? true : huntStatus_ != HuntStatus.Play ? true : false;
            cmpWaveInfo_.Initialize(isInfoInitial);

            // The first wave takes the stage time limit. A later wave takes the saved time only
            // when resuming (huntStatus_ not Play). Otherwise the timer is left as is, and
            // ReStartTimer at Next carries the clock on.
            if (isFirstWave)
            {
                cmpWaveInfo_.SetTimer(gimmickManager_.timeLimit_);
            }
            else if (waveDataLog_ != null)
            {
                if (huntStatus_ != HuntStatus.Play)
                {
                    cmpWaveInfo_.SetTimer(waveDataLog_.time_);
                }
            }

            // Hunts show round and total; endless runs show the floor number.
            if (huntType_ == HuntType.Hunting)
            {
                cmpWaveInfo_.SetWaveRound(waveRound, maxWaveRount);
            }
            else
            {
                cmpWaveInfo_.SetEndlessFloor(floorIndex_);
            }
            cmpWaveInfo_.SetStageName(gimmickManager_.stageName_);
        }

        // カメラ
        if (cmpCameraZoomControl_)
        {
            // The camera goes back to the far view for each wave's intro.
            Vector3 pos = new Vector3(0, 0, 0);
            cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Far, pos, false);
            cameraEffect_ = CameraEffect.Near;
        }

        // マス
        Battle.SquaresPosition squarePos = gimmickManager_.currentWavePartyPos_;
        // The party area is placed from the gimmick manager's per-wave position and facing.
        int partyDirection = (int)gimmickManager_.currentWaveDirection_;
        partyPosition_ = squarePos;
        cmpSquares_.SetPartyArea(partyPosition_, partyDirection);

        // カメラ移動
        if (CmpPassiveManager.instance.CheckPassiveAreaScroll() == false)
        {
            // Without a passive that allows area scrolling, the scroll component is dropped for
            // the rest of the scene.
            cmpCameraScroll_ = null;
        }
        
        if (cmpCameraScroll_)
        {
            cmpCameraScroll_.SetActive(false);
        }
        // Pause and menu stay off during the intro. Pause returns at WaveBegin, the menu at battle
        // start.
        if (uiPauseButton_)
        {
            uiPauseButton_.SetDisable();
        }
        if (uiMenuButton_)
        {
            uiMenuButton_.SetDisable();
        }

        // プレイヤー
        if (playerManager_)
        {
            playerManager_.SetUIVisible(false, true);
        }

        // チュートリアル処理
        if (ahz != null)
        {
            // Tutorial states 3 to 5 lock the ability area and hide the action info; every
            // tutorial state turns off the wave panel's menu button.
            if (ahz.IsTutorial())
            {
                switch (ahz.tutorial.State)
                {
                    case TutorialState.State_3:
                    case TutorialState.State_4:
                    case TutorialState.State_5:
                        {
                            if (playerManager_)
                            {
                                playerManager_.InvalidAbilityArea();
                            }
                            if (unitActionInfo_)
                            {
                                unitActionInfo_.gameObject.SetActive(false);
                            }
                        }
                        break;
                }
                if (cmpWaveInfo_)
                {
                    cmpWaveInfo_.InvalidMenuButton();
                }
            }
        }

        // Clears any pending ability zoom so the wave does not start with a zoom-back scheduled.
        isAbilityZoom_ = false;
    }

    /// <summary>
    /// Places the party units in the party area.
    /// </summary>
    protected void UpdateInitParty()
    {
        unitManager_.SettingPartyUnitPosition();
    }
    
    /// <summary>
    /// Resumed defeats and continues place the first enemies from the saved enemy list; other runs
    /// use the stage's own first group. Secondary enemies then go through the boss setting call.
    /// </summary>
    protected void UpdateInitEnemy()
    {
        // ギミック情報を取得する
        ArrayList enemyList = null;
                
        if (huntStatus_ == HuntStatus.Defeat || huntStatus_ == HuntStatus.Continue)
        {
            enemyList = gimmickManager_.GetSetupFirstEnemy(saveDataLog_.enemyList_);
        }
        else
        {
            enemyList = gimmickManager_.GetSetupFirstEnemy();
        }

        unitManager_.InitEnemySetting(enemyList);

        enemyList = gimmickManager_.GetSetupSecondaryEnemy();
        unitManager_.SecondaryEnemyBossSetting(enemyList);
    }

    /// <summary>
    /// Starts the fade that reveals the wave: a scene fade when the fade manager is in scene mode,
    /// else a plain fade-out. Either finish callback sets WaveSetup; resetting to Wait here keeps
    /// UpdateStart idle until then.
    /// </summary>
    protected void UpdateWaveBegin()
    {
        if (fadeManager_)
        {
            if (fadeManager_.type_ == FadeManager.Type.Scene)
            {
                fadeManager_.SceneFadeOutStart();
            }
            else
            {
                fadeManager_.FadeStart(FadeManager.Type.FadeOut);
            }
        }

        if (uiPauseButton_)
        {
            uiPauseButton_.SetEnable();
        }

        battleStartState_ = BattleStartState.Wait;
    }

    /// <summary>
    /// Loads the boss cut-in asset while the danger notice plays, then lets the notice finish. The
    /// notice's Danger finish moves the intro to BossCutinSet.
    /// </summary>
    private IEnumerator LoadBossCutIn()
    {
        yield return 0;

        yield return StartCoroutine(unitManager_.LoadBossCutIn());

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestDangerFinish();
        }
    }
	    
	/// <summary>
	/// Battle intro sub-machine. WaveSetup picks the boss or normal music. Boss waves then show the
	/// danger notice and cut-in, which resumes skip. Next come enemy pop-in, the zoom to the wave
	/// centre and the player UI. Last, the start notice plays and Next starts the battle. Resumes
	/// in Defeat or Continue status branch to ContinueCheck instead of the notice.
	/// </summary>
	protected void UpdateStart()
    {
        switch (battleStartState_)
        {
            case BattleStartState.Wait:
                break;

            case BattleStartState.WaveSetup:
                {
                    // A wave counts as a boss wave when the unit manager reports a current boss
                    // after enemy setup.
                    bool isBoss = false;
                    if (unitManager_ && unitManager_.currentBoss_ != null)
                    {
                        isBoss = true;
                    }

                    if (isBoss)
                    {
                        battleStartState_ = BattleStartState.BossPopAnimSet;
                        // Boss waves switch to the mode's boss track.
                        if (huntType_ == HuntType.Hunting)
                        {
                            BeginningPlayBGM(SoundResource.BGM_TYPE.BGM_HUNT_BOSS, huntBgmLabel_[(int)HuntBgmType.Boss], true);
                        }
                        else
                        {
                            BeginningPlayBGM(SoundResource.BGM_TYPE.BGM_HUNT_EVENT_BOSS, huntBgmLabel_[(int)HuntBgmType.Boss], true);
                        }
                    }
                    else
                    {
                        battleStartState_ = BattleStartState.EnemyPosAnimSet;
                        PlayBGM(SoundResource.BGM_TYPE.BGM_HUNT, huntBgmLabel_[(int)HuntBgmType.Normal], 0);
                    }
                }
                break;

            case BattleStartState.BossPopAnimSet:
                // Resumed runs skip the boss announcement and go straight to the enemy pop.
                if (huntStatus_ == HuntStatus.Defeat || huntStatus_ == HuntStatus.Continue)
                {
                    battleStartState_ = BattleStartState.EnemyPosAnimSet;
                }
                else
                {
                    if (cmpWaveNotice_)
                    {
                        cmpWaveNotice_.RequestNotice(NoticeEffectType.Danger);
                    }
                    // The cut-in asset loads while the danger notice plays.
                    StartCoroutine(LoadBossCutIn());
                    battleStartState_ = BattleStartState.BossPopAnim;
                }
                break;

            case BattleStartState.BossPopAnim:
                break;

            // The cut-in uses the boss's large sprite and its name. With no asset nothing is
            // requested, but the state still moves to BossCutin.
            case BattleStartState.BossCutinSet:
                {
                    if (unitManager_ && unitManager_.currentBoss_ != null)
                    {
                        string imgName = unitManager_.currentBoss_.master_.imgName_;
                        UnitParam.ENEMY_SIZE size = unitManager_.currentBoss_.master_.size_;
                        UnitAsset unitAsset = unitManager_.GetOtherUnitAsset(imgName, size);
                        string bossName = unitManager_.currentBoss_.master_.name_;
                        if (unitAsset != null)
                        {
                            cmpWaveNotice_.RequestCutinBoss(unitAsset.GetBigSprite(), bossName);
                        }
                    }
                    battleStartState_ = BattleStartState.BossCutin;
                }
                break;

            case BattleStartState.BossCutin:
                break;

            case BattleStartState.EnemyPosAnimSet:
                // The skip button is offered for the enemy pop, zoom and UI part; WaveStartAnimSet
                // removes the handler again.
                if (uiSkipButton_ != null)
                {
                    uiSkipButton_.gameObject.SetActive(true);
                    if (uiSkipTweenControl_)
                    {
                        uiSkipTweenControl_.Play();
                    }
                    EventDelegate.Add(uiSkipButton_.onClick, OnWaveSkipButton);
                }

                if (unitManager_)
                {
                    // Summon animations start here; OnWaveSummonFinish moves on to CameraZoomSet.
                    unitManager_.SetWaveSummonSetup();
                }

                battleStartState_ = BattleStartState.EnemyPopAnim;
                break;

            case BattleStartState.EnemyPopAnim:
                break;

            // The state becomes CameraZoom before the animation starts, so
            // OnCameraZoomAnimationEnd, which sets OpenUISet, finds the expected state whenever it
            // fires.
            case BattleStartState.CameraZoomSet:
                battleStartState_ = BattleStartState.CameraZoom;

                /* ズームアニメ */
                SquaresPosition centerPosition = gimmickManager_.currentWaveCenter_;
                Vector3 zoomPosition = CreateCameraPosition(cmpSquares_.getSquarePosition(centerPosition));
                cmpCameraZoomControl_.animationDelegate_ = OnCameraZoomAnimationEnd;
                cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Near, zoomPosition, true);
                break;

            case BattleStartState.CameraZoom:
                break;

            case BattleStartState.OpenUISet:
                // OnUIAnimationFinish moves OpenUI on to AreaEmphasisSet.
                if (playerManager_)
                {
                    playerManager_.SetUIVisible(true, false);
                    playerManager_.uiAnimFinishDelegate_ = OnUIAnimationFinish;
                }

                battleStartState_ = BattleStartState.OpenUI;
                break;

            case BattleStartState.OpenUI:
                break;

            // The area emphasis steps do no work and pass through in two frames.
            case BattleStartState.AreaEmphasisSet:
                battleStartState_ = BattleStartState.AreaEmphasis;
                break;

            case BattleStartState.AreaEmphasis:
                battleStartState_ = BattleStartState.WaveStartAnimSet;
                break;

            // The skip handler is removed before the start notice, so the button no longer reacts.
            case BattleStartState.WaveStartAnimSet:
                if (uiSkipButton_ != null)
                {
                    EventDelegate.Remove(uiSkipButton_.onClick, OnWaveSkipButton);
                }

                // Resumed runs skip the start notice and hide the skip button.
                if (huntStatus_ == HuntStatus.Defeat || huntStatus_ == HuntStatus.Continue)
                {
                    battleStartState_ = BattleStartState.ContinueCheck;
                    if (uiSkipButton_ != null)
                    {
                        uiSkipButton_.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Hunts announce the wave round and endless runs the floor. The notice's
                    // finish sets Next.
                    if (huntType_ == HuntType.Hunting)
                    {
                        SetWaveStartAnim();
                    }
                    else
                    {
                        SetFloorStartAnim();
                    }
                    battleStartState_ = BattleStartState.WaveStartAnim;
                }
                break;

            case BattleStartState.WaveStartAnim:
                break;

            // Battle begins: touch returns, units, player and gimmicks start, the timer starts,
            // scroll and menu are enabled and the state becomes Playing. Some tutorial steps then
            // pause everything for a scenario.
            case BattleStartState.Next:
                {
                    HuntingGameManager.instance.isTouchDisable_ = false;

                    if (unitManager_ != null)
                    {
                        unitManager_.SetStart();
                    }

                    if (playerManager_ != null)
                    {
                        playerManager_.SetStart();
                    }

                    bool isFirstWave = true;
                    if (gimmickManager_)
                    {
                        gimmickManager_.SetStart();
                        isFirstWave = gimmickManager_.CheckFirstWave();
                    }

                    if (cmpWaveInfo_)
                    {
                        // A fresh timer on the first wave or after a resume; later waves of a
                        // normal run continue the clock with ReStartTimer.
                        if (isFirstWave)
                        {
                            cmpWaveInfo_.StartTimer();
                        }
                        else if (huntStatus_ != HuntStatus.Play)
                        {
                            cmpWaveInfo_.StartTimer();
                        }
                        else
                        {
                            cmpWaveInfo_.ReStartTimer();
                        }
                    }

                    if (cmpCameraScroll_)
                    {
                        cmpCameraScroll_.Setting(cmpSquares_);
                        cmpCameraScroll_.SetActive(true);
                    }

                    if (uiMenuButton_)
                    {
                        uiMenuButton_.SetEnable();
                    }

                    sceneState_ = SceneState.Playing;

                    if (ahz != null)
                    {
                        if (ahz.IsTutorial())
                        {
                            // At these tutorial state and number pairs the battle pauses right
                            // after starting and a scenario plays.
                            if (ahz.CompareTutorial(TutorialState.State_3, 0)
                             || ahz.CompareTutorial(TutorialState.State_4, 2)
                             || ahz.CompareTutorial(TutorialState.State_5, 2)
                             || ahz.CompareTutorial(TutorialState.State_10, 0)
                             || ahz.CompareTutorial(TutorialState.State_11, 2)
                             || ahz.CompareTutorial(TutorialState.State_12, 2)
                             || ahz.CompareTutorial(TutorialState.State_14, 0)
                                || ahz.CompareTutorial(TutorialState.State_15, 2)
                             || ahz.CompareTutorial(TutorialState.State_16, 2)
                             )
                            {
                                // StopObject halts the battle; OnAdventureFinish calls StartObject
                                // for the steps that resume play.
                                StopObject();
                                StartCoroutine(_LoadTutorialAdventure());
                            }
                        }
                    }
                }
                break;

            // Resumed runs. Defeat status asks the player: the continue window for hunts, the
            // next-deck prompt for endless runs. Continue status goes straight into the continue
            // sequence.
            case BattleStartState.ContinueCheck:
                StopObject();
                if (huntStatus_ == HuntStatus.Defeat)
                {
                    if (huntType_ == HuntType.Hunting)
                    {
                        StartCoroutine(ShowContinueWindow());
                    }
                    else
                    {
                        // The prompt names the next unused deck, as the game manager reports it.
                        int nextDeckIndex = HuntingGameManager.instance.NextEndlessDungeonDeckIndex();
                        StartCoroutine(ShowEndlessDungeonContinueWindow(nextDeckIndex));
                    }
                    sceneState_ = SceneState.ContinueCheck;
                }
                else // Continue
                {
                    sceneState_ = SceneState.Continue;
                    continueState_ = ContinueState.ConnectSetup;
                }
                break;
        }
    }
    /// <summary>
    /// Per-frame battle checks: tutorial prompts, the delayed zoom-back after an ability, then the
    /// end conditions. The player's death is checked before victory, so a frame where both hold
    /// counts as a loss.
    /// </summary>
    protected void UpdatePlaying()
    {
        // チュートリアル処理
        if (ahz != null)
        {
            // Tutorial only. At some steps play pauses for a scenario; at others an on-screen
            // guide points at an ability and an enemy.
            if (ahz.IsTutorial())
            {
                if (huntingTutorialUI_ != null)
                {
                    if (huntingTutorialUI_.isAdventure_ == false)
                    {
                        if (ahz.CompareTutorial(TutorialState.State_3, 2)
                         || ahz.CompareTutorial(TutorialState.State_4, 4)
                         || ahz.CompareTutorial(TutorialState.State_10, 2)
                         || ahz.CompareTutorial(TutorialState.State_11, 5)
                         )
                        {
                            StopObject();
                            StartCoroutine(_LoadTutorialAdventure());
                            if (huntingTutorialUI_)
                            {
                                huntingTutorialUI_.isAdventure_ = true;
                                huntingTutorialUI_.DismisMoveManual();
                            }
                        }
                    }
                    // Places the first ability guide between the ability button and an enemy's
                    // position. With several living enemies, the loop keeps the last one in the
                    // list.
                    if (huntingTutorialUI_.isManual1_ == false
                     && (Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_10, 1)
                      || Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 4)
                        ))
                    {
                        if (huntingTutorialUI_)
                        {
                            huntingTutorialUI_.DismisMoveManual();
                            huntingTutorialUI_.isManual2_ = false;
                        }
                        Vector3 abilityPos = Vector3.zero;
                        if (playerManager_)
                        {
                            abilityPos = playerManager_.GetTutorialAbilityPos();
                        }

                        Vector3 enemyLifeBarPos = Vector3.zero;

                        ArrayList enemys = unitManager_.enemyUnits_;

                        if (enemys != null)
                        {
                            foreach(CmpBattleEnemyUnit cmp in enemys)
                            {
                                if (cmp == null)
                                {
                                    continue;
                                }
                                if (cmp.CheckIsDeath())
                                {
                                    continue;
                                }
                                Vector3 enemyTopPos = cmp.transform.position;

                                // World to screen with the battle camera, then screen to world
                                // with the UI camera, so the guide sits over the enemy.
                                Vector3 uiPos = Camera.main.WorldToScreenPoint(enemyTopPos);
                                enemyLifeBarPos = UICamera.currentCamera.ScreenToWorldPoint(uiPos);
                            }
                        }
                        if (huntingTutorialUI_)
                        {
                            huntingTutorialUI_.SetAbility1ManualPos(enemyLifeBarPos, abilityPos);
                        }
                        huntingTutorialUI_.isManual1_ = true;
                    }
                    else if (huntingTutorialUI_.isManual2_ == false
                          && Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_11, 3)
                        )
                    {
                        if (huntingTutorialUI_)
                        {
                            huntingTutorialUI_.DismisMoveManual();
                            huntingTutorialUI_.isManual1_ = false;
                        }

                        Vector3 abilityPos = Vector3.zero;
                        if (playerManager_)
                        {
                            abilityPos = playerManager_.GetTutorialAbilityPos();
                        }
                        if (huntingTutorialUI_)
                        {
                            huntingTutorialUI_.SetAbility2ManualPos(abilityPos);
                        }
                        huntingTutorialUI_.isManual2_ = true;
                    }
                }
            }
        }

        // Waits abilityZoomTime_ seconds, the ability's power_, after AbilityCameraZoom, then
        // zooms back to the earlier zoom type at the wave centre. Example: power_ 1.5 zooms back
        // once about 1.5 s of frame time has passed.
        if (isAbilityZoom_)
        {
            abilityZoomCounter_ += Time.deltaTime;
            if (abilityZoomTime_ < abilityZoomCounter_)
            {
                SquaresPosition centerPosition = gimmickManager_.currentWaveCenter_;
                Vector3 zoomPosition = CreateCameraPosition(cmpSquares_.getSquarePosition(centerPosition));
                if (cmpCameraZoomControl_)
                {
                    cmpCameraZoomControl_.StartZoomAnimation(tempCameraType_, zoomPosition, true);
                }
                isAbilityZoom_ = false;
            }
        }

        // ウェーブの終了（敗北）
        if (unitManager_)
        {
            // Loss: the player unit's death ends the wave.
            if (unitManager_.playerUnit_ != null)
            {
                if (unitManager_.playerUnit_.CheckIsDeath())
                {
                    // _WaitWaveLose shows the lose notice after two seconds; its finish sets Lose,
                    // which saves the defeat state.
                    StartCoroutine(_WaitWaveLose());

                    StopObject();

                    sceneState_ = SceneState.End;
                    return;
                }
            }
        }

        // ウェーブの終了（勝利）
        if (gimmickManager_)
        {
            // Victory when the gimmick manager has no enemies left to send and the unit manager
            // reports all enemies done. In hunts the last wave is an area win; every endless floor
            // takes the wave-clear path.
            if (gimmickManager_.CheckWaiteEnemy() && unitManager_.CheckEnemyComplete())
            {
                if (huntType_ == HuntType.Hunting)
                {
                    if (gimmickManager_.CheckCurrentLastWave())
                    {
                        StartCoroutine(_WaitAreaWin());
                    }
                    else
                    {
                        StartCoroutine(_WaitWaveClear());
                    }
                }
                else if (huntType_ == HuntType.EndlessDungeon)
                {
                    StartCoroutine(_WaitWaveClear());
                }

                // Units, gimmicks and the timer halt at once while the result notice waits.
                StopObject();

                sceneState_ = SceneState.End;
                if (cmpCameraScroll_)
                {
                    cmpCameraScroll_.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// End-of-wave helpers share a pattern: clean unit status, wait two seconds, then request a
    /// notice whose wait and finish callbacks choose the next state. Here the lose notice leads to
    /// Lose.
    /// </summary>
    private IEnumerator _WaitWaveLose()
    {
        ReDisplayWaveInfo();
        if (unitManager_)
        {
            unitManager_.CleanupUnitStatus();
        }

        yield return new WaitForSeconds(2.0f);

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Lose);
        }
    }

    /// <summary>
    /// An area win also stops the music before the win notice.
    /// </summary>
    private IEnumerator _WaitAreaWin()
    {
        ReDisplayWaveInfo();
        if (unitManager_)
        {
            unitManager_.CleanupUnitStatus();
        }

        yield return new WaitForSeconds(2.0f);

        if (cmpWaveNotice_)
        {
            StopBGM();
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Win);
        }
    }

    /// <summary>
    /// Wave or floor clear; the clear notice's wait callback starts the server report.
    /// </summary>
    private IEnumerator _WaitWaveClear()
    {
        if (unitManager_)
        {
            unitManager_.CleanupUnitStatus();
        }

        yield return new WaitForSeconds(2.0f);

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Clear);
        }
    }

    /// <summary>
    /// The time-up notice's finish sets Lose, so running out of time is handled like a defeat.
    /// </summary>
    private IEnumerator _WaitWaveTimeup()
    {
        ReDisplayWaveInfo();
        if (unitManager_)
        {
            unitManager_.CleanupUnitStatus();
        }

        yield return new WaitForSeconds(2.0f);

        if (cmpWaveInfo_)
        {
            StopBGM();
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Timeup);
        }
    }

    /// <summary>
    /// Refreshes the wave info display before a result notice and after a continue.
    /// </summary>
    private void ReDisplayWaveInfo()
    {
        if (cmpWaveInfo_)
        {
            cmpWaveInfo_.ReDisplayInfo();
        }
    }
	
	/// <summary>
	/// Runs every frame while End: keeps touch, pause and menu off until a notice callback changes
	/// the state.
	/// </summary>
	protected void UpdateEnd()
	{
		HuntingGameManager.instance.isTouchDisable_ = true;

        if (uiPauseButton_)
        {
            uiPauseButton_.SetDisable();
        }
        if (uiMenuButton_)
        {
            uiMenuButton_.SetDisable();
        }
	}

    protected void UpdateNextWave()
    {
    }

	/// <summary>
	/// Takes the wave-clear snapshot now, before the report's delay. It holds the cached party and
	/// friend, wave round, MP, remaining time, and passive and drop data.
	/// </summary>
	protected void UpdateWaveClearConnectSetup()
    {
        API.CashUnit[] cashUnits = GetCashUnit();
        API.CashUnit cashFriend = GetFriendCash();

        int waveIndex = gimmickManager_.currentWaveRound_;
        // MP is floored to an int: 37.8 is sent as 37.
        int mp = Mathf.FloorToInt(playerManager_.MP);
        int time = cmpWaveInfo_.CurrentTime;
        string passiveData = playerManager_.CreatePassiveSaveData();
        string dropData = cmpWaveInfo_.CreateDropCountSaveData();
        StartCoroutine(_WaveClearConnect(waveIndex, cashUnits, cashFriend, mp, time, passiveData, dropData));
    }
    /// <summary>
    /// Shows the loading dialog, waits on the first try, then reports the cleared wave. On success
    /// the notice is shown again and closed, after a tutorial state update when in the tutorial. On
    /// error, the error dialog's button retries with the same values.
    /// </summary>
    private IEnumerator _WaveClearConnect(int _waveIndex, CashUnit[] _cashUnits, CashUnit _cashFriend, int _mp, int _time, string _passiveData, string _dropData, bool _isRetry = false)
    {
        ShowLoadingDialog();
        yield return 0;

        if (!_isRetry)
        {
            float counter = 0;
            // Time.unscaledDeltaTime keeps the one-second wait independent of game speed and
            // Time.timeScale.
            while (counter < 1.0f)
            {
                counter += Time.unscaledDeltaTime;
                yield return 0;
            }
        }

        // The request carries the values captured before the delay.
        Singleton<Connector>.instance.EndHuntingWave((Response _res) => {

            DismissLoadingDialgog();

            if (_res.isSuccess())
            {
                if (cmpWaveNotice_)
                {
                    cmpWaveNotice_.SetVisible(true);
                }
                
                // Tutorial runs update the tutorial state on the server before finishing the wave.
                if (ahz != null && ahz.IsTutorial())
                {
                    StartCoroutine(TutorialWaveClearConnect());
                }
                else
                {
                    ConnectWaveFinish();
                }
            }
            else
            {
                // The notice is hidden while the error dialog shows, and made visible again on
                // success.
                if (cmpWaveNotice_)
                {
                    cmpWaveNotice_.SetVisible(false);
                }
                Singleton<Connector>.instance.LaunchError(_res, uiRootObject_, (Dialog.DialogButtonType _type) =>
                {
                    // A retry passes _isRetry true, so the one-second wait is skipped.
                    StartCoroutine(_WaveClearConnect(_waveIndex, _cashUnits, _cashFriend, _mp, _time, _passiveData, _dropData, true));
                });
            }
        }, 
        _waveIndex, _cashUnits, _cashFriend, _mp, _time, _passiveData, _dropData);
    }

    /// <summary>
    /// Updates the tutorial state, then finishes the wave.
    /// </summary>
    private IEnumerator TutorialWaveClearConnect()
    {
        yield return 0;

        TutorialStatusUpdate((TutorialState _state) =>
        {
            ConnectWaveFinish();
        });
    }

    /// <summary>
    /// A wave confirmed by the server puts the run back in Play status, so later waves of a resumed
    /// run behave like a normal run. It then closes the waiting clear notice.
    /// </summary>
    private void ConnectWaveFinish()
    {
        huntStatus_ = HuntStatus.Play;

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNoticeClose();
        }
    }

    /// <summary>
    /// _isNext true means new stage data arrived, so the floor change is set up. False means the
    /// next floor is another wave of the same stage, and the normal next-wave path follows.
    /// _isMaxFloor skips the reset and sets EndlessDungeonMaxFloor, so the clear notice leads to
    /// the ending. A new floor resets the enemy score to 0.
    /// </summary>
    private void ConnectWaveFinish_forEndlessDungeon(bool _isNext, bool _isMaxFloor = false)
    {
        if (!_isMaxFloor)
        {
            huntStatus_ = HuntStatus.Play;
            HuntingGameManager.instance.EndlessDungeonEnemyScore = 0;
            
            SetStageNameUIMenuWindow();

            if (_isNext)
            {
                sceneState_ = SceneState.EndlessDungeonFloorChange;
            }
        }
        else
        {
            sceneState_ = SceneState.EndlessDungeonMaxFloor;
        }

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNoticeClose();
        }
    }

    /// <summary>
    /// Ends the endless run after its top floor. It plays the escape notice with MaxFloorEnd as the
    /// reason, which leads through EscapeConnectSetup to the end request.
    /// </summary>
    private IEnumerator EndlessDungeonMaxFloorNext()
    {
        yield return 0;

        StopBGM();

        cmpWaveNotice_.RequestNotice(NoticeEffectType.Escape);
        if (huntType_ == HuntType.EndlessDungeon)
        {
            requestEndlessEndType_ = EndlessDungeonEndType.MaxFloorEnd;
        }
    }

    /// <summary>
    /// Area win. It builds the result data from the party, friend and area now, and sends the
    /// cached party and friend with the area-end request. Rewards are filled in from the reply.
    /// </summary>
    protected void UpdateClearConnectSetup()
    {
        API.UnitData[] resultUnits = GetPartyUnitDataList();
        API.FriendlyTroops resultFriend = GetFriendData();
        API.CashUnit[] cashUnits = GetCashUnit();
        API.CashUnit cashFriend = GetFriendCash();

        // A new result object for this clear; the reply adds the rewards.
        resultNeedData_ = new ResultNeedData();

        int waveIndex = gimmickManager_.currentWaveRound_;
        int mp = Mathf.FloorToInt(playerManager_.MP);
        int time = cmpWaveInfo_.CurrentTime;

        // The area id is set only when the start data has area info.
        if (huntNeedData_ != null && huntNeedData_.areaData_ != null)
        {
            resultNeedData_.areaId_ = huntNeedData_.areaData_.id_;
        }
        resultNeedData_.unitDataList_ = resultUnits;
        resultNeedData_.friendData_ = resultFriend;
        resultNeedData_.isAreaClear_ = true;

        StartCoroutine(_ClearConnectSetup(waveIndex, cashUnits, cashFriend, mp, time));
    }
    /// <summary>
    /// Waits 2.5 real seconds on the first try, longer than the one second used for wave clears,
    /// then reports the area. Drops, gamble flag, exp, gold and mercenary exp from the reply go
    /// into resultNeedData_, which GotoResultScene hands on.
    /// </summary>
    private IEnumerator _ClearConnectSetup(int _waveIndex, CashUnit[] _cashUnits, CashUnit _cashFriend, int _mp, int _time, bool _isRetry = false)
    {
        ShowLoadingDialog();
        yield return 0;

        if (!_isRetry)
        {
            float counter = 0;
            while (counter < 2.5f)
            {
                counter += Time.unscaledDeltaTime;
                yield return 0;
            }
        }

        Singleton<Connector>.instance.EndHuntingArea((Response _res) => {

            DismissLoadingDialgog();

            if (_res.isSuccess())
            {
                if (cmpWaveNotice_)
                {
                    cmpWaveNotice_.SetVisible(true);
                }

                // A missing drop key leaves dropList_ unset.
                JsonData[] dropJsonArray = _res.json_.GetJsonArray("drop");
                if (dropJsonArray != null)
                {
                    RewardData[] rewardArray = new RewardData[dropJsonArray.Length];
                    for (int i = 0; i < rewardArray.Length; i++)
                    {
                        rewardArray[i] = new RewardData(dropJsonArray[i]);
                    }
                    resultNeedData_.dropList_ = rewardArray;
                }

                // The gamble flag and reward totals come from the reply.
                bool isGamble = _res.json_.GetBool("gamble");
                resultNeedData_.isGamble_ = isGamble;

                resultNeedData_.exp_ = _res.json_.GetInt("exp");
                resultNeedData_.gold_ = _res.json_.GetInt("gold");
                resultNeedData_.mercenaryExp_ = _res.json_.GetInt("m_exp");

                // Tutorial runs update the tutorial state before the notice closes.
                if (ahz != null && ahz.IsTutorial())
                {
                    StartCoroutine(TutorialAreaClerConnect());
                }
                else
                {
                    ConnectAreaFinish();
                }
            }
            else
            {
                if (cmpWaveNotice_)
                {
                    cmpWaveNotice_.SetVisible(false);
                }
                Singleton<Connector>.instance.LaunchError(_res, uiRootObject_, (Dialog.DialogButtonType _type) =>
                {
                    StartCoroutine(_ClearConnectSetup(_waveIndex, _cashUnits, _cashFriend, _mp, _time, true));
                });
            }
        }, 
        _waveIndex, _cashUnits, _cashFriend, _mp, _time);
    }

    /// <summary>
    /// Updates the tutorial state, then closes the win notice.
    /// </summary>
    private IEnumerator TutorialAreaClerConnect()
    {
        yield return 0;

        TutorialStatusUpdate((TutorialState _state) =>
        {
            ConnectAreaFinish();
        });
    }

    /// <summary>
    /// Closes the waiting win notice.
    /// </summary>
    private void ConnectAreaFinish()
    {
        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNoticeClose();
        }
    }

    /// <summary>
    /// ConnectSetup starts the paid continue (hunts) or the next-deck request (endless runs). A run
    /// resumed in Continue status goes to DirectBegin without a request. Begin and DirectBegin act
    /// once, because ContinueBegin moves the state to Running_move.
    /// </summary>
    protected void UpdateContinue()
    {
        switch (continueState_)
        {
            case ContinueState.ConnectSetup:
                if (huntStatus_ != HuntStatus.Continue)
                {
                    if (huntType_ == HuntType.Hunting)
                    {
                        StartCoroutine(ContinueConnectSetup());
                    }
                    else
                    {
                        StartCoroutine(EndlessDungeonContinueConnectSetup());
                    }
                    // Connect waits for the reply's callback to set Begin or DirectBegin.
                    continueState_ = ContinueState.Connect;
                }
                else
                {
                    continueState_ = ContinueState.DirectBegin;
                }
                break;

            case ContinueState.Connect:
                break;

            case ContinueState.Begin:
                ContinueBegin(false);
                break;

            case ContinueState.DirectBegin:
                ContinueBegin(true);
                break;

            // Running_move, Running_resuscite, StartEffect and End are advanced by callbacks, not
            // here.
            case ContinueState.Running_move:
                break;
            case ContinueState.Running_resuscite:
                break;

            case ContinueState.StartEffect:
                break;

            case ContinueState.End:
                break;
        }
    }

    /// <summary>
    /// Starts the hunting escape report.
    /// </summary>
    protected void UpdateEscapeConnectSetup()
    {
        StartCoroutine(_UpdateEscapeConnectSetup());
    }

    /// <summary>
    /// Waits two seconds behind the loading dialog, then reports the escape. On success the notice
    /// is shown and finished, after a tutorial update at one step.
    /// </summary>
    private IEnumerator _UpdateEscapeConnectSetup()
    {
        yield return 0;

        ShowLoadingDialog();
        yield return new WaitForSeconds(2.0f);

        Singleton<Connector>.instance.EscapeHunting((Response _res) =>
        {
            DismissLoadingDialgog();

            if (_res.isSuccess())
            {
                if (cmpWaveNotice_)
                {
                    cmpWaveNotice_.SetVisible(true);
                }

                // At one tutorial step the tutorial state is updated before the escape finishes.
                if (ahz != null && ahz.IsTutorial()
                 && ahz.CompareTutorial(TutorialState.State_12, 3)
                    )
                {
                    StartCoroutine(TutorialEscape());
                }
                else
                {
                    StartCoroutine(EscapeConnectFinish());
                }
            }
            else
            {
                if (cmpWaveNotice_)
                {
                    cmpWaveNotice_.SetVisible(false);
                }
                Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
                {
                    // A retry restarts the whole coroutine, so the two-second wait runs again.
                    StartCoroutine(_UpdateEscapeConnectSetup());
                });
            }
        });
    }
    /// <summary>
    /// An escape builds a result marked as not cleared, then closes the waiting escape notice.
    /// </summary>
    private IEnumerator EscapeConnectFinish()
    {
        yield return 0;

        resultNeedData_ = new ResultNeedData();
        resultNeedData_.isAreaClear_ = false;

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNoticeClose();
        }
    }

    /// <summary>
    /// Stores the endless result so GotoEndlessDungeonResultScene can pass it on once the escape
    /// notice finishes.
    /// </summary>
    private IEnumerator EndlessDungeonEndConnectFinish(EndlessResultNeedData _endlessResultNeedData)
    {
        yield return 0;

        endlessResultNeedData_ = _endlessResultNeedData;

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNoticeClose();
        }
    }

    /// <summary>
    /// Updates the tutorial state, then finishes the escape.
    /// </summary>
    private IEnumerator TutorialEscape()
    {
        yield return 0;

        TutorialStatusUpdate((TutorialState state) =>
        {
            StartCoroutine(EscapeConnectFinish());
        });

    }

	/// <summary>
	/// Leaves for the result scene with the area result.
	/// </summary>
	protected void UpdateGotoNext()
	{
        GotoResultScene();
	}

    /// <summary>
    /// While Playing, puts the pause filter on the stage sprite when the game manager is paused and
    /// restores the original material otherwise. Comparing with stageSprtieMaterial_ makes each
    /// swap happen once instead of every frame.
    /// </summary>
    protected void UpdateOther()
    {
        if (sceneState_ == SceneState.Playing)
        {
            if (HuntingGameManager.instance.isPause)
            {
                if (stageSpriteRenderer_)
                {
                    if (stageSpriteRenderer_.material.Equals(stageSprtieMaterial_))
                    {
                        Material mat = ResourceLoader.instance.LoadMaterial(RCATEGORY.Hunting, SpriteCustomFIliter);
                        stageSpriteRenderer_.material = mat;
                    }
                }
            }
            else
            {
                if (stageSpriteRenderer_)
                {
                    if (!stageSpriteRenderer_.material.Equals(stageSprtieMaterial_))
                    {
                        stageSpriteRenderer_.material = stageSprtieMaterial_;
                    }
                }
            }
        }
    }


    #region Endless Dungeon

	/// <summary>
	/// Cleans up the downed party's units, then opens the yes/no continue prompt with the cost and
	/// stone count. The answer arrives in OnDismissDialog.
	/// </summary>
	protected IEnumerator ShowContinueWindow()
    {
        yield return 0;

        if (unitManager_)
        {
            // The defeated party's units are cleaned up before the prompt.
            unitManager_.ContinueUnitClean();
        }

        string text = CreateContinueWidnowText();

		// The no button is the negative one and yes the positive; OnDismissDialog treats Positive
		// as continue.
		continueDialog_ = 
			DialogManager.CreateDialog("コンティニュー", "コンティニューしますか？", text, "いいえ", "はい", false, this, true, OtherObjectParent_.transform);

        yield return 0;

		if (continueDialog_ != null )
		{
			continueDialog_.Show();
		}
    }

    /// <summary>
    /// Refreshes the stone count on the open prompt, for example after a purchase.
    /// </summary>
    private void ContinueWindowTextUpdate()
    {
        if (continueDialog_ != null)
        {
            string text = CreateContinueWidnowText();
            continueDialog_.SetText(text);
        }
    }

    /// <summary>
    /// Fills the prompt text with the continue cost and the current stone count.
    /// </summary>
    private string CreateContinueWidnowText()
    {
        string baseText = "精霊石を{0}個使用して、\nコンティニューができます。\n（精霊石所持数 {1}個）";
        int stoneCost = ahz.StoneHuntContinue;
        int stoneCount = ahz.SpiritStone;

        string text = string.Format(baseText, stoneCost, stoneCount);
        return text;
    }

    /// <summary>
    /// Endless version of the prompt: asks whether to deploy the next deck. The answer is handled
    /// like the continue prompt.
    /// </summary>
    protected IEnumerator ShowEndlessDungeonContinueWindow(int _nextDeckIndex)
    {
        yield return 0;

        if (unitManager_)
        {
            unitManager_.ContinueUnitClean();
        }

        // _nextDeckIndex is zero-based and shown plus one: index 1 appears as deck 2.
        string mainText = string.Format("第{0}陣ユニットで出撃しますか？\n\n{1}",
                                        _nextDeckIndex + 1,
                                        "※重複登録されているユニットは\nHPが1/10で出撃します。");

        continueDialog_ =
            DialogManager.CreateDialog("次陣出撃", null, mainText, "いいえ", "はい", false, this, true, OtherObjectParent_.transform);

        yield return 0;

        if (continueDialog_ != null)
        {
            continueDialog_.Show();
        }
    }

    #endregion

    #region Connect
    /// <summary>
    /// Sends the defeat snapshot in saveData_. Normal runs then show the continue prompt and wait
    /// in ContinueCheck; one tutorial step instead ends with the escape notice. Errors retry the
    /// request.
    /// </summary>
    private IEnumerator DefeatConnect()
    {
        ShowLoadingDialog();
        yield return 0;
        
        Singleton<Connector>.instance.HuntPlayDefeat((Response _res) => {

            DismissLoadingDialgog();
            if (_res.isSuccess())
            {
                if (ahz != null && ahz.IsTutorial()
                 && ahz.CompareTutorial(TutorialState.State_12, 3)
                    )
                {
                    StopBGM();
                    cmpWaveNotice_.RequestNotice(NoticeEffectType.Escape);
                }
                else
                {
                    // ContinueCheck holds until the prompt is dismissed.
                    StartCoroutine(ShowContinueWindow());
                    sceneState_ = SceneState.ContinueCheck;
                }
            }
            else
            {
                Connector.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
                {
                    StartCoroutine(DefeatConnect());
                });
            }

        }, saveData_);
    }

    /// <summary>
    /// Reports the endless defeat with the snapshot and run code. The reply's deck_flag updates
    /// which decks are spent. If the next deck index is in endlessUnitData_, the player is asked
    /// whether to deploy it; otherwise the run ends with the escape notice and AllDeathEnd.
    /// </summary>
    private IEnumerator EndlessDungeonDefeatConnect()
    {
        ShowLoadingDialog();
        yield return 0;

        Singleton<Connector>.instance.EndlessDungeonDefeat((Response _res) => {

            DismissLoadingDialgog();
            if (_res.isSuccess())
            {
                // The reply's deck flag replaces the game manager's, before the next deck index is
                // computed from it.
                int flag = _res.json_.GetInt("deck_flag");
                HuntingGameManager.instance.EndlessDungeonDeckFlag = flag;

                int nextDeckIndex = HuntingGameManager.instance.NextEndlessDungeonDeckIndex();
                if (huntNeedData_.endlessUnitData_.ContainsKey(nextDeckIndex))
                {
                    StartCoroutine(ShowEndlessDungeonContinueWindow(nextDeckIndex));
                    sceneState_ = SceneState.ContinueCheck;
                }
                else
                {
                    StopBGM();
                    cmpWaveNotice_.RequestNotice(NoticeEffectType.Escape);
                    if (huntType_ == HuntType.EndlessDungeon)
                    {
                        requestEndlessEndType_ = EndlessDungeonEndType.AllDeathEnd;
                    }
                }
            }
            else
            {
                Connector.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
                {
                    StartCoroutine(EndlessDungeonDefeatConnect());
                });
            }

        }, saveData_, HuntingGameManager.instance.EndlessDungeonCode);
    }

    /// <summary>
    /// Pays for a hunting continue. It sends the stone cost, stores the new stone count, and parses
    /// the reply as start data. When parsing finishes it closes the loading dialog and sets Begin.
    /// Errors retry.
    /// </summary>
    private IEnumerator ContinueConnectSetup()
    {
        ShowLoadingDialog();
        yield return 0;
        // One frame plus two seconds behind the loading dialog before the request.
        yield return new WaitForSeconds(2.0f);

        Singleton<Connector>.instance.HuntPlayContinue((Response _res) => {

            if (_res.isSuccess())
            {
                // The reply's stone count replaces the local count after paying.
                ahz.SpiritStone = _res.json_.GetInt("sstone_count");

                // Begin is set only after the reply has been parsed, so the party reset waits for
                // it.
                StartCoroutine(StartConnectResult(_res, (bool _result, StoryData _story, HuntingNeedData _needData) =>
                {
                    DismissLoadingDialgog();

                    continueState_ = ContinueState.Begin;
                }));
            }
            else
            {
                DismissLoadingDialgog();
                Connector.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
                {
                    StartCoroutine(ContinueConnectSetup());
                });
            }
        }, ahz.StoneHuntContinue);
    }

    /// <summary>
    /// Requests the next deck. A run resumed in Defeat status continues directly. A run that lost
    /// in this scene first fades to the loading screen, and OnFadeInFinish then sets Begin to
    /// rebuild the party. Errors retry through the error dialog.
    /// </summary>
    private IEnumerator EndlessDungeonContinueConnectSetup()
    {
        ShowLoadingDialog();
        yield return 0;
        yield return new WaitForSeconds(2.0f);

        Singleton<Connector>.instance.EndlessDungeonContinue((Response _res) => {

            if (_res.isSuccess())
            {
                StartCoroutine(StartConnectResult(_res, (bool _result, StoryData _story, HuntingNeedData _needData) =>
                {
                    DismissLoadingDialgog();
                    // The game manager's endless params are refreshed from the parsed reply.
                    HuntingGameManager.instance.SetEndlessDungeonParam(_needData);
                    if (huntStatus_ == HuntStatus.Defeat)
                    {
                        continueState_ = ContinueState.DirectBegin;
                    }
                    else
                    {
                        FadeManager.instance.FadeInStart_Loading();
                    }
                }));
            }
            else
            {
                DismissLoadingDialgog();
                // The all-decks-used error also ends the run: the escape notice plays with
                // AllDeathEnd while the error dialog shows.
                if (_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_ENDLESS_HUNT_ALL_USE_DECK)
                {
                    StopBGM();
                    cmpWaveNotice_.RequestNotice(NoticeEffectType.Escape);
                    if (huntType_ == HuntType.EndlessDungeon)
                    {
                        requestEndlessEndType_ = EndlessDungeonEndType.AllDeathEnd;
                    }
                }

                Connector.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
                {
                    StartCoroutine(EndlessDungeonContinueConnectSetup());
                });
            }
        }, HuntingGameManager.instance.EndlessDungeonCode);
    }

    /// <summary>
    /// Resets the timer to the full stage limit, tells the player manager to continue and starts
    /// the party adjust step. An endless continue that is not direct first rebuilds the party from
    /// the next deck.
    /// </summary>
    private void ContinueBegin(bool _isDirect = false)
    {
        if (cmpWaveInfo_ && gimmickManager_)
        {
            // A continue restarts the clock at the stage's full time limit.
            cmpWaveInfo_.SetTimer(gimmickManager_.timeLimit_);
        }

        if (playerManager_ != null)
        {
            playerManager_.RequestContinue();
        }
        
        if (huntType_ == HuntType.Hunting)
        {
            StartCoroutine(ContinueRunning_move());
        }
        else
        {
            if (!_isDirect)
            {
                StartCoroutine(EndlessDungeonContinueBegin());
            }
            else
            {
                StartCoroutine(ContinueRunning_move());
            }
        }

        // Setting Running_move at once keeps UpdateContinue from calling this again on the next
        // frame.
        continueState_ = ContinueState.Running_move;
    }

    /// <summary>
    /// Replaces the party with the next deck. It deletes the old party's assets and objects,
    /// rebuilds both lists, reloads assets and frees memory, positions the new party and
    /// reinitialises the player manager. Then it fades in and starts the adjust step.
    /// </summary>
    private IEnumerator EndlessDungeonContinueBegin()
    {
        yield return 0;

        if (unitManager_ != null && gimmickManager_ != null)
        {
            yield return StartCoroutine(unitManager_.DeletePartyUnitAsset(gimmickManager_.GetAllEnemyList()));
        }

        if (unitManager_ != null)
        {
            yield return StartCoroutine(unitManager_.DeletePartyUnitObject());
        }

        // Both lists are reused when present and emptied before the new deck goes in.
        if (unitList_ != null)
        {
            unitList_.Clear();
        }
        else
        {
            unitList_ = new List<SettingPartyUnit>();
        }

        if (deathUnitList_ != null)
        {
            deathUnitList_.Clear();
        }
        else
        {
            deathUnitList_ = new List<SettingPartyUnit>();
        }

        // 補充ユニットらが条件分岐の確認をしているため、すべてのユニットを再登録する
        if (unitManager_ != null)
        {
            // The next deck comes from the game manager's deck flag; its index must be a key of
            // endlessUnitData_.
            int deckIndex = HuntingGameManager.instance.NextEndlessDungeonDeckIndex();
            UnitData[] deckUnitList = huntNeedData_.endlessUnitData_[deckIndex];

            List<int> useUnitList = new List<int>();
            int[] useDeckIndexList = HuntingGameManager.instance.UseEndlessDungeonDeckIndexList();
            for (int i = 0; i < useDeckIndexList.Length; i++)
            {
                UnitData[] useDecks = huntNeedData_.endlessUnitData_[useDeckIndexList[i]];
                foreach (UnitData data in useDecks)
                {
                    if (data.master_.IsPlayer())
                    {
                        continue;
                    }
                    if (useUnitList.Contains(data.id_) == false)
                    {
                        useUnitList.Add(data.id_);
                    }
                }
            }

            foreach (UnitData data in deckUnitList)
            {
                if (data == null)
                {
                    continue;
                }
                // Cached positions and HP come from the wave log, as in _Loading.
                if (waveDataLog_ != null && waveDataLog_.partyCashList_ != null)
                {
                    for (int i = 0; i < waveDataLog_.partyCashList_.Length; i++)
                    {
                        CashUnit cash = waveDataLog_.partyCashList_[i];
                        if (cash.partyId_ == data.id_)
                        {
                            data.currentPos_ = cash.position_;
                            data.currentHp_ = cash.hp_;
                        }
                    }
                }
                else
                {
                    // Without a wave log, every unit of the new deck starts at 0 HP, and the
                    // continue HP setup assigns HP afterwards.
                    data.currentHp_ = 0;
                }

                SettingPartyUnit setPartyUnit = new SettingPartyUnit();
                setPartyUnit.partyData_ = data;
                setPartyUnit.unitData_ = AllInOneUnitData.Parse(data);
                AttachFitmentData(ref setPartyUnit.unitData_, huntNeedData_);

                unitList_.Add(setPartyUnit);

                if (waveDataLog_ != null)
                {
                    if (setPartyUnit.unitData_.IsPlayer())
                    {
                        setPartyUnit.partyData_.currentMp_ = waveDataLog_.mp_;
                    }
                }
            }

            // The unit manager is reinitialised with the new lists before their assets load.
            unitManager_.ReInitForPartyUnit(unitList_, deathUnitList_);
            yield return StartCoroutine(unitManager_.LoadUnit(unitList_, deathUnitList_));
            // A collection and an unused-asset unload free the previous deck's assets.
            yield return 0;
            GC.Collect();
            yield return 0;
            Resources.UnloadUnusedAssets();
            unitManager_.CreatePartySetting();

            // The new party is positioned, given the title status and handed to the player
            // manager.
            unitManager_.SettingPartyUnitPosition();
            if (unitManager_.playerUnit_ != null)
            {
                unitManager_.playerUnit_.status_.SetTitleStatusData(huntNeedData_.titleStatus_);
            }

            if (playerManager_ != null)
            {
                playerManager_.Initialize(unitManager_);
            }
        }

        yield return 0;

        // Fades back to show the new party, then starts the adjust step half a second later.
        FadeManager.instance.FadeStart(FadeManager.Type.FadeOut);

        yield return new WaitForSeconds(0.5f);

        StartCoroutine(ContinueRunning_move());
    }

    /// <summary>
    /// Continue chain. ContinueRunning_move asks the unit manager to adjust. OnContinueAdjustFinish
    /// starts ContinueRunning_resuscite. The unit manager's party callbacks then run
    /// EndlessDungeonHpSetup (endless only) and request the start notice. That notice's finish runs
    /// ContinueEnd.
    /// </summary>
    private IEnumerator ContinueRunning_move() 
    {
        yield return 0;
        if (unitManager_ != null)
        {
            unitManager_.SetContinueAdjust();
        }
    }

    /// <summary>
    /// Second continue step, started by OnContinueAdjustFinish.
    /// </summary>
    private IEnumerator ContinueRunning_resuscite() 
    {
        yield return 0;
        if (unitManager_ != null)
        {
            unitManager_.SetContinuePartySetup();
        }
    }

    /// <summary>
    /// Final continue step, started when the start notice finishes. It re-enables touch and
    /// everything StopObject halted, and starts the timer that ContinueBegin reset. It returns to
    /// Playing in Play status and restarts the music if none is playing.
    /// </summary>
    private IEnumerator ContinueEnd()
    {
        yield return 0;

        HuntingGameManager.instance.isTouchDisable_ = false;

        if (unitManager_ != null)
        {
            unitManager_.SetStart();
        }

        if (playerManager_ != null)
        {
            playerManager_.SetStart();
        }

        if (gimmickManager_)
        {
            gimmickManager_.SetStart();
        }

        if (cmpWaveInfo_)
        {
            cmpWaveInfo_.StartTimer();
        }

        ReDisplayWaveInfo();

        if (cmpCameraScroll_)
        {
            cmpCameraScroll_.Setting(cmpSquares_);
            cmpCameraScroll_.SetActive(true);
        }

        if (uiPauseButton_)
        {
            uiPauseButton_.SetEnable();
        }

        if (uiMenuButton_)
        {
            uiMenuButton_.SetEnable();
        }

        // Back to Playing, in Play status, so later waves behave like a normal run.
        sceneState_ = SceneState.Playing;
        huntStatus_ = HuntStatus.Play;

        bool isEnemyBoss_ = false;
        if (unitManager_ && unitManager_.currentBoss_ != null)
        {
            isEnemyBoss_ = true;
        }
        // Music restarts only when nothing is playing, so a track still running from before the
        // defeat carries on.
        if (isEnemyBoss_)
        {
            if (!isPlayingBGM())
            {
                if (huntType_ == HuntType.Hunting)
                {
                    PlayBGM(SoundResource.BGM_TYPE.BGM_HUNT_BOSS, huntBgmLabel_[(int)HuntBgmType.Boss], 0);
                }
                else
                {
                    PlayBGM(SoundResource.BGM_TYPE.BGM_HUNT_EVENT_BOSS, huntBgmLabel_[(int)HuntBgmType.Boss], 0);
                }
            }
        }
        else
        {
            if (!isPlayingBGM())
            {
                BeginningPlayBGM(SoundResource.BGM_TYPE.BGM_HUNT, huntBgmLabel_[(int)HuntBgmType.Normal], true);
            }
        }
    }

    /// <summary>
    /// Collects the distinct non-player unit ids of every deck already used and passes them to the
    /// unit manager's continue HP setup. A unit that appears in several decks is listed once.
    /// </summary>
    private void EndlessDungeonHpSetup()
    {
        List<int> useUnitList = new List<int>();
        if (huntNeedData_ != null)
        {
            int[] useDeckIndexList = HuntingGameManager.instance.UseEndlessDungeonDeckIndexList();
            for (int i = 0; i < useDeckIndexList.Length; i++)
            {
                UnitData[] useDecks = huntNeedData_.endlessUnitData_[useDeckIndexList[i]];
                foreach (UnitData data in useDecks)
                {
                    if (data.master_.IsPlayer())
                    {
                        continue;
                    }
                    if (useUnitList.Contains(data.id_) == false)
                    {
                        useUnitList.Add(data.id_);
                    }
                }
            }
        }

        if (unitManager_ != null)
        {
            unitManager_.EndlessDungeonContinueSetHp(useUnitList);
        }
    }
    #endregion

    #region EndlessDungeon

    /// <summary>
    /// Builds the floor-clear report. It holds the cached party and friend, MP, the time limit, and
    /// passive and drop data. For every wave of the endless stage it adds the pop table id and each
    /// enemy's values. Everything is JSON-encoded and AES-encrypted into floorDataStr, whose
    /// enemy_pop_data and enemy_list keys StartConnectResult reads back from floor_data.
    /// </summary>
    protected void EndlessDungeonFloorClearConnectSetup()
    {
        CashUnit[] cashUnits = GetCashUnit();
        CashUnit cashFriend = GetFriendCash();

        int waveIndex = floorIndex_;
        int mp = Mathf.FloorToInt(playerManager_.MP);
        // Floors send LimitTime, unlike wave clears, which send CurrentTime.
        int time = cmpWaveInfo_.LimitTime;
        string passiveData = playerManager_.CreatePassiveSaveData();
        string dropData = cmpWaveInfo_.CreateDropCountSaveData();

        // Recorded per wave so that the next start can rebuild enemy placement.
        Dictionary<string, int> enemyPopPosTable = new Dictionary<string, int>();
        Dictionary<string, object> enemyList = new Dictionary<string, object>();
        if (huntNeedData_ != null && huntNeedData_.parserStage_ != null)
        {
            if (huntNeedData_.parserStage_ is EndlessDungeonStage)
            {
                EndlessDungeonStage stage = (EndlessDungeonStage)huntNeedData_.parserStage_;
                for (int i = 0; i < stage.waveInfo_.wave_.Length; i++)
                {
                    ParserHuntingStage.Wave wave = stage.waveInfo_.wave_[i];
                    EndlessDungeonFloor floorTable = wave.floorData_;
                    if (floorTable == null)
                    {
                        continue;
                    }
                    List<Dictionary<string, int>> enemyListTable = new List<Dictionary<string, int>>();
                    foreach (ParserHuntingStage.Enemy enemy in wave.enemyList_)
                    {
                        if (enemy == null)
                        {
                            continue;
                        }
                        Dictionary<string, int> enemyTable = enemy.GetValues_forEndlessDungeon();
                        enemyListTable.Add(enemyTable);
                    }

                    // Keys are wave indexes as strings (wave 0 is "0"), read back with
                    // waveIndex.ToString().
                    enemyList[i.ToString()] = enemyListTable;
                    enemyPopPosTable[i.ToString()] = floorTable.id_;
                }
            }
        }

        string floorDataStr = string.Empty;
        // Without cash units, floorDataStr stays empty.
        if (cashUnits != null)
        {
            ContentValues content = new ContentValues();
            Dictionary<string, object>[] unitsTable = new Dictionary<string, object>[cashUnits.Length];
            for (int i = 0; i < unitsTable.Length; i++)
            {
                unitsTable[i] = cashUnits[i].CreateContent();
            }
            content.Put("units", unitsTable);
            if (cashFriend != null)
            {
                content.Put("friend", cashFriend.CreateContent());
            }
            content.Put("mp", mp);
            content.Put("time", time);
            content.Put("passive_data", passiveData);
            content.Put("drop_count", dropData);
            content.Put("enemy_pop_data", enemyPopPosTable);
            content.Put("enemy_list", enemyList);

            // JSON first, then AES; both the plain JSON and the encrypted form are written to the
            // trace log.
            string jsonStr = JsonData.CreateJson(content.Values);
            string convertStr = Encryptions.EncodeAES(jsonStr);
            floorDataStr = convertStr;
            TraceLogUtility.Log("waveData= " + jsonStr);
            TraceLogUtility.Log("convertStr= " + convertStr);
        }

        // Param1 is recomputed from the current score, user and floor just before sending.
        HuntingGameManager.instance.EndlessDungeonParam1 = CreateEndlessDungeonCheatParam1(HuntingGameManager.instance.EndlessDungeonEnemyScore, Singleton<UserDataManager>.instance.UserId, waveIndex, HuntingGameManager.instance.EndlessDungeonCode);
        StartCoroutine(_EndlessDungeonClearConnect(waveIndex, cashUnits, cashFriend, mp, time, passiveData, dropData, floorDataStr));
    }
    /// <summary>
    /// Derives a SHA-256 check value from score, user id, floor and run code. Example: score 10,
    /// user 2, floor 3 gives (10 + 372) * 2 = 764, then 764 + (79215 + 13) = 79992, hashed as the
    /// text "79992_" followed by the code.
    /// </summary>
    public static string CreateEndlessDungeonCheatParam1(int _enemyScore, int _userId, int _floorIndex, string _endlessCode)
    {
        string param1 = string.Empty;

        // int arithmetic is unchecked by default in C#, so a large product wraps instead of
        // throwing, and the wrapped value is what gets hashed.
        int numForParam1 = (_enemyScore + 372) * _userId;
        numForParam1 = numForParam1 + (79215 + (_enemyScore + _floorIndex));

        param1 = CommonUtility.SHA256(string.Format("{0}_{1}", numForParam1, _endlessCode));

        return param1;
    }
    /// <summary>
    /// Reports a cleared floor with the score, encrypted floor data and the run's check params.
    /// Success stores next_floor_index. A reply with stage_data is parsed into
    /// endlessNextHuntNeedData_ before the floor change is set up; otherwise the next floor is the
    /// next wave of this stage. Other errors retry with the same values.
    /// </summary>
    private IEnumerator _EndlessDungeonClearConnect(int _floorIndex, CashUnit[] _cashUnits, CashUnit _cashFriend, int _mp, int _time, string _passiveData, string _dropData, string _floorDataStr, bool _isRetry = false)
    {
        ShowLoadingDialog();
        yield return 0;

        // The first attempt waits one real second; retries skip it.
        if (!_isRetry)
        {
            float counter = 0;
            while (counter < 1.0f)
            {
                counter += Time.unscaledDeltaTime;
                yield return 0;
            }
        }

        Singleton<Connector>.instance.EndlessDungeonFloor(
            (Response _res) =>
            {
                if (_res.isSuccess())
                {
                    if (cmpWaveNotice_)
                    {
                        cmpWaveNotice_.SetVisible(true);
                    }

                    // The server chooses the next floor number.
                    floorIndex_ = _res.json_.GetInt("next_floor_index");

                    // stage_data in the reply means the next floor starts a new five-floor stage.
                    if (_res.json_.IsKey("stage_data"))
                    {
                        StartCoroutine(StartConnectResult(_res, (bool _result, StoryData _story, HuntingNeedData _needData) =>
                        {
                            endlessNextHuntNeedData_ = _needData;
                            // The floor change is set only after the loading dialog has closed.
                            DismissLoadingDialgog(() =>
                            {
                                ConnectWaveFinish_forEndlessDungeon(true);
                            });
                        }));
                    }
                    else
                    {
                        DismissLoadingDialgog();
                        ConnectWaveFinish_forEndlessDungeon(false);
                    }
                }
                else if (_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_ENDLESS_HUNT_MAX_FLOOR)
                {
                    // The max-floor error counts as finishing the top floor: the floor advances by
                    // one locally and the max-floor ending follows.
                    floorIndex_ = floorIndex_ + 1;
                    ConnectWaveFinish_forEndlessDungeon(true, true);
                }
                else
                {
                    // Other errors hide the notice and retry through the error dialog.
                    DismissLoadingDialgog();
                    if (cmpWaveNotice_)
                    {
                        cmpWaveNotice_.SetVisible(false);
                    }
                    Singleton<Connector>.instance.LaunchError(_res, uiRootObject_, (Dialog.DialogButtonType _type) =>
                    {
                        StartCoroutine(_EndlessDungeonClearConnect(_floorIndex, _cashUnits, _cashFriend, _mp, _time, _passiveData, _dropData, _floorDataStr, true));
                    });
                }
            },
            _floorIndex, HuntingGameManager.instance.EndlessDungeonEnemyScore, _floorDataStr,
            HuntingGameManager.instance.EndlessDungeonCode,
            HuntingGameManager.instance.EndlessDungeonParam1,
            HuntingGameManager.instance.EndlessDungeonParam2,
            HuntingGameManager.instance.EndlessDungeonParam3,
            HuntingGameManager.instance.EndlessDungeonParam4,
            HuntingGameManager.instance.EndlessDungeonParam5);
    }

    /// <summary>
    /// Recomputes param1 for the current floor and sends the end request with the given reason.
    /// </summary>
    private void EndlessDungeonFinishConnectSetup(EndlessDungeonEndType _endType)
    {
        int waveIndex = floorIndex_;
        HuntingGameManager.instance.EndlessDungeonParam1 = CreateEndlessDungeonCheatParam1(HuntingGameManager.instance.EndlessDungeonEnemyScore, Singleton<UserDataManager>.instance.UserId, waveIndex, HuntingGameManager.instance.EndlessDungeonCode);
        StartCoroutine(_EndlessDungeonFinishConnect(waveIndex, _endType));
    }

    /// <summary>
    /// Sends the end of the endless run. Success builds the endless result from the reply and
    /// closes the notice. On failure, no error code and the listed common codes get the usual retry
    /// dialog; any other code gets a dialog that ends the run.
    /// </summary>
    private IEnumerator _EndlessDungeonFinishConnect(int _floorIndex, EndlessDungeonEndType _endType, bool _isRetry = false)
    {
        yield return 0;

        ShowLoadingDialog();
        yield return 0;

        if (!_isRetry)
        {
            float counter = 0;
            while (counter < 1.0f)
            {
                counter += Time.unscaledDeltaTime;
                yield return 0;
            }
        }
        
        // The reason travels as (int)_endType.
        Singleton<Connector>.instance.EndlessDungeonEnd(
            (Response _res) =>
            {
                DismissLoadingDialgog();
                if (_res.isSuccess())
                {
                    EndlessResultNeedData resultNeedData = new EndlessResultNeedData(_res.json_);
                    resultNeedData.areaId_ = huntNeedData_.areaData_.id_;
                    StartCoroutine(EndlessDungeonEndConnectFinish(resultNeedData));
                }
                else
                {
                    if (cmpWaveNotice_)
                    {
                        cmpWaveNotice_.SetVisible(false);
                    }

                    int errorCode = 0;
                    if (_res.resultInfo_ != null)
                    {
                        errorCode = _res.resultInfo_.err_code_;
                    }
                    // Decides between retrying and ending the run with an error dialog.
                    bool isErrorCheck = CheckEndlessDungeonErrorCaseOfRarity(_res);
                    if (!isErrorCheck)
                    {
                        Singleton<Connector>.instance.LaunchError(_res, uiRootObject_, (Dialog.DialogButtonType _type) =>
                        {
                            StartCoroutine(_EndlessDungeonFinishConnect(_floorIndex, _endType, true));
                        });
                    }
                    else
                    {
                        StartCoroutine(ShowEndlessDungeonErrorDialog(errorCode));
                    }
                }
            },
            _floorIndex, HuntingGameManager.instance.EndlessDungeonEnemyScore, (int)_endType,
            HuntingGameManager.instance.EndlessDungeonCode,
            HuntingGameManager.instance.EndlessDungeonParam1,
            HuntingGameManager.instance.EndlessDungeonParam2,
            HuntingGameManager.instance.EndlessDungeonParam3,
            HuntingGameManager.instance.EndlessDungeonParam4,
            HuntingGameManager.instance.EndlessDungeonParam5);
    }

    /// <summary>
    /// Creates the error dialog, then shows it a frame later.
    /// </summary>
    private IEnumerator ShowEndlessDungeonErrorDialog(int _errorCode)
    {
        yield return 0;

        endlessErrorDialog_ = CreateEndlessDungeonErrorDialog(_errorCode, uiRootObject_.transform, this);

        yield return 0;

        if (endlessErrorDialog_ != null)
        {
            endlessErrorDialog_.Show();
        }
    }

    /// <summary>
    /// Returns false when there is no error code (a null response or 0) and for the listed common
    /// errors, and true for any other code. Example: ERR_COMMON_NOW_MAINTENANCE gives false, while
    /// an endless-specific code gives true.
    /// </summary>
    public static bool CheckEndlessDungeonErrorCaseOfRarity(API.Response _res)
    {
        int errorCode = 0;
        if (_res != null && _res.resultInfo_ != null)
        {
            errorCode = _res.resultInfo_.err_code_;
        }

        bool ret = false;
        switch (errorCode)
        {
            case (int)ErrorCode.ERR_COMMON_INVALID_ACCESS_INFO:
            case (int)ErrorCode.ERR_COMMON_INVALID_REQ_NUM:
            case (int)ErrorCode.ERR_COMMON_NOT_SUPPORT_APP_VER:
            case (int)ErrorCode.ERR_COMMON_NEW_REV_MASTER:
            case (int)ErrorCode.ERR_COMMON_NEW_REV_NOTICE:
            case (int)ErrorCode.ERR_COMMON_NEW_REV_RESOURCE:
            case (int)ErrorCode.ERR_COMMON_NOW_MAINTENANCE:
            case (int)ErrorCode.ERR_COMMON_INTERNAL_ERROR:
            case 0:
                ret = false;
                break;
            default:
                ret = true;
                break;
        }
        return ret;
    }

    /// <summary>
    /// OK-only error dialog showing the code; its dismissal reaches OnDismissDialog, which sends a
    /// final end request.
    /// </summary>
    public static DialogItem CreateEndlessDungeonErrorDialog(int _errorCode, Transform _parent, DialogCallbackListener _listener)
    {
        DialogItem dialog = DialogManager.CreateDialog(
            "エラー",
            string.Empty,
            "予期せぬエラーが発生しました。\n挑戦者の洞窟を終了します。\n\nエラーコード：" + _errorCode,
            null,
            "OK",
            false,
            _listener,
            false,
            _parent);
        return dialog;
    }

    /// <summary>
    /// Sends an end request with ErrorToEnd and fixed values (1, 0, empty strings and a fresh
    /// param5) instead of the run's data, then returns to the stage select. Errors retry.
    /// </summary>
    private IEnumerator EndlessDungeonFinishConnector()
    {
        ShowLoadingDialog();
        yield return 0;

        Singleton<Connector>.instance.EndlessDungeonEnd(
            (Response _res) =>
            {
                DismissLoadingDialgog();
                if (_res.isSuccess())
                {
                    GotoSelectScene();
                }
                else
                {
                    Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
                    {
                        StartCoroutine(EndlessDungeonFinishConnector());
                    });
                }
            },
            1, 0, (int)EndlessDungeonEndType.ErrorToEnd,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            HuntingGameManager.InitEndlessDungeonParam5());
    }
    #endregion
    #region Method

    /// <summary>
    /// Halts the battle: closes the action info, stops the timer and puts gimmicks, units and
    /// player into their end state.
    /// </summary>
    private void StopObject() 
    {
        if (unitActionInfo_)
        {
            unitActionInfo_.SelectOut();
        }
        if (cmpWaveInfo_)
        {
            cmpWaveInfo_.StopTimer();
        }
        if (gimmickManager_)
        {
            gimmickManager_.SetEnd();
        }
        if (unitManager_)
        {
            unitManager_.SetEnd();
        }
        if (playerManager_)
        {
            playerManager_.SetEnd();
        }
    }

    /// <summary>
    /// Counterpart of StopObject after a tutorial scenario. It uses ReStartTimer so the clock
    /// continues, and SetPlaying for the gimmicks.
    /// </summary>
    private void StartObject() 
    {
        if (cmpWaveInfo_)
        {
            cmpWaveInfo_.ReStartTimer();
        }
        if (gimmickManager_)
        {
            gimmickManager_.SetPlaying();
        }
        if (unitManager_)
        {
            unitManager_.SetStart();
        }
        if (playerManager_)
        {
            playerManager_.SetStart();
        }
    }

    /// <summary>
    /// Skip pressed during the intro. It marks WaveAnimSkip, starts a quick fade-in and hides the
    /// skip button. The fade's finish runs WaveAnimationSkipExecute.
    /// </summary>
    private void WaveAnimationSkip()
    {
        battleStartState_ = BattleStartState.WaveAnimSkip;

        if (fadeManager_)
        {
            fadeManager_.FadeStart(FadeManager.Type.FadeIn, 6);
        }
        if (uiSkipButton_ != null)
        {
            uiSkipButton_.gameObject.SetActive(false);
            EventDelegate.Remove(uiSkipButton_.onClick, OnWaveSkipButton);
        }
    }

    /// <summary>
    /// The coroutine is started by its name string, which must match the method name.
    /// </summary>
    private void WaveAnimationSkipExecute()
    {
        StartCoroutine("_WaveAnimationSkipExecute");
    }
    /// <summary>
    /// Finishes the summons instantly, jumps the camera to the wave centre without animation and
    /// fades back out. That fade-out's finish sets OpenUISet, rejoining the normal intro.
    /// </summary>
    private IEnumerator _WaveAnimationSkipExecute()
    {
        // リソースのロードが同じフレームで行われているので回避
        if (unitManager_)
        {
            unitManager_.WaveSummonSkip();
        }

        yield return 0;

        if (cmpCameraZoomControl_)
        {
            SquaresPosition squarePos = gimmickManager_.currentWaveCenter_;
            Vector3 pos = CreateCameraPosition(cmpSquares_.getSquarePosition(squarePos));
            cmpCameraZoomControl_.animationDelegate_ = OnCameraZoomAnimationEnd;
            cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Near, pos, false);
        }

        yield return 0;

        if (fadeManager_)
        {
            fadeManager_.FadeStart(FadeManager.Type.FadeOut);
        }
    }

    /// <summary>
    /// Shows the wave number one-based: currentWaveRound_ 0 appears as wave 1 of waveCount_.
    /// </summary>
    private void SetWaveStartAnim()
    {
        int waveRound = gimmickManager_.currentWaveRound_ + 1;
        int maxWaveRount = gimmickManager_.waveCount_;

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestWaveStart(waveRound, maxWaveRount);
        }
    }

    /// <summary>
    /// Shows the endless floor number on the start notice.
    /// </summary>
    private void SetFloorStartAnim()
    {
        int floorIndex = floorIndex_;

        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestFloorStart(floorIndex);
        }
    }

	/// <summary>
	/// Remembers the current zoom type, zooms out to the far view at the origin, stops scrolling
	/// and arms the timed zoom-back in UpdatePlaying. The ability's power_ is used as the delay in
	/// seconds. When the zoom back to Near ends, OnCameraZoomAnimationEnd re-enables scroll and
	/// notifies the player manager.
	/// </summary>
	public void AbilityCameraZoom(PlayerAbility _ability)
	{
		tempCameraType_ = cmpCameraZoomControl_.cameraZoomType_;
		abilityZoomTime_ = _ability.data_.power_;
		abilityZoomCounter_ = 0;
		isAbilityZoom_ = true;
		if (cmpCameraScroll_)
		{
			cmpCameraScroll_.SetActive(false);
		}
		if (cmpCameraZoomControl_)
		{
			cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Far, Vector3.zero, true);
		}
	}
    #endregion

	#region DATA & INTERFACE
    /// <summary>
    /// Flattens the party into CashUnit records, each holding its unit data, first position and
    /// current HP. Entries without a component are skipped, and friends are left out.
    /// </summary>
    private API.CashUnit[] GetCashUnit()
    {
        API.CashUnit[] cashList = null;
        if (unitManager_ != null)
        {
            List<SettingPartyUnit> unitDataList = unitManager_.GetPartyData_Update();
            int unitsLength = unitDataList.Count;
            /* パーティーユニットのデータを得る */

            /* プレイヤー保存 */
            SettingPartyUnit player = null;
            foreach (SettingPartyUnit partyUnit in unitDataList)
            {
                if (partyUnit == null || partyUnit.cmpUnit_ == null)
                {
                    continue;
                }
                if (partyUnit.cmpUnit_.isPlayer)
                {
                    player = partyUnit;
                    continue;
                }
                CmpCharacterStatus status = partyUnit.cmpUnit_.status_;
                if (status.isFriend_)
                {
                    unitsLength--;
                    continue;
                }
            }
            cashList = new API.CashUnit[unitsLength];
            // Slot 0 is the player's, so the list must contain the player unit.
            cashList[0] = new CashUnit(player.unitData_, player.partyData_.firstPos_, player.partyData_.currentHp_);

            /* 他のユニット保存 */
            int index = 1;
            // The other non-friend units follow from index 1 in list order. Example: player, A,
            // friend, B gives length 3 and the order player, A, B.
            foreach (SettingPartyUnit partyUnit in unitDataList)
            {
                if (partyUnit == null || partyUnit.cmpUnit_ == null)
                {
                    continue;
                }
                if (partyUnit.cmpUnit_.isPlayer)
                {
                    continue;
                }
                if (partyUnit.cmpUnit_.status_.isFriend_)
                {
                    continue;
                }
                cashList[index] = new CashUnit(partyUnit.unitData_, partyUnit.partyData_.firstPos_, partyUnit.partyData_.currentHp_);
                index++;
            }
        }

        return cashList;
    }

    /// <summary>
    /// The friend is cached separately with no unit data and with its user id as partyId_; _Loading
    /// matches that id against friendData_.userId_ when restoring.
    /// </summary>
    private API.CashUnit GetFriendCash()
    {
        API.CashUnit cash = null;
        if (unitManager_)
        {
			SettingPartyUnit friendUnitData = unitManager_.GetFriendData_Update();
            if (friendUnitData != null)
            {
                cash = new CashUnit(null, friendUnitData.friendData_.firstPos_, friendUnitData.friendData_.currentHp_);
                cash.partyId_ = friendUnitData.friendData_.userId_;
            }
        }
        return cash;
    }

	/// <summary>
	/// Same layout as GetCashUnit, but returns the party data objects: player first, then the other
	/// non-friend units.
	/// </summary>
	private API.UnitData[] GetPartyUnitDataList()
    {
        API.UnitData[] dataList = null;
        if (unitManager_ != null)
        {
            List<SettingPartyUnit> unitDataList = unitManager_.GetPartyData_Update();
            int unitsLength = unitDataList.Count;
            /* パーティーユニットのデータを得る */
            /* プレイヤー保存 */
            SettingPartyUnit player = null;
            foreach (SettingPartyUnit partyUnit in unitDataList)
            {
                if (partyUnit == null || partyUnit.cmpUnit_ == null)
                {
                    continue;
                }
                if (partyUnit.cmpUnit_.isPlayer)
                {
                    player = partyUnit;
                    continue;
                }
                CmpCharacterStatus status = partyUnit.cmpUnit_.status_;
                if (status.isFriend_)
                {
                    unitsLength--;
                    continue;
                }
            }

            dataList = new API.UnitData[unitsLength];
            dataList[0] = player.partyData_;

            /* 他のユニット保存 */
            int index = 1;
            foreach (SettingPartyUnit partyUnit in unitDataList)
            {
                if (partyUnit == null || partyUnit.cmpUnit_ == null)
                {
                    continue;
                }
                if (partyUnit.cmpUnit_.isPlayer)
                {
                    continue;
                }
                if (partyUnit.cmpUnit_.status_.isFriend_)
                {
                    continue;
                }
                dataList[index] = partyUnit.partyData_;
                index++;
            }
        }
        return dataList;
    }
    private API.FriendlyTroops GetFriendData()
    {
        API.FriendlyTroops friendData = null;
        if (unitManager_)
        {
			SettingPartyUnit friendUnitData = unitManager_.GetFriendData_Update();
            if (friendUnitData != null)
            {
                friendData = friendUnitData.friendData_;
            }
        }
        return friendData;
    }
    #endregion

    #region CALLBACK 
    
    /// <summary>
    /// Fade-in completion drives four transitions. NextWave cleans up and starts the next wave.
    /// EndlessDungeonFloorChange starts the floor swap. Continue moves to Begin. During the intro,
    /// a requested skip runs its jump.
    /// </summary>
    public void OnFadeInFinish()
    {
        if (sceneState_ == SceneState.NextWave)
        {
            CleanupWave();
            sceneState_ = SceneState.WaveInit;
        }
        if (sceneState_ == SceneState.EndlessDungeonFloorChange)
        {
            EndlessDungeonFloorClean();
        }
        if (sceneState_ == SceneState.Continue)
        {
            continueState_ = ContinueState.Begin;
        }

        if (sceneState_ == SceneState.Start && battleStartState_ == BattleStartState.WaveAnimSkip)
        {
            WaveAnimationSkipExecute();
        }
    }

    /// <summary>
    /// The scene fade after loading starts the intro.
    /// </summary>
    public void OnSceneFadeOutFinish()
    {
        if (sceneState_ == SceneState.Start)
        {
            battleStartState_ = BattleStartState.WaveSetup;
        }
    }
    
    /// <summary>
    /// A plain fade-out starts the intro, or, after a skip, jumps it to OpenUISet.
    /// </summary>
    public void OnFadeOutFinish()
    {
        if (sceneState_ == SceneState.Start)
        {
            if (battleStartState_ == BattleStartState.WaveAnimSkip)
            {
                battleStartState_ = BattleStartState.OpenUISet;
            }
            else
            {
                battleStartState_ = BattleStartState.WaveSetup;
            }
        }
    }

    /// <summary>
    /// Advances only when the intro is waiting on the UI reveal.
    /// </summary>
    public void OnUIAnimationFinish()
    {
        if (battleStartState_ == BattleStartState.OpenUI)
        {
            battleStartState_ = BattleStartState.AreaEmphasisSet;
        }
    }

    /// <summary>
    /// Opens the sound settings window from the menu.
    /// </summary>
    public void OnMenuOption()
    {
        if (uiSoundSettingWindow_)
        {
            uiSoundSettingWindow_.OpenWindow(this);
        }
    }

    /// <summary>
    /// Escape from the menu. It stops the music, plays the escape notice (reason PlayingToEscape
    /// for endless runs), ends the battle objects and enters End. The notice's wait callback then
    /// moves to EscapeConnectSetup.
    /// </summary>
    public void OnMenuEscape()
    {
        StopBGM();
        cmpWaveNotice_.RequestNotice(NoticeEffectType.Escape);
        if (huntType_ == HuntType.EndlessDungeon)
        {
            requestEndlessEndType_ = EndlessDungeonEndType.PlayingToEscape;
        }

        gimmickManager_.SetEnd();
        unitManager_.SetEnd();
        playerManager_.SetEnd();

        if (cmpCameraScroll_)
        {
            cmpCameraScroll_.SetActive(false);
        }

        sceneState_ = SceneState.End;
    }

    /// <summary>
    /// Ignored after a skip, because the skip path moves on through its own fades.
    /// </summary>
    public void OnWaveSummonFinish()
    {
        if (battleStartState_ != BattleStartState.WaveAnimSkip)
        {
            battleStartState_ = BattleStartState.CameraZoomSet;
        }
    }

    /// <summary>
    /// The party adjust step is done; the revive step starts.
    /// </summary>
    public void OnContinueAdjustFinish()
    {
        continueState_ = ContinueState.Running_resuscite;
        StartCoroutine(ContinueRunning_resuscite());
    }

    /// <summary>
    /// Endless continues set the party's HP from the decks already used.
    /// </summary>
    public void OnContinuePartyFadeOutFinish()
    {
        if (huntType_ == HuntType.EndlessDungeon)
        {
            EndlessDungeonHpSetup();
        }
    }

    /// <summary>
    /// The continued party is in place; the start notice plays and its finish runs ContinueEnd.
    /// </summary>
    public void OnContinuePartyFinish()
    {
        if (huntType_ == HuntType.Hunting)
        {
            SetWaveStartAnim();
        }
        else
        {
            SetFloorStartAnim();
        }

        continueState_ = ContinueState.StartEffect;
    }

    /// <summary>
    /// A picked-up drop box adds to the panel count for its rank.
    /// </summary>
    public void OnGetDropBox(int _rankType)
    {
        if (cmpWaveInfo_)
        {
            cmpWaveInfo_.AddDropBoxCount(_rankType);
        }
    }

    /// <summary>
    /// The gimmick manager asks for an enemy summon; the result is the unit manager's answer, or
    /// false without a unit manager.
    /// </summary>
    public bool OnEnemySummon(ParserHuntingStage.Enemy _enemy)
    {
        if (unitManager_)
        {
            return unitManager_.RequestEnemySummon(_enemy);
        }

        return false;
    }

    /// <summary>
    /// Time ran out: battle objects stop and the time-up notice leads to Lose.
    /// </summary>
    public void OnTimeOver()
    {
        StartCoroutine(_WaitWaveTimeup());
		sceneState_ = SceneState.End;

        StopObject();
    }

    /// <summary>
    /// Skips are accepted only during the intro and before WaveStartAnimSet, using the enum's
    /// order. Enemy pop, zoom and UI reveal qualify. WaveAnimSkip sorts after WaveStartAnimSet, so
    /// a second press is ignored.
    /// </summary>
    public void OnWaveSkipButton()
    {
        if (sceneState_ == SceneState.Start && battleStartState_ < BattleStartState.WaveStartAnimSet)
        {
            WaveAnimationSkip();
        }
    }

    /// <summary>
    /// After a tutorial scenario, each listed state and number pair either resumes the battle and
    /// advances the tutorial, or only advances it. Then touch returns and the movement guide and
    /// info window show again.
    /// </summary>
    public void OnAdventureFinish()
    {
        switch (ahz.tutorial.State)
        {
            case TutorialState.State_3:
                {
                    if (ahz.CompareTutorial(TutorialState.State_3, 0))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_3, 2))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_4:
                {
                    if (ahz.CompareTutorial(TutorialState.State_4, 0))
                    {
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_4, 2)
                          || ahz.CompareTutorial(TutorialState.State_4, 4)
                        )
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_5:
                {
                    if (ahz.CompareTutorial(TutorialState.State_5, 0))
                    {
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_5, 2))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_6:
                {
                    if (ahz.CompareTutorial(TutorialState.State_6, 0))
                    {
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_10:
                {
                    if (ahz.CompareTutorial(TutorialState.State_10, 0))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_10, 2))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_11:
                {
                    if (ahz.CompareTutorial(TutorialState.State_11, 0))
                    {
                        // 次の指示
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_11, 2))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_11, 5))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_12:
                {
                    if (ahz.CompareTutorial(TutorialState.State_12, 0))
                    {
                        // 次の指示
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_12, 2))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_14:
                {
                    if (ahz.CompareTutorial(TutorialState.State_14, 0))
                    {
                        // 次の指示
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_15:
                {
                    if (ahz.CompareTutorial(TutorialState.State_15, 0))
                    {
                        // 次の指示
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_15, 2))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_16:
                {
                    if (ahz.CompareTutorial(TutorialState.State_16, 0))
                    {
                        // 次の指示
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                    else if (ahz.CompareTutorial(TutorialState.State_16, 2))
                    {
                        StartObject();
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            case TutorialState.State_17:
                {
                    if (ahz.CompareTutorial(TutorialState.State_17, 0))
                    {
                        // 次の指示
                        Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
                    }
                }
                break;
            default:
                break;
        }

        // Touch and the tutorial guide come back whatever the state was.
        CmpTouchManager.SetTouchable(true);
        if (huntingTutorialUI_)
        {
            huntingTutorialUI_.ShowMoveManual();
            huntingTutorialUI_.ShowInfoWindow();
            huntingTutorialUI_.isAdventure_ = false;
        }
    }
    /// <summary>
    /// At certain tutorial numbers, closing the info window stands in for the post-clear or
    /// post-win transition: clear steps go on to the next wave, win steps to the result scene.
    /// </summary>
    public void OnTutorialInfoWindowClose()
    {
        if (ahz == null)
        {
            return;
        }
        if (ahz.CompareTutorial(TutorialState.State_4, 1))
        {
            NoticeFromClear_ToNext();
        }
        else if (ahz.CompareTutorial(TutorialState.State_5, 1))
        {
            NoticeFromClear_ToNext();
        }
        else if (ahz.CompareTutorial(TutorialState.State_6, 1))
        {
            NoticeFromWin_ToNext();
        }
        else if (ahz.CompareTutorial(TutorialState.State_11, 1))
        {
            NoticeFromClear_ToNext();
        }
        else if (ahz.CompareTutorial(TutorialState.State_12, 1))
        {
            NoticeFromClear_ToNext();
        }
        else if (ahz.CompareTutorial(TutorialState.State_15, 1))
        {
            NoticeFromClear_ToNext();
        }
        else if (ahz.CompareTutorial(TutorialState.State_16, 1))
        {
            NoticeFromClear_ToNext();
        }
        else if (ahz.CompareTutorial(TutorialState.State_17, 1))
        {
            NoticeFromWin_ToNext();
        }
        // Advances the tutorial whether or not a transition ran.
        ahz.tutorial.NextTutorialState();
    }

    /// <summary>
    /// Handles a touch during play. If the Map layer square under the touch lies in the party area
    /// and holds a party unit, and nothing is selected yet, the unit is selected for moving and the
    /// method returns false. Every other path returns true.
    /// </summary>
    public bool TouchActionDown(Vector3 _touchPos)
    {
        if (sceneState_ != SceneState.Playing)
        {
            return true;
        }
        /* マップ判定 */
        int mask = 1 << LayerMask.NameToLayer("Map");
        // The layer mask is built from the layer's index, and the raycast uses a zero direction
        // over 20 units to test what lies under the point.
        RaycastHit2D hit = Physics2D.Raycast(_touchPos, Vector2.zero, 20f, mask);
        if (hit)
        {
            GameObject obj = hit.collider.gameObject;
            SquaresPosition squaresPos = cmpSquares_.getSquarePosition(obj);
            // Only squares inside the party area can start a selection.
            bool inside = unitManager_.CheckInPartyArea(squaresPos);
            if (inside)
            {
                /* 内部 */
                if (!unitManager_.IsUnitSelect())
                {
                    CmpBattleUnitBase cmpBase = unitManager_.CheckStayUnit(squaresPos);

                    if (cmpBase && cmpBase.unitType_ == CmpBattleUnitBase.eUnitType.PARTY)
                    {
                        // Tutorial steps restrict which unit may be picked by its master id, or
                        // block picking entirely.
                        if (ahz.IsTutorial())
                        {
                            if (ahz.CompareTutorial(TutorialState.State_3, 1))
                            {
                                if (cmpBase.status_.unitData_ != null)
                                {
                                    // 狙うのは、ウーダー以外
                                    if (cmpBase.status_.unitData_.master_.id_ != 315)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (ahz.CompareTutorial(TutorialState.State_4, 3))
                            {
                                if (cmpBase.status_.unitData_ != null)
                                {
                                    // 狙うのは、リアーネ以外
                                    if (cmpBase.status_.unitData_.master_.id_ != 314)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (ahz.CompareTutorial(TutorialState.State_3, 3)
                                  || ahz.CompareTutorial(TutorialState.State_4, 5)
                                  || ahz.CompareTutorial(TutorialState.State_10, 1)
                                  || ahz.CompareTutorial(TutorialState.State_11, 3)
                                    
                                )
                            {
                                // 誰も触れない場合
                                return true;
                            }
                        }

                        // A successful selection records the starting square and shows the unit's
                        // action info.
                        bool ret = unitManager_.SelectMovePartyUnit((CmpBattlePartyUnit)cmpBase);
                        if (ret)
                        {
                            tapMovePos_.SetXY(squaresPos);

                            if (unitActionInfo_)
                            {
                                unitActionInfo_.SelectUnit(playerManager_, unitManager_.SelectUnit);
                            }

                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Maps a flick direction to a unit direction and requests a move. A value outside the four
    /// cases falls back to Left.
    /// </summary>
    public void FlickActionToMove(CmpHuntingTouchAction.FlickAssist.Direction _dir)
    {
        if (unitManager_)
        {
            UnitDirection moveDir = UnitDirection.Left;
            switch (_dir)
            {
                case CmpHuntingTouchAction.FlickAssist.Direction.Left:
                    moveDir = UnitDirection.Left;
                    break;
                case CmpHuntingTouchAction.FlickAssist.Direction.Right:
                    moveDir = UnitDirection.Right;
                    break;
                case CmpHuntingTouchAction.FlickAssist.Direction.Up:
                    moveDir = UnitDirection.Up;
                    break;
                case CmpHuntingTouchAction.FlickAssist.Direction.Down:
                    moveDir = UnitDirection.Down;
                    break;
            }
            unitManager_.RequestMoveDirection(moveDir);
        }
    }

	/// <summary>
	/// While a unit is selected, follows the drag. A reachable square becomes tapMovePos_ with a
	/// highlight and an action forecast. An unreachable one clears the highlight, still tracks the
	/// square, and forecasts from the unit's current square.
	/// </summary>
	public void DragActionToMove(Vector3 _dragPos)
	{
		if (unitManager_.IsUnitSelect())
		{
			SquaresPosition squaresPos = unitManager_.GetPartyUnitMoveablePos(_dragPos);
            if (squaresPos != null)
            {
                if (ahz != null)
                {
                    if (ahz.IsTutorial())
                    {
                        // The tutorial allows only one square left (State_3 with 1) or one square
                        // right (State_4 with 3) on the same row: from (5, 2) only (4, 2) or (6,
                        // 2) is accepted.
                        if (ahz.CompareTutorial(TutorialState.State_3, 1))
                        {
                            if (unitManager_.SelectUnit.currentPos_.x - 1 != squaresPos.x
                             || unitManager_.SelectUnit.currentPos_.y != squaresPos.y
                                )
                            {
                                return;
                            }
                        }
                        else if (ahz.CompareTutorial(TutorialState.State_4, 3))
                        {
                            if (unitManager_.SelectUnit.currentPos_.x + 1 != squaresPos.x
                             || unitManager_.SelectUnit.currentPos_.y != squaresPos.y
                                )
                            {
                                return;
                            }
                        }
                    }
                }
                // Highlights are redrawn only when the target square changes.
                if (squaresPos.x != tapMovePos_.x || squaresPos.y != tapMovePos_.y)
                {
                    PartyUnitMoveCheckColor_Clear(tapMovePos_);
                    PartyUnitMoveCheckColor_Create(squaresPos);
                    tapMovePos_.SetXY(squaresPos);
                }
                if (unitActionInfo_)
                {
                    PartyAreaType areaType = cmpSquares_.GetPartyAreaType(squaresPos);
                    unitActionInfo_.ForecastAction(areaType);
                }
            }
            else
            {
                // Unreachable square: the highlight is cleared but tapMovePos_ still follows the
                // drag, and the range shown is the unit's own.
                PartyUnitMoveCheckColor_Clear(tapMovePos_);

                squaresPos = cmpSquares_.getSquarePosition(_dragPos);
                if (squaresPos != null)
                {
                    tapMovePos_.SetXY(squaresPos);
                }

                unitManager_.SelectUnitActionRange(unitManager_.SelectUnit.currentPos_);

                if (unitActionInfo_)
                {
                    PartyAreaType areaType = cmpSquares_.GetPartyAreaType(unitManager_.SelectUnit.currentPos_);
                    unitActionInfo_.ForecastAction(areaType);
                }
            }
        }
	}

	/// <summary>
	/// Requests the move to a copy of tapMovePos_ and cancels the selection if the unit manager
	/// refuses.
	/// </summary>
	public void DragActionToEnd(Vector3 _dragPos)
	{
		if (unitManager_.IsUnitSelect())
		{
			SquaresPosition squaresPos = new SquaresPosition();
            squaresPos.SetXY(tapMovePos_);
            if (!unitManager_.RequestMovePosition(squaresPos))
            {
				unitManager_.SelectCancel();
			}
            // Highlights and the action forecast are cleared after either outcome.
            PartyUnitMoveCheckColor_Clear(squaresPos);

            // 予測表示を停止するためにはOutでよい
            if (unitActionInfo_)
            {
                unitActionInfo_.SelectOut();
            }
        }
	}

	#region 移動確認
	/// <summary>
	/// Highlights only squares the selected unit may move to.
	/// </summary>
	void PartyUnitMoveCheckColor_Create(SquaresPosition _pos)
	{
		if (unitManager_.CheckPartyUnitMoveable(_pos)) 
        {
			unitManager_.MakeMoveDirectionActive(_pos);
            unitManager_.SelectUnitActionRange(_pos);
		}
	}
	void PartyUnitMoveCheckColor_Clear(SquaresPosition _pos)
	{
		unitManager_.ClearMoveDirectionActive(tapMovePos_);
	}
	#endregion

    #endregion

	/// <summary>
	/// During the intro, a finished zoom moves on to OpenUISet unless a skip is in progress; the
	/// skip's fade handles that case. During play, a finished zoom back to Near after the ability
	/// delay re-enables scrolling and notifies the player manager.
	/// </summary>
	public void OnCameraZoomAnimationEnd(CameraZoomType _type) 
    {
		if (sceneState_ == SceneState.Start)
		{
			if (battleStartState_ == BattleStartState.WaveAnimSkip)
			{
				return;
			}
			battleStartState_ = BattleStartState.OpenUISet;
		}
        
		// isAbilityZoom_ is false once UpdatePlaying has started the zoom-back, so the ability's
		// own zoom-out does not count here.
		if (sceneState_ == SceneState.Playing && _type == CameraZoomType.Near && !isAbilityZoom_)
		{
			if (cmpCameraScroll_)
			{
				cmpCameraScroll_.SetActive(true);
			}
			if (playerManager_ != null)
			{
				playerManager_.OnCameraZoomAbilityFinish();
			}
		}
	}

    /// <summary>
    /// Called when a notice pauses for its result. Clear, Win and Escape start the matching server
    /// report; the notice stays up until that report closes it.
    /// </summary>
    public void OnWaveAnimationWait(NoticeEffectType _type)
    {
        if (_type == NoticeEffectType.Clear)
        {
            sceneState_ = SceneState.WaveClearConnectSetup;
        }
        else if (_type == NoticeEffectType.Win)
        {
            sceneState_ = SceneState.ClearConnectSetup;
        }
        else if (_type == NoticeEffectType.Escape)
        {
            sceneState_ = SceneState.EscapeConnectSetup;
        }
    }

	/// <summary>
	/// Notice-finish handler. First it ends the intro (Start to Next) or the continue
	/// (ContinueEnd). Then, by notice type: Clear and Win stop the hunting boss music and move to
	/// the next wave or the result, unless the tutorial plays a scenario. Lose and Timeup enter
	/// Lose. Escape leaves the scene. Danger and Boss advance the boss intro.
	/// </summary>
	public void OnWaveAnimationFinished(NoticeEffectType _type)
	{
		if (sceneState_ == SceneState.Start)
		{
			battleStartState_ = BattleStartState.Next;
		}
		else if (sceneState_ == SceneState.Continue)
		{
			continueState_ = ContinueState.End;
			StartCoroutine(ContinueEnd());
		}

        if (_type == NoticeEffectType.Clear)
        {
            if (currentBGM_ == SoundResource.BGM_TYPE.BGM_HUNT_BOSS)
            {
                SoundManager.instance.StopBGM(1.0f);
            }
            // In the tutorial, the listed steps play a scenario instead of moving on; any other
            // tutorial step leaves the flow to the tutorial callbacks.
            if (ahz != null && ahz.IsTutorial())
            {
                if (ahz != null)
                {
                    if (ahz.CompareTutorial(TutorialState.State_4, 0)
                     || ahz.CompareTutorial(TutorialState.State_5, 0)
                     || ahz.CompareTutorial(TutorialState.State_11, 0)
                     || ahz.CompareTutorial(TutorialState.State_12, 0)
                     || ahz.CompareTutorial(TutorialState.State_15, 0)
                     || ahz.CompareTutorial(TutorialState.State_16, 0)
                        )
                    {
                        StartCoroutine(_LoadTutorialAdventure());
                        if (huntingTutorialUI_)
                        {
                            huntingTutorialUI_.isAdventure_ = true;
                        }
                    }
                }
            }
            else
            {
                NoticeFromClear_ToNext();
            }
        }
        else if (_type == NoticeEffectType.Win)
        {
            if (currentBGM_ == SoundResource.BGM_TYPE.BGM_HUNT_BOSS)
            {
                SoundManager.instance.StopBGM(1.0f);
            }
            if (ahz != null && ahz.IsTutorial())
            {
                if (ahz.CompareTutorial(TutorialState.State_6, 0)
                 || ahz.CompareTutorial(TutorialState.State_17, 0)
                    )
                {
                    StartCoroutine(_LoadTutorialAdventure());
                    if (huntingTutorialUI_)
                    {
                        huntingTutorialUI_.isAdventure_ = true;
                    }
                }
            }
            else
            {
                NoticeFromWin_ToNext();
            }
        }
        else if (_type == NoticeEffectType.Lose)
        {
            // The lose notice leads to the defeat snapshot and report.
            sceneState_ = SceneState.Lose;
        }
        else if (_type == NoticeEffectType.Escape)
        {
            // Leaving the scene: the tutorial goes to its next scene at State_13 with 0, hunts
            // return to the stage select, and endless runs open their result scene.
            if (ahz != null && ahz.IsTutorial())
            {
                if (ahz.CompareTutorial(TutorialState.State_13, 0))
                {
                    TutorialNextScene();
                }
            }
            else
            {
                if (huntType_ == HuntType.Hunting)
                {
                    GotoSelectScene();
                }
                else
                {
                    GotoEndlessDungeonResultScene();
                }
            }
        }
        else if (_type == NoticeEffectType.Timeup)
        {
            // Time-up is handled like a defeat.
            sceneState_ = SceneState.Lose;
        }
        else if (_type == NoticeEffectType.Danger)
        {
            // The danger notice is done, so the boss cut-in follows; after the Boss cut-in,
            // enemies pop.
            battleStartState_ = BattleStartState.BossCutinSet;
        }
        else if (_type == NoticeEffectType.Boss)
        {
            battleStartState_ = BattleStartState.EnemyPosAnimSet;
        }
	}

	/// <summary>
	/// After a clear notice, a stage change fades to the loading screen and OnFadeInFinish then
	/// swaps the floor. The max floor ends the run. Anything else marks NextWave and fades in,
	/// whose finish starts the next wave.
	/// </summary>
	private void NoticeFromClear_ToNext()
	{
		if (sceneState_ == SceneState.EndlessDungeonFloorChange)
		{
            if (fadeManager_)
            {
                fadeManager_.FadeInStart_Loading();
            }
        }
        else if (sceneState_ == SceneState.EndlessDungeonMaxFloor)
        {
            StartCoroutine(EndlessDungeonMaxFloorNext());
        }
        else
        {
            sceneState_ = SceneState.NextWave;
		    if (fadeManager_)
		    {
			    fadeManager_.FadeStart(FadeManager.Type.FadeIn);
            }
		}
	}

	/// <summary>
	/// An area win leaves through GotoNext to the result scene.
	/// </summary>
	private void NoticeFromWin_ToNext()
	{
		sceneState_ = SceneState.GotoNext;
	}

    #region DIALOG
    /// <summary>
    /// Returns true for every click; the outcome is read in OnDismissDialog from the dialog's last
    /// button.
    /// </summary>
    public bool OnClickDialog(int _id, DialogButtonType _type)
    {
        return true;
    }
    /// <summary>
    /// Continue prompt: Positive continues, except that a hunt without enough stones opens the
    /// shop. Any other button ends the run with the escape notice (ContinueToEscape for endless
    /// runs). Endless error dialog: Positive sends the final end request.
    /// </summary>
    public void OnDismissDialog(int _id)
    {
        if (continueDialog_ != null)
        {
            if (continueDialog_.id_ == _id)
            {
                if (continueDialog_.lastButtonType_ == DialogButtonType.Positive)
                {
                    if (huntType_ == HuntType.Hunting)
                    {
                        // Not enough stones opens the shop; the prompt stays closed until the shop
                        // closes with a retry.
                        if (ahz.SpiritStone < ahz.StoneHuntContinue)
                        {
                            if (uiShopWindow_)
                            {
                                uiShopWindow_.OpenwWindow(this);
                            }
                        }
                        else
                        {
                            sceneState_ = SceneState.Continue;
                            continueState_ = ContinueState.ConnectSetup;
                        }
                    }
                    else
                    {
                        sceneState_ = SceneState.Continue;
                        continueState_ = ContinueState.ConnectSetup;
                    }
                }
                else
                {
                    StopBGM();
                    cmpWaveNotice_.RequestNotice(NoticeEffectType.Escape);
                    if (huntType_ == HuntType.EndlessDungeon)
                    {
                        requestEndlessEndType_ = EndlessDungeonEndType.ContinueToEscape;
                    }
                }
            }
        }
        // Error dialog for a failed endless end request.
        if (endlessErrorDialog_ != null)
        {
            if (endlessErrorDialog_.id_ == _id)
            {
                if (endlessErrorDialog_.lastButtonType_ == DialogButtonType.Positive)
                {
                    StartCoroutine(EndlessDungeonFinishConnector());
                }
            }
        }
    }

    /// <summary>
    /// _retry true shows the continue prompt again with a refreshed stone count.
    /// </summary>
    public void OnCloseShopWindow(bool _retry)
    {
        if (_retry)
        {
            if (continueDialog_ != null)
            {
                ContinueWindowTextUpdate();
                continueDialog_.Show();
            }
        }
    }
    /// <summary>
    /// Closes the shop with true whatever the purchase result.
    /// </summary>
    public void OnBuyShopItem(string _productId)
    {
        BuyShopItem(_productId, (bool _res) => {

            if (uiShopWindow_)
            {
                uiShopWindow_.ExternalClose(true);
            }
        });
    }
    #endregion

    /// <summary>
    /// Passes resultNeedData_ to the result scene through the scene intent, stops the music and
    /// loads the scene with the optional fade.
    /// </summary>
    private void GotoResultScene()
    {
        SoundManager.instance.StopBGM(1.0f);

        IntentManager.Intent intent = new IntentManager.Intent();
        intent.putObject(HuntingResultScene.INTENT_TAG_NEED_DATA, resultNeedData_);
        IntentManager.instance.putIntent(IntentManager.INTENT_REQUEST_SCENE, intent);

        FadeManager.instance.sceneFadeOutOptional_ = true;
        FadeManager.instance.LoadLevel("HuntingResultScene");
    }

    /// <summary>
    /// Clears the request intent, stops the music and returns to the stage select.
    /// </summary>
    private void GotoSelectScene()
    {
        SoundManager.instance.StopBGM(1.0f);

        IntentManager.instance.removeIntent(IntentManager.INTENT_REQUEST_SCENE);

        FadeManager.instance.sceneFadeOutOptional_ = true;
        FadeManager.instance.LoadLevel("HuntingStageSelectScene");
    }

    /// <summary>
    /// Passes the endless result stored by EndlessDungeonEndConnectFinish to the endless result
    /// scene.
    /// </summary>
    private void GotoEndlessDungeonResultScene()
    {
        SoundManager.instance.StopBGM(1.0f);

        IntentManager.Intent intent = new IntentManager.Intent();
        intent.putObject(CmpHuntingEndlessResultSceneMain.INTENT_TAG_NEED_DATA, endlessResultNeedData_);
        IntentManager.instance.putIntent(IntentManager.INTENT_REQUEST_SCENE, intent);

        FadeManager.instance.sceneFadeOutOptional_ = true;
        FadeManager.instance.LoadLevel("HuntingEndlessResultScene");
    }

    #region START DATA
    /// <summary>
    /// Converts a start, continue or floor reply into HuntingNeedData over many frames and passes
    /// it to _callback with true. Master tables come first and are linked by id. Then come stage,
    /// enemies, units, friend, abilities, deck info and digests, bonus, title, state, the three
    /// decrypted save strings and the scenario. For endless stages it also sets flags in
    /// endlessDungeonParam5_ when stats or abilities fall outside fixed limits.
    /// </summary>
    public static IEnumerator StartConnectResult(API.Response _res, Action<bool, StoryData, HuntingNeedData> _callback)
    {
        HuntingNeedData huntNeedData = new HuntingNeedData();
        yield return 0;

        AddEffectData.Load(false);
        yield return 0;

        // Each yield return 0 spreads the parsing across frames.
        Dictionary<int, AddEffectData[]> addEffectList = GetAddEffectData(_res.json_.GetJson("add_effect_list"));
        yield return 0;

        Dictionary<int, PassiveTriggerData> passiveTriggerList = GetPassiveTriggerData(_res.json_.GetJson("passive_trigger_list"));
        yield return 0;

        Dictionary<int, MasterUnitActionData> unitActionList = GetMasterUnitActionData(_res.json_.GetJsonArray("party_ability_list"), false);
        yield return 0;

        // 装備
        Dictionary<int, MasterFitmentData> fitmentList = GetFitmentData(_res.json_.GetJsonArray("equip_list"));
        // Equipment, party actions and enemy actions get their add-effect arrays by addEffectId_;
        // an id without an entry leaves addEffect_ unset.
        foreach (KeyValuePair<int, MasterFitmentData> pair in fitmentList)
        {
            MasterFitmentData master = pair.Value;
            if (master == null)
            {
                continue;
            }
            if (addEffectList != null && addEffectList.ContainsKey(master.addEffectId_))
            {
                master.addEffect_ = addEffectList[master.addEffectId_];
            }
        }
        huntNeedData.needFitmentList_ = fitmentList;
        yield return 0;

        foreach (KeyValuePair<int, MasterUnitActionData> pair in unitActionList)
        {
            MasterUnitActionData master = pair.Value;
            if (master == null)
            {
                continue;
            }
            if (addEffectList.ContainsKey(master.addEffectId_))
            {
                master.addEffect_ = addEffectList[master.addEffectId_];
            }
        }
        yield return 0;

        Dictionary<int, MasterUnitActionData> enemyActionList = GetMasterUnitActionData(_res.json_.GetJsonArray("enemy_ability_list"), true);
        yield return 0;

        foreach (KeyValuePair<int, MasterUnitActionData> pair in enemyActionList)
        {
            MasterUnitActionData master = pair.Value;
            if (master == null)
            {
                continue;
            }
            if (addEffectList.ContainsKey(master.addEffectId_))
            {
                master.addEffect_ = addEffectList[master.addEffectId_];
            }
        }
        yield return 0;

        // ステージ
        if (_res.json_.IsKey("hunting_map"))
        {
            // A hunting_map reply is a regular hunt, with stage and area taken from the parsed
            // map.
            huntNeedData.isEndlessDungeon_ = false;
            ParserHuntingStage parserStage = new ParserHuntingStage(_res.json_.GetJson("hunting_map"), true);
            huntNeedData.parserStage_ = parserStage;
            huntNeedData.stageData_ = new HuntingStage.SubHuntStage(parserStage.stageId_);
            huntNeedData.areaData_ = new HuntingStage.SubHuntArea(parserStage.areaId_);
        }
        else if (_res.json_.IsKey("stage_data"))
        {
            // stage_data marks an endless stage built for the five-floor block containing
            // next_floor_index: floor 7 gives (7 - 1) / 5 * 5 = 5 as the block's first floor
            // index. Without either key the stage stays unset and only an error is logged.
            huntNeedData.isEndlessDungeon_ = true;
            huntNeedData.floorIndex_ = _res.json_.GetInt("next_floor_index");
            int firstFloorIndex = (huntNeedData.floorIndex_ - 1) / 5 * 5;
            EndlessDungeonStage endlessStage = EndlessDungeonStage.CreateStage(_res.json_.GetJson("stage_data"), firstFloorIndex);
            huntNeedData.parserStage_ = endlessStage;
            huntNeedData.stageData_ = new HuntingStage.SubHuntStage();
            huntNeedData.areaData_ = new HuntingStage.SubHuntArea();
        }
        else
        {
            TraceLogUtility.ErrorLog("Error! Not Found. \"hunting_map\" , \"stage_data\"");
        }
        yield return 0;

        // 敵
        if (huntNeedData.isEndlessDungeon_)
        {
            // Endless enemies are keyed by endlessDataId_ and regular ones by id_, and each wave's
            // enemies get their master and actions from those tables.
            Dictionary<string, MasterEnemyData> masterEnemyList = SetEndlessMasterEnemyData(_res.json_.GetJsonArray("hunt_enemy_list"));
            foreach (ParserHuntingStage.Wave wave in huntNeedData.parserStage_.waveInfo_.wave_)
            {
                if (wave == null)
                {
                    continue;
                }
                foreach (ParserHuntingStage.Enemy enemy in wave.enemyList_)
                {
                    if (masterEnemyList.ContainsKey(enemy.endlessDataId_))
                    {
                        enemy.master_ = masterEnemyList[enemy.endlessDataId_];
                        enemy.master_.SetActionMaster(enemyActionList);
                    }
                }
            }

            // Compares each listed enemy's parsed stats with the raw reply values. HP at or below
            // 1, another stat at or below 0, or any mismatch sets the ParameterStrangenessEnemy
            // flag, and the scan stops at the first hit.
            bool check = false;
            if (masterEnemyList != null && _res.json_.GetJsonArray("hunt_enemy_list") != null)
            {
                foreach (JsonData enemyJson in _res.json_.GetJsonArray("hunt_enemy_list"))
                {
                    if (enemyJson == null)
                    {
                        continue;
                    }
                    string endlessDungeonEnemyId = MasterEnemyData.CreateEndlessDataId(enemyJson);
                    if (!masterEnemyList.ContainsKey(endlessDungeonEnemyId))
                    {
                        continue;
                    }
                    MasterEnemyData enemyMaster = masterEnemyList[endlessDungeonEnemyId];
                    if (enemyMaster == null)
                    {
                        continue;
                    }
                    int hp = enemyJson.GetInt("hp");
                    int atk = enemyJson.GetInt("attack");
                    int def = enemyJson.GetInt("defense");
                    int intell = enemyJson.GetInt("intelligence");
                    if (enemyMaster.hp_ <= 1 || enemyMaster.hp_ != hp)
                    {
                        check = true;
                    }
                    if (enemyMaster.atk_ <= 0 || enemyMaster.atk_ != atk)
                    {
                        check = true;
                    }
                    if (enemyMaster.def_ <= 0 || enemyMaster.def_ != def)
                    {
                        check = true;
                    }
                    if (enemyMaster.int_ <= 0 || enemyMaster.int_ != intell)
                    {
                        check = true;
                    }
                    if (check)
                    {
                        break;
                    }
                }
            }
            // The flag is written into a copy of param5, which is then stored back.
            int value = huntNeedData.endlessDungeonParam5_;
            HuntingGameManager.SetEndlessDungeonCheatValue(ref value, HuntingGameManager.EndlessCheatType.ParameterStrangenessEnemy, check);
            huntNeedData.endlessDungeonParam5_ = value;
        }
        else
        {
            Dictionary<int, MasterEnemyData> masterEnemyList = SetMasterEnemyData(_res.json_.GetJsonArray("hunt_enemy_list"));
            foreach (ParserHuntingStage.Wave wave in huntNeedData.parserStage_.waveInfo_.wave_)
            {
                if (wave == null)
                {
                    continue;
                }
                foreach (ParserHuntingStage.Enemy enemy in wave.enemyList_)
                {
                    if (masterEnemyList.ContainsKey(enemy.id_))
                    {
                        enemy.master_ = masterEnemyList[enemy.id_];
                        enemy.master_.SetActionMaster(enemyActionList);
                    }
                }
            }
        }

        // For endless stages, floor_data, when sent, is decrypted to restore each wave's pop table
        // and saved enemies. Without it, CreateEndlessDungeonEnemyPopData places enemies fresh. A
        // nonzero return only logs a warning.
        JsonData enemyPopJson = null;
        JsonData enemyList = null;
        if (huntNeedData.isEndlessDungeon_)
        {
            string floorData = _res.json_.GetString("floor_data");
            if (floorData != null)
            {
                string decodeStr = Encryptions.DecodeAES(floorData);
                if (!string.IsNullOrEmpty(decodeStr))
                {
                    JsonData floorJson = new JsonData();
                    floorJson.Parse(decodeStr);
                    enemyPopJson = floorJson.GetJson("enemy_pop_data");
                    enemyList = floorJson.GetJson("enemy_list");
                }
                TraceLogUtility.Log(">>>>>> decodeStr=" + decodeStr);
            }
        }
        int endlessEnemyPopCheck = CreateEndlessDungeonEnemyPopData(huntNeedData, enemyPopJson, enemyList);
        if (0 < endlessEnemyPopCheck)
        {
            TraceLogUtility.WarningLog("<CreateEndlessDungeonEnemyPopData> endlessEnemyPopCheck=" + endlessEnemyPopCheck);
        }
        yield return 0;

        // ユニット
        Dictionary<int, MasterUnitData> masterUnitList = SetMasterUnitData(_res.json_.GetJsonArray("unit_list"));
        // Endless replies carry a unit array per deck; regular replies carry one party. Either way
        // each unit gets its master and actions by unit id.
        if (huntNeedData.isEndlessDungeon_)
        {
            Dictionary<int, UnitData[]> unitsData = _res.ReadEndlessUnits();
            if (unitsData != null)
            {
                foreach (KeyValuePair<int, UnitData[]> pair in unitsData)
                {
                    if (pair.Value == null)
                    {
                        continue;
                    }
                    foreach (UnitData unit in pair.Value)
                    {
                        if (masterUnitList.ContainsKey(unit.unitId_))
                        {
                            unit.master_ = masterUnitList[unit.unitId_];
                            unit.master_.SetActionMaster(unitActionList);
                        }
                    }
                }
                huntNeedData.endlessUnitData_ = unitsData;
            }

            // check1 flags attack, defence, intelligence, evasion, hit or attribute values of 999
            // or more, and check2 flags HP of 9999 or more, across every unit master in the reply.
            bool check1 = false;
            bool check2 = false;
            foreach (KeyValuePair<int, MasterUnitData> pair in masterUnitList)
            {
                if (pair.Value == null)
                {
                    continue;
                }
                EndlessDungeonCheatCheck(ref check1, ref check2, pair.Value);
            }
            int cheatValue = huntNeedData.endlessDungeonParam5_;
            HuntingGameManager.SetEndlessDungeonCheatValue(ref cheatValue, HuntingGameManager.EndlessCheatType.ParameterStrangeness, check1);
            HuntingGameManager.SetEndlessDungeonCheatValue(ref cheatValue, HuntingGameManager.EndlessCheatType.HitpointStrangeness, check2);
            huntNeedData.endlessDungeonParam5_ = cheatValue;
        }
        else
        {
            UnitData[] unitData = _res.ReadUnits(true);
            if (unitData != null)
            {
                foreach (UnitData unit in unitData)
                {
                    if (masterUnitList.ContainsKey(unit.unitId_))
                    {
                        unit.master_ = masterUnitList[unit.unitId_];
                        unit.master_.SetActionMaster(unitActionList);
                    }
                }
                huntNeedData.unitData_ = unitData;
            }
        }
        yield return 0;

        // フレンド
        FriendlyTroops friendData = null;
        // A friend is built only when the reply has a non-null friend entry.
        if (_res.json_.IsKey("friend") && _res.json_.GetJson("friend") != null)
        {
            friendData = new FriendlyTroops(_res.json_.GetJson("friend"), true);
            if (masterUnitList.ContainsKey(friendData.unitId_))
            {
                friendData.master_ = masterUnitList[friendData.unitId_];
                friendData.master_.SetActionMaster(unitActionList);
            }
            // The friend's level comes from the mercenary list when the user is found there.
            HuntingStage.SubMercenaryItem item = MercenaryData.GetInstance().SearchItem(friendData.userId_);
            if (item != null)
            {
                friendData.userLv_ = item.mercenary_lv_;
            }
            // A friend with user id 0 is discarded after being built.
            if (friendData.userId_ == 0)
            {
                friendData = null;
            }
        }
        huntNeedData.friendData_ = friendData;
        yield return 0;

        // アビリティ
        int[] abilityList = _res.json_.GetIntArray("abilities");
        // abilities lists the equipped ability ids; ability_list holds their master data.
        Dictionary<int, MasterPartyAbilityData> masterAbilityList = SetMasterPartyAbilityData(_res.json_.GetJsonArray("ability_list"));
        yield return 0;

        // Each ability master is linked to its add effect and passive trigger by id.
        foreach (KeyValuePair<int, MasterPartyAbilityData> pair in masterAbilityList)
        {
            MasterPartyAbilityData master = pair.Value;
            if (master == null)
            {
                continue;
            }
            if (addEffectList.ContainsKey(master.addEffectId_))
            {
                master.addEffect_ = addEffectList[master.addEffectId_];
            }
            if (passiveTriggerList.ContainsKey(master.triggerId_))
            {
                master.trigger_ = passiveTriggerList[master.triggerId_];
            }
        }

        // Endless limits: attack-type abilities with power_ or charge_power_ at 99.99 or more, and
        // heals with power_ above 1 or power2_ at 9.99 or more, set AbilityStrangeness. Example: a
        // heal with power_ 1.0 and power2_ 5 passes; power_ 1.2 fails.
        if (huntNeedData.isEndlessDungeon_)
        {
            float paramMax = 99.99f;
            float healParamMax = 9.99f;
            float hpParamMax = 1f;

            bool check = false;
            if (masterAbilityList != null)
            {
                foreach (KeyValuePair<int, MasterPartyAbilityData> pair in masterAbilityList)
                {
                    MasterPartyAbilityData data = pair.Value;
                    if (data == null)
                    {
                        continue;
                    }
                    switch (data.type_)
                    {
                        case AbilityParam.ABILITY_TYPE.DEFENSE_IGNORED_ATTACK:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_HIT:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_ADD:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_EQUIP_IGNORED:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_DEFFENSE_IGNORED:
                        case AbilityParam.ABILITY_TYPE.ATTACK_ADD_DAMAGE:
                        case AbilityParam.ABILITY_TYPE.ATTACK:
                            if (paramMax <= data.power_ || paramMax <= data.charge_power_)
                            {
                                check = true;
                            }
                            break;
                        case AbilityParam.ABILITY_TYPE.HEAL_HP:
                        case AbilityParam.ABILITY_TYPE.HEAL_HP_PERCENTAGE:
                            if (hpParamMax < data.power_ || healParamMax <= data.power2_)
                            {
                                check = true;
                            }
                            break;
                    }
                }
            }
            int cheatValue = huntNeedData.endlessDungeonParam5_;
            HuntingGameManager.SetEndlessDungeonCheatValue(ref cheatValue, HuntingGameManager.EndlessCheatType.AbilityStrangeness, check);
            huntNeedData.endlessDungeonParam5_ = cheatValue;
            yield return 0;

            // Unit actions are checked the same way, without charge_power_, and set
            // UnitActionStrangeness.
            check = false;
            if (unitActionList != null)
            {
                foreach (KeyValuePair<int, MasterUnitActionData> pair in unitActionList)
                {
                    MasterUnitActionData data = pair.Value;
                    if (data == null)
                    {
                        continue;
                    }
                    switch (data.type_)
                    {
                        case AbilityParam.ABILITY_TYPE.DEFENSE_IGNORED_ATTACK:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_HIT:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_ADD:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_EQUIP_IGNORED:
                        case AbilityParam.ABILITY_TYPE.CRITICAL_DEFFENSE_IGNORED:
                        case AbilityParam.ABILITY_TYPE.ATTACK_ADD_DAMAGE:
                        case AbilityParam.ABILITY_TYPE.ATTACK:
                            if (paramMax <= data.power_)
                            {
                                check = true;
                            }
                            break;
                        case AbilityParam.ABILITY_TYPE.HEAL_HP:
                        case AbilityParam.ABILITY_TYPE.HEAL_HP_PERCENTAGE:
                            if (hpParamMax < data.power_ || healParamMax <= data.power2_)
                            {
                                check = true;
                            }
                            break;
                    }
                }
            }
            cheatValue = huntNeedData.endlessDungeonParam5_;
            HuntingGameManager.SetEndlessDungeonCheatValue(ref cheatValue, HuntingGameManager.EndlessCheatType.UnitActionStrangeness, check);
            huntNeedData.endlessDungeonParam5_ = cheatValue;
        }
        yield return 0;

        // Ten slots, each with its own AllInOnePartyAbilityData. A slot past the end of the ids
        // array, or whose id is not in the master table, keeps a null master.
        AllInOnePartyAbilityData[] abilities = new AllInOnePartyAbilityData[10];
        for (int i = 0; i < abilities.Length; i++)
        {
            abilities[i] = new AllInOnePartyAbilityData();
            if (abilityList == null || abilityList.Length <= i)
            {
                continue;
            }
            if (masterAbilityList.ContainsKey(abilityList[i]))
            {
                abilities[i].master_ = masterAbilityList[abilityList[i]];
            }
        }
        huntNeedData.abilityData_ = abilities;
        yield return 0;

        // wave_index is the start wave for hunts; endless runs derive the wave from the floor in
        // _Loading.
        huntNeedData.waveIndex_ = _res.json_.GetInt("wave_index");
        yield return 0;

        // deck_unit and deck_flag default to -1 when absent; _Loading then falls back to the first
        // deck.
        if (huntNeedData.isEndlessDungeon_)
        {
            if (_res.json_.IsKey("deck_unit"))
            {
                huntNeedData.deckIndex_ = _res.json_.GetInt("deck_unit");
            }
            else
            {
                huntNeedData.deckIndex_ = -1;
            }
            if (_res.json_.IsKey("deck_flag"))
            {
                huntNeedData.deckFlag_ = _res.json_.GetInt("deck_flag");
            }
            else
            {
                huntNeedData.deckFlag_ = -1;
            }
            huntNeedData.endlessDungeonCode_ = _res.json_.GetString("endless_dungeon_code");

            // Params 2 to 4 are SHA-256 digests of the serialised enemy list, units and unit list,
            // stored with the start data.
            if (_res.json_.IsKey("hunt_enemy_list"))
            {
                string strData = JsonData.CrateJsonArray(_res.json_.GetJsonArray("hunt_enemy_list"));
                huntNeedData.endlessDungeonParam2_ = CommonUtility.SHA256(strData);
            }
            if (_res.json_.IsKey("units"))
            {
                string strData = JsonData.CreateJson(_res.json_.GetJson("units").JsonValue);
                huntNeedData.endlessDungeonParam3_ = CommonUtility.SHA256(strData);
            }
            if (_res.json_.IsKey("unit_list"))
            {
                string strData = JsonData.CrateJsonArray(_res.json_.GetJsonArray("unit_list"));
                huntNeedData.endlessDungeonParam4_ = CommonUtility.SHA256(strData);
            }
        }

        // ボーナス
        huntNeedData.bonusList_ = _res.json_.GetIntArray("area_bonus");
        // Only the first bonus entry is used, and only when it lies in 0 to 3, the range cast to
        // BONUS_TYPE.
        if (huntNeedData.bonusList_ != null)
        {
            if (0 < huntNeedData.bonusList_.Length
             && 0 <= huntNeedData.bonusList_[0] && huntNeedData.bonusList_[0] <= 3)
            {
                huntNeedData.areaData_.bonus_type_ = (HuntingStage.BONUS_TYPE)huntNeedData.bonusList_[0];
            }
        }
        else
        {
            TraceLogUtility.Log("area bonus null!");
        }

        // The title status is later applied to the player unit in UpdateInit and after an endless
        // continue.
        if (_res.json_.IsKey("war_title"))
        {
            JsonData titleJson = _res.json_.GetJson("war_title");
            huntNeedData.titleStatus_ = new TitleStatusData(titleJson);
        }

        // A missing current_status gives INVALID, which _Loading treats as a fresh Play run.
        if (_res.json_.IsKey("current_status"))
        {
            int status = _res.json_.GetInt("current_status");
            huntNeedData.huntState_ = (UserDataManager.HuntingState)status;
        }
        else
        {
            huntNeedData.huntState_ = UserDataManager.HuntingState.INVALID;
        }

        // The save strings arrive AES-encrypted and are stored decrypted; _Loading parses them.
        string waveData = _res.json_.GetString("wave_data");
        if (!string.IsNullOrEmpty(waveData))
        {
            huntNeedData.waveData_ = Encryptions.DecodeAES(waveData);
        }
        string saveData = _res.json_.GetString("save_data");
        if (!string.IsNullOrEmpty(saveData))
        {
            huntNeedData.saveData_ = Encryptions.DecodeAES(saveData);
        }
        string floorDataStr = _res.json_.GetString("floor_data");
        if (!string.IsNullOrEmpty(floorDataStr))
        {
            huntNeedData.floorData_ = Encryptions.DecodeAES(floorDataStr);
        }

        // A scenario in the reply is passed to the callback as StoryData.
        StoryData storyData = null;
        if (_res.json_.IsKey("scenario"))
        {
            JsonData scenarioJson = _res.json_.GetJson("scenario");
            if (scenarioJson != null)
            {
                storyData = new StoryData(scenarioJson);
            }
        }

        // The callback runs at the very end, after every field is filled.
        if (_callback != null)
        {
            _callback(true, storyData, huntNeedData);
        }
    }

    /// <summary>
    /// Builds an id-keyed table and skips null entries; a duplicate id makes Dictionary.Add throw.
    /// </summary>
    private static Dictionary<int, MasterEnemyData> SetMasterEnemyData(JsonData[] _jsonMasterEnemyList)
    {
        Dictionary<int, MasterEnemyData> masterList = new Dictionary<int, MasterEnemyData>();
        if (_jsonMasterEnemyList != null)
        {
            foreach (JsonData json in _jsonMasterEnemyList)
            {
                if (json == null)
                {
                    continue;
                }
                MasterEnemyData master = new MasterEnemyData(json);
                masterList.Add(master.id_, master);
            }
        }
        return masterList;
    }

    /// <summary>
    /// Keyed by endlessDataId_ with the indexer, so a later entry with the same id replaces the
    /// earlier one.
    /// </summary>
    private static Dictionary<string, MasterEnemyData> SetEndlessMasterEnemyData(JsonData[] _jsonMasterEnemyList)
    {
        Dictionary<string, MasterEnemyData> masterList = new Dictionary<string, MasterEnemyData>();
        if (_jsonMasterEnemyList != null)
        {
            foreach (JsonData json in _jsonMasterEnemyList)
            {
                if (json == null)
                {
                    continue;
                }
                MasterEnemyData master = new MasterEnemyData(json);
                masterList[master.endlessDataId_] = master;
            }
        }
        return masterList;
    }

    /// <summary>
    /// Unit masters keyed by id, with null entries skipped.
    /// </summary>
    private static Dictionary<int, MasterUnitData> SetMasterUnitData(JsonData[] _jsonMasterUnitList)
    {
        Dictionary<int, MasterUnitData> masterList = new Dictionary<int, MasterUnitData>();
        if (_jsonMasterUnitList != null)
        {
            foreach (JsonData json in _jsonMasterUnitList)
            {
                if (json == null)
                {
                    continue;
                }
                MasterUnitData master = new MasterUnitData(json, true);
                masterList.Add(master.id_, master);
            }
        }
        return masterList;
    }

    private static Dictionary<int, MasterPartyAbilityData> SetMasterPartyAbilityData(JsonData[] _jsonMasterAbilityList)
    {
        Dictionary<int, MasterPartyAbilityData> masterList = new Dictionary<int, MasterPartyAbilityData>();
        if (_jsonMasterAbilityList != null)
        {
            foreach (JsonData json in _jsonMasterAbilityList)
            {
                if (json == null)
                {
                    continue;
                }
                MasterPartyAbilityData master = new MasterPartyAbilityData(json, true);
                masterList.Add(master.id_, master);
            }
        }
        return masterList;
    }

    private static Dictionary<int, MasterUnitActionData> GetMasterUnitActionData(JsonData[] _jsonMasterActionList, bool _isEnemy = false)
    {
        Dictionary<int, MasterUnitActionData> masterList = new Dictionary<int, MasterUnitActionData>();
        if (_jsonMasterActionList != null)
        {
            foreach (JsonData json in _jsonMasterActionList)
            {
                if (json == null)
                {
                    continue;
                }
                MasterUnitActionData master = new MasterUnitActionData(json, !_isEnemy, true);
                masterList.Add(master.id_, master);
            }
        }
        return masterList;
    }

    /// <summary>
    /// A missing section yields an empty table instead of null.
    /// </summary>
    private static Dictionary<int, AddEffectData[]> GetAddEffectData(JsonData _jsonAddEffect)
    {
        Dictionary<int, AddEffectData[]> addEffectList = null;
        if (_jsonAddEffect != null)
        {
            addEffectList = AddEffectData.SetMaster(_jsonAddEffect);
        }
        else
        {
            addEffectList = new Dictionary<int, AddEffectData[]>();
        }
        return addEffectList;
    }

    /// <summary>
    /// A missing section yields an empty table instead of null.
    /// </summary>
    private static Dictionary<int, PassiveTriggerData> GetPassiveTriggerData(JsonData _jsonPassiveTrigger)
    {
        Dictionary<int, PassiveTriggerData> triggerList = null;
        if (_jsonPassiveTrigger != null)
        {
            triggerList = PassiveTriggerData.SetMaster(_jsonPassiveTrigger);
        }
        else
        {
            triggerList = new Dictionary<int, PassiveTriggerData>();
        }
        return triggerList;
    }

    /// <summary>
    /// Equipment masters keyed by id, with null entries skipped.
    /// </summary>
    private static Dictionary<int, MasterFitmentData> GetFitmentData(JsonData[] _jsonFitment)
    {
        Dictionary<int, MasterFitmentData> fitmentList = new Dictionary<int, MasterFitmentData>();
        if (_jsonFitment != null)
        {
            foreach (JsonData json in _jsonFitment)
            {
                if (json == null)
                {
                    continue;
                }
                MasterFitmentData master = new MasterFitmentData(json);
                fitmentList.Add(master.id_, master);
            }
        }
        return fitmentList;
    }

    /// <summary>
    /// Each stat is stored as a two-value array; an array of another length is not checked.
    /// Example: base_atk_ {500, 1200} sets _check1 because 1200 is at least 999. The flags are only
    /// ever set here, so one out-of-range unit marks the whole reply.
    /// </summary>
    private static void EndlessDungeonCheatCheck(ref bool _check1, ref bool _check2, MasterUnitData _masterData)
    {
        int hpMax = 9999;
        if (_masterData.base_hp_.Length == 2)
        {
            if (hpMax <= _masterData.base_hp_[0] || hpMax <= _masterData.base_hp_[1])
            {
                _check2 = true;
            }
        }

        int paramMax = 999;
        if (_masterData.base_atk_.Length == 2)
        {
            if (paramMax <= _masterData.base_atk_[0] || paramMax <= _masterData.base_atk_[1])
            {
                _check1 = true;
            }
        }
        if (_masterData.base_def_.Length == 2)
        {
            if (paramMax <= _masterData.base_def_[0] || paramMax <= _masterData.base_def_[1])
            {
                _check1 = true;
            }
        }
        if (_masterData.base_int_.Length == 2)
        {
            if (paramMax <= _masterData.base_int_[0] || paramMax <= _masterData.base_int_[1])
            {
                _check1 = true;
            }
        }
        if (_masterData.base_eva_.Length == 2)
        {
            if (paramMax <= _masterData.base_eva_[0] || paramMax <= _masterData.base_eva_[1])
            {
                _check1 = true;
            }
        }
        if (_masterData.base_hit_.Length == 2)
        {
            if (paramMax <= _masterData.base_hit_[0] || paramMax <= _masterData.base_hit_[1])
            {
                _check1 = true;
            }
        }
        // Any attribute defence at 999 or more also sets _check1.
        foreach (KeyValuePair<UnitParam.ATTRIBUTE, int> pair in _masterData.attribute_def_)
        {
            if (paramMax <= pair.Value)
            {
                _check1 = true;
            }
        }
    }

    /// <summary>
    /// For each wave of an endless stage it makes sure there is a pop table, then places each
    /// enemy. With a saved enemy list, an enemy whose temp id and rank match a saved one gets its
    /// saved position, HP and timer. Any other enemy is placed fresh, and the result becomes 1.
    /// Without a saved list every enemy is placed fresh.
    /// </summary>
    private static int CreateEndlessDungeonEnemyPopData(HuntingNeedData _huntNeedData, JsonData _enemyPopJson, JsonData _enemyListJson)
    {
        int result = 0;
        if (_huntNeedData != null && _huntNeedData.parserStage_ != null && _huntNeedData.parserStage_ is EndlessDungeonStage)
        {
            EndlessDungeonStage stage = (EndlessDungeonStage)_huntNeedData.parserStage_;
            if (stage.waveInfo_ != null)
            {
                // First floor of the current five-floor block: floor 12 gives (12 - 1) / 5 * 5 =
                // 10.
                int firstFloorIndex = (_huntNeedData.floorIndex_ - 1) / 5 * 5;
                for (int waveIndex = 0; waveIndex < stage.waveInfo_.wave_.Length; waveIndex++)
                {
                    ParserHuntingStage.Wave wave = stage.waveInfo_.wave_[waveIndex];
                    if (wave == null)
                    {
                        continue;
                    }

                    // 出現テーブル
                    EndlessDungeonFloor floorTable = wave.floorData_;
                    // A wave without a pop table gets a random one, or the one saved for this wave
                    // index, before placement.
                    if (floorTable == null)
                    {
                        if (_enemyPopJson == null)
                        {
                            floorTable = EndlessDungeonFloor.GetRandomFloorData();
                        }
                        else
                        {
                            floorTable = EndlessDungeonFloor.GetSaveDataForFloorData(_enemyPopJson.GetInt(waveIndex.ToString()));
                        }
                        EndlessDungeonStage.SetFloorData(stage, waveIndex, floorTable, ref wave);
                        floorTable = wave.floorData_;
                    }

                    int squareWidth = stage.mainInfo_.squares_.width_;
                    int squareHeight = stage.mainInfo_.squares_.height_;
                    // A fresh occupancy grid per wave: 0 means free; otherwise the cell holds the
                    // temp id of the enemy there.
                    int[,] squares = new int[squareWidth, squareHeight];

                    // 保存された敵
                    Dictionary<int, ParserHuntingStage.Enemy> savedEnemyTable = null;
                    if (_enemyListJson != null)
                    {
                        JsonData[] savedEnemyArray = _enemyListJson.GetJsonArray(waveIndex.ToString());
                        savedEnemyTable = new Dictionary<int, ParserHuntingStage.Enemy>();
                        if (savedEnemyArray != null)
                        {
                            foreach (JsonData enemyJson in savedEnemyArray)
                            {
                                ParserHuntingStage.Enemy savedEnemy = new ParserHuntingStage.Enemy();
                                savedEnemy.SetValues(enemyJson);
                                // Rank 1 marks a boss when rebuilding the saved enemy's endless
                                // id. The floor passed is firstFloorIndex + waveIndex + 1, so wave
                                // index 2 of the block starting at 10 is floor 13.
                                int isBoss = savedEnemy.rank_ == 1 ? 1 : 0;
                                savedEnemy.endlessDataId_ = MasterEnemyData.CreateEndlessDungeonDataID(firstFloorIndex + waveIndex + 1, savedEnemy.id_, isBoss);
                                savedEnemyTable[savedEnemy.temp_id_] = savedEnemy;
                            }
                        }
                    }

                    for (int enemyIndex = 0; enemyIndex < wave.enemyList_.Length; enemyIndex++)
                    {
                        ParserHuntingStage.Enemy enemy = wave.enemyList_[enemyIndex];
                        if (enemy == null)
                        {
                            continue;
                        }
                        if (savedEnemyTable != null)
                        {
                            int tempId = enemy.temp_id_;
                            // Saved state applies only when temp id and rank both match.
                            if (savedEnemyTable.ContainsKey(tempId) && savedEnemyTable[tempId].rank_ == enemy.rank_)
                            {
                                ParserHuntingStage.Enemy savedEnemy = savedEnemyTable[tempId];
                                if (enemy.pos_ == null)
                                {
                                    enemy.pos_ = new ParserHuntingStage.Position();
                                }
                                enemy.pos_.x_ = savedEnemy.pos_.x_;
                                enemy.pos_.y_ = savedEnemy.pos_.y_;
                                enemy.hp_ = savedEnemy.hp_;
                                enemy.timer_ = savedEnemy.timer_;
                            }
                            else
                            {
                                SetEndlessDungeonEnemyPos(floorTable, squares, ref wave.enemyList_[enemyIndex], stage, waveIndex);
                                // A saved list that lacks this enemy is reported by returning 1.
                                result = 1;
                            }
                        }
                        else
                        {
                            SetEndlessDungeonEnemyPos(floorTable, squares, ref wave.enemyList_[enemyIndex], stage, waveIndex);
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Searches for a square for one enemy. It draws random candidates from the pop table for the
    /// enemy's rank, skipping squares that are off the grid, occupied, or next to the party area.
    /// When candidates run out it moves to the next rank's table, then the wave's random pop
    /// squares, then a last random pick. After 1500 tries it takes any random pop square.
    /// </summary>
    private static void SetEndlessDungeonEnemyPos(EndlessDungeonFloor _floorTable, int[,] _squares, ref ParserHuntingStage.Enemy _enemy, EndlessDungeonStage _stage, int _waveIndex)
    {
        // Without a table for the enemy's rank, the method returns and pos_ is left as it was.
        GroupRank groupRank = EndlessDungeonFloor.IntToGroupRank(_enemy.rank_);
        EnemyPopTable popTable = null;
        if (_floorTable.list_.ContainsKey(groupRank))
        {
            popTable = _floorTable.list_[groupRank];
        }
        if (popTable == null)
        {
            return;
        }

        int posX = 0;
        int posY = 0;
        int timer = 0;
        int[][] largeStayArea = CmpBattleUnitBase.LargeUnitStayArea;
        bool isSearching = true;
        int tryCount = 0;

        List<int> candidateList = new List<int>();
        foreach (int square in popTable.targetSquares_)
        {
            candidateList.Add(square);
        }

        bool isRandomArea = false;
        do
        {
            if (0 < candidateList.Count)
            {
                int pick = UnityEngine.Random.Range(0, candidateList.Count);
                EnemyPopTable.IntToSquareXy(candidateList[pick], ref posX, ref posY);
                // The party ring is the 3 by 3 block centred on areaPos_: for areaPos_ (4, 4),
                // squares with x from 3 to 5 and y from 3 to 5 are refused.
                if (0 <= posX && posX < _squares.GetLength(0)
                 && 0 <= posY && posY < _squares.GetLength(1)
                 && _squares[posX, posY] == 0)
                {
                    // パーティエリアの周囲は避ける
                    if (posX > _floorTable.areaPos_.x_ + 1 || posX < _floorTable.areaPos_.x_ - 1
                     || posY > _floorTable.areaPos_.y_ + 1 || posY < _floorTable.areaPos_.y_ - 1)
                    {
                        // Small enemies take one square. Large ones need every offset in
                        // LargeUnitStayArea to be in the table, free and outside the ring.
                        if (_enemy.master_.size_ == UnitParam.ENEMY_SIZE.S)
                        {
                            _squares[posX, posY] = _enemy.temp_id_;
                            isSearching = false;
                        }
                        else if (_enemy.master_.size_ == UnitParam.ENEMY_SIZE.L)
                        {
                            bool isPlaceable = true;
                            // Any footprint square off the grid or failing a test rejects the
                            // candidate; a fitting footprint is marked with the enemy's temp id.
                            for (int i = 0; i < largeStayArea.Length; i++)
                            {
                                int checkX = posX + largeStayArea[i][0];
                                int checkY = posY + largeStayArea[i][1];
                                if (0 <= checkX && checkX < _squares.GetLength(0)
                                 && 0 <= checkY && checkY < _squares.GetLength(1))
                                {
                                    int squareId = EnemyPopTable.SquareXyToInt(checkX, checkY);
                                    if (!popTable.targetSquares_.Contains(squareId)
                                     || _squares[checkX, checkY] != 0
                                     || (checkX <= _floorTable.areaPos_.x_ + 1 && checkX >= _floorTable.areaPos_.x_ - 1
                                      && checkY <= _floorTable.areaPos_.y_ + 1 && checkY >= _floorTable.areaPos_.y_ - 1))
                                    {
                                        isPlaceable = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    isPlaceable = false;
                                }
                            }

                            if (!isPlaceable)
                            {
                                isSearching = true;
                            }
                            else
                            {
                                for (int i = 0; i < largeStayArea.Length; i++)
                                {
                                    _squares[posX + largeStayArea[i][0], posY + largeStayArea[i][1]] = _enemy.temp_id_;
                                }
                                isSearching = false;
                            }
                        }
                    }
                }
                // Each drawn candidate is removed whether or not it fitted, so the list shrinks
                // until it is empty.
                candidateList.RemoveAt(pick);
            }
            else
            {
                // Ranks are walked upward by enum value. After the last rank, the wave's random
                // pop squares are loaded once (isRandomArea).
                int nextRank = (int)groupRank + 1;
                if (nextRank < CommonUtility.GetEnumLength<GroupRank>())
                {
                    groupRank = (GroupRank)nextRank;
                    if (_floorTable.list_.ContainsKey(groupRank))
                    {
                        popTable = _floorTable.list_[groupRank];
                        candidateList.Clear();
                        foreach (int square in popTable.targetSquares_)
                        {
                            candidateList.Add(square);
                        }
                    }
                    else
                    {
                        isSearching = false;
                    }
                }
                else if (!isRandomArea)
                {
                    candidateList.Clear();
                    if (_stage != null && _stage.randomPopSquares_[_waveIndex] != null)
                    {
                        foreach (int square in _stage.randomPopSquares_[_waveIndex])
                        {
                            candidateList.Add(square);
                        }
                    }
                    isRandomArea = true;
                }
                else
                {
                    // Last resort: a random pop square, with timer 5 when it is occupied. The loop
                    // repeats until the pick lies outside the party ring.
                    if (_stage != null && _stage.randomPopSquares_[_waveIndex] != null)
                    {
                        List<int> randomSquares = _stage.randomPopSquares_[_waveIndex];
                        int pick = UnityEngine.Random.Range(0, randomSquares.Count);
                        EnemyPopTable.IntToSquareXy(randomSquares[pick], ref posX, ref posY);
                        if (_squares[posX, posY] != 0)
                        {
                            timer = 5;
                        }
                    }
                    if (posX > _floorTable.areaPos_.x_ + 1 || posX < _floorTable.areaPos_.x_ - 1
                     || posY > _floorTable.areaPos_.y_ + 1 || posY < _floorTable.areaPos_.y_ - 1)
                    {
                        isSearching = false;
                    }
                }
            }

            tryCount++;
            // After 1500 tries, the search stops on a random pop square, again with timer 5 when
            // occupied.
            if (tryCount >= 1500 && isSearching)
            {
                if (_stage != null && _stage.randomPopSquares_[_waveIndex] != null)
                {
                    List<int> randomSquares = _stage.randomPopSquares_[_waveIndex];
                    int pick = UnityEngine.Random.Range(0, randomSquares.Count);
                    EnemyPopTable.IntToSquareXy(randomSquares[pick], ref posX, ref posY);
                    if (_squares[posX, posY] != 0)
                    {
                        timer = 5;
                    }
                }
                isSearching = false;
            }
        } while (isSearching);

        // The chosen square replaces any previous pos_. The timer stays 0 unless a fallback landed
        // on an occupied square.
        _enemy.pos_ = new ParserHuntingStage.Position();
        _enemy.pos_.x_ = posX;
        _enemy.pos_.y_ = posY;
        _enemy.timer_ = timer;
    }
    #endregion

    #region DEBUG METHOD
    /// <summary>
    /// Debug retire: stops gimmicks, units and player and enters End.
    /// </summary>
    public void OnClickButtonForRetire()
    {
        sceneState_ = SceneState.End;
        gimmickManager_.SetEnd();
        unitManager_.SetEnd();
        playerManager_.SetEnd();
    }

    /// <summary>
    /// Debug: forces the current wave to end as won, like UpdatePlaying's victory branch, and
    /// closes the menu.
    /// </summary>
    public void OnClickDebugWaveSkip()
    {
        if (huntType_ == HuntType.Hunting)
        {
            if (gimmickManager_.CheckCurrentLastWave())
            {
                StartCoroutine(_WaitAreaWin());
            }
            else
            {
                StartCoroutine(_WaitWaveClear());
            }
        }
        else if (huntType_ == HuntType.EndlessDungeon)
        {
            // Endless runs get an enemy score of 1 before the clear.
            HuntingGameManager.instance.EndlessDungeonEnemyScore = 1;
            StartCoroutine(_WaitWaveClear());
        }
        
        if (uiMenuWindow_ != null)
        {
            uiMenuWindow_.Close();
        }
        StopObject();

        sceneState_ = SceneState.End;
        if (cmpCameraScroll_)
        {
            cmpCameraScroll_.SetActive(false);
        }
    }

    /// <summary>
    /// Debug return to the stage select that leaves the intent in place.
    /// </summary>
    public void DebugClickBackButton()
    {
        FadeManager.instance.sceneFadeOutOptional_ = true;
        FadeManager.instance.LoadLevel("HuntingStageSelectScene");
    }

    /// <summary>
    /// Debug: forces sceneState_ to Start.
    /// </summary>
    public void DebugStartGamePlaying()
    {
        sceneState_ = SceneState.Start;
    }

    /// <summary>
    /// Debug: cycles the zoom Near, Middle, Far, then back to Near.
    /// </summary>
    public void DebugCameraAction()
    {
        if (cameraEffect_ == CameraEffect.Near)
        {
            cameraEffect_ = CameraEffect.Middle;
            cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Middle, true);
        }
        else if (cameraEffect_ == CameraEffect.Middle)
        {
            cameraEffect_ = CameraEffect.Far;
            cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Far, true);
        }
        else if (cameraEffect_ == CameraEffect.Far)
        {
            cameraEffect_ = CameraEffect.Near;
            cmpCameraZoomControl_.StartZoomAnimation(CameraZoomType.Near, true);
        }
    }

    /// <summary>
    /// Debug notice triggers. Each goes through the same notice callbacks as a real result,
    /// including the server reports.
    /// </summary>
    public void DebugWaveStart()
    {
        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Start);
        }
    }
    public void DebugWaveClear()
    {
        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Clear);
        }
    }
    public void DebugWaveWin()
    {
        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Win);
        }
    }
    public void DebugWaveDefeat()
    {
        if (cmpWaveNotice_)
        {
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Lose);
        }
    }
    public void DebugWaveTimeOver()
    {
        if (cmpWaveNotice_)
        {
            StopBGM();
            cmpWaveNotice_.RequestNotice(NoticeEffectType.Timeup);
        }
    }

    /// <summary>
    /// Debug: reloads HuntingScene through the fade manager.
    /// </summary>
    public void DebugRestartButton()
    {
        fadeManager_.sceneFadeOutOptional_ = true;
        fadeManager_.LoadLevel("HuntingScene");
    }

    /// <summary>
    /// Debug: jumps straight to the area-clear report.
    /// </summary>
    public void DebugResultButton()
    {
        sceneState_ = SceneState.ClearConnectSetup;
    }
    #endregion

    #region #LOAD
    /// <summary>
    /// Number of window prefabs loaded so far in _Loading; two are expected.
    /// </summary>
    private int loadingCount_ = 0;
    #endregion

    /// <summary>
    /// Normal and boss BGM labels indexed by HuntBgmType. They are filled in _Loading and refined
    /// by _LoadSound.
    /// </summary>
    private string[] huntBgmLabel_;
    /// <summary>
    /// Indexes into huntBgmLabel_ and into the track name arrays in _LoadSound: 0 for normal, 1 for
    /// boss.
    /// </summary>
    private enum HuntBgmType
    {
        Normal,
        Boss,
    }
}
