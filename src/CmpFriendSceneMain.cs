using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpFriendSceneMain : CmpBaseScene, Dialog.DialogCallbackListener
{
	public enum ConnectType
	{
		Request = 0,
		Approve = 1,
		Refuse = 2,
		Remove = 3,
		Cancel = 4
	}

	public delegate void LoadFinished();

	public delegate void LoadFriendsFinished(API.FriendData[] _friends);

	public enum Tab
	{
		Friend = 0,
		Notification = 1,
		Request = 2,
		Search = 3
	}

	public GameObject preFriendItem_;

	public GameObject preInfoWindow_;

	public GameObject preMessageSendWindow_;

	public GameObject preMessageListWindow_;

	public GameObject objTopTab_;

	public GameObject objIDSearch_;

	public UIScrollView scrollView_;

	public UILabel label_friendCount_;

	public UILabel label_nullText_;

	public CmpPresentBoxTopTabNotification notification_;

	public UIInput inputText_;

	private List<CmpFriendSceneItem> itemList_;

	private CmpFriendSceneItem searchItem_;

	private Dictionary<string, UnitAsset> unitAssetList_;

	private UnitOptionAsset unitOptionAsset_;

	private Tab tab_ = Tab.Friend;

	private bool TapSoundFlag;

	private ConnectType connectType_;

	private Dialog.DialogItem dialogItem_;

	private int actionFriendId_;

	private CmpUnitInfoWindow cmpUnitInfoWindow_;

	private int numFriend_;

	private int numNotification_;

	private GameObject messageSendWindow_;

	private GameObject messageListWindow_;

	private UnitOptionAsset optionAsset_;

	public override void _Awake()
	{
	}

	public override void _OnDestroy()
	{
		preMessageSendWindow_ = null;
		preMessageListWindow_ = null;
		messageSendWindow_ = null;
		messageListWindow_ = null;
		if (unitAssetList_ != null)
		{
			unitAssetList_.Clear();
			unitAssetList_ = null;
		}
		if (unitOptionAsset_ != null)
		{
			unitOptionAsset_.Clear();
			unitOptionAsset_ = null;
		}
		if (itemList_ != null)
		{
			itemList_.Clear();
			itemList_ = null;
		}
		if (optionAsset_ != null)
		{
			optionAsset_ = null;
		}
	}

	public override void _Start()
	{
		messageSendWindow_ = NGUITools.AddChild(GameObject.Find("UI Root"), preMessageSendWindow_);
		messageListWindow_ = NGUITools.AddChild(GameObject.Find("UI Root"), preMessageListWindow_);
		itemList_ = new List<CmpFriendSceneItem>();
		unitAssetList_ = new Dictionary<string, UnitAsset>();
		numFriend_ = 0;
		numNotification_ = 0;
		StartCoroutine(Load());
		FirstLoad(delegate
		{
			tab_ = Tab.Friend;
			TapTab(objTopTab_.transform.Find(tab_.ToString()).gameObject);
			TapSoundFlag = true;
			SetMyID(Singleton<UserDataManager>.instance.SeachKey);
			PlaySceneBGM(1f);
		});
	}

	public override void _Update()
	{
	}

	private IEnumerator Load()
	{
		yield return 0;
		bool ret = false;
		UnitOptionAsset.Load(delegate(UnitOptionAsset _data)
		{
			ret = true;
			optionAsset_ = _data;
		}, false);
		while (!ret)
		{
			yield return 0;
		}
		if (optionAsset_ != null)
		{
			yield return StartCoroutine(optionAsset_.ReadIcon());
			optionAsset_.CloseBundle();
		}
	}

	private void FirstLoad(LoadFinished _load)
	{
		LoadFriends(delegate(API.FriendData[] _friends)
		{
			if (_friends == null || _friends.Length == 0)
			{
				SetNumFriend(0);
			}
			else
			{
				SetNumFriend(_friends.Length);
			}
			LoadFriends(delegate(API.FriendData[] _notification)
			{
				if (_notification == null || _notification.Length == 0)
				{
					SetNumNotification(0);
				}
				else
				{
					SetNumNotification(_notification.Length);
				}
				_load();
			}, Tab.Notification);
		}, Tab.Friend);
	}

	private void LoadFriends(LoadFriendsFinished _load, Tab _Tab)
	{
		StartCoroutine(_LoadFriends(_load, _Tab));
	}

	private IEnumerator _LoadFriends(LoadFriendsFinished _load, Tab _Tab)
	{
		ShowLoadingDialog();
		yield return 0;
		bool isConnectFin = false;
		bool isConnectSuccess = false;
		API.FriendData[] friends = null;
		switch (_Tab)
		{
		case Tab.Friend:
			Singleton<API.Connector>.instance.GetFriendList(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					friends = _res.ReadFriends("friends");
					isConnectFin = true;
					isConnectSuccess = true;
				}
				else
				{
					TraceLogUtility.Log("FriendList: error");
					isConnectFin = true;
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
					{
						if (_type == Dialog.DialogButtonType.Positive)
						{
							LoadFriends(_load, _Tab);
						}
					}, false);
				}
			});
			break;
		case Tab.Notification:
			Singleton<API.Connector>.instance.GetFriendRequestList(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					friends = _res.ReadFriends("requests");
					isConnectFin = true;
					isConnectSuccess = true;
				}
				else
				{
					TraceLogUtility.Log("FriendList: error");
					isConnectFin = true;
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
					{
						if (_type == Dialog.DialogButtonType.Positive)
						{
							LoadFriends(_load, _Tab);
						}
					}, false);
				}
			});
			break;
		case Tab.Request:
			Singleton<API.Connector>.instance.GetFriendApplyingList(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					friends = _res.ReadFriends("requests");
					isConnectFin = true;
					isConnectSuccess = true;
				}
				else
				{
					TraceLogUtility.Log("FriendList: error");
					isConnectFin = true;
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
					{
						if (_type == Dialog.DialogButtonType.Positive)
						{
							LoadFriends(_load, _Tab);
						}
					}, false);
				}
			});
			break;
		case Tab.Search:
			isConnectFin = true;
			isConnectSuccess = true;
			break;
		}
		while (!isConnectFin)
		{
			yield return 0;
		}
		yield return 0;
		DismissLoadingDialgog(null);
		if (isConnectSuccess)
		{
			_load(friends);
		}
	}

	public void LoadFriendsList(Tab _tab)
	{
		StartCoroutine(_LoadFriendsList(_tab));
	}

	private IEnumerator _LoadFriendsList(Tab _tab)
	{
		ShowLoadingDialog();
		yield return 0;
		bool isConnectFin = false;
		if (itemList_ != null)
		{
			foreach (CmpFriendSceneItem item in itemList_)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
		yield return 0;
		API.FriendData[] friends = null;
		LoadFriends(delegate(API.FriendData[] _friends)
		{
			friends = _friends;
			ShowLoadingDialog();
			if (unitOptionAsset_ == null)
			{
				StartCoroutine(_LoadUnitPieceAssets(delegate
				{
					isConnectFin = true;
				}));
			}
			else
			{
				isConnectFin = true;
			}
		}, _tab);
		while (!isConnectFin)
		{
			yield return 0;
		}
		yield return StartCoroutine(_LoadUnitAssets(friends));
		CreateFriendItem(friends, _tab);
		yield return 0;
		DismissLoadingDialgog(null);
		yield return 0;
		scrollView_.transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
		scrollView_.ResetPosition();
	}

	private IEnumerator _LoadUserDatail(API.FriendData _data, LoadFriendsFinished _load)
	{
		ShowLoadingDialog();
		yield return 0;
		Singleton<API.Connector>.instance.UserDatail(delegate(API.Response _res)
		{
			DismissLoadingDialgog(null);
			if (_res.isSuccess())
			{
				API.FriendData detail = _res.ReadFriendDatail(_data);
				_load(new API.FriendData[1] { detail });
			}
			else
			{
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
				{
					if (_type == Dialog.DialogButtonType.Positive)
					{
						StartCoroutine(_LoadUserDatail(_data, _load));
					}
				}, false);
			}
		}, _data.userId_);
	}

	private IEnumerator _LoadUnitAssets(API.FriendData[] _friends)
	{
		yield return 0;
		if (_friends == null)
		{
			yield break;
		}
		for (int i = 0; i < _friends.Length; i++)
		{
			bool ret = false;
			if (_friends[i] == null)
			{
				continue;
			}
			if (_friends[i].unit_ == null)
			{
				continue;
			}
			string imgName = _friends[i].unit_.master_.imgName_;
			if (!unitAssetList_.ContainsKey(imgName))
			{
				UnitAsset.Load(imgName, delegate(UnitAsset _data)
				{
					if (_data.isSuccess())
					{
						_data.ReadFrontSprite();
						_data.ReadIconSprite();
						_data.CloseBundle();
					}
					ret = true;
					unitAssetList_.Add(imgName, _data);
				});
				while (!ret)
				{
					yield return 0;
				}
			}
		}
	}

	private IEnumerator _LoadUnitPieceAssets(LoadFinished _load)
	{
		yield return 0;
		bool ret = false;
		UnitOptionAsset.Load(delegate(UnitOptionAsset _data)
		{
			unitOptionAsset_ = _data;
			ret = true;
		}, true);
		while (!ret)
		{
			yield return 0;
		}
		_load();
	}

	private IEnumerator _FriendDataAction()
	{
		ShowLoadingDialog();
		yield return 0;
		bool isConnectFin = false;
		bool isConnectSuccess = false;
		if (connectType_ == ConnectType.Remove)
		{
			Singleton<API.Connector>.instance.RemoveFriend(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					isConnectFin = true;
					isConnectSuccess = true;
					SetNumFriend(numFriend_ - 1);
				}
				else
				{
					int errorCode = 0;
					if (_res.resultInfo_ != null)
					{
						errorCode = _res.resultInfo_.err_code_;
					}
					DismissLoadingDialgog(null);
					TraceLogUtility.Log("Remove: error " + errorCode);
					isConnectFin = true;
					if (CheckFriendErrorCode(errorCode))
					{
						CreateErrorWindow(errorCode, connectType_);
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(_FriendDataAction());
							}
						}, false);
					}
				}
			}, actionFriendId_);
		}
		else if (connectType_ == ConnectType.Approve)
		{
			Singleton<API.Connector>.instance.ApproveFriend(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					isConnectFin = true;
					isConnectSuccess = true;
					SetNumFriend(numFriend_ + 1);
					SetNumNotification(numNotification_ - 1);
				}
				else
				{
					int errorCode = 0;
					if (_res.resultInfo_ != null)
					{
						errorCode = _res.resultInfo_.err_code_;
					}
					DismissLoadingDialgog(null);
					TraceLogUtility.Log("Approve: error " + errorCode);
					isConnectFin = true;
					if (CheckFriendErrorCode(errorCode))
					{
						CreateErrorWindow(errorCode, connectType_);
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(_FriendDataAction());
							}
						}, false);
					}
				}
			}, actionFriendId_);
		}
		else if (connectType_ == ConnectType.Refuse)
		{
			Singleton<API.Connector>.instance.RefuseFriend(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					isConnectFin = true;
					isConnectSuccess = true;
					SetNumNotification(numNotification_ - 1);
				}
				else
				{
					int errorCode = 0;
					if (_res.resultInfo_ != null)
					{
						errorCode = _res.resultInfo_.err_code_;
					}
					DismissLoadingDialgog(null);
					TraceLogUtility.Log("Refuse: error " + errorCode);
					isConnectFin = true;
					if (CheckFriendErrorCode(errorCode))
					{
						CreateErrorWindow(errorCode, connectType_);
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(_FriendDataAction());
							}
						}, false);
					}
				}
			}, actionFriendId_);
		}
		else if (connectType_ == ConnectType.Request)
		{
			TraceLogUtility.Log(actionFriendId_ + ":id");
			Singleton<API.Connector>.instance.RequestFriend(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					isConnectFin = true;
					isConnectSuccess = true;
				}
				else
				{
					int errorCode = 0;
					if (_res.resultInfo_ != null)
					{
						errorCode = _res.resultInfo_.err_code_;
					}
					DismissLoadingDialgog(null);
					TraceLogUtility.Log("Request: error " + errorCode);
					isConnectFin = true;
					if (CheckFriendErrorCode(errorCode))
					{
						CreateErrorWindow(errorCode, connectType_);
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(_FriendDataAction());
							}
						}, false);
					}
				}
			}, actionFriendId_);
		}
		else if (connectType_ == ConnectType.Cancel)
		{
			Singleton<API.Connector>.instance.CancelFriend(delegate(API.Response _res)
			{
				if (_res.isSuccess())
				{
					isConnectFin = true;
					isConnectSuccess = true;
				}
				else
				{
					int errorCode = 0;
					if (_res.resultInfo_ != null)
					{
						errorCode = _res.resultInfo_.err_code_;
					}
					DismissLoadingDialgog(null);
					TraceLogUtility.Log("Cancel: error " + errorCode);
					isConnectFin = true;
					if (CheckFriendErrorCode(errorCode))
					{
						CreateErrorWindow(errorCode, connectType_);
					}
					else
					{
						Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(_FriendDataAction());
							}
						}, false);
					}
				}
			}, actionFriendId_);
		}
		while (!isConnectFin)
		{
			yield return 0;
		}
		yield return 0;
		dialogItem_.Dismiss();
		if (isConnectSuccess)
		{
			yield return StartCoroutine(_LoadFriendsList(tab_));
			if (connectType_ == ConnectType.Remove)
			{
				if (cmpUnitInfoWindow_ != null)
				{
					cmpUnitInfoWindow_.OnTap_Close();
				}
				Dialog.DialogItem dialogItem = Dialog.DialogManager.CreateDialog("フレンド解除", string.Empty, "フレンドを解除しました。", null, "OK", true, this, false, GameObject.Find("UI Root").transform);
				dialogItem.Show();
			}
			if (connectType_ == ConnectType.Request)
			{
				Dialog.DialogItem dialogItem = Dialog.DialogManager.CreateDialog("フレンド申請", string.Empty, "このプレイヤーに\nフレンド申請を送りました。", null, "OK", true, this, false, GameObject.Find("UI Root").transform);
				dialogItem.Show();
			}
			if (connectType_ == ConnectType.Cancel)
			{
				Dialog.DialogItem dialogItem = Dialog.DialogManager.CreateDialog("フレンド申請", string.Empty, "フレンド申請を取り消しました。", null, "OK", true, this, false, GameObject.Find("UI Root").transform);
				dialogItem.Show();
			}
		}
	}

	private IEnumerator _SearchUser(string _id)
	{
		ShowLoadingDialog();
		yield return 0;
		bool isConnectSuccess = false;
		bool isConnectFin = false;
		API.FriendData friend = null;
		Singleton<API.Connector>.instance.SearchUser(delegate(API.Response _res)
		{
			if (_res.isSuccess())
			{
				friend = _res.ReadFriend();
				isConnectFin = true;
				isConnectSuccess = true;
			}
			else
			{
				int errorCode = 0;
				if (_res.resultInfo_ != null)
				{
					errorCode = _res.resultInfo_.err_code_;
				}
				if (errorCode == (int)API.ErrorCode.ERR_OTHERS_USER_NOT_FOUND)
				{
					isConnectFin = true;
					isConnectSuccess = true;
				}
				else
				{
					TraceLogUtility.Log("Search: error");
					isConnectFin = true;
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
					{
						if (_type == Dialog.DialogButtonType.Positive)
						{
						}
					}, false);
				}
			}
		}, _id);
		while (!isConnectFin)
		{
			yield return 0;
		}
		if (isConnectSuccess)
		{
			if ((bool)searchItem_)
			{
				GameObject.Destroy(searchItem_.gameObject);
			}
			yield return 0;
			if (friend != null)
			{
				yield return StartCoroutine(_LoadUnitAssets(new API.FriendData[1] { friend }));
				CreateSearchUserItem(friend);
			}
			else
			{
				Dialog.DialogItem dialogItem = Dialog.DialogManager.CreateDialog("フレンド申請", string.Empty, "該当するプレイヤーが\n見つかりませんでした。", null, "OK", true, this, false, GameObject.Find("UI Root").transform);
				dialogItem.Show();
			}
		}
		yield return 0;
		DismissLoadingDialgog(null);
	}

	private void CreateFriendItem(API.FriendData[] _friends, Tab _tab)
	{
		itemList_.Clear();
		if (_friends == null || _friends.Length == 0)
		{
			label_nullText_.gameObject.SetActive(true);
			string text = string.Empty;
			switch (_tab)
			{
			case Tab.Friend:
				text = "現在フレンドはいません";
				SetNumFriend(0);
				break;
			case Tab.Notification:
				text = "現在フレンド通知はありません";
				SetNumNotification(0);
				break;
			case Tab.Request:
				text = "申請中のフレンドはいません";
				break;
			}
			label_nullText_.text = text;
			return;
		}
		label_nullText_.gameObject.SetActive(false);
		GameObject grid = scrollView_.transform.FindChild("Grid").gameObject;
		for (int i = 0; i < _friends.Length; i++)
		{
			GameObject itemObject = NGUITools.AddChild(grid, preFriendItem_);
			Sprite sprite = null;
			if (_friends[i].unit_ != null)
			{
				sprite = unitAssetList_[_friends[i].unit_.master_.imgName_].GetIconSprite();
			}
			CmpFriendSceneItem item = itemObject.GetComponent<CmpFriendSceneItem>();
			item.SetData(_friends[i], _tab, sprite, this, optionAsset_);
			itemList_.Add(item);
		}
		switch (_tab)
		{
		case Tab.Friend:
			SetNumFriend(_friends.Length);
			break;
		case Tab.Notification:
			SetNumNotification(_friends.Length);
			break;
		}
	}

	private void CreateSearchUserItem(API.FriendData _friend)
	{
		GameObject itemObject = NGUITools.AddChild(objIDSearch_, preFriendItem_);
		Sprite sprite = null;
		if (_friend.unit_ != null)
		{
			sprite = unitAssetList_[_friend.unit_.master_.imgName_].GetIconSprite();
		}
		CmpFriendSceneItem item = itemObject.GetComponent<CmpFriendSceneItem>();
		item.SetData(_friend, Tab.Search, sprite, this, optionAsset_);
		itemObject.transform.localPosition = new Vector3(-360f, 105f, 0f);
		searchItem_ = item;
	}

	private void CreateErrorWindow(API.ErrorCode _errorCode, ConnectType _connectType)
	{
		CreateErrorWindow((int)_errorCode, _connectType);
	}

	private void CreateErrorWindow(int _errorCode, ConnectType _connectType)
	{
		TraceLogUtility.Log("CreateErrorWindow");
		Dialog.DialogItem dialogItem = null;
		string titleSuffix = string.Empty;
		string actionName = string.Empty;
		string message = string.Empty;
		switch (_connectType)
		{
		case ConnectType.Request:
		case ConnectType.Cancel:
			titleSuffix = "申請";
			break;
		case ConnectType.Approve:
		case ConnectType.Refuse:
			titleSuffix = "承認";
			break;
		case ConnectType.Remove:
			titleSuffix = "解除";
			break;
		}
		switch (_connectType)
		{
		case ConnectType.Request:
			actionName = "申請";
				break;
			case ConnectType.Approve:
			actionName = "承認";
				break;
			case ConnectType.Refuse:
			actionName = "拒否";
				break;
			case ConnectType.Remove:
			actionName = "解除";
				break;
			case ConnectType.Cancel:
			actionName = "取消";
				break;
			}
		switch (_errorCode)
		{
		case (int)API.ErrorCode.ERR_FRIEND_REQUEST_ALREDY_EXIST:
			message = "このプレイヤーはすでに\nフレンド申請を送信しています。";
			break;
		case (int)API.ErrorCode.ERR_FRIEND_INVALID_TARGET_ID:
			break;
			case (int)API.ErrorCode.ERR_FRIEND_NO_REQUEST:
			case (int)API.ErrorCode.ERR_FRIEND_REQUEST_NOT_FOUND:
			message = actionName + "に失敗しました。";
			TapTab(objTopTab_.transform.Find(tab_.ToString()).gameObject);
			break;
			case (int)API.ErrorCode.ERR_FRIEND_ALREDY_FRIEND:
			message = "このプレイヤーはすでにフレンドに\nなっています。";
			break;
			case (int)API.ErrorCode.ERR_FRIEND_MY_MAX_FRIEND:
			message = "フレンド枠が\n上限に達しているため\n承認できませんでした。";
			break;
			case (int)API.ErrorCode.ERR_FRIEND_TARGET_MAX_FRIEND:
			message = "相手のフレンド枠が\n上限に達しているため\n" + actionName + "できませんでした。";
			break;
		}
		if (message.Length > 0)
		{
			dialogItem = Dialog.DialogManager.CreateDialog("フレンド" + titleSuffix, string.Empty, message, null, "OK", true, this, false, GameObject.Find("UI Root").transform);
		}
		if (dialogItem != null)
		{
			TraceLogUtility.Log("show ErrorWindow");
			dialogItem.Show();
		}
	}

	public void SetNumFriend(int _numFriend)
	{
		numFriend_ = _numFriend;
		label_friendCount_.text = string.Empty + _numFriend;
	}

	public void SetNumNotification(int _numNotification)
	{
		numNotification_ = _numNotification;
		notification_.SetData(_numNotification);
	}

	private void SetMyID(string _text)
	{
		objIDSearch_.transform.FindChild("MyID/Value").GetComponent<UILabel>().text = _text;
	}

	public void SetWindow(Dialog.DialogItem _dialog, int _friendId, ConnectType _connectType)
	{
		dialogItem_ = _dialog;
		actionFriendId_ = _friendId;
		connectType_ = _connectType;
		if (dialogItem_ != null)
		{
			dialogItem_.Show();
		}
	}

	public void RequestSearchFriend(int _friendId, API.FriendData _friendData)
	{
		actionFriendId_ = _friendId;
		connectType_ = ConnectType.Request;
		LoadFriends(delegate(API.FriendData[] _friends)
		{
			API.FriendData[] friendList = _friends;
			int friendIndex = -1;
			for (int i = 0; friendList != null && i < friendList.Length; i++)
			{
				if (friendList[i].userId_ == _friendId)
				{
					friendIndex = i;
					break;
				}
			}
			if (friendIndex != -1)
			{
				CreateErrorWindow(API.ErrorCode.ERR_FRIEND_ALREDY_FRIEND, ConnectType.Request);
			}
			else
			{
				dialogItem_ = Dialog.DialogManager.CreateDialog("フレンド申請", string.Empty, _friendData.userName_ + "さんに申請を送ります。\nよろしいですか?", "いいえ", "はい", true, this, false, GameObject.Find("UI Root").transform);
				dialogItem_.Show();
			}
		}, Tab.Friend);
	}

	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		if (_type == Dialog.DialogButtonType.Positive && dialogItem_ != null && dialogItem_.id_ == _id)
		{
			StartCoroutine(_FriendDataAction());
			return false;
		}
		return true;
	}

	public void OnDismissDialog(int _id)
	{
		if (dialogItem_ != null && dialogItem_.lastButtonType_ == Dialog.DialogButtonType.Positive && dialogItem_.id_ == _id)
		{
		}
	}

	public void CreateInfoWindow(API.FriendData _friendData, System.Action _callBack = null)
	{
		StartCoroutine(_LoadUserDatail(_friendData, delegate(API.FriendData[] _data)
		{
			if (_data != null)
			{
				API.FriendData friendData = _data[0];
				if (friendData == null || friendData.unit_ == null)
				{
					return;
				}
				GameObject window = NGUITools.AddChild(GameObject.Find("UI Root"), preInfoWindow_);
				cmpUnitInfoWindow_ = window.GetComponent<CmpUnitInfoWindow>();
				string imgName_ = friendData.unit_.master_.imgName_;
				if (unitAssetList_.ContainsKey(imgName_))
				{
					Sprite frontSprite = unitAssetList_[imgName_].GetFrontSprite();
					if (_callBack != null)
					{
						cmpUnitInfoWindow_.friendRemoveDelegate_ = delegate
						{
							_callBack();
						};
					}
					else
					{
						cmpUnitInfoWindow_.friendRemoveDelegate_ = null;
					}
					cmpUnitInfoWindow_.SetMode(CmpUnitInfoWindow.Mode.FRIEND);
					cmpUnitInfoWindow_.SetData(friendData.unit_, frontSprite, unitOptionAsset_.GetUnitKoma(friendData.unit_.master_.rarity_), unitOptionAsset_.GetIcon(friendData.unit_.master_.unitType_), friendData);
					cmpUnitInfoWindow_.delegate_ = delegate
					{
						Object.Destroy(window);
						cmpUnitInfoWindow_ = null;
					};
				}
			}
		}));
	}

	public void TapSearchButton()
	{
		TraceLogUtility.Log("Input:" + inputText_.value);
		if (Singleton<UserDataManager>.instance.SeachKey != inputText_.value)
		{
			StartCoroutine(_SearchUser(inputText_.value));
		}
	}

	public void TapMessageSendButton(int _sendUserId)
	{
		CmpUIMessageSendWindow sendWindow = messageSendWindow_.GetComponent<CmpUIMessageSendWindow>();
		if (sendWindow != null)
		{
			sendWindow.OpenWindow(_sendUserId, this);
		}
	}

	public void TapMessageListButton()
	{
		CmpUIMessageHistoryWindow historyWindow = messageListWindow_.GetComponent<CmpUIMessageHistoryWindow>();
		GoogleAnalyticsEvent("コメント");
		if (historyWindow != null)
		{
			historyWindow.OpenWindow(Singleton<UserDataManager>.instance.UserName, this);
		}
	}

	public void TapTab(GameObject _obj)
	{
		for (int i = 0; i < 4; i++)
		{
			if (_obj.name == ((Tab)i).ToString())
			{
				if (i == 3)
				{
					objIDSearch_.SetActive(true);
				}
				else
				{
					objIDSearch_.SetActive(false);
				}
				tab_ = (Tab)i;
				switch ((Tab)i)
				{
				case Tab.Friend:
					GoogleAnalyticsEvent("フレンド");
					break;
				case Tab.Notification:
					GoogleAnalyticsEvent("通知");
					break;
				case Tab.Request:
					GoogleAnalyticsEvent("申請中");
					break;
				case Tab.Search:
					GoogleAnalyticsEvent("検索");
					break;
				}
				CmpTabControl tabControl = _obj.GetComponent<CmpTabControl>();
				if ((bool)tabControl)
				{
					tabControl.OnTabToggleChangeDelegate(_bEnable: true);
					if (TapSoundFlag)
					{
						Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
					}
				}
			}
			else
			{
				GameObject tabObject = objTopTab_.transform.FindChild(((Tab)i).ToString()).gameObject;
				if ((bool)tabObject)
				{
					CmpTabControl otherTabControl = tabObject.GetComponent<CmpTabControl>();
					if ((bool)otherTabControl)
					{
						otherTabControl.OnTabToggleChangeDelegate(_bEnable: false);
					}
				}
			}
		}
		LoadFriendsList(tab_);
	}

	private bool CheckFriendErrorCode(API.ErrorCode _errorCode)
	{
		return CheckFriendErrorCode((int)_errorCode);
	}

	private bool CheckFriendErrorCode(int _errorCode)
	{
		if (_errorCode == (int)API.ErrorCode.ERR_FRIEND_REQUEST_ALREDY_EXIST || _errorCode == (int)API.ErrorCode.ERR_FRIEND_NO_REQUEST || _errorCode == (int)API.ErrorCode.ERR_FRIEND_REQUEST_NOT_FOUND || _errorCode == (int)API.ErrorCode.ERR_FRIEND_ALREDY_FRIEND || _errorCode == (int)API.ErrorCode.ERR_FRIEND_MY_MAX_FRIEND || _errorCode == (int)API.ErrorCode.ERR_FRIEND_TARGET_MAX_FRIEND)
		{
			return true;
		}
		return false;
	}

	public void TapBackButton()
	{
		GoogleAnalyticsEvent("戻るボタン");
		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = false;
		Singleton<FadeManager>.instance.LoadLevel("HomeScene");
	}

	private void GoogleAnalyticsEvent(string _label)
	{
		GoogleAnalyticsManager.Instance.LogEvent("行動検証", "メニュー>フレンド", _label, 1L);
	}
}
