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

		/// <summary>A text field (its label shows the value, or the hint while empty); a change of its text calls the target's handler where one is given.</summary>
		static UIInput SocialInput(GameObject _parent, string _path, MonoBehaviour _target = null, string _onChange = null)
		{
			UIInput input = At<UIInput>(_parent, _path);
			input.label = Label(input.gameObject, "Label");
			if (_target != null)
			{
				EventDelegate.Add(input.onChange, new EventDelegate(_target, _onChange));
			}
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

		/// <summary>
		/// GuildScene: the main panel with the six menus (each pointed at the scene, with its buttons and the objects its code
		/// shows or fills), the scene filter, the back button, the title, the dialogs' parents, the footer, and the windows
		/// (scene objects, moved out of view until opened), each pointed at the scene and at the windows it opens.
		/// </summary>
		static void GuildScene()
		{
			Scene<CmpGuildScene>("GuildScene", scene =>
			{
				GameObject root = scene.transform.parent.gameObject;
				Footer(root, CmpFooterMenu.STATUS.BASE);
				scene.sceneFilter_ = Obj(root, "SceneFilter");
				scene.mainPanel_ = At<UIPanel>(root, "MainPanel").gameObject;
				scene.backButton_ = SocialButton(root, "BackButton", "戻る", scene, "OnClickBackButton");
				scene.sceneTitle_ = Obj(root, "SceneTitle");
				scene.sceneTitleLabel_ = Label(scene.sceneTitle_, "Label");
				scene.parentDialog_ = Obj(root, "DialogParent");
				scene.parentDialogSabs_ = Obj(root, "DialogParentSabs");

				GameObject windows = Obj(root, "Windows");
				CmpUIGuildMemberWindow member = GuildWindow<CmpUIGuildMemberWindow>(windows, scene);
				member.windowRequest_ = GuildWindow<CmpUIGuildSendRequestWindow>(windows, scene);
				member.windowCancel_ = GuildWindow<CmpUIGuildCancelRequestWindow>(windows, scene);
				member.buttonRequest_ = SocialButton(Obj(member.gameObject, "RequestButton"), member, "OnClickButtonRequest").gameObject;
				member.buttonCancel_ = SocialButton(Obj(member.gameObject, "CancelButton"), member, "OnClickButtonCancel").gameObject;
				CmpUIGuildWithdrawWindow withdraw = GuildWindow<CmpUIGuildWithdrawWindow>(windows, scene);
				withdraw.windowCantWithdraw_ = GuildWindow<CmpUIGuildCantWithdrawWindow>(windows, scene);

				CmpGuildSceneTop top = At<CmpGuildSceneTop>(scene.mainPanel_, "Top");
				scene.menuTop_ = top;
				top.scene_ = scene;
				top.windowWithdraw_ = withdraw;
				top.windowMember_ = member;
				top.menuAffiliation_ = Obj(top.gameObject, "Affiliation");
				top.guildNameLabel_ = Label(top.menuAffiliation_, "GuildName");
				top.buttonGuildSetting_ = SocialButton(top.menuAffiliation_, "SettingButton", "ギルド設定", top, "OnClickButtonSetting").GetComponent<UIButton>();
				SocialButton(top.menuAffiliation_, "MemberButton", "メンバー一覧", top, "OnClickButtonMember");
				SocialButton(top.menuAffiliation_, "InviteButton", "ギルド招待", top, "OnClickButtonInvitation");
				SocialButton(top.menuAffiliation_, "WithdrawButton", "脱退", top, "OnClickButtonWithdraw");
				top.menuNotAffiliation_ = Obj(top.gameObject, "NotAffiliation");
				SocialButton(top.menuNotAffiliation_, "SearchButton", "条件で検索", top, "OnClickButtonSearch");
				SocialButton(top.menuNotAffiliation_, "CreateButton", "ギルドを作成する", top, "OnClickButtonCreate");
				top.menuClaimed_ = Obj(top.gameObject, "Claimed");
				SocialButton(top.menuClaimed_, "CheckButton", "加入希望一覧", top, "OnClickButtonCheck");
				top.menuClaimedList_ = Obj(top.gameObject, "ClaimedList");
				top.gridGuildList_ = At<UIGrid>(top.menuClaimedList_, "Scroll View/Grid");
				top.objListParent_ = top.gridGuildList_.gameObject;

				CmpGuildSceneSearch search = At<CmpGuildSceneSearch>(scene.mainPanel_, "Search");
				scene.menuSearch_ = search;
				search.scene_ = scene;
				search.windowMember_ = member;
				search.windowSearch_ = GuildWindow<CmpUIGuildSearchWindow>(windows, scene);
				search.menuTop_ = Obj(search.gameObject, "Top");
				SocialButton(search.menuTop_, "Condition", null, search, "OnClickWindowTop");
				search.labelName_ = Label(search.menuTop_, "Condition/Name");
				search.labelJoinCondition_ = Label(search.menuTop_, "Condition/JoinCondition");
				search.labelPolicy_ = Label(search.menuTop_, "Condition/Policy");
				search.gridGuildList_ = At<UIGrid>(search.menuTop_, "Scroll View/Grid");
				search.objListParent_ = search.gridGuildList_.gameObject;

				CmpGuildSceneSetting setting = At<CmpGuildSceneSetting>(scene.mainPanel_, "Setting");
				scene.menuSetting_ = setting;
				setting.scene_ = scene;
				setting.menuSetting_ = Obj(setting.gameObject, "Menu");
				setting.inputGuildName_ = SocialInput(setting.menuSetting_, "Name/Input", setting, "OnInputGuildName");
				setting.inputGuildNameHint_ = Label(setting.menuSetting_, "Name/Hint");
				setting.inputGuildNameHint_.text = "ギルド名を入力";
				setting.labelJoinCondition_ = Label(setting.menuSetting_, "JoinCondition/Value");
				SocialButton(setting.menuSetting_, "JoinCondition/Left", null, setting, "OnClickJoinConditionLeft");
				SocialButton(setting.menuSetting_, "JoinCondition/Right", null, setting, "OnClickJoinConditionRight");
				setting.labelPolicy_ = Label(setting.menuSetting_, "Policy/Value");
				SocialButton(setting.menuSetting_, "Policy/Left", null, setting, "OnClickPolicyLeft");
				SocialButton(setting.menuSetting_, "Policy/Right", null, setting, "OnClickPolicyRight");
				setting.buttonCreate_ = SocialButton(setting.gameObject, "CreateButton", "作成する", setting, "OnClickButtonCreate").GetComponent<UIButton>();
				setting.buttonSetting_ = SocialButton(setting.gameObject, "SettingButton", "変更する", setting, "OnClickButtonSetting").GetComponent<UIButton>();

				CmpGuildSceneMaster master = At<CmpGuildSceneMaster>(scene.mainPanel_, "Master");
				scene.menuGuildMaster_ = master;
				master.scene_ = scene;
				master.prefabUnitInfoWindow_ = PrefabTable.Get(CmpUnitInfoWindow.prefabPath);
				master.windowBreakup_ = GuildWindow<CmpUIGuildBreakupWindow>(windows, scene);
				master.windowEliminate_ = GuildWindow<CmpUIGuildEliminateWindow>(windows, scene);
				master.windowChangeMaster_ = GuildWindow<CmpUIGuildChangeMasterWindow>(windows, scene);
				master.windowJoinedManage_ = GuildWindow<CmpUIGuildJoinedManageWindow>(windows, scene);
				master.menuTop_ = Obj(master.gameObject, "Top");
				SocialButton(master.menuTop_, "JoinManageButton", "入団管理", master, "OnClickButtonJoinManage");
				SocialButton(master.menuTop_, "SettingButton", "ギルド情報編集", master, "OnClickButtonSetting");
				SocialButton(master.menuTop_, "EliminateButton", "メンバー除名", master, "OnClickButtonEliminate");
				SocialButton(master.menuTop_, "ChangeMasterButton", "ギルドマスター交代", master, "OnClickButtonChangeMaster");
				SocialButton(master.menuTop_, "BreakUpButton", "ギルド解散", master, "OnClickButtonBreakUp");
				master.menuSelectMember_ = Obj(master.gameObject, "SelectMember");
				master.gridMemberList_ = At<UIGrid>(master.menuSelectMember_, "Scroll View/Grid");
				master.objListParent_ = master.gridMemberList_.gameObject;
				master.menuJoinedManage_ = Obj(master.gameObject, "JoinedManage");
				master.labelJoinedManageTop_ = Label(master.menuJoinedManage_, "Title");
				master.labelMemberNum_ = Label(master.menuJoinedManage_, "MemberNum/Value");
				master.gridJoinedManageList_ = At<UIGrid>(master.menuJoinedManage_, "Scroll View/Grid");
				master.objJoinedManageListParent_ = master.gridJoinedManageList_.gameObject;
				master.bottomFrameRequest_ = Obj(master.menuJoinedManage_, "BottomRequest");
				SocialButton(master.bottomFrameRequest_, "DenialButton", "拒否", master, "OnClickButtonDenial");
				SocialButton(master.bottomFrameRequest_, "ApprovalButton", "承認", master, "OnClickButtonApproval");
				SocialButton(master.bottomFrameRequest_, "ToInviteButton", "招待一覧", master, "OnClickButtonToInvite");
				master.bottomFrameInvite_ = Obj(master.menuJoinedManage_, "BottomInvite");
				SocialButton(master.bottomFrameInvite_, "CancelButton", "取り消し", master, "OnClickButtonCancel");
				SocialButton(master.bottomFrameInvite_, "ToRequestButton", "入団申請一覧", master, "OnClickButtonToRequest");

				CmpGuildSceneInvite invite = At<CmpGuildSceneInvite>(scene.mainPanel_, "Invite");
				scene.menuInvite_ = invite;
				invite.scene_ = scene;
				invite.windowUserNotFind_ = GuildWindow<CmpUIUserNotFindWindow>(windows, scene);
				invite.windowUserInvited_ = GuildWindow<CmpUIUserInvitedWindow>(windows, scene);
				invite.windowInviteSend_ = GuildWindow<CmpUIGuildInviteSendWindow>(windows, scene);
				invite.menuTop_ = Obj(invite.gameObject, "Top");
				invite.myIdFrame_ = Obj(invite.menuTop_, "MyId");
				invite.labelMyId_ = Label(invite.myIdFrame_, "Value");
				invite.inputInviteId_ = SocialInput(invite.menuTop_, "Input", invite, "OnInputInviteId");
				invite.inputInviteIdHint_ = Label(invite.menuTop_, "Hint");
				invite.inputInviteIdHint_.text = "IDを入力";
				SocialButton(invite.menuTop_, "SearchButton", "検索", invite, "OnClickSearchButton");
				invite.gridInviteList_ = At<UIGrid>(invite.menuTop_, "Scroll View/Grid");
				invite.objListParent_ = invite.gridInviteList_.gameObject;

				CmpGuildSceneMemberList members = At<CmpGuildSceneMemberList>(scene.mainPanel_, "MemberList");
				scene.menuMemberList_ = members;
				members.scene_ = scene;
				members.prefabUnitInfoWindow_ = PrefabTable.Get(CmpUnitInfoWindow.prefabPath);
				members.menuTop_ = Obj(members.gameObject, "Top");
				members.labelGuildName_ = Label(members.menuTop_, "GuildName");
				members.gridMemberList_ = At<UIGrid>(members.menuTop_, "Scroll View/Grid");
				members.objListParent_ = members.gridMemberList_.gameObject;
			});
		}

		/// <summary>
		/// The buttons of each guild window ("name:handler"); a window's labels, lists and inputs are the blank objects of its
		/// fields (the windows stay in the scene out of view, so their buttons carry no captions to show).
		/// </summary>
		static readonly Dictionary<Type, string[]> guildWindowButtons_ = new Dictionary<Type, string[]>
		{
			{ typeof(CmpUIGuildSearchWindow), new[] { "SearchButton:OnClickSearchButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton",
				"JoinConditionLeft:OnClickJoinConditionLeft", "JoinConditionRight:OnClickJoinConditionRight", "PolicyLeft:OnClickPolicyLeft", "PolicyRight:OnClickPolicyRight" } },
			{ typeof(CmpUIGuildMemberWindow), new[] { "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildSendRequestWindow), new[] { "RequestButton:OnClickRequestButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildCancelRequestWindow), new[] { "CancelButton:OnClickCancelButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildWithdrawWindow), new[] { "WithdrawButton:OnClickWithdrawButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildCantWithdrawWindow), new[] { "ToMasterButton:OnClickButtonToMasterTop", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildBreakupWindow), new[] { "BreakupButton:OnClickBreakupButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildEliminateWindow), new[] { "EliminateButton:OnClickEliminateButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildChangeMasterWindow), new[] { "ChangeMasterButton:OnClickChangeMasterButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildJoinedManageWindow), new[] { "DoneButton:OnClickDoneButton", "StopButton:OnClickStopButton", "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIUserNotFindWindow), new[] { "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIUserInvitedWindow), new[] { "CloseButton:OnClickCloseButton" } },
			{ typeof(CmpUIGuildInviteSendWindow), new[] { "CloseButton:OnClickCloseButton" } },
		};

		/// <summary>A guild window, a scene object named after its class (without "CmpUI"), pointed at the scene where it has such a field.</summary>
		static T GuildWindow<T>(GameObject _parent, CmpGuildScene _scene) where T : CmpUIWindow
		{
			T window = At<T>(_parent, typeof(T).Name.Replace("CmpUI", string.Empty));
			System.Reflection.FieldInfo field = typeof(T).GetField("baseScene_");
			if (field != null)
			{
				field.SetValue(window, _scene);
			}
			return window;
		}

		/// <summary>A guild window's buttons (the done button's caption is its labelDoneButton_, set by its code); the search window's name field.</summary>
		static void PartsGuildWindows(Component _cmp)
		{
			string[] buttons;
			if (_cmp == null || !guildWindowButtons_.TryGetValue(_cmp.GetType(), out buttons) || _cmp.transform.Find("CloseButton") != null)
			{
				return;
			}
			foreach (string button in buttons)
			{
				string[] parts = button.Split(':');
				SocialButton(Obj(_cmp.gameObject, parts[0]), (MonoBehaviour)_cmp, parts[1]);
			}
			CmpUIGuildJoinedManageWindow manage = _cmp as CmpUIGuildJoinedManageWindow;
			if (manage != null)
			{
				manage.labelDoneButton_ = Label(Obj(_cmp.gameObject, "DoneButton"), "Label");
			}
			CmpUIGuildSearchWindow search = _cmp as CmpUIGuildSearchWindow;
			if (search != null)
			{
				search.inputGuildName_ = SocialInput(_cmp.gameObject, "inputGuildName_", search, "OnInputGuildName");
			}
		}

		/// <summary>The guild lists' items: a tap on the item, and on a member's or invitee's detail button; an invitee's detail shows the unit info window.</summary>
		static void PartsGuildItems(Component _cmp)
		{
			if (_cmp is CmpGuildItem && _cmp.GetComponent<UIButton>() == null)
			{
				SocialButton(_cmp.gameObject, (MonoBehaviour)_cmp, "OnItemClick");
			}
			else if (_cmp is CmpGuildMemberItem && _cmp.GetComponent<UIButton>() == null)
			{
				SocialButton(_cmp.gameObject, (MonoBehaviour)_cmp, "OnItemClick");
				SocialButton(Obj(_cmp.gameObject, "DetailButton"), (MonoBehaviour)_cmp, "OnItemDetailClick");
			}
			else if (_cmp is CmpGuildInviteItem && _cmp.GetComponent<UIButton>() == null)
			{
				SocialButton(_cmp.gameObject, (MonoBehaviour)_cmp, "OnItemClick");
				SocialButton(Obj(_cmp.gameObject, "DetailButton"), (MonoBehaviour)_cmp, "OnClickDetail");
				((CmpGuildInviteItem)_cmp).prefabUnitInfoWindow_ = PrefabTable.Get(CmpUnitInfoWindow.prefabPath);
			}
		}

		#endregion
	}
}
