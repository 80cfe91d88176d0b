// Stand-in for the scene files of the debug menu (DebugScene and the scenes it opens: sound test, server operations,
// the debug war and hunting parties, the party abilities and the automatic hunt loop): what their code looks up that
// the files would hold.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesDebug(Dictionary<string, Action> _scenes)
		{
			_scenes["DebugScene"] = DebugScene;
			_scenes["DebugSoundScene"] = DebugSoundScene;
			_scenes["DebugOperationScene"] = () => Scene<CmpDebugOperationScene>("DebugOperationScene");
			_scenes["DebugWarPartyScene"] = () => Scene<CmpDebugWarPartyScene>("DebugWarPartyScene");
			_scenes["DebugHuntingPartyScene"] = () => DebugEditScene<CmpDebugHuntingPartyScene>();
			_scenes["DebugHuntingAbilityScene"] = () => DebugEditScene<CmpDebugHuntingAbilityScene>();
			_scenes["DebugHuntingLevelupScene"] = () => Scene<CmpDebugHuntingLevelupScene>("DebugHuntingLevelupScene");
		}

		/// <summary>
		/// DebugScene (uGUI): the server text, the number field, and the two toggles whose change the scene file hands
		/// to CmpDebugScene's handlers (hunt damage type, endless-dungeon skip).
		/// </summary>
		static void DebugScene()
		{
			Scene<CmpDebugScene>("DebugScene", scene =>
			{
				scene.toggle_ = Child<Toggle>(scene.gameObject, "toggle_");
				scene.toggle_.onValueChanged.AddListener(scene.OnToggleChange_HuntDamageType);
				scene.EDStoggle_ = Child<Toggle>(scene.gameObject, "EDStoggle_");
				scene.EDStoggle_.onValueChanged.AddListener(scene.OnToggleChange_EndlessDungeonSkip);
			});
		}

		/// <summary>
		/// DebugSoundScene: under items_, one DebugSoundItem for each BGM and common SE of SoundResource (name and type set
		/// in the scene file), each with its PlayButton, StopButton and NameLabel.
		/// </summary>
		static void DebugSoundScene()
		{
			Scene<DebugSoundScene>("DebugSoundScene", scene =>
			{
				scene.items_ = new GameObject("items_");
				scene.items_.transform.SetParent(scene.transform, false);
				foreach (string bgm in SoundResource.BGM_LIST)
				{
					SoundItem(scene.items_, SoundType.BGM, bgm);
				}
				foreach (string se in SoundResource.SE_COMMON)
				{
					SoundItem(scene.items_, SoundType.SE, se);
				}
			});
		}

		static void SoundItem(GameObject _parent, SoundType _type, string _name)
		{
			DebugSoundItem item = Child<DebugSoundItem>(_parent, (_type == SoundType.BGM ? "BGM_" : "SE_") + _name);
			item.soundName_ = _name;
			item.type_ = _type;
			DebugButton(item.gameObject, "PlayButton", null, null);
			DebugButton(item.gameObject, "StopButton", null, null);
			Child<UILabel>(item.gameObject, "NameLabel");
		}

		/// <summary>
		/// DebugHuntingPartyScene / DebugHuntingAbilityScene: the main component on "SceneScript" (found by that name by
		/// its editors and labels), "panel_base" holding the editors' parent "edit", and "panel_list" holding the scroll
		/// view whose "pos_label" the labels are put under.
		/// </summary>
		static void DebugEditScene<T>() where T : CmpBaseScene
		{
			Scene<T>("SceneScript", scene =>
			{
				GameObject root = scene.transform.parent.gameObject;
				GameObject panelBase = Child<UIPanel>(root, "panel_base").gameObject;
				new GameObject("edit").transform.SetParent(panelBase.transform, false);
				GameObject panelList = Child<UIPanel>(root, "panel_list").gameObject;
				UIScrollView scroll = Child<UIScrollView>(panelList, "Scroll View");
				new GameObject("pos_label").transform.SetParent(scroll.transform, false);
			});
		}

		/// <summary>A button (with its collider) whose click calls a handler of _target, as the file's EventDelegate does.</summary>
		static UIButton DebugButton(GameObject _parent, string _name, MonoBehaviour _target, string _method)
		{
			UIButton button = Child<UIButton>(_parent, _name);
			button.gameObject.AddComponent<BoxCollider>();
			if (_target != null)
			{
				button.onClick.Add(new EventDelegate(_target, _method));
			}
			return button;
		}
	}
}
