/*
 * Runs one battle unit's ATB turn cycle as two per-frame state machines: a charge machine that
 * fills an action counter up to the unit's ATB point, and an action machine that performs a move,
 * an ability attack or a lost turn. Outside code starts the charge with StartActionCharge, hears
 * about a full gauge through chargeFinishDelegate_, and then calls StartAction with the chosen
 * type. The attack path hands control to the CmpUnitAbilityAction component on the same object,
 * which reports back through the callbacks wired in Awake. When an action finishes, both machines
 * return to Idle so the next charge can begin. Both machines share actionCounter_ and
 * isChargeSkip_, and the counter is mirrored onto the action gauge.
 */
using UnityEngine;

namespace Battle
{
    public class CmpBattleUnitAction : MonoBehaviour
    {
        // Delegate
        public delegate void OnActionCancel();
        public delegate void OnActionChargeFinish();
        public delegate void OnActionFinish();

        // 設定項目
        public CmpBattleUnitBase unit;

        // システム用変数
        private float actionCounter_;   // ATBカウント
        /// <summary>
        /// Start point of the current move, captured once in Prepare so the interpolation always
        /// runs from a fixed origin.
        /// </summary>
        private Vector3 beforePosition_;
        private float distance;

        // コンポーネント
        private CmpGaugeControll gaugeController_;   // ゲージ
        private CmpUnitAbilityAction abilityAction_;  // アビリティ発動

        // システム状態保持
        private UnitActionCharge chargeState_;    // チャージ状態管理
        private UnitAction actionState_;            // ユニットの行動状態
        /// <summary>
        /// Interpolation factor from 0 to 1, shared by the normal move and the adjust move; each
        /// starts it at 0.
        /// </summary>
        private float moveRate_;        // 直線補間のレート
        private UnitActionType actionType_;

        // 状態保持
        public bool isChargeSkip_
        {
            get; private set; // チャージのスキップ
        }

        public OnActionChargeFinish chargeFinishDelegate_;  // チャージ完了
        public OnActionFinish actionFinishDelegate_;        // アクション完了
        public OnActionCancel actionCancelDelegate_;        // アクションキャンセル

        // アクセサ
        public UnitAction GetActionState() { return actionState_; }
        public UnitActionType GetActionType() { return actionType_; }

        // フレームシステム
        void OnDestroy()
        {
            // Drops references so the callbacks on this object no longer point at other objects.
            unit = null;
            gaugeController_ = null;
            abilityAction_ = null;
            chargeFinishDelegate_ = null;
            actionFinishDelegate_ = null;
            actionCancelDelegate_ = null;
        }

        void Awake()
        {
            // Routes the ability's finish and cancel events into this action machine; without a
            // CmpUnitAbilityAction on the same object, attacks cannot succeed.
            abilityAction_ = this.transform.GetComponent<CmpUnitAbilityAction>();
            if (abilityAction_)
            {
                abilityAction_.finishDelegate_ = new CmpUnitAbilityAction.OnAbilityActionFinish(OnUnitAbilityActionFinish);
                abilityAction_.cancelDelegate_ = new CmpUnitAbilityAction.OnAbilityActionCancel(OnUnitAbilityActionCancel);
            }
        }

        // アップデートより前に呼ばれる
        void Start()
        {
        }

        /// <summary>
        /// Call this after unit is assigned, so the gauge exists before InitReady resets it.
        /// </summary>
        public void InitSetting()
        {
            if (unit != null)
            {
                gaugeController_ = unit.gaugeController_;
            }

            InitReady();
        }

        public void InitReady()
        {
            actionCounter_ = 0;
            chargeState_ = UnitActionCharge.Idle;
            actionState_ = UnitAction.Idle;
            // Snaps the gauge to empty without animating it, while the gauge updates in Charge and
            // Prepare go through SetGaugePoint.
            setImmediateaugePoint(0);
            abilityAction_.InitReady();

            isChargeSkip_ = false;
        }

        // 毎フレーム処理
        void Update()
        {
            if (unit == null)
            {
                return;
            }

            // While the unit is Idle, neither state machine advances, so charge and actions pause.
            if (unit.unitState_ == UnitState.Idle)
            {
                return;
            }

            ActionChargeUpdate();

            // 行動
            Action();
        }

