/// <summary>
/// マテリアルパワーに変換するアイテムの種類 (ability/mpower/convert の type)
/// </summary>
public enum MaterialPowerItemType
{
	/// <summary>
	/// Values are the type codes of ability/mpower/convert, so renumbering changes what is sent.
	/// </summary>
	Ability = 1,	///< アビリティ素材 (装備)
	Material = 2,	///< アビリティアイテム (素材)
}
