/*
 * Holds one battle unit's stats and derives its effective values. One SetData overload copies a
 * player-side unit record and the other copies an enemy master record. The getters combine each
 * stored stat with the passive multipliers, the fitment bonus and the title bonus, then clamp the
 * result to a floor of 0 or 1. Attribute and bad-status defences are percentage arrays that
 * default to 100 and are read through range-checked indices. Fitment and title defences are
 * percentages that become offsets from 100 before they are added. Most getters read usuallyParam_
 * without a null check, so SetData, which assigns it, must run first; SetPassiveUsuallyParameter
 * and SetTitleStatusData can replace it and the title data afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 *  キャラクターステータス情報コンポーネント.
 */
public class CmpCharacterStatus : MonoBehaviour {

    /// <summary>
    /// Selects what the fitment and title lookups return: HP through CRI pick flat bonuses, while
    /// ATT_DEF and BAD_DEF pick the percentage-defence branches.
    /// </summary>
    public enum StatusType
    {
        HP,
        ATC,
        DEF,
        INT,
        EVA,
        HIT,
        CRI,
        ATT_DEF,// 属性防御
        BAD_DEF,// 状態防御
    }

    public string unitName_;
    public UnitParam.UNIT_RARITY rank_;
    public string imageId_;

    public float hitPoint;
    public float actionPoint;
    public float mpPoint;
    public float mpRecovery_;
    public float attack;
    public float deffence;
    public float intelligence_;
    public float hitrate_;
    public float evasion_;
    public float actionSpeed;
    public float moveSpeed;
    /// <summary> 属性軽減 </summary>
    public int[] attDef_ = new int[] { 100, 100, 100, 100, 100, 100, 100 };
    /// <summary> バットステート </summary>
    public int[] baddef_ = new int[] { 100, 100, 100, 100, 100, 100, 100, 100, 100 };
    /// <summary> 幸運(クリティカル) </summary>
    public float luck_; // 幸運[％]

    /// <summary>各種パッシブ効果用パラメータ</summary>
    private PassiveParameter usuallyParam_;

    /// <summary> AI(行動ターゲット) </summary>
    public HuntingAIDatasAction huntingAIAction_;
    /// <summary> AI(攻撃ターゲット) </summary>
    public HuntingAIDatas huntingAI_;

    /// <summary> アビリティリスト.NULLなら通常攻撃 </summary>
    public MasterUnitActionData[] unitActionList_;

    /// <summary> ユニットデータ </summary>
    public AllInOneUnitData unitData_{ get; private set; }
    /// <summary> 艤装データ </summary>
    private MasterFitmentData fitmentData_;
    /// <summary> 称号データ </summary>
    private TitleStatusData titleStatusData_;

    /// <summary> フレンド：フレンドID(0 < id) </summary>
    public int friendId_;
    /// <summary> フレンド：フレンドユニットか </summary>
    public bool isFriend_;

    /** 
     * ユニットパラメーター部分の取得(AW要素含む). Enum.
     */
    public int AttributeDefence( UnitParam.ATTRIBUTE _attType)
    {
        // Per the existing comment, an attribute whose integer value is 0 gives index -1, fails
        // the range check below and falls back to 100.
        int attIndex = ((int)_attType - 1); // ATTRIBUTEはNONEがあるのでDefに直すときは -1。
        if ((this.attDef_ != null) &&
            (0 <= attIndex) && (attIndex < this.attDef_.Length))
        {
            return this.attDef_[attIndex];
        }
        // 100 is the neutral percentage, returned when the array is null or the index falls
        // outside its 7 slots.
        return 100;
    }

    /** 
     * ユニットパラメーター部分の取得(AW要素含む). Enum.
     */
    public int BadstatusDefence(AddEffectData.TYPE _badStatusType)
    {
        // Stays 100 when the array is null or when GetIndexBadStatus returns -1 for a type outside
        // its switch.
        int def = 100;
        if (this.baddef_ != null)
        {
            int baddef_index = GetIndexBadStatus(_badStatusType);
            if ((0 <= baddef_index) && (baddef_index < this.baddef_.Length))
            {
                def = this.baddef_[baddef_index];
            }
        }
        return def;
    }

