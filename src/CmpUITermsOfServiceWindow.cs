/*
 * Runs a terms-of-service window on top of CmpUIWindow. It is parked off-screen until OpenWindow
 * moves it to the anchor and opens it. The agree, deny and close buttons all close the window, but
 * only agreeing runs consentDelegate_, and only after the close animation. One isOverlap_ flag
 * blocks repeated taps until the window reopens or the agreement webview has opened.
 */
using UnityEngine;
using System.Collections;

// ===================================================================================
/// <summary>
/// 利用規約ウィンドウ
/// </summary>
public class CmpUITermsOfServiceWindow : CmpUIWindow {

	// プレハブのパス
	public static readonly string PrefabPath = "Prefabs/CommonUI/TermsOfServiceWindow";

	/// <summary>
	/// アンカー位置（非表示用）
	/// </summary>
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, 1000.0f, 0.0f);
	/// <summary>
	/// アンカー位置（表示用）
	/// </summary>
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	/// <summary>
	/// 同意ボタンが押された時のdelegate
	/// </summary>
	public OnConsentDelegate consentDelegate_;
	public delegate void OnConsentDelegate();

	/// <summary>
	/// 規約ボタン押下済み
	/// </summary>
	private bool isOverlap_;

	/// <summary>
	/// 破棄時
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		consentDelegate_ = null;
	}

	/// <summary>
	/// 以下、CmpUIWindowのOverride
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// オープン前のセットアップ
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();

	    // Each Open clears the double-tap guard, so the buttons respond again.
	    isOverlap_ = false;
	}
	
	// Use this for initialization
	void Start () {
		// Starts 1000 units above the anchor, and Skip(false) snaps the tween to its starting
		// point.
		this.transform.localPosition = InvisibleAnchor;
		if (tweenControl_) {
			tweenControl_.Skip (false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Load() {
	}

	/// <summary>
	/// 利用規約ウィンドウを開く
	/// </summary>
	public void OpenWindow()
	{
		// Setting a no-op close handler drops any consent handler left over from an earlier close.
		closeFinishDelegate_ = delegate() {
			// 何もしない
		};

		this.transform.localPosition = VisibleAnchor;
		Open();
	}

	/// <summary>
	/// 見えない所に移動
	/// </summary>
	public void SetHide()
	{
		this.transform.localPosition = InvisibleAnchor;
	}

	/// <summary>
	/// 利用規約ページを開く
	/// </summary>
	public void OpenAgreementWindow()
	{
		// 読み込み
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUISimpleWebviewWindow.PrefabPath, delegate(GameObject _prefab)
		{
			// UIRoot取得
			GameObject uiRoot = GameObject.Find("UI Root");

			// 配置
			GameObject windowPrefab = NGUITools.AddChild(uiRoot, _prefab);
			StartCoroutine(_OpenAgreementWindow(windowPrefab));
		});
	}
	private System.Collections.IEnumerator _OpenAgreementWindow(GameObject _obj)
	{
		yield return 0;
		CmpUISimpleWebviewWindow cmpSimpleWebViewWindow = _obj.GetComponent<CmpUISimpleWebviewWindow>();
		if(cmpSimpleWebViewWindow != null)
		{
			cmpSimpleWebViewWindow.OpenWindow(WEBVIEW.HtmlUrl.RULE);
			cmpSimpleWebViewWindow.closeFinishDelegate_ = delegate () {
				Destroy(_obj);
			};
		}

	    // The guard is released only after the webview has opened, so taps during the prefab load
	    // are ignored.
	    isOverlap_ = false;
	}

	/// <summary>
	/// 利用規約への誘導ボタン押下時の処理
	/// </summary>
	public void OnClickAgreementButton()
	{
	    if (isOverlap_)
	    {
	        return;
	    }
	    isOverlap_ = true;

		OpenAgreementWindow();
	}

	/// <summary>
	/// 同意ボタン押下時の処理
	/// </summary>
	public void OnClickConsentButton()
	{
	    if (isOverlap_)
	    {
	        return;
	    }
	    isOverlap_ = true;

		// consentDelegate_ runs only once the close animation ends and OnAnimationFinish calls
		// closeFinishDelegate_.
		closeFinishDelegate_ = delegate() {
			if (consentDelegate_ != null) { consentDelegate_(); }
		};

		Close();
	}
	
	/// <summary>
	/// 拒否ボタン押下時の処理
	/// </summary>
	public void OnClickDenialButton()
	{
	    if (isOverlap_)
	    {
	        return;
	    }
	    isOverlap_ = true;

		// Closes with whatever closeFinishDelegate_ holds, which is a no-op after OpenWindow, so
		// consentDelegate_ is not called.
		Close();
	}

	/// <summary>
	/// 閉じる処理
	/// </summary>
	public void OnClickCloseButton()
	{
	    if (isOverlap_)
	    {
	        return;
	    }
	    isOverlap_ = true;

		Close();
	}
}
