/*
 * Holds one dialog's content and relays its buttons. The constructor points the CmpUIDialog's
 * click and dismiss delegates at this item, and Show pushes the content and opens the dialog. A
 * click collects votes from the listener and the delegate to decide whether to close, and the end
 * of the close animation notifies both. Clear unhooks everything and removes the item from
 * DialogManager; Destroy also destroys the dialog object.
 */
using UnityEngine;

namespace Dialog
{
	/// <summary>
	/// ダイアログ1つ分の情報
	/// DialogManagerが生成し、CmpUIDialogへ表示内容を渡す
	/// </summary>
	public class DialogItem
	{
		#region 表示内容
		/// <summary>
		/// ダイアログID（リスナー側での判別用）
		/// </summary>
		public int id_;

		public string title_;
		public string bigText_;
		public string text_;
		public string footerText_;

		/// <summary>
		/// nullならボタン非表示
		/// </summary>
		public string negativeText_;
		public string positiveText_;

		/// <summary>
		/// 閉じるボタンを出すか
		/// </summary>
		public bool isClose_;

		/// <summary>
		/// シーン側で用意したダイアログ（表示内容を書き換えない）
		/// </summary>
		public bool isCustom_;

		/// <summary>
		/// true:閉じた後も残して再表示可能, false:閉じたら破棄
		/// </summary>
		public bool isFixing_;

		/// <summary>
		/// 最後に押されたボタン（何も押されていなければClose）
		/// </summary>
		public DialogButtonType lastButtonType_ = DialogButtonType.Close;
		#endregion

		#region 表示先
		/// <summary>
		/// 表示しているダイアログ（ボタンの押下もここから）
		/// </summary>
		public CmpUIDialog cmpDialog_;
		#endregion

		private DialogCallbackListener listener_;
		private OnClickDialogDelegate clickDelegate_;
		private OnDismissDialogDelegate dismissDelegate_;
		private bool isVisible_ = false;

		public DialogItem(int _id, CmpUIDialog _dialog, DialogCallbackListener _listener, OnClickDialogDelegate _clickDelegate, OnDismissDialogDelegate _dismissDelegate)
		{
			id_ = _id;
			cmpDialog_ = _dialog;
			listener_ = _listener;
			clickDelegate_ = _clickDelegate;
			dismissDelegate_ = _dismissDelegate;

			if(cmpDialog_ != null)
			{
				// From here on, the component's button and dismiss events come to this item until
				// Clear unhooks them.
				cmpDialog_.clickDelegate_ = OnClickButton;
				cmpDialog_.dismissDelegate_ = OnDismissFinish;
			}
		}

		#region 表示
		/// <summary>
		/// ダイアログを開く
		/// </summary>
		public void Show()
		{
			if(cmpDialog_ == null)
			{
				return;
			}

			// Reset on each show, so a dialog closed without any button reports Close.
			lastButtonType_ = DialogButtonType.Close;
			cmpDialog_.Setting(this);
			cmpDialog_.Open();
			isVisible_ = true;
		}

		/// <summary>
		/// ダイアログを閉じる（閉じ終わるとOnDismissDialogが呼ばれる）
		/// </summary>
		public void Dismiss()
		{
			if(cmpDialog_ == null)
			{
				return;
			}

			cmpDialog_.Close();
		}

		/// <summary>
		/// 表示中か（開いてから閉じ終わるまで）
		/// </summary>
		public bool IsVisible()
		{
			// A cleared item reports false even if its flag was still set.
			return (isVisible_ && cmpDialog_ != null);
		}

		/// <summary>
		/// 本文の差し替え
		/// </summary>
		public void SetText(string _text)
		{
			text_ = _text;
			// Re-applies the whole content to an open dialog so the new text shows at once.
			if(cmpDialog_ != null)
			{
				cmpDialog_.Setting(this);
			}
		}

		/// <summary>
		/// パネルの描画順（深度）
		/// </summary>
		public void SetPanelDepth(int _depth)
		{
			UIPanel panel = GetPanel();
			if(panel != null)
			{
				panel.depth = _depth;
			}
		}

