namespace API
{
	/// <summary>
	/// サーバーエラー (タイトル・ログイン系)
	/// 値は ErrorCode と同じサーバーエラーコード
	/// </summary>
	public class Error
	{
		/// <summary>
		/// Each member has the same int value as the server err_code, so a cast value can be
		/// compared with ResultInfo.err_code_ directly.
		/// </summary>
		public enum ERROR_CODE : int
		{
			USER_ACCOUNT_INVALID = ErrorCode.ERR_COMMON_CANT_LOGIN_BY_MANAGED_STATUS,	///< 1009 規約違反：ログイン不可
			USER_ACCOUNT_SUSPEND = ErrorCode.ERR_COMMON_STOP_ACCOUNT,					///< 1010 規約違反：アカウント停止
			CON_USER_DATA_NOT_FOUND = ErrorCode.ERR_DB_NF_USER_MASTER,				///< 3001 ユーザーデータなし
			TAKEOVER_LOGIN_ALREADY_FINISHED = ErrorCode.ERR_SIGNUPLOGIN_DONE_TAKEOVER,	///< 20002 引き継ぎ済み
			/// <summary>
			/// Has no ErrorCode constant and is given as a literal.
			/// </summary>
			NO_WAR_IS_PLAYING = 22001,												///< ウォー中ではない (撤退するバトルなし)
		}
	}
}
