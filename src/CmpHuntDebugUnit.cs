/*
 * Debug panel that lists a battle unit's parameters. SetUnit shows the frame, stores the unit and
 * starts a coroutine. One frame later the coroutine clears the extra labels from the previous run.
 * On the next frame it writes the fixed labels in paramterLabelList_ by ParamType index. For
 * player units it also clones the first fixed label into grid_ once per extra value, tinted by
 * source: blue for passive parameters, green for active buffs, red for the GetTitle values and
 * orange for the status getters. After one more frame the grid is repositioned. otherLabelList_
 * holds the clones so that Clear can remove them later.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Battle;


/// <summary>
/// ゲーム中のみ表示
/// ユニットに付与されている内容を出す
/// </summary>
public class CmpHuntDebugUnit : MonoBehaviour
{
	//=============================================
	//変数群
	//=============================================
	//フレームのアクティブ非アクティブを切り替えるのに使う
	public GameObject frameObject_ = null;

    //パラメーター
    public UIGrid grid_ = null;
	/// <summary>
	/// Fixed labels addressed by ParamType value, so element 1 shows HP and element 27 shows luck.
	/// Element 0 is also the template cloned for every extra label, so it must be assigned before a
	/// player unit is shown.
	/// </summary>
	public UILabel[] paramterLabelList_ = null;

	//======================
	//内部データ
	//======================
	private Battle.CmpBattleUnitBase currentUnit_ = null;
    /// <summary>
    /// Holds the labels created by SetParamter so Clear can destroy them. It is created in Start,
    /// and Clear accepts a null list, but SetParamter adds to it without a check and needs Start to
    /// have run.
    /// </summary>
    List<UILabel> otherLabelList_;

	//ステータスの列挙、設定数と合わせて下さい
	enum ParamType
	{
		/// <summary>
		/// Each value is the index of its label in paramterLabelList_, and its name becomes the
		/// label's text. Renaming or renumbering a member changes which label is written and what
		/// it reads.
		/// </summary>
		UnitName = 0,		//名前
		HP = 1,		//ヒットポイント
		ActionPoint = 2,		//アクションポイント
		MP = 3,		//マジックポイント
		Attac = 4,			//攻撃力
		Defence = 5,		//攻撃耐性
		Intelligence = 6,			//知性
		Hitrate = 7,		//命中率
		Evasion = 8,		//回避率
		ActionSpeed = 9,			//行動速度
		MoveSpeed = 10,		//移動速度
		AttDeff_1 = 11,		//属性耐性1
		AttDeff_2 = 12,		//属性耐性2
		AttDeff_3 = 13,		//属性耐性3
		AttDeff_4 = 14,		//属性耐性4
		AttDeff_5 = 15,		//属性耐性5
		AttDeff_6 = 16,		//属性耐性6
		AttDeff_7 = 17,		//属性耐性7
		Baddef_1 = 18,		//状態異常耐性1
		Baddef_2 = 19,		//状態異常耐性2
		Baddef_3 = 20,		//状態異常耐性3
		Baddef_4 = 21,		//状態異常耐性4
		Baddef_5 = 22,		//状態異常耐性5
		Baddef_6 = 23,		//状態異常耐性6
		Baddef_7 = 24,		//状態異常耐性7
		Baddef_8 = 25,		//状態異常耐性8
		Baddef_9 = 26,		//状態異常耐性9
		luck = 27,		//運
	}
	/// <summary>
	/// Selects the colour code in SetParamter. White has no case there and falls to the default
	/// ffffff, and Other maps to ff9900.
	/// </summary>
	private enum ColorType
	{
		White = 0,	//白
		Red,		//赤
		Green,		//緑
		Blue,		//青
		Other,		//黄
	}
	#region UNITY_FUNCTION

	//=============================================
	//! @brief		Deleteコールバック関数
	//! @param		None
	//! @retval		None
	//=============================================
	void OnDestroy()
	{
		// Releases every reference the component holds. The cloned labels are only removed from
		// otherLabelList_ here; they are not destroyed.
		if (paramterLabelList_ != null)
		{
			for (int n = 0; n < paramterLabelList_.Length; n++)
			{
				paramterLabelList_[n] = null;
			}
			paramterLabelList_ = null;
		}
		currentUnit_ = null;
		frameObject_ = null;
		grid_ = null;

        if (otherLabelList_ != null)
        {
            otherLabelList_.Clear();
            otherLabelList_ = null;
        }
	}
	//=============================================
	//! @brief Startコールバック関数
	//! @param None
	//! @retval なし
	//=============================================
	private void Start()
    {
        // Created here rather than at declaration, so the list is null until Start has run.
        otherLabelList_ = new List<UILabel>();
    }

	//=============================================
	//! @brief Updateコールバック関数
	//! @param None
	//! @retval なし
	//=============================================
	private void Update()
    {
	}
	#endregion

	//=============================================
	//! @brief		ユニットのセッター
	//! @param		_unit : セットするユニット
	//! @retval		None
	//=============================================
	public void SetUnit(CmpBattleUnitBase _unit)
    {
        // Shows the frame at once, while the labels are filled two frames later by the coroutine.
        // Each call starts its own coroutine, and coroutines started by earlier calls keep
        // running.
        SetVisible(true);
        currentUnit_ = _unit;
        SetParametr(currentUnit_);
	}

	//=============================================
	//! @brief		キャンセル
	//! @param		None
	//! @retval		None
	//=============================================
	public void Cancel()
    {
        
	}

    //=============================================
    //! @brief      Labelの解除
    //! @param      None
    //! @retval      None
    //=============================================
    public void Clear()
    {
        // Calls DestroyObject on every cloned label, then empties the list so the same labels are
        // not handled again on the next refresh.
        if (otherLabelList_ != null)
        {
            foreach (UILabel _param in otherLabelList_)
            {
                _param.DestroyObject();
            }
            otherLabelList_.Clear();
        }
        
        // Lays out the grid's remaining children again after the clones are removed; a missing
        // grid is skipped.
        if (grid_ != null) grid_.Reposition();
    }

    //=============================================
    //! @brief		パラメーター設定の開始
    //! @param		unit : 設定内容
    //! @retval		None
    //=============================================
    private void SetParametr(Battle.CmpBattleUnitBase _unit)
    {
        // Runs the refresh as a coroutine so it can wait whole frames between its steps.
        StartCoroutine(_SetParamter(_unit));
    }

    //=============================================
    //! @brief		パラメーターの設定
    //! @param		unit : 設定内容
    //! @retval		None
    //=============================================
    private IEnumerator _SetParamter(Battle.CmpBattleUnitBase _unit)
    {
        // Each yield return 0 waits one frame. The first wait defers the work past the calling
        // frame, and the second separates Clear from building the new labels.
        yield return 0;
        Clear();
        yield return 0;
        // A null unit still clears the old clones, but the fixed labels keep the text from the
        // previous unit because SetLabel is not called.
        if (_unit != null)
        {
            // Fixed labels, one per ParamType, written as name and value, for example "HP : 120".
            SetLabel(ParamType.UnitName, _unit.status_.unitName_);	//名前
            SetLabel(ParamType.HP, _unit.status_.hitPoint.ToString());
            SetLabel(ParamType.Attac, _unit.status_.attack.ToString());
            SetLabel(ParamType.ActionPoint, _unit.status_.actionPoint.ToString());
            SetLabel(ParamType.Defence, _unit.status_.deffence.ToString());
            SetLabel(ParamType.Intelligence, _unit.status_.intelligence_.ToString());
            SetLabel(ParamType.Hitrate, _unit.status_.hitrate_.ToString());
            SetLabel(ParamType.Evasion, _unit.status_.evasion_.ToString());
            SetLabel(ParamType.ActionSpeed, _unit.status_.actionSpeed.ToString());
            SetLabel(ParamType.MoveSpeed, _unit.status_.moveSpeed.ToString());
            // Attribute defences are read per colour from RED to BLACK, which matches AttDeff_1 to
            // AttDeff_7 in order.
            int AttackDefence_1 = _unit.status_.AttributeDefence(UnitParam.ATTRIBUTE.RED);
            SetLabel(ParamType.AttDeff_1, AttackDefence_1.ToString());
            int AttackDefence_2 = _unit.status_.AttributeDefence(UnitParam.ATTRIBUTE.GREEN);
            SetLabel(ParamType.AttDeff_2, AttackDefence_2.ToString());
            int AttackDefence_3 = _unit.status_.AttributeDefence(UnitParam.ATTRIBUTE.BLUE);
            SetLabel(ParamType.AttDeff_3, AttackDefence_3.ToString());
            int AttackDefence_4 = _unit.status_.AttributeDefence(UnitParam.ATTRIBUTE.ORANGE);
            SetLabel(ParamType.AttDeff_4, AttackDefence_4.ToString());
            int AttackDefence_5 = _unit.status_.AttributeDefence(UnitParam.ATTRIBUTE.PURPLE);
            SetLabel(ParamType.AttDeff_5, AttackDefence_5.ToString());
            int AttackDefence_6 = _unit.status_.AttributeDefence(UnitParam.ATTRIBUTE.YELLOW);
            SetLabel(ParamType.AttDeff_6, AttackDefence_6.ToString());
            int AttackDefence_7 = _unit.status_.AttributeDefence(UnitParam.ATTRIBUTE.BLACK);
            SetLabel(ParamType.AttDeff_7, AttackDefence_7.ToString());
            // Bad-status defences map BAD_POISON to Baddef_1, then continue in order through
            // BAD2_RESILIENCE for Baddef_9.
            int BadStateDefence_1 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_POISON);
            SetLabel(ParamType.Baddef_1, BadStateDefence_1.ToString());
            int BadStateDefence_2 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_SLEEP);
            SetLabel(ParamType.Baddef_2, BadStateDefence_2.ToString());
            int BadStateDefence_3 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_PARALYSIS);
            SetLabel(ParamType.Baddef_3, BadStateDefence_3.ToString());
            int BadStateDefence_4 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_SWOON);
            SetLabel(ParamType.Baddef_4, BadStateDefence_4.ToString());
            int BadStateDefence_5 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_CONFUSION);
            SetLabel(ParamType.Baddef_5, BadStateDefence_5.ToString());
            int BadStateDefence_6 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_SILENCE);
            SetLabel(ParamType.Baddef_6, BadStateDefence_6.ToString());
            int BadStateDefence_7 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_SEALED);
            SetLabel(ParamType.Baddef_7, BadStateDefence_7.ToString());
            int BadStateDefence_8 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD_RESTRAINT);
            SetLabel(ParamType.Baddef_8, BadStateDefence_8.ToString());
            int BadStateDefence_9 = _unit.status_.BadstatusDefence(AddEffectData.TYPE.BAD2_RESILIENCE);
            SetLabel(ParamType.Baddef_9, BadStateDefence_9.ToString());
            SetLabel(ParamType.luck, _unit.status_.luck_.ToString());
            // Only player units get the extra colour-coded labels; any other unit type shows just
            // the fixed labels.
            if (_unit.unitType_ == Battle.CmpBattleUnitBase.UnitType.PC)
            {
                PassiveParameter param = null;
                // GetParam can return null. In that case the blue passive block is skipped, but
                // the green, red and orange rows are still added.
                param = CmpPassiveManager.instance.GetParam(_unit);
                if (param != null)
                {
                    // Passive values in blue, each prefixed with P_. Passive bad-status defences
                    // are looked up by CHANGE_BADDEF_1 to 9 rather than by the BAD_ types used for
                    // the other rows.
                    SetParamter("P_HP", param.hitPoint_.ToString(), ColorType.Blue);	//ヒットポイント
                    SetParamter("P_ActionPoint", param.actionPoint_.ToString(), ColorType.Blue);		//アクションポイント
                    SetParamter("P_MP", param.mpPoint_.ToString(), ColorType.Blue);			//マジックポイント
                    SetParamter("P_MP Recovery", param.mpRecovery_.ToString(), ColorType.Blue);	//MP回復
                    SetParamter("P_Attack", param.attack_.ToString(), ColorType.Blue);		//攻撃力
                    SetParamter("P_Deffence", param.deffence_.ToString(), ColorType.Blue);		//防御力
                    SetParamter("P_Intelligence", param.intelligence_.ToString(), ColorType.Blue);		//知性
                    SetParamter("P_Evasion", param.evasion_.ToString(), ColorType.Blue);		//回避率
                    SetParamter("P_ActionSpeed", param.actionSpeed_.ToString(), ColorType.Blue);		//行動速度
                    SetParamter("P_MoveSpeed", param.moveSpeed_.ToString(), ColorType.Blue);		//移動速度
                    SetParamter("P_AttDef_1", param.AttDef(UnitParam.ATTRIBUTE.RED).ToString(), ColorType.Blue);	//属性耐性1
                    SetParamter("P_AttDef_2", param.AttDef(UnitParam.ATTRIBUTE.GREEN).ToString(), ColorType.Blue);	//属性耐性2
                    SetParamter("P_AttDef_3", param.AttDef(UnitParam.ATTRIBUTE.BLUE).ToString(), ColorType.Blue);//属性耐性3
                    SetParamter("P_AttDef_4", param.AttDef(UnitParam.ATTRIBUTE.ORANGE).ToString(), ColorType.Blue);//属性耐性4
                    SetParamter("P_AttDef_5", param.AttDef(UnitParam.ATTRIBUTE.PURPLE).ToString(), ColorType.Blue);//属性耐性5
                    SetParamter("P_AttDef_6", param.AttDef(UnitParam.ATTRIBUTE.YELLOW).ToString(), ColorType.Blue);	//属性耐性6
                    SetParamter("P_AttDef_7", param.AttDef(UnitParam.ATTRIBUTE.BLACK).ToString(), ColorType.Blue);//属性耐性7
                    SetParamter("P_Baddef_1", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_1).ToString(), ColorType.Blue);//状態異常耐性1
                    SetParamter("P_Baddef_2", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_2).ToString(), ColorType.Blue);//状態異常耐性2
                    SetParamter("P_Baddef_3", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_3).ToString(), ColorType.Blue);//状態異常耐性3
                    SetParamter("P_Baddef_4", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_4).ToString(), ColorType.Blue);//状態異常耐性4
                    SetParamter("P_Baddef_5", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_5).ToString(), ColorType.Blue);//状態異常耐性5
                    SetParamter("P_Baddef_6", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_6).ToString(), ColorType.Blue);//状態異常耐性6
                    SetParamter("P_Baddef_7", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_7).ToString(), ColorType.Blue);//状態異常耐性7
                    SetParamter("P_Baddef_8", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_8).ToString(), ColorType.Blue);//状態異常耐性8
                    SetParamter("P_Baddef_9", param.BadDef(AddEffectData.TYPE.CHANGE_BADDEF_9).ToString(), ColorType.Blue);//状態異常耐性9

                }
                // Walks every AddEffectData.TYPE value and adds a green row only for types the
                // buff manager reports. The number of green rows therefore changes with the unit's
                // current buffs.
                foreach (AddEffectData.TYPE type in Enum.GetValues(typeof(AddEffectData.TYPE)))
                {
                    bool check = _unit.buffManager_.HasBuff(type);
                    if (check)
                    {
                        // string.Empty + value turns the returned value into text, and "B_" + type
                        // gives B_ followed by the enum member name.
                        SetParamter("B_"+type, string.Empty + _unit.buffManager_.GetValue(type), ColorType.Green);
                    }
                }
                // Red rows reuse the ParamType names as their labels, so a name such as HP appears
                // again later in orange; only the colour tells the two rows apart.
                SetParamter(ParamType.HP.ToString(), _unit.status_.GetTitleBaseParameter(CmpCharacterStatus.StatusType.HP).ToString(), ColorType.Red);	//ヒットポイント
                SetParamter(ParamType.Attac.ToString(), _unit.status_.GetTitleBaseParameter(CmpCharacterStatus.StatusType.ATC).ToString(), ColorType.Red);			//攻撃力
                SetParamter(ParamType.Defence.ToString(), _unit.status_.GetTitleBaseParameter(CmpCharacterStatus.StatusType.DEF).ToString(), ColorType.Red);		//防御力
                SetParamter(ParamType.Intelligence.ToString(), _unit.status_.GetTitleBaseParameter(CmpCharacterStatus.StatusType.INT).ToString(), ColorType.Red);			//知性
                SetParamter(ParamType.Hitrate.ToString(), _unit.status_.GetTitleBaseParameter(CmpCharacterStatus.StatusType.HIT).ToString(), ColorType.Red);		//命中率
                SetParamter(ParamType.Evasion.ToString(), _unit.status_.GetTitleBaseParameter(CmpCharacterStatus.StatusType.EVA).ToString(), ColorType.Red);		//回避率

                // Attribute and bad-status rows pass ATT_DEF or BAD_DEF together with the specific
                // attribute or effect type, in the same order as the fixed labels.
                SetParamter(ParamType.AttDeff_1.ToString(), _unit.status_.GetTitleAttDefParameter(CmpCharacterStatus.StatusType.ATT_DEF,UnitParam.ATTRIBUTE.RED).ToString(), ColorType.Red);	//属性耐性1
                SetParamter(ParamType.AttDeff_2.ToString(), _unit.status_.GetTitleAttDefParameter(CmpCharacterStatus.StatusType.ATT_DEF, UnitParam.ATTRIBUTE.GREEN).ToString(), ColorType.Red);	//属性耐性2
                SetParamter(ParamType.AttDeff_3.ToString(), _unit.status_.GetTitleAttDefParameter(CmpCharacterStatus.StatusType.ATT_DEF, UnitParam.ATTRIBUTE.BLUE).ToString(), ColorType.Red);//属性耐性3
                SetParamter(ParamType.AttDeff_4.ToString(), _unit.status_.GetTitleAttDefParameter(CmpCharacterStatus.StatusType.ATT_DEF, UnitParam.ATTRIBUTE.ORANGE).ToString(), ColorType.Red);//属性耐性4
                SetParamter(ParamType.AttDeff_5.ToString(), _unit.status_.GetTitleAttDefParameter(CmpCharacterStatus.StatusType.ATT_DEF, UnitParam.ATTRIBUTE.PURPLE).ToString(), ColorType.Red);//属性耐性5
                SetParamter(ParamType.AttDeff_6.ToString(), _unit.status_.GetTitleAttDefParameter(CmpCharacterStatus.StatusType.ATT_DEF, UnitParam.ATTRIBUTE.YELLOW).ToString(), ColorType.Red);	//属性耐性6
                SetParamter(ParamType.AttDeff_7.ToString(), _unit.status_.GetTitleAttDefParameter(CmpCharacterStatus.StatusType.ATT_DEF, UnitParam.ATTRIBUTE.BLACK).ToString(), ColorType.Red);//属性耐性7
                SetParamter(ParamType.Baddef_1.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_POISON).ToString(), ColorType.Red);//状態異常耐性1
                SetParamter(ParamType.Baddef_2.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_SLEEP).ToString(), ColorType.Red);//状態異常耐性2
                SetParamter(ParamType.Baddef_3.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_PARALYSIS).ToString(), ColorType.Red);//状態異常耐性3
                SetParamter(ParamType.Baddef_4.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_SWOON).ToString(), ColorType.Red);//状態異常耐性4
                SetParamter(ParamType.Baddef_5.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_CONFUSION).ToString(), ColorType.Red);//状態異常耐性5
                SetParamter(ParamType.Baddef_6.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_SILENCE).ToString(), ColorType.Red);//状態異常耐性6
                SetParamter(ParamType.Baddef_7.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_SEALED).ToString(), ColorType.Red);//状態異常耐性7
                SetParamter(ParamType.Baddef_8.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD_RESTRAINT).ToString(), ColorType.Red);//状態異常耐性8
                SetParamter(ParamType.Baddef_9.ToString(), _unit.status_.GetTitleBadDefParameter(CmpCharacterStatus.StatusType.BAD_DEF, AddEffectData.TYPE.BAD2_RESILIENCE).ToString(), ColorType.Red);//状態異常耐性9

                // Orange rows (ColorType.Other) show what the status getters return. GetDeffence
                // and GetIntelligence are called with the argument 1.
                SetParamter(ParamType.HP.ToString(), _unit.status_.GetHitPoint().ToString(), ColorType.Other);  //ヒットポイント
                SetParamter(ParamType.Attac.ToString(), _unit.status_.GetAttack().ToString(), ColorType.Other);        //攻撃力
                SetParamter(ParamType.Defence.ToString(), _unit.status_.GetDeffence(1).ToString(), ColorType.Other);     //防御力
                SetParamter(ParamType.Intelligence.ToString(), _unit.status_.GetIntelligence(1).ToString(), ColorType.Other);   //知性
                SetParamter(ParamType.Hitrate.ToString(), _unit.status_.GetHitRate().ToString(), ColorType.Other);     //命中率
                SetParamter(ParamType.Evasion.ToString(), _unit.status_.GetEvasion().ToString(), ColorType.Other);     //回避率
                
                SetParamter(ParamType.ActionSpeed.ToString(), _unit.status_.GetActionSpeed().ToString(), ColorType.Other);      //行動速度
                SetParamter(ParamType.MoveSpeed.ToString(), _unit.status_.GetMoveSpeed().ToString(), ColorType.Other);      //移動速度

                SetParamter(ParamType.AttDeff_1.ToString(), _unit.status_.GetAttributeDeffence(UnitParam.ATTRIBUTE.RED).ToString(), ColorType.Other); //属性耐性1
                SetParamter(ParamType.AttDeff_2.ToString(), _unit.status_.GetAttributeDeffence(UnitParam.ATTRIBUTE.GREEN).ToString(), ColorType.Other);    //属性耐性2
                SetParamter(ParamType.AttDeff_3.ToString(), _unit.status_.GetAttributeDeffence(UnitParam.ATTRIBUTE.BLUE).ToString(), ColorType.Other);    //属性耐性3
                SetParamter(ParamType.AttDeff_4.ToString(), _unit.status_.GetAttributeDeffence(UnitParam.ATTRIBUTE.ORANGE).ToString(), ColorType.Other);    //属性耐性4
                SetParamter(ParamType.AttDeff_5.ToString(), _unit.status_.GetAttributeDeffence(UnitParam.ATTRIBUTE.PURPLE).ToString(), ColorType.Other);    //属性耐性5
                SetParamter(ParamType.AttDeff_6.ToString(), _unit.status_.GetAttributeDeffence(UnitParam.ATTRIBUTE.YELLOW).ToString(), ColorType.Other);    //属性耐性6
                SetParamter(ParamType.AttDeff_7.ToString(), _unit.status_.GetAttributeDeffence(UnitParam.ATTRIBUTE.BLACK).ToString(), ColorType.Other);    //属性耐性7
                SetParamter(ParamType.Baddef_1.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_POISON).ToString(), ColorType.Other);      //状態異常耐性1
                SetParamter(ParamType.Baddef_2.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_SLEEP).ToString(), ColorType.Other);      //状態異常耐性2
                SetParamter(ParamType.Baddef_3.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_PARALYSIS).ToString(), ColorType.Other);      //状態異常耐性3
                SetParamter(ParamType.Baddef_4.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_SWOON).ToString(), ColorType.Other);      //状態異常耐性4
                SetParamter(ParamType.Baddef_5.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_CONFUSION).ToString(), ColorType.Other);      //状態異常耐性5
                SetParamter(ParamType.Baddef_6.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_SILENCE).ToString(), ColorType.Other);      //状態異常耐性6
                SetParamter(ParamType.Baddef_7.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_SEALED).ToString(), ColorType.Other);      //状態異常耐性7
                SetParamter(ParamType.Baddef_8.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD_RESTRAINT).ToString(), ColorType.Other);      //状態異常耐性8
                SetParamter(ParamType.Baddef_9.ToString(), _unit.status_.GetBadStatusDeffence(AddEffectData.TYPE.BAD2_RESILIENCE).ToString(), ColorType.Other);      //状態異常耐性9
            }
        }
        // Waits one more frame after adding the clones before Reposition lays out the grid, so the
        // layout runs on a later frame than the one that created them.
        yield return 0;
        if (grid_ != null) grid_.Reposition();
    }

    //=============================================
    //! @brief		ラベルの設定
    //! @param		_type : 種類, _text : 表示内容
    //! @retval		None
    //=============================================
    private void SetLabel(ParamType _type, string _text)
    {
        // Types whose index is beyond the array, or whose slot is null, are skipped without error.
        // A shorter array therefore just shows fewer fixed labels.
        if (paramterLabelList_ != null)
        {
            int index = (int)_type;
            if (0 < paramterLabelList_.Length && index < paramterLabelList_.Length && paramterLabelList_[index] != null)
            {
                // Enum name, then the value: ParamType.HP with "120" gives "HP : 120".
                paramterLabelList_[index].text = string.Format("{0} : {1}", _type, _text);
            }
        }
    }
    /// <summary>
    /// Clones paramterLabelList_[0] under grid_ and records the clone in otherLabelList_. grid_,
    /// that first label and the list are used without null checks, so all three must exist.
    /// </summary>
    private void SetParamter(string _name,string _param,ColorType _colorType)
    {
        GameObject obj;
        obj=  NGUITools.AddChild(grid_.gameObject, paramterLabelList_[0].gameObject);
        // Names each clone Other_ plus the row name, for example Other_P_HP.
        obj.name = "Other_"+_name;
        UILabel _label = obj.GetComponent<UILabel>();
        // Starts as white, which ColorType.White keeps because it has no case below.
        string RGB = "ffffff";
        switch (_colorType)
        {
            case ColorType.Red:
                RGB = "ee0000";
                    break;
            case ColorType.Green:
                    RGB = "00ee00";
                    break;
            case ColorType.Blue:
                    RGB = "0000ee";
                    break;
            case ColorType.Other:
                    RGB = "ff9900";
                    break;
       }
        // NGUI colour markup: [rrggbb] starts the colour and [-] ends it, so only the value is
        // tinted. For example, "P_HP : [0000ee]10[-]" shows 10 in blue after the plain name.
        _label.text = string.Format("{0} : [{1}]{2}[-]", _name,RGB, _param);
        // These fixed depth, width, height and font size values replace whatever the template
        // label had, so every clone has the same size.
        _label.depth = 1100;
        _label.width = 380;
        _label.height = 32;
        _label.fontSize = 32;
        otherLabelList_.Add(_label);
    }
    //=============================================
    //! @brief		アクティブ非アクティブの切り替え
    //! @param		_visible : アクティブにするか
    //! @retval		None
    //=============================================
    private void SetVisible(bool _visible)
    {
        // Toggles frameObject_, and a missing frame is ignored. SetUnit is the only caller and
        // always passes true.
        if (frameObject_ != null) frameObject_.SetActive(_visible);
    }
}
