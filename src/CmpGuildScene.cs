/*
 * Runs the guild screen as a state machine that _Update advances every frame. It goes from Idle to
 * Loading, then to connect setup, connecting, init and main. Two chained server calls fill
 * guildInfo_ and myNotifyList_: first the join status, then the player's own guild notifications.
 * Initialize then derives the affiliation and pending-join flags from them. ChangeDrawType shows
 * one sub-menu and sets the shared back button and title, and OnClickBackButton maps each view to
 * its back destination. isConnect_ is a busy flag that the sub-menus also read and set, so a
 * second request is refused while one is running.
 */
using System.Collections;
using UnityEngine;

public class CmpGuildScene : CmpBaseScene
{
	#region SceneState

	/// <summary>
	/// Stage values stepped by _Update; Loading and SceneStartConnecting do nothing per frame
	/// because coroutine callbacks move the state on from them.
	/// </summary>
	public enum SceneState
	{
		Idle = 0,
		Loading,
		SceneStartConnectSetup,
		SceneStartConnecting,
		SceneInit,
		SceneMain,
		SceneFinish,
	}

	public SceneState sceneState_ { get; private set; }

	#endregion

	#region DrawType

	/// <summary>
	/// Selects the visible sub-menu; Wait hides mainPanel_ completely while data is still being
	/// fetched.
	/// </summary>
	public enum DrawType
	{
		Wait = 0,
		Top,
		Search,
		Create,
		Setting,
		Master,
		Invite,
		MemberList
	}

	public DrawType drawType_ { get; private set; }

	#endregion

	public GameObject mainPanel_;
	public GameObject sceneFilter_;

	public GameObject backButton_;
	public GameObject sceneTitle_;
	public UILabel sceneTitleLabel_;

	public GameObject parentDialog_;
	public GameObject parentDialogSabs_;

	public CmpGuildSceneTop menuTop_;
	public CmpGuildSceneSearch menuSearch_;
	public CmpGuildSceneSetting menuSetting_;
	public CmpGuildSceneMaster menuGuildMaster_;
	public CmpGuildSceneInvite menuInvite_;
	public CmpGuildSceneMemberList menuMemberList_;

	private FadeManager fadeManager_;

	// 所属ギルド
	private GuildData.GuildInfo guildInfo_;

	// 通信中か
	public bool isConnect_;

	// 自分のギルド通知リスト
	public API.GuildMyNotifyList myNotifyList_;

	// ギルドに所属しているか
	public bool affiliationGuild_ { get; private set; }

	// ギルド参加申請
	public bool joinRequested_ { get; private set; }

	/// <summary>
	/// Resets every flag and shows the filter; the ChangeDrawType call below needs mainPanel_ and
	/// all six menu references assigned, since it calls SetActive on each of them.
	/// </summary>
	public override void _Awake()
	{
		this.sceneFilter_.SetActive(true);

		this.guildInfo_ = new GuildData.GuildInfo();
		this.affiliationGuild_ = false;
		this.joinRequested_ = false;
		this.isConnect_ = false;

		// スクリーン状態初期化
		this.sceneState_ = SceneState.Idle;

		this.ChangeDrawType(CmpGuildScene.DrawType.Wait);

		this.fadeManager_ = FadeManager.instance;
	}

	public override void _Start()
	{
		this.PlaySceneBGM(1.0f);
	}

	public override void _Update()
	{
		// Action states change the state before calling their action, so each action starts once;
		// Idle becomes Loading and SceneStartConnectSetup becomes SceneStartConnecting before any
		// coroutine runs.
		switch(this.sceneState_)
		{
			case SceneState.Idle:
				this.sceneState_ = SceneState.Loading;

				this.Loading();
				break;

			case SceneState.Loading:
				break;

			case SceneState.SceneStartConnectSetup:
				this.sceneState_ = SceneState.SceneStartConnecting;
				this.StartConnection();
				break;

			case SceneState.SceneStartConnecting:
				break;

			case SceneState.SceneInit:
				// Reached only after the notification request succeeded, so guildInfo_ and
				// myNotifyList_ are filled when Initialize reads them.
				this.Initialize(true);

				this.sceneState_ = SceneState.SceneMain;
				break;

			case SceneState.SceneMain:
				break;

			case SceneState.SceneFinish:
				break;
		}
	}

