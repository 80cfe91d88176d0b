// Stand-in for the title's scene and prefab files (TitleScene and what its flow loads): what their code
// looks up that the files would hold.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class SceneTable
	{
		static void ScenesTitle(Dictionary<string, Action> _scenes)
		{
		}

		/// <summary>
		/// FadeManager's loading icon (Prefabs/FadeManager): the letters of its text and its dots, each a sprite,
		/// animated in turn while a scene loads (CmpScreenLoading.Start counts them).
		/// </summary>
		static void PartsScreenLoading(Component _cmp)
		{
			CmpScreenLoading loading = _cmp as CmpScreenLoading;
			if (loading == null || loading.srTextList_ != null)
			{
				return;
			}
			loading.srTextList_ = Sprites(loading.gameObject, "Text", 7);
			loading.srDotList_ = Sprites(loading.gameObject, "Dot", 3);
		}

		static SpriteRenderer[] Sprites(GameObject _parent, string _name, int _count)
		{
			SpriteRenderer[] sprites = new SpriteRenderer[_count];
			for (int i = 0; i < _count; i++)
			{
				sprites[i] = Child<SpriteRenderer>(_parent, _name + i);
			}
			return sprites;
		}
	}
}
