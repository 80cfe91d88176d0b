/*
 * Shows the member list of the player's own guild and lets the player send a friend request to a
 * member. Switching to Top mode fills the guild name label and starts a coroutine that fetches the
 * members, adds one row per member under objListParent_, re-lays out the grid and then shows
 * menuTop_. Clicking a row loads the unit option and unit assets and opens a unit info window for
 * that member. The window's friend button opens a confirmation dialog, and its positive answer,
 * delivered to OnClickDialog, sends the request. Both requests use scene_.isConnect_ as a busy
 * flag: they are refused while it is set, set it before calling the API and clear it in the
 * callback.
 */
using UnityEngine;
using System.Collections;
using API;
using GuildData;
using Dialog;	// DialogCallbackListener, DialogItem, DialogManager

public class CmpGuildSceneMemberList : MonoBehaviour, DialogCallbackListener
{
	public enum MenuType
	{
		None,
		Top,
	}
	/// <summary>
	/// Written after the switch, so while the Top case runs it still holds the previous mode.
	/// </summary>
	public MenuType menuType_ { get; private set; }
	
	public CmpGuildScene scene_;
	public GameObject menuTop_;
	
	public GameObject objListParent_;
	public UIGrid gridMemberList_;
	public UILabel labelGuildName_;
	
	/// <summary>
	/// Rows from each successful member response are appended here; ClearMemberItems destroys them
	/// and empties the list.
	/// </summary>
	private System.Collections.Generic.List<GameObject> memberItems_ = new System.Collections.Generic.List<GameObject>();

	public GameObject prefabUnitInfoWindow_;
	
	private DialogItem dialogItem_;
	
	/// <summary>
	/// Member id stored by OnClickFriendRequest; _ConnectionRequestFriend reads this field rather
	/// than a parameter, so a retry sends to the same member.
	/// </summary>
	private int sendRequestFriendId_;
	
	//------------------------------------------------
	// Use this for initialization
	//------------------------------------------------
	private void Awake()
	{
		SetMenuType(MenuType.None);
	}

	//------------------------------------------------
	// Use this for initialization
	//------------------------------------------------
	private void Start()
	{

	}

	//------------------------------------------------
	// Update is called once per frame
	//------------------------------------------------
	private void Update()
	{
		
	}
	
	private void OnDestroy()
	{
		scene_ = null;
		menuTop_ = null;
		objListParent_ = null;
		labelGuildName_ = null;
		gridMemberList_ = null;

		prefabUnitInfoWindow_ = null;
		dialogItem_ = null;

		// ClearMemberItems checks for a null list, so setting the list to null afterwards keeps
		// later calls harmless.
		ClearMemberItems();
		memberItems_ = null;
	}

	public void SetMenuType(MenuType _setMenuType)
	{
		// menuTop_ is hidden in every mode here; for Top it is only shown by
		// _ConnectionGetMemberList once a response arrives.
		menuTop_.SetActive(false);
		switch(_setMenuType)
		{
		case MenuType.None:
			break;
		case MenuType.Top:
			menuTop_.SetActive(false);

			// The label is filled from the scene before the request, so the name shows even if the
			// request fails.
			labelGuildName_.text = scene_.GetGuildName();

			ConnectionGetMemberList();
			break;
		}
		menuType_ = _setMenuType;
	}
	
	private void ConnectionGetMemberList()
	{
		// While scene_.isConnect_ is set the call is dropped, not queued.
		if(scene_.isConnect_)
			return;

		StartCoroutine(_ConnectionGetMemberList());
	}
	private IEnumerator _ConnectionGetMemberList()
	{
		TraceLogUtility.Log("ConnectionGetMemberList : start");

		int guildId = scene_.GetGuildId();

		TraceLogUtility.Log("guildId : " + guildId);

		scene_.ShowLoadingDialog();

		bool res = false;
		// Set before the API call and cleared in both callback branches; the retry closure below
		// can start a new request only because the flag is cleared first.
		scene_.isConnect_ = true;

		Connector.APICallback apiCallback = delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog(null);

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionGetMemberList : success");

				res = true;
				scene_.isConnect_ = false;

				GuildMember[] members = _res.ReadGuildMembers();
				if(members != null)
				{
					for(int i=0; i < members.Length; i++)
					{
						// Each row is created at the origin and then reparented; local position
						// and scale are reset so that UIGrid.Reposition alone decides the layout.
						GameObject instance_row = (GameObject)Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpGuildMemberItem.PrefabPath), Vector3.zero, Quaternion.identity);
						instance_row.transform.parent =  objListParent_.transform;
						instance_row.transform.localPosition = Vector3.zero;
						instance_row.transform.localScale = new Vector3(1, 1, 1);
						
						// The count is read before Add, so with 3 rows already present the new row
						// is named MemberItem_3.
						instance_row.transform.name = "MemberItem_" + memberItems_.Count;
						CmpGuildMemberItem _cmpItem = instance_row.GetComponent<CmpGuildMemberItem>();
						if(_cmpItem)
						{
							_cmpItem.SetData(members[i]);
							_cmpItem.clickDeleaget_ = OnItemClick;
						}
						memberItems_.Add(instance_row);
					}

