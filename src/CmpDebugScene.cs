/*
 * Debug menu scene. On start it copies UserDataManager settings into the UI: the hunt damage type,
 * the endless dungeon skip flag and the skip count. The two toggle handlers write changes straight
 * back, but the skip count is written only when Back is pressed. _Awake reads the caller scene
 * from the "DebugScene" intent so Back can return there, with HomeScene as the fallback. Other
 * buttons load debug sub-scenes, and one wipes all local data and reboots. Two private routines
 * drive a test hunt through API.Connector by chaining server calls inside callbacks, and they keep
 * the wave position in two fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// デバッグ:メインシーン.
/// </summary>
public class CmpDebugScene : CmpBaseScene
{
	/// <summary>
	/// 数値入力フィールド.
	/// </summary>
	[SerializeField]
	UnityEngine.UI.InputField numInputField_;
	
	/// <summary>
	/// 接続先テキスト.
	/// </summary>
	public Text			serverText_;
	/// <summary>
	/// 呼び出し元シーン名.
	/// </summary>
	string				fromScene_;
	/// <summary>
	/// ダメージ表示選択トグル.
	/// </summary>
	public UnityEngine.UI.Toggle	toggle_;

	/// <summary>
	/// 無限ダンジョン周回スキップ選択トグル.
	/// </summary>
	public UnityEngine.UI.Toggle	EDStoggle_;
	
	/// <summary>
	/// デバッグ用:現在のWave数.
	/// </summary>
	private int						debug_waveIndex = 0;
	/// <summary>
	/// デバッグ用:Wave数.
	/// </summary>
	private int						debug_waveLength = 0;

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void _Start()
	{
		// サーバー接続先を表示します
		string version = string.Empty;
		// The connection label is a fixed string; nothing here reads the actual endpoint.
		version = ("本番");
		this.serverText_.text = string.Format("接続先:{0}", version);

		// ダメージ表示選択初期化
		if (this.toggle_ != null) {
			// Checked means V2, and any other HDT value shows unchecked. This matches
			// OnToggleChange_HuntDamageType, which writes V2 for on and V1 for off.
			toggle_.isOn = (Singleton<UserDataManager>.instance.HDT == UserDataManager.HuntDamageType.V2);
		}

		// 無限ダンジョン周回スキップ初期化
		if(this.EDStoggle_ != null){
			EDStoggle_.isOn = Singleton<UserDataManager>.instance.EDS;
		}

		// 無限ダンジョンスキップ回数初期化
		if(this.numInputField_ != null){
			// Shows the stored skip count so editing starts from it; the typed value is read back
			// only in SetEndlessDungeonSkipIndex when leaving via Back.
			numInputField_.text = "" + Singleton<UserDataManager>.instance.EDS_Index;
		}
	}

	/// <summary>
	/// 冒険デバッグ
	/// </summary>
	private void debug_hunting()
	{
		// Starts a hunt and, only if that succeeds, escapes it from inside the callback, so the
		// escape request is sent only after the start reply arrives. Failures are only logged.
		Singleton<API.Connector>.instance.Test_StartHunting((API.Response _res) => {
			if (_res.isSuccess ()) {
				Singleton<API.Connector>.instance.Test_EscapeHunting ((API.Response _res2) => {
					if(_res2.isSuccess()){
						TraceLogUtility.Log ("[success] hunting - escape");
					}else{
						TraceLogUtility.Log ("[!] failed: EscapeHunting");
					}
				});
			} else {
				TraceLogUtility.Log("[!] failed: StartHunting");
			}
		}, 1000, 10000, 52, 0, 0);
	}

	/// <summary>
	/// 冒険デバッグ2
	/// </summary>
	private void debug_hunting2()
	{
		// Starts a hunt and reads hunting_map.wave_info.waves from the reply. Any missing level is
		// logged and ends the run; otherwise the wave count seeds the fields and debug_waveclear
		// walks the waves.
		Singleton<API.Connector>.instance.Test_StartHunting((API.Response _res) => {
			if(_res.isSuccess()){
				// Hunting Map
				JsonData hmap = _res.json_.GetJson("hunting_map");
				if(hmap != null){
					// Wave
					JsonData waveinfo = hmap.GetJson("wave_info");
					if(waveinfo != null){
						// Info
						JsonData[] infos = waveinfo.GetJsonArray("waves");
						if(infos != null){
							// Reset before each run, since debug_waveclear advances these fields
							// across callbacks.
							debug_waveIndex = 0;
							debug_waveLength = infos.Length;
							debug_waveclear();
						}else{
							TraceLogUtility.Log("[!] failed: none waves");
						}
					}else{
						TraceLogUtility.Log("[!] failed: none waveInfo");
					}
				}else{
					TraceLogUtility.Log("[!] failed: none huntingMap");
				}
			}else{
				TraceLogUtility.Log ("[!] failed: StartHunting");
			}
		}, 1000, 10000, 52, 0, 0);
	}

	/// <summary>
	/// 冒険debug2
	/// </summary>
	private void debug_waveclear()
	{
		// Reports the current wave as ended, then recurses from its callback so waves are sent one
		// at a time. With 3 waves: EndWave(0) makes the index 1, which is not 2, so it recurses.
		// EndWave(1) makes the index 2, equal to length-1, so EndArea(2) follows and then
		// EndHunting. A failed wave stops the chain and logs its index.
		Singleton<API.Connector>.instance.Test_EndHuntingWave ((API.Response _res) => {
			if (_res.isSuccess ()) {
				debug_waveIndex++;
				if(debug_waveIndex == debug_waveLength - 1)
				{
					Singleton<API.Connector>.instance.Test_EndHuntingArea((API.Response _res2) => {
						if(_res2.isSuccess ()){
							int exp = _res2.json_.GetInt("exp");
							int gold = _res2.json_.GetInt("gold");
							TraceLogUtility.Log("[success] EndArea: exp=" + exp + ",gold=" + gold);

							Singleton<API.Connector>.instance.Test_EndHunting((API.Response _res3) => {
								if (_res3.isSuccess()){
									// Only presence and counts are logged: whether each reward
									// object exists, and the drop array length or "none".
									JsonData first = _res3.json_.GetJson("first_reward");
									JsonData complete = _res3.json_.GetJson("complete_reward");
									JsonData[] drop = _res3.json_.GetJsonArray("drop");

									TraceLogUtility.Log ("[success] EndHunting");
									TraceLogUtility.Log("first=" + (first != null));
									TraceLogUtility.Log("complete=" + (complete != null));
									TraceLogUtility.Log("drop=" + (drop != null ? "" + drop.Length : "none"));
								}else{
									TraceLogUtility.Log("[!] failed: EndHunting");
								}
							}, false);
						}else{
							TraceLogUtility.Log ("[!] failed: EndArea");
						}
					}, debug_waveIndex);
				}else{
					debug_waveclear();
				}
			} else {
				TraceLogUtility.Log("[!] failed: EndWave --- " + debug_waveIndex);
			}
		}, debug_waveIndex);
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public override void _Update()
	{}

	/// <summary>
	/// 処理開始.
	/// </summary>
	public override void _Awake()
	{
		// The caller may pass the scene to return to; without an intent or a FromScene entry, Back
		// goes to HomeScene.
		IntentManager.Intent intent = Singleton<IntentManager>.instance.getIntent("DebugScene");
		if (intent != null) {
			fromScene_ = intent.getString("FromScene", "HomeScene");
		} else {
			fromScene_ = "HomeScene";
		}
	}
	
	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void _OnDestroy()
	{
		// The null check lets teardown go on when the IntentManager singleton is not available.
		if (Singleton<IntentManager>.instance != null) {
			Singleton<IntentManager>.instance.removeIntent("DebugScene");
		}
	}
	
	/// <summary>
	/// [デバッグ] 戻るボタンを押した.
	/// </summary>
	public void OnTapButtonBack()
	{
		// Writes the typed skip count before the scene is unloaded; this is the only place the
		// input field is read.
		SetEndlessDungeonSkipIndex();
		Application.LoadLevel(fromScene_);
	}
	
	/// <summary>
	/// [デバッグ] 討伐隊編成ボタンを押した.
	/// </summary>
	public void OnTapButtonHuntingParty()
	{
		Application.LoadLevel("DebugHuntingPartyScene");
	}
	
	/// <summary>
	/// [デバッグ] 討伐隊ステータスボタンを押した.
	/// </summary>
	public void OnTapButtonHuntingAbility()
	{
		Application.LoadLevel("DebugHuntingAbilityScene");
	}
	
	/// <summary>
	/// [デバッグ] ロストバトルパーティボタンを押した.
	/// </summary>
	public void OnTapButtonWarParty()
	{
		// The static label must be set before loading, because the party scene reads and saves its
		// units under this key. This lets the same scene edit both the ally and the enemy party.
		CmpDebugWarPartyScene.partyLabel_ = SaveData.SD_STR.debug_war_party;
		Application.LoadLevel("DebugWarPartyScene");
	}
	
	/// <summary>
	/// [デバッグ] ロストバトル敵パーティボタンを押した.
	/// </summary>
	public void OnTapButtonWarPartyEnemy()
	{
		CmpDebugWarPartyScene.partyLabel_ = SaveData.SD_STR.debug_war_party_enemy;
		Application.LoadLevel("DebugWarPartyScene");
	}
	
	/// <summary>
	/// [デバッグ] サウンドテストボタンを押した.
	/// </summary>
	public void OnTapButtonSoundTest()
	{
		Application.LoadLevel("DebugSoundScene");
	}
	
	/// <summary>
	/// [デバッグ] オペレーションテストボタンを押した.
	/// </summary>
	public void OnTapButtonDebugOperation()
	{
		Application.LoadLevel("DebugOperationScene");
	}

	/// <summary>
	/// 冒険レベルアップデバッグ
	/// </summary>
	public void OnTapButtonDebugHuntingLevelup()
	{
		Application.LoadLevel("DebugHuntingLevelupScene");
	}
	
	/// <summary>
	/// [デバッグ] 全クリア.
	/// </summary>
	public void OnTapButtonClearCash()
	{
        StartCoroutine(_OnTapButtonClearCash());
	}

    /// <summary>
    /// Each yield return 0 waits one frame between steps. The asset cache, PlayerPrefs and the
    /// MasterAccess and LocalSaveAccess databases are wiped first. User data is reinitialized only
    /// after all stores are cleared, and then BootScene loads.
    /// </summary>
    private IEnumerator _OnTapButtonClearCash()
    {
		// キャッシュデータの削除
        yield return 0;
        Caching.CleanCache();
        yield return 0;
		// プレイヤープリファレンスを破棄
		PlayerPrefs.DeleteAll();
        yield return 0;
		// MasterAccessのデータを削除
		MasterAccess.DeleteDB();
        yield return 0;
		// LocalSaveAccessのデータを削除
		LocalSaveAccess.DeleteDB();
        yield return 0;
		// 各マネージャーデータの初期化
		Singleton<UserDataManager>.instance.Initialize();
        yield return 0;

		// 起動シーンに戻る
		Application.LoadLevel ("BootScene");
        yield return 0;
    }

	/// <summary>
	/// トグルチェンジイベント.
	/// </summary>
	/// <param name="_isCheck">ON/OFF.</param>
	public void OnToggleChange_HuntDamageType(bool _isCheck)
	{
		TraceLogUtility.Log("hunt_damage_toggle=" + _isCheck);

		if (Singleton<UserDataManager>.instance != null) {
			// On means V2 and off means V1; the write is skipped if the manager singleton is
			// absent.
			Singleton<UserDataManager>.instance.HDT = _isCheck
				? UserDataManager.HuntDamageType.V2
				: UserDataManager.HuntDamageType.V1
				;
		}
	}

	/// <summary>
	/// トグルチェンジイベント(無限ダンジョン周回スキップ).
	/// </summary>
	/// <param name="_isCheck">ON/OFF.</param>
	public void OnToggleChange_EndlessDungeonSkip(bool _isCheck)
	{
		TraceLogUtility.Log("endless_dungeon_skip=" + _isCheck);

		if( Singleton<UserDataManager>.instance != null ){
			// The ternary yields _isCheck unchanged, so EDS simply follows the toggle.
			Singleton<UserDataManager>.instance.EDS = _isCheck
				? true
				: false
				;
		}
	}

	/// <summary>
	/// 無限ダンジョンスキップ回数
	/// </summary>
	private void SetEndlessDungeonSkipIndex(){
		if(Singleton<UserDataManager>.instance != null && Singleton<UserDataManager>.instance.EDS){
			// Written only while the skip flag is on, and empty text counts as 0. Text that is not
			// an integer makes int.Parse throw a FormatException, so the scene load in
			// OnTapButtonBack does not run.
			Singleton<UserDataManager>.instance.EDS_Index = int.Parse(string.IsNullOrEmpty(this.numInputField_.text) ? "0" : this.numInputField_.text);
		}
	}
}
