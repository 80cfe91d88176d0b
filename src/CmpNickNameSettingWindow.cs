/*
 * Drives a nickname dialog with three frames (name input, complete, error) and sends the entered
 * name to the server through API.Connector.SetUserBasic. OpenWindow, OpenCompleteWindow and
 * OpenErrorWindow set windowMode_ and move the window on screen before Open, and OpenSetup then
 * activates the frame for that mode. Outside the tutorial, moving between modes works by setting
 * closeFinishDelegate_ to reopen in the next mode and then calling Close. In the tutorial, a
 * confirm dialog comes first, and a successful save calls nameRegistDelegate_ instead. isOverlap_
 * drops repeated button presses until a handler or OpenSetup clears it, and isConnect_ blocks a
 * second request while one is pending.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Companion - ニックネーム設定ウィンドウ
/// </summary>
public class CmpNickNameSettingWindow : CmpUIWindow , Dialog.DialogCallbackListener
{
	// プレハブパス.
	public static readonly string PrefabPath = "Prefabs/CommonUI/NickNameSettingWindow";
	/// <summary>
	/// Start fills {0} with inputNumMax_, so the default of 6 gives a label limiting input to 6
	/// full-width characters.
	/// </summary>
	public static readonly string BottomBaseText = "※全角{0}文字以内";

	// 表示座標指定.
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000.0f, 0.0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	public UIInput		inputText_;
	public UILabel      bottomLabel_;

	/// <summary>
	/// Start uses this both as the input's character limit and as the number in the bottom label,
	/// so it only takes effect if set before Start runs.
	/// </summary>
	public int inputNumMax_ = 6;

	public GameObject	closeButton_;
	public GameObject	frameInputName_;
	public GameObject	frameComplete_;
	public GameObject	frameError_;

	/// <summary>
	/// Set on the first OK or close click, so later clicks do nothing until a handler clears it or
	/// OpenSetup runs on the next open.
	/// </summary>
	private bool		isOverlap_ = false;
	private WindowMode windowMode_ = WindowMode.InputName;
	public CmpBaseScene baseScene_ = null;
	private bool isConnect_;

	/// <summary>
	/// When true, confirm and error messages are shown as dialogs over this window, and a
	/// successful save calls nameRegistDelegate_ instead of moving to the complete frame.
	/// </summary>
	public bool			isTutorial_ = false;
	public OnNameRegistDelegate	nameRegistDelegate_ = null;
	public delegate void OnNameRegistDelegate();
	
	private enum WindowMode
	{
		InputName = 0,
		Complete,
		Error
	}

	/// <summary>
	/// 破棄時
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		inputText_				= null;
		bottomLabel_			= null;
		closeButton_			= null;
		frameInputName_			= null;
		frameComplete_			= null;
		frameError_ 			= null;
		baseScene_				= null;
		nameRegistDelegate_  	= null;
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
		bottomLabel_.text = string.Format(BottomBaseText , inputNumMax_);
		inputText_.characterLimit = inputNumMax_;

		// Tutorial windows start on screen; other windows start off screen until OpenWindow is
		// called.
		if (isTutorial_)
		{
			transform.localPosition = VisibleAnchor;
		}
		else
		{
			transform.localPosition = InvisibleAnchor;
		}

		if (tweenControl_)
		{
			tweenControl_.Skip(isTutorial_);
		}
	}
	
	// Update is called once per frame
	private void Update () 
	{
	}

	public void Load()
	{
		// Fills the input with the stored name, so the user edits the current nickname.
		inputText_.value = UserDataManager.instance.UserName;
	}

	public void SetBaseScene( CmpBaseScene _baseScene )
	{
		baseScene_ = _baseScene;
	}

	public void OpenWindow()
	{
		// The mode must be set before Open, because OpenSetup reads it to pick the frame.
		windowMode_ = WindowMode.InputName;
		this.transform.localPosition = VisibleAnchor;

		Load();
		Open();
	}

	public void OpenCompleteWindow()
	{
		windowMode_ = WindowMode.Complete;
		this.transform.localPosition = VisibleAnchor;

		Open();
	}

	public void OpenErrorWindow()
	{
		windowMode_ = WindowMode.Error;
		this.transform.localPosition = VisibleAnchor;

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
		// Clearing both flags here unlocks the buttons each time the window opens again after a
		// Close.
		base.OpenSetup();
		isOverlap_ = false;
		isConnect_ = false;

		switch ( windowMode_ )
		{
			case WindowMode.InputName :
				closeButton_.SetActive( true );
				frameInputName_.SetActive( true );
				frameComplete_.SetActive( false );
				frameError_.SetActive( false );
				break;

			case WindowMode.Complete :
				closeButton_.SetActive( true );
				frameInputName_.SetActive( false );
				frameComplete_.SetActive( true );
				frameError_.SetActive( false );
				break;

			case WindowMode.Error :
				closeButton_.SetActive( true );
				frameInputName_.SetActive( false );
				frameComplete_.SetActive( false );
				frameError_.SetActive( true );
				break;
		}
	}

	public void OnClickOKButton()
	{
		if (isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		switch ( windowMode_ )
		{
			case WindowMode.InputName :

				// While a request is pending, a click in the input frame is ignored.
				if (isConnect_)
				{
					return;
				}

				if ( CheckIsCompleted() )
				{
					if(isTutorial_)
					{
						// Only the positive button starts the request, and returning true closes
						// the dialog. isOverlap_ is cleared right after showing it, so OK can be
						// pressed again.
						var item = Dialog.DialogManager.CreateDialog(
							"入力確認", string.Empty, "「" + inputText_.value + "」\n\nでよろしいですか？", "いいえ", "はい", true, 
							(int _id, Dialog.DialogButtonType _type) => {

								if (_type == Dialog.DialogButtonType.Positive) {
									ConnectSetUserName();
								}
								else {
								}
								return true;
							}, 
							(int _id) => {
								return;
							}, 
							false, GameObject.Find("UI Root").transform);
					item.Show();
					isOverlap_ = false;
					}
					else
					{
						// isOverlap_ stays true here until the request coroutine sees the
						// callback.
						ConnectSetUserName();
					}
				// 完了ウィンドウへ.
				}
				else
				{

					if (isTutorial_)
					{
						Dialog.DialogItem errItem = Dialog.DialogManager.CreateDialog( "入力エラー", string.Empty, "その名前で登録することはできません。", null, "OK", true, this, false, GameObject.Find("UI Root").transform );
						errItem.Show();
						isOverlap_ = false;
					}
					else
					{
						// Close first, then reopen in Error mode once the close has finished.
						closeFinishDelegate_ = () => {
							OpenErrorWindow();
						};
						Close();
					}
				}
				break;

			case WindowMode.Complete :
				closeFinishDelegate_ = () => {
				};

				isOverlap_ = true;
				Close();
				break;

			case WindowMode.Error :
				// The error frame's OK goes back to a fresh input frame, which reloads the stored
				// name.
				closeFinishDelegate_ = () => {
					OpenWindow();
				};

				isOverlap_ = true;
				Close();
				break;
		}
	}

	public void ConnectSetUserName()
	{
		if (isConnect_)
		{
			return;
		}
		StartCoroutine(_ConnectSetUserName());
	}

	private IEnumerator _ConnectSetUserName()
	{
		TraceLogUtility.Log("ConnectSetUserName: start");

		if (baseScene_)
		{
			baseScene_.ShowLoadingDialog();
		}

		bool res = false;
		// Set before the request so that ConnectSetUserName ignores calls until the callback
		// clears it.
		isConnect_ = true;

		API.Connector.instance.SetUserBasic(
			new API.Connector.APICallback( 
				(API.Response _res) => {
			if (baseScene_)
		{
			baseScene_.DismissLoadingDialgog(null);
		}

		if (_res.isSuccess())
		{
			TraceLogUtility.Log("ConnectSetUserName: success");
			res = true;
			isConnect_ = false;
					// The unescaped input is stored locally, while the server receives the escaped
					// form from GetInputText.
					UserDataManager.instance.UserName = inputText_.value;

					if (isTutorial_)
					{
						// デリゲート呼び出し
						if (nameRegistDelegate_ != null)
						{
							nameRegistDelegate_();
						}
					}
					else
					{
						closeFinishDelegate_ = () => {
					OpenCompleteWindow();
				};
				Close();
			}
			// 異常.
		}
		else
		{
			TraceLogUtility.Log("ConnectSetUserName: error");
			res = true;
			isConnect_ = false;
			// Without resultInfo_ the code stays 0 and takes the general error path.
			int resultCode = 0;
			if (_res.resultInfo_ != null)
			{
				resultCode = _res.resultInfo_.err_code_;
			}
			// A rejected name shows a message and keeps the input frame. Other errors go to
			// LaunchError, whose positive button sends the request again.
			if (resultCode == (int)API.ErrorCode.ERR_CANT_REGIST_NAME)
			{
				Dialog.DialogItem errItem = Dialog.DialogManager.CreateDialog( "名前登録エラー", string.Empty, "登録できない名前です。\n他の名前で登録をお願いします。", null, "OK", true, this, false, GameObject.Find("UI Root").transform );
						errItem.Show();
					}
					else
					{
						API.Connector.instance.LaunchError(_res, GameObject.Find("UI Root")
					, (Dialog.DialogButtonType _type) => {
					if (_type == Dialog.DialogButtonType.Positive)
					{
						ConnectSetUserName();
					}
				}, false);
			}
		}
				}
			)	
		, API.Connector.UserBasicType_string.UserName, GetInputText());

		// Both callback branches set res, so the wait ends after either result and then re-enables
		// the buttons.
		while (!res)
		{
			yield return 0;	// 1フレーム待機.
		}
		isOverlap_ = false;
	}

	/// <summary>
	/// テキストエスケープ
	/// </summary>
	/// <returns></returns>
	private string GetInputText()
	{
		string work = inputText_.value;
		// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
		// are not doubled. For example, a"b\ becomes a\"b\\.
		string inputName = work.Replace("\\", "\\\\");
		inputName = inputName.Replace("\"", "\\\"");

		return inputName;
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

	/// <summary>
	/// 完了チェック
	/// </summary>
	/// <returns></returns>
	private bool CheckIsCompleted()
	{
		if ( !string.IsNullOrEmpty( inputText_.value ) )
		{	//入力欄に入力がなされている場合
			// Whitespace-only input such as "  " trims to empty and is rejected.
			string _inputWord = inputText_.value.Trim();	//前後を除去した文字列

			if ( !string.IsNullOrEmpty( _inputWord ) )
			{
				//トリムした文字列に文字列が存在する場合
				return true;
			}
			else
			{
				//トリムした文字列に文字列が存在しない場合
				return false;
			}
		}
		else
		{	//入力欄に入力がなされていない場合
			return false;
		}
	}

	public void OnChangeInputName()
	{
		if ( !string.IsNullOrEmpty( inputText_.value ) )
		{
			string afterWords = string.Empty;

			// Drops every UTF-16 surrogate unit, so characters outside the Basic Multilingual
			// Plane vanish. For example, A, a surrogate pair, then B becomes AB.
			for( int ii = 0; ii < inputText_.value.Length; ii++ )
			{
				char word = inputText_.value[ii];

				if ( !char.IsSurrogate(word) )
				{
					afterWords += word.ToString();
				}
			}
			inputText_.value = afterWords;
		}
	}

	/// <summary>
	/// 選択ダイアログが選択された.
	/// </summary>
	/// <returns>ダイアログを閉じる場合はtrueを返します</returns>
	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		// Returning true closes the dialogs that use this window as their listener, whichever
		// button was pressed.
		return true;
	}

	/// <summary>
	/// ダイアログが消された.
	/// </summary>
	public void OnDismissDialog(int _id)
	{
	}
}
