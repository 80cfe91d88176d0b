/*
 * Shows a page in an embedded web view sized to the window sprite. Start creates the web view
 * manager and parks the window off screen; OpenWindow stores the URL and brings the window into
 * view, ViewSetup builds the web view, and the close button destroys it before closing.
 */
using UnityEngine;

public class CmpUISimpleWebviewWindow : CmpUIWindow 
{
	public static readonly string PrefabPath = "Prefabs/CommonUI/SimpleWebviewWindow";

	public GameObject parentWebView_;
	CustomWebView.WebViewDialogManager webviewDialog_ = null;
	bool isOverlap_;
	string url_;

	static readonly Vector3 InvisibleAnchor_ = new Vector3(0.0f, 1000.0f, 0.0f);
	static readonly Vector3 VisibleAnchor_ = Vector3.zero;

	/// <summary>
	/// Because this is false, the web view is created on each open and destroyed on close rather
	/// than toggled.
	/// </summary>
	static readonly bool useSetVisible_ = false;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		parentWebView_ = null;
		webviewDialog_ = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		transform.localPosition = InvisibleAnchor_;//最初に置いておくだけ

		if(tweenControl_)
		{
			tweenControl_.Skip(false);
		}

		webviewDialog_ = new CustomWebView.WebViewDialogManager();
	}

	void Update()
	{
	}

	public void Load()
	{
	}

	public void OpenWindow(string _url)
	{
		url_ = _url;
		transform.localPosition = VisibleAnchor_;

		// Replaces any earlier close callback with an empty one; callers such as the shop window
		// assign theirs after calling OpenWindow.
		closeFinishDelegate_ =() => {
		};

		Open();
	}

	protected override void OpenSetup()
	{
		base.OpenSetup();
		isOverlap_ = false;
	}

	protected override void ViewSetup()
	{
		base.ViewSetup();

		if(useSetVisible_ == false)
		{
			MakeWebView();
		}
		else
		{
			webviewDialog_.SetActive(true);
		}
	}

	//画面外に飛ばしてViewを消す
	public void SetHide()
	{
		transform.localPosition = InvisibleAnchor_;
	}

	private void MakeWebView()
	{
		if(webviewDialog_ != null)
		{
			// The view is inset from the sprite, e.g. an 800x600 sprite gives a 680x440 view.
			webviewDialog_.showSimple(parentWebView_, url_ , windowUISprite_.width - 120, windowUISprite_.height - 160, false, false);
		}
	}

	//閉じるボタン
	public void OnClickClose()
	{
		if(isOverlap_)
		{
			return;
		}
		isOverlap_ = true;

		if(useSetVisible_ == false)
		{
			webviewDialog_.Destroy();
		}
		else
		{
			webviewDialog_.SetActive(false);
		}
		Close();
	}
}