    /** 
     * データをセットする. 
     */
    public void SetData(AllInOneUnitData _unitData)
    {
        // Only this overload sets unitData_; the enemy overload leaves whatever value the
        // component already held.
        this.unitData_ = _unitData;

        // フレンド判定
        friendId_ = 0;
        // The friend fields are reset to "not a friend" here, and neither SetData overload sets
        // them to anything else.
        isFriend_ = false;

        // For the player's own unit, the display name comes from the user data manager instead of
        // the unit record.
        if (_unitData.IsPlayer() == true)
        {
            this.unitName_ = Singleton<UserDataManager>.instance.UserName;
        }
        else
        {
            this.unitName_ = _unitData.name_;
        }
        this.hitPoint = _unitData.hp_;
        // Both overloads fix actionPoint at 1000. MP recovery is 5 here and 0 for enemies.
        this.actionPoint = 1000.0f;
        this.mpPoint = _unitData.master_.mp_;
        this.mpRecovery_ = 5.0f;
        this.attack = _unitData.atk_;
        this.deffence = _unitData.def_;
        this.intelligence_ = _unitData.int_;
        this.hitrate_ = _unitData.hit_;
        this.evasion_ = _unitData.eva_;
        this.actionSpeed = _unitData.master_.action_interval_;
        this.moveSpeed = _unitData.master_.move_speed_;
        this.imageId_ = _unitData.master_.imgName_;

        //--------------------------------------
        // 属性/状態 防御

        // ユニット自身の持つ防御値
        SetAttributeDefence(_unitData.attribute_def_);
        // These helpers only overwrite slots present in the source data, so slots without a value
        // keep their earlier contents (100 on first use).
        SetBadStatusDefence(_unitData.master_.badStatus_def_);

        //--------------------------------------
        // 幸運

        this.luck_ = _unitData.master_.luck_;

        //--------------------------------------
        // AI

        this.unitActionList_ = new MasterUnitActionData[3];
        // The three slots hold the forward, middle and rear actions, in that order.
        this.unitActionList_[0] = _unitData.master_.action_[UnitActionDataType.FORWARD];
        this.unitActionList_[1] = _unitData.master_.action_[UnitActionDataType.MIDDLE];
        this.unitActionList_[2] = _unitData.master_.action_[UnitActionDataType.REAR];

        // ※アビリティがAIタゲりの可能性があるため。(AIアクション)(タゲリ修正)
        this.huntingAI_ = HuntingAIDatas.Parse(_unitData.master_.ai_target_);

        //--------------------------------------

        this.fitmentData_ = _unitData.fitmentData_;

        // This overload takes its rank from the master rarity; enemies are always given rank N.
        this.rank_ = _unitData.master_.rarity_;

        //--------------------------------------
        // パッシブ

        this.usuallyParam_ = Singleton<CmpPassiveManager>.instance.GetParam(null);
    }

    /** 
     * データをセットする(敵版). 
     */
    public void SetData(MasterEnemyData _enemyData)
    {
        // フレンド判定
        friendId_ = 0;
        isFriend_ = false;

        // The enemy overload sets no unitData_ and no huntingAIAction_-independent fitment;
        // instead fitmentData_ is cleared to null below, so fitment bonuses for enemies are always
        // 0 or offset 0.
        this.unitName_ = _enemyData.name_;
        this.hitPoint = _enemyData.hp_;
        this.actionPoint = 1000.0f;
        this.actionSpeed = _enemyData.action_interval_;
        // Enemies start with 0 MP and 0 recovery, but GetMpRecovery still returns at least 1.
        this.mpPoint = 0.0f;
        this.mpRecovery_ = 0.0f;
        this.attack = _enemyData.atk_;
        this.deffence = _enemyData.def_;
        this.intelligence_ = _enemyData.int_;
        this.hitrate_ = _enemyData.hit_;
        this.evasion_ = _enemyData.eva_;
        this.actionSpeed = _enemyData.action_interval_;
        this.moveSpeed = _enemyData.move_speed_;
        this.imageId_ = _enemyData.imgName_;

        //--------------------------------------
        // 属性/状態 防御

        // ユニット自身の持つ防御値
        SetAttributeDefence(_enemyData.attribute_def_);
        SetBadStatusDefence(_enemyData.badStatus_def_);

        //--------------------------------------
        // 幸運

        this.luck_ = _enemyData.luck_; // CSVにLuckが無かった場合ゼロ入る。

        //--------------------------------------
        // AI
        int actionLength = _enemyData.action_.Length;
        // A new array is built with the same length as the enemy's action list, so enemies may
        // have any number of action slots, unlike the fixed 3 slots for units.
        this.unitActionList_ = new MasterUnitActionData[actionLength];
        for (int i = 0; i < actionLength; ++i )
        {
            this.unitActionList_[i] = _enemyData.action_[i];
        }

        // Only enemies get an action AI; the unit overload sets only the target AI and leaves
        // huntingAIAction_ unchanged.
        this.huntingAIAction_ = HuntingAIDatasAction.Parse(_enemyData.ai_action_);
        this.huntingAI_ = HuntingAIDatas.Parse(_enemyData.ai_target_);

        //--------------------------------------

        this.fitmentData_ = null;

        this.rank_ = UnitParam.UNIT_RARITY.N;

        //--------------------------------------
        // パッシブ

        this.usuallyParam_ = Singleton<CmpPassiveManager>.instance.GetParam(null);
    }

