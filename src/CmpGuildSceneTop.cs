/*
 * Drives the top screen of the guild scene. It shows one of four menus and, in the requested-guild
 * list mode, builds one list item per guild the player has sent a join request to. For each
 * request, a coroutine waits for the scene's shared isConnect_ flag to clear, fetches the guild's
 * info, and then chains a member-list fetch. That fetch's callback stores the members in
 * guildMembers_ and instantiates a CmpGuildItem into the grid. The same flag makes every button
 * handler a no-op while a request is running. Clicking an item finds the guild master among the
 * stored members and opens the cancel window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using API;
using GuildData;
using Dialog;

/// <summary>
/// ギルドシーンのトップ情報
/// </summary>
public class CmpGuildSceneTop : MonoBehaviour
	, DialogCallbackListener
{
	//--- Object参照 ---
	/// <summary>
	/// ギルドシーン
	/// </summary>
	public CmpGuildScene scene_ = null;
	/// <summary>
	/// 脱退確認ダイアログ
	/// </summary>
	public CmpUIGuildWithdrawWindow windowWithdraw_ = null;
	/// <summary>
	/// メンバー確認ダイアログ
	/// </summary>
	public CmpUIGuildMemberWindow windowMember_ = null;
	/// <summary>
	/// ギルド依頼中状態ギルドリスト用ルートオブジェクト.
	/// </summary>
	public GameObject objListParent_ = null;
	/// <summary>
	/// ギルド依頼中状態ギルドリスト用オブジェクトグリッド.
	/// </summary>
	public UIGrid gridGuildList_ = null;
	/// <summary>
	/// メニュー-所属ギルドあり
	/// </summary>
	public GameObject menuAffiliation_ = null;
	/// <summary>
	/// メニュー-所属ギルドなし
	/// </summary>
	public GameObject menuNotAffiliation_ = null;
    /// <summary>
    /// メニュー-依頼中ギルドあり
    /// </summary>
    public GameObject menuClaimed_ = null;
    /// <summary>
    /// メニュー-依頼中一覧
    /// </summary>
    public GameObject menuClaimedList_ = null;
	/// <summary>
	/// ギルド名.
	/// </summary>
	public UILabel guildNameLabel_ = null;
	/// <summary>
	/// ギルド設定ボタン.
	/// </summary>
	public UIButton buttonGuildSetting_ = null;

	/// <summary>
	/// ギルド依頼中状態ギルドのデータ.
	/// </summary>
	List<CmpGuildItem>		guildItems_		= new List<CmpGuildItem>();
	/// <summary>
	/// ギルド依頼中状態ギルドのギルドメンバーのデータ.
	/// </summary>
	List<GuildMember[]>		guildMembers_	= new List<GuildMember[]>();

	// メニュータイプ
	public enum MenuType
	{
		/// <summary>
		/// None shows no menu at all; Awake uses it so every menu starts hidden.
		/// </summary>
		None = 0,
		Affiliation,		// 所属ギルドあり
		NotAffiliation,		// 所属ギルドなし
		Claimed,			// 依頼中ギルドあり
		ClaimedList,		// 依頼中ギルド一覧
	}
	/// <summary>
	/// 現在のメニュー状態.
	/// </summary>
	public MenuType menuType_
	{
		// Only SetMenuType writes this, after the menus have been switched. OnClickButtonBack
		// reads it to decide whether a back press does anything.
		get;
		private set;
	}

	void Awake()
	{
		SetMenuType(MenuType.None);
	}
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		this.scene_ = null;
		this.windowWithdraw_ = null;
		this.windowMember_ = null;
		this.objListParent_ = null;
		this.gridGuildList_ = null;
		this.menuAffiliation_ = null;
		this.menuNotAffiliation_ = null;
		this.menuClaimed_ = null;
		this.menuClaimedList_ = null;
		this.guildNameLabel_ = null;
		this.buttonGuildSetting_ = null;

		// Items are destroyed before the list reference is dropped, so no instantiated list
		// objects are left behind.
		this.ClearGuildItems();
		this.guildItems_ = null;
		if(this.guildMembers_ != null)
		{
			this.guildMembers_.Clear();
		}
		this.guildMembers_ = null;
	}

	/// <summary>
	/// 表示するメニューを指定
	/// </summary>
	/// <param name="_setMenuType"></param>
	public void SetMenuType ( MenuType _setMenuType )
	{
		// All four menus are hidden first, so at most one is active after the switch.
		this.menuAffiliation_.SetActive( false );
		this.menuNotAffiliation_.SetActive( false );
        this.menuClaimed_.SetActive( false );
        this.menuClaimedList_.SetActive( false );

		switch ( _setMenuType )
		{
			case MenuType.None:
				break;
			case MenuType.Affiliation:
				this.menuAffiliation_.SetActive(true);
				// The guild setting button is shown only to the guild master and is hidden for
				// every other member.
				if(this.scene_.IsGuildMaster())
				{
					this.buttonGuildSetting_.gameObject.SetActive(true);
				}
				else
				{
					this.buttonGuildSetting_.gameObject.SetActive(false);
				}
				this.guildNameLabel_.text = this.scene_.GetGuildName();
				break;
			case MenuType.NotAffiliation:
				this.menuNotAffiliation_.SetActive( true );
				break;
            case MenuType.Claimed:
                this.menuClaimed_.SetActive( true );
                break;
            case MenuType.ClaimedList:
				// Items from an earlier visit are destroyed and both lists emptied, so list
				// positions start again at 0.
				this.ClearGuildItems();

				this.scene_.SetActiveBackButton(true);
                this.scene_.SetActiveSceneTitle(true);
				this.scene_.SetTextSceneTitle("申請済みギルド");

                this.menuClaimedList_.SetActive(true);

				int length = 0;
				if(this.scene_.myNotifyList_ != null && this.scene_.myNotifyList_.sendJoinList_ != null)
				{
					length = this.scene_.myNotifyList_.sendJoinList_.Length;
				}
				if(length > 0)
				{
					// One fetch is started per non-null request entry. With three entries where
					// the second is null, two coroutines start: the first runs at once if no
					// connection is busy, and the other waits on isConnect_.
					for(int i = 0; i < length; i++)
					{
						if(this.scene_.myNotifyList_.sendJoinList_[i] != null)
						{
							this.ConnectionGetGuildInfo( i, this.scene_.myNotifyList_.sendJoinList_[i] );
						}
					}
					// This runs right after the coroutines are started, before any item exists;
					// each item created later triggers its own Reposition.
					this.gridGuildList_.Reposition();
				}
				
                break;
		}
		this.menuType_ = _setMenuType;
	}

	/// <summary>
	/// ギルド依頼中状態ギルドのギルドアイテムを初期化する.
	/// </summary>
	public void ClearGuildItems()
	{
		// The null check covers calls after OnDestroy has set the list to null. The member list is
		// cleared together with the items so indexes in both lists stay aligned from 0.
		if(this.guildItems_ != null)
		{
			foreach(var itemData in this.guildItems_)
			{
				GameObject itemObject = itemData.gameObject;
				UnityEngine.Object.Destroy(itemObject);
			}

			this.guildItems_.Clear();
			this.guildMembers_.Clear();
		}
	}

	/// <summary>
	/// GuildInfo通信待受.
	/// </summary>
	void ConnectionGetGuildInfo( int _createGuildMembersPos, GuildNotifySendJoin _notifyJoin )
	{
		StartCoroutine(this._ConnectionGetGuildInfo(_createGuildMembersPos, _notifyJoin));
	}

	/// <summary>
	/// GuildInfo通信.
	/// </summary>
	/// <returns>The connection get guild info.</returns>
	/// <param name="_createGuildMembersPos">Create guild members position.</param>
	/// <param name="_notifyJoin">Notify join.</param>
	IEnumerator _ConnectionGetGuildInfo( int _createGuildMembersPos, GuildNotifySendJoin _notifyJoin )
	{
		// 申請済みギルドは1件ずつ順に取得する.
		while(this.scene_.isConnect_) { yield return 0; }
		// Reached only once no other guild request holds the shared isConnect_ flag, so requested
		// guilds are fetched one at a time.
		TraceLogUtility.Log("ConnectionGetGuildInfo : start");

        this.scene_.ShowLoadingDialog();

        int guildId = _notifyJoin.guildId_;
		TraceLogUtility.Log("guildId : " + guildId);

		bool res = false;
		// Setting the flag here makes other waiting fetches and all button handlers hold off until
		// the callback clears it.
		this.scene_.isConnect_ = true;

		Singleton<API.Connector>.instance.GetGuildInfo(
			new API.Connector.APICallback (
			(API.Response _res) =>
		{
            // Both the success and error paths set res and clear isConnect_, so the coroutine ends
            // and the next waiting fetch can start.
            this.scene_.DismissLoadingDialgog(null);

            if (_res.isSuccess()) 
			{
				TraceLogUtility.Log("ConnectionGetGuildInfo : success");

				res = true;
				this.scene_.isConnect_ = false;

				// 成功処理

				// ギルド情報の作成
				Guild guildData = new Guild(_res.json_.GetJson("guild"));
				if(guildData != null)
				{
					// The flag was cleared just above, so the member-list fetch's own isConnect_
					// guard lets it proceed.
					this.ConnectionGetMemberList ( _createGuildMembersPos, guildData );
				}
            }
            else
			{
				TraceLogUtility.Log("ConnectionGetGuildInfo : error");

				res = true;
				this.scene_.isConnect_ = false;
			}
		}), guildId);

		// Keeps the coroutine alive until the callback has run.
		while (!res) { yield return 0; }
    }

	/// <summary>
	/// 依頼中状態のギルドアイテムをクリックしたとき.
	/// </summary>
	/// <param name="_guildData">Guild data.</param>
	/// <param name="_listPos">List position.</param>
	public void OnItemClick(GuildData.GuildInfo _guildData, int _listPos)
	{
		int guildId = _guildData.GetGuildId();
		Sprite unitImage = null;

		// 最初にマスター情報を探しておく
		GuildMember masterInfo = null;
		// _listPos indexes guildMembers_, and also the request list when the cancel window is
		// opened below.
		GuildMember[] memberInfo = this.guildMembers_[_listPos];
		if(memberInfo != null)
		{
			for(int size = 0; size < memberInfo.Length; size++)
			{
				// An exception on one member entry is logged and that entry skipped, so the search
				// continues with the next member.
				try
				{
					if(memberInfo[size].id_ == _guildData.infoData_.masterUserId_)
					{
						masterInfo = memberInfo[size];
						break;
					}
				}
				catch(Exception e1)
				{
					TraceLogUtility.Log(e1.ToString());
				}
			}
		}

		// The icon sprite is taken from whichever list item holds the same guild id; it stays null
		// if no item matches.
		for(int i = 0; i < this.guildItems_.Count; i++)
		{
			try
			{
				if(this.guildItems_[i].guildData_.infoData_.id_ == guildId)
				{
					unitImage = this.guildItems_[i].imageUnit_.sprite2D;
					break;
				}
			}
			catch(Exception e1)
			{
				TraceLogUtility.Log(e1.ToString());
			}
		}

		// The cancel window opens only when the master was found. It receives the member count and
		// the id of the join request at the same list position.
		if(_guildData != null && masterInfo != null)
		{
			this.windowMember_.OpenCancelWindow(_guildData, masterInfo, unitImage, memberInfo.Length, this.scene_.myNotifyList_.sendJoinList_[_listPos].id_);
		}
	}

	#region Connection

	void ConnectionGetMemberList( int _createGuildMembersPos, API.Guild _guildData )
	{
		// Skips the fetch entirely while another request holds the flag.
		if(this.scene_.isConnect_) { return; }
		StartCoroutine(this._ConnectionGetMemberList(_createGuildMembersPos, _guildData));
	}

	IEnumerator _ConnectionGetMemberList( int _createGuildMembersPos, API.Guild _guildData )
	{
		TraceLogUtility.Log("ConnectionGetMemberList : start");

		// ギルドIDの取得.
		int guildId = _guildData.id_;
		TraceLogUtility.Log("guildId : " + guildId);

		this.scene_.ShowLoadingDialog();

		bool res = false;
		// Like the guild info fetch, this holds the shared flag until its callback clears it.
		this.scene_.isConnect_ = true;

		GuildMember[] members = null;
		Singleton<API.Connector>.instance.GetGuildMemberList(
			new API.Connector.APICallback (
			(API.Response _res) =>
		{
            this.scene_.DismissLoadingDialgog(null);

            if (_res.isSuccess()) 
			{
				TraceLogUtility.Log("ConnectionGetMemberList : success");

				res = true;
				this.scene_.isConnect_ = false;

				// 成功処理

				members = _res.ReadGuildMembers();
				// 構成員のデータ作成.
				this.guildMembers_.Add(members);

				// The array was added to guildMembers_ even when null, but a list item is built
				// only when members exist.
				if( members != null)
				{
					// マスターの情報を抽出
					GuildMember masterInfo = null;
					for (int size = 0; size < members.Length; size++)
					{
						try
						{
							if(members[size].id_ == _guildData.masterUserId_)
							{
								masterInfo = members[size];
								break;
							}
						}
						catch(Exception e1)
						{
							TraceLogUtility.Log(e1.ToString());
						}
					}
					// マスターの情報から、アイコンであるユニット情報を保存しておく
					_guildData.unitId_ = masterInfo.unitId_;
					// The prefab is parented under the list root with zero local position and unit
					// scale, and named by the current item count, e.g. GuildItem_2 for the third
					// item.
					GameObject obj = (GameObject)GameObject.Instantiate( Singleton<ResourceLoader>.instance.LoadPrefab ( RCATEGORY.Default, CmpGuildItem.PrefabPath), Vector3.zero, Quaternion.identity);
					obj.transform.parent = this.objListParent_.transform;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localScale = new Vector3(1,1,1);
					obj.transform.name = "GuildItem_"+this.guildItems_.Count;
					CmpGuildItem guildItem = obj.GetComponent<CmpGuildItem>();
					if(guildItem)
					{
						// The position is set before the item is added, so it equals the index the
						// item gets in guildItems_. OnItemClick receives it back as _listPos.
						guildItem.SetListPos(this.guildItems_.Count);
						guildItem.SetData(_guildData);
						guildItem.clickDelegate_ = OnItemClick;
					}

					this.guildItems_.Add(guildItem);
					this.gridGuildList_.Reposition();
				}
			}
			else
			{
				TraceLogUtility.Log("ConnectionGetMemberList : error");

				res = true;
				this.scene_.isConnect_ = false;
			}
		}), guildId);

		while (!res) { yield return 0; }
	}

	#endregion

	/// <summary>
	/// Returns true for every dialog id and button type and does nothing else.
	/// </summary>
	public bool OnClickDialog(int _id, DialogButtonType _type)
	{
		return true;
	}

	public void OnDismissDialog(int _id)
	{
		
	}

	/// <summary>
	/// 「戻る」押下時
	/// </summary>
	public void OnClickButtonBack()
	{
		if(this.scene_.isConnect_) { return; }

		// A back press acts only in the requested-guild list: it destroys the items and returns
		// the scene to its top draw type.
		switch ( this.menuType_ )
		{
			case MenuType.ClaimedList:
				this.ClearGuildItems();
				this.scene_.ChangeDrawType(CmpGuildScene.DrawType.Top);
				break;
		}
	}

	/// <summary>
	/// 「メンバー一覧」押下時
	/// </summary>
	public void OnClickButtonMember()
	{
		// Like every button handler here, this ignores presses while a request is running.
		if(this.scene_.isConnect_) { return; }
		this.scene_.ChangeDrawType(CmpGuildScene.DrawType.MemberList);
	}

	/// <summary>
	/// 「入会希望一覧」押下時
	/// </summary>
	public void OnClickButtonInvitation()
	{
		if(this.scene_.isConnect_) { return; }
		this.scene_.ChangeDrawType(CmpGuildScene.DrawType.Invite);
	}

	/// <summary>
	/// 「ギルド設定」押下時
	/// </summary>
	public void OnClickButtonSetting()
	{
		if(this.scene_.isConnect_) { return; }
		this.scene_.ChangeDrawType(CmpGuildScene.DrawType.Master);
	}

	/// <summary>
	/// 「脱退」押下時
	/// </summary>
	public void OnClickButtonWithdraw()
	{
		if(this.scene_.isConnect_) { return; }
		this.windowWithdraw_.OpenWindow();

	}

	/// <summary>
	/// 「条件で検索」押下時
	/// </summary>
	public void OnClickButtonSearch()
	{
		if(this.scene_.isConnect_) { return; }
		this.scene_.ChangeDrawType(CmpGuildScene.DrawType.Search);
	}

    /// <summary>
    /// 「ギルドを作成する」押下時
    /// </summary>
    public void OnClickButtonCreate()
	{
		if(this.scene_.isConnect_) { return; }
		this.scene_.ChangeDrawType(CmpGuildScene.DrawType.Create);
    }

    /// <summary>
    /// 「加入希望一覧」押下時
    /// </summary>
    public void OnClickButtonCheck()
	{
		if(this.scene_.isConnect_) { return; }
		// Switching to the requested-guild list menu starts the per-request guild info fetches.
		this.SetMenuType ( MenuType.ClaimedList );
    }
}
