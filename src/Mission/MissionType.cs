/*
 * MissionType puts Wait at -1, below Normal at 0, then Daily, Weekly and Limited.
 */
namespace Mission
{
	/// <summary>
	/// ミッション種別
	/// </summary>
	public enum MissionType : int
	{
		Wait = -1,
		Normal = 0,
		Daily = 1,
		Weekly = 2,
		Limited = 3,
	}
}
