/*
 * Runs one ability use for the battle unit on the same GameObject, as a state machine stepped in
 * Update. UseAbility takes the unit's chosen ability and target square and enters Action. _Action
 * collects the units the ability accepts in its area around the target square. If none qualify and
 * a cancel handler is set, it cancels; otherwise it turns the unit, spawns one effect per target,
 * shows an optional square marker, and waits in Effect. Each effect's completion reaches
 * OnAbilityEffectFinish, which moves to Damage once finishes match the target count. Damage moves
 * to Finish, which resets to Idle and then invokes finishDelegate_.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Battle;

/**
 * アビリティアクション.
 */
public class CmpUnitAbilityAction : MonoBehaviour
{
    public delegate void OnAbilityActionFinish();
    public delegate void OnAbilityActionCancel();

    public OnAbilityActionFinish finishDelegate_;
    public OnAbilityActionCancel cancelDelegate_;

    private enum State
    {
        Idle = 0,
        Action, //! アクション中
        Effect, //! エフェクト中
        Damage, //! ダメージ処理中
        Finish, //! 終了処理
    }
    private State state_;

    private Battle.CmpBattleUnitBase myUnit_;
    private Battle.UnitAbility ability_;
    private Battle.SquaresPosition targetPos_;
    /// <summary>
    /// Holds CmpBattleUnitBase entries. Its count is what finishCount_ is compared against.
    /// </summary>
    private ArrayList targetUnitList; // CmpBattleUnitBase
    /// <summary>
    /// Counts the effects that have completed during the current use.
    /// </summary>
    private int finishCount_;

    private GameObject effectRecycleObj_;
    /// <summary>
    /// The pool is keyed by effect image name, and CreateEffect reuses items whose IsUse is false.
    /// </summary>
    private Dictionary<string, List<Battle.CmpBattleEffectItem> > effectList_;

    private void OnDestroy()
    {
        this.finishDelegate_ = null;
        this.cancelDelegate_ = null;
        this.ability_ = null;
        this.myUnit_ = null;
        if (this.targetUnitList != null)
        {
            this.targetUnitList.Clear();
        }
        this.targetUnitList = null;
        if (this.effectList_ != null && this.effectList_.Values != null)
        {
            foreach (List<CmpBattleEffectItem> item in this.effectList_.Values)
            {
                if (item == null)
                {
                    continue;
                }
                item.Clear();
            }
            this.effectList_.Clear();
            this.effectList_ = null;
        }    
        this.effectRecycleObj_ = null;
    }

    private void Awake()
    {
        this.state_ = State.Idle;
        this.ability_ = null;
        this.targetPos_ = null;
        this.targetUnitList = new ArrayList();
        this.effectList_ = new Dictionary<string, List<CmpBattleEffectItem> >();
    }

