/*
 * Window that shows one of three web pages. Each Open method resizes the window sprite to
 * LARGE_SIZE, records a WindowMode and calls Open. ViewSetup then builds the web view for that
 * mode. Closing destroys the web view first, and the GameObject is destroyed once the close
 * finishes.
 */
using UnityEngine;

/// <summary>
/// コインショップウィンドウ.
/// </summary>
public class CmpGatshaWebWindow : CmpUIWindow
{
	/// <summary>
	/// Webviewを生成する親.
	/// </summary>
	public GameObject webParent_;
	public GameObject textParent_;

	public UIScrollView scrollView_;
	public UILabel label_text_;

	/// <summary>
	/// WebViewの管理者.
	/// </summary>
	private CustomWebView.WebViewDialogManager webviewDialog_;

	/// <summary>
	/// 開く場合のUI.
	/// </summary>
	private WindowMode windowMode_;

	/// <summary>
	/// ウィンドウの説明.
	/// </summary>
	private string description_;

	/// <summary>
	/// ウィンドウのモード.
	/// </summary>
	private enum WindowMode
	{
		GatshaDetail = 0,		// ガチャ（旧コインショップ）の説明
		SPCMCode = 1,			// スペシャル商品
		Settlement = 2,			// 資金決済法
	}

	/// <summary>
	/// prefabパス.
	/// </summary>
	public static readonly string PrefabPath = "Prefabs/Gatsha/WebWindow";

	/// <summary>
	/// ウィンドウ大きさデフォルト.
	/// </summary>
	private static readonly Vector2 DEFAULT_SIZE = new Vector2(900.0f, 600.0f);

	/// <summary>
	/// ウィンドウ大きさ.
	/// </summary>
	private static readonly Vector2 LARGE_SIZE = new Vector2(1240.0f, 680.0f);

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Start()
	{
		
	}

	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{

	}

	/// <summary>
	/// 破棄時に呼び出される.
	/// </summary>
	protected override void OnDestroy()
	{
		webviewDialog_ = null;

		webParent_ = null;
		label_text_ = null;
	}

	/// <summary>
	/// 表示時に呼び出される.
	/// </summary>
	protected override void ViewSetup()
	{
		base.ViewSetup();

		// Reads windowMode_, so the Open methods must set it before calling Open.
		OpenWebWindow(windowMode_);
	}

	/// <summary>
	/// ウィンドウを開く.
	/// ガチャの詳細->LARGE
	/// </summary>
	/// <param name="_noticeId">通知のID</param>
	/// <param name="_description">通知の説明文</param>
	public void OpenDatail(int _noticeId, string _description)
	{
		// Kept until ViewSetup, which passes it to the detail page.
		description_ = _description;
		
		windowUISprite_.width = (int)LARGE_SIZE.x;
		windowUISprite_.height = (int)LARGE_SIZE.y;
		// Only the detail mode also re-centers the window.
		windowUISprite_.gameObject.transform.localPosition = Vector3.zero;
		windowMode_ = WindowMode.GatshaDetail;

		Open();
	}

	/// <summary>
	/// ウィンドウを開く.
	/// SPCM特別商取引の王ので記法->LARGE
	/// </summary>
	public void OpenSPCMCode()
	{

		windowUISprite_.width = (int)LARGE_SIZE.x;
		windowUISprite_.height = (int)LARGE_SIZE.y;
		windowMode_ = WindowMode.SPCMCode;
		
		Open();
	}

	/// <summary>
	/// ウィンドウを開く.
	/// 資金決済法のためのウィンドウ
	/// SPCM特別商取引の王ので記法->LARGE
	/// </summary>
	public void OpenSettlement()
	{
		
		windowUISprite_.width = (int)LARGE_SIZE.x;
		windowUISprite_.height = (int)LARGE_SIZE.y;
		windowMode_ = WindowMode.Settlement;
		
		Open();
	}

	/// <summary>
	/// WebViewを生成する.
	/// </summary>
	private void OpenWebWindow(WindowMode _windowMode)
	{

		webParent_.SetActive(true);
		// The web view is shown and the text area is hidden.
		textParent_.SetActive(false);

		// One manager is created and then reused on later openings.
		if(webviewDialog_ == null){
			webviewDialog_ = new CustomWebView.WebViewDialogManager();
		}

		switch (_windowMode) {
		case WindowMode.GatshaDetail:
			// The page is 120 narrower and 160 shorter than the window: 1120 by 520.
			MakeWebView(WEBVIEW.HtmlUrl.GATSHA_DETAIL, LARGE_SIZE.x - 120.0f, LARGE_SIZE.y - 160.0f);
			// Set after the page is created for this mode.
			webviewDialog_.SetGatshaDetailText(description_);
			break;
		case WindowMode.SPCMCode:
			MakeWebView(WEBVIEW.HtmlUrl.SPECIFIC_GOODS, LARGE_SIZE.x - 120.0f, LARGE_SIZE.y - 160.0f);
			break;

		case WindowMode.Settlement :
			MakeWebView(WEBVIEW.HtmlUrl.FUND_SETTLEMENT, LARGE_SIZE.x - 120.0f, LARGE_SIZE.y - 160.0f);
			break;
		}
	}

	/// <summary>
	/// WebViewを生成する.
	/// </summary>
	private void MakeWebView(string _url, float _width, float _height)
	{
		
		if (webviewDialog_ != null)
		{
			// Shown under the window sprite's GameObject.
			webviewDialog_.showSimple(windowUISprite_.gameObject, _url, _width, _height, false, false);
		}
	}
	
	/// <summary>
	/// 閉じるボタンをタップした時の処理.
	/// 
	/// 上の依存コイン画面と連動してwebviewを破棄している。webviewは破棄しないと移動できないので注意すること.
	/// </summary>
	public void TapCloseButton()
	{
		if (webviewDialog_ != null)
		{
			webviewDialog_.Destroy();
		}

		// Runs after Close finishes, removing the whole window.
		closeFinishDelegate_ = delegate {
			// ウィンドウを削除.
			Destroy(gameObject);
		};

		Close ();
	}
}
