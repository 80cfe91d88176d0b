// Stand-in for the prefab files the title's flow loads: for each path, the component its root carries.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsTitle(Dictionary<string, Action<GameObject>> _prefabs)
		{
			// Dialog.DialogManager's general dialog (title, texts, negative/positive/close buttons)
			_prefabs["Prefabs/CommonUI/Dialog"] = go => go.AddComponent<CmpUIDialog>();
		}
	}
}
