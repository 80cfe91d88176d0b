namespace Battle
{
	/// <summary>
	/// 範囲テーブル
	/// 範囲は対象マスからの相対座標 [x,y] のリスト
	/// </summary>
	public static class RangeTable
	{
		/// <summary>
		/// プレイヤーアビリティの効果範囲 (AbilityParam.ABILITY_RANGE の値で引く)
		/// </summary>
		public static readonly int[][][] Ability = new int[][][]
		{
			// ALL : 全体 (対象マスのみを持ち、全体への効果は効果の種類で扱う)
			new int[][] { new int[] { 0, 0 } },
			// POINT : 単体
			new int[][] { new int[] { 0, 0 } },
			// HEIGHT3 : 縦3マス
			new int[][] { new int[] { 0, -1 }, new int[] { 0, 0 }, new int[] { 0, 1 } },
			// WIDTH3 : 横3マス
			new int[][] { new int[] { -1, 0 }, new int[] { 0, 0 }, new int[] { 1, 0 } },
			// CROSS : 十字
			new int[][] { new int[] { 0, -1 }, new int[] { -1, 0 }, new int[] { 0, 0 }, new int[] { 1, 0 }, new int[] { 0, 1 } },
			// SELF : 使用者自身
			new int[][] { new int[] { 0, 0 } },
		};
	}
}
