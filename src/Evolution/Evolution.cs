/*
 * Enumerates five evolution states, Current through Close, numbered 0 to 4.
 */
namespace Evolution
{
	/// <summary>
	/// 進化の状態
	/// </summary>
	public enum EvolutionType : int
	{
		Current = 0,
		Versed = 1,
		Possible = 2,
		NotOpen = 3,
		Close = 4,
	}
}
