/*
 * Shows the guild search results and opens a join request window for the guild the player picks.
 * windowSearch_ hands each search result and its criteria to CreateGuildList, which stores the
 * criteria and rebuilds the result rows; Update copies the stored criteria into labels every
 * frame. Clicking a row stores the guild and fetches its members. On success the callback finds
 * the guild master among them, borrows the unit sprite from the matching row and opens
 * windowMember_'s request window. OnClickWindowTop reopens the search window with the last
 * criteria, and scene_.isConnect_ blocks a second fetch while one is pending.
 */
using UnityEngine;
using System.Collections;
using API;
using GuildData;
using Dialog;	// DialogCallbackListener, DialogItem, DialogManager

public class CmpGuildSceneSearch : MonoBehaviour, DialogCallbackListener
{
	public enum MenuType
	{
		None,
		Top,
	}
	public MenuType menuType_ { get; private set; }
	
	public CmpGuildScene scene_;
	public CmpUIGuildSearchWindow  windowSearch_;
	public CmpUIGuildMemberWindow windowMember_;

	public GameObject objListParent_;
	public UIGrid gridGuildList_;

	public UILabel labelName_;
	public UILabel labelJoinCondition_;
	public UILabel labelPolicy_;

	public GameObject menuTop_;
	
	/// <summary>
	/// Positions in the Statics join-condition and policy tables for the last search; they start at
	/// 0 and only CreateGuildList changes them.
	/// </summary>
	private int valueJoinConditionPos_;
	private int valuePolicyPos_;
	private string valueGuildName_ = string.Empty;
	
