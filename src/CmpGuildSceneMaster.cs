/*
 * Runs the guild master's management screen, which switches between a top menu, a member list for
 * removing a member or handing over the master role, and a join-management list of received join
 * requests and sent invites. Changing the menu toggles the panels, sets the scene title and, where
 * needed, starts a coroutine. The coroutine shows the shared loading dialog, calls Connector and
 * yields each frame until the response callback sets a local flag. The scene's isConnect_ flag is
 * shared state: the connection methods and button handlers return early while it is set, and each
 * response callback clears it. Rows are built from one prefab into a UIGrid and kept in lists so
 * they can be destroyed before a list is rebuilt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using API;

/// <summary>
/// Implements the dialog listener so that the friend-request dialogs created here report their
/// button clicks to OnClickDialog.
/// </summary>
public class CmpGuildSceneMaster : MonoBehaviour, Dialog.DialogCallbackListener
{

	/// <summary>
	/// None shows no panel. Eliminate and ChangeMaster share the member-selection panel and differ
	/// only in which window OnItemClick opens.
	/// </summary>
	public enum MenuType
	{
		None,
		Top,
		Eliminate,
		ChangeMaster,
		JoinedManage,
	}

	/// <summary>
	/// Selects which list the join-management panel shows: received join requests or invites this
	/// guild has sent.
	/// </summary>
	public enum JoinedManageType
	{
		ManageRequest,
		ManageInvite,
	}

	/// <summary>
	/// Only SetMenuType assigns this, after the switch. OnItemClick and OnClickButtonBack branch on
	/// it.
	/// </summary>
	public MenuType menuType_ {get; private set;}
	public JoinedManageType joinedManageType_ {get; private set;}
	public CmpGuildScene scene_;
	public CmpUIGuildBreakupWindow windowBreakup_;
	public CmpUIGuildEliminateWindow windowEliminate_;
	public CmpUIGuildChangeMasterWindow windowChangeMaster_;
	public GameObject prefabUnitInfoWindow_;
	public CmpUIGuildJoinedManageWindow windowJoinedManage_;

	public GameObject menuTop_;
	public GameObject menuSelectMember_;
	public GameObject menuJoinedManage_;

	public GameObject objListParent_;
	public UIGrid gridMemberList_;
	/// <summary>
	/// Rows of the member-selection list. _ConnectionGetMemberList appends to it and never empties
	/// it, so OnSuccessEliminate and OnClickButtonBack clear it before the list is shown again.
	/// </summary>
	private List<CmpGuildMemberItem> memberItems_ = new List<CmpGuildMemberItem>();
	public GameObject objJoinedManageListParent_;
	public UIGrid gridJoinedManageList_;
	public UILabel labelMemberNum_;
	public GameObject bottomFrameRequest_;
	public GameObject bottomFrameInvite_;
	public UILabel labelJoinedManageTop_;
	/// <summary>
	/// Rows of the join-management list, one per notification. Each row carries its notification id
	/// for the approval, denial and cancel windows.
	/// </summary>
	private List<CmpGuildMemberItem> joinedManagedItems_ = new List<CmpGuildMemberItem>();
	/// <summary>
	/// Confirmation dialog of the pending friend request. OnClickDialog matches clicks against its
	/// id, and the request callback dismisses it.
	/// </summary>
	private Dialog.DialogItem dialogItem_;
	/// <summary>
	/// Set by OnClickFriendRequest and sent by _ConnectionRequestFriend, so a retry sends the same
	/// user id.
	/// </summary>
	private int sendRequestFriendId_;
	/// <summary>
	/// Last parsed notification response. Switching tabs rebuilds rows from this object without a
	/// new request.
	/// </summary>
	public GuildNotifyList guildNotifyList_;

	//==========================================================================================
	//初期化
	//==========================================================================================
	void Awake()
	{
		// The None case hides every panel and never touches scene_.
		this.SetMenuType(MenuType.None);
	}

	void Start()
	{
		// These windows report finished server actions back here. A successful elimination reloads
		// the member list, and a response to requests or invites refetches the notifications.
		this.windowEliminate_.eliminateDelegate_ = this.OnSuccessEliminate;
		this.windowJoinedManage_.respondDelegate_ = this.OnRespondDelegate;
	}

	void Update()
	{
	}

	/// <summary>
	/// ClearMemberItems and ClearJoinedManageItems skip a null list, so they must run before their
	/// lists are set to null.
	/// </summary>
	void OnDestroy()
	{
		this.scene_ = null;
		this.windowBreakup_ = null;
		this.windowEliminate_ = null;
		this.windowChangeMaster_ = null;
		this.prefabUnitInfoWindow_ = null;
		this.windowJoinedManage_ = null;

		this.menuTop_ = null;
		this.menuSelectMember_ = null;
		this.menuJoinedManage_ = null;

		this.objListParent_ = null;
		this.gridMemberList_ = null;
		this.objJoinedManageListParent_ = null;
		this.gridJoinedManageList_ = null;
		this.labelMemberNum_ = null;
		this.bottomFrameRequest_ = null;
		this.bottomFrameInvite_ = null;
		this.labelJoinedManageTop_ = null;
		this.dialogItem_ = null;
		this.ClearMemberItems();
		this.memberItems_ = null;
		this.ClearJoinedManageItems();
		this.joinedManagedItems_ = null;
		this.guildNotifyList_ = null;
	}

	//==========================================================================================
	// メニュー設定
	//==========================================================================================
	public void SetMenuType(MenuType _setMenuType)
	{
		// Every panel is hidden first, so at most one stays visible after the switch.
		this.menuTop_.SetActive(false);
		this.menuSelectMember_.SetActive(false);
		this.menuJoinedManage_.SetActive(false);

		switch (_setMenuType)
		{
		case MenuType.None:      break;
		case MenuType.Top:
			this.menuTop_.SetActive(true);
			scene_.SetTextSceneTitle("ギルドマスター");
			break;
		case MenuType.Eliminate:
			this.menuSelectMember_.SetActive(true);
			scene_.SetTextSceneTitle("メンバー除名");
			// Passing false builds rows instead of only writing the member count.
			this.ConnectionGetMemberList(false);
			break;
		case MenuType.ChangeMaster:
			this.menuSelectMember_.SetActive(true);
			scene_.SetTextSceneTitle("ギルドマスター交代");
			this.ConnectionGetMemberList(false);
			break;
		case MenuType.JoinedManage:
			this.menuJoinedManage_.SetActive(true);
			scene_.SetTextSceneTitle("ギルド入団管理");
			// The join-management panel always opens on the request tab. SetJoinManageType
			// destroys old rows, and the notification response builds the new ones.
			this.SetJoinManageType(JoinedManageType.ManageRequest);
			this.ConnectionGetGuildNotification();
			break;
		}

		// Assigned only after the switch, so during the calls above menuType_ still holds the
		// previous menu. Rows read it only when clicked later.
		this.menuType_ = _setMenuType;
	}

	//==========================================================================================
	// 通信 メンバー一覧取得
	//==========================================================================================
	private void ConnectionGetMemberList(bool _isNumCheckOnly)
	{
		// Starts nothing while another request is running.
		if (this.scene_.isConnect_)
		{
			return;
		}
		this.StartCoroutine(this._ConnectionGetMemberList(_isNumCheckOnly));
	}

	//通信
	private IEnumerator _ConnectionGetMemberList(bool _isNumCheckOnly)
	{
		TraceLogUtility.Log("ConnectionGetMemberList : start");

		int guildId = this.scene_.GetGuildId();
		TraceLogUtility.Log("guildId : " + guildId);

		this.scene_.ShowLoadingDialog();
		bool res = false;
		// Set before the request so that every guarded handler returns early until a callback
		// clears it.
		scene_.isConnect_ = true;
		GuildMember[] members =  null;

		Singleton<Connector>.instance.GetGuildMemberList(delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog();

			if (_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionGetMemberList : success");

				res = true;
				scene_.isConnect_ = false;

				members = _res.ReadGuildMembers();

				//特殊処理（メンバーの数を取得するだけ）
				if (!_isNumCheckOnly)
				{
					//メンバー一覧
					if (members != null)
					{
						for (int i = 0; i < members.Length; i++)
						{
							// Instantiated at the origin and then parented. The local position and
							// scale are reset so that the grid alone decides placement.
							GameObject obj = (GameObject)GameObject.Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpGuildMemberItem.PrefabPath), Vector3.zero, Quaternion.identity);

							obj.transform.parent = objListParent_.transform;
							obj.transform.localPosition = Vector3.zero;
							obj.transform.localScale = new Vector3(1f, 1f, 1f);

							// The suffix is the list size before the add, so the rows are named
							// MemberItem_0, MemberItem_1 and so on.
							obj.transform.name = "MemberItem_" + this.memberItems_.Count;
							CmpGuildMemberItem cmpItem = obj.GetComponent<CmpGuildMemberItem>();

							if (cmpItem)
							{
								cmpItem.SetData(members[i]);
								cmpItem.clickDeleaget_ = OnItemClick;
								cmpItem.clickDetailDelegate_ = OnItemDetailClick;
							}

							this.memberItems_.Add(cmpItem);
						}

						// Lays out the new rows inside the grid.
						this.gridMemberList_.Reposition();
					}
				}
				else
				{
					// Reset to "0" so that a null member array still shows zero. Twelve members
					// would show "12".
					this.labelMemberNum_.text = "0";
					if (members != null)
					{
						this.labelMemberNum_.text = "" + members.Length;
					}
				}
			}
			else
			{
				TraceLogUtility.Log("ConnectionGetMemberList : error");

				// Both flags are cleared on failure as well, so the retry below passes the guard
				// in ConnectionGetMemberList.
				res = true;
				scene_.isConnect_ = false;

				//特殊処理（メンバーの数を取得するだけ）
				if (!_isNumCheckOnly)
				{
					int errorCode = 0;

					if (_res.resultInfo_ != null)
					{
						errorCode = _res.resultInfo_.err_code_;
					}

					// A disbanded guild restarts the guild scene instead of offering a retry.
					if(errorCode == (int)ErrorCode.ERR_GUILD_ALREADY_BREAKUP)
					{
						scene_.ReStartGuildScene();
					}
					//リトライコマンド生成
					else
					{
						// Shows the error under "UI Root". The positive button retries in the same
						// mode.
						Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
						    {
							    if (_type == Dialog.DialogButtonType.Positive)
							    {
								    //リトライ処理
								    this.ConnectionGetMemberList(_isNumCheckOnly);
							    }
						    });
					}
				}
			}
		}, guildId);

		// Keeps the coroutine alive until the callback sets res, whichever way the request ends.
		while (!res)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Destroys each row's GameObject and then empties the list, so the next load starts from no
	/// rows.
	/// </summary>
	public void ClearMemberItems()
	{
		if (this.memberItems_ != null)
		{
			foreach(CmpGuildMemberItem item in this.memberItems_)
			{
				GameObject obj = item.gameObject;
				Destroy(obj);
			}

			this.memberItems_.Clear();
		}
	}

	/// <summary>
	/// Reuses the sprite already loaded in the first row whose member id matches, or passes null if
	/// none matches. Only the Eliminate and ChangeMaster menus open a window here.
	/// </summary>
	public void OnItemClick(API.GuildMember _cmpItem)
	{
		if (_cmpItem != null)
		{
			Sprite imageSp = null;

			for (int i = 0; i < this.memberItems_.Count; i++)
			{
				if (this.memberItems_[i] != null && this.memberItems_[i].memberData_ != null && this.memberItems_[i].memberData_.id_ == _cmpItem.id_)
				{
					imageSp = this.memberItems_[i].imageUnit_.sprite2D;
					break;
				}
			}

			switch (this.menuType_)
			{
			case MenuType.Eliminate:
			    this.windowEliminate_.OpenWindow(_cmpItem, imageSp);
				break;

			case MenuType.ChangeMaster:
				this.windowChangeMaster_.OpenWindow(_cmpItem, imageSp);
				break;
			}
		}
	}

	public void OnItemDetailClick(API.GuildMember _cmpItem)
	{
		this.CreateMemberDetail(_cmpItem);
	}

	//メンバー詳細を作成
	private void CreateMemberDetail(API.GuildMember _cmpItem)
	{
		this.StartCoroutine(this._CreateMemberDetail(_cmpItem));
	}

	//メンバー詳細を作成
	private IEnumerator _CreateMemberDetail(API.GuildMember _cmpItem)
	{
		if (_cmpItem != null)
		{
			// Supplies the frame for the unit's rarity and the icon for its unit type that are
			// passed to the window.
			UnitOptionAsset unitOptionAsset_ = null;
			bool loadUnitOption = false;
			UnitOptionAsset.Load(delegate (UnitOptionAsset _data)
			    {
				    unitOptionAsset_ = _data;
				    loadUnitOption = true;
			    }, true);
			while (!loadUnitOption)
			{
				yield return 0;
			}

			if (unitOptionAsset_ != null)
			{
				//ユニットマスター
				Dictionary<int, MasterUnitData> unitMasterList = MasterUnitData.Load();

				MasterUnitData unit = unitMasterList[_cmpItem.unitId_];

				string name = unit.imgName_;

				//ユニット詳細を表示
				bool loadUnitAsset = false;

				UnitAsset.Load(name, delegate(UnitAsset _data)
				    {
					    if (_data != null)
					    {
						    _data.ReadFrontSprite();
					    }
					    loadUnitAsset = true;

					    // The window is created under the scene's dialog parent. Its
					    // friend-request button leads to OnClickFriendRequest, and closing it
					    // destroys this instance.
					    GameObject window = NGUITools.AddChild(this.scene_.parentDialog_, prefabUnitInfoWindow_);
					    CmpUnitInfoWindow windowScript = window.GetComponent<CmpUnitInfoWindow>();

					    windowScript.SetData(unit, _data.GetFrontSprite(), unitOptionAsset_.GetUnitKoma(unit.rarity_), unitOptionAsset_.GetIcon(unit.unitType_), _cmpItem);

					    //ボタン設定
					    windowScript.clickDeleaget_ = this.OnClickFriendRequest;
					    windowScript.delegate_ = delegate() {
						    Destroy(window);
					    };
				    });

				while (!loadUnitAsset)
				{
					yield return 0;
				}
			}
		}
		yield return 0;
	}

	/// <summary>
	/// Stores the target id and asks for confirmation, showing a null user name as an empty string.
	/// A positive answer reaches OnClickDialog, which starts the request.
	/// </summary>
	public void OnClickFriendRequest(API.GuildMember _cmpItem)
	{
		string userName = _cmpItem.userName_;
		if (userName == null)
		{
			userName = "";
		}

		if (_cmpItem.id_ != null)
		{
			this.sendRequestFriendId_ = _cmpItem.id_;
			
			this.dialogItem_ = Dialog.DialogManager.CreateDialog("フレンド申請", "",
			                                                     userName + "さんに申請を送ります。\nよろしいですか?", "いいえ", "はい",
			                                                     true, (Dialog.DialogCallbackListener)this, false, scene_.parentDialogSabs_.transform);
			this.dialogItem_.Show();
		}
	}

	/// <summary>
	/// Same guard as ConnectionGetMemberList, so repeated confirmations send nothing while a
	/// request is running.
	/// </summary>
	private void ConnectionRequestFriend()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}
		this.StartCoroutine(this._ConnectionRequestFriend());
	}
	
	//フレンド申請
	private IEnumerator _ConnectionRequestFriend()
	{
		TraceLogUtility.Log("ConnectionRequestFriend : start");
		
		this.scene_.ShowLoadingDialog();
		bool res = false;
		scene_.isConnect_ = true;

		Singleton<Connector>.instance.RequestFriend(delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog();
			
			if (_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionRequestFriend : success");
				
				res = true;
				scene_.isConnect_ = false;
				
				this.dialogItem_.Dismiss();

				Dialog.DialogItem item = Dialog.DialogManager.CreateDialog("フレンド申請", "",
				                                                           "このプレイヤーにフレンド申請を送りました",
				                                                           null, "OK",
				                                                           true, this, false, scene_.parentDialogSabs_.transform);
				item.Show();
			}
			else
			{
				TraceLogUtility.Log("ConnectionRequestFriend : error");
				
				res = true;
				scene_.isConnect_ = false;
				
				int errorCode = 0;
				
				if (_res.resultInfo_ != null)
				{
					errorCode = _res.resultInfo_.err_code_;
				}

				this.dialogItem_.Dismiss();

				// The error code stays 0 when resultInfo_ is null, which falls through to the
				// retry branch.
				if (errorCode == (int)ErrorCode.ERR_FRIEND_ALREDY_FRIEND)
				{
					Dialog.DialogItem item = Dialog.DialogManager.CreateDialog("フレンド申請", "",
					                                                           "このプレイヤーはすでにフレンドに\nなっています。",
					                                                           null, "OK",
					                                                           true, this, false, scene_.parentDialogSabs_.transform);
					item.Show();
				}
				else if (errorCode == (int)ErrorCode.ERR_FRIEND_REQUEST_ALREDY_EXIST)
				{
					Dialog.DialogItem item = Dialog.DialogManager.CreateDialog("フレンド申請", "",
					                                                           "このプレイヤーはすでに\nフレンド申請を送信しています。",
					                                                           null, "OK",
					                                                           true, this, false, scene_.parentDialogSabs_.transform);
					item.Show();
				}
				//リトライコマンド生成
				else
				{
					Singleton<Connector>.instance.LaunchError(_res, scene_.parentDialogSabs_, delegate (Dialog.DialogButtonType _type)
					    {
						    if (_type == Dialog.DialogButtonType.Positive)
						    {
							    //リトライ処理
							    this.ConnectionRequestFriend();
						    }
					    });
				}
			}
		}, sendRequestFriendId_);

		while (!res)
		{
			yield return 0;
		}
	}
	
	/// <summary>
	/// Destroys the current rows before SetMenuType reloads them, so the removed member is gone and
	/// no row appears twice.
	/// </summary>
	public void OnSuccessEliminate()
	{
		this.ClearMemberItems();
		this.SetMenuType(MenuType.Eliminate);
	}

	//==========================================================================================
	// 通信　ギルド通知リスト
	//==========================================================================================
	private void ConnectionGetGuildNotification()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}
		this.StartCoroutine(this._ConnectionGetGuildNotification());
	}

	//通信
	private IEnumerator _ConnectionGetGuildNotification()
	{
		TraceLogUtility.Log("ConnectionGetGuildNotification : start");
		
		this.scene_.ShowLoadingDialog();
		bool res = false;
		scene_.isConnect_ = true;

		Singleton<Connector>.instance.GetGuildNotificationList(delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog();
			
			if (_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionGetGuildNotification : success");
				
				res = true;
				scene_.isConnect_ = false;

				// Parses the response, builds rows for the current tab, then fetches the member
				// count. The callback has already cleared isConnect_, so the count request passes
				// its guard.
				this.guildNotifyList_ = new GuildNotifyList(_res.json_);

				this.CreateJoinedManageListItems(this.joinedManageType_);
				// Count mode only updates labelMemberNum_ and leaves memberItems_ untouched.
				this.ConnectionGetMemberList(true);
			}
			else
			{
				TraceLogUtility.Log("ConnectionGetGuildNotification : error");
				
				res = true;
				scene_.isConnect_ = false;

				// On failure the positive button re-requests the whole notification list.
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
				    {
					    if (_type == Dialog.DialogButtonType.Positive)
					    {
						    //リトライ処理
						    this.ConnectionGetGuildNotification();
					    }
				    });
			}
		});
		
		while (!res)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Switches the bottom frame and title and destroys the old rows without building new ones.
	/// Callers follow it with CreateJoinedManageListItems or a notification request.
	/// </summary>
	public void SetJoinManageType(JoinedManageType _joinedManageType)
	{
		this.bottomFrameRequest_.SetActive(false);
		this.bottomFrameInvite_.SetActive(false);

		this.ClearJoinedManageItems();

		switch (_joinedManageType)
		{
		case JoinedManageType.ManageRequest:
			this.bottomFrameRequest_.SetActive(true);
			this.labelJoinedManageTop_.text = "入団申請一覧";
			break;

		case JoinedManageType.ManageInvite:
			this.bottomFrameInvite_.SetActive(true);
			this.labelJoinedManageTop_.text = "招待一覧";
			break;
		}

		this.joinedManageType_ = _joinedManageType;
	}

	public void ClearJoinedManageItems()
	{
		if (this.joinedManagedItems_ != null)
		{
			foreach(CmpGuildMemberItem item in this.joinedManagedItems_)
			{
				GameObject obj = item.gameObject;
				Destroy(obj);
			}
			
			this.joinedManagedItems_.Clear();
		}
	}

	/// <summary>
	/// Collects members and notification ids in two lists at the same index, so row i gets
	/// notifyIds[i]. With no parsed list, or a null array for the tab, no rows are built but the
	/// grid is still repositioned.
	/// </summary>
	private void CreateJoinedManageListItems(JoinedManageType _joinedManageType)
	{
		TraceLogUtility.Log("CreateJoinedManageListItems");

		List<GuildMember> listItems = new List<GuildMember>();
		List<int> notifyIds = new List<int>();

		switch (_joinedManageType)
		{
		case JoinedManageType.ManageRequest:
			if (this.guildNotifyList_ != null && this.guildNotifyList_.receiveJoinList_ != null)
			{
				for (int i = 0; i < this.guildNotifyList_.receiveJoinList_.Length; i++)
				{
					listItems.Add(this.guildNotifyList_.receiveJoinList_[i].fromUser_);
					notifyIds.Add(this.guildNotifyList_.receiveJoinList_[i].id_);
				}
			}
			break;

		case JoinedManageType.ManageInvite:
			if (this.guildNotifyList_ != null && this.guildNotifyList_.sendInviteList_ != null)
			{
				for (int i = 0; i < this.guildNotifyList_.sendInviteList_.Length; i++)
				{
					listItems.Add(this.guildNotifyList_.sendInviteList_[i].toUser_);
					notifyIds.Add(this.guildNotifyList_.sendInviteList_[i].id_);
				}
			}
			break;
		}

		TraceLogUtility.Log("listItems.Count:" + listItems.Count);

		for (int i = 0; i < listItems.Count; i++)
		{
			GuildMember data = listItems[i];

			GameObject obj = (GameObject)GameObject.Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpGuildMemberItem.PrefabPath), Vector3.zero, Quaternion.identity);
			
			obj.transform.parent = objJoinedManageListParent_.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			
			obj.transform.name = "JoinedManageItem_" + this.joinedManagedItems_.Count;
			CmpGuildMemberItem cmpItem = obj.GetComponent<CmpGuildMemberItem>();

			if (cmpItem)
			{
				cmpItem.SetData(data);
				cmpItem.clickDeleaget_ = OnJoinedManageItemClick;
				// Select mode lets each row be toggled. GetSelectUsers and GetSelectNotifyIds read
				// that selection.
				cmpItem.isSelectMode_ = true;
				cmpItem.notificationId_ = notifyIds[i];
			}

			this.joinedManagedItems_.Add(cmpItem);
		}
		
		this.gridJoinedManageList_.Reposition();
	}

	public void OnJoinedManageItemClick(API.GuildMember _cmpItem)
	{
	}

	/// <summary>
	/// Walks the rows in list order, keeping only the selected ones.
	/// </summary>
	private List<API.GuildMember> GetSelectUsers()
	{
		List<API.GuildMember> selectUsers = new List<API.GuildMember>();

		foreach(CmpGuildMemberItem cmpItem in this.joinedManagedItems_)
		{
			if (cmpItem.isSelect_)
			{
				selectUsers.Add(cmpItem.memberData_);
			}
		}

		return selectUsers;
	}

	/// <summary>
	/// Uses the same order and filter as GetSelectUsers, so the i-th id belongs to the i-th user
	/// handed to SetListData.
	/// </summary>
	private List<int> GetSelectNotifyIds()
	{
		List<int> selectIds = new List<int>();
		
		foreach(CmpGuildMemberItem cmpItem in this.joinedManagedItems_)
		{
			if (cmpItem.isSelect_)
			{
				selectIds.Add(cmpItem.notificationId_);
			}
		}
		
		return selectIds;
	}

	/// <summary>
	/// Called by windowJoinedManage_ after it responds. Clears the current tab's rows and refetches
	/// the notifications, which rebuilds that tab.
	/// </summary>
	public void OnRespondDelegate()
	{
		this.SetJoinManageType(this.joinedManageType_);
		this.ConnectionGetGuildNotification();
	}

	/// <summary>
	/// Returns false only for a positive click on the pending friend-request confirmation, which
	/// starts the request and leaves that dialog for the request callback to dismiss. Every other
	/// click, and any positive click when dialogItem_ is null, returns true.
	/// </summary>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		if (_type == Dialog.DialogButtonType.Positive)
		{
			if (this.dialogItem_ == null)
			{
				return true;
			}

			if (this.dialogItem_.id_ == _id)
			{
				this.ConnectionRequestFriend();
				return false;
			}
		}
		
		return true;
	}

	public void OnDismissDialog(int _id)
	{
	}

	/// <summary>
	/// All the button handlers below ignore input while a request is running.
	/// </summary>
	public void OnClickButtonJoinManage()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		this.SetMenuType(MenuType.JoinedManage);
	}

	public void OnClickButtonSetting()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		this.scene_.ChangeDrawType(CmpGuildScene.DrawType.Setting);
	}

	public void OnClickButtonEliminate()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		this.SetMenuType(MenuType.Eliminate);
	}

	public void OnClickButtonChangeMaster()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		this.SetMenuType(MenuType.ChangeMaster);
	}

	/// <summary>
	/// Only opens the breakup window and makes no request here.
	/// </summary>
	public void OnClickButtonBreakUp()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		this.windowBreakup_.OpenWindow();
	}

	/// <summary>
	/// From None or Top it returns to the scene's top view. The member rows are cleared because the
	/// next visit to Eliminate or ChangeMaster appends new rows. Join-management rows stay until
	/// SetJoinManageType clears them on the next visit.
	/// </summary>
	public void OnClickButtonBack()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		switch (this.menuType_)
		{
		case MenuType.None:
		case MenuType.Top:
			this.scene_.ChangeDrawType(CmpGuildScene.DrawType.Top);
			break;

		case MenuType.Eliminate:
		case MenuType.ChangeMaster:
			this.ClearMemberItems();
			this.SetMenuType(MenuType.Top);
			break;

		case MenuType.JoinedManage:
			this.SetMenuType(MenuType.Top);
			break;
		}
	}

	public void OnClickButtonToInvite()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}
		
		// Rebuilds from the stored guildNotifyList_ with no server call. The same holds for
		// OnClickButtonToRequest.
		this.SetJoinManageType(JoinedManageType.ManageInvite);
		this.CreateJoinedManageListItems(this.joinedManageType_);
	}

	public void OnClickButtonDenial()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		// Nothing opens when no row is selected. The selected users and their notification ids go
		// to the window as paired lists. OnClickButtonApproval and OnClickButtonCancel follow the
		// same pattern.
		List<API.GuildMember> joinedUsersList = this.GetSelectUsers();
		List<int> notifyIds = this.GetSelectNotifyIds();

		if (joinedUsersList != null && joinedUsersList.Count > 0)
		{
			this.windowJoinedManage_.SetListData(joinedUsersList, notifyIds);
			this.windowJoinedManage_.OpenDenialWindow();
		}
	}

	public void OnClickButtonApproval()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}
		
		List<API.GuildMember> joinedUsersList = this.GetSelectUsers();
		List<int> notifyIds = this.GetSelectNotifyIds();
		
		if (joinedUsersList != null && joinedUsersList.Count > 0)
		{
			this.windowJoinedManage_.SetListData(joinedUsersList, notifyIds);
			this.windowJoinedManage_.OpenApprovalWindow();
		}
	}

	public void OnClickButtonToRequest()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		this.SetJoinManageType(JoinedManageType.ManageRequest);
		this.CreateJoinedManageListItems(this.joinedManageType_);
	}

	public void OnClickButtonCancel()
	{
		if (this.scene_.isConnect_)
		{
			return;
		}

		List<API.GuildMember> joinedUsersList = this.GetSelectUsers();
		List<int> notifyIds = this.GetSelectNotifyIds();

		if (joinedUsersList != null && joinedUsersList.Count > 0)
		{
			this.windowJoinedManage_.SetListData(joinedUsersList, notifyIds);
			this.windowJoinedManage_.OpenCancelWindow();
		}
	}
}
