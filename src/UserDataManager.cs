/*
 * Holds the logged-in user's state in one singleton: plain properties that other code fills, plus
 * Set methods that copy server JSON for basic info, material power and class logs into it.
 * Initialize runs from Awake and resets everything except BundleVersion. Each assignment to
 * ClientSetting re-parses the JSON string into ClientSettingData, so the two always match. The two
 * dictionaries are single instances that are cleared and refilled rather than replaced, so
 * references taken from PlayerMPowerList or PlayerClassLog stay current.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザーデータマネージャー
/// ログイン中のユーザーの状態を保持する
/// (ユーザーID・パスワードの保存は Connector が SaveDataManager に行う)
/// </summary>
public class UserDataManager : Singleton<UserDataManager>
{
	#region 定義

	/// <summary>
	/// 狩りの状態 (hunt/play/recovery の current_status)
	/// </summary>
	public enum HuntingState
	{
		INVALID = 0,		///< 状態なし
		HUNT_PLAYING = 1,	///< 狩り中
		HUNT_DEFEAT = 2,	///< 全滅 (コンティニュー待ち)
	}

	/// <summary>
	/// 狩りのダメージ計算タイプ (デバッグ切り替え)
	/// </summary>
	public enum HuntDamageType
	{
		V1,
		V2,
	}

	/// <summary>
	/// クライアント設定 (user_basic の client_setting)
	/// </summary>
	public class ClientSettingValue
	{
		public float BgVolume = 1.0f;		///< BGM音量 "bgm_volume"
		public float SeVolume = 1.0f;		///< 効果音音量 "se_volume"
	}

	#endregion

	#region フィールド

	public TutorialManager tutorial = new TutorialManager();

	private string clientSetting_ = null;
	/// <summary>
	/// Starts at defaults, and ParseClientSetting always returns a new object, so ClientSettingData
	/// is never null.
	/// </summary>
	private ClientSettingValue clientSettingData_ = new ClientSettingValue();
	/// <summary>
	/// This dictionary and the next keep one instance each for the manager's lifetime; Initialize
	/// and the Set methods only clear and refill them.
	/// </summary>
	private Dictionary<int, int> playerMPowerList_ = new Dictionary<int, int>();
	private Dictionary<int, UnitParam.ClassLog> playerClassLog_ = new Dictionary<int, UnitParam.ClassLog>();

	#endregion

	#region プロパティ

	// アプリ
	public string BundleVersion { get; set; }

	// ユーザー基本情報 (user/basic)
	public int UserId { get; set; }
	public string UserName { get; set; }
	public string SeachKey { get; set; }
	public string CouponKey { get; set; }
	public string ContactKey { get; set; }
	public int PushNoticeFlag { get; set; }
	public int FriendlyOwnunitId { get; set; }

	// ユーザー状態 (user/status)
	public int PlayStatus { get; set; }
	public int Level { get; set; }
	public int Exp { get; set; }
	public int Gold { get; set; }
	public int MaxGold { get; set; }
	public int Food { get; set; }
	public int MaxFood { get; set; }
	public int Stamina { get; set; }
	public int MaxStamina { get; set; }
	public long BaseTimeStamina { get; set; }	///< スタミナを受け取った時刻(UNIX秒)
	public int TimeStamina { get; set; }		///< スタミナ全回復時刻
	public int SpiritStone { get; set; }
	public int FreeSpiritStone { get; set; }
	public int PaidSpiritStone { get; set; }
	public int FriendPoint { get; set; }
	public int MaxUnit { get; set; }
	public int FacilitySutff { get; set; }
	public int WarPhaseStatus { get; set; }

	// マスタ値 (吉兆石の消費数)
	public int StoneCountStamina { get; set; }
	public int StoneHuntContinue { get; set; }

	// ログインボーナス
	public bool Lb_Data { get; set; }
	public int Lb_TotalLoginCount { get; set; }
	public int Lb_BonusLoginCount { get; set; }
	public int Lb_ItemType { get; set; }
	public int Lb_ItemId { get; set; }
	public int Lb_ItemCount { get; set; }

	// ログイン時のフレンド狩りボーナス
	public bool Login_HuntFriendData { get; set; }
	public int Login_HuntFriendCount { get; set; }
	public int Login_HuntFriendPoint { get; set; }

	// 画面間で持ち回るデータ
	public List<HuntingStage.SubHuntStage> HuntStageData { get; set; }
	public API.NoticeData GatshaDetailData { get; set; }

	// デバッグ
	public HuntDamageType HDT { get; set; }
	public bool EDS { get; set; }			///< 無限ダンジョン周回スキップ
	public int EDS_Index { get; set; }		///< 無限ダンジョンスキップ回数

	/// <summary>
	/// クライアント設定 (JSON文字列)
	/// </summary>
	public string ClientSetting
	{
		get { return clientSetting_; }
		set
		{
			clientSetting_ = value;
			// Re-parsed on every assignment; null or an empty string gives volumes of 1.0.
			clientSettingData_ = ParseClientSetting(value);
		}
	}

	public ClientSettingValue ClientSettingData
	{
		get { return clientSettingData_; }
	}

	/// <summary>
	/// プレイヤーのマテリアルパワー <素材ID, パワー>
	/// </summary>
	public Dictionary<int, int> PlayerMPowerList
	{
		get { return playerMPowerList_; }
	}

	/// <summary>
	/// プレイヤーのクラスログ <ユニットID, ログ>
	/// </summary>
	public Dictionary<int, UnitParam.ClassLog> PlayerClassLog
	{
		get { return playerClassLog_; }
	}

	#endregion

	#region 初期化

	void Awake()
	{
		Initialize();
	}

	/// <summary>
	/// 全データ初期化
	/// </summary>
	public void Initialize()
	{
		// A new TutorialManager replaces the old one, so a reference kept to the previous instance
		// no longer follows this manager.
		tutorial = new TutorialManager();

		UserId = 0;
		UserName = string.Empty;
		SeachKey = string.Empty;
		CouponKey = string.Empty;
		ContactKey = string.Empty;
		PushNoticeFlag = 0;
		FriendlyOwnunitId = 0;
		// Goes through the setter, which also resets ClientSettingData to default volumes.
		ClientSetting = null;

		PlayStatus = 0;
		Level = 0;
		Exp = 0;
		Gold = 0;
		MaxGold = 0;
		Food = 0;
		MaxFood = 0;
		Stamina = 0;
		MaxStamina = 0;
		BaseTimeStamina = 0;
		TimeStamina = 0;
		SpiritStone = 0;
		FreeSpiritStone = 0;
		PaidSpiritStone = 0;
		FriendPoint = 0;
		MaxUnit = 0;
		FacilitySutff = 0;
		WarPhaseStatus = 0;

		StoneCountStamina = 0;
		StoneHuntContinue = 0;

		Lb_Data = false;
		Lb_TotalLoginCount = 0;
		Lb_BonusLoginCount = 0;
		Lb_ItemType = 0;
		Lb_ItemId = 0;
		Lb_ItemCount = 0;

		Login_HuntFriendData = false;
		Login_HuntFriendCount = 0;
		Login_HuntFriendPoint = 0;

		HuntStageData = null;
		GatshaDetailData = null;
		playerMPowerList_.Clear();
		playerClassLog_.Clear();

		HDT = HuntDamageType.V1;
		EDS = false;
		EDS_Index = 0;
	}

	#endregion

	#region チュートリアル

	/// <summary>
	/// チュートリアル中か
	/// </summary>
	public bool IsTutorial()
	{
		// Every state other than End counts as being in the tutorial.
		return tutorial.State != TutorialState.End;
	}

	/// <summary>
	/// チュートリアルの状態・状態ナンバーが一致するか
	/// </summary>
	public bool CompareTutorial( TutorialState _state, int _number )
	{
		// Both must match: the right state with another number still gives false.
		return tutorial.State == _state && tutorial.StateNumber == _number;
	}

	#endregion

	#region 通信結果の反映

	/// <summary>
	/// user_basic を反映
	/// </summary>
	public void SetUserBasic( JsonData _json )
	{
		// A null argument leaves every field as it was.
		if( _json == null ) {
			return;
		}
		// A null from GetString becomes an empty string, so this method never leaves these four
		// keys null.
		UserName = _json.GetString( "name" ) ?? string.Empty;
		SeachKey = _json.GetString( "search_key" ) ?? string.Empty;
		CouponKey = _json.GetString( "coupon_key" ) ?? string.Empty;
		ContactKey = _json.GetString( "contact_key" ) ?? string.Empty;
		PushNoticeFlag = _json.GetInt( "push_notice_flag" );
		FriendlyOwnunitId = _json.GetInt( "friendly_ownunit_id" );
		// Unlike the strings above, this has no fallback: if GetString returns null, the setter
		// resets both volumes to 1.0.
		ClientSetting = _json.GetString( "client_setting" );
	}

	/// <summary>
	/// material_power_list [{id, num}] を反映
	/// </summary>
	public void SetPlayerMPowerList( JsonData _json )
	{
		if( _json == null ) {
			return;
		}
		JsonData[] jsons = _json.GetJsonArray( "material_power_list" );
		// Without the array, the previous list is kept. Only a present array replaces it, and an
		// empty one simply clears it.
		if( jsons == null ) {
			return;
		}
		playerMPowerList_.Clear();
		foreach( JsonData json in jsons ) {
			if( json != null ) {
				// Null entries are skipped, and a repeated id keeps the last entry's num; for
				// example, ids 3, 3 with nums 10, 20 leave 3 mapped to 20.
				playerMPowerList_[json.GetInt( "id" )] = json.GetInt( "num" );
			}
		}
	}

	/// <summary>
	/// unit/list の class_log [{id, exp}] を反映
	/// </summary>
	public void SetPlayerClassLog( JsonData _json )
	{
		if( _json == null ) {
			return;
		}
		JsonData[] jsons = _json.GetJsonArray( "class_log" );
		if( jsons == null ) {
			return;
		}
		playerClassLog_.Clear();
		foreach( JsonData json in jsons ) {
			if( json != null ) {
				UnitParam.ClassLog log = new UnitParam.ClassLog( json );
				// Keyed by the unit id that the ClassLog read for itself; a repeated unit keeps
				// its last log.
				playerClassLog_[log.unitId_] = log;
			}
		}
	}

	// クライアント設定を読む {"bgm_volume":1.0,"se_volume":1.0}
	private static ClientSettingValue ParseClientSetting( string _setting )
	{
		// Each volume starts at 1.0 and is overwritten only when its value parses, so a missing or
		// unreadable value keeps the default.
		ClientSettingValue data = new ClientSettingValue();
		if( string.IsNullOrEmpty( _setting ) ) {
			return data;
		}
		JsonData json = new JsonData();
		json.Parse( _setting );
		float volume;
		// InvariantCulture reads "0.5" as one half whatever the device locale. With a bgm_volume
		// read as "0.5" and no se_volume, BgVolume becomes 0.5 and SeVolume stays 1.0.
		if( float.TryParse( json.GetString( "bgm_volume" ), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out volume ) ) {
			data.BgVolume = volume;
		}
		if( float.TryParse( json.GetString( "se_volume" ), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out volume ) ) {
			data.SeVolume = volume;
		}
		return data;
	}

	#endregion
}