    /**
     * パッシブ総合パラメータをセット
     */
    public void SetPassiveUsuallyParameter(
            PassiveParameter _param
        )
    {
        // Replaces the multipliers that every getter applies, so the new values take effect on the
        // next getter call.
        this.usuallyParam_ = _param;
    }

    /**
	 * 称号パラメーターを設定
	 */
	public void SetTitleStatusData( TitleStatusData _titleStatus )
	{
		// Passing null turns title bonuses off: the title lookups then return 0, or an offset of
		// 0.
		titleStatusData_ = _titleStatus;
	}

    /** 
     * 属性防御をセットする. 
     */
    private void SetAttributeDefence(Dictionary<UnitParam.ATTRIBUTE,int> _list)
    {
        // Null leaves the current percentages untouched.
        if (_list == null){
            return;
        }
        // The dictionary must have exactly as many entries as the array has slots (7). A partial
        // dictionary is logged and rejected entirely; it is not merged.
        if (_list.Count != this.attDef_.Length)
        {
            TraceLogUtility.ErrorLog("CmpCharacterStatus#SetAttributeDefence (No Match List Count.) " + _list.Count + "," + attDef_.Length);
            return;
        }

        // Each colour writes to a fixed slot, RED 0 through BLACK 6. A key missing despite a
        // matching count leaves its slot unchanged.
        if (_list.ContainsKey(UnitParam.ATTRIBUTE.RED))
        {
            attDef_[0] = _list[UnitParam.ATTRIBUTE.RED];
        }
        if (_list.ContainsKey(UnitParam.ATTRIBUTE.GREEN))
        {
            attDef_[1] = _list[UnitParam.ATTRIBUTE.GREEN];
        }
        if (_list.ContainsKey(UnitParam.ATTRIBUTE.BLUE))
        {
            attDef_[2] = _list[UnitParam.ATTRIBUTE.BLUE];
        }
        if (_list.ContainsKey(UnitParam.ATTRIBUTE.ORANGE))
        {
            attDef_[3] = _list[UnitParam.ATTRIBUTE.ORANGE];
        }
        if (_list.ContainsKey(UnitParam.ATTRIBUTE.PURPLE))
        {
            attDef_[4] = _list[UnitParam.ATTRIBUTE.PURPLE];
        }
        if (_list.ContainsKey(UnitParam.ATTRIBUTE.YELLOW))
        {
            attDef_[5] = _list[UnitParam.ATTRIBUTE.YELLOW];
        }
        if (_list.ContainsKey(UnitParam.ATTRIBUTE.BLACK))
        {
            attDef_[6] = _list[UnitParam.ATTRIBUTE.BLACK];
        }
    }
    /// <summary>
    /// Unlike the attribute version, there is no count check: each entry is applied on its own, and
    /// types with no index are ignored.
    /// </summary>
    private void SetBadStatusDefence(Dictionary<AddEffectData.TYPE, int> _list)
    {
        if (_list == null)
        {
            return;
        }

        foreach (KeyValuePair<AddEffectData.TYPE ,int> setParam in _list)
        {
            SetBadStatusDefence(setParam.Key, setParam.Value);
        }
    }
    private void SetBadStatusDefence(AddEffectData.TYPE _type, int _value)
    {
        int index = GetIndexBadStatus(_type);

        // The range check against the 9 slots drops the -1 that unmapped types produce.
        if(0 <= index && index < this.baddef_.Length){
            baddef_[index] = _value;
        }
    }
    /// <summary>
    /// Maps the 9 handled types to slots 0 to 8, matching the length of baddef_. Any other type
    /// returns -1.
    /// </summary>
    private int GetIndexBadStatus(AddEffectData.TYPE _type)
    {
        int index = -1;

        switch (_type)
        {
            case AddEffectData.TYPE.BAD_POISON: index = 0; break; //!< バットステート(毒)
            case AddEffectData.TYPE.BAD_SLEEP: index = 1; break; //!< バットステート(睡眠)
            case AddEffectData.TYPE.BAD_PARALYSIS: index = 2; break; //!< バットステート(麻痺)
            case AddEffectData.TYPE.BAD_SWOON: index = 3; break; //!< バットステート(気絶)
            case AddEffectData.TYPE.BAD_CONFUSION: index = 4; break; //!< バットステート(混乱)
            case AddEffectData.TYPE.BAD_SILENCE: index = 5; break; //!< バットステート(沈黙)
            case AddEffectData.TYPE.BAD_SEALED: index = 6; break; //!< バットステート(封印)
            case AddEffectData.TYPE.BAD_RESTRAINT: index = 7; break; //!< バットステート(束縛)
            case AddEffectData.TYPE.BAD2_RESILIENCE: index = 8; break; //!< 気絶回復力
        }

        return index;
    }

