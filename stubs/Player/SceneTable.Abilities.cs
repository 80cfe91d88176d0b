// Stand-in for the ability scenes' files (AbilityTopScene, AbilityLearningScene, AbilityLearningFitmentScene,
// AbilityFusionScene) and the windows they open: what their code looks up that the files would hold — objects
// found by name or path, the scene main's components on "RootObject/Script", the item templates and the button wiring.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesAbilities(Dictionary<string, Action> _scenes)
		{
			_scenes["AbilityTopScene"] = AbilityTopScene;
			_scenes["AbilityLearningScene"] = () => AbilityLearningScene(false);
			_scenes["AbilityLearningFitmentScene"] = () => AbilityLearningScene(true);
			_scenes["AbilityFusionScene"] = AbilityFusionScene;
		}

		#region scenes

		/// <summary>
		/// AbilityTopScene (術式): no class of its own; the UI Root and the footer, whose handlers lead to the
		/// ability scenes (OnClick_Ability_Learning, OnClick_Ability_Fusion, OnClick_Ability_Formation).
		/// </summary>
		static void AbilityTopScene()
		{
			AbilityUiRoot();
		}

		/// <summary>
		/// AbilityLearningScene / AbilityLearningFitmentScene: no class of their own. CmpAbilityLearningBaseSceneMain
		/// on "RootObject/Script" with CmpAbilityLearningSceneMain and its material tap handler (materials), or
		/// CmpAbilityLearningFitmentSceneMain and its fitment tap handler (equipment). Under the UI Root: the item list
		/// (a scroll view with its grid), the gold bar, the "nothing to show" text, the consume window, the panel
		/// that blocks touches while the bars fill, and the buttons "AbilityLearningPanel/Button/…" (decide, change
		/// between materials and equipment, back).
		/// </summary>
		static void AbilityLearningScene(bool _fitment)
		{
			GameObject root = AbilityUiRoot();
			UIScrollView scroll = Child<UIScrollView>(root, "MaterialScrollView");
			Child<UIGrid>(scroll.gameObject, "Grid");
			Child<UIDragScrollView>(scroll.gameObject, "draggable");
			CmpHomeStatusBar gold = AbilityStatusBar(root, "Gold");
			GameObject none = Child<UILabel>(root, "NoneLabel").gameObject;
			none.GetComponent<UILabel>().text = _fitment ? "消費できる魔装がありません" : "消費できる素材がありません";
			none.SetActive(false);
			CmpAbilityLearningWindow window = Child<CmpAbilityLearningWindow>(root, "AbilityLearningWindow");
			window.gameObject.SetActive(false);
			GameObject notTouch = Child<UIPanel>(root, "NotTouchPanel").gameObject;
			notTouch.SetActive(false);

			GameObject script = AbilityScript();
			CmpAbilityLearningBaseSceneMain main = script.AddComponent<CmpAbilityLearningBaseSceneMain>();
			MonoBehaviour logic = _fitment ? (MonoBehaviour)script.AddComponent<CmpAbilityLearningFitmentSceneMain>() : script.AddComponent<CmpAbilityLearningSceneMain>();
			GameObject buttons = new GameObject("Button");
			buttons.transform.SetParent(Child<UIWidget>(root, "AbilityLearningPanel").transform, false);
			AbilityButton(buttons, "GoUnitStrengthenButton", logic, "TapSelectEnd");
			AbilityButton(buttons, "ChangeButton", logic, "TapChangeButton");
			AbilityButton(buttons, "BackButton", logic, "TapBackButton");
			main.cmpGoldBar_ = gold;
			main.objScrollView_ = scroll.gameObject;
			main.objNull_ = none;
			main.objExeWindow_ = window;
			main.notTouchPanel_ = notTouch;
			if (_fitment)
			{
				script.AddComponent<CmpAbilityLearningFitmentTap>();
				main.preItem_ = EnginePlayer.MakePrefab("AbilityLearningFitmentItem", go => AbilityTappable(go.AddComponent<CmpAbilityLearningFitmentItem>(), "OnTouchDown", "OnTouchUp"));
			}
			else
			{
				((CmpAbilityLearningSceneMain)logic).cmpFooter_ = root.transform.Find("Footer").GetComponent<CmpFooterMenu>();
				script.AddComponent<CmpAbilityLearningMaterialTap>();
				main.preItem_ = EnginePlayer.MakePrefab("MaterialItem", go =>
				{
					// its frame sprite shows the selection (CmpAbilityLearningSceneMain.SetSelectMaterial)
					go.AddComponent<UISprite>();
					AbilityTappable(go.AddComponent<CmpMaterialItem>(), "OnTouchDown", "OnTouchUp");
				});
			}
		}

		/// <summary>
		/// AbilityFusionScene: CmpAbilityFusionSceneMain on "RootObject/Script"; under the UI Root the list
		/// "AbilityScrollView/Scroll View/Grid" (found by path), the gold and food bars, the "nothing to fuse" text and
		/// the result window.
		/// </summary>
		static void AbilityFusionScene()
		{
			GameObject root = AbilityUiRoot();
			GameObject list = new GameObject("AbilityScrollView");
			list.transform.SetParent(root.transform, false);
			UIScrollView scroll = Child<UIScrollView>(list, "Scroll View");
			Child<UIGrid>(scroll.gameObject, "Grid");
			CmpHomeStatusBar gold = AbilityStatusBar(root, "Gold");
			CmpHomeStatusBar food = AbilityStatusBar(root, "Food");
			GameObject none = Child<UILabel>(root, "NoneLabel").gameObject;
			none.GetComponent<UILabel>().text = "合成できるアビリティがありません";
			none.SetActive(false);
			CmpAbilityFusionResultWindow result = Child<CmpAbilityFusionResultWindow>(root, "FusionResultWindow");
			result.gameObject.SetActive(false);

			CmpAbilityFusionSceneMain main = AbilityScript().AddComponent<CmpAbilityFusionSceneMain>();
			main.scrollView_ = scroll;
			main.cmpGoldBar_ = gold;
			main.cmpFoodBar_ = food;
			main.obj_none_ = none;
			main.cmpFusionResultWindow_ = result;
			main.preAbilityItem_ = PrefabTable.Get("Prefabs/AbilityCustom/FusionAbilityItem");
		}

		#endregion

		#region parts of the ability windows and items

		/// <summary>
		/// The consume window: under its frame the power list ("PowerScrollView/Scroll View/Grid"), the close and
		/// "no" buttons, the consume button (sprite, collider, button and its "Label"), the plus and minus buttons
		/// (TapButton, on press, tells them apart by the names "Plus" and "Minus"; ReleaseButton on release), the
		/// power item template and the learning result window.
		/// </summary>
		static void PartsAbilityLearningWindow(Component _cmp)
		{
			CmpAbilityLearningWindow window = _cmp as CmpAbilityLearningWindow;
			if (window == null || window.windowUISprite_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			UIScrollView powers = Child<UIScrollView>(Child<UIWidget>(frame, "PowerScrollView").gameObject, "Scroll View");
			Child<UIGrid>(powers.gameObject, "Grid");
			AbilityButton(frame, "CloseButton", window, "TapNoButton");
			AbilityButton(frame, "NegativeButton", window, "TapNoButton");
			window.sprite_learningButton_ = AbilityButton(frame, "LearningButton", window, "TapYesButton").GetComponent<UISprite>();
			Child<UILabel>(window.sprite_learningButton_.gameObject, "Label");
			window.plus_ = AbilityButton(frame, "Plus", null, null).gameObject;
			window.minus_ = AbilityButton(frame, "Minus", null, null).gameObject;
			foreach (GameObject pm in new[] { window.plus_, window.minus_ })
			{
				// pressed: counts one (and goes on counting while held); released: stops
				UIEventTrigger trigger = pm.AddComponent<UIEventTrigger>();
				EventDelegate press = new EventDelegate(window, "TapButton");
				press.parameters[0].obj = pm;
				trigger.onPress.Add(press);
				trigger.onRelease.Add(new EventDelegate(window, "ReleaseButton"));
			}
			window.preMyMaterialItem_ = EnginePlayer.MakePrefab("MaterialPowerItem", go => go.AddComponent<CmpMaterialPowerItem>());
			// beside the window, not in it: the result stays up when the window closes (its material used up)
			GameObject resultParent = window.transform.parent != null ? window.transform.parent.gameObject : window.gameObject;
			window.objResultWindow_ = Child<CmpAbilityLearningResultWindow>(resultParent, "ResultWindow");
			window.objResultWindow_.gameObject.SetActive(false);
		}

		/// <summary>A material power row: its "Name" label, its bars (420 wide, as CmpMaterialPowerItem draws them) and the info button.</summary>
		static void PartsMaterialPowerItem(Component _cmp)
		{
			CmpMaterialPowerItem item = _cmp as CmpMaterialPowerItem;
			if (item == null || item.collider_infoButton_ != null)
			{
				return;
			}
			Child<UILabel>(item.gameObject, "Name");
			item.sp_barRed_ = Child<UISprite>(item.gameObject, "BarRed");
			item.sp_barBlue_ = Child<UISprite>(item.gameObject, "BarBlue");
			item.collider_infoButton_ = AbilityButton(item.gameObject, "InfoButton", item, "TapInfoButton").GetComponent<BoxCollider>();
		}

		/// <summary>The learning result: its gauge is a template (instantiated when it opens) with its top and bottom halves.</summary>
		static void PartsAbilityLearningResultWindow(Component _cmp)
		{
			CmpAbilityLearningResultWindow result = _cmp as CmpAbilityLearningResultWindow;
			if (result == null || result.gauge_ != null)
			{
				return;
			}
			result.gauge_ = EnginePlayer.MakePrefab("Gauge", go =>
			{
				Child<UISprite>(go, "GaugeTop");
				Child<UISprite>(go, "GaugeBottom");
				go.AddComponent<CmpGaugeManager>();
			});
		}

		/// <summary>An equipment item of the learning list: its selection frame is found by the name "Select".</summary>
		static void PartsAbilityLearningFitmentItem(Component _cmp)
		{
			CmpAbilityLearningFitmentItem item = _cmp as CmpAbilityLearningFitmentItem;
			if (item != null && item.objSelect_ == null)
			{
				item.objSelect_ = new GameObject("Select");
				item.objSelect_.transform.SetParent(item.transform, false);
			}
		}

		/// <summary>
		/// The fusion window of one ability: under its frame the ability ("TopFrame/FusionAbilityItem"), its costs
		/// ("Cost/GoldValue", "Cost/FoodValue"), the "Error" text, the ingredient list ("AbilityScrollBView/Scroll View/Grid"),
		/// the fusion button (its sprite and collider) and the close button.
		/// </summary>
		static void PartsAbilityFusionUseWindow(Component _cmp)
		{
			CmpAbilityFusionUseWindow window = _cmp as CmpAbilityFusionUseWindow;
			if (window == null || window.windowUISprite_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			Child<CmpAbilityFusionItem>(Child<UIWidget>(frame, "TopFrame").gameObject, "FusionAbilityItem");
			AbilityFusionCostAndList(frame);
			Child<UILabel>(frame, "Error");
			UIButton fusion = AbilityButton(frame, "FusionButton", window, "TapFusion");
			window.sprite_Button_ = fusion.GetComponent<UISprite>();
			window.collider_Button_ = fusion.GetComponent<BoxCollider>();
			AbilityButton(frame, "CloseButton", window, "TapClose");
		}

		/// <summary>The fusion confirmation: costs, the ingredient list, the fusion and close buttons.</summary>
		static void PartsAbilityFusionConfimationWindow(Component _cmp)
		{
			CmpAbilityFusionConfimationWindow window = _cmp as CmpAbilityFusionConfimationWindow;
			if (window == null || window.windowUISprite_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			AbilityFusionCostAndList(frame);
			AbilityButton(frame, "FusionButton", window, "TapFusion");
			AbilityButton(frame, "CloseButton", window, "TapClose");
		}

		/// <summary>The fusion result: the made ability, the list of what went into it (rows "Att", "Att/Icon", "Name", "Plus") and the close button.</summary>
		static void PartsAbilityFusionResultWindow(Component _cmp)
		{
			CmpAbilityFusionResultWindow window = _cmp as CmpAbilityFusionResultWindow;
			if (window == null || window.windowUISprite_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			window.resultItem_ = Child<CmpAbilityFusionItem>(frame, "ResultItem");
			window.parentGrid_ = Child<UIGrid>(frame, "Grid");
			window.preListItem_ = EnginePlayer.MakePrefab("FusionListItem", go =>
			{
				Child<UI2DSprite>(Child<UISprite>(go, "Att").gameObject, "Icon");
				Child<UILabel>(go, "Name");
				Child<UISprite>(go, "Plus");
			});
			AbilityButton(frame, "CloseButton", window, "TapCloseResultWindow");
		}

		/// <summary>
		/// The material power info window (a power row's info button): under its frame the power's name
		/// ("NameFrame/Name"), its bar ("BarBase/Max", "BarBase/Value", "BarBase/Bar"), the abilities of that power
		/// ("AbilityScroll/Scroll View/Grid") and the items that raise it ("MaterialScroll/Scroll View/Grid"), their
		/// templates and the close button.
		/// </summary>
		static void PartsMaterialPowerInfoWindow(Component _cmp)
		{
			CmpMaterialPowerInfoWindow window = _cmp as CmpMaterialPowerInfoWindow;
			if (window == null || window.windowUISprite_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			Child<UILabel>(Child<UIWidget>(frame, "NameFrame").gameObject, "Name");
			GameObject bar = Child<UIWidget>(frame, "BarBase").gameObject;
			Child<UILabel>(bar, "Max");
			Child<UILabel>(bar, "Value");
			Child<UI2DSprite>(bar, "Bar");
			foreach (string list in new[] { "AbilityScroll", "MaterialScroll" })
			{
				UIScrollView scroll = Child<UIScrollView>(Child<UIWidget>(frame, list).gameObject, "Scroll View");
				Child<UIGrid>(scroll.gameObject, "Grid");
			}
			window.preMaterialPowerItem_ = EnginePlayer.MakePrefab("MaterialItem", go => AbilityTappable(go.AddComponent<CmpMaterialItem>(), "OnTouchDown", "OnTouchUp"));
			window.preAbilityStateItem_ = EnginePlayer.MakePrefab("AbilityStateItem", go =>
			{
				Child<UI2DSprite>(Child<UISprite>(go, "IconBack").gameObject, "Icon");
				Child<UILabel>(go, "Name");
				GameObject state = Child<UIWidget>(go, "BarBase").gameObject;
				Child<UILabel>(state, "Label");
				Child<UILabel>(state, "Max");
				Child<UILabel>(state, "Value");
				Child<UISprite>(state, "Bar");
				go.AddComponent<CmpAbilityStateItem>();
			});
			AbilityButton(frame, "CloseButton", window, "TapClose");
		}

		/// <summary>A gold or food bar as CmpHomeStatusBar reads it: "label_now", "label_max" and its "Bar".</summary>
		static void PartsAbilitiesStatusBar(Component _cmp)
		{
			CmpHomeStatusBar bar = _cmp as CmpHomeStatusBar;
			if (bar == null || bar.transform.Find("label_now") != null)
			{
				return;
			}
			Child<UILabel>(bar.gameObject, "label_now");
			Child<UILabel>(bar.gameObject, "label_max");
			Child<UISprite>(bar.gameObject, "Bar").width = 300;
		}

		#endregion

		#region helpers

		/// <summary>The UI Root of an ability scene with its camera and the common footer (術式 selected).</summary>
		static GameObject AbilityUiRoot()
		{
			GameObject root = UiRoot();
			Child<UICamera>(root, "Camera").gameObject.AddComponent<Camera>();
			Footer(root, CmpFooterMenu.STATUS.ABILITY);
			return root;
		}

		/// <summary>"RootObject/Script": where the scene's main scripts are found by path.</summary>
		static GameObject AbilityScript()
		{
			GameObject rootObject = new GameObject("RootObject");
			GameObject script = new GameObject("Script");
			script.transform.SetParent(rootObject.transform, false);
			return script;
		}

		static CmpHomeStatusBar AbilityStatusBar(GameObject _parent, string _name)
		{
			return Child<CmpHomeStatusBar>(_parent, _name);
		}

		/// <summary>A button (sprite, collider, UIButton) whose click calls the target's method.</summary>
		static UIButton AbilityButton(GameObject _parent, string _name, MonoBehaviour _target, string _method)
		{
			GameObject obj = Child<UISprite>(_parent, _name).gameObject;
			obj.AddComponent<BoxCollider>();
			UIButton button = obj.AddComponent<UIButton>();
			if (_target != null)
			{
				button.onClick.Add(new EventDelegate(_target, _method));
			}
			return button;
		}

		/// <summary>An item whose event trigger hands its touches to it: the press handler, the release handler.</summary>
		static void AbilityTappable(MonoBehaviour _item, string _press, string _release)
		{
			if (_item.GetComponent<BoxCollider>() == null)
			{
				_item.gameObject.AddComponent<BoxCollider>();
			}
			UIEventTrigger trigger = _item.gameObject.AddComponent<UIEventTrigger>();
			trigger.onPress.Add(new EventDelegate(_item, _press));
			trigger.onRelease.Add(new EventDelegate(_item, _release));
		}

		/// <summary>"Cost/GoldValue", "Cost/FoodValue" and "AbilityScrollBView/Scroll View/Grid" under a fusion window's frame.</summary>
		static void AbilityFusionCostAndList(GameObject _frame)
		{
			GameObject cost = Child<UIWidget>(_frame, "Cost").gameObject;
			Child<UILabel>(cost, "GoldValue");
			Child<UILabel>(cost, "FoodValue");
			UIScrollView scroll = Child<UIScrollView>(Child<UIWidget>(_frame, "AbilityScrollBView").gameObject, "Scroll View");
			Child<UIGrid>(scroll.gameObject, "Grid");
		}

		#endregion
	}
}
