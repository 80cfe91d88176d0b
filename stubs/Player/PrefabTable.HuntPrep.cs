// Stand-in for the prefab files of hunting preparation: the component each prefab's root carries where the class
// naming the path is not it (what the code looks up inside is in SceneTable.HuntPrep.cs's Parts methods).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsHuntPrep(Dictionary<string, Action<GameObject>> _prefabs)
		{
			_prefabs["Prefabs/Adventure/AdventurePanel"] = go => go.AddComponent<CmpAdventureMain>();
			_prefabs["Prefabs/HuntingStageSelect/StageItem"] = go => go.AddComponent<CmpStageItem>();
			_prefabs["Prefabs/HuntingStageSelect/AreaItem"] = go => go.AddComponent<CmpAreaItem>();
			_prefabs["Prefabs/HuntingStageSelect/FriendItem"] = go => go.AddComponent<CmpFriendItem>();
			_prefabs["Prefabs/UnitCustom/AllPartyUnit"] = go => go.AddComponent<CmpHuntingPartySceneMain>();
			_prefabs["Prefabs/AbilityCustom/AbilityFormationAll"] = go => go.AddComponent<CmpAbilityFormationSceneMain>();
			_prefabs["Prefabs/AbilityCustom/AbilityInfoWindow"] = go => go.AddComponent<CmpAbilityInfoWindow>();
			_prefabs["Prefabs/UnitCustom/UnitSmallState"] = go => go.AddComponent<CmpHuntingPartyUnitSmallData>();
			_prefabs["Prefabs/UnitCustom/UnitSmallStateChange"] = go => go.AddComponent<CmpHuntingPartyUnitSmallDataChange>();
			_prefabs["Prefabs/UnitCustom/UnitSmallStateNull"] = go => { };
			_prefabs["Prefabs/UnitCustom/UnitFormation"] = go => go.AddComponent<CmpHuntingPartyUnitFormation>();
		}
	}
}
