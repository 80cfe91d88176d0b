// Stand-in for the prefab files the ability scenes load: for each path, the component its root carries.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsAbilities(Dictionary<string, Action<GameObject>> _prefabs)
		{
			// the power info window opened from a material power row (CmpMaterialPowerItem.TapInfoButton)
			_prefabs["Prefabs/AbilityCustom/MaterialPowerInfoWindow"] = go => go.AddComponent<CmpMaterialPowerInfoWindow>();
			// an ability of the fusion lists: a frame sprite, its collider and its event trigger (press, release)
			_prefabs["Prefabs/AbilityCustom/FusionAbilityItem"] = go =>
			{
				CmpAbilityFusionItem item = go.AddComponent<CmpAbilityFusionItem>();
				item.backSprite_ = go.AddComponent<UISprite>();
				go.AddComponent<BoxCollider>();
				UIEventTrigger trigger = go.AddComponent<UIEventTrigger>();
				trigger.onPress.Add(new EventDelegate(item, "OnTouchDown"));
				trigger.onRelease.Add(new EventDelegate(item, "OnTouchUp"));
			};
		}
	}
}
