/*
 * Drives the shared footer bar. Most click handlers log an analytics event and then ask
 * FadeManager to load a scene. On Awake the button matching status_ loses its BoxCollider, and on
 * Start the facility and gacha buttons can get a "New" badge. Facility completion times are parsed
 * from save data into a DateTime array, cached in the "Footer" intent and read back by
 * CheckNewArrivals. Other screens can hide, show, enable or disable buttons, or switch the bar to
 * an OK/Cancel mode whose callbacks are held in the two delegate fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SaveData;

public class CmpFooterMenu : MonoBehaviour
{
	//! ステータス
	public enum STATUS
	{
		DEFAULT,	//!< none
		HOME,		//!< ホーム
		HUNTING,	//!< 狩り
		UNIT,		//!< 武器
		ABILITY,	//!< 術式
		GACHA,		//!< ガチャ
		BASE,		//!< 拠点
		FORMATION,	//<! 編成
	}

	public delegate void TapDelegate();

	/// <summary>
	/// Stored by SetFormationFooter and invoked by OnClick_Ok and OnClick_Cancel; while null, those
	/// buttons do nothing.
	/// </summary>
	public TapDelegate tapOkDelegate_;
	public TapDelegate tapCancelDelegate_;
	/// <summary>
	/// LoadFacilityProductionTime stores the DateTime array under this intent name and the facility
	/// key, and CheckNewArrivals reads it from there.
	/// </summary>
	public static readonly string intentName_ = "Footer";
	public static readonly string intent_facility_key_ = "facility_time";
	public static readonly string intent_gatsha_key_ = "gatsha";


    public GameObject child_ok_;                //!< OKボタン
    public GameObject child_cancel_;            //!< キャンセルボタン
    public GameObject child_home_;              //!< ホームボタン
    public GameObject child_hunting_;           //!< 狩りボタン
    public GameObject child_unit_;              //!< 武器ボタン
    public GameObject child_ability_;           //!< 術式ボタン
    public GameObject child_gacha_;             //!< ガチャボタン
    public GameObject child_Formation_;         //!< 編成ボタン
    public GameObject child_base_;              //!< 施設ポタン
    /// <summary>
    /// Read only in Awake through ChangeStatus, so it must be set in the inspector before the
    /// object wakes.
    /// </summary>
    public STATUS status_;
    private FadeManager fadeManager_;

	// Use this for initialization
	void Awake()
	{
		// The handlers use this cached reference, so they depend on Awake having run and fail
		// after OnDestroy has cleared it.
		fadeManager_ = Singleton<FadeManager>.instance;
		ChangeStatus (status_);
	}

	// Use this for initialization
	void Start()
	{
		CheckNewArrivals ();
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	// 破棄されたら
	void OnDestroy()
	{
		fadeManager_ = null;
	}

	// NewArrivalチェック
	public void CheckNewArrivals()
	{
		IntentManager instanceintent = Singleton<IntentManager>.instance;
		IntentManager.Intent intentFacility = instanceintent.getIntent( intentName_ );

		// ゲーム起動時はfacilityの時間を集会の施設ボタン押下しないと取れない
		// その場合はここで取りにいく
		if (intentFacility == null) {
			// Loading registers the "Footer" intent, so the second lookup returns the newly stored
			// one.
			LoadFacilityProductionTime();
			intentFacility = instanceintent.getIntent( intentName_ );
		}
		bool isFacility = false;
		DateTime[] timeArray = (DateTime[])intentFacility.getObject( intent_facility_key_ );
		if (timeArray != null) {
			// A single completion time already in the past is enough to show the badge; for
			// example {yesterday, next year, next year} gives true.
			for (int i = 0; i < timeArray.Length; i++) {
				if (DateTime.Now > timeArray[i]) {
					isFacility = true;
				}
			}
		}
		// The gacha badge is requested when FriendPoint is at least 200; 199 gives false.
		SetNewArrivals( isFacility, ( Singleton<UserDataManager>.instance.FriendPoint >= 200 ) );
	}

	// NewArrivalの設定
	public void SetNewArrivals( bool _facility, bool _gatsha )
	{
		// Badges are only ever switched on here. A false flag leaves the "New" child as it was,
		// and an unassigned button is skipped.
		if (_facility && child_base_) {
			child_base_.transform.FindChild("New").gameObject.SetActive( _facility );
		}
		if (_gatsha && child_gacha_) {
			child_gacha_.transform.FindChild("New").gameObject.SetActive( _gatsha );
		}
	}

	//------------------------------------------------------
	//! @brief 施設の生産時間を取る
	//------------------------------------------------------
	public void LoadFacilityProductionTime()
	{
		// SaveDataから生産時間を取る
		string save = SaveDataManager.GetInstance().Get(SaveData.SD_STR.facility_production, (string)null);
		// Without saved data, a JSON object with all three keys set to 0 is used, and the loop
		// below turns each of those into a time that has not passed.
		if (save == null) {
			save = "{ \"farm\":0";
			save += ", \"hotel\":0";
			save += ", \"place\":0";
			save += "}";
		}
		JsonData json = new JsonData();
		json.Parse (save);

		// The key order fixes the array order: index 0 is farm, 1 is hotel and 2 is place.
		string[] keys = new string[] {"farm", "hotel", "place"};

		DateTime[] timeArray = new DateTime[keys.Length];
		for (int i = 0; i < timeArray.Length; i++) {
			long value = json.GetLong( keys[i] );
			// Values at or beyond the Unix-time range that DateTime can hold are treated the same
			// as 0.
			if (value >= CommonUtility.DateToTime (DateTime.MaxValue) || value <= CommonUtility.DateToTime (DateTime.MinValue)) {
				value = 0;
			}
			TraceLogUtility.Log("key:"+keys[i]+",time:"+value);
			// Zero becomes a time one year ahead, so CheckNewArrivals does not count that facility
			// as finished; with the default JSON all three entries end up a year away.
			if (value != 0) {
				timeArray [i] = CommonUtility.UnixToDate (value);
			} else {
				timeArray [i] = DateTime.Now.AddYears (1);
			}
		}
		// DateTime配列を保存
		IntentManager instanceintent = Singleton<IntentManager>.instance;
		IntentManager.Intent intentFacility = instanceintent.getIntent( intentName_ );
		// On first use the intent is created and registered, then read back, so later writes go to
		// the object the manager holds.
		if (intentFacility == null) {
			intentFacility = new IntentManager.Intent ();
			instanceintent.putIntent( intentName_, intentFacility );
			intentFacility = instanceintent.getIntent( intentName_ );
		}
		// Each call replaces any earlier array stored under the same key.
		intentFacility.putObject( intent_facility_key_, timeArray );
	}

	//! ステータスの変更
	private void ChangeStatus(STATUS _status)
	{
		// Only HOME, HUNTING, UNIT, ABILITY, GACHA and BASE map to a button. DEFAULT and FORMATION
		// leave obj null, and nothing is changed.
		GameObject obj = null;
		switch( _status ) {
		case STATUS.HOME:
			obj = child_home_;
			break;
		case STATUS.HUNTING:
			obj = child_hunting_;
			break;
		case STATUS.UNIT:
			obj = child_unit_;
			break;
		case STATUS.ABILITY:
			obj = child_ability_;
			break;
		case STATUS.GACHA:
			obj = child_gacha_;
			break;
		case STATUS.BASE:
			obj = child_base_;
			break;
		default:
			break;
		}
		if (obj != null) {
			// With its collider removed, the current screen's own button stays visible but no
			// longer receives taps.
			Destroy (obj.GetComponent<BoxCollider>());
		}
	}


	//! プレイヤー情報へ
	public static void GotoPlayerInfoScene(string _currentSceneName = null)
	{
		IntentManager instanceintent = Singleton<IntentManager>.instance;
		IntentManager.Intent info = instanceintent.getIntent( "PlayerInfo" );
		if( info == null ) {
			info = new IntentManager.Intent();
			instanceintent.putIntent( "PlayerInfo", info );
			info = instanceintent.getIntent( "PlayerInfo" );
		}
		// Defaults to the scene that is loaded now; a non-empty _currentSceneName overrides it
		// before it is stored under "SceneName".
		string sceneName = Application.loadedLevelName;
		if (!string.IsNullOrEmpty (_currentSceneName)) {
			sceneName = _currentSceneName;
		}
		info.putString( "SceneName", sceneName );

		Singleton<FadeManager>.instance.LoadLevel("PlayerInformationScene");
	}

	//! ユニット一覧へ
	public static void GotoUnitList()
	{
		Singleton<FadeManager>.instance.LoadLevel("UnitListScene");
	}

	//--------------------------------------
	//! @brief 編成
	//--------------------------------------
	public void OnClick_Formation()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成", 1);
		}

		// Flips the formation submenu's "isOpen" animator flag at double playback speed, so a
		// second tap reverses it.
		Animator anim = child_Formation_.GetComponent<Animator>();
		anim.speed = 2f;
		anim.SetBool ("isOpen", !anim.GetBool ("isOpen"));
	}
	//--------------------------------------
	//! @brief ユニット編成
	//--------------------------------------
	public void OnClick_Unit_Formation()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成>ユニット編成", 1);
		}

		fadeManager_.LoadLevel("HuntingPartyScene");
	}
	//--------------------------------------
	//! @brief 限界強化
	//--------------------------------------
	public void OnClick_Unit_Strengthen()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成>ユニット強化", 1);
		}

		fadeManager_.LoadLevel("UnitStrengthenScene");
	}
	//--------------------------------------
	//! @brief ユニット一覧
	//--------------------------------------
	public void OnClick_Unit_List()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成>ユニット一覧", 1);
		}

        GotoUnitList();
	}

	public void OnClick_Player()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成>プレイヤー情報", 1);
		}

        GotoPlayerInfoScene ();
	}

	//--------------------------------------
	//! @brief 術式編成
	//--------------------------------------
	public void OnClick_Ability_Formation()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成>アビリティ編成", 1);
		}

		fadeManager_.LoadLevel("HuntingAbilityFormationScene");
	}
	//--------------------------------------
	//! @brief アビリティレベル強化/習得
	//--------------------------------------
	public void OnClick_Ability_Learning()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成>アビリティ獲得", 1);
		}

		fadeManager_.LoadLevel("AbilityLearningScene");
	}
	//--------------------------------------
	//! @brief アビリティ合成
	//--------------------------------------
	public void OnClick_Ability_Fusion()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "編成>アビリティ合成", 1);
		}

		fadeManager_.LoadLevel("AbilityFusionScene");
	}

	//------------------------------------------------------
	//! @brief ホームのクリックイベント
	//------------------------------------------------------
	public void OnClick_Home()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "ホーム", 1);
		}

		fadeManager_.LoadLevel("HomeScene");
	}

	//------------------------------------------------------
	//! @brief 狩りのクリックイベント
	//------------------------------------------------------
	public void OnClick_Hunting()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "狩り", 1);
		}

		// The fade-out option is set before LoadLevel is called, in the same order as in
		// ONClick_Base.
		fadeManager_.sceneFadeOutOptional_ = true;
		fadeManager_.LoadLevel("HuntingStageSelectScene");
	}

	//! 縄張り
	public void OnClick_War()
	{
		// This handler, OnClick_Unit and OnClick_Ability load their scenes without logging an
		// analytics event.
		fadeManager_.LoadLevel("TerritoryScene");
	}

	//! ユニット
	public void OnClick_Unit()
	{
		fadeManager_.LoadLevel("UnitTopScene");
	}

	//! 術式
	public void OnClick_Ability()
	{
		fadeManager_.LoadLevel("AbilityTopScene");
	}

	//! ガチャ
	public void OnClick_Gacha()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "ガチャ", 1);
		}

		fadeManager_.LoadLevel("GatshaScene");
	}

	//! 拠点
	public void ONClick_Base()
	{
		if (GoogleAnalyticsManager.Instance != null) {
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "フッター操作", "施設", 1);
		}

		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
		fadeManager_.LoadLevel("FacilityScene");
	}

	//! Okボタン
	public void OnClick_Ok()
	{
		if( tapOkDelegate_ != null ) {
			tapOkDelegate_();
		}
	}
	//! Cancelボタン
	public void OnClick_Cancel()
	{
		if( tapCancelDelegate_ != null ) {
			tapCancelDelegate_();
		}
	}

	//! 全アクティブ切替
	public void SetActiveAll( bool _isActive )
	{
		// Covers five buttons; child_unit_ and child_ability_ are left as they are, and every
		// listed field must be assigned.
		GameObject[] obj = new GameObject[] {
			child_home_,
			child_Formation_,
			child_gacha_,
            child_hunting_,
            child_base_,
		};
		foreach (GameObject child in obj) {
			child.SetActive( _isActive );
		}
	}

	//! 全アクティブ切替
	public void SetActive( STATUS _stats, bool _isActive )
	{
		// Only HOME, GACHA, HUNTING, FORMATION and BASE are handled; any other status does
		// nothing.
		switch( _stats ) {
		case STATUS.HOME:
			child_home_.SetActive( _isActive );
			break;
		case STATUS.GACHA:
			child_gacha_.SetActive( _isActive );
			break;
        case STATUS.HUNTING:
            child_hunting_.SetActive( _isActive );
            break;
        case STATUS.FORMATION:
            child_Formation_.SetActive( _isActive );
            break;
        case STATUS.BASE:
            child_base_.SetActive( _isActive );
			break;
		}
	}

	//! 全有効切替
	public void SetEnabledAll( bool _isEnabled )
	{
		// For each of the seven buttons, the UIButton on the folder itself and those on its direct
		// children are switched together, so submenu buttons one level down follow the same state.
		GameObject[] folderObj = new GameObject[] {
			child_home_,
			child_unit_,
			child_ability_,
			child_Formation_,
			child_gacha_,
			child_hunting_,
			child_base_,
		};
		foreach (GameObject folder in folderObj) {
			UIButton ucontrol = GetCmpUiButton( folder );
			if (ucontrol != null) {
				ucontrol.isEnabled = _isEnabled;
			}
			GameObject[] obj = GetChild (folder);
			foreach (GameObject child in obj) {
				UIButton contorol = GetCmpUiButton( child );
				if (contorol != null) {
					contorol.isEnabled = _isEnabled;
				}
			}
		}
	}

	//! 有効切替
	public void SetEnabled(STATUS _stats, bool _isEnabled)
	{
		GameObject folder = null;
		// UNIT and ABILITY fall through to default here, so only five statuses have an effect.
		switch( _stats ) {
		case STATUS.DEFAULT:
			break;
		case STATUS.HOME:
			folder = child_home_;
			break;
		case STATUS.GACHA:
			folder = child_gacha_;
			break;
        case STATUS.HUNTING:
            folder = child_hunting_;
			break;
        case STATUS.FORMATION:
            folder = child_Formation_;
            break;
        case STATUS.BASE:
            folder = child_base_;
            break;
        default:
			break;
		}
		if (folder != null) {
			UIButton ucontrol = GetCmpUiButton( folder );
			if (ucontrol != null) {
				ucontrol.isEnabled = _isEnabled;
			}
			GameObject[] obj = GetChild (folder);
			foreach (GameObject child in obj) {
				UIButton contorol = GetCmpUiButton( child );
				if (contorol != null) {
					contorol.isEnabled = _isEnabled;
				}
			}
		}
	}

	//! UIButton許可切替
	private UIButton GetCmpUiButton( GameObject _obj )
	{
		// Returns null when the object has no UIButton; both callers check for that before setting
		// isEnabled.
		return _obj.GetComponent<UIButton> ();
	}

	//! 子一覧
	private GameObject[] GetChild(GameObject _parent)
	{
		List<GameObject> list = new List<GameObject>();
		// Enumerating a Transform yields only its direct children, not deeper descendants.
		foreach (Transform child in _parent.transform) {
			list.Add(child.gameObject);
		}

		return list.ToArray();
	}

	//! 編成フッター
	public void SetFormationFooter(CmpFooterMenu.TapDelegate _okDelegate, CmpFooterMenu.TapDelegate _cancelDelegate)
	{
		GameObject[] obj = new GameObject[]{
			child_home_,
			child_unit_,
			child_ability_,
			child_Formation_,
			child_gacha_,
			child_hunting_,
			child_base_,
		};
		foreach (GameObject child in obj) {
			// 決定ボタンとキャンセルボタン以外が押せないようにする
			child.SetActive(false);
		}
		// OK and Cancel are shown only after all the navigation buttons are hidden, and the
		// callbacks are stored for OnClick_Ok and OnClick_Cancel.
		child_ok_.SetActive( true );
		child_cancel_.SetActive( true );
		tapOkDelegate_ = _okDelegate;
		tapCancelDelegate_ = _cancelDelegate;
	}
}
