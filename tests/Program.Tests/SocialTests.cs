using System.Linq;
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

		#endregion
	}
}
