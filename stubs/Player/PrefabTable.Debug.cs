// Stand-in for the prefab files of the debug menu (Prefabs/Debug/…): the component each root carries, the children its
// code finds by name, and the buttons the files wire to its handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsDebug(Dictionary<string, Action<GameObject>> _prefabs)
		{
			// a unit of the debug war party: its name and count ("name", "num") and the buttons that count up and down
			_prefabs["Prefabs/Debug/DebugWarUnitLabel"] = go =>
			{
				CmpDebugWarPartyUnit unit = go.AddComponent<CmpDebugWarPartyUnit>();
				SceneTable.Child<UILabel>(go, "name");
				SceneTable.Child<UILabel>(go, "num");
				DebugButton(go, "up", unit, "OnTapBtnUp");
				DebugButton(go, "down", unit, "OnTapBtnDown");
			};
			// a unit of the list to choose from: the whole label is its button
			_prefabs["Prefabs/Debug/DebugHuntingUnitLabel"] = go =>
			{
				CmpDebugHuntingUnitLabel label = go.AddComponent<CmpDebugHuntingUnitLabel>();
				DebugButton(go, null, label, "OnTapBtnSelect");
			};
			// a cell of the debug hunting party: the unit (a button opening the list), its level field, and remove
			_prefabs["Prefabs/Debug/DebugHuntingPartyEditor"] = go =>
			{
				CmpDebugHuntingPartyEditor editor = go.AddComponent<CmpDebugHuntingPartyEditor>();
				editor.text_unit_ = SceneTable.Child<UILabel>(DebugButton(go, "unit", editor, "OnTapButton_Unit"), "text_unit_");
				DebugButton(go, "remove", editor, "OnTapButton_Remove");
			};
			// an ability of the list to choose from: the whole label is its button
			_prefabs["Prefabs/Debug/DebugHuntingAbilityLabel"] = go =>
			{
				CmpDebugHuntingAbilityLabel label = go.AddComponent<CmpDebugHuntingAbilityLabel>();
				DebugButton(go, null, label, "OnTapBtnSelect");
			};
			// a slot of the debug party abilities: the ability (a button opening the list) and remove
			_prefabs["Prefabs/Debug/DebugHuntingAbilityEditor"] = go =>
			{
				CmpDebugHuntingAbilityEditor editor = go.AddComponent<CmpDebugHuntingAbilityEditor>();
				editor.text_ability_ = SceneTable.Child<UILabel>(DebugButton(go, "ability", editor, "OnTapButton_Ability"), "text_ability_");
				DebugButton(go, "remove", editor, "OnTapButton_Remove");
			};
		}

		/// <summary>A button (with its collider) on a child named _name, or on the object itself when _name is null, calling a handler of _target.</summary>
		static GameObject DebugButton(GameObject _go, string _name, MonoBehaviour _target, string _method)
		{
			GameObject obj = _name == null ? _go : SceneTable.Child<UIButton>(_go, _name).gameObject;
			UIButton button = obj.GetComponent<UIButton>() ?? obj.AddComponent<UIButton>();
			obj.AddComponent<BoxCollider>();
			button.onClick.Add(new EventDelegate(_target, _method));
			return obj;
		}
	}
}
