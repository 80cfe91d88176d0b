// Stand-in for the in-house web-view plug-in `CustomWebView.WebViewDialogManager` (a native web view
// laid over the game's window). Nothing is rendered: each dialog records what it was asked to show
// (Url, Parent, Width, Height, Text) and whether it is Visible / Destroyed, and every dialog made is
// kept in WebViewDialogManager.Dialogs for tests. The URLs come from the game's own WEBVIEW.HtmlUrl.
// Only the members the game calls (CmpGatshaWebWindow, CmpUISimpleWebviewWindow, CmpHomeWebNews,
// CmpUIHelpWindow).
using System.Collections.Generic;
using UnityEngine;

namespace CustomWebView
{
	public class WebViewDialogManager
	{
		/// <summary>Every web-view dialog made so far, in order.</summary>
		public static readonly List<WebViewDialogManager> Dialogs = new List<WebViewDialogManager>();

		public GameObject Parent { get; private set; }
		public string Url { get; private set; }
		public float Width { get; private set; }
		public float Height { get; private set; }
		/// <summary>Text handed to the page (SetGatshaDetailText / SetNewsText).</summary>
		public string Text { get; private set; }
		public bool Visible { get; private set; }
		public bool Destroyed { get; private set; }

		public WebViewDialogManager()
		{
			Dialogs.Add(this);
		}

		/// <summary>
		/// Opens the page in a web view of the given size over _parent.
		/// </summary>
		public void show(GameObject _parent, string _url, float _width, float _height)
		{
			Open(_parent, _url, _width, _height);
		}

		/// <summary>
		/// Opens the page in a plain web view of the given size over _parent. The two flags are passed
		/// as false by every caller; their meaning is not known from the callers.
		/// </summary>
		public void showSimple(GameObject _parent, string _url, float _width, float _height, bool _flag1, bool _flag2)
		{
			Open(_parent, _url, _width, _height);
		}

		public void SetGatshaDetailText(string _text)
		{
			Text = _text;
		}

		public void SetNewsText(string _text)
		{
			Text = _text;
		}

		public void SetActive(bool _active)
		{
			Visible = _active;
		}

		public void Destroy()
		{
			Visible = false;
			Destroyed = true;
			Debug.Log("[WebView] close " + Url);
		}

		private void Open(GameObject _parent, string _url, float _width, float _height)
		{
			Parent = _parent;
			Url = _url;
			Width = _width;
			Height = _height;
			Visible = true;
			Destroyed = false;
			Debug.Log("[WebView] show " + _url + " (" + _width + "x" + _height + ")");
		}
	}
}