	/// <summary>
	/// guildInfo_ is cleared and dropped, so any later guild getter call returns its fallback
	/// value.
	/// </summary>
	public override void _OnDestroy()
	{
		this.mainPanel_ = null;
		this.sceneFilter_ = null;
		this.backButton_ = null;
		this.sceneTitle_ = null;
		this.sceneTitleLabel_ = null;
		this.parentDialog_ = null;
		this.parentDialogSabs_ = null;
		this.menuTop_ = null;
		this.menuSearch_ = null;
		this.menuSetting_ = null;
		this.menuGuildMaster_ = null;
		this.menuInvite_ = null;
		this.menuMemberList_ = null;

		this.fadeManager_ = null;

		if(null != this.guildInfo_)
		{
			this.guildInfo_.Clear();
		}
		this.guildInfo_ = null;

		this.myNotifyList_ = null;
	}

	// ロード
	private void Loading()
	{
		TraceLogUtility.Log("GuildScene : Loading");

		// _Loading waits one frame and then sets SceneStartConnectSetup, which the next _Update
		// turns into the first request.
		StartCoroutine(this._Loading());
	}

	private IEnumerator _Loading()
	{
		yield return 0;

		this.sceneState_ = SceneState.SceneStartConnectSetup;
	}

	#region 接続

	// スタート接続
	private void StartConnection()
	{
		// Another request holding the shared busy flag stops this one from starting.
		if(true == this.isConnect_)
		{
			return;
		}

		StartCoroutine(this._StartConnection());
	}

