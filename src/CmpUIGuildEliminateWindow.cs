/*
 * Asks for confirmation before removing one member from the guild, shows that member's details,
 * and sends the removal request. OpenWindow stores the member and icon, and it opens the window
 * only for a non-null member. OpenSetup fills the labels and image from the stored member. The
 * remove button starts a coroutine that sends EliminateGuildMember with the member id and waits
 * for the callback. On success the window closes with a handler that calls the caller-supplied
 * eliminateDelegate_. Two known error codes show OK dialogs, and other errors go to LaunchError
 * with a retry. isConnect_ and isOverlap_ block duplicate requests and presses.
 */
using UnityEngine;
using System.Collections;
using System;
using Dialog;
using API;

/// <summary>
/// ギルドメンバーダイアログ-ギルドから除名
/// </summary>
public class CmpUIGuildEliminateWindow : CmpUIWindow
	, DialogCallbackListener
{
	/// <summary>
	/// Guards the three buttons against repeat presses. OpenSetup resets it, and the coroutine
	/// resets it once the callback has run.
	/// </summary>
	bool isOverlap_ = false;

	/// <summary>
	/// ギルドシーン
	/// </summary>
	public CmpGuildScene baseScene_ = null;

	//--- Object参照 ---
	/// <summary>
	/// 見出しラベル
	/// </summary>
	public UILabel labelTitle_ = null;
	/// <summary>
	/// メンバー名ラベル
	/// </summary>
	public UILabel labelMemberName_ = null;
	/// <summary>
	/// 最終プレイ時間ラベル
	/// </summary>
	public UILabel labelLastPlayTime_ = null;
	/// <summary>
	/// ユニットレベルラベル
	/// </summary>
	public UILabel labelUnitLevel_ = null;
	/// <summary>
	/// 傭兵団レベルラベル
	/// </summary>
	public UILabel labelMercenaryLevel_ = null;
	/// <summary>
	/// メンバー画像
	/// </summary>
	public UI2DSprite imageUnit_ = null;

	/// <summary>
	/// True while a removal request is outstanding. ConnectEliminate returns immediately while it
	/// is set.
	/// </summary>
	bool isConnect_ = false;

	// ウィンドウ表示時のデータ
	public GuildMember memberData_ = null;
	/// <summary>
	/// Icon saved by OpenWindow and shown by OpenSetup through imageUnit_.
	/// </summary>
	Sprite unitImage_ = null;

	//--- 設定値 ---
	/// <summary>
	/// Prefabのパス
	/// </summary>
	public static readonly string 	PrefabPath 		= "Prefabs/Guild/GuildEliminateWindow";
	/// <summary>
	/// タイトルベーステキスト
	/// </summary>
	public static readonly string	TitleBaseText	= "{0}をギルドから除名しますか？";

	/// <summary>
	/// 非表示位置
	/// </summary>
	private static readonly Vector3	InvisibleAnchor	= new Vector3(0f, 1000f, 0f);
	/// <summary>
	/// 表示位置
	/// </summary>
	private static readonly Vector3	VisibleAnchor	= new Vector3(0f, 00f, 0f);

	/// <summary>
	/// 除名成功時の処理
	/// </summary>
	public OnSuccessEliminateDelegate eliminateDelegate_ = null;

	/// <summary>
	/// 破棄時処理
	/// </summary>
	protected override void OnDestroy () 
	{
		base.OnDestroy();

		this.baseScene_ = null;

		this.labelTitle_ = null;
		this.labelMemberName_ = null;
		this.labelLastPlayTime_ = null;
		this.labelUnitLevel_ = null;
		this.labelMercenaryLevel_ = null;
		this.imageUnit_ = null;

		this.memberData_ = null;
		this.unitImage_ = null;

		// The success callback is dropped together with the other references after the base
		// teardown.
		this.eliminateDelegate_ = null;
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
		// Reset on each open so a reused window accepts a new request and new presses.
		this.isConnect_ = false;
		this.isOverlap_ = false;

		// データがあればUIに設定.
		if(this.memberData_ != null)
		{
			// 除名確認
			this.labelTitle_.text		= string.Format(TitleBaseText, memberData_.userName_);
			// 名前
			this.labelMemberName_.text	= this.memberData_.userName_;
			// ログイン時刻
			this.labelLastPlayTime_.text= CommonUtility.GetLastLoginTime(System.DateTime.Now, this.memberData_.lastAccess_);
			// ユニットレベル
			this.labelUnitLevel_.text	= "Lv"+this.memberData_.unitLevel_;
			// 傭兵団レベル
			this.labelMercenaryLevel_.text = "傭兵団Lv"+this.memberData_.mercenaryLevel_;
			// アイコン画像
			this.imageUnit_.sprite2D	= this.unitImage_;
		}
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
	public void OpenWindow (GuildMember _memberData, Sprite _unitImage)
	{
		// A null member is ignored, and the window stays where it is, unopened.
		if(_memberData != null)
		{
			// OpenSetup reads these. For a member named ABC, the title is TitleBaseText with ABC
			// put in place of {0}.
			this.memberData_ = _memberData;
			this.unitImage_ = _unitImage;

			this.transform.localPosition = VisibleAnchor;
			this.Open();
		}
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
	/// ギルド除名通信.
	/// </summary>
	public void ConnectEliminate()
	{
		if(this.isConnect_) { return; }
		StartCoroutine(this._ConnectEliminate());
	}
	
	/// <summary>
	/// ギルド除名通信.
	/// </summary>
	/// <returns></returns>
	IEnumerator _ConnectEliminate()
	{
		TraceLogUtility.Log("ConnectEliminate : start");
		if(this.baseScene_)
		{
			this.baseScene_.ShowLoadingDialog();
		}
		bool res = false;
		// The coroutine runs synchronously to its first yield, so this flag is already set when
		// ConnectEliminate returns.
		this.isConnect_ = true;
		
		// ユーザーidの取得.
		int userId = this.memberData_.id_;
		
		// The member id was copied above, before the request, so the request uses the id that was
		// stored when it started.
		API.Connector.APICallback callback = new API.Connector.APICallback((API.Response _res) =>
		{
			if(this.baseScene_)
			{
				this.baseScene_.DismissLoadingDialgog(null);
			}
			if (_res.isSuccess()) 
			{
				TraceLogUtility.Log("ConnectEliminate : success");
				
				// Both branches set res so the wait loop ends, and they clear isConnect_ so that a
				// later retry can start a new request.
				res = true;
				this.isConnect_ = false;
				
				// 成功処理
				this.closeFinishDelegate_ = delegate {
					// After closing, the handler calls eliminateDelegate_ when one is set and does
					// nothing otherwise. Unlike the other guild windows here, it does not restart
					// the scene.
					if(this.eliminateDelegate_ != null)
					{
						this.eliminateDelegate_();
					}
				};
				this.Close();
			}
			else
			{
				TraceLogUtility.Log("ConnectEliminate : error");
				
				res = true;
				this.isConnect_ = false;
				
				// ギルドマスターは除名できません。
				int errorCode = 0;
				// errorCode stays 0 when the response has no result info.
				if(_res.resultInfo_ != null)
				{
					errorCode = _res.resultInfo_.err_code_; 
				}
				// Trying to remove the guild master shows an explanatory OK dialog without a
				// retry, and the window stays open.
				if(errorCode == (int)ErrorCode.ERR_GUILD_BECAUSE_MASTER)
				{
					DialogItem dialogItem = DialogManager.CreateDialog ( 
						"メンバー除名", 
						string.Empty,
						"ギルドマスターは除名できません。",
						null,
						"OK",
						true,
						this, false,
						baseScene_.parentDialogSabs_.transform);
					dialogItem.Show();
				}
				// 既に脱退済みエラー
				else if(errorCode == (int)ErrorCode.ERR_GUILD_NOT_MEMBER)
				{
					DialogItem dialogItem = DialogManager.CreateDialog ( 
					                                                    "メンバー除名", 
					                                                    string.Empty,
					                                                    "このメンバーは既に脱退しています。",
					                                                    null,
					                                                    "OK",
					                                                    true,
					                                                    this, false,
					                                                    baseScene_.parentDialogSabs_.transform);
					dialogItem.Show();
				}
				else
				{
					// Every other error offers a retry that resends only when the positive button
					// is chosen.
					API.Connector.RetryCommand retryCommand = new API.Connector.RetryCommand( (Dialog.DialogButtonType _type) =>
					{
						// 送信処理へ
						if(_type == Dialog.DialogButtonType.Positive)
						{
							ConnectEliminate();
						}
					});
					API.Connector.instance.LaunchError(_res, GameObject.Find("UI Root"), retryCommand, false);
				}
			}
		});
		Singleton<API.Connector>.instance.EliminateGuildMember(callback, userId);
		
		// Checks once per frame until the callback has set res, then releases the press guard so
		// the buttons work again.
		while (!res) { yield return 0; }
		this.isOverlap_ = false;
	}

	#endregion

	/// <summary>
	/// Listener for the two OK dialogs. It returns true for every id and button type.
	/// </summary>
	public bool OnClickDialog(int _id, DialogButtonType _type)
	{
		return true;
	}
	
	public void OnDismissDialog(int _id)
	{
		
	}

	/// <summary>
	/// 「やめる」押下時.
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
	/// 「除名する」押下時.
	/// </summary>
	public void OnClickEliminateButton()
	{
		if(this.isOverlap_) { return; }
		
		this.isOverlap_ = true;
		
		this.ConnectEliminate();

		// isConnect_ already blocks a second request, so the press guard is released immediately.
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

	/// <summary>
	/// Signature of eliminateDelegate_: it takes no arguments and returns nothing.
	/// </summary>
	public delegate void OnSuccessEliminateDelegate();
}
