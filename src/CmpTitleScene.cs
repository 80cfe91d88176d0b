/*
 * Runs the title screen as a state machine polled once per frame. _Update advances state_, and the
 * coroutines it starts, the button handlers and the API callbacks move state_ on when their work
 * finishes. A tap leads either through terms consent or straight to a revision check, then to
 * sign-up or login, then to a faded swap to the download panel. There the master list and resource
 * list are fetched, master tables are written to the local database and verified, asset bundles
 * are checked, and sounds, prefabs and cached master tables are loaded. The loading coroutines
 * report completion through loadState_, which the Loading state polls before it shows the start
 * button; the user's play status decides whether an interrupted hunt, war, endless dungeon or
 * tutorial step is settled first. Failed calls show an error dialog whose button restarts the same
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dialog;

/// <summary>
/// Also receives dialog click and dismiss events through DialogCallbackListener. OnClickDialog and
/// OnDismissDialog tell dialogs apart by comparing the callback id with the id_ of each stored
/// DialogItem.
/// </summary>
public class CmpTitleScene : CmpBaseScene, DialogCallbackListener {

			/// <summary>
			/// Hidden by OnTapButtonDownload when the download stage is restarted from the master
			/// step.
			/// </summary>
			public GameObject downloadButtonObj_;
			/// <summary>
			/// Start button area. It is hidden in _Start and shown again by LoadingFinish once
			/// loading has ended.
			/// </summary>
			public GameObject buttonObj_;
			public GameObject progressObj_;
	        /// <summary>
	        /// Fetched from progressObj_ in _Awake. Both SetProgress overloads write to it only
	        /// when it exists, so the bar does not move if progressObj_ has no UISlider.
	        /// </summary>
	        private UISlider progressSlider_;
			public CmpTakeOverWindow cmpTakeOverWindow_;
			public UILabel appVertionLabel_;
			public UIPanel titlePanel_;
			public UIPanel downloadPanel_;
			/// <summary>
			/// Shown while the master database or the asset bundles are being written, and hidden
			/// again by _Setup and LoadingFinish.
			/// </summary>
			public GameObject centerLabelArea_;
			public UILabel downloadLabel1_;
			public UILabel downloadLabel2_;
			/// <summary>
			/// Holds the connecting dots. It is shown from _Start until _Load hides it, and hiding
			/// it also stops the dot animation at the end of _Update.
			/// </summary>
			public GameObject checkLabelArea_;
			/// <summary>
			/// Shown by _Setup while prefabs, sounds and caches load, and hidden by LoadingFinish.
			/// </summary>
			public GameObject setupLabelArea_;
	        public UILabel checkingLabel_;
	        /// <summary>
	        /// Started by RequestStartDownload and asked to finish by LoadingFinish.
	        /// </summary>
	        public CmpTitleLoadAnim cmpLoadAnim_;
	        /// <summary>
	        /// Opened by OnTouchScreen for users without an account. Its consent callback,
	        /// OnConsentTerms, starts the revision check.
	        /// </summary>
	        public CmpUITermsOfServiceWindow cmpTermsOfServiceWindow_;
	        
	        /// <summary>
	        /// Prefab shown through DialogManager.CustomDialog when login reports an invalid or
	        /// suspended account. It is moved to the origin to show it and to y = -1000 when it is
	        /// dismissed.
	        /// </summary>
	        public CmpUIDialog blackListErrorObject_ = null;
	        public DialogItem blackListDialog_ = null;

			/// <summary>
			/// Hidden in _Awake and again when the download screen appears.
			/// </summary>
			public GameObject debugAreaObject_;   // ← debug

	
			private FadeManager fadeManager_;

			/// <summary>
			/// Set true in _Start and false in Init. Together with isLogin_ it gates
			/// OnTapButtonHome, which returns early while either flag is true.
			/// </summary>
			private bool isLoad_;
	        /// <summary>
	        /// Set true by the first accepted OnTapButtonHome, so later taps are ignored and only
	        /// one scene change starts.
	        /// </summary>
	        private bool isLogin_;
	        /// <summary>
	        /// Current step of the title flow. It starts at Begin and becomes Init in _Start; after
	        /// that _Update and the coroutines and callbacks below move it on.
	        /// </summary>
	        private State state_ = State.Begin;
	        /// <summary>
	        /// Progress marker of the loading chain started from LoadSetup. The Loading state
	        /// finishes only when some coroutine sets it to End, so a path that never sets End
	        /// leaves the screen in Loading.
	        /// </summary>
	        private LoadState loadState_;
	        /// <summary>
	        /// Set when _Update finds UserId 0 and starts sign-up. LoginComplete and
	        /// TakeOverFinishConnect then send the push setting before the download screen opens.
	        /// </summary>
	        private bool isFirstLogin_ = false;
	        /// <summary>
	        /// Master list returned by GetMasterList. Each master writer reads its table from this
	        /// object, and _OnDestroy destroys it.
	        /// </summary>
	        private JsonData masterJson_;
	        private DialogItem dbClearDialog_ = null;
	        private DialogItem debugDBClearDialog_ = null;
	        /// <summary>
	        /// URL taken from the last resource entry whose type is ITEM_RESOURCES.Normal. If the
	        /// list has no such entry, the previous value stays.
	        /// </summary>
	        private string assetBundleUrl_;
	        /// <summary>
	        /// Text fetched from assetBundleUrl_, or null when there is no URL or the download
	        /// reports an error. _AssetBundleCheck passes it to AssetBundleVersions.Load.
	        /// </summary>
	        private string assetBundleText_;
	        /// <summary>
	        /// Filled by CmpHuntingScene.StartConnectResult when a hunt or an endless dungeon is
	        /// recovered. While it is null, OnTapButtonHome goes home or into the tutorial;
	        /// otherwise it goes to a hunting scene.
	        /// </summary>
	        private HuntingNeedData huntNeedData_;
			/// <summary>
			/// Built from the EndlessDungeonEnd reply after a recovered endless run is closed. When
			/// it is set, the start button opens the endless result scene instead of re-entering
			/// the dungeon.
			/// </summary>
			private EndlessResultNeedData endlessResultNeedData_;

			/// <summary>
			/// Progress scale of the master connection phase. While the master call is waiting the
			/// bar creeps up to 90 of 100, and ConnectResourcesSetup then sets it to 100.
			/// </summary>
			private static readonly int PROGRESS_CHECK_MAX1 = 100;
	        /// <summary>
	        /// The resource phase counts two steps: the resource list received, then the bundle
	        /// list downloaded.
	        /// </summary>
	        private static readonly int PROGRESS_CHECK_MAX2 = 2;
	        /// <summary>
	        /// Unscaled seconds spent waiting on the master call. _Update floors this value into a
	        /// progress index, so the bar gains 1% per second; after 12.7 s it shows 12%.
	        /// </summary>
	        private float checkMasterProgressCounter_ = 0;
	        /// <summary>
	        /// Last index shown. SetProgress runs only when the floored counter grows past it, and
	        /// a retry sets it to -1 so that index 0 counts as new again.
	        /// </summary>
	        private int lastCheckMasterProgressIndex_ = 0;
	        /// <summary>
	        /// Freezes the creeping bar while a master error dialog is open. It is cleared before
	        /// the retry.
	        /// </summary>
	        private bool isMasterApiStop_ = false;
	        
	        /// <summary>
	        /// Number of steps in _WriteMasterDB. Steps 0 to 24 map to 0% to 100%; step 6 gives 6 /
	        /// 24 = 0.25 and shows 25%.
	        /// </summary>
	        private static readonly int PROGRESS_DB_MAX = 24;

	        /// <summary>
	        /// Counts database rebuild retries since the last LoadSetup. When it is above 2, the DB
	        /// error dialog adds a button back to the title.
	        /// </summary>
	        private int dbCheckTryCount_ = 0;
	        /// <summary>
	        /// Kept so OnDismissDialog can match the dismissed dialog id and choose between retry
	        /// and title.
	        /// </summary>
	        private DialogItem dbCheckErrorDialog_ = null;
			/// <summary>
			/// Endless dungeon error dialog. A positive dismissal closes the run through
			/// EndlessDungeonFinishConnector().
			/// </summary>
			private DialogItem endlessErrorDialog_ = null;

	        // 接続中
	        private float checkTextAnimCounter_ = 0;
	        /// <summary>
	        /// Last table index applied to the label. The label is rewritten only when this index
	        /// changes.
	        /// </summary>
	        private int lastCheckAnimIndex_ = 0;
	        /// <summary>
	        /// The end of _Update adds five units per second to checkTextAnimCounter_ and uses the
	        /// value modulo 5 as an index into this table. Index 0 is skipped because an index
	        /// above 0 is required, so each one-second cycle shows entries 1 to 4: an empty label,
	        /// then one, two and three dots.
	        /// </summary>
	        private static readonly string[] CheckTextTable =
			{
	            string.Empty,
	            string.Empty,
	            ".",
	            "..",
	            "...",
	        };

	        /// <summary>
	        /// Stage markers of the loading chain. Within this class only End is compared, by the
	        /// Loading state.
	        /// </summary>
	        private enum LoadState {
	            Prefab,
	            Master_unit,
	            Setup,
	            End,
	        }

	        /// <summary>
	        /// Steps of the title flow in rough order. Several of them are only waiting points,
	        /// where _Update does nothing while a coroutine or callback moves state_ on.
	        /// </summary>
	        private enum State {
	            Begin,
	            Init,
	            TitleWait,
	            ConnectTakeover,
	            ConnectVersion,
	            ConnectLoginSetup,
	            ConnectLogin,
	            DownloadScreen,
	            Wait,
	            ConnectMasterSetup,
	            ConnectMaster,
	            ConnectResourcesSetup,
	            ConnectResources,
	            LoadSetup,
	            Loading,
	            Idle,
	            StartSetup,
	            Start,
	        }

			/// <summary>
			/// Drops the scene references on teardown, and destroys the master JSON if the download
			/// stage left it alive.
			/// </summary>
			public override void _OnDestroy() {
				fadeManager_ = null;
				downloadButtonObj_ = null;
				buttonObj_ = null;
				progressObj_ = null;
				progressSlider_ = null;
				cmpTakeOverWindow_ = null;
				appVertionLabel_ = null;
				cmpTermsOfServiceWindow_ = null;
				titlePanel_ = null;
				downloadPanel_ = null;
				if(masterJson_ != null) {
					masterJson_.Destroy();
					masterJson_ = null;
				}
				dbClearDialog_ = null;
				debugDBClearDialog_ = null;
				centerLabelArea_ = null;
				checkLabelArea_ = null;
				setupLabelArea_ = null;
				checkingLabel_ = null;
				downloadLabel1_ = null;
				downloadLabel2_ = null;
				debugAreaObject_ = null;
				cmpLoadAnim_ = null;
				huntNeedData_ = null;
				endlessResultNeedData_ = null;
				blackListErrorObject_ = null;
				blackListDialog_ = null;
				endlessErrorDialog_ = null;
				dbCheckErrorDialog_ = null;
			}

	        /// <summary>
	        /// Caches the FadeManager singleton used by the scene loaders, and hides the debug area
	        /// before the first frame.
	        /// </summary>
	        public override void _Awake() {
				fadeManager_ = Singleton<FadeManager>.instance;
				if(progressObj_ != null) {
	                progressSlider_ = progressObj_.GetComponent<UISlider>();
	            }

				debugAreaObject_.SetActive(false);            // ← debug
			}

	    /// <summary>
	    /// Resets the title screen. Only the check label area is shown, the takeover and terms
	    /// windows get their callbacks, the version label is filled, and the title panel replaces
	    /// the download panel. state_ moves to Init so that the next _Update runs Init.
	    /// </summary>
	    public override void _Start() {
				// BGMを止める
				Singleton<SoundManager>.instance.StopBGM(1.0f);

				if(buttonObj_ != null) {
						buttonObj_.SetActive(false);
		        }
	            if(centerLabelArea_ != null) {
	                centerLabelArea_.SetActive(false);
	            }
	            if(setupLabelArea_ != null) {
	                setupLabelArea_.SetActive(false);
	            }
	            if(checkLabelArea_ != null) {
	                checkLabelArea_.SetActive(true);
	            }
				// The takeover window reports success through OnTakeOverComplete and its closing
				// through OnTakeOverWindowFinish.
				if(cmpTakeOverWindow_) {
						cmpTakeOverWindow_.takeOverCompleteDelegate_ = OnTakeOverComplete;
		            cmpTakeOverWindow_.closeFinishDelegate_ = OnTakeOverWindowFinish;
				}
				if(appVertionLabel_) {
					// バージョン表示
					string appVer = VersionCheck.GetAppVersionName_Android();
					// An empty version name disables the label; the text below is still set.
					if(string.IsNullOrEmpty(appVer)) {
						appVertionLabel_.enabled = false;
					}
						appVertionLabel_.text = string.Format("Ver.{0}", appVer);
		        }
				if(titlePanel_) {
					titlePanel_.gameObject.SetActive(true);
		        }
				if(downloadPanel_) {
					downloadPanel_.gameObject.SetActive(false);
		        }
				if(cmpTermsOfServiceWindow_) {
					cmpTermsOfServiceWindow_.consentDelegate_ = OnConsentTerms;
				}
				// isLoad_ stays true until Init clears it on the next frame, so taps on the start
				// button in between are ignored.
				isLoad_ = true;
				isLogin_ = false;
				isFirstLogin_ = false;
				state_ = State.Init;
	            // A negative counter keeps the connecting dots idle on the title page.
	            checkTextAnimCounter_ = -1.0f;
			}

#region AppsFlyerTest
				/// <summary>
				/// Waits one frame, logs the AppsFlyer id and reports an af_tutorial_completion
				/// event with af_success true and af_content_id 1. _Update starts it every time it
				/// handles the Init state.
				/// </summary>
				private IEnumerator AppsFlyerTest()
				{
					yield return 0;

					TraceLogUtility.Log("AppsFlyer user id : " +AppsFlyer.getAppsFlyerId());
					var values = new Dictionary<string, string>();
					values.Add("af_success", "true");
					values.Add("af_content_id", "1");
					AppsFlyer.trackRichEvent ("af_tutorial_completion", values);
				}
#endregion

			/// <summary>
			/// Runs one step of the state machine per frame. Each setup state starts a coroutine
			/// and moves at once to the matching wait state, so the coroutine starts only once even
			/// when its reply takes many frames.
			/// </summary>
			public override void _Update () {
				switch(state_) {
				case State.Begin:
					// 更新待ち
					break;

				case State.Init:
					// 初期化
					Init();

					// From TitleWait only OnTouchScreen, OnTakeOverButton or a button handler can
					// move the flow on.
					state_ = State.TitleWait;
				
					StartCoroutine(AppsFlyerTest());
					break;
				case State.TitleWait:
					// ユーザ入力待ち
					break;

				case State.ConnectTakeover:
					break;

	             case State.ConnectVersion:
			            // バージョンチェック
					break;
				case State.ConnectLoginSetup:
						// ログイン
						TraceLogUtility.Log("CmpTitleScene _Update ConnectLoginSetup");
			            // A UserId of 0 means no account is stored, so the sign-up chain runs
			            // first and ends in Connect_Login. Any other id starts login directly.
			            if(Singleton<UserDataManager>.instance.UserId == 0) {
			                isFirstLogin_ = true;
			                StartCoroutine(Connect_FirstLogin());
						}
						else {
							StartCoroutine(Connect_Login());
						}
						// Moving to ConnectLogin at once keeps the login chain from being started
						// twice. LoginComplete later moves the flow on.
						state_ = State.ConnectLogin;
					break;
				case State.ConnectLogin:
			            // ログイン
					break;
					// 画面遷移
				case State.Wait:
					break;
				case State.ConnectMasterSetup:
						// マスターDL準備
		            SetProgress(0, PROGRESS_CHECK_MAX1, false);
		            // Resets the creeping bar and its counters, so a second pass through this
		            // state starts again at 0%.
		            checkMasterProgressCounter_ = 0;
		            lastCheckMasterProgressIndex_ = 0;
		            isMasterApiStop_ = false;
			            TraceLogUtility.Log("CmpTitleScene _Update ConnectMasterSetup");
			            // The saved master_db flag is 0 on a first run, after a new master
			            // revision, after a repair request or after the forced rebuild in
			            // VersionCheck_Next. In that case the master list is downloaded; otherwise
			            // the flow goes straight to resources.
			            bool hasDB = ((SaveDataManager.GetInstance().Get(SaveData.SD_INT.master_db, 0) == 0) ? true : false );
						
						if(hasDB) {
							StartCoroutine(_ConnectMaster());
			                state_ = State.ConnectMaster;
			            }
			            else {
			                // With the flag at 1 the master download is skipped, and _Load later
			                // reuses the stored database.
			                state_ = State.ConnectResourcesSetup;
			            }
					break;
	            case State.ConnectMaster:
			            // マスターダウンロード用API接続
			            if(!isMasterApiStop_) {
							// Unscaled time keeps the bar moving even when Time.timeScale is 0.
							checkMasterProgressCounter_ += Time.unscaledDeltaTime;
							int checkIndex = Mathf.FloorToInt(checkMasterProgressCounter_);
							// Caps the creeping bar at 90 so that it stays below full until the
							// reply arrives. Comparing with the last index avoids writing the same
							// value every frame.
							if(checkIndex <= 90 && lastCheckMasterProgressIndex_ < checkIndex) {
								SetProgress(checkIndex, PROGRESS_CHECK_MAX1, false);
			                    lastCheckMasterProgressIndex_ = checkIndex;
			                }
			            }
					break;
				case State.ConnectResourcesSetup:
						// リソースダウンロード用API接続
		            SetProgress(100, PROGRESS_CHECK_MAX1, false);
					// The bar was just set full for the connection phase. _ConnectResource resets
					// it to 0 of 2 after a short pause.
					StartCoroutine(_ConnectResource());
					state_ = State.ConnectResources;
					break;

	            case State.ConnectResources:
			            // API接続待ち
					break;
				case State.LoadSetup:
						// 静的ファイルの用意
		            Singleton<TraceLogQue>.instance.SendMessage("LoadSetup");
		            // Retries of the DB check count from zero for each new load.
		            dbCheckTryCount_ = 0;
					StartCoroutine(_Load());
					state_ = State.Loading;
					break;
				case State.Loading:
						// データロード待ち
					if(loadState_ == LoadState.End) {
						// Runs only once, because state_ becomes Idle right after. It shows the
						// start button and applies the push and sound settings.
						LoadingFinish();
		                state_ = State.Idle;
					}
					break;
				case State.Idle:
						// なんもしない
					break;
				case State.StartSetup:
					state_ = State.Start;
					break;
				case State.Start:
						// ネットワーク処理待ち/画面終了待ち
					break;	
				}

	        // Animates the connecting dots only while the checking label exists, the counter is
	        // not negative and the check area is shown. _Load hides that area, which ends the
	        // animation.
	        if( checkingLabel_ != null && 0.0f <= checkTextAnimCounter_ && checkLabelArea_ != null && checkLabelArea_.activeSelf ) {
	            // Five units per second make the modulo-5 index cycle once a second. After 0.5 s
	            // the counter is 2.5, the index is 2, and two dots are shown.
	            checkTextAnimCounter_ += Time.deltaTime * 5.0f;
	            int checkAnimIndex = Mathf.FloorToInt(checkTextAnimCounter_%5);
	            if( lastCheckAnimIndex_ != checkAnimIndex ) {
	                // Index 0 leaves the label as it was; every other index inside the table
	                // replaces the text.
	                if( 0<checkAnimIndex && checkAnimIndex < CheckTextTable.Length ) {
	                    checkingLabel_.text = CheckTextTable[checkAnimIndex];
	                }
	                lastCheckAnimIndex_ = checkAnimIndex;
	            }
	        }
		}

	    /// <summary>
	    /// Starts the revision request and marks ConnectVersion, which tells VersionCheck_Next to
	    /// continue to login rather than to the takeover window.
	    /// </summary>
	    private void StartVersionCheck() {
				StartCoroutine(Connect_VersionCheck());
				state_ = State.ConnectVersion;
		}
		
#region INIT

		/// <summary>
		/// Clears the load and login guards so the start button can work. It also zeroes the bar
		/// and the download labels and logs the title screen view when Google Analytics is present.
		/// </summary>
		private void Init() {
			API.Connector apiConnector = Singleton<API.Connector>.instance;
			apiConnector = null;
			isLoad_ = false;
	        isLogin_ = false;

	        // 0 of 1000 gives an empty bar with the download labels hidden.
	        SetProgress(0, 1000, false);
	        if(downloadLabel1_) {
	            downloadLabel1_.text = string.Empty;
	        }
	        if(downloadLabel2_) {
	            downloadLabel2_.text = string.Empty;
	        }

            if(GoogleAnalyticsManager.Instance != null) {
                GoogleAnalyticsManager.Instance.LogScreen(GoogleAnalyticsManager.Screen.Title);
            }

	        Singleton<TraceLogQue>.instance.SendMessage("Init");
		}

		// ロード終了
	    private void LoadingFinish() {
			// Ends loading. It hides the progress label areas, shows the start button, lets the
			// load animation finish and applies the stored push and sound settings.
			if(centerLabelArea_ != null) {
	            centerLabelArea_.SetActive(false);
	        }
	        if(setupLabelArea_ != null) {
	            setupLabelArea_.SetActive(false);
	        }
	        
			if(buttonObj_ != null) {
				buttonObj_.SetActive(true);
	        }

	        if(cmpLoadAnim_) {
	            cmpLoadAnim_.RequestFinish();
	        }
			
	        // プッシュ設定読み込み
	        SetPushSetting();
	        SetSoundSetting();
	    }

	    /// <summary>
	    /// Notifications are enabled only when the stored push flag equals 1; any other value turns
	    /// them off.
	    /// </summary>
	    private void SetPushSetting(){
	        int push = Singleton<UserDataManager>.instance.PushNoticeFlag;
	        Singleton<FelloManager>.instance.SetNotificationEnable(push == 1 ? true : false);
	        TraceLogUtility.Log("////////////////////// Push="+push);
	    }

	    /// <summary>
	    /// Volumes come from the server-side client setting when its string is non-empty. Otherwise
	    /// they come from the locally saved volumes, which default to 1.0 when none were saved.
	    /// </summary>
	    private void SetSoundSetting(){
	        bool setSettingData = false;
	        if(!String.IsNullOrEmpty(Singleton<UserDataManager>.instance.ClientSetting) ){
	            Singleton<SoundManager>.instance.SetVolume(SoundType.BGM, Singleton<UserDataManager>.instance.ClientSettingData.BgVolume);
				Singleton<SoundManager>.instance.SetVolume(SoundType.SE,  Singleton<UserDataManager>.instance.ClientSettingData.SeVolume);
	            setSettingData = true;
	        }
	        if(setSettingData == false) {
				float bgmVolume = SaveDataManager.GetInstance().Get(SaveData.SD_FLOAT.volume_bgm, 1.0f);
				float seVolume  = SaveDataManager.GetInstance().Get(SaveData.SD_FLOAT.volume_se,  1.0f);
	            TraceLogUtility.Log("SetSoundSetting fromSaveData bgmVolume:"+bgmVolume + " / seVolume:"+seVolume);
	            Singleton<SoundManager>.instance.SetVolume(SoundType.BGM, bgmVolume);
	            Singleton<SoundManager>.instance.SetVolume(SoundType.SE, seVolume);
	            setSettingData = true;
	        }
	    }

	    /// <summary>
	    /// Waits a frame, marks DownloadScreen and starts a fade-in. The fade-in's completion
	    /// callback swaps the panels in ShowDownloadScreen.
	    /// </summary>
	    private IEnumerator RequestDownloadScreen() {
	        yield return 0;
			state_ = State.DownloadScreen;
	        Singleton<FadeManager>.instance.FadeStart(FadeManager.Type.FadeIn);
	        Singleton<FadeManager>.instance.SetDelegateSimpleFadeIn(() => {
	            StartCoroutine(ShowDownloadScreen());
	        });
	        yield return 0;
	    }

	    /// <summary>
	    /// Clears the fade-in callback first so it cannot start this coroutine again. It then swaps
	    /// the title panel for the download panel one frame at a time behind the fade, and fades
	    /// back out.
	    /// </summary>
	    private IEnumerator ShowDownloadScreen() {
	        Singleton<FadeManager>.instance.SetDelegateSimpleFadeIn(null);
	        yield return 0;
			if(titlePanel_) {
				titlePanel_.gameObject.SetActive(false);
	        }
	        if(debugAreaObject_ != null) {
	            debugAreaObject_.SetActive(false);
	        }
	        yield return 0;
			if(downloadPanel_) {
				downloadPanel_.gameObject.SetActive(true);
	        }
	        yield return 0;
	        Singleton<FadeManager>.instance.FadeStart(FadeManager.Type.FadeOut);
	        // When the fade-out ends, state_ becomes Wait and the download request starts; until
	        // then _Update does nothing.
	        Singleton<FadeManager>.instance.SetDelegateSimpleFadeOut(() => {
	            state_ = State.Wait;
	            TraceLogUtility.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@");
	            StartCoroutine(RequestStartDownload());
	        });
	        yield return 0;
	    }

	    /// <summary>
	    /// Starts the load animation and turns on the connecting dots by setting the counter to 0.
	    /// A frame later it hands control to ConnectMasterSetup, which begins the whole download
	    /// and load chain.
	    /// </summary>
	    private IEnumerator RequestStartDownload() {
	        yield return 0;
			if(cmpLoadAnim_) {
				cmpLoadAnim_.RequestStart();
	        }
	        checkTextAnimCounter_ = 0.0f;
	        yield return 0;
			state_ = State.ConnectMasterSetup;
		}

        /// <summary>
        /// Attaches the window to this scene and centres it, then opens it on the next frame.
        /// </summary>
        private IEnumerator ShowTakeOverWindow() {
	        yield return 0;
			if(cmpTakeOverWindow_) {
				cmpTakeOverWindow_.SetBaseScene(this);
				cmpTakeOverWindow_.transform.localPosition = Vector3.zero;
	        }
	        yield return 0;
			if(cmpTakeOverWindow_) {
				cmpTakeOverWindow_.Open();
	        }
	    }

#endregion
#region DOWNLOAD

	    /// <summary>
	    /// Requests the master list. On success it stores the JSON and moves to
	    /// ConnectResourcesSetup. On failure it freezes the creeping bar and shows an error whose
	    /// button resets the bar counters and calls this coroutine again.
	    /// </summary>
	    private IEnumerator _ConnectMaster() {
	        Singleton<TraceLogQue>.instance.SendMessage("[API] Master Connect");
	        yield return 0;
	        ShowLoadingDialog();
	        yield return 0;
	        Singleton<API.Connector>.instance.GetMasterList(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    // Only kept here; the JSON is written to the database later, when _Load
	                    // runs _WriteMasterDB.
	                    masterJson_ = _res.json_;
	                    Singleton<TraceLogQue>.instance.SendMessage("[API] Master Complete");
	                    state_ = State.ConnectResourcesSetup;
	                } else {
	                    isMasterApiStop_ = true;
	                    DismissLoadingDialgog();
	                    Singleton<TraceLogQue>.instance.SendMessage("[API] Master Failure");
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                    isMasterApiStop_ = false;
	                                    checkMasterProgressCounter_ = 0;
	                                    // With -1, index 0 counts as new after the counter
	                                    // restarts at 0.
	                                    lastCheckMasterProgressIndex_ = -1;
	                                    StartCoroutine(_ConnectMaster());
	                             }, false);
	                }
	            });
	    }

	    /// <summary>
	    /// Requests the resource list after a 0.2 s pause and keeps the bundle list URL from it,
	    /// then continues in _ConnectResourceComplete. A failure shows an error whose button
	    /// repeats this request.
	    /// </summary>
	    private IEnumerator _ConnectResource() {
	        ShowLoadingDialog();
	        yield return new WaitForSeconds(0.2f);
	        
	        SetProgress(0, PROGRESS_CHECK_MAX2, false);
	        
	        Singleton<TraceLogQue>.instance.SendMessage("[API] Resource Connect");
	        yield return 0;
	        Singleton<API.Connector>.instance.GetResources(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    Singleton<TraceLogQue>.instance.SendMessage("[API] Resource Complete");
	                    API.Resources[] addList = _res.ReadResources();
	                    if(addList != null) {
	                        // When several entries have the Normal type, the last one in the list
	                        // wins.
	                        foreach(API.Resources data in addList) {
	                            if(data.resType_==(int)ITEM_RESOURCES.Normal) {
	                                assetBundleUrl_ = data.url_;
	                            }
	                        }
	                    }
	                    
	                    StartCoroutine(_ConnectResourceComplete());
	                } else {
	                    DismissLoadingDialgog();
	                    Singleton<TraceLogQue>.instance.SendMessage("[API] Resource Failure");
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                 StartCoroutine(_ConnectResource());
	                                }, false);
	                }
	            });
	    }

	    /// <summary>
	    /// Marks the first of the two resource steps as done and starts the bundle list download.
	    /// </summary>
	    private IEnumerator _ConnectResourceComplete() {
	        SetProgress(1, PROGRESS_CHECK_MAX2, false);

	        yield return 0;
	        StartCoroutine(_DownloadAssetBundleList());
	    }

	    /// <summary>
	    /// Fetches the bundle list text with WWW when a URL is known. An error or a missing URL
	    /// leaves assetBundleText_ null, and loading still continues to LoadSetup.
	    /// </summary>
	    private IEnumerator _DownloadAssetBundleList() {
	        yield return 0;
	        if(!string.IsNullOrEmpty(assetBundleUrl_)) {
	            TraceLogUtility.Log("assetBundleUrl_="+assetBundleUrl_);
	            using (var www = new WWW(assetBundleUrl_)) {
	                yield return www;
	                // Polls until the request reports done after the first yield.
	                while (!www.isDone) {
	                    yield return 0;
	                }

	                if (!string.IsNullOrEmpty(www.error)) {
	                    TraceLogUtility.Log("[DownloadAssetBundleList] WWW error="+www.error);
	                    assetBundleText_ = null;
	                    TraceLogUtility.Log(string.Empty+www.text);
	                }
	                else {
	                    assetBundleText_ = www.text;
	                }
	            }
	            yield return 0;
	        }
	        else {
	            assetBundleText_ = null;
	        }
	        // The loading dialog opened in _ConnectResource stays up through the download and is
	        // closed here.
	        DismissLoadingDialgog();
	        yield return 0;
	        SetProgress(2, PROGRESS_CHECK_MAX2, false);
	        // LoadSetup starts _Load on the next frame.
	        state_ = State.LoadSetup;
	    }

	    /// <summary>
	    /// Hides the checking dots and, when the saved flag asks for it, rebuilds and verifies the
	    /// master database. It then checks asset bundles when no check date is stored, and finally
	    /// starts _Setup.
	    /// </summary>
	    private IEnumerator _Load() {
	        if(progressObj_ != null) {
	            // The progress bar becomes visible only when the static data starts loading.
	            progressObj_.SetActive(true);
	        }
	        if(checkLabelArea_ != null) {
	            checkLabelArea_.SetActive(false);
	        }

	        bool hasDB = ((SaveDataManager.GetInstance().Get(SaveData.SD_INT.master_db, 0) == 0) ? true : false );


	        if(hasDB) {
	          Singleton<TraceLogQue>.instance.SendMessage("[Master] Write");
	          // The database is rebuilt from masterJson_, and then every table is read back. Only
	          // a full pass sets master_db to 1, so the next start skips the download.
	          yield return StartCoroutine(_WriteMasterDB());

	          bool isCheck = false;
	          yield return StartCoroutine(_CheckDB((bool _result) => {
	              isCheck = _result;
	          }));

	          if(isCheck) {
	              SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_db, 1);
	          }
	          else {
	              // After a failed check the chain stops here and loadState_ does not reach End.
	              // The screen stays in Loading until the dialog leads to a retry or back to the
	              // title.
	              StartCoroutine(WritingDbErrorDialog());
	              yield break;
	          }
	        }

	        yield return new WaitForSeconds(0.5f);

	        int lastUpdate = SaveDataManager.GetInstance().Get(SaveData.SD_INT.assetbundle_last_update, 0);
	        // A stored date of 0 means a bundle check is due: either none was ever done, or the
	        // revision check or the cache button reset the date.
	        if(lastUpdate == 0){
	            loadState_ = LoadState.Master_unit;
	            yield return StartCoroutine(_AssetBundleCheck());
	            yield return new WaitForSeconds(0.5f);
	        }
	        
	        // Stores the current time, converted by CommonUtility.DateToTime and cast to int, as
	        // the date of this check. VersionCheck_Next reads it back with UnixToDate.
	        if(lastUpdate == 0){
	            System.DateTime time = DateTime.Now;
	            long lastTime = CommonUtility.DateToTime(time);
	            SaveDataManager.GetInstance().Set(SaveData.SD_INT.assetbundle_last_update, (int)lastTime);
	        }
	        
	        // _Setup is started without waiting; _Load ends here and the chain continues in
	        // _Setup.
	        StartCoroutine(_Setup());
	    }

	    /// <summary>
	    /// Deletes the partly written database, counts the attempt and runs the whole _Load again,
	    /// including the master write and the check.
	    /// </summary>
	    private IEnumerator WritingDbRetry() {
	        yield return 0;
	        MasterAccess.DeleteDB();
	        yield return 0;
	        ++dbCheckTryCount_;
	        StartCoroutine(_Load());
	    }

	    /// <summary>
	    /// Shows the DB error dialog with a retry button. When dbCheckTryCount_ is 3 or more, that
	    /// is after the third retry has also failed, the text asks for a restart and a button back
	    /// to the title is added.
	    /// </summary>
	    private IEnumerator WritingDbErrorDialog() {
	        string text = "DBデータ作成でエラーが発生しました。";
	        
	        string negativeBtn = null;
	        if(2 < dbCheckTryCount_) {
	            text = "DBデータ作成でエラーが発生しました。\nアプリを再起動してお試しください。";
	            negativeBtn = "タイトルへ";
	        }
	        
	        yield return 0;
	        // This scene is passed as listener, so the choice arrives in OnDismissDialog.
	        dbCheckErrorDialog_ = DialogManager.CreateDialog("DBデータエラー", null, text, negativeBtn, "リトライ", false, (DialogCallbackListener)this, false, GameObject.Find("UI Root").transform);
	        yield return 0;
	        if(dbCheckErrorDialog_ != null) {
	            dbCheckErrorDialog_.Show();
	        }
	    }

	    /// <summary>
	    /// Loads what later scenes rely on. It waits for the asset cache, loads the UI atlas and
	    /// the dialog prefabs, then the sounds, the cached master tables and the material icon
	    /// atlas, and finally fetches the user status.
	    /// </summary>
	    private IEnumerator _Setup(){
			if(centerLabelArea_ != null) {
	            centerLabelArea_.SetActive(false);
	        }

	        yield return 0;
	        
			if(setupLabelArea_ != null) {
	            setupLabelArea_.SetActive(true);
	        }
	        // Caching.ready turns true once Unity's bundle cache can be used; the coroutine polls
	        // it every frame.
	        while (!Caching.ready) {
	            yield return 0;
	        }

	        SetProgress(100, 100, false);
	        if(downloadLabel1_) {
	            downloadLabel1_.enabled = true;
	            downloadLabel1_.text = "セットアップ中・・・";
	        }
	        
	        loadState_ = LoadState.Prefab;
	        
	        yield return 0;
	        // Reads the purchase singleton instance here; the local variable is not used
	        // afterwards.
	        InAppPurchaseSingleton inAppPurchase = Singleton<InAppPurchaseSingleton>.instance;
	        yield return 0;
	        
	        // プレファブ読み込み
	        Singleton<ResourceLoader>.instance.LoadPrefab("Image/Atlas/UI_1_Atlas");
	        Singleton<TraceLogQue>.instance.SendMessage("[Atlas] Load");
	        yield return 0;
	        DialogManager.Load();
	        Singleton<TraceLogQue>.instance.SendMessage("[Prefab] Dialog Load");
	        
	        yield return 0;
	        loadState_ = LoadState.Setup;
	        
	        yield return StartCoroutine(_SoundLoad());
	        yield return 0;
	        yield return StartCoroutine(_MasterLoad());
	        yield return 0;

			if (downloadLabel1_)
			{
				downloadLabel1_.enabled = false;
			}


			bool loadMaterialIcon = false;
			// The icon atlas arrives through a callback, and the loop below yields frames until
			// that callback has run.
			Singleton<MaterialIconManager>.instance.GetIconAtlas((UIAtlas _atlas)=>{
				loadMaterialIcon = true;
			});
			while(!loadMaterialIcon) {
				yield return 0;
			}

			StartCoroutine(SetupUserStatusConnector());
	    }

	    /// <summary>
	    /// Fetches the user status, stores it through SetUserStatus and continues to
	    /// SetupHuntingCheck. A failure shows an error whose button repeats the call.
	    /// </summary>
	    private IEnumerator SetupUserStatusConnector(){
	    	ShowLoadingDialog();
	        yield return 0;

	        Singleton<API.Connector>.instance.GetUserStatus(
	            (API.Response _res) => {
	                DismissLoadingDialgog( null );
	                if(_res.isSuccess()) {
	                    SetUserStatus(_res.ReadUserStatus());
	                    StartCoroutine(SetupHuntingCheck());
	                } else {
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                     StartCoroutine(SetupUserStatusConnector());
	                                                                });
	                }
	            }, 0); // 閲覧情報なし
	    }

	    /// <summary>
	    /// Decides from the play status what must be settled before the start button appears. A
	    /// running hunt is recovered, a running war is left, an endless dungeon is recovered, and
	    /// an unfinished tutorial step is moved on; in any other case loading ends at once.
	    /// </summary>
	    private IEnumerator SetupHuntingCheck() {
	        yield return 0;


	        if(ahz.PlayStatus == (int)PlayStatus.nowHunting) { // ハント中
	            StartCoroutine(HuntingRecoveryConnector());
	            Singleton<TraceLogQue>.instance.SendMessage("---> Hunt Playing");
	        } else if(ahz.PlayStatus == (int)PlayStatus.NowWar){    // ウォー中
	            StartCoroutine(WarPlayingEscape());
	            Singleton<TraceLogQue>.instance.SendMessage("---> War Playing");
			} else if (ahz.PlayStatus == (int)PlayStatus.EndlessDungeon) {    // エンドレス中
				StartCoroutine(EndlessDungeonRecoveryConnector());
				Singleton<TraceLogQue>.instance.SendMessage("---> EndlessDungeon Playing");
			} else if(ahz != null && ahz.IsTutorial()) { // チュートリアル中（強制終了時復旧）
	            StartCoroutine(TutorialOtherRecovery());
	        } else {
	            loadState_ = LoadState.End;
	        }

	    }

	    /// <summary>
	    /// Asks the server about the running hunt. A hunt already at the result stage is closed
	    /// with EndHunting. Any other stage is restored through CmpHuntingScene.StartConnectResult,
	    /// which fills huntNeedData_ so that the start button resumes the hunt.
	    /// </summary>
	    private IEnumerator HuntingRecoveryConnector() {
	        ShowLoadingDialog();
	        yield return 0;
	        Singleton<API.Connector>.instance.HuntRecovery(
	            (API.Response _res) => {
	                DismissLoadingDialgog( null );
	                if(_res.isSuccess()) {
	                    int current_status = _res.json_.GetInt("current_status");
	                    if(current_status == (int)HuntCurrentStatus.Result){
	                        StartCoroutine(HuntingFinishConnector());
	                        Singleton<TraceLogQue>.instance.SendMessage("---> Result Finish");
	                    }
	                    else {
	                        StartCoroutine(CmpHuntingScene.StartConnectResult(_res, (bool _result, StoryData _story, HuntingNeedData _needData) => {
	                                    huntNeedData_ = _needData;
	                        
	                                    // During the tutorial, the tutorial step is first matched
	                                    // to the hunt's progress, and only then does loading end.
	                                    if(ahz != null && ahz.IsTutorial()) {
	                                        StartCoroutine(TutorialRecoveryHuntPlay());
	                                    }
	                                    else {
	                                        loadState_ = LoadState.End;
	                                    }
	                                }));
	                    }
	                } else {
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                 StartCoroutine(HuntingRecoveryConnector());
	                                });
	                }
	            });
	    }

	    /// <summary>
	    /// Closes a hunt that had reached its result. In the tutorial the step is moved past the
	    /// result; otherwise loading ends. huntNeedData_ stays null, so the start button goes home.
	    /// </summary>
	    private IEnumerator HuntingFinishConnector() {
	        ShowLoadingDialog();
	        yield return 0;
	        Singleton<API.Connector>.instance.EndHunting(
	            (API.Response _res) => {
	                DismissLoadingDialgog( null );
	                if(_res.isSuccess()) {
	                    if(ahz != null && ahz.IsTutorial()) {
	                        StartCoroutine(TutorialRecoveryHuntResult());
	                    }
	                    else {
	                        loadState_ = LoadState.End;
	                    }
	                } else {
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                 StartCoroutine(HuntingFinishConnector());
	                                });
	                }
	            }, false);
	    }
	    
	    /// <summary>
	    /// Leaves a running war. Loading ends whatever the reply, including the case where the
	    /// server says no war is running.
	    /// </summary>
	    private IEnumerator WarPlayingEscape() {
	        ShowLoadingDialog();
	        yield return 0;
	        Singleton<API.Connector>.instance.EscapeWar(
	            (API.Response _res) => {
	                DismissLoadingDialgog( null );
	                if(_res.isSuccess()) {
	                    loadState_ = LoadState.End;
	                } else {
	                    if(_res.resultInfo_ != null &&
	                       _res.resultInfo_.err_code_ == (int)API.Error.ERROR_CODE.NO_WAR_IS_PLAYING ) {
	                        loadState_ = LoadState.End;
	                    }
	                    else {
	                        loadState_ = LoadState.End;
	                    }
	                }
	            });
	    }

		/// <summary>
		/// Restores an endless dungeon run. For Hunting or EndlessResult status the run data is
		/// rebuilt into huntNeedData_. At EndlessResult the next deck index is computed, and when
		/// no unit data exists for that index the run is closed as a defeat. Any other status just
		/// ends loading.
		/// </summary>
		private IEnumerator EndlessDungeonRecoveryConnector()
		{
			ShowLoadingDialog();
			yield return 0;
			Singleton<API.Connector>.instance.EndlessDungeonRecovery(
				(API.Response _res) => {
					DismissLoadingDialgog(null);
					if (_res.isSuccess())
					{
						int current_status = _res.json_.GetInt("current_status");
						if (current_status == (int)HuntCurrentStatus.Hunting || current_status == (int)HuntCurrentStatus.EndlessResult)
						{
							// Cleared so that the start button re-enters the dungeon, unless a
							// later close fills it.
							endlessResultNeedData_ = null;
							StartCoroutine(CmpHuntingScene.StartConnectResult(_res, (bool _result, StoryData _story, HuntingNeedData _needData) =>
							{
								huntNeedData_ = _needData;

								if (current_status == (int)HuntCurrentStatus.EndlessResult)
								{
									HuntingGameManager.instance.SetEndlessDungeonParam(huntNeedData_);
									HuntingGameManager.instance.EndlessDungeonDeckFlag = huntNeedData_.deckFlag_;
									int nextIndex = HuntingGameManager.instance.NextEndlessDungeonDeckIndex();
									// If NextEndlessDungeonDeckIndex returns 3 and
									// endlessUnitData_ has only keys 0 to 2, the key is missing
									// and the finish call runs.
									if (!huntNeedData_.endlessUnitData_.ContainsKey(nextIndex))
									{
										//なかった場合は終了処理を行う
										StartCoroutine(EndlessDungeonFinishConnector(huntNeedData_));
									}
									else
									{
										loadState_ = LoadState.End;
									}
								}
								else
								{
									loadState_ = LoadState.End;
								}
								TraceLogUtility.Log("EndlessDungeonRecoveryConnector OK");
							}));
						}
						else
						{
							loadState_ = LoadState.End;
						}
					}
					else
					{
						int errorCode = 0;
						if (_res.resultInfo_ != null)
						{
							errorCode = _res.resultInfo_.err_code_;
						}

						// Errors matched by CheckEndlessDungeonErrorCaseOfRarity get a dedicated
						// dialog whose positive button closes the run; other errors get the usual
						// retry dialog.
						bool res = CmpHuntingScene.CheckEndlessDungeonErrorCaseOfRarity(_res);
						if(res == false)
						{
							Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
								 (DialogButtonType _type) => {
									 StartCoroutine(EndlessDungeonRecoveryConnector());
								 });
						}
						else
						{
							StartCoroutine(ShowEndlessDungeonErrorDialog(errorCode));
						}
					}
				});
		}

		/// <summary>
		/// Builds the dialog from the error code a frame later and shows it. The item is kept in
		/// endlessErrorDialog_ so OnDismissDialog can recognise it.
		/// </summary>
		private IEnumerator ShowEndlessDungeonErrorDialog(int _errorCode)
		{
			yield return 0;
			endlessErrorDialog_ = CmpHuntingScene.CreateEndlessDungeonErrorDialog(_errorCode, uiRootObject_.transform, this);
			yield return 0;
			if (endlessErrorDialog_ != null)
			{
				endlessErrorDialog_.Show();
			}
		}
		
		/// <summary>
		/// Closes a recovered endless run as a defeat with an enemy score of 0. Param1 is built
		/// first from that score, the user id, the floor and the dungeon code. On success it builds
		/// endlessResultNeedData_ with the run's area id and ends loading.
		/// </summary>
		private IEnumerator EndlessDungeonFinishConnector(HuntingNeedData _huntNeedData)
		{
			ShowLoadingDialog();
			HuntingGameManager.instance.EndlessDungeonEnemyScore = 0;
			HuntingGameManager.instance.EndlessDungeonParam1 = CmpHuntingScene.CreateEndlessDungeonCheatParam1(HuntingGameManager.instance.EndlessDungeonEnemyScore, Singleton<UserDataManager>.instance.UserId, huntNeedData_.floorIndex_, HuntingGameManager.instance.EndlessDungeonCode);
			yield return 0;
			Singleton<API.Connector>.instance.EndlessDungeonEnd(
				(API.Response _res) => {
					DismissLoadingDialgog(null);
					if (_res.isSuccess())
					{
						endlessResultNeedData_ = new EndlessResultNeedData(_res.json_);
						endlessResultNeedData_.areaId_ = huntNeedData_.areaData_.id_;
						loadState_ = LoadState.End;
					}
					else
					{
						int errorCode = 0;
						if (_res.resultInfo_ != null)
						{
							errorCode = _res.resultInfo_.err_code_;
						}

						bool res = CmpHuntingScene.CheckEndlessDungeonErrorCaseOfRarity(_res);
						if(res == false)
						{
							Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
								 (DialogButtonType _type) => {
									 StartCoroutine(EndlessDungeonFinishConnector(_huntNeedData));
								 });
						}
						else
						{
							StartCoroutine(ShowEndlessDungeonErrorDialog(errorCode));
						}
					}
				}, _huntNeedData.floorIndex_, HuntingGameManager.instance.EndlessDungeonEnemyScore, (int)HuntingGameManager.ResultType.EndlessDefeat, HuntingGameManager.instance.EndlessDungeonCode, HuntingGameManager.instance.EndlessDungeonParam1, HuntingGameManager.instance.EndlessDungeonParam2, HuntingGameManager.instance.EndlessDungeonParam3, HuntingGameManager.instance.EndlessDungeonParam4, HuntingGameManager.instance.EndlessDungeonParam5);
		}

		/// <summary>
		/// Closes the run as refused, with floor 1, score 0 and empty parameters except Param5,
		/// which comes from InitEndlessDungeonParam5. On success loading ends and
		/// endlessResultNeedData_ is left as it was.
		/// </summary>
		private IEnumerator EndlessDungeonFinishConnector()
		{
			ShowLoadingDialog();
			yield return 0;
			Singleton<API.Connector>.instance.EndlessDungeonEnd(
				(API.Response _res) => {
					DismissLoadingDialgog(null);
					if (_res.isSuccess())
					{
						loadState_ = LoadState.End;
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
							 (DialogButtonType _type) => {
								 StartCoroutine(EndlessDungeonFinishConnector());
							 });
					}
				}, 1, 0, (int)HuntingGameManager.ResultType.EndlessRefuse, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, HuntingGameManager.InitEndlessDungeonParam5());
		}
		
		
#region MASTER

	    /// <summary>
	    /// Deletes the master database and writes each master table from masterJson_ in a fixed
	    /// order, one coroutine at a time. The bar steps from 0 to 24 of PROGRESS_DB_MAX; without
	    /// master JSON it jumps straight to 24.
	    /// </summary>
	    private IEnumerator _WriteMasterDB() {
	        if(centerLabelArea_ != null) {
	            centerLabelArea_.SetActive(true);
	        }
	        MasterAccess.DeleteDB();

	        yield return new WaitForSeconds(0.25f);
	        yield return 0;
	        
	        if(downloadLabel1_) {
	            downloadLabel1_.enabled = true;
	            downloadLabel1_.text = "DBデータダウンロード中";
	        }
	        
	        if(downloadLabel2_) {
	            downloadLabel2_.enabled = true;
	            downloadLabel2_.text = "0%";
	        }

	        int max = PROGRESS_DB_MAX;
	        SetProgress(0, max, true);        
	        yield return 0;
	        if(masterJson_ != null){
	            yield return StartCoroutine(MasterInsert<MaterialParam.MaterialType.MasterParam>(MasterAccess.TABLE_NAME_material_type));
	            SetProgress(1, max, true);
				yield return StartCoroutine(MasterInsert<MaterialParam.MaterialPowerParam>(MasterAccess.TABLE_NAME_material_power_type));
				// Loads the two material tables just written into MasterMaterialData before the
				// remaining tables are written.
				MasterMaterialData.LoadTable();
				SetProgress(2, max, true);
				yield return StartCoroutine(MasterHuntStage(MasterAccess.TABLE_NAME_hunt_stage));
				SetProgress(3, max, true);
	            yield return StartCoroutine(MasterInsert<MasterUnitData.MasterParam>(MasterAccess.TABLE_NAME_unit));
	            SetProgress(4, max, true);
	            yield return StartCoroutine(MasterMaterial());
	            SetProgress(5, max, true);
				yield return StartCoroutine(MasterFitment());
				SetProgress(6, max, true);
				// The ability rows carry mix as a JSON list. The callback joins it into a comma
				// string before the check, so [3, 7] becomes "3,7".
				yield return StartCoroutine(MasterInsert<MasterPartyAbilityData.MasterParam>(MasterAccess.TABLE_NAME_ability, (ContentValues _contentView)=>{
		                    	// ここからクソダサい修正。
		                    	if(_contentView.Values.ContainsKey("mix")) {
		                    	    string mixStr = string.Empty;
		                    	    List<object> mixList = (List<object>)_contentView.Values["mix"];
		                    	    foreach(object mix in mixList ) {
		                    	        string tempMix = mix.ToString();
		                    	        if(!string.IsNullOrEmpty(mixStr)) {
		                    	            mixStr+=",";
		                    	        }
		                    	        mixStr+=tempMix;
		                    	    }
		                    	    _contentView.Put("mix",mixStr);
		                    	}
		                    	// ここまで
		                    }));
	            SetProgress(7, max, true);
				yield return StartCoroutine(MasterInsert<MasterUnitActionData.MasterParam>(MasterAccess.TABLE_NAME_party_ability));
				SetProgress(8, max, true);
	            yield return StartCoroutine(MasterInsert<AbilityParam.ABILITY_TYPE_Param>(MasterAccess.TABLE_NAME_ability_type));
	            SetProgress(9, max, true);
	            yield return StartCoroutine(MasterInsert<FitmentParam.FitmentType.MasterParam>(MasterAccess.TABLE_NAME_fitment_type));
	            SetProgress(10, max, true);
	            yield return StartCoroutine(MasterInsert<SpeciesData.MasterParam>(MasterAccess.TABLE_NAME_subspecies_type));
	            SetProgress(11, max, true);
	            yield return StartCoroutine(MasterUnitExp());
	            SetProgress(12, max, true);
	            yield return StartCoroutine(MasterUnitDismantle());
	            SetProgress(13, max, true);
	            yield return StartCoroutine(MasterInsert<MasterUnitLibrary.MasterParam>(MasterAccess.TABLE_NAME_unit_library));
	            SetProgress(14, max, true);
                // Facility rows get their id value set to null, and the id column name is passed
                // as the unique key of the insert.
                yield return StartCoroutine(MasterInsert<MasterFacilityData.MasterParam>(MasterAccess.TABLE_NAME_facility, (ContentValues _values)=>{
                            if(_values!=null) {
                                _values.Put( MasterFacilityData.MasterParam.id.ToString(), null );
                            }
                        }, MasterFacilityData.MasterParam.id.ToString()));
	            SetProgress(15, max, true);
	            yield return StartCoroutine(MasterUnitEvolution());
	            SetProgress(16, max, true);

	            yield return StartCoroutine(MasterInsert<MasterChatMessageData.MasterParam>(MasterAccess.TABLE_NAME_chat_message, (ContentValues _values)=>{
	                            if(_values!=null) {
	                                _values.Put( MasterChatMessageData.MasterParam.id.ToString(), null );
	                            }
	                        }, MasterChatMessageData.MasterParam.id.ToString()));
	            SetProgress(17, max, true);




	            yield return StartCoroutine(MasterInsert<MasterMercenaryExp.MasterParam>(MasterAccess.TABLE_NAME_mercenary_exp));
	            SetProgress(18, max, true);
	            yield return StartCoroutine(MasterInsert<MasterScenario.HuntMasterParam>(MasterAccess.TABLE_NAME_hunt_scenario_group));
	            SetProgress(19, max, true);
	            yield return StartCoroutine(MasterInsert<MasterTitleData.MasterParam>(MasterAccess.TABLE_NAME_war_title));
	            SetProgress(20, max, true);
	            yield return StartCoroutine(MasterInsert<MasterScenarioFace.MasterParam>(MasterAccess.TABLE_NAME_scenario_face));
	            SetProgress(21, max, true);

	           yield return StartCoroutine(MasterInsert<MasterGameParameter.MasterParam>(MasterAccess.TABLE_NAME_game_param));
	            SetProgress(22, max, true);



                // Copies five service setting values from the master JSON into saved integers.
                // _MasterLoad later reads two of them into UserDataManager.
                JsonData serviceSettingJson = masterJson_.GetJson("service_setting");
                int sstoneCountStamina = serviceSettingJson.GetInt("sstone_count_stamina_recovery");
                int sstoneHuntContinue = serviceSettingJson.GetInt("sstone_hunt_continue");
                int sstoneEquipDetach = serviceSettingJson.GetInt("sstone_equip_detach");
                int buyGoldPerSstone = serviceSettingJson.GetInt("buy_gold_per_sstone");
                int buyFoodPerSstone = serviceSettingJson.GetInt("buy_food_per_sstone");
                SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_value_sstone_count_stamina, sstoneCountStamina);
                SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_value_sstone_hut_continue, sstoneHuntContinue);
                SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_value_sstone_equip_detach, sstoneEquipDetach);
                SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_value_buy_gold_per_sstone, buyGoldPerSstone);
                SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_value_buy_food_per_sstone,   buyFoodPerSstone);
                SetProgress(23, max, true);
	        }
	        // Ends at 24 of 24, that is 100%, whether or not master JSON was present.
	        SetProgress(24, max, true);        
	        if(downloadLabel1_) {
	            downloadLabel1_.enabled = true;
	            downloadLabel1_.text = "DBデータダウンロード完了";
	        }
	        if(downloadLabel2_) {
	            downloadLabel2_.enabled = false;
	        }
	    }

	    /// <summary>
	    /// Writes a flat table. Each JSON element becomes ContentValues, the optional row callback
	    /// is applied, and the rows that CheckMasterParam&lt;T&gt; returns are split into batches
	    /// of 30 and inserted with the optional unique key. A missing array only logs No Data.
	    /// </summary>
	    private IEnumerator MasterInsert<T>( string _masterParam, Action<ContentValues> _modificationCall=null, string _uniqueKey=null ) {
	        yield return 0;
	        JsonData[] materialList = masterJson_.GetJsonArray(_masterParam);
	        Singleton<TraceLogQue>.instance.SendMessage("[Master] "+_masterParam+" DB Write");
	        if(materialList != null){
	            if(materialList != null){
	                ContentValues[] valueList = new ContentValues[materialList.Length];
	                for(int i=0; i<materialList.Length; i++){
	                    valueList[i] = new ContentValues(materialList[i].JsonValue, true);
	                    if(_modificationCall!=null) {
	                        _modificationCall(valueList[i]);
	                    }
	                }
	                // CheckMasterParam<T> receives every row, and only its result is inserted.
	                ContentValues[] tempList = MasterAccess.CheckMasterParam<T>(valueList);
	                List<ContentValues> allList = new List<ContentValues>();
	                foreach(ContentValues values in tempList) {
	                    allList.Add(values);
	                }
					if(_masterParam.Equals(_masterParam)) {
						List<List<ContentValues>> clumpDbAry = CreateMultiInsertList(allList);
						yield return 0;
						yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, _masterParam, clumpDbAry, null, _uniqueKey ));
					}
	            }
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+_masterParam+" Complete");
	        } else {
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+_masterParam+" No Data");
	        }
	    }

	    /// <summary>
	    /// Writes the material table. Each row's power field is replaced with the string from
	    /// MasterMaterialData.GetStrPower, and rows are inserted in batches of 30.
	    /// </summary>
	    private IEnumerator MasterMaterial() {
	        yield return 0;
	        string masterParam = MasterAccess.TABLE_NAME_material;
	        JsonData[] materialListJson = masterJson_.GetJsonArray(masterParam);

	        Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" DB Write");

	        if(materialListJson != null){
	            List<List<ContentValues>> lists = new List<List<ContentValues>>();

	            ContentValues[] valueList = new ContentValues[materialListJson.Length];
	            for(int i=0; i<materialListJson.Length; ++i){
	                JsonData json = materialListJson[i];
	                valueList[i] = new ContentValues(json.JsonValue, true);

	                string key = MasterMaterialData.MasterParam.power.ToString();
	                valueList[i].Put(key, MasterMaterialData.GetStrPower(json));
	            }
	            ContentValues[] tempList = MasterAccess.CheckMasterParam<MasterMaterialData.MasterParam>(valueList);
	            List<ContentValues> list = new List<ContentValues>();
	            lists.Add(list);
	            int count = 0;
	            foreach(ContentValues values in tempList) {
	                list.Add(values);
	                ++count;
	                // A new batch opens right after the 30th row, so 60 rows give batches of 30,
	                // 30 and an empty one.
	                if(30 <= count) {
	                    count = 0;
	                    list = new List<ContentValues>();
	                    lists.Add(list);
	                }
	            }

	            yield return 0;
	            yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, masterParam, lists, null, null ));
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" Complete");
	        } else {
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" No Data");
	        }
	    }

	    /// <summary>
	    /// Writes the equip table. The open_material, open_area and make_material arrays are turned
	    /// into strings by MasterFitmentData helpers, or set to empty strings when the key is
	    /// absent, and power is rewritten for every row.
	    /// </summary>
	    private IEnumerator MasterFitment() {
	        yield return 0;
	        string masterParam = MasterAccess.TABLE_NAME_equip;
	        JsonData[] fitmentListJson = masterJson_.GetJsonArray(masterParam);

	        Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" DB Write");

	        if(fitmentListJson != null){
	            if(fitmentListJson != null){
	                List<List<ContentValues>> lists = new List<List<ContentValues>>();

	                ContentValues[] valueList = new ContentValues[fitmentListJson.Length];
	                for(int i=0; i<fitmentListJson.Length; ++i){
	                    JsonData json = fitmentListJson[i];
	                    valueList[i] = new ContentValues(json.JsonValue, true);

	                    string key = "open_material";
	                    if(json.IsKey(key)) {
	                        JsonData[] jsonList = json.GetJsonArray(key);
	                        string value = MasterFitmentData.GetStrOpenMaterial(jsonList);
	                        valueList[i].Put(key, value);
	                    }
	                    else {
	                        valueList[i].Put(key, string.Empty);
	                    }

	                    key = "power";
	                    valueList[i].Put(key, MasterFitmentData.GetStrPower(json));

	                    key = "open_area";
	                    if(json.IsKey(key)) {
	                        JsonData[] jsonList = json.GetJsonArray(key);
	                        string value = MasterFitmentData.GetStrOpenArea(jsonList);
	                        valueList[i].Put(key, value);
	                    }
	                    else {
	                        valueList[i].Put(key, string.Empty);
	                    }
	                    key = "make_material";
	                    if(json.IsKey(key)) {
	                        JsonData[] jsonList = json.GetJsonArray(key);
	                        string value = MasterFitmentData.GetStrMakeMaterial(jsonList);
	                        valueList[i].Put(key, value);
	                    }
	                    else {
	                        valueList[i].Put(key, string.Empty);
	                    }
	                    
	                    // Yields once per row, which spreads a long table over many frames.
	                    yield return 0;
	                }
	                ContentValues[] tempList = MasterAccess.CheckMasterParam<MasterFitmentData.MasterParam>(valueList);
	                List<ContentValues> list = new List<ContentValues>();
	                lists.Add(list);
	                int count = 0;
	                foreach(ContentValues values in tempList) {
	                    list.Add(values);
	                    ++count;
	                    if(30 <= count) {
	                        count = 0;
	                        list = new List<ContentValues>();
	                        lists.Add(list);
	                    }
	                }
	                yield return 0;
	                yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, masterParam, lists, null, null ));
	            }
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" Complete");
	        } else {
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" No Data");
	        }
	    }

	    /// <summary>
	    /// Walks every stage and, through MasterHuntArea and MasterHuntDrop, collects its areas and
	    /// their drops into separate lists. It then inserts drops, areas and stages, in that order,
	    /// in batches of 30.
	    /// </summary>
	    private IEnumerator MasterHuntStage( string _masterParam, Action<ContentValues> _modificationCall=null) {
	        yield return 0;
	        JsonData[] materialList = masterJson_.GetJsonArray(_masterParam);
	        Singleton<TraceLogQue>.instance.SendMessage("[Master] "+_masterParam+" DB Write");
	        List<ContentValues> stageList = new List<ContentValues>();
	        List<ContentValues> areaList = new List<ContentValues>();
	        List<ContentValues> dropList = new List<ContentValues>();
	        if(materialList != null){
	            if(materialList != null){
	                ContentValues[] valueList = new ContentValues[materialList.Length];
	                for(int i=0; i<materialList.Length; i++){
	                    valueList[i] = new ContentValues(materialList[i].JsonValue, true);
	                    if(_modificationCall!=null) {
	                        _modificationCall(valueList[i]);
	                    }
	                    MasterHuntArea(materialList[i], ref areaList, ref dropList);
	                    yield return 0;
	                }
	                ContentValues[] tempList = MasterAccess.CheckMasterParam<MasterHuntingStageData.MasterParam>(valueList);
	                foreach(ContentValues values in tempList) {
	                    stageList.Add(values);
	                }
	                yield return 0;
	                // Only the hunt stage table name triggers the inserts; _WriteMasterDB passes
	                // exactly that name.
	                if(MasterAccess.TABLE_NAME_hunt_stage.Equals(_masterParam)) {
	                    List<List<ContentValues>> clumpDropDbAry = CreateMultiInsertList(dropList);
	                    List<List<ContentValues>> clumpAreaDbAry = CreateMultiInsertList(areaList);
	                    List<List<ContentValues>> clumpStageDbAry = CreateMultiInsertList(stageList);
	                    yield return 0;
	                    // Drops are inserted with drop_id_ as the unique key name, after
	                    // MasterHuntDrop set drop_id_ to null on each row.
	                    yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, MasterAccess.TABLE_NAME_hunt_drop, clumpDropDbAry, (int _index)=>{}, HuntingStage.DropParam.drop_id_.ToString() ));
	                    yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, MasterAccess.TABLE_NAME_hunt_area, clumpAreaDbAry, (int _index)=>{}, null ));
	                    yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, _masterParam, clumpStageDbAry, (int _index)=>{}, null ));
	                }
	            }
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+_masterParam+" Complete");
	        } else {
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+_masterParam+" No Data");
	        }
	    }

	    /// <summary>
	    /// Splits a list into batches of 30 by index and leaves out null rows, so 65 rows give
	    /// batches of 30, 30 and 5. For an empty input no batch is created, and the result holds a
	    /// single null.
	    /// </summary>
	    private List<List<ContentValues>> CreateMultiInsertList(List<ContentValues> _list) {
	        List<List<ContentValues>> ret = new List<List<ContentValues>>();
	        int count = 0;
	        List<ContentValues> tempList = null;
	        for(int i=0; i<_list.Count; ++i) {
	            if(i%30 == 0) {
	                if(tempList != null) {
	                    ret.Add(tempList);
	                }
	                tempList = new List<ContentValues>();
	            }
	            // A null row still uses up an index, so a batch can hold fewer than 30 rows.
	            if(_list[i]!=null) {
	                tempList.Add(_list[i]);
	            }
	        }
	        ret.Add(tempList);

	        return ret;
	    }

	    /// <summary>
	    /// Builds rows from the stage's areas array and stamps each with the stage id. It also
	    /// collects the drops of every area, then appends the rows CheckMasterParam returns to the
	    /// shared area list. A stage without areas is only logged.
	    /// </summary>
	    private void MasterHuntArea(JsonData _jsonStage, ref List<ContentValues> _areaList, ref List<ContentValues> _dropList ) {

	        int stageId = _jsonStage.GetInt(MasterHuntingStageData.MasterParam.id.ToString());

	        JsonData[] hArray = _jsonStage.GetJsonArray("areas");
	        if(hArray != null) {
	            ContentValues[] cArray = new ContentValues[hArray.Length];

	            for(int i= 0; i<hArray.Length; ++i){
	                cArray[i] = new ContentValues(hArray[i].JsonValue, true);
	                cArray[i].Put(MasterHuntingAreaData.MasterParam.stage_id_.ToString(), stageId);
		                
	                // ドロップリスト
	                MasterHuntDrop( hArray[i], ref _dropList );
	            }
	            ContentValues[] tempAry = MasterAccess.CheckMasterParam<MasterHuntingAreaData.MasterParam>( cArray );

	            foreach(ContentValues values in tempAry) {
	                _areaList.Add(values);
	            }
	        }
	        else {
	            TraceLogUtility.Log("_jsonStage \"areas\" null.");
	        }
	    }

	    /// <summary>
	    /// Appends the area's drop_list rows to the shared list; each row is stamped with the area
	    /// id and a null drop_id_.
	    /// </summary>
	    private void MasterHuntDrop( JsonData _jsonArea, ref List<ContentValues> _dropList ) {

	        int areaId = _jsonArea.GetInt(MasterHuntingAreaData.MasterParam.id.ToString());

	        JsonData[] dArray = _jsonArea.GetJsonArray("drop_list");
	        TraceLogUtility.Log("areaId="+areaId);

	        if(dArray != null) {
	            ContentValues[] cArray = new ContentValues[dArray.Length];
	            for(int n=0; n<cArray.Length; ++n) {
	                cArray[n] = new ContentValues(dArray[n].JsonValue, true);
	                cArray[n].Put(HuntingStage.DropParam.area_id_.ToString(), areaId);
	                cArray[n].Put(HuntingStage.DropParam.drop_id_.ToString(), null);
	            }
	            ContentValues[] tempList = MasterAccess.CheckMasterParam<HuntingStage.DropParam>(cArray);
	            foreach(ContentValues tempValue in tempList) {
	                _dropList.Add(tempValue);
	            }
	        } else {
	            TraceLogUtility.Log("-- null");
	        }
	    }

	    /// <summary>
	    /// The unit exp master is an object keyed by id strings. Each key becomes a row with the id
	    /// parsed to int and its integer array joined by commas: key "5" with [10, 25, 40] gives id
	    /// 5 and data "10,25,40".
	    /// </summary>
	    private IEnumerator MasterUnitExp() {
	        yield return 0;
	        string masterParam = MasterAccess.TABLE_NAME_unit_exp;
	        JsonData expListJson = masterJson_.GetJson(masterParam);

	        Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" DB Write");

	        if(expListJson != null){
	            if(expListJson != null){
	                string[] keys = expListJson.GetJsonKeys();
	                ContentValues[] valueList = new ContentValues[keys.Length];
	                for(int i=0; i<keys.Length; ++i) {
	                    string key = keys[i];
	                    int[] expList = expListJson.GetIntArray(key);

	                    valueList[i] = new ContentValues();
	                    valueList[i].Put(AllInOneUnitData.MasterExpParam.id.ToString(), int.Parse(key));
	                    string expStr = string.Empty;
	                    for(int n=0; n<expList.Length; ++n) {
	                        if(0<n) {
	                            expStr+=",";
	                        }
	                        expStr+=expList[n].ToString();
	                    }
	                    valueList[i].Put(AllInOneUnitData.MasterExpParam.data.ToString(), expStr);
	                }
	                yield return 0;
	                // All rows go in one InsertMasterDB call without batching, with "id" as the
	                // key column argument.
	                yield return StartCoroutine(MasterAccess.InsertMasterDB( this, masterParam, valueList, "id", null ));
	            }
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" Complete");
	        } else {
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" No Data");
	        }
	    }


	    /// <summary>
	    /// Uses the same keyed layout as the exp table. Each key becomes an int id, its array
	    /// becomes a string through DismantleData.ConvertString, and the rows are batched 30 at a
	    /// time as in MasterMaterial.
	    /// </summary>
	    private IEnumerator MasterUnitDismantle() {
	        yield return 0;
	        string masterParam = MasterAccess.TABLE_NAME_unit_dismantle;
	        JsonData dismantleListJson = masterJson_.GetJson(masterParam);

	        Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" DB Write");

	        if(dismantleListJson != null){
	            if(dismantleListJson != null){
	                List<List<ContentValues>> lists = new List<List<ContentValues>>();

	                string[] keys = dismantleListJson.GetJsonKeys();
	                ContentValues[] valueList = new ContentValues[keys.Length];
	                for(int i=0; i<keys.Length; ++i) {
	                    string key = keys[i];
	                    JsonData[] jsonList = dismantleListJson.GetJsonArray(key);
	                    valueList[i] = new ContentValues();
	                    valueList[i].Put(UnitParam.DismantleData.MasterParam.id.ToString(), int.Parse(key));
	                    string str = UnitParam.DismantleData.ConvertString(jsonList);
	                    valueList[i].Put(UnitParam.DismantleData.MasterParam.data.ToString(), str);
	                }
	                ContentValues[] tempList = MasterAccess.CheckMasterParam<UnitParam.DismantleData.MasterParam>(valueList);
	                List<ContentValues> list = new List<ContentValues>();
	                lists.Add(list);
	                int count = 0;
	                foreach(ContentValues values in tempList) {
	                    list.Add(values);
	                    ++count;
	                    if(30 <= count) {
	                        count = 0;
	                        list = new List<ContentValues>();
	                        lists.Add(list);
	                    }
	                }
	                yield return 0;
	                yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, masterParam, lists, null, null ));
	            }
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" Complete");
	        } else {
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" No Data");
	        }

	    }

	    /// <summary>
	    /// Each key is a group id that holds a list of evolution rows. Every row gets the group id,
	    /// its next array joined by commas, and its condition list converted by
	    /// ConditionConvertString.
	    /// </summary>
	    private IEnumerator MasterUnitEvolution() {
	        yield return 0;
	        string masterParam = MasterAccess.TABLE_NAME_unit_evolution;
	        JsonData evolutionListJson = masterJson_.GetJson(masterParam);

	        Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" DB Write");

	        if(evolutionListJson != null){
	            if(evolutionListJson != null){
	                string[] keys = evolutionListJson.GetJsonKeys();
	                List<List<ContentValues>> lists = new List<List<ContentValues>>();

	                List<ContentValues> valuesList = new List<ContentValues>();
	                lists.Add(valuesList);
	                for(int i=0; i<keys.Length; ++i) {
	                    string key = keys[i];
	                    JsonData[] jsonList = evolutionListJson.GetJsonArray(key);

	                    foreach(JsonData json in jsonList) {

	                        ContentValues values = new ContentValues(json.JsonValue, true);
	                        string group_id = UnitParam.EvolutionData.MasterParam.group_id.ToString();
	                        values.Put(group_id, int.Parse(key) );
	                        string next = UnitParam.EvolutionData.MasterParam.next.ToString();
	                        int[] nextArray = json.GetIntArray(next);
	                        string nextStr = string.Empty;
	                        for(int n=0; n<nextArray.Length; ++n) {
	                            if(!string.IsNullOrEmpty(nextStr)) {
	                                nextStr+=",";
	                            }
	                            nextStr+=nextArray[n].ToString();
	                        }
	                        values.Put(next, nextStr);
	                        string condition = UnitParam.EvolutionData.MasterParam.condition.ToString();
	                        JsonData[] conditionJsonList = json.GetJsonArray(condition);
	                        string conditionStr = UnitParam.EvolutionData.ConditionConvertString(conditionJsonList);
	                        values.Put(condition, conditionStr);

	                        valuesList.Add(values);
	                    }
	                    yield return 0;

	                    // The size check runs only after a whole group has been added, so a batch
	                    // can exceed 30: 25 rows plus a group of 10 make one batch of 35 before a
	                    // new one starts.
	                    if(30 < valuesList.Count) {
	                        valuesList = new List<ContentValues>();
	                        lists.Add(valuesList);
	                    }
	                }

	                yield return 0;
	                yield return StartCoroutine(MasterAccess.MultiInsertMasterDB( this, masterParam, lists, null, null ));
	            }
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" Complete");
	        } else {
	            Singleton<TraceLogQue>.instance.SendMessage("[Master] "+masterParam+" No Data");
	        }
	    }


	    /// <summary>
	    /// Reads every table in MasterAccess.TABLE_NAME_LIST, one frame per table, and reports
	    /// false as soon as a table is null or empty. The result reaches _Load through the
	    /// callback.
	    /// </summary>
	    private IEnumerator _CheckDB( Action<bool> _callback ) {
	        yield return 0;
	        bool isCheck = true;
	        foreach(string tableName in MasterAccess.TABLE_NAME_LIST) {
	            List<ContentValues> contents = MasterAccess.SelectTableAll(tableName);
	            yield return 0;
	            if(contents == null || contents.Count==0) {
	                isCheck = false;
	                break;
	            }
	        }
	        if(_callback != null) {
	            _callback(isCheck);
	        }
	    }

	    /// <summary>
	    /// Loads every BGM type, then the button sounds, then the common sounds that were not
	    /// already loaded as button sounds, and registers each clip with SoundManager. At the end
	    /// it waits until every sound effect entry is marked done.
	    /// </summary>
	    private IEnumerator _SoundLoad() {
	        Singleton<TraceLogQue>.instance.SendMessage("[Sound] Load");

	        foreach(SoundResource.BGM_TYPE bgm in Enum.GetValues(typeof(SoundResource.BGM_TYPE))) {
	            string label = SoundResource.BGM_LIST[(int)bgm];

	            SoundAsset bgmAsset = null;
	            bool bgmRet = false;
	            SoundAsset.Load(SoundType.BGM, label, (SoundAsset _data) => {
	                if(_data.isSuccess()){
	                    bgmAsset = _data;
	                }
	                bgmRet = true;
	            });
	            // SoundAsset.Load reports through a callback, so each load is awaited by polling a
	            // flag every frame.
	            while(!bgmRet) {
	                yield return 0;
	            }
	            if(bgmAsset != null) {
	                yield return StartCoroutine(bgmAsset.ReadSound(label));
	            }
	            // When a load fails there is no clip, and that BGM is not registered.
	            AudioClip clip = (bgmAsset != null) ? bgmAsset.GetAudioClip(label) : null;
	            if(clip != null) {
	                // The BGM is registered under the name of its enum value, not under the file
	                // label.
	                Singleton<SoundManager>.instance.SetData(SoundType.BGM, bgm.ToString(), clip);
	            }
	            if(bgmAsset != null) {
	                bgmAsset.Clear();
	            }
	        }


	        Dictionary<string, bool> seRetList = new Dictionary<string, bool>();
	        RCATEGORY category = RCATEGORY.Default;
	        foreach(ButtonSeType se in Enum.GetValues(typeof(ButtonSeType))) {
	            if(se==ButtonSeType.None) {
	                continue;
	            }
	            string seName = CmpSEButton.GetSeName(se);
	            SoundAsset seAsset = null;
	            bool seRet = false;
	            SoundAsset.Load(SoundType.SE, seName, (SoundAsset _data) => {
	                if(_data.isSuccess()){
	                    seAsset = _data;
	                }
	                seRet = true;
	            });
	            while(!seRet) {
	                yield return 0;
	            }
	            // Several button types can share one sound name. A name that was already handled
	            // is skipped, after its load has finished.
	            if(seRetList.ContainsKey(seName)) {
	                continue;
	            }
	            seRetList.Add(seName, false);

	            // CmpSEButton.Load is awaited before the clip is fetched, so the entry is marked
	            // true right after it.
	            yield return StartCoroutine(CmpSEButton.Load(this, seAsset, category, seName));
	            AudioClip clip = Singleton<ResourceLoader>.instance.GetAudioClip(category, seName);
	            Singleton<SoundManager>.instance.SetData(SoundType.SE, category, seName, clip);
	            seRetList[seName] = true;
	            if(seAsset != null) {
	                seAsset.Clear();
	            }
	        }


	        foreach(SoundResource.SE_COMMON_TYPE se in Enum.GetValues(typeof(SoundResource.SE_COMMON_TYPE))) {
	            string seName = SoundResource.CommonSE(se);
	            if(seRetList.ContainsKey(seName)) {
	                continue;
	            }
	            SoundAsset seAsset = null;
	            bool seRet = false;
	            SoundAsset.Load(SoundType.SE, seName, (SoundAsset _data) => {
	                if(_data.isSuccess()){
	                    seAsset = _data;
	                }
	                seRet = true;
	            });
	            while(!seRet) {
	                yield return 0;
	            }
	            // A failed load is stored as true so it cannot hold up the final wait. A
	            // successful load starts as false, and the read callback sets it to true.
	            seRetList.Add(seName, seAsset == null);
	            bool res = (seAsset == null);
	            if(seAsset != null) {
	                StartCoroutine(seAsset.ReadSound(RCATEGORY.Default, seName, (AudioClip _clip, string _name)=>{
	                    Singleton<ResourceLoader>.instance.AddAudioClip(RCATEGORY.Default, _name, _clip);
	                    Singleton<SoundManager>.instance.SetData(SoundType.SE, RCATEGORY.Default, _name, _clip);
	                    if(seRetList.ContainsKey(_name)) {
	                        seRetList[_name] = true;
	                    }
	                    res = true;
	                }));
	            }
	            // Waits for the read callback, which also registers the clip with ResourceLoader
	            // and SoundManager under the Default category.
	            while(!res) {
	                yield return 0;
	            }
	            if(seAsset != null) {
	                seAsset.Clear();
	            }
	        }

	        // Final barrier: repeats, one frame at a time, until no entry in seRetList is false.
	        bool seCommonRet = false;
	        while(!seCommonRet) {
	            seCommonRet = true;
	            foreach(KeyValuePair<string, bool> pair in seRetList) {
	                if(!pair.Value) {
	                    seCommonRet = false;
	                    break;
	                }
	            }

	            yield return 0;
	        }

	        Singleton<TraceLogQue>.instance.SendMessage("[Sound] Complete");
	        yield return 0;
	    }

	    /// <summary>
	    /// Refreshes the in-memory caches from the freshly written database, one table per frame.
	    /// It then copies two saved service values into UserDataManager and, on the first run only,
	    /// stores default sort orders for the unit, ability and equipment lists.
	    /// </summary>
	    private IEnumerator _MasterLoad() {
	        Singleton<TraceLogQue>.instance.SendMessage("DB Cache");
	        yield return 0;
	        // マテリアル
	        MasterMaterialData.ReLoad();
	        yield return 0;
	        // 種族
	        SpeciesData.GetInstance().ReLoad();
	        yield return 0;
	        // 解体
	        UnitParam.DismantleData.ReLoad();
	        yield return 0;
	        // ユニット経験値
	        AllInOneUnitData.MasterExpReLoad();
	        yield return 0;
	        // 図鑑
	        MasterUnitLibrary.ReLoad();
	        yield return 0;
	        // 施設
	        MasterFacilityData.ReLoad();
	        yield return 0;
	        // 進化
	        UnitParam.EvolutionData.ReLoad();
	        yield return 0;
	        // キャラクター
	        MasterUnitData.ReLoad();
	        yield return 0;
	        // チャットメッセージ
	        MasterChatMessageData.ReLoad();
	        yield return 0;
	        // 狩り場
			MasterHuntingStageData.ReLoad();
	        yield return 0;
	        MasterHuntingAreaData.ReLoad();
	        yield return 0;
			// 報酬
			RewardData.ReLoad();
			yield return 0;
	        // 装備品
	        MasterFitmentData.ReLoadFitmentTypeTable();
	        yield return 0;
	        MasterFitmentData.ReLoad();
	        yield return 0;
	        // 傭兵
	        MasterMercenaryExp.ReLoad();
	        yield return 0;
	        // シナリオ
	        MasterScenario.ReloadHuntScenarioGroup();
	        yield return 0;
	        // 顔絵
	        MasterScenarioFace.ReLoad();
	        yield return 0;
	        // ゲームパラメータマスタ
	        MasterGameParameter.ReLoad();
	        yield return 0;
	        // アビリティ(能力)
	        MasterPartyAbilityData.ReLoadAbilityTypeTable();
	        yield return 0;
	        MasterPartyAbilityData.ReLoad();
	        yield return 0;
	        // キャラクターアビリティ
	        MasterUnitActionData.ReLoadFriend();
	        yield return 0;

	        // ここから初期化とか予防とか
	        Singleton<UserDataManager>.instance.StoneCountStamina = SaveDataManager.GetInstance().Get(SaveData.SD_INT.master_value_sstone_count_stamina, 0);
	        Singleton<UserDataManager>.instance.StoneHuntContinue = SaveDataManager.GetInstance().Get(SaveData.SD_INT.master_value_sstone_hut_continue, 0);

	        int used = SaveDataManager.GetInstance().Get(SaveData.SD_INT.filter_init, 0);
	        // filter_init is 0 until these defaults have been written once. It is then set to 1,
	        // so later starts keep whatever sorting the user chose.
	        if(used==0) {
	            // デフォで並び替え
	            string value = CmpUnitScrollView.DefaultSort();
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_unitlist_list, value);
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_unitlist_hparty, value);
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_unitlist_gallery, value);
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_unitlist_strengthen, value);
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_unitlist_mix, value);
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_unitlist_sell, value);
	            value = CmpAbilityScrollView.DefalutSort();
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_abilitylist_fomation, value);
	            value = CmpUISortEquipWindow.DefaultSort();
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_fitment_sell_, value);
	            value = CmpFitmentScrollView.DefaultSort();
	            SaveDataManager.GetInstance().Set(SaveData.SD_STR.filter_fitment_unitInfo_, value);
	            SaveDataManager.GetInstance().Set(SaveData.SD_INT.filter_init, 1);

	        }

	        Singleton<TraceLogQue>.instance.SendMessage("DB Cache Complete");

	    }

	    /// <summary>
	    /// Parses the bundle list text and lets AssetBundleVersions check the bundles, feeding its
	    /// progress into the bar. An incomplete check is only logged, and loading goes on.
	    /// </summary>
	    private IEnumerator _AssetBundleCheck() {
	        if(centerLabelArea_ != null) {
	            centerLabelArea_.SetActive(true);
	        }
	        while (!Caching.ready) {
	            yield return 0;
	        }
	        yield return 0;
			
	        if(downloadLabel1_) {
	            downloadLabel1_.enabled = true;
	            downloadLabel1_.text = "リソースデータダウンロード中";
	        }

	        if(downloadLabel2_) {
	            downloadLabel2_.enabled = true;
	            downloadLabel2_.text = "0%";
	        }
	        
	        yield return 0;
	        TraceLogUtility.Log("_AssetBundleCheck assetBundleText_=" + string.IsNullOrEmpty(assetBundleText_));
	        AssetBundleVersions versions = new AssetBundleVersions();
	        // assetBundleText_ is null here when the list could not be fetched.
	        versions.Load(assetBundleText_);
	        
	        yield return 0;
	        yield return StartCoroutine(versions.AssetBundleCheck((int _progress, int _max) => {
	                SetProgress(_progress, _max, true);
	                }, this));

	        if(!versions.checkComplete_){
	            Singleton<TraceLogQue>.instance.SendMessage("[AssetBundle] RetryError");
	        }
	        
	        yield return 0;
	        if(downloadLabel1_) {
	            downloadLabel1_.text = "リソースデータダウンロード完了";
	        }
	        if(downloadLabel2_) {
	            downloadLabel2_.enabled = false;
	        }
	        yield return 0;
	        versions.Clear();
	    }

	    /// <summary>
	    /// Turns a step count into a rate capped at 1: 30 of 24 shows 100%, and 5 of 24 shows 20%.
	    /// </summary>
	    private void SetProgress(float _value, float _max, bool _visible=true) {
	        float rate = _value / _max;
	        if(1f < rate) {
	            rate = 1f;
	        }
	        SetProgress(rate, _visible);
	    }
	    /// <summary>
	    /// Writes the rate to the slider and shows or hides both labels according to _visible. The
	    /// second label gets the floored percentage text even while hidden, so a rate of 0.999
	    /// shows 99%.
	    /// </summary>
	    private void SetProgress(float _rate, bool _visible=true) {
	        if(progressSlider_) {
	            progressSlider_.value = _rate;
	        }
	        if(downloadLabel1_) {
	            downloadLabel1_.enabled = _visible;
	        }
	        if(downloadLabel2_) {
	            downloadLabel2_.enabled = _visible;
	            downloadLabel2_.text = string.Format("{0}%", Mathf.FloorToInt(_rate*100) );
	        }
	    }

	    /// <summary>
	    /// For the data repair dialog, a positive click clears the master_db flag and deletes the
	    /// master database, so the next download rebuilds it. For any dialog the method returns
	    /// true.
	    /// </summary>
	    public bool OnClickDialog(int _id, DialogButtonType _type) {
	        if(dbClearDialog_!=null && dbClearDialog_.id_==_id) {
	            if(_type == DialogButtonType.Positive) {
	                SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_db, 0);
	                MasterAccess.DeleteDB();
	            }
	        }
	        return true;
	    }
	    /// <summary>
	    /// Routes a dismissal by dialog id. The account error hides its object and returns to the
	    /// title wait unless a takeover is running. The debug delete clears master data on a
	    /// positive button. The endless error closes the run on a positive button. The DB error
	    /// retries on a positive button and otherwise reloads the title scene.
	    /// </summary>
	    public void OnDismissDialog(int _id) {
	        if(blackListDialog_!=null && blackListDialog_.id_==_id) {
	            if(blackListErrorObject_ != null) {
	                blackListErrorObject_.transform.localPosition = new Vector3(0, -1000, 0);
	            }
	            if(state_ != State.ConnectTakeover) {
		            state_ = State.TitleWait;
	            }
	        }
	        if(debugDBClearDialog_!=null && debugDBClearDialog_.id_==_id) {
	            if(debugDBClearDialog_.lastButtonType_ == DialogButtonType.Positive) {
	                SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_db, 0);
	                MasterAccess.DeleteDB();
	            }
	        }
			
			if(endlessErrorDialog_!=null && endlessErrorDialog_.id_==_id) {
	            if(endlessErrorDialog_.lastButtonType_ == DialogButtonType.Positive) {
					StartCoroutine(EndlessDungeonFinishConnector());
	            }
	        }
	        if(dbCheckErrorDialog_ != null && dbCheckErrorDialog_.id_ == _id) {
	            if(dbCheckErrorDialog_.lastButtonType_ == DialogButtonType.Positive) {
	                StartCoroutine(WritingDbRetry());
	            }
	            else {
	                StartCoroutine(GoTitle());
	            }
	        }
	    }

	    /// <summary>
	    /// Moves the window off-screen to y = 1300 and returns to the title wait.
	    /// </summary>
	    public void OnTakeOverWindowFinish() {
			if(cmpTakeOverWindow_) {
				cmpTakeOverWindow_.transform.localPosition = new Vector3(0, 1300, 0);
	        }
			state_ = State.TitleWait;
	    }

#endregion
#endregion
    
	    /// <summary>
	    /// When no user is stored, the terms window opens and OnConsentTerms starts the revision
	    /// check after consent. A known user goes to the check at once.
	    /// </summary>
	    public void OnTouchScreen() {
			if(Singleton<UserDataManager>.instance.UserId == 0) {
	            cmpTermsOfServiceWindow_.OpenWindow();
	        }
	        else {
	            StartVersionCheck();
	        }
	    }
	    
	    /// <summary>
	    /// Marks the takeover path before the revision check, so VersionCheck_Next opens the
	    /// takeover window instead of logging in.
	    /// </summary>
	    public void OnTakeOverButton() {
			state_ = State.ConnectTakeover;
			StartCoroutine(Connect_VersionCheck());
	    }

	    /// <summary>
	    /// Called by the takeover window. On the next frame, _Update starts login with the account
	    /// that was taken over.
	    /// </summary>
	    public void OnTakeOverComplete() {
	        state_ = State.ConnectLoginSetup;
	    }



		/// <summary>
		/// Start button handler that picks the next scene from the recovered data. With no hunt
		/// data it goes home after the tutorial and to the next tutorial scene before that. Endless
		/// data goes to the result scene when the run was closed, and back into the dungeon when it
		/// was not. Any other hunt data resumes the hunt.
		/// </summary>
		public void OnTapButtonHome() {
				if(isLoad_ || isLogin_) {
				return;
			}
			isLogin_ = true;

			TraceLogUtility.Log("OnTapButtonHome : " +ahz.tutorial.State);
			TraceLogUtility.Log("OnTapButtonHome : " +Singleton<UserDataManager>.instance.tutorial.State);
	        if(huntNeedData_ == null){
				if(ahz.tutorial.State == TutorialState.End)
				{
	            StartCoroutine(GoHome());
				}
				else
				{
					TutorialNextScene();
				}
	        } else if (huntNeedData_.isEndlessDungeon_){
				if(endlessResultNeedData_ != null)
				{
					StartCoroutine(GoEndlessDungeonResult());
				}
				else
				{
					StartCoroutine(GoEndlessDungeon());
				}
			}
			else {
	        StartCoroutine(GoHunting());
	     }
	    }

	    /// <summary>
	    /// Debug login. It stores the login bonus, basic user data and play status as
	    /// _Connect_Login does, without the friend point fields, and then runs LoginComplete. Its
	    /// error dialog retries only on the positive button.
	    /// </summary>
	    private IEnumerator Connect_loginDebug() {
	        yield return 0;
	        ShowLoadingDialog();
	        Singleton<API.Connector>.instance.Debug_Login(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    TraceLogUtility.Log("Connect_loginDebug");
	                    
	                    JsonData data = _res.json_.GetJson("login_bonus");
	                    if(data != null){
	                        TraceLogUtility.Log("LoginBonus : "+JsonData.CreateJson(data.JsonValue));
	                        Singleton<UserDataManager>.instance.Lb_Data = true;
	                        Singleton<UserDataManager>.instance.Lb_ItemType = data.GetInt("item_type");
	                        Singleton<UserDataManager>.instance.Lb_ItemId = data.GetInt("item_id");
	                        Singleton<UserDataManager>.instance.Lb_ItemCount = data.GetInt("item_count");
	                        Singleton<UserDataManager>.instance.Lb_TotalLoginCount = data.GetInt("total_login_count");
	                        Singleton<UserDataManager>.instance.Lb_BonusLoginCount = data.GetInt("bonus_login_count");
	                    }
	                    else {
	                        Singleton<UserDataManager>.instance.Lb_Data = false;
	                    }
	                    _res.ReadUserBasic();
						// play_status is taken only when the reply contains user_status; otherwise
						// the previous value stays.
						if(_res.json_.IsKey("user_status")) {
						    JsonData userStatusData = _res.json_.GetJson("user_status");
						    Singleton<UserDataManager>.instance.PlayStatus = userStatusData.GetInt("play_status");
						}

	                    StartCoroutine(LoginComplete());
	                    
	                } else {
	                    // エラー処理
	                    DismissLoadingDialgog();
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                     if(_type==DialogButtonType.Positive)
	                                                                         StartCoroutine(Connect_loginDebug());
	                                                                });
	                }
	            });
	    }

	    /// <summary>
	    /// Fetches the server revision list and passes it to VersionCheck_Next. On failure the
	    /// error dialog retries only when its positive button is pressed.
	    /// </summary>
	    private IEnumerator Connect_VersionCheck() {
	        yield return 0;
	        ShowLoadingDialog();


			
			Singleton<API.Connector>.instance.GetRevisionList((API.Response _res) => {
	                if(_res.isSuccess()){

	                    StartCoroutine(VersionCheck_Next(_res));
	                    
	                } else {
	                    DismissLoadingDialgog();
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (DialogButtonType _type)=>{
	                                                                 if(_type==DialogButtonType.Positive)
	                                                                 StartCoroutine(Connect_VersionCheck());
												}, true, false);
				 }
			 });
		}

		/// <summary>
		/// Compares the server revisions with the saved ones and sets the flags that decide the
		/// later downloads, then stores the new revisions. Afterwards it continues to login or to
		/// the takeover window, or shows an error when the minimum app version is above 16.
		/// </summary>
		private IEnumerator VersionCheck_Next(API.Response _res)
		{
			yield return 0;

			 JsonData rev = _res.json_.GetJson("revisions");
			
			 int appver_min = rev.GetInt("client_min_ver_android");

			 int absoluteVer = SaveDataManager.GetInstance ().Get (SaveData.SD_INT.master_db_absolutely_ver, 0);

			 // When the saved master_db_absolutely_ver is below 16, the master database is marked
			 // for a rebuild and 16 is stored, so this branch does not fire again.
			 if(absoluteVer < 16)
			 {
			 	SaveDataManager.GetInstance ().Set (SaveData.SD_INT.master_db, 0);
				SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_db_absolutely_ver, 16);
			 }


			//// 取ってきた最終バージョンをため込んでいく
			 int currentMasterVer = SaveDataManager.GetInstance().Get(SaveData.SD_INT.version_master_server);
			 // A changed master revision also clears master_db, so ConnectMasterSetup downloads
			 // the master list.
			 if(currentMasterVer != rev.GetInt("master")) {
			     SaveDataManager.GetInstance().Set(SaveData.SD_INT.master_db, 0);
			 }
			
			 
			int currentResourceVer = SaveDataManager.GetInstance().Get(SaveData.SD_INT.version_resource_server);
			// A changed resource revision forces a bundle check by clearing the last update date.
			if(currentResourceVer != rev.GetInt("resource")) {
				 SaveDataManager.GetInstance().Set(SaveData.SD_INT.assetbundle_last_update, 0);
			}
			else {
				int lastUpdate = SaveDataManager.GetInstance().Get(SaveData.SD_INT.assetbundle_last_update, 0);
				if(lastUpdate != 0) {
					 DateTime lastTime = CommonUtility.UnixToDate(lastUpdate);
					 DateTime nowTime = DateTime.Now;
					 TimeSpan ts = nowTime - lastTime;
					 TraceLogUtility.Log("lastTime = "+lastUpdate);
					 // With an unchanged resource revision, the check is still forced when at
					 // least UPDATE_INTERVAL_DAY days have passed since the stored date, or when
					 // the clock now reads earlier than that date.
					 if((nowTime.CompareTo(lastTime) == 1 && AssetBundleVersions.UPDATE_INTERVAL_DAY <= ts.TotalDays)
					    || nowTime.CompareTo(lastTime) == -1) {
					     SaveDataManager.GetInstance().Set(SaveData.SD_INT.assetbundle_last_update, 0);
					 }
				}
			 }
						
			 SaveDataManager.GetInstance().Set(SaveData.SD_INT.version_app_server, appver_min);
			 SaveDataManager.GetInstance().Set(SaveData.SD_INT.version_master_server, rev.GetInt("master"));
			 SaveDataManager.GetInstance().Set(SaveData.SD_INT.version_notice_server, rev.GetInt("notice"));
			 SaveDataManager.GetInstance().Set(SaveData.SD_INT.version_resource_server, rev.GetInt("resource"));
			 
			 TraceLogUtility.Log("appver_min: "+appver_min);
			 DismissLoadingDialgog();

			// At 16 or below the flow continues, and state_ tells a takeover from a normal start.
			// Above 16 an error dialog with an empty callback is shown, and state_ is not moved
			// on.
			if(appver_min <= 16) {
			    if(state_ == State.ConnectTakeover) {
					StartCoroutine(ShowTakeOverWindow());
			    }
			    else if(state_ == State.ConnectVersion) {
			        state_ = State.ConnectLoginSetup;
			    }
			}
			else {
				Singleton<API.Connector>.instance.LaunchError (_res, uiRootObject_,
					(DialogButtonType _type) => {
					}, false, false);
			}
		}
#region Login
	    /// <summary>
	    /// First step of sign-up: a server time call, followed by Connect_PreSignup, Connect_Sinup
	    /// and finally Connect_Login. Each step's error dialog repeats only that step, on the
	    /// positive button.
	    /// </summary>
	    private IEnumerator Connect_FirstLogin() {
	        yield return 0;
	        
	        ShowLoadingDialog();
	        
	        Singleton<API.Connector>.instance.GetServerTime(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    TraceLogUtility.Log("Connect_FirstLogin");
	                    
	                    StartCoroutine(Connect_PreSignup());
	                } else {
	                    TraceLogUtility.Log("Connect_FirstLogin false");
	                    
	                    // エラー処理
	                    DismissLoadingDialgog();
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                     if(_type==DialogButtonType.Positive)
	                                                                         StartCoroutine(Connect_FirstLogin());
	                                                                });
	                }
	            });
	    }

	    /// <summary>
	    /// Second sign-up step; on success it moves on to Connect_Sinup.
	    /// </summary>
	    private IEnumerator Connect_PreSignup() {
	        yield return 0;
	        Singleton<API.Connector>.instance.PreSignup(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    TraceLogUtility.Log("Connect_PreSignup");
	                    StartCoroutine(Connect_Sinup());
	                } else {
	                    TraceLogUtility.Log("Connect_PreSignup false");
	                    
	                    // エラー処理
	                    DismissLoadingDialgog();
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                     if(_type==DialogButtonType.Positive)
	                                                                         StartCoroutine(Connect_PreSignup());
	                                                                });
	                }
	            });
	    }

	    /// <summary>
	    /// Last sign-up step. On success it records the sign-up event in Google Analytics and logs
	    /// in with the new account.
	    /// </summary>
	    private IEnumerator Connect_Sinup() {
	        yield return 0;
	        Singleton<API.Connector>.instance.SignupExecute(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    TraceLogUtility.Log("Connect_Signup");
						GoogleAnalyticsManager.Instance.E_TraceLoginSinup();
						StartCoroutine(Connect_Login());

	                    
	                } else {
	                    TraceLogUtility.Log("Connect_Signup false");
	                    
	                    // エラー処理
	                    DismissLoadingDialgog();
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                                                                     if(_type==DialogButtonType.Positive)
	                                                                         StartCoroutine(Connect_Sinup());
	                                                                });
	                }
	            });
	    }

	    /// <summary>
	    /// Calls GetServerTime before the actual login in _Connect_Login. A failure shows the retry
	    /// dialog.
	    /// </summary>
	    private IEnumerator Connect_Login() {
	        yield return 0;
	        ShowLoadingDialog();
	        Singleton<API.Connector>.instance.GetServerTime(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    TraceLogUtility.Log("Connect_Login");
	                    StartCoroutine(_Connect_Login());

	                    
	                } else {
	                    TraceLogUtility.Log("Connect_Login false");
	                    
	                    // エラー処理
	                    DismissLoadingDialgog();
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
																				if (_type == DialogButtonType.Positive)
																				{
																					StartCoroutine(Connect_Login());
																				}

	                                                                });
	                }
			    });
	    }
	    
        /// <summary>
        /// Performs the login and stores the login bonus, the friend point data, the basic user
        /// data and the play status in UserDataManager before LoginComplete.
        /// </summary>
        private IEnumerator _Connect_Login() {
	        yield return 0;
	        Singleton<API.Connector>.instance.LoginExecute(
	            (API.Response _res) => {
	                if(_res.isSuccess()){
	                    TraceLogUtility.Log("_Connect_Login");
	                    
	                    JsonData data = _res.json_.GetJson("login_bonus");
						if(data != null){
	                        TraceLogUtility.Log("LoginBonus : "+JsonData.CreateJson(data.JsonValue));
	                        Singleton<UserDataManager>.instance.Lb_Data = true;
	                        Singleton<UserDataManager>.instance.Lb_ItemType = data.GetInt("item_type");
	                        Singleton<UserDataManager>.instance.Lb_ItemId = data.GetInt("item_id");
	                        Singleton<UserDataManager>.instance.Lb_ItemCount = data.GetInt("item_count");
	                        Singleton<UserDataManager>.instance.Lb_TotalLoginCount = data.GetInt("total_login_count");
	                        Singleton<UserDataManager>.instance.Lb_BonusLoginCount = data.GetInt("bonus_login_count");

							GoogleAnalyticsManager.Instance.E_TraceLoginContinuation();
						}
	                    else {
	                        Singleton<UserDataManager>.instance.Lb_Data = false;
	                    }

	                    if(_res.json_.IsKey("friend_point")) {
	                        Singleton<UserDataManager>.instance.Login_HuntFriendPoint = _res.json_.GetInt("friend_point");
	                        Singleton<UserDataManager>.instance.Login_HuntFriendCount = _res.json_.GetInt("hunt_friend_count");

	                        // Login_HuntFriendData is set true only for a positive point count;
	                        // with zero points it keeps its earlier value.
	                        if(Singleton<UserDataManager>.instance.Login_HuntFriendPoint>0){
	                            Singleton<UserDataManager>.instance.Login_HuntFriendData = true;
	                        }
	                    }
	                    else {
	                        Singleton<UserDataManager>.instance.Login_HuntFriendData = false;
	                    }

	                    _res.ReadUserBasic();
						if(_res.json_.IsKey("user_status")) {
						    JsonData userStatusData = _res.json_.GetJson("user_status");
						    Singleton<UserDataManager>.instance.PlayStatus = userStatusData.GetInt("play_status");
						}
	                    StartCoroutine(LoginComplete());
	                } else {
	                    DismissLoadingDialgog();
	                    
						TraceLogUtility.Log("_Connect_Login false");
						// A missing user record retries the full login. A takeover already
						// finished on this device shows a dialog that leads back to the title. An
						// invalid or suspended account shows the custom account error. Any other
						// error offers a retry.
						if (_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.Error.ERROR_CODE.CON_USER_DATA_NOT_FOUND) {
	                        Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
							(DialogButtonType _type)=>{
	                            if(_type==DialogButtonType.Positive)
	                            StartCoroutine(Connect_Login());
	                        });
	                    }
						// 引き継ぎ先にしようとしてる端末ですでに引き継ぎが終わっていた場合
	                    else if(_res.resultInfo_ != null && _res.resultInfo_.err_code_ == (int)API.Error.ERROR_CODE.TAKEOVER_LOGIN_ALREADY_FINISHED) {
	                        StartCoroutine(TakeoverErrorDialog(_res));
	                    }
						// 規約違反の場合
						else if(_res.resultInfo_ != null && (_res.resultInfo_.err_code_ == (int)API.Error.ERROR_CODE.USER_ACCOUNT_INVALID || _res.resultInfo_.err_code_ == (int)API.Error.ERROR_CODE.USER_ACCOUNT_SUSPEND)) {
	                        StartCoroutine(BlackListErrorDialog());
	                    }
						else {
	                        Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                     (DialogButtonType _type)=>
	                                                                         {
	                                                if(_type==DialogButtonType.Positive)
	                                                    StartCoroutine(Connect_Login());
	                            });
	                    }
	                }
	        });
	    }

        /// <summary>
        /// When the play status is TakeoverComplete, the local save database is deleted and
        /// TakeOverFinishConnect confirms the takeover with the server. Otherwise a first login
        /// sends the push setting, and every other login opens the download screen directly.
        /// </summary>
        IEnumerator LoginComplete() {
            yield return 0;
            TraceLogUtility.Log("LoginComplete: play_status="+Singleton<UserDataManager>.instance.PlayStatus);
            if(Singleton<UserDataManager>.instance.PlayStatus == (int)PlayStatus.TakeoverComplete){
                TraceLogUtility.Log("//////////// play_status = TAKEOVER");

				LocalSaveAccess.DeleteDB();
					yield return 0;

                DismissLoadingDialgog();
                StartCoroutine(TakeOverFinishConnect());
            }
            else {
				DismissLoadingDialgog();
	            yield return 0;
				if(isFirstLogin_){
	                StartCoroutine(FirstPushSettingConnect());
				}
                else{
	                StartCoroutine(RequestDownloadScreen());
	            }
            }
        }
        
	    /// <summary>
	    /// Confirms a completed takeover with the server, then continues the same way LoginComplete
	    /// does for a normal login.
	    /// </summary>
	    private IEnumerator TakeOverFinishConnect(){
	        ShowLoadingDialog();
	        yield return 0;
	        Singleton<API.Connector>.instance.TakeoverFinish(
	            (API.Response _res) => {
	                DismissLoadingDialgog();
	                if(_res.isSuccess()) {
						if(isFirstLogin_){
	                        StartCoroutine(FirstPushSettingConnect());
						}
	                    else{
		                    StartCoroutine(RequestDownloadScreen());
		                }
	                } else {
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                        if(_type==DialogButtonType.Positive)
	                        StartCoroutine(TakeOverFinishConnect());
	                    }, false);
	                }
	            });
	    }

	    /// <summary>
	    /// New accounts start with notifications on. The flag is set to 1 locally and, after half a
	    /// second, sent to the server with SetUserBasic; then the download screen opens.
	    /// </summary>
	    private IEnumerator FirstPushSettingConnect()
		{
			ShowLoadingDialog ();
	        Singleton<FelloManager>.instance.SetNotificationEnable (true);
	        Singleton<UserDataManager>.instance.PushNoticeFlag = 1;
	        yield return new WaitForSeconds(0.5f);

	        yield return 0;

	        int pushFlag = Singleton<UserDataManager>.instance.PushNoticeFlag;
	        Singleton<API.Connector>.instance.SetUserBasic(
	            (API.Response _res) => {
	                DismissLoadingDialgog();
	                if (_res.isSuccess()) {
	                    StartCoroutine (RequestDownloadScreen ());

	                } else {
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                        (DialogButtonType _type)=>{
	                            if(_type==DialogButtonType.Positive)
	                                StartCoroutine(FirstPushSettingConnect());
	                    });
	                }
	            }, API.Connector.UserBasicType_int.PushFlg, pushFlag);
	    }

	    /// <summary>
	    /// Shows a single OK dialog whose click handler returns to the title wait.
	    /// </summary>
	    private IEnumerator TakeoverErrorDialog(API.Response _res) {
	        yield return 0;
	        DialogItem item = DialogManager.CreateDialog("ログインできません", string.Empty, "既にデータ引継ぎが完了しています。\nご利用の端末からは利用できません。", null, "OK", true, OnTakeoverErrorDialogClick, ( int _id)=>{}, false, GameObject.Find("UI Root").transform);
	        yield return 0;
	        item.Show();
	    }

	    /// <summary>
	    /// Shows the account error prefab as a custom dialog. Without a prefab it only returns to
	    /// the title wait.
	    /// </summary>
	    public IEnumerator BlackListErrorDialog(){
	        yield return 0;
	        if(blackListErrorObject_ == null) {
		        state_ = State.TitleWait;
	            yield break;
	        }
	        blackListErrorObject_.transform.localPosition = Vector3.zero;
	        yield return 0;
	        blackListDialog_ = DialogManager.CustomDialog(blackListErrorObject_, (DialogCallbackListener)this);
	        yield return 0;
	        blackListDialog_.Show();
	    }
#endregion

		/// <summary>
		/// Click handler that restarts login whichever button was pressed.
		/// </summary>
		public bool OnLoginErrorDialogClick(int _id, DialogButtonType _type) {
			StartCoroutine(Connect_Login());
			return true;
		}
		public bool OnTakeoverErrorDialogClick(int _id, DialogButtonType _typ) {
		    state_ = State.TitleWait;
			return true;
		}
		
		/// <summary>
		/// Reloads the title scene; OnDismissDialog reaches it from the DB error dialog's non-retry
		/// button.
		/// </summary>
		private IEnumerator GoTitle() {
			yield return 0;
			fadeManager_.sceneFadeOutOptional_ = false;
			fadeManager_.LoadLevel("TitleScene");
		}
		
		/// <summary>
		/// Loads the home scene with the optional scene fade-out turned off.
		/// </summary>
		private IEnumerator GoHome() {
			yield return 0;
			fadeManager_.sceneFadeOutOptional_ = false;
			fadeManager_.LoadLevel("HomeScene");
		}
		
		/// <summary>
		/// Passes huntNeedData_ to the hunting scene through the request intent, then loads that
		/// scene with the optional fade-out turned on.
		/// </summary>
		private IEnumerator GoHunting() {
	        yield return 0;
	    	IntentManager.Intent intent = new IntentManager.Intent();
	        intent.putObject(CmpHuntingStageSelectScene.INTENT_TAG_NEED_DATA, huntNeedData_);
	        Singleton<IntentManager>.instance.putIntent(IntentManager.INTENT_REQUEST_SCENE, intent);
	        fadeManager_.sceneFadeOutOptional_ = true;
			fadeManager_.LoadLevel("HuntingScene");
	    }

		/// <summary>
		/// Enters the dungeon through the same hunting scene path as a normal hunt.
		/// </summary>
		private IEnumerator GoEndlessDungeon()
		{
			yield return 0;
			yield return StartCoroutine(GoHunting());
		}

		/// <summary>
		/// Passes endlessResultNeedData_ to the endless result scene through the request intent and
		/// loads that scene.
		/// </summary>
		private IEnumerator GoEndlessDungeonResult()
		{
			yield return 0;
			IntentManager.Intent intent = new IntentManager.Intent();
			intent.putObject(CmpHuntingEndlessResultSceneMain.INTENT_TAG_NEED_DATA, endlessResultNeedData_);
			Singleton<IntentManager>.instance.putIntent(IntentManager.INTENT_REQUEST_SCENE, intent);
			Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
			Singleton<FadeManager>.instance.LoadLevel("HuntingEndlessResultScene");
		}

	    /// <summary>
	    /// Repair button; the dialog opens one frame later.
	    /// </summary>
	    public void OnClearDbClick() {
	        StartCoroutine(DBClearDialog());
	    }
	    /// <summary>
	    /// Asks whether to repair data. A positive click, handled in OnClickDialog, clears the
	    /// master data so the next download rebuilds it.
	    /// </summary>
	    public IEnumerator DBClearDialog() {
	        yield return 0;
	        dbClearDialog_ = DialogManager.CreateDialog("データ修復", "データの修復を行いますか？", "（実行後、「チェック中…」のあとに\nデータが再ダウンロードされます）\nゲームが巧く起動しない場合などに\nお試しください。", "いいえ", "はい", false, (DialogCallbackListener)this, false, uiRootObject_.transform);
	        yield return 0;
	        dbClearDialog_.Show();
	    }
	    /// <summary>
	    /// Opens the debug scene with Application.LoadLevel, bypassing FadeManager, and tells it
	    /// through an intent that it came from the title scene.
	    /// </summary>
	    public void OnTapButtonDebug() {
            TraceLogUtility.Log("[CmpTitleScene] OnTapButtonDebug");
	        IntentManager.Intent intent = new IntentManager.Intent();
	        intent.putString("FromScene", "TitleScene");
	        Singleton<IntentManager>.instance.putIntent("DebugScene", intent);
	        Application.LoadLevel("DebugScene");
	    }
	    /// <summary>
	    /// Clears Unity's bundle cache and the last update date, so the next load checks the
	    /// bundles again.
	    /// </summary>
	    public void OnTapButtonCleanCache() {
	        Caching.CleanCache();
	        SaveDataManager.GetInstance().Set(SaveData.SD_INT.assetbundle_last_update, 0);
	    }
	    public void OnTapButtonDBDelete() {
	        StartCoroutine(DebugDBClearDialog());
	    }
	    /// <summary>
	    /// Debug delete dialog. Its positive result is applied in OnDismissDialog.
	    /// </summary>
	    public IEnumerator DebugDBClearDialog() {
	            yield return 0;
	            debugDBClearDialog_ = DialogManager.CreateDialog("DEBUG", "DBの削除", "マスターデータのみ削除します。\n削除後、ダウンロードを実行してください。", "キャンセル", "削除", false, (DialogCallbackListener)this, false, uiRootObject_.transform);
	            yield return 0;
	            debugDBClearDialog_.Show();
	    }
	    /// <summary>
	    /// Restarts the download stage from the master step and hides its button.
	    /// </summary>
	    public void OnTapButtonDownload() {
	        state_ = State.ConnectMasterSetup;
			if(downloadButtonObj_ != null) {
				downloadButtonObj_.SetActive(false);
	        }
	    }
	    /// <summary>
	    /// Skip behaves exactly like the start button.
	    /// </summary>
	    public void OnTapButtonSkip() {
	        OnTapButtonHome();
	    }

	    /// <summary>
	    /// Called by the terms window after consent; it starts the revision check.
	    /// </summary>
	    private void OnConsentTerms() {
	        StartVersionCheck();
	    }

	#region Tutorial

	    /// <summary>
	    /// After a closed tutorial hunt, steps 5 and 6 move to 7, and steps 16 and 17 move to 18.
	    /// The recovery number is recomputed. Loading ends at once when the step is unchanged, or
	    /// after TutorialStatusUpdate reports back when it moved.
	    /// </summary>
	    private IEnumerator TutorialRecoveryHuntResult() {
	        yield return 0;
	        
	        TutorialState backup = ahz.tutorial.State;

	        if (ahz.tutorial.State == TutorialState.State_5 || ahz.tutorial.State == TutorialState.State_6)
	        {
	            ahz.tutorial.State = TutorialState.State_7;
	        }
	        else if (ahz.tutorial.State == TutorialState.State_16 || ahz.tutorial.State == TutorialState.State_17)
	        {
	            ahz.tutorial.State = TutorialState.State_18;
	        }

	        ahz.tutorial.StateNumber = TutorialManager.GetRecoveryNumber(ahz.tutorial.State);
	        if(backup == ahz.tutorial.State) {
	            loadState_ = LoadState.End;
	        }
	        else {
	            TutorialStatusUpdate((TutorialState _state)=>{
	                    loadState_ = LoadState.End;
	                }, false);
	        }
	    }

	    /// <summary>
	    /// Moves the tutorial step to match how far the interrupted hunt got. With save data at
	    /// step 12 the hunt is escaped instead. At wave 1, steps 3, 10 and 14 become 4, 11 and 15.
	    /// At wave 2, steps 4, 11 and 15 become 5, 12 and 16. Before any wave, steps 2, 9 and 13
	    /// become 3, 10 and 14.
	    /// </summary>
	    private IEnumerator TutorialRecoveryHuntPlay() {
	        yield return 0;

	        TutorialState backup = ahz.tutorial.State;

	        // With null hunt data, or with save data at any step other than 12, the step stays as
	        // it is and loading ends after the recovery number is recomputed.
	        if(huntNeedData_ != null) {
	            if( !string.IsNullOrEmpty(huntNeedData_.saveData_) ) {
	                if(ahz.tutorial.State == TutorialState.State_12) {
	                    StartCoroutine(TutorialHuntEscapeConnect());
	                    yield break;
	                }
	            }
	            else if(0 < huntNeedData_.waveIndex_ ){
	                if(huntNeedData_.waveIndex_ == 1) {
	                    if(ahz.tutorial.State == TutorialState.State_3) {
	                        ahz.tutorial.State = TutorialState.State_4;
	                    }
	                    else if(ahz.tutorial.State == TutorialState.State_10) {
	                        ahz.tutorial.State = TutorialState.State_11;
	                    }
	                    else if(ahz.tutorial.State == TutorialState.State_14) {
	                        ahz.tutorial.State = TutorialState.State_15;
	                    }
	                }
	                else if(huntNeedData_.waveIndex_ == 2) {
	                    if(ahz.tutorial.State == TutorialState.State_4) {
	                        ahz.tutorial.State = TutorialState.State_5;
	                    }
	                    else if(ahz.tutorial.State == TutorialState.State_11) {
	                        ahz.tutorial.State = TutorialState.State_12;
	                    }
	                    else if(ahz.tutorial.State == TutorialState.State_15) {
	                        ahz.tutorial.State = TutorialState.State_16;
	                    }
	                }
	            }
	            else {
	                if(ahz.tutorial.State == TutorialState.State_2) {
	                    ahz.tutorial.State = TutorialState.State_3;
	                }
	                else if(ahz.tutorial.State == TutorialState.State_9) {
	                    ahz.tutorial.State = TutorialState.State_10;
	                }
	                else if(ahz.tutorial.State == TutorialState.State_13) {
	                    ahz.tutorial.State = TutorialState.State_14;
	                }
	            }
	        }
	        ahz.tutorial.StateNumber = TutorialManager.GetRecoveryNumber(ahz.tutorial.State);
	        if(backup == ahz.tutorial.State) {
	            loadState_ = LoadState.End;
	        }
	        else {
	            TutorialStatusUpdate((TutorialState _state)=>{
	                    loadState_ = LoadState.End;
	                }, false);
	        }
	    }

	    /// <summary>
	    /// Handles a tutorial interrupted outside a running hunt. Steps 6, 12 and 17 move to 7, 13
	    /// and 18, and loading then ends the same way as in the other recoveries.
	    /// </summary>
	    private IEnumerator TutorialOtherRecovery() {
	        yield return 0;

	        TutorialState backup = ahz.tutorial.State;

	        if( ahz.tutorial.State == TutorialState.State_6 ){
	            ahz.tutorial.State = TutorialState.State_7;
	        }
	        else if( ahz.tutorial.State == TutorialState.State_12 ){
	            ahz.tutorial.State = TutorialState.State_13;
	        }
	        else if( ahz.tutorial.State == TutorialState.State_17 ){
	            ahz.tutorial.State = TutorialState.State_18;
	        }
	        ahz.tutorial.StateNumber = TutorialManager.GetRecoveryNumber(ahz.tutorial.State);
	        if(backup == ahz.tutorial.State) {
	            loadState_ = LoadState.End;
	        }
	        else {
	            TutorialStatusUpdate((TutorialState _state)=>{
	                    loadState_ = LoadState.End;
	                }, false);
	        }
	    }

	    /// <summary>
	    /// Leaves the tutorial hunt on the server, then moves the step with TutorialOtherRecovery,
	    /// which turns step 12 into 13. A failure offers a retry on the positive button.
	    /// </summary>
	    private IEnumerator TutorialHuntEscapeConnect() {
	        yield return 0;
	        ShowLoadingDialog();
	        yield return 0;
	        Singleton<API.Connector>.instance.EscapeHunting(
	            (API.Response _res) => {
	                DismissLoadingDialgog( null );
	                if(_res.isSuccess()) {
	                    StartCoroutine(TutorialOtherRecovery());
	                } else {
	                    Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
	                                                                 (DialogButtonType _type)=>{
	                        if(_type==DialogButtonType.Positive)
	                        StartCoroutine(TutorialHuntEscapeConnect());
	                    });
	                }
	            });
	    }
	#endregion
	}
