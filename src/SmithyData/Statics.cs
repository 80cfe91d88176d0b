/*
 * Holds shared smithy text and lookup code: display strings and format templates, enums for filter
 * and sort labels, and id-to-name lookups for equipment type and rarity. SortEquip supplies
 * IComparer classes that order AllInOneFitmentData by one master stat. Each comparer returns the
 * first item's value minus the second's, so sorting with it is ascending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SmithyData
{
	/// <summary>
	/// Statics クラス
	/// </summary>
	public class Statics
	{
		public static readonly string EQUIP_NAME_UNKNOWN = "？？？";
		
		/// <summary>
		/// This is a color tag in label markup, placed before text that should take that color.
		/// </summary>
		public static readonly string COLOR_TEXT = "[EFAE7CFF]";				// テキストカラー
		public static readonly string NECESSARY_MATERIAL_NAME = "・{0}";		// 素材
		/// <summary>
		/// The "×" and "/" are wrapped in COLOR_TEXT and each is closed with "[-]", so only those
		/// signs take the tag color and the two numbers keep the label's own color.
		/// </summary>
		public static readonly string NECESSARY_MATERIAL_VALUE_ORANGE = COLOR_TEXT + "×[-]{0}" + COLOR_TEXT + "/[-]{1}";			// 数
		
		/// <summary>
		/// {0} is the chosen count and {1} the owned volume when used by the material cell. For
		/// example, 3 and 10 give "×3/10".
		/// </summary>
		public static readonly string NECESSARY_MATERIAL_VALUE = "×{0}/{1}";		// 数
	
		// Statics.SwitchType と対応, 押したほうの反応を取得する。
		public enum LABEL_SWITCH
		{
			// Type
			switch_type_sord,
			/// <summary>
			/// Members take implicit values from 0, so the eight type switches are 0–7, the eight
			/// attributes 8–15 and the seven rarities 16–22. Inserting a member shifts every later
			/// value.
			/// </summary>
			switch_type_blunt,
			switch_type_lance,
			switch_type_ax,
			switch_type_longrange,
			switch_type_wand,
			switch_type_shield,
			switch_type_armor,
			
			// Attribute
			switch_att_none,
			switch_att_red,
			switch_att_blue,
			switch_att_green,
			switch_att_purple,
			switch_att_orange,
			switch_att_yellow,
			switch_att_black,
			
			// Rare
			switch_rare_n,
			switch_rare_np,
			switch_rare_r,
			switch_rare_rp,
			switch_rare_sr,
			switch_rare_ssr,
			switch_rare_le,

		};
	
		// Statics.SortTarget と対応, 押したほうの反応を取得する。
		public enum LABEL_SORT_TARGET
		{
			/// <summary>
			/// The implicit values run from target_rare = 0 to target_hit = 8.
			/// </summary>
			target_rare,
			target_kana,
			target_type,
			target_hp,
			target_atk,
			target_def,
			target_int,
			target_eva,
			target_hit,
		};
	
		// Statics.SortOrder と対応, 押したほうの反応を取得する。
		public enum LABEL_SORT
		{
			/// <summary>
			/// sort_up is 0 and sort_down is 1.
			/// </summary>
			sort_up,
			sort_down,
		};
		
		// 獲得GOLD
		public static readonly string GET_GOLD_SELL_EQUIP_BASE_TEXT = "装備を売却し{0}ゴルド\n入手しました。";
		
		// 獲得GOLD
		public static readonly string GET_GOLD_SELL_MATERIAL_BASE_TEXT = "素材を売却し{0}ゴルド\n入手しました。";
		
		// 食糧変換	獲得
		public static readonly string GET_FOOD_BASE_TEXT = "素材を食糧{0}個にしました。";
		
		/// <summary>
		/// Ids 1 to 8 map to the eight type names. Any other id, including 0, returns an empty
		/// string.
		/// </summary>
		public static string GetEquipTypeName(int _typeId)
		{
			switch (_typeId)
			{
			case 1:
				return "剣";
			case 2:
				return "鈍器";
			case 3:
				return "槍";
			case 4:
				return "斧";
			case 5:
				return "遠距離";
			case 6:
				return "杖";

			case 7:
				return "盾";

			case 8:
				return "鎧";

			}
			return string.Empty;
		}
		
		/// <summary>
		/// Ranks 0 to 6 map to the seven rarity names. Values outside that range return an empty
		/// string.
		/// </summary>
		public static string GetEquipRarityName(int _rank)
		{
			switch (_rank)
			{
			case 0:
				return "粗悪級";
			case 1:
				return "通常級";
			case 2:
				return "希少級";
			case 3:
				return "固有級";
			case 4:
				return "遺物級";
			case 5:
				return "伝説級";
			case 6:
				return "幻想級";
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// 装備ソート
	/// </summary>
	public class SortEquip
	{
		// 攻撃力
		public class Sort_Atk : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				// A negative result places t1 first. For example, atk 30 against 50 gives -20, so
				// the weaker item sorts earlier, and equal values give 0.
				return t1.master_.atk_ - t2.master_.atk_;
			}
		}

		// 防御力
		public class Sort_Def : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				return t1.master_.def_ - t2.master_.def_;
			}
		}

		// HP
		public class Sort_HP : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				return t1.master_.hp_ - t2.master_.hp_;
			}
		}

		// 知力
		public class Sort_Int : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				return t1.master_.int_ - t2.master_.int_;
			}
		}

		// 回避
		public class Sort_Eva : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				return t1.master_.eva_ - t2.master_.eva_;
			}
		}

		// 命中
		public class Sort_Hit : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				return t1.master_.hit_ - t2.master_.hit_;
			}
		}

		// レア度
		public class Sort_Rarity : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				return t1.master_.rank_ - t2.master_.rank_;
			}
		}

		// 種類
		public class Sort_Type : IComparer<AllInOneFitmentData>
		{
			public int Compare(AllInOneFitmentData t1, AllInOneFitmentData t2)
			{
				// The comparison uses the type's id_, so the order follows the numeric type id and
				// not the type name.
				return t1.master_.type_.id_ - t2.master_.type_.id_;
			}
		}
	}
}
