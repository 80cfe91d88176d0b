using UnityEngine;

/// <summary>
/// ホーム画面で動く
///  NewsScrollViewを制御
/// </summary>
public class CmpHomeWebNews : MonoBehaviour
{
  
		// Use this for initialization
		void Start()
		{
		}
	
		// Update is called once per frame
		void Update()
		{
		}

		public delegate void ClosedDelegate();
		public ClosedDelegate closedDelegate_;

		/// <summary>
		/// 新規でWebViewを作成する
		/// </summary>
		/// <param name="_body">何かlink_で送りたい文字列(内容は任せます)</param>
		public void CreateWebView( string _body)
		{
				CreateWebView(WEBVIEW.HtmlUrl.NEWS, _body);
			
		}

		public void CreateWebView(string _http, string _body)
		{

			webviewDialog_ = new CustomWebView.WebViewDialogManager();
			webviewDialog_.show(GameObject.Find("UI Root"), _http, 1280, 720);
			webviewDialog_.SetNewsText(_body);
			// TapClose runs straight after the dialog is shown, so closedDelegate_ fires and this
			// object is destroyed as soon as the dialog is created.
			TapClose();
		}
		private CustomWebView.WebViewDialogManager webviewDialog_ = null;

		/// <summary>
		/// CMD
		/// 画面を閉じるときに使用する
		/// </summary>
		//============================================================
		public void TapClose()
		{
			//HOMESCREENに戻る
			if (closedDelegate_ != null)
			{
				closedDelegate_();
			}
			Destroy(this.gameObject);
		}
}
