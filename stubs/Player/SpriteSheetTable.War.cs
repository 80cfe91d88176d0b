// Stand-in for the import settings of the territory war's sprite sheets (and the notice sheets it shares with the hunt):
// the names of the sprites the war's code looks up in each.
using System.Collections.Generic;
using System.Linq;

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
			// WarResourceLoader (SPR_PUTI): a mark for each colour (but none and all), then for each species (but the wild card)
			_sheets["war_ui/war_puti"] = Numbered("war_puti", 7 + 3).ToArray();
			// the damage digits of each colour
			foreach (string color in new[] { "red", "blue", "gray", "yellow" })
			{
				_sheets["Image/Sprite/UI/number_bold_" + color] = Numbered("number_bold_" + color, 10).ToArray();
			}
			// the notices' backgrounds (CmpNoticeLose: top, middle, bottom) and the words of the war (CmpNoticeEffectBase.WarTextTable)
			_sheets["hunt_notice_effect/hunt_lose"] = Numbered("hunt_lose", 3).ToArray();
			_sheets["hunt_notice_effect/hunt_escape"] = Numbered("hunt_escape", 3).ToArray();
			_sheets["hunt_notice_effect/hunt_timeover"] = Numbered("hunt_timeover", 3).ToArray();
			_sheets["hunt_notice_effect/" + CmpNoticeEffectBase.WarTextSpriteName] = CmpNoticeEffectBase.WarTextTable;
		}
	}
}
