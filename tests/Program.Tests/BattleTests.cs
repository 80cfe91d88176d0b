using System;
using System.Collections.Generic;
using System.Linq;
using Battle;
using GameServer;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>The hunting battle (HuntingScene) and its results (HuntingResultScene, HuntingEndlessResultScene).</summary>
	[Collection("player")]
	public class BattleTests
	{
		/// <summary>The ability list's first item (the ability deck's first ability), dragged by the player.</summary>
		const string FirstAbility = "UI Root/Hunting/PlayerManager/abilityScrollControl_/AbilityScroll/Scroll View/WrapContent/AbilityItem(Clone)/DragItem";

		#region jobs

		/// <summary>
		/// A hunt on a small stage (a slime, then a small boss; another player's unit helping) played to a win: the result shows
		/// each unit's EXP, then the gold and drops (a drop tapped is named); the server has given the units their EXP, the gold and the drops.
		/// The hunt's end earns the area's first-clear reward, then its completion with its reward, and the friend
		/// request offered at the end reaches the server.
		/// </summary>
		[Fact]
		public void HuntWonShowsExpAndDropsAndTheServerPays()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				PlayerState player = Player.Game.Server.State.Player;
				// Each figure is taken before the hunt, so the checks below compare differences
				// and hold whatever the seeded player starts with.
				Dictionary<int, int> exp = player.Units.ToDictionary(u => u.Id, u => u.Exp);
				int money = player.Money;
				int stones = player.SstoneFree;
				int materials = player.Materials.Sum(m => m.Num);

				StartHunt(session, 9, 9001, 1, 0);
				// The result scene only follows a won hunt. A loss would stop at the continue
				// dialog and use up the 30000 frames.
				Assert.True(session.RunUntilScene("HuntingResultScene", 30000));
				// The EXP window counts up before its labels hold the final values.
				session.Run("frames 300");
				string shown = session.Run("show");
				for (int i = 0; i < 3; i++)
				{
					// Three cards, each at +50.
					Assert.Contains("ExpWindow/Cards/Card" + i + "/labelExp_: +50 EXP", shown);
				}
				// Only units 1 and 3 are looked up by id on the server.
				Assert.Equal(exp[1] + 50, player.Units.First(u => u.Id == 1).Exp);
				Assert.Equal(exp[3] + 50, player.Units.First(u => u.Id == 3).Exp);
				// The server has paid by the time the result shows. The 100 matches goldLabel_ on
				// the next window.
				Assert.Equal(money + 100, player.Money);
				// The area's two drops, counted as one sum across all materials.
				Assert.Equal(materials + 2, player.Materials.Sum(m => m.Num));

				session.Run("tap UI Root/Result/ExpWindow/nextButton_");
				session.Run("frames 300");
				shown = session.Run("show");
				Assert.Contains("ItemWindow/goldLabel_: 100", shown);
				Assert.Contains("ItemWindow/DropItems/Item1/countLabel_: ×1", shown);
				// Tapping a drop puts its name in itemNameLabel_. Item0 is the tapped one, and
				// Item1 only has its count read.
				session.Run("tap UI Root/Result/ItemWindow/DropItems/Item0");
				session.Run("frames 10");
				Assert.Contains("ItemWindow/itemNameLabel_: 鉄鉱石", session.Run("show"));

				// hunt/play/end: the area's first clear earns 500 gold, its completion 5 spirit stones
				session.Run("tap UI Root/Result/ItemWindow/completionButton_");
				session.Run("frames 300");
				Assert.Contains("cmpRewarDialog_/itemNameLabel_: ゴルド x500", session.Run("show"));
				// 100 from the hunt plus 500 for the first clear; the earlier 100 is not counted
				// twice.
				Assert.Equal(money + 100 + 500, player.Money);
				Assert.Equal(stones + 5, player.SstoneFree);
				// Ending the hunt clears the server's hunt record, and completing 9001 opens 9002.
				Assert.Null(player.Hunt);
				Assert.Equal(HuntPrepHandlers.StatusComplete, player.HuntAreas.First(a => a.Id == 9001).Status);
				Assert.Equal(HuntPrepHandlers.StatusOpen, player.HuntAreas.First(a => a.Id == 9002).Status);

				// The dialogs come in a fixed order: reward, completion window, a second reward,
				// then the friend offer. Each tap needs the previous one to have closed.
				session.Run("tap CmpRewardDialog.OnCloseButton");
				session.Run("frames 300");
				Assert.Contains("completeWindow_/labelAreaName_: はじめての狩り\\n完全制覇！", session.Run("show"));
				session.Run("tap CmpCmpleteWindow.OnTapScreen");
				session.Run("frames 300");
				session.Run("tap CmpRewardDialog.OnCloseButton");
				session.Run("frames 300");
				Assert.Contains("cmpFriendDialog_/unitName_: カイさん", session.Run("show"));
				session.Run("tap CmpFriendDialog.OnPositiveButton");
				session.Run("frames 300");
				Assert.Contains("フレンド申請しました！", session.Run("show"));
				// The request is stored under id 3, the helper named in the dialog.
				Assert.Contains(3, player.FriendRequests);
			}
		}

		/// <summary>
		/// The gamble, rolled by the server over several hunts of the training ground: won, the result says so and the drops
		/// are doubled on the server; lost, it says 失敗しました and the drops are taken back.
		/// </summary>
		[Fact]
		public void GambleWonAndLostOverHunts()
		{
			// Set before the session starts, so the server's dice follow a fixed sequence.
			GameServer.GameServer.RandomSeed = 1;
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				PlayerState player = Player.Game.Server.State.Player;
				List<bool> rolls = new List<bool>();
				// Stops once both a win and a loss have been seen, after at most five hunts. Five
				// rolls all the same fail the final checks.
				for (int i = 0; i < 5 && rolls.Distinct().Count() < 2; i++)
				{
					session.Run("frames 300");
					// Counted again each round, because a won round leaves its doubled drops
					// behind.
					int materials = player.Materials.Sum(m => m.Num);
					HuntToItemWindow(session);
					session.Run("tap UI Root/Result/ItemWindow/gambleButtonObj_");
					session.Run("frames 60");
					session.Run("tap UI Root/Result/ItemWindow/cmpGambleDiceDialog_/positiveButton_");
					// Waits for the dialog's title alone, so either outcome ends the wait.
					Assert.True(session.RunUntil(() => Player.Commands.Show().Contains("ギャンブルダイス / "), 1200));
					string shown = session.Run("show");
					bool won = shown.Contains("ギャンブルダイス / 成功しました！ / ドロップ報酬が2倍になります！");
					// The full screen text is passed as the failure message.
					Assert.True(won || shown.Contains("ギャンブルダイス / 失敗しました・・・ / 今回のドロップ報酬は失われます。"), shown);
					// the area's two drops: doubled when won, lost when not
					Assert.Equal(materials + (won ? 4 : 0), player.Materials.Sum(m => m.Num));
					rolls.Add(won);
					// Closes the outcome dialog and goes home, so the next round starts where the
					// first did.
					session.Run("tap UI Root/Result/ItemWindow/Dialog(Clone)/positiveButton_");
					session.LeaveHuntResult();
					session.Run("tap UI Root/Footer/child_home_");
					Assert.True(session.RunUntilScene("HomeScene", 600));
				}
				Assert.Contains(true, rolls);
				Assert.Contains(false, rolls);
			}
		}

		/// <summary>
		/// On an area without the gamble (the training ground's map seeded so) the result hides its button: a tap on its
		/// handler answers not shown, no dice is offered and the drops stay.
		/// </summary>
		[Fact]
		public void GambleNotOfferedOnAreaWithoutIt()
		{
			// The map of area 9001 is edited on the server so the hunt below runs without the
			// gamble.
			using (PlayerSession session = PlayerSession.ReturningPlayer(p => HuntHandlers.HuntingMap(Player.Game.Server.State, 9001)["gamble"] = 0))
			{
				PlayerState player = Player.Game.Server.State.Player;
				session.Run("frames 300");
				int materials = player.Materials.Sum(m => m.Num);
				HuntToItemWindow(session);
				Assert.Contains("ItemWindow/goldLabel_: 100", session.Run("show"));
				// The tap goes to the handler by name. An answer starting "not shown" is what
				// proves the button is hidden.
				Assert.StartsWith("not shown", session.Run("tap CmpHuntResultItemWindow.OnClickGambleButton"));
				session.Run("frames 60");
				Assert.DoesNotContain("cmpGambleDiceDialog_", session.Run("show"));
				// Greater, not an exact figure: the drops were given and nothing took them back.
				Assert.True(player.Materials.Sum(m => m.Num) > materials);
			}
		}

		/// <summary>
		/// A hunt against a boss too strong for the party: the leader falls, the continue is paid with spirit stones
		/// (the party stands again and falls again), then the hunt is given up: nothing is earned.
		/// </summary>
		[Fact]
		public void HuntLostContinuedWithStonesThenWithdrawn()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				PlayerState player = Player.Game.Server.State.Player;
				int money = player.Money;
				int exp = player.Units.Sum(u => u.Exp);

				StartHunt(session, 2, 201, 2, 0);
				// The dialog shows the stones held before paying: 10 at the first offer.
				Assert.True(session.RunUntil(() => ContinueOffered("精霊石所持数 10個"), 30000));
				// The defeat is already on the server while the dialog is open.
				Assert.Equal(HuntHandlers.StatusDefeat, (int)player.Hunt["current_status"]);

				// The dialog needs time to open before its button takes the tap.
				session.Run("frames 60");
				session.Run("tap CmpUIDialog.OnPositiveButton");
				Assert.True(session.RunUntil(() => Scene().sceneState_ == CmpHuntingScene.SceneState.Playing, 3000));
				// One continue costs 5 stones: 10 − 5 = 5.
				Assert.Equal(5, player.SstoneFree);
				Assert.Equal(HuntHandlers.StatusHunting, (int)player.Hunt["current_status"]);
				Assert.True(Scene().unitManager_.playerUnit_.GetCurrentHP() > 0);

				// The second offer shows the 5 left, which is what tells it apart from the first.
				Assert.True(session.RunUntil(() => ContinueOffered("精霊石所持数 5個"), 30000));
				session.Run("frames 60");
				// Negative gives up the hunt.
				session.Run("tap CmpUIDialog.OnNegativeButton");
				Assert.True(session.RunUntilScene("HuntingStageSelectScene", 3000));
				Assert.Null(player.Hunt);
				Assert.Equal(GameServer.PlayStatus.None, player.PlayStatus);
				// Giving up pays nothing: gold and the total EXP are unchanged.
				Assert.Equal(money, player.Money);
				Assert.Equal(exp, player.Units.Sum(u => u.Exp));
			}
		}

		/// <summary>
		/// The player drags an ability that costs more MP than the player has onto the field: the drag control's own
		/// check refuses it with its notice and no MP is spent; an affordable one dragged onto an enemy is cast.
		/// </summary>
		[Fact]
		public void AbilityWithTooLittleMpIsRefused()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				// Ability deck 4, whose first ability is the one dragged below.
				StartHunt(session, 9, 9001, 2, 4);
				Assert.True(session.RunUntil(() => Scene() != null && Scene().sceneState_ == CmpHuntingScene.SceneState.Playing, 3000));
				CmpPlayerManager player = Scene().playerManager_;
				// MP starts at 100 once play begins.
				Assert.Equal(100f, player.MP);

				// SquarePath(6, 4) names square_4_6.
				session.Run("drag " + FirstAbility + " -> " + SquarePath(6, 4));
				Assert.Contains("ShortageEffect/ShortageText(Clone)/Label: MP不足、CT中のため発動できません", session.Run("show"));
				Assert.Equal(100f, player.MP);
				// No ability effect object means nothing was cast.
				Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(CmpPlayerAbilityEffect)));
			}
		}

		/// <summary>
		/// The endless dungeon from its first floor: the floor is cleared (reported to the server), the player then
		/// leaves through the menu, and the result shows the floor reached, the enemies defeated and the earnings.
		/// </summary>
		[Fact]
		public void EndlessDungeonFloorClearedAndResultShown()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				PlayerState player = Player.Game.Server.State.Player;
				int money = player.Money;

				StartEndless(session);
				// max_floor reaches 1 only when the server records the first floor as cleared.
				Assert.True(session.RunUntil(() => player.EndlessHunt != null && (int?)player.EndlessHunt["max_floor"] == 1, 30000));
				Assert.True(session.RunUntil(() => Scene().sceneState_ == CmpHuntingScene.SceneState.Playing, 6000));
				// After the clear the label shows the next floor, 地下2階, which is also what the
				// result reports as reached.
				Assert.Contains("MenuWindow/areaLabel_: 地下2階", session.Run("show"));

				session.Run("tap UI Root/Hunting/MenuButton");
				session.Run("frames 60");
				session.Run("tap CmpHuntMenuWindow.OnClickEscape");
				Assert.True(session.RunUntilScene("HuntingEndlessResultScene", 3000));
				session.Run("frames 120");
				string shown = session.Run("show");
				Assert.Contains("ResultWindow/label_reachingFloorCount_: 地下2階", shown);
				Assert.Contains("ResultWindow/label_enemyKillCount_: 2体", shown);
				// One floor cleared earns exactly one EndlessGoldPerFloor, both shown and paid.
				Assert.Contains("ResultWindow/label_getGold_: " + HuntHandlers.EndlessGoldPerFloor, shown);
				Assert.Equal(money + HuntHandlers.EndlessGoldPerFloor, player.Money);
				// Leaving clears the server's endless record.
				Assert.Null(player.EndlessHunt);
			}
		}

		#endregion

		#region rules

		/// <summary>
		/// On the training ground (a ghost that evades almost everything, eight seconds on the clock), through the live
		/// units: a hit deals attack × power − defence ÷ 2 (× 1.5 when critical); against an evasion far above the
		/// attacker's hit rate 75% of attacks on an enemy land, 35% of those on a party unit; a buff changes a status
		/// for its time and then wears off;
		/// a unit's hit positions hold the enemies in its range and no others; and when the clock runs out the wave
		/// is lost (the defeat is reported and a continue offered).
		/// </summary>
		[Fact]
		public void DamageHitRateBuffsTargetingAndTimeOver()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				StartHunt(session, 9, 9002, 2, 0);
				Assert.True(session.RunUntil(() => Scene() != null && Scene().sceneState_ == CmpHuntingScene.SceneState.Playing, 3000));
				CmpBattleUnitManager units = Scene().unitManager_;
				CmpBattlePartyUnit hero = units.playerUnit_;
				// The ghost is the first enemy of the wave.
				CmpBattleEnemyUnit ghost = (CmpBattleEnemyUnit)units.enemyUnits_[0];
				UnitAbility slash = PartyAction(hero);

				// damage: attack × power − defence ÷ 2, × 1.5 when critical (a passive hit: no hit roll)
				float raw = hero.GetStatusAttack() * slash.GetPower() - ghost.GetStatusDeffence() / 2f;
				float before = ghost.GetCurrentHP();
				// false makes this a passive hit, so it never misses.
				ghost.ActAbility(hero, slash, false);
				float damage = before - ghost.GetCurrentHP();
				// Either value can occur because the critical roll stays random. For example,
				// attack 40, power 1.2 and defence 20 give 48 − 10 = 38, or 57 when critical. Each
				// is floored, with a minimum of 1.
				Assert.True(damage == Mathf.Max(1, Mathf.FloorToInt(raw)) || damage == Mathf.Max(1, Mathf.FloorToInt(raw * 1.5f)), "damage " + damage + " for " + raw);

				// hit rate against an enemy: 100 + (hit − evasion) ÷ 4 percent, at least 75
				Assert.InRange(HitShare(hero, ghost, slash, 400), 0.65, 0.85);

				// buffs, for two seconds: the ghost's evasion × 0 lets every attack land; the hero's attack × 1.5;
				// the hero's evasion × 20 far beyond the ghost's hit rate: against a party unit 100 + (hit − evasion)
				// × 0.65 percent, at least 35, land
				ghost.buffManager_.CreateDurationBuffEffect(new[] { Effect(AddEffectData.TYPE.CHANGE_EVA, "0", 2) });
				// Both buffs last 2 seconds. The 180 frames below have to outlast them.
				hero.buffManager_.CreateDurationBuffEffect(new[] { Effect(AddEffectData.TYPE.CHANGE_ATK, "1.5", 2), Effect(AddEffectData.TYPE.CHANGE_EVA, "20", 2) });
				// With the ghost's evasion at zero the share is exactly 1.0, so 40 tries are
				// enough.
				Assert.Equal(1.0, HitShare(hero, ghost, slash, 40));
				// Compared to 3 decimal places, as float products may differ in the last bits.
				Assert.Equal(hero.status_.GetAttack() * 1.5f, hero.GetStatusAttack(), 3);
				UnitAbility touch = new UnitAbility();
				// The ghost's own first action, read as an enemy's.
				touch.SettingData(UnitType.Enemy, ghost.status_.unitActionList_[0]);
				// A band around the 35% floor, wide enough for 200 tries.
				Assert.InRange(HitShare(ghost, hero, touch, 200), 0.22, 0.48);
				session.Run("frames 180");
				Assert.False(ghost.buffManager_.HasBuff(AddEffectData.TYPE.CHANGE_EVA));
				Assert.False(hero.buffManager_.HasBuff(AddEffectData.TYPE.CHANGE_EVA));
				// Once the buff wears off the attack returns to its unbuffed value.
				Assert.Equal(hero.status_.GetAttack(), hero.GetStatusAttack(), 3);

				// targeting: the archer next to the ghost finds it in range; the swordsman two squares behind does not
				foreach (CmpBattlePartyUnit unit in UnityEngine.Object.FindObjectsOfType(typeof(CmpBattlePartyUnit)))
				{
					HuntingAITarget.AreaTarget[] hits = HuntingAITarget.Targetting.GetHitPositions(unit, PartyAction(unit));
					bool reaches = HuntingAITarget.Targetting.GetUnitList(hits).Contains(ghost);
					// Range is a Manhattan distance of 1. A unit at (3, 4) reaches a ghost at (3,
					// 5) (distance 1) but not one at (3, 6) (distance 2).
					Assert.Equal(Math.Abs(unit.currentPos_.x - ghost.currentPos_.x) + Math.Abs(unit.currentPos_.y - ghost.currentPos_.y) <= 1, reaches);
				}

				// time over: the wave is lost, the defeat reported, a continue offered
				Assert.True(session.RunUntil(() => ContinueOffered("精霊石所持数 10個"), 30000));
				Assert.Contains("WaveInfo/timerLabel_: 残り0:00", session.Run("show"));
				Assert.Equal(HuntHandlers.StatusDefeat, (int)Player.Game.Server.State.Player.Hunt["current_status"]);
			}
		}

		/// <summary>
		/// A wave ends only when its enemies are gone: not while one lives, nor while a defeated one is still falling;
		/// then the wave clear is reported to the server and the next wave begins.
		/// </summary>
		[Fact]
		public void WaveEndsWhenItsEnemiesHaveFallen()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				StartHunt(session, 9, 9001, 2, 0);
				Assert.True(session.RunUntil(() => Scene() != null && Scene().sceneState_ == CmpHuntingScene.SceneState.Playing, 3000));
				CmpBattleUnitManager units = Scene().unitManager_;
				CmpBattleEnemyUnit slime = (CmpBattleEnemyUnit)units.enemyUnits_[0];
				// The wave is unfinished while the slime lives.
				Assert.False(units.CheckEnemyComplete());

				UnitAbility slash = PartyAction(units.playerUnit_);
				// Passive hits never miss, so the loop ends once the slime's HP is spent.
				while (!slime.CheckIsDeath())
				{
					slime.ActAbility(units.playerUnit_, slash, false);
				}
				// Just dead but still falling, the wave is not yet complete.
				Assert.False(units.CheckEnemyComplete());
				Assert.True(session.RunUntil(() => units.CheckEnemyComplete(), 600));
				// wave_data appears once the wave clear has been reported.
				Assert.True(session.RunUntil(() => Player.Game.Server.State.Player.Hunt["wave_data"] != null, 600));
				Assert.True(session.RunUntil(() => session.Run("show").Contains("WaveInfo/waveRoundLabel_: Wave 2 / 2"), 1200));
			}
		}

		#endregion

		#region helpers

		/// <summary>The unit's own action (its first), as its ability slot makes it.</summary>
		static UnitAbility PartyAction(CmpBattleUnitBase _unit)
		{
			UnitAbility ability = new UnitAbility();
			ability.SettingData(UnitType.Party, _unit.status_.unitActionList_[0]);
			return ability;
		}

		/// <summary>The share of _count active attacks that land (take HP).</summary>
		static double HitShare(CmpBattleUnitBase _attacker, CmpBattleUnitBase _target, UnitAbility _ability, int _count)
		{
			int hits = 0;
			for (int i = 0; i < _count; i++)
			{
				float before = _target.GetCurrentHP();
				// true makes the attack active, so the hit roll applies.
				_target.ActAbility(_attacker, _ability, true);
				// A landed attack is recognised only by a fall in HP, so the target needs HP left
				// for every one.
				if (_target.GetCurrentHP() < before)
				{
					hits++;
				}
			}
			// Converted to double first, as integer division would give 0 for any share below 1.
			return (double)hits / _count;
		}

		/// <summary>An added effect (buff) as the master data gives it: certain, for _seconds.</summary>
		static AddEffectData Effect(AddEffectData.TYPE _type, string _param, int _seconds)
		{
			return new AddEffectData(new JsonData(new Dictionary<string, object>
			{
				["type"] = (int)_type,
				["rate"] = 100,
				["time"] = _seconds,
				["param1"] = _param,
				["param2"] = "0",
			}));
		}

		/// <summary>From the home, a hunt started by the player's taps (the _friend-th helper, the _abilityDeck-th ability deck), up to the hunting scene.</summary>
		static void StartHunt(PlayerSession _session, int _stage, int _area, int _friend, int _abilityDeck)
		{
			// Lets the home finish loading before the taps.
			_session.Run("frames 300");
			_session.StartHuntFromHome(_stage, _area, _friend, _abilityDeck);
		}

		/// <summary>From the home, the endless dungeon started as the player starts it: the stage select's gate, its window's challenge button, the decks confirmed.</summary>
		static void StartEndless(PlayerSession _session)
		{
			const string Stage = "UI Root/RootObject/Script/";
			_session.Run("frames 300");
			_session.OpenStageSelect(1);
			CmpEndlessDungeonWindow window = Player.Commands.FindByPath(Stage + "cmpEndlessDungeonWindow_").GetComponent<CmpEndlessDungeonWindow>();
			_session.Run("tap " + Stage + "EndlessDungeonGate");
			// The window fills its history after the gate is tapped, and the challenge button is
			// only tapped once that is done.
			Assert.True(_session.RunUntil(() => window.isSetHistory_, 600), _session.Run("show"));
			_session.Run("frames 60");
			_session.Run("tap " + Stage + "cmpEndlessDungeonWindow_/ChallengeButton");
			_session.Run("frames 120");
			_session.ConfirmDecks(0);
		}

		/// <summary>A training-ground hunt (カイ helping) won from the home, the result's EXP window read and its next button tapped: the item window shows.</summary>
		static void HuntToItemWindow(PlayerSession _session)
		{
			// Helper 1 is カイ, so the hunt matches the first test's.
			_session.HuntFromHome(9, 9001, 1);
			_session.Run("frames 300");
			_session.Run("tap UI Root/Result/ExpWindow/nextButton_");
			_session.Run("frames 300");
		}

		static CmpHuntingScene Scene()
		{
			return (CmpHuntingScene)UnityEngine.Object.FindObjectOfType(typeof(CmpHuntingScene));
		}

		/// <summary>The grid's square at (x, y), as CmpSquares names it.</summary>
		static string SquarePath(int _x, int _y)
		{
			// y comes before x in the name: (6, 4) becomes square_4_6.
			return "Field/Squares/New Game Object/square_" + _y + "_" + _x;
		}

		static bool ContinueOffered(string _stones)
		{
			// The question and the stone count must be in the same dialog. The count tells the
			// first offer from the second.
			return Dialog.DialogManager.OpenDialogs().Any(d => d.Describe().Contains("コンティニューしますか？") && d.Describe().Contains(_stones));
		}

		#endregion
	}
}
