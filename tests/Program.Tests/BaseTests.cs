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
			// Multiline lets ^ and $ match at each printed line. The path is escaped so "(Clone)"
			// and "." in it match literally. The first matching line wins.
			Match m = Regex.Match(_shown, "^" + Regex.Escape(_path) + ": (.*)$", RegexOptions.Multiline);
			// With CRLF output, $ matches before the \n, so (.*) keeps the \r; it is trimmed so
			// labels compare equal.
			return m.Success ? m.Groups[1].Value.TrimEnd('\r') : null;
		}

		static PlayerState Player(PlayerSession _session)
		{
			// This reads the server's one shared player, the same object OnTheBase's _before
			// changes. The "player" collection keeps these tests from running at the same time
			// over it.
			return Game.Server.State.Player;
		}

		static OwnFacility Facility(PlayerSession _session, int _type)
		{
			// This returns null when the player has no facility of that type, and the callers then
			// dereference it.
			return Player(_session).Facilities.FirstOrDefault(f => f.Type == _type);
		}

		/// <summary>Runs frames until a label shows at the path; returns what `show` printed then.</summary>
		string ShowWhen(PlayerSession _session, string _path, int _maxFrames = 600)
		{
			// The RunUntil result is not checked. If the label never shows within _maxFrames, the
			// returned text lacks it and the caller's own assertion on that label fails.
			_session.RunUntil(() => Label(Commands.Show(), _path) != null, _maxFrames);
			string shown = _session.Run("show");
			out_.WriteLine(shown);
			return shown;
		}

		/// <summary>Runs frames until the scene's loading dialog is gone (touches are taken again).</summary>
		static void Loaded(PlayerSession _session)
		{
			Assert.True(_session.RunUntil(() => !Dialog.DialogManager.OpenDialogs().Any(), 600));
		}

		/// <summary>
		/// The returning player on the base (the home's footer leads there), its facilities shown; _before changes the
		/// server's player first.
		/// </summary>
		PlayerSession OnTheBase(Action<PlayerState> _before = null)
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			Assert.Equal("HomeScene", Application.loadedLevelName);
			if (_before != null)
			{
				// This runs before the footer tap, so the base scene is entered with the changed
				// player.
				_before(Game.Server.State.Player);
			}
			// The home's loading dialog must be gone first, or the footer tap is not taken.
			Loaded(session);
			session.Run("tap UI Root/Footer/child_base_");
			Assert.True(session.RunUntilScene("FacilityScene", 600));
			ShowWhen(session, "UI Root/Facility/Base/NameFrame/LevelFrame/Value");
			// The level label can show before the base's loading dialog closes, so both are waited
			// for before any tap.
			Loaded(session);
			return session;
		}

		/// <summary>Upgrades the safe (Lv.1 → Lv.2) through its construction window.</summary>
		string UpgradeSafe(PlayerSession _session)
		{
			_session.Run("tap UI Root/Facility/Safe/Touch");
			ShowWhen(_session, "UI Root/ConstructionWindow(Clone)/Window/YesButton/Label");
			_session.Run("tap UI Root/ConstructionWindow(Clone)/Window/YesButton");
			// the window closes once the server has answered
			Assert.True(_session.RunUntil(() => Commands.FindByPath("UI Root/ConstructionWindow(Clone)") == null, 600));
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
				// This is 5000 - 3000 = 2000 gold for the safe's Lv.2. The path "Sutff" is the
				// label's name as it stands.
				Assert.Equal("3000", Label(shown, "UI Root/State/Gold/label_now"));
				Assert.Equal("280", Label(shown, "UI Root/State/Sutff/label_now"));
				// The pattern takes 0 or 1 minutes, so the test does not depend on how the
				// remaining seconds round.
				Assert.Matches(@"^1時間[01]分$", Label(shown, "UI Root/Facility/Safe/TimeBoard/Value"));
				Assert.Equal(3000, Player(session).Money);
				// Up to 100 seconds of slack below the full hour (3600) covers the frames run
				// since the server answered.
				Assert.InRange(Facility(session, 2).BuildEnd - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 3500, 3600);
			}
		}

		/// <summary>Tapping the safe while it levels up offers to stop; stopping gives back half of its gold and ends the timer.</summary>
		[Fact]
		public void CancelGivesBackHalf()
		{
			using (PlayerSession session = OnTheBase())
			{
				UpgradeSafe(session);
				session.Run("tap UI Root/Facility/Safe/Touch");
				string shown = ShowWhen(session, "UI Root/FacilityActionWindow(Clone)/Window/NegativeButton/Label");
				Assert.Equal("中止する", Label(shown, "UI Root/FacilityActionWindow(Clone)/Window/NegativeButton/Label"));
				session.Run("tap UI Root/FacilityActionWindow(Clone)/Window/NegativeButton");
				shown = ShowWhen(session, "UI Root/FacilityFinalConfimation(Clone)/Window/PositiveButton/Label");
				Assert.Equal("今すぐ中止しますか？", Label(shown, "UI Root/FacilityFinalConfimation(Clone)/Window/HeaderBg/HeaderTitle"));
				session.Run("tap UI Root/FacilityFinalConfimation(Clone)/Window/PositiveButton");
				session.RunUntil(() => Label(Commands.Show(), "UI Root/State/Gold/label_now") == "4000", 600);
				shown = session.Run("show");
				out_.WriteLine(shown);
				// This is half of the 2000 taken returned: 3000 + 1000 = 4000.
				Assert.Equal("4000", Label(shown, "UI Root/State/Gold/label_now"));
				Assert.Null(Label(shown, "UI Root/Facility/Safe/TimeBoard/Value"));
				Assert.Equal("1", Label(shown, "UI Root/Facility/Safe/NameFrame/LevelFrame/Value"));
				Assert.Equal(0, Facility(session, 2).BuildEnd);
				// This is 10 more than the 280 left after the upgrade.
				Assert.Equal(290, Player(session).FacilityStuff);
			}
		}

		/// <summary>Finishing the level-up at once costs a spirit stone per ten minutes left, and the safe is Lv.2 with its higher gold limit.</summary>
		[Fact]
		public void ShortcutFinishesForStones()
		{
			using (PlayerSession session = OnTheBase())
			{
				UpgradeSafe(session);
				session.Run("tap UI Root/Facility/Safe/Touch");
				ShowWhen(session, "UI Root/FacilityActionWindow(Clone)/Window/PositiveButton/Label");
				session.Run("tap UI Root/FacilityActionWindow(Clone)/Window/PositiveButton");
				string shown = ShowWhen(session, "UI Root/FacilityFinalConfimation(Clone)/Window/Bottom/Completion/Value");
				// One stone per ten minutes: 60 minutes left gives 6.
				Assert.Equal("6", Label(shown, "UI Root/FacilityFinalConfimation(Clone)/Window/Bottom/Completion/Value"));
				session.Run("tap UI Root/FacilityFinalConfimation(Clone)/Window/PositiveButton");
				session.RunUntil(() => Label(Commands.Show(), "UI Root/State/Stone/label_now") == "4", 600);
				shown = session.Run("show");
				out_.WriteLine(shown);
				// This is 10 - 6, with the same 10 stones that BuyTheMissingGoldThenBuild starts
				// from.
				Assert.Equal("4", Label(shown, "UI Root/State/Stone/label_now"));
				Assert.Equal("2", Label(shown, "UI Root/Facility/Safe/NameFrame/LevelFrame/Value"));
				Assert.Null(Label(shown, "UI Root/Facility/Safe/TimeBoard/Value"));
				Assert.Equal(2, Facility(session, 2).Level);
				// This is the safe's Lv.2 gold limit, which comes only from the finished level-up.
				Assert.Equal(120000, Player(session).MoneyMax);
			}
		}

		/// <summary>Tapping the farm takes the food it made (its limit, long since reached) into the food bar.</summary>
		[Fact]
		public void HarvestTheFarm()
		{
			using (PlayerSession session = OnTheBase())
			{
				// its full icon is up: the farm made its limit long ago
				Assert.True(session.RunUntil(() => Commands.FindByPath("UI Root/Facility/Farm/ProMaxIcon").activeInHierarchy, 60));
				session.Run("tap UI Root/Facility/Farm/Touch");
				string shown = ShowWhen(session, "UI Root/Facility/Farm/HarvestProduction(Clone)/label_plus_");
				// The farm was at its limit, so one tap gives the whole +100, and 800 + 100 = 900
				// food.
				Assert.Equal("+100", Label(shown, "UI Root/Facility/Farm/HarvestProduction(Clone)/label_plus_"));
				Assert.Equal("900", Label(shown, "UI Root/State/Food/label_now"));
				Assert.Equal(900, Player(session).Food);
				// Harvesting restarts production at the current time, within 60 seconds.
				Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - Facility(session, 6).ProductionStart, 0, 60);
			}
		}

		/// <summary>The base's next level costs more gold than the player has: the window's own check opens the gold-lack window, and nothing is built.</summary>
		[Fact]
		public void TooLittleGoldOpensTheGoldLackWindow()
		{
			using (PlayerSession session = OnTheBase())
			{
				session.Run("tap UI Root/Facility/Base/Touch");
				string shown = ShowWhen(session, "UI Root/BaseConstructionWindow(Clone)/Window/CostWindow/UseGold");
				// The red colour markup marks a cost above the 5000 gold held.
				Assert.Equal("[ff0000]8000[-]", Label(shown, "UI Root/BaseConstructionWindow(Clone)/Window/CostWindow/UseGold"));
				session.Run("tap UI Root/BaseConstructionWindow(Clone)/Window/YesButton");
				shown = ShowWhen(session, "UI Root/GoldLackWindow(Clone)/labelExplain_");
				Assert.StartsWith("ゴルドが不足していますが", Label(shown, "UI Root/GoldLackWindow(Clone)/labelExplain_"));
				Assert.Equal("5000", Label(shown, "UI Root/State/Gold/label_now"));
				Assert.Equal(5000, Player(session).Money);
				// The check happens in the window before any server call, so the base's BuildEnd
				// stays 0.
				Assert.Equal(0, Facility(session, 1).BuildEnd);
			}
		}

		/// <summary>The gold-lack window turns the missing gold's spirit stones into gold; then the base's level-up goes through.</summary>
		[Fact]
		public void BuyTheMissingGoldThenBuild()
		{
			using (PlayerSession session = OnTheBase())
			{
				session.Run("tap UI Root/Facility/Base/Touch");
				ShowWhen(session, "UI Root/BaseConstructionWindow(Clone)/Window/CostWindow/UseGold");
				session.Run("tap UI Root/BaseConstructionWindow(Clone)/Window/YesButton");
				string shown = ShowWhen(session, "UI Root/GoldLackWindow(Clone)/labelCostStoneNum_");
				// Three stones buy the 3000 gold missing from 8000 - 5000.
				Assert.Equal("×3", Label(shown, "UI Root/GoldLackWindow(Clone)/labelCostStoneNum_"));
				// The buy button is tapped through its handler by name, not by a path.
				session.Run("tap CmpUIGoldLackWindow.OnClickBuyButton");
				shown = ShowWhen(session, "UI Root/Dialog(Clone)/textLabel_");
				// Gold is raised to exactly the cost, and the cost label loses its red markup.
				Assert.Equal("8000", Label(shown, "UI Root/State/Gold/label_now"));
				Assert.Equal("8000", Label(shown, "UI Root/BaseConstructionWindow(Clone)/Window/CostWindow/UseGold"));
				// This is 10 - 3.
				Assert.Equal(7, Player(session).Sstone);
				session.Run("tap UI Root/BaseConstructionWindow(Clone)/Window/YesButton");
				shown = ShowWhen(session, "UI Root/Facility/Base/TimeBoard/Value");
				// The whole 8000 is spent.
				Assert.Equal("0", Label(shown, "UI Root/State/Gold/label_now"));
				Assert.Matches(@"^2時間[01]分$", Label(shown, "UI Root/Facility/Base/TimeBoard/Value"));
				Assert.Equal(0, Player(session).Money);
				Assert.NotEqual(0, Facility(session, 1).BuildEnd);
			}
		}

		/// <summary>While the safe levels up, tapping the food storage says another facility is being built, and nothing more is built.</summary>
		[Fact]
		public void OneBuildingAtATime()
		{
			using (PlayerSession session = OnTheBase())
			{
				UpgradeSafe(session);
				session.Run("tap UI Root/Facility/Storage/Touch");
				string shown = ShowWhen(session, "UI Root/FacilityActionWindow(Clone)/label_bigText_");
				Assert.Equal("レベルアップ中の施設があります", Label(shown, "UI Root/FacilityActionWindow(Clone)/label_title_"));
				// The expected text holds a backslash and an n, not a newline, which matches the
				// label text as `show` prints it.
				Assert.Equal("金庫がレベルアップ中なので\\n他の施設はレベルアップできません。", Label(shown, "UI Root/FacilityActionWindow(Clone)/label_bigText_"));
				Assert.Null(Commands.FindByPath("UI Root/ConstructionWindow(Clone)"));
				// The food storage (type 3) gets no build end, and gold is still the 3000 left
				// after the safe.
				Assert.Equal(0, Facility(session, 3).BuildEnd);
				Assert.Equal(3000, Player(session).Money);
			}
		}

		/// <summary>With fewer spirit stones than the shortcut costs, the confirmation's own check offers to buy stones; the level-up goes on.</summary>
		[Fact]
		public void TooFewStonesForTheShortcut()
		{
			// Three stones are fewer than the 6 the safe's shortcut costs.
			using (PlayerSession session = OnTheBase(p => p.SstoneFree = 3))
			{
				UpgradeSafe(session);
				session.Run("tap UI Root/Facility/Safe/Touch");
				ShowWhen(session, "UI Root/FacilityActionWindow(Clone)/Window/PositiveButton/Label");
				session.Run("tap UI Root/FacilityActionWindow(Clone)/Window/PositiveButton");
				ShowWhen(session, "UI Root/FacilityFinalConfimation(Clone)/Window/Bottom/Completion/Value");
				session.Run("tap UI Root/FacilityFinalConfimation(Clone)/Window/PositiveButton");
				string shown = ShowWhen(session, "UI Root/Dialog(Clone)/textLabel_");
				Assert.Contains("精霊石が不足しています。", shown);
				Assert.Equal("3", Label(shown, "UI Root/State/Stone/label_now"));
				Assert.Equal(3, Player(session).Sstone);
				// The safe keeps levelling up and its BuildEnd stays set.
				Assert.NotEqual(0, Facility(session, 2).BuildEnd);
			}
		}

		/// <summary>The training ground's exp goes to the party; a unit it brings to its level cap is listed in the max-level window.</summary>
		[Fact]
		public void TrainingBringsAUnitToItsCap()
		{
			using (PlayerSession session = OnTheBase(p =>
			{
				// A Unix start time long past puts the training ground at its production limit,
				// which the ProMaxIcon wait checks.
				p.Facilities.Add(new OwnFacility { Type = 8, Level = 1, ProductionStart = 1700000000 });
				OwnUnit unit = p.Units.First(u => u.Id == 3);
				unit.Lv = 1;
				unit.Exp = 0;
				// The cap of 2 is reached by the 100 exp from one harvest, starting from Lv.1 with
				// 0 exp.
				unit.LvCap = 2;
			}))
			{
				OwnUnit archer = Player(session).Units.First(u => u.Id == 3);
				Assert.True(session.RunUntil(() => Commands.FindByPath("UI Root/Facility/Place/ProMaxIcon").activeInHierarchy, 60));
				session.Run("tap UI Root/Facility/Place/Touch");
				string shown = ShowWhen(session, "UI Root/MaxLevelUnitWindow(Clone)/Window/UnitScrollView/Scroll View/Grid/preName_(Clone)");
				Assert.Equal("+100", Label(shown, "UI Root/Facility/Place/HarvestProduction(Clone)/label_plus_"));
				Assert.Equal("弓兵", Label(shown, "UI Root/MaxLevelUnitWindow(Clone)/Window/UnitScrollView/Scroll View/Grid/preName_(Clone)"));
				Assert.Equal("LV2", Label(shown, "UI Root/MaxLevelUnitWindow(Clone)/Window/UnitScrollView/Scroll View/Grid/preName_(Clone)/Level"));
				// The unit stops at its cap, Lv.2, and keeps the 100 exp.
				Assert.Equal(new[] { 2, 100 }, new[] { archer.Lv, archer.Exp });
			}
		}

		#endregion

		#region the smithy

		/// <summary>Tapping the smithy leads to SmithyScene's top menu; tapping the guild leads to GuildScene.</summary>
		[Fact]
		public void SmithyAndGuildLeadToTheirScenes()
		{
			using (PlayerSession session = OnTheBase())
			{
				session.Run("tap UI Root/Facility/Smithy/Touch");
				Assert.True(session.RunUntilScene("SmithyScene", 600));
				string shown = ShowWhen(session, "UI Root/MainPanel/TopMenu/EquipCreateButton/Label");
				Assert.Equal("鍛冶場", Label(shown, "UI Root/SceneTitle/Label"));
				Loaded(session);
				// On return to FacilityScene, the base label and the loading dialog are waited for
				// again before the guild tap, as in OnTheBase.
				session.Run("tap UI Root/BackButton");
				Assert.True(session.RunUntilScene("FacilityScene", 600));
				ShowWhen(session, "UI Root/Facility/Base/NameFrame/LevelFrame/Value");
				Loaded(session);
				session.Run("tap UI Root/Facility/Guild/Touch");
				Assert.True(session.RunUntilScene("GuildScene", 600));
			}
		}

		/// <summary>The returning player in the smithy, in one of its parts (a top menu button's path).</summary>
		PlayerSession InTheSmithy(string _menuButton, Action<PlayerState> _before = null)
		{
			PlayerSession session = OnTheBase(_before);
			session.Run("tap UI Root/Facility/Smithy/Touch");
			Assert.True(session.RunUntilScene("SmithyScene", 600));
			ShowWhen(session, "UI Root/MainPanel/TopMenu/EquipCreateButton/Label");
			Loaded(session);
			session.Run("tap UI Root/MainPanel/TopMenu/" + _menuButton);
			// The menu tap opens a part of the same scene, so no scene change is waited for.
			session.Run("frames 10");
			Loaded(session);
			return session;
		}

		/// <summary>Crafts one of the recipe chosen in the create list: its create button, the number window, the check window.</summary>
		string CraftOne(PlayerSession _session)
		{
			_session.Run("tap UI Root/MainPanel/EquipCreate/CreateButton");
			// The number window is tapped by path only after these frames.
			_session.Run("frames 30");
			_session.Run("tap UI Root/SelectCreateEquipNumWindow/buttonDone_");
			ShowWhen(_session, "UI Root/CheckCreateEquipNumWindow/labelCostGold_");
			_session.Run("tap UI Root/CheckCreateEquipNumWindow/buttonCreate_");
			return ShowWhen(_session, "UI Root/Dialog(Clone)/textLabel_");
		}

		/// <summary>
		/// The number window counts up and down; counted up past the materials in stock (two iron swords, three iron ores),
		/// its create button is off and takes no tap, by its path or its handler; counted back down, it opens the check window.
		/// </summary>
		[Fact]
		public void CreateButtonOffWithTooLittleMaterial()
		{
			const string Window = "UI Root/SelectCreateEquipNumWindow/";
			using (PlayerSession session = InTheSmithy("EquipCreateButton"))
			{
				ShowWhen(session, "UI Root/MainPanel/EquipCreate/labelEquipName_");
				session.Run("tap UI Root/MainPanel/EquipCreate/CreateButton");
				session.Run("frames 30");
				// One plus from 1 gives 2, which is more iron swords than the three iron ores in
				// stock can make.
				session.Run("tap " + Window + "objPlusButton_");
				session.Run("frames 1");
				Assert.Equal("2", Label(session.Run("show"), Window + "labelSelectValueName_"));
				// Tapping the handler directly reports that the off button is not shown, and
				// nothing runs.
				Assert.StartsWith("not shown", session.Run("tap CmpUISelectCreateEquipNumWindow.OnClickCreateButton"));
				session.Run("tap " + Window + "buttonDone_");
				session.Run("frames 30");
				// The check window never opened, so its cost label is absent.
				Assert.Null(Label(session.Run("show"), "UI Root/CheckCreateEquipNumWindow/labelCostGold_"));

				session.Run("tap " + Window + "objMinusButton_");
				session.Run("frames 1");
				Assert.Equal("1", Label(session.Run("show"), Window + "labelSelectValueName_"));
				session.Run("tap " + Window + "buttonDone_");
				// One iron sword costs 100 gold.
				Assert.Equal("100", Label(ShowWhen(session, "UI Root/CheckCreateEquipNumWindow/labelCostGold_"), "UI Root/CheckCreateEquipNumWindow/labelCostGold_"));
			}
		}

		/// <summary>
		/// The iron sword's recipe is open and the smith has its three iron ores: making one takes them and 100 gold. The leather
		/// armour's recipe (open too), chosen by its tap in the create list, is made of the two fangs kept in stock.
		/// </summary>
		[Fact]
		public void CraftAnEquipment()
		{
			using (PlayerSession session = InTheSmithy("EquipCreateButton", p =>
			{
				// This opens the leather armour's recipe (fitment 2) and gives it the two fangs
				// (material 3) in stock.
				p.Fitments.First(f => f.Id == 2).MakeFlag = 1;
				p.Materials.First(m => m.Id == 3).StockVolume = 2;
			}))
			{
				string shown = ShowWhen(session, "UI Root/MainPanel/EquipCreate/objNecessaryMaterialListParent_/NecessaryMaterialItem_0000/labelNecessaryMaterialValue_");
				Assert.Equal("鉄の剣", Label(shown, "UI Root/MainPanel/EquipCreate/labelEquipName_"));
				// This reads three needed over three in stock.
				Assert.Equal("×3/3", Label(shown, "UI Root/MainPanel/EquipCreate/objNecessaryMaterialListParent_/NecessaryMaterialItem_0000/labelNecessaryMaterialValue_"));
				shown = CraftOne(session);
				Assert.Equal("鉄の剣を\\n1個作成しました。", Label(shown, "UI Root/Dialog(Clone)/textLabel_"));
				// One iron sword was already owned, so one made gives 2.
				session.RunUntil(() => Label(session.Run("show"), "UI Root/MainPanel/EquipCreate/labelEquipNum_") == "2", 300);
				shown = session.Run("show");
				// The smithy's gold label sits at "UI Root/Gold", not under "State": 5000 - 100.
				Assert.Equal("4900", Label(shown, "UI Root/Gold/label_now"));
				Assert.Equal("2", Label(shown, "UI Root/MainPanel/EquipCreate/labelEquipNum_"));
				Assert.Equal(2, Player(session).Fitments.First(f => f.Id == 1).Num);
				// All three ores in stock are used up.
				Assert.Equal(0, Player(session).Materials.First(m => m.Id == 1).StockVolume);
				Assert.Equal(4900, Player(session).Money);

				session.Run("frames 30");
				// The result dialog is closed before the create list takes taps again.
				session.Run("tap UI Root/Dialog(Clone)/positiveButton_");
				Loaded(session);
				session.Run("tap UI Root/MainPanel/EquipCreate/objEquipListParent_/CreateEquipItem_0001");
				shown = ShowWhen(session, "UI Root/MainPanel/EquipCreate/labelEquipName_");
				Assert.Equal("革の鎧", Label(shown, "UI Root/MainPanel/EquipCreate/labelEquipName_"));
				shown = CraftOne(session);
				Assert.Equal("革の鎧を\\n1個作成しました。", Label(shown, "UI Root/Dialog(Clone)/textLabel_"));
				Assert.Equal(1, Player(session).Fitments.First(f => f.Id == 2).Num);
				Assert.Equal(0, Player(session).Materials.First(m => m.Id == 3).StockVolume);
			}
		}

		/// <summary>Selling the iron sword pays half its price.</summary>
		[Fact]
		public void SellAnEquipment()
		{
			using (PlayerSession session = InTheSmithy("EquipSellButton"))
			{
				string item = "UI Root/MainPanel/EquipSell/objEquipListParent_/SelectSellEquipItem_0000";
				string shown = ShowWhen(session, item + "/labelName_");
				Assert.Equal("鉄の剣", Label(shown, item + "/labelName_"));
				Assert.Equal("×1", Label(shown, item + "/labelNum_"));
				session.Run("tap " + item);
				session.Run("frames 30");
				// Only one iron sword is owned. The sale below still takes Num from 1 to 0, so one
				// is sold.
				session.Run("tap UI Root/SelectSellEquipNumWindow/objPlusButton_");
				session.Run("tap UI Root/SelectSellEquipNumWindow/NextButton");
				shown = ShowWhen(session, "UI Root/CheckSellEquipNumWindow/labelGetGold_");
				// Half the price, paid for one, gives 5000 + 50 = 5050 gold after the sale.
				Assert.Equal("50", Label(shown, "UI Root/CheckSellEquipNumWindow/labelGetGold_"));
				session.Run("tap UI Root/CheckSellEquipNumWindow/SellButton");
				shown = ShowWhen(session, "UI Root/Dialog(Clone)/textLabel_");
				out_.WriteLine(shown);
				Assert.Equal("5050", Label(shown, "UI Root/Gold/label_now"));
				// With no iron sword left, its row is gone from the sell list.
				Assert.Null(Label(shown, item + "/labelName_"));
				Assert.Equal(0, Player(session).Fitments.First(f => f.Id == 1).Num);
				Assert.Equal(5050, Player(session).Money);
			}
		}

		/// <summary>Picks a number of a material in the list through its number window (tap the row, + _count times, OK).</summary>
		void PickMaterial(PlayerSession _session, string _part, int _row, string _window, int _count)
		{
			// The row number is appended after "000", so only rows 0 to 9 give the four-digit item
			// name; row 10 would give "00010".
			_session.Run("tap UI Root/MainPanel/" + _part + "/objMaterialListParent_/SelectMaterialItem_000" + _row);
			_session.Run("frames 30");
			for (int i = 0; i < _count; i++)
			{
				// The plus and OK buttons are tapped through their handlers by name.
				_session.Run("tap " + _window + ".OnClickPlusButton");
			}
			_session.Run("tap " + _window + ".OnClickOKButton");
			_session.Run("frames 30");
		}

		/// <summary>Selling an iron ore and a herb pays (int)(price × 0.5) each; the smith keeps them as stock.</summary>
		[Fact]
		public void SellTwoMaterials()
		{
			using (PlayerSession session = InTheSmithy("MaterialSellButton"))
			{
				ShowWhen(session, "UI Root/MainPanel/MaterialSell/objMaterialListParent_/SelectMaterialItem_0001/labelName_");
				PickMaterial(session, "MaterialSell", 0, "CmpUISelectSellMaterialNumWindow", 1);
				PickMaterial(session, "MaterialSell", 1, "CmpUISelectSellMaterialNumWindow", 1);
				string shown = session.Run("show");
				// This is the two (int)(price × 0.5) sums added, which is why the gold ends at
				// 5000 + 7.
				Assert.Equal("7", Label(shown, "UI Root/MainPanel/MaterialSell/labelGetGold_"));
				session.Run("tap UI Root/MainPanel/MaterialSell/SellButton");
				session.Run("frames 30");
				session.Run("tap CmpUICheckSellMaterialNumWindow.OnClickSellButton");
				shown = ShowWhen(session, "UI Root/Dialog(Clone)/textLabel_");
				Assert.Equal("5007", Label(shown, "UI Root/Gold/label_now"));
				// The ore row is formatted with 0 and 11, the 11 being the ore's Num after the
				// sale.
				Assert.Equal(string.Format(SmithyData.Statics.NECESSARY_MATERIAL_VALUE, 0, 11), Label(shown, "UI Root/MainPanel/MaterialSell/objMaterialListParent_/SelectMaterialItem_0000/labelNum_"));
				OwnMaterial ore = Player(session).Materials.First(m => m.Id == 1);
				// The sold ore shows up in SellVolume and StockVolume as well as lowering Num.
				Assert.Equal(new[] { 11, 4, 4 }, new[] { ore.Num, ore.SellVolume, ore.StockVolume });
				Assert.Equal(4, Player(session).Materials.First(m => m.Id == 2).Num);
				Assert.Equal(5007, Player(session).Money);
			}
		}

		/// <summary>Scrapping an iron ore costs (int)(price × 2) gold and gives (int)(price × 10) food.</summary>
		[Fact]
		public void ScrapAMaterial()
		{
			using (PlayerSession session = InTheSmithy("MaterialScrapButton"))
			{
				ShowWhen(session, "UI Root/MainPanel/MaterialScrap/objMaterialListParent_/SelectMaterialItem_0000/labelName_");
				PickMaterial(session, "MaterialScrap", 0, "CmpUISelectScrapMaterialNumWindow", 1);
				string shown = session.Run("show");
				// The scrap cost is (int)(price × 2) and the food gained is (int)(price × 10) for
				// the one ore.
				Assert.Equal("20", Label(shown, "UI Root/MainPanel/MaterialScrap/labelCostGold_"));
				Assert.Equal("100", Label(shown, "UI Root/MainPanel/MaterialScrap/labelGetFood_"));
				session.Run("tap UI Root/MainPanel/MaterialScrap/ScrapButton");
				session.Run("frames 30");
				session.Run("tap CmpUICheckScrapMaterialNumWindow.OnClickScrapButton");
				shown = ShowWhen(session, "UI Root/Dialog(Clone)/textLabel_");
				out_.WriteLine(shown);
				Assert.Equal("900", Label(shown, "UI Root/Food/label_now"));
				Assert.Equal(11, Player(session).Materials.First(m => m.Id == 1).Num);
				// This is 5000 - 20.
				Assert.Equal(4980, Player(session).Money);
				// This is 800 + 100, the same food the farm harvest starts from.
				Assert.Equal(900, Player(session).Food);
			}
		}

		/// <summary>Selling the two fangs the leather armour's recipe asks opens it: the new recipe window shows it.</summary>
		[Fact]
		public void SellingOpensARecipe()
		{
			using (PlayerSession session = InTheSmithy("MaterialSellButton"))
			{
				ShowWhen(session, "UI Root/MainPanel/MaterialSell/objMaterialListParent_/SelectMaterialItem_0002/labelName_");
				// Two plus taps on the fang row pick the fangs to sell.
				PickMaterial(session, "MaterialSell", 2, "CmpUISelectSellMaterialNumWindow", 2);
				session.Run("tap UI Root/MainPanel/MaterialSell/SellButton");
				session.Run("frames 30");
				session.Run("tap CmpUICheckSellMaterialNumWindow.OnClickSellButton");
				string shown = ShowWhen(session, "UI Root/OpenNewRecipeWindow/objRecipeListParent_/OpenNewRecipeItem_0000/labelName_");
				Assert.Equal("革の鎧", Label(shown, "UI Root/OpenNewRecipeWindow/objRecipeListParent_/OpenNewRecipeItem_0000/labelName_"));
				Assert.Equal(1, Player(session).Fitments.First(f => f.Id == 2).MakeFlag);
				// The fangs sold go into StockVolume, the count that CraftAnEquipment sets to 2 to
				// craft the leather armour.
				Assert.Equal(2, Player(session).Materials.First(m => m.Id == 3).StockVolume);
			}
		}

		#endregion
	}
}
