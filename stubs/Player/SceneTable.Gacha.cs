// Stand-in for the Unity player's scene files of the gacha: GatshaScene (CmpGatshaSceneMain on
// "RootObject/Script", as CmpGatshaConfirmationWindow and the shop find it) and GatshaResultScene
// (CmpGatshaResultSceneMain, its result window and effect). Only what their code looks up by name,
// the arrays it indexes, the buttons' wiring, and the gacha item the scene instantiates.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesGacha(Dictionary<string, Action> _scenes)
		{
			_scenes["GatshaScene"] = GatshaScene;
			_scenes["GatshaResultScene"] = GatshaResultScene;
		}

		#region GatshaScene

		/// <summary>
		/// GatshaScene: the top tabs Normal / Rare / Limit (objTopTabs_, indexed by the scene's TopTab and found by
		/// name), the main window's banner scroll ("Scroll View/Grid" centred on a child, "Panel/draggable"), the
		/// arrows, the friend-point notification on the tab bar, the footer, and the gacha item it fills the grid with.
		/// </summary>
		static void GatshaScene()
		{
			GameObject root = UiRoot();
			Footer(root, CmpFooterMenu.STATUS.GACHA);

			GameObject mainWindow = GachaNode(root, "MainWindow");
			UIScrollView scroll = Child<UIScrollView>(mainWindow, "Scroll View");
			UIGrid grid = Child<UIGrid>(scroll.gameObject, "Grid");
			grid.gameObject.AddComponent<UICenterOnChild>();
			GachaNode(mainWindow, "Panel/draggable").AddComponent<UIDragScrollView>();

			CmpHuntingPartyArrow arrow = Child<CmpHuntingPartyArrow>(mainWindow, "Arrow");
			arrow.rightArrow_ = GachaButton(arrow.gameObject, "Right", arrow, "Touch_RightArrow");
			arrow.leftArrow_ = GachaButton(arrow.gameObject, "Left", arrow, "Touch_LeftArrow");

			GameObject topTab = GachaNode(root, "TopTab");
			UISprite badge = Child<UISprite>(topTab, "Notification");
			CmpPresentBoxTopTabNotification notification = badge.gameObject.AddComponent<CmpPresentBoxTopTabNotification>();
			notification.sprite_tab_ = badge;
			notification.label_value = Child<UILabel>(badge.gameObject, "Value");

			GameObject script = GachaNode(new GameObject("RootObject"), "Script");
			CmpGatshaSceneMain main = script.AddComponent<CmpGatshaSceneMain>();
			main.objMainWindow_ = mainWindow;
			main.objTopTab_ = topTab;
			main.cmpScrollArrow_ = arrow;
			string[] tabs = { "Normal", "Rare", "Limit" };
			main.objTopTabs_ = new GameObject[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				main.objTopTabs_[i] = GachaButton(topTab, tabs[i], main, "TapTopTab");
			}
			main.objTutorial_ = GachaNode(root, "Tutorial");
			main.objTutorial_.SetActive(false);
			main.preGatshaItem_ = EnginePlayer.MakePrefab("GatshaItem", GatshaItem);
		}

		/// <summary>
		/// The gacha item (CmpGatshaItem): name, text and period labels, the banner, the point frame and the play
		/// buttons ("Stone/One", "Stone/Multiple", "Friend/Multiple" with their sale, balloon and number parts), the
		/// detail / legal-notice buttons ("Datail", "Other/SPCMCode", "Other/Settlement") and the shop button.
		/// </summary>
		static void GatshaItem(GameObject _go)
		{
			CmpGatshaItem item = _go.AddComponent<CmpGatshaItem>();
			item.textScrollView_ = Child<UIScrollView>(_go, "TextScrollView");
			GachaNode(item.textScrollView_.gameObject, "Panel/draggable").AddComponent<BoxCollider>();
			item.label_gathaText_ = Child<UILabel>(item.textScrollView_.gameObject, "Text");

			item.objPointFrame_ = GachaNode(_go, "PointFrame");
			Child<UILabel>(GachaNode(item.objPointFrame_, "Stone"), "Value");
			Child<UILabel>(GachaNode(item.objPointFrame_, "Friend"), "Value");

			item.objPlayButton_ = GachaNode(_go, "PlayButton");
			foreach (string name in new[] { "One", "Multiple" })
			{
				GameObject button = GachaPlayButton(GachaNode(item.objPlayButton_, "Stone"), name, item);
				Child<UILabel>(button, "Value");
				GachaNode(button, "Sale");
				GachaNode(button, "Ballon");
				if (name == "One")
				{
					GachaNode(button, "Line");
				}
				else
				{
					Child<UILabel>(GachaNode(button, "Ballon/Ballon"), "Value");
				}
			}
			GameObject friend = GachaPlayButton(GachaNode(item.objPlayButton_, "Friend"), "Multiple", item);
			GachaNode(friend, "First");
			GameObject noneFirst = GachaNode(friend, "NoneFirst");
			GachaNumber(noneFirst);
			Child<UILabel>(noneFirst, "Cost");

			item.objAllDatailButton_ = GachaNode(_go, "AllDatailButton");
			GachaButton(item.objAllDatailButton_, "Datail", item, "TapWebButton");
			GameObject other = GachaNode(item.objAllDatailButton_, "Other");
			GachaButton(other, "SPCMCode", item, "TapWebButton");
			GachaButton(other, "Settlement", item, "TapWebButton");
			GachaButton(_go, "ShopButton", item, "OpenShopWinodw");
		}

		/// <summary>A play button: its sprite (gacha_on / gacha_off), collider, number sprites, and TapConfirmationButton(itself).</summary>
		static GameObject GachaPlayButton(GameObject _parent, string _name, CmpGatshaItem _item)
		{
			GameObject button = GachaButton(_parent, _name, _item, "TapConfirmationButton");
			button.AddComponent<UISprite>();
			GachaNumber(button);
			return button;
		}

		/// <summary>"Number/Value1", "Number/Value2", "Number/Num": the count drawn, in number sprites.</summary>
		static void GachaNumber(GameObject _button)
		{
			GameObject number = GachaNode(_button, "Number");
			Child<UISprite>(number, "Value1");
			Child<UISprite>(number, "Value2");
			Child<UISprite>(number, "Num");
		}

		#endregion

		#region GatshaResultScene

		/// <summary>
		/// GatshaResultScene: CmpGatshaResultSceneMain on "RootObject/Script"; the result window ("Window/EndButton",
		/// the to-present-box button, a grid of ten result items, each revealed by its own tween) and the new-unit
		/// window it instantiates; the gacha effect.
		/// </summary>
		static void GatshaResultScene()
		{
			GameObject root = UiRoot();

			CmpGetUnitResultWindow window = Child<CmpGetUnitResultWindow>(root, "GetUnitResultWindow");
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			window.label_title_ = window.windowUISprite_.transform.FindChild("HeaderBg/HeaderTitle").GetComponent<UILabel>();
			GachaButton(frame, "EndButton", window, "TapEndButton");
			window.toPresentButton_ = GachaButton(frame, "PresentButton", window, "TapPresentButton");
			GachaButton(frame, "SkipArea", window, "TapSkip");
			window.grid_ = Child<UIGrid>(frame, "Grid");
			for (int i = 0; i < 10; i++)
			{
				UISprite background = Child<UISprite>(window.grid_.gameObject, "Item" + i);
				background.width = 120;
				background.height = 120;
				background.gameObject.AddComponent<CmpGetUnitResultItem>();
				TweenScale tween = background.gameObject.AddComponent<TweenScale>();
				tween.duration = 0.2f;
				background.gameObject.AddComponent<CmpUITweenControl>().uiTweener_ = tween;
			}
			window.preNewUnitItem_ = EnginePlayer.MakePrefab("GetNewUnit", GatshaNewUnit);

			GameObject script = GachaNode(new GameObject("RootObject"), "Script");
			CmpGatshaResultSceneMain main = script.AddComponent<CmpGatshaResultSceneMain>();
			main.resultWindow_ = window;
			window.cmpMain_ = main;
			main.gacha_ = Child<Gacha>(root, "Gacha");
			main.mixAnimation_ = Child<CmpUnitMixAnimationEnd>(root, "MixAnimation");
			main.mixAnimation_.gachaObject_ = main.gacha_;
		}

		/// <summary>
		/// The new-unit window (CmpGetNewUnit): its "NEW" mark is a 2D sprite, the rarity panels are seven sprites
		/// (N … LE), and a tap opens the unit's info window (the units' own prefab).
		/// </summary>
		static void GatshaNewUnit(GameObject _go)
		{
			_go.AddComponent<UIPanel>();
			CmpGetNewUnit unit = _go.AddComponent<CmpGetNewUnit>();
			unit.objNew_ = Child<UI2DSprite>(_go, "New").gameObject;
			unit.preUnitInfo_ = PrefabTable.Get(CmpUnitInfoWindow.prefabPath);
			unit.realityPanel_ = new Sprite[7];
			for (int i = 0; i < unit.realityPanel_.Length; i++)
			{
				unit.realityPanel_[i] = Resources.Load<Sprite>("Image/Gatsha/reality_" + i);
			}
		}

		#endregion

		#region helpers

		/// <summary>A plain object at a path ("A/B/C") under the parent, made where missing.</summary>
		static GameObject GachaNode(GameObject _parent, string _path)
		{
			GameObject current = _parent;
			foreach (string name in _path.Split('/'))
			{
				Transform found = current.transform.Find(name);
				if (found == null)
				{
					GameObject obj = new GameObject(name);
					obj.transform.SetParent(current.transform, false);
					found = obj.transform;
				}
				current = found.gameObject;
			}
			return current;
		}

		/// <summary>
		/// A button (collider + UIButton) whose click calls the handler a scene file would wire: _method on _target,
		/// given the button itself where the handler takes a GameObject.
		/// </summary>
		static GameObject GachaButton(GameObject _parent, string _name, MonoBehaviour _target, string _method)
		{
			GameObject obj = GachaNode(_parent, _name);
			obj.AddComponent<BoxCollider>();
			UIButton button = obj.AddComponent<UIButton>();
			EventDelegate click = new EventDelegate(_target, _method);
			foreach (EventDelegate.Parameter parameter in click.parameters)
			{
				if (parameter.expectedType == typeof(GameObject))
				{
					parameter.obj = obj;
				}
			}
			button.onClick.Add(click);
			return obj;
		}

		#endregion
	}
}
