namespace HuntingStage
{
	public partial class SubMercenaryItem
	{
		/// <summary>
		/// 傭兵の種類 (type_ の値)
		/// </summary>
		public static class FriendType
		{
			/// <summary>
			/// フレンド (友情ユニット)
			/// </summary>
			public const MercenaryType FRIEND = MercenaryType.FRIEND;
		}
	}
}