					gridMemberList_.Reposition();
				}
			}
			else
			{
				TraceLogUtility.Log("ConnectionGetMemberList : error");

				res = true;
				scene_.isConnect_ = false;
				
				int err_code = 0;
				if(_res.resultInfo_ != null)
				{
					err_code = _res.resultInfo_.err_code_;
				}
				
				// A guild that was already disbanded restarts the guild scene instead of offering
				// a retry.
				if(err_code == (int)ErrorCode.ERR_GUILD_ALREADY_BREAKUP)
				{
					scene_.ReStartGuildScene();
				}
				else
				{
					Connector.RetryCommand retryCommand = delegate(DialogButtonType _type)
					{
						if(_type == DialogButtonType.Positive)
						{
							ConnectionGetMemberList();
						}
					};
					Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), retryCommand, false);
				}
			}
		};
		
		Singleton<Connector>.instance.GetGuildMemberList(apiCallback, guildId);
		
		// Polls once per frame until the callback sets res; both branches set it, so menuTop_ is
		// shown after an error as well as after success.
		while (res == false)
		{
			yield return 0;
		}
		
		menuTop_.SetActive(true);
	}
	
	public void ClearMemberItems()
	{
		if(memberItems_ != null)
		{
			foreach(GameObject item in memberItems_) 
			{
				Destroy(item); 
			}
			memberItems_.Clear();
		}
	}
	
	// 2016.7.28
	public void OnItemClick(GuildMember _cmpItem)
	{
		CreateMemberDetail(_cmpItem);
	}

	// ---------------------------------------------
	// 選択されたメンバーの詳細情報を表示する
	// ---------------------------------------------
	private void CreateMemberDetail(GuildMember _cmpItem)
	{
		StartCoroutine(_CreateMemberDetail(_cmpItem));
	}

	private IEnumerator _CreateMemberDetail(GuildMember _cmpItem)
	{
		// For a null member the coroutine only yields once and ends.
		if(_cmpItem != null)
		{
			UnitOptionAsset unitOptionAsset_ = null;
			bool loadUnitOption = false;
			UnitOptionAsset.Callback unitOptionCallback = delegate(UnitOptionAsset _data) {
				unitOptionAsset_ = _data;
				loadUnitOption = true;
			};
			UnitOptionAsset.Load(unitOptionCallback, true);
			// Waits each frame for the option asset callback; if the asset comes back null, no
			// window is opened.
			while(loadUnitOption == false)
			{
				yield return 0;
			}
			if(unitOptionAsset_ != null)
			{
				// ユニットマスターを取得
				System.Collections.Generic.Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();
				
				// Dictionary indexer: unitId_ must exist in the unit master, or a
				// KeyNotFoundException ends the coroutine here.
				MasterUnitData unit = unitMasterList[_cmpItem.unitId_];
				
				// ユニットのリソース名を取得.
				string name = unit.imgName_;
				
				bool loadUnitAsset = false;
				UnitAsset.Callback unitAssetCallback = delegate(UnitAsset _data)
				{
					if(_data != null)
					{
						_data.ReadFrontSprite();
					}
					loadUnitAsset = true;

					// The window is built inside the asset callback as a child of
					// scene_.parentDialog_; its friend button routes the member to
					// OnClickFriendRequest, and its close delegate destroys the window.
					GameObject window = NGUITools.AddChild(scene_.parentDialog_, prefabUnitInfoWindow_);
					CmpUnitInfoWindow instance = window.GetComponent<CmpUnitInfoWindow>();
					instance.SetData(unit, _data.GetFrontSprite(), unitOptionAsset_.GetUnitKoma(unit.rarity_), unitOptionAsset_.GetIcon(unit.unitType_), _cmpItem);
					instance.clickDeleaget_ = OnClickFriendRequest;
					instance.delegate_ = delegate()
					{
						Destroy(window);
					};
				};
				UnitAsset.Load(name, unitAssetCallback);
				
				while(loadUnitAsset == false)
				{
					yield return 0;
				}
			}
		}
		yield return 0;
	}

	// 2016.7.28
	public void OnClickFriendRequest(GuildMember _cmpItem)
	{
		string name = _cmpItem.userName_;
		// A missing name is shown as empty text in the confirmation message.
		if(name == null){ name = string.Empty; }

		if (_cmpItem.id_ != null)
		{
			sendRequestFriendId_ = _cmpItem.id_;

			// This component is the dialog's listener, so the positive button comes back through
			// OnClickDialog, which compares the clicked id with dialogItem_.
			dialogItem_ = DialogManager.CreateDialog("フレンド申請", string.Empty, (name + "さんに申請を送ります。\nよろしいですか?"), "いいえ", "はい", true, this, false, scene_.parentDialogSabs_.transform);
			dialogItem_.Show();
		}
	}

	private void ConnectionRequestFriend()
	{
		if(scene_.isConnect_)
			return;
		
		StartCoroutine(_ConnectionRequestFriend());
	}	
	private IEnumerator _ConnectionRequestFriend()
	{
		TraceLogUtility.Log("ConnectionRequestFriend : start");

		scene_.ShowLoadingDialog();

		bool res = false;
		scene_.isConnect_ = true;

		Connector.APICallback apiCallback = delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog(null);

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionRequestFriend : success");

				res = true;
				scene_.isConnect_ = false;

				// The confirmation dialog stays until the result arrives and is dismissed here;
				// the error branch dismisses it too.
				dialogItem_.Dismiss();
				DialogItem d = DialogManager.CreateDialog("フレンド申請", string.Empty, ("このプレイヤーにフレンド申請を送りました"), null, "OK", true, this, false, scene_.parentDialogSabs_.transform);
				d.Show();
			}
			else
			{
				TraceLogUtility.Log("ConnectionRequestFriend : error");

				res = true;
				scene_.isConnect_ = false;
				
				int err_code = 0;
				if(_res.resultInfo_ != null)
				{
					err_code = _res.resultInfo_.err_code_;
				}

				dialogItem_.Dismiss();
				// Two known errors, already friends and request already sent, get a message dialog
				// with no retry; any other error goes through LaunchError with a retry.
				if(err_code == (int)ErrorCode.ERR_FRIEND_ALREDY_FRIEND)
				{
					DialogItem d = DialogManager.CreateDialog("フレンド申請", string.Empty, ("このプレイヤーはすでにフレンドに\nなっています。"), null, "OK", true, this, false, scene_.parentDialogSabs_.transform);
					d.Show();
				}
				else if(err_code == (int)ErrorCode.ERR_FRIEND_REQUEST_ALREDY_EXIST)
				{
					DialogItem d = DialogManager.CreateDialog("フレンド申請", string.Empty, ("このプレイヤーはすでに\nフレンド申請を送信しています。"), null, "OK", true, this, false, scene_.parentDialogSabs_.transform);
					d.Show();
				}
				else
				{
					Connector.RetryCommand retryCommand = delegate(DialogButtonType _type)
					{
						if(_type == DialogButtonType.Positive)
						{
							ConnectionRequestFriend();
						}
					};
					Singleton<Connector>.instance.LaunchError(_res, scene_.parentDialogSabs_, retryCommand, false);
				}
			}
		};
		
		Singleton<Connector>.instance.RequestFriend(apiCallback, sendRequestFriendId_);
		
		while (res == false)
		{
			yield return 0;
		}
	}

	
	/// <summary>
	/// Only a positive click on the dialog whose id matches dialogItem_ starts the request and
	/// returns false; every other click returns true. The request callback dismisses dialogItem_
	/// itself.
	/// </summary>
	public bool OnClickDialog(int _id, DialogButtonType _type)
	{
		if(_type == DialogButtonType.Positive)
		{
			if(dialogItem_ == null)
				return true;

			if(dialogItem_.id_ == _id)
			{
				ConnectionRequestFriend();
				return false;
			}
		}
		
		return true;
	}
	
	public void OnDismissDialog(int _id)
	{
		
	}
	
	public void OnClickButton()
	{
		
	}
}