        /// <summary>
        /// アクションポイントのチャージ更新
        /// </summary>
        private void ActionChargeUpdate()
        {
            switch (chargeState_)
            {
                case UnitActionCharge.Idle:
                    break;
                // Prepare lasts one frame: it clears the counter unless a skip was requested, then
                // clears the skip flag before charging starts.
                case UnitActionCharge.Prepare:
                    // ここの時点でスキップ状態なら
                    if (!isChargeSkip_)
                    {
                        actionCounter_ = 0;
                    }
                    ChargeSkipCancel();
                    chargeState_ = UnitActionCharge.Charge;
                    break;
                case UnitActionCharge.Charge:
                    //バフマネージャーを持っているか
                    //ある場合は行動阻害バフが掛かってるか調査
                    if(unit.buffManager_ != null)
                    {
                        //行動阻害のバフがかかっていたらチャージしない
                        if(unit.buffManager_.CheckObstructAction())
                        {
                            break;
                        }
                    }
                    actionPointCharge();
                    // Moving to Finish right away means chargeFinishDelegate_ fires only once per
                    // charge. The charge machine then stays in Finish until the action machine's
                    // Finish step resets it.
                    if (unit.GetStatusATBPoint() <= actionCounter_)
                    {
                        chargeState_ = UnitActionCharge.Finish;
                        if (chargeFinishDelegate_ != null)
                        {
                            chargeFinishDelegate_();
                        }
                    }
                    break;
                case UnitActionCharge.Finish:
                    break;
                default:
                    break;
            }
        }

        // 行動
        private void Action()
        {
            switch (actionState_)
            {
                case UnitAction.Idle:
                    break;
                case UnitAction.Prepare:
                    // The counter is emptied when the action begins, and the gauge shows this
                    // drop; with a skip pending, the charged amount is kept.
                    if(!isChargeSkip_)
                    {
                        actionCounter_ = 0;
                    }
                    setGaugePoint(actionCounter_);
                    if (actionType_ == UnitActionType.Move)
                    {
                        moveRate_ = 0.0f;
                        beforePosition_ = unit.gameObject.transform.position;
                        actionState_ = UnitAction.Move;
                    }
                    else if(actionType_ == UnitActionType.Attack)
                    {
                        bool rtSuccess = false;
                        if (abilityAction_)
                        {
                            rtSuccess = abilityAction_.UseAbility();
                        }

                        // A failed ability is handled like a cancel: listeners are told, and the
                        // action machine returns to Idle in this same frame.
                        if (rtSuccess == true)
                        {
                            actionState_ = UnitAction.Attack;
                        }
                        else
                        {
                            OnUnitAbilityActionCancel();
                            return;
                        }
                    }
                    else if(actionType_ == UnitActionType.Lost)
                    {
                        actionState_ = UnitAction.Finish;
                    }
                    break;
                case UnitAction.Move:
                    ActionMove();
                    break;
                case UnitAction.Attack:
                    ActionAttack();
                    break;
                case UnitAction.Finish:
                    if (actionFinishDelegate_ != null)
                    {
                        actionFinishDelegate_();
                    }
                    // 行動終了、次の行動へ
                    actionState_ = UnitAction.Idle;
                    // Resetting the charge machine to Idle here is what lets StartActionCharge
                    // accept the next charge.
                    chargeState_ = UnitActionCharge.Idle;
                    break;
            }
        }

        /// <summary>
        /// 移動の行動更新
        /// </summary>
        private void ActionMove()
        {
            // The move speed sets how much the rate grows per second, scaled by the frame time, so
            // the move's length does not depend on the frame rate.
            moveRate_ += (unit.GetStatusMoveSpeed() / 100) * Time.deltaTime;
            // The clamp lets the exact equality check below succeed on the last frame.
            if (1.0f < moveRate_)
            {
                moveRate_ = 1.0f;
            }
            unit.gameObject.transform.position = Vector3.Lerp(beforePosition_, unit.moveSquaresPos_.localPos, moveRate_);
            if (moveRate_ == 1.0f)
            {
                // Snaps to the target square so no interpolation error remains, then marks the
                // move done.
                unit.transform.position = unit.moveSquaresPos_.localPos;
                unit.CurrentPosUpdate();
                actionState_ = UnitAction.Finish;
            }
        }

