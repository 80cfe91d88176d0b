// Stand-in for the prefab files that the home screen's scenes load by path (the present box's windows and icons)
// and whose root component is not a class naming the path itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		/// <summary>The present box's confirmation windows (also held by CmpPresentBoxSceneMain's preGetWindow_ / preEatWindow_).</summary>
		public const string PresentGetWindowPath = "Prefabs/PresentBox/GetConfirmationWindow";
		public const string PresentEatWindowPath = "Prefabs/PresentBox/EatConfirmationWindow";
		/// <summary>A material power row (the player information's ability tab, the eat result).</summary>
		public const string MaterialPowerItemSmallPath = "Prefabs/AbilityCustom/MaterialPowerItemSmall";

		static void PrefabsHome(Dictionary<string, Action<GameObject>> _prefabs)
		{
			_prefabs[PresentGetWindowPath] = go => go.AddComponent<CmpPresentBoxGetConfirmationWindow>();
			_prefabs[PresentEatWindowPath] = go => go.AddComponent<CmpPresentBoxEatConfirmationWindow>();
			_prefabs["Prefabs/PresentBox/PresentBoxResultWindow"] = go => go.AddComponent<CmpPresentBoxResultWindow>();
			_prefabs["Prefabs/PresentBox/PresentIcon"] = go => go.AddComponent<CmpPresentItemIcon>();
			_prefabs["Prefabs/PresentBox/GetMaterialResultWindow"] = go => go.AddComponent<CmpPresentBoxMaterialResultWindow>();
			_prefabs["Prefabs/PresentBox/EatResultWindow"] = go => go.AddComponent<CmpPresentBoxEatResultWindow>();
			_prefabs[MaterialPowerItemSmallPath] = go => go.AddComponent<CmpMaterialPowerItem>();
		}
	}
}