    /** 
     * 消えるとき. 
     */
    void OnDestroy()
    {
        // Drops references on destruction. AttributeDefence and BadstatusDefence then fall back to
        // 100 through their null checks.
        this.attDef_ = null;
        this.baddef_ = null;
        this.huntingAIAction_ = null;
        this.huntingAI_ = null;
        if (this.unitActionList_ != null)
        {
            for (int i = 0; i < this.unitActionList_.Length; ++i)
            {
                this.unitActionList_[i] = null;
            }
            this.unitActionList_ = null;
        }
        this.usuallyParam_ = null;
        this.unitData_ = null;
    }

    /* 
     * HP. 
     */
    public float GetHitPoint()
    {
        // Example: stored 500, passive multiplier 1.2, fitment +30, no title gives 500*1.2+30+0 =
        // 630. Any result below 1 becomes 1.
        float val = this.hitPoint * this.usuallyParam_.hitPoint_
            + GetFitmentBaseParameter(StatusType.HP) 
            + GetTitleBaseParameter(StatusType.HP);

        if (val < 1)
        {
            val = 1;
        }

        return val;
    }

    /* 
     * MP. 
     */
    public float GetMpPoint()
    {
        // MP uses only the passive multiplier, with no fitment or title bonus, and is floored at
        // 0.
        float val = this.mpPoint * this.usuallyParam_.mpPoint_;

        if (val < 0)
        {
            val = 0;
        }

        return val;
    }

    /* 
     * MP自動回復力. 
     */
    public float GetMpRecovery()
    {
        // Example: an enemy's stored 0 times any multiplier gives 0, which is raised to the floor
        // of 1.
        float val = this.mpRecovery_ * this.usuallyParam_.mpRecovery_;

        if (val < 1)
        {
            val = 1;
        }

        return val;
    }


    /* 
     * 攻撃力. 
     */
    public float GetAttack()
    {
        // Attack is floored at 0, not 1, so it can report zero.
        float val = this.attack * this.usuallyParam_.attack_ +
            GetFitmentBaseParameter(StatusType.ATC) +
            GetTitleBaseParameter(StatusType.ATC);

        if (val < 0)
        {
            val = 0;
        }

        return val;
    }

    /* 
     * 防御力. 
     */
    public float GetDeffence( float _equipPercent = 1 )
    {
        // _equipPercent scales only the fitment part. Example: stored 100, multiplier 1.0, fitment
        // 40, _equipPercent 0.5, title 10 gives 100+20+10 = 130.
        float val = this.deffence * this.usuallyParam_.deffence_ +
            GetFitmentBaseParameter(StatusType.DEF) * _equipPercent +
			GetTitleBaseParameter(StatusType.DEF);

        if (val < 0)
        {
            val = 0;
        }

        return val;
    }

