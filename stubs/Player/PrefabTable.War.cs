// Stand-in for the territory war's prefab files: for each "Prefabs/…" path the war's code loads, the component its root
// carries and the parts its code looks up.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsWar(Dictionary<string, Action<GameObject>> _prefabs)
		{
			// a field of the territory map: a sprite of the world the touch manager reads touches on (through its box)
			_prefabs["Prefabs/Territory/TerritoryField"] = go =>
			{
				go.AddComponent<CmpTerritoryField>();
				go.AddComponent<BoxCollider2D>();
			};
			// the notices the war's notice manager loads (CmpWarNoticeManager.PrefabList / WarPrefabList)
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Lose"] = go => go.AddComponent<CmpNoticeLose>().noticeType_ = CmpNoticeLose.NoticeType.Lose;
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Escape"] = go => go.AddComponent<CmpNoticeLose>().noticeType_ = CmpNoticeLose.NoticeType.Escape;
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Timeup"] = go => go.AddComponent<CmpNoticeLose>().noticeType_ = CmpNoticeLose.NoticeType.Timeup;
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Clear"] = go => go.AddComponent<CmpNoticeWave>().noticeType_ = CmpNoticeWave.NoticeType.Clear;
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Win"] = go => go.AddComponent<CmpNoticeWave>().noticeType_ = CmpNoticeWave.NoticeType.Win;
			_prefabs["Prefabs/War/NoticeEffect_Wave"] = go => go.AddComponent<CmpWarNoticeStart>();
			_prefabs["Prefabs/War/NoticeEffect_Fever"] = go => go.AddComponent<CmpWarNoticeFever>();
		}
	}
}
