/*
 * Runs the mission screen. A per-frame state machine waits one frame, fetches the material icon
 * atlas, asks the server for the mission list, and splits it into normal, limited, daily and
 * weekly lists that are sorted with claimable missions first. It then shows the normal tab. Each
 * tab instantiates one mission item per entry into its own grid and scroll view, and keeps those
 * items until a claim forces a rebuild. Claiming one reward, or every claimable reward, goes
 * through a server coroutine; on success the claimed entries are removed locally, the visible list
 * is rebuilt and a reward or confirmation dialog is shown. The shared isConnect_ flag makes new
 * requests return early while one is pending, and server errors offer a retry through the error
 * dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using API;
using Dialog;

public class CmpMissionScene : CmpBaseScene, DialogCallbackListener
{
	/// <summary>
	/// Steps of the load sequence driven by _Update: Idle and SceneStartConnectSetup each start
	/// async work and move to a waiting state; the async callbacks move the scene forward to the
	/// next step.
	/// </summary>
	public enum SceneState
	{
		Idle,
		Loading,
		SceneStartConnectSetup,
		SceneStartConnecting,
		SceneInit,
		SceneMain,
		SceneFinish,
	}
	/// <summary>
	/// Read and written by _Update and by the loading and connection callbacks; SceneMain is
	/// reached only after Initialize(true) has run once.
	/// </summary>
	public SceneState				sceneState_{ get; private set; }

	/// <summary>
	/// Sizes the three per-tab arrays below and bounds the loop in UpdateTopTab. The tab handlers
	/// use index 0 for normal, 1 for daily, 2 for weekly and 3 for limited.
	/// </summary>
	public static readonly int		TOP_TAB_NUM = 4;

	// ミッション状態：クリア済み（報酬受取可能）
	private const int				MISSION_STATUS_CLEARED = 2;
	// 報酬タイプ：ユニット
	private const int				REWARD_TYPE_UNIT = 1;
	// サーバー側のミッション種別
	private const int				MISSION_INFO_TYPE_LIMITED = 2;
	/// <summary>
	/// Server types are compared against these three values; an entry with any other type,
	/// including a null type, goes to the normal list.
	/// </summary>
	private const int				MISSION_INFO_TYPE_DAILY = 3;
	private const int				MISSION_INFO_TYPE_WEEKLY = 4;

	/// <summary>
	/// mainPanel_ is hidden while the mission type is Wait. sceneFilter_ stays active from _Awake
	/// until Initialize(true) turns it off.
	/// </summary>
	public GameObject				mainPanel_ = null;
	public GameObject 				sceneFilter_ = null;
	public GameObject				parentDialog_ = null;

	public GameObject				prefabMissionItem_ = null;

	/// <summary>
	/// These four arrays are indexed by (int)Mission.MissionType, so their element order must match
	/// the tab order used by frameTopTabs_ and the tab handlers.
	/// </summary>
	public GameObject[]				objMissionListParent_ = null;
	public UIGrid[]					gridMissionList_ = null;
	public UIScrollView[]			scrollMissionList_ = null;
	public UIScrollBar[]			scrollbarMissionList_ = null;

	/// <summary>
	/// Enabled only while at least one mission in any of the four lists has MISSION_STATUS_CLEARED;
	/// see UpdateAllGetButton.
	/// </summary>
	public UIButton					buttonAllGet_ = null;

	/// <summary>
	/// Shown by _CreateMissionList when a tab's list builds no items.
	/// </summary>
	public GameObject				labelNoneList_ = null;

	public GameObject[]				frameTopTabs_ = new GameObject[TOP_TAB_NUM];
	public CmpSEButton[]			seTopTabs_ = new CmpSEButton[TOP_TAB_NUM];
	public GameObject[]				newIconTopTabs_ = new GameObject[TOP_TAB_NUM];

	public CmpRewardDialog	cmpRewardDialog_ = null;
	/// <summary>
	/// Created in _Start from cmpRewardDialog_, and destroyed in _OnDestroy. _ShowRewardGetDialog
	/// shows it after a single reward has been accepted.
	/// </summary>
	private DialogItem				rewardDialog_ = null;
	/// <summary>
	/// Set by OnItemClick just before a single claim; the success path passes it to
	/// ShowRewardGetDialog.
	/// </summary>
	private RewardData				selectRewardItem_ = null;
	
	/// <summary>
	/// Instantiated item components per tab. _CreateMissionList builds a tab only when its list is
	/// empty, so these act as a cache that ClearMissionItems empties. They may hold null entries
	/// when the prefab lacks CmpMissionItem.
	/// </summary>
	private List<CmpMissionItem>	missionItemsNormal_ = new List<CmpMissionItem>();
	private List<CmpMissionItem>	missionItemsDaily_ = new List<CmpMissionItem>();
	private List<CmpMissionItem>	missionItemsWeekly_ = new List<CmpMissionItem>();
	private List<CmpMissionItem>	missionItemsLimited_ = new List<CmpMissionItem>();

	/// <summary>
	/// Server entries split by type in _StartConnection. Claimed entries are removed in place, so
	/// these lists, not the server, decide what the tabs show after a claim.
	/// </summary>
	private List<MissionStatusList> normalMissionDatas_ = new List<MissionStatusList>();
	private List<MissionStatusList> limitedMissionDatas_ = new List<MissionStatusList>();
	private List<MissionStatusList> dailyMissionDatas_ = new List<MissionStatusList>();
	private List<MissionStatusList> weeklyMissionDatas_ = new List<MissionStatusList>();

	/// <summary>
	/// Filled by the MaterialIconManager callback before the mission request starts; every mission
	/// item receives it in SetData.
	/// </summary>
	private UIAtlas					materialAtlas_ = null;
	private FadeManager		fadeManager_ = null;

	public Mission.MissionType		missionType_ { get; private set; }

	/// <summary>
	/// Set while a load or claim request is in flight. StartConnection and ConnectionGetReward
	/// return at once while it is true, and both callbacks reset it on success and on error.
	/// </summary>
	public bool						isConnect_ = false;

	/// <summary>
	/// When true, DebugSetMissionData appends fixed entries after loading and claims skip the
	/// server call.
	/// </summary>
	private static readonly bool USE_DEBUG_DATA;

	/// <summary>
	/// Retargeted by ChangeMissionType to the scroll view of the active tab, so drags on that area
	/// scroll the visible list.
	/// </summary>
	public UIDragScrollView			dragScrollView_ = null;

	/// <summary>
	/// Unit assets keyed by image name, so a unit reward icon is loaded once per scene even if
	/// several missions reward the same unit.
	/// </summary>
	public Dictionary<string, UnitAsset> unitAssetList_ = null;

	public override void _Awake()
	{
		// The filter covers the screen until Initialize(true) removes it after the first
		// successful load.
		this.sceneFilter_.SetActive(true);
		this.isConnect_ = false;

		this.unitAssetList_ = new Dictionary<string, UnitAsset>();

		sceneState_ = SceneState.Idle;
		// Wait hides the main panel and builds no list; the tab new-icons are also set here from
		// the still-empty lists, so all of them start hidden.
		ChangeMissionType(Mission.MissionType.Wait);
		this.fadeManager_ = FadeManager.instance;
	}

	public override void _Start()
	{
		//BGM再生
		PlaySceneBGM();

		// Without an assigned cmpRewardDialog_, rewardDialog_ stays null and single claims show no
		// reward popup.
		if(this.cmpRewardDialog_)
		{
			this.rewardDialog_ = DialogManager.CustomDialog(this.cmpRewardDialog_, this);
		}

		// Every scroll view shares the same drag-start handler.
		for (int i=0; i<this.scrollMissionList_.Length; ++i)
		{
			this.scrollMissionList_[i].onDragStarted = this.onDragStarted;
		}
	}


	/**
		更新処理
	*/
	public override void _Update()
	{
		// Idle and SceneStartConnectSetup advance the state before starting their work, so the
		// work is started only once. The other states wait for callbacks to move the scene
		// forward.
		switch( sceneState_ )
		{
		case SceneState.Idle:
			sceneState_ = SceneState.Loading;
			Loading();
			break;
		case SceneState.Loading:
			break;
			
		case SceneState.SceneStartConnectSetup:
			sceneState_ = SceneState.SceneStartConnecting;
			StartConnection();
			break;
		case SceneState.SceneStartConnecting:
			break;
		
		// Runs once after a successful load: shows the normal tab and fades in. SceneMain then has
		// no per-frame work.
		case SceneState.SceneInit:
			Initialize(true);
			sceneState_ = SceneState.SceneMain;
			break;

		case SceneState.SceneMain:
			break;

		case SceneState.SceneFinish:
			break;
		}
	}

	public override void _OnDestroy()
	{
		this.mainPanel_ = null;
		this.sceneFilter_ = null;

		this.parentDialog_ = null;

		this.fadeManager_ = null;

		this.materialAtlas_ = null;

		// Each array is emptied before its reference is dropped, so the scene no longer holds any
		// of the inspector-assigned objects.
		if(this.objMissionListParent_ != null)
		{
			for(int i = 0; i < this.objMissionListParent_.Length; ++i)
			{
				this.objMissionListParent_[i] = null;
			}
		}
		this.objMissionListParent_ = null;

		if(this.gridMissionList_ != null)
		{
			for(int i = 0; i < this.gridMissionList_.Length; ++i)
			{
				this.gridMissionList_[i] = null;
			}
		}
		this.gridMissionList_ = null;

		if(this.scrollMissionList_ != null)
		{
			for(int i = 0; i < this.scrollMissionList_.Length; ++i)
			{
				this.scrollMissionList_[i] = null;
			}
		}
		this.scrollMissionList_ = null;

		if(this.scrollbarMissionList_ != null)
		{
			for(int i = 0; i < this.scrollbarMissionList_.Length; ++i)
			{
				this.scrollbarMissionList_[i] = null;
			}
		}
		this.scrollbarMissionList_ = null;

		this.buttonAllGet_ = null;

		this.labelNoneList_ = null;

		this.cmpRewardDialog_ = null;

		// The custom reward dialog was created through DialogManager in _Start, so it is destroyed
		// explicitly here.
		if(this.rewardDialog_ != null)
		{
			this.rewardDialog_.Destroy();
		}
		this.rewardDialog_ = null;
		
		if(this.frameTopTabs_ != null)
		{
			for(int i = 0; i < this.frameTopTabs_.Length; ++i)
			{
				this.frameTopTabs_[i] = null;
			}
		}
		this.frameTopTabs_ = null;

		if(this.seTopTabs_ != null)
		{
			for(int i = 0; i < this.seTopTabs_.Length; ++i)
			{
				this.seTopTabs_[i] = null;
			}
		}
		this.seTopTabs_ = null;

		if(this.newIconTopTabs_ != null)
		{
			for(int i = 0; i < this.newIconTopTabs_.Length; ++i)
			{
				this.newIconTopTabs_[i] = null;
			}
		}
		this.newIconTopTabs_ = null;

		// ClearMissionItems destroys the item GameObjects and checks each list for null, so it
		// must run before the list is set to null.
		this.ClearMissionItems(Mission.MissionType.Normal);
		this.missionItemsNormal_ = null;
		
		this.ClearMissionItems(Mission.MissionType.Daily);
		this.missionItemsDaily_ = null;

		this.ClearMissionItems(Mission.MissionType.Weekly);
		this.missionItemsWeekly_ = null;
		
		this.ClearMissionItems(Mission.MissionType.Limited);
		this.missionItemsLimited_ = null;

		if(this.normalMissionDatas_ != null)
		{
			this.normalMissionDatas_.Clear();
		}
		this.normalMissionDatas_ = null;
		
		if(this.limitedMissionDatas_ != null)
		{
			this.limitedMissionDatas_.Clear();
		}
		this.limitedMissionDatas_ = null;
		
		if(this.dailyMissionDatas_ != null)
		{
			this.dailyMissionDatas_.Clear();
		}
		this.dailyMissionDatas_ = null;
		
		if(this.weeklyMissionDatas_ != null)
		{
			this.weeklyMissionDatas_.Clear();
		}
		this.weeklyMissionDatas_ = null;

		this.prefabMissionItem_ = null;

		if(this.unitAssetList_ != null)
		{
			this.unitAssetList_.Clear();
			this.unitAssetList_ = null;
		}
	}

	/**
		ローディング
	*/
	private void Loading()
	{
		TraceLogUtility.Log("MissionScene : Loading");
		StartCoroutine( _Loading() );
	}

	/// <summary>
	/// Waits one frame before moving to SceneStartConnectSetup, so the connection starts on a later
	/// _Update.
	/// </summary>
	private IEnumerator _Loading()
	{
		yield return 0;

		sceneState_ = SceneState.SceneStartConnectSetup;
	}

	private void StartConnection()
	{
		// A load already in flight, or a retry while one is pending, is ignored.
		if(isConnect_)
		{
			return;
		}

		// The mission request starts only once the icon atlas has arrived, so every item can be
		// given a non-null atlas.
		MaterialIconManager.instance.GetIconAtlas((UIAtlas _atlas) => {
			this.materialAtlas_ = _atlas;

			StartCoroutine( _StartConnection() );
			return;
		});
	}

	private IEnumerator _StartConnection()
	{
		TraceLogUtility.Log("StartConnection : start");

		ShowLoadingDialog();
		bool res = false;
		// isConnect_ is set here rather than in StartConnection, so it is false while the atlas is
		// still loading.
		isConnect_ = true;
		MissionStatusList[]	missionRes = null;
		Connector.instance.GetValidMissionList((Response _res) =>
		{
			//--------------------------------------------------
			//ローディング消す
			DismissLoadingDialgog(null);

			// The loading dialog is dismissed before the result is checked, so it closes on
			// success and on error alike.
			if (_res.isSuccess())
			{
				TraceLogUtility.Log("StartConnection : success");

				res = true;
				// On success and on error alike, res is set so the wait loop below ends and this
				// coroutine finishes; on error the scene stays in SceneStartConnecting until a
				// retry succeeds.
				isConnect_ = false;

				//--------------------------------------------------
				//初回の呼び出し
				for (int i=0; i<this.newIconTopTabs_.Length; ++i)
				{
					this.newIconTopTabs_[i].SetActive(false);
				}
				
				// The lists are emptied before refilling, so a retried load does not duplicate
				// entries.
				this.normalMissionDatas_.Clear();
				this.limitedMissionDatas_.Clear();
				this.dailyMissionDatas_.Clear();
				this.weeklyMissionDatas_.Clear();

				missionRes = _res.ReadMissionStatusList();
				if(missionRes != null)
				{
					foreach (MissionStatusList mission in missionRes)
					{
						// Entries without missionInfo_ are dropped, because both sorting and
						// display read it.
						if(mission.missionInfo_ != null)
						{
							TraceLogUtility.Log("missionId_ : " + mission.missionId_);
							int? missionType = mission.missionInfo_.type_;
							TraceLogUtility.Log("missionType : " + missionType);
							if(missionType != null && missionType == MISSION_INFO_TYPE_LIMITED)
							{
								this.limitedMissionDatas_.Add(mission);
							}
							else if(missionType != null && missionType == MISSION_INFO_TYPE_DAILY)
							{
								this.dailyMissionDatas_.Add(mission);
							}
							else if(missionType != null && missionType == MISSION_INFO_TYPE_WEEKLY)
							{
								this.weeklyMissionDatas_.Add(mission);
							}
							else
							{
								this.normalMissionDatas_.Add(mission);
							}
						}
					}
				}

				TraceLogUtility.Log("normalMissionDatas_ num : " + this.normalMissionDatas_.Count);
				TraceLogUtility.Log("limitedMissionDatas_ num : " + this.limitedMissionDatas_.Count);
				TraceLogUtility.Log("dailyMissionDatas_ num : " + this.dailyMissionDatas_.Count);
				TraceLogUtility.Log("weeklyMissionDatas_ num : " + this.weeklyMissionDatas_.Count);

				// The state changes before the debug data and the sort run, but both run inside
				// this same callback, so the lists are complete and ordered when SceneInit is
				// handled.
				sceneState_ = SceneState.SceneInit;

				//--------------------------------------------------
				//デバッグプログラム呼び出し
				DebugSetMissionData();

				//--------------------------------------------------
				//データ整列
				SortMissionData();
			}
			else
			{
				TraceLogUtility.Log("StartConnection : error");

				res = true;
				isConnect_ = false;

				Connector.instance.LaunchError(
					_res,
					GameObject.Find("UI Root"),
					(DialogButtonType _type) => {
						if (_type != DialogButtonType.Positive) {
							return;
						}
						// Only the positive button retries. Any other choice leaves the scene
						// waiting in SceneStartConnecting with no list shown.
						this.StartConnection();
						return;
					},
					false
				);
			}
			return;
		});

		while (!res)
		{
			yield return 0;
		}
	}

	private void SortMissionData()
	{
		// Each list is sorted on its own, so the order within a tab follows CompareByCleared.
		limitedMissionDatas_.Sort(CompareByCleared);
		normalMissionDatas_.Sort(CompareByCleared);
		dailyMissionDatas_.Sort(CompareByCleared);
		weeklyMissionDatas_.Sort(CompareByCleared);
	}

	/// <summary>
	/// Orders claimable entries first, then by ascending sortNum_. If lhs is cleared and rhs is
	/// not, rhsClear - lhsClear = 0 - 1 = -1, so lhs comes first. If both have the same clear state
	/// with sortNum_ 3 and 5, the result is 3 - 5 = -2, so the entry with 3 comes first.
	/// </summary>
	private static int CompareByCleared(MissionStatusList _lhs, MissionStatusList _rhs)
	{
		int lhsClear = 0;
		int rhsClear = 0;
		// An exception while reading status_ is logged and the entry is treated as not cleared.
		try
		{
			if (_lhs.status_ == MISSION_STATUS_CLEARED)
			{
				lhsClear = 1;
			}
		}
		catch( Exception e )
		{
			TraceLogUtility.Log(e.ToString());
		}

		try
		{
			if (_rhs.status_ == MISSION_STATUS_CLEARED)
			{
				rhsClear = 1;
			}
		}
		catch( Exception e )
		{
			TraceLogUtility.Log(e.ToString());
		}

		//--------------------------------------------------
		if(rhsClear-lhsClear != 0)
		{
			return rhsClear-lhsClear;
		}

		return _lhs.missionInfo_.sortNum_ - _rhs.missionInfo_.sortNum_;
	}

	/// <summary>
	/// Switches to the normal tab. When _isFade is true, it also removes the startup filter and
	/// starts the fade-in that matches the current FadeManager type.
	/// </summary>
	public void Initialize(bool _isFade)
	{
		this.ChangeMissionType(Mission.MissionType.Normal);

		if(_isFade)
		{
			this.sceneFilter_.SetActive(false);

			// With no FadeManager instance the filter is still removed, but no fade runs.
			if(this.fadeManager_)
			{
				if(this.fadeManager_.type_ == FadeManager.Type.Scene)
				{
					this.fadeManager_.SceneFadeOutStart();
				}
				else
				{
					this.fadeManager_.FadeStart(FadeManager.Type.FadeOut);
				}
			}
		}
	}

	public void ChangeMissionType(Mission.MissionType _missionType)
	{
		ChangeMissionType(_missionType, false);
	}

	/// <summary>
	/// Central tab switch. It updates the panel, scroll target, tab visuals and list items, then
	/// the all-get button, then the new-icons of all four tabs. When _needUpdate is true, the
	/// cached items of that tab are destroyed first so the list is rebuilt from the current data.
	/// </summary>
	public void ChangeMissionType(Mission.MissionType _missionType, bool _needUpdate)
	{
		if(_missionType == Mission.MissionType.Wait)
		{
			this.mainPanel_.SetActive(false);
		}
		else
		{
			this.mainPanel_.SetActive(true);

			if(this.dragScrollView_)
			{
				// Only a mission type whose integer value indexes a scroll view can become the
				// drag target; any other type leaves the previous target.
				if(0 <= (int)_missionType && (int)_missionType < this.scrollMissionList_.Length)
				{
					this.dragScrollView_.scrollView = this.scrollMissionList_[(int)_missionType];
				}
			}
		}

		// missionType_ is assigned before the list is built because UpdateAllGetButton and the
		// claim coroutine read it.
		this.missionType_ = _missionType;
		UpdateTopTab(this.missionType_);

		if(_needUpdate)
		{
			ClearMissionItems(this.missionType_);
		}

		// List building is a coroutine, so it can still be running when the button and icons below
		// are updated.
		CreateMissionList(this.missionType_);
		UpdateAllGetButton();

		// Indices follow the tab order: 3 limited, 0 normal, 1 daily, 2 weekly. Each icon shows
		// whether that tab has a claimable entry, whichever tab is active.
		this.newIconTopTabs_[3].SetActive(this.IsCompletedInList(this.limitedMissionDatas_));
		this.newIconTopTabs_[0].SetActive(this.IsCompletedInList(this.normalMissionDatas_));
		this.newIconTopTabs_[1].SetActive(this.IsCompletedInList(this.dailyMissionDatas_));
		this.newIconTopTabs_[2].SetActive(this.IsCompletedInList(this.weeklyMissionDatas_));
	}

	/// <summary>
	/// Does the same check as IsGetReward, but without its null or exception guards.
	/// </summary>
	private bool IsCompletedInList(List<MissionStatusList> _missionList)
	{
		for (int i=0; i<_missionList.Count; ++i)
		{
			if (_missionList[i].status_ == MISSION_STATUS_CLEARED)
			{
				return true;
			}
		}
		return false;
	}

	//==================================================
	//タブ

	/**
		　上部タブを更新
	*/
	private void UpdateTopTab(Mission.MissionType _missionType)
	{
		// The active tab is drawn lowered to y = -18 at full scale; every other tab sits at y = 0,
		// shrunk to 0.9 in x and y.
		for (int i = 0; i < CmpMissionScene.TOP_TAB_NUM; ++i) 
		{
			Vector3 tmpPos = this.frameTopTabs_[i].transform.localPosition;
			Vector3 tmpScale = this.frameTopTabs_[i].transform.localScale;
			if ((int)_missionType == i) 
			{
				tmpPos.y = -18f;

				tmpScale = Vector3.one;
			} 
			else 
			{
				tmpPos.y = 0f;

				tmpScale = new Vector3(0.9f, 0.9f, 1.0f);
			}

			this.frameTopTabs_[i].transform.localPosition = tmpPos;
			this.frameTopTabs_[i].transform.localScale = tmpScale;
		}
	}

	/**
		ミッションリスト生成（ルートメソッド）
	*/
	private void CreateMissionList(Mission.MissionType _missionType)
	{
		StartCoroutine(_CreateMissionList(_missionType));
	}

	/**
		ミッションリスト生成（コルーチン）
	*/
	private IEnumerator _CreateMissionList(Mission.MissionType _missionType)
	{
		bool								res = false;

		//--------------------------------------------------
		//表示リスト切り替え
		List<MissionStatusList> 	missionList = null;
		List<CmpMissionItem>		missionItems = null;

		// Wait, or any type not listed here, leaves missionList null: every scroll view is hidden
		// and the empty label stays off.
		switch(_missionType)
		{
			case Mission.MissionType.Limited:
				missionList = this.limitedMissionDatas_;
				missionItems = this.missionItemsLimited_;
				break;
			case Mission.MissionType.Normal:
				missionList = this.normalMissionDatas_;
				missionItems = this.missionItemsNormal_;
				break;
			case Mission.MissionType.Daily:
				missionList = this.dailyMissionDatas_;
				missionItems = this.missionItemsDaily_;
				break;
			case Mission.MissionType.Weekly:
				missionList = this.weeklyMissionDatas_;
				missionItems = this.missionItemsWeekly_;
				break;
		}

		//--------------------------------------------------
		//単純にスクロールビューを非表示
		for (int i = 0; i < this.scrollMissionList_.Length; i++)
		{
			this.scrollMissionList_[i].gameObject.SetActive(false);
		}

		if (_missionType != Mission.MissionType.Wait)
		{
			this.scrollMissionList_[(int)_missionType].gameObject.SetActive(true);
		}

		//--------------------------------------------------
		//スクロールバーはいったん非表示
		for (int i = 0; i < this.scrollbarMissionList_.Length; i++)
		{
			this.scrollbarMissionList_[i].gameObject.SetActive(false);
		}

		//--------------------------------------------------
		//リスト項目の生成
		if(missionList != null)
		{
			// The empty label is turned on first and turned off again once any item is created, so
			// it stays visible only when the list builds no items.
			this.labelNoneList_.SetActive(true);

			// A tab that already has items is not rebuilt; callers that need fresh items clear the
			// cache first, for example ChangeMissionType with _needUpdate.
			if(missionItems.Count <= 0)
			{
				for(int i = 0; i < missionList.Count; ++i)
				{
					//--------------------------------------------------
					//Default用のアイコン
					{
						//--------------------------------------------------
						//タイプフラグ
						if (missionList[i].missionInfo_.rewardType_ == REWARD_TYPE_UNIT)	// Unit
						{
							Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
							// The unit master is keyed by rewardId_ for unit rewards.
							MasterUnitData unit = unitMasterList[missionList[i].missionInfo_.rewardId_];
								
							string baseName = unit.imgName_;
								
							Sprite readSprite = null;
							bool readSpriteEnd = false;

							// The asset is loaded and cached only when this image name has not
							// been seen before. Failed loads are not cached, so the next build
							// tries again.
							if( this.unitAssetList_.ContainsKey(baseName) == false )
							{
								UnitAsset.Load(baseName, (UnitAsset _data) => {
									if (_data.isSuccess())
									{
										_data.ReadIconSprite();
										_data.CloseBundle();
										readSprite = _data.GetIconSprite();

										this.unitAssetList_.Add(baseName, _data);
									}
									readSpriteEnd = true;
									return;
								});
							}
							else
							{
								readSpriteEnd = true;
							}

							// Holds the coroutine until the load callback runs, so items are
							// created in list order and each unit's asset is ready before its item
							// appears.
							while( !readSpriteEnd )
							{
								yield return 0;
							}
						}
					}
					//--------------------------------------------------
					
					//--------------------------------------------------
					GameObject missionItem = (GameObject)Instantiate(this.prefabMissionItem_ == null ? ResourceLoader.instance.LoadPrefab(RCATEGORY.Default, CmpMissionItem.PrefabPath) : this.prefabMissionItem_, Vector3.zero, Quaternion.identity);
					missionItem.transform.parent = this.objMissionListParent_[(int)_missionType].transform;
					missionItem.transform.localPosition = Vector3.zero;
					missionItem.transform.localScale =  new Vector3(1f, 1f, 1f);
					
					// Names use the zero-padded item count, for example "MissionItem_0003" for the
					// fourth item.
					missionItem.transform.name = "MissionItem_" + string.Format("{0:0000}", missionItems.Count) ;
					
					CmpMissionItem itemData = missionItem.GetComponent<CmpMissionItem>();
					if (itemData)
					{
						itemData.SetData(
							this,
							missionList[i],
							_missionType,
							(
								this.materialAtlas_
							)
						);
						itemData.clickDelegate_ = OnItemClick;
						itemData.movingDelegate_ = ChangeItemMoving;
						// The position index equals the count before this item is added, so it
						// runs 0, 1, 2 through the list.
						itemData.SetListPos(missionItems.Count);
					}

					// The item is added even when the component is missing, which keeps the count
					// and the names in step with the entries; ClearMissionItems skips null
					// entries.
					missionItems.Add(itemData);

					this.labelNoneList_.SetActive(false);
				}
			}
			else
			{
				this.labelNoneList_.SetActive(false);
			}
		}
		else
		{
			this.labelNoneList_.SetActive(false);
		}


		res = true;
		while( !res )
		{
			yield return 0;
		}

		if (_missionType != Mission.MissionType.Wait)
		{
			// The scrollbar of the shown tab is reset to 0 and is visible only if the tab has
			// items.
			this.scrollbarMissionList_[(int)_missionType].value = 0f;

			//--------------------------------------------------
			//ここでスクロールバーの表示非表示を切り替え
			if (0 < missionItems.Count) 
			{
				this.scrollbarMissionList_[(int)_missionType].gameObject.SetActive(true);
			} 
			else 
			{
				this.scrollbarMissionList_[(int)_missionType].gameObject.SetActive(false);
			}

			// Reposition lays out the newly parented items in the grid.
			this.gridMissionList_[(int)_missionType].enabled = true;
			this.gridMissionList_[(int)_missionType].Reposition();
		}
	}

	/**
		ミッション一覧の削除
	*/
	public void ClearMissionItems(Mission.MissionType _missionType)
	{
		switch (_missionType) 
		{
			
			case Mission.MissionType.Normal:
				if (this.missionItemsNormal_ != null) 
				{
					foreach (var item in this.missionItemsNormal_) 
					{
						if (item != null) 
						{
							GameObject obj = item.gameObject;
							Destroy(obj);
						}
					}
					this.missionItemsNormal_.Clear();
				}
				break;
				
			case Mission.MissionType.Daily:
				if (this.missionItemsDaily_ != null) 
				{
					foreach (var item in this.missionItemsDaily_) 
					{
						if (item != null) 
						{
							GameObject obj = item.gameObject;
							Destroy(obj);
						}
					}
					this.missionItemsDaily_.Clear();
				}
				break;
				
			case Mission.MissionType.Weekly:
				if (this.missionItemsWeekly_ != null) 
				{
					foreach (var item in this.missionItemsWeekly_) 
					{
						if (item != null) 
						{
							GameObject obj = item.gameObject;
							Destroy(obj);
						}
					}
					this.missionItemsWeekly_.Clear();
				}
				break;
				
			case Mission.MissionType.Limited:
				if (this.missionItemsLimited_ != null) 
				{
					foreach (var item in this.missionItemsLimited_) 
					{
						if (item != null) 
						{
							GameObject obj = item.gameObject;
							Destroy(obj);
						}
					}
					this.missionItemsLimited_.Clear();
				}
				break;
		}
	}

	/**
		リストクリック
	*/
	public void OnItemClick(MissionStatusList _missionData, int _listPos)
	{
		TraceLogUtility.Log("OnItemClick:"+_listPos);

		//--------------------------------------------------
		//ここで１つの報酬を受け取る
		int[] rewardTarget = new int[1];
		rewardTarget[0] = _missionData.missionId_;
		this.selectRewardItem_ = new RewardData(
			_missionData.missionInfo_.rewardType_ ,
			_missionData.missionInfo_.rewardId_ ,
			_missionData.missionInfo_.rewardVolume_
		);
		ConnectionGetReward(rewardTarget, false);
	}

	/**
		リスト操作時
	*/
	public void ChangeItemMoving(bool _isMoving)
	{
		if (_isMoving) {
			ShowLoadingDialog();
		} else {
			DismissLoadingDialgog(null);
		}
	}

	/**
		まとめて受け取りボタン切り替え
	*/
	private void UpdateAllGetButton()
	{
		// The button state covers all four lists, not only the active tab. Each call on a real tab
		// also sends an analytics event.
		switch (missionType_) 
		{
		case Mission.MissionType.Limited:
		case Mission.MissionType.Normal:
		case Mission.MissionType.Daily:
		case Mission.MissionType.Weekly:
			this.GoogleAnalyticsEvent( "一括受取" );
			this.buttonAllGet_.isEnabled = IsGetRewardAll();
			break;
			
		default:
			this.buttonAllGet_.isEnabled = false;
			break;
		}
	}

	/**
		報酬受け取れるか
	*/
	private bool IsGetReward(List<MissionStatusList> _missionList)
	{
		if(_missionList != null)
		{
			for (int i=0; i<_missionList.Count; ++i)
			{
				try
				{
					if(_missionList[i].status_ == MISSION_STATUS_CLEARED)
					{
						return true;
					}
				}
				catch( Exception e )
				{
					TraceLogUtility.Log(e.ToString());
				}
			}
		}

		return false;
	}

	/**
		全ての報酬受け取れるか
	*/
	private bool IsGetRewardAll()
	{
		if(IsGetReward(limitedMissionDatas_))
		{
			return true;
		}

		if(IsGetReward(normalMissionDatas_))
		{
			return true;
		}
		
		if(IsGetReward(dailyMissionDatas_))
		{
			return true;
		}
		
		if(IsGetReward(weeklyMissionDatas_))
		{
			return true;
		}

		return false;
	}

	/**
		ミッション情報から報酬獲得済みのものを削除
	*/
	private void RemoveGotReward(List<MissionStatusList> _missionList)
	{
		if(_missionList != null)
		{
			for (int i=_missionList.Count-1; 0<=i; --i)
			{
				try
				{
					if(_missionList[i].status_ == MISSION_STATUS_CLEARED)
					{
						_missionList.RemoveAt(i);
					}
				}
				catch( Exception e )
				{
					TraceLogUtility.Log(e.ToString());
				}
			}
		}
	}
	
	/**
		通信なしで獲得済み報酬を削除
	*/
	private void RemoveGotRewardAll()
	{
		RemoveGotReward(limitedMissionDatas_);
		RemoveGotReward(normalMissionDatas_);
		RemoveGotReward(dailyMissionDatas_);
		RemoveGotReward(weeklyMissionDatas_);
	}
	
	/**
		獲得済みのもののうちIDと一致するものを抽出し削除
	*/
	private void RemoveGotRewardFromId(List<MissionStatusList> _missionList, int _removeId)
	{
		// Removes at most one entry: the last one in the list that is cleared and has the given
		// id.
		if(_missionList != null)
		{
			for (int i=_missionList.Count-1; 0<=i; --i)
			{
				try
				{
					if(_missionList[i].status_ == MISSION_STATUS_CLEARED && _missionList[i].missionId_ == _removeId)
					{
						_missionList.RemoveAt(i);
						break;
					}
				}
				catch( Exception e )
				{
					TraceLogUtility.Log(e.ToString());
				}
			}
		}
	}

	/**
		報酬受取通信rootメソッド（全通信）
	*/
	private void ConnectionGetReward(int[] _missionIds, bool _isGetAll)
	{
		if(isConnect_)
		{
			return;
		}
		
		StartCoroutine(_ConnectionGetReward(_missionIds, _isGetAll));
	}

	/**
		報酬受取通信コルーチン
	*/
	private IEnumerator _ConnectionGetReward(int[] _missionIds, bool _isGetAll)
	{
		// On success this removes the claimed entries locally instead of reloading from the
		// server. For a single claim it also shows the reward popup; for a claim-all it shows a
		// confirmation dialog.
		TraceLogUtility.Log("ConnectionGetReward : start");
		
		ShowLoadingDialog();
		bool res = false;
		isConnect_ = true;

		//--------------------------------------------------
		//デバッグ処理
		if(USE_DEBUG_DATA)
		{
			DismissLoadingDialgog(null);
			res = true;
			isConnect_ = false;

			// Claim-all removes every cleared entry from all four lists and clears every tab's
			// items, so each tab rebuilds the next time it is shown.
			if(_isGetAll)
			{
				//--------------------------------------------------
				//ミッション情報から取得済みの情報を削除
				RemoveGotRewardAll();

				//--------------------------------------------------
				//アイテムクリア
				ClearMissionItems(Mission.MissionType.Normal);
				ClearMissionItems(Mission.MissionType.Daily);
				ClearMissionItems(Mission.MissionType.Weekly);
				ClearMissionItems(Mission.MissionType.Limited);

				ChangeMissionType(this.missionType_);
				
				//--------------------------------------------------
				//ポップアップ
				DialogItem dialog =  DialogManager.CreateDialog(
					"一括受取",
					string.Empty,
					"報酬を受け取りました。",
					null,
					"OK",
					true,
					this,
					false,
					this.parentDialog_.transform
				);
				dialog.Show();
			}
			else
			{
				//--------------------------------------------------
				//ダイアログのみ
				ShowRewardGetDialog(this.selectRewardItem_);

				//--------------------------------------------------
				//受け取ったミッションをリストから削除
				switch(this.missionType_)
				{
					case Mission.MissionType.Limited:
						RemoveGotRewardFromId(this.limitedMissionDatas_, _missionIds[0]);
						break;
						
					case Mission.MissionType.Normal:
						RemoveGotRewardFromId(this.normalMissionDatas_, _missionIds[0]);
						break;
						
					case Mission.MissionType.Daily:
						RemoveGotRewardFromId(this.dailyMissionDatas_, _missionIds[0]);
						break;
						
					case Mission.MissionType.Weekly:
						RemoveGotRewardFromId(this.weeklyMissionDatas_, _missionIds[0]);
						break;
				}

				// Passing true destroys the active tab's items, so the claimed entry disappears
				// from the view.
				ChangeMissionType(this.missionType_, true);
			}
		}
		else
		{
			// The reply callback ends the wait loop below by setting res, on success and on error
			// alike.
			Connector.instance.AcceptMissionReward(
				(Response _res) =>
				{
					//--------------------------------------------------
					//ローディング消す
					DismissLoadingDialgog(null);

					if (_res.isSuccess() || USE_DEBUG_DATA)
					{
						TraceLogUtility.Log("ConnectionGetReward : success");

						res = true;
						isConnect_ = false;

						if(_isGetAll)
						{
							//--------------------------------------------------
							//ミッション情報から取得済みの情報を削除
							RemoveGotRewardAll();

							//--------------------------------------------------
							//アイテムクリア
							ClearMissionItems(Mission.MissionType.Normal);
							ClearMissionItems(Mission.MissionType.Daily);
							ClearMissionItems(Mission.MissionType.Weekly);
							ClearMissionItems(Mission.MissionType.Limited);

							// No rebuild flag is needed here because all item caches were cleared
							// just above.
							ChangeMissionType(this.missionType_);

							//--------------------------------------------------
							//ポップアップ
							DialogItem dialog =  DialogManager.CreateDialog(
								"一括受取",
								string.Empty,
								"報酬を受け取りました。",
								null,
								"OK",
								true,
								this,
								false,
								this.parentDialog_.transform
							);
							dialog.Show();
						}
						else
						{
							//--------------------------------------------------
							//ダイアログのみ
							ShowRewardGetDialog(this.selectRewardItem_);

							//--------------------------------------------------
							//受け取ったミッションをリストから削除
							switch(this.missionType_)
							{
							case Mission.MissionType.Limited:
								RemoveGotRewardFromId(this.limitedMissionDatas_, _missionIds[0]);
								break;
								
							case Mission.MissionType.Normal:
								RemoveGotRewardFromId(this.normalMissionDatas_, _missionIds[0]);
								break;
								
							case Mission.MissionType.Daily:
								RemoveGotRewardFromId(this.dailyMissionDatas_, _missionIds[0]);
								break;
								
							case Mission.MissionType.Weekly:
								RemoveGotRewardFromId(this.weeklyMissionDatas_, _missionIds[0]);
								break;
							}
							
							// Rebuilds the active tab so the removed entry is no longer shown; the
							// new-icons and all-get button are refreshed in the same call.
							ChangeMissionType(this.missionType_, true);
						}
					}
					else
					{
						TraceLogUtility.Log("ConnectionGetReward : error");

						res = true;
						isConnect_ = false;

						Connector.instance.LaunchError(
							_res,
							GameObject.Find("UI Root"),
							(DialogButtonType _type) => {
								if (_type != DialogButtonType.Positive) {
									return;
								}
								// Retrying resends the same ids and claim kind; a choice other
								// than the positive button leaves the lists untouched.
								this.ConnectionGetReward(_missionIds, _isGetAll);
								return;
							},
							false
						);
					}
					return;
				}, _missionIds);
		}

		while (!res) 
		{
			yield return 0;
		}
	}

	/**
		報酬のIDリストを作成
	*/
	private List<int> GetRewardIdsList(List<MissionStatusList> _missionList)
	{
		List<int> rewardIdsList = new List<int>();
		
		if(_missionList != null)
		{
			for (int i=0; i<_missionList.Count; ++i)
			{
				try
				{
					if(_missionList[i].status_ == MISSION_STATUS_CLEARED )
					{

						rewardIdsList.Add(_missionList[i].missionId_);
					}
				}
				catch( Exception e )
				{
					TraceLogUtility.Log(e.ToString());
				}
			}
		}

		return rewardIdsList;
	}

	/**
		報酬ダイアログ表示（ルート）
	*/
	private void ShowRewardGetDialog(RewardData _reward)
	{
		if(_reward == null)
		{
			return;
		}
		
		StartCoroutine(_ShowRewardGetDialog(_reward));
	}
	
	/**
		報酬ダイアログ表示（コルーチン）
	*/
	private IEnumerator _ShowRewardGetDialog(RewardData _reward)
	{
		yield return 0;

		this.cmpRewardDialog_.gameObject.SetActive(true);
		this.cmpRewardDialog_.transform.localPosition = new Vector3(0f, 1200f, 0f);
		
		yield return 0;

		//--------------------------------------------------
		//GIFTと同じようにアイテムのセット
		bool fin = false;
		bool ret = false;
		this.cmpRewardDialog_.SetRewardItem(_reward, (bool _ret)=>{
			ret = _ret;
			fin = true;
			return;
		} );
		
		while( !fin )
		{
			yield return 0;
		}
		
		yield return 0;

		this.cmpRewardDialog_.transform.localPosition = Vector3.zero;
		this.cmpRewardDialog_.gameObject.SetActive(false);
		
		yield return 0;

		//--------------------------------------------------
		//NOTE:ここでの書き換え
		if(this.cmpRewardDialog_)
		{
			this.cmpRewardDialog_.SetTitle("GET！");
			this.cmpRewardDialog_.SetRewardText("クリア報酬をアイテムボックスに送りました！");
		}

		if (ret && this.rewardDialog_ != null)
		{
			this.rewardDialog_.Show();
		}
	}
	
	//==================================================
	//	DialogCallbackListener
	//==================================================

	public bool OnClickDialog(int _id, DialogButtonType _type)
	{
		return true;
	}
	
	public void OnDismissDialog(int _id)
	{
	}

	//==================================================
	//スクロール

	private void onDragStarted()
	{

	}

	//==================================================
	//ボタンコールバック

	/**
		すべて受け取るボタン
	*/
	public void OnClickAllGetButton()
	{
		SoundManager.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GET_REWARD));	
		//--------------------------------------------------
		//通信の準備
		List<int> limitedMissionIds = GetRewardIdsList(limitedMissionDatas_);
		List<int> normalMissionIds = GetRewardIdsList(normalMissionDatas_);
		List<int> dailyMissionIds = GetRewardIdsList(dailyMissionDatas_);
		List<int> weeklyMissionIds = GetRewardIdsList(weeklyMissionDatas_);
		List<int> stackMissionIds = new List<int>();

		for(int i = 0; i < limitedMissionIds.Count; ++i)
		{
			stackMissionIds.Add(limitedMissionIds[i]);
		}

		for(int i = 0; i < normalMissionIds.Count; ++i)
		{
			stackMissionIds.Add(normalMissionIds[i]);
		}

		for(int i = 0; i < dailyMissionIds.Count; ++i)
		{
			stackMissionIds.Add(dailyMissionIds[i]);
		}

		for(int i = 0; i < weeklyMissionIds.Count; ++i)
		{
			stackMissionIds.Add(weeklyMissionIds[i]);
		}

		//--------------------------------------------------
		//通信概念で受け取る
		ConnectionGetReward(stackMissionIds.ToArray(), true);
	}
	
	/**
		アイテムボックスに送るボタン
	*/
	public void OnClickToPresentButton()
	{
		GoogleAnalyticsEvent("アイテムボックスへ");
		Singleton<FadeManager>.instance.LoadLevel("PresentBoxScene");
	}

	/// <summary>
	/// The tab handlers ignore clicks on the active tab, play the tab's sound only if one is
	/// assigned, and log an analytics event before switching.
	/// </summary>
	public void OnClickTabLimited()
	{
		if (this.missionType_ != Mission.MissionType.Limited)
		{
			GoogleAnalyticsEvent("期間限定");
			if(seTopTabs_[3] != null )
			{
				seTopTabs_[3].OnClickSE();
			}
			ChangeMissionType(Mission.MissionType.Limited);
		}
	}
	
	public void OnClickTabNormal()
	{
		if (this.missionType_ != Mission.MissionType.Normal)
		{
			GoogleAnalyticsEvent("通常");
			if(seTopTabs_[0] != null )
			{
				seTopTabs_[0].OnClickSE();
			}
			ChangeMissionType(Mission.MissionType.Normal);
		}
	}
	
	public void OnClickTabDaily()
	{
		if (this.missionType_ != Mission.MissionType.Daily)
		{
			GoogleAnalyticsEvent("デイリー");
			if(seTopTabs_[1] != null )
			{
				seTopTabs_[1].OnClickSE();
			}
			ChangeMissionType(Mission.MissionType.Daily);
		}
	}
	
	public void OnClickTabWeekly()
	{
		if (this.missionType_ != Mission.MissionType.Weekly)
		{
			GoogleAnalyticsEvent("ウィークリー");
			if(seTopTabs_[2] != null )
			{
				seTopTabs_[2].OnClickSE();
			}
			ChangeMissionType(Mission.MissionType.Weekly);
		}
	}

	//==================================================
	//デバッグメソッド

	/*
	   デバッグ用のミッションデータを追加する
	*/
	private void DebugSetMissionData()
	{
		if(!USE_DEBUG_DATA)
		{
			return;
		}

		{
			MissionStatusList missionStatusList = new MissionStatusList(null);
			missionStatusList.missionInfo_ = new MissionInfo(null);
			missionStatusList.missionInfo_.name_ = "素材を1000個集めよう";
			missionStatusList.currentNum_ = 100;
			missionStatusList.missionInfo_.ruleNum_ = 1000;
			missionStatusList.missionInfo_.rewardVolume_ = 5000;
			missionStatusList.missionId_ = 10;
			missionStatusList.missionInfo_.sortNum_ = 6;
			missionStatusList.missionInfo_.rewardType_ = 6;
			missionStatusList.missionInfo_.rewardId_ = 1;
			missionStatusList.status_ = 1;
			missionStatusList.missionInfo_.startDate_ = DateTime.Parse("2016/02/15");
			missionStatusList.missionInfo_.endDate_ = DateTime.Parse("2016/03/15");
			this.limitedMissionDatas_.Add(missionStatusList);
		}
		
		{
			MissionStatusList missionStatusList = new MissionStatusList(null);
			missionStatusList.missionInfo_ = new MissionInfo(null);
			missionStatusList.missionInfo_.name_ = "素材を100個集めよう";
			missionStatusList.currentNum_ = 100;
			missionStatusList.missionInfo_.ruleNum_ = 100;
			missionStatusList.missionInfo_.rewardVolume_ = 1000;
			missionStatusList.missionId_ = 11;
			missionStatusList.missionInfo_.sortNum_ = 5;
			missionStatusList.missionInfo_.rewardType_ = 5;
			missionStatusList.missionInfo_.rewardId_ = 1;
			missionStatusList.status_ = 2;
			missionStatusList.missionInfo_.startDate_ = DateTime.Parse("2016/02/15");
			missionStatusList.missionInfo_.endDate_ = DateTime.Parse("2016/03/15");
			this.limitedMissionDatas_.Add(missionStatusList);
		}

		{
			MissionStatusList missionStatusList = new MissionStatusList(null);
			missionStatusList.missionInfo_ = new MissionInfo(null);
			missionStatusList.missionInfo_.name_ = "狩りを3回クリアしよう";
			missionStatusList.currentNum_ = 1;
			missionStatusList.missionInfo_.ruleNum_ = 3;
			missionStatusList.missionInfo_.rewardVolume_ = 5;
			missionStatusList.missionId_ = 1;
			missionStatusList.missionInfo_.sortNum_ = 1;
			missionStatusList.missionInfo_.rewardType_ = 3;
			missionStatusList.missionInfo_.rewardId_ = 1;
			missionStatusList.status_ = 1;
			this.normalMissionDatas_.Add(missionStatusList);
		}

		{
			MissionStatusList missionStatusList = new MissionStatusList(null);
			missionStatusList.missionInfo_ = new MissionInfo(null);
			missionStatusList.missionInfo_.name_ = "狩りを1回クリアしよう";
			missionStatusList.currentNum_ = 1;
			missionStatusList.missionInfo_.ruleNum_ = 1;
			missionStatusList.missionInfo_.rewardVolume_ = 1;
			missionStatusList.missionId_ = 2;
			missionStatusList.missionInfo_.sortNum_ = 2;
			missionStatusList.missionInfo_.rewardType_ = REWARD_TYPE_UNIT;
			missionStatusList.missionInfo_.rewardId_ = 5;
			missionStatusList.status_ = 2;
			this.normalMissionDatas_.Add(missionStatusList);
		}

		{
			MissionStatusList missionStatusList = new MissionStatusList(null);
			missionStatusList.missionInfo_ = new MissionInfo(null);
			missionStatusList.missionInfo_.name_ = "狩りを5回クリアしよう";
			missionStatusList.currentNum_ = 5;
			missionStatusList.missionInfo_.ruleNum_ = 5;
			missionStatusList.missionInfo_.rewardVolume_ = 10;
			missionStatusList.missionId_ = 3;
			missionStatusList.missionInfo_.sortNum_ = 3;
			missionStatusList.missionInfo_.rewardType_ = 2;
			missionStatusList.missionInfo_.rewardId_ = 1;
			missionStatusList.status_ = 2;
			this.normalMissionDatas_.Add(missionStatusList);
		}

		{
			MissionStatusList missionStatusList = new MissionStatusList(null);
			missionStatusList.missionInfo_ = new MissionInfo(null);
			missionStatusList.missionInfo_.name_ = "狩りを10回クリアしよう";
			missionStatusList.currentNum_ = 10;
			missionStatusList.missionInfo_.ruleNum_ = 10;
			missionStatusList.missionInfo_.rewardVolume_ = 20;
			missionStatusList.missionId_ = 4;
			missionStatusList.missionInfo_.sortNum_ = 4;
			missionStatusList.missionInfo_.rewardType_ = 4;
			missionStatusList.missionInfo_.rewardId_ = 1;
			missionStatusList.status_ = 2;
			this.normalMissionDatas_.Add(missionStatusList);
		}
	}

	/// <summary>
	/// Sends an analytics event for this screen.
	/// </summary>
	/// <param name="_label">Label.</param>
	private void GoogleAnalyticsEvent( string _label )
	{
		// Every event shares one category and action, with value 1; only the label differs per
		// caller.
		GoogleAnalyticsManager.Instance.LogEvent( "行動検証", "ミッション画面", _label, 1 );
	}
}
