/// <summary>
/// Holds ability master data: common fields such as id, name, MP cost and interval, plus an
/// optional Active or Passive part carrying the effect type, up to two effect values and, for
/// passives, trigger and target settings.
/// </summary>
public class MasterAbilityData
{
	//===========================================================================
	//
	//	メンバ変数
	//
	//===========================================================================
	#region メンバ変数
	// master
	public MasterAbility.Active active_ = null;
	/// <summary>
	/// Both parts start null; nothing in this class sets either one.
	/// </summary>
	public MasterAbility.Passive passive_ = null;
	public long id_ { get; set; }
	public string name_{ get; set; }
	public string ruby_{ get; set; }
	public string description_{ get; set; }
	public string detailDescription_{ get; set; }
	public int ability_type_{ get; set; }
	public int mp_cost_{ get; set; }
	public float interval_{ get; set; }
	public int effect_image_no_{ get; set; }
	public int effect_sound_no_{ get; set; }
	#endregion
	
	public MasterAbilityData()
	{}
	public MasterAbilityData(JsonData _json)
	{}
}

namespace MasterAbility
{
	//===========================================================================
	//
	//	アクティブアビリティ
	//
	//===========================================================================
	#region アクティブアビリティ

	public class Active
	{
		/// <summary>
		/// Plain settable properties. Active adds a range, an attribute id and effect_seccond_ to
		/// the effect type and values it shares with Passive.
		/// </summary>
		public int attack_range_{ get; set; }
		public AbilityParam.ABILITY_TYPE effect_type_{ get; set; }
		public float effect_value1_{ get; set; }
		public float effect_value2_{ get; set; }
		public int attack_attribute_id_{ get; set; }
		public float effect_seccond_{ get; set; }
		public Active(){}
	}
	
	#endregion
	
	//===========================================================================
	//
	//	パッシブアビリティ
	//
	//===========================================================================
	#region パッシブアビリティ
	
	public class Passive
	{
		/// <summary>
		/// These integer codes say when a passive fires and what it targets; their values are not
		/// interpreted here.
		/// </summary>
		public int trigger_{ get; set; }
		public int trigger_detail_{ get; set; }
		public int effect_target_{ get; set; }
		public int effect_target_detail_{ get; set; }
		public AbilityParam.ABILITY_TYPE effect_type_{ get; set; }
		public float effect_value1_{ get; set; }
		public float effect_value2_{ get; set; }
		public Passive(){}
	}
	
	#endregion	
}