		/// <summary>
		/// パネルのソートオーダー
		/// </summary>
		public void SetPanelSortOrder(int _order)
		{
			UIPanel panel = GetPanel();
			if(panel != null)
			{
				panel.sortingOrder = _order;
			}
		}

		/// <summary>
		/// 表示内容の一行説明（ID・テキスト・ボタン）
		/// </summary>
		public string Describe()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Example: id 3, title Error, a text with a line break and positive OK give #3 / Error
			// / Line1\nLine2 [positive:OK], with the break written as a backslash and n. Empty
			// texts are skipped, but an empty button label still appears, since only null is
			// checked.
			sb.Append("#" + id_);
			if(isCustom_ && cmpDialog_ != null)
			{
				sb.Append(" " + cmpDialog_.name);
			}
			foreach(string text in new string[] { title_, bigText_, text_, footerText_ })
			{
				if(!string.IsNullOrEmpty(text))
				{
					sb.Append(" / " + text.Replace("\n", "\\n"));
				}
			}
			if(negativeText_ != null)
			{
				sb.Append(" [negative:" + negativeText_ + "]");
			}
			if(positiveText_ != null)
			{
				sb.Append(" [positive:" + positiveText_ + "]");
			}
			if(isClose_)
			{
				sb.Append(" [close]");
			}
			return sb.ToString();
		}

		private UIPanel GetPanel()
		{
			if(cmpDialog_ == null)
			{
				return null;
			}
			return cmpDialog_.GetComponent<UIPanel>();
		}
		#endregion

		#region 破棄
		/// <summary>
		/// ダイアログのオブジェクトごと破棄
		/// </summary>
		public void Destroy()
		{
			// Kept before Clear nulls the field, so the object can still be destroyed.
			CmpUIDialog dialog = cmpDialog_;
			Clear();
			if(dialog != null)
			{
				Object.Destroy(dialog.gameObject);
			}
		}

		/// <summary>
		/// 参照だけ切る（オブジェクトはシーンと一緒に消える）
		/// </summary>
		public void Clear()
		{
			if(cmpDialog_ != null)
			{
				// Unhooked so the component no longer calls back into a dropped item.
				cmpDialog_.clickDelegate_ = null;
				cmpDialog_.dismissDelegate_ = null;
			}
			cmpDialog_ = null;
			listener_ = null;
			clickDelegate_ = null;
			dismissDelegate_ = null;
			isVisible_ = false;
			DialogManager.Remove(this);
		}
		#endregion

		#region CmpUIDialogからの通知
		/// <summary>
		/// ボタン押下
		/// </summary>
		private void OnClickButton(int _id, DialogButtonType _type)
		{
			lastButtonType_ = _type;

			bool isDismiss = true;
			if(listener_ != null)
			{
				// The listener and the delegate both vote, and the delegate is always called. The
				// dialog closes only if neither returns false, and with neither set it closes.
				isDismiss = listener_.OnClickDialog(_id, _type);
			}
			if(clickDelegate_ != null)
			{
				isDismiss = clickDelegate_(_id, _type) && isDismiss;
			}

			if(isDismiss)
			{
				Dismiss();
			}
		}

		/// <summary>
		/// 閉じるアニメーション終了
		/// </summary>
		private void OnDismissFinish(int _id)
		{
			isVisible_ = false;

			// Copied first because Clear nulls the fields. Items that are not fixing are cleared
			// before the callbacks, so listeners run after the item has already left
			// DialogManager.
			DialogCallbackListener listener = listener_;
			OnDismissDialogDelegate dismissDelegate = dismissDelegate_;

			// 使い捨てのダイアログはここで破棄済み（CmpUIWindow側）
			if(!isFixing_)
			{
				Clear();
			}

			if(listener != null)
			{
				listener.OnDismissDialog(_id);
			}
			if(dismissDelegate != null)
			{
				dismissDelegate(_id);
			}
		}
		#endregion
	}
}
