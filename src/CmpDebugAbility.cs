/*
 * Copies the values set in the Inspector into a new MasterPartyAbilityData through
 * CreateMasterAbilityData. It also attaches the type-info table entry for the chosen effect type.
 */
using UnityEngine;

public class CmpDebugAbility : MonoBehaviour
{
	[HideInInspector]
	public int ability_type_ = 1;

	public int id_;
	public string name_;
	public int mp_;
	public float interval_;

	public AbilityParam.ABILITY_TYPE effect_type_;
	public UnitParam.ATTRIBUTE attack_attribute_id_;
	public float effect_value1_;
	public float effect_seccond_;
	public AbilityParam.ABILITY_RANGE attack_range_;
	public string effectName_;
	public string iconName_;

	/// <summary>
	/// Unity上で設定したデータを本番用に作成する
	/// </summary>
	public MasterPartyAbilityData CreateMasterAbilityData()
	{
		MasterPartyAbilityData data = new MasterPartyAbilityData();
		data.id_ = id_;
		data.name_ = name_;
		data.mp_ = mp_;
		// The float interval is truncated toward zero, so an interval of 2.9 gives a ct_ of 2.
		data.ct_ = (int) interval_;
		data.range_ = attack_range_;
		data.type_ = effect_type_;
		data.attribute_ = attack_attribute_id_;
		data.power_ = effect_value1_;
		data.effect_img_ = effectName_;
		data.icon_img_ = iconName_;
		data.typeInfo_ = MasterPartyAbilityData.GetAbilityTypeTable()[data.type_];

		return data;
	}


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
