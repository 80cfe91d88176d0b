using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	[Collection("player")]
	public class SocialTests
	{
		static PlayerState Server { get { return Game.Server.State.Player; } }

		/// <summary>Runs frames until `show` prints the text with no loading dialog open, at most _maxFrames; returns what it printed last.</summary>
		static string ShowWhen(PlayerSession _session, string _text, int _maxFrames = 1200)
		{
			_session.RunUntil(() =>
			{
				string shown = Commands.Show();
				return shown.Contains(_text) && !shown.Contains("LoadingDialog");
			}, _maxFrames);
			return _session.Run("show");
		}

		#region friends

		/// <summary>The returning player in the friend scene (from the home's menu), its friend list loaded.</summary>
		static PlayerSession InFriendScene(System.Action<PlayerState> _player = null)
		{
			PlayerSession session = PlayerSession.ReturningPlayer(_player);
			session.Run("frames 60");
			session.Run("tap CmpHomeScene.OnClick_RM_Friend");
			Assert.True(session.RunUntilScene("FriendScene", 600));
			ShowWhen(session, "UI Root/IDSearch/MyID/Value");
			return session;
		}

		const string FriendGrid = "UI Root/Scroll View/Grid/FriendItem(Clone)";
		const string SearchItem = "UI Root/IDSearch/FriendItem(Clone)";

		/// <summary>Taps the open dialog's "yes" once it shows, and waits for the next dialog; returns what `show` printed then.</summary>
		static string Confirm(PlayerSession _session, string _next)
		{
			ShowWhen(_session, "dialog:");
			_session.Run("frames 30");
			_session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
			return ShowWhen(_session, _next);
		}

		/// <summary>
		/// The search tab shows the player's own ID; another player's ID finds that player, and asking sends a friend request:
		/// the server keeps it and the request tab lists that player, whose request can be taken back.
		/// </summary>
		[Fact]
		public void SearchPlayerByIdAndSendRequest()
		{
			using (PlayerSession session = InFriendScene())
			{
				session.Run("tap UI Root/TopTab/Search");
				string shown = ShowWhen(session, "UI Root/IDSearch/MyID/Value");
				Assert.Contains("UI Root/TopTab/Search/On/Label: 検索", shown);
				Assert.Contains("UI Root/TopTab/Friend/Off/Label: フレンド", shown);
				Assert.Contains("UI Root/IDSearch/MyID/Value: 100000001", shown);

				session.Run("input CmpFriendSceneMain.inputText_ 100000003");
				session.Run("tap UI Root/IDSearch/SearchButton");
				shown = ShowWhen(session, SearchItem + "/Frame/Name/Value");
				Assert.Contains(SearchItem + "/Frame/Name/Value: カイ", shown);
				Assert.Contains(SearchItem + "/Frame/Level/Value: 4", shown);

				session.Run("tap " + SearchItem + "/Frame/Button/Search/Yes");
				Assert.Contains("dialog: #", ShowWhen(session, "カイさんに申請を送ります。"));
				shown = Confirm(session, "申請を送りました");
				Assert.Contains("このプレイヤーに\\nフレンド申請を送りました。 [positive:OK]", shown);
				Assert.Equal(new[] { 3 }, Server.FriendRequests);

				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				session.Run("frames 30");
				session.Run("tap UI Root/TopTab/Request");
				shown = ShowWhen(session, FriendGrid + "/Frame/Button/Request/Cancel");
				Assert.Contains(FriendGrid + "/Frame/Name/Value: カイ", shown);
				session.Run("tap " + FriendGrid + "/Frame/Button/Request/Cancel");
				Confirm(session, "申請を取り消しました");
				Assert.Empty(Server.FriendRequests);
				Assert.Contains("UI Root/NullText: 申請中のフレンドはいません", ShowWhen(session, "UI Root/NullText"));
			}
		}

		/// <summary>
		/// The notification tab's badge counts the request waiting; accepting it makes the two friends: the server keeps the
		/// friendship, the friend count and the friend list show the new friend, and no request is left.
		/// </summary>
		[Fact]
		public void AcceptIncomingRequestAndSeeFriendListed()
		{
			using (PlayerSession session = InFriendScene())
			{
				Assert.Contains("UI Root/TopTab/Notification/Badge/Value: 1", session.Run("show"));
				session.Run("tap UI Root/TopTab/Notification");
				string shown = ShowWhen(session, FriendGrid + "/Frame/Button/Notification/Yes");
				Assert.Contains(FriendGrid + "/Frame/Name/Value: ミナ", shown);

				session.Run("tap " + FriendGrid + "/Frame/Button/Notification/Yes");
				Assert.Contains("このプレイヤーの申請を承認します。", ShowWhen(session, "dialog:"));
				shown = Confirm(session, "UI Root/NullText: 現在フレンド通知はありません");
				Assert.Contains("UI Root/FriendCount/Value: 2", shown);
				Assert.DoesNotContain("UI Root/TopTab/Notification/Badge/Value", shown);
				Assert.Equal(new[] { 2, 4 }, Server.Friends);
				Assert.Empty(Server.FriendNotifications);

				session.Run("tap UI Root/TopTab/Friend");
				shown = ShowWhen(session, FriendGrid + "#1/Frame/Name/Value");
				Assert.Contains(FriendGrid + "/Frame/Name/Value: リオ", shown);
				Assert.Contains(FriendGrid + "/Frame/Name/Value: ミナ", shown);
			}
		}

		/// <summary>
		/// A greeting chosen in a friend's send window goes to that friend (the server keeps it); the history window lists the
		/// greetings sent to the player, newest first, with who sent them.
		/// </summary>
		[Fact]
		public void SendGreetingAndSeeHistory()
		{
			using (PlayerSession session = InFriendScene())
			{
				session.Run("tap " + FriendGrid + "/Frame/Button/Friend/Message");
				const string Items = "UI Root/MessageSendWindow(Clone)/objMessageListParent_/MessageSendItem_";
				string shown = ShowWhen(session, Items + "0002");
				Assert.Contains(Items + "0001/labelMessage_: ありがとう！", shown);
				session.Run("frames 30");
				session.Run("tap " + Items + "0001");
				Assert.Contains("コメントを送信しました。 [positive:完了]", ShowWhen(session, "dialog:"));
				ChatMessageState sent = Assert.Single(Server.SentChatMessages);
				Assert.Equal(new[] { 2, 1002 }, new[] { sent.ToUserId, sent.MsgNum });

				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				session.Run("frames 30");
				session.Run("tap UI Root/MessageListButton");
				const string History = "UI Root/MessageHistoryWindow(Clone)/objListParent_/MessageHistoryItem_";
				shown = ShowWhen(session, History + "0001/labelMessage_");
				Assert.Contains("UI Root/MessageHistoryWindow(Clone)/labelHeader_: テストユーザー宛の挨拶", shown);
				Assert.Contains(History + "0000/labelSendUserName_: リオ", shown);
				Assert.Contains(History + "0000/labelMessage_: おつかれさま！", shown);
				Assert.Contains(History + "0001/labelMessage_: よろしく！", shown);
			}
		}

		/// <summary>
		/// Searching with an empty ID asks the server, whose "not found" (13001) the scene answers with its own dialog;
		/// searching with the player's own ID is the scene's own check: nothing is asked and nothing is shown.
		/// </summary>
		[Fact]
		public void SearchWithEmptyOrOwnId()
		{
			using (PlayerSession session = InFriendScene())
			{
				session.Run("tap UI Root/TopTab/Search");
				ShowWhen(session, "UI Root/IDSearch/MyID/Value");
				session.Run("input CmpFriendSceneMain.inputText_ 100000001");
				session.Run("tap UI Root/IDSearch/SearchButton");
				session.Run("frames 120");
				string shown = session.Run("show");
				Assert.DoesNotContain("dialog:", shown);
				Assert.DoesNotContain(SearchItem, shown);

				session.Run("input CmpFriendSceneMain.inputText_ ");
				session.Run("tap UI Root/IDSearch/SearchButton");
				shown = ShowWhen(session, "dialog:");
				Assert.Contains("フレンド申請 / 該当するプレイヤーが\\n見つかりませんでした。 [positive:OK]", shown);
				Assert.DoesNotContain(SearchItem, shown);
			}
		}

		/// <summary>
		/// Asking a friend is the scene's own check (it reads the friend list: nothing is sent); asking a player twice is the
		/// server's refusal (12001), which the scene explains. Only the first request is kept.
		/// </summary>
		[Fact]
		public void RequestToFriendOrTwiceIsRefused()
		{
			using (PlayerSession session = InFriendScene())
			{
				session.Run("tap UI Root/TopTab/Search");
				ShowWhen(session, "UI Root/IDSearch/MyID/Value");
				session.Run("input CmpFriendSceneMain.inputText_ 100000002");
				session.Run("tap UI Root/IDSearch/SearchButton");
				ShowWhen(session, SearchItem + "/Frame/Name/Value: リオ");
				session.Run("tap " + SearchItem + "/Frame/Button/Search/Yes");
				Assert.Contains("フレンド申請 / このプレイヤーはすでにフレンドに\\nなっています。 [positive:OK]", ShowWhen(session, "dialog:"));
				Assert.Empty(Server.FriendRequests);
				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				session.Run("frames 30");

				session.Run("input CmpFriendSceneMain.inputText_ 100000003");
				session.Run("tap UI Root/IDSearch/SearchButton");
				ShowWhen(session, SearchItem + "/Frame/Name/Value: カイ");
				session.Run("tap " + SearchItem + "/Frame/Button/Search/Yes");
				Confirm(session, "申請を送りました");
				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				session.Run("frames 30");
				session.Run("tap " + SearchItem + "/Frame/Button/Search/Yes");
				string shown = Confirm(session, "すでに\\nフレンド申請を送信しています。");
				Assert.Contains("フレンド申請 / このプレイヤーはすでに\\nフレンド申請を送信しています。 [positive:OK]", shown);
				Assert.Equal(new[] { 3 }, Server.FriendRequests);
			}
		}

		#endregion

		#region guilds

		/// <summary>
		/// The returning player in the guild scene, entered from the base's guild building, its top menu shown; _world, when
		/// given, changes the server's world once the player has logged in.
		/// </summary>
		static PlayerSession InGuildScene(System.Action _world = null)
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			if (_world != null)
			{
				_world();
			}
			session.Run("frames 60");
			EnterGuildScene(session);
			return session;
		}

		/// <summary>
		/// To the base with the footer, then into the guild scene through its building; from the guild scene, home first (its
		/// footer's base button, the scene's own, takes no tap).
		/// </summary>
		static void EnterGuildScene(PlayerSession _session)
		{
			if (Application.loadedLevelName == "GuildScene")
			{
				_session.Run("tap UI Root/Footer/child_home_");
				Assert.True(_session.RunUntilScene("HomeScene", 600));
				_session.Run("frames 60");
			}
			_session.Run("tap UI Root/Footer/child_base_");
			Assert.True(_session.RunUntilScene("FacilityScene", 600));
			ShowWhen(_session, "UI Root/Facility/Guild/NameFrame/LevelFrame/Value");
			Assert.True(_session.RunUntil(() => !Dialog.DialogManager.OpenDialogs().Any(), 600));
			_session.Run("tap UI Root/Facility/Guild/Touch");
			Assert.True(_session.RunUntilScene("GuildScene", 600));
			ShowWhen(_session, "UI Root/MainPanel/Top/");
		}

		const string Top = "UI Root/MainPanel/Top/";

		/// <summary>Whether the guild window (a scene object named after its class) is open: active and moved into view.</summary>
		static bool Opened(string _window)
		{
			CmpUIWindow window = Commands.FindByPath("UI Root/Windows/" + _window)?.GetComponent<CmpUIWindow>();
			return window != null && window.gameObject.activeInHierarchy && window.transform.localPosition.y == 0f
				&& (window.state_ == CmpUIWindow.State.Open || window.state_ == CmpUIWindow.State.View);
		}

		/// <summary>Taps a button of a guild window once the window is open.</summary>
		static void TapInWindow(PlayerSession _session, string _window, string _button)
		{
			Assert.True(_session.RunUntil(() => Opened(_window), 300), _window + " did not open:\n" + _session.Run("show"));
			_session.Run("frames 20");
			_session.Run("tap UI Root/Windows/" + _window + "/" + _button);
		}

		static GuildState ServerGuild(int _id)
		{
			return Game.Server.State.Guilds.Single(g => g.Id == _id);
		}

		/// <summary>
		/// Creating a guild (the create button waits for a name typed): the player is its master and only member. The master edits
		/// its policy and types a new name (an empty one turns the change button off), sees its members, and cannot withdraw (the window says so and leads to the master's menu), so breaks it up.
		/// </summary>
		[Fact]
		public void CreateGuildChangePolicySeeMembersThenLeave()
		{
			using (PlayerSession session = InGuildScene())
			{
				session.Run("tap " + Top + "NotAffiliation/CreateButton");
				Assert.Contains("UI Root/SceneTitle/Label: ギルド作成", ShowWhen(session, "UI Root/MainPanel/Setting/CreateButton"));
				session.Run("tap UI Root/MainPanel/Setting/CreateButton");
				session.Run("frames 30");
				Assert.Single(Game.Server.State.Guilds);

				session.Run("input CmpGuildSceneSetting.inputGuildName_ 蒼の旅団");
				session.Run("tap UI Root/MainPanel/Setting/CreateButton");
				string shown = ShowWhen(session, Top + "Affiliation/GuildName");
				Assert.Contains(Top + "Affiliation/GuildName: 蒼の旅団", shown);
				Assert.Contains(Top + "Affiliation/SettingButton/Label: ギルド設定", shown);
				GuildState guild = ServerGuild(2);
				Assert.Equal(new[] { 1, 1, 1 }, new[] { guild.MasterUserId, guild.JoinCondition, guild.Policy });
				Assert.Equal(new[] { 1 }, guild.Members.Select(m => m.UserId));

				session.Run("tap " + Top + "Affiliation/SettingButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Master/Top/SettingButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Setting/Menu/Policy/Right");
				session.Run("frames 2");
				Assert.Contains("UI Root/MainPanel/Setting/Menu/Policy/Value: 初心者歓迎", session.Run("show"));
				// an emptied name turns the change button off; a new one typed turns it on
				session.Run("input CmpGuildSceneSetting.inputGuildName_ ");
				Assert.False(Commands.FindByPath("UI Root/MainPanel/Setting/SettingButton").GetComponent<UIButton>().isEnabled);
				session.Run("input CmpGuildSceneSetting.inputGuildName_ 紅の旅団");
				session.Run("tap UI Root/MainPanel/Setting/SettingButton");
				Assert.Contains("UI Root/SceneTitle/Label: ギルドマスター", ShowWhen(session, "UI Root/MainPanel/Master/Top/SettingButton"));
				Assert.Equal(2, guild.Policy);
				Assert.Equal("紅の旅団", guild.Name);

				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap " + Top + "Affiliation/MemberButton");
				shown = ShowWhen(session, "MemberItem_0/labelMemberName_");
				Assert.Contains("UI Root/MainPanel/MemberList/Top/GuildName: 紅の旅団", shown);
				Assert.Contains("UI Root/MainPanel/MemberList/Top/Scroll View/Grid/MemberItem_0/labelMemberName_: テストユーザー", shown);
				Assert.DoesNotContain("MemberItem_1", shown);

				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap " + Top + "Affiliation/WithdrawButton");
				TapInWindow(session, "GuildWithdrawWindow", "WithdrawButton");
				TapInWindow(session, "GuildCantWithdrawWindow", "ToMasterButton");
				Assert.Equal(new[] { 1 }, guild.Members.Select(m => m.UserId));
				Assert.True(session.RunUntil(() => Commands.Show().Contains("UI Root/MainPanel/Master/Top/BreakUpButton"), 300));
				session.Run("tap UI Root/MainPanel/Master/Top/BreakUpButton");
				TapInWindow(session, "GuildBreakupWindow", "BreakupButton");
				ShowWhen(session, Top + "NotAffiliation/CreateButton");
				Assert.Equal(GuildState.BrokenUp, guild.Status);
				Assert.Empty(guild.Members);
			}
		}

		/// <summary>
		/// The seeded guild is found by the search's conditions; its window shows its master and members, and a join request
		/// waits for the master (the top menu shows it as asked, the list of guilds asked shows it). A minute later its master
		/// has accepted it (the player meets the join condition and there is room): the player is a member there; a member withdraws.
		/// </summary>
		[Fact]
		public void JoinSeededGuild()
		{
			using (PlayerSession session = InGuildScene())
			{
				session.Run("tap " + Top + "NotAffiliation/SearchButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Search/Top/Condition");
				TapInWindow(session, "GuildSearchWindow", "SearchButton");
				const string Found = "UI Root/MainPanel/Search/Top/Scroll View/Grid/GuildItem_0";
				Assert.Contains(Found + "/labelGuildName_: 暁の傭兵団", ShowWhen(session, Found + "/labelGuildName_"));
				Assert.DoesNotContain("GuildItem_1", session.Run("show"));

				session.Run("tap " + Found);
				Assert.True(session.RunUntil(() => Opened("GuildMemberWindow"), 300));
				string shown = session.Run("show");
				Assert.Contains("UI Root/Windows/GuildMemberWindow/labelMemberName_: カイ", shown);
				Assert.Contains("UI Root/Windows/GuildMemberWindow/labelMemberNum_: 現在の所属団員数：2", shown);
				TapInWindow(session, "GuildMemberWindow", "RequestButton");
				TapInWindow(session, "GuildSendRequestWindow", "RequestButton");
				ShowWhen(session, Top + "Claimed/CheckButton");
				GuildState guild = ServerGuild(1);
				GuildNotice request = Assert.Single(guild.Notices);
				Assert.Equal(new[] { GuildNotice.JoinRequest, 1, 3, GuildNotice.Waiting }, new[] { request.Type, request.FromUserId, request.ToUserId, request.Status });

				session.Run("tap " + Top + "Claimed/CheckButton");
				shown = ShowWhen(session, "ClaimedList/Scroll View/Grid/GuildItem_0/labelGuildName_");
				Assert.Contains("UI Root/SceneTitle/Label: 申請済みギルド", shown);
				Assert.Contains(Top + "ClaimedList/Scroll View/Grid/GuildItem_0/labelGuildName_: 暁の傭兵団", shown);

				session.Run("frames " + 60 * SocialHandlers.AnswerSeconds);
				EnterGuildScene(session);
				Assert.Equal(GuildNotice.Accepted, request.Status);
				shown = ShowWhen(session, Top + "Affiliation/GuildName");
				Assert.Contains(Top + "Affiliation/GuildName: 暁の傭兵団", shown);
				Assert.DoesNotContain(Top + "Affiliation/SettingButton", shown);
				session.Run("tap " + Top + "Affiliation/MemberButton");
				shown = ShowWhen(session, "MemberItem_2/labelMemberName_");
				Assert.Contains("Grid/MemberItem_0/labelMemberName_: カイ", shown);
				Assert.Contains("Grid/MemberItem_1/labelMemberName_: ソラ", shown);
				Assert.Contains("Grid/MemberItem_2/labelMemberName_: テストユーザー", shown);

				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap " + Top + "Affiliation/WithdrawButton");
				TapInWindow(session, "GuildWithdrawWindow", "WithdrawButton");
				ShowWhen(session, Top + "NotAffiliation/SearchButton");
				Assert.Equal(new[] { 3, 5 }, guild.Members.Select(m => m.UserId));
			}
		}

		/// <summary>
		/// With join requests waiting at two guilds, the list of guilds asked shows both. The one taken back through its window
		/// goes; the list shown again opens the other guild's window, with that guild's master.
		/// </summary>
		[Fact]
		public void AppliedGuildsAreListedAndOneTakenBack()
		{
			using (PlayerSession session = InGuildScene(() =>
			{
				GuildState other = new GuildState { Id = 2, Name = "蒼の旅団", JoinCondition = 1, Policy = 1, MasterUserId = 2, Created = 1700000000 };
				other.Members.Add(new GuildMemberState { UserId = 2, Created = 1700000000 });
				Game.Server.State.Guilds.Add(other);
				Game.Server.State.Guilds[0].Notices.Add(new GuildNotice { Id = 1, Type = GuildNotice.JoinRequest, FromUserId = 1, ToUserId = 3, Created = Game.Server.State.Now });
				other.Notices.Add(new GuildNotice { Id = 2, Type = GuildNotice.JoinRequest, FromUserId = 1, ToUserId = 2, Created = Game.Server.State.Now });
			}))
			{
				const string Claimed = Top + "ClaimedList/Scroll View/Grid/";
				session.Run("tap " + Top + "Claimed/CheckButton");
				string shown = ShowWhen(session, Claimed + "GuildItem_1/labelGuildName_");
				Assert.Contains(Claimed + "GuildItem_0/labelGuildName_: 暁の傭兵団", shown);
				Assert.Contains(Claimed + "GuildItem_1/labelGuildName_: 蒼の旅団", shown);

				session.Run("tap " + Claimed + "GuildItem_0");
				Assert.True(session.RunUntil(() => Opened("GuildMemberWindow"), 300), session.Run("show"));
				Assert.Contains("UI Root/Windows/GuildMemberWindow/labelMemberName_: カイ", session.Run("show"));
				TapInWindow(session, "GuildMemberWindow", "CancelButton");
				TapInWindow(session, "GuildCancelRequestWindow", "CancelButton");
				ShowWhen(session, Top + "Claimed/CheckButton");
				Assert.Equal(GuildNotice.Cancelled, ServerGuild(1).Notices[0].Status);

				session.Run("tap " + Top + "Claimed/CheckButton");
				shown = ShowWhen(session, Claimed + "GuildItem_0/labelGuildName_");
				Assert.Contains(Claimed + "GuildItem_0/labelGuildName_: 蒼の旅団", shown);
				Assert.DoesNotContain("GuildItem_1", shown);
				session.Run("tap " + Claimed + "GuildItem_0");
				Assert.True(session.RunUntil(() => Opened("GuildMemberWindow"), 300), session.Run("show"));
				Assert.Contains("UI Root/Windows/GuildMemberWindow/labelMemberName_: リオ", session.Run("show"));
			}
		}

		/// <summary>The player creates its own guild (id 2) from the top menu, with the name typed in; the top shows it.</summary>
		static GuildState CreateGuild(PlayerSession _session)
		{
			_session.Run("tap " + Top + "NotAffiliation/CreateButton");
			ShowWhen(_session, "UI Root/MainPanel/Setting/CreateButton");
			_session.Run("input CmpGuildSceneSetting.inputGuildName_ 蒼の旅団");
			_session.Run("tap CmpGuildSceneSetting.OnInputGuildName");
			_session.Run("tap UI Root/MainPanel/Setting/CreateButton");
			ShowWhen(_session, Top + "Affiliation/GuildName");
			return ServerGuild(2);
		}

		/// <summary>
		/// The master invites by the ID it types (the hint goes): an empty ID is the scene's own check (nothing is asked), an unknown one the server's
		/// "not found" (13001, its window), a known one is invited (the server keeps the invitation) and a second invitation is
		/// refused (14014, its window). The master's invitation list shows it, and the master takes it back. Invited again, the
		/// player (in no guild) accepts it a minute later and is a member.
		/// </summary>
		[Fact]
		public void InviteByIdAndItsRefusals()
		{
			using (PlayerSession session = InGuildScene())
			{
				GuildState guild = CreateGuild(session);
				session.Run("tap " + Top + "Affiliation/InviteButton");
				const string Invite = "UI Root/MainPanel/Invite/Top/";
				string top = ShowWhen(session, Invite + "MyId/Value");
				Assert.Contains(Invite + "MyId/Value: 1", top);
				Assert.Contains(Invite + "Hint: IDを入力", top);

				session.Run("tap " + Invite + "SearchButton");
				session.Run("frames 60");
				Assert.False(Opened("UserNotFindWindow"));
				session.Run("input CmpGuildSceneInvite.inputInviteId_ 999");
				Assert.DoesNotContain(Invite + "Hint: IDを入力", session.Run("show"));
				session.Run("tap " + Invite + "SearchButton");
				Assert.True(session.RunUntil(() => Opened("UserNotFindWindow"), 300));
				TapInWindow(session, "UserNotFindWindow", "CloseButton");

				session.Run("input CmpGuildSceneInvite.inputInviteId_ 100000004");
				session.Run("tap " + Invite + "SearchButton");
				Assert.Contains(Invite + "Scroll View/Grid/InviteItem_0/labelInviteUserName_: ミナ", ShowWhen(session, "InviteItem_0/labelInviteUserName_"));
				Assert.DoesNotContain(Invite + "MyId/Value", session.Run("show"));
				session.Run("tap " + Invite + "Scroll View/Grid/InviteItem_0");
				TapInWindow(session, "GuildInviteSendWindow", "CloseButton");
				GuildNotice invitation = Assert.Single(guild.Notices, n => n.Type == GuildNotice.Invite);
				Assert.Equal(new[] { GuildNotice.Invite, 1, 4, GuildNotice.Waiting }, new[] { invitation.Type, invitation.FromUserId, invitation.ToUserId, invitation.Status });
				session.Run("frames 30");
				session.Run("tap " + Invite + "Scroll View/Grid/InviteItem_0");
				TapInWindow(session, "UserInvitedWindow", "CloseButton");
				Assert.Single(guild.Notices, n => n.Type == GuildNotice.Invite);

				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap " + Top + "Affiliation/SettingButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Master/Top/JoinManageButton");
				ShowWhen(session, "UI Root/MainPanel/Master/JoinedManage/MemberNum/Value");
				session.Run("tap UI Root/MainPanel/Master/JoinedManage/BottomRequest/ToInviteButton");
				const string Listed = "UI Root/MainPanel/Master/JoinedManage/Scroll View/Grid/JoinedManageItem_0";
				string shown = ShowWhen(session, Listed + "/labelMemberName_");
				Assert.Contains("UI Root/MainPanel/Master/JoinedManage/Title: 招待一覧", shown);
				Assert.Contains(Listed + "/labelMemberName_: ミナ", shown);
				session.Run("tap " + Listed);
				session.Run("tap UI Root/MainPanel/Master/JoinedManage/BottomInvite/CancelButton");
				Assert.True(session.RunUntil(() => Opened("GuildJoinedManageWindow"), 300));
				Assert.Contains("UI Root/Windows/GuildJoinedManageWindow/labelHeader_: 招待を取り消してよろしいですか", session.Run("show"));
				TapInWindow(session, "GuildJoinedManageWindow", "DoneButton");
				Assert.True(session.RunUntil(() => invitation.Status == GuildNotice.Cancelled, 300));

				session.Run("frames 30");
				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap " + Top + "Affiliation/InviteButton");
				ShowWhen(session, Invite + "MyId/Value");
				session.Run("input CmpGuildSceneInvite.inputInviteId_ 100000004");
				session.Run("tap " + Invite + "SearchButton");
				ShowWhen(session, "InviteItem_0/labelInviteUserName_");
				session.Run("tap " + Invite + "Scroll View/Grid/InviteItem_0");
				TapInWindow(session, "GuildInviteSendWindow", "CloseButton");
				session.Run("frames " + 60 * SocialHandlers.AnswerSeconds);
				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap " + Top + "Affiliation/MemberButton");
				Assert.Contains("Grid/MemberItem_1/labelMemberName_: ミナ", ShowWhen(session, "MemberItem_1/labelMemberName_"));
				Assert.Equal(new[] { 1, 4 }, guild.Members.Select(m => m.UserId));
			}
		}

		/// <summary>
		/// The master's menu: a minute after the guild is made, a seeded player in no guild who meets its join condition (リオ)
		/// asks to join, and the master approves it from the join management; then another (ミナ) asks and is approved. The
		/// master cannot remove itself (14012, the scene says so) but removes ミナ (the list then shows the two left, each once),
		/// and hands the master role to リオ, who takes it a minute later: the player, now a member, withdraws.
		/// </summary>
		[Fact]
		public void MasterApprovesRequestRemovesMemberAndHandsOver()
		{
			using (PlayerSession session = InGuildScene())
			{
				GuildState guild = CreateGuild(session);
				session.Run("frames " + 60 * SocialHandlers.AnswerSeconds);
				session.Run("tap " + Top + "Affiliation/SettingButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Master/Top/JoinManageButton");
				const string Listed = "UI Root/MainPanel/Master/JoinedManage/Scroll View/Grid/JoinedManageItem_0";
				string shown = ShowWhen(session, Listed + "/labelMemberName_");
				Assert.Contains("UI Root/MainPanel/Master/JoinedManage/Title: 入団申請一覧", shown);
				Assert.Contains(Listed + "/labelMemberName_: リオ", shown);
				Assert.Contains("UI Root/MainPanel/Master/JoinedManage/MemberNum/Value: 1", shown);
				session.Run("tap " + Listed);
				session.Run("tap UI Root/MainPanel/Master/JoinedManage/BottomRequest/ApprovalButton");
				TapInWindow(session, "GuildJoinedManageWindow", "DoneButton");
				Assert.True(session.RunUntil(() => Commands.Show().Contains("UI Root/MainPanel/Master/JoinedManage/MemberNum/Value: 2"), 600));
				Assert.Equal(new[] { 1, 2 }, guild.Members.Select(m => m.UserId));
				Assert.Contains(Listed + "/labelMemberName_: ミナ", ShowWhen(session, Listed + "/labelMemberName_: ミナ"));
				session.Run("tap " + Listed);
				session.Run("tap UI Root/MainPanel/Master/JoinedManage/BottomRequest/ApprovalButton");
				TapInWindow(session, "GuildJoinedManageWindow", "DoneButton");
				Assert.True(session.RunUntil(() => Commands.Show().Contains("UI Root/MainPanel/Master/JoinedManage/MemberNum/Value: 3"), 600));
				Assert.Equal(new[] { 1, 2, 4 }, guild.Members.Select(m => m.UserId));

				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Master/Top/EliminateButton");
				const string Members = "UI Root/MainPanel/Master/SelectMember/Scroll View/Grid/MemberItem_";
				ShowWhen(session, Members + "2/labelMemberName_");
				session.Run("tap " + Members + "0");
				TapInWindow(session, "GuildEliminateWindow", "EliminateButton");
				Assert.Contains("メンバー除名 / ギルドマスターは除名できません。 [positive:OK]", ShowWhen(session, "dialog:"));
				session.Run("tap UI Root/DialogParentSabs/Dialog(Clone)/positiveButton_");
				session.Run("frames 30");
				session.Run("tap " + Members + "2");
				TapInWindow(session, "GuildEliminateWindow", "EliminateButton");
				Assert.True(session.RunUntil(() => guild.Members.Count == 2, 600));
				Assert.Equal(new[] { 1, 2 }, guild.Members.Select(m => m.UserId));
				// the list shown again, once the three of before are gone from it, holds each remaining member once
				string[] listed = null;
				Assert.True(session.RunUntil(() =>
				{
					shown = Commands.Show();
					listed = Regex.Matches(shown, Regex.Escape(Members) + @"\d+/labelMemberName_: (.*)").Select(m => m.Groups[1].Value.Trim()).ToArray();
					return !shown.Contains("LoadingDialog") && listed.Length > 0 && listed.Length != 3;
				}, 600), shown);
				Assert.Equal(new[] { "テストユーザー", "リオ" }, listed);

				session.Run("frames 30");
				session.Run("tap UI Root/BackButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Master/Top/ChangeMasterButton");
				ShowWhen(session, Members + "1/labelMemberName_");
				session.Run("tap " + Members + "1");
				TapInWindow(session, "GuildChangeMasterWindow", "ChangeMasterButton");
				ShowWhen(session, Top + "Affiliation/GuildName");
				Assert.Contains(guild.Notices, n => n.Type == GuildNotice.ChangeMaster && n.ToUserId == 2 && n.Status == GuildNotice.Waiting);
				Assert.Equal(1, guild.MasterUserId);

				session.Run("frames " + 60 * SocialHandlers.AnswerSeconds);
				EnterGuildScene(session);
				shown = ShowWhen(session, Top + "Affiliation/GuildName");
				Assert.DoesNotContain(Top + "Affiliation/SettingButton", shown);
				Assert.Equal(2, guild.MasterUserId);
				session.Run("tap " + Top + "Affiliation/WithdrawButton");
				TapInWindow(session, "GuildWithdrawWindow", "WithdrawButton");
				ShowWhen(session, Top + "NotAffiliation/SearchButton");
				Assert.Equal(new[] { 2 }, guild.Members.Select(m => m.UserId));
			}
		}

		/// <summary>
		/// A guild asking for a higher mercenary level than the player's is found with that condition, but the server refuses
		/// the join request (18011); the scene shows the error with its code and no request waits.
		/// </summary>
		[Fact]
		public void JoinRequestBelowJoinConditionIsRefused()
		{
			using (PlayerSession session = InGuildScene(() => Game.Server.State.Guilds[0].JoinCondition = 10))
			{
				session.Run("tap " + Top + "NotAffiliation/SearchButton");
				session.Run("frames 10");
				session.Run("tap UI Root/MainPanel/Search/Top/Condition");
				TapInWindow(session, "GuildSearchWindow", "JoinConditionRight");
				session.Run("tap UI Root/Windows/GuildSearchWindow/SearchButton");
				const string Found = "UI Root/MainPanel/Search/Top/Scroll View/Grid/GuildItem_0";
				string shown = ShowWhen(session, Found + "/labelGuildName_");
				Assert.Contains(Found + "/labelJoinCondition_: 傭兵団Lv10以上", shown);
				session.Run("tap " + Found);
				TapInWindow(session, "GuildMemberWindow", "RequestButton");
				TapInWindow(session, "GuildSendRequestWindow", "RequestButton");
				shown = ShowWhen(session, "dialog:");
				Assert.Contains("エラーコード：18011", shown);
				Assert.Empty(ServerGuild(1).Notices);
			}
		}

		#endregion
	}
}
