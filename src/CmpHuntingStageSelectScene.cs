/*
 * Runs the hunting stage selection screen, from the first server load to the hand-off into a hunt,
 * a delegated (auto) hunt or an endless dungeon run. The per-frame state machine in _Update starts
 * a chain of coroutines that fetch stage data, the mercenary list, area bonuses and user status,
 * then loads the windows and reaches Main. User picks arrive through window delegates and dialog
 * callbacks, and each pick fills in the shared huntNeedData_ (stage, area, party index, ability
 * index). Starting a hunt calls the server and then moves state_ to SetStamina. The stamina
 * payment callback then moves it to GotoHunt. GotoHunt passes data to the next scene through
 * IntentManager and loads that scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Dialog;
using API;
using Resources = UnityEngine.Resources;
using HuntingStage;

// 狩りステージ選択
public class CmpHuntingStageSelectScene : CmpBaseScene, DialogCallbackListener, AreaItemInterface
{
	// インテント用タグ
	public static readonly string INTENT_TAG_STAGE_TYPE = "Hunt_Stage_Type";
	/// <summary>
	/// The intent key under which SetData_HuntingScene stores the HuntingNeedData for the hunting
	/// scene.
	/// </summary>
	public static readonly string INTENT_TAG_NEED_DATA = "Hunt_Need_Data";
	public static readonly string INTENT_TAG_DEBUG_MOVEMODE = "Debug_Move_Mode";
	public static readonly string INTENT_TAG_DEBUG_SPEED = "Debug_Speed";

	/// <summary>
	/// The resource path that _PartyUnitWindow loads asynchronously with Resources.LoadAsync and
	/// instantiates under partyWindowObject_.
	/// </summary>
	public static readonly string UnitPartyWindowPrefabPath = "Prefabs/UnitCustom/AllPartyUnit";
	/// <summary>
	/// The resource path that _AbilityWindow loads asynchronously and instantiates under
	/// abilityWindowObject_.
	/// </summary>
	public static readonly string AbilityWindownPrefabPath = "Prefabs/AbilityCustom/AbilityFormationAll";
	public CmpContentWindow cmpAreaWindow_;
	/// <summary>
	/// _StageWindowSetup indexes these windows as 0 = Story, 1 = Weekly and 2 = Limited, so the
	/// array needs at least three entries in that order.
	/// </summary>
	public CmpStageWindow[] cmpStageWindowList_;
	public CmpFriendWindow cmpFriendWindow_;

	public CmpEndlessDungeonWindow cmpEndlessDungeonWindow_;

	/// <summary>
	/// Set by OnToggleChange to the tab that was last switched on, and given to the area window as
	/// its parent.
	/// </summary>
	CmpStageWindow currentStageWindow_;
	public GameObject partyWindowObject_;
	public GameObject abilityWindowObject_;
	public GameObject viewObject_;
	public CmpAreaInfoWindow infoWindow_;

	public SpriteRenderer bgSpriteRenderer_;

	public UI2DSprite endlessDungeonGate_;

	public CmpEndlessDungeonNoticeWindow endlessDungeonNoticeWindow_;
	/// <summary>
	/// True while the endless dungeon window is shown. It sends the ability window's go button to
	/// EndlessHuntSetup instead of HuntSetup.
	/// </summary>
	bool isEndlessDungeon_ = false;

	// スタミナ周り
	public CmpUIStamina cmpStamina_;

	/// <summary>
	/// Created on the first ShowUserInfoWindow call and reused afterwards. Closing it moves it
	/// off-screen instead of destroying it.
	/// </summary>
	CmpUnitInfoWindow cmpUserInfoWindow_ = null;

	// 委任関連
	public CmpUIDialog cmpDelegationDialog_;
	DialogItem delegationDialog_;
	DialogItem notDelegationDialog_; // 委任不可能なエリア
	/// <summary>
	/// Set by the positive button of the delegation dialog. While it is true, OnAreaSelect is
	/// ignored, the party window's go button leads to DelegationSetup, and GotoHunt goes to the
	/// result scene.
	/// </summary>
	bool useDelegation_ = false;
	public GameObject dialogViewParent_;

	// ダイアログ
	DialogItem errorDialog_;
	DialogItem staminaErrorDialog_;
	DialogItem maxStaminaErrorDialog_;
	DialogItem playTimeErrorDialog_;
	/// <summary>
	/// Set when the positive button of the stamina-shortage dialog is pressed, and read in
	/// OnDismissDialog to decide whether to open the stamina charge dialog.
	/// </summary>
	bool useStaminaCharge_ = false;

	// ステート
	State state_ = State.ConnectSetup;
	FadeManager fadeManager_;
	/// <summary>
	/// The friend mercenary chosen in the friend window. Its id_ is sent as the friend id when a
	/// normal hunt starts.
	/// </summary>
	public HuntingStage.SubMercenaryItem selectMercenaryItem_;

	/// <summary>
	/// The area bonus windows returned by GetHuntBonusArea, which AreaBonusSetup matches to areas
	/// by areaId_.
	/// </summary>
	HuntAreaBonus[] areaBonusList_;

	GameObject allPartyUnitPrefab_;
	GameObject partyWindow_;
	CmpHuntingPartySceneMain cmpHuntPartyMain_;
	GameObject abilityPrefab_;
	GameObject abilityWindow_;
	CmpAbilityFormationSceneMain cmpAbilityMain_;

	/// <summary>
	/// OnStageSelect and the area handlers fill this in, and the party and ability windows add
	/// their indexes. After a successful hunt start it is replaced by the data built from the
	/// server reply.
	/// </summary>
	HuntingNeedData huntNeedData_;				// 狩り次のシーンに渡すためのデータ
	ResultNeedData resultNeedData_; // 結果次のシーンに渡すためのデータ

	/// <summary>
	/// A non-null value after hunt start makes SetData_HuntingScene go through the story scene
	/// before the hunting scene.
	/// </summary>
	StoryData storyData_;

	Sprite endlessBGSprite_;
	Sprite normalBGSprite_;

	EndlessNoticeAsset endlessNoticeAsset_;
	/// <summary>
	/// Set by LoadEndlessNotice when any endless stage is open now. OnClickEndlessDungeonGate uses
	/// it to choose between entering the dungeon and showing the notice window.
	/// </summary>
	bool isEndlessDungeonOpen_ = false;

	/// <summary>
	/// True when the scene was requested with the Dungeon stage type. It makes the endless window
	/// open straight after setup and changes the fade and error paths. _ChangeBGSprite clears it
	/// after its first run.
	/// </summary>
	bool isFirstEndlessDungeon_ = false;
	/// <summary>
	/// The tab to show first. It defaults to Story when no intent carries a stage type.
	/// </summary>
	HuntingStage.STAGE_TYPE requestStageType_ = HuntingStage.STAGE_TYPE.Story;

	/// <summary>
	/// Releases every window and data reference and destroys the dialogs this scene created. It
	/// also clears the mercenary singleton and frees everything loaded under the HuntingStage
	/// resource category.
	/// </summary>
	public override void _OnDestroy()
	{
		// Windowを削除

		if(cmpStageWindowList_ != null)
		{
			for(int index = 0; index < cmpStageWindowList_.Length; index++)
			{
				cmpStageWindowList_[index] = null;
			}
			cmpStageWindowList_ = null;
		}

		currentStageWindow_ = null;

		fadeManager_ = null;


		cmpAreaWindow_ = null;

		cmpFriendWindow_ = null;

		cmpEndlessDungeonWindow_ = null;

		allPartyUnitPrefab_ = null;

		partyWindow_ = null;

		cmpHuntPartyMain_ = null;

		partyWindowObject_ = null;

		abilityPrefab_ = null;

		abilityWindow_ = null;

		cmpAbilityMain_ = null;

		abilityWindowObject_ = null;

		viewObject_ = null;

		cmpDelegationDialog_ = null;

		if (delegationDialog_ != null) {
			delegationDialog_.Destroy ();
			delegationDialog_ = null;
		}

		if (notDelegationDialog_ != null) {
			notDelegationDialog_.Destroy ();
			notDelegationDialog_ = null;
		}

		infoWindow_ = null;

		dialogViewParent_ = null;



		if(errorDialog_ != null)
		{
			errorDialog_.Destroy();
			errorDialog_ = null;
		}

		if(staminaErrorDialog_ != null)
		{
			staminaErrorDialog_.Destroy();
			staminaErrorDialog_ = null;
		}

		if(maxStaminaErrorDialog_ != null)
		{
			maxStaminaErrorDialog_.Destroy();
			maxStaminaErrorDialog_ = null;
		}

		if(playTimeErrorDialog_ != null)
		{
			playTimeErrorDialog_.Destroy();
			playTimeErrorDialog_ = null;
		}

		bgSpriteRenderer_ = null;

		endlessDungeonGate_ = null;
		endlessDungeonNoticeWindow_ = null;

		cmpStamina_ = null;

		endlessBGSprite_ = null;
		normalBGSprite_ = null;

		storyData_ = null;

		selectMercenaryItem_ = null;

		if(areaBonusList_ != null) {
			for(int index = 0; index < areaBonusList_.Length; index++) {
				areaBonusList_[index] = null;
			}
			areaBonusList_ = null;
		}

		{
			MercenaryData mer = MercenaryData.GetInstance();
			// The mercenary list lives in a singleton, so it is cleared here so that the next
			// visit parses a fresh list from GetMercenaryList.
			mer.Clear();
		}

		if(endlessNoticeAsset_ != null) {
			endlessNoticeAsset_.Clear();
			endlessNoticeAsset_ = null;
		}

		if(Singleton<ResourceLoader>.instance != null)
		{
			// Frees the background sprites and the user info window prefab, which were loaded
			// under this category.
			Singleton<ResourceLoader>.instance.ResourceDestroy(RCATEGORY.HuntingStage);
		}
	}

	/// <summary>
	/// Both the scene fade-out and the simple fade-out end in OnSceneFadeOutFinish, so every
	/// completed fade-out refreshes the friend list. OnClickEndlessDungeonGate later removes the
	/// simple fade-out callback.
	/// </summary>
	public override void _Awake()
	{
		fadeManager_ = Singleton<FadeManager>.instance;
		fadeManager_.SetDelegateSceneFadeOut(OnSceneFadeOutFinish);
		fadeManager_.SetDelegateSimpleFadeOut(OnSceneFadeOutFinish);

		huntNeedData_ = new HuntingNeedData();
	}

	/// <summary>
	/// Wires the window callbacks and hides the area, friend and endless windows until setup ends.
	/// It then reads the requested tab from the scene intent and puts the state machine at
	/// ConnectSetup.
	/// </summary>
	public override void _Start()
	{
		// 開始処理
		if(cmpAreaWindow_)
		{
			cmpAreaWindow_.areaSelectDelegate_ = OnAreaSelect;
			cmpAreaWindow_.SetVisible(false);
			cmpAreaWindow_.clickInterface_ = this;
		}

		if(cmpFriendWindow_)
		{
			cmpFriendWindow_.friendSelectDelegate_ = OnFriendSelect;
			cmpFriendWindow_.friendInfotDelegate_ = OnFriendInfo;
			cmpFriendWindow_.closeBackDelegate_ = OnFirendCloseBack;
			cmpFriendWindow_.SetVisible(false);
		}

		if(cmpEndlessDungeonWindow_)
		{
			cmpEndlessDungeonWindow_.challengeDelegate_ = OnEndlessDungeonChallenge;
			cmpEndlessDungeonWindow_.closeBackDelegate_ = OnEndlessDungeonCloseBack;
			cmpEndlessDungeonWindow_.SetVisible(false);
		}

		if(cmpDelegationDialog_) {
			// The delegation dialog is built once from the scene's own dialog component, with this
			// scene as its listener; OnClickDialog and OnDismissDialog match it by id_.
			delegationDialog_ = DialogManager.CustomDialog(cmpDelegationDialog_, this);
		}

		if(cmpStamina_) {
			cmpStamina_.paymentDelegate_ = OnPaymentStaminaFinish;
			cmpStamina_.staminaAddDelegate_ = OnStaminaAddClick;
		}

		{
			requestStageType_ = HuntingStage.STAGE_TYPE.Story;
			IntentManager.Intent intent1 = Singleton<IntentManager>.instance.getIntent(IntentManager.INTENT_REQUEST_SCENE);
			if(intent1 != null) {
				if(intent1.getObject(INTENT_TAG_STAGE_TYPE) != null) {
					requestStageType_ = (HuntingStage.STAGE_TYPE)((int)intent1.getObject(INTENT_TAG_STAGE_TYPE));
					// The intent is removed only when it carries a stage type; an intent without
					// that tag is left in place.
					Singleton<IntentManager>.instance.removeIntent(IntentManager.INTENT_REQUEST_SCENE);
				}
			}
		}

		if(endlessDungeonGate_ != null) {
			// The gate stays hidden until EndlessNoticeGateImageReadFinish gives it a sprite, so
			// it stays hidden if the notice asset fails to load.
			endlessDungeonGate_.enabled = false;
		}

		StartCoroutine(LoadEndlessNotice());


		state_ = State.ConnectSetup;
	}

	/// <summary>
	/// Decides whether the endless dungeon is open, then loads the gate images from the notice
	/// asset.
	/// </summary>
	IEnumerator LoadEndlessNotice()
	{
		yield return 0;

		EndlessNoticeAsset.ImageList openGateImageId = EndlessNoticeAsset.ImageList.dungeon_gate;
		isEndlessDungeonOpen_ = false;
		List<MasterHuntingStageData> endlessStageList = MasterHuntingStageData.GetHuntingStage (MasterHuntingStageData.StageType.EndlessDungeon);
		if (endlessStageList != null && 0 < endlessStageList.Count) {
			// The first stage whose open_ flag is set and whose date window contains the current
			// local time makes the dungeon open, and the loop stops there. A zero startDate_ or
			// endDate_ removes that bound; for example, startDate_ 0 with a future endDate_ counts
			// as open now.
			foreach (MasterHuntingStageData data in endlessStageList) {
				if (data == null) {
					continue;
				}
				if (!data.open_) {
					continue;
				}
				bool checkTime = true;
				// The Unix end time is converted and compared with DateTime.Now. A positive
				// CompareTo means now is past the end.
				if(0 < data.endDate_) {
					System.DateTime endTime = CommonUtility.UnixToDate(data.endDate_);
					System.DateTime nowTime = System.DateTime.Now;
					if(0 < nowTime.CompareTo(endTime)) {
						checkTime = false;
					}
				}
				if(0 < data.startDate_) {
					System.DateTime startTime = CommonUtility.UnixToDate(data.startDate_);
					System.DateTime nowTime = System.DateTime.Now;
					if(nowTime.CompareTo(startTime) < 0) {
						checkTime = false;
					}
				}

				if(checkTime) {
					// An open dungeon shows the dungeon_gate2 image on the gate; otherwise it
					// keeps dungeon_gate.
					openGateImageId = EndlessNoticeAsset.ImageList.dungeon_gate2;
					isEndlessDungeonOpen_ = true;
					break;
				}
			}
		}
		endlessStageList = null;

		EndlessNoticeAsset.Load (delegate(EndlessNoticeAsset _asset) {
			endlessNoticeAsset_ = _asset;

			// Both image reads run only when the asset loaded successfully: the first for the
			// field gate, the second (dungeon_gate3) for the return gate inside the endless
			// window.
			if(endlessNoticeAsset_ != null && endlessNoticeAsset_.isSuccess()) {
				StartCoroutine(endlessNoticeAsset_.ReadImage(openGateImageId, (_gateSprite) => 
				                                             { EndlessNoticeGateImageReadFinish(_gateSprite); }
				));

				StartCoroutine(endlessNoticeAsset_.ReadImage(EndlessNoticeAsset.ImageList.dungeon_gate3, (_gateSprite) => 
				                                             { EndlessNoticeReturnGateImageReadFinish(_gateSprite); }
				));
			}
		});
	}

	void EndlessNoticeGateImageReadFinish(Sprite _gateSprite)
	{
		if(endlessDungeonGate_ != null) {
			endlessDungeonGate_.sprite2D = _gateSprite;
			endlessDungeonGate_.enabled = true;
		}
	}

	void EndlessNoticeReturnGateImageReadFinish(Sprite _gateSprite)
	{
		if(cmpEndlessDungeonWindow_) {
			cmpEndlessDungeonWindow_.returnGateSprite_.sprite2D = _gateSprite;
		}
	}

	/// <summary>
	/// Loads the endless and normal backgrounds that _ChangeBGSprite switches between.
	/// </summary>
	IEnumerator _LoadEndlessBGSprite()
	{
		yield return 0;

		endlessBGSprite_ = Singleton<ResourceLoader>.instance.LoadSprite(RCATEGORY.HuntingStage, "Image/Sprite/back003dungeon");
		normalBGSprite_ = Singleton<ResourceLoader>.instance.LoadSprite(RCATEGORY.HuntingStage, "Image/Sprite/back003");

		yield return 0;
	}

	IEnumerator StartApiCoroutine()
	{
		yield return 0;
		// Starts the connection chain: stage data, then the mercenary list, then area bonuses,
		// then user status. Each step starts the next from its success callback.
		StartCoroutine(StartAPI_HuntingStage());
	}

	/*
	 * Hunting Stage
	 */
	IEnumerator StartAPI_HuntingStage()
	{
		TraceLogUtility.Log("CmpHuntingStageSelectScene#StartAPI_HuntingStage");

		yield return 0;

		ShowLoadingDialog();
		// If any step in the chain fails, the loading dialog is dismissed, FirstConnectErrorView
		// fades the screen in, and the error dialog's callback reloads this same scene.
		Singleton<API.Connector>.instance.GetHuntingStage(
		(_res) => {
			if (_res.isSuccess() == true) {
				HuntStageData data = HuntStageData.GetInstance ();
				data.Parse (_res.json_, false);

				// Stores the Story stage list in UserDataManager as well as in the HuntStageData
				// singleton.
				Singleton<UserDataManager>.instance.HuntStageData = data.GetHuntDataAll (HuntingStage.STAGE_TYPE.Story);
				StartCoroutine(StartAPI_MercenaryList());
			} else {
				DismissLoadingDialgog(null);
				StartCoroutine(FirstConnectErrorView());
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (_type) => {
					StartCoroutine(GotoHuntingSelectScene());
				}, false);
			}
		}
		);
	}

	IEnumerator StartAPI_MercenaryList()
	{
		yield return 0;

		ShowLoadingDialog();
		// On success the list is parsed into the MercenaryData singleton, which Load,
		// _MercenaryWindow and _OnDestroy all use.
		Singleton<API.Connector>.instance.GetMercenaryList(
		(_res) => {
			if (_res.isSuccess() == true) {
				MercenaryData data = MercenaryData.GetInstance ();
				data.Parse (_res.json_);
				StartCoroutine(StartAPI_Bonus());
			} else {
				DismissLoadingDialgog(null);
				StartCoroutine(FirstConnectErrorView());
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (_type) => {
					StartCoroutine(GotoHuntingSelectScene());
				}, false);
			}
		}
		);
	}
	IEnumerator StartAPI_Bonus()
	{
		yield return 0;

		ShowLoadingDialog();
		Singleton<API.Connector>.instance.GetHuntBonusArea(
		(_res) => {
			if (_res.isSuccess() == true) {
				// The bonus windows are kept until StartApiCoroutineFinish applies them to the
				// stage data.
				areaBonusList_ = _res.ReadHuntAreaBonus();

				StartCoroutine(UpdateStatusConnector());
			} else {
				DismissLoadingDialgog(null);
				StartCoroutine(FirstConnectErrorView());
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (_type) => {
					StartCoroutine(GotoHuntingSelectScene());
				}, false);
			}
		}
		);
	}

	IEnumerator UpdateStatusConnector()
	{
		yield return 0;

		ShowLoadingDialog();

		yield return 0;

		Singleton<API.Connector>.instance.GetUserStatus(
		(_res) => {
			if (_res.isSuccess() == true) {
				// The status is stored before StartApiCoroutineFinish, so the stamina values read
				// in Initialize are current.
				SetUserStatus (_res.ReadUserStatus ());

				StartCoroutine(StartApiCoroutineFinish());
			} else {
				DismissLoadingDialgog(null);
				StartCoroutine(FirstConnectErrorView());
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (_type) => {
					StartCoroutine(GotoHuntingSelectScene());
				}, false);
			}
		}
		, 0
		);
	}

	/// <summary>
	/// Shows the stamina bar and starts the fade-out with the stage view moved off-screen, so that
	/// only the error dialog is usable. Stamina recovery time is passed as 0 when stamina is
	/// already at or above its maximum.
	/// </summary>
	private IEnumerator FirstConnectErrorView()
	{
		yield return 0;

		if(cmpStamina_ != null) {
			int staminaMax = Singleton<UserDataManager>.instance.MaxStamina;
			int stamina = Singleton<UserDataManager>.instance.Stamina;
			cmpStamina_.SetStamina(staminaMax, stamina, (stamina >= staminaMax) ? 0 : GameUtils.TimeStamina, 300, 1);
		}
		SetViewObjectVisible(false);
		if(fadeManager_.type_ == FadeManager.Type.Scene) {
			fadeManager_.SceneFadeOutStart();
		} else {
			fadeManager_.FadeStart(FadeManager.Type.FadeOut);
		}
	}

	/// <summary>
	/// Reloads this scene, which restarts the whole connection chain from ConnectSetup.
	/// </summary>
	IEnumerator GotoHuntingSelectScene()
	{
		yield return 0;

		FadeManager fadeManager = Singleton<FadeManager>.instance;
		fadeManager.sceneFadeOutOptional_ = true;
		fadeManager.LoadLevel("HuntingStageSelectScene");
	}

	/// <summary>
	/// Applies area bonuses to the three tab types only; Dungeon stages get none. It then lets
	/// _Update move on to loading.
	/// </summary>
	IEnumerator StartApiCoroutineFinish()
	{
		yield return 0;

		AreaBonusSetup(HuntingStage.STAGE_TYPE.Story);
		AreaBonusSetup(HuntingStage.STAGE_TYPE.Weekly);
		AreaBonusSetup(HuntingStage.STAGE_TYPE.Limited);

		yield return 0;

		state_ = State.LoadSetup;
	}

	/// <summary>
	/// Writes bonus_type_ directly onto the area objects in the HuntStageData singleton, based on
	/// the local time of day at the moment of the call. Bonuses are not recomputed while the scene
	/// stays open.
	/// </summary>
	void AreaBonusSetup(HuntingStage.STAGE_TYPE _type)
	{
		if(areaBonusList_ == null) {
			return;
		}

		HuntStageData huntData = HuntStageData.GetInstance();
		List<HuntingStage.SubHuntStage> stageList = huntData.GetHuntDataAll(_type);
		if(stageList != null) {
			System.DateTime now = System.DateTime.Now;
			foreach(HuntingStage.SubHuntStage stage in stageList) {
				HuntingStage.SubHuntArea[] areaList = stage.area_;
				if(areaList != null) {
					foreach(HuntingStage.SubHuntArea area in areaList) {
						if(areaBonusList_ != null) {
							foreach(API.HuntAreaBonus bonus in areaBonusList_) {
								if(area.id_ == bonus.areaId_) {
									// The time of day in seconds since midnight; 14:30:05 gives
									// 14*3600 + 30*60 + 5 = 52205. Both ends of the bonus window
									// count, and when several bonuses match one area, the last one
									// in the list wins.
									int time2 = now.Hour * 60 * 60 + now.Minute * 60 + now.Second;
									if(bonus.startTime_ <= time2 && time2 <= bonus.endTime_) {
										area.bonus_type_ = (HuntingStage.BONUS_TYPE)bonus.bonusType_;
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Setup states do their work once and move to a waiting state (Connect, Load, Setting,
	/// HuntConnect and so on). Coroutine and server callbacks then move state_ forward.
	/// </summary>
	public override void _Update ()
	{
		switch(state_)
		{
		case State.ConnectSetup :
			// The loading dialog shown here stays up until LoadSetup dismisses it, or until an
			// error in the connection chain does.
			ShowLoadingDialog();
			StartCoroutine (StartApiCoroutine ());
			state_ = State.Connect;
			break;
		case State.Connect :
			break;
		case State.LoadSetup :
			DismissLoadingDialgog(null);
			LoadSetup ();
			state_ = State.Load;
			break;
		case State.Load :
			break;
		case State.Init :
			// The state is changed before Initialize so that Initialize runs only once, even
			// though its setup coroutine takes many frames.
			state_ = State.Setting;
			Initialize ();
			break;
		case State.Setting :
			break;
		case State.Main :
			break;
		case State.HuntSetup :
			StartCoroutine (HuntBeginConnection ());
			if(uiFooter_) {
				// The footer is disabled during any server start so that the user cannot leave the
				// scene in the middle of the request.
				uiFooter_.SetEnabledAll(false);
			}
			state_ = State.HuntConnect;
			break;
		case State.HuntConnect:
			break;
		case State.DelegationSetup :
			if(huntNeedData_ != null) {
				if(huntNeedData_.areaData_ != null) {
					// Only areas whose status is Complete can be delegated. Any other area gets
					// the refusal dialog, and its dismissal cancels delegation and returns to the
					// stage window.
					if(huntNeedData_.areaData_.status_ == STATUS.Complete)
					{
						StartCoroutine (_DelegationConnect ());
						if(uiFooter_) {
							uiFooter_.SetEnabledAll(false);
						}
					} else {
						// 「すべて完了しているエリア以外には委任できません」
						StartCoroutine(NotAllCompleteDelegationDialog());
					}
				}
			}
			// The state moves to DelegationConnect whichever branch ran.
			state_ = State.DelegationConnect;
			break;
		case State.DelegationConnect :
			break;
		case State.EndlessHuntSetup :
			StartCoroutine (EndlessHuntBeginConnection ());
			if(uiFooter_) {
				uiFooter_.SetEnabledAll(false);
			}
			state_ = State.EndlessHuntConnect;
			break;
		case State.EndlessHuntConnect:
			break;

		case State.SetStamina :
			// Stamina0_5 areas cost half, rounded up; a cost of 5 becomes CeilToInt(2.5) = 3. The
			// same rule is used in OnAreaSelect and OnClickAreaItemDelegation.
			int useStamina = huntNeedData_.areaData_.stamina_;
			if(huntNeedData_.areaData_.bonus_type_ == BONUS_TYPE.Stamina0_5) {
				useStamina = Mathf.CeilToInt((float)useStamina / 2f);
			}
			TraceLogUtility.Log("/////////////// huntNeedData_.areaData_.bonus_type_=" + huntNeedData_.areaData_.bonus_type_);

			if(cmpStamina_) {
				// Payment finishes through OnPaymentStaminaFinish, which sets GotoHunt.
				cmpStamina_.Payment(useStamina);
			}

			state_ = State.Stamina;
			break;

		case State.Stamina:
			break;

		case State.GotoHunt :
			// A delegated hunt goes straight to the result scene with resultNeedData_. Otherwise
			// the hunting scene, or the story scene first, gets huntNeedData_.
			if(useDelegation_)
			{
				SetData_ResultScene(huntNeedData_);
			}
			else
			{
				if(isEndlessDungeon_) {
					SetData_HuntingScene(huntNeedData_, isEndlessDungeon_);
				} else {
					SetData_HuntingScene(huntNeedData_);
				}
			}

			state_ = State.End;
			break;

		case State.End:
			break;
		}
	}
	/*
	 * Load
	 */
	IEnumerator Load()
	{
		// Loads in order: the stage window and content window resources, the friend units from the
		// mercenary singleton, the backgrounds, and then the dialog resources.
		yield return StartCoroutine(CmpStageWindow.Load());
		yield return StartCoroutine(CmpContentWindow.Load());
		if(cmpFriendWindow_)
		{
			MercenaryData mercenaryData = MercenaryData.GetInstance();
			yield return StartCoroutine(cmpFriendWindow_.LoadFriendUnit(mercenaryData.mercenaryList_));
		}
		yield return StartCoroutine(_LoadEndlessBGSprite());
		DialogManager.Load ();
	}

	/// <summary>
	/// Shows the stage view and stamina, then leaves the rest to _StageWindowSetup, which sets
	/// state_ to Main when it is done.
	/// </summary>
	void Initialize()
	{
		ShowStageWindow ();
		if(cmpStamina_) {
			int staminaMax = Singleton<UserDataManager>.instance.MaxStamina;
			int stamina = Singleton<UserDataManager>.instance.Stamina;
			cmpStamina_.SetStamina(staminaMax, stamina, (stamina >= staminaMax) ? 0 : GameUtils.TimeStamina, 300, 1);
		}
		SetViewObjectVisible(true);

		StartCoroutine(_StageWindowSetup());
	}

	IEnumerator _StageWindowSetup()
	{
		// typeList gives the stage type for each index of cmpStageWindowList_, so only three
		// windows are filled.
		HuntingStage.STAGE_TYPE[] typeList = new HuntingStage.STAGE_TYPE[] { HuntingStage.STAGE_TYPE.Story, HuntingStage.STAGE_TYPE.Weekly, HuntingStage.STAGE_TYPE.Limited };
		HuntStageData stageData = HuntStageData.GetInstance();
		CmpStageWindow firstWindow = cmpStageWindowList_[0];
		if(requestStageType_ == HuntingStage.STAGE_TYPE.Story) {
			firstWindow = cmpStageWindowList_[0];
		} else if(requestStageType_ == HuntingStage.STAGE_TYPE.Weekly) {
			firstWindow = cmpStageWindowList_[1];
		} else if(requestStageType_ == HuntingStage.STAGE_TYPE.Limited) {
			firstWindow = cmpStageWindowList_[2];
		}

		// A Dungeon request keeps the Story tab as the one shown and instead opens the endless
		// window once setup ends.
		if(requestStageType_ == HuntingStage.STAGE_TYPE.Dungeon) {
			isFirstEndlessDungeon_ = true;
		} else {
			isFirstEndlessDungeon_ = false;
		}

		yield return 0;
		for (int index = 0; index < cmpStageWindowList_.Length; index++) {
			CmpStageWindow cmp = cmpStageWindowList_[index];
			cmp.stageSelectDelegate_ = OnStageSelect;
			// Each window is switched on in turn so that it becomes active and its coroutines can
			// run while its stage list is built.
			cmp.myToggle_.value = true;

			// 一度アクティブにしないとコルーチンが回らない
			while (cmp.gameObject.activeSelf == false) {
				yield return 0;
			}
			List<HuntingStage.SubHuntStage> stageList = stageData.GetHuntDataAll (typeList [index]);

			Sort_Stage sortStage = new Sort_Stage();
			// The list is sorted in place, so the order in the HuntStageData singleton changes as
			// well.
			stageList.Sort (sortStage.Compare);

			cmp.SetStageItemList (stageList);
			// Waits until the window reports View, so that only one window builds its items at a
			// time.
			while (cmp.state_ != CmpStageWindow.State.View) {
				yield return 0;
			}

			cmp.areaWindow_ = cmpAreaWindow_;
		}

		if(cmpEndlessDungeonWindow_)
		{
			HuntingStage.SubHuntStage stage = null;

			List<HuntingStage.SubHuntStage> stageList = stageData.GetHuntDataAll (HuntingStage.STAGE_TYPE.Dungeon);
			if(stageList != null) {
				// The endless window is given only the first Dungeon stage.
				stage = stageList[0];
			}
			cmpEndlessDungeonWindow_.SetSubHuntingData(stage);
		}

		// 通常モードのウィンドウを表示する
		firstWindow.myToggle_.value = true;

		state_ = State.Main;

		if(fadeManager_ != null) {
			PlaySceneBGM(1f);
			// A Dungeon request enters the endless window directly, and the fade-out then comes
			// from _ChangeBGSprite. Otherwise the fade-out starts here.
			if(isFirstEndlessDungeon_ && requestStageType_ == HuntingStage.STAGE_TYPE.Dungeon) {
				StartCoroutine(FirstEndlessDungeonStage());
			} else if(fadeManager_.type_ == FadeManager.Type.Scene) {
				fadeManager_.SceneFadeOutStart();
			} else {
				fadeManager_.FadeStart(FadeManager.Type.FadeOut);
			}
		}
	}

	/// <summary>
	/// Fills the friend window from the mercenary singleton; it runs after every fade-out through
	/// OnSceneFadeOutFinish.
	/// </summary>
	IEnumerator _MercenaryWindow()
	{
		MercenaryData mercenaryData = MercenaryData.GetInstance();
		yield return 0;

		if(cmpFriendWindow_)
		{
			cmpFriendWindow_.SetFriendItemList(mercenaryData.mercenaryList_);
		}
	}

	/// <summary>
	/// Creates the party window from its prefab, parks it off-screen and hooks up its buttons.
	/// </summary>
	IEnumerator _PartyUnitWindow() 
	{
		yield return 0;
		ResourceRequest resReq = Resources.LoadAsync(UnitPartyWindowPrefabPath);
		while(!resReq.isDone) { yield return 0; }

		allPartyUnitPrefab_ = resReq.asset as GameObject;
		partyWindow_ = UnityEngine.Object.Instantiate(allPartyUnitPrefab_) as GameObject;
		if(partyWindowObject_ != null) {
			partyWindow_.transform.parent = partyWindowObject_.transform;
		}
		// スケールを初期化しておかないと、ずれる
		partyWindow_.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		partyWindow_.transform.localPosition = Vector3.zero;

		SetPartyWindowVisible(false);

		yield return 0;

		cmpHuntPartyMain_ = partyWindow_.GetComponent<CmpHuntingPartySceneMain>();

		yield return 0;

		// The go button stores the chosen party index. It uses cmpAbilityMain_, which
		// _AbilityWindow creates later in _LoadSetup, but the button can only be pressed after
		// setup has finished.
		cmpHuntPartyMain_.goButton_delegate_ = delegate(int _nowParty) {
			TraceLogUtility.Log("cmpHuntPartyMain_ ok");
			huntNeedData_.partyIndex_ = _nowParty;
			if(useDelegation_) {
				SetPartyWindowVisible(false);
				state_ = State.DelegationSetup;
			}
			else
			{
				if(cmpHuntPartyMain_ && cmpFriendWindow_) {
					string place = string.Empty;
					// The place name comes from the endless window's topic in the endless dungeon,
					// and from the friend window's topic otherwise.
					if(isEndlessDungeon_ && cmpEndlessDungeonWindow_) {
						place = cmpEndlessDungeonWindow_.baseTopicText_;
					} else {
						place = cmpFriendWindow_.baseTopicText_;
					}
					cmpAbilityMain_.SetPlaceName(place);
				}
				ShowAbilityWindow();
			}
		};

		// Going back always cancels delegation, so the next area click is handled as a normal
		// hunt.
		cmpHuntPartyMain_.backButton_delegate_ = delegate() {
			useDelegation_ = false;
			ShowStageWindow();
		};
	}

	/// <summary>
	/// Creates the ability window the same way as the party window, and hooks up its buttons.
	/// </summary>
	IEnumerator _AbilityWindow() 
	{
		yield return 0;
		ResourceRequest resReq = Resources.LoadAsync(AbilityWindownPrefabPath);
		while(!resReq.isDone) { yield return 0; }

		abilityPrefab_ = resReq.asset as GameObject;
		abilityWindow_ = UnityEngine.Object.Instantiate(abilityPrefab_) as GameObject;
		if(abilityWindowObject_ != null) {
			abilityWindow_.transform.parent = abilityWindowObject_.transform;
		}

		// スケールを初期化しておかないと、ずれる
		abilityWindow_.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		abilityWindow_.transform.localPosition = Vector3.zero;

		SetAbilityWindowVisible(false);

		yield return 0;

		cmpAbilityMain_ = abilityWindow_.GetComponent<CmpAbilityFormationSceneMain>();

		yield return 0;

		// The go button stores the ability index and chooses the normal or the endless hunt start,
		// which _Update runs on the next frame.
		cmpAbilityMain_.goButton_delegate_ = delegate(int _nowAbility) {
			TraceLogUtility.Log("cmpAbilityMain_ ok");

			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BUTTON_GO_HUNT), 1f);

			huntNeedData_.abilityIndex_ = _nowAbility;
			if(isEndlessDungeon_) {
				state_ = State.EndlessHuntSetup;
			} else {
				state_ = State.HuntSetup;
			}
		};

		cmpAbilityMain_.backButton_delegate_ = delegate() {
			ShowPartyWindow();
		};
	}

	/*
	 * 狩り
	 */
	IEnumerator HuntBeginConnection()
	{
		// ウィンドウ非表示
		SetAbilityWindowVisible(false);
		if(abilityWindowObject_) {
			abilityWindowObject_.SetActive(false);
		}

		yield return 0;

		StartCoroutine(_HuntBeginConnection ());
	}
	/// <summary>
	/// After a two-second wait, starts a normal hunt using the stage, area, friend, party and
	/// ability chosen so far. It needs stageData_, areaData_ and selectMercenaryItem_ to be set.
	/// </summary>
	IEnumerator _HuntBeginConnection()
	{
		ShowLoadingDialog ();
		yield return 0;

		yield return new WaitForSeconds(2.0f);

		int		stageId		= huntNeedData_.stageData_.id_;
		int		areaId		= huntNeedData_.areaData_.id_;
		int		friendId	= selectMercenaryItem_.id_;
		int		partyIndex	= huntNeedData_.partyIndex_;
		int		abilityIndex	= huntNeedData_.abilityIndex_;

		Singleton<Connector>.instance.StartHunting (
		(_res) => {
			if(_res.isSuccess() == true) {
				// StartConnectResult turns the reply into story data and new need data. The
				// stamina step begins only after the loading dialog has fully closed.
				StartCoroutine(CmpHuntingScene.StartConnectResult(_res, (_result, _story, _needData) => {
					storyData_ = _story;
					huntNeedData_ = _needData;

					DismissLoadingDialgog(delegate() {
						state_ = State.SetStamina;
					});
					}));
			} else {
				DismissLoadingDialgog(null);
				// Stamina shortage, a date that is out of range and a day-of-week error all return
				// the user to the ability window with a dialog, and put the state back to Main.
				// Any other error offers a retry, which reruns this coroutine.
				if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_HUNT_NOT_ENOUGH_STAMINA) {
					ShowAbilityWindow();
					ShowStaminaShortageDialog();
					state_ = State.Main;
					if(uiFooter_) {
						uiFooter_.SetEnabledAll(true);
					}
				} else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_HUNT_STAGE_OUT_OF_DATETIME) {
					ShowAbilityWindow();
					ShowAreaPlayErrorDialog();
					state_ = State.Main;
					if(uiFooter_) {
						uiFooter_.SetEnabledAll(true);
					}
				} else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_HUNT_STAGE_OUT_OF_DAYOFWEEK) {
					ShowAbilityWindow();
					ShowAreaPlayErrorDialog();
					state_ = State.Main;
					if(uiFooter_) {
						uiFooter_.SetEnabledAll(true);
					}
				} else {
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (_type) => {
						StartCoroutine(_HuntBeginConnection ());
					}, true);
				}
			}
		}
		, stageId
		, areaId
		, friendId
		, partyIndex
		, abilityIndex
		);
	}

	// テストコード
	IEnumerator TestError()
	{
		yield return 0;

		state_ = State.Main;
		errorDialog_ = DialogManager.CreateDialog ("APIエラー", "狩り開始API：エラー", "狩りプレイ中の可能性があります。\n念のため撤退APIを叩きます。", null, "撤退API実行", false, this, false, dialogViewParent_.transform);

		yield return 0;
		errorDialog_.Show ();
	}

	/// <summary>
	/// Calls the escape test endpoint when the test error dialog is dismissed, and returns to the
	/// ability window when it answers.
	/// </summary>
	IEnumerator _TestErrorConnect()
	{
		yield return 0;

		ShowLoadingDialog ();

		yield return 0;

		Singleton<Connector>.instance.Test_EscapeHunting (
			(_data) => {
			DismissLoadingDialgog (null);
			ShowAbilityWindow ();
		}
		);
	}
/*
 * 委任
 */
	IEnumerator _DelegationConnect()
	{
		ShowLoadingDialog();

		yield return 0;

		int		stageId		= huntNeedData_.stageData_.id_;
		int		areaId		= huntNeedData_.areaData_.id_;
		int		deckInde	= huntNeedData_.partyIndex_;

		Singleton<Connector>.instance.AutoHunting (
			(_res) => {
				if(_res.isSuccess()) {
					StartCoroutine(_DelegationComplete(_res));
				} else {
					DismissLoadingDialgog(null);
					// A stamina shortage sends the user back to the party window with the shortage
					// dialog. Other errors offer a retry that reruns this coroutine.
					if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_HUNT_NOT_ENOUGH_STAMINA) {
						// パーティウィンドウを開く
						ShowPartyWindow();

						ShowStaminaShortageDialog();
					} else {
						Singleton<API.Connector>.instance.LaunchError(_res, uiRootObject_, (_type) => {
							StartCoroutine(_DelegationConnect ());
						}, true);
					}
				}
				TraceLogUtility.Log("Connector.AutoHunting isSuccess=" + _res.isSuccess());
			},
			stageId,
			areaId,
			deckInde
		);
		yield return 0;
	}

	/// <summary>
	/// Builds the result scene data from the auto-hunt reply, then goes to SetStamina so that
	/// stamina is paid before the result scene loads.
	/// </summary>
	IEnumerator _DelegationComplete(API.Response _res)
	{
		yield return 0;

		resultNeedData_ = new ResultNeedData();
		resultNeedData_.areaId_ = huntNeedData_.areaData_.id_;
		// Each entry of the optional drop array becomes a RewardData; when the key is missing,
		// dropList_ is not set.
		JsonData[] dropGhostJson = _res.json_.GetJsonArray("drop");
		if (dropGhostJson != null)
		{
			RewardData[] dropGhost = new RewardData [dropGhostJson.Length];
			for (int i = 0; i < dropGhost.Length; i++) {
				dropGhost [i] = new RewardData (dropGhostJson [i]);
				TraceLogUtility.Log("first drop(ghost): " + dropGhost [i].type_.ToString ());
			}

			resultNeedData_.dropList_ = dropGhost;
		}

		bool isGamble = _res.json_.GetBool("gamble");
		resultNeedData_.isGamble_ = isGamble;
		TraceLogUtility.Log ("gamble=" + isGamble);

		resultNeedData_.exp_ = _res.json_.GetInt ("exp");
		resultNeedData_.gold_ = _res.json_.GetInt ("gold");
		resultNeedData_.mercenaryExp_ = _res.json_.GetInt ("m_exp");
		if(_res.json_.IsKey ("area_bonus")) {
			// area_bonus is optional, and each int is cast directly to BONUS_TYPE.
			int[] bonusTypeListJson = _res.json_.GetIntArray ("area_bonus");
			resultNeedData_.bonusTypeList_ = new BONUS_TYPE[bonusTypeListJson.Length];
			for (int i = 0; i < bonusTypeListJson.Length; i++) {
				resultNeedData_.bonusTypeList_ [i] = (BONUS_TYPE)bonusTypeListJson [i];
			}
		}

		AllInOneUnitData[] unitList = cmpHuntPartyMain_.GetDeckUnitData(huntNeedData_.partyIndex_);
		TraceLogUtility.Log("// PartyIndex=" + huntNeedData_.partyIndex_ + " , " + (unitList!=null));
		// Empty deck slots are skipped; a deck with five slots and two empty ones gives three
		// units.
		if(unitList != null) {
			List<API.UnitData> tempList = new List<API.UnitData>();
			foreach(AllInOneUnitData unit in unitList) {
				if(unit == null)
					continue;

				TraceLogUtility.Log("// Party ," + unit.partyId_);
				API.UnitData data = new API.UnitData(unit);

				tempList.Add(data);
			}

			resultNeedData_.unitDataList_ = new API.UnitData[tempList.Count];
			for(int i = 0; i < tempList.Count; i++) {
				resultNeedData_.unitDataList_[i] = tempList[i];
			}
		}

		resultNeedData_.isAreaClear_ = true;

		yield return 0;

		DismissLoadingDialgog(null);

		yield return 0;

		state_ = State.SetStamina;
	}

	// 操作できないエリアと委任しようとした
	// 「すべて完了しているエリア以外には委任できません」
	IEnumerator NotAllCompleteDelegationDialog()
	{
		yield return 0;

		notDelegationDialog_ = DialogManager.CreateDialog ("委任エラー", null, "完全制覇していないエリアのため\n委任を実行できません。", null, "OK", true, this, false, dialogViewParent_.transform);

		yield return 0;
		if(notDelegationDialog_ != null)
			notDelegationDialog_.Show ();
	}
	/*
	 * 狩り
	 */
	IEnumerator EndlessHuntBeginConnection()
	{
		// ウィンドウ非表示
		SetAbilityWindowVisible(false);
		if(abilityWindowObject_) {
			abilityWindowObject_.SetActive(false);
		}

		yield return 0;

		StartCoroutine(_EndlessHuntBeginConnection ());
	}

	/// <summary>
	/// Works like _HuntBeginConnection but sends no friend, and also sends the EDS values from
	/// UserDataManager. There is no day-of-week error branch.
	/// </summary>
	IEnumerator _EndlessHuntBeginConnection()
	{
		ShowLoadingDialog ();
		yield return 0;

		yield return new WaitForSeconds(2.0f);

		int		stageId		= huntNeedData_.stageData_.id_;
		int		areaId		= huntNeedData_.areaData_.id_;
		int		partyIndex	= huntNeedData_.partyIndex_;
		int		abilityIndex	= huntNeedData_.abilityIndex_;

		Singleton<Connector>.instance.EndlessDungeonStart (
		(_res) => {
			if(_res.isSuccess() == true) {
				StartCoroutine(CmpHuntingScene.StartConnectResult(_res, (_result, _story, _needData) => {
					storyData_ = _story;
					// The stage and area chosen here are copied into the reply's need data before
					// it replaces huntNeedData_, so they are kept for the hunting scene.
					_needData.stageData_ = huntNeedData_.stageData_;
					_needData.areaData_ = huntNeedData_.areaData_;

					huntNeedData_ = _needData;

					DismissLoadingDialgog(delegate() {
						state_ = State.SetStamina;
					});
				}));
			} else {
				DismissLoadingDialgog(null);
				if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_HUNT_NOT_ENOUGH_STAMINA) {
					ShowAbilityWindow();
					ShowStaminaShortageDialog();
					state_ = State.Main;
					if(uiFooter_) {
						uiFooter_.SetEnabledAll(true);
					}
				} else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)ErrorCode.ERR_HUNT_STAGE_OUT_OF_DATETIME) {
					ShowAbilityWindow();
					ShowAreaPlayErrorDialog();
					state_ = State.Main;
					if(uiFooter_) {
						uiFooter_.SetEnabledAll(true);
					}
				} else {
					Singleton<API.Connector>.instance.LaunchError(_res, uiRootObject_, (_type) => {
						StartCoroutine(_EndlessHuntBeginConnection ());
					}, true);
				}
			}
		}
		, stageId
		, areaId
		, partyIndex
		, abilityIndex
		, Singleton<UserDataManager>.instance.EDS
		, Singleton<UserDataManager>.instance.EDS_Index);
	}

	/// <summary>
	/// Runs only when all four windows exist. It fetches the endless history once, while the window
	/// has no history set, and then shows the endless window.
	/// </summary>
	IEnumerator _GetEndlessDungeonHistoryConnet()
	{
		if(cmpEndlessDungeonWindow_ && cmpAreaWindow_ && cmpStageWindowList_ != null && cmpFriendWindow_)
		{
			yield return 0;

			if(cmpEndlessDungeonWindow_.isSetHistory_ == false) {
				ShowLoadingDialog();

				Singleton<API.Connector>.instance.GetEndlessDungeonStatus(
					(_res) => {
						if(_res.isSuccess()) {
							int playCount = _res.json_.GetInt("play_count");
							int score = _res.json_.GetInt("enemy_score");
							int maxFloor = _res.json_.GetInt("max_floor");
							cmpEndlessDungeonWindow_.SetEndlessData(playCount,score,maxFloor);

							VisibleEndlessDungeonWindow(true);
						} else {
							// On the first entry from a Dungeon request, a failure reloads the
							// scene. Otherwise it fades back out and the retry clicks the gate
							// again.
							if(isFirstEndlessDungeon_) {
								StartCoroutine(FirstConnectErrorView());
								Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (_type) => {
									StartCoroutine(GotoHuntingSelectScene());
								}, false);
							} else {
								fadeManager_.FadeStart(FadeManager.Type.FadeOut);
								Singleton<API.Connector>.instance.LaunchError(_res, uiRootObject_, (_type) => {
									OnClickEndlessDungeonGate();
								}, true);
							}
						}

						DismissLoadingDialgog(null);
					}
				);
			} else {
				VisibleEndlessDungeonWindow(true);
			}
		}
	}

	/// <summary>
	/// Switches between the endless dungeon view and the normal tabs. Showing it selects the
	/// endless stage as the current stage and hides the tab, area and friend windows. Hiding it
	/// clears the area window.
	/// </summary>
	void VisibleEndlessDungeonWindow(bool _visible)
	{
		// Swaps the background and starts the fade-out that ends the fade-in begun by the gate or
		// the close button.
		StartCoroutine(_ChangeBGSprite(_visible, true));

		if(_visible == true) {
			OnStageSelect(cmpEndlessDungeonWindow_.stageData_);
			cmpEndlessDungeonWindow_.SetCostText();
			cmpEndlessDungeonWindow_.SetTopic(cmpEndlessDungeonWindow_.stageData_.name_, string.Empty);
		}

		if(cmpStageWindowList_ != null) {
			foreach(CmpStageWindow window in cmpStageWindowList_) {
				if(window) {
					window.SetVisible(!_visible);
				}
			}
		}

		if(cmpAreaWindow_) {
			if(_visible == true) {
				cmpAreaWindow_.SetVisible(false);
			} else {
				cmpAreaWindow_.Clear();
			}
		}

		if(_visible == true) {
		if(cmpFriendWindow_) {
			cmpFriendWindow_.SetVisible(false);
		}
		}

		if(endlessDungeonGate_ != null) {
			endlessDungeonGate_.enabled = !_visible;
		}

		isEndlessDungeon_ = _visible;
		// The party window shows party numbers only in the endless dungeon.
		cmpHuntPartyMain_.SetDrawPartyNumberVisible(isEndlessDungeon_);

		cmpEndlessDungeonWindow_.SetVisible(_visible);
	}

	/// <summary>
	/// Fetches a friend's details and passes them to the callback. On error, only the positive
	/// button retries.
	/// </summary>
	void LoadUserDatail(HuntingStage.SubMercenaryItem _item, System.Action<HuntingStage.SubMercenaryItem, API.FriendData> _callBack)
	{
		ShowLoadingDialog();
		Singleton<API.Connector>.instance.UserDatail (
			(_res) => {
				DismissLoadingDialgog (null);


				if(_res.isSuccess()) {
					API.FriendData friendData = _res.ReadFriendDatail(null);
					_callBack.Invoke(_item, friendData);
				} else {
					Singleton<API.Connector>.instance.LaunchError(_res, uiRootObject_, (_type) => {
						if(_type == DialogButtonType.Positive) {
							LoadUserDatail(_item, _callBack);
						}
					}, false);
				}
			},
			_item.id_);
	}
	void LoadSetup()
	{
		StartCoroutine(_LoadSetup());
	}

	/// <summary>
	/// The loading steps run in sequence, and state_ becomes Init only after the ability window
	/// exists.
	/// </summary>
	IEnumerator _LoadSetup()
	{
		yield return 0;
		yield return StartCoroutine(Load());
		yield return StartCoroutine(_PartyUnitWindow ());
		yield return StartCoroutine(_AbilityWindow ());

		state_ = State.Init;
	}

	void GoHuntingStoryScene()
	{
		ChangeScene("HuntingStoryScene", true);
	}

	void GoHuntingScene()
	{
		// The BGM stops immediately only when going straight to the hunting scene.
		StopBGM(0.0f);
		ChangeScene("HuntingScene", true);
	}

	void GoResultScene()
	{
		ChangeScene("HuntingResultScene", true);
	}

	void OnClickBackbutton()
	{
		ChangeScene("HomeScene", false);
	}

	/// <summary>
	/// Home is loaded with sceneFadeOutOptional_ false; every hunt-related scene is loaded with
	/// true.
	/// </summary>
	void ChangeScene(string _sceneName, bool _optional)
	{
		FadeManager fadeManager = Singleton<FadeManager>.instance;
		fadeManager.sceneFadeOutOptional_ = _optional;
		fadeManager.LoadLevel(_sceneName);
	}

	void SetData_HuntingScene(HuntingNeedData _needData, bool _isEndlessDungeon = false)
	{
		IntentManager.Intent intent = new IntentManager.Intent();
		intent.putObject(INTENT_TAG_NEED_DATA, _needData);
		Singleton<IntentManager>.instance.putIntent(IntentManager.INTENT_REQUEST_SCENE, intent);

		// With story data, a second intent tells the story scene to continue to the next scene (1)
		// and carries the story. The hunt data waits under INTENT_REQUEST_SCENE until then.
		if(storyData_ != null) {
			IntentManager.Intent intent1 = new IntentManager.Intent();
			intent1.putInt(CmpHuntingStoryScene.INTENT_NEXT_SCENE, 1);
			intent1.putObject(CmpHuntingStoryScene.INTENT_DATA, storyData_);
			Singleton<IntentManager>.instance.putIntent(CmpHuntingStoryScene.INTENT_REQUEST_KEY, intent1);

			GoHuntingStoryScene();
		} else {
			GoHuntingScene();
		}
	}

	void SetData_ResultScene(HuntingNeedData _needData)
	{
		IntentManager intentManager = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = new IntentManager.Intent();
		// The result scene gets the auto-hunt data and a flag that marks it as a delegated hunt.
		intent.putObject(HuntingResultScene.INTENT_TAG_NEED_DATA, resultNeedData_);
		intent.putBool(HuntingResultScene.INTENT_TAG_AUTO_HUNT, true);
		intentManager.putIntent(IntentManager.INTENT_REQUEST_SCENE, intent);

		GoResultScene();
	}

	void Debug_SetData_EndlessResult()
	{
		Singleton<API.Connector>.instance.EndlessDungeonEnd (
			(_res) => {
				EndlessResultNeedData needData = new EndlessResultNeedData(_res.json_);
				needData.areaId_ = huntNeedData_.areaData_.id_;

				IntentManager.Intent intent = new IntentManager.Intent();
				intent.putObject(CmpHuntingEndlessResultSceneMain.INTENT_TAG_NEED_DATA, needData);
				Singleton<IntentManager>.instance.putIntent(IntentManager.INTENT_REQUEST_SCENE, intent);

				FadeManager fadeManager = Singleton<FadeManager>.instance;
				fadeManager.sceneFadeOutOptional_ = true;
				fadeManager.LoadLevel("HuntingEndlessResultScene");
			}
			, 0
			, HuntingGameManager.instance.EndlessDungeonEnemyScore
			, 0
			, HuntingGameManager.instance.EndlessDungeonCode
			, HuntingGameManager.instance.EndlessDungeonParam1
			, HuntingGameManager.instance.EndlessDungeonParam2
			, HuntingGameManager.instance.EndlessDungeonParam3
			, HuntingGameManager.instance.EndlessDungeonParam4
			, HuntingGameManager.instance.EndlessDungeonParam5
		);
	}

	/// <summary>
	/// Returns to the stage view. Hidden windows are both moved off-screen and deactivated.
	/// </summary>
	void ShowStageWindow()
	{
		SetViewObjectVisible(true);
		SetPartyWindowVisible(false);
		if(partyWindowObject_ != null) {
			partyWindowObject_.SetActive(false);
		}
		SetAbilityWindowVisible(false);
		if(abilityWindowObject_ != null) {
			abilityWindowObject_.SetActive(false);
		}
	}

	void ShowPartyWindow()
	{
		StartCoroutine (_ShowPartyWindow ());
	}

	/// <summary>
	/// Waits until at least 0.1 s of frame time has passed (about six frames at 60 fps). It hides
	/// the view and the ability window, then shows the party window on a later frame.
	/// </summary>
	IEnumerator _ShowPartyWindow()
	{
		float timeCounter = 0.0f;
		yield return 0;
		while (timeCounter < 0.1f) {
			timeCounter += Time.deltaTime;
			yield return 0;
		}

		SetViewObjectVisible(false);
		SetAbilityWindowVisible(false);

		yield return 0;

		SetPartyWindowVisible(true);
		if(partyWindowObject_ != null) {
			partyWindowObject_.SetActive(true);
			// The party window is started only when its container exists, even though
			// SetPartyWindowVisible has already run.
			cmpHuntPartyMain_.LaodStart();
		}
	}
	
	void ShowAbilityWindow()
	{
		StartCoroutine (_SwhoAbilityWindow ());
	}

	/// <summary>
	/// Same timing as _ShowPartyWindow, but it ends by showing and starting the ability window.
	/// </summary>
	IEnumerator _SwhoAbilityWindow()
	{
		float timeCounter = 0.0f;
		yield return 0;
		while (timeCounter < 0.1f) {
			timeCounter += Time.deltaTime;
			yield return 0;
		}
		SetViewObjectVisible(false);
		SetPartyWindowVisible(false);
		
		yield return 0;

		SetAbilityWindowVisible(true);
		if(abilityWindowObject_ != null) {
			abilityWindowObject_.SetActive(true);
			cmpAbilityMain_.LoadStart();
		}
	}
	
	/// <summary>
	/// The stage view is hidden by moving it off-screen, not by deactivating it.
	/// </summary>
	void SetViewObjectVisible(bool _visible)
	{
		if(viewObject_ != null) {
			if(_visible == true) {
				viewObject_.transform.localPosition = new Vector3(158f, 41f, 0f);
			} else {
				viewObject_.transform.localPosition = new Vector3(0f, -800f, 0f);
			}
		}
	}

	/// <summary>
	/// Moves the parent of the party container, so partyWindowObject_ needs a parent transform.
	/// </summary>
	void SetPartyWindowVisible(bool _visible)
	{
		if(partyWindowObject_ != null) {
			if(_visible == true) {
				partyWindowObject_.transform.parent.transform.localPosition = new Vector3(0f, 0f, 0f);
			} else {
				partyWindowObject_.transform.parent.transform.localPosition = new Vector3(0f, 800f, 0f);
			}
		}
	}
	/// <summary>
	/// Unlike the party window, the ability container is also activated or deactivated along with
	/// the move.
	/// </summary>
	void SetAbilityWindowVisible(bool _visible)
	{
		if(abilityWindowObject_ != null) {
			if(_visible == true) {
				abilityWindowObject_.transform.parent.transform.localPosition = new Vector3(0f, 0f, 0f);
			} else {
				abilityWindowObject_.transform.parent.transform.localPosition = new Vector3(0f, 800f, 0f);
			}
		}
		if(abilityWindowObject_ != null) {
			abilityWindowObject_.SetActive(_visible);
		}
	}

	/// <summary>
	/// Centers the delegation dialog and titles it with the area name; OnDismissDialog moves it
	/// back off-screen.
	/// </summary>
	void ShowDelegationDialog(SubHuntArea _areaData)
	{
		if(cmpDelegationDialog_) {
			cmpDelegationDialog_.transform.localPosition = UnityEngine.Vector3.zero;
			cmpDelegationDialog_.SetTitle(string.Format("委任 {0}", _areaData.name_));
			if(delegationDialog_ != null) {
				delegationDialog_.Show();
			}
		}
	}

	void ShowAreaInfoWindow(SubHuntArea _areaData)
	{
		if(infoWindow_) {
			infoWindow_.transform.localPosition = UnityEngine.Vector3.zero;
			infoWindow_.Open();
			infoWindow_.Setting(_areaData);
		}
	}

	void ShowAreaPlayErrorDialog()
	{
		StartCoroutine(_ShowAreaPlayErrorDialog());
	}

	IEnumerator _ShowAreaPlayErrorDialog()
	{
		yield return 0;
		// A new dialog is made each time, and the field keeps the latest one. No listener is
		// passed, so closing it triggers no callback here.
		playTimeErrorDialog_ = DialogManager.CreateDialog ("エラー", null, "そのエリアの\nプレイ期限は終了しました。", null, "完了", false, null, false, dialogViewParent_.transform);
		yield return 0;
		playTimeErrorDialog_.Show ();
	}

	void ShowStaminaShortageDialog()
	{
		StartCoroutine(_ShowStaminaShortageDialog());
	}

	IEnumerator _ShowStaminaShortageDialog()
	{
		yield return 0;
		useStaminaCharge_ = false;
		// The listener is this scene: the positive button sets useStaminaCharge_, and the
		// dismissal then opens the charge dialog.
		staminaErrorDialog_ = DialogManager.CreateDialog ("エラー", null, "スタミナが不足しています。", "戻る", "回復へ", false, this, false, dialogViewParent_.transform);

		yield return 0;
		staminaErrorDialog_.Show ();
	}

	void ShowMaxStaminaShortageDialog()
	{
		StartCoroutine(_ShowMaxStaminaShortageDialog());
	}

	IEnumerator _ShowMaxStaminaShortageDialog()
	{
		yield return 0;
		useStaminaCharge_ = false;
		maxStaminaErrorDialog_ = DialogManager.CreateDialog ("エラー", null, "消費スタミナが\nスタミナ上限を超えているため\nプレイできません", null, "完了", false, this, false, dialogViewParent_.transform);

		yield return 0;
		maxStaminaErrorDialog_.Show ();
	}

	/// <summary>
	/// Opens the stamina purchase dialog with the user's current stone count and the stone cost of
	/// a charge.
	/// </summary>
	void ShowStaminaChargeDialog()
	{
		if(cmpStamina_) {
			int stone = Singleton<UserDataManager>.instance.SpiritStone;
			int chargeStone = Singleton<UserDataManager>.instance.StoneCountStamina;
			cmpStamina_.SetScene(this);
			cmpStamina_.ShowChargeDialog(dialogViewParent_, chargeStone, stone, null);
		}
	}

	// 聖地巡礼ダンジョンの説明画面
	void ShowEndlessNoticeWindow()
	{
		if(endlessDungeonNoticeWindow_) {
			endlessDungeonNoticeWindow_.transform.localPosition = UnityEngine.Vector3.zero;
			endlessDungeonNoticeWindow_.Open();
			endlessDungeonNoticeWindow_.closeFinishDelegate_ = OnEndlessDungeonNoticeCloseFinish;
		}
	}

	/// <summary>
	/// Returns early without a friend or a friend unit. Otherwise it loads the unit's front sprite,
	/// closes the bundle, and shows the shared info window in friend mode.
	/// </summary>
	void ShowUserInfoWindow(API.FriendData _friend, Sprite _iconSprite, Sprite _komaSprite)
	{
		if(_friend == null) {
			return;
		}
		if(_friend.unit_ == null) {
			return;
		}

		ShowLoadingDialog ();
		UnitAsset.Load (_friend.unit_.master_.imgName_, (_data) => {
			DismissLoadingDialgog(null);

			if(_data == null) {
				return;
			}
			
			_data.ReadFrontSprite ();
			
			_data.CloseBundle ();
			
			Sprite spriteFront = _data.GetFrontSprite ();

			if(cmpUserInfoWindow_ == null) {
				GameObject obj = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.HuntingStage,CmpUnitInfoWindow.prefabPath);
				obj = NGUITools.AddChild(uiRootObject_, obj);
				cmpUserInfoWindow_ = obj.GetComponent<CmpUnitInfoWindow> ();
				// Closing moves the window off-screen and clears its data, so the same instance is
				// ready for the next friend.
				cmpUserInfoWindow_.delegate_ = delegate() {
					cmpUserInfoWindow_.transform.localPosition = new Vector3 (0f, 1000f, 0f);
					cmpUserInfoWindow_.SetData (null, null, null, null);
				};
				
				cmpUserInfoWindow_.SetMode (CmpUnitInfoWindow.Mode.FRIEND);
				cmpUserInfoWindow_.SetInfoDepth (20);
			}
			
			cmpUserInfoWindow_.transform.localPosition = UnityEngine.Vector3.zero;
			cmpUserInfoWindow_.SetData (_friend.unit_, spriteFront, _komaSprite, _iconSprite, _friend);
		});
	}
	#region DialogCallbackListener implementation

	/// <summary>
	/// Dialogs are matched by id_. Only the stamina dialog's positive button returns false, and it
	/// does so when cmpStamina_ is already charging; every other path returns true.
	/// </summary>
	public bool OnClickDialog (int _dialogId, DialogButtonType _btnType)
	{
		if (delegationDialog_ != null && delegationDialog_.id_ == _dialogId) {
			if (_btnType == DialogButtonType.Positive) {
				useDelegation_ = true;
			}
		} else if (notDelegationDialog_ != null && notDelegationDialog_.id_ == _dialogId) {
			// なんもしない
		} else if (staminaErrorDialog_ != null && staminaErrorDialog_.id_ == _dialogId) {
			if (_btnType == DialogButtonType.Positive) {
				if(cmpStamina_ != null) {
					if(cmpStamina_.IsCharge()) {
						return false;
					}
				}
				useStaminaCharge_ = true;
			}
		} else if(maxStaminaErrorDialog_ != null && maxStaminaErrorDialog_.id_ == _dialogId) {
		}
		return true;
	}

	/// <summary>
	/// Acts after a dialog closes: delegation goes to the party window with no friend, the refusal
	/// resets to the stage view, and stamina shortage may open the charge dialog.
	/// </summary>
	public void OnDismissDialog (int _dialogId)
	{
		if (delegationDialog_ != null && delegationDialog_.id_ == _dialogId)
		{
			if(cmpDelegationDialog_) {
				cmpDelegationDialog_.transform.localPosition = new UnityEngine.Vector3 (0f, 1000f, 0f);
			}
			if(useDelegation_) {
				string parentName = cmpAreaWindow_.parentStageName_;
				string placeName = huntNeedData_.areaData_.name_;
				// The [ff9900]...[-] tags color the separator between the stage name and the area
				// name.
				string name = string.Format("{0}[ff9900]>[-]{1}", parentName, placeName);
				cmpHuntPartyMain_.SetPlaceName(name);

				cmpHuntPartyMain_.SetFriendData(null);

				ShowPartyWindow();
			} 
		}
		else if(notDelegationDialog_ != null && notDelegationDialog_.id_ == _dialogId)
		{
			useDelegation_ = false;
			ShowStageWindow ();
		}
		else if(staminaErrorDialog_ != null && staminaErrorDialog_.id_ == _dialogId)
		{
			if (useStaminaCharge_) {
				ShowStaminaChargeDialog ();
			}
		}
		else if(errorDialog_ != null && errorDialog_.id_ == _dialogId)
		{
			StartCoroutine(_TestErrorConnect());
		}
	}

	#endregion

	/// <summary>
	/// Checks that the user can pay the halved-if-bonus cost before offering delegation. The area
	/// is stored only when the check passes.
	/// </summary>
	public void OnClickAreaItemDelegation( HuntingStage.SubHuntArea _areaData )
	{
		if(cmpStamina_) {
			int useStamina = _areaData.stamina_;
			if(_areaData.bonus_type_ == BONUS_TYPE.Stamina0_5) {
				useStamina = Mathf.CeilToInt((float)useStamina / 2f);
			}
			// スタミナによって不可
			bool result = cmpStamina_.CheckPayment(useStamina);
			if(result == false) {
				ShowStaminaShortageDialog();
				return;
			}
		}

		huntNeedData_.areaData_ = _areaData;
		ShowDelegationDialog (_areaData);
	}

	public void OnClickAreaItemInformation( HuntingStage.SubHuntArea _areaData )
	{
		ShowAreaInfoWindow (_areaData);
	}

	/// <summary>
	/// When the dungeon is open, it fades in and then loads the history. Clearing the simple
	/// fade-out callback stops the following fade-out from refreshing the friend list.
	/// </summary>
	public void OnClickEndlessDungeonGate()
	{
		if(isEndlessDungeonOpen_) {
			fadeManager_.SetDelegateSimpleFadeOut(null);
			fadeManager_.SetDelegateSimpleFadeIn(delegate {
				StartCoroutine(_GetEndlessDungeonHistoryConnet());
			});
			fadeManager_.FadeStart(FadeManager.Type.FadeIn);
		} else {
			ShowEndlessNoticeWindow();
		}
	}

	public void OnEndlessDungeonNoticeCloseFinish()
	{
		if(endlessDungeonNoticeWindow_ != null) {
			endlessDungeonNoticeWindow_.transform.localPosition = new UnityEngine.Vector3 (0f, 1000f, 0f);
		}
	}

	public void OnSceneFadeOutFinish()
	{
		StartCoroutine(_MercenaryWindow());
	}

	IEnumerator FirstEndlessDungeonStage()
	{
		yield return 0;
		StartCoroutine(_GetEndlessDungeonHistoryConnet());
	}

	/// <summary>
	/// Called by the stage windows and by VisibleEndlessDungeonWindow; the stage is stored for the
	/// hunt start.
	/// </summary>
	public void OnStageSelect(HuntingStage.SubHuntStage _stageData)
	{
		huntNeedData_.stageData_ = _stageData;
	}

	/// <summary>
	/// While delegation is active, area clicks are ignored. Otherwise a cost above
	/// GameUtils.MaxStamina shows the max-stamina dialog, and a cost the user cannot pay shows the
	/// shortage dialog. For example, stamina_ 15 with Stamina0_5 costs 8.
	/// </summary>
	public void OnAreaSelect(HuntingStage.SubHuntArea _areaData)
	{
		if(useDelegation_) {
			return;
		}

		if (_areaData != null) {
			if(cmpStamina_) {
				int useStamina = _areaData.stamina_;
				if(_areaData.bonus_type_ == BONUS_TYPE.Stamina0_5) {
					useStamina = Mathf.CeilToInt((float)useStamina / 2f);
				}

				if(GameUtils.MaxStamina < useStamina) {
					ShowMaxStaminaShortageDialog();
					return;
				}

				bool result = cmpStamina_.CheckPayment(useStamina);
				if(result == false) {
					ShowStaminaShortageDialog();
					return;
				}
}
			huntNeedData_.areaData_ = _areaData;
			if(cmpFriendWindow_ && cmpAreaWindow_) {
				cmpFriendWindow_.SetTopic(cmpAreaWindow_.parentStageName_, _areaData.name_);
				cmpFriendWindow_.SetVisible(true);
				if(cmpAreaWindow_) {
					cmpAreaWindow_.SetVisible(false);
				}
			}
		}
	}

	/// <summary>
	/// Stores the friend, titles the party window with the stage and area names, copies the
	/// mercenary name into its unit data, and opens the party window.
	/// </summary>
	public void OnFriendSelect(HuntingStage.SubMercenaryItem _friendData)
	{
		if (_friendData != null) {
			selectMercenaryItem_ = _friendData;
			if(cmpHuntPartyMain_ && cmpFriendWindow_) {
				string parentName = cmpAreaWindow_.parentStageName_;
				string placeName = huntNeedData_.areaData_.name_;
				string name = string.Format("{0}[ff9900]>[-]{1}", parentName, placeName);
				cmpHuntPartyMain_.SetPlaceName(name);

				_friendData.unitData_.name_ = _friendData.name_;
				cmpHuntPartyMain_.SetFriendData(_friendData.unitData_);
			}
			ShowPartyWindow();
		}
	}

	public void OnFirendCloseBack()
	{
		if (cmpAreaWindow_) {
			cmpAreaWindow_.SetVisible(true);
		}
	}

	/// <summary>
	/// The info window opens only when the detail request returns friend data.
	/// </summary>
	public void OnFriendInfo(HuntingStage.SubMercenaryItem _friendData, Sprite _iconSprite, Sprite _komaSprite)
	{
		LoadUserDatail(_friendData, (_mercenary, _friend) =>
			{
				if(_friend != null) {
					ShowUserInfoWindow(_friend, _iconSprite, _komaSprite);
				}
			});
	}

	/// <summary>
	/// Uses the first area of the endless stage. Here Stamina0_5 rounds down, so a cost of 15
	/// becomes 7.
	/// </summary>
	public void OnEndlessDungeonChallenge()
	{
		if(cmpStamina_ && cmpEndlessDungeonWindow_) {
			SubHuntArea area = null;
			if(cmpEndlessDungeonWindow_.stageData_ == null) {
				return;
			}
			if(cmpEndlessDungeonWindow_.stageData_.area_ == null) {
				return;
			}

			area = cmpEndlessDungeonWindow_.stageData_.area_[0];
			int useStamina = area.stamina_;
			if(area.bonus_type_ == BONUS_TYPE.Stamina0_5) {
				useStamina = Mathf.FloorToInt((float)useStamina / 2f);
			}
			if(GameUtils.MaxStamina < useStamina) {
				ShowMaxStaminaShortageDialog();
				return;
			} else {
			bool result = cmpStamina_.CheckPayment(useStamina);
			if(result == false) {
				ShowStaminaShortageDialog();
				return;
			}
}

			if(cmpHuntPartyMain_) {
				string name = cmpEndlessDungeonWindow_.baseTopicText_;
				cmpHuntPartyMain_.SetPlaceName(name);

				cmpHuntPartyMain_.SetFriendData(null);
			}
			ShowPartyWindow();

			// The area is stored after ShowPartyWindow, but that method only starts a coroutine,
			// so the area is set before the party window appears.
			huntNeedData_.areaData_ = area;
		}
	}

	/// <summary>
	/// Fades in, then switches back to the normal tabs, and that switch starts the fade-out.
	/// </summary>
	public void OnEndlessDungeonCloseBack()
	{
		fadeManager_.SetDelegateSimpleFadeIn(delegate {
			VisibleEndlessDungeonWindow(false);
		});
		fadeManager_.FadeStart(FadeManager.Type.FadeIn);
	}

	/// <summary>
	/// The first entry from a Dungeon request may need the scene-type fade-out, since the scene's
	/// opening fade has not run yet. Later calls always use the simple fade-out.
	/// </summary>
	public IEnumerator _ChangeBGSprite(bool _endlessDungeon, bool _fadeOut = false)
	{
		yield return 0;

		if(bgSpriteRenderer_) {
			bgSpriteRenderer_.sprite = _endlessDungeon ? endlessBGSprite_ : normalBGSprite_;
		}

		if(_fadeOut) {
			if(isFirstEndlessDungeon_) {
				if(fadeManager_.type_ == FadeManager.Type.Scene) {
					fadeManager_.SceneFadeOutStart();
				} else {
					fadeManager_.FadeStart(FadeManager.Type.FadeOut);
				}
			} else {
				fadeManager_.FadeStart(FadeManager.Type.FadeOut);
			}
		}

		isFirstEndlessDungeon_ = false;
	}

	/// <summary>
	/// Called by the stamina component when payment finishes; this is the step that lets GotoHunt
	/// leave the scene.
	/// </summary>
	public void OnPaymentStaminaFinish()
	{
		state_ = State.GotoHunt;
	}

	// スタミナ追加
	public void OnStaminaAddClick()
	{
		ShowStaminaChargeDialog();
	}

	/// <summary>
	/// A tab that is switched on becomes the current stage window, and the area window is hidden,
	/// cleared and re-parented to it. Switching a tab off does nothing.
	/// </summary>
	public void OnToggleChange(CmpStageWindow _cmpStageWindow, bool _toggle )
	{
		if(_toggle)
		{
			currentStageWindow_ = _cmpStageWindow;
			currentStageWindow_.SetVisible(true);

			cmpAreaWindow_.SetVisible(false);
			cmpAreaWindow_.Clear();

			cmpAreaWindow_.parentWindow_ = currentStageWindow_;
		}
	}

	/// <summary>
	/// Runs only when the toggle value is false. It logs an analytics event for the story, weekly
	/// or period tab by button object name, then plays the select sound.
	/// </summary>
	public void OnTapTab(bool _toggle, GameObject _obj)
	{
		if (_toggle == false) {
			if (GoogleAnalyticsManager.Instance != null) {
				if(_obj.name.Equals ("Button_story")) {
					GoogleAnalyticsManager.Instance.LogEvent ("行動検証", "狩り画面", "ストーリータブ", 1);
				} else if(_obj.name.Equals ("Button_week")) {
					GoogleAnalyticsManager.Instance.LogEvent ("行動検証", "狩り画面", "曜日限定タブ", 1);
				} else if(_obj.name.Equals ("Button_period")) {
					GoogleAnalyticsManager.Instance.LogEvent ("行動検証", "狩り画面", "期間限定タブ", 1);
				}
			}

			Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
		}
	}

	// ステート
	public enum State
	{
		ConnectSetup,
		Connect,
		LoadSetup,
		Load,
		Init,
		Setting,
		Main,
		HuntSetup,
		HuntConnect,
		DelegationSetup,
		DelegationConnect,
		EndlessHuntSetup,
		EndlessHuntConnect,

		SetStamina,
		Stamina,

		GotoHunt,
		End
	}
}
