/*
 * Drives the territory battle map as a state machine. LoadSceneInit fetches user status and war
 * information, loads images and sounds, and builds one field object per territory entry; SetState
 * then runs each state's entry actions, while _Update only polls the cost-gauge wait and advances
 * NEW_TERRITORY_FIELD. Tapping a field opens the attack window; attacking calls the start-war API,
 * deducts food and gold locally, waits for both gauge animations, stores the selection in an
 * intent and loads the war scene. On return, a saved intent restores the index and extension
 * level, and a win plays suppression, then boss appearance or a completion notice that fades out
 * the fields, may scale the background and fades in the new set. The shared isConnect_ flag gates
 * every connection coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;



/// <summary>
/// Scene component whose territory list, current selection and progress flags are shared between
/// SetState, the loading coroutines and the UI callbacks registered on fields and windows.
/// </summary>
public class CmpTerritoryScene : CmpBaseScene
{
	/// <summary>
	/// Each value's entry work lives in SetState; only COST_CONSUMPTION and NEW_TERRITORY_FIELD
	/// also do per-frame work in _Update.
	/// </summary>
	public enum STATE {
		DEFAULT = 0,
		INIT,
		LOADING,
		WAIT,
		COST_CONSUMPTION,
		TO_WARSECNE,
		SUPPRESSION,
		BOSS_APPEARANCE,
		SUPPRESSION_COMPLETION,
		TERRITORY_EXTENSION_FEAD_OUT,
		TERRITORY_EXTENSION_BACKGROUND,
		NEW_TERRITORY_FIELD,
		NEW_TERRITORY_FIELD_VISIABLE,
		TO_HOME_WAIT,
		TUTORIAL_INIT,
		TUTORIAL_WAIT_SCENE1,
		TUTORIAL_WAIT_TAP_FIELD,
	};

	/// <summary>
	/// Receives the successful StartWar response; failures never reach it because
	/// ConnectionStartWar handles them itself.
	/// </summary>
	public delegate void ConnectionStartWarCallBack(API.Response _res);

	// 定数が無かったので
	private          float                        fieldFadeOutAlpha_   = 1.0f;

	// cmp系
	public           CmpHomeStatusBar             cmpBarFood_;
	public           CmpHomeStatusBar             cmpBarGold_;
	public           CmpTerritorySignbordWarInfo  cmpWarInfo_;
	public           CmpTerritorySignbordWarPhase cmpWarPhase_;
	public           CmpTerritorySignbordPhaseRanking cmpWarPhaseRanking_;
	public           CmpTerritorySignbordPhasePoints  cmpWarPhasePoints_;
	public           CmpTerritoryAttackWindow     cmpTerriroryAttackWindow_;
	/// <summary>
	/// Field components in the same order as localTerritoryList_, so element i shows territory i.
	/// The list is created in _Start, filled by CreateTerritoryFiled and emptied by
	/// CleanUpTerritoryFeild.
	/// </summary>
	private          List<CmpTerritoryField>      cmpTerritoryFiedList_;
	public           CmpWarNoticeManager          noticeManager_;
	public           CmpTerritoryBackGround       cmpBackground_;
	public           CmpSimpleRanking             cmpSimpleRanking_;
	public           CmpFooterMenu                cmpFooterMenu_;
	private          CmpAdventureMain             cmpAdventureMain_;

	private          CmpTutorialEmphasis          cmpTutorialEmphasis_;
	private          CmpTutorialEmphasisNgUi      cmpTutorialEmphasisNgUi_;

	public           GameObject                   objUIRoot_;
	public           GameObject                   objErrorUIRoot_;
	public           GameObject                   objBackGround_;
	public           GameObject                   objTeritoryFieldParent_;

	// state
	private          STATE                        state_;

	// local
	private          List<TerritoryData>          localTerritoryList_;
	/// <summary>
	/// The tapped territory, or null after the attack window's close button. SetWarIntent saves
	/// nothing when it is null, and ConnectionStartWar reads it, so a field must be tapped before
	/// attacking.
	/// </summary>
	private          TerritoryData                currentTerritoryData_;
	/// <summary>
	/// Index of the tapped field, -1 when none. It is overwritten from the intent on return and
	/// used by SUPPRESSION to pick the field to animate.
	/// </summary>
	private          int                          currentTerritoryIndex_;
	private          string                       currentBackgroundImageName_;
	/// <summary>
	/// Extension level seen before the battle; TerritoryCompliteFadeOut compares it with WarData's
	/// current level to decide whether the background grows.
	/// </summary>
	private          int                          prevExtensionLevel_;
	/// <summary>
	/// Number of new fields whose fade-in NewTerritoryFadeIn has already started.
	/// </summary>
	private          int                          newTerritoryStartCount_;
	private          int                          myTotalAttack_;
	/// <summary>
	/// War id and phase from the latest war-information response; the returning intent must match
	/// both or the scene stops with an error dialog.
	/// </summary>
	private          int                          currentWarId_;
	private          int                          currentPhase_;

	/// <summary>
	/// Completion flag shared by the three connection coroutines. Each waits until it becomes true,
	/// so these connections must not overlap.
	/// </summary>
	private          bool                         isConnect_            = false;

	//コスト消費演出
	private          bool                         isFoodGaugeFinied_ = false;
	/// <summary>
	/// Both flags are cleared on entering COST_CONSUMPTION and set by the gauge-finished callbacks;
	/// the war scene loads only after both are true.
	/// </summary>
	private          bool                         isGoldGaugeFinied_ = false;

	//コスト消費ゲージ待ち
	private          TimeKeeper                   timeKeeper_           = new TimeKeeper();

	//戻ってきた時用 戻るボタンとかある場合変える
	private          float                        saveStartTime_        = 0.0f;
	/// <summary>
	/// These two values are copied into the war intent by SetWarIntent.
	/// </summary>
	private          int                          saveRivalUserId_      = 0;

//>///////////////////////////////////////////////////////////////////////////////////
//	MonoBehaviour
//★///////////////////////////////////////////////////////////////////////////////////

	public override void _Awake()
	{

	}

	// Use this for initialization
	public override void _Start()
	{
		//タッチマネージャー
		CmpTouchManager.SetTouchUiCamera(true);

		// The list must exist before INIT, because the loading coroutine appends fields to it.
		cmpTerritoryFiedList_ = new List<CmpTerritoryField>();
		// Entering INIT starts LoadSceneInit, which chooses the next state.
		SetState(STATE.INIT);
	}

	// Update is called once per frame
	public override void _Update()
	{
		// Per-frame polling; most states wait on callbacks or coroutines instead of doing work
		// here.
		switch(state_)
		{
		case STATE.INIT:
			break;

		case STATE.LOADING:
			break;

		case STATE.WAIT:
			break;

		case STATE.COST_CONSUMPTION:
			// Checked every frame until both gauge animations report they are finished.
			CheckToWarScene();
			break;

		case STATE.SUPPRESSION:
			break;

		case STATE.SUPPRESSION_COMPLETION:
			break;

		case STATE.TERRITORY_EXTENSION_FEAD_OUT:
			break;

		case STATE.NEW_TERRITORY_FIELD:
			// The new fields are built, hidden, during SetState; the staggered fade-in begins on
			// the following frame.
			SetState(STATE.NEW_TERRITORY_FIELD_VISIABLE);
			break;

		case STATE.NEW_TERRITORY_FIELD_VISIABLE:
			break;

		case STATE.TO_HOME_WAIT:
			break;
		}

	}

//_/////////////////////////////////////////////////////////////////////////////////
//	State / Transition
//－/////////////////////////////////////////////////////////////////////////////////
	private void SetState(STATE _state)
	{
		// Every transition first disables touch. Within this switch only WAIT and
		// TUTORIAL_WAIT_TAP_FIELD turn it back on; other paths rely on window callbacks.
		CmpTouchManager.SetTouchable(false);

		// state_ is written only after the chosen case runs, so if a callback below fires
		// synchronously and calls SetState, this outer assignment overwrites the nested state.
		switch(_state)
		{

		//--------------------------------
		// 初期化
		//--------------------------------
		case STATE.INIT:
			// While loading, the normal UI stays hidden behind the blank UI.
			Singleton<FadeManager>.instance.SceneFadeOutStart();
			SetVisiableDefaultUI(false);
			SetVisiableBlankUI(true);

			StartCoroutine(LoadSceneInit());
			break;

		//--------------------------------
		// チュートリアル戦闘開始
		//--------------------------------
		case STATE.TUTORIAL_INIT:

			// In the tutorial, the footer, ranking, resource bars and info-board button are
			// disabled or hidden, which leaves only the fields usable.
			cmpFooterMenu_.SetEnabledAll(false);
			cmpSimpleRanking_.gameObject.SetActive(false);
			cmpBarFood_.gameObject.SetActive(false);
			cmpBarGold_.gameObject.SetActive(false);
			cmpWarInfo_.buttonInfo_.enabled = false;

			Singleton<FadeManager>.instance.SceneFadeOutStart();
			SetVisiableDefaultUI(false);
			SetVisiableBlankUI(true);
			StartCoroutine(_LoadTutorialSceneInit());
			break;

		//--------------------------------
		// 読み込み中
		//--------------------------------
		case STATE.LOADING:
			break;

		//--------------------------------
		// 戦闘待ち
		//--------------------------------
		case STATE.WAIT:
			// Hiding the blank UI also starts the scene BGM (see SetVisiableBlankUI).
			SetVisiableDefaultUI(true);
			SetVisiableBlankUI(false);
			// Tapping the info board leaves for the war information scene.
			cmpWarInfo_.tapWatInfoDelegate_ = OnTapWarInfo;
			CmpTouchManager.SetTouchable(true);
			break;

		//--------------------------------
		// 戦闘
		//--------------------------------
		case STATE.COST_CONSUMPTION:
		{
			// Cleared before the gauges animate, so a flag left true by an earlier run cannot skip
			// the wait.
			isFoodGaugeFinied_ = false;
			isGoldGaugeFinied_ = false;

			// The user's Food and Gold have already been reduced by the attack callback, so the
			// bars move to the post-cost values.
			cmpBarFood_.UpData(Singleton<UserDataManager>.instance.Food, true);
			cmpBarGold_.UpData(Singleton<UserDataManager>.instance.Gold, true);

			cmpBarFood_.SetGaugeAnimationFinished(()=>{
				isFoodGaugeFinied_ = true;
			});

			cmpBarGold_.SetGaugeAnimationFinished(()=>{
				isGoldGaugeFinied_ = true;
			});
		}
		break;

		case STATE.TO_WARSECNE:
			GotoWarScreen();
			break;

		//--------------------------------
		// 討伐演出(フィールドが亡くなる)
		//--------------------------------
		case STATE.SUPPRESSION:
			// Entered when LoadSceneInit returns with a win; currentTerritoryIndex_ comes from the
			// intent.
			SetVisiableBlankUI(false);
			SetVisiableDefaultUI(false);

			// After the animation, the entry is marked cleared and the next state is chosen from
			// the local list: all cleared gives completion, a visible boss gives boss appearance,
			// otherwise WAIT. SetState runs before the list is swapped for WarData's newer data,
			// so BOSS_APPEARANCE locates the boss in the pre-swap list.
			cmpTerritoryFiedList_[currentTerritoryIndex_].StartSuppression(()=>{
				//　討伐成功
				localTerritoryList_[currentTerritoryIndex_].clearStatus_ = WarData.CLEAR_STATUS.CLEAR;

				// 全討伐完了チェック
				if(WarData.isCompliteField(localTerritoryList_)){
					SetState(STATE.SUPPRESSION_COMPLETION);

				// ボス出現チェック
				} else if(WarData.isVisiableBossField(localTerritoryList_)){
					SetState(STATE.BOSS_APPEARANCE);
				} else {
					SetState(STATE.WAIT);
				}

				// データを入れ替える;
				// データを変更する前にログを出しておく
				TraceLogUtility.Log("---データ入れ替え開始---");
				// Non-boss entries are cast to TerritoryRivalEnemyData to log the rival user; boss
				// entries are skipped.
				TraceLogUtility.Log("---入れ替え前ローカルデータ---");
				foreach(TerritoryData value in localTerritoryList_)
				{
					if (value.isBoss_ == false) {
						TraceLogUtility.Log("------------------------");
						TraceLogUtility.Log("id:" + value.id_);
						TraceLogUtility.Log("user_id" + ((TerritoryRivalEnemyData)(value.enemyData_)).userId_);
						TraceLogUtility.Log("user_name" + ((TerritoryRivalEnemyData)(value.enemyData_)).name_);
					}
				}
				TraceLogUtility.Log("---入れ替え前最新データ---");
				foreach (TerritoryData newValue in WarData.GetInstance().GetTerritoryData()) {
					if (newValue.isBoss_ == false) {
						TraceLogUtility.Log("------------------------");
						TraceLogUtility.Log("id:" + newValue.id_);
						TraceLogUtility.Log("user_id" + ((TerritoryRivalEnemyData)(newValue.enemyData_)).userId_);
						TraceLogUtility.Log("user_name" + ((TerritoryRivalEnemyData)(newValue.enemyData_)).name_);
					}
				}

				// Replaces the local list with the data fetched on return; every field is then
				// rebound by index.
				localTerritoryList_ = WarData.GetInstance().GetTerritoryData();
				List<TerritoryData> list = localTerritoryList_;
				// Select pairs each entry with its position. The new list must be no longer than
				// cmpTerritoryFiedList_, or the indexer throws.
				foreach(var element in list.Select((value, index) => new {value, index}))
				{
					cmpTerritoryFiedList_[element.index].SetData(element.value, element.index);
				}
				TraceLogUtility.Log("---入れ替え後ローカルデータ---");
				foreach(TerritoryData value in localTerritoryList_)
				{
					if (value.isBoss_ == false) {
						TraceLogUtility.Log("------------------------");
						TraceLogUtility.Log("id:" + value.id_);
						TraceLogUtility.Log("user_id" + ((TerritoryRivalEnemyData)(value.enemyData_)).userId_);
						TraceLogUtility.Log("user_name" + ((TerritoryRivalEnemyData)(value.enemyData_)).name_);
					}
				}
			});
			break;

		//--------------------------------
		// ボス出現
		//--------------------------------
		case STATE.BOSS_APPEARANCE:
		{
			// Defaults to the last entry when nothing is flagged isBoss_; otherwise the first boss
			// wins. With five entries and the boss at index 2, bossIndex is 2.
			int bossIndex = localTerritoryList_.Count - 1;
			List<TerritoryData> list = localTerritoryList_;

			foreach(var element in list.Select((value, index) => new {value, index}))
			{
				if(element.value.isBoss_) {
					bossIndex = element.index;
					break;
				}
			}

			// The map becomes interactive again once the boss animation ends.
			cmpTerritoryFiedList_[bossIndex].StartBossAppearance(()=>{
				SetState(STATE.WAIT);
			});
			break;
		}

		//--------------------------------
		// 討伐完了演出
		//--------------------------------
		case STATE.SUPPRESSION_COMPLETION:
			// When the Win notice animation ends, OnNoticeEffectFinish (registered as the notice
			// manager's animation delegate) moves on to the field fade-out.
			noticeManager_.RequestNotice(CmpWarNoticeManager.Type.Win);
			// The effect UI stays up until OnTapNextBtn hides it.
			SetVisiableEffectUI(true);
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.TerritorySE(SoundResource.SE_TERRITORY_TYPE.SUPPRESSION_COMPLITE), 1.0f);
			break;

		//--------------------------------
		// 領土拡大フィールドフェードアウト
		//--------------------------------
		case STATE.TERRITORY_EXTENSION_FEAD_OUT:
			// Both alpha and timer are reset before the coroutine starts, so the first 33 ms step
			// is measured from here.
			fieldFadeOutAlpha_ = 1;
			timeKeeper_.SetTime();
			StartCoroutine(TerritoryCompliteFadeOut());
			break;

		//--------------------------------
		// 領土拡大背景拡大
		//--------------------------------
		case STATE.TERRITORY_EXTENSION_BACKGROUND:
			// NEW_TERRITORY_FIELD is entered only after the background scale animation ends.
			cmpBackground_.StartScaleAnimation(()=>{
				SetState(STATE.NEW_TERRITORY_FIELD);
			});
			break;

		//--------------------------------
		// 領土拡大フィールドあらたに展開
		//--------------------------------
		case STATE.NEW_TERRITORY_FIELD:
			// The old fields are destroyed and the territory list is reread. The new fields are
			// created hidden, except the boss, whose visibility follows isVisiableBossField.
			CleanUpTerritoryFeild();

			localTerritoryList_ = WarData.GetInstance().GetTerritoryData();
			// CreateTerritory also refreshes the signboards and re-registers the attack window
			// callbacks.
			CreateTerritory(false);
			break;

		//--------------------------------
		// 領土拡大フィールドあらたに展開
		//--------------------------------
		case STATE.NEW_TERRITORY_FIELD_VISIABLE:
			// Counter and timer reset so the first field starts fading in after 100 ms.
			newTerritoryStartCount_ = 0;
			timeKeeper_.SetTime();
			StartCoroutine(NewTerritoryFadeIn());
			break;

		//--------------------------------
		// チュートリアル (１回目の領土戦終了)
		//--------------------------------
		case STATE.TUTORIAL_WAIT_SCENE1:
		{
			// The first tutorial story plays, then the player is asked to tap a field.
			StartCoroutine(_LoadAdventure(WarData.TERRITORY_TUTORIAL_STORY_1, ()=>{
				SetState(STATE.TUTORIAL_WAIT_TAP_FIELD);
			}));

			SetVisiableDefaultUI(true);
			SetVisiableBlankUI(false);
			break;
		}
		//--------------------------------
		// チュートリアル (フィールドをタップしてください)
		//--------------------------------
		case STATE.TUTORIAL_WAIT_TAP_FIELD:
		{
			CmpTouchManager.SetTouchable(true);

			// 強調表示
			GameObject obj = CmpTutorialEmphasis.Create(cmpTerritoryFiedList_[0].gameObject);
			cmpTutorialEmphasis_ = obj.GetComponent<CmpTutorialEmphasis>();
			cmpTutorialEmphasis_.gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);

			break;
		}

		default:
			break;
		}

		state_ = _state;
	}

	//フィールドと背景のクリンナップ
	private void CleanUpTerritoryFeild(){
		// Unity destroys the objects at the end of the frame. The list itself is cleared at once,
		// so new fields can be appended to it in the same frame.
		for(int i = 0; i < cmpTerritoryFiedList_.Count; i++){
			Destroy(cmpTerritoryFiedList_[i].gameObject);
		}
		cmpTerritoryFiedList_.Clear();
	}

	private void CheckToWarScene(){
		// Both gauge animations must have finished before leaving for battle.
		if( isFoodGaugeFinied_ && isGoldGaugeFinied_ ){
			SetState(STATE.TO_WARSECNE);
		}
	}

	/// <summary>
	/// Scene teardown: WarData is kept only when the next scene is WarScene or WarInfoScene.
	/// Territory SEs loaded by _LoadSound are unloaded.
	/// </summary>
	public override void _OnDestroy()
	{
		noticeManager_ = null;

		//タッチマネージャー
		CmpTouchManager.SetTouchUiCamera(false);

		if(Singleton<FadeManager>.instance != null &&  Singleton<FadeManager>.instance.toSceneName_ != "WarScene" && Singleton<FadeManager>.instance.toSceneName_ != "WarInfoScene"){
			WarData.Clear();
		}

		//SEの消去
		if(Singleton<SoundManager>.instance != null) {
			Singleton<SoundManager>.instance.UnLoad(SoundType.SE, RCATEGORY.Territory);
		}
	}

	/// <summary>
	/// Refreshes the signboards from WarData, then rebuilds the fields. A phase ranking or points
	/// value of 0 leaves that board untouched.
	/// </summary>
	private void CreateTerritory(bool _isVisiable = true)
	{
		//設置するものが固定のため.現在は作り直し
		cmpWarInfo_.labelTitle_.text  = WarData.GetInstance().warName_;
		cmpWarInfo_.SetSchedule(WarData.GetInstance().GetStartDate(), WarData.GetInstance().GetEndDate());

		cmpWarPhase_.SetPhase(WarData.GetInstance().nowPhase_);

		if( WarData.GetInstance().phaseRanking_ != 0 ){
			cmpWarPhaseRanking_.SetPhaseRanking( WarData.GetInstance().phaseRanking_ );
		}
		if( WarData.GetInstance().phasePoints_ != 0 ){
			cmpWarPhasePoints_.SetPhasePoints( WarData.GetInstance().phasePoints_ );
		}

		cmpWarPhase_.SetPhaseTimeLeft( WarData.GetInstance().phaseTimeLeft_ );
		// Uses the name captured in LoadSceneInit, or in the tutorial loader.
		cmpBackground_.SetBackgroundImage( currentBackgroundImageName_ );

		// フィールド
		CreateTerritoryFiled(_isVisiable);
	}

	private void CreateTerritoryFiled(bool _isVisiable = true){
		// Computed once before the loop; it decides whether the boss field is shown.
		bool isVisiableBoss = WarData.isVisiableBossField(localTerritoryList_);

		List<TerritoryData> list = localTerritoryList_;

		// 敵出し
		foreach (var element in list.Select((value, index) => new {value, index}))
		{
			// Each territory gets a fresh prefab instance. It is parented, then placed at pos_ in
			// the parent's local space.
			GameObject obj = (GameObject)Instantiate(
				Singleton<ResourceLoader>.instance.LoadPrefab(
					RCATEGORY.Adventure,
					"Prefabs/Territory/TerritoryField"
				),
			    Vector3.zero,
			    Quaternion.identity
			);
			obj.transform.parent = objTeritoryFieldParent_.transform;
			Vector3 pos = element.value.pos_;
			obj.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);

			CmpTerritoryField cmpField = obj.GetComponent<CmpTerritoryField>();
			// The shared death-effect prefab must already be loaded by _LoadImage.
			cmpField.SetData(element.value, element.index, WarData.GetInstance().effectDeathPrefab_);
			// Boss visibility ignores _isVisiable; every other field follows the argument.
			if(element.value.isBoss_) {
				if( isVisiableBoss == true ) {
					cmpField.SetVisiable(true);
				} else {
					cmpField.SetVisiable(false);
				}
			} else {
				cmpField.SetVisiable(_isVisiable);
			}

			// The tap stores the selection, then opens the attack window only if it is not already
			// open, so repeated taps cannot reopen it.
			cmpField.SetTapDelegate((_index, _data) =>{

				TraceLogUtility.Log("# _index : " + _index);
				SetCurrentTerritoryData(_index, _data);

				// 領地戦攻撃ウィンドウ表示
				if(cmpTerriroryAttackWindow_.state_ != CmpUIWindow.State.Open) {
					CmpTouchManager.SetTouchable(false);

					// In the tutorial all window buttons start disabled. Once the window has
					// opened, story 2 plays, then only the attack button is re-enabled and
					// highlighted with a cursor offset of (265, 0, 0).
					if( WarData.GetInstance().isTutorial_ ) {

						cmpTerriroryAttackWindow_.buttonAttack_.enabled = false;
						cmpTerriroryAttackWindow_.buttonBack_.enabled   = false;
						cmpTerriroryAttackWindow_.buttonClose_.enabled  = false;

						cmpTerriroryAttackWindow_.openFinishDelegate_ = () =>{

							StartCoroutine(_LoadAdventure(WarData.TERRITORY_TUTORIAL_STORY_2, ()=>{
								cmpTerriroryAttackWindow_.buttonAttack_.enabled = true;

								// 強調表示
								GameObject emphasisObj = CmpTutorialEmphasisNgUi.Create(cmpTerriroryAttackWindow_.buttonAttack_.gameObject);
								cmpTutorialEmphasisNgUi_ = emphasisObj.GetComponent<CmpTutorialEmphasisNgUi>();
								cmpTutorialEmphasisNgUi_.SetCursolPos(new Vector3(265.0f, 0.0f, 0.0f));
							}));
						};
					}

					cmpTerriroryAttackWindow_.SetWindowData(currentTerritoryData_);
					cmpTerriroryAttackWindow_.Open();
				}
			});

			cmpTerritoryFiedList_.Add(cmpField);
		}

		//キャンセルボタン　どちらもタップの参照渡しする
		cmpTerriroryAttackWindow_.SetCloseBtnCallbck (() =>{
			SetCurrentTerritoryData(-1, null);
			CmpTouchManager.SetTouchable(true);
		});

		//攻撃ボタン
		cmpTerriroryAttackWindow_.SetAttackBtnCallback((_isFood, _isGold, _costFood, _costGold) => {

			// チュートリアルは材料を気にせず戦闘開始
			if( WarData.GetInstance().isTutorial_ == true ) {
				// The tutorial skips the cost checks and the start-war API.
				SetState(STATE.TO_WARSECNE);
				return;
			}

			// Gold is checked before food, so when both are short only the gold window appears.
			// The window opens after the attack window finishes closing, and the delegate clears
			// itself so later closes do not reopen it.
			if(_isGold == false) {
				cmpTerriroryAttackWindow_.closeFinishDelegate_ = () =>{
					//ゴールド不足ウィンドウを開く
					OpenGoldLackWindow(_costGold);
					cmpTerriroryAttackWindow_.closeFinishDelegate_ = null;
				};
				return;
			} else if(_isFood == false) {
				cmpTerriroryAttackWindow_.closeFinishDelegate_ = () =>{
					//フード不足ウィンドウを開く
					OpenFoodLackWindow(_costFood);
					cmpTerriroryAttackWindow_.closeFinishDelegate_ = null;
				};
				return;
			} else {
				// With both resources sufficient, the server is asked to start the war; the
				// callback runs only on success.
				ShowLoadingDialog();
				StartCoroutine(ConnectionStartWar(  (API.Response _res) =>  {

					DismissLoadingDialgog();

					int newGold = _res.json_.GetInt("cost_gold");
					int newFood = _res.json_.GetInt("cost_food");

					// The local balances are reduced by the enemy's listed costs before the gauges
					// animate to the new values.
					Singleton<UserDataManager>.instance.Food -= currentTerritoryData_.enemyData_.costFood_;
					Singleton<UserDataManager>.instance.Gold -= currentTerritoryData_.enemyData_.costGold_;

					SetState(STATE.COST_CONSUMPTION);

					// Written after SetState, but the war scene loads on a later frame through
					// CheckToWarScene, so SetWarIntent still sees this value.
					saveStartTime_    = Time.time;

				}));
				return;
			}
		});
	}

	// ゴールド足りない
	public void OpenGoldLackWindow(int _cost)
	{
		// Loads the prefab asynchronously, parents it under the object named "UI Root", then opens
		// it from a coroutine.
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, 
			(GameObject _prefab) =>
		    {
	                GameObject win = GameObject.Find("UI Root");
	                GameObject obj = NGUITools.AddChild(win, _prefab);
					StartCoroutine( _OpenGoldLackWindow(obj, _cost));
		    }
		);
	}

	private IEnumerator _OpenGoldLackWindow(GameObject _obj, int _cost)
	{
		// Opening is deferred by one frame after the object is added.
		yield return 0;

		// Without the component no window opens, and touch stays disabled from the tap.
		var cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
		if (cmpGoldLackWindow != null)
		{
			// Both closing and a successful purchase give touch back; a purchase also redraws the
			// gold bar from the updated user data.
			cmpGoldLackWindow.OpenWindow(this, _cost);
			cmpGoldLackWindow.closeFinishDelegate_ = () =>
			{
				CmpTouchManager.SetTouchable(true);
			};
			cmpGoldLackWindow.successBuyDelegate_ = () =>
			{
				CmpTouchManager.SetTouchable(true);
				//ゴールドを更新
				cmpBarGold_.SetData(Singleton<UserDataManager>.instance.MaxGold, Singleton<UserDataManager>.instance.Gold, false);
			};
		}
	}

	// フード足りない
	public void OpenFoodLackWindow(int _cost)
	{
		// Food counterpart of OpenGoldLackWindow, with the same one-frame deferral and callbacks.
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIFoodLackWindow.PrefabPath, (GameObject _prefab) =>
	    {
	                GameObject win = GameObject.Find("UI Root");
	                GameObject obj = NGUITools.AddChild(win, _prefab);
					StartCoroutine( _OpenFoodLackWindow(obj, _cost));
	    });
	}

	private IEnumerator _OpenFoodLackWindow(GameObject _obj, int _cost)
	{
		yield return 0;

		var cmpFoodLackWindow = _obj.GetComponent<CmpUIFoodLackWindow>();
		if (cmpFoodLackWindow != null)
		{
			cmpFoodLackWindow.OpenWindow(this, _cost);
			cmpFoodLackWindow.closeFinishDelegate_ = () =>
			{
				CmpTouchManager.SetTouchable(true);
			};
			cmpFoodLackWindow.successBuyDelegate_ = () =>
			{
				CmpTouchManager.SetTouchable(true);
				//フードを更新
				cmpBarFood_.SetData(Singleton<UserDataManager>.instance.MaxFood, Singleton<UserDataManager>.instance.Food, false);
			};
		}
	}

//>///////////////////////////////////////////////////////////////////////////////////
//	Event
//－///////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 状態受信
	/// </summary>
	IEnumerator LoadSceneInit()
	{
		// User status is always fetched first. With no intent, this is a fresh entry: WarData is
		// cleared and refetched. With an intent, the player is returning from battle: the
		// background name and list are captured before refetching, so they still hold pre-battle
		// data.
		yield return StartCoroutine(ConnectionUnitStatus());

		IntentManager.Intent intent = GetIntentData();

		bool isWin = false;
		if( intent == null ) {

			TraceLogUtility.Log("# start WarInfomation API");

			WarData.Clear();

			yield return StartCoroutine(ConnectionWarInformation());

			localTerritoryList_          = WarData.GetInstance().GetTerritoryData();
			prevExtensionLevel_          = WarData.GetInstance().extensionLevel_;
			currentBackgroundImageName_  = WarData.GetInstance().GetBackGroundImageName();

		// Intentから
		} else {

			currentBackgroundImageName_  = WarData.GetInstance().GetBackGroundImageName();

			// 状態復帰はIntent
			localTerritoryList_          = WarData.GetInstance().GetTerritoryData();

			yield return StartCoroutine(ConnectionWarInformation());

			TraceLogUtility.Log("# get intentData");

			// 帰ってきたときの領土戦情報が一致していなければ、最初から
			if(	   currentWarId_ != intent.getInt("PrevWarId", 0)
			    || currentPhase_ != intent.getInt("prevWarPhase", 0)
			    ) {             
				Dialog.DialogManager.CreateDialog("エラー", string.Empty, WarData.ERROR_MSG_WAR_END_PHASE, null, "完了", false, new DialogListener_Common((Dialog.DialogButtonType _type) =>
				{
					//元の画面に戻ってもしかたないので、HOMEに戻る
					if (_type == Dialog.DialogButtonType.Positive)
					{
						Singleton<FadeManager>.instance.LoadLevel("HomeScene");
					}
				}), false, objUIRoot_.transform).Show();

				Singleton<IntentManager>.instance.removeIntent("TerritoryIntent");
				// Stops this coroutine from going further; the scene stays here until the dialog's
				// positive button loads HomeScene.
				while(true)
				{
					yield return 0;
				}
			}

			// A missing result counts as a loss.
			isWin = intent.getBool("WarResult", false);

			// On a loss the fresh data is shown straight away. On a win the pre-battle list is
			// kept so SUPPRESSION can animate the cleared field before swapping it.
			if(isWin == false) {
				localTerritoryList_      = WarData.GetInstance().GetTerritoryData();
			}

			// Both values default to 0 when the intent lacks them.
			currentTerritoryIndex_       = intent.getInt("CurrentTerritoryIndex", 0);
			prevExtensionLevel_          = intent.getInt("PrevExtensionLevel", 0);

			// Removing the intent makes the next entry a fresh start.
			Singleton<IntentManager>.instance.removeIntent("TerritoryIntent");
		}

		// A war that is not matched, or whose status_ is not 1, goes to the information scene; a
		// user without the war tutorial goes to the tutorial; otherwise the map is built.
		if (WarData.GetInstance().isMatching_ == false || WarData.GetInstance().status_ != 1)
		{
			GotoWarInfomation();
		}
		else if (Singleton<UserDataManager>.instance.tutorial.War == false)
		{
			SetState(STATE.TUTORIAL_INIT);
		}
		else
		{
			// The notice manager is optional; its delegates are registered before Load runs.
			if (noticeManager_)
			{
				noticeManager_.noticeWaitDelegate_ = OnNoticeEffectWait;
				noticeManager_.animationDelegate_  = OnNoticeEffectFinish;
				yield return StartCoroutine(noticeManager_.Load());
			}

			// リソースローダー
			yield return StartCoroutine( _LoadResouce() );

			CreateTerritory();

			// A win plays the suppression animation first; otherwise the map waits for input.
			if( isWin == true ) {
				SetState(STATE.SUPPRESSION);
			} else {
				SetState(STATE.WAIT);
			}
		}
	}

	/// <summary>
	/// チュートリアル
	/// 状態受信
	/// </summary>
	IEnumerator _LoadTutorialSceneInit()
	{
		// The tutorial builds local data with CreateTutorialData and makes no server calls.
		TraceLogUtility.Log("# start teritory tutorial");

		WarData.Clear();

		WarData.GetInstance().CreateTutorialData();
		localTerritoryList_          = WarData.GetInstance().GetTerritoryData();
		prevExtensionLevel_          = WarData.GetInstance().extensionLevel_;
		currentBackgroundImageName_  = WarData.GetInstance().GetBackGroundImageName();


		if( noticeManager_ ) {
			noticeManager_.noticeWaitDelegate_ = OnNoticeEffectWait;
			noticeManager_.animationDelegate_  = OnNoticeEffectFinish;
			yield return StartCoroutine(noticeManager_.Load());
		}

		// リソースローダー
		yield return StartCoroutine( _LoadResouce() );

		CreateTerritory();

		SetState(STATE.TUTORIAL_WAIT_SCENE1);
	}

	/// <summary>
	/// Waits a frame, destroys any running adventure, waits again, then starts the story under
	/// objUIRoot_. _callback runs when the story's end delegate fires.
	/// </summary>
	IEnumerator _LoadAdventure(string _storyName, System.Action _callback)
	{
		yield return 0;

		if (cmpAdventureMain_ != null) {
			cmpAdventureMain_.Destroy();
		}
		yield return 0;

		cmpAdventureMain_ = AdventureCall.CallAdventure(objUIRoot_, _storyName, this);
		cmpAdventureMain_.endDelegate_ = () => {
			_callback();
		};
		yield return 0;
	}

	/// <summary>
	/// Does not reset isConnect_, so it relies on the flag being false, as it is when the scene
	/// starts. A retry restarts this coroutine, and the earlier instance keeps waiting on the same
	/// flag, so both finish when the retry succeeds.
	/// </summary>
	IEnumerator ConnectionUnitStatus()
	{
		ShowLoadingDialog();
		Singleton<API.Connector>.instance.GetUserStatus((API.Response _res)=>{
			if (_res.isSuccess()) {
				API.UserStatusData data = _res.ReadUserStatus();
				StatusSet(data);
				isConnect_ = true;
			} else {
				Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate (Dialog.DialogButtonType _type) {
					if (_type == Dialog.DialogButtonType.Positive) {
						StartCoroutine(ConnectionUnitStatus());
					}
				}, true);
			}
			DismissLoadingDialgog();
		}, 0);

		while(isConnect_ == false)yield return 0;
	}

	/// <summary>
	/// 戦績情報取得
	/// </summary>
	IEnumerator ConnectionWarInformation()
	{
		// Reset here because the status request left the flag true.
		ShowLoadingDialog();
		isConnect_ = false;

		Singleton<API.Connector>.instance.GetWarInfomaion((API.Response _res)=>{
			if (_res.isSuccess()) {
				TraceLogUtility.Log("# _ConnectionWarInformation : " + _res.json_.CreateJson() );
				// On success WarData is rebuilt from the response and the war id and phase are
				// recorded for the intent check.
				WarData.GetInstance().CreateWarData(_res.json_);

				currentWarId_ = WarData.GetInstance().id_;
				currentPhase_ = WarData.GetInstance().nowPhase_;

				isConnect_ = true;

			} else {

				int err_code = 0;
				if (_res.resultInfo_ != null) {
					err_code = _res.resultInfo_.err_code_;
				}

				// A war with no active phase shows a dialog leading home and leaves the flag
				// false, so this coroutine keeps waiting. Other errors offer a retry.
				if (err_code == (int)API.ErrorCode.ERR_WAR_NO_PHASE) {
					Dialog.DialogManager.CreateDialog("エラー", string.Empty, WarData.ERROR_MSG_WAR_END_PHASE, null, "完了", false, new DialogListener_Common((Dialog.DialogButtonType _type) =>
					{
						//元の画面に戻ってもしかたないので、HOMEに戻る
						if (_type == Dialog.DialogButtonType.Positive)
						{
							Singleton<FadeManager>.instance.LoadLevel("HomeScene");
						}
					}), false, objUIRoot_.transform).Show();
				} else {
					Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate(Dialog.DialogButtonType _type) {
							if (_type == Dialog.DialogButtonType.Positive) {
								StartCoroutine(ConnectionWarInformation());
							}
					}, false);
				}
			}
			DismissLoadingDialgog();
		});

		while(isConnect_ == false)yield return 0;
	}

	/// <summary>
	/// 敵に対して戦闘開始　渡す敵のIDは現在のTerritoryDataのEnemyDataのIDを渡す
	/// </summary>
	public IEnumerator ConnectionStartWar(ConnectionStartWarCallBack _callBack)
	{
		// A boss field sends rival id 0; otherwise the rival's user id is sent. The id is also
		// kept for the war intent.
		ShowLoadingDialog();
		int rivalUserId = 0;
		if(currentTerritoryData_.isBoss_ == false) {
			rivalUserId = ((TerritoryRivalEnemyData)(currentTerritoryData_.enemyData_)).userId_;
		}

		TraceLogUtility.Log("# _ConnectionStartWar rivalUserId : "       + rivalUserId);
		TraceLogUtility.Log("# _ConnectionStartWar clearStatus : "       + currentTerritoryData_.clearStatus_);
		TraceLogUtility.Log("# _ConnectionStartWar currentTerritoryData_.id_ : "       + currentTerritoryData_.id_);
		saveRivalUserId_ = rivalUserId;
		isConnect_ = false;

		Singleton<API.Connector>.instance.StartWar((API.Response _res)=>{
			if (_res.isSuccess()) {
				isConnect_ = true;
				// The caller's callback runs before this callback dismisses the loading dialog.
				_callBack(_res);
			} else {
				isConnect_ = false;

				int err_code = 0;
				if (_res.resultInfo_ != null) {
					err_code = _res.resultInfo_.err_code_;
				}

				// No active phase or no club membership ends in the home dialog; any other error
				// retries with the same callback.
				if (err_code == (int)API.ErrorCode.ERR_WAR_NO_PHASE || err_code == (int)API.ErrorCode.ERR_WAR_NOT_CLUB) {
					Dialog.DialogManager.CreateDialog("エラー", string.Empty, WarData.ERROR_MSG_WAR_END_PHASE, null, "完了", false, new DialogListener_Common((Dialog.DialogButtonType _type) =>
					{
						//元の画面に戻ってもしかたないので、HOMEに戻る
						if (_type == Dialog.DialogButtonType.Positive)
						{
							Singleton<FadeManager>.instance.LoadLevel("HomeScene");
						}
					}), false, objUIRoot_.transform).Show();
				} else {
					Singleton<API.Connector>.instance.LaunchError(_res, objUIRoot_, delegate(Dialog.DialogButtonType _type) {
							if (_type == Dialog.DialogButtonType.Positive) {
								StartCoroutine(ConnectionStartWar(_callBack));
							}
					}, false);
				}
			}
			DismissLoadingDialgog();
		}, rivalUserId);

		while(isConnect_ == false)yield return 0;
	}

	/// <summary>
	/// Images load fully before sounds start.
	/// </summary>
	IEnumerator _LoadResouce()
	{
		yield return StartCoroutine(_LoadImage());
		yield return StartCoroutine(_LoadSound());
	}

	/// <summary>
	/// 画像読み込み
	/// </summary>
	IEnumerator _LoadImage()
	{
		// Every EffectAsset.Load is awaited with its own flag before the next step uses the
		// result.
		bool        isLoadingSpriteOk = false;
		EffectAsset spriteResource = null;
		EffectAsset.Load("adventure", "UI_AdventureImageTable", (EffectAsset _data) => {
			spriteResource = _data;
			isLoadingSpriteOk = true;
		});
		while(isLoadingSpriteOk == false) yield return 0;

		Sprite     iconEnemyAtk    = spriteResource.ReadImage("territory", "icon_enemy_atk");
		Sprite     iconEnemyDef    = spriteResource.ReadImage("territory", "icon_enemy_def");
		Sprite     iconEnemyHp     = spriteResource.ReadImage("territory", "icon_enemy_hp");
		Sprite     iconAtk         = spriteResource.ReadImage("territory", "icon_atk");
		Sprite     iconDef         = spriteResource.ReadImage("territory", "icon_def");
		Sprite     iconHp          = spriteResource.ReadImage("territory", "icon_hp");

		bool       isLoadingCutIn     = false;
		EffectAsset effectAssetCutIn = null;
		EffectAsset.Load("Territory", "fritzen", (EffectAsset _asset) =>
		{
			effectAssetCutIn = _asset;
			isLoadingCutIn = true;
		});
		while (isLoadingCutIn == false)
		{
			yield return 0;
		}

		Sprite     cutInImage      = effectAssetCutIn.ReadImage("fritzen", "fritzen");

		bool       isLoadingDeath  = false;
		EffectAsset.Load(WarData.EffectDeathName, (EffectAsset _asset) =>
		{
			// The death-effect prefab is stored in WarData so CreateTerritoryFiled can hand it to
			// every field.
			WarData.GetInstance().effectDeathPrefab_ = _asset.GetEffect();
			isLoadingDeath = true;
		});
		while (isLoadingDeath == false)
		{
			yield return 0;
		}

		bool       isLoadingBackground    = false;
		TerritoryBackgroundAsset backgroundAsset = null;
		TerritoryBackgroundAsset.Load(currentBackgroundImageName_, (TerritoryBackgroundAsset _data)=>{
			backgroundAsset = _data;
			isLoadingBackground = true;
		});
		while(isLoadingBackground == false) yield return 0;

		Sprite     backgroundSprite = backgroundAsset.GetSprite();

		// Enemy
		List<List<TerritoryBaseEnemyData>> enemies = WarData.GetInstance().enemies_;
		List<TerritoryBaseEnemyData>       allEnemies = new List<TerritoryBaseEnemyData>();

		int result = 0;
		foreach (TerritoryData value in localTerritoryList_)
		{
			List<TerritoryBaseEnemyData> enemy = enemies[result];
			if(value.clearStatus_ == WarData.CLEAR_STATUS.CLEAR && value.isBoss_ == false) {
				enemy[0].clearSprite_ = WarData.GetInstance().iconBatu_;
			}

			foreach(var data in enemy)
			{
				data.attackSprite_ = iconEnemyAtk;
				data.defenseSprite_ = iconEnemyDef;
				data.hpSprite_ = iconEnemyHp;
			}

			++result;
		}

		// All enemy groups are flattened into one list, so icons are loaded for every enemy, not
		// only for territories in the local list.
		foreach(var array in enemies)
		{
			foreach(var obj in array)
			{
				allEnemies.Add(obj);
			}
		}

		// Keyed by image name, so each image loads once: three enemies sharing one image start one
		// load.
		Dictionary<string, bool> retList = new Dictionary<string, bool>();
		Dictionary<string, UnitAsset> assetList = new Dictionary<string, UnitAsset>();
		
		foreach(var value in allEnemies)
		{
			if(retList.ContainsKey(value.imageName_)) {
				continue;
			}

			retList[value.imageName_] = false;
			assetList[value.imageName_] = null;

			// Completion is recorded under _data.ImgName, which must equal the requested name for
			// the wait below to end. Failed loads are still marked done, so they do not block;
			// only successful ones register an icon with WarData.
			UnitAsset.Load(value.imageName_, (UnitAsset _data) => {
				string _name = _data.ImgName;
				
				if(_data.isSuccess() == true) {
					_data.ReadIconSprite();
					_data.CloseBundle();
					WarData.GetInstance().AddIconSprite(_name, _data.GetIconSprite());
				}
				
				assetList[_name] = _data;
				
				retList[_name] = true;
			});
			// Starts at most one load per frame.
			yield return 0;
		}

		// Polls every frame until each entry is true; an empty map passes after one frame.
		bool check = false;
		while(check == false)
		{
			yield return 0;
			check = true;
			foreach(KeyValuePair<string, bool> pair in retList) {
				if(pair.Value == false) {
					check = false;
					break;
				}
			}
		}

		// The helper assets are destroyed once their sprites have been read.
		Object.Destroy(effectAssetCutIn.gameObject);
		Object.Destroy(spriteResource.gameObject);
	}

	/// <summary>
	/// サウンド読み込み
	/// </summary>
	IEnumerator _LoadSound()
	{
		// Two phases: load each distinct territory SE asset, then read each clip into SoundManager
		// under the Territory category, which _OnDestroy unloads.
		yield return 0;

		Dictionary<string, bool>         retList  = new Dictionary<string, bool>();
		Dictionary<string, SoundAsset>   assetList = new Dictionary<string, SoundAsset>();
		
		TraceLogUtility.Log("1");
		// Enum values that map to the same SE name are loaded only once.
		foreach (SoundResource.SE_TERRITORY_TYPE type in System.Enum.GetValues(typeof(SoundResource.SE_TERRITORY_TYPE)))
		{
			string seName = SoundResource.TerritorySE(type);
			
			if(retList.ContainsKey(seName) == true) continue;
			
			retList[seName]  = false;
			assetList[seName] = null;
			
			SoundAsset.Load(SoundType.SE, seName, (SoundAsset _data) => {
				string _name = _data.name_;
				
				assetList[_name]  = _data;
				retList[_name]    = true;
				TraceLogUtility.Log("//////// ok : " + _name);
			});
			yield return 0;
		}
		
		bool check = false;
		TraceLogUtility.Log("2");
		while(check == false)
		{
			yield return 0;
			check = true;
			foreach(KeyValuePair<string, bool> pair in retList) {
				if(pair.Value == false) {
					check = false;
					TraceLogUtility.Log("wait : " + pair.Key);
					break;
				}
			}
		}
		
		TraceLogUtility.Log("3");
		// Clearing empties retList, so the loop below has nothing to visit; the read phase re-adds
		// each key as false.
		retList.Clear();
		foreach(KeyValuePair<string, bool> pair in retList) {
			retList[pair.Key] = false;
		}
		TraceLogUtility.Log("4");
		check = false;
		foreach(KeyValuePair<string, SoundAsset> pair in assetList)
		{
			string seName   = pair.Key;
			SoundAsset data = pair.Value;
			TraceLogUtility.Log("--- seName=" + seName);
			retList[seName] = false;
			// A null clip is not registered but is still marked done, so the wait cannot stall on
			// it.
			StartCoroutine(data.ReadSound(RCATEGORY.Territory, seName, (AudioClip _clip, string _name)=>{
				if(_clip != null) {
					Singleton<SoundManager>.instance.SetData(SoundType.SE, RCATEGORY.Territory, _name, _clip);
				}
				retList[_name] = true;
			}));
			yield return 0;
		}
		
		TraceLogUtility.Log("5");
		while(check == false)
		{
			yield return 0;
			check = true;
			foreach(KeyValuePair<string, bool> pair in retList) {
				if(pair.Value == false) {
					check = false;
					break;
				}
			}
		}
		TraceLogUtility.Log("6");
	}

	//フェードアウトして隠す
	private IEnumerator TerritoryCompliteFadeOut(){
		// Every 33 ms the alpha drops 0.03 on all fields. The clamp makes it land exactly on 0,
		// which the loop's equality test needs to end.
		do{

			if(timeKeeper_.CheckPassageMillis(33)){

				fieldFadeOutAlpha_ -=0.03f;

				foreach(CmpTerritoryField cmpField in cmpTerritoryFiedList_)
				{
					cmpField.SetSpriteAlpha(fieldFadeOutAlpha_);
				}

				if(fieldFadeOutAlpha_ <= 0){
					fieldFadeOutAlpha_ = 0;
				}

				timeKeeper_.SetTime();
			}
			yield return 0;

		}while(fieldFadeOutAlpha_ != 0f);

		// A changed extension level grows the background first; otherwise the new fields are laid
		// out directly.
		if(prevExtensionLevel_ != WarData.GetInstance().extensionLevel_){
			SetState(STATE.TERRITORY_EXTENSION_BACKGROUND);
		}else{
			SetState(STATE.NEW_TERRITORY_FIELD);
		}
	}

	//領土拡大時にフィールドが表示される
	private IEnumerator NewTerritoryFadeIn(){

		// Starts one field's fade-in every 100 ms; six fields are staggered across about 0.6 s.
		// With no fields the loop is skipped.
		while(newTerritoryStartCount_ != cmpTerritoryFiedList_.Count){
			if(timeKeeper_.CheckPassageMillis(100)){
				cmpTerritoryFiedList_[newTerritoryStartCount_].StartFadeIn(null);
				newTerritoryStartCount_ ++;

				if(newTerritoryStartCount_ >= cmpTerritoryFiedList_.Count){
					newTerritoryStartCount_ = cmpTerritoryFiedList_.Count;
				}
				timeKeeper_.SetTime();
			}
			yield return 0;
		}

		yield return 0;
		// Holds one frame plus one second before returning to WAIT.
		yield return new WaitForSeconds(1f);

		SetState(STATE.WAIT);
	}

	// 領地フィールドタップの設定を保存
	private void SetCurrentTerritoryData(int _index, TerritoryData _data){
		// -1 with null means no field is selected.
		currentTerritoryIndex_     = _index;
		currentTerritoryData_      = _data;
	}

	// Warシーンで使うIntent
	private IntentManager.Intent GetIntentData() {

		IntentManager.Intent intent = Singleton<IntentManager>.instance.getIntent("TerritoryIntent");

		return intent;
	}

	// Warシーンで使うIntent
	// ローカルデータはすべて退避
	private void SetWarIntent() {
		// Builds the WarIntent read by the war scene. An intent is stored even with no selection,
		// but it is then empty.
		IntentManager im     = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = new IntentManager.Intent();

		// タップしているときのみ保存
		if (currentTerritoryData_ != null) {
			intent.putInt( "CurrentTerritoryIndex",     currentTerritoryIndex_ );
			intent.putInt( "PrevExtensionLevel",        prevExtensionLevel_ );
			intent.putObject("CurrentTerritoryData",    currentTerritoryData_ );
			intent.putInt( "MyTotalAttack",             myTotalAttack_ );
			intent.putInt( "currentWarId",              currentWarId_ );
			intent.putInt( "currentPhase",              currentPhase_ );
			intent.putFloat( "saveStartTime",           saveStartTime_ );
			intent.putInt( "saveRivalUserId",           saveRivalUserId_ );
		}

		im.putIntent("WarIntent", intent);
	}

//>///////////////////////////////////////////////////////////////////////////////////
//	Interface
//－///////////////////////////////////////////////////////////////////////////////////

	// データ設定
	private void StatusSet(API.UserStatusData _data)
	{
		// Forwards the status to SetUserStatus, then sets each resource bar that is assigned.
		SetUserStatus(_data);

		if (cmpBarFood_) {
			cmpBarFood_.SetData(_data.food_max_, _data.food_, true);
		}
		if (cmpBarGold_) {
			cmpBarGold_.SetData(_data.money_max_, _data.money_, true);
		}
	}

	// デフォルトUIを非表示
	private void ViewInfmation(bool _isView){
		// Shows DefaultUI when _isView is false, the inverse of SetVisiableDefaultUI.
		objUIRoot_.FindDeep("DefaultUI", true).SetActive(!_isView);
	}

	//領土戦情報へ
	public void GotoWarInfomation()
	{
		Singleton<FadeManager>.instance.LoadLevel("WarInfoScene");
	}

	//戦闘シーンへ
	public void GotoWarScreen()
	{
		// The intent must be stored before the scene load begins.
		SetWarIntent();

		StopBGM(0.0f);
		Singleton<FadeManager>.instance.LoadLevel("WarScene");
	}

	private void SetVisiableDefaultUI(bool _visiable){
		objUIRoot_.FindDeep("DefaultUI", true).SetActive(_visiable);
	}

	private void SetVisiableBlankUI(bool _visiable)
	{
		// Hiding the blank UI also starts the scene BGM, so WAIT and the tutorial start the music.
		if(_visiable == false){
			PlaySceneBGM(1.0f);
		}
		objUIRoot_.FindDeep("BlankUI", true).SetActive(_visiable);
	}

	private void SetVisiableEffectUI(bool _visiable)
	{
		objUIRoot_.FindDeep("EffectUI", true).SetActive(_visiable);
	}

	// 通知終了のリクエスト
	private IEnumerator RequestNoticeClose() {
		// Waits half a second before asking the notice manager to close.
		yield return new WaitForSeconds(0.5f);
		if( noticeManager_ ) {
			noticeManager_.RequestNoticeClose();
		}
	}

	// 戦績情報遷移
	public void OnTapWarInfo()
	{
		TraceLogUtility.Log("# OnTapWarInfo");
		GotoWarInfomation();
	}

	// 全体通知エフェクトウェイト
	public void OnNoticeEffectWait(CmpWarNoticeManager.Type _type) {
	}

	// 全体通知エフェクト終了
	public void OnNoticeEffectFinish(CmpWarNoticeManager.Type _type) {
		// Only Win leads anywhere; other notice types are ignored.
		switch( _type ) {
		case CmpWarNoticeManager.Type.Win:
			SetState(STATE.TERRITORY_EXTENSION_FEAD_OUT);
			break;
		}
	}

	/// <summary>
	/// Hides the effect UI, restarts the BGM only if nothing is playing, then closes the notice
	/// after a short delay.
	/// </summary>
	public void OnTapNextBtn()
	{
		SetVisiableEffectUI(false);

		if (Singleton<SoundManager>.instance.isPlayingBGM() == false)
		{
			PlaySceneBGM(1.0f);
		}

		// 通知ウィンドウを閉じる
		StartCoroutine(RequestNoticeClose());
	}

	/// <summary>
	/// Adapts a delegate to the dialog listener interface. A click forwards its button type and
	/// returns true; a dismiss forwards Close, so handlers that check for Positive ignore it.
	/// </summary>
	private class DialogListener_Common : Dialog.DialogCallbackListener
	{
		public delegate void Action(Dialog.DialogButtonType _type);

		private Action com_;

		public DialogListener_Common(Action _com)
		{
			com_ = _com;
		}

		public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
		{
			com_(_type);

			return true;
		}

		public void OnDismissDialog(int _id)
		{
			com_(Dialog.DialogButtonType.Close);
		}
	}
}
