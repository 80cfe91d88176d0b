/// <summary>
/// ユニット強化に使う素材の種類 (unit/powerup の type)
/// </summary>
public enum PowerUpType
{
	/// <summary>
	/// Values are the type codes of unit/powerup. Numbering starts at 1.
	/// </summary>
	Unit = 1,		///< ユニット
	Material = 2,	///< 素材
	Fitment = 3,	///< 装備
}
