/*
 * Defines the integer-backed enums that classify abilities: category, effect range for player and
 * enemy use, unlock status, effect type, and a three-member id/category/target enum. Every member
 * carries an explicit value. Renaming a member keeps its number, but renumbering changes what any
 * stored integer means.
 */
namespace AbilityParam
{
	/// <summary>
	/// 能力カテゴリ
	/// </summary>
	public enum ABILITY_CATEGORY : int
	{
		PASSIVE = 0,
		ATTACK = 1,
		SUPPORT = 2,
		OBSTRUCT = 3,
		HEAL = 4,
		SPECIAL = 5,
	}

	/// <summary>
	/// 能力の効果範囲
	/// </summary>
	public enum ABILITY_RANGE : int
	{
		ALL = 0,
		POINT = 1,
		HEIGHT3 = 2,
		WIDTH3 = 3,
		CROSS = 4,
		SELF = 5,		///< 使用者自身(対象指定なし)
	}

	public enum ABILITY_RIFLE_RANGE : int
	{
		CROSS = 0,
		AREA2 = 1,
		FRONT3 = 2,
		HORIZONTAL = 3,
		CROSSING = 4,
		MYSELF = 5,
		AREA3 = 6,
		CROSS2 = 7,
		CROSS3 = 8,
	}

	public enum ABILITY_RIFLE_RANGE_ENEMY : int
	{
		CROSS = 0,
		AREA2 = 1,
		AREA3 = 2,
		LARGE = 3,
		LARGE2 = 4,
		CROSS2 = 5,
		CROSS3 = 6,
		MYSELF = 7,
		AREA_HORIZONTAL = 8,
		LARGE_AREA_HORIZONTAL = 9,
	}

	/// <summary>
	/// 能力の状態
	/// </summary>
	public enum ABILITY_STATUS : int
	{
		CLOSED = 0,
		OPEN = 1,
		USED = 2,
	}

	/// <summary>
	/// 能力タイプ
	/// </summary>
	public enum ABILITY_TYPE : int
	{
		/// <summary>
		/// ABILITY_TYPE starts at 1, so a default int 0 cast to it matches no named member.
		/// </summary>
		ATTACK = 1,
		HEAL_HP = 2,
		HEAL_HP_PERCENTAGE = 3,
		HEAL_MP = 4,
		SUPPORT = 5,
		OBSTRUCT = 6,
		MAP_ZOOMOUT = 7,
		ATTACK_DRAIN = 8,
		HEAL_HP_USER = 9,
		SUPPORT_USER = 10,
		SUPPORT_PARTY_NOT_USER = 11,
		HP_ATTACK = 12,
		DEFENSE_IGNORED_ATTACK = 13,
		GAMBLEDICE = 14,
		AREA_SCROLL = 15,
		INSTALLATION = 16,
		CRITICAL_HIT = 17,
		CRITICAL_ADD = 18,
		CRITICAL_EQUIP_IGNORED = 19,
		ATTACK_EQUIP_IGNORED = 20,
		CRITICAL_DEFFENSE_IGNORED = 21,
		ATTACK_ADD_DAMAGE = 22,
	}

	public enum ABILITY_TYPE_Param : int
	{
		id = 0,
		category = 1,
		target = 2,
	}
}
