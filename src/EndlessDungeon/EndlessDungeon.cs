/*
 * GroupRank counts up from rank_f 0 to boss 8, while MasterGroupRank runs the other way, so each
 * master value equals 9 minus the same-named GroupRank.
 */
namespace EndlessDungeon
{
	public enum GroupRank : int
	{
		rank_f = 0,
		rank_e = 1,
		rank_d = 2,
		rank_c = 3,
		rank_b = 4,
		rank_a = 5,
		rank_s = 6,
		unique = 7,
		boss = 8,
	}

	/// <summary>
	/// マスター上のグループランク
	/// </summary>
	public enum MasterGroupRank : int
	{
		boss = 1,
		unique = 2,
		rank_s = 3,
		rank_a = 4,
		rank_b = 5,
		rank_c = 6,
		rank_d = 7,
		rank_e = 8,
		rank_f = 9,
	}
}
