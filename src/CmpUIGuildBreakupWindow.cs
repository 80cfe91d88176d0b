/*
 * Shows a confirmation window for disbanding the guild and sends the disband request when the
 * player confirms. The window starts off screen at InvisibleAnchor, and OpenWindow moves it to
 * VisibleAnchor before calling Open. The disband button starts a coroutine that shows the scene's
 * loading dialog, calls the connector and waits for the callback. On success it closes with a
 * handler that restarts the guild scene; on failure it passes the response to LaunchError with a
 * retry. isConnect_ and isOverlap_ drop repeated requests and button presses.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ダイアログ-ギルド解散
/// </summary>
public class CmpUIGuildBreakupWindow : CmpUIWindow
{
	/// <summary>
	/// Set by the button handlers to drop repeat presses. OpenSetup clears it, and so does the
	/// coroutine once the request callback has run.
	/// </summary>
	bool isOverlap_ = false;

	/// <summary>
	/// ギルドシーン
	/// </summary>
	public CmpGuildScene baseScene_ = null;

	/// <summary>
	/// True from just before the disband request is sent until its callback runs. ConnectBreakup
	/// does nothing while it is set.
	/// </summary>
	bool isConnect_ = false;

	//--- 設定値 ---
	/// <summary>
	/// Prefabのパス
	/// </summary>
	public static readonly string		PrefabPath 		= "Prefabs/Guild/GuildBreakupWindow";

	/// <summary>
	/// 非表示位置
	/// </summary>
	private static readonly Vector3	InvisibleAnchor		= new Vector3(0f, 1000f, 0f);
	/// <summary>
	/// 表示位置
	/// </summary>
	private static readonly Vector3	VisibleAnchor		= new Vector3(0f, 00f, 0f);

	/// <summary>
	/// 破棄時処理
	/// </summary>
	protected override void OnDestroy () 
	{
		base.OnDestroy();

		this.baseScene_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// 開く前の処理
	/// </summary>
	protected override void OpenSetup () 
	{
		base.OpenSetup();
		this.isConnect_ = false;
		this.isOverlap_ = false;
	}

	// Use this for initialization
	void Start()
	{
		// 非表示化.
		this.transform.localPosition = InvisibleAnchor;

		// 画面外に移動させておく.
		if(this.tweenControl_) { this.tweenControl_.Skip(false); }
	}

	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Objectのパス設定
	/// </summary>
	public void Load()
	{
	}

	/// <summary>
	/// ギルドシーン設定
	/// </summary>
	/// <param name="_baseScene"></param>
	public void SetBaseScene(CmpGuildScene _baseScene)
	{
		this.baseScene_ = _baseScene;
	}

	/// <summary>
	/// ウィンドウを開く
	/// </summary>
	public void OpenWindow ()
	{
		this.transform.localPosition = VisibleAnchor;
		this.Open();
	}

	/// <summary>
	/// 画面外に隠す
	/// </summary>
	public void SetHide()
	{
		this.transform.localPosition = InvisibleAnchor;
	}

	#region Connection

	/// <summary>
	/// ギルド解散の通信.
	/// </summary>
	public void ConnectBreakup()
	{
		if(this.isConnect_) { return; }
		StartCoroutine(this._ConnectBreakup());
	}

	/// <summary>
	/// ギルド解散の通信.
	/// </summary>
	/// <returns>The breakup.</returns>
	IEnumerator _ConnectBreakup()
	{
		TraceLogUtility.Log("ConnectBreakup: start");
		if(this.baseScene_)
		{
			this.baseScene_.ShowLoadingDialog();
		}
		bool res = false;
		// The coroutine runs synchronously up to its first yield, so this flag is already true
		// when ConnectBreakup returns to the button handler.
		this.isConnect_ = true;

		API.Connector.APICallback callback = new API.Connector.APICallback((API.Response _res) =>
		{
			if(this.baseScene_)
			{
				this.baseScene_.DismissLoadingDialgog(null);
			}
			if (_res.isSuccess()) 
			{
				TraceLogUtility.Log("ConnectBreakup: success");

				res = true;
				this.isConnect_ = false;

				// 成功処理
				this.closeFinishDelegate_ = delegate {
					if(this.baseScene_)
					{
						this.baseScene_.ReStartGuildScene();
					}
				};
				this.Close();
			}
			else
			{
				TraceLogUtility.Log("ConnectBreakup: error");

				// Both branches set res so the wait loop can end. isConnect_ is cleared before
				// LaunchError so that a retry's call to ConnectBreakup is not ignored.
				res = true;
				this.isConnect_ = false;

				API.Connector.RetryCommand retryCommand = new API.Connector.RetryCommand( (Dialog.DialogButtonType _type) =>
				{
					// 解散処理へ
					if(_type == Dialog.DialogButtonType.Positive)
					{
						// Resends only when the positive button is chosen; any other choice leaves
						// the window open without a request.
						ConnectBreakup();
					}
				});
				API.Connector.instance.LaunchError(_res, GameObject.Find("UI Root"), retryCommand, false);
			}
		});
		Singleton<API.Connector>.instance.GuildBreakup(callback);

		// Checks once per frame until the callback has set res, then releases the press guard.
		while (!res) { yield return 0; }
		this.isOverlap_ = false;
	}

	#endregion

	/// <summary>
	/// 「中止する」押下時
	/// </summary>
	public void OnClickStopButton()
	{
		if(this.isOverlap_) { return; }

		this.isOverlap_ = true;
		this.closeFinishDelegate_ = delegate {
		};
		this.Close();
	}

	/// <summary>
	/// 「解散する」押下時
	/// </summary>
	public void OnClickBreakupButton()
	{
		if(this.isOverlap_) { return; }
		
		this.isOverlap_ = true;
		
		// エフェクトなしで解散しちゃう
		this.ConnectBreakup();

		// The press guard is released at once because isConnect_ now blocks a second request.
		this.isOverlap_ = false;
	}

	/// <summary>
	/// バツボタン押下時
	/// </summary>
	public void OnClickCloseButton()
	{
		if(this.isOverlap_) { return; }

		this.isOverlap_ = true;
		this.closeFinishDelegate_ = delegate {
		};
		this.Close();
	}
}
