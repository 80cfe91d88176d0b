/*
 * Shows a guild's profile, its master's details and its member count. From here the player can
 * send a join request or withdraw one. The Open methods store the data and the mode, and OpenSetup
 * fills the labels and shows one of two buttons. Each button opens a confirmation sub-window, and
 * Start wires that sub-window's delegate back to ConnectJoinRequest or ConnectJoinCancel. A
 * successful request closes this window and restarts the guild scene; errors show dialogs that may
 * retry.
 */
using UnityEngine;
using System.Collections;

public class CmpUIGuildMemberWindow : CmpUIWindow, Dialog.DialogCallbackListener {
	
	public static readonly string PrefabPath = "Prefabs/Guild/GuildMemberWindow";
	
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000, 0.0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;
	
	private enum WindowMode {
		JoinRequest,
		JoinCancel,
	}
	
	public CmpGuildScene baseScene_;
	
	/// <summary>
	/// Confirmation sub-windows. Their button delegates are assigned in Start and lead back to the
	/// connect methods of this window.
	/// </summary>
	public CmpUIGuildSendRequestWindow windowRequest_;
	public CmpUIGuildCancelRequestWindow windowCancel_;
	
	public UILabel labelGuildName_;
	public UILabel labelMemberName_;
	public UILabel labelMemberNum_;
	public UILabel labelUnitLevel_;
	public UILabel labelMercenaryLevel_;
	public UI2DSprite imageUnit_;
	public UILabel labelJoinCondition_;
	public UILabel labelPolicy_;
	
	public GameObject buttonRequest_;
	public GameObject buttonCancel_;
	
	private bool isOverlap_ = false;
	
	private bool isConnect_ = false;
	
	public GuildData.GuildInfo guildData_ = null;
	public API.GuildMember guildMasterInfo_ = null;
	
	private Sprite unitImage_ = null;
	
	private WindowMode windowMode_ = WindowMode.JoinRequest;
	
	private int memberNum_ = 0;
	/// <summary>
	/// The notification id sent when withdrawing a request. It is set only by OpenCancelWindow;
	/// request mode leaves the earlier value.
	/// </summary>
	private int cancelJoinRequestId_ = 0;
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		baseScene_ = null;
		
		windowRequest_ = null;
		windowCancel_ = null;
		
		labelGuildName_ = null;
		labelMemberName_ = null;
		labelUnitLevel_ = null;
		labelMercenaryLevel_ = null;
		imageUnit_ = null;
		labelJoinCondition_ = null;
		labelPolicy_ = null;
		
		buttonRequest_ = null;
		buttonCancel_ = null;
		
		guildData_ = null;
		guildMasterInfo_ = null;
		
