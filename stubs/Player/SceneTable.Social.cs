// Stand-in for the scene files of the friend and guild screens (FriendScene, GuildScene) and of the prefabs their code
// clones (the friend list's item, the greeting windows' items, the guild lists' items): what their code looks up by name
// or path, the prefabs their fields hold, the scene's own object their windows point at, and the buttons' click targets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesSocial(Dictionary<string, Action> _scenes)
		{
			_scenes["FriendScene"] = FriendScene;
			_scenes["GuildScene"] = GuildScene;
		}

		#region helpers

		/// <summary>A button on the object whose click calls the target's method with these objects as its arguments (as the scene wires them).</summary>
		static UIButton SocialButton(GameObject _obj, MonoBehaviour _target, string _method, params UnityEngine.Object[] _args)
		{
			UIButton button = _obj.GetComponent<UIButton>() ?? _obj.AddComponent<UIButton>();
			EventDelegate click = new EventDelegate(_target, _method);
			for (int i = 0; i < _args.Length; i++)
			{
				click.parameters[i].obj = _args[i];
			}
			EventDelegate.Add(button.onClick, click);
			return button;
		}

		/// <summary>A button under _parent with its caption.</summary>
		static GameObject SocialButton(GameObject _parent, string _path, string _caption, MonoBehaviour _target, string _method)
		{
			GameObject obj = Obj(_parent, _path);
			SocialButton(obj, _target, _method);
			if (_caption != null)
			{
				Label(obj, "Label").text = _caption;
			}
			return obj;
		}

		/// <summary>A text field (its label shows the value, or the hint while empty).</summary>
		static UIInput SocialInput(GameObject _parent, string _path)
		{
			UIInput input = At<UIInput>(_parent, _path);
			input.label = Label(input.gameObject, "Label");
			return input;
		}

		#endregion

		#region FriendScene

		/// <summary>Each tab of the friend scene (CmpFriendSceneMain.Tab) and its caption.</summary>
		static readonly string[][] friendTabs_ =
		{
			new[] { "Friend", "フレンド" }, new[] { "Notification", "通知" }, new[] { "Request", "申請中" }, new[] { "Search", "検索" },
		};

		/// <summary>
		/// FriendScene: the tabs under "TopTab" named after CmpFriendSceneMain.Tab (each with CmpTabControl's selected and
		/// unselected looks, the notification tab with its count badge), the friend count, the text of an empty list, the
		/// list's "Scroll View/Grid", the ID search (its "MyID/Value", the input and the button), the back and greeting-history
		/// buttons, the footer, and the prefabs of the list item, the unit info window and the two greeting windows.
		/// </summary>
		static void FriendScene()
		{
			Scene<CmpFriendSceneMain>("FriendScene", main =>
			{
				GameObject root = main.transform.parent.gameObject;
				Footer(root, CmpFooterMenu.STATUS.HOME);

				main.objTopTab_ = Obj(root, "TopTab");
				foreach (string[] tab in friendTabs_)
				{
					GameObject tabObj = Obj(main.objTopTab_, tab[0]);
					CmpTabControl control = tabObj.AddComponent<CmpTabControl>();
					control.objOn_ = Obj(tabObj, "On");
					Label(control.objOn_, "Label").text = tab[1];
					control.objOff_ = Obj(tabObj, "Off");
					Label(control.objOff_, "Label").text = tab[1];
					SocialButton(tabObj, main, "TapTab", tabObj);
				}
				main.notification_ = At<CmpPresentBoxTopTabNotification>(Obj(main.objTopTab_, "Notification"), "Badge");
				main.notification_.label_value = Label(main.notification_.gameObject, "Value");
				main.notification_.sprite_tab_ = At<UISprite>(main.notification_.gameObject, "Sprite");

				main.label_friendCount_ = Label(root, "FriendCount/Value");
				main.label_nullText_ = Label(root, "NullText");
				main.scrollView_ = ScrollView(root, "Scroll View", 900f, 600f);
				At<UIGrid>(main.scrollView_.gameObject, "Grid").cellHeight = 150f;

				main.objIDSearch_ = Obj(root, "IDSearch");
				Label(main.objIDSearch_, "MyID/Value");
				main.inputText_ = SocialInput(main.objIDSearch_, "Input");
				SocialButton(main.objIDSearch_, "SearchButton", "検索", main, "TapSearchButton");

				SocialButton(root, "BackButton", "戻る", main, "TapBackButton");
				SocialButton(root, "MessageListButton", "あいさつ履歴", main, "TapMessageListButton");

				main.preFriendItem_ = Template("FriendItem", FriendItem);
				main.preInfoWindow_ = PrefabTable.Get(CmpUnitInfoWindow.prefabPath);
				main.preMessageSendWindow_ = PrefabTable.Get(CmpUIMessageSendWindow.PrefabPath);
				main.preMessageListWindow_ = PrefabTable.Get(CmpUIMessageHistoryWindow.PrefabPath);
			});
		}

		/// <summary>
		/// A friend list item (CmpFriendSceneItem): the unit icon ("Img", "Value", "TypeIcon", a tap shows the user's detail),
		/// the frame's "Name/Value", "Level/Value", "LastPlay/Value", and under "Frame/Button" one hidden group of buttons per
		/// tab, each click handing CmpFriendSceneItem.TapButton the tab's object and its own.
		/// </summary>
		static void FriendItem(GameObject _item)
		{
			CmpFriendSceneItem item = _item.AddComponent<CmpFriendSceneItem>();
			item.objIcon_ = Obj(_item, "Icon");
			At<UI2DSprite>(item.objIcon_, "Img");
			Label(item.objIcon_, "Value");
			At<UI2DSprite>(item.objIcon_, "TypeIcon");
			SocialButton(item.objIcon_, item, "TapIcon");
			item.objFrame_ = Obj(_item, "Frame");
			Label(item.objFrame_, "Name/Value");
			Label(item.objFrame_, "Level/Value");
			Label(item.objFrame_, "LastPlay/Value");
			string[][] buttons =
			{
				new[] { "Friend", "Message", "あいさつ", "Eliminate", "解除" },
				new[] { "Notification", "Yes", "承認", "No", "拒否" },
				new[] { "Request", "Cancel", "取消" },
				new[] { "Search", "Yes", "申請", "No", "閉じる" },
			};
			foreach (string[] group in buttons)
			{
				GameObject tab = Obj(item.objFrame_, "Button/" + group[0]);
				for (int i = 1; i < group.Length; i += 2)
				{
					GameObject button = Obj(tab, group[i]);
					Label(button, "Label").text = group[i + 1];
					SocialButton(button, item, "TapButton", tab, button);
				}
				tab.SetActive(false);
			}
		}

		/// <summary>A greeting to choose (CmpMessageSendItem): a tap sends it.</summary>
		static void PartsMessageSendItem(Component _cmp)
		{
			CmpMessageSendItem item = _cmp as CmpMessageSendItem;
			if (item != null && item.GetComponent<UIButton>() == null)
			{
				SocialButton(item.gameObject, item, "OnItemClick");
			}
		}

		/// <summary>The greeting windows' close buttons.</summary>
		static void PartsMessageWindows(Component _cmp)
		{
			if ((_cmp is CmpUIMessageSendWindow || _cmp is CmpUIMessageHistoryWindow) && _cmp.transform.Find("CloseButton") == null)
			{
				SocialButton(Obj(_cmp.gameObject, "CloseButton"), (MonoBehaviour)_cmp, "OnClickCloseButton");
			}
		}

		#endregion

		#region GuildScene

		static void GuildScene()
		{
		}

		#endregion
	}
}
