/*
 * Confirms and sends one response for a set of guild notifications: deny a join request, approve
 * it, or cancel an invitation. The caller first hands over the members and notification ids
 * through SetListData and may set respondDelegate_. It then opens the window with one of the three
 * Open methods, each of which picks the mode. OpenSetup builds one list item per member and sets
 * the header and button texts for that mode. The done button maps the mode to a RespondType and
 * starts a coroutine. That coroutine waits for the server callback, then either closes the window
 * and runs respondDelegate_, or shows an error dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUIGuildJoinedManageWindow : CmpUIWindow, Dialog.DialogCallbackListener {
	
	public static readonly string PrefabPath = "Prefabs/Guild/GuildJoinedManageWindow";
	
	public static readonly string HeaderBaseText_Denial  = "入団申請を拒否してよろしいですか";
	public static readonly string HeaderBaseText_Approval = "入団申請を承認してよろしいですか";
	public static readonly string HeaderBaseText_Cancel   = "招待を取り消してよろしいですか";
	
	public static readonly string DoneButtonBaseText_Denial  = "拒否する";
	public static readonly string DoneButtonBaseText_Approval = "承認する";
	public static readonly string DoneButtonBaseText_Cancel   = "取り消し";
	
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000, 0.0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	
	private enum WindowMode {
		JoinedManageDenial,  // 入団申請拒否.
		JoinedManageApproval, // 入団申請承認.
		InviteCancel,         // 招待取り消し.
	}
	
	public CmpGuildScene baseScene_;
	
	public UILabel labelHeader_;
	public UILabel labelDoneButton_;
	
	public GameObject objListParent_;
	public UIGrid gridSelectList_;
	
	private bool isOverlap_ = false;
	
	private bool isConnect_ = false;
	
	private WindowMode windowMode_ = WindowMode.JoinedManageDenial;
	
	/// <summary>
	/// Holds the caller's list as passed in; OnDestroy clears it, and that also empties the
	/// caller's list.
	/// </summary>
	private List<API.GuildMember> selectUsers_ = null;
	
	private List<CmpGuildMemberItem> selectItems_ = new List<CmpGuildMemberItem>();
	
	/// <summary>
	/// A copy of the notification ids, sent unchanged with every response.
	/// </summary>
	private int[] notifyIds_ = null;
	
	public delegate void OnSuccessRespondDelegate();
	
	/// <summary>
	/// Runs only after a successful response, as the close callback, so the caller can refresh its
	/// data once the window has gone.
	/// </summary>
	public OnSuccessRespondDelegate respondDelegate_ = null;
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		baseScene_ = null;
		labelHeader_ = null;
		labelDoneButton_ = null;
		objListParent_ = null;
		gridSelectList_ = null;
		
		ClearSelectItems();
		selectItems_ = null;
		
		if(selectUsers_ != null) {
			selectUsers_.Clear();
		}
		selectUsers_ = null;
		
		notifyIds_ = null;
		
		respondDelegate_ = null;
	}
	
	protected override void Awake() {
		base.Awake();
	}
	
	protected override void OpenSetup() {
		base.OpenSetup();
		
		isConnect_ = false;
		
		isOverlap_ = false;
		
		// Removes the items left from the previous opening before building new ones. Without this
		// step, reopening would stack duplicate rows.
		ClearSelectItems();
		
		if(selectUsers_ != null) {
			for(int i=0;i<selectUsers_.Count;i++) {
				API.GuildMember memberData = selectUsers_[i];
				
				GameObject objItem = (GameObject)Instantiate(
						Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Default, CmpGuildMemberItem.PrefabPath),
						Vector3.zero, Quaternion.identity);
				objItem.transform.parent = objListParent_.transform;
				objItem.transform.localPosition = Vector3.zero;
				objItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				// The running count names the items SelectUserItem_0, SelectUserItem_1 and so on,
				// in the order of selectUsers_.
				objItem.transform.name = "SelectUserItem_" + selectItems_.Count;
				
				CmpGuildMemberItem script = objItem.GetComponent<CmpGuildMemberItem>();
				if(script) {
					script.SetData(memberData);
				}
				
				selectItems_.Add(script);
			}
			// Reposition is called once, after all items sit under the grid's parent, so the
			// layout is worked out for the full list.
			gridSelectList_.Reposition();
		}
		
		switch(windowMode_) {
		case WindowMode.JoinedManageDenial:
			labelHeader_.text = HeaderBaseText_Denial;
			labelDoneButton_.text = DoneButtonBaseText_Denial;
			break;
			
		case WindowMode.JoinedManageApproval:
			labelHeader_.text = HeaderBaseText_Approval;
			labelDoneButton_.text = DoneButtonBaseText_Approval;
			break;
			
		case WindowMode.InviteCancel:
			labelHeader_.text = HeaderBaseText_Cancel;
			labelDoneButton_.text = DoneButtonBaseText_Cancel;
			break;
		}
	}
	
	// Use this for initialization.
	void Start() {
		transform.localPosition = InvisibleAnchor;
		if(tweenControl_) {
			tweenControl_.Skip(false);
		}
	}
	
	// Update is called once per frame.
	void Update() {
	}
	
	public void Load() {
	}
	
	public void SetBaseScene(CmpGuildScene _baseScene) {
		baseScene_ = _baseScene;
	}
	
	public void SetListData(List<API.GuildMember> _selectUsers, List<int> _notifyIds) {
		selectUsers_ = _selectUsers;
		
		// A null or empty list leaves notifyIds_ as it was. A non-empty list, such as [5, 9], is
		// copied into a new array of length 2.
		if(_notifyIds != null && _notifyIds.Count > 0) {
			notifyIds_ = new int[_notifyIds.Count];
			for(int i=0;i<notifyIds_.Length;i++) {
				notifyIds_[i] = _notifyIds[i];
			}
		}
	}
	
	public void OpenDenialWindow() {
		windowMode_ = WindowMode.JoinedManageDenial;
		transform.localPosition = VisibleAnchor;
		Open();
	}
	
	public void OpenApprovalWindow() {
		windowMode_ = WindowMode.JoinedManageApproval;
		transform.localPosition = VisibleAnchor;
		Open();
	}
	
	public void OpenCancelWindow() {
		windowMode_ = WindowMode.InviteCancel;
		transform.localPosition = VisibleAnchor;
		Open();
	}
	
	public void SetHide() {
		transform.localPosition = InvisibleAnchor;
	}
	
	/// <summary>
	/// Destroys each item's GameObject and then empties the list, so OpenSetup can fill it again
	/// from scratch.
	/// </summary>
	public void ClearSelectItems() {
		if(selectItems_ != null) {
			foreach(CmpGuildMemberItem script in selectItems_) {
				GameObject objItem = script.gameObject;
				Destroy(objItem);
			}
			selectItems_.Clear();
		}
	}
	
	public void ConnectNotifyRespond(API.Connector.RespondType _respondType) {
		if(isConnect_) {
			return;
		}
		
		// The request is sent only when there is at least one selected member and at least one
		// notification id. Otherwise nothing happens and the window stays open.
		if(selectUsers_ != null && selectUsers_.Count > 0 &&
		   notifyIds_ != null && notifyIds_.Length > 0) {
			StartCoroutine(
					_ConnectNotifyRespond(_respondType)
			);
		}
	}
	
	private IEnumerator _ConnectNotifyRespond(API.Connector.RespondType _respondType) {
		TraceLogUtility.Log("ConnectNotifyRespond : start");
		
		if(baseScene_) {
			baseScene_.ShowLoadingDialog();
		}
		
		bool res = false;
		// isConnect_ is set before the request, so further calls to ConnectNotifyRespond return at
		// once until the callback clears it.
		isConnect_ = true;
		
		// The callback clears isConnect_ and sets res in both branches. Clearing isConnect_ lets
		// the retry in the error dialog pass the guard in ConnectNotifyRespond.
		Singleton<API.Connector>.instance.RespondGuildNotification(delegate(API.Response _res){
			if(baseScene_) {
				baseScene_.DismissLoadingDialgog(null);
			}
			
			if(_res.isSuccess()) {
				// 成功.
				TraceLogUtility.Log("ConnectNotifyRespond : success");
				
				res = true;
				isConnect_ = false;
				
				// respondDelegate_ is read when the close callback runs, not when it is created.
				// Changing respondDelegate_ before the close ends therefore still takes effect.
				closeFinishDelegate_ = delegate() {
					if(respondDelegate_ != null) {
						respondDelegate_();
					}
				};
				Close();
			}
			else {
				// 失敗.
				TraceLogUtility.Log("ConnectNotifyRespond : error");
				
				res = true;
				isConnect_ = false;
				
				int errCode = 0;
				if(_res.resultInfo_ != null) {
					errCode = _res.resultInfo_.err_code_;
				}
				// A full guild gets its own OK dialog only in approval mode. The same error in
				// deny or cancel mode goes to the generic error handler.
				if(errCode == (int)API.ErrorCode.ERR_GUILD_MEMBER_COUNT_OVER &&
				   windowMode_ == WindowMode.JoinedManageApproval) {
					// ギルド人数制限エラー.
					Dialog.DialogItem dialog = Dialog.DialogManager.CreateDialog("ギルド入団管理", string.Empty, "ギルドメンバーが上限一杯のため承認出来ません。",
							null, "OK", true, this, false, baseScene_.parentDialogSabs_.transform);
					dialog.Show();
				}
				else {
					// If the user picks the positive button, the same request is sent again with
					// the same RespondType.
					Singleton<API.Connector>.instance.LaunchError(_res,
							GameObject.Find("UI Root"),
							delegate(Dialog.DialogButtonType _type) {
						if(_type == Dialog.DialogButtonType.Positive) {
							ConnectNotifyRespond(_respondType);
						}
					}, false);
				}
			}
		}, notifyIds_, _respondType);
		
		// Polls once per frame until the callback has set res. The local variable is captured by
		// the callback.
		while(res == false) {
			yield return 0;
		}
		
		// Releases the click guard only after the server has answered.
		isOverlap_ = false;
	}
	
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type) {
		return true;
	}
	
	public void OnDismissDialog(int _id) {
	}
	
	public void OnClickStopButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		// An empty close callback replaces any callback an earlier success stored, so stopping
		// never triggers respondDelegate_.
		closeFinishDelegate_ = delegate() {
			// 何もしない.
		};
		Close();
	}
	
	public void OnClickDoneButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		switch(windowMode_) {
		case WindowMode.JoinedManageDenial:
			ConnectNotifyRespond(API.Connector.RespondType.DENY);
			break;
			
		case WindowMode.JoinedManageApproval:
			ConnectNotifyRespond(API.Connector.RespondType.ACCEPT);
			break;
			
		case WindowMode.InviteCancel:
			ConnectNotifyRespond(API.Connector.RespondType.CANCEL);
			break;
		}
		
		// The guard is released as soon as the coroutine starts. Repeated requests are held back
		// by isConnect_ instead.
		isOverlap_ = false;
	}
	
	public void OnClickCloseButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		closeFinishDelegate_ = delegate() {
			// 何もしない.
		};
		Close();
	}
}
