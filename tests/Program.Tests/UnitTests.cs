using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// The unit screens, played from the start by the seeded returning player: the list and its sort, locking, selling,
	/// blending, strengthening with units or a material, evolution and the dictionary.
	/// </summary>
	[Collection("player")]
	public class UnitTests
	{
		#region jobs

		/// <summary>The unit list sorts by level, lowest first, when the player picks that order; deck members are marked.</summary>
		[Fact]
		public void UnitListSortsByLevel()
		{
			using (PlayerSession session = Open("UnitListScene"))
			{
				string view = "RootObject/Script/unitScrollView_/";
				session.Run("tap " + view + "btn_change");
				session.Run("tap " + view + "btn_sort");
				session.Run("tap " + view + "window_sort/target_lv");
				session.Run("tap " + view + "window_sort/sort_up");
				session.Run("tap " + view + "window_sort/btn_close");
				session.Run("frames 5");

				Assert.Contains("sort_label/Label: レベル　昇順", session.Run("show"));
				// Items are put in their on-screen order by parsing each object's name as a
				// number. The first is then the lowest level and the last the highest.
				List<CmpUnitItem> items = Items().OrderBy(i => int.Parse(i.name)).ToList();
				Assert.Equal(10, items.Count);
				Assert.Equal("Lv. 1", items.First().label_.text);
				Assert.Equal("Lv. 100", items.Last().label_.text);
				// The levels, read in on-screen order, must equal the same levels sorted
				// ascending.
				Assert.Equal(items.Select(i => i.data_.lv_).OrderBy(l => l), items.Select(i => i.data_.lv_));
				// Unit 2 is in the deck and shows the formation mark; unit 4 is not in the deck
				// and does not.
				Assert.True(Item(2).sprite_formation_.gameObject.activeSelf);
				Assert.False(Item(4).sprite_formation_.gameObject.activeSelf);
			}
		}

		/// <summary>
		/// The race tabs act as one group: 亜人 tapped on turns 全て off and lists only the demi-humans; 全て tapped then turns
		/// 亜人 off and lists every unit again.
		/// </summary>
		[Fact]
		public void RaceTabsActAsOneGroup()
		{
			using (PlayerSession session = Open("UnitListScene"))
			{
				string tabs = "RootObject/Script/unitScrollView_/rightToggle/";
				// The toggles are looked up before any tap, so their values can be read after each
				// one.
				UIToggle all = Commands.FindByPath(tabs + "switch_spe_all").GetComponent<UIToggle>();
				UIToggle demihuman = Commands.FindByPath(tabs + "switch_spe_demihuman").GetComponent<UIToggle>();
				session.Run("tap " + tabs + "switch_spe_demihuman");
				// Thirty frames let the list rebuild after the tab changes.
				session.Run("frames 30");
				Assert.False(all.value);
				// Three of the ten seeded units are demi-humans.
				Assert.Equal(3, Items().Count);
				Assert.All(Items(), i => Assert.Equal(UnitParam.SPECIES.DEMIHUMAN, i.data_.master_.species_));
				session.Run("tap " + tabs + "switch_spe_all");
				session.Run("frames 30");
				Assert.True(all.value);
				Assert.False(demihuman.value);
				// With 全て back on, all ten units are listed again.
				Assert.Equal(10, Items().Count);
			}
		}

		/// <summary>A unit locked in its info window (unit/protect) is refused by the sell screen's own check.</summary>
		[Fact]
		public void LockedUnitIsRefusedForSale()
		{
			using (PlayerSession session = Open("UnitListScene"))
			{
				Tap(session, Item(11));
				Shown(session, "UnitInfoWindow(Clone)/box_name/name: 魔術師");
				// the lock takes a tap a second after the window came
				Thread.Sleep(1100);
				session.Run("tap RootObject/Script/unitScrollView_/UnitInfoWindow(Clone)/lock");
				// The tap counts only if the server's lock flag turns 1 within 300 frames.
				Assert.True(session.RunUntil(() => Player(11).Lock == 1, 300), Commands.Show());
				session.Run("tap RootObject/Script/unitScrollView_/UnitInfoWindow(Clone)/btn_close");

				session.Run("tap CmpUnitListScene.TapSellButton");
				Assert.True(session.RunUntilScene("UnitSellScene", 600), Commands.Show());
				// The sell scene builds its list over several frames. Sprites are read only once
				// all ten items are there and no loading dialog is open.
				Assert.True(session.RunUntil(() => Items().Count == 10 && !Loading(), 600), Commands.Show());
				Assert.True(Item(11).sprite_lock_.gameObject.activeSelf);
				Tap(session, Item(11));

				// A tap on a locked unit selects nothing, so the total price stays 0.
				Assert.False(Item(11).sprite_select_.gameObject.activeSelf);
				Assert.Contains("label_Gold_: 0", session.Run("show"));
			}
		}

		/// <summary>Two spare units sold (unit/sell) leave, and their price is paid.</summary>
		[Fact]
		public void SellingTwoUnitsPaysTheirPrice()
		{
			using (PlayerSession session = Open("UnitSellScene"))
			{
				Tap(session, Item(5));
				Tap(session, Item(7));
				// The two units together sell for 200 gold.
				Assert.Contains("label_Gold_: 200", session.Run("show"));
				session.Run("tap CmpUnitSellSceneMain.TapSellButton");
				Opened<CmpUnitStrengthenExeConfirmationWindow>(session);
				Assert.Contains("Window/Text: 200ゴルドでユニットを売却します", session.Run("show"));
				session.Run("tap RootObject/Script/ConfirmationWindow/Window/Buttons/YesButton");

				// With 5000 gold at the start, 5000 + 200 = 5200. The list drops from 10 units to
				// 8.
				Assert.True(session.RunUntil(() => Server().Money == 5200 && Items().Count == 8 && !Loading(), 600), Commands.Show());
				Assert.DoesNotContain(Server().Units, u => u.Id == 5 || u.Id == 7);
				// The client's gold must match the server's.
				Assert.Equal(5200, Singleton<UserDataManager>.instance.Gold);
			}
		}

		/// <summary>The blend's all-release button lets go of the two units chosen and their cost.</summary>
		[Fact]
		public void BlendAllReleaseLetsGoOfTheChoice()
		{
			using (PlayerSession session = Open("UnitMixScene"))
			{
				session.Run("tap UI Root/UnitMixTop");
				Tap(session, Item(8));
				Tap(session, Item(9));
				Assert.Contains("label_Gold_: 1000", session.Run("show"));
				session.Run("tap RootObject/Script/UnitMixSelect/AllReleaseButton");
				Assert.Contains("label_Gold_: 0", session.Run("show"));
				// After the release, every slot of the blend's choice is empty.
				Assert.All(((CmpUnitMixSceneMain)UnityEngine.Object.FindObjectOfType(typeof(CmpUnitMixSceneMain))).selectUnitData, u => Assert.Null(u));
			}
		}

		/// <summary>Two units of one rarity are blended (unit/blend) for gold into one new unit, shown by the gacha result scene.</summary>
		[Fact]
		public void BlendingTwoUnitsGivesANewOne()
		{
			using (PlayerSession session = Open("UnitMixScene"))
			{
				Blend(session);

				Assert.True(session.RunUntil(() => Application.loadedLevelName == "GatshaResultScene", 1200), Commands.Show());
				// the gacha result shows the new unit
				Shown(session, "label_unitName_: 聖騎士");
				PlayerState player = Server();
				// 5000 gold less the blend's 1000 is 4000.
				Assert.Equal(4000, player.Money);
				Assert.DoesNotContain(player.Units, u => u.Id == 8 || u.Id == 9);
				// The blended unit takes own id 12.
				OwnUnit made = player.Units.Single(u => u.Id == 12);
				// the next rarity after the pair's R+ (★3) is SR: the master's only one, 聖騎士
				Assert.Equal(6, made.UnitId);
				// The result scene is handed its units through the "Gatsha" intent. Its first
				// present is the unit made.
				API.PresentData[] shown = (API.PresentData[])Singleton<IntentManager>.instance.getIntent("Gatsha").getObject("GatshaPresent");
				Assert.Equal(6, shown[0].reward_.id_);
			}
		}

		/// <summary>Two units fed to a unit (unit/powerup) raise its level as the select screen foretold; they and the gold are taken.</summary>
		[Fact]
		public void StrengtheningWithTwoUnitsRaisesTheLevel()
		{
			using (PlayerSession session = Open("UnitStrengthenScene"))
			{
				Tap(session, Item(4));
				session.Run("tap RootObject/Script/SelectWindow/Window/Button/UnitButton");
				Assert.True(session.RunUntilScene("UnitStrengthenUnitSelectScene", 600), Commands.Show());
				Assert.True(session.RunUntil(() => Items().Count == 10 && !Loading(), 600), Commands.Show());
				Tap(session, Item(6));
				Tap(session, Item(7));
				string select = session.Run("show");
				// Feeding units 6 and 7 takes unit 4 from level 1 to level 3, for 200 gold.
				Assert.Contains("label_beforLevel_: 1", select);
				Assert.Contains("label_afterLevel_: 3", select);
				Assert.Contains("label_cost_: 200", select);

				session.Run("tap RootObject/Script/Panel/GoUnitStrengthenButton");
				Assert.True(session.RunUntilScene("UnitStrengthenExeScene", 600), Commands.Show());
				Shown(session, "BaseUnit/AfterLevel/Level: Lv.3/55");
				session.Run("tap RootObject/Script/StrengthenButton");

				Assert.True(session.RunUntil(() => session.Run("show").Contains("ResultData/Level/After: 3"), 600), Commands.Show());
				OwnUnit unit = Player(4);
				Assert.Equal(3, unit.Lv);
				// Unit 4 holds 400 exp at level 3, with its level cap still 55.
				Assert.Equal(400, unit.Exp);
				Assert.Equal(55, unit.LvCap);
				// 5000 gold less the 200 cost is 4800.
				Assert.Equal(4800, Server().Money);
				Assert.DoesNotContain(Server().Units, u => u.Id == 6 || u.Id == 7);
			}
		}

		/// <summary>Three of a material fed to a unit (unit/powerup) raise its level; the three and their gold are taken.</summary>
		[Fact]
		public void StrengtheningWithThreeOfAMaterialRaisesTheLevel()
		{
			using (PlayerSession session = Open("UnitStrengthenScene"))
			{
				Tap(session, Item(4));
				session.Run("tap RootObject/Script/SelectWindow/Window/Button/MaterialButton");
				Assert.True(session.RunUntilScene("UnitStrengthenMaterialSelectScene", 600), Commands.Show());
				Shown(session, "UnitMaterialItem(Clone)/name_: 練成石");
				// player-only materials are not offered
				Assert.Single(All<CmpMaterialItem>());
				session.Run("tap RootObject/Script/Scroll View/Grid/UnitMaterialItem(Clone)");
				session.Run("tap CmpUnitStrengthenMaterialSelectSceneMain.TapGoUnitStrengthenExe");
				Assert.True(session.RunUntilScene("UnitStrengthenExeMaterialScene", 600), Commands.Show());
				Shown(session, "cmpMaterial_/materialName_: 練成石");
				// Each tap on Plus adds one of the material.
				for (int i = 0; i < 3; i++)
				{
					session.Run("tap RootObject/Script/cmpMaterial_/Plus");
				}
				string exe = session.Run("show");
				Assert.Contains("cmpMaterial_/materialNum_: 3", exe);
				Assert.Contains("BaseUnit/AfterLevel/Level: Lv.4/30", exe);
				session.Run("tap RootObject/Script/StrengthenButton");
				Opened<CmpUnitStrengthenExeConfirmationWindow>(session);
				session.Run("tap RootObject/Script/ConfirmationWindow/Window/Buttons/YesButton");

				Assert.True(session.RunUntil(() => session.Run("show").Contains("ResultData/Level/After: 4"), 600), Commands.Show());
				Assert.Equal(4, Player(4).Lv);
				// Three were taken, leaving 7 of material 4.
				Assert.Equal(7, Server().Materials.Single(m => m.Id == 4).Num);
				// Each of the three adds 2 to entry 1 of the unit's material power.
				Assert.Equal(2 * 3, Player(4).MaterialPowerMap[1]);
				// 5000 gold less 60 for the three is 4940.
				Assert.Equal(4940, Server().Money);
			}
		}

		/// <summary>A level-100 unit that met its form's condition evolves (unit/evolution) from its info window, for gold and food.</summary>
		[Fact]
		public void UnitEvolvesFromItsInfoWindow()
		{
			using (PlayerSession session = Open("UnitListScene"))
			{
				Tap(session, Item(10));
				Shown(session, "UnitInfoWindow(Clone)/box_name/box_lv/value: 100");
				Assert.True(One<CmpUnitInfoWindow>().transform.Find("btn_class/evolution").gameObject.activeSelf);
				session.Run("tap RootObject/Script/unitScrollView_/UnitInfoWindow(Clone)/btn_class");
				// Wait for both evolution cards, one of them marked Possible.
				Assert.True(session.RunUntil(() => Cards().Count == 2 && Cards().Any(c => c.type_ == Evolution.EvolutionType.Possible), 600), Commands.Show());
				// Both cards share a path, so Tap sends the press and click to this card directly.
				Tap(session, Cards().Single(c => c.Item.targetUnit_.master_.id_ == 5).gameObject);
				Opened<CmpUIEvolutionCheckWindow>(session);
				Assert.Contains("titleLabel_: 位階上昇しますか？", session.Run("show"));
				session.Run("tap UI Root/UnitEvolutionCheckWindow(Clone)/PositiveButton");

				Opened<CmpUIEvolutionCompleteWindow>(session);
				Assert.Contains("titleLabel_: 位階上昇しました", session.Run("show"));
				OwnUnit unit = Player(10);
				Assert.Equal(5, unit.UnitId);
				Assert.Equal(1, unit.Lv);
				// 5000 gold less the evolution's 1000 is 4000.
				Assert.Equal(4000, Server().Money);
				Assert.Equal(700, Server().Food);
				session.Run("tap UI Root/UnitEvolutionCompleteWindow(Clone)/CloseButton");
				// the list comes again, the unit in its new form
				Assert.True(session.RunUntil(() => One<CmpUnitEvolutionWindow>() == null && Items().Any(i => i.data_.partyId_ == 10 && i.data_.master_.id_ == 5), 1200), Commands.Show());
				Assert.Equal("剣豪", Item(10).label_.text);
			}
		}

		/// <summary>
		/// The player character (its cap 100 as the seed serves it), its exp a training hunt short of level 100, goes on that hunt:
		/// it reaches level 100 with a hunt in its log, and from PlayerInformationScene's class button takes on its class (unit 0)
		/// from its card, starting at level 1; the class left is logged, so its card offers the change back (unit/classChange),
		/// which brings back its experience and level. Each change takes the gold and food its check window showed.
		/// </summary>
		[Fact]
		public void PlayerCharacterChangesClassAndBack()
		{
			// The unit starts 50 exp short of 495000, the exp it must hold at level 100 when the
			// test ends.
			using (PlayerSession session = PlayerSession.ReturningPlayer(p => { p.Units[0].Lv = 99; p.Units[0].Exp = 495000 - 50; }))
			{
				session.Run("frames 300");
				session.HuntFromHome(9, 9001, 1);
				session.LeaveHuntResult();
				Assert.Equal(100, Player(1).Lv);
				session.Run("tap UI Root/Footer/child_Formation_/player");
				Assert.True(session.RunUntilScene("PlayerInformationScene", 300));
				// First the change to class 0, then the change back to unit 1.
				foreach (int to in new[] { 0, 1 })
				{
					Shown(session, "player_war_area/total_atk/Value");
					session.Run("tap UI Root/UnitInfoWindow/btn_class");
					// Wait until the target's card is offered and is not the current form.
					Assert.True(session.RunUntil(() => Cards().Count == 2 && Cards().Any(c => c.Item.targetUnit_.master_.id_ == to && c.type_ != Evolution.EvolutionType.Current), 600), Commands.Show());
					Tap(session, Cards().Single(c => c.Item.targetUnit_.master_.id_ == to).gameObject);
					Opened<CmpUIEvolutionCheckWindow>(session);
					// the class taken on costs its step's gold and food, the change back half of them
					string check = session.Run("show");
					// 1000 gold and 100 food to take the class on; 500 and 50 to change back.
					Assert.Contains("UnitEvolutionCheckWindow(Clone)/costGoldLabel_: " + (to == 0 ? 1000 : 500), check);
					Assert.Contains("UnitEvolutionCheckWindow(Clone)/costFoodLabel_: " + (to == 0 ? 100 : 50), check);
					int money = Server().Money;
					int food = Server().Food;
					session.Run("tap UI Root/UnitEvolutionCheckWindow(Clone)/PositiveButton");
					Opened<CmpUIEvolutionCompleteWindow>(session);
					Assert.Equal(to, Player(1).UnitId);
					Assert.Equal(money - (to == 0 ? 1000 : 500), Server().Money);
					Assert.Equal(food - (to == 0 ? 100 : 50), Server().Food);
					// The scene is kept so the wait below can tell the reloaded player information
					// from this one.
					CmpPlayerInfoScene shown = One<CmpPlayerInfoScene>();
					session.Run("tap UI Root/UnitEvolutionCompleteWindow(Clone)/CloseButton");
					// the player information comes again, the player character in its class
					Assert.True(session.RunUntil(() => One<CmpPlayerInfoScene>() != shown, 600), Commands.Show());
					// Level 1 after taking the class on, level 100 again after changing back.
					Shown(session, "UI Root/UnitInfoWindow/box_name/box_lv/value: " + (to == 0 ? 1 : 100));
				}
				// The change back restores the 495000 exp.
				Assert.Equal(495000, Player(1).Exp);
				Assert.Equal(new Dictionary<int, int> { [0] = 0 }, Server().ClassLog);
			}
		}

		/// <summary>The dictionary lists every unit of the master data; those never owned (unit/history) show as "?".</summary>
		[Fact]
		public void DictionaryMarksTheUnitsEverOwned()
		{
			using (PlayerSession session = Open("UnitDictionaryScene"))
			{
				List<CmpUnitItem> items = Items();
				// The master data holds 51 units.
				Assert.Equal(51, items.Count);
				// 聖騎士, the tutorial's units (リアーネ, ウーダー, 見習い兵, the war's deck) and the debug defaults never owned
				Assert.Equal(new[] { "剣士", "剣豪", "弓兵", "魔術師" }, items.Select(i => i.label_.text).Where(t => t != "?").OrderBy(t => t));
				// 聖騎士 (id 6) has never been owned, so its flag is off.
				Assert.False(items.Single(i => i.data_.master_.id_ == 6).OpenFlag);
			}
		}

		#endregion

		#region rules

		/// <summary>
		/// A blend the player cannot pay for opens the gold-lack window; spirit stones turned into gold there (buy/gold)
		/// pay for the blend on the next try.
		/// </summary>
		[Fact]
		public void BlendShortOfGoldIsPaidWithStonesTurnedToGold()
		{
			using (PlayerSession session = Open("UnitMixScene"))
			{
				// as the player would have logged in with 500 gold
				Server().Money = 500;
				// The client's gold is set too, so the blend screen judges the cost against 500.
				Singleton<UserDataManager>.instance.Gold = 500;
				Blend(session);
				Opened<CmpUIGoldLackWindow>(session);
				string shown = session.Run("show");
				// One stone buys 1000 gold, which covers the 1000-gold blend.
				Assert.Contains("labelCostStoneNum_: ×1", shown);
				Assert.Contains("labelBuyButton_: 1000ゴルドに変換", shown);
				session.Run("tap UI Root/GoldLackWindow(Clone)/Window/BuyButton");
				// 500 + 1000 = 1500, on the server and the client alike.
				Assert.True(session.RunUntil(() => Server().Money == 1500 && Singleton<UserDataManager>.instance.Gold == 1500, 600), Commands.Show());
				// One free stone is spent, leaving 9.
				Assert.Equal(9, Server().SstoneFree);
				Assert.True(session.RunUntil(() => One<CmpUIGoldLackWindow>() == null, 600), Commands.Show());

				// The blend's confirm window is still open after the gold-lack window, so its yes
				// is tapped again.
				session.Run("tap RootObject/Script/UnitMixConfirmWindow/Window/PositiveButton");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "GatshaResultScene", 1200), Commands.Show());
				// 1500 gold less the blend's 1000 is 500.
				Assert.Equal(500, Server().Money);
			}
		}

		#endregion

		#region helpers

		/// <summary>The returning player, logged in, on the named unit scene once its list has loaded.</summary>
		static PlayerSession Open(string _scene)
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			// the blend and the dictionary are the home's その他 menu's entries
			if (_scene == "UnitMixScene" || _scene == "UnitDictionaryScene")
			{
				// These two scenes are opened through the home's menu, as a player reaches them.
				Assert.True(session.OpenFromOtherMenu(_scene.Replace("Scene", ""), _scene), Commands.Show());
			}
			else
			{
				session.Run("scene " + _scene);
			}
			Assert.Equal(_scene, Application.loadedLevelName);
			// The material select scene lists no units, so for that scene only the end of loading
			// is awaited.
			Assert.True(session.RunUntil(() => (Items().Count > 0 || _scene == "UnitStrengthenMaterialSelectScene") && !Loading(), 1200), Commands.Show());
			return session;
		}

		/// <summary>The server's player.</summary>
		static PlayerState Server()
		{
			return Game.Server.State.Player;
		}

		static OwnUnit Player(int _id)
		{
			// Single throws unless the server holds exactly one unit with this id.
			return Server().Units.Single(u => u.Id == _id);
		}

		/// <summary>The live components of a type (Object.FindObjectsOfType).</summary>
		static IEnumerable<T> All<T>() where T : Object
		{
			// Unity's FindObjectsOfType returns only active objects.
			return Object.FindObjectsOfType(typeof(T)).Cast<T>();
		}

		static T One<T>() where T : Object
		{
			// Null when no active object of the type exists.
			return (T)Object.FindObjectOfType(typeof(T));
		}

		/// <summary>Runs frames until the text is shown and nothing is loading.</summary>
		static void Shown(PlayerSession _session, string _text)
		{
			Assert.True(_session.RunUntil(() => !Loading() && Commands.Show().Contains(_text), 1200), Commands.Show());
		}

		/// <summary>Runs frames until a window of the type has opened (its opening played to the end).</summary>
		static void Opened<T>(PlayerSession _session) where T : CmpUIWindow
		{
			// A window that exists but is still opening does not count. Only State.View does.
			Assert.True(_session.RunUntil(() => One<T>() != null && One<T>().state_ == CmpUIWindow.State.View, 1200), Commands.Show());
		}

		static bool Loading()
		{
			// Loading is detected by a dialog whose description names LoadingDialog.
			return Dialog.DialogManager.OpenDialogs().Any(d => d.Describe().Contains("LoadingDialog"));
		}

		static List<CmpUnitItem> Items()
		{
			// Items that are inactive, or bound to no unit, are left out, so every count is of the
			// units shown.
			return All<CmpUnitItem>().Where(i => i.gameObject.activeInHierarchy && i.data_ != null).ToList();
		}

		/// <summary>The list's item of the owned unit with this id.</summary>
		static CmpUnitItem Item(int _ownId)
		{
			// Throws unless exactly one shown item belongs to this own unit.
			return Items().Single(i => i.data_.partyId_ == _ownId);
		}

		static List<CmpEvolutionUnitCard> Cards()
		{
			return All<CmpEvolutionUnitCard>().ToList();
		}

		/// <summary>A tap on this object: "tap PATH", or what it sends where the path names more than one object (evolution cards).</summary>
		static void Tap(PlayerSession _session, Component _cmp)
		{
			Tap(_session, _cmp.gameObject);
		}

		static void Tap(PlayerSession _session, GameObject _obj)
		{
			string path = EnginePlayer.PathOf(_obj);
			// The path finds this very object only when no other object shares the path.
			if (Commands.FindByPath(path) == _obj)
			{
				_session.Run("tap " + path);
				return;
			}
			// Press, release, then click: the sequence a touch delivers. Objects without a handler
			// are skipped.
			_obj.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			_obj.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			_obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			// One frame lets the click's handlers run before the caller looks again.
			_session.Run("frames 1");
		}

		/// <summary>The two R+ units chosen for a blend and the blend confirmed.</summary>
		static void Blend(PlayerSession _session)
		{
			_session.Run("tap UI Root/UnitMixTop");
			Tap(_session, Item(8));
			Tap(_session, Item(9));
			_session.Run("tap RootObject/Script/UnitMixSelect/SelectEndButton");
			// The pair of R+ units costs 1000 gold to blend.
			Assert.Contains("label_Gold_: 1000", _session.Run("show"));
			_session.Run("tap UI Root/UnitMixTop/MixButton");
			Opened<CmpUIUnitMixConfirmWindow>(_session);
			_session.Run("tap RootObject/Script/UnitMixConfirmWindow/Window/PositiveButton");
		}

		#endregion
	}
}
