/*
 * Maps sound enums to asset name strings by using each enum value's ordinal as an index into a
 * parallel array. Gacha sounds are picked by unit rarity through a switch instead.
 */
using UnityEngine;

public class SoundResource
{
	/// <summary>
	/// BGM_LIST has one entry per member, in the same order.
	/// </summary>
	public enum BGM_TYPE
	{
		BGM_ALL,				//全て
		BGM_AREA,				//エリア
		BGM_HUNT,				//合戦
		BGM_HUNT_BOSS,			//合戦BOSS戦
		BGM_HUNT_EVENT,			//合戦EVENT
		BGM_HUNT_EVENT_BOSS,	//合戦EVENT_BOSS戦
		BGM_WAR,				//戦いの儀

	}

	/// <summary>
	/// Order must match SE_COMMON, since CommonSE indexes that array by ordinal.
	/// </summary>
	public enum SE_COMMON_TYPE
	{
		SUCCESS,
		FAILURE,
		BUTTON,
		CANCEL_CLOSE,
		WINDOW_OPEN,
		LV_UP1,
		GET_REWARD,
		LV_UP2,
		TEXT,
		GET_RESOURCE,
		BASE_GRADE_UP,		//拠点が速度アップ
		SETUP,			//拠点の速度レベルアップ
		GRADE_UP,		//拠点のグレードアップ
		EXP_UP,			//拠点の経験値上昇
		UNIT_EAT,			//ガチャ前に何かを食べるような音
		SWIP,
		GATSHA_EXE,
		BUTTON_GO_HUNT,
	}

	public static readonly string SE_BUTTON_SELECT	        = "SE_BUTTON_SELECT";

	/// <summary>
	/// Member order must match SE_HUNT, since HuntSE indexes that array by ordinal. Inserting a
	/// member shifts every later sound.
	/// </summary>
	public enum SE_HUNT_TYPE
	{
		AREA_CLEAR,
		LOSE,
		MISS,
		CRETECAL,
		ENEMY_SUMMON,
		ABILITY_DRAG,
		UNIT_MOVE,
		ABILITY_SCROLL,
		WAVE_START,
		WAVE_CLEAR,
		UNIT_DEATH,
		DROP_BOX,
		COOLTIME_FIN,
		CHARGE,
    CHARGE_COMPLETE,
	}

	public static readonly string[] SE_HUNT			        = {"me001","me002","se019","se020","se023","se024","se025","se026","se027","se028","se029","se030","se031","se032","se033"};

	public enum SE_HUNT_RESULT_TYPE
    {
		GAMBLE_DICE,
    }

	public static readonly string[] SE_HUNT_RESULT 	        = {"se010"};

	/// <summary>
	/// Member order must match SE_WAR entry for entry. Some names appear more than once in that
	/// array, so different members can play the same sound.
	/// </summary>
	public enum SE_WAR_TYPE
	{
		WIN,
		LOSE,
		ROUND_START,
		ROUND_GO,
		COUNT_DOWN,
		UNIT_BACK,
		UNIT,
		UNIT2,
		UNIT_REMOVE,
		ADD_UNIT,
		UNIT_GRAB,
		UNIT_STOCK,
		ABILITY,
		HP_DAMAGE,
		COLOR_NORMAL,
		COLOR_COMPLETE,
		FEVER_COUNT_DOWN,
		FEVER_NOTICE

	}

	public static readonly string[] SE_WAR			        = { "me003","me004","se017","se033","se045","se029","se048","se051","se019","se025","se024","se025","se012","se035","se049","se050","se045","me006" };

	/// <summary>
	/// Member order must match SE_TERRITORY.
	/// </summary>
	public enum SE_TERRITORY_TYPE
	{
		SUPPRESSION_COMPLITE,
		POP,
		BOSS_POP,
		SUPPRESSION
	}

	public static readonly string[] SE_TERRITORY	        = {"me009","se005","se023","se029"};
	public static readonly string[] SE_GATSHA 			    = {"me005", "me006", "me007", "me008"}; //N, R, SR, LE
	public static readonly string[] BGM_LIST		        = {"bgm001","bgm002","bgm003","bgm004","bgm005","bgm006","bgm007"};
	public static readonly string[] SE_COMMON 			    = {"me009","me010","se001","se003","se004","se005","se006","se007","se008","se009","se011","se013","se014","se015","se016","se024","se042","se018"};

	public static string HuntSE( SE_HUNT_TYPE _type )
	{
		// Example: CHARGE has ordinal 13, so it returns SE_HUNT[13].
		return SE_HUNT[(int)_type];
	}

	public static string HuntResultSE( SE_HUNT_RESULT_TYPE _type )
	{
		return SE_HUNT_RESULT[(int)_type];
	}

	public static string WarSE( SE_WAR_TYPE _type )
	{
		// Example: COUNT_DOWN has ordinal 4, which gives SE_WAR[4]. A value cast from an
		// out-of-range int throws IndexOutOfRangeException.
		return SE_WAR[(int)_type];
	}
	
	public static string TerritorySE( SE_TERRITORY_TYPE _type )
	{
		return SE_TERRITORY[(int)_type];
	}

	public static string GatshaSE( UnitParam.UNIT_RARITY _rarity )
	{
		// Each plus rarity shares its base rarity's sound, SR and SSR share index 2, and any other
		// value falls back to index 0.
		switch (_rarity) {
		case UnitParam.UNIT_RARITY.N:			return SE_GATSHA[0];
		case UnitParam.UNIT_RARITY.N_PLUS:		return SE_GATSHA[0];
		case UnitParam.UNIT_RARITY.R:			return SE_GATSHA[1];
		case UnitParam.UNIT_RARITY.R_PLUS:		return SE_GATSHA[1];
		case UnitParam.UNIT_RARITY.SR:			return SE_GATSHA[2];
		case UnitParam.UNIT_RARITY.SSR:			return SE_GATSHA[2];
		case UnitParam.UNIT_RARITY.LE:			return SE_GATSHA[3];
		default:								return SE_GATSHA[0];
		}

	}

	public static string CommonSE( SE_COMMON_TYPE _type )
	{
		// Relies on SE_COMMON listing one entry per SE_COMMON_TYPE member, in declaration order.
		return SE_COMMON[(int)_type];
	}
}
