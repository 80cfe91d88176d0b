/*
 * Base for battle units on a square grid. Awake builds the unit's components and child objects,
 * Setup links the unit to its manager and animation, and InitSetting (run once) attaches the
 * action component's charge, finish and cancel callbacks and sets the starting HP. Each frame
 * Update advances the fade and any adjust move, then runs a state machine: Init, then Wait,
 * Charge, Think, Action, Finish and back to Wait. Idle is a pause that remembers the state to
 * resume, and Death drives the death animation. Squares are shared with CmpBattleUnitManager
 * through RegisterStay, ReleaseStay and ReserveMove, and damage goes from ActAbility through
 * ActAttack to UnitHpDamage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// 戦闘ユニット基底 (CmpBattlePartyUnit / CmpBattleEnemyUnit 共通)
	/// ステータス・HP・ダメージ・ATBによる行動・マス移動・死亡とフェードを持つ
	/// ユニットのGameObjectに必要な部品 (ステータス、バフ、行動、ゲージ、スプライト) は Awake で揃える
	/// </summary>
	public abstract class CmpBattleUnitBase : MonoBehaviour
	{
		#region 定義

		/// <summary>
		/// ユニット種別の呼び名 (値は Battle.UnitType)
		/// </summary>
		public static class UnitType
		{
			/// <summary>
			/// All three names, and eUnitType.PARTY below, hold the same Battle.UnitType.Party
			/// value.
			/// </summary>
			public const Battle.UnitType Party = Battle.UnitType.Party;
			public const Battle.UnitType PARTY = Battle.UnitType.Party;
			public const Battle.UnitType PC = Battle.UnitType.Party;
		}

		/// <summary>
		/// ユニット種別の呼び名 (値は Battle.UnitType)
		/// </summary>
		public static class eUnitType
		{
			public const Battle.UnitType PARTY = Battle.UnitType.Party;
		}

		/// <summary>
		/// 死亡演出の状態
		/// </summary>
		public enum DeathState
		{
			None,		// 生存
			Start,		// 演出開始
			/// <summary>
			/// UpdateDeath moves Start to Anim. Leaving Anim is up to the subclass; InitHitPoint
			/// also sets Finish directly when a unit starts out dead.
			/// </summary>
			Anim,		// 演出中 (サブクラスが Finish にする)
			Finish,		// 演出終了
		}

		/// <summary>
		/// フェードの状態
		/// </summary>
		public enum FadeState
		{
			None,		// 表示中
			FadeIn,		// フェードイン中
			FadeOut,	// フェードアウト中
			/// <summary>
			/// Reached when a fade-out hits zero or a unit starts dead. RequestFadeIn from Gone or
			/// FadeOut keeps the current counter instead of restarting at zero.
			/// </summary>
			Gone,		// 消えた
		}

		/// <summary>
		/// HP変化の通知 (戻り値: 回復が発生したか)
		/// </summary>
		public delegate bool OnChangeHitPoint(CmpBattleUnitBase _unit, float _hitpointRate);

		/// <summary>
		/// 大型ユニットが占めるマス (基準マスからの相対座標 [x,y])
		/// </summary>
		public static readonly int[][] LargeUnitStayArea = new int[][]
		{
			new int[]{ 0, 0 }, new int[]{ 1, 0 },
			new int[]{ 0, 1 }, new int[]{ 1, 1 },
		};

		/// <summary>
		/// 向きの並び (左、下、右、上)
		/// </summary>
		protected static readonly UnitDirection[] DirectionArray = new UnitDirection[]
		{
			UnitDirection.Left,
			UnitDirection.Down,
			UnitDirection.Right,
			UnitDirection.Up,
		};

		/// <summary>
		/// クリティカルのダメージ倍率
		/// </summary>
		static readonly float CriticalDamageRate = 1.5f;

		/// <summary>
		/// フェードの最大値 (角度: sin で透明度にする)
		/// </summary>
		static readonly float FadeCounterMax = 90.0f;

		/// <summary>
		/// アニメーターの向きパラメータ名
		/// </summary>
		static readonly string AnimDirectionParam = "direction";

		#endregion

		#region 公開メンバ

		/// <summary>ステータス</summary>
		public CmpCharacterStatus status_ { get; private set; }

		/// <summary>バフ・状態異常</summary>
		public CmpBuffManager buffManager_ { get; private set; }

		/// <summary>行動 (ATBと移動・攻撃)</summary>
		public CmpBattleUnitAction action { get; private set; }

		/// <summary>ゲージ (HP・行動)</summary>
		public CmpGaugeControll gaugeController_ { get; private set; }

		/// <summary>ユニットの絵</summary>
		public SpriteRenderer unitSpriteRendere_ { get; private set; }

		/// <summary>ユニット種別</summary>
		public Battle.UnitType unitType_ { get; protected set; }

		/// <summary>大きさ</summary>
		public UnitSize unitSize_ { get; protected set; }

		/// <summary>状態</summary>
		public UnitState unitState_ { get; protected set; }

		/// <summary>死亡演出の状態</summary>
		public DeathState deathState_ { get; protected set; }

		/// <summary>フェードの状態</summary>
		public FadeState fadeState_ { get; protected set; }

		/// <summary>今いるマス</summary>
		public SquaresPosition currentPos_ { get; private set; }

		/// <summary>移動先のマス (localPos は移動先のワールド座標)</summary>
		public SquaresPosition moveSquaresPos_ { get; private set; }

		/// <summary>行動で使うアビリティ</summary>
		public UnitAbility actTargetAbility_ { get; private set; }

		/// <summary>行動で狙うマス</summary>
		public SquaresPosition actTargetPos_ { get; private set; }

		/// <summary>プレイヤーへの通知先 (被ダメージ)</summary>
		public PlayerUnitCallbackListener PlayerCallback { get; set; }

		/// <summary>HP変化時のデリゲート</summary>
		public OnChangeHitPoint changeHitPointDelegate_;

		#endregion

		#region サブクラス用メンバ

		/// <summary>ユニット管理 (親)</summary>
		protected CmpBattleUnitManager parent_;

		/// <summary>コマ・アイコン</summary>
		protected UnitOptionAsset unitOptionAsset_;

		/// <summary>行動モーション</summary>
		protected CmpUnitActionMotion cmpActionMotion_;

		/// <summary>アビリティスロット</summary>
		protected UnitAbilitySlotBase abilitySlot_;

		/// <summary>中心のアンカー</summary>
		protected GameObject anchorObject_;

		/// <summary>行動回数</summary>
		protected int turnCount_;

		/// <summary>開始時・復活時のHP (0未満は最大値)</summary>
		protected float initHitPoint_ = -1.0f;

		#endregion

		#region 内部メンバ

		/// <summary>
		/// Current HP, kept between 0 and the max HP by SetHP and UnitHpDamage. Any value at or
		/// below 0 makes CheckIsDeath true even before the state becomes Death.
		/// </summary>
		private float hitPoint_;
		private UnitDirection unitDirection_ = UnitDirection.Left;
		/// <summary>
		/// The state SetStart returns to when leaving Idle. Init here means nothing is pending. The
		/// action callbacks store Think or Wait here when they arrive while the unit is paused.
		/// </summary>
		private UnitState resumeState_ = UnitState.Init;
		/// <summary>
		/// Fade angle from 0 to FadeCounterMax (90). The alpha is taken from it through
		/// CommonUtility.Ragian and MySin, and 90 is the visible end.
		/// </summary>
		private float fadeCounter_ = FadeCounterMax;
		private float fadeSpeed_;
		private bool isInitSetting_;
		/// <summary>
		/// True while an adjust move runs beside the normal state machine. Update polls
		/// action.UpdateAdjustMove until it reports done.
		/// </summary>
		private bool isAdjustMove_;
		private Vector3 adjustBasePos_;
		private Animator unitAnimator_;
		private List<CmpDamageEffect> damageEffectList_;

		#endregion

		#region 抽象・仮想 (サブクラスで実装)

		protected abstract void _Start();
		protected abstract void _Update();
		protected abstract void _InitSetting();
		protected abstract void _Destroy();
		protected abstract void _InitReady();
		protected abstract void SetUnitKoma(UnitParam.UNIT_RARITY _rarity);
		protected abstract void _UpdateInit();
		protected abstract void _UpdateIdle();
		protected abstract void _UpdateWait();
		protected abstract void _UpdateAction();
		protected abstract void _UpdateCharge();
		protected abstract void _UpdateThink();
		protected abstract void _UpdateFinish();
		protected abstract void _DeathAnimSetup();
		protected abstract void _DeathAnimUpdate();

		/// <summary>
		/// 使用可能技を取得
		/// </summary>
		public abstract UnitAbility[] GetUsableAbility();

		/// <summary>
		/// 命中の補正値 (0以下: 命中率[%]は 100 + この値)
		/// </summary>
		protected abstract float _GetHitrateComparisonValue(CmpBattleUnitBase _attackerUnit);

		#endregion

		#region Unity

		void Awake()
		{
			// currentPos_ is created here because SetCurrentPos and CurrentPosUpdate copy into it
			// with SetXY instead of replacing it.
			currentPos_ = new SquaresPosition(-1, -1);
			damageEffectList_ = new List<CmpDamageEffect>();
			CreateParts();
		}

		void Start()
		{
			_Start();
		}

		void Update()
		{
			// Subclass work runs before the fade and the state switch, so a state it sets this
			// frame is handled in the same Update.
			_Update();

			UpdateFade();

			if (isAdjustMove_)
			{
				if (action != null && action.UpdateAdjustMove(adjustBasePos_))
				{
					isAdjustMove_ = false;
				}
			}

			switch (unitState_)
			{
				case UnitState.Init:
					_UpdateInit();
					break;
				case UnitState.Idle:
					_UpdateIdle();
					break;
				case UnitState.Wait:
					_UpdateWait();
					// チャージ開始
					if (action != null && action.StartActionCharge())
					{
						// Wait moves to Charge only once the action component starts charging.
						// Until then the unit stays in Wait and tries again next frame.
						unitState_ = UnitState.Charge;
					}
					break;
				case UnitState.Charge:
					_UpdateCharge();
					break;
				case UnitState.Think:
					UpdateThink();
					break;
				case UnitState.Action:
					_UpdateAction();
					break;
				case UnitState.Finish:
					_UpdateFinish();
					// If _UpdateFinish did not pick another state, the unit goes back to Wait and
					// charges again.
					if (unitState_ == UnitState.Finish)
					{
						unitState_ = UnitState.Wait;
					}
					break;
				case UnitState.Death:
					UpdateDeath();
					break;
			}
		}

		void OnDestroy()
		{
			// Subclass cleanup runs first, while parent_, action and the other references are
			// still set.
			_Destroy();

			if (parent_ != null)
			{
				parent_.ReleaseStay(this);
			}

			if (action != null)
			{
				// The delegates are cleared so the action component no longer calls into this
				// unit.
				action.chargeFinishDelegate_ = null;
				action.actionFinishDelegate_ = null;
				action.actionCancelDelegate_ = null;
			}

			if (abilitySlot_ != null)
			{
				abilitySlot_.Destroy();
				abilitySlot_ = null;
			}

			if (damageEffectList_ != null)
			{
				damageEffectList_.Clear();
				damageEffectList_ = null;
			}

			parent_ = null;
			unitOptionAsset_ = null;
			cmpActionMotion_ = null;
			anchorObject_ = null;
			unitAnimator_ = null;
			PlayerCallback = null;
			changeHitPointDelegate_ = null;
			actTargetAbility_ = null;
			actTargetPos_ = null;
		}

		#endregion

		#region 部品

		/// <summary>
		/// ユニットの部品を作る (絵・アニメーションは空のまま、Setup でユニットの絵を入れる)
		///   Unit (ステータス、バフ、アビリティ発動、行動)
		///    ├ Anchor (中心)
		///    ├ Sprite (SpriteRenderer, Animator, CmpUnitActionMotion) ─ koma (SpriteRenderer)
		///    └ Gauge (CmpGaugeControll ─ HP・行動ゲージ)
		/// </summary>
		private void CreateParts()
		{
			status_ = gameObject.AddComponent<CmpCharacterStatus>();
			buffManager_ = gameObject.AddComponent<CmpBuffManager>();

			// 行動はアビリティ発動を Awake で取得するので先に付ける
			gameObject.AddComponent<CmpUnitAbilityAction>();
			action = gameObject.AddComponent<CmpBattleUnitAction>();
			// The action component is given its owner right after it is added, before any other
			// setup.
			action.unit = this;

			anchorObject_ = CreateChild("Anchor", transform);

			GameObject spriteObj = CreateChild("Sprite", transform);
			unitSpriteRendere_ = spriteObj.AddComponent<SpriteRenderer>();
			unitAnimator_ = spriteObj.AddComponent<Animator>();
			GameObject komaObj = CreateChild("koma", spriteObj.transform);
			komaObj.AddComponent<SpriteRenderer>();
			cmpActionMotion_ = spriteObj.AddComponent<CmpUnitActionMotion>();

			gaugeController_ = CreateGauge();
		}

		/// <summary>
		/// HP・行動ゲージを作る (ユニットの上に出す)
		/// </summary>
		private CmpGaugeControll CreateGauge()
		{
			GameObject gaugeObj = CreateChild("Gauge", transform);
			// The gauge group sits 0.5 below the unit's origin at z -0.01. Each gauge in it is
			// placed a further 0.08 lower, so HitPoint is at 0 and Action at -0.08.
			gaugeObj.transform.localPosition = new Vector3(0f, -0.5f, -0.01f);

			GaugeType[] types = new GaugeType[] { GaugeType.HitPoint, GaugeType.Action };
			CmpGauge[] gauges = new CmpGauge[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				GameObject obj = CreateChild(types[i].ToString(), gaugeObj.transform);
				obj.transform.localPosition = new Vector3(0f, -0.08f * i, 0f);
				CmpGauge gauge = obj.AddComponent<CmpGauge>();
				gauge.gaugeType = types[i];
				// Every gauge gets background, bar and frame renderers as its own children.
				gauge.background = CreateChild("background", obj.transform).AddComponent<SpriteRenderer>();
				gauge.bar = CreateChild("bar", obj.transform).AddComponent<SpriteRenderer>();
				gauge.frame = CreateChild("frame", obj.transform).AddComponent<SpriteRenderer>();
				gauges[i] = gauge;
			}

			CmpGaugeControll controll = gaugeObj.AddComponent<CmpGaugeControll>();
			controll.gauges = gauges;
			return controll;
		}

		private static GameObject CreateChild(string _name, Transform _parent)
		{
			GameObject obj = new GameObject(_name);
			obj.transform.parent = _parent;
			obj.transform.localPosition = Vector3.zero;
			return obj;
		}

		#endregion

		#region ロード

		/// <summary>
		/// 戦闘ユニットが共通で使うリソースのロード
		/// (バフ・ダメージ表示・宝箱・召喚のエフェクトと絵)
		/// </summary>
		public static IEnumerator Load()
		{
			yield return 0;

			// 追加効果のスロット表 (AddEffectData の静的テーブル) を用意する
			if (AddEffectData.SlotTable_ == null)
			{
				// The new instance is thrown away. It is built only while the static SlotTable_ is
				// still null, and GetBuffValue reads no buff while SlotTable_ stays null.
				new AddEffectData(null);
			}

			yield return Singleton<ResourceLoader>.instance.StartCoroutine(CmpBuffManager.LoadPrefab());
			yield return Singleton<ResourceLoader>.instance.StartCoroutine(CmpDamageEffect.Load());
			// Unlike the other loads this one is a plain call and is not waited on as a coroutine.
			CmpHuntingDamage.Load();
			yield return Singleton<ResourceLoader>.instance.StartCoroutine(CmpDropBox.Load());
			yield return Singleton<ResourceLoader>.instance.StartCoroutine(CmpEffectSummon.Load());
		}

		#endregion

		#region 初期化

		/// <summary>
		/// 生成直後の設定 (管理・種別・大きさ・コマ・ユニットの絵)
		/// </summary>
		public void Setup(CmpBattleUnitManager _parent, Battle.UnitType _type, UnitSize _size, UnitOptionAsset _optionAsset, UnitAsset _unitAsset)
		{
			parent_ = _parent;
			unitType_ = _type;
			unitSize_ = _size;
			unitOptionAsset_ = _optionAsset;

			// The controller is replaced only when both the animator and the unit asset exist.
			if (unitAnimator_ != null && _unitAsset != null)
			{
				unitAnimator_.runtimeAnimatorController = _unitAsset.GetHuntingAnimation();
			}
		}

		/// <summary>
		/// ステータス設定後の初期化 (一度だけ)
		/// </summary>
		public void InitSetting()
		{
			if (isInitSetting_)
			{
				return;
			}
			isInitSetting_ = true;

			// The anchor is placed before _InitSetting and the buff setup, because
			// buffManager_.Setup is given GetLocalCenterPos and subclasses may override
			// SetLocalCenterAnchor.
			SetLocalCenterAnchor();

			_InitSetting();

			if (buffManager_ != null)
			{
				buffManager_.Load();
				buffManager_.Setup(this, GetLocalCenterPos());
			}

			if (gaugeController_ != null)
			{
				gaugeController_.InitSetting(this);
			}

			if (action != null)
			{
				// These callbacks drive the state machine: a finished charge leads to Think, a
				// finished action to Finish, and a cancel back to Think.
				action.chargeFinishDelegate_ = OnActionChargeFinish;
				action.actionFinishDelegate_ = OnActionFinish;
				action.actionCancelDelegate_ = OnActionCancel;
				action.InitSetting();
			}

			SetUnitKoma(status_.rank_);

			// The states are reset before the HP is set, so a dead start in InitHitPoint can still
			// overwrite them with Death.
			InitBegin();
			InitHitPoint();
		}

		/// <summary>
		/// 開始前の状態に戻す (ウェーブ開始・復活)
		/// </summary>
		public void InitBegin()
		{
			// The unit goes back to Init and waits for SetStart. hitPoint_ is not changed here, so
			// a unit at 0 HP still counts as dead until InitHitPoint or SetHP raises it.
			unitState_ = UnitState.Init;
			resumeState_ = UnitState.Init;
			deathState_ = DeathState.None;
			turnCount_ = 0;
			isAdjustMove_ = false;
			actTargetAbility_ = null;
			actTargetPos_ = null;

			if (action != null)
			{
				action.InitReady();
			}

			_InitReady();
		}

		/// <summary>
		/// 開始時のHPにする (ステータスの最大HPが変わった時も呼ぶ)
		/// </summary>
		public void InitHitPoint()
		{
			// The HP gauge is set to the current max before the HP itself, so the bar matches a
			// changed max.
			float max = GetMaxHP();
			if (gaugeController_ != null)
			{
				CmpGauge gauge = gaugeController_.GetGuage(GaugeType.HitPoint);
				if (gauge != null)
				{
					gauge.initSetting(max);
				}
			}

			// A negative initHitPoint_ (the default -1) means full HP. Any other value is clamped
			// by SetHP, so 1500 with a max of 1200 gives 1200.
			if (initHitPoint_ < 0)
			{
				SetMaxHP();
			}
			else
			{
				SetHP(initHitPoint_);
			}

			if (hitPoint_ <= 0)
			{
				// 死亡状態で登場 (コンティニュー待ち): 演出なしで消えている
				SetDeadState();
				// Setting Finish, Gone and a counter of 0 skips the death animation and the fade.
				// CheckDeathFinish is true at once, and a later RequestFadeIn starts from
				// invisible.
				deathState_ = DeathState.Finish;
				fadeState_ = FadeState.Gone;
				fadeCounter_ = 0.0f;
				SetAlpha(0.0f);
				SetVisibleUnit(false);
			}
		}

		/// <summary>
		/// 開始時・復活時のHPを設定 (0未満は最大値)
		/// </summary>
		public void SetInitHitPoint(float _hp)
		{
			initHitPoint_ = _hp;
		}

		#endregion

		#region 状態

		/// <summary>
		/// 行動開始
		/// </summary>
		public void SetStart()
		{
			// A dead unit ignores the call and keeps its resumeState_.
			if (CheckIsDeath())
			{
				return;
			}

			if (unitState_ == UnitState.Idle)
			{
				// Leaving Idle returns to the remembered state; Init or Idle there means nothing
				// was pending, so the unit starts at Wait. A unit paused in Charge resumes in
				// Charge.
				unitState_ = (resumeState_ == UnitState.Init || resumeState_ == UnitState.Idle) ? UnitState.Wait : resumeState_;
			}
			else if (unitState_ == UnitState.Init)
			{
				unitState_ = UnitState.Wait;
			}
			// resumeState_ is cleared in every branch, so a second SetStart does not replay it.
			resumeState_ = UnitState.Init;
		}

		/// <summary>
		/// 行動停止
		/// </summary>
		public void SetEnd()
		{
			// The Idle check keeps a second SetEnd from storing Idle as the state to resume.
			if (CheckIsDeath() || unitState_ == UnitState.Idle)
			{
				return;
			}

			resumeState_ = unitState_;
			unitState_ = UnitState.Idle;
		}

		/// <summary>
		/// 行動・状態異常をすべて解除する (ウェーブ終了時など)
		/// </summary>
		public void CleanupStatus()
		{
			if (buffManager_ != null)
			{
				buffManager_.Cleanup();
			}

			isAdjustMove_ = false;
			actTargetAbility_ = null;
			actTargetPos_ = null;

			if (action != null)
			{
				action.InitReady();
			}

			// A dead unit keeps its Death state, so its death animation goes on.
			if (!CheckIsDeath())
			{
				unitState_ = UnitState.Idle;
				resumeState_ = UnitState.Init;
			}
		}

		/// <summary>
		/// 死亡しているか
		/// </summary>
		public bool CheckIsDeath()
		{
			// Either signal is enough: the Death state, or HP at or below 0 before SetDeadState
			// has run.
			return unitState_ == UnitState.Death || hitPoint_ <= 0;
		}

		/// <summary>
		/// 死亡演出が終わったか
		/// </summary>
		public bool CheckDeathFinish()
		{
			return CheckIsDeath() && deathState_ == DeathState.Finish;
		}

		/// <summary>
		/// ユニット管理を取得
		/// </summary>
		public CmpBattleUnitManager GetUnitManager()
		{
			return parent_;
		}

		#endregion

		#region 行動

		private void UpdateThink()
		{
			if (buffManager_ != null)
			{
				// 睡眠・気絶中は行動しない
				if (buffManager_.CheckObstructAction())
				{
					// No request is made, so the unit stays in Think and checks again each frame
					// while CheckObstructAction holds.
					return;
				}

				// 麻痺: この行動を失う
				if (buffManager_.CheckParalysis())
				{
					RequestLostAction();
					return;
				}

				// 混乱: でたらめな方向へ動く (動けなければ行動を失う)
				if (buffManager_.CheckConfusion())
				{
					// Random.Range with int bounds leaves out the upper bound, so each of the four
					// directions is equally likely.
					UnitDirection dir = DirectionArray[Random.Range(0, DirectionArray.Length)];
					if (CheckMoveDirection(dir))
					{
						RequestMoveAction(dir);
					}
					else
					{
						RequestLostAction();
					}
					return;
				}
			}

			// The subclass makes its own choice only when none of these effects apply.
			_UpdateThink();
		}

		/// <summary>
		/// アビリティで攻撃する
		/// </summary>
		public void RequestAttackAction(UnitAbility _ability, SquaresPosition _pos)
		{
			if (_ability == null || _pos == null || CheckIsDeath())
			{
				return;
			}

			actTargetAbility_ = _ability;
			// The target square is copied, so later changes to the caller's SquaresPosition do not
			// move the attack.
			actTargetPos_ = new SquaresPosition(_pos.x, _pos.y);

			if (action != null)
			{
				action.StartAction(UnitActionType.Attack);
			}
			unitState_ = UnitState.Action;
		}

		/// <summary>
		/// 指定のマスへ移動する
		/// </summary>
		public void RequestMoveAction(SquaresPosition _pos)
		{
			if (_pos == null || CheckIsDeath() || parent_ == null)
			{
				return;
			}

			// The destination is reserved before the walk starts, so CheckStayable on other units
			// finds it through CheckMoveUnit and keeps them out.
			moveSquaresPos_ = new SquaresPosition(_pos.x, _pos.y);
			moveSquaresPos_.localPos = parent_.GetUnitWorldPosition(moveSquaresPos_);
			parent_.ReserveMove(this, moveSquaresPos_);

			// The unit turns toward the destination; on the same square it keeps its facing.
			SetUnitDirection(GetDirection(unitDirection_, currentPos_, moveSquaresPos_));

			if (action != null)
			{
				action.StartAction(UnitActionType.Move);
			}
			unitState_ = UnitState.Action;
		}

		/// <summary>
		/// 指定の向きへ1マス移動する
		/// </summary>
		public void RequestMoveAction(UnitDirection _dir)
		{
			// When currentPos_ is null, GetNextPosition returns null and the other overload
			// ignores the request.
			RequestMoveAction(GetNextPosition(currentPos_, _dir));
		}

		/// <summary>
		/// 行動を失う (チャージをやり直す)
		/// </summary>
		private void RequestLostAction()
		{
			if (action != null)
			{
				action.StartAction(UnitActionType.Lost);
			}
			unitState_ = UnitState.Action;
		}

		/// <summary>
		/// 指定の向きへ移動できるか (マップ内で、他のユニットがいない・向かっていない)
		/// パーティはパーティエリアの外へ出ない
		/// </summary>
		public bool CheckMoveDirection(UnitDirection _dir)
		{
			if (parent_ == null || currentPos_ == null || CheckIsDeath())
			{
				return false;
			}

			SquaresPosition next = GetNextPosition(currentPos_, _dir);
			return CheckStayable(next);
		}

		/// <summary>
		/// このユニットが指定のマスに居られるか
		/// </summary>
		public bool CheckStayable(SquaresPosition _pos)
		{
			if (parent_ == null || _pos == null)
			{
				return false;
			}

			// Every square the unit covers is checked. A Large unit at (3,2) needs (3,2), (4,2),
			// (3,3) and (4,3) to be on the map and free of other units and of their reserved
			// moves; party units also need them inside the party area.
			int[][] area = GetStayArea();
			SquaresPosition check = new SquaresPosition();
			for (int i = 0; i < area.Length; i++)
			{
				check.SetXY(_pos.x + area[i][0], _pos.y + area[i][1]);
				if (!parent_.CheckSquarePos(check))
				{
					return false;
				}
				if (unitType_ == Battle.UnitType.Party && !parent_.CheckInPartyArea(check))
				{
					return false;
				}
				CmpBattleUnitBase stay = parent_.CheckStayUnit(check);
				// The unit's own stay or reservation does not block it, so it can test squares it
				// already covers.
				if (stay != null && stay != this)
				{
					return false;
				}
				CmpBattleUnitBase move = parent_.CheckMoveUnit(check);
				if (move != null && move != this)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 占めるマス (基準マスからの相対座標)
		/// </summary>
		public int[][] GetStayArea()
		{
			if (unitSize_ == UnitSize.Large)
			{
				return LargeUnitStayArea;
			}
			// Normal size gets a new array on each call, while Large returns the shared static
			// LargeUnitStayArea, so a change made by a caller would affect every Large unit.
			return new int[][] { new int[] { 0, 0 } };
		}

		/// <summary>
		/// Up raises y and Down lowers it. Any other direction value returns the same square.
		/// </summary>
		private static SquaresPosition GetNextPosition(SquaresPosition _pos, UnitDirection _dir)
		{
			if (_pos == null)
			{
				return null;
			}
			int x = _pos.x;
			int y = _pos.y;
			switch (_dir)
			{
				case UnitDirection.Left: x -= 1; break;
				case UnitDirection.Right: x += 1; break;
				case UnitDirection.Up: y += 1; break;
				case UnitDirection.Down: y -= 1; break;
			}
			return new SquaresPosition(x, y);
		}

		/// <summary>
		/// 攻撃モーション開始
		/// </summary>
		public void StartActionMotion()
		{
			if (cmpActionMotion_ != null)
			{
				cmpActionMotion_.StartAttackMotion();
			}
		}

		/// <summary>
		/// チャージ完了 → 行動を考える
		/// </summary>
		private void OnActionChargeFinish()
		{
			if (CheckIsDeath())
			{
				return;
			}
			// A charge that ends while paused is kept as Think in resumeState_, so SetStart later
			// resumes straight into Think.
			if (unitState_ == UnitState.Charge || unitState_ == UnitState.Wait)
			{
				unitState_ = UnitState.Think;
			}
			else if (unitState_ == UnitState.Idle)
			{
				resumeState_ = UnitState.Think;
			}
		}

		/// <summary>
		/// 行動完了
		/// </summary>
		private void OnActionFinish()
		{
			if (CheckIsDeath())
			{
				return;
			}
			// The target is cleared first. A paused unit later resumes at Wait without passing
			// through Finish.
			actTargetAbility_ = null;
			actTargetPos_ = null;

			if (unitState_ == UnitState.Idle)
			{
				resumeState_ = UnitState.Wait;
			}
			else
			{
				unitState_ = UnitState.Finish;
			}
		}

		/// <summary>
		/// 行動取り消し (対象がいなくなった) → 考え直す
		/// </summary>
		private void OnActionCancel()
		{
			if (CheckIsDeath())
			{
				return;
			}
			actTargetAbility_ = null;
			actTargetPos_ = null;

			// In both branches the unit chooses again, either now or after SetStart.
			if (unitState_ == UnitState.Idle)
			{
				resumeState_ = UnitState.Think;
			}
			else
			{
				unitState_ = UnitState.Think;
			}
		}

		/// <summary>
		/// アビリティの行動区分
		/// </summary>
		public static UnitActionRole GetActionRole(UnitAbility _ability)
		{
			// A null ability means the unit only walks. Any type not listed here counts as
			// Attacker, map effects included.
			if (_ability == null)
			{
				return UnitActionRole.Walker;
			}

			switch (_ability.effectType_)
			{
				case AbilityParam.ABILITY_TYPE.HEAL_HP:
				case AbilityParam.ABILITY_TYPE.HEAL_HP_PERCENTAGE:
				case AbilityParam.ABILITY_TYPE.HEAL_HP_USER:
				case AbilityParam.ABILITY_TYPE.HEAL_MP:
					return UnitActionRole.Healer;
				case AbilityParam.ABILITY_TYPE.SUPPORT:
				case AbilityParam.ABILITY_TYPE.SUPPORT_USER:
				case AbilityParam.ABILITY_TYPE.SUPPORT_PARTY_NOT_USER:
					return UnitActionRole.Supporter;
				case AbilityParam.ABILITY_TYPE.OBSTRUCT:
					return UnitActionRole.Obstructor;
			}
			return UnitActionRole.Attacker;
		}

		#endregion

		#region 位置・向き

		/// <summary>
		/// 今いるマスを設定 (マスの占有と表示位置も更新)
		/// </summary>
		public void SetCurrentPos(SquaresPosition _pos)
		{
			if (_pos == null)
			{
				return;
			}

			// The old squares are released before the coordinates change, then the new ones are
			// registered. A dead unit takes no squares.
			if (parent_ != null)
			{
				parent_.ReleaseStay(this);
			}
			// currentPos_ is updated in place, so anyone holding it sees the new square.
			currentPos_.SetXY(_pos);
			if (parent_ != null && !CheckIsDeath())
			{
				parent_.RegisterStay(this);
			}
			UpdateTransformPosition();
		}

		/// <summary>
		/// マスの位置に表示を合わせる
		/// </summary>
		public virtual void SettingPosition()
		{
			UpdateTransformPosition();
		}

		private void UpdateTransformPosition()
		{
			if (parent_ != null && currentPos_ != null)
			{
				transform.position = parent_.GetUnitWorldPosition(currentPos_);
			}
		}

		/// <summary>
		/// 移動完了 (移動先を今いるマスにする)
		/// </summary>
		public void CurrentPosUpdate()
		{
			if (moveSquaresPos_ == null)
			{
				return;
			}

			// Same release and register order as SetCurrentPos, but the transform is not moved
			// here.
			if (parent_ != null)
			{
				parent_.ReleaseStay(this);
			}
			currentPos_.SetXY(moveSquaresPos_);
			if (parent_ != null && !CheckIsDeath())
			{
				parent_.RegisterStay(this);
			}
		}

		/// <summary>
		/// 位置の戻し移動の完了
		/// </summary>
		public void CurrentPosUpdate_ReturnMove()
		{
			CurrentPosUpdate();
			isAdjustMove_ = false;
		}

		/// <summary>
		/// 行動とは別に、指定のマスへ位置を戻す (コンティニュー時など)
		/// </summary>
		public void RequestAdjustMove(SquaresPosition _pos)
		{
			if (_pos == null || parent_ == null || action == null)
			{
				return;
			}

			moveSquaresPos_ = new SquaresPosition(_pos.x, _pos.y);
			moveSquaresPos_.localPos = parent_.GetUnitWorldPosition(moveSquaresPos_);
			parent_.ReserveMove(this, moveSquaresPos_);

			// The move starts from this world position, which Update passes to
			// action.UpdateAdjustMove on each frame. State and facing are left alone, so the move
			// runs beside the normal states.
			adjustBasePos_ = transform.position;
			action.SetAdjustMove();
			isAdjustMove_ = true;
		}

		/// <summary>
		/// 位置の戻し移動中か
		/// </summary>
		public bool IsAdjustMove()
		{
			return isAdjustMove_;
		}

		/// <summary>
		/// 中心のアンカーの位置 (ユニットの基準からの相対)
		/// </summary>
		protected virtual void SetLocalCenterAnchor()
		{
			if (anchorObject_)
			{
				anchorObject_.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// 中心の位置 (ユニットの基準からの相対)
		/// </summary>
		public Vector3 GetLocalCenterPos()
		{
			if (anchorObject_)
			{
				return anchorObject_.transform.localPosition;
			}
			return Vector3.zero;
		}

		/// <summary>
		/// 向きを設定
		/// </summary>
		public void SetUnitDirection(UnitDirection _dir)
		{
			unitDirection_ = _dir;
			if (unitAnimator_ != null)
			{
				unitAnimator_.SetInteger(AnimDirectionParam, (int)_dir);
			}
		}

		/// <summary>
		/// 向きを取得
		/// </summary>
		public UnitDirection GetUnitDirection()
		{
			return unitDirection_;
		}

		/// <summary>
		/// 指定マスを向く向き (横の差が大きければ左右、縦の差が大きければ上下、同じマスなら今の向き)
		/// </summary>
		public virtual UnitDirection GetDirection(UnitDirection _direction, SquaresPosition _currentPos, SquaresPosition _checkPos)
		{
			if (_currentPos == null || _checkPos == null)
			{
				return _direction;
			}

			// A tie goes to the horizontal: from (0,0) to (2,2) the unit faces Right, and to
			// (1,-3) it faces Down.
			int x = _checkPos.x - _currentPos.x;
			int y = _checkPos.y - _currentPos.y;
			if (x == 0 && y == 0)
			{
				return _direction;
			}
			if (Mathf.Abs(y) <= Mathf.Abs(x))
			{
				return (x < 0) ? UnitDirection.Left : UnitDirection.Right;
			}
			return (y < 0) ? UnitDirection.Down : UnitDirection.Up;
		}

		#endregion

		#region HP

		/// <summary>
		/// 最大HP
		/// </summary>
		public float GetMaxHP()
		{
			// Without status_ the max is 1, so the ratio passed to changeHitPointDelegate_ has a
			// nonzero divisor in that case.
			if (status_ == null)
			{
				return 1.0f;
			}
			return status_.GetHitPoint();
		}

		/// <summary>
		/// 現在のHP
		/// </summary>
		public float GetCurrentHP()
		{
			return hitPoint_;
		}

		/// <summary>
		/// HPを最大にする
		/// </summary>
		public void SetMaxHP()
		{
			SetHP(GetMaxHP());
		}

		/// <summary>
		/// HPを設定 (最大HPまで)
		/// </summary>
		public void SetHP(float _hp)
		{
			// isRevive is read before HP changes. Going from 0 or less to above 0 registers the
			// unit's squares again, unless the state is still Death.
			bool isRevive = (hitPoint_ <= 0);
			float max = GetMaxHP();
			// HP is clamped to 0 through max: with a max of 800, SetHP(-5) gives 0 and SetHP(900)
			// gives 800. The gauge jumps straight to the new value.
			hitPoint_ = Mathf.Max(0.0f, (_hp < max) ? _hp : max);
			if (gaugeController_ != null)
			{
				gaugeController_.SetImmediateGaugePoint(GaugeType.HitPoint, hitPoint_);
			}

			// 復活した時はマスを占める
			if (isRevive && 0 < hitPoint_ && parent_ != null && unitState_ != UnitState.Death)
			{
				parent_.RegisterStay(this);
			}
		}

		/// <summary>
		/// HPを減らす (負の値は回復)
		/// </summary>
		protected virtual void UnitHpDamage(float _point)
		{
			if (CheckIsDeath())
			{
				return;
			}

			float max = GetMaxHP();
			// Positive points damage and negative points heal. HP 100 with a max of 120 and a
			// point of -50 ends at 120.
			float hp = hitPoint_ - _point;
			hitPoint_ = Mathf.Max(0.0f, (hp < max) ? hp : max);
			if (gaugeController_ != null)
			{
				gaugeController_.SetGaugePoint(GaugeType.HitPoint, hitPoint_);
			}

			// Only damage is reported to PlayerCallback, and with the raw point before clamping.
			if (0 < _point && PlayerCallback != null)
			{
				PlayerCallback.OnHitDamage(_point);
			}

			// At 0 HP SetDeath runs and the delegate is skipped, so from here it never gets a rate
			// of 0.
			if (hitPoint_ <= 0)
			{
				SetDeath();
				return;
			}

			if (_point != 0 && changeHitPointDelegate_ != null)
			{
				// The delegate gets the remaining share: 30 of 120 HP gives 0.25.
				changeHitPointDelegate_(this, hitPoint_ / max);
			}
		}

		/// <summary>
		/// 継続効果によるHPの増減 (毒・リジェネ)
		///  毒: 最大HP × param2 のダメージ
		///  リジェネ: 最大HP × (param2 − 1) の回復 (1未満ならダメージ)
		/// </summary>
		public void HpStatusDamage(Buff _buff)
		{
			if (_buff == null || _buff.addEffect_ == null || CheckIsDeath())
			{
				return;
			}

			AddEffectData effect = _buff.addEffect_;
			float max = GetMaxHP();
			switch (effect.type_)
			{
				case AddEffectData.TYPE.BAD_POISON:
					{
						// Poison deals at least 1. A max of 120 with param2 0.05 gives 6, and a
						// max of 10 with 0.05 floors to 0 and becomes 1.
						int damage = Mathf.Max(1, Mathf.FloorToInt(max * effect.param2_));
						ShowDamage(damage, CmpHuntingDamage.TYPE.Damage);
						UnitHpDamage(damage);
					}
					break;
				case AddEffectData.TYPE.GOOD_REGENERATING:
					{
						// A max of 200 with param2 1.5 heals 100, with 0.75 it gives -50 and deals
						// 50, and with exactly 1 nothing happens.
						int point = Mathf.FloorToInt(max * (effect.param2_ - 1.0f));
						if (0 < point)
						{
							ShowDamage(point, CmpHuntingDamage.TYPE.Heal);
							UnitHpDamage(-point);
						}
						else if (point < 0)
						{
							// point is negative here, so -point is a positive amount of damage.
							ShowDamage(-point, CmpHuntingDamage.TYPE.Damage);
							UnitHpDamage(-point);
						}
					}
					break;
			}
		}

		/// <summary>
		/// HPを回復
		/// </summary>
		public void RecoverHP(float _point)
		{
			if (CheckIsDeath() || _point <= 0)
			{
				return;
			}
			// Fractions are dropped before the display and the heal, so 45.9 heals 45.
			int point = Mathf.FloorToInt(_point);
			ShowDamage(point, CmpHuntingDamage.TYPE.Heal);
			UnitHpDamage(-point);
		}

		#endregion

		#region アビリティの効果

		/// <summary>
		/// アビリティの効果を受ける
		/// </summary>
		/// <param name="_user">使用者</param>
		/// <param name="_ability">アビリティ</param>
		/// <param name="_isActive">能動的な使用か (false: パッシブの発動。必中で、反撃を誘発しない)</param>
		public void ActAbility(CmpBattleUnitBase _user, AbilityBase _ability, bool _isActive)
		{
			if (_ability == null || CheckIsDeath())
			{
				return;
			}

			switch (_ability.effectType_)
			{
				case AbilityParam.ABILITY_TYPE.ATTACK:
				case AbilityParam.ABILITY_TYPE.ATTACK_DRAIN:
				case AbilityParam.ABILITY_TYPE.HP_ATTACK:
				case AbilityParam.ABILITY_TYPE.DEFENSE_IGNORED_ATTACK:
				case AbilityParam.ABILITY_TYPE.GAMBLEDICE:
				case AbilityParam.ABILITY_TYPE.CRITICAL_HIT:
				case AbilityParam.ABILITY_TYPE.CRITICAL_ADD:
				case AbilityParam.ABILITY_TYPE.CRITICAL_EQUIP_IGNORED:
				case AbilityParam.ABILITY_TYPE.ATTACK_EQUIP_IGNORED:
				case AbilityParam.ABILITY_TYPE.CRITICAL_DEFFENSE_IGNORED:
				case AbilityParam.ABILITY_TYPE.ATTACK_ADD_DAMAGE:
					ActAttack(_user, _ability, _isActive);
					break;

				case AbilityParam.ABILITY_TYPE.HEAL_HP:
					// 回復量 = 使用者の知性 × 威力
					if (_user != null)
					{
						// With a null user the HEAL_HP amount is skipped, but the additional
						// effect still applies.
						RecoverHP(_user.GetStatusIntelligence() * _ability.GetPower());
					}
					ActAddEffect(_ability);
					break;

				case AbilityParam.ABILITY_TYPE.HEAL_HP_PERCENTAGE:
				case AbilityParam.ABILITY_TYPE.HEAL_HP_USER:
					// 回復量 = 最大HP × 威力
					RecoverHP(GetMaxHP() * _ability.GetPower());
					ActAddEffect(_ability);
					break;

				case AbilityParam.ABILITY_TYPE.SUPPORT:
				case AbilityParam.ABILITY_TYPE.SUPPORT_USER:
				case AbilityParam.ABILITY_TYPE.SUPPORT_PARTY_NOT_USER:
				case AbilityParam.ABILITY_TYPE.OBSTRUCT:
					ActAddEffect(_ability);
					break;

				default:
					// MP回復・マップ操作などはプレイヤー側で処理する
					break;
			}
		}

		/// <summary>
		/// 攻撃を受ける
		/// ダメージ式は src 内に無いため、名前と値から素直な式にしている
		///  物理: 攻撃力 / 防御力、 魔法: 知性 / 知性
		///  V1: 攻撃 × 威力 − 防御 ÷ 2
		///  V2: 攻撃 × 威力 × 攻撃 ÷ (攻撃 + 防御)   (デバッグ切り替え UserDataManager.HDT)
		///  クリティカル ×1.5 、属性防御 (100が無補正) で ×(200 − 属性防御)/100 、最低1
		/// </summary>
		private void ActAttack(CmpBattleUnitBase _user, AbilityBase _ability, bool _isActive)
		{
			if (_user == null)
			{
				return;
			}

			AbilityParam.ABILITY_TYPE type = _ability.effectType_;

			// 命中判定 (相手側からの能動的な攻撃のみ)
			if (_isActive && _user.unitType_ != unitType_)
			{
				// The check runs only for active use between different unit types. A comparison
				// value of -20 gives an 80 percent chance, and the attack misses when a roll from
				// 0 to 100 is at or above it.
				float hitRate = 100.0f + _GetHitrateComparisonValue(_user);
				if (hitRate <= Random.Range(0.0f, 100.0f))
				{
					ShowNotice(CmpDamageEffect.Type.Miss);
					PlaySe(SoundResource.SE_HUNT_TYPE.MISS);
					return;
				}
			}

			// 攻撃と防御
			bool isMagic = _ability.GetIsMagic();
			float power = _ability.GetPower();
			// The equipment-ignoring types pass 0 as the equipment share, so defence or
			// intelligence is read without the equipment part.
			float equipPercent = (type == AbilityParam.ABILITY_TYPE.ATTACK_EQUIP_IGNORED || type == AbilityParam.ABILITY_TYPE.CRITICAL_EQUIP_IGNORED) ? 0.0f : 1.0f;
			float attack = isMagic ? _user.GetStatusIntelligence() : _user.GetStatusAttack();
			float deffence = isMagic ? GetStatusIntelligence(equipPercent) : GetStatusDeffence(equipPercent);
			if (type == AbilityParam.ABILITY_TYPE.DEFENSE_IGNORED_ATTACK)
			{
				deffence = 0.0f;
			}

			// クリティカル
			float criticalRate = _user.GetStatusCritical();
			if (type == AbilityParam.ABILITY_TYPE.CRITICAL_ADD)
			{
				criticalRate += _ability.GetPower2() * 100.0f;
			}
			// CRITICAL_HIT crits every time. Otherwise a roll below the rate crits, so a rate of
			// 15 plus CRITICAL_ADD power2 0.1 gives 25 percent.
			bool isCritical = (type == AbilityParam.ABILITY_TYPE.CRITICAL_HIT) || (Random.Range(0.0f, 100.0f) < criticalRate);
			if (isCritical && type == AbilityParam.ABILITY_TYPE.CRITICAL_DEFFENSE_IGNORED)
			{
				deffence = 0.0f;
			}

			// ダメージ
			float damage = CalcDamage(attack, power, deffence);
			// HP_ATTACK replaces the formula with current HP times power: 300 HP and power 0.2
			// give 60 before the critical and attribute factors.
			if (type == AbilityParam.ABILITY_TYPE.HP_ATTACK)
			{
				// 今のHPの割合
				damage = GetCurrentHP() * power;
			}
			if (type == AbilityParam.ABILITY_TYPE.ATTACK_ADD_DAMAGE)
			{
				// 追加ダメージ = 攻撃 × 威力2
				damage += attack * _ability.GetPower2();
			}
			// The int Random.Range gives 1 to 6, so the factor runs from about 0.29 up to about
			// 1.71.
			if (type == AbilityParam.ABILITY_TYPE.GAMBLEDICE)
			{
				// サイコロの目(1〜6) ÷ 平均(3.5) の倍率
				damage *= Random.Range(1, 7) / 3.5f;
			}
			if (isCritical)
			{
				damage *= CriticalDamageRate;
			}

			// Attribute defence 150 halves the damage and 80 multiplies it by 1.2; NONE and ALL
			// leave it unchanged.
			float attributeRate = GetAttributeDamageRate(_ability.GetAttribute());
			damage *= attributeRate;

			// The result is floored with a minimum of 1: 100 with a critical and a factor of 0.5
			// gives 75, and a negative V1 result gives 1.
			int point = Mathf.Max(1, Mathf.FloorToInt(damage));

			// 表示
			CmpHuntingDamage.TYPE damageType = CmpHuntingDamage.TYPE.Damage;
			// The critical style wins for the number, while the weak or resist notices are still
			// shown next to it.
			if (isCritical)
			{
				damageType = CmpHuntingDamage.TYPE.Critical;
				ShowNotice(CmpDamageEffect.Type.Cretical);
				ShowNotice(CmpDamageEffect.Type.EffectCretical);
				PlaySe(SoundResource.SE_HUNT_TYPE.CRETECAL);
			}
			else
			{
				ShowNotice(CmpDamageEffect.Type.EffectDamage);
			}
			if (1.0f < attributeRate)
			{
				if (!isCritical) damageType = CmpHuntingDamage.TYPE.Weak;
				ShowNotice(CmpDamageEffect.Type.Weak);
			}
			else if (attributeRate < 1.0f)
			{
				if (!isCritical) damageType = CmpHuntingDamage.TYPE.Resist;
				ShowNotice(CmpDamageEffect.Type.Resist);
			}
			ShowDamage(point, damageType);

			// 攻撃を受けると目が覚める
			if (buffManager_ != null)
			{
				buffManager_.CancelSleep();
			}

			// HP drops only after the display and the sleep cancel, so a killing blow still shows
			// its number.
			UnitHpDamage(point);

			// 吸収: 与えたダメージ分回復
			if (type == AbilityParam.ABILITY_TYPE.ATTACK_DRAIN)
			{
				// The drain heals the user by the damage dealt, even when this hit has killed the
				// target.
				_user.RecoverHP(point);
			}

			// A target killed by this hit gets no additional effect and makes no counterattack
			// check.
			if (CheckIsDeath())
			{
				return;
			}

			// 追加効果 (状態異常など)
			ActAddEffect(_ability);

			// パッシブの反撃
			if (_isActive && CmpPassiveManager.instance != null)
			{
				CmpPassiveManager.instance.CheckPassiveCounterattack(this, _user, _ability);
			}
		}

		/// <summary>
		/// ダメージの基本値
		/// </summary>
		private static float CalcDamage(float _attack, float _power, float _deffence)
		{
			UserDataManager user = Singleton<UserDataManager>.instance;
			if (user != null && user.HDT == UserDataManager.HuntDamageType.V2)
			{
				// V2 returns 0 when attack plus defence is 0 or less, before any division.
				float total = _attack + _deffence;
				if (total <= 0)
				{
					return 0.0f;
				}
				return _attack * _power * _attack / total;
			}
			// Attack 100, power 1.2 and defence 40 give 120 - 20 = 100 here; V2 would give 100 ×
			// 1.2 × 100 / 140, about 85.7. V1 can go negative, and ActAttack raises it to 1.
			return _attack * _power - _deffence / 2.0f;
		}

		/// <summary>
		/// 属性によるダメージ倍率 (属性防御100が等倍、高いほど軽減)
		/// </summary>
		private float GetAttributeDamageRate(UnitParam.ATTRIBUTE _attribute)
		{
			if (_attribute == UnitParam.ATTRIBUTE.NONE || _attribute == UnitParam.ATTRIBUTE.ALL)
			{
				return 1.0f;
			}
			// Defence 100 gives 1 and 150 gives 0.5; 200 or more gives 0 after the clamp.
			float rate = (200.0f - GetStatusAttributeDef(_attribute)) / 100.0f;
			return Mathf.Max(0.0f, rate);
		}

		/// <summary>
		/// アビリティの追加効果 (バフ・デバフ・状態異常)
		/// </summary>
		private void ActAddEffect(AbilityBase _ability)
		{
			if (_ability.addEffect_ == null || buffManager_ == null || CheckIsDeath())
			{
				return;
			}
			buffManager_.CreateDurationBuffEffect(_ability);
		}

		#endregion

		#region ステータス (バフ込み)

		/// <summary>
		/// バフによる倍率 (かかっていなければ1)
		/// </summary>
		protected float GetBuffValue(AddEffectData.TYPE _type)
		{
			// Returns 1 when buffs cannot be read yet or none of this type is active, so the
			// status getters below fall back to plain values.
			if (buffManager_ == null || AddEffectData.SlotTable_ == null || !buffManager_.HasBuff(_type))
			{
				return 1.0f;
			}
			return buffManager_.GetValue(_type);
		}

		/// <summary>行動ゲージの最大値</summary>
		public float GetStatusATBPoint()
		{
			return status_.actionPoint;
		}

		/// <summary>行動ゲージの速度</summary>
		public float GetStatusATBSpeed()
		{
			return status_.GetActionSpeed() * GetBuffValue(AddEffectData.TYPE.CHANGE_SPD_ACTION);
		}

		/// <summary>移動速度</summary>
		public float GetStatusMoveSpeed()
		{
			return status_.GetMoveSpeed() * GetBuffValue(AddEffectData.TYPE.CHANGE_SPD_MOVE);
		}

		/// <summary>攻撃力</summary>
		public float GetStatusAttack()
		{
			return status_.GetAttack() * GetBuffValue(AddEffectData.TYPE.CHANGE_ATK);
		}

		/// <summary>防御力 (_equipPercent: 装備分の割合)</summary>
		public float GetStatusDeffence(float _equipPercent = 1.0f)
		{
			return status_.GetDeffence(_equipPercent) * GetBuffValue(AddEffectData.TYPE.CHANGE_DEF);
		}

		/// <summary>知性 (_equipPercent: 装備分の割合)</summary>
		public float GetStatusIntelligence(float _equipPercent = 1.0f)
		{
			return status_.GetIntelligence(_equipPercent) * GetBuffValue(AddEffectData.TYPE.CHANGE_INT);
		}

		/// <summary>命中</summary>
		public float GetStatusHitrate()
		{
			return status_.GetHitRate() * GetBuffValue(AddEffectData.TYPE.CHANGE_HIT);
		}

		/// <summary>回避</summary>
		public float GetStatusEvasion()
		{
			return status_.GetEvasion() * GetBuffValue(AddEffectData.TYPE.CHANGE_EVA);
		}

		/// <summary>クリティカル率[%] (幸運 + 装備・称号)</summary>
		public float GetStatusCritical()
		{
			// Luck 5 plus a rate of 10 under a buff value of 2 gives 30 percent.
			return (status_.luck_ + status_.GetCriticalRate()) * GetBuffValue(AddEffectData.TYPE.CHANGE_RATE_CRITICAL);
		}

		/// <summary>属性防御 (100が無補正)</summary>
		public float GetStatusAttributeDef(UnitParam.ATTRIBUTE _attribute)
		{
			return status_.GetAttributeDeffence(_attribute) * GetBuffValue(CmpBuffManager.ConvertAttribute(_attribute));
		}

		/// <summary>状態異常の耐性 (100を基準とした差: 発生率[%]から引く)</summary>
		public float GetStatusBadDef(AddEffectData.TYPE _type)
		{
			// Resistance 130 gives 30 and 100 gives 0.
			return status_.GetBadStatusDeffence(_type) - 100.0f;
		}

		#endregion

		#region 死亡

		/// <summary>
		/// HPが0になった
		/// </summary>
		private void SetDeath()
		{
			// SetDeadState runs before OnUnitDeath, so the manager already sees Death and released
			// squares.
			SetDeadState();
			PlaySe(SoundResource.SE_HUNT_TYPE.UNIT_DEATH);

			if (parent_ != null)
			{
				parent_.OnUnitDeath(this);
			}
		}

		/// <summary>
		/// 死亡状態にする (行動・状態異常・マスの占有を解く)
		/// </summary>
		private void SetDeadState()
		{
			hitPoint_ = 0;
			unitState_ = UnitState.Death;
			deathState_ = DeathState.Start;
			isAdjustMove_ = false;
			actTargetAbility_ = null;
			actTargetPos_ = null;

			if (action != null)
			{
				action.InitReady();
			}
			if (buffManager_ != null)
			{
				buffManager_.Cleanup();
			}
			if (parent_ != null)
			{
				parent_.ReleaseStay(this);
			}
			if (gaugeController_ != null)
			{
				gaugeController_.SetImmediateGaugePoint(GaugeType.HitPoint, 0);
			}
		}

		private void UpdateDeath()
		{
			// Start runs the subclass setup once and moves to Anim. Anim calls _DeathAnimUpdate
			// each frame until the subclass sets Finish, after which nothing more happens.
			switch (deathState_)
			{
				case DeathState.Start:
					_DeathAnimSetup();
					deathState_ = DeathState.Anim;
					break;
				case DeathState.Anim:
					_DeathAnimUpdate();
					break;
				case DeathState.Finish:
					break;
			}
		}

		#endregion

		#region 表示

		/// <summary>
		/// フェードアウト開始 (_speed: 1秒あたりの角度)
		/// </summary>
		public void RequestFadeOut(float _speed)
		{
			fadeSpeed_ = _speed;
			fadeState_ = FadeState.FadeOut;
		}

		/// <summary>
		/// フェードイン開始 (_speed: 1秒あたりの角度)
		/// </summary>
		public void RequestFadeIn(float _speed)
		{
			fadeSpeed_ = _speed;
			// The counter restarts at 0 only from None or FadeIn. From Gone or an ongoing fade-out
			// the fade-in goes on from the current angle.
			if (fadeState_ != FadeState.Gone && fadeState_ != FadeState.FadeOut)
			{
				fadeCounter_ = 0.0f;
			}
			fadeState_ = FadeState.FadeIn;
			SetVisibleUnit(true);
		}

		/// <summary>
		/// 色と透明度を元に戻す
		/// </summary>
		public void ClearCurrentColor()
		{
			fadeState_ = FadeState.None;
			fadeCounter_ = FadeCounterMax;
			if (unitSpriteRendere_)
			{
				unitSpriteRendere_.color = Color.white;
			}
			SetAlpha(1.0f);
		}

		private void UpdateFade()
		{
			switch (fadeState_)
			{
				case FadeState.FadeOut:
					// Speed is in degrees per second: at 180, a fade from 90 down to 0 takes half
					// a second.
					fadeCounter_ -= fadeSpeed_ * Time.deltaTime;
					if (fadeCounter_ <= 0.0f)
					{
						fadeCounter_ = 0.0f;
						fadeState_ = FadeState.Gone;
					}
					SetAlpha(CommonUtility.MySin(CommonUtility.Ragian(fadeCounter_)));
					// The unit is hidden only after the last alpha update, once the state is Gone.
					if (fadeState_ == FadeState.Gone)
					{
						SetVisibleUnit(false);
					}
					break;
				case FadeState.FadeIn:
					fadeCounter_ += fadeSpeed_ * Time.deltaTime;
					if (FadeCounterMax <= fadeCounter_)
					{
						fadeCounter_ = FadeCounterMax;
						fadeState_ = FadeState.None;
					}
					SetAlpha(CommonUtility.MySin(CommonUtility.Ragian(fadeCounter_)));
					break;
			}
		}

		private void SetAlpha(float _alpha)
		{
			// Alpha goes to the motion component and the gauges, not straight to
			// unitSpriteRendere_.
			if (cmpActionMotion_ != null)
			{
				cmpActionMotion_.SetAlpha(_alpha);
			}
			if (gaugeController_ != null)
			{
				gaugeController_.SetAlpha(_alpha);
			}
		}

		/// <summary>
		/// ユニットの表示・非表示
		/// </summary>
		public void SetVisibleUnit(bool _visible)
		{
			if (cmpActionMotion_ != null)
			{
				cmpActionMotion_.gameObject.SetActive(_visible);
			}
			if (gaugeController_ != null)
			{
				gaugeController_.SetVisible(_visible);
			}
		}

		/// <summary>
		/// ユニットに付くエフェクトを出す (再生が終われば消える)
		/// </summary>
		public void CreateAttachEffect(GameObject _effectPrefab)
		{
			if (_effectPrefab == null)
			{
				return;
			}

			GameObject obj = Instantiate(_effectPrefab) as GameObject;
			obj.transform.parent = transform;
			Vector3 pos = GetLocalCenterPos();
			// The effect sits 0.1 in front of the centre in z, and CmpAnimatorAutoDestroy is added
			// only when the prefab does not already have one.
			pos.z -= 0.1f;
			obj.transform.localPosition = pos;
			if (obj.GetComponent<CmpAnimatorAutoDestroy>() == null)
			{
				obj.AddComponent<CmpAnimatorAutoDestroy>();
			}
		}

		/// <summary>
		/// ダメージ・回復の数値を出す
		/// </summary>
		protected void ShowDamage(int _point, CmpHuntingDamage.TYPE _type)
		{
			GameObject prefab = Singleton<ResourceLoader>.instance.LoadPrefab(CmpHuntingDamage.CategoryName, CmpHuntingDamage.MyPrefabPath);
			if (prefab == null)
			{
				return;
			}

			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.parent = transform;
			Vector3 pos = GetLocalCenterPos();
			pos.y += 0.5f;
			pos.z -= 0.2f;
			obj.transform.localPosition = pos;

			CmpHuntingDamage damage = obj.GetComponent<CmpHuntingDamage>();
			if (damage != null)
			{
				// The number is scaled 1.5 for critical hits and 1.0 for everything else.
				damage.SetDamage(_point, (_type == CmpHuntingDamage.TYPE.Critical) ? 1.5f : 1.0f, _type);
			}
		}

		/// <summary>
		/// 命中・クリティカル・弱点などの表示
		/// </summary>
		protected void ShowNotice(CmpDamageEffect.Type _type)
		{
			// An idle effect of the same type is used again. A new one is built only when every
			// listed effect of that type is in use.
			foreach (CmpDamageEffect effect in damageEffectList_)
			{
				if (effect != null && !effect.IsUse && effect.type_ == _type)
				{
					PlayNotice(effect);
					return;
				}
			}
			StartCoroutine(CreateNotice(_type));
		}

		private IEnumerator CreateNotice(CmpDamageEffect.Type _type)
		{
			GameObject obj = CreateChild("EffectDamage", transform);
			CmpDamageEffect effect = obj.AddComponent<CmpDamageEffect>();
			// The effect is put in the list before its setup coroutine finishes.
			damageEffectList_.Add(effect);

			yield return StartCoroutine(effect.SettingEffect(gameObject, _type));

			PlayNotice(effect);
		}

		private void PlayNotice(CmpDamageEffect _effect)
		{
			Vector3 pos = GetLocalCenterPos();
			pos.y += 0.3f;
			pos.z -= 0.3f;
			_effect.Play(gameObject, pos);
		}

		protected static void PlaySe(SoundResource.SE_HUNT_TYPE _type)
		{
			Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(_type), 1f);
		}

		#endregion
	}
}
