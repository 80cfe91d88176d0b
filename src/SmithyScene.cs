/// <summary>
/// 鍛冶屋画面の装備の絞り込み・並び順の見出し
/// (CmpUISortEquipWindow の sortSwitch_ / sortSort_ の添字。SmithyData.Statics の並びと対応)
/// </summary>
public static class SmithyScene
{
	/// <summary>
	/// 装備の絞り込み (sortSwitch_ の添字)
	/// </summary>
	public enum SORT_EQUIP
	{
		// 種類 (装備種別ID 1～8)
		sort_sword		= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_sord,
		/// <summary>
		/// Each member takes its value from the matching SmithyData.Statics.LABEL_SWITCH entry, so
		/// it indexes sortSwitch_ only as long as that enum keeps its values.
		/// </summary>
		sort_naginata	= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_blunt,
		sort_yari		= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_lance,
		sort_ono		= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_ax,
		sort_flail		= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_longrange,
		sort_bow		= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_wand,
		sort_kama		= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_shield,
		sort_bomb		= (int)SmithyData.Statics.LABEL_SWITCH.switch_type_armor,

		// 属性 (sort_attribute は属性なし)
		sort_attribute	= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_none,
		/// <summary>
		/// Colour members follow the same rule. Their numbers come entirely from LABEL_SWITCH, so
		/// changing that enum changes which switch each name addresses.
		/// </summary>
		sort_red		= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_red,
		sort_blue		= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_blue,
		sort_green		= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_green,
		sort_purple		= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_purple,
		sort_orange		= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_orange,
		sort_yellow		= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_yellow,
		sort_black		= (int)SmithyData.Statics.LABEL_SWITCH.switch_att_black,

		// 等級 (rank_ 0～6)
		sort_re_iron		= (int)SmithyData.Statics.LABEL_SWITCH.switch_rare_n,
		/// <summary>
		/// The grade members map one by one onto the switch_rare_* entries. Nothing here checks
		/// that those values are consecutive or distinct.
		/// </summary>
		sort_re_bronze		= (int)SmithyData.Statics.LABEL_SWITCH.switch_rare_np,
		sort_re_silver		= (int)SmithyData.Statics.LABEL_SWITCH.switch_rare_r,
		sort_re_gold		= (int)SmithyData.Statics.LABEL_SWITCH.switch_rare_rp,
		sort_re_mythril		= (int)SmithyData.Statics.LABEL_SWITCH.switch_rare_sr,
		sort_re_orichalcon	= (int)SmithyData.Statics.LABEL_SWITCH.switch_rare_ssr,
		sort_re_blank		= (int)SmithyData.Statics.LABEL_SWITCH.switch_rare_le,
	}

	/// <summary>
	/// 並び順 (sortSort_ の添字)
	/// </summary>
	public enum LABEL_SORT_SORT
	{
		/// <summary>
		/// up and down share their values with LABEL_SORT, so casting a value of either enum to the
		/// other gives the corresponding member.
		/// </summary>
		up		= (int)SmithyData.Statics.LABEL_SORT.sort_up,		///< 昇順
		down	= (int)SmithyData.Statics.LABEL_SORT.sort_down,		///< 降順
	}
}