    private void Start()
    {
        // myUnit_ is fetched only here, and UseAbility dereferences it, so UseAbility must not run
        // before Start.
        this.myUnit_ = gameObject.GetComponent<Battle.CmpBattleUnitBase>();
        this.effectRecycleObj_ = new GameObject();
        this.effectRecycleObj_.name = "EffectRecycle";
        this.effectRecycleObj_.transform.parent = transform;
        this.effectRecycleObj_.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns to Idle without invoking either delegate and without resetting finishCount_.
    /// </summary>
    public void InitReady()
    {
        this.state_ = State.Idle;
        this.ability_ = null;
        this.targetPos_ = null;
        this.targetPos_ = null;
        if (this.targetUnitList == null)
        {
            this.targetUnitList = new ArrayList();
        }
        this.targetUnitList.Clear();
    }

    private void Update()
    {
        switch (this.state_)
        {
            case State.Idle:
                break;
            case State.Action: // エフェクト開始(登録されたエフェクト生成)
                _Action();
                break;
            case State.Effect:
                _Effect();
                break;
            case State.Damage:
                _Damage();
                break;
            case State.Finish:
                _Finish();

                if (this.finishDelegate_ != null)
                {
                    this.finishDelegate_();
                }
                break;
        }
    }

    /** アビリティ利用 */
    public bool UseAbility()
    {
        this.ability_ = this.myUnit_.actTargetAbility_;
        this.targetPos_ = this.myUnit_.actTargetPos_;

        // On failure, the state is left unchanged and the caller gets false.
        if (this.ability_ == null || this.targetPos_ == null)
        {
            TraceLogUtility.Log("###ERR### CmpUnitAbilityAction.UseAbility: Null ability or pos");
            return false;
        }

        this.state_ = State.Action;
        return true;
    }

    /** アクション時 */
    private void _Action()
    {
        if (this.myUnit_ == null || this.ability_ == null)
        {
            return;
        }
         Battle.UnitDirection myDir = this.myUnit_.GetUnitDirection();

        // 自分から相手への最短距離リストに応じて自分の向きを調整
        Battle.UnitDirection dir = this.myUnit_.GetDirection(myDir, this.myUnit_.currentPos_, this.targetPos_);

        // ライフル時範囲取得
        int[][] rifleArray = this.ability_.GetRifleArea(this.myUnit_);

        // 向き情報から、対象情報の抽出
        int[][] dirList = this.ability_.GetAbilityArea( dir );

        // 対象ユニットをリストアップ
        if (this.targetUnitList != null)
        {
            this.targetUnitList.Clear();
        }
        else
        {
            this.targetUnitList = new ArrayList();
        }
        ArrayList rifleTarget = new ArrayList();
        if (rifleArray != null)
        {
            SquaresPosition targetTmpPos = this.myUnit_.currentPos_;
            for (int i = 0; i < rifleArray.Length; ++i)
            {
                if (rifleArray[i] == null){
                    continue;
                }
                // Rifle offsets are relative to the user's own square. Example: the unit at (3,4)
                // with offset (1,0) gives (4,4).
                int x = targetTmpPos.x + rifleArray[i][0];
                int y = targetTmpPos.y + rifleArray[i][1];

                rifleTarget.Add(new SquaresPosition(x, y));
            }
        }
        Battle.SquaresPosition tmpTargetPos = new Battle.SquaresPosition();
        for (int i = 0; i < dirList.Length; ++i )
        {
            if (dirList[i] == null)
            {
                continue;
            }
            // Area offsets are relative to the target square. Example: target (5,5) with offset
            // (0,-1) gives (5,4).
            int x = this.targetPos_.x + dirList[i][0];
            int y = this.targetPos_.y + dirList[i][1];
            tmpTargetPos.x = x;
            tmpTargetPos.y = y;

            Battle.CmpBattleUnitBase targetUnit = this.myUnit_.GetUnitManager().CheckStayUnit(tmpTargetPos);
            
            // Only units that CheckTarget accepts are listed, and this list sets how many finish
            // callbacks are awaited.
            if (this.ability_.CheckTarget(this.myUnit_, targetUnit))
            {
                this.targetUnitList.Add(targetUnit);
            }
        }

        // The state stays Action here, so unless the cancel handler changes it, Update runs
        // _Action again next frame.
        if (this.targetUnitList.Count <= 0 && this.cancelDelegate_ != null)
        {
            this.cancelDelegate_();
            rifleTarget.Clear();
            return;
        }

        // 戦闘時は向きを正面へ
        this.myUnit_.SetUnitDirection(dir);

        // エフェクト生成
        if (this.targetUnitList != null)
        {
            for (int i = 0; i < this.targetUnitList.Count; ++i )
            {
                Battle.CmpBattleUnitBase targetUnit = (Battle.CmpBattleUnitBase)this.targetUnitList[i];
                if(targetUnit == null){
                    continue;
                }
                CmpBattleEffectItem effectItem = CreateEffect(i, this.ability_, this.myUnit_, targetUnit);
                // Each effect reports back through OnAbilityEffectFinish, which advances the
                // state.
                effectItem.finishDelegate_ = this.OnAbilityEffectFinish;
                effectItem.transform.parent = targetUnit.transform;

                Vector3 effectPos = targetUnit.GetLocalCenterPos();
                // The effect sits 0.75 units above the target's centre and 1 unit along negative
                // z.
                effectPos.y += 0.75f;
                effectPos.z += -1.0f;
                effectItem.transform.localPosition = effectPos;

                effectItem.AnimationPlay();
            }
        }

        // マスカード生成
        this.finishCount_ = 0;
        ArrayList squareInfos = this.myUnit_.GetUnitManager().GetSquareStayInfos(rifleTarget);
        // The marker appears only when the manager reports square info. It reuses the manager's
        // existing marker or instantiates one from the prefab.
        if (0 < squareInfos.Count)
        {
            CmpBattleUnitManager unitManager = myUnit_.GetUnitManager();
            CmpSquareTarget squareTarget = unitManager.GetSquareTarget();
            GameObject squareObj = null;
            if (squareTarget == null)
            {
                GameObject squarePrefab = CmpSquareTarget.GetPrefab();
                GameObject obj = GameObject.Instantiate(squarePrefab) as GameObject;
                squareObj = obj;
                squareTarget = squareObj.GetComponent<CmpSquareTarget>();
            }
            else
            {
                squareObj = squareTarget.gameObject;
            }
            squareObj.SetActive(true);
            squareObj.transform.parent = myUnit_.transform;
            squareObj.transform.localPosition = new Vector3(0, 0, 0);
            squareTarget.SetTarget(myUnit_, squareInfos);
            squareTarget.SetRecycleCallback(unitManager);
        }

        myUnit_.StartActionMotion();

        // _Effect does nothing, so the state leaves Effect only through OnAbilityEffectFinish.
        this.state_ = State.Effect;
        rifleTarget.Clear();
    }

    /** エフェクト生成 */
    private Battle.CmpBattleEffectItem CreateEffect( int _i ,Battle.UnitAbility _ability, Battle.CmpBattleUnitBase _myUnit, Battle.CmpBattleUnitBase _unit)
    {
        Battle.CmpBattleEffectItem item = null;
        if (this.effectList_ != null)
        {
            string effectName = _ability.data_.effect_img_;
            if (this.effectList_.ContainsKey(effectName) == true)
            {
                List<Battle.CmpBattleEffectItem> list = this.effectList_[effectName];
                if (list != null)
                {
                    foreach (Battle.CmpBattleEffectItem listItem in list)
                    {
                        // The first pooled item not in use is taken.
                        if (listItem.IsUse == false)
                        {
                            item = listItem;
                            break;
                        }
                    }
                }
            }
        }

        if (item == null)
        {
            // A new item is registered in the pool under its image name. A reused item instead has
            // its fields reassigned and is re-initialised, without the index _i.
            item = Battle.CmpBattleEffectItem.CreateItem(_i, _ability, _myUnit, _unit);
            if (this.effectList_ != null)
            {
                string effectName = _ability.data_.effect_img_;
                List<Battle.CmpBattleEffectItem> resultList = null;
                if (this.effectList_.ContainsKey(effectName) == true)
                {
                    resultList = this.effectList_[effectName];
                }
                else
                {
                    resultList = new List<Battle.CmpBattleEffectItem>();
                    this.effectList_.Add(effectName, resultList);
                }
                resultList.Add(item);
            }
        }
        else
        {
            item.ability_ = _ability;
            item.userUnit_ = _myUnit;
            item.targetUnitList_ = null;
            item.targetUnit_ = _unit;
            item.Initialize(null);
        }
        return item;
    }

    /** エフェクト時 */
    private void _Effect()
    {
    }

    /** ダメージ時 */
    private void _Damage()
    {
        // エフェクト→ダメージの間に演出を挟む場合は_Damageで引き留め
        this.state_ = State.Finish;
    }
    /** 終了処理 */
    private void _Finish()
    {
        // Runs before finishDelegate_ in Update, so the handler sees Idle with the ability and
        // target cleared.
        this.state_ = State.Idle;
        this.ability_ = null;
        this.targetPos_ = null;
    }

    /** アビリティエフェクト終了時.
     * CmpBattleEffectItem.finishDelegate_ 
     */
    public void OnAbilityEffectFinish(CmpBattleEffectItem _item)
    {
        ++this.finishCount_;
        if (this.targetUnitList != null)
        {
            // Example: with 3 targets, the third callback moves the state to Damage.
            if (this.targetUnitList.Count == this.finishCount_)
            {
                this.state_ = State.Damage;
            }
            else if (this.targetUnitList.Count == 0)
            {
                this.state_ = State.Damage;
            }
        }
        else
        {
            this.state_ = State.Damage;
        }

        // エフェクトアイテムはリサイクルに回しておく.
        _item.transform.parent = this.effectRecycleObj_.transform;
    }

}
