// Stand-in for the territory war's scene files (TerritoryScene, WarInfoScene, WarScene): what their code looks up that
// the files would hold — objects found by name, the parts of windows and lists, array lengths, the world's camera
// and touch manager, the positions of the war's unit and field stands.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesWar(Dictionary<string, Action> _scenes)
		{
			_scenes["TerritoryScene"] = TerritoryScene;
			_scenes["WarInfoScene"] = () => Scene<CmpTerritoryInfoScene>("WarInfoScene", WarInfoScene);
			_scenes["WarScene"] = WarScene;
		}

		#region TerritoryScene

		/// <summary>
		/// TerritoryScene: the map (background and the fields, sprites of the world read by the touch manager), the sign-boards,
		/// the food and gold bars, the simple ranking (a panel that slides, with its line's prefab), the footer, the attack
		/// window and the notices; its UI is split into DefaultUI, BlankUI and EffectUI (found by name).
		/// </summary>
		static void TerritoryScene()
		{
			WarWorld();
			Scene<CmpTerritoryScene>("TerritoryScene", scene =>
			{
				GameObject root = scene.transform.parent.gameObject;
				scene.objUIRoot_ = root;
				GameObject defaultUi = WarObject(root, "DefaultUI");
				WarObject(root, "BlankUI");
				WarObject(root, "EffectUI");
				scene.cmpBarFood_ = WarStatusBar(defaultUi, "Food");
				scene.cmpBarGold_ = WarStatusBar(defaultUi, "Gold");
				scene.cmpWarInfo_ = Child<CmpTerritorySignbordWarInfo>(defaultUi, "WarInfo");
				scene.cmpWarPhase_ = Child<CmpTerritorySignbordWarPhase>(defaultUi, "WarPhase");
				scene.cmpWarPhaseRanking_ = Child<CmpTerritorySignbordPhaseRanking>(defaultUi, "PhaseRanking");
				scene.cmpWarPhasePoints_ = Child<CmpTerritorySignbordPhasePoints>(defaultUi, "PhasePoints");
				scene.cmpSimpleRanking_ = Child<CmpSimpleRanking>(defaultUi, "SimpleRanking");
				scene.cmpSimpleRanking_.gameObject.AddComponent<CmpUITweenControl>();
				scene.cmpSimpleRanking_.simpleRankingItemPlefab_ = EnginePlayer.MakePrefab("SimpleRankingItem", go => go.AddComponent<CmpSimpleRankingItem>());
				scene.cmpFooterMenu_ = Footer(defaultUi, CmpFooterMenu.STATUS.DEFAULT);
				scene.cmpTerriroryAttackWindow_ = WarAttackWindow(root);
				scene.noticeManager_ = Child<CmpWarNoticeManager>(root, "NoticeManager");
				scene.objTeritoryFieldParent_ = new GameObject("TerritoryFields");
				scene.cmpBackground_ = new GameObject("Background").AddComponent<CmpTerritoryBackGround>();
			});
		}

		/// <summary>
		/// The attack window (closed): the opponent, the rewards (food, gold, material panels, each an icon and a value),
		/// the cost, its attack button, found by name (btn_window_attack), and its back and close buttons.
		/// </summary>
		static CmpTerritoryAttackWindow WarAttackWindow(GameObject _root)
		{
			CmpTerritoryAttackWindow window = Child<CmpTerritoryAttackWindow>(_root, "AttackWindow");
			GameObject button = WarObject(window.gameObject, "btn_window_attack");
			button.AddComponent<UISprite>();
			window.buttonAttack_ = Button(button, window, "OnClickAttackBtn");
			window.buttonBack_ = Button(WarObject(window.gameObject, "buttonBack_"), window, "OnClickCloseBtn");
			window.buttonClose_ = Button(WarObject(window.gameObject, "buttonClose_"), window, "OnClickCloseBtn");
			CmpWindowAwardInfo award = Child<CmpWindowAwardInfo>(window.gameObject, "AwardInfo");
			string[] kinds = { "Food", "Gold", "Material" };
			for (int i = 0; i < kinds.Length; i++)
			{
				CmpWindowAwardPanel panel = Child<CmpWindowAwardPanel>(award.gameObject, kinds[i]);
				Child<UISprite>(panel.gameObject, "icon");
				Child<UILabel>(panel.gameObject, "label_award_value");
				award.cmpWindowAwardPanelList[i] = panel;
			}
			window.cmpWindowAwardInfo_ = award;
			window.gameObject.SetActive(false);
			return window;
		}

		/// <summary>A status bar (CmpHomeStatusBar finds its parts by name): its most, its value and its bar.</summary>
		static CmpHomeStatusBar WarStatusBar(GameObject _parent, string _name)
		{
			CmpHomeStatusBar bar = Child<CmpHomeStatusBar>(_parent, _name);
			Child<UILabel>(bar.gameObject, "label_max");
			Child<UILabel>(bar.gameObject, "label_now");
			Child<UISprite>(bar.gameObject, "Bar");
			return bar;
		}

		#endregion

		#region WarInfoScene

		/// <summary>
		/// WarInfoScene (CmpTerritoryInfoScene): the main view with its two scroll views (ScrollViewType.ALL and NOT_EVENT_DATE),
		/// each holding the records, the schedule and the help; the ranking view (its top tabs total and phase, and on its
		/// list the right tabs points, units sent and combos) and the reward view (a list for each tab: ranking, phase,
		/// points, bosses); each tab's change runs its view's handler.
		/// </summary>
		static void WarInfoScene(CmpTerritoryInfoScene _scene)
		{
			GameObject root = _scene.transform.parent.gameObject;
			_scene.objUIRoot_ = root;

			CmpTerritoryInfoMainView info = Child<CmpTerritoryInfoMainView>(root, "InfoView");
			info.scrollViews = new[]
			{
				Child<CmpTerritoryInfoMainScrollView>(info.gameObject, "ScrollViewAll"),
				Child<CmpTerritoryInfoMainScrollView>(info.gameObject, "ScrollViewNotEventDate"),
			};
			_scene.infoView_ = info;

			CmpTerritoryInfoRankingView ranking = Child<CmpTerritoryInfoRankingView>(root, "RankingView");
			CmpTerritoryInfoRankingScroll list = Child<CmpTerritoryInfoRankingScroll>(ranking.gameObject, "RankingScroll");
			ranking.toggleTop_ = new[] { WarTab(ranking.gameObject, "Button_Total", "総合", 2), WarTab(ranking.gameObject, "Button_Phase", "グループ", 2) };
			list.toggleTop_ = ranking.toggleTop_[0];
			foreach (UIToggle tab in ranking.toggleTop_)
			{
				// the top tabs hand OnToggleChangeTop the list, the tab's object and its value
				WarTabChange(tab, ranking, "OnToggleChangeTop", list, tab.gameObject);
			}
			list.toggleRightPanel_ = WarObject(list.gameObject, "ToggleRight");
			list.toggleRight_ = new[]
			{
				WarTab(list.toggleRightPanel_, "Button_Point", "勝ち点", 3),
				WarTab(list.toggleRightPanel_, "Button_Throw", "投入数", 3),
				WarTab(list.toggleRightPanel_, "Button_Combo", "コンボ", 3),
			};
			foreach (UIToggle tab in list.toggleRight_)
			{
				WarTabChange(tab, ranking, "OnToggleChangeRight", tab);
			}
			ranking.cmpTerritoryInfoRankingScroll_ = list;
			_scene.rankingView_ = ranking;

			CmpTerritoryInfoRewardView reward = Child<CmpTerritoryInfoRewardView>(root, "RewardView");
			string[] tabs = { "Ranking", "Phase", "Win", "Expedition" };
			string[] captions = { "ランキング報酬", "グループ報酬", "勝ち点報酬", "討伐報酬" };
			reward.RewardScrollList_ = new CmpTerritoryInfoRewardScroll[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				CmpTerritoryInfoRewardScroll scroll = Child<CmpTerritoryInfoRewardScroll>(reward.gameObject, "RewardScroll" + tabs[i]);
				// each list's tab hands OnToggleChangeTop the list and its value
				scroll.toggleTop_ = WarTab(reward.gameObject, "Button_" + tabs[i], captions[i], 4);
				WarTabChange(scroll.toggleTop_, reward, "OnToggleChangeTop", scroll);
				reward.RewardScrollList_[i] = scroll;
			}
			_scene.rewardView_ = reward;
		}

		/// <summary>A tab of the war information (a toggle with its collider and caption, in its row's group).</summary>
		static UIToggle WarTab(GameObject _parent, string _name, string _caption, int _group)
		{
			UIToggle tab = Child<UIToggle>(_parent, _name);
			tab.group = _group;
			tab.gameObject.AddComponent<BoxCollider>();
			Child<UILabel>(tab.gameObject, "Label").text = _caption;
			return tab;
		}

		/// <summary>A tab's change calls the view's handler with these objects, then the tab's value.</summary>
		static void WarTabChange(UIToggle _tab, MonoBehaviour _view, string _method, params UnityEngine.Object[] _args)
		{
			EventDelegate onChange = new EventDelegate(_view, _method);
			for (int i = 0; i < _args.Length; i++)
			{
				onChange.parameters[i].obj = _args[i];
			}
			onChange.parameters[_args.Length].obj = _tab;
			onChange.parameters[_args.Length].field = "value";
			_tab.onChange.Add(onChange);
		}

		#endregion

		#region WarScene

		/// <summary>Where the war battle's units wait (pos_unit0 the next one, up to the fever's pos_unit4) and its exchange button stands.</summary>
		static readonly float[] WarUnitStandX = { -5f, -3f, -1f, 1f, 3f };
		const float WarUnitStandY = -3.4f;

		/// <summary>
		/// WarScene: the battle's controller on "SceneScript" (found by name), its UI (DefaultUI, BlankUI; the names, the
		/// enemy's gauge "wavebar", the time gauge, the colour circle, the notices, the result windows) and its world:
		/// the stands of the units (pos_unit0-4) and of the battle fields (pos_bf0-5) the player drags units onto,
		/// the exchange and withdraw buttons (and the withdraw's screen), the balls' target, the camera and the touch manager.
		/// </summary>
		static void WarScene()
		{
			WarWorld();
			GameObject root = UiRoot();
			GameObject defaultUi = WarObject(root, "DefaultUI");
			WarObject(root, "BlankUI");
			// the parts first: they are started before the controller, which sets them up in its own Start
			UILabel playerName = Child<UILabel>(defaultUi, "PlayerName");
			UILabel enemyName = Child<UILabel>(defaultUi, "EnemyName");
			CmpWarWaveBar wave = Child<CmpWarWaveBar>(root, "wavebar");
			wave.hit_friend_ = Child<CmpWarHitCount>(wave.gameObject, "HitCount");
			CmpWarTimeGauge countdown = Child<CmpWarTimeGauge>(defaultUi, "TimeGauge");
			WarObject(countdown.gameObject, "timebar");
			CmpWarCircle colors = Child<CmpWarCircle>(defaultUi, "ColorCircle");
			colors.piece_ = new UISprite[7];
			for (int i = 0; i < colors.piece_.Length; i++)
			{
				colors.piece_[i] = Child<UISprite>(colors.gameObject, "piece" + (i + 1));
			}
			CmpWarTextLabel text = Child<CmpWarTextLabel>(defaultUi, "TextLabel");
			Child<UILabel>(text.gameObject, "text");
			CmpWarNoticeManager notices = Child<CmpWarNoticeManager>(root, "NoticeManager");
			CmpWarResultWindow result = WarWindow<CmpWarResultWindow>(root, "ResultWindow");
			CmpWarLvupWindow levelUp = WarWindow<CmpWarLvupWindow>(root, "LevelUpWindow");
			CmpWarFarstResultWinodw firstResult = WarWindow<CmpWarFarstResultWinodw>(root, "FirstResultWindow");
			firstResult.rewardItemPrefab_ = EnginePlayer.MakePrefab("WarRewardItem", go => go.AddComponent<CmpWarRewardItem>());

			CmpWarScene scene = Child<CmpWarScene>(root, "SceneScript");
			scene.objUIRoot_ = root;
			scene.sprite_ready_ = new[] { new Sprite { name = "count3" }, new Sprite { name = "count2" }, new Sprite { name = "count1" }, new Sprite { name = "count0" } };
			scene.playerNameLabel_ = playerName;
			// the player's icon sits in its frame, which the war's tutorial hides
			scene.spriteRendererPlayerIcon_ = Child<SpriteRenderer>(WarObject(defaultUi, "PlayerIconFrame"), "PlayerIcon");
			scene.enemyNameLabel_ = enemyName;
			scene.waveBar_ = wave;
			wave.hit_friend_.scene_ = scene;
			scene.countdown_ = countdown;
			scene.colorGauge_ = colors;
			scene.textLabel_ = text;
			scene.noticeManager_ = notices;
			scene.cmpWindowWarResult_ = result;
			scene.cmpWindowWarLevelup_ = levelUp;
			scene.cmpwindowWarFarstResult_ = firstResult;

			for (int i = 0; i < WarUnitStandX.Length; i++)
			{
				GameObject stand = new GameObject("pos_unit" + i);
				stand.transform.position = new Vector3(WarUnitStandX[i], WarUnitStandY, 0f);
				stand.AddComponent<CmpWarUnitPosition>();
				stand.AddComponent<BoxCollider2D>();
			}
			GameObject change = new GameObject("btn_change");
			change.transform.position = new Vector3(6f, WarUnitStandY, 0f);
			change.AddComponent<BoxCollider2D>();
			scene.btn_change_ = change;
			// the withdraw button (a sprite of the world the touch manager reads) and its screen, closed: yes withdraws, no plays on
			CmpWarSkipBtn skip = new GameObject("btn_skip").AddComponent<CmpWarSkipBtn>();
			skip.transform.position = new Vector3(6f, -WarUnitStandY, 0f);
			skip.gameObject.AddComponent<BoxCollider2D>();
			skip.scene_ = scene;
			CmpWarSkipScreen skipScreen = Child<CmpWarSkipScreen>(root, "SkipScreen");
			skipScreen.scene_ = scene;
			Child<UILabel>(Button(skipScreen.gameObject, "YesButton", skipScreen, "OnTapBtnSkip_Yes").gameObject, "Label").text = "はい";
			Child<UILabel>(Button(skipScreen.gameObject, "NoButton", skipScreen, "OnTapBtnSkip_No").gameObject, "Label").text = "いいえ";
			skipScreen.gameObject.SetActive(false);
			scene.screen_skip_ = skipScreen.gameObject;
			GameObject fields = new GameObject("BattleFields");
			for (int i = 0; i < 6; i++)
			{
				WarObject(fields, "pos_bf" + i);
			}
			new GameObject("ball_target").transform.position = new Vector3(0f, 4f, 0f);
		}

		/// <summary>A window of the war scene, closed, with its OK button (OnTapBtnOK).</summary>
		static T WarWindow<T>(GameObject _root, string _name) where T : CmpUIWindow
		{
			T window = Child<T>(_root, _name);
			Button(WarObject(window.gameObject, "OKButton"), window, "OnTapBtnOK");
			window.gameObject.SetActive(false);
			return window;
		}

		#endregion

		#region helpers

		/// <summary>
		/// What the war's scenes hold outside their UI: the main camera (an orthographic one looking at the world's sprites)
		/// and the touch manager that turns the finger's touches on them into the game's touch events.
		/// </summary>
		static void WarWorld()
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0f, 0f, -10f);
			camera.AddComponent<Camera>();
			new GameObject("TouchManager").AddComponent<CmpTouchManager>();
		}

		static GameObject WarObject(GameObject _parent, string _name)
		{
			GameObject obj = new GameObject(_name);
			obj.transform.SetParent(_parent.transform, false);
			return obj;
		}

		#endregion
	}
}
