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
			// the war's own notices (CmpWarNoticeManager.WarPrefabList; the hunt's, which it loads too, are the battle's table's)
			_prefabs["Prefabs/War/NoticeEffect_Wave"] = go => go.AddComponent<CmpWarNoticeStart>();
			_prefabs["Prefabs/War/NoticeEffect_Fever"] = go => go.AddComponent<CmpWarNoticeFever>();

			// the war battle's field (its attribute frame the units are dropped on, its friend and enemy groups), unit and ability
			_prefabs["Prefabs/War/WarBattleField"] = go =>
			{
				CmpWarBattleField field = go.AddComponent<CmpWarBattleField>();
				field.obj_attribute_ = WarPart(go, "attribute");
				field.obj_attribute_.AddComponent<CmpWarBattleFieldAttribute>();
				field.obj_attribute_.AddComponent<BoxCollider2D>();
				field.obj_friend_ = WarPart(go, "friend");
				field.obj_enemy_ = WarPart(go, "enemy");
				for (int i = 0; i < 3; i++)
				{
					WarPart(field.obj_friend_, "unit" + i).AddComponent<CmpWarBattleFieldUnit>();
					WarPart(field.obj_enemy_, "unit" + i).AddComponent<CmpWarBattleFieldUnit>().VECTOR_ATTACK = -1;
				}
			};
			_prefabs["Prefabs/War/WarUnit"] = go =>
			{
				go.AddComponent<CmpWarUnit>();
				go.AddComponent<BoxCollider2D>();
				WarPart(go, "attribute");
				WarPart(go, "face");
				WarPart(go, "species");
			};
			_prefabs["Prefabs/War/WarAbilityIcon2"] = go =>
			{
				go.AddComponent<CmpWarAbilityIcon2>();
				go.AddComponent<BoxCollider2D>();
				go.AddComponent<SpriteRenderer>();
			};
			// the effects of a hit (WarResourceLoader): the attack flashes, the enemies flying off, the damage's balls flying to the gauge
			_prefabs["Prefabs/War/WarEffectAttackS"] = go => go.AddComponent<SpriteRenderer>();
			_prefabs["Prefabs/War/WarEffectAttackM"] = go => go.AddComponent<SpriteRenderer>();
			_prefabs["Prefabs/War/WarFlyingGoblin"] = go =>
			{
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<CmpWarEffectDamageEscUnit>();
			};
			_prefabs["Prefabs/War/WarDamage"] = go => go.AddComponent<CmpWarDamage>();
			_prefabs["Prefabs/War/WarBall"] = go =>
			{
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<CmpWarBall>();
			};
			_prefabs["Prefabs/War/WarGageEffect"] = go => go.AddComponent<SpriteRenderer>();

			// the tutorial's pointers at what to tap: on a sprite of the world and on a widget
			_prefabs["Prefabs/Tutorial/TutorialEmphasis"] = go => go.AddComponent<CmpTutorialEmphasis>();
			_prefabs["Prefabs/Tutorial/TutorialEmphasisNgUi"] = go => go.AddComponent<CmpTutorialEmphasisNgUi>();

			// the lines of the war information's ranking and reward lists
			_prefabs["Prefabs/Territory/TerritoryInfo/ScrollItemRanking"] = go => go.AddComponent<CmpTerritoryInfoRankingScrollItem>();
			_prefabs["Prefabs/Territory/TerritoryInfo/ScrollItemReward"] = go =>
			{
				CmpTerritoryInfoRewardScrollItem item = go.AddComponent<CmpTerritoryInfoRewardScrollItem>();
				WarRewardIcons(go, RewardIcons, out item.iconSprites_, out item.iconUnitSprite_, out item.iconValues_, out item.iconRaritySprites_, out item.iconTypeSprites_, out item.iconTouch_, out item.dragScrollViewList_);
				item.iconName_ = new string[RewardIcons];
			};
			_prefabs["Prefabs/Territory/TerritoryInfo/ScrollItemRewardExpedition"] = go =>
			{
				CmpTerritoryInfoRewardScrollItemExpedition item = go.AddComponent<CmpTerritoryInfoRewardScrollItemExpedition>();
				WarRewardIcons(go, RewardIcons, out item.iconSprites_, out item.iconUnitSprite_, out item.iconValues_, out item.iconRaritySprites_, out item.iconTypeSprites_, out item.iconTouchList_, out item.dragScrollViewList_);
				item.iconNameList_ = new string[RewardIcons];
			};
		}

		/// <summary>A sprite part of a war prefab, found by its name.</summary>
		static GameObject WarPart(GameObject _parent, string _name)
		{
			return SceneTable.Child<SpriteRenderer>(_parent, _name).gameObject;
		}

		/// <summary>The rewards a line of the reward list shows.</summary>
		const int RewardIcons = 3;

		/// <summary>
		/// A reward line's icons: frames "IconFrame1"… (touched to name the reward, shown and hidden as a whole), each holding
		/// the icon, the unit's face, the volume, the rarity and the unit type.
		/// </summary>
		static void WarRewardIcons(GameObject _item, int _count, out UISprite[] _icons, out UI2DSprite[] _units, out UILabel[] _values, out UISprite[] _rarities, out UI2DSprite[] _types, out CmpUITouch[] _touches, out UIDragScrollView[] _drags)
		{
			_icons = new UISprite[_count];
			_units = new UI2DSprite[_count];
			_values = new UILabel[_count];
			_rarities = new UISprite[_count];
			_types = new UI2DSprite[_count];
			_touches = new CmpUITouch[_count];
			_drags = new UIDragScrollView[_count];
			for (int i = 0; i < _count; i++)
			{
				GameObject frame = new GameObject("IconFrame" + (i + 1));
				frame.transform.SetParent(_item.transform, false);
				_touches[i] = frame.AddComponent<CmpUITouch>();
				_drags[i] = frame.AddComponent<UIDragScrollView>();
				_icons[i] = SceneTable.Child<UISprite>(frame, "Icon");
				_units[i] = SceneTable.Child<UI2DSprite>(frame, "Unit");
				_values[i] = SceneTable.Child<UILabel>(frame, "Value");
				_rarities[i] = SceneTable.Child<UISprite>(frame, "Rarity");
				_types[i] = SceneTable.Child<UI2DSprite>(frame, "Type");
			}
		}
	}
}
