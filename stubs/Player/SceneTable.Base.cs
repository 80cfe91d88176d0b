// Stand-in for the Unity player's scene files of the base: FacilityScene (CmpFacilitySceneMain) and
// SmithyScene (CmpSmithyScene), and what their windows' prefabs hold that their code looks up by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesBase(Dictionary<string, Action> _scenes)
		{
			_scenes["FacilityScene"] = FacilityScene;
			_scenes["SmithyScene"] = SmithyScene;
		}

		/// <summary>Prefab fields the code fills with the scene's own windows after instantiating (left None in the prefabs).</summary>
		static void EmptyBase(HashSet<string> _fields)
		{
			_fields.Add("CmpSelectMaterialItem.sellMaterialNumWindow_");
			_fields.Add("CmpSelectMaterialItem.scrapMaterialNumWindow_");
			_fields.Add("CmpSelectSellEquipItem.sellEquipNumWindow_");
		}

		#region helpers

		/// <summary>
		/// The controller of a scene on "RootObject/Script" (found so by the base's windows and the gold-lack and shop
		/// windows), beside its UI Root.
		/// </summary>
		static T ScriptRoot<T>(out GameObject _uiRoot) where T : Component
		{
			_uiRoot = UiRoot();
			GameObject root = new GameObject("RootObject");
			return Child<T>(root, "Script");
		}

		/// <summary>A child object carrying no component.</summary>
		static GameObject Node(GameObject _parent, string _name)
		{
			GameObject obj = new GameObject(_name);
			obj.transform.SetParent(_parent.transform, false);
			return obj;
		}

		/// <summary>A button (with its collider) whose click calls a handler of _target, as the scene's EventDelegate does.</summary>
		static UIButton Button(GameObject _parent, string _name, MonoBehaviour _target, string _method)
		{
			UIButton button = Child<UIButton>(_parent, _name);
			button.gameObject.AddComponent<BoxCollider>();
			if (_target != null)
			{
				button.onClick.Add(new EventDelegate(_target, _method));
			}
			return button;
		}

		#endregion

		#region FacilityScene

		/// <summary>
		/// FacilityScene: the status bars ("UI Root/State/…", where the harvest's icons fly), the ten facilities named after
		/// each FacilityType, each with its image, curtain, time board, name frame, touch area and production icons,
		/// the base's tree, the info button and the footer.
		/// </summary>
		static void FacilityScene()
		{
			GameObject uiRoot;
			CmpFacilitySceneMain main = ScriptRoot<CmpFacilitySceneMain>(out uiRoot);

			main.statusParent_ = Node(uiRoot, "State");
			foreach (string bar in new[] { "Gold", "Food", "Stone", "Level", "Sutff" })
			{
				CmpHomeStatusBar status = Child<CmpHomeStatusBar>(main.statusParent_, bar);
				Child<UILabel>(status.gameObject, "label_now");
				if (bar == "Gold" || bar == "Food" || bar == "Level")
				{
					Child<UILabel>(status.gameObject, "label_max");
					Child<UISprite>(status.gameObject, "Bar").SetDimensions(200, 20);
				}
				if (bar == "Level")
				{
					Child<UILabel>(status.gameObject, "label_lv");
				}
			}

			main.facilityParent_ = Node(uiRoot, "Facility");
			foreach (CmpFacilitySceneMain.FacilityType type in Enum.GetValues(typeof(CmpFacilitySceneMain.FacilityType)))
			{
				CmpFacilityItem item = Child<CmpFacilityItem>(main.facilityParent_, type.ToString());
				Child<UISprite>(item.gameObject, "Img");
				Child<UISprite>(item.gameObject, "Curtain");
				Child<UILabel>(Node(item.gameObject, "TimeBoard"), "Value");
				GameObject nameFrame = Node(item.gameObject, "NameFrame");
				Child<UILabel>(nameFrame, "Name").text = CmpFacilitySceneMain.GetFacilityName(type);
				Child<UILabel>(Node(nameFrame, "LevelFrame"), "Value");
				Button(item.gameObject, "Touch", item, "TapFacility");
				Child<UISprite>(item.gameObject, "ProIcon");
				Child<UISprite>(item.gameObject, "ProMaxIcon");
			}

			main.treeParent_ = Node(uiRoot, "Tree");
			foreach (string tree in new[] { "One", "Two", "Three" })
			{
				Child<UISprite>(main.treeParent_, tree);
			}
			main.infoButton_ = Button(uiRoot, "InfoButton", main, "TapInfoButton").gameObject;
			Footer(uiRoot, CmpFooterMenu.STATUS.BASE);
		}

		/// <summary>What the base's window prefabs hold under their frame (looked up by name by their code).</summary>
		static void PartsFacilityWindows(Component _cmp)
		{
			CmpUIWindow window = _cmp as CmpUIWindow;
			if (window == null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;

			CmpFacilityConstructionWindow construction = window as CmpFacilityConstructionWindow;
			if (construction != null)
			{
				UIButton yes = Button(frame, "YesButton", construction, "TapYesButton");
				Child<UILabel>(yes.gameObject, "Label");
				Child<UILabel>(Button(frame, "NoButton", construction, "TapNoButton").gameObject, "Label").text = "やめる";
				Child<UISprite>(frame, "Img");
				GameObject change = Node(frame, "ChangeWindow");
				Child<UISprite>(change, "Sprite");
				Node(change, "Befor");
				Node(change, "After");
				GameObject cost = Node(frame, "CostWindow");
				Child<UILabel>(cost, "UseGold");
				Child<UILabel>(cost, "UseMaterial");
				if (construction is CmpFacilityBaseConstructionWindow)
				{
					Child<UIGrid>(Node(Node(frame, "LevelUpItemScrollView"), "Scroll View"), "Grid");
				}
				return;
			}

			CmpFacilityActionWindow action = window as CmpFacilityActionWindow;
			if (action != null)
			{
				action.objPositiveButton_ = Button(frame, "PositiveButton", action, "TapPositiveButton").gameObject;
				action.label_positiveButton_ = Child<UILabel>(action.objPositiveButton_, "Label");
				action.objNegativeButton_ = Button(frame, "NegativeButton", action, "TapNegativeButton").gameObject;
				action.label_negativeButton_ = Child<UILabel>(action.objNegativeButton_, "Label");
				return;
			}

			CmpFacilityFinalConfimationWindow confirmation = window as CmpFacilityFinalConfimationWindow;
			if (confirmation != null)
			{
				GameObject bottom = Node(frame, "Bottom");
				Child<UILabel>(Node(bottom, "Completion"), "Value");
				Child<UILabel>(Node(bottom, "Discontinuation"), "Value");
				confirmation.label_positiveButton_ = Child<UILabel>(Button(frame, "PositiveButton", confirmation, "TapPositiveButton").gameObject, "Label");
				confirmation.label_negativeButton_ = Child<UILabel>(Button(frame, "NegativeButton", confirmation, "TapNegativeButton").gameObject, "Label");
				return;
			}

			CmpFacilityMaxLevelUnitWindow maxLevel = window as CmpFacilityMaxLevelUnitWindow;
			if (maxLevel != null)
			{
				Child<UIGrid>(Node(Node(frame, "UnitScrollView"), "Scroll View"), "Grid");
				// the name line each unit gets: its name, and its level in "Level"
				maxLevel.preName_ = Child<UILabel>(frame, "preName_").gameObject;
				Child<UILabel>(maxLevel.preName_, "Level");
				return;
			}

			CmpFacilityInfoWindow info = window as CmpFacilityInfoWindow;
			if (info != null)
			{
				// each production facility's two lines: what it makes a minute, and what it has made
				info.label_hotel_ = InfoLines(info.parentHotel_ = Node(frame, "Hotel"));
				info.label_farm_ = InfoLines(info.parentFarm_ = Node(frame, "Farm"));
				info.label_place_ = InfoLines(info.parentPlace_ = Node(frame, "Place"));
				info.parentLumber_ = Node(frame, "Lumber");
				info.label_lumber_ = Child<UILabel>(info.parentLumber_, "Label");
				info.objClose_ = Button(frame, "CloseButton", info, "TapCloseButton").gameObject;
			}
		}

		static UILabel[] InfoLines(GameObject _parent)
		{
			return new[] { Child<UILabel>(_parent, "PerMinute"), Child<UILabel>(_parent, "Made") };
		}

		/// <summary>The base's list items: the construction window's before/after lines and the base window's level lists.</summary>
		static void PartsFacilityItems(Component _cmp)
		{
			CmpFacilityUseNumItem useNum = _cmp as CmpFacilityUseNumItem;
			if (useNum != null && useNum.textType_ == null)
			{
				useNum.textType_ = Node(useNum.gameObject, "TextType");
				Child<UILabel>(useNum.textType_, "Item");
				Child<UILabel>(useNum.textType_, "Value");
				useNum.iconType_ = Node(useNum.gameObject, "IconType");
				Child<UISprite>(useNum.iconType_, "Icon");
				Child<UILabel>(useNum.iconType_, "Value");
				return;
			}
			CmpFacilityBaseLvUpScrollItem scrollItem = _cmp as CmpFacilityBaseLvUpScrollItem;
			if (scrollItem != null && scrollItem.transform.Find("Text") == null)
			{
				Child<UILabel>(scrollItem.gameObject, "Text");
				Child<UIGrid>(scrollItem.gameObject, "Grid");
			}
		}

		#endregion

		#region SmithyScene

		/// <summary>
		/// SmithyScene: the main panel with the top menu and its four parts, the back button, the title, the gold frame and
		/// food bar, and the number, sort and new-recipe windows, each pointed at the scene and at the windows it hands on to.
		/// </summary>
		static void SmithyScene()
		{
			GameObject uiRoot;
			CmpSmithyScene scene = ScriptRoot<CmpSmithyScene>(out uiRoot);

			scene.mainPanel_ = Child<UIPanel>(uiRoot, "MainPanel").gameObject;
			GameObject panel = scene.mainPanel_;
			scene.sceneTopMenu_ = Child<CmpSmithySceneTopMenu>(panel, "TopMenu");
			scene.sceneTopMenu_.scene_ = scene;
			GameObject menu = scene.sceneTopMenu_.gameObject;
			Child<UILabel>(Button(menu, "EquipCreateButton", scene.sceneTopMenu_, "OnClickButtonEquipCreate").gameObject, "Label").text = "装備作成";
			Child<UILabel>(Button(menu, "EquipSellButton", scene.sceneTopMenu_, "OnClickButtonEquipSell").gameObject, "Label").text = "装備売却";
			Child<UILabel>(Button(menu, "MaterialSellButton", scene.sceneTopMenu_, "OnClickButtonMaterialSell").gameObject, "Label").text = "素材売却";
			Child<UILabel>(Button(menu, "MaterialScrapButton", scene.sceneTopMenu_, "OnClickButtonMaterialScrap").gameObject, "Label").text = "素材解体";

			scene.sceneEquipCreate_ = Child<CmpSmithySceneEquipCreate>(panel, "EquipCreate");
			scene.sceneEquipCreate_.scene_ = scene;
			scene.sceneEquipCreate_.buttonCreate_ = Button(scene.sceneEquipCreate_.gameObject, "CreateButton", scene.sceneEquipCreate_, "OnClickButtonCreate");
			scene.sceneEquipSell_ = Child<CmpSmithySceneEquipSell>(panel, "EquipSell");
			scene.sceneEquipSell_.scene_ = scene;
			// the three captions the item display mode button cycles through
			string[] modes = { "名前", "レアリティ", "タイプ" };
			for (int i = 0; i < scene.sceneEquipSell_.labelButtonChange_.Length; i++)
			{
				scene.sceneEquipSell_.labelButtonChange_[i] = Child<UILabel>(scene.sceneEquipSell_.gameObject, "ChangeLabel" + i).gameObject;
				scene.sceneEquipSell_.labelButtonChange_[i].GetComponent<UILabel>().text = modes[i % modes.Length];
			}
			scene.sceneMaterialSell_ = Child<CmpSmithySceneMaterialSell>(panel, "MaterialSell");
			scene.sceneMaterialSell_.scene_ = scene;
			scene.sceneMaterialSell_.buttonSell_ = Button(scene.sceneMaterialSell_.gameObject, "SellButton", scene.sceneMaterialSell_, "OnClickButtonSell");
			scene.sceneMaterialScrap_ = Child<CmpSmithySceneMaterialScrap>(panel, "MaterialScrap");
			scene.sceneMaterialScrap_.scene_ = scene;
			scene.sceneMaterialScrap_.buttonScrap_ = Button(scene.sceneMaterialScrap_.gameObject, "ScrapButton", scene.sceneMaterialScrap_, "OnClickButtonScrap");

			scene.backButton_ = Button(uiRoot, "BackButton", scene, "OnClickBackButton").gameObject;
			scene.sceneTitle_ = Node(uiRoot, "SceneTitle");
			scene.sceneTitleLabel_ = Child<UILabel>(scene.sceneTitle_, "Label");
			scene.frameGold_ = Node(uiRoot, "Gold");
			scene.labelGoldMax_ = Child<UILabel>(scene.frameGold_, "label_max");
			scene.labelGoldNow_ = Child<UILabel>(scene.frameGold_, "label_now");
			scene.spriteGoldBar_ = Child<UISprite>(scene.frameGold_, "Bar");
			scene.spriteGoldBar_.SetDimensions(200, 20);
			scene.statusFoodBar_ = Child<CmpHomeStatusBar>(uiRoot, "Food");
			Child<UILabel>(scene.statusFoodBar_.gameObject, "label_max");
			Child<UILabel>(scene.statusFoodBar_.gameObject, "label_now");
			Child<UISprite>(scene.statusFoodBar_.gameObject, "Bar").SetDimensions(200, 20);

			scene.selectCreateEquipNumWindow_ = Child<CmpUISelectCreateEquipNumWindow>(uiRoot, "SelectCreateEquipNumWindow");
			scene.selectCreateEquipNumWindow_.scene_ = scene;
			scene.checkCreateEquipNumWindow_ = Child<CmpUICheckCreateEquipNumWindow>(uiRoot, "CheckCreateEquipNumWindow");
			scene.checkCreateEquipNumWindow_.baseScene_ = scene;
			scene.checkSellEquipNumWindow_ = Child<CmpUICheckSellEquipNumWindow>(uiRoot, "CheckSellEquipNumWindow");
			scene.checkSellEquipNumWindow_.baseScene_ = scene;
			scene.checkSellEquipNumWindow_.sceneEquipSell_ = scene.sceneEquipSell_;
			scene.sellEquipNumWindow_ = Child<CmpUISelectSellEquipNumWindow>(uiRoot, "SelectSellEquipNumWindow");
			scene.sellEquipNumWindow_.scene_ = scene;
			scene.sellEquipNumWindow_.checkSellEquipNumWindow_ = scene.checkSellEquipNumWindow_;
			scene.sortEquipWindow_ = Child<CmpUISortEquipWindow>(uiRoot, "SortEquipWindow");
			scene.sellMaterialNumWindow_ = Child<CmpUISelectSellMaterialNumWindow>(uiRoot, "SelectSellMaterialNumWindow");
			scene.sellMaterialNumWindow_.scene_ = scene;
			scene.checkMaterialNumWindow_ = Child<CmpUICheckSellMaterialNumWindow>(uiRoot, "CheckSellMaterialNumWindow");
			scene.checkMaterialNumWindow_.baseScene_ = scene;
			scene.openNewRecipeWindow_ = Child<CmpUIOpenNewRecipeWindow>(uiRoot, "OpenNewRecipeWindow");
			scene.openNewRecipeWindow_.scene_ = scene;
			scene.scrapMaterialNumWindow_ = Child<CmpUISelectScrapMaterialNumWindow>(uiRoot, "SelectScrapMaterialNumWindow");
			scene.scrapMaterialNumWindow_.scene_ = scene;
			scene.checkScrapMaterialNumWindow_ = Child<CmpUICheckScrapMaterialNumWindow>(uiRoot, "CheckScrapMaterialNumWindow");
			scene.checkScrapMaterialNumWindow_.baseScene_ = scene;
		}

		/// <summary>A recipe of the create list (Prefabs/Smithy/SelectCreateEquipItem): its button (with its collider) chooses the recipe.</summary>
		static void PartsSelectCreateEquipItem(Component _cmp)
		{
			CmpSelectCreateEquipItem item = _cmp as CmpSelectCreateEquipItem;
			if (item == null || item.GetComponent<UIButton>() != null)
			{
				return;
			}
			item.gameObject.AddComponent<BoxCollider>();
			EventDelegate.Add(item.gameObject.AddComponent<UIButton>().onClick, item.OnItemClick);
		}

		/// <summary>
		/// The equipment number windows and their check windows: the +, − (the select windows'), create / sell / next, stop
		/// (cancel) and close buttons, each with its collider, calling the window's handler.
		/// </summary>
		static void PartsSmithyNumWindows(Component _cmp)
		{
			CmpUIWindow window = _cmp as CmpUIWindow;
			if (!(window is CmpUISelectCreateEquipNumWindow || window is CmpUISelectSellEquipNumWindow || window is CmpUICheckCreateEquipNumWindow
				|| window is CmpUICheckSellEquipNumWindow) || window.transform.Find("StopButton") != null)
			{
				return;
			}
			GameObject go = window.gameObject;
			Button(go, "StopButton", window, "OnClickStopButton");
			Button(go, "CloseButton", window, "OnClickCloseButton");
			CmpUISelectCreateEquipNumWindow create = window as CmpUISelectCreateEquipNumWindow;
			CmpUISelectSellEquipNumWindow sell = window as CmpUISelectSellEquipNumWindow;
			if (create != null)
			{
				create.buttonDone_ = Button(go, "buttonDone_", create, "OnClickCreateButton");
				create.objPlusButton_ = Button(go, "objPlusButton_", create, "OnClickPlusButton").gameObject;
				create.objMinusButton_ = Button(go, "objMinusButton_", create, "OnClickMinusButton").gameObject;
			}
			else if (sell != null)
			{
				Button(go, "NextButton", sell, "OnClickNextButton");
				sell.objPlusButton_ = Button(go, "objPlusButton_", sell, "OnClickPlusButton").gameObject;
				sell.objMinusButton_ = Button(go, "objMinusButton_", sell, "OnClickMinusButton").gameObject;
			}
			else if (window is CmpUICheckCreateEquipNumWindow)
			{
				((CmpUICheckCreateEquipNumWindow)window).buttonCreate_ = Button(go, "buttonCreate_", window, "OnClickCreateButton");
			}
			else
			{
				Button(go, "SellButton", window, "OnClickSellButton");
			}
		}

		/// <summary>The sort window's switches, targets and orders: each a button with its sprite (its code swaps their sprite names).</summary>
		static void PartsSmithySort(Component _cmp)
		{
			CmpUISortEquipWindow sort = _cmp as CmpUISortEquipWindow;
			if (sort == null || sort.objSort_ == null || (sort.objSort_.Length > 0 && sort.objSort_[0] != null))
			{
				return;
			}
			FillButtons(sort.gameObject, "Switch", sort.objSortSwitch_);
			FillButtons(sort.gameObject, "Target", sort.objSortTarget_);
			FillButtons(sort.gameObject, "Sort", sort.objSort_);
		}

		static void FillButtons(GameObject _parent, string _name, GameObject[] _slots)
		{
			for (int i = 0; i < _slots.Length; i++)
			{
				UISprite sprite = Child<UISprite>(_parent, _name + i);
				sprite.gameObject.AddComponent<UIButton>();
				_slots[i] = sprite.gameObject;
			}
		}

		#endregion
	}
}