    /* 
     * 知性. 
     */
    public float GetIntelligence( float _equipPercent = 1)
    {
        // Same shape as GetDeffence: only the fitment bonus is scaled by _equipPercent, and the
        // result is floored at 0.
        float val = this.intelligence_ * this.usuallyParam_.intelligence_ +
            GetFitmentBaseParameter(StatusType.INT) * _equipPercent +
			GetTitleBaseParameter(StatusType.INT);

        if (val < 0)
        {
            val = 0;
        }

        return val;
    }


    /* 
     * 回避率. 
     */
    public float GetEvasion()
    {
        // Evasion and hit rate are floored at 1 rather than 0.
        float val = this.evasion_ * this.usuallyParam_.evasion_ +
            GetFitmentBaseParameter(StatusType.EVA) +
            GetTitleBaseParameter(StatusType.EVA);

        if (val < 1)
        {
            val = 1;
        }

        return val;
    }

    /* 
     * 命中率. 
     */
    public float GetHitRate()
    {
        float val = this.hitrate_ * this.usuallyParam_.hitrate_+
            GetFitmentBaseParameter(StatusType.HIT) +
            GetTitleBaseParameter(StatusType.HIT);
        
        if (val < 1)
        {
            val = 1;
        }

        return val;
    }

    /* 
     * 行動速度. 
     */
    public float GetActionSpeed()
    {
        // Action and move speed use only the passive multiplier and are floored at 1.
        float val = this.actionSpeed * this.usuallyParam_.actionSpeed_;

        if (val < 1)
        {
            val = 1;
        }

        return val;
    }

    /* 
     * 移動速度. 
     */
    public float GetMoveSpeed()
    {
        float val = this.moveSpeed * this.usuallyParam_.moveSpeed_;

        if (val < 1)
        {
            val = 1;
        }

        return val;
    }

    /// <summary>
    /// Critical rate comes only from fitment and title; luck_ and the passive parameters play no
    /// part here. The result is floored at 0.
    /// </summary>
    public float GetCriticalRate()
    {
        float val = GetFitmentBaseParameter(StatusType.CRI) +
            GetTitleBaseParameter(StatusType.CRI);

        if (val < 0)
        {
            val = 0;
        }

        return val;
    }

    /** 属性防御のパッシブ効果込み取得  */
    public float GetAttributeDeffence(UnitParam.ATTRIBUTE _type)
    {
        // The stored percentage is multiplied by the passive factor, then the fitment and title
        // offsets are added; the "+ +" is a unary plus. Example: 100*1.0 + (120-100) + 0 = 120. No
        // clamp is applied.
        return AttributeDefence(_type) * this.usuallyParam_.AttDef(_type) +
            GetFitmentAttDefParameter(StatusType.ATT_DEF, _type) +
            + GetTitleAttDefParameter(StatusType.ATT_DEF, _type);
    }
    /** バットステート耐性のパッシブ効果込み取得 */
    public float GetBadStatusDeffence(AddEffectData.TYPE _type)
    {
        // Unlike attribute defence, the passive value is added rather than multiplied. Example:
        // 100 + 10 + (90-100) + 0 = 100.
        return BadstatusDefence(_type) + this.usuallyParam_.BadDef2(_type)
            + GetFitmentBadDefParameter(StatusType.BAD_DEF, _type) +
            + GetTitleBadDefParameter(StatusType.BAD_DEF, _type);
    }

    /** 艤装マスター情報の取得 */
    public MasterFitmentData GetFitmentData()
    {
        return this.fitmentData_;
    }

    /** 艤装情報の適用したキャラクターステータスのパラメーター部分を取得 */
    private float GetFitmentBaseParameter(StatusType _type)
    {
        // Returns 0 when there is no fitment, and also for ATT_DEF and BAD_DEF, which have no case
        // here.
        float providesValue = 0;

        if (this.fitmentData_ != null)
        {
            switch (_type)
            {
                case StatusType.HP:
                    providesValue = this.fitmentData_.hp_;
                    break;
                case StatusType.ATC:
                    providesValue = this.fitmentData_.atk_;
                    break;
                case StatusType.DEF:
                    providesValue = this.fitmentData_.def_;
                    break;
                case StatusType.INT:
                    providesValue = this.fitmentData_.int_;
                    break;
                case StatusType.EVA:
                    providesValue = this.fitmentData_.eva_;
                    break;
                case StatusType.HIT:
                    providesValue = this.fitmentData_.hit_;
                    break;
                case StatusType.CRI:
                    providesValue = this.fitmentData_.criticalRate_;

                    break;
            }
        }

        return providesValue;
    }

