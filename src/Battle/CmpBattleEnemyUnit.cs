/*
 * Enemy-side battle unit that fills the CmpBattleUnitBase hooks for abilities, facing, AI turns,
 * death and hit rate. _InitSetting builds the ability slot from the status action list. For large
 * enemies it also loads a break-up prefab and sprite; UnitHpDamage spawns these on hits and
 * _DeathAnimUpdate destroys them once the fade-out is gone. A summoned appearance runs
 * SettingSummonEffect, then StartSummon or SummonSkip, with isWaitSummon_ and isSummon_ tracking
 * the phases. In _UpdateThink the hunting AI picks an ability, walks toward the target when it
 * cannot run, and counts a turn when it does.
 */
using UnityEngine;
using System.Collections;

namespace Battle
{
	public class CmpBattleEnemyUnit : CmpBattleUnitBase
	{
		/// <summary>
		/// True from SettingSummonEffect until the summon effect's finish callback or SummonSkip.
		/// </summary>
		public bool isSummon_
		{
			get;
			private set;
		}
		/// <summary>
		/// True from SettingSummonEffect until StartSummon or SummonSkip.
		/// </summary>
		public bool isWaitSummon_
		{
			get;
			private set;
		}

		public ParserHuntingStage.Enemy baseData_;

		public int dropRank_
		{
			get;
			set;
		}

		private CmpEffectSummon cmpSummon_;
		private GameObject largeDamagePrefab_;
		private Sprite largeDamageSprite_;
		private ArrayList largeDamageObjs_;

		protected override void SetLocalCenterAnchor()
		{
			if (unitSize_ == UnitSize.Large)
			{
				// Large units put the anchor half a square in from the origin on each axis, with
				// the square size scaled by 1/100; a 128 by 128 square gives (0.64, 0.64).
				Vector2 squareSize = parent_.GetSquareSize();
				Vector3 pos = new Vector3(0, 0, 0);
				pos.x += squareSize.x / 100f / 2f;
				pos.y += squareSize.y / 100f / 2f;

				if (anchorObject_)
				{
					anchorObject_.transform.localPosition = pos;
				}
			}
			else
			{
				base.SetLocalCenterAnchor();
			}
		}

		public void SettingSummonEffect()
		{
			isSummon_ = true;
			isWaitSummon_ = true;

			cmpSummon_ = CmpEffectSummon.CreateEffect(this);
			cmpSummon_.finishDelegate_ = new CmpEffectSummon.OnEffectSummonFinish(OnEffectSummonFinish);
		}

		public void StartSummon()
		{
			if (cmpSummon_)
			{
				cmpSummon_.StartAnimation();
			}

			SoundResource.SE_HUNT_TYPE seType = SoundResource.SE_HUNT_TYPE.ENEMY_SUMMON;
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(seType), 1f);

			// Only the waiting phase ends here; isSummon_ stays true until OnEffectSummonFinish
			// runs.
			isWaitSummon_ = false;
		}

		public void OnEffectSummonFinish()
		{
			isSummon_ = false;
		}

		public void SummonSkip()
		{
			if (cmpSummon_)
			{
				// Skipping forces the effect fully opaque, removes it and shows the unit at once,
				// clearing both summon flags.
				cmpSummon_.SetAlpha(1);
				cmpSummon_.DestroyObject();
			}

			isWaitSummon_ = false;
			isSummon_ = false;

			SetVisibleUnit(true);
		}

		public void SettingAbility()
		{
			MasterUnitActionData[] actions = status_.unitActionList_;
			UnitEnemyAbilitySlot abilitySlot = null;
			// A null action list leaves abilitySlot_ null, and GetUsableAbility then returns an
			// empty array.
			if (actions != null)
			{
				abilitySlot = new UnitEnemyAbilitySlot();
				abilitySlot.Initialize();
				for (int i = 0, iMax = status_.unitActionList_.Length; i < iMax; ++i)
				{
					UnitAbility ability = new UnitAbility();
					ability.SettingData(unitType_, actions[i]);
					abilitySlot.AddAbility(ability);
				}
			}

			TraceLogUtility.Log("unitActionList count=" + (actions != null ? actions.Length : 0));
			this.abilitySlot_ = abilitySlot;
		}

		public override void SettingPosition()
		{
			base.SettingPosition();

			SquaresPosition myPos = parent_.GetPartyAreaPos();
			// Facing comes from the party area position minus this unit's position, and the x
			// offsets are checked first: party x 2 against unit x 6 gives -4, so Left; an x offset
			// within -1..1 and a y offset above 1 gives Up, and anything else gives Down.
			int twoDimension_X = myPos.x - currentPos_.x;
			int twoDimension_Y = myPos.y - currentPos_.y;

			UnitDirection dir = UnitDirection.Left;

			if (twoDimension_X < -1)
			{
				dir = UnitDirection.Left;
			}
			else if (1 < twoDimension_X)
			{
				dir = UnitDirection.Right;
			}
			else if (1 < twoDimension_Y)
			{
				dir = UnitDirection.Up;
			}
			else
			{
				dir = UnitDirection.Down;
			}
			SetUnitDirection(dir);
		}

		protected override void _Start()
		{

		}

		protected override void _Update()
		{

		}

		protected override void _InitSetting()
		{
			SettingAbility();

			isSummon_ = false;
			isWaitSummon_ = false;

			if (unitSize_ == UnitSize.Large)
			{
				largeDamagePrefab_ = Singleton<ResourceLoader>.instance.LoadPrefab(RCATEGORY.Hunting, "Prefabs/Hunting/Parts/BreakUp" );
				largeDamageSprite_ = Singleton<ResourceLoader>.instance.LoadSprite(RCATEGORY.Hunting, "Image/Sprite/Unit/Hunting/" + status_.imageId_ + "_one");
				largeDamageObjs_ = new ArrayList();
			}
		}

