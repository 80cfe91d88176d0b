/*
 * Hashes UTF-8 text with MD5 and returns the hash as lowercase hex; a null input is hashed as the
 * empty string.
 */
using System.Text;

namespace tentacle.conversion
{
	/// <summary>
	/// データ変換ユーティリティ
	/// </summary>
	public static class DataUtility
	{
		#region Hash

		/// <summary>
		/// 文字列(UTF8)のMD5を16進数(小文字)の文字列で返します
		/// </summary>
		/// <param name="_text">対象文字列</param>
		/// <returns>MD5文字列</returns>
		public static string MD5(string _text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(_text ?? string.Empty);
			byte[] hash;
			using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create()) {
				hash = md5.ComputeHash(bytes);
			}

			StringBuilder builder = new StringBuilder(hash.Length * 2);
			for (int i = 0; i < hash.Length; i++) {
				// x2 pads each byte to two digits (0x0A gives "0a"), so the 16-byte hash always
				// yields 32 characters.
				builder.Append(hash[i].ToString("x2"));
			}
			return builder.ToString();
		}

		#endregion
	}
}
