namespace API
{
	public partial class PresentData
	{
		/// <summary>
		/// プレゼントの入手元 (fromType_ の値)
		/// </summary>
		public static class FromType
		{
			public const int GACHA				= 1;	///< ガチャ
			public const int MISSION			= 2;	///< ミッション報酬
			public const int HUNT				= 3;	///< 狩りのドロップ
			public const int SINRYAKU			= 4;	///< 大戦の強敵討伐
			public const int LOGIN				= 5;	///< ログインボーナス
			public const int SERIAL_CODE		= 6;	///< シリアルコード
			public const int ARENA				= 7;	///< 狩りの報酬
			public const int MIX				= 8;	///< ユニット配合
			public const int GUERRILLA			= 9;	///< 大戦のフェーズランキング
			public const int GUERRILLA_RANK		= 10;	///< 大戦の総合ランキング
			public const int GUERRILLA_TOTAL	= 11;	///< 大戦の勝ち点到達
		}
	}
}
