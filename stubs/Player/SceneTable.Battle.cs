// Stand-in for the Unity player's scene files of the hunting battle and its results: HuntingScene
// (CmpHuntingScene on "RootObject/Script", its camera carrying CmpCameraZoom), HuntingResultScene,
// HuntingEndlessResultScene and the joint-attack cut-in HuntingEffectScene. Only what their code looks up by name,
// the arrays it indexes, which component a base-typed field holds, and values the scene files set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesBattle(Dictionary<string, Action> _scenes)
		{
			_scenes["HuntingScene"] = HuntingScene;
			_scenes["HuntingResultScene"] = () =>
			{
				UiRoot();
				BattleNode(new GameObject("RootObject"), "Script").AddComponent<HuntingResultScene>();
			};
			// the joint-attack cut-in, loaded over the battle: its overlay hidden until a cut-in starts
			_scenes["HuntingEffectScene"] = () =>
			{
				CmpHuntingEffectScene effect = new GameObject("HuntingEffectScene").AddComponent<CmpHuntingEffectScene>();
				effect.rootObject_ = BattleNode(effect.gameObject, "Root");
				effect.rootObject_.SetActive(false);
			};
			_scenes["HuntingEndlessResultScene"] = () =>
			{
				GameObject ui = UiRoot();
				CmpHuntingEndlessResultSceneMain main = BattleNode(new GameObject("RootObject"), "Script").AddComponent<CmpHuntingEndlessResultSceneMain>();
				main.cmpResultWindow_ = Child<CmpHuntEndlessResultWindow>(BattleNode(ui, "Result"), "ResultWindow");
			};
		}

		#region HuntingScene

		/// <summary>
		/// HuntingScene: the main camera (CmpHuntingScene._Awake reads its CmpCameraZoom), the UI Root, and the scene's
		/// main component on "RootObject/Script".
		/// </summary>
		static void HuntingScene()
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<CmpCameraZoom>();
			// the touch manager that turns the finger's touches on the field into the touch area's events (a unit dragged)
			new GameObject("TouchManager").AddComponent<CmpTouchManager>();

			UiRoot();
			BattleNode(new GameObject("RootObject"), "Script").AddComponent<CmpHuntingScene>();
		}

		/// <summary>
		/// What HuntingScene's file wires into its main component: the grid, the unit, player and gimmick managers on the
		/// field, the UI under "UI Root" (wave info and notices, the player's ability list and MP gauge, the pause, menu
		/// and speed buttons, the unit action info with its three rows), and the references between them that the
		/// file sets (the ability drag knows the grid and both managers; the camera scroll and notices know the camera;
		/// the touch area hands the player's drags and flicks to the scene).
		/// </summary>
		static void PartsHuntingScene(Component _cmp)
		{
			CmpHuntingScene scene = _cmp as CmpHuntingScene;
			if (scene == null || scene.cmpSquares_ != null)
			{
				return;
			}
			Camera camera = Camera.main;
			CmpCameraZoom zoom = camera.GetComponent<CmpCameraZoom>();
			zoom.cameraNearSize_ = 3f;
			zoom.cameraMiddleSize_ = 4f;
			zoom.cameraFarSize_ = 5f;
			zoom.animationSpeed_ = 1f;

			GameObject field = new GameObject("Field");
			scene.stageSpriteRenderer_ = Child<SpriteRenderer>(field, "Stage");
			scene.cmpSquares_ = Child<Battle.CmpSquares>(field, "Squares");
			scene.unitManager_ = Child<Battle.CmpBattleUnitManager>(field, "UnitManager");
			scene.gimmickManager_ = Child<Battle.CmpGimmickManager>(field, "GimmickManager");
			scene.cmpCameraScroll_ = Child<Battle.CmpCameraScroll>(field, "CameraScroll");
			scene.cmpCameraScroll_.targetCamera_ = camera;
			CmpHuntingTouchAction touchArea = Child<CmpHuntingTouchAction>(field, "TouchArea");
			touchArea.scene_ = scene;
			// the area the touch manager hands the field's touches to covers the whole field
			touchArea.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(100f, 100f);

			GameObject ui = GameObject.Find("UI Root");
			GameObject hud = BattleNode(ui, "Hunting");
			scene.cmpWaveInfo_ = Child<CmpWaveInfo>(hud, "WaveInfo");
			scene.cmpWaveNotice_ = Child<CmpWaveNotice>(hud, "WaveNotice");
			scene.cmpWaveNotice_.camera_ = camera;
			scene.uiPauseButton_ = Child<CmpPauseButton>(hud, "PauseButton");
			scene.uiMenuButton_ = Child<CmpHuntMenuButton>(hud, "MenuButton");
			Child<CmpGameSpeedButton>(hud, "SpeedButton");
			scene.uiMenuWindow_ = Child<CmpHuntMenuWindow>(hud, "MenuWindow");
			scene.OtherObjectParent_ = BattleNode(ui, "Other");

			Battle.CmpPlayerManager player = Child<Battle.CmpPlayerManager>(hud, "PlayerManager");
			scene.playerManager_ = player;
			player.huntingScene_ = scene;
			// the charge gauge a held ability fills (the tutorial's charge lesson waits for it)
			player.cmpAbilityCharge_ = Child<CmpAbilityCharge>(hud, "AbilityCharge");
			// the drag control is also the drag-drop root that holds a dragged ability (nothing else below it)
			CmpAbilityDragControll drag = Child<CmpAbilityDragControll>(hud, "DragControl");
			drag.gameObject.AddComponent<CmpUIDragDropRoot>();
			drag.gameObject.AddComponent<UIDragDropRoot>();
			drag.cmpSquares_ = scene.cmpSquares_;
			drag.cmpPlayerManager_ = player;
			drag.cmpUnitManager_ = scene.unitManager_;
			drag.arrow_ = Child<CmpGuideArrow>(hud, "GuideArrow");
			drag.shortageEffect_ = Child<Battle.CmpAbilityShortageEffect>(hud, "ShortageEffect");
			player.dragControl_ = drag;
			player.abilityEffectArea_ = BattleNode(field, "AbilityEffectArea");
			drag.abilityEffectArea_ = player.abilityEffectArea_;

			CmpUnitActionInfo info = Child<CmpUnitActionInfo>(hud, "UnitActionInfo");
			info.itemList_ = new CmpUnitActionInfoItem[3];
			for (int i = 0; i < info.itemList_.Length; i++)
			{
				info.itemList_[i] = Child<CmpUnitActionInfoItem>(info.gameObject, "Item" + i);
			}
			scene.unitActionInfo_ = info;
		}

		/// <summary>The grid: its polygon mesh below it and its square-colour manager beside it (CmpSquares.Awake finds both).</summary>
		static void PartsBattleSquares(Component _cmp)
		{
			Battle.CmpSquares squares = _cmp as Battle.CmpSquares;
			if (squares == null || squares.GetComponentInChildren<CmpPolygonMeshCreator>() != null)
			{
				return;
			}
			GameObject mesh = BattleNode(squares.gameObject, "Mesh");
			mesh.AddComponent<MeshFilter>();
			mesh.AddComponent<MeshRenderer>();
			// the square's texture is CmpSquares.SizeWidth × SizeHeight pixels: the squares are laid that far apart
			mesh.AddComponent<CmpPolygonMeshCreator>().textureSize_ = new Vector2(Battle.CmpSquares.SizeWidth, Battle.CmpSquares.SizeHeight);
			squares.gameObject.AddComponent<CmpSquareColorManager>().prefab_ = PrefabTable.Get("Prefabs/Hunting/SquareColorItem");
		}

		/// <summary>
		/// The pause and menu buttons are sprites with a button (their Awake takes both from their own object; the button's
		/// collider comes with it, PartsCollider); the menu button's click opens the menu.
		/// </summary>
		static void PartsBattleButtons(Component _cmp)
		{
			if ((_cmp is CmpPauseButton || _cmp is CmpHuntMenuButton || _cmp is CmpGameSpeedButton) && _cmp.GetComponent<UISprite>() == null)
			{
				_cmp.gameObject.AddComponent<UISprite>();
				UIButton button = _cmp.gameObject.AddComponent<UIButton>();
				if (_cmp is CmpHuntMenuButton)
				{
					button.onClick.Add(new EventDelegate((CmpHuntMenuButton)_cmp, "OnMenuButton"));
				}
			}
		}

		/// <summary>
		/// The player's ability list: a clipped scroll view (UIPanel) with its anchor, the wrap content holding the
		/// ability icons, and the centre and point anchors the scroll snaps to.
		/// </summary>
		static void PartsBattleAbilityScroll(Component _cmp)
		{
			CmpAbilityScrollControl control = _cmp as CmpAbilityScrollControl;
			if (control == null || control.scrollView_ != null)
			{
				return;
			}
			GameObject holder = BattleNode(control.gameObject, "AbilityScroll");
			UIScrollView view = Child<UIScrollView>(holder, "Scroll View");
			view.gameObject.AddComponent<UIPanel>();
			view.movement = UIScrollView.Movement.Vertical;
			UIWrapContent wrap = Child<UIWrapContent>(view.gameObject, "WrapContent");
			holder.AddComponent<UIDragScrollView>();
			CmpUIAbilityScroll scroll = holder.AddComponent<CmpUIAbilityScroll>();
			scroll.scrollView = view;
			scroll.scrollAnchor = BattleNode(holder, "Anchor");
			scroll.WrapContent = wrap;
			scroll.CenterAnchor = BattleNode(holder, "CenterAnchor").transform;
			scroll.PointAnchor = BattleNode(holder, "PointAnchor").transform;
			control.scrollView_ = scroll;
			control.wrapContent_ = wrap;
			control.abilityListObject_ = wrap.gameObject;
		}

		/// <summary>
		/// Each tween control of the battle's screens drives a tween on its own object (UITweener is abstract: the scene
		/// file names the tween; a scale tween of 0.2 s stands for it), so that its finish is reported.
		/// </summary>
		static void PartsBattleTweenControl(Component _cmp)
		{
			CmpUITweenControl control = _cmp as CmpUITweenControl;
			if (control == null || control.uiTweener_ != null || !BattleScenes.Contains(Application.loadedLevelName))
			{
				return;
			}
			TweenScale tween = control.gameObject.GetComponent<TweenScale>() ?? control.gameObject.AddComponent<TweenScale>();
			tween.duration = 0.2f;
			control.uiTweener_ = tween;
		}

		/// <summary>The "MP shortage" notice's text is a prefab holding a label.</summary>
		static void PartsBattleShortageEffect(Component _cmp)
		{
			Battle.CmpAbilityShortageEffect effect = _cmp as Battle.CmpAbilityShortageEffect;
			if (effect == null || effect.textPrefab_ != null)
			{
				return;
			}
			effect.textPrefab_ = EnginePlayer.MakePrefab("ShortageText", go => Child<UILabel>(go, "Label"));
		}

		static readonly HashSet<string> BattleScenes = new HashSet<string> { "HuntingScene", "HuntingResultScene", "HuntingEndlessResultScene", "HuntingEffectScene" };

		#endregion

		#region HuntingResultScene

		/// <summary>
		/// HuntingResultScene's file: the EXP window and the item window under "UI Root", the root the gamble dice is
		/// shown in, the dialog parent, the new-unit window, the reward, friend and area-complete windows.
		/// </summary>
		static void PartsHuntingResultScene(Component _cmp)
		{
			HuntingResultScene scene = _cmp as HuntingResultScene;
			if (scene == null || scene.resultWindow_ != null)
			{
				return;
			}
			GameObject ui = GameObject.Find("UI Root");
			GameObject result = BattleNode(ui, "Result");
			scene.resultWindow_ = Child<CmpHuntResultExpWindow>(result, "ExpWindow");
			scene.itemWindow_ = Child<CmpHuntResultItemWindow>(result, "ItemWindow");
			scene.gambleDiceRoot_ = BattleNode(result, "GambleDice");
			scene.dialogParent_ = BattleNode(ui, "Dialogs").transform;
			// a new unit dropped is shown by the gacha's new-unit window, hidden until then (CmpNewUnitControl.RequestShow)
			scene.cmpNewUnitControl_ = Child<CmpNewUnitControl>(result, "NewUnitControl");
			GameObject newUnit = BattleNode(scene.cmpNewUnitControl_.gameObject, "GetNewUnit");
			GatshaNewUnit(newUnit);
			newUnit.SetActive(false);
			scene.cmpNewUnitControl_.cmpGetNewUnit_ = newUnit.GetComponent<CmpGetNewUnit>();
		}

		/// <summary>The EXP window holds a card for each cell of a party (nine), found by CmpHuntResultExpWindow.Awake, and its next button.</summary>
		static void PartsBattleExpWindow(Component _cmp)
		{
			CmpHuntResultExpWindow window = _cmp as CmpHuntResultExpWindow;
			if (window == null || window.expCardParent_ != null)
			{
				return;
			}
			window.nextButton_ = Button(window.gameObject, "nextButton_", window, "OnClickNextButton");
			window.expCardParent_ = BattleNode(window.gameObject, "Cards");
			for (int i = 0; i < 9; i++)
			{
				Child<CmpExpCard>(window.expCardParent_, "Card" + i);
			}
		}

		/// <summary>The item window holds a drop item for each of the result's drops (HuntingResultScene.DROP_ITEM_MAX), its completion and gamble buttons.</summary>
		static void PartsBattleItemWindow(Component _cmp)
		{
			CmpHuntResultItemWindow window = _cmp as CmpHuntResultItemWindow;
			if (window == null || window.dropItemParent_ != null)
			{
				return;
			}
			window.completionButton_ = Button(window.gameObject, "completionButton_", window, "OnClickCompletionButton");
			window.gambleButtonObj_ = Button(window.gameObject, "gambleButtonObj_", window, "OnClickGambleButton").gameObject;
			window.dropItemParent_ = BattleNode(window.gameObject, "DropItems");
			for (int i = 0; i < HuntingResultScene.DROP_ITEM_MAX; i++)
			{
				Child<CmpDropItem>(window.dropItemParent_, "Item" + i);
			}
		}

		/// <summary>
		/// A dialog's buttons (negative, positive, close) call its handlers, as its prefab wires them, so that the
		/// player can tap them by their path.
		/// </summary>
		static void PartsDialogButtons(Component _cmp)
		{
			CmpUIDialog dialog = _cmp as CmpUIDialog;
			if (dialog == null || dialog.positiveButton_ != null)
			{
				return;
			}
			dialog.negativeButton_ = Child<UIButton>(dialog.gameObject, "negativeButton_");
			dialog.negativeButton_.onClick.Add(new EventDelegate(dialog.OnNegativeButton));
			dialog.positiveButton_ = Child<UIButton>(dialog.gameObject, "positiveButton_");
			dialog.positiveButton_.onClick.Add(new EventDelegate(dialog.OnPositiveButton));
			dialog.closeButton_ = Child<UIButton>(dialog.gameObject, "closeButton_");
			dialog.closeButton_.onClick.Add(new EventDelegate(dialog.OnCloseButton));
		}

		#endregion

		#region helpers

		/// <summary>A plain child object.</summary>
		static GameObject BattleNode(GameObject _parent, string _name)
		{
			GameObject obj = new GameObject(_name);
			obj.transform.SetParent(_parent.transform, false);
			return obj;
		}

		#endregion
	}
}
