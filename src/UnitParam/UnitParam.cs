/*
 * Declares the enums for affinity, attribute, enemy action, role and size, gender, species, rarity
 * and unit type. Their explicit numeric values matter because these enums are converted from the
 * integers stored in master data.
 */
namespace UnitParam
{
	/// <summary>
	/// 相性
	/// </summary>
	public enum ADVANTAGE : int
	{
		GOOD = 0,
		NORMAL = 1,
		BAD = 2,
	}

	/// <summary>
	/// 属性
	/// </summary>
	public enum ATTRIBUTE : int
	{
		NONE = 0,
		RED = 1,
		GREEN = 2,
		BLUE = 3,
		ORANGE = 4,
		PURPLE = 5,
		YELLOW = 6,
		BLACK = 7,
		/// <summary>
		/// The value 8 is skipped, so ALL is 9.
		/// </summary>
		ALL = 9,
	}

	public enum ENEMY_ACTION : int
	{
		ATTACK = 0,
		CURE = 1,
		OBSTRUCT = 2,
		SUPPORT = 3,
		SPECIAL = 4,
	}

	public enum ENEMY_ROLE : int
	{
		DEFAULT = 0,
		BOSS = 1,
	}

	public enum ENEMY_SIZE : int
	{
		/// <summary>
		/// Sizes start at 1, so 0 is not a named value.
		/// </summary>
		S = 1,
		L = 2,
	}

	public enum GENDER : int
	{
		UNKNOWN = 0,
		MALE = 1,
		FEMALE = 2,
	}

	public enum SPECIES : int
	{
		HUMAN = 1,
		DEMIHUMAN = 2,
		BEAST = 3,
		WILDCARD = 9,
	}

	/// <summary>
	/// レアリティ
	/// </summary>
	public enum UNIT_RARITY : int
	{
		N = 0,
		N_PLUS = 1,
		R = 2,
		R_PLUS = 3,
		SR = 4,
		SSR = 5,
		LE = 6,
	}

	public enum UNIT_TYPE : int
	{
		HEAVY = 0,
		LIGHT = 1,
		LONGRANGE = 2,
		MAGIC = 3,
		SUPPORT = 4,
		MEDICAL = 5,
	}
}