        /// <summary>
        /// 攻撃の行動更新
        /// </summary>
        private void ActionAttack()
        {

        }

        /// <summary>
        /// Must be called before a series of UpdateAdjustMove calls, because both share moveRate_.
        /// </summary>
        public void SetAdjustMove()
        {
            moveRate_ = 0.0f;
        }

        // 位置を戻す処理を行うかもしれないので
        // この処理はクラスに持たせておく
        // 行動の移動更新
        public bool UpdateAdjustMove(Vector3 _basePos)
        {
            // A fixed rate of 6 per second completes the adjustment in about a sixth of a second;
            // at 60 fps each frame adds 0.1, so it ends on the tenth frame.
            moveRate_ += 6.0f * Time.deltaTime;
            if (1.0f < moveRate_)
            {
                moveRate_ = 1.0f;
            }
            // Interpolates from the caller's position rather than beforePosition_, then returns
            // true on the frame it arrives. It uses CurrentPosUpdate_ReturnMove instead of
            // CurrentPosUpdate.
            unit.gameObject.transform.position = Vector3.Lerp(_basePos, unit.moveSquaresPos_.localPos, moveRate_);
            if (moveRate_ == 1.0f)
            {
                unit.transform.position = unit.moveSquaresPos_.localPos;
                unit.CurrentPosUpdate_ReturnMove();
                return true;
            }

            return false;
        }

        /// <summary>
        /// アクションポイントをチャージ
        /// </summary>
        private void actionPointCharge()
        {
            // ATBゲージ速度の計算
            float atbScore = unit.GetStatusATBSpeed() * 10.0f * Time.deltaTime;

            // チャージがスキップされていなければ
            // ポイントを進める
            if (!isChargeSkip_)
            {
                actionCounter_ += atbScore;
            }
                
            // カウンターをステータスの値を超えないように設定
            if (unit.GetStatusATBPoint() < actionCounter_)
            {
                actionCounter_ = unit.GetStatusATBPoint();
            }

            setGaugePoint(actionCounter_);
        }

        // ゲージをセットする
        private void setGaugePoint(float _point)
        {
            // The check depends on Unity's object truthiness, so a missing or destroyed gauge is
            // skipped quietly.
            if (gaugeController_)
            {
                gaugeController_.SetGaugePoint(GaugeType.Action, _point);
            }
        }

        // ゲージを瞬時にセットする
        private void setImmediateaugePoint(float _point)
        {
            if (gaugeController_)
            {
                gaugeController_.SetImmediateGaugePoint(GaugeType.Action, _point);
            }
        }

        /// <summary>
        /// チャージ開始
        /// </summary>
        public bool StartActionCharge()
        {
            // Only accepted from Idle; the false return tells the caller that a charge is already
            // running or waiting for its action to finish.
            if (chargeState_ == UnitActionCharge.Idle)
            {
                chargeState_ = UnitActionCharge.Prepare;
                return true;
            }

            return false;
        }

        // アクションの開始
        public void StartAction(UnitActionType _type)
        {
            actionType_ = _type;
            // Does not check the charge state; the Prepare step runs on the next Update.
            actionState_ = UnitAction.Prepare;
        }

        // アクションのチャージスキップ
        public void ChargeSkip()
        {
            isChargeSkip_ = true;
        }
        // アクションをチャージスキップキャンセル  
        public void ChargeSkipCancel()
        {
            isChargeSkip_ = false;
        }

        public bool IsMoving()
        {
            // True from Prepare through Finish, meaning the whole time the move action is not back
            // to Idle.
            if(actionType_ == UnitActionType.Move && actionState_ != UnitAction.Idle)
            {
                return true;
            }

            return false;
        }

        public bool IsAttacking()
        {
            if(actionType_ == UnitActionType.Attack && actionState_ != UnitAction.Idle)
            {
                return true;
            }

            return false;
        }

        // アビリティアクション終了
        public void OnUnitAbilityActionFinish()
        {
            // The Finish state then fires actionFinishDelegate_ on the next Update.
            actionState_ = UnitAction.Finish;
        }
        // アビリティアクションキャンセル
        public void OnUnitAbilityActionCancel()
        {
            if (actionCancelDelegate_ != null)
            {
                actionCancelDelegate_();
            }
            // 行動終了、次の行動へ
            actionState_ = UnitAction.Idle;
        }
    }
}
