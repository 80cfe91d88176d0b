// Stand-in for the Unity project's prefab files of the hunting battle and its results: for each "Prefabs/…" path
// their code loads whose root component is not the class naming the path (or that needs parts the code takes from
// it), the components the file holds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsBattle(Dictionary<string, Action<GameObject>> _prefabs)
		{
			_prefabs["Image/Atlas/HuntUI"] = go => go.AddComponent<UIAtlas>();

			// a player ability in the list: the drag item (a button in the list's scroll; a copy of it is dragged, holding
			// its icon and type frame) that CmpPlayerAbility.Awake finds below it
			_prefabs["Prefabs/Hunting/Parts/AbilityItem"] = go =>
			{
				CmpPlayerAbility ability = go.AddComponent<CmpPlayerAbility>();
				GameObject item = Node(go, "DragItem");
				item.AddComponent<UISprite>();
				item.AddComponent<BoxCollider>();
				item.AddComponent<UIButton>();
				item.AddComponent<UIDragScrollView>();
				CmpAbilityDragItem drag = item.AddComponent<CmpAbilityDragItem>();
				drag.abilityControl_ = ability;
				drag.cloneOnDrag = true;
				Node(item, "icon").AddComponent<UISprite>();
				Node(item, "TypeFlame").AddComponent<UISprite>();
			};
			// the holder a player ability's effect plays in (CmpPlayerManager.CreatePlayerAbilityEffect)
			_prefabs["Prefabs/Hunting/Parts/Effect"] = go => go.AddComponent<Battle.CmpPlayerAbilityEffect>();
			// one digit of a damage number
			_prefabs["Prefabs/Hunting/Parts/HuntDamageNum"] = go =>
			{
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<CmpWarDamageNum>();
			};
			// a coloured square of the grid
			_prefabs["Prefabs/Hunting/SquareColorItem"] = go =>
			{
				go.AddComponent<SpriteRenderer>();
				go.AddComponent<CmpSquareColorItem>();
			};
			// the target marks of an action: each mark an animated sprite that destroys itself when its animation ends
			_prefabs["Prefabs/Hunting/Parts/SquareTarget"] = go =>
			{
				CmpSquareTarget target = go.AddComponent<CmpSquareTarget>();
				target.itemPrefab_ = EnginePlayer.MakePrefab("SquareTargetItem", item =>
				{
					item.AddComponent<SpriteRenderer>();
					item.AddComponent<Animator>();
					item.AddComponent<CmpAnimatorAutoDestroy>();
				});
			};
			// the pieces a large enemy breaks into when it falls
			_prefabs["Prefabs/Hunting/Parts/BreakUp"] = go =>
			{
				CmpUnitBreakUp breakUp = go.AddComponent<CmpUnitBreakUp>();
				breakUp.breakUpObjectCount_ = 8;
				breakUp.prefab_ = EnginePlayer.MakePrefab("BreakUpItem", item =>
				{
					item.AddComponent<SpriteRenderer>();
					item.AddComponent<CmpBreakUpBlownOff>();
				});
			};

			// the wave notices (CmpWaveNotice.PrefabList): each its notice component with the kind its file sets
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Lose"] = go => go.AddComponent<CmpNoticeLose>().noticeType_ = CmpNoticeLose.NoticeType.Lose;
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Escape"] = go => go.AddComponent<CmpNoticeLose>().noticeType_ = CmpNoticeLose.NoticeType.Escape;
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Timeup"] = go => go.AddComponent<CmpNoticeLose>().noticeType_ = CmpNoticeLose.NoticeType.Timeup;
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Wave"] = go => NoticeWave(go, CmpNoticeWave.NoticeType.Start);
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Clear"] = go => NoticeWave(go, CmpNoticeWave.NoticeType.Clear);
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Win"] = go => NoticeWave(go, CmpNoticeWave.NoticeType.Win);
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Floor"] = go => NoticeWave(go, CmpNoticeWave.NoticeType.Floor);
			_prefabs["Prefabs/Hunting/Parts/NoticeEffect_Danger"] = go => go.AddComponent<CmpNoticeDanger>();
			_prefabs["Prefabs/Hunting/Parts/CutInEffect_Boss"] = go => go.AddComponent<CmpNoticeCutin>().cutinType_ = CmpNoticeCutin.CutinType.Enemy;
			_prefabs["Prefabs/Hunting/Parts/CutInEffect_Link"] = go => go.AddComponent<CmpNoticeCutin>().cutinType_ = CmpNoticeCutin.CutinType.Party;
			// the boss's words shown with its cut-in
			_prefabs["Prefabs/Hunting/Parts/CutInEffect_Boss_SerifePanel"] = go =>
			{
				go.AddComponent<UIPanel>();
				GameObject serif = new GameObject("Serif");
				serif.transform.SetParent(go.transform, false);
				serif.AddComponent<CmpCutInSerif>();
			};

			// the result's gamble dice: its background and three dice, each moving from its start to its end
			_prefabs["Prefabs/HuntingResult/NoticeEffect_GambleDice"] = go =>
			{
				CmpGambleDice dice = go.AddComponent<CmpGambleDice>();
				dice.diceRendererList_ = new SpriteRenderer[3];
				dice.diceFromList_ = new Transform[3];
				dice.diceToList_ = new Transform[3];
				for (int i = 0; i < 3; i++)
				{
					GameObject die = new GameObject("Dice" + i);
					die.transform.SetParent(go.transform, false);
					dice.diceRendererList_[i] = die.AddComponent<SpriteRenderer>();
					dice.diceFromList_[i] = Node(go, "From" + i).transform;
					dice.diceToList_[i] = Node(go, "To" + i).transform;
				}
			};
		}

		static GameObject Node(GameObject _parent, string _name)
		{
			GameObject obj = new GameObject(_name);
			obj.transform.SetParent(_parent.transform, false);
			return obj;
		}

		/// <summary>
		/// A wave notice: its text image under the text anchor, with the wave number, dot and maximum and the floor
		/// digits that CmpNoticeWave.Awake finds by name.
		/// </summary>
		static void NoticeWave(GameObject _go, CmpNoticeWave.NoticeType _type)
		{
			CmpNoticeWave notice = _go.AddComponent<CmpNoticeWave>();
			notice.noticeType_ = _type;
			GameObject anchor = new GameObject("TextAnchor");
			anchor.transform.SetParent(_go.transform, false);
			notice.textAnchor_ = anchor.transform;
			GameObject text = new GameObject("TextImage");
			text.transform.SetParent(anchor.transform, false);
			text.AddComponent<SpriteRenderer>();
			foreach (string name in new[] { "Wave_no", "Wave_dot", "Wave_max", "Floor_dot", "Floor_no0", "Floor_no1", "Floor_no2", "Floor_no3", "Floor_no4", "Floor_no5" })
			{
				GameObject part = new GameObject(name);
				part.transform.SetParent(text.transform, false);
				part.AddComponent<SpriteRenderer>();
			}
		}
	}
}
