namespace App
{
	/// <summary>
	/// アプリ全体で参照する値
	/// </summary>
	public static class Global
	{
		#region Stamina

		/// <summary>
		/// スタミナ全回復までの秒数 (スタミナを受け取った時刻から)
		/// </summary>
		public static int TimeStamina
		{
			// Read from UserDataManager on each access; nothing is cached here.
			get { return Singleton<UserDataManager>.instance.TimeStamina; }
		}

		#endregion
	}
}
