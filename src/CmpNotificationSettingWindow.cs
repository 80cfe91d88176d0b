/*
 * Lets the user turn the in-game notice setting on or off, and saves it to the server only when
 * the toggle differs from the stored value. OpenWindow reads the stored flag, moves the window on
 * screen and opens it, and OpenSetup copies the flag into infoToggle_. On OK, _RequestClose calls
 * FelloManager.SetNotificationEnable, waits half a second, runs _ConnectSetPushFlg and waits for
 * its success callback before Close. isOverlap_ drops repeat clicks until the next OpenSetup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Companion - 通知設定ウィンドウ
/// </summary>
public class CmpNotificationSettingWindow : CmpUIWindow
{
	// プレハブパス.
	public static readonly string PrefabPath = "Prefabs/CommonUI/NotificationSettingWindow";
	// 表示座標指定.
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000.0f, 0.0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	public UIToggle infoToggle_;
	public UIToggle facilityToggle_;
	public CmpSEButton seInfoToggle_;
	private CmpBaseScene baseScene_ = null;

	/// <summary>
	/// A snapshot of the stored flag taken by Load, used to tell whether the toggle was changed.
	/// </summary>
	private bool infoSetting_ = false;
	private bool isOverlap_ = false;
	private bool isConnect_ = false;

	public delegate void ChangePushSettingEnd();

	/// <summary>
	/// 破棄時
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		infoToggle_				= null;
		facilityToggle_			= null;
		seInfoToggle_			= null;
		baseScene_ 				= null;
	}

	/// <summary>
	/// 生成時
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		this.transform.localPosition = InvisibleAnchor;

		if (tweenControl_)
		{
			tweenControl_.Skip(false);
		}
	}
	
	// Update is called once per frame
	private void Update () 
	{
	}

	public void Load()
	{
		// A stored value of 1 means on; any other value means off.
		infoSetting_ = UserDataManager.instance.PushNoticeFlag == 1;
	}

	public void OpenWindow()
	{
		this.transform.localPosition = VisibleAnchor;

		Load();
		Open();
	}

	public void SetHide()
	{
		this.transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// ウィンドウが開いた時の設定.
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();
		isOverlap_ = false;

		// toggle
		if (infoToggle_ != null)
		{
			infoToggle_.value = infoSetting_;
		}

		if (facilityToggle_ != null)
		{
			// Reset to off on every open; nothing else in this window reads it.
			facilityToggle_.value = false;
		}
	}

	public void OnClickOKButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		StartCoroutine(_RequestClose());
	}

	private IEnumerator _RequestClose()
	{
		bool changeInfoSetting = false;
		// An unchanged toggle skips the server call, and the window closes after one frame.
		if (infoSetting_ != infoToggle_.value)
		{
			changeInfoSetting = true;
		}

		if (changeInfoSetting)
		{
			if (baseScene_)
			{
				baseScene_.ShowLoadingDialog();
			}

			// 成功したら画面を閉じる
			bool noticeEnable = infoToggle_.value;

			// ゲーム内お知らせトグル処理.
			FelloManager.instance.SetNotificationEnable(noticeEnable);

			yield return new WaitForSeconds(0.5f);

			bool successConnect = false;

			// successConnect becomes true only through the success callback, so after a failure
			// the window stays open until a retry succeeds.
			StartCoroutine( _ConnectSetPushFlg( () => {
				successConnect = true;
				}
			));

			while (!successConnect)
			{
				yield return 0;
			}
		}

		yield return 0;

		Close();
	}

	// ウィンドウを閉じるボタンクリック.
	public void OnClickCloseButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		closeFinishDelegate_ = () => {
		};

		Close();
	}

	public void SetBaseScene( CmpBaseScene _baseScene )
	{
		baseScene_ = _baseScene;
	}

	public void OnValueChangeInfoSetting()
	{
		// The sound plays only while state_ is View, so value changes in other states are silent.
		if( state_ == State.View && seInfoToggle_ != null )
		{
			seInfoToggle_.OnClickSE();
		}
	}

	private IEnumerator _ConnectSetPushFlg( ChangePushSettingEnd _end )
	{
		TraceLogUtility.Log("ConnectSetPushFlg : start");

		if (baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}

		bool res = false;
		isConnect_ = true;

		// The value is taken from the toggle when the request starts, sent as 1 or 0, and stored
		// locally only on success.
		int setValue = infoToggle_.value ? 1 : 0;

		API.Connector.instance.SetUserBasic(
			new API.Connector.APICallback( 
				(API.Response _res) => {
			if (baseScene_)
		{
			baseScene_.DismissLoadingDialgog(null);
		}

		if (_res.isSuccess())
		{
			TraceLogUtility.Log("ConnectSetPushFlg : success");
			res = true;
			isConnect_ = false;

					UserDataManager.instance.PushNoticeFlag = setValue;

					if (_end != null)
					{
						_end();
					}

				// 異常.
				}
		else
		{
			TraceLogUtility.Log("ConnectSetPushFlg : error");
			res = true;
			isConnect_ = false;

					API.Connector.instance.LaunchError(_res, GameObject.Find("UI Root")
				, (Dialog.DialogButtonType _type) => {
				if (_type == Dialog.DialogButtonType.Positive)
				{
						// A retry starts a new coroutine with the same end callback; this one
						// finishes because res was already set.
						StartCoroutine( _ConnectSetPushFlg(_end) );
				}
			}, false);
		}
				}
			)	
		, API.Connector.UserBasicType_int.PushFlg, setValue);

		while (!res)
		{
			yield return 0;	// 1フレーム待機.
		}
	}
}
