// Stand-in for the import settings of the territory war's sprite sheets whose sprites are not named as Unity slices a
// sheet ("<sheet>_<n>", which every other sheet yields): the names the war's code looks up in them.
using System.Collections.Generic;

namespace Player
{
	public static partial class SpriteSheetTable
	{
		static void SpriteSheetsWar(Dictionary<string, string[]> _sheets)
		{
			// WarResourceLoader (SPR_DAMAGE_NUMBER): blue and red digits, the blue dot, plus and seconds, and the words
			List<string> moji2 = new List<string>();
			for (int i = 0; i < 10; i++)
			{
				moji2.Add("war_moji2_blue" + i);
				moji2.Add("war_moji2_red" + i);
			}
			moji2.AddRange(new[] { "war_moji2_blue_dot", "war_moji2_blue_plus", "war_moji2_blue_second", WarResourceLoader.WARMOJI_COMBO, WarResourceLoader.WARMOJI_CHANGE, WarResourceLoader.WARMOJI_WILDCORD });
			_sheets["war_ui/war_moji2"] = moji2.ToArray();
		}
	}
}