    /** 艤装情報を適用したキャラクターステータスの属性防御輩を取得 */
    private float GetFitmentAttDefParameter(StatusType _type, UnitParam.ATTRIBUTE _attType)
    {
        // Starting at 100 makes a missing fitment, a missing dictionary or a missing key all yield
        // an offset of 0. A fitment value of 80 gives -20.
        float providesValue = 100;

        if (this.fitmentData_ != null)
        {
            switch (_type)
            {
                case StatusType.ATT_DEF:
					if (this.fitmentData_.attribute_def_ != null && this.fitmentData_.attribute_def_.ContainsKey(_attType))
					{
						providesValue = this.fitmentData_.attribute_def_[_attType];
					}
                    break;
            }
        }

        return providesValue - 100.0f;
    }

    /** 艤装情報を適用したキャラクターステータスの状態防御率を取得 */
    private float GetFitmentBadDefParameter(StatusType _type,AddEffectData.TYPE _badType)
    {
        // Same scheme for bad-status resistance: the percentage is returned as an offset from 100,
        // and absent data gives 0.
        float providesValue = 100;

        if (this.fitmentData_ != null)
        {
            switch (_type)
            {
                case StatusType.BAD_DEF:
					if (this.fitmentData_.badStatus_def_ != null && this.fitmentData_.badStatus_def_.ContainsKey(_badType))
					{
						providesValue = this.fitmentData_.badStatus_def_[_badType];
					}
                    break;
            }
        }

        return providesValue - 100.0f;
    }

	/** 称号情報を適用したキャラクターステータスのパラメーター部分を取得 */
	public float GetTitleBaseParameter(StatusType _type)
	{
		// Mirrors GetFitmentBaseParameter using the title data. It returns 0 when no title is set.
		float providesValue = 0;
		
		if (this.titleStatusData_ != null)
		{
			switch (_type)
			{
			case StatusType.HP:
				providesValue = this.titleStatusData_.hp_;
				break;
			case StatusType.ATC:
				providesValue = this.titleStatusData_.atk_;
				break;
			case StatusType.DEF:
				providesValue = this.titleStatusData_.def_;
				break;
			case StatusType.INT:
				providesValue = this.titleStatusData_.int_;
				break;
			case StatusType.EVA:
				providesValue = this.titleStatusData_.eva_;
				break;
			case StatusType.HIT:
				providesValue = this.titleStatusData_.hit_;
				break;
			case StatusType.CRI:
				providesValue = this.titleStatusData_.criticalRate_;
				
				break;
			}
		}
		
		return providesValue;
	}
	
	/** 称号情報を適用したキャラクターステータスの属性防御輩を取得 */
	public float GetTitleAttDefParameter(StatusType _type, UnitParam.ATTRIBUTE _attType)
	{
		// Mirrors the fitment attribute offset. Example: a title value of 110 gives +10.
		float providesValue = 100;
		
		if (this.titleStatusData_ != null)
		{
			switch (_type)
			{
			case StatusType.ATT_DEF:
				if (this.titleStatusData_.attribute_def_ != null && this.titleStatusData_.attribute_def_.ContainsKey(_attType))
				{
					providesValue = this.titleStatusData_.attribute_def_[_attType];
				}
				break;
			}
		}
		
		return providesValue - 100.0f;
	}
	
	/** 称号情報を適用したキャラクターステータスの状態防御率を取得 */
	public float GetTitleBadDefParameter(StatusType _type,AddEffectData.TYPE _badType)
	{
		// Mirrors the fitment bad-status offset, using the title's dictionary.
		float providesValue = 100;
		
		if (this.titleStatusData_ != null)
		{
			switch (_type)
			{
			case StatusType.BAD_DEF:
				if (this.titleStatusData_.badStatus_def_ != null && this.titleStatusData_.badStatus_def_.ContainsKey(_badType))
				{
					providesValue = this.titleStatusData_.badStatus_def_[_badType];
				}
				break;
			}
		}
		
		return providesValue - 100.0f;
	}

}
