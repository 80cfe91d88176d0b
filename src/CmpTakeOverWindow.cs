/*
 * Title-screen data takeover window. The typed code and password are trimmed and sent in a confirm
 * request, the returned account data is shown in a check dialog, and a positive answer sends the
 * execute request. isOverlap_ blocks further presses from the first click. It is cleared when an
 * error dialog closes, when the check dialog closes without a positive answer, or when the window
 * reopens. After the completion dialog closes the window, OnAnimationFinish calls
 * takeOverCompleteDelegate_ at the end of the close animation.
 */
using UnityEngine;
using System.Collections;
using Dialog;

// ===================================================================================
/// <summary>
/// データ引継ぎウィンドウ（タイトル画面）
/// 引継ぎコードとパスワードを入力し、引継ぎ先のデータを確認してから引き継ぐ
/// </summary>
public class CmpTakeOverWindow : CmpUIWindow, DialogCallbackListener {

	/// <summary>
	/// アンカー位置（非表示用）
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1300.0f, 0.0f);

	/// <summary>
	/// 入力欄
	/// </summary>
	public UIInput userCodeInput_;
	public UIInput passwordInput_;

	/// <summary>
	/// 引継ぎ先データの確認ダイアログ
	/// </summary>
	public CmpTakeOverCheckDialog cmpCheckDialog_;

	/// <summary>
	/// 引継ぎ完了時のdelegate（ウィンドウが閉じ終わってから呼ぶ）
	/// </summary>
	public OnTakeOverCompleteDelegate takeOverCompleteDelegate_;
	public delegate void OnTakeOverCompleteDelegate();

	private CmpBaseScene baseScene_;

	private string userCode_;
	private string passCode_;

	private DialogItem checkDialog_;
	private DialogItem completeDialog_;
	private DialogItem errorDialog_;

	/// <summary>
	/// ボタン押下済み（通信中・ダイアログ表示中）
	/// </summary>
	private bool isOverlap_;

	/// <summary>
	/// 引継ぎ完了
	/// </summary>
	private bool isComplete_;

	#region 生成・破棄
	/// <summary>
	/// 破棄時
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Only the check dialog is cleared, since it can be a reused custom dialog item; the other
		// dialogs are only dereferenced.
		if(checkDialog_ != null)
		{
			checkDialog_.Clear();
			checkDialog_ = null;
		}
		completeDialog_ = null;
		errorDialog_ = null;
		userCodeInput_ = null;
		passwordInput_ = null;
		cmpCheckDialog_ = null;
		takeOverCompleteDelegate_ = null;
		baseScene_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		// The window starts parked off-screen at height 1300 with its tween skipped, and the
		// custom check dialog stays hidden until it is shown as a dialog.
		this.transform.localPosition = InvisibleAnchor;
		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}
		if(cmpCheckDialog_)
		{
			cmpCheckDialog_.gameObject.SetActive(false);
		}
	}
	#endregion

	#region CmpUIWindow
	public void SetBaseScene(CmpBaseScene _baseScene)
	{
		baseScene_ = _baseScene;
	}

	/// <summary>
	/// オープン前のセットアップ
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();

		// Each opening clears the lock, the completion flag and both inputs, so a reopened window
		// starts empty.
		isOverlap_ = false;
		isComplete_ = false;
		if(userCodeInput_)
		{
			userCodeInput_.value = string.Empty;
		}
		if(passwordInput_)
		{
			passwordInput_.value = string.Empty;
		}
	}

	/// <summary>
	/// 閉じ終わったら、引継ぎ完了を通知
	/// </summary>
	public override void OnAnimationFinish(CmpUITweenControl _uiControl)
	{
		base.OnAnimationFinish(_uiControl);

		// Fires only for a close that follows a completed takeover. The flag is reset first, so
		// the delegate runs once.
		if(state_ == State.Close && isComplete_)
		{
			isComplete_ = false;
			if(takeOverCompleteDelegate_ != null)
			{
				takeOverCompleteDelegate_();
			}
		}
	}
	#endregion

	#region ボタン
	/// <summary>
	/// 引継ぎボタン
	/// </summary>
	public void OnClickTakeOverButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		// A missing input field counts as empty, and surrounding whitespace is trimmed, so a code
		// made only of spaces is rejected.
		userCode_ = (userCodeInput_ ? userCodeInput_.value.Trim() : string.Empty);
		passCode_ = (passwordInput_ ? passwordInput_.value.Trim() : string.Empty);
		if(string.IsNullOrEmpty(userCode_) || string.IsNullOrEmpty(passCode_))
		{
			// isOverlap_ stays set while this dialog is up. It is cleared in OnDismissDialog, or
			// in ShowErrorDialog if no dialog could be created.
			ShowErrorDialog("入力エラー", "引継ぎコードとパスワードを\n入力してください。");
			return;
		}

		StartCoroutine(ConnectTakeoverConfirm());
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnClickCloseButton()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		Close();
	}
	#endregion

	#region 通信
	/// <summary>
	/// 引継ぎ先データの確認
	/// </summary>
	private IEnumerator ConnectTakeoverConfirm()
	{
		ShowLoading();
		yield return 0;

		Singleton<API.Connector>.instance.TakeoverConfirm(
			(API.Response _res) => {
				DismissLoading();
				if(_res.isSuccess()) {
					ShowCheckDialog(_res.ReadTakeOverCheckData());
				} else {
					// The retry restarts this coroutine with the same stored code and password.
					ConnectError(_res, () => { StartCoroutine(ConnectTakeoverConfirm()); });
				}
			}, userCode_, passCode_);
	}

	/// <summary>
	/// 引継ぎ実行（新しいIDとパスワードはConnectorが保存する）
	/// </summary>
	private IEnumerator ConnectTakeoverExec()
	{
		ShowLoading();
		yield return 0;

		Singleton<API.Connector>.instance.TakeoverExcute(
			(API.Response _res) => {
				DismissLoading();
				if(_res.isSuccess()) {
					// The completion dialog has only an OK button; dismissing it in
					// OnDismissDialog closes the window.
					completeDialog_ = DialogManager.CreateDialog("データ引継ぎ", string.Empty, "データの引継ぎが完了しました。", null, "OK", false, this, false, GameObject.Find("UI Root").transform);
					if(completeDialog_ != null) {
						completeDialog_.Show();
					}
				} else {
					ConnectError(_res, () => { StartCoroutine(ConnectTakeoverExec()); });
				}
			}, userCode_, passCode_);
	}

	/// <summary>
	/// 通信エラー：通信失敗はリトライ、サーバーのエラーは内容を出してウィンドウに戻る
	/// </summary>
	private void ConnectError(API.Response _res, System.Action _retry)
	{
		// A missing result, or code 0, is treated as a communication failure. The connector's
		// error dialog then offers a retry, which runs only on the positive button.
		if(_res.resultInfo_ == null || _res.resultInfo_.code_ == 0)
		{
			Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),
				(DialogButtonType _type) => {
					if(_type == DialogButtonType.Positive) {
						_retry();
					}
				}, false);
			return;
		}

		string message = _res.resultInfo_.err_msg_;
		if(string.IsNullOrEmpty(message))
		{
			// Without a server message, a fixed text carrying the server's error code is shown.
			message = "引継ぎコードまたはパスワードが\n正しくありません。\n\nエラーコード：" + _res.resultInfo_.err_code_;
		}
		ShowErrorDialog("引継ぎエラー", message);
	}

	private void ShowLoading()
	{
		if(baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}
	}

	private void DismissLoading()
	{
		if(baseScene_)
		{
			baseScene_.DismissLoadingDialgog(null);
		}
	}
	#endregion

	#region ダイアログ
	/// <summary>
	/// 引継ぎ先データの確認ダイアログ
	/// </summary>
	private void ShowCheckDialog(API.TakeOverCheckData _checkData)
	{
		if(cmpCheckDialog_ == null)
		{
			// 確認ダイアログが無ければ、汎用ダイアログで確認
			string text = (_checkData != null) ? string.Format("「{0}」\n傭兵団Lv{1}\n\nこのデータを引き継ぎますか？", _checkData.user_name_, _checkData.mercenary_level_) : "このデータを引き継ぎますか？";
			// The generic yes/no dialog shows the account name and level, or only the question
			// when no data came back.
			checkDialog_ = DialogManager.CreateDialog("データ引継ぎ", string.Empty, text, "いいえ", "はい", false, this, false, GameObject.Find("UI Root").transform);
		}
		else
		{
			if(checkDialog_ == null)
			{
				// The custom dialog item is created once and kept, so later confirms reuse it with
				// new data.
				checkDialog_ = DialogManager.CustomDialog(cmpCheckDialog_, this);
			}
			cmpCheckDialog_.SetCheckData(_checkData);
			// The icon loads in the background, and the callback checks that the component still
			// exists before setting the sprite.
			StartCoroutine(cmpCheckDialog_.ReadIcon(_checkData, (string _iconName, Sprite _sprite) => {
				if(cmpCheckDialog_) {
					cmpCheckDialog_.SetIconSprite(_sprite);
				}
			}));
		}

		if(checkDialog_ != null)
		{
			checkDialog_.Show();
		}
	}

	private void ShowErrorDialog(string _title, string _text)
	{
		errorDialog_ = DialogManager.CreateDialog(_title, string.Empty, _text, null, "OK", false, this, false, GameObject.Find("UI Root").transform);
		if(errorDialog_ != null)
		{
			errorDialog_.Show();
		}
		else
		{
			isOverlap_ = false;
		}
	}

	public bool OnClickDialog(int _id, DialogButtonType _type)
	{
		// Every button lets the dialog close. The choice is read later from lastButtonType_ in
		// OnDismissDialog.
		return true;
	}

	public void OnDismissDialog(int _id)
	{
		if(checkDialog_ != null && checkDialog_.id_ == _id)
		{
			// Only the positive button proceeds. Any other close, including the Close value left
			// when no button was pressed, unlocks the buttons.
			if(checkDialog_.lastButtonType_ == DialogButtonType.Positive)
			{
				StartCoroutine(ConnectTakeoverExec());
			}
			else
			{
				isOverlap_ = false;
			}
			// The generic check dialog is dropped after use, while the custom one is kept for
			// reuse.
			if(cmpCheckDialog_ == null)
			{
				checkDialog_ = null;
			}
		}
		if(completeDialog_ != null && completeDialog_.id_ == _id)
		{
			completeDialog_ = null;
			// Setting isComplete_ before Close lets OnAnimationFinish report completion when the
			// close animation ends.
			isComplete_ = true;
			Close();
		}
		if(errorDialog_ != null && errorDialog_.id_ == _id)
		{
			errorDialog_ = null;
			isOverlap_ = false;
		}
	}
	#endregion
}