	/// <summary>
	/// Result rows in display order; each row's list position equals its index here.
	/// </summary>
	private System.Collections.Generic.List<CmpGuildItem> guildItems_ = new System.Collections.Generic.List<CmpGuildItem>();
	
	
	/// <summary>
	/// Guild whose members are being fetched; both the coroutine and its callback read it.
	/// </summary>
	private GuildData.GuildInfo selectGuildData_;
	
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
		// Search results from windowSearch_ arrive through this delegate.
		windowSearch_.searchDelegate_ = CreateGuildList;
	}
	
	//------------------------------------------------
	// Update is called once per frame
	//------------------------------------------------
	private void Update()
	{
		// Refreshed every frame from the stored criteria, so the stored positions must be valid
		// indexes into both string tables.
		labelName_.text = valueGuildName_;
		labelJoinCondition_.text = Statics.GUILD_JOIN_CONDITION_STR[valueJoinConditionPos_];
		labelPolicy_.text = Statics.GUILD_POLICY_STR[valuePolicyPos_];
	}
	
	private void OnDestroy()
	{
		scene_ = null;

		windowSearch_ = null;
		windowMember_ = null;
		
		objListParent_ = null;
		gridGuildList_ = null;

		labelName_ = null;
		labelJoinCondition_ = null;
		labelPolicy_ = null;

		menuTop_ = null;
		
		ClearGuildItems();
		guildItems_ = null;
		
		selectGuildData_ = null;
	}
	
	public void SetMenuType(MenuType _setMenuType)
	{
		menuTop_.SetActive(false);
		switch(_setMenuType)
		{
		case MenuType.None:
			break;
		case MenuType.Top:
			menuTop_.SetActive(true);
			break;
		}
		menuType_ = _setMenuType;
	}
	
	/// <summary>
	/// 検索結果からギルドリストを作成する
	/// </summary>
	public void CreateGuildList(API.Guild[] _guildDatas, int _joinConditionPos, int _policyPos, string _guildName)
	{
		TraceLogUtility.Log("CreateGuildList");
		valueJoinConditionPos_ = _joinConditionPos;
		valuePolicyPos_ = _policyPos;
		valueGuildName_ = _guildName;
		
		// Old rows are destroyed first, so a null result array leaves an empty list while the
		// labels still take the new criteria.
		ClearGuildItems();
		
		if (_guildDatas != null)
		{
			TraceLogUtility.Log("_guildDatas.Length:" + _guildDatas.Length);
			for (int i = 0; i < _guildDatas.Length; i++)
			{
				GameObject instance_row = (GameObject)Instantiate(Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpGuildItem.PrefabPath), Vector3.zero, Quaternion.identity);
				instance_row.transform.parent =  objListParent_.transform;
				instance_row.transform.localPosition = Vector3.zero;
				instance_row.transform.localScale = new Vector3(1, 1, 1);
				
				instance_row.transform.name = "GuildItem_" + guildItems_.Count;
				CmpGuildItem _cmpItem = instance_row.GetComponent<CmpGuildItem>();
				if(_cmpItem)
				{
					// The position is set before Add, so the third row gets position 2 and the
					// name GuildItem_2.
					_cmpItem.SetListPos(guildItems_.Count);
					_cmpItem.SetData(_guildDatas[i]);
					_cmpItem.clickDelegate_ = OnItemClick;
				}
				guildItems_.Add(_cmpItem);
			}
			gridGuildList_.Reposition();
		}
	}
	
	//------------------------------------------------
	// ギルドアイテムをクリックした時
	//------------------------------------------------
	public void OnItemClick(GuildData.GuildInfo _guildData, int _listPos)
	{
		//参加申請画面を出す
		selectGuildData_ = _guildData;
		// A null guild is ignored; otherwise the fetch is still dropped while scene_.isConnect_ is
		// set.
		if(selectGuildData_ != null)
		{
			ConnectionGetMemberList();
		}
	}

	private void ConnectionGetMemberList()
	{
		if(scene_.isConnect_)
			return;
		
		StartCoroutine(_ConnectionGetMemberList());
	}
	private IEnumerator _ConnectionGetMemberList()
	{
		TraceLogUtility.Log("ConnectionGetMemberList : start");
		
		// The guild id is taken when the request starts and is used again to find the matching
		// row.
		int guildId = selectGuildData_.GetGuildId();
		
		TraceLogUtility.Log("guildId : " + guildId);
		
		scene_.ShowLoadingDialog();
		
		bool res = false;
		scene_.isConnect_ = true;

		API.GuildMember[] members = null;

		Connector.APICallback apiCallback = delegate(API.Response _res)
		{
			scene_.DismissLoadingDialgog(null);
			
			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionGetMemberList : success");
				
				res = true;
				scene_.isConnect_ = false;
				
				members = _res.ReadGuildMembers();
				if(members != null)
				{
					Sprite sprite2d = null;
					API.GuildMember masterData = null;

					for(int i=0; i < members.Length; i++)
					{
						try
						{
							// Finds the member whose id equals the guild's masterUserId_; an
							// exception, for example from missing info data, is logged and the
							// loop moves on to the next member.
							if(members[i].id_ == selectGuildData_.infoData_.masterUserId_)
							{
								masterData = members[i];
								break;
							}
						}
						catch(System.Exception e)
						{
							TraceLogUtility.Log(e.ToString());
						}
					}
					
					for(int i=0; i < guildItems_.Count; i++)
					{
						try
						{
							// The unit sprite is taken from the displayed row of the same guild;
							// it stays null when no row matches.
							if(guildItems_[i].guildData_.infoData_.id_ == guildId)
							{
								sprite2d = guildItems_[i].imageUnit_.sprite2D;
								break;
							}
						}
						catch(System.Exception e)
						{
							TraceLogUtility.Log(e.ToString());
						}
					}

					// The request window opens only when the master was found; otherwise a
					// successful response shows nothing.
					if(selectGuildData_ != null && masterData != null)
					{
						// members.Length is passed as the guild's member count.
						windowMember_.OpenRequestWindow(selectGuildData_, masterData, sprite2d, members.Length);
					}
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
				
				// A disbanded guild gets a message dialog and no retry.
				if(err_code == (int)ErrorCode.ERR_GUILD_ALREADY_BREAKUP)
				{
					Dialog.DialogItem d = Dialog.DialogManager.CreateDialog("ギルド検索", string.Empty, ("すでに解散しているギルドです。"), null, "OK", true, this, false, scene_.parentDialogSabs_.transform);
					d.Show();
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
		
		while (res == false)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Each row is destroyed through its GameObject, and then the list is emptied.
	/// </summary>
	public void ClearGuildItems()
	{
		if(guildItems_ != null)
		{
			foreach(CmpGuildItem item in guildItems_) 
			{
				GameObject obj = item.gameObject;
				Destroy(obj); 
			}
			guildItems_.Clear();
		}
	}
	
	public bool OnClickDialog(int _id, DialogButtonType _type)
	{
		// The message dialogs created here take no action on any button.
		return true;
	}
	
	public void OnDismissDialog(int _id)
	{
		
	}
	
	public void OnClickWindowTop()
	{
		// Reopens the search window prefilled with the last search's criteria.
		windowSearch_.OpenWindow(valueJoinConditionPos_, valuePolicyPos_, valueGuildName_);
	}
}
