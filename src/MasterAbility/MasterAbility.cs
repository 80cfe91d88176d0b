/*
 * PASSIVE_STATUS_TYPE numbers target stats 0 to 15, with seven ATTACK_DEF slots at 8 to 14 and MP
 * last at 15.
 */
namespace MasterAbility
{
	/// <summary>
	/// パッシブ能力の対象ステータス
	/// </summary>
	public enum PASSIVE_STATUS_TYPE : int
	{
		HP = 0,
		ATTACK = 1,
		DEFFENCE = 2,
		INTELLIGENCE = 3,
		HIT_RATE = 4,
		EVASION = 5,
		ATB = 6,
		SPEED = 7,
		ATTACK_DEF1 = 8,
		ATTACK_DEF2 = 9,
		ATTACK_DEF3 = 10,
		ATTACK_DEF4 = 11,
		ATTACK_DEF5 = 12,
		ATTACK_DEF6 = 13,
		ATTACK_DEF7 = 14,
		MP = 15,
	}
}
