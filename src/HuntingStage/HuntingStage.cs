/*
 * Declares stage enums: bonus kind, drop field order, friend or mercenary type, stage type and
 * stage status.
 */
namespace HuntingStage
{
	/// <summary>
	/// ステージボーナス
	/// </summary>
	public enum BONUS_TYPE : int
	{
		None = 0,
		Drop1_5 = 1,
		Gold1_5 = 2,
		Stamina0_5 = 3,
	}

	public enum DropParam : int
	{
		drop_id_ = 0,
		type = 1,
		id = 2,
		area_id_ = 3,
	}

	public enum MercenaryType : int
	{
		Friend = 0,
		Mercenary = 1,
		/// <summary>
		/// FRIEND and OTHER alias Friend and Mercenary, so each value has two names that compare
		/// equal.
		/// </summary>
		FRIEND = Friend,		///< フレンド
		OTHER = Mercenary,		///< フレンド以外(傭兵)
	}

	/// <summary>
	/// ステージ種別
	/// </summary>
	public enum STAGE_TYPE : int
	{
		None = 0,
		Story = 1,
		Limited = 2,
		Weekly = 3,
		Dungeon = 4,
	}

	/// <summary>
	/// ステージの状態
	/// </summary>
	public enum STATUS : int
	{
		None = 0,
		Open = 1,
		Play = 2,
		Clear = 3,
		Complete = 4,
	}
}
