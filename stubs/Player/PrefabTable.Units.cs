// Stand-in for the unit screens' prefab files that their code loads by a path of its own (not named in the window's class).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsUnits(Dictionary<string, Action<GameObject>> _prefabs)
		{
			_prefabs["Prefabs/UnitCustom/StrengthenResultWindow"] = go => go.AddComponent<CmpUnitStrengthenResultWindow>();
			_prefabs["Prefabs/UnitCustom/UnitEvolutionWindow"] = go => go.AddComponent<CmpUnitEvolutionWindow>();
		}
	}
}
