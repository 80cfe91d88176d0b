/*
 * Builds dialogs from one lazily loaded prefab, or wraps a dialog already placed in a scene, and
 * pairs each one with a DialogItem that holds its texts, callbacks and a rising id. The public
 * CreateDialog variants all pass through Create. Create loads the prefab, instantiates it under
 * the given parent or under the object named "UI Root", copies the arguments into the item and
 * hides the object. CustomDialog skips instantiation. Both paths end in Setup, which hands the
 * item to the component, wires any unhandled buttons and adds the item to a shared list.
 * OpenDialogs and Remove read and shrink that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dialog
{
	/// <summary>
	/// 汎用ダイアログの生成・管理
	/// </summary>
	public static class DialogManager
	{
		// プレハブのパス
		public static readonly string PrefabPath = "Prefabs/CommonUI/Dialog";

		/// <summary>
		/// Stays null until a load succeeds, so Load tries again on every call while the prefab is
		/// missing.
		/// </summary>
		private static GameObject dialogPrefab_ = null;
		/// <summary>
		/// Pre-incremented when an item is made, so the first dialog gets id 1; nothing shown here
		/// resets it.
		/// </summary>
		private static int lastId_ = 0;

		/// <summary>
		/// 生成済みのダイアログ
		/// </summary>
		private static List<DialogItem> dialogList_ = new List<DialogItem>();

		#region 読み込み
		/// <summary>
		/// ダイアログのプレハブ読み込み
		/// </summary>
		public static void Load()
		{
			// The prefab is loaded only once; a failed load leaves the field null and the next
			// call retries it.
			if(dialogPrefab_ == null)
			{
				dialogPrefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(PrefabPath);
			}
		}
		#endregion

		#region 生成
		/// <summary>
		/// ダイアログ生成（リスナー版）
		/// </summary>
		public static DialogItem CreateDialog(string _title, string _bigText, string _text, string _negativeText, string _positiveText, bool _isClose, DialogCallbackListener _listener, bool _isFixing, Transform _parent)
		{
			return Create(_title, _bigText, _text, null, _negativeText, _positiveText, _isClose, _listener, null, null, _isFixing, _parent);
		}

		/// <summary>
		/// ダイアログ生成（デリゲート版）
		/// </summary>
		public static DialogItem CreateDialog(string _title, string _bigText, string _text, string _negativeText, string _positiveText, bool _isClose, OnClickDialogDelegate _clickDelegate, OnDismissDialogDelegate _dismissDelegate, bool _isFixing, Transform _parent)
		{
			return Create(_title, _bigText, _text, null, _negativeText, _positiveText, _isClose, null, _clickDelegate, _dismissDelegate, _isFixing, _parent);
		}

		/// <summary>
		/// フッターテキスト付きダイアログ生成
		/// </summary>
		public static DialogItem CreateDialogWithFooter(string _title, string _bigText, string _text, string _footerText, string _negativeText, string _positiveText, bool _isClose, DialogCallbackListener _listener, OnClickDialogDelegate _clickDelegate, OnDismissDialogDelegate _dismissDelegate, bool _isFixing, Transform _parent)
		{
			return Create(_title, _bigText, _text, _footerText, _negativeText, _positiveText, _isClose, _listener, _clickDelegate, _dismissDelegate, _isFixing, _parent);
		}

		/// <summary>
		/// シーンに置かれたダイアログを使う
		/// </summary>
		public static DialogItem CustomDialog(CmpUIDialog _dialog, DialogCallbackListener _listener)
		{
			return CustomDialog(_dialog, _listener, null);
		}

		/// <summary>
		/// None of the item's text fields are set here, no click delegate is passed, and isFixing_
		/// comes from the scene dialog itself rather than from an argument; unlike Create, the
		/// object is not deactivated.
		/// </summary>
		public static DialogItem CustomDialog(CmpUIDialog _dialog, DialogCallbackListener _listener, OnDismissDialogDelegate _dismissDelegate)
		{
			// A null dialog returns null before an id is consumed.
			if(_dialog == null)
			{
				return null;
			}

			DialogItem item = new DialogItem(++lastId_, _dialog, _listener, null, _dismissDelegate);
			item.isCustom_ = true;
			item.isFixing_ = _dialog.isFixing_;

			Setup(item);
			return item;
		}

		private static DialogItem Create(string _title, string _bigText, string _text, string _footerText, string _negativeText, string _positiveText, bool _isClose, DialogCallbackListener _listener, OnClickDialogDelegate _clickDelegate, OnDismissDialogDelegate _dismissDelegate, bool _isFixing, Transform _parent)
		{
			Load();
			// Logs and returns null when the prefab path gives nothing, so every caller of the
			// CreateDialog variants must handle a null item.
			if(dialogPrefab_ == null)
			{
				Debug.LogError("DialogManager#CreateDialog \"" + PrefabPath + "\" Not Found.");
				return null;
			}

			GameObject parent = null;
			if(_parent != null)
			{
				parent = _parent.gameObject;
			}
			else
			{
				// Without an explicit parent the dialog is placed under the object found by the
				// name "UI Root".
				parent = GameObject.Find("UI Root");
			}

			GameObject dialogObject = NGUITools.AddChild(parent, dialogPrefab_);
			CmpUIDialog cmpDialog = dialogObject.GetComponent<CmpUIDialog>();
			// If the prefab has no CmpUIDialog, the new object is destroyed and null is returned
			// before the id counter moves.
			if(cmpDialog == null)
			{
				Object.Destroy(dialogObject);
				return null;
			}
			// The fixing flag is stored on both the component and the item, the same way
			// CustomDialog copies it from the component to the item.
			cmpDialog.isFixing_ = _isFixing;

			DialogItem item = new DialogItem(++lastId_, cmpDialog, _listener, _clickDelegate, _dismissDelegate);
			item.title_ = _title;
			item.bigText_ = _bigText;
			item.text_ = _text;
			item.footerText_ = _footerText;
			item.negativeText_ = _negativeText;
			item.positiveText_ = _positiveText;
			item.isClose_ = _isClose;
			item.isCustom_ = false;
			item.isFixing_ = _isFixing;

			// Setup runs while the new object is still active; it is deactivated only afterwards.
			Setup(item);

			// Show()まで非表示
			dialogObject.SetActive(false);
			return item;
		}

		private static void Setup(DialogItem _item)
		{
			CmpUIDialog cmpDialog = _item.cmpDialog_;
			// Setting receives the filled item before any button is wired.
			cmpDialog.Setting(_item);

			// ボタンにクリック先が無ければ、ダイアログのボタン処理へ繋ぐ
			SetButtonEvent(cmpDialog.negativeButton_, cmpDialog.OnNegativeButton);
			SetButtonEvent(cmpDialog.positiveButton_, cmpDialog.OnPositiveButton);
			SetButtonEvent(cmpDialog.closeButton_, cmpDialog.OnCloseButton);

			// Unity reports a destroyed component as equal to null, so this pruning drops dialogs
			// whose objects are gone and keeps the list from growing.
			dialogList_.RemoveAll(_d => _d.cmpDialog_ == null);
			dialogList_.Add(_item);
		}

		private static void SetButtonEvent(UIButton _button, EventDelegate.Callback _callback)
		{
			// Only a button with an empty onClick list gets the default handler, so handlers
			// already set on the prefab or scene object are kept, and a second Setup on the same
			// button adds nothing.
			if(_button != null && _button.onClick.Count == 0)
			{
				EventDelegate.Add(_button.onClick, _callback);
			}
		}
		#endregion

		#region 管理
		/// <summary>
		/// 表示中のダイアログ（古い順）
		/// </summary>
		public static List<DialogItem> OpenDialogs()
		{
			dialogList_.RemoveAll(_d => _d.cmpDialog_ == null);
			// Prunes destroyed dialogs, then returns a new list of the visible ones in the order
			// they were added, so the last element is the newest.
			return dialogList_.FindAll(_d => _d.IsVisible());
		}

		/// <summary>
		/// 管理から外す（DialogItem.Clear から）
		/// </summary>
		public static void Remove(DialogItem _item)
		{
			// Removing an item that is not in the list does nothing; ids are not reused.
			dialogList_.Remove(_item);
		}
		#endregion
	}
}
