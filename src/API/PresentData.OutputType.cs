namespace API
{
	public partial class PresentData
	{
		/// <summary>
		/// プレゼントの受け取り方 (outputType_ の値)
		/// </summary>
		public static class OutputType
		{
			public const int NOT_OUTPUT	= 0;	///< 未受取
			public const int SCRAP		= 2;	///< 解体した (1 は受取)
			public const int EAT		= 3;	///< 食べた
		}
	}
}
