/*
 * Holds one set of passive stat modifiers. The scalar fields and attDef_ are multipliers starting
 * at 1, and baddef_ holds bad-status defence values starting at 0. The lookups read attDef_ by
 * attribute and baddef_ by effect type.
 */
using UnityEngine;

[System.Serializable]
public class PassiveParameter
{
	public float hitPoint_;
	public float actionPoint_;
	public float mpPoint_;
	public float mpRecovery_;
	
	public float attack_;
	public float deffence_;
	public float intelligence_;
	
	public float hitrate_;
	public float evasion_;
	public float actionSpeed_;
	public float moveSpeed_;
	public float coolTime_;

	/// <summary>
	/// Seven attribute slots, in the order AttDef reads them: RED, GREEN, BLUE, ORANGE, PURPLE,
	/// YELLOW, BLACK.
	/// </summary>
	public float[] attDef_ = new float[]{ 1f, 1f, 1f, 1f, 1f, 1f, 1f };
	public float[] baddef_ = new float[9];


	/// <summary>
	/// コンストラクタ代わり
	/// </summary>
	public PassiveParameter()
	{
		hitPoint_ = 1f;
		actionPoint_ = 1f;
		mpPoint_ = 1f;
		mpRecovery_ = 1f;
		
		attack_ = 1f;
		deffence_ = 1f;
		intelligence_ = 1f;
		
		hitrate_ = 1f;
		evasion_ = 1f;
		actionSpeed_ = 1f;
		moveSpeed_ = 1f;
		coolTime_ = 1f;
	}

	public void Destroy()
	{
		// After Destroy both arrays are null, so AttDef, BadDef and BadDef2 must not be called on
		// this instance again.
		attDef_ = null;
		baddef_ = null;
	}

	/// <summary>
	/// 属性ATT/DEF取得
	/// </summary>
	public float AttDef(UnitParam.ATTRIBUTE _type)
	{
		// Attributes other than the seven listed return the neutral 1.0.
		float value = 1.0f;
		
		switch(_type)
		{
		case UnitParam.ATTRIBUTE.RED:			value = attDef_[0];			break;
		case UnitParam.ATTRIBUTE.GREEN:			value = attDef_[1];			break;
		case UnitParam.ATTRIBUTE.BLUE:			value = attDef_[2];			break;
		case UnitParam.ATTRIBUTE.ORANGE:		value = attDef_[3];			break;
		case UnitParam.ATTRIBUTE.PURPLE:		value = attDef_[4];			break;
		case UnitParam.ATTRIBUTE.YELLOW:		value = attDef_[5];			break;
		case UnitParam.ATTRIBUTE.BLACK:			value = attDef_[6];			break;
		}

		return value;
	}

	/// <summary>
	/// BAD DEF取得
	/// </summary>
	public float BadDef(AddEffectData.TYPE _type)
	{
		return baddef_[CmpPassiveManager.GetBADStatusIndex(_type)];
	}
	public float BadDef2(AddEffectData.TYPE _type)
	{
		return baddef_[CmpPassiveManager.GetBADStatusIndex2(_type)];
	}
}
