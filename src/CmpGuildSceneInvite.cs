/*
 * Lets the player type a user id, search for that user and send them a guild invite. A successful
 * search builds at most one result item, and clicking it starts the invite. Both requests share
 * the parent scene's isConnect_ busy flag and loading dialog, so they never overlap with each
 * other or with the scene's own requests. inviteUser_ links the two steps: the search sets it, and
 * the invite reads its id and name. Specific error codes open their own windows, and every other
 * error goes to the connector's error dialog with a retry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpGuildSceneInvite : MonoBehaviour
{
	public enum MenuType
	{
		None = 0,
		Top
	}

	public CmpGuildScene scene_;

	public CmpUIUserNotFindWindow windowUserNotFind_;
	public CmpUIUserInvitedWindow windowUserInvited_;
	public CmpUIGuildInviteSendWindow windowInviteSend_;

	public GameObject objListParent_;
	public UIGrid gridInviteList_;

	public GameObject myIdFrame_;
	public UILabel labelMyId_;
	public UIInput inputInviteId_;
	public UILabel inputInviteIdHint_;

	public GameObject menuTop_;

	public MenuType menuType_ { get; private set; }
	// 検索したユーザー
	private API.FriendData inviteUser_;
	/// <summary>
	/// Spawned result objects; ClearInviteItems destroys and empties them before each new result.
	/// </summary>
	private List<GameObject> inviteItems_ = new List<GameObject>();

	#region Unity

	/// <summary>
	/// SetMenuType(None) only hides menuTop_, so menuTop_ must be assigned before Awake runs.
	/// </summary>
	void Awake()
	{
		this.SetMenuType(MenuType.None);
	}

	void Start()
	{
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		this.scene_ = null;
		this.windowUserNotFind_ = null;
		this.windowUserInvited_ = null;
		this.windowInviteSend_ = null;
		this.objListParent_ = null;
		this.gridInviteList_ = null;
		this.myIdFrame_ = null;
		this.labelMyId_ = null;
		this.inputInviteId_ = null;
		this.inputInviteIdHint_ = null;
		this.menuTop_ = null;
		// Items are destroyed before the list reference is dropped, because ClearInviteItems skips
		// a null list.
		this.ClearInviteItems();
		this.inviteItems_ = null;
		this.inviteUser_ = null;
	}

	#endregion

	// Menu Type Set
	public void SetMenuType(MenuType _setMenuType)
	{
		this.menuTop_.SetActive(false);

		switch(_setMenuType)
		{
			case MenuType.None:
				break;

			case MenuType.Top:
				{
					// Top resets the view: old results are destroyed, the player's own id is
					// shown, the input is emptied and the hint is refreshed.
					this.ClearInviteItems();
					this.menuTop_.SetActive(true);
					// Concatenating with string.Empty turns the nullable UserId into text; a null
					// id gives an empty label.
					this.labelMyId_.text = string.Empty + UserDataManager.instance.UserId;
					this.inputInviteId_.value = string.Empty;
					this.myIdFrame_.SetActive(true);

					this.UpdateInputInviteId();
				}
				break;
		}

		menuType_ = _setMenuType;
	}

	#region 招待リストの更新

	// リストのアイテムをクリア
	public void ClearInviteItems()
	{
		if(null != this.inviteItems_)
		{
			foreach(GameObject go in this.inviteItems_)
			{
				GameObject.Destroy(go);
			}

			this.inviteItems_.Clear();
		}
	}

	#endregion

	#region ユーザーID検索

	private void ConnectionSearchUser()
	{
		if(true == this.scene_.isConnect_)
		{
			return;
		}

		StartCoroutine(this._ConnectionSearchUser());
	}

	private IEnumerator _ConnectionSearchUser()
	{
		TraceLogUtility.Log("ConnectionSearchUser : start");

		// The id is read when the coroutine starts, so a retry picks up whatever the input holds
		// by then.
		string searchUserId = inputInviteId_.value;
		TraceLogUtility.Log("searchUserId : " + searchUserId);

		this.scene_.ShowLoadingDialog();

		bool res = false;

		this.scene_.isConnect_ = true;
		// Cleared up front so a failed search leaves no earlier user behind for ConnectionInvite.
		this.inviteUser_ = null;

		Singleton<API.Connector>.instance.SearchUser(delegate (API.Response _res)
		{
			this.scene_.DismissLoadingDialgog(null);

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionSearchUser : success");

				res = true;
				this.scene_.isConnect_ = false;

				// 取れた情報を詰める
				this.inviteUser_ = _res.ReadFriend();

				// Clearing before adding keeps the list at no more than one result, so the new
				// item is always named InviteItem_0.
				ClearInviteItems();

				if(null != this.inviteUser_)
				{
					GameObject go = (GameObject)GameObject.Instantiate(
											Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpGuildInviteItem.PrefabPath),
											Vector3.zero, Quaternion.identity);
					go.transform.parent = objListParent_.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					go.transform.name = "InviteItem_" + this.inviteItems_.Count;

					CmpGuildInviteItem gii = go.GetComponent<CmpGuildInviteItem>();
					if(gii)
					{
						gii.SetData(this.inviteUser_, this.scene_.parentDialog_);
						gii.clickDeleaget_ = OnItemClick;
					}
					this.inviteItems_.Add(go);
					this.gridInviteList_.Reposition();
				}

				// The own-id frame is hidden while a result is shown and comes back when there is
				// none.
				if(0 < this.inviteItems_.Count)
				{
					this.myIdFrame_.SetActive(false);
				}
				else
				{
					this.myIdFrame_.SetActive(true);
				}
			}
			else
			{
				TraceLogUtility.Log("ConnectionSearchUser : error");

				res = true;
				this.scene_.isConnect_ = false;

				int errorCode = 0;
				if(null != _res.resultInfo_)
				{
					errorCode = _res.resultInfo_.err_code_;
				}
				TraceLogUtility.Log("errorCode : " + errorCode);

				// ユーザーが見つからない
				if(13001 == errorCode)
				{
					ClearInviteItems();
					myIdFrame_.SetActive(true);
					windowUserNotFind_.OpenWindow();
				}
				else
				{
					// 通信でエラーが起きました。
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
					{
						if(Dialog.DialogButtonType.Positive == _type)
						{	// リトライ
							this.ConnectionSearchUser();
						}
					}, false);
				}
			}
		},
		searchUserId);

		while(false == res)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Invites inviteUser_, the user held from the last successful search.
	/// </summary>
	public void OnItemClick(API.FriendData _inviteUserData)
	{
		ConnectionInvite();
	}

	#endregion

	#region ユーザーID入力

	public void OnInputInviteId()
	{
		UpdateInputInviteId();
	}

	/// <summary>
	/// The hint shows only while the input is null or empty.
	/// </summary>
	private void UpdateInputInviteId()
	{
		if(string.IsNullOrEmpty(inputInviteId_.value))
		{
			inputInviteIdHint_.gameObject.SetActive(true);
		}
		else
		{
			inputInviteIdHint_.gameObject.SetActive(false);
		}
	}

	#endregion

	#region 招待

	private void ConnectionInvite()
	{
		if(true == this.scene_.isConnect_)
		{
			return;
		}

		StartCoroutine(this._ConnectionInvite());
	}

	private IEnumerator _ConnectionInvite()
	{
		TraceLogUtility.Log("ConnectionInvite : start");

		// Reads inviteUser_, which a successful search set before the clickable item existed.
		int  inviteUserId = inviteUser_.userId_;
		TraceLogUtility.Log("inviteUserId : " + inviteUserId);

		this.scene_.ShowLoadingDialog();

		bool res = false;

		this.scene_.isConnect_ = true;

		Singleton<API.Connector>.instance.SendInviteGuild(delegate (API.Response _res)
		{
			this.scene_.DismissLoadingDialgog(null);

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionInvite : success");

				res = true;
				this.scene_.isConnect_ = false;

				// On success, the sent window shows the invited user's name.
				windowInviteSend_.OpenWindow(inviteUser_.userName_);
			}
			else
			{
				TraceLogUtility.Log("ConnectionInvite : error");

				res = true;
				this.scene_.isConnect_ = false;

				int errorCode = 0;
				if(null != _res.resultInfo_)
				{
					errorCode = _res.resultInfo_.err_code_;
				}
				TraceLogUtility.Log("errorCode : " + errorCode);

				// 既にギルドに招待済み
				if(14014 == errorCode)
				{
					windowUserInvited_.OpenWindow();
				}
				else
				{
					// 通信でエラーが起きました。
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
					{
						if(Dialog.DialogButtonType.Positive == _type)
						{	// リトライ
							this.ConnectionInvite();
						}
					}, false);
				}
			}
		},
		inviteUserId);

		while(false == res)
		{
			yield return 0;
		}
	}

	#endregion

	#region OnClick

	/// <summary>
	/// Does nothing while a request is running or the input is empty, so no search is sent with an
	/// empty id.
	/// </summary>
	public void OnClickSearchButton()
	{
		if(true == this.scene_.isConnect_)
		{
			return;
		}

		// 未入力の場合は検索しない
		if(false == string.IsNullOrEmpty(inputInviteId_.value))
		{
			ConnectionSearchUser();
		}
	}

	#endregion
}
