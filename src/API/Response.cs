/*
 * Turns a decoded server reply (JsonData) into typed client objects. A Response wraps the root
 * object, builds a ResultInfo from "result_info" and, when present, a Revisions block. Callers
 * then use the Read… method for the part they expect; each one pulls one named object or array out
 * of json_ and builds the matching data class. Most of these return null when json_ or that
 * element is absent. Some readers also write shared singleton state: ResultInfo updates the
 * Connector's request number, ReadUnits records haveUnitNum_, and ReadMaterialPowers hands the
 * root to UserDataManager. Several data classes have a second constructor that reads a different
 * set of key names, chosen by a bool flag or an extra argument.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace API {
	// 戻り値クラス
	public class ResultInfo
	{
		/// <summary>
		/// Status code of the call. A value of 1 is the only one Response.isSuccess treats as
		/// success; any other value is logged as an error in the constructor.
		/// </summary>
		public int code_;
		public string err_msg_;
		public int err_code_;
		public int err_option_; //   err_code = 205 の時に err_optionが入ります。1の場合：回分未満。値が1以上の場合：libido計算に利用します。

		/// <summary>
		/// Copies the status fields out of the "result_info" object. When _json is null, code_
		/// becomes 1 and the error fields keep their defaults, so a missing block reads as success
		/// rather than failure.
		/// </summary>
		public ResultInfo( JsonData _json )
		{
			// データ格納
			if(_json != null) {
				code_ = _json.GetInt("code");
				err_msg_ = _json.GetString("err_msg");
				err_code_ = _json.GetInt("err_code");
				err_option_ = _json.GetInt("err_option");
				// Advances the shared Connector request number only when the server sends a
				// non-zero next_req_num. A zero leaves the previous number in place, so a reply
				// without this field does not reset the sequence.
				if(_json.GetInt("next_req_num")!=0){Singleton<Connector>.instance.requestNumber_ = _json.GetInt("next_req_num");}
			
				// Logs whichever request number is now in effect, updated or not, on every
				// non-null result block.
				TraceLogUtility.Log("next_req_num : "+Singleton<Connector>.instance.requestNumber_);
				if( code_ != 1 ) {
					TraceLogUtility.Log( "### error (" + code_ + "): " + err_msg_ );
				}
			}else{
				// Null input is treated as a successful result, so isSuccess can still return true
				// when the server omitted result_info and GetJson yields null for it.
				code_ = 1;
			}
		}
	}
	
	/// <summary>
	/// Holds three revision numbers from the optional "revisions" block of a reply; Response fills
	/// it only when that block exists.
	/// </summary>
	public class Revisions
	{
		public int master_; // マスタデータ
		public int notice_; // お知らせデータ
		public int resource_; // リソースデータ
		
		/// <summary>
		/// Unlike ResultInfo, this constructor does not check for null, so Response only calls it
		/// after confirming the block is present.
		/// </summary>
		public Revisions( JsonData _json )
		{
			// データ格納
			master_		= _json.GetInt("master");			// マスタデータ
			notice_		= _json.GetInt("notice");			// お知らせデータ
			resource_	= _json.GetInt("resource");			// リソースデータ
		}
	};
	
	/// <summary>
	/// One downloadable resource entry from "resource_list", built by Response.ReadResources for
	/// each array element.
	/// </summary>
	public class Resources
	{
		public int id_;
		public int deviceType_; // プラットフォーム
		public int resType_; // リソース分类
		/// <summary>
		/// Read with GetInt like the other fields, so whatever value GetInt yields for an absent
		/// ver_num ends up here.
		/// </summary>
		public int verNum_; // 版本 [optional]
		public string url_; // データURL
		
		public Resources( JsonData _json )
		{
			// データ格納
			id_				= _json.GetInt("id");			// ID
			deviceType_		= _json.GetInt("device_type");	// プラットフォーム
			resType_		= _json.GetInt("res_type");		// リソース分类
			verNum_			= _json.GetInt("ver_num");		// 版本
			url_			= _json.GetString("url");		// データURL
		}
	};
	
	
	// API通信結果
	public class Response {

		public JsonData json_;
		public ResultInfo resultInfo_ = null;
		public Revisions revisions_ = null;

		/// <summary>
		/// Stores the root and derives resultInfo_ and revisions_ from it. When _json is null, all
		/// three fields stay null; every Read… method then returns null and isSuccess returns
		/// false.
		/// </summary>
		public Response( JsonData _json )
		{
			// データ格納
			if(_json != null) {
				json_ = _json;
				// Built even if "result_info" is absent. In that case ResultInfo receives whatever
				// GetJson yields; if that is null, code_ becomes 1.
				resultInfo_ = new ResultInfo( _json.GetJson("result_info") );

				// Revisions are optional, and revisions_ stays null when the reply has no such
				// block.
				JsonData revisionsJson = _json.GetJson("revisions");
				if( revisionsJson != null ) {
					revisions_ = new Revisions( revisionsJson );
				}
			}
		}
		
		/// <summary>
		/// Succeeds only when a result block was built and its code_ is exactly 1. For example,
		/// code_ 0 or 205 both return false, and so does a Response built from null JSON.
		/// </summary>
		public bool isSuccess()
		{
			if( resultInfo_ == null )	return false;
			if( resultInfo_.code_ != 1 )	return false;
			return true;
		}
		
		//-----------------------------------------------------------------
		// createに共通
		//-----------------------------------------------------------------
		// Resource配列を取得
		//-----------------------------------------------------------------
		public Resources[] ReadResources() {
			// Maps each "resource_list" element to a Resources object in the same order. The
			// result is null when the root or the array is missing, and an empty array when the
			// list is empty.
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("resource_list");
				if( jsons != null ) {
					Resources[] datas = new Resources[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new Resources( jsons[i] );
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Unit配列を読み込む
		//-----------------------------------------------------------------
		// Unit配列を取得
		public UnitData[] ReadUnits()
		{
			// The parameterless form passes false to the overload below.
			return ReadUnits(false);
		}
		/// <summary>
		/// Builds UnitData objects from the "units" array. Null elements leave a null slot at the
		/// same index, so indexes keep matching the server array.
		/// </summary>
		public UnitData[] ReadUnits( bool _flag )
		{
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("units");
				if( jsons != null ) {
					// Side effect: the shared Connector's unit count is set to the array length,
					// null slots included, each time this runs on a reply that contains "units".
					Singleton<Connector>.instance.haveUnitNum_ = jsons.Length;
					UnitData[] datas = new UnitData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						if(jsons[i] != null) {
							datas[i] = new UnitData(jsons[i]);
						}
					}
					return datas;
				}
			}
			return null;
		}
		// エンドレスデータ取得
		// <floor_num(int_conv_to_string), UnitData[]>
		public System.Collections.Generic.Dictionary<int, UnitData[]> ReadEndlessUnits()
		{
			// Reads "units" as an object keyed by floor number, not as an array, and returns a
			// dictionary from floor number to that floor's units. It returns null when the root or
			// the object is missing.
			if(json_ != null) {
				JsonData jsons = json_.GetJson("units");
				if(jsons != null) {
					System.Collections.Generic.Dictionary<int, UnitData[]> endlessUnitDatas = new Dictionary<int, UnitData[]>();
					// Iterates over the key names of the "units" object. Each key becomes one
					// dictionary entry if it parses as an integer.
					string[] keys = jsons.GetJsonKeys();
					foreach(string key in keys) {
						// Skips any listed key that IsKey does not confirm, before its array is
						// read.
						if( jsons.IsKey(key) == false ) { continue; }
						JsonData[] unitJsons = jsons.GetJsonArray(key);
						UnitData[] unitDatas = new UnitData[unitJsons.Length];
						for( int i = 0; i < unitJsons.Length; i++ ) {
							if(unitJsons[i] != null) {
								unitDatas[i] = new UnitData( unitJsons[i] );
							}
						}
						int floorId = 0;
						// Keys that are not integers are dropped after their units are built. For
						// example, key "12" stores its units under 12, while key "boss" is
						// skipped. Keys that parse to the same number, such as "7" and "07",
						// overwrite each other, and the later one in key order wins.
						if(int.TryParse(key, out floorId)) {
							endlessUnitDatas[floorId] = unitDatas;
						}
					}
					return endlessUnitDatas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Deck配列を取得
		// JSON transit のとき
		public DeckData[] ReadDeck()
		{
			// Passes a typed null so that the two-argument DeckData constructor takes its "units"
			// branch and reads "friend" and "no".
			return ReadDeck( (AllInOneUnitData[])null );
		}
		/// <summary>
		/// Builds one DeckData per "deck" element. When _allUnit is given, each deck is resolved
		/// against those owned units instead of carrying its own unit list.
		/// </summary>
		public DeckData[] ReadDeck(AllInOneUnitData[] _allUnit)
		{
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("deck");
				if( jsons != null ) {
					DeckData[] ret = new DeckData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						ret[i] = new DeckData(jsons[i],_allUnit);
					}
					return ret;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Ability配列を読み込む
		//-----------------------------------------------------------------
		// Ability配列を取得
		public AbilityData[] ReadAbilities()
		{
			// Both overloads end in the two-argument AbilityData constructor, which reads the
			// "id", "lost" and "protect" keys.
			return ReadAbilities(false);
		}
		/// <summary>
		/// Returns null when the root or "abilities" is missing; otherwise one AbilityData per
		/// element, in server order.
		/// </summary>
		public AbilityData[] ReadAbilities( bool _flag )
		{
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("abilities");
				if( jsons != null ) {
					AbilityData[] datas = new AbilityData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new AbilityData( jsons[i], _flag );
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Material配列を読み込む
		//-----------------------------------------------------------------
		// Material配列を取得
		public MaterialData[] ReadMaterials()
		{
			// Defaults to the materialId/volume/lock key set of MaterialData.
			return ReadMaterials(false);
		}
		/// <summary>
		/// With _flag true, each element is read through the id/num/flag key set instead. The flag
		/// must match the format of the reply being read.
		/// </summary>
		public MaterialData[] ReadMaterials(bool _flag)
		{
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("materials");
				if( jsons != null ) {
					MaterialData[] datas = new MaterialData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new MaterialData( jsons[i], _flag );
					}
					return datas;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a map from material id to amount, taken from "material_power_list". When the
		/// same id appears twice, the later element wins.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, int> ReadMaterialPowers()
		{
			if(json_ != null) {
				System.Collections.Generic.Dictionary<int, int> materialPowerDict = new Dictionary<int, int>();
				JsonData[] jsons = json_.GetJsonArray("material_power_list");
				for( int i = 0; i < jsons.Length; i++ ) {
					// Each element supplies the "id" and "num" values that become one dictionary
					// key and value.
					materialPowerDict[jsons[i].GetInt("id")] = jsons[i].GetInt("num");
				}

				// Also passes the whole reply to UserDataManager so the player's stored list is
				// refreshed from the same data. This is why this reader changes state beyond its
				// return value.
				Singleton<UserDataManager>.instance.SetPlayerMPowerList(json_);
				
				return materialPowerDict;
			}
			return null;
		}

		// フレンド詳細を取得
		public FriendData ReadFriendDatail( FriendData _friendData )
		{
			// Merges "user_detail" into a copy of an existing FriendData. Fields present in the
			// reply overwrite the ones carried over from _friendData. The result is null if the
			// detail block is missing.
			if(json_ != null) {
				JsonData json = json_.GetJson("user_detail");
				if( json != null ) {
					FriendData ret= new FriendData(json, _friendData);
					return ret;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Friend配列を読み込む
		//-----------------------------------------------------------------
		// Friend配列を取得
		public FriendData[] ReadFriends(string _label)
		{
			// The label selects which array of the reply holds the friend entries, so one reader
			// can serve several friend lists that share the same element format.
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray(_label);
				if( jsons != null ) {
					FriendData[] datas = new FriendData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						// Uses the flag-true FriendData format: snake_case keys, friendFlag_
						// forced to true, and master data looked up locally by unit id.
						datas[i] = new FriendData( jsons[i], true );
					}
					return datas;
				}
			}
			return null;
		}
		public FriendData ReadFriend()
		{
			if(json_ != null) {
				// A single search hit is read with the same flag-true format as the friend lists.
				JsonData json = json_.GetJson("search_result");
				if( json != null ) {
					FriendData ret = new FriendData( json, true );
					return ret;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Fitment配列を読み込む
		//-----------------------------------------------------------------
		// Fitment配列を取得
		public FitmentData[] ReadFitments()
		{
			// Defaults to the fitmentId/volume/lock key set of FitmentData.
			return ReadFitments(false);
		}
		/// <summary>
		/// With _flag true, each element is read through the id/num/flag key set, used for purchase
		/// results.
		/// </summary>
		public FitmentData[] ReadFitments( bool _flag )
		{
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("fitments");
				if( jsons != null ) {
					FitmentData[] datas = new FitmentData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new FitmentData( jsons[i], _flag );
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Presentの取得
		//-----------------------------------------------------------------
		// プレゼントの取得
		public PresentData ReadPresent()
		{
			// Reads a single "present" object; the result is null if the reply does not contain
			// one.
			if(json_ != null) {
				JsonData json = json_.GetJson("present");
				if( json != null ) {
					PresentData ret = new PresentData( json );
					return ret;
				}
			}
			return null;
		}
		// プレゼント配列の取得
		public PresentData[] ReadPresents()
		{
			// Default label for the usual present list; the overload below lets other arrays with
			// the same element format be read.
			return ReadPresents("presents");
		}
		/// <summary>
		/// Keeps server order and returns null when the root or the labelled array is missing.
		/// </summary>
		public PresentData[] ReadPresents( string _label )
		{
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray(_label);
				if( jsons != null ) {
					PresentData[] ret = new PresentData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						ret[i] = new PresentData( jsons[i] );
					}
					return ret;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Notice配列を読み込む
		//-----------------------------------------------------------------
		// Notice配列を取得
		public NoticeData[] ReadNotices() {
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("notice_list");
				if( jsons != null ) {
					NoticeData[] datas = new NoticeData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new NoticeData( jsons[i] );
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// Gashapon配列を読み込む
		//-----------------------------------------------------------------
		// Gashapon配列を取得
		public GashaponData[] ReadGashapons()
		{
			// Builds GashaponData from "gashapons" and sorts it in place by sort_, smallest first,
			// before returning it.
			if(json_ != null) {
				JsonData[] jsons = json_.GetJsonArray("gashapons");
				if( jsons != null ) {
					GashaponData[] datas = new GashaponData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new GashaponData(jsons[i]);
					}
					// Pairwise exchange sort: each later element with a smaller sort_ is swapped
					// forward into slot i. For example, sort_ 3,1,2 becomes 1,3,2 and then 1,2,3.
					// Equal values may not keep their input order: 2a,2b,1 ends as 1,2b,2a.
					for(int i=0; i<datas.Length; i++) {
						for(int j=i+1; j<datas.Length; j++) {
							if(datas[i].sort_ > datas[j].sort_) {
								GashaponData tmp = datas[i];
								datas[i] = datas[j];
								datas[j] = tmp;
							}
						}
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// マイルーム
		//-----------------------------------------------------------------
		// データの取得
		public UserBasicData ReadUserBasic()
		{
			if(json_ != null) {
				// Returns a UserBasicData whenever the root exists, passing whatever GetJson
				// yields for "user_basic".
				return new UserBasicData(json_.GetJson("user_basic"));
			}
			return null;
		}
		public UserStatusData ReadUserStatus()
		{
			if(json_ != null) {
				// UserStatusData receives the whole root rather than a sub-object, so it reads its
				// keys from the top level of the reply.
				return new UserStatusData(json_);
			}
			return null;
		}
		
		public StaminaRecovery ReadStaminaRecovery()
		{
			if(json_ != null) {
				// Like ReadUserBasic, this builds the object from "recovery_result" without
				// checking whether that key was present.
				return new StaminaRecovery(json_.GetJson("recovery_result"));
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// ギルド
		//-----------------------------------------------------------------
		// データの取得
		public GuildMember[] ReadGuildMembers()
		{
			if(json_ != null) {
				// One GuildMember per "member_list" element, in order; null when the root or the
				// list is missing.
				JsonData[] jsons = json_.GetJsonArray("member_list");
				if( jsons != null ) {
					GuildMember[] datas = new GuildMember[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new GuildMember(jsons[i]);
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// ハント
		//-----------------------------------------------------------------
		// データの取得
		public HuntAreaBonus[] ReadHuntAreaBonus()
		{
			if(json_ != null) {
				// Sizes the loop on the new array, which has the same length as the JSON array it
				// was created from.
				JsonData[] jsons = json_.GetJsonArray("area_bonus_list");
				if( jsons != null ) {
					HuntAreaBonus[] datas = new HuntAreaBonus[jsons.Length];
					for( int i = 0; i < datas.Length; i++ ) {
						datas[i] = new HuntAreaBonus(jsons[i]);
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// ギルド
		//-----------------------------------------------------------------
		// データの取得
		public Guild[] ReadGuilds()
		{
			if(json_ != null) {
				// One Guild per "guild_list" element, in order; null when the root or the list is
				// missing.
				JsonData[] jsons = json_.GetJsonArray("guild_list");
				if( jsons != null ) {
					Guild[] datas = new Guild[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new Guild(jsons[i]);
					}
					return datas;
				}
			}
			return null;
		}

		//-----------------------------------------------------------------
		// ミッション
		//-----------------------------------------------------------------
		// データの取得
		public MissionStatusList[] ReadMissionStatusList()
		{
			if(json_ != null) {
				// One MissionStatusList per element of "mission_status_list"; null when the root
				// or the list is missing.
				JsonData[] jsons = json_.GetJsonArray("mission_status_list");
				if( jsons != null ) {
					MissionStatusList[] datas = new MissionStatusList[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new MissionStatusList(jsons[i]);
					}
					return datas;
				}
			}
			return null;
		}
		
		//-----------------------------------------------------------------
		// ギルドチャット
		//-----------------------------------------------------------------
		// データの取得
		public ChatMessage[] ReadChatMessageList()
		{
			if(json_ != null) {
				// Chat messages are kept in the order the server sends them; null when the root or
				// the list is missing.
				JsonData[] jsons = json_.GetJsonArray("user_chat_message_list");
				if( jsons != null ) {
					ChatMessage[] datas = new ChatMessage[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new ChatMessage(jsons[i]);
					}
					return datas;
				}
			}
			return null;
		}

		//-----------------------------------------------------------------
		// 購入情報
		//-----------------------------------------------------------------
		// データの取得
		public PurchaseData[] ReadPurchaseDatas()
		{
			if(json_ != null) {
				// Each element of "products" becomes one PurchaseData; null when the root or the
				// array is missing.
				JsonData[] jsons = json_.GetJsonArray("products");
				if( jsons != null ) {
					PurchaseData[] datas = new PurchaseData[jsons.Length];
					for( int i = 0; i < jsons.Length; i++ ) {
						datas[i] = new PurchaseData(jsons[i]);
					}
					return datas;
				}
			}
			return null;
		}


		//-----------------------------------------------------------------
		// 引き継ぎ
		//-----------------------------------------------------------------
		public TakeOverCheckData ReadTakeOverCheckData()
		{
			if(json_ != null) {
				// Takes the whole root, because the take-over fields sit at the top level of the
				// reply.
				TakeOverCheckData takeOverCheckData = new TakeOverCheckData(json_);
				return takeOverCheckData;
			}
			return null;
		}
	}
	
	
	//-----------------------------------------------------------------
	// 振込画面係
	//-----------------------------------------------------------------
	public class DeckData {
		/// <summary>
		/// Filled only by the "units" format; stays null when the deck is resolved against owned
		/// units.
		/// </summary>
		public UnitData[] units_;
		/// <summary>
		/// Either the "friend" value from JSON, or, in the cell format, the index of the cell whose
		/// type is 3.
		/// </summary>
		public int friendIndex_;
		public int deckId_;
		public AllInOneUnitData[] allInOneUnits_;
		public int[] abilities_;
		
		// JSON デコード
		public DeckData( JsonData _json ) {
			// Decodes the units format. Null unit elements stay as null slots, and deckId_ is
			// never set by this constructor.
			if( _json != null ) {
				
				// Unit
				JsonData[] unitJsons = _json.GetJsonArray("units");
				if( unitJsons != null ) {
					units_ = new UnitData[unitJsons.Length];
					for( int i = 0; i < unitJsons.Length; i++ ) {
						if(unitJsons[i] != null) {
							units_[i] = new UnitData( unitJsons[i] );
						}
					}
				}
				
				// The friend slot is read as a plain integer from the reply.
				friendIndex_ = _json.GetInt("friend");
				// ability
				abilities_ = _json.GetIntArray("abilities");
			}
		}


		// JSON デコード
		public DeckData( JsonData _json, AllInOneUnitData[] _allUnit ) {
			// Chooses between two formats: the cell format when owned units are supplied,
			// otherwise the plain "units" format. Both formats then read "abilities".
			if( _json != null ) {
				
				// JSON transit のとき
				if(_allUnit != null) {
					// The cell format takes its id from "deck_id"; the units format further down
					// uses "no".
					deckId_ = _json.GetInt("deck_id");
					// A deck in this format has nine cells, so the loop reads the first nine
					// entries of "cells" by index.
					AllInOneUnitData[] allInOneUnits = new AllInOneUnitData[9];
					JsonData[] cells = _json.GetJsonArray("cells");
					for( int i = 0; i < allInOneUnits.Length; i++ ) {
						// Cell type 0 is empty and type 3 is the friend slot; both leave a null
						// unit. Any other type names an owned unit by party id.
						if(cells[i].GetInt("type") == 0 || cells[i].GetInt("type") == 3) {
							allInOneUnits[i] = null;
							if(cells[i].GetInt("type") == 3) {
								// With more than one type-3 cell, the last one wins, because the
								// index is overwritten on each.
								friendIndex_ = i;
							}
						}else{
							// Searches _allUnit for the first non-null unit with this party id.
							// With no match, the cell stays null, the same as an empty cell.
							int unitPartyId = cells[i].GetInt("id");
							for(int j=0; j < _allUnit.Length; j++) {
								if( (_allUnit[j] != null) && (_allUnit[j].partyId_ == unitPartyId) ) {
									allInOneUnits[i] = _allUnit[j];
									break;
								}
							}
						}
					}
					// The cell units are assigned only after all nine cells are resolved.
					allInOneUnits_ = allInOneUnits;
				}else{
					// Unit
					JsonData[] unitJsons = _json.GetJsonArray("units");
					// Same decoding as the one-argument constructor: null entries keep their index
					// as null slots.
					if( unitJsons != null ) {
						units_ = new UnitData[unitJsons.Length];
						for( int i = 0; i < unitJsons.Length; i++ ) {
							if(unitJsons[i] != null) {
								units_[i] = new UnitData( unitJsons[i] );
							}
						}
					}
					
					friendIndex_ = _json.GetInt("friend");
					// In this format, deckId_ comes from "no" rather than "deck_id".
					deckId_ = _json.GetInt("no");
				}
				// ability
				abilities_ = _json.GetIntArray("abilities");
			}
		}
	}
	

	/// <summary>
	/// One owned unit as a battle or party participant. It can be built either from an
	/// AllInOneUnitData or from reply JSON.
	/// </summary>
	public class UnitData {
		public int id_;
		public int unitId_;
		public int lv_;
		public int lvCap_;
		public int exp_;
		public UnitParam.ATTRIBUTE[] color_;
		public int fitmentId_;
		public bool lock_;
		public UnitParam.UnitLog log_;
		public MasterUnitData master_;
		public int currentHp_;
		public int currentMp_;
		public int firstPos_;
		public int currentPos_;
		
		// AllInOneUnitData から変換
		public UnitData(AllInOneUnitData _unit) {
			// Copies an existing unit. Its party id becomes id_ and the master record's id becomes
			// unitId_. currentMp_ and firstPos_ keep their default 0.
			if(_unit != null) {
				id_ = _unit.partyId_;
				// This line reads master_.id_, so the source unit must have its master record set.
				unitId_ = _unit.master_.id_;
				lv_ = _unit.lv_;
				lvCap_ = _unit.lvCap_;
				exp_ = _unit.exp_;
				color_ = _unit.color_;
				fitmentId_ = _unit.fitmentId_;
				lock_ = _unit.lock_;
				log_ = _unit.log_;
				master_ = _unit.master_;
				currentHp_ = _unit.hp_;
				// -1 marks that no current position has been assigned yet; the JSON constructor
				// uses the same value.
				currentPos_ = -1;
			}
		}

		// JSON デコード
		public UnitData( JsonData _json )
		{
			// A null _json leaves every field at its default, including currentPos_ at 0 rather
			// than -1.
			if(_json != null) {
				unitId_			= _json.GetInt("unit_id");					// Unit ID
				fitmentId_		= _json.GetInt("fitment_id");				// Fitment
				lvCap_			= _json.GetInt("lv_cap");					// lv Max
				// Any non-zero "lock" value counts as locked; for example, 0 gives false while 1
				// or 2 give true.
				lock_			= (_json.GetInt("lock") == 0) ? false : true;// lock
				color_			= MasterUnitData.ReadColor( _json.GetInt("color") );// 配色（カラーリング）
				// 以下はユーザーデータ
				id_				= _json.GetInt("id");				// ID
				lv_				= _json.GetInt("lv");				// level
				exp_			= _json.GetInt("exp");				// 経験値

				// The log is built even when "log" is absent, from whatever GetJson yields.
				log_ = new UnitParam.UnitLog(_json.GetJson("log"));

				// master
				JsonData master = _json.GetJson("master");
				if( master != null ) {
					master_ = new MasterUnitData(master,false);
				}
				
				// Battle state is optional. Without "current", hp, mp and the first position stay
				// 0.
				JsonData current = _json.GetJson("current");
				if( current != null ) {
					currentHp_ = current.GetInt("hp");
					currentMp_ = current.GetInt("mp");
					firstPos_ = current.GetInt("position");
				}
				
				// Set after the optional battle state so that every decoded unit starts with no
				// current position.
				currentPos_ = -1;
			}
		}
	}
	
	/// <summary>
	/// The take-over check reply: the user name and leader details read from the top level of the
	/// reply.
	/// </summary>
	public class TakeOverCheckData
	{
		public string user_name_;
		public int leader_unit_id_;
		public int leader_level_;
		public string leader_image_id_;
		public int mercenary_level_;
		public TakeOverCheckData(JsonData _json) {
			user_name_ = _json.GetString("user_name");
			leader_unit_id_ = _json.GetInt("leader_unit_id");
			leader_level_ = _json.GetInt("leader_level");
			leader_image_id_ = _json.GetString("leader_image_id");
			mercenary_level_ = _json.GetInt("mercenary_level");
		}
	}

	// 	フレンド出撃専用クラス
	public class FriendlyTroops {
		/// <summary>
		/// A friend's unit taking part in a battle. Its fields mirror UnitData so it can be handled
		/// alongside the player's own units.
		/// </summary>
		public int userId_;
		public string userName_;
		public int unitId_;
		public int lv_;
		public int fitmentId_;
		public bool friendFlag_;
		public UnitParam.UnitLog log_;
		public int userLv_;
		public MasterUnitData master_;
		public int currentHp_;
		public int currentMp_;
		public int firstPos_;
		public int currentPos_;
		
		// フレンド登録データから変換
		//flagがtrueだとFriendData.friendListの取得データ(lvでパース)、falseはFriendData.ReadFriendsの取得データ(unit_levelでパース)
		public FriendlyTroops(JsonData _json, bool _flag) {
			// Decodes one of two formats. Both give full MP, 100, and start with currentPos_ -1.
			// Only the flag-true format fills master_.
			if(_json != null) {
				// The flag-true branch reads snake_case keys and the nested "master" and "current"
				// objects directly.
				if(_flag) {
					userId_			= _json.GetInt("user_id");
					unitId_			= _json.GetInt("unit_id");
					userName_		= _json.GetString("user_name");
					lv_				= _json.GetInt("lv");
					fitmentId_		= _json.GetInt("fitment_id");
					// Only a "friend_flag" of exactly 1 counts as a friend; any other value gives
					// false.
					friendFlag_		= (_json.GetInt("friend_flag") == 1)? true : false;

					JsonData master = _json.GetJson("master");
					if( master != null ) {
						master_ = new MasterUnitData(master,false);
					}

					JsonData current = _json.GetJson("current");
					if( current != null ) {
						currentHp_ = current.GetInt("hp");
						// MP全快
						currentMp_ = 100;
						// MP is set to 100 only when "current" is present; without it, hp, mp and
						// position all stay 0.
						firstPos_ = current.GetInt("position");
					}
					
					currentPos_ = -1;
				}else{
					// The other format is decoded through the one-argument FriendData constructor,
					// which reads camelCase keys. Its hp_ and position_ become the battle start
					// values.
					FriendData item = new FriendData(_json);
					userId_ = item.userId_;
					unitId_ = item.unitId_;
					userName_ = item.userName_;
					lv_ = item.lv_;
					fitmentId_ = item.fitmentId_;
					friendFlag_ = item.friendFlag_;
					
					firstPos_ = item.position_;
					currentHp_ = item.hp_;
					// MP is always full here, whether or not the entry carried any battle state.
					currentMp_ = 100;					
					currentPos_ = -1;
				}
			}
		}
	}
	


	//-----------------------------------------------------------------
	// フレンド登録
	//-----------------------------------------------------------------
	public class FriendData {
		/// <summary>
		/// Several constructors decode different reply formats into these same fields. Which keys
		/// fill them depends on the constructor used.
		/// </summary>
		public int userId_;
		public string userName_;
		public int userLv_;
		public int guildId_;
		public string guildName_;
		public int unitId_;
		public int lv_;
		public int lvCap_;
		public UnitParam.ATTRIBUTE[] color_;
		public int fitmentId_;
		public int position_;
		public bool friendFlag_;
		
		/// <summary>
		/// Converted by CommonUtility.UnixToDate from "login_time" or "last_access", depending on
		/// the format.
		/// </summary>
		public System.DateTime loginTime_;
		public System.DateTime requestTime_; // フレンドのみ実装
		
		/// <summary>
		/// Built by AllInOneUnitData.Parse from this object, as the last step of each decoding
		/// constructor.
		/// </summary>
		public AllInOneUnitData unit_;
		public MasterUnitData master_;
		public int hp_;

		/// <summary>
		/// Read inside a try/catch. If reading it throws, the field keeps its earlier value: null,
		/// or the value copied from an existing FriendData.
		/// </summary>
		public string searchKey_;
		public int friend_point_;

		// JSON デコード
		public FriendData( JsonData _json )
		{
			// camelCase format with a nested "master" object. lvCap_, color_ and requestTime_ are
			// not set here.
			if(_json != null) {
				userId_			= _json.GetInt("userId");					// ユーザーID
				userName_		= _json.GetString("userName");				// ユーザー名

				userLv_			= _json.GetInt("userLv");					// ユーザーLv
				guildId_		= _json.GetInt("guildId");					// ギルドID
				guildName_		= _json.GetString("guildName");				// ギルド名

				unitId_			= _json.GetInt("unitId");					// マスターのUnitID
				lv_				= _json.GetInt("lv");						// パーティに入っているもののレベル
				fitmentId_		= _json.GetInt("fitmentId");				// マスターのFitmentID
				position_		= _json.GetInt("position");					// UnitのPosition情報
				friendFlag_		= _json.GetBool("friendFlag");				// href linkにさせるかどうか

				// Unix time from the reply, converted by CommonUtility.UnixToDate.
				loginTime_		= CommonUtility.UnixToDate( _json.GetLong("login_time") );	// 最終ログイン時刻

				// master
				JsonData master = _json.GetJson("master");
				// Only this step and the assignments above feed AllInOneUnitData.Parse. Parse runs
				// last so that every field set above, hp_ included, is already filled when this
				// object is handed over.
				if( master != null ) {
					master_ = new MasterUnitData(master,false);
				}
				// Unit情報
				hp_				= _json.GetInt("hp");		// hpのみJSON周りで持ち体制（UnitをAllInOneUnitDatに変換する時に入る）
				
				// fitmentIdから変換
				unit_ = AllInOneUnitData.Parse(this);
			}
		}

		/// <summary>
		/// Starts from a copy of _data, then lets _json overwrite the copied fields. With a null
		/// _json, the result is a copy that keeps _data's unit_. With a null _data, it is a plain
		/// decode of _json.
		/// </summary>
		public FriendData( JsonData _json, FriendData _data )
		{
			// position_, hp_, friendFlag_, color_ and requestTime_ are not copied from _data.
			if(_data != null) {
				userId_			= _data.userId_;
				userName_		= _data.userName_;
				userLv_			= _data.userLv_;
				guildId_		= _data.guildId_;
				guildName_		= _data.guildName_;
				
				unitId_			= _data.unitId_;
				lv_				= _data.lv_;
				lvCap_			= _data.lvCap_;
				fitmentId_		= _data.fitmentId_;
				
				loginTime_		= _data.loginTime_;
				
				// unit
				unit_			= _data.unit_;
				master_			= _data.master_;

				searchKey_		= _data.searchKey_;
			}
			// Snake_case detail format. It is the only decoding constructor here that reads lvCap_
			// ("unit_level_cap") and color_.
			if(_json != null) {
				userId_			= _json.GetInt("id");					// ユーザーID
				userName_		= _json.GetString("user_name");				// ユーザー名
				
				userLv_			= _json.GetInt("mercenary_level");					// ユーザーLv
				guildId_		= _json.GetInt("guild_id");					// ギルドID
				guildName_		= _json.GetString("guild_name");				// ギルド名
				
				unitId_			= _json.GetInt("unit_id");					// マスターのUnitID
				lv_				= _json.GetInt("unit_level");						// パーティに入っているもののレベル
				lvCap_			= _json.GetInt("unit_level_cap");
				color_			= MasterUnitData.ReadColor( _json.GetInt("color") );// 配色（カラーリング）
				fitmentId_		= _json.GetInt("fitment_id");				// マスターのFitmentID
				friendFlag_		= _json.GetBool("friendFlag");				// href linkにさせるかどうか
				
				loginTime_		= CommonUtility.UnixToDate( _json.GetLong("last_access") );	// 最終ログイン時刻

				// The catch is empty, so a failure here leaves searchKey_ as copied from _data
				// instead of aborting the decode.
				try {
					searchKey_		= _json.GetString("search_key");
				}
				catch {
				}

				// master
				JsonData master = _json.GetJson("master");
				if( master != null ) {
					master_ = new MasterUnitData(master,false);
				}
				// Unit情報
				hp_				= _json.GetInt("hp");		// hpのみJSON周りで持ち体制（UnitをAllInOneUnitDatに変換する時に入る）
				
				// fitmentIdから変換
				unit_ = AllInOneUnitData.Parse(this);
			}
		}

		//flagがtrueだとFriendData.ReadFriendsの取得データ(unit_levelでパース)、falseはFriendDataのfhiendListの取得データ(lvでパース)
		public FriendData( JsonData _json, bool _flag )
		{
			// データ格納
			if(_flag) {
				// The flag-true format, used by ReadFriends and ReadFriend. A null _json leaves
				// all fields at their defaults in either branch.
				if(_json != null) {
					userId_			= _json.GetInt("id");					// ユーザーID
					userName_		= _json.GetString("user_name");				// ユーザー名
					userLv_			= _json.GetInt("mercenary_level");					// ユーザーLv
					guildId_		= _json.GetInt("guild_id");					// ギルドID
					guildName_		= _json.GetString("guildName");				// ギルド名
					
					unitId_			= _json.GetInt("unit_id");					// マスターのUnitID
					lv_				= _json.GetInt("unit_level");						// パーティに入っているもののレベル
					fitmentId_		= _json.GetInt("fitment_id");				// マスターのFitmentID
					position_		= _json.GetInt("position");					// UnitのPosition情報
					// Forced to true rather than read from the reply.
					friendFlag_		= true;		// href linkにさせるかどうか
					
					loginTime_		= CommonUtility.UnixToDate( _json.GetLong("last_access") );	// 最終ログイン時刻
					// Only this format records the request time.
					requestTime_ = CommonUtility.UnixToDate( _json.GetLong("request_date") );	// フレンド申請時刻

					try {
						searchKey_	= _json.GetString("search_key");
					}
					catch {
					}

					// Only this format reads a friend point value.
					friend_point_ = _json.GetInt("friend_point");

					TraceLogUtility.Log(">>>>>>>>>>>>>>>> friend_point="+ friend_point_);

					// Looks the unit up in the local master table instead of a nested "master"
					// object. If unitId_ is not in the table, master_ stays null.
					System.Collections.Generic.Dictionary<int,MasterUnitData> units = MasterUnitData.Load();
					if(units.ContainsKey(unitId_)){ master_ = units[unitId_]; }
					hp_				= _json.GetInt("hp");		// hpのみJSON周りで持ち体制（UnitをAllInOneUnitDatに変換する時に入る）
					
					// fitmentIdから変換
					unit_ = AllInOneUnitData.Parse(this);
				}
			}else{
				// The camelCase format. It is the same as the one-argument constructor except that
				// the fitment id comes from "fitment_id".
				if(_json != null) {
					userId_			= _json.GetInt("userId");					// ユーザーID
					userName_		= _json.GetString("userName");				// ユーザー名
					
					userLv_			= _json.GetInt("userLv");					// ユーザーLv
					guildId_		= _json.GetInt("guildId");					// ギルドID
					guildName_		= _json.GetString("guildName");				// ギルド名
					
					unitId_			= _json.GetInt("unitId");					// マスターのUnitID
					lv_				= _json.GetInt("lv");						// パーティに入っているもののレベル
					fitmentId_		= _json.GetInt("fitment_id");				// マスターのFitmentID
					position_		= _json.GetInt("position");					// UnitのPosition情報
					friendFlag_		= _json.GetBool("friendFlag");				// href linkにさせるかどうか
					
					loginTime_		= CommonUtility.UnixToDate( _json.GetLong("login_time") );	// 最終ログイン時刻

					try {
						searchKey_	= _json.GetString("search_key");
					}
					catch {
					}

					// master
					JsonData master = _json.GetJson("master");
					if( master != null ) {
						master_ = new MasterUnitData(master,false);
					}
					// Unit情報
					hp_				= _json.GetInt("hp");		// hpのみJSON周りで持ち体制（UnitをAllInOneUnitDatに変換する時に入る）
					
					// fitmentIdから変換
					unit_ = AllInOneUnitData.Parse(this);
				}
			}
		}
	}
	
	//-----------------------------------------------------------------
	// アビリティ
	//-----------------------------------------------------------------
	public class AbilityData {
		/// <summary>
		/// One owned party ability. Its status_ and lock_ are normalised from whichever key set the
		/// reply uses.
		/// </summary>
		public int abilityId_;
		public int status_;
		public bool lock_;
		public MasterPartyAbilityData master_;
		
		// JSON デコード
		public AbilityData( JsonData _json ) {
			// データ格納
			abilityId_		= _json.GetInt("abilityId");	// アビリティID
			// The one-argument form copies "status" as it is; the two-argument form derives it
			// from "lost".
			status_			= _json.GetInt("status");		// status
			lock_			= _json.GetBool("lock");
			// master
			JsonData master = _json.GetJson("master");
			if( master != null ) {
				master_ = new MasterPartyAbilityData(master,false);
			}
		}
		public AbilityData( JsonData _json, bool _flag ) {
			// データ格納
			abilityId_		= _json.GetInt("id");	// アビリティID
			// A lost ability maps to status 2, and any other "lost" value maps to 1. For example,
			// lost 1 gives 2, and lost 0 gives 1.
			status_			= _json.GetInt("lost") == 1 ? 2 : 1;		// status
			// Only a "protect" value of exactly 1 locks the ability.
			lock_			= (_json.GetInt("protect") == 1) ? true : false;
			// master
			JsonData master = _json.GetJson("master");
			if( master != null ) {
				master_ = new MasterPartyAbilityData(master,false);
			}
		}
	}

	//-----------------------------------------------------------------
	// 素材
	//-----------------------------------------------------------------
	public class MaterialData {
		/// <summary>
		/// One material stack. The key set it is read from depends on the constructor and the flag.
		/// </summary>
		public int id_;
		public int volume_;
		public int sellVolume_;
		public int stockVolume_;
		public bool lock_;

		// JSON デコード
		public MaterialData(JsonData _json)
		{
			// The one-argument form always uses the materialId/volume/lock key set.
			id_				= _json.GetInt("materialId");
			volume_			= _json.GetInt("volume");
			sellVolume_		= _json.GetInt("sell_volume");		// いらない
			stockVolume_	= _json.GetInt("stock_volume");		// いらない
			lock_			= _json.GetBool("lock");
		}
		public MaterialData(JsonData _json, bool _flag)
		{
			// Flag true reads id/num/flag, and only a "flag" of 1 means locked. Flag false reads
			// materialId/volume/lock. The sell and stock amounts are read the same way in both.
			if(_flag) {
				id_				= _json.GetInt("id");
				volume_			= _json.GetInt("num");
				lock_			= (_json.GetInt("flag") == 1) ? true : false;
			}else{
				id_				= _json.GetInt("materialId");
				volume_			= _json.GetInt("volume");
				lock_			= _json.GetBool("lock");
			}
			sellVolume_		= _json.GetInt("sell_volume");		// いらない
			stockVolume_	= _json.GetInt("stock_volume");		// いらない
		}
	}

	//-----------------------------------------------------------------
	// 拠点設備
	//-----------------------------------------------------------------
	public class FitmentData {
		/// <summary>
		/// One fitment entry. As with MaterialData, two key sets map onto the same fields.
		/// </summary>
		public int id_;
		public int volume_;
		public bool open_;
		public bool eatFlg_;
		public bool lock_;
		public int makeFlag_;
			
		// JSON デコード
		public FitmentData( JsonData _json )
		{
			// The one-argument form reads the fitmentId/volume/lock key set.
			id_ = _json.GetInt("fitmentId");
			volume_ = _json.GetInt("volume");
			open_ = _json.GetBool("open");
			eatFlg_ = _json.GetBool("eat_flg");
			lock_ = _json.GetBool("lock");
			makeFlag_ = _json.GetInt("make_flag");
		}

		// 購入したものを返す
		public FitmentData( JsonData _json, bool _flag )
		{
			// Flag true reads purchase results via id/num/flag, and only a "flag" of 1 locks. Both
			// branches then read open, eat_flg and make_flag the same way.
			if(_flag) {
				id_ = _json.GetInt("id");
				volume_ = _json.GetInt("num");
				lock_ = (_json.GetInt("flag") == 1) ? true : false;
			}else{
				id_ = _json.GetInt("fitmentId");
				volume_ = _json.GetInt("volume");
				lock_ = _json.GetBool("lock");
			}
			open_ = _json.GetBool("open");
			eatFlg_ = _json.GetBool("eat_flg");
			makeFlag_ = _json.GetInt("make_flag");
		}
	}
	
	//-----------------------------------------------------------------
	// ハンティング
	//-----------------------------------------------------------------
	public class HuntingStageData {
		/// <summary>
		/// An id and status pair decoded from one entry.
		/// </summary>
		public int id_;
		public int status_;

		public HuntingStageData( JsonData _json )
		{
			id_ = _json.GetInt("id");
			status_ = _json.GetInt("status");
		}
	};

	/// <summary>
	/// Same two-field shape as HuntingStageData.
	/// </summary>
	public class HuntingAreaData {
		public int id_;
		public int status_;
		
		public HuntingAreaData( JsonData _json )
		{
			id_ = _json.GetInt("id");
			status_ = _json.GetInt("status");
		}
	};
	
	
	//-----------------------------------------------------------------
	// プレゼント
	//-----------------------------------------------------------------
	public partial class PresentData
	{
		/// <summary>
		/// One present as shown in a list. Its time values are kept as ready-to-show strings, and
		/// dateTime_limit_ holds the deadline for comparisons.
		/// </summary>
		public int id_;
		public int fromType_;
		public RewardData reward_;
		public UnitParam.ATTRIBUTE[] color_;
		public string message_;
		public string time_get_;
		public string time_limit_;
		public string time_output_;
		public DateTime dateTime_limit_;
		public int outputType_;
		
		public PresentData(JsonData _json) {
			// Only "present_id" is used as the id; the reward's own id is decoded by RewardData.
			id_ = _json.GetInt("present_id");
			fromType_ = _json.GetInt("from_type");
			long time_get_num = _json.GetLong("time_get");
			// A zero timestamp means the time is absent. The display string then stays null
			// instead of showing the Unix epoch.
			if(time_get_num != 0) {
				DateTime item_get_time = CommonUtility.UnixToDate(time_get_num);
				time_get_ = "(" + item_get_time.ToString("yyyy/M/d/ HH:mm") + ")";
			}
			// With no limit, dateTime_limit_ keeps its default DateTime value, so callers cannot
			// tell "no limit" from the earliest possible date by that field alone.
			long time_limit_num = _json.GetLong("time_limit");
			if(time_limit_num != 0) {
				DateTime item_limit_time = CommonUtility.UnixToDate(time_limit_num);
				dateTime_limit_ = item_limit_time;
				time_limit_ = "受取期限" + item_limit_time.ToString("yyyy/M/d/ HH:mm");
			}
			// The output time string is wrapped in the bracketed markers shown, around the
			// formatted date.
			long time_output_num = _json.GetLong("time_output");
			if(time_output_num != 0) {
				DateTime time_output = CommonUtility.UnixToDate(time_output_num);
				time_output_ = "受取日時[dc9d83]" + time_output.ToString("yyyy/M/d/ HH:mm") + "[-]";
			}
			// The colour code is converted into an attribute array by MasterUnitData.ReadColor.
			color_ = MasterUnitData.ReadColor( _json.GetInt("color") );// 配色（カラーリング）
			// RewardData is given the whole present object, so its keys sit at the same level as
			// "present_id".
			reward_ = new RewardData(_json);
			message_ = _json.GetString("message");
			outputType_ = _json.GetInt("outputType");
		}
		
		//-----------------------------------------------------------------
		// Jsonを作る
		//-----------------------------------------------------------------
		public string ToJsonText() {
			// Produces only the comma-separated name:value members, with no enclosing braces. For
			// example, a present with id 5 starts with "presentId":5, and the caller must add the
			// braces. Null display strings concatenate as empty, so an absent time becomes "".
			string json = string.Empty;
			json += "\"presentId\":" + id_ + ",";
			json += "\"type\":" + (int)reward_.type_ + ",";
			json += "\"id\":" + reward_.id_ + ",";
			json += "\"volume\":" + reward_.volume_ + ",";
			// The colour is always written as 0, whatever color_ holds.
			json	+= "\"color\":0,";
			// Message and time strings are inserted between quote characters exactly as stored.
			json += "\"message\":\"" + message_ + "\",";
			json += "\"time_get_str\":\"" + time_get_ + "\",";
			json += "\"time_limit_str\":\"" + time_limit_ + "\",";
			json += "\"time_output_str\":\"" + time_output_ + "\",";
			json += "\"outputType\":" + outputType_;
			return json;
		}
	}
	
	//-----------------------------------------------------------------
	// notice
	//-----------------------------------------------------------------
	public class NoticeData {
		/// <summary>
		/// One notice entry. Its dates come from Unix time values, and orderNum_ gives the display
		/// order.
		/// </summary>
		public int id_;
		public int type_; // 1:デバック, 2:急ぎ, 3:お知らせ
		public DateTime created_;
		public DateTime available_start_;
		public DateTime available_end_;
		public int info_flag_; // 情報ありかどうか
		public int icon_type_; // これは使わないみたい
		public string title_;
		public int body_type_; // 本文のタイプ
		public string body_;
		public int orderNum_; //表示順序
		
		// JSON デコード
		public NoticeData( JsonData _json ) {
			// A null _json leaves every field at its default, including DateTime defaults for the
			// three dates.
			if(_json != null) {
				id_					= _json.GetInt("id");					// ID
				type_				= _json.GetInt("type");					// タイプ
				// Each date is converted by CommonUtility.UnixToDate from the matching Unix value
				// in the reply.
				created_			= CommonUtility.UnixToDate( _json.GetLong("created") );			// 作成日
				available_start_	= CommonUtility.UnixToDate( _json.GetLong("available_start") );			// 表示開始日
				available_end_		= CommonUtility.UnixToDate( _json.GetLong("available_end") );			// 表示終了日
				info_flag_			= _json.GetInt("info_flag");			// info_flag
				icon_type_			= _json.GetInt("icon_type");			// アイコンタイプ
				title_				= _json.GetString("title");				// タイトル
				body_type_			= _json.GetInt("body_type");			// 本文タイプ
				body_				= _json.GetString("body");				// 本文
				orderNum_			= _json.GetInt("order_num");				// 表示順序
			}
		}
	};
}
