using System.Linq;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// Abilities: learning them by raising material power with materials (AbilityLearningScene) or equipment
	/// (AbilityLearningFitmentScene), and fusing them (AbilityFusionScene), reached from the ability menu's footer.
	/// </summary>
	[Collection("player")]
	public class AbilityTests
	{
		const string MaterialItem = "UI Root/MaterialScrollView/Grid/MaterialItem(Clone)";
		const string FitmentItem = "UI Root/MaterialScrollView/Grid/AbilityLearningFitmentItem(Clone)";
		const string Window = "UI Root/AbilityLearningWindow";
		const string PowerRow = Window + "/Window/PowerScrollView/Scroll View/Grid/MaterialPowerItem(Clone)";
		const string FusionList = "UI Root/AbilityScrollView/Scroll View/Grid/FusionAbilityItem(Clone)";
		const string UseWindow = "UI Root/FusionUseWindow(Clone)/Window";

		/// <summary>
		/// Three iron ores (力 5 each, 10 gold each) are consumed: 力 rises from 0 to 15, which crosses パワースラッシュ's
		/// threshold; the server takes the ores and the gold and names the ability, which the result window shows until touched.
		/// </summary>
		[Fact]
		public void ConvertingThreeMaterialsRaisesPowerAndLearnsAnAbility()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenFromFooter(session, "OnClick_Ability_Learning", "AbilityLearningScene", MaterialItem + "/name_: 鉄鉱石");
				ChooseAndCount(session, MaterialItem, 3);
				// The window previews before anything is sent: the cost is 3 ores × 10 gold = 30,
				// and 力 is 3 × 5 = 15.
				string chosen = session.Run("show");
				Assert.True(chosen.Contains(Window + "/label_cost_: 30"), chosen);
				Assert.Contains(PowerRow + "/label_numMaterial_: 15", chosen);

				session.Run("tap " + Window + "/Window/LearningButton");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("【パワースラッシュ】のラーニング完了"), 6000), session.Run("show"));

				PlayerState player = Player.Game.Server.State.Player;
				// 12 ores held before, less the 3 consumed.
				Assert.Equal(9, player.Materials.Single(m => m.Id == 1).Num);
				Assert.Equal(15, player.MaterialPowers.Single(p => p.Id == 1).Num);
				Assert.Contains(player.Abilities, a => a.Id == 11);
				// Only the ability whose threshold was crossed is learned.
				Assert.DoesNotContain(player.Abilities, a => a.Id == 15);
				// 5000 − 30 = 4970.
				Assert.Equal(4970, player.Money);
				session.Run("frames 30");
				string shown = session.Run("show");
				Assert.Contains("UI Root/Gold/label_now: 4970", shown);
				Assert.Contains(MaterialItem + "/value_: 9", shown);
				Assert.Contains(PowerRow + "/label_numMaterial_: 15", shown);

				// a touch shows the rest of the result's text at once, the next closes it
				session.Run("touch UI Root/ResultWindow");
				session.Run("touch UI Root/ResultWindow");
				Assert.True(session.RunUntil(() => !Commands.FindByPath("UI Root/ResultWindow").activeSelf, 3000));
			}
		}

		/// <summary>
		/// The server finds too little gold (it was spent since the scene showed 5000): it refuses with 7013, nothing is
		/// converted, the consume window closes and the gold-lack window opens.
		/// </summary>
		[Fact]
		public void ServerRefusingForGoldOpensTheGoldLackWindow()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenFromFooter(session, "OnClick_Ability_Learning", "AbilityLearningScene", MaterialItem + "/name_: 鉄鉱石");
				PlayerState player = Player.Game.Server.State.Player;
				// The gold is cut after the scene has shown 5000, so the device's own check still
				// passes and only the server refuses.
				player.Money = 10;
				ChooseAndCount(session, MaterialItem, 3);
				session.Run("tap " + Window + "/Window/LearningButton");

				Assert.True(session.RunUntil(() => GoldLackWindowShown(), 6000), session.Run("show"));
				Assert.True(session.Run("show").Contains("ゴルドが不足していますが"), session.Run("show"));
				// Still 12: a refused conversion takes no ores.
				Assert.Equal(12, player.Materials.Single(m => m.Id == 1).Num);
				Assert.DoesNotContain(player.MaterialPowers, p => p.Id == 1 && p.Num > 0);
				Assert.DoesNotContain(player.Abilities, a => a.Id == 11);
				// The server's refusal takes no gold either.
				Assert.Equal(10, player.Money);
				session.Run("frames 30");
				// The consume window closes once the refusal is handled.
				Assert.False(Commands.FindByPath(Window).activeSelf);
			}
		}

		/// <summary>
		/// With less gold than the cost the window's own check opens the gold-lack window without asking the server;
		/// changing one spirit stone into gold there (buy/gold) brings the gold to 1020.
		/// </summary>
		[Fact]
		public void TooLittleGoldOnTheDeviceIsMadeUpWithSpiritStones()
		{
			// The gold is set before login, so the device also knows it has 20, less than the cost
			// of 30.
			using (PlayerSession session = ReturningPlayerWithMoney(20))
			{
				OpenFromFooter(session, "OnClick_Ability_Learning", "AbilityLearningScene", MaterialItem + "/name_: 鉄鉱石");
				ChooseAndCount(session, MaterialItem, 3);
				session.Run("tap " + Window + "/Window/LearningButton");
				Assert.True(session.RunUntil(() => GoldLackWindowShown(), 600), session.Run("show"));
				string shown = session.Run("show");
				Assert.Contains("精霊石を1000ゴルドに変換しますか？", shown);
				Assert.Contains("labelCostStoneNum_: ×1", shown);
				PlayerState player = Player.Game.Server.State.Player;
				// Still 20, so the server was never asked.
				Assert.Equal(20, player.Money);

				session.Run("frames 30");
				session.Run("tap CmpUIGoldLackWindow.OnClickBuyButton");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("ゴルドへの変換完了"), 600), session.Run("show"));
				// 20 + 1000 for one stone = 1020.
				Assert.Equal(1020, player.Money);
				// One free spirit stone spent, leaving 9.
				Assert.Equal(9, player.SstoneFree);
				// The conversion itself was never done: all 12 ores remain.
				Assert.Equal(12, player.Materials.Single(m => m.Id == 1).Num);
				session.Run("frames 60");
				Assert.Contains("UI Root/Gold/label_now: 1020", session.Run("show"));
			}
		}

		/// <summary>
		/// The ability learning opened from the footer, and its change button tapped: the equipment list (AbilityLearningFitmentScene)
		/// shown with its magic-gear shard.
		/// </summary>
		static void OpenEquipmentLearning(PlayerSession _session)
		{
			OpenFromFooter(_session, "OnClick_Ability_Learning", "AbilityLearningScene", MaterialItem + "/name_: 鉄鉱石");
			_session.Run("tap UI Root/AbilityLearningPanel/Button/ChangeButton");
			Assert.True(_session.RunUntilScene("AbilityLearningFitmentScene", 1200));
			// The list fills after the scene loads, so the test waits for the shard's row rather
			// than the scene alone.
			Assert.True(_session.RunUntil(() => _session.Run("show").Contains(FitmentItem + "/name_: 魔装の欠片"), 600), _session.Run("show"));
			_session.Run("frames 10");
		}

		/// <summary>
		/// From the materials the change button leads to the equipment: one magic-gear shard (技 10, 50 gold) is consumed,
		/// 技 reaches クイックショット's threshold and it is learned; the change button leads back to the materials.
		/// </summary>
		[Fact]
		public void ConvertingAnEquipmentItemLearnsAnAbility()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenEquipmentLearning(session);
				// Two shards are held before converting.
				Assert.Contains(FitmentItem + "/value_: 2", session.Run("show"));
				ChooseAndCount(session, FitmentItem, 1);
				Assert.Contains(Window + "/label_text_: この装備品を消費しますか？", session.Run("show"));

				session.Run("tap " + Window + "/Window/LearningButton");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("【クイックショット】のラーニング完了"), 6000), session.Run("show"));
				PlayerState player = Player.Game.Server.State.Player;
				// 2 − 1 = 1.
				Assert.Equal(1, player.Fitments.Single(f => f.Id == 11).Num);
				// Power 3 is 技: one shard gives 10.
				Assert.Equal(10, player.MaterialPowers.Single(p => p.Id == 3).Num);
				Assert.Contains(player.Abilities, a => a.Id == 12);
				// 5000 − 50 = 4950.
				Assert.Equal(4950, player.Money);
				session.Run("frames 30");
				Assert.Contains(FitmentItem + "/value_: 1", session.Run("show"));

				session.Run("tap UI Root/AbilityLearningPanel/Button/ChangeButton");
				Assert.True(session.RunUntilScene("AbilityLearningScene", 1200));
			}
		}

		/// <summary>
		/// A press held on an equipment item opens its info window (CmpAbilityLearningFitmentItem's long tap); its lock
		/// button locks the item: the server holds the lock, and the item shows it once the window is closed.
		/// </summary>
		[Fact]
		public void HeldEquipmentItemOpensItsInfoAndItsLockButtonLocksIt()
		{
			const string Info = "UI Root/FitmentInfoWindow(Clone)/Window/";
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenEquipmentLearning(session);
				// held two and a half seconds: the window opens after one, its lock button takes taps a second after that
				Assert.Equal("", session.Run("hold " + FitmentItem + " 150"));
				Assert.Contains(Info + "Win_top/Name: 魔装の欠片", session.Run("show"));
				session.Run("tap " + Info + "Win_top/Lock");
				PlayerState player = Player.Game.Server.State.Player;
				// The sprite changes only after the server's answer arrives, so the test waits for
				// it.
				Assert.True(session.RunUntil(() => Commands.FindByPath(Info + "Win_top/Lock").GetComponent<UISprite>().spriteName == "lock_on", 600), session.Run("show"));
				// A Flag of 1 is the server's record of the lock.
				Assert.Equal(1, player.Fitments.Single(f => f.Id == 11).Flag);
				Assert.Equal("", session.Run("tap " + Info + "CloseButton"));
				session.Run("frames 60");
				// The item's lock mark shows only after the info window is closed.
				Assert.True(Commands.FindByPath(FitmentItem + "/objLock_").activeInHierarchy, session.Run("show"));
			}
		}

		/// <summary>
		/// ブレイズヒール is fused from ファイア and ヒール: the ingredients are used up, 300 gold and 200 food are paid, the
		/// result window shows it made from both, and it is the player's (the fusion list no longer offers it). With メテオ's
		/// ingredients learned and メテオ fused too, the list offers nothing and says so.
		/// </summary>
		[Fact]
		public void FusingAnAbilityAddsItToTheAbilityList()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenFromFooter(session, "OnClick_Ability_Fusion", "AbilityFusionScene", FusionList + "/label_name_: ブレイズヒール");
				TapFusionItem(session, "ブレイズヒール");
				string use = session.Run("show");
				Assert.Contains(UseWindow + "/Cost/GoldValue: 300", use);
				Assert.Contains(UseWindow + "/Cost/FoodValue: 200", use);
				Assert.Contains(UseWindow + "/AbilityScrollBView/Scroll View/Grid/FusionAbilityItem(Clone)/label_name_: ファイア", use);

				// The use window's button only opens a confirmation window. The 30 frames let it
				// open before its own button is tapped.
				session.Run("tap " + UseWindow + "/FusionButton");
				session.Run("frames 30");
				session.Run("tap UI Root/FusionConfimationWindow(Clone)/Window/FusionButton");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("UI Root/FusionResultWindow/Window/ResultItem/label_name_: ブレイズヒール"), 600), session.Run("show"));

				PlayerState player = Player.Game.Server.State.Player;
				// The fused ability is held and not lost.
				Assert.Contains(player.Abilities, a => a.Id == 13 && a.Lost == 0);
				// The ingredients (ids 1 and 2) stay in the list, marked Lost, rather than being
				// removed.
				Assert.All(player.Abilities.Where(a => a.Id == 1 || a.Id == 2), a => Assert.Equal(1, a.Lost));
				// 5000 − 300 = 4700.
				Assert.Equal(4700, player.Money);
				// 600 is left after the 200 food paid.
				Assert.Equal(600, player.Food);
				string shown = session.Run("show");
				Assert.Contains("UI Root/FusionResultWindow/Window/Grid/CreateItem/Name: ヒール", shown);
				Assert.DoesNotContain(FusionList + "/label_name_: ブレイズヒール", shown);
				Assert.Contains(FusionList + "/label_name_: メテオ", shown);
				Assert.Contains("UI Root/Gold/label_now: 4700", shown);
				Assert.Contains("UI Root/Food/label_now: 600", shown);

				// パワースラッシュ (力 15) and フレイム (魔 20) learned from materials, メテオ fused from them: no fusion is left
				session.Run("tap CmpAbilityFusionResultWindow.TapCloseResultWindow");
				OpenFromFooter(session, "OnClick_Ability_Learning", "AbilityLearningScene", MaterialItem + "/name_: 鉄鉱石");
				// 3 ores bring 力 to 15, as in the first test.
				Learn(session, MaterialItem, 3, "パワースラッシュ");
				// 4 of this material bring 魔 to 20, フレイム's threshold.
				Learn(session, MaterialItem + "#1", 4, "フレイム");
				OpenFromFooter(session, "OnClick_Ability_Fusion", "AbilityFusionScene", FusionList + "/label_name_: メテオ");
				TapFusionItem(session, "メテオ");
				session.Run("tap " + UseWindow + "/FusionButton");
				session.Run("frames 30");
				session.Run("tap UI Root/FusionConfimationWindow(Clone)/Window/FusionButton");
				Assert.True(session.RunUntil(() => session.Run("show").Contains("UI Root/FusionResultWindow/Window/ResultItem/label_name_: メテオ"), 600), session.Run("show"));
				Assert.Contains(player.Abilities, a => a.Id == 14 && a.Lost == 0);
				shown = session.Run("show");
				// With nothing left to fuse, the list is empty and the none label shows.
				Assert.Contains("UI Root/NoneLabel: 合成できるアビリティがありません", shown);
				Assert.DoesNotContain(FusionList + "/", shown);
			}
		}

		/// <summary>
		/// メテオ needs フレイム and パワースラッシュ, which the player lacks: its window says so and its fusion button is
		/// switched off, so tapping it opens nothing and the server is not asked.
		/// </summary>
		[Fact]
		public void FusingWithoutTheIngredientsIsNotOffered()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				OpenFromFooter(session, "OnClick_Ability_Fusion", "AbilityFusionScene", FusionList + "/label_name_: メテオ");
				TapFusionItem(session, "メテオ");
				Assert.Contains(UseWindow + "/Error: 未獲得のアビリティがあるため、合成できません", session.Run("show"));
				// The grey sprite marks the button as switched off.
				Assert.Equal("button_gray", Commands.FindByPath(UseWindow + "/FusionButton").GetComponent<UISprite>().spriteName);

				session.Run("tap " + UseWindow + "/FusionButton");
				session.Run("frames 30");
				// The tap on the grey button opened no confirmation window.
				Assert.Null(Commands.FindByPath("UI Root/FusionConfimationWindow(Clone)"));
				PlayerState player = Player.Game.Server.State.Player;
				Assert.DoesNotContain(player.Abilities, a => a.Id == 14);
				// The gold is untouched, so the server made no fusion.
				Assert.Equal(5000, player.Money);
			}
		}

		/// <summary>
		/// The ability scenes carry the common footer: after the base (FacilityScene) has set the facilities' times, the ability
		/// menu's footer shows the base's "New" mark and leads on to the fusion and back home.
		/// </summary>
		[Fact]
		public void AbilityFooterLeadsOnAfterTheBase()
		{
			using (PlayerSession session = PlayerSession.ReturningPlayer())
			{
				session.Run("frames 60");
				session.Run("tap UI Root/Footer/child_base_");
				Assert.True(session.RunUntilScene("FacilityScene", 600));
				// These frames give the base scene time to set the facilities' times, which the
				// "New" mark depends on.
				session.Run("frames 120");
				OpenFromFooter(session, "OnClick_Ability_Fusion", "AbilityFusionScene", FusionList + "/label_name_: メテオ");
				Assert.True(Commands.FindByPath("UI Root/Footer/child_base_/New").activeSelf);
				session.Run("tap UI Root/Footer/child_home_");
				Assert.True(session.RunUntilScene("HomeScene", 600));
			}
		}

		/// <summary>
		/// The ability menu (AbilityTopScene, the home footer's 術式; from an ability scene its footer's own button takes no tap),
		/// then the footer's entry to an ability scene (its formation folder's button that calls _handler), until its list shows _shown.
		/// </summary>
		static void OpenFromFooter(PlayerSession _session, string _handler, string _scene, string _shown)
		{
			_session.Run("frames 60");
			// Inside an ability scene the footer's ability button takes no tap, so the menu is
			// opened only from outside one.
			if (!Application.loadedLevelName.StartsWith("Ability"))
			{
				_session.Run("tap UI Root/Footer/child_ability_");
				Assert.True(_session.RunUntilScene("AbilityTopScene", 600));
			}
			_session.Run("frames 10");
			_session.Run("tap UI Root/Footer/child_Formation_");
			// The child is named from the handler, e.g. "OnClick_Ability_Learning" gives
			// "ability_learning".
			_session.Run("tap UI Root/Footer/child_Formation_/" + _handler.Substring("OnClick_".Length).ToLower());
			Assert.True(_session.RunUntilScene(_scene, 1200));
			Assert.True(_session.RunUntil(() => _session.Run("show").Contains(_shown), 600), _session.Run("show"));
			_session.Run("frames 10");
		}

		/// <summary>Taps the item at the path, decides, and once the consume window is open on it counts up _count with the plus button.</summary>
		static void ChooseAndCount(PlayerSession _session, string _item, int _count)
		{
			// The name is read before the tap, so the wait below can tell the window is showing
			// this item and not an earlier one.
			string name = Commands.FindByPath(_item).transform.Find("name_").GetComponent<UILabel>().text;
			_session.Run("tap " + _item);
			_session.Run("tap UI Root/AbilityLearningPanel/Button/GoUnitStrengthenButton");
			CmpAbilityLearningWindow window = Commands.FindByPath(Window).GetComponent<CmpAbilityLearningWindow>();
			// The window must be active, settled in View and showing this item before the plus
			// button is tapped.
			Assert.True(_session.RunUntil(() => window.gameObject.activeInHierarchy && window.state_ == CmpUIWindow.State.View && window.label_itemName_.text == name, 600), _session.Run("show"));
			for (int i = 0; i < _count; i++)
			{
				// Each tap adds one to the count, e.g. 3 taps on ores give the cost of 30 seen
				// above.
				_session.Run("tap " + Window + "/Window/Plus");
			}
			_session.Run("frames 10");
		}

		/// <summary>The material at the path, _count of it, consumed for the ability named; its result window read and closed.</summary>
		static void Learn(PlayerSession _session, string _item, int _count, string _ability)
		{
			ChooseAndCount(_session, _item, _count);
			_session.Run("tap " + Window + "/Window/LearningButton");
			Assert.True(_session.RunUntil(() => _session.Run("show").Contains("【" + _ability + "】のラーニング完了"), 6000), _session.Run("show"));
			_session.Run("frames 30");
			// As in the first test, the first touch shows the rest of the text and the second
			// closes the window.
			_session.Run("touch UI Root/ResultWindow");
			_session.Run("touch UI Root/ResultWindow");
			Assert.True(_session.RunUntil(() => !Commands.FindByPath("UI Root/ResultWindow").activeSelf, 3000));
		}

		/// <summary>A tap on the fusion list's item of that ability, then its window.</summary>
		static void TapFusionItem(PlayerSession _session, string _name)
		{
			// The item is found by its label, as every row of the list shares one path.
			CmpAbilityFusionItem item = EnginePlayer.AllObjects().Select(o => o.GetComponent<CmpAbilityFusionItem>())
				.First(i => i != null && i.transform.parent.name == "Grid" && i.label_name_.text == _name);
			// a touch pressed and released in place, as the tap command gives one (the list's items share one path)
			item.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			item.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			item.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			// The use window exists only once the item's click has been handled.
			Assert.True(_session.RunUntil(() => Commands.FindByPath(UseWindow) != null, 600));
			_session.Run("frames 30");
		}

		static bool GoldLackWindowShown()
		{
			CmpUIGoldLackWindow window = Commands.FindComponent("CmpUIGoldLackWindow") as CmpUIGoldLackWindow;
			// An active window in View that is not yet at position zero does not count as shown.
			return window != null && window.gameObject.activeInHierarchy && window.state_ == CmpUIWindow.State.View && window.transform.localPosition == Vector3.zero;
		}

		/// <summary>The seeded returning player, with this much gold on the server when it logs in, logged in through the title.</summary>
		static PlayerSession ReturningPlayerWithMoney(int _money)
		{
			// The gold is set on the server before login, so the device starts out showing it too.
			return PlayerSession.ReturningPlayer(p => p.Money = _money);
		}
	}
}
