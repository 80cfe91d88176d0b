// Stand-in for the scene files of hunting preparation (stage select, parties, ability decks, the story player and the
// scenario re-read): what their code looks up that the files would hold.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesHuntPrep(Dictionary<string, Action> _scenes)
		{
			_scenes["HuntingStageSelectScene"] = HuntingStageSelectScene;
			_scenes["HuntingPartyScene"] = HuntingPartyScene;
			_scenes["HuntingPartyFormationScene"] = HuntingPartyFormationScene;
			_scenes["HuntingAbilityFormationScene"] = HuntingAbilityFormationScene;
			_scenes["AbilityFormationScene"] = AbilityFormationScene;
			_scenes["HuntingStoryScene"] = () => HuntScene<CmpHuntingStoryScene>(UiRoot());
			// the re-read of past scenarios: no scene name appears in the code (a menu scene file would lead to it)
			_scenes["ScenarioRereadScene"] = ScenarioRereadScene;
		}

		#region helpers

		/// <summary>
		/// A scene whose main component sits on "RootObject/Script" (found by that path by the windows it opens, e.g.
		/// CmpHuntingPartySceneMain.LaodStart), under the scene's UI Root.
		/// </summary>
		static T HuntScene<T>(GameObject _uiRoot, Action<T> _setup = null) where T : Component
		{
			GameObject rootObject = new GameObject("RootObject");
			rootObject.transform.SetParent(_uiRoot.transform, false);
			GameObject script = new GameObject("Script");
			script.transform.SetParent(rootObject.transform, false);
			T cmp = script.AddComponent<T>();
			if (_setup != null)
			{
				_setup(cmp);
			}
			return cmp;
		}

		/// <summary>
		/// The cameras and touch manager of a scene whose items take touches through CmpTouchManager: the world's main
		/// camera (a hundred pixels a unit, as the scenes' hit checks count), the UI's camera "Camera" (a unit a pixel, the
		/// widgets' colliders are measured through it) and the touch manager.
		/// </summary>
		static void HuntTouch(GameObject _uiRoot)
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>().orthographicSize = Screen.height / 200f;
			Child<UICamera>(_uiRoot, "Camera").gameObject.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
			new GameObject("TouchManager").AddComponent<CmpTouchManager>();
		}

		/// <summary>A child object with a button whose click calls _onClick (as a scene's button wired in the inspector).</summary>
		static UIButton HuntButton(GameObject _parent, string _name, EventDelegate.Callback _onClick)
		{
			UIButton button = Child<UIButton>(_parent, _name);
			EventDelegate.Add(button.onClick, _onClick);
			return button;
		}

		#endregion

		#region HuntingStageSelectScene

		/// <summary>
		/// HuntingStageSelectScene: the Story / Weekly / Limited tabs, each a toggle of one group that shows its stage window
		/// (CmpHuntingStageSelectScene.OnToggleChange); the area and friend windows over them; the holders the party and
		/// ability windows (prefabs) are put under, each inside a panel the scene moves in and out.
		/// </summary>
		static void HuntingStageSelectScene()
		{
			GameObject root = UiRoot();
			Footer(root, CmpFooterMenu.STATUS.HUNTING);
			HuntScene<CmpHuntingStageSelectScene>(root, scene =>
			{
				GameObject main = scene.gameObject;
				GameObject tabs = new GameObject("Tabs");
				tabs.transform.SetParent(main.transform, false);
				string[] tabNames = { "Button_story", "Button_week", "Button_period" };
				CmpStageWindow[] windows = new CmpStageWindow[tabNames.Length];
				UIToggle[] toggles = new UIToggle[tabNames.Length];
				for (int i = 0; i < tabNames.Length; i++)
				{
					windows[i] = Child<CmpStageWindow>(main, "StageWindow" + i);
					toggles[i] = Child<UIToggle>(tabs, tabNames[i]);
					windows[i].myToggle_ = toggles[i];
				}
				for (int i = 0; i < tabNames.Length; i++)
				{
					UIToggle toggle = toggles[i];
					CmpStageWindow window = windows[i];
					// one group: the tab turned on turns the others off; each tab shows its window while on
					EventDelegate.Add(toggle.onChange, () =>
					{
						bool on = toggle.value;
						if (on)
						{
							for (int j = 0; j < toggles.Length; j++)
							{
								if (toggles[j] != toggle)
								{
									toggles[j].value = false;
									windows[j].gameObject.SetActive(false);
								}
							}
						}
						window.gameObject.SetActive(on);
						scene.OnToggleChange(window, on);
					});
				}
				scene.cmpStageWindowList_ = windows;

				scene.cmpAreaWindow_ = Child<CmpContentWindow>(main, "AreaWindow");
				scene.cmpAreaWindow_.parentWindow_ = windows[0];
				scene.cmpFriendWindow_ = Child<CmpFriendWindow>(main, "FriendWindow");
				scene.cmpFriendWindow_.parentWindow_ = windows[0];
				scene.cmpFriendWindow_.buttonStory_ = toggles[0].gameObject;
				scene.cmpFriendWindow_.buttonWeekly_ = toggles[1].gameObject;
				scene.cmpFriendWindow_.buttonPeriod_ = toggles[2].gameObject;

				// the endless dungeon's gate: a sprite whose collider takes the tap
				scene.endlessDungeonGate_ = Child<UI2DSprite>(main, "EndlessDungeonGate");
				scene.endlessDungeonGate_.gameObject.AddComponent<BoxCollider>();
				Button(scene.endlessDungeonGate_.gameObject, scene, "OnClickEndlessDungeonGate");
				scene.partyWindowObject_ = HuntHolder(main, "PartyPanel", "PartyWindow");
				scene.abilityWindowObject_ = HuntHolder(main, "AbilityPanel", "AbilityWindow");
			});
		}

		/// <summary>A holder object inside a panel of its own (the scene moves the panel to show and hide what the holder holds).</summary>
		static GameObject HuntHolder(GameObject _parent, string _panel, string _name)
		{
			GameObject panel = Child<UIPanel>(_parent, _panel).gameObject;
			GameObject holder = new GameObject(_name);
			holder.transform.SetParent(panel.transform, false);
			return holder;
		}

		/// <summary>The stage window's stage item (Prefabs/HuntingStageSelect/StageItem): its sprite, and its button calls OnItemClick.</summary>
		static void PartsStageItem(Component _cmp)
		{
			CmpStageItem item = _cmp as CmpStageItem;
			if (item == null || item.GetComponent<UIButton>() != null)
			{
				return;
			}
			item.gameObject.AddComponent<UI2DSprite>();
			EventDelegate.Add(item.gameObject.AddComponent<UIButton>().onClick, item.OnItemClick);
		}

		/// <summary>
		/// An area item (Prefabs/HuntingStageSelect/AreaItem): the item's button chooses the area, the information and
		/// delegation buttons open their windows; the bonus label sits on the bonus badge (Init hides the label's parent).
		/// </summary>
		static void PartsAreaItem(Component _cmp)
		{
			CmpAreaItem item = _cmp as CmpAreaItem;
			if (item == null || item.GetComponent<UIButton>() != null)
			{
				return;
			}
			GameObject go = item.gameObject;
			EventDelegate.Add(go.AddComponent<UIButton>().onClick, item.OnItemClick);
			item.infoBtn_ = HuntButton(go, "infoBtn_", item.OnInformationClick);
			item.autoBtn_ = HuntButton(go, "autoBtn_", item.OnDelegationClick);
			item.bonus_ = Child<UISprite>(go, "bonus_");
			item.bonusLabel_ = Child<UILabel>(Child<UISprite>(item.bonus_.gameObject, "BonusBase").gameObject, "bonusLabel_");
		}

		/// <summary>A friend item (Prefabs/HuntingStageSelect/FriendItem): the item's button chooses the friend, its info button shows them.</summary>
		static void PartsFriendItem(Component _cmp)
		{
			CmpFriendItem item = _cmp as CmpFriendItem;
			if (item == null || item.GetComponent<UIButton>() != null)
			{
				return;
			}
			EventDelegate.Add(item.gameObject.AddComponent<UIButton>().onClick, item.OnItemClick);
			HuntButton(item.gameObject, "InfoButton", item.OnItemInfoClick);
		}

		#endregion

		#region HuntingPartyScene, HuntingPartyFormationScene

		/// <summary>
		/// HuntingPartyScene: no class of its own; the formation base (CmpFormationBaseSceneMain) with the five unit decks
		/// (CmpHuntingPartySceneMain) on the same object, and the footer. The stage select's "Hunting" panel is hidden here.
		/// </summary>
		static void HuntingPartyScene()
		{
			GameObject root = UiRoot();
			Footer(root, CmpFooterMenu.STATUS.FORMATION);
			HuntScene<CmpFormationBaseSceneMain>(root, main =>
			{
				HuntPath(main.gameObject, "Hunting").SetActive(false);
				main.cmpHuntingPartySceneMain_ = main.gameObject.AddComponent<CmpHuntingPartySceneMain>();
			});
		}

		/// <summary>
		/// HuntingPartyFormationScene: the deck's formation on the left (CmpHuntingPartyUnitFormationAll), the owned units'
		/// scroll view whose items are dragged in (CmpHuntingPartyFormationMyUnit on it), the footer's OK and back, the
		/// windows (all reset, formation error) and the tutorial's parts; the cameras and the touch manager.
		/// </summary>
		static void HuntingPartyFormationScene()
		{
			GameObject root = UiRoot();
			HuntTouch(root);
			CmpFooterMenu footer = Footer(root, CmpFooterMenu.STATUS.FORMATION);
			HuntScene<CmpHuntingPartyFormationSceneMain>(root, main =>
			{
				GameObject go = main.gameObject;
				main.cmpFooter_ = footer;
				CmpHuntingPartyUnitFormationAll all = Child<CmpHuntingPartyUnitFormationAll>(go, "Left");
				all.cmpMain_ = main;
				main.objLeft_ = all.gameObject;
				main.window_ = Child<CmpHuntingPartyFormationWindow>(go, "Window");
				GameObject reset = HuntPath(main.window_.gameObject, "ResetWindow");
				HuntButton(reset, "YesButton", all.TapAllResetYes);
				HuntButton(reset, "NoButton", main.window_.TapCloseButton);
				main.unitScrollView_ = Child<CmpUnitScrollView>(go, "UnitScrollView");
				CmpHuntingPartyFormationMyUnit myUnit = main.unitScrollView_.gameObject.AddComponent<CmpHuntingPartyFormationMyUnit>();
				myUnit.cmpMain_ = main;
				Child<UIDragScrollView>(main.unitScrollView_.gameObject, "draggable");
				HuntButton(go, "AllResetButton", main.TapAllResetButton);
				main.objTutorial_ = HuntPath(go, "Tutorial");
				Child<CmpMoveCursorOnlyEffect>(HuntPath(main.objTutorial_, "UnitSet"), "Hand");
				HuntPath(main.objTutorial_, "UnitSet/myUnitFrame");
				HuntPath(main.objTutorial_, "Enter");
				main.objTutorial_.transform.Find("UnitSet").gameObject.SetActive(false);
				main.objTutorial_.transform.Find("Enter").gameObject.SetActive(false);
			});
		}

		/// <summary>The formation scene's window: the all-reset panel (its buttons are the scene's), and the error panel with its "Text".</summary>
		static void PartsHuntingPartyFormationWindow(Component _cmp)
		{
			CmpHuntingPartyFormationWindow window = _cmp as CmpHuntingPartyFormationWindow;
			if (window == null || window.errorWindow_ != null)
			{
				return;
			}
			window.resetWindow_ = HuntPath(window.gameObject, "ResetWindow");
			window.errorWindow_ = HuntPath(window.gameObject, "ErrorWindow");
			Child<UILabel>(window.errorWindow_, "Text");
			HuntButton(window.errorWindow_, "CloseButton", window.TapCloseButton);
		}

		#endregion

		#region HuntingAbilityFormationScene, AbilityFormationScene

		/// <summary>
		/// HuntingAbilityFormationScene: no class of its own; the formation base (CmpFormationBaseSceneMain) with the five
		/// ability decks (CmpAbilityFormationSceneMain) on the same object, and the footer. The "Hunting" panel is hidden here.
		/// </summary>
		static void HuntingAbilityFormationScene()
		{
			GameObject root = UiRoot();
			Footer(root, CmpFooterMenu.STATUS.FORMATION);
			HuntScene<CmpFormationBaseSceneMain>(root, main =>
			{
				HuntPath(main.gameObject, "Hunting").SetActive(false);
				main.cmpAbilityFormationSceneMain_ = main.gameObject.AddComponent<CmpAbilityFormationSceneMain>();
			});
		}

		/// <summary>
		/// AbilityFormationScene: the ability list (CmpAbilityScrollView) whose items are dragged onto the deck's ten slots
		/// (CmpAbilityMyFormation), the dragged icon ("Back/GetAbility"), the detail panel ("BG/Icon", "BG/BigText", "BG/Text",
		/// its detail button), the footer's OK and back, and the tutorial's parts; the cameras and the touch manager.
		/// </summary>
		static void AbilityFormationScene()
		{
			GameObject root = UiRoot();
			HuntTouch(root);
			CmpFooterMenu footer = Footer(root, CmpFooterMenu.STATUS.FORMATION);
			HuntScene<CmpAbilityFormationScene>(root, main =>
			{
				GameObject go = main.gameObject;
				main.cmpFooter_ = footer;
				main.objGetAbility_ = HuntPath(go, "GetAbility");
				Child<UI2DSprite>(Child<UISprite>(main.objGetAbility_, "Back").gameObject, "GetAbility");
				main.objGetAbility_.SetActive(false);
				main.dataWindow_ = HuntPath(go, "DataWindow");
				GameObject bg = Child<UISprite>(main.dataWindow_, "BG").gameObject;
				Child<UI2DSprite>(bg, "Icon");
				Child<UILabel>(bg, "BigText");
				Child<UILabel>(bg, "Text");
				HuntButton(bg, "DetailButton", main.TapDatail);
				main.objTutorial_ = HuntPath(go, "Tutorial");
				Child<CmpMoveCursorOnlyEffect>(HuntPath(main.objTutorial_, "AbilitySet"), "Hand");
				HuntPath(main.objTutorial_, "Enter");
				main.objTutorial_.transform.Find("AbilitySet").gameObject.SetActive(false);
				main.objTutorial_.transform.Find("Enter").gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// The ability list: its clipping "Scroll View" (with "nounit"), the back "bg" the slots' drop is measured against,
		/// "sort_label", the mode button "btn_change", the sort window with a button named after each switch, target and
		/// order, and the list item's prefab.
		/// </summary>
		static void PartsAbilityScrollView(Component _cmp)
		{
			CmpAbilityScrollView view = _cmp as CmpAbilityScrollView;
			if (view == null || view.listItem_ != null)
			{
				return;
			}
			GameObject go = view.gameObject;
			GameObject scroll = Child<UIScrollView>(go, "Scroll View").gameObject;
			HuntPath(scroll, "nounit").SetActive(false);
			UISprite back = Child<UISprite>(go, "bg");
			back.width = 760;
			back.height = 600;
			Child<UILabel>(HuntPath(go, "sort_label"), "Label");
			CmpAbilityScrollViewChange change = Child<CmpAbilityScrollViewChange>(go, "btn_change");
			change.scrollView_ = scroll;
			EventDelegate.Add(change.gameObject.AddComponent<UIButton>().onClick, change.OnTap);
			view.window_sort_ = HuntPath(go, "window_sort");
			List<string> sortButtons = new List<string>(Enum.GetNames(typeof(CmpAbilityScrollView.LABEL_SWITCH)));
			sortButtons.AddRange(Enum.GetNames(typeof(CmpAbilityScrollView.LABEL_SORT_TARGET)));
			sortButtons.AddRange(Enum.GetNames(typeof(CmpAbilityScrollView.LABEL_SORT)));
			foreach (string name in sortButtons)
			{
				Child<UIButton>(view.window_sort_, name).gameObject.AddComponent<UISprite>();
			}
			view.window_sort_.SetActive(false);
			view.listItem_ = EnginePlayer.MakePrefab("AbilityListItem", p => p.AddComponent<CmpAbilityListItem>().gameObject.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0f));
		}

		/// <summary>The deck's slots: the slot's prefab.</summary>
		static void PartsAbilityMyFormation(Component _cmp)
		{
			CmpAbilityMyFormation formation = _cmp as CmpAbilityMyFormation;
			if (formation != null && formation.preAbilityMyFormation_ == null)
			{
				formation.preAbilityMyFormation_ = EnginePlayer.MakePrefab("AbilityMyFormation", p => p.AddComponent<CmpAbilityMyFormationItem>().gameObject.AddComponent<BoxCollider>().size = new Vector3(108f, 90f, 0f));
			}
		}

		#endregion

		#region the story player (Prefabs/Adventure/AdventurePanel)

		/// <summary>
		/// The story player: the panel a tap on advances the story (screenPanel_), its skip button (a click on it skips),
		/// and its two characters "CharA" and "CharB" (CmpAdventureChar tells its side by its name).
		/// </summary>
		static void PartsAdventureMain(Component _cmp)
		{
			CmpAdventureMain main = _cmp as CmpAdventureMain;
			if (main == null || main.screenPanel_ != null)
			{
				return;
			}
			main.screenPanel_ = Child<UIButton>(main.gameObject, "screenPanel_");
			main.cmpSkip_ = Child<CmpAdventureSkipButton>(main.gameObject, "cmpSkip_");
			main.cmpCharA_ = Child<CmpAdventureChar>(main.gameObject, "CharA");
			main.cmpCharB_ = Child<CmpAdventureChar>(main.gameObject, "CharB");
		}

		/// <summary>A character's emotion mark: its sprite and its body on its own object (CmpAdventureEmotion.Start takes them from there).</summary>
		static void PartsAdventureEmotion(Component _cmp)
		{
			CmpAdventureEmotion emotion = _cmp as CmpAdventureEmotion;
			if (emotion == null || emotion.GetComponent<UI2DSprite>() != null)
			{
				return;
			}
			emotion.gameObject.AddComponent<UI2DSprite>();
			emotion.gameObject.AddComponent<Rigidbody2D>();
		}

		#endregion

		#region ScenarioRereadScene

		/// <summary>
		/// The scenario re-read (CmpScenarioRereadSceneMain): the chapters' scroll view and grid, the stories' scroll view
		/// with its grid, the "none" notice, the main panel and the background, the back button and the footer.
		/// </summary>
		static void ScenarioRereadScene()
		{
			GameObject root = UiRoot();
			Footer(root, CmpFooterMenu.STATUS.DEFAULT);
			HuntScene<CmpScenarioRereadSceneMain>(root, main =>
			{
				main.objMain_ = HuntPath(main.gameObject, "Main");
				main.chapterScrollView_ = Child<UIScrollView>(main.objMain_, "ChapterScrollView");
				main.chapterGrid_ = Child<UIGrid>(main.chapterScrollView_.gameObject, "Grid");
				main.storyScrollView_ = Child<UIScrollView>(main.objMain_, "StoryScrollView");
				Child<UIGrid>(main.storyScrollView_.gameObject, "Grid");
				main.objListNone_ = HuntPath(main.objMain_, "ListNone");
				HuntButton(main.objMain_, "BackButton", main.TapBackButton);
				main.preChapter_ = EnginePlayer.MakePrefab("ChapterItem", p => p.AddComponent<CmpScenarioRereadChapterItem>());
			});
		}

		/// <summary>
		/// A chapter: its button opens the chapter's stories; its story item's prefab is a button with its name's label.
		/// The scroll view and grid the stories go in are the scene's (SetStoryList hands them over).
		/// </summary>
		static void PartsScenarioRereadChapterItem(Component _cmp)
		{
			CmpScenarioRereadChapterItem item = _cmp as CmpScenarioRereadChapterItem;
			if (item == null || item.preStoryItem_ != null)
			{
				return;
			}
			EventDelegate.Add(item.gameObject.AddComponent<UIButton>().onClick, item.TapChapter);
			item.storyScrollView_ = HuntEmpty<UIScrollView>();
			item.storyItemParent_ = HuntEmpty<UIGrid>();
			item.preStoryItem_ = EnginePlayer.MakePrefab("StoryItem", p =>
			{
				p.AddComponent<UIButton>();
				p.AddComponent<UIDragScrollView>();
				Child<UILabel>(p, "Label");
			});
		}

		#endregion

		#region the party window (CmpHuntingPartySceneMain)

		/// <summary>
		/// A field the scene or prefab file leaves empty although its type would be wired: a destroyed reference, which reads
		/// as null to the game (Unity's "== null" rule) and which the engine's wiring leaves alone.
		/// </summary>
		static T HuntEmpty<T>() where T : Component
		{
			GameObject holder = new GameObject("(none)");
			holder.SetActive(false);
			T cmp = holder.AddComponent<T>();
			UnityEngine.Object.DestroyImmediate(holder);
			return cmp;
		}

		/// <summary>
		/// The five unit decks (HuntingPartyScene, and the stage select's Prefabs/UnitCustom/AllPartyUnit): the carousel
		/// "Scroll View/Grid" the party items are added under, "draggable", the "Hunting" panel (the stage select's place
		/// name "PlaceFrame/Text" and its go button) and the tutorial's buttons; objParty_ is the party item's prefab.
		/// </summary>
		static void PartsHuntingPartySceneMain(Component _cmp)
		{
			CmpHuntingPartySceneMain main = _cmp as CmpHuntingPartySceneMain;
			if (main == null || main.gridCenter_ != null)
			{
				return;
			}
			GameObject go = main.gameObject;
			main.scrollView_ = Child<UIScrollView>(go, "Scroll View");
			main.gridCenter_ = HuntCarousel(main, main.scrollView_.gameObject);
			GameObject buttons = HuntPath(go, "Party/ButtonPanel");
			HuntButton(buttons, "AutoFormationButton", main.TapFomationButton).gameObject.AddComponent<BoxCollider>();
			HuntButton(buttons, "DrawChangeButton", main.TapDrawChangeButton).gameObject.AddComponent<BoxCollider>();
			HuntPath(go, "Party/TutorialPanel").SetActive(false);
			main.objParty_ = EnginePlayer.MakePrefab("PartyUnit", p => p.AddComponent<CmpHuntingParty>());
		}

		/// <summary>
		/// What a deck carousel (CmpFormationConfirmation) looks up: "Scroll View/Grid" (a grid centring on one deck) under
		/// _scrollView, "draggable", and the "Hunting" panel the stage select shows (its place name "PlaceFrame/Text",
		/// its go and back buttons). Answers the grid's UICenterOnChild.
		/// </summary>
		static UICenterOnChild HuntCarousel(CmpFormationConfirmation _main, GameObject _scrollView)
		{
			GameObject go = _main.gameObject;
			GameObject grid = Child<UIGrid>(_scrollView, "Grid").gameObject;
			UICenterOnChild center = grid.AddComponent<UICenterOnChild>();
			Child<UIEventTrigger>(go, "draggable").gameObject.AddComponent<UIDragScrollView>();

			_main.panel_Hunting_ = HuntPath(go, "Hunting");
			Child<UILabel>(HuntPath(_main.panel_Hunting_, "PlaceFrame"), "Text").width = 600;
			EventDelegate.Callback go_ = _main is CmpHuntingPartySceneMain ? (EventDelegate.Callback)((CmpHuntingPartySceneMain)_main).TapGoButton : ((CmpAbilityFormationSceneMain)_main).TapGoButton;
			UIButton goButton = HuntButton(_main.panel_Hunting_, "GoButton", go_);
			goButton.gameObject.AddComponent<UISprite>();
			_main.collider_goHunting_ = goButton.gameObject.AddComponent<BoxCollider>();
			HuntButton(_main.panel_Hunting_, "BackButton", _main.TapBackButton);
			return center;
		}

		/// <summary>The object at _path under _parent, made (blank) where missing.</summary>
		static GameObject HuntPath(GameObject _parent, string _path)
		{
			Transform cur = _parent.transform;
			foreach (string name in _path.Split('/'))
			{
				Transform next = cur.Find(name);
				if (next == null)
				{
					next = new GameObject(name).transform;
					next.SetParent(cur, false);
				}
				cur = next;
			}
			return cur.gameObject;
		}

		/// <summary>
		/// The five ability decks (HuntingAbilityFormationScene, and the stage select's Prefabs/AbilityCustom/AbilityFormationAll):
		/// the carousel is the scroll view's CmpAbilityFormationScrollView; the tutorial's "Formation/Button/AutoFormationButton"
		/// and "Formation/TutorialPanel".
		/// </summary>
		static void PartsAbilityFormationSceneMain(Component _cmp)
		{
			CmpAbilityFormationSceneMain main = _cmp as CmpAbilityFormationSceneMain;
			if (main == null || main.cmpScrollView_ != null)
			{
				return;
			}
			GameObject go = main.gameObject;
			main.cmpScrollView_ = Child<CmpAbilityFormationScrollView>(go, "Scroll View");
			main.cmpScrollView_.gameObject.AddComponent<UIScrollView>();
			HuntCarousel(main, main.cmpScrollView_.gameObject);
			HuntButton(HuntPath(go, "Formation/Button"), "AutoFormationButton", main.TapFomationButton).gameObject.AddComponent<BoxCollider>();
			HuntPath(go, "Formation/TutorialPanel").SetActive(false);
		}

		/// <summary>The ability deck carousel: its deck item's prefab.</summary>
		static void PartsAbilityFormationScrollView(Component _cmp)
		{
			CmpAbilityFormationScrollView view = _cmp as CmpAbilityFormationScrollView;
			if (view != null && view.abilityFormation_prefab == null)
			{
				view.abilityFormation_prefab = EnginePlayer.MakePrefab("AbilityFormation", p => p.AddComponent<CmpAbilityFormationData>());
			}
		}

		/// <summary>An ability deck item: its slot's prefab.</summary>
		static void PartsAbilityFormationData(Component _cmp)
		{
			CmpAbilityFormationData data = _cmp as CmpAbilityFormationData;
			if (data != null && data.ability_prefab == null)
			{
				data.ability_prefab = EnginePlayer.MakePrefab("AbilityData", p => p.AddComponent<CmpAbilityData>());
			}
		}

		/// <summary>A party item: its left side draws the deck's formation, its right side the units' small states.</summary>
		static void PartsHuntingParty(Component _cmp)
		{
			CmpHuntingParty party = _cmp as CmpHuntingParty;
			if (party == null || party.objLeft_ != null)
			{
				return;
			}
			party.objLeft_ = Child<CmpHuntingPartyUnitFormationAll>(party.gameObject, "Left").gameObject;
		}

		/// <summary>The formation drawing: its member count "UnitMax"; cmpMain_ is the formation scene's main where it has one, empty in a party item.</summary>
		static void PartsHuntingPartyUnitFormationAll(Component _cmp)
		{
			CmpHuntingPartyUnitFormationAll all = _cmp as CmpHuntingPartyUnitFormationAll;
			if (all == null || all.transform.Find("UnitMax") != null)
			{
				return;
			}
			if (ReferenceEquals(all.cmpMain_, null))
			{
				all.cmpMain_ = all.GetComponentInParent<CmpHuntingPartyFormationSceneMain>() ?? HuntEmpty<CmpHuntingPartyFormationSceneMain>();
			}
			Child<CmpHuntingPartyFormationNumUnit>(all.gameObject, "UnitMax");
		}

		/// <summary>
		/// One cell of a formation (Prefabs/UnitCustom/UnitFormation): "Ground" (its frame), "Ground/Unit" (the unit's picture)
		/// with its "ReleaseButton", "Ground/Select" (the selection frame), the piece and the two colour marks.
		/// </summary>
		static void PartsHuntingPartyUnitFormation(Component _cmp)
		{
			CmpHuntingPartyUnitFormation cell = _cmp as CmpHuntingPartyUnitFormation;
			if (cell == null || cell.sprite_ground_ != null)
			{
				return;
			}
			cell.sprite_ground_ = Child<UISprite>(cell.gameObject, "Ground");
			GameObject ground = cell.sprite_ground_.gameObject;
			ground.AddComponent<BoxCollider>().size = new Vector3(120f, 120f, 0f);
			cell.sprite_unit_ = Child<UI2DSprite>(ground, "Unit");
			Child<UIButton>(cell.sprite_unit_.gameObject, "ReleaseButton");
			new GameObject("Select") { transform = { parent = ground.transform } }.SetActive(false);
			cell.sprite_piece_ = Child<UI2DSprite>(ground, "Piece");
			cell.sprite_piece_big_ = Child<UI2DSprite>(ground, "PieceBig");
			cell.sprite_color_ = new[] { Child<UISprite>(ground, "Color0"), Child<UISprite>(ground, "Color1") };
		}

		/// <summary>The deck's member count ("UnitMax"): a mark for each of the six members ("NumUnit0".."NumUnit5").</summary>
		static void PartsHuntingPartyFormationNumUnit(Component _cmp)
		{
			CmpHuntingPartyFormationNumUnit num = _cmp as CmpHuntingPartyFormationNumUnit;
			if (num == null || num.transform.Find("NumUnit0") != null)
			{
				return;
			}
			for (int i = 0; i < 6; i++)
			{
				Child<UISprite>(num.gameObject, "NumUnit" + i);
			}
		}

		/// <summary>
		/// The area information window: its close button; dropItemPrefab_ is the drop item's prefab (its widget, and its drag
		/// moving the drops' scroll view).
		/// </summary>
		static void PartsAreaInfoWindow(Component _cmp)
		{
			CmpAreaInfoWindow window = _cmp as CmpAreaInfoWindow;
			if (window == null || window.dropItemPrefab_ != null)
			{
				return;
			}
			window.closeButton_ = Button(window.gameObject, "closeButton_", window, "OnCloseButton");
			window.dropItemPrefab_ = EnginePlayer.MakePrefab("AreaDropItem", p =>
			{
				p.AddComponent<CmpAreaDropItem>();
				p.AddComponent<UIWidget>();
				p.AddComponent<UIDragScrollView>();
			});
		}

		/// <summary>The endless dungeon window's challenge and back buttons.</summary>
		static void PartsEndlessDungeonWindow(Component _cmp)
		{
			CmpEndlessDungeonWindow window = _cmp as CmpEndlessDungeonWindow;
			if (window != null && window.transform.Find("ChallengeButton") == null)
			{
				Button(window.gameObject, "ChallengeButton", window, "OnChallengeButton");
				Button(window.gameObject, "BackButton", window, "OnCloseBackButton");
			}
		}

		/// <summary>A deck carousel's arrows: each a sprite with its collider (SetEnabledArrowTouch turns both off) and a button calling its touch.</summary>
		static void PartsHuntingPartyArrow(Component _cmp)
		{
			CmpHuntingPartyArrow arrow = _cmp as CmpHuntingPartyArrow;
			if (arrow == null || arrow.rightArrow_ != null)
			{
				return;
			}
			arrow.rightArrow_ = Button(arrow.gameObject, "rightArrow_", arrow, "Touch_RightArrow").gameObject;
			arrow.rightArrow_.AddComponent<UISprite>();
			arrow.leftArrow_ = Button(arrow.gameObject, "leftArrow_", arrow, "Touch_LeftArrow").gameObject;
			arrow.leftArrow_.AddComponent<UISprite>();
		}

		#endregion
	}
}
