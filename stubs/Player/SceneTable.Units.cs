// Stand-in for the unit scenes' files (UnitTopScene, UnitListScene, UnitDictionaryScene, UnitMixScene, UnitSellScene,
// UnitStrengthen*Scene) and the parts of the unit scroll view, its items and the unit windows that their code finds by
// name: what the files would hold beyond blank objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesUnits(Dictionary<string, Action> _scenes)
		{
			_scenes["UnitTopScene"] = () => MenuScene(CmpFooterMenu.STATUS.UNIT);
			_scenes["UnitListScene"] = () => UnitScene<CmpUnitListScene>(CmpFooterMenu.STATUS.FORMATION, list =>
			{
				list.gameObject.AddComponent<CmpUnitListDelegate>().cmpMain_ = list;
			});
			_scenes["UnitMixScene"] = () => UnitScene<CmpUnitMixSceneMain>(CmpFooterMenu.STATUS.UNIT, mix =>
			{
				mix.gameObject.AddComponent<CmpUnitMixSelectDelegate>();
				// the two chosen units on top (found by path under the root), the list below them
				mix.objUnitMixTop_ = UnitTree(GameObject.Find("UI Root"), "UnitMixTop");
				for (int i = 1; i <= 2; i++)
				{
					UnitMixIcon(UnitTree(mix.objUnitMixTop_, "BG/FrameUnit/FrameUnit" + i + "/UnitIcon"));
				}
				UnitButton(mix.objUnitMixTop_, mix, "TapUnitIcon");
				UnitButton(UnitTree(mix.objUnitMixTop_, "MixButton:BoxCollider"), mix, "TapMix");
				mix.objUnitMixSelect_ = UnitTree(mix.gameObject, "UnitMixSelect");
				UnitButton(UnitTree(mix.objUnitMixSelect_, "SelectEndButton:BoxCollider"), mix, "TapSelectEnd");
				UnitButton(UnitTree(mix.objUnitMixSelect_, "AllReleaseButton:BoxCollider"), mix, "TapAllRelease");
				mix.unitScrollView_ = UnitPart<CmpUnitScrollView>(mix.objUnitMixSelect_, "UnitScrollView");
				mix.cmpConfimationWindow_ = UnitPart<CmpUIUnitMixConfirmWindow>(mix.gameObject, "UnitMixConfirmWindow");
				UnitButton(UnitTree(mix.gameObject, "BackButton:BoxCollider"), mix, "TapBackButton");
			});
			_scenes["UnitDictionaryScene"] = () => UnitScene<CmpUnitDictionarySceneMain>(CmpFooterMenu.STATUS.UNIT, dictionary =>
			{
				dictionary.gameObject.AddComponent<CmpUnitDictionaryDelegate>();
				UnitButton(UnitTree(dictionary.gameObject, "BackButton:BoxCollider"), dictionary, "TapBackButton");
			});
			_scenes["UnitStrengthenScene"] = () => UnitScene<CmpUnitStrengthenSceneMain>(CmpFooterMenu.STATUS.FORMATION, strengthen =>
			{
				strengthen.gameObject.AddComponent<CmpUnitStrengthenDelegate>().cmpMain_ = strengthen;
				strengthen.cmpFooter_ = unitFooter_;
				strengthen.objTutorial_ = UnitTutorial(strengthen.gameObject);
				strengthen.cmpSelectWindow_ = UnitPart<CmpUnitStrengthenSelectWindow>(strengthen.gameObject, "SelectWindow");
			});
			_scenes["UnitStrengthenUnitSelectScene"] = () => UnitScene<CmpUnitStrengthenUnitSelectSceneMain>(CmpFooterMenu.STATUS.FORMATION, select =>
			{
				select.gameObject.AddComponent<CmpUnitStrengthenUnitSelectDelegate>();
				select.cmpFooter_ = unitFooter_;
				select.objTutorial_ = UnitTutorial(select.gameObject);
				select.uiPanel_ = UnitPart<UIPanel>(select.gameObject, "Panel");
				UnitButton(UnitTree(select.uiPanel_.gameObject, "AllReleaseButton:BoxCollider"), select, "TapAllRelease");
				UnitButton(UnitTree(select.uiPanel_.gameObject, "GoUnitStrengthenButton:BoxCollider"), select, "TapGoUnitStrengthenExe");
				UnitButton(UnitTree(select.uiPanel_.gameObject, "BackButton:BoxCollider"), select, "TapBackButton");
			});
			_scenes["UnitStrengthenMaterialSelectScene"] = () => UnitScene<CmpUnitStrengthenMaterialSelectSceneMain>(CmpFooterMenu.STATUS.FORMATION, select =>
			{
				select.gameObject.AddComponent<CmpUnitStrengthenMaterialSelectTap>();
				select.objScrollView_ = UnitTree(select.gameObject, "Scroll View:UIPanel,UIScrollView");
				UnitTree(select.objScrollView_, "Grid:UIGrid");
				select.preMaterialItem_ = UnitMaterialItemPrefab();
				select.objNone_ = UnitTree(select.gameObject, "None");
				select.objNone_.SetActive(false);
			});
			_scenes["UnitStrengthenExeScene"] = () => UnitScene<CmpUnitStrengthenExeUnitSceneMain>(CmpFooterMenu.STATUS.FORMATION, exe =>
			{
				exe.gameObject.AddComponent<CmpUnitStrengthenExeSceneMain>();
				exe.cmpFooter_ = unitFooter_;
				exe.objTutorial_ = UnitTutorial(exe.gameObject);
				exe.backButton_ = UnitTree(exe.gameObject, "BackButton:BoxCollider").GetComponent<BoxCollider>();
				UnitButton(exe.backButton_.gameObject, exe.GetComponent<CmpUnitStrengthenExeSceneMain>(), "TapBackButton");
			});
			_scenes["UnitStrengthenExeMaterialScene"] = () => UnitScene<CmpUnitStrengthenExeMaterialSceneMain>(CmpFooterMenu.STATUS.FORMATION, exe =>
			{
				exe.gameObject.AddComponent<CmpUnitStrengthenExeSceneMain>();
				UnitButton(UnitTree(exe.gameObject, "BackButton:BoxCollider"), exe.GetComponent<CmpUnitStrengthenExeSceneMain>(), "TapBackButton");
				UnitButton(UnitTree(exe.gameObject, "MaterialName"), exe, "TapMaterialName");
			});
			_scenes["UnitSellScene"] = () => UnitScene<CmpUnitSellSceneMain>(CmpFooterMenu.STATUS.FORMATION, sell =>
			{
				sell.gameObject.AddComponent<CmpUnitSellSelectDelegate>();
				sell.cmpConfimationWindow_ = UnitPart<CmpUnitStrengthenExeConfirmationWindow>(sell.gameObject, "ConfirmationWindow");
			});
		}

		#region scene layout

		/// <summary>
		/// A unit scene (RootScene): "UI Root" with its camera and the footer, and the main component on "RootObject/Script"
		/// (where the unit windows and item delegates look it up). The scene's own parts hang under the main object.
		/// </summary>
		static T UnitScene<T>(CmpFooterMenu.STATUS _footer, Action<T> _setup) where T : Component
		{
			return RootScene<T>(_footer, (root, main) =>
			{
				unitFooter_ = root.transform.Find("Footer").GetComponent<CmpFooterMenu>();
				_setup(main);
			});
		}

		/// <summary>The footer of the unit scene being built (the scenes that keep it in a field get it).</summary>
		static CmpFooterMenu unitFooter_;

		/// <summary>The footer of the formation screens (the common footer, its formation folder lit).</summary>
		static CmpFooterMenu UnitFooter(GameObject _root)
		{
			return Footer(_root, CmpFooterMenu.STATUS.FORMATION);
		}

		/// <summary>
		/// The objects a class finds by path: each spec "a/b/c:Type1,Type2" makes the objects of the path that are
		/// missing under _root and gives the last one those components (game, NGUI or engine types). Returns the last object of the last spec.
		/// </summary>
		static GameObject UnitTree(GameObject _root, params string[] _specs)
		{
			GameObject last = null;
			foreach (string spec in _specs)
			{
				string[] parts = spec.Split(':');
				GameObject node = _root;
				foreach (string name in parts[0].Split('/'))
				{
					Transform child = node.transform.Find(name);
					if (child == null)
					{
						GameObject obj = new GameObject(name);
						obj.transform.SetParent(node.transform, false);
						child = obj.transform;
					}
					node = child.gameObject;
				}
				if (parts.Length > 1)
				{
					foreach (string typeName in parts[1].Split(','))
					{
						Type type = UnitType(typeName);
						if (node.GetComponent(type) == null)
						{
							node.AddComponent(type);
						}
					}
				}
				last = node;
			}
			return last;
		}

		static Type UnitType(string _name)
		{
			Type type = typeof(CmpBaseScene).Assembly.GetType(_name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + _name);
			if (type == null)
			{
				throw new ArgumentException("no component type " + _name);
			}
			return type;
		}

		/// <summary>A button on the object whose click calls the method of the target, as the scene wires it.</summary>
		/// <summary>
		/// A list's sort window ("window_sort", hidden until the list's _sortButton opens it with OnTap_SortOpen): a button
		/// named after each value of the _labels enums, each handing itself to OnTap_switch, and its close and all-on/off
		/// buttons.
		/// </summary>
		static GameObject SortWindow(MonoBehaviour _view, string _sortButton, params Type[] _labels)
		{
			GameObject window = UnitTree(_view.gameObject, "window_sort");
			foreach (string name in _labels.SelectMany(Enum.GetNames))
			{
				GameObject button = UnitTree(window, name + ":UISprite");
				UnitButton(button, _view, "OnTap_switch").parameters[0].obj = button;
			}
			UnitButton(UnitTree(window, "btn_close"), _view, "OnTap_SortClose");
			UnitButton(UnitTree(window, "btn_all_on"), _view, "OnTap_BulkSwitchOn");
			UnitButton(UnitTree(window, "btn_all_off"), _view, "OnTap_BulkSwitchOff");
			UnitButton(UnitTree(_view.gameObject, _sortButton), _view, "OnTap_SortOpen");
			window.SetActive(false);
			return window;
		}

		static EventDelegate UnitButton(GameObject _obj, MonoBehaviour _target, string _method)
		{
			UIButton button = _obj.GetComponent<UIButton>() ?? _obj.AddComponent<UIButton>();
			EventDelegate call = new EventDelegate(_target, _method);
			button.onClick.Add(call);
			return call;
		}

		/// <summary>The component of a path made by UnitTree.</summary>
		static T UnitPart<T>(GameObject _root, string _path) where T : Component
		{
			GameObject obj = UnitTree(_root, _path + ":" + typeof(T).Name);
			return obj.GetComponent<T>();
		}

		/// <summary>_count objects named _name0… with a component each.</summary>
		static T[] UnitParts<T>(GameObject _parent, string _name, int _count) where T : Component
		{
			T[] parts = new T[_count];
			for (int i = 0; i < _count; i++)
			{
				parts[i] = UnitPart<T>(_parent, _name + i);
			}
			return parts;
		}

		#endregion

		#region unit scroll view

		/// <summary>
		/// The unit scroll view (CmpUnitScrollView.Start and the sort window): its clipping "Scroll View" holding the grid of
		/// items (five a line, tall enough to show every owned unit), "Scroll Bar", "nounit", the display-mode button
		/// "btn_change", "sort_label", the sort window's buttons named after each switch, target and order, the race
		/// toggles (one group), and the item and info-window prefabs.
		/// </summary>
		static void PartsUnitScrollView(Component _cmp)
		{
			CmpUnitScrollView view = _cmp as CmpUnitScrollView;
			if (view == null || view.grid_ != null)
			{
				return;
			}
			GameObject go = view.gameObject;
			GameObject scroll = UnitTree(go, "Scroll View:UIPanel,UIScrollView");
			scroll.GetComponent<UIPanel>().SetRect(0f, 0f, 1000f, 4000f);
			view.grid_ = UnitPart<UIGrid>(scroll, "Grid");
			view.grid_.maxPerLine = view.list_x_len_;
			view.grid_.cellWidth = 190f;
			view.grid_.cellHeight = 190f;
			UnitTree(go, "Scroll Bar:UIScrollBar", "nounit", "sort_label/Label:UILabel");
			CmpUnitScrollViewChange change = UnitPart<CmpUnitScrollViewChange>(go, "btn_change");
			change.gameObject.AddComponent<BoxCollider>();
			change.scrollView_ = scroll;
			change.cmpScrollView_ = view;
			UnitButton(change.gameObject, change, "OnTap");
			view.window_sort_ = SortWindow(view, "btn_sort:BoxCollider", typeof(CmpUnitScrollView.LABEL_SWITCH), typeof(CmpUnitScrollView.LABEL_SORT_TARGET), typeof(CmpUnitScrollView.LABEL_SORT));
			view.rightToggle_ = UnitTree(go, "rightToggle");
			foreach (CmpUnitScrollView.LABEL_SWITCH race in new[] { CmpUnitScrollView.LABEL_SWITCH.switch_spe_human, CmpUnitScrollView.LABEL_SWITCH.switch_spe_demihuman, CmpUnitScrollView.LABEL_SWITCH.switch_spe_beast, CmpUnitScrollView.LABEL_SWITCH.switch_spe_all })
			{
				UIToggle toggle = UnitPart<UIToggle>(view.rightToggle_, race.ToString());
				toggle.gameObject.AddComponent<BoxCollider>();
				// the race tabs are one group: the one tapped on turns the others off
				toggle.group = 1;
				// the scene hands each toggle and its value to OnTap_rightToggle
				EventDelegate onChange = new EventDelegate(view, "OnTap_rightToggle");
				onChange.parameters[0].obj = toggle;
				onChange.parameters[1].obj = toggle;
				onChange.parameters[1].field = "value";
				toggle.onChange.Add(onChange);
			}
			view.unitItem_ = UnitItemPrefab();
			view.prefab_unitInfo_ = PrefabTable.Get(CmpUnitInfoWindow.prefabPath);
		}

		/// <summary>The unit item the scroll view lays in its grid.</summary>
		static GameObject UnitItemPrefab()
		{
			return Template("UnitItem", go => go.AddComponent<CmpUnitItem>());
		}

		/// <summary>
		/// A unit item: its face with the rarity pieces, colour and "?" mark (SetData, SetOpenFlag), the two-digit
		/// selection number and two colour icons, and the touch events its prefab sends to OnTouchDown / OnTouchUp.
		/// </summary>
		static void PartsUnitItem(Component _cmp)
		{
			CmpUnitItem item = _cmp as CmpUnitItem;
			if (item == null || item.sprite_unitImg_ != null)
			{
				return;
			}
			GameObject go = item.gameObject;
			item.sprite_unitImg_ = UnitPart<UI2DSprite>(go, "sprite_unitImg_");
			UnitTree(item.sprite_unitImg_.gameObject, "Piece:UI2DSprite", "Piece2:UI2DSprite", "Attribute:UISprite", "Question");
			item.sprite_unitImg_.transform.Find("Question").gameObject.SetActive(false);
			item.obj_selectNumber2_ = UnitTree(go, "obj_selectNumber2_");
			item.sprite_selectNumbers_ = UnitParts<UISprite>(item.obj_selectNumber2_, "Number", 2);
			item.sprite_attributeIcons_ = UnitParts<UISprite>(go, "AttributeIcon", 2);
			go.AddComponent<BoxCollider>();
			UIEventTrigger trigger = go.AddComponent<UIEventTrigger>();
			trigger.onPress.Add(new EventDelegate(item, "OnTouchDown"));
			trigger.onRelease.Add(new EventDelegate(item, "OnTouchUp"));
		}

		#endregion

		#region unit windows

		/// <summary>
		/// The equipment item's info window (Prefabs/UnitCustom/FitmentInfoWindow): the name and icon at its top, the
		/// rarity, type, the seven attributes' defences, the six statuses and the description CmpFitmentInfoWindow.SetData
		/// finds by path, its lock button (objLock_, OnTap_ChangeLock) and its close button.
		/// </summary>
		static void PartsFitmentInfoWindow(Component _cmp)
		{
			CmpFitmentInfoWindow window = _cmp as CmpFitmentInfoWindow;
			if (window == null || window.objLock_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			UnitTree(frame, "Win_top/Name:UILabel", "Win_top/Icon:UISprite", "Rarity/value:UILabel", "Type/value:UILabel", "Datail/Value:UILabel");
			for (int i = 1; i <= 7; i++)
			{
				UnitTree(frame, "att_def/att" + i + "/Label:UILabel");
			}
			foreach (string status in new[] { "hp", "atk", "def", "int", "eva", "hit" })
			{
				UnitTree(frame, "Status/param_" + status + "/value:UILabel");
			}
			window.objLock_ = UnitTree(frame, "Win_top/Lock:UISprite,BoxCollider");
			UnitButton(window.objLock_, window, "OnTap_ChangeLock");
			UnitButton(UnitTree(frame, "CloseButton:BoxCollider"), window, "TapClose");
		}

		/// <summary>The tabs of the unit info window (CmpUnitInfoWindow.Label_Tab): a button each and its "_area".</summary>
		static readonly string[] unitInfoTabs_ = { "hunt", "war", "player_info", "player_war", "player_leader", "player_race", "player_ability", "profile", "profile_gallery" };

		/// <summary>
		/// The unit info window (Prefabs/UnitCustom/UnitInfoWindow): the objects CmpUnitInfoWindow and its equipment tab
		/// (CmpUnitInfoFitmentTap) find by path for every mode (unit, gallery, player, gacha result, friend, guild member).
		/// The equipment list, the big picture and the buttons of the other modes start hidden.
		/// </summary>
		static void PartsUnitInfoWindow(Component _cmp)
		{
			CmpUnitInfoWindow window = _cmp as CmpUnitInfoWindow;
			if (window == null || window.transform.Find("tab") != null)
			{
				return;
			}
			GameObject go = window.gameObject;
			UnitTree(go,
				"fitment_scrollview:CmpFitmentScrollView,CmpUnitInfoFitmentTap",
				"big_img/Scroll View:UIPanel,UIScrollView", "big_img/Scroll View/img:UI2DSprite",
				"box_name/box_lv/value:UILabel", "box_name/box_lv/value_max:UILabel", "box_name/box_gender/Label:UILabel",
				"box_name/name:UILabel", "box_name/kana:UILabel",
				"box_species/box/kind:UILabel", "box_species/subspecies:UILabel", "box_species/level/Value:UILabel",
				"equip/value:UILabel", "param_hp/value:UILabel", "param_atk/value:UILabel", "param_def/value:UILabel",
				"param_int/value:UILabel", "param_eva/value:UILabel", "param_hit/value:UILabel",
				"face:UI2DSprite", "piece:UI2DSprite", "piece2:UI2DSprite", "type_icon:UI2DSprite", "type_label:UILabel",
				"unit_back:UISprite", "glass:UIButton", "user_id/value:UILabel",
				"btn_class:UISprite,UIButton", "btn_class/evolution:UIButton", "btn_soubi:UIButton", "btn_kyouka:UIButton",
				"lock:UISprite,UIButton", "leader:UISprite,UIButton",
				"btn_friendlist:UIButton", "btn_friend_request:UIButton", "btn_friend_remove:UIButton",
				"tab/pos_0", "tab/pos_1", "tab/main", "tab/main_big",
				"tab/war_area/label_species/value:UI2DSprite", "tab/war_area/label_atk/value:UILabel",
				"tab/war_area/label_color/Color:UISprite", "tab/war_area/label_color/None:UILabel",
				"tab/profile_area/text:UILabel", "tab/profile_gallery_area/text:UILabel",
				"tab/player_war_area/total_atk/Value:UILabel", "tab/player_war_area/title/Value:UILabel", "tab/player_war_area/title_dis/Value:UILabel",
				"tab/player_leader_area/leader/unit:UI2DSprite", "tab/player_leader_area/leader/piece:UI2DSprite", "tab/player_leader_area/leader/piece2:UI2DSprite",
				"tab/player_leader_area/name/frame/Value:UILabel", "tab/player_leader_area/name/Value:UILabel",
				"tab/player_race_area/Scroll View/Value:UILabel",
				"tab/player_ability_area/Scroll View/Grid:UIGrid", "tab/player_ability_area/None");
			foreach (string name in new[] { "arrow_hp", "arrow_atk", "arrow_def", "arrow_int", "arrow_eva", "arrow_hit" })
			{
				UnitTree(go, "fitment_scrollview/status_arrow/" + name + ":UISprite");
			}
			foreach (string name in new[] { "hp", "atk", "def", "int", "eva", "hit" })
			{
				UnitTree(go, "tab/player_leader_area/" + name + "/Value:UILabel");
			}
			foreach (string name in new[] { "user_name", "mercenary_level", "user_id", "last_login", "guild_name" })
			{
				UnitTree(go, "tab/player_info_area/label_" + name + "/value:UILabel");
			}
			for (int i = 1; i <= 7; i++)
			{
				UnitTree(go, "att_def/att" + i + "/Sprite:UISprite", "att_def/att" + i + "/Label:UILabel");
			}
			foreach (string part in new[] { "zenei", "chuei", "koei" })
			{
				string path = "tab/hunt_area/" + part + "/";
				UnitTree(go, path + "ability_name/value:UILabel", path + "ability_range/image:UISprite", path + "ability_type/image:UISprite",
					path + "ability_type/attribute:UISprite", path + "ability_text/value:UILabel");
			}
			foreach (string tab in unitInfoTabs_)
			{
				GameObject button = UnitTree(go, "tab/" + tab + "/Label:UILabel", "tab/" + tab + "_area", "tab/" + tab);
				UnitButton(button, window, "OnTap_ChangeTab").parameters[0].obj = button;
			}
			string[][] buttons =
			{
				new[] { "btn_close", "OnTap_Close" }, new[] { "lock", "OnTap_ChangeLock" }, new[] { "leader", "OnTap_LeaderFlag" },
				new[] { "btn_kyouka", "OnTap_Strengthen" }, new[] { "btn_class", "OnTap_Evolution" }, new[] { "btn_soubi", "TapChangeFitmentButton" },
				new[] { "glass", "OnTap_glass" }, new[] { "big_img", "OnTap_BigImg" }, new[] { "btn_friendlist", "OnTap_FriendList" },
				new[] { "btn_friend_request", "OnTap_FriendRequest" }, new[] { "btn_friend_remove", "OnTap_FriendRemove" },
			};
			foreach (string[] button in buttons)
			{
				UnitButton(UnitTree(go, button[0]), window, button[1]);
			}
			foreach (string hidden in new[] { "fitment_scrollview", "big_img", "btn_friendlist", "btn_friend_request", "btn_friend_remove", "user_id",
				"tab/main_big", "tab/profile", "tab/profile_gallery", "tab/player_info", "tab/player_war", "tab/player_leader", "tab/player_race", "tab/player_ability" })
			{
				window.transform.Find(hidden).gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The strengthen / sell confirmation window (a scene object, hidden until opened): its title with the player-level
		/// icon, text, yes/no buttons, the gold it pays, the grid of the units given away and the item of the material used.
		/// </summary>
		static void PartsUnitStrengthenExeConfirmationWindow(Component _cmp)
		{
			CmpUnitStrengthenExeConfirmationWindow window = _cmp as CmpUnitStrengthenExeConfirmationWindow;
			if (window == null || window.objTitle_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			UnitTree(frame, "Gold/Value:UILabel").transform.parent.gameObject.SetActive(false);
			window.objTitle_ = UnitTree(frame, "Title", "Title/Icon", "Title/Value:UILabel").transform.parent.gameObject;
			window.objText_ = UnitTree(frame, "Text:UILabel");
			window.objButton_ = UnitTree(frame, "Buttons", "Buttons/YesButton/Label:UILabel").transform.parent.parent.gameObject;
			UnitButton(UnitTree(window.objButton_, "YesButton"), window, "TapYesButton");
			UnitButton(UnitTree(window.objButton_, "NoButton"), window, "TapNoButton");
			window.objClose_ = UnitTree(frame, "Close");
			UnitButton(window.objClose_, window, "TapNoButton");
			window.parent_materialUnit_ = UnitPart<UIGrid>(frame, "MaterialUnits");
			window.parent_materialItem_ = UnitTree(frame, "MaterialItemParent");
			window.preMaterialUnit_ = UnitMaterialUnitPrefab();
			window.preMaterialItem_ = UnitMaterialItemPrefab();
			window.gameObject.SetActive(false);
		}

		/// <summary>A chosen unit's icon in the blend (MixUnitObject): its frame, picture, colour and rarity pieces.</summary>
		static void UnitMixIcon(GameObject _icon)
		{
			if (_icon.GetComponent<UISprite>() == null)
			{
				_icon.AddComponent<UISprite>();
			}
			UnitTree(_icon, "ImgUnit:UI2DSprite", "Att:UISprite", "piece:UI2DSprite", "piece2:UI2DSprite");
		}

		/// <summary>The blend's confirmation window: the two units (copied from the top), the cost and its buttons.</summary>
		static void PartsUIUnitMixConfirmWindow(Component _cmp)
		{
			CmpUIUnitMixConfirmWindow window = _cmp as CmpUIUnitMixConfirmWindow;
			if (window == null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			if (frame.transform.Find("FrameCost") != null)
			{
				return;
			}
			for (int i = 1; i <= 2; i++)
			{
				UnitMixIcon(UnitTree(frame, "FrameUnit" + i + "/UnitIcon"));
			}
			UnitTree(frame, "FrameCost/LabelCostValue:UILabel");
			UnitButton(UnitTree(frame, "PositiveButton"), window, "OnClickPositiveButton");
			UnitButton(UnitTree(frame, "NegativeButton"), window, "OnClickNegativeButton");
			UnitButton(UnitTree(frame, "CloseButton"), window, "OnClickCloseButton");
		}

		/// <summary>A scene's tutorial pointers ("UnitSelect", "Enter"), hidden until the tutorial shows them.</summary>
		static GameObject UnitTutorial(GameObject _parent)
		{
			GameObject tutorial = UnitTree(_parent, "Tutorial");
			UnitTree(tutorial, "UnitSelect").SetActive(false);
			UnitTree(tutorial, "Enter").SetActive(false);
			return tutorial;
		}

		/// <summary>A level gauge (CmpUnitStrengthenExeBaseUnit.SetLevel): its frame and bar, level and experience texts.</summary>
		static GameObject UnitLevelGauge(GameObject _parent, string _name)
		{
			GameObject gauge = UnitTree(_parent, _name);
			UnitTree(gauge, "BarFrame:UISprite", "BarFrame/Bar:UISprite", "Level:UILabel", "ExpText:UILabel");
			return gauge;
		}

		/// <summary>A unit picture with its rarity pieces and colour mark (hidden until the unit has a colour).</summary>
		static UI2DSprite UnitPicture(GameObject _parent, string _name)
		{
			UI2DSprite image = UnitPart<UI2DSprite>(_parent, _name);
			UnitTree(image.gameObject, "Piece:UI2DSprite", "Piece2:UI2DSprite", "Attribute:UISprite").SetActive(false);
			return image;
		}

		/// <summary>The window that shows the chosen base unit and leads to feeding it units ("UnitButton") or a material.</summary>
		static void PartsUnitStrengthenSelectWindow(Component _cmp)
		{
			CmpUnitStrengthenSelectWindow window = _cmp as CmpUnitStrengthenSelectWindow;
			if (window == null || window.objNowLevel_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			UnitTree(frame, "BaseUnit/UnitFrame/bg:UISprite");
			foreach (string name in new[] { "UnitButton", "MaterialButton" })
			{
				GameObject button = UnitTree(frame, "Button/" + name + ":BoxCollider");
				UnitButton(button, window, "TapSelect").parameters[0].obj = button;
			}
			UnitButton(UnitTree(frame, "Close:BoxCollider"), window, "TapClose");
			window.objNowLevel_ = UnitLevelGauge(frame, "NowLevel");
			window.image_ = UnitPicture(frame, "Image");
			window.gameObject.SetActive(false);
		}

		/// <summary>
		/// The strengthening scenes' shared part (on the scene's main object): the gold bar ("Gold", read by its name),
		/// the strengthen button and its text, the confirmation, colour-change and material-power windows and the base unit.
		/// </summary>
		static void PartsUnitStrengthenExeSceneMain(Component _cmp)
		{
			CmpUnitStrengthenExeSceneMain exe = _cmp as CmpUnitStrengthenExeSceneMain;
			if (exe == null || exe.cmpGoldBar_ != null)
			{
				return;
			}
			GameObject go = exe.gameObject;
			exe.cmpGoldBar_ = UnitPart<CmpHomeStatusBar>(go, "Gold");
			UnitTree(exe.cmpGoldBar_.gameObject, "label_max:UILabel", "label_now:UILabel", "Bar:UISprite");
			exe.sprite_strengthenButton_ = UnitPart<UISprite>(go, "StrengthenButton");
			UnitTree(exe.sprite_strengthenButton_.gameObject, "Text:UILabel");
			UnitButton(exe.sprite_strengthenButton_.gameObject, exe, "TapGoStrengthen");
			exe.confirmationWindow_ = UnitPart<CmpUnitStrengthenExeConfirmationWindow>(go, "ConfirmationWindow");
			exe.changeColorWindow_ = UnitPart<CmpUnitStrengthenChangeColorWindow>(go, "ChangeColorWindow");
			exe.getMaterialPowerWindow_ = UnitPart<CmpUnitStrengthenGetMaterialPowerWindow>(go, "GetMaterialPowerWindow");
			exe.cmpBaseUnit_ = UnitPart<CmpUnitStrengthenExeBaseUnit>(go, "BaseUnit");
		}

		/// <summary>The base unit being strengthened: its frame, picture with pieces, and the gauges now and after.</summary>
		static void PartsUnitStrengthenExeBaseUnit(Component _cmp)
		{
			CmpUnitStrengthenExeBaseUnit unit = _cmp as CmpUnitStrengthenExeBaseUnit;
			if (unit == null || unit.objNowLevel_ != null)
			{
				return;
			}
			UnitTree(unit.gameObject, "UnitFrame:UISprite");
			unit.objNowLevel_ = UnitLevelGauge(unit.gameObject, "NowLevel");
			unit.objAfterLevel_ = UnitLevelGauge(unit.gameObject, "AfterLevel");
			unit.image_ = UnitPicture(unit.gameObject, "Image");
			unit.pieceImage_ = unit.image_.transform.Find("Piece").GetComponent<UI2DSprite>();
			unit.pieceImage2_ = unit.image_.transform.Find("Piece2").GetComponent<UI2DSprite>();
		}

		/// <summary>The ten frames of the units fed to the base unit.</summary>
		static void PartsUnitStrengthenExeAllMaterial(Component _cmp)
		{
			CmpUnitStrengthenExeAllMaterial all = _cmp as CmpUnitStrengthenExeAllMaterial;
			if (all != null && all.preUnitMaterial_ == null)
			{
				all.preUnitMaterial_ = UnitMaterialUnitPrefab();
			}
		}

		/// <summary>The number of a material to feed: "Plus" and "Minus", counting while held (pressed) until released.</summary>
		static void PartsUnitStrengthenExeNumMaterial(Component _cmp)
		{
			CmpUnitStrengthenExeNumMaterial num = _cmp as CmpUnitStrengthenExeNumMaterial;
			if (num == null || num.transform.Find("Plus") != null)
			{
				return;
			}
			foreach (string name in new[] { "Plus", "Minus" })
			{
				GameObject button = UnitTree(num.gameObject, name + ":UISprite,BoxCollider");
				UIEventTrigger trigger = button.AddComponent<UIEventTrigger>();
				EventDelegate press = new EventDelegate(num, "TapButton");
				press.parameters[0].obj = button;
				trigger.onPress.Add(press);
				trigger.onRelease.Add(new EventDelegate(num, "ReleaseButton"));
			}
		}

		/// <summary>
		/// The strengthening result (Prefabs/UnitCustom/StrengthenResultWindow): the unit and each value before and after,
		/// the level-up mark and the gauge's base, and its close button.
		/// </summary>
		static void PartsUnitStrengthenResultWindow(Component _cmp)
		{
			CmpUnitStrengthenResultWindow window = _cmp as CmpUnitStrengthenResultWindow;
			if (window == null || window.objResultData_ != null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			UnitTree(frame, "LevelUp/Base:UISprite");
			window.objResultData_ = UnitTree(frame, "ResultData");
			UnitPicture(window.objResultData_, "Unit");
			foreach (string value in new[] { "Level/Befor", "Level/After", "Level/BeforMax", "Level/AfterMax", "HP/Befor", "HP/After", "Attack/Befor", "Attack/After",
				"Defense/Befor", "Defense/After", "Magic/Befor", "Magic/After", "Avoidance/Befor", "Avoidance/After", "Hit/Befor", "Hit/After" })
			{
				UnitTree(window.objResultData_, value + ":UILabel");
			}
			window.objLevelUp_ = UnitTree(frame, "LevelUpMark");
			UnitTree(window.objLevelUp_, "back1:UI2DSprite", "back2:UI2DSprite");
			window.objLevelUp_.SetActive(false);
			UnitButton(UnitTree(frame, "CloseButton"), window, "TapClose");
		}

		/// <summary>The window of the material powers gained: the item it lists each power with.</summary>
		static void PartsUnitStrengthenGetMaterialPowerWindow(Component _cmp)
		{
			CmpUnitStrengthenGetMaterialPowerWindow window = _cmp as CmpUnitStrengthenGetMaterialPowerWindow;
			if (window != null && window.prefabPowerItem_ == null)
			{
				window.prefabPowerItem_ = PrefabTable.Get(CmpUnitStrengthenExeGetMaterialPowerItem.PrefabPath);
				UnitButton(UnitTree(window.gameObject, "CloseButton"), window, "OnClickCloseButton");
			}
		}

		/// <summary>
		/// The info window's equipment list (CmpFitmentScrollView beside CmpUnitInfoFitmentTap): its clipping "Scroll View"
		/// with "nounit", "Panel/draggable", "sort_label", the display-mode button, the sort window's buttons named after
		/// each switch, target and order, the item laid for each owned equipment, and the equip and cancel buttons.
		/// </summary>
		static void PartsFitmentScrollView(Component _cmp)
		{
			CmpFitmentScrollView view = _cmp as CmpFitmentScrollView;
			if (view == null || view.window_sort_ != null)
			{
				return;
			}
			GameObject go = view.gameObject;
			GameObject scroll = UnitTree(go, "Scroll View:UIPanel,UIScrollView");
			UnitTree(go, "Scroll View/nounit/Label:UILabel", "Panel/draggable", "sort_label/Label:UILabel");
			CmpFitmentScrollViewChange change = UnitPart<CmpFitmentScrollViewChange>(go, "btn_change");
			change.scrollView_ = scroll;
			UnitButton(change.gameObject, change, "OnTap");
			view.window_sort_ = SortWindow(view, "btn_sort", typeof(CmpFitmentScrollView.LABEL_SWITCH), typeof(CmpFitmentScrollView.LABEL_SORT_TARGET), typeof(CmpFitmentScrollView.LABEL_SORT));
			view.fitmentItem_ = Template("UnitFitmentItem", item =>
			{
				item.AddComponent<BoxCollider>();
				CmpAbilityLearningFitmentItem fitment = item.AddComponent<CmpAbilityLearningFitmentItem>();
				// the equipment tab marks the chosen item by its child "Select"
				fitment.objSelect_ = UnitTree(item, "Select");
				fitment.objSelect_.SetActive(false);
				UIEventTrigger trigger = item.AddComponent<UIEventTrigger>();
				trigger.onPress.Add(new EventDelegate(fitment, "OnTouchDown"));
				trigger.onRelease.Add(new EventDelegate(fitment, "OnTouchUp"));
			});
			CmpUnitInfoFitmentTap tap = go.GetComponent<CmpUnitInfoFitmentTap>();
			if (tap != null)
			{
				UnitButton(UnitTree(go, "btn_equip"), tap, "TapGoFitmentButton");
				UnitButton(UnitTree(go, "btn_cancel"), tap, "TapCancelButton");
			}
		}

		/// <summary>
		/// The equip confirmation (Prefabs/UnitCustom/EquippedWindow): "one" (a first equipment, with its icon) and "two"
		/// ("now" and "select", for an exchange), each with the unit's values, arrows and colour resistances; its buttons.
		/// </summary>
		static void PartsEquippedWindow(Component _cmp)
		{
			CmpEquippedWindow window = _cmp as CmpEquippedWindow;
			if (window == null)
			{
				return;
			}
			PartsWindow(window);
			GameObject frame = window.windowUISprite_.gameObject;
			if (frame.transform.Find("one") != null)
			{
				return;
			}
			UnitTree(frame, "one/HeaderBg/HeaderTitle:UILabel", "one/icon:UISprite");
			foreach (string side in new[] { "one", "two/now", "two/select" })
			{
				foreach (string value in new[] { "equip", "param_hp", "param_atk", "param_def", "param_int", "param_eva", "param_hit" })
				{
					UnitTree(frame, side + "/status/" + value + "/value:UILabel");
				}
				foreach (string arrow in new[] { "arrow_hp", "arrow_atk", "arrow_def", "arrow_int", "arrow_eva", "arrow_hit" })
				{
					UnitTree(frame, side + "/status_arrow/" + arrow + ":UISprite");
				}
				for (int i = 1; i <= 7; i++)
				{
					UnitTree(frame, side + "/attribute/att" + i + "/Sprite:UISprite", side + "/attribute/att" + i + "/Label:UILabel");
				}
			}
			frame.transform.Find("one").gameObject.SetActive(false);
			frame.transform.Find("two").gameObject.SetActive(false);
			UnitButton(UnitTree(frame, "OverwriteButton"), window, "TapOverwriteFitment");
			UnitButton(UnitTree(frame, "ChangeButton"), window, "TapChangeFitment");
			UnitButton(UnitTree(frame, "CloseButton"), window, "TapCloseButton");
		}

		/// <summary>
		/// The evolution window (Prefabs/UnitCustom/UnitEvolutionWindow): the card, line, check-window and effect prefabs it
		/// lays out and opens, and its close button.
		/// </summary>
		static void PartsUnitEvolutionWindow(Component _cmp)
		{
			CmpUnitEvolutionWindow window = _cmp as CmpUnitEvolutionWindow;
			if (window == null || window.cardPrefab_ != null)
			{
				return;
			}
			window.cardPrefab_ = Template("UnitEvolutionUnitCard", go => go.AddComponent<CmpEvolutionUnitCard>());
			window.linePrefab_ = Template("UnitEvolutionLine", go =>
			{
				go.AddComponent<UISprite>();
				go.AddComponent<CmpUIEvolutionLine>();
			});
			window.checkWindowPrefab_ = Template("UnitEvolutionCheckWindow", go => go.AddComponent<CmpUIEvolutionCheckWindow>());
			window.effectPrefab_ = Template("UnitEvolutionEffect", go => go.AddComponent<CmpEvolutionEffectMain>());
			UnitButton(UnitTree(window.gameObject, "CloseButton"), window, "OnClickClose");
		}

		/// <summary>The evolution check: its "yes" button (a sprite the code renames), cancel and close, and the completion window it opens.</summary>
		static void PartsUIEvolutionCheckWindow(Component _cmp)
		{
			CmpUIEvolutionCheckWindow window = _cmp as CmpUIEvolutionCheckWindow;
			if (window == null || window.positiveBtnSprite_ != null)
			{
				return;
			}
			window.positiveBtnSprite_ = UnitPart<UISprite>(window.gameObject, "PositiveButton");
			UnitButton(window.positiveBtnSprite_.gameObject, window, "OnClickEvolution");
			UnitButton(UnitTree(window.gameObject, "CancelButton"), window, "OnClickCancel");
			UnitButton(UnitTree(window.gameObject, "CloseButton"), window, "OnClickClose");
			window.completePrefab_ = Template("UnitEvolutionCompleteWindow", go =>
			{
				CmpUIEvolutionCompleteWindow complete = go.AddComponent<CmpUIEvolutionCompleteWindow>();
				UnitButton(UnitTree(go, "CloseButton"), complete, "OnClickClose");
			});
		}

		/// <summary>A unit given away, as the confirmation window and the strengthening scene list it: its picture with the rarity pieces and colour, and its frame.</summary>
		static GameObject UnitMaterialUnitPrefab()
		{
			return Template("UnitMaterialUnit", go =>
			{
				go.AddComponent<UIPanel>();
				go.AddComponent<BoxCollider>();
				UnitTree(go, "Unit:UI2DSprite", "Unit/Piece:UI2DSprite", "Unit/Piece2:UI2DSprite", "Unit/Attribute:UISprite", "BG:UISprite");
				go.transform.Find("Unit/Attribute").gameObject.SetActive(false);
			});
		}

		/// <summary>A material item (CmpMaterialItem on a frame sprite that can be touched: its press and release go to OnTouchDown / OnTouchUp).</summary>
		static GameObject UnitMaterialItemPrefab()
		{
			return Template("UnitMaterialItem", go =>
			{
				go.AddComponent<UISprite>();
				go.AddComponent<BoxCollider>();
				CmpMaterialItem item = go.AddComponent<CmpMaterialItem>();
				UIEventTrigger trigger = go.AddComponent<UIEventTrigger>();
				trigger.onPress.Add(new EventDelegate(item, "OnTouchDown"));
				trigger.onRelease.Add(new EventDelegate(item, "OnTouchUp"));
			});
		}

		#endregion
	}
}