	private IEnumerator _StartConnection()
	{
		TraceLogUtility.Log("StartConnection : start");

		ShowLoadingDialog();

		// The callback sets res on both success and error, and the loop below keeps the coroutine
		// alive until it does.
		bool res = false;

		this.isConnect_ = true;

		Singleton<API.Connector>.instance.GetGuildJoinStatus(delegate (API.Response _res)
		{
			DismissLoadingDialgog(null);

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("StartConnection : success");

				res = true;
				this.isConnect_ = false;

				// 取れた情報を詰める
				JsonData guildJson = _res.json_.GetJson("guild");
				// Leaves infoData_ null when the response's guild entry carries no value.
				if(null != guildJson.JsonValue)
				{
					// ギルドに加入済み
					guildInfo_.infoData_ = new API.Guild(guildJson);
				}
				else
				{
					// ギルドに未加入
					guildInfo_.infoData_ = null;
				}

				TraceLogUtility.Log("StartConnection Get Guild Info? : " + (null != guildJson.JsonValue));

				// isConnect_ was cleared just above, so the chained notification request passes
				// its own busy check.
				this.ConnectionGetMyNotification();
			}
			else
			{
				TraceLogUtility.Log("StartConnection : error");

				res = true;
				this.isConnect_ = false;

				// 通信でエラーが起きました。
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
				{
					if(Dialog.DialogButtonType.Positive == _type)
					{	// リトライ
						this.StartConnection();
					}
				}, false);
			}
		});

		while(false == res)
		{
			yield return 0;
		}
	}

	// 自分の通知取得
	private void ConnectionGetMyNotification()
	{
		if(true == this.isConnect_)
		{
			return;
		}

		StartCoroutine(this._ConnectionGetMyNotification());
	}

	private IEnumerator _ConnectionGetMyNotification()
	{
		TraceLogUtility.Log("ConnectionGetMyNotification : start");

		ShowLoadingDialog();

		bool res = false;

		this.isConnect_ = true;

		Singleton<API.Connector>.instance.GetMyGuildNotificationList(delegate (API.Response _res)
		{
			DismissLoadingDialgog(null);

			if(_res.isSuccess())
			{
				TraceLogUtility.Log("ConnectionGetMyNotification : success");

				res = true;
				this.isConnect_ = false;

				// 取れた情報を詰める
				this.myNotifyList_ = new API.GuildMyNotifyList(_res.json_);

				// This success path is the only place that sets SceneInit; after an error the
				// scene waits until a retry succeeds.
				this.sceneState_ = SceneState.SceneInit;
			}
			else
			{
				TraceLogUtility.Log("ConnectionGetMyNotification : error");

				res = true;
				this.isConnect_ = false;

				// 通信でエラーが起きました。
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
				{
					if(Dialog.DialogButtonType.Positive == _type)
					{	// リトライ
						this.ConnectionGetMyNotification();
					}
				}, false);
			}
		});

		while(false == res)
		{
			yield return 0;
		}
	}

	#endregion

	// スタート接続後の初期化
	public void Initialize(bool _isFade)
	{
		// 所属状況
		this.affiliationGuild_ = this.guildInfo_.isJoin;
		TraceLogUtility.Log("affiliationGuild_ : " + this.affiliationGuild_);

		// 申請中か
		if(null != this.myNotifyList_.sendJoinList_ && 0 < this.myNotifyList_.sendJoinList_.Length)
		{
			this.joinRequested_ = true;
		}
		else
		{
			this.joinRequested_ = false;
		}

		// シーンタイトルはじめのタイトル描画指定
		this.ChangeDrawType(DrawType.Top);

		// フェード開始
		if(_isFade)
		{
			this.sceneFilter_.SetActive(false);

			// A Scene-type fade ends with SceneFadeOutStart; any other type runs a plain FadeOut.
			// Nothing fades if no FadeManager instance exists.
			if(this.fadeManager_)
			{
				if(FadeManager.Type.Scene == this.fadeManager_.type_)
				{
					this.fadeManager_.SceneFadeOutStart();
				}
				else
				{
					this.fadeManager_.FadeStart(FadeManager.Type.FadeOut);
				}
			}
		}
	}

	#region 描画タイプ切り替え

	// Scene Change
	public void ChangeDrawType(DrawType _drawType)
	{
		// Hides every menu and resets the back button, title and default title text first. Each
		// case then re-enables only what its view needs, so at most one menu is active afterwards
		// (none for Wait).
		if(DrawType.Wait == _drawType)
		{
			this.mainPanel_.SetActive(false);
		}
		else
		{
			this.mainPanel_.SetActive(true);
		}

		// ドローに関する個別部分を初期化
		SetActiveBackButton(false);
		SetActiveSceneTitle(false);
		SetTextSceneTitle("ギルド");
		this.menuTop_.gameObject.SetActive(false);
		this.menuSearch_.gameObject.SetActive(false);
		this.menuSetting_.gameObject.SetActive(false);
		this.menuGuildMaster_.gameObject.SetActive(false);
		this.menuInvite_.gameObject.SetActive(false);
		this.menuMemberList_.gameObject.SetActive(false);

		switch(_drawType)
		{
			case DrawType.Wait:
				break;

			case DrawType.Top:
				{
					this.menuTop_.gameObject.SetActive(true);

					// 所属状況によって分ける
					if(this.affiliationGuild_)
					{
						this.menuTop_.SetMenuType(CmpGuildSceneTop.MenuType.Affiliation);
					}
					else
					{
						if(this.joinRequested_)
						{
							this.menuTop_.SetMenuType(CmpGuildSceneTop.MenuType.Claimed);
						}
						else
						{
							this.menuTop_.SetMenuType(CmpGuildSceneTop.MenuType.NotAffiliation);
						}
					}
				}
				break;

			case DrawType.Search:
				{
					SetActiveBackButton(true);
					SetActiveSceneTitle(true);
					SetTextSceneTitle("ギルド検索");
					this.menuSearch_.gameObject.SetActive(true);
					this.menuSearch_.SetMenuType(CmpGuildSceneSearch.MenuType.Top);
				}
				break;

			case DrawType.Create:
				{
					SetActiveBackButton(true);
					SetActiveSceneTitle(true);
					SetTextSceneTitle("ギルド作成");
					// Create and Setting share menuSetting_ and differ only in the MenuType
					// passed.
					this.menuSetting_.gameObject.SetActive(true);
					this.menuSetting_.SetMenuType(CmpGuildSceneSetting.MenuType.Create);
				}
				break;

			case DrawType.Setting:
				{
					SetActiveBackButton(true);
					SetActiveSceneTitle(true);
					SetTextSceneTitle("ギルド情報編集");
					this.menuSetting_.gameObject.SetActive(true);
					this.menuSetting_.SetMenuType(CmpGuildSceneSetting.MenuType.Setting);
				}
				break;

			case DrawType.Master:
				{
					SetActiveBackButton(true);
					SetActiveSceneTitle(true);
					SetTextSceneTitle("ギルドマスター");
					this.menuGuildMaster_.gameObject.SetActive(true);
					this.menuGuildMaster_.SetMenuType(CmpGuildSceneMaster.MenuType.Top);
				}
				break;

			case DrawType.Invite:
				{
					SetActiveBackButton(true);
					SetActiveSceneTitle(true);
					SetTextSceneTitle("ギルド招待");
					this.menuInvite_.gameObject.SetActive(true);
					this.menuInvite_.SetMenuType(CmpGuildSceneInvite.MenuType.Top);
				}
				break;

			case DrawType.MemberList:
				{
					SetActiveBackButton(true);
					SetActiveSceneTitle(true);
					SetTextSceneTitle("ギルドメンバー");
					this.menuMemberList_.gameObject.SetActive(true);
					this.menuMemberList_.SetMenuType(CmpGuildSceneMemberList.MenuType.Top);
				}
				break;
		}

		// Stored after the switch, so OnClickBackButton always sees the view that was just shown.
		drawType_ = _drawType;
	}

	#endregion

	#region シーンごとの表示

	public void SetActiveBackButton(bool _active)
	{
		this.backButton_.SetActive(_active);
	}

	public void SetActiveSceneTitle(bool _active)
	{
		this.sceneTitle_.SetActive(_active);
	}

	public void SetTextSceneTitle(string _text)
	{
		this.sceneTitleLabel_.text = _text;
	}

	#endregion

	#region GuildInfo 取得 / 更新

	/// <summary>
	/// When guildInfo_ is null, these accessors fall back to -1 for the id, an empty name, 1 for
	/// join condition and policy, and 0 for their positions. The setters do nothing in that case.
	/// </summary>
	public int GetGuildId()
	{
		if(null != this.guildInfo_)
		{
			return guildInfo_.GetGuildId();
		}

		return -1;
	}

	public string GetGuildName()
	{
		if(null != this.guildInfo_)
		{
			return this.guildInfo_.GetGuildName();
		}

		return string.Empty;
	}

	public void SetGuildName(string _name)
	{
		if(null != this.guildInfo_)
		{
			this.guildInfo_.SetGuildName(_name);
		}
	}

	public int GetJoinCondition()
	{
		if(null != this.guildInfo_)
		{
			return this.guildInfo_.GetJoinCondition();
		}

		return 1;
	}

	public void SetJoinCondition(int _joinCondition)
	{
		if(null != this.guildInfo_)
		{
			this.guildInfo_.SetJoinCondition(_joinCondition);
		}
	}

	public int GetJoinConditionPos()
	{
		if(null != this.guildInfo_)
		{
			return this.guildInfo_.GetJoinConditionPos();
		}

		return 0;
	}

	public int GetPolicy()
	{
		if(null != this.guildInfo_)
		{
			return this.guildInfo_.GetPolicy();
		}

		return 1;
	}

	public void SetPolicy(int _policy)
	{
		if(null != this.guildInfo_)
		{
			this.guildInfo_.SetPolicy(_policy);
		}
	}

	public int GetPolicyPos()
	{
		if(null != this.guildInfo_)
		{
			return this.guildInfo_.GetPolicyPos();
		}

		return 0;
	}

	// ギルド情報
	public void SetGuildInfoData(API.Guild _setData)
	{
		// Recreates guildInfo_ when it is null, so the data passed in is stored rather than
		// dropped.
		if(null == this.guildInfo_)
		{
			this.guildInfo_ = new GuildData.GuildInfo();
		}

		this.guildInfo_.infoData_ = _setData;
	}

	// サインイン中のユーザーがギルドマスターかどうか
	public bool IsGuildMaster()
	{
		// Returns true only when the signed-in user id and the guild's master id are both present
		// and equal. For example, user 42 with masterUserId_ 42 gives true. A missing user id,
		// missing guild data or missing master id gives false.
		int? userId = UserDataManager.instance.UserId;
		int? masterUserId = (null != this.guildInfo_ && null != this.guildInfo_.infoData_) ? (int?)this.guildInfo_.infoData_.masterUserId_ : null;
		if(	userId != null
			&& this.guildInfo_ != null
			&& this.guildInfo_.infoData_ != null
			&& masterUserId != null)
		{
			if(	((int)userId == (int)masterUserId)
				&& (userId.HasValue == masterUserId.HasValue))
			{
				return true;
			}
		}

		return false;
	}

	#endregion

	#region リスタート処理

	// ゲーム内の状態を再取得
	public void ReStartGuildScene()
	{
		this.guildInfo_ = new GuildData.GuildInfo();
		this.affiliationGuild_ = false;
		this.joinRequested_ = false;
		this.isConnect_ = false;

		// スクリーン状態初期化
		this.sceneState_ = SceneState.SceneStartConnectSetup;

		this.ChangeDrawType(CmpGuildScene.DrawType.Wait);
	}

	#endregion

	public void OnClickBackButton()
	{
		// Top and Master hand the back press to their own menu, and Setting returns to Master.
		// Every other view returns to Top, with Search and MemberList also clearing their lists;
		// Wait does nothing.
		switch(this.drawType_)
		{
			case DrawType.Top:
				{
					menuTop_.OnClickButtonBack();
				}
				break;

			case DrawType.Search:
				{
					menuSearch_.ClearGuildItems();
					ChangeDrawType(DrawType.Top);
				}
				break;

			case DrawType.Create:
				{
					ChangeDrawType(DrawType.Top);
				}
				break;

			case DrawType.Setting:
				{
					ChangeDrawType(DrawType.Master);
				}
				break;

			case DrawType.Master:
				{
					menuGuildMaster_.OnClickButtonBack();
				}
				break;

			case DrawType.Invite:
				{
					ChangeDrawType(DrawType.Top);
				}
				break;

			case DrawType.MemberList:
				{
					ChangeDrawType(DrawType.Top);
					menuMemberList_.ClearMemberItems();
				}
				break;
		}
	}
}
