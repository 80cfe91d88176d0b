/*
 * A help window with three pages that share one frame: a top page, a web help page and a contact
 * page. Each Open method records its page in windowMode_ and opens the window. OpenSetup then
 * shows only that page's field and sizes the frame, and ViewSetup builds the web view or lays out
 * the contact list once the window is shown. Moving between pages closes the window and reopens it
 * in the new mode from closeFinishDelegate_, so every switch goes through a full close and open.
 * Load fills the FAQ label separately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ヘルプウィンドウ.
/// </summary>
public class CmpUIHelpWindow : CmpUIWindow
{
    /// <summary>
    /// Top uses DEFAULT_SIZE for the frame. WebHelp and ContactUs use LARGE_SIZE.
    /// </summary>
    private enum WindowMode
    {
        Top,
        WebHelp,
        ContactUs,
    }

	#region リソースパス

    /// <summary>
    /// プレハブファイルパス.
    /// </summary>
    public static readonly string PrefabPath = "Prefabs/CommonUI/HelpWindow";

    /// <summary>
    /// よくある質問テキストファイルパス.
    /// </summary>
    public static readonly string FaqTextPath = "Text/CommonUI/faq_text";

	#endregion

	#region 公開変数

    /// <summary>
    /// OpenSetup resizes this sprite for each page.
    /// </summary>
    public UISprite window_;

    public GameObject fieldTop_;
    public GameObject fieldHelp_;
    /// <summary>
    /// The web view manager uses this as the parent object when it builds the help page.
    /// </summary>
    public GameObject parentWebView_;
    public GameObject fieldContactUs_;

	/// <summary>
	/// Load fills this label with the whole FAQ text asset.
	/// </summary>
	public UILabel textQandA_;

    /// <summary>
    /// Start hooks this scroll view's drag start to OnDragStarted.
    /// </summary>
    public UIScrollView scrollTextList_;
    public UIScrollBar scrollBarTextList_;
    /// <summary>
    /// The contact page enables and repositions this grid when it is shown.
    /// </summary>
    public UIGrid gridTextList_;

    #endregion

    #region 公開変数

    /// <summary>
    /// ヘルプURL
    /// </summary>
    public static readonly string HelpUrl = WEBVIEW.HtmlUrl.HELP;

	#endregion

	#region 非公開変数

    /// <summary>
    /// アンカー指定用：非表示.
    /// </summary>
    static private readonly Vector3 InvisibleAnchor_ = new Vector3(0f, 1000f, 0f);
    /// <summary>
    /// アンカー指定用：表示中心.
    /// </summary>
    static private readonly Vector3 VisibleAnchor_ = Vector3.zero;

    /// <summary>
    /// デフォルトのサイズ.
    /// </summary>
    static private readonly Vector2 DEFAULT_SIZE = new Vector2(820f, 520f);
    /// <summary>
    /// 拡張サイズ.
    /// </summary>
    static private readonly Vector2 LARGE_SIZE = new Vector2(1240f, 680f);

    /// <summary>
    /// WebViewの表示切り替えに対応するか.
    /// </summary>
    private static readonly bool useSetVisible_ = false;

    /// <summary>
    /// webview.
    /// </summary>
    private CustomWebView.WebViewDialogManager webviewDialog_;

    /// <summary>
    /// 重複操作防止.
    /// </summary>
    private bool isOverlap_;

	/// <summary>
	/// 表示モード.
	/// </summary>
	private WindowMode windowMode_;

	#endregion

	//========================================================================
	// 標準関数
	//========================================================================
	#region 初期化

    /// <summary>
    /// 消滅.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        window_ = null;
        fieldTop_ = null;
        fieldHelp_ = null;
        parentWebView_ = null;
        fieldContactUs_ = null;
        textQandA_ = null;
        scrollTextList_ = null;
        scrollBarTextList_ = null;
        gridTextList_ = null;
        // Only the reference is dropped here. The web view itself is destroyed by OnClickBack when
        // leaving the help page.
        webviewDialog_ = null;
    }

    /// <summary>
    /// 起動.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// 開始.
    /// </summary>
	private void Start()
	{
		transform.localPosition = InvisibleAnchor_;			// 開始は不可視位置へ
		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}

        // The manager is created in Start. MakeWebView checks it for null, so a help page shown
        // before Start runs gets no web view.
        webviewDialog_ = new CustomWebView.WebViewDialogManager();

        // The handler body is empty, so dragging has no extra effect.
        scrollTextList_.onDragStarted = OnDragStarted;
	}

	#endregion

	#region 更新処理

    /// <summary>
    /// 毎フレーム処理.
    /// </summary>
	private void Update()
	{
	}

	#endregion

	#region 公開処理

    /// <summary>
    /// 読み込み.
    /// </summary>
    public void Load()
	{
        // The text asset is read from Resources and shown in full. Nothing else in this window
        // calls Load, so the caller must call it.
        TextAsset textFaq = Resources.Load(FaqTextPath) as TextAsset;
        textQandA_.text = textFaq.text;
	}

    /// <summary>
    /// ウィンドウを開く.
    /// </summary>
    public void OpenWindow()
    {
		// OnClickBack also reopens this mode after leaving the other pages.
		windowMode_ = WindowMode.Top;
        transform.localPosition = VisibleAnchor_;

		Open();
	}

    /// <summary>
    /// ヘルプウィンドウを開く.
    /// </summary>
    public void OpenHelpWindow()
    {
        windowMode_ = WindowMode.WebHelp;
        transform.localPosition = VisibleAnchor_;

        Open();
    }

    /// <summary>
    /// コンタトウィンドウを開く.
    /// </summary>
    public void OpenContactUsWindow()
    {
        windowMode_ = WindowMode.ContactUs;
        transform.localPosition = VisibleAnchor_;

        Open();
    }

    /// <summary>
    /// オープン前セットアップ.
    /// </summary>
    protected override void OpenSetup()
    {
        base.OpenSetup();

		// 接続中はOFF
		isOverlap_ = false;

        // All three fields are hidden first, so exactly one is active after the switch.
        fieldTop_.SetActive(false);
        fieldHelp_.SetActive(false);
        fieldContactUs_.SetActive(false);

        // The default size is applied first, so Top stays at 820x520 while the other two modes
        // override it with 1240x680.
        window_.width = (int)DEFAULT_SIZE.x;
        window_.height = (int)DEFAULT_SIZE.y;

        switch (windowMode_)
        {
            case WindowMode.Top:
                fieldTop_.SetActive(true);
                break;

            case WindowMode.WebHelp:
                fieldHelp_.SetActive(true);
                window_.width = (int)LARGE_SIZE.x;
                window_.height = (int)LARGE_SIZE.y;
                break;

            case WindowMode.ContactUs:
                fieldContactUs_.SetActive(true);
                window_.width = (int)LARGE_SIZE.x;
                window_.height = (int)LARGE_SIZE.y;
                break;
        }
	}

    /// <summary>
    /// 表示後セットアップ.
    /// </summary>
    protected override void ViewSetup()
    {
        base.ViewSetup();

        switch (windowMode_)
        {
            case WindowMode.Top:
                break;

            case WindowMode.WebHelp:
                // useSetVisible_ is a constant false, so each visit builds a new web view here and
                // OnClickBack destroys it.
                if (!useSetVisible_)
                {
                    MakeWebView();
                }
                else
                {
					// This branch would reuse a hidden web view instead of rebuilding it.
					webviewDialog_.SetActive(true);
				}
				break;

            case WindowMode.ContactUs:
                // The contact list is laid out in a coroutine after the window is shown.
                StartCoroutine(_DrawContactUs());
                break;
        }
    }

    /// <summary>
    /// お問い合わせを描画.
    /// </summary>
    /// <returns>The draw contact us.</returns>
    private IEnumerator _DrawContactUs()
    {
        // The grid is enabled and its children are repositioned, and then the coroutine yields one
        // frame.
        gridTextList_.enabled = true;
        gridTextList_.Reposition();

        yield return 0;
    }

    /// <summary>
    /// ウィンドウを隠す.
    /// </summary>
    public void SetHide()
    {
        transform.localPosition = InvisibleAnchor_;
    }

	/// <summary>
	/// ヘルプウィンドウを作る.
	/// </summary>
	private void MakeWebView()
    {
        if (webviewDialog_ != null)
        {
			// The web view is sized from LARGE_SIZE minus margins, which gives 1240 − 120 = 1120
			// by 680 − 160 = 520, so it fits inside the enlarged frame.
			webviewDialog_.showSimple(parentWebView_, HelpUrl, LARGE_SIZE.x - 120f, LARGE_SIZE.y - 160f, false, false);
        }
    }

    /// <summary>
    /// スクロールドラッグが開始された時に呼び出されます.
    /// </summary>
    private void OnDragStarted()
    {
    }

	/// <summary>
	/// OnClickBack
	/// </summary>
    public void OnClickBack()
	{
        // The guard stays set until OpenSetup runs on the next open.
        if (isOverlap_)
        {
            return;
        }
		isOverlap_ = true;

        switch (windowMode_)
        {
            // The empty handler replaces whatever the last page switch left behind. After
            // returning from a subpage, that would be a handler that reopens Top, so without this
            // reset, pressing Back on Top would reopen the window.
            case WindowMode.Top:
                // 閉じ終わった時の処理を登録
                closeFinishDelegate_ = delegate
                {
                };
                break;

            case WindowMode.WebHelp:
                if (!useSetVisible_)
                {
                    // The web view is removed before the close starts. MakeWebView builds a new
                    // one on the next visit.
                    webviewDialog_.Destroy();
                }
                else
                {
                    webviewDialog_.SetActive(false);
                }

                closeFinishDelegate_ = delegate
                {
                    // The window reopens on the top page after the close finishes.
                    OpenWindow();
                };
                break;

            case WindowMode.ContactUs:
                // 閉じ終わった時の処理を登録
                closeFinishDelegate_ = delegate
                {
                    OpenWindow();
                };
                break;
        }

        // Closing runs the handler chosen above.
        Close();
	}

	/// <summary>
	/// OnClickToHelp
	/// </summary>
    public void OnClickToHelp()
    {
        if (isOverlap_)
        {
            return;
        }
		isOverlap_ = true;

		// 閉じ終わった時の処理を登録
		closeFinishDelegate_ = delegate
        {
            // The mode switch waits for the close to finish, and OpenSetup then resizes the frame
            // for the web page.
            OpenHelpWindow();
        };

        Close();
    }

    /// <summary>
    /// OnClickToContactUs
    /// </summary>
    public void OnClickToContactUs()
    {
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;

        // 閉じ終わった時の処理を登録
        closeFinishDelegate_ = delegate
        {
            // The contact page opens only after the current page has fully closed.
            OpenContactUsWindow();
        };

        Close();
    }

    /// <summary>
    /// メール送信.
    /// </summary>
    public void OnClickSendMail()
	{
        if (isOverlap_)
        {
            return;
        }
        isOverlap_ = true;

        // The guard is released as soon as the call returns, so the mail button can be pressed
        // again without closing the window.
        MailerManager.CallContactUs();

        isOverlap_ = false;
    }
	#endregion

}
