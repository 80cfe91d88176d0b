/*
 * Sends client requests to the game server and returns each reply through a callback. Each public
 * API method builds a bare JSON key-value fragment and starts the ConnectPost coroutine.
 * ConnectPost wraps the fragment with an access_info block, posts it, polls every frame until a
 * reply or a 30-second timeout, retries itself up to AUTO_RETRY_NUM times and passes a Response to
 * the callback. Shared fields hold the login state: saved credentials load in the constructor, and
 * the signup, login and takeover callbacks replace them. GetServerTime must finish before
 * PreSignup or LoginExecute, and PreSignup before SignupExecute, while LaunchError turns failed
 * Responses into dialogs.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace API
{
	/// <summary>
	/// Besides the network calls, holds the login state that every request depends on; the user id
	/// itself lives on UserDataManager and is only read and written from here.
	/// </summary>
	public class Connector : Singleton<Connector>
	{
		/// <summary>
		/// Only FREE is numbered explicitly; LOCK and OPEN follow as 2 and 3.
		/// </summary>
		public enum CreatableFlag
		{
			FREE	= 1,
			LOCK	,
			OPEN	,
		}

		/// <summary>
		/// GREETING is 1 and the rest count up by one, so PICTOGRAM is 4.
		/// </summary>
		public enum MessageType
		{
			GREETING				= 1,
			FRIEND					,
			OTHER					,
			PICTOGRAM				,
		}

		/// <summary>
		/// NONE is 0 and the rest run from OPENED at 1 to LIMIT_OVER at 4.
		/// </summary>
		public enum UserMissionStatus
		{
			NONE					= 0,
			OPENED					= 1,
			COMPLETED				,
			REWARDED				,
			LIMIT_OVER				,
		}

		public enum MissionType
		{
			NORMAL					= 1,
			LIMITED					= 2,
			DAILY					= 3,
			WEEKLY					= 4,
		}

		/// <summary>
		/// Values come in blocks of ten; inside a block, members count up from the block's base, as
		/// with HUNT_CLEAR_FIELD at 11 through HUNT_CLEAR_ABILITY at 14.
		/// </summary>
		public enum MissionRuleType
		{
			HUNT_CLEAR_FIELD				= 11,
			HUNT_CLEAR_AREA					= 12,
			HUNT_CLEAR_UNIT					= 13,
			HUNT_CLEAR_ABILITY				= 14,
			HUNT_ENEMY_ID					= 21,
			WAR								= 31,
			UNIT							= 41,
			ABILITY_MATERIAL				= 51,
			ABILITY_ABILITY					= 52,
			ABILITY_MPOWER					= 53,
			HOME_FACILITY					= 61,
			GACHA							= 71,
			PRESENT							= 81,
			MISSION							= 91,
			OTHER							= 101,
		}

		/// <summary>
		/// NONE is 1, and each M_LV member's value equals the number in its name, from 10 to 100.
		/// </summary>
		public enum GuildJoinCondition
		{
			NONE					= 1,
			M_LV10					= 10,
			M_LV20					= 20,
			M_LV30					= 30,
			M_LV40					= 40,
			M_LV50					= 50,
			M_LV60					= 60,
			M_LV70					= 70,
			M_LV80					= 80,
			M_LV90					= 90,
			M_LV100					= 100,
		}
		
		public enum GuildPolicy
		{
			EVERYONE				= 1,
			NOVICE					= 2,
			MIDDLE					= 3,
			ADVANCE					= 4,
			NONE					= 5,
		}

		public enum GuildInfoType
		{
			NAME					= 1,
			JOIN_CONDITION			= 2,
			POLICY					= 3,
		}

		public enum GuildStatus
		{
			NORMAL			= 1,
			BREAKUP			= 2,
		}

		/// <summary>
		/// Together with UserBasicType_string this splits one numbering of basic-info types: 1 and
		/// 4 carry text, while 2, 3, 5, 6 and 7 carry integers. SetUserBasic sends the number as
		/// "type", and the overload chosen decides whether "value" is quoted.
		/// </summary>
		public enum UserBasicType_int
		{
			PlayStatus				= 2,
			PushFlg					= 3,
			LeaderUnit				= 5,
			TutorialStatus			= 6,
			TutorialFlag			= 7,
		}

		public enum UserBasicType_string
		{
			UserName				= 1,
			AppSettings				= 4,
		}

		/// <summary>
		/// ACCEPT is 1, DENY 2 and CANCEL 3; the friend and guild respond calls send the number as
		/// "type".
		/// </summary>
		public enum RespondType
		{
			ACCEPT	= 1,
			DENY	,
			CANCEL	,
		}

		/// <summary>
		/// Sent as app_ver in every access_info block; LaunchError also shows the version-up dialog
		/// when the saved server app version is greater than this value.
		/// </summary>
		public const int appVer_ = 16;

		/// <summary>
		/// Appended below the message of the restart-required error dialogs in LaunchError.
		/// </summary>
		public static readonly string		LAUNCH_ERROR_FOOTER_TEXT	= "お手数ですがお問い合わせいただく際に\nエラーコードをあわせてご連絡お願いします。\n調査の参考にさせていただきます。";

		//API接続先
		public static readonly string		baseUrl_			= Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://api.game.example/app/";


		/// <summary>
		/// Each key is written on both sides of a per-request value before SHA256 hashing:
		/// PreSignup and LoginExecute wrap the server time in their key, and SignupExecute wraps
		/// the signup key it got from PreSignup around its own key.
		/// </summary>
		public static readonly string PRO_PRE_SINUP_SERCRET_KEY			= "PRE_SIGNUP_SECRET_KEY_PLACEHOLDER";
		public static readonly string PRO_SINUP_SERCRET_KEY				= "SIGNUP_SECRET_KEY_PLACEHOLDER";
		public static readonly string PRO_LOGIN_SERCRET_KEY				= "LOGIN_SECRET_KEY_PLACEHOLDER";

		//コネクトエラーリトライ回数の閾値
		public static readonly int USER_RETRY_COUNT_MAX = 3;
		//コネクトエラーの自動リトライ回数
		public static readonly int AUTO_RETRY_NUM = 2;

		static private readonly bool				isConnectDummyError_	= false;

		//----------------------------------------------------------------------
		// コールバック関連関数
		//----------------------------------------------------------------------
		public delegate void APICallback(Response _res);
		/// <summary>
		/// Called with the pressed button when a LaunchError dialog is answered; through
		/// DialogListener_retry a dismissal also calls it, with Close.
		/// </summary>
		public delegate void RetryCommand(Dialog.DialogButtonType _type);

		//----------------------------------------------------------------------
		// フィールド
		//----------------------------------------------------------------------
		public int								requestNumber_			= 0;
		
		/// <summary>
		/// Null until a login callback stores the session key. MakeAccessInfo puts it in every
		/// access_info block, where a null value concatenates as an empty string, and SaveWar mixes
		/// it into its hash.
		/// </summary>
		string									cash_session_key_		= null;
		/// <summary>
		/// Server clock value from system/now; GetServerTime zeroes it before each fetch, so after
		/// a failed fetch the next signup or login hash is built from 0.
		/// </summary>
		int										server_time_second_		= 0;
		/// <summary>
		/// These three come from the pre-signup reply and are only read by SignupExecute; PreSignup
		/// clears them before asking for new ones.
		/// </summary>
		int										signup_id_				= 0;
		int										signup_check_id_		= 0;
		string									signup_key_				= string.Empty;
		/// <summary>
		/// Plain password held in memory; LoginExecute sends only a hash of it.
		/// </summary>
		string									user_password_			= string.Empty;

		/// <summary>
		/// Counts connection-error dialogs shown by LaunchError for the current URL; once it
		/// reaches USER_RETRY_COUNT_MAX (3), LaunchError switches to the dialog that offers a
		/// return to the title.
		/// </summary>
		int										retryCount_				= 0;
		/// <summary>
		/// Last URL ConnectPost was asked for; a different URL resets retryCount_ to 0.
		/// </summary>
		string									prevConnectUrl_			= null;
		/// <summary>
		/// Automatic retries of the current request: 0 for a fresh call, plus one for each retry
		/// ConnectPost starts.
		/// </summary>
		int										autoRetryCount_			= 0;


		public int haveUnitNum_ = 0;
		
		//----------------------------------------------------------------------
		// 初期化
		//----------------------------------------------------------------------
		public Connector()
		{

			// GetLoginData yields 0 and an empty password when nothing is saved, which Debug_Login
			// treats as not signed up.
			int userId = 0;
			GetLoginData(out userId, out user_password_);
			UserDataManager.instance.UserId = userId;
		}

		/// <summary>
		/// Stores the pair in memory and in save data; GetLoginData reverses the encoding on the
		/// next start.
		/// </summary>
		void SaveLoginData(int _userId, string _password)
		{
			UserDataManager.instance.UserId = _userId;
			user_password_	= _password;

			// Both values are AES-encoded through Encryptions before saving, the id as its decimal
			// text.
			string encodeId = Encryptions.EncodeAES(_userId.ToString());
			string encodePass = Encryptions.EncodeAES(_password);

			TraceLogUtility.Log("// id:" + _userId);
			TraceLogUtility.Log("//encode id:" + encodeId);

			SaveDataManager.GetInstance().Set(SaveData.SD_STR.user_id, encodeId);
			SaveDataManager.GetInstance().Set(SaveData.SD_STR.user_password, encodePass);
		}

		/// <summary>
		/// Returns 0 for the id when the saved text is empty or decodes to empty. Only the password
		/// decode is wrapped in try/catch, so a failing id decode, or an id text int.Parse cannot
		/// read, propagates to the caller, here the constructor.
		/// </summary>
		void GetLoginData(out int _userId, out string _password)
		{
			string userId = SaveDataManager.GetInstance().Get(SaveData.SD_STR.user_id, string.Empty);
			string userPass = SaveDataManager.GetInstance().Get(SaveData.SD_STR.user_password, string.Empty);

			if (!string.IsNullOrEmpty(userId))
			{
				string userIdString = Encryptions.DecodeAES(userId);
				if (!string.IsNullOrEmpty(userIdString))
				{
					_userId = int.Parse(userIdString);
				}
				else
				{
					_userId = 0;
				}
			}
			else
			{
				_userId = 0;
			}

			if (!string.IsNullOrEmpty(userPass))
			{
				try
				{

					// A null decode result and a thrown decode both leave the password empty.
					_password = Encryptions.DecodeAES(userPass) ?? string.Empty;

				}
				catch(System.Exception e)
				{
					_password = string.Empty;
				}
			}
			else
			{
				_password = string.Empty;
			}
			TraceLogUtility.Log("//! encode id:" + userId);

			TraceLogUtility.Log("//! id:" + _userId);
		}

		/// <summary>
		/// Returns a bare key-value fragment with no braces or trailing comma, such as
		/// "device_type":N with Android's enum value as N, so callers append it last or add a comma
		/// after it.
		/// </summary>
		string MakeDeviceType()
		{
			string dt = "\"device_type\":";

			dt += (int)DeviceType.Android;

			return dt;
		}
		
		/// <summary>
		/// Builds the access_info member from the shared state, for example
		/// "access_info":{"user_id":42,"session_key":"abc","req_num":0,"device_type":N,"app_ver":16,"revisions":{"master":1,"notice":1,"resource":1}}.
		/// requestNumber_ is read but not changed here, and the revisions are fixed at 1.
		/// </summary>
		string MakeAccessInfo()
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + UserDataManager.instance.UserId;
			httpParam += ",\"session_key\":\"" + cash_session_key_ + "\"";
			httpParam += ",\"req_num\":" + requestNumber_;

			httpParam += "," + MakeDeviceType();

			httpParam += ",\"app_ver\":" + appVer_;

			httpParam += ",\"revisions\":{";
			httpParam += "\"master\":1";
			httpParam += ",\"notice\":1";
			httpParam += ",\"resource\":1";
			httpParam += "}";

			httpParam = "\"access_info\":{" + httpParam + "}";

			return httpParam;
		}
		
		//----------------------------------------------------------------------
		// 通信
		//----------------------------------------------------------------------
		IEnumerator ConnectPost(APICallback _callback, string _url, string _json)
		{
			// Waits one frame, then starts the full overload as its own coroutine with access_info
			// on and retry off; this coroutine ends at once, so a caller cannot yield on the
			// request itself.
			yield return null;
			StartCoroutine(ConnectPost(_callback, _url, _json, true, false));
		}
		
		IEnumerator ConnectPost(APICallback _callback, string _url, string _json, bool _useAccessInfo)
		{
			// Same as above but lets the caller leave out access_info, as GetRevisionList and the
			// debug signup and login calls do.
			yield return null;
			StartCoroutine(ConnectPost(_callback, _url, _json, _useAccessInfo, false));
		}
		
		/// <summary>
		/// Does one attempt: assembles and posts the body, waits for the reply, then either calls
		/// back or starts itself again as a retry.
		/// </summary>
		IEnumerator ConnectPost(APICallback _callback, string _url, string _json, bool _useAccessInfo, bool _isRetry)
		{
			// A fresh call starts the count at 0 and each retry adds one. After the first attempt
			// and two retries fail, the count is 2, equal to AUTO_RETRY_NUM, and the callback gets
			// the failure, so at most three attempts are made.
			if (!_isRetry) {
				autoRetryCount_ = 0;
			} else {
				autoRetryCount_++;
			}

			TraceLogUtility.Log("_isRetry : " + _isRetry + " / autoRetryCount_ : " + autoRetryCount_);

			// Because the user-retry count is cleared only when the URL changes, repeated failures
			// of the same endpoint keep adding up across separate calls.
			if (prevConnectUrl_ != _url) {
				prevConnectUrl_ = _url;
				retryCount_ = 0;
			}

			string postText = string.Empty;
			
			// Callers pass fragments without outer braces, which are added here. With access info
			// and _json "id":5, the body is {"access_info":{...},"id":5}; without either it is {},
			// and a null or empty fragment adds nothing.
			if (_useAccessInfo)
			{
				string access_info = MakeAccessInfo();
				
				if (_json != null && _json.Length > 0)
				{
					postText = "{" + access_info + "," + _json + "}";
				}
				else
				{
					postText = "{" + access_info + "}";
				}
			}
			else if (_json != null && _json.Length > 0)
			{
				postText = "{" + _json + "}";
			}
			else
			{
				postText = "{}";
			}
			
			TraceLogUtility.Log("BaseURL=" + baseUrl_ + " API:" + _url + " # ConnectPost");
			
			//転送データのジェネレート
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postText);
			
			string result = null;

			if (isConnectDummyError_) {
				yield return new WaitForSeconds(2);
				result = null;

			} else {

				// Endpoint paths are appended directly to baseUrl_.
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create (baseUrl_ + _url);
				req.Method = "POST";
				req.ContentType = "application/json";
				req.ContentLength = postData.Length;
				
				try
				{
					// The body is written synchronously before the reply is requested. An
					// exception here or inside the async callback is only logged; result stays
					// null, so the loop below waits out the full timeout before the retry logic
					// runs.
					Stream reqStream = req.GetRequestStream ();
					
					reqStream.Write (postData, 0, postData.Length);
					reqStream.Close ();
					
					// The callback runs off the main thread and only sets result, which the
					// coroutine reads on the main thread each frame.
					IAsyncResult r = req.BeginGetResponse (new AsyncCallback ((_ar) =>
					{
						try
						{
							HttpWebRequest request	= (HttpWebRequest)_ar.AsyncState;
							//レスポンス用のHttpWebResponseオブジェクトを取得する
							HttpWebResponse res		= (HttpWebResponse)request.EndGetResponse (_ar);
							
							//レスポンスの内容を受け取るためのStreamを取得する
							Stream resStream = res.GetResponseStream ();
							//文字コードを指定するEncodingオブジェクトを作成する
							StreamReader sr = new StreamReader (resStream, Encoding.GetEncoding ("UTF-8"));

							//ストリームの読み取り
							result = sr.ReadToEnd ();

							//閉じる
							sr.Close ();
						}
						catch(Exception e)
						{
							TraceLogUtility.Log ("ConnectPost error : " + e.ToString ());
						}
					}), req);
					
				}
				catch (System.Exception e)
				{
					TraceLogUtility.Log ("ConnectPost error : " + e.ToString ());
				}
					
				// Polls once per frame. Time.time is Unity's scaled game time, so the 30-second
				// limit follows the time scale; on timeout the request is aborted and result stays
				// null.
				bool isTimeOut = false;
				float startTime = Time.time;
				while (!isTimeOut && result == null)
				{
					if (!isTimeOut && Time.time - startTime >= 30)
					{
						//タイムアウト
						isTimeOut = true;
						req.Abort ();
						break;
					}

					yield return null;
				}

			}

			yield return null;
			
			// Any non-empty reply is parsed and passed on, even one the server marks as failed;
			// the error code is only logged here and handling is left to the callback.
			if (result != null && result.Length > 0)
			{
				JsonData json = new JsonData();
				json.Parse(result);
				Response res = new Response(json);

				if (!res.isSuccess())
				{
					if (res.resultInfo_ != null)
					{
						TraceLogUtility.Log("API:" + _url + " # ErrorCode:" + res.resultInfo_.err_code_);
					}
				}

				_callback(res);
			}
			else
			{
				// A null or empty reply is retried with the same arguments in a new coroutine;
				// once the retries are used up, the callback receives a Response built from null
				// instead of parsed JSON.
				if (autoRetryCount_ < AUTO_RETRY_NUM) {
					TraceLogUtility.Log("ConnectPost AutoRetry");
					StartCoroutine(ConnectPost(_callback, _url, _json, _useAccessInfo, true));
				} else {
					_callback(new Response(null));
				}
			}
		}

		void ResponceCallback(IAsyncResult _ar) {
			
			try
			{
				WebRequest request	= (WebRequest)_ar.AsyncState;
				//レスポンス用のHttpWebResponseオブジェクトを取得する
				HttpWebResponse res		= (HttpWebResponse)request.EndGetResponse (_ar);
				
				//レスポンスの内容を受け取るためのStreamを取得する
				Stream resStream = res.GetResponseStream ();
				//文字コードを指定するEncodingオブジェクトを作成する
				StreamReader sr = new StreamReader (resStream, Encoding.GetEncoding ("UTF-8"));
				
				//閉じる
				sr.Close ();
			}
			catch(Exception e)
			{
				TraceLogUtility.Log ("ConnectPost error : " + e.ToString ());
			}
		}
		


		IEnumerator CheckTimeOut(WWW _www)
		{
			bool isTimeOut = false;
			float startTime = Time.time;
			while (!isTimeOut && !_www.isDone)
			{
				if (!isTimeOut && Time.time - startTime >= 60 * 1000)
				{
					//タイムアウト
					isTimeOut = true;
					break;
				}
				TraceLogUtility.Log("connection wait time : " + (Time.time - startTime));
				yield return null;
			}
			
			yield return null;
		}
		
		//以下通信API

		//自分のアビリティ一覧を取得
		public void GetAbilities_server(APICallback _callback)
		{
			// Read-only requests pass a null fragment, so the body holds only access_info.
			StartCoroutine(ConnectPost(_callback, "ability/list", null));
		}
		
		//狩りで使用するアビリティのセットを取得
		public void GetHuntingAbility_server(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "ability/deck/list", null));
		}
		/// <summary>
		/// Sends the deck id and the ability ids as a JSON array; for example, ids 3, 7 and 9
		/// become "abilities":[3,7,9], and a null or empty array sends [].
		/// </summary>
		public void SetHuntingAbility_server(APICallback _callback, int _deckId, int[] _ids)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"deck_id\":" + _deckId;
			
			string abilities = string.Empty;
			if (_ids != null) {
				for (int i = 0; i < _ids.Length; i++) {
					abilities += _ids[i];
					if (i < _ids.Length - 1) {
						abilities += ",";
					}
				}
			}
			httpParam += ",\"abilities\":[" + abilities + "]";
			
			StartCoroutine(ConnectPost(_callback, "ability/deck/set", httpParam));
		}
		
		//アビリティ素材をマテリアルパワーに変換
		public void ConvertMaterial(APICallback _callback, AllInOneFitmentData _fitment, int _num)
		{
			string httpParam = string.Empty;
			
			// Both ConvertMaterial overloads post to the same endpoint; only "type" tells the
			// server whether id is a fitment or a material master id.
			httpParam += "\"type\":" + (int)MaterialPowerItemType.Ability;
			httpParam += ",\"id\":" + _fitment.master_.id_;
			httpParam += ",\"num\":" + _num;
			
			StartCoroutine(ConnectPost(_callback, "ability/mpower/convert", httpParam));
		}
		
		//アビリティアイテムをマテリアルパワーに変換
		public void ConvertMaterial(APICallback _callback, AllInOneMaterialData _material, int _num)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + (int)MaterialPowerItemType.Material;
			httpParam += ",\"id\":" + _material.master_.id_;
			httpParam += ",\"num\":" + _num;
			
			StartCoroutine(ConnectPost(_callback, "ability/mpower/convert", httpParam));
		}
		
		//所持マルチパワーリストを取得
		public void GetPlayerMaterialPower(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "ability/mpower/list", null));
		}
		
		//ロック状態変更
		public void UpdateAbility(APICallback _callback, int _id, bool _lock)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"id\":" + _id;
			// The lock state travels as 1 or 0; material/protect and equip/protect use the same
			// form.
			httpParam += ",\"flag\":" + (_lock ? 1 : 0);
			
			StartCoroutine(ConnectPost(_callback, "ability/protect", httpParam));
		}
		
		//融合でアビリティ強化
		public void FusionAbility(APICallback _callback, int _id)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"ability_id\":" + _id;
			
			StartCoroutine(ConnectPost(_callback, "ability/mix", httpParam));
		}
		
		//ソーシャルストーン to ゴールド
		public void BuyGold(APICallback _callback, int _sstoneCount)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"sstone_count\":" + _sstoneCount;
			
			StartCoroutine(ConnectPost(_callback, "buy/gold", httpParam));
		}
		
		//ソーシャルストーン to フード
		public void BuyFood(APICallback _callback, int _sstoneCount)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"sstone_count\":" + _sstoneCount;
			
			StartCoroutine(ConnectPost(_callback, "buy/food", httpParam));
		}
		
		//メッセージ送信
		public void SendMessage(APICallback _callback, int _userId, int _messageNumber)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _userId;
 			httpParam += ",\"msg_num\":" + _messageNumber;
			
			StartCoroutine(ConnectPost(_callback, "chat/send", httpParam));
		}
		
		//伝言を取得
		public void GetMessageList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "chat/list", null));
		}
		
		//施設状態
		public void GetFacilityStatus(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "facility/status", null));
		}
		
		public void UpGradeFacility(APICallback _callback, CmpFacilitySceneMain.FacilityType _type)
		{
			string httpParam = string.Empty;
			
			// The facility enum value is shifted up by one before sending, so a value of 0 goes
			// out as 1; the cancel, harvest and shortcut calls below shift the same way.
			httpParam += "\"type\":" + ((int)_type + 1);
			
			StartCoroutine(ConnectPost(_callback, "facility/build", httpParam));
		}
		
		//施設建築キャンセル
		public void CancelUpGradeFacility(APICallback _callback, CmpFacilitySceneMain.FacilityType _type)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + ((int)_type + 1);
			
			StartCoroutine(ConnectPost(_callback, "facility/cancel", httpParam));
		}
		
		//施設取り出し
		public void HarvestFacilityItem(APICallback _callback, CmpFacilitySceneMain.FacilityType _type)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + ((int)_type + 1);
			
			StartCoroutine(ConnectPost(_callback, "facility/harvest", httpParam));
		}
		
		public void ShortCutUpGradeFacility(APICallback _callback, CmpFacilitySceneMain.FacilityType _type)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + ((int)_type + 1);
			
			StartCoroutine(ConnectPost(_callback, "facility/shortcut", httpParam));
		}
		
		//フレンド状態
		public void GetFriendList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "friend/list", null));
		}
		
		public void GetFriendApplyingList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "friend/request/list", null));
		}
		
		public void GetFriendRequestList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "friend/notification/list", null));
		}
		
		//フレンド申請承認
		public void ApproveFriend(APICallback _callback, int _id)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _id;
			// Approve and refuse share one endpoint and differ only in the RespondType number, 1
			// or 2.
			httpParam += ",\"type\":" + (int)RespondType.ACCEPT;
			
			StartCoroutine(ConnectPost(_callback, "friend/notification/respond", httpParam));
		}
		
		//フレンド申請拒否
		public void RefuseFriend(APICallback _callback, int _id)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _id;
			httpParam += ",\"type\":" + (int)RespondType.DENY;
			
			StartCoroutine(ConnectPost(_callback, "friend/notification/respond", httpParam));
		}
		
		//フレンド申請
		public void RequestFriend(APICallback _callback, int _id)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _id;
			
			StartCoroutine(ConnectPost(_callback, "friend/request/create", httpParam));
		}
		
		//フレンド申請取り消し
		public void CancelFriend(APICallback _callback, int _id)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _id;
			
			StartCoroutine(ConnectPost(_callback, "friend/request/cancel", httpParam));
		}
		
		//フレンド解除
		public void RemoveFriend(APICallback _callback, int _id)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _id;
			
			StartCoroutine(ConnectPost(_callback, "friend/eliminate", httpParam));
		}
		
		//ユーザー検索
		public void SearchUser(APICallback _callback, string _id)
		{
			string httpParam = string.Empty;
			
			// The search key is sent as a JSON string, placed between quotes as given, while the
			// numeric ids elsewhere are sent bare.
			httpParam += "\"key\":\"" + _id + "\"";
			
			StartCoroutine(ConnectPost(_callback, "others/search", httpParam));
		}
		
		//ユーザー詳細取得
		public void UserDatail(APICallback _callback, int _id)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _id;
			
			StartCoroutine(ConnectPost(_callback, "others/userdetail", httpParam));
		}
		
		//ランダムリスト
		public void GetMercenaryList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "others/randomlist", null));
		}
		
		//ガシャフィット全情報
		public void GetGashapons(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "gacha/list", null));
		}
		
		public void DoGashapons(APICallback _callback, int _id, int _times, int _first)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"gashapon_id\":" + _id;
			httpParam += ",\"times\":" + _times;
			httpParam += ",\"first\":" + _first;

			StartCoroutine(ConnectPost(_callback, "gacha/exec", httpParam));
		}
		
		//クラン参加ステータス取得
		public void GetGuildJoinStatus(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "guild/joinstatus", null));
		}
		
		//クラン設立
		public void CreateGuild(APICallback _callback, int _joinCondition, int _policy, string _name)
		{
			string httpParam = string.Empty;
			
			// CreateGuild, SettingGuild and SearchGuild send the same three fields and differ only
			// in endpoint; the name is quoted as given.
			httpParam += "\"join_condition\":" + _joinCondition;
			httpParam += ",\"policy\":" + _policy;
			httpParam += ",\"name\":\"" + _name + "\"";
			
			StartCoroutine(ConnectPost(_callback, "guild/create", httpParam));
		}
		
		//クラン基本情報変更
		public void SettingGuild(APICallback _callback, int _joinCondition, int _policy, string _name)
		{
			string httpParam = string.Empty;

			httpParam += "\"join_condition\":" + _joinCondition;
			httpParam += ",\"policy\":" + _policy;
			httpParam += ",\"name\":\"" + _name + "\"";

			StartCoroutine(ConnectPost(_callback, "guild/info/set", httpParam));
		}

		//クランメンバー一覧取得
		public void GetGuildMemberList(APICallback _callback, int _guildId)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"guild_id\":" + _guildId;
			
			StartCoroutine(ConnectPost(_callback, "guild/member/list", httpParam));
		}
		
		//クラン脱退
		public void GuildWithdraw(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "guild/withdraw", null));
		}
		
		//クラン解散
		public void GuildBreakup(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "guild/breakup", null));
		}

		//クラン検索
		public void SearchGuild(APICallback _callback, int _joinCondition, int _policy, string _name)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"join_condition\":" + _joinCondition;
			httpParam += ",\"policy\":" + _policy;
			httpParam += ",\"name\":\"" + _name + "\"";
			
			StartCoroutine(ConnectPost(_callback, "guild/search", httpParam));
		}
		
		//クラン参加申請
		public void SendJoinRequest(APICallback _callback, int _guildId)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"guild_id\":" + _guildId;
			
			StartCoroutine(ConnectPost(_callback, "guild/joinrequest", httpParam));
		}
		
		//クラン参加申請の取得
		public void GetMyGuildNotificationList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "guild/mynotification/list", null));
		}
		
		//クラン参加申請の応答
		public void RespondMyGuildNotification(APICallback _callback, int _notificationId, RespondType _type)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"notification_id\":" + _notificationId;
			// The RespondType is sent as its number, 1 to 3.
			httpParam += ",\"type\":" + (int)_type;
			
			StartCoroutine(ConnectPost(_callback, "guild/mynotification/respond", httpParam));
		}
		
		//クラン勧誘
		public void SendInviteGuild(APICallback _callback, int _userId)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _userId;
			
			StartCoroutine(ConnectPost(_callback, "guild/invite", httpParam));
		}
		
		//クランメンバー除名
		public void EliminateGuildMember(APICallback _callback, int _userId)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"user_id\":" + _userId;
			
			StartCoroutine(ConnectPost(_callback, "guild/member/eliminate", httpParam));
		}
		
		//クラン情報の取得
		public void GetGuildInfo(APICallback _callback, int _guildId)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"guild_id\":" + _guildId;
			
			StartCoroutine(ConnectPost(_callback, "guild/info/get", httpParam));
		}
		
		//クラン通知情報の取得
		public void GetGuildNotificationList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "guild/notification/list", null));
		}

		//クラン通知への応答
		public void RespondGuildNotification(APICallback _callback, int[] _notificationIds, RespondType _type)
		{
			string httpParam = string.Empty;

			// Joins the ids the same way as the ability deck, so a null array sends [].
			string notificationIds = string.Empty;
			if (_notificationIds != null) {
				for (int i = 0; i < _notificationIds.Length; i++) {
					notificationIds += _notificationIds[i];
					if (i < _notificationIds.Length - 1) {
						notificationIds += ",";
					}
				}
			}

			httpParam += "\"notification_ids\":[" + notificationIds + "]";
			httpParam += ",\"type\":" + (int)_type;

			StartCoroutine(ConnectPost(_callback, "guild/notification/respond", httpParam));
		}

		//クラン団長譲渡
		public void SendChangeMaster(APICallback _callback, int _userId)
		{
			string httpParam = string.Empty;

			httpParam += "\"user_id\":" + _userId;

			StartCoroutine(ConnectPost(_callback, "guild/changemaster", httpParam));
		}

		//狩り開始:デッキ
		public void Test_StartHunting(APICallback _callback, int _stageId, int _areaId, int _friendId, int _deckUnit, int _deckAbility)
		{
			string httpParam = string.Empty;
			
			// Builds exactly the body StartHunting builds and posts to the same endpoint.
			httpParam += "\"stage_id\":" + _stageId;
			httpParam += ",\"area_id\":" + _areaId;
			httpParam += ",\"friend_id\":" + _friendId;
			httpParam += ",\"deck_unit\":" + _deckUnit;
			httpParam += ",\"deck_ability\":" + _deckAbility;

			StartCoroutine(ConnectPost(_callback, "hunt/play/start", httpParam));
		}
		
		//狩り終了
		public void Test_EndHuntingWave(APICallback _callback, int _waveIndex)
		{
			string httpParam = string.Empty;
			
			// Sends only the wave index, unlike EndHuntingWave, which also sends encoded wave data
			// to this endpoint.
			httpParam += "\"wave_index\":" + _waveIndex;

			StartCoroutine(ConnectPost(_callback, "hunt/play/waveclear", httpParam));
		}
		
		public void Test_EndHuntingArea(APICallback _callback, int _waveIndex)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"wave_index\":" + _waveIndex;

			StartCoroutine(ConnectPost(_callback, "hunt/play/areaclear", httpParam));
		}
		
		public void Test_EndHunting(APICallback _callback, bool _gamble)
		{
			string httpParam = string.Empty;
			// gamble_exec_flag is sent as 1 or 0.
			httpParam += "\"gamble_exec_flag\":" + (_gamble ? "1" : "0");
			
			StartCoroutine(ConnectPost(_callback, "hunt/play/end", httpParam));
		}
		
		//狩り:撤退
		public void Test_EscapeHunting(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "hunt/play/withdraw", null));
		}

		//シナリオ情報取得
		public void GetScenario(APICallback _callback, int _scenarioId)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"scenario_id\":" + _scenarioId;
			
			StartCoroutine(ConnectPost(_callback, "hunt/scenario/content", httpParam));
		}
		
		//シナリオ履歴取得
		public void GetHistoryScenario(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "hunt/scenario/history", null));
		}
		
		//全素材の取得
		public void GetMaterials(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "material/list", null));
		}
		
		//素材情報更新
		public void UpdateMaterial(APICallback _callback, AllInOneMaterialData _material)
		{
			// Sends the material's master id and the lock_ value the object holds at call time.
			UpdateMaterial(_callback, _material.master_.id_, _material.lock_);
		}

		public void UpdateMaterial(APICallback _callback, int _id, bool _lock)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"id\":" + _id;
			httpParam += ",\"flag\":" + (_lock ? 1 : 0);

			StartCoroutine(ConnectPost(_callback, "material/protect", httpParam));
		}
		
		//素材の売却
		public void SellMaterials(APICallback _callback, int[] _id, int[] _num)
		{
			string httpParam = string.Empty;
			
			// Ids and counts are paired by index; if either array is null or their lengths differ,
			// no target_list is added and the request carries only access_info. For ids 4 and 9
			// with counts 2 and 1, the fragment is
			// "target_list":[{"id":4,"num":2},{"id":9,"num":1}].
			if (_id != null && _num != null && _id.Length == _num.Length)
			{
				string target_list = string.Empty;
				
				for (int i = 0; i < _id.Length; i++)
				{
					target_list += "{\"id\":" + _id[i] + ",\"num\":" + _num[i] + "}";
					if (i < _id.Length - 1)
					{
						target_list += ",";
					}
				}
				
				httpParam += "\"target_list\":["+target_list+"]";
			}
			
			StartCoroutine(ConnectPost(_callback, "material/sell", httpParam));
		}
		
		//素材の破棄
		public void ScrapMaterials(APICallback _callback, int[] _id, int[] _num)
		{
			string httpParam = string.Empty;
			
			// Same pairing and fallback as SellMaterials, sent to the scrap endpoint.
			if (_id != null && _num != null && _id.Length == _num.Length)
			{
				string target_list = string.Empty;
				
				for (int i = 0; i < _id.Length; i++)
				{
					target_list += "{\"id\":" + _id[i] + ",\"num\":" + _num[i] + "}";
					if (i < _id.Length - 1)
					{
						target_list += ",";
					}
				}
				
				httpParam += "\"target_list\":["+target_list+"]";
			}
			
			StartCoroutine(ConnectPost(_callback, "material/scrap", httpParam));
		}
		
		//全フィットメント取得
		public void GetFitments(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "equip/list", null));
		}
		
		//フィットメント情報更新
		public void UpdateFitment(APICallback _callback, AllInOneFitmentData _fitment)
		{
			UpdateFitment(_callback, _fitment.master_.id_, _fitment.lock_);
		}
		
		public void UpdateFitment(APICallback _callback, int _id, bool _lock)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"id\":" + _id;
			httpParam += ",\"flag\":" + (_lock ? 1 : 0);
			
			StartCoroutine(ConnectPost(_callback, "equip/protect", httpParam));
		}
		
		//装着
		public void EquippingFitment(APICallback _callback, int _unitId, int _fitmentId, bool _useStone)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"ownunit_id\":" + _unitId;
			httpParam += ",\"equip_id\":" + _fitmentId;

			// use_sstone is 1 or 0.
			httpParam += ",\"use_sstone\":" + (_useStone ? 1 : 0);
			
			StartCoroutine(ConnectPost(_callback, "equip/attach", httpParam));
		}
		
		//売却
		public void SellFitment(APICallback _callback, int _id, int _num)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"id\":" + _id;
			httpParam += ",\"num\":" + _num;
			
			StartCoroutine(ConnectPost(_callback, "equip/sell", httpParam));
		}

		//作成
		public void MakeFitment(APICallback _callback, int _id, int _num)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"id\":" + _id;
			httpParam += ",\"num\":" + _num;
			
			StartCoroutine(ConnectPost(_callback, "equip/make", httpParam));
		}
		
		//有効ミッション取得
		public void GetValidMissionList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "mission/list", null));
		}
		
		//完了履歴取得
		public void GetMissionHistoryList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "mission/history", null));
		}
		
		//一括報酬受領
		public void AcceptMissionReward(APICallback _callback, int[] _missionIds)
		{
			string httpParam = string.Empty;

			string ids = string.Empty;
			// A null array sends "mission_ids":[].
			if (_missionIds != null) {
				for (int i = 0; i < _missionIds.Length; i++) {
					ids += _missionIds[i];
					if (i < _missionIds.Length - 1) {
						ids += ",";
					}
				}
			}

			httpParam += "\"mission_ids\":[" + ids + "]";
			
			StartCoroutine(ConnectPost(_callback, "mission/accept", httpParam));
		}
		
		//狩りで使用するパーティのセットを取得
		public void GetHuntingParty_server(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "party/list", null));
		}
		public void SetHuntingParty_server(APICallback _callback, int _deckId, AllInOneUnitData[] _ids, int _friend)
		{
			// Turns each slot into its partyId_, with -1 for an empty slot, and records the index
			// of the slot whose unit master reports IsPlayer. If several do, the last one wins; if
			// none does, index 0 is used. A null array throws at its Length.
			int[] partys = new int[_ids.Length];
			int player = 0;
			for (int i = 0; i < partys.Length; i++) {
				if (_ids[i] == null) {
					partys[i] = -1;
				} else {
					partys[i] = _ids[i].partyId_;
					if (_ids[i].master_.IsPlayer()) {
						player = i;
					}
				}
			}
			SetHuntingParty(_callback, _deckId, partys, _friend, player);
		}
		/// <summary>
		/// Builds the "cells" array in slot order from party ids, where -1 marks an empty slot;
		/// _friend and _player are slot indexes, and one that matches no slot never applies.
		/// </summary>
		public void SetHuntingParty(APICallback _callback, int _deckId, int[] _ids, int _friend, int _player)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"deck_id\":" + _deckId;
			
			httpParam += ",\"cells\":[";
			for (int i = 0; i < _ids.Length; i++) {
				
				// Cell type per slot: the friend index gives type 3 with id 0 whatever the slot
				// holds, a -1 slot gives type 0 and id 0, the player index gives 1, and other
				// filled slots give 2. For ids 11, -1 and 12 with friend 1 and player 0, the cells
				// are {1,11}, {3,0} and {2,12}.
				int type = 0;
				int id = 0;
				if (i == _friend) {
					type = 3;
				} else if (_ids[i] != -1) {
					if (i == _player) {
						type = 1;
					} else {
						type = 2;
					}
					id = _ids[i];
				}
				
				httpParam += "{\"type\":" + type;
				httpParam += ",\"id\":" + id + "}";
				
				// No comma follows the last cell, so the array stays valid for any length; an
				// empty array sends "cells":[].
				if (i != _ids.Length - 1) {
					httpParam += ",";
				}
			}
			httpParam += "]";
			
			TraceLogUtility.Log(httpParam);
			
			StartCoroutine(ConnectPost(_callback, "party/set", httpParam));
		}

		//プレゼント
		public void GetPresents(APICallback _callback, int _page, int _type)
		{
			GetPresents(_callback, _page, _type, false);
		}
		
		/// <summary>
		/// The shorter overload calls this with total_flag 0.
		/// </summary>
		public void GetPresents(APICallback _callback, int _page, int _type, bool _total)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + _type;
			httpParam += ",\"total_flag\":" + (_total ? 1 : 0);
			httpParam += ",\"page\":" + _page;
			
			StartCoroutine(ConnectPost(_callback, "present/list", httpParam));
		}
		
		public void GetPresentsHistory(APICallback _callback, int _page, bool _total)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"total_flag\":" + (_total ? 1 : 0);
			httpParam += ",\"page\":" + _page;
			
			StartCoroutine(ConnectPost(_callback, "present/history", httpParam));
		}
		
		public void OutputPresents(APICallback _callback, int[] _ids)
		{
			string httpParam = string.Empty;
			
			string ids = string.Empty;
			
			// There is no null check, so a null array throws here. Ids are joined with commas, so
			// 5 and 8 give "present_ids":[5,8].
			for (int i = 0; i < _ids.Length; i++)
			{
				ids += string.Empty + _ids[i];
				if (i != _ids.Length - 1)
				{
					ids += ",";
				}
			}
			
			httpParam += "\"present_ids\":[" + ids+"]";
			
			StartCoroutine(ConnectPost(_callback, "present/accept", httpParam));
		}
		
		public void DismantlePresents(APICallback _callback, int[] _ids)
		{
			string httpParam = string.Empty;
			
			string ids = string.Empty;
			
			// DismantlePresents and EatPresents join ids exactly like OutputPresents and differ
			// only in endpoint.
			for (int i = 0; i < _ids.Length; i++)
			{
				ids += string.Empty + _ids[i];
				if (i != _ids.Length - 1)
				{
					ids += ",";
				}
			}
			TraceLogUtility.Log(ids);
			httpParam += "\"present_ids\":[" + ids+"]";
			
			StartCoroutine(ConnectPost(_callback, "present/scrap", httpParam));
		}
		
		public void EatPresents(APICallback _callback, int[] _ids)
		{
			string httpParam = string.Empty;
			
			string ids = string.Empty;
			for (int i = 0; i < _ids.Length; i++)
			{
				ids += string.Empty + _ids[i];
				if (i != _ids.Length - 1)
				{
					ids += ",";
				}
			}
			TraceLogUtility.Log(ids);
			httpParam += "\"present_ids\":[" + ids+"]";
			
			StartCoroutine(ConnectPost(_callback, "present/eat", httpParam));
		}

		//課金アイテム購入
		public void GetPurchaseList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "purchase/list", null));
		}

		public void ExecPurchase(APICallback _callback, int _productId, string _receipt_android_1, string _receipt_android_2, string _receipt_ios_1, string _receipt_ios_2, string _transaction_id)
		{
			string httpParam = string.Empty;
			
			// Every receipt field goes out as a quoted string; a null argument concatenates as an
			// empty string, so both platforms' fields are always present.
			httpParam += "\"product_id\":" + _productId;
			httpParam += ",\"receipt_android_1\":\"" + _receipt_android_1 + "\"";
			httpParam += ",\"receipt_android_2\":\"" + _receipt_android_2 + "\"";
			httpParam += ",\"receipt_ios_1\":\"" + _receipt_ios_1 + "\"";
			httpParam += ",\"receipt_ios_2\":\"" + _receipt_ios_2 + "\"";
			httpParam += ",\"transaction_id\":\"" + _transaction_id + "\"";
			
			StartCoroutine(ConnectPost(_callback, "purchase/exec", httpParam));
		}

		//すり替え引継ぎ
		/// <summary>
		/// 引継ぎ用のパスワード登録。
		/// </summary>
		/// <param name="_callback">Callback.</param>
		/// <param name="_password">Password.</param>
		public void RegistTakeOver(APICallback _callback, string _password){
			// Registers the takeover password as ps_code, quoted as given.
			string httpParam = string.Empty;
			httpParam += "\"ps_code\":\"" + _password + "\"";
			StartCoroutine(ConnectPost(_callback, "service/takeover/register", httpParam));
		}

		/// <summary>
		/// ユーザーデータの提示
		/// </summary>
		/// <param name="_callback">Callback.</param>
		/// <param name="_userCode">ユーザーコード。</param>
		/// <param name="_passCode">パスワード文字列</param>
		public void TakeoverExcute(APICallback _callback, string _userCode, string _passCode){
			string httpParam = string.Empty;
			// Each format ends with a comma because MakeDeviceType supplies the last member.
			httpParam += string.Format("\"user_code\":\"{0}\",",_userCode);
			httpParam += string.Format("\"ps_code\":\"{0}\",",_passCode);
			httpParam += MakeDeviceType();
			StartCoroutine(ConnectPost((_res)=>{
				// On success, the returned user_id and new_password replace the stored credentials
				// before the caller's callback runs; the callback may be null here.
				if(_res.isSuccess()){
					int userId = _res.json_.GetInt("user_id");
					string password =_res.json_.GetString("new_password");
					SaveLoginData(userId, password);
				}
				if(_callback != null){
					_callback(_res);
				}
			}, "service/takeover/exec", httpParam));
		}

		/// <summary>
		/// すり替え引継ぎを受信
		/// </summary>
		/// <param name="_callback">Callback.</param>
		/// <param name="_userCode">ユーザーコード。</param>
		/// <param name="_passCode">パスワード文字列</param>
		public void TakeoverConfirm(APICallback _callback, string _userCode, string _passCode){
			string httpParam = string.Empty;
			// Same body as TakeoverExcute, but the reply does not change the stored credentials.
			httpParam += string.Format("\"user_code\":\"{0}\",",_userCode);
			httpParam += string.Format("\"ps_code\":\"{0}\",",_passCode);
			httpParam += MakeDeviceType();
			StartCoroutine(ConnectPost(_callback, "service/takeover/confirm", httpParam));
		}

		/// <summary>
		/// すり替え引継ぎで提示したIDを取り消し
		/// </summary>
		/// <param name="_callback">Callback.</param>
		public void TakeoverFinish(APICallback _callback){
			string httpParam = string.Empty;
			// An empty fragment means the body carries only access_info.
			StartCoroutine(ConnectPost(_callback, "service/takeover/complete", httpParam));
		}

		//システム関連
		public void GetRevisionList(APICallback _callback)
		{
			// Omits access_info, so the body is exactly {}.
			StartCoroutine(ConnectPost(_callback, "system/revisions", null, false));
		}
		
		/// <summary>
		/// The master, notice and resource lists, unlike revisions, include access_info.
		/// </summary>
		public void GetMasterList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "system/masters", null));
		}
		
		public void GetNoticeList(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "system/notices", null));
		}
		
		public void GetResources(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback,"system/resources",null));
		}
		
		public void GetUnitList_server(APICallback _callback)
		{
			StartCoroutine(ConnectPost(r=>{
				// On success, the unit list JSON goes to UserDataManager.SetPlayerClassLog before
				// the caller sees it; a null callback is allowed.
				if(r.isSuccess()){
					Singleton<UserDataManager>.instance.SetPlayerClassLog(r.json_);
				}
				if(_callback != null)	_callback(r);
			}, "unit/list", null));
		}
		
		//強化合成
		public void StrengthenUnit(APICallback _callback, AllInOneUnitData _baseUnit, AllInOneUnitData[] _useUnits)
		{
			// The three short overloads each pass one kind of material to the full overload below.
			StrengthenUnit(_callback, _baseUnit, _useUnits, null, null, 0);
		}
		
		public void StrengthenUnit(APICallback _callback, AllInOneUnitData _baseUnit, AllInOneMaterialData _material, int _useMaterialVolume)
		{
			StrengthenUnit(_callback, _baseUnit, null, _material, null, _useMaterialVolume);
		}
		
		public void StrengthenUnit(APICallback _callback, AllInOneUnitData _baseUnit, AllInOneFitmentData _fitment, int _useFitmentVolume)
		{
			StrengthenUnit(_callback, _baseUnit, null, null, _fitment, _useFitmentVolume);
		}
		
		public void StrengthenUnit(APICallback _callback, AllInOneUnitData _baseUnit, AllInOneUnitData[] _useUnits, AllInOneMaterialData _material, AllInOneFitmentData _fitment, int _volume)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"base_ownunit_id\":" + _baseUnit.partyId_;
			httpParam += ",\"type\":";
			
			// Only the first non-null source is used, in the order units, material, fitment. With
			// a material of master id 20 and volume 5, the fragment becomes
			// "base_ownunit_id":B,"type":M,"use_material_id":20,"volume":5, where M is
			// PowerUpType.Material's value.
			if (_useUnits != null)
			{
				httpParam += "" + (int)PowerUpType.Unit;
				
				string ownunit_ids = string.Empty;
				
				// Units are identified by partyId_ and joined with commas; a null entry in the
				// array throws.
				for (int i = 0; i < _useUnits.Length; i++)
				{
					ownunit_ids += string.Empty + _useUnits[i].partyId_;
					if (i != _useUnits.Length - 1)
					{
						ownunit_ids += ",";
					}
				}
				
				httpParam += ",\"use_ownunit_ids\":[" + ownunit_ids + "]";
			}
			else if (_material != null)
			{
				httpParam += "" + (int)PowerUpType.Material;
				httpParam += ",\"use_material_id\":" + _material.master_.id_;
				httpParam += ",\"volume\":" + _volume;
			}
			else if (_fitment != null)
			{
				httpParam += "" + (int)PowerUpType.Fitment;
				httpParam += ",\"use_fitment_id\":" + _fitment.master_.id_;
				httpParam += ",\"volume\":" + _volume;
			}
			
			StartCoroutine(ConnectPost(_callback, "unit/powerup", httpParam));
		}
		
		//売却
		public void SellUnit(APICallback _callback, AllInOneUnitData[] _sellUnit)
		{
			string httpParam = string.Empty;
			
			string ownunit_ids = string.Empty;
			
			// Also joins partyId_ values; a null array or entry throws.
			for (int i = 0; i < _sellUnit.Length; i++)
			{
				ownunit_ids += string.Empty + _sellUnit[i].partyId_;

				if (i != _sellUnit.Length - 1)
				{
					ownunit_ids += ",";
				}
			}
			
			httpParam += "\"ids\":[" + ownunit_ids + "]";
			
			StartCoroutine(ConnectPost(_callback, "unit/sell", httpParam));
		}
		
		//進化
		public void EvolutionUnit(APICallback _callback, int _ownUnitId, int _toUnitId)
		{
			string httpParam = string.Empty;
			
			// Evolution and class change send identical fields and differ only in endpoint.
			httpParam = string.Format("\"ownunit_id\":{0},\"to_unit_id\":{1}", _ownUnitId, _toUnitId);
			
			StartCoroutine(ConnectPost(_callback, "unit/evolution", httpParam));
		}
		
		//クラスチェンジ
		public void ClassChange(APICallback _callback, int _ownUnitId, int _toUnitId)
		{
			string httpParam = string.Empty;
			
			httpParam = string.Format("\"ownunit_id\":{0},\"to_unit_id\":{1}", _ownUnitId, _toUnitId);
			
			StartCoroutine(ConnectPost(_callback, "unit/classChange", httpParam));
		}
		
		//図鑑
		public void GetUnitDictionary(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "unit/history", null));
		}

		//Lock
		public void UpdateUnit(APICallback _callback, AllInOneUnitData _unit)
		{
			string httpParam = string.Empty;

			httpParam += "\"ownunit_id\":" + _unit.partyId_;
			// Sends the lock_ value the unit holds at call time.
			httpParam += ",\"flag\":" + (_unit.lock_ ? 1 : 0);

			StartCoroutine(ConnectPost(_callback, "unit/protect", httpParam));
		}

		//合体
		public void MixUnit(APICallback _callback, int _mixId1, int _mixId2)
		{
			string httpParam = string.Empty;

			httpParam += "\"id_1\":" + _mixId1;
			httpParam += ",\"id_2\":" + _mixId2;

			StartCoroutine(ConnectPost(_callback, "unit/blend", httpParam));
		}
		
		//ユーザー基本情報
		public void GetUserBasic(APICallback _callback)
		{
			// On success, ReadUserBasic runs on the reply before the caller's callback, which may
			// be null.
			StartCoroutine(ConnectPost(r=>{ if(r.isSuccess()) r.ReadUserBasic(); if(_callback != null)	_callback(r); }, "user/basic/get", null));
		}
		
		public void SetUserBasic(APICallback _callback, UserBasicType_int _type, int _value)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + (int)_type;
			httpParam += ",\"value\":" + _value;
			
			StartCoroutine(ConnectPost(_callback, "user/basic/set", httpParam));
		}

		public void SetUserBasic(APICallback _callback, UserBasicType_string _type, string _value)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + (int)_type;
			// The string overload quotes the value and the int overload above does not; both post
			// to user/basic/set.
			httpParam += ",\"value\":\"" + _value + "\"";
			
			StartCoroutine(ConnectPost(_callback, "user/basic/set", httpParam));
		}
		
		//ステータス
		public void GetUserStatus(APICallback _callback, int _war_info = 0)
		{
			string httpParam = string.Empty;

			// war_info defaults to 0 when the caller leaves it out.
			httpParam += "\"war_info\":" + _war_info;

			StartCoroutine(ConnectPost(_callback, "user/status/get", httpParam));
		}
		
		//スタミナ回復
		public void RecoveryStamina(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "user/status/stamina/recovery", null));
		}
		
		
		//******************************************************
		// for DEBUG API
		//******************************************************
		public void Debug_SignUp(APICallback _callback)
		{
			TraceLogUtility.Log ("# Debug_SignUp");
			string deviceType = MakeDeviceType ();
			// Sends only the device type and no access_info.
			StartCoroutine(ConnectPost(_callback, "debug/signup", deviceType, false));
		}
		
		public void Debug_Login(APICallback _callback)
		{
			int user_id = UserDataManager.instance.UserId;
			
			// A user id of 0 means no saved login: sign up first, store the returned id and
			// password, then log in. A failed signup goes straight to the callback, which must not
			// be null.
			if (user_id == 0)
			{
				Debug_SignUp((_res) =>
				             {
					if (_res.isSuccess())
					{
						JsonData dat = _res.json_.GetJson("signup");
						int					userId					= dat.GetInt("user_id");
						string				password				= dat.GetString("password");

						// 正規化
						SaveLoginData(userId, password);
						_Debug_Login(_callback);
					}
					else
					{
						_callback(_res);
					}
				});
			}
			else
			{
				_Debug_Login(_callback);
			}
		}
		
		public void _Debug_Login(APICallback _callback)
		{
			TraceLogUtility.Log ("# Login");
			string httpParam = string.Empty;
			
			// Logs in by user id alone, without access_info; on success the session key is kept
			// for later requests. The callback must not be null.
			httpParam = "\"login_user_id\":" + UserDataManager.instance.UserId;
			
			StartCoroutine(ConnectPost((_res) =>
			                           {
				if (_res.isSuccess())
				{
					JsonData dat = _res.json_.GetJson("login");
					cash_session_key_	= dat.GetString("session_key");
				}
				_callback(_res);
				
			}, "debug/login", httpParam, false));
		}
		
		public void DebugOperation(APICallback _callback, int _type, int _value)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"type\":" + _type;
			httpParam += ",\"value\":" + _value;
			
			StartCoroutine(ConnectPost(_callback, "/debug/operation", httpParam));
		}
		//******************************************************
		
		//******************************************************
		// for LAUNCH API
		//******************************************************
		// 通信エラー汎用処理
		public bool LaunchError(Response _res, GameObject _uiRoot, RetryCommand _retry, bool _retryCloseON = false)
		{
			// Checks for revision-change error codes by default.
			return LaunchError (_res, _uiRoot, _retry, _retryCloseON, true);
		}

		/// <summary>
		/// Every path shows one dialog and returns true. The checks run in this order: connection
		/// failure, revision change when _resourceCheck is set, maintenance, newer app version, a
		/// fixed set of fatal codes, and finally a generic error.
		/// </summary>
		public bool LaunchError(Response _res, GameObject _uiRoot, RetryCommand _retry, bool _retryCloseON, bool _resourceCheck)
		{
			int errCode = 0;
			// errCode is 1 for success, the result code otherwise, and 0 when there is no result
			// info, which the checks below treat as a connection failure. A null _res throws here.
			if (_res.isSuccess())
			{
				errCode = 1;
			}
			else if (_res.resultInfo_ != null)
			{
				errCode = _res.resultInfo_.code_;
			}
			
			TraceLogUtility.Log("# LaunchError: code=" + errCode);

			UnityEngine.GameObject ulScene = null;
			CmpBaseScene baseScene = null;
			// The scene script is looked up only on failure; on success baseScene stays null and
			// DismissLoading does nothing.
			if (errCode != 1) {
				ulScene = UnityEngine.GameObject.Find("RootObject/Script");
				if (ulScene != null) {
					baseScene = ulScene.GetComponent<CmpBaseScene>();
				}
			}


			// errorCode is the server's error code, separate from the result code above; it stays
			// 0 without result info.
			int errorCode = 0;
			if (_res.resultInfo_ != null)
			{
				errorCode = _res.resultInfo_.err_code_;
			}
			
			TraceLogUtility.Log("# LaunchError: errorCode=" + errorCode);

			
			// After USER_RETRY_COUNT_MAX connection-error dialogs for the same URL, the dialog
			// offers a return to the title. This branch does not raise retryCount_, so it keeps
			// showing on later failures until the URL changes.
			if (errCode == 0 && retryCount_ >= USER_RETRY_COUNT_MAX)
			{
				// コネクトエラーの回数が閾値を超えたら、リトライボタンの代わりにタイトルに戻るボタンを出す
				DismissLoading(baseScene);

				Dialog.DialogManager.CreateDialog("通信エラー",
				                                  string.Empty,
				                                  "通信に失敗しました。\n\n通信状況の良い場所で\nリトライいただくか、\nタイトルからやり直してください。",
				                                  "タイトルに戻る",
				                                  "リトライ",
				                                  _retryCloseON,
				                                  new DialogListener_retry((Dialog.DialogButtonType _type) =>
				                                                           {
					// The negative button leads to the title; any other button, or a dismissal
					// reported as Close, runs the retry command.
					if (_type == Dialog.DialogButtonType.Negative)
					{
						ToTitle();
					}
					else
					{
						_retry (_type);
					}
				}), false, _uiRoot.transform).Show();

				return true;
			}
			
			if (errCode == 0)
			{
				// With autoRetryCount_ at AUTO_RETRY_NUM, ConnectPost has used all its automatic
				// retries, so the dialog offers the title as well as retry; otherwise only retry
				// is shown.
				TraceLogUtility.Log("# LaunchError: connect error");
				// 通信エラー
				if (autoRetryCount_ >= AUTO_RETRY_NUM) {
					DismissLoading(baseScene);
					
					Dialog.DialogManager.CreateDialog("通信エラー",
					                                  string.Empty,
					                                  "通信に失敗しました。\n\n通信状況の良い場所で\nリトライいただくか、\nタイトルからやり直してください。",
					                                  "タイトルに戻る",
					                                  "リトライ",
					                                  _retryCloseON,
					                                  (_id, _type) =>
					                                  	{
						// Only the positive button retries; every other button goes to the title.
						if (_type == Dialog.DialogButtonType.Positive) 
						{
							TraceLogUtility.Log("# LaunchError push Button : run retry command");
							_retry (_type);
						} 
						else 
						{
							TraceLogUtility.Log("# LaunchError push Button : toTitle");
							ToTitle();
						}
						return true;
					}, 
					                                  (_id) => {},
					                                  false,
					                                  _uiRoot.transform
					                                  ).Show ();
				} else {
					DismissLoading(baseScene);
					
					Dialog.DialogManager.CreateDialog("通信エラー",
					                                  string.Empty,
					                                  "通信に失敗しました。\n\n通信状況の良い場所で\nリトライしてください。",
					                                  null,
					                                  "リトライ",
					                                  _retryCloseON,
					                                  new DialogListener_retry(_retry),
					                                  false,
					                                  _uiRoot.transform).Show();
				}

				// Counted per dialog shown; the next failure on the same URL sees the new value.
				retryCount_++;

				return true;
			}
			
			if (_resourceCheck)
			{
				int version_master_server = SaveDataManager.GetInstance().Get(SaveData.SD_INT.version_master_server);
				int version_notice_server = SaveDataManager.GetInstance().Get(SaveData.SD_INT.version_notice_server);
				int version_resource_server = SaveDataManager.GetInstance().Get(SaveData.SD_INT.version_resource_server);
				// リソースダウンロード中はエラーコードが返却されても、そのまま継続
				if (errorCode == (int)ErrorCode.ERR_COMMON_NEW_REV_MASTER || errorCode == (int)ErrorCode.ERR_COMMON_NEW_REV_NOTICE || errorCode == (int)ErrorCode.ERR_COMMON_NEW_REV_RESOURCE)
				{
					// A master, notice or resource revision error sends the player to the boot
					// scene after OK, not to the title.
					DismissLoading(baseScene);

					TraceLogUtility.Log("# LaunchError: please restart appli");
					Dialog.DialogManager.CreateDialogWithFooter("エラー",
					                                            string.Empty,
					                                            "エラーが発生しました。\nアプリを再起動してください。\n\nエラーコード：" + errorCode,
					                                            LAUNCH_ERROR_FOOTER_TEXT,
					                                            null,
					                                            "OK",
					                                            false,
					                                            new DialogListener_retry(delegate(Dialog.DialogButtonType _type){
						if (_type == Dialog.DialogButtonType.Positive) {
							ToBoot();
						}
					}),
					                                            null,
					                                            null,
					                                            false,
					                                            _uiRoot.transform).Show ();
					
					return true;
				}
			}
			
			// メンテナンス
			if (errorCode == (int)ErrorCode.ERR_COMMON_NOW_MAINTENANCE)
			{
				DismissLoading(baseScene);
				
				TraceLogUtility.Log("# LaunchError: maintenance");
				string errorMessage = string.Empty;
				// The server's own message is shown when present, otherwise a fixed maintenance
				// text.
				if (_res != null && _res.resultInfo_ != null && !string.IsNullOrEmpty(_res.resultInfo_.err_msg_))
				{
					errorMessage = _res.resultInfo_.err_msg_;
				} else {
					errorMessage = "ただいまメンテナンス中です。";
				}
				Dialog.DialogManager.CreateDialog("メンテナンス",
				                                  string.Empty,
				                                  errorMessage,
				                                  null,
				                                  "OK",
				                                  false,
				                                  new DialogListener_retry(delegate(Dialog.DialogButtonType _type){
					if (_type == Dialog.DialogButtonType.Positive) {
						ToTitle();
					}
				}),
				                                  false,
				                                  _uiRoot.transform).Show ();
				
				return true;
			}
			
			// バージョンアップ
			int version_app_server = SaveDataManager.GetInstance().Get(SaveData.SD_INT.version_app_server);
			// Triggered either when the saved server app version is greater than appVer_, for
			// example 17 against 16, or by the not-supported error code; the button opens the
			// store and then loads the title.
			if (version_app_server > appVer_ || errorCode == (int)ErrorCode.ERR_COMMON_NOT_SUPPORT_APP_VER)
			{
				DismissLoading(baseScene);
				
				TraceLogUtility.Log("# LaunchError: please version up");
				string store_name = "AppStore";
				store_name = "Google Play";
				Dialog.DialogManager.CreateDialog("バージョンアップ",
				                                  string.Empty,
				                                  "新しいバージョンがあります。\n\n" + store_name + "で\nアップデートを行ってください。",
				                                  null,
				                                  "更新する",
				                                  false,
				                                  new DialogListener_retry(delegate(Dialog.DialogButtonType _type){
					if (_type == Dialog.DialogButtonType.Positive) {
						CommonUtility.ToStore();
						ToTitle();
					}
				}),
				                                  false,
				                                  _uiRoot.transform).Show ();
				
				return true;
			}
			
			// エラー
			if (errorCode == (int)ErrorCode.ERR_COMMON_INVALID_ACCESS_INFO || errorCode == (int)ErrorCode.ERR_COMMON_INVALID_REQ_NUM || errorCode == (int)ErrorCode.ERR_COMMON_INTERNAL_ERROR)
			{
				// Invalid access info, a bad request number and an internal error all end at the
				// title, with the error code shown.
				DismissLoading(baseScene);
				
				TraceLogUtility.Log("# LaunchError: error: " + errCode);
				Dialog.DialogManager.CreateDialogWithFooter("エラー",
				                                            string.Empty,
				                                            "エラーが発生しました。\nアプリを再起動してください。\n\nエラーコード：" + errorCode,
				                                            LAUNCH_ERROR_FOOTER_TEXT,
				                                            null,
				                                            "OK",
				                                            false,
				                                            new DialogListener_retry(delegate(Dialog.DialogButtonType _type){
					if (_type == Dialog.DialogButtonType.Positive) {
						ToTitle();
					}
				}),
				                                            null,
				                                            null,
				                                            false,
				                                            _uiRoot.transform).Show ();
				
				return true;
			}
			
			// Any code not matched above gets the generic restart dialog, which leads to the
			// title.
			DismissLoading(baseScene);
			Dialog.DialogManager.CreateDialogWithFooter("エラー",
			                                            string.Empty,
			                                            "エラーが発生しました。\nアプリを再起動してください。\n\nエラーコード：" + errorCode,
			                                            LAUNCH_ERROR_FOOTER_TEXT,
			                                            null,
			                                            "OK",
			                                            false,
			                                            new DialogListener_retry(delegate(Dialog.DialogButtonType _type){
				if (_type == Dialog.DialogButtonType.Positive) {
					ToTitle();
				}
			}),
			                                            null,
			                                            null,
			                                            false,
			                                            _uiRoot.transform).Show ();
			TraceLogUtility.Log("# LaunchError: code=" + errCode + " finish");
			
			return true;
		}
		
		//タイトルに戻る
		void ToTitle()
		{
			Singleton<FadeManager>.instance.LoadLevel("TitleScene");
		}
		
		void ToBoot()
		{
			Singleton<FadeManager>.instance.LoadLevel("BootScene");
		}
		
		/// <summary>
		/// Null-safe, so failure paths can call it even when no scene script was found.
		/// </summary>
		void DismissLoading(CmpBaseScene _baseScene)
		{
			if (_baseScene != null)
			{
				_baseScene.DismissLoadingDialgog(null);
			}
		}

		/// <summary>
		/// Adapts a RetryCommand to the dialog listener interface. The command receives the clicked
		/// button, or Close when the dialog is dismissed, so it may also run on dismissal.
		/// </summary>
		private class DialogListener_retry : Dialog.DialogCallbackListener
		{
			RetryCommand	com_;
			
			public DialogListener_retry(RetryCommand _com)
			{
				com_	= _com;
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
		
		//サーバー時刻取得
		public void GetServerTime(APICallback _callback)
		{
			// The callback runs after the time is stored, so a caller can start PreSignup or
			// LoginExecute from inside it.
			server_time_second_ = 0;
			StartCoroutine(ConnectPost(_res=>{
				if(_res.isSuccess()){
					server_time_second_ = _res.json_.GetInt("now");
				}
				if(_callback != null)	_callback(_res);
			}, "system/now", null));
		}
		
		//サインアップ準備
		public void PreSignup(APICallback _callback)
		{
			// ハッシュのセットアップ
			string hrp = string.Format ("{0}{1}{2}", PRO_PRE_SINUP_SERCRET_KEY, server_time_second_, PRO_PRE_SINUP_SERCRET_KEY);
			// hash_key is the SHA256 of key, server time, key; with time 1234 the input is the key
			// text, then "1234", then the key text again. The same time is also sent as "now".
			string hash = CommonUtility.SHA256 (hrp);
			
			string msg = string.Empty;
			msg += string.Format ("\"hash_key\":\"{0}\",", hash);
			msg += string.Format ("\"now\":{0}",server_time_second_);
			
			// Clears the in-memory signup tokens, user id and password before the request, so a
			// failed pre-signup leaves nothing from an earlier account in memory; saved data is
			// untouched.
			signup_id_ = 0;
			signup_check_id_ = 0;
			signup_key_ = string.Empty;
			UserDataManager.instance.UserId = 0;
			user_password_ = string.Empty;
			
			StartCoroutine(ConnectPost(r=>{
				if(r.isSuccess()){
					// The signup tokens sit under "info" in the reply.
					JsonData dat		= r.json_.GetJson("info");
					// サインアップに必要な情報の取得
					signup_id_			= dat.GetInt("id");
					signup_check_id_	= dat.GetInt("check_id");
					signup_key_			= dat.GetString("key");
				}
				if(_callback != null)	_callback(r);
			}, "signup/pre", msg));
		}
		
		//サインアップ実行
		public void SignupExecute(APICallback _callback)
		{
			// Needs PreSignup's tokens: the hash wraps the fixed signup key in the signup key from
			// that reply, and id and check_id are echoed back.
			string secret = string.Format ("{0}{1}{2}", signup_key_, PRO_SINUP_SERCRET_KEY, signup_key_);
			string hash = CommonUtility.SHA256 (secret);
			
			string msg = string.Empty;
			msg += string.Format ("\"id\":{0},", signup_id_);
			msg += string.Format ("\"check_id\":{0},", signup_check_id_);
			msg += string.Format ("\"hash_key\":\"{0}\",", hash);
			msg += MakeDeviceType();
			
			StartCoroutine(ConnectPost(r=>{
				// ユーザーIDとパスワードの取得
				if(r.isSuccess()){
					// The id and password sit under "signup"; SaveLoginData persists them, so
					// later starts load them in the constructor without signing up again.
					JsonData dat = r.json_.GetJson("signup");
					int					userId					= dat.GetInt("user_id");
					string				password				= dat.GetString("password");

					// 正規化
					SaveLoginData(userId, password);
				}
				if(_callback != null)	_callback(r);
			}, "signup/exec", msg));
		}
		
		//ログイン
		public void LoginExecute(APICallback _callback)
		{
			// ハッシュ値のセットアップ
			TraceLogUtility.Log ("//! id:" + UserDataManager.instance.UserId);
			string secret = string.Format ("{0}{1}{2}", PRO_LOGIN_SERCRET_KEY, server_time_second_, PRO_LOGIN_SERCRET_KEY);
			string hash_key = CommonUtility.SHA256 (secret);
			// The password is hashed twice, first alone and then with the server time in front, so
			// with time 1234 the sent value is SHA256("1234" + SHA256(password)). hash_key wraps
			// the time in the login key the same way as PreSignup.
			string passwordHash = CommonUtility.SHA256 (user_password_);
			TraceLogUtility.Log ("//! time:(" + server_time_second_ + ")" );
			string ss2 = string.Format ("{0}{1}", server_time_second_ ,passwordHash );
			passwordHash = CommonUtility.SHA256 (ss2);
			
			string msg = string.Empty;
			msg += string.Format ("\"user_id\":{0},", UserDataManager.instance.UserId);
			msg += string.Format ("\"hash_password\":\"{0}\",", passwordHash);
			msg += string.Format ("\"hash_key\":\"{0}\",", hash_key);
			msg += string.Format ("\"now\":{0},", server_time_second_);
			msg += MakeDeviceType();
			
			StartCoroutine(ConnectPost(
				// ログイン時のIDとセッションキーの取得
				r=>{
					// On success, the session key is kept for every later access_info block, and
					// ReadUserBasic runs before the callback.
					if(r.isSuccess()){
						JsonData dat		= r.json_.GetJson("login");
						cash_session_key_	= dat.GetString("session_key");
						r.ReadUserBasic();
					}
					if(_callback != null)	_callback(r);
				},
				"login/exec",
				msg
			));
		}
		
		public void GetUnitList(APICallback _callback)
		{
			// Reads the unit list from a bundled resource instead of the server, one frame later.
			StartCoroutine(_GetUnitList(_callback));
		}
		
		IEnumerator _GetUnitList(APICallback _callback)
		{
			yield return null;
			
			JsonData json = new JsonData();
			json.ParseResource("DataBase/debug_units");
			
			_callback(new Response(json));
		}
		
		IEnumerator _GetUnitDictionary(APICallback _callback)
		{
			yield return null;
			
			JsonData json = new JsonData();
			json.Parse("{\"unitIds\":[1,2,3,4,5]}");
			
			_callback(new Response(json));
		}
		
		public void debug_GetHuntingParty(APICallback _callback)
		{
			// Uses the hunting party stored in save data when there is one, otherwise a bundled
			// default; no network call is made.
			StartCoroutine(_debug_GetHuntingParty(_callback));
		}
		
		IEnumerator _debug_GetHuntingParty(APICallback _callback)
		{
			yield return null;
			
			JsonData json = new JsonData();

			for(;;)
			{
				// Reads the override again on every pass, so clearing it switches the next pass to
				// the default.
				string demo = SaveDataManager.GetInstance().Get(SaveData.SD_STR.debug_api_hunting_party);
				if (demo != null && demo.Length > 0)
				{
					json.Parse(demo);
				}
				else
				{
					json.ParseResource("DataBase/debug_huntingparty_default");
				}
				// 不正応答回避
				if(json.GetJsonArray("deck") != null) {
					break;
				}
				// A result without a deck array clears the saved override, so the next pass uses
				// the bundled default.
				SaveDataManager.GetInstance().Set(SaveData.SD_STR.debug_api_hunting_party,null);

				TraceLogUtility.Log("ghp:roop");
			}

			_callback(new Response(json));
		}
		
		public void GetHuntingStage(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "hunt/status/list", null));
		}
		
		//狩り(オート)
		public void AutoHunting(APICallback _callback, int _stageId, int _areaId, int _deckIndex)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"stage_id\":" + _stageId;
			httpParam += ",\"area_id\":" + _areaId;
			// The deck index goes out as deck_unit, the same field name StartHunting uses.
			httpParam += ",\"deck_unit\":" + _deckIndex;

			StartCoroutine(ConnectPost(_callback, "hunt/play/auto", httpParam));
		}
		
		//全てのエリアリスト
		public void GetHuntBonusArea(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "hunt/areabonus/list", null));
		}

		//狩り開始
		public void StartHunting(APICallback _callback, int _stageId, int _areaId, int _friendId, int _deckUnit, int _deckAbility)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"stage_id\":" + _stageId;
			httpParam += ",\"area_id\":" + _areaId;
			httpParam += ",\"friend_id\":" + _friendId;
			httpParam += ",\"deck_unit\":" + _deckUnit;
			httpParam += ",\"deck_ability\":" + _deckAbility;

			StartCoroutine(ConnectPost(_callback, "hunt/play/start", httpParam));
		}
		//デバッグ用の野良試合開始
		public void debug_StartHunting(APICallback _callback, int _areaId, int _friendId, int _deckUnit, int _deckAbility)
		{
		}

		//狩り終了
		/// <summary>
		/// Ends the hunting wave.
		/// </summary>
		public void EndHuntingWave(APICallback _callback, int _waveIndex, CashUnit[] _unit, CashUnit _friend, int _mp, int _time, string _passiveData, string _dropCount)
		{
			// Builds the body as a dictionary and serializes it, rather than concatenating
			// strings.
			ContentValues body = new ContentValues ();
			
			// 今渡ったWave数を入れる
			body.Put ("wave_index", _waveIndex);
			
			// Wave details are sent only when units are given: they are serialized to JSON,
			// AES-encoded through Encryptions and sent as the single string wave_data. Without
			// units, the body holds only wave_index.
			if (_unit != null) {
				
				ContentValues wave = new ContentValues ();
				
				// Each CashUnit turns itself into a dictionary through CreateContent; the friend,
				// if given, is added the same way.
				Dictionary<string,object>[] units = new Dictionary<string, object>[_unit.Length];
				for (int i = 0; i < _unit.Length; ++i) {
					units [i] = _unit [i].CreateContent ();
				}
				wave.Put ("units", units);
				if (_friend != null) {
					wave.Put ("friend", _friend.CreateContent ());
				}
				wave.Put ("mp", _mp);
				wave.Put ("time", _time);
				wave.Put ("passive_data", _passiveData);
				wave.Put ("drop_count", _dropCount);
				
				string jsonWav = JsonData.CreateJson (wave.Values);
				
				string encoded = Encryptions.EncodeAES (jsonWav);
				
				body.Put ("wave_data", encoded);
				
				TraceLogUtility.Log ("waveData= " + jsonWav);
			}
			
			
			//送るjson
			string json = JsonData.CreateJson (body.Values);
			
			// Removes the outer braces from CreateJson's object so ConnectPost can wrap the
			// members together with access_info; for example, {"wave_index":2} becomes
			// "wave_index":2.
			json = json.Substring (1, json.Length - 2);
			
			TraceLogUtility.Log ("" + json);
			StartCoroutine (ConnectPost (_callback, "hunt/play/waveclear", json));
		}
		
		public void EndHuntingArea(APICallback _callback, int _waveIndex, CashUnit[] _unit, CashUnit _friend, int _mp, int _time)
		{
			ContentValues body = new ContentValues();

			// 今渡ったWave数を入れる
			body.Put("wave_index", _waveIndex);

			// Unlike EndHuntingWave, wave_data is always an empty string here, and units and
			// friend are sent unencoded at the top level.
			body.Put ("wave_data", string.Empty);

			if (_unit != null) {
				Dictionary <string,object>[] units = new Dictionary<string, object>[_unit.Length];
				for(int i=0;i<_unit.Length;++i){
					units[i] = _unit[i].CreateContent();
				}
				body.Put("units",units);
			}
			if(_friend != null){
				body.Put("friend",_friend.CreateContent());
			}

			//送るjson
			string json = JsonData.CreateJson(body.Values);
			
			// Strips the braces the same way as EndHuntingWave.
			json = json.Substring(1, json.Length-2);

			StartCoroutine(ConnectPost(_callback, "hunt/play/areaclear", json));
		}
		
		public void EndHunting(APICallback _callback, bool _gamble)
		{
			string httpParam = string.Empty;
			httpParam += "\"gamble_exec_flag\":" + (_gamble ? "1" : "0");
			
			StartCoroutine(ConnectPost(_callback, "hunt/play/end", httpParam));
		}
		
		//代理狩り全滅
		public void HuntPlayDefeat(APICallback _callback, string _saveData)
		{
			// The save data string is quoted as given.
			string httpParam = string.Format("\"save_data\":\"{0}\"",  _saveData);
			
			StartCoroutine(ConnectPost(_callback, "hunt/play/defeat", httpParam));
		}
		
		//代理狩りのコンティニュー
		public void HuntPlayContinue(APICallback _callback, int _stone)
		{
			string httpParam = string.Format("\"sstone_count\":{0}", _stone);
			StartCoroutine(ConnectPost(_callback, "hunt/play/continue", httpParam));
		}
		
		//狩り(代理)時にキャンプに戻る処理
		public void HuntRecovery(APICallback _callback)
		{
			// An empty fragment means only access_info is sent.
			string httpParam = string.Empty;
			
			StartCoroutine(ConnectPost(_callback, "hunt/play/recovery", httpParam));
		}
		
		//狩り:撤退
		public void EscapeHunting(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "hunt/play/withdraw", null));
		}
		
		//ENDLESS_DUNGEON
		//エンドレスダンジョンステータス取得
		public void GetEndlessDungeonStatus(APICallback _callback)
		{
			StartCoroutine(ConnectPost(_callback, "hunt2/status", null));
		}
		
		//エンドレスダンジョン終了
		public void EndlessDungeonEnd(APICallback _callback, int _floorIndex, int _addEnemyScore, int _endType, string _endlessDungeonCode, string _param1, string _param2, string _param3, string _param4, int _param5)
		{
			// hash_key is the SHA256 of all nine values joined with '&' in the order they are
			// sent, so floor 3, score 120 and end type 1 start the input with "3&120&1&".
			string basePost = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}&{7}&{8}", _floorIndex, _addEnemyScore, _endType, _endlessDungeonCode, _param1, _param2, _param3, _param4, _param5);
			
			string hash_key = CommonUtility.SHA256(basePost);
			
			string httpParam = string.Empty;
			
			httpParam += "\"floor_index\":" + _floorIndex;
			httpParam += ",\"add_enemy_score\":" + _addEnemyScore;
			httpParam += ",\"end_type\":" + _endType;
			httpParam += ",\"endless_dungeon_code\":\"" + _endlessDungeonCode + "\"";
			httpParam += ",\"param1\":\"" + _param1 + "\"";
			httpParam += ",\"param2\":\"" + _param2 + "\"";
			httpParam += ",\"param3\":\"" + _param3 + "\"";
			httpParam += ",\"param4\":\"" + _param4 + "\"";
			httpParam += ",\"param5\":" + _param5;
			httpParam += ",\"hash_key\":\"" + hash_key + "\"";
			
			StartCoroutine(ConnectPost(_callback, "hunt2/play/end", httpParam));
		}
		
		//エンドレスダンジョン開始
		public void EndlessDungeonStart(APICallback _callback, int _stageId, int _areaId, int _deckUnit, int _deckAbility, bool _eds, int _edsFloorIndex)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"stage_id\":" + _stageId;
			httpParam += ",\"area_id\":" + _areaId;
			httpParam += ",\"deck_unit\":" + _deckUnit;
			httpParam += ",\"deck_ability\":" + _deckAbility;
			
			if (_eds)
			{
				// The start floor is sent only when _eds is true and is clamped to 1..99999, so 0
				// goes out as 1 and 150000 as 99999.
				int floorIndex = _edsFloorIndex;
				if (floorIndex <= 0)
					floorIndex = 1;
				if (floorIndex > 99999)
					floorIndex = 99999;
				
				httpParam += ",\"start_floor_index\":" + floorIndex;
			}
			
			StartCoroutine(ConnectPost(_callback, "hunt2/play/start", httpParam));
		}
		
		//エンドレスダンジョンのフロアクリア
		public void EndlessDungeonFloor(APICallback _callback, int _floorIndex, int _addEnemyScore, string _floorData, string _endlessDungeonCode, string _param1, string _param2, string _param3, string _param4, int _param5)
		{
			// Same scheme as EndlessDungeonEnd, with the floor data string in place of the end
			// type.
			string basePost = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}&{7}&{8}", _floorIndex, _addEnemyScore, _floorData, _endlessDungeonCode, _param1, _param2, _param3, _param4, _param5);
			
			string hash_key = CommonUtility.SHA256(basePost);
			
			string httpParam = string.Empty;
			
			httpParam += "\"floor_index\":" + _floorIndex;
			httpParam += ",\"add_enemy_score\":" + _addEnemyScore;
			httpParam += ",\"floor_data\":\"" + _floorData + "\"";
			httpParam += ",\"endless_dungeon_code\":\"" + _endlessDungeonCode + "\"";
			httpParam += ",\"param1\":\"" + _param1 + "\"";
			httpParam += ",\"param2\":\"" + _param2 + "\"";
			httpParam += ",\"param3\":\"" + _param3 + "\"";
			httpParam += ",\"param4\":\"" + _param4 + "\"";
			httpParam += ",\"param5\":" + _param5;
			httpParam += ",\"hash_key\":\"" + hash_key + "\"";
			
			StartCoroutine(ConnectPost(_callback, "hunt2/play/waveclear", httpParam));
		}
		
		//エンドレスダンジョン全滅
		public void EndlessDungeonDefeat(APICallback _callback, string _saveData, string _endlessDungeonCode)
		{
			// The hash input is the save data and the dungeon code joined with '&'.
			string basePost = string.Format("{0}&{1}", _saveData, _endlessDungeonCode);
			
			string hash_key = CommonUtility.SHA256(basePost);
			
			string httpParam = string.Empty;
			
			httpParam += "\"save_data\":\"" + _saveData + "\"";
			httpParam += ",\"endless_dungeon_code\":\"" + _endlessDungeonCode + "\"";
			httpParam += ",\"hash_key\":\"" + hash_key + "\"";
			
			StartCoroutine(ConnectPost(_callback, "hunt2/play/defeat", httpParam));
		}
		
		//エンドレスダンジョンの再挑戦完了
		public void EndlessDungeonContinue(APICallback _callback, string _endlessDungeonCode)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"endless_dungeon_code\":\"" + _endlessDungeonCode + "\"";
			
			StartCoroutine(ConnectPost(_callback, "hunt2/play/continue", httpParam));
		}
		
		//代理エンドレスダンジョン中にキャンプに戻る
		public void EndlessDungeonRecovery(APICallback _callback)
		{
			string httpParam = string.Empty;
			
			StartCoroutine(ConnectPost(_callback, "hunt2/play/recovery", httpParam));
		}
		
		public void GetHuntingAbility(APICallback _callback)
		{
			// Local like GetUnitList: a saved override in save data wins, otherwise a bundled
			// default is used; no network call is made.
			StartCoroutine(_GetHuntingAbility(_callback));
		}
		
		IEnumerator _GetHuntingAbility(APICallback _callback)
		{
			yield return null;
			
			JsonData json = new JsonData();
			string demo = SaveDataManager.GetInstance().Get(SaveData.SD_STR.debug_api_hunting_ability);
			if (demo != null && demo.Length > 0)
			{
				json.Parse(demo);
			}
			else
			{
				json.ParseResource("DataBase/debug_huntingability_default");
			}
			
			_callback(new Response(json));
		}
		
		IEnumerator _GetGashapons(APICallback _callback)
		{
			yield return null;
			
			JsonData json = new JsonData();
			json.ParseResource("DataBase/debug_gashaponlist_default");
			
			_callback(new Response(json));
		}
		
		IEnumerator _DoGashapons(APICallback _callback, int _id, int _times)
		{
			yield return null;
			
			string present = string.Empty;
			present += "\"present_id\":1,";
			present += "\"type\":1,";
			present += "\"id\":10,";
			present += "\"volume\":1,";
			present += "\"color\":0,";
			present += "\"message\":\"dummy\",";
			present += "\"time_get_str\":\"2016/01/01\",";
			present += "\"time_limit\":\"2016/02/01\",";
			present += "\"time_output_str\":null,";
			present += "\"outputType\":0";
			
			present = "{" + present + "}";
			
			string jsonText = string.Empty;
			
			for (int i = 0; i < _times; i++)
			{
				if (i > 0)
					jsonText += ",";
				
				jsonText += present;
			}
			
			jsonText = "{\"presents\":[" + jsonText + "]}";
			
			jsonText = "{\"presents\":[{\"present_id\":10,\"from_type\":1,\"type\":1,\"id\":10,\"volume\":1,\"color\":0,\"message\":\"\",\"time_get\":1449864267,\"time_limit\":1452456267,\"time_output\":null,\"outputType\":0}]}";
			
			JsonData json = new JsonData();
			json.Parse(jsonText);
			
			_callback(new Response(json));
		}
		
		
		//ランキングバトル
		public void GetWarInfomaion(APICallback _callback)
		{
			string httpParam = string.Empty;
			
			StartCoroutine(ConnectPost(_callback, "war/status", httpParam));
		}
		
		//ランキングバトル開始
		public void StartWar(APICallback _callback, int _rivaleUserId)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"rival_user_id\":" + _rivaleUserId;
			
			StartCoroutine(ConnectPost(_callback, "war/battle/start", httpParam));
		}
		
		public void SaveWar(APICallback _callback, int _resultType, int _throwCount, int _comboCount, int _second, int _rivalUserId)
		{
			string httpParam = string.Empty;
			httpParam += "\"result_type\":" + _resultType;
			httpParam += ",\"throw_count\":" + _throwCount;
			httpParam += ",\"combo_count\":" + _comboCount;

			int	userId					= Singleton<UserDataManager>.instance.UserId;
			
			// The hash covers result, throw count, combo count, user id, session key and rival id
			// joined with '&', and is lowercased with the current culture. A null session key
			// appears as an empty field.
			string basePost = string.Format("{0}&{1}&{2}&{3}&{4}&{5}", _resultType, _throwCount, _comboCount, userId, cash_session_key_, _rivalUserId);
			
			string tempHashKey = CommonUtility.SHA256(basePost);
			
			string hash_key = tempHashKey.ToLower(System.Globalization.CultureInfo.CurrentCulture);
			
			httpParam += ",\"hash_key\":\"" + hash_key + "\"";
			
			// param1 to param3 are integer formulas of the counts and the user id; with throw
			// count 10, combo count 3 and user id 2, param1 is (10 + 80) * 2 + 241515719 + 3 =
			// 241515902. The rival id appears only in the hash.
			int value = (_throwCount + 80) * userId + 241515719 + _comboCount;
			httpParam += ",\"param1\":" + value;
			
			int value2 = (_comboCount + 115) * userId + 18774312 + _throwCount;
			httpParam += ",\"param2\":" + value2;
			
			
			// param3 is the only value that uses _second; with _second 30 and user id 2 it is (30
			// + 72) * 2 + 8322215 = 8322419.
			int value3 = (_second + 72) * userId + 8322215;
			httpParam += ",\"param3\":" + value3;
			
			StartCoroutine(ConnectPost(_callback, "war/battle/end", httpParam));
		}
		
		public void GetWarRanking(APICallback _callback, int _page, int _rankType, int _rankCategory)
		{
			string httpParam = string.Empty;
			
			httpParam += "\"page\":" + _page;
			httpParam += ",\"rank_type\":" + _rankType;
			httpParam += ",\"rank_category\":" + _rankCategory;
			// The page size comes from WarRankingData.PER_PAGE rather than from the caller.
			httpParam += ",\"per_page\":" + WarRankingData.PER_PAGE;
			
			StartCoroutine(ConnectPost(_callback, "war/ranking", httpParam));
		}
		
		
		//バトル:撤退
		public void EscapeWar(APICallback _callback)
		{
			string httpParam = string.Empty;
			
			StartCoroutine(ConnectPost(_callback, "/war/battle/withdraw", httpParam));
		}
		
		//現在のタイトル
		public void GetMyTitle(APICallback _callback)
		{
			// Takes no parameters, so the body holds only access_info.
			StartCoroutine(ConnectPost(_callback, "war/myTitle", null));
		}
	}
}
