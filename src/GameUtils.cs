/// <summary>
/// ゲーム共通の値の取得
/// </summary>
public static class GameUtils
{
	#region Stamina

	/// <summary>
	/// スタミナ最大値
	/// </summary>
	public static int MaxStamina
	{
		// Both values are read from UserDataManager on every access; nothing is cached here.
		get { return Singleton<UserDataManager>.instance.MaxStamina; }
	}

	/// <summary>
	/// スタミナ全回復までの秒数 (スタミナを受け取った時刻から)
	/// </summary>
	public static int TimeStamina
	{
		get { return Singleton<UserDataManager>.instance.TimeStamina; }
	}

	#endregion
}
