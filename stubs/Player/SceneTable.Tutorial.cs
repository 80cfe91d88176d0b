// Stand-in for the scene files of the new player's tutorial that only the tutorial reaches (LogoProductionScene,
// NameRegistrationScene): what their code looks up that the files would hold.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesTutorial(Dictionary<string, Action> _scenes)
		{
			_scenes["LogoProductionScene"] = LogoProductionScene;
			_scenes["NameRegistrationScene"] = NameRegistrationScene;
		}

		/// <summary>
		/// The hunt's tutorial notes (CmpTutorialInfoWindow, in HuntingScene's tutorial UI): its OK and close buttons, wired
		/// to OnCloseButton.
		/// </summary>
		static void PartsTutorialInfoWindow(Component _cmp)
		{
			CmpTutorialInfoWindow window = _cmp as CmpTutorialInfoWindow;
			if (window == null || window.okButton_ != null)
			{
				return;
			}
			window.okButton_ = Child<UIButton>(window.gameObject, "OkButton");
			EventDelegate.Add(window.okButton_.onClick, window.OnCloseButton);
			Child<UILabel>(window.okButton_.gameObject, "Label").text = "OK";
			window.closeButton_ = Child<UIButton>(window.gameObject, "CloseButton");
			EventDelegate.Add(window.closeButton_.onClick, window.OnCloseButton);
		}

		/// <summary>
		/// The tutorial's pointers a scene holds (its objTutorial_): one object with the named pointers under it, each hidden
		/// until the tutorial shows it.
		/// </summary>
		static GameObject TutorialPointers(GameObject _parent, params string[] _pointers)
		{
			GameObject tutorial = new GameObject("objTutorial_");
			tutorial.transform.SetParent(_parent.transform, false);
			foreach (string name in _pointers)
			{
				GameObject pointer = new GameObject(name);
				pointer.transform.SetParent(tutorial.transform, false);
				pointer.SetActive(false);
			}
			return tutorial;
		}

		/// <summary>AbilityLearningScene's tutorial pointers: on the material to choose ("Select") and on the decide button ("Enter").</summary>
		static void PartsTutorialAbilityLearning(Component _cmp)
		{
			CmpAbilityLearningSceneMain scene = _cmp as CmpAbilityLearningSceneMain;
			if (scene != null && scene.objTutorial_ == null)
			{
				scene.objTutorial_ = TutorialPointers(scene.gameObject, "Select", "Enter");
			}
			CmpAbilityLearningWindow window = _cmp as CmpAbilityLearningWindow;
			if (window != null && window.objTutorial_ == null)
			{
				window.objTutorial_ = TutorialPointers(window.gameObject, "Select", "Enter");
			}
		}

		/// <summary>
		/// The tutorial panel of HuntingAbilityFormationScene ("Formation/TutorialPanel") and of HuntingPartyScene
		/// ("Party/TutorialPanel"), shown while the tutorial leads to the deck or the party: a button under it wired to the
		/// panel's TapFomationButton.
		/// </summary>
		static void PartsTutorialFormationPanel(Component _cmp)
		{
			CmpAbilityFormationSceneMain abilities = _cmp as CmpAbilityFormationSceneMain;
			if (abilities != null)
			{
				TutorialPanelButton(abilities, "Formation/TutorialPanel", abilities.TapFomationButton);
			}
			CmpHuntingPartySceneMain party = _cmp as CmpHuntingPartySceneMain;
			if (party != null)
			{
				TutorialPanelButton(party, "Party/TutorialPanel", party.TapFomationButton);
			}
		}

		static void TutorialPanelButton(Component _panel, string _path, EventDelegate.Callback _onClick)
		{
			if (_panel.transform.Find(_path + "/FormationButton") == null)
			{
				HuntButton(HuntPath(_panel.gameObject, _path), "FormationButton", _onClick).gameObject.AddComponent<BoxCollider>();
			}
		}

		/// <summary>
		/// The ability and unit lists' drag area ("draggable", a UIDragScrollView), which the formation scenes' tutorials
		/// turn off while they lead the player.
		/// </summary>
		static void PartsTutorialListDraggable(Component _cmp)
		{
			if ((_cmp is CmpAbilityScrollView || _cmp is CmpUnitScrollView) && _cmp.transform.Find("draggable") == null)
			{
				Child<UIDragScrollView>(_cmp.gameObject, "draggable");
			}
		}

		/// <summary>
		/// A unit item's "FormationSelect" mark (shown on a unit placed in the party, CmpHuntingPartyFormationMyUnit), hidden
		/// until then.
		/// </summary>
		static void PartsUnitItemFormationSelect(Component _cmp)
		{
			CmpUnitItem item = _cmp as CmpUnitItem;
			if (item != null && item.transform.Find("FormationSelect") == null)
			{
				GameObject mark = new GameObject("FormationSelect");
				mark.transform.SetParent(item.transform, false);
				mark.SetActive(false);
			}
		}

		/// <summary>
		/// LogoProductionScene: the title logo, whose alpha tween (off until the scene's Init turns it on) calls
		/// EndFadeTitleLogo when it has faded in; the particles and the full-screen touch area (a button wired to
		/// OnTouchScreen) hidden until then.
		/// </summary>
		static void LogoProductionScene()
		{
			Scene<CmpLogoProductionScene>("LogoProductionScene", scene =>
			{
				GameObject logo = Child<UI2DSprite>(scene.gameObject, "TitleLogo").gameObject;
				TweenAlpha tween = logo.AddComponent<TweenAlpha>();
				tween.from = 0f;
				tween.to = 1f;
				tween.duration = 1f;
				tween.enabled = false;
				EventDelegate.Add(tween.onFinished, scene.EndFadeTitleLogo);
				scene.titleLogoTween_ = tween;
				scene.particle_ = new GameObject("Particle");
				scene.particle_.transform.SetParent(scene.transform, false);
				scene.particle_.SetActive(false);
				UIButton touch = Child<UIButton>(scene.gameObject, "TouchScreen");
				EventDelegate.Add(touch.onClick, scene.OnTouchScreen);
				Child<UILabel>(touch.gameObject, "Label").text = "TOUCH SCREEN";
				scene.touchScreen_ = touch.gameObject;
				scene.touchScreen_.SetActive(false);
			});
		}

		/// <summary>
		/// NameRegistrationScene: the name window laid open in the scene as the tutorial's (isTutorial_), its name frame
		/// shown and its complete and error frames hidden; its OK button wired to OnClickOKButton.
		/// </summary>
		static void NameRegistrationScene()
		{
			Scene<CmpNameRegistrationScene>("NameRegistrationScene", scene =>
			{
				CmpNickNameSettingWindow window = Child<CmpNickNameSettingWindow>(scene.transform.parent.gameObject, "NickNameSettingWindow");
				window.isTutorial_ = true;
				GameObject input = new GameObject("frameInputName_");
				input.transform.SetParent(window.transform, false);
				window.frameInputName_ = input;
				window.inputText_ = Child<UIInput>(input, "inputText_");
				window.inputText_.label = Child<UILabel>(window.inputText_.gameObject, "Label");
				UIButton ok = Child<UIButton>(input, "OKButton");
				EventDelegate.Add(ok.onClick, window.OnClickOKButton);
				Child<UILabel>(ok.gameObject, "Label").text = "決定";
				window.frameComplete_ = new GameObject("frameComplete_");
				window.frameComplete_.transform.SetParent(window.transform, false);
				window.frameComplete_.SetActive(false);
				window.frameError_ = new GameObject("frameError_");
				window.frameError_.transform.SetParent(window.transform, false);
				window.frameError_.SetActive(false);
				scene.cmpNickNameSettingWindow_ = window;
			});
		}
	}
}
