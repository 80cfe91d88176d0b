using System;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Player;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Program.Tests
{
	/// <summary>The base (FacilityScene) and the smithy (SmithyScene), played by the seeded returning player.</summary>
	[Collection("player")]
	public class BaseTests
	{
		readonly ITestOutputHelper out_;

		public BaseTests(ITestOutputHelper _out)
		{
			out_ = _out;
		}

		#region helpers

		/// <summary>The text of the active label at a path in what `show` printed, or null.</summary>
		static string Label(string _shown, string _path)
		{
			Match m = Regex.Match(_shown, "^" + Regex.Escape(_path) + ": (.*)$", RegexOptions.Multiline);
			return m.Success ? m.Groups[1].Value.TrimEnd('\r') : null;
		}

		static PlayerState Player(PlayerSession _session)
		{
			return Game.Server.State.Player;
		}

		static OwnFacility Facility(PlayerSession _session, int _type)
		{
			return Player(_session).Facilities.FirstOrDefault(f => f.Type == _type);
		}

		/// <summary>Runs frames until a label shows at the path; returns what `show` printed then.</summary>
		string ShowWhen(PlayerSession _session, string _path, int _maxFrames = 600)
		{
			_session.RunUntil(() => Label(Commands.Show(), _path) != null, _maxFrames);
			string shown = _session.Run("show");
			out_.WriteLine(shown);
			return shown;
		}

		/// <summary>The returning player on the base, its facilities shown.</summary>
		PlayerSession OnTheBase()
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			session.Run("scene FacilityScene");
			ShowWhen(session, "UI Root/Facility/Base/NameFrame/LevelFrame/Value");
			return session;
		}

		/// <summary>Upgrades the safe (Lv.1 → Lv.2) through its construction window.</summary>
		string UpgradeSafe(PlayerSession _session)
		{
			_session.Run("tap UI Root/Facility/Safe/Touch");
			ShowWhen(_session, "UI Root/ConstructionWindow(Clone)/Window/YesButton/Label");
			_session.Run("tap UI Root/ConstructionWindow(Clone)/Window/YesButton");
			return ShowWhen(_session, "UI Root/Facility/Safe/TimeBoard/Value");
		}

		#endregion

		#region the base

		/// <summary>Levelling up the safe takes its gold and stuff, and its time board counts down the hour it takes.</summary>
		[Fact]
		public void UpgradeTakesGoldAndRunsTheTimer()
		{
			using (PlayerSession session = OnTheBase())
			{
				Assert.Equal("5000", Label(session.Run("show"), "UI Root/State/Gold/label_now"));
				string shown = UpgradeSafe(session);
				Assert.Equal("3000", Label(shown, "UI Root/State/Gold/label_now"));
				Assert.Equal("280", Label(shown, "UI Root/State/Sutff/label_now"));
				Assert.Matches(@"^1時間[01]分$", Label(shown, "UI Root/Facility/Safe/TimeBoard/Value"));
				Assert.Equal(3000, Player(session).Money);
				Assert.InRange(Facility(session, 2).BuildEnd - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 3500, 3600);
			}
		}

		#endregion
	}
}
