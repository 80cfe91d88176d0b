/*
 * Party-side battle unit, player or NPC, where a selection or a move request takes over from the
 * hunting AI. isSelect_ holds the selection, and requestCancelSelect_ clears it in the next
 * _Update. A target square in requestMovePos_ is consumed in the Think state, where the move runs
 * only if no unit stays on or is moving to that square. Otherwise Think uses the one ability bound
 * to the unit's current party area, which _UpdateWait recomputes whenever the unit changes square.
 * The class also manages the player's charge effect, the shaking death animation, and the fade and
 * resurrection used when continuing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Battle
{
	public class CmpBattlePartyUnit : CmpBattleUnitBase
	{
		public enum MemberType
		{
			Player,
			NPC,
			/// <summary>
			/// PLAYER is an alias for Player, so both compare equal to value 0.
			/// </summary>
			PLAYER = Player,
			None = -1,
		}

		/// <summary>
		/// Shared by all party units: when false, a move request skips any charge and sends the
		/// unit straight to Think.
		/// </summary>
		public static bool static_MoveModeDefault;

		//------------------------
		//	共闘関連
		//------------------------
		public bool isPlayer
		{
			get { return memberType == MemberType.Player ; }
		}
		public bool isLinkWait
		{
			get { return linkState_ == LinkState.Wait; }
		}
		public bool isLink
		{
			get { return linkState_ == LinkState.Link; }
		}

		public PartyAreaType partyAreaType_
		{
			get;
			private set;
		}

		public int partyPlacementIndex_
		{
			get;
			private set;
		}

		public int partyPlacementFirstIndex_
		{
			get;
			private set;
		}

		public MemberType memberType;

		public GameObject playerChargeEffect_;

		public static readonly string AbilityChargeEffectName = "efid_029";

		/// <summary>
		/// Set to Wait by RequestLinkWait and back to Idle by _InitReady.
		/// </summary>
		LinkState linkState_;

		//------------------------
		//	ターン進行中の更新
		//------------------------
		bool isSelect_;
		bool requestCancelSelect_;

		/// <summary>
		/// requestMovePos_ is null when no move is pending; moveCheckPos_ is the last square for
		/// which partyAreaType_ was computed.
		/// </summary>
		SquaresPosition requestMovePos_;
		SquaresPosition moveCheckPos_;

		CmpRequestMoveIcon cmpRequestMoveIcon_;

		//------------------------
		//	初期化関連
		//------------------------
		float deathAnimCounter_;

		public enum LinkState
		{
			Idle,               //	待機
			Wait,               //	共闘判定状態時
			Link,               //	共闘中
		}

		//	選択状態かのチェック
		public bool GetIsSelect()
		{
			return isSelect_;
		}
		public void SetIsSelect( bool _select )
		{
			isSelect_ = _select;
		}

		public bool CheckMoveable()
		{
			// Without a buff manager the unit can always move; otherwise an obstructing or
			// restraining buff blocks it.
			if( buffManager_ != null )
			{
				if( buffManager_.CheckObstructAction() || buffManager_.CheckRestraint() )
				{
					return false;
				}
			}
			return true;
		}

		//	移動先のリクエストを取得
		public void SetRequestMovePos(SquaresPosition _pos)
		{
			if (CheckIsDeath())
			{
				return;
			}

			requestMovePos_ = _pos;

			if (cmpRequestMoveIcon_)
			{
				// The move icon is requested only while the unit is charging.
				if (unitState_ == UnitState.Charge)
				{
					cmpRequestMoveIcon_.RequestVisible();
				}
			}

			if( !static_MoveModeDefault )
			{
				if( action ) action.ChargeSkip();
				unitState_ = UnitState.Think;
			}
		}

		public void InitPartyPlacementIndex(int _partyIndex)
		{
			partyPlacementFirstIndex_ = _partyIndex;
			SetPartyPlacementIndex(partyPlacementFirstIndex_);
		}

		public void SetPartyPlacementIndex(int _partyIndex)
		{
			partyPlacementIndex_ = _partyIndex;
		}

		public PartyAreaDirection GetPartyAreaDirection()
		{
			return GetUnitManager().GetSquares().partyAreaDirection_;
		}

		//	選択状態を解除する
		public void CancelSelect()
		{
			FinishAbilityChargeEffect();
			// The alpha is restored at once, but isSelect_ is only cleared on the next _Update
			// through this flag.
			requestCancelSelect_ = true;

			SelectResetEffect();

			if (cmpRequestMoveIcon_)
			{
				if (cmpRequestMoveIcon_.isVisible_)
				{
					cmpRequestMoveIcon_.ImmediateInvisible();
				}
			}
		}

		public void SettingAbility()
		{
			MasterUnitActionData[] actions = status_.unitActionList_;
			UnitPartyAbilitySlot abilitySlot = null;
			// Only NPCs get a slot, so for the player GetUsableAbility_ returns null and Think
			// does nothing without a selection or request. Actions 0, 1 and 2 map to vanguard,
			// middle guard and rearguard, and any further actions are ignored.
			if (actions != null && memberType == MemberType.NPC )
			{
				abilitySlot = new UnitPartyAbilitySlot();
				abilitySlot.Initialize();

				if (1 <= actions.Length)
				{
					UnitAbility ability1 = new UnitAbility();
					ability1.SettingData(unitType_, actions[0]);
					abilitySlot.AddAbility(PartyAreaType.Vanguard, ability1);
				}
				if (2 <= actions.Length)
				{
					UnitAbility ability2 = new UnitAbility();
					ability2.SettingData(unitType_, actions[1]);
					abilitySlot.AddAbility(PartyAreaType.MiddleGuard, ability2);
				}
				if (3 <= actions.Length)
				{
					UnitAbility ability3 = new UnitAbility();
					ability3.SettingData(unitType_, actions[2]);
					abilitySlot.AddAbility(PartyAreaType.Rearguard, ability3);
				}
			}

			this.abilitySlot_ = abilitySlot;
		}

		public override void SettingPosition()
		{
			base.SettingPosition();

			UnitDirection dir = UnitDirection.Left;
			switch (GetPartyAreaDirection())
			{
				case PartyAreaDirection.West:
					dir = UnitDirection.Left;
					break;
				case PartyAreaDirection.South:
					dir = UnitDirection.Down;
					break;
				case PartyAreaDirection.East:
					dir = UnitDirection.Right;
					break;
				case PartyAreaDirection.North:
					dir = UnitDirection.Up;
					break;
			}
			SetUnitDirection(dir);
		}

		protected override void _Start()
		{
			moveCheckPos_ = new SquaresPosition();
		}

		protected override void _Update()
		{
			if (requestCancelSelect_)
			{
				SetIsSelect(false);
				requestCancelSelect_ = false;

				SelectResetEffect();
			}
		}

		protected override void _InitSetting()
		{
			SettingAbility();

			SetIsSelect(false);

			if (cmpRequestMoveIcon_ )
			{
				Vector3 pos = GetLocalCenterPos();
				// The move icon sits 0.7 right and 0.6 up from the unit's centre.
				pos.x += 70f / 100f;
				pos.y += 60f / 100f;
				cmpRequestMoveIcon_.SettingPosition(pos);
			}

			//	主人公の場合はエフェクトリソースを読み込んでおく
			if (memberType == MemberType.Player)
			{
				// The player's charge effect is taken from the loader cache when present,
				// otherwise loaded asynchronously by _Load.
				GameObject obj = Singleton<ResourceLoader>.instance.GetPrefab(RCATEGORY.Hunting, AbilityChargeEffectName);
				if (obj == null)
				{
					//	ローカルでリソースロード
					StartCoroutine(_Load());
				}
				else
				{
					StartCoroutine(PlayerChargeEffectCreate(obj));
				}
			}
		}

		System.Collections.IEnumerator _Load()
		{
			yield return 0;
			EffectAsset asset = null;

			bool res = false;
			EffectAsset.Load(AbilityChargeEffectName,
				(EffectAsset _data) =>
				{
					asset = _data;
					res = true;
				});

			// Polls once per frame until the load callback has run; a null asset leaves
			// playerChargeEffect_ unset.
			while (!res)
			{
				yield return 0;
			}

			if (asset != null)
			{
				GameObject prefab = asset.GetEffect();
				StartCoroutine(PlayerChargeEffectCreate(prefab));
			}
		}

		System.Collections.IEnumerator PlayerChargeEffectCreate(GameObject _prefab)
		{
			// The instance is created a frame later and stays active for one frame before being
			// hidden; StartAbilityChargeEffect shows it again.
			yield return 0;
			playerChargeEffect_ = Instantiate(_prefab) as GameObject;
			playerChargeEffect_.transform.parent = this.transform;
			playerChargeEffect_.transform.localPosition = new Vector3(0f, 25f / 100f , -10f/100.0f );

			yield return 0;
			playerChargeEffect_.SetActive(false);
		}

		protected override void _Destroy()
		{
			requestMovePos_ = null;
			moveCheckPos_ = null;

			cmpRequestMoveIcon_ = null;

			playerChargeEffect_ = null;
		}

		protected override void _InitReady()
		{
			requestCancelSelect_ = false;
			requestMovePos_ = null;

			linkState_ = LinkState.Idle;
			// CancelSelect hides the charge effect and move icon, and arms the flag that clears
			// isSelect_ on the next _Update.
			CancelSelect();

			if (parent_ != null)
			{
				partyAreaType_ = parent_.GetPartyAreaType(this);
			}
		}

		protected override void SetUnitKoma( UnitParam.UNIT_RARITY _rarity )
		{
			Sprite sprite = null;
			if (unitOptionAsset_ != null)
			{
				sprite = unitOptionAsset_.GetHuntPartyKoma(_rarity);
			}
			if (cmpActionMotion_ != null)
			{
				// The rarity's numeric value doubles as the motion offset.
				cmpActionMotion_.SetKoma(sprite, (int)_rarity);
			}
		}

		protected override void _UpdateInit()
		{

		}

		protected override void _UpdateIdle()
		{
			//	クリック動作を削除
			if (isSelect_)
			{
				requestCancelSelect_ = true;
			}
		}

		protected override void _UpdateWait()
		{
			if (parent_ != null)
			{
				// The party area is recomputed only when the square changes; moveCheckPos_ is
				// created in _Start, which must run first.
				if (currentPos_.x != moveCheckPos_.x || currentPos_.y != moveCheckPos_.y)
				{
					moveCheckPos_.SetXY(currentPos_);

					partyAreaType_ = parent_.GetPartyAreaType(this);
				}
			}
		}

		protected override void _UpdateAction()
		{

		}

		protected override void _UpdateCharge()
		{
			// The sprite stays dimmed while the unit is selected or has a pending move.
			if (isSelect_ || requestMovePos_ != null)
			{
				SelectEffect();
				return;
			}
		}

		protected override void _UpdateThink()
		{
			if (isSelect_ || requestMovePos_ != null)
			{
				if (requestMovePos_ != null)
				{
					bool resFlg = false;
					// The move goes ahead only when both checks find no unit on the requested
					// square.
					if (parent_ != null &&
						parent_.CheckStayUnit(requestMovePos_) == null &&
						parent_.CheckMoveUnit(requestMovePos_) == null)
					{
						resFlg = true;
					}
					SelectResetEffect();
					if (resFlg)
					{
						RequestMoveAction(requestMovePos_);
					}
					// The request is used up whether or not the move started, and the icon is
					// hidden either way.
					requestMovePos_ = null;
					if (cmpRequestMoveIcon_)
					{
						cmpRequestMoveIcon_.RequestInvisible();
					}
				}
				else
				{
					SelectEffect();
				}
				return;
			}

			//	優先される敵情報検索
			UnitAbility ability = GetUsableAbility_(partyAreaType_);
			if (ability == null)
			{
				return;
			}


			if (status_.huntingAI_.RunAbility(this, ability))
			{
				//	カウント
				turnCount_++;
			}
		}

		protected override void _UpdateFinish()
		{
			if (action != null)
			{
				if (action.GetActionType() == UnitActionType.Wait)
				{
					// After a wait action, the placement index is refreshed from the square the
					// unit now stands on.
					partyPlacementIndex_ = parent_.GetPartyPlacementIndex(currentPos_);

					if (Singleton<UserDataManager>.instance.IsTutorial())
					{
						//	チュートレ：State4から処理を開始する
						if (Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_3, 1) ||
							Singleton<UserDataManager>.instance.CompareTutorial(TutorialState.State_4, 3))
						{
							Singleton<UserDataManager>.instance.tutorial.NextTutorialState();
						}
					}
				}

			}
		}

		protected override void _DeathAnimSetup()
		{
			deathAnimCounter_ = 0;
		}

		protected override void _DeathAnimUpdate()
		{
			// The unit shakes for 0.6 seconds of game time, skipped while paused, with a random
			// coefficient in -1..1 each frame. The first frame that reaches 0.6 stops the shake
			// and starts the fade; the death finishes once the fade has gone.
			if (deathAnimCounter_ < 0.6f && Time.timeScale != 0 )
			{
				deathAnimCounter_ += Time.deltaTime;

				float coefficient = UnityEngine.Random.Range(-1f, 1f);
				if (cmpActionMotion_)
				{
					cmpActionMotion_.DeathVibrationMotion(coefficient);
				}

				if ( 0.6f <= deathAnimCounter_)
				{
					if (cmpActionMotion_)
					{
						cmpActionMotion_.DeathVibrationMotionFinish();
					}
					RequestFadeOut(140);
				}
			}

			if (fadeState_ == FadeState.Gone)
			{
				deathState_ = DeathState.Finish;
			}
		}

		public UnitAbility GetUsableAbility_( PartyAreaType _type )
		{
			//	使用可能リストを抽出
			UnitPartyAbilitySlot slot = abilitySlot_ as UnitPartyAbilitySlot;
			if( slot == null )
			{
				return null;
			}
			UnitAbility ability = slot.GetAbility(_type);
			if( ability == null )
			{
				return null;
			}

			return ability;
		}
		public UnitAbility GetUsableAbility_()
		{
			return GetUsableAbility_(partyAreaType_);
		}

		//	使用可能技を取得
		public override UnitAbility[] GetUsableAbility()
		{
			// Unlike the enemy version, this returns null rather than an empty array when there is
			// no ability.
			UnitAbility ability = GetUsableAbility_();
			if (ability != null)
			{
				return new UnitAbility[]{ability};
			}
			return null;
		}

		private void SelectEffect()
		{
			if (unitSpriteRendere_ )
			{
				Color color = unitSpriteRendere_.color;
				// Half alpha marks a selected or move-pending unit; SelectResetEffect restores
				// full alpha.
				color.a = 0.5f;
				unitSpriteRendere_.color = color;
			}
		}

		private void SelectResetEffect()
		{
			if (unitSpriteRendere_ )
			{
				Color color = unitSpriteRendere_.color;
				color.a = 1;
				unitSpriteRendere_.color = color;
			}
		}

		public void StartAbilityChargeEffect()
		{
			if (memberType != MemberType.Player)
			{
				return;
			}

			if (playerChargeEffect_ != null)
			{
				playerChargeEffect_.SetActive(true);
			}
		}

		public void FinishAbilityChargeEffect()
		{
			if (memberType != MemberType.Player)
			{
				return;
			}

			if (playerChargeEffect_ != null)
			{
				playerChargeEffect_.SetActive(false);
			}
		}


		//----------------------
		//	共闘用
		//----------------------

		public void RequestLinkWait()
		{
			linkState_ = LinkState.Wait;
		}

		public void RequestContinueFade()
		{
			ClearCurrentColor();
			RequestFadeOut(140);
		}

		public void RequestContinueResurrect(GameObject _effectPrefab, bool _hpMax = true)
		{
			// Resurrection puts the unit back at the square derived from its first placement index
			// and restores that index.
			SquaresPosition pos = parent_.GetPartyAreaPos(partyPlacementFirstIndex_);
			SquaresPosition target = parent_.GetTargetSquarePosition(this, pos);
			SetCurrentPos(target);
			SetPartyPlacementIndex(partyPlacementFirstIndex_);
			InitBegin();
			// _hpMax restores full HP; otherwise a negative initHitPoint_ also gives full HP, and
			// any other value is set as is.
			if (_hpMax)
			{
				SetMaxHP();
			}
			else if (initHitPoint_ < 0)
			{
				SetMaxHP();
			}
			else
			{
				SetHP(initHitPoint_);
			}
			RequestFadeIn(140);

			CreateAttachEffect(_effectPrefab);
		}

		protected override float _GetHitrateComparisonValue(CmpBattleUnitBase _attackerUnit)
		{
			float AtLuck = _attackerUnit.GetStatusHitrate();
			float DeLuck = GetStatusEvasion();
			// 0.65 times the attacker's hit rate minus this unit's evasion, clamped to -65..0: hit
			// rate 30 against evasion 50 gives -13.
			float performance = (AtLuck - DeLuck) * 0.65f;

			if (0 < performance)
			{
				performance = 0;
			}
			else if (performance < -65)
			{
				performance = -65;
			}

			return performance;
		}
	}
}