		protected override void _Destroy()
		{
			cmpSummon_ = null;
			largeDamagePrefab_ = null;
			largeDamageSprite_ = null;
		}

		protected override void _InitReady()
		{

		}

		protected override void SetUnitKoma( UnitParam.UNIT_RARITY _rarity )
		{
			Sprite sprite = null;
			if (unitOptionAsset_ != null)
			{
				sprite = unitOptionAsset_.GetHuntEnemyKoma(unitSize_);
			}
			if (cmpActionMotion_ != null)
			{
				// Small units use motion offset 10 and any other size uses 11.
				int motionOffset = unitSize_ == UnitSize.Small ? 10 : 11;
				cmpActionMotion_.SetKoma(sprite, motionOffset);
			}
		}

		protected override void _UpdateInit()
		{

		}

		protected override void _UpdateIdle()
		{

		}

		protected override void _UpdateWait()
		{

		}

		protected override void _UpdateAction()
		{

		}

		protected override void _UpdateCharge()
		{

		}

		protected override void _UpdateThink()
		{
			//	優先される敵情報検索
			UnitAbility ability = status_.huntingAIAction_.SelectAction(this);

			// When the chosen ability cannot be run, the unit walks toward its target instead, and
			// no turn is counted.
			if (!status_.huntingAI_.RunAbility(this, ability))
			{
				status_.huntingAI_.WalkToTarget(this, ability);
			}
			else
			{
				//	カウント
				turnCount_++;
			}
		}

		protected override void _UpdateFinish()
		{

		}

		protected override void _DeathAnimSetup()
		{
			RequestFadeOut(140);
		}

		protected override void _DeathAnimUpdate()
		{
			// Break-up pieces are destroyed and the death finished only after the fade-out has
			// fully gone.
			if (fadeState_ == FadeState.Gone)
			{
				if (largeDamageObjs_ != null)
				{
					foreach (GameObject cmp in largeDamageObjs_)
					{
						if (cmp == null)
						{ }
						else
						{
							Destroy(cmp);
						}
					}
					largeDamageObjs_.Clear();
				}

				deathState_ = DeathState.Finish;
			}
		}

		protected override void UnitHpDamage(float _point)
		{
			base.UnitHpDamage(_point);

			// Break-up pieces appear only for positive damage on a large unit whose sprite loaded.
			if( 0 < _point && unitSize_ == UnitSize.Large && largeDamageSprite_ != null )
			{
				GameObject obj = Instantiate(largeDamagePrefab_) as GameObject;
				obj.transform.parent = transform;
				obj.transform.localPosition = GetLocalCenterPos();

				CmpUnitBreakUp cmp = obj.GetComponent<CmpUnitBreakUp>();
				cmp.sprite_ = largeDamageSprite_;

				float MaxHp = this.GetMaxHP();

				// Damage is measured in tenths of max HP, and the piece count is ceil(5 × that),
				// capped at 5: with 1000 max HP, 30 damage gives 0.3 and 2 pieces, while 250
				// damage gives 2.5, ceil 13, capped to 5.
				float percentage = _point / (MaxHp / 10.0f );		//	最大HPの10%単位で計算
				float max = 5.0f;
				int divid = Mathf.CeilToInt( max * percentage);
				cmp.Setup( max < divid ? (int)max : divid );

				largeDamageObjs_.Add(obj);
			}
		}

		public override UnitDirection GetDirection(UnitDirection _direction, SquaresPosition _currentPos, SquaresPosition _checkPos)
		{

			if( unitSize_ == UnitSize.Large )
			{
				//	大きさによる座標変更

				int x = _checkPos.x - _currentPos.x;
				int y = _checkPos.y - _currentPos.y;

				// For large units the direction index comes from the offset to the checked square:
				// x ≤ -1 gives 0, x ≥ 2 gives 2, then y ≥ 2 gives 3 and y ≤ -1 gives 1; x and y
				// both in 0..1 fall back to 0.
				int arrayIdx = 0;
				if (x <= -1)
				{
					arrayIdx = 0;
				}
				else if (2 <= x)
				{
					arrayIdx = 2;
				}
				else if (2 <= y)
				{
					arrayIdx = 3;
				}
				else if (y <= -1)
				{
					arrayIdx = 1;
				}

				return DirectionArray[arrayIdx];
			}

			// サイズが小さい場合は何もしない
			return base.GetDirection(_direction, _currentPos, _checkPos);
		}

		//	使用可能技を取得
		public override UnitAbility[] GetUsableAbility()
		{
			UnitEnemyAbilitySlot slot = abilitySlot_ as UnitEnemyAbilitySlot;
			// A missing or non-enemy slot gives an empty array, not null.
			int cnt = slot != null ? slot.abilityCount_ : 0;
			UnitAbility[] abilities = new UnitAbility[cnt];
			for (int n = 0; n < cnt; ++n)
			{
				abilities[n] = slot.GetAbility(n);
			}

			return abilities;
		}

		protected override float _GetHitrateComparisonValue(CmpBattleUnitBase _attackerUnit)
		{
			float AtLuck = _attackerUnit.GetStatusHitrate();
			float DeLuck = GetStatusEvasion();
			// A quarter of the attacker's hit rate minus this unit's evasion, clamped to -25..0:
			// hit rate 40 against evasion 60 gives -5, and an attacker with the edge still gets 0.
			float performance = (AtLuck - DeLuck) * (1.0f / 4.0f );

			if( 0 < performance )
			{
				performance = 0;
			}else if( performance < -25)
			{
				performance = -25;
			}

			return performance;
		}
	}
}
