/// <summary>
/// 画面共通の定義
/// </summary>
public static class Def
{
	/// <summary>
	/// 狩りのパーティ編成での位置 (HitCheck の戻り値)
	/// </summary>
	public enum HUNTING_LIST
	{
		/// <summary>
		/// Values below this are formation slots, so it must stay one past the last slot.
		/// </summary>
		FORMATION_POINT = 9,	///< 所持ユニット欄 (0～8 は編成枠)
	}

	/// <summary>
	/// アビリティ合成の素材種別 (MasterPartyAbilityData.material_type_ の値)
	/// </summary>
	public static class COMBINE_MATERIAL_TYPE
	{
		public const int NONE = 0;	///< 合成素材なし
	}
}