		unitImage_ = null;
	}
	
	protected override void Awake() {
		base.Awake();
	}
	
	protected override void OpenSetup() {
		base.OpenSetup();
		
		isConnect_ = false;
		
		isOverlap_ = false;
		
		// The labels are filled only when both the guild data and the master data are present.
		// Otherwise they keep whatever they showed before.
		if(guildData_ != null && guildMasterInfo_ != null) {
			// The join condition and policy positions index text arrays. Each value is shown as
			// its matching entry.
			labelJoinCondition_.text = GuildData.Statics.GUILD_JOIN_CONDITION_STR[guildData_.GetJoinConditionPos()];
			labelPolicy_.text = GuildData.Statics.GUILD_POLICY_STR[guildData_.GetPolicyPos()];
			
			labelGuildName_.text = guildData_.GetGuildName();
			
			labelMemberName_.text = guildMasterInfo_.userName_;
			// The count is shown after a fixed prefix. For example, memberNum_ 12 shows that
			// prefix followed by 12.
			labelMemberNum_.text = "現在の所属団員数：" + memberNum_;
			// Level labels are built by adding text, so unitLevel_ 30 shows "Lv30".
			labelUnitLevel_.text = "Lv" + guildMasterInfo_.unitLevel_;
			labelMercenaryLevel_.text = "傭兵団Lv" + guildMasterInfo_.mercenaryLevel_;
			
			imageUnit_.sprite2D = unitImage_;
		}
		
		// Exactly one of the two buttons is active, chosen by the mode set in the Open method
		// used.
		switch(windowMode_) {
		case WindowMode.JoinRequest:
			buttonRequest_.SetActive(true);
			buttonCancel_.SetActive(false);
			break;
			
		case WindowMode.JoinCancel:
			buttonRequest_.SetActive(false);
			buttonCancel_.SetActive(true);
			break;
		}
	}
	
	// Use this for initialization.
	void Start() {
		// The sub-window delegates are wired once, in Start, rather than on every opening.
		windowRequest_.requestButtonDelegate_ = OnClickRequestButtonDelegate;
		windowCancel_.cancelButtonDelegate_ = OnClickCancelButtonDelegate;
		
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
	
	/// <summary>
	/// Shared by both public Open methods. Data is stored, and the window is shown, only when both
	/// the guild and the master are non-null.
	/// </summary>
	private void OpenWindow(GuildData.GuildInfo _guildData, API.GuildMember _guildMasterInfo, Sprite _unitImage, int _memberNum) {
		if(_guildData != null && _guildMasterInfo != null) {
			guildData_ = _guildData;
			guildMasterInfo_ = _guildMasterInfo;
			
			unitImage_ = _unitImage;
			
			memberNum_ = _memberNum;
			
			transform.localPosition = VisibleAnchor;
			Open();
		}
	}
	
	public void OpenRequestWindow(GuildData.GuildInfo _guildData, API.GuildMember _guildMasterInfo, Sprite _unitImage, int _memberNum) {
		if(_guildData != null && _guildMasterInfo != null) {
			windowMode_ = WindowMode.JoinRequest;
			OpenWindow(_guildData, _guildMasterInfo, _unitImage, _memberNum);
		}
	}
	
	/// <summary>
	/// The mode and the id are set before OpenWindow, so OpenSetup shows the cancel button for this
	/// request.
	/// </summary>
	public void OpenCancelWindow(GuildData.GuildInfo _guildData, API.GuildMember _guildMasterInfo, Sprite _unitImage, int _memberNum, int _cancelJoinRequestId) {
		if(_guildData != null && _guildMasterInfo != null) {
			windowMode_ = WindowMode.JoinCancel;
			cancelJoinRequestId_ = _cancelJoinRequestId;
			
			OpenWindow(_guildData, _guildMasterInfo, _unitImage, _memberNum);
		}
	}
	
	public void SetHide() {
		transform.localPosition = InvisibleAnchor;
	}
	
	/// <summary>
	/// isConnect_ blocks a second coroutine while a request is still waiting for its reply.
	/// </summary>
	public void ConnectJoinRequest() {
		if(isConnect_) {
			return;
		}
		
		StartCoroutine(
				_ConnectJoinRequest()
		);
	}
	
	private IEnumerator _ConnectJoinRequest() {
		TraceLogUtility.Log("ConnectJoinRequest : start");
		
		if(baseScene_) {
			baseScene_.ShowLoadingDialog();
		}
		
		bool res = false;
		isConnect_ = true;
		
		// The guild id is read at send time from the guildData_ stored by the last Open call.
		int guildId = guildData_.GetGuildId();
		
		Singleton<API.Connector>.instance.SendJoinRequest(delegate(API.Response _res){
			if(baseScene_) {
				baseScene_.DismissLoadingDialgog(null);
			}
			
			if(_res.isSuccess()) {
				// 成功.
				TraceLogUtility.Log("ConnectJoinRequest : success");
				
				res = true;
				isConnect_ = false;
				
				// On success, the whole guild scene is restarted once this window has finished
				// closing.
				closeFinishDelegate_ = delegate() {
					if(baseScene_) {
						baseScene_.ReStartGuildScene();
					}
				};
				Close();
			}
			else {
				// 失敗.
				TraceLogUtility.Log("ConnectJoinRequest : error");
				
				res = true;
				isConnect_ = false;
				
				int errCode = 0;
				if(_res.resultInfo_ != null) {
					errCode = _res.resultInfo_.err_code_;
				}
				// An earlier request and a dissolved guild each get a fixed OK dialog with no
				// retry. Any other error goes to LaunchError, which offers a retry.
				if(errCode == (int)API.ErrorCode.ERR_GUILD_ALREADY_REQUEST) {
					// ギルド加入申請済みエラー.
					Dialog.DialogItem dialog = Dialog.DialogManager.CreateDialog("ギルド加入申請", string.Empty, "すでに加入申請を送信済みです。",
							null, "OK", true, this, false, baseScene_.parentDialogSabs_.transform);
					dialog.Show();
				}
				else if(errCode == (int)API.ErrorCode.ERR_GUILD_ALREADY_BREAKUP) {
					// ギルド解散済みエラー.
					Dialog.DialogItem dialog = Dialog.DialogManager.CreateDialog("ギルド加入申請", string.Empty, "すでに解散しているギルドです。",
							null, "OK", true, this, false, baseScene_.parentDialogSabs_.transform);
					dialog.Show();
				}
				else {
					Singleton<API.Connector>.instance.LaunchError(_res,
							GameObject.Find("UI Root"),
							delegate(Dialog.DialogButtonType _type) {
						if(_type == Dialog.DialogButtonType.Positive) {
							// isConnect_ was already cleared above, so this retry starts a new
							// coroutine.
							ConnectJoinRequest();
						}
					}, false);
				}
			}
		}, guildId);
		
		while(res == false) {
			yield return 0;
		}
		
		isOverlap_ = false;
	}
	
	public void ConnectJoinCancel() {
		if(isConnect_) {
			return;
		}
		
		StartCoroutine(
				_ConnectJoinCancel()
		);
	}
	
	private IEnumerator _ConnectJoinCancel() {
		TraceLogUtility.Log("ConnectJoinCancel : start");
		
		if(baseScene_) {
			baseScene_.ShowLoadingDialog();
		}
		
		bool res = false;
		isConnect_ = true;
		
		// The stored id is copied when the coroutine starts and is sent with the CANCEL response
		// type.
		int notificationId = cancelJoinRequestId_;
		
		Singleton<API.Connector>.instance.RespondMyGuildNotification(delegate(API.Response _res){
			if(baseScene_) {
				baseScene_.DismissLoadingDialgog(null);
			}
			
			if(_res.isSuccess()) {
				// 成功.
				TraceLogUtility.Log("ConnectJoinCancel : success");
				
				res = true;
				isConnect_ = false;
				
				closeFinishDelegate_ = delegate() {
					if(baseScene_) {
						baseScene_.ReStartGuildScene();
					}
				};
				Close();
			}
			else {
				// 失敗.
				TraceLogUtility.Log("ConnectJoinCancel : error");
				
				res = true;
				isConnect_ = false;
				
				Singleton<API.Connector>.instance.LaunchError(_res,
						GameObject.Find("UI Root"),
						delegate(Dialog.DialogButtonType _type) {
					if(_type == Dialog.DialogButtonType.Positive) {
						ConnectJoinCancel();
					}
				}, false);
			}
		}, notificationId, API.Connector.RespondType.CANCEL);
		
		// Waits frame by frame until the callback has set res, then releases isOverlap_.
		while(res == false) {
			yield return 0;
		}
		
		isOverlap_ = false;
	}
	
	public void OnClickRequestButtonDelegate() {
		ConnectJoinRequest();
	}
	
	public void OnClickCancelButtonDelegate() {
		ConnectJoinCancel();
	}
	
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type) {
		return true;
	}
	
	public void OnDismissDialog(int _id) {
	}
	
	public void OnClickCloseButton() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		// The empty delegate overwrites any scene restart left by an earlier successful request.
		closeFinishDelegate_ = delegate() {
			// 何もしない.
		};
		Close();
	}
	
	public void OnClickButtonCancel() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		// Only opens the confirmation window. The cancel request itself is sent later through
		// cancelButtonDelegate_.
		windowCancel_.OpenWindow();
		
		isOverlap_ = false;
	}
	
	public void OnClickButtonRequest() {
		if(isOverlap_) {
			return;
		}
		isOverlap_ = true;
		
		windowRequest_.OpenWindow();
		
		isOverlap_ = false;
	}
}
