/*
 * Drives the facility screen: on start it requests facility status and then user status from the
 * server, fills the facility items, tree, status bars and info button, then fades the scene in and
 * may start the tutorial story. Upgrade, instant completion, cancel and harvest each follow the
 * same pattern: show the loading dialog, call the API, wait on a local flag, then on success
 * rewrite user status and every facility from the response before running the caller's callback
 * one frame later. facilityData_ is the shared state; its slots are indexed by FacilityType, and
 * SearchFacility, UpData and SetInfoButton all read it. The many Create*Window methods instantiate
 * prefabs under the "UI Root" object and hand them the facility item they act on.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FacilityData = CmpFacilityItem.FacilityData;

/// <summary>
/// Scene controller for the facility screen, also registered as the listener for the dialogs it
/// creates, so OnClickDialog and OnDismissDialog receive their button events.
/// </summary>
public class CmpFacilitySceneMain : CmpBaseScene ,Dialog.DialogCallbackListener
{
    // 施設フォルダ
    public GameObject facilityParent_;
	// 木(3)
	public GameObject treeParent_;
    // ステータス(5)
    public GameObject statusParent_;
	// 情報ボタン
	public GameObject infoButton_;

	/// <summary>
	/// Status bar components, looked up by child name under statusParent_ in _FirstLoad; until then
	/// they are null, and UserStatusSet skips any bar that is still missing.
	/// </summary>
	CmpHomeStatusBar cmpBar_gold_ ;
	CmpHomeStatusBar cmpBar_food_ ;
	CmpHomeStatusBar cmpBar_stone_ ;
	CmpHomeStatusBar cmpBar_lv_ ;
	CmpHomeStatusBar cmpBar_Sutff_ ;

    // 施設順列
    public enum FacilityType
    {
        /// <summary>
        /// The order of these values is load-bearing: each value is the index into facilityData_,
        /// its name is the child object name under facilityParent_, value + 1 is the matching
        /// MasterFacilityData.TYPE (Base 0 gives 1, Guild 9 gives 10), and UpData opens facilities
        /// by index range.
        /// </summary>
        Base = 0,
        Safe,
        Storage,
        Office,
        Lumber,
        Farm,
        Hotel,
        Place,
        Smithy,
        Guild,
    }

    public delegate void LoadEnd();
    /// <summary>
    /// Called after a harvest with the unit ids and levels of units now at their level cap (both
    /// null when the response lists none), plus the gold, exp and food totals from the response.
    /// </summary>
    public delegate void LoadHarvestEnd(int[] _id, int[] _lv, int _gold, int _exp, int _food);
    
    /// <summary>
    /// One slot per FacilityType, filled by SetFacilityStatus; a slot stays null when its child
    /// object or CmpFacilityItem component is not found.
    /// </summary>
    CmpFacilityItem[] facilityData_;
    /// <summary>
    /// When set, SetFacilityStatus forces the Smithy or Guild to the Normal state, and UpData opens
    /// them from Close regardless of the Base level.
    /// </summary>
    bool debug_smithy_Open_ = false;
    bool debug_guild_Open_ = false;
    /// <summary>
    /// Cleared on every successful upgrade, completion, cancel and harvest, and exposed through the
    /// tryConnect property.
    /// </summary>
    bool tryConnect_ = false ;
    /// <summary>
    /// Holds only the stone-purchase dialog, so that OnDismissDialog can tell its dismissal apart
    /// from other dialogs by id.
    /// </summary>
    Dialog.DialogItem dialogItem_;


    // チュートリアルアドベンチャーID
    readonly string TUTORIAL_STORY_ID = "9201";

    /// <summary>
    /// 所持施設数
    /// </summary>
    readonly int  numAllFacility= 10 ;
    
    /// <summary>
	/// 初期化処理.
	/// </summary>
    public override void _Awake()
    {
    }
    
    /// <summary>
	/// 破棄時処理.
	/// </summary>
    public override void _OnDestroy()
    {
    }
    
    /// <summary>
	/// 開始時処理.
	/// </summary>
    public override void _Start()
    {
        // The array must exist before _FirstLoad's response arrives, since SetFacilityStatus
        // writes into it by index.
        facilityData_ = new CmpFacilityItem[numAllFacility];

		StartCoroutine( _FirstLoad() );
    }
    
    /// <summary>
	/// 毎フレーム毎の処理.
	/// </summary>
    public override void _Update()
    {

	}
    
	/// <summary>
	/// 初回起動時の設定
	/// </summary>
    private IEnumerator _FirstLoad()
    {
		// The one-frame yield lets the loading dialog appear before the status bar lookups and
		// requests begin.
		ShowLoadingDialog ();
		yield return 0 ;

		int res = 0 ;
		// The bars are resolved before the requests start so that UserStatusSet, run from the user
		// status response, has components to fill.
		cmpBar_gold_ = statusParent_.transform.FindChild("Gold").GetComponent<CmpHomeStatusBar>();

		cmpBar_food_ = statusParent_.transform.FindChild("Food").GetComponent<CmpHomeStatusBar>();

		cmpBar_stone_ = statusParent_.transform.FindChild("Stone").GetComponent<CmpHomeStatusBar>();

		cmpBar_lv_ = statusParent_.transform.FindChild("Level").GetComponent<CmpHomeStatusBar>();

		cmpBar_Sutff_ = statusParent_.transform.FindChild("Sutff").GetComponent<CmpHomeStatusBar>();

		// The user status request starts only inside the facility success callback, so the two
		// requests run one after the other; each success adds one to res.
		StartCoroutine (_LoadFacilityStatus (() => {

			res ++ ;
			StartCoroutine (_LoadUnitStatus (() =>
				{

					res ++;

				})) ;
		}
		,false));

		// This third increment comes from the coroutine itself, so res reaches 3 only after both
		// success callbacks have run, in whatever order against this line.
		res ++;

		// If either request fails, its callback never increments res and this loop keeps waiting;
		// the failure branches take over the screen through FirstConnectErrorView and the error
		// dialog instead.
		while( res < 3 )
        {
			yield return 0 ;
        }

		yield return 0 ;

		// The loading dialog is dismissed before the fade starts, and OnFadeOutScreenDelegate is
		// registered to run when the fade finishes, where the tutorial check happens.
		DismissLoadingDialgog( null ) ;

		Singleton<FadeManager>.instance.SceneFadeOutStart();
		Singleton<FadeManager>.instance.SetDelegateSceneFadeOut(OnFadeOutScreenDelegate);
	}

	/// <summary>
	/// 施設情報
	/// </summary>
	/// <returns>The facility status.</returns>
	/// <param name="_load">Load.</param>
	public IEnumerator _LoadFacilityStatus(LoadEnd _load,bool _loadIcon)
    {
		TraceLogUtility.Log ("_LoadFacilityStatus");
		// _loadIcon is false for the first load, which has its own loading dialog, and true for
		// refreshes that need one of their own.
		if(_loadIcon)
		{
			ShowLoadingDialog();
		}

		bool res = false ;
		bool error = false ;

		// The callback sets res on both paths, which releases the wait loop below; error marks the
		// failure so the coroutine exits early.
		Singleton<API.Connector>.instance.GetFacilityStatus ( (API.Response _res) =>
			{
				if( _res.isSuccess() )
				{
					TraceLogUtility.Log("_LoadFacilityStatus success");
					// Facility items are filled before _load runs, so the continuation (the user
					// status request during first load) sees up-to-date facility data.
					SetFacilityStatus(_res.json_.GetJson("facility_status"));

					res = true ;

					_load();
				}
				else
				{
					TraceLogUtility.Log("_LoadFacilityStatus error");
					res = true ;
					error = true ;
					// On the first load a failure also hides the scene and completes the fade, so
					// the error dialog shows over an empty screen.
					if(!_loadIcon)
					{
						StartCoroutine(FirstConnectErrorView());
					}

					Singleton<API.Connector>.instance.LaunchError( _res , GameObject.Find("UI Root") ,
						(Dialog.DialogButtonType _type)=>
						{
							// Positive means retry: during first load the whole scene is reloaded,
							// while a refresh just runs this coroutine again with the same
							// arguments.
							if( _type == Dialog.DialogButtonType.Positive )
							{
								if(!_loadIcon)
								{
									StartCoroutine( GotoFacilityScene() );
								}
								else
								{
									StartCoroutine(_LoadFacilityStatus(_load , _loadIcon));
								}
							}
						} , false );
				}
			});

		// The coroutine yields each frame until the API callback sets res.
		while( !res )
		{
			yield return 0 ;
		}

		// On error the coroutine exits without dismissing any loading dialog; the LaunchError
		// dialog handles what happens next.
		if( error )
        {
			yield break;
        }

		if(_loadIcon)
		{
			DismissLoadingDialgog( null );
		}
	}

	/// <summary>
	/// ユニット情報
	/// </summary>
	/// <returns>The unit status.</returns>
	/// <param name="_load">Load.</param>
	private IEnumerator _LoadUnitStatus(LoadEnd _load)
    {
		bool res = false ;

		// Success stores the user status and updates the bars before calling _load, which in
		// _FirstLoad adds the last count to res.
		Singleton<API.Connector>.instance.GetUserStatus ( (API.Response _res) =>
			{
				if( _res.isSuccess() )
				{
					API.UserStatusData data = _res.ReadUserStatus();
					UserStatusSet (data);

					res = true ;

					_load();
				}
				else
				{
					// Any failure here hides the scene, and the positive button reloads the whole
					// facility scene rather than retrying only this request.
					StartCoroutine(FirstConnectErrorView());
					Singleton<API.Connector>.instance.LaunchError( _res , GameObject.Find("UI Root") ,
						(Dialog.DialogButtonType _type)=>
						{
							if( _type == Dialog.DialogButtonType.Positive )
							{
								 StartCoroutine( GotoFacilityScene() );
							}
						} , false );
				}

			} , 0 );

		while( !res )
		{
			yield return 0 ;
		}
    }

	/// <summary>
	/// Starts the up grade.
	/// </summary>
	/// <returns>The up grade.</returns>
	/// <param name="_load">Load.</param>
	/// <param name="_item">Item.</param>
	public IEnumerator _StartUpGrade(LoadEnd _load,CmpFacilityItem _item)
	{

		// The loading dialog is shown and one frame passes before the request starts.
		ShowLoadingDialog ();
		yield return 0 ;

		bool res  =false;
		bool error = false;
		// The request targets _item's facility type; the response carries both user status and the
		// full facility status, which are applied in that order.
		Singleton<API.Connector>.instance.UpGradeFacility ( (API.Response _res) =>
			{
				if( _res.isSuccess() )
				{
					API.UserStatusData data = _res.ReadUserStatus();
					UserStatusSet (data);
					tryConnect_ = false;
					SetFacilityStatus(_res.json_.GetJson("facility_status"));
					res = true;
				}
				else
				{
					res = true;
					error=true;
					DismissLoadingDialgog( null );
					int errCode = 0 ;
					if( _res.resultInfo_ != null )
					{
						errCode = _res.resultInfo_.err_code_ ;
					}

					// These two codes are answered by reloading facility status with its own
					// loading dialog instead of showing an error, so the items match the server
					// state again; every other code gets an error dialog whose positive button
					// repeats this upgrade.
					if( errCode == (int)API.ErrorCode.ERR_FACILITY_ALREADY_BUILDING || errCode == (int)API.ErrorCode.ERR_FACILITY_INVALID_FACILITY_STATUS )
					{
						StartCoroutine(_LoadFacilityStatus(() => {}, true)) ;
					}

					else
					{
						Singleton<API.Connector>.instance.LaunchError( _res , GameObject.Find("UI Root") ,
							(Dialog.DialogButtonType _type)=>
							{
								if( _type == Dialog.DialogButtonType.Positive )
								{
									StartCoroutine( _StartUpGrade( _load , _item ) );
								}
							} , false );
					}

				}
			}, _item.facilityType );

		// The coroutine waits frame by frame for the callback; on error it exits before _load, so
		// the caller's window is left as it is.
		while( !res )
		{
			yield return 0 ;
		}

		if(error)
		{
			yield break ;
		}

		// One more frame passes after the facility items are rewritten, then the dialog is
		// dismissed and the caller's callback runs.
		yield return 0 ;

		DismissLoadingDialgog( null );
		_load();
	}

	/// <summary>
	/// Completion the specified _load and _item.
	/// </summary>
	/// <param name="_load">Load.</param>
	/// <param name="_item">Item.</param>
	public IEnumerator _Completion(LoadEnd _load,CmpFacilityItem _item)
	{
		ShowLoadingDialog ();
		yield return 0 ;

		bool res  =false;
		bool error = false;
		// Completes the running upgrade at once; success applies user status and facility status
		// just like _StartUpGrade.
		Singleton<API.Connector>.instance.ShortCutUpGradeFacility ( (API.Response _res) =>
			{
				if( _res.isSuccess() )
				{
					API.UserStatusData data = _res.ReadUserStatus();
					UserStatusSet (data);
					tryConnect_ = false;
					SetFacilityStatus(_res.json_.GetJson("facility_status"));
					res = true;
				}
				else
				{
					res = true;
					error=true;
					int errCode = 0 ;
					if( _res.resultInfo_ != null )
					{
						errCode = _res.resultInfo_.err_code_ ;
					}

					// An invalid facility status opens the Error action window for this item, and
					// too few stones opens the shop; any other code shows an error dialog that
					// retries this completion.
					if( errCode == (int)API.ErrorCode.ERR_FACILITY_INVALID_FACILITY_STATUS )
					{
						DismissLoadingDialgog( null );
						CreateEndUpGradeWindow(_item);
					}
					else if(errCode == (int)API.ErrorCode.ERR_USER_NOT_ENOUGH_SSTONE)
					{
						// Only these two handled branches dismiss the loading dialog here.
						DismissLoadingDialgog( null );
						OpenShopWinodw();
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError( _res , GameObject.Find("UI Root") ,
							(Dialog.DialogButtonType _type)=>
							{
								if( _type == Dialog.DialogButtonType.Positive )
								{
									StartCoroutine( _Completion( _load , _item ) );
								}
							} , false );
					}
				}

			}, _item.facilityType );

		while( !res )
		{
			yield return 0 ;
		}

		if(error)
		{
			yield break ;
		}

		yield return 0 ;
		DismissLoadingDialgog( null );
		_load();
	}

	/// <summary>
	/// Discontinuation the specified _load and _item.
	/// </summary>
	/// <param name="_load">Load.</param>
	/// <param name="_item">Item.</param>
	public IEnumerator _Discontinuation(LoadEnd _load,CmpFacilityItem _item)
	{

		ShowLoadingDialog ();
		yield return 0 ;

		bool res  =false;
		bool error = false;
		// Cancels the running upgrade; success applies the returned user and facility status in
		// the same order as the other actions.
		Singleton<API.Connector>.instance.CancelUpGradeFacility( (API.Response _res) =>
			{
				if( _res.isSuccess() )
				{
					API.UserStatusData data = _res.ReadUserStatus();
					UserStatusSet (data);
					tryConnect_ = false;
					SetFacilityStatus(_res.json_.GetJson("facility_status"));
					res = true;
				}
				else
				{
					res = true;
					error=true;
					int errCode = 0 ;
					if( _res.resultInfo_ != null )
					{
						errCode = _res.resultInfo_.err_code_ ;
					}

					// As in _Completion, an invalid facility status opens the Error action window,
					// and other errors get a retrying error dialog.
					if( errCode == (int)API.ErrorCode.ERR_FACILITY_INVALID_FACILITY_STATUS )
					{
						DismissLoadingDialgog( null );
						CreateEndUpGradeWindow(_item);
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError( _res , GameObject.Find("UI Root") ,
							(Dialog.DialogButtonType _type)=>
							{
								if( _type == Dialog.DialogButtonType.Positive )
								{
									StartCoroutine( _Discontinuation( _load , _item ) );
								}
							} , false );
					}
				}
			}, _item.facilityType );

		while( !res )
		{
			yield return 0 ;
		}

		if(error)
		{
			yield break ;
		}

		yield return 0 ;
		DismissLoadingDialgog( null );
		_load();
	}

	/// <summary>
	/// Harvest the specified _load and _item.
	/// </summary>
	/// <param name="_load">Load.</param>
	/// <param name="_item">Item.</param>
	public IEnumerator _Harvest(LoadHarvestEnd _load,CmpFacilityItem _item)
	{
		ShowLoadingDialog ();
		yield return 0 ;

		bool res  =false;
		bool error = false;

		int[] ids = null;
		int[] lvs = null;
		int gold = 0;
		int exp = 0;
		int food = 0;

		// Every result value starts null or 0, so a response without "levelup_units" still reaches
		// _load with ids and lvs null.
		Singleton<API.Connector>.instance.HarvestFacilityItem ( (API.Response _res) =>
			{
				if( _res.isSuccess() )
				{
					API.UserStatusData data = _res.ReadUserStatus();
					UserStatusSet (data);
					tryConnect_ = false;
					SetFacilityStatus(_res.json_.GetJson("facility_status"));

					// Only entries whose "lv" is above 0 and equal to "lv_cap" are kept; null
					// entries are skipped.
					JsonData[] lvStatus = _res.json_.GetJsonArray("levelup_units");
					if( lvStatus != null && lvStatus.Length > 0 )
                    {
						System.Collections.ArrayList listId = new System.Collections.ArrayList();
						System.Collections.ArrayList listlv = new System.Collections.ArrayList();

                        for( int i = 0 ; i < lvStatus.Length ; i ++ )
                        {
                            if( lvStatus[i] == null )
                            {
                                continue ;
                            }
                            int lv = lvStatus[i].GetInt("lv");
							// Example: entries {unit_id 5, lv 30, lv_cap 30} and {unit_id 7, lv
							// 12, lv_cap 30} give ids [5] and lvs [30].
							if (lv > 0 && lv == lvStatus[i].GetInt("lv_cap")) {
								listId.Add (lvStatus[i].GetInt ("unit_id"));
								listlv.Add (lv);
							} else {
								continue;
							}
                        }
						// The ArrayLists are turned into int arrays for the LoadHarvestEnd
						// signature, then cleared.
						ids = CommonUtility.ListToArray<int>(listId);
						lvs = CommonUtility.ListToArray<int>(listlv);

						listId.Clear();
						listId = null;
						listlv.Clear();
						listlv = null;
                    }

					// gold, exp and food are read from the top level of the response and passed on
					// unchanged to _load.
					gold = _res.json_.GetInt("gold");
					exp = _res.json_.GetInt("exp");
					food = _res.json_.GetInt("food");
					res = true;
				}
				else
				{
					res = true ;
					error = true;
					// On failure the positive button repeats the whole harvest with the same
					// callback and item.
					Singleton<API.Connector>.instance.LaunchError( _res , GameObject.Find("UI Root") ,
						(Dialog.DialogButtonType _type)=>
						{
							if( _type == Dialog.DialogButtonType.Positive )
							{
								StartCoroutine( _Harvest( _load , _item ) );
							}
						} , false );
				}
			}, _item.facilityType );

		while( !res )
		{
			yield return 0 ;
		}

		if(error)
		{
			yield break ;
		}

		yield return 0 ;
		DismissLoadingDialgog( null );
		// _load runs only on success, one frame after the facility items were rewritten.
		_load( ids, lvs, gold , exp , food );
	}

	/// <summary>
	/// ユーザデータを登録
	/// </summary>
	/// <param name="_data">Data.</param>
	void UserStatusSet (API.UserStatusData _data)
	{
		// SetUserStatus runs first, then each bar is refreshed; a bar that was not found is
		// skipped without affecting the others.
		SetUserStatus(_data);
		if (cmpBar_food_)
			cmpBar_food_.SetData (_data.food_max_, _data.food_, true);
		if (cmpBar_gold_)
			cmpBar_gold_.SetData (_data.money_max_, _data.money_, true);
		// The stone bar gets a max of 0 and false as its third argument, unlike food and gold,
		// which pass their max values and true.
		if (cmpBar_stone_)
			cmpBar_stone_.SetData (0, _data.sstone_, false);
		if (cmpBar_lv_)
			cmpBar_lv_.SetLevel ();
		// The facilitySutff_ bar gets the fixed max 9999999 and false as its third argument.
		if (cmpBar_Sutff_)
			cmpBar_Sutff_.SetData (9999999, _data.facilitySutff_, false);
	}

	/// <summary>
	/// 施設情報を登録
	/// </summary>
	/// <param name="_json">JSON.</param>
	private void SetFacilityStatus (JsonData _json)
	{
		// Master data is loaded on each call, keyed first by MasterFacilityData.TYPE and then by
		// level.
		Dictionary<MasterFacilityData.TYPE,Dictionary<int,MasterFacilityData>> typeDataDict = MasterFacilityData.Load();
		for(int i = 0 ; i < facilityData_.Length ; i ++ )
		{
			// Adding string.Empty to the enum value gives its name, for example "Farm", which must
			// match a child object name; a missing child leaves its slot unchanged.
			Transform parent = facilityParent_.transform.FindChild ((FacilityType)i + string.Empty);

			if (parent == null)
				continue;
			
			// The slot is overwritten with whatever component is on the child, so a null here also
			// leaves that facility unset for SearchFacility.
			facilityData_ [i] = parent.GetComponent<CmpFacilityItem>();

			if (facilityData_ [i] == null)
				continue;

			FacilityData data = new FacilityData ();
			FacilityType fType = (FacilityType)i;

			// Every field for this facility is read under the JSON key plus a suffix: _level,
			// _status, _btime and, for producers, _ptime.
			string key = GetFacilityJsonKey (fType);

			// 施設のレベル
			data.level_ =  _json.GetInt(key + "_level");
			// A status of 0 is treated as 1 before the conversion below.
			int status = _json.GetInt (key + "_status");
			// 施設の状態(1:none 2:normal 3:upgrade)
			if( status == 0 )
            {
				status = 1 ;
            }
			// Trace of the conversion: 1 gives 0, 2 gives 1, 3 gives (3 - 1) - 1 = 1, 4 gives (4 -
			// 1) - 1 = 2, then cast to FacilityState. The upgrade end time below is read from
			// _btime and set 90 seconds later, and CheckFinishedUpGrade compares that stored time
			// with the local clock.
			data.state_ = (FacilityData.FacilityState)(((status)<=2 ? (status) : (int)status - 1 ) - 1);

			// アップグレード完了時刻
			data.timeLimit_ = CommonUtility.UnixToDate(_json.GetLong(key + "_btime"));

			// 時間を90秒増やしておく
            data.timeLimit_ = data.timeLimit_.AddSeconds(90);

			// 施設の生産開始時刻
			if( fType == FacilityType.Farm || fType == FacilityType.Hotel || fType == FacilityType.Place )
			{
				// Only Farm, Hotel and Place get a production start time and a production type
				// (Food, Gold and Exp respectively).
				data.productionStartTime_ = CommonUtility.UnixToDate(_json.GetLong(key + "_ptime"));
				switch( fType )
				{
				case FacilityType.Farm:
					data.productionType_ = FacilityData.ProductionType.Food;
					break;
				case FacilityType.Hotel:
					data.productionType_ = FacilityData.ProductionType.Gold;
					break;
				case FacilityType.Place:
					data.productionType_ = FacilityData.ProductionType.Exp;
					break;
				}

				// 生産量が全然ない場合は0
				if( data.level_ != 0 )
				{
					// それぞれの生産のすべてのアイテムができるまでの時刻
					MasterFacilityData mdata = typeDataDict[GetFacilityType( fType )][data.level_];
					// The end time is one minute past the start for each step needed to reach the
					// limit. Example: limit 100 and volume 30 take steps 30, 60, 90, 120, so the
					// end time is start plus 4 minutes. Level 0 skips this and leaves the end time
					// at its default.
					int productionVolume = 0 ;
					data.productionEndTime_ = data.productionStartTime_ ;
					while( productionVolume <  mdata.productionLimit_ )
					{
						productionVolume += mdata.productionVolume_ ;
						data.productionEndTime_ = data.productionEndTime_.AddMinutes(1);
					}

					TraceLogUtility.Log( string.Format("start:{0},End:{1}", data.productionStartTime_, data.productionEndTime_));
				}
			}

			// These flag checks come after the status conversion, so they override whatever state
			// the server reported.
			if( fType == FacilityType.Smithy )
            {
				if( debug_smithy_Open_ )
				{
					data.state_ = FacilityData.FacilityState.Normal ;
				}
            }

			if( fType == FacilityType.Guild )
			{
				if( debug_guild_Open_ )
                {
					data.state_ = FacilityData.FacilityState.Normal ;
                }
			}

			// The item gets its data only after every field above is set.
			facilityData_ [i].SetData (fType, data);
		
			// 木の状態
			if( (int)fType == 0 )
			{
				// Base level picks the tree: 1 shows One, 2 shows Two, 3 or more shows Three, and
				// 0 shows none.
				treeParent_.transform.FindChild("One").gameObject.SetActive( data.level_ == 1  ? true : false );
				treeParent_.transform.FindChild("Two").gameObject.SetActive( data.level_ == 2  ? true : false );
				treeParent_.transform.FindChild("Three").gameObject.SetActive( data.level_ >= 3 ? true : false );
			}
		}

		// 情報ボタンの活性化非活性化
		SetInfoButton();

		// Runs after every facility was filled, since it reads the production end times through
		// SearchFacility.
		SaveProductionTime();
	}

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_data"></param>
	public void UpData( FacilityType _type , FacilityData _data )
    {
        // The tree follows the Base level held in facilityData_, with the same thresholds as
        // SetFacilityStatus.
        treeParent_.transform.FindChild("One").gameObject.SetActive(facilityData_[ (int)FacilityType.Base ].facilityData.level_ == 1 ? true : false);
		treeParent_.transform.FindChild("Two").gameObject.SetActive(facilityData_[ (int)FacilityType.Base ].facilityData.level_ == 2 ? true : false);
		treeParent_.transform.FindChild("Three").gameObject.SetActive(facilityData_[ (int)FacilityType.Base ].facilityData.level_ >= 3 ? true : false);

        // This replaces the data of one facility; every facility is then pushed to its item below.
        facilityData_[(int)_type].facilityData = _data;

        for (int i = 0; i < facilityData_.Length; i ++ )
        {
            // Base level 1 opens indices 0 to 3 (Base to Office), 2 opens up to 6 (through Hotel),
            // 3 or more up to 7 (through Place); Smithy and Guild open only through their flags.
            // Only Close becomes Open, so other states are kept.
            if ((facilityData_[ (int)FacilityType.Base ].facilityData.level_ >= 1 && (int)i < 4) ||
                (facilityData_[ (int)FacilityType.Base ].facilityData.level_ >= 2 && (int)i < 7) ||
                (facilityData_[ (int)FacilityType.Base ].facilityData.level_ >= 3 && (int)i < 8) ||
                ((int)i == 8 && debug_smithy_Open_) ||
                ((int)i == 9 && debug_guild_Open_))
            {
                if (facilityData_[i].facilityData.state_ == FacilityData.FacilityState.Close)
                {
                    facilityData_[i].facilityData.state_ = FacilityData.FacilityState.Open;
                }
            }
            
            // Each item is handed its own data back, which refreshes it after the possible Close
            // to Open change.
            facilityData_[i].UpData(facilityData_[i].facilityType, facilityData_[i].facilityData);
        }

		// 情報ボタンの活性化非活性化
		SetInfoButton();
    }
    
    
	/// <summary>
	/// Updates the status bar.
	/// </summary>
    public void UpDataStatusBar()
    {
        // Reads the cached values from UserDataManager rather than a server response, and assumes
        // both bars were already found.
        cmpBar_food_.SetData(UserDataManager.instance.MaxFood, UserDataManager.instance.Food, true);
        cmpBar_gold_.SetData(UserDataManager.instance.MaxGold, UserDataManager.instance.Gold, true);
    }

	/// <summary>
	/// Creaates the up grade window.
	/// </summary>
	/// <param name="_item">Item.</param>
	public void CreateUpGradeWindow( CmpFacilityItem _item )
    {
        // Creates the construction window under "UI Root"; the flag passed is true only while the
        // facility is in the Open state.
        GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), ResourceLoader.instance.LoadPrefab(CmpFacilityConstructionWindow.PrefabPath));
        CmpFacilityConstructionWindow cmpWindow = window.GetComponent<CmpFacilityConstructionWindow> ();

        cmpWindow.SetData(GetFacilityImgName( _item.facilityType ), _item.facilityData.state_ == FacilityData.FacilityState.Open ? true : false , _item);
        
        // はいボタンのコールバック宣言
        cmpWindow.yes_delegate_ = () =>
            {
                // 必要時間分現在時刻にプラスして計算
                MasterFacilityData mData = MasterFacilityData.GetFacilityData(GetFacilityType(_item.facilityType), _item.facilityData.level_ + 1);
                // The local end time is set to now plus the next level's reqTime_ minutes before
                // the request; a successful response then replaces it through SetFacilityStatus.
                _item.facilityData.timeLimit_ = DateTime.Now.AddMinutes (mData.reqTime_);
                // The window stays up until the upgrade succeeds; on failure _load never runs and
                // the window remains.
                StartCoroutine (_StartUpGrade ( () =>
                        {
                            cmpWindow.Close();
                            // The window is destroyed only after its close finishes, through
                            // closeFinishDelegate_.
                            cmpWindow.closeFinishDelegate_ = () =>
                            {
                                Destroy (window);
                            };
                        } , _item) );
            };
    }
    
    /// <summary>
    /// 拠点施設専用アップグレードウィンドウ
    /// </summary>
    /// <param name="_item"></param>
	public void CreateBaseUpGradeWindow( CmpFacilityItem _item )
    {
        // Same flow as CreateUpGradeWindow, using the Base prefab and SetBaseData.
        GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), ResourceLoader.instance.LoadPrefab(CmpFacilityBaseConstructionWindow.PrefabPath_Base));
        CmpFacilityBaseConstructionWindow cmpWindow = window.GetComponent<CmpFacilityBaseConstructionWindow> ();

        cmpWindow.SetBaseData(GetFacilityImgName( _item.facilityType ), _item.facilityData.state_ == FacilityData.FacilityState.Open ? true : false , _item);
        
        // はいボタンのコールバック宣言
        cmpWindow.yes_delegate_ = () =>
            {
                // 必要時間分現在時刻にプラスして計算
                MasterFacilityData mData = MasterFacilityData.GetFacilityData(GetFacilityType(_item.facilityType), _item.facilityData.level_ + 1);
                // Same end time rule as the other upgrade window: now plus reqTime_ minutes for
                // level + 1.
                _item.facilityData.timeLimit_ = DateTime.Now.AddMinutes (mData.reqTime_);
                StartCoroutine (_StartUpGrade ( () =>
                        {
                            cmpWindow.Close();
                            cmpWindow.closeFinishDelegate_ = () =>
                            {
                                Destroy (window);
                            };
                        } , _item) );
            };
    }

	/// <summary>
	/// Creaates the other upgrade window.
	/// </summary>
	/// <param name="_exeItem">EXE item.</param>
	/// <param name="_tapItem">Tap item.</param>
	public void CreateOtherUpgradeWindow( CmpFacilityItem _exeItem , CmpFacilityItem _tapItem )
    {
		// another stays true when no tapped item is given or when it differs from the one being
		// upgraded.
		bool another = true;
		// アップグレードしようとした施設から.
		if( _tapItem != null )
		{
			// 自分のアップグレードだったら.
			if(_exeItem.facilityType == _tapItem.facilityType )
			{
				another = false;
			}
		}

		// Same facility gives the Upgrade window without a tapped item; a different or missing
		// tapped item gives the Other window with _tapItem.
		CreateActionWindow(another == true?CmpFacilityActionWindow.WindowType.Other : CmpFacilityActionWindow.WindowType.Upgrade , _exeItem , another == true ? _tapItem : null);
    }

	/// <summary>
	/// アップグレード完了時に終了時刻を超えていた場合の
	/// ウィンドウ表示	
	/// </summary>
	/// <param name="_endItem">End item.</param>
	public void CreateEndUpGradeWindow( CmpFacilityItem _endItem )
	{
		// Used when completing or cancelling gets ERR_FACILITY_INVALID_FACILITY_STATUS.
		CreateActionWindow( CmpFacilityActionWindow.WindowType.Error , _endItem , null );
	}

	/// <summary>
	/// Creates the action window.
	/// </summary>
	/// <param name="_windowType">Window type.</param>
	/// <param name="_exeItem">EXE item.</param>
	/// <param name="_tapItem">Tap item.</param>
	void CreateActionWindow( CmpFacilityActionWindow.WindowType _windowType , CmpFacilityItem _exeItem , CmpFacilityItem _tapItem )
	{
		// All action window variants share one prefab; the window type chooses its content.
		GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), ResourceLoader.instance.LoadPrefab(CmpFacilityActionWindow.PrefabPath));
		CmpFacilityActionWindow cmpWindow = window.GetComponent<CmpFacilityActionWindow> ();

		cmpWindow.SetData(_windowType , _exeItem , _tapItem);
	}

	/// <summary>
	/// Creates the confimation completion window.
	/// </summary>
	/// <param name="_Item">Item.</param>
	public void CreateConfimationCompletionWindow( CmpFacilityItem _Item )
	{
		// Both confirmations use one prefab and differ only by window type.
		CreateFinalConfimationWindow ( CmpFacilityFinalConfimationWindow.WindowType.Completion , _Item );
	}

	/// <summary>
	/// Creates the confimation discontinuation window.
	/// </summary>
	/// <param name="_Item">Item.</param>
	public void CreateConfimationDiscontinuationWindow( CmpFacilityItem _Item )
	{
		CreateFinalConfimationWindow ( CmpFacilityFinalConfimationWindow.WindowType.Discontinuation , _Item );
	}

	/// <summary>
	/// Creates the final confimation window.
	/// </summary>
	/// <param name="_windowType">Window type.</param>
	/// <param name="_Item">Item.</param>
	void CreateFinalConfimationWindow ( CmpFacilityFinalConfimationWindow.WindowType _windowType , CmpFacilityItem _Item )
	{
		// The final confirmation window is created under "UI Root" and given the type and the item
		// it acts on.
		GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), ResourceLoader.instance.LoadPrefab(CmpFacilityFinalConfimationWindow.PrefabPath));
		CmpFacilityFinalConfimationWindow cmpWindow = window.GetComponent<CmpFacilityFinalConfimationWindow> ();

		cmpWindow.SetData( _windowType , _Item );
	}

	public void CreateConfimationBuyStone( int _reqNumStone )
	{
		// The positive button opens the shop, through OnDismissDialog.
		Dialog.DialogItem buyStoneDialog = Dialog.DialogManager.CreateDialog("施設" , "精霊石が不足しています。" ,
			"現在の精霊石:[ffff00]"+ UserDataManager.instance.SpiritStone +"個[-]" + "\n" + "使用する精霊石:[ffff00]" + _reqNumStone + "個[-]",
			"キャンセル" , "精霊石購入" , true , this , false , GameObject.Find("UI Root").transform );
		buyStoneDialog.Show ();

		// Storing the dialog lets OnDismissDialog match its id; a later call replaces the stored
		// dialog.
		dialogItem_ = buyStoneDialog ;

	}

	public void CreateShortageHomeLevelWindow( int _reqHomeLevel )
	{
		// This dialog is not stored in dialogItem_, so dismissing it opens nothing.
		Dialog.DialogItem homeLevelDialog = Dialog.DialogManager.CreateDialog("拠点レベルの不足" , string.Empty , "拠点がレベル"+ _reqHomeLevel +"になると\nレベルアップできます" ,
			null,"OK" , true , this , false , GameObject.Find("UI Root").transform );
		homeLevelDialog.Show ();
	}


	/// <summary>
	/// Creates the max level unit window.
	/// 
	/// 最大レベルのユニットを表示させるウィンドウ
	/// </summary>
	/// <param name="_unitId">Unit identifier.</param>
	/// <param name="_lv">Lv.</param>
    public void CreateMaxLevelUnitWindow(int[] _unitId, int[] _lv)
    {
        // Shows the units that reached their level cap, using the arrays passed by a harvest.
        GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), ResourceLoader.instance.LoadPrefab(CmpFacilityMaxLevelUnitWindow.PrefabPath));
		CmpFacilityMaxLevelUnitWindow cmpWindow = window.GetComponent<CmpFacilityMaxLevelUnitWindow>();

		cmpWindow.SetData( _unitId, _lv );
    }
    
	/// <summary>
	/// Opens the shop winodw.
	/// </summary>
	public void OpenShopWinodw()
	{
		// The prefab is loaded through a callback; the window is added and opened inside it.
		ResourceLoader.instance.LoadPrefab (CmpUIShopWindow.PrefabPath, (GameObject prefab) => 
			{
				GameObject doFade = GameObject.Find("UI Root");

				GameObject window = NGUITools.AddChild(doFade , prefab );

				StartCoroutine( _OpenShopWindow( window ) );
			});
	}

	/// <summary>
	/// _s the open shop window.
	/// </summary>
	/// <returns>The open shop window.</returns>
	/// <param name="_obj">Object.</param>
	private IEnumerator _OpenShopWindow( GameObject _obj )
	{
		// One frame is waited so the new window's Start runs before OpenwWindow is called.
		yield return 0 ;
		var cmpShopWindow = _obj.GetComponent<CmpUIShopWindow> ();
		if( cmpShopWindow != null )
		{
			cmpShopWindow.OpenwWindow(this);
			// The window's object is destroyed when its close finishes.
			cmpShopWindow.closeFinishDelegate_ = () =>
			{
				Destroy( _obj );
			};
		}
	}

	/// <summary>
	/// Raises the click dialog event.
	/// </summary>
	/// <param name="_id">Identifier.</param>
	/// <param name="_type">Type.</param>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		
        // Returns true for every button and id.
        return true ;
	}

	/// <summary>
	/// Raises the dismiss dialog event.
	/// </summary>
	/// <param name="_id">Identifier.</param>
	public void OnDismissDialog(int _id)
	{
		// Opens the shop only for the stored stone-purchase dialog, when it was closed with the
		// positive button; the stored reference is then cleared.
		if(dialogItem_ != null && dialogItem_.lastButtonType_ == Dialog.DialogButtonType.Positive && dialogItem_.id_ == _id )
        {
			// 購入画面を開く
            OpenShopWinodw();

            dialogItem_ = null ;
        }
	}

	/// <summary>
	/// Creates the harvest production.
	/// </summary>
	/// <param name="_item">Item.</param>
	/// <param name="_numGet">Number get.</param>
	public void CreateHarvestProduction( CmpFacilityItem _item , int _numGet )
	{
		// The harvest effect is added under the facility's own object and started at its local
		// position with its production type and amount.
		GameObject window = NGUITools.AddChild( _item.gameObject , ResourceLoader.instance.LoadPrefab(CmpFacilityHarvestProduction.PrefabPath));
		CmpFacilityHarvestProduction cmpFacility = window.GetComponent<CmpFacilityHarvestProduction> ();

		cmpFacility.StartHarvest ( _item.facilityData.productionType_ , _item.transform.localPosition , _numGet );
	}

	// 生産施設の終了時間を保存する
	void SaveProductionTime()
	{
		// famTypes, saveKeys and productionEndTimes are parallel arrays: index 0 is Farm, 1 is
		// Hotel, 2 is Place.
		FacilityType[] famTypes = new FacilityType[]
				{
					FacilityType.Farm ,
					FacilityType.Hotel ,
					FacilityType.Place
				};
					
		string[] saveKeys = new string[]
        {
            "farm",
            "hotel",
            "place"
        };
        
        // Facilities that are not found or not in Normal state keep the default end time of one
        // year from now.
        DateTime[] productionEndTimes = new DateTime[]
        {
            System.DateTime.Now.AddYears(1),
            System.DateTime.Now.AddYears(1),
            System.DateTime.Now.AddYears(1)
        };

		// jsonに変えて保存
		string resultJson = string.Empty;
		for( int i = 0 ; i < saveKeys.Length ; i ++ )
		{
			CmpFacilityItem searchItem = SearchFacility( famTypes[i] );
			long productionTime = 0;

            // 生産施設かつ収穫可能なものはEndTimeがあるので探す
			if( searchItem != null && searchItem.facilityData.state_ == FacilityData.FacilityState.Normal )
			{
				// The saved JSON value is the converted time; non-Normal facilities save 0.
				productionTime = CommonUtility.DateToTime( searchItem.facilityData.productionEndTime_ );
                productionEndTimes[i] = searchItem.facilityData.productionEndTime_;
            }

			// Builds text such as {"farm":123, "hotel":0, "place":456}, a comma and space going
			// before every key but the first.
			if( i == 0 )
			{
				resultJson += "{";
			}
			else
			{
				resultJson += ", ";
			}
			resultJson += "\""+ saveKeys[i] + "\"" + ":" + productionTime;
        }
		resultJson += "}";
		// The JSON string is saved under facility_production.
		SaveDataManager.GetInstance().Set( SaveData.SD_STR.facility_production , resultJson );
        
        // フッターメニュー経由で生産状態見るので、渡しておく
        IntentManager im = Singleton<IntentManager>.instance;
        // The intent is created and registered when missing, then fetched again so the end times
        // are stored on the registered instance.
        IntentManager.Intent intent = im.getIntent(CmpFooterMenu.intentName_);
        if (intent == null)
        {
            intent = new IntentManager.Intent();
            im.putIntent(CmpFooterMenu.intentName_, intent);
            intent = im.getIntent(CmpFooterMenu.intentName_);
        }
        intent.putObject(CmpFooterMenu.intent_facility_key_, productionEndTimes);
	}

	// 情報ボタンの活性非活性設定
	void SetInfoButton()
	{
		// 施設状態の確認
		// 施設は農場、温泉宿、訓練施設、製材所
		int numOpenFacility = 0 ;
		// Counts only Farm, Hotel, Place and Lumber; each must be found by SearchFacility for its
		// level to be read.
		if( SearchFacility ( FacilityType.Farm ).facilityData.level_ > 0 )
		{
			numOpenFacility ++;
		}
		if( SearchFacility ( FacilityType.Hotel ).facilityData.level_ > 0 )
		{
			numOpenFacility ++;
		}
		if( SearchFacility ( FacilityType.Place ).facilityData.level_ > 0 )
		{
			numOpenFacility ++;
		}
		if( SearchFacility ( FacilityType.Lumber ).facilityData.level_ > 0 )
		{
			numOpenFacility ++;
		}

		// The info button is shown when at least one of those four has a level above 0.
		infoButton_.SetActive( numOpenFacility == 0 ? false : true );
	}

	/// <summary>
	/// 通信エラー時の表示
	/// </summary>
	IEnumerator FirstConnectErrorView()
	{
		// One frame is waited, then the facility, tree and status groups are hidden.
		yield return 0 ;

		facilityParent_.SetActive(false);
		treeParent_.SetActive(false);
		statusParent_.SetActive(false);

		// A pending scene fade is completed with SceneFadeOutStart; any other fade type uses a
		// plain FadeOut.
		if( Singleton<FadeManager>.instance.type_ == FadeManager.Type.Scene )
		{
			Singleton<FadeManager>.instance.SceneFadeOutStart();
		}
		else
		{
			Singleton<FadeManager>.instance.FadeStart(FadeManager.Type.FadeOut);
		}
	}

	private IEnumerator GotoFacilityScene ()
	{
		// Reloads the facility scene after one frame, with sceneFadeOutOptional_ set first.
		yield return 0 ;

		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true ;
		Singleton<FadeManager>.instance.LoadLevel("FacilityScene");
	}

	/// <summary>
	/// フェードが終了した際に実行する用のメソッド.
	/// </summary>
	public  void OnFadeOutScreenDelegate()
	{
		// チュートリアル中なら隠し台詞演出をする
		if( !Singleton<UserDataManager>.instance.tutorial.Facility )
		{
			// チュートリアルアドベンチャー開始
			CreateTutorialAdv();
		}
	}

	/// <summary>
	/// チュートリアルのアドベンチャー
	/// </summary>
	private void CreateTutorialAdv()
	{
		string advID = TUTORIAL_STORY_ID;
		// The tutorial story id is fixed; when the story ends, _FinishedTutorial reports
		// completion.
		CmpAdventureMain cmpAdventure = AdventureCall.CallAdventure( UnityEngine.GameObject.Find("UI Root"), advID , this);
		cmpAdventure.endDelegate_ = () =>
		{
			StartCoroutine( _FinishedTutorial() );
		};
	}

	/// <summary>
	/// チュートリアル終了
	/// </summary>
	/// <returns></returns>
	IEnumerator _FinishedTutorial()
	{
		// Shows the loading dialog until the tutorial status update calls back.
		ShowLoadingDialog();
		// チュートリアル完了通知
		bool isFin = false;
		// The result is ignored; any callback ends the wait.
		TutorialInGameStatusUpdate(TutorialManager.InGameType.Facility, true, (_result) =>
		{
			isFin = true;
		});

		// API通信が終わるまで待つ
		while (!isFin)
		{
			yield return 0;
		}

		DismissLoadingDialgog( null );
	}

    /// <summary>
    /// ギルドへ行く
    /// </summary>
    public void TapGuild()
    {
        // Unlike TapSmithy, this does not set sceneFadeOutOptional_ before loading.
        Singleton<FadeManager>.instance.LoadLevel("GuildScene");
    }

    /// <summary>
    /// 施設へ行く
    /// </summary>
    public void TapSmithy()
    {
        // sceneFadeOutOptional_ is set before LoadLevel, as in GotoFacilityScene.
        Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
        Singleton<FadeManager>.instance.LoadLevel("SmithyScene");
    }
    
    /// <summary>
    /// 情報ウィンドウを開く
    /// </summary>
    public void TapInfoButton()
    {
        // The info window gets this scene so it can query facilities through it.
        GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), ResourceLoader.instance.LoadPrefab(CmpFacilityInfoWindow.PrefabPath));
        CmpFacilityInfoWindow cmpWindow = window.GetComponent<CmpFacilityInfoWindow>();
        cmpWindow.SetData(this);
    }

    /// <summary>
    /// 現在の建物情報を所持した施設を返します
    /// </summary>
    /// <param name="_facilityType"></param>
    /// <returns></returns>
    public CmpFacilityItem SearchFacility (FacilityType _facilityType)
    {
        // Linear scan that skips null slots and returns the first item whose facilityType matches,
        // or null if none does.
        int i ;
        
        // nullチェック
        for( i = 0 ; i < facilityData_.Length ; i ++ )
        {
            if( facilityData_[i] == null )
            {
                continue ;
            }

            if( facilityData_[i].facilityType == _facilityType)
            {
                // 探していた物が見つかった
                return facilityData_[i];
            }
        }

        return null;
    }

    // 現在アップグレード出来ているかを探す
	/// <summary>
	/// Checks the up gradeing.
	/// </summary>
	/// <returns>The up gradeing.</returns>
    public CmpFacilityItem CheckUpGradeing()
    {
        int i ;

        // nullチェック
        for( i = 0 ; i < facilityData_.Length ; i ++ )
        {
            if( facilityData_[i] == null )
            {
                continue ;
            }

            // Returns the first facility in index order whose state is Upgrade, or null when none
            // is.
            if( facilityData_[i].facilityData.state_ == FacilityData.FacilityState.Upgrade )
            {
                // 探していた物が見つかった
                return facilityData_[i];
            }
        }

        return null;
    }

	/// <summary>
	/// Checks the finished up grade.
	/// </summary>
	/// <returns><c>true</c>, if finished up grade was checked, <c>false</c> otherwise.</returns>
	/// <param name="_item">Item.</param>
    public bool CheckFinishedUpGrade( CmpFacilityItem _item )
    {
        // 今の時刻が終了時刻の後なら.
        if( _item.facilityData.timeLimit_ < System.DateTime.Now )
        {
            // 完了していた
            return true ;
        }

        // まだ終了していない
        return false ;
    }

    /// <summary>
    /// CmpFacilityItem　ClassTypeをFacilityData　MasterFacilityData.TYPEに変換します
    /// </summary>
    /// <param name="_facilityType"></param>
    /// <returns></returns>
    static public MasterFacilityData.TYPE GetFacilityType(FacilityType _facilityType)
    {
        // 施設データの建物だけの違いなので、利用
        return (MasterFacilityData.TYPE)_facilityType + 1;
    }

    /// <summary>
    /// FacilityData　MasterFacilityData.TYPEをCmpFacilityItem　ClassTypeに変換します
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    static public FacilityType GetFacilityType(MasterFacilityData.TYPE _type)
    {
        // 施設データの建物だけの違いなので、利用
        return (FacilityType)(int)_type - 1;
    }


	/// <summary>
	/// Reads and writes tryConnect_, which the successful actions reset to false.
	/// </summary>
	public bool tryConnect{set{tryConnect_ = value;}get{return tryConnect_;}}

    /// <summary>
    /// 施設の名前を返します
    /// </summary>
    /// <param name="_facilityType"></param>
    /// <returns></returns>
    static public string GetFacilityName(FacilityType _facilityType)
    {
        // Display name per type; a value outside the enum gives an empty string.
        string result = string.Empty;

        switch (_facilityType)
        {
            case FacilityType.Base:
                result =  "拠点";
                break;
            case FacilityType.Storage:
                result =  "食糧庫";
                break;
            case FacilityType.Safe:
                result =  "金庫";
                break;
            case FacilityType.Office:
                result =  "詰所";
                break;
            case FacilityType.Hotel:
                result =  "温泉宿";
                break;
            case FacilityType.Farm:
                result =  "農場";
                break;
            case FacilityType.Lumber:
                result =  "製材所";
                break;
            case FacilityType.Place:
                result =  "訓練所";
                break;
            case FacilityType.Smithy:
                result =  "鍛冶場";
                break;
            case FacilityType.Guild:
                result =  "ギルド";
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// 施設の詳細テキストを返します
    /// </summary>
    /// <param name="_facilityType"></param>
    /// <returns></returns>
    static public string GetFacilityDetailText(FacilityType _facilityType)
    {
        // Description per type; Guild and values outside the enum give an empty string.
        string result = string.Empty;

        switch (_facilityType)
        {
            case FacilityType.Base:
                result = "ゴルドと食糧の所持上限がアップ";
                break;
            case FacilityType.Storage:
                result = "食糧の所持上限がアップ";
                break;
            case FacilityType.Safe:
                result = "ゴルドの所持上限がアップ";
                break;
            case FacilityType.Office:
                result = "ユニットの所持上限がアップ";
                break;
            case FacilityType.Hotel:
                result = "時間経過でゴルドが生産される";
                break;
            case FacilityType.Farm:
                result = "時間経過で食糧が生産される" ;
                break;
            case FacilityType.Lumber:
                result = "施設建設にかかる時間を短縮できる";
                break;
            case FacilityType.Place:
                result = "時間経過でユニット経験値が獲得できる";
                break;
            case FacilityType.Smithy:
                result = "素材を売却することで、\nレシピが開放され、\n" + "新たな装備を作成することが\nできるようになります。";
                break;
            case FacilityType.Guild:
                result = string.Empty;
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// 施設のイメージ名を返します
    /// </summary>
    /// <param name="_facilityType"></param>
    /// <returns></returns>
    static public string GetFacilityImgName(FacilityType _facilityType)
    {
        // Image name per type, passed to the construction windows.
        string result = string.Empty;

        switch (_facilityType)
        {
            case FacilityType.Base:
                result = "base_base";
                break;
            case FacilityType.Storage:
                result = "base_storage";
                break;
            case FacilityType.Safe:
                result = "base_safe";
                break;
            case FacilityType.Office:
                result = "base_office";
                break;
            case FacilityType.Hotel:
                result = "base_hotel";
                break;
            case FacilityType.Farm:
                result = "base_farm";
                break;
            case FacilityType.Lumber:
                result = "base_lumber";
                break;
            case FacilityType.Place:
                result = "base_place";
                break;
            case FacilityType.Smithy:
                result = "base_smithy";
                break;
            case FacilityType.Guild:
                result = "base_guild";
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// 施設のJSONのキーを返します
    /// </summary>
    /// <param name="_facilityType"></param>
    /// <returns></returns>
    public string GetFacilityJsonKey(FacilityType _facilityType)
    {
        // Base JSON key per type, used by SetFacilityStatus with suffixes; a value outside the
        // enum gives an empty string, leaving only the suffix as the key.
        string result = string.Empty;

        switch (_facilityType)
        {
            case FacilityType.Base:
                result = "home";
                break;
            case FacilityType.Storage:
                result = "foodstorage";
                break;
            case FacilityType.Safe:
                result = "safe";
                break;
            case FacilityType.Office:
                result = "loadmaster";
                break;
            case FacilityType.Hotel:
                result = "hotspring";
                break;
            case FacilityType.Farm:
                result = "farm";
                break;
            case FacilityType.Lumber:
                result = "sawmill";
                break;
            case FacilityType.Place:
                result = "training";
                break;
            case FacilityType.Smithy:
                result = "smithy";
                break;
            case FacilityType.Guild:
                result = "guild";
                break;
            default:
                break;
        }

        return result;
    }
}
