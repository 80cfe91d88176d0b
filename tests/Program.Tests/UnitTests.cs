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
				List<CmpUnitItem> items = Items().OrderBy(i => int.Parse(i.name)).ToList();
				Assert.Equal(10, items.Count);
				Assert.Equal("Lv. 1", items.First().label_.text);
				Assert.Equal("Lv. 100", items.Last().label_.text);
				Assert.Equal(items.Select(i => i.data_.lv_).OrderBy(l => l), items.Select(i => i.data_.lv_));
				Assert.True(Item(2).sprite_formation_.gameObject.activeSelf);
				Assert.False(Item(4).sprite_formation_.gameObject.activeSelf);
			}
		}

		/// <summary>A unit locked in its info window (unit/protect) is refused by the sell screen's own check.</summary>
		[Fact]
		public void LockedUnitIsRefusedForSale()
		{
			using (PlayerSession session = Open("UnitListScene"))
			{
				Tap(session, Item(11));
				session.Run("frames 10");
				// the lock takes a tap a second after the window came
				Thread.Sleep(1100);
				session.Run("tap RootObject/Script/unitScrollView_/UnitInfoWindow(Clone)/lock");
				Assert.True(session.RunUntil(() => Player(11).Lock == 1, 300));
				session.Run("tap RootObject/Script/unitScrollView_/UnitInfoWindow(Clone)/btn_close");

				session.Run("tap CmpUnitListScene.TapSellButton");
				Assert.True(session.RunUntilScene("UnitSellScene", 600));
				Assert.True(session.RunUntil(() => Items().Count == 10 && !Loading(), 600));
				Assert.True(Item(11).sprite_lock_.gameObject.activeSelf);
				Tap(session, Item(11));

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
				Assert.Contains("label_Gold_: 200", session.Run("show"));
				session.Run("tap CmpUnitSellSceneMain.TapSellButton");
				session.Run("frames 30");
				Assert.Contains("Window/Text: 200ゴルドでユニットを売却します", session.Run("show"));
				session.Run("tap RootObject/Script/ConfirmationWindow/Window/Buttons/YesButton");

				Assert.True(session.RunUntil(() => Server().Money == 5200 && Items().Count == 8 && !Loading(), 600));
				Assert.DoesNotContain(Server().Units, u => u.Id == 5 || u.Id == 7);
				Assert.Equal(5200, Singleton<UserDataManager>.instance.Gold);
			}
		}

		/// <summary>Two units of one rarity are blended (unit/blend) for gold into one new unit, shown by the gacha result.</summary>
		[Fact]
		public void BlendingTwoUnitsGivesANewOne()
		{
			using (PlayerSession session = Open("UnitMixScene"))
			{
				Blend(session);

				Assert.True(session.RunUntil(() => Application.loadedLevelName == "GatshaResultScene", 1200));
				PlayerState player = Server();
				Assert.Equal(4000, player.Money);
				Assert.DoesNotContain(player.Units, u => u.Id == 8 || u.Id == 9);
				OwnUnit made = player.Units.Single(u => u.Id == 12);
				// the next rarity after the pair's R+ (★3) is SR: the master's only one, 聖騎士
				Assert.Equal(6, made.UnitId);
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
				Assert.True(session.RunUntilScene("UnitStrengthenUnitSelectScene", 600));
				Assert.True(session.RunUntil(() => Items().Count == 10 && !Loading(), 600));
				Tap(session, Item(6));
				Tap(session, Item(7));
				string select = session.Run("show");
				Assert.Contains("label_beforLevel_: 1", select);
				Assert.Contains("label_afterLevel_: 3", select);
				Assert.Contains("label_cost_: 200", select);

				session.Run("tap RootObject/Script/Panel/GoUnitStrengthenButton");
				Assert.True(session.RunUntilScene("UnitStrengthenExeScene", 600));
				Assert.True(session.RunUntil(() => !Loading(), 600));
				session.Run("tap RootObject/Script/StrengthenButton");

				Assert.True(session.RunUntil(() => session.Run("show").Contains("ResultData/Level/After: 3"), 600));
				OwnUnit unit = Player(4);
				Assert.Equal(3, unit.Lv);
				Assert.Equal(400, unit.Exp);
				Assert.Equal(55, unit.LvCap);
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
				Assert.True(session.RunUntilScene("UnitStrengthenMaterialSelectScene", 600));
				Assert.True(session.RunUntil(() => !Loading() && One<CmpMaterialItem>() != null, 600));
				// player-only materials are not offered
				Assert.Single(All<CmpMaterialItem>());
				session.Run("tap RootObject/Script/Scroll View/Grid/MaterialItem(Clone)");
				session.Run("tap CmpUnitStrengthenMaterialSelectSceneMain.TapGoUnitStrengthenExe");
				Assert.True(session.RunUntilScene("UnitStrengthenExeMaterialScene", 600));
				Assert.True(session.RunUntil(() => !Loading(), 600));
				for (int i = 0; i < 3; i++)
				{
					session.Run("tap RootObject/Script/cmpMaterial_/Plus");
				}
				string exe = session.Run("show");
				Assert.Contains("cmpMaterial_/materialNum_: 3", exe);
				Assert.Contains("BaseUnit/AfterLevel/Level: Lv.4/30", exe);
				session.Run("tap RootObject/Script/StrengthenButton");
				session.Run("frames 30");
				session.Run("tap RootObject/Script/ConfirmationWindow/Window/Buttons/YesButton");

				Assert.True(session.RunUntil(() => session.Run("show").Contains("ResultData/Level/After: 4"), 600));
				Assert.Equal(4, Player(4).Lv);
				Assert.Equal(7, Server().Materials.Single(m => m.Id == 4).Num);
				Assert.Equal(2 * 3, Player(4).MaterialPowerMap[1]);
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
				session.Run("frames 10");
				Assert.True(One<CmpUnitInfoWindow>().transform.Find("btn_class/evolution").gameObject.activeSelf);
				session.Run("tap RootObject/Script/unitScrollView_/UnitInfoWindow(Clone)/btn_class");
				Assert.True(session.RunUntil(() => Cards().Count == 2, 300));
				session.Run("frames 30");
				Tap(session, Cards().Single(c => c.Item.targetUnit_.master_.id_ == 5).gameObject);
				Assert.True(session.RunUntil(() => session.Run("show").Contains("titleLabel_: 位階上昇しますか？"), 300));
				session.Run("tap UI Root/EvolutionCheckWindow(Clone)/PositiveButton");

				Assert.True(session.RunUntil(() => session.Run("show").Contains("titleLabel_: 位階上昇しました"), 1200));
				OwnUnit unit = Player(10);
				Assert.Equal(5, unit.UnitId);
				Assert.Equal(1, unit.Lv);
				Assert.Equal(4000, Server().Money);
				Assert.Equal(700, Server().Food);
				session.Run("tap UI Root/EvolutionCompleteWindow(Clone)/CloseButton");
				Assert.True(session.RunUntil(() => One<CmpUnitEvolutionWindow>() == null && Application.loadedLevelName == "UnitListScene" && Items().Count == 10, 1200));
				Assert.Equal("剣豪", Item(10).label_.text);
			}
		}

		/// <summary>The dictionary lists every unit of the master data; those never owned (unit/history) show as "?".</summary>
		[Fact]
		public void DictionaryMarksTheUnitsEverOwned()
		{
			using (PlayerSession session = Open("UnitDictionaryScene"))
			{
				List<CmpUnitItem> items = Items();
				Assert.Equal(5, items.Count);
				Assert.Equal(new[] { "?", "剣士", "剣豪", "弓兵", "魔術師" }, items.Select(i => i.label_.text).OrderBy(t => t));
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
				Singleton<UserDataManager>.instance.Gold = 500;
				Blend(session);
				Assert.True(session.RunUntil(() => One<CmpUIGoldLackWindow>() != null, 600));
				session.Run("frames 30");
				string shown = session.Run("show");
				Assert.Contains("labelCostStoneNum_: ×1", shown);
				Assert.Contains("labelBuyButton_: 1000ゴルドに変換", shown);
				session.Run("tap CmpUIGoldLackWindow.ConnectBuyGold");
				Assert.True(session.RunUntil(() => Server().Money == 1500 && Singleton<UserDataManager>.instance.Gold == 1500, 600));
				Assert.Equal(9, Server().SstoneFree);
				session.Run("frames 30");

				session.Run("tap RootObject/Script/UnitMixConfirmWindow/Window/PositiveButton");
				Assert.True(session.RunUntil(() => Application.loadedLevelName == "GatshaResultScene", 1200));
				Assert.Equal(500, Server().Money);
			}
		}

		#endregion

		#region helpers

		/// <summary>The returning player, logged in, on the named unit scene once its list has loaded.</summary>
		static PlayerSession Open(string _scene)
		{
			PlayerSession session = PlayerSession.ReturningPlayer();
			session.Run("scene " + _scene);
			Assert.Equal(_scene, Application.loadedLevelName);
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
			return Server().Units.Single(u => u.Id == _id);
		}

		/// <summary>The live components of a type (Object.FindObjectsOfType).</summary>
		static IEnumerable<T> All<T>() where T : Object
		{
			return Object.FindObjectsOfType(typeof(T)).Cast<T>();
		}

		static T One<T>() where T : Object
		{
			return (T)Object.FindObjectOfType(typeof(T));
		}

		static bool Loading()
		{
			return Dialog.DialogManager.OpenDialogs().Any(d => d.Describe().Contains("LoadingDialog"));
		}

		static List<CmpUnitItem> Items()
		{
			return All<CmpUnitItem>().Where(i => i.gameObject.activeInHierarchy && i.data_ != null).ToList();
		}

		/// <summary>The list's item of the owned unit with this id.</summary>
		static CmpUnitItem Item(int _ownId)
		{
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
			if (Commands.FindByPath(path) == _obj)
			{
				_session.Run("tap " + path);
				return;
			}
			_obj.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			_obj.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			_obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			_session.Run("frames 1");
		}

		/// <summary>The two R+ units chosen for a blend and the blend confirmed.</summary>
		static void Blend(PlayerSession _session)
		{
			_session.Run("tap UI Root/UnitMixTop");
			Tap(_session, Item(8));
			Tap(_session, Item(9));
			_session.Run("tap CmpUnitMixSceneMain.TapSelectEnd");
			Assert.Contains("label_Gold_: 1000", _session.Run("show"));
			_session.Run("tap CmpUnitMixSceneMain.TapMix");
			_session.Run("frames 30");
			_session.Run("tap RootObject/Script/UnitMixConfirmWindow/Window/PositiveButton");
		}

		#endregion
	}
}
